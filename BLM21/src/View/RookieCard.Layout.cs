/*
 * Builds the rookie card page in code, stacking its header and framed sections inside one scroll
 * view.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BLM21.Renderer;
using FFImageLoading.Forms;
using Plugin.SimpleAudioPlayer;

namespace BLM21.View 
{
  public partial class RookieCard : Visual.HLMPage
  {
    public RookieCard ()
    {
      InitializeComponent ();
    }

    /// <summary>
    /// Scouting labels start as ??? placeholders, each naming the tier that unlocks it.
    /// </summary>
    private void InitializeComponent()
    {
      // Header
      imgFlag = new Image { Aspect = Aspect.AspectFill };
      Grid.SetColumn(imgFlag, 0);
      Grid.SetRow(imgFlag, 0);

      imgFace = new Image
      {
        Source = ImageSource.FromFile("blankface.png"),
        HorizontalOptions = LayoutOptions.CenterAndExpand,
        VerticalOptions = LayoutOptions.EndAndExpand
      };
      Grid.SetColumn(imgFace, 0);
      Grid.SetRow(imgFace, 0);

      imgWatchList = new Image { HeightRequest = 30, WidthRequest = 30, Aspect = Aspect.AspectFit };

      var watchListStack = new StackLayout
      {
        Orientation = StackOrientation.Vertical,
        VerticalOptions = LayoutOptions.Start,
        HorizontalOptions = LayoutOptions.End,
        Margin = new Thickness(10)
      };
      Grid.SetColumn(watchListStack, 0);
      watchListStack.Children.Add(imgWatchList);

      gridHeader = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };
      gridHeader.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
      gridHeader.Children.Add(imgFlag);
      gridHeader.Children.Add(imgFace);
      gridHeader.Children.Add(watchListStack);

      stkTop = new StackLayout { Orientation = StackOrientation.Vertical, HeightRequest = 200, Spacing = 0 };
      stkTop.Children.Add(gridHeader);

      // Info
      lblName = new Label { FontAttributes = FontAttributes.Bold, FontSize = 22 };
      var nameStack = new StackLayout { Orientation = StackOrientation.Horizontal };
      nameStack.Children.Add(lblName);

      lblDescription = new Label { FontSize = 13 };
      lblHeightWeight = new Label { FontSize = 13, Margin = new Thickness(0, 0, 0, 15) };
      lblScouted = new Label { FontSize = 13, Text = "Not scouted", Margin = new Thickness(0, 0, 0, 5) };

      lblTier1 = new Label { Text = "Tier 1", FontSize = 13 };
      stkTier1 = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 5 };
      var tier1Stack = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand };
      tier1Stack.Children.Add(lblTier1);
      tier1Stack.Children.Add(stkTier1);

      lblTier2 = new Label { Text = "Tier 2", FontSize = 13 };
      stkTier2 = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 5 };
      var tier2Stack = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand };
      tier2Stack.Children.Add(lblTier2);
      tier2Stack.Children.Add(stkTier2);

      lblTier3 = new Label { Text = "Tier 3", FontSize = 13 };
      stkTier3 = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 5 };
      var tier3Stack = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand };
      tier3Stack.Children.Add(lblTier3);
      tier3Stack.Children.Add(stkTier3);

      lblTier4 = new Label { Text = "Tier 4", FontSize = 13 };
      stkTier4 = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 5 };
      var tier4Stack = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand };
      tier4Stack.Children.Add(lblTier4);
      tier4Stack.Children.Add(stkTier4);

      lblTier5 = new Label { Text = "Tier 5", FontSize = 13 };
      stkTier5 = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 5 };
      var tier5Stack = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand };
      tier5Stack.Children.Add(lblTier5);
      tier5Stack.Children.Add(stkTier5);

      var tiersStack = new StackLayout { Orientation = StackOrientation.Horizontal };
      tiersStack.Children.Add(tier1Stack);
      tiersStack.Children.Add(tier2Stack);
      tiersStack.Children.Add(tier3Stack);
      tiersStack.Children.Add(tier4Stack);
      tiersStack.Children.Add(tier5Stack);

      lblInfoHelp = new Label
      {
        Text = "The more you scout a prospect, the higher the tier is unlocked",
        FontSize = 11,
        Margin = new Thickness(0, 5, 0, 5)
      };

      var infoStack = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(10), Spacing = 0 };
      infoStack.Children.Add(nameStack);
      infoStack.Children.Add(lblDescription);
      infoStack.Children.Add(lblHeightWeight);
      infoStack.Children.Add(lblScouted);
      infoStack.Children.Add(tiersStack);
      infoStack.Children.Add(lblInfoHelp);

      frameInfo = new Frame
      {
        Margin = new Thickness(0),
        Padding = new Thickness(0),
        HasShadow = false,
        CornerRadius = 10,
        Content = infoStack
      };

      var adRenderer = new AdRenderer { Padding = new Thickness(-15) };

      // Scouting report
      lblScout = new Label { FontAttributes = FontAttributes.Bold, FontSize = 22, Text = "Scouting Report" };

      lblHanded = new Label { Text = "Handed: ???", FontSize = 13, HorizontalTextAlignment = TextAlignment.Start };
      lblHandedUnlock = new Label { Text = "Unlock at tier 1", FontSize = 10, HorizontalTextAlignment = TextAlignment.Start };
      var handedStack = new StackLayout
      {
        Orientation = StackOrientation.Vertical,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        Spacing = 0,
        Padding = new Thickness(0, 0, 0, 10)
      };
      Grid.SetColumn(handedStack, 0);
      Grid.SetRow(handedStack, 0);
      handedStack.Children.Add(lblHanded);
      handedStack.Children.Add(lblHandedUnlock);

      lblPlayertype = new Label { Text = "Playertype: ???", FontSize = 13, HorizontalTextAlignment = TextAlignment.Start };
      lblPlayertypeUnlock = new Label { Text = "Unlock at tier 1", FontSize = 10, HorizontalTextAlignment = TextAlignment.Start };
      var playertypeStack = new StackLayout
      {
        Orientation = StackOrientation.Vertical,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        Spacing = 0,
        Padding = new Thickness(0, 0, 0, 10)
      };
      Grid.SetColumn(playertypeStack, 1);
      Grid.SetRow(playertypeStack, 0);
      playertypeStack.Children.Add(lblPlayertype);
      playertypeStack.Children.Add(lblPlayertypeUnlock);

      lblOffense = new Label { Text = "Offense: ???", FontSize = 13, HorizontalTextAlignment = TextAlignment.Start };
      lblOffenseUnlock = new Label { Text = "Unlock at tier 2", FontSize = 10, HorizontalTextAlignment = TextAlignment.Start };
      var offenseStack = new StackLayout
      {
        Orientation = StackOrientation.Vertical,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        Spacing = 0,
        Padding = new Thickness(0, 0, 0, 10)
      };
      Grid.SetColumn(offenseStack, 0);
      Grid.SetRow(offenseStack, 1);
      offenseStack.Children.Add(lblOffense);
      offenseStack.Children.Add(lblOffenseUnlock);

      lblDefense = new Label { Text = "Defense: ???", FontSize = 13, HorizontalTextAlignment = TextAlignment.Start };
      lblDefenseUnlock = new Label { Text = "Unlock at tier 2", FontSize = 10, HorizontalTextAlignment = TextAlignment.Start };
      var defenseStack = new StackLayout
      {
        Orientation = StackOrientation.Vertical,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        Spacing = 0,
        Padding = new Thickness(0, 0, 0, 10)
      };
      Grid.SetColumn(defenseStack, 1);
      Grid.SetRow(defenseStack, 1);
      defenseStack.Children.Add(lblDefense);
      defenseStack.Children.Add(lblDefenseUnlock);

      lblMotivation = new Label
      {
        Text = "Motivation: ",
        FontSize = 13,
        HorizontalTextAlignment = TextAlignment.Start,
        VerticalTextAlignment = TextAlignment.Center
      };
      lblMotivationUnlock = new Label { Text = "Unlock at tier 3", FontSize = 10, HorizontalTextAlignment = TextAlignment.Start };
      var motivationLabels = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0 };
      motivationLabels.Children.Add(lblMotivation);
      motivationLabels.Children.Add(lblMotivationUnlock);

      potentialView = new PotentialView();

      var motivationStack = new StackLayout
      {
        Orientation = StackOrientation.Horizontal,
        Spacing = 0,
        Padding = new Thickness(0, 0, 0, 10)
      };
      Grid.SetColumn(motivationStack, 0);
      Grid.SetRow(motivationStack, 2);
      motivationStack.Children.Add(motivationLabels);
      motivationStack.Children.Add(potentialView);

      var scoutGrid = new Grid();
      scoutGrid.Children.Add(handedStack);
      scoutGrid.Children.Add(playertypeStack);
      scoutGrid.Children.Add(offenseStack);
      scoutGrid.Children.Add(defenseStack);
      scoutGrid.Children.Add(motivationStack);

      lblInjury = new Label
      {
        Text = "Injury Resistance: ",
        FontSize = 13,
        HorizontalTextAlignment = TextAlignment.Start,
        VerticalTextAlignment = TextAlignment.Center
      };
      lblInjuryUnlock = new Label { Text = "Unlock at tier 4", FontSize = 10, HorizontalTextAlignment = TextAlignment.Start };
      var injuryLabels = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0 };
      injuryLabels.Children.Add(lblInjury);
      injuryLabels.Children.Add(lblInjuryUnlock);

      badgeInjury = new Badge();

      var injuryStack = new StackLayout
      {
        Orientation = StackOrientation.Horizontal,
        Spacing = 0,
        Padding = new Thickness(0, 0, 0, 10)
      };
      injuryStack.Children.Add(injuryLabels);
      injuryStack.Children.Add(badgeInjury);

      lblProjected = new Label { Text = "Projected Overall: ???", FontSize = 13, HorizontalTextAlignment = TextAlignment.Start };
      lblProjectedUnlock = new Label { Text = "Unlock at tier 5", FontSize = 10, HorizontalTextAlignment = TextAlignment.Start };
      var projectedStack = new StackLayout
      {
        Orientation = StackOrientation.Vertical,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        Spacing = 0,
        Padding = new Thickness(0, 0, 0, 10)
      };
      projectedStack.Children.Add(lblProjected);
      projectedStack.Children.Add(lblProjectedUnlock);

      var scoutStack = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(10) };
      scoutStack.Children.Add(lblScout);
      scoutStack.Children.Add(scoutGrid);
      scoutStack.Children.Add(injuryStack);
      scoutStack.Children.Add(projectedStack);

      frameScout = new Frame
      {
        Margin = new Thickness(0),
        Padding = new Thickness(0),
        HasShadow = false,
        CornerRadius = 10,
        Content = scoutStack
      };

      // Career stats
      lblStatsHeader = new Label
      {
        FontAttributes = FontAttributes.Bold,
        FontSize = 22,
        TextColor = Color.White,
        Text = "Career Stats",
        HorizontalOptions = LayoutOptions.FillAndExpand
      };
      imgSeason = new Image
      {
        Source = ImageSource.FromFile("icfilter.png"),
        HeightRequest = 20,
        WidthRequest = 20,
        Aspect = Aspect.AspectFit,
        HorizontalOptions = LayoutOptions.EndAndExpand,
        IsVisible = false
      };
      stkStatsHeader = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(5, 5, 5, 5) };
      stkStatsHeader.Children.Add(lblStatsHeader);
      stkStatsHeader.Children.Add(imgSeason);

      stkStats = new StackLayout();

      var statsStack = new StackLayout
      {
        Orientation = StackOrientation.Vertical,
        Padding = new Thickness(0),
        Margin = new Thickness(0),
        Spacing = 0
      };
      statsStack.Children.Add(stkStatsHeader);
      statsStack.Children.Add(stkStats);

      frameStats = new Frame
      {
        HasShadow = false,
        CornerRadius = 0,
        Padding = new Thickness(0),
        Margin = new Thickness(0),
        IsVisible = true,
        Content = statsStack
      };

      // History
      lblHistory = new Label { FontAttributes = FontAttributes.Bold, FontSize = 22, Text = "History" };
      stkHistory = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };
      stkHistory.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
      stkHistory.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

      var historyStack = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(10) };
      historyStack.Children.Add(lblHistory);
      historyStack.Children.Add(stkHistory);

      frameHistory = new Frame
      {
        Margin = new Thickness(0),
        Padding = new Thickness(0),
        HasShadow = false,
        CornerRadius = 10,
        Content = historyStack
      };

      var block = new Block();

      var contentStack = new StackLayout
      {
        Orientation = StackOrientation.Vertical,
        Padding = new Thickness(15),
        Spacing = 20
      };
      contentStack.Children.Add(frameInfo);
      contentStack.Children.Add(adRenderer);
      contentStack.Children.Add(frameScout);
      contentStack.Children.Add(frameStats);
      contentStack.Children.Add(frameHistory);
      contentStack.Children.Add(block);

      xLayout = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0 };
      xLayout.Children.Add(stkTop);
      xLayout.Children.Add(contentStack);

      sv = new ScrollView { Content = xLayout };

      Content = sv;
    }
  }
}
