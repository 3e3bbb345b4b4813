/*
 * A major-league title that only a team can win. Award does nothing, so a team id must already sit
 * in WinnerList. GetWinnerTeam looks up the last id in that list, which throws when the list is
 * empty.
 */
using System;
using System.Linq;
using LegacyCore.Model;
using LegacyCore.Utils;

namespace BasketballLegacyManager.Trophies
{
    [Serializable]
    public class LegacyChampion : LegacyTrophy
    {
        public LegacyChampion(string name, string description) : base(name, description)
        {
            AwardType = AwardType.Team;
            ShortDesc = "LC";
            LeagueId = LeagueId.Major;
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
