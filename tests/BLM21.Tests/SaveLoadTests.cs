/*
 * Save-and-load tests that drive the app through its drawer, popups and league as a user would.
 * Most of them build a career, simulate days, take a text snapshot of the league with State, save
 * through the Exit dialog, restart the app on the same data and compare the snapshot after
 * loading. Other tests cover save options, autosave intervals, a failed save and the error upload.
 * SportLeague.Instance and the popup stack are shared and are replaced by each start or load, so a
 * test reads the league again after a restart.
 */
using System;
using System.Collections.Generic;
using System.IO;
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
    /// <summary>
    /// xUnit runs the tests of one collection one after another, which these tests need because
    /// they share the static league and the popup stack.
    /// </summary>
    [Collection("App")]
    public class SaveLoadTests
    {
        /// <summary>
        /// Clicks the first button with this text in the topmost popup only, then runs the UI loop
        /// so the pages or popups the handler opens exist before the next step; a missing button
        /// throws.
        /// </summary>
        private static void Click(string text)
        {
            ((IButtonController)AppFixture.Descendants(PopupNavigation.Instance.PopupStack.Last()).OfType<Button>().First(x => x.Text == text)).SendClicked();
            HostApp.RunUiLoop();
        }

        /// <summary>
        /// Single throws if no drawer item or more than one carries this text.
        /// </summary>
        private static void Drawer(App app, string item)
        {
            AppFixture.Descendants(app.MainPage).OfType<DrawerItem>().Single(x => x.Text == item).Tapped();
        }

        private static void SimDays(int days)
        {
            LegacySportLeague league = SportLeague.Instance;
            for (int i = 0; i < days; i++)
            {
                // Sim takes the id of the day to reach, so today's id plus one moves exactly one
                // day per pass; zero days does nothing.
                league.Sim(league.Today.Id + 1);
            }
        }

        /// <summary>
        /// The day, then per team in standing order its record, roster and lineup, then every
        /// game's result and the news: what a loaded career must have as it was saved.
        /// </summary>
        private static string State()
        {
            LegacySportLeague league = SportLeague.Instance;
            // Salary, points and starting players are null-conditional, so a player without a
            // contract or season stats, or an empty lineup slot, gives an empty part instead of
            // throwing.
            IEnumerable<string> teams = league.GetStanding(league.TeamList).Select(x => x.Id + ":" + ((TeamStats)x.Stats).Win + "-" + ((TeamStats)x.Stats).Loss
                + ":" + string.Join(",", x.Players.Select(y => y.Id + "/" + y.Contract?.Salary + "/" + y.ThisYearStats(x.LeagueId)?.Points))
                + ":" + string.Join(",", ((BasketballLegacyManager.Model.Lineup)x.LineUp).GetStartingFive().Select(y => y?.Id)));
            // The date ticks and the Simmed flag are kept, so a game that is still unplayed
            // differs from a played one with the same score.
            IEnumerable<string> games = league.GameList.Select(x => x.Home.Id + "-" + x.Away.Id + "@" + x.Date.Ticks + "=" + x.ScoreHome + "-" + x.ScoreAway + x.Simmed);
            IEnumerable<string> news = LegacyCore.Model.News.GetNews().Select(x => x.Type + ":" + x.Id + ":" + x.Date.Ticks + ":" + x.Team?.Id + ":" + x.Popular + ":" + x.Content);
            // Parts are joined in list order, so a loaded league with the same data in another
            // order also fails the comparison.
            return league.Today.Id + "|" + league.UserTeam.Id + "|" + string.Join("|", teams) + "|" + string.Join(";", games) + "|" + string.Join(";", news);
        }

        /// <summary>
        /// Starts the app again on the same data, as when the phone reopens it.
        /// </summary>
        private static App Restart()
        {
            // The returned App replaces the caller's old one, whose pages belong to the previous
            // start.
            return AppFixture.Start();
        }

        /// <summary>
        /// Starts on the main menu, opens Load Career, taps the save row with this name and clicks
        /// the action in the popup the row opens: LOAD, AUTOSAVE or OPTIONS.
        /// </summary>
        private static void OpenSave(App app, string name, string action)
        {
            AppFixture.Tap(HostApp.CurrentPage(app), "Load Career");
            AppFixture.Tap(Assert.IsType<LoadCareer>(HostApp.CurrentPage(app)), name);
            Click(action);
        }

        [Fact]
        public void A_saved_career_loads_in_a_new_start_on_the_same_day_with_the_same_league_and_simulates_on()
        {
            App app = CareerTests.StartCareer();
            LegacySportLeague league = SportLeague.Instance;
            // The day count reaches 16 October and then ten days more; if today had id 3 and 16
            // October id 48, 48 - 3 + 10 = 55 days are simmed.
            SimDays(league.DayManager.DayList.First(x => x.Date == new DateTime(league.Year, 10, 16)).Id - league.Today.Id + 10);
            Assert.NotEmpty(league.NewsList);
            string saved = State();
            // Saves are listed under the user team's city name, and that name is the row tapped
            // later.
            string name = league.UserTeam.CityName;

            Drawer(app, "Exit");
            Click("SAVE AND QUIT");
            Assert.IsType<MainMenu>(HostApp.CurrentPage(app));
            app = Restart();
            OpenSave(app, name, "LOAD");

            // Loading built a new league instance, so the old reference no longer reflects the
            // loaded career.
            league = SportLeague.Instance;
            Assert.IsType<MasterPage>(app.MainPage);
            Assert.Equal(saved, State());
            int today = league.Today.Id;
            // These are the loaded day's games; simming on must play them.
            List<LegacyGame> next = league.GameList.Where(x => x.Date == league.Today.Date).ToList();
            SimDays(3);
            Assert.Equal(today + 3, league.Today.Id);
            Assert.All(next, x => Assert.True(x.Simmed));

            // A career saved before the news were recorded loads too: the injuries under way are
            // told from the players.
            File.WriteAllLines(league.SaveFile.GetFile(true), File.ReadAllLines(league.SaveFile.GetFile(false)).Where(x => !x.StartsWith("NW" + league.SEPARATOR)));
            app = Restart();
            OpenSave(app, name, "AUTOSAVE");
            league = SportLeague.Instance;
            Assert.Equal(today, league.Today.Id);
            Assert.Empty(league.NewsList);
            // Only injured players who belong to a team must appear as INJURY news; both id lists
            // are sorted so their order does not matter.
            Assert.Equal(league.PlayerList.Where(x => x.Injured && x.GetTeam() != null).Select(x => x.Id).OrderBy(x => x),
                LegacyCore.Model.News.GetNews().Where(x => x.Type == LegacyCore.Utils.NewsType.INJURY).Select(x => x.Id).OrderBy(x => x));
        }

        [Fact]
        public void A_career_saved_during_a_tournament_loads_it_back_and_plays_it_to_its_medals()
        {
            App app = CareerTests.StartCareer();
            LegacySportLeague league = SportLeague.Instance;
            LegacyTournament juniors = league.Tournaments.Single(x => x.Name == "World Juniors");
            // Two days after the start date the tournament is under way when it is saved.
            league.Sim(league.DayManager.DayList.Single(x => x.Date == juniors.StartDate).Id + 2);
            // The snapshot holds the status, each team's wins and players, and every game's score.
            string tournament(LegacyTournament t) => t.Status + "|" + string.Join(",", t.Teams.Select(x => x.Id + ":" + ((TeamStats)x.Stats).Win + ":" + string.Join("/", x.Players.Select(y => y.Id))))
                + "|" + string.Join(",", t.Games.Select(x => x.Home.Id + "-" + x.Away.Id + "=" + x.ScoreHome + "-" + x.ScoreAway));
            string saved = tournament(juniors);
            string name = league.UserTeam.CityName;

            Drawer(app, "Exit");
            Click("SAVE AND QUIT");
            app = Restart();
            OpenSave(app, name, "LOAD");

            league = SportLeague.Instance;
            juniors = league.Tournaments.Single(x => x.Name == "World Juniors");
            Assert.Equal(saved, tournament(juniors));
            // After loading, each game's home team must be one of the tournament's own teams.
            Assert.All(juniors.Games, x => Assert.Contains(x.Home, juniors.Teams));
            // Twelve more days are enough to end the tournament, as the next check requires.
            SimDays(12);
            Assert.True(juniors.IsEnded);
            Assert.Contains(juniors.Winner.Single().Id, juniors.Teams.Select(x => x.Id));
        }

        [Fact]
        public void A_save_is_listed_duplicated_renamed_and_deleted_in_load_career()
        {
            App app = CareerTests.StartCareer();
            string name = SportLeague.Instance.UserTeam.CityName;
            // The save is written first, so quitting without saving still leaves exactly one save
            // in the folder.
            Drawer(app, "Save");
            Drawer(app, "Exit");
            Click("QUIT WITHOUT SAVING");
            // CAREER_FOLDER ends in a slash, which is why names are appended directly below.
            string folder = SportLeague.Instance.FileLoad.Path() + LegacySaveFile.CAREER_FOLDER;
            // Sorted folder names, so the checks do not depend on the order the file system lists
            // them in.
            List<string> saves() => Directory.GetDirectories(folder).Select(Path.GetFileName).OrderBy(x => x).ToList();

            OpenSave(app, name, "OPTIONS");
            Click("DUPLICATE");
            Assert.Equal(new[] { name, name + " - Copy" }, saves());

            AppFixture.Tap(HostApp.CurrentPage(app), name + " - Copy");
            Click("OPTIONS");
            Click("RENAME");
            // The rename popup holds exactly one text field; its text becomes the new folder name.
            AppFixture.Descendants(PopupNavigation.Instance.PopupStack.Last()).OfType<TextField>().Single().Text = "Second career";
            Click("RENAME");
            Assert.Equal(new[] { name, "Second career" }, saves());
            // The renamed folder still holds a save that can be loaded.
            Assert.True(new LegacySaveFile(folder + "Second career").HasSave());

            AppFixture.Tap(HostApp.CurrentPage(app), name);
            Click("OPTIONS");
            Click("DELETE");
            // The second DELETE confirms the first.
            Click("DELETE");
            Assert.Equal(new[] { "Second career" }, saves());
            // The gamepad's A opens the save that is left, not the row of one the list dropped.
            Controller.ControllerButtonA();
            HostApp.RunUiLoop();
            Assert.Contains(AppFixture.Descendants(PopupNavigation.Instance.PopupStack.Last()).OfType<Label>(), x => x.Text == "Second career");
        }

        [Fact]
        public void A_challenge_is_saved_with_its_progression_and_loaded_back_after_a_new_start()
        {
            // A new data folder starts with no saves and no challenge progression.
            AppFixture.NewDataFolder();
            App app = AppFixture.Start();
            LegacyChallenge challenge = AppFixture.StartFirstChallenge(app);
            Assert.Same(challenge, SportLeague.Instance.Challenge);
            SimDays(20);
            string saved = State();
            // The progression of every challenge is kept apart from the career and must survive
            // the restart.
            List<string> progression = SportLeague.Instance.Challenges.Select(x => x.GetLoadString()).ToList();

            Drawer(app, "Exit");
            Click("SAVE AND QUIT");
            app = Restart();
            // It is read when the app starts, before any save is loaded.
            Assert.Equal(progression, SportLeague.Instance.Challenges.Select(x => x.GetLoadString()));
            AppFixture.Tap(HostApp.CurrentPage(app), "Challenges");
            AppFixture.Tap(HostApp.CurrentPage(app), challenge.GetTitle());
            Click("LOAD");

            Assert.Equal(saved, State());
            Assert.Equal(challenge.ToString(), SportLeague.Instance.Challenge.ToString());
            // The loaded challenge is the list's first entry itself, not a separate object.
            Assert.Same(SportLeague.Instance.Challenges[0], SportLeague.Instance.Challenge);
            Assert.True(AppFixture.Descendants(app.MainPage).OfType<DrawerItem>().Single(x => x.Text == "Challenge").IsVisible);
        }
    
        [Fact]
        public void An_autosave_is_written_at_its_interval_and_loads_from_autosave()
        {
            App app = CareerTests.StartCareer();
            LegacySportLeague league = SportLeague.Instance;
            // Autosave every four months, so the first one after the start falls on 1 January.
            league.GameConfig.AutoSave = true;
            league.GameConfig.AutoSaveFrequency = 4;
            // 29 days lead to 30 September.
            SimDays(29);
            // September 30: no autosave yet; the first is on January 1 (every fourth month).
            Assert.False(league.SaveFile?.HasAutoSave() ?? false);
            LegacyDay january = league.DayManager.DayList.First(x => x.Date == new DateTime(league.Year + 1, 1, 1));
            league.Sim(january.Id);
            Assert.True(league.SaveFile.HasAutoSave());
            string saved = State();

            app = Restart();
            OpenSave(app, league.UserTeam.CityName, "AUTOSAVE");

            Assert.Equal(saved, State());
        }

        [Fact]
        public void Exit_cancel_closes_the_dialog_and_a_failed_save_keeps_it_open_with_its_message()
        {
            App app = CareerTests.StartCareer();
            // With no other popups, the Exit dialog is the only one on the stack.
            AppFixture.CloseAllPopups();
            Drawer(app, "Exit");
            Click("CANCEL");
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            Assert.IsType<Office>(HostApp.CurrentPage(app));

            // A file stands where the saves folder goes: the save fails.
            string folder = SportLeague.Instance.FileLoad.Path() + LegacySaveFile.CAREER_FOLDER;
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            // An empty file at the folder's path without its final slash keeps the saves folder
            // from being created.
            File.WriteAllText(folder.TrimEnd('/'), "");
            Drawer(app, "Exit");
            Click("SAVE AND QUIT");
            // The Exit dialog stays at the bottom with the failure notification above it, and the
            // career stays open.
            Assert.Equal("Exit", Assert.IsType<Alert>(PopupNavigation.Instance.PopupStack[0]).TitleText);
            Assert.Equal("Save failed", Assert.IsType<Notification>(PopupNavigation.Instance.PopupStack[1]).Message);
            Assert.IsType<MasterPage>(app.MainPage);
        }

        [Fact]
        public void Send_to_developer_after_an_error_uploads_the_career_and_opens_the_main_menu()
        {
            App app = CareerTests.StartCareer();
            AppFixture.CloseAllPopups();
            // The error the play-by-play reports, answered as the user does.
            BLM21.Control.Controller.SendExceptionFile(new InvalidOperationException("broken"), "playbyplay");
            Click("SEND TO DEVELOPER");

            // The upload runs in the background; the test waits until the main menu shows with no
            // popups left.
            Assert.True(AppFixture.RunUiLoopUntil(() => HostApp.CurrentPage(app) is MainMenu && PopupNavigation.Instance.PopupStack.Count == 0));
            // The upload lands in a cloud folder named after the error's source under the data
            // folder, and exactly one zip must be found anywhere below it.
            string cloud = Path.Combine(Environment.GetEnvironmentVariable("BLM21_DATA"), "cloud", "playbyplay");
            Assert.Single(Directory.GetFiles(cloud, "*.zip", SearchOption.AllDirectories));
        }
    }
}
