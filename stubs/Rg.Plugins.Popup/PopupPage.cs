// Stand-in for the Rg.Plugins.Popup package (not served here): the popup page, with the members
// the app sets or overrides.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://rotorgames.com", "Rg.Plugins.Popup.Pages")]

namespace Rg.Plugins.Popup.Pages
{
    /// <summary>
    /// A page shown above the current page through <see cref="PopupNavigation"/>.
    /// </summary>
    public class PopupPage : ContentPage
    {
        /// <summary>
        /// Whether a tap on the background outside the content removes the popup.
        /// </summary>
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;

        /// <summary>
        /// Whether the content keeps clear of the system bars.
        /// </summary>
        public bool HasSystemPadding { get; set; } = true;

        /// <summary>
        /// Called on a background tap; returning true removes the popup.
        /// </summary>
        protected virtual bool OnBackgroundClicked()
        {
            return CloseWhenBackgroundIsClicked;
        }

        /// <summary>
        /// A tap on the background, as the platform reports it: the popup is removed when
        /// <see cref="OnBackgroundClicked"/> says so.
        /// </summary>
        public async Task SendBackgroundClick()
        {
            if (OnBackgroundClicked())
            {
                await PopupNavigation.Instance.RemovePageAsync(this);
            }
        }
    }
}
