/*
 * Builds a calendar day cell: a vertical stack of date label, logo image and one-line game label,
 * inset by one unit of padding so the cell's own background shows as a frame. Most bindable
 * properties push their new value straight into one child view. OutsideColor instead goes through
 * SetFrameColor, which picks the frame colour from three states in priority order: controller
 * selection, then today, then OutsideColor. SetActive, SetInactive, SetBackgroundColor and the
 * GCSelected setter therefore all end in that one method. Touch and the controller A button call
 * the same Tapped action.
 */
using BLM21.Control;
using LegacyCore.Model;
using System;
using Xamarin.Forms;

namespace BLM21.Renderer
{
    /// <summary>
    /// One day cell: the date, the opponent's logo and a short game text on the inside colour,
    /// framed by the outside colour. Today's cell (SetActive) and the controller selection get
    /// their own frame colour. A tap or the controller A button runs Tapped.
    /// </summary>
    public class CalendarItem : ContentView, IGameController
    {
        public static readonly BindableProperty DateTextProperty = BindableProperty.Create("DateText", typeof(string), typeof(CalendarItem), "", propertyChanged: (b, o, n) => ((CalendarItem)b).lblDate.Text = (string)n);
        public string DateText
        {
            get { return (string)GetValue(DateTextProperty); }
            set { SetValue(DateTextProperty, value); }
        }

        /// <summary>
        /// With no handler call for the null default, the logo stays hidden until a non-empty
        /// source arrives, and SetSource hides it again for null or "".
        /// </summary>
        public static readonly BindableProperty SourceProperty = BindableProperty.Create("Source", typeof(string), typeof(CalendarItem), null, propertyChanged: (b, o, n) => ((CalendarItem)b).SetSource((string)n));
        public string Source
        {
            get { return (string)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public static readonly BindableProperty GameTextProperty = BindableProperty.Create("GameText", typeof(string), typeof(CalendarItem), "", propertyChanged: (b, o, n) => ((CalendarItem)b).lblGame.Text = (string)n);
        public string GameText
        {
            get { return (string)GetValue(GameTextProperty); }
            set { SetValue(GameTextProperty, value); }
        }

        public static readonly BindableProperty InsideColorProperty = BindableProperty.Create("InsideColor", typeof(Color), typeof(CalendarItem), Color.Default, propertyChanged: (b, o, n) => ((CalendarItem)b).inside.BackgroundColor = (Color)n);
        public Color InsideColor
        {
            get { return (Color)GetValue(InsideColorProperty); }
            set { SetValue(InsideColorProperty, value); }
        }

        public static readonly BindableProperty OutsideColorProperty = BindableProperty.Create("OutsideColor", typeof(Color), typeof(CalendarItem), Color.Default, propertyChanged: (b, o, n) => ((CalendarItem)b).SetFrameColor());
        public Color OutsideColor
        {
            get { return (Color)GetValue(OutsideColorProperty); }
            set { SetValue(OutsideColorProperty, value); }
        }

        /// <summary>
        /// No change handler: Day is only stored for callers and changes nothing on screen.
        /// </summary>
        public static readonly BindableProperty DayProperty = BindableProperty.Create("Day", typeof(LegacyDay), typeof(CalendarItem), null);
        /// <summary>
        /// Null for the padding cells of a month grid.
        /// </summary>
        public LegacyDay Day
        {
            get { return (LegacyDay)GetValue(DayProperty); }
            set { SetValue(DayProperty, value); }
        }

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(CalendarItem), Color.Default, propertyChanged: (b, o, n) => ((CalendarItem)b).lblDate.TextColor = (Color)n);
        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        /// <summary>
        /// May be an async lambda; it is started and not awaited.
        /// </summary>
        public Action Tapped { get; set; }

        private StackLayout inside;
        private Label lblDate;
        private Image imgLogo;
        private Label lblGame;
        /// <summary>
        /// Changing Active alone repaints nothing; SetActive and SetInactive follow it with
        /// SetFrameColor.
        /// </summary>
        private bool Active { get; set; }

        public bool _GCSelected { get; set; }
        /// <summary>
        /// Setting this always re-applies the frame colour, even when the value is unchanged.
        /// </summary>
        public bool GCSelected
        {
            get => _GCSelected;
            set
            {
                // The backing field must be written first, because SetFrameColor reads GCSelected;
                // in the reverse order the frame would show the previous state.
                _GCSelected = value;
                if (value)
                    GCOnSelect();
                else
                    GCOnUnselect();
            }
        }
        /// <summary>
        /// Hidden cells are skipped; assignments are ignored.
        /// </summary>
        public bool GCIsSelectable { get => IsVisible; set { } }

        public CalendarItem()
        {
            lblDate = new Label
            {
                FontSize = 11,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Controller.Theme.MainTextColor,
            };
            imgLogo = new Image
            {
                HeightRequest = 20,
                WidthRequest = 20,
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Center,
                IsVisible = false,
            };
            lblGame = new Label
            {
                FontSize = 9,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Controller.Theme.MainTextColor,
                MaxLines = 1,
            };
            inside = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 1,
                Padding = new Thickness(0, 3),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            inside.Children.Add(lblDate);
            inside.Children.Add(imgLogo);
            inside.Children.Add(lblGame);
            Content = inside;
            // The one-unit padding is the only area where the cell's BackgroundColor shows past
            // inside, so it forms the frame.
            Padding = new Thickness(1);
            // Where these theme colours differ from the Color.Default defaults, the handlers run
            // now: inside gets its fill, and SetFrameColor paints the frame with OutsideColor,
            // since the cell is neither selected nor active yet.
            InsideColor = Controller.Theme.CalendarLight;
            OutsideColor = Controller.Theme.CalendarMedium;

            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                // With no Tapped action set, a tap does nothing.
                Tapped?.Invoke();
            };
            GestureRecognizers.Add(tap);
        }

        private void SetSource(string source)
        {
            imgLogo.Source = source;
            imgLogo.IsVisible = !string.IsNullOrEmpty(source);
        }

        /// <summary>
        /// Shows a day of the week strip: "Mon 12", the logo, the game text and the inside colour
        /// as a hex string.
        /// </summary>
        public void SetInfo(LegacyDay day, string image, string statement, string color)
        {
            Day = day;
            // day must not be null here. "ddd" is the abbreviated weekday name in the current
            // culture and "d" the day without a leading zero, so the 5th gives "Mon 5" under an
            // English culture.
            DateText = day.Date.ToString("ddd d");
            Source = image;
            GameText = statement;
            // Null or "" falls back to the theme's light colour; otherwise the text is parsed as
            // hex, so "#FF0000" gives red.
            InsideColor = string.IsNullOrEmpty(color) ? Controller.Theme.CalendarLight : Color.FromHex(color);
        }

        /// <summary>
        /// Marks the cell as today.
        /// </summary>
        public void SetActive()
        {
            Active = true;
            SetFrameColor();
        }

        public void SetInactive()
        {
            Active = false;
            SetFrameColor();
        }

        /// <summary>
        /// Sets the frame colour shown while the cell is neither today nor selected.
        /// </summary>
        public void SetBackgroundColor(Color color)
        {
            // The handler runs only when the colour actually changes, and the new colour shows
            // only while the cell is neither selected nor today; otherwise it appears once both
            // states end.
            OutsideColor = color;
        }

        private void SetFrameColor()
        {
            // For example, a cell that is both today and selected shows the selection colour, then
            // returns to CalendarOutsideActive when unselected.
            if (GCSelected)
                BackgroundColor = Controller.Theme.DrawerSelectedColor;
            else if (Active)
                BackgroundColor = Controller.Theme.CalendarOutsideActive;
            else
                BackgroundColor = OutsideColor;
        }

        public void GCButtonA()
        {
            // Same action as a touch, so the two inputs cannot behave differently.
            Tapped?.Invoke();
        }

        public void GCOnSelect()
        {
            // GCSelected has already been updated by the setter, so recomputing the colour is
            // enough.
            SetFrameColor();
        }

        public void GCOnUnselect()
        {
            SetFrameColor();
        }
    }
}
