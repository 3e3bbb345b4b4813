/*
 * Connects the app's pages, popups and platform services to the game engine reached through
 * SportLeague.Instance, keeping shared state in static properties that SetUp, SetApp and the
 * assignment of UserConfig and Rosters must fill before the other methods use them. Navigation
 * calls share one IsRunning flag, so a page or popup request made while another is in progress is
 * dropped. Starting or loading a career pops to the root page, hands the work to the engine, then
 * rebuilds the game layout, side menu and active team, and a failed load offers to upload the
 * save. The pro status is settled from a purchase token file, a dated key in SecureStorage and the
 * store's purchase list, and game-controller input is routed to App.Page, the top popup or the
 * current navigation page in that order. The rest converts engine values into asset names,
 * colours, sort ranks and display text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BasketballLegacyManager.Utils;
using BLM21.Config;
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Notifications;
using BLM21.Renderer;
using BLM21.View;
using BLM21.Visual;
using LegacyCore.Model;
using LegacyCore.Utils;
using PCLStorage;
using Plugin.InAppBilling;
using Plugin.SimpleAudioPlayer;
using Plugin.StoreReview;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using SystemDiag = System.Diagnostics;
using Device = Xamarin.Forms.Device;

namespace BLM21.Control
{
    public static class Controller
    {
        /// <summary>
        /// Guards only the check-and-set of IsRunning, so two navigation requests arriving together
        /// cannot both see it as false and both proceed.
        /// </summary>
        static object _lockObject = new object();
        /// <summary>
        /// True while Push, ForcePush or PushNotification is working; any of them called meanwhile
        /// returns at once without navigating. Pop also clears it, which frees a later push.
        /// </summary>
        private static bool IsRunning = false;

        /// <summary>
        /// The value is read from UserConfig on every access and the setter discards what it is
        /// given, so a theme change has to go through SetTheme. UserConfig must be assigned before
        /// the first read.
        /// </summary>
        public static BLM21.Visual.Theme Theme { get { return UserConfig.Theme; } private set     { } }
        public static BLM21.Config.UserConfig UserConfig { get; set; }
        public static BLM21.Enumerable.Platform Platform { get; set; }
        public static BLM21.App App { get; set; } 
        public static LegacyTeam UserTeam { get; set; }
        /// <summary>
        /// Read through to the engine on each access rather than stored here, unlike UserTeam,
        /// which is copied from the engine after a new game, a load or a team change.
        /// </summary>
        public static LegacyTeam ActiveTeam { get { return SportLeague.Instance.ActiveTeam; } }
        /// <summary>
        /// Team id to bundled logo name built from the team's city; rebuilt by LoadLogo.
        /// </summary>
        static Dictionary<int, string> LogoPath { get; set; }
        /// <summary>
        /// Team id to a numbered png in the active roster's logo folder, stored without its
        /// extension; rebuilt by LoadLogo.
        /// </summary>
        public static Dictionary<int, string> CustomLogoPath { get; set; }
        public static bool NamepackLoaded { get; set; }
        /// <summary>
        /// The last five page names passed to SetHistory. The list is created in Init, so
        /// SetHistory must not run before Init.
        /// </summary>
        static List<String> PageHistory { get; set; }

        public static bool ControllerConnected { get; set; }

        public static int ImagePickerLastTeamId { get; set; }
        public static Action<String> OnImagePickerResult { get; set; }

        public static List<LegacyRoster> Rosters { get; set; }

        public static Action OnPrivacyAsk { get; set; }

        /// <summary>
        /// Must run before GetFile and the icon, flag and logo helpers that build on it, since they
        /// branch on Platform.
        /// </summary>
        public static void SetUp(BLM21.Enumerable.Platform platform) {
            Controller.Platform = platform;
        }
        
        /// <summary>
        /// Only UWP keeps its bundled images under an Assets folder: "flca.png" becomes
        /// "Assets/flca.png" there and stays as it is on every other platform.
        /// </summary>
        public static String GetFile(String name) {
            if (Platform == BLM21.Enumerable.Platform.UWP)
                name = "Assets/" + name;

            return name;
        }

        public static void SetApp(BLM21.App app) {
            Controller.App = app;
        }

        /// <summary>
        /// Declared async void, so callers cannot await it or catch its errors. A waiting popup
        /// covers the synchronous App.Push, and IsRunning is cleared before that popup is removed,
        /// so a new push may start while the popup is still closing.
        /// </summary>
        public static async void Push(Page page, bool loading = true)
        {
            // The early return leaves IsRunning untouched; the request is simply lost.
            lock (_lockObject)
            {
                if (IsRunning)
                {
                    return;
                }

                IsRunning = true;
            }

            if (loading)
                await PopupNavigation.Instance.PushAsync(new WaitingNotification(""), true);

            App.Push(page);

            IsRunning = false;

            if (loading)
                await PopupNavigation.Instance.PopAsync(true);
        }

        /// <summary>
        /// Shares IsRunning with Push and ForcePush, so a popup requested while a page push is
        /// running is dropped. The flag is released once the popup has been pushed.
        /// </summary>
        public static async Task PushNotification(Rg.Plugins.Popup.Pages.PopupPage page)
        {
            lock (_lockObject)
            {
                if (IsRunning)
                {
                    return;
                }

                IsRunning = true;
            }

            await PopupNavigation.Instance.PushAsync(page, true);

            IsRunning = false;
        }

        /// <summary>
        /// Same guard and waiting-popup pattern as Push, but calls App.ForcePush. NewCareer passes
        /// loading as false for the Draft page because the Loading page has already cleared the
        /// popups.
        /// </summary>
        public static async void ForcePush(Page page, bool loading = true)
        {
            lock (_lockObject)
            {
                if (IsRunning)
                {
                    return;
                }

                IsRunning = true;
            }

            if(loading)
                await PopupNavigation.Instance.PushAsync(new WaitingNotification(""), true);

            App.ForcePush(page);

            IsRunning = false;
            if (loading)
                await PopupNavigation.Instance.PopAsync(true);
        }

        public static void PageSwitch(Page page) {
            App.PageSwitch(page);
        }

        /// <summary>
        /// Clearing IsRunning here lets the next Push go ahead even if an earlier push never
        /// reached its own reset.
        /// </summary>
        public static void Pop() {
            App.Pop();
            IsRunning = false;
        }

        public static void IsGestureEnabled(bool enabled, Page p = null) {
            App.IsGestureEnabled(enabled, p);
        }


        /// <summary>
        /// Logs the message and stack trace through the platform service, then shows a three-button
        /// alert. Every button returns to the main menu; they differ in whether the career is
        /// uploaded and whether it is saved first.
        /// </summary>
        public static void SendExceptionFile(Exception exception, String method, String message = "")
        {
            DependencyService.Get<IHLM>().LogException(exception.Message + " STK: " + exception.StackTrace);
            
            List<CustomButton> cbs = LayoutFactory.GetButtons(new List<String>()
            {
                "SEND TO DEVELOPER",
                "SAVE AND QUIT",
                "QUIT"

            }, new List<bool>()
            {
                false,
                false,
                true

            });

            // Upload path: shows a waiting popup, makes sure a save file exists, saves a duplicate
            // and uploads it tagged with the message and method name. An exception anywhere in
            // that block is swallowed, so the save and the return to the menu still happen.
            cbs[0].OnClick = async () =>
            {

                await PopupNavigation.Instance.PushAsync(new WaitingNotification(""), true);

                try
                {
                    // A career never saved gets its save first, so that there is a file to send.
                    if (SportLeague.Instance.SaveFile == null) Save();
                    // The upload works on the result of Duplicate, not on the engine's SaveFile
                    // object itself.
                    LegacySaveFile savefile = SportLeague.Instance.SaveFile.Duplicate();
                    LegacySaveUtil lsu = new LegacySaveUtil();
                    savefile.Save(lsu, false);

                    await App.Upload(savefile, message, method);
                }
                catch (Exception)
                {

                }

                

                // Runs whether or not the upload succeeded, so the career is written again before
                // leaving.
                Save();

                // Removes both the waiting popup and the error alert in one call before the menu
                // is shown.
                await PopupNavigation.Instance.PopAllAsync(true);
                App.SetMainMenu();
            };
            // Saves without uploading. The alert is popped after the menu switch, and that pop is
            // not awaited.
            cbs[1].OnClick = () =>
            {
                Save();

                App.SetMainMenu();
                PopupNavigation.Instance.PopAsync(true);
            };
            // Leaves without saving, so unsaved progress is dropped.
            cbs[2].OnClick = () =>
            {
                App.SetMainMenu();

                PopupNavigation.Instance.PopAsync(true);
            };

            // The alert is pushed directly through PopupNavigation rather than PushNotification,
            // so IsRunning neither blocks it nor is set by it.
            PopupNavigation.Instance.PushAsync(new Alert(null, "Error", "There's an error with your career. " +
                                                                        "Do you want to send it to the developer for debugging? You don't need to send it more than once." , cbs, true, false));

        
        
        }

        public static void SetTitle(String title)
        {
            App.SetTitle(title);
        }

        public static double GetMainWidth() {
            return App.GetMainWidth();
        }
        public static double GetWidth() {
            return App.GetWidth();
        }
        public static double GetHeight()
        {
            return App.GetHeight();
        }

        public static float GetNotificationRatio()
        {
            return App.NotificationRatio;
        }

        /// <summary>
        /// Colour channels are 0..1 doubles; each is scaled by 255 and truncated, so R=1, G=0.5,
        /// B=0 gives 255, 127, 0 and "#FF7F00". Alpha is ignored.
        /// </summary>
        public static String GetHexString(this Color color)
        {
            int r = (int)(color.R * 255);
            int g = (int)(color.G * 255);
            int b = (int)(color.B * 255);

            return String.Format("#{0:X2}{1:X2}{2:X2}", r, g, b);
        }

        /// <summary>
        /// Creates the Save folder, then loads the league. On failure it retries with the default
        /// roster, and on a second failure it rebuilds the non-editable rosters from scratch.
        /// Rosters must already be set, or the fallback throws; an exception in the last stage
        /// leaves Init.
        /// </summary>
        public static void Init()
        {
   
            PageHistory = new List<string>();
          
            // CreateDirectory does nothing when the folder already exists, so calling Init again
            // is harmless here.
            System.IO.Directory.CreateDirectory(SportLeague.Instance.FileLoad.Path() + "/Save");

          
            
            try
            {
                SportLeague.Instance.Load();
            }
            catch (Exception)
            {
                // First fallback: switch the active roster off, activate the first roster whose
                // RootPath contains "Default", and load again.
                var actRoster = Rosters.FirstOrDefault(x => x.Active);

                if (actRoster != null)
                    actRoster.SetActive(false);

                try
                {
                    // FirstOrDefault gives null when no root path contains "Default", and that
                    // null goes straight to SetActiveRoster.
                    var defaultRoster = Rosters.FirstOrDefault(x => x.RootPath.Contains("Default"));

                    SportLeague.Instance.SetActiveRoster(defaultRoster, true);

                    SportLeague.Instance.Load();
                }
                catch (Exception ex2)
                {
                    // Second fallback: the default roster itself failed to load, so it is switched
                    // off again before anything is deleted.
                    actRoster = Rosters.FirstOrDefault(x => x.Active);

                    if (actRoster != null)
                        actRoster.SetActive(false);

                    // Only rosters marked not Editable are deleted; user-editable rosters survive
                    // the reset.
                    foreach (var roster in Rosters.Where(x=>!x.Editable))
                    {
                        roster.Delete();
                    }

                    // The default roster is copied afresh before it is looked up and activated, so
                    // the final Load reads fresh files.
                    App.CopyDefaultRosterForce();

                    var defaultRoster = Rosters.FirstOrDefault(x => x.RootPath.Contains("Default"));

                    SportLeague.Instance.SetActiveRoster(defaultRoster, true);

                    SportLeague.Instance.Load();

                }



            }
        }

        /// <summary>
        /// Number of popups currently stacked, notifications included.
        /// </summary>
        public static int GetNotificationStackCount()
        {
            return PopupNavigation.Instance.PopupStack.Count();
        }

        /// <summary>
        /// Reads the top popup only. Last throws on an empty stack, so callers must know a popup is
        /// showing; ControllerButtonB calls it only after finding one.
        /// </summary>
        public static bool CanDismissCurrentNotification()
        {
            return PopupNavigation.Instance.PopupStack.Last().CloseWhenBackgroundIsClicked;
        }

        /// <summary>
        /// Counts the pages in the navigation stack of App.Page when it is set, otherwise in
        /// App.NavigationPage. ControllerButtonB uses the count so that it never pops the root
        /// page.
        /// </summary>
        public static int GetStackCount() {

            if (Controller.App.Page == null)
            {
                return ((NavigableElement)Controller.App.NavigationPage).Navigation.NavigationStack.Count();
            }
            else
            {
                return ((NavigableElement)Controller.App.Page.NavigationPage).Navigation.NavigationStack.Count();
            }
           
        }

        /// <summary>
        /// Unlike GetStackCount there is no App.NavigationPage fallback, so App.Page must be
        /// non-null.
        /// </summary>
        public static Page GetCurrentPage() {
            return ((NavigableElement)Controller.App.Page.NavigationPage).Navigation.NavigationStack.Last();
        }
    /// <summary>
    /// Rebuilds both logo maps: bundled names for every team in the league, then numbered png files
    /// found in the active roster's logo folder, which is created if missing.
    /// </summary>
    static void LoadLogo() {
            LogoPath = new Dictionary<int, string>();
            CustomLogoPath = new Dictionary<int, string>();


            foreach (var team in SportLeague.Instance.TeamList) {
                // Spaces and dots are stripped from the city, so "St. Louis" maps to "StLouis", or
                // "Assets/StLouis" on UWP.
                LogoPath[team.Id] = GetFile(team.City.Replace(" ", "").Replace(".", ""));
            }

            if (!System.IO.Directory.Exists(SportLeague.Instance.ActiveRoster.GetLogos())) {
                System.IO.Directory.CreateDirectory(SportLeague.Instance.ActiveRoster.GetLogos());
            }

            var files = System.IO.Directory.GetFiles(SportLeague.Instance.ActiveRoster.GetLogos()).ToList();
            // Any path containing "x.png" is dropped, which also removes sized variants such as
            // "12x.png", along with the pending image, before the numbered files are read.
            files.RemoveAll(x => x.Contains("x.png"));
            files.RemoveAll(x => x.Contains("pending.png"));

            var customFiles = files.Where(x => x.Contains(".png")).ToList();

            foreach (var file in customFiles) {

                // The file name is the last '/' segment cut at its first dot: ".../Logos/17.png"
                // gives "17", so team 17 maps to ".../Logos/17". A name such as "17b.png" fails
                // the digit test and is skipped.
                var fileNamePath = file.Split('/');

                var fileName = fileNamePath[fileNamePath.Length - 1].Split('.')[0];

                // Only names made entirely of digits become team ids, which keeps other images in
                // the folder out of the map.
                if (fileName.All(x => char.IsDigit(x)))
                {
                    int id = System.Convert.ToInt32(fileName);

                    CustomLogoPath[id] = file.Replace(".png", "");
                }
            }
        }

        /// <summary>
        /// Starts a fantasy-draft career. The engine creates the game from the user's team id, the
        /// original fantasy order and the config, and the side menu is reduced to Exit until the
        /// draft runs. The Draft page is opened from the Loading page's callback.
        /// </summary>
        public static void NewCareer(LegacyTeam team, List<LegacyTeam> teams, LegacyConfig config, List<LegacyTeam> originalFantasyOrder)
        {
            App.NavigationPage.BackgroundColor =Theme.ContentColor;

            // Not awaited, so the engine setup below starts while the pages are still being
            // popped.
            App.NavigationPage.PopToRootAsync();

            SportLeague.Instance.NewGame(team.Id, originalFantasyOrder, config);
            UserTeam = SportLeague.Instance.UserTeam;
            App.BottomMargin = DependencyService.Get<IHLM>().GetBottomMargin();

            List<LegacyTeam> originalTeams = new List<LegacyTeam>();

            // Each team passed in is swapped for the engine's instance with the same id, so the
            // draft works on the teams NewGame just created rather than the caller's copies.
            foreach (LegacyTeam originalTeam in teams) {

                    var realTeam = SportLeague.Instance.GetTeam(originalTeam.Id);
                    originalTeams.Add(realTeam);
            }
           

            // The fantasy draft is built before the layout changes, and it is handed to the Draft
            // page created later in the Loading callback.
            var draft = SportLeague.Instance.Factory.LegacyFantasyDraft(originalTeams);

            App.SetGameLayout();
            SetActiveTeam(team.City);

            App.SetVisibleOnly(new List<string>()
            {
                "Exit"
            });

            // The callback clears every popup first, then opens the Draft with loading set to
            // false, so no second waiting popup is left on top of it.
            ForcePush(new Loading(async () => {
                await PopupNavigation.PopAllAsync(true);
                ForcePush(new Draft(team, draft),false);
            }));

            
        }

        /// <summary>
        /// Starts a standard, expansion or challenge career. An expansion career goes through the
        /// Loading page to an expansion Draft; any other career gets its side menu from the current
        /// calendar day straight away.
        /// </summary>
        public static void NewCareer(LegacyTeam team, List<LegacyTeam> teams, LegacyConfig config, bool expansion, LegacyChallenge challenge) {

            App.NavigationPage.BackgroundColor = Theme.ContentColor;

            App.NavigationPage.PopToRootAsync();
            
            SportLeague.Instance.NewGame(team.Id, teams, config, expansion, challenge);
            UserTeam = SportLeague.Instance.UserTeam;
            


            App.SetGameLayout();
            SetActiveTeam(team.City);

            // During an expansion only Exit stays visible, and SetSideBar is not called, so the
            // calendar-driven entries stay hidden until something else sets the side menu.
            if (expansion)
            {
                App.SetVisibleOnly(new List<string>()
                {
                    "Exit"
                });

                ForcePush(new Loading(() => {
                    PopupNavigation.PopAllAsync(true);
                    ForcePush(new Draft(true, UserTeam, 1),false);
                }));
            }
            else {
                // Shows or hides each menu entry according to today's calendar flags in the new
                // game.
                SetSideBar();             
            }
        }

        /// <summary>
        /// Returns the engine's own success flag unchanged; SendExceptionFile ignores it.
        /// </summary>
        public static bool Save() {
           return SportLeague.Instance.Save();
        }

        public static bool SaveChallenge(LegacyChallenge c, LegacySaveFile saveFile, bool auto = false) {
            return SportLeague.Instance.SaveChallenge(c, saveFile, auto);
        }

        public static void Delete(LegacySaveFile savefile) {

            savefile.Delete();
        }

        /// <summary>
        /// A challenge keeps two files under /Challenge/, its manual save
        /// "&lt;challenge&gt;.&lt;SAVE_FILE_NAME&gt;" and its autosave
        /// "&lt;challenge&gt;-AUTOSAVE.&lt;SAVE_FILE_NAME&gt;", and both are deleted.
        /// </summary>
        public static void Delete(LegacyChallenge challenge)
        {
            SportLeague.Instance.FileLoad.Delete(SportLeague.Instance.FileLoad.Path() + "/Challenge/" + challenge.ToString() + "." + SportLeague.Instance.SAVE_FILE_NAME);
            SportLeague.Instance.FileLoad.Delete(SportLeague.Instance.FileLoad.Path() + "/Challenge/" + challenge.ToString() + "-AUTOSAVE." + SportLeague.Instance.SAVE_FILE_NAME);
        }

        /// <summary>
        /// Returns true after the save is loaded and the game layout, side menu and active team are
        /// set. On any exception it removes the top popup, offers to upload the broken save and
        /// returns false, and the layout calls are skipped.
        /// </summary>
        public static bool Load(LegacySaveFile saveFile, bool auto) {
            App.NavigationPage.PopToRootAsync();

            try
            {
                LegacySaveUtil.Load(saveFile, auto);
                // The base path of the last loaded save is kept on App whenever the load succeeds.
                App.LastLoadSave = saveFile.BasePath;
                UserTeam = SportLeague.Instance.UserTeam;

                App.SetGameLayout();
                SetSideBar();

                SetActiveTeam(UserTeam.City);
                return true;
            }
            catch (Exception ex)
            {
                // The top popup is removed before the error alert opens; this pop is not awaited.
                PopupNavigation.Instance.PopAsync(true);

                var buttons = LayoutFactory.GetButtons(new List<String>(){
                    "SEND TO DEVELOPER",
                    "CANCEL"
                    },

                    new List<bool>(){
                    false,
                    true
                    }
                );

                // Replaces the alert with an email form. Its SEND button uploads the save with the
                // typed text, or "" when the field is empty, tagged "corruptedFiles".
                buttons[0].OnClick = () =>
                {
                    PopupNavigation.Instance.PopAsync(true);

                    var layout = new StackLayout() { Orientation = StackOrientation.Horizontal };
                    layout.Padding = 20;
                    layout.BackgroundColor = Theme.ItemColor;

                    Label l = new Label() { FontAttributes = FontAttributes.Bold, FontSize = 18, Text = "Contact Email", TextColor = Theme.MainTextColor };

                    var tf = new TextField();
                    tf.Build("Email is optional");

                    var button = new CustomButton()
                    {
                        BackgroundColor = Theme.HLMRed,
                        TextColor = Color.White,
                        Text = "SEND"
                    };

                    button.OnClick = async () =>
                    {
                        PopupNavigation.Instance.PopAsync(true);

                        // Not awaited, so the form is already gone and the method returns before
                        // the upload finishes.
                        App.Upload(saveFile, tf.Text == null?"" : tf.Text, "corruptedFiles");
                    };

                    button.Build();

                    layout.Children.Add(l);
                    layout.Children.Add(tf);
                    layout.Children.Add(button);

                    var alert = new Alert(layout);

                    alert.SetDismissable(true);

                    PopupNavigation.Instance.PushAsync(alert, true);

                };

                // Only dismisses the alert; the failed load has already returned false.
                buttons[1].OnClick = () =>
                {
                    PopupNavigation.Instance.PopAsync(true);
                };

                PopupNavigation.Instance.PushAsync(new Alert(null, "Error", "Unable to load the file. Do you want to send it to the developer for debugging?", buttons, true, true), true);

               
                return false;
            
            }
        }

        /// <summary>
        /// Same flow as Load, plus the engine's Challenge.Load once the save is in place. An
        /// exception there also takes the error path and returns false.
        /// </summary>
        public static bool LoadChallenge(LegacyChallenge challenge, LegacySaveFile saveFile, bool auto)
        {
            App.NavigationPage.PopToRootAsync();

            try
            {
                LegacySaveUtil.Load(saveFile, auto);
                App.LastLoadSave =saveFile.BasePath;
                UserTeam = SportLeague.Instance.UserTeam;

                App.SetGameLayout();

                // Runs only after LegacySaveUtil.Load has succeeded and before the side menu is
                // built.
                SportLeague.Instance.Challenge.Load();

                SetSideBar();

                SetActiveTeam(UserTeam.City);
                return true;          
            }
            catch (Exception)
            {
                PopupNavigation.Instance.PopAsync(true);

                var buttons = LayoutFactory.GetButtons(new List<String>(){
                    "SEND TO DEVELOPER",
                    "CANCEL"
                    },

                    new List<bool>(){
                    false,
                    true
                    }
                );

                buttons[0].OnClick = () =>
                {
                    PopupNavigation.Instance.PopAsync(true);

                    var layout = new StackLayout() { Orientation = StackOrientation.Horizontal };
                    layout.Padding = 20;
                    layout.BackgroundColor = Theme.ItemColor;

                    Label l = new Label() { FontAttributes = FontAttributes.Bold, FontSize = 18, Text = "Contact Email", TextColor = Theme.MainTextColor };

                    var tf = new TextField();
                    tf.Build("Email is optional");

                    var button = new CustomButton()
                    {
                        BackgroundColor = Theme.HLMRed,
                        TextColor = Color.White,
                        Text = "SEND"
                    };

                    button.OnClick = async () =>
                    {
                        PopupNavigation.Instance.PopAsync(true);

                        // Unlike Load, the upload here is tagged with an empty string.
                        App.Upload(saveFile, tf.Text == null ? "" : tf.Text, "");


                    };

                    button.Build();

                    layout.Children.Add(l);
                    layout.Children.Add(tf);
                    layout.Children.Add(button);

                    var alert = new Alert(layout);

                    alert.SetDismissable(true);

                    PopupNavigation.Instance.PushAsync(alert, true);


                };

                buttons[1].OnClick = () =>
                {
                    PopupNavigation.Instance.PopAsync(true);
                };

                PopupNavigation.Instance.PushAsync(new Alert(null, "Error", "Unable to load the file. Do you want to send it to the developer for debugging?", buttons, true, true), true);
                return false;
            }

        }

        

        /// <summary>
        /// Small adds ".png", Medium "2x.png", Large "3x.png", appended straight to the name:
        /// GetIcon("trade", Medium) gives "trade2x.png", or "Assets/trade2x.png" on UWP.
        /// </summary>
        public static String GetIcon(String name, ImageSize size) {
            
            String size_name = ".png";
            if (size == ImageSize.Medium)
                size_name = "2x.png";
            if (size == ImageSize.Large)
                size_name = "3x.png";

            return GetFile(name + size_name);

        }

        /// <summary>
        /// Lower-cases the code and adds "fl" and a size suffix without the GetFile prefix: "CA" at
        /// Small gives "flca.png". Medium and Large both give "2.png".
        /// </summary>
        public static String GetFlag(string c, ImageSize size) {

            String size_name = ".png";
            if (size == ImageSize.Medium)
                size_name = "2.png";
            if (size == ImageSize.Large)
                size_name = "2.png";

            return "fl" + c.ToLower() + size_name;
        }
        /// <summary>
        /// Same naming as the string overload but from the country's code, with "3.png" for Large,
        /// and routed through GetFile.
        /// </summary>
        public static String GetFlag(this Country country, ImageSize size = ImageSize.Small)
        {
            String size_name = ".png";
            if (size == ImageSize.Medium)
                size_name = "2.png";
            if (size == ImageSize.Large)
                size_name = "3.png";

            return GetFile("fl" + country.GetCode().ToLower() + size_name);
        }

        /// <summary>
        /// A null team gives "". A roster image for the team's LogoId wins unless forceold is set.
        /// Otherwise a negative LogoId uses the national flag from ShortCity, and any other id
        /// gives "i&lt;id&gt;.png", so LogoId 12 with no roster file gives "i12.png".
        /// </summary>
        public static String GetTeamLogo(this LegacyTeam team, ImageSize size = ImageSize.Medium, bool forceold = false)
        {
            if (team == null)
                return "";

            int id = team.LogoId;

            // The roster path is built for every call and only counts if a file exists there.
            String old_logo = SportLeague.Instance.ActiveRoster.GetLogo(id);

            if (!forceold && System.IO.File.Exists(old_logo))
            {
                return old_logo;
            }

            // Negative logo ids mark teams drawn with a flag; the flag name comes from ShortCity,
            // not from the id.
            if (team.LogoId < 0)
            {
                return GetNationalLogo(team.ShortCity, size);
            }
            else
                return GetLogo(team.LogoId, size);
        }

        /// <summary>
        /// The condition is the reverse of GetTeamLogo: forceold or a missing roster file selects
        /// the bundled "&lt;id&gt;.png", "&lt;id&gt;2x.png" or "&lt;id&gt;3x.png", and otherwise
        /// the roster's image is returned.
        /// </summary>
        public static String GetLeagueLogo(LegacyLeague league, ImageSize size, bool forceold = false)
        {
            if (league == null)
                return "";

            string id = league.GetLogoId();

            String old_logo = SportLeague.Instance.ActiveRoster.GetLogo(league.GetLogoId());

            // With forceold true the roster file is never used, even when it exists.
            if (forceold || !System.IO.File.Exists(old_logo))
            {
                String size_name = ".png";
                if (size == ImageSize.Medium)
                    size_name = "2x.png";
                if (size == ImageSize.Large)
                    size_name = "3x.png";

                return id + size_name;

            }
            else
                return SportLeague.Instance.ActiveRoster.GetLogo(id);
        }

        /// <summary>
        /// Same naming as GetFlag(string), built from a short city: "us" at Medium gives
        /// "flus2.png".
        /// </summary>
        public static String GetNationalLogo(string shortcity, ImageSize size) {

            String size_name = ".png";
            if (size == ImageSize.Medium)
                size_name = "2.png";
            if (size == ImageSize.Large)
                size_name = "2.png";

            return "fl" + shortcity.ToString().ToLower() + size_name;
        }

        /// <summary>
        /// The size is accepted but not used, so every size of a club logo maps to the same
        /// "i&lt;id&gt;.png".
        /// </summary>
        static String GetLogo(int id, ImageSize size) {
            return "i" + id.ToString() + ".png";
        }

      

        /// <summary>
        /// R+G+B lies between 0 and 3; a sum below 1.5 gets white text and anything else black.
        /// Navy (0, 0, 0.5) sums to 0.5, so its text is white.
        /// </summary>
        public static Color GetTextColor(this Color color) {

            var bright = color.R + color.G + color.B;

            if (bright < 1.5)
                return Color.White;
            else
                return Color.Black;
        }

        /// <summary>
        /// Compares channel sums only, without luminance weights: text and background must differ
        /// by at least 0.25 out of 3.
        /// </summary>
        public static bool IsColorVisible(Color text, Color background)
        {
            var bright1 = text.R + text.G + text.B;
            var bright2 = background.R + background.G + background.B;

            return Math.Abs(bright1 - bright2) >= .25;
        }

        /// <summary>
        /// A missing team or colour falls back to black here and to white for the other two team
        /// colours. The hex text is parsed by Color.FromHex.
        /// </summary>
        public static Color GetPrimaryColor(this LegacyTeam team)
        {
            if (team == null || team.PrimaryColor == null)
                return Color.Black;
            else
                return Color.FromHex(team.PrimaryColor);
        }

        public static Color GetSecondaryColor(this LegacyTeam team)
        {
            if (team == null || team.SecondaryColor == null)
                return Color.White;
            else
                return Color.FromHex(team.SecondaryColor);
        }

        public static Color GetComplementaryColor(this LegacyTeam team)
        {
            if (team == null || team.ComplementaryColor == null)
                return Color.White;
            else
                return Color.FromHex(team.ComplementaryColor);
        }

        /// <summary>
        /// The motivation is first reduced by GetGrade, and any grade other than the five listed is
        /// drawn grey (189, 189, 189).
        /// </summary>
        public static Color GetColor(this Motivation m) {

            m = m.GetGrade();
            if (m == Motivation.Champions)
                return Color.FromRgb(33, 150, 243);
            if (m == Motivation.ExceedsExpectations)
                return Color.FromRgb(47, 200, 70);
            if (m == Motivation.MeetsExpectations)
                return Color.FromRgb(253, 189, 62);
            if (m == Motivation.DoesNotMeetExpectations)
                return Color.FromRgb(252, 86, 82);
            if (m == Motivation.Unacceptable)
                return Color.FromRgb(183, 28, 28);


            return Color.FromRgb(189, 189, 189);
        }

        /// <summary>
        /// Countries not listed get the blue returned at the end. Canada, Colombia and Finland
        /// share one red.
        /// </summary>
        public static Color GetColor(this Country c)
        {
            if (c == Country.Canada || c == Country.Colombia)
                return Color.FromHex("#c20000");
            if (c == Country.USA)
                return Color.FromHex("#0e1542");
            if (c == Country.Russia)
                return Color.FromHex("#004078");
            if (c == Country.Sweden)
                return Color.FromHex("#001153");
            if (c == Country.Finland)
                return Color.FromHex("#c20000");
            if (c == Country.Czechia || c == Country.Slovakia)
                return Color.FromHex("#001f51");
            if (c == Country.Switzerland)
                return Color.FromHex("#f8ce46");
            if (c == Country.Germany)
                return Color.FromHex("#C60C30");
            if (c == Country.Australia)
                return Color.FromHex("#012169");
            if (c == Country.France)
                return Color.FromHex("#0055A4");
            if (c == Country.Italy)
                return Color.FromHex("#009639");
            if (c == Country.Belgium)
                return Color.FromHex("#EF4135");
            if (c == Country.Denmark)
                return Color.FromHex("#C8102E");
            if (c == Country.Norway)
                return Color.FromHex("#E40046");
            if (c == Country.Latvia)
                return Color.FromHex("#FFB81C");


            return Color.FromHex("#123da0");
        }

        /// <summary>
        /// Uses "You" as the subject in every message that names a team.
        /// </summary>
        public static string GetMessage(this Response r)
        {
            return GetMessage(r, "You");
        }

        /// <summary>
        /// Maps each refusal to display text, putting the team first where the sentence needs a
        /// subject. Some messages read league limits at call time: with MaxOnLineup 15 the text is
        /// "&lt;team&gt; would have more than 15 players". An unmatched response gives "Error".
        /// </summary>
        public static String GetMessage(this Response r, String team)
        {
            String text = "Error";

            if (r == Response.RosterWouldBeOverTheCap)
            {
                text = team + " would be over the salary cap";
            }
            else if (r == Response.RosterWouldBeOverTheHardCap)
            {
                text = team + " would be over the hard salary cap";
            }
            else if (r == Response.CapHitThisYearWillBeOver)
            {
                text = team + " would be over the salary cap next year";
            }
            else if (r == Response.RosterWouldHaveTooManyGoalies)
            {
                text = team + " would be over the goalie limit";
            }
            else if (r == Response.RosterWouldNotHaveTheRequiredLegalLineup)
            {
                text = team + " would not have the required player per position";
            }
            else if (r == Response.TeamRosterWouldBeOverTheActiveRosterSize)
            {
                // The number shown is the engine's value when the message is built, so a change of
                // league limits shows up at once.
                text = team + " would have more than " + SportLeague.Instance.MaxOnLineup + " players";
            }
            else if (r == Response.TeamRosterWouldBeOverTheRosterSpots)
            {
                text = team + " would have more than " + SportLeague.Instance.MaxContract + " contracts";
            }
            else if (r == Response.TeamRosterWouldBeUnderTheAthleteLimit)
            {
                text = team + " would have less than " + SportLeague.Instance.MinContract + " contracts";
            }
            else if (r == Response.NeedAtLeastOneAsset)
            {
                text = team + " needs to add at least one asset";
            }
            else if (r == Response.AthleteAlreadyUnderContract)
            {
                text = "This player is already under contract";
            }
            else if (r == Response.AlreadyMadeAnOfferThisSeason)
            {
                text = "You already made an offer to " + team;
            }
            else if (r == Response.NotEnoughSpaceInCapToOfferAnAthleteForTradeOrSign)
            {
                text = "You don't have enough cap space";
            }
            else if (r == Response.CantOfferAContractToAnAthleteAfterTheFreeAgentFrenzy)
            {
                text = "You can't offer a contract to an RFA after December 1st";
            }
            else if (r == Response.TeamRosterWouldBeWithTwoOfferSheets)
            {
                text = team + " can't sign a contract because he has an offer sheet";
            }
            else if (r == Response.CantSignAnAthleteAfterBuyOutThisSeason)
            {
                text = "You need to wait a year to offer a contract to a player that you bought out";
            }
            else if (r == Response.AlreadyHired8Scouts)
            {
                text = "You already have " + SportLeague.Instance.MAX_SCOUT_TOTAL + " scouts";
            }
            else if (r == Response.AlreadyHired4Coaches)
            {
                text = "You already have " + SportLeague.Instance.MAX_COACH_TOTAL + " coaches";
            }
            else if (r == Response.RosterWouldBeOver13Forwards)
            {
                text = "You would have too many forwards";
            }
            else if (r == Response.RosterWouldBeOver7Defensemen)
            {
                text = "You would have too many defensemen";
            }
            else if (r == Response.RosterWouldBeOver3Goalies)
            {
                text = "You would have too many goalies";
            }
            else if (r == Response.RosterWouldBeLessThan18Players)
            {
                text = "You can't call up a player from a tournament";
            }
            else if (r == Response.CantCallUpAPlayerOnInjuryReserve)
            {
                text = "You can't call up a player on injury reserve";
            }
            else if (r == Response.CapHitThisYearWillBeOverAfterTrade)
            {
                text = team + " would be over the salary cap next year";
            }
            else if (r == Response.TeamIsInvolvedInAnOfferSheet)
            {
                text = team + " is involved in an offer sheet";
            }
            else if (r == Response.RosterWouldBeLessThan2LegalCenters)
            {
                text = team + " would have less than 2 C";
            }
            else if (r == Response.RosterWouldBeLessThan2LegalPointGuards)
            {
                text = team + " would have less than 2 PG";
            }
            else if (r == Response.RosterWouldBeLessThan2LegalPowerForwards)
            {
                text = team + " would have less than 2 PF";
            }
            else if (r == Response.RosterWouldBeLessThan2LegalShootingGuards)
            {
                text = team + " would have less than 2 SG";
            }
            else if (r == Response.RosterWouldBeLessThan2LegalSmallForwards)
            {
                text = team + " would have less than 2 SF";
            }
            else if (r == Response.RosterWouldBeOverThanTheLegalLimitForCenters)
            {
                text = team + " would have too many C";
            }
            else if (r == Response.RosterWouldBeOverThanTheLegalLimitForPointGuards)
            {
                text = team + " would have too many PG";
            }
            else if (r == Response.RosterWouldBeOverThanTheLegalLimitForPowerForwards)
            {
                text = team + " would have too many PF";
            }
            else if (r == Response.RosterWouldBeOverThanTheLegalLimitForShootingGuards)
            {
                text = team + " would have too many SG";
            }
            else if (r == Response.RosterWouldBeOverThanTheLegalLimitForSmallForwards)
            {
                text = team + " would have too many SF";
            }
            else if(r == Response.RFASigningPeriodOver)
            {
                text = "The RFA signing period is over";
            }

            return text;
        }

        public static string GetMessage(this Help h)
        {
            String text = "";
            if (h == Help.Lineup)
            {
                text = "Click on an empty slot to add a player";
            }

            if (h == Help.Links)
            {
                text = "Click on an empty slot to add a player";
            }

            return text;
        }

        /// <summary>
        /// The last two digits are tested for 11, 12 and 13 before the last digit alone: 21 gives
        /// "st", 112 gives "th", and GetFullIntSuffix(3, true) gives "3rd".
        /// </summary>
        public static String GetFullIntSuffix(int num, bool keepNum = false)
        {
            String fullnumber = num.ToString();
            string suffix = "th";

            // These branches keep the "th" default; they only stop 11, 12 and 13 from reaching the
            // "st", "nd" and "rd" tests below.
            if (fullnumber.EndsWith("11"))
                suffix = "th";
            else if (fullnumber.EndsWith("12"))
                suffix = "th";
            else if (fullnumber.EndsWith("13"))
                suffix = "th";
            else if (fullnumber.EndsWith("1"))
                suffix = "st";
            else if (fullnumber.EndsWith("2"))
                suffix = "nd";
            else if (fullnumber.EndsWith("3"))
                suffix = "rd";

            if (keepNum)
                return fullnumber + suffix;
            else
                return suffix;

        }

        /// <summary>
        /// Turns a potential label into a sort rank from 7 down to 1, with several labels sharing a
        /// rank, such as "Top 4" and "Starter" at 5. Unknown labels rank 0.
        /// </summary>
        public static int GetPotentialOrder(String p) {
            var x = 0;

            if (p == "Franchise")
                x = 7;
            else if (p == "Elite")
                x = 6;
            else if (p == "Top 4" || p == "Starter")
                x = 5;
            else if (p == "Top 6")
                x = 4;
            else if (p == "Top 9" || p == "Low Starter")
                x = 3;
            else if (p == "4th line" || p == "7th D" || p == "Backup")
                x = 2;
            else if (p == "Depth")
                x = 1;

            return x;
        }        

        /// <summary>
        /// Takes the integer before the first '-': "45-20-5" gives 45. Text that is not a number
        /// there throws a FormatException.
        /// </summary>
        public static int GetPointsFromRecord(String record) {
            return Convert.ToInt32(record.Split('-')[0]);
        }

        /// <summary>
        /// Contender 3 down to Rebuilding 0; an unknown status ranks 4, above all of them.
        /// </summary>
        public static int GetStatusOrder(String p) {
            var x = 4;

            if (p == "Contender")
                x = 3;
            else if (p == "Pretender")
                x = 2;
            else if (p == "Retooling")
                x = 1;
            else if (p == "Rebuilding")
                x = 0;

            return x;
        }

        /// <summary>
        /// High 4 down to Poor 1; any other text, null included, ranks 0.
        /// </summary>
        public static int GetMotivationOrder(String p)
        {
            var x = 5;

            if (p == "High")
                x = 4;
            else if (p == "Medium")
                x = 3;
            else if (p == "Low")
                x = 2;
            else if (p == "Poor")
                x = 1;
            else
                x = 0;

            return x;
        }

        /// <summary>
        /// Tier codes rank from TOP1 at 11 down to R6 at 1; any other code, including R7, ranks 0.
        /// </summary>
        public static int GetDraftTierOrder(string s){
            if (s == "TOP1")
                return 11;
            if (s == "TOP3")
                return 10;
            if (s == "TOP5")
                return 9;
            if (s == "TOP10")
                return 8;
            if (s == "TOP20")
                return 7;
            if (s == "R1")
                return 6;
            if (s == "R2")
                return 5;
            if (s == "R3")
                return 4;
            if (s == "R4")
                return 3;
            if (s == "R5")
                return 2;
            if (s == "R6")
                return 1;

            return 0;
        }

        /// <summary>
        /// A leading '+' is dropped before parsing: "+7" gives 7 and "-3" gives -3. An empty string
        /// throws on s[0].
        /// </summary>
        public static int GetPlusMinus(string s) {
            if (s[0] == '+')
                return Convert.ToInt32(s.Substring(1, s.Length - 1));
            else
                return Convert.ToInt32(s);
        }

        public static string GetString(this Handed h)
        {
            if (h == Handed.Right)
                return "Right";
            else
                return "Left";
        }

        /// <summary>
        /// Each draft class becomes upper-case display text; any other value gives "".
        /// </summary>
        public static string GetString(this DraftClass p) {
        

            if (p == DraftClass.TOP1)
                return "TOP 1";
            if (p == DraftClass.TOP3)
                return "TOP 3";
            if (p == DraftClass.TOP5)
                return "TOP 5";
            if (p == DraftClass.TOP10)
                return "TOP 10";
            if (p == DraftClass.TOP20)
                return "TOP 20";
            if (p == DraftClass.Round1)
                return "ROUND 1";
            if (p == DraftClass.Round2)
                return "ROUND 2";
            if (p == DraftClass.Round3)
                return "ROUND 3";
            if (p == DraftClass.Round4)
                return "ROUND 4";
            if (p == DraftClass.Round5)
                return "ROUND 5";
            if (p == DraftClass.Round6)
                return "ROUND 6";
            if (p == DraftClass.Round7)
                return "ROUND 7";

            return "";

       
        }


        /// <summary>
        /// Keeps the page name on App for GetActivePage and reports it to the platform service.
        /// </summary>
        public static void SetActivePage(String name) {
            App.ActivePage = name;
            DependencyService.Get<IHLM>().SetActivePage(name);
        }

        /// <summary>
        /// Failures of the platform service are swallowed so this reporting never interrupts the
        /// caller; SetTouchedButton below works the same way.
        /// </summary>
        public static void SetInformation(string name) {

            try
            {
                DependencyService.Get<IHLM>().SetInformation(name);
            }
            catch (Exception)
            {

            }
            
        }

        public static void SetTouchedButton(string name)
        {

            try
            {
                DependencyService.Get<IHLM>().SetTouchedButton(name);
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Keeps the last five names and reports them as one string with a trailing separator.
        /// After A to F are added, the list holds B to F and the text is "B, C, D, E, F, ".
        /// </summary>
        public static void SetHistory(String name)
        {
            PageHistory.Add(name);

            // Only one item is removed per call, which is enough because the list grows by one
            // each time.
            if (PageHistory.Count() > 5)
                PageHistory.RemoveAt(0);

            try
            {
                string s = "";
                foreach (var history in PageHistory)
                {
                    s = s + history + ", ";
                }

                DependencyService.Get<IHLM>().SetHistory(s);
            }
            catch (Exception)
            {

            }
        }

        public static void SetActiveDate(string name)
        {
            DependencyService.Get<IHLM>().SetActiveDate(name);
        }

        public static void SetActiveTeam(string name) {
            DependencyService.Get<IHLM>().SetActiveTeam(name);
        }

        /// <summary>
        /// Requests the store's review prompt through the Plugin.StoreReview package.
        /// </summary>
        public static void RateUs() {
           CrossStoreReview.Current.RequestReview(false);
        }

        public static String GetActivePage() {
            return App.ActivePage;
        }

        public static bool IsSmall() {
            return App.IsSmall;
        }

        /// <summary>
        /// Returns a column width from the compact table when App.IsSmall is set, otherwise from
        /// the wider one: Name is 100 or 125. Any kind not listed gives 0.
        /// </summary>
        public static int GetListWidth(ListWidth lw) {
            var small = IsSmall();

            if (small)
            {
                if(lw == ListWidth.Name)
                    return 100;
                else if (lw == ListWidth.Contract)
                    return 80;
                else if (lw == ListWidth.Position)
                    return 40;
                else if (lw == ListWidth.DoubleStat)
                    return 40;
                else if (lw == ListWidth.Potential)
                    return 80;
                else if (lw == ListWidth.Status)
                    return 80;
                else if (lw == ListWidth.TripleStat)
                    return 50;
                else if (lw == ListWidth.TradeValue)
                    return 80;
                else if (lw == ListWidth.SingleStat)
                    return 30;
                else if (lw == ListWidth.Six)
                    return 60;
                else if (lw == ListWidth.Seven)
                    return 70;
            }
            else {
                if (lw == ListWidth.Name)
                    return 125;
                else if (lw == ListWidth.Contract)
                    return 100;
                else if (lw == ListWidth.Position)
                    return 50;
                else if (lw == ListWidth.DoubleStat)
                    return 50;
                else if (lw == ListWidth.Potential)
                    return 100;
                else if (lw == ListWidth.Status)
                    return 100;
                else if (lw == ListWidth.TripleStat)
                    return 60;
                else if (lw == ListWidth.TradeValue)
                    return 100;
                else if (lw == ListWidth.SingleStat)
                    return 40;
                else if (lw == ListWidth.Six)
                    return 70;
                else if (lw == ListWidth.Seven)
                    return 80;
            }

            // Reached only for a ListWidth value missing from both tables.
            return 0;
        }

        public static void SetToolbarColor(Color background) {
            App.SetToolbarColor(background);
        }

        public static void SetToolbarColor() {
            App.SetToolbarColor();
        }

         /// <summary>
         /// Both streams are closed after the copy, output first, so callers must not use either
         /// stream afterwards.
         /// </summary>
         public static void CopyFile(System.IO.Stream input, System.IO.Stream output)
        {
            input.CopyTo(output);
            output.Close();
            input.Close();
        }

        /// <summary>
        /// Copies the engine's original picks to LocalStorage/Roster/picks.txt when the file is
        /// missing or force is set. File.Create overwrites an existing file and throws if the
        /// Roster folder does not exist.
        /// </summary>
        public static void CreatePicks(bool force)
        {

            
            if (force || ! System.IO.File.Exists(PCLStorage.FileSystem.Current.LocalStorage.Path + "/Roster/picks.txt"))
            {
                var input = SportLeague.Instance.FileLoad.LoadOriginalPicks();

                // Open up the target save file
                var output = System.IO.File.Create(PCLStorage.FileSystem.Current.LocalStorage.Path + "/Roster/picks.txt");

                CopyFile(input, output);
            }
        }
        /// <summary>
        /// Same as CreatePicks for the rookie file.
        /// </summary>
        public static void CreateRookie(bool force)
        {

            
            if (force || !System.IO.File.Exists(PCLStorage.FileSystem.Current.LocalStorage.Path + "/Roster/rookie.txt"))
            {
                var input = SportLeague.Instance.FileLoad.LoadOriginalRookies();

                // Open up the target save file
                var output = System.IO.File.Create(PCLStorage.FileSystem.Current.LocalStorage.Path + "/Roster/rookie.txt");

                CopyFile(input, output);
            }
        }

        /// <summary>
        /// Removes the active roster's custom content and the engine's edited picks, edited players
        /// and custom players, then reloads team assets so the league matches the remaining roster
        /// data.
        /// </summary>
        public static void ResetRoster()
        {
            List<Athlete> customs = SportLeague.Instance.CustomPlayer.Where(x => x.Custom).ToList();

            SportLeague.Instance.ActiveRoster.DeleteCustoms();
            SportLeague.Instance.EditedPick.Clear();
            SportLeague.Instance.EditedPlayer.Clear();
            SportLeague.Instance.CustomPlayer.Clear();

            SportLeague.Instance.LoadTeamAssets();
        }

        /// <summary>
        /// Sets each menu entry from today's calendar flags. Every entry is set on each call, so it
        /// can be run again whenever the day changes.
        /// </summary>
        public static void SetSideBar() {

            if (SportLeague.Instance.Today.Lottery && !SportLeague.Instance.LotteryDone)
            {
                App.SetVisible(new List<String>() {
                    "Lottery"
                });
            }
            else {
                App.SetInvisible(new List<String>() {
                    "Lottery"
                });
            }

            if (SportLeague.Instance.Today.Draft && !SportLeague.Instance.DraftDone)
            {
                App.SetVisible(new List<String>() {
                    "Draft"
                });
            }
            else
            {
                App.SetInvisible(new List<String>() {
                    "Draft"
                });
            }

            if(SportLeague.Instance.Today.RetirementDay)
            {
                App.SetVisible(new List<String>() {
                    "Retirement"
                });
            }else
            {
                App.SetInvisible(new List<String>() {
                    "Retirement"
                });
            }

            // Trade and TradeHistory swap with each other: one is always visible and the other
            // hidden.
            if (SportLeague.Instance.Today.Trade)
            {
                App.SetVisible(new List<String>()
                {
                    "Trade"

                });

                App.SetInvisible(new List<String>(){
                    "TradeHistory"

                });
            }
            else {
                App.SetVisible(new List<String>(){
                    "TradeHistory"

                });

                App.SetInvisible(new List<String>()
                {
                    "Trade"

                });
            }

            // Free agency is open only on trade days other than the deadline day.
            if (SportLeague.Instance.Today.Trade && !SportLeague.Instance.Today.TradeDeadLineDay)
            {
                App.SetVisible(new List<String>()
                {
                    "FreeAgency"
                });
            }
            else {
                App.SetInvisible(new List<String>()
                {
                    "FreeAgency"
                });
            }

            if(SportLeague.Instance.Today.OffSeason)
            {
                App.SetInvisible(new List<String>(){

                    "RosterMove"
                });
            }
            else {
                App.SetVisible(new List<String>(){

                    "RosterMove"
                });
            }
            

            // Playoffs also stay visible from May through August: a date in June shows them even
            // when the Playoffs flag is off.
            if (SportLeague.Instance.Today.Playoffs || (SportLeague.Instance.Today.Date.Month >= 5 && SportLeague.Instance.Today.Date.Month <= 8))
            {
                App.SetVisible(new List<String>()
                {
                    "Playoffs",
                    "PlayoffStats"
                });
            }
            else {
                App.SetInvisible(new List<String>()
                {
                    "Playoffs",
                    "PlayoffStats"
                });
            }

            // Contracts are open during the extension period or under the same condition as free
            // agency.
            if (SportLeague.Instance.Today.ContractExtensionPeriod || (SportLeague.Instance.Today.Trade && !SportLeague.Instance.Today.TradeDeadLineDay))
            {
                App.SetVisible(new List<String>()
                {
                    "Contract"
                });
            }
            else
            {
                App.SetInvisible(new List<String>()
                {
                    "Contract"
                });
            }
        }

        /// <summary>
        /// Shows an interstitial only while App.Ads is set, and does it on the main thread because
        /// the call may come from a background task.
        /// </summary>
        public static void Intersitial()
        {

            
            if(App.Ads)
            {
                Device.BeginInvokeOnMainThread(() => {
                    DependencyService.Get<IAdInterstitial>().ShowAd(true);
                });
            }
        }

        public static void DefaultInterstitial()
        {
            PopupNavigation.Instance.PushAsync(new ProNotification(), true);
        }


        /// <summary>
        /// The pending interstitial count is clamped to 0..3: adding at 3 keeps 3, and
        /// RemoveIntersitial at 0 keeps 0.
        /// </summary>
        public static void AddIntersitial() {
            App.MustShowIntersitial++;

            App.MustShowIntersitial = Math.Min(App.MustShowIntersitial, 3);
        }

        public static void RemoveIntersitial()
        {
            App.MustShowIntersitial--;

            App.MustShowIntersitial = Math.Max(App.MustShowIntersitial, 0);
        }

        /// <summary>
        /// async void, so callers cannot await it. A failure only shows an error. A success closes
        /// the top popup, thanks the user, writes the purchase token, turns pro on and rebuilds the
        /// main menu.
        /// </summary>
        public static async void PurchaseResult(bool success)
        {
            if (!success)
            {
                await PopupNavigation.PushAsync(new Notification("Purchase failed", NotificationType.Error));
            }
            else
            {

                try
                {
                    // Any exception from popping, such as an empty popup stack, is ignored so the
                    // purchase still gets recorded.
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                }
                catch (Exception)
                {

                   
                }

                await PopupNavigation.PushAsync(new Notification("Thank you for your purchase", NotificationType.Success));

                // The token is written before SetPro, so HasToken already succeeds while the key
                // is being written.
                WriteToken();
                SetPro(success);
                App.SetMainMenu();
            }

        }


        /// <summary>
        /// Pro and Ads are always opposite. Turning pro on writes the dated key, without awaiting
        /// it, and sets MAX_YEAR to -1. Turning it off resets the key and replaces
        /// GeneralGameConfig with the factory default.
        /// </summary>
        public static void SetPro(bool pro)
        {
            App.Pro = pro;
            App.Ads = !pro;

            if (pro)
            {
                WriteKey();
                // MAX_YEAR is set to -1 only on the pro path.
                SportLeague.Instance.MAX_YEAR = -1;

            }
            else
            {
                ResetKey();
                App.GeneralGameConfig = SportLeague.Instance.Factory.LegacyConfig();
            }

        }

        /// <summary>
        /// True only when a PurchaseToken loads and reports itself valid; a failed load counts as
        /// no token.
        /// </summary>
        static bool HasToken() {
            try
            {
                PurchaseToken p = new PurchaseToken();
                p.Load();

                return p.IsValid();

            }
            catch (Exception)
            {

                return false;
            }
            

        }
        static void WriteToken() {

            PurchaseToken p = new PurchaseToken();
            p.Save();
        }

        /// <summary>
        /// Removes appsig.bin from local storage when it exists. Any IO error is ignored, so
        /// revoking pro carries on.
        /// </summary>
        static void DeleteToken()
        {
            try
            {
                if(File.Exists(PCLStorage.FileSystem.Current.LocalStorage.Path + "/appsig.bin"))
                    File.Delete(PCLStorage.FileSystem.Current.LocalStorage.Path + "/appsig.bin");
            }
            catch (Exception ex2)
            {

                
            }

        }

        /// <summary>
        /// Reads the "install" entry from SecureStorage. A value equal to the fixed string in
        /// deactivate passes as it is. A value containing the keyword passes only while its
        /// year.month.day after the first '-' has not arrived. Null, "0" and any parse or storage
        /// error give false.
        /// </summary>
        static async Task<bool> HasKey()
        {
            try
            {
                var password = await Xamarin.Essentials.SecureStorage.GetAsync("install");

                String deactivate = "4790292041";
                String keyword = "hlmproSecuredKey";

                string key = password == null ? "" : password.ToString();

                // Both accepted forms enter this branch, and the inner test separates them: only a
                // keyword value has its date checked.
                if (key == deactivate || key.Contains(keyword))
                {
                    if (key.Contains(keyword))
                    {
                        String[] arr = key.Split('-');

                        if (arr.Length > 1)
                        {
                            var date = arr[1].Split('.');

                            if (date.Length == 3)
                            {

                                var year = Convert.ToInt32(date[0]);
                                var month = Convert.ToInt32(date[1]);
                                var day = Convert.ToInt32(date[2]);

                                // The stored date converts to midnight at the start of that day,
                                // so the key stops counting as soon as that day begins, not at its
                                // end. A bad month or day throws and is caught as false.
                                if(new DateTime( year, month, day) >= DateTime.Now){
                                    return true;
                                }
                            }
                        }


                        return false;
                    }

                    return true;
                }
                else {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

        }
        /// <summary>
        /// Writes a key only when none is valid, so a valid key is never extended. The date is 21
        /// days ahead, and errors are swallowed.
        /// </summary>
        public static async Task WriteKey()
        {
            try
            {
                var c = await HasKey();

                if (!c)
                {
                    DateTime day = DateTime.Now.AddDays(21);
                    // Parts are not zero-padded, so month 3 and day 5 are written as "<year>.3.5",
                    // which HasKey parses back with Convert.ToInt32.
                    string date = day.Year.ToString() + "." + day.Month.ToString() + "." + day.Day.ToString();

                    await Xamarin.Essentials.SecureStorage.SetAsync("install", "hlmproSecuredKey-"+date);
                }
               

            }
            catch (Exception)
            {


            }
        }

        /// <summary>
        /// Overwrites the entry with "0", which matches neither accepted form in HasKey.
        /// </summary>
        public static async Task ResetKey() {

            try
            {
                await Xamarin.Essentials.SecureStorage.SetAsync("install", "0");
            }
            catch (Exception)
            {


            }
        }

        /// <summary>
        /// Runs synchronously inside the Task. Only full Internet access counts; constrained or
        /// local-only access is treated as offline.
        /// </summary>
        public static async Task<bool> RestoreCheckInternet()
        {
            
            return Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet;
        }

        /// <summary>
        /// A valid token is enough while App.Pro is already set. When it is not set, the key alone
        /// decides, even if a token was found, and a missing key is also reset without awaiting.
        /// </summary>
        public static async Task<bool> RestoreVerifyCache()
        {
            bool verified = false;

            if (HasToken())
            {
                verified = true;
            }

            // With App.Pro false, the result below replaces the token's answer.
            if (!App.Pro)
            {
                if (await HasKey())
                {
                    verified = true;
                }
                else
                {
                    verified = false;
                    ResetKey();
                }
            }
            return verified;
            
        }
        public static async Task<bool> RestoreConnectStore()
        {
            return await CrossInAppBilling.Current.ConnectAsync();
        }

        /// <summary>
        /// Asks the store for in-app purchases and checks for the pro product id. A null list
        /// counts as not purchased. The outcome also writes, or removes, the local token and key so
        /// offline checks agree with the store.
        /// </summary>
        public static async Task<bool> RestoreItemPurchased()
        {
            var purchases = await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.InAppPurchase);
            var productId = "blm21.pro";

            // Null-conditional access with a false default covers a store that returns no list at
            // all.
            var didPurchase = purchases?.Any(p => p.ProductId == productId) ?? false;

            if (didPurchase)
            {
                WriteToken();
                WriteKey();
                return true;
            }
            else
            {
                DeleteToken();
                ResetKey();
                return false;
            }
            
        }
        public static async Task RestoreDisconnect()
        {
            await CrossInAppBilling.Current.DisconnectAsync();
        }


        /// <summary>
        /// Offline or store-unreachable paths decide pro from RestoreVerifyCache. A connected store
        /// decides from its purchase list. Exceptions show an error when showAlert is set and
        /// otherwise fall back on the token.
        /// </summary>
        public static async Task Restore(bool showAlert = false)
        {
            var connectInternet = await RestoreCheckInternet();
            bool connected = false;

            // Returns before the try, so no store connection is attempted and the finally block
            // below does not run on this path.
            if (!connectInternet)
            {
                if (await RestoreVerifyCache())
                {
                    App.Pro = true;
                    App.Ads = false;
                }
                else
                {
                    App.Pro = false;
                    App.Ads = true;
                }

                App.SetMainMenu();
                return;
            }

           
            try
            {
                connected = await RestoreConnectStore();
                

                // The early return below still passes through finally, so the store is
                // disconnected and the main menu refreshed again.
                if (!connected)
                {
                    if (await RestoreVerifyCache())
                    {
                        App.Pro = true;
                        App.Ads = false;
                    }
                    else
                    {
                        App.Pro = false;
                        App.Ads = true;
                    }
                    App.SetMainMenu();

                    return;
                }


                // A notification appears only for a user-started restore, when showAlert is set; a
                // start-up check stays silent.
                if (await RestoreItemPurchased())
                {
                    if(showAlert)
                        await PopupNavigation.PushAsync(new Notification("Item restored!", NotificationType.Success));

                    App.Pro = true;
                    App.Ads = false;
                    
                    App.SetMainMenu();
                }
                else
                {
                    App.Pro = false;
                    App.Ads = true;
                }
                
            }
            catch (InAppBillingPurchaseException)
            {
                if (showAlert)
                {
                    await PopupNavigation.PushAsync(new Notification("An error prevented the item to be restored", NotificationType.Error));
                }
                else{
                    
                    // A valid token keeps pro only when the failure came before the store
                    // connection succeeded; after a successful connection, an error revokes pro
                    // and clears the token and key.
                    if(!connected && HasToken()){
                        App.Pro = true;
                        App.Ads = false;
                        WriteKey();
                    }else{
                        App.Pro = false;
                        App.Ads = true;                  
                        DeleteToken();
                        ResetKey();
                    }
                }

            }
            catch (Exception ex)
            {

                if (showAlert)
                {
                    await PopupNavigation.PushAsync(new Notification("An error prevented the item to be restored", NotificationType.Error));
                }
                else{

                    if (!connected && HasToken())
                    {
                        App.Pro = true;
                        App.Ads = false;
                        WriteKey();
                    }else{
                        App.Pro = false;
                        App.Ads = true;                    
                        DeleteToken();
                        ResetKey();
                    }
                }
                

            }
            finally
            {
                // Runs after every path inside the try, including early returns and caught
                // exceptions.
                await RestoreDisconnect();
                App.SetMainMenu();
            }

        }

        /// <summary>
        /// Connects to the store, asks to buy the fixed pro product and reports the result. An
        /// AlreadyOwned error turns pro on; other purchase errors show their message. The store is
        /// disconnected in finally, even after the early return for a failed connection.
        /// </summary>
        public static async Task Purchase(Action<InAppBillingPurchase> onPurchase) {

            try
            {
                var productId = "blm21.pro";

                //connect
                var connected = await CrossInAppBilling.Current.ConnectAsync();

                if (!connected)
                {
                    //Couldn't connect
                    await PopupNavigation.PushAsync(new Notification("Can't connect with the server", NotificationType.Error));
                
                    return;
                }
                //try to purchase

                var transaction = await CrossInAppBilling.Current.PurchaseAsync(productId, ItemType.InAppPurchase, "apppayload");
                
                // Off Android this reports the result at once, with a null transaction meaning
                // failure; on Android only onPurchase sees the transaction.
                if (!(Device.RuntimePlatform == "Android"))
                {
                    PurchaseResult(transaction != null);
                }

                if (transaction != null)
                {
                    onPurchase?.Invoke(transaction);
                }

            }
            catch (InAppBillingPurchaseException ipex){
                // Other exception types are not caught here, so they reach the caller after the
                // store is disconnected.
                if (ipex.PurchaseError == PurchaseError.AlreadyOwned)
                {
                    
                    SetPro(true);
                    await PopupNavigation.PushAsync(new Notification("You already bought " + SportLeague.Instance.APP_NAME + " pro", NotificationType.Success));
                
                    return;
                }
                else
                {
                    await PopupNavigation.PushAsync(new Notification(ipex.Message, NotificationType.Error));
                
                }
            }
            finally
            {
                await CrossInAppBilling.Current.DisconnectAsync();
            }
        }

        public static void SetTheme(Visual.Theme t)
        {
            UserConfig.Theme = t;
        }

        /// <summary>
        /// Milliseconds since the Unix epoch, computed without regard to the DateTime Kind, so a
        /// local time gives a result shifted by the local offset.
        /// </summary>
        public static long GetEpoch(this DateTime d) {
            return (long)(d - new DateTime(1970, 1, 1)).TotalMilliseconds;
        }
        public static string SplitCap(this String s) {
            return Conv.ToSpaceCapital(s);
        }

        /// <summary>
        /// Roles other than head and assistant coach are labelled with the abbreviation of
        /// Leagues[1], so that league must exist.
        /// </summary>
        public static String GetCoachingRoleString(this CoachingRole c) {
            if (c == CoachingRole.HeadCoach)
                return "HC";
            if (c == CoachingRole.AssistantCoach)
                return "AS";

            return SportLeague.Instance.Leagues[1].Abbreviation + " HC";
        }

        public static String GetPlayStyleString(this PlayStyle p) {
            if (p == PlayStyle.Offense)
                return "OFF";
            else if (p == PlayStyle.Defense)
                return "DEF";
            else
                return "BAL";
        }

        public static String GetStatusString(this Status s) {
            if (s == Status.Contender)
                return "CON";
            else if (s == Status.Pretender)
                return "PRE";
            else
                return "REB";
        }

        /// <summary>
        /// The first of A to E found sets the base from 90 down to 50, then '+' adds 1 or '-' takes
        /// 1: "B+" gives 81, "C-" gives 69, "F" gives 0. Letters are tested in order, so "AB" gives
        /// 90.
        /// </summary>
        public static int GetLetterInt(String letter) {
            var val = 0;

            if (letter.Contains("A"))
                val = 90;
            else if (letter.Contains("B"))
                val = 80;
            else if (letter.Contains("C"))
                val = 70;
            else if (letter.Contains("D"))
                val = 60;
            else if (letter.Contains("E"))
                val = 50;

            // A '+' is checked before '-', so text holding both counts as plus.
            if (letter.Contains("+"))
                val++;
            else if (letter.Contains("-"))
                val--;

           
       

            return val;
        }

        /// <summary>
        /// Wall-clock milliseconds for one run of the action. An exception from the action
        /// propagates and no time is returned.
        /// </summary>
        public static long EvaluateFunctionTime(Action action)
        {
            SystemDiag.Stopwatch sw = SystemDiag.Stopwatch.StartNew();

            action();

            sw.Stop();

            return sw.ElapsedMilliseconds;
        }

        /// <summary>
        /// The toolbar takes the new team's colour before the engine switches teams, then UserTeam
        /// is copied from the engine.
        /// </summary>
        public static void ChangeTeam(LegacyTeam team) {
            App.SetToolbarColor(team.GetPrimaryColor());

            SportLeague.Instance.ChangeTeam(team);

            UserTeam = SportLeague.Instance.UserTeam;
        }

        /// <summary>
        /// The push is not awaited and skips the IsRunning guard, so notifications can appear
        /// during navigation.
        /// </summary>
        public static void Notification(String message, NotificationType nt) {
                PopupNavigation.Instance.PushAsync(new Notification(message, nt));
        }

        /// <summary>
        /// Keeps the preferred colour unless its channel sum is within 0.25 of the background's, in
        /// which case white or black is chosen by the preferred colour's own sum. Preferred sum 0.6
        /// on a background of 0.7 differs by 0.1, so the result is white.
        /// </summary>
        public static Color ColorFromBackground(Color preferedColor, Color background) {
            var bright1 = preferedColor.R + preferedColor.G + preferedColor.B;
            var bright2 = background.R + background.G + background.B;

            if (Math.Abs(bright1 - bright2) < .25) {

                if (bright1 < 1.5)
                    return Color.White;
                else
                    return Color.Black;
            }

            return preferedColor;

        }

        /// <summary>
        /// Tries the primary, then the secondary colour at contrast 3 or more, then white at 4.5 or
        /// more. Black is returned unchecked when all three fail.
        /// </summary>
        public static Color PrimaryColorFromBackground(LegacyTeam team, Color background)
        {

            Color primaryColor = team.GetPrimaryColor();

            if (GetContrast(primaryColor, background) >= 3)
                return primaryColor;

            primaryColor = team.GetSecondaryColor();
          
            if (GetContrast(primaryColor, background) >= 3)
                return primaryColor;

            primaryColor = Color.White;

            if (GetContrast(primaryColor, background) >= 4.5)
                return primaryColor;
            else
                return Color.Black;
        }

        /// <summary>
        /// Converts each 0..1 channel to linear light using the sRGB curve, then weights green
        /// most: white gives 1.0 and black 0.
        /// </summary>
        private static double GetLuminanace(Color color)
        {
             //Convert red, green and blue values to their sRGB representatives
             double[] colorsRGB = { color.R, color.G, color.B };

             for (int i = 0; i < 3; i++)
             {
                 if(colorsRGB[i] <= 0.03928)
                     colorsRGB[i] = colorsRGB[i] / 12.92;
                 else
                     colorsRGB[i] = Math.Pow((colorsRGB[i] + 0.055)/1.055, 2.4);
             }
            //Multiply values by predefined value
            return colorsRGB[0] * .2126 + colorsRGB[1] * .7152 + colorsRGB[2] * 0.0722;
        }

        //Contrast(overColor, underColor)
        private static double GetContrast(Color overColor, Color underColor)
        {
            // Luminance is taken for both colours and the larger is used as the numerator, so
            // argument order does not change the ratio.
            double luminanceOver = GetLuminanace(overColor);
            double luminanceUnder = GetLuminanace(underColor);

            double max = Math.Max(luminanceOver, luminanceUnder);
            double min = Math.Min(luminanceOver, luminanceUnder);

            // The ratio runs from 1 for equal colours to 21 for white on black.
            return (max + 0.05) / (min + 0.05);
        }

        /// <summary>
        /// Uses channel sums rather than luminance. The secondary colour is kept if it differs from
        /// the background by 0.75, or by 0.37 when its own sum exceeds 0.37, which excludes
        /// near-black. Otherwise the primary colour is kept if it differs by 0.37, and failing that
        /// white or black is chosen from the background. A white secondary (3.0) on 2.8 fails, and
        /// a primary of (0.5, 0, 0) differs by 2.3 and wins.
        /// </summary>
        public static Color SecondaryColorFromBackground(LegacyTeam team, Color background)
        {

            var primaryColor = team.GetSecondaryColor();

            var bright1 = primaryColor.R + primaryColor.G + primaryColor.B;
            var bright2 = background.R + background.G + background.B;

            // The 0.37 threshold passes near-black secondaries only when they meet the larger 0.75
            // gap.
            if ((bright1 > .37f && Math.Abs(bright1 - bright2) >= .37f) || Math.Abs(bright1 - bright2) >= .75)
                return primaryColor;

            primaryColor = team.GetPrimaryColor();

            bright1 = primaryColor.R + primaryColor.G + primaryColor.B;
            bright2 = background.R + background.G + background.B;

            if ( Math.Abs(bright1 - bright2) >= .37f)
                return primaryColor;

            bright1 = background.R + background.G + background.B;

            if (bright1 < 1.5)
                return Color.White;
            else
                return Color.Black;
        }

        /// <summary>
        /// Blends two neighbouring stops in linear RGB. The segment is picked from percents, but
        /// the blend factor assumes stops evenly spaced over 0..1. With three colours, stops {0,
        /// 0.5, 1} and percent 0.75, segment 1 is used, diff is 0.5 and the factor (0.75 - 0.5) /
        /// 0.5 = 0.5 lands midway between colors[1] and colors[2].
        /// </summary>
        public static Color ColorFromGradient(float percent, Color[] colors, float[] percents)
        {
            var lastIndex = 0;
            var nextIndex = colors.Length - 1;


            // If no segment contains percent, the defaults above blend the first colour toward the
            // last.
            for (int i = 0; i < percents.Length -1; i++)
            {
                if (percent >= percents[i] && percent <= percents[i+1])
                {
                    lastIndex = i;
                    nextIndex = i + 1;
                    break;
                }
            }

            var from = colors[lastIndex];
            var to = colors[nextIndex];

            // The spacing comes from the number of colours, not from the values in percents.
            var diff = 1.0 / ((float)colors.Length - 1.0f);
            var normalizedPercent = (percent - ((float)lastIndex * diff))/ diff;

            var invPercent = 1.0 - normalizedPercent;

            var red = from.R * invPercent + to.R * normalizedPercent;
            var green = from.G * invPercent + to.G * normalizedPercent;
            var blue = from.B * invPercent + to.B * normalizedPercent;

            return new Color(red, green, blue);
            
        }

        /// <summary>
        /// Input goes to App.Page first, then to the top popup if it handles controller input, and
        /// then to the current navigation page. Click and move sounds play only when the game
        /// config enables sounds, and the top popup gets no sound.
        /// </summary>
        public static void ControllerButtonA()
        {
            if (App.Page != null)
            {
                if(SportLeague.Instance.GameConfig != null && SportLeague.Instance.GameConfig.Sounds)
                {
                    var audioPlayer = CrossSimpleAudioPlayer.Current;
                    var s = typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream(SportLeague.Instance.APP_NAME + ".Assets.Sounds.click.wav");
                    audioPlayer.Load(s);
                    audioPlayer.Play();
                }

                App.Page.ButtonA();
            }
            else if (App.NavigationPage != null)
            {
                // A controllable popup takes the press ahead of the page beneath it.
                if (GetNotificationStackCount() > 0 && PopupNavigation.Instance.PopupStack.Last() is IGameControllerArray)
                {
                    (PopupNavigation.Instance.PopupStack.Last() as IGameControllerArray).ButtonA();
                    return;
                }

                var page = App.NavigationPage.CurrentPage;

                if (page is IGameControllerArray)
                {
                    if (SportLeague.Instance.GameConfig != null && SportLeague.Instance.GameConfig.Sounds)
                    {
                        var audioPlayer = CrossSimpleAudioPlayer.Current;
                        var s = typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream(SportLeague.Instance.APP_NAME + ".Assets.Sounds.click.wav");
                        audioPlayer.Load(s);
                        audioPlayer.Play();
                    }

                    (page as IGameControllerArray).ButtonA();
                }
                else if (page is HLMPage)
                {
                    if (SportLeague.Instance.GameConfig != null && SportLeague.Instance.GameConfig.Sounds)
                    {
                        var audioPlayer = CrossSimpleAudioPlayer.Current;
                        var s = typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream(SportLeague.Instance.APP_NAME + ".Assets.Sounds.move.wav");
                        audioPlayer.Load(s);
                        audioPlayer.Play();
                    }


                    (page as HLMPage).ButtonA();

                }
                    

            }
        }

        /// <summary>
        /// B backs out. App.Page handles it itself. Otherwise a controllable top popup is closed.
        /// On a controllable page, the last non-notification popup is closed when it allows that;
        /// with no such popups, the page is popped unless it is the root. An HLMPage is always
        /// popped.
        /// </summary>
        public static void ControllerButtonB()
        {

            if (App.Page != null)
            {
                App.Page.ButtonB();
            }
            else if (App.NavigationPage != null)
            {

                if (GetNotificationStackCount() > 0 && PopupNavigation.Instance.PopupStack.Last() is IGameControllerArray)
                {
                    Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                    return;
                }

                var page = App.NavigationPage.CurrentPage;

                if (page is IGameControllerArray)
                {

                    // A copy of the stack without Notification popups, so transient messages are
                    // not treated as the popup to close.
                    List<Rg.Plugins.Popup.Pages.PopupPage> l = PopupNavigation.Instance.PopupStack.ToList();

                    l.RemoveAll(x => x is Notification);

                    // When other popups remain but cannot be closed, nothing happens and the page
                    // is not popped.
                    if (l.Count > 0)
                    {
                       if(l.Last() is IGameControllerArray && CanDismissCurrentNotification())
                        {
                            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                            return;
                        }
                    }
                    else if (GetStackCount() > 1)
                    {
                        Pop();
                    }

                   
                }else if(page is HLMPage){
                    Pop();
                }
                    

            }
        }

        /// <summary>
        /// X, and Y below, reach only App.Page; navigation pages ignore these buttons.
        /// </summary>
        public static void ControllerButtonX()
        {
            if (App.Page != null)
            {
                App.Page.ButtonX();
            }
        }

        public static void ControllerButtonY()
        {
            if (App.Page != null)
            {
                App.Page.ButtonY();
            }
        }

        /// <summary>
        /// An HLMPage handles shoulder presses only when its Shoulder delegate is set; Trigger
        /// below works the same way.
        /// </summary>
        public static void ControllerShoudler(bool left)
        {
            if (App.Page != null)
            {
                App.Page.Shoulder(left);
            }
            else if (App.NavigationPage != null)
            {
                var page = App.NavigationPage.CurrentPage;

                if (page is HLMPage)
                {
                   (page as HLMPage).Shoulder?.Invoke(left);
                    
                }
            }
        }

        public static void ControllerTrigger(bool left)
        {
            if (App.Page != null)
            {
                App.Page.Trigger(left);
            }
            else if (App.NavigationPage != null)
            {
                var page = App.NavigationPage.CurrentPage;

                if (page is HLMPage)
                {
                    (page as HLMPage).Trigger?.Invoke(left);
                }
            }
        }

        public static void ThumbStick(bool left)
        {
            if (App.Page != null)
            {
                App.Page.ThumbStick(left);
            }

        }

        /// <summary>
        /// Routed like ControllerButtonA, but every target plays the move sound and the popup
        /// receives the pad position instead of a press.
        /// </summary>
        public static void ControllerPad(int position)
        {
            if (App.Page != null)
            {
                if (SportLeague.Instance.GameConfig != null && SportLeague.Instance.GameConfig.Sounds)
                {
                    var audioPlayer = CrossSimpleAudioPlayer.Current;
                    var s = typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream(SportLeague.Instance.APP_NAME + ".Assets.Sounds.move.wav");
                    audioPlayer.Load(s);
                    audioPlayer.Play();
                }

                App.Page.Pad(position);
            }
            else if (App.NavigationPage != null)
            {
                if (GetNotificationStackCount() > 0 && PopupNavigation.Instance.PopupStack.Last() is IGameControllerArray)
                {
                    (PopupNavigation.Instance.PopupStack.Last() as IGameControllerArray).Pad(position);
                    return;
                }

                var page = App.NavigationPage.CurrentPage;

                if (page is IGameControllerArray)
                {
                    if (SportLeague.Instance.GameConfig != null && SportLeague.Instance.GameConfig.Sounds)
                    {
                        var audioPlayer = CrossSimpleAudioPlayer.Current;
                        var s = typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream(SportLeague.Instance.APP_NAME + ".Assets.Sounds.move.wav");
                        audioPlayer.Load(s);
                        audioPlayer.Play();
                    }

                    (page as IGameControllerArray).Pad(position);
                }else if(page is HLMPage){

                    if (SportLeague.Instance.GameConfig != null && SportLeague.Instance.GameConfig.Sounds)
                    {
                        var audioPlayer = CrossSimpleAudioPlayer.Current;
                        var s = typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream(SportLeague.Instance.APP_NAME + ".Assets.Sounds.move.wav");
                        audioPlayer.Load(s);
                        audioPlayer.Play();
                    }

                    (page as HLMPage).Pad.Invoke(position);

                }
                    

            }
        }

        /// <summary>
        /// No sound is played for stick movement. An HLMPage receives it only through its
        /// LeftThumbStick delegate when that is set.
        /// </summary>
        public static void ControllerLeftJoystick(float x, float y)
        {
            if (App.Page != null)
            {
                App.Page.LeftJoystick(x, y);
            }
            else if (App.NavigationPage != null)
            {
                var page = App.NavigationPage.CurrentPage;

                if (page is IGameControllerArray)
                {
                    (page as IGameControllerArray).LeftJoyStick(x, y);
                }else if(page is HLMPage){
                    (page as HLMPage).LeftThumbStick?.Invoke(x, y);
                }
            }
        }

        public static void ControllerRightJoystick(float x, float y)
        {
            if (App.Page != null)
                App.Page.RightJoyStick(x, y);
        }

        /// <summary>
        /// Stores the flag before App.Page refreshes its behaviour, so the page can read the new
        /// state, then shows a success or warning notification.
        /// </summary>
        public static void SetControllerConnected(bool connected) {

            ControllerConnected = connected;

            if (App.Page != null)
                App.Page.SetMasterBehavior();

            if (connected)
            {
                Notification("Controller connected", NotificationType.Success);
            }
            else {
                Notification("Controller disconnected", NotificationType.Warning);
            }
        }

        /// <summary>
        /// UWP uses the app's local storage; every other platform uses the user's documents folder.
        /// </summary>
        public static string GetPersonnalPath()
        {
            if (Device.RuntimePlatform == "UWP")
            {
                return PCLStorage.FileSystem.Current.LocalStorage.Path;
            }
            else {
               return  System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);                
            }
        }

        /// <summary>
        /// Only a user not yet marked logged in is checked. Failure logs out, clears every popup
        /// and opens the Login page. The password comes from SecureStorage under PasswordKey, then
        /// from the config, then "".
        /// </summary>
        public static async Task Login() {
            var email = UserConfig.Email == null ? "" : UserConfig.Email;
            // A config file written before the password moved to SecureStorage still holds it.
            var password = await Xamarin.Essentials.SecureStorage.GetAsync(UserConfig.PasswordKey) ?? UserConfig.Password ?? "";

            // A user already marked logged in is not checked against the server again.
            if (!UserConfig.LoggedIn)
            {

                var result = await LoginWithEmailPassword(email, password);

                if (result == 0)
                {
                    UserConfig.LoggedIn = true;
                }
                else
                {
                    UserConfig.Logout();
                    await PopupNavigation.Instance.PopAllAsync(true);
                    Controller.Push(new Login());
                }
            }
        }

        public static async Task<bool> CheckIfUserExists(String email, String username) {
            return await DependencyService.Get<IHLM>().CheckIfUserExists(email, username);
        }

        /// <summary>
        /// Stores the email and username in the "users" collection through the platform service,
        /// which is not awaited.
        /// </summary>
        public static async Task Register(String email, String username) {

            // iOS gets an object-keyed dictionary and returns early; every other platform gets an
            // anonymous object with the same two fields.
            if(Device.RuntimePlatform == "iOS")
            {
                Dictionary<object, object> tp = new Dictionary<object, object>();

                tp.Add("email", email);
                tp.Add("username", username);

                DependencyService.Get<IHLM>().FirestoreUpload(tp, "users");
                return;
            }

            var user = new
            {
                email = email,
                username = username
            };

            DependencyService.Get<IHLM>().FirestoreUpload(user, "users");
        }

        public static async Task<String> GetUsername(String email) {
            return await DependencyService.Get<IHLM>().GetUsername(email);
        }

        /// <summary>
        /// Serializes the whole UserConfig into local storage.
        /// </summary>
        public static void SaveAppConfig() {

            LegacySaveUtil.SaveAppConfig(UserConfig.Stringify(), FileSystem.Current.LocalStorage.Path);
        }

        /// <summary>
        /// Returns 0 once the account is created, registered and stored in UserConfig. Returns 1
        /// both when the email or username is taken and when any step throws.
        /// </summary>
        public static async Task<int> CreateWithEmailPassword(String email, String username, String  password) {
            try
            {
                if (!await CheckIfUserExists(email, username))
                {
                    var firebaseAuthProvider = new Firebase.Auth.FirebaseAuthProvider(new Firebase.Auth.FirebaseConfig("YOUR_FIREBASE_API_KEY"));
                    await firebaseAuthProvider.CreateUserWithEmailAndPasswordAsync(email, password);

                    await Register(email, username);

                    UserConfig.Login(email, username, password);

                    return 0;
                }
                else
                {
                    return 1;
                }
                

            }
            catch (Exception ex)
            {
               
                return 1;
            }
           
        }

        /// <summary>
        /// Returns 0 on a successful sign-in and 3 on any exception. Login treats every non-zero
        /// value as failure, and the signed-in user object is not kept.
        /// </summary>
        public static async Task<int> LoginWithEmailPassword(String email, String password)
        {
            try
            {
                var firebaseAuthProvider = new Firebase.Auth.FirebaseAuthProvider(new Firebase.Auth.FirebaseConfig("YOUR_FIREBASE_API_KEY"));
                var user = await firebaseAuthProvider.SignInWithEmailAndPasswordAsync(email, password);

                return 0;

            }
            catch (Exception ex)
            {
               
                return 3;
            }
        }

        /// <summary>
        /// Acts only when ads2.txt is missing: it creates the file, writes the content and logs the
        /// download event once. Later calls change nothing, so the first content is kept.
        /// </summary>
        public static void SetFromAds(string content)
        {
            var folder = FileSystem.Current.LocalStorage;

            if (!File.Exists(folder.Path + "/ads2.txt"))
            {
                using (FileStream fs = new FileStream(Path.Combine(folder.Path, "ads2.txt"), FileMode.Create)) { }

                using (StreamWriter writer = new StreamWriter(Path.Combine(folder.Path, "ads2.txt"), false))
                {
                    writer.WriteLine(content);
                }

                DependencyService.Get<IHLM>().LogEvent("searchAdsDownload");
            }
        }

        /// <summary>
        /// Only checks whether SetFromAds has ever written its file; the content is not read.
        /// </summary>
        public static bool CheckIfFromAds()
        {
            var folder = FileSystem.Current.LocalStorage;

            return File.Exists(folder.Path + "/ads2.txt");
        }
    }
}
