/*
 * Builds the main menu's tiles and routes controller input to them. SetVertical picks the phone or
 * tablet grid, creates the tiles through SetMenuItem and places each one in its row with
 * AddDouble. Every SetMenuItem call also appends one row to GameControllerArray, so the order of
 * creation is the order a controller steps through, and SetActive(0, 0) then focuses the first
 * tile. OnSizeAllocated swaps GameControllerArray between the horizontal and vertical arrays as
 * the orientation changes. ButtonA, Pad and LeftJoyStick forward controller input to the active
 * array or to the scroll view, while Feedback, Social and CheckNewVersion open popups, most of
 * whose buttons close the popup before acting.
 */
using BLM21.Control;
using BLM21.Notifications;
using BLM21.Renderer;
using Plugin.LatestVersion;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace BLM21.View
{
    public partial class MainMenu : ContentPage, IGameControllerArray
    {
        private void SetVertical()
        {
            // This runs before any tile is created, because each SetMenuItem call below appends a
            // row to GameControllerArray.
            SetVerticalGameController();
            // Only the Phone idiom uses the phone grid; tablets and every other idiom take the
            // else branch, which builds the same tiles in the tablet rows.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                gridVerticalTablet.IsVisible = false;
                gridVerticalPhone.IsVisible = true;
                // Tiles are created in a fixed order: New Career, Load Career, Challenges, Roster,
                // Pro, Feedback, Settings, Social. That order is also the controller row order, 0
                // to 7.
                AddDouble(rowOneOnePhoneVert, SetMenuItem("New Career", "Classic or fantasy!", () =>
                {
                    Controller.Push(new ModeSelection(), false);
                }));
                AddDouble(rowOneTwoPhoneVert, SetMenuItem("Load Career", "Play your latest career", () =>
                {
                    Controller.Push(new LoadCareer(), false);
                }));
                AddDouble(rowTwoOnePhoneVert, SetMenuItem("Challenges", "30 teams, 30 challenges", () =>
                {
                    Controller.Push(new ChallengeMenu(), false);
                }));
                AddDouble(rowTwoTwoPhoneVert, SetMenuItem("Roster", "Create your own basketball universe", () =>
                {
                    Controller.Push(new RosterMenu(HideRosterBanner, false), false);
                }));
                // Both branches open the same popup and differ only in subtitle. When the user is
                // not Pro, PriceString is passed as bannerText, so a price banner appears above
                // the title. The popup's callback checks Pro again and calls SetMainMenu only if
                // it is now set.
                if (Controller.App.Pro)
                    AddDouble(rowThreeOnePhoneVert, SetMenuItem("Pro", "Thank you!", async () => { await PopupNavigation.Instance.PushAsync(new ProNotification(() => { if (Controller.App.Pro) { Controller.App.SetMainMenu(); } }), true); }));
                else
                    AddDouble(rowThreeOnePhoneVert, SetMenuItem("Pro", "Unlock more features", async () => { await PopupNavigation.Instance.PushAsync(new ProNotification(() => { if (Controller.App.Pro) { Controller.App.SetMainMenu(); } }), true); }, Controller.App.PriceString));
                AddDouble(rowThreeTwoPhoneVert, SetMenuItem("Feedback", "Let us know", Feedback));
                AddDouble(rowFourOnePhoneVert, SetMenuItem("Settings", "General settings", () =>
                {
                    Controller.Push(new Settings(true), true);

                }));
                AddDouble(rowFourTwoPhoneVert, SetMenuItem("Social", "Reddit, Instagram, Twitter", Social));
            }
            else
            {
                // This branch mirrors the phone branch tile for tile, so the controller row order
                // is the same on both layouts.
                gridVerticalTablet.IsVisible = true;
                gridVerticalPhone.IsVisible = false;

                AddDouble(rowOneOneVert, SetMenuItem("New Career", "Classic or fantasy!", () =>
                {
                    Controller.Push(new ModeSelection(), false);
                }));
                AddDouble(rowOneTwoVert, SetMenuItem("Load Career", "Play your latest career", () =>
                {
                    Controller.Push(new LoadCareer(), false);
                }));
                AddDouble(rowTwoOneVert, SetMenuItem("Challenges", "30 teams, 30 challenges", () =>
                {
                    Controller.Push(new ChallengeMenu(), false);
                }));
                AddDouble(rowTwoTwoVert, SetMenuItem("Roster", "Create your own basketball universe", () =>
                {
                    Controller.Push(new RosterMenu(HideRosterBanner, false), false);
                }));
                if (Controller.App.Pro)
                    AddDouble(rowThreeOneVert, SetMenuItem("Pro", "Thank you!", async () => { await PopupNavigation.Instance.PushAsync(new ProNotification(() => { if (Controller.App.Pro) { Controller.App.SetMainMenu(); } }), true); }));
                else
                    AddDouble(rowThreeOneVert, SetMenuItem("Pro", "Unlock more features", async () => { await PopupNavigation.Instance.PushAsync(new ProNotification(() => { if (Controller.App.Pro) { Controller.App.SetMainMenu(); } }), true); }, Controller.App.PriceString));
                AddDouble(rowThreeTwoVert, SetMenuItem("Feedback", "Let us know", Feedback));
                AddDouble(rowFourOneVert, SetMenuItem("Settings", "General settings", () =>
                {
                    Controller.Push(new Settings(true), true);

                }));
                AddDouble(rowFourTwoVert, SetMenuItem("Social", "Reddit, Instagram, Twitter", Social));
            }
            // Runs after all eight rows exist, so cell (0, 0) is the New Career tile.
            GameControllerArray.SetActive(0, 0);
        }
        private void BetaFeedback()
        {
            var email = "support@studio.example";
            Device.OpenUri(new Uri("mailto:" + email));
        }
        private void Feedback()
        {
            // The three buttons are indexed in the order of the label list, so options[0] is RATE,
            // options[1] is CONTACT and options[2] is CANCEL.
            List<CustomButton> options = LayoutFactory.GetButtons(new List<string>() { "RATE", "CONTACT", "CANCEL" }, new List<bool>() { false, false, true });
            // RATE calls RateUs without popping the alert, unlike the other two buttons.
            options[0].OnClick = () => { Controller.RateUs(); };
            options[1].OnClick = () => { PopupNavigation.Instance.PopAsync(true); var email = "support@studio.example"; Device.OpenUri(new Uri("mailto:" + email)); };
            options[2].OnClick = () => { PopupNavigation.Instance.PopAsync(true); };
            PopupNavigation.Instance.PushAsync(new Alert(null, "", "", options, true,true), true);
        }
        private void Social()
        {
            // Indexes 0 to 4 follow the label order. Each button pops the alert before opening its
            // page, so the popup is gone when the user comes back.
            List<CustomButton> options = LayoutFactory.GetButtons(new List<string>() { "REDDIT", "INSTAGRAM","FACEBOOK","TWITTER", "CANCEL" }, new List<bool>() { false, false,false,false, true });
            options[0].OnClick = () => { PopupNavigation.Instance.PopAsync(true);Device.OpenUri(new Uri("https://www.reddit.com/r/ExampleCourtGame/")); };
            options[1].OnClick = () => { PopupNavigation.Instance.PopAsync(true); Device.OpenUri(new Uri("https://www.instagram.com/examplecourtgame/")); };
            options[2].OnClick = () => { PopupNavigation.Instance.PopAsync(true); Device.OpenUri(new Uri("https://www.facebook.com/ExampleCourtGame/")); };
            options[3].OnClick = () => { PopupNavigation.Instance.PopAsync(true); Device.OpenUri(new Uri("https://twitter.com/examplecourtgame")); };
            options[4].OnClick = () => { PopupNavigation.Instance.PopAsync(true); };
            PopupNavigation.Instance.PushAsync(new Alert(null, "Follow us!", "", options, true, true), true);
        }
        /// <summary>
        /// Returns a borderless frame holding the title, a short colored bar and the description,
        /// and makes it respond to both touch and controller. It also adds one controller row per
        /// call as a side effect, so the caller must keep the order of calls aligned with the
        /// on-screen order.
        /// </summary>
        public Frame SetMenuItem(string title, string description, Action action, string bannerText = "")
        {
            // The banner is always built but only attached when bannerText is not empty; with the
            // default argument it is dropped.
            var bannerFrame = new StackLayout
            {
                Padding = 5,
                BackgroundColor = Controller.Theme.HLMRed,
                Children =
                    {
                        new Label{ FontSize = 18, FontAttributes = FontAttributes.Bold, Text = bannerText, TextColor = Color.White}
                    },
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.End
            };
            // Sizes depend on the idiom: the title is 25 on phones and 30 elsewhere, the bar is 6
            // or 8 high, and the description is 11 or 13.
            var frame = new Frame
            {
                BackgroundColor = Color.Transparent,
                HasShadow = false, CornerRadius = 0,
                Content = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.Transparent,
                    Children =
                    {
                        new Label{FontSize = Device.Idiom==TargetIdiom.Phone?25:30,TextColor=Color.White,Text=title,FontAttributes=FontAttributes.Bold,VerticalOptions=LayoutOptions.EndAndExpand,HorizontalOptions=LayoutOptions.Start},
                        new StackLayout{HeightRequest=Device.Idiom==TargetIdiom.Phone?6:8,WidthRequest=50,BackgroundColor=Controller.Theme.HLMRed,HorizontalOptions=LayoutOptions.Start,VerticalOptions=LayoutOptions.End},
                        new Label{FontSize = Device.Idiom==TargetIdiom.Phone?11:13,TextColor=Color.White,Text=description,VerticalOptions=LayoutOptions.End,HorizontalOptions=LayoutOptions.Start},
                    }
                },
                Padding = 10,
                Margin = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            var tapGestureRecognizer = new TapGestureRecognizer();
            // The null-conditional call lets a tile be created with no action; tapping it then
            // does nothing.
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                action?.Invoke();
            };
            frame.GestureRecognizers.Add(tapGestureRecognizer);
            // Inserting at index 0 puts the banner above the title inside the same stack.
            if (bannerText != "")
                (frame.Content as StackLayout).Children.Insert(0, bannerFrame);
            // The first two callbacks set the border white or transparent to show or clear focus,
            // and the last two both run the tile's action, which is the same one a tap triggers.
            var gamecontroller = new GenericGameController(() => { frame.BorderColor = Color.White; }, () => { frame.BorderColor = Color.Transparent; }, () => { action?.Invoke(); }, () => { action?.Invoke(); });
            // Each tile becomes its own single-item row, so Up and Down move one tile at a time.
            GameControllerArray.AddRow(new List<IGameController>() { gamecontroller });
            return frame;
        }
        /// <summary>
        /// Each row receives exactly one frame.
        /// </summary>
        private void AddDouble(StackLayout row, Frame frame)
        {
            row.Children.Add(frame);
        }
        /// <summary>
        /// Places two frames side by side with a 10-unit-wide black strip between them as a gap.
        /// </summary>
        private void AddSingles(StackLayout row, Frame frameOne, Frame frameTwo)
        {
            var lyt = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    frameOne,
                    new StackLayout{VerticalOptions = LayoutOptions.FillAndExpand,BackgroundColor=Color.Black,WidthRequest=10},
                    frameTwo
                }
            };
            row.Children.Add(lyt);
        }
        /// <summary>
        /// Encodes each dotted version as one integer and prompts for an update only when the store
        /// version is higher. Any exception, such as a non-numeric part or a failed store lookup,
        /// ends the method without a prompt.
        /// </summary>
        public async Task CheckNewVersion()
        {
            try
            {
                // Letters and spaces are removed before splitting, so "v1.2.3" becomes the parts
                // 1, 2 and 3.
                var currentarr = Regex.Replace(CrossLatestVersion.Current.InstalledVersionNumber, "[A-Za-z ]", "").Split(new char[] { '.' });
                var current = 0;
                for (int i = 0; i < currentarr.Length; i++)
                {
                    // Part i is weighted by 10^(6−2i), which gives each part two decimal digits.
                    // For example, 1.2.3 becomes 1,000,000 + 20,000 + 300 = 1,020,300. A fifth
                    // part gets a weight of 10^−2, which rounds to 0, so it is ignored.
                    current += (Convert.ToInt32(currentarr[i]) * Convert.ToInt32(Math.Pow(10, 6 - i * 2)));
                }
                var versionsarr = Regex.Replace(await CrossLatestVersion.Current.GetLatestVersionNumber(), "[A-Za-z ]", "").Split(new char[] { '.' });
                var versions = 0;
                for (int i = 0; i < versionsarr.Length; i++)
                {
                    versions += (Convert.ToInt32(versionsarr[i]) * Convert.ToInt32(Math.Pow(10, 6 - i * 2)));
                }
                // The comparison is strict, so equal versions show nothing.
                if (current < versions)
                {
                    var text = "There's a new update available";
                    var options = LayoutFactory.GetButtons(new List<string>() { "UPDATE", "LATER" }, new List<bool>() { false, true });
                    // UPDATE pops the alert before opening the store page, and LATER only pops it.
                    options[0].OnClick += (async () => { PopupNavigation.Instance.PopAsync(true); await CrossLatestVersion.Current.OpenAppInStore(); });
                    options[1].OnClick += (() => { PopupNavigation.Instance.PopAsync(true); });
                    PopupNavigation.Instance.PushAsync(new Alert(null, "NEW UPDATE", text, options, true, false), true);
                }
            }
            catch (Exception)
            {

            }
        }
        private void NewUpdateButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Any exception thrown while opening the store is caught and ignored.
                CrossLatestVersion.Current.OpenAppInStore();
            }
            catch(Exception)
            {

            }
        }
        private void HideRosterBanner()
        {
        }

        /// <summary>
        /// Shows the grid that matches the current orientation and idiom, and points
        /// GameControllerArray at that layout's array so controller input reaches the visible
        /// tiles.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Only strict landscape counts as horizontal; a square size falls to the vertical
            // branch.
            if (width > height)
            {
                GameControllerArray = HorizontalGameControllerArray;
                gridHorizontal.IsVisible = true;
                gridVertical.IsVisible = false;
                if (Device.Idiom == TargetIdiom.Phone)
                {
                    gridHorizontalPhone.IsVisible = true;
                    gridHorizontalTablet.IsVisible = false;
                }
                else
                {
                    gridHorizontalTablet.IsVisible = true;
                    gridHorizontalPhone.IsVisible = false;
                }

            }
            else
            {
                GameControllerArray = VerticalGameControllerArray;
                gridHorizontal.IsVisible = false;
                gridVertical.IsVisible = true;
                if (Device.Idiom == TargetIdiom.Phone)
                {
                    gridVerticalTablet.IsVisible = false;
                    gridVerticalPhone.IsVisible = true;

                }
                else
                {
                    gridVerticalPhone.IsVisible = false;
                    gridVerticalTablet.IsVisible = true;
                }
            }
        }

        public void ButtonA()
        {
            // Forwards A to the controller of the currently active row, which runs that tile's
            // action.
            GameControllerArray.Get().GCButtonA();
        }

        public void ButtonX()
        {
        }

        public void LeftJoyStick(float x, float y)
        {
            // Only the vertical component is used to scroll; x is ignored.
            LayoutFactory.ScrollViewScroll(sv, svstk, y);
        }
        /// <summary>
        /// Positions 0 and 1 both move up and positions 2 and 3 both move down; any other value
        /// does nothing.
        /// </summary>
        public void Pad(int position)
        {
            if (position == 0)
            {
                GameControllerArray.Up();
            }
            else if (position == 1)
            {
                GameControllerArray.Up();
            }
            else if (position == 2)
            {
                GameControllerArray.Down();
            }
            else if (position == 3)
            {
                GameControllerArray.Down();
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // OnAppearingAction runs at most once, because it is cleared right after it is
            // invoked.
            if (OnAppearingAction != null)
            {
                OnAppearingAction();
                OnAppearingAction = null;
            }
            // The Appeared flag makes the privacy callback fire only on the first appearance of
            // this page instance.
            if (!Appeared)
            {
                Controller.OnPrivacyAsk?.Invoke();
                Appeared = true;
            }
        }
    }
}
