using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Notifications;
using BLM21.Visual;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace BLM21.View
{
    /// <summary>
    /// The roster editor hub, opened from the main menu's Roster tile and the drawer's Roster item.
    /// The main menu hands it an action that hides the menu's roster banner once the hub is seen.
    /// </summary>
    public class RosterMenu : HLMPage
    {
        private StackLayout stk;
        private Action OnSeen { get; set; }

        public RosterMenu(Action onSeen = null, bool showAd = true) : base(showAd)
        {
            OnSeen = onSeen;
            stk = new StackLayout() { Orientation = StackOrientation.Vertical, Spacing = 0 };
            Content = stk;
            Render();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            OnSeen?.Invoke();
        }

        /// <summary>
        /// Downloads the file at url (a web address, or a file of this device) to path under a
        /// waiting popup that shows its size in MB, then runs onDownloaded. A failed download shows
        /// an error and skips onDownloaded.
        /// </summary>
        public static async void SetDownloadAlert(string url, string path, float size, Func<Task> onDownloaded)
        {
            await PopupNavigation.Instance.PushAsync(new WaitingNotification("Downloading (" + size.ToString("0.00") + "MB)"));
            bool success = true;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                Uri uri;
                if (Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                {
                    using (var client = new HttpClient())
                    {
                        File.WriteAllBytes(path, await client.GetByteArrayAsync(uri));
                    }
                }
                else
                {
                    File.Copy(uri != null && uri.IsFile ? uri.LocalPath : url, path, true);
                }
            }
            catch (Exception)
            {
                success = false;
            }
            await PopupNavigation.Instance.PopAsync();

            if (success)
            {
                await onDownloaded();
            }
            else
            {
                Controller.Notification("Download failed. Try again", NotificationType.Error);
            }
        }

        public override void SetText()
        {
            Title = "Roster";
            Controller.SetTitle(Title);
        }

        public override void SetColors()
        {
            stk.BackgroundColor = Theme.ContentColor;
        }

        public override void SetImages()
        {
        }

        public override void SetGestures()
        {
        }

        public override void SetToolbar()
        {
            InitToolbar();
        }
    }
}
