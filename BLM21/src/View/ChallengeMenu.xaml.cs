/*
 * Builds a menu page that lists every challenge in the league as a card, with a progress bar
 * showing how many have been completed. The constructor creates one card per challenge through
 * SetChallengeCard, which also registers each card as a row in GameControllerArray, so gamepad
 * navigation follows the same order as the visual list. Choosing a card by tap or controller goes
 * through ItemClick. ItemClick either opens the challenge's Settings page or, when a save exists,
 * shows a popup to load, autosave-load or delete it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Notifications;
using BLM21.Renderer;
using BLM21.Visual;
using LegacyCore.Model;
using Plugin.CrossPlatformTintedImage.Abstractions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.View
{
    public partial class ChallengeMenu : HLMPage
    {


        public ChallengeMenu() : base(true)
        {
            InitializeComponent();
            Render();

            // totalChallenges is a float so the division below is not integer division; for
            // example 3 of 8 completed gives 0.375 * 100 = 37.5, which Convert.ToInt32 rounds to
            // 38.
            int challengesCompleted = SportLeague.Instance.Challenges.Count(x => x.Success);
            float totalChallenges = SportLeague.Instance.Challenges.Count;
            challengeProgress.SetProgress(Convert.ToInt32((challengesCompleted / totalChallenges) * 100));
            challengeProgress.EndText = challengesCompleted.ToString() + "/" + totalChallenges.ToString();

            // The loop adds cards in the order of the Challenges list, and SetChallengeCard adds
            // one controller row per card in that same order.
            foreach (LegacyChallenge challenge in SportLeague.Instance.Challenges)
            {
                layout.Children.Add(SetChallengeCard(challenge));
                // For non-pro users a Block is inserted right after the card whose Id is
                // MAX_DEMO_CHALLENGES - 1, the highest Id the demo treats as open. The Block gets
                // no controller row, so gamepad navigation skips it.
                if (!Controller.App.Pro && challenge.Id == SportLeague.Instance.MAX_DEMO_CHALLENGES - 1)
                {
                    layout.Children.Add(new Block());
                }
            }

            // Only the vertical axis of the left stick is used; it scrolls xLayout, and the
            // horizontal value is ignored.
            LeftThumbStick = (x, y) =>
            {
                LayoutFactory.ScrollViewScroll(xLayout, svstk, y);
            };

            GameControllerArray.ScrollView = xLayout;
            // Rows exist only after the loop above has run, so the first card can be highlighted
            // only at this point.
            GameControllerArray.SetActive(0, 0);
        }

        /// <summary>
        /// Builds one challenge card: a grid with an 85-unit logo column tinted in the team's
        /// primary color, and a text column holding the title, a status badge and the description.
        /// It returns the card's game controller, which is already added to GameControllerArray.
        /// </summary>
        private GenericGameController SetChallengeCard(LegacyChallenge challenge)
        {
            Grid grid = new Grid { Margin = new Thickness(0, 1, 0, 1) };
            grid.ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = 85},
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = 85 });
            grid.BackgroundColor = Theme.ItemColor;

            // The first two callbacks switch the background between the selected and normal item
            // colors. The third opens the challenge the same way a tap does.
            GenericGameController itemGameController = new GenericGameController(grid,
                () => { grid.BackgroundColor = Theme.DrawerSelectedColor; },
                () => { grid.BackgroundColor = Theme.ItemColor; },
                () => { ItemClick(challenge); },
                ()=> { });
            GameControllerArray.AddRow(new List<IGameController> { itemGameController });


            StackLayout imgl = new StackLayout { BackgroundColor = Controller.GetPrimaryColor(challenge.Team) };
            StackLayout imgsl = new StackLayout { VerticalOptions = LayoutOptions.CenterAndExpand };

            Image img = new Image { HeightRequest = 50, WidthRequest = 50, Aspect = Aspect.AspectFit, VerticalOptions = LayoutOptions.Center, Source = Controller.GetTeamLogo(challenge.Team, ImageSize.Medium, false) };

            imgsl.Children.Add(img);
            imgl.Children.Add(imgsl);
            grid.Children.Add(imgl, 0, 0);

            StackLayout sl = new StackLayout { Spacing = 0, Orientation = StackOrientation.Vertical, Padding = 5, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
            StackLayout title = new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.FillAndExpand };

            Label titleLbl = new Label { TextColor = Theme.MainTextColor, FontAttributes = FontAttributes.Bold, FontSize = 16, VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.FillAndExpand, Text = challenge.GetTitle() };

            Frame locked = new Frame { HasShadow = false, HeightRequest = 30, WidthRequest = 30, Padding = 0, CornerRadius = 15, HorizontalOptions = LayoutOptions.End };
            TintedImage icFile = new TintedImage { HeightRequest = 20, WidthRequest = 20, Aspect = Aspect.AspectFit, TintColor = Color.White, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };
            Label descriptionLbl = new Label { TextColor = Theme.MainTextColor, FontSize = 10, Text = challenge.GetDescription() };

            // Success takes priority over the lock state, so a completed challenge always shows
            // the green check.
            if (challenge.Success)
            {
                icFile.Source = Controller.GetFile("iccheck2x.png");
                locked.BackgroundColor = Color.FromRgb(92, 188, 110);
            }
            else if (challenge.Locked || (!Controller.App.Pro && challenge.Id >= SportLeague.Instance.MAX_DEMO_CHALLENGES))
            {
                icFile.Source = Controller.GetFile("iclock.png");
                icFile.TintColor = Theme.MainTextColor;
                imgl.Opacity = 0.5; img.Opacity = 0.5;
                locked.BorderColor = Theme.ItemColor;
                locked.BackgroundColor = Theme.PercentBarColor;

                // Only cards past the demo limit also fade the whole grid and the labels, which
                // separates them from cards locked by progress.
                if (!Controller.App.Pro && challenge.Id >= SportLeague.Instance.MAX_DEMO_CHALLENGES)
                {
                    titleLbl.Opacity = 0.5;
                    grid.Opacity = 0.5;
                    descriptionLbl.Opacity = 0.5;
                }
            }
            else
            {
                locked.BorderColor = Theme.ItemColor;
                locked.BackgroundColor = Theme.PercentBarColor;
            }

            locked.Content = icFile;

            title.Children.Add(titleLbl);
            title.Children.Add(locked);

            sl.Children.Add(title);
            sl.Children.Add(descriptionLbl);

            grid.Children.Add(sl, 1, 0);

            // A tap goes to the same ItemClick as the controller's activate callback, so touch and
            // gamepad behave the same.
            TapGestureRecognizer gr = new TapGestureRecognizer();
            gr.Tapped += async (s, e) => { ItemClick(challenge); };
            grid.GestureRecognizers.Add(gr);
            return itemGameController;
        }

        /// <summary>
        /// Opens the selected challenge, asking user if he wants to load challenge and/or autosave.
        /// </summary>
        private async void ItemClick(LegacyChallenge challenge)
        {
            // Only the Locked flag decides whether the challenge opens here; the demo limit is
            // checked only to choose the error message.
            if (!challenge.Locked)
            {
                // This makes sure the Challenge folder exists; a challenge that has no subfolder
                // of its own in it goes straight to Settings.
                Directory.CreateDirectory(Path.Combine(SportLeague.Instance.FileLoad.Path() + "/Challenge/"));
                if (Directory.Exists(SportLeague.Instance.FileLoad.Path() + "/Challenge/" + challenge.ToString()))
                {
                    LegacySaveFile save = new LegacySaveFile(challenge);
                    bool auto = save.HasAutoSave();
                    bool s = save.HasSave();
                    if (auto || s)
                    {
                        // The button colors are set by index before any removal, while indices 0
                        // to 3 are still LOAD, AUTOSAVE, DELETE and CANCEL.
                        List<CustomButton> customButtons = LayoutFactory.GetButtons(new List<string> { "LOAD", "AUTOSAVE", "DELETE", "CANCEL" }, new List<bool> { false, false, false, true });
                        customButtons[0].BackgroundColor = Controller.GetPrimaryColor(challenge.Team);
                        customButtons[1].BackgroundColor = Controller.GetPrimaryColor(challenge.Team);
                        customButtons[2].BackgroundColor = Controller.GetPrimaryColor(challenge.Team);
                        customButtons[3].TextColor = Controller.GetPrimaryColor(challenge.Team);

                        // Loading closes the menu popup and shows a waiting popup. The waiting
                        // popup is closed again only when LoadChallenge returns true. The button
                        // is then disabled so that repeated clicks do not start another load.
                        customButtons[0].OnClick = async () =>
                        {
                            if (customButtons[0].IsEnabled)
                            {
                                await PopupNavigation.Instance.PopAsync(true);
                                await PopupNavigation.Instance.PushAsync(new WaitingNotification("Please wait..."), true);
                                if (Controller.LoadChallenge(challenge, save, false)) { await PopupNavigation.Instance.PopAsync(true); }
                                customButtons[0].IsEnabled = false;
                            }
                        };
                        customButtons[1].OnClick = async () =>
                        {
                            if (customButtons[1].IsEnabled)
                            {
                                await PopupNavigation.Instance.PopAsync(true);
                                await PopupNavigation.Instance.PushAsync(new WaitingNotification("Please wait..."), true);
                                // The third LoadChallenge argument is true here, which selects the
                                // autosave instead of the manual save.
                                if (Controller.LoadChallenge(challenge, save, true)) { await PopupNavigation.Instance.PopAsync(true); }
                                customButtons[0].IsEnabled = false;
                            }
                        };
                        // Delete asks for confirmation in a second popup. Confirming deletes the
                        // save and closes every popup. Cancelling closes only the confirmation and
                        // returns to the load menu.
                        customButtons[2].OnClick = () =>
                        {
                            List<CustomButton> customButtonsAlert = LayoutFactory.GetButtons(new List<string> { "DELETE", "CANCEL" }, new List<bool> { false, true });
                            PopupNavigation.Instance.PushAsync(new Notifications.Alert(challenge.Team, "Are you sure?", "Deleting a file is permanent", customButtonsAlert, true, false), true);
                            customButtonsAlert[0].BackgroundColor = Controller.GetPrimaryColor(challenge.Team);
                            customButtonsAlert[1].TextColor = Controller.GetPrimaryColor(challenge.Team);
                            customButtonsAlert[0].OnClick = async () => { save.Delete(); PopupNavigation.Instance.PopAllAsync(true); };
                            customButtonsAlert[1].OnClick = async () => { PopupNavigation.Instance.PopAsync(true); };
                        };
                        customButtons[3].OnClick = async () => { PopupNavigation.Instance.PopAsync(true); };

                        // AUTOSAVE is removed before LOAD. Removing LOAD first would shift the
                        // list, so that customButtons[1] would then be DELETE.
                        if (!auto) { customButtons.Remove(customButtons[1]); }
                        if (!s) { customButtons.Remove(customButtons[0]); }

                        // The popup uses the team's city as its title and has an empty message.
                        await PopupNavigation.Instance.PushAsync(new Notifications.Alert(challenge.Team, challenge.Team.City, string.Empty, customButtons, true, true), true);
                    }
                    else
                    {
                        // The folder exists but has neither kind of save, so the challenge starts
                        // fresh from its Settings page, the same as when there is no folder.
                        Controller.Push(new Settings(challenge), true);
                    }
                }
                else
                {
                    Controller.Push(new Settings(challenge), true);
                }
            }
            else
            {
                // A locked challenge past the demo limit asks the user to upgrade; any other
                // locked challenge points to the previous challenge.
                if (!Controller.App.Pro && challenge.Id >= SportLeague.Instance.MAX_DEMO_CHALLENGES)
                {
                    Controller.Notification("Get the pro version to unlock", NotificationType.Error);
                }
                else
                {
                    Controller.Notification("Complete the previous challenge to unlock", NotificationType.Error);
                }
            }
        }

        #region HLMPage

        public override void SetColors()
        {
            xLayout.BackgroundColor = Theme.ContentColor;
            // The progress bar's fill uses HLMRed, the same color OnAppearing sets on the toolbar.
            challengeProgress.InsideColor = Theme.HLMRed;
        }
        public override void SetText()
        {
            Title = "Challenges";
            // The page title is also passed to Controller.SetTitle so the shared title shows it.
            Controller.SetTitle(Title);
        }
        public override void SetImages() { }
        public override void SetGestures() { }
        public override void SetToolbar() { }

        #endregion HLMPage

        #region Page

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The toolbar color is set again every time the page appears, so it stays red when
            // returning from pages that change it.
            Controller.SetToolbarColor(Theme.HLMRed);
        }

        #endregion Page
    }
}
