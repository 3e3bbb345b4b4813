/*
 * Finds the major-league player whose overall rose the most this season. Award ranks every player
 * with stats this year by GetDeltaOverall and gives the trophy to the top one, and GetTrophyPoint
 * shows that rise with a plus sign.
 */
using System;
using System.Linq;
using LegacyCore.Model;
using LegacyCore.Utils;

namespace LegacyCore.Trophies
{
    /// <summary>
    /// Awarded to the major-league player whose overall rose the most this season.
    /// </summary>
    [Serializable]
    public class MostImprovedPlayer : LegacyTrophy
    {
        public MostImprovedPlayer(string name, string description) : base(name, description)
        {
            AwardType = AwardType.Personal;
            ShortDesc = "MIP";
            LeagueId = LeagueId.Major;
        }

        public override void Award()
        {
            // Players without this year's stats are skipped. Because OrderByDescending is stable,
            // the earliest player in the list wins a tie.
            Athlete winner = SportLeague.Instance.PlayerList.Where(x => x.ThisYearStats(LeagueId) != null).OrderByDescending(x => x.GetDeltaOverall()).FirstOrDefault();
            // The winner is null when no player has stats this year, and then no trophy is set.
            if (winner != null)
            {
                SetTrophy(winner, winner.TeamId);
            }
        }

        protected override string GetTrophyPoint()
        {
            // A delta of 3 gives "+3".
            return "+" + GetWinnerPlayer().GetDeltaOverall();
        }
    }
}
