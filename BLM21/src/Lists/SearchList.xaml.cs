/*
 * Shows a given list of athletes as a sortable ten-column table and lets the user narrow it by
 * name, open a player's card or start trades. The constructor builds the table in `SetSkaterList`
 * before `SetGameController` and `SetFilter`, because both work with the `ListView` it creates.
 * Row taps and long presses map the row back to a player id through the id list registered on the
 * table. For a player on another team, a tap opens a popup of trade actions. Those actions hand
 * over to the trade AI or the `Trade` page.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Rg.Plugins.Popup.Services;

using BLM21.Control;
using BLM21.Renderer;
using BLM21.View;
using BLM21.Visual;
using BLM21.Notifications;

using LegacyCore.Utils;
using LegacyCore.Model;
using BLM21.Enumerable;
using Device = Xamarin.Forms.Device;

namespace BLM21.Lists
{
    public partial class SearchList : HLMPage
    {
        private DataListView ListView { get; set; }
        private List<Athlete> SkaterList { get; set; }
        private FilterBottomSheet Filter { get; set; }
        /// <summary>
        /// Stays true from construction until the first `OnAppearing`, so the widening re-filter
        /// there runs only once per page instance.
        /// </summary>
        private bool ForceRefresh { get; set; }

        public SearchList(List<Athlete> list) : base(false)
        {
            InitializeComponent();
            ForceRefresh = true;
            Render();
            SkaterList = list;
            SetText();
            // Must run before `SetGameController`, which skips all controller bindings while
            // `ListView` is null or empty.
            SetSkaterList();
            SetGameController();
            SetFilter();
        }

        private void SetFilter()
        {
            Filter = new FilterBottomSheet(Controller.GetPrimaryColor(UserTeam));
            Filter.AddSearchBar();

            Filter.OnClear = () =>
            {
                Filter.ClearSearchBar();
            };

            // Filters rows by a case-insensitive substring match on the name column (`Text[1]`).
            // For example, "mac" matches " MacDonald". An empty search bar adds an always-true
            // predicate, so applying it restores every row.
            Filter.OnApply = () =>
            {
                TextField searchBar = Filter.GetSearchBar();
                List<Predicate<RowItem>> orCriteria = new List<Predicate<RowItem>>();
                if (!searchBar.IsEmpty())
                {
                    orCriteria.Add(x => x.Text[1].ToLower().Contains(searchBar.Text.ToLower()));
                } else
                {
                    orCriteria.Add(x => true);
                }
                // A row stays visible when any collected predicate accepts it. Only one predicate
                // is ever added here.
                ListView.FilterBy(x => orCriteria.Any(y => y(x)));
            };
        }

        /// <summary>
        /// Binds gamepad input to the table only when it has rows. X fires the selected row's
        /// long-click action. A trigger fires the click of the secondary selection when that is a
        /// `CustomLabel`. The left stick scrolls the table horizontally.
        /// </summary>
        private void SetGameController()
        {
            if (ListView != null)
            {
                GameControllerArray.ScrollView = ListView.ScrollView;
                if (ListView != null && ListView.Items.Count > 0)
                {
                    GameControllerArray.AddListview(ListView);
                    ButtonX = () =>
                    {
                        IGameController selectedController = GameControllerArray.Get();
                        // The exact type comparison means subclasses of `RowItem` are ignored.
                        if (selectedController != null && selectedController.GetType() == typeof(RowItem))
                        {
                            ((RowItem)selectedController).OnLongClick.Invoke();
                        }
                    };
                    Trigger = (bool left) =>
                    {
                        IGameController selectedController = GameControllerArray.SecondaryGet();
                        if (selectedController != null && selectedController.GetType() == typeof(CustomLabel))
                        {
                            ((CustomLabel)selectedController).OnClick.Invoke();
                        }
                    };
                    LeftThumbStick = (float x, float y) =>
                    {
                        LayoutFactory.ScrollViewScrollX(ListView, listContainer, x);
                    };
                }
            }
        }

        /// <summary>
        /// Builds parallel per-row lists whose entries all follow the ten-column header order: row
        /// text, fonts, colors, potential views, logos and ids. The same row index then addresses
        /// the same player in each list.
        /// </summary>
        private DataListView SetSkaterList()
        {
            var list = new List<string[]>();
            List<int> playerIds = new List<int>();
            List<string[]> imagesString = new List<string[]>();

            // With `HideTradeValue` set, the value column gets a blank header, every row shows
            // "0", and the column width below is 0.
            string[] array = new string[] { "", "NAME", SportLeague.Instance.GameConfig.HideTradeValue ? "" : "VALUE", "POS", "TYPE", "AGE", "OVR", "POTENTIAL", "YL", "SALARY" };
            List<FontAttributes[]> fonts = new List<FontAttributes[]>();
            List<Color[]> tcolors = new List<Color[]>();
            List<PotentialView[]> potentialsViews = new List<PotentialView[]>();
            listContainer.Children.Clear();

            if (SkaterList.Count > 0)
            {
                int i = 0;
                foreach (var ath in SkaterList)
                {
                    string pos = ath.GetShortPositionString();
                    // Column 0 holds the row's position in `SkaterList` as text. The later filters
                    // and the tap handlers read it back as an integer.
                    list.Add(new string[] {(i).ToString(), " " + ath.ShortName,  SportLeague.Instance.GameConfig.HideTradeValue ? "0" : ath.Value.ToString(), pos,
                    ath.GetShortPlayerTypeString(), ath.Age.ToString(), ath.Overall.ToString(), ath.GetPotentialString(), ath.GetLength().ToString(), Conv.ToString(ath.GetSalary()) });
                    potentialsViews.Add(LayoutFactory.GeneratePotentialViewArray(array.Length, ath, 7));
                    playerIds.Add(ath.Id);
                    i++;
                    var textFontAttrib = LayoutFactory.GenerateFontAttributeArray(array.Length);
                    var textColors = LayoutFactory.GenerateTextColorArray(array.Length);
                    // Index 7 is the potential column: it is drawn bold and colored from the
                    // athlete's motivation. These styles are only assigned when `DetailedList` is
                    // off.
                    textFontAttrib[7] = FontAttributes.Bold;
                    textColors[7] = Controller.GetColor(ath.Motivation);
                    fonts.Add(textFontAttrib);
                    tcolors.Add(textColors);

                    LegacyTeam a = ath.GetTeam();
                    if (a == null)
                    {
                        // Athletes without a team get no logo. Otherwise the name column (index 1)
                        // carries the team's small logo.
                        imagesString.Add(new string[] { "", "", "", "", "", "", "", "", "", "" });
                    }
                    else
                    {
                        imagesString.Add(new string[] { "", Controller.GetTeamLogo(a, ImageSize.Small),
                        "", "", "", "", "",
                        "", "", "" });
                    }
                }

                ListView = new DataListView(list, array, Theme.RowColor, Theme.AlternateRowColor);
                ListView.Width = new int[] { 0, Controller.GetListWidth(ListWidth.Name),
            SportLeague.Instance.GameConfig.HideTradeValue ? 0 : Controller.GetListWidth(ListWidth.TradeValue),
            Controller.GetListWidth(ListWidth.Position), Controller.GetListWidth(ListWidth.TripleStat),
            Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.Potential),
            Controller.GetListWidth(ListWidth.SingleStat),
            Controller.GetListWidth(ListWidth.Contract)
            };

                ListView.TextAlignment = new TextAlignment[] { TextAlignment.Center, TextAlignment.Start, TextAlignment.Center,
            TextAlignment.Center, TextAlignment.Center, TextAlignment.Center,
            TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center };
                if (!SportLeague.Instance.GameConfig.DetailedList)
                {
                    ListView.TextColor = tcolors;
                    ListView.FontAttributes = fonts;
                }
                ListView.AddPotential(potentialsViews);
                ListView.AddPercentBar(2);
                ListView.SetInformations(new List<string>() { "", "Name", "Value", "Position", "Type", "Age", "Overall",
            "Potential", "Years left", "Salary"});
                // Ids are added in the same order as rows, so `GetId(row)` with the index from
                // column 0 returns that row's player id.
                ListView.SetId(playerIds);
                ListView.LongPress = LongPress;
                ListView.Press = ListView_ItemTapped;
                ListView.AddImages(imagesString);
                ListView.Build();
                listContainer.Children.Add(ListView);

                // Each header from column 1 to 9 sorts by the kind that fits its data: name,
                // numbers, text, potential or salary. The index column has no sort.
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.ShortName, 1); }, 1);
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Number, 2); }, 2);
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Text, 3); }, 3);
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Text, 4); }, 4);
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Number, 5); }, 5);
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Number, 6); }, 6);
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Potential, 7); }, 7);
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Number, 8); }, 8);
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Salary, 9); }, 9);
                // Initially shows only rows whose index is at most 100, so at most the first 101
                // athletes.
                ListView.FilterBy(x => Convert.ToInt32(x.Text[0]) <= 100);
            }

            return ListView;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // On first appearance, replaces the initial cap with a filter that keeps every row
            // with a non-empty index. Every built row has one, so all rows appear.
            if (ForceRefresh && ListView != null)
            {
                ForceRefresh = false;
                Device.BeginInvokeOnMainThread(() =>
                {
                    ListView.FilterBy(x => x.Text[0] != "");
                });
            }
        }

        private void LongPress(object o)
        {
            // The clicked item's text is the row index from column 0, which `GetId` turns into the
            // player id.
            int row = Convert.ToInt32(((IOnClick)o).Text);
            Controller.Push(new PlayerCard(SportLeague.Instance.GetPlayer(ListView.GetId(row)), true), true);
        }

        private async void ListView_ItemTapped(object o)
        {
            int row = Convert.ToInt32(((IOnClick)o).Text);
            int id = ListView.GetId(row);
            Athlete obj = SportLeague.Instance.GetPlayer(id);
            LegacyTeam team = obj.GetTeam();
            // Players on the user's team or on no team open the card directly. Players on another
            // team with an id below 100 get the options popup.
            if (team != null && team.Id != UserTeam.Id && team.Id < 100)
            {
                ShowPlayerOptions(obj, team);
            } else
            {
                Controller.Push(new PlayerCard(obj, true), true);
            }
        }

        private async void ShowPlayerOptions(Athlete p, LegacyTeam team)
        {
            // Outside the trade period the popup is skipped and the card opens instead.
            if (SportLeague.Instance.Today.Trade)
            {
                // The four buttons are indexed 0–3 in the order given. Only CANCEL is flagged
                // differently, and it is colored by text rather than by background.
                List<CustomButton> buts = LayoutFactory.GetButtons(new List<string>() { "VIEW PROFILE", "TRADE", "FIND TRADE", "CANCEL" },
                       new List<bool> { false, false, false, true });
                buts[0].BackgroundColor = Controller.GetPrimaryColor(team);
                buts[1].BackgroundColor = Controller.GetPrimaryColor(team);
                buts[2].BackgroundColor = Controller.GetPrimaryColor(team);
                buts[3].TextColor = Controller.GetPrimaryColor(team);

                buts[0].OnClick = async () =>
                {
                    Controller.Push(new PlayerCard(p, true), true);
                    await PopupNavigation.Instance.PopAllAsync();
                };
                buts[1].OnClick = async () =>
                {
                    Controller.Push(new Trade(UserTeam, team,
                        new List<Athlete>(), new List<Athlete> { p }, new List<LegacyPick>(), new List<LegacyPick>()), true);
                    await PopupNavigation.Instance.PopAllAsync();
                };
                buts[2].OnClick = async () =>
                {
                    PopupNavigation.Instance.PopAsync();
                    // Picks the AI trade goal. A negative value gives `Cap`. Otherwise a
                    // `Contender` or `WinNow` team gives `Contend`, and any other team gives
                    // `Rebuild`.
                    TradeType tradeType = TradeType.Rebuild;
                    if (p.Value < 0)
                    {
                        tradeType = TradeType.Cap;
                    }
                    else if (team.Status == Status.Contender || team.Status == Status.WinNow)
                    {
                        tradeType = TradeType.Contend;
                    }
                    List<LegacyTradeOffer> a = new List<LegacyTradeOffer>();
                    if (team.Id != UserTeam.Id)
                    {
                        a = SportLeague.Instance.TradeAI.Buy(p, UserTeam, tradeType);
                    } else
                    {
                        a = SportLeague.Instance.TradeAI.Sell(p, UserTeam, tradeType);
                    }

                    PopupNavigation.Instance.PopAsync();
                    // An empty offer list shows a "No trade found" alert instead of the offer
                    // notification.
                    if (a.Count > 0)
                    {
                        TradeNotification n = new TradeNotification(a);
                        n.HideAccept();
                        n.SetDismissable(true);
                        n.GetDecline().OnClick = () =>
                        {
                            PopupNavigation.Instance.PopAsync();
                        };
                        // Editing loads the proposed offer into a fresh `Trade` page. It pops the
                        // current page first, so the trade page replaces it.
                        n.GetEdit().OnClick = () =>
                        {
                            Trade t = new Trade(false);
                            t.SetDefinedTrade(n.TradeOffer);
                            Controller.Pop();
                            PopupNavigation.Instance.PopAsync();
                            Controller.Push(t, true);
                        };
                        PopupNavigation.Instance.PushAsync(n);
                    } else
                    {
                        PopupNavigation.Instance.PushAsync(new Alert(team, "No trade found", ""));
                    }
                };
                buts[3].OnClick = async () =>
                {
                    await PopupNavigation.Instance.PopAllAsync();
                };
                // The trailing flags are passed to `Alert` as given; the popup is titled with the
                // player's short name.
                await PopupNavigation.Instance.PushAsync(new Alert(team, p.ShortName, "", buts, true, true));
            } else
            {
                Controller.Push(new PlayerCard(p, true), true);
            }
        }

        public override void SetColors()
        {
            stk.BackgroundColor = Controller.Theme.ContentColor;
        }

        public override void SetText()
        {
            Title = "Search Result";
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
            // The Filter toolbar item shows the bottom sheet built in `SetFilter`, whose apply
            // callback then re-filters the table.
            AddToolbarItem("Filter", "icfilter.png", async () =>
            {
                await Controller.PushNotification(Filter);
            });
        }
    }
}
