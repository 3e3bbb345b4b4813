/*
 * Boots the app and routes its navigation, sizing, timing and uploads. The constructor measures
 * the screen, prepares local folders and config files, loads rosters, hands itself to Controller
 * and opens the main menu, so later calls can rely on those being set up. Navigation runs in two
 * modes: on the main menu Page is null and the plain NavigationPage carries every push, pop and
 * bar colour; in game SetGameLayout builds a MasterPage, and most helpers forward to it or do
 * nothing without it. Lifecycle hooks add foreground time into ActiveTime, and the Upload methods
 * zip or read local files and send them to Firebase Storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BLM21.Config;
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Notifications;
using Firebase.Storage;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BLM21.View;
using System.IO;
using System.Threading.Tasks;
using LegacyCore.Utils;
using LegacyCore.Model;
using BasketballLegacyManager.Model;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Device = Xamarin.Forms.Device;

namespace BLM21
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public FirebaseStorage FirebaseStorage { get; set; }
        /// <summary>
        /// Null while the main menu is shown (SetMainMenu clears it) and set by SetGameLayout, so
        /// many methods below test it to decide which navigation mode is active.
        /// </summary>
        public MasterPage Page { get; set; }
        public NavigationPage NavigationPage { get; set; }
        public bool IsMobile { get; set; }
        public string LastLoadSave { get; set; }
        /// <summary>
        /// Share of the screen given to notifications: 0.8 on phones and 0.5 on larger screens once
        /// SetGameLayout has run.
        /// </summary>
        public float NotificationRatio { get; private set; }
        /// <summary>
        /// Screen size in device-independent units, filled by SetScreenSize; private, and read
        /// through GetWidth and GetHeight.
        /// </summary>
        double Height { get; set; }
        double Width { get; set; }
        public string UserId { get; set; }
        public string ActivePage { get; set; }
        public UserConfig UserConfig { get; set; }
        public bool IsSmall { get; set; }
        public LegacyConfig GeneralGameConfig { get; set; }
        public int MaxContentWidth { get; set; }
        public bool IsMainMenu { get; set; }
        public bool RosterUpdate { get; set; }
        public bool Ads { get; set; }
        public bool AdsActive { get; set; }
        public int AdsErrorCode { get; set; }
        public string AdsErrorDescription { get; set; }
        public bool Pro { get; set; }
        public bool DevMode { get; set; }

        /// <summary>
        /// Foreground time summed over past sessions, in Controller.GetEpoch units; loaded from
        /// apptime.txt at startup and saved again on every sleep.
        /// </summary>
        long ActiveTime { get; set; }
        /// <summary>
        /// Start of the current foreground session, reset by both OnStart and OnResume.
        /// </summary>
        DateTime StartTime { get; set; }
        DateTime StopTime { get; set; }

        /// <summary>
        /// Bottom inset reported by the platform's IHLM service; read again in SetGameLayout after
        /// the layout changes.
        /// </summary>
        public int BottomMargin { get; set; }
        public bool Beta { get; set; }
        public int MustShowIntersitial { get; set; }
        public string PriceString { get; set; }

        /// <summary>
        /// The order matters: SetScreenSize must run before IsSmall is computed, and IsSmall must
        /// be known before Initialise, because CreateRequiredFilesAndFolder passes it to the theme
        /// and user config. Initialise also gives Controller this app before SetMainMenu reads
        /// Controller colours.
        /// </summary>
        public App()
        {
            MustShowIntersitial = 0;
            AdsActive = true;
            MaxContentWidth = 800;
            // Phones, watches and unrecognised idioms all count as mobile; tablets and desktops do
            // not, and SetGameLayout takes a different route for them.
            IsMobile = Device.Idiom == TargetIdiom.Phone || Device.Idiom == TargetIdiom.Watch || Device.Idiom == TargetIdiom.Unsupported;
            InitializeComponent();
            SetScreenSize();
            // Example: a display 1080 pixels wide at density 3 gives Width 360, which is above
            // 350, so IsSmall is false.
            IsSmall = Width <= 350;
            NotificationRatio = 0.8f;
            BottomMargin = DependencyService.Get<IHLM>().GetBottomMargin();
            FirebaseStorage = new FirebaseStorage("storage-bucket.example");
            Initialise();
            SetPriceString();
            // Loading is shown only until SetMainMenu, further down in this constructor, replaces
            // MainPage.
            MainPage = new Loading();

            if (Beta)
            {
                Pro = true;
                SetProValues();
            }
            else
            {
                // The returned task is not awaited, so the constructor carries on while the
                // restore runs, and SetProValues applies the result only once Controller.Restore
                // completes.
                CheckPro();
            }

            SetMainMenu();
            GetDevMode();
        }

        /// <summary>
        /// Picks the displayed price label from the device region's currency code: CAD gets the
        /// Canadian label, and every other currency gets the US label.
        /// </summary>
        void SetPriceString()
        {
            if(System.Globalization.RegionInfo.CurrentRegion.ISOCurrencySymbol == "CAD")
            {
                PriceString = "$5.49 CAD";
            }
            else
            {
                PriceString = "$3.99 USD";
            }
        }

        /// <summary>
        /// Lets Controller.Restore update the Pro flag, then pushes that flag into the league
        /// limits and the ad setting; the returned 0 carries no information.
        /// </summary>
        public async Task<int> CheckPro()
        {
            await Controller.Restore(false);
            SetProValues();
            return 0;
        }

        /// <summary>
        /// Pro sets the league's MAX_YEAR to -1, non-Pro restores MAX_YEAR_DEFAULT, and ads are
        /// switched on exactly when the user is not Pro.
        /// </summary>
        public void SetProValues()
        {
            if (Pro)
            {
                SportLeague.Instance.MAX_YEAR = -1;
            }
            else
            {
                SportLeague.Instance.MAX_YEAR = SportLeague.Instance.MAX_YEAR_DEFAULT;
            }

            Ads = !Pro;
        }

        void Initialise()
        {
            // The League is created only for whatever its constructor does; the instance itself is
            // discarded.
            _ = new League(new BasketballFileLoader());
            // Folders and config files must exist before LoadRosters scans the Rosters directory.
            CreateRequiredFilesAndFolder();
            LoadRosters();
            Controller.SetApp(this);
            Controller.Init();
        }

        /// <summary>
        /// async void, so the constructor cannot wait for it, and DevMode may become true some time
        /// after startup. Any SecureStorage failure is swallowed, which leaves DevMode false.
        /// </summary>
        async void GetDevMode()
        {
            try
            {
                string email = await SecureStorage.GetAsync("email");
                // The null-conditional makes a missing key compare as not equal instead of
                // throwing.
                if(email?.ToString() == "HLM20.HLM20")
                {
                    DevMode = true;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Puts the file names, extensions included, from the fakefacepack folder into
        /// SportLeague.Instance.FakeFacePack. If the folder is missing, the existing list is left
        /// unchanged.
        /// </summary>
        public void LoadFakeFacePack()
        {
            if (Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/Facepack/fakefacepack"))
            {
                List<string> players = new List<string>();
                DirectoryInfo d = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/Facepack/fakefacepack");
                FileInfo[] Files = d.GetFiles("*");
                foreach (FileInfo file in Files)
                {
                    players.Add(file.Name);
                }
                SportLeague.Instance.FakeFacePack = players;
            }
        }

        /// <summary>
        /// Each config file follows one pattern: if it is missing, a default is built and saved; if
        /// it fails to load, the file is deleted and a default is used. Only userId.txt and
        /// apptime.txt are written again after a load failure; config.chlm and appconfig.txt are
        /// recreated on a later launch.
        /// </summary>
        public void CreateRequiredFilesAndFolder()
        {
            var f = PCLStorage.FileSystem.Current.LocalStorage;

            Directory.CreateDirectory(Controller.GetPersonnalPath() + "/Rosters/");

            Directory.CreateDirectory(f.Path + "/Roster");
            Directory.CreateDirectory(f.Path + "/Logo");
            // File.Create returns an open stream, and it is disposed at once so the empty file is
            // not left locked.
            if (!File.Exists(f.Path + "/Roster/customplayers.txt"))
            {
                File.Create(f.Path + "/Roster/customplayers.txt").Dispose();
            }
            if (!File.Exists(f.Path + "/Roster/custompicks.txt"))
            {
                File.Create(f.Path + "/Roster/custompicks.txt").Dispose();
            }

            CopyDefaultRoster();

            if (!File.Exists(f.Path + "/config.chlm"))
            {
                GeneralGameConfig = new BasketballLegacyManager.Model.Config();
                LegacySaveUtil.SaveConfig(GeneralGameConfig, f.Path);
            }
            else
            {
                try
                {
                    GeneralGameConfig = LegacySaveUtil.LoadConfig(f.Path);
                }
                catch (Exception)
                {
                    File.Delete(f.Path + "/config.chlm");
                    GeneralGameConfig = new BasketballLegacyManager.Model.Config();
                }
            }

            if (!File.Exists(f.Path + "/userId.txt"))
            {
                // A fresh GUID is written once here and read back on later launches, so the id
                // stays the same across runs unless the file becomes unreadable.
                UserId = Guid.NewGuid().ToString();
                LegacySaveUtil.SaveUserId(UserId, f.Path);
            }
            else
            {
                try
                {
                    UserId = LegacySaveUtil.LoadUserId(f.Path);
                }
                catch (Exception)
                {
                    UserId = Guid.NewGuid().ToString();
                    File.Delete(f.Path + "/userId.txt");
                    LegacySaveUtil.SaveUserId(UserId, f.Path);
                }
            }

            if (!File.Exists(f.Path + "/appconfig.txt"))
            {
                Controller.UserConfig = new UserConfig(Lang.Fr, Enumerable.Device.SmallPhone, new Visual.DarkTheme(IsSmall));
                LegacySaveUtil.SaveAppConfig(Controller.UserConfig.Stringify(), f.Path);
            }
            else
            {
                try
                {
                    // The UserConfig is only assigned to Controller after Loadify succeeds, so bad
                    // content never leaves a half-loaded config in use.
                    UserConfig loadedConfig = new UserConfig(IsSmall);
                    loadedConfig.Loadify(LegacySaveUtil.LoadAppConfig(f.Path));
                    Controller.UserConfig = loadedConfig;
                }
                catch (Exception)
                {
                    File.Delete(f.Path + "/appconfig.txt");
                    Controller.UserConfig = new UserConfig(Lang.Fr, Enumerable.Device.SmallPhone, new Visual.DarkTheme(IsSmall));
                }
            }

            // A missing time file starts the count at zero; ActiveTime itself keeps its default of
            // 0 in that case.
            if (!File.Exists(f.Path + "/apptime.txt"))
            {
                LegacySaveUtil.SaveTime(0, f.Path);
            }
            else
            {
                try
                {
                    ActiveTime = LegacySaveUtil.LoadTime(f.Path);
                }
                catch (Exception)
                {
                    File.Delete(f.Path + "/apptime.txt");
                    LegacySaveUtil.SaveTime(GetActiveTime(), f.Path);
                }
            }

            LoadFakeFacePack();
        }

        /// <summary>
        /// Copies the bundled roster only when the Default folder is absent, so any edits the user
        /// made to it survive a restart.
        /// </summary>
        public void CopyDefaultRoster()
        {
            if (!Directory.Exists(Controller.GetPersonnalPath() + "/Rosters/Default/"))
            {
                CopyDefaultRosterForce();
            }
        }

        /// <summary>
        /// Writes the embedded roster archive next to the Rosters folder, replaces the Default
        /// folder with the archive's extracted contents, and then deletes the archive file. The
        /// resource name is APP_NAME followed by .Assets.Rosters.Default. and ROSTER_FILE_NAME.
        /// </summary>
        public void CopyDefaultRosterForce()
        {

            Stream stream = typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream(SportLeague.Instance.APP_NAME + ".Assets.Rosters.Default." + SportLeague.Instance.ROSTER_FILE_NAME);
            FileStream fs = File.Open(Controller.GetPersonnalPath() + "/Rosters/Default." + SportLeague.Instance.ROSTER_FILE_NAME, FileMode.OpenOrCreate);
            stream.CopyTo(fs);
            stream.Close();
            fs.Close();

            // The old folder is removed first so stale files do not mix with the newly extracted
            // ones.
            if (Directory.Exists(Controller.GetPersonnalPath() + "/Rosters/Default/"))
            {
                Directory.Delete(Controller.GetPersonnalPath() + "/Rosters/Default/", true);
            }
            Directory.CreateDirectory(Controller.GetPersonnalPath() + "/Rosters/Default/");

            System.IO.Compression.ZipFile.ExtractToDirectory(Controller.GetPersonnalPath() + "/Rosters/Default." + SportLeague.Instance.ROSTER_FILE_NAME, Controller.GetPersonnalPath() + "/Rosters/Default/");
            File.Delete(Controller.GetPersonnalPath() + "/Rosters/Default." + SportLeague.Instance.ROSTER_FILE_NAME);
        }

        /// <summary>
        /// Rebuilds Controller.Rosters from the Rosters subfolders and deletes any folder that does
        /// not form a valid roster, then makes sure exactly one roster is active.
        /// </summary>
        public void LoadRosters()
        {
            Controller.Rosters = new List<LegacyRoster>();

            foreach (string s in Directory.GetDirectories(Controller.GetPersonnalPath() + "/Rosters").ToList())
            {
                LegacyRoster lr = new LegacyRoster(s);

                if (lr.IsValid())
                {
                    Controller.Rosters.Add(lr);
                }
                else
                {
                    Directory.Delete(lr.RootPath, true);
                }
            }

            // With no valid rosters, the default is copied and the scan runs again. Invalid
            // folders, Default included, were already deleted, so CopyDefaultRoster will recreate
            // it.
            if (Controller.Rosters.Count == 0)
            {
                CopyDefaultRoster();
                LoadRosters();
            }

            int activeRosterCount = Controller.Rosters.Count(x => x.Active);
            if (activeRosterCount == 0)
            {
                SportLeague.Instance.SetActiveRoster(Controller.Rosters[0]);
            }
            else if (activeRosterCount > 1)
            {
                LegacyRoster lastActiveroster = Controller.Rosters.First(x => x.Active);
                foreach (LegacyRoster r in Controller.Rosters.Where(x => x.Active))
                {
                    r.SetActive(false);
                }
                lastActiveroster.SetActive(true);
                SportLeague.Instance.ActiveRoster = lastActiveroster;
            }
            else
            {
                SportLeague.Instance.SetActiveRoster(Controller.Rosters.First(x => x.Active));
            }
        }

        /// <summary>
        /// Switches from the main menu to the in-game MasterPage and colours the bars with the
        /// active team's primary colour.
        /// </summary>
        public void SetGameLayout()
        {
            IsMainMenu = false;
            Page = new MasterPage();
            Page.Initialize();
            Page.SetToolbarColor();

            if (IsMobile)
            {
                // On mobile the MasterPage becomes the root directly, and the colour calls go to
                // the NavigationPage left over from SetMainMenu.
                MainPage = Page;
                NavigationPage.BarBackgroundColor = Controller.GetPrimaryColor(SportLeague.Instance.ActiveTeam);
                NavigationPage.BarTextColor = Controller.GetTextColor(NavigationPage.BarBackgroundColor);
                DependencyService.Get<IHLM>().SetStatusBarColor(NavigationPage.BarBackgroundColor);
                NotificationRatio = 0.8f;
            }
            else
            {
                // On larger screens the MasterPage is wrapped in a new NavigationPage, giving it a
                // title bar that SetTitle can fill; notifications get half the screen here instead
                // of 0.8.
                NavigationPage = new NavigationPage(Page);
                NavigationPage.BarBackgroundColor = Controller.GetPrimaryColor(SportLeague.Instance.ActiveTeam);
                NavigationPage.BarTextColor = Controller.GetTextColor(NavigationPage.BarBackgroundColor);
                DependencyService.Get<IHLM>().SetStatusBarColor(NavigationPage.BarBackgroundColor);
                NotificationRatio = 0.5f;

                MainPage = NavigationPage;
            }

            SetTitle("Office");
            SetProValues();
            BottomMargin = DependencyService.Get<IHLM>().GetBottomMargin();
        }

        /// <summary>
        /// In game, the text colour comes from the MasterPage's own navigation bar; on the main
        /// menu it comes from the app's NavigationPage.
        /// </summary>
        public Color GetNavigationBarToolbarItemColor()
        {
            if (Page != null)
            {
                return Controller.GetTextColor(Page.NavigationPage.BarBackgroundColor);
            }
            else
            {
                return Controller.GetTextColor(NavigationPage.BarBackgroundColor);
            }
        }

        public void SetToolbarColor()
        {
            if (Page != null)
            {
                Page.SetToolbarColor();
            }
        }

        /// <summary>
        /// In game the MasterPage applies the colour itself; otherwise the main-menu bar, its text
        /// colour and the platform status bar are all set here.
        /// </summary>
        public void SetToolbarColor(Color background)
        {
            if (Page != null)
            {
                Page.SetToolbarColor(background);
            }
            else
            {
                NavigationPage.BarBackgroundColor = background;
                NavigationPage.BarTextColor = Controller.GetTextColor(NavigationPage.BarBackgroundColor);
                DependencyService.Get<IHLM>().SetStatusBarColor(NavigationPage.BarBackgroundColor);
            }
        }

        /// <summary>
        /// Returns to the main menu. Clearing Page switches every helper to the plain
        /// NavigationPage mode, and the league is unloaded and loaded again.
        /// </summary>
        public void SetMainMenu()
        {
            IsMainMenu = true;
            Page = null;
            // The MainMenu callback asks the platform service to observe game controllers.
            NavigationPage = new NavigationPage(new MainMenu(() => { DependencyService.Get<IHLM>().ObserveForGameController(); }));
            NavigationPage.BarBackgroundColor = Controller.Theme.HLMRed;
            NavigationPage.BarTextColor = Controller.GetTextColor(NavigationPage.BarBackgroundColor);
            DependencyService.Get<IHLM>().SetStatusBarColor(NavigationPage.BarBackgroundColor);

            MainPage = NavigationPage;
            SportLeague.Instance.UnLoad();
            SportLeague.Instance.Load();
        }

        /// <summary>
        /// Only non-mobile layouts show a title, because only they wrap the MasterPage in a
        /// NavigationPage.
        /// </summary>
        public void SetTitle(string title)
        {
            if (!IsMobile)
            {
                if (Page != null)
                {
                    Page.Title = title;
                }
            }
        }

        /// <summary>
        /// In game this toggles the MasterPage gesture; on the main menu it shows or hides the back
        /// button of p instead. Outside both cases, or with p null, nothing changes.
        /// </summary>
        public void IsGestureEnabled(bool isEnabled, Page p = null)
        {
            if (Page != null)
            {
                Page.IsGestureEnabled = isEnabled;
            }
            else
            {
                if (IsMainMenu)
                {
                    if (p != null)
                    {
                        NavigationPage.SetHasBackButton(p, isEnabled);
                    }
                }
            }
        }

        /// <summary>
        /// PushAsync is not awaited. The bar is recoloured after every push: theme red when no team
        /// is active, and the team's primary colour otherwise.
        /// </summary>
        public void Push(Page page)
        {
            if (Page != null)
            {
                Page.Push(page);
            }
            else
            {
                NavigationPage.PushAsync(page);
            }

            NavigationPage.BarBackgroundColor = SportLeague.Instance.ActiveTeam == null ? Controller.UserConfig.Theme.HLMRed : Controller.GetPrimaryColor(SportLeague.Instance.ActiveTeam);
            NavigationPage.BarTextColor = Controller.GetTextColor(NavigationPage.BarBackgroundColor);
        }

        public void UpdatePageColor()
        {
            if (Page != null)
            {
                Page.Update();
            }
        }

        /// <summary>
        /// Does nothing on the main menu; only the MasterPage offers a forced push.
        /// </summary>
        public void ForcePush(Page page)
        {
            if (Page != null)
            {
                Page.ForcePush(page);
            }
        }

        public void UpdateToolBarColor()
        {
            NavigationPage.BarBackgroundColor = SportLeague.Instance.ActiveTeam == null ? Controller.UserConfig.Theme.HLMRed : Controller.GetPrimaryColor(SportLeague.Instance.ActiveTeam);
            NavigationPage.BarTextColor = Controller.GetTextColor(NavigationPage.BarBackgroundColor);
            DependencyService.Get<IHLM>().SetStatusBarColor(NavigationPage.BarBackgroundColor);
        }

        /// <summary>
        /// Needs the game layout: Page is used without a null check.
        /// </summary>
        public void PageSwitch(Page page)
        {
            Page.PageSwitch(page);
        }

        /// <summary>
        /// Sends the pop to whichever navigation mode is active; the main-menu PopAsync is not
        /// awaited.
        /// </summary>
        public void Pop()
        {
            if (Page == null)
            {
                NavigationPage.PopAsync();
            }
            else
            {
                Page.Pop();
            }
        }

        protected override void OnStart()
        {
            StartTime = DateTime.UtcNow;
        }

        /// <summary>
        /// Adds this session's length to ActiveTime and saves it. Example: GetEpoch values of 1000
        /// at start and 1600 at sleep add 600. Save errors are ignored so that going to sleep never
        /// throws.
        /// </summary>
        protected override void OnSleep()
        {
            StopTime = DateTime.UtcNow;

            ActiveTime += Controller.GetEpoch(StopTime) - Controller.GetEpoch(StartTime);

            try
            {
                LegacySaveUtil.SaveTime(ActiveTime, PCLStorage.FileSystem.Current.LocalStorage.Path);
            }
            catch (Exception)
            {
            }
        }

        protected override void OnResume()
        {
            StartTime = DateTime.UtcNow;
        }

        public double GetWidth()
        {
            return Width;
        }

        public double GetHeight()
        {
            return Height;
        }

        /// <summary>
        /// Divides physical pixels by density to get device-independent units, the same units
        /// Xamarin.Forms layouts use.
        /// </summary>
        public void SetScreenSize()
        {
            Width = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
            Height = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density;
        }

        /// <summary>
        /// The full display width is returned on the main menu, or when the master pane is not a
        /// popover; with a popover master, the detail page's own width is used instead.
        /// </summary>
        public double GetMainWidth()
        {
            if (IsMainMenu || Page.MasterBehavior != MasterBehavior.Popover)
            {
                return DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
            }
            else
            {
                return Page.Detail.Width;
            }
        }

        /// <summary>
        /// Phones and the main menu use the full display height; tablet and desktop game layouts
        /// use the detail page's height, which excludes the navigation bar.
        /// </summary>
        public double GetMainHeight()
        {
            if (IsMobile || IsMainMenu)
            {
                return DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density;
            }
            else
            {
                return Page.Detail.Height;
            }
        }

        /// <summary>
        /// This method and the visibility helpers below forward to the MasterPage and do nothing on
        /// the main menu.
        /// </summary>
        public void SetVisibleOnly(List<string> list)
        {
            if (Page != null)
            {
                Page.SetVisibleOnly(list);
            }
        }

        public void SetInvisible(List<string> list)
        {
            if (Page != null)
            {
                Page.SetInvisible(list);
            }
        }

        public void SetVisible(List<string> list)
        {
            if (Page != null)
            {
                Page.SetVisible(list);
            }
        }

        public void SetAllVisible()
        {
            if (Page != null)
            {
                Page.SetAllVisible();
            }
        }

        public void SetExitAction(Action action)
        {
            if (Page != null)
            {
                Page.ExitAction = action;
            }
        }

        public void ExitAction()
        {
            Page?.ExitAction?.Invoke();
        }

        /// <summary>
        /// A width of 0 means MaxContentWidth. The content is capped and centred only when the
        /// screen is at least that wide. Example: with width 0 and Width 1024, WidthRequest becomes
        /// 800; with Width 375 the layout is left alone.
        /// </summary>
        public void SetContentWidth(StackLayout content, int width = 0)
        {
            if (Width >= (width == 0 ? MaxContentWidth : width))
            {
                content.WidthRequest = width == 0 ? MaxContentWidth : width;
                content.HorizontalOptions = LayoutOptions.CenterAndExpand;
            }
        }

        /// <summary>
        /// Zips the save and uploads the archive to folder/platform-year-month-day-guid/archive
        /// name. Date parts are not zero-padded, and the GUID keeps each upload in its own folder.
        /// Because every exception is caught, the zip is deleted whether the upload succeeds or
        /// fails.
        /// </summary>
        public async Task Upload(LegacySaveFile saveFile, string message, string folder, bool silent)
        {
            int resul = 0;
            try
            {
                saveFile.Zip();

                var stringPath = saveFile.BasePath + ".zip";
                Guid randomGuid = Guid.NewGuid();

                byte[] byteArray = System.Text.Encoding.ASCII.GetBytes(message);
                MemoryStream streamInfo = new MemoryStream(byteArray);

                using (var stream = File.Open(stringPath, FileMode.Open))
                {
                    int day = DateTime.Now.Day;
                    int month = DateTime.Now.Month;
                    int year = DateTime.Now.Year;
                    string platform = Device.RuntimePlatform;

                    await FirebaseStorage.Child(folder).Child(platform + "-" + year + "-" + month + "-" + day + "-" + randomGuid)
                        .Child(stringPath.Split('/').Last()).PutAsync(stream);

                    stream.Close();
                    stream.Dispose();
                }
                streamInfo.Close();
                streamInfo.Dispose();

                if (!silent)
                {
                    await PopupNavigation.Instance.PushAsync(new Notification("Upload succesful", NotificationType.Success));
                }
            }
            catch (Exception)
            {
                resul = 1;
            }

            // resul is 1 only when the try block threw; popups are shown only when silent is
            // false.
            switch (resul)
            {
                case 1:
                    if (!silent)
                    {
                        await PopupNavigation.Instance.PushAsync(new Notification("Upload failed", NotificationType.Error));
                    }
                    break;
                default:
                    break;
            }

            saveFile.DeleteZip();
        }

        /// <summary>
        /// Unlike the silent overload, this one builds the zip path from the file loader's root and
        /// the save's folder, also uploads message as info.txt in the same folder, and always shows
        /// a result popup. An empty folder name means saves.
        /// </summary>
        public async Task Upload(LegacySaveFile saveFile, string message, string folder = "")
        {
            try
            {
                saveFile.Zip();

                var stringPath = SportLeague.Instance.FileLoad.Path() + saveFile.FolderPath + saveFile.BasePath + ".zip";
                Guid g = Guid.NewGuid();

                byte[] byteArray = System.Text.Encoding.ASCII.GetBytes(message);
                MemoryStream streamInfo = new MemoryStream(byteArray);

                using (var stream = File.Open(stringPath, FileMode.Open))
                {
                    int day = DateTime.Now.Day;
                    int month = DateTime.Now.Month;
                    int year = DateTime.Now.Year;
                    string platform = Device.RuntimePlatform;
                    // Both uploads below share g, so the archive and its info.txt end up side by
                    // side.
                    string folderName = folder == "" ? "saves" : folder;

                    await FirebaseStorage.Child(folderName).Child(platform + "-" + year + "-" + month + "-" + day + "-" + g)
                        .Child(stringPath.Split('/').Last()).PutAsync(stream);
                    await FirebaseStorage.Child(folderName).Child(platform + "-" + year + "-" + month + "-" + day + "-" + g)
                        .Child("info.txt").PutAsync(streamInfo);

                    stream.Close();
                    stream.Dispose();
                }
                streamInfo.Close();
                streamInfo.Dispose();

                await PopupNavigation.Instance.PushAsync(new Notification("Upload succesful", NotificationType.Success));
            }
            catch (Exception)
            {
                await PopupNavigation.Instance.PushAsync(new Notification("Upload failed", NotificationType.Error));
            }

            saveFile.DeleteZip();
        }

        /// <summary>
        /// Uploads custom picks and custom players, when each file exists, into one shared
        /// rosters/ios-year-month-day-guid folder. Success is reported even if neither file
        /// existed, and one failure reports an error for the whole upload.
        /// </summary>
        public async Task UploadRoster()
        {
            try
            {
                Guid g = Guid.NewGuid();
                int day = DateTime.Now.Day;
                int month = DateTime.Now.Month;
                int year = DateTime.Now.Year;

                if (File.Exists(SportLeague.Instance.FileLoad.LoadCustomPick()))
                {
                    using (var stream = File.Open(SportLeague.Instance.FileLoad.LoadCustomPick(), FileMode.Open))
                    {
                        await FirebaseStorage.Child("rosters").Child("ios" + "-" + year + "-" + month + "-" + day + "-" + g)
                            .Child("custompicks.txt").PutAsync(stream);

                        stream.Close();
                        stream.Dispose();
                    }
                }

                if (File.Exists(SportLeague.Instance.FileLoad.LoadCustomPlayer()))
                {
                    using (var stream = File.Open(SportLeague.Instance.FileLoad.LoadCustomPlayer(), FileMode.Open))
                    {
                        await FirebaseStorage.Child("rosters").Child("ios" + "-" + year + "-" + month + "-" + day + "-" + g)
                            .Child("customplayers.txt").PutAsync(stream);

                        stream.Close();
                        stream.Dispose();
                    }
                }

                await PopupNavigation.Instance.PushAsync(new Notification("Upload succesful", NotificationType.Success));
            }
            catch (Exception)
            {
                await PopupNavigation.Instance.PushAsync(new Notification("Upload failed", NotificationType.Error));
            }
        }

        /// <summary>
        /// Total foreground time: the stored ActiveTime plus the time elapsed since StartTime in
        /// the current session, in GetEpoch units.
        /// </summary>
        public long GetActiveTime()
        {
            return Controller.GetEpoch(DateTime.UtcNow) - Controller.GetEpoch(StartTime) + ActiveTime;
        }

        /// <summary>
        /// Toggles between the HLM and DBL leagues, tells the current in-game page about the new
        /// team, and announces the change with the team's colour and logo.
        /// </summary>
        public void OnLeagueChanged()
        {
            if (SportLeague.Instance.ActiveLeague == LeagueId.HLM)
            {
                SportLeague.Instance.ActiveLeague = LeagueId.DBL;
            }
            else
            {
                SportLeague.Instance.ActiveLeague = LeagueId.HLM;
            }

            if (Page != null)
            {
                // The current page is cast to IOnTeamChanged, so any page shown here must
                // implement that interface.
                Page.SetToolbarColor();
                (Page.NavigationPage.CurrentPage as IOnTeamChanged).OnTeamChanged();
            }

            // The text is built from the active team's city and the abbreviation of the league
            // whose id is now active; the popup push is not awaited.
            PopupNavigation.Instance.PushAsync(new Notification("Now playing as " + SportLeague.Instance.ActiveTeam.City + " (" + SportLeague.Instance.Leagues.First(x => x.LeagueId == SportLeague.Instance.ActiveLeague).Abbreviation + ")", Controller.GetPrimaryColor(SportLeague.Instance.ActiveTeam), Controller.GetTeamLogo(SportLeague.Instance.ActiveTeam))); ;
        }
    }
}
