/*
 * Builds and fills a single team's profile page. The page has a coloured header, an info frame
 * with contract status and a salary-cap bar, offense and defense rings, a championship count, the
 * five-position lineup, up to three years of draft picks, and coach and history strips. The
 * constructor stores the team, builds the whole layout in code, renders, then fills each section
 * and sets up gamepad navigation last. The layout fields are shared state: InitializeComponent
 * creates them and every Set method writes into them, so none of those methods can run before it.
 * Navigation is a fixed grid of rows over the lineup cards and the two view-more links. The left
 * stick scrolls either the horizontal strips or the whole page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BasketballLegacyManager.Model;
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Renderer;
using BLM21.Visual;
using LegacyCore.Model;
using LegacyCore.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeamCard : HLMPage
    {
        /// <summary>
        /// The team shown on this card. It is assigned once in the constructor, before anything
        /// reads it. SetText expects a BasketballLegacyManager.Model.Team, because its `as` casts
        /// are dereferenced without a null check.
        /// </summary>
        LegacyTeam Team { get; set; }
        /// <summary>
        /// The list view scrolled sideways, together with stkStats, when the left stick is pushed
        /// horizontally.
        /// </summary>
        Renderer.DataListView Listview { get; set; }
        /// <summary>
        /// The list view scrolled sideways, together with stkCoaches, by the same horizontal stick
        /// input.
        /// </summary>
        Renderer.DataListView Coaches { get; set; }
        /// <summary>
        /// Passed to SetStats to choose between the full and the short history list.
        /// </summary>
        bool Full { get; set; }

        public TeamCard(LegacyTeam team) : base(true)
        {
            Team = team;
            // Must run before Render and the Set calls below, because every layout field they
            // write to is null until this creates it.
            InitializeComponent();
            Render();
            // The view-more link is only useful when there are more than ten stat rows.
            if (Team.StatsList.Count <= 10)
            {
                lblViewMore.IsVisible = false;
            }
            // Full is set to false before SetStats so the first render shows the short list.
            Full = false;
            SetStats(Full);
            SetCoaches();
            SetLineup();
            SetDraftPicks();
            // Runs last so the lineup cards and both view-more labels already hold their final
            // content and visibility when they are registered as navigation rows.
            SetGameController();
        }

        void SetGameController()
        {
            // Clearing the active item and the rows first keeps the grid from holding rows left
            // over from an earlier setup.
            GameControllerArray.ClearActive();
            GameControllerArray.ClearRows();
            // The handler receives the stick deflection on each axis. For example, x = 0.6 and y =
            // 0.9 scrolls the three strips sideways and ignores y entirely, while x = 0.3 and y =
            // 0.9 scrolls the page.
            LeftThumbStick = (x, y) =>
            {
                // A horizontal deflection of at least half overrides the vertical one. When it
                // does, the stats, picks and coaches strips all scroll sideways together, and the
                // page scrolls vertically only when the stick is mostly vertical.
                if (Math.Abs(x) >= .5f)
                {
                    LayoutFactory.ScrollViewScrollX(Listview, stkStats, x);
                    LayoutFactory.ScrollViewScrollX(svPicks, stkPicks, x);
                    LayoutFactory.ScrollViewScrollX(Coaches, stkCoaches, x);
                }
                else
                {
                    // Only y is passed, so a small sideways drift does not move the page.
                    LayoutFactory.ScrollViewScroll(sv, xLayout, y);
                }
            };
            // Acts on whichever item the navigation grid currently reports as active. Any item
            // other than a lineup card does nothing on this button.
            ButtonX = () =>
            {
                var item = GameControllerArray.Get();
                // This is an exact type match, so a subclass of LineupCard would not get the
                // long-press action.
                if (item.GetType() == typeof(Renderer.LineupCard))
                {
                    ((Renderer.LineupCard)item).LongPressedEvent();
                }
            };
            // Hands the navigation grid the same outer scroll view that the stick's vertical
            // branch scrolls.
            GameControllerArray.ScrollView = sv;
            // The row order is the navigation order: positions one to three, then four and five,
            // then the two view-more links.
            GameControllerArray.AddRow(new List<IGameController> { positionOne, positionTwo, positionThree });
            GameControllerArray.AddRow(new List<IGameController> { positionFour, positionFive });
            GameControllerArray.AddRow(new List<IGameController> { lblViewMoreLineup });
            GameControllerArray.AddRow(new List<IGameController> { lblViewMore });
            // This runs after the rows are added, so the first lineup slot is selected when the
            // page opens.
            GameControllerArray.SetActive(positionOne);
        }

        /// <summary>
        /// All three section headers get the team's secondary colour adjusted against the page
        /// content colour, so the headers look the same in each theme.
        /// </summary>
        public override void SetColors()
        {
            xLayout.BackgroundColor = Theme.ContentColor;
            stkStatsHeader.BackgroundColor = Controller.SecondaryColorFromBackground(Team, Theme.ContentColor);
            stkCoachesHeader.BackgroundColor = Controller.SecondaryColorFromBackground(Team, Theme.ContentColor);
            stkDraftPicksHeader.BackgroundColor = Controller.SecondaryColorFromBackground(Team, Theme.ContentColor);
            // The header text colours are derived from the header backgrounds, so they must be set
            // after those backgrounds.
            lblDraftPicksHeader.TextColor = Controller.GetTextColor(stkDraftPicksHeader.BackgroundColor);
            lblCoachesHeader.TextColor = Controller.GetTextColor(stkCoachesHeader.BackgroundColor);
            lblStatsHeader.TextColor = Controller.GetTextColor(stkStatsHeader.BackgroundColor);

            var primaryColor = Controller.GetPrimaryColor(Team);
            var secondaryColor = Controller.GetSecondaryColor(Team);
            // gridTopRow spans the header. stkRow sits in its second column and is coloured
            // separately below, giving a two-tone band behind the face image.
            gridTopRow.BackgroundColor = primaryColor;
            // When both team colours are the same, the complementary colour is used so the strip
            // still contrasts with the top row.
            stkRow.BackgroundColor = primaryColor == secondaryColor ? Controller.GetComplementaryColor(Team) : secondaryColor;
            sv.BackgroundColor = Theme.ContentColor;
            frameInfo.BackgroundColor = Theme.ItemColor;
            frameInfo.BorderColor = Theme.SeparatorColor;
            stkStats.BackgroundColor = Theme.ItemColor;
            frameRating.BackgroundColor = Theme.ItemColor;
            frameRating.BorderColor = Theme.SeparatorColor;
            frameAwards.BackgroundColor = Theme.ItemColor;
            frameAwards.BorderColor = Theme.SeparatorColor;
            frameLineup.BorderColor = Theme.SeparatorColor;
            frameLineup.BackgroundColor = Theme.ItemColor;
            lblName.TextColor = Theme.MainTextColor;
            lblDescription.TextColor = Theme.LightTextColor;
            lblRating.TextColor = Theme.MainTextColor;
            lblAwards.TextColor = Theme.MainTextColor;
            lblLineup.TextColor = Theme.MainTextColor;
            lblLegacy.TextColor = Theme.MainTextColor;
            descLegacy.TextColor = Theme.LightTextColor;
            frameStats.BackgroundColor = Theme.ItemColor;
            frameCoaches.BackgroundColor = Theme.ItemColor;
            frameDraftPicks.BackgroundColor = Theme.ItemColor;
            // The link colour is taken from the team's secondary colour against the frame
            // background. The frame backgrounds must be assigned before this.
            lblViewMore.TextColor = Controller.SecondaryColorFromBackground(Team, frameStats.BackgroundColor);
            lblViewMoreLineup.TextColor = Controller.SecondaryColorFromBackground(Team, frameLineup.BackgroundColor);
        }

        public override void SetText()
        {
            // The city name serves as the page title, the name passed on to the controller and the
            // large name label.
            Title = Team.CityName;
            Controller.SetTitle(Title);
            lblName.Text = Team.CityName;
            // Minor teams show no contract, status or style line.
            lblDescription.Text = Team.IsMinor ? "" : "Contracts: " + Team.NumberContract(false) + "/" + SportLeague.Instance.MaxContract + " | Status: " + Team.Status + " | Style: " + Team.PlayStyle;
            // The cap bar appears only when the salary cap is enabled and the team is not a minor
            // team. In every other case it is hidden.
            if (SportLeague.Instance.GameConfig.SalaryCap && !Team.IsMinor)
            {
                // The filled part of the bar uses the team's primary colour, adjusted against the
                // frame background it sits on.
                percentCap.InsideColor = Controller.PrimaryColorFromBackground(Team, Theme.ItemColor);
                percentCap.OutsideColor = Theme.PercentBarColor;
                // The float casts keep the division from truncating to zero. For example, CapSpend
                // 90 over a soft cap of 120 gives 0.75, so the bar shows 75. A team over the soft
                // cap gets a value above 100.
                percentCap.SetProgress(System.Convert.ToInt32((((float)Team.CapSpend / (float)SportLeague.Instance.SoftSalaryCap) * 100f)));
                // SoftSalaryCap must be nonzero. Dividing by zero gives infinity, or NaN for 0/0,
                // and Convert.ToInt32 throws OverflowException on either. Convert.ToInt32 also
                // rounds halves to even, so 74.5 shows as 74.
                percentCap.StartText = "Salary Cap";
                // Shows raw spend over the soft cap, for example "90/120", each formatted by
                // Conv.ToString.
                percentCap.EndText = LegacyCore.Utils.Conv.ToString(Team.CapSpend) + "/" + LegacyCore.Utils.Conv.ToString(SportLeague.Instance.SoftSalaryCap);

            }
            else
            {
                // Only the visibility changes, so the bar's progress and texts stay at their
                // defaults.
                percentCap.IsVisible = false;
            }
            // Ratings are on a 0 to 100 scale and the bars take a fraction, so an offense of 82
            // becomes 0.82.
            Offense.Percent = (Team as BasketballLegacyManager.Model.Team).Offense / 100f;
            Defense.Percent = (Team as BasketballLegacyManager.Model.Team).Defense / 100f;
            // The rings show these preformatted strings as their numbers, separately from the
            // fractional Percent that drives the arc.
            Offense.Number = (Team as BasketballLegacyManager.Model.Team).FormattedOffense;
            Defense.Number = (Team as BasketballLegacyManager.Model.Team).FormattedDefense;
            // Minor teams are counted against the minor-league trophy and the rest against the
            // main trophy.
            if (Team.IsMinor)
            {
                // The championship count is the number of times this team's Id appears in the
                // winner list. Repeated wins each count.
                lblLegacy.Text = ((SportLeague.Instance.TrophyManager as TrophyManager).MinorLegacyChampion).WinnerList.Count(x => x == Team.Id).ToString();
                // The trophy's name is shown under the count as its caption.
                descLegacy.Text = (SportLeague.Instance.TrophyManager as TrophyManager).MinorLegacyChampion.Name;
            }
            else
            {
                // Same count and caption as the minor branch, but read from the main legacy
                // trophy.
                lblLegacy.Text = ((SportLeague.Instance.TrophyManager as TrophyManager).LegacyChampion).WinnerList.Count(x => x == Team.Id).ToString();
                descLegacy.Text = (SportLeague.Instance.TrophyManager as TrophyManager).LegacyChampion.Name;
            }
        }

        /// <summary>
        /// Fills the five lineup cards from the team's starting five.
        /// </summary>
        void SetLineup()
        {
            // Each card is matched by the player's position index from 0 to 4, not by the player's
            // place in the starting five.
            var startingFive = (Team.LineUp as BasketballLegacyManager.Model.Lineup).GetStartingFive();
            // Null slots are skipped. If no starter has this position, SetPlayer receives null.
            positionOne.SetPlayer(startingFive.FirstOrDefault(x => x != null && x.GetPosition() == 0), 0);
            // If two starters share a position index, only the first one in starting-five order
            // appears, and the other is not shown anywhere on the card.
            positionTwo.SetPlayer(startingFive.FirstOrDefault(x => x != null && x.GetPosition() == 1), 0);
            positionThree.SetPlayer(startingFive.FirstOrDefault(x => x != null && x.GetPosition() == 2), 0);
            positionFour.SetPlayer(startingFive.FirstOrDefault(x => x != null && x.GetPosition() == 3), 0);
            positionFive.SetPlayer(startingFive.FirstOrDefault(x => x != null && x.GetPosition() == 4), 0);
        }

        /// <summary>
        /// Fills the draft-pick grid with a year label and round-one and round-two logo rows for
        /// three consecutive years. Logos are added without clearing the stacks first, and the
        /// constructor calls this once.
        /// </summary>
        void SetDraftPicks()
        {

            // Minor teams have no draft picks, so the whole frame is hidden.
            if (Team.IsMinor)
            {
                frameDraftPicks.IsVisible = false;
            }
            else
            {
                // The three header cells share the drawer-selected colour so they stand apart from
                // the year rows below.
                lblPicksYear.TextColor = Theme.MainTextColor;
                lblPicksYear.BackgroundColor = Theme.DrawerSelectedColor;
                lblPicksOne.TextColor = Theme.MainTextColor;
                lblPicksOne.BackgroundColor = Theme.DrawerSelectedColor;
                lblPicksTwo.TextColor = Theme.MainTextColor;
                lblPicksTwo.BackgroundColor = Theme.DrawerSelectedColor;
                // An empty PickList makes minYear 0. The three columns then read 0, 1 and 2, and
                // no logos are added.
                var minYear = Team.PickList.Count == 0 ? 0 : Team.PickList.Min(x => x.Year);
                // Picks are grouped into the earliest year and the two years after it. Picks from
                // any later year are not shown on this card.
                var pickOne = Team.PickList.Where(x => x.Year == minYear).ToList();
                // For example, picks in years 5, 6 and 8 give minYear 5. The columns read 5, 6 and
                // 7, so the year-7 row stays empty and the year-8 pick is not shown.
                var pickTwo = Team.PickList.Where(x => x.Year == minYear + 1).ToList();
                var pickThree = Team.PickList.Where(x => x.Year == minYear + 2).ToList();
                lblPicksYearContent.Text = minYear.ToString();
                lblPicksYearContent.FontSize = Theme.TextSize;
                lblPicksYearContent.TextColor = Theme.MainTextColor;
                lblPicksYearContent.BackgroundColor = Theme.RowColor;
                lblPicksYearContent2.Text = (minYear + 1).ToString();
                lblPicksYearContent2.FontSize = Theme.TextSize;
                lblPicksYearContent2.TextColor = Theme.MainTextColor;
                lblPicksYearContent2.BackgroundColor = Theme.RowColor;
                lblPicksYearContent3.Text = (minYear + 2).ToString();
                lblPicksYearContent3.FontSize = Theme.TextSize;
                lblPicksYearContent3.TextColor = Theme.MainTextColor;
                lblPicksYearContent3.BackgroundColor = Theme.RowColor;
                // The grid takes the row colour too, so gaps between cells match the year labels.
                gridDraftPicks.BackgroundColor = Theme.RowColor;
                foreach (var p in pickOne)
                {
                    // The logo is of the team that originally owned the pick, which is not
                    // necessarily this team.
                    var i = new Xamarin.Forms.Image()
                    {
                        HeightRequest = 20,
                        WidthRequest = 20,
                        Aspect = Aspect.AspectFit,
                        Source = Controller.GetTeamLogo(SportLeague.Instance.GetTeam(p.Original), ImageSize.Small, false)
                    };
                    // Only rounds 1 and 2 have a row. A pick from any other round is built but
                    // never added to the layout.
                    if (p.Round == 1)
                    {
                        // Each logo is added in PickList order, so several round-one picks in one
                        // year sit side by side in the same horizontal stack.
                        stkRoundOne.Children.Add(i);
                    }
                    else if (p.Round == 2)
                    {
                        stkRoundTwo.Children.Add(i);
                    }
                }
                // Same logo building as the first year, but it fills the second year's round
                // stacks.
                foreach (var p in pickTwo)
                {
                    var i = new Xamarin.Forms.Image()
                    {
                        HeightRequest = 20,
                        WidthRequest = 20,
                        Aspect = Aspect.AspectFit,
                        Source = Controller.GetTeamLogo(SportLeague.Instance.GetTeam(p.Original), ImageSize.Small, false)
                    };
                    if (p.Round == 1)
                    {
                        // The "2" stacks are the middle year row of the grid.
                        stkRoundOne2.Children.Add(i);
                    }
                    else if (p.Round == 2)
                    {
                        stkRoundTwo2.Children.Add(i);
                    }
                }
                // Same again for the third and last year shown, minYear + 2.
                foreach (var p in pickThree)
                {
                    var i = new Xamarin.Forms.Image()
                    {
                        HeightRequest = 20,
                        WidthRequest = 20,
                        Aspect = Aspect.AspectFit,
                        Source = Controller.GetTeamLogo(SportLeague.Instance.GetTeam(p.Original), ImageSize.Small, false)
                    };
                    if (p.Round == 1)
                    {
                        // The "3" stacks are the bottom year row of the grid.
                        stkRoundOne3.Children.Add(i);
                    }
                    else if (p.Round == 2)
                    {
                        stkRoundTwo3.Children.Add(i);
                    }
                }
            }
        }

        #region Layout

        /// <summary>
        /// The outer page scroller. It is the page's Content, the vertical target of the stick, and
        /// the scroll view given to the navigation grid.
        /// </summary>
        ScrollView sv;
        /// <summary>
        /// Holds the header stack and the content stack. It is passed with sv when the page
        /// scrolls, and SetColors colours it.
        /// </summary>
        StackLayout xLayout;
        StackLayout stkTop;
        Grid gridTopRow;
        /// <summary>
        /// Second column of the header grid. SetColors paints it with the secondary or
        /// complementary colour.
        /// </summary>
        StackLayout stkRow;
        /// <summary>
        /// Overlaid on the first column of the header grid, on top of gridTopRow.
        /// </summary>
        Image imgFace;
        Frame frameInfo;
        Label lblName;
        Image imgCountry;
        Label lblDescription;
        /// <summary>
        /// The salary-cap bar in the info frame. SetText hides it for minor teams and when the
        /// salary cap is off.
        /// </summary>
        PercentBar percentCap;
        Frame frameRating;
        Label lblRating;
        /// <summary>
        /// The offense ring. Its Percent is a fraction from 0 to 1, and its caption text is set at
        /// construction.
        /// </summary>
        CircularProgressBar Offense;
        CircularProgressBar Defense;
        AdRenderer adRenderer;
        Frame frameAwards;
        Label lblAwards;
        Grid gridAward;
        /// <summary>
        /// Shows the championship count as text, centred above descLegacy.
        /// </summary>
        Label lblLegacy;
        Label descLegacy;
        Frame frameLineup;
        Label lblLineup;
        Grid gridLineup;
        /// <summary>
        /// First lineup card, showing position index 0. It is in the first navigation row and is
        /// the item made active when the page opens.
        /// </summary>
        LineupCard positionOne;
        LineupCard positionTwo;
        LineupCard positionThree;
        LineupCard positionFour;
        LineupCard positionFive;
        /// <summary>
        /// The view-more link under the lineup. It is the third navigation row and its colour comes
        /// from the lineup frame.
        /// </summary>
        CustomLabel lblViewMoreLineup;
        Frame frameDraftPicks;
        StackLayout stkDraftPicksHeader;
        Label lblDraftPicksHeader;
        /// <summary>
        /// Horizontal scroller for the draft-pick grid. It is passed with its content, stkPicks, to
        /// the sideways scroll.
        /// </summary>
        ScrollView svPicks;
        StackLayout stkPicks;
        Grid gridDraftPicks;
        Label lblPicksYear;
        Label lblPicksOne;
        Label lblPicksTwo;
        Label lblPicksYearContent;
        /// <summary>
        /// Round-one logos for the earliest draft year. Fields ending in 2 and 3 are the next two
        /// years.
        /// </summary>
        StackLayout stkRoundOne;
        StackLayout stkRoundTwo;
        Label lblPicksYearContent2;
        StackLayout stkRoundOne2;
        StackLayout stkRoundTwo2;
        Label lblPicksYearContent3;
        StackLayout stkRoundOne3;
        StackLayout stkRoundTwo3;
        Frame frameCoaches;
        StackLayout stkCoachesHeader;
        Label lblCoachesHeader;
        /// <summary>
        /// Horizontal scroller that wraps stkCoaches.
        /// </summary>
        ScrollView svCoaches;
        StackLayout stkCoaches;
        Frame frameStats;
        StackLayout stkStatsHeader;
        Label lblStatsHeader;
        /// <summary>
        /// Horizontal scroller that wraps stkStats.
        /// </summary>
        ScrollView svStats;
        StackLayout stkStats;
        /// <summary>
        /// The history view-more link. The constructor hides it when there are ten or fewer stat
        /// rows, and it is the last navigation row.
        /// </summary>
        CustomLabel lblViewMore;

        /// <summary>
        /// The layout is built in code. Field names match those used by the display methods, and
        /// the order the frames are added is the order they appear on the page.
        /// </summary>
        private void InitializeComponent()
        {
            // Top row with the team's face
            stkRow = new StackLayout { BackgroundColor = Color.Black, HeightRequest = 200 };
            Grid.SetColumn(stkRow, 1);
            Grid.SetRow(stkRow, 0);

            var stkRowRight = new StackLayout { BackgroundColor = Color.White, HeightRequest = 200 };
            Grid.SetColumn(stkRowRight, 2);
            Grid.SetRow(stkRowRight, 0);

            gridTopRow = new Grid { ColumnSpacing = 0 };
            Grid.SetColumn(gridTopRow, 0);
            Grid.SetRow(gridTopRow, 0);
            gridTopRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridTopRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridTopRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridTopRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            gridTopRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            gridTopRow.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            gridTopRow.Children.Add(stkRow);
            gridTopRow.Children.Add(stkRowRight);

            imgFace = new Image
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 100,
                WidthRequest = 100
            };
            Grid.SetColumn(imgFace, 0);
            Grid.SetRow(imgFace, 0);

            var gridTop = new Grid();
            gridTop.Children.Add(gridTopRow);
            gridTop.Children.Add(imgFace);

            stkTop = new StackLayout { Orientation = StackOrientation.Vertical, HeightRequest = 200, Spacing = 0 };
            stkTop.Children.Add(gridTop);

            // Info
            lblName = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 22,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            imgCountry = new Image { Source = "", HeightRequest = 20, WidthRequest = 20, Aspect = Aspect.AspectFit };

            var stkName = new StackLayout { Orientation = StackOrientation.Horizontal };
            stkName.Children.Add(lblName);
            stkName.Children.Add(imgCountry);

            lblDescription = new Label { FontSize = 13, Margin = new Thickness(0, 0, 0, 5) };
            percentCap = new PercentBar();

            var stkInfo = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(10), Spacing = 0 };
            stkInfo.Children.Add(stkName);
            stkInfo.Children.Add(lblDescription);
            stkInfo.Children.Add(percentCap);

            frameInfo = new Frame { Margin = new Thickness(0), Padding = new Thickness(0), HasShadow = false, CornerRadius = 10, Content = stkInfo };

            // Rating
            lblRating = new Label { FontAttributes = FontAttributes.Bold, FontSize = 22, Text = "Rating" };

            Offense = new CircularProgressBar { HorizontalOptions = LayoutOptions.CenterAndExpand };
            Offense.SetValue(CircularProgressBar.TextProperty, "OFF");
            Defense = new CircularProgressBar { HorizontalOptions = LayoutOptions.CenterAndExpand };
            Defense.SetValue(CircularProgressBar.TextProperty, "DEF");

            var stkOffenseDefense = new StackLayout { Orientation = StackOrientation.Horizontal };
            stkOffenseDefense.Children.Add(Offense);
            stkOffenseDefense.Children.Add(Defense);

            var stkRating = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(10) };
            stkRating.Children.Add(lblRating);
            stkRating.Children.Add(stkOffenseDefense);

            frameRating = new Frame { Margin = new Thickness(0), Padding = new Thickness(0), HasShadow = false, CornerRadius = 10, Content = stkRating };

            adRenderer = new AdRenderer { Padding = new Thickness(-15) };

            // Awards
            lblAwards = new Label { FontAttributes = FontAttributes.Bold, FontSize = 22, Text = "Awards" };

            lblLegacy = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 20,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            descLegacy = new Label
            {
                FontSize = 11,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var stkLegacy = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand };
            Grid.SetColumn(stkLegacy, 0);
            Grid.SetRow(stkLegacy, 0);
            stkLegacy.Children.Add(lblLegacy);
            stkLegacy.Children.Add(descLegacy);

            gridAward = new Grid();
            gridAward.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridAward.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridAward.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridAward.Children.Add(stkLegacy);

            var stkAwards = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(10) };
            stkAwards.Children.Add(lblAwards);
            stkAwards.Children.Add(gridAward);

            frameAwards = new Frame { Margin = new Thickness(0), Padding = new Thickness(0), HasShadow = false, CornerRadius = 10, Content = stkAwards };

            // Lineup
            lblLineup = new Label { FontAttributes = FontAttributes.Bold, FontSize = 22, Text = "Lineup" };

            positionOne = new LineupCard();
            Grid.SetRow(positionOne, 0);
            Grid.SetColumn(positionOne, 0);
            positionTwo = new LineupCard();
            Grid.SetRow(positionTwo, 0);
            Grid.SetColumn(positionTwo, 1);
            positionThree = new LineupCard();
            Grid.SetRow(positionThree, 0);
            Grid.SetColumn(positionThree, 2);
            positionFour = new LineupCard();
            Grid.SetRow(positionFour, 1);
            Grid.SetColumn(positionFour, 0);
            positionFive = new LineupCard();
            Grid.SetRow(positionFive, 1);
            Grid.SetColumn(positionFive, 1);

            gridLineup = new Grid();
            gridLineup.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridLineup.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridLineup.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridLineup.Children.Add(positionOne);
            gridLineup.Children.Add(positionTwo);
            gridLineup.Children.Add(positionThree);
            gridLineup.Children.Add(positionFour);
            gridLineup.Children.Add(positionFive);

            lblViewMoreLineup = new CustomLabel
            {
                Text = "VIEW MORE",
                FontAttributes = FontAttributes.Bold,
                FontSize = 15,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                Padding = new Thickness(5)
            };

            var stkLineup = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(10) };
            stkLineup.Children.Add(lblLineup);
            stkLineup.Children.Add(gridLineup);
            stkLineup.Children.Add(lblViewMoreLineup);

            frameLineup = new Frame { Margin = new Thickness(0), Padding = new Thickness(0), HasShadow = false, CornerRadius = 10, Content = stkLineup };

            // Draft picks
            lblDraftPicksHeader = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 22,
                Text = "Draft Picks",
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            stkDraftPicksHeader = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(5) };
            stkDraftPicksHeader.Children.Add(lblDraftPicksHeader);

            gridDraftPicks = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
            gridDraftPicks.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            gridDraftPicks.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            gridDraftPicks.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            gridDraftPicks.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            Label CreatePicksLabel(int row, int column, string text)
            {
                var label = new Label
                {
                    Padding = new Thickness(5),
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = 13
                };
                if (text != null)
                {
                    label.FontAttributes = FontAttributes.Bold;
                    label.Text = text;
                }
                Grid.SetRow(label, row);
                Grid.SetColumn(label, column);
                gridDraftPicks.Children.Add(label);
                return label;
            }

            StackLayout CreateRoundStack(int row, int column)
            {
                var stack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(5),
                    Spacing = 3,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetRow(stack, row);
                Grid.SetColumn(stack, column);
                gridDraftPicks.Children.Add(stack);
                return stack;
            }

            lblPicksYear = CreatePicksLabel(0, 0, "DRAFT");
            lblPicksOne = CreatePicksLabel(0, 1, "ROUND 1");
            lblPicksTwo = CreatePicksLabel(0, 2, "ROUND 2");
            lblPicksYearContent = CreatePicksLabel(1, 0, null);
            stkRoundOne = CreateRoundStack(1, 1);
            stkRoundTwo = CreateRoundStack(1, 2);
            lblPicksYearContent2 = CreatePicksLabel(2, 0, null);
            stkRoundOne2 = CreateRoundStack(2, 1);
            stkRoundTwo2 = CreateRoundStack(2, 2);
            lblPicksYearContent3 = CreatePicksLabel(3, 0, null);
            stkRoundOne3 = CreateRoundStack(3, 1);
            stkRoundTwo3 = CreateRoundStack(3, 2);

            stkPicks = new StackLayout { Spacing = 0 };
            stkPicks.Children.Add(gridDraftPicks);

            svPicks = new ScrollView { Orientation = ScrollOrientation.Horizontal, Content = stkPicks };

            var stkDraftPicks = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(0), Margin = new Thickness(0), Spacing = 0 };
            stkDraftPicks.Children.Add(stkDraftPicksHeader);
            stkDraftPicks.Children.Add(svPicks);

            frameDraftPicks = new Frame { Margin = new Thickness(0), Padding = new Thickness(0), HasShadow = false, CornerRadius = 0, Content = stkDraftPicks };

            // Coaches
            lblCoachesHeader = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 22,
                Text = "Coaches",
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            stkCoachesHeader = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(5) };
            stkCoachesHeader.Children.Add(lblCoachesHeader);

            stkCoaches = new StackLayout();
            svCoaches = new ScrollView { Orientation = ScrollOrientation.Horizontal, Content = stkCoaches };

            var stkCoachesContent = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(0), Margin = new Thickness(0), Spacing = 0 };
            stkCoachesContent.Children.Add(stkCoachesHeader);
            stkCoachesContent.Children.Add(svCoaches);

            frameCoaches = new Frame
            {
                HasShadow = false,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                IsVisible = true,
                CornerRadius = 0,
                Content = stkCoachesContent
            };

            // History
            lblStatsHeader = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 22,
                TextColor = Color.White,
                Text = "History",
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            stkStatsHeader = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(5) };
            stkStatsHeader.Children.Add(lblStatsHeader);

            stkStats = new StackLayout();
            svStats = new ScrollView { Orientation = ScrollOrientation.Horizontal, Content = stkStats };

            lblViewMore = new CustomLabel
            {
                Text = "VIEW MORE",
                FontAttributes = FontAttributes.Bold,
                FontSize = 15,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                Padding = new Thickness(5)
            };

            var stkStatsContent = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(0), Margin = new Thickness(0), Spacing = 0 };
            stkStatsContent.Children.Add(stkStatsHeader);
            stkStatsContent.Children.Add(svStats);
            stkStatsContent.Children.Add(lblViewMore);

            frameStats = new Frame
            {
                HasShadow = false,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                IsVisible = true,
                CornerRadius = 0,
                Content = stkStatsContent
            };

            // Page
            var stkContent = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(15), Spacing = 20 };
            stkContent.Children.Add(frameInfo);
            stkContent.Children.Add(frameRating);
            stkContent.Children.Add(adRenderer);
            stkContent.Children.Add(frameAwards);
            stkContent.Children.Add(frameLineup);
            stkContent.Children.Add(frameDraftPicks);
            stkContent.Children.Add(frameCoaches);
            stkContent.Children.Add(frameStats);

            xLayout = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0 };
            xLayout.Children.Add(stkTop);
            xLayout.Children.Add(stkContent);

            sv = new ScrollView { Content = xLayout };

            Content = sv;
        }

        #endregion
    }
}
