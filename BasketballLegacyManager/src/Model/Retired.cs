/*
 * Exposes a retired basketball player's career totals by stat column, reading regular-season or
 * playoff values from the per-team rows the base class stores.
 */
using BasketballLegacyManager.Utils;
using LegacyCore.Model;
using LegacyCore.Utils;
using System;

namespace BasketballLegacyManager.Model
{
    [Serializable]
    public class Retired : LegacyRetired
    {
        public Retired(int id, string fn, string ln, int position, Country country) : base(id, fn, ln, position, country)
        {
        }

        /// <summary>
        /// Casts the stored position number to the Position enum and returns its name.
        /// </summary>
        public override string GetShortPositionString()
        {
            return ((Position)Position).ToString();
        }

        /// <summary>
        /// Each getter fixes a column and lets GetIndex shift it for playoffs; playoff assists, for
        /// instance, read column 7 + 12 = 19.
        /// </summary>
        public int GetFreeThrows(bool playoffs, int team = -1)
        {
            return GetData(GetIndex(4, playoffs), team);
        }

        public int GetFieldGoals(bool playoffs, int team = -1)
        {
            return GetData(GetIndex(2, playoffs), team);
        }

        public int GetThreeFieldGoals(bool playoffs, int team = -1)
        {
            return GetData(GetIndex(3, playoffs), team);
        }

        public int GetMinutes(bool playoffs, int team = -1)
        {
            return GetData(GetIndex(5, playoffs), team);
        }

        public int GetPlusMinus(bool playoffs, int team = -1)
        {
            return GetData(GetIndex(6, playoffs), team);
        }

        public int GetAssists(bool playoffs, int team = -1)
        {
            return GetData(GetIndex(7, playoffs), team);
        }

        public int GetOffensiveRebounds(bool playoffs, int team = -1)
        {
            return GetData(GetIndex(8, playoffs), team);
        }

        public int GetDefensiveRebounds(bool playoffs, int team = -1)
        {
            return GetData(GetIndex(9, playoffs), team);
        }

        public int GetSteals(bool playoffs, int team = -1)
        {
            return GetData(GetIndex(10, playoffs), team);
        }

        public int GetBlocks(bool playoffs, int team = -1)
        {
            return GetData(GetIndex(11, playoffs), team);
        }

        /// <summary>
        /// Appends the team id and its stats array together, so Teams[i] matches Data[i]. Each
        /// array must use the layout the getters read, with playoff values twelve places after
        /// their regular-season ones.
        /// </summary>
        public override void AddTeamStats(int teamId, int[] stats)
        {
            Teams.Add(teamId);
            Data.Add(stats);
        }

        protected override int GetIndex(int index, bool playoffs)
        {
            return index + ((playoffs) ? 12 : 0);
        }
    }
}
