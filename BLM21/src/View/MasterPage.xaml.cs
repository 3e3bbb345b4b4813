/*
 * Builds and drives the app's side drawer and the detail area next to it, which hosts the current
 * page inside a navigation page. Initialize wires each drawer item to a handler and indexes the
 * items by string key; the visibility helpers and the gamepad handlers read that index. A drawer
 * tap marks the item as selected and calls ForcePush, which replaces Detail with a fresh
 * navigation page showing a Loading page and then the requested page. Gamepad input goes first to
 * the top popup if it accepts controller input, otherwise to the open drawer or to the current
 * page. The constructor must run first and Initialize must run before any handler that reads
 * Drawers, DrawersList or Parents.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BLM21.Renderer;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using BLM21.Notifications;
using BLM21.Control;
using BLM21.Visual;
using Plugin.InAppBilling;
using System.Threading.Tasks;
using BLM21.Lists;
using LegacyCore;
using LegacyCore.Model;

namespace BLM21.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MasterPage : MasterDetailPage
	{
        /// <summary>
        /// The navigation page currently shown as Detail; ForcePush and LoadingOnAppearing replace
        /// it, so references to an earlier one go stale after a drawer change.
        /// </summary>
        public NavigationPage NavigationPage { get; set; }
        /// <summary>
        /// The drawer item shown as selected; Select moves the highlight from this item to the
        /// newly tapped one.
        /// </summary>
        DrawerItem LastClicked { get; set; }
        /// <summary>
        /// Drawer items by string key, as used by SetVisibleOnly, SetVisible and SetInvisible; an
        /// unknown key there throws KeyNotFoundException.
        /// </summary>
        Dictionary<string, DrawerItem> Drawers { get; set; }
        GameControllerArray GameControllerArray { get; set; }
        /// <summary>
        /// Drawer items in the order Drawers enumerates them, minus those removed from the layout
        /// in Initialize; Pad moves the gamepad selection through this order.
        /// </summary>
        List<DrawerItem> DrawersList { get; set; }
        /// <summary>
        /// The four drawer sections in the order Shoulder cycles through them.
        /// </summary>
        List<StackLayout> Parents { get; set; }
        /// <summary>
        /// When set, the Exit item runs this instead of showing the save-and-quit dialog.
        /// </summary>
        public Action ExitAction { get; set; }
        /// <summary>
        /// Passed as the animate flag when pushing onto the current navigation page; false until
        /// Initialize sets it.
        /// </summary>
        bool NavigationAnimation { get; set; }

        /// <summary>
        /// The background colour comes from the current theme; Update reapplies it after a theme
        /// change.
        /// </summary>
        public MasterPage()
		{
			InitializeComponent();
            bg.BackgroundColor = Controller.Theme.ItemColor;

            GameControllerArray = new GameControllerArray();
            // DrawersList is still null at this point, which is why SetMasterBehavior checks it
            // before clearing gamepad highlights.
            SetMasterBehavior();
        }

        /// <summary>
        /// Only tablets and desktops change drawer mode: without a controller the drawer floats
        /// over the page, and with one it stays beside the page in landscape and is closed.
        /// </summary>
        public void SetMasterBehavior()
        {
            if (Device.Idiom != TargetIdiom.Phone)
            {
                NavigationPage.SetHasNavigationBar(this, false);
                Master.IconImageSource = "icmenu.png";
                if (!Controller.ControllerConnected)
                    MasterBehavior = MasterBehavior.Popover;
                else
                {
                    MasterBehavior = MasterBehavior.SplitOnLandscape;
                    if (IsPresented)
                        IsPresented = false;
                }
            }
            // With no controller connected, no item should keep a gamepad highlight, so every flag
            // is cleared.
            if (!Controller.ControllerConnected && DrawersList != null)
                foreach (DrawerItem d in DrawersList)
                    d.GCSelected = false;
        }

        /// <summary>
        /// Reapplies the theme colour and asks each drawer item to refresh, passing true only for
        /// the item whose key is "Reddit".
        /// </summary>
        public void Update()
        {
            bg.BackgroundColor = Controller.Theme.ItemColor;

            foreach(KeyValuePair<string, DrawerItem> pair in Drawers)
                pair.Value.Update(pair.Key == "Reddit");
        }

        /// <summary>
        /// Any exception thrown while setting IsPresented is caught and ignored, so callers can
        /// open or close the drawer without handling it.
        /// </summary>
        void SetPresented(bool presented)
        {
            try
            {
                IsPresented = presented;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Builds all drawer state; the handlers below assume it has run. Detail shows a Loading
        /// page first, and its callback, LoadingOnAppearing, replaces it with the Office page.
        /// </summary>
        public void Initialize()
        {
            NavigationAnimation = true;

            Detail = new Loading(LoadingOnAppearing);
            SetPresented(false);

            Master.IconImageSource = "icmenu.png";

            // Office starts highlighted, and it also gets the gamepad highlight when a controller
            // is connected, so the first Select call has an item to clear.
            LastClicked = dOffice;
            if (Controller.ControllerConnected)
                LastClicked.GCSelected = true;
            LastClicked.Select();

            SetClick();

            // These keys are the names callers pass to the visibility methods. "Pro" is added only
            // for free users, so looking it up for a Pro user throws.
            Drawers = new Dictionary<string, DrawerItem>();
            Drawers.Add("Office", dOffice);
            Drawers.Add("News", dInbox);
            Drawers.Add("Calendar", dCalendar);
            Drawers.Add("Draft", dDraft);
            Drawers.Add("Lottery", dLottery);
            Drawers.Add("Retirement", dRetirement);
            Drawers.Add("Challenge", dChallenge);
            Drawers.Add("Lineup", dLineup);
            Drawers.Add("RosterMove", dRosterMove);
            Drawers.Add("Trade", dTrade);
            Drawers.Add("TradeHistory", dTradeHistory);
            Drawers.Add("Contract", dContract);
            Drawers.Add("FreeAgency", dFreeAgency);
            Drawers.Add("Prospects", dProspects);
            Drawers.Add("ScoutingStaff", dScoutingStaff);
            Drawers.Add("InjuryReserve", dInjuryReserve);
            Drawers.Add("WatchList", dWatchlist);
            Drawers.Add("DepthChart", dDepthChart);
            Drawers.Add("PlayerDevelopment", dProgression);
            Drawers.Add("Numbers", dNumbers);
            Drawers.Add("Tournaments", dTournament);
            Drawers.Add("TeamStanding", dTeamStanding);
            Drawers.Add("Playoffs", dPlayoffs);
            Drawers.Add("PlayerStats", dPlayerStats);
            Drawers.Add("PlayoffStats", dPlayoffStats);
            Drawers.Add("Awards", dAwards);
            Drawers.Add("PlayerSearch", dPlayerSearch);
            Drawers.Add("DraftHistory", dDraftHistory);
            Drawers.Add("Records", dRecords);
            Drawers.Add("Rankings", dRanking);
            Drawers.Add("Tutorial", dTutorial);
            Drawers.Add("Feedback", dFeedback);
            if (!Controller.App.Pro) Drawers.Add("Pro", dPro);
            Drawers.Add("Roster", dRoster);
            Drawers.Add("About", dAbout);
            Drawers.Add("Settings", dSettings);
            Drawers.Add("Save", dSave);
            Drawers.Add("Exit", dExit);

            // Built from Drawers, so DrawersList holds every keyed item before the removals below.
            DrawersList = new List<DrawerItem>();
            foreach (KeyValuePair<string, DrawerItem> pair in Drawers)
                DrawersList.Add(pair.Value);

            // Without an active challenge, the Challenge item leaves both its section and
            // DrawersList but keeps its key in Drawers.
            if (SportLeague.Instance.Challenge == null)
            {
                stkOffice.Children.Remove(dChallenge);
                DrawersList.Remove(dChallenge);
            }
            // Tutorial is always taken out of the layout and the list, though it stays in Drawers
            // under its key.
            stkMore.Children.Remove(dTutorial);
            DrawersList.Remove(dTutorial);

            Parents = new List<StackLayout>{ stkOffice, stkTeamManagement, stkStatsCentral, stkMore };
            
            foreach(DrawerItem drawer in DrawersList)
            {
                // Each drawer becomes its own one-item row in the controller grid, in DrawersList
                // order.
                GameControllerArray.AddRow(new List<IGameController>{ drawer});
            }

            // For the Nationale league outside the off-season, or for the International league,
            // the tap switches leagues; otherwise it shows an error popup.
            TapGestureRecognizer tapMinor = new TapGestureRecognizer();
            tapMinor.Tapped += (s, e) =>
            {
                if ((SportLeague.Instance.ActiveLeague == LegacyCore.Utils.LeagueId.Nationale && !SportLeague.Instance.Today.OffSeason) || SportLeague.Instance.ActiveLeague == LegacyCore.Utils.LeagueId.International)
                    Controller.App.OnLeagueChanged();
                else
                    PopupNavigation.Instance.PushAsync(new Notification("Minor leagues are available on september 1st", Enumerable.NotificationType.Error));
            };

            // Pro users never see the upgrade item. It is also absent from Drawers for them, so
            // the key lookups never reach it.
            if (Controller.App.Pro) stkMore.Children.Remove(dPro);
        }

        public void SetTeamInfo()
        {
        }

        /// <summary>
        /// The bar uses the theme's red when there is no active team and the team's primary colour
        /// otherwise. The text colour is derived from that background, and the status bar is
        /// matched through the platform IHLM service. Nothing happens while NavigationPage is null.
        /// </summary>
        public void SetToolbarColor()
        {

            if (NavigationPage != null)
            {
                NavigationPage.BarBackgroundColor = SportLeague.Instance.ActiveTeam == null ? Controller.UserConfig.Theme.HLMRed : Controller.GetPrimaryColor(SportLeague.Instance.ActiveTeam);
                NavigationPage.BarTextColor = Controller.GetTextColor(NavigationPage.BarBackgroundColor);

                DependencyService.Get<IHLM>().SetStatusBarColor(NavigationPage.BarBackgroundColor);
            }
        }

        /// <summary>
        /// Same colour pipeline as the overload above, but with a colour supplied by the caller.
        /// </summary>
        public void SetToolbarColor(Color background)
        {
            if (NavigationPage != null)
            {
                NavigationPage.BarBackgroundColor = background;
                NavigationPage.BarTextColor = Controller.GetTextColor(NavigationPage.BarBackgroundColor);

                DependencyService.Get<IHLM>().SetStatusBarColor(NavigationPage.BarBackgroundColor);
            }
        }

        /// <summary>
        /// Replaces the toolbar items of the current navigation page. Items added before a
        /// ForcePush are lost with the old page.
        /// </summary>
        public void SetToolbarItems(List<ToolbarItem> list)
        {
            NavigationPage.ToolbarItems.Clear();

            foreach (ToolbarItem t in list)
                NavigationPage.ToolbarItems.Add(t);
        }

        /// <summary>
        /// Connects each drawer item to its handler. Most handlers go through Push(Page,
        /// DrawerItem) so the tapped item becomes the highlighted one.
        /// </summary>
        void SetClick()
        {
            dCalendar.Tapped = Btn_Calendar;
            dInbox.Tapped = Btn_News;
            dOffice.Tapped = Btn_Office;
            dRoster.Tapped = Btn_Roster;
            dChallenge.Tapped = Btn_Challenge;
            dLottery.Tapped = Btn_Lottery;
            dRetirement.Tapped = Btn_Retirement;
            dRanking.Tapped = Btn_Rankings;
            dLineup.Tapped = Btn_Lineup;
            dRosterMove.Tapped = Btn_RosterMove;
            dTrade.Tapped = Btn_Trade;
            dProgression.Tapped = Btn_Progression;
            dTradeHistory.Tapped = Btn_TradeHistory;
            dContract.Tapped = Btn_Contract;
            dFreeAgency.Tapped = Btn_FreeAgency;
            dProspects.Tapped = Btn_Prospects;
            dScoutingStaff.Tapped = Btn_ScoutingStaff;
            dInjuryReserve.Tapped = Btn_InjuryReserve;
            dWatchlist.Tapped = Btn_Watchlist;
            dNumbers.Tapped = Btn_Numbers;
            dTeamStanding.Tapped = Btn_TeamStanding;
            dPlayerStats.Tapped = Btn_PlayerStats;
            dPlayoffStats.Tapped = Btn_PlayoffStats;
            dPlayoffs.Tapped = Btn_Playoffs;
            dAwards.Tapped = Btn_Awards;
            dPlayerSearch.Tapped = Btn_PlayerSearch;
            dDraftHistory.Tapped = Btn_DraftHistory;
            dDraft.Tapped = Btn_Draft;
            dRecords.Tapped = Btn_Records;
            dTournament.Tapped = Btn_Tournaments;
            dTutorial.Tapped = Btn_Tutorial;
            dSettings.Tapped = Btn_Settings;
            dSave.Tapped = Btn_Save;
            dExit.Tapped = Btn_Exit;
            dAbout.Tapped = Btn_About;
            dPro.Tapped = Btn_Pro;
            dFeedback.Tapped = Btn_Feedback;
            dDepthChart.Tapped = Btn_DepthChart;
        }

        void Btn_DepthChart()
        {
            Push(new DepthChart(), dDepthChart);
        }
        /// <summary>
        /// Shows the upgrade popup without changing the highlighted item or the page.
        /// </summary>
        void Btn_Pro()
        {
            PopupNavigation.Instance.PushAsync(new ProNotification());
        }

        /// <summary>
        /// The first button list gives the captions and the second gives one flag per button in the
        /// same order. Only the contact and cancel handlers close the popup.
        /// </summary>
        void Btn_Feedback()
        {
            List<CustomButton> buttons = LayoutFactory.GetButtons(new List<string> { "RATE", "CONTACT", "CANCEL" }, new List<bool> { false, false, true});
            buttons[0].OnClick = () => 
            {
                Controller.RateUs();
            };
            buttons[1].OnClick = () =>
            {
                // The popup closes before the mail client opens with the address below.
                PopupNavigation.Instance.PopAsync(true);
                string email = "contact@game-site.example";
                Device.OpenUri(new Uri("mailto:" + email));
            };
            buttons[2].OnClick = () =>
            {
                PopupNavigation.Instance.PopAsync(true);
            };
            PopupNavigation.Instance.PushAsync(new Alert(null, "", "", buttons, true, true));
        }

        void Btn_Retirement()
        {
            Push(new Retirement(), dRetirement);
        }

        void Btn_Progression()
        {
            Push(new ProgressionList(), dProgression);
        }

        void Btn_About()
        {
            Push(new About(), dAbout);
        }

        /// <summary>
        /// Moves the highlight from LastClicked to d. The gamepad highlight moves along with it
        /// only while a controller is connected.
        /// </summary>
        void Select(DrawerItem d)
        {
            LastClicked.Unselect();
            if (Controller.ControllerConnected)
                LastClicked.GCSelected = false;

            LastClicked = d;
            if (Controller.ControllerConnected)
                LastClicked.GCSelected = true;
            LastClicked.Select();
        }

        /// <summary>
        /// Pushes onto the current navigation page, so Back returns to the previous page. The
        /// drawer-driven Push overload instead starts a new stack.
        /// </summary>
        public void Push(Page page)
        {
            NavigationPage.PushAsync(page, NavigationAnimation);
        }

        public void PageSwitch(Page page)
        {
        }

        /// <summary>
        /// Pops the top page of the current navigation page.
        /// </summary>
        public void Pop()
        {
            NavigationPage.PopAsync();
        }

        /// <summary>
        /// Sets the Title of the current navigation page.
        /// </summary>
        public void SetTitle(string text)
        {
            NavigationPage.Title = text;
        }

        void Btn_Office()
        {
            Push(new Office(null), dOffice);
        }

        void Btn_News()
        {
            Push(new News(), dInbox);
        }

        void Btn_Calendar()
        {
            Push(new Calendar(), dCalendar);
        }

        void Btn_Lineup()
        {
            Push(new Lineup(), dLineup);
        }

        void Btn_RosterMove()
        {
            Push(new RosterMove(), dRosterMove);
        }

        void Btn_Trade()
        {
            Push(new Trade(), dTrade);
        }

        void Btn_TradeHistory()
        {
            Push(new TradeHistory(), dTradeHistory);
        }

        void Btn_Contract()
        {
            Push(new Contract(), dContract);
        }

        void Btn_Rankings()
        {
            Push(new Ranking(), dRanking);
        }

        /// <summary>
        /// Free users get the upgrade popup and stay on the current page with the current
        /// highlight.
        /// </summary>
        void Btn_Roster()
        {
            if (!Controller.App.Pro)
            {
                PopupNavigation.Instance.PushAsync(new ProNotification());
                return;
            }
            Push(new RosterMenu(), dRoster);
        }

        void Btn_FreeAgency()
        {
            Push(new FreeAgency(), dFreeAgency);
        }

        void Btn_Prospects()
        {
            Push(new Prospect(), dProspects);
        }

        void Btn_ScoutingStaff()
        {
            Push(new Staff(), dScoutingStaff);
        }

        void Btn_InjuryReserve()
        {
            Push(new InjuryReserve(), dInjuryReserve);
        }

        void Btn_Watchlist()
        {
            Push(new Watchlist(), dWatchlist);
        }

        void Btn_TeamStanding()
        {
            Push(new TeamStanding(), dTeamStanding);
        }

        void Btn_Numbers()
        {
            Push(new Numbers(), dNumbers);
        }

        void Btn_PlayerStats()
        {
            Push(new PlayerStats(), dPlayerStats);
        }

        /// <summary>
        /// Uses the same page type as Player Stats, built with the argument 1.
        /// </summary>
        void Btn_PlayoffStats()
        {
            Push(new PlayerStats(1), dPlayoffStats);
        }

        void Btn_Playoffs()
        {
            Push(new Playoffs(), dPlayoffs);
        }

        void Btn_Awards()
        {
            Push(new Awards(), dAwards);
        }

        void Btn_PlayerSearch()
        {
            Push(new Search(), dPlayerSearch);
        }

        void Btn_DraftHistory()
        {
            Push(new DraftHistory(), dDraftHistory);
        }

        void Btn_Records()
        {
            Push(new Records(), dRecords);
        }

        void Btn_Tournaments()
        {
            Push(new Tournaments(), dTournament);
        }

        void Btn_Settings()
        {
            Push(new Settings(), dSettings);
        }

        /// <summary>
        /// Opens the tutorial in the external browser. Because the item is removed from the layout
        /// in Initialize, it cannot be tapped.
        /// </summary>
        void Btn_Tutorial()
        {
            Device.OpenUri(new Uri("http://game-site.example/"));
        }

        /// <summary>
        /// Hides every drawer item except Exit, then shows the page without moving the highlight.
        /// Draft below follows the same pattern.
        /// </summary>
        void Btn_Lottery()
        {
            Controller.App.SetVisibleOnly(new List<string> { "Exit" });
            ForcePush(new Lottery());
        }

        void Btn_Challenge()
        {
            Push(new ChallengeView(SportLeague.Instance.Challenge), dChallenge);
        }

        void Btn_Draft()
        {
            Controller.App.SetVisibleOnly(new List<string> { "Exit" });
            ForcePush(new Draft());
        }

        /// <summary>
        /// Waits for the progress popup to appear before saving. A run with a challenge saves
        /// through SaveChallenge into the league's save file, and any other run uses the general
        /// save.
        /// </summary>
        async void Btn_Save()
        {
            await PopupNavigation.Instance.PushAsync(new WaitingNotification("Saving in progress..."));
            bool success = true;
            if (SportLeague.Instance.Challenge != null)
            {
                success = Controller.SaveChallenge(SportLeague.Instance.Challenge, SportLeague.Instance.SaveFile);
            }
            else
            {
                success = Controller.Save();
            }
            // The popup closes and the drawer shuts whether or not the save worked, and only then
            // is a failure reported.
            PopupNavigation.Instance.PopAsync(true);
            SetPresented(false);
            if (!success)
            {
                Controller.Notification("Save failed", Enumerable.NotificationType.Error);
            }
        }

        /// <summary>
        /// When ExitAction is set it runs and closes the drawer. Otherwise a three-button dialog
        /// opens, and its handlers are attached right after the push is started.
        /// </summary>
        void Btn_Exit()
        {
            if (ExitAction != null)
            {
                ExitAction();
                SetPresented(false);
            }
            else
            {
                List<CustomButton> buttons = LayoutFactory.GetButtons(new List<string> { "SAVE AND QUIT", "QUIT WITHOUT SAVING", "CANCEL" }, new List<bool> { false, false, true });
                PopupNavigation.Instance.PushAsync(new Alert(SportLeague.Instance.UserTeam, "Exit", "", buttons, preventDefault: true));

                // Save and quit leaves for the main menu only after a save that worked; if the
                // save fails, the dialog stays open and an error is shown.
                buttons[0].OnClick = () =>
                {
                    if (SportLeague.Instance.Challenge != null)
                    {
                        if (Controller.SaveChallenge(SportLeague.Instance.Challenge, SportLeague.Instance.SaveFile))
                        {
                            Controller.App.SetMainMenu();
                            PopupNavigation.Instance.PopAsync();
                        }
                        else
                        {
                            Controller.Notification("Save failed", Enumerable.NotificationType.Error);
                        }
                    }
                    else
                    {
                        if (Controller.Save())
                        {
                            Controller.App.SetMainMenu();
                            PopupNavigation.Instance.PopAsync();
                        }
                        else
                        {
                            Controller.Notification("Save failed", Enumerable.NotificationType.Error);
                        }
                    }
                };
                // Quit without saving returns the app's navigation to its root, shows the main
                // menu and closes the dialog.
                buttons[1].OnClick = () =>
                {
                    Controller.App.NavigationPage.PopToRootAsync();
                    Controller.App.SetMainMenu();
                    PopupNavigation.Instance.PopAsync();
                };
                buttons[2].OnClick = () =>
                {
                    PopupNavigation.Instance.PopAsync();
                };
            }
        }

        /// <summary>
        /// Highlights the drawer item, then shows the page through ForcePush as the root of a new
        /// navigation page.
        /// </summary>
        public async void Push(Page p, DrawerItem d)
        {
            Select(d);
            ForcePush(p);
        }

        /// <summary>
        /// Replaces Detail rather than pushing onto it, so each drawer change starts a one-page
        /// stack and discards the old NavigationPage. The drawer is closed first.
        /// </summary>
        public async void ForcePush(Page p)
        {
            Controller.App.UpdateToolBarColor();

            if (IsPresented)
                SetPresented(false);

            // On Android it waits 255 ms after closing the drawer. It then shows a Loading page
            // whose callback switches Detail to the requested page on the main thread.
            if (Device.RuntimePlatform == Device.Android)
            {
                await Task.Delay(255);


                NavigationPage = new NavigationPage(new Loading(() =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        NavigationPage = new NavigationPage(p);
                        NavigationPage.BarBackgroundColor = Controller.GetPrimaryColor(SportLeague.Instance.ActiveTeam);
                        NavigationPage.BarTextColor = Controller.GetTextColor(NavigationPage.BarBackgroundColor);
                        Detail = NavigationPage;
                    });
                }));

                // The temporary Loading page gets the team colours and the status bar colour, so
                // the bar keeps the same colour when the real page replaces it.
                NavigationPage.BarBackgroundColor = Controller.GetPrimaryColor(SportLeague.Instance.ActiveTeam);
                NavigationPage.BarTextColor = Controller.GetTextColor(NavigationPage.BarBackgroundColor);
                DependencyService.Get<IHLM>().SetStatusBarColor(NavigationPage.BarBackgroundColor);
                Detail = NavigationPage;
            }
            else
            {
                // On other platforms the switch to the real page is queued on the main thread. The
                // Loading page set just below is assigned first and is then replaced when the
                // queued action runs.
                Device.BeginInvokeOnMainThread(() =>
                {
                    NavigationPage = new NavigationPage(p);
                    NavigationPage.BarBackgroundColor = Controller.GetPrimaryColor(SportLeague.Instance.ActiveTeam);
                    NavigationPage.BarTextColor = Controller.GetTextColor(NavigationPage.BarBackgroundColor);
                    Detail = NavigationPage;
                });

                NavigationPage = new NavigationPage(new Loading());
                NavigationPage.BarBackgroundColor = Controller.GetPrimaryColor(SportLeague.Instance.ActiveTeam);
                NavigationPage.BarTextColor = Controller.GetTextColor(NavigationPage.BarBackgroundColor);

                Detail = NavigationPage;
            }

            // Applies the toolbar colour to whichever navigation page NavigationPage refers to at
            // this point.
            SetToolbarColor();
        }

        /// <summary>
        /// Hides every section and item, then shows the named items and their sections. Each key
        /// must be present in Drawers and its item must still sit in a section.
        /// </summary>
        public void SetVisibleOnly(List<string> list)
        {
            SetAllInvisible();
            foreach (string key in list)
            {
                Drawers[key].IsVisible = true;
                ((StackLayout)Drawers[key].Parent).IsVisible = true;
            }

            // Afterwards exactly one item is active: the first visible one in DrawersList. If none
            // are visible, First throws InvalidOperationException.
            foreach(DrawerItem drawer in DrawersList)
            {
                drawer.IsActive = false;
            }
            DrawersList.First(x => x.IsVisible).IsActive = true;
        }

        /// <summary>
        /// Shows the named items and their sections on the main thread, leaving other items
        /// unchanged.
        /// </summary>
        public void SetVisible(List<string> list)
        {
            foreach (string key in list)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Drawers[key].IsVisible = true;
                    ((StackLayout)Drawers[key].Parent).IsVisible = true;
                });
            }

            // Keeps at most one active item: the first active one found before the reset gets the
            // flag back, and any other active items lose it.
            DrawerItem active = DrawersList.FirstOrDefault(x => x.IsActive);
            foreach (DrawerItem drawer in DrawersList)
            {
                drawer.IsActive = false;
            }
            if (active != null)
                active.IsActive = true;
        }

        /// <summary>
        /// Hides only the named items. Their sections stay visible even if they become empty.
        /// </summary>
        public void SetInvisible(List<string> list)
        {
            foreach (string key in list)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Drawers[key].IsVisible = false;
                });
            }
            // Same active-flag normalisation as in SetVisible, so ButtonB's First(IsActive) lookup
            // finds the same item as before.
            DrawerItem active = DrawersList.FirstOrDefault(x => x.IsActive);
            foreach (DrawerItem drawer in DrawersList)
            {
                drawer.IsActive = false;
            }
            if (active != null)
                active.IsActive = true;
        }

        /// <summary>
        /// Hides the four sections and every keyed item, including items that were taken out of the
        /// layout.
        /// </summary>
        void SetAllInvisible()
        {
            stkMore.IsVisible = false;
            stkOffice.IsVisible = false;
            stkStatsCentral.IsVisible = false;
            stkTeamManagement.IsVisible = false;
            foreach (KeyValuePair<string, DrawerItem> pair in Drawers)
                pair.Value.IsVisible = false;
        }

        /// <summary>
        /// Reverses SetAllInvisible for the four sections and every keyed item.
        /// </summary>
        public void SetAllVisible()
        {
            stkMore.IsVisible = true;
            stkOffice.IsVisible = true;
            stkStatsCentral.IsVisible = true;
            stkTeamManagement.IsVisible = true;
            foreach (KeyValuePair<string, DrawerItem> pair in Drawers)
                pair.Value.IsVisible = true;
        }

        /// <summary>
        /// Back pops within the current detail stack while it holds more than one page, and returns
        /// true so the platform does nothing further. On a root page the default behaviour runs.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (NavigationPage.Navigation.NavigationStack.Count() > 1)
            {
                NavigationPage.PopAsync();
                return true;
            }
            else
                return base.OnBackButtonPressed();
        }

        /// <summary>
        /// The top popup gets the press first if it accepts controller input. Otherwise an open
        /// drawer activates its gamepad-highlighted item, and a closed drawer forwards the press to
        /// the page. The HLMPage delegate is used before the interface when a page is both.
        /// </summary>
        public void ButtonA()
        {
            if(Controller.GetNotificationStackCount() > 0 && PopupNavigation.Instance.PopupStack.Last() is IGameControllerArray)
            {
                ((IGameControllerArray)PopupNavigation.Instance.PopupStack.Last()).ButtonA();
            }
            else if ((NavigationPage.CurrentPage as HLMPage != null || NavigationPage.CurrentPage as IGameControllerArray != null))
            {
                if (IsPresented)
                {
                    // Needs exactly one item with the gamepad highlight; with none, First throws.
                    DrawersList.First(x => x.GCSelected).GCButtonA();
                }
                else
                {
                    if (NavigationPage.CurrentPage as HLMPage != null)
                    {
                        ((HLMPage)NavigationPage.CurrentPage).ButtonA?.Invoke();
                    }
                    else
                        ((IGameControllerArray)NavigationPage.CurrentPage).ButtonA();
                }
            }
        }

        /// <summary>
        /// Notification popups are ignored here, so B never dismisses them.
        /// </summary>
        public void ButtonB()
        {
            List<PopupPage> popups = PopupNavigation.Instance.PopupStack.ToList();
            popups.RemoveAll(x => x is Notifications.Notification);
            if (popups.Count > 0)
            {
                // Any other popup closes only if it accepts controller input and the Controller
                // allows dismissal; otherwise the press does nothing.
                if (popups.Last() is IGameControllerArray && Controller.CanDismissCurrentNotification())
                    PopupNavigation.Instance.PopAsync(true);
            }
            else
            {
                // With no such popup, B goes back through the Controller's stack while it holds
                // more than one entry. At the root it opens or closes the drawer instead.
                if (Controller.GetStackCount() > 1)
                    Controller.Pop();
                else
                {
                    IsPresented = !IsPresented;
                    // The gamepad highlight moves to the active item, and the drawer scrolls so
                    // that item is visible. This requires exactly one active item, which the
                    // visibility methods keep.
                    foreach (DrawerItem d in DrawersList)
                        d.GCSelected = false;
                    DrawersList.First(x => x.IsActive).GCSelected = true;
                    scrollView.ScrollToAsync(DrawersList.First(x => x.IsActive), ScrollToPosition.MakeVisible, false);
                }
            }
        }

        /// <summary>
        /// Goes only to pages whose type derives from HLMPage, while the drawer is closed.
        /// IsSubclassOf is false for an instance of exactly HLMPage, so such a page does not
        /// receive the press.
        /// </summary>
        public void ButtonY()
        {
            if(Controller.GetNotificationStackCount() > 0 && PopupNavigation.Instance.PopupStack.Last() is IGameControllerArray)
            {
                PopupPage page = PopupNavigation.Instance.PopupStack.Last();
            }
            else if (NavigationPage.CurrentPage.GetType().IsSubclassOf(typeof(HLMPage)) && !IsPresented)
            {
                ((HLMPage)NavigationPage.CurrentPage).ButtonY?.Invoke();
            }
        }

        /// <summary>
        /// With the drawer closed, the press is forwarded to the page. With it open, the gamepad
        /// highlight jumps to another section in Parents order, wrapping around; left runs through
        /// the order backwards.
        /// </summary>
        public void Shoulder(bool left)
        {
            if (Controller.GetNotificationStackCount() > 0 && PopupNavigation.Instance.PopupStack.Last() is IGameControllerArray)
            {
                PopupPage page = PopupNavigation.Instance.PopupStack.Last();
            }
            else if (NavigationPage.CurrentPage.GetType().IsSubclassOf(typeof(HLMPage)))
            {
                if (!IsPresented)
                {
                    ((HLMPage)NavigationPage.CurrentPage).Shoulder?.Invoke(left);
                }
                else
                {
                    DrawerItem currentDrawer = DrawersList.First(x => x.GCSelected);
                    List<StackLayout> parents = Parents.ToList();

                    if (left)
                        parents.Reverse();

                    // Rotates the section list so the current item's section comes first. For
                    // example, with the current item in Stats and right pressed, [Office, Team,
                    // Stats, More] becomes [Stats, More, Office, Team].
                    int index = parents.IndexOf((StackLayout)currentDrawer.Parent);
                    for (int i = 0; i < index; i++)
                    {
                        StackLayout item = parents[0];
                        parents.RemoveAt(0); ;
                        parents.Add(item);
                    }

                    // After the rotation the current section is at i = 0. The first other section
                    // with more than one child wins, and its second child gets the highlight. In
                    // the example above that is More, and with left pressed it would be Team.
                    bool found = false;
                    for (int i = 0; i < parents.Count; i++)
                    {
                        if (currentDrawer.Parent == parents[i])
                        {
                            for (int j = 0; j < parents.Count; j++)
                            {
                                if (i != j && parents[j].Children.Count > 1)
                                {
                                    currentDrawer.GCSelected = false;
                                    // The section's second child is assumed to be a DrawerItem;
                                    // its visibility is not checked.
                                    DrawerItem drawer = (DrawerItem)parents[j].Children[1];
                                    drawer.GCSelected = true;
                                    scrollView.ScrollToAsync(drawer, ScrollToPosition.Center, true);
                                    found = true;
                                    break;
                                }
                            }
                            if (found)
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Forwards the trigger only to pages derived from HLMPage, and only while the drawer is
        /// closed.
        /// </summary>
        public void Trigger(bool left)
        {
            if (Controller.GetNotificationStackCount() > 0 && PopupNavigation.Instance.PopupStack.Last() is IGameControllerArray)
            {
                PopupPage page = PopupNavigation.Instance.PopupStack.Last();
            }
            else if (NavigationPage.CurrentPage.GetType().IsSubclassOf(typeof(HLMPage)) && !IsPresented)
            {
                ((HLMPage)NavigationPage.CurrentPage).Trigger?.Invoke(left);
            }
        }

        /// <summary>
        /// Forwards the stick press only to pages derived from HLMPage, and only while the drawer
        /// is closed.
        /// </summary>
        public void ThumbStick(bool left)
        {
            if (Controller.GetNotificationStackCount() > 0 && PopupNavigation.Instance.PopupStack.Last() is IGameControllerArray)
            {
                PopupPage page = PopupNavigation.Instance.PopupStack.Last();
            }
            else if (NavigationPage.CurrentPage.GetType().IsSubclassOf(typeof(HLMPage)) && !IsPresented)
            {
                ((HLMPage)NavigationPage.CurrentPage).ThumbStick?.Invoke(left);
            }
        }

        /// <summary>
        /// Routes the press in the same order as ButtonA: top controller popup, then the open
        /// drawer, then the current page.
        /// </summary>
        public void ButtonX()
        {
            if (Controller.GetNotificationStackCount() > 0 && PopupNavigation.Instance.PopupStack.Last() is IGameControllerArray)
            {
                ((IGameControllerArray)PopupNavigation.Instance.PopupStack.Last()).ButtonX();
            }
            else if ((NavigationPage.CurrentPage as HLMPage != null || NavigationPage.CurrentPage as IGameControllerArray != null))
            {
                if (IsPresented)
                {
                    DrawersList.First(x => x.GCSelected).GCButtonA();
                }
                else
                {
                    if (NavigationPage.CurrentPage as HLMPage != null)
                    {
                        ((HLMPage)NavigationPage.CurrentPage).ButtonX?.Invoke();
                    }
                    else
                        ((IGameControllerArray)NavigationPage.CurrentPage).ButtonX();
                }
            }
        }

        /// <summary>
        /// The stick moves to the top controller popup if there is one, scrolls the drawer if it is
        /// open, and otherwise goes to the current page.
        /// </summary>
        public void LeftJoystick(float x, float y)
        {
            if (Controller.GetNotificationStackCount() > 0 && PopupNavigation.Instance.PopupStack.Last() is IGameControllerArray)
            {
                ((IGameControllerArray)PopupNavigation.Instance.PopupStack.Last()).LeftJoyStick(x, y);
            }
            else if (IsPresented)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The new offset is ScrollY - 8y, kept between 0 and the content height minus
                    // the view height. For example, ScrollY 100 with y = 0.5 gives 96.
                    scrollView.ScrollToAsync(0, Math.Min(stack.Height - scrollView.Height, Math.Max(0, scrollView.ScrollY - y * 8)), false);
                });
            }
            else
            {
                if (NavigationPage.CurrentPage as HLMPage != null)
                {
                    ((HLMPage)NavigationPage.CurrentPage).LeftThumbStick?.Invoke(x, y);
                }
                else
                    ((IGameControllerArray)NavigationPage.CurrentPage).LeftJoyStick(x, y);
            }
        }

        public void RightJoyStick(float x, float y)
        {
        }

        /// <summary>
        /// With the drawer open, position 3 moves the gamepad highlight to the next visible item in
        /// DrawersList and position 1 to the previous one. Other positions do nothing there; with
        /// the drawer closed, the position goes to the page.
        /// </summary>
        public void Pad(int position)
        {
            if (Controller.GetNotificationStackCount() > 0 && PopupNavigation.Instance.PopupStack.Last() is IGameControllerArray)
            {
                ((IGameControllerArray)PopupNavigation.Instance.PopupStack.Last()).Pad(position);
            }
            else if (IsPresented)
            {
                DrawerItem currentDrawer = DrawersList.First(x => x.GCSelected);
                int start = DrawersList.IndexOf(currentDrawer);
                // The search wraps past the end. For example, with 35 items and the highlight at
                // index 34, the first index checked is 0. Only the item's own IsVisible flag is
                // checked, not its section's.
                if (position == 3)
                {
                    bool found = false;
                    int index = start;
                    DrawerItem nextDrawer = null;
                    while (!found)
                    {
                        index++;
                        if (index >= DrawersList.Count())
                        {
                            index = 0;
                        }
                        // A full lap back to the start means no other item is visible, so
                        // nextDrawer stays null and the highlight does not move.
                        if (index == start)
                        {
                            found = true;
                            break;
                        }
                        else
                        {
                            if (DrawersList[index].IsVisible)
                            {
                                nextDrawer = DrawersList[index];
                                found = true;
                                break;
                            }
                        }
                    }
                    
                    if(nextDrawer != null)
                    {
                        currentDrawer.GCSelected = false;
                        nextDrawer.GCSelected = true;
                        scrollView.ScrollToAsync(nextDrawer, ScrollToPosition.MakeVisible, true);
                    }
                }
                else if (position == 1)
                {
                    bool found = false;
                    int index = start;
                    DrawerItem nextDrawer = null;
                    while (!found)
                    {
                        // Same search in reverse: stepping below index 0 wraps to the last item.
                        index--;
                        if (index == -1)
                        {
                            index = DrawersList.Count() - 1;
                        }
                        if (index == start)
                        {
                            found = true;
                            break;
                        }
                        else
                        {
                            if (DrawersList[index].IsVisible)
                            {
                                nextDrawer = DrawersList[index];
                                found = true;
                                break;
                            }
                        }
                    }

                    if (nextDrawer != null)
                    {
                        currentDrawer.GCSelected = false;
                        nextDrawer.GCSelected = true;
                        scrollView.ScrollToAsync(nextDrawer, ScrollToPosition.MakeVisible, true);
                    }
                }
            }
            else
            {
                if (NavigationPage.CurrentPage as HLMPage != null)
                {
                    ((HLMPage)NavigationPage.CurrentPage).Pad?.Invoke(position);
                }
                else
                    ((IGameControllerArray)NavigationPage.CurrentPage).Pad(position);
            }
        }

        /// <summary>
        /// Runs as the first Loading page's callback. It makes Office the root of the detail stack
        /// and gives the bar the team colours.
        /// </summary>
        private void LoadingOnAppearing()
        {
            Office office = new Office(() =>
            {
                // Free users get a notice about the season limit when Office invokes this
                // callback. Both buttons clear every popup, and the first then opens the upgrade
                // popup.
                if (!Controller.App.Pro)
                {
                    List<CustomButton> buttons = LayoutFactory.GetButtons(new List<string> { "GET " + SportLeague.Instance.APP_NAME + " PRO", "CONTINUE WITH FREE VERSION" }, new List<bool>{ false, true});
                    buttons[0].OnClick += () =>
                    {
                        PopupNavigation.Instance.PopAllAsync(true);
                        PopupNavigation.Instance.PushAsync(new ProNotification());
                    };
                    buttons[1].OnClick += () =>
                    {
                        PopupNavigation.Instance.PopAllAsync(true);
                    };
                    PopupNavigation.Instance.PushAsync(new Alert(null, "FREE VERSION", "The free version is limited to 7 seasons per career. Get " + SportLeague.Instance.APP_NAME + " Pro to unlock the full game", buttons, preventDefault: true));
                }
            });
            NavigationPage = new NavigationPage(office);
            Detail = NavigationPage;
            NavigationPage.BarBackgroundColor = Controller.GetPrimaryColor(SportLeague.Instance.ActiveTeam);
            NavigationPage.BarTextColor = Controller.GetTextColor(NavigationPage.BarBackgroundColor);
            DependencyService.Get<IHLM>().SetStatusBarColor(NavigationPage.BarBackgroundColor);
        }
    }
}
