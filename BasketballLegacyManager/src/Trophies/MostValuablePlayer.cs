/*
 * Awards the major-league MVP to a player on one of the ten best teams in the standings. The pick
 * weighs scoring first and then the player's share of their team's roster value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BasketballLegacyManager.Model;
using LegacyCore.Model;
using LegacyCore.Utils;

namespace BasketballLegacyManager.Trophies
{
    [Serializable]
    public class MostValuablePlayer : LegacyTrophy
    {
        public MostValuablePlayer(string name, string description) : base(name, description)
        {
            AwardType = AwardType.Personal;
            ShortDesc = "MVP";
            LeagueId = LeagueId.Major;
        }

        public override void Award()
        {
            List<LegacyTeam> top10Team = SportLeague.Instance.GetStanding(SportLeague.Instance.TeamList).Take(10).ToList();
            // Keeps players with this-year stats on those ten teams, takes the ten highest
            // scorers, and picks the largest value as a percentage of roster value; a value of 30
            // on a roster worth 150 scores 20. First throws if no player qualifies.
            Athlete mvp = SportLeague.Instance.PlayerList.Where(x => x.ThisYearStats(LeagueId) != null && top10Team.Count(y => y.Id == x.TeamId) > 0).OrderByDescending(x => x.ThisYearStats(LeagueId).Points).Take(10).ToList().OrderByDescending(x => (((float)x.Value / (float)x.GetTeam().GetRosterValue()) * 100f)).First();
            SetTrophy(mvp, mvp.TeamId);
        }

        protected override string GetTrophyPoint()
        {
            return (GetWinnerPlayer().ThisYearStats(LeagueId) as PlayerStats).FormattedPointsPerGame;
        }
    }
}
