using System;
using System.Collections.Generic;
using LegacyCore.Model;

namespace LegacyCore.Controllers
{
    /// <summary>
    /// Holds the league's trophies in the order the derived manager adds them.
    /// </summary>
    [Serializable]
    public abstract class LegacyTrophyManager
    {
        public LegacyTrophyManager()
        {
            Trophies = new List<LegacyTrophy>();
        }

        public List<LegacyTrophy> Trophies { get; set; }

        /// <summary>
        /// Gives every trophy of the season, in list order.
        /// </summary>
        public void Award()
        {
            Trophies.ForEach(x => x.Award());
        }
    }
}
