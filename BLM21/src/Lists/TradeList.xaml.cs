/*
 * Shows one team's players or draft picks as a sortable, filterable table from which a trade
 * screen chooses items. Build stores the team, the other trade side and the selected ids, then
 * builds one of the two tables. Each row keeps its build number in column 0, so taps and long
 * presses map back to an id through ListView.GetId, and taps are reported to the callback given to
 * SetObserver. The filter sheet's position badges decide which table is shown: ALL and single
 * positions use the player table, PICKS uses the pick table, and FilterList rebuilds only when the
 * kind changes. IsFromRoster switches to the league's custom player and pick lists and turns off
 * trade colouring, the toolbar tint and the player card.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BasketballLegacyManager.Utils;
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Notifications;
using BLM21.Renderer;
using BLM21.View;
using BLM21.Visual;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;
using LegacyCore.Model;
using LegacyCore.Utils;
using Device = Xamarin.Forms.Device;

namespace BLM21.Lists
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TradeList : HLMPage
    {
        /// <summary>
        /// True while the player table is displayed and false for picks; ChangeListConfiguration
        /// compares against it so a table is rebuilt only when the requested kind differs.
        /// </summary>
        public bool IsPlayers { get; private set; }
        private DataListView ListView { get; set; }
        /// <summary>
        /// Receives (id, row number) for a tapped row. It is set through SetObserver and must be
        /// set before any tap, because ListView_ItemTapped calls it without a check.
        /// </summary>
        private Action<int, int> Observer { get; set; }

        private LegacyTeam Team { get; set; }
        private LegacyTeam OtherTeam { get; set; }
        /// <summary>
        /// Ids of players or picks already in the trade; rows whose id is in it are highlighted. It
        /// must be non-null before a table is built.
        /// </summary>
        public List<int> Selected { get; set; }
        /// <summary>
        /// Chooses the starting table and starting badge only; IsPlayers tracks what is currently
        /// shown.
        /// </summary>
        private bool IsPlayer { get; set; }
        private bool IsFromRoster { get; set; }
        /// <summary>
        /// Primary colour of Team, set in Build and used as the background of selected rows.
        /// </summary>
        private Color Color { get; set; }
        private List<int> ActiveFilter { get; set; }
        /// <summary>
        /// When true, tapping a row pops this page before the observer runs.
        /// </summary>
        public bool PopOnClick { get; set; }
        private FilterBottomSheet Filter { get; set; }
        /// <summary>
        /// isPlayer picks which table and badge start selected; nothing is listed until Build
        /// supplies the team.
        /// </summary>
        public TradeList(bool isPlayer = true, bool isFromRoster = false) : base(false)
        {
            InitializeComponent();
            PopOnClick = true;
            IsPlayer = isPlayer;
            IsFromRoster = isFromRoster;
            ad.IsVisible = !IsFromRoster;
            SetFilter();
            Render();
        }

        private void SetFilter()
        {
            Filter = new FilterBottomSheet(Controller.GetPrimaryColor(UserTeam));
            var positionId = "Position";
            var positionArray = LegacyCore.Utils.Enum<Position>.ToStrings(false);
            positionArray.Insert(0, "ALL");
            positionArray.Add("PICKS");
            // The starting badge is ALL (index 0) for players or PICKS (last index) for picks, so
            // the FilterList call at the end of SetPlayerList keeps the player table in place.
            Filter.AddBadgeRow(positionId, positionArray, IsPlayer ? 0 : positionArray.Count - 1, new List<int[]> { new[] { 1, 2, 3, 4, 5, } });
            Filter.AddSearchBar();
            // Clearing empties the search text and calls ClearBadge with index 0, the ALL entry;
            // it does not refilter by itself.
            Filter.OnClear = () =>
            {
                Filter.GetSearchBar().Text = "";
                Filter.ClearBadge(positionId, 0);
            };

            // Apply runs FilterList, which may swap between the player and pick tables.
            Filter.OnApply = () =>
            {
                FilterList();
            };
        }

        /// <summary>
        /// Rebinds gamepad input to the current ListView. It has to run after every table build,
        /// because the old rows are cleared from GameControllerArray and the new list is registered
        /// in their place.
        /// </summary>
        private void SetGameController()
        {
            GameControllerArray.ClearRows();
            GameControllerArray.ScrollView = ListView.ScrollView;
            GameControllerArray.AddListview(ListView, true);

            // X long-presses the focused row. Only the player table has a LongPress handler, so
            // this opens a player card there.
            ButtonX = () =>
            {
                var item = GameControllerArray.Get();
                if (item != null && item.GetType() == typeof(RowItem))
                {
                    ((RowItem)item).OnLongClick();
                }
            };
            // The trigger clicks the secondary-focused item only when it is a CustomLabel; the
            // left/right argument is ignored.
            Trigger = left =>
            {
                IGameController item = GameControllerArray.SecondaryGet();
                if (item != null && item.GetType() == typeof(CustomLabel))
                {
                    ((CustomLabel)item).OnClick();
                }
            };
            // The left stick scrolls the table horizontally by x; y is ignored.
            LeftThumbStick = (x, y) =>
            {
                LayoutFactory.ScrollViewScrollX(ListView, listContainer, x);
            };
        }

        /// <summary>
        /// Must run after construction, since Team, Selected and Color stay null until here. It
        /// then builds the player or pick table according to IsPlayer.
        /// </summary>
        public void Build(LegacyTeam team, List<int> selected, List<int> badgeSelected, LegacyTeam otherTeam)
        {
            Selected = selected;
            ActiveFilter = badgeSelected;
            Team = team;
            OtherTeam = otherTeam;
            Color = Controller.GetPrimaryColor(Team);
            // The toolbar is tinted only outside roster mode; OnDisappearing restores it.
            if (!IsFromRoster)
            {
                Controller.SetToolbarColor(Color);
            }
            SetText();
            if (IsPlayer) SetPlayerList();
            else SetPickList();
        }

        /// <summary>
        /// Fills parallel per-row lists (text, ids, backgrounds, text colours, fonts and potential
        /// views) in the same order, so row n sits at index n in each. They are then handed to a
        /// new DataListView that replaces whatever listContainer held.
        /// </summary>
        private DataListView SetPlayerList(bool onMainThread = false)
        {
            var text = new List<string[]>();
            var ids = new List<int>();
            var colors = new List<Color>();
            // There are twelve columns, and column 0 is the hidden row number. VALUE and CAP HIT
            // get blank headers and zero widths when trade value is hidden or there is no salary
            // cap. The columns then disappear while their indices stay fixed, which keeps POS at 3
            // for filtering and sorting.
            var columns = new[]
            {
                "", "NAME", SportLeague.Instance.GameConfig == null || SportLeague.Instance.GameConfig.HideTradeValue ? "" : "VALUE", "POS", "TYPE", "AGE", "OVR", "POTENTIAL",
                SportLeague.Instance.GameConfig != null && SportLeague.Instance.GameConfig.SalaryCap ? "CAP HIT" : "", "YL", "SALARY", "EXTENSION"
            };
            var fontAttrsArray = new List<FontAttributes[]>();
            var textColors = new List<Color[]>();
            var potentials = new List<PotentialView[]>();
            // Roster mode lists the league's custom players of this team by descending value;
            // otherwise it uses Team.Players as stored.
            var players = IsFromRoster
                ? SportLeague.Instance.GetCustomPlayerList()
                    .Where(x => x.TeamId == Team.Id)
                    .OrderByDescending(x => x.Value)
                    .ToList()
                : Team.Players;
            var count = 0;
            foreach (var player in players.Where(x => !x.AutoGenerated))
            {
                // Column 0 holds count, so the third listed player gets "2" and its id is ids[2].
                // The POTENTIAL text is empty because a PotentialView fills column 7.
                text.Add(new[]
                {
                    count.ToString(),
                    " " + player.ShortName,
                    SportLeague.Instance.GameConfig == null || SportLeague.Instance.GameConfig.HideTradeValue ? "0" :  player.Value.ToString(),
                    player.GetShortPositionString(),
                    player.GetShortPlayerTypeString(),
                    player.Age.ToString(),
                    player.Overall.ToString(),
                    "",
                    Conv.ToString(player.GetRemainingCapHit()),
                    player.GetLength().ToString(),
                    Conv.ToString(player.GetSalary()),
                    player.GetExtensionString(),
                });

                var potentialArray = LayoutFactory.GeneratePotentialViewArray(columns.Length);
                potentialArray[7] = new PotentialView(player);
                potentials.Add(potentialArray);

                ids.Add(player.Id);
                var fontAttrs = LayoutFactory.GenerateFontAttributeArray(columns.Length);
                var colorsText = LayoutFactory.GenerateTextColorArray(columns.Length);
                fontAttrs[7] = FontAttributes.Bold;
                // Potential is coloured by motivation only outside roster mode and in the
                // non-detailed list; the bold font set above is applied under the same condition.
                if (!IsFromRoster && !SportLeague.Instance.GameConfig.DetailedList)
                {
                    colorsText[7] = Controller.GetColor(player.Motivation);
                }
                // On another team's table, names that team marks as surplus turn red; on the
                // user's own table, names the other team needs turn green.
                if (!IsFromRoster)
                {
                    if(Team.Id != UserTeam.Id) {
                        if(Team.TradeBlock.IsSurplus(player)) {
                            colorsText[1] = Color.Red;
                        }

                    } else if(OtherTeam != null) {
                        if (OtherTeam.TradeBlock.IsNeed(player, false))
                        {
                            colorsText[1] = Color.Green;
                        }
                    }
                }
                fontAttrsArray.Add(fontAttrs);
                textColors.Add(colorsText);
                
                // Rows alternate theme colours by count. A selected player instead gets the team
                // colour and all-white text, which overwrites any red or green name set above.
                var rowColor = count % 2 == 0 ? Controller.Theme.RowColor : Controller.Theme.AlternateRowColor;
                if (Selected.Contains(player.Id))
                {
                    rowColor = Color;
                    for (var i = 0; i < columns.Length; i++)
                    {
                        colorsText[i] = Color.White;
                    }
                }

                colors.Add(rowColor);
                count++;
            }

            // The widths follow the column order, with zeros hiding the row number and any blanked
            // column.
            ListView = new DataListView(text, columns, Theme.RowColor, Theme.AlternateRowColor);
            ListView.Width = new[]
            {
                0, Controller.GetListWidth(ListWidth.Name),
                SportLeague.Instance.GameConfig == null || SportLeague.Instance.GameConfig.HideTradeValue ? 0 : Controller.GetListWidth(ListWidth.TradeValue),
                Controller.GetListWidth(ListWidth.Position),
                Controller.GetListWidth(ListWidth.TripleStat),
                Controller.GetListWidth(ListWidth.DoubleStat),
                Controller.GetListWidth(ListWidth.DoubleStat),
                Controller.GetListWidth(ListWidth.Potential),
                SportLeague.Instance.GameConfig != null && SportLeague.Instance.GameConfig.SalaryCap ? Controller.GetListWidth(ListWidth.Contract) : 0,
                Controller.GetListWidth(ListWidth.SingleStat),
                Controller.GetListWidth(ListWidth.Contract),
                Controller.GetListWidth(ListWidth.Contract),
            };
            if (!IsFromRoster)
            {
                ListView.HeaderBackgroundColor = Controller.GetSecondaryColor(Team);

            }
            ListView.TextAlignment = new[]
            {
                TextAlignment.Center, TextAlignment.Start, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center,
                TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center
            };
            if (!IsFromRoster && !SportLeague.Instance.GameConfig.DetailedList)
            {
                ListView.FontAttributes = fontAttrsArray;
            }
            ListView.AddPotential(potentials);
            ListView.TextColor = textColors;
            // Passes column 2, the VALUE column.
            ListView.AddPercentBar(2);
            // Descriptions follow the same column order as the headers.
            ListView.SetInformations(new List<string>
            {
                "",
                "Name",
                "Value",
                "Position",
                "Type",
                "Age",
                "Overall",
                "Potential",
                "Cap hit left for the year",
                "Years left",
                "Salary",
                "Contract extension"
            });
            ListView.SetBackgroundColor(colors);
            // Long press is wired only on the player table.
            ListView.LongPress = LongPress;
            ListView.VerticalOptions = LayoutOptions.FillAndExpand;
            ListView.Press = ListView_ItemTapped;
            listContainer.Children.Clear();
            listContainer.Children.Add(ListView);
            IsPlayers = true;
            // With onMainThread false everything runs inline. When it is true (a switch made from
            // FilterList), the build, sorts, gamepad wiring and filtering are queued with
            // Device.BeginInvokeOnMainThread, while the new list is already in listContainer.
            if (!onMainThread)
            {
                ListView.SetId(ids);
                ListView.Build();
                // Each header index sorts its own column with a fitting comparison: 1 by short
                // name, 3–4 as text, 7 by potential, 8 and 10 as salary, 11 by salary year, and
                // the rest as numbers.
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.ShortName, 1); }, 1);
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Number, 2); }, 2);
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Text, 3); }, 3);
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Text, 4); }, 4);
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Number, 5); }, 5);
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Number, 6); }, 6);
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Potential, 7); }, 7);
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Salary, 8); }, 8);
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Number, 9); }, 9);
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Salary, 10); }, 10);
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.SalaryYear, 11); }, 11);
                // The initial order is by OVR (column 6) when trade value is hidden, otherwise by
                // VALUE (column 2).
                if (SportLeague.Instance.GameConfig == null || SportLeague.Instance.GameConfig.HideTradeValue) { ListView.OrderBy(Order.Number, 6); }
                else { ListView.OrderBy(Order.Number, 2); }
                SetGameController();
                // IsPlayers is already true here, so FilterList applies the current badges and
                // search without rebuilding.
                FilterList();
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ListView.SetId(ids);
                    ListView.Build();
                    ListView.AddHeaderClick(() => { ListView.OrderBy(Order.ShortName, 1); }, 1);
                    ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Number, 2); }, 2);
                    ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Text, 3); }, 3);
                    ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Text, 4); }, 4);
                    ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Number, 5); }, 5);
                    ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Number, 6); }, 6);
                    ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Potential, 7); }, 7);
                    ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Salary, 8); }, 8);
                    ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Number, 9); }, 9);
                    ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Salary, 10); }, 10);
                    ListView.AddHeaderClick(() => { ListView.OrderBy(Order.SalaryYear, 11); }, 11);
                    if (SportLeague.Instance.GameConfig == null || SportLeague.Instance.GameConfig.HideTradeValue) { ListView.OrderBy(Order.Number, 6); }
                    else { ListView.OrderBy(Order.Number, 2); }
                    SetGameController();
                    // In the deferred path, filtering is reapplied after the queued build.
                    FilterList();
                });
            }

            ListView.VerticalOptions = LayoutOptions.FillAndExpand;
            return ListView;
        }

        /// <summary>
        /// Reads the row number from column 0, resolves it to a player id and opens that player's
        /// card; roster mode ignores the press.
        /// </summary>
        private void LongPress(object o)
        {
            if(!IsFromRoster)
            {
                var i = Convert.ToInt32(((IOnClick)o).Text);
                Controller.Push(new PlayerCard(SportLeague.Instance.GetPlayer(ListView.GetId(i)), true));
            }
        }

        /// <summary>
        /// Five columns: hidden row number, original team, value, year and round.
        /// </summary>
        private DataListView SetPickList(bool onMainThread = false)
        {
            var textColors = new List<Color[]>();
            var text = new List<string[]>();
            var ids = new List<int>();
            var colors = new List<Color>();
            var columns = new[]
            {
                "", "TEAM", IsFromRoster ? "" : "VALUE", "YEAR", "ROUND"
            };
            var count = 0;
            // Roster mode orders the league's custom picks owned by the team by year, then round;
            // otherwise the team's picks are ordered by year, then descending value.
            var sortedPicks = IsFromRoster
                ? SportLeague.Instance.GetCustomPickList()
                    .Where(x => x.Owner == Team.Id)
                    .OrderBy(x => x.Year)
                    .ThenBy(x => x.Round)
                    .ToList()
                : Team.GetPicks().OrderBy(x => x.Year).ThenByDescending(x => x.Value).ToList();
            foreach (var pick in sortedPicks)
            {
                // The team column names the pick's original team, not its owner.
                var original = SportLeague.Instance.GetTeam(pick.Original);
                var ocname = " " + original.City + " (" + original.ShortCity + ")";
                // During the draft, picks whose Year is one above the league year also show
                // pick.Total; for example, league year 10 with pick year 11.
                if (SportLeague.Instance.Today.Draft && pick.Year - 1 == SportLeague.Instance.Year) ocname += " (" + pick.Total + ")";
                text.Add(new[]
                {
                    count.ToString(), ocname, IsFromRoster || SportLeague.Instance.GameConfig == null || SportLeague.Instance.GameConfig.HideTradeValue ? "0" : pick.Value.ToString(), pick.Year.ToString(),
                    pick.Round.ToString(), 
                });
                ids.Add(pick.Id);
                var rowColor = count % 2 == 0 ? Controller.Theme.RowColor : Controller.Theme.AlternateRowColor;
                
                var colorsText = LayoutFactory.GenerateTextColorArray(columns.Length);
                // Selection is applied before trade colouring here, so on a selected pick the name
                // can stay red or green while the other cells are white.
                if (Selected.Contains(pick.Id))
                {
                    rowColor = Color;
                    for (var i = 0; i < columns.Length; i++)
                    {
                        colorsText[i] = Color.White;
                    }
                }
                if (!IsFromRoster)
                {
                    if (Team.Id != UserTeam.Id)
                    {
                        if (Team.TradeBlock.IsSurplus(pick))
                        {
                            colorsText[1] = Color.Red;
                        }

                    }
                    else if (OtherTeam != null)
                    {
                        if (OtherTeam.TradeBlock.IsNeed(pick))
                        {
                            colorsText[1] = Color.Green;
                        }
                    }
                }

                textColors.Add(colorsText);
                colors.Add(rowColor);
                count++;
            }
            
            
            ListView = new DataListView(text, columns, Theme.RowColor, Theme.AlternateRowColor);
            ListView.Width = new[]
            { 0, Controller.GetListWidth(ListWidth.Name), 
                SportLeague.Instance.GameConfig == null || SportLeague.Instance.GameConfig.HideTradeValue ? 0 : Controller.GetListWidth(ListWidth.TradeValue), 
                Controller.GetListWidth(ListWidth.TripleStat),
                Controller.GetListWidth(ListWidth.TripleStat), };
            ListView.TextAlignment = new TextAlignment[] { TextAlignment.Center, TextAlignment.Start, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, };
            ListView.AddPercentBar(2);
            if (!IsFromRoster)
            {
                ListView.HeaderBackgroundColor = Controller.GetSecondaryColor(Team);

            }
            ListView.TextColor = textColors;
            ListView.SetBackgroundColor(colors);
            ListView.SetId(ids);
            ListView.Press = ListView_ItemTapped;
            listContainer.Children.Clear();
            listContainer.Children.Add(ListView);
            // Marks the pick table as shown so the next FilterList switch to players rebuilds.
            IsPlayers = false;
            if (!onMainThread)
            {
                ListView.Build();
                // The team column sorts as text; value, year and round sort as numbers.
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Text, 1); }, 1);
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Number, 2); }, 2);
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Number, 3); }, 3);
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Number, 4); }, 4);

                SetGameController();
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ListView.Build();
                    ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Text, 1); }, 1);
                    ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Number, 2); }, 2);
                    ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Number, 3); }, 3);
                    ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Number, 4); }, 4);

                    SetGameController();
                });
            }



            // When trade value is hidden, picks are ordered by YEAR (column 3) descending; this
            // runs at once, outside the deferred block.
            if (SportLeague.Instance.GameConfig == null || SportLeague.Instance.GameConfig.HideTradeValue) { ListView.OrderByDescending(Order.Number, 3); }
            ResetSelected(Selected);
            return ListView;
        }

        /// <summary>
        /// Builds the requested table only when it differs from the current one, and returns the
        /// ListView either way.
        /// </summary>
        private DataListView ChangeListConfiguration(bool pick)
        {
            if (pick)
            {
                if (IsPlayers) ListView = SetPickList(true);
            }
            else
            {
                if (!IsPlayers) ListView = SetPlayerList(true);
            }

            return ListView;
        }

        /// <summary>
        /// Pops the page first if PopOnClick is set, then turns the row number in column 0 into an
        /// id and passes both to Observer.
        /// </summary>
        private void ListView_ItemTapped(object o)
        {
            if (PopOnClick) Controller.Pop();
            var i = Convert.ToInt32(((IOnClick)o).Text);
            var id = ListView.GetId(i);
            Observer(id, i);
        }

        public void ResetSelected(List<int> ids)
        {

        }

        public override void SetColors()
        {
            stk.BackgroundColor = Controller.Theme.ContentColor;
        }

        public override void SetText()
        {
            // Falls back to "Trade" before Build sets Team; Build calls this again to show the
            // team's city.
            Title = Team == null ? "Trade" : Team.City;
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
            InitToolbar();
            // Opens the filter bottom sheet; its Apply action runs FilterList.
            AddToolbarItem("Filter", "icfilter", async () =>
            {
                await Controller.PushNotification(Filter);
            });
        }
        public void SetObserver(Action<int, int> observer)
        {
            Observer = observer;
        }


        protected override void OnDisappearing()
        {
            // Undoes the tint from Build: HLMRed in roster mode, the user's team colour otherwise.
            if (IsFromRoster)
            {
                Controller.SetToolbarColor(Controller.Theme.HLMRed);
            }
            else
            {
                Controller.SetToolbarColor(Controller.GetPrimaryColor(UserTeam));
            }
            base.OnDisappearing();
        }

        /// <summary>
        /// Builds row predicates from the badges and search text, switches tables if needed, then
        /// filters the current ListView.
        /// </summary>
        private void FilterList()
        {
            var positionBadge = Filter.GetBadges("Position");
            var searchBar = Filter.GetSearchBar();
            // Column 3 is POS in the player table and YEAR in the pick table.
            var index = 3;
            var positionCriteria = new List<Predicate<RowItem>>();
            // ALL shows every player row.
            if (positionBadge[0].Active)
            {
                ChangeListConfiguration(false);
                positionCriteria.Add(x => true);
            }
            else if (positionBadge[positionBadge.Count - 1].Active)
            {
                ChangeListConfiguration(true);
                positionCriteria.Add(x => x.Text[index] != "");
            }
            else
            {
                ChangeListConfiguration(false);
                foreach (var badge in positionBadge)
                {
                    if (badge.Active)
                    {
                        positionCriteria.Add(x => x.Text[index] == badge.Text);
                    }
                }
            }
            var searchCriteria = new List<Predicate<RowItem>>();
            if (!searchBar.IsEmpty())
            {
                // Search matches the name or team column as a case-insensitive substring; an empty
                // search matches everything.
                searchCriteria.Add(x => x.Text[1].ToLower().Contains(searchBar.Text.ToLower()));
            }
            else
            {
                searchCriteria.Add(x => true);
            }
            // A row must match at least one position predicate and one search predicate. If no
            // badge is active, positionCriteria stays empty and every row is hidden.
            ListView.FilterBy(x => positionCriteria.Any(y => y(x)) && searchCriteria.Any(y => y(x)));
        }
    }
}
