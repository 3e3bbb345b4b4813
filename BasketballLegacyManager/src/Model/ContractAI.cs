/*
 * Runs the computer-side contract decisions for every team in the league. It re-signs each team's
 * expiring players, places salary offers on free agents and prospects, fills specific roster
 * needs, and settles restricted free agents by signing, qualifying or trading them. All work goes
 * through the shared SportLeague.Instance: its team list, game config, random generator,
 * verification rules and signing and trade calls. Each pass keeps its own local cap and roster
 * counters, because offers and signings change a team's real totals only as the pass goes on. Most
 * passes end by calling SetTradeBlock on each team, so later passes see up-to-date IsNeed and
 * IsSurplus answers.
 */
using BasketballLegacyManager.Utils;
using LegacyCore.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using LegacyCore.Utils;

namespace BasketballLegacyManager.Model
{
    /// <summary>
    /// Overrides the shared base contract AI with basketball rules: overall-rating tiers,
    /// per-position depth targets and restricted free agents who can be qualified or traded.
    /// </summary>
    public class ContractAI : LegacyCore.Model.LegacyContractAI
    {
        /// <summary>
        /// Find all player who have finish contract his year and give them the team option if needed.
        /// Also Sign back your player as priority
        /// </summary>
        public override void ContractExtension()
        {
            // Each team's players are handled on their own, with counters reset per team, so one
            // team's signings never use another team's budget.
            foreach (LegacyCore.Model.LegacyTeam team in SportLeague.Instance.TeamList)
            {
                // The user's team is skipped unless the config lets the AI re-sign that team's own
                // free agents.
                if (SportLeague.Instance.GameConfig.AutoSignOwnFreeAgent || team.Id != SportLeague.Instance.UserTeam.Id)
                {
                    // The lineup is rebuilt first because the position-depth count below reads
                    // players straight from it.
                    team.LineUp.BestLines(true, true, true);
                    List<Athlete> playerToSign = team.GetPlayerToSign();
                    int capSpace = team.CapSpace;
                    // numberContract and capSpace are local running totals passed to
                    // CheckContractOfferIsTeamValid; each signing below updates them so the next
                    // offer is checked against what is left.
                    int numberContract = team.NumberContract(false);
                    List<Athlete> teamSigned = new List<Athlete>();
                    List<Athlete> playerLeft = new List<Athlete>();
                    // capSpace2 is a throwaway budget used only to split players into an
                    // affordable group (teamSigned) and a rest group (playerLeft); the real
                    // capSpace is not touched here.
                    int capSpace2 = capSpace;
                    // Players are taken cheapest first, so the most asks fit. With 10,000 of room
                    // and asks of 3,000, 4,000 and 5,000, the first two fit (room drops to 7,000,
                    // then 3,000) and the 5,000 ask goes to playerLeft, since the test is strictly
                    // less than.
                    foreach (Athlete player in playerToSign.Where(x => x.ContractStatus != ContractStatus.TeamOption).OrderBy(x => x.AskingContract.Salary))
                    {
                        if (player.AskingContract.Salary < capSpace2)
                        {
                            capSpace2 -= player.AskingContract.Salary;
                            teamSigned.Add(player);
                        }
                        else
                        {
                            playerLeft.Add(player);
                        }
                    }
                    // Team-option players are sorted in after the others, using the same shrinking
                    // budget.
                    foreach (Athlete player in playerToSign.Where(x => x.ContractStatus == ContractStatus.TeamOption).OrderBy(x => x.AskingContract.Salary))
                    {
                        // Rookie-scale-eligible players under a team option always go to the final
                        // leftover pass, however cheap they are.
                        if ((player as Player).IsRookieScaleEligible)
                        {
                            playerLeft.Add(player);
                        }
                        else if (player.AskingContract.Salary < capSpace2)
                        {
                            capSpace2 -= player.AskingContract.Salary;
                            teamSigned.Add(player);
                        }
                        else
                        {
                            playerLeft.Add(player);
                        }
                    }
                    // Each entry holds how many more players rated 77 or higher a position needs
                    // to reach two. With one such player at a position the entry is 1, with two it
                    // is 0, and with three it is -1.
                    List<int> numberPlayerPosition = new List<int>();

                    foreach (var position in Enum<Position>.ToList())
                    {
                        numberPlayerPosition.Add(2 - team.LineUp.GetPlayersFromPosition((int)position).Count(x => x != null && x.Overall >= 77));
                    }
                    if (numberPlayerPosition.Count(x => x > 0) > 0)
                    {
                        // This iterates over a copy because players signed here are removed from
                        // teamSigned, which keeps them out of the tier passes below.
                        foreach (Player player in teamSigned.Where(x => x.Overall >= 75).ToList())
                        {
                            player.GetAskContract();
                            // The list is indexed by GetPosition(), so that value must match the
                            // order Enum<Position>.ToList() produced.
                            if (numberPlayerPosition[player.GetPosition()] > 0)
                            {
                                // The length is the shorter of the asked and allowed lengths. The
                                // salary is the ask for that length (GetSalary takes a zero-based
                                // index, hence maxLength - 1), capped at the team's maximum for
                                // this player.
                                int maxLength = Math.Min(player.AskingContract.Length, player.GetMaxContractLength(team));
                                int salary = Math.Min(player.AskingContract.GetSalary(maxLength - 1), player.GetMaxContractSalary(team));
                                Contract offer = new Contract(team.Id, salary, maxLength);
                                // The offer is cut by a random factor of about 90–99%, then raised
                                // to the league minimum if needed. For example, 5,000,000 at a
                                // factor of 0.95 becomes 4,750,000.
                                offer.Salary = Math.Max(SportLeague.Instance.MinSalary, Convert.ToInt32(offer.Salary * (SportLeague.Instance.Generator.Next(90, 100) / 100f)));
                                var result = SportLeague.Instance.Verification.CheckContractOfferIsTeamValid(player, team, offer, numberContract, capSpace);
                                // Both tests must pass: the team must be allowed to make the offer
                                // under its current count and cap, and the player must accept the
                                // amount.
                                if (result == Response.Yes && player.IsOfferEnough(offer))
                                {
                                    capSpace -= offer.Salary;
                                    numberContract++;
                                    SportLeague.Instance.SignPlayer(player, offer);
                                    // Filling a slot lowers that position's remaining need, so a
                                    // second strong player at the same position is signed here
                                    // only if the need is still above zero.
                                    numberPlayerPosition[player.GetPosition()]--;
                                    teamSigned.Remove(player);
                                }
                            }
                        }
                        playerToSign = team.GetPlayerToSign();
                        team.LineUp.BestLines(true, true, true);
                        // Cap and contract count are reloaded from the team, replacing the local
                        // estimates with the league's actual totals after these signings.
                        capSpace = team.CapSpace;
                        numberContract = team.NumberContract(false);
                    }

                    // Players still in the affordable group are split by overall: 85 and up, 78 to
                    // 84, and below 78. Each tier is ordered by value, highest first, so better
                    // players get the remaining cap first.
                    List<Athlete> topTier = teamSigned.Where(x => x.Overall >= 85).OrderByDescending(x => x.Value).ToList();
                    List<Athlete> middleTier = teamSigned.Where(x => x.Overall >= 78 && x.Overall < 85).OrderByDescending(x => x.Value).ToList();
                    List<Athlete> lowTier = teamSigned.Where(x => x.Overall < 78).OrderByDescending(x => x.Value).ToList();

                    foreach (Player player in topTier)
                    {
                        bool alreadySigned = false;
                        player.GetAskContract();
                        // Top-tier players get an offer unless the trade block marks them as
                        // surplus.
                        if (!team.TradeBlock.IsSurplus(player))
                        {
                            int maxLength = Math.Min(player.AskingContract.Length, player.GetMaxContractLength(team));
                            int salary = Math.Min(player.AskingContract.GetSalary(maxLength - 1), player.GetMaxContractSalary(team));
                            Contract offer = new Contract(team.Id, salary, maxLength);
                            offer.Salary = Math.Max(SportLeague.Instance.MinSalary, Convert.ToInt32(offer.Salary * (SportLeague.Instance.Generator.Next(90, 100) / 100f)));
                            var result = SportLeague.Instance.Verification.CheckContractOfferIsTeamValid(player, team, offer, numberContract, capSpace);
                            if (result == Response.Yes && player.IsOfferEnough(offer))
                            {
                                numberContract++;
                                SportLeague.Instance.SignPlayer(player, offer);
                                team.LineUp.BestLines(true, true, true);
                                capSpace = team.CapSpace;
                                alreadySigned = true;
                            }
                        }
                        // An unsigned restricted free agent gets a qualifying offer instead, if
                        // the roster still has a free contract slot.
                        if (!alreadySigned && player.ContractStatus == ContractStatus.RFA && numberContract < SportLeague.Instance.MaxContract)
                        {
                            player.Qualify();
                            numberContract++;
                        }
                    }

                    foreach (Player player in middleTier)
                    {
                        int next = 0;
                        player.GetAskContract();
                        // && binds tighter than ||, so this reads (free agent AND needed) OR not
                        // surplus; a free agent the team needs gets an offer even if marked
                        // surplus.
                        if (player.ContractStatus == ContractStatus.FreeAgent && team.TradeBlock.IsNeed(player) || !team.TradeBlock.IsSurplus(player))
                        {
                            int maxLength = Math.Min(player.AskingContract.Length, player.GetMaxContractLength(team));
                            int salary = Math.Min(player.AskingContract.GetSalary(maxLength - 1), player.GetMaxContractSalary(team));
                            Contract offer = new Contract(team.Id, salary, maxLength);
                            offer.Salary = Math.Max(SportLeague.Instance.MinSalary, Convert.ToInt32(offer.Salary * (SportLeague.Instance.Generator.Next(90, 100) / 100f)));
                            var result = SportLeague.Instance.Verification.CheckContractOfferIsTeamValid(player, team, offer, numberContract, capSpace);
                            if (result == Response.Yes && player.IsOfferEnough(offer))
                            {
                                numberContract++;
                                SportLeague.Instance.SignPlayer(player, offer);
                                team.LineUp.BestLines(true, true, true);
                                capSpace = team.CapSpace;
                            }
                        }
                        if (next == 0 && player.ContractStatus == ContractStatus.RFA && numberContract < SportLeague.Instance.MaxContract)
                        {
                            player.Qualify();
                            numberContract++;
                        }
                    }

                    foreach (Player player in lowTier)
                    {
                        int next = 0;
                        player.GetAskContract();
                        bool add = false;
                        // Low-tier players get an offer only if their value is at least 200.
                        // Players who are not plain free agents must also be rated 70 or higher.
                        if (player.ContractStatus == ContractStatus.FreeAgent && player.Value >= 200)
                        {
                            add = true;
                        }
                        else if (player.ContractStatus != ContractStatus.FreeAgent && player.Overall >= 70 && player.Value >= 200)
                        {
                            add = true;
                        }
                        if (add)
                        {
                            int maxLength = Math.Min(player.AskingContract.Length, player.GetMaxContractLength(team));
                            int salary = Math.Min(player.AskingContract.GetSalary(maxLength - 1), player.GetMaxContractSalary(team));
                            Contract offer = new Contract(team.Id, salary, maxLength);
                            offer.Salary = Math.Max(SportLeague.Instance.MinSalary, Convert.ToInt32(offer.Salary * (SportLeague.Instance.Generator.Next(90, 100) / 100f)));
                            var result = SportLeague.Instance.Verification.CheckContractOfferIsTeamValid(player, team, offer, numberContract, capSpace);
                            if (result == Response.Yes && player.IsOfferEnough(offer))
                            {
                                numberContract++;
                                SportLeague.Instance.SignPlayer(player, offer);
                                team.LineUp.BestLines(true, true, true);
                                capSpace = team.CapSpace;
                            }
                        }
                        if (next == 0 && player.ContractStatus == ContractStatus.RFA && numberContract < SportLeague.Instance.MaxContract)
                        {
                            player.Qualify();
                            numberContract++;
                        }
                    }
                    // The trade block is refreshed so need and surplus reflect the signings above
                    // before the leftover players are judged.
                    team.TradeBlock.SetTradeBlock();
                    // Only position 0 of this list matters: the single most valuable leftover
                    // player is kept out of the qualify-only branch below.
                    List<Athlete> bestPlayer = playerLeft.OrderByDescending(x => x.Value).ToList();
                    // Needed players come first (true sorts before false in descending order),
                    // then players who are not surplus, then by value.
                    foreach (Athlete player in playerLeft.OrderByDescending(x => team.TradeBlock.IsNeed(x)).ThenByDescending(x => !team.TradeBlock.IsSurplus(x)).ThenByDescending(x => x.Value))
                    {
                        bool need = team.TradeBlock.IsNeed(player);
                        bool surplus = team.TradeBlock.IsSurplus(player);
                        // A restricted free agent who is not surplus and not the top-value
                        // leftover is simply qualified, provided at least two slots stay free. The
                        // top-value leftover, and anyone failing these tests, goes through a real
                        // offer instead.
                        if (player.ContractStatus == ContractStatus.RFA && !surplus && bestPlayer.IndexOf(player) != 0 && numberContract < SportLeague.Instance.MaxContract - 1)
                        {
                            player.Qualify();
                            numberContract++;
                        }
                        else
                        {
                            bool alreadySigned = false;
                            player.GetAskContract();
                            if (!team.TradeBlock.IsSurplus(player))
                            {
                                int maxLength = Math.Min(player.AskingContract.Length, player.GetMaxContractLength(team));
                                int salary = Math.Min(player.AskingContract.GetSalary(maxLength - 1), player.GetMaxContractSalary(team));
                                Contract offer = new Contract(team.Id, salary, maxLength);
                                offer.Salary = Math.Max(SportLeague.Instance.MinSalary, Convert.ToInt32(offer.Salary * (SportLeague.Instance.Generator.Next(90, 100) / 100f)));
                                var result = SportLeague.Instance.Verification.CheckContractOfferIsTeamValid(player, team, offer, numberContract, capSpace);
                                if (result == Response.Yes && player.IsOfferEnough(offer))
                                {
                                    numberContract++;
                                    SportLeague.Instance.SignPlayer(player, offer);
                                    team.LineUp.BestLines(true, true, true);
                                    capSpace = team.CapSpace;
                                    alreadySigned = true;
                                }
                            }
                            // If the offer failed or was never made, a restricted free agent still
                            // falls back to a qualifying offer while a slot is free.
                            if (!alreadySigned && player.ContractStatus == ContractStatus.RFA && numberContract < SportLeague.Instance.MaxContract)
                            {
                                player.Qualify();
                                numberContract++;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set Contract Offer On Free Agent
        /// </summary>
        /// <param name="minOverall"></param>
        /// <param name="soft"></param>
        public override void FreeAgency(int minOverall, bool soft)
        {
            // teamCapSpace holds each team's cap minus the offers made during this pass. Offers
            // are not signings, so without this a team could make offers worth more than its cap.
            Dictionary<int, int> teamCapSpace = new Dictionary<int, int>();
            // Positions each team has already bid on in this pass. They also count toward the
            // roster limit, so a team makes at most one offer per position per call.
            Dictionary<int, List<Position>> teamOfferedPosition = new Dictionary<int, List<Position>>();
            foreach (var team in SportLeague.Instance.TeamList)
            {
                teamCapSpace.Add(team.Id, team.CapSpace);
                teamOfferedPosition.Add(team.Id, new List<Position>());
            }

            List<Athlete> freeAgentList = SportLeague.Instance.GetFreeAgents();
            // Restricted free agents are left out here; only players at or above minOverall are
            // bid on.
            foreach (Player freeAgent in freeAgentList.Where(x => !x.IsRFA() && x.Overall >= minOverall))
            {
                freeAgent.GetAskContract();
                // cap is the remaining asking cap hit; a team qualifies only with tracked space
                // strictly above it.
                int cap = freeAgent.GetRemainingAskingCapHit();
                List<LegacyTeam> tempTeamList = null;
                if (soft)
                {
                    // In soft mode a team must actually need the player; otherwise it is enough
                    // that the player is not surplus. At most 10 teams are kept, in the order of
                    // their Random value.
                    tempTeamList = SportLeague.Instance.TeamList.Where(x => teamOfferedPosition[x.Id].Count() + x.NumberContract() < SportLeague.Instance.MaxContract && teamCapSpace[x.Id] > cap && !teamOfferedPosition[x.Id].Contains(freeAgent.Position)
                                                               && x.TradeBlock.IsNeed(freeAgent)).OrderBy(x => x.Random).Take(10).ToList();
                }
                else
                {
                    tempTeamList = SportLeague.Instance.TeamList.Where(x => teamOfferedPosition[x.Id].Count() + x.NumberContract() < SportLeague.Instance.MaxContract && teamCapSpace[x.Id] > cap && !teamOfferedPosition[x.Id].Contains(freeAgent.Position)
                                                               && !x.TradeBlock.IsSurplus(freeAgent)).OrderBy(x => x.Random).Take(10).ToList();
                }
                // If not Team found go with team have more than enough capspace and clear some player
                if (tempTeamList.Count == 0)
                {
                    // This fallback drops the roster-limit test and looks for teams that could
                    // make room by buying out a weaker player at the same position.
                    List<LegacyTeam> teamList = null;
                    if (soft)
                    {
                        teamList = SportLeague.Instance.TeamList.Where(x => teamCapSpace[x.Id] > cap && !teamOfferedPosition[x.Id].Contains(freeAgent.Position) && x.TradeBlock.IsNeed(freeAgent)).OrderBy(x => x.Random).ToList();
                    }
                    else
                    {
                        teamList = SportLeague.Instance.TeamList.Where(x => teamCapSpace[x.Id] > cap && !teamOfferedPosition[x.Id].Contains(freeAgent.Position) && !x.TradeBlock.IsSurplus(freeAgent)).OrderBy(x => x.Random).ToList();
                    }
                    // Only teams with more than two valid-contract players at the player's
                    // position are asked to make room.
                    foreach (LegacyTeam team in teamList.Where(x => x.Players.Where(y => y.HasValidContract() && y.GetPosition() == freeAgent.GetPosition()).Count() > 2))
                    {
                        // A buyout candidate must be rated lower than the free agent and below 78,
                        // worth at most 300 and under 90% of the free agent's value,
                        // buyout-eligible and have two or fewer contract years left. The
                        // lowest-value candidate is bought out.
                        List<Athlete> playerList = team.Players.Where(x => x.GetPosition() == freeAgent.GetPosition() && x.Overall < freeAgent.Overall && x.IsBuyoutEligible() && x.Contract.Length <= 2 && x.Value < freeAgent.Value * 0.9f
                                                                       && x.Overall < 78 && x.Value <= 300).OrderBy(x => x.Value).ToList();
                        if (playerList.Count > 0)
                        {
                            playerList[0].Buyout();
                            tempTeamList.Add(team);
                        }
                    }
                }
                foreach (Team team in tempTeamList)
                {
                    // The user's team makes offers only when the config sets AutoSignFreeAgent.
                    if (SportLeague.Instance.GameConfig.AutoSignFreeAgent || team.Id != SportLeague.Instance.UserTeam.Id)
                    {
                        int maxLength = Math.Min(freeAgent.AskingContract.Length, freeAgent.GetMaxContractLength(team));
                        int salary = Math.Min(freeAgent.AskingContract.GetSalary(maxLength - 1), freeAgent.GetMaxContractSalary(team));
                        Contract offer = new Contract(team.Id, salary, maxLength);
                        // saMax compares tracked cap space with the offer, capped at 1.1. With
                        // 6,000,000 of space on a 5,000,000 offer the ratio is 1.2, so saMax is
                        // 1.1 and the factor is drawn from 90 up to 110. With 4,800,000 the ratio
                        // is 0.96 and the draw range is 90 to 96. At a ratio of 0.9 or below no
                        // offer is made.
                        float saMax = Math.Min(1.1f, (float)teamCapSpace[team.Id] / (float)offer.Salary);
                        if (saMax > 0.9f)
                        {
                            offer.Salary = Math.Max(SportLeague.Instance.MinSalary, Convert.ToInt32(offer.Salary * (SportLeague.Instance.Generator.Next(90, Convert.ToInt32(saMax * 100f)) / 100f)));
                            freeAgent.ContractOffer(offer, team);
                            // The offered amount is reserved against this team's tracked space,
                            // and the position is marked so the team will not bid on another
                            // player there in this pass.
                            teamCapSpace[team.Id] -= offer.Salary;
                            teamOfferedPosition[team.Id].Add(freeAgent.Position);
                        }
                    }
                }
            }
            foreach (var team in SportLeague.Instance.TeamList)
            {
                team.TradeBlock.SetTradeBlock();
            }
        }

        /// <summary>
        /// Set Contract Offer On Prospects
        /// </summary>
        public override void FreeAgencyProspects()
        {
            // Same per-pass bookkeeping as FreeAgency: tracked cap after offers and positions
            // already bid on by each team.
            Dictionary<int, int> teamCapSpace = new Dictionary<int, int>();
            Dictionary<int, List<Position>> teamOfferedPosition = new Dictionary<int, List<Position>>();
            foreach (LegacyTeam team in SportLeague.Instance.TeamList)
            {
                teamCapSpace.Add(team.Id, team.CapSpace);
                teamOfferedPosition.Add(team.Id, new List<Position>());
            }

            // Prospects worth 200 or more are handled highest value first, so the best ones use up
            // team budgets before the rest. Retiring players and restricted free agents are left
            // out.
            foreach (Athlete freeAgent in SportLeague.Instance.GetFreeAgents().Where(x => !x.IsRFA() && x.Motivation != Motivation.Retirement && x.Value >= 200).OrderByDescending(x => x.Value))
            {
                freeAgent.GetAskContract();
                int cap = freeAgent.GetRemainingAskingCapHit();

                // Teams must keep more than five open contract slots after counting pending
                // offers. At most 10 bid, in the order of their Random value.
                foreach (LegacyTeam team in SportLeague.Instance.TeamList.Where(x => teamOfferedPosition[x.Id].Count() + x.NumberContract() < SportLeague.Instance.MaxContract - 5 && teamCapSpace[x.Id] > cap && !teamOfferedPosition[x.Id].Contains((Position)freeAgent.GetPosition())).OrderBy(x => x.Random).Take(10).ToList())
                {
                    if (SportLeague.Instance.GameConfig.AutoSignFreeAgent || team.Id != SportLeague.Instance.UserTeam.Id)
                    {
                        int maxLength = Math.Min(freeAgent.AskingContract.Length, freeAgent.GetMaxContractLength(team));
                        int salary = Math.Min(freeAgent.AskingContract.GetSalary(maxLength - 1), freeAgent.GetMaxContractSalary(team));
                        // Unlike FreeAgency, the offer is made at the capped asking salary with no
                        // random discount.
                        Contract offer = new Contract(team.Id, salary, maxLength);
                        freeAgent.ContractOffer(offer, team);
                        teamCapSpace[team.Id] -= offer.Salary;
                        teamOfferedPosition[team.Id].Add((Position)freeAgent.GetPosition());
                    }
                }
            }
            foreach (var team in SportLeague.Instance.TeamList)
            {
                team.TradeBlock.SetTradeBlock();
            }
        }

        /// <summary>
        /// Set Contract offer on Free Agent Need on position
        /// </summary>
        /// <param name="need"></param>
        public override void SuperFix(LegacyNeeds need)
        {
            // Matching free agents are sorted cheapest first, so each team is offered the cheapest
            // acceptable player.
            List<Athlete> freeAgentList = SportLeague.Instance.GetFreeAgents().Where(x => need.Match(x)).OrderBy(x => x.AskingContract.Salary).ToList();

            // Only teams whose trade block lists this need and that have a free contract slot are
            // tried, in the order of their Random value.
            foreach (Team team in SportLeague.Instance.TeamList.Where(x => x.TradeBlock.HasNeed(need) && x.NumberContract() < SportLeague.Instance.MaxContract).OrderBy(x => x.Random).ToList())
            {
                if (team.Id != SportLeague.Instance.UserTeam.Id || SportLeague.Instance.GameConfig.AutoSignFreeAgent)
                {
                    // The list is narrowed for each team and the narrowed list is kept, so a
                    // player dropped for one team's salary limit is not offered to teams tried
                    // later.
                    freeAgentList = freeAgentList.Where(x => x.GetRemainingAskingCapHit() <= x.GetMaxContractSalary(team)).ToList();
                    if (freeAgentList.Count > 0)
                    {
                        Athlete player = freeAgentList.First();
                        LegacyContract askingContract = player.AskingContract;
                        // Offers the player's asking terms as they stand. The break means each
                        // call makes at most one offer for the need.
                        SignPlayer(player, new Contract(team.Id, askingContract.Salary, askingContract.Length), team);
                        freeAgentList.Remove(player);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Set Contract offer on Free Agent with a minimum overall, or settle restricted free agents with their own team
        /// </summary>
        /// <param name="overall"></param>
        public override void SuperFixFreeAgent(int overall)
        {
            // Same per-pass bookkeeping as FreeAgency: tracked cap after offers and positions
            // already bid on by each team.
            Dictionary<int, int> teamCapSpace = new Dictionary<int, int>();
            Dictionary<int, List<Position>> teamOfferedPosition = new Dictionary<int, List<Position>>();
            foreach (LegacyTeam team in SportLeague.Instance.TeamList)
            {
                teamCapSpace.Add(team.Id, team.CapSpace);
                teamOfferedPosition.Add(team.Id, new List<Position>());
            }

            List<Athlete> freeAgentList = SportLeague.Instance.GetFreeAgents();
            if (freeAgentList.Count > 0)
            {
                foreach (Athlete freeAgent in freeAgentList.Where(x => x.Overall >= overall))
                {
                    // minCap is the player's minimum ask at the own-player contract length; teams
                    // need more tracked space than this to bid.
                    int minCap = freeAgent.GetMinAsk(SportLeague.Instance.MAX_CONTRACT_YEAR_OWN_PLAYER).Salary;
                    // Teams where the player is not surplus sort first (false before true), then
                    // by Random; at most five teams are kept.
                    List<LegacyTeam> teamList = SportLeague.Instance.TeamList.Where(x => teamOfferedPosition[x.Id].Count() + x.NumberContract() < SportLeague.Instance.MaxContract && teamCapSpace[x.Id] > minCap && !teamOfferedPosition[x.Id].Contains((Position)freeAgent.GetPosition()))
                                                                             .OrderBy(x => x.TradeBlock.IsSurplus(freeAgent)).ThenBy(x => x.Random).Take(5).ToList();
                    // A restricted free agent still tied to a team is settled with that team, not
                    // opened up to other bidders.
                    if (freeAgent.TeamId != SportLeague.Instance.UFA_TEAM_ID && freeAgent.ContractStatus == ContractStatus.RFA)
                    {
                        LegacyTeam ownTeam = freeAgent.GetTeam();
                        if (ownTeam.Id != SportLeague.Instance.UserTeam.Id)
                        {
                            // If the own team cannot afford even the minimum ask, trade offers
                            // built around the player are tried in order until one goes through,
                            // and the team's tracked space is then reloaded.
                            if (minCap > teamCapSpace[ownTeam.Id])
                            {
                                List<LegacyTradeOffer> offerList = SportLeague.Instance.TradeAI.RFASell(freeAgent, ownTeam, false);
                                if (offerList.Count > 0)
                                {
                                    for (int i = 0; i < offerList.Count; i++)
                                    {
                                        if (SportLeague.Instance.Trade(offerList[i]))
                                        {
                                            teamCapSpace[ownTeam.Id] = ownTeam.CapSpace;
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Otherwise the own team signs the player directly for one year at
                                // the minimum ask, if the player accepts that amount.
                                Contract offer = new Contract(ownTeam.Id, freeAgent.GetMinAsk(SportLeague.Instance.MAX_CONTRACT_YEAR_OWN_PLAYER).Salary, 1);
                                if (freeAgent.IsOfferEnough(offer))
                                {
                                    SportLeague.Instance.SignPlayer(freeAgent, offer);
                                    teamCapSpace[ownTeam.Id] -= offer.Salary;
                                }
                            }
                        }
                    }
                    else
                    {
                        foreach (LegacyTeam team in teamList)
                        {
                            if (SportLeague.Instance.GameConfig.AutoSignFreeAgent || team.Id != SportLeague.Instance.UserTeam.Id)
                            {
                                int maxLength = Math.Min(freeAgent.AskingContract.Length, freeAgent.GetMaxContractLength(team));
                                int salary = Math.Min(freeAgent.AskingContract.GetSalary(maxLength - 1), freeAgent.GetMaxContractSalary(team));
                                Contract offer = new Contract(team.Id, salary, maxLength);
                                // A team that cannot afford the capped ask falls back to a
                                // one-year offer at the minimum ask. The second check below makes
                                // no offer if even that does not fit.
                                if (offer.Salary > teamCapSpace[team.Id])
                                {
                                    offer = new Contract(team.Id, freeAgent.GetMinAsk(SportLeague.Instance.MAX_CONTRACT_YEAR_OWN_PLAYER).Salary, 1);
                                }
                                if (offer.Salary <= teamCapSpace[team.Id])
                                {
                                    freeAgent.ContractOffer(offer, team);
                                    teamCapSpace[team.Id] -= offer.Salary;
                                    teamOfferedPosition[team.Id].Add((Position)freeAgent.GetPosition());
                                }
                            }
                        }
                    }
                }
                foreach (var team in SportLeague.Instance.TeamList)
                {
                    team.TradeBlock.SetTradeBlock();
                }
            }
        }

        /// <summary>
        /// Signed RFA again
        /// </summary>
        public override void SuperFixRfa(bool trade)
        {
            foreach (Athlete player in SportLeague.Instance.GetFreeAgents().Where(x => x.ContractStatus == ContractStatus.Qualified))
            {
                LegacyTeam team = player.GetTeam();
                if (team.Id != SportLeague.Instance.UserTeam.Id || SportLeague.Instance.GameConfig.AutoSignOwnFreeAgent)
                {
                    // HardCapSpace is the limit here; a team with none left can only trade the
                    // player, and only when trade is true.
                    int hardCap = team.HardCapSpace;
                    if (hardCap > 0)
                    {
                        int length = player.AskingContract.Length;
                        int salary = player.AskingContract.Salary;
                        int capHit = player.GetRemainingAskingCapHit();
                        // If the full ask would reach or pass the hard-cap room, the offer drops
                        // to a one-year deal at the minimum ask, and its cap hit is recomputed for
                        // the test below.
                        if (capHit >= hardCap)
                        {
                            salary = player.GetMinAsk(SportLeague.Instance.MAX_CONTRACT_YEAR_OWN_PLAYER).Salary;
                            capHit = player.GetRemainingCapHit(salary);
                            length = 1;
                        }
                        LegacyContract offer = new Contract(team.Id, salary, length);
                        // The player is signed directly only if the cap hit fits and the player
                        // accepts. If not, the first trade offer from RFASell is made when trade
                        // is true.
                        if (capHit <= hardCap && player.IsOfferEnough(offer))
                        {
                            SportLeague.Instance.SignPlayer(player, offer);
                        }
                        else if (trade)
                        {
                            List<LegacyTradeOffer> offerList = SportLeague.Instance.TradeAI.RFASell(player, team, true);
                            if (offerList.Count > 0)
                            {
                                // Offers are marked as AI-made before the trade is run; only the
                                // first offer is tried, whether or not it goes through.
                                offerList[0].GeneratedByAI = true;
                                SportLeague.Instance.Trade(offerList[0]);
                            }
                        }
                    }
                    else if (trade)
                    {
                        List<LegacyTradeOffer> offerList = SportLeague.Instance.TradeAI.RFASell(player, team, true);
                        if (offerList.Count > 0)
                        {
                            offerList[0].GeneratedByAI = true;
                            SportLeague.Instance.Trade(offerList[0]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Signed RFA again when other teams submit an offer.
        /// </summary>
        public override void SuperFixRfaOffer()
        {
            // Only restricted free agents with no offers yet are considered, so players already
            // being bid on are left alone.
            foreach (Athlete p in SportLeague.Instance.GetFreeAgents().Where(x => x.IsRFA() && x.Offers.Count == 0))
            {
                int askingContract = p.AskingContract.Salary;
                // The user's team is left out. A team must have cap space for the full ask and
                // need the player. Teams are tried from the highest Random value down.
                foreach (Team team in SportLeague.Instance.TeamList.Where(x => x.Id != SportLeague.Instance.USERTEAM && x.CapSpace >= askingContract && x.TradeBlock.IsNeed(p)).OrderByDescending(x => x.Random).ToList())
                {
                    // A null result means the team cannot make this offer, so it is skipped. An
                    // empty list means no picks are owed, so the compensation value is 0.
                    List<LegacyPick> compensationList = SportLeague.Instance.RFACompensation(askingContract, p.AskingContract.Salary, team);
                    if (compensationList != null)
                    {
                        int valueCompensation = 0;
                        if (compensationList.Count > 0)
                        {
                            valueCompensation = compensationList.Sum(x => x.Value);
                        }
                        // An offer is made only if the picks owed are worth at most 90% of the
                        // player. For a player worth 400 the limit is 360: picks worth 200 and 150
                        // (350 in total) pass, but 200 and 200 do not.
                        if (valueCompensation <= p.Value * 0.9f)
                        {
                            SignPlayer(p, p.AskingContract, team);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns any LegacyContract into this module's Contract for team t and places it as an
        /// offer for the player to weigh; it does not sign the player.
        /// </summary>
        private void SignPlayer(Athlete p, LegacyContract c, LegacyTeam t)
        {
            p.ContractOffer(new Contract(t.Id, Convert.ToInt32(c.Salary), Convert.ToInt32(c.Length)), t);
        }
    }
}
