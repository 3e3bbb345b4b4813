/*
 * Runs a settings page that edits a LegacyConfig in one of three modes: in game, on the main menu,
 * or while setting up a new career (regular or expansion, fantasy, or challenge). Each constructor
 * records its inputs, then one of the two Constructor overloads picks the Team and the Config
 * object, and SetGameController registers controller rows for the category list. Tapping a
 * category or clicking its label goes through GetSettingAction and GetSetting, which builds a sub
 * page of SettingItems; each item starts from a Config field and writes changes straight back to
 * it through its callback. The SettingItem fields keep the items of the pages built so far, so the
 * theme switch and the challenge locks can reach them. In new-career mode the button hands the
 * finished Config to Controller.NewCareer.
 */
using BLM21.Control;
using BLM21.Notifications;
using BLM21.Renderer;
using BLM21.Visual;
using LegacyCore.Model;
using Plugin.Connectivity;
using Plugin.LatestVersion;
using Plugin.StoreReview;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Settings : HLMPage
    {
        int SettingIndex { get; set; }
        /// <summary>
        /// Team whose colours tint the buttons, sliders and toolbar. In settings mode it is
        /// UserTeam; otherwise it is the team passed in for the new career. OnAppearing and the sub
        /// page hook check it for null before use.
        /// </summary>
        LegacyTeam Team { get; set; }
        /// <summary>
        /// League teams handed to NewCareer. The menu and challenge constructors leave it null, and
        /// a null value also keeps the roster row out of the controller rows.
        /// </summary>
        List<LegacyTeam> Teams { get; set; }
        /// <summary>
        /// Set to true only by the parameterless Constructor. When true, items that only matter at
        /// league creation are hidden (unless IsMainMenu), and the new-career button stays hidden
        /// after returning from a sub page.
        /// </summary>
        bool IsSetting { get; set; } = false;
        /// <summary>
        /// Object that every SettingItem callback writes into. It is the live league config in
        /// game, the app-wide general config on the main menu, and a fresh copy for a new career,
        /// so edits reach the game immediately only in the first two cases.
        /// </summary>
        LegacyConfig Config { get; set; }
        /// <summary>
        /// Set only by the menu constructor. It selects the general config, shows the account
        /// entry, and makes sub pages save Config when they close.
        /// </summary>
        bool IsMainMenu { get; set; } = false;
        /// <summary>
        /// These fields hold the items of the most recently built sub pages. Each stays null until
        /// its page is first opened, and reopening a page replaces them with new instances. That is
        /// why the theme handler and the challenge locks use null-conditional calls on them.
        /// </summary>
        SettingItem autosave { get; set; }
        SettingItem generatedNames { get; set; }
        SettingItem simulationSpeed { get; set; }
        SettingItem keepRetired { get; set; }
        SettingItem leagueScoring { get; set; }
        SettingItem salaryDemand { get; set; }
        SettingItem salaryCapIncrease { get; set; }
        SettingItem imperialSystem { get; set; }
        SettingItem overseaPlayer { get; set; }
        SettingItem reminderNotification { get; set; }
        SettingItem contractNotification { get; set; }
        SettingItem injuryNotification { get; set; }
        SettingItem recoveryNotification { get; set; }
        SettingItem salaryCap { get; set; }
        SettingItem championNotification { get; set; }
        SettingItem prospectProgression { get; set; }
        SettingItem playoffsDifficulty { get; set; }
        SettingItem enableStats { get; set; }
        SettingItem defaultRoster { get; set; }
        SettingItem createdPlayer { get; set; }
        SettingItem autoSignScout { get; set; }
        SettingItem tradeAlert { get; set; }
        SettingItem autoTrade { get; set; }
        SettingItem staticSalaryCap { get; set; }
        SettingItem forceTrade { get; set; }
        SettingItem hideValue { get; set; }
        SettingItem tradeDifficulty { get; set; }
        SettingItem autoSignUser { get; set; }
        SettingItem autoSignFreeAgent { get; set; }
        SettingItem autoSignCoaches { get; set; }
        SettingItem forceSign { get; set; }
        SettingItem enableInjuries { get; set; }
        SettingItem callUpOnInjury { get; set; }
        SettingItem minorLeague { get; set; }
        SettingItem injuryFrequency { get; set; }
        SettingItem detailedList { get; set; }
        SettingItem rookieGeneration { get; set; }
        SettingItem managerName { get; set; }
        SettingItem updateLineupOnTrade { get; set; }
        SettingItem updateLineupOnSigning { get; set; }
        SettingItem pointSystem { get; set; }
        SettingItem sounds { get; set; }
        SettingItem staffCap { get; set; }
        SettingItem confirmTrade { get; set; }

        /// <summary>
        /// Read only when the new career is started, where it is passed to the non-fantasy
        /// NewCareer overload.
        /// </summary>
        bool Expansion { get; set; } = false;
        /// <summary>
        /// Chooses which NewCareer overload Settings_Clicked calls.
        /// </summary>
        bool Fantasy { get; set; } = false;
        /// <summary>
        /// In challenge mode it is set by the challenge constructor. In settings mode Constructor
        /// replaces it with the league's current challenge. Whenever it is non-null,
        /// GetSettingAction disables the locked sliders and switches.
        /// </summary>
        LegacyChallenge Challenge { get; set; }
        /// <summary>
        /// Kept only to pass through to the fantasy NewCareer overload. Nothing on this page reads
        /// or changes it.
        /// </summary>
        List<LegacyTeam> FantasyOriginalOrder { get; set; }

        /// <summary>
        /// Settings opened from the menu or from in-game. A new-career button is never shown.
        /// </summary>
        public Settings(bool isMainMenu = false) : base(true)
        {
            // Must be assigned before Constructor, which uses it to choose between the live and
            // the general config and to show or hide the roster and account entries.
            IsMainMenu = isMainMenu;
            // Creates the XAML elements (layouts, labels, buttons) that every later step refers
            // to, so it has to run before Constructor touches them.
            InitializeComponent();
            Constructor();
            // Runs last because the rows it registers depend on the visibility that Constructor
            // has just set for the injuries, account and roster entries.
            SetGameController();
        }

        /// <summary>
        /// New career, optionally in expansion mode. Teams must be assigned before Constructor and
        /// SetGameController read it.
        /// </summary>
        public Settings(LegacyTeam team, List<LegacyTeam> teams, bool expansion) : base(true)
        {
            Teams = teams;
            InitializeComponent();
            // Expansion is not read during construction; it only matters when the new-career
            // button is pressed.
            Expansion = expansion;
            Constructor(team);
            SetGameController();
        }

        /// <summary>
        /// Fantasy career. The original order is passed on unchanged to NewCareer.
        /// </summary>
        public Settings(LegacyTeam team, List<LegacyTeam> teams, List<LegacyTeam> originalFantasyOrder) : base(true)
        {
            Teams = teams;
            FantasyOriginalOrder = originalFantasyOrder;
            InitializeComponent();
            // Fantasy is not read during construction either; it only decides which NewCareer
            // overload Settings_Clicked calls.
            Fantasy = true;
            Constructor(team);
            SetGameController();
        }

        /// <summary>
        /// Challenge must be set before Constructor(team) so that the challenge overrides are
        /// applied to the new config.
        /// </summary>
        public Settings(LegacyChallenge challenge) : base(true)
        {
            // Teams is never assigned here, so the roster controller row is skipped and NewCareer
            // later receives null for the team list.
            InitializeComponent();
            Challenge = challenge;
            // The challenge supplies the team, so the button colours and sliders use the challenge
            // team's primary colour.
            Constructor(Challenge.Team);
            SetGameController();
        }

        /// <summary>
        /// Controller rows must follow the visible order of the menu items. Rows for Roster,
        /// Injuries and Account are added only when those items can be shown. Nothing is registered
        /// while a sub page has hidden mainLayout.
        /// </summary>
        void SetGameController()
        {
            // Only the vertical axis is used: y scrolls the main scroll view over xLayout, and x
            // is ignored.
            LeftThumbStick = (x, y) =>
            {
                LayoutFactory.ScrollViewScroll(sv, xLayout, y);
            };
            GameControllerArray.ScrollView = sv;
            // Clearing first matters because the back button calls this method again, and rows
            // would otherwise pile up on each return from a sub page.
            GameControllerArray.ClearRows();
            if (mainLayout.IsVisible)
            {
                // Each row holds a single label, so controller navigation moves vertically through
                // the category list.
                GameControllerArray.AddRow(new List<IGameController>() { lblGeneral });
                GameControllerArray.AddRow(new List<IGameController>() { lblPerformance });
                // Teams is only set by the new-career constructors; the roster row is skipped when
                // it is null.
                if (Teams != null)
                {
                    GameControllerArray.AddRow(new List<IGameController>() { lblRoster });
                }
                GameControllerArray.AddRow(new List<IGameController>() { lblNotification });
                GameControllerArray.AddRow(new List<IGameController>() { lblTrade });
                GameControllerArray.AddRow(new List<IGameController>() { lblFreeAgency });
                // settingInjuries is hidden in both challenge paths, so its row is dropped
                // whenever the entry cannot be seen.
                if (settingInjuries.IsVisible)
                {
                    GameControllerArray.AddRow(new List<IGameController>() { lblInjuries });
                }
                // In the shown code settingAccount is made visible only by the main-menu path, so
                // only that path gets the account row.
                if (settingAccount.IsVisible)
                {
                    GameControllerArray.AddRow(new List<IGameController>() { lblAccount });
                }
                GameControllerArray.AddRow(new List<IGameController>() { btnNewCareer });
                // Focus starts on the first row, General.
                GameControllerArray.SetActive(0, 0);
            }
        }

        /// <summary>
        /// Used for in-session settings. In game, the live league config is edited directly; from
        /// the main menu, the app-wide general config is edited.
        /// </summary>
        void Constructor()
        {
            // UserTeam comes from the base page, so in settings mode the colours follow the team
            // the user is currently managing.
            Team = UserTeam;
            Render();
            // Settings mode never starts a career, so the button is hidden here, and IsSetting
            // keeps it hidden when the back button runs.
            btnNewCareer.IsVisible = false;
            IsSetting = true;
            // The back button takes the team's primary colour as judged against the content
            // colour, and its text colour is derived from that background so the label stays
            // readable.
            btnBack.BackgroundColor = Controller.PrimaryColorFromBackground(UserTeam, Theme.ContentColor);
            btnBack.TextColor = Controller.GetTextColor(btnBack.BackgroundColor);
            btnBack.HorizontalOptions = LayoutOptions.FillAndExpand;
            // Referencing the live config, not a copy, means in-game changes take effect
            // immediately with no separate apply step.
            if (!IsMainMenu)
                Config = SportLeague.Instance.GameConfig;
            else
                Config = Controller.App.GeneralGameConfig;
            // Overwrites any challenge field with the league's current challenge.
            Challenge = SportLeague.Instance.Challenge;
            // Roster sources only apply when a league is built, so the roster entry and its
            // separator are hidden during a running game.
            if (!IsMainMenu)
            {
                settingsRoster.IsVisible = false;
                separatorRoster.IsVisible = false;
            }
            else
            {
                settingAccount.IsVisible = true;
            }
            Controller.App.SetContentWidth(xLayout);
            // The developer entry appears in dev mode or when the username equals the app name.
            settingDeveloper.IsVisible = Controller.App.DevMode || Controller.UserConfig.Username == SportLeague.Instance.APP_NAME;
            // A running challenge hides the injury entry in game as well, matching the new-career
            // challenge path.
            if (SportLeague.Instance.Challenge != null)
            {
                settingInjuries.IsVisible = false;
            }
        }

        /// <summary>
        /// New-career setup. Config is a copy of the general config, so choices made here do not
        /// change it.
        /// </summary>
        void Constructor(LegacyTeam team)
        {
            // The passed team, not UserTeam, drives every colour on this page during career setup.
            Team = team;
            Render();
            IsSetting = false;
            Config = new LegacyConfig(Controller.App.GeneralGameConfig);
            // Challenges fix these values, and GetSettingAction disables the matching controls so
            // they cannot be changed.
            if (Challenge != null)
            {
                Config.EditedPlayers = true;
                Config.CustomPlayer = false;
                Config.SalaryIncrease = 1;
                // A scoring of 2 puts the 0 to 4 scoring slider on its middle step.
                Config.Scoring = 2;
                // A salary demand of 1 is the middle step of the 0 to 2 salary demand slider.
                Config.SalaryDemand = 1;
                // The value 1.10f compares equal to the 1.1f literal in the trade page, so the
                // trade difficulty slider opens on step 1.
                Config.TradeDifficulty = 1.10f;
                Config.ForceTrade = false;
                Config.ForceSign = false;
                Config.Injury = true;
                // An injury frequency of 2 shows as slider step 1, through the minus-one offset on
                // the injury page.
                Config.InjuryFrequency = 2;
                // A KeepRetired of 0 shows as "Don't keep" in the retired players dropdown.
                Config.KeepRetired = 0;
                Config.RookieGenerationFactor = 3;
                Config.ProspectProgression = 0;
                Config.SalaryCap = true;
                Config.StaffCapDisabled = false;
            }
            // Non-Pro careers always start with a DayTime of 300, matching the locked
            // simulation-speed slider.
            if (!Controller.App.Pro)
            {
                Config.DayTime = 300;
            }
            // IsSetting was just set to false, so the new-career button is always visible in this
            // path.
            btnNewCareer.IsVisible = !IsSetting;
            btnNewCareer.BackgroundColor = Controller.PrimaryColorFromBackground(team, Theme.ContentColor);
            btnNewCareer.TextColor = Controller.GetTextColor(btnNewCareer.BackgroundColor);
            btnNewCareer.HorizontalOptions = LayoutOptions.FillAndExpand;
            // Only this overload wires the click handler, so the button starts a career only in
            // new-career modes.
            btnNewCareer.OnClick = Settings_Clicked;
            btnBack.BackgroundColor = Controller.PrimaryColorFromBackground(team, Theme.ContentColor);
            btnBack.TextColor = Controller.GetTextColor(btnBack.BackgroundColor);
            btnBack.HorizontalOptions = LayoutOptions.FillAndExpand;
            Controller.App.SetContentWidth(xLayout);
            settingDeveloper.IsVisible = Controller.App.DevMode || Controller.UserConfig.Username == SportLeague.Instance.APP_NAME;
            // Roster and injury entries are hidden for challenges, because the overrides above
            // already fix those values.
            if (Challenge != null)
            {
                settingsRoster.IsVisible = false;
                settingInjuries.IsVisible = false;
            }
            // Gestures are re-enabled for this page so that back swipes work during career setup.
            Controller.IsGestureEnabled(true, this);
        }

        /// <summary>
        /// The waiting popup is shown before NewCareer and removed after it returns, so it covers
        /// the career generation.
        /// </summary>
        async void Settings_Clicked()
        {  
            // The popup is awaited, so it is on screen before career generation begins.
            await PopupNavigation.Instance.PushAsync(new WaitingNotification("Please wait..."), true);
            // The fantasy overload gets the original fantasy order. The other overload gets the
            // expansion flag and the challenge, which is null outside challenge mode.
            if (Fantasy)
                Controller.NewCareer(Team, Teams, Config, FantasyOriginalOrder);
            else
                Controller.NewCareer(Team, Teams, Config, Expansion, Challenge);
            await PopupNavigation.Instance.PopAsync(true);
        }

        /// <summary>
        /// Repaints the category list from the current Theme. The theme switch calls it again so
        /// that a theme change shows on this page without rebuilding it.
        /// </summary>
        public override void SetColors()
        {
            xLayout.BackgroundColor = Theme.ItemColor;
            sv.BackgroundColor = Theme.ItemColor;
            lblGeneral.TextColor = Theme.MainTextColor;
            lblPerformance.TextColor = Theme.MainTextColor;
            lblRoster.TextColor = Theme.MainTextColor;
            lblNotification.TextColor = Theme.MainTextColor;
            lblTrade.TextColor = Theme.MainTextColor;
            lblFreeAgency.TextColor = Theme.MainTextColor;
            lblAccount.TextColor = Theme.MainTextColor;
            lblInjuries.TextColor = Theme.MainTextColor;
            lblDev.TextColor = Theme.MainTextColor;
            settingGeneral.BackgroundColor = Theme.ItemColor;
            settingPerformance.BackgroundColor = Theme.ItemColor;
            settingsRoster.BackgroundColor = Theme.ItemColor;
            settingAccount.BackgroundColor = Theme.ItemColor;
            settingNotification.BackgroundColor = Theme.ItemColor;
            settingTrade.BackgroundColor = Theme.ItemColor;
            settingFreeAgency.BackgroundColor = Theme.ItemColor;
            settingInjuries.BackgroundColor = Theme.ItemColor;
            settingDeveloper.BackgroundColor = Theme.ItemColor;

            // Separators and icon borders share Theme.SeparatorColor, while icon backgrounds use
            // Theme.BinaryColor.
            separatorGeneral.BackgroundColor = Theme.SeparatorColor;
            separatorPerformance.BackgroundColor = Theme.SeparatorColor;
            separatorRoster.BackgroundColor = Theme.SeparatorColor;
            separatorNotification.BackgroundColor = Theme.SeparatorColor;
            separatorTrade.BackgroundColor = Theme.SeparatorColor;
            separatorFreeAgency.BackgroundColor = Theme.SeparatorColor;
            separatorInjuries.BackgroundColor = Theme.SeparatorColor;
            separatorDeveloper.BackgroundColor = Theme.SeparatorColor;
            separatorAccount.BackgroundColor = Theme.SeparatorColor;
            imgGeneral.BackgroundColor = Theme.BinaryColor;
            imgPerformance.BackgroundColor = Theme.BinaryColor;
            imgRoster.BackgroundColor = Theme.BinaryColor;
            imgNotification.BackgroundColor = Theme.BinaryColor;
            imgTrade.BackgroundColor = Theme.BinaryColor;
            imgFreeAgency.BackgroundColor = Theme.BinaryColor;
            imgInjury.BackgroundColor = Theme.BinaryColor;
            imgAccount.BackgroundColor = Theme.BinaryColor;
            imgDeveloper.BackgroundColor = Theme.BinaryColor;
            imgGeneral.BorderColor = Theme.SeparatorColor;
            imgPerformance.BorderColor = Theme.SeparatorColor;
            imgNotification.BorderColor = Theme.SeparatorColor;
            imgRoster.BorderColor = Theme.SeparatorColor;
            imgTrade.BorderColor = Theme.SeparatorColor;
            imgFreeAgency.BorderColor = Theme.SeparatorColor;
            imgInjury.BorderColor = Theme.SeparatorColor;
            imgAccount.BorderColor = Theme.SeparatorColor;
            imgDeveloper.BorderColor = Theme.SeparatorColor;
        }

        /// <summary>
        /// The title is also passed to Controller.SetTitle, so the shared title bar shows
        /// "Settings".
        /// </summary>
        public override void SetText()
        {
            Title = "Settings";
            Controller.SetTitle(Title);
        }

        public override void SetImages()
        {
        }

        /// <summary>
        /// Each category can be opened two ways: by the tap gesture on its row container, and by
        /// its label's OnClick. The labels are the items SetGameController registers as controller
        /// rows.
        /// </summary>
        public override void SetGestures()
        {
            // The indexes passed here must match the branches in GetSetting: 0 General, 1
            // Performance, 2 Roster, 3 Notification, 4 Trade, 5 Free Agency, 6 Injuries and 7
            // Developer.
            settingGeneral.GestureRecognizers.Add(GetGesture(0));
            lblGeneral.OnClick = () =>
            {
                GetSettingAction(0);
            };
            settingPerformance.GestureRecognizers.Add(GetGesture(1));
            lblPerformance.OnClick = () =>
            {
                GetSettingAction(1);
            };
            settingsRoster.GestureRecognizers.Add(GetGesture(2));
            lblRoster.OnClick = () =>
            {
                GetSettingAction(2);
            };
            settingNotification.GestureRecognizers.Add(GetGesture(3));
            lblNotification.OnClick = () =>
            {
                GetSettingAction(3);
            };
            settingTrade.GestureRecognizers.Add(GetGesture(4));
            lblTrade.OnClick = () =>
            {
                GetSettingAction(4);
            };
            settingFreeAgency.GestureRecognizers.Add(GetGesture(5));
            lblFreeAgency.OnClick = () =>
            {
                GetSettingAction(5);
            };
            settingInjuries.GestureRecognizers.Add(GetGesture(6));
            lblInjuries.OnClick = () =>
            {
                GetSettingAction(6);
            };
            settingDeveloper.GestureRecognizers.Add(GetGesture(7));
            lblDev.OnClick = () =>
            {
                GetSettingAction(7);
            };
            // Index 8 has no branch of its own in GetSetting and reaches the account page through
            // the final else.
            settingAccount.GestureRecognizers.Add(GetGesture(8));
            lblAccount.OnClick = () =>
            {
                GetSettingAction(8);
            };
            // Restores the main list after it has been hidden. The new-career button reappears
            // only outside settings mode, and the controller rows are rebuilt for the visible
            // items.
            btnBack.OnClick = () =>
            {
                Controller.IsGestureEnabled(true, this);
                // The back button hides itself once the main list is showing again.
                btnBack.IsVisible = false;
                btnNewCareer.IsVisible = !IsSetting;
                mainLayout.IsVisible = true;
                SetGameController();
            };
        }

        /// <summary>
        /// Each tap recognizer captures its own index, so the rows and their labels open the same
        /// page.
        /// </summary>
        TapGestureRecognizer GetGesture(int index)
        {
            TapGestureRecognizer gesture = new TapGestureRecognizer();
            gesture.Tapped += (s, e) =>
            {
                GetSettingAction(index);
            };
            return gesture;
        }

        /// <summary>
        /// Builds the chosen sub page in its own scroll view and pushes it as a separate page.
        /// </summary>
        void GetSettingAction(int index)
        {
            // This local sv hides the page's own sv field, so each sub page gets its own scroll
            // view and the main list's scroll position is left untouched.
            ScrollView sv = new ScrollView
            {
                Orientation = ScrollOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Besides returning the layout and its controller rows, GetSetting assigns the
            // SettingItem fields for that page, which the challenge locks below rely on.
            var settings = GetSetting(index);
            sv.Content = settings.Item1;
            // Items are created only when their page is built, so fields for other pages may still
            // be null; hence the ?. calls. Disabling runs after GetSetting so it applies to the
            // freshly built items.
            if (Challenge != null)
            {
                // For example, with a challenge, opening the General page disables its salary cap
                // increase, scoring, playoffs, draft class, prospect, salary cap and staff cap
                // items; items from pages that have not been built stay null and are skipped.
                salaryCapIncrease?.Disable();
                leagueScoring?.Disable();
                playoffsDifficulty?.Disable();
                tradeDifficulty?.Disable();
                forceTrade?.Disable();
                forceSign?.Disable();
                keepRetired?.Disable();
                prospectProgression?.Disable();
                rookieGeneration?.Disable();
                salaryCap?.Disable();
                staffCap?.Disable();
                salaryDemand?.Disable();
            }
            // The sub page is a GenericView that wraps the new scroll view under the same
            // "Settings" title.
            var t = new GenericView("Settings", sv, true);
            t.OnAppearingAction = () =>
            {
                // Team may be null; the toolbar colour is only changed when a team exists.
                if (Team != null)
                {
                    Controller.SetToolbarColor(Controller.GetPrimaryColor(Team));
                }
            };
            t.OnDisapearingAction = () =>
            {
                // On the main menu, Config is the app-wide general config and is written to local
                // storage whenever a sub page closes. In-game and new-career configs are not saved
                // here.
                if (IsMainMenu)
                    LegacySaveUtil.SaveConfig(Config, PCLStorage.FileSystem.Current.LocalStorage.Path);
            };
            // The sub page scrolls its own scroll view over its own layout, mirroring how the main
            // page uses its thumbstick.
            t.LeftThumbStick = (x, y) =>
            {
                LayoutFactory.ScrollViewScroll(sv, settings.Item1, y);
            };
            // The sub page's controller array must know its scroll view so that controller
            // navigation scrolls it.
            settings.Item2.ScrollView = sv;
            t.SetGameController(settings.Item2);
            // Pushing a separate page leaves this page underneath, so OnAppearing runs again and
            // restores the toolbar colour when the user goes back.
            Controller.Push(t, true);
        }

        (StackLayout, GameControllerArray) GetSetting(int index)
        {
            // Indexes match the ones wired in SetGestures. Any index other than 0 to 7 opens the
            // account page.
            if (index == 0)
            {
                return GetGeneralSettings();
            }
            else if (index == 1)
            {
                return GetPerformanceSettings();
            }
            else if (index == 2)
            {
                return GetRosterSettings();
            }
            else if (index == 3)
            {
                return GetNotificationSettings();
            }
            else if (index == 4)
            {
                return GetTradeSettings();
            }
            else if (index == 5)
            {
                return GetFreeAgentSettings();
            }
            else if (index == 6)
            {
                return GetInjurySettings();
            }
            else if (index == 7)
            {
                return GetDeveloperSettings();
            }
            else
            {
                return GetAccountSetting();
            }
        }

        (StackLayout, GameControllerArray) GetGeneralSettings()
        {
            // Builds the General page. Every item starts from the current Config value, or the
            // theme, and writes changes back through its callback. The array collects the
            // controller rows, and the StackLayout collects the visible children.
            GameControllerArray array = new GameControllerArray();
            StackLayout settings = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Padding = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Theme.ItemColor
            };
            // Across this file, the third constructor flag is set for switch items, the fourth for
            // sliders, the fifth for dropdowns and the sixth for the text field. A row with all
            // four false only displays its description.
            autosave = new SettingItem("Autosave", "Frequency of autosave", false, false, true, false);
            // Choosing "Every 3 Month", for example, sets AutoSave to true and AutoSaveFrequency
            // to 3. Choosing "Disabled" only clears AutoSave and leaves the stored frequency as it
            // was.
            autosave.SetDropDown(new List<string>() { "Disabled", "Every 4 Month", "Every 3 Month", "Every 2 Month", "Every Month" }, (o) =>
            {
                // The dropdown callback passes an object array whose element 1 holds the chosen
                // label. The comparisons below must match the list strings exactly.
                string value = (string)((object[])(o))[1];
                if (value == "Disabled")
                {
                    Config.AutoSave = false;
                }
                else if (value == "Every Month")
                {
                    Config.AutoSave = true;
                    Config.AutoSaveFrequency = 1;
                }
                else if (value == "Every 4 Month")
                {
                    Config.AutoSave = true;
                    Config.AutoSaveFrequency = 4;
                }
                else if (value == "Every 3 Month")
                {
                    Config.AutoSave = true;
                    Config.AutoSaveFrequency = 3;
                }
                else if (value == "Every 2 Month")
                {
                    Config.AutoSave = true;
                    Config.AutoSaveFrequency = 2;
                }
            });

            if (!Config.AutoSave)
            {
                autosave.SetParameter("Disabled");
            }
            else
            {
                // A frequency of 0 while autosave is on is treated as every 4 months and written
                // back to Config before the dropdown is set.
                if (Config.AutoSaveFrequency == 0)
                    Config.AutoSaveFrequency = 4;
                // Frequencies other than 2, 3 and 4, such as 1 or 6, reach the last branch and are
                // shown as "Every Month".
                if (Config.AutoSaveFrequency == 4)
                {
                    autosave.SetParameter("Every 4 Month");
                }
                else if (Config.AutoSaveFrequency == 3)
                {
                    autosave.SetParameter("Every 3 Month");
                }
                else if (Config.AutoSaveFrequency == 2)
                {
                    autosave.SetParameter("Every 2 Month");
                }
                else
                {
                    autosave.SetParameter("Every Month");
                }
            }

            settings.Children.Add(autosave);
            array.AddRow(new List<IGameController>() { autosave });
            // Both variables are declared before the theme handler so that its closure can use
            // them. Because the closure captures the variables rather than their values, it sees
            // the items assigned later in this method, and unlimitedSeason stays null for Pro
            // users.
            SettingItem unlimitedSeason = null;
            SettingItem usageTime = null;
            // The theme is stored in the user config, not in Config, which is why the handler
            // saves the app config.
            SettingItem theme = new SettingItem("Dark Theme", "", true, false, false, false);
            // The switch starts from Controller.Theme, not from any Config field, so it reflects
            // the theme currently in use.
            theme.SetParameter(Controller.Theme.IsDarkTheme);
            // Switching the theme recolours this page and every item built so far; unbuilt items
            // are null and are skipped.
            theme.OnSwitchToggled = (isToggled) =>
            {
                if (isToggled)
                {
                    // Both themes are built with the app's IsSmall flag, so sizing follows the
                    // device whichever theme is chosen.
                    Controller.SetTheme(new DarkTheme(Controller.App.IsSmall));
                }
                else
                {
                    Controller.SetTheme(new LightTheme(Controller.App.IsSmall));
                }
                SetColors();
                // SetColors repaints this page, and UpdatePageColor asks the app to repaint the
                // rest of its pages.
                Controller.App.UpdatePageColor();
                autosave.SetColors();
                theme.SetColors();
                generatedNames?.SetColors();
                imperialSystem?.SetColors();
                minorLeague?.SetColors();
                pointSystem?.SetColors();
                managerName?.SetColors();
                unlimitedSeason?.SetColors();
                simulationSpeed?.SetColors();
                staffCap?.SetColors();
                staticSalaryCap?.SetColors();
                leagueScoring?.SetColors();
                playoffsDifficulty?.SetColors();
                sounds?.SetColors();
                salaryCapIncrease?.SetColors();
                usageTime?.SetColors();
                salaryCap?.SetColors();
                rookieGeneration?.SetColors();
                prospectProgression?.SetColors();
                managerName?.SetColors();
                imgGeneral.SetColors();
                imgPerformance.SetColors();
                imgRoster.SetColors();
                imgNotification.SetColors();
                imgTrade.SetColors();
                imgFreeAgency.SetColors();
                imgInjury.SetColors();
                imgAccount?.SetColors();
                imgDeveloper.SetColors();
                LegacySaveUtil.SaveAppConfig(Controller.UserConfig.Stringify(), PCLStorage.FileSystem.Current.LocalStorage.Path);
            };
            settings.Children.Add(theme);
            array.AddRow(new List<IGameController>() { theme });
            // The imperial flag is stored in Config, so in game it changes the live league's units
            // immediately.
            imperialSystem = new SettingItem("Imperial System", "Use the imperial system for height and weight", true, false, false, false);
            imperialSystem.SetParameter(Config.ImperialSystem);
            imperialSystem.OnSwitchToggled = (isToggled) =>
            {
                Config.ImperialSystem = isToggled;
            };
            settings.Children.Add(imperialSystem);
            array.AddRow(new List<IGameController>() { imperialSystem });
            // Items that only matter when a league is created are shown for new careers and on the
            // main menu, not inside a running game.
            if (!IsSetting || IsMainMenu)
            {
                // The generated-names switch writes Config.GeneratedNames directly.
                generatedNames = new SettingItem("Generated Names", "Use random names", true, false, false, false);
                generatedNames.SetParameter(Config.GeneratedNames);
                generatedNames.OnSwitchToggled = (isToggled) =>
                {
                    Config.GeneratedNames = isToggled;
                };
                settings.Children.Add(generatedNames);
                array.AddRow(new List<IGameController>() { generatedNames });
                minorLeague = new SettingItem("Minor League", "Add a second league", true, false, false, false);
                minorLeague.SetPro();
                minorLeague.SetParameter(Config.MinorLeague);
                minorLeague.OnSwitchToggled = (isToggled) =>
                {
                    Config.MinorLeague = isToggled;
                };

                pointSystem = new SettingItem("Point System", "Choose the points system used", false, false, true, false);
                // Stored value 0 means "2-1-0" and 1 means "3-2-1-0". Any other stored value makes
                // no SetParameter call below, leaving the dropdown without a selection.
                pointSystem.SetDropDown(new List<string>() { "2-1-0", "3-2-1-0" }, (o) =>
                {
                    string value = (string)((object[])(o))[1];
                    if (value == "2-1-0")
                    {
                        Config.PointSystem = 0;
                    }
                    else if (value == "3-2-1-0")
                    {
                        Config.PointSystem = 1;
                    }
                });

                if (Config.PointSystem == 0)
                {
                    pointSystem.SetParameter("2-1-0");
                }
                else if (Config.PointSystem == 1)
                {
                    pointSystem.SetParameter("3-2-1-0");
                }

                // The salary cap switch writes Config.SalaryCap; a challenge forces it to true and
                // locks the switch.
                salaryCap = new SettingItem("Salary Cap", "Play with a maximum salary cap", true, false, false, false);
                salaryCap.SetParameter(Config.SalaryCap);
                salaryCap.SetPro();
                salaryCap.OnSwitchToggled = (isToggled) =>
                {
                    Config.SalaryCap = isToggled;
                };
                settings.Children.Add(salaryCap);
                array.AddRow(new List<IGameController>() { salaryCap });
            }
            // Sounds is a plain boolean; the description notes it only applies when a controller
            // is connected.
            sounds = new SettingItem("Sounds", "Only when a controller is connected", true, false, false, false);
            sounds.SetParameter(Config.Sounds);
            sounds.OnSwitchToggled = (isToggled) =>
            {
                Config.Sounds = isToggled;
            };
            staffCap = new SettingItem("Staff Salary Cap", "Enable or disable the staff salary cap", true, false, false, false);
            // The stored flag is negative (StaffCapDisabled), so the switch shows and saves its
            // inverse.
            staffCap.SetParameter(!Config.StaffCapDisabled);
            staffCap.OnSwitchToggled = (isToggled) =>
            {
                Config.StaffCapDisabled = !isToggled;
                // The staff cap switches between 7,500,000 when the cap is enabled and 80,000,000
                // when it is disabled. This is written straight to the running league instance,
                // not only to Config.
                SportLeague.Instance.MAX_STAFF_CAP = isToggled ? 7500000 : 80000000;
            };
            staffCap.SetPro();
            settings.Children.Add(staffCap);
            // This switch writes only Config.StaticSalaryCap and touches nothing else.
            staticSalaryCap = new SettingItem("Static Salary Cap", "When on, salaries decrease each year and the salary cap remains unchanged", true, false, false, false);
            staticSalaryCap.SetParameter(Config.StaticSalaryCap);
            staticSalaryCap.SetPro();
            staticSalaryCap.OnSwitchToggled = (isToggled) =>
            {
                Config.StaticSalaryCap = isToggled;
            };
            settings.Children.Add(staticSalaryCap);
            if (!Controller.App.Pro)
            {
                unlimitedSeason = new SettingItem("Unlimited Season", SportLeague.Instance.APP_NAME + " PRO lets you play an unlimited number of seasons", true, false, false, false);
                // The switch always opens in the off position, whatever Config holds.
                unlimitedSeason.SetParameter(false);
                unlimitedSeason.OnSwitchToggled = (isToggled) =>
                {
                    Config.GeneratedNames = isToggled;
                };
                unlimitedSeason.SetPro();
                settings.Children.Add(unlimitedSeason);
            }
            simulationSpeed = new SettingItem("Simulation Speed", "", false, true, false, false);
            // Sliders are coloured with the team's primary colour against the content colour, like
            // the buttons.
            simulationSpeed.SetSlider("Slow", "Fast", 5, Controller.PrimaryColorFromBackground(Team, Theme.ContentColor));
            // A stored DayTime of 0, the fastest setting, places the slider on step 5.
            simulationSpeed.SetPro();
            // Inverse of (5 - index) * 100. A DayTime of 300 shows as step 2.
            simulationSpeed.SetParameter(5 - (Config.DayTime / 100));
            // Non-Pro users are pinned to the default speed, scoring and salary increase. This
            // overwrites any stored values each time the page is built.
            if (!Controller.App.Pro)
            {
                // This second SetParameter replaces the position set just above, so non-Pro users
                // always see step 2.
                simulationSpeed.SetParameter(2);
                Config.DayTime = 300;
                Config.Scoring = 2;
                Config.SalaryIncrease = 1;
            }
            simulationSpeed.OnSliderMoved = (index) =>
            {
                // Steps 0 to 5 map DayTime to 500 down to 0, so "Fast" gives the shortest day.
                // Step 2 is 300, the value forced for non-Pro users.
                Config.DayTime = ((5 - index) * 100);
            };
            array.AddRow(new List<IGameController>() { staffCap });
            array.AddRow(new List<IGameController>() { staticSalaryCap });
            array.AddRow(new List<IGameController>() { simulationSpeed });
            // The scoring slider index is stored as is: steps 0 to 4 become Scoring 0 to 4, with
            // no conversion either way.
            leagueScoring = new SettingItem("Scoring", "", false, true, false, false);
            leagueScoring.SetSlider("Low", "High", 4, Controller.PrimaryColorFromBackground(Team, Theme.ContentColor));
            leagueScoring.SetPro();
            leagueScoring.SetParameter(Config.Scoring);
            leagueScoring.OnSliderMoved = (index) =>
            {
                Config.Scoring = index;
            };
            array.AddRow(new List<IGameController>() { leagueScoring });
            // Parity is stored as a float, so the odd steps 1 and 3 give the in-between values 2.5
            // and 1.5.
            playoffsDifficulty = new SettingItem("Playoffs Parity", "Low parity gives more chance to high overall teams", false, true, false, false);
            playoffsDifficulty.SetSlider("Low", "Normal", 4, Controller.PrimaryColorFromBackground(Team, Theme.ContentColor));
            playoffsDifficulty.SetPro();
            // Inverse of the slider mapping below. A PlayoffsDifficulty of 1 puts the slider at 4
            // ("Normal"), and 3 puts it at 0 ("Low").
            playoffsDifficulty.SetParameter(4 - (2 * (Config.PlayoffsDifficulty - 1)));
            playoffsDifficulty.OnSliderMoved = (index) =>
            {
                // Maps slider index to a parity value: index 0 gives 3, index 2 gives 2 and index
                // 4 gives 1. It is the inverse of the SetParameter formula above, so the two must
                // be changed together.
                Config.PlayoffsDifficulty = 4 - ((index / 2f) + 1);
            };
            salaryCapIncrease = new SettingItem("Salary Cap Increase", "Control the league salary cap increase", false, true, false, false);
            // This slider has three steps, 0 to 2, matching the three factors of its mapping.
            salaryCapIncrease.SetSlider("Low", "High", 2, Controller.PrimaryColorFromBackground(Team, Theme.ContentColor));
            salaryCapIncrease.SetPro();
            // Reverses 0.3 * index + 0.7. The challenge default of 1 maps back to the middle step.
            salaryCapIncrease.SetParameter((Config.SalaryIncrease - 0.7f) / 0.3f);
            salaryCapIncrease.OnSliderMoved = (index) =>
            {
                // Slider steps 0, 1 and 2 give salary increase factors of 0.7, 1.0 and 1.3. The
                // SetParameter above reverses this, so 1.0 shows as step 1.
                Config.SalaryIncrease = 0.3f * (float)index + 0.7f;
            };
            array.AddRow(new List<IGameController>() { salaryCapIncrease });
            rookieGeneration = new SettingItem("Draft Class Quality", "", false, true, false, false);
            // Five is the top step, so the draft slider covers steps 0 to 5, six factors in all.
            rookieGeneration.SetSlider("Low", "High", 5, Controller.PrimaryColorFromBackground(Team, Theme.ContentColor));
            rookieGeneration.SetPro();
            // Inverse of index * 6 - 15. A factor of 3 gives (3 + 15) / 6 = 3.
            rookieGeneration.SetParameter((Config.RookieGenerationFactor + 15) / 6);
            rookieGeneration.OnSliderMoved = (index) =>
            {
                // Steps 0 to 5 map to factors -15, -9, -3, 3, 9 and 15. The challenge override of
                // 3 is step 3.
                Config.RookieGenerationFactor = (index * 6) - 15;
            };
            array.AddRow(new List<IGameController>() { rookieGeneration });
            prospectProgression = new SettingItem("Prospect Development", "Control the likelihood of prospects reaching their potential", false, true, false, false);
            // Four is the top step, so this slider runs from 0 to 4.
            prospectProgression.SetSlider("Low", "High", 4, Controller.PrimaryColorFromBackground(Team, Theme.ContentColor));
            prospectProgression.SetPro();
            // Inverse of 5 * (index - 2). A ProspectProgression of 0 shows as step 2.
            prospectProgression.SetParameter(2 + (Config.ProspectProgression / 5));
            prospectProgression.OnSliderMoved = (index) =>
            {
                // Steps 0 to 4 map to -10, -5, 0, 5 and 10, so the middle step 2 is the neutral
                // value 0 that challenges force.
                Config.ProspectProgression = 5 * (index - 2);
            };
            array.AddRow(new List<IGameController>() { prospectProgression });
            array.AddRow(new List<IGameController>() { sounds });
            // GetActiveTime is treated as milliseconds and converted to a TimeSpan so it can be
            // split into days, hours and minutes.
            var t = TimeSpan.FromMilliseconds(Controller.App.GetActiveTime());
            // Whole days are folded into the hour count, so 1 day and 3 hours displays as
            // "27h:MM".
            int hoursPlayed = (t.Days * 24) + t.Hours;
            // D2 pads to at least two digits, so 5 hours and 7 minutes shows as "05h:07m"; values
            // of 100 hours or more print all their digits.
            string formattedTime = string.Format("{0:D2}h:{1:D2}m", hoursPlayed, t.Minutes);
            // The played time is computed once, when the page is built, and is a display-only row
            // with no controller row.
            usageTime = new SettingItem("Time Played", formattedTime, false, false, false, false);

            // The manager name is the text-field item, and every change is written to
            // Config.ManagerName immediately, with no separate confirm step.
            managerName = new SettingItem("Manager Name", "", false, false, false, true);
            managerName.SetText(Config.ManagerName);
            managerName.OnTextChanged = (text) =>
            {
                Config.ManagerName = text;
            };
            array.AddRow(new List<IGameController>() { managerName });
            // These children are added after the switches, so the sliders, sounds, name and time
            // rows appear at the bottom of the page.
            settings.Children.Add(simulationSpeed);
            settings.Children.Add(leagueScoring);
            settings.Children.Add(salaryCapIncrease);
            settings.Children.Add(rookieGeneration);
            settings.Children.Add(prospectProgression);
            settings.Children.Add(sounds);
            settings.Children.Add(managerName);
            settings.Children.Add(usageTime);
            return (settings, array);
        }

        (StackLayout, GameControllerArray) GetNotificationSettings()
        {
            // Builds the Notification page, where each switch mirrors one boolean notification
            // flag in Config.
            GameControllerArray array = new GameControllerArray();
            StackLayout settings = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Padding = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Theme.ItemColor
            };
            // Reminder notifications map to the general Config.Notifications flag rather than a
            // reminder-specific one.
            reminderNotification = new SettingItem("Reminder Notification", "Enable or disable reminder notifications", true, false, false, false);
            reminderNotification.SetParameter(Config.Notifications);
            reminderNotification.OnSwitchToggled = (isToggled) =>
            {
                Config.Notifications = isToggled;
            };
            contractNotification = new SettingItem("Contract Notification", "Enable or disable contract notifications", true, false, false, false);
            contractNotification.SetParameter(Config.ContractNotifications);
            contractNotification.OnSwitchToggled = (isToggled) =>
            {
                Config.ContractNotifications = isToggled;
            };
            injuryNotification = new SettingItem("Injury Notification", "Enable or disable injury notifications", true, false, false, false);
            injuryNotification.SetParameter(Config.InjuryNotifications);
            injuryNotification.OnSwitchToggled = (isToggled) =>
            {
                Config.InjuryNotifications = isToggled;
            };
            // Minor league injury notifications are stored in Config.MinorInjuryNotifications.
            recoveryNotification = new SettingItem("Minor Injury Notification", "Enable or disable minor league injury notifications", true, false, false, false);
            recoveryNotification.SetParameter(Config.MinorInjuryNotifications);
            recoveryNotification.OnSwitchToggled = (isToggled) =>
            {
                Config.MinorInjuryNotifications = isToggled;
            };
            championNotification = new SettingItem("Champion Notification", "Get notified when a team wins the championship", true, false, false, false);
            championNotification.SetParameter(Config.ChampionNotifications);
            championNotification.OnSwitchToggled = (isToggled) =>
            {
                Config.ChampionNotifications = isToggled;
            };
            settings.Children.Add(reminderNotification);
            settings.Children.Add(contractNotification);
            settings.Children.Add(injuryNotification);
            settings.Children.Add(championNotification);
            array.AddRow(new List<IGameController>() { reminderNotification });
            array.AddRow(new List<IGameController>() { contractNotification });
            array.AddRow(new List<IGameController>() { injuryNotification });
            array.AddRow(new List<IGameController>() { championNotification });
            return (settings, array);
        }

        (StackLayout, GameControllerArray) GetPerformanceSettings()
        {
            // Builds the Performance page: the historical stats switch, the detailed list flag and
            // how long retired players are kept.
            StackLayout settings = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Padding = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Theme.ItemColor
            };
            GameControllerArray array = new GameControllerArray();
            // Historical stats are only offered when a league is being set up.
            if (!IsSetting || IsMainMenu)
            {
                enableStats = new SettingItem("Use Historical Stats", "Enable or disable historical stats", true, false, false, false);
                enableStats.SetParameter(Config.EnableStats);
                enableStats.OnSwitchToggled = (isToggled) =>
                {
                    Config.EnableStats = isToggled;
                };
                settings.Children.Add(enableStats);
                array.AddRow(new List<IGameController>() { enableStats });
            }
            // Detailed lists are controlled by Config.DetailedList.
            detailedList = new SettingItem("Detailed List", "Control the amount of detail in lists", true, false, false, false);
            detailedList.SetParameter(Config.DetailedList);
            detailedList.OnSwitchToggled = (isToggled) =>
            {
                Config.DetailedList = isToggled;
            };
            keepRetired = new SettingItem("Retired Players", "Decide how long you want to keep retired players data", false, false, true, false);
            // The dropdown labels map to KeepRetired values: "Infinite" is -1, the year labels are
            // their numbers (40, 20, 10, 5), and "Don't keep" is 0.
            keepRetired.SetDropDown(new List<string>() { "Infinite", "40 years", "20 years", "10 years", "5 years", "Don't keep" }, (o) =>
            {
                string value = (string)((object[])(o))[1];
                // "Infinite" is stored as -1 and "Don't keep" as 0. Any unknown label falls to 0.
                if (value == "Infinite")
                {
                    Config.KeepRetired = -1;
                }
                else if (value == "40 years")
                {
                    Config.KeepRetired = 40;
                }
                else if (value == "20 years")
                {
                    Config.KeepRetired = 20;
                }
                else if (value == "10 years")
                {
                    Config.KeepRetired = 10;
                }
                else if (value == "5 years")
                {
                    Config.KeepRetired = 5;
                }
                else
                {
                    Config.KeepRetired = 0;
                }
            });

            // Any stored value other than the listed ones is shown as "Don't keep".
            if (Config.KeepRetired == -1)
            {
                keepRetired.SetParameter("Infinite");
            }
            else if (Config.KeepRetired == 40)
            {
                keepRetired.SetParameter("40 years");
            }
            else if (Config.KeepRetired == 20)
            {
                keepRetired.SetParameter("20 years");
            }
            else if (Config.KeepRetired == 10)
            {
                keepRetired.SetParameter("10 years");
            }
            else if (Config.KeepRetired == 5)
            {
                keepRetired.SetParameter("5 years");
            }
            else
            {
                keepRetired.SetParameter("Don't keep");
            }
            settings.Children.Add(keepRetired);
            array.AddRow(new List<IGameController>() { keepRetired });
            return (settings, array);
        }

        (StackLayout, GameControllerArray) GetRosterSettings()
        {
            // Builds the Roster page with the edited-players and created-players switches; a
            // challenge fixes both values and hides this entry.
            GameControllerArray array = new GameControllerArray();
            StackLayout settings = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Padding = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Theme.ItemColor
            };
            // Roster sources are only offered when a league is being set up; inside a running game
            // this page is empty.
            if (!IsSetting || IsMainMenu)
            {
                // The "Edited Players" switch is stored as Config.EditedPlayers, which challenges
                // force to true.
                defaultRoster = new SettingItem("Edited Players", "Use edited players", true, false, false, false);
                defaultRoster.SetParameter(Config.EditedPlayers);
                defaultRoster.SetPro();
                defaultRoster.OnSwitchToggled = (isToggled) =>
                {
                    Config.EditedPlayers = isToggled;
                };
                // The "Created Players" switch is stored as Config.CustomPlayer, which challenges
                // force to false.
                createdPlayer = new SettingItem("Created Players", "Use created players", true, false, false, false);
                createdPlayer.SetParameter(Config.CustomPlayer);
                createdPlayer.SetPro();
                createdPlayer.OnSwitchToggled = (isToggled) =>
                {
                    Config.CustomPlayer = isToggled;
                };
                settings.Children.Add(defaultRoster);
                settings.Children.Add(createdPlayer);
                array.AddRow(new List<IGameController>() { defaultRoster });
                array.AddRow(new List<IGameController>() { createdPlayer });
            }
            return (settings, array);
        }

        (StackLayout, GameControllerArray) GetTradeSettings()
        {
            // Builds the Trade page: AI offers, assistant trading, forced acceptance, lineup
            // updates, hidden values, confirmation and the difficulty slider.
            GameControllerArray array = new GameControllerArray();
            StackLayout settings = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Padding = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Theme.ItemColor
            };
            // Trade Alert turns the AI's trade offers on or off through Config.TradeAlert.
            tradeAlert = new SettingItem("Trade Alert", "Enable or disable AI trade offers", true, false, false, false);
            tradeAlert.SetParameter(Config.TradeAlert);
            tradeAlert.OnSwitchToggled = (isToggled) =>
            {
                Config.TradeAlert = isToggled;
            };
            array.AddRow(new List<IGameController>() { tradeAlert });
            autoTrade = new SettingItem("Auto Trade", "Let your assistant gm trade for you", true, false, false, false);
            autoTrade.SetParameter(Config.AutoTrade);
            autoTrade.SetPro();
            autoTrade.OnSwitchToggled = (isToggled) =>
            {
                Config.AutoTrade = isToggled;
            };
            array.AddRow(new List<IGameController>() { autoTrade });
            // Force Trade is forced off and locked during a challenge.
            forceTrade = new SettingItem("Force Trade", "Force the AI to accept any trade", true, false, false, false);
            forceTrade.SetParameter(Config.ForceTrade);
            forceTrade.SetPro();
            forceTrade.OnSwitchToggled = (isToggled) =>
            {
                Config.ForceTrade = isToggled;
            };
            array.AddRow(new List<IGameController>() { forceTrade });
            hideValue = new SettingItem("Hide Value", "Hide players trade value", true, false, false, false);
            hideValue.SetParameter(Config.HideTradeValue);
            hideValue.SetPro();
            hideValue.OnSwitchToggled = (isToggled) =>
            {
                Config.HideTradeValue = isToggled;
            };
            // This switch is separate from the signing page's "Update Lineup", which writes
            // UpdateLineupOnSigning instead.
            updateLineupOnTrade = new SettingItem("Update Lineup", "Update your lineup after a trade", true, false, false, false);
            updateLineupOnTrade.SetParameter(Config.UpdateLineupOnTrade);
            updateLineupOnTrade.OnSwitchToggled = (isToggled) =>
            {
                Config.UpdateLineupOnTrade = isToggled;
            };
            array.AddRow(new List<IGameController>() { updateLineupOnTrade });
            array.AddRow(new List<IGameController>() { hideValue });
            // Confirm Trade writes Config.ConfirmTrade.
            confirmTrade = new SettingItem("Confirm Trade", "Trade confirmation before completing the transaction", true, false, false, false);
            confirmTrade.SetParameter(Config.ConfirmTrade);
            confirmTrade.OnSwitchToggled = (isToggled) =>
            {
                Config.ConfirmTrade = isToggled;
            };
            array.AddRow(new List<IGameController>() { confirmTrade });
            tradeDifficulty = new SettingItem("Trade Difficulty", "", false, true, false, false);
            tradeDifficulty.SetSlider("Easy", "Hard", 2, Controller.PrimaryColorFromBackground(Team, Theme.ContentColor));
            tradeDifficulty.SetPro();
            // The slider starts at step 0 unless one of the two exact matches below applies.
            float tradeDifficultyValue = 0;
            // Exact float comparison against the same literals the slider writes. Any other stored
            // value, including 1.35, leaves the slider at 0 ("Easy").
            if (Config.TradeDifficulty == 1.1f)
            {
                tradeDifficultyValue = 1;
            }
            else if (Config.TradeDifficulty == 0.85f)
            {
                tradeDifficultyValue = 2;
            }
            tradeDifficulty.SetParameter(tradeDifficultyValue);
            tradeDifficulty.OnSliderMoved = (index) =>
            {
                // Index 0 is the easiest setting, with the largest factor of 1.35. Index 2 is the
                // hardest, at 0.85.
                if (index == 0)
                {
                    Config.TradeDifficulty = 1.35f;
                }
                else if (index == 1)
                {
                    Config.TradeDifficulty = 1.1f;
                }
                else if (index == 2)
                {
                    Config.TradeDifficulty = 0.85f;
                }
            };
            array.AddRow(new List<IGameController>() { tradeDifficulty });
            settings.Children.Add(tradeAlert);
            settings.Children.Add(autoTrade);
            settings.Children.Add(forceTrade);
            settings.Children.Add(updateLineupOnTrade);
            settings.Children.Add(hideValue);
            settings.Children.Add(confirmTrade);
            settings.Children.Add(tradeDifficulty);
            return (settings, array);
        }

        (StackLayout, GameControllerArray) GetFreeAgentSettings()
        {
            // Builds the Free Agency page: assistant signing switches, forced signing, lineup
            // updates, generated free agents and the salary demand slider.
            GameControllerArray array = new GameControllerArray();
            StackLayout settings = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Padding = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Theme.ItemColor
            };
            // Config.AutoSignOwnFreeAgent covers the user's own players, and AutoSignFreeAgent
            // below covers free agents in general.
            autoSignUser = new SettingItem("Autosign Players", "Let your assistant gm sign your players", true, false, false, false);
            autoSignUser.SetParameter(Config.AutoSignOwnFreeAgent);
            autoSignUser.OnSwitchToggled = (isToggled) =>
            {
                Config.AutoSignOwnFreeAgent = isToggled;
            };
            array.AddRow(new List<IGameController>() { autoSignUser });
            autoSignFreeAgent = new SettingItem("Autosign Free Agents", "Let your assistant gm sign free agents", true, false, false, false);
            autoSignFreeAgent.SetParameter(Config.AutoSignFreeAgent);
            autoSignFreeAgent.OnSwitchToggled = (isToggled) =>
            {
                Config.AutoSignFreeAgent = isToggled;
            };
            array.AddRow(new List<IGameController>() { autoSignFreeAgent });
            autoSignCoaches = new SettingItem("Autosign Coaches", "Let your assistant gm sign your coaches", true, false, false, false);
            autoSignCoaches.SetParameter(Config.AutoSignCoaches);
            autoSignCoaches.OnSwitchToggled = (isToggled) =>
            {
                Config.AutoSignCoaches = isToggled;
            };
            array.AddRow(new List<IGameController>() { autoSignCoaches });
            autoSignScout = new SettingItem("Autosign Scouts", "Let your assistant gm sign your scouts", true, false, false, false);
            autoSignScout.SetParameter(Config.AutoSignScout);
            autoSignScout.OnSwitchToggled = (isToggled) =>
            {
                Config.AutoSignScout = isToggled;
            };
            array.AddRow(new List<IGameController>() { autoSignScout });
            // Force Sign is forced off and locked during a challenge.
            forceSign = new SettingItem("Force Sign", "Force players to accept your contract offer", true, false, false, false);
            forceSign.SetParameter(Config.ForceSign);
            forceSign.SetPro();
            forceSign.OnSwitchToggled = (isToggled) =>
            {
                Config.ForceSign = isToggled;
            };
            array.AddRow(new List<IGameController>() { forceSign });
            updateLineupOnSigning = new SettingItem("Update Lineup", "Updates your lineup after a signing", true, false, false, false);
            updateLineupOnSigning.SetParameter(Config.UpdateLineupOnSigning);
            updateLineupOnSigning.OnSwitchToggled = (isToggled) =>
            {
                Config.UpdateLineupOnSigning = isToggled;
            };
            array.AddRow(new List<IGameController>() { updateLineupOnSigning });
            // The "Generated Free Agent" switch is stored as Config.GeneratedFreeAgents.
            overseaPlayer = new SettingItem("Generated Free Agent", "Generated players coming from outside the united states", true, false, false, false);
            overseaPlayer.SetParameter(Config.GeneratedFreeAgents);
            overseaPlayer.OnSwitchToggled = (isToggled) =>
            {
                Config.GeneratedFreeAgents = isToggled;
            };
            array.AddRow(new List<IGameController>() { overseaPlayer });
            salaryDemand = new SettingItem("Salary Demand", "Control the salaries of the players", false, true, false, false);
            salaryDemand.SetSlider("Low", "High", 2, Controller.PrimaryColorFromBackground(Team, Theme.ContentColor));
            salaryDemand.SetPro();
            // The salary demand slider index is stored directly, so steps 0 to 2 become
            // SalaryDemand 0 to 2 and the challenge value 1 is the middle step.
            salaryDemand.SetParameter(Config.SalaryDemand);
            salaryDemand.OnSliderMoved = (index) =>
            {
                Config.SalaryDemand = index;
            };
            array.AddRow(new List<IGameController>() { salaryDemand });
            settings.Children.Add(autoSignUser);
            settings.Children.Add(autoSignFreeAgent);
            settings.Children.Add(autoSignCoaches);
            settings.Children.Add(autoSignScout);
            settings.Children.Add(forceSign);
            settings.Children.Add(updateLineupOnSigning);
            settings.Children.Add(overseaPlayer);
            settings.Children.Add(salaryDemand);
            return (settings, array);
        }

        (StackLayout, GameControllerArray) GetInjurySettings()
        {
            // Builds the Injuries page; a challenge hides this entry and forces injuries on at
            // frequency 2.
            GameControllerArray array = new GameControllerArray();
            StackLayout settings = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Padding = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Theme.ItemColor
            };
            // Enable Injuries maps to Config.Injury.
            enableInjuries = new SettingItem("Enable Injuries", "Enable or disable players injuries", true, false, false, false);
            enableInjuries.SetParameter(Config.Injury);
            enableInjuries.SetPro();
            enableInjuries.OnSwitchToggled = (isToggled) =>
            {
                Config.Injury = isToggled;
            };
            array.AddRow(new List<IGameController>() { enableInjuries });
            // The roster movement switch writes Config.AutoLineupOnInjury.
            callUpOnInjury = new SettingItem("Injury Roster Movement", "Call up a player in case of injury", true, false, false, false);
            callUpOnInjury.SetParameter(Config.AutoLineupOnInjury);
            callUpOnInjury.OnSwitchToggled = (isToggled) =>
            {
                Config.AutoLineupOnInjury = isToggled;
            };
            array.AddRow(new List<IGameController>() { callUpOnInjury });
            injuryFrequency = new SettingItem("Injury Frequency", "", false, true, false, false);
            injuryFrequency.SetSlider("Low", "High", 4, Controller.PrimaryColorFromBackground(Team, Theme.ContentColor));
            injuryFrequency.SetPro();
            // InjuryFrequency runs from 1 to 5 and the slider from 0 to 4, so the offset is 1. The
            // handler below applies the reverse mapping.
            injuryFrequency.SetParameter(Config.InjuryFrequency - 1);
            injuryFrequency.OnSliderMoved = (index) =>
            {
                // Each step stores index + 1, so step 3 gives frequency 4. An index outside 0 to 4
                // matches no branch and leaves the stored value unchanged.
                if (index == 0)
                {
                    Config.InjuryFrequency = 1;
                }
                else if (index == 1)
                {
                    Config.InjuryFrequency = 2;
                }
                else if (index == 2)
                {
                    Config.InjuryFrequency = 3;
                }
                else if (index == 3)
                {
                    Config.InjuryFrequency = 4;
                }
                else if (index == 4)
                {
                    Config.InjuryFrequency = 5;
                }
            };
            array.AddRow(new List<IGameController>() { injuryFrequency });
            settings.Children.Add(enableInjuries);
            settings.Children.Add(callUpOnInjury);
            settings.Children.Add(injuryFrequency);
            return (settings, array);
        }

        (StackLayout, GameControllerArray) GetDeveloperSettings()
        {
            // Builds the developer tools page. Its controller array gets no rows, so none of these
            // items can be reached by controller navigation.
            GameControllerArray array = new GameControllerArray();
            StackLayout settings = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Padding = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Theme.ItemColor
            };
            // Toggling this switch reads index 1 of a one-element array, which throws
            // IndexOutOfRangeException inside the handler and crashes the app on purpose.
            SettingItem crash = new SettingItem("Crash", "Force crash", true, false, false, false);
            crash.OnSwitchToggled = (isToggled) =>
            {
                int[] test = new int[1];
                int t = test[1];
            };
            settings.Children.Add(crash);

            SettingItem nonFatalCrash = new SettingItem("Non-Fatal Crash", "Force non-fatal crash", true, false, false, false);
            nonFatalCrash.OnSwitchToggled = (isToggled) =>
            {
                // The platform service is resolved through DependencyService and logs a test
                // exception without throwing.
                DependencyService.Get<IHLM>().LogException("Non fatal exception test");
            };
            settings.Children.Add(nonFatalCrash);

            // The ad error code and description are captured when the page is built and are not
            // refreshed while it stays open.
            SettingItem ads = new SettingItem("Ads", "Force ads (" + Controller.App.AdsErrorCode + ") - (" + Controller.App.AdsErrorDescription + ")", true, false, false, false);
            ads.OnSwitchToggled = (isToggled) =>
            {
                Controller.App.Ads = isToggled;
            };
            ads.SetParameter(Controller.App.Ads);
            settings.Children.Add(ads);
            SettingItem intersitialAds = new SettingItem("Intersitial Ads", "Show an interstitial ad", true, false, false, false);
            intersitialAds.OnSwitchToggled = (isToggled) =>
            {
                // Ads is forced on only long enough for the interstitial call, then restored to
                // the user's previous value.
                bool save = Controller.App.Ads;
                Controller.App.Ads = true;
                Controller.Intersitial();
                Controller.App.Ads = save;
            };
            settings.Children.Add(intersitialAds);

            // The handler ignores isToggled and simply flips the current Pro state through
            // Controller.SetPro.
            SettingItem pro = new SettingItem("Pro", "", true, false, false, false);
            pro.SetParameter(Controller.App.Pro);
            pro.OnSwitchToggled = (isToggled) =>
            {
                Controller.SetPro(!Controller.App.Pro);
            };
            settings.Children.Add(pro);

            // Any toggle of this switch, on or off, calls SetMainMenu; the switch itself always
            // opens in the off position.
            SettingItem reset = new SettingItem("Reset Menu", "", true, false, false, false);
            reset.SetParameter(false);
            reset.OnSwitchToggled = (isToggled) =>
            {
                Controller.App.SetMainMenu();
            };
            settings.Children.Add(reset);
            // GC.GetTotalMemory returns bytes. Dividing by 1,000,000 gives decimal megabytes.
            SettingItem ram = new SettingItem("Ram usage", ((float)GC.GetTotalMemory(false) / 1000000.0F).ToString("####0.00") + "Mb", false, false, false, false);
            // For example, 12,345,678 bytes gives 12.345678, which the "####0.00" format prints as
            // "12.35Mb".
            settings.Children.Add(ram);
            return (settings, array);
        }

        (StackLayout, GameControllerArray) GetAccountSetting()
        {
            // Builds the account page. Like the developer page, it registers no controller rows.
            GameControllerArray array = new GameControllerArray();
            StackLayout main = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Padding = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Theme.ItemColor
            };
            // Email, username and login status are read from UserConfig when the page is built;
            // the logout handler later updates them in place.
            SettingItem email = new SettingItem("Email", Controller.UserConfig.Email, false, false, false, false);
            main.Children.Add(email);
            SettingItem username = new SettingItem("Username", Controller.UserConfig.Username, false, false, false, false);
            main.Children.Add(username);
            SettingItem logginStatus = new SettingItem("Login Status", Controller.UserConfig.LoggedIn ? "Logged in" : "Not logged in", false, false, false, false);
            main.Children.Add(logginStatus);
            // The cache file path is the local storage path joined with RosterStorage.FILENAME by
            // a forward slash, and deletion only runs after an existence check.
            SettingItem clearCache = new SettingItem("Clear Roster Cache", "", true, false, false, false);
            clearCache.OnSwitchToggled = (isToggled) =>
            {
                // The notification is shown whether or not a cache file existed.
                if (System.IO.File.Exists(PCLStorage.FileSystem.Current.LocalStorage.Path + "/" + RosterStorage.FILENAME))
                {
                    System.IO.File.Delete(PCLStorage.FileSystem.Current.LocalStorage.Path + "/" + RosterStorage.FILENAME);
                }
                Controller.Notification("Deleted", BLM21.Enumerable.NotificationType.Success);
            };
            main.Children.Add(clearCache);
            StackLayout btnCont = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
                Padding = 10,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            // Although the variable is named btnLogin, it only logs out, and it is visible only
            // while the user is logged in.
            CustomButton btnLogin = new CustomButton();
            btnLogin.Text = "LOGOUT";
            btnLogin.BackgroundColor = Theme.HLMRed;
            btnLogin.HorizontalOptions = LayoutOptions.FillAndExpand;
            btnLogin.TextColor = Color.White;
            btnLogin.IsVisible = Controller.UserConfig.LoggedIn;
            btnLogin.OnClick += () =>
            {
                // Logout requires a connection. When offline, the state is left unchanged and an
                // error is shown.
                if (CrossConnectivity.Current.IsConnected)
                {
                    // The inner check makes a repeated tap do nothing once the user is already
                    // logged out.
                    if (Controller.UserConfig.LoggedIn)
                    {
                        // After logout the existing rows are updated in place, clearing email and
                        // username and changing the status, and the button hides itself, so the
                        // page does not need rebuilding.
                        Controller.UserConfig.Logout();
                        email.SetDescription("");
                        username.SetDescription("");
                        logginStatus.SetDescription("Not logged in");
                        btnLogin.IsVisible = false;
                    }
                }
                else
                {
                    Controller.Notification("No internet connection", BLM21.Enumerable.NotificationType.Error);
                }
            };
            btnCont.Children.Add(btnLogin);
            main.Children.Add(btnCont);
            return (main, array);
        }

        public override void SetToolbar()
        {
        }

        void SetDevMode()
        {
        }

        /// <summary>
        /// Re-enables gestures when leaving this page.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Gestures are switched back on for this page on the way out, in every mode.
            Controller.IsGestureEnabled(true, this);
        }

        protected override void OnAppearing()
        {
            // Restores the team's toolbar colour when returning from a sub page.
            base.OnAppearing();
            if (Team != null)
            {
                Controller.SetToolbarColor(Controller.GetPrimaryColor(Team));
            }
        }
    }
}
