/*
 * An Entry that takes its background from Controller.UserConfig.Theme and its text color from
 * Controller.Theme, once, when constructed.
 */
using BLM21.Control;
using Xamarin.Forms;

namespace BLM21.Renderer
{
    public class CustomEntry : Entry
    {
        public CustomEntry() : base()
        {
            BackgroundColor = Controller.UserConfig.Theme.ChipBackgroundColor;
            TextColor = Controller.Theme.MainTextColor;
        }
    }
}
