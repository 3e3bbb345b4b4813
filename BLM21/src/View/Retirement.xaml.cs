/*
 * Builds the retirement screen: retired players who played for the user team, each with a
 * retire-number button unless that player already has a retired number, then short preview lists
 * of retired players, retired coaches and reorienting coaches, each with a link to its full list.
 * The constructor fills every section first and only then calls SetGameController, which reads the
 * finished layout to build the focus grid, so that call must stay last. SetPage builds an uncapped
 * list and pushes it in a GenericView. The list builders store their result in the matching list
 * property and set the IsSkater and IsReorientation flags that ChangeListConfiguration checks. Row
 * presses turn the rank column back into a list index, look up the id and open a player, coach or
 * scout card.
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

namespace BLM21.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Retirement : HLMPage
    {
        #region Variables
        /// <summary>
        /// Last retired-player list built by SetSkaters, either the preview or a full list; the
        /// thumbstick's sideways scrolling and the focus grid both use it.
        /// </summary>
        DataListView SkaterListview { get; set; }
        /// <summary>
        /// List shown on the current full page. SetPage and ChangeListConfiguration replace it, and
        /// the filter callbacks read it when they run, not when they are created.
        /// </summary>
        DataListView Listview { get; set; }
        /// <summary>
        /// Last list built by SetCoaches, used for sideways scrolling and in the focus grid.
        /// </summary>
        DataListView CoachListview { get; set; }
        /// <summary>
        /// Last list built by SetReorientation. It is stored even when that method returns null, so
        /// the focus grid and page 2 still get a list view.
        /// </summary>
        DataListView ReorientationListview { get; set; }
        /// <summary>
        /// Wrapper pushed by SetPage; ChangeListConfiguration adds a toolbar item to it and swaps
        /// its content.
        /// </summary>
        GenericView GenericView { get; set; }
        /// <summary>
        /// Position badges ALL, LW, C, RW, D, G. They are created once in the constructor with ALL
        /// active and are passed to the stats filter on page 3.
        /// </summary>
        List<Badge> Positions { get; set; }
        /// <summary>
        /// SetSkaters and SetCoaches set this to true and SetReorientation sets it to false;
        /// ChangeListConfiguration compares it with the goalie choice.
        /// </summary>
        bool IsSkater { get; set; }
        bool IsReorientation { get; set; }
        /// <summary>
        /// Index of the full page last opened through SetPage, from 0 to 3.
        /// </summary>
        int Page { get; set; }
        /// <summary>
        /// Team name chosen in the page 3 stats filter. It starts as All and changes only through
        /// UpdateSelectedTeam.
        /// </summary>
        string SelectedTeam { get; set; }
        /// <summary>
        /// Pairs of image and player from the played-for section, kept so OnAppearing can set each
        /// image again.
        /// </summary>
        List<(RoundImage, Athlete)> PlayerForList { get; set; }
        #endregion

        /// <summary>
        /// Calls the base constructor with true and builds the sections in a fixed order: the
        /// badges and the starting team filter before any list, the three lists, and the controller
        /// grid last, because it walks the containers and list views the earlier calls filled.
        /// </summary>
        public Retirement() : base(true)
        {
            InitializeComponent();

            // The three entries have indices 0, 1 and 2, which SetUniqueGestures maps to the
            // SetPage pages with the same numbers.
            bottomNav.AddPages("Players", "Coaches", "Reorientation");

            Render();

            Positions = LayoutFactory.SetBadgeList(new string[] { "ALL", "LW", "C", "RW", "D", "G" });
            Positions[0].SetActive(true);
            SelectedTeam = "All";

            SetPlayedForLayout();

            // The previews are capped at 5 rows each; the full lists come from SetPage, which
            // passes no cap.
            playercontainer.Children.Add(SetSkaters(5));
            coachcontainer.Children.Add(SetCoaches(5));

            // A null result means there are no reorienting coaches, so the heading and the
            // view-more link are hidden and no empty list is added.
            var listview = SetReorientation(5);
            if (listview != null)
                reorientationcontainer.Children.Add(listview);
            else
            {
                blockReorientation.IsVisible = false;
                reorientationViewMore.IsVisible = false;
            }

            SetGameController();
        }

        /// <summary>
        /// Maps game controller input on this page: the left stick scrolls, button X long-clicks a
        /// focused list row, and the focus grid is built row by row in screen order from the layout
        /// as built.
        /// </summary>
        private void SetGameController()
        {
            LeftThumbStick = new Action<float, float>((x, y) =>
            {
                // A strong horizontal push scrolls the list under the focused row sideways;
                // anything weaker scrolls the page vertically instead.
                if (Math.Abs(x) >= 0.5f)
                {
                    // The focused control; when none comes back, the sideways push does nothing.
                    IGameController control = GameControllerArray.Get();
                    if (control != null)
                    {
                        // The type must be RowItem exactly, so played-for rows, links and
                        // navigation labels never scroll sideways.
                        if (control.GetType() == typeof(RowItem))
                        {
                            RowItem rowItem = control as RowItem;
                            // Meta picks which list the focused row belongs to; values 0, 2 and 3
                            // map to skaters, coaches and reorientation, and other values do
                            // nothing.
                            if (rowItem.Meta == 0)
                            {
                                // Each list scrolls inside its own container by the stick's x
                                // value, so a push of 0.8 moves the list further than one of 0.5.
                                LayoutFactory.ScrollViewScrollX(SkaterListview, playercontainer, x);
                            }
                            else if (rowItem.Meta == 2)
                            {
                                LayoutFactory.ScrollViewScrollX(CoachListview, coachcontainer, x);
                            }
                            else if (rowItem.Meta == 3)
                            {
                                LayoutFactory.ScrollViewScrollX(ReorientationListview, reorientationcontainer, x);
                            }
                        }
                    }
                }
                else
                {
                    // Pushes weaker than 0.5 sideways, including purely vertical ones, scroll the
                    // whole page by the stick's y value.
                    LayoutFactory.ScrollViewScroll(sv, svstk, y);
                }
            });

            // Button X acts only when a list row has focus and calls that row's long-click
            // handler; other focused controls ignore it.
            ButtonX = new Action(() =>
            {
                IGameController control = GameControllerArray.Get();
                if (control != null)
                {
                    if (control.GetType() == typeof(RowItem))
                    {
                        RowItem rowItem = control as RowItem;
                        rowItem.OnLongClick();
                    }
                }
            });

            GameControllerArray.ScrollView = sv;
            // Rows are added in the same order as on screen, so the controller moves top to bottom
            // through played-for players, the three lists with their view-more links, then the
            // bottom navigation.
            if (playedForContainer.IsVisible)
            {
                foreach (GenericGameController child in playedForContainer.Children)
                {
                    // Each played-for row is Frame > StackLayout > first child StackLayout, and
                    // its last child is the retire button when one was added; this path must match
                    // the layout built in SetPlayedForLayout or the cast fails.
                    Xamarin.Forms.View last = (((child.Content as Frame).Content as StackLayout).Children[0] as StackLayout).Children.Last();
                    // Only an exact CustomButton type counts. Rows that have it get two cells, the
                    // row first and then its retire button; other rows get the row alone.
                    if(last.GetType() == typeof(CustomButton))
                        GameControllerArray.AddRow(new List<IGameController> { child, last as CustomButton });
                    else
                        GameControllerArray.AddRow(new List<IGameController> { child });
                }
            }
            // The three list views exist even when a section is empty or hidden, because each
            // builder returns or stores a list in every case.
            GameControllerArray.AddListview(SkaterListview, false);
            GameControllerArray.AddRow(new List<IGameController> { playerViewMore });

            GameControllerArray.AddListview(CoachListview, false);
            GameControllerArray.AddRow(new List<IGameController> { coachViewMore });

            GameControllerArray.AddListview(ReorientationListview, false);
            GameControllerArray.AddRow(new List<IGameController> { reorientationViewMore });

            // The last grid row holds the three bottom navigation labels side by side, in page
            // order 0, 1 and 2.
            GameControllerArray.AddRow(new List<IGameController> { bottomNav.GetLabel(0), bottomNav.GetLabel(1), bottomNav.GetLabel(2) });

            // Focus starts at row 0, which is the first played-for player when that section
            // exists, otherwise the first row of the skater list.
            GameControllerArray.SetActive(0, 0);
        }

        /// <summary>
        /// Builds one framed row for each retired player who played for the user team. Each frame
        /// is wrapped in a GenericGameController whose callbacks draw a border on focus, clear it
        /// when focus leaves, and open the player card.
        /// </summary>
        private void SetPlayedForLayout()
        {
            PlayerForList = new List<(RoundImage, Athlete)>();
            // Only retired players who played for the user team are listed, highest peak overall
            // first; with none, the whole section is hidden.
            var players = UserTeam.GetPlayedFor(SportLeague.Instance.Retired).OrderByDescending(x => x.MaxOverall).ToList();
            if (players.Count > 0)
            {
                blockPlayedFor.Text = "Played for " + UserTeam.City;
                foreach (var player in players)
                {
                    // GetTeam may return null; the image then falls back to the first league.
                    var team = player.GetTeam();
                    // No border colour is set here; only the focus callbacks set it.
                    var frame = new Frame { Padding = 0, Margin = 0, CornerRadius = 0, HasShadow = false };
                    var mainContainer = new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                        BackgroundColor = Controller.Theme.ItemColor,
                        Spacing = 0
                    };
                    // This horizontal stack is added first to mainContainer, so it is the
                    // Children[0] that SetGameController walks, and its last child must stay the
                    // retire button.
                    var container = new StackLayout { Orientation = StackOrientation.Horizontal, Margin = new Thickness(5), Spacing = 10 };
                    var image = new RoundImage();
                    // A player with no team uses the first league for the image.
                    if (team == null)
                        image.SetPlayer(player, SportLeague.Instance.Leagues[0]);
                    else
                        image.SetPlayer(player, team);
                    image.HeightRequest = 50;
                    image.WidthRequest = 50;
                    image.VerticalOptions = LayoutOptions.StartAndExpand;
                    image.HorizontalOptions = LayoutOptions.Fill;

                    // Images are kept with their player so OnAppearing can refresh them after
                    // returning from another page.
                    PlayerForList.Add((image, player));

                    StackLayout container2 = new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                        Spacing = 5
                    };
                    container.Children.Add(image);
                    container.Children.Add(container2);

                    // The number shown and retired is the one worn for the user's team when
                    // recorded, falling back to the favorite number otherwise.
                    int number = player.FavoriteNumber;
                    // Example: with numbers recorded for teams 3 and 5 and a user team id of 5,
                    // the number worn for team 5 is used. The Count check comes first because
                    // First throws when nothing matches.
                    if (player.Numbers.Count(x => x.team == UserTeam.Id) > 0)
                        number = player.Numbers.First(x => x.team == UserTeam.Id).number;
                    var labelName = new Label { FontSize = 18, FontAttributes = FontAttributes.Bold, TextColor = Theme.MainTextColor, Text = player.FirstName + " " + player.LastName + " #" + number };
                    // Only the user team's regular-season stats are summed, so two rows of 60 and
                    // 70 games show 130GP, with points added the same way.
                    var bgStats = player.GetStats(UserTeam, StatType.Regular);
                    var labelStats = new Label
                    {
                        FontSize = 13,
                        TextColor = Theme.LightTextColor,
                        Text = bgStats.Sum(x => x.GamePlayed) + "GP - " + bgStats.Sum(x => x.Points) + "P"
                    };
                    container2.Children.Add(labelName);
                    container2.Children.Add(labelStats);

                    // The background is the user team's primary colour against the item colour,
                    // and the text colour is picked from that same colour.
                    var retire = new CustomButton
                    {
                        Text = "RETIRE NUMBER",
                        BackgroundColor = Controller.PrimaryColorFromBackground(UserTeam, Theme.ItemColor),
                        TextColor = Controller.GetTextColor(Controller.PrimaryColorFromBackground(UserTeam, Theme.ItemColor)),
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.EndAndExpand
                    };
                    // The closure captures this loop pass's player, number and button, so each
                    // button retires its own row's number and hides only itself.
                    retire.OnClick = new Action(() =>
                    {
                        // On success the button hides so the same number cannot be retired twice
                        // from this row.
                        if (UserTeam.RetireNumber(player, number))
                        {
                            retire.IsVisible = false;
                            PopupNavigation.Instance.PushAsync(new Notification("Number " + number + " is now retired", NotificationType.Success));
                        }
                        else
                        {
                            List<CustomButton> buttons = LayoutFactory.GetButtons(new List<string> { "GO TO NUMBERS", "CANCEL" }, new List<bool> { false, true });

                            // Both buttons close the alert first; GO TO NUMBERS then pushes the
                            // Numbers page.
                            buttons[0].OnClick = new Action(() =>
                            {
                                PopupNavigation.Instance.PopAsync();
                                Controller.Push(new Numbers(1, -1));
                            });

                            buttons[1].OnClick = new Action(() =>
                            {
                                PopupNavigation.Instance.PopAsync();
                            });
                            string text = "The number " + number + " is already retired";
                            // The count plus one reaching the limit means this retirement would
                            // hit or pass it, so the limit message replaces the already-retired
                            // message.
                            if (UserTeam.RetiredNumbers.Count() + 1 >= SportLeague.Instance.MAX_RETIRED_NUMBERS)
                            {
                                // Example: with a limit of 10 and 9 numbers already retired, 9 + 1
                                // reaches 10 and this text is shown; with 5 retired, the
                                // already-retired text stays.
                                text = "You already have " + SportLeague.Instance.MAX_RETIRED_NUMBERS + " retired numbers";
                            }
                            PopupNavigation.Instance.PushAsync(new Alert(UserTeam, "Error", text, buttons, true));
                        }
                    });
                    // Players who already have a retired number with this team get no button,
                    // which also decides whether the controller row gets a second cell.
                    if (UserTeam.RetiredNumbers.Count(x => x.PlayerId == player.Id) > 0)
                        retire.IsVisible = false;
                    // The button is added as the last child whether it is visible or hidden, so
                    // SetGameController finds a CustomButton at the end of every played-for row.
                    container.Children.Add(retire);

                    var line = new StackLayout { BackgroundColor = Theme.SeparatorColor, HeightRequest = 1 };
                    mainContainer.Children.Add(container);
                    mainContainer.Children.Add(line);

                    // A touch tap on the row and a controller press open the same card, built with
                    // true as its second argument.
                    var tapGestureRecognizer = new TapGestureRecognizer();
                    tapGestureRecognizer.Tapped += (s, e) =>
                    {
                        Controller.Push(new PlayerCard(player, true));
                    };
                    mainContainer.GestureRecognizers.Add(tapGestureRecognizer);
                    frame.Content = mainContainer;

                    // The four callbacks are focus, which sets a border in the main text colour,
                    // unfocus, which makes the border transparent, and two more that each push the
                    // player card.
                    playedForContainer.Children.Add(new GenericGameController(frame, () =>
                    {
                        frame.BorderColor = Theme.MainTextColor;
                    }, () =>
                    {
                        frame.BorderColor = Color.Transparent;
                    }, () =>
                    {
                        Controller.Push(new PlayerCard(player, true));
                    }, () =>
                    {
                        Controller.Push(new PlayerCard(player, true));
                    }));
                }
            }
            else
            {
                // Hiding the container also makes SetGameController skip this section, so focus
                // row 0 becomes the first skater row.
                blockPlayedFor.IsVisible = false;
                playedForContainer.IsVisible = false;
            }
        }

        /// <summary>
        /// max of 0 means no limit; the constructor passes 5 for the preview and SetPage passes
        /// nothing for the full list.
        /// </summary>
        DataListView SetSkaters(int max = 0)
        {
            SetToolbar(true);
            SetToolbar();
            var content = new List<string[]>();
            var images = new List<string[]>();
            var ids = new List<int>();
            // Marks the skater list as current for ChangeListConfiguration, which rebuilds only
            // when the goalie choice differs.
            IsSkater = true;
            IsReorientation = false;
            var headers = new string[] { "", "NAME", "POS", "OVR", "GP", "P", "FG", "3F", "FT", "+/-" };
            // The rank written in column 0 starts at 1, and the press handlers subtract 1 from it
            // to get the row index.
            int count = 1;

            if (max == 0)
                max = SportLeague.Instance.Retired.Count();

            // Ranking is by regular-season universe points, ties broken by overall, then cut to
            // max entries.
            foreach (var player in SportLeague.Instance.Retired.OrderByDescending(x => x.CareerStats.Where(y => y.League == LeagueId.Universe && y.Type == StatType.Regular).Sum(y => y.Points)).ThenByDescending(x => x.Overall).Take(max))
            {
                // The same regular-season universe rows used for ranking are summed into one
                // PlayerStats for the totals shown.
                var playerBgStats = player.CareerStats.Where(x => x.Type == StatType.Regular && x.League == LeagueId.Universe).ToList();
                var bgStats = new BasketballLegacyManager.Model.PlayerStats();
                // Add returns the combined stats, which are cast back to this PlayerStats type
                // before use.
                bgStats = bgStats.Add(playerBgStats) as BasketballLegacyManager.Model.PlayerStats;
                content.Add(new string[]
                {
                        count.ToString(),
                        " " + player.ShortName,
                        player.GetShortPositionString(),
                        player.Overall.ToString(),
                        bgStats.GamePlayed.ToString(),
                        bgStats.Points.ToString(),
                        bgStats.FieldGoals.ToString(),
                        bgStats.ThreeFieldGoals.ToString(),
                        bgStats.FreeThrows.ToString(),
                        bgStats.FormattedPlusMinus
                });
                ids.Add(player.Id);
                // The images array must have one entry per column; only column 1 carries the team
                // logo, which the team filter in SetPage compares against.
                images.Add(new string[]
                {
                    "",
                    Controller.GetTeamLogo(player.GetTeam(), ImageSize.Small, false),
                    "", "", "", "", "", "", "", ""
                });
                count++;
            }
            // Ten widths and ten alignments, one for each header; the rank column has width 0.
            var listview = new DataListView(
                content,
                headers,
                Theme.RowColor,
                Theme.AlternateRowColor)
            {
                Width = new int[] { 0, Controller.GetListWidth(ListWidth.Name), Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.TripleStat), Controller.GetListWidth(ListWidth.DoubleStat) },
                TextAlignment = new TextAlignment[] { TextAlignment.Center, TextAlignment.Start, TextAlignment.Center,
                    TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, }
            };
            // Images and ids are set in the same order as the content rows, so id i belongs to row
            // i.
            listview.AddImages(images);
            listview.HeaderBackgroundColor = Controller.GetSecondaryColor(UserTeam);
            listview.SetId(ids);

            // Tap and long press both open the player card.
            listview.Press = new Action<object>((o) => { LongPress(o, listview); });
            listview.LongPress = new Action<object>((o) => { LongPress(o, listview); });

            // The ten information labels line up with the ten headers, column by column.
            listview.SetInformations(new List<string> { "", "Name", "Position", "Overall", "Games played", "Points", "Field goals", "Three field goals", "Free throw", "Plus-Minus" });
            listview.Build();

            // Each header click sorts by its own column, using an order kind that fits the
            // content: short name, text, plain number, or plus-minus for column 9.
            listview.AddHeaderClick(new Action(() => { listview.OrderBy(Order.ShortName, 1); }), 1);
            listview.AddHeaderClick(new Action(() => { listview.OrderBy(Order.Text, 2); }), 2);
            listview.AddHeaderClick(new Action(() => { listview.OrderBy(Order.Number, 3); }), 3);
            listview.AddHeaderClick(new Action(() => { listview.OrderBy(Order.Number, 4); }), 4);
            listview.AddHeaderClick(new Action(() => { listview.OrderBy(Order.Number, 5); }), 5);
            listview.AddHeaderClick(new Action(() => { listview.OrderBy(Order.Number, 6); }), 6);
            listview.AddHeaderClick(new Action(() => { listview.OrderBy(Order.Number, 7); }), 7);
            listview.AddHeaderClick(new Action(() => { listview.OrderBy(Order.Number, 8); }), 8);
            listview.AddHeaderClick(new Action(() => { listview.OrderBy(Order.PlusMinus, 9); }), 9);

            SkaterListview = listview;

            // An empty list is still returned and stored; only its container is hidden, and the
            // empty label is shown.
            if (content.Count == 0)
            {
                playercontainer.IsVisible = false;
                lblEmptyPlayer.IsVisible = true;
            }

            return listview;
        }

        /// <summary>
        /// Builds the reorienting coaches list with rank, name, age and a fixed Coach role, in the
        /// league's stored order and capped at max when max is above 0.
        /// </summary>
        DataListView SetReorientation(int max = 0)
        {
            SetToolbar(false);
            SetToolbar();
            IsReorientation = true;
            IsSkater = false;
            var content = new List<string[]>();
            var ids = new List<int>();
            var headers = new string[] { "", "NAME", "AGE", "ROLE" };

            if (max == 0)
                max = SportLeague.Instance.ReorientingCoaches.Count;

            int count = 1;

            // When no cap is given, max equals the count, so Take keeps every entry.
            foreach (var coach in SportLeague.Instance.ReorientingCoaches.Take(max))
            {
                content.Add(new string[]
                {
                        count.ToString(),
                        " " + coach.ShortName,
                        coach.Age.ToString(),
                        "Coach"
                });
                // Ids here can be below zero, and LongPressReorientation reads that sign to choose
                // between a scout card and a coach card.
                ids.Add(coach.Id);
                count++;
            }

            var listview = new DataListView(content, headers, Theme.RowColor, Theme.AlternateRowColor)
            {
                Width = new int[] { 0, Controller.GetListWidth(ListWidth.Name), Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.Name) },
                TextAlignment = new TextAlignment[] { TextAlignment.Center, TextAlignment.Start, TextAlignment.Center, TextAlignment.Center }
            };
            listview.SetId(ids);
            listview.HeaderBackgroundColor = Controller.GetSecondaryColor(UserTeam);

            // Press and long press both go to LongPressReorientation, so tapping and holding act
            // the same.
            listview.Press = new Action<object>((o) => { LongPressReorientation(o, listview); });
            listview.LongPress = new Action<object>((o) => { LongPressReorientation(o, listview); });

            listview.Build();

            listview.AddHeaderClick(new Action(() => { listview.OrderBy(Order.ShortName, 1); }), 1);
            listview.AddHeaderClick(new Action(() => { listview.OrderBy(Order.Number, 2); }), 2);
            listview.AddHeaderClick(new Action(() => { listview.OrderBy(Order.Text, 3); }), 3);
            // The reorientation list starts sorted by name, unlike the others which keep their
            // built ranking.
            listview.OrderBy(Order.ShortName, 1);

            ReorientationListview = listview;

            // Returning null when there are no reorienting coaches tells the constructor to hide
            // the whole section; the list view is still stored in ReorientationListview and handed
            // to the controller grid.
            return content.Count > 0 ? listview : null;
        }

        /// <summary>
        /// Opens a full list in a GenericView over this page: 0 is players with a position, team
        /// and name filter, 1 is coaches, 2 is reorientation, and 3 is players with the shared
        /// stats filter. Any other value only stores Page.
        /// </summary>
        void SetPage(int page)
        {
            Page = page;
            if (Page == 0)
            {
                // With no cap, every retired player is listed.
                Listview = SetSkaters();
                var filter = new FilterBottomSheet(Controller.GetPrimaryColor(UserTeam));
                // Teams are sorted by city once; the dropdown options and the apply handler both
                // index this same list, so the two stay in step.
                var teams = SportLeague.Instance.TeamList.OrderBy(x => x.CityName).ToList();
                var options = new List<string>();
                options.Add("All");
                foreach(var item in teams)
                {
                    options.Add(item.CityName);
                }
                string teamId = "Team";
                string positionId = "Position";

                var position = Enum<Position>.ToStrings(false);
                position.Insert(0, "ALL");
                // Badge 0 is ALL and indices 1 to 5 form the group of specific positions it works
                // against.
                filter.AddBadgeRow(positionId, position, 0, new List<int[]> { new int[] { 1, 2, 3, 4, 5 } });
                // The dropdown starts on All, the first option.
                filter.AddDropDown(teamId, options, options[0]);
                filter.AddSearchBar();
                // Clearing puts the dropdown back to All, empties the search and resets the
                // position badges around badge 0; the list itself is filtered only on apply.
                filter.OnClear = new Action(() =>
                {
                    filter.GetDropDown(teamId).SetSelectedIndex(0);
                    filter.GetSearchBar().Text = "";
                    filter.ClearBadge(positionId, 0);
                });

                filter.OnApply = new Action(() =>
                {
                    var teamFilter = filter.GetDropDown(teamId);
                    var search = filter.GetSearchBar();
                    var positionsSelected = filter.GetBadges(positionId);
                    var positionCriteria = new List<Predicate<RowItem>>();
                    // With ALL active every row passes the position test; otherwise a row passes
                    // if its position column equals any active badge.
                    if (positionsSelected[0].Active)
                    {
                        positionCriteria.Add(x => true);
                    }
                    else
                    {
                        // Each active badge adds a test that column 2, the position text, equals
                        // that badge, so with LW and C active, rows of either position pass.
                        foreach (var pos in positionsSelected)
                        {
                            if (pos.Active)
                                positionCriteria.Add(x => x.Text[2] == pos.Text);
                        }
                    }

                    var teamCriteria = new List<Predicate<RowItem>>();
                    // Example: with the options All, A and B, choosing B gives index 2, which maps
                    // to teams[1] below.
                    if (teamFilter.SelectedIndex == 0)
                    {
                        teamCriteria.Add(x => true);
                    }
                    else
                    {
                        // Dropdown index 0 is All, so team options are offset by one from the
                        // sorted team list.
                        var selectedTeam = teams.ToList()[teamFilter.SelectedIndex - 1];
                        // Rows are matched to a team by comparing the logo path, since the rows
                        // hold no team id.
                        teamCriteria.Add(x => x.Images[1] == Controller.GetTeamLogo(selectedTeam, ImageSize.Small, false));
                    }

                    var searchCriteria = new List<Predicate<RowItem>>();
                    if (!search.IsEmpty())
                    {
                        // The search matches a case-insensitive substring of the name column,
                        // which starts with a leading space.
                        searchCriteria.Add(x => x.Text[1].ToLower().Contains(search.Text.ToLower()));
                    }
                    else
                    {
                        searchCriteria.Add(x => true);
                    }

                    // A row must pass at least one predicate in each of the three groups.
                    Listview.FilterBy(x => positionCriteria.Any(y => y(x)) && teamCriteria.Any(y => y(x)) && searchCriteria.Any(y => y(x)));
                });

                // The list built above goes into the view before Build, and the filter popup is
                // pushed only when its toolbar item is tapped.
                GenericView = new GenericView("Retired Players", Listview, false);
                GenericView.AddToolbarItem("Filter", "icfilter.png",
                    async () => { await PopupNavigation.Instance.PushAsync(filter); });
                GenericView.Build();
                Controller.Push(GenericView);
            }
            else if (Page == 1)
            {
                // The coaches and reorientation pages add no filter toolbar item.
                Listview = SetCoaches();
                GenericView = new GenericView("Retired Coaches", Listview, false);
                GenericView.Build();
                Controller.Push(GenericView);
            }
            else if (Page == 2)
            {
                // SetReorientation returns null for an empty list, so the stored list view is used
                // instead and the page still opens.
                Listview = SetReorientation() ?? ReorientationListview;
                GenericView = new GenericView("Reorientation", Listview, false);
                GenericView.Build();
                Controller.Push(GenericView);
            }
            else if (Page == 3)
            {
                // Page 3 shows skaters with the shared stats filter, which can rebuild the list
                // through ChangeListConfiguration.
                Listview = SetSkaters();
                GenericView = new GenericView("Retired Players", Listview, false);
                // The bottom sheet is built on each tap, so it always receives the current
                // Listview, the Positions badges and SelectedTeam, and it reports back through
                // ChangeListConfiguration and UpdateSelectedTeam.
                GenericView.AddToolbarItem("Filter", "icfilter.png",
                    async () => { await PopupNavigation.Instance.PushAsync(new BottomSheet(LayoutFactory.GetPlayerStatsFilter(SportLeague.Instance.TeamList, Listview, new List<List<Badge>> { Positions }, ChangeListConfiguration, SelectedTeam, UpdateSelectedTeam))); });
                GenericView.Build();
                Controller.Push(GenericView);
            }
        }

        /// <summary>
        /// Maps a pressed row back to a retired player. For example, a row whose rank text is 3
        /// gives index 2, and the id stored at index 2 is looked up among the retired players.
        /// </summary>
        void ListView_ItemTapped(object o, DataListView listview)
        {
            // The row's first column holds the 1-based rank written at build time, so subtracting
            // one gives the index passed to GetId; this relies on column 0 being that count and
            // not some other text.
            int position = Convert.ToInt32(((IOnClick)o).Text) - 1;
            int id = listview.GetId(position);
            var player = SportLeague.Instance.GetRetired(id);
            Controller.Push(new PlayerCard(player, true));
        }

        /// <summary>
        /// Does the same lookup as ListView_ItemTapped; both Press and LongPress of the skater list
        /// call this method.
        /// </summary>
        void LongPress(object o, DataListView listview)
        {
            int position = Convert.ToInt32(((IOnClick)o).Text) - 1;
            int id = listview.GetId(position);
            var player = SportLeague.Instance.GetRetired(id);
            Controller.Push(new PlayerCard(player, true));
        }

        /// <summary>
        /// Opens the retired coach's card using the same rank-to-index lookup, looking the coach up
        /// among retired coaches.
        /// </summary>
        void LongPressCoach(object o, DataListView listview)
        {
            int position = Convert.ToInt32(((IOnClick)o).Text) - 1;
            int id = listview.GetId(position);
            var coach = SportLeague.Instance.GetRetiredCoach(id);
            Controller.Push(new CoachCard(coach));
        }

        /// <summary>
        /// Uses the rank in column 0 minus one as the index, like the other handlers, and the sign
        /// of the id then picks the card.
        /// </summary>
        void LongPressReorientation(object o, DataListView listview)
        {
            int position = Convert.ToInt32(((IOnClick)o).Text) - 1;
            int id = listview.GetId(position);
            // Reorientation ids below zero denote scouts: the scout id is the negated value, so -7
            // opens scout 7, while zero or above opens a coach.
            if(id < 0)
            {
                Controller.Push(new ScoutCard(SportLeague.Instance.GetScout(id * -1)));
            }
            else
            {
                var coach = SportLeague.Instance.GetCoach(id);
                Controller.Push(new CoachCard(coach));
            }
        }

        /// <summary>
        /// Handles a tap in the coaches list. It looks the coach up with GetRetiredCoach, like
        /// LongPressCoach, so a tap and a long press open the same card.
        /// </summary>
        void ListView_ItemTappedCoach(object o, DataListView listview)
        {
            int position = Convert.ToInt32(((IOnClick)o).Text) - 1;
            int id = listview.GetId(position);
            var player = SportLeague.Instance.GetRetiredCoach(id);
            Controller.Push(new CoachCard(player));
        }

        /// <summary>
        /// Builds the retired coaches list, ranked by regular-season head-coach wins and capped at
        /// max when max is above 0.
        /// </summary>
        DataListView SetCoaches(int max = 0)
        {
            SetToolbar(false);
            SetToolbar();
            var content = new List<string[]>();
            var images = new List<string[]>();
            var ids = new List<int>();
            IsSkater = true;
            // Seven headers, matched by seven widths, seven alignments, seven information labels
            // and seven image entries in each row.
            var headers = new string[] { "", "NAME", "AGE", "G", "W", "L", "W%" };

            if (max == 0)
                max = SportLeague.Instance.RetiredCoaches.Count();

            // Coaches are ranked by regular-season head-coach wins; the same rows feed the totals
            // shown.
            var list = SportLeague.Instance.RetiredCoaches.OrderByDescending(x => x.Stats.Where(y => y.Type == StatType.Regular && (y as CoachStats).Role == CoachingRole.HeadCoach).Sum(y => (y as CoachStats).Win)).Take(max);

            int count = 1;
            foreach (var coach in list)
            {
                // Only regular-season rows where the coach was head coach count toward the games,
                // wins and losses shown, the same filter used for ranking.
                var playerBgStats = coach.Stats.Where(x => x.Type == StatType.Regular && (x as CoachStats).Role == CoachingRole.HeadCoach).ToList();
                // The empty seed stats are combined with the filtered rows so coaches with no
                // head-coach seasons still show zero totals.
                var bgStats = new CoachStats(LeagueId.Universe, 0, StatType.Regular, 0, (CoachingRole)coach.GetEmployedRole());
                bgStats = bgStats.Add(playerBgStats) as CoachStats;
                content.Add(new string[]
                {
                        count.ToString(),
                        " " + coach.ShortName,
                        coach.Age.ToString(),
                        bgStats.GamePlayed.ToString(),
                        bgStats.Win.ToString(),
                        bgStats.Loss.ToString(),
                        bgStats.FormattedWinPercentage
                });
                ids.Add(coach.Id);

                // The logo comes from the team the coach retired with.
                LegacyTeam team = SportLeague.Instance.GetTeam(coach.RetiredTeamId);
                // Only column 1 carries a logo, the same layout as the player list.
                images.Add(new string[]
                {
                    "",
                    Controller.GetTeamLogo(team, ImageSize.Small, false),
                    "", "", "", "", ""
                });
                count++;
            }
            var listview = new DataListView(content, headers, Theme.RowColor, Theme.AlternateRowColor)
            {
                Width = new int[] { 0, Controller.GetListWidth(ListWidth.Name), Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.DoubleStat) },
                TextAlignment = new TextAlignment[] { TextAlignment.Center, TextAlignment.Start, TextAlignment.Center,
                    TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center }
            };
            listview.AddImages(images);
            listview.HeaderBackgroundColor = Controller.GetSecondaryColor(UserTeam);
            listview.SetId(ids);
            listview.SetInformations(new List<string> { "", "Name", "Age", "Games played", "Wins", "Losses", "Win percentage" });

            // Tap and long press use different handlers here, but both look the coach up among
            // retired coaches and push a CoachCard.
            listview.Press = new Action<object>((o) => { ListView_ItemTappedCoach(o, listview); });
            listview.LongPress = new Action<object>((o) => { LongPressCoach(o, listview); });

            listview.Build();

            listview.AddHeaderClick(new Action(() => { listview.OrderBy(Order.ShortName, 1); }), 1);
            listview.AddHeaderClick(new Action(() => { listview.OrderBy(Order.Number, 2); }), 2);
            listview.AddHeaderClick(new Action(() => { listview.OrderBy(Order.Number, 3); }), 3);
            listview.AddHeaderClick(new Action(() => { listview.OrderBy(Order.Number, 4); }), 4);
            listview.AddHeaderClick(new Action(() => { listview.OrderBy(Order.Number, 5); }), 5);
            // Column 6 holds the formatted win percentage and sorts with the Float order; columns
            // 2 to 5 sort as Number.
            listview.AddHeaderClick(new Action(() => { listview.OrderBy(Order.Float, 6); }), 6);

            CoachListview = listview;

            if (content.Count == 0)
            {
                coachcontainer.IsVisible = false;
                lblEmptyCoaches.IsVisible = true;
            }

            return listview;
        }

        /// <summary>
        /// The list is rebuilt only when the goalie choice differs from the current IsSkater state;
        /// the filter button is then re-added and the view swapped to the current list.
        /// </summary>
        DataListView ChangeListConfiguration(bool goalie, int from)
        {
            // Example: on the skater list, where IsSkater is true, choosing goalies rebuilds the
            // list, while choosing skaters keeps the current one.
            if (goalie)
            {
                if (IsSkater)
                    Listview = SetSkaters();
            }
            else
            {
                if (!IsSkater)
                    Listview = SetSkaters();
            }
            GenericView.AddToolbarItem("Filter", "icfilter.png",
                async () => { await PopupNavigation.Instance.PushAsync(new BottomSheet(LayoutFactory.GetPlayerStatsFilter(SportLeague.Instance.TeamList, Listview, new List<List<Badge>> { Positions }, ChangeListConfiguration, SelectedTeam, UpdateSelectedTeam))); });
            GenericView.UpdateView(Listview);

            // Returns whichever list is now shown, whether rebuilt or unchanged.
            return Listview;
        }

        /// <summary>
        /// Applies theme colours: the three view-more links use the user team's primary colour
        /// against the content background, and the empty-list labels use the item and main text
        /// colours.
        /// </summary>
        public override void SetColors()
        {
            stk.BackgroundColor = Theme.ContentColor;

            // None of the navigation entries is shown as selected on this page.
            bottomNav.SetAllInactive();
            coachViewMore.TextColor = Controller.PrimaryColorFromBackground(UserTeam, Theme.ContentColor);
            playerViewMore.TextColor = Controller.PrimaryColorFromBackground(UserTeam, Theme.ContentColor);
            reorientationViewMore.TextColor = Controller.PrimaryColorFromBackground(UserTeam, Theme.ContentColor);
            lblEmptyPlayer.BackgroundColor = Theme.ItemColor;
            lblEmptyPlayer.TextColor = Theme.MainTextColor;
            lblEmptyCoaches.BackgroundColor = Theme.ItemColor;
            lblEmptyCoaches.TextColor = Theme.MainTextColor;
        }

        /// <summary>
        /// Sets the page title and passes the same text to the shared title display.
        /// </summary>
        public override void SetText()
        {
            Title = "Retirement";
            Controller.SetTitle(Title);
        }

        public override void SetImages()
        {
        }

        public override void SetGestures()
        {
        }

        /// <summary>
        /// Callback from the stats filter; the next time the filter opens, it starts from the
        /// stored team.
        /// </summary>
        void UpdateSelectedTeam(string team)
        {
            SelectedTeam = team;
        }

        /// <summary>
        /// The parameterless override calls the bool overload with true.
        /// </summary>
        public override void SetToolbar()
        {
            SetToolbar(true);
        }

        void SetToolbar(bool players)
        {
        }

        /// <summary>
        /// Runs the base gestures first, then wires navigation entries 0 to 2 and the three
        /// view-more links to SetPage with the matching page number.
        /// </summary>
        public override void SetUniqueGestures()
        {
            base.SetUniqueGestures();

            bottomNav.SetOnClick(0, () => { SetPage(0); }, false);
            bottomNav.SetOnClick(1, () => { SetPage(1); }, false);
            bottomNav.SetOnClick(2, () => { SetPage(2); }, false);
            // Each view-more link opens the same full list as the matching bottom navigation
            // entry.
            playerViewMore.OnClick = new Action(async () => { SetPage(0); });
            coachViewMore.OnClick = new Action(async () => { SetPage(1); });
            reorientationViewMore.OnClick = new Action(async () => { SetPage(2); });
        }

        /// <summary>
        /// Player images are set again each time the page shows, so team changes made elsewhere
        /// appear here.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // PlayerForList is null only until SetPlayedForLayout runs; after that it may be
            // empty, and the loop then does nothing.
            if(PlayerForList != null)
            {
                foreach(var (image, player) in PlayerForList)
                {
                    var team = player.GetTeam();
                    // Uses the same fallback as when the row was built: a player with no team is
                    // shown with the first league.
                    if (team == null)
                        image.SetPlayer(player, SportLeague.Instance.Leagues[0]);
                    else
                        image.SetPlayer(player, team);
                }
            }
        }
    }
}
