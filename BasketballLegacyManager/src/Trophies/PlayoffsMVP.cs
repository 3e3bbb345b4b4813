/*
 * Awards the playoffs MVP to the top playoff scorer on the team that won the last entry in the
 * major playoff list.
 */
using System;
using System.Linq;
using BasketballLegacyManager.Model;
using LegacyCore.Model;
using LegacyCore.Utils;

namespace BasketballLegacyManager.Trophies
{
    [Serializable]
    public class PlayoffsMVP : LegacyTrophy
    {
        public PlayoffsMVP(string name, string description) : base(name, description)
        {
            AwardType = AwardType.Personal;
            ShortDesc = "PMVP";
            LeagueId = LeagueId.Major;
        }

        public override void Award()
        {
            var team = SportLeague.Instance.MajorPlayoffs.PlayoffList.Last().Winner;
            var pmvp = SportLeague.Instance.PlayerList.Where(x => x.ThisYearStatsPlayoffs(LeagueId) != null && x.TeamId == team.Id).OrderByDescending(x => x.ThisYearStatsPlayoffs(LeagueId).Points).FirstOrDefault();
            // With no qualifying player, FirstOrDefault yields null and reading TeamId then
            // throws.
            SetTrophy(pmvp, pmvp.TeamId);
        }

        protected override string GetTrophyPoint()
        {
            // The figure comes from ThisYearStats points per game, not from the playoff stats used
            // to choose the winner.
            return (GetWinnerPlayer().ThisYearStats(LeagueId) as PlayerStats).FormattedPointsPerGame;
        }
    }
}
