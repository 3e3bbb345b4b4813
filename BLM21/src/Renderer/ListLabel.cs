using Xamarin.Forms;

namespace BLM21.Renderer
{
    /// <summary>
    /// A list cell's text, drawn on Android by AndroidListLabel either as plain text or as a badge
    /// (rounded background in BadgeColor behind the text).
    /// </summary>
    public class ListLabel : Label
    {
        /// <summary>
        /// The renderer sets the badge background again on every property change, so a new colour
        /// shows at once.
        /// </summary>
        public static readonly BindableProperty BadgeColorProperty = BindableProperty.Create("BadgeColor", typeof(Color), typeof(ListLabel), Color.Transparent, defaultBindingMode: BindingMode.OneWay);

        public Color BadgeColor
        {
            set
            {
                SetValue(BadgeColorProperty, value);
            }
            get
            {
                return (Color)GetValue(BadgeColorProperty);
            }
        }

        /// <summary>
        /// Shrinks the text from FontSize down to FontSize - 5 to fit the cell. Read once, when the
        /// native view is made.
        /// </summary>
        public bool AutoSize { get; set; }

        /// <summary>
        /// Draws the text as a badge. Read once, when the native view is made.
        /// </summary>
        public bool IsBadge { get; set; }
    }
}
