/*
 * Shows a gray title over a rounded chip that holds a date picker, and lets a game controller
 * select it, which draws the chip's border, and open it with the A button. SetTitle sets the title
 * and SetDate sets the allowed range and the starting date. SetDate and SetSelectedItem both clamp
 * the date into the picker's current range, and GetDate reads the picked date back.
 */
using BLM21.Control;
using System;
using Xamarin.Forms;

namespace BLM21.Renderer
{
    /// <summary>
    /// Titled date picker, styled like DropDown, limited to the range given by SetDate.
    /// </summary>
    public class DateDropDown : ContentView, IGameController
    {
        private Label lblTitle;
        private Frame frame;
        private DatePicker picker;

        public bool _GCSelected { get; set; }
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
        /// Hidden or disabled pickers are skipped; assignments are ignored.
        /// </summary>
        public bool GCIsSelectable { get => IsVisible && IsEnabled; set { } }

        public DateDropDown()
        {
            // Hidden until SetTitle gets a non-empty text, so a picker with no title has no title
            // row.
            lblTitle = new Label
            {
                TextColor = Color.Gray,
                FontSize = 13,
                IsVisible = false,
                Margin = new Thickness(10, 5),
            };
            // Takes the same background as the frame around it, so picker and frame show as one
            // rounded chip.
            picker = new DatePicker
            {
                FontSize = 13,
                Format = "d MMMM yyyy",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Controller.UserConfig.Theme.ChipBackgroundColor,
                TextColor = Controller.Theme.MainTextColor,
            };
            frame = new Frame
            {
                Content = picker,
                Padding = new Thickness(10, 0),
                Margin = 0,
                HasShadow = false,
                CornerRadius = 15,
                BorderColor = Color.Transparent,
                BackgroundColor = Controller.UserConfig.Theme.ChipBackgroundColor,
            };
            var layout = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0 };
            layout.Children.Add(lblTitle);
            layout.Children.Add(frame);
            Content = layout;
        }

        public void SetTitle(string title)
        {
            lblTitle.Text = title;
            lblTitle.IsVisible = !string.IsNullOrEmpty(title);
        }

        /// <summary>
        /// Limits the choice to min..max and shows selected, moved into that range.
        /// </summary>
        public void SetDate(DateTime min, DateTime max, DateTime selected)
        {
            // The minimum is widened first so the picker does not reject a new maximum that is
            // earlier than the old minimum. The minimum is narrowed only after the maximum is in
            // place, so min must not be later than max.
            picker.MinimumDate = DateTime.MinValue;
            picker.MaximumDate = max;
            picker.MinimumDate = min;
            // Runs after the range is set, so the date is clamped against the new bounds.
            SetSelectedItem(selected);
        }

        public DateTime GetDate()
        {
            return picker.Date;
        }

        /// <summary>
        /// A date outside the range set by SetDate is moved to its nearest end.
        /// </summary>
        public void SetSelectedItem(DateTime date)
        {
            // Example: with a range of the 1st to the 10th of a month, the 15th becomes the 10th
            // and the 5th stays the 5th.
            picker.Date = date < picker.MinimumDate ? picker.MinimumDate : (date > picker.MaximumDate ? picker.MaximumDate : date);
        }

        public void Disable()
        {
            IsEnabled = false;
            // Greys the text so the disabled state shows. IsEnabled false also makes
            // GCIsSelectable false and stops GCButtonA from opening the picker.
            picker.TextColor = Controller.Theme.LightTextColor;
        }

        public void GCButtonA()
        {
            if (IsEnabled)
            {
                picker.Focus();
            }
        }

        public void GCOnSelect()
        {
            frame.BorderColor = Controller.Theme.MainTextColor;
        }

        public void GCOnUnselect()
        {
            frame.BorderColor = Color.Transparent;
        }
    }
}
