/*
 * Declares a compiled-XAML page whose constructor performs no setup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TradeView : ContentPage
    {
        public TradeView()
        {
        }
    }
}
