/*
 * Builds a game-mode picker with two cards, classic mode and fantasy draft, each a bordered frame
 * holding a bold title, a short red bar and a detail line. Each card's action is wired two ways:
 * as a press handler on the frame, and inside a GenericGameController that is added to the layout
 * and registered as its own row in GameControllerArray. After the loop, row 0, the classic card,
 * is made active. The fantasy draft card opens team selection only for pro users; everyone else
 * gets a pro notification popup. SetColors and SetText paint the background and set the page
 * title.
 */
using BasketballLegacyManager;
using BLM21.Control;
using BLM21.Notifications;
using BLM21.Renderer;
using BLM21.Visual;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;

namespace BLM21.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ModeSelection : HLMPage
    {
        public ModeSelection() : base(true)
        {
            InitializeComponent();
            Render();

            // Caps the width at 600, so a 400-wide screen stays 400 and a 1024-wide screen uses
            // 600.
            layout.WidthRequest = Math.Min(600, Controller.GetWidth());

            var classicText = "CLASSIC MODE";

            // Non-pro users see the title "FANTASY DRAFT (PRO)", while pro users get an empty
            // suffix.
            var suffix = Controller.App.Pro ? "" : " (PRO)";

            var fdText = "FANTASY DRAFT"+suffix;

            var classicDetailText = "Classic 30 teams career mode";

            var fdDetailText = "Select your team and start with a fantasy draft";

            // modeText and detailText are parallel arrays: index i pairs a title with its detail,
            // and the loop bound comes from modeText only, so both must stay the same length.
            string[] modeText = new string[] { classicText, fdText };

            string[] detailText = new string[] { classicDetailText, fdDetailText };

            for (int i = 0; i < modeText.Length; i++)
            {
                var mode = modeText[i];

                var detail = detailText[i];

                var frame = new Frame()
                {
                    HasShadow = false,
                    Padding = 0,
                    Margin = 0,
                    CornerRadius = 5,
                    BorderColor = Theme.SeparatorColor,
                    BackgroundColor = Theme.ItemColor
                };

                var itemLayout = new StackLayout()
                {
                    Orientation = StackOrientation.Vertical,
                    Padding = new Thickness(0, 12),
                    Spacing = 8
                };

                var itemText = new Label()
                {
                    FontSize = Theme.VeryBigTextSize,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    TextColor = Theme.MainTextColor,
                    FontAttributes = FontAttributes.Bold,
                    Text = mode
                };

                var separator = new StackLayout()
                {
                    HeightRequest = 5,
                    WidthRequest = 30,
                    HorizontalOptions = LayoutOptions.Center,
                    BackgroundColor = Theme.HLMRed
                };

                var detailLabel = new Label()
                {
                    FontSize = Theme.SmallTextSize,
                    TextColor = Theme.LightTextColor,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Text = detail
                };

                itemLayout.Children.Add(itemText);
                itemLayout.Children.Add(separator);
                itemLayout.Children.Add(detailLabel);

                frame.Content = itemLayout;

                // Only indices 0 and 1 assign an action; any further entry would keep null.
                Action action = null;

                if(i == 0)
                {
                    action = () =>
                    {
                        Controller.Push(new TeamSelection(0));
                    };
                }
                else if(i == 1)
                {
                    action = () =>
                    {
                        // Pro status is read when the card is tapped, not when the page is built.
                        if (Controller.App.Pro)
                        {
                            Controller.Push(new TeamSelection(2));
                        }
                        else
                        {
                            PopupNavigation.Instance.PushAsync(new ProNotification());
                        }
                    };
                }

                LayoutFactory.SetPress(frame, action);

                // The first two callbacks switch the border between the main text colour and the
                // separator colour; the last is a no-op.
                var gameController = new GenericGameController(frame, () => { frame.BorderColor = Theme.MainTextColor; }, () => { frame.BorderColor = Theme.SeparatorColor; }, action, () => { });

                layout.Children.Add(gameController);

                // Each card gets a single-item row, so row i holds card i.
                GameControllerArray.AddRow(new List<IGameController>() { gameController });
            }

            // Requires at least one row above; this starts with the classic card active.
            GameControllerArray.SetActive(0, 0);
        }

        public override void SetColors()
        {
            layout.BackgroundColor = Theme.ContentColor;
            sv.BackgroundColor = Theme.ContentColor;
        }

        public override void SetGestures()
        {
        }

        public override void SetImages()
        {
        }

        public override void SetText()
        {
            Title = "Game Mode";
            // Title is set first so the controller receives the same string.
            Controller.SetTitle(Title);
        }

        public override void SetToolbar()
        {
        }
    }
}
