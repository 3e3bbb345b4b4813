// Stand-in for the phone's start of the app (Android's MainActivity): the platform services,
// the registrations the app looks up, Controller.SetUp, then the app itself, started.
using System;
using System.Collections.Generic;
using System.Threading;
using BLM21.Control;
using BLM21.Enumerable;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Device = Xamarin.Forms.Device;

namespace BLM21.Host
{
    public static class HostApp
    {
        static readonly object gate = new object();
        static bool platformReady;
        // The app now shown and the pages that came on screen during the UI action now running:
        // as on the phone, they are told they appear when control returns to the UI loop.
        static Application shown;
        static readonly List<Page> appearing = new List<Page>();
        // The main thread (the one that started the app) and the actions posted to it, run in
        // order in the UI loop's turn.
        static Thread mainThread;
        static readonly Queue<Action> posted = new Queue<Action>();

        /// <summary>
        /// The platform services of the game registered for the app.
        /// </summary>
        public static HostHLM HLM { get; private set; }

        /// <summary>
        /// The full-screen ads registered for the app.
        /// </summary>
        public static HostAdInterstitial Ads { get; private set; }

        /// <summary>
        /// Starts the app as the phone does and gives it. The platform is set up and the services
        /// registered once per process; each call makes and starts a new app.
        /// </summary>
        public static App Start()
        {
            SetUpPlatform();
            // The phone's documents folder (SpecialFolder.MyDocuments, where the app keeps its
            // rosters) lies in its storage, as on Android: home is a folder of BLM21_DATA.
            string data = StandIns.DataFolder.Path;
            Environment.SetEnvironmentVariable("BLM21_DATA", data);
            Environment.SetEnvironmentVariable("HOME", System.IO.Path.Combine(data, "home"));
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(data, "home", "Documents"));
            Controller.SetUp(Platform.Android);
            // The calling thread is the phone's main thread: what the app awaits there goes on
            // in the UI loop, as on the phone.
            mainThread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new HostSynchronizationContext());
            lock (appearing)
                posted.Clear();
            var app = new App();
            lock (appearing)
            {
                appearing.Clear();
                shown = app;
            }
            app.SendStart();
            Show(app.MainPage);
            // A scroll the app asks for ends at once: the phone has no frames to animate here.
            app.DescendantAdded += (s, e) =>
            {
                if (e.Element is ScrollView scrollView)
                    scrollView.ScrollToRequested += (sender, request) =>
                    {
                        ((IScrollViewController)sender).SetScrolledPosition(request.ScrollX, request.ScrollY);
                        ((IScrollViewController)sender).SendScrollFinished();
                    };
            };
            app.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    Show(app.MainPage);
            };
            RunUiLoop();
            return app;
        }

        /// <summary>
        /// The turn of the phone's UI loop after an action (a tap, a click, the start): the actions
        /// posted to the main thread run in order, then the pages that came on screen during it
        /// and are still shown are told they appear, in order. What these do may post more
        /// actions or show more pages; those run in the same turn. An exception an action throws
        /// (also one an async handler posts) ends the turn and comes out of here, as it ends the
        /// app on the phone.
        /// </summary>
        public static void RunUiLoop()
        {
            while (true)
            {
                Action action = null;
                Page page = null;
                lock (appearing)
                {
                    if (posted.Count > 0)
                    {
                        action = posted.Dequeue();
                    }
                    else
                    {
                        if (appearing.Count == 0)
                            return;
                        page = appearing[0];
                        appearing.RemoveAt(0);
                    }
                }
                if (action != null)
                    action();
                else if (OnScreen(page))
                    ((IPageController)page).SendAppearing();
            }
        }

        /// <summary>
        /// Whether the calling thread is the main thread.
        /// </summary>
        internal static bool OnMainThread => Thread.CurrentThread == mainThread;

        /// <summary>
        /// Posts the action to the main thread: it runs in the UI loop's next turn, after the
        /// actions posted before it.
        /// </summary>
        internal static void Post(Action action)
        {
            lock (appearing)
                posted.Enqueue(action);
        }

        /// <summary>
        /// Whether the page is the shown app's main page or lies on its chain of shown pages.
        /// </summary>
        static bool OnScreen(Page page)
        {
            Page on = shown?.MainPage;
            while (on != null && on != page)
            {
                if (on is NavigationPage navigation)
                    on = navigation.CurrentPage;
                else if (on is FlyoutPage flyout)
                    on = flyout.Detail;
                else
                    return false;
            }
            return on != null;
        }

        /// <summary>
        /// The page now shown: the main page, or the page on top when it is a navigation page
        /// (also inside a flyout page's detail).
        /// </summary>
        public static Page CurrentPage(Application app)
        {
            Page page = app.MainPage;
            while (true)
            {
                if (page is NavigationPage navigation && navigation.CurrentPage != null)
                    page = navigation.CurrentPage;
                else if (page is FlyoutPage flyout && flyout.Detail != null)
                    page = flyout.Detail;
                else
                    return page;
            }
        }

        /// <summary>
        /// What the phone does when a page comes on screen: it follows the pushes, pops and
        /// detail changes that replace it and, after the running UI action, tells the page it
        /// appears, and the page shown inside it (a navigation page's top page, a flyout page's
        /// detail).
        /// </summary>
        static void Show(Page page)
        {
            if (page == null)
                return;
            lock (appearing)
                appearing.Add(page);
            if (page is NavigationPage navigation)
            {
                navigation.Pushed -= OnPushed;
                navigation.Pushed += OnPushed;
                navigation.Popped -= OnPopped;
                navigation.Popped += OnPopped;
                navigation.PoppedToRoot -= OnPoppedToRoot;
                navigation.PoppedToRoot += OnPoppedToRoot;
                Show(navigation.CurrentPage);
            }
            else if (page is FlyoutPage flyout)
            {
                flyout.PropertyChanging -= OnFlyoutChanging;
                flyout.PropertyChanging += OnFlyoutChanging;
                flyout.PropertyChanged -= OnFlyoutChanged;
                flyout.PropertyChanged += OnFlyoutChanged;
                Show(flyout.Detail);
            }
        }

        /// <summary>
        /// The page a push covers disappears, as on the phone, so it appears again on its return.
        /// </summary>
        static void OnPushed(object sender, NavigationEventArgs e)
        {
            IReadOnlyList<Page> stack = ((NavigationPage)sender).Navigation.NavigationStack;
            if (stack.Count > 1)
                ((IPageController)stack[stack.Count - 2]).SendDisappearing();
            Show(e.Page);
        }

        static void OnPoppedToRoot(object sender, NavigationEventArgs e)
        {
            foreach (Page page in ((PoppedToRootEventArgs)e).PoppedPages)
                ((IPageController)page).SendDisappearing();
            Show(e.Page);
        }

        static void OnPopped(object sender, NavigationEventArgs e)
        {
            // A page popped before it was told it appears is not told it disappears either.
            bool pending;
            lock (appearing)
                pending = appearing.Remove(e.Page);
            if (!pending)
                ((IPageController)e.Page).SendDisappearing();
            Show(((NavigationPage)sender).CurrentPage);
        }

        // A detail page that a new detail replaces disappears.
        static void OnFlyoutChanging(object sender, PropertyChangingEventArgs e)
        {
            if (e.PropertyName == nameof(FlyoutPage.Detail) && ((FlyoutPage)sender).Detail != null)
                ((IPageController)((FlyoutPage)sender).Detail).SendDisappearing();
        }

        static void OnFlyoutChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(FlyoutPage.Detail))
                Show(((FlyoutPage)sender).Detail);
        }

        static void SetUpPlatform()
        {
            lock (gate)
            {
                if (platformReady)
                    return;

                Device.PlatformServices = new HostPlatformServices();
                Device.Info = new HostDeviceInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                Device.SetFlowDirection(FlowDirection.LeftToRight);

                HLM = new HostHLM();
                Ads = new HostAdInterstitial();
                DependencyService.RegisterSingleton<ISystemResourcesProvider>(new HostSystemResources());
                DependencyService.RegisterSingleton<IHLM>(HLM);
                DependencyService.RegisterSingleton<IAdInterstitial>(Ads);

                platformReady = true;
            }
        }
    }
}
