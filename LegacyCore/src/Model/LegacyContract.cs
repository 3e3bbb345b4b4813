using System;
using System.Linq;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    /// <summary>
    /// A contract: a yearly salary for a number of remaining years with a team. An asking contract
    /// also holds in Salaries the salary asked for each possible length (index = length - 1).
    /// </summary>
    [Serializable]
    public abstract class LegacyContract
    {
        private int salary;

        public LegacyContract(int teamId, int salary, int length) : this(teamId, new[] { salary }, length)
        {
        }

        public LegacyContract(int teamId, int[] salary, int length)
        {
            TeamId = teamId;
            Salaries = salary;
            this.salary = salary.Length > 0 ? salary[0] : 0;
            Length = length;
            OriginalLength = length;
            DaySigned = SportLeague.Instance?.Today?.Date ?? DateTime.MinValue;
        }

        public int TeamId { get; set; }

        /// <summary>
        /// The yearly salary; for an asking contract, the salary asked for the asked Length.
        /// </summary>
        public int Salary
        {
            get { return IsAskingContract ? GetSalary(Length - 1) : salary; }
            set { salary = value; }
        }

        public int[] Salaries { get; set; }
        public int Length { get; set; }
        public int OriginalLength { get; set; }

        /// <summary>
        /// The salary spread over the days of a season.
        /// </summary>
        public float DailyCapHit
        {
            get { return SportLeague.Instance.SeasonDays > 0 ? Salary / (float)SportLeague.Instance.SeasonDays : 0f; }
        }

        public DateTime DaySigned { get; set; }
        public LegacyContract Extension { get; set; }
        public bool IsAskingContract { get; set; }
        public bool IsExtension { get; set; }

        public bool IsExpired()
        {
            return Length <= 0;
        }

        /// <summary>
        /// The salary of the zero-based index in Salaries; a one-salary contract gives Salary for
        /// every index.
        /// </summary>
        public int GetSalary(int yearIndex)
        {
            if (Salaries == null || Salaries.Length <= 1)
            {
                return salary;
            }

            return Salaries[Math.Max(0, Math.Min(yearIndex, Salaries.Length - 1))];
        }

        public abstract LegacyContract Retain(float percent);
        public abstract bool CanBeRetain();
        public abstract int GetBuyoutLength();
        public abstract int GetBuyoutSalary(int age);
        public abstract int GetContractValue(Athlete athlete);
        /// <summary>
        /// A copy that keeps the given share of the salary, as the receiving team of a trade with
        /// retention would pay it: 0.75 keeps 75%.
        /// </summary>
        public LegacyContract CopyWithRetention(float percent)
        {
            LegacyContract copy = (LegacyContract)MemberwiseClone();
            copy.Salaries = Salaries?.Select(x => (int)(x * percent)).ToArray();
            copy.Salary = (int)(salary * percent);
            copy.IsRetainedContract = true;
            return copy;
        }

        public bool IsRetainedContract { get; set; }
        public string PlayerName { get; set; }

        /// <summary>
        /// Length and salary, e.g. "3x1.5M".
        /// </summary>
        public string Short()
        {
            return Length + "x" + Conv.ToString(Salary);
        }
    }
}
