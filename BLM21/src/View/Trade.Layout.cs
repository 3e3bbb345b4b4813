/*
 * Builds the trade page's whole view tree in code and assigns each named field, which stay null
 * until InitializeComponent runs. One vertical content stack holds two screens: the trade screen,
 * which starts hidden, and the trade block screen, which starts visible. Bottom navigation sits
 * below both and is pinned to the end.
 */
using BLM21.Renderer;
using BLM21.Visual;
using BasketballLegacyManager;
using BasketballLegacyManager.Model;
using FFImageLoading.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace BLM21.View
{
    public partial class Trade : HLMPage
    {
        private StackLayout stkMain;
        private ScrollView sv;
        private StackLayout xLayout;
        private AdRenderer ad;
        private StackLayout allTeamLayout;
        private StackLayout tradeLayout;
        /// <summary>
        /// The top team header is built with its arrow hidden, while the bottom one keeps the
        /// control's default.
        /// </summary>
        private TradeTeamItem topTeamTrade;
        /// <summary>
        /// Each side has exactly five card slots, created empty here.
        /// </summary>
        private TradeCard cardTop1;
        private TradeCard cardTop2;
        private TradeCard cardTop3;
        private TradeCard cardTop4;
        private TradeCard cardTop5;
        private TradeTeamItem bottomTeamTrade;
        private TradeCard cardBottom1;
        private TradeCard cardBottom2;
        private TradeCard cardBottom3;
        private TradeCard cardBottom4;
        private TradeCard cardBottom5;
        private CustomLabel lblRetainSalary;
        private PercentBar tradeProgress;
        private CustomButton btnTrade;
        private ScrollView stkTradeBlock;
        private StackLayout svll;
        private StackLayout blockTeamInfo;
        private StackLayout arrowLeft;
        private Label lblArrowLeft;
        private StackLayout teamSelection;
        private CustomLabel lblBlockTeamName;
        private Label lblBlockTeamDescription;
        private StackLayout arrowRight;
        private Label lblArrowRight;
        /// <summary>
        /// The picker starts both hidden and disabled.
        /// </summary>
        private Picker picker;
        private StackLayout stkOnTheBlock;
        private Badge blockEdit;
        private Label lblNobodyTradeBlock;
        private StackLayout onTheBlockContainer;
        private StackLayout stkNotTradeable;
        private Badge blockEditUntradeable;
        private Label lblNobodyUntradeable;
        private StackLayout untradeableContainer;
        private CustomButton btnFindTrade;
        private CustomButton btnViewTradeBlock;
        private StackLayout stkNeeds;
        private StackLayout stkSurplus;
        private BottomNavigation bottomNav;

        /// <summary>
        /// Children are added top to bottom, so the order of the Add calls is the on-screen order.
        /// </summary>
        private void InitializeComponent()
        {
            stkMain = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0 };

            var content = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Trade screen
            sv = new ScrollView
            {
                Orientation = ScrollOrientation.Vertical,
                VerticalOptions = LayoutOptions.StartAndExpand,
                IsVisible = false
            };

            xLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            ad = new AdRenderer();
            xLayout.Children.Add(ad);

            allTeamLayout = new StackLayout { IsVisible = false, Orientation = StackOrientation.Vertical };
            xLayout.Children.Add(allTeamLayout);

            tradeLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            topTeamTrade = new TradeTeamItem();
            topTeamTrade.SetValue(TradeTeamItem.ArrowVisibleProperty, false);
            tradeLayout.Children.Add(topTeamTrade);

            var topCards = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0 };
            cardTop1 = new TradeCard();
            cardTop2 = new TradeCard();
            cardTop3 = new TradeCard();
            cardTop4 = new TradeCard();
            cardTop5 = new TradeCard();
            topCards.Children.Add(cardTop1);
            topCards.Children.Add(cardTop2);
            topCards.Children.Add(cardTop3);
            topCards.Children.Add(cardTop4);
            topCards.Children.Add(cardTop5);
            tradeLayout.Children.Add(topCards);

            bottomTeamTrade = new TradeTeamItem();
            tradeLayout.Children.Add(bottomTeamTrade);

            var bottomCards = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0 };
            cardBottom1 = new TradeCard();
            cardBottom2 = new TradeCard();
            cardBottom3 = new TradeCard();
            cardBottom4 = new TradeCard();
            cardBottom5 = new TradeCard();
            bottomCards.Children.Add(cardBottom1);
            bottomCards.Children.Add(cardBottom2);
            bottomCards.Children.Add(cardBottom3);
            bottomCards.Children.Add(cardBottom4);
            bottomCards.Children.Add(cardBottom5);
            tradeLayout.Children.Add(bottomCards);

            tradeLayout.Children.Add(new Block());

            var tradeActions = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(5, 0, 5, 0),
                Spacing = 10
            };

            lblRetainSalary = new CustomLabel
            {
                Text = "SALARY RETENTION",
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 5),
                FontSize = 13
            };
            tradeActions.Children.Add(lblRetainSalary);

            tradeProgress = new PercentBar { HorizontalOptions = LayoutOptions.FillAndExpand };
            tradeActions.Children.Add(tradeProgress);

            btnTrade = new CustomButton
            {
                Text = "TRADE",
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                Padding = new Thickness(15, 5, 15, 5)
            };
            tradeActions.Children.Add(btnTrade);

            tradeLayout.Children.Add(tradeActions);
            tradeLayout.Children.Add(new Block());

            xLayout.Children.Add(tradeLayout);
            sv.Content = xLayout;
            content.Children.Add(sv);

            // Trade block screen
            stkTradeBlock = new ScrollView
            {
                Orientation = ScrollOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            svll = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };

            blockTeamInfo = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(8)
            };

            arrowLeft = new StackLayout
            {
                HeightRequest = 30,
                WidthRequest = 30,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            };
            lblArrowLeft = new Label
            {
                Text = "<",
                FontSize = 13,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            arrowLeft.Children.Add(lblArrowLeft);
            blockTeamInfo.Children.Add(arrowLeft);

            teamSelection = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };
            lblBlockTeamName = new CustomLabel
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White
            };
            teamSelection.Children.Add(lblBlockTeamName);
            lblBlockTeamDescription = new Label
            {
                FontSize = 12,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White
            };
            teamSelection.Children.Add(lblBlockTeamDescription);
            blockTeamInfo.Children.Add(teamSelection);

            arrowRight = new StackLayout
            {
                HeightRequest = 30,
                WidthRequest = 30,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.End
            };
            lblArrowRight = new Label
            {
                Text = ">",
                FontSize = 13,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            arrowRight.Children.Add(lblArrowRight);
            blockTeamInfo.Children.Add(arrowRight);

            svll.Children.Add(blockTeamInfo);

            picker = new Picker { IsVisible = false, IsEnabled = false };
            svll.Children.Add(picker);

            svll.Children.Add(new AdRenderer());

            // On the block
            stkOnTheBlock = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0 };

            var onTheBlockHeader = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0, 5, 5, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            var onTheBlockTitle = new Block { VerticalOptions = LayoutOptions.CenterAndExpand };
            onTheBlockTitle.SetValue(Block.TextProperty, "On the block");
            onTheBlockHeader.Children.Add(onTheBlockTitle);

            blockEdit = new Badge
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            blockEdit.SetValue(Badge.TextProperty, "EDIT");
            blockEdit.SetValue(Badge.FontSizeProperty, 13d);
            blockEdit.SetValue(Badge.CornerRadiusProperty, 12);
            blockEdit.SetValue(Badge.PaddingProperty, new Thickness(10, 5));
            onTheBlockHeader.Children.Add(blockEdit);
            stkOnTheBlock.Children.Add(onTheBlockHeader);

            lblNobodyTradeBlock = new Label
            {
                Text = "EMPTY",
                FontAttributes = FontAttributes.Bold,
                FontSize = 15,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Padding = new Thickness(0, 10)
            };
            stkOnTheBlock.Children.Add(lblNobodyTradeBlock);

            onTheBlockContainer = new StackLayout { Padding = new Thickness(0, 0, 0, 10) };
            stkOnTheBlock.Children.Add(onTheBlockContainer);
            svll.Children.Add(stkOnTheBlock);

            // Untradeable
            stkNotTradeable = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0 };

            var untradeableHeader = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0, 5, 5, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            var untradeableTitle = new Block { VerticalOptions = LayoutOptions.CenterAndExpand };
            untradeableTitle.SetValue(Block.TextProperty, "Untradeable");
            untradeableHeader.Children.Add(untradeableTitle);

            blockEditUntradeable = new Badge
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            blockEditUntradeable.SetValue(Badge.TextProperty, "EDIT");
            blockEditUntradeable.SetValue(Badge.FontSizeProperty, 13d);
            blockEditUntradeable.SetValue(Badge.CornerRadiusProperty, 12);
            blockEditUntradeable.SetValue(Badge.PaddingProperty, new Thickness(10, 5));
            untradeableHeader.Children.Add(blockEditUntradeable);
            stkNotTradeable.Children.Add(untradeableHeader);

            lblNobodyUntradeable = new Label
            {
                Text = "EMPTY",
                FontAttributes = FontAttributes.Bold,
                FontSize = 15,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Padding = new Thickness(0, 10)
            };
            stkNotTradeable.Children.Add(lblNobodyUntradeable);

            untradeableContainer = new StackLayout { Padding = new Thickness(0, 0, 0, 10) };
            stkNotTradeable.Children.Add(untradeableContainer);
            svll.Children.Add(stkNotTradeable);

            svll.Children.Add(new Block());

            var blockButtons = new StackLayout { Orientation = StackOrientation.Horizontal };
            btnFindTrade = new CustomButton
            {
                Text = "FIND TRADE",
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            blockButtons.Children.Add(btnFindTrade);
            btnViewTradeBlock = new CustomButton
            {
                Text = "LEAGUE BLOCK",
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            blockButtons.Children.Add(btnViewTradeBlock);
            svll.Children.Add(blockButtons);

            // Needs
            var needsTitle = new Block { IsVisible = false };
            needsTitle.SetValue(Block.TextProperty, "Needs");
            svll.Children.Add(needsTitle);

            var needsScroll = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                Padding = new Thickness(5)
            };
            stkNeeds = new StackLayout { Orientation = StackOrientation.Horizontal };
            needsScroll.Content = stkNeeds;
            svll.Children.Add(needsScroll);

            // Surplus
            var surplusTitle = new Block { IsVisible = false };
            surplusTitle.SetValue(Block.TextProperty, "Surplus");
            svll.Children.Add(surplusTitle);

            var surplusScroll = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                Padding = new Thickness(5)
            };
            stkSurplus = new StackLayout { Orientation = StackOrientation.Horizontal };
            surplusScroll.Content = stkSurplus;
            svll.Children.Add(surplusScroll);

            svll.Children.Add(new Block());

            stkTradeBlock.Content = svll;
            content.Children.Add(stkTradeBlock);

            stkMain.Children.Add(content);

            bottomNav = new BottomNavigation { VerticalOptions = LayoutOptions.EndAndExpand };
            stkMain.Children.Add(bottomNav);

            Content = stkMain;
        }
    }
}
