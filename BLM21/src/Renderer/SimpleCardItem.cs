/*
 * Builds a framed card whose parts are stacked in this order: a header row (a hidden 30x30 image
 * and a bold title), a grey description, a stack of rows, a slot for one layout from the caller
 * and a hidden small button. Callers fill it through Build, SetHeaderImage, AddItem and
 * SetCustomLayout. OnClick runs from a tap on the frame or from GCButtonA. When a game controller
 * selects the card, the frame border takes the main text colour; unselecting puts back the
 * separator colour the card starts with.
 */
using BLM21.Control;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace BLM21.Renderer
{
    /// <summary>
    /// Card with a title (and optional header image), a description, a list of three-part rows
    /// (e.g. year, team logo, winner), an optional custom layout and a "VIEW MORE" button. A tap
    /// on the card, or the controller A button, runs OnClick.
    /// </summary>
    public class SimpleCardItem : ContentView, IGameController
    {
        /// <summary>
        /// These read and write the inner controls directly, so a later Build overwrites Title and
        /// ButtonVisible.
        /// </summary>
        public string Title { get => lblTitle.Text; set => lblTitle.Text = value; }
        public TextAlignment TitlePosition { get => lblTitle.HorizontalTextAlignment; set => lblTitle.HorizontalTextAlignment = value; }
        public bool DescVisible { get => lblDesc.IsVisible; set => lblDesc.IsVisible = value; }
        public bool ButtonVisible { get => button.IsVisible; set => button.IsVisible = value; }
        public Action OnClick { get; set; }

        /// <summary>
        /// The rows added by AddItem, in order.
        /// </summary>
        public IList<Xamarin.Forms.View> Items => itemsLayout.Children;

        private Frame frame;
        private Image imgHeader;
        private Label lblTitle;
        private Label lblDesc;
        private StackLayout itemsLayout;
        private ContentView customLayout;
        private CustomButton button;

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
        /// Hidden cards are skipped; assignments are ignored.
        /// </summary>
        public bool GCIsSelectable { get => IsVisible; set { } }

        public SimpleCardItem()
        {
            // Stays hidden until SetHeaderImage gets a non-empty source, so by default the header
            // holds only the title.
            imgHeader = new Image { HeightRequest = 30, WidthRequest = 30, Aspect = Aspect.AspectFit, IsVisible = false };
            lblTitle = new Label
            {
                FontSize = 16,
                FontAttributes = FontAttributes.Bold,
                TextColor = Controller.Theme.MainTextColor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
            };
            var header = new StackLayout { Orientation = StackOrientation.Horizontal };
            header.Children.Add(imgHeader);
            header.Children.Add(lblTitle);

            lblDesc = new Label { FontSize = 13, TextColor = Controller.Theme.LightTextColor };
            itemsLayout = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 5 };
            customLayout = new ContentView();
            // Hidden until Build is called with showButton true. No click handler is attached
            // here; GetButton hands this same button to callers.
            button = new CustomButton { Text = "VIEW MORE", BackgroundColor = Controller.Theme.DrawerSelectedColor, IsVisible = false };
            button.BuildSmall();

            var layout = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 10 };
            layout.Children.Add(header);
            layout.Children.Add(lblDesc);
            layout.Children.Add(itemsLayout);
            layout.Children.Add(customLayout);
            layout.Children.Add(button);

            frame = new Frame
            {
                Content = layout,
                HasShadow = false,
                CornerRadius = 10,
                Padding = 15,
                BackgroundColor = Controller.Theme.ItemColor,
                BorderColor = Controller.Theme.SeparatorColor,
            };
            Content = frame;
            // This padding lies outside the frame, so taps on it do not reach the frame's tap
            // recognizer.
            Padding = new Thickness(10, 5);

            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                OnClick?.Invoke();
            };
            frame.GestureRecognizers.Add(tap);
        }

        public void Build(string title, string desc)
        {
            // The two-argument form leaves the button hidden, and hides it again if it was shown.
            Build(title, desc, false);
        }

        public void Build(string title, string desc, bool showButton)
        {
            Title = title;
            SetDescription(desc);
            ButtonVisible = showButton;
        }

        public void SetDescription(string desc)
        {
            lblDesc.Text = desc;
        }

        public void SetHeaderImage(string source)
        {
            imgHeader.Source = source;
            // A null or empty source hides the image, so no blank 30-wide slot stays in the
            // header.
            imgHeader.IsVisible = !string.IsNullOrEmpty(source);
        }

        /// <summary>
        /// Adds a row: the first text on the left, the image named by the second, the third text
        /// filling the rest.
        /// </summary>
        public void AddItem(string left, string image, string text)
        {
            var row = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 10 };
            // The fixed width of 45 on the first label lines up the image and text columns across
            // rows.
            row.Children.Add(new Label { Text = left, FontSize = 13, WidthRequest = 45, TextColor = Controller.Theme.LightTextColor, VerticalTextAlignment = TextAlignment.Center });
            row.Children.Add(new Image { Source = image, HeightRequest = 20, WidthRequest = 20, Aspect = Aspect.AspectFit });
            row.Children.Add(new Label { Text = text, FontSize = 13, TextColor = Controller.Theme.MainTextColor, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalTextAlignment = TextAlignment.Center });
            // Rows accumulate; call ClearItems first when refilling the card.
            itemsLayout.Children.Add(row);
        }

        public void ClearItems()
        {
            itemsLayout.Children.Clear();
        }

        public void SetCustomLayout(StackLayout layout)
        {
            // Replaces any layout given before, so only one custom layout is shown at a time.
            customLayout.Content = layout;
        }

        /// <summary>
        /// The layout given to SetCustomLayout, or null.
        /// </summary>
        public Layout<Xamarin.Forms.View> GetCustomLayout()
        {
            return customLayout.Content as Layout<Xamarin.Forms.View>;
        }

        public CustomButton GetButton()
        {
            return button;
        }

        public void GCButtonA()
        {
            // Runs the same action as a tap on the frame; nothing happens while OnClick is null.
            OnClick?.Invoke();
        }

        public void GCOnSelect()
        {
            frame.BorderColor = Controller.Theme.MainTextColor;
        }

        public void GCOnUnselect()
        {
            // Goes back to the border colour set in the constructor, not to transparent, so the
            // card keeps its outline.
            frame.BorderColor = Controller.Theme.SeparatorColor;
        }
    }
}
