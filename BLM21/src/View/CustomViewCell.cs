/*
 * Declares an empty ViewCell subclass with only a parameterless constructor.
 */
using Xamarin.Forms;

namespace BLM21.View
{
    public class CustomViewCell : ViewCell
    {
        public CustomViewCell()
        {
        }
    }
}
