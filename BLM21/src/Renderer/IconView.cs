/*
 * Defines a Xamarin.Forms view with two bindable properties, a foreground Color and a string
 * Source, whose wrappers keep values in the bindable property store so bindings and renderers can
 * use them.
 */
using Xamarin.Forms;

namespace BLM21.Renderer
{
    public class IconView : Xamarin.Forms.View
    {
        /// <summary>
        /// The default is default(Color), and OneWay sends binding values into the view only.
        /// </summary>
        public static readonly BindableProperty ForegroundProperty = BindableProperty.Create("Foreground", typeof(Color), typeof(IconView), default(Color), defaultBindingMode: BindingMode.OneWay);

        public Color Foreground
        {
            set
            {
                // Bindings set the value through the property store, not this setter, so add no
                // logic here.
                SetValue(IconView.ForegroundProperty, value);
            }
            get
            {
                return (Color)GetValue(ForegroundProperty);
            }
        }

        /// <summary>
        /// Source defaults to null, so readers must handle an unset source.
        /// </summary>
        public static readonly BindableProperty SourceProperty = BindableProperty.Create("Source", typeof(string), typeof(IconView), null, defaultBindingMode: BindingMode.OneWay);

        public string Source
        {
            set
            {
                SetValue(IconView.SourceProperty, value);
            }
            get
            {
                return (string)GetValue(SourceProperty);
            }
        }
    }
}
