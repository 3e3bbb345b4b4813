using System;
using System.Collections.Generic;
using System.Linq;
using LegacyCore;
using LegacyCore.Model;
using LegacyCore.Utils;
using BasketballLegacyManager.Utils;

namespace BasketballLegacyManager.Model
{
    /// <summary>
    /// Represents a player.
    /// </summary>
    [Serializable]
    public class Player : Athlete
    {
        #region Members

        /// <summary>
        /// The constant offense value.
        /// </summary>
        public const int OFFENSE = 0;

        /// <summary>
        /// The constant defense value.
        /// </summary>
        public const int DEFENSE = 1;

        #endregion

        #region Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="Player" /> class.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="firstName">The name.</param>
        /// <param name="lastName">The surname.</param>
        /// <param name="nationality">The nationality.</param>
        /// <param name="birthday">The birthday.</param>
        /// <param name="height">The height.</param>
        /// <param name="weight">The weight.</param>
        /// <param name="handed">The dominating hand of the player.</param>
        /// <param name="potential">The potential.</param>
        /// <param name="motivation">The motivation.</param>
        /// <param name="contract">The contract.</param>
        /// <param name="drafted">The draft status.</param>
        /// <param name="health">The health.</param>
        /// <param name="favoriteNumber">The favorite number.</param>
        /// <param name="discipline">The discipline.</param>
        /// <param name="position">The position.</param>
        /// <param name="playerType">The player type.</param>
        /// <param name="offense">The base offense rating.</param>
        /// <param name="defense">The base defense rating.</param>
        public Player(int id, string firstName, string lastName, Country nationality, DateTime birthday, int height,
            int weight, Handed handed, Potential potential, Motivation motivation, LegacyContract contract, (int, int, int, int, int) drafted,
            float health, int favoriteNumber, Motivation discipline, Position position, PlayerType playerType, int offense, int defense) : base(id, firstName,
            lastName, nationality, birthday, height, weight, handed, potential, motivation, contract, drafted, health, favoriteNumber, discipline)
        {
            Position = position;
            PlayerType = playerType;
            BaseOffense = offense;
            BaseDefense = defense;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Player" /> class with a certain content.
        /// </summary>
        /// <param name="content">The content.</param>
        public Player(string content) : base(content)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Player" /> class.
        /// </summary>
        public Player()
        {
        }

        /// <summary>
        /// Loads the player.
        /// </summary>
        /// <param name="content">The content.</param>
        /// <returns>The next index and the split content.</returns>
        protected override ValueTuple<int, string[]> Load(string content)
        {
            // The fields read here must stay in the same order that GetLoadString appends them:
            // position, type, base offense, base defense, year, salary, original length.
            ValueTuple<int, string[]> fromBase = base.Load(content);
            string[] split = fromBase.Item2;

            int index = fromBase.Item1;
            Position = split[index++].GetPosition();
            PlayerType = split[index++].GetPlayerType();
            BaseOffense = Convert.ToInt32(split[index++]);
            BaseDefense = Convert.ToInt32(split[index++]);

            // The stored year is not the current year. It is offset so that adding the original
            // length gives back the remaining length. For example, with league year 2025, a stored
            // year of 2023 and an original length of 4, the length is 2023 - 2025 + 4 = 2.
            int year = Convert.ToInt32(split[index++]);
            int salary = Convert.ToInt32(split[index++]);
            int secondYears = Convert.ToInt32(split[index++]);
            int length = year - SportLeague.Instance.Year + secondYears;

            // A salary saved under different league limits is forced into the current
            // MinSalary..MaxSalary range before a contract is built from it.
            if (salary < SportLeague.Instance.MinSalary)
            {
                salary = SportLeague.Instance.MinSalary;
            }
            else if (salary > SportLeague.Instance.MaxSalary)
            {
                salary = SportLeague.Instance.MaxSalary;
            }

            // A zero or negative remaining length means the contract ran out before the current
            // season, so the player is loaded with no contract.
            if (length <= 0)
            {
                Contract = null;

                // HadContract is set only when the current year is not the player's eligibility
                // year. SetContractStatus relies on it to tell a restricted player from a rookie.
                if (SportLeague.Instance.Year - YearEligibility != 0)
                {
                    HadContract = true;
                }

                // The status must be computed after Contract and HadContract are set, because both
                // feed into it.
                SetContractStatus();

                if (ContractStatus == ContractStatus.FreeAgent)
                {
                    TeamId = SportLeague.Instance.UFA_TEAM_ID;
                }
                else if (ContractStatus == ContractStatus.Rookie && Drafted.Item2 == 1)
                {
                    IsRookieScaleEligible = true;
                }
            }
            else
            {
                // The contract is built with the team the base loader already restored and the
                // clamped salary.
                Contract = new Contract(TeamId, salary, length);
                SetContractStatus();
            }

            return new ValueTuple<int, string[]>(index, split);
        }

        /// <summary>
        /// Gets the load string.
        /// </summary>
        /// <returns>System.String.</returns>
        public override string GetLoadString()
        {
            string content = base.GetLoadString();

            string separator = SportLeague.Instance.SEPARATOR;
            int year, salary, originalLength;

            // With no contract, the current year and a zero original length are written. On load
            // that gives length 0, so the player comes back without a contract.
            if (Contract == null)
            {
                salary = 0;
                originalLength = 0;
                year = SportLeague.Instance.Year;
            }
            else
            {
                originalLength = Contract.OriginalLength;
                // This is the inverse of the formula in Load. For example, with a remaining length
                // of 2, an original length of 4 and year 2025, the value written is 2023.
                year = Contract.Length + SportLeague.Instance.Year - originalLength;
                salary = Contract.Salary;
            }

            // The order of this list is the save format. Load reads the fields back in exactly
            // this sequence.
            List<object> other = new List<object> { Position.ToString(), PlayerType.ToString(), BaseOffense, BaseDefense, year, salary, originalLength };
            for (int i = 0; i < other.Count; ++i)
            {
                content += separator + other[i].ToString();
            }

            return content;
        }

        /// <summary>
        /// Adds the stat to the player.
        /// </summary>
        /// <param name="league">The league.</param>
        /// <param name="teamId">The team.</param>
        /// <param name="type">The type.</param>
        /// <param name="season">The season.</param>
        public override void AddStat(LeagueId league, int teamId, StatType type, int season)
        {
            // Each league, team, type and season combination gets a single stats record. A
            // repeated call leaves the existing record untouched.
            if (CareerStats.Count(x => x.League == league && x.Team == teamId
            && x.Type == type && x.Season == season) == 0)
            {
                CareerStats.Add(new PlayerStats(league, teamId, type, season, Id));
            }
        }

        /// <summary>
        /// Changes the attributes.
        /// </summary>
        /// <param name="by">The by.</param>
        public override void ChangeAttributes(int by)
        {
            // This changes the persistent base ratings. The temporary boost in AttributeBoost is
            // kept separately.
            BaseOffense = BaseOffense + by;
            BaseDefense = BaseDefense + by;
        }

        /// <summary>
        /// Changes the attributes boost.
        /// </summary>
        /// <param name="by">The by.</param>
        public override void ChangeAttributesBoost(int by)
        {
            // The boost is replaced rather than accumulated, so each call overrides the previous
            // season's +1 or -1.
            AttributeBoost = by;
        }

        /// <summary>
        /// Receives the contract offer.
        /// </summary>
        /// <param name="contract">The contract.</param>
        /// <param name="team">The team.</param>
        /// <returns>The response to the contract offer.</returns>
        public override Response ContractOffer(LegacyContract contract, LegacyTeam team)
        {
            // Only one offer per team is kept. A second offer from the same team returns
            // OfferExists.
            bool notReceivedOffer = Offers.Count(x => x.TeamId == team.Id) == 0;

            if (!HasOfferSheet)
            {
                if (notReceivedOffer)
                {
                    // An offer from a team other than the player's own makes this an offer sheet,
                    // unless the player is an unrestricted free agent. Once HasOfferSheet is set,
                    // every further offer is refused with HasOfferSheet.
                    if (TeamId != SportLeague.Instance.UFA_TEAM_ID && (contract.TeamId != TeamId))
                    {
                        HasOfferSheet = true;
                    }

                    Offers.Add(contract);

                    return Response.Success;
                }

                return Response.OfferExists;
            }

            return Response.HasOfferSheet;
        }

        /// <summary>
        /// Copies this instance.
        /// </summary>
        /// <returns>A copy of this instance.</returns>
        public override Athlete Copy()
        {
            // The copy is built from Offense and Defense, which include AttributeBoost, and the
            // values are passed as the new player's base ratings.
            return new Player(Id, FirstName, LastName, Nationality, Birthday, Height, Weight, Handed, Potential, Motivation, Contract, Drafted, Health, FavoriteNumber, Discipline, Position, PlayerType, Offense, Defense) { ContractStatus = ContractStatus, Custom = Custom, Edited = Edited, NeedGeneratedFace = NeedGeneratedFace, FacePath = FacePath, CareerStats = CareerStats, TeamId = TeamId };
        }

        /// <summary>
        /// Gets the contract cap weight.
        /// </summary>
        /// <returns>The contract cap weight.</returns>
        public override int GetCapWeight()
        {
            int salary = 0;

            // Only a live contract counts, and only while the player is on the roster. Expired,
            // missing or off-roster contracts weigh 0.
            if (Contract != null && !Contract.IsExpired())
            {
                if (OnRoster)
                {
                    salary = Contract.Salary;
                }
                else
                {
                    salary = 0;
                }
            }

            return salary;
        }

        /// <summary>
        /// Gets the daily cap hit.
        /// </summary>
        /// <returns>The daily cap hit.</returns>
        public override float GetDailyCapHit()
        {
            // injured or salary cap disabled
            if (OnInjuryReserve != 0 || !SportLeague.Instance.GameConfig.SalaryCap)
            {
                return 0.0f;
            }

            // active player
            if (OnRoster)
            {
                if ((AutoGenerated) && SportLeague.Instance.Today.OffSeason)
                {
                    return GetOffRosterCapHit();
                }

                return GetOnRosterCapHit();
            }

            return GetOffRosterCapHit();
        }

        /// <summary>
        /// Gets the maximum number of years for a contract proposal.
        /// </summary>
        /// <param name="offerFromTeam">The team.</param>
        /// <param name="isExtension">if set to <c>true</c> is extension.</param>
        /// <returns>The maximum number of years for a contract proposal.</returns>
        public override int GetMaxContractLength(LegacyTeam offerFromTeam, bool isExtension, int? projectedCapSpace = null)
        {
            // Rookie-scale players are always limited to 2 years, whatever the team's cap.
            if (IsRookieScaleEligible)
            {
                return 2;
            }

            int capSpace = isExtension ? offerFromTeam.GetNextYearSoftCapSpace() : offerFromTeam.CapSpace;

            // A caller-supplied projected cap space overrides both the current and the next-year
            // soft cap space.
            if (projectedCapSpace != null)
            {
                capSpace = projectedCapSpace.Value;
            }

            // A team over the soft cap can offer at most 2 years, even to its own player.
            if (capSpace < 0)
            {
                return 2;
            }

            // The player's own team may offer MAX_CONTRACT_YEAR_OWN_PLAYER years. Any other team
            // gets MAX_CONTRACT_YEAR.
            if (offerFromTeam == null || TeamId != offerFromTeam.Id)
            {
                return SportLeague.Instance.MAX_CONTRACT_YEAR;
            }

            return SportLeague.Instance.MAX_CONTRACT_YEAR_OWN_PLAYER;
        }

        /// <summary>
        /// Gets the maximum contract salary.
        /// </summary>
        /// <param name="offerFromTeam">The team.</param>
        /// <param name="isExtension">if set to <c>true</c> the contract offer is an extension contract.</param>
        /// <returns>The maximum available contract salary.</returns>
        public override int GetMaxContractSalary(LegacyTeam offerFromTeam, bool isExtension, int? projectedCapSpace = null)
        {
            // A rookie-scale player's maximum is fixed to the second-year asking salary, which
            // SetAskContract raises 5% above the scale.
            if (IsRookieScaleEligible)
            {
                return AskingContract.Salaries[1];
            }

            int hardCapSpace = isExtension ? offerFromTeam.GetNextYearHardCapSpace() : offerFromTeam.HardCapSpace;
            int capSpace = isExtension ? offerFromTeam.GetNextYearSoftCapSpace() : offerFromTeam.CapSpace;

            if (projectedCapSpace != null)
            {
                capSpace = projectedCapSpace.Value;
            }

            // The own-team maximum is bounded by both the hard cap room and the league maximum
            // salary.
            int max = Math.Min(hardCapSpace, SportLeague.Instance.MaxSalary);

            // This check comes before the soft cap test. A team that cannot fit even a minimum
            // salary under the hard cap can offer nothing.
            if (hardCapSpace < SportLeague.Instance.MinSalary)
            {
                return 0;
            }

            // A team over the soft cap can still offer the minimum salary.
            if (capSpace < 0)
            {
                return SportLeague.Instance.MinSalary;
            }

            // The player's own team may spend up to the hard cap.
            if (TeamId == offerFromTeam.Id)
            {
                return max;
            }

            // Other teams are limited to their soft cap room, but never below the minimum salary.
            return Math.Max(capSpace, SportLeague.Instance.MinSalary);
        }

        /// <summary>
        /// Gets the money from a certain year.
        /// </summary>
        /// <param name="year">The year.</param>
        /// <returns>The amount of money in a certain year.</returns>
        public override int GetMoneyFromYear(int year)
        {
            // The asking contract is generated lazily on first use and then reused.
            if (AskingContract == null)
            {
                AskingContract = SetAskContract();
            }

            // year is 1-based, while the salary index is 0-based.
            return AskingContract.GetSalary(year - 1);
        }

        /// <summary>
        /// Gets the off roster cap hit.
        /// </summary>
        /// <returns>The off roster cap hit.</returns>
        public override float GetOffRosterCapHit()
        {
            return 0;
        }

        /// <summary>
        /// Gets the on roster cap hit.
        /// </summary>
        /// <returns>The on roster cap hit.</returns>
        public override float GetOnRosterCapHit()
        {
            // Without a valid contract the player costs nothing on the roster.
            if (!HasValidContract())
            {
                return 0;
            }

            return Contract.DailyCapHit;
        }

        /// <summary>
        /// Gets the player position as a string.
        /// </summary>
        /// <returns>The position as string.</returns>
        public override string GetPositionString()
        {
            return Position.GetString();
        }

        /// <summary>
        /// Gets the remaining asking cap hit.
        /// </summary>
        /// <returns>The remaining asking cap hit.</returns>
        public override int GetRemainingAskingCapHit()
        {
            GetAskContract();
            // This charges only the days left in the season. For example, with 180 season days on
            // day 60, 120 days of the daily asking hit are counted.
            return Convert.ToInt32(AskingContract.DailyCapHit * (SportLeague.Instance.SeasonDays - SportLeague.Instance.SeasonDayId));
        }

        /// <summary>
        /// Gets the remaining cap hit.
        /// </summary>
        /// <returns>The remaining cap hit.</returns>
        public override int GetRemainingCapHit()
        {
            // In the offseason the whole coming season is charged, not a remainder.
            if (SportLeague.Instance.Today.OffSeason)
            {
                return Convert.ToInt32(GetOnRosterCapHit() * SportLeague.Instance.SeasonDays);
            }

            return Convert.ToInt32(GetOnRosterCapHit() * (SportLeague.Instance.SeasonDays - SportLeague.Instance.SeasonDayId));
        }

        /// <summary>
        /// Gets the remaining cap hit using a certain salary.
        /// </summary>
        /// <param name="salary">The salary.</param>
        /// <returns>The remaining cap hit using a certain salary.</returns>
        public override int GetRemainingCapHit(int salary)
        {
            // The yearly salary is spread per day and multiplied by the days remaining.
            return Convert.ToInt32(salary / SportLeague.Instance.SeasonDays * (SportLeague.Instance.SeasonDays - SportLeague.Instance.SeasonDayId));
        }

        /// <summary>
        /// Gets the retirement class.
        /// </summary>
        /// <returns>The retirement class.</returns>
        public override LegacyRetired GetRetired()
        {
            List<int> teams = new List<int>();

            // Each team is listed once, in order of first appearance, and only from
            // LeagueId.League records.
            foreach (LegacyStats stat in CareerStats.Where(x => x.League == LeagueId.League))
            {
                if (teams.Count(x => x == stat.Team) == 0)
                {
                    teams.Add(stat.Team);
                }
            }

            LegacyRetired retired = SportLeague.Instance.Factory.LegacyRetired(Id, FirstName, LastName, (int)Position, Nationality);

            foreach (int team in teams)
            {
                // Slots 0 to 11 hold regular-season totals and slots 12 to 23 hold cup totals, in
                // the same stat order. Slots stay 0 when the player has no records of that type.
                int[] values = new int[24];

                // This test looks at regular-season records across every league and team. The sums
                // below are then restricted to LeagueId.League and the current team.
                if (CareerStats.Count(x => x.Type == StatType.Regular) > 0)
                {
                    List<PlayerStats> stats = CareerStats.Where(x => x.Type == StatType.Regular && x.League == LeagueId.League
                                                                && x.Team == team).OfType<PlayerStats>().ToList();

                    values[0] = stats.Sum(x => x.GamePlayed);
                    values[1] = stats.Sum(x => x.Points);
                    values[2] = stats.Sum(x => x.FieldGoals);
                    values[3] = stats.Sum(x => x.ThreeFieldGoals);
                    values[4] = stats.Sum(x => x.FreeThrows);
                    values[5] = stats.Sum(x => x.Minutes);
                    values[6] = stats.Sum(x => x.PlusMinus);
                    values[7] = stats.Sum(x => x.Assists);
                    values[8] = stats.Sum(x => x.OffensiveRebounds);
                    values[9] = stats.Sum(x => x.DefensiveRebounds);
                    values[10] = stats.Sum(x => x.Steals);
                    values[11] = stats.Sum(x => x.Blocks);
                }

                if (CareerStats.Count(x => x.Type == StatType.Cup) > 0)
                {
                    List<PlayerStats> stats = CareerStats.Where(x => x.Type == StatType.Cup && x.League == LeagueId.League
                                                                && x.Team == team).OfType<PlayerStats>().ToList();

                    values[12] = stats.Sum(x => x.GamePlayed);
                    values[13] = stats.Sum(x => x.Points);
                    values[14] = stats.Sum(x => x.FieldGoals);
                    values[15] = stats.Sum(x => x.ThreeFieldGoals);
                    values[16] = stats.Sum(x => x.FreeThrows);
                    values[17] = stats.Sum(x => x.Minutes);
                    values[18] = stats.Sum(x => x.PlusMinus);
                    values[19] = stats.Sum(x => x.Assists);
                    values[20] = stats.Sum(x => x.OffensiveRebounds);
                    values[21] = stats.Sum(x => x.DefensiveRebounds);
                    values[22] = stats.Sum(x => x.Steals);
                    values[23] = stats.Sum(x => x.Blocks);
                }

                retired.AddTeamStats(team, values);
            }

            return retired;
        }

        /// <summary>
        /// Determines whether retirement number requirement for the specified team.
        /// </summary>
        /// <param name="team">The team.</param>
        /// <returns><c>true</c> if [has retirement number requirement] [the specified team]; otherwise, <c>false</c>.</returns>
        public override bool HasRetiredNumberRequirement(LegacyTeam team)
        {
            // Only regular-season games with this team count toward a retired number.
            List<PlayerStats> stats = GetStats(team, StatType.Regular).OfType<PlayerStats>().ToList();
            int gp = stats.Sum(x => x.GamePlayed);
            int pts = stats.Sum(x => x.Points);
            bool pointsPerGame = false;
            // After 2023, a maximum overall of at least 90 is also required.
            bool seas = SportLeague.Instance.Year <= 2023 || GetMaxOverall() >= 90;

            // && binds tighter than ||, so either 1000+ games at 22+ points or 1250+ games at 20+
            // points qualifies. pts / gp is integer division: 21,999 points in 1,000 games gives
            // 21, which fails the 22 bar.
            if (gp >= 1000 && (pts / gp) >= 22 || gp >= 1250 && (pts / gp) >= 20)
            {
                pointsPerGame = SportLeague.Instance.Year <= 2023 ? true : true;
            }

            return pointsPerGame && seas;
        }

        /// <summary>
        /// Determines whether [is mid year extension eligible].
        /// </summary>
        /// <returns><c>true</c> if [is mid year extension eligible]; otherwise, <c>false</c>.</returns>
        public override bool MidYearExtensionEligible()
        {
            // Mid-year extensions apply only to user-relevant players on a running contract that
            // is not expiring and has no extension yet.
            if (!AutoGenerated && ContractStatus != ContractStatus.Expiring && Contract != null
                && Contract.Extension == null && !Contract.IsExpired())
            {
                // Three- and four-year deals become eligible after 2 years since signing, five-
                // and six-year deals after 3. Other lengths are never eligible.
                if (Contract.OriginalLength == 3 || Contract.OriginalLength == 4)
                {
                    return Contract.DaySigned.YearBetweenDate(SportLeague.Instance.Today.Date) >= 2;
                }
                else if (Contract.OriginalLength == 5 || Contract.OriginalLength == 6)
                {
                    return Contract.DaySigned.YearBetweenDate(SportLeague.Instance.Today.Date) < 3 ? false : true;
                }
            }

            return false;
        }

        /// <summary>
        /// Performs a player reorientation to a coach.
        /// </summary>
        /// <returns>Returns a coach that is a reorientation of a player.</returns>
        public override object Reorientation()
        {
            // A player with no regular-season games in the main league never becomes a coach.
            List<LegacyStats> regularStats = CareerStats.Where(x => x.Type == StatType.Regular && x.League == LeagueId.League).ToList();

            if (regularStats.Count == 0)
            {
                return null;
            }

            int gp = regularStats.Sum(x => x.GamePlayed);
            int os = GetMaxOverall();
            int bonus = 0;

            // The bonus is a percentage chance. Overall alone gives 50 (93+) or 30 (90+). Between
            // 86 and 89, games played decide: 25, 15 or 7. Below 86 there is no bonus.
            if (os >= 86)
            {
                if (os >= 93)
                {
                    bonus += 50;
                }
                else if (os >= 90)
                {
                    bonus += 30;
                }
                else if (gp >= 1000)
                {
                    bonus += 25;
                }
                else if (gp >= 750)
                {
                    bonus += 15;
                }
                else if (gp >= 500)
                {
                    bonus += 7;
                }
            }

            // Up to league year 2030, any nonzero bonus gets a further 20. For example, an overall
            // of 91 gives 30 + 20 = 50.
            if (SportLeague.Instance.Year <= 2030 && bonus > 0)
            {
                bonus = bonus + 20;
            }

            // Players aged 40 or older get a chance even with no stats bonus: 0 + 5 = 5. Players
            // aged 37 or younger lose 5 points, and ages 38 and 39 are unchanged.
            if (bonus > 0 || Age >= 40)
            {
                if (Age >= 40)
                {
                    bonus += 5;
                }
                else if (Age <= 37)
                {
                    bonus -= 5;
                }

                // Next(1, 100) returns 1..99, so a bonus of 50 succeeds on 50 of 99 rolls.
                if (SportLeague.Instance.Generator.Next(1, 100) <= bonus)
                {
                    LegacyCoach coach = SportLeague.Instance.Factory.LegacyCoach(SportLeague.Instance.GetId(), FirstName, LastName, Nationality, Birthday, Height, Weight, Handed);
                    coach.FacePath = FacePath;
                    coach.FaceId = FaceId;
                    // Next(0, 10) returns 0..9, so 6 in 10 new coaches become major assistants and
                    // the rest minor head coaches.
                    int rand = SportLeague.Instance.Generator.Next(0, 10);
                    CoachingRole role = CoachingRole.MinorHeadCoach;

                    if (rand <= 5)
                    {
                        role = CoachingRole.MajorAssistantCoach;
                    }

                    CoachingGoodness goodness = CoachingGoodness.Terrible;

                    if (role == CoachingRole.MajorAssistantCoach)
                    {
                        // Only major assistants get a random quality from the first three
                        // CoachingGoodness values. Minor head coaches stay Terrible.
                        goodness = (CoachingGoodness)SportLeague.Instance.Generator.Next(0, 3);
                    }

                    coach.GenerateCoach((int)role, goodness, (PlayStyle)SportLeague.Instance.Generator.Next(0, 3));
                    // PlayerId links the new coach back to this player.
                    coach.PlayerId = Id;

                    return coach;
                }
            }

            return null;
        }

        /// <summary>
        /// Retires the player. Used when generating the player at random.
        /// </summary>
        /// <returns><c>true</c> if the player retires, <c>false</c> otherwise.</returns>
        public override bool Retire()
        {
            // The base chance is a percentage: 25 for age 40 and older, 30 up to 37, 35 at 38 and
            // 45 at 39.
            float chance = 25f;

            if (Age <= 37)
            {
                chance = 30f;
            }

            if (Age == 38)
            {
                chance = 35f;
            }

            if (Age == 39)
            {
                chance = 45f;
            }

            if (Overall >= 86)
            {
                // High-overall players retire less. For example, at overall 88 the chance is
                // multiplied by 1 - 0.65 = 0.35, so 30 becomes 10.5. From overall 95 the factor
                // reaches 0.
                chance *= 1.0f - Math.Min(0.05f * ((Overall - 75)), 1f);
            }

            // Every contract year beyond the current one lowers the chance by 10, or by 20 for a
            // bad contract. For example, 3 years left on a normal deal gives -20. The result can
            // go negative, which means the roll never succeeds.
            int extra = !HasValidContract() ? 0 : (Contract.Length - 1);
            int badContract = HasBadContract() ? 20 : 10;

            chance -= badContract * extra;

            // Age 40 and older restores a floor of 60 after the contract reduction.
            if (Age >= 40)
            {
                // at least 60% chance
                chance = Math.Max(60.0f, chance);
            }

            // These overrides come last, so they win over everything above. Low-rated veterans
            // almost always retire, and players rated 89 or more who are 37 or younger never
            // retire by the roll.
            if (Age >= 37 && Overall <= 76)
            {
                chance = 95.0f;
            }

            if (Overall >= 89 && Age <= 37)
            {
                chance = 0.0f;
            }

            // Next(1, 101) returns 1..100, so chance works as a percentage.
            bool retired = SportLeague.Instance.Generator.Next(1, 101) <= chance;

            if (!retired && Overall <= 80 && Age >= 31 && TeamId == SportLeague.Instance.UFA_TEAM_ID)
            {
                retired = true;
            }
            else if (!retired && Age >= 34 && TeamId == SportLeague.Instance.UFA_TEAM_ID)
            {
                retired = true;
            }
            else if (!retired && Overall <= 65 && Age >= 26 && TeamId == SportLeague.Instance.UFA_TEAM_ID)
            {
                retired = true;
            }
            else if (!retired && (int)Potential >= 5 && TeamId == SportLeague.Instance.UFA_TEAM_ID)
            {
                retired = true;
            }
            else if (!retired && AutoGenerated)
            {
                retired = true;
            }

            if (retired)
            {
                // Retiring clears injuries and removes the player's captaincy and trade-block
                // entries, so the team keeps no references to a retired player.
                Injuries.Clear();
                RetirementAge = Age;
                LegacyTeam team = GetTeam();

                if (team != null)
                {
                    ClearCaptain(team);
                    team.TradeBlock.OnTheBlock.Remove(this);
                    team.TradeBlock.Untradeable.Remove(this);
                }
            }

            return retired;
        }

        /// <summary>
        /// Sets the contract status.
        /// </summary>
        public override void SetContractStatus()
        {
            if (Contract == null || Contract.IsExpired())
            {
                // Without a live contract, players in their eligibility year are rookies, and
                // players with at most 3 pro years who once had a contract are restricted.
                // Everyone else becomes a free agent.
                if (SportLeague.Instance.Year - YearEligibility == 0)
                {
                    ContractStatus = ContractStatus.Rookie;
                }
                else if (GetProYears() <= 3 && HadContract)
                {
                    ContractStatus = ContractStatus.Restricted;
                }
                else
                {
                    ContractStatus = ContractStatus.FreeAgent;
                }
            }
            else
            {
                ContractStatus = ContractStatus.Contracted;
            }
        }

        /// <summary>
        /// Determine whether man can receive contract offer.
        /// </summary>
        /// <returns><c>true</c> if this instance can receive contract offer; otherwise, <c>false</c>.</returns>
        protected override bool CanReceiveContractOffer()
        {
            LegacyTeam team = GetTeam();

            if (team == null)
            {
                return true;
            }
            else
            {
                // A player already on one of his team's offer sheet lists cannot receive further
                // offers. A player with no team always can.
                return team.OfferSheetList.Count(x => x.Item1 == Id) == 0;
            }
        }

        /// <summary>
        /// Gets the goodness.
        /// </summary>
        /// <param name="overall">The overall.</param>
        /// <returns>Potential.</returns>
        protected override Potential GetGoodness(int overall)
        {
            // Weak is returned only when no range matches. Every value of 75 or less maps to OK.
            Potential goodness = Potential.Weak;

            if (overall <= 75)
            {
                goodness = Potential.OK;
            }
            else if (overall >= 76 && overall <= 79)
            {
                goodness = Potential.Good;
            }
            else if (overall >= 80 && overall <= 83)
            {
                goodness = Potential.VeryGood;
            }
            else if (overall >= 84 && overall <= 87)
            {
                goodness = Potential.Excellent;
            }
            else if (overall >= 88 && overall <= 92)
            {
                goodness = Potential.Special;
            }
            else if (overall >= 93)
            {
                goodness = Potential.Legendary;
            }

            return goodness;
        }

        /// <summary>
        /// Gets the player overall.
        /// </summary>
        /// <returns>The player overall.</returns>
        protected override int GetOverall()
        {
            // Convert.ToInt32 rounds halves to even. For example, offense 81 and defense 84
            // average to 82.5, which gives 82.
            return Convert.ToInt32((Offense + Defense) / 2f);
        }

        /// <summary>
        /// Progression augmentation
        /// </summary>
        protected override void ProgressionAugmentation()
        {
            int boost = 0;
            float ptsPerGame = 0f;
            PlayerStats stat = ThisYearStats(LeagueId.League) as PlayerStats;

            // Only seasons with at least 60 games count. Otherwise the boost resets to 0.
            if (stat != null)
            {
                if (stat.GamePlayed >= 60)
                {
                    ptsPerGame = stat.PointsPerGame;
                }
            }

            if (ptsPerGame > 0f)
            {
                // For each goodness this table gives the points-per-game level at or below which
                // the boost is -1 and the level at or above which it is +1.
                var moreTwo = new List<ValueTuple<Potential, int, int>> { new ValueTuple<Potential, int, int>(Potential.Legendary, 10, 20),
                new ValueTuple<Potential, int, int>(Potential.Special, 10, 20), new ValueTuple<Potential, int, int>(Potential.Excellent, 10, 20),
                new ValueTuple<Potential, int, int>(Potential.VeryGood, 5, 15),new ValueTuple<Potential, int, int>(Potential.Good, 3, 10),
                new ValueTuple<Potential, int, int>(Potential.OK, 3, 10),new ValueTuple<Potential, int, int>(Potential.Weak, 3, 10),new ValueTuple<Potential, int, int>(Potential.Terrible, 3, 10),
                    new ValueTuple<Potential, int, int>(Potential.TooOld, 3, 10)};
                ValueTuple<Potential, int, int> pair = moreTwo.FirstOrDefault(x => x.Item1 == Goodness);

                // For example, an Excellent player scoring 21 points per game gets +1 to both
                // offense and defense. At 10 or fewer the change is -1.
                if (ptsPerGame >= pair.Item3)
                {
                    boost = 1;
                }
                else if (ptsPerGame <= pair.Item2)
                {
                    boost = -1;
                }
            }

            ChangeAttributesBoost(boost);
        }

        /// <summary>
        /// Gets the contract from overall.
        /// </summary>
        /// <param name="overall">The overall.</param>
        /// <returns>The contract from overall.</returns>
        private ValueTuple<int, int> GetSalaryFromOverall(int overall)
        {
            int min, max;

            // These are base salary bands per overall tier. SetAskContract rescales them from
            // BASE_CAP_SOFT to the current soft cap.
            if (overall >= 95)
            {
                max = 37500000;
                min = 32500000;
            }
            else if (overall >= 90)
            {
                max = 29000000;
                min = 25000000;
            }
            else if (overall >= 87)
            {
                max = 26500000;
                min = 21500000;
            }
            else if (overall >= 85)
            {
                max = 23000000;
                min = 19000000;
            }
            else if (overall >= 83)
            {
                max = 16500000;
                min = 11500000;
            }
            else if (overall >= 80)
            {
                max = 9000000;
                min = 6000000;
            }
            else if (overall >= 78)
            {
                max = 7000000;
                min = 3000000;
            }
            else
            {
                max = 2000000;
                min = SportLeague.Instance.MinSalary;
            }

            return new ValueTuple<int, int>(min, max);
        }

        /// <summary>
        /// Gets the contract from potential.
        /// </summary>
        /// <param name="potential">The potential.</param>
        /// <param name="motivation">The motivation.</param>
        /// <returns>The contract from potential.</returns>
        private ValueTuple<int, int> GetSalaryFromPotential(Potential potential, Motivation motivation)
        {
            // Motivation scales the potential salary band: High keeps it at 100%, Normal 95%, Low
            // and VeryLow 80%, and any other value 90%.
            float factor = 0.9f;

            if (motivation == Motivation.High)
            {
                factor = 1.00f;
            }
            else if (motivation == Motivation.Normal)
            {
                factor = 0.95f;
            }
            else if (motivation == Motivation.Low || motivation == Motivation.VeryLow)
            {
                factor = 0.80f;
            }

            ValueTuple<int, int> tuple;

            // Each potential maps to a representative overall, whose band is then used for the
            // future-year salaries of young players.
            if (potential == Potential.Legendary)
            {
                tuple = GetSalaryFromOverall(95);
            }
            else if (potential == Potential.Special)
            {
                tuple = GetSalaryFromOverall(90);
            }
            else if (potential == Potential.Excellent)
            {
                tuple = GetSalaryFromOverall(86);
            }
            else if (potential == Potential.VeryGood)
            {
                tuple = GetSalaryFromOverall(83);
            }
            else if (potential == Potential.Good)
            {
                tuple = GetSalaryFromOverall(80);
            }
            else if (potential == Potential.OK)
            {
                tuple = GetSalaryFromOverall(78);
            }
            else
            {
                tuple = GetSalaryFromOverall(77);
            }

            return new ValueTuple<int, int>(Convert.ToInt32(tuple.Item1 * factor), Convert.ToInt32(tuple.Item2 * factor));
        }

        /// <summary>
        /// Sets the ask contract.
        /// </summary>
        /// <returns>The ask contract.</returns>
        protected override LegacyContract SetAskContract()
        {
            // The array always has MAX_CONTRACT_YEAR_OWN_PLAYER entries. Only the first length
            // entries form the asked deal, but later entries are filled too.
            int[] salaries = new int[SportLeague.Instance.MAX_CONTRACT_YEAR_OWN_PLAYER];
            int length;

            if (IsRookieScaleEligible)
            {
                // A rookie-scale ask is a 1-year ask at the scale amount, with year 2 raised 5%.
                length = 1;
                int scale = GetRookieScaleAsk();

                for (int i = 0; i < SportLeague.Instance.MAX_CONTRACT_YEAR_OWN_PLAYER; i++)
                {
                    salaries[i] = scale;
                }

                salaries[1] = Convert.ToInt32(scale * 1.05f);
            }
            else
            {
                // first, takes the contract based on overall
                int overall = Overall;
                ValueTuple<int, int> tupleFromOverall = GetSalaryFromOverall(overall);
                int min = tupleFromOverall.Item1;
                int max = tupleFromOverall.Item2;

                // increases or decreases the asking contract sum based on the game settings
                float factor = 1.0f + (SportLeague.Instance.GameConfig != null
                    ? ((SportLeague.Instance.GameConfig.SalaryDemand - 2) * 0.05f) : 0);

                // generates the amount of money based on the overall
                int quantity = Extensions.SetBaseFive(Convert.ToInt32(factor *
                    SportLeague.Instance.Generator.Next(min, max + 1) / SportLeague.Instance.BASE_CAP_SOFT * SportLeague.Instance.SoftSalaryCap) / 1000) * 1000;

                // calculates the difference from player potential to overall
                int difference = (int)Potential - (int)Goodness;
                int age = Age;

                // only for younger players
                if (age <= 25 && difference < 0)
                {
                    // if the difference between overall and potential is minor
                    if (difference == -1)
                    {
                        length = 3;
                        ValueTuple<int, int> tupleFromYoung2 = GetSalaryFromPotential(Potential, Motivation);
                        int generated = SportLeague.Instance.Generator.Next(tupleFromYoung2.Item1, tupleFromYoung2.Item2);
                        salaries[3] = Convert.ToInt32(generated * 0.95f);
                        salaries[4] = generated;
                    }
                    else
                    {
                        // Next(1, 3) returns 1 or 2, so length here is 1 or 2.
                        if ((length = SportLeague.Instance.Generator.Next(1, 3)) < 3)
                        {
                            // The future-year salary is drawn from the band one potential step up.
                            ValueTuple<int, int> tupleFromYoung = GetSalaryFromPotential((Potential)((int)Potential + 1), Motivation);
                            int generated = SportLeague.Instance.Generator.Next(tupleFromYoung.Item1, tupleFromYoung.Item2);
                            salaries[2] = generated;

                            if (length < 2)
                            {
                                salaries[1] = Convert.ToInt32(generated * 0.95f);
                            }
                        }

                        ValueTuple<int, int> tupleFromYoung3 = GetSalaryFromPotential(Potential, Motivation);
                        int generatedFinal = SportLeague.Instance.Generator.Next(tupleFromYoung3.Item1, tupleFromYoung3.Item2);
                        salaries[3] = Convert.ToInt32(generatedFinal * 0.95f);
                        salaries[4] = generatedFinal;
                    }

                    // The generated base amount is placed in the last year of the asked length.
                    salaries[length - 1] = quantity;

                    for (int i = 0; i < length - 1; i++)
                    {
                        int year = i + 1;

                        // Earlier years shrink by 5% per year. Year 1 gets factor * quantity *
                        // 1.05^0. Year 2 only exists when length is above 2.
                        salaries[i] = Convert.ToInt32(factor * quantity * Math.Pow(1.05f, 1 - year));
                    }
                }
                else
                {
                    // The Random.Next upper bound is exclusive. Next(3, 4) therefore always gives
                    // 3, Next(2, 4) gives 2 or 3, and Next(1, 2) always gives 1.
                    if (overall >= 87)
                    {
                        length = SportLeague.Instance.MAX_CONTRACT_YEAR_OWN_PLAYER;
                    }
                    else if (overall >= 83)
                    {
                        length = SportLeague.Instance.Generator.Next(3, 4);
                    }
                    else if (overall >= 80)
                    {
                        length = SportLeague.Instance.Generator.Next(2, 4);
                    }
                    else
                    {
                        length = 1;
                    }

                    if (age >= 37)
                    {
                        length = SportLeague.Instance.Generator.Next(1, 2);
                    }

                    salaries[length - 1] = quantity;

                    if (age >= 33)
                    {
                        for (int i = 0; i < SportLeague.Instance.MAX_CONTRACT_YEAR_OWN_PLAYER; i++)
                        {
                            int year = i + 1;

                            if (year != length)
                            {
                                if (year < length)
                                {
                                    // Veterans aged 33 and older: years before the asked length
                                    // are raised by 1.05 to the power of the years remaining to
                                    // the maximum length, and years after it drop by 20% per year.
                                    salaries[i] = Convert.ToInt32(quantity * Math.Pow(1.05f, SportLeague.Instance.MAX_CONTRACT_YEAR_OWN_PLAYER - year));
                                }
                                else
                                {
                                    salaries[i] = Convert.ToInt32(quantity * Math.Pow(1.20f, 1 - year));
                                }
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < SportLeague.Instance.MAX_CONTRACT_YEAR_OWN_PLAYER; i++)
                        {
                            int year = i + 1;

                            if (year != length)
                            {
                                if (year < length)
                                {
                                    // For younger players, earlier years are raised by 12% per
                                    // year toward the maximum length, and later years drop by 5%
                                    // per year.
                                    salaries[i] = Convert.ToInt32(quantity * Math.Pow(1.12f, SportLeague.Instance.MAX_CONTRACT_YEAR_OWN_PLAYER - year));
                                }
                                else
                                {
                                    salaries[i] = Convert.ToInt32(quantity * Math.Pow(1.05f, 1 - year));
                                }
                            }
                        }
                    }
                }

                // Young free agents below 84 overall who have played 120 minutes or fewer in the
                // main league drop to a 1-year ask. It is the minimum salary, or twice that from
                // overall 80.
                if (Age <= 24 && ContractStatus == ContractStatus.FreeAgent && Overall < 84)
                {
                    List<LegacyStats> regularStats = CareerStats.Where(x => x.League == LeagueId.League).ToList();
                    int mins = 0;

                    if (regularStats.Count > 0)
                    {
                        mins = regularStats.Sum(x => (x as PlayerStats).Minutes);
                    }

                    if (mins <= 120)
                    {
                        length = 1;

                        if (Overall < 80)
                        {
                            salaries[0] = SportLeague.Instance.MinSalary;
                        }
                        else
                        {
                            salaries[0] = SportLeague.Instance.MinSalary * 2;
                        }
                    }
                }
            }

            for (int i = 0; i < salaries.Length; ++i)
            {
                // Every entry is rounded through SetBaseFive in thousands, capped at MaxSalary and
                // then floored at MinSalary. The minimum is applied last, so it wins if the two
                // limits ever cross.
                salaries[i] = Math.Max(Math.Min(SportLeague.Instance.MaxSalary, Extensions.SetBaseFive(Convert.ToInt32(salaries[i] / 1000f)) * 1000),
                    SportLeague.Instance.MinSalary);
            }

            LegacyContract newContract = SportLeague.Instance.Factory.Contract(0, SportLeague.Instance.MAX_CONTRACT_YEAR_OWN_PLAYER, salaries);
            newContract.Length = length;
            newContract.IsAskingContract = true;
            // The original length is stored as 2 * length - 1. For example, an asked length of 3
            // is stored as 5.
            newContract.OriginalLength = (newContract.Length * 2) - 1;

            return newContract;
        }

        /// <summary>
        /// Gets the rookie scale ask.
        /// </summary>
        /// <returns>System.Int32.</returns>
        private int GetRookieScaleAsk()
        {
            if (Drafted.Item2 == 1)
            {
                // Entries are per 10,000 of the soft cap, indexed by pick number minus 1. For
                // example, an entry of 745 means 7.45% of the soft cap. Picks outside 1..30 fall
                // outside the array.
                var list = new int[] { 745, 667, 599, 540, 489, 444, 405, 371, 341, 324, 308, 293, 278, 264, 251, 238,
                    226, 215, 205, 197, 189, 182, 174, 167, 161, 155, 151, 150, 149, 148 };

                return Convert.ToInt32(SportLeague.Instance.SoftSalaryCap * 
                    (list[Drafted.Item3 - 1] / 10000f));
            }

            // Players not drafted in round 1 ask the minimum salary.
            return SportLeague.Instance.MinSalary;
        }

        /// <summary>
        /// Gets the short position string.
        /// </summary>
        /// <returns>The short position string.</returns>
        public override string GetShortPositionString()
        {
            return Position.ToString();
        }

        /// <summary>
        /// Gets the player position.
        /// </summary>
        /// <returns>The player position.</returns>
        public override int GetPosition()
        {
            return (int)Position;
        }

        /// <summary>
        /// Gets the player type.
        /// </summary>
        /// <returns>The player type.</returns>
        public override int GetPlayerType()
        {
            return (int)PlayerType;
        }

        /// <summary>
        /// Gets the player role.
        /// </summary>
        /// <returns>The player role.</returns>
        public override int GetRole()
        {
            return (int)Role;
        }

        /// <summary>
        /// Sets the team role.
        /// </summary>
        public override void SetRole()
        {
            int overall = Overall;

            // The role thresholds are independent of the Goodness tiers: 92, 86, 82 and 76.
            if (overall >= 92)
            {
                Role = Role.Superstar;
            }
            else if (overall >= 86)
            {
                Role = Role.Elite;
            }
            else if (overall >= 82)
            {
                Role = Role.Starter;
            }
            else if (overall >= 76)
            {
                Role = Role.Bench;
            }
            else
            {
                Role = Role.Minor;
            }
        }

        /// <summary>
        /// Gets the short player type string.
        /// </summary>
        /// <returns>The short player type string.</returns>
        public override string GetShortPlayerTypeString()
        {
            return PlayerType.ToString();
        }

        /// <summary>
        /// Gets the potential string.
        /// </summary>
        /// <returns>The potential string.</returns>
        public override string GetPotentialString()
        {
            return Potential.GetString();
        }

        /// <summary>
        /// Gets the player type as a string.
        /// </summary>
        /// <returns>The player typen as string.</returns>
        public override string GetPlayerTypeString()
        {
            return PlayerType.GetString();
        }

        /// <summary>
        /// Method to generate a favorite number for the player. Used majorly to edit a created player.
        /// </summary>
        /// <returns>The favorite number.</returns>
        public override int GenerateFavoriteNumber()
        {
            // Next(0, 100) returns 0..99.
            return SportLeague.Instance.Generator.Next(0, 100);
        }

        /// <summary>
        /// Sets the status of the rookie for potential offseason activities.
        /// </summary>
        /// <returns><c>true</c> if this instance is a rookie, <c>false</c> otherwise.</returns>
        protected override bool SetRookieStatus()
        {
            return GetProYears() == 0;
        }

        /// <summary>
        /// Gets the rating.
        /// </summary>
        /// <param name="rating">The rating.</param>
        /// <returns>The rating.</returns>
        public override float GetRating(int rating)
        {
            // Any value other than OFFENSE returns defense.
            if (rating == OFFENSE)
            {
                return Offense;
            }

            return Defense;
        }

        /// <summary>
        /// Determines whether the player is champion eligible to receive trophy.
        /// </summary>
        /// <param name="league">The league.</param>
        /// <param name="team">The team.</param>
        /// <returns><c>true</c> if [is champion eligible] [the specified league]; otherwise, <c>false</c>.</returns>
        public override bool IsChampionEligible(LeagueId league, LegacyTeam team)
        {
            // An injured player also counts when the first listed injury has 14 or fewer recovery
            // days left.
            return team.LineUp.OnRoster(this) || (OnInjuryReserve > 0 && Injuries[0].Recovery <= 14);
        }

        /// <summary>
        /// Gets the numeric player potential.
        /// </summary>
        /// <returns>The numeric player potential.</returns>
        public override int GetPotential()
        {
            return (int)Potential;
        }

        /// <summary>
        /// Gets the numeric player motivation.
        /// </summary>
        /// <returns>The numeric player motivation.</returns>
        public override int GetMotivation()
        {
            return (int)Motivation;
        }

        /// <summary>
        /// Determines whether this instance is a prospect.
        /// </summary>
        /// <returns><c>true</c> if this instance is a prospect., <c>false</c> otherwise.</returns>
        public override bool IsProspect()
        {
            return false;
        }

        /// <summary>
        /// When a contract is signed with the player, established method a set of actions.
        /// </summary>
        public override void OnContractSigned()
        {
            if (IsRookieScaleEligible)
            {
                IsRookieScaleEligible = false;
            }
        }

        /// <summary>
        /// Actions that needs to be realized when the player becomes a free agent.
        /// </summary>
        public override void OnBecomingFreeAgent()
        {
            if (IsRookieScaleEligible)
            {
                IsRookieScaleEligible = false;
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the position.
        /// </summary>
        /// <value>The position.</value>
        public Position Position { get; set; }

        /// <summary>
        /// Gets the type of the player.
        /// </summary>
        /// <value>The type of the player.</value>
        public PlayerType PlayerType { get; set; }

        /// <summary>
        /// Gets the role.
        /// </summary>
        /// <value>The role.</value>
        public Role Role { get; set; }

        /// <summary>
        /// Gets the offense rating (experience and attribute boost).
        /// </summary>
        /// <value>The offense.</value>
        public int Offense
        {
            get
            {
                // AttributeBoost is the single value set by ChangeAttributesBoost, added equally
                // to offense and defense.
                return BaseOffense + AttributeBoost;
            }
        }

        /// <summary>
        /// Gets the defense rating (experience and attribute boost).
        /// </summary>
        /// <value>The defense.</value>
        public int Defense
        {
            get
            {
                return BaseDefense + AttributeBoost;
            }
        }

        /// <summary>
        /// Gets the base offense rating.
        /// </summary>
        /// <value>The base offense.</value>
        public int BaseOffense { get; set; }

        /// <summary>
        /// Gets the base defense rating.
        /// </summary>
        /// <value>The base defense.</value>
        public int BaseDefense { get; set; }

        /// <summary>
        /// Gets the attribute boost.
        /// </summary>
        /// <value>The attribute boost.</value>
        private int AttributeBoost { get; set; }

        /// <summary>
        /// Gets a value indicating whether the player is rookie scale eligible.
        /// </summary>
        /// <value><c>true</c> if the player is rookie scale eligible; otherwise, <c>false</c>.</value>
        public bool IsRookieScaleEligible { get; set; }
        #endregion
    }
}
