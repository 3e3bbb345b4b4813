using System;
using System.Collections.Generic;
using System.Linq;
using BasketballLegacyManager.Model;
using LegacyCore.Model;
using LegacyCore.Utils;
using Xunit;

namespace BLM21Tests
{
    /// <summary>
    /// The match engine, on games made by the league's factory as the schedule makes them.
    /// </summary>
    public class GameEngineTests
    {
        [Fact]
        public void A_played_game_adds_up_in_its_box_score_and_the_records()
        {
            lock (LeagueFixture.Lock)
            {
                League league = LeagueFixture.NewLeague();
                league.Generator = new Random(21);
                Team home = LeagueFixture.NewTeam(league, 1);
                Team away = LeagueFixture.NewTeam(league, 2);
                Game game = (Game)league.Factory.Game(home, away, false, league.Today.Date, StatType.Regular);

                game.Play();
                Assert.False(game.Simmed);
                game.CompileStats();

                Assert.True(game.Simmed);
                Assert.NotEqual(game.ScoreHome, game.ScoreAway);
                Assert.Equal(game.ScoreHome > game.ScoreAway ? home : away, game.Winner);
                foreach ((Team team, int score, List<Throw> throws, List<(Athlete, int, int)> shifts) in new[] { (home, game.ScoreHome, game.ThrowHome, game.ShiftHome), (away, game.ScoreAway, game.ThrowAway, game.ShiftAway) })
                {
                    List<PlayerStats> lines = team.Players.Select(x => x.GetThisYearStats(StatType.Regular, LeagueId.Major) as PlayerStats).Where(x => x != null).ToList();
                    Assert.Equal(score, throws.Sum(x => x.Points));
                    Assert.Equal(score, lines.Sum(x => 2 * x.FieldGoals + 3 * x.ThreeFieldGoals + x.FreeThrows));
                    Assert.Equal(score, lines.Sum(x => x.Points));
                    if (!game.OT)
                    {
                        Assert.Equal(5 * 48 * 60, shifts.Sum(x => x.Item3 - x.Item2));
                        Assert.Equal(5 * 48, lines.Sum(x => x.Minutes));
                    }
                    TeamStats record = (TeamStats)team.Stats;
                    Assert.Equal(team == game.Winner ? (1, 0) : (0, 1), (record.Win, record.Loss));
                    Assert.Equal(score, record.PointsFor);
                }
                Assert.Equal(game.ScoreHome + game.ScoreAway, game.Events.Sum(x => x.Action == 0 ? 2 : x.Action == 1 ? 3 : 1));
                Assert.Equal(3, game.ThreeStars.Count);
            }
        }

        [Fact]
        public void A_forfeit_is_lost_without_anyone_playing()
        {
            lock (LeagueFixture.Lock)
            {
                League league = LeagueFixture.NewLeague();
                Team home = LeagueFixture.NewTeam(league, 1);
                Team away = LeagueFixture.NewTeam(league, 2);
                LegacyGame game = league.Factory.Game(home, away, false, league.Today.Date, StatType.Regular);

                game.Forfeit(home);

                Assert.True(game.Simmed);
                Assert.Equal(away, game.Winner);
                Assert.True(game.ScoreAway > game.ScoreHome);
                Assert.Equal((0, 1), (((TeamStats)home.Stats).Win, ((TeamStats)home.Stats).Loss));
                Assert.Equal((1, 0), (((TeamStats)away.Stats).Win, ((TeamStats)away.Stats).Loss));
                Assert.All(home.Players.Concat(away.Players), x => Assert.Equal(0, x.GetThisYearStats(StatType.Regular, LeagueId.Major)?.GamePlayed ?? 0));
            }
        }
    }
}
