using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Lists;
using BLM21.Notifications;
using BLM21.Renderer;
using BLM21.Visual;
using LegacyCore.Model;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace BLM21.View
{
    /// <summary>
    /// The roster editor hub, opened from the main menu's Roster tile and the drawer's Roster item:
    /// tiles to the editors of the active roster (players, teams, leagues, coaches), to roster
    /// management and to the community rosters. The main menu hands it an action that hides the
    /// menu's roster banner once the hub is seen.
    /// </summary>
    public class RosterMenu : HLMPage
    {
        private ScrollView sv;
        private StackLayout layout;
        private Action OnSeen { get; set; }

        public RosterMenu(Action onSeen = null, bool showAd = true) : base(showAd)
        {
            OnSeen = onSeen;
            layout = new StackLayout() { Orientation = StackOrientation.Vertical, Padding = new Thickness(20, 20), Spacing = 15 };
            sv = new ScrollView() { Orientation = ScrollOrientation.Vertical, Content = layout };
            Content = sv;
            Render();
            Constructor();
        }

        /// <summary>
        /// One tile a destination, in the look and controller rows of PlayerEditor's tiles.
        /// </summary>
        void Constructor()
        {
            layout.Children.Clear();
            Controller.App.SetContentWidth(layout, 0);
            layout.WidthRequest = Math.Min(600, Controller.GetWidth());
            var tiles = new List<(string title, string desc, Action action)>
            {
                ("PLAYERS", "Create, edit, rename and trade players", () => Controller.Push(new PlayerEditor(), true)),
                ("TEAMS", "Create and edit teams", () => Controller.Push(new CreateTeam(false), true)),
                ("LEAGUES", "Rename leagues, divisions and awards", OpenLeagues),
                ("COACHES", "Create and edit coaches", OpenCoaches),
                ("ROSTERS", "Set active, duplicate, merge, export, import", () => Controller.Push(new RosterSelector(), true)),
                ("COMMUNITY", "Download rosters made by the community", OpenCommunity),
            };
            foreach (var tile in tiles)
            {
                Frame f = new Frame() { HasShadow = false, Padding = 0, Margin = 0, CornerRadius = 5, BorderColor = Controller.Theme.SeparatorColor, BackgroundColor = Controller.Theme.ItemColor };
                StackLayout sl = new StackLayout() { Orientation = StackOrientation.Vertical, Padding = new Thickness(0, 12), Spacing = 8 };
                sl.Children.Add(new Label() { FontSize = Controller.Theme.VeryBigTextSize, HorizontalOptions = LayoutOptions.CenterAndExpand, TextColor = Controller.Theme.MainTextColor, FontAttributes = FontAttributes.Bold, Text = tile.title });
                sl.Children.Add(new StackLayout() { HeightRequest = 5, WidthRequest = 30, HorizontalOptions = LayoutOptions.Center, BackgroundColor = Controller.Theme.HLMRed });
                sl.Children.Add(new Label() { FontSize = Controller.Theme.SmallTextSize, TextColor = Controller.Theme.LightTextColor, HorizontalOptions = LayoutOptions.CenterAndExpand, Text = tile.desc });
                f.Content = sl;
                layout.Children.Add(f);
                LayoutFactory.SetPress(f, tile.action);
                GameControllerArray.AddRow(new List<IGameController>() { new GenericGameController(
                    delegate { f.BorderColor = Theme.MainTextColor; },
                    delegate { f.BorderColor = Theme.SeparatorColor; },
                    tile.action, delegate { }) });
            }
            GameControllerArray.SetActive(0, 0);
        }

        /// <summary>
        /// A choice popup: one button an entry, then CANCEL.
        /// </summary>
        static void Choose(string title, List<(string text, Action action)> entries)
        {
            List<CustomButton> buttons = LayoutFactory.GetButtons(entries.Select(x => x.text).Concat(new[] { "CANCEL" }).ToList(), entries.Select(x => false).Concat(new[] { true }).ToList());
            for (int i = 0; i < entries.Count; i++)
            {
                Action action = entries[i].action;
                buttons[i].OnClick = async () =>
                {
                    await PopupNavigation.Instance.PopAsync();
                    action();
                };
            }
            buttons[entries.Count].OnClick = async () => await PopupNavigation.Instance.PopAsync();
            PopupNavigation.Instance.PushAsync(new Alert(null, title, "", buttons, noSign: true, noNavBar: true));
        }

        /// <summary>
        /// The league to edit, among the active roster's.
        /// </summary>
        void OpenLeagues()
        {
            Choose("Leagues", SportLeague.Instance.Leagues.Select(x => (x.Name.ToUpper(), (Action)(() => Controller.Push(new LeagueEditor(x, () => Controller.Notification("League updated", NotificationType.Success)), true)))).ToList());
        }

        /// <summary>
        /// CREATE a coach, or edit one of the coaches the active roster has; the choice comes
        /// back once a coach is saved.
        /// </summary>
        void OpenCoaches()
        {
            var entries = new List<(string, Action)> { ("CREATE", () => Controller.Push(new CoachEditor(OpenCoaches), true)) };
            entries.AddRange(SportLeague.Instance.CustomsCoaches.OrderBy(x => x.LastName).Select(x => (x.FirstName + " " + x.LastName, (Action)(() => Controller.Push(new CoachEditor(x, OpenCoaches), true)))));
            Choose("Coaches", entries);
        }

        /// <summary>
        /// The community list reads SportLeague.Instance.Rosters: the cached list, or the
        /// community's when the cache is a day old.
        /// </summary>
        async void OpenCommunity()
        {
            var storage = new RosterStorage();
            await storage.Load();
            SportLeague.Instance.Rosters = storage.Rosters;
            Controller.Push(new CommunityRoster(), true);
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
            layout.BackgroundColor = Theme.ContentColor;
            sv.BackgroundColor = Theme.ContentColor;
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
