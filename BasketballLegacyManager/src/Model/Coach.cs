/*
 * Models a basketball coach with three ratings (offense, defense, development) on top of the
 * shared coach base. It also generates those ratings and contract asks by role and quality, and
 * hires the coach into or out of a team's staff slots. GenerateCoach fills Role, Goodness, Style,
 * Overall and the three attributes, and GetAskingLenght and GetAskingSalary then read Role and
 * Goodness, so they belong after it. JoinTeam and LeaveTeam key off EmployedRole instead, which
 * SetEmployedRole sets and which can differ from the Role the coach was generated for. Load and
 * GetLoadString store the three ratings as extra separated fields after the base fields, in the
 * same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BasketballLegacyManager.Trophies;
using BasketballLegacyManager.Utils;
using LegacyCore.Model;
using LegacyCore.Utils;

namespace BasketballLegacyManager.Model
{
    [Serializable]
    public class Coach : LegacyCoach
    {
        /// <summary>
        /// These are indexes into Attributes for the three ratings. GenerateCoach also uses them as
        /// positions in its baseValues arrays, so the values 0, 1 and 2 matter.
        /// </summary>
        public const int OFFENSE = 0;
        public const int DEFENSE = 1;
        public const int DEVELOPMENT = 2;
        public CoachingRole EmployedRole { get; set; }
        public CoachingRole Role { get; set; }

        /// <summary>
        /// One attribute for each of the three index constants above.
        /// </summary>
        public override int AttributesCount
        {
            get
            {
                return 3;
            }
        }

        /// <summary>
        /// Reads go through the base GetRating, while writes store the raw value straight into
        /// Attributes.
        /// </summary>
        public int Offense { get { return GetRating(OFFENSE); } set { Attributes[OFFENSE] = value; } }
        public int Defense { get { return GetRating(DEFENSE); } set { Attributes[DEFENSE] = value; } }
        public int Development { get { return GetRating(DEVELOPMENT); } set { Attributes[DEVELOPMENT] = value; } }

        public Coach(int id, string firstName, string lastName, Country nationality, DateTime birthday) : base(id, firstName, lastName, nationality, birthday)
        {
        }
        public Coach(int id, string firstName, string lastName, Country nationality, DateTime birthday, int height, int weight, Handed handed) : base(id, firstName, lastName, nationality, birthday, height, weight, handed)
        {
        }
        public Coach(string content) : base(content) { }
        public Coach() : base() { }

        /// <summary>
        /// Reads the three ratings that follow the base fields, starting at the index where
        /// base.Load stopped. It returns the index just past them, so a further override can keep
        /// reading. The order must match GetLoadString, and a non-numeric field makes
        /// Convert.ToInt32 throw.
        /// </summary>
        protected override (int index, string[] content) Load(string content)
        {
            (int index, string[] content) coachInfo = base.Load(content);
            var contentList = coachInfo.content;
            var index = coachInfo.index;
            Offense = Convert.ToInt32(contentList[index++]);
            Defense = Convert.ToInt32(contentList[index++]);
            Development = Convert.ToInt32(contentList[index++]);
            return (index, contentList);
        }

        /// <summary>
        /// Appends the separator and then each rating to the base string. For example, ratings 9,
        /// 8, 8 add three fields after the base ones, in the order Load reads them back.
        /// </summary>
        public override string GetLoadString()
        {
            string loadString = base.GetLoadString();
            var sep = SportLeague.Instance.SEPARATOR;
            var stats = new List<object>
            {
                Offense,
                Defense,
                Development
            };
            for (int index = 0; index < stats.Count; index++)
            {
                loadString += sep + stats[index].ToString();
            }
            return loadString;
        }

        public override void AddStats(StatType type, int teamId)
        {
            // The type argument does not change the record. It is always created as Regular for
            // the current league year and tagged with EmployedRole. It goes in the minor league
            // only for a minor head coach.
            Stats.Add(new CoachStats(EmployedRole == CoachingRole.MinorHeadCoach ? LeagueId.Minor : LeagueId.Major, teamId, StatType.Regular, SportLeague.Instance.Year, EmployedRole));
        }

        /// <summary>
        /// Sets Overall and a three-value baseValues table from role and quality. It then spreads
        /// those values over the three attributes by style, using coin flips, and picks
        /// TeamInterest along the way. The Overall bands 7-9, 4-6 and 1-3 match the thresholds
        /// SetRoleFromOverall uses to map a number back to a role.
        /// </summary>
        public override void GenerateCoach(int role, CoachingGoodness goodness, PlayStyle style)
        {
            LastHireYear = SportLeague.Instance.Year;
            Role = (CoachingRole)role;
            Goodness = goodness;
            Style = style;
            int[] baseValues;
            if (Role == CoachingRole.MajorHeadCoach)
            {
                if (Goodness == CoachingGoodness.Good)
                {
                    Overall = 9;
                    baseValues = new int[] { 9, 8, 8 };
                }
                else if (Goodness == CoachingGoodness.Average)
                {
                    Overall = 8;
                    baseValues = new int[] { 9, 7, 7 };
                }
                else
                {
                    Overall = 7;
                    baseValues = new int[] { 8, 7, 7 };
                }
            }
            else if(Role == CoachingRole.MajorAssistantCoach)
            {
                if (Goodness == CoachingGoodness.Good)
                {
                    Overall = 6;
                    baseValues = new int[] { 7, 7, 6 };
                }
                else if (Goodness == CoachingGoodness.Average)
                {
                    Overall = 5;
                    baseValues = new int[] { 7, 6, 6 };
                }
                else
                {
                    Overall = 4;
                    baseValues = new int[] { 6, 6, 5 };
                }
            }
            else
            {
                if (Goodness == CoachingGoodness.Good)
                {
                    Overall = 3;
                    baseValues = new int[] { 7, 5, 5 };
                }
                else if (Goodness == CoachingGoodness.Average)
                {
                    Overall = 2;
                    baseValues = new int[] { 6, 5, 5 };
                }
                else
                {
                    Overall = 1;
                    baseValues = new int[] { 5, 4, 4 };
                }
            }
            // Flex: Defense takes baseValues[0]. One flip gives Development baseValues[1] and
            // Offense baseValues[2], with interest SuperTeam or PlayoffsContender. The other gives
            // Offense baseValues[1] and Development baseValues[2], with SuperTeam or RealTanker.
            // For a good major head coach, {9, 8, 8} yields Defense 9 and the other two 8.
            if(Style == PlayStyle.Flex)
            { 
                List<int> indexes = new List<int>() { 0, 1, 2 };
                Attributes[DEFENSE] = baseValues[0];
                // List.Remove takes a value, while RemoveAt takes a position. After this removal
                // indexes holds {1, 2}, and after the next one {2}, so indexes[0] walks down
                // baseValues in order.
                indexes.Remove(0);
                int baseValueIndex;
                if (SportLeague.Instance.Generator.Next(0, 2) == 0)
                {
                    Attributes[DEVELOPMENT] = baseValues[indexes[0]];
                    indexes.RemoveAt(0);
                    baseValueIndex = OFFENSE;
                    TeamInterest = SportLeague.Instance.Generator.Next(0, 2) == 0 ? Status.SuperTeam : Status.PlayoffsContender;
                }
                else
                {
                    Attributes[OFFENSE] = baseValues[indexes[0]];
                    TeamInterest = SportLeague.Instance.Generator.Next(0, 2) == 0 ? Status.SuperTeam : Status.RealTanker;
                    indexes.RemoveAt(0);
                    baseValueIndex = DEVELOPMENT;
                }
                Attributes[baseValueIndex] = baseValues[indexes[0]];
            }
            else if (Style == PlayStyle.Defense)
            {
                List<int> indexes = new List<int>() { 0, 1, 2 };
                Attributes[OFFENSE] = baseValues[OFFENSE];
                indexes.Remove(OFFENSE);
                int baseValueIndex;
                if (SportLeague.Instance.Generator.Next(0, 2) == 0)
                {
                    Attributes[DEVELOPMENT] = baseValues[indexes[0]];
                    indexes.RemoveAt(0);
                    baseValueIndex = DEFENSE;
                    TeamInterest = SportLeague.Instance.Generator.Next(0, 2) == 0 ? Status.SuperTeam : Status.PlayoffsContender;
                }
                else
                {
                    Attributes[DEFENSE] = baseValues[indexes[0]];
                    TeamInterest = SportLeague.Instance.Generator.Next(0, 2) == 0 ? Status.SuperTeam : Status.RealTanker;
                    indexes.RemoveAt(0);
                    baseValueIndex = DEVELOPMENT;
                }
                Attributes[baseValueIndex] = baseValues[indexes[0]];
            }
            else
            {
                List<int> indexes = new List<int>() { 0, 1, 2 };
                Attributes[DEVELOPMENT] = baseValues[DEVELOPMENT];
                indexes.Remove(DEVELOPMENT);
                int baseValueIndex;
                if (SportLeague.Instance.Generator.Next(0, 2) == 0)
                {
                    Attributes[OFFENSE] = baseValues[indexes[0]];
                    indexes.RemoveAt(0);
                    baseValueIndex = DEFENSE;
                    // Development comes when the first draw is 0 of two values; otherwise a second
                    // draw splits between SuperTeam and PlayoffsContender.
                    TeamInterest = SportLeague.Instance.Generator.Next(0, 2) == 0 ? Status.Development : SportLeague.Instance.Generator.Next(0, 2) == 0 ? Status.SuperTeam : Status.PlayoffsContender;
                }
                else
                {
                    Attributes[DEFENSE] = baseValues[indexes[0]];
                    // Here Development needs a 0 out of three possible values from Next(0, 3);
                    // otherwise a second draw splits between SuperTeam and RealTanker.
                    TeamInterest = SportLeague.Instance.Generator.Next(0, 3) == 0 ? Status.Development : SportLeague.Instance.Generator.Next(0, 2) == 0 ? Status.SuperTeam : Status.RealTanker;
                    indexes.RemoveAt(0);
                    baseValueIndex = OFFENSE;
                }
                Attributes[baseValueIndex] = baseValues[indexes[0]];
            }

            // Runs only after all three attributes have been assigned.
            SetBoostValues();
        }
        /// <summary>
        /// Zero means no length has been drawn yet. The first call draws one from the band for the
        /// role and quality and caches it, so later calls return the same value while AskingLenght
        /// stays nonzero. Bad and Average share a band in every role.
        /// </summary>
        public override int GetAskingLenght()
        {
            if (AskingLenght == 0)
            {
                var min = 0;
                var max = 0;
                if (Role == CoachingRole.MajorHeadCoach)
                {
                    if (Goodness == CoachingGoodness.Bad)
                    {
                        min = 4;
                        max = 5;
                    }
                    else if (Goodness == CoachingGoodness.Average)
                    {
                        min = 4;
                        max = 5;
                    }
                    else
                    {
                        min = 5;
                        max = 6;
                    }
                }
                else if (Role == CoachingRole.MajorAssistantCoach)
                {
                    if (Goodness == CoachingGoodness.Bad)
                    {
                        min = 3;
                        max = 4;
                    }
                    else if (Goodness == CoachingGoodness.Average)
                    {
                        min = 3;
                        max = 4;
                    }
                    else
                    {
                        min = 4;
                        max = 5;
                    }
                }
                else
                {
                    if (Goodness == CoachingGoodness.Bad)
                    {
                        min = 2;
                        max = 3;
                    }
                    else if (Goodness == CoachingGoodness.Average)
                    {
                        min = 2;
                        max = 3;
                    }
                    else
                    {
                        min = 3;
                        max = 4;
                    }
                }
                // Passing max + 1 makes max reachable when the upper bound is exclusive, as with
                // System.Random.Next; a good major head coach then asks for 5 or 6.
                AskingLenght = SportLeague.Instance.Generator.Next(min, max + 1);
            }
            return AskingLenght;
        }
        /// <summary>
        /// Uses the same caching as GetAskingLenght, with zero as the not-yet-drawn mark. The bands
        /// rise with quality within three groups: MinorHeadCoach 200,000-600,000,
        /// MajorAssistantCoach 700,000-1,400,000, and every other role 1,500,000-3,000,000.
        /// </summary>
        public override int GetAskingSalary()
        {
            if (AskingSalary == 0)
            {
                var min = 0;
                var max = 0;
                if (Role == CoachingRole.MinorHeadCoach)
                {
                    if (Goodness == CoachingGoodness.Bad)
                    {
                        min = 200000;
                        max = 400000;
                    }
                    else if (Goodness == CoachingGoodness.Average)
                    {
                        min = 300000;
                        max = 500000;
                    }
                    else
                    {
                        min = 400000;
                        max = 600000;
                    }
                }
                else if (Role == CoachingRole.MajorAssistantCoach)
                {
                    if (Goodness == CoachingGoodness.Bad)
                    {
                        min = 700000;
                        max = 1000000;
                    }
                    else if (Goodness == CoachingGoodness.Average)
                    {
                        min = 950000;
                        max = 1150000;
                    }
                    else
                    {
                        min = 1100000;
                        max = 1400000;
                    }
                }
                else
                {
                    if (Goodness == CoachingGoodness.Bad)
                    {
                        min = 1500000;
                        max = 2000000;
                    }
                    else if (Goodness == CoachingGoodness.Average)
                    {
                        min = 2000000;
                        max = 2500000;
                    }
                    else
                    {
                        min = 2500000;
                        max = 3000000;
                    }
                }
                AskingSalary = SportLeague.Instance.Generator.Next(min, max + 1);
            }
            return AskingSalary;
        }
        public override int GetEmployedRole()
        {
            return (int)EmployedRole;
        }
        public override string GetRoleString()
        {
            return BasketballExtension.GetString(Role);
        }
        public override string GetShortRoleString()
        {
            return BasketballExtension.GetShortString(Role);
        }
        public override string GetEmployedRoleString()
        {
            return BasketballExtension.GetString(EmployedRole);
        }
        public override string GetShortEmployedRoleString()
        {
            return BasketballExtension.GetShortString(EmployedRole);
        }
        /// <summary>
        /// Places the coach in a staff slot chosen by EmployedRole and returns the team whose slot
        /// was filled. That is the given team, or its affiliate when a minor head coach is hired
        /// through a major team. TeamId ends up pointing at the team the coach is listed under, and
        /// a Regular stats record is opened for it.
        /// </summary>
        public override LegacyTeam JoinTeam(LegacyTeam team)
        {
            LegacyTeam minorTeam = team;
            if(EmployedRole == CoachingRole.MajorHeadCoach)
            {
                TeamId = team.Id;
                team.SetCoach(Team.HEAD_COACH, this);
            }
            else if(EmployedRole == CoachingRole.MinorHeadCoach)
            {
                if (team.IsMinor)
                {
                    TeamId = team.Id;
                    team.SetCoach(Team.HEAD_COACH, this);
                }
                else
                {
                    // A minor head coach hired through a major team goes to that team's affiliate,
                    // and TeamId takes the affiliate id rather than the major team's.
                    minorTeam = team.GetAffiliate();
                    minorTeam.SetCoach(Team.HEAD_COACH, this);
                    TeamId = team.Affiliate;
                }
            }
            else
            {
                TeamId = team.Id;
                // An assistant already listed among the team's non-null coaches is not placed
                // again. Otherwise the assistant slot is used when it is empty, and the associate
                // slot when it is not.
                if(team.Coaches.Where(x => x != null).Count(x => x.Id == Id) == 0)
                {
                    if(team.GetCoach(Team.ASSISTANT_COACH) == null || team.GetCoach(Team.ASSISTANT_COACH).Id == Id)
                        team.SetCoach(Team.ASSISTANT_COACH, this);
                    else
                        team.SetCoach(Team.ASSOCIATE_COACH, this);
                }
            }
            // Runs for every branch, after TeamId has been set.
            AddStats(StatType.Regular, TeamId);
            return minorTeam;
        }
        public override void LeaveTeam()
        {
            // The team is looked up before TeamId is cleared, because the lookup needs the old id.
            // The contract and team link are dropped even when no team is found.
            var team = SportLeague.Instance.GetTeam(TeamId) as Team;
            Contract = null;
            TeamId = NO_TEAM;
            if (team != null)
            {
                var isMinor = team.IsMinor;
                if (EmployedRole == CoachingRole.MinorHeadCoach || EmployedRole == CoachingRole.MajorHeadCoach)
                {
                    // A minor head coach whose TeamId names a major team sits on that team's
                    // affiliate, so the affiliate's head slot is cleared instead.
                    if (!isMinor && EmployedRole == CoachingRole.MinorHeadCoach)
                    {
                        (team.GetAffiliate() as Team).HeadCoach = null;
                    }
                    else
                        team.HeadCoach = null;
                }
                else
                {
                    // An assistant is removed from the associate slot only if that slot holds this
                    // coach's Id; in every other case the assistant slot is cleared.
                    if (team.AssociateCoach != null && team.AssociateCoach.Id == Id)
                        team.AssociateCoach = null;
                    else
                        team.AssistantCoach = null;
                }
            }
        }

        public override void SetEmployedRole(int role)
        {
            EmployedRole = (CoachingRole)role;
        }
        /// <summary>
        /// Inverts the Overall bands from GenerateCoach: 7 and up is a major head coach, 4 to 6 a
        /// major assistant, and anything lower, zero or negative included, a minor head coach.
        /// </summary>
        public override void SetRoleFromOverall(int overall)
        {
            if(overall >= 7)
            {
                Role = CoachingRole.MajorHeadCoach;
            }    
            else if(overall >= 4)
            {
                Role = CoachingRole.MajorAssistantCoach;
            }
            else
            {
                Role = CoachingRole.MinorHeadCoach;
            }
        }
        public override int GetRole()
        {
            return (int)Role;
        }
        /// <summary>
        /// Builds a Coach from the constructor values plus Attributes, Role, Contract,
        /// EmployedRole, Style and TeamInterest. Goodness, Overall, TeamId, stats and asking values
        /// are not set on the new object here.
        /// </summary>
        public override LegacyCoach Copy()
        {
            return new Coach(Id, FirstName, LastName, Nationality, Birthday, Height, Weight, Handed)
            {
                Attributes = Attributes,
                Role = Role,
                Contract = Contract,
                EmployedRole = EmployedRole,
                Style = Style,
                TeamInterest = TeamInterest
            };
        }
    }
}
