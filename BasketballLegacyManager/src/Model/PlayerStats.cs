/*
 * Accumulates one player's basketball counting stats for a league, team, stat type and season, and
 * derives per-game averages and display strings from them. Each average divides a counter by the
 * base class's GamePlayed, and each formatted property renders its average to one decimal in the
 * invariant culture. Add merges two records into a new one, GetPoints rebuilds points from made
 * shots, and GetString produces a short summary line.
 */
using LegacyCore.Model;
using LegacyCore.Utils;
using System;
using System.Globalization;
namespace BasketballLegacyManager.Model
{
    [Serializable]
    public class PlayerStats : LegacyStats
    {
        public int FreeThrows { get; set; }
        /// <summary>
        /// The counter is cast to float before dividing so the result keeps its fraction: 45 free
        /// throws over 10 games gives 4.5, where integer division would give 4. With zero games
        /// played the average is 0 instead of a division by zero, and every per-game property below
        /// follows the same pattern.
        /// </summary>
        public float FreeThrowsPerGame
        {
            get
            {
                if (GamePlayed != 0)
                {
                    return (float)FreeThrows / base.GamePlayed;
                }
                return 0;
            }
        }
        /// <summary>
        /// The invariant culture always uses a dot as the decimal separator, whatever the device
        /// locale. The "0.0" format rounds to one place, so 4.46 shows as "4.5".
        /// </summary>
        public string FormattedFreeThrowsPerGame { get { return FreeThrowsPerGame.ToString("0.0",CultureInfo.InvariantCulture.NumberFormat); } }
        public int FieldGoals { get; set; }
        public float FieldGoalsPerGame
        {
            get
            {
                if (GamePlayed != 0)
                {
                    return (float)FieldGoals / base.GamePlayed;
                }
                return 0;
            }
        }
        public string FormattedFieldGoalsPerGame { get { return FieldGoalsPerGame.ToString("0.0", CultureInfo.InvariantCulture.NumberFormat); } }
        public int ThreeFieldGoals { get; set; }
        public float ThreeFieldGoalsPerGame
        {
            get
            {
                if (GamePlayed != 0)
                {
                    return (float)ThreeFieldGoals / base.GamePlayed;
                }
                return 0;
            }
        }
        public string FormattedThreeFieldGoalsPerGame { get { return ThreeFieldGoalsPerGame.ToString("0.0", CultureInfo.InvariantCulture.NumberFormat); } }
        public int PlusMinus { get; set; }
        /// <summary>
        /// Negative values already carry their minus sign from ToString. Zero and positive values
        /// get an explicit plus, so 0 shows as "+0" and 7 as "+7".
        /// </summary>
        public string FormattedPlusMinus
        {
            get
            {
                if (PlusMinus < 0)
                {
                    return PlusMinus.ToString();
                }
                else
                {
                    return "+" + PlusMinus.ToString();
                }
            }
        }
        /// <summary>
        /// Divides the base class Points counter, not the result of GetPoints: 215 points over 10
        /// games gives 21.5.
        /// </summary>
        public float PointsPerGame
        {
            get
            {
                if (GamePlayed != 0)
                {
                    return (float)base.Points / base.GamePlayed;
                }
                return 0;
            }
        }
        public string FormattedPointsPerGame { get { return PointsPerGame.ToString("0.0", CultureInfo.InvariantCulture.NumberFormat); } }
        public int Minutes { get; set; }
        public float MinutesPerGame
        {
            get
            {
                if (GamePlayed != 0)
                {
                    return (float)Minutes / base.GamePlayed;
                }
                return 0;
            }
        }
        public string FormattedMinutesPerGame { get { return MinutesPerGame.ToString("0.0", CultureInfo.InvariantCulture.NumberFormat); } }
        public int Assists { get; set; }
        public float AssistsPerGame
        {
            get
            {
                if (GamePlayed != 0)
                {
                    return (float)Assists / base.GamePlayed;
                }
                return 0;
            }
        }
        public string FormattedAssistsPerGame { get { return AssistsPerGame.ToString("0.0", CultureInfo.InvariantCulture.NumberFormat); } }
        public int OffensiveRebounds { get; set; }
        public float OffensiveReboundsPerGame
        {
            get
            {
                if (GamePlayed != 0)
                {
                    return (float)OffensiveRebounds / base.GamePlayed;
                }
                return 0;
            }
        }
        public string FormattedOffensiveReboundsPerGame { get { return OffensiveReboundsPerGame.ToString("0.0", CultureInfo.InvariantCulture.NumberFormat); } }
        public int DefensiveRebounds { get; set; }
        public float DefensiveReboundsPerGame
        {
            get
            {
                if (GamePlayed != 0)
                {
                    return (float)DefensiveRebounds / base.GamePlayed;
                }
                return 0;
            }
        }
        public string FormattedDefensiveReboundsPerGame { get { return DefensiveReboundsPerGame.ToString("0.0", CultureInfo.InvariantCulture.NumberFormat); } }
        /// <summary>
        /// Computed on every read from the two rebound counters, so it has no setter and no stored
        /// value: 3 offensive plus 7 defensive gives 10.
        /// </summary>
        public int Rebounds { get { return OffensiveRebounds + DefensiveRebounds; } }
        public float ReboundsPerGame
        {
            get
            {
                if (GamePlayed != 0)
                {
                    return (float)Rebounds / base.GamePlayed;
                }
                return 0;
            }
        }
        public string FormattedReboundsPerGame { get { return ReboundsPerGame.ToString("0.0", CultureInfo.InvariantCulture.NumberFormat); } }
        public int Steals { get; set; }
        public float StealsPerGame
        {
            get
            {
                if (GamePlayed != 0)
                {
                    return (float)Steals / base.GamePlayed;
                }
                return 0;
            }
        }
        public string FormattedStealsPerGame { get { return StealsPerGame.ToString("0.0", CultureInfo.InvariantCulture.NumberFormat); } }
        public int Blocks { get; set; }
        public float BlocksPerGame
        {
            get
            {
                if (GamePlayed != 0)
                {
                    return (float)Blocks / base.GamePlayed;
                }
                return 0;
            }
        }
        public string FormattedBlocksPerGame { get { return BlocksPerGame.ToString("0.0", CultureInfo.InvariantCulture.NumberFormat); } }

        public PlayerStats(LeagueId league, int team, StatType type, int season, int playerId) : base(league, team, type, season, playerId)
        {

        }

        public PlayerStats() : base()
        {

        }

        /// <summary>
        /// Passes the serialized text straight to the base constructor; none of this class's
        /// counters are parsed here.
        /// </summary>
        public PlayerStats(string content) : base(content)
        {
        }

        /// <summary>
        /// Returns a new record that carries this instance's league, team, type, season and id,
        /// with every settable counter summed; neither input is modified. The argument must be a
        /// PlayerStats, because the as-cast yields null otherwise and the first member access
        /// throws. Rebounds needs no entry since it derives from the two summed rebound counters.
        /// </summary>
        public override LegacyStats Add(LegacyStats stats)
        {
            PlayerStats st = new PlayerStats(League, Team, Type, Season, Id)
            {
                FreeThrows = this.FreeThrows + (stats as PlayerStats).FreeThrows,
                FieldGoals = this.FieldGoals + (stats as PlayerStats).FieldGoals,
                ThreeFieldGoals = this.ThreeFieldGoals + (stats as PlayerStats).ThreeFieldGoals,
                PlusMinus = this.PlusMinus + (stats as PlayerStats).PlusMinus,
                Minutes = this.Minutes + (stats as PlayerStats).Minutes,
                GamePlayed = this.GamePlayed + (stats as PlayerStats).GamePlayed,
                Points = this.Points + (stats as PlayerStats).Points,
                Assists = this.Assists + (stats as PlayerStats).Assists,
                OffensiveRebounds = this.OffensiveRebounds + (stats as PlayerStats).OffensiveRebounds,
                DefensiveRebounds = this.DefensiveRebounds + (stats as PlayerStats).DefensiveRebounds,
                Steals = this.Steals + (stats as PlayerStats).Steals,
                Blocks = this.Blocks + (stats as PlayerStats).Blocks
            };
            return st;
        }

        /// <summary>
        /// Rebuilds points from made shots, counting FieldGoals at two and ThreeFieldGoals at
        /// three. For example, 2 threes, 5 field goals and 3 free throws give 6 + 10 + 3 = 19.
        /// </summary>
        public override int GetPoints()
        {
            return 3 * ThreeFieldGoals + 2 * FieldGoals + FreeThrows;
        }

        public override string GetString()
        {
            // Example: 10 games, 215 points, 42 assists and 300 minutes produce "10GP 21.5PG 4.2A
            // 30.0MG".
            return GamePlayed.ToString() + "GP " + FormattedPointsPerGame + "PG " + FormattedAssistsPerGame + "A " + FormattedMinutesPerGame + "MG";
        }
    }
}
