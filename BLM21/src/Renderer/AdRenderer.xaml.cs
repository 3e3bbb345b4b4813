/*
 * Hosts an ad slot that either holds an AdView or shows a red fallback layout which, when pressed,
 * pushes a ProNotification popup. The choice reads the shared Controller.App flags Ads and
 * AdsActive once, at construction; AdView's methods write AdsActive and the error fields back into
 * that same shared state.
 */
using BLM21.Control;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace BLM21.Renderer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdRenderer : ContentView
    {
        public AdRenderer()
        {
            InitializeComponent();
            LayoutFactory.SetPress(defaultLayout, () => { PopupNavigation.Instance.PushAsync(new Notifications.ProNotification(null), true); });
            defaultLayout.BackgroundColor = Controller.Theme.HLMRed;

            layout.BackgroundColor = Controller.Theme.ContentColor;
            // Both layouts start hidden, so with Ads off neither one shows.
            defaultLayout.IsVisible = false;
            adLayout.IsVisible = false;

            if (Controller.App.Ads)
            {
                adLayout.Children.Add(new AdView());
                // Exactly one of the two layouts ends up visible.
                adLayout.IsVisible = Controller.App.AdsActive;
                defaultLayout.IsVisible = !Controller.App.AdsActive;

            }
        }

        public void SetBackgroundColor(Color c)
        {
            layout.BackgroundColor = c;
        }

        public void AddBlock()
        {
            if(!Controller.App.Ads)
                layout.Children.Add(new Block());
        }
    }

    public class AdView : Xamarin.Forms.View
    {
        public void SetInactive(int code, string description)
        {
            Controller.App.AdsErrorCode = code;
            Controller.App.AdsActive = false;
            Controller.App.AdsErrorDescription = description;
        }

        public void SetActive()
        {
            // Resets the code to 0 but leaves any earlier error description in place.
            Controller.App.AdsErrorCode = 0;
            Controller.App.AdsActive = true;
        }
    }

    public class AdViewInterstitial : Xamarin.Forms.View
    {

    }

    public class AndroidHeaderView : StackLayout
    {
    }
}
