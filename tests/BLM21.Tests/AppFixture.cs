using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using BLM21;
using BLM21.Control;
using BLM21.Host;
using BLM21.Renderer;
using BLM21.View;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using View = Xamarin.Forms.View;
using Xunit;

// Every test works on the one process-wide league (SportLeague.Instance), so none run at the
// same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BLM21Tests
{
    /// <summary>
    /// The app's tests share the process-wide app state (Controller, SportLeague.Instance), so
    /// they run one at a time.
    /// </summary>
    [CollectionDefinition("App", DisableParallelization = true)]
    public class AppCollection
    {
    }

    /// <summary>
    /// Starts the app through the host, as the phone does, on a storage folder of its own.
    /// </summary>
    internal static class AppFixture
    {
        public static string NewDataFolder()
        {
            string data = Directory.CreateTempSubdirectory("blm21-app-").FullName;
            Environment.SetEnvironmentVariable("BLM21_DATA", data);
            return data;
        }

        public static App Start()
        {
            CloseAllPopups();
            return HostApp.Start();
        }

        /// <summary>
        /// Closes every popup, as the user answering them does.
        /// </summary>
        public static void CloseAllPopups()
        {
            HostApp.RunUiLoop();
            while (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                ClosePopup();
            }
        }

        /// <summary>
        /// Closes the top popup, then lets the UI loop run (the popup leaves the stack).
        /// </summary>
        public static void ClosePopup()
        {
            PopupNavigation.Instance.PopAsync();
            HostApp.RunUiLoop();
        }

        /// <summary>
        /// Clicks the button as the user does, then lets the UI loop run (what the click posted
        /// runs, the popups it closed leave, the pages it showed appear).
        /// </summary>
        public static void Click(Button button)
        {
            ((IButtonController)button).SendClicked();
            HostApp.RunUiLoop();
        }

        /// <summary>
        /// Starts the first challenge's career from the main menu, as the user does; that challenge.
        /// </summary>
        public static LegacyCore.Model.LegacyChallenge StartFirstChallenge(App app)
        {
            Tap(HostApp.CurrentPage(app), "Challenges");
            LegacyCore.Model.LegacyChallenge challenge = LegacyCore.Model.SportLeague.Instance.Challenges[0];
            Tap(Assert.IsType<ChallengeMenu>(HostApp.CurrentPage(app)), challenge.GetTitle());
            Click(Assert.IsType<Settings>(HostApp.CurrentPage(app)), "START CAREER");
            return challenge;
        }

        /// <summary>
        /// Clicks the element's visible button of that text, as Click(Button) does.
        /// </summary>
        public static void Click(Element page, string text)
        {
            Click(Descendants(page).OfType<Button>().First(x => x.Text == text && x.IsVisible));
        }

        /// <summary>
        /// Lets the UI loop run until the condition holds (what the app awaits goes on there), for
        /// at most ten seconds; whether it holds.
        /// </summary>
        public static bool RunUiLoopUntil(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            HostApp.RunUiLoop();
            while (!done() && DateTime.Now < end)
            {
                System.Threading.Thread.Sleep(20);
                HostApp.RunUiLoop();
            }
            return done();
        }

        /// <summary>
        /// Every element below the given one, depth first.
        /// </summary>
        public static IEnumerable<Element> Descendants(Element element)
        {
            foreach (Element child in ((IElementController)element).LogicalChildren)
            {
                yield return child;
                foreach (Element below in Descendants(child))
                {
                    yield return below;
                }
            }
        }

        /// <summary>
        /// Chooses the item of a picker as the phone's picker dialog does: the picker takes the
        /// focus, the item is selected, the focus leaves it.
        /// </summary>
        public static void Choose(Picker picker, string item)
        {
            picker.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            picker.SelectedItem = item;
            picker.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            HostApp.RunUiLoop();
        }

        /// <summary>
        /// Taps the drawer item and waits for the new page it shows (the drawer opens pages after
        /// a short delay).
        /// </summary>
        public static T Open<T>(App app, string item) where T : Page => Assert.IsType<T>(SeasonPagesTests.Open(app, item));

        /// <summary>
        /// Opens the News page, taps the filter's badge and gives the page's list with the rows
        /// it shows.
        /// </summary>
        public static (ListView list, List<NewsRowItem> rows) ShowNews(App app, string filter)
        {
            BLM21.View.News page = Open<BLM21.View.News>(app, "News");
            Badge badge = Descendants(page).OfType<Badge>().First(x => x.Text == filter);
            badge.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(badge);
            HostApp.RunUiLoop();
            ListView list = Descendants(page).OfType<ListView>().Single();
            return (list, list.ItemsSource.Cast<NewsRowItem>().ToList());
        }

        /// <summary>
        /// Taps the first view holding a tap gesture whose label shows the text, then lets the UI
        /// loop run (the pages it showed appear).
        /// </summary>
        public static void Tap(Page page, string text)
        {
            View view = Descendants(page).OfType<View>().First(x => x.GestureRecognizers.OfType<TapGestureRecognizer>().Any()
                && Descendants(x).OfType<Label>().Any(y => y.Text == text));
            view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view);
            HostApp.RunUiLoop();
        }
    }
}
