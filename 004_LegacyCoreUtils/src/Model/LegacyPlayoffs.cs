using System;
using System.Collections.Generic;
using System.Linq;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    /// <summary>
    /// The playoff tree of one league. PlayoffList holds every series of every round; rounds are
    /// numbered from 1 and ActiveRound is the round being played.
    /// </summary>
    [Serializable]
    public abstract class LegacyPlayoffs
    {
        public LegacyPlayoffs()
        {
            PlayoffList = new List<LegacySerie>();
            ActiveRound = 1;
        }

        /// <summary>
        /// Builds the first round from the teams ranked by the given standing.
        /// </summary>
        public LegacyPlayoffs(List<LegacyTeam> teams, StandingType standingType, LeagueId league) : this()
        {
            League = league;
            SetMatchup(SportLeague.Instance.GetStanding(teams, standingType));
        }
        public bool IsOver { get; set; }
        public LeagueId League { get; set; }
        public List<LegacySerie> PlayoffList { get; set; }
        protected abstract void OnTeamChampion(LegacyTeam champion);
        protected abstract void SetMatchup(List<LegacyTeam> teams);
        protected abstract void WhenTwoTeamsLeft(LegacyTeam one, LegacyTeam two);
        public int ActiveRound { get; set; }
        public List<LegacySerie> GetRound(int round)
        {
            return PlayoffList.Where(x => x.Round == round).ToList();
        }
        public bool HasParticipated(LegacyTeam team)
        {
            return PlayoffList.Any(x => x.Higher?.Id == team.Id || x.Lower?.Id == team.Id);
        }

        /// <summary>
        /// True once the matchups exist, also after the playoffs are over.
        /// </summary>
        public bool IsActive()
        {
            return PlayoffList.Count > 0;
        }
    }
}
