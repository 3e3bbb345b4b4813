using System;
using System.Collections.Generic;
using System.Linq;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    /// <summary>
    /// A coach. Attributes holds one rating from 0 (E) to 9 (A+) per attribute, Overall the same
    /// scale for the coach as a whole; Boosts is what each attribute adds to a team's rating.
    /// </summary>
    [Serializable]
    public abstract class LegacyCoach : Person
    {
        /// <summary>
        /// The letter of each rating, from 9 down to 0.
        /// </summary>
        private static readonly string[] Letters = { "A+", "A", "B+", "B", "C+", "C", "D+", "D", "E+", "E" };

        public int RetiredTeamId { get; set; }

        public string GetAskingContractString()
        {
            return GetAskingLenght() + "x" + Conv.ToString(GetAskingSalary());
        }

        public string OverallString()
        {
            return ToLetter(Overall);
        }

        public LegacyCoach()
        {
            Attributes = new int[AttributesCount];
            Boosts = new float[AttributesCount];
            Stats = new List<LegacyStats>();
            Awards = new List<LegacyTrophy>();
            TeamId = NO_TEAM;
        }

        /// <summary>
        /// Rebuilds a coach from GetLoadString's content, through the virtual Load, then sets the
        /// boosts from the loaded attributes.
        /// </summary>
        public LegacyCoach(string content) : this()
        {
            Load(content);
            SetBoostValues();
        }

        public LegacyCoach(int id, string firstName, string lastName, Country nationality, DateTime birthday) : this()
        {
            Id = id;
            FirstName = firstName;
            LastName = lastName;
            Nationality = nationality;
            Birthday = birthday;
        }

        public LegacyCoach(int id, string firstName, string lastName, Country nationality, DateTime birthday, int height, int weight, Handed handed)
            : this(id, firstName, lastName, nationality, birthday)
        {
            Height = height;
            Weight = weight;
            Handed = handed;
        }

        public int[] Attributes { get; set; }
        public float[] Boosts { get; set; }
        public LegacyContract Contract { get; set; }
        /// <summary>
        /// Whether the coach holds a job: set by Hire and Fire, and lost when the coach leaves his
        /// team (LeaveTeam clears TeamId).
        /// </summary>
        public bool Employed { get => employed && TeamId != NO_TEAM; set => employed = value; }
        private bool employed;
        public CoachingGoodness Goodness { get; set; }
        public int LastHireYear { get; set; }
        public int Overall { get; set; }

        /// <summary>
        /// The athlete this coach was as a player, for a reoriented player.
        /// </summary>
        public int PlayerId { get; set; }

        public PlayStyle Style { get; set; }
        public Status TeamInterest { get; set; }

        /// <summary>
        /// The cached asking length; 0 until GetAskingLenght sets it.
        /// </summary>
        public int AskingLenght { get; set; }

        /// <summary>
        /// The cached asking salary; 0 until GetAskingSalary sets it.
        /// </summary>
        public int AskingSalary { get; set; }

        public const int NO_TEAM = -1;

        /// <summary>
        /// One stats line per team joined, the last one being the current.
        /// </summary>
        public List<LegacyStats> Stats { get; set; }

        /// <summary>
        /// Leaves the team and becomes a free coach; in the news.
        /// </summary>
        public void Fire()
        {
            LegacyTeam team = SportLeague.Instance.GetTeam(TeamId);
            News.Add(NewsType.STAFF, Id, team, FullName + " is fired by " + team?.CityName + ".", false);
            LeaveTeam();
            Employed = false;
        }

        public LegacyStats GetCurrentSeasonStats()
        {
            return Stats.LastOrDefault();
        }

        public int GetRating(int attribute)
        {
            return Attributes[attribute];
        }

        /// <summary>
        /// Signs the coach for the role; the contract goes to the team JoinTeam actually joined.
        /// The hiring is in the news.
        /// </summary>
        public void Hire(int salary, int length, int role, LegacyTeam team)
        {
            SetEmployedRole(role);
            LegacyTeam joined = JoinTeam(team);
            Contract = SportLeague.Instance.Factory.Contract(joined.Id, length, salary);
            Employed = true;
            LastHireYear = SportLeague.Instance.Year;
            News.Add(NewsType.STAFF, Id, joined, FullName + " is hired by " + joined.CityName + ".", false);
        }

        /// <summary>
        /// The coach accepts the asking salary, or 90% of it from a team that matches at least
        /// half of what the coach looks for (GetMatch).
        /// </summary>
        public bool Offer(int salary, int length, int role, Status status, PlayStyle style)
        {
            int asking = GetAskingSalary();
            return salary >= asking || (GetMatch(status, style) >= 50 && salary >= asking * 0.9f);
        }

        /// <summary>
        /// Moves the coach to another role of the team, keeping the contract.
        /// </summary>
        public void Promote(int role, LegacyTeam team)
        {
            LegacyContract contract = Contract;
            LeaveTeam();
            SetEmployedRole(role);
            JoinTeam(team);
            Contract = contract;
        }

        /// <summary>
        /// Each boost is half a point per rating point above 5 (or below it): a 9 gives 2, a 1
        /// gives -2.
        /// </summary>
        public void SetBoostValues()
        {
            Boosts = Attributes.Select(x => (x - 5) * 0.5f).ToArray();
        }

        /// <summary>
        /// The percentage of what the coach looks for that the team offers: half for the team
        /// status (TeamInterest), half for the play style.
        /// </summary>
        public float GetMatch(Status status, PlayStyle style)
        {
            return (status == TeamInterest ? 50f : 0f) + (style == Style ? 50f : 0f);
        }

        /// <summary>
        /// Reads the fields written by GetLoadString and returns the next index with the split
        /// content. The role is set back from Overall (SetRoleFromOverall).
        /// </summary>
        protected virtual (int index, string[] content) Load(string content)
        {
            string[] split = Split(content);
            int index = LoadPerson(split);
            Overall = ToInt(split[index++]);
            Goodness = ToEnum<CoachingGoodness>(split[index++]);
            Style = ToEnum<PlayStyle>(split[index++]);
            TeamInterest = ToEnum<Status>(split[index++]);
            Employed = Convert.ToBoolean(split[index++]);
            SetEmployedRole(ToInt(split[index++]));
            LastHireYear = ToInt(split[index++]);
            PlayerId = ToInt(split[index++]);
            RetiredTeamId = ToInt(split[index++]);
            AskingSalary = ToInt(split[index++]);
            AskingLenght = ToInt(split[index++]);
            int salary = ToInt(split[index++]);
            int length = ToInt(split[index++]);
            Contract = length > 0 ? SportLeague.Instance.Factory.Contract(TeamId, length, salary) : null;
            SetRoleFromOverall(Overall);
            return (index, split);
        }

        public abstract LegacyCoach Copy();
        public abstract LegacyTeam JoinTeam(LegacyTeam team);
        public abstract int AttributesCount { get; }
        public abstract int GetAskingLenght();
        public abstract int GetAskingSalary();
        public abstract int GetEmployedRole();
        public abstract int GetRole();
        public abstract string GetEmployedRoleString();

        /// <summary>
        /// The coach as one SEPARATOR-joined line: the Person fields (see GetPersonLoadFields),
        /// then overall, goodness, style, team interest, employed, employed role (number), last
        /// hire year, player id, retired team id, asking salary, asking length, contract salary
        /// and contract length (0 and 0 without a contract). Subclasses append their fields after
        /// these; stats and awards are not part of it.
        /// </summary>
        public virtual string GetLoadString()
        {
            List<object> fields = GetPersonLoadFields();
            fields.AddRange(new object[] { Overall, Goodness, Style, TeamInterest, Employed, GetEmployedRole(), LastHireYear, PlayerId, RetiredTeamId,
                AskingSalary, AskingLenght, Contract?.Salary ?? 0, Contract?.Length ?? 0 });
            return Join(fields);
        }

        public abstract string GetRoleString();
        public abstract string GetShortEmployedRoleString();
        public abstract string GetShortRoleString();
        public abstract void AddStats(StatType type, int teamId);
        public abstract void GenerateCoach(int role, CoachingGoodness goodness, PlayStyle style);
        public abstract void LeaveTeam();
        public abstract void SetEmployedRole(int role);
        public abstract void SetRoleFromOverall(int overall);
        public List<LegacyTrophy> Awards { get; set; }

        public override void AddTrophy(LegacyTrophy trophy)
        {
            Awards.Add(trophy);
        }

        /// <summary>
        /// The letter of a rating: 9 is "A+", 8 "A", 7 "B+" ... 1 "E+", 0 "E".
        /// </summary>
        public string ToLetter(int rating)
        {
            return Letters[9 - Math.Max(0, Math.Min(9, rating))];
        }
    }
}
