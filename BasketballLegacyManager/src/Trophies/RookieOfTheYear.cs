/*
 * Picks this season's Rookie of the Year from the league's players by major-league points and
 * reports the winner's points per game as the trophy figure.
 */
using System;
using System.Linq;
using BasketballLegacyManager.Model;
using LegacyCore.Model;
using LegacyCore.Utils;

namespace BasketballLegacyManager.Trophies
{
    [Serializable]
    public class RookieOfTheYear : LegacyTrophy
    {
        public RookieOfTheYear(string name, string description) : base(name, description)
        {
            AwardType = AwardType.Personal;
            ShortDesc = "ROTY";
            // Award and GetTrophyPoint both pass this LeagueId to ThisYearStats, so only
            // major-league stats are ranked and shown.
            LeagueId = LeagueId.Major;
        }

        public override void Award()
        {
            // The rookie with the most major-league points this year wins. If there is no rookie,
            // nobody wins.
            var roty = SportLeague.Instance.PlayerList.Where(x => x.IsRookie && x.ThisYearStats(LeagueId) != null).OrderByDescending(x => x.ThisYearStats(LeagueId).Points).FirstOrDefault();
            if (roty != null)
                SetTrophy(roty, roty.TeamId);
        }

        protected override string GetTrophyPoint()
        {
            // Reads the same major-league season stats that Award ranked by.
            return (GetWinnerPlayer().ThisYearStats(LeagueId) as PlayerStats).FormattedPointsPerGame;
        }
    }
}
