using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LegacyCore.Controllers;
using LegacyCore.Interface;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    public abstract partial class LegacySportLeague : SportLeague
    {
        /// <summary>
        /// Every list starts empty and the generator exists before the derived constructor runs.
        /// </summary>
        protected LegacySportLeague()
        {
            Generator = new Random();
            SEPARATOR = ";";
            UFA_TEAM_ID = 100;
            UNSIGNED_RFA_TEAM_ID = 100;
            MAX_COACH_TOTAL = 3;
            MAX_SCOUT_TOTAL = 4;
            MAX_STAFF_CAP = 7500000;
            MIN_COACH_SALARY = 500000;
            MAX_COACH_SALARY = 10000000;
            MIN_COACH_YEAR = 1;
            MAX_SCOUT_PROSPECT = 10;
            MAX_SCOUT_REGION = 4;
            MAX_RETIRED_NUMBERS = 10;
            MAX_DEMO_CHALLENGES = 5;
            MAX_YEAR_DEFAULT = 7;
            MAX_YEAR = MAX_YEAR_DEFAULT;
            CUSTOM_PLAYER_MIN_IDS = 100000;
            CUSTOM_TEAM_MIN_IDS = 1000;
            // Salaries are paid over the days of the regular season.
            SeasonDays = GetSeasonDayLength();
            Rosters = new List<LegacyRosterItem>();
            ResetState();
        }

        /// <summary>
        /// Empties every list of the league's game and data.
        /// </summary>
        private void ResetState()
        {
            TeamList = new List<LegacyTeam>();
            MinorTeamList = new List<LegacyTeam>();
            InternationalTeams = new List<LegacyTeam>();
            ActiveTeamList = new List<LegacyTeam>();
            CustomTeamList = new List<LegacyTeam>();
            PlayerList = new List<Athlete>();
            RookieList = new List<LegacyRookie>();
            GeneratedRookieList = new List<LegacyRookie>();
            CustomPlayer = new List<Athlete>();
            CustomRookie = new List<LegacyRookie>();
            EditedPlayer = new List<Athlete>();
            EditedPick = new List<LegacyPick>();
            WatchList = new List<Athlete>();
            Retired = new List<Athlete>();
            RetiredList = new List<LegacyRetired>();
            CoachList = new List<LegacyCoach>();
            CustomsCoaches = new List<LegacyCoach>();
            RetiredCoaches = new List<LegacyCoach>();
            ReorientingCoaches = new List<LegacyCoach>();
            ScoutList = new List<LegacyScout>();
            Leagues = new List<LegacyLeague>();
            Challenges = new List<LegacyChallenge>();
            Notifications = new List<LegacyAlert>();
            PickList = new List<LegacyPick>();
            GameList = new List<LegacyGame>();
            Tournaments = new List<LegacyTournament>();
            TradeHistory = new List<LegacyTradeHistory>();
            DraftItemList = new List<LegacyDraftItem>();
            ContractAnswer = new List<string[]>();
            NewsList = new List<NewsItem>();
        }

        /// <summary>
        /// Every scout of the league, hired or not.
        /// </summary>
        public List<LegacyScout> ScoutList { get; set; }
        public LeagueId ActiveLeague { get; set; }
        public LegacyRoster ActiveRoster { get; set; }
        public LegacyTeam ActiveTeam { get; set; }
        public List<LegacyTeam> ActiveTeamList { get; set; }
        public int CUSTOM_PLAYER_MIN_IDS { get; set; }
        public int CUSTOM_TEAM_MIN_IDS { get; set; }
        public void ChangeTeam(LegacyTeam team)
        {
            // The manager's record with the new team starts on a line of its own.
            if (Manager != null && UserTeam != null && team.Id != UserTeam.Id)
            {
                Manager.TeamStats.Add(Factory.ManagerStats(StatType.Regular, team.Id));
            }
            UserTeam = team;
            USERTEAM = team.Id;
            ActiveTeam = team;
        }
        public List<string[]> ContractAnswer { get; set; }
        public List<Athlete> CustomPlayer { get; set; }
        public List<LegacyRookie> CustomRookie { get; set; }
        public List<LegacyTeam> CustomTeamList { get; set; }
        public bool DraftDone { get; set; }
        public List<LegacyDraftItem> DraftItemList { get; set; }
        public List<LegacyPick> EditedPick { get; set; }
        public List<Athlete> EditedPlayer { get; set; }
        public bool Expansion { get; set; }
        public IFileLoader FileLoad { get; set; }
        public List<LegacyGame> GameList { get; set; }
        public bool GameOver { get; set; }
        public List<LegacyRookie> GeneratedRookieList { get; set; }
        public LegacyCoach GetCoach(int id)
        {
            return CoachList.FirstOrDefault(x => x.Id == id);
        }
        public List<LegacyRookie> GetCustomGeneratedRookieList()
        {
            return CustomRookie.ToList();
        }
        public List<LegacyPick> GetCustomPickList()
        {
            return EditedPick.ToList();
        }
        public Athlete GetCustomPlayer(int id)
        {
            return CustomPlayer.FirstOrDefault(x => x.Id == id);
        }
        /// <summary>
        /// The active roster's picks as the user edited them, with the picks he added.
        /// </summary>
        private List<LegacyPick> GetRosterPicks()
        {
            List<LegacyPick> picks = ActiveRoster.GetLines(LegacyRoster.PICKS).Select(x => Factory.LegacyPick(x)).ToList();
            return picks.Select(x => EditedPick.FirstOrDefault(y => y.Id == x.Id) ?? x).Concat(EditedPick.Where(x => picks.All(y => y.Id != x.Id))).ToList();
        }

        /// <summary>
        /// The roster's players as the user edited them, then the players the user created.
        /// </summary>
        public List<Athlete> GetCustomPlayerList()
        {
            return PlayerList.Select(x => EditedPlayer.FirstOrDefault(y => y.Id == x.Id) ?? x).Concat(CustomPlayer.Where(x => x.Custom)).ToList();
        }
        /// <summary>
        /// The roster's player as the user edited him, else as the roster has him.
        /// </summary>
        public Athlete GetEditedPlayer(int id)
        {
            return EditedPlayer.FirstOrDefault(x => x.Id == id) ?? PlayerList.FirstOrDefault(x => x.Id == id);
        }
        public List<Athlete> GetInjuredPlayers(LegacyTeam team)
        {
            return GetPlayerList(team.Id).Where(x => x.Injured).ToList();
        }
        public List<Athlete> GetInjuredPlayersNotIR(LegacyTeam team)
        {
            return GetPlayerList(team.Id).Where(x => x.Injured && x.OnInjuryReserve == 0).ToList();
        }
        public Athlete GetPlayer(int id, bool b)
        {
            // With b, a retired player is found too.
            return GetPlayer(id) ?? (b ? GetRetired(id) : null);
        }
        public List<Athlete> GetPlayerList(int teamId)
        {
            return PlayerList.Where(x => x.TeamId == teamId).ToList();
        }
        public LegacyPlayoffs GetPlayoffs(LeagueId league)
        {
            return league == LeagueId.Minor ? MinorPlayoffs : MajorPlayoffs;
        }
        public Athlete GetRetired(int id)
        {
            return Retired.FirstOrDefault(x => x.Id == id);
        }
        public LegacyCoach GetRetiredCoach(int id)
        {
            return RetiredCoaches.FirstOrDefault(x => x.Id == id);
        }
        public LegacyRookie GetRookie(int id)
        {
            return RookieList.FirstOrDefault(x => x.Id == id);
        }
        public LegacyScout GetScout(int id)
        {
            return ScoutList.FirstOrDefault(x => x.Id == id);
        }
        public List<LegacyScout> GetScoutFreeAgents()
        {
            return ScoutList.Where(x => !x.Employed).ToList();
        }
        public LegacyTeam GetTeamAndCustom(int id)
        {
            return GetTeam(id) ?? CustomTeamList.FirstOrDefault(x => x.Id == id);
        }
        public void Load()
        {
            // Throws when the active roster can't be read; the app then falls back to Default.
            LoadTeamAssets();
            LoadTeams();
            LoadChallenges();
        }
        public void UnLoad()
        {
            // Back to a league with no game: the settings stay, every list of the game is emptied.
            ResetState();
            Year = YEAR;
            Today = null;
            DayManager = null;
            UserTeam = null;
            ActiveTeam = null;
            MinorUserTeam = null;
            MajorPlayoffs = null;
            MinorPlayoffs = null;
            Challenge = null;
            Manager = null;
            SaveFile = null;
            TrophyManager = null;
            Expansion = false;
            GameOver = false;
            DraftDone = false;
            LotteryDone = false;
        }
        public void LoadTeamAssets()
        {
            // The leagues with their divisions, then what the user made or edited in this roster.
            Leagues = ActiveRoster.GetLines(LegacyRoster.LEAGUES).Select(x => Factory.LegacyLeague(x)).ToList();
            foreach (LegacyDivision division in ActiveRoster.GetLines(LegacyRoster.DIVISIONS).Select(x => new LegacyDivision(x)))
            {
                Leagues.First(x => x.LeagueId == division.LeagueId).Divisions.Add(division);
            }
            CustomTeamList = ActiveRoster.GetLines(LegacyRoster.CUSTOM_TEAMS).Select(x => Factory.LegacyTeam(x)).ToList();
            CustomPlayer = ActiveRoster.GetLines(LegacyRoster.CUSTOM_PLAYERS).Select(x => Factory.Athlete(x)).ToList();
            EditedPlayer = CustomPlayer.Where(x => x.Edited && !x.Custom).ToList();
            CustomRookie = ActiveRoster.GetLines(LegacyRoster.CUSTOM_ROOKIES).Select(x => Factory.LegacyRookie(x)).ToList();
            EditedPick = ActiveRoster.GetLines(LegacyRoster.EDITED_PICKS).Select(x => Factory.LegacyPick(x)).ToList();
            CustomsCoaches = ActiveRoster.GetLines(LegacyRoster.COACHES).Select(x => Factory.LegacyCoach(x)).ToList();
            LoadTrophies();
        }
        public void LoadTeams()
        {
            // The roster's teams with their players, jerseys and lineups; a team of the minor league goes
            // to MinorTeamList.
            TeamList = new List<LegacyTeam>();
            MinorTeamList = new List<LegacyTeam>();
            PlayerList = ActiveRoster.GetLines(LegacyRoster.PLAYERS).Select(x => Factory.Athlete(x)).ToList();
            List<LegacyJersey> jerseys = ActiveRoster.GetLines(LegacyRoster.JERSEYS).Select(x => new LegacyJersey(x)).ToList();
            List<LegacyRetiredNumber> retired = ActiveRoster.GetLines(LegacyRoster.RETIRED).Select(x => new LegacyRetiredNumber(x)).ToList();
            // The roster's picks, for the roster's trade editor.
            PickList = GetRosterPicks();
            foreach (LegacyTeam team in ActiveRoster.GetLines(LegacyRoster.TEAMS).Select(x => Factory.LegacyTeam(x)))
            {
                (team.LeagueId == LeagueId.Minor ? MinorTeamList : TeamList).Add(team);
                team.Players = PlayerList.Where(x => x.TeamId == team.Id).ToList();
                team.Jersey = jerseys.FirstOrDefault(x => x.TeamId == team.Id);
                team.RetiredNumbers = retired.Where(x => x.TeamId == team.Id).ToList();
                // The expansion slot holds no players and gets no lineup.
                if (team.Players.Count > 0)
                {
                    team.LineUp.BestLines(true, true, false);
                }
            }
        }
        public void LoadTrophies()
        {
            // The trophies keep their original names unless the roster renames them.
            if (TrophyManager == null)
            {
                TrophyManager = Factory.TrophyManager();
            }
            foreach (string[] record in ActiveRoster.GetLines(LegacyRoster.TROPHIES).Select(x => x.Split(SEPARATOR[0])))
            {
                TrophyManager.Trophies.Where(x => x.OriginalName == record[0]).ToList().ForEach(x => x.Name = record[1]);
            }
        }
        /// <summary>
        /// Draws GameConfig.LotteryCount teams from the lottery standing (worst first), each seed
        /// with the weight GetLotteryOdds gives it; PickFromPlayoffsPosition places the others.
        /// Every pick of next year's draft then takes its overall number (Total) from its original
        /// team's place, round after round.
        /// </summary>
        public void Lottery(List<LegacyTeam> lotteryStanding)
        {
            List<int> odds = GetLotteryOdds();
            List<LegacyTeam> left = lotteryStanding.Take(odds.Count).ToList();
            int weight(LegacyTeam team) => odds[lotteryStanding.IndexOf(team)];
            List<LegacyTeam> order = new List<LegacyTeam>();
            while (order.Count < GameConfig.LotteryCount && left.Count > 0)
            {
                int draw = Generator.Next(left.Sum(weight));
                LegacyTeam drawn = left.First(x => (draw -= weight(x)) < 0);
                order.Add(drawn);
                left.Remove(drawn);
            }
            order = PickFromPlayoffsPosition(order);
            foreach (LegacyPick pick in PickList.Where(x => x.Year == Year + 1))
            {
                pick.Total = (pick.Round - 1) * order.Count + order.FindIndex(x => x.Id == pick.Original) + 1;
            }
            LotteryDone = true;
        }
        public bool LotteryDone { get; set; }
        public int MAX_COACH_SALARY { get; set; }
        public int MIN_COACH_SALARY { get; set; }
        public int MAX_DEMO_CHALLENGES { get; set; }
        public int MAX_RETIRED_NUMBERS { get; set; }
        public int MAX_SCOUT_PROSPECT { get; set; }
        public int MAX_SCOUT_REGION { get; set; }
        public int MAX_STAFF_CAP { get; set; }
        public int MAX_YEAR { get; set; }
        public int MAX_YEAR_DEFAULT { get; set; }
        public int MIN_COACH_YEAR { get; set; }
        public LegacyTeam MinorUserTeam { get; set; }
        public List<LegacyPick> PickList { get; set; }
        public List<LegacyCoach> ReorientingCoaches { get; set; }
        public List<Athlete> Retired { get; set; }
        public List<LegacyCoach> RetiredCoaches { get; set; }
        public List<LegacyRetired> RetiredList { get; set; }
        public List<LegacyRosterItem> Rosters { get; set; }
        public LegacySaveFile SaveFile { get; set; }
        /// <summary>
        /// Each scout of the user's team without an assignment goes, until the draft lottery, to
        /// the region he knows best among those no other scout of the team covers (the best
        /// known one when all are covered).
        /// </summary>
        public void ScoutAutoAssign()
        {
            LegacyDay lottery = DayManager.DayList.FirstOrDefault(x => x.Lottery && x.Id >= Today.Id);
            int weeks = Math.Max(1, ((lottery ?? Today).Id - Today.Id) / 7);
            foreach (LegacyScout scout in UserTeam.ScoutList.Where(x => x.AssignementLenght == 0))
            {
                List<Country> regions = scout.GetOrderedRegionFamiliarity();
                Country region = regions.FirstOrDefault(x => UserTeam.ScoutList.All(y => y.AssignementLenght == 0 || y.AssignementRegion != x));
                scout.SetAssignement(UserTeam.ScoutList.Any(y => y.AssignementLenght > 0 && y.AssignementRegion == region) ? regions[0] : region, weeks, true);
                // He follows the region's most interesting prospects of this year's draft that no
                // other scout follows.
                scout.SetProspectList(RookieList.Where(x => x.DraftEligibility == Year && x.PlayingCountry == scout.AssignementRegion
                    && !UserTeam.ScoutList.Any(y => y.Prospect.Contains(x.Id))).OrderByDescending(x => x.PointScout).Take(MAX_SCOUT_PROSPECT).Select(x => x.Id).ToList());
            }
        }
        public void SetActiveRoster(LegacyRoster roster, bool b = false)
        {
            // With b the roster's data is loaded at once.
            ActiveRoster = roster;
            roster.SetActive(true);
            if (b)
            {
                UnLoad();
                Load();
            }
        }
        /// <summary>
        /// The expansion draft's choices join the user's expansion team with their contracts.
        /// Chosen players go to the expansion team only when every club has given one.
        /// </summary>
        public void SetExpansionTeam(Athlete[] selected)
        {
            List<LegacyTeam> clubs = TeamList.Where(x => x.Id != UserTeam.Id).ToList();
            if (clubs.Any(x => selected.Count(y => y?.TeamId == x.Id) != 1))
            {
                return;
            }
            foreach (Athlete player in selected)
            {
                LegacyTeam old = player.GetTeam();
                LeaveTeam(player, old);
                UpdateLineup(old, false);
                if (player.Contract != null)
                {
                    player.Contract.TeamId = UserTeam.Id;
                }
                UserTeam.Add(player, false, false, false);
                player.AddHistory(HistoryTransaction.Team, Today.Date, "Selected by " + UserTeam.CityName + " in the expansion draft");
            }
            UpdateLineup(UserTeam, true);
        }
        public List<LegacyTournament> Tournaments { get; set; }
        public List<LegacyTradeHistory> TradeHistory { get; set; }
        /// <summary>
        /// The news recorded when they happen (News.GetNews tells the trades from TradeHistory),
        /// oldest first.
        /// </summary>
        public List<NewsItem> NewsList { get; set; }
        public List<Athlete> WatchList { get; set; }
        public LegacyChallenge Challenge { get; set; }
        public int SeasonDayId { get; set; }
        public int SeasonDays { get; set; }
        public int USERTEAM { get; set; }
        public int YearStartingMonth { get; set; }
        public void SetDefaultSalaryCap(int salaryCap, int upperLimit, float ratio)
        {
            // The cap is the soft cap and the base that asking salaries are scaled from; the upper
            // limit is the hard cap; the ratio is the share of the cap that one salary may reach.
            SoftSalaryCap = salaryCap;
            BASE_CAP_SOFT = salaryCap;
            HardSalaryCap = upperLimit;
            MaxSalary = (int)(salaryCap * ratio);
        }
        public int MinSalary { get; set; }
        public int MaxSalary { get; set; }
        public int MaxOnLineup { get; set; }
        public int MAX_ON_ROSTER { get; set; }
        public int MaxContract { get; set; }
        public int MinContract { get; set; }
        public int GamePerSeason { get; set; }
        public int MAX_CONTRACT_YEAR { get; set; }
        public int MAX_COACH_YEAR { get; set; }
        public int MAX_CONTRACT_YEAR_OWN_PLAYER { get; set; }
        public int RFA_MATCH_DAYS { get; set; }
        public int MIN_JERSEY_NUMBER { get; set; }
        public string APP_NAME { get; set; }
        public string ROSTER_FILE_NAME { get; set; }
        public string SAVE_FILE_NAME { get; set; }
        public int MAX_SCOUT_TOTAL { get; set; }
        public int MAX_COACH_TOTAL { get; set; }
        public string SEPARATOR { get; set; }
        public int UFA_TEAM_ID { get; set; }
        public int SoftSalaryCap { get; set; }
        public int HardSalaryCap { get; set; }
        public int BASE_CAP_SOFT { get; set; }
        public void SetBaseYear(int year)
        {
            YEAR = year;
            Year = year;
        }
        public int Year { get; set; }
        public int YEAR { get; set; }
        public bool ShortenedSeason { get; set; }
        public Random Generator { get; set; }
        public Factory Factory { get; set; }
        public IVerificable Verification { get; set; }
        public LegacyContractAI ContractAI { get; set; }
        public TradeAI TradeAI { get; set; }
        public LegacyRookieFactory RookieFactory { get; set; }
        public LegacyTeamFactory TeamFactory { get; set; }
        public LegacyTrophyManager TrophyManager { get; set; }
        public LegacyConfig GameConfig { get; set; }
        public LegacyDay Today { get; set; }
        public LegacyDayManager DayManager { get; set; }
        public LegacyTeam UserTeam { get; set; }
        public List<LegacyTeam> MinorTeamList { get; set; }
        public List<LegacyTeam> InternationalTeams { get; set; }
        public List<Athlete> PlayerList { get; set; }
        public List<LegacyRookie> RookieList { get; set; }
        public List<LegacyCoach> CoachList { get; set; }
        public List<LegacyCoach> CustomsCoaches { get; set; }
        public List<LegacyLeague> Leagues { get; set; }
        public List<LegacyChallenge> Challenges { get; set; }
        public List<LegacyAlert> Notifications { get; set; }
        public LegacyPlayoffs MajorPlayoffs { get; set; }
        public LegacyPlayoffs MinorPlayoffs { get; set; }
        public LegacyManager Manager { get; set; }
        public object FakeFacePack { get; set; }
        public int GetId()
        {
            // One above every id in use by players, rookies, coaches, scouts and the retired.
            IEnumerable<int> ids = PlayerList.Select(x => x.Id).Concat(RookieList.Select(x => x.Id)).Concat(CoachList.Select(x => x.Id))
                .Concat(ScoutList.Select(x => x.Id)).Concat(Retired.Select(x => x.Id)).Concat(RetiredCoaches.Select(x => x.Id));
            return ids.DefaultIfEmpty(0).Max() + 1;
        }
        /// <summary>
        /// Team ids from this one up belong to no club: free agents and other pools.
        /// </summary>
        public int UNSIGNED_RFA_TEAM_ID { get; set; }

        public LegacyPick GetPick(int id)
        {
            return PickList.FirstOrDefault(x => x.Id == id);
        }

        public LegacyTeam GetTeam(int id)
        {
            return TeamList.FirstOrDefault(x => x.Id == id) ?? MinorTeamList.FirstOrDefault(x => x.Id == id) ?? InternationalTeams.FirstOrDefault(x => x.Id == id);
        }
        public Athlete GetPlayer(int id)
        {
            // Prospects play in the World Juniors.
            return PlayerList.FirstOrDefault(x => x.Id == id) ?? RookieList.FirstOrDefault(x => x.Id == id);
        }
        /// <summary>
        /// The unrestricted free agents and the restricted ones still held by their team.
        /// </summary>
        public List<Athlete> GetFreeAgents()
        {
            return PlayerList.Where(x => x.TeamId == UFA_TEAM_ID || (!x.HasValidContract() && x.IsRFA())).ToList();
        }
        public abstract void SetInstance(LegacySportLeague league, IFileLoader fileLoader);
        public abstract void CoachSigning();
        public abstract LegacyCoach FindBestCoachAvailable(LegacyTeam team, int role, LegacyCoach butNot = null);
        public abstract void GenerateTeamCoaches();
        public abstract void GenerateLeagueCoaches();
        public abstract void GenerateOverseaPlayer();
        public abstract Athlete GeneratePlayer(int teamId, int position, int playerType, Country country, int baseOvr, int variability, Potential potential, int year, bool bestLines = true, bool addToTeamList = true);
        protected abstract void GenerateInternationalTeams();
        public abstract List<LegacyTeam> GetStanding(List<LegacyTeam> teams, StandingType standingType = StandingType.Default);
        public abstract List<Country> GetMainScoutGenerationCountries();
        public abstract List<Country> GetSecondaryScoutGenerationCountries();
        public abstract void LoadChallenges();
        public abstract void MidSeasonCoachFiring();
        public abstract List<LegacyPick> RFACompensation(int salary, int year, LegacyTeam team);
        public abstract List<LegacyPick> RFACompensationEstimate(int salary, int year);
        public abstract void RFAToUFA();
        public abstract List<Athlete> Search(Country? country, int[] position, Handed? handed, int? playertype, Potential? potential, Motivation? motivation, int ageMin, int ageMax, int overallMin, int overallMax, int salaryMin, int salaryMax, int lenghtMin, int lenghtMax, int minDefense, int maxDefense, int minOffense, int maxOffense, Motivation? injury, Motivation? discipline = null);
        public abstract void SetJuneAsStartingDate(bool expansion);
        protected abstract void GenerateRookies(List<LegacyRookie> thisYearGenerated, int year);
        protected abstract List<int> GetLotteryOdds();
        protected abstract List<LegacyTeam> PickFromPlayoffsPosition(List<LegacyTeam> order);
        protected abstract DateTime GetSeasonStartDay();
        protected abstract int GetSeasonDayLength();
    }
}
