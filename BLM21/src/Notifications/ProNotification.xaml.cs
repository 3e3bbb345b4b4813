/*
 * Shows a popup offering the pro upgrade, styled from Controller.Theme, with a restore link and a
 * buy button that can also be reached with a game controller through a GameControllerArray.
 * Pressing buy first opens a warning Alert, and only its confirm button starts
 * Controller.Purchase, or opens RestoreNotification if the app is already pro. A successful
 * purchase invokes the caller's callback and logs an event. If the install came from ads and the
 * purchase is not a restore, it also uploads the purchase together with metadata read from a local
 * file.
 */
using BLM21.Control;
using BLM21.Renderer;
using LegacyCore.Model;
using PCLStorage;
using Plugin.InAppBilling;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.IO;
using Xamarin.Forms;

namespace BLM21.Notifications
{
    public partial class ProNotification : PopupPage, IGameControllerArray
    {
        public GameControllerArray GameControllerArray { get; set; }

        /// <summary>
        /// Optional callback from the caller, passed on to RestoreNotification and run after a
        /// purchase; it may be null, hence the null-conditional invoke.
        /// </summary>
        private Action OnPurchase { get; set; }

        public ProNotification(Action onPurchase = null)
        {
            OnPurchase = onPurchase;

            InitializeComponent();

            // Width is a share of the screen capped at 800, e.g. 1200 × 0.5 gives 600, while 2000
            // × 0.5 gives 1000 and is capped to 800.
            layout.WidthRequest = Math.Min(800, Convert.ToInt32(Controller.GetWidth() * Controller.GetNotificationRatio()));
            layout.BackgroundColor = Controller.Theme.ItemColor;

            lblHlm.FontSize = 25;
            lblPro.FontSize = 25;
            lblPro.TextColor = Controller.Theme.HLMRed;
            lblHlm.TextColor = Controller.Theme.MainTextColor;

            lblHlm.Text = SportLeague.Instance.APP_NAME;

            lblFeature1.TextColor = Controller.Theme.MainTextColor;
            lblFeature2.TextColor = Controller.Theme.MainTextColor;
            lblFeature3.TextColor = Controller.Theme.MainTextColor;
            lblFeature4.TextColor = Controller.Theme.MainTextColor;
            lblFeature5.TextColor = Controller.Theme.MainTextColor;
            lblFeature6.TextColor = Controller.Theme.MainTextColor;
            lblFeature8.TextColor = Controller.Theme.MainTextColor;

            lblFeature1.FontSize = Controller.Theme.BigTextSize;
            lblFeature2.FontSize = Controller.Theme.BigTextSize;
            lblFeature3.FontSize = Controller.Theme.BigTextSize;
            lblFeature4.FontSize = Controller.Theme.BigTextSize;
            lblFeature5.FontSize = Controller.Theme.BigTextSize;
            lblFeature6.FontSize = Controller.Theme.BigTextSize;
            lblFeature8.FontSize = Controller.Theme.BigTextSize;

            lblRestore.TextColor = Controller.Theme.HLMRed;

            lblRestore.OnClick += async () =>
            {
                Controller.PushNotification(new RestoreNotification(OnPurchase));
            };

            btnBuy.OnClick = BtnBuy_Clicked;

            btnBuy.Text = Controller.App.PriceString;
            btnBuy.FontSize = Controller.Theme.VeryBigTextSize;
            btnBuy.BackgroundColor = Controller.Theme.HLMRed;
            btnBuy.TextColor = Color.White;

            btnBuy.IsVisible = !Controller.App.Pro;

            // Restore sits in the row above buy, so Up and Down move between the two, and buy
            // starts as the active control.
            GameControllerArray = new GameControllerArray();
            GameControllerArray.AddRow(new List<IGameController>() { lblRestore });
            GameControllerArray.AddRow(new List<IGameController>() { btnBuy });
            GameControllerArray.SetActive(btnBuy);

            stkGradient.BackgroundColor = Controller.Theme.HLMRed;
        }

        /// <summary>
        /// Does not buy directly: it builds a single confirm button and shows it inside a warning
        /// Alert, whose PushAsync is not awaited.
        /// </summary>
        private async void BtnBuy_Clicked()
        {
            List<CustomButton> b = LayoutFactory.GetButtons(new List<string>() { "BUY BBLM21" }, new List<bool> { false });

            b[0].OnClick = async () =>
            {
                // Pro status is checked when the confirm button is tapped, not when this popup was
                // built.
                if (!Controller.App.Pro)
                {
                    await Controller.Purchase((purchase =>
                    {
                        // Runs outside the try block, so a failure in the logging below cannot
                        // stop the caller from being notified, while an exception from the
                        // callback itself is not caught here.
                        OnPurchase?.Invoke();

                        try
                        {
                            Xamarin.Forms.DependencyService.Get<IHLM>().LogEvent("appPurchase");

                            bool isFromAds = Controller.CheckIfFromAds();

                            // Restored purchases are excluded, so only new purchases from
                            // ad-driven installs are uploaded with ad metadata.
                            if (isFromAds && purchase.State != PurchaseState.Restored)
                            {
                                string adMetadata = GetAdMetadata();

                                Xamarin.Forms.DependencyService.Get<IHLM>().LogEvent("searchAdsPurchase");

                                Xamarin.Forms.DependencyService.Get<IHLM>().UploadPurchase("ios-search-ads", purchase, adMetadata);
                            }
                        }
                        catch (Exception) { }
                    }));
                }
                else
                {
                    Controller.PushNotification(new RestoreNotification(OnPurchase));
                }
            };

            PopupNavigation.Instance.PushAsync(new Alert(null, "Warning", "BBLM22 will be released on September 18, 2021. The purchase of BBLM21 does not transfer to BBLM22", b, false, false));
        }

        /// <summary>
        /// Returns the file's contents or a status message; any exception is turned into its
        /// message, so this method does not throw.
        /// </summary>
        private string GetAdMetadata()
        {
            try
            {
                String fileName = "/ads2.txt";
                String result = "File " + fileName + " does not exists";

                IFolder localFolder = FileSystem.Current.LocalStorage;

                // The full path is the local storage path joined with a file name that already
                // starts with a slash.
                if (File.Exists(localFolder.Path + fileName))
                {
                    result = "File exists, but content is empty";

                    using (StreamReader sr = new StreamReader(localFolder.Path + fileName))
                    {
                        result = sr.ReadToEnd();
                    }
                }

                return result;

            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>
        /// Forwards the A press to whichever control in the array is currently active.
        /// </summary>
        public void ButtonA()
        {
            GameControllerArray.Get().GCButtonA();
        }

        public void ButtonX()
        {

        }

        public void LeftJoyStick(float x, float y)
        {

        }

        /// <summary>
        /// Maps pad positions 0 to 3 to left, up, right and down in the navigation array; any other
        /// value is ignored.
        /// </summary>
        public void Pad(int position)
        {
            if (position == 0) GameControllerArray.Left();
            if (position == 1) GameControllerArray.Up();
            if (position == 2) GameControllerArray.Right();
            if (position == 3) GameControllerArray.Down();
        }
    }
}
