/*
 * Shows league news as a filterable list page with gamepad support. Constructor() does the main
 * work: it clears the page, reads all news, filters it by ActiveFilter, builds one NewsRowItem per
 * entry, rebuilds the six filter badges and registers each row with GameControllerArray. Changing
 * the filter, by tapping a badge or through the shoulder handler, sets ActiveFilter and calls
 * Constructor again, so the whole view is rebuilt each time. Selecting a row by tap, click or long
 * click goes through Click, which opens a detail page chosen by the row's uppercased type string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Lists;
using BLM21.Renderer;
using BLM21.Visual;
using LegacyCore.Model;
using LegacyCore.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class News : HLMPage
    {
        /// <summary>
        /// Index of the selected filter badge: 0 POPULAR, 1 TRADE, 2 CONTRACT, 3 INJURY, 4 STAFF, 5
        /// RETIREMENT. The filter chain in Constructor, the badge order and the text-to-index
        /// mapping in Badge.Tapped all depend on this order.
        /// </summary>
        private int ActiveFilter { set; get; }

        /// <summary>
        /// Filter badges in display order, so a position in this list equals the ActiveFilter value
        /// that badge selects. Constructor replaces the list on every rebuild, except when there is
        /// no news at all.
        /// </summary>
        private List<Badge> BagdeList { get; set; }

        public News() : base(true)
        {
            InitializeComponent();
            Render();
            ActiveFilter = 0;
            BagdeList = new List<Badge>();

            Constructor();

            // Cycles the filter with wrap-around. With six badges, pressing left at 0 gives -1,
            // which wraps to 5 (RETIREMENT); pressing right at 5 gives 6, which wraps to 0. It
            // does nothing until badges exist.
            Shoulder = left =>
            {
                if (BagdeList.Count == 0)
                {
                    return;
                }
                if (left)
                {
                    ActiveFilter--;
                    if (ActiveFilter == -1)
                    {
                        ActiveFilter = BagdeList.Count - 1;
                    }
                    // Tapped sets the filter and rebuilds the page, which replaces BagdeList. The
                    // next line indexes BagdeList again, so it scrolls to the new badge instance
                    // rather than the discarded one.
                    BagdeList[ActiveFilter].Tapped();
                    BagdeList[ActiveFilter].OnSelectAction?.Invoke();
                }
                else
                {
                    ActiveFilter++;
                    if (ActiveFilter >= BagdeList.Count)
                    {
                        ActiveFilter = 0;
                    }
                    BagdeList[ActiveFilter].Tapped();
                    BagdeList[ActiveFilter].OnSelectAction?.Invoke();
                }
            };

            // Long-press action for the controller-selected element. The check compares the exact
            // runtime type, so subclasses of ContractRowItem do not pass it.
            ButtonX = () =>
            {
                var controller = GameControllerArray.Get();
                if (controller != null && controller.GetType() == typeof(ContractRowItem))
                    ((ContractRowItem)controller).OnLongClick();
            };
        }

        /// <summary>
        /// Rebuilds the whole page for the current ActiveFilter. It is called from the page
        /// constructor and again from every badge tap, and each call makes a fresh list view, row
        /// collection and badge set.
        /// </summary>
        private void Constructor()
        {
            layout.Children.Clear();
            var refSwitch = new CustomListView(ListViewCachingStrategy.RecycleElement);
            refSwitch.SeparatorVisibility = SeparatorVisibility.None;
            refSwitch.RowHeight = 125;
            refSwitch.Footer = "";
            refSwitch.BackgroundColor = Theme.ContentColor;
            var obs = new System.Collections.ObjectModel.ObservableCollection<NewsRowItem>();
            List<NewsItem> list = LegacyCore.Model.News.GetNews().ToList();

            // This check runs before filtering, so it only fires when there is no news at all. In
            // that case no badges are built and BagdeList keeps its previous contents.
            if (list.Count == 0)
            {
                LayoutFactory.GetNothingYet(layout, "Nothing yet!");
                return;
            }

            // Reverses the order GetNews returned before filtering, so rows and row indices in
            // GameControllerArray follow that reversed order.
            list.Reverse();
            // Any ActiveFilter outside 0–5 matches no branch and leaves the list unfiltered.
            if (ActiveFilter == 0)
            {
                list = list.Where(x => x.Popular).ToList();
            }
            else if (ActiveFilter == 1)
            {
                list = list.Where(x => x.Type == NewsType.TRADE).ToList();
            }
            else if (ActiveFilter == 2)
            {
                list = list.Where(x => x.Type == NewsType.CONTRACT).ToList();
            }
            else if (ActiveFilter == 3)
            {
                list = list.Where(x => x.Type == NewsType.INJURY).ToList();
            }
            else if (ActiveFilter == 4)
            {
                list = list.Where(x => x.Type == NewsType.STAFF).ToList();
            }
            else if (ActiveFilter == 5)
            {
                list = list.Where(x => x.Type == NewsType.RETIREMENT).ToList();
            }

            foreach(var item in list)
            {
                // Item types not listed below keep an empty colour string.
                string typeColor = "";

                if (item.Type == NewsType.RETIREMENT)
                {
                    typeColor = "#33b5e5";
                }
                else if (item.Type == NewsType.TRADE)
                {
                    typeColor = "#00c851";
                }
                else if (item.Type == NewsType.CONTRACT)
                {
                    typeColor = "#ff3547";
                }
                else if (item.Type == NewsType.INJURY)
                {
                    typeColor = "#FF5722";
                }
                else if (item.Type == NewsType.STAFF)
                {
                    typeColor = Controller.GetHexString(Controller.GetColor(Motivation.DISAPPOINTED));
                }

                // NewsRowItem takes its values by position: logo, team colour hex, city, long
                // date, content, uppercased type, badge colour and id as a string. A news item
                // without a team gets the theme red and an empty city.
                var item2 = new NewsRowItem(new string[] { Controller.GetTeamLogo(item.Team, ImageSize.Medium, false),
                            item.Team != null ? Controller.GetHexString(Controller.GetPrimaryColor(item.Team)) : Controller.GetHexString(Controller.Theme.HLMRed),
                            item.Team != null ? item.Team.CityName : "", item.Date.ToLongDateString(), item.Content, item.Type.ToString().ToUpper(), typeColor, item.Id + "" });

                item2.ListView = refSwitch;
                // Long click and click both open the same detail page that a list tap opens. Each
                // converts the stored string id back to an int.
                item2.OnLongClick = () =>
                {
                    Click(Convert.ToInt32(item2.Id), item2.Type.ToUpper());
                };
                item2.OnClick = () =>
                {
                    Click(Convert.ToInt32(item2.Id), item2.Type.ToUpper());
                };
                obs.Add(item2);
            }

            // Badge captions in ActiveFilter order. Enum names are uppercased so they match both
            // the strings compared in Tapped and the type strings handled by Click.
            var LeagueDetails = new List<string>();
            LeagueDetails.Add("POPULAR");
            LeagueDetails.Add(NewsType.TRADE.ToString().ToUpper());
            LeagueDetails.Add(NewsType.CONTRACT.ToString().ToUpper());
            LeagueDetails.Add(NewsType.INJURY.ToString().ToUpper());
            LeagueDetails.Add(NewsType.STAFF.ToString().ToUpper());
            LeagueDetails.Add(NewsType.RETIREMENT.ToString().ToUpper());
            var z = 0;
            filterLayout.Children.Clear();
            
            BagdeList = new List<Badge>();
            foreach (string item in LeagueDetails)
            {
                var badge = new Badge();
                badge.Text = item;
                badge.FontSize = 13;
                badge.CornerRadius = 12;
                badge.Padding = new Thickness(10, 5);
                // Only the badge whose index equals ActiveFilter gets a background colour, which
                // marks the current filter.
                if(z == ActiveFilter)
                {
                    badge.BackgroundColor = Controller.PrimaryColorFromBackground(SportLeague.Instance.ActiveTeam, Controller.Theme.ContentColor);
                }
                // Maps the badge caption back to its filter index. A caption matching none of the
                // branches still triggers a rebuild with the filter unchanged.
                badge.Tapped = () =>
                {
                    if (badge.Text == "POPULAR")
                    {
                        SetFilter(0);
                    }
                    else if (badge.Text == "TRADE")
                    {
                        SetFilter(1);
                    }
                    else if (badge.Text == "CONTRACT")
                    {
                        SetFilter(2);
                    }
                    else if (badge.Text == "INJURY")
                    {
                        SetFilter(3);
                    }
                    else if (badge.Text == "STAFF")
                    {
                        SetFilter(4);
                    }
                    else if (badge.Text == "RETIREMENT")
                    {
                        SetFilter(5);
                    }
                    Constructor();
                };
                // Scrolls the filter strip so the selected badge is visible. Only the shoulder
                // handler calls this.
                badge.OnSelectAction = () =>
                {
                    sv.ScrollToAsync(badge, ScrollToPosition.MakeVisible, true);
                };
                BagdeList.Add(badge);
                filterLayout.Children.Add(badge);
                z++;
            }

            // List_ItemTapped is attached to the newly created list view, so each rebuild
            // subscribes once on a fresh control.
            refSwitch.ItemsSource = obs;
            refSwitch.ItemTemplate = GetTemplate();
            refSwitch.ItemTapped += List_ItemTapped;
            layout.Children.Add(refSwitch);

            // Each news row becomes a single-cell controller row, giving a vertical grid that
            // follows the displayed order. The first cell is only made active when there is at
            // least one row, because a filter can yield an empty list.
            GameControllerArray.ClearRows();
            foreach (var i in obs)
            {
                GameControllerArray.AddRow(new List<IGameController>() { i });
            }

            if (obs.Count > 0)
            {
                GameControllerArray.SetActive(0, 0);
            }
        }

        /// <summary>
        /// Stores the index and nothing else; the caller must call Constructor to apply the change.
        /// </summary>
        private void SetFilter(int filter)
        {
            ActiveFilter = filter;
        }

        /// <summary>
        /// Reads the type and id the row was built with and passes them to the shared Click
        /// routing. Convert.ToInt32 throws if the id string is not numeric.
        /// </summary>
        void List_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            NewsRowItem item = (NewsRowItem)e.Item;
            string type = item.Type;
            int id = Convert.ToInt32(item.Id);
            Click(id, type);
        }

        /// <summary>
        /// Interprets the id according to the type: a trade history id, a player id for CONTRACT
        /// and INJURY, a coach id for STAFF, and a value passed to Numbers for RETIREMENT. Any
        /// other type string opens nothing.
        /// </summary>
        private void Click(int id, string type)
        {
            if (type == "TRADE")
            {
                Controller.Push(new TradeHistory(id), true);
            }
            else if (type == "CONTRACT")
            {
                // When no player is found for the id, no page is pushed.
                var athlete = SportLeague.Instance.GetPlayer(id); 
                if (athlete != null)
                {
                    Controller.Push(new PlayerCard(athlete, true), true);
                }
            }
            else if (type == "INJURY")
            {
                var athlete = SportLeague.Instance.GetPlayer(id);
                if (athlete != null)
                {
                    Controller.Push(new PlayerCard(athlete, true), true);
                }
            }
            else if (type == "STAFF")
            {
                // The coach lookup is passed straight to CoachCard, with no null check.
                Controller.Push(new CoachCard(SportLeague.Instance.GetCoach(id)), true);
            }
            else if (type == "RETIREMENT")
            {
                Controller.Push(new Numbers(1, id), true);
            }
        }

        /// <summary>
        /// Builds the cell layout used for each row. Because the list view is created with
        /// RecycleElement, cells are reused, and all row-specific values come from bindings. The
        /// binding paths BorderColor, TeamColor, Logo, City, Date, Type, BadgeColor and Content
        /// must match properties on the items in ItemsSource.
        /// </summary>
        public DataTemplate GetTemplate()
        {
            return new DataTemplate(() =>
            {
                Frame cell = new Frame() { CornerRadius = 0 };
                cell.Margin = new Thickness(0, 5);
                cell.Padding = 5;
                cell.HasShadow = false;
                cell.BackgroundColor = Theme.ItemColor;
                cell.SetBinding(Frame.BorderColorProperty, "BorderColor");

                var cellStack = new StackLayout();
                cellStack.VerticalOptions = LayoutOptions.FillAndExpand;
                cellStack.BackgroundColor = Theme.ItemColor;
                cellStack.Orientation = StackOrientation.Vertical;
                cellStack.Spacing = 0;

                var cellStackTop = new StackLayout();
                cellStackTop.Orientation = StackOrientation.Horizontal;
                cellStackTop.HorizontalOptions = LayoutOptions.FillAndExpand;
                cellStackTop.VerticalOptions = LayoutOptions.Start;

                var colorStack = new StackLayout();
                colorStack.HorizontalOptions = LayoutOptions.Start;
                colorStack.VerticalOptions = LayoutOptions.Center;
                colorStack.HeightRequest = 50;
                colorStack.WidthRequest = 50;

                // A 40×40 frame with a corner radius of 20 draws a circle. Its yellow background
                // is replaced by the bound TeamColor once the binding resolves.
                var teamColor = new Frame() { HasShadow = false };
                teamColor.HeightRequest = 40;
                teamColor.WidthRequest = 40;
                teamColor.Padding = 0;
                teamColor.CornerRadius = 20;
                teamColor.BackgroundColor = Color.Yellow;
                teamColor.HorizontalOptions = LayoutOptions.Center;
                teamColor.VerticalOptions = LayoutOptions.CenterAndExpand;
                teamColor.SetBinding(Frame.BackgroundColorProperty, "TeamColor");

                var teamLogo = new Image { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, Aspect = Aspect.AspectFit };
                teamLogo.SetBinding(Image.SourceProperty, "Logo");
                teamLogo.HeightRequest = 25;
                teamLogo.WidthRequest = 25;
                teamColor.Content = teamLogo;
                colorStack.Children.Add(teamColor);

                var textStackTop = new StackLayout();
                textStackTop.Orientation = StackOrientation.Vertical;
                textStackTop.HorizontalOptions = LayoutOptions.StartAndExpand;
                textStackTop.Spacing = 0;
                textStackTop.VerticalOptions = LayoutOptions.CenterAndExpand;

                var label1 = new Label { FontAttributes = FontAttributes.Bold };
                label1.SetBinding(Label.TextProperty, "City");
                label1.FontSize = 15;
                label1.TextColor = Theme.MainTextColor;

                var label2 = new Label();
                label2.SetBinding(Label.TextProperty, "Date");
                label2.FontSize = 12;
                label2.TextColor = Theme.MainTextColor;

                textStackTop.Children.Add(label1);
                textStackTop.Children.Add(label2);

                // The type badge on each row takes its caption from the row's type and its colour
                // from the per-type colour chosen in Constructor.
                var badge = new Badge();
                badge.TextColor = Color.White;
                badge.SetBinding(Badge.TextProperty, "Type");
                badge.SetBinding(Badge.BackgroundColorProperty, "BadgeColor");
                badge.HorizontalOptions = LayoutOptions.EndAndExpand;
                badge.VerticalOptions = LayoutOptions.CenterAndExpand;

                cellStackTop.Children.Add(colorStack);
                cellStackTop.Children.Add(textStackTop);
                cellStackTop.Children.Add(badge);

                var textStack = new StackLayout();
                textStack.HorizontalOptions = LayoutOptions.FillAndExpand;
                textStack.VerticalOptions = LayoutOptions.CenterAndExpand;
                textStack.Padding = new Thickness(10, 0, 0, 0);

                var label3 = new Label();
                label3.SetBinding(Label.TextProperty, "Content");
                label3.FontSize = 13;
                label3.TextColor = Theme.MainTextColor;

                textStack.Children.Add(label3);

                cellStack.Children.Add(cellStackTop);
                cellStack.Children.Add(textStack);

                // The frame is wrapped in a CustomViewCell because a list view template has to
                // return a cell, not a plain view.
                var vc = new CustomViewCell();
                cell.Content = cellStack;
                vc.View = cell;

                return vc;
            });
        }

        /// <summary>
        /// Page hook that applies the theme content colour to the root content.
        /// </summary>
        public override void SetColors()
        {
            mainContent.BackgroundColor = Theme.ContentColor;
        }

        /// <summary>
        /// Sets the page title and also passes it to Controller.SetTitle.
        /// </summary>
        public override void SetText()
        {
            Title = "News";
            Controller.SetTitle(Title);
        }

        /// <summary>
        /// The page has no images, gestures or toolbar items to set, so these hooks are left empty.
        /// </summary>
        public override void SetImages()
        {

        }

        public override void SetGestures()
        {

        }

        public override void SetToolbar()
        {

        }
    }
}
