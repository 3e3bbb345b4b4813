/*
 * Draws a section title as a rounded chip holding one bold label. The chip stays hidden until Text
 * is set to something non-empty. The Text change handler writes the label and switches the frame's
 * visibility, and the TextColor handler recolours the label. SetColors replaces the frame fill and
 * sends the text colour through TextColor, so that same handler applies it.
 */
using BLM21.Control;
using Xamarin.Forms;

namespace BLM21.Renderer
{
    /// <summary>
    /// Section title chip ("Team Awards", "Employed Coaches", ...). Without a text it is an empty
    /// gap that separates two sections.
    /// </summary>
    public class Block : ContentView
    {
        /// <summary>
        /// The default "" is not a change, so the handler does not run for a new Block, and the
        /// frame stays hidden as the constructor leaves it.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(Block), "", propertyChanged: (b, o, n) => ((Block)b).SetText((string)n));
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(Block), Color.White, propertyChanged: (b, o, n) => ((Block)b).label.TextColor = (Color)n);
        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        private Frame frame;
        private Label label;

        public Block()
        {
            // label is assigned only here, so TextColor still reads its default, White, and no
            // change handler can have touched label yet.
            label = new Label
            {
                TextColor = TextColor,
                FontSize = 13,
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center,
            };
            frame = new Frame
            {
                Content = label,
                HasShadow = false,
                CornerRadius = 12,
                Padding = new Thickness(10, 5),
                BackgroundColor = Controller.Theme.DrawerSelectedColor,
                IsVisible = false,
            };
            Content = frame;
            HorizontalOptions = LayoutOptions.Start;
            Padding = new Thickness(10, 10, 10, 5);
            MinimumHeightRequest = 10;
        }

        private void SetText(string text)
        {
            label.Text = text;
            // Both null and "" hide the frame, leaving the view's own padding as the gap between
            // sections.
            frame.IsVisible = !string.IsNullOrEmpty(text);
        }

        /// <summary>
        /// Colours the chip and its text, e.g. with a team colour and the text colour that reads
        /// on it.
        /// </summary>
        public void SetColors(Color background, Color text)
        {
            frame.BackgroundColor = background;
            // Setting the property rather than label.TextColor keeps the TextColor getter in step
            // with what is shown.
            TextColor = text;
        }
    }
}
