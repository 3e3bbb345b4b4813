/*
 * Builds the player editor menu of five tappable cards, each opening the create, edit, rename,
 * face or trade page for Pro users and otherwise showing a Pro notification popup. Each card is
 * also added as its own row to GameControllerArray, so a game controller can move focus between
 * the cards, with the focused card's border highlighted. Once all rows exist, the first card is
 * made active. Constructor runs only after InitializeComponent and Render.
 */
using System;
using System.Collections.Generic;
using BasketballLegacyManager.Model;
using BLM21.Control;
using BLM21.Lists;
using BLM21.Notifications;
using BLM21.Renderer;
using BLM21.Visual;
using LegacyCore.Utils;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BLM21.View
{
    public partial class PlayerEditor : HLMPage
    {
        public PlayerEditor() : base(false)
        {
            InitializeComponent();
            Render();
            Constructor();
        }

        void Constructor()
        {
            // Starts from an empty layout so the generated cards are its only children.
            layout.Children.Clear();
            Controller.App.SetContentWidth(layout, 0);
            // Caps the menu width at 600; a 1024-wide screen gives 600, a 400-wide one gives 400.
            layout.WidthRequest = Math.Min(600, Controller.GetWidth());
            string[] Titles = null;
            string[] Descs = null;
            {
                Titles = new string[] { "CREATE", "EDIT", "NAME EDITOR", "FACE EDITOR", "TRADE" };
                Descs = new string[] { "Create your own player", "Edit existing players", "Quickly rename players", "Quickly add player faces", "Trade players" };
            }

            // Titles and Descs are read at the same index, so they must keep the same length and
            // order, and each card's action is picked by that index.
            for (int i = 0; i < Titles.Length; i++)
            {
                Frame f = new Frame() { HasShadow = false, Padding = 0, Margin = 0, CornerRadius = 5, BorderColor = Controller.Theme.SeparatorColor, BackgroundColor = Controller.Theme.ItemColor };
                StackLayout sl = new StackLayout() { Orientation = StackOrientation.Vertical, Padding = new Thickness(0, 12), Spacing = 8 };
                Label t = new Label() { FontSize = Controller.Theme.VeryBigTextSize, HorizontalOptions = LayoutOptions.CenterAndExpand, TextColor = Controller.Theme.MainTextColor, FontAttributes = FontAttributes.Bold, Text = Titles[i] };
                StackLayout sep = new StackLayout() { HeightRequest = 5, WidthRequest = 30, HorizontalOptions = LayoutOptions.Center, BackgroundColor = Controller.Theme.HLMRed };
                Label d = new Label() { FontSize = Controller.Theme.SmallTextSize, TextColor = Controller.Theme.LightTextColor, HorizontalOptions = LayoutOptions.CenterAndExpand, Text = Descs[i] };
                sl.Children.Add(t);
                sl.Children.Add(sep);
                sl.Children.Add(d);
                f.Content = sl;
                layout.Children.Add(f);
                // The action stays null for any index past 4, so a sixth title would need its own
                // branch.
                Action a = null;
                if (i == 0) a = delegate
                {
                    // Every branch checks Controller.App.Pro when pressed, not when built, so a
                    // change in Pro status takes effect on the next tap.
                    if (Controller.App.Pro) Controller.Push(new CreatePlayerList(), true); else
                    PopupNavigation.Instance.PushAsync(new ProNotification(null), true);
                };
                else if (i == 1) a = delegate
                {

                    if (Controller.App.Pro) Controller.Push(new EditPlayerList(false), true); else
                    PopupNavigation.Instance.PushAsync(new ProNotification(null), true);
                };
                else if (i == 2) a = delegate
                {
                    if (Controller.App.Pro) Controller.Push(new NameEditor(false), true); else
                    PopupNavigation.Instance.PushAsync(new ProNotification(null), true);
                };
                else if (i == 3) a = delegate
                {

                    if (Controller.App.Pro) Controller.Push(new FaceEditor(false), true); else
                    PopupNavigation.Instance.PushAsync(new ProNotification(null), true);
                };
                else if (i == 4) a = delegate
                {

                    if (Controller.App.Pro) Controller.Push(new Trade(true), true); else
                    PopupNavigation.Instance.PushAsync(new ProNotification(null), true);
                };
                // The same action serves a touch press here and a controller press below.
                LayoutFactory.SetPress(f, a);

                // The delegates run on focus, on losing focus, on press and for the unused fourth
                // slot, in that order.
                GenericGameController genericGameController = new GenericGameController(
                delegate
                {
                    f.BorderColor = Theme.MainTextColor;
                },
                delegate
                {
                    f.BorderColor = Theme.SeparatorColor;
                },
                a, delegate
                {
                });
                // One controller per row gives a single column, so controller navigation moves
                // vertically through the cards.
                GameControllerArray.AddRow(new List<IGameController>() { genericGameController });
            }
            // Row 0, column 0 is the CREATE card. It is activated only after every row has been
            // added.
            GameControllerArray.SetActive(0, 0);
        }

        public override void SetColors()
        {
            layout.BackgroundColor = Theme.ContentColor;
            sv.BackgroundColor = Theme.ContentColor;
        }

        public override void SetText()
        {
            // The same title is also handed to the controller's shared title display.
            Title = "Player Editor";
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
        }
    }
}
