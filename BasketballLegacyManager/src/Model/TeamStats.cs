using LegacyCore.Model;
using LegacyCore.Utils;
using System;
using System.Globalization;

namespace BasketballLegacyManager.Model
{
    /// <summary>
    /// This class is to track game records.
    /// May contain Win, Loss etc.
    /// </summary>
    [Serializable]
    public class TeamStats : LegacyStats
    {
        #region Properties

        /// <summary>
        /// Total win count for team for a given season.
        /// </summary>
        public int Win { get; set; }

        /// <summary>
        /// Total loss count for team for a given season.
        /// </summary>
        public int Loss { get; set; }

        /// <summary>
        /// End of season team result.
        /// </summary>
        public TeamResult Result { get; set; }

        /// <summary>
        /// Team point scored in a season for all regular season games.
        /// </summary>
        public int PointsFor { get; set; }

        /// <summary>
        /// Team points allowed in a season for all regular season games.
        /// </summary>
        public int PointsAgainst { get; set; }

        /// <summary>
        /// Team's current season winning ratio.
        /// </summary>
        public float PointPercentage
        {
            get
            {
                if (GamePlayed != 0)
                {
                    // Win ratio, not points. Example: 30 wins in 50 games give 0.600, and 0 games
                    // give 0 instead of dividing by zero.
                    return Win / (float)GamePlayed;
                }

                return 0;
            }
        }

        /// <summary>
        /// Formatted team's winning ratio.
        /// </summary>
        public string FormattedPointPercentage
        {
            get
            {
                // The ".000" format drops the leading zero, so 0.6 prints as ".600". Invariant
                // culture keeps the dot regardless of locale.
                return PointPercentage.ToString(".000", CultureInfo.InvariantCulture.NumberFormat);
            }
        }

        /// <summary>
        /// Team's points scored average per game.
        /// </summary>
        public float PointsForPerGame
        {
            get
            {
                if (GamePlayed != 0)
                {
                    return PointsFor / (float)GamePlayed;
                }

                return 0;
            }
        }

        /// <summary>
        /// Formatted team's points scored average per game.
        /// </summary>
        public string FormattedPointsForPerGame
        {
            get
            {
                return PointsForPerGame.ToString("0.0", CultureInfo.InvariantCulture.NumberFormat);
            }
        }

        /// <summary>
        /// Team's points allowed average per game.
        /// </summary>
        public float PointsAgainstPerGame
        {
            get
            {
                if (GamePlayed != 0)
                {
                    return PointsAgainst / (float)GamePlayed;
                }

                return 0;
            }
        }

        /// <summary>
        /// Formatted team's points allowed average per game.
        /// </summary>
        public string FormattedPointsAgainstPerGame
        {
            get
            {
                return PointsAgainstPerGame.ToString("0.0", CultureInfo.InvariantCulture.NumberFormat);
            }
        }

        /// <summary>
        /// Team's point scored average per game minus
        /// points allowed average per game.
        /// </summary>
        public float Differential
        {
            get
            {
                // This is the difference between per-game averages, not totals. Example: 110.0
                // scored and 105.5 allowed give 4.5.
                return PointsForPerGame - PointsAgainstPerGame;
            }
        }

        /// <summary>
        /// Formatted team's point differential.
        /// </summary>
        public string FormattedDifferential
        {
            get
            {
                return Differential.ToString("0.0", CultureInfo.InvariantCulture.NumberFormat);
            }
        }

        #endregion Properties

        /// <summary>
        /// Create a new record.
        /// </summary>
        /// <param name="league"></param>
        /// <param name="team"></param>
        /// <param name="type"></param>
        /// <param name="season"></param>
        public TeamStats(LeagueId league, int team, StatType type, int season) : base(league, team, type, season, team)
        {
        }
        public TeamStats() { }

        /// <summary>
        /// Combine multiple record stats together.
        /// Mostly used in Playoff and World Cup.
        /// </summary>
        /// <param name="stats"></param>
        /// <returns></returns>
        public override LegacyStats Add(LegacyStats stats)
        {
            var tStats = stats as TeamStats;
            // The key fields come from the argument, not this record. Result is not carried over,
            // and a non-TeamStats argument throws.
            return new TeamStats(stats.League, stats.Team, stats.Type, stats.Season)
            {
                GamePlayed = this.GamePlayed + tStats.GamePlayed,
                Win = this.Win + tStats.Win,
                Loss = this.Loss + tStats.Loss,
                PointsFor = this.PointsFor + tStats.PointsFor,
                PointsAgainst = this.PointsAgainst + tStats.PointsAgainst
            };
        }
        /// <summary>
        /// Get total win in the season.
        /// </summary>
        /// <returns></returns>
        public override int GetPoints()
        {
            // Standings and magic numbers rank by wins through this method.
            return Win;
        }
        /// <summary>
        /// Print visual representation of the record.
        /// </summary>
        /// <returns></returns>
        public override string GetString()
        {
            return Win + " - " + Loss;
        }
        /// <summary>
        /// Print team games back in the season standing.
        /// </summary>
        /// <param name="comparedTo"></param>
        /// <returns></returns>
        public float GetGamesBack(LegacyStats comparedTo)
        {
            var me = this;
            var vs = comparedTo as TeamStats;

            // Each win gap and loss gap counts half a game. Example: a leader at 40-20 against a
            // team at 35-25 gives (5 + 5) * 0.5 = 5.0 back, and the leader itself gets 0.
            return ((vs.Win - me.Win) + (me.Loss - vs.Loss)) * .5f;
        }
        /// <summary>
        /// Print formatted team games back in season standing.
        /// </summary>
        /// <param name="comparedTo"></param>
        /// <returns></returns>
        public string GetFormattedGamesBack(LegacyStats comparedTo)
        {
            // The compared team is shown as "-" rather than 0.0.
            if (Team == comparedTo.Team) return "-";

            return GetGamesBack(comparedTo).ToString("0.0", CultureInfo.InvariantCulture.NumberFormat);
        }
    }
}
