/*
 * Shows a themed modal popup with a spinner and an optional message, which closes when the user
 * taps outside it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

using BLM21.Control;

namespace BLM21.Notifications
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WaitingNotification : PopupPage
    {
        public WaitingNotification(string message)
        {
            InitializeComponent();

            // An empty message hides the label; a null message is not matched here, so the label
            // stays visible.
            if (message == "")
                label.IsVisible = false;
                
            layout.BackgroundColor = Controller.Theme.ItemColor;
            label.TextColor = Controller.Theme.MainTextColor;

            label.Text = message;
            wait.Color = Controller.Theme.MainTextColor;
        }

        protected override bool OnBackgroundClicked()
        {
            // Pops the topmost popup on the stack, then returns the base handler's result.
            PopupNavigation.Instance.PopAsync(true);
            return base.OnBackgroundClicked();
        }
    }
}
