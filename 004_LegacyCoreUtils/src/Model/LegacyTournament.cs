using System;
using System.Collections.Generic;
using System.Linq;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    /// <summary>
    /// An international tournament. Winner, Looser and Bronze hold, per medal game, the winner,
    /// the loser and the bronze medallist, so Winner.Last() is the champion. A junior tournament
    /// (WBLA, World Juniors) plays under LeagueId.WJC, every other type under LeagueId.WC.
    /// </summary>
    [Serializable]
    public abstract class LegacyTournament
    {
        public List<LegacyTeam> Bronze { get; set; }
        public List<LegacyTeam> Looser { get; set; }
        public int ConferenceCount { get; set; }
        public List<string> ConferenceNames { get; set; }
        public List<LegacyGame> Games { get; set; }

        /// <summary>
        /// Every player on a team of the tournament.
        /// </summary>
        public List<Athlete> GetPlayers()
        {
            return Teams.SelectMany(x => x.Players).ToList();
        }
        public bool HasMedal { get; set; }
        public bool IsEnded { get; set; }
        public LeagueId LeagueId { get; set; }
        public string Name { get; set; }
        public DateTime StartDate { get; set; }
        public StatType StatType { get; set; }
        public TournamentStatus Status { get; set; }
        public LegacyTournament(string name, DateTime start, TournamentType type, List<string> conferenceNames, bool hasMedal, bool hasRelegation, bool askPermission)
        {
            Name = name;
            StartDate = start;
            Type = type;
            ConferenceNames = conferenceNames ?? new List<string>();
            ConferenceCount = ConferenceNames.Count;
            HasMedal = hasMedal;
            Status = TournamentStatus.Planned;
            LeagueId = type == TournamentType.WBLA || type == TournamentType.WORLD_JUNIORS ? LeagueId.WJC : LeagueId.WC;
            StatType = StatType.International;
            Teams = new List<LegacyTeam>();
            Games = new List<LegacyGame>();
            Winner = new List<LegacyTeam>();
            Looser = new List<LegacyTeam>();
            Bronze = new List<LegacyTeam>();
        }
        public Athlete MVP { get; set; }
        public List<LegacyTeam> Teams { get; set; }
        public TournamentType Type { get; set; }
        public List<LegacyTeam> Winner { get; set; }
        protected abstract void SetTrophy();
        public void UpdateTournamentProgress(LegacyGame game)
        {
            throw new NotImplementedException();
        }
    }
}
