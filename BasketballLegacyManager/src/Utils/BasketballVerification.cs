/*
 * Decides whether roster, staff, contract, expansion-draft and trade actions are allowed,
 * returning a Response code for the first rule broken, or POSSIBLE. Limits come from the shared
 * SportLeague.Instance (caps, contract limits, today's flags) and from team and lineup queries, so
 * a result depends on league state at the moment of the call. Most checks test rules in a fixed
 * order and let the first match decide. CheckTrade instead runs one chain per team, and later
 * results overwrite earlier ones. Small helpers near the end hold the numeric thresholds that the
 * larger checks reuse.
 */
using LegacyCore.Interface;
using LegacyCore.Model;
using LegacyCore.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BasketballLegacyManager.Utils
{
    public class BasketballVerification : IVerificable
    {
        /// <summary>
        /// Injury is tested before tournament duty, so an athlete who is both injured and on a
        /// tournament reports INJURED. Any non-zero OnInjuryReserve counts as injured, including
        /// negative values.
        /// </summary>
        public Response CanBeCallUp(Athlete athlete)
        {
            if (athlete.OnInjuryReserve != 0)
            {
                return Response.INJURED;
            }

            if (athlete.OnATournament)
            {
                return Response.ATOURNAMENT;
            }

            return Response.POSSIBLE;
        }

        public Response CheckCoaches(LegacyCoach coach, LegacyTeam team)
        {
            // The head-count limit is checked before salary, so a full staff reports MAX_COACH
            // even when the salary would also fail.
            if (team.GetCoachCount() >= SportLeague.Instance.MAX_COACH_TOTAL)
            {
                return Response.MAX_COACH;
            }

            // Remaining coach budget is cap minus current hit. With a cap of 1,000,000 and a hit
            // of 800,000, an asking salary of 250,000 exceeds the 200,000 left and gives
            // SALARY_HIT. An asking salary of exactly 200,000 passes.
            if (coach.GetAskingSalary() > team.GetCoachSalaryCap() - team.GetCoachSalaryCapHit())
            {
                return Response.SALARY_HIT;
            }

            return Response.POSSIBLE;
        }

        /// <summary>
        /// Rules are tested in priority order and only the first match is kept. An athlete already
        /// under a contract with positive salary and length always reports RENEGOTIATION, whatever
        /// the team's cap space or existing offers.
        /// </summary>
        public Response CheckContractOffer(Athlete athlete, LegacyTeam team)
        {
            Response answer = Response.POSSIBLE;

            if (athlete.Contract != null && athlete.Contract.Salary > 0 && athlete.Contract.Length > 0)
            {
                answer = Response.RENEGOTIATION;
            }
            else if (team.HardCapSpace < SportLeague.Instance.MinSalary)
            {
                answer = Response.SALARY_HIT;
            }
            else if (athlete.Offers.Count(x => x.TeamId == team.Id) > 0)
            {
                answer = Response.DUPLICATE;
            }
            else if (SportLeague.Instance.Today.CanSignQualifiedRFA && athlete.ContractStatus == ContractStatus.QualifiedRFA)
            {
                answer = Response.OFFER_SHEET;
            }
            else if (athlete.TeamBuyout.Count(x => x.Item1 == team.Id) > 0)
            {
                answer = Response.BUYOUT;
            }
            else if (team.OfferSheetList != null && team.OfferSheetList.Count(x => x.id == athlete.Id) > 0)
            {
                answer = Response.ALREADY_OFFER_SHEET;
            }

            return answer;
        }

        /// <summary>
        /// Tests the expansion picks as if the candidate were already added. The list is a copy, so
        /// the caller's array is not changed. Null slots in the selection are skipped by the
        /// position counts.
        /// </summary>
        public Response CheckExpansionDraft(Athlete[] selected, Athlete athlete)
        {
            Response answer = Response.POSSIBLE;
            List<Athlete> list = selected.ToList();
            list.Add(athlete);
            // The salary estimate is taken over the whole combined list, candidate included, and
            // is used only by the cap rule at the end.
            float salaryCap = SportLeague.Instance.UserTeam.LineUp.SalaryEstimation(list);
            // Each position index from 0 to 4 may hold at most three athletes. Indexes are checked
            // in the order 4, 3, 0, 2, 1, so when several are over, the earliest in that order is
            // reported. Four athletes at index 4 give TOO_MUCH_CENTER.
            if (list.Where(x => x != null).Count(x => x.GetPosition() == 4) > 3)
            {
                answer = Response.TOO_MUCH_CENTER;
            }
            else if (list.Where(x => x != null).Count(x => x.GetPosition() == 3) > 3)
            {
                answer = Response.TOO_MUCH_POWER;
            }
            else if (list.Where(x => x != null).Count(x => x.GetPosition() == 0) > 3)
            {
                answer = Response.TOO_MUCH_POINT;
            }
            else if (list.Where(x => x != null).Count(x => x.GetPosition() == 2) > 3)
            {
                answer = Response.TOO_MUCH_SMALL;
            }
            else if (list.Where(x => x != null).Count(x => x.GetPosition() == 1) > 3)
            {
                answer = Response.TOO_MUCH_SHOOTING;
            }
            else if (SportLeague.Instance.GameConfig.SalaryCap && (salaryCap > SportLeague.Instance.SoftSalaryCap && !(athlete.Contract != null && athlete.Contract.Salary == SportLeague.Instance.MinSalary)))
            {
                answer = Response.SALARY_CAP_EXCEED;
            }

            return answer;
        }

        /// <summary>
        /// Removes null entries from both lists in place, so the caller's lists are changed by this
        /// call. up adds players to the roster count and down removes them.
        /// </summary>
        public Response CheckRosterMove(List<Athlete> up, List<Athlete> down, LegacyTeam team)
        {
            Response answer = Response.POSSIBLE;

            up.RemoveAll(x => x == null);
            down.RemoveAll(x => x == null);

            // One counter per Position value. Each move is a net change: +1 for every player moved
            // up, -1 for every player moved down.
            int[] moveCount = new int[Enum<Position>.Count()];
            int totalSalary = team.CapSpend;
            // futureSalary is the team's projected cap figure after the move, and salaryDifference
            // is its change from the current spend.
            int futureSalary = team.GetProjectedSalaryCap(team.LineUp.RosterMoveSalaryEstimation(up, down));
            int salaryDifference = futureSalary - totalSalary;
            // A move that only sends players down is treated as a cut. Cuts are exempt from the
            // salary-cap rule below.
            bool cutGuy = up.Count == 0 && down.Count > 0;

            up.ForEach(x => moveCount[x.GetPosition()]++);
            down.ForEach(x => moveCount[x.GetPosition()]--);

            // Each position must keep at least two players after the move. If the roster has two
            // centers and one center is moved down with none up, the count is 2 + (-1) = 1 and the
            // result is LINE_UP_INCOMPLETE.
            if (IsUnderMinAllowedForPosition((int)Position.CENTER, team.LineUp.GetPlayerForPositionCount((int)Position.CENTER, true) + moveCount[(int)Position.CENTER]))
            {
                answer = Response.LINE_UP_INCOMPLETE;
            }
            else if (IsUnderMinAllowedForPosition((int)Position.POINT, team.LineUp.GetPlayerForPositionCount((int)Position.POINT, true) + moveCount[(int)Position.POINT]))
            {
                answer = Response.LINE_UP_INCOMPLETE;
            }
            else if (IsUnderMinAllowedForPosition((int)Position.POWER, team.LineUp.GetPlayerForPositionCount((int)Position.POWER, true) + moveCount[(int)Position.POWER]))
            {
                answer = Response.LINE_UP_INCOMPLETE;
            }
            else if (IsUnderMinAllowedForPosition((int)Position.SHOOTING, team.LineUp.GetPlayerForPositionCount((int)Position.SHOOTING, true) + moveCount[(int)Position.SHOOTING]))
            {
                answer = Response.LINE_UP_INCOMPLETE;
            }
            else if (IsUnderMinAllowedForPosition((int)Position.SMALL, team.LineUp.GetPlayerForPositionCount((int)Position.SMALL, true) + moveCount[(int)Position.SMALL]))
            {
                answer = Response.LINE_UP_INCOMPLETE;
            }
            else if (IsOverMaxAllowedPlayers(team.LineUp.GetOnRoster().Count() + moveCount.Sum()))
            {
                answer = Response.TEAM_OVERFLOW;
            }
            else if (
                !SportLeague.Instance.Today.Playoffs && !cutGuy && futureSalary > SportLeague.Instance.HardSalaryCap &&
                salaryDifference >= 0
            )
            {
                answer = Response.SALARY_CAP_EXCEED;
            }

            return answer;
        }

        public Response CheckScout(LegacyScout scout, LegacyTeam team)
        {
            // Unlike CheckCoaches, salary is tested before head count here, so a team that is both
            // full and over budget gets SALARY_HIT.
            if (scout.GetAskingSalary() > team.GetScoutSalaryCap() - team.ScoutSalary())
            {
                return Response.SALARY_HIT;
            }

            // Only scouts whose Employed flag is set count toward the limit.
            if (team.ScoutList.Count(x => x.Employed) >= SportLeague.Instance.MAX_SCOUT_TOTAL)
            {
                return Response.MAX_SCOUT;
            }
            return Response.POSSIBLE;
        }

        /// <summary>
        /// Validates a two-team trade. It returns the Response together with the object it refers
        /// to: the team that fails a rule, the athlete or pick that blocks the trade, or null when
        /// the trade is possible.
        /// </summary>
        public (Response, object) CheckTrade(LegacyTradeOffer offer)
        {
            Response answer = Response.POSSIBLE;
            LegacyTeam insuficientCapSpace = null;
            //Check minimum to x position

            List<int> outgoingCapHits = new List<int>();
            for (int i = 0; i < Enum<Position>.Count(); i++)
            {
                outgoingCapHits.Add(0);
            }
            List<int> incomingCapHits = new List<int>();
            for (int i = 0; i < Enum<Position>.Count(); i++)
            {
                incomingCapHits.Add(0);
            }
            int outgoingExtensionsFromTeamOne = 0;
            int outgoingExtensionsFromTeamTwo = 0;
            int incomingExtensionsFromTeamOne = 0;
            int incomingExtensionsFromTeamTwo = 0;
            // For PlayerOne, the sum of extension salaries goes into
            // outgoingExtensionsFromTeamOne. The sum of current contract salaries goes into
            // outgoingExtensionsFromTeamTwo.
            foreach (var athlete in offer.PlayerOne.Where(x => x.Contract != null && x.HasValidContract()))
            {
                if (athlete.Contract.Extension != null)
                {
                    outgoingExtensionsFromTeamOne += athlete.Contract.Extension.Salary;
                }

                outgoingCapHits[athlete.GetPosition()]++;
                outgoingExtensionsFromTeamTwo += athlete.Contract.Salary;
            }
            // Mirrors the loop above for PlayerTwo, filling the incoming counters the same way.
            foreach (var athlete in offer.PlayerTwo.Where(x => x.Contract != null && x.HasValidContract()))
            {
                if (athlete.Contract.Extension != null)
                {
                    incomingExtensionsFromTeamOne += athlete.Contract.Extension.Salary;
                }

                incomingCapHits[athlete.GetPosition()]++;
                incomingExtensionsFromTeamTwo += athlete.Contract.Salary;
            }

            // Turns the two extension sums into net figures for each side. The temporary keeps
            // PlayerTwo's original sum, because the first subtraction overwrites it. With
            // PlayerOne extensions of 3M and PlayerTwo extensions of 5M,
            // incomingExtensionsFromTeamOne becomes 2M and outgoingExtensionsFromTeamOne becomes
            // -2M.
            int incomingTempSwap = incomingExtensionsFromTeamOne;
            incomingExtensionsFromTeamOne -= outgoingExtensionsFromTeamOne;
            outgoingExtensionsFromTeamOne -= incomingTempSwap;

            bool hasPlayer = offer.HasPlayer();

            float oneCapSpace = offer.One.CapSpace;
            // Projected payroll for team One receiving PlayerTwo and sending PlayerOne, with the
            // retention lists passed in the matching order. Space left under the soft and hard
            // caps is the cap minus this projection.
            int oneCapSpot = offer.One.LineUp.RosterSalaryEstimation(offer.PlayerTwo, offer.PlayerOne, offer.RetentionOne, offer.RetentionTwo);
            int predictOneSoftCapSpace = SportLeague.Instance.SoftSalaryCap - oneCapSpot;
            int predictOneHardCapSpace = SportLeague.Instance.HardSalaryCap - oneCapSpot;

            float twoCapSpace = offer.Two.CapSpace;
            // The same projection for team Two, with incoming, outgoing and retention arguments
            // swapped.
            int twoCapSpot = offer.Two.LineUp.RosterSalaryEstimation(offer.PlayerOne, offer.PlayerTwo, offer.RetentionTwo, offer.RetentionOne);
            int predictTwoSoftCapSpace = SportLeague.Instance.SoftSalaryCap - twoCapSpot;
            int predictTwoHardCapSpace = SportLeague.Instance.HardSalaryCap - twoCapSpot;

            // A side may end up to 100,000 over the soft cap and still take the trade. Past that,
            // the salary-matching rule in IsTradeSalaryCompliant decides, comparing incoming
            // current salary against outgoing current salary.
            bool canTakeTwoOnOne = predictOneSoftCapSpace >= -100000;
            if (!canTakeTwoOnOne)
            {
                canTakeTwoOnOne = IsTradeSalaryCompliant(predictOneSoftCapSpace, incomingExtensionsFromTeamTwo, outgoingExtensionsFromTeamTwo);
            }

            bool canTakeOneOnTwo = predictTwoSoftCapSpace >= -100000;
            if (!canTakeOneOnTwo)
            {
                canTakeOneOnTwo = IsTradeSalaryCompliant(predictTwoSoftCapSpace, outgoingExtensionsFromTeamTwo, incomingExtensionsFromTeamTwo);
            }

            // NOTHING is set by a separate if. The chain that follows starts fresh, so any later
            // matching rule replaces NOTHING, and the team Two block below can replace it as well.
            if ((offer.PlayerOne.Count() + offer.PickOne.Count()) == 0)
            {
                answer = Response.NOTHING;
                insuficientCapSpace = offer.One;
            }
            // Team One's contract count changes by the athletes it receives minus those it sends.
            // It must stay within the league maximum and minimum.
            if (!MaxContract(offer.One, (incomingCapHits.Sum() - outgoingCapHits.Sum())))
            {
                answer = Response.MAX_ROSTER;
                insuficientCapSpace = offer.One;
            }
            else if (!MinContract(offer.One, (incomingCapHits.Sum() - outgoingCapHits.Sum())))
            {
                answer = Response.MIN_ROSTER;
                insuficientCapSpace = offer.One;
            }
            else if (hasPlayer && predictOneHardCapSpace < 0)
            {
                answer = Response.IMPOSSIBLE_TRADE_SALARY;
                insuficientCapSpace = offer.One;
            }
            else if (hasPlayer && !canTakeTwoOnOne)
            {
                answer = Response.IMPOSSIBLE_TRADE;
                insuficientCapSpace = offer.One;
            }
            else if (IsUnderMinAllowedForPosition((int)Position.CENTER, offer.One.Players.Count(x => x.GetPosition() == (int)Position.CENTER && x.HasValidContract()) + incomingCapHits[(int)Position.CENTER] - outgoingCapHits[(int)Position.CENTER]))
            {
                answer = Response.LACK_CENTER;
                insuficientCapSpace = offer.One;
            }
            else if (IsUnderMinAllowedForPosition((int)Position.POWER, offer.One.Players.Count(x => x.GetPosition() == (int)Position.POWER && x.HasValidContract()) + incomingCapHits[(int)Position.POWER] - outgoingCapHits[(int)Position.POWER]))
            {
                answer = Response.LACK_POWER;
                insuficientCapSpace = offer.One;
            }
            else if (IsUnderMinAllowedForPosition((int)Position.POINT, offer.One.Players.Count(x => x.GetPosition() == (int)Position.POINT && x.HasValidContract()) + incomingCapHits[(int)Position.POINT] - outgoingCapHits[(int)Position.POINT]))
            {
                answer = Response.LACK_POINT;
                insuficientCapSpace = offer.One;
            }
            else if (IsUnderMinAllowedForPosition((int)Position.SMALL, offer.One.Players.Count(x => x.GetPosition() == (int)Position.SMALL && x.HasValidContract()) + incomingCapHits[(int)Position.SMALL] - outgoingCapHits[(int)Position.SMALL]))
            {
                answer = Response.LACK_SMALL;
                insuficientCapSpace = offer.One;
            }
            else if (IsUnderMinAllowedForPosition((int)Position.SHOOTING, offer.One.Players.Count(x => x.GetPosition() == (int)Position.SHOOTING && x.HasValidContract()) + incomingCapHits[(int)Position.SHOOTING] - outgoingCapHits[(int)Position.SHOOTING]))
            {
                answer = Response.LACK_SHOOT;
                insuficientCapSpace = offer.One;
            }
            else if (incomingExtensionsFromTeamOne != 0 && offer.One.GetNextYearHardCapSpace() < incomingExtensionsFromTeamOne)
            {
                answer = Response.INSUFICIENT_EXTENSION_SPACE;
                insuficientCapSpace = offer.One;
            }

            // Team Two's checks run after team One's and overwrite its answer. Team One's failure
            // survives only when team Two passes every rule. Counts and extension nets use the
            // opposite signs from team One.
            if ((offer.PlayerTwo.Count() + offer.PickTwo.Count()) == 0)
            {
                answer = Response.NOTHING;
                insuficientCapSpace = offer.Two;
            }
            if (!MaxContract(offer.Two, (outgoingCapHits.Sum() - incomingCapHits.Sum())))
            {
                answer = Response.MAX_ROSTER;
                insuficientCapSpace = offer.Two;
            }
            else if (!MinContract(offer.Two, (outgoingCapHits.Sum() - incomingCapHits.Sum())))
            {
                answer = Response.MIN_ROSTER;
                insuficientCapSpace = offer.Two;
            }
            else if (hasPlayer && predictTwoHardCapSpace < 0)
            {
                answer = Response.IMPOSSIBLE_TRADE_SALARY;
                insuficientCapSpace = offer.Two;
            }
            else if (hasPlayer && !canTakeOneOnTwo)
            {
                answer = Response.IMPOSSIBLE_TRADE;
                insuficientCapSpace = offer.Two;
            }
            else if (IsUnderMinAllowedForPosition((int)Position.CENTER, offer.Two.Players.Count(x => x.GetPosition() == (int)Position.CENTER && x.HasValidContract()) - incomingCapHits[(int)Position.CENTER] + outgoingCapHits[(int)Position.CENTER]))
            {
                answer = Response.LACK_CENTER;
                insuficientCapSpace = offer.Two;
            }
            else if (IsUnderMinAllowedForPosition((int)Position.POWER, offer.Two.Players.Count(x => x.GetPosition() == (int)Position.POWER && x.HasValidContract()) - incomingCapHits[(int)Position.POWER] + outgoingCapHits[(int)Position.POWER]))
            {
                answer = Response.LACK_POWER;
                insuficientCapSpace = offer.Two;
            }
            else if (IsUnderMinAllowedForPosition((int)Position.POINT, offer.Two.Players.Count(x => x.GetPosition() == (int)Position.POINT && x.HasValidContract()) - incomingCapHits[(int)Position.POINT] + outgoingCapHits[(int)Position.POINT]))
            {
                answer = Response.LACK_POINT;
                insuficientCapSpace = offer.Two;
            }
            else if (IsUnderMinAllowedForPosition((int)Position.SMALL, offer.Two.Players.Count(x => x.GetPosition() == (int)Position.SMALL && x.HasValidContract()) - incomingCapHits[(int)Position.SMALL] + outgoingCapHits[(int)Position.SMALL]))
            {
                answer = Response.LACK_SMALL;
                insuficientCapSpace = offer.Two;
            }
            else if (IsUnderMinAllowedForPosition((int)Position.SHOOTING, offer.Two.Players.Count(x => x.GetPosition() == (int)Position.SHOOTING && x.HasValidContract()) - incomingCapHits[(int)Position.SHOOTING] + outgoingCapHits[(int)Position.SHOOTING]))
            {
                answer = Response.LACK_SHOOT;
                insuficientCapSpace = offer.Two;
            }
            else if (outgoingExtensionsFromTeamOne != 0 && offer.Two.GetNextYearHardCapSpace() < outgoingExtensionsFromTeamOne)
            {
                answer = Response.INSUFICIENT_EXTENSION_SPACE;
                insuficientCapSpace = offer.Two;
            }

            // Any player or pick not owned by the side offering it gives WRONG_OWNER, overriding
            // every earlier answer. The returned object stays as whichever team was last recorded,
            // or null.
            if (
                offer.PlayerOne.Count(x => x.TeamId != offer.One.Id) > 0
                || offer.PlayerTwo.Count(x => x.TeamId != offer.Two.Id) > 0
                || offer.PickOne.Count(x => x.Owner != offer.One.Id) > 0
                || offer.PickTwo.Count(x => x.Owner != offer.Two.Id) > 0
            )
            {
                answer = Response.WRONG_OWNER;
            }

            // Only a trade that passed every rule is scanned further. The first player with an
            // offer sheet, or the first pick marked not tradeable, is returned as the object, and
            // both cases report ELIGIBLE_FOR_RFA.
            if (answer == Response.POSSIBLE)
            {
                foreach (var player in offer.PlayerOne)
                {
                    if (player.HasOfferSheet)
                    {
                        answer = Response.ELIGIBLE_FOR_RFA;
                        return (answer, player);
                    }
                }

                foreach (var player in offer.PlayerTwo)
                {
                    if (player.HasOfferSheet)
                    {
                        answer = Response.ELIGIBLE_FOR_RFA;
                        return (answer, player);
                    }
                }

                foreach (var pick in offer.PickOne)
                {
                    if (!pick.Tradeable)
                    {
                        answer = Response.ELIGIBLE_FOR_RFA;
                        return (answer, pick);
                    }
                }

                foreach (var pick in offer.PickTwo)
                {
                    if (!pick.Tradeable)
                    {
                        answer = Response.ELIGIBLE_FOR_RFA;
                        return (answer, pick);
                    }
                }
            }

            return (answer, insuficientCapSpace);
        }

        /// <summary>
        /// Wraps the loose lists in a LegacyTradeOffer. Retention lists default to null when
        /// omitted.
        /// </summary>
        public (Response, object) CheckTrade(List<Athlete> playersOne, List<Athlete> playersTwo, List<LegacyPick> pickOne, List<LegacyPick> pickTwo, LegacyTeam teamOne, LegacyTeam teamTwo, List<float> retentionOne = null, List<float> retentionTwo = null)
        {
            return CheckTrade(new LegacyTradeOffer(teamOne, teamTwo, playersOne, playersTwo, pickOne, pickTwo, retentionOne, retentionTwo));
        }

        /// <summary>
        /// Chooses the ROSTER_MOVE help topic only when nothing is being moved. Otherwise the topic
        /// is GENERIC.
        /// </summary>
        public Help HelpRosterMove(List<Athlete> up, List<Athlete> down)
        {
            Help help = Help.GENERIC;

            if (up.Count + down.Count == 0)
            {
                help = Help.ROSTER_MOVE;
            }

            return help;
        }

        /// <summary>
        /// Same pattern for trades: TRADE help only when all four lists are empty.
        /// </summary>
        public Help HelpTrade(List<Athlete> playersOne, List<Athlete> playersTwo, List<LegacyPick> pickOne, List<LegacyPick> pickTwo)
        {
            Help help = Help.GENERIC;

            if (playersOne.Count + playersTwo.Count + pickOne.Count + pickTwo.Count == 0)
            {
                help = Help.TRADE;
            }

            return help;
        }

        /// <summary>
        /// add is the net change in contract count. For example, a team with 14 contracts adding 2
        /// against a maximum of 15 fails.
        /// </summary>
        public bool MaxContract(LegacyTeam team, int add)
        {
            return MaxContract(team.NumberContract(false), add);
        }

        public bool MaxContract(int projectedContracts, int add)
        {
            return projectedContracts + add <= SportLeague.Instance.MaxContract;
        }

        /// <summary>
        /// Counts contracts with NumberContract(true), whereas MaxContract uses
        /// NumberContract(false), so the two limits may be measured over different sets.
        /// </summary>
        public bool MinContract(LegacyTeam team, int add)
        {
            return team.NumberContract(true) + add >= SportLeague.Instance.MinContract;
        }

        public bool IsSalaryCapUnderLimit(int salaryCap)
        {
            return salaryCap <= SportLeague.Instance.SoftSalaryCap;
        }

        /// <summary>
        /// The position argument does not affect the result. Every position needs at least two
        /// players.
        /// </summary>
        public bool IsUnderMinAllowedForPosition(int position, int count)
        {
            return count < 2;
        }

        /// <summary>
        /// Rosters above 15 overflow, and exactly 15 is allowed.
        /// </summary>
        public bool IsOverMaxAllowedPlayers(int count)
        {
            return count > 15;
        }

        /// <summary>
        /// Only a non-playoff game for this team today with negative hard-cap space makes the team
        /// non-compliant. No game, or a playoff game, always passes.
        /// </summary>
        public bool IsGameSalaryCapCompliant(LegacyTeam team)
        {
            var game = SportLeague.Instance.IsGame(team.Id, SportLeague.Instance.Today, true);

            if (game != null && !game.Playoff && team.HardCapSpace < 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Passes a null projected cap space, leaving the max-salary and max-length lookups to use
        /// their default behavior.
        /// </summary>
        public Response CheckContractOfferIsSalaryCapCompliant(Athlete athlete, LegacyTeam team, LegacyContract contract)
        {
            return CheckContractOfferIsSalaryCapCompliant(athlete, team, contract, default);
        }

        public Response CheckContractOfferIsSalaryCapCompliant(Athlete athlete, LegacyTeam team, LegacyContract contract, int? projectedCapSpace)
        {
            Response answer;

            var maxContractSalary = athlete.GetMaxContractSalary(team, contract.IsExtension, projectedCapSpace);
            var maxContractLength = athlete.GetMaxContractLength(team, contract.IsExtension, projectedCapSpace);

            // A contract within both limits is POSSIBLE. A failing extension always reports
            // EXTENTION_MONEY, whichever limit it broke. Otherwise, length over the limit is
            // reported before salary over it.
            if (contract.Length <= maxContractLength && contract.Salary <= maxContractSalary)
            {
                answer = Response.POSSIBLE;
            }
            else if (contract.IsExtension)
            {
                answer = Response.EXTENTION_MONEY;
            }
            else if (contract.Length > maxContractLength)
            {
                answer = Response.REACH_SALARY_CAP_WITH_LENGTH;
            }
            else
            {
                answer = Response.REACH_SALARY_CAP;
            }

            return answer;
        }

        public Response CheckContractOfferIsTeamValid(Athlete athlete, LegacyTeam team, LegacyContract contract)
        {
            // For an extension the contract count is taken for next season (Year + 1). For a
            // regular offer it is the current count.
            return CheckContractOfferIsTeamValid(athlete, team, contract, contract.IsExtension ? team.GetNumberContract(SportLeague.Instance.Year + 1, false) : team.NumberContract(false), default);
        }

        public Response CheckContractOfferIsTeamValid(Athlete athlete, LegacyTeam team, LegacyContract contract, int projectedContracts, int? projectedCapSpace)
        {
            // Cap compliance is checked first, and any failure there is returned as is.
            Response response = CheckContractOfferIsSalaryCapCompliant(athlete, team, contract, projectedCapSpace);

            // The offer passes the roster rule if one more contract still fits under the maximum,
            // or if the team's own qualified restricted free agent is being re-signed. Against a
            // maximum of 15, a projected 15 contracts makes 16 and gives MAX_ROSTER, unless it is
            // that own-player case.
            bool isQualifyingOffer = MaxContract(projectedContracts, 1) || (contract.TeamId == athlete.TeamId && athlete.ContractStatus == ContractStatus.QualifiedRFA);

            if (response != Response.POSSIBLE)
            {
                return response;
            }

            else if (isQualifyingOffer)
            {
                return Response.POSSIBLE;
            }
            else
            {
                return Response.MAX_ROSTER;
            }
        }

        /// <summary>
        /// Computes how much incoming salary a trade may match against the outgoing salary, in
        /// three bands. 4,000,000 out allows 4,000,000 × 1.75 + 100,000 = 7,100,000. 10,000,000 out
        /// allows 15,000,000. 20,000,000 out allows 25,100,000.
        /// </summary>
        public bool IsTradeSalaryCompliant(int capSpace, int incomingSalary, int outgoingSalary)
        {
            int updatedOutgoingSalary;
            if (outgoingSalary <= 6533333)
            {
                // Convert.ToInt32 on a float rounds to the nearest integer rather than truncating.
                // At the top of this band, 6,533,333 out allows about 11,533,333, which meets the
                // next band's 11,533,334.
                updatedOutgoingSalary = Convert.ToInt32(outgoingSalary * 1.75F + 100000F);
            }
            else if (outgoingSalary <= 19600000)
            {
                // At the top of this band, 19,600,000 out allows 24,600,000, the same figure the
                // last band gives at that point.
                updatedOutgoingSalary = Convert.ToInt32(outgoingSalary + 5000000);
            }
            else
            {
                updatedOutgoingSalary = Convert.ToInt32(outgoingSalary * 1.25F + 100000F);
            }

            // Passes when the team stays within 100,000 of the cap or the incoming salary fits the
            // allowance. CheckTrade calls this only after the cap-space test has already failed,
            // so there the salary allowance alone decides.
            return capSpace >= -100000 || incomingSalary <= updatedOutgoingSalary;
        }
    }
}
