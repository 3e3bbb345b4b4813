/*
 * Lists the user team's players whose contract is missing, expired or under evaluation, sorted by
 * overall rating, as templated rows showing asking salary, status badge and whether the team can
 * afford the deal. Rows are rebuilt from the league singleton by GetList whenever the page
 * refreshes (SetList, UpdateList, OnOfferSent), and each rebuild registers the rows and the two
 * bottom buttons again in the game-controller grid. Tapping a row runs Press, which checks the
 * offer and then opens a qualify/dismiss popup, an error notification or the contract card; a long
 * press opens the player card. LastTouchedIndex carries the acted-on row across rebuilds so the
 * list can scroll back to it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BasketballLegacyManager.Model;
using BLM21.Enumerable;
using BLM21.Notifications;
using BLM21.Renderer;
using BLM21.Visual;
using LegacyCore.Model;
using LegacyCore.Utils;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using Xamarin.Forms.Xaml;
using BLM21.Control;

namespace BLM21.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Contract : HLMPage
    {
        /// <summary>
        /// Row template built once in the constructor and reused by every list view that SetList or
        /// UpdateList creates.
        /// </summary>
        DataTemplate Template { get; set; }

        /// <summary>
        /// Current row models. Each rebuild replaces the whole collection, so an index into it
        /// stays valid only until the next rebuild.
        /// </summary>
        ObservableCollection<ContractRowItem> Items { get; set; }

        /// <summary>
        /// A new list view is created on every rebuild, and rows made by GetList keep a reference
        /// to the view that is current when they are built.
        /// </summary>
        CustomListView Listview { get; set; }

        /// <summary>
        /// Set before opening the full contract list so that OnAppearing refreshes the labels and
        /// rows when the user comes back, then cleared.
        /// </summary>
        bool RefreshState { get; set; }
        /// <summary>
        /// Position in Items of the last row the user acted on; -1 means none, and SetList then
        /// skips scrolling.
        /// </summary>
        int LastTouchedIndex { get; set; }

        public Contract() : base(true)
        {
            InitializeComponent();
            Render();
            // Template must exist before Constructor runs, because SetList inside it assigns
            // Template to the list view it creates.
            Template = GetTemplate();
            Constructor();
            // The salary line is shown only when the league configuration uses a salary cap.
            stkSalary.IsVisible = SportLeague.Instance.GameConfig.SalaryCap;
            // SetList has already registered the grid once; this second call registers it again
            // and resets the focus to the first cell.
            SetGameController();
        }

        /// <summary>
        /// Adds one controller row per item, in list order, then a final row holding the two
        /// buttons. Grid row i therefore matches Items[i], and the buttons sit at row Items.Count.
        /// The focus starts at (0,0), which is the first player, or the buttons when the list is
        /// empty.
        /// </summary>
        void SetGameController()
        {
            GameControllerArray.ClearRows();
            foreach (var row in Items)
            {
                GameControllerArray.AddRow(new List<IGameController>() { row }); 
            }
            GameControllerArray.AddRow(new List<IGameController>() { btnAdvanceDay, btnViewAll });
            GameControllerArray.SetActive(0, 0);
            ButtonX = (() =>
            {
                var selected = GameControllerArray.Get();
                // Exact type check, so the X button acts only on player rows and does nothing
                // while a bottom button has focus.
                if (selected != null && selected.GetType() == typeof(ContractRowItem))
                {
                    ((ContractRowItem)selected).OnLongClick();
                }
            });
        }

        void Constructor()
        {
            LastTouchedIndex = -1;
            // Shows cap spend over the league's soft cap, both formatted by Conv.ToString.
            lblSalary.Text = Conv.ToString(UserTeam.CapSpend) + "/" + Conv.ToString(SportLeague.Instance.SoftSalaryCap);
            // Shows the team overview plus its contract count against the league's maximum number
            // of contracts.
            lblRoster.Text = UserTeam.GetOverview() + " (" + UserTeam.NumberContract(false).ToString() + "/" + (SportLeague.Instance.MaxContract).ToString() + ")";
            SetList();
        }

        void SetList()
        {
            // Removes the old list view before the new one is added, so only one list is ever
            // shown.
            listContainer.Children.Clear();
            Listview = new CustomListView(ListViewCachingStrategy.RecycleElement) { SeparatorVisibility = SeparatorVisibility.None, VerticalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Transparent };
            Listview.Footer = "";
            Listview.HasUnevenRows = true;
            Items = GetList();
            Listview.ItemTemplate = Template;
            Listview.ItemsSource = Items;
            listContainer.Children.Add(Listview);
            // SetGameController resets the focus to (0,0), so the current cell is saved first and
            // restored afterwards. This keeps the controller focus in place after a rebuild.
            var pos = new[] { GameControllerArray.X, GameControllerArray.Y };
            SetGameController();
            GameControllerArray.SetActive(pos[0], pos[1]);
            // The bounds check is needed because a rebuild can shrink the list, for example after
            // Qualify. On Android the row four above the target is placed at the top: index 10
            // scrolls item 6 to the start, and index 2 clamps to item 0. Other platforms center
            // the target row itself.
            if (LastTouchedIndex >= 0 && LastTouchedIndex < Items.Count())
            {
                if (Device.RuntimePlatform == Device.Android)
                    Listview.ScrollTo(Items[Math.Max(0, LastTouchedIndex - 4)], ScrollToPosition.Start, false);
                else
                    Listview.ScrollTo(Items[LastTouchedIndex], ScrollToPosition.Center, false);
            }
        }

        ObservableCollection<ContractRowItem> GetList()
        {
            var list = new ObservableCollection<ContractRowItem>();
            // Keeps players with no contract, an expired one or evaluation status, sorted by
            // Overall from highest to lowest. OrderByDescending is stable, so equal ratings keep
            // the order returned by GetPlayerList.
            foreach (Player p in SportLeague.Instance.GetPlayerList(UserTeam.Id).Where(x => x.Contract == null || x.Contract.IsExpired() || x.ContractStatus == ContractStatus.Evaluation).OrderByDescending(x => x.Overall))
            {
                // The default is Concerned. A pending offer outranks every status, so a free agent
                // with an offer gets VeryConcerned, not Angry.
                var motivationColor = Controller.GetColor(Motivation.Concerned);
                if (p.HasOffer())
                    motivationColor = Controller.GetColor(Motivation.VeryConcerned);
                else if (p.ContractStatus == ContractStatus.FreeAgent)
                    motivationColor = Controller.GetColor(Motivation.Angry);
                else if (p.ContractStatus == ContractStatus.Evaluation)
                    motivationColor = Controller.GetColor(Motivation.VeryConcerned);
                else if (p.ContractStatus == ContractStatus.Extension)
                    motivationColor = Controller.GetColor(Motivation.MediumConcered);
                // Called before AskingContract is read, both for the affordability check and for
                // the salary text below.
                p.GetAskContract();
                var operand = p.GetShortPositionString() + " | Age: " + p.Age.ToString() + " | " + p.Overall.ToString() + " | " + p.PlayerType.ToString();
                // Checks the asking contract against the team's current contract count and cap
                // space. The result sets the salary text color and the "Enough space"/"Not enough
                // space" label.
                bool offerAllowed = SportLeague.Instance.Verification.CheckContractOfferIsTeamValid(p, UserTeam, p.AskingContract, UserTeam.NumberContract(false), UserTeam.CapSpace) == Response.OK;
                var signableColor = offerAllowed ? Controller.GetColor(Motivation.MediumConcered) : Controller.GetColor(Motivation.Concerned);
                // The salary text is the contract length, an "x", then the money for that many
                // years. For example, a length of 3 gives "3x" followed by GetMoneyFromYear(3)
                // formatted by Conv.ToString.
                var item = new ContractRowItem(p.ShortName, p.ContractStatus.GetString(),
                    Controller.GetHexString(motivationColor), operand,
                    p.Potential, p.Motivation, p.AskingContract.Length.ToString() + "x" + Conv.ToString(p.GetMoneyFromYear(p.AskingContract.Length)), p.Id.ToString(), offerAllowed ? "Enough space" : "Not enough space", signableColor);
                // The id travels as text in RowItemClick and is parsed back to an int in Press and
                // LongPress.
                item.OnClick = () => Press(new RowItemClick(p.Id.ToString()));
                item.OnLongClick = () => LongPress(new RowItemClick(p.Id.ToString()));
                item.ListView = Listview;
                list.Add(item);
            }
            return list;
        }
        /// <summary>
        /// The player id comes from the Text of the clicked object. A failed check leads to a
        /// qualify popup for free agents with NotEnoughSpace and an error notification otherwise. A
        /// passed check gives free agents a three-button popup; any other player goes straight to
        /// the contract card.
        /// </summary>
        private async void Press(object o)
        {
            var s = ((IOnClick)o).Text;
            var id = Convert.ToInt32(s);
            var p = SportLeague.Instance.GetPlayer(id);
            var response = SportLeague.Instance.Verification.CheckContractOffer(p, UserTeam);
            if (response != Response.OK)
            {
                // Only a lack of space for a free agent is recoverable here, by qualifying; every
                // other failure just shows the message.
                if (response == Response.NotEnoughSpace && p.ContractStatus == ContractStatus.FreeAgent)
                {
                    var buttons = LayoutFactory.GetButtons(new List<string> { "QUALIFY", "DISMISS" },
                        new List<bool> { false, true });
                    buttons[0].OnClick = async () =>
                    {
                        p.Qualify();
                        // The index is looked up in the old Items before SetList replaces it, so
                        // it is the tapped row's position, used for scrolling after the rebuild.
                        LastTouchedIndex = Items.IndexOf(Items.First(x => x.Id == id.ToString()));
                        SetList();
                        // The popup closes only after the list has been rebuilt.
                        await PopupNavigation.Instance.PopAsync();
                    };
                    buttons[1].OnClick = async () =>
                    {
                        await PopupNavigation.Instance.PopAsync();
                    };
                    await PopupNavigation.Instance.PushAsync(new Alert(UserTeam, p.FirstName + " " + p.LastName, "", buttons, true, true));
                }
                else
                {
                    await PopupNavigation.Instance.PushAsync(
                    new Notification(Controller.GetMessage(response, p.ShortName), NotificationType.Error), true);
                }
            }
            else if (p.ContractStatus == ContractStatus.FreeAgent)
            {
                var buttons = LayoutFactory.GetButtons(new List<string> { "OFFER CONTRACT", "QUALIFY", "DISMISS" },
                    new List<bool> { false, false, true });
                buttons[0].OnClick = async () =>
                {
                    await PopupNavigation.Instance.PopAsync();
                    // Recorded before the card opens, so that OnOfferSent can rebuild through
                    // SetList and scroll back to this row when the offer is sent.
                    LastTouchedIndex = Items.IndexOf(Items.First(x => x.Id == id.ToString()));
                    Controller.Push(new ContractCard(p, OnOfferSent, false), true);
                };
                buttons[1].OnClick = async () =>
                {
                    p.Qualify();
                    LastTouchedIndex = Items.IndexOf(Items.First(x => x.Id == id.ToString()));
                    SetList();
                    await PopupNavigation.Instance.PopAsync();
                };
                buttons[2].OnClick = async () =>
                {
                    await PopupNavigation.Instance.PopAsync();
                };
                if (response != Response.OK)
                    buttons.RemoveAt(0);
                await PopupNavigation.Instance.PushAsync(new Alert(UserTeam, p.FullName, "", buttons, true, true));
            }
            else
            {
                // Players other than free agents that pass the check skip the popup and go
                // straight to the contract card.
                LastTouchedIndex = Items.IndexOf(Items.First(x => x.Id == id.ToString()));
                Controller.Push(new ContractCard(p, OnOfferSent, false), true);
            }
        }

        /// <summary>
        /// Callback handed to ContractCard and also used by OnAppearing. It refreshes both header
        /// labels and rebuilds through SetList, which keeps the focus and the scroll position.
        /// </summary>
        void OnOfferSent ()
        {
            lblSalary.Text = Conv.ToString(UserTeam.CapSpend) + "/" + Conv.ToString(SportLeague.Instance.SoftSalaryCap);
            lblRoster.Text = UserTeam.GetOverview() + " (" + UserTeam.NumberContract(false).ToString() + "/" + (SportLeague.Instance.MaxContract).ToString() + ")";
            SetList();
        }

        /// <summary>
        /// The same rebuild as SetList, but run on the main thread because it is handed to the
        /// simulation sheet as a callback. Unlike SetList, it does not restore the focus cell or
        /// scroll, so the focus returns to the first row.
        /// </summary>
        private async void UpdateList()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                lblSalary.Text = Conv.ToString(UserTeam.CapSpend) + "/" + Conv.ToString(SportLeague.Instance.SoftSalaryCap);
                lblRoster.Text = UserTeam.GetOverview() + " (" + UserTeam.NumberContract(false).ToString() + "/" + (SportLeague.Instance.MaxContract).ToString() + ")";
                listContainer.Children.Clear();
                Listview = new CustomListView(ListViewCachingStrategy.RecycleElement) { SeparatorVisibility = SeparatorVisibility.None, VerticalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Transparent };
                Listview.Footer = "";
                Listview.HasUnevenRows = true;
                Items = GetList();
                Listview.ItemTemplate = Template;
                Listview.ItemsSource = Items;
                listContainer.Children.Add(Listview);
                SetGameController();
                listContainer.IsVisible = true;
            });
        }

        /// <summary>
        /// Opens the player card for the row's player. The id is parsed the same way as in Press.
        /// </summary>
        private void LongPress(object o)
        {
            var s = ((IOnClick)o).Text;
            var id = Convert.ToInt32(s);
            var p = SportLeague.Instance.GetPlayer(id);
            Controller.Push(new PlayerCard(p, true), true);
        }

        public DataTemplate GetTemplate()
        {
            // In each cell, a hidden DataLabel bound to Id is the object passed to Press and
            // LongPress. They cast it to IOnClick and read its Text, so touch and controller input
            // both pass through the same handlers.
            var template = new DataTemplate(() =>
            {
                var id = new DataLabel { IsVisible = false };
                id.SetBinding(Label.TextProperty, new Binding("Id"));
                var cell = new Frame {HasShadow = false, CornerRadius = 10f, Margin = new Thickness(5, 5), Padding = new Thickness(10), BackgroundColor = Controller.Theme.ItemColor};
                // The border is bound to the row's BorderColor, but the controller's focus
                // callbacks below set cell.BorderColor directly.
                cell.SetBinding(Frame.BorderColorProperty, new Binding("BorderColor"));
                LayoutFactory.SetLongPress(cell, LongPress, id);
                LayoutFactory.SetPress(cell, Press, id);
                var stack = new StackLayout() { VerticalOptions = LayoutOptions.FillAndExpand, Spacing = 0 };
                var firstline = new StackLayout() { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand };
                firstline.Children.Add(id);
                var secondline = new StackLayout() { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 5 };
                var nameLbl = new Label
                {
                    FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Start,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    TextColor = Controller.Theme.MainTextColor, FontSize = Controller.Theme.VeryBigTextSize
                };
                nameLbl.SetBinding(Label.TextProperty, new Binding("Name"));
                firstline.Children.Add(nameLbl);
                var detail = new Badge { TextColor = Color.White, HorizontalOptions = LayoutOptions.EndAndExpand };
                detail.SetBinding(Badge.TextProperty, new Binding("Contract"));
                detail.SetBinding(Badge.BackgroundColorProperty, new Binding("Color"));

                var middledetail = new Label
                {
                    FontSize = Controller.Theme.TextSize, HorizontalTextAlignment = TextAlignment.Start,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = Controller.Theme.LightTextColor
                };

                middledetail.SetBinding(Label.TextProperty, new Binding("Description"));
                var motview = new PotentialView();
                // Ten indexed bindings, one per segment of the view, so MotivationColor needs at
                // least ten entries for every segment to get a color.
                motview.SetBinding(PotentialView.ColorOneProperty, new Binding("MotivationColor[0]"));
                motview.SetBinding(PotentialView.ColorTwoProperty, new Binding("MotivationColor[1]"));
                motview.SetBinding(PotentialView.ColorThreeProperty, new Binding("MotivationColor[2]"));
                motview.SetBinding(PotentialView.ColorFourProperty, new Binding("MotivationColor[3]"));
                motview.SetBinding(PotentialView.ColorFiveProperty, new Binding("MotivationColor[4]"));
                motview.SetBinding(PotentialView.ColorSixProperty, new Binding("MotivationColor[5]"));
                motview.SetBinding(PotentialView.ColorSevenProperty, new Binding("MotivationColor[6]"));
                motview.SetBinding(PotentialView.ColorEightProperty, new Binding("MotivationColor[7]"));
                motview.SetBinding(PotentialView.ColorNineProperty, new Binding("MotivationColor[8]"));
                motview.SetBinding(PotentialView.ColorTenProperty, new Binding("MotivationColor[9]"));
                motview.SetSmall();
                secondline.Children.Add(middledetail);
                secondline.Children.Add(motview);
                secondline.Children.Add(detail);
                var salaryLbl = new Label
                {
                    FontSize = Controller.Theme.BigTextSize, HorizontalTextAlignment = TextAlignment.End,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    FontAttributes = FontAttributes.Bold
                };
                salaryLbl.SetBinding(Label.TextProperty, new Binding("Salary"));
                salaryLbl.SetBinding(Label.TextColorProperty, new Binding("SignableColor"));
                firstline.Children.Add(salaryLbl);
                stack.Children.Add(firstline);
                stack.Children.Add(secondline);
                cell.Content = stack;
                // Wraps the cell for controller input. Focus sets the border to the main text
                // color and blur sets it back to the separator color. Activate and long-activate
                // call Press and LongPress with the same hidden id label that touch uses.
                var customGestureRenderer = new GenericGameController(
                    cell,
                    () => { cell.BorderColor = Theme.MainTextColor; },
                    () => { cell.BorderColor = Controller.Theme.SeparatorColor; },
                    () => { Press(id); },
                    () => { LongPress(id); });
                return new CustomViewCell
                {
                    View = customGestureRenderer
                };
            });
            return template;
        }

        public override void SetColors()
        {
            layout.BackgroundColor = Theme.ContentColor;
            // Both buttons take the team's primary color against the content background. Text
            // colors are chosen from those backgrounds, so they must be set afterwards, and Build
            // comes after all properties are set.
            btnAdvanceDay.BackgroundColor =
                Controller.PrimaryColorFromBackground(ActiveTeam, Theme.ContentColor);
            btnViewAll.BackgroundColor =
                Controller.PrimaryColorFromBackground(ActiveTeam, Theme.ContentColor);
            btnAdvanceDay.Text = "SIM DAY";
            btnViewAll.Text = "MORE";
            btnAdvanceDay.TextColor = Controller.GetTextColor(btnAdvanceDay.BackgroundColor);
            btnViewAll.TextColor = Controller.GetTextColor(btnViewAll.BackgroundColor);
            btnAdvanceDay.Build();
            btnViewAll.Build();
            // The day-simulation button is shown only during the contract extension period.
            btnAdvanceDay.IsVisible = SportLeague.Instance.Today.ContractExtensionPeriod;
        }


        public override void SetUniqueGestures()
        {
            base.SetUniqueGestures();
            // Connects both buttons to their handlers after the base page has set up its own
            // gestures.
            btnAdvanceDay.OnClick = BtnAdvanceDay_Clicked;
            btnViewAll.OnClick = BtnViewAll_Clicked;
        }

        private async void BtnAdvanceDay_Clicked()
        {
            // Simulates the day whose Id is one after today's; First throws if no such day exists
            // in DayList. UpdateList is the only real callback passed in, so the list is rebuilt
            // once the simulation reports back.
            var bs = new SimulationBottomSheet(SportLeague.Instance.DayManager.DayList.First(x => x.Id == SportLeague.Instance.Today.Id + 1), () => { }, _ => { }, null, null, null, UpdateList, null, true);
            await PopupNavigation.Instance.PushAsync(bs.BuildDefault());
        }

        private void BtnViewAll_Clicked()
        {
            // Set before navigating away, so that OnAppearing refreshes this page when it shows
            // again.
            RefreshState = true;
            Controller.Push(new Lists.ContractList(), true);
        }

        public override void SetText()
        {
            Title = "Contracts";
            Controller.SetTitle(Title);
        }

        public override void SetImages()
        {
        }

        public override void SetGestures()
        {
        }

        public override void SetToolbar()
        {
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Refreshes at most once per return from the full contract list, then clears the flag.
            if (RefreshState)
                OnOfferSent();
            RefreshState = false;
        }

        protected override void OnReappearing()
        {
            base.OnReappearing();
            // Only Android rebuilds the list when the page reappears; other platforms keep the
            // current rows.
            if (Device.RuntimePlatform == Device.Android)
                UpdatePlayersOnAppearing();
        }

        private void UpdatePlayersOnAppearing()
        {
            UpdateList();
        }
    }
}
