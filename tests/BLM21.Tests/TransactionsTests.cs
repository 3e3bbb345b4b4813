/*
 * Tests trading, signing and the trade AI against a fresh league. Each test takes
 * LeagueFixture.Lock for its whole body, builds its own league and teams through LeagueFixture,
 * then calls League methods and checks the players, picks, contracts and records they leave
 * behind. No state is kept between tests apart from what LeagueFixture holds behind that lock.
 */
using System.Collections.Generic;
using System.Linq;
using BasketballLegacyManager.Model;
using BasketballLegacyManager.Utils;
using LegacyCore.Model;
using LegacyCore.Utils;
using Xunit;

namespace BLM21Tests
{
    /// <summary>
    /// Trades, signings and the trade AI on leagues built with new League(loader).
    /// </summary>
    public class TransactionsTests
    {
        /// <summary>
        /// Makes a pick for the draft after league.Year and adds it to league.PickList, so it
        /// exists in the league before a trade moves it. The pick is returned so a test can read
        /// its Owner and Id afterwards.
        /// </summary>
        private static Pick NewPick(League league, int owner, int round)
        {
            Pick pick = new Pick(league.Year + 1, owner, owner, round);
            league.PickList.Add(pick);
            return pick;
        }

        [Fact]
        public void A_legal_trade_moves_players_and_picks_and_is_recorded()
        {
            lock (LeagueFixture.Lock)
            {
                League league = LeagueFixture.NewLeague();
                Team one = LeagueFixture.NewTeam(league, 1);
                Team two = LeagueFixture.NewTeam(league, 2);
                Athlete oneCenter = one.Players.First(x => x.GetPosition() == (int)Position.C);
                Athlete twoCenter = two.Players.First(x => x.GetPosition() == (int)Position.C);
                Pick pick = NewPick(league, 1, 1);

                // The lists are, in order, players team one gives, players team two gives, picks
                // team one gives and picks team two gives. The asserts below check each side
                // against that order.
                Assert.True(league.Trade(one, two, new List<Athlete> { oneCenter }, new List<Athlete> { twoCenter }, new List<LegacyPick> { pick }, new List<LegacyPick>()));

                Assert.Equal(2, oneCenter.TeamId);
                Assert.Contains(oneCenter, two.Players);
                Assert.DoesNotContain(oneCenter, one.Players);
                Assert.Equal(1, twoCenter.TeamId);
                Assert.Contains(twoCenter, one.Players);
                // Only team one gave the pick, so after the trade it must belong to team two.
                Assert.Equal(2, pick.Owner);
                // The newest history entry holds each side's ids in the same order as the lists
                // passed to Trade.
                LegacyTradeHistory history = league.TradeHistory.Last();
                Assert.Equal(new[] { oneCenter.Id }, history.PlayerOneId);
                Assert.Equal(new[] { twoCenter.Id }, history.PlayerTwoId);
                Assert.Equal(new[] { pick.Id }, history.PickOneId);

                // A trade CheckTrade refuses (team one left with one center) changes nothing.
                Athlete center = one.Players.First(x => x.GetPosition() == (int)Position.C);
                // Trade returns false here, and the center still having TeamId 1 shows that a
                // refused trade moves nothing.
                Assert.False(league.Trade(one, two, new List<Athlete> { center }, new List<Athlete> { two.Players.First(x => x.GetPosition() == (int)Position.PG) }, new List<LegacyPick>(), new List<LegacyPick>()));
                Assert.Equal(1, center.TeamId);
            }
        }

        [Fact]
        public void SignPlayer_puts_a_free_agent_on_the_team_with_the_contract()
        {
            lock (LeagueFixture.Lock)
            {
                League league = LeagueFixture.NewLeague();
                Team team = LeagueFixture.NewTeam(league, 1);
                Player agent = LeagueFixture.NewPlayer(league.UFA_TEAM_ID, Position.SF, 0);
                // The contract is cleared and the player is added to PlayerList before
                // GetFreeAgents is checked.
                agent.Contract = null;
                league.PlayerList.Add(agent);
                Assert.Contains(agent, league.GetFreeAgents());

                Contract contract = new Contract(team.Id, 3000000, 2);
                // Afterwards the player must have this exact contract object, the team's id, a
                // place in team.Players and Signed status, and must be gone from the free agents.
                league.SignPlayer(agent, contract);

                Assert.Same(contract, agent.Contract);
                Assert.Equal(team.Id, agent.TeamId);
                Assert.Contains(agent, team.Players);
                Assert.Equal(ContractStatus.Signed, agent.ContractStatus);
                Assert.DoesNotContain(agent, league.GetFreeAgents());
            }
        }

        [Fact]
        public void A_free_agent_signs_the_best_offer_its_team_can_make_and_a_team_over_the_cap_is_refused()
        {
            lock (LeagueFixture.Lock)
            {
                League league = LeagueFixture.NewLeague();
                Team low = LeagueFixture.NewTeam(league, 1);
                Team high = LeagueFixture.NewTeam(league, 2);
                // Thirteen contracts of 20,000,000 are over the hard cap.
                Team over = LeagueFixture.NewTeam(league, 3, 20000000);
                Player agent = LeagueFixture.NewPlayer(league.UFA_TEAM_ID, Position.SF, 0);
                agent.Contract = null;
                league.PlayerList.Add(agent);
                // Offers are scaled from the asking salary with integer math. If ask is 1,000,001,
                // best is 1,500,001 and refused is 2,000,002.
                int ask = agent.GetAskContract().Salary;
                Contract best = new Contract(high.Id, ask * 3 / 2, 2);
                Contract refused = new Contract(over.Id, ask * 2, 2);

                // The over-cap team's offer fails validation even though it pays the most, so the
                // highest salary alone does not decide the signing.
                Assert.NotEqual(Response.POSSIBLE, league.Verification.CheckContractOfferIsTeamValid(agent, over, refused));
                Assert.Equal(Response.POSSIBLE, league.Verification.CheckContractOfferIsTeamValid(agent, high, best));
                agent.ContractOffer(new Contract(low.Id, ask, 1), low);
                agent.ContractOffer(best, high);
                agent.ContractOffer(refused, over);
                // The agent must take the best valid offer, join that team and have no offers
                // left.
                league.AnswerContractOffers();

                Assert.Same(best, agent.Contract);
                Assert.Contains(agent, high.Players);
                Assert.Empty(agent.Offers);
            }
        }

        [Fact]
        public void The_AI_offers_for_a_player_are_trades_CheckTrade_accepts()
        {
            lock (LeagueFixture.Lock)
            {
                League league = LeagueFixture.NewLeague();
                Team one = LeagueFixture.NewTeam(league, 1);
                Team two = LeagueFixture.NewTeam(league, 2);
                // These two picks give team one something the AI can put into its offers.
                NewPick(league, 1, 1);
                NewPick(league, 1, 2);
                // The first player of a contender is its untradeable best; the last point guard is not.
                Athlete wanted = two.Players.Last(x => x.GetPosition() == (int)Position.PG);

                // Team one is the buyer. Every offer must put exactly the wanted player on team
                // two's side.
                List<LegacyTradeOffer> offers = league.TradeAI.Buy(wanted, one, TradeType.Full);

                Assert.NotEmpty(offers);
                foreach (LegacyTradeOffer offer in offers)
                {
                    Assert.Equal(new[] { wanted }, offer.PlayerTwo);
                    Assert.Equal(Response.POSSIBLE, league.Verification.CheckTrade(offer).Item1);
                    // The owner gains by it, by its own worth.
                    Assert.True(league.TradeAI.GetGain(offer, two, league.GameConfig.TradeDifficulty) >= 0);
                }
                // Carrying out the first offer through the Trade overload that takes an offer
                // moves the player to team one.
                Assert.True(league.Trade(offers[0]));
                Assert.Equal(one.Id, wanted.TeamId);
            }
        }
    }
}
