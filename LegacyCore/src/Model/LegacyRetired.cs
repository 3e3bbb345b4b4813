using System;
using System.Collections.Generic;
using System.Linq;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    /// <summary>
    /// The career summary kept for a retired athlete: per team (Teams[i]) a row of stat totals
    /// (Data[i]); GetIndex maps a stat to its column.
    /// </summary>
    [Serializable]
    public abstract class LegacyRetired
    {
        public bool PlayedFor(int teamId)
        {
            return Teams.Contains(teamId);
        }

        /// <summary>
        /// Games played (stat column 0) with the team, or with every team when team is -1.
        /// </summary>
        public int GetGamesPlayed(bool playoffs, int team)
        {
            return GetData(GetIndex(0, playoffs), team);
        }

        /// <summary>
        /// Points (stat column 1) with the team, or with every team when team is -1.
        /// </summary>
        public int GetPoints(bool playoffs, int team)
        {
            return GetData(GetIndex(1, playoffs), team);
        }

        /// <summary>
        /// The retirement year is the league year at creation.
        /// </summary>
        public LegacyRetired(int id, string fn, string ln, int position, Country country)
        {
            Id = id;
            Firstname = fn;
            Lastname = ln;
            Position = position;
            Year = SportLeague.Instance.Year;
            Data = new List<int[]>();
            Teams = new List<int>();
        }

        public List<int[]> Data { get; set; }
        public int Position { get; set; }
        public List<int> Teams { get; set; }

        /// <summary>
        /// The value of the data column for the team, the sum over every team when team is -1,
        /// and 0 for a team the athlete never played for.
        /// </summary>
        public int GetData(int index, int team)
        {
            return Teams.Select((id, i) => (id, i)).Where(x => team == -1 || x.id == team).Sum(x => Data[x.i][index]);
        }

        protected abstract int GetIndex(int index, bool playoffs);
        public abstract string GetShortPositionString();
        public abstract void AddTeamStats(int teamId, int[] stats);
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public int Id { get; set; }
        public int Year { get; set; }
    }
}
