/*
 * Starts the app through the host on a new, empty data folder and checks start-up: the main menu
 * on the Default roster with a full league and the free version, settings and user id kept across
 * a second start on the same folder, a broken roster replaced by Default, and each main menu tile
 * opening its page. Every test calls AppFixture.NewDataFolder before AppFixture.Start, so
 * BLM21_DATA points at a fresh temporary folder and no roster or setting carries over from another
 * test.
 */
using System;
using System.IO;
using System.Linq;
using BLM21.Control;
using BLM21;
using BLM21.Host;
using BLM21.Notifications;
using BLM21.View;
using LegacyCore.Model;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace BLM21Tests
{
    [Collection("App")]
    public class AppStartTests
    {
        /// <summary>
        /// The Default roster's folder under the data folder, e.g. data "/tmp/blm21-app-x" gives
        /// "/tmp/blm21-app-x/home/Documents/Rosters/Default".
        /// </summary>
        private static string DefaultRoster(string data)
        {
            return Path.Combine(data, "home", "Documents", "Rosters", "Default");
        }

        [Fact]
        public void Start_shows_the_main_menu_on_the_default_roster()
        {
            AppFixture.NewDataFolder();
            App app = AppFixture.Start();

            Assert.IsType<MainMenu>(HostApp.CurrentPage(app));
            Assert.Equal("Default", Assert.Single(Controller.Rosters, x => x.Active).Name);
            // The team with Id 55 is left out of these counts; the whole list holds 31 teams with
            // it, as the roster test checks.
            Assert.Equal(30, SportLeague.Instance.TeamList.Count(x => x.Id != 55));
            Assert.All(SportLeague.Instance.TeamList.Where(x => x.Id != 55), x => Assert.InRange(x.Players.Count, 13, 15));
            Assert.Equal(30, SportLeague.Instance.Challenges.Count);
            // Nothing is owned: the free version.
            Assert.False(app.Pro);
            Assert.True(app.Ads);
        }

        [Fact]
        public void A_second_start_keeps_the_user_id_and_settings_of_the_first()
        {
            string data = AppFixture.NewDataFolder();
            App first = AppFixture.Start();
            first.GeneralGameConfig.Sounds = false;
            // Written into the same data folder, which the second Start reads, because
            // NewDataFolder is not called again in between.
            LegacySaveUtil.SaveConfig(first.GeneralGameConfig, data);

            App second = AppFixture.Start();

            Assert.Equal(first.UserId, second.UserId);
            Assert.False(second.GeneralGameConfig.Sounds);
        }

        [Fact]
        public void An_invalid_roster_is_removed_and_default_comes_back()
        {
            string data = AppFixture.NewDataFolder();
            AppFixture.Start();
            // Default loses its teams file and an empty Broken roster folder appears; the next
            // start must delete Broken and write Default again.
            File.Delete(Path.Combine(DefaultRoster(data), LegacyRoster.TEAMS));
            string broken = Path.Combine(data, "home", "Documents", "Rosters", "Broken");
            Directory.CreateDirectory(broken);

            App app = AppFixture.Start();

            Assert.False(Directory.Exists(broken));
            Assert.True(File.Exists(Path.Combine(DefaultRoster(data), LegacyRoster.TEAMS)));
            Assert.IsType<MainMenu>(HostApp.CurrentPage(app));
            Assert.Equal(31, SportLeague.Instance.TeamList.Count);
        }

        [Theory]
        [InlineData("New Career", typeof(ModeSelection))]
        [InlineData("Load Career", typeof(LoadCareer))]
        [InlineData("Challenges", typeof(ChallengeMenu))]
        [InlineData("Roster", typeof(RosterMenu))]
        [InlineData("Settings", typeof(Settings))]
        [InlineData("Pro", typeof(ProNotification))]
        [InlineData("Feedback", typeof(Alert))]
        [InlineData("Social", typeof(Alert))]
        public void Each_main_menu_tile_opens_its_page(string tile, Type page)
        {
            AppFixture.NewDataFolder();
            App app = AppFixture.Start();

            AppFixture.Tap(HostApp.CurrentPage(app), tile);

            // Some tiles push a popup instead of changing the page, so the top popup is checked
            // when there is one, else the current page.
            Page shown = PopupNavigation.Instance.PopupStack.Count > 0 ? PopupNavigation.Instance.PopupStack.Last() : HostApp.CurrentPage(app);
            Assert.IsType(page, shown);
        }
    }
}
