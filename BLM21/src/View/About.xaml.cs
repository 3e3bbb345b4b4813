/*
 * An About page that fills in the disclaimer, contact, version and user id labels and styles three
 * buttons in the team's primary color. It puts those buttons into a game-controller grid so they
 * can be reached without touch. Tapping the version label ten times opens a popup whose button
 * saves the typed text under the "email" key in secure storage and then closes it. The send-career
 * button opens a popup that needs non-empty text before it closes and passes that text to the
 * upload call with the save file. The overrides at the end set theme colors and the title.
 */
using System;
using System.Collections.Generic;
using BLM21.Visual;
using BLM21.Control;
using BLM21.Notifications;
using BLM21.Renderer;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using LegacyCore.Model;

using Xamarin.Essentials;

namespace BLM21.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class About : Visual.HLMPage
    {
        /// <summary>
        /// Set to zero in the constructor and only ever incremented, so the hidden popup opens only
        /// on the tenth tap, and later taps (11, 12, ...) never match again.
        /// </summary>
        int TapCount { set; get; }

        public About() : base(true)
        {
            InitializeComponent();
            Render();

            lblDisclaimer.Text = "Any resemblances of the players are based on facts. All rights belong to their respective owners. " + SportLeague.Instance.APP_NAME + " has no affiliation with any party. No copyright infringement intended. Made for fun and entertainement." ;

            lblContact.Text = "Hello! Please note that " + SportLeague.Instance.APP_NAME + " is in continuous development. If you have any suggestions, comments, questions or bug reports, don't hesitate to contact me. If you like the game and want me to continue developing features, you can buy the pro version!";

            Controller.App.SetContentWidth(xLayout, 500);

            TapCount = 0;

            // VersionTracking from Xamarin.Essentials supplies both strings, giving text of the
            // form "Version <version> (<build>)".
            lblVersion.Text = "Version " + VersionTracking.CurrentVersion + " (" + VersionTracking.CurrentBuild + ")";
            lblVersion.TextColor = Controller.Theme.MainTextColor;

            lblUserId.Text = Controller.App.UserId;
            lblUserId.TextColor = Controller.Theme.LightTextColor;

            TapGestureRecognizer tgr = new TapGestureRecognizer();
            // Each tap builds a new popup, but only the tap that brings the count to exactly 10
            // reaches this code.
            tgr.Tapped += (s, e) =>
            {
                TapCount++;
                if(TapCount == 10)
                {
                    StackLayout stk = new StackLayout { Orientation = StackOrientation.Vertical };
                    stk.Padding = 20;
                    TextField tf = new TextField();
                    tf.Build("");

                    CustomButton btn = new CustomButton();
                    // The text color is derived from the chosen background, so it follows whatever
                    // primary color the user's team has.
                    btn.BackgroundColor = Controller.GetPrimaryColor(UserTeam);
                    btn.TextColor = Controller.GetTextColor(btn.BackgroundColor);
                    btn.Text = "CANCEL";
                    // Whatever is in the field is written, including an empty string. Any
                    // exception from secure storage is swallowed, so the popup is still popped
                    // either way.
                    btn.OnClick = async () =>
                    {
                        try
                        {
                            await SecureStorage.SetAsync("email", tf.Text);
                        }
                        catch (Exception)
                        {
                        }
                        Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                    };
                    btn.Build();

                    stk.Children.Add(tf);
                    stk.Children.Add(btn);
                    // The button sits inside the popup, so the pop in its handler closes this same
                    // Alert.
                    Alert a = new Alert(stk);
                    a.SetDismissable(true);
                    Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(a);
                }
            };
            lblVersion.GestureRecognizers.Add(tgr);

            btnContact.Text = "CONTACT";
            btnContact.BackgroundColor = Controller.GetPrimaryColor(UserTeam);
            btnContact.TextColor = Controller.GetTextColor(btnContact.BackgroundColor);
            btnContact.OnClick = BtnContact_Clicked;
            btnContact.Build();

            btnSendCareer.Text = "SEND CAREER";
            btnSendCareer.BackgroundColor = Controller.GetPrimaryColor(UserTeam);
            btnSendCareer.TextColor = Controller.GetTextColor(btnSendCareer.BackgroundColor);
            btnSendCareer.OnClick = BtnSendCareer_Clicked;
            btnSendCareer.Build();

            btnPrivacyPolicy.Text = "CLICK HERE";
            btnPrivacyPolicy.BackgroundColor = Controller.GetPrimaryColor(UserTeam);
            btnPrivacyPolicy.TextColor = Controller.GetTextColor(btnPrivacyPolicy.BackgroundColor);
            btnPrivacyPolicy.OnClick = BtnPrivacyPolicy_Clicked;
            btnPrivacyPolicy.Build();

            // The scroll view is handed to the controller grid. The left stick scrolls it using
            // only the vertical axis, and the x value is ignored.
            this.GameControllerArray.ScrollView = sv;
            this.LeftThumbStick = new Action<float, float>((x, y) => {
                Control.LayoutFactory.ScrollViewScroll(sv, xLayout, y);
            });
            // One button per row, so vertical navigation moves between contact, send career and
            // privacy in that order, starting on contact.
            this.GameControllerArray.AddRow(new List<IGameController>() { btnContact });
            this.GameControllerArray.AddRow(new List<IGameController>() { btnSendCareer });
            this.GameControllerArray.AddRow(new List<IGameController>() { btnPrivacyPolicy });
            this.GameControllerArray.SetActive(btnContact);
        }

        void BtnPrivacyPolicy_Clicked()
        {
            Device.OpenUri(new Uri("https://gamestudio.example/privacy-policy"));
        }

        /// <summary>
        /// Builds the popup each time it is clicked, so the text field starts empty on every open.
        /// </summary>
        void BtnSendCareer_Clicked()
        {
            StackLayout stk = new StackLayout { Orientation = StackOrientation.Vertical };
            stk.Padding = 20;
            stk.BackgroundColor = Controller.Theme.ItemColor;
            Label lbl = new Label();
            lbl.FontAttributes = FontAttributes.Bold;
            lbl.FontSize = 18;
            lbl.Text = "What's your issue?";
            lbl.TextColor = Controller.Theme.MainTextColor;

            TextField tf = new TextField();
            tf.Build("");
            
            CustomButton btn = new CustomButton();
            btn.BackgroundColor = Controller.GetPrimaryColor(UserTeam);
            // Unlike the other buttons, the text is fixed to white rather than derived from the
            // background.
            btn.TextColor = Color.White;
            btn.Text = "SEND";
            btn.OnClick = async () =>
            {
                // Null or empty text only flags the field and leaves the popup open. Text made
                // only of spaces counts as filled and is sent.
                if (tf.Text == null || tf.Text == "")
                {
                    tf.SetError(true);
                    tf.SetErrorText("Required");
                } else {
                    // The popup is closed before the upload call, and the upload call is not
                    // awaited. The third argument is always an empty string.
                    Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                    Controller.App.Upload(SportLeague.Instance.SaveFile, tf.Text, "");
                }
            };
            btn.Build();
            
            stk.Children.Add(lbl);
            stk.Children.Add(tf);
            stk.Children.Add(btn);
            Alert a = new Alert(stk);
            a.SetDismissable(true);
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(a);
        }

        void BtnContact_Clicked()
        {
            string mail = "contact@gamestudio.example";
            // Builds a mailto URI so the device's mail handler opens with the address filled in.
            Device.OpenUri(new Uri("mailto:" + mail));
        }

        /// <summary>
        /// Each frame takes the item background and separator border from the current theme, and
        /// each label inside it takes the main text color.
        /// </summary>
        public override void SetColors()
        {
            xLayout.BackgroundColor = Theme.ContentColor;
            sv.BackgroundColor = Theme.ContentColor;

            frameOne.BackgroundColor = Theme.ItemColor;
            frameOne.BorderColor = Theme.SeparatorColor;
            lblOne.TextColor = Theme.MainTextColor;

            frameTwo.BackgroundColor = Theme.ItemColor;
            frameTwo.BorderColor = Theme.SeparatorColor;
            lblTwo.TextColor = Theme.MainTextColor;

            frameThree.BackgroundColor = Theme.ItemColor;
            frameThree.BorderColor = Theme.SeparatorColor;
            lblThree.TextColor = Theme.MainTextColor;

            frameFour.BackgroundColor = Theme.ItemColor;
            frameFour.BorderColor = Theme.SeparatorColor;
            lblFour.TextColor = Theme.MainTextColor;

            frameFive.BackgroundColor = Theme.ItemColor;
            frameFive.BorderColor = Theme.SeparatorColor;
            lblDebug.TextColor = Theme.MainTextColor;
        }

        public override void SetText()
        {
            // The title is stored on the page and also handed to the controller.
            Title = "About";
            Controller.SetTitle(Title);
        }

        /// <summary>
        /// Images, gestures and toolbar need nothing on this page, so these overrides are left
        /// empty.
        /// </summary>
        public override void SetImages()
        {

        }

        public override void SetGestures()
        {
        }

        public override void SetToolbar()
        {
        }
    }
}
