/*
 * End-to-end tests of the roster features, driven through the host as a user would drive the
 * phone. Each test starts the app owning the Pro purchase and moves through pages and popups by
 * tapping labels, pressing views that carry a PressedEffect command, clicking buttons and pressing
 * list rows. It then checks SportLeague.Instance, Controller.Rosters, the user config and the
 * roster files on disk. The private helpers build on each other: StartPro gives an app,
 * OpenRosterMenu reaches the hub, RosterAction and DuplicateDefault work the roster selector's
 * popup menu, and StartCareer begins a classic career so a test can see what a new league loaded.
 */
using System;
using System.IO;
using System.Linq;
using BasketballLegacyManager.Model;
using BasketballLegacyManager.Utils;
using BLM21;
using BLM21.Control;
using BLM21.Host;
using BLM21.Lists;
using BLM21.Notifications;
using BLM21.Renderer;
using BLM21.View;
using LegacyCore.Model;
using LegacyCore.Utils;
using Plugin.InAppBilling;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace BLM21Tests
{
    /// <summary>
    /// Joining the App collection makes these tests run one at a time with the other app tests,
    /// since all of them replace Controller state and SportLeague.Instance.
    /// </summary>
    [Collection("App")]
    public class RosterTests
    {
        /// <summary>
        /// Starts the app on a new data folder (or again on the same one) owning Pro, restored at
        /// start as the app does.
        /// </summary>
        private static App StartPro(bool newData = true)
        {
            // With newData false, BLM21_DATA still names the previous folder, so the app starts
            // again on the files the last run saved, as a restarted phone would.
            if (newData)
            {
                AppFixture.NewDataFolder();
            }
            // The purchase is owned only while Start runs, which is when the app restores it and
            // sets Pro. The finally takes it out again, so later code that does not call StartPro
            // does not find it owned.
            CrossInAppBilling.Owned.Add("blm21.pro");
            try
            {
                App app = AppFixture.Start();
                // A start that did not turn the restored purchase into Pro fails here, before any
                // roster page is used.
                Assert.True(app.Pro);
                return app;
            }
            finally
            {
                CrossInAppBilling.Owned.Remove("blm21.pro");
            }
        }

        private static Page Current(App app) => HostApp.CurrentPage(app);

        private static void Press(Page page, string text)
        {
            // Matches the first view, depth first, that has a PressedEffect command and a label
            // with exactly the text somewhere below it. First throws when nothing matches.
            Xamarin.Forms.View view = AppFixture.Descendants(page).OfType<Xamarin.Forms.View>().First(x => PressedEffect.GetCommand(x) != null
                && AppFixture.Descendants(x).OfType<Label>().Any(y => y.Text == text));
            // Runs the command with its own parameter, as the pressed effect does on touch. Unlike
            // AppFixture.Click, it does not run the UI loop afterwards.
            PressedEffect.GetCommand(view).Execute(PressedEffect.GetCommandParameter(view));
        }

        /// <summary>
        /// Searches only the topmost popup, the last one on the stack, for a visible button with
        /// the text.
        /// </summary>
        private static void ClickPopup(string text) => AppFixture.Click(PopupNavigation.Instance.PopupStack.Last(), text);

        private static void PressRow(Page page, string text)
        {
            // Uses the page's first DataListView.
            DataListView list = AppFixture.Descendants(page).OfType<DataListView>().First();
            // A row matches when any of its cells equals the text after trimming; for example " Z.
            // Quillfeather " matches "Z. Quillfeather". The press is then sent with the row's
            // first cell.
            RowItem row = list.RowItems.First(x => x.Text.Any(t => t.Trim() == text));
            list.Press(new RowItemClick(row.Text[0]));
        }

        /// <summary>
        /// The hub, from the main menu's Roster tile.
        /// </summary>
        private static RosterMenu OpenRosterMenu(App app)
        {
            // The Roster tile has to be on the current page, which is the main menu after a start.
            AppFixture.Tap(Current(app), "Roster");
            return Assert.IsType<RosterMenu>(Current(app));
        }

        /// <summary>
        /// A classic career with the first team by city, with created players used or not.
        /// </summary>
        private static void StartCareer(App app, bool createdPlayers)
        {
            // Going back to the main menu first lets a career start from whatever page the test
            // left open.
            Controller.App.SetMainMenu();
            AppFixture.Tap(Current(app), "New Career");
            Press(Current(app), "CLASSIC MODE");
            // Takes the first team by city among teams that have players. Its upper-cased city is
            // the label tapped on the team list.
            LegacyTeam chosen = SportLeague.Instance.TeamList.Where(x => x.Players.Count > 0).OrderBy(x => x.CityName).First();
            AppFixture.Tap(Current(app), chosen.CityName.ToUpper());
            // Confirming the career popup leads to the Settings page checked next.
            ClickPopup("START CAREER");
            Settings settings = Assert.IsType<Settings>(Current(app));
            AppFixture.Tap(settings, "Roster");
            // Exactly one switch must sit under the setting labelled "Created Players", or Single
            // throws. Its value decides whether the new league loads the custom players.
            AppFixture.Descendants(Current(app)).OfType<SettingItem>().Where(x => AppFixture.Descendants(x).OfType<Label>().Any(y => y.Text == "Created Players"))
                .SelectMany(x => AppFixture.Descendants(x).OfType<Switch>()).Single().IsToggled = createdPlayers;
            // Leaves the roster section and returns to Settings before the career starts.
            Controller.Pop();
            AppFixture.Click(settings, "START CAREER");
            // A user team shows the career actually began.
            Assert.NotNull(SportLeague.Instance.UserTeam);
        }

        [Fact]
        public void A_created_point_guard_is_saved_in_the_active_roster_edited_as_one_and_plays_in_a_new_career_with_created_players_on()
        {
            App app = StartPro();
            Press(OpenRosterMenu(app), "PLAYERS");
            Press(Assert.IsType<PlayerEditor>(Current(app)), "CREATE");
            AppFixture.Click(Assert.IsType<CreatePlayerList>(Current(app)), "CREATE A PLAYER");
            CreatePlayer form = Assert.IsType<CreatePlayer>(Current(app));
            form.FindByName<TextField>("tfFirstname").Text = "Zed";
            form.FindByName<TextField>("tfLastname").Text = "Quillfeather";
            // A point guard eligible to play, an undrafted free agent; every other choice its
            // first entry.
            form.FindByName<DropDown>("ddPosition").SelectedItem = "Point Guard";
            form.FindByName<DropDown>("ddStatus").SelectedIndex = 1;
            form.FindByName<Switch>("swUndrafted").IsToggled = true;
            form.FindByName<Switch>("swFreeAgent").IsToggled = true;
            // Every dropdown still on its first entry and offering more items is moved to its
            // second entry, so the form keeps no unset choice. Dropdowns already set above are
            // left alone.
            foreach (DropDown dd in AppFixture.Descendants(form).OfType<DropDown>().Where(x => x.SelectedIndex == 0 && x.ItemsSource?.Count > 1))
            {
                dd.SelectedIndex = 1;
            }
            // Each motivation once, in the order the form maps them; the fourth is chosen.
            DropDown motivation = form.FindByName<DropDown>("ddMotivation");
            Assert.Equal(new[] { "Select", "NotWellMotivated", "LowMotivation", "MediocreMotivation", "WellMotivated", "HighMotivation", "LeftTheTeam" }, motivation.ItemsSource);
            // Index 4 of the list asserted above is "WellMotivated", which is checked after
            // saving.
            motivation.SelectedIndex = 4;
            AppFixture.Click(form, "CREATE");

            // After CREATE the app goes back to the created-players list.
            Assert.IsType<CreatePlayerList>(Current(app));
            // The active roster's custom players file holds exactly one line, and that line is the
            // new player.
            string saved = Assert.Single(SportLeague.Instance.ActiveRoster.GetLines(LegacyRoster.CUSTOM_PLAYERS));
            Assert.Contains("Quillfeather", saved);
            Assert.Equal(Motivation.WellMotivated, SportLeague.Instance.CustomPlayer.Single(x => x.LastName == "Quillfeather").Motivation);
            // Edited at once from the free agents of EDIT, he opens as a point guard and stays one.
            Controller.Pop();
            Press(Assert.IsType<PlayerEditor>(Current(app)), "EDIT");
            EditPlayerList edit = Assert.IsType<EditPlayerList>(Current(app));
            // Clicking the team button by its current text opens the picker, and Free Agent is
            // chosen because the player was saved as a free agent.
            AppFixture.Click(edit, edit.FindByName<CustomButton>("btnTeam").Text);
            AppFixture.Choose(edit.FindByName<Picker>("picker"), "Free Agent");
            // The row shows the first initial and the last name.
            PressRow(edit, "Z. Quillfeather");
            form = Assert.IsType<CreatePlayer>(Current(app));
            Assert.Equal("Point Guard", form.FindByName<DropDown>("ddPosition").SelectedItem);
            Assert.Equal("WellMotivated", form.FindByName<DropDown>("ddMotivation").SelectedItem);
            form.FindByName<TextField>("tfFirstname").Text = "Zack";
            AppFixture.Click(form, "UPDATE");
            // After UPDATE there is still a single custom player, so the edit replaced the record
            // instead of adding one. He also kept the point guard position.
            Assert.Equal(Position.PG, ((Player)Assert.Single(SportLeague.Instance.CustomPlayer)).Position);
            // With created players on, the new league holds him as a custom point guard; the
            // second career, with them off, has no player of that last name.
            StartCareer(app, true);
            Assert.Contains(SportLeague.Instance.PlayerList, x => x.ShortName == "Z. Quillfeather" && x.Custom && x.GetPosition() == (int)Position.PG);

            StartCareer(app, false);
            Assert.DoesNotContain(SportLeague.Instance.PlayerList, x => x.LastName == "Quillfeather");
        }

        [Fact]
        public void A_roster_player_never_edited_opens_from_edit_and_his_change_is_kept_as_his_edit()
        {
            App app = StartPro();
            Press(OpenRosterMenu(app), "PLAYERS");
            Press(Assert.IsType<PlayerEditor>(Current(app)), "EDIT");
            EditPlayerList edit = Assert.IsType<EditPlayerList>(Current(app));
            // The team button's text is the city of the team the list opens on, and the player is
            // taken from that team.
            LegacyTeam shown = SportLeague.Instance.TeamList.First(x => x.CityName == edit.FindByName<CustomButton>("btnTeam").Text);
            Athlete player = shown.Players.First();
            (float health, Motivation grade) = (player.Health, player.Motivation.GetGrade());
            PressRow(edit, player.ShortName);
            CreatePlayer form = Assert.IsType<CreatePlayer>(Current(app));
            // The form opens filled with the player's own data.
            Assert.Equal(player.LastName, form.FindByName<TextField>("tfLastname").Text);
            form.FindByName<TextField>("tfFirstname").Text = "Zack";
            AppFixture.Click(form, "UPDATE");

            // Injury resistance and motivation, untouched, keep their values.
            Athlete edited = SportLeague.Instance.EditedPlayer.Single(x => x.Id == player.Id);
            Assert.Equal(("Zack", health, grade), (edited.FirstName, edited.Health, edited.Motivation.GetGrade()));
            // The saved record holds the new first name and the last name as neighbouring
            // semicolon-separated fields.
            Assert.Contains(SportLeague.Instance.ActiveRoster.GetLines(LegacyRoster.CUSTOM_PLAYERS), x => x.Contains(";Zack;" + player.LastName + ";"));
        }

        [Fact]
        public void A_created_coach_with_a_team_is_updated_on_the_coach_editor()
        {
            App app = StartPro();
            // The chosen team is the fifth in city order among the teams whose Id is not 55.
            LegacyTeam team = SportLeague.Instance.TeamList.Where(x => x.Id != 55).OrderBy(x => x.CityName).Skip(4).First();
            // A team of the same city listed before it in the league, whose name comes after its
            // own: ordered by city alone, the two swap places.
            LegacyTeam twin = SportLeague.Instance.TeamList.First(x => x.Id != 55 && x != team);
            (twin.City, twin.Name) = (team.City, team.Name + "s");
            RosterMenu menu = OpenRosterMenu(app);
            // The CREATE form, filled in for a head coach of the team.
            CoachEditor Create(string lastName)
            {
                // Each call opens the coaches popup from the hub and chooses CREATE, so every call
                // gets a fresh form.
                Press(menu, "COACHES");
                ClickPopup("CREATE");
                CoachEditor created = Assert.IsType<CoachEditor>(Current(app));
                created.FindByName<TextField>("tfFirstname").Text = "Ada";
                created.FindByName<TextField>("tfLastname").Text = lastName;
                // The salary entered is the league's minimum coach salary.
                created.FindByName<TextField>("tfSalary").Text = SportLeague.Instance.MIN_COACH_SALARY.ToString();
                DropDown teams = created.FindByName<DropDown>("ddTeam");
                // Single requires exactly one team entry ending with the team's short city in
                // parentheses.
                teams.SelectedItem = teams.ItemsSource.Cast<string>().Single(x => x.EndsWith("(" + team.ShortCity + ")"));
                foreach (DropDown dd in AppFixture.Descendants(created).OfType<DropDown>().Where(x => x.SelectedIndex == 0 && x.ItemsSource?.Count > 1))
                {
                    dd.SelectedIndex = 1;
                }
                return created;
            }
            CoachEditor form = Create("Brightwater");
            AppFixture.Click(form, "CREATE");
            // The only custom coach is tied to the chosen team, not to its twin of the same city.
            Assert.Equal(team.Id, Assert.Single(SportLeague.Instance.CustomsCoaches).TeamId);

            // Opened again, the coach shows his team, and UPDATE saves the change.
            AppFixture.CloseAllPopups();
            Press(menu, "COACHES");
            // The existing coach is listed in the popup by first and last name.
            ClickPopup("Ada Brightwater");
            form = Assert.IsType<CoachEditor>(Current(app));
            form.FindByName<TextField>("tfLastname").Text = "Stillwater";
            AppFixture.Click(form, "UPDATE");

            LegacyCoach coach = Assert.Single(SportLeague.Instance.CustomsCoaches);
            Assert.Equal(("Stillwater", team.Id), (coach.LastName, coach.TeamId));
            // The coaches file has exactly one line for the renamed coach and none with the old
            // name, so UPDATE rewrote the record instead of adding one.
            Assert.Single(SportLeague.Instance.ActiveRoster.GetLines(LegacyRoster.COACHES), x => x.Contains("Ada") && x.Contains("Stillwater"));
            Assert.DoesNotContain(SportLeague.Instance.ActiveRoster.GetLines(LegacyRoster.COACHES), x => x.Contains("Brightwater"));

            // A second head coach for the team is refused.
            AppFixture.CloseAllPopups();
            form = Create("Ironside");
            AppFixture.Click(form, "CREATE");
            // The refusal leaves the same form current and adds no coach.
            Assert.Same(form, Current(app));
            Assert.Single(SportLeague.Instance.CustomsCoaches);
        }

        /// <summary>
        /// Runs an action of the roster selector's menu on the roster shown with the name.
        /// </summary>
        private static void RosterAction(App app, string roster, string action)
        {
            // Pressing the roster's row on the selector opens its action popup, whose button with
            // the action's text is then clicked.
            PressRow(Assert.IsType<RosterSelector>(Current(app)), roster);
            ClickPopup(action);
        }

        /// <summary>
        /// Single throws unless exactly one roster has the name.
        /// </summary>
        private static LegacyRoster Roster(string name) => Controller.Rosters.Single(x => x.Name == name);

        /// <summary>
        /// A copy of Default through DUPLICATE, renamed through RENAME.
        /// </summary>
        private static LegacyRoster DuplicateDefault(App app, string name)
        {
            // DUPLICATE lists the copy as "Default - Copy", which is then renamed through the
            // single text field of the RENAME popup.
            RosterAction(app, "Default", "DUPLICATE");
            RosterAction(app, "Default - Copy", "RENAME");
            AppFixture.Descendants(PopupNavigation.Instance.PopupStack.Last()).OfType<TextField>().Single().Text = name;
            ClickPopup("CONFIRM");
            return Roster(name);
        }

        /// <summary>
        /// The roster's data files, each with its records.
        /// </summary>
        private static string[] Data(LegacyRoster roster) => Directory.GetFiles(roster.RootPath, "*.txt").Select(Path.GetFileName).Where(x => x != LegacyRoster.INFO)
            .OrderBy(x => x).Select(x => x + ":" + string.Join("|", roster.GetLines(x))).ToArray();

        [Fact]
        public void An_edited_team_name_is_used_by_a_new_career()
        {
            App app = StartPro();
            Press(OpenRosterMenu(app), "TEAMS");
            LegacyTeam team = SportLeague.Instance.TeamList.Where(x => x.Players.Count > 0).OrderBy(x => x.CityName).First();
            // The team's row is found by its short city.
            PressRow(Assert.IsType<CreateTeam>(Current(app)), team.ShortCity);
            TeamEditor editor = Assert.IsType<TeamEditor>(Current(app));
            editor.FindByName<TextField>("tfName").Text = "Lanterns";
            AppFixture.Click(editor, "UPDATE");

            Assert.IsType<CreateTeam>(Current(app));
            StartCareer(app, false);
            // The new career's user team carries the edited name and keeps the same Id.
            Assert.Equal("Lanterns", SportLeague.Instance.UserTeam.Name);
            Assert.Equal(team.Id, SportLeague.Instance.UserTeam.Id);
            // A new start without a new data folder loads the saved files again, and the name is
            // still there, so the edit was written to disk.
            AppFixture.Start();
            Assert.Equal("Lanterns", SportLeague.Instance.GetTeam(team.Id).Name);
        }

        [Fact]
        public void A_duplicated_roster_can_be_renamed_activated_and_deleted()
        {
            App app = StartPro();
            Press(OpenRosterMenu(app), "ROSTERS");
            LegacyRoster copy = DuplicateDefault(app, "Mine");
            Assert.True(copy.Editable);
            // Each of the copy's data files holds the same records as Default's.
            Assert.Equal(Data(Roster("Default")), Data(copy));

            RosterAction(app, "Mine", "SET ACTIVE");
            Assert.Same(copy, SportLeague.Instance.ActiveRoster);
            // Each roster is read again from its folder, and only Mine is marked active, so the
            // flag is stored on disk.
            Assert.Equal(new[] { "Mine" }, Controller.Rosters.Where(x => new LegacyRoster(x.RootPath).Active).Select(x => x.Name));

            RosterAction(app, "Mine", "DELETE");
            ClickPopup("YES");
            // After YES, DELETE removes the roster's folder.
            Assert.False(Directory.Exists(copy.RootPath));
            Assert.Equal("Default", Assert.Single(Controller.Rosters).Name);
            // Deleting the active roster leaves Default, the only one left, active on disk.
            Assert.True(new LegacyRoster(SportLeague.Instance.ActiveRoster.RootPath).Active);
        }

        [Fact]
        public void Merging_teams_from_another_roster_changes_the_target()
        {
            App app = StartPro();
            Press(OpenRosterMenu(app), "ROSTERS");
            LegacyRoster source = DuplicateDefault(app, "Source");
            LegacyRoster target = DuplicateDefault(app, "Target");
            // A copy of the first team, renamed, is saved into Source only, through its load
            // string.
            LegacyTeam team = SportLeague.Instance.TeamList.First().Copy();
            team.Name = "Comets";
            source.SaveTeam(team.GetLoadString());
            RosterAction(app, "Target", "SET ACTIVE");
            // Target is active and does not have the change yet.
            Assert.NotEqual("Comets", SportLeague.Instance.GetTeam(team.Id).Name);

            RosterAction(app, "Target", "MERGE");
            RosterMerge merge = Assert.IsType<RosterMerge>(PopupNavigation.Instance.PopupStack.Last());
            merge.FindByName<DropDown>("ddRosterFrom").SelectedItem = "Source";
            merge.FindByName<DropDown>("ddMergeSelector").SelectedItem = "Teams";
            // Going back to "Select" locks MERGE until a roster is chosen again.
            merge.FindByName<DropDown>("ddRosterFrom").SelectedItem = "Select";
            // MERGE stays disabled while the source dropdown is back on "Select".
            Assert.False(merge.FindByName<CustomButton>("btnConfirm").IsEnabled);
            merge.FindByName<DropDown>("ddRosterFrom").SelectedItem = "Source";
            AppFixture.Click(merge, "MERGE");

            // After the merge, Target's teams file equals Source's, and the loaded league shows
            // the new name too.
            Assert.Equal(source.GetLines(LegacyRoster.TEAMS), target.GetLines(LegacyRoster.TEAMS));
            Assert.Equal("Comets", SportLeague.Instance.GetTeam(team.Id).Name);
        }

        [Fact]
        public void An_exported_roster_imports_back_as_an_equal_roster()
        {
            App app = StartPro();
            Press(OpenRosterMenu(app), "ROSTERS");
            LegacyRoster roster = DuplicateDefault(app, "Shared");
            RosterAction(app, "Shared", "EXPORT");
            ClickPopup("DEVICE");
            // The DEVICE export writes exactly one .blr file into the host's download folder.
            string file = Assert.Single(Directory.GetFiles(DependencyService.Get<IHLM>().GetDownloadFolderPath(), "*.blr"));

            // The file path is set only around the IMPORT click, which picks that file. The
            // finally clears it so it does not carry over into later steps or tests.
            Environment.SetEnvironmentVariable("BLM21_PICK_FILE", file);
            try
            {
                AppFixture.Click(Current(app), "IMPORT");
            }
            finally
            {
                Environment.SetEnvironmentVariable("BLM21_PICK_FILE", null);
            }
            // The import is listed last. It is a new roster with the exported name, editable and
            // not active, and it holds the same records.
            LegacyRoster imported = Controller.Rosters.Last();
            Assert.NotSame(roster, imported);
            Assert.Equal("Shared", imported.Name);
            Assert.True(imported.Editable && !imported.Active);
            Assert.Equal(Data(roster), Data(imported));
        }

        [Fact]
        public void An_uploaded_roster_is_listed_and_downloads_as_a_new_roster()
        {
            App app = StartPro();
            Press(OpenRosterMenu(app), "ROSTERS");
            LegacyRoster roster = DuplicateDefault(app, "Community");
            // A user with an account, signed in as the Login page signs in.
            Controller.UserConfig.Login("fan@example.com", "fan", "secret1");
            RosterAction(app, "Community", "EXPORT");
            ClickPopup("COMMUNITY");
            // The form's last text field is filled before SEND.
            AppFixture.Descendants(PopupNavigation.Instance.PopupStack.Last()).OfType<TextField>().Last().Text = "Every team, renamed";
            ClickPopup("SEND");
            // The upload runs on: the form closes once the file is stored.
            Assert.True(AppFixture.RunUiLoopUntil(() => !PopupNavigation.Instance.PopupStack.OfType<WaitingNotification>().Any()));

            // The moderator publishes the pending upload from the storage.
            HostHLM server = HostApp.HLM;
            // The host service lists exactly one pending upload.
            var pending = Assert.Single(server.GetRosters(true).Result);
            // The upload's single file is stored under cloud/rostershare/<storageId> in the data
            // folder.
            string stored = Directory.GetFiles(Path.Combine(Environment.GetEnvironmentVariable("BLM21_DATA"), "cloud", "rostershare", pending["storageId"])).Single();
            // Publishing it needs the pending entry's author, name and description, plus the
            // stored file's path.
            server.UploadPendingRoster(new LegacyRosterItem("roster") { Author = pending["author"], Name = pending["name"], Description = pending["description"], Size = 0.1f, FilePath = stored }).Wait();

            // Pop leaves the selector and returns to the roster menu.
            Controller.Pop();
            Press(Assert.IsType<RosterMenu>(Current(app)), "COMMUNITY");
            // The community list opens only after its load finishes on the UI loop.
            AppFixture.RunUiLoopUntil(() => Current(app) is CommunityRoster);
            CommunityRoster list = Assert.IsType<CommunityRoster>(Current(app));
            CommunityRosterHolder shown = Assert.Single(AppFixture.Descendants(list).OfType<CustomListView>().Single().ItemsSource.Cast<CommunityRosterHolder>());
            Assert.Equal("Community", shown.Name);
            // The row's cell, as the list builds it from its template, tapped.
            Frame cell = list.GetViewCell(shown).Children.OfType<Frame>().Single();
            cell.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(cell);
            // The roster count is taken before DOWNLOAD so the wait ends when a roster has been
            // added.
            int count = Controller.Rosters.Count;
            ClickPopup("DOWNLOAD");
            Assert.True(AppFixture.RunUiLoopUntil(() => Controller.Rosters.Count > count));

            LegacyRoster downloaded = Controller.Rosters.Last();
            // The download goes into a new folder, separate from the exported roster, and it is
            // valid with the same records.
            Assert.NotEqual(roster.RootPath, downloaded.RootPath);
            Assert.Equal("Community", downloaded.Name);
            Assert.True(downloaded.IsValid());
            Assert.Equal(Data(roster), Data(downloaded));
        }

        /// <summary>
        /// The Login page, which a community export opens for a user not signed in: the sign-in
        /// with what the app holds (here nothing) is refused.
        /// </summary>
        private static Login OpenLogin(App app)
        {
            Press(OpenRosterMenu(app), "ROSTERS");
            // A roster named Community is duplicated first, because the export needs a roster to
            // act on.
            DuplicateDefault(app, "Community");
            RosterAction(app, "Community", "EXPORT");
            ClickPopup("COMMUNITY");
            // When nobody is signed in, the Login page becomes the current page in place of the
            // selector.
            return Assert.IsType<Login>(Current(app));
        }

        /// <summary>
        /// Fills the Login page's fields and clicks its button (LOGIN or REGISTER).
        /// </summary>
        private static void Submit(Login page, string email, string password, string username = null)
        {
            page.FindByName<TextField>("tfEmail").Text = email;
            page.FindByName<TextField>("tfPassword").Text = password;
            // Giving a username switches the page to register mode first, which is what shows the
            // username field.
            if (username != null)
            {
                AppFixture.Click(page, "NO ACCOUNT? REGISTER");
                page.FindByName<TextField>("tfUsername").Text = username;
            }
            ((IButtonController)page.FindByName<CustomButton>("btnLogin")).SendClicked();
        }

        /// <summary>
        /// The top popup must be a Notification; its message is returned.
        /// </summary>
        private static string LastNotification() => Assert.IsType<Notification>(PopupNavigation.Instance.PopupStack.Last()).Message;

        [Fact]
        public void An_account_made_on_one_phone_refuses_a_wrong_password_on_another()
        {
            // The cloud folder set here is shared by both phones below through BLM21_CLOUD. The
            // finally clears the variable so later tests do not use it.
            string cloud = Directory.CreateTempSubdirectory("blm21-cloud-").FullName;
            Environment.SetEnvironmentVariable("BLM21_CLOUD", cloud);
            try
            {
                App app = StartPro();
                // Registering with a username creates the account and signs in.
                Submit(OpenLogin(app), "fan@example.com", "secret1", "fan");
                Assert.Equal("Account created", LastNotification());
                // After signing in, the app returns to the roster selector.
                Assert.IsType<RosterSelector>(Current(app));
                // The config file keeps no password, yet the phone, started again, signs in with
                // what it holds: the export goes on to its form.
                Assert.DoesNotContain("secret1", File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("BLM21_DATA"), "appconfig.txt")));
                // Starts again on the same data folder, as the same phone would.
                app = StartPro(false);
                Press(OpenRosterMenu(app), "ROSTERS");
                RosterAction(app, "Community", "EXPORT");
                ClickPopup("COMMUNITY");
                // Signing in runs on the UI loop, so the test waits until the export form with
                // SEND is on top of the stack.
                Assert.True(AppFixture.RunUiLoopUntil(() => AppFixture.Descendants(PopupNavigation.Instance.PopupStack.Last()).OfType<Button>().Any(x => x.Text == "SEND")));
                Assert.IsType<RosterSelector>(Current(app));

                // Another phone on the same service, whose user is not signed in.
                app = StartPro();
                Login login = OpenLogin(app);
                Submit(login, "fan@example.com", "secret2");
                Assert.Equal("Invalid Credentials", LastNotification());
                // After the wrong password the Login page stays current and nobody is signed in.
                Assert.Same(login, Current(app));
                Assert.False(Controller.UserConfig.LoggedIn);
                // The right password then signs in and brings back the account's username.
                Submit(login, "fan@example.com", "secret1");
                Assert.Equal("Logged in", LastNotification());
                Assert.IsType<RosterSelector>(Current(app));
                Assert.Equal("fan", Controller.UserConfig.Username);
            }
            finally
            {
                Environment.SetEnvironmentVariable("BLM21_CLOUD", null);
            }
        }

        [Fact]
        public void The_developers_username_cannot_be_registered()
        {
            App app = StartPro();
            Login login = OpenLogin(app);
            // Registering with this username is refused as an existing account.
            Submit(login, "dev@example.com", "secret1", "BBLM21");

            Assert.Equal("Account already exists", LastNotification());
            // The page stays on Login and nobody is signed in.
            Assert.Same(login, Current(app));
            Assert.False(Controller.UserConfig.LoggedIn);
        }

        [Fact]
        public void A_team_created_in_the_team_editor_is_deleted_from_its_menu_after_a_confirmation()
        {
            App app = StartPro();
            Press(OpenRosterMenu(app), "TEAMS");
            AppFixture.Click(Assert.IsType<CreateTeam>(Current(app)), "CREATE");
            TeamEditor editor = Assert.IsType<TeamEditor>(Current(app));
            editor.FindByName<TextField>("tfCity").Text = "Lakeside";
            editor.FindByName<TextField>("tfAbreviation").Text = "LKS";
            editor.FindByName<TextField>("tfName").Text = "Herons";
            // The logo, picked from the phone's files.
            string logo = Path.Combine(Environment.GetEnvironmentVariable("BLM21_DATA"), "herons.png");
            // A small file is written so the pick has an existing file to return.
            File.WriteAllBytes(logo, new byte[] { 137, 80, 78, 71 });
            Environment.SetEnvironmentVariable("BLM21_PICK_FILE", logo);
            try
            {
                Xamarin.Forms.View selector = editor.FindByName<Xamarin.Forms.View>("stkImageSelector");
                // Tapping the image selector picks the file named by BLM21_PICK_FILE, which is set
                // only during this tap.
                selector.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(selector);
            }
            finally
            {
                Environment.SetEnvironmentVariable("BLM21_PICK_FILE", null);
            }
            AppFixture.Click(editor, "CREATE");
            // CREATE adds exactly one custom team, with the city entered.
            Assert.Equal("Lakeside", Assert.Single(SportLeague.Instance.CustomTeamList).City);

            // The new team's row shows its abbreviation.
            PressRow(Assert.IsType<CreateTeam>(Current(app)), "LKS");
            ClickPopup("DELETE");
            // Only the confirmation alert is left on the stack, so the DELETE menu has closed.
            Assert.Equal("Are you sure?", Assert.IsType<Alert>(Assert.Single(PopupNavigation.Instance.PopupStack)).DescText);
            ClickPopup("YES");
            Assert.Empty(SportLeague.Instance.CustomTeamList);
            // The deleted team's row is gone from the list as well.
            Assert.DoesNotContain(AppFixture.Descendants(Current(app)).OfType<DataListView>().Single().RowItems, x => x.Text.Any(t => t.Trim() == "LKS"));

            // A league team with an affiliate opens in the editor with the affiliate shown.
            (LegacyTeam team, LegacyTeam affiliate) = (SportLeague.Instance.TeamList[0], SportLeague.Instance.TeamList[1]);
            // The affiliate is set in memory on the league's first team, with the second team as
            // its affiliate.
            team.Affiliate = affiliate.Id;
            PressRow(Current(app), team.ShortCity);
            Label shown = Assert.IsType<TeamEditor>(Current(app)).FindByName<Label>("lblAffiliation");
            Assert.True(shown.IsVisible);
            // The editor shows the affiliation label with the affiliate's city.
            Assert.Equal("Minor team " + affiliate.CityName, shown.Text);
        }
    }
}
