using System;
using System.ComponentModel;

namespace LegacyCore.Utils
{
    public enum ContractStatus
    {
        UFA,
        FreeAgent = UFA,
        RFA,
        Restricted = RFA,
        RFAQO,
        QualifiedRFA = RFAQO,
        Qualified = RFAQO,
        Unsigned,
        Rookie = Unsigned,
        Signed,
        Contracted = Signed,
        NotFreeAgent,
        NEXT_YEAR,
        TeamOption,
        Expiring,
        FranchiseTag,
        Evaluation,
        Extension
    }

    public enum TradeType
    {
        Selling,
        Salary,
        Cap = Salary,
        Normal,
        Full = Normal,
        PickAndPlayer = Normal,
        RFA,
        Minor,
        Minimum,
        Player = Minimum,
        Future,
        Pick = Future,
        Rebuild,
        Contend,
        Sign
    }

    public enum StandingType
    {
        League,
        Default = League,
        Normal = League,
        Overall = League,
        RECORD = League,
        Victories = League,
        ApaStanding = League,
        Wildcard,
        Division,
        ByDivision = Division,
        Conference,
        ByConference = Conference,
        RankInConference = Conference,
        Lottery,
        Cup = Lottery,
        Confrontation
    }

    public enum TournamentStatus
    {
        Inactive,
        Planned = Inactive,
        Setup = Inactive,
        Started,
        Active = Started,
        Preliminary,
        PreliminaryRounds = Preliminary,
        Elimination,
        EleminationRounds = Elimination,
        Ended,
        Completed = Ended
    }

    public enum ChallengeType
    {
        Cup,
        World
    }

    public enum PlayStyle
    {
        Offensive,
        OFFENSIVE = Offensive,
        Offense = Offensive,
        Balanced,
        NORMAL = Balanced,
        Flex = Balanced,
        Defensive,
        DEFENSIVE = Defensive,
        Defense = Defensive
    }

    /// <summary>
    /// Values run 0 to 4 in declared order; inserting a member shifts every later number.
    /// </summary>
    public enum Status
    {
        Rebuilding,
        RealTanker = Rebuilding,
        Tanking = Rebuilding,
        TankingHard = Rebuilding,
        Bottom = Rebuilding,
        BAD = Rebuilding,
        Retooling,
        RefrainingFromTankingCandidate = Retooling,
        Development = Retooling,
        TankingSoft = Retooling,
        Pretender,
        NEUTRAL = Pretender,
        Contender,
        PlayoffsContender = Contender,
        GOOD = Contender,
        Elite,
        SuperTeam = Elite,
        WinNow = Elite
    }

    public enum Handed
    {
        L,
        Left = L,
        R,
        Right = R
    }

    public enum NotifType
    {
        Alert,
        OK = Alert,
        Trade,
        Playoffs
    }

    public enum Help
    {
        Ok,
        GENERIC = Ok,
        Valide = Ok,
        RosterMoveAddPlayer,
        ROSTER_MOVE = RosterMoveAddPlayer,
        ExpTeamLineUp = RosterMoveAddPlayer,
        Lineup = RosterMoveAddPlayer,
        TradeAddPlayer,
        TRADE = TradeAddPlayer,
        Links = TradeAddPlayer
    }

    /// <summary>
    /// None is 0, so an unset field of this type reads as None.
    /// </summary>
    public enum ProgressionCurve
    {
        None,
        Early,
        Linear,
        Random,
        Plateau
    }

    /// <summary>
    /// Members take 0 upward in declared order, so FiveStar is 0 and OneStar is 8; a lower value
    /// means a higher rating, and reordering changes any stored or compared number.
    /// </summary>
    public enum Potential
    {
        FiveStar,
        Legendary = FiveStar,
        FutureAllTimeGreat = FiveStar,
        S = FiveStar,
        LOW_POTENTIAL = FiveStar,
        V40 = FiveStar,
        FourHalfStar,
        Special = FourHalfStar,
        GenerationalPlayer = FourHalfStar,
        AVORAGE = FourHalfStar,
        V50 = FourHalfStar,
        FourStar,
        Excellent = FourStar,
        Outstanding = FourStar,
        NORMAL = FourStar,
        V60 = FourStar,
        ThreeHalfStar,
        VeryGood = ThreeHalfStar,
        HIGH_POTENTIAL = ThreeHalfStar,
        V70 = ThreeHalfStar,
        ThreeStar,
        Good = ThreeStar,
        Average = ThreeStar,
        Normal = ThreeStar,
        ELITE = ThreeStar,
        V80 = ThreeStar,
        TwoHalfStar,
        OK = TwoHalfStar,
        Underwhelming = TwoHalfStar,
        ALL_STAR = TwoHalfStar,
        V85 = TwoHalfStar,
        TwoStar,
        Weak = TwoStar,
        SUPERSTAR = TwoStar,
        V90 = TwoStar,
        OneHalfStar,
        Terrible = OneHalfStar,
        MVP_CANDIDATE = OneHalfStar,
        V95 = OneHalfStar,
        OneStar,
        TooOld = OneStar,
        THE_CHOSEN_ONE = OneStar,
        V99 = OneStar
    }

    public enum AwardType
    {
        Personal,
        Team
    }

    /// <summary>
    /// Callers rely on the numbers: (CoachingGoodness)Next(0, 3) draws one of the first three, and
    /// Next((int)Average, (int)Good + 1) draws Average or Good.
    /// </summary>
    public enum CoachingGoodness
    {
        Bad,
        Average,
        Good,
        Terrible
    }

    /// <summary>
    /// Compared with LegacyTeam.Conference as an int: Eastern is 0, Western is 1.
    /// </summary>
    public enum Conference
    {
        Eastern,
        Western
    }

    /// <summary>
    /// First to Seventh are 0 to 6 and index the seven-row rookie odds arrays.
    /// </summary>
    public enum DraftClass
    {
        First,
        TOP1 = First,
        Second,
        TOP3 = Second,
        Third,
        TOP5 = Third,
        Fourth,
        TOP10 = Fourth,
        Fifth,
        TOP20 = Fifth,
        Sixth,
        Round1 = Sixth,
        Seventh,
        Round2 = Seventh,
        Round3,
        Round4,
        Round5,
        Round6,
        Round7
    }

    public enum HistoryTransaction
    {
        Signing,
        Resigning,
        Contract,
        Released,
        Buyout,
        TradeSent,
        Fired,
        Championship,
        WonChampionship = Championship,
        Option,
        Preseason,
        Team,
        Playoff,
        AwardSeason,
        AwardCareer
    }

    public enum InjuryType
    {
        AnkleSprain,
        HamstringStrain,
        KneeSprain,
        BackSpasms,
        Concussion,
        BrokenHand,
        TornLigament
    }

    /// <summary>
    /// Major is 0 and Minor is 1: both are cast to int and used as indexes into Leagues.
    /// </summary>
    public enum LeagueId
    {
        Major,
        Prime = Major,
        MajorLeague = Major,
        M = Major,
        League = Major,
        NBA = Major,
        HLM = Major,
        Nationale = Major,
        BLM = Major,
        BasketballLeague = Major,
        Regular = Major,
        Universe = Major,
        Minor,
        Secondary = Minor,
        MinorLeague = Minor,
        N = Minor,
        G_League = Minor,
        DLeague = Minor,
        Farm = Minor,
        DBL = Minor,
        UFO = Minor,
        International = Minor,
        InternationalPlayer,
        WC = InternationalPlayer,
        WORLD = InternationalPlayer,
        InternationalJunior,
        WJC = InternationalJunior,
        USports,
        EL,
        EU = EL,
        Custom,
        Default,
        None,
        NONE = None,
        Finland
    }

    /// <summary>
    /// One type for several scales, each value shown by name with a name of its own, as
    /// ToString() gives any name of a value that has several. Champions to Unacceptable (0 to 4)
    /// are the grades, best first, that Controller.GetColor colours: a player's health
    /// (Athlete.GetHealth gives Health + 1) and discipline, a scout's tier. NotWellMotivated to
    /// LeftTheTeam are the player motivations CreatePlayer offers, in its order; DIVA to
    /// TEAMPLAYER the personalities Search offers. Excellent to VeryLow are the model's words for
    /// a motivation (a generated player's, the salary rule's), with the aliases that ask for
    /// their colour, as Null's ask for none; these are never shown by name. GetGrade gives the
    /// grade of each value. Enum&lt;Motivation&gt; lists the player motivations only: every other
    /// value is [Browsable(false)].
    /// </summary>
    public enum Motivation
    {
        [Browsable(false)]
        Champions,
        [Browsable(false)]
        ExceedsExpectations,
        [Browsable(false)]
        MeetsExpectations,
        [Browsable(false)]
        DoesNotMeetExpectations,
        [Browsable(false)]
        Unacceptable,
        NotWellMotivated,
        LowMotivation,
        MediocreMotivation,
        WellMotivated,
        HighMotivation,
        LeftTheTeam,
        [Browsable(false)]
        Null,
        Grey = Null,
        Unknown = Null,
        SkipOut = Null,
        [Browsable(false)]
        Retirement,
        [Browsable(false)]
        Sphynx,
        [Browsable(false)]
        DIVA,
        [Browsable(false)]
        EGOIST,
        [Browsable(false)]
        ENIGMATIC,
        [Browsable(false)]
        MERCENARY,
        [Browsable(false)]
        PROFESSIONAL,
        [Browsable(false)]
        TEAMPLAYER,
        [Browsable(false)]
        Excellent,
        God = Excellent,
        Very_Motivated = Excellent,
        Elite = Excellent,
        [Browsable(false)]
        High,
        Great = High,
        HighStar = High,
        Motivated = High,
        Ok = High,
        Okay = High,
        Confident = High,
        PerfectMatch = High,
        Increasing = High,
        [Browsable(false)]
        Medium,
        Normal = Medium,
        Good = Medium,
        Star = Medium,
        Average = Medium,
        Veteran = Medium,
        MediumConcered = Medium,
        [Browsable(false)]
        Low,
        Neutral = Low,
        Starter = Low,
        Unmotivated = Low,
        Concerned = Low,
        DISAPPOINTED = Low,
        [Browsable(false)]
        VeryLow,
        Useless = VeryLow,
        Bad = VeryLow,
        RolePlayer = VeryLow,
        Awful = VeryLow,
        Terrible = VeryLow,
        Horrible = VeryLow,
        Disaster = VeryLow,
        Unsatisfied = VeryLow,
        VeryUnmotivated = VeryLow,
        VeryConcerned = VeryLow,
        Angry = VeryLow,
        Decreasing = VeryLow
    }

    public enum NewsType
    {
        TRADE,
        CONTRACT,
        INJURY,
        STAFF,
        RETIREMENT
    }

    /// <summary>
    /// PlayoffChampion is 0, the notification id the app shows as the championship notification.
    /// </summary>
    public enum NotifId
    {
        PlayoffChampion
    }

    /// <summary>
    /// OFFENSE is rating type 0, as in GetRating(0).
    /// </summary>
    public enum Rating
    {
        OFFENSE
    }

    /// <summary>
    /// POSSIBLE is 0: callers test an accepted result with == 0. The other spellings of each value
    /// follow it, so a value set under one name matches a check under another.
    /// </summary>
    public enum Response
    {
        POSSIBLE,
        OK = POSSIBLE,
        Yes = POSSIBLE,
        Success = POSSIBLE,
        Good = POSSIBLE,
        Valide = POSSIBLE,
        NoError = POSSIBLE,
        INJURED,
        CantCallUpAPlayerOnInjuryReserve = INJURED,
        ATOURNAMENT,
        RosterWouldBeLessThan18Players = ATOURNAMENT,
        MAX_COACH,
        AlreadyHired4Coaches = MAX_COACH,
        SALARY_HIT,
        NotEnoughSpace = SALARY_HIT,
        QualifyAsTopRightIssue = SALARY_HIT,
        NotEnoughSpaceInCapToOfferAnAthleteForTradeOrSign = SALARY_HIT,
        RENEGOTIATION,
        RequestDenied = RENEGOTIATION,
        AthleteAlreadyUnderContract = RENEGOTIATION,
        DUPLICATE,
        OfferExists = DUPLICATE,
        AlreadyMadeAnOfferThisSeason = DUPLICATE,
        OFFER_SHEET,
        CantOfferAContractToAnAthleteAfterTheFreeAgentFrenzy = OFFER_SHEET,
        RFASigningPeriodOver = OFFER_SHEET,
        BUYOUT,
        CantSignAnAthleteAfterBuyOutThisSeason = BUYOUT,
        ALREADY_OFFER_SHEET,
        HasOfferSheet = ALREADY_OFFER_SHEET,
        TeamRosterWouldBeWithTwoOfferSheets = ALREADY_OFFER_SHEET,
        TOO_MUCH_CENTER,
        RosterWouldBeOverThanTheLegalLimitForCenters = TOO_MUCH_CENTER,
        TOO_MUCH_POWER,
        RosterWouldBeOverThanTheLegalLimitForPowerForwards = TOO_MUCH_POWER,
        TOO_MUCH_POINT,
        RosterWouldBeOverThanTheLegalLimitForPointGuards = TOO_MUCH_POINT,
        TOO_MUCH_SMALL,
        RosterWouldBeOverThanTheLegalLimitForSmallForwards = TOO_MUCH_SMALL,
        TOO_MUCH_SHOOTING,
        RosterWouldBeOverThanTheLegalLimitForShootingGuards = TOO_MUCH_SHOOTING,
        SALARY_CAP_EXCEED,
        IMPOSSIBLE_TRADE_SALARY = SALARY_CAP_EXCEED,
        RosterWouldBeOverTheHardCap = SALARY_CAP_EXCEED,
        LINE_UP_INCOMPLETE,
        RosterWouldNotHaveTheRequiredLegalLineup = LINE_UP_INCOMPLETE,
        TEAM_OVERFLOW,
        TeamRosterWouldBeOverTheActiveRosterSize = TEAM_OVERFLOW,
        MAX_SCOUT,
        AlreadyHired8Scouts = MAX_SCOUT,
        NOTHING,
        NeedAtLeastOneAsset = NOTHING,
        MAX_ROSTER,
        TeamRosterWouldBeOverTheRosterSpots = MAX_ROSTER,
        MIN_ROSTER,
        TeamRosterWouldBeUnderTheAthleteLimit = MIN_ROSTER,
        IMPOSSIBLE_TRADE,
        RosterWouldBeOverTheCap = IMPOSSIBLE_TRADE,
        LACK_CENTER,
        RosterWouldBeLessThan2LegalCenters = LACK_CENTER,
        LACK_POWER,
        RosterWouldBeLessThan2LegalPowerForwards = LACK_POWER,
        LACK_POINT,
        RosterWouldBeLessThan2LegalPointGuards = LACK_POINT,
        LACK_SMALL,
        RosterWouldBeLessThan2LegalSmallForwards = LACK_SMALL,
        LACK_SHOOT,
        RosterWouldBeLessThan2LegalShootingGuards = LACK_SHOOT,
        INSUFICIENT_EXTENSION_SPACE,
        CapHitThisYearWillBeOverAfterTrade = INSUFICIENT_EXTENSION_SPACE,
        WRONG_OWNER,
        ELIGIBLE_FOR_RFA,
        TeamIsInvolvedInAnOfferSheet = ELIGIBLE_FOR_RFA,
        EXTENTION_MONEY,
        CapHitThisYearWillBeOver = EXTENTION_MONEY,
        REACH_SALARY_CAP_WITH_LENGTH,
        REACH_SALARY_CAP,
        Reject,
        RosterWouldHaveTooManyGoalies,
        RosterWouldBeOver13Forwards,
        RosterWouldBeOver7Defensemen,
        RosterWouldBeOver3Goalies,
        InsufficientPower,
        Good_TeamNeedsCoach
    }

    public enum StatType
    {
        Regular,
        REGULAR = Regular,
        Season = Regular,
        nbaTotals = Regular,
        DLeague = Regular,
        Playoffs,
        PLAYOFFS = Playoffs,
        Cup = Playoffs,
        FIBA,
        International = FIBA,
        FIBA2,
        WJBL = FIBA2,
        ROTW = FIBA2,
        ThreeOffThreeDefense = FIBA2,
        // The World Juniors and World Cup categories of PlayerStats.
        InternationalSeason = WJBL,
        InternationalPlayoffs = International,
        EL,
        euTotals = EL,
        Player,
        Team
    }

    /// <summary>
    /// A knocked-out team gets (TeamResult)(round + 1), with playoff rounds numbered from 1, so
    /// PlayoffFirstRound to LostFinals are 2 to 5 and DidNotQualify, the default, is 0.
    /// </summary>
    public enum TeamResult
    {
        DidNotQualify,
        QualifiedPlayoffs,
        PlayoffFirstRound,
        PlayoffQuarterfinal,
        PlayoffSemifinal,
        LostFinals,
        PlayoffFinals = LostFinals,
        ChampionLooserConference = LostFinals,
        Champion,
        WonChampionship = Champion,
        ChampionWinnerConference = Champion,
        WinDraftLottery,
        TeamErased
    }

    public enum TournamentType
    {
        WorldCup,
        WORLD_CUP = WorldCup,
        WorldChampionship = WorldCup,
        WorldJuniors,
        WORLD_JUNIORS = WorldJuniors,
        WorldJuniorChampionship = WorldJuniors,
        WBLA = WorldJuniors,
        Regular = WorldJuniors,
        Playoffs = WorldCup
    }

    /// <summary>
    /// A country's code is its first name of three capitals, the short name of its national team
    /// that names its flag ("flcan"); its full name is its first name not all in capitals. A
    /// country of several names has no sure ToString(): see UtilsExtensions.GetCode and
    /// GetFullName.
    /// </summary>
    public enum Country
    {
        USA,
        United_States = USA,
        Canada,
        CAN = Canada,
        France,
        FRA = France,
        Australia,
        AUS = Australia,
        Spain,
        ESP = Spain,
        Germany,
        DEU = Germany,
        GER = Germany,
        Brazil,
        BRA = Brazil,
        Serbia,
        SRB = Serbia,
        Croatia,
        HRV = Croatia,
        Lithuania,
        LTU = Lithuania,
        Italy,
        ITA = Italy,
        Russia,
        RUS = Russia,
        GRE,
        ARG,
        Sweden,
        Finland,
        Czechia,
        Slovakia,
        Switzerland,
        Belgium,
        Denmark,
        Norway,
        Latvia,
        Colombia,
        EUR,
        Other
    }
}
