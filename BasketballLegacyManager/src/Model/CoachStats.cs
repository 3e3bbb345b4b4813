/*
 * Holds a coach's win-loss record for one league, team, stat type and season, tagged with the
 * coaching role held.
 */
using System;
using System.Globalization;
using BasketballLegacyManager.Utils;
using LegacyCore.Model;
using LegacyCore.Utils;

namespace BasketballLegacyManager.Model
{
    [Serializable]
    public class CoachStats : LegacyStats
    {
        public int Win { get; set; }
        public int Loss { get; set; }
        /// <summary>
        /// Uses float division, so a GamePlayed of zero gives NaN or infinity instead of throwing.
        /// For example, 41 wins in 82 games is 0.5, which the ".000" format shows as .500.
        /// </summary>
        public float WinPercentage { get { return (float)Win / (float)GamePlayed; } }
        public string FormattedWinPercentage { get { return WinPercentage.ToString(".000", CultureInfo.InvariantCulture.NumberFormat); } }
        public CoachingRole Role { get; set; }
        public TeamResult Result { get; set; }

        public CoachStats(LeagueId league, int team, StatType type, int season, CoachingRole role) : base(league, team, type, season, (int)Position.Coach)
        {
            Role = role;
        }
        public CoachStats() : base() { }

        /// <summary>
        /// Returns a new record that sums games, wins and losses and takes league, team, type,
        /// season and role from the argument; Result is not carried over. The argument must be a
        /// CoachStats, or newStats is null and reading its Role throws.
        /// </summary>
        public override LegacyStats Add(LegacyStats stats)
        {
            CoachStats newStats = stats as CoachStats;
            return new CoachStats(stats.League, stats.Team, stats.Type, stats.Season, newStats.Role)
            {
                GamePlayed = GamePlayed + newStats.GamePlayed,
                Win = Win + newStats.Win,
                Loss = Loss + newStats.Loss
            };
        }
        public override int GetPoints()
        {
            return Win;
        }
        public override string GetString()
        {
            return "";
        }
    }
}
