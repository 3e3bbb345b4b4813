/*
 * A minor-league title that only a team can win. Award does nothing, so a team id must already be
 * in WinnerList. GetWinnerTeam looks up the last id there, and Last throws when that list is
 * empty.
 */
using System;
using System.Linq;
using BasketballLegacyManager.Model;
using LegacyCore.Model;
using LegacyCore.Utils;

namespace BasketballLegacyManager.Trophies
{
    [Serializable]
    public class MinorLegacyChampion : LegacyTrophy
    {
        public MinorLegacyChampion(string name, string description) : base(name, description)
        {
            AwardType = AwardType.Team;
            ShortDesc = "MLC";
            LeagueId = LeagueId.Minor;
        }

        public override void Award()
        {
        }

        protected override string GetTrophyPoint()
        {
            return "";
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
            return SportLeague.Instance.GetTeam(WinnerList.Last());
        }
    }
}
