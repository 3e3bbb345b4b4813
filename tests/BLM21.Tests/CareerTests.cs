/*
 * Drives a classic career through the app's pages and then checks the shared league in
 * SportLeague.Instance: the schedule and teams after the start, one day of simulation and a whole
 * regular season. StartCareer goes main menu, mode selection, team selection, a confirming Alert
 * popup and the Settings page, each step followed by a UI loop run so the next page is shown
 * before it is used. The tests read SportLeague.Instance only after StartCareer has built it, and
 * the "App" collection keeps them from running alongside other app tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BasketballLegacyManager.Model;
using BLM21;
using BLM21.Control;
using BLM21.Host;
using BLM21.Notifications;
using BLM21.Renderer;
using BLM21.View;
using LegacyCore.Model;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace BLM21Tests
{
    [Collection("App")]
    public class CareerTests
    {
        /// <summary>
        /// Runs the press command (what the Android press effect runs on touch) of the first view
        /// whose label shows the text.
        /// </summary>
        private static void Press(Page page, string text)
        {
            // First throws when no view has both a press command and a label with that text.
            Xamarin.Forms.View view = AppFixture.Descendants(page).OfType<Xamarin.Forms.View>().First(x => PressedEffect.GetCommand(x) != null
                && AppFixture.Descendants(x).OfType<Label>().Any(y => y.Text == text));
            PressedEffect.GetCommand(view).Execute(PressedEffect.GetCommandParameter(view));
            // Lets the navigation the command posted run, so the next page is current.
            HostApp.RunUiLoop();
        }

        /// <summary>
        /// Starts a classic career through the pages with the eighth team by city.
        /// </summary>
        internal static App StartCareer()
        {
            AppFixture.NewDataFolder();
            App app = AppFixture.Start();
            AppFixture.Tap(HostApp.CurrentPage(app), "New Career");
            Press(HostApp.CurrentPage(app), "CLASSIC MODE");
            Assert.IsType<TeamSelection>(HostApp.CurrentPage(app));
            // Sorting by city makes the pick independent of the list's order; Skip(7) gives the
            // eighth.
            LegacyTeam chosen = SportLeague.Instance.TeamList.Where(x => x.Id != 55).OrderBy(x => x.CityName).Skip(7).First();

            // Team tiles show the city in upper case.
            AppFixture.Tap(HostApp.CurrentPage(app), chosen.CityName.ToUpper());
            // Choosing a team pushes an Alert whose START CAREER confirms it, then the Settings
            // page has its own START CAREER button.
            AppFixture.Click(Assert.IsType<Alert>(PopupNavigation.Instance.PopupStack.Last()), "START CAREER");
            AppFixture.Click(Assert.IsType<Settings>(HostApp.CurrentPage(app)), "START CAREER");
            Assert.Equal(chosen.Id, SportLeague.Instance.UserTeam.Id);
            return app;
        }

        [Fact]
        public void A_classic_career_started_through_the_pages_reaches_the_office_with_a_full_schedule()
        {
            App app = StartCareer();
            LegacyTeam chosen = SportLeague.Instance.UserTeam;
            Assert.IsType<Office>(HostApp.CurrentPage(app));
            Assert.IsType<MasterPage>(app.MainPage);
            // September 1: trading is open, the draft is not.
            bool shown(string item) => AppFixture.Descendants(app.MainPage).OfType<DrawerItem>().Single(x => x.Text == item).IsVisible;
            Assert.True(shown("Trade"));
            Assert.False(shown("Trade History"));
            Assert.False(shown("Draft"));
            LegacySportLeague league = SportLeague.Instance;
            Assert.Equal(30, league.TeamList.Count);
            Assert.Equal(0, league.Today.Id);
            Assert.Same(league.DayManager.DayList[0], league.Today);
            // Day 0 is September 1 of the league's year.
            Assert.Equal(new DateTime(league.Year, 9, 1), league.Today.Date);
            DateTime start = new DateTime(league.Year, 10, 16);
            // InRange is inclusive; 176 days after October 16 is April 10 of the next year when
            // February has 28 days.
            Assert.All(league.GameList, x => Assert.InRange(x.Date, start, start.AddDays(176)));
            // Counting distinct teams per date proves no team plays twice in a day: 5 games on a
            // date must involve 10 teams.
            Assert.All(league.GameList.GroupBy(x => x.Date), day => Assert.Equal(day.Count() * 2, day.SelectMany(x => new[] { x.Home, x.Away }).Distinct().Count()));
            Assert.All(league.TeamList, team =>
            {
                Assert.Equal(league.GamePerSeason, league.GameList.Count(x => x.Home == team || x.Away == team));
                // Home games stay within one of half the season, e.g. 82 games gives 40 to 42 home
                // games.
                Assert.InRange(league.GameList.Count(x => x.Home == team), league.GamePerSeason / 2 - 1, league.GamePerSeason / 2 + 1);
                Assert.All(((Team)team).Coaches, x => Assert.NotNull(x));
                Assert.True(team.LineUp.IsValid());
            });
        }
    
        [Fact]
        public void Simulating_days_plays_their_games_and_moves_today_standings_and_stats()
        {
            StartCareer();
            LegacySportLeague league = SportLeague.Instance;
            LegacyDay opening = league.DayManager.DayList.First(x => x.Date == new DateTime(league.Year, 10, 16));
            // Sims one day at a time up to opening day, so the opening games are not played yet.
            while (league.Today.Id < opening.Id)
            {
                league.Sim(league.Today.Id + 1);
            }
            List<LegacyGame> games = league.GameList.Where(x => x.Date == opening.Date).ToList();
            Assert.All(games, x => Assert.False(x.Simmed));

            // Simming to the next day plays today's games and moves today forward by one, as the
            // next asserts check.
            league.Sim(league.Today.Id + 1);

            Assert.Equal(opening.Id + 1, league.Today.Id);
            Assert.All(games, x => Assert.True(x.Simmed && x.ScoreHome != x.ScoreAway));
            // Each game gives exactly one win, and no game was played before, so the wins summed
            // over all teams equal the opening day's game count.
            Assert.Equal(games.Count, league.TeamList.Sum(x => ((TeamStats)x.Stats).Win));
            LegacyGame game = games[0];
            Assert.Equal(1, game.Winner.Stats.GamePlayed);
            // GetStanding of the two teams puts the winner first.
            Assert.Equal(game.Winner, league.GetStanding(new List<LegacyTeam> { game.Home, game.Away })[0]);
            Assert.All(game.AthleteHomeList, x => Assert.Equal(1, x.ThisYearStats(game.LeagueId).GamePlayed));
        }

        [Fact]
        public void The_regular_season_simulates_to_its_last_day()
        {
            StartCareer();
            LegacySportLeague league = SportLeague.Instance;
            // The last regular season day, April 11 of the next year; simming to it must have
            // played every game, so each team has played GamePerSeason games.
            LegacyDay end = league.DayManager.DayList.First(x => x.Date == new DateTime(league.Year + 1, 4, 11));

            league.Sim(end.Id);

            Assert.All(league.GameList, x => Assert.True(x.Simmed));
            Assert.All(league.TeamList, x => Assert.Equal(league.GamePerSeason, x.Stats.GamePlayed));
        }
    }
}
