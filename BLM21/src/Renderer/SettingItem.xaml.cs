/*
 * A settings row view that shows a title and a description plus at most one control: a switch, a
 * slider with tappable end labels, a drop-down or a text box. User changes go out through the
 * OnSwitchToggled, OnSliderMoved and OnTextChanged callbacks. The owner pushes values in through
 * the SetParameter overloads and SetText. Slider rows also need SetSlider after construction to
 * set their range and attach the value handler. Colors come from Controller.Theme, and the
 * IGameController members let a controller highlight the row and activate its control.
 */
using System;
using System.Collections.Generic;

using BLM21.Control;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace BLM21.Renderer
{
    public partial class SettingItem : ContentView, IGameController
    {
        /// <summary>
        /// Stays null unless hasSlider was passed without hasSwitch, so SetColors and Disable use a
        /// null check to recognise slider rows.
        /// </summary>
        Xamarin.Forms.Slider Slider;

        Xamarin.Forms.Switch Switch { get; set; }
        public Action<bool> OnSwitchToggled { get; set; }
        public Action<int> OnSliderMoved { get; set; }
        public Action<string> OnTextChanged { get; set; }

        public bool _GCSelected { get; set; }
        /// <summary>
        /// Every assignment calls GCOnSelect or GCOnUnselect, even when the value does not change,
        /// so the title underline always matches the last value set.
        /// </summary>
        public bool GCSelected { 
            get { return _GCSelected; } 
            set
            {
                _GCSelected = value;
                if (value) GCOnSelect();
                else GCOnUnselect();
            }
        }

        /// <summary>
        /// The row is selectable only while it is visible, and assignments to this property are
        /// ignored.
        /// </summary>
        public bool GCIsSelectable { get { return this.IsVisible; } set { } }

        bool HasDropDown { get; set; }
        bool HasTextBox { get; set; }

        public SettingItem(string title, string desc, bool hasSwitch, bool hasSlider, bool hasDropDown = false, bool hasTextbox = false)
        {
            InitializeComponent();

            lblTitle.Text = title;
            lblDesc.Text = desc;

            lblDesc.FontSize = Controller.Theme.TextSize;

            HasDropDown = hasDropDown;
            HasTextBox = hasTextbox;

            Switch = null;

            // Only the first true flag, in the order switch, slider, drop-down, text box, builds a
            // control. For example, hasSwitch and hasSlider together give only a switch, although
            // HasDropDown and HasTextBox still record their flags.
            if (hasSwitch)
            {
                Switch = new Xamarin.Forms.Switch
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    ThumbColor = Xamarin.Forms.Color.White,
                    OnColor = Xamarin.Forms.Color.Green
                };

                Switch.Toggled += Switch_Toggled;

                layoutHorizontal.Children.Add(Switch);

            }
            else if (hasSlider)
            {
                sliderLayout.IsVisible = true;

                lblRight.FontSize = Controller.Theme.TextSize;
                lblLeft.FontSize = Controller.Theme.TextSize;

                Slider = new Xamarin.Forms.Slider
                {
                    ThumbColor = Controller.Theme.MainTextColor,
                };

                sliderLayout.Children.Add(Slider);

                var tapRight = new TapGestureRecognizer();

                // The right label steps the value down and the left label steps it up, and neither
                // does anything while the slider is disabled.
                tapRight.Tapped += (s, e) =>
                {
                    if (Slider.IsEnabled)
                        MoveSlider(false);

                };

                lblRight.GestureRecognizers.Add(tapRight);

                var tapLeft = new TapGestureRecognizer();

                tapLeft.Tapped += (s, e) =>
                {
                    if (Slider.IsEnabled)
                        MoveSlider(true);

                };

                lblLeft.GestureRecognizers.Add(tapLeft);
            }
            else if (hasDropDown)
            {
                dropdownLayout.IsVisible = true;
            }
            else if (hasTextbox)
            {
                textBoxLayout.IsVisible = true;

                tf.GetEntry().TextChanged += SettingItem_TextChanged;
            }

            var tap = new TapGestureRecognizer();

            // A tap anywhere on the row flips the switch on switch rows while it is enabled.
            // Switch_Toggled then reports the new state, so other row types ignore this tap.
            tap.Tapped += (sender, e) =>
            {
                if (hasSwitch)
                {
                    if (Switch.IsEnabled)
                        Switch.IsToggled = !Switch.IsToggled;
                }

            };

            SetColors();

            layout.GestureRecognizers.Add(tap);
        }

        void SettingItem_TextChanged(object sender, TextChangedEventArgs e)
        {
            OnTextChanged?.Invoke(tf.Text);
        }

        public void SetColors()
        {
            lblTitle.TextColor = Controller.Theme.MainTextColor;
            lblDesc.TextColor = Controller.Theme.LightTextColor;

            separator.BackgroundColor = Controller.Theme.SeparatorColor;

            layout.BackgroundColor = Controller.Theme.ItemColor;

            if(HasDropDown)
            {
                dd.SetColors();
            }
            else if(Slider != null)
            {
                Slider.MaximumTrackColor = Controller.Theme.PercentBarColor;
                Slider.ThumbColor = Controller.Theme.MainTextColor;
            }
            else if (HasTextBox)
            {
                tf.SetColors();
            }
        }

        void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            OnSwitchToggled?.Invoke(Switch.IsToggled);
        }

        void Slider_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // Snaps the slider to whole steps. Math.Round rounds halves to even by default, so 2.5
            // becomes 2 and 2.6 becomes 3 before the callback receives the integer.
            Slider.Value = Math.Round(e.NewValue);
            OnSliderMoved?.Invoke(Convert.ToInt32(Slider.Value));
        }

        void MoveSlider(bool plus)
        {
            // Clamps to the range 0 to Maximum. For example, with Maximum 4 a step up from 4 stays
            // at 4, and a step down from 0 stays at 0.
            Slider.Value = plus ? Math.Min(Slider.Maximum, Slider.Value + 1) : Math.Max(0, Slider.Value - 1);

            OnSliderMoved?.Invoke(Convert.ToInt32(Slider.Value));
        }

        /// <summary>
        /// Adds an extra recognizer next to the one the constructor installed, so a tap runs both
        /// handlers.
        /// </summary>
        public void OnClick(TapGestureRecognizer tap)
        {
            layout.GestureRecognizers.Add(tap);
        }

        public void SetDropDown(List<string> list, Action<object> onItemSelected)
        {
            dd.ItemsSource = list;
            dd.OnItemSelected = onItemSelected;

            dd.Build();
        }

        /// <summary>
        /// step becomes the maximum, so the slider offers the positions 0 to step. Each call adds
        /// another ValueChanged subscription.
        /// </summary>
        public void SetSlider(string right, string left, int step, Xamarin.Forms.Color backgroundColor)
        {
            Slider.Minimum = 0;
            Slider.Maximum = step;
            lblRight.Text = right;
            lblLeft.Text = left;
            Slider.MinimumTrackColor = backgroundColor;
            // The handler is attached only here, so values set on the slider before this call do
            // not reach OnSliderMoved.
            Slider.ValueChanged += Slider_ValueChanged;
        }

        public void SetParameter(bool value)
        {
            Switch.IsToggled = value;
        }

        /// <summary>
        /// Rows without Pro get a label suffix and are disabled, while Pro rows are left unchanged.
        /// </summary>
        public void SetPro()
        {
            if(!Controller.App.Pro)
            {
                lblTitle.Text += " (PRO)";

                Disable();
            }
        }

        /// <summary>
        /// Clearing the callback as well means later changes, for example from a tap on the row,
        /// are not reported. Text box rows are not affected.
        /// </summary>
        public void Disable()
        {
            if(Switch != null)
            {
                Switch.IsEnabled = false;

                OnSwitchToggled = null;
            }
            else if (Slider != null)
            {
                Slider.IsEnabled = false;

                OnSliderMoved = null;
            }
            else if (HasDropDown)
            {
                dd.Disable();
            }
        }

        public void SetParameter(string text)
        {
            dd.SetSelectedItem(text);
        }

        public void SetParameter(float value)
        {
            // Convert.ToInt32 rounds the float to the nearest integer with halves to even, so 2.5f
            // becomes 2.
            Slider.Value = Convert.ToInt32(value);
        }

        public void SetText(string text)
        {
            tf.Text = text;
        }

        /// <summary>
        /// Focuses an enabled drop-down or the text box, and otherwise flips an enabled switch.
        /// Slider rows do nothing on this button.
        /// </summary>
        public void GCButtonA()
        {
            if(HasDropDown)
            {
                if(dd.IsEnabled)
                {
                    dd.Focus();
                }
            }
            else if(HasTextBox)
            {
                tf.Focus();
            }
            else
            {
                if (Switch != null)
                {
                    if (Switch.IsEnabled)
                        Switch.IsToggled = !Switch.IsToggled;
                }
            }
        }

        public void GCOnSelect()
        {
            lblTitle.TextDecorations = TextDecorations.Underline;
        }

        public void GCOnUnselect()
        {
            lblTitle.TextDecorations = TextDecorations.None;
        }

        public void SetDescription(string text)
        {
            lblDesc.Text = text;
        }
    }
}
