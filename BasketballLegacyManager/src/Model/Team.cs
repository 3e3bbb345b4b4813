using BasketballLegacyManager.Utils;
using LegacyCore.Model;
using LegacyCore.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BasketballLegacyManager.Model
{
    /// <summary>
    /// This class is for Team type.
    /// </summary>
    [Serializable]
    public class Team : LegacyTeam
    {
        /// <summary>
        /// Slot indexes into Coaches; the three coach properties read and write through these
        /// positions.
        /// </summary>
        public const int HEAD_COACH = 0;
        public const int ASSOCIATE_COACH = 1;
        public const int ASSISTANT_COACH = 2;

        /// <summary>
        /// Rating type ids passed to GetRating, GetCoachBoost and GetOverall(int, bool); any value
        /// other than OFFENSE is treated as defense.
        /// </summary>
        public const int OFFENSE = 0;
        public const int DEFENSE = 1;

        #region Properties

        /// <summary>
        /// Team's offensive rating.
        /// Shortcut to GetOffense()
        /// </summary>
        public float Offense { get { return GetOffense(true); } }

        /// <summary>
        /// Team's defensive rating.
        /// Shortcut to GetDefense()
        /// </summary>
        public float Defense { get { return GetDefense(true); } }

        /// <summary>
        /// Formatted team's offensive rating.
        /// </summary>
        public string FormattedOffense { get { return Convert.ToInt32(Offense).ToString(); } }

        /// <summary>
        /// Formatted team's defensive rating.
        /// </summary>
        public string FormattedDefense { get { return Convert.ToInt32(Defense).ToString(); } }

        /// <summary>
        /// Team's current head coach.
        /// </summary>
        public Coach HeadCoach { get { return Coaches[HEAD_COACH] as Coach; } set { Coaches[HEAD_COACH] = value; } }

        /// <summary>
        /// Team's current associate coach.
        /// </summary>
        public Coach AssociateCoach { get { return Coaches[ASSOCIATE_COACH] as Coach; } set { Coaches[ASSOCIATE_COACH] = value; } }

        /// <summary>
        /// Team's current assistant coach.
        /// </summary>
        public Coach AssistantCoach { get { return Coaches[ASSISTANT_COACH] as Coach; } set { Coaches[ASSISTANT_COACH] = value; } }

        #endregion Properties

        #region Constructor

        public Team() : base() { }
        /// <summary>
        /// Rebuild the Team object from saved content.
        /// </summary>
        /// <param name="content"></param>
        public Team(string content) : base(content) { }
        /// <summary>
        /// Create a new instance of a Team.
        /// </summary>
        /// <param name="league">Team's league Id.</param>
        /// <param name="affiliate">Team's affiliate Id.</param>
        /// <param name="id">Team's own Id.</param>
        /// <param name="city">Team's city or call letter.</param>
        /// <param name="shortCity">Team's short city.</param>
        /// <param name="name">Team's name.</param>
        /// <param name="players">List of players on roster.</param>
        /// <param name="conf">Team's conference Id.</param>
        /// <param name="div">Team's division Id.</param>
        /// <param name="primary">Team's primary color.</param>
        /// <param name="secondary">Team's secondary color.</param>
        /// <param name="complementary">Team's complementary color.</param>
        /// <param name="location">Team's current Country.</param>
        /// <param name="contractRequired">Contract is required for Team players</param>
        /// <param name="salaryCapRequired">Team is impacted by daily salary cap limit.</param>
        /// <param name="discardInjured">Flag to remove all injured player when restarting team with LaunchMode SaveCareerReset or SaveContinue.</param>
        public Team(LeagueId league, int affiliate, int id, string city, string shortCity, string name, List<Athlete> players,
            int conf, int div, string primary, string secondary, string complementary, Country location, bool contractRequired = true,
            bool salaryCapRequired = true, bool discardInjured = false)
            : base(league, affiliate, id, city, shortCity, name, players, conf, div, primary, secondary, complementary, location, contractRequired, salaryCapRequired, discardInjured)
        { }

        #endregion Constructor

        /// <summary>
        /// Records the offer sheet and queues two alerts: one for the next day and one after the
        /// RFA matching window closes.
        /// </summary>
        public override void AddOfferSheet(Athlete p, LegacyContract c)
        {
            OfferSheetList.Add(new ValueTuple<int, LegacyContract>(p.Id, c));

            // Set RFA.
            p.HasOfferSheet = true;

            // Get max number of Day id.
            var lastDayNumber = SportLeague.Instance.DayManager.DayList.Max(x => x.Id);
            // Set RFA match Offer Sheet notification.
            var notificationDate = SportLeague.Instance.Today.Id + 1;
            // A next-day id at or past the last scheduled day is replaced with 0 so the alert
            // still refers to a day in the calendar.
            if (notificationDate >= lastDayNumber)
            {
                notificationDate = 0;
            }
            SportLeague.Instance.Notifications.Add(new LegacyAlert(notificationDate, c, p, false));

            // Set RFA match Offer Sheet notification.
            var lastNotificationDate = SportLeague.Instance.Today.Id + SportLeague.Instance.RFA_MATCH_DAYS + 1;
            // When the matching window runs past the last day, the negated last day id is stored
            // instead. With 180 days it becomes -180, a value distinct from any real day id.
            if (lastNotificationDate >= lastDayNumber)
            {
                lastNotificationDate = -lastDayNumber;
            }
            SportLeague.Instance.Notifications.Add(new LegacyAlert(lastNotificationDate, c, p, true));
        }
        /// <summary>
        /// Increment team's salary cap using current roster.
        /// </summary>
        public override void CompileDailySalaryCap()
        {
            // Adds one day of cap hit, so this must run exactly once per simulated day or the
            // accumulated total drifts.
            AccumulatedSalaryCap += GetCurrentRosterDailyCap();
        }
        /// <summary>
        /// Create a copy of the current Team.
        /// </summary>
        /// <returns></returns>
        public override LegacyTeam Copy()
        {
            // Players and trophies are copied into new lists, so adding to or removing from the
            // copy's lists leaves this team's lists unchanged. The Athlete objects inside are
            // still shared.
            var destination = new Team(LeagueId, Affiliate, Id, City, ShortCity, Name,
                Players == null ? new List<Athlete>() : Players.ToList(),
                Conference, Division, PrimaryColor, SecondaryColor, ComplementaryColor, Location, ContractRequired, SalaryCapRequired, DiscardInjured)
            {
                TrophyList = TrophyList.ToList()
            };

            return destination;
        }
        /// <summary>
        /// Returns the average of all current coaches' rating in a given attribute.
        /// Head coach weights 60% of the overall rating with both others weighing 20% each.
        /// In Legacy League, the entirety of coach's boost is used.
        /// </summary>
        /// <param name="attribute">Coach attribute Id.</param>
        /// <returns></returns>
        public override float GetCoachBoost(int attribute)
        {
            // Weights sum to 1.0 in the main league (0.6 + 0.2 + 0.2) but to 1.4 for minor teams
            // (1 + 0.2 + 0.2). Example: three coaches with boost 5 give 5.0 main and 7.0 minor.
            float ASSISTANT_COACH_WEIGHT = 0.2f;
            float HEAD_COACH_WEIGHT = IsMinor ? 1f : 0.6f; // 60% in NBA.

            float boost = 0;
            // A missing coach just contributes nothing; the remaining weights are not rescaled.
            if (HeadCoach != null)
            {
                boost += (HeadCoach.Boosts[attribute] * HEAD_COACH_WEIGHT);
            }
            if (AssociateCoach != null)
            {
                boost += (AssociateCoach.Boosts[attribute] * ASSISTANT_COACH_WEIGHT);
            }
            if (AssistantCoach != null)
            {
                boost += (AssistantCoach.Boosts[attribute] * ASSISTANT_COACH_WEIGHT);
            }

            return boost;
        }

        /// <summary>
        /// Calculates current roster's daily cap hit.
        /// </summary>
        /// <returns></returns>
        public override float GetCurrentRosterDailyCap()
        {
            float val = 0;

            // Calculate current team roster hit.
            foreach (Athlete p in LineUp.TeamPlayers)
            {
                val += p.GetDailyCapHit();
            }

            // Add dead cap space hit.
            foreach (Contract c in DeadCapSpace.Where(x => x != null))
            {
                val += c.DailyCapHit;
            }

            return val;
        }
        /// <summary>
        /// Returns team's overall rating by aggregating
        /// offensive and defensive overall ratings.
        /// </summary>
        /// <returns></returns>
        public override float GetOverall()
        {
            // Team overall rating is the average of team's offense and defense.
            return ((GetOffense(true) * 1) + (GetDefense(true) * 1)) / 2;
        }
        /// <summary>
        /// Returns team's specific area: offense(0) or defense(1) rating.
        /// </summary>
        /// <param name="withBoost"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public override float GetOverall(int type, bool withBoost = true)
        {
            if (type == OFFENSE)
            {
                return GetOffense(withBoost);
            }
            else
            {
                return GetDefense(withBoost);
            }
        }
        /// <summary>
        /// Shortcut for OverallOffense.
        /// </summary>
        /// <param name="withBoost"></param>
        /// <returns></returns>
        private float GetOffense(bool withBoost = true)
        {
            // Assumes LineUp is a Lineup; any other type makes lineup null and the next line
            // throws.
            var lineup = LineUp as Lineup;
            var starting = lineup.GetStartingFive().Where(x => x != null).ToList();
            var bench = lineup.GetBench().Where(x => x != null).ToList();

            float sum = 0;
            foreach (Athlete p in starting.Where(x => x != null))
            {
                float highOverallBump = p.Overall >= 90 ? 1.025f : 1f; // 2.5% bump for 90+ overall.
                // Weight is the share of a 48-minute game. A starter at 36 minutes counts 0.75, so
                // the summed minutes of all players should total 240 for the division by 5 to give
                // an average rating.
                float minutes = lineup.GetMinutes(p) / 48f; // Slightly adjust weights by minutes played.
                sum += p.GetRating(OFFENSE) * minutes * highOverallBump;
            }

            foreach (Athlete p in bench.Where(x => x != null))
            {
                float highOverallBump = p.Overall >= 90 ? 1.025f : 1f; // 2.5% bump for 90+ overall.
                float minutes = lineup.GetMinutes(p) / 48f; // Slightly adjust weights by minutes played.
                sum += p.GetRating(OFFENSE) * minutes * highOverallBump;
            }

            // Every relevant player has 1.0 weight.
            sum /= 5;

            if (withBoost)
            {
                sum += GetCoachBoost(OFFENSE);
            }

            // If starter is not in the correct position then dock the overall.
            sum -= (5 - lineup.GetStarterInCorrectPositionCount()) * 0.2f;

            return sum;
        }

        /// <summary>
        /// Shortcut for OverallDefense.
        /// </summary>
        /// <param name="withBoost"></param>
        /// <returns></returns>
        private float GetDefense(bool withBoost = true)
        {
            var lineup = LineUp as Lineup;
            var starting = lineup.GetStartingFive().Where(x => x != null).ToList();
            var bench = lineup.GetBench().Where(x => x != null).ToList();

            float sum = 0;
            foreach (Athlete p in starting)
            {
                // The same minutes weighting, 90+ bump, divide by 5 and position penalty as
                // offense keep the two ratings on one scale for GetOverall.
                float highOverallBump = p.Overall >= 90 ? 1.025f : 1f; // 2.5% bump for 90+ overall.
                float minutes = lineup.GetMinutes(p) / 48f; // Slightly adjust weights by minutes played.
                sum += p.GetRating(DEFENSE) * minutes * highOverallBump;
            }

            foreach (Athlete p in bench)
            {
                float highOverallBump = p.Overall >= 90 ? 1.025f : 1f; // 2.5% bump for 90+ overall.
                float minutes = lineup.GetMinutes(p) / 48f; // Slightly adjust weights by minutes played.
                sum += p.GetRating(DEFENSE) * minutes * highOverallBump;
            }

            // Every relevant player has 1.0 weight.
            sum /= 5;

            if (withBoost)
            {
                sum += GetCoachBoost(DEFENSE);
            }

            // If starter is not in the correct position then dock the overall.
            sum -= (5 - lineup.GetStarterInCorrectPositionCount()) * 0.2f;

            return sum;
        }
        /// <summary>
        /// Weather the current team is eligible to field a team (has a HeadCoach)
        /// </summary>
        /// <returns></returns>
        public override bool HasValidCoaches()
        {
            // With minor leagues enabled, the affiliate must also have a head coach, so both clubs
            // can field a team.
            if (HeadCoach != null)
            {
                if (!SportLeague.Instance.GameConfig.MinorLeague)
                    return true;

                return GetAffiliate().GetCoach(HEAD_COACH) != null;
            }
            return false;
        }
        /// <summary>
        /// Weather the current team is in a projected playoff spot.
        /// </summary>
        /// <returns></returns>
        public override bool IsPlayoffSpot()
        {
            if (IsMinor)
            {
                // Top 8 in the conference (indexes 0 to 7) count as a playoff spot. A team missing
                // from the list gives IndexOf -1, which also passes.
                return SportLeague.Instance.GetStanding(SportLeague.Instance.MinorTeamList, StandingType.RankInConference).Where(x => x.Conference == Conference).ToList().IndexOf(this) <= 7;
            }
            else
            {
                return SportLeague.Instance.GetStanding(SportLeague.Instance.TeamList, StandingType.RankInConference).Where(x => x.Conference == Conference).ToList().IndexOf(this) <= 7;
            }
        }
        /// <summary>
        /// Check if current team wish to match offer to retain Free
        /// Agent.
        /// </summary>
        /// <param name="p"></param>
        /// <param name="contract"></param>
        /// <returns></returns>
        public override bool IsMatchOfferSheet(Athlete p, LegacyContract contract)
        {
            // Both the player's valuation of the offer and the league's team-validity check must
            // pass to match.
            bool averageAnnualValueInCheck = p.GetValue(contract) > 0;
            bool contractValid = SportLeague.Instance.Verification.CheckContractOfferIsTeamValid(p, this, contract) == Response.OK;

            return averageAnnualValueInCheck && contractValid;
        }
        public override void Protect()
        {
            // Do nothing.
        }
        /// <summary>
        /// Sets the team's captaincy to the highest
        /// relevant leader in the clubhouse.
        /// </summary>
        public override void SetCaptancy(bool setCaptains = true)
        {
            // An id of 0 means no captain, so no lookup is made for it.
            Athlete currentCaptain = Captain == 0 ? null : SportLeague.Instance.GetPlayer(Captain);
            Athlete currentAlternateOne = AlternateOne == 0 ? null : SportLeague.Instance.GetPlayer(AlternateOne);
            Athlete currentAlternateTwo = AlternateTwo == 0 ? null : SportLeague.Instance.GetPlayer(AlternateTwo);

            // Check if it's still in current team.
            if (currentCaptain?.TeamId != Id)
            {
                currentCaptain = null;
                Captain = 0;
            }

            if (setCaptains)
            {
                // Set new captains if there isn't any.
                // Only amongst current roster players.
                List<Athlete> leaders = Players.Where(x => x.HasValidContract() && x.OnRoster && !x.AutoGenerated).OrderByDescending(y => y.LeaderShip).Take(6).ToList();
                if (leaders.Count > 0 && currentCaptain == null) Captain = leaders[0].Id;
            }
        }
        /// <summary>
        /// Projects next season: multi-year deals keep their current hit, one-year deals count only
        /// through an extension, and expiring ones drop to 0.
        /// </summary>
        protected override float GetNextYearCurrentRosterDailyCap()
        {
            float val = 0;

            // Calculate current team roster hit.
            foreach (Athlete p in Players.Where(x => x.HasValidContract()))
            {
                // If player is on a two+ years-contract or has an extension.
                if (p.Contract.Length > 1)
                {
                    val += p.GetDailyCapHit();
                }
                else if (p.Contract.Extension != null)
                {
                    val += p.Contract.Extension.DailyCapHit;
                }
            }

            // Add next year dead cap space hit.
            foreach (Contract c in DeadCapSpace)
            {
                // If roster spot is on a 2+ years-contract.
                if (c.Length > 1)
                {
                    val += c.DailyCapHit;
                }
            }

            return val;
        }

        protected override int GetRatingCount()
        {
            // Matches the two rating types, OFFENSE and DEFENSE.
            return 2; // ATT, DEF
        }

        /// <summary>
        /// Updates team season result based on how far they went in the playoffs.
        /// </summary>
        public override void UpdateSeasonResult(TeamResult result)
        {
            // Record head coach stat record.
            if (HeadCoach != null)
            {
                (HeadCoach.GetCurrentSeasonStats() as CoachStats).Result = result;
            }

            // Record associate coach stat record.
            if (AssociateCoach != null)
            {
                (AssociateCoach.GetCurrentSeasonStats() as CoachStats).Result = result;
            }

            // Record assistant coach stat record.
            if (AssistantCoach != null)
            {
                (AssistantCoach.GetCurrentSeasonStats() as CoachStats).Result = result;
            }

            (Stats as TeamStats).Result = result;
        }
        /// <summary>
        /// Get current season's team result if any.
        /// </summary>
        /// <returns></returns>
        public override TeamResult GetCurrentSeasonTeamResult()
        {
            // Throws if Stats is not a TeamStats.
            return (Stats as TeamStats).Result;
        }

        /// <summary>
        /// Print out the magic number to elimination in the playoff.
        /// </summary>
        public override int GetMagicNumber()
        {
            // Only teams already in the top 8 get a real number; everyone else gets the 200
            // sentinel.
            if (!IsMinor && IsPlayoffSpot())
            {
                // Calculate games back in the playoff push.
                // Rule of thumb is to know the magic number to 8th seed, from there linear regression is evident.
                LegacyTeam standing = SportLeague.Instance.GetStanding(SportLeague.Instance.TeamList, StandingType.RankInConference).Where(x => x.Conference == Conference).ToList()[7];
                // The most wins the 8th seed can still reach. Example: 82 games, 8th seed at 40-30
                // over 70 games gives 82 - 70 + 40 = 52, and a team with 45 wins returns 7.
                int TOTAL_WIN = SportLeague.Instance.GamePerSeason - standing.Stats.GamePlayed + ((standing.Stats as TeamStats).Win);
                return Math.Max(0, TOTAL_WIN - (Stats as TeamStats).Points);
            }

            if (IsMinor && IsPlayoffSpot())
            {
                // Calculate games back in the playoff push.
                // Rule of thumb is to know the magic number to 8th seed, from there linear regression is evident.
                LegacyTeam standing = SportLeague.Instance.GetStanding(SportLeague.Instance.MinorTeamList, StandingType.RankInConference).Where(x => x.Conference == Conference).ToList()[7];
                int TOTAL_WIN = SportLeague.Instance.GamePerSeason - standing.Stats.GamePlayed + ((standing.Stats as TeamStats).Win);
                return Math.Max(0, TOTAL_WIN - (Stats as TeamStats).Points);
            }

            return 200;
        }

        /// <summary>
        /// Gets team's captain(s) as an Athlete objects.
        /// </summary>
        /// <returns></returns>
        public override Athlete[] GetCaptains()
        {
            return new Athlete[] { Captain == 0 ? null : SportLeague.Instance.GetPlayer(Captain) };
        }

        public override string GetOverview(int[] addition)
        {
            int plusPointGuard = 0;
            int plusShootingGuard = 0;
            int plusSmallForward = 0;
            int plusPowerForward = 0;
            int plusCenter = 0;
            if (addition != null)
            {
                // The addition array is ordered C, PF, PG, SF, SG by index, unlike the PG-to-C
                // order of the output. It needs at least 5 entries.
                plusPointGuard = addition[2];
                plusShootingGuard = addition[4];
                plusSmallForward = addition[3];
                plusPowerForward = addition[1];
                plusCenter = addition[0];
            }

            // Counts players under contract now or signed for next year, plus the projected
            // additions.
            var c = Players.Count(x => (x != null && (x.HasValidContract() || x.ContractStatus == ContractStatus.NEXT_YEAR)) && (x.GetPosition() == ((int)Position.CENTER))) + plusCenter;
            var pF = Players.Count(x => (x != null && (x.HasValidContract() || x.ContractStatus == ContractStatus.NEXT_YEAR)) && (x.GetPosition() == ((int)Position.POWER_FORWARD))) + plusPowerForward;
            var pG = Players.Count(x => (x != null && (x.HasValidContract() || x.ContractStatus == ContractStatus.NEXT_YEAR)) && (x.GetPosition() == ((int)Position.POINT_GUARD))) + plusPointGuard;
            var sF = Players.Count(x => (x != null && (x.HasValidContract() || x.ContractStatus == ContractStatus.NEXT_YEAR)) && (x.GetPosition() == ((int)Position.SMALL_FORWARD))) + plusSmallForward;
            var sG = Players.Count(x => (x != null && (x.HasValidContract() || x.ContractStatus == ContractStatus.NEXT_YEAR)) && (x.GetPosition() == ((int)Position.SHOOTING_GUARD))) + plusShootingGuard;

            return pG + "PG | " + sG + "SG | " + sF + "SF | " + pF + "PF | " + c + "C";
        }
    }
}
