/*
 * Builds the player card page entirely in code, with no XAML. InitializeComponent creates a header
 * where the face image overlays a row of coloured stripes, then a padded vertical stack of frames:
 * player info, injury, rating, an ad banner, a progression chart, awards, stats, jerseys and
 * history. That stack is wrapped in a ScrollView and set as the page Content. The fields keep
 * references to labels, badges and containers that are left empty here.
 */
using Firebase.Auth;
using Microcharts;
using Microcharts.Forms;
using BLM21.Visual;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CircularProgressBar = BLM21.Renderer.CircularProgressBar;

namespace BLM21.View
{
    public partial class PlayerCard : HLMPage
    {
        private ScrollView scrollView;
        private StackLayout xLayout;
        private StackLayout stkTop;
        /// <summary>
        /// Holds gridTopRow and imgFace in the same cell (0,0), so the face is drawn over the
        /// stripes.
        /// </summary>
        private Grid gridHeader;
        /// <summary>
        /// Star widths are 1:1:1:2:5, ten parts in all. Column 1 (black) and column 2 (white) each
        /// take 10% of the width, and the icons sit in column 4 (50%).
        /// </summary>
        private Grid gridTopRow;
        private StackLayout stkRow;
        private Image imgWatchList;
        private Image imgLogo;
        private Image imgFace;
        private StackLayout stkContent;
        private Frame framePlayerInfo;
        private Label lblName;
        private Image imgCountry;
        private Label lblDescription;
        private Label lblHeightWeight;
        private Label lblContract;
        private StackLayout separatorPlayerInfo;
        private Renderer.PotentialView potentialView;
        private Label lblPotentialDesc;
        private Renderer.Badge badgeInjury;
        private Label lblInjuryDesc;
        private Renderer.Badge badgeDiscipline;
        private Label lblDisciplineDesc;
        private Frame frameInjury;
        private Label lblInjury;
        private StackLayout stkInjury;
        private Frame frameRating;
        private Label lblRating;
        /// <summary>
        /// OVR, OFF and DEF rings shown side by side in the rating frame.
        /// </summary>
        private CircularProgressBar Overall;
        private CircularProgressBar Offense;
        private CircularProgressBar Defense;
        private Frame frameProgression;
        private Label lblProgression;
        private Label lblProgressOvr;
        private ChartView chartProgression;
        private Label lblProgressAge;
        private Frame frameAwards;
        private StackLayout stkAwardsHeader;
        private Label lblAwardsHeader;
        private StackLayout stkAwards;
        private Frame frameStats;
        private StackLayout stkStatsHeader;
        private Label lblStatsHeader;
        private Renderer.Badge badgeSeason;
        private Renderer.Badge badgePlayoffs;
        private Renderer.Badge badgeInternational;
        private StackLayout stkStats;
        private Frame frameNumbers;
        private Label lblNumbers;
        private StackLayout stkNumbers;
        private Frame frameHistory;
        private Label lblHistory;
        /// <summary>
        /// A tappable-style Badge despite the lbl prefix.
        /// </summary>
        private Renderer.Badge lblViewTradeHistory;
        /// <summary>
        /// A Grid with two Auto-width columns. No rows are defined here.
        /// </summary>
        private Grid stkHistory;

        public PlayerCard()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Children are built before their containers, and Content is assigned last.
        /// </summary>
        private void InitializeComponent()
        {
            // Header with face, watch list and team logo
            gridTopRow = new Grid { ColumnSpacing = 0 };
            gridTopRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridTopRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridTopRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridTopRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            gridTopRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            gridTopRow.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            stkRow = new StackLayout { BackgroundColor = Color.Black, HeightRequest = 200 };
            gridTopRow.Children.Add(stkRow, 1, 0);

            var whiteStripe = new StackLayout { BackgroundColor = Color.White, HeightRequest = 200 };
            gridTopRow.Children.Add(whiteStripe, 2, 0);

            imgWatchList = new Image { HeightRequest = 30, WidthRequest = 30, Aspect = Aspect.AspectFit };
            imgLogo = new Image { HeightRequest = 30, WidthRequest = 30, Aspect = Aspect.AspectFit };
            var iconStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(10)
            };
            iconStack.Children.Add(imgWatchList);
            iconStack.Children.Add(imgLogo);
            gridTopRow.Children.Add(iconStack, 4, 0);

            imgFace = new Image
            {
                Source = "blankface.png",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand
            };

            gridHeader = new Grid();
            gridHeader.Children.Add(gridTopRow, 0, 0);
            gridHeader.Children.Add(imgFace, 0, 0);

            stkTop = new StackLayout { Orientation = StackOrientation.Vertical, HeightRequest = 200, Spacing = 0 };
            stkTop.Children.Add(gridHeader);

            // Player info
            lblName = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 22,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            imgCountry = new Image { Source = "", HeightRequest = 30, WidthRequest = 30, Aspect = Aspect.AspectFit };
            var nameRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            nameRow.Children.Add(lblName);
            nameRow.Children.Add(imgCountry);

            lblDescription = new Label { FontSize = 13 };
            lblHeightWeight = new Label { FontSize = 13, Margin = new Thickness(0, 0, 0, 10) };
            lblContract = new Label { FontSize = 13 };
            separatorPlayerInfo = new StackLayout
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 5, 0, 5)
            };

            potentialView = new Renderer.PotentialView { HorizontalOptions = LayoutOptions.CenterAndExpand };
            lblPotentialDesc = new Label
            {
                Text = "Potential",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Gray
            };
            var potentialStack = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand };
            potentialStack.Children.Add(potentialView);
            potentialStack.Children.Add(lblPotentialDesc);

            badgeInjury = new Renderer.Badge { HorizontalOptions = LayoutOptions.CenterAndExpand };
            lblInjuryDesc = new Label
            {
                Text = "Injury Resistance",
                FontSize = 11,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Gray
            };
            var injuryStack = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand };
            injuryStack.Children.Add(badgeInjury);
            injuryStack.Children.Add(lblInjuryDesc);

            badgeDiscipline = new Renderer.Badge { HorizontalOptions = LayoutOptions.CenterAndExpand };
            lblDisciplineDesc = new Label
            {
                Text = "Discipline",
                FontSize = 11,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Gray
            };
            var disciplineStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false
            };
            disciplineStack.Children.Add(badgeDiscipline);
            disciplineStack.Children.Add(lblDisciplineDesc);

            var traitsRow = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand };
            traitsRow.Children.Add(potentialStack);
            traitsRow.Children.Add(injuryStack);
            traitsRow.Children.Add(disciplineStack);

            var playerInfoStack = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(10), Spacing = 0 };
            playerInfoStack.Children.Add(nameRow);
            playerInfoStack.Children.Add(lblDescription);
            playerInfoStack.Children.Add(lblHeightWeight);
            playerInfoStack.Children.Add(lblContract);
            playerInfoStack.Children.Add(separatorPlayerInfo);
            playerInfoStack.Children.Add(traitsRow);

            framePlayerInfo = new Frame { Margin = new Thickness(0), Padding = new Thickness(0), HasShadow = false, CornerRadius = 10 };
            framePlayerInfo.Content = playerInfoStack;

            // Injury
            lblInjury = new Label { FontAttributes = FontAttributes.Bold, FontSize = 22, Text = "Injury" };
            stkInjury = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 10,
                Padding = new Thickness(0),
                Margin = new Thickness(0)
            };
            var injuryContent = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(10) };
            injuryContent.Children.Add(lblInjury);
            injuryContent.Children.Add(stkInjury);

            frameInjury = new Frame { Margin = new Thickness(0), Padding = new Thickness(0), HasShadow = false, CornerRadius = 10 };
            frameInjury.Content = injuryContent;

            // Rating
            lblRating = new Label { FontAttributes = FontAttributes.Bold, FontSize = 22, Text = "Rating" };
            Overall = new CircularProgressBar { HorizontalOptions = LayoutOptions.CenterAndExpand };
            Overall.SetValue(CircularProgressBar.TextProperty, "OVR");
            Offense = new CircularProgressBar { HorizontalOptions = LayoutOptions.CenterAndExpand };
            Offense.SetValue(CircularProgressBar.TextProperty, "OFF");
            Defense = new CircularProgressBar { HorizontalOptions = LayoutOptions.CenterAndExpand };
            Defense.SetValue(CircularProgressBar.TextProperty, "DEF");
            var ratingRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            ratingRow.Children.Add(Overall);
            ratingRow.Children.Add(Offense);
            ratingRow.Children.Add(Defense);
            var ratingContent = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(10) };
            ratingContent.Children.Add(lblRating);
            ratingContent.Children.Add(ratingRow);

            frameRating = new Frame { Margin = new Thickness(0), Padding = new Thickness(0), HasShadow = false, CornerRadius = 10 };
            frameRating.Content = ratingContent;

            var adBanner = new Renderer.AdRenderer();
            adBanner.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(-15));

            // Progression
            lblProgression = new Label { FontAttributes = FontAttributes.Bold, FontSize = 22, Text = "Progression" };
            lblProgressOvr = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 12,
                Text = "Overall"
            };
            chartProgression = new ChartView { HeightRequest = 200, VerticalOptions = LayoutOptions.FillAndExpand };
            lblProgressAge = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 12,
                Text = "Age on September 1st"
            };
            var progressionContent = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(10) };
            progressionContent.Children.Add(lblProgression);
            progressionContent.Children.Add(lblProgressOvr);
            progressionContent.Children.Add(chartProgression);
            progressionContent.Children.Add(lblProgressAge);

            frameProgression = new Frame { Margin = new Thickness(0), Padding = new Thickness(0), HasShadow = false, CornerRadius = 10 };
            frameProgression.Content = progressionContent;

            // Awards
            lblAwardsHeader = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 22,
                TextColor = Color.White,
                Text = "Awards",
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            stkAwardsHeader = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(5, 5, 5, 5) };
            stkAwardsHeader.Children.Add(lblAwardsHeader);
            stkAwards = new StackLayout { Spacing = 0 };
            var awardsScroll = new ScrollView { Orientation = ScrollOrientation.Horizontal, Content = stkAwards };
            var awardsContent = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                Spacing = 0
            };
            awardsContent.Children.Add(stkAwardsHeader);
            awardsContent.Children.Add(awardsScroll);

            frameAwards = new Frame
            {
                HasShadow = false,
                CornerRadius = 0,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                IsVisible = true
            };
            frameAwards.Content = awardsContent;

            // Stats
            lblStatsHeader = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 22,
                TextColor = Color.White,
                Text = "Stats",
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            badgeSeason = new Renderer.Badge { VerticalOptions = LayoutOptions.CenterAndExpand };
            badgeSeason.SetValue(Renderer.Badge.TextProperty, "Season");
            badgePlayoffs = new Renderer.Badge { VerticalOptions = LayoutOptions.CenterAndExpand };
            badgePlayoffs.SetValue(Renderer.Badge.TextProperty, "Playoffs");
            badgeInternational = new Renderer.Badge { VerticalOptions = LayoutOptions.CenterAndExpand };
            badgeInternational.SetValue(Renderer.Badge.TextProperty, "International");
            stkStatsHeader = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(5, 5, 5, 5) };
            stkStatsHeader.Children.Add(lblStatsHeader);
            stkStatsHeader.Children.Add(badgeSeason);
            stkStatsHeader.Children.Add(badgePlayoffs);
            stkStatsHeader.Children.Add(badgeInternational);
            stkStats = new StackLayout();
            var statsContent = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                Spacing = 0
            };
            statsContent.Children.Add(stkStatsHeader);
            statsContent.Children.Add(stkStats);

            frameStats = new Frame
            {
                HasShadow = false,
                CornerRadius = 0,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                IsVisible = true
            };
            frameStats.Content = statsContent;

            // Jerseys
            lblNumbers = new Label { FontAttributes = FontAttributes.Bold, FontSize = 22, Text = "Jerseys" };
            stkNumbers = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 20 };
            var numbersScroll = new ScrollView { Orientation = ScrollOrientation.Horizontal, Content = stkNumbers };
            var numbersContent = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(10) };
            numbersContent.Children.Add(lblNumbers);
            numbersContent.Children.Add(numbersScroll);

            frameNumbers = new Frame { Margin = new Thickness(0), Padding = new Thickness(0), HasShadow = false, CornerRadius = 10 };
            frameNumbers.Content = numbersContent;

            // History
            lblHistory = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 22,
                Text = "History",
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            lblViewTradeHistory = new Renderer.Badge { HorizontalOptions = LayoutOptions.End };
            lblViewTradeHistory.SetValue(Renderer.Badge.TextProperty, "TRADE HISTORY");
            lblViewTradeHistory.SetValue(Renderer.Badge.FontSizeProperty, 13d);
            lblViewTradeHistory.SetValue(Renderer.Badge.CornerRadiusProperty, 12);
            lblViewTradeHistory.SetValue(Renderer.Badge.PaddingProperty, new Thickness(10, 5));
            var historyHeader = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand };
            historyHeader.Children.Add(lblHistory);
            historyHeader.Children.Add(lblViewTradeHistory);

            stkHistory = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };
            stkHistory.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            stkHistory.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var historyContent = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(10) };
            historyContent.Children.Add(historyHeader);
            historyContent.Children.Add(stkHistory);

            frameHistory = new Frame { Margin = new Thickness(0), Padding = new Thickness(0), HasShadow = false, CornerRadius = 10 };
            frameHistory.Content = historyContent;

            stkContent = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(15), Spacing = 20 };
            stkContent.Children.Add(framePlayerInfo);
            stkContent.Children.Add(frameInjury);
            stkContent.Children.Add(frameRating);
            stkContent.Children.Add(adBanner);
            stkContent.Children.Add(frameProgression);
            stkContent.Children.Add(frameAwards);
            stkContent.Children.Add(frameStats);
            stkContent.Children.Add(frameNumbers);
            stkContent.Children.Add(frameHistory);
            stkContent.Children.Add(new Renderer.Block());

            xLayout = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0 };
            xLayout.Children.Add(stkTop);
            xLayout.Children.Add(stkContent);

            scrollView = new ScrollView { Content = xLayout };
            Content = scrollView;
        }
    }
}
