using Xamarin.Forms;

namespace BLM21.Renderer
{
    /// <summary>
    /// A small image in a list cell.
    /// </summary>
    public class ListImage : Xamarin.Forms.View
    {
        /// <summary>
        /// "" shows nothing but keeps the image's place; a value containing '/' is a file path or
        /// URI; any other value is the name of an image bundled with the app (".png" optional). Null is
        /// stored as "".
        /// </summary>
        public static readonly BindableProperty SourceProperty = BindableProperty.Create("Source", typeof(string), typeof(ListImage), "", defaultBindingMode: BindingMode.OneWay, coerceValue: (bindable, value) => value ?? "");

        public string Source
        {
            set
            {
                SetValue(SourceProperty, value);
            }
            get
            {
                return (string)GetValue(SourceProperty);
            }
        }
    }
}
