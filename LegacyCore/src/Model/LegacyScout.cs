using System;
using System.Collections.Generic;
using System.Linq;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    /// <summary>
    /// A scout. Region holds the familiarity with each scouting region (index from
    /// GetRegionIndex), from 0 (F) to 4 (A); Prospect holds the ids of the rookies assigned.
    /// </summary>
    [Serializable]
    public abstract class LegacyScout : Person
    {
        /// <summary>
        /// The grade of each familiarity, from 0 up to 4.
        /// </summary>
        private static readonly Motivation[] Grades = { Motivation.Unacceptable, Motivation.DoesNotMeetExpectations, Motivation.MeetsExpectations, Motivation.ExceedsExpectations, Motivation.Champions };
        private static readonly string[] GradeLetters = { "F", "D", "C", "B", "A" };

        public int AskingSalary { get; set; }

        /// <summary>
        /// The weeks left on the assignment; 0 means unassigned.
        /// </summary>
        public int AssignementLenght { get; set; }

        public Country? AssignementRegion { get; set; }

        /// <summary>
        /// Leaves the user team and drops the assignment.
        /// </summary>
        public void Fire()
        {
            SportLeague.Instance.GetTeam(TeamId)?.ScoutList.Remove(this);
            TeamId = SportLeague.Instance.UFA_TEAM_ID;
            Employed = false;
            Salary = 0;
            Lenght = 0;
            AssignementLenght = 0;
            AssignementRegion = null;
            Prospect.Clear();
        }

        /// <summary>
        /// Better scouts ask for longer contracts: 1 to 3 years.
        /// </summary>
        public int GetAskingLenght()
        {
            return 1 + Region.Max() / 2;
        }

        /// <summary>
        /// The league's scouting regions from the most to the least familiar.
        /// </summary>
        public List<Country> GetOrderedRegionFamiliarity()
        {
            return SportLeague.Instance.GetMainScoutGenerationCountries().OrderByDescending(x => Region[GetRegionIndex(x)]).ToList();
        }

        /// <summary>
        /// The grade of a familiarity value, as the colour scale the views use.
        /// </summary>
        public Motivation GetRegionEnum(int index)
        {
            return Grades[Math.Max(0, Math.Min(Grades.Length - 1, index))];
        }

        /// <summary>
        /// The letter of a familiarity value, from "F" (0) to "A" (4).
        /// </summary>
        public string GetRegionLetter(int index)
        {
            return GradeLetters[Math.Max(0, Math.Min(GradeLetters.Length - 1, index))];
        }

        /// <summary>
        /// The scout joins the user team when the salary reaches the asking salary.
        /// </summary>
        public bool Hire(int salary, int length)
        {
            if (salary < GetAskingSalary())
            {
                return false;
            }

            Salary = salary;
            Lenght = length;
            Employed = true;
            TeamId = SportLeague.Instance.UserTeam.Id;
            if (!SportLeague.Instance.UserTeam.ScoutList.Contains(this))
            {
                SportLeague.Instance.UserTeam.ScoutList.Add(this);
            }

            return true;
        }

        /// <summary>
        /// The contract length in years; 0 when unemployed.
        /// </summary>
        public int Lenght { get; set; }

        public List<int> Prospect { get; set; }
        public int[] Region { get; set; }
        public int Salary { get; set; }

        /// <summary>
        /// Assigns the scout to the region for the given number of weeks; with clear, the prospects
        /// of the previous assignment are dropped.
        /// </summary>
        public void SetAssignement(Country region, int length, bool b)
        {
            AssignementRegion = region;
            AssignementLenght = length;
            if (b)
            {
                Prospect.Clear();
            }
        }

        /// <summary>
        /// A week of the assignment: every (5 - familiarity with its region) weeks, each prospect
        /// followed gains a scouting tier (up to EXCELLENT + 1) and 25 points of interest.
        /// </summary>
        internal void ScoutWeek()
        {
            if (AssignementLenght == 0)
            {
                return;
            }
            AssignementLenght--;
            if (AssignementLenght % (Grades.Length - Region[GetRegionIndex(AssignementRegion)]) != 0)
            {
                return;
            }
            foreach (LegacyRookie rookie in Prospect.Select(SportLeague.Instance.GetRookie).Where(x => x != null && x.Tier <= LegacyScoutLevel.EXCELLENT))
            {
                rookie.Tier++;
                rookie.PointScout += 25;
            }
        }

        public void SetProspectList(List<int> prospects)
        {
            Prospect = prospects.ToList();
        }

        /// <summary>
        /// The tier (Unacceptable to Champions, the same scale as GetRegionEnum) is the familiarity
        /// with the home region (RegionPair); the other regions are one grade lower. The asking
        /// salary is 100,000 per grade plus 100,000, half as much again for a greedy scout.
        /// </summary>
        public LegacyScout(int id, string firstname, string lastname, Country country, DateTime birthday, Motivation tier, bool greedy)
        {
            Id = id;
            FirstName = firstname;
            LastName = lastname;
            Nationality = country;
            Birthday = birthday;
            TeamId = SportLeague.Instance.UFA_TEAM_ID;
            Prospect = new List<int>();
            SetRegionPair();
            int level = Math.Max(0, Array.IndexOf(Grades, tier));
            Region = new int[SportLeague.Instance.GetMainScoutGenerationCountries().Count];
            for (int i = 0; i < Region.Length; i++)
            {
                Region[i] = Math.Max(0, level - 1);
            }

            foreach (Country home in RegionPair)
            {
                Region[GetRegionIndex(home)] = level;
            }

            AskingSalary = Convert.ToInt32((level + 1) * 100000 * (greedy ? 1.5f : 1f));
        }

        public bool Employed { get; set; }

        /// <summary>
        /// The scout's home regions, set by SetRegionPair.
        /// </summary>
        public Country[] RegionPair { get; set; }

        public int GetAskingSalary()
        {
            return AskingSalary;
        }

        protected abstract void SetRegionPair();
        public abstract Country GetCountryFromIndex(int index);
        public abstract int GetRegionIndex(Country? country);
    }
}
