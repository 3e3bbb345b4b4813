using BLM21.Control;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace BLM21.Renderer
{
    /// <summary>
    /// Titled picker of strings. A choice made by the user, or by setting SelectedIndex or
    /// SelectedItem, calls OnItemSelected with object[] { int index, string text };
    /// SetSelectedIndex and SetSelectedItem change the choice without calling it.
    /// </summary>
    public class DropDown : ContentView, IGameController
    {
        public List<string> ItemsSource { get; set; }
        public Action<object> OnItemSelected { get; set; }
        public string Title { get; set; }

        public int SelectedIndex
        {
            get => picker.SelectedIndex;
            set => picker.SelectedIndex = value;
        }

        /// <summary>
        /// "" when nothing is chosen. Setting a text that is not listed clears the choice.
        /// </summary>
        public string SelectedItem
        {
            get => picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "";
            set => picker.SelectedIndex = picker.Items.IndexOf(value);
        }

        private Label lblTitle;
        private Frame frame;
        private Picker picker;
        private bool Silent { get; set; }
        private bool Error { get; set; }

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
        /// Hidden or disabled drop-downs are skipped; assignments are ignored.
        /// </summary>
        public bool GCIsSelectable { get => IsVisible && IsEnabled; set { } }

        public DropDown()
        {
            ItemsSource = new List<string>();
            Title = "";
            lblTitle = new Label
            {
                TextColor = Color.Gray,
                FontSize = 13,
                IsVisible = false,
                Margin = new Thickness(10, 5),
            };
            picker = new Picker
            {
                FontSize = 13,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            frame = new Frame
            {
                Content = picker,
                Padding = new Thickness(10, 0),
                Margin = 0,
                HasShadow = false,
                CornerRadius = 15,
                BorderColor = Color.Transparent,
            };
            var layout = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0 };
            layout.Children.Add(lblTitle);
            layout.Children.Add(frame);
            Content = layout;

            picker.SelectedIndexChanged += (s, e) =>
            {
                if (!Silent && picker.SelectedIndex >= 0)
                {
                    OnItemSelected?.Invoke(new object[] { picker.SelectedIndex, SelectedItem });
                }
            };
            SetColors();
        }

        public DropDown(List<string> items, Action<object> onSelected) : this()
        {
            ItemsSource = items;
            OnItemSelected = onSelected;
        }

        /// <summary>
        /// Fills the picker from ItemsSource and shows Title above it when there is one. The
        /// previous text stays chosen if it is still listed; otherwise the first item is.
        /// </summary>
        public void Build()
        {
            string previous = SelectedItem;
            Silent = true;
            picker.Items.Clear();
            foreach (string item in ItemsSource ?? new List<string>())
            {
                picker.Items.Add(item);
            }
            picker.SelectedIndex = picker.Items.Count == 0 ? -1 : Math.Max(0, picker.Items.IndexOf(previous));
            Silent = false;
            lblTitle.Text = Title;
            lblTitle.IsVisible = !string.IsNullOrEmpty(Title);
            picker.Title = Title;
        }

        public void Build(List<string> items, Action<object> onSelected, string title)
        {
            ItemsSource = items;
            OnItemSelected = onSelected;
            Title = title;
            Build();
        }

        public void SetItemSource(List<string> items)
        {
            ItemsSource = items;
            Build();
        }

        public void SetSelectedIndex(int index)
        {
            Silent = true;
            picker.SelectedIndex = index;
            Silent = false;
        }

        public void SetSelectedItem(string item)
        {
            SetSelectedIndex(picker.Items.IndexOf(item));
        }

        /// <summary>
        /// Shows the title and border in red while the choice is not valid.
        /// </summary>
        public void SetError(bool error)
        {
            Error = error;
            lblTitle.TextColor = error ? Color.Red : Color.Gray;
            frame.BorderColor = error ? Color.Red : (GCSelected ? Controller.Theme.MainTextColor : Color.Transparent);
        }

        public void SetColors()
        {
            frame.BackgroundColor = Controller.UserConfig.Theme.ChipBackgroundColor;
            picker.BackgroundColor = Controller.UserConfig.Theme.ChipBackgroundColor;
            picker.TextColor = IsEnabled ? Controller.Theme.MainTextColor : Controller.Theme.LightTextColor;
        }

        public void Enable()
        {
            IsEnabled = true;
            SetColors();
        }

        public void Disable()
        {
            IsEnabled = false;
            SetColors();
        }

        /// <summary>
        /// Opens the list of choices.
        /// </summary>
        public new bool Focus()
        {
            return picker.Focus();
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
            frame.BorderColor = Error ? Color.Red : Color.Transparent;
        }
    }
}
