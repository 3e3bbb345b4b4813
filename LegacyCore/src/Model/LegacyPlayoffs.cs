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
        /// Builds the first round from the teams ranked by the given standing. Its teams are marked
        /// as playoff teams, which keeps them out of the draft lottery.
        /// </summary>
        public LegacyPlayoffs(List<LegacyTeam> teams, StandingType standingType, LeagueId league) : this()
        {
            League = league;
            SetMatchup(SportLeague.Instance.GetStanding(teams, standingType));
            foreach (LegacyTeam team in PlayoffList.SelectMany(x => new[] { x.Higher, x.Lower }))
            {
                team.Playoffs = true;
                team.UpdateSeasonResult(TeamResult.QualifiedPlayoffs);
            }
        }

        /// <summary>
        /// Run after the day's games: the series of the active round count their wins. Once all of
        /// them are decided, a lone series crowns the champion; otherwise the winners meet in the
        /// next round and the day is marked as the end of a round.
        /// </summary>
        internal void Update(LegacyDay day)
        {
            if (IsOver || !IsActive())
            {
                return;
            }
            List<LegacySerie> round = GetRound(ActiveRound);
            round.ForEach(x => x.CompileWinner());
            if (round.Any(x => x.Winner == null))
            {
                return;
            }
            if (round.Count == 1)
            {
                OnTeamChampion(round[0].Winner);
                IsOver = true;
                return;
            }
            List<LegacyTeam> winners = round.Select(x => x.Winner).ToList();
            ActiveRound++;
            if (League == LeagueId.Minor)
            {
                day.NewPlayoffRoundMinor = true;
            }
            else
            {
                day.NewPlayoffRound = true;
            }
            SetMatchup(winners);
            if (GetRound(ActiveRound).Count == 0)
            {
                SetRound(winners);
            }
        }

        /// <summary>
        /// The rounds that SetMatchup leaves to the base, starting two days from today: with two
        /// teams left the final (after WhenTwoTeamsLeft), otherwise each conference's winners meet,
        /// best against worst. The team with the better record is the Higher seed.
        /// </summary>
        private void SetRound(List<LegacyTeam> teams)
        {
            List<LegacyTeam> standing = SportLeague.Instance.GetStanding(teams);
            DateTime start = SportLeague.Instance.Today.Date.AddDays(2);
            if (standing.Count == 2)
            {
                WhenTwoTeamsLeft(standing[0], standing[1]);
            }
            foreach (List<LegacyTeam> group in standing.Count == 2 ? new List<List<LegacyTeam>> { standing } : standing.GroupBy(x => x.Conference).Select(x => x.ToList()).ToList())
            {
                for (int i = 0; i < group.Count / 2; i++)
                {
                    PlayoffList.Add(SportLeague.Instance.Factory.Serie(group[i], group[group.Count - 1 - i], false, start, ActiveRound));
                }
            }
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
