/*
 * Builds a day popup and runs the day-by-day league simulation behind it. BuildDefault fills a
 * BottomSheet with the day's event shortcut, game buttons and sim button. Simulation then runs a
 * worker loop that calls SportLeague.Sim one day at a time until Today reaches Day. After each
 * day, a chain of notification methods may push popups, set IsSimming to false and call
 * PauseSimulation, which cancels Token so the loop exits. Dismissing such a popup calls
 * UnpauseSimulation, which makes a new Token and calls Simulation again; StopSimulation ends the
 * run, and NewYear takes over near the last day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LegacyCore.Model;
using LegacyCore.Utils;
using Xamarin.Forms;
using BLM21.Control;
using BLM21.Enumerable;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using BLM21.View;
using BLM21.Notifications;
using Device = Xamarin.Forms.Device;

namespace BLM21.Renderer
{
    /// <summary>
    /// One instance per popup: it holds the target day, the run state (IsSimming, Token, FirstOpen)
    /// and the host page's callbacks, which the simulation reports to as days advance.
    /// </summary>
    public class SimulationBottomSheet
    {
        #region Properties
        /// <summary>
        /// Also the loop's target: DaySimmed replaces it with the next DayList entry when it equals
        /// today, and the worker loop runs while Today.Id &lt; Day.Id.
        /// </summary>
        public LegacyDay Day { get; set; } //Day to simulate
        /// <summary>
        /// Resolved once in the constructor for the active team; null when that team has no game on
        /// Day, which leaves the game section and play-by-play buttons out of the sheet.
        /// </summary>
        public LegacyGame Game { get; set; } //Game object of the user team on a specific day
        public Action OnDaySimmed { get; set; } //Next day action
        /// <summary>
        /// Receives an object[] of the played LegacyDay, a "vs City" or "@ City" subtitle and the
        /// opponent logo, in that order, built in PlayoffsMatchup and Playoffs; it is called
        /// directly, without a null check.
        /// </summary>
        public Action<Object> AddPlayoffGame { get; set; }
        /// <summary>
        /// Receives each LegacyDay from today through today + 7 when the user's series ends early;
        /// it is invoked with ?. so a null callback is skipped.
        /// </summary>
        public Action<Object> RemovePlayoffGame { get; set; }
        /// <summary>
        /// Called with true when the worker loop starts and with false from StopSimulation.
        /// </summary>
        public Action<bool> SetSimming { get; set; } //Set the simming property to true or false
        private Action NewYearAction { get; set; } //New Year action
        public Label Info { get; set; } //Layout for the simulation info
        public CustomButton SimButton { get; set; } //Button for simulation
        /// <summary>
        /// Toggled rather than set by every Simulation call: false to true starts the loop, true to
        /// false stops it. Pause paths set it to false first, so the Simulation call made by
        /// UnpauseSimulation turns it back on.
        /// </summary>
        public bool IsSimming { get; set; } //Is it simming or not
        private StackLayout GameLayout { get; set; } //Game stack layout
        /// <summary>
        /// Invoked from StopSimulation, when the loop meets an invalid lineup, salary cap or
        /// coaching staff, and after a forfeit is confirmed.
        /// </summary>
        public Action OnSimulationStopped { get; set; } //Action after simming pops
        /// <summary>
        /// Optional; PauseSimulation checks it for null before calling it.
        /// </summary>
        public Action OnSimulationPaused { get; set; } //Action after sim pauses
        /// <summary>
        /// When true, BuildDefault starts the run right after building the sheet, without the start
        /// animation.
        /// </summary>
        public bool ForceSim { get; set; }
        /// <summary>
        /// True until the first run of this instance starts; that first start waits 100 ms before
        /// launching the worker loop.
        /// </summary>
        private bool FirstOpen { get; set; }
        /// <summary>
        /// Created in BuildDefault; GameNotNull, DaySimmed and every simulation method write to
        /// this instance, so BuildDefault must run before any of them.
        /// </summary>
        private BottomSheet BottomSheet { get; set; }
        /// <summary>
        /// Cancelled by PauseSimulation and StopSimulation, and checked by the loop twice per
        /// simulated day. A cancelled source stays cancelled, so UnpauseSimulation replaces it
        /// before restarting.
        /// </summary>
        private CancellationTokenSource Token { get; set; }

        #endregion

        #region Constructor
        /// <summary>
        /// Only stores the callbacks and looks up Game; the visible sheet is made later by
        /// BuildDefault.
        /// </summary>
        public SimulationBottomSheet(LegacyDay day, Action onDaySimmed, Action<bool> setSimming, Action<Object> addPlayoffsGame, Action<Object> removePlayoffsGame, Action newYear, Action onSimulationStopped, Action onSimulationPaused, bool forceSim = false)
        {
            Day = day;
            // The final argument and the active team decide which game is found; a null result is
            // handled in BuildDefault.
            Game = SportLeague.Instance.IsGame(SportLeague.Instance.ActiveTeam.Id, day, true);
            OnDaySimmed = onDaySimmed;
            SetSimming = setSimming;
            IsSimming = false;
            AddPlayoffGame = addPlayoffsGame;
            RemovePlayoffGame = removePlayoffsGame;
            NewYearAction = newYear;
            OnSimulationStopped = onSimulationStopped;
            OnSimulationPaused = onSimulationPaused;
            // A fresh, uncancelled source, so the first run is not stopped by the loop's
            // cancellation checks.
            Token = new CancellationTokenSource();
            ForceSim = forceSim;
            FirstOpen = true;
        }
        #endregion

        /*******Build*******/
        #region Build Default Pop Up
        public BottomSheet BuildDefault()
        {
            // A new sheet on every call; any sheet from an earlier call is no longer referenced by
            // this instance.
            BottomSheet = new BottomSheet();


            StackLayout layout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
            };
            StackLayout top = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 10
            };

            string description = "";
            string eventDescription = "";
            
            // The chain keeps only the first matching event flag, in this priority order, and
            // lottery and draft count only while they are not yet done. Example: a day flagged
            // with both TradeDeadLineDay and FreeAgencyDay is labelled Trade Deadline. With no
            // match, eventDescription stays empty, which suppresses the event button below.
            if (Day.ScoutingAssignement)
            {
                description = "Scouts Assignment";
                eventDescription = "GO TO SCOUTING STAFF";
            }
            else if (Day.TradeDeadLineDay)
            {
                description = "Trade Deadline";
                eventDescription = "GO TO TRADE";
            }
            else if (Day.RetirementDay)
            {
                description = "Retirement";
                eventDescription = "GO TO RETIREMENT";
            }
            else if (Day.Lottery && !SportLeague.Instance.LotteryDone)
            {
                description = "Draft Lottery";
                eventDescription = "GO TO DRAFT LOTTERY";
            }
            else if (Day.Draft && !SportLeague.Instance.DraftDone)
            {
                description = "Draft";
                eventDescription = "GO TO DRAFT";
            }
            else if (Day.ContractExtensionPeriod)
            {
                description = "Contract Extension";
                eventDescription = "GO TO CONTRACTS";
            }
            else if (Day.FreeAgencyDay)
            {
                description = "Free Agency";
                eventDescription = "GO TO FREE AGENCY";
            }
            else
            {
                description = "No event today";
            }

            BottomSheet.SetDescription(description);

            // Passed by ref so GameNotNull can hand the play-by-play button back; DaySimmed hides
            // it once a run starts from the sim button.
            CustomButton PlayByPlay = null;
            GameLayout = null;
            if (Game != null)
            {
                // The game section exists only when the active team plays on Day.
                GameNotNull(ref PlayByPlay);
            }

            // The shortcut is offered only when this sheet shows today; its click handler reads
            // the flags of SportLeague.Instance.Today at click time, not those of Day.
            if (eventDescription != "" && Day.Id == SportLeague.Instance.Today.Id)
            {
                CustomButton EventButton = new CustomButton
                {
                    Text = eventDescription,
                    BackgroundColor = Controller.PrimaryColorFromBackground(SportLeague.Instance.ActiveTeam, Controller.Theme.ContentColor),
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Controller.GetTextColor(Controller.PrimaryColorFromBackground(SportLeague.Instance.ActiveTeam, Controller.Theme.ContentColor)),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(15, 5, 15, 5),
                    OnClick = async () => {
                        // Re-derives the event from today's flags in the same order as the
                        // description chain. Each branch pushes the target page and then closes
                        // this popup.
                        if (SportLeague.Instance.Today.ScoutingAssignement)
                        {
                            Controller.Push(new Staff(1));
                            await PopupNavigation.Instance.PopAsync(true);
                        }
                        else if (SportLeague.Instance.Today.TradeDeadLineDay)
                        {
                            Controller.Push(new Trade());
                            await PopupNavigation.Instance.PopAsync(true);
                        }
                        else if (SportLeague.Instance.Today.RetirementDay)
                        {
                            Controller.Push(new Retirement());
                            await PopupNavigation.Instance.PopAsync(true);
                        }
                        else if (SportLeague.Instance.Today.Lottery)
                        {
                            // Lottery and draft reduce the menu to Exit and use ForcePush instead
                            // of Push.
                            Controller.App.SetVisibleOnly(new List<string> { "Exit" });
                            Controller.ForcePush(new Lottery(true));
                            await PopupNavigation.Instance.PopAsync(true);
                        }
                        else if(SportLeague.Instance.Today.Draft)
                        {
                            Controller.App.SetVisibleOnly(new List<string> { "Exit" });
                            Controller.ForcePush(new Draft(true));
                            await PopupNavigation.Instance.PopAsync(true);
                        }
                        else if(SportLeague.Instance.Today.ContractExtensionPeriod)
                        {
                            Controller.Push(new Contract());
                            await PopupNavigation.Instance.PopAsync(true);
                        }
                        else if(SportLeague.Instance.Today.FreeAgencyDay)
                        {
                            Controller.Push(new FreeAgency());
                            await PopupNavigation.Instance.PopAsync(true);
                        }
                    }
                };
                BottomSheet.AddButton(EventButton);
            }

            // Unsimmed days get the sim button, and DaySimmed also sets the header; simmed days
            // get only the dated header.
            if (!Day.Simmed)
            {
                DaySimmed(PlayByPlay);
            }
            else
            {
                // Same primary-colour dated header that DaySimmed sets, so both cases look alike
                // apart from the buttons.
                BottomSheet.SetHeader(Controller.PrimaryColorFromBackground(SportLeague.Instance.ActiveTeam, Controller.Theme.ContentColor), Day.Date.ToString("d MMMM yyyy"));
            }
            layout.Children.Add(top);
            
            BottomSheet.Build();
            // ForceSim starts the run at once, and !ForceSim is false here, so nothing is
            // animated. Because IsSimming starts false, Simulation's toggle turns it on.
            if(ForceSim)
            {
                Simulation(!ForceSim);
            }
            return BottomSheet;
        }

        /// <summary>
        /// Adds Game to the sheet and, only when today's PlayByPlay flag is on, picks the game
        /// buttons. A past day gets PLAY BY PLAY only if the game recorded events. Today gets PLAY
        /// BY PLAY when the game is unplayed or has events, plus PRE GAME REPORT when it is
        /// unplayed. Future days, and a played game today without events, return early with no
        /// buttons.
        /// </summary>
        private void GameNotNull(ref CustomButton playbyplay)
        {

            BottomSheet.AddGame(Game);

            if (SportLeague.Instance.Today.PlayByPlay)
            {
                CustomButton broadcastButton = new CustomButton
                {
                    Text = "PRE GAME REPORT"
                };
                // Created before the date checks, so the caller gets a non-null button even on the
                // early-return paths; that button is neither styled nor added to the sheet.
                playbyplay = new CustomButton();

                // Example: a game two days ago with zero events fails this test and the next one,
                // because its date is not today, so it returns through the final else.
                if (Day.Date < SportLeague.Instance.Today.Date && Game.Events != null && Game.Events.Count > 0)
                {
                    playbyplay.Text = "PLAY BY PLAY";
                    BottomSheet.AddButton(playbyplay);
                }
                else if (Day.Date == SportLeague.Instance.Today.Date)
                {
                    if (!Game.Simmed || (Game.Events != null && Game.Events.Count > 0))
                    {
                        playbyplay.Text = "PLAY BY PLAY";
                        BottomSheet.AddButton(playbyplay);
                        if (!Game.Simmed)
                        {
                            // Shown only for an unplayed game today; the other paths never add
                            // this button to the sheet.
                            broadcastButton.IsVisible = true;
                            broadcastButton.BackgroundColor = Controller.PrimaryColorFromBackground(SportLeague.Instance.ActiveTeam, Controller.Theme.ContentColor);
                            broadcastButton.FontAttributes = FontAttributes.Bold;
                            broadcastButton.TextColor = Controller.GetTextColor(Controller.PrimaryColorFromBackground(SportLeague.Instance.ActiveTeam, Controller.Theme.ContentColor));
                            broadcastButton.HorizontalOptions = LayoutOptions.FillAndExpand;
                            broadcastButton.Padding = new Thickness(15, 5, 15, 5);
                            BottomSheet.AddButton(broadcastButton);
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }


                // Styling and handlers are shared by the past-day and today cases, and are reached
                // only after PLAY BY PLAY was added to the sheet.
                playbyplay.BackgroundColor = Controller.PrimaryColorFromBackground(SportLeague.Instance.ActiveTeam, Controller.Theme.ContentColor);
                playbyplay.FontAttributes = FontAttributes.Bold;
                playbyplay.TextColor = Controller.GetTextColor(Controller.PrimaryColorFromBackground(SportLeague.Instance.ActiveTeam, Controller.Theme.ContentColor));
                playbyplay.HorizontalOptions = LayoutOptions.FillAndExpand;
                playbyplay.Padding = new Thickness(15, 5, 15, 5);

                // A played game opens the play-by-play viewer. An unplayed one must pass the
                // lineup, salary cap and coaches checks in that order; the && chain stops at the
                // first failure, so at most one warning alert is pushed per click.
                playbyplay.OnClick = async () => {
                    if (Game.Simmed)
                    {
                        // For a played game, the page is pushed first and the popups are cleared
                        // afterwards.
                        Controller.Push(new PlayByPlay(Game, FromPage.Office), true);
                        await PopupNavigation.Instance.PopAllAsync(true);
                    }
                    else if(!InvalidLineupNotification() && !InvalidSalaryCapNotification() && !InvalidCoachesNotification())
                    {
                        // For a live game, the popups are cleared first, the menu is reduced to
                        // Exit, and the page is force-pushed.
                        await PopupNavigation.Instance.PopAllAsync(true);
                        Controller.App.SetVisibleOnly(new List<string> { "Exit" });
                        Controller.ForcePush(new PlayByPlay(Game, FromPage.Office), true);
                    }
                };
                // The same three checks guard the pre-game report; on success, all popups close
                // before the page is pushed.
                broadcastButton.OnClick = async () => {
                    if (!InvalidLineupNotification() && !InvalidSalaryCapNotification() && !InvalidCoachesNotification())
                    {
                        await PopupNavigation.Instance.PopAllAsync(true);
                        Controller.Push(new PreGame(Game, FromPage.Office));
                    }
                };
            }

        }

        /// <summary>
        /// Adds the sim button and header for an unsimmed Day and fixes the run's target. For
        /// today's sheet, Day becomes the next DayList entry, so one click simulates exactly one
        /// day: today Id 40 gives target Id 41. For a later day the label reads SIM TO plus the
        /// date, and the target is that day itself.
        /// </summary>
        private void DaySimmed(CustomButton playbyplay)
        {
            SimButton = new CustomButton
            {
                Text = Day.Id == SportLeague.Instance.Today.Id ? "SIM DAY" : "SIM TO " + Day.Date.ToString("d MMMM yyyy").ToUpper(),
                BackgroundColor = Controller.PrimaryColorFromBackground(SportLeague.Instance.ActiveTeam, Controller.Theme.ContentColor),
                FontAttributes = FontAttributes.Bold,
                TextColor = Controller.GetTextColor(Controller.PrimaryColorFromBackground(SportLeague.Instance.ActiveTeam, Controller.Theme.ContentColor)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(15, 5),

            };
            BottomSheet.SetHeader(Controller.PrimaryColorFromBackground(SportLeague.Instance.ActiveTeam, Controller.Theme.ContentColor), Day.Date.ToString("d MMMM yyyy"));
            if (Day.Id == SportLeague.Instance.Today.Id)
            {
                // When Day.Id equals the last index of DayList, Day is looked up in place instead
                // of advanced. The target then stays today, and the worker loop simulates no day
                // and only runs the season-end check.
                if(Day.Id == SportLeague.Instance.DayManager.DayList.Count - 1)
                {
                    Day = SportLeague.Instance.DayManager.DayList[SportLeague.Instance.DayManager.DayList.IndexOf(Day)];
                }
                else
                {
                    Day = SportLeague.Instance.DayManager.DayList[SportLeague.Instance.DayManager.DayList.IndexOf(Day) + 1];
                }
            }
            // The click hides play-by-play and toggles the run; pressing again while a run is
            // active stops it, because Simulation flips IsSimming.
            SimButton.OnClick = async () => {
                if (playbyplay != null)
                {
                    playbyplay.IsVisible = false;
                }
                // true: a run started from the button animates, unlike ForceSim starts and the
                // restarts made by UnpauseSimulation.
                Simulation(true);
            };
            BottomSheet.AddButton(SimButton);
        }

        #endregion

        #region Simulation

        /// <summary>
        /// Flips IsSimming, then either starts the worker loop or stops the run, unless the league
        /// is near the end of DayList, where NewYear takes over. The loop simulates one day per
        /// iteration while Today.Id &lt; Day.Id. It leaves early by throwing TaskCanceledException
        /// when a state check fails or Token is cancelled; the catch ignores that type and logs any
        /// other exception.
        /// </summary>
        private async void Simulation(bool animate)
        {
            IsSimming = !IsSimming;
            // Example: with the last day Id at 300, a DayId of 298 or more skips simulation and
            // goes to NewYear, which stops the run and simulates to day 301.
            if (SportLeague.Instance.DayManager.DayId >= SportLeague.Instance.DayManager.DayList.Last().Id - 2)
            {
                NewYear();
            }
            else
            {
                // Called on both the start path and the stop path of the toggle.
                BottomSheet.StartSimulation(Day, animate);
                if (IsSimming)
                {
                    Task simulation = null;
                    // The same button becomes the stop control while the run lasts.
                    SimButton.Text = "STOP SIM";
                    SimButton.IsVisible = true;
                    if (FirstOpen)
                    {
                        // Only the first start of this instance waits; FirstOpen is cleared, so
                        // restarts from UnpauseSimulation skip the delay.
                        await Task.Delay(100);
                        FirstOpen = false;
                    }
                    // Everything up to the catch runs on a worker thread, not on the UI thread.
                    simulation = Task.Run(async () =>
                    {
                        try
                        {
                            // IsSimming is true here, so the host is told the run is active.
                            SetSimming(IsSimming);
                            // When Day is already Today, no day is simulated; only the season-end
                            // check in the else-if runs.
                            if (SportLeague.Instance.Today.Id != Day.Id)
                            {
                                while(SportLeague.Instance.Today.Id < Day.Id)
                                {
                                    // GameOver may call StopSimulation, which cancels Token, so no
                                    // further day is simulated in this run.
                                    GameOver();
                                    // The three state checks run before every day. The first
                                    // failure pushes its alert, shows pending injury alerts,
                                    // reports the run as stopped and throws, so the day is not
                                    // simulated.
                                    if (InvalidLineupNotification())
                                    {
                                        List<PopupPage> notif = new List<PopupPage>();
                                        await InjuryNotifications();
                                        foreach (var item in notif)
                                        {
                                            await PopupNavigation.Instance.PushAsync(item, true);
                                        }
                                        OnSimulationStopped();
                                        throw new TaskCanceledException(simulation);
                                    }
                                    else if (InvalidSalaryCapNotification())
                                    {
                                        List<PopupPage> notif = new List<PopupPage>();
                                        await InjuryNotifications();
                                        foreach (var item in notif)
                                        {
                                            await PopupNavigation.Instance.PushAsync(item, true);
                                        }
                                        OnSimulationStopped();
                                        throw new TaskCanceledException(simulation);
                                    }
                                    else if (InvalidCoachesNotification())
                                    {
                                        List<PopupPage> notif = new List<PopupPage>();
                                        await InjuryNotifications();
                                        foreach (var item in notif)
                                        {
                                            await PopupNavigation.Instance.PushAsync(item, true);
                                        }
                                        OnSimulationStopped();
                                        throw new TaskCanceledException(simulation);
                                    }
                                    // The first notification pass handles alerts already pending
                                    // for the current Today, including ones left by a paused run,
                                    // which then surface on the restart.
                                    Notifications();
                                    // A notification above may have paused the run.
                                    // PauseSimulation runs before the first await in those async
                                    // void methods, so Token is already cancelled when control
                                    // returns here.
                                    if (Token.IsCancellationRequested)
                                    {
                                        throw new TaskCanceledException(simulation);
                                    }
                                    // Advances exactly one day past the current Today.
                                    SportLeague.Instance.Sim(SportLeague.Instance.Today.Id + 1);
                                    // The host's date label and side bar are refreshed after each
                                    // day.
                                    Controller.SetActiveDate(SportLeague.Instance.Today.Date.ToLongDateString());
                                    Controller.SetSideBar();
                                    Interstitial();
                                    // OnDaySimmed and BottomSheet.Sim follow the league update, so
                                    // both see the new Today.
                                    OnDaySimmed();
                                    BottomSheet.Sim();
                                    // The second pass picks up the alerts produced by the day just
                                    // simulated.
                                    Notifications();
                                    // PlayoffsMatchup reads the previous day's PlayoffMatchup
                                    // flag, Playoffs handles decided series and new rounds, and
                                    // NewYear ends the season when Today is within two days of the
                                    // last Id.
                                    PlayoffsMatchup();
                                    Playoffs();
                                    NewYear();
                                    // The second cancellation check catches a pause or stop raised
                                    // by anything after the day was simulated.
                                    if (Token.IsCancellationRequested)
                                    {
                                        throw new TaskCanceledException(simulation);
                                    }
                                }
                            }
                            else if (SportLeague.Instance.Today.Id >= SportLeague.Instance.DayManager.DayList.Last().Id - 2)
                            {
                                NewYear();
                            }
                            // Normal completion, with the target reached: the run stops and the
                            // top popup closes.
                            StopSimulation();
                        }
                        catch (Exception ex)
                        {
                            // TaskCanceledException is the loop's own exit signal, so only other
                            // exceptions are logged.
                            if (ex.GetType() != typeof(TaskCanceledException))
                            {
                                string test = ex.StackTrace;
                                // The message and stack trace are sent through the platform
                                // service resolved by DependencyService.
                                DependencyService.Get<IHLM>().LogException(ex.Message + " STK: " + test);
                            }
                        }

                    }).ContinueWith((t) =>
                    {
                        if (t.IsFaulted)
                        {
                            throw t.Exception;
                        }
                    });
                }
                else
                {
                    // Reached when the toggle has just set IsSimming to false, that is, the second
                    // press of the sim button.
                    StopSimulation();
                }
            }
            

        }

        /// <summary>
        /// Checks SportLeague.Instance.GameOver before each simulated day. With an active
        /// challenge, it offers saving the challenge and quitting to the main menu; otherwise, when
        /// the app is not Pro, it shows the trial-ended alert with a link to the Pro popup. Both
        /// paths stop the run first. When GameOver is false, or the app is Pro and there is no
        /// challenge, nothing happens.
        /// </summary>
        private void GameOver()
        {
            if(SportLeague.Instance.GameOver && SportLeague.Instance.Challenge != null)
            {
                StopSimulation();
                List<CustomButton> buttons = LayoutFactory.GetButtons(new List<string>() { "SAVE AND QUIT" , "DISMISS" }, new List<bool>() { false, true });
                buttons[0].OnClick = () =>
                {
                    //Save challenge without saving the state of the game at the beginning
                    Controller.SaveChallenge(SportLeague.Instance.Challenge, SportLeague.Instance.SaveFile);
                    Controller.App.SetMainMenu();
                    PopupNavigation.Instance.PopAsync(true);
                };
                buttons[1].OnClick = () =>
                {
                    PopupNavigation.Instance.PopAsync(true);
                };
                // Pushed without awaiting, so the loop continues to its checks while the alert
                // opens.
                PopupNavigation.Instance.PushAsync(new BLM21.Notifications.Alert(SportLeague.Instance.ActiveTeam, "Challenge ended!", "This challenge is over. You can start again or try the next one!", buttons, true,false));
            }
            else if (SportLeague.Instance.GameOver && !Controller.App.Pro)
            {
                StopSimulation();
                // The first button closes this alert before pushing the Pro popup; DISMISS only
                // closes it.
                List<CustomButton> buttons = LayoutFactory.GetButtons(new List<string>() { "GET " + SportLeague.Instance.APP_NAME + " PRO", "DISMISS" }, new List<bool>() { false, true });
                buttons[0].OnClick = () =>
                {
                    PopupNavigation.Instance.PopAsync(true);
                    PopupNavigation.Instance.PushAsync(new ProNotification(null));
                };
                buttons[1].OnClick = () =>
                {
                    PopupNavigation.Instance.PopAsync(true);
                };
                PopupNavigation.Instance.PushAsync(new BLM21.Notifications.Alert(SportLeague.Instance.ActiveTeam, "Trial ended!", "You reached the maximum amount of seasons allowed in the trial version. If you liked the game, you can get the Pro version to continue.", buttons, true, false));
            }
        }

        /// <summary>
        /// Calls AddIntersitial only when the newly simulated Today has one of three fixed Ids;
        /// every other day does nothing.
        /// </summary>
        private void Interstitial()
        {
            if(SportLeague.Instance.Today.Id == 15 || SportLeague.Instance.Today.Id == 296 || SportLeague.Instance.Today.Id == 135)
            {
                Controller.AddIntersitial();
            }
        }

        /// <summary>
        /// Runs every notification source in a fixed order, starting each without awaiting. Each
        /// runs synchronously up to its first await, so several popups may be pushed in one pass,
        /// and Token is already cancelled when this method returns if any of them paused.
        /// </summary>
        private void Notifications()
        {
            ContractNotifications();
            TradeNotifications();
            ProgressionNotifications();
            InjuryNotifications();
            RFANotifications();
            GeneralNotifications();
        }

        /// <summary>
        /// Ends the season once Today is within two days of the last DayList Id. It stops the run,
        /// then on the main thread shows the loading page, simulates to one past the last day Id,
        /// sleeps one second and force-pushes Office or Calendar.
        /// </summary>
        private void NewYear()
        {
            if(SportLeague.Instance.Today.Id >= SportLeague.Instance.DayManager.DayList.Last().Id - 2)
            {
                StopSimulation();
                // Captured before the dispatch, while ActivePage still names the page the user was
                // on. Example: starting from Office rebuilds Office; starting from any other page
                // lands on Calendar.
                bool isFormOffice = Controller.App.ActivePage == "Office";
                Device.BeginInvokeOnMainThread(() =>
                {
                    //Show loading page then push to right page after a second
                    Controller.ForcePush(new Loading(null));
                    SportLeague.Instance.Sim(SportLeague.Instance.DayManager.DayList.Last().Id + 1);
                    System.Threading.Thread.Sleep(1000);
                    if (isFormOffice)
                    {
                        Controller.ForcePush(new Office(null));
                    }
                    else
                    {
                        Controller.ForcePush(new Calendar());
                    }
                });
            }
        }

        /// <summary>
        /// When the day before Today carried the PlayoffMatchup flag, adds every game of the user's
        /// series in the active round to the host through AddPlayoffGame. A home game gets "vs"
        /// plus the away city, and an away game gets "@" plus the home city.
        /// </summary>
        private void PlayoffsMatchup()
        {
            // When no day has Id Today.Id - 1, previousDay is null and nothing is added.
            LegacyDay previousDay = SportLeague.Instance.DayManager.DayList.FirstOrDefault(x => x.Id == SportLeague.Instance.Today.Id - 1);
            // Round and series list follow ActiveTeam.IsMinor, so a minor active team reads
            // MinorPlayoffs and a major one reads MajorPlayoffs.
            int playoffRound = SportLeague.Instance.ActiveTeam.IsMinor ? SportLeague.Instance.MinorPlayoffs.ActiveRound : SportLeague.Instance.MajorPlayoffs.ActiveRound;
            List<LegacySerie> playoffList = SportLeague.Instance.ActiveTeam.IsMinor ? SportLeague.Instance.MinorPlayoffs.PlayoffList : SportLeague.Instance.MajorPlayoffs.PlayoffList;
            if (previousDay != null && previousDay.PlayoffMatchup)
            {
                foreach (LegacySerie serie in playoffList.Where(x => x.Round == playoffRound))
                {
                    // Only the user's series contributes, whether the user is the higher or the
                    // lower seed.
                    if (serie.Higher.Id == SportLeague.Instance.ActiveTeam.Id || serie.Lower.Id == SportLeague.Instance.ActiveTeam.Id)
                    {
                        foreach (LegacyGame game in serie.Games)
                        {
                            // The calendar day is matched on day and month only, so the year plays
                            // no part, and First needs a match to exist.
                            LegacyDay playedDay = SportLeague.Instance.DayManager.DayList.First(x => x.Date.Day == game.Date.Day && x.Date.Month == game.Date.Month);
                            LegacyTeam opponent = game.GetOtherTeam(SportLeague.Instance.ActiveTeam);
                            string subtitle = "";
                            if (game.Home.Id == SportLeague.Instance.ActiveTeam.Id)
                            {
                                subtitle = "vs " + game.Away.ShortCity;
                            }
                            else
                            {
                                subtitle = "@ " + game.Home.ShortCity;
                            }
                            // Payload order is played day, subtitle, then opponent logo, the same
                            // as in Playoffs.
                            AddPlayoffGame(new object[] { playedDay, subtitle, Controller.GetTeamLogo(opponent, ImageSize.Medium) });
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// Runs only on playoff days: first for the major league, then for the minor one when
        /// MinorLeague is enabled. If the user's decided series in the active round has no unplayed
        /// game and fewer than 7 games, the days from Today through Today + 7 are removed; if the
        /// previous day opened a new round, the new series' games are added.
        /// </summary>
        private void Playoffs()
        {
            if (SportLeague.Instance.Today.Playoffs)
            {
                // A series matches when its Winner or Looser is the active team; series without a
                // winner are skipped, so removal happens only once the series is decided.
                if (SportLeague.Instance.MajorPlayoffs.PlayoffList.Where(x => x.Round == SportLeague.Instance.MajorPlayoffs.ActiveRound).FirstOrDefault(x => x.Winner != null && (x.Winner.Id == SportLeague.Instance.ActiveTeam.Id || x.Looser.Id == SportLeague.Instance.ActiveTeam.Id)) is LegacySerie simSerie)
                {
                    if (simSerie.Games.Count(x => !x.Simmed) == 0 && simSerie.Games.Count() < 7)
                    {
                        // The window includes both ends. Example: a series won in 5 games with
                        // Today Id 250 removes days 250 through 257, eight days.
                        foreach (LegacyDay day in SportLeague.Instance.DayManager.DayList.Where(x => x.Id >= SportLeague.Instance.Today.Id && !(x.Id > SportLeague.Instance.Today.Id + 7)))
                        {
                            RemovePlayoffGame?.Invoke(day);
                        }
                    }
                }
                if (SportLeague.Instance.DayManager.DayList.FirstOrDefault(x => x.Id == SportLeague.Instance.Today.Id - 1).NewPlayoffRound)
                {
                    foreach (LegacySerie serie in SportLeague.Instance.MajorPlayoffs.PlayoffList.Where(x => x.Round == SportLeague.Instance.MajorPlayoffs.ActiveRound))
                    {
                        if (serie.Higher.Id == SportLeague.Instance.ActiveTeam.Id || serie.Lower.Id == SportLeague.Instance.ActiveTeam.Id)
                        {
                            foreach (LegacyGame game in serie.Games)
                            {
                                // The day comes from game.GetDay() here, not from the
                                // day-and-month search used in PlayoffsMatchup.
                                LegacyDay playedDay = game.GetDay();
                                string subtitle = "";
                                if (game.Home.Id == SportLeague.Instance.ActiveTeam.Id)
                                {
                                    subtitle = "vs " + game.Away.ShortCity;
                                }
                                else
                                {
                                    subtitle = "@ " + game.Home.ShortCity;
                                }
                                AddPlayoffGame(new object[] { playedDay, subtitle, Controller.GetTeamLogo(game.GetOtherTeam(SportLeague.Instance.ActiveTeam), ImageSize.Medium) });
                            }
                        }
                    }
                }
                // The minor block mirrors the major one, using MinorPlayoffs and the previous
                // day's NewPlayoffRoundMinor flag.
                if (SportLeague.Instance.GameConfig.MinorLeague)
                {
                    if (SportLeague.Instance.MinorPlayoffs.PlayoffList.Where(x => x.Round == SportLeague.Instance.MinorPlayoffs.ActiveRound).FirstOrDefault(x => x.Winner != null && (x.Winner.Id == SportLeague.Instance.ActiveTeam.Id || x.Looser.Id == SportLeague.Instance.ActiveTeam.Id)) is LegacySerie simSerieMinor)
                    {
                        if (simSerieMinor.Games.Count(x => !x.Simmed) == 0 && simSerieMinor.Games.Count() < 7)
                        {
                            foreach (LegacyDay day in SportLeague.Instance.DayManager.DayList.Where(x => x.Id >= SportLeague.Instance.Today.Id && !(x.Id > SportLeague.Instance.Today.Id + 7)))
                            {
                                RemovePlayoffGame?.Invoke(day);
                            }
                        }
                    }
                    if (SportLeague.Instance.DayManager.DayList.FirstOrDefault(x => x.Id == SportLeague.Instance.Today.Id - 1).NewPlayoffRoundMinor)
                    {
                        foreach (LegacySerie serie in SportLeague.Instance.MinorPlayoffs.PlayoffList.Where(x => x.Round == SportLeague.Instance.MinorPlayoffs.ActiveRound))
                        {
                            if (serie.Higher.Id == SportLeague.Instance.ActiveTeam.Id || serie.Lower.Id == SportLeague.Instance.ActiveTeam.Id)
                            {
                                foreach (LegacyGame game in serie.Games)
                                {
                                    LegacyDay playedDay = game.GetDay();
                                    string subtitle = "";
                                    if (game.Home.Id == SportLeague.Instance.ActiveTeam.Id)
                                    {
                                        subtitle = "vs " + game.Away.ShortCity;
                                    }
                                    else
                                    {
                                        subtitle = "@ " + game.Home.ShortCity;
                                    }
                                    AddPlayoffGame(new object[] { playedDay, subtitle, Controller.GetTeamLogo(game.GetOtherTeam(SportLeague.Instance.ActiveTeam), ImageSize.Medium) });
                                }
                            }
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// When trade alerts are enabled, handles only the first trade alert dated today. Outside
        /// the trade window, or when the alert is invalid, it is deleted without a popup. A valid
        /// offer with assets on both sides pauses the run and shows the trade popup with decline,
        /// accept and edit. Later alerts of the same day wait for a later notification pass.
        /// </summary>
        private async void TradeNotifications()
        {
            if (SportLeague.Instance.GameConfig.TradeAlert)
            {
                // ToList takes a snapshot, so removing entries from Notifications below does not
                // change this list.
                List<LegacyAlert> alertsReceived = SportLeague.Instance.Notifications.Where(x => x.DayID == SportLeague.Instance.Today.Id && x.IsTrade).ToList();
                if (alertsReceived.Count > 0)
                {
                    //Remove notification if it's over the trade deadline period
                    if (SportLeague.Instance.Today.Date.Month == 8 && SportLeague.Instance.Today.Date.Day >= 25 || !SportLeague.Instance.Today.Trade)
                    {
                        // Reached on 25 August or later, or when Today.Trade is false, since &&
                        // binds tighter than ||. Example: 28 August removes the alert even on a
                        // trade day.
                        LegacyAlert remove = alertsReceived.First();
                        SportLeague.Instance.Notifications.Remove(remove);
                    }
                    else
                    {
                        LegacyAlert alert = alertsReceived.First();
                        if (alert.IsValid())
                        {
                            LegacyTeam awayTeam = alert.AwayTeam;
                            List<Athlete> userPlayer = alert.UserPlayer;
                            List<LegacyPick> userPick = alert.UserPick;
                            List<Athlete> awayPlayer = alert.AwayPlayer;
                            List<LegacyPick> awayPick = alert.AwayPick;

                            // Needs at least one player or pick on each side. Example: one user
                            // pick against no away assets shows no popup, and the alert stays in
                            // Notifications.
                            if ((userPick.Count + userPlayer.Count) > 0 && (awayPick.Count + awayPlayer.Count) > 0)
                            {
                                IsSimming = false;
                                PauseSimulation();

                                // The offer is rebuilt from the alert's assets, with the user team
                                // as the first party.
                                TradeNotification tradeNotification = new TradeNotification(new LegacyTradeOffer(SportLeague.Instance.UserTeam, awayTeam, userPlayer, awayPlayer, userPick, awayPick));
                                await PopupNavigation.Instance.PushAsync(tradeNotification);

                                // Decline drops the alert and resumes the run through
                                // UnpauseSimulation.
                                tradeNotification.GetDecline().OnClick = () =>
                                {
                                    SportLeague.Instance.Notifications.Remove(alert);
                                    UnpauseSimulation();
                                };
                                // Accept runs the TRADE action directly, or behind an Are you
                                // sure? alert when ConfirmTrade is on. In that case TRADE first
                                // pops the confirmation, leaving the trade popup on top for
                                // UnpauseSimulation to close.
                                tradeNotification.GetAccept().OnClick = () =>
                                {
                                    List<CustomButton> buttons = LayoutFactory.GetButtons(new List<string>() { "TRADE", "CANCEL" }, new List<bool>() { false, true });
                                    buttons[0].OnClick = async () => {
                                        if (SportLeague.Instance.GameConfig.ConfirmTrade)
                                        {
                                            await PopupNavigation.Instance.PopAsync(true);
                                        }
                                        SportLeague.Instance.Notifications.Remove(alert);
                                        // The alert is removed before trying the trade; a failed
                                        // trade shows an error, and the run stays paused.
                                        if (SportLeague.Instance.Trade(SportLeague.Instance.UserTeam, awayTeam, userPlayer, awayPlayer, userPick, awayPick))
                                        {
                                            UnpauseSimulation();
                                        }
                                        else
                                        {
                                            Controller.Notification("Trade failed", NotificationType.Error);
                                        }
                                    };
                                    buttons[1].OnClick = () =>
                                    {
                                        PopupNavigation.Instance.PopAsync(true);
                                    };

                                    if (SportLeague.Instance.GameConfig.ConfirmTrade)
                                    {
                                        PopupNavigation.Instance.PushAsync(new BLM21.Notifications.Alert(SportLeague.Instance.UserTeam, "Are you sure?", "", buttons, true, true));
                                    }
                                    else
                                    {
                                        buttons[0].OnClick();
                                    }

                                };
                                // Edit drops the alert, closes all popups and opens the Trade page
                                // filled with the same assets; nothing restarts the run here.
                                tradeNotification.GetEdit().OnClick = () =>
                                {
                                    SportLeague.Instance.Notifications.Remove(alert);
                                    PopupNavigation.Instance.PopAllAsync(true);
                                    Controller.Push(new Trade(SportLeague.Instance.UserTeam, awayTeam, userPlayer, awayPlayer, userPick, awayPick), true);
                                };
                            }
                        }
                        else
                        {
                            SportLeague.Instance.Notifications.Remove(alert);
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// When notifications are on and today carries notification 13, lists the user team's
        /// players whose overall changed, largest gain first, and pauses the run to show them. When
        /// no player changed, nothing is shown and the notification stays in today's list.
        /// </summary>
        private async void ProgressionNotifications()
        {
            //Show progression notification
            if (SportLeague.Instance.GameConfig.Notifications)
            {
                //Check if today has the ProgressionNotification
                if (SportLeague.Instance.Today.Notifications.Count(x => x.Id == 13) > 0)
                {
                    List<string[]> metadata = new List<string[]>();
                    int i = 0;
                    // Each row array holds name, potential, delta with overall, motivation colour,
                    // row colour, delta colour, text size and player Id, in that order.
                    foreach (Athlete player in SportLeague.Instance.PlayerList.Where(x => x.TeamId == SportLeague.Instance.UserTeam.Id && x.GetDeltaOverall() != 0).OrderByDescending(x => x.GetDeltaOverall()))
                    {
                        // Example: delta 3 with overall 72 gives "+3(72)" in green; delta -2 with
                        // overall 65 gives "-2(65)" in red, because int.ToString already includes
                        // the minus sign.
                        int delta = player.GetDeltaOverall();
                        string deltaString = delta.ToString();
                        string deltaColor = Controller.GetHexString(Xamarin.Forms.Color.Red);
                        if (delta > 0)
                        {
                            deltaColor = Controller.GetHexString(Xamarin.Forms.Color.Green);
                            deltaString = "+" + delta.ToString();
                        }
                        // i alternates the row background: even rows use RowColor, odd rows
                        // AlternateRowColor.
                        metadata.Add(new string[] { player.ShortName, player.Potential.ToString(), deltaString + "(" + player.Overall + ")", Controller.GetHexString(Controller.GetColor(player.Motivation)), i % 2 == 0 ? Controller.GetHexString(Controller.UserConfig.Theme.RowColor) : Controller.GetHexString(Controller.UserConfig.Theme.AlternateRowColor), deltaColor, Controller.Theme.TextSize.ToString(), player.Id.ToString() });
                        i += 1;
                    }
                    if (metadata.Count > 0)
                    {
                        IsSimming = false;
                        PauseSimulation();

                        ProgressionNotification progression = new ProgressionNotification(metadata);

                        // Both buttons remove notification 13 so it is not shown again. Dismiss
                        // resumes the run; More closes all popups and opens the progression list,
                        // leaving the run paused.
                        progression.GetDismiss().OnClick = async () =>
                        {
                            LegacyNotification notification = SportLeague.Instance.Today.Notifications.FirstOrDefault(x => x.Id == 13);
                            if (notification != null)
                            {
                                SportLeague.Instance.Today.Notifications.Remove(notification);
                            }
                            UnpauseSimulation();
                        };

                        progression.GetMore().OnClick = async () =>
                        {
                            LegacyNotification notification = SportLeague.Instance.Today.Notifications.FirstOrDefault(x => x.Id == 13);
                            if (notification != null)
                            {
                                SportLeague.Instance.Today.Notifications.Remove(notification);
                            }
                            await PopupNavigation.Instance.PopAllAsync(true);
                            Controller.Push(new Lists.ProgressionList(), true);
                        };

                        await PopupNavigation.Instance.PushAsync(progression);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the first offer-sheet alert dated today, with compensation picks computed from the
        /// contract's salary, length and offering team; a null compensation list invalidates the
        /// offer sheet instead. Every button removes the alert. If it was the day's only offer, the
        /// run resumes; otherwise the popup is popped and the method calls itself to show the next
        /// alert.
        /// </summary>
        private async void RFANotifications()
        {
            if (SportLeague.Instance.Notifications.Count(x => x.DayID == SportLeague.Instance.Today.Id && x.IsContract) > 0)
            {
                // count is taken when the popup is built; the handlers compare it with 1, and each
                // recursive call recounts after the removal.
                LegacyAlert alertReceived = SportLeague.Instance.Notifications.FirstOrDefault(x => x.DayID == SportLeague.Instance.Today.Id && x.IsContract);
                int count = SportLeague.Instance.Notifications.Count(x => x.DayID == SportLeague.Instance.Today.Id && x.IsContract);
                if (alertReceived != null)
                {
                    //Check if contract is still valid if the initial team sign the player during the regular season
                    bool isUsable = SportLeague.Instance.Verification.CheckContractOfferIsTeamValid(alertReceived.Player, SportLeague.Instance.UserTeam, alertReceived.Contract) == LegacyCore.Utils.Response.OK;
                    // The offering team is looked up by Contract.TeamId; First needs that team in
                    // TeamList.
                    List<LegacyPick> compensations = SportLeague.Instance.RFACompensation(alertReceived.Contract.Salary, alertReceived.Contract.Length, SportLeague.Instance.TeamList.First(x => x.Id == alertReceived.Contract.TeamId));
                    if (compensations != null)
                    {
                        // Pauses only an active run, so recursive calls from the buttons, which
                        // find IsSimming already false, do not pause again.
                        if (IsSimming)
                        {
                            IsSimming = false;
                            PauseSimulation();
                        }
                        if (alertReceived.IsContract)
                        {
                            // Without Recall, the user gets MATCH, GIVE and a remind option, and
                            // MATCH is disabled when isUsable is false.
                            if (!alertReceived.Recall)
                            {
                                // Suffix added to the message only when picks exist; an empty list
                                // leaves out both the suffix and the pick lines.
                                string plural = compensations.Count == 0 ? "" : " and receive these draft picks";
                                string message = "";
                                List<CustomButton> buttons = LayoutFactory.GetButtons(new List<string>() { "MATCH", "GIVE", "REMIND ME IN " + SportLeague.Instance.RFA_MATCH_DAYS + " DAYS" }, new List<bool>() { false, false, true });
                                if (!isUsable)
                                {
                                    // MATCH is disabled because the offer can't be matched under
                                    // the cap.
                                    buttons[0].Disable(false);
                                    message = alertReceived.Player.FirstName + " " + alertReceived.Player.LastName + " has received an offer sheet from " + SportLeague.Instance.TeamList.First(x => x.Id == alertReceived.Contract.TeamId).City + " worth " + alertReceived.Contract.Short() + ". You can either match the offer and keep the player or give the player" + plural + ".  However, you don't have the cap space to match the offer." + Environment.NewLine + Environment.NewLine;
                                }
                                else
                                {
                                    message = alertReceived.Player.FirstName + " " + alertReceived.Player.LastName + " has received an offer sheet from " + SportLeague.Instance.TeamList.First(x => x.Id == alertReceived.Contract.TeamId).City + " worth " + alertReceived.Contract.Short() + ". You can either match the offer and keep the player or give the player" + plural + ". You have " + SportLeague.Instance.RFA_MATCH_DAYS + " days to make your decision." + Environment.NewLine + Environment.NewLine;
                                }
                                if (compensations.Count != 0)
                                {
                                    foreach (LegacyPick pick in compensations)
                                    {
                                        message += pick.ToString() + Environment.NewLine;
                                    }
                                }

                                buttons[0].OnClick = async () =>
                                {
                                    SportLeague.Instance.Notifications.Remove(alertReceived);
                                    SportLeague.Instance.UserTeam.MatchOfferSheet(true, alertReceived.Player);
                                    // count == 1 means this was the day's last offer sheet, so
                                    // UnpauseSimulation closes the popup; otherwise it is popped
                                    // here, and the recursion shows the next alert.
                                    if (count == 1)
                                    {
                                        UnpauseSimulation();
                                    }
                                    else
                                    {
                                        await PopupNavigation.Instance.PopAsync(true);
                                        RFANotifications();
                                    }
                                };
                                buttons[1].OnClick = async () =>
                                {
                                    SportLeague.Instance.Notifications.Remove(alertReceived);
                                    SportLeague.Instance.UserTeam.MatchOfferSheet(false, alertReceived.Player);
                                    if (count == 1)
                                    {
                                        UnpauseSimulation();
                                    }
                                    else
                                    {
                                        await PopupNavigation.Instance.PopAsync(true);
                                        RFANotifications();
                                    }
                                };
                                // Remind only removes the alert; MatchOfferSheet is not called, so
                                // the sheet stays undecided.
                                buttons[2].OnClick = async () =>
                                {
                                    SportLeague.Instance.Notifications.Remove(alertReceived);
                                    if(count == 1)
                                    {
                                        UnpauseSimulation();
                                    }
                                    else
                                    {
                                        await PopupNavigation.Instance.PopAsync(true);
                                        RFANotifications();
                                    }
                                };

                                await PopupNavigation.Instance.PushAsync(new BLM21.Notifications.Alert(SportLeague.Instance.UserTeam, "OFFER SHEET", message, buttons, true, false));
                            }
                            else
                            {
                                // With Recall the decision can't be put off: only MATCH and GIVE
                                // are offered, and MATCH is disabled without cap space.
                                string plural = compensations.Count == 0 ? "" : " You will receive these draft pick in compensation.";
                                string message = "";
                                List<CustomButton> buttons = LayoutFactory.GetButtons(new List<string>() { "MATCH", "GIVE" }, new List<bool>() { false, true });
                                if (isUsable)
                                {
                                    plural = compensations.Count == 0 ? "" : " and receive these draft picks";
                                    message = alertReceived.Player.FirstName + " " + alertReceived.Player.LastName + " has received an offer sheet from " + SportLeague.Instance.TeamList.First(x => x.Id == alertReceived.Contract.TeamId).City + " worth " + alertReceived.Contract.Short() + ". You can either match the offer and keep the player or give the player" + plural + ". You need to decide now." + Environment.NewLine + Environment.NewLine;
                                    if (compensations.Count != 0)
                                    {
                                        foreach (LegacyPick pick in compensations)
                                        {
                                            message += pick.ToString() + Environment.NewLine;
                                        }
                                    }
                                }
                                else
                                {
                                    message = alertReceived.Player.FirstName + " " + alertReceived.Player.LastName + " has received an offer sheet from " + SportLeague.Instance.TeamList.First(x => x.Id == alertReceived.Contract.TeamId).City + " worth " + alertReceived.Contract.Short() + ". However you don't have the cap space to match the offer." + plural + Environment.NewLine + Environment.NewLine;
                                    if (compensations.Count != 0)
                                    {
                                        foreach (LegacyPick pick in compensations)
                                        {
                                            message += pick.ToString() + Environment.NewLine;
                                        }
                                    }
                                    buttons[0].Disable(false);
 
                                }

                                

                                // Here the sheet is resolved before the alert is removed, the
                                // reverse of the order used by the non-recall buttons.
                                buttons[0].OnClick = async () =>
                                {
                                    SportLeague.Instance.UserTeam.MatchOfferSheet(true, alertReceived.Player);
                                    SportLeague.Instance.Notifications.Remove(alertReceived);
                                    if (count == 1)
                                    {
                                        UnpauseSimulation();
                                    }
                                    else
                                    {
                                        SportLeague.Instance.Notifications.Remove(alertReceived);
                                        await PopupNavigation.Instance.PopAsync(true);
                                        RFANotifications();
                                    }
                                };
                                buttons[1].OnClick = async () =>
                                {
                                    SportLeague.Instance.UserTeam.MatchOfferSheet(false, alertReceived.Player);
                                    SportLeague.Instance.Notifications.Remove(alertReceived);
                                    if (count == 1)
                                    {
                                        UnpauseSimulation();
                                    }
                                    else
                                    {
                                        SportLeague.Instance.Notifications.Remove(alertReceived);
                                        await PopupNavigation.Instance.PopAsync(true);
                                        RFANotifications();
                                    }
                                };

                                await PopupNavigation.Instance.PushAsync(new BLM21.Notifications.Alert(SportLeague.Instance.UserTeam, "OFFER SHEET", message, buttons, true, false));
                            }
                        }

                    }
                    else
                    {
                        // Reached when RFACompensation returns null.
                        SportLeague.Instance.InvalidateOfferSheet(alertReceived.Player, alertReceived.Contract);
                    }
                }
            }
        }

        /// <summary>
        /// Handles today's injury alerts in two passes: all recovery alerts together, then only the
        /// first new-injury alert. Whether the minor or major setting applies is decided by the
        /// first alert's team. When that setting is off, no popup appears; both user lineups are
        /// rebuilt with BestLines, and the alerts stay in the list. The loop's stop paths await it;
        /// Notifications calls it without awaiting.
        /// </summary>
        private async Task InjuryNotifications()
        {
            // Today's injury alerts for players who are back from injury.
            List<LegacyAlert> healty = SportLeague.Instance.Notifications.Where(x => x.DayID == SportLeague.Instance.Today.Id && x.IsInjury && x.IsInjuryHealty).ToList();

            if (healty.Count() > 0)
            {
                bool isMinor = healty.First().AwayTeam.IsMinor;
                if ((isMinor && SportLeague.Instance.GameConfig.MinorInjuryNotifications) || !isMinor && SportLeague.Instance.GameConfig.InjuryNotifications)
                {
                    string players = "";
                    List<LegacyTeam> teams = new List<LegacyTeam>();
                    foreach (LegacyAlert alert in healty)
                    {
                        teams.Add(alert.AwayTeam);
                        players += alert.Player.FirstName + " " + alert.Player.LastName + ", ";
                    }
                    // Strips the trailing ", ". Example: "A B, C D, " becomes "A B, C D"; healty
                    // is non-empty here, so the string always ends with that pair.
                    players = players.Remove(players.Length - 2);

                    // Distinct keeps each team once when several recovered players share it, and
                    // OrderBy fixes which team is teams[0].
                    teams = teams.Distinct().OrderBy(x => x.Id).ToList();

                    List<CustomButton> inactiveButtons = LayoutFactory.GetButtons(new List<string>() { "BEST LINES", "EDIT LINES", "CONTINUE" }, new List<bool>() { false, false, true });
                    // BEST LINES rebuilds each affected team's lines and resumes; EDIT LINES opens
                    // the lineup for the first team's league and leaves the run paused; CONTINUE
                    // only resumes. All three clear the recovery alerts.
                    inactiveButtons[0].OnClick = () =>
                    {
                        foreach (LegacyAlert alert in healty)
                        {
                            SportLeague.Instance.Notifications.Remove(alert);
                        }
                        foreach (LegacyTeam team in teams)
                        {
                            team.LineUp.BestLines(true, false, true);
                        }
                        UnpauseSimulation();
                    };
                    inactiveButtons[1].OnClick = () =>
                    {
                        foreach (LegacyAlert alert in healty)
                        {
                            SportLeague.Instance.Notifications.Remove(alert);
                        }

                        PopupNavigation.Instance.PopAllAsync(true);
                        SportLeague.Instance.ActiveLeague = teams[0].LeagueId;
                        Controller.Push(new Lineup(), true);
                    };
                    inactiveButtons[2].OnClick = () =>
                    {
                        foreach (LegacyAlert alert in healty)
                        {
                            SportLeague.Instance.Notifications.Remove(alert);
                        }
                        UnpauseSimulation();
                    };

                    IsSimming = false;
                    PauseSimulation();

                    // One sentence names every recovered player; the alert is styled with the
                    // lowest-Id team.
                    await PopupNavigation.Instance.PushAsync(new BLM21.Notifications.Alert(teams.First(), "Injury Report", players + " has fully recovered from his injury and is ready to play. Do you want to edit your lineup?", inactiveButtons, true, false));
                }
                else
                {
                    //Fill in both line
                    SportLeague.Instance.UserTeam.LineUp.BestLines(true, false, true);
                    SportLeague.Instance.MinorUserTeam?.LineUp.BestLines(true, false, true);
                }
            }

            // New injuries: only the first is presented even when more exist, and the others stay
            // in Notifications.
            List<LegacyAlert> injured = SportLeague.Instance.Notifications.Where(x => x.DayID == SportLeague.Instance.Today.Id && x.IsInjury && !x.IsInjuryHealty).ToList();

            if (injured.Count() > 0)
            {
                bool isMinor = injured.First().AwayTeam.IsMinor;
                if ((isMinor && SportLeague.Instance.GameConfig.MinorInjuryNotifications) || !isMinor && SportLeague.Instance.GameConfig.InjuryNotifications)
                {
                    LegacyAlert notification = injured.First();
                    string player = notification.Player.FirstName + " " + notification.Player.LastName;
                    // Uses the player's latest injury; with none recorded, no popup is shown, the
                    // run is not paused and the alert remains.
                    LegacyInjury injury = notification.Player.Injuries.LastOrDefault();
                    if (injury != null)
                    {
                        List<CustomButton> buttons = LayoutFactory.GetButtons(new List<string>() { "BEST LINES", "EDIT LINES", "CONTINUE" }, new List<bool>() { false, false, true });
                        buttons[0].OnClick = () =>
                        {
                            SportLeague.Instance.Notifications.Remove(notification);
                            // MouvementOnInjury is passed to BestLines; when it is on, minor
                            // leagues are enabled and the team is not minor, the affiliate's lines
                            // are rebuilt as well.
                            notification.AwayTeam.LineUp.BestLines(true, SportLeague.Instance.GameConfig.MouvementOnInjury, true);
                            if (SportLeague.Instance.GameConfig.MouvementOnInjury && SportLeague.Instance.GameConfig.MinorLeague && !notification.AwayTeam.IsMinor)
                            {
                                notification.AwayTeam.GetAffiliate().LineUp.BestLines(true, true, true);
                            }
                            UnpauseSimulation();
                        };
                        buttons[1].OnClick = () =>
                        {
                            SportLeague.Instance.Notifications.Remove(notification);
                            PopupNavigation.Instance.PopAllAsync(true);
                            SportLeague.Instance.ActiveLeague = notification.AwayTeam.LeagueId;
                            Controller.Push(new Lineup(), true);
                        };
                        buttons[2].OnClick = () =>
                        {
                            SportLeague.Instance.Notifications.Remove(notification);
                            UnpauseSimulation();
                        };

                        // Pauses only after all handlers are attached and just before the popup is
                        // pushed.
                        IsSimming = false;
                        PauseSimulation();
                        await PopupNavigation.Instance.PushAsync(new BLM21.Notifications.Alert(notification.AwayTeam, "Injury Report", player + " " + injury.Description + " and is expected to miss " + injury.Recovery + " days. He has been placed on injury reserve. What would you like to do?", buttons, true, false));
                    }
                }
                else
                {
                    //Fill in both lineup
                    SportLeague.Instance.UserTeam.LineUp.BestLines(true, false, true);
                    SportLeague.Instance.MinorUserTeam?.LineUp.BestLines(true, false, true);
                }
            }
        }

        /// <summary>
        /// Returns true and pushes an Invalid Lineup alert when a user team plays today with an
        /// invalid lineup. The major team is checked first, and the minor team only when
        /// MinorLeague is on, so at most one alert is pushed per call. Every button closes all
        /// popups before acting.
        /// </summary>
        private bool InvalidLineupNotification()
        {
            // A non-null IsGame result means the user team plays today; without a game, the lineup
            // is not checked.
            if (SportLeague.Instance.IsGame(SportLeague.Instance.UserTeam.Id, SportLeague.Instance.Today, true) != null && !SportLeague.Instance.UserTeam.LineUp.IsValid())
            {
                List<CustomButton> buttons = LayoutFactory.GetButtons(new List<string>() { "BEST LINES" , "EDIT LINES", "ROSTER MOVES", "DISMISS" }, new List<bool>() { false, false, false, true });
                buttons[0].OnClick = () =>
                {
                    PopupNavigation.Instance.PopAllAsync(true);
                    SportLeague.Instance.UserTeam.LineUp.BestLines(false, false, true);
                };
                buttons[1].OnClick = () =>
                {
                    PopupNavigation.Instance.PopAllAsync(true);
                    Controller.Push(new Lineup(), true);
                };
                buttons[2].OnClick = () =>
                {
                    PopupNavigation.Instance.PopAllAsync(true);
                    Controller.Push(new RosterMove(), true);
                };
                buttons[3].OnClick = () =>
                {
                    PopupNavigation.Instance.PopAllAsync(true);
                };

                // Pushed without awaiting; callers stop on the true result, not on the popup.
                PopupNavigation.Instance.PushAsync(new Alert(SportLeague.Instance.UserTeam, "Invalid Lineup", "Your lineup is invalid", buttons,true,false));

                return true;
            }
            else if (SportLeague.Instance.GameConfig.MinorLeague && SportLeague.Instance.IsGame(SportLeague.Instance.MinorUserTeam.Id, SportLeague.Instance.Today, true) != null && !SportLeague.Instance.MinorUserTeam.LineUp.IsValid())
            {
                List<CustomButton> buttons = LayoutFactory.GetButtons(new List<string>() { "BEST LINES", "EDIT LINES", "ROSTER MOVES", "DISMISS" }, new List<bool>() { false, false, false, true });
                buttons[0].OnClick = () =>
                {
                    PopupNavigation.Instance.PopAllAsync(true);
                    // The minor BEST LINES passes different flags from the major one, and EDIT
                    // LINES opens the farm lineup.
                    SportLeague.Instance.MinorUserTeam.LineUp.BestLines(true, true, true);
                };
                buttons[1].OnClick = () =>
                {
                    PopupNavigation.Instance.PopAllAsync(true);
                    Controller.Push(new Lineup(0, LeagueId.Farm), true);
                };
                buttons[2].OnClick = () =>
                {
                    PopupNavigation.Instance.PopAllAsync(true);
                    Controller.Push(new RosterMove(), true);
                };
                buttons[3].OnClick = () =>
                {
                    PopupNavigation.Instance.PopAllAsync(true);
                };

                PopupNavigation.Instance.PushAsync(new Alert(SportLeague.Instance.MinorUserTeam, "Invalid Lineup", "Your lineup is invalid", buttons, true,false));

                return true;
            }
            return false;
        }
        /// <summary>
        /// Same pattern for the coaching staff; only the major user team is checked, and only when
        /// it plays today.
        /// </summary>
        private bool InvalidCoachesNotification()
        {
            if(SportLeague.Instance.IsGame(SportLeague.Instance.UserTeam.Id, SportLeague.Instance.Today, true) != null && !SportLeague.Instance.UserTeam.HasValidCoaches())
            {
                List<CustomButton> buttons = LayoutFactory.GetButtons(new List<string>() { "GO TO STAFF" , "DISMISS" }, new List<bool>() { false, true });
                buttons[0].OnClick = () =>
                {
                    PopupNavigation.Instance.PopAllAsync(true);
                    Controller.Push(new Staff(), true);
                };
                buttons[1].OnClick = () =>
                {
                    PopupNavigation.Instance.PopAllAsync(true);
                };

                PopupNavigation.Instance.PushAsync(new Alert(SportLeague.Instance.UserTeam, "Invalid Coaches", "Your coaching staff is invalid", buttons, true, false));
                return true;
            }

            return false;
        }
        /// <summary>
        /// Checks the user team's salary cap compliance without looking for a game today. FORFEIT
        /// opens a confirmation; YES forfeits today's game for the user team, reports the run as
        /// stopped and closes all popups, while CANCEL pops only the confirmation.
        /// </summary>
        private bool InvalidSalaryCapNotification()
        {
            if (!SportLeague.Instance.Verification.IsGameSalaryCapCompliant(SportLeague.Instance.UserTeam))
            {
                List<CustomButton> buttons = LayoutFactory.GetButtons(new List<string>() { "EDIT LINES", "ROSTER MOVES", "FORFEIT", "DISMISS" }, new List<bool>() { false, false, true });
                buttons[0].OnClick = () =>
                {
                    PopupNavigation.Instance.PopAllAsync(true);
                    Controller.Push(new Lineup(), true);
                };
                buttons[1].OnClick = () =>
                {
                    PopupNavigation.Instance.PopAllAsync(true);
                    Controller.Push(new RosterMove(), true);
                };
                buttons[2].OnClick = () =>
                {
                    List<CustomButton> confirmButtons = LayoutFactory.GetButtons(new List<string>() { "YES" , "CANCEL" }, new List<bool>() { false, true });
                    confirmButtons[0].OnClick = () =>
                    {
                        // Forfeits the game that IsGame returns for the user team today.
                        SportLeague.Instance.IsGame(SportLeague.Instance.UserTeam.Id, SportLeague.Instance.Today, true).Forfeit(SportLeague.Instance.UserTeam);
                        OnSimulationStopped();
                        PopupNavigation.Instance.PopAllAsync(true);
                    };
                    confirmButtons[1].OnClick = () =>
                    {
                        PopupNavigation.Instance.PopAsync(true);
                    };
                    PopupNavigation.Instance.PushAsync(new Alert(SportLeague.Instance.UserTeam, "Are you sure?", "The game will be lost", confirmButtons, true, false));
                };
                buttons[3].OnClick = () =>
                {
                    PopupNavigation.Instance.PopAllAsync(true);
                };

                PopupNavigation.Instance.PushAsync(new Alert(SportLeague.Instance.UserTeam, "Invalid Lineup", "You are over the salary cap", buttons, true, false));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Drains SportLeague.ContractAnswer. With contract notifications on, it pauses and shows
        /// the rows, and Dismiss clears the list and resumes; with them off, the list is cleared
        /// without a popup.
        /// </summary>
        private async void ContractNotifications()
        {
            if(SportLeague.Instance.ContractAnswer.Count > 0)
            {
                // ToList copies the rows into a new list, so clearing ContractAnswer in Dismiss
                // doesn't empty the list held by the popup.
                List<string[]> metadata = SportLeague.Instance.ContractAnswer.ToList();
                if (metadata.Count > 0 && SportLeague.Instance.GameConfig.ContractNotifications)
                {
                    IsSimming = false;
                    PauseSimulation();

                    ContractNotification contract = new ContractNotification(metadata);

                    contract.GetDismiss().OnClick = () =>
                    {
                        SportLeague.Instance.ContractAnswer.Clear();
                        UnpauseSimulation();
                    };

                    await PopupNavigation.Instance.PushAsync(contract);
                }
                else if(!SportLeague.Instance.GameConfig.ContractNotifications)
                {
                    SportLeague.Instance.ContractAnswer.Clear();
                }
            }
        }

        /// <summary>
        /// Shows at most one of today's general notifications per call, always the first in the
        /// list, and removes it after pushing. Ids up to 20 other than 13 need Notifications on,
        /// the champion Id needs ChampionNotifications, and 50 or 51 are shown whatever the
        /// settings. An entry matching none of these stays first in the list.
        /// </summary>
        private async void GeneralNotifications()
        {
            // Only the first entry of today's list is looked at in each call.
            LegacyNotification notification = SportLeague.Instance.Today.Notifications.FirstOrDefault();
            notification = RemoveDepreciatedNotifications(notification);

            // Id 13 is left to ProgressionNotifications, which removes it itself.
            if (notification != null && SportLeague.Instance.GameConfig.Notifications && notification.Id <= 20 && notification.Id != 13)
            {
                IsSimming = false;
                PauseSimulation();
                Rg.Plugins.Popup.Pages.PopupPage alert = BuildAlert(notification);
                PopupNavigation.Instance.PushAsync(alert);
                // Removing index 0 lets the next notification of the day surface on a later pass,
                // such as the one run when UnpauseSimulation restarts the loop.
                if (SportLeague.Instance.Today.Notifications.Count > 0)
                {
                    SportLeague.Instance.Today.Notifications.RemoveAt(0);
                }
            }
            else if(notification != null && SportLeague.Instance.GameConfig.ChampionNotifications && notification.Id == (int)NotifId.PlayoffChampion)
            {
                IsSimming = false;
                PauseSimulation();
                Rg.Plugins.Popup.Pages.PopupPage alert = BuildAlert(notification);
                PopupNavigation.Instance.PushAsync(alert);
                if (SportLeague.Instance.Today.Notifications.Count > 0)
                {
                    SportLeague.Instance.Today.Notifications.RemoveAt(0);
                }
            }
            else if(notification != null)
            {
                if(notification.Id == 50 || notification.Id == 51)
                {
                    IsSimming = false;
                    PauseSimulation();
                    Rg.Plugins.Popup.Pages.PopupPage alert = BuildAlert(notification);
                    PopupNavigation.Instance.PushAsync(alert);
                    if (SportLeague.Instance.Today.Notifications.Count > 0)
                    {
                        SportLeague.Instance.Today.Notifications.RemoveAt(0);
                    }
                }
            }
        }

        /// <summary>
        /// Drops the first notification when it announces a lottery (Id 2) or draft (Id 5) that is
        /// already done: it is removed from today's list and null is returned. Otherwise, the
        /// argument comes back unchanged.
        /// </summary>
        private LegacyNotification RemoveDepreciatedNotifications(LegacyNotification notification)
        {
            if (notification != null)
            {
                if (SportLeague.Instance.Today.Lottery && SportLeague.Instance.LotteryDone && notification.Id == 2)
                {
                    if (SportLeague.Instance.Today.Notifications.Count > 0)
                    {
                        SportLeague.Instance.Today.Notifications.RemoveAt(0);
                    }
                    notification = null;
                }
                else if (SportLeague.Instance.Today.Draft && SportLeague.Instance.DraftDone && notification.Id == 5)
                {
                    if (SportLeague.Instance.Today.Notifications.Count > 0)
                    {
                        SportLeague.Instance.Today.Notifications.RemoveAt(0);
                    }
                    notification = null;
                }
            }
            return notification;
        }

        /// <summary>
        /// Maps a notification Id to a non-dismissable alert. Navigation buttons close all popups
        /// and push a page, leaving the run paused, while dismiss-style buttons call
        /// UnpauseSimulation. Ids 50, 51 and the champion Id return their own popup early; an Id
        /// with no branch leaves the title empty and yields null.
        /// </summary>
        private PopupPage BuildAlert(LegacyNotification notification)
        {
            string title = "";
            string message = "";
            // Default styling team; the World Juniors and World Cup champion branches replace it
            // with the winning tournament team.
            LegacyTeam team = SportLeague.Instance.UserTeam;
            List<CustomButton> buttons = null;

            if (notification.Id == 9)
            {
                title = "Scouting Staff";
                message = "Your scouting staff is ready for assignment!";

                buttons = LayoutFactory.GetScoutingStaffAlertButtons();
                buttons[0].OnClick = async () =>
                {
                    await PopupNavigation.Instance.PopAllAsync(true);
                    Controller.Push(new Staff(1), true);
                };
                buttons[1].OnClick = () =>
                {
                    // The second button auto-assigns the scouts before resuming.
                    SportLeague.Instance.ScoutAutoAssign();
                    UnpauseSimulation();
                };
                buttons[2].OnClick = () =>
                {
                    UnpauseSimulation();
                };
            }
            else if (notification.Id == 6)
            {
                title = "The new season is starting soon!";
                message = "Check your lineup to see if you are ready!";

                buttons = LayoutFactory.GetNewSeasonAlert();
                buttons[0].OnClick = async () =>
                {
                    await PopupNavigation.Instance.PopAllAsync(true);
                    Controller.Push(new Lineup(), true);
                };
                buttons[1].OnClick = () =>
                {
                    UnpauseSimulation();
                };
            }
            else if (notification.Id == 50)
            {
                //Challenge completed
                title = "Challenge Completed!";
                message = "Congratulations on completing the " + SportLeague.Instance.Challenge.GetTitle() + "!";

                buttons = LayoutFactory.GetButtons(new List<string>() { "DISMISS" }, new List<bool>() { true });
                buttons[0].OnClick = async () =>
                {
                    // Dismiss returns to Office and sets GameOver, which GameOver() reads at the
                    // start of the next simulated day.
                    Controller.ForcePush(new Office(null), true);
                    SportLeague.Instance.GameOver = true; //Stop simming and return to main menu;
                    await PopupNavigation.Instance.PopAllAsync(true);
                };
                BLM21.Notifications.Alert alert = new BLM21.Notifications.Alert(SportLeague.Instance.UserTeam, title, message, buttons, true);
                // Success uses a green background with a check icon; Id 51 uses red with an error
                // icon.
                alert.SetBackgroundImageColor(Xamarin.Forms.Color.FromRgb(92,188,110));
                alert.SetBackgroundImage(Controller.GetFile("iccheck2x.png"));
                alert.SetDismissable(false);
                return alert;
            }
            else if (notification.Id == 51)
            {
                //Challenge failed
                title = "Challenge Failed!";
                message = "Unfortunately, you have failed the " + SportLeague.Instance.Challenge.GetTitle();

                buttons = LayoutFactory.GetButtons(new List<string>() { "DISMISS" }, new List<bool>() { true });
                buttons[0].OnClick = async () =>
                {
                    Controller.ForcePush(new Office(null), true);
                    SportLeague.Instance.GameOver = true; //Stop simming and return to main menu;
                    await PopupNavigation.Instance.PopAllAsync(true);
                };
                BLM21.Notifications.Alert alert = new BLM21.Notifications.Alert(SportLeague.Instance.UserTeam, title, message, buttons, true);
                alert.SetBackgroundImageColor(Xamarin.Forms.Color.FromRgb(209, 54, 54));
                alert.SetBackgroundImage(Controller.GetFile("icerror2x.png"));
                alert.SetDismissable(false);
                return alert;
            }
            else if (notification.Id == 1)
            {
                title = "Trade Deadline";
                message = "Today is the last day to trade before the playoffs";

                buttons = LayoutFactory.GetTradeDeadlineAlert();
                buttons[0].OnClick = async () =>
                {
                    await PopupNavigation.Instance.PopAllAsync(true);
                    Controller.Push(new Trade(), true);
                };
                buttons[1].OnClick = () =>
                {
                    UnpauseSimulation();
                };
            }
            else if (notification.Id == 8)
            {
                title = "The regular season has ended";

                buttons = LayoutFactory.GetDismissButton();
                buttons[0].OnClick = () =>
                {
                    UnpauseSimulation();
                };
            }
            else if (notification.Id == (int)NotifId.PlayoffChampion)
            {
                //Championship notification
                ChampionNotification champion = new ChampionNotification(SportLeague.Instance.GetTeam((int)notification.Metadata));

                champion.GetDismissButton().OnClick = () =>
                {
                    UnpauseSimulation();
                };
                return champion;
            }
            else if (notification.Id == 7)
            {
                //Retirement day
                title = "Retirement";
                message = "Some players and coaches have retired";

                buttons = LayoutFactory.GetButtons(new List<string>() { "GO TO RETIREMENT" , "DISMISS" }, new List<bool>() { false, true });
                buttons[0].OnClick = async () =>
                {
                    await PopupNavigation.Instance.PopAllAsync(true);
                    Controller.Push(new Retirement(), true);
                };
                buttons[1].OnClick = () =>
                {
                    UnpauseSimulation();
                };
            }
            else if (notification.Id == 2)
            {
                title = "Draft Lottery";
                message = "Today is the draft lottery";

                buttons = LayoutFactory.GetButtons(new List<string>() { "GO TO DRAFT LOTTERY" , "DISMISS" }, new List<bool>() { false, true });
                buttons[0].OnClick = async () =>
                {
                    await PopupNavigation.Instance.PopAllAsync(true);
                    Controller.App.SetVisibleOnly(new List<string> { "Exit" });
                    Controller.ForcePush(new Lottery(true), false);
                };
                buttons[1].OnClick = () =>
                {
                    UnpauseSimulation();
                };
            }
            else if (notification.Id == 5)
            {
                title = "Draft";
                message = "Today is the draft";

                buttons = LayoutFactory.GetButtons(new List<string>() { "GO TO DRAFT" , "DISMISS" }, new List<bool>() { false, true });
                buttons[0].OnClick = async () =>
                {
                    await PopupNavigation.Instance.PopAllAsync(true);
                    Controller.App.SetVisibleOnly(new List<string> { "Exit" });
                    Controller.ForcePush(new Draft(true), false);
                };
                buttons[1].OnClick = () =>
                {
                    UnpauseSimulation();
                };
            }
            else if (notification.Id == 3)
            {
                title = "Contract Extension";
                message = "Today begins the contract extension period";

                buttons = LayoutFactory.GetButtons(new List<string>() { "GO TO CONTRACTS" , "DISMISS" }, new List<bool>() { false, true });
                buttons[0].OnClick = async () =>
                {
                    await PopupNavigation.Instance.PopAllAsync(true);
                    Controller.Push(new Contract(), true);
                };
                buttons[1].OnClick = () =>
                {
                    UnpauseSimulation();
                };
            }
            else if (notification.Id == 12)
            {
                title = "Free Agency";
                message = "Today begins the free agency period";

                buttons = LayoutFactory.GetButtons(new List<string>() { "GO TO FREE AGENCY" , "DISMISS" }, new List<bool>() { false, true });
                buttons[0].OnClick = async () =>
                {
                    await PopupNavigation.Instance.PopAllAsync(true);
                    Controller.Push(new FreeAgency(), true);
                };
                buttons[1].OnClick = () =>
                {
                    UnpauseSimulation();
                };
            }
            else if (notification.Id == 14)
            {
                title = "Coaches Extension";
                message = "One or more of your coaches need new contracts";
                buttons = LayoutFactory.GetButtons(new List<string>() { "GO TO STAFF" , "DISMISS" }, new List<bool>() { false, true });
                buttons[0].OnClick = async () =>
                {
                    await PopupNavigation.Instance.PopAllAsync(true);
                    Controller.Push(new Staff(), true);
                };
                buttons[1].OnClick = () =>
                {
                    UnpauseSimulation();
                };
            }
            else if (notification.Id == 4)
            {
                title = "Contract Extension";
                message = "Today is the last day to sign your players without a contract. Any player from your team without a contract will be available for the entire league";
                // When the Contract page is already current, GO TO CONTRACTS is left out and only
                // DISMISS remains.
                if(Controller.GetCurrentPage().GetType() == typeof(Contract))
                {
                    buttons = LayoutFactory.GetButtons(new List<string>() { "DISMISS" }, new List<bool>() { true });
                    buttons[0].OnClick = () =>
                    {
                        UnpauseSimulation();
                    };
                }
                else
                {
                    buttons = LayoutFactory.GetButtons(new List<string>() { "GO TO CONTRACTS" , "DISMISS" }, new List<bool>() { false, true });
                    buttons[0].OnClick = async () =>
                    {
                        await PopupNavigation.Instance.PopAllAsync(true);
                        Controller.Push(new Contract(), true);
                    };
                    buttons[1].OnClick = () =>
                    {
                        UnpauseSimulation();
                    };
                }
                
            }
            else if (notification.Id == 10 || notification.Id == 11)
            {
                title = "Scouting Staff";
                message = notification.Message;

                buttons = LayoutFactory.GetButtons(new List<string>() { "GO TO STAFF" , "DISMISS" }, new List<bool>() { false, true });
                buttons[0].OnClick = async () =>
                {
                    await PopupNavigation.Instance.PopAllAsync(true);
                    Controller.Push(new Staff(1), true);
                };
                buttons[1].OnClick = () =>
                {
                    UnpauseSimulation();
                };

            }
            else if (notification.Id == -1)
            {
                title = "World Juniors";
                // Message is a comma-separated list of invited players; an empty message splits
                // into a single empty entry, so the count below is 0 and the invite list is left
                // out.
                string[] players = (notification.Message).Split(',');
                message = "World Juniors starts today!";
                if (players.Count(x => x != "") > 0)
                {
                    message = message + " Some of your players have been invited:" + Environment.NewLine + Environment.NewLine;
                    for (int i = 0; i < players.Length; i++)
                    {
                        message = message + players[i] + Environment.NewLine;
                    }
                }

                buttons = LayoutFactory.GetButtons(new List<string>() { "GO TO TOURNAMENTS" , "DISMISS" }, new List<bool>() { false, true });
                buttons[0].OnClick = async () =>
                {
                    await PopupNavigation.Instance.PopAllAsync(true);
                    Controller.Push(new TournamentCard(SportLeague.Instance.Tournaments.First(x => x.Name == "World Juniors"), 0), true);
                };
                buttons[1].OnClick = () =>
                {
                    UnpauseSimulation();
                };
            }
            else if (notification.Id == -2)
            {
                title = "World Juniors";
                string country = notification.Message;
                // Message holds the winning team's Id as text, matched against Id.ToString();
                // First needs that team in the tournament.
                team = SportLeague.Instance.Tournaments.First(x => x.Type == TournamentType.WorldJuniors).Teams.First(x => x.Id.ToString() == country);
                message = team.City + " are the " + SportLeague.Instance.Year + " World Juniors Champions!";
                buttons = LayoutFactory.GetButtons(new List<string>() { "GO TO TOURNAMENTS" , "DISMISS" }, new List<bool>() { false, true });
                buttons[0].OnClick = async () =>
                {
                    await PopupNavigation.Instance.PopAllAsync(true);
                    Controller.Push(new TournamentCard(SportLeague.Instance.Tournaments.First(x => x.Name == "World Juniors"), 0), true);
                };
                buttons[1].OnClick = () =>
                {
                    UnpauseSimulation();
                };
            }
            else if (notification.Id == -3)
            {
                title = "World Cup";
                string[] players = (notification.Message).Split(',');
                message = "World Cup starts today!";
                if (players.Count(x => x != "") > 0)
                {
                    message = message + " Some of your players have been invited:" + Environment.NewLine + Environment.NewLine;
                    for (int i = 0; i < players.Length; i++)
                    {
                        message = message + players[i] + Environment.NewLine;
                    }
                }

                buttons = LayoutFactory.GetButtons(new List<string>() { "GO TO TOURNAMENTS" , "DISMISS" }, new List<bool>() { false, true });
                buttons[0].OnClick = async () =>
                {
                    await PopupNavigation.Instance.PopAllAsync(true);
                    Controller.Push(new TournamentCard(SportLeague.Instance.Tournaments.First(x => x.Name == "World Cup"), 0), true);
                };
                buttons[1].OnClick = () =>
                {
                    UnpauseSimulation();
                };
            }
            else if (notification.Id == -4)
            {
                title = "World Cup";
                string country = notification.Message;
                team = SportLeague.Instance.Tournaments.First(x => x.Type == TournamentType.WorldCup).Teams.First(x => x.Id.ToString() == country);
                message = team.City + " are the " + SportLeague.Instance.Year + " World Cup Champions!";
                buttons = LayoutFactory.GetButtons(new List<string>() { "GO TO TOURNAMENTS" , "DISMISS" }, new List<bool>() { false, true });
                buttons[0].OnClick = async () =>
                {
                    await PopupNavigation.Instance.PopAllAsync(true);
                    Controller.Push(new TournamentCard(SportLeague.Instance.Tournaments.First(x => x.Name == "World Cup"), 0), true);
                };
                buttons[1].OnClick = () =>
                {
                    UnpauseSimulation();
                };
            }

            BLM21.Notifications.Alert alertP = new BLM21.Notifications.Alert(team, title, message, buttons, true);
            alertP.SetDismissable(false);

            // The alert is always built, but an empty title returns null instead.
            return title == "" ? null : alertP;
        }

        /// <summary>
        /// Closes the top popup, and restarts the run only when the popup stack holds two or fewer
        /// pages; deeper stacks lose their top page and stay paused. An empty stack after popping
        /// gets the BottomSheet back. Example: [sheet, alert] pops to [sheet] and resumes; [alert]
        /// pops to empty, re-pushes the sheet and resumes; [sheet, alert, alert] only pops.
        /// </summary>
        private async void UnpauseSimulation()
        {
            if(PopupNavigation.Instance.PopupStack.Count() <= 2)
            {
                await PopupNavigation.Instance.PopAsync(true);
                if (PopupNavigation.Instance.PopupStack.Count() == 0)
                {
                    await PopupNavigation.Instance.PushAsync(BottomSheet);
                }
                // A fresh source replaces the cancelled one; Simulation(false) restarts without
                // animation and flips IsSimming back to true.
                Token = new CancellationTokenSource();
                Simulation(false);
            }
            else
            {
                await PopupNavigation.Instance.PopAsync(true);
            }

        }

        /// <summary>
        /// Cancels the current run without touching IsSimming; every caller sets IsSimming to false
        /// itself, so the restart's toggle turns it on again.
        /// </summary>
        private async void PauseSimulation()
        {
            Token.Cancel();
            if(OnSimulationPaused != null)
            {
                OnSimulationPaused();
            }
        }

        /// <summary>
        /// Ends the run: cancels Token, clears IsSimming, notifies the host through SetSimming and
        /// OnSimulationStopped, then closes the top popup if one is open.
        /// </summary>
        private async void StopSimulation()
        {
            Token.Cancel();
            IsSimming = false;
            SetSimming(IsSimming);
            OnSimulationStopped();
            if (PopupNavigation.Instance.PopupStack.Count() > 0)
            {
                await PopupNavigation.Instance.PopAsync(true);
            }
        }
        #endregion
    }
}
