using System;
using System.Collections.Generic;
using System.Linq;

namespace LegacyCore.Model
{
    /// <summary>
    /// The user as general manager: a stats line per season (TeamStats, the last one is the
    /// current season) and the trophies won.
    /// </summary>
    [Serializable]
    public abstract class LegacyManager : Person
    {
        public List<LegacyTrophy> Trophies { get; set; }

        public LegacyManager()
        {
            Trophies = new List<LegacyTrophy>();
            TeamStats = new List<LegacyStats>();
        }

        public List<LegacyStats> TeamStats { get; set; }

        public override void AddTrophy(LegacyTrophy trophy)
        {
            Trophies.Add(trophy);
        }

        /// <summary>
        /// Every season added into one line; null without any season.
        /// </summary>
        public LegacyStats GetCareerStat()
        {
            return TeamStats.Count == 0 ? null : TeamStats.Aggregate((a, b) => a.Add(b));
        }
    }
}
