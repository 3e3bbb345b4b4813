/*
 * A themed Xamarin.Forms button that can be pressed by touch or through its IGameController
 * members. A tap and GCButtonA both pass the button's text to Controller.SetTouchedButton and then
 * run OnClick. Disable switches to the theme's disabled colors and keeps the earlier ones so that
 * Enable can restore them. Selection only changes the border color.
 */
using BLM21.Control;
using System;
using Xamarin.Forms;

namespace BLM21.Renderer
{
    public class CustomButton : Button, IGameController
    {
        /// <summary>
        /// Saved by a non-silent Disable and null until then; Enable restores nothing while either
        /// one is null.
        /// </summary>
        private Color? OldBackground { get; set; }
        private Color? OldText { get; set; }

        public bool _GCSelected { get; set; }
        /// <summary>
        /// Setting this also redraws the border through GCOnSelect or GCOnUnselect, even when the
        /// value is unchanged.
        /// </summary>
        public bool GCSelected { get => _GCSelected;
            set 
            {
                _GCSelected = value;
                if (value)
                    GCOnSelect();
                else
                    GCOnUnselect();
            } 
        }
        public Action OnClick { get; set; }
        public Action OnLongClick { get; set; }
        /// <summary>
        /// Selectable exactly while visible; assignments are ignored.
        /// </summary>
        public bool GCIsSelectable { get => IsVisible; set { } }

        public CustomButton() : base()
        {
            OldBackground = null;
            OldText = null;
            FontAttributes = FontAttributes.Bold;
            Padding = new Thickness(5, 0);
            HeightRequest = 35;
            CornerRadius = 5;
            TextColor = Color.White;
            // The width stays at 2 and only the color changes on selection, so selecting does not
            // shift the layout.
            BorderWidth = 2;
            BorderColor = Color.Transparent;
            Clicked += (s, e) =>
            {
                Controller.SetTouchedButton(this.Text);
                OnClick?.Invoke();
            };

        }
        public void Build()
        {

        }
        public void BuildSmall()
        {
            FontSize = Controller.Theme.TextSize;
            Margin = new Thickness(0, 0);
            Padding = new Thickness(5, 0);
            HeightRequest = 25;
        }

        public CustomButton GetButton()
        {
            return this;
        }
        public void Disable(bool silent = false)
        {
            IsEnabled = false;
            if (!silent)
            {
                // The colors are saved only when they are not already the disabled pair, so a
                // second Disable cannot overwrite the saved colors with the disabled ones.
                if (BackgroundColor != Controller.Theme.DrawerSelectedColor || TextColor != Controller.Theme.LightTextColor)
                {
                    OldBackground = BackgroundColor;
                    OldText = TextColor;
                }

                BackgroundColor = Controller.Theme.DrawerSelectedColor;
                TextColor = Controller.Theme.LightTextColor;
            }
        }

        public void Enable()
        {
            IsEnabled = true;

            if (OldBackground != null && OldText != null)
            {
                BackgroundColor = OldBackground.Value;
                TextColor = OldText.Value;
            }
        }

        public void SetText(string text)
        {
            Text = text;
        }
        public void GCOnSelect()
        {
            // Gray is used when the background already equals the main text color, so the border
            // stays visible.
            BorderColor = BackgroundColor == Controller.Theme.MainTextColor ? Color.Gray : Controller.Theme.MainTextColor;
        }
        public void GCOnUnselect()
        {
            BorderColor = Color.Transparent;
        }
        public void GCButtonA()
        {
            // Presses from the controller are ignored while the button is disabled.
            if (IsEnabled)
            {
                Controller.SetTouchedButton(Text);
                OnClick?.Invoke();
            }
        }
    }
}
