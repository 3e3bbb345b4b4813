using System;
using System.Collections.Generic;
using System.Linq;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    /// <summary>
    /// A best-of-seven playoff series. Win[0] counts the Higher seed's wins and Win[1] the Lower
    /// seed's. The seven games are scheduled at creation, one every other day from the start date,
    /// with the Higher seed at home in games 1, 2, 5 and 7.
    /// </summary>
    [Serializable]
    public abstract class LegacySerie
    {
        public LegacyTeam Looser { get; set; }
        public int GameSum()
        {
            return Win[0] + Win[1];
        }
        public List<LegacyGame> Games { get; set; }

        /// <summary>
        /// Index in Games of the game being played.
        /// </summary>
        public int Game { get; set; }
        /// <summary>
        /// Counts the wins of the games played so far. The first team to win a majority of the
        /// seven games wins the series: the loser gets its result for this round and the games
        /// left unplayed are dropped from the calendar.
        /// </summary>
        public void CompileWinner()
        {
            List<LegacyGame> played = Games.Where(x => x.Simmed).ToList();
            Game = played.Count;
            Win[0] = played.Count(x => x.Winner?.Id == Higher.Id);
            Win[1] = played.Count(x => x.Winner?.Id == Lower.Id);
            if (Winner == null && Math.Max(Win[0], Win[1]) > GAMES / 2)
            {
                Winner = Win[0] > Win[1] ? Higher : Lower;
                Looser = Winner == Higher ? Lower : Higher;
                SetTeamResult(Looser, Round);
                Games.RemoveAll(x => !x.Simmed);
            }
        }

        /// <summary>
        /// The most games a series can take.
        /// </summary>
        private const int GAMES = 7;

        /// <summary>
        /// The team with the better overall rating; the Higher seed on a tie.
        /// </summary>
        public LegacyTeam GetFavorite()
        {
            return Lower.GetOverall() > Higher.GetOverall() ? Lower : Higher;
        }
        public LegacyTeam Higher { get; set; }
        public LegacyTeam Lower { get; set; }
        public int Round { get; set; }
        public int[] Win { get; set; }
        public LegacyTeam Winner { get; set; }
        public LegacySerie(LegacyTeam h, LegacyTeam l, bool f, DateTime start, int round)
        {
            Higher = h;
            Lower = l;
            Round = round;
            Win = new int[2];
            Games = new List<LegacyGame>();
            bool[] higherAtHome = { true, true, false, false, true, false, true };
            for (int i = 0; i < higherAtHome.Length; i++)
            {
                LegacyTeam home = higherAtHome[i] ? h : l;
                LegacyTeam away = higherAtHome[i] ? l : h;
                Games.Add(SportLeague.Instance.Factory.Game(home, away, true, start.AddDays(i * 2), StatType.Playoffs));
            }
        }
        protected abstract void SetTeamResult(LegacyTeam team, int round);
    }
}
