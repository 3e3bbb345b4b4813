using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    /// <summary>
    /// A club: its identity and colours, players, coaches (slots 0 head, 1 associate, 2 assistant;
    /// a null slot is filled from scratch), scouts, lineup, trade block, stats and salary cap.
    /// The cap is daily: AccumulatedSalaryCap holds what was already spent this season, and the
    /// current roster's daily cap hit is projected over the days left.
    /// GetLoadString gives the saved form: Id, LeagueId, Affiliate, City, ShortCity, Name,
    /// Conference, Division, PrimaryColor, SecondaryColor, ComplementaryColor, Location,
    /// ContractRequired, SalaryCapRequired, DiscardInjured, LogoId joined by SEPARATOR (enums by
    /// name). Players, coaches, picks, jersey and retired numbers are saved on their own.
    /// </summary>
    [Serializable]
    public abstract class LegacyTeam
    {
        /// <summary>
        /// Most contracts a team may retain salary on at once.
        /// </summary>
        const int MAX_RETAINED_CONTRACTS = 3;

        /// <summary>
        /// Retained salary may not pass this share of the soft cap.
        /// </summary>
        const double MAX_RETAINED_SALARY_RATIO = 0.15;

        const int MAX_JERSEY_NUMBER = 99;

        int? logoId;

        #region Constructors

        /// <summary>
        /// A team the user makes in the roster editor: of the Custom league.
        /// </summary>
        public LegacyTeam()
        {
            LeagueId = LeagueId.Custom;
            Players = new List<Athlete>();
            Init();
        }
        /// <summary>
        /// Rebuilds a team from GetLoadString's content, with no players.
        /// </summary>
        public LegacyTeam(string content)
        {
            Load(content);
            Players = new List<Athlete>();
            Init();
        }
        public LegacyTeam(LeagueId league, int affiliate, int id, string city, string shortCity, string name, List<Athlete> players, int conf, int div, string primary, string secondary, string complementary, Country location, bool contractRequired = true, bool salaryCapRequired = true, bool discardInjured = false)
        {
            LeagueId = league;
            Affiliate = affiliate;
            Id = id;
            City = city;
            ShortCity = shortCity;
            Name = name;
            Players = players ?? new List<Athlete>();
            Conference = conf;
            Division = div;
            PrimaryColor = primary;
            SecondaryColor = secondary;
            ComplementaryColor = complementary;
            Location = location;
            ContractRequired = contractRequired;
            SalaryCapRequired = salaryCapRequired;
            DiscardInjured = discardInjured;
            Init();
        }

        /// <summary>
        /// Gives a new team its empty lists and coach slots, its current-season stats, its lineup
        /// (slots not set yet) and its trade block. Players must already be set.
        /// </summary>
        private void Init()
        {
            Coaches = new LegacyCoach[3];
            ScoutList = new List<LegacyScout>();
            DeadCapSpace = new List<LegacyContract>();
            OfferSheetList = new List<(int id, LegacyContract contract)>();
            TrophyList = new List<LegacyTrophy>();
            RetiredNumbers = new List<LegacyRetiredNumber>();
            StatsList = new List<LegacyStats>();
            StaffCoachSplit = 0.5f;
            Stats = SportLeague.Instance.Factory.TeamStats(LeagueId, Id, StatType.Regular, SportLeague.Instance.Year);
            LineUp = SportLeague.Instance.Factory.Lineup(this, false, ContractRequired, SalaryCapRequired, DiscardInjured);
            TradeBlock = SportLeague.Instance.Factory.LegacyTradeBlock(this);
        }

        /// <summary>
        /// Reads the fields in GetLoadString's order and returns the index of the next field with
        /// the split content.
        /// </summary>
        protected virtual (int, string[]) Load(string content)
        {
            string[] split = content.Split(SportLeague.Instance.SEPARATOR[0]);
            int index = 0;
            Id = Convert.ToInt32(split[index++]);
            LeagueId = (LeagueId)Enum.Parse(typeof(LeagueId), split[index++]);
            Affiliate = Convert.ToInt32(split[index++]);
            City = split[index++];
            ShortCity = split[index++];
            Name = split[index++];
            Conference = Convert.ToInt32(split[index++]);
            Division = Convert.ToInt32(split[index++]);
            PrimaryColor = split[index++];
            SecondaryColor = split[index++];
            ComplementaryColor = split[index++];
            Location = (Country)Enum.Parse(typeof(Country), split[index++]);
            ContractRequired = Convert.ToBoolean(split[index++]);
            SalaryCapRequired = Convert.ToBoolean(split[index++]);
            DiscardInjured = Convert.ToBoolean(split[index++]);
            LogoId = Convert.ToInt32(split[index++]);
            return (index, split);
        }

        public virtual string GetLoadString()
        {
            return string.Join(SportLeague.Instance.SEPARATOR, Id, LeagueId, Affiliate, City, ShortCity, Name, Conference, Division,
                PrimaryColor, SecondaryColor, ComplementaryColor, Location, ContractRequired, SalaryCapRequired, DiscardInjured, LogoId);
        }

        #endregion Constructors

        #region Identity

        public int Id { get; set; }
        public LeagueId LeagueId { get; set; }
        /// <summary>
        /// Id of the affiliated team (the minor team of a major one and back), -1 for none.
        /// </summary>
        public int Affiliate { get; set; }
        public string City { get; set; }
        public string ShortCity { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// City and name, e.g. "Boston Celtics".
        /// </summary>
        public string CityName { get { return (City + " " + Name).Trim(); } }
        public int Conference { get; set; }
        public int Division { get; set; }
        public string PrimaryColor { get; set; }
        public string SecondaryColor { get; set; }
        public string ComplementaryColor { get; set; }
        public Country Location { get; set; }
        /// <summary>
        /// The logo image id; the team id unless set otherwise. Negative means a national logo.
        /// </summary>
        public int LogoId { get { return logoId ?? Id; } set { logoId = value; } }
        public LegacyJersey Jersey { get; set; }
        public bool ContractRequired { get; set; }
        public bool SalaryCapRequired { get; set; }
        public bool DiscardInjured { get; set; }
        public bool IsMinor { get { return LeagueId == LeagueId.Minor; } }
        public Status Status { get; set; }
        public PlayStyle PlayStyle { get; set; }
        /// <summary>
        /// A sort key that shuffles teams (the AI's loops, the fantasy draft order): each read
        /// draws a new number, so each sort gives a new order.
        /// </summary>
        public int Random => SportLeague.Instance.Generator.Next();

        /// <summary>
        /// The affiliated team among the league's teams; null if none.
        /// </summary>
        public LegacyTeam GetAffiliate()
        {
            return SportLeague.Instance.GetTeam(Affiliate);
        }

        #endregion Identity

        #region Season

        public bool Playoffs { get; set; }
        public int LotteryHandicap { get; set; }
        /// <summary>
        /// This season's stats (regular season); past seasons are in StatsList.
        /// </summary>
        public LegacyStats Stats { get; set; }
        public List<LegacyStats> StatsList { get; set; }
        public List<LegacyTrophy> TrophyList { get; set; }

        /// <summary>
        /// The stats line of a type and season: the current Stats when it matches, else one from
        /// StatsList, else null.
        /// </summary>
        public LegacyStats GetStats(StatType type, int season)
        {
            if (Stats != null && Stats.Type == type && Stats.Season == season)
            {
                return Stats;
            }
            return StatsList.FirstOrDefault(x => x.Type == type && x.Season == season);
        }

        /// <summary>
        /// This season's standing points (wins in basketball).
        /// </summary>
        public int GetSeasonPoints()
        {
            return Stats.GetPoints();
        }

        /// <summary>
        /// The team's last ten played games of the league, latest first.
        /// </summary>
        public List<LegacyGame> LastTenGames
        {
            get
            {
                return SportLeague.Instance.GameList
                    .Where(x => x.Simmed && (x.Home?.Id == Id || x.Away?.Id == Id))
                    .OrderByDescending(x => x.Date).Take(10).ToList();
            }
        }

        /// <summary>
        /// Record over the last ten games, "wins-losses" (e.g. "6-4"). The only caller passes true.
        /// </summary>
        public string GetLastTenGameRecord(bool b)
        {
            List<LegacyGame> games = LastTenGames;
            int wins = games.Count(x => x.Winner?.Id == Id);
            return wins + "-" + (games.Count - wins);
        }

        /// <summary>
        /// The players with the most points this season (playoffs when playoff), most first;
        /// players without stats are left out.
        /// </summary>
        public List<Athlete> GetPointLeaders(int count, bool playoff)
        {
            Func<Athlete, LegacyStats> stats = x => playoff ? x.ThisYearStatsPlayoffs(LeagueId) : x.ThisYearStats(LeagueId);
            return Players.Where(x => stats(x) != null).OrderByDescending(x => stats(x).Points).Take(count).ToList();
        }

        #endregion Season

        #region Ratings

        /// <summary>
        /// Shortcut to GetOverall().
        /// </summary>
        public float Overall { get { return GetOverall(); } }
        public string FormattedOverall { get { return Convert.ToInt32(Overall).ToString(); } }

        /// <summary>
        /// One area's rating (type as in GetOverall(int, bool)), coach boost included.
        /// </summary>
        public float GetRating(int type)
        {
            return GetOverall(type);
        }
        public string GetFormattedRating(int type)
        {
            return Convert.ToInt32(GetRating(type)).ToString();
        }

        /// <summary>
        /// Average age of the players under contract, e.g. "26.4".
        /// </summary>
        public string GetFormattedAverageAge()
        {
            List<Athlete> players = Players.Where(x => x.HasValidContract()).ToList();
            double average = players.Count == 0 ? 0 : players.Average(x => x.Age);
            return average.ToString("0.0", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Sum of the players' values.
        /// </summary>
        public float GetRosterValue()
        {
            return Players.Sum(x => x.Value);
        }

        /// <summary>
        /// Value of the team's ten best prospects (its rookies that are not generated).
        /// </summary>
        public float GetProspectPool()
        {
            return SportLeague.Instance.PlayerList.Where(x => x.TeamId == Id && !x.AutoGenerated && x.IsRookie)
                .OrderByDescending(x => x.Value).Take(10).Sum(x => x.Value);
        }

        /// <summary>
        /// What the team can put in trades: the value of its players and of the picks it owns.
        /// </summary>
        public float GetTradingPower()
        {
            return GetRosterValue() + GetPicks().Sum(x => x.Value);
        }

        #endregion Ratings

        #region Players

        public List<Athlete> Players { get; set; }
        public LegacyLineup LineUp { get; set; }
        public LegacyTradeBlock TradeBlock { get; set; }
        public int Captain { get; set; }
        public int AlternateOne { get; set; }
        public int AlternateTwo { get; set; }

        /// <summary>
        /// Adds the player to the team (once) and gives him its id. With bestLines the lineup of a
        /// league team is rebuilt: a is passed as updateTeamList and b as generatePlayer. A
        /// national team's lineup is made when a tournament has picked its whole squad.
        /// </summary>
        public void Add(Athlete player, bool a, bool bestLines, bool b)
        {
            if (!Players.Contains(player))
            {
                Players.Add(player);
            }
            player.TeamId = Id;
            if (bestLines && !SportLeague.Instance.InternationalTeams.Contains(this))
            {
                LineUp.BestLines(a, true, b);
            }
        }

        public List<Athlete> GetInjured()
        {
            return Players.Where(x => x.Injured).ToList();
        }
        public int GetInjuriesCount()
        {
            return GetInjured().Count;
        }

        /// <summary>
        /// The players of the list who have played for this team (a stats line with it).
        /// </summary>
        public List<Athlete> GetPlayedFor(List<Athlete> players)
        {
            return players.Where(x => x.CareerStats != null && x.CareerStats.Any(y => y.Team == Id)).ToList();
        }

        /// <summary>
        /// Number of players under contract; countAutoGenerated (b) also counts the players the
        /// lineup generated to fill positions.
        /// </summary>
        public int NumberContract(bool b = false)
        {
            return Players.Count(x => x.HasValidContract() && (b || !x.AutoGenerated));
        }

        /// <summary>
        /// Number of players whose contract (extension included) still runs in the given year; b
        /// as in NumberContract.
        /// </summary>
        public int GetNumberContract(int year, bool b)
        {
            int yearsAhead = year - SportLeague.Instance.Year;
            return Players.Count(x => x.Contract != null && (b || !x.AutoGenerated)
                && x.Contract.Length + (x.Contract.Extension?.Length ?? 0) > yearsAhead);
        }

        /// <summary>
        /// The team's players whose contract has run out and who have no extension: those it may
        /// sign again before they leave.
        /// </summary>
        public List<Athlete> GetPlayerToSign()
        {
            return Players.Where(x => !x.HasValidContract() && !x.AutoGenerated && !x.Retired && x.Contract?.Extension == null).ToList();
        }

        #endregion Players

        #region Numbers

        public List<LegacyRetiredNumber> RetiredNumbers { get; set; }

        /// <summary>
        /// Jersey numbers worn by the players on the roster or on injury reserve.
        /// </summary>
        public List<int> Numbers
        {
            get { return Players.Where(x => x.OnRoster || x.OnInjuryReserve > 0).Select(x => x.Number).Distinct().ToList(); }
        }

        /// <summary>
        /// Gives a number to each player on the roster or injury reserve whose number is retired or
        /// already worn by a better player (every player when b). The favourite number is taken
        /// when free, else the lowest free one.
        /// </summary>
        public void GenerateNumber(bool b)
        {
            List<int> taken = new List<int>();
            bool free(int n) => !taken.Contains(n) && RetiredNumbers.All(x => x.Number != n);
            foreach (Athlete p in Players.Where(x => x.OnRoster || x.OnInjuryReserve > 0).OrderByDescending(x => x.Overall))
            {
                if (b || !free(p.Number))
                {
                    int number = free(p.FavoriteNumber) ? p.FavoriteNumber
                        : Enumerable.Range(SportLeague.Instance.MIN_JERSEY_NUMBER, MAX_JERSEY_NUMBER + 1 - SportLeague.Instance.MIN_JERSEY_NUMBER).First(free);
                    p.SetNumber(number);
                }
                taken.Add(p.Number);
            }
        }

        /// <summary>
        /// Retires the number for the player; false when it is already retired or the team has
        /// MAX_RETIRED_NUMBERS numbers retired.
        /// </summary>
        public bool RetireNumber(Athlete player, int number)
        {
            if (RetiredNumbers.Any(x => x.Number == number) || RetiredNumbers.Count >= SportLeague.Instance.MAX_RETIRED_NUMBERS)
            {
                return false;
            }
            RetiredNumbers.Add(new LegacyRetiredNumber(player.FirstName + " " + player.LastName, player.Id, number) { TeamId = Id });
            return true;
        }

        public void UnRetireNumber(int number)
        {
            RetiredNumbers.RemoveAll(x => x.Number == number);
        }

        #endregion Numbers

        #region Picks

        /// <summary>
        /// The league's picks this team owns.
        /// </summary>
        public List<LegacyPick> GetPicks()
        {
            return SportLeague.Instance.PickList.Where(x => x.Owner == Id).ToList();
        }

        /// <summary>
        /// Shortcut to GetPicks().
        /// </summary>
        public List<LegacyPick> PickList { get { return GetPicks(); } }

        #endregion Picks

        #region Staff

        public LegacyCoach[] Coaches { get; set; }
        public List<LegacyScout> ScoutList { get; set; }

        /// <summary>
        /// Share of the staff cap (MAX_STAFF_CAP) given to coaches, half at first; scouts get the
        /// rest.
        /// </summary>
        public float StaffCoachSplit { get; set; }

        public LegacyCoach GetCoach(int slot)
        {
            return Coaches[slot];
        }
        public void SetCoach(int slot, LegacyCoach coach)
        {
            Coaches[slot] = coach;
        }

        /// <summary>
        /// The coach slots as a new list; empty slots are null.
        /// </summary>
        public List<LegacyCoach> GetCoaches()
        {
            return Coaches.ToList();
        }
        public int GetCoachCount()
        {
            return Coaches.Count(x => x != null);
        }

        /// <summary>
        /// The coaches' budget; unlimited when the staff cap is disabled.
        /// </summary>
        public int GetCoachSalaryCap()
        {
            if (SportLeague.Instance.GameConfig?.StaffCapDisabled == true)
            {
                return int.MaxValue;
            }
            return Convert.ToInt32(SportLeague.Instance.MAX_STAFF_CAP * StaffCoachSplit);
        }

        /// <summary>
        /// The coaches' salaries. With minor leagues, the affiliate's head coach is paid from this
        /// budget too.
        /// </summary>
        public int GetCoachSalaryCapHit()
        {
            List<LegacyCoach> coaches = Coaches.ToList();
            if (SportLeague.Instance.GameConfig?.MinorLeague == true && !IsMinor)
            {
                coaches.Add(GetAffiliate()?.Coaches[0]);
            }
            return coaches.Where(x => x?.Contract != null).Sum(x => x.Contract.Salary);
        }

        public int GetCoachCapSpace()
        {
            return GetCoachSalaryCap() - GetCoachSalaryCapHit();
        }

        /// <summary>
        /// The scouts' budget; unlimited when the staff cap is disabled.
        /// </summary>
        public int GetScoutSalaryCap()
        {
            if (SportLeague.Instance.GameConfig?.StaffCapDisabled == true)
            {
                return int.MaxValue;
            }
            return Convert.ToInt32(SportLeague.Instance.MAX_STAFF_CAP * (1f - StaffCoachSplit));
        }

        /// <summary>
        /// The employed scouts' salaries.
        /// </summary>
        public int ScoutSalary()
        {
            return ScoutList.Where(x => x.Employed).Sum(x => x.Salary);
        }

        /// <summary>
        /// Number of employed scouts assigned to the region.
        /// </summary>
        public int NbScout(Country region)
        {
            return ScoutList.Count(x => x.Employed && x.AssignementRegion == region);
        }

        #endregion Staff

        #region Salary cap

        /// <summary>
        /// Cap already charged this season, one day of roster cap hit at a time.
        /// </summary>
        public float AccumulatedSalaryCap { get; set; }
        public List<LegacyContract> DeadCapSpace { get; set; }
        /// <summary>
        /// Offer sheets made to restricted free agents: player id and contract.
        /// </summary>
        public List<(int id, LegacyContract contract)> OfferSheetList { get; set; }

        /// <summary>
        /// The season's cap total if the roster keeps this daily cap hit: what was already charged
        /// plus the days left. In the off-season the whole coming season is charged.
        /// </summary>
        public int GetProjectedSalaryCap(float salary)
        {
            if (SportLeague.Instance.Today?.OffSeason == true)
            {
                return Convert.ToInt32(salary * SportLeague.Instance.SeasonDays);
            }
            return Convert.ToInt32(AccumulatedSalaryCap + salary * (SportLeague.Instance.SeasonDays - SportLeague.Instance.SeasonDayId));
        }

        /// <summary>
        /// This season's projected cap total with the current roster.
        /// </summary>
        public int CapSpend { get { return GetProjectedSalaryCap(GetCurrentRosterDailyCap()); } }
        /// <summary>
        /// Room under the soft cap (negative when over).
        /// </summary>
        public int CapSpace { get { return SportLeague.Instance.SoftSalaryCap - CapSpend; } }
        /// <summary>
        /// Room under the hard cap (negative when over).
        /// </summary>
        public int HardCapSpace { get { return SportLeague.Instance.HardSalaryCap - CapSpend; } }

        /// <summary>
        /// Room under next season's soft cap, for the contracts that run into it.
        /// </summary>
        public int GetNextYearSoftCapSpace()
        {
            return SportLeague.Instance.SoftSalaryCap - Convert.ToInt32(GetNextYearCurrentRosterDailyCap() * SportLeague.Instance.SeasonDays);
        }

        public int GetNextYearHardCapSpace()
        {
            return SportLeague.Instance.HardSalaryCap - Convert.ToInt32(GetNextYearCurrentRosterDailyCap() * SportLeague.Instance.SeasonDays);
        }

        /// <summary>
        /// Contracts with retained salary among the dead cap.
        /// </summary>
        public int RetainCount()
        {
            return DeadCapSpace.Count(x => x != null && x.IsRetainedContract);
        }

        /// <summary>
        /// True while fewer than 3 contracts are retained.
        /// </summary>
        public bool CanRetain()
        {
            return RetainCount() < MAX_RETAINED_CONTRACTS;
        }

        /// <summary>
        /// True when retaining this much more salary keeps all retained salary within 15% of the
        /// soft cap.
        /// </summary>
        public bool CanRetain(int salary)
        {
            int retained = DeadCapSpace.Where(x => x != null && x.IsRetainedContract).Sum(x => x.Salary);
            return retained + salary <= SportLeague.Instance.SoftSalaryCap * MAX_RETAINED_SALARY_RATIO;
        }

        /// <summary>
        /// Answers the offer sheet another team made to this team's restricted player: matching
        /// signs him here on the same terms, otherwise he signs with the offering team and this
        /// team receives the RFA compensation picks. The offer sheet and its alerts are removed.
        /// </summary>
        public void MatchOfferSheet(bool match, Athlete player)
        {
            LegacyContract sheet = OfferSheetList.Where(x => x.id == player.Id).Select(x => x.contract).FirstOrDefault();
            if (sheet == null)
            {
                return;
            }
            LegacySportLeague league = SportLeague.Instance;
            LegacyTeam offering = league.GetTeam(sheet.TeamId);
            league.InvalidateOfferSheet(player, sheet);
            if (match || offering == null)
            {
                league.SignPlayer(player, league.Factory.Contract(Id, sheet.Length, sheet.Salary));
                return;
            }
            List<LegacyPick> compensation = league.RFACompensation(sheet.Salary, sheet.Length, offering) ?? new List<LegacyPick>();
            compensation.ForEach(x => x.Owner = Id);
            league.SignPlayer(player, sheet);
        }

        #endregion Salary cap

        protected abstract float GetNextYearCurrentRosterDailyCap();
        protected abstract int GetRatingCount();
        public abstract Athlete[] GetCaptains();
        public abstract LegacyTeam Copy();
        public abstract TeamResult GetCurrentSeasonTeamResult();
        public abstract bool HasValidCoaches();
        public abstract bool IsMatchOfferSheet(Athlete p, LegacyContract contract);
        public abstract bool IsPlayoffSpot();
        public abstract float GetCoachBoost(int attribute);
        public abstract float GetCurrentRosterDailyCap();
        public abstract float GetOverall();
        public abstract float GetOverall(int type, bool withBoost = true);
        public abstract int GetMagicNumber();
        public abstract string GetOverview(int[] addition = null);
        public abstract void AddOfferSheet(Athlete p, LegacyContract c);
        public abstract void CompileDailySalaryCap();
        public abstract void Protect();
        public abstract void SetCaptancy(bool setCaptains = true);
        public abstract void UpdateSeasonResult(TeamResult result);
    }
}
