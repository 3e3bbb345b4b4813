using System;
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
        private static void Click(Element page, string text)
        {
            ((IButtonController)AppFixture.Descendants(page).OfType<Button>().First(x => x.Text == text && x.IsVisible)).SendClicked();
        }

        /// <summary>
        /// Runs the press command (what the Android press effect runs on touch) of the first view
        /// whose label shows the text.
        /// </summary>
        private static void Press(Page page, string text)
        {
            Xamarin.Forms.View view = AppFixture.Descendants(page).OfType<Xamarin.Forms.View>().First(x => PressedEffect.GetCommand(x) != null
                && AppFixture.Descendants(x).OfType<Label>().Any(y => y.Text == text));
            PressedEffect.GetCommand(view).Execute(PressedEffect.GetCommandParameter(view));
        }

        [Fact]
        public void A_classic_career_started_through_the_pages_reaches_the_office_with_a_full_schedule()
        {
            AppFixture.NewDataFolder();
            App app = AppFixture.Start();
            AppFixture.Tap(HostApp.CurrentPage(app), "New Career");
            Press(HostApp.CurrentPage(app), "CLASSIC MODE");
            Assert.IsType<TeamSelection>(HostApp.CurrentPage(app));
            LegacyTeam chosen = SportLeague.Instance.TeamList.Where(x => x.Id != 55).OrderBy(x => x.CityName).Skip(7).First();

            AppFixture.Tap(HostApp.CurrentPage(app), chosen.CityName.ToUpper());
            Click(Assert.IsType<Alert>(PopupNavigation.Instance.PopupStack.Last()), "START CAREER");
            Click(Assert.IsType<Settings>(HostApp.CurrentPage(app)), "START CAREER");
            Assert.IsType<Office>(HostApp.CurrentPage(app));
            Assert.IsType<MasterPage>(app.MainPage);
            // September 1: trading is open, the draft is not.
            bool shown(string item) => AppFixture.Descendants(app.MainPage).OfType<DrawerItem>().Single(x => x.Text == item).IsVisible;
            Assert.True(shown("Trade"));
            Assert.False(shown("Trade History"));
            Assert.False(shown("Draft"));
            LegacySportLeague league = SportLeague.Instance;
            Assert.Same(chosen, league.UserTeam);
            Assert.Equal(30, league.TeamList.Count);
            Assert.Equal(0, league.Today.Id);
            Assert.Same(league.DayManager.DayList[0], league.Today);
            Assert.Equal(new DateTime(league.Year, 9, 1), league.Today.Date);
            DateTime start = new DateTime(league.Year, 10, 16);
            Assert.All(league.GameList, x => Assert.InRange(x.Date, start, start.AddDays(176)));
            Assert.All(league.GameList.GroupBy(x => x.Date), day => Assert.Equal(day.Count() * 2, day.SelectMany(x => new[] { x.Home, x.Away }).Distinct().Count()));
            Assert.All(league.TeamList, team =>
            {
                Assert.Equal(league.GamePerSeason, league.GameList.Count(x => x.Home == team || x.Away == team));
                Assert.InRange(league.GameList.Count(x => x.Home == team), league.GamePerSeason / 2 - 1, league.GamePerSeason / 2 + 1);
                Assert.NotNull(((Team)team).HeadCoach);
                Assert.True(team.LineUp.IsValid());
            });
        }
    }
}
