/*
 * Awards Defensive Player of the Year for the major league: the best plus-minus among players
 * holding the highest reachable rating at index 1.
 */
using System;
using System.Linq;
using BasketballLegacyManager.Model;
using LegacyCore.Model;
using LegacyCore.Utils;

namespace BasketballLegacyManager.Trophies
{
    [Serializable]
    public class DefensivePlayerOfTheYear : LegacyTrophy
    {
        public DefensivePlayerOfTheYear(string name, string description) : base(name, description)
        {
            AwardType = AwardType.Personal;
            ShortDesc = "DPOFT";
            LeagueId = LeagueId.Major;
        }

        public override void Award()
        {
            // The threshold starts at 92 and drops by one until some player with major-league
            // stats this year reaches it. If the best such rating is 88, all players rated 88 with
            // stats are then ranked by PlusMinus.
            var def = 92;
            while (SportLeague.Instance.PlayerList.Where(x => x.GetRating(1) >= def && x.ThisYearStats(LeagueId.Major) != null).Count() == 0) def--;
            var dpoy = SportLeague.Instance.PlayerList.Where(x => x.GetRating(1) >= def && x.ThisYearStats(LeagueId.Major) != null).OrderByDescending(x => (x.ThisYearStats(LeagueId.Major) as PlayerStats).PlusMinus).FirstOrDefault();
            SetTrophy(dpoy, dpoy.TeamId);
        }

        protected override string GetTrophyPoint()
        {
            return (GetWinnerPlayer().ThisYearStats(LeagueId) as PlayerStats).FormattedPlusMinus;
        }
    }
}
