using System;
using System.Collections.Generic;
using System.Linq;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    /// <summary>
    /// A player or a prospect: ratings, contract state, career records.
    /// </summary>
    [Serializable]
    public abstract class Athlete : Person
    {
        /// <summary>
        /// This year's record of the given type in the league; several records of the season
        /// (one per team after a trade) are added into one. Null when there is none.
        /// </summary>
        public LegacyStats GetStats(StatType type, LeagueId league)
        {
            List<LegacyStats> stats = CareerStats.Where(x => x.Type == type && x.League == league && x.Season == SportLeague.Instance.Year).ToList();
            return stats.Count == 0 ? null : stats.Aggregate((a, b) => a.Add(b));
        }

        public LegacyStats GetThisYearStats(StatType type, LeagueId league)
        {
            return GetStats(type, league);
        }

        /// <summary>
        /// The asking contract, shortened to what the team may offer, as "length x salary".
        /// </summary>
        public string GetAskingContractShort(LegacyTeam team)
        {
            LegacyContract ask = GetAskContract();
            int length = Math.Max(1, Math.Min(ask.Length, GetMaxContractLength(team)));
            return length + "x" + Conv.ToString(ask.GetSalary(length - 1));
        }

        public bool HasOffer()
        {
            return Offers.Count > 0;
        }

        public bool ExpansionEligible { get; set; }
        public bool ExpansionProtected { get; set; }

        /// <summary>
        /// The change of overall since the last value kept in OverallHistory (0 without history).
        /// </summary>
        public int GetDeltaOverall()
        {
            return OverallHistory.Count == 0 ? 0 : Overall - OverallHistory.Last();
        }

        public string GetExtensionString()
        {
            return Contract?.Extension == null ? "" : Contract.Extension.Short();
        }

        /// <summary>
        /// Health (0 to 2) as a grade, one above it: 0 (the most resistant, as CreatePlayer
        /// sets a "High" injury resistance) is ExceedsExpectations, 2 DoesNotMeetExpectations.
        /// </summary>
        public Motivation GetHealth()
        {
            return (Motivation)((int)Math.Floor(Health) + 1);
        }

        public int GetLength()
        {
            return HasValidContract() ? Contract.Length : 0;
        }

        /// <summary>
        /// The team the athlete played the most regular-season games for; the current team when
        /// there is no record.
        /// </summary>
        public LegacyTeam GetMainTeam()
        {
            var best = CareerStats.Where(x => x.Type == StatType.Regular).GroupBy(x => x.Team)
                .OrderByDescending(x => x.Sum(y => y.GamePlayed)).FirstOrDefault();
            return SportLeague.Instance.GetTeam(best == null ? TeamId : best.Key);
        }

        public int Number { get; set; }

        /// <summary>
        /// Each number worn, with the team it was worn for, oldest first.
        /// </summary>
        public List<(int team, int number)> Numbers { get; set; }

        /// <summary>
        /// The overall at the end of each past season, oldest first.
        /// </summary>
        public List<int> OverallHistory { get; set; }

        public bool Retired { get; set; }

        public void SetNumber(int number)
        {
            Number = number;
            if (Numbers.Count == 0 || Numbers.Last() != (TeamId, number))
            {
                Numbers.Add((TeamId, number));
            }
        }

        public List<LegacyTrophy> Trophy { get; set; }

        public bool Injured { get { return Injuries.Count > 0; } }

        public bool IsRookie { get; set; }

        /// <summary>
        /// A sort key for random orderings.
        /// </summary>
        public int Random { get; set; }

        public LegacyStats ThisYearStatsPlayoffs(LeagueId league)
        {
            return GetStats(StatType.Playoffs, league);
        }

        public Athlete()
        {
            Numbers = new List<(int team, int number)>();
            OverallHistory = new List<int>();
            Trophy = new List<LegacyTrophy>();
            CareerStats = new List<LegacyStats>();
            Offers = new List<LegacyContract>();
            TeamBuyout = new List<(int, int)>();
            Injuries = new List<LegacyInjury>();
        }

        /// <summary>
        /// Rebuilds an athlete from GetLoadString's content, through the virtual Load.
        /// </summary>
        public Athlete(string content) : this()
        {
            Load(content);
        }

        public Athlete(int id, string firstName, string lastName, Country nationality, DateTime birthday, int height, int weight, Handed handed, Potential potential, Motivation motivation, LegacyContract contract, (int, int, int, int, int) drafted, float health, int favoriteNumber, Motivation discipline) : this()
        {
            Id = id;
            FirstName = firstName;
            LastName = lastName;
            Nationality = nationality;
            Birthday = birthday;
            Height = height;
            Weight = weight;
            Handed = handed;
            Potential = potential;
            OriginalPotential = potential;
            Motivation = motivation;
            OriginalMotivation = motivation;
            Contract = contract;
            Drafted = drafted;
            // The draft year is the year the athlete becomes eligible to sign.
            YearEligibility = drafted.Item1;
            Health = health;
            FavoriteNumber = favoriteNumber;
            Discipline = discipline;
            if (contract != null)
            {
                TeamId = contract.TeamId;
            }
        }

        public int Overall { get { return GetOverall(); } }

        /// <summary>
        /// The trade value, kept by the trade AI.
        /// </summary>
        public int Value { get; set; }

        public Potential Potential { get; set; }
        public Potential Goodness { get { return GetGoodness(Overall); } }
        public Potential OriginalPotential { get; set; }
        public Motivation Motivation { get; set; }
        public Motivation OriginalMotivation { get; set; }

        /// <summary>
        /// Kept as its grade (GetGrade), the word its badge shows: a discipline given in the
        /// model's words (Bad) is Unacceptable.
        /// </summary>
        public Motivation Discipline { get { return discipline; } set { discipline = value.GetGrade(); } }
        private Motivation discipline;

        /// <summary>
        /// Injury resistance from 0 to 2 (0 is the most resistant).
        /// </summary>
        public float Health { get; set; }

        public int FavoriteNumber { get; set; }
        public LegacyContract Contract { get; set; }
        public LegacyContract AskingContract { get; set; }
        public ContractStatus ContractStatus { get; set; }

        /// <summary>
        /// (year, round, pick, team id, extra) of the draft.
        /// </summary>
        public (int, int, int, int, int) Drafted { get; set; }

        public bool AutoGenerated { get; set; }
        public bool Custom { get; set; }
        public bool Edited { get; set; }
        public bool NeedGeneratedFace { get; set; }
        public bool HadContract { get; set; }
        public bool HasOfferSheet { get; set; }
        public bool OnATournament { get; set; }
        public int OnInjuryReserve { get; set; }
        public bool OnLineUp { get; set; }
        public bool OnRoster { get; set; }
        public int YearEligibility { get; set; }
        public int RetirementAge { get; set; }
        public int MaxOverall { get; set; }
        public float NaturalProgression { get; set; }
        public float PotentialProgression { get; set; }
        public float MotivationProgression { get; set; }
        public ProgressionCurve ProgressionCurve { get; set; }
        public int LeaderShip { get; set; }
        public List<LegacyStats> CareerStats { get; set; }
        public List<LegacyContract> Offers { get; set; }

        /// <summary>
        /// (team id, year) of each buyout.
        /// </summary>
        public List<(int, int)> TeamBuyout { get; set; }

        public List<LegacyInjury> Injuries { get; set; }

        public void AddHistory(HistoryTransaction transaction, DateTime date, string description)
        {
            History.Add(new History(transaction, date, description));
        }

        public override void AddTrophy(LegacyTrophy trophy)
        {
            Trophy.Add(trophy);
        }

        /// <summary>
        /// Releases the athlete from his team: the team keeps the buyout (Contract.GetBuyoutLength
        /// years at GetBuyoutSalary) as dead cap, the buyout is recorded in TeamBuyout and he
        /// becomes an unrestricted free agent.
        /// </summary>
        public void Buyout()
        {
            LegacyTeam team = GetTeam();
            LegacySportLeague league = SportLeague.Instance;
            if (team == null || !HasValidContract())
            {
                return;
            }
            LegacyContract dead = league.Factory.Contract(team.Id, Contract.GetBuyoutLength(), Contract.GetBuyoutSalary(Age));
            dead.PlayerName = FullName;
            team.DeadCapSpace.Add(dead);
            TeamBuyout.Add((team.Id, league.Year));
            league.LeaveTeam(this, team);
            Contract = null;
            AskingContract = null;
            TeamId = league.UFA_TEAM_ID;
            ContractStatus = ContractStatus.FreeAgent;
            OnBecomingFreeAgent();
            AddHistory(HistoryTransaction.Buyout, league.Today?.Date ?? DateTime.Now, "Bought out by " + team.CityName);
            league.UpdateLineup(team, false);
        }

        /// <summary>
        /// Removes the athlete from the team's captain and alternate captain seats.
        /// </summary>
        public void ClearCaptain(LegacyTeam team)
        {
            if (team.Captain == Id)
            {
                team.Captain = 0;
            }

            if (team.AlternateOne == Id)
            {
                team.AlternateOne = 0;
            }

            if (team.AlternateTwo == Id)
            {
                team.AlternateTwo = 0;
            }
        }

        /// <summary>
        /// Gives the athlete a face of the fake face pack (FakeFacePack: its file names), drawn at
        /// random; without a pack the athlete keeps none.
        /// </summary>
        public void GenerateFace()
        {
            if (SportLeague.Instance.FakeFacePack is List<string> faces && faces.Count > 0)
            {
                FaceId = faces.Random();
            }
            NeedGeneratedFace = false;
        }

        /// <summary>
        /// The asking contract, made once by SetAskContract and then reused.
        /// </summary>
        public LegacyContract GetAskContract()
        {
            if (AskingContract == null)
            {
                AskingContract = SetAskContract();
            }

            return AskingContract;
        }

        /// <summary>
        /// The cheapest of the asked deals of 1 to length years: a contract of that length at
        /// its asked salary.
        /// </summary>
        public LegacyContract GetMinAsk(int length)
        {
            LegacyContract ask = GetAskContract();
            int years = Enumerable.Range(1, Math.Max(1, length)).OrderBy(x => ask.GetSalary(x - 1)).First();
            return SportLeague.Instance.Factory.Contract(TeamId, years, ask.GetSalary(years - 1));
        }

        /// <summary>
        /// The highest overall of the career, the current one included.
        /// </summary>
        public int GetMaxOverall()
        {
            return Math.Max(Overall, OverallHistory.DefaultIfEmpty(0).Max());
        }

        /// <summary>
        /// The number of seasons with regular-season games in the main league.
        /// </summary>
        public int GetProYears()
        {
            return CareerStats.Where(x => x.Type == StatType.Regular && x.League == LeagueId.League && x.GamePlayed > 0)
                .Select(x => x.Season).Distinct().Count();
        }

        public List<LegacyStats> GetStats(LegacyTeam team, StatType type)
        {
            return CareerStats.Where(x => x.Team == team.Id && x.Type == type).ToList();
        }

        public LegacyTeam GetTeam()
        {
            return SportLeague.Instance.GetTeam(TeamId);
        }

        /// <summary>
        /// How the athlete values the contract (Contract.GetContractValue); above 0 is acceptable.
        /// </summary>
        public int GetValue(LegacyContract contract)
        {
            return contract.GetContractValue(this);
        }

        /// <summary>
        /// The trade value the athlete would have on the given contract instead of one paying
        /// the given salary.
        /// </summary>
        public int GetValue(LegacyContract contract, float salary)
        {
            TradeAI ai = SportLeague.Instance.TradeAI;
            LegacyContract paying = contract.Salary > 0 ? contract.CopyWithRetention(salary / contract.Salary) : contract;
            return Value + ai.GetValue(this, contract) - ai.GetValue(this, paying);
        }

        public bool HasBadContract()
        {
            return HasValidContract() && GetValue(Contract) <= 0;
        }

        public bool HasValidContract()
        {
            return Contract != null && !Contract.IsExpired();
        }

        /// <summary>
        /// An offer is enough when it pays at least 90% of the salary asked for its length (the
        /// AI offers 90% to 99% of the ask).
        /// </summary>
        public bool IsOfferEnough(LegacyContract contract)
        {
            return contract.Salary >= GetAskContract().GetSalary(Math.Max(1, contract.Length) - 1) * 0.9f;
        }

        public bool IsRFA()
        {
            return ContractStatus == ContractStatus.Restricted || ContractStatus == ContractStatus.QualifiedRFA;
        }

        /// <summary>
        /// A signed athlete of a team can be bought out.
        /// </summary>
        public bool IsBuyoutEligible()
        {
            return HasValidContract() && TeamId != SportLeague.Instance.UFA_TEAM_ID;
        }

        /// <summary>
        /// The qualifying offer of the team to its restricted free agent: he stays its qualified
        /// RFA, with his asking contract, until he signs or his rights end.
        /// </summary>
        public void Qualify()
        {
            ContractStatus = ContractStatus.Qualified;
            GetAskContract();
            AddHistory(HistoryTransaction.Option, SportLeague.Instance.Today?.Date ?? DateTime.Now, "Qualifying offer from " + GetTeam()?.CityName);
        }

        public LegacyStats ThisYearStats(LeagueId league)
        {
            return GetStats(StatType.Regular, league);
        }

        public int GetSalary()
        {
            return HasValidContract() ? Contract.Salary : 0;
        }

        /// <summary>
        /// Reads the fields written by GetLoadString and returns the next index with the split
        /// content, so that a subclass continues from there. The contract is not part of it.
        /// </summary>
        protected virtual (int, string[]) Load(string content)
        {
            string[] split = Split(content);
            int index = LoadPerson(split);
            Potential = ToEnum<Potential>(split[index++]);
            OriginalPotential = ToEnum<Potential>(split[index++]);
            Motivation = ToEnum<Motivation>(split[index++]);
            OriginalMotivation = ToEnum<Motivation>(split[index++]);
            Discipline = ToEnum<Motivation>(split[index++]);
            Health = ToFloat(split[index++]);
            FavoriteNumber = ToInt(split[index++]);
            Number = ToInt(split[index++]);
            Drafted = (ToInt(split[index++]), ToInt(split[index++]), ToInt(split[index++]), ToInt(split[index++]), ToInt(split[index++]));
            YearEligibility = ToInt(split[index++]);
            ContractStatus = ToEnum<ContractStatus>(split[index++]);
            HadContract = Convert.ToBoolean(split[index++]);
            AutoGenerated = Convert.ToBoolean(split[index++]);
            Custom = Convert.ToBoolean(split[index++]);
            Edited = Convert.ToBoolean(split[index++]);
            NeedGeneratedFace = Convert.ToBoolean(split[index++]);
            IsRookie = Convert.ToBoolean(split[index++]);
            Retired = Convert.ToBoolean(split[index++]);
            RetirementAge = ToInt(split[index++]);
            OnRoster = Convert.ToBoolean(split[index++]);
            OnInjuryReserve = ToInt(split[index++]);
            MaxOverall = ToInt(split[index++]);
            NaturalProgression = ToFloat(split[index++]);
            PotentialProgression = ToFloat(split[index++]);
            MotivationProgression = ToFloat(split[index++]);
            ProgressionCurve = ToEnum<ProgressionCurve>(split[index++]);
            LeaderShip = ToInt(split[index++]);
            Value = ToInt(split[index++]);
            OverallHistory = split[index++].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(ToInt).ToList();
            Numbers = split[index++].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Split(':')).Select(x => (ToInt(x[0]), ToInt(x[1]))).ToList();
            return (index, split);
        }

        protected abstract LegacyContract SetAskContract();
        protected abstract Potential GetGoodness(int overall);
        protected abstract bool CanReceiveContractOffer();
        protected abstract bool SetRookieStatus();
        protected abstract int GetOverall();
        protected internal abstract void ProgressionAugmentation();
        public virtual Athlete Copy()
        {
            return (Athlete)MemberwiseClone();
        }
        public abstract LegacyRetired GetRetired();
        public abstract Response ContractOffer(LegacyContract contract, LegacyTeam team);
        public abstract bool HasRetiredNumberRequirement(LegacyTeam team);
        public abstract bool IsChampionEligible(LeagueId league, LegacyTeam team);
        public virtual bool IsProspect()
        {
            return false;
        }
        public abstract bool MidYearExtensionEligible();
        public abstract bool Retire();
        public abstract float GetDailyCapHit();
        public abstract float GetOffRosterCapHit();
        public abstract float GetOnRosterCapHit();
        public abstract float GetRating(int rating);
        public abstract int GenerateFavoriteNumber();
        public abstract int GetCapWeight();
        public abstract int GetMaxContractLength(LegacyTeam offerFromTeam, bool isExtension, int? projectedCapSpace = null);
        public int GetMaxContractLength(LegacyTeam offerFromTeam)
        {
            return GetMaxContractLength(offerFromTeam, false);
        }
        public abstract int GetMaxContractSalary(LegacyTeam offerFromTeam, bool isExtension, int? projectedCapSpace = null);
        public int GetMaxContractSalary(LegacyTeam offerFromTeam)
        {
            return GetMaxContractSalary(offerFromTeam, false);
        }
        public abstract int GetMoneyFromYear(int year);
        public abstract int GetMotivation();
        public abstract int GetPlayerType();
        public abstract int GetPosition();
        public abstract int GetPotential();
        public abstract int GetRemainingAskingCapHit();
        public abstract int GetRemainingCapHit();
        public abstract int GetRemainingCapHit(int salary);
        public abstract int GetRole();
        public abstract object Reorientation();

        /// <summary>
        /// The athlete as one SEPARATOR-joined line: the Person fields (see GetPersonLoadFields),
        /// then potential, original potential, motivation, original motivation, discipline,
        /// health, favorite number, number, the five Drafted values, year of eligibility, contract
        /// status, had contract, auto generated, custom, edited, need generated face, is rookie,
        /// retired, retirement age, on roster, on injury reserve, max overall, natural, potential
        /// and motivation progression, progression curve, leadership, value, the overall history
        /// (comma-separated) and the numbers worn (comma-separated "team:number"). Subclasses
        /// append their fields after these; the contract, stats, history, trophies and injuries
        /// are not part of it.
        /// </summary>
        public virtual string GetLoadString()
        {
            List<object> fields = GetPersonLoadFields();
            fields.AddRange(new object[] { Potential, OriginalPotential, Motivation, OriginalMotivation, Discipline, Health, FavoriteNumber, Number,
                Drafted.Item1, Drafted.Item2, Drafted.Item3, Drafted.Item4, Drafted.Item5, YearEligibility, ContractStatus, HadContract,
                AutoGenerated, Custom, Edited, NeedGeneratedFace, IsRookie, Retired, RetirementAge, OnRoster, OnInjuryReserve, MaxOverall,
                NaturalProgression, PotentialProgression, MotivationProgression, ProgressionCurve, LeaderShip, Value,
                string.Join(",", OverallHistory), string.Join(",", Numbers.Select(x => x.team + ":" + x.number)) });
            return Join(fields);
        }

        public abstract string GetPlayerTypeString();
        public abstract string GetPositionString();
        public abstract string GetPotentialString();
        public abstract string GetShortPlayerTypeString();
        public abstract string GetShortPositionString();
        public abstract void AddStat(LeagueId league, int teamId, StatType type, int season);
        public abstract void ChangeAttributes(int by);
        public abstract void ChangeAttributesBoost(int by);
        public abstract void OnBecomingFreeAgent();
        public abstract void OnContractSigned();
        public abstract void SetContractStatus();
        public abstract void SetRole();
    }
}
