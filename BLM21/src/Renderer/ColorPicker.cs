/*
 * Shows a colour swatch that takes part in controller navigation and lets the user pick a new
 * colour from a popup palette. SetColor paints the swatch without any callback. OpenPalette builds
 * a fresh palette of 41 choices on each call and pushes it as a popup. A tapped choice repaints
 * the swatch in the current stroke mode, passes the colour to OnColorPicked and closes the popup.
 * Controller selection only changes the border colour.
 */
using BLM21.Control;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;

namespace BLM21.Renderer
{
    /// <summary>
    /// Colour swatch. A tap, or the controller A button, opens a palette popup; the colour picked
    /// there is shown and passed to OnColorPicked.
    /// </summary>
    public class ColorPicker : Frame, IGameController
    {
        public Action<Color> OnColorPicked { get; set; }

        private BoxView swatch;
        /// <summary>
        /// GetChoice compares palette colours to this with exact equality, so only an identical
        /// colour gets the highlighted border.
        /// </summary>
        private Color SelectedColor { get; set; }
        /// <summary>
        /// A stroke colour is shown as a ring around a white centre instead of a full swatch.
        /// </summary>
        private bool Stroke { get; set; }

        public bool _GCSelected { get; set; }
        /// <summary>
        /// Setting this always re-applies the border, even when the value is unchanged.
        /// </summary>
        public bool GCSelected
        {
            get => _GCSelected;
            set
            {
                _GCSelected = value;
                if (value)
                    GCOnSelect();
                else
                    GCOnUnselect();
            }
        }
        /// <summary>
        /// Hidden pickers are skipped; assignments are ignored.
        /// </summary>
        public bool GCIsSelectable { get => IsVisible; set { } }

        public ColorPicker() : base()
        {
            swatch = new BoxView
            {
                Margin = 4,
                CornerRadius = 3,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            Content = swatch;
            HasShadow = false;
            CornerRadius = 5;
            BorderColor = Color.Transparent;

            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => OpenPalette();
            GestureRecognizers.Add(tap);
        }

        /// <summary>
        /// Shows the colour without calling OnColorPicked.
        /// </summary>
        public void SetColor(Color color, bool stroke)
        {
            SelectedColor = color;
            Stroke = stroke;
            // The frame background carries the colour itself; in stroke mode it shows around the
            // inset white BoxView as a ring.
            BackgroundColor = color;
            swatch.Color = stroke ? Color.White : color;
        }

        private async void OpenPalette()
        {
            var palette = new WrapLayout { Spacing = 8, HorizontalOptions = LayoutOptions.CenterAndExpand };
            // Twelve hues in three shades, then a row of greys from black to white.
            foreach (double luminosity in new[] { 0.3, 0.5, 0.7 })
            {
                // hue / 12d spreads twelve hues evenly over the colour wheel, e.g. hue 3 gives
                // 0.25; saturation stays at 0.8 for all of them.
                for (int hue = 0; hue < 12; hue++)
                {
                    palette.Children.Add(GetChoice(Color.FromHsla(hue / 12d, 0.8, luminosity)));
                }
            }
            // Equal red, green and blue values give a neutral grey, from 0 (black) to 1 (white).
            foreach (double grey in new[] { 0, 0.25, 0.5, 0.75, 1 })
            {
                palette.Children.Add(GetChoice(new Color(grey, grey, grey)));
            }

            // Half-transparent black dims the page behind. The palette frame is at most 400 wide,
            // or 90% of the screen if that is narrower: a width of 360 gives 324.
            var page = new PopupPage
            {
                BackgroundColor = Color.FromRgba(0, 0, 0, 0.5),
                Content = new Frame
                {
                    Content = palette,
                    Padding = 15,
                    CornerRadius = 15,
                    HasShadow = false,
                    BackgroundColor = Controller.Theme.ItemColor,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    WidthRequest = Math.Min(400, Controller.GetWidth() * 0.9),
                },
            };
            await PopupNavigation.Instance.PushAsync(page);
        }

        private Xamarin.Forms.View GetChoice(Color color)
        {
            // The current colour's choice gets the main text colour as its border; every other
            // choice gets the separator colour.
            var choice = new Frame
            {
                BackgroundColor = color,
                BorderColor = color == SelectedColor ? Controller.Theme.MainTextColor : Controller.Theme.SeparatorColor,
                HasShadow = false,
                CornerRadius = 5,
                Padding = 0,
                HeightRequest = 30,
                WidthRequest = 30,
            };
            var tap = new TapGestureRecognizer();
            tap.Tapped += async (s, e) =>
            {
                // Stroke is kept, so a ring-style picker stays a ring after a new pick.
                SetColor(color, Stroke);
                OnColorPicked?.Invoke(color);
                // The popup closes only after SetColor and OnColorPicked have run.
                await PopupNavigation.Instance.PopAsync();
            };
            choice.GestureRecognizers.Add(tap);
            return choice;
        }

        public void GCButtonA()
        {
            // The controller A button opens the same palette as a tap.
            OpenPalette();
        }

        public void GCOnSelect()
        {
            BorderColor = Controller.Theme.MainTextColor;
        }

        public void GCOnUnselect()
        {
            BorderColor = Color.Transparent;
        }
    }
}
