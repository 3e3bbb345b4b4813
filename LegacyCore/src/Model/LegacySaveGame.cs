using System;
using System.Collections.Generic;
using System.Linq;

namespace LegacyCore.Model
{
    /// <summary>
    /// A finished game kept for replay: the game's load string plus its events and the athletes
    /// who played (the lists are shared with the game, not copied).
    /// </summary>
    [Serializable]
    public abstract class LegacySaveGame
    {
        private readonly string content;
        private readonly List<LegacyGameEvent> events;
        private readonly List<Athlete> athleteHomeList;
        private readonly List<Athlete> athleteAwayList;

        public LegacySaveGame(LegacyGame game)
        {
            content = game.GetLoadString();
            events = game.Events;
            athleteHomeList = game.AthleteHomeList;
            athleteAwayList = game.AthleteAwayList;
        }

        /// <summary>
        /// Rebuilds the game. For a tournament game the teams are taken from the tournament's
        /// teams, which are not in the league's team lists.
        /// </summary>
        public virtual LegacyGame Load(LegacyTournament tournament = null)
        {
            LegacyGame game = SportLeague.Instance.Factory.Game(content);
            if (tournament != null)
            {
                // Home, away and winner ids are fields 0, 1 and 12 of LegacyGame's load string.
                string[] split = content.Split(new[] { SportLeague.Instance.SEPARATOR }, StringSplitOptions.None);
                game.Home = tournament.Teams.FirstOrDefault(x => x.Id == Convert.ToInt32(split[0])) ?? game.Home;
                game.Away = tournament.Teams.FirstOrDefault(x => x.Id == Convert.ToInt32(split[1])) ?? game.Away;
                game.Winner = tournament.Teams.FirstOrDefault(x => x.Id == Convert.ToInt32(split[12])) ?? game.Winner;
            }
            game.Events = events;
            game.AthleteHomeList = athleteHomeList;
            game.AthleteAwayList = athleteAwayList;
            return game;
        }
    }
}
