/*
 * Tracks a team's record by adding wins or losses to the most recent TeamStats entry.
 */
using LegacyCore.Model;
using System;
using System.Linq;

namespace BasketballLegacyManager.Model
{
    [Serializable]
    public class Manager : LegacyManager
    {
        public Manager() : base() { }

        /// <summary>
        /// Last() needs at least one TeamStats entry, or it throws.
        /// </summary>
        public void AddWin()
        {
            (TeamStats.Last() as TeamStats).Win++;
        }
        public void AddLoss()
        {
            (TeamStats.Last() as TeamStats).Loss++;
        }
    }
}
