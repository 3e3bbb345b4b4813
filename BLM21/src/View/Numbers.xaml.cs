/*
 * Shows one team's captains, jersey numbers and retired numbers on two pages. Page 0 holds the
 * captains and the starter and bench jerseys, and page 1 holds the retired numbers. The
 * constructor fills the team picker in city order and hands off to Constructor, which rebuilds
 * every section for the chosen team and page and then rebuilds the game-controller grid. Tab,
 * shoulder, trigger, picker and edit actions all lead back to Constructor, or to SetRetiredNumbers
 * plus SetGameController, so Team, TeamIndex, Page and the picker selection move together. Edit
 * popups appear only when the player or the displayed team belongs to UserTeam; other taps open a
 * PlayerCard.
 */
using BasketballLegacyManager.Model;
using BLM21.Control;
using BLM21.Renderer;
using BLM21.Visual;
using LegacyCore.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace BLM21.View {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Numbers : HLMPage {
        /// <summary>
        /// Team being displayed; each call to Constructor replaces it, and SetCaptains and
        /// OnAppearing read it.
        /// </summary>
        private LegacyCore.Model.LegacyTeam Team { get; set; }
        /// <summary>
        /// Position of Team inside Teams; the triggers step it with wrap-around, and it is mirrored
        /// into picker.SelectedIndex.
        /// </summary>
        private int TeamIndex { get; set; }
        /// <summary>
        /// Teams sorted by CityName; the picker items come from this list in the same order, so a
        /// picker index is also an index into Teams.
        /// </summary>
        private List<LegacyCore.Model.LegacyTeam> Teams { get; set; }
        /// <summary>
        /// 0 shows the jersey page and 1 shows the retired page; SetGameController reads it to
        /// decide which rows to register.
        /// </summary>
        private int Page { get; set; }
        /// <summary>
        /// One image per captain slot, in the order GetCaptains returns them; OnAppearing pairs
        /// these images with captains by position.
        /// </summary>
        private List<RoundImage> CaptainsImages { get; set; }
        /// <summary>
        /// A teamId of -1 selects the user's team; page picks the starting tab.
        /// </summary>
        public Numbers ( int page = 0, int teamId = -1 ) : 
            base(true){
            InitializeComponent();
            bottomNav.AddPages("Numbers", "Retired");
            Render();
            List<string> teams = new List<string>();
            Teams = SportLeague.Instance.TeamList.OrderBy(x => x.CityName).ToList();
            foreach (LegacyCore.Model.LegacyTeam i in Teams){
                teams.Add(i.CityName);
            }
            picker.ItemsSource = teams;
            Team = teamId == -1 ? UserTeam : SportLeague.Instance.GetTeam(teamId);
            // The team is located by reference in the sorted list so the picker and trigger
            // cycling start from the same position.
            TeamIndex = Teams.IndexOf(Team);
            picker.SelectedIndex = TeamIndex;
            Constructor(Team, page);
        }
        /// <summary>
        /// Rebuilds controller input: the shoulder buttons, X, the triggers and the left stick are
        /// rebound, and the grid rows are rebuilt from whatever Constructor just placed in the
        /// layouts.
        /// </summary>
        private void SetGameController() {
            GameControllerArray.ClearRows();
            // The side argument is ignored, so either shoulder flips between the two pages.
            Shoulder = ( left ) => { 
                if(Page == 0){ 
                    Constructor(Team, 1);
                }
                else{ 
                    Constructor(Team, 0);
                }
            };
            // Forwards X to the focused item's long-press, matching only the exact runtime types
            // JerseyItem and GenericGameController.
            ButtonX = ( ) => { 
                IGameController current = GameControllerArray.Get();
                if (current != null && current.GetType() == typeof(JerseyItem)){ 
                    ((JerseyItem)current).OnLongPress();
                }
                else if (current != null && current.GetType() == typeof(GenericGameController)){ 
                    ((GenericGameController)current).OnLongPress();
                }
            };
            // Cycles teams with wrap-around; with 30 teams, left at index 0 goes to 29, and right
            // at 29 goes to 0.
            Trigger = ( left ) => {
                if (left) {
                    TeamIndex--;
                    if (TeamIndex < 0) {
                        TeamIndex = Teams.Count - 1;
                    }
                } else {
                    TeamIndex++;
                    if (TeamIndex >= Teams.Count) {
                        TeamIndex = 0;
                    }
                }
                // The picker is updated before rebuilding so its label shows the new team.
                picker.SelectedIndex = TeamIndex;
                Constructor(Teams[TeamIndex], Page);
            };
            LeftThumbStick = ( x, y ) => {
                LayoutFactory.ScrollViewScroll(sv, svstk, y);
            };
            // The scroll view is reset to the top, and team selection becomes the first, active
            // row.
            GameControllerArray.ScrollView = sv;
            sv.ScrollToAsync(0, 0, false);
            GameControllerArray.AddRow(new List<IGameController>() { teamSelection });
            GameControllerArray.SetActive(teamSelection);
            // Page 0 rows: one row holds every captain frame side by side, then each starter
            // jersey and each bench jersey gets its own row, in display order.
            if (Page == 0){ 
                List<IGameController> row = new List<IGameController>();
                foreach (var i in stkCaptains.Children){ 
                    // SetCaptains adds only GenericGameController wrappers to stkCaptains, so this
                    // filter picks up every captain frame.
                    if (i.GetType() == typeof(GenericGameController)){ 
                        row.Add((GenericGameController)i);
                    }
                }
                GameControllerArray.AddRow(row);
                foreach (var i in numberStarter.Children){ 
                    if (i.GetType() == typeof(JerseyItem)){ 
                        GameControllerArray.AddRow(new List<IGameController>() { (JerseyItem)i });
                    }
                }
                foreach (var i in numberBench.Children){ 
                    if (i.GetType() == typeof(JerseyItem)){ 
                        GameControllerArray.AddRow(new List<IGameController>() { (JerseyItem)i });
                    }
                }
            }
            else{ 
                // Page 1 registers one row per retired jersey, in the number order
                // SetRetiredNumbers used.
                foreach (var i in retiredNumbers.Children){ 
                    if (i.GetType() == typeof(JerseyItem)){ 
                        GameControllerArray.AddRow(new List<IGameController>() { (JerseyItem)i });
                    }
                }
            }
        }
        /// <summary>
        /// Builds one frame per captain slot. Slot 0 is labelled Captain and later slots Alternate;
        /// an empty (null) slot shows the team image and the text "Empty".
        /// </summary>
        private void SetCaptains ( ) { 
            stkCaptains.Children.Clear();
            Athlete[ ] captains = Team.GetCaptains();
            CaptainsImages = new List<RoundImage>();
            for (int i = 0; i < captains.Length; i++){ 
                Frame frame = new Frame{ 
                    HasShadow = false,
                    CornerRadius = 10,
                    Padding = 7,
                    Margin = 0,
                    BackgroundColor = Theme.ItemColor
                };
                StackLayout stk = new StackLayout{ 
                    Orientation = StackOrientation.Horizontal
                };
                RoundImage image = new RoundImage();
                image.SetSmall();
                if (captains[i] != null){ 
                    image.SetPlayer(captains[i]);
                }
                else{ 
                    image.SetTeam(Team);
                }
                CaptainsImages.Add(image);
                StackLayout stkLabels = new StackLayout{ 
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 1,
                    Padding = new Thickness(5, 0, 15, 0)
                };
                Label playerLabel = new Label{ 
                    Text = i == 0 ? "Captain" : "Alternate",
                    TextColor = Theme.LightTextColor,
                    FontSize = 15
                };
                Label characterLabel = new Label{ 
                    Text = captains[i] == null ? "Empty" : captains[i].ShortName,
                    TextColor = Theme.MainTextColor,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 17
                };
                frame.Content = stk;
                stk.Children.Add(image);
                stk.Children.Add(stkLabels);
                stkLabels.Children.Add(playerLabel);
                stkLabels.Children.Add(characterLabel);
                // The loop variable is shared across iterations, so each closure needs its own
                // copy; without it, every press would read captains[captains.Length].
                int temp = i;
                LayoutFactory.SetPress(frame, () => {
                    SetCaptainClick(captains[temp], temp);
                });
                LayoutFactory.SetLongPress(frame, () => {
                    SetCaptainLongClick(captains[temp]);
                });
                // Wraps the frame for controller use: focus draws a border and scrolls capSV to
                // the frame, unfocus clears the border, and press and long-press reuse the touch
                // handlers.
                GenericGameController lastView = new GenericGameController(frame, () => {
                    frame.BorderColor = Controller.Theme.MainTextColor;
                    capSV.ScrollToAsync(frame, ScrollToPosition.Start, true);
                }, () => {
                    frame.BorderColor = Color.Transparent;
                }, () => {
                    SetCaptainClick(captains[temp], temp);
                }, () => {
                    SetCaptainLongClick(captains[temp]);
                });
                stkCaptains.Children.Add(lastView);
            }
        }
        /// <summary>
        /// Long-press on an empty slot does nothing; a filled slot opens the player's card.
        /// </summary>
        private void SetCaptainLongClick ( Athlete player ) { 
            if (player != null){ 
                Controller.Push(new PlayerCard(player, true));
            }
        }
        /// <summary>
        /// A filled slot whose player is on UserTeam offers REMOVE, PROFILE and CANCEL, and other
        /// players open their card directly. An empty slot opens the selection list only when the
        /// displayed team is the user's, passing the slot index through.
        /// </summary>
        private void SetCaptainClick ( Athlete player, int captainId ) { 
            if (player != null){ 
                if (player.TeamId == UserTeam.Id){ 
                    var buttons = LayoutFactory.GetButtons(new List<string>() { "REMOVE", "PROFILE", "CANCEL" },
                        new List<bool>() { false, false, true });
                    buttons[0].OnClick = () => {
                        // After the captaincy is cleared, the user's team is rebuilt on page 0 so
                        // the slot shows as Empty.
                        player.ClearCaptain(UserTeam);
                        Constructor(UserTeam, 0);
                        Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                    };
                    buttons[1].OnClick = () => {
                        Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                        Controller.Push(new PlayerCard(player, true));
                    };
                    buttons[2].OnClick = () => {
                        Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                    };
                    Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new BLM21.Notifications.Alert(UserTeam, player.ShortName, "What would you like to do", buttons));
                }
                else{ 
                    Controller.Push(new PlayerCard(player, true));
                }
            }
            else{ 
                if (Team.Id == UserTeam.Id){ 
                    BuildQuickList(captainId);
                }
            }
        }
        /// <summary>
        /// Fills the starter and bench jersey stacks. numbers holds every value from
        /// MIN_JERSEY_NUMBER to 99 that the team has not retired; each player's number picker
        /// offers that list.
        /// </summary>
        private void SetJerseyNumbers ( LegacyCore.Model.LegacyTeam team ) { 
            numberStarter.Children.Clear();
            numberBench.Children.Clear();
            List<int> numbers = new List<int>();
            for (int i = SportLeague.Instance.MIN_JERSEY_NUMBER; i < 100; i++){ 
                if (team.RetiredNumbers.Count(x => x.Number == i) == 0){ 
                    numbers.Add(i);
                }
            }
            // Null lineup slots are dropped so the Id comparison below never touches a null
            // starter.
            List<Athlete> starters = ( (BasketballLegacyManager.Model.Lineup)team.LineUp ).GetStartingFive().Where(x => x != null).ToList();
            ( (BasketballLegacyManager.Model.Lineup)team.LineUp ).GetBench();
            // Players on the roster or with any injury-reserve value above 0 are listed, highest
            // Overall first.
            foreach (Athlete i in team.Players.Where(x => x.OnRoster || x.OnInjuryReserve > 0).OrderByDescending(x => x.Overall)){
                // In the off-season, players whose number is 0 are left out; during the season
                // everyone qualifies.
                if (!SportLeague.Instance.Today.OffSeason || i.Number != 0){
                    JerseyItem jersey = new JerseyItem(team.Jersey, i);
                    // Starters are matched by Id rather than by reference.
                    if (starters.Count(x => x.Id == i.Id) > 0){
                        numberStarter.Children.Add(jersey);
                    }
                    else{
                        numberBench.Children.Add(jersey);
                    }
                    jersey.OnLongPress = () => {
                        Controller.Push(new PlayerCard(i, true));
                    };
                    // For another team a tap only opens the card. For the user's team it opens a
                    // number selector seeded with the player's current number and
                    // UserTeam.Numbers.
                    jersey.OnPress = () => {
                        if (team.Id != UserTeam.Id){
                            Controller.Push(new PlayerCard(i, true));
                        }
                        else{
                            // Saving updates the athlete and redraws this one jersey in place,
                            // with no full rebuild.
                            var saveNumber = new Action<int>(( number ) => {
                                i.SetNumber(number);
                                jersey.Update(number);
                            });
                            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new BLM21.Notifications.NumberSelector(i.FirstName + " " + i.LastName,
                                Controller.GetPrimaryColor(UserTeam), numbers, i.Number, UserTeam.Numbers, saveNumber));
                        }
                    };
                }
            }
        }
        /// <summary>
        /// Lists retired numbers in ascending order under a count header such as "Retired Numbers
        /// 3/10" when MAX_RETIRED_NUMBERS is 10.
        /// </summary>
        private void SetRetiredNumbers ( LegacyCore.Model.LegacyTeam team ) { 
            blockRetired.Text = "Retired Numbers " + team.RetiredNumbers.Count().ToString() + "/" + SportLeague.Instance.MAX_RETIRED_NUMBERS.ToString();
            retiredNumbers.Children.Clear();
            foreach (LegacyRetiredNumber i in team.RetiredNumbers.OrderBy(x => x.Number)){
                // A retired number's player is first looked up among league players. If that
                // fails, the handlers search RetiredList and load the player from the save file by
                // retirement year; a miss at either step shows "Player unavailable".
                Athlete player = SportLeague.Instance.GetPlayer(i.PlayerId);
                JerseyItem jersey = new JerseyItem(team.Jersey, i.Name, i.Number);
                retiredNumbers.Children.Add(jersey);
                // Long-press opens the card for any team; a player loaded from the save file is
                // stored in the captured variable, so later taps reuse it.
                jersey.OnLongPress = () => {
                    if (player != null){
                        Controller.Push(new PlayerCard(player, true));
                    }
                    else{
                        LegacyRetired retired = SportLeague.Instance.RetiredList.FirstOrDefault(x => x.Id == i.PlayerId);
                        if (retired != null){
                            player = SportLeague.Instance.SaveFile.GetRetired(retired.Year, i.PlayerId);
                            if (player != null){
                                Controller.Push(new PlayerCard(player, true));
                            }
                            else{
                                Controller.Notification("Player unavailable", Enumerable.NotificationType.Error);
                            }
                        }
                        else{
                            Controller.Notification("Player unavailable", Enumerable.NotificationType.Error);
                        }
                    }
                };
                // For another team a tap only opens the card; for the user's team it opens
                // UNRETIRE, PROFILE and CANCEL.
                jersey.OnPress = () => {
                    if (team.Id != UserTeam.Id){
                        if (player != null){
                            Controller.Push(new PlayerCard(player, true));
                        }
                        else{
                            LegacyRetired retired = SportLeague.Instance.RetiredList.FirstOrDefault(x => x.Id == i.PlayerId);
                            if (retired != null){
                                player = SportLeague.Instance.SaveFile.GetRetired(retired.Year, i.PlayerId);
                                if (player != null){
                                    Controller.Push(new PlayerCard(player, true));
                                }
                                else{
                                    Controller.Notification("Player unavailable", Enumerable.NotificationType.Error);
                                }
                            }
                            else{
                                Controller.Notification("Player unavailable", Enumerable.NotificationType.Error);
                            }
                        }
                    }
                    else{
                        var buttons = LayoutFactory.GetButtons(new List<string>() { "UNRETIRE", "PROFILE", "CANCEL" },
                            new List<bool>() { false, false, true });
                        buttons[0].OnClick += () => {
                            // Unretiring goes through the Team field, which Constructor sets to
                            // this same team. Only the retired list and controller rows are
                            // rebuilt, not the jersey page.
                            Team.UnRetireNumber(i.Number);
                            SetRetiredNumbers(team);
                            SetGameController();
                            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                        };
                        buttons[1].OnClick += () => {
                            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                            if (player != null){
                                Controller.Push(new PlayerCard(player, true));
                            }
                            else{
                                LegacyRetired retired = SportLeague.Instance.RetiredList.FirstOrDefault(x => x.Id == i.PlayerId);
                                if (retired != null){
                                    player = SportLeague.Instance.SaveFile.GetRetired(retired.Year, i.PlayerId);
                                    if (player != null){
                                        Controller.Push(new PlayerCard(player, true));
                                    }
                                    else{
                                        Controller.Notification("Player unavailable", Enumerable.NotificationType.Error);
                                    }
                                }
                                else{
                                    Controller.Notification("Player unavailable", Enumerable.NotificationType.Error);
                                }
                            }
                        };
                        buttons[2].OnClick = () => {
                            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                        };
                        Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new BLM21.Notifications.Alert(UserTeam, i.Name + " #" + i.Number.ToString(),
                            "What would you like to do?", buttons, preventDefault: true));
                    }
                };
            }
        }
        /// <summary>
        /// Central refresh. Team and Page are assigned first because SetCaptains and
        /// SetGameController read those fields, not the parameters. Both pages are rebuilt every
        /// time and only their visibility is switched, and the controller grid is rebuilt last,
        /// once the layouts hold their new children.
        /// </summary>
        private void Constructor (LegacyCore.Model.LegacyTeam team, int page) { 
            Team = team;
            teamSelection.Text = team.CityName;
            Page = page;
            SetCaptains();
            SetJerseyNumbers(team);
            SetRetiredNumbers(team);
            if (page == 0){ 
                stkJerseyNumber.IsVisible = true;
                stkRetiredNumbers.IsVisible = false;
            }
            else{ 
                stkJerseyNumber.IsVisible = false;
                stkRetiredNumbers.IsVisible = true;
            }
            SetGameController();
        }
        public override void SetColors ( ) { 
            stk.BackgroundColor = Theme.ContentColor;
        }
        public override void SetText ( ) { 
            // The title is pushed to the Controller as well as set on the page.
            Title = "Numbers";
            Control.Controller.SetTitle(Title);
        }
        public override void SetImages ( ) { }
        public override void SetGestures ( ) { }
        public override void SetToolbar ( ) { }
        /// <summary>
        /// Tapping the team label enables and focuses the picker on the main thread; the choice is
        /// applied when the picker loses focus. Bottom tabs 0 and 1 rebuild the current team on the
        /// matching page.
        /// </summary>
        public override void SetUniqueGestures ( ) { 
            base.SetUniqueGestures();
            teamSelection.Tapped = () => {
                Device.BeginInvokeOnMainThread(() => {
                    picker.IsEnabled = true;
                    picker.Focus();
                });
            };
            bottomNav.SetOnClick(0, ( ) => { 
                Constructor(Team, 0);
            }, true);
            bottomNav.SetOnClick(1, ( ) => { 
                Constructor(Team, 1);
            }, true);
            picker.Unfocused += Picker_Unfocused;
        }
        /// <summary>
        /// An index of -1 means nothing is selected and is ignored; otherwise the list moves to the
        /// chosen team and keeps the current page.
        /// </summary>
        private void Picker_Unfocused(object sender, FocusEventArgs e) {
            int index = picker.SelectedIndex;
            if(index >= 0) {
                TeamIndex = index;
                Constructor(Teams[index], Page);
            }
        }
        /// <summary>
        /// Shows a popup list for filling an empty captain slot. It lists UserTeam players on the
        /// roster or with injury reserve exactly 1, excluding current captains, ordered by Overall.
        /// Each row's first column is its position in the list, and ids holds the matching player
        /// Id at that same position.
        /// </summary>
        private void BuildQuickList ( int captainId ) { 
            List<string[ ]> data = new List<string[ ]>();
            List<int> ids = new List<int>();
            int index = 0;
            var roster = UserTeam.Players.Where(x => x.OnRoster || x.OnInjuryReserve == 1).OrderByDescending(x => x.Overall).ToList();
            Athlete[ ] captains = UserTeam.GetCaptains();
            for (int i = 0; i < captains.Length; i++){ 
                // Removing a null slot removes nothing from the roster list.
                roster.Remove(captains[i]);
            }
            foreach (Athlete i in roster){
                data.Add(new string[ ] { index.ToString(), " " + i.ShortName, i.GetShortPositionString(), i.Overall.ToString(), i.Age.ToString() });
                ids.Add(i.Id);
                index++;
            }
            string[ ] headers = new string[ ] { "", "NAME", "POS", "OVR", "AGE" };
            DataListView lv = new DataListView(data, headers, Controller.Theme.RowColor, Controller.Theme.AlternateRowColor, ListViewCachingStrategy.RecycleElement);
            // A width of 0 hides the index column, which exists only so a press can be mapped back
            // to an id.
            lv.Width = new int[ ] { 0, Controller.GetListWidth(ListWidth.Name), Controller.GetListWidth(ListWidth.Position), 
            Controller.GetListWidth(ListWidth.TripleStat), Controller.GetListWidth(ListWidth.DoubleStat) };
            lv.HeaderBackgroundColor = Controller.GetSecondaryColor(Team);
            lv.HeaderTextColor = Color.White;
            lv.SetId(ids);
            lv.SetIsBounceEnabled(false);
            lv.TextAlignment = new TextAlignment[ ] { TextAlignment.Center, TextAlignment.Start, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center };
            lv.Press = ( o ) => {
                // The pressed row's hidden index text, e.g. "2", becomes 2, and GetId(2) returns
                // ids[2], the player on that row.
                int num = Convert.ToInt32(((IOnClick)o).Text);
                int id = lv.GetId(num);
                Athlete player = SportLeague.Instance.GetPlayer(id);
                // Slot 0 sets the Captain, slot 1 AlternateOne, and any other slot AlternateTwo;
                // the user's team is then rebuilt on page 0 and the popup closed.
                if (captainId == 0){
                    UserTeam.Captain = player.Id;
                }
                else if (captainId == 1){
                    UserTeam.AlternateOne = player.Id;
                }
                else{
                    UserTeam.AlternateTwo = player.Id;
                }
                Constructor(UserTeam, 0);
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
            };
            lv.Build();
            BLM21.Notifications.QuickList list = new BLM21.Notifications.QuickList();
            list.SetHeader(Controller.GetPrimaryColor(Team), "Select a player");
            list.SetDataListView(lv);
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(list);
        }
        /// <summary>
        /// Refreshes captain photos when the page comes back into view, such as after a PlayerCard
        /// closes. Images and captains are paired by position, and empty slots keep the team image.
        /// </summary>
        protected override void OnAppearing() {
            base.OnAppearing();
            int i = 0;
            Athlete[] captains = Team.GetCaptains();
            foreach (RoundImage image in CaptainsImages) {
                if (captains[i] != null){
                    image?.SetPlayer(captains[i]);
                }
                i++;
            }
        }
    }
}
