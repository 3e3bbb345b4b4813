using System;
using System.Collections.Generic;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    /// <summary>
    /// One stats line, identified by (League, Team, Type, Season, Id). The subclasses add their own
    /// counters (wins, shots...) and decide how lines add up.
    /// </summary>
    [Serializable]
    public abstract class LegacyStats
    {
        /// <summary>
        /// Sums this line with every line of the list, through Add(LegacyStats). Returns a new
        /// object (this one when the list is empty) and leaves the inputs untouched.
        /// </summary>
        public LegacyStats Add(List<LegacyStats> stats)
        {
            LegacyStats total = this;
            foreach (LegacyStats s in stats)
            {
                total = total.Add(s);
            }
            return total;
        }

        /// <summary>
        /// The season as "yy-yy": season 2020 gives "20-21".
        /// </summary>
        public string FormattedShortSeason { get { return (Season % 100).ToString("00") + "-" + ((Season + 1) % 100).ToString("00"); } }

        public LegacyStats()
        {
        }

        /// <summary>
        /// Rebuilds a stats line from GetLoadString's content.
        /// </summary>
        public LegacyStats(string content)
        {
            Load(content);
        }

        public LegacyStats(LeagueId league, int team, StatType type, int season, int id)
        {
            League = league;
            Team = team;
            Type = type;
            Season = season;
            Id = id;
        }

        public int Id { get; set; }
        public LeagueId League { get; set; }
        public int Team { get; set; }
        public StatType Type { get; set; }
        public int Season { get; set; }
        public int GamePlayed { get; set; }
        public int Points { get; set; }

        /// <summary>
        /// Another name for GamePlayed.
        /// </summary>
        public int Games { get { return GamePlayed; } }

        /// <summary>
        /// Reads the base fields in GetLoadString's order (Id, League, Team, Type, Season,
        /// GamePlayed, Points) and returns the index of the next field with the split content.
        /// </summary>
        protected virtual (int, string[]) Load(string content)
        {
            string[] split = content.Split(SportLeague.Instance.SEPARATOR[0]);
            int index = 0;
            Id = Convert.ToInt32(split[index++]);
            League = (LeagueId)Enum.Parse(typeof(LeagueId), split[index++]);
            Team = Convert.ToInt32(split[index++]);
            Type = (StatType)Enum.Parse(typeof(StatType), split[index++]);
            Season = Convert.ToInt32(split[index++]);
            GamePlayed = Convert.ToInt32(split[index++]);
            Points = Convert.ToInt32(split[index++]);
            return (index, split);
        }

        /// <summary>
        /// The base fields joined by SEPARATOR: Id, League, Team, Type, Season, GamePlayed, Points
        /// (enums by name). Subclasses append their own fields after these.
        /// </summary>
        public virtual string GetLoadString()
        {
            return string.Join(SportLeague.Instance.SEPARATOR, Id, League, Team, Type, Season, GamePlayed, Points);
        }

        public abstract LegacyStats Add(LegacyStats stats);
        public abstract int GetPoints();
        public abstract string GetString();
    }
}
