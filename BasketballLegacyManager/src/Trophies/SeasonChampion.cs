/*
 * A regular-season title for the major league. Award gives it to the first team in the standings
 * of the whole team list, and the figure shown is that team's points total.
 */
using System;
using System.Linq;
using BasketballLegacyManager.Model;
using LegacyCore.Model;
using LegacyCore.Utils;

namespace BasketballLegacyManager.Trophies
{
    [Serializable]
    public class SeasonChampion : LegacyTrophy
    {
        public SeasonChampion(string name, string description) : base(name, description) 
        {
            AwardType = AwardType.Team;
            ShortDesc = "SC";
            LeagueId = LeagueId.Major;
        }

        public override void Award()
        {
            SetTrophy(SportLeague.Instance.GetStanding(SportLeague.Instance.TeamList).First());
        }

        protected override string GetTrophyPoint()
        {
            return GetWinnerTeam().Stats.Points.ToString();
        }

        protected override LegacyCoach GetWinnerCoach()
        {
            return null;
        }

        protected override Athlete GetWinnerPlayer()
        {
            return null;
        }

        protected override LegacyTeam GetWinnerTeam()
        {
            // Reads the last id in WinnerList, and Last throws when that list is empty.
            return SportLeague.Instance.GetTeam(WinnerList.Last());
        }
    }
}
