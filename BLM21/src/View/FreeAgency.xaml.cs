/*
 * Builds a table of the league's free agents with one row per player, showing offer count, asking
 * contract, position, type, age, overall, potential and status. The constructor fills parallel
 * per-row lists (texts, badge colors, fonts, text colors, potential views, ids, logos) in the same
 * order, hands them to a DataListView, builds it, and then wires up the filter sheet and header
 * sorting. Tapping a row checks whether the user team may offer a contract, then either shows an
 * error popup or opens a contract card that calls UpdateList with the row number. Long press opens
 * the player card, and the controller buttons trigger the same row actions.
 */
using BasketballLegacyManager.Model;
using BasketballLegacyManager.Utils;
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Notifications;
using BLM21.Renderer;
using BLM21.Visual;
using LegacyCore.Model;
using LegacyCore.Utils;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace BLM21.View{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FreeAgency : HLMPage {

        /// <summary>
        /// Created in SetFilter only when there are free agents, so it stays null on an empty page.
        /// </summary>
        FilterBottomSheet Filter { get; set; }

        List<Athlete> FreeAgents { get; set; }

        /// <summary>
        /// Stays null when there are no free agents, which is why SetGameController checks it
        /// before use.
        /// </summary>
        DataListView Listview { get; set; }

        public FreeAgency(): base(true){
            InitializeComponent();
       
            Render();

            // The salary line is shown only when the league's config enables a salary cap.
            stkSalary.IsVisible = SportLeague.Instance.GameConfig.SalaryCap;

            lblSalary.Text = Conv.ToString(UserTeam.CapSpend) + "/" + Conv.ToString(SportLeague.Instance.SoftSalaryCap);   
            lblRoster.Text = UserTeam.GetOverview() + " ("+UserTeam.NumberContract(false).ToString() + "/" + SportLeague.Instance.MaxContract.ToString() + ")";  

            lblSalary.FontSize = Controller.Theme.TextSize;
            lblRoster.FontSize = Controller.Theme.TextSize;

            var Texts = new List<string[]>();
            var ColorList = new List<Color[]>();
            var IdList = new List<int>();
            // The ten titles set the width of every per-row array below; the filter and UpdateList
            // read columns by index (2 offers, 4 position, 9 status).
            var TitleTexts = new string[]{"", "NAME", "OFS", "CONTRACT", "POS", "TYPE", "AGE", "OVR", "POTENTIAL", "STATUS"};

            var FontAttributeList = new List<FontAttributes[]>();
            var ColorTextList = new List<Color[]>();

            var Image = new List<string[]>();

            // Row is the player's index in FreeAgents and becomes the text of hidden column 0,
            // which GetId, the tap handlers and UpdateList use as the row key.
            int Row = 0;

            FreeAgents = SportLeague.Instance.GetFreeAgents();

            var PotentialList = new List<PotentialView[]>();

            // With no free agents only a placeholder is shown, and no list or filter is created.
            if (FreeAgents.Count == 0) {
                LayoutFactory.GetNothingYet(listContainer, "No free agents available");
            } else {

                foreach (Player p in FreeAgents) {

                    var colors = LayoutFactory.GenerateColorArray(TitleTexts.Length);

                    p.GetAskContract();

                    string salary = p.GetAskingContractShort(UserTeam);

                    string position = p.Position.ToString();
                    // Restricted free agents get the literal "RFA", and other statuses get their
                    // GetString text; the status filter compares column 9 against "UFA" and "RFA",
                    // so these strings must match.
                    string status = (p.ContractStatus == ContractStatus.RFA) ? "RFA" : p.ContractStatus.GetString();

                    // Column order must match TitleTexts; for example, the fourth player gets "3"
                    // in column 0 and its current offer count in column 2.
                    Texts.Add(new string[]{Row.ToString(), " " + p.ShortName, p.Offers.Count().ToString(), salary, position, p.PlayerType.ToString(), p.Age.ToString(), p.Overall.ToString(), p.Potential.ToString(), status });

                    FontAttributes[] faa = LayoutFactory.GenerateFontAttributeArray(TitleTexts.Length, FontAttributes.None);
                    Color[] attributes = LayoutFactory.GenerateTextColorArray(TitleTexts.Length);

                    // The potential view goes in column 8, matching the Potential sort on that
                    // header.
                    PotentialList.Add(LayoutFactory.GeneratePotentialViewArray(TitleTexts.Length, p, 8));

                    IdList.Add(p.Id);

                    // Status styling: signed-type statuses get the neutral color, while Unsigned
                    // gets the bad color; both are bold.
                    if (p.ContractStatus != ContractStatus.Unsigned) {
                        colors[9] = Controller.GetColor(Motivation.Null);
                        faa[9] = FontAttributes.Bold;
                        attributes[9] = Controller.GetColor(Motivation.Null);
                    } else {
                        colors[9] = Controller.GetColor(Motivation.Bad);
                        faa[9] = FontAttributes.Bold;
                        attributes[9] = Controller.GetColor(Motivation.Bad);
                    }

                    // If the user's team already has an offer on this player, the status color is
                    // overridden to the ok color, but the bold font is kept.
                    if (p.Offers.Count(x => x.TeamId == SportLeague.Instance.UserTeam.Id) > 0 ) {
                        colors[9] = Controller.GetColor(Motivation.Ok);
                        attributes[9] = Controller.GetColor(Motivation.Ok);
                    }

                    FontAttributeList.Add(faa);
                    ColorTextList.Add(attributes);

                    Row++;

                    ColorList.Add(colors);

                    var team = p.GetTeam();

                    // A team logo is placed only in column 1, beside the name, and only for
                    // players that still belong to a team.
                    if (team == null)
                        Image.Add(new string[] { "", "", "", "", "", "", "", "", "", ""});
                    else 
                        Image.Add(new string[]{ "", Controller.GetTeamLogo(team, ImageSize.Small, false), "", "", "", "", "", "", "", ""});
                }

                Listview = new DataListView(Texts, TitleTexts, Theme.RowColor, Theme.AlternateRowColor, ListViewCachingStrategy.RecycleElement);
                // Column 0 gets width 0, so the row number is kept as a key but not shown.
                Listview.Width = new int[] { 0, Controller.GetListWidth(ListWidth.Name), Controller.GetListWidth(ListWidth.Position), Controller.GetListWidth(ListWidth.Contract), Controller.GetListWidth(ListWidth.Position), Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.Potential), Controller.GetListWidth(ListWidth.Status)};

                Listview.TextAlignment =   new TextAlignment[]{ TextAlignment.Center, TextAlignment.Start, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center };

                // Only one style applies: detailed lists show the colors as badges, and otherwise
                // they are used as text colors and fonts.
                if (SportLeague.Instance.GameConfig.DetailedList) Listview.AddBadge(ColorList);
                else{
                    Listview.TextColor = ColorTextList;
                    Listview.FontAttributes = FontAttributeList;
                }
                Listview.AddPotential(PotentialList);

                Listview.SetId(IdList);
                Listview.SetInformations(new List<string>(){ "", "Name", "Offers", "Contract", "Position", "Type", "Age", "Overall", "Potential", "Status"});
                Listview.Press = ListView_ItemTapped;
                Listview.LongPress = LongPress;
                Listview.AddImages(Image);

                // Build runs after every setter above; the list is then added to the page and
                // sorted by overall (column 7) by default.
                Listview.Build();
                SetFilter();
                listContainer.Children.Add(Listview);
                Listview.OrderBy(Order.Number, 7);

                // Each header from 1 to 9 sorts its own column with a matching order kind; column
                // 0 has no header click.
                Listview.AddHeaderClick(() => Listview.OrderBy(Order.ShortName, 1), 1);
                Listview.AddHeaderClick(() => Listview.OrderBy(Order.Number, 2), 2);
                Listview.AddHeaderClick(() => Listview.OrderBy(Order.SalaryYear, 3), 3);
                Listview.AddHeaderClick(() => Listview.OrderBy(Order.Text, 4), 4 );
                Listview.AddHeaderClick(() => Listview.OrderBy(Order.Text, 5), 5);
                Listview.AddHeaderClick(() => Listview.OrderBy(Order.Number, 6), 6);
                Listview.AddHeaderClick(() => Listview.OrderBy(Order.Number, 7), 7);
                Listview.AddHeaderClick(() => Listview.OrderBy(Order.Potential, 8), 8);
                Listview.AddHeaderClick(() => Listview.OrderBy(Order.Text, 9), 9);

            }

            SetGameController();

        }

        void SetFilter() {

            Filter = new FilterBottomSheet(Controller.GetPrimaryColor(UserTeam));

            string positionId = "Position";
            string contractStatusId = "ContractStatus";

            List<Position> positions = Enum<Position>.ToList();

            var positionText = Enum<Position>.ToStrings(false);
            positionText.Insert(0, "All");

            var contractStatus = new List<string>() { "All", "UFA", "RFA"};

            // "All" is inserted at index 0, so badge i from 1 upward matches the enum position at
            // i-1; both rows start with badge 0 selected.
            Filter.AddBadgeRow(positionId, positionText, 0, new List<int[]>{ new int[] {1, 2, 3, 4, 5}});
            Filter.AddBadgeRow(contractStatusId, contractStatus, 0, null);

            // Clearing reselects "All" in both rows.
            Filter.OnClear = () => {
                Filter.ClearBadge(positionId, 0);
                Filter.ClearBadge(contractStatusId, 0);
            };

            Filter.OnApply = () => {

                var positionBadges = Filter.GetBadges(positionId);
                var contractStatusBadges = Filter.GetBadges(contractStatusId);

                List<Predicate<RowItem>> orCriteria = null;
                List<Predicate<RowItem>> orCriteria2 = null;

                orCriteria = new List<Predicate<RowItem>>();

                // "All" matches every row; otherwise each active badge adds a test on column 4, so
                // two active positions keep rows matching either one. An empty list matches no
                // row.
                if (positionBadges[0].Active) {
                    orCriteria.Add(x => true);
                } else {
                    foreach (var badge in positionBadges) {
                        if (badge.Active) {
                            orCriteria.Add(x => x.Text[4] == badge.Text);
                        }
                    }
                }             

                orCriteria2 = new List<Predicate<RowItem>>();
                int index = 9;

                // Only the first active status badge in All, UFA, RFA order counts, so with UFA
                // and RFA both active only UFA rows remain.
                if (contractStatusBadges[0].Active) { 
                    orCriteria2.Add(x => true);
                } else if (contractStatusBadges[1].Active) { 
                    orCriteria2.Add(x => x.Text[index] == "UFA");
                } else if (contractStatusBadges[2].Active) {
                    orCriteria2.Add(x => x.Text[index] == "RFA");
                } 

                if (orCriteria != null && orCriteria2 == null) {
                    Listview.FilterBy(x => orCriteria.Any(y => y(x) ));
                } else if(orCriteria == null && orCriteria2 != null) {
                    Listview.FilterBy(x => orCriteria2.Any(y => y(x) ));
                } else {
                    // A row passes when it matches at least one position test and at least one
                    // status test.
                    Listview.FilterBy(x => orCriteria.Any(y => y(x) ) && orCriteria2.Any(y => y(x)));
                }


            };

        }

        void SetGameController() {

            if (Listview != null) {

                // The list is registered for controller navigation only when it exists.
                GameControllerArray.ScrollView = Listview.ScrollView;

                GameControllerArray.AddListview(Listview, true);
            }

            // Button X long-clicks the focused row, which opens that player's card through
            // LongPress.
            ButtonX = () => {

                IGameController g = GameControllerArray.Get();

                if (g != null) {
                    // This is an exact type match, so subclasses of RowItem or CustomLabel are
                    // ignored.
                    if (g.GetType() == typeof(RowItem)) {
                        RowItem r = (RowItem)g;
                        r.OnLongClick();
                    }
                }

            };

            Trigger = (left) => {

                IGameController g = GameControllerArray.SecondaryGet();

                if (g != null) {

                    if (g.GetType() == typeof(CustomLabel)) {
                        CustomLabel r = (CustomLabel)g;
                        r.OnClick();
                    }
                }
            };

            // The left stick's x value scrolls the wide table horizontally.
            LeftThumbStick = (x, y) => {
                LayoutFactory.ScrollViewScrollX(Listview, listContainer, x);
            };


        }

        void LongPress(object o) {

            // The row-number text is parsed back to the index that GetId maps to a player id.
            int Row = Convert.ToInt32(((IOnClick)o).Text);

            Controller.Push(new PlayerCard(SportLeague.Instance.GetPlayer(Listview.GetId(Row)), true), true);

        }

        async void ListView_ItemTapped(object o){

            int Row = Convert.ToInt32(((IOnClick)o).Text);

            var PlayerId = Listview.GetId(Row);
            var player = SportLeague.Instance.GetPlayer(PlayerId);

            // A non-OK response shows an error naming the player's last name; OK opens the
            // contract card with UpdateList and the row, so that a successful offer updates the
            // row.
            var response = SportLeague.Instance.Verification.CheckContractOffer(player, this.UserTeam);

            if (response != Response.OK) await PopupNavigation.Instance.PushAsync(new BLM21.Notifications.Notification(Controller.GetMessage(response, player.LastName), NotificationType.Error));
            else Controller.Push(new ContractCard(player, UpdateList, Row), true);

        }

        public override void SetColors() {
            stk.BackgroundColor = Controller.Theme.ContentColor;
        }

        public override void SetText() {
            Title = "Free Agency";
            Controller.SetTitle(Title);

        }

        public override void SetImages() {
        }

        public override void SetGestures() {
        }

        public override void SetToolbar() {
            InitToolbar();
            AddToolbarItem("Filter", "icfilter.png", async () => {
                // The filter exists only when there were free agents, so the button does nothing
                // on an empty list.
                if (FreeAgents.Count > 0) await PopupNavigation.Instance.PushAsync(Filter);
            });

        }

        public void UpdateList(int row){

            // The row is found by its column 0 text in both the displayed items and the backing
            // data, and both are updated so that sorting or filtering keeps the change; First
            // throws if the row is missing.
            var rowItem = Listview.RowItems.First( x => x.Text[0] == row.ToString());
            var dataItem = Listview.Data.First(x => x.Text[0] == row.ToString());

            if (rowItem.Badges != null) {

                // The badges are copied so that only the status badge (index 9) changes to the ok
                // color, matching a player the user has made an offer to.
                var colors = new Color[rowItem.Badges.Length];

                for (int i = 0; i < colors.Length; i++) {
                    colors[i] = rowItem.Badges[i];
                }

                colors[9] = Controller.GetColor(Motivation.Ok);

                dataItem.UpdateBadgeColor(colors);
                rowItem.UpdateBadgeColor(colors);

            }

            var copy = new string[rowItem.Text.Length];

            for (int i = 0; i < copy.Length; i++) {
                copy[i] = rowItem.Text[i];
            }

            // The offer count in column 2 goes up by one, for example "1" becomes "2".
            int temp = Convert.ToInt32(copy[2]) + 1;

            copy[2] = temp.ToString(); //Offers

            dataItem.UpdateText(copy);
            rowItem.UpdateText(copy);

            // The refresh is queued on the main thread because it touches the UI.
            Device.BeginInvokeOnMainThread(() => {
                Listview.Refresh();
            });
        }


    }
}
