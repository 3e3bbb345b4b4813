using BLM21.Control;
using System;
using Xamarin.Forms;

namespace BLM21.Renderer
{
    /// <summary>
    /// Rounded chip holding one short text. A tap runs Tapped; once SetTouchEnabled has given it
    /// an active colour, the tap also switches the badge between active and inactive.
    /// </summary>
    public class Badge : Frame, IGameController
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(Badge), "", propertyChanged: (b, o, n) => ((Badge)b).label.Text = (string)n);
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(Badge), Color.Default, propertyChanged: (b, o, n) => ((Badge)b).label.TextColor = (Color)n);
        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(Badge), 13d, propertyChanged: (b, o, n) => ((Badge)b).label.FontSize = (double)n);
        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        /// <summary>
        /// Runs on every tap and on the controller A button, before a touch-enabled badge flips
        /// its state. AddTouch appends to it.
        /// </summary>
        public Action Tapped { get; set; }
        /// <summary>
        /// Run by the page when the controller moves onto this badge (e.g. to scroll it into view).
        /// </summary>
        public Action OnSelectAction { get; set; }
        public bool Active { get; private set; }

        private Label label;
        private bool TouchEnabled { get; set; }
        private Color ActiveColor { get; set; }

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
        /// Hidden badges are skipped; assignments are ignored.
        /// </summary>
        public bool GCIsSelectable { get => IsVisible; set { } }

        public Badge() : base()
        {
            label = new Label
            {
                Text = Text,
                TextColor = TextColor,
                FontSize = FontSize,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
            Content = label;
            HasShadow = false;
            CornerRadius = 12;
            Padding = new Thickness(10, 5);
            BorderColor = Color.Transparent;
            ActiveColor = Controller.Theme.HLMRed;
            SetInactive();

            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => Touch();
            GestureRecognizers.Add(tap);
        }

        /// <summary>
        /// The actions see the state from before the tap; a touch-enabled badge flips afterwards,
        /// so an action that clears a whole row still leaves the tapped badge switched.
        /// </summary>
        private void Touch()
        {
            bool wasActive = Active;
            Tapped?.Invoke();
            if (TouchEnabled)
            {
                SetActive(!wasActive);
            }
        }

        public void AddTouch(Action action)
        {
            Tapped += action;
        }

        /// <summary>
        /// Makes a tap toggle the badge, shown active in the given colour.
        /// </summary>
        public void SetTouchEnabled(Color activeColor)
        {
            TouchEnabled = true;
            SetColors(activeColor);
        }

        /// <summary>
        /// Sets the active colour and repaints the current state.
        /// </summary>
        public void SetColors(Color activeColor)
        {
            ActiveColor = activeColor;
            SetActive(Active);
        }

        public void SetActive(bool active)
        {
            Active = active;
            BackgroundColor = active ? ActiveColor : Controller.Theme.ChipBackgroundColor;
            TextColor = active ? Controller.GetTextColor(ActiveColor) : Controller.Theme.MainTextColor;
        }

        public void SetInactive()
        {
            SetActive(false);
        }

        public void SetPadding(Thickness thickness)
        {
            Padding = thickness;
        }

        public void GCButtonA()
        {
            Touch();
        }

        public void GCOnSelect()
        {
            BorderColor = Controller.Theme.MainTextColor;
            OnSelectAction?.Invoke();
        }

        public void GCOnUnselect()
        {
            BorderColor = Color.Transparent;
        }
    }
}
