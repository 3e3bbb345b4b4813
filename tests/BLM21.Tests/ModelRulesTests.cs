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
    /// The rules of the basketball model, on leagues built with new League(loader).
    /// </summary>
    public class ModelRulesTests
    {
        private static Response Trade(League league, Team one, Team two, List<Athlete> out1, List<Athlete> out2)
        {
            return league.Verification.CheckTrade(out1, out2, new List<LegacyPick>(), new List<LegacyPick>(), one, two).Item1;
        }

        [Fact]
        public void Trade_checks_position_limits_roster_size_cap_and_owner()
        {
            lock (LeagueFixture.Lock)
            {
                League league = LeagueFixture.NewLeague();
                Team one = LeagueFixture.NewTeam(league, 1);
                Team two = LeagueFixture.NewTeam(league, 2);
                Athlete oneCenter = one.Players.First(x => x.GetPosition() == (int)Position.C);
                Athlete onePoint = one.Players.First(x => x.GetPosition() == (int)Position.PG);
                Athlete twoCenter = two.Players.First(x => x.GetPosition() == (int)Position.C);
                Athlete twoPoint = two.Players.First(x => x.GetPosition() == (int)Position.PG);

                // A center for a center keeps both rosters legal.
                Assert.Equal(Response.POSSIBLE, Trade(league, one, two, new List<Athlete> { oneCenter }, new List<Athlete> { twoCenter }));
                // Giving a center for a guard leaves team one with a single center.
                Assert.Equal(Response.LACK_CENTER, Trade(league, one, two, new List<Athlete> { oneCenter }, new List<Athlete> { twoPoint }));
                // Team one cannot give away players it does not own.
                Assert.Equal(Response.WRONG_OWNER, Trade(league, one, two, new List<Athlete> { twoCenter }, new List<Athlete> { onePoint }));
                // Five guards for nothing but a pick-free empty side: team one drops under ten contracts.
                List<Athlete> many = one.Players.Where(x => x.GetPosition() != (int)Position.C && x.GetPosition() != (int)Position.PF).Take(5).ToList();
                Assert.Equal(Response.MIN_ROSTER, Trade(league, one, two, many, new List<Athlete> { twoPoint }));

                // A star whose salary would push team one over the hard cap is refused.
                Team rich = LeagueFixture.NewTeam(league, 3, 16000000);
                Athlete richCenter = rich.Players.First(x => x.GetPosition() == (int)Position.C);
                richCenter.Contract = new Contract(3, league.HardSalaryCap, 2);
                Assert.Equal(Response.IMPOSSIBLE_TRADE_SALARY, Trade(league, one, rich, new List<Athlete> { oneCenter }, new List<Athlete> { richCenter }));
            }
        }

        [Fact]
        public void A_number_is_retired_once_and_only_up_to_the_league_limit()
        {
            lock (LeagueFixture.Lock)
            {
                League league = LeagueFixture.NewLeague();
                Team team = LeagueFixture.NewTeam(league, 1);
                Athlete player = team.Players[0];
                Assert.True(team.RetireNumber(player, 7));
                Assert.False(team.RetireNumber(team.Players[1], 7));
                for (int number = 10; team.RetiredNumbers.Count < league.MAX_RETIRED_NUMBERS; number++)
                {
                    Assert.True(team.RetireNumber(player, number));
                }
                Assert.False(team.RetireNumber(player, 99));
                team.UnRetireNumber(7);
                Assert.True(team.RetireNumber(player, 99));
            }
        }

        [Fact]
        public void Roster_move_checks_roster_size_and_positions()
        {
            lock (LeagueFixture.Lock)
            {
                League league = LeagueFixture.NewLeague();
                Team team = LeagueFixture.NewTeam(league, 1);
                List<Athlete> none = new List<Athlete>();

                Assert.Equal(Response.POSSIBLE, league.Verification.CheckRosterMove(new List<Athlete> { LeagueFixture.NewPlayer(1, Position.SF, 1000000) }, none, team));
                // Two centers are the minimum: sending one down leaves the lineup incomplete.
                Athlete center = team.Players.First(x => x.GetPosition() == (int)Position.C);
                Assert.Equal(Response.LINE_UP_INCOMPLETE, league.Verification.CheckRosterMove(new List<Athlete>(), new List<Athlete> { center }, team));
                // Fifteen is the most a roster holds: three more on thirteen overflow.
                List<Athlete> three = Enumerable.Range(0, 3).Select(x => (Athlete)LeagueFixture.NewPlayer(1, Position.SF, 1000000)).ToList();
                Assert.Equal(Response.TEAM_OVERFLOW, league.Verification.CheckRosterMove(three, new List<Athlete>(), team));
            }
        }

        [Fact]
        public void Trade_salary_matching_follows_its_three_tiers()
        {
            BasketballVerification verification = new BasketballVerification();
            // Under the cap, any salary fits.
            Assert.True(verification.IsTradeSalaryCompliant(0, 50000000, 0));
            // Over the cap: 4,000,000 out allows 7,100,000 in; 10,000,000 allows 15,000,000; 20,000,000 allows 25,100,000.
            Assert.True(verification.IsTradeSalaryCompliant(-5000000, 7100000, 4000000));
            Assert.False(verification.IsTradeSalaryCompliant(-5000000, 7200000, 4000000));
            Assert.True(verification.IsTradeSalaryCompliant(-5000000, 15000000, 10000000));
            Assert.False(verification.IsTradeSalaryCompliant(-5000000, 15100000, 10000000));
            Assert.False(verification.IsTradeSalaryCompliant(-5000000, 25200000, 20000000));
        }

        [Fact]
        public void Standing_orders_by_win_percentage_then_differential_and_lottery_puts_the_worst_first()
        {
            lock (LeagueFixture.Lock)
            {
                League league = LeagueFixture.NewLeague();
                Team a = LeagueFixture.NewTeam(league, 1);
                Team b = LeagueFixture.NewTeam(league, 2);
                Team c = LeagueFixture.NewTeam(league, 3);
                SetRecord(a, 30, 20, 5300, 5200);
                SetRecord(b, 40, 10, 5100, 5000);
                SetRecord(c, 30, 20, 5500, 5000);

                Assert.Equal(new[] { 2, 3, 1 }, league.GetStanding(league.TeamList).Select(x => x.Id).ToArray());
                b.Playoffs = true;
                Assert.Equal(new[] { 1, 3 }, league.GetStanding(league.TeamList, StandingType.Lottery).Select(x => x.Id).ToArray());
            }
        }

        private static void SetRecord(Team team, int win, int loss, int pointsFor, int pointsAgainst)
        {
            TeamStats stats = (TeamStats)team.Stats;
            stats.Win = win;
            stats.Loss = loss;
            stats.GamePlayed = win + loss;
            stats.PointsFor = pointsFor;
            stats.PointsAgainst = pointsAgainst;
        }

        [Fact]
        public void Contract_value_follows_overall_salary_and_config()
        {
            lock (LeagueFixture.Lock)
            {
                League league = LeagueFixture.NewLeague();
                int cap = league.SoftSalaryCap;
                Player star = LeagueFixture.NewPlayer(1, Position.PG, 0, 90);
                Player veteran = LeagueFixture.NewPlayer(1, Position.PG, 0, 78, 30);

                Assert.Equal(1, new Contract(1, (int)(0.25 * cap), 3).GetContractValue(star));
                Assert.Equal(3, new Contract(1, (int)(0.10 * cap), 3).GetContractValue(star));
                Assert.Equal(4, new Contract(1, (int)(0.05 * cap), 3).GetContractValue(star));
                Assert.Equal(-1, new Contract(1, (int)(0.14 * cap), 3).GetContractValue(veteran));
                Assert.Equal(2, new Contract(1, (int)(0.01 * cap), 3).GetContractValue(veteran));
                // Without the salary cap every contract is neutral.
                league.GameConfig.SalaryCap = false;
                Assert.Equal(2, new Contract(1, (int)(0.25 * cap), 3).GetContractValue(star));

                // A buyout costs the salary for the remaining length.
                Contract contract = new Contract(1, 8000000, 3);
                Assert.Equal(8000000, contract.GetBuyoutSalary(30));
                Assert.Equal(3, contract.GetBuyoutLength());
            }
        }
    
        [Fact]
        public void Player_and_team_read_back_what_they_write()
        {
            lock (LeagueFixture.Lock)
            {
                League league = LeagueFixture.NewLeague();
                Team team = LeagueFixture.NewTeam(league, 4);
                Player player = (Player)team.Players[0];

                // Loading sets the contract status from the contract, so a second pass is stable.
                Player copy = new Player(player.GetLoadString());
                Assert.Equal(copy.GetLoadString(), new Player(copy.GetLoadString()).GetLoadString());
                Assert.Equal((player.FullName, player.TeamId, player.Overall, player.Contract.Salary, player.Contract.Length), (copy.FullName, copy.TeamId, copy.Overall, copy.Contract.Salary, copy.Contract.Length));
                Assert.Equal(player.GetPosition(), copy.GetPosition());

                Team teamCopy = new Team(team.GetLoadString());
                Assert.Equal((team.Id, team.City, team.Name, team.LeagueId), (teamCopy.Id, teamCopy.City, teamCopy.Name, teamCopy.LeagueId));
            }
        }
    }
}
