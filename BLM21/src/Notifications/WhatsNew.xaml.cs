/*
 * Builds a release-notes popup sized to the screen and themed from the shared Controller, listing
 * each feature title in bold with its description underneath. The two lists are paired by
 * position, and the Continue button closes the popup by popping the navigation stack.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

using BLM21.Control;

namespace BLM21.Notifications
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WhatsNew : PopupPage
    {
        bool Front { get; set; }

        public WhatsNew(List<string> features, List<string> descriptions)
        {
            InitializeComponent();

            Front = true;

            // Width is a share of the screen width, capped at 450; for example, a 1000-wide screen
            // with a ratio of 0.6 gives 600, so 450 is used.
            frame.WidthRequest = Math.Min(450, Convert.ToInt32(Controller.GetWidth() * Controller.GetNotificationRatio()));
            // Height is 80% of the screen height, capped at 600; for example, a 900-high screen
            // gives 720, which is trimmed to 600.
            frame.HeightRequest = Math.Min(600, Convert.ToInt32(Controller.GetHeight() * 0.8f));

            frame.BackgroundColor = Controller.Theme.ItemColor;

            btnContinue.BackgroundColor = Controller.Theme.HLMRed;
            btnContinue.TextColor = Color.White;
            btnContinue.Build();

            lblTitle.Text = "Welcome to BBLM21 " + VersionTracking.CurrentVersion;

            lblTitle.TextColor = Controller.Theme.MainTextColor;

            btnContinue.Clicked += BtnContinue_Clicked;

            // count indexes descriptions in step with features, so descriptions needs at least as
            // many entries as features or the lookup throws.
            int count = 0;
            foreach (string feature in features)
            {
                StackLayout newLayout = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 2 };

                Label lblFeature = new Label
                {
                    Text = feature,
                    TextColor = Controller.Theme.MainTextColor,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 15
                };

                Label lblDescription = new Label
                {
                    Text = descriptions[count],
                    TextColor = Controller.Theme.LightTextColor,
                    FontSize = 13
                };

                newLayout.Children.Add(lblFeature);
                newLayout.Children.Add(lblDescription);
                count++;

                stkFeatures.Children.Add(newLayout);
            }
        }

        async void BtnContinue_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
