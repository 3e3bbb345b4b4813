using Xamarin.Forms;

namespace BLM21.Renderer
{
    /// <summary>
    /// A thin bar in a list cell: a track in BarColor whose left part, Percent out of 100, is
    /// filled with ValueColor.
    /// </summary>
    public class ListPercentBar : Xamarin.Forms.View
    {
        /// <summary>
        /// Out of 100: 25 fills a quarter of the track.
        /// </summary>
        public static readonly BindableProperty PercentProperty = BindableProperty.Create("Percent", typeof(double), typeof(ListPercentBar), 0d, defaultBindingMode: BindingMode.OneWay);

        public double Percent
        {
            set
            {
                SetValue(PercentProperty, value);
            }
            get
            {
                return (double)GetValue(PercentProperty);
            }
        }

        /// <summary>
        /// The fill colour; the renderer applies it again on every property change.
        /// </summary>
        public static readonly BindableProperty ValueColorProperty = BindableProperty.Create("ValueColor", typeof(Color), typeof(ListPercentBar), Color.Gray, defaultBindingMode: BindingMode.OneWay);

        public Color ValueColor
        {
            set
            {
                SetValue(ValueColorProperty, value);
            }
            get
            {
                return (Color)GetValue(ValueColorProperty);
            }
        }

        /// <summary>
        /// The track colour, read once when the native view is made.
        /// </summary>
        public Color BarColor { get; set; } = Color.LightGray;
    }
}
