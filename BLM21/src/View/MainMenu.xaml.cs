/*
 * Builds the app's main menu page: a tappable announcement banner that opens a feature-list popup
 * with a pre-order button, plus a grid of menu tiles laid out differently for phones and tablets.
 * The constructor inflates the XAML, fills the tile grids and their game controller arrays, marks
 * the first tile active, stores the optional appearing callback and then builds the announcement.
 * Each tile's action pushes a page or popup through Controller or PopupNavigation.
 * GameControllerArray is the array in current use, and it points at whichever of the horizontal or
 * vertical arrays was assigned last.
 */
using System;
using System.Linq;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BLM21.Control;
using BLM21.Notifications;
using BLM21.Renderer;
using LegacyCore.Model;
namespace BLM21.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMenu : ContentPage, IGameControllerArray
    {
        /// <summary>
        /// Controller arrays for the horizontal and vertical tile layouts; both are bound to the
        /// same page scroll view sv.
        /// </summary>
        public GameControllerArray HorizontalGameControllerArray { get; set; }
        public GameControllerArray VerticalGameControllerArray { get; set; }
        /// <summary>
        /// The array that callers of IGameControllerArray work with; SetHorizontalGameController
        /// and SetVerticalGameController each repoint it at the array they just created.
        /// </summary>
        public GameControllerArray GameControllerArray { get; set; }
        /// <summary>
        /// Callback passed to the constructor, left null when none is given.
        /// </summary>
        private Action OnAppearingAction { get; set; }
        private bool Appeared { get; set; }
        public MainMenu(Action onAppearing = null)
        {
            // InitializeComponent must run first, because Constructor and SetAnnoucement read XAML
            // elements such as sv, the row cells and anoucementStack.
            InitializeComponent();
            // Constructor is async void, so it runs synchronously up to the first await that
            // actually yields, which can only be inside CheckNewVersion. The layouts and
            // controller arrays are therefore already built when SetActive runs on the next line.
            Constructor();
            // Marks the first tile active in whichever array GameControllerArray refers to after
            // both layouts have been set.
            GameControllerArray.SetActive(0, 0);
            OnAppearingAction = onAppearing;
            SetAnnoucement();
        }
        private void SetAnnoucement()
        {
            // Fills the banner at the top of the menu and prepares the popup that opens when it is
            // tapped.
            anoucementStack.IsVisible = true;
            anoucementStack.BackgroundColor = Controller.Theme.HLMBlue;
            imgAnnoucement.Source = "bblm22featurereveal.png";
            // The banner keeps a 6.4:1 shape and is capped at 640 by 100. For example, an app
            // width of 320 gives a size of 320 by 50, while any width of 640 or more gives 640 by
            // 100.
            imgAnnoucement.WidthRequest = Math.Min(640, Controller.App.GetWidth());
            imgAnnoucement.HeightRequest = Math.Min(100, imgAnnoucement.WidthRequest / 6.4f);
            StackLayout svstk = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(8)
            };
            // This local sv shadows the page's sv field inside this method. It only scrolls the
            // feature list inside the popup, not the menu.
            ScrollView sv = new ScrollView
            {
                Orientation = ScrollOrientation.Vertical,
                Content = svstk
            };
            // The text is rendered as HTML, so the headings and bullet lists in the literal below
            // display as formatted text.
            Label lblinfo = new Label
            {
                TextColor = Controller.Theme.TextColor,
                TextType = TextType.Html,
                Text =
        @"
                <p><strong>Lineup Improvement</strong></p>
<ul>
<li>Can assign minutes regardless of player position</li>
<li>Can lock a player position and minutes</li>
</ul>
<br/><p><strong>League Expansion</strong></p>
<ul>
<li>Can set any number of teams, from 6 to 64, for a new career or ongoing career (through expansions and folds)</li>
<li>Can set the number of divisions and conferences</li>
<li>Can set the names of divisions and conferences</li>
<li>Can change the minor league divisions configuration</li>
<li>Can set the number of games per season, from 8 to 82</li>
<li>Can set the number of draft rounds</li>
<li>Can set the number of playoff participating teams in (from 2 to 32)</li>
<li>Can set the playoff seeding (wildcard, division, conference, league)</li>
<li>Can set the playoffs best of</li>
<li>Can add multiple expansion draft at any time in your career</li>
<li>Can set your protection list for an expansion draft</li>
</ul>
<br/><p><strong>Minor League</strong></p>
<ul>
<li>Minor league affiliate for each major league team</li>
<li>Added minor league trophies</li>
<li>Added minor league season records</li>
<li>Can disable the minor leagues</li>
</ul>
<br/><p><strong>Battle Royale</strong></p>
<ul>
<li>Each season, the 5 worst teams are eliminated until only one remains</li>
<li>Can set the number of teams eliminated per season (1 to 5)</li>
</ul>
<br/><p><strong>History Mode</strong></p>
<ul>
<li>Start a career in 1950, 1970, 1990 or 2010</li>
<li>Existing and created players are generated as rookies if they are too young to play in the major league</li>
</ul>
<br/><p><strong>Draft</strong></p>
<ul>
<li>Rank of prospects fluctuates troughout the year</li>
<li>Prospect's rank variation is visible from its profile</li>
<li>You can unlock the real rank of a prospect at tier 4 of scouting</li>
<li>You can view prospects for the next three drafts</li>
<li>New interface with timer, news feed, in-draft trades</li>
<li>Can force the use of original draft pick ownership</li>
<li>Can set the rookie generation odds by country</li>
</ul>
<br/><p><strong>Stats</strong></p>
<ul>
<li>Field goal percentage</li>
<li>Free throw percentage</li>
<li>Three field goal percentage</li>
<li>Field goal attempts</li>
<li>Free throw attempts</li>
<li>Three field goals attempts</li>
<li>All stats available in per game or total format</li>
</ul>
<br/><p><strong>Injuries</strong></p>
<ul>
<li>Injuries can cause a player lose overall points</li>
<li>Career ending injuries</li>
<li>Season injury history and summary</li>
<li>Injury history on player profile</li>
<li>Severity of injuries (minor, moderate, major)</li>
</ul>
<br/><p><strong>Draft lottery</strong></p>
<ul>
<li>Can disable the draft lottery</li>
<li>Can set the number of teams eligible for the draft lottery (from one to all)</li>
<li>Can set the number of pick drawn</li>
<li>Can set a limit on the number of picks a team can jump</li>
<li>Can edit the odds of winning the lottery for each pick</li>
</ul>
<br/><p><strong>Tournaments</strong></p>
<ul>
<li>The world cup has an effect on the nationality of future prospects</li>
<li>Can set the tournament frequency</li>
<li>Can control a world cup team</li>
<li>Can select a world cup team roster</li>
<li>Division changes after each tournament</li>
</ul>
<br/><p><strong>Settings</strong></p>
<ul>
<li>Can customize which stats are displayed</li>
<li>Can hide players overall</li>
</ul>
<br/><p><strong>General</strong></p>
<ul>
<li>Championship notification for each league</li>
<li>All-star game</li>
<li>Older draft history available</li>
<li>Secondary positions</li>
<li>Search bar</li>
<li>Can watch any game from any team with the new boxscore page</li>
<li>New season page showing championship results, stat leaders, expansion teams, folded teams and relocations</li>
<li>New season records (win streak, loss streak, playoffs streak, playoffs drought, cup streak)</li>
<li>Players can retire as scouts</li>
</ul>
<br/><p><strong>Contracts</strong></p>
<ul>
<li>Players now show interest in signing with your team</li>
<li>Players can accept qualifying offers</li>
</ul>
<br/><p><strong>Rosters</strong></p>
<ul>
<li>Can set a player overall, team and contract for any history mode season</li>
<li>Can create retired players</li>
<li>Can create scouts</li>
<li>Can view what is included in a community roster (number of players, teams, etc)</li>
<li>Added team jerseys</li>
<li>Can set player injury</li>
</ul>
            "
            };
            Label lbltitle = new Label
            {
                TextColor = Controller.Theme.TextColor,
                FontSize = 18,
                FontAttributes = FontAttributes.Bold,
                Padding = 8,
                Text = "BBLM22 Feature Reveal"
            };
            svstk.Children.Add(lblinfo);
            // Popup content in order: title, then the scrolling feature list, then the pre-order
            // button added at the end of this method.
            StackLayout headerstk = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
            };
            headerstk.Children.Add(lbltitle);
            headerstk.Children.Add(sv);
            // A single dismissable Alert is created once, and every banner tap pushes that same
            // instance again.
            Alert alert = new Alert(headerstk);
            alert.SetDismissable(true);
            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                PopupNavigation.Instance.PushAsync(alert);
            };
            anoucementStack.GestureRecognizers.Add(tap);
            CustomButton btnPreOrder = new CustomButton
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Controller.Theme.HLMRed,
                TextColor = Color.White,
                Text = $"Pre-Order Now!",
            };
            btnPreOrder.OnClick = () =>
            {
                // The store target is chosen by platform: an App Store path on iOS, and the
                // package id on every other platform.
                if (Device.RuntimePlatform == "iOS")
                {
                    DependencyService.Get<IHLM>().OpenApp("itunes.apple.com/app/id1581301571");
                }
                else
                {
                    DependencyService.Get<IHLM>().OpenApp("com.basketballlegacymanager.a22");
                }
            };
            headerstk.Children.Add(btnPreOrder);
        }
        private async void Constructor()
        {
            // Opening the main menu also clears Controller.UserTeam, so no team stays selected
            // while this page is shown.
            Title = SportLeague.Instance.APP_NAME;
            Controller.UserTeam = null;
            // sv is the page's XAML scroll view, not the local one from SetAnnoucement. Both
            // controller arrays are attached to it.
            sv.BackgroundColor = Color.Black;
            SetHorizontal();
            SetVertical();
            await CheckNewVersion();
        }
        private void SetHorizontalGameController()
        {
            // A new array is created on every call, and GameControllerArray is repointed at it.
            // Any earlier horizontal array is replaced.
            HorizontalGameControllerArray = new GameControllerArray();
            HorizontalGameControllerArray.ScrollView = sv;
            GameControllerArray = HorizontalGameControllerArray;
        }
        private void SetVerticalGameController()
        {
            // Same pattern as the horizontal setter. Calling it after SetHorizontalGameController
            // leaves GameControllerArray on the vertical array.
            VerticalGameControllerArray = new GameControllerArray();
            VerticalGameControllerArray.ScrollView = sv;
            GameControllerArray = VerticalGameControllerArray;
        }
        private void SetHorizontal()
        {
            // The array is created before the tiles are added. The tile helpers used below may
            // register items with it.
            SetHorizontalGameController();
            // Phones get an eight-cell grid with one tile per cell. Other idioms show the tablet
            // grid instead, and only one of the two grids is made visible.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                gridHorizontalTablet.IsVisible = false;
                gridHorizontalPhone.IsVisible = true;
                AddDouble(rowOneOnePhone, SetMenuItem("New Career", "Classic or fantasy!", delegate { Controller.Push(new ModeSelection()); }, ""));
                AddDouble(rowOneTwoPhone, SetMenuItem("Load Career", "Play your latest career", delegate { Controller.Push(new LoadCareer()); }, ""));
                AddDouble(rowOneThreePhone, SetMenuItem("Challenges", "30 teams, 30 challenges", delegate { Controller.Push(new ChallengeMenu()); }, ""));
                AddDouble(rowOneFourPhone, SetMenuItem("Roster", "Create your own basketball universe", delegate { Controller.Push(new RosterMenu(HideRosterBanner)); }, ""));
                // Both Pro branches push the same ProNotification. They differ only in the
                // subtitle and in whether the price string is shown. The popup's callback rebuilds
                // the main menu through SetMainMenu only if Pro is true when the callback runs.
                if (Controller.App.Pro)
                {
                    AddDouble(rowTwoOnePhone, SetMenuItem("Pro", "Thank you!", async () => { await PopupNavigation.Instance.PushAsync(new ProNotification(() => { if (Controller.App.Pro) { Controller.App.SetMainMenu(); } })); }, ""));
                }
                else
                {
                    AddDouble(rowTwoOnePhone, SetMenuItem("Pro", "Unlock more features", async () => { await PopupNavigation.Instance.PushAsync(new ProNotification(() => { if (Controller.App.Pro) { Controller.App.SetMainMenu(); } })); }, Controller.App.PriceString));
                }
                AddDouble(rowTwoTwoPhone, SetMenuItem("Feedback", "Let us know", delegate { Feedback(); }, ""));
                // Settings is pushed with a second argument of true, unlike the other
                // Controller.Push calls on this page.
                AddDouble(rowTwoThreePhone, SetMenuItem("Settings", "General settings", delegate { Controller.Push(new Settings(true), true); }, ""));
                AddDouble(rowTwoFourPhone, SetMenuItem("Social", "Reddit, Instagram, Twitter", delegate { Social(); }, ""));
            }
            else
            {
                gridHorizontalPhone.IsVisible = false;
                gridHorizontalTablet.IsVisible = true;
                // In the tablet grid, rowOneOne and rowThreeOne each receive two tiles through
                // AddSingles, while the remaining cells receive one tile each through AddDouble.
                AddSingles(rowOneOne, SetMenuItem("New Career", "Classic or fantasy!", delegate { Controller.Push(new ModeSelection()); }, ""), SetMenuItem("Load Career", "Play your latest career", delegate { Controller.Push(new LoadCareer()); }, ""));
                AddDouble(rowOneTwo, SetMenuItem("Challenges", "30 teams, 30 challenges", delegate { Controller.Push(new ChallengeMenu()); }, ""));
                AddDouble(rowTwoOne, SetMenuItem("Roster", "Create your own basketball universe", delegate { Controller.Push(new RosterMenu(HideRosterBanner)); }, ""));
                if (Controller.App.Pro)
                {
                    AddDouble(rowTwoTwo, SetMenuItem("Pro", "Thank you!", async () => { await PopupNavigation.Instance.PushAsync(new ProNotification(() =>{if (Controller.App.Pro){Controller.App.SetMainMenu();}})); }, ""));
                }
                else
                {
                    AddDouble(rowTwoTwo, SetMenuItem("Pro", "Unlock more features", async () => { await PopupNavigation.Instance.PushAsync(new ProNotification(() =>{if (Controller.App.Pro){Controller.App.SetMainMenu();}})); }, Controller.App.PriceString));
                }
                AddSingles(rowThreeOne, SetMenuItem("Settings", "General settings", delegate { Controller.Push(new Settings(true), true); }, ""), SetMenuItem("Feedback", "Let us know", delegate { Feedback(); }, ""));
                AddDouble(rowThreeTwo, SetMenuItem("Social", "Reddit, Instagram, Twitter", delegate { Social(); }, ""));
            }
            // Marks the first tile active right after this layout is filled. The constructor later
            // repeats this on the array left in GameControllerArray.
            GameControllerArray.SetActive(0, 0);
        }
    }
}
