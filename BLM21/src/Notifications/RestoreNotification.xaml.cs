/*
 * Runs a popup that restores a paid upgrade in up to four steps: an internet check, a store
 * connection, a purchase lookup, and a cache check used as the fallback. OnAppearing starts Start,
 * which awaits the Controller's restore calls one after another. Each result marks a step row with
 * a check or an error icon, and the row after the first failure is relabelled for the cache check.
 * A success sets the app's Pro flag and runs the constructor's callback; a failure pushes an
 * alert. The single Cancel/Close button sits in a one-row GameControllerArray so gamepad input can
 * press it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Plugin.CrossPlatformTintedImage.Abstractions;

using LegacyCore.Model;

using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

using BLM21.Control;
using BLM21.Renderer;
using BLM21.Enumerable;

namespace BLM21.Notifications
{
    public partial class RestoreNotification : PopupPage, IGameControllerArray
    {
        /// <summary>
        /// Run last by OnRestoreSuccess and nowhere else; it is called with ?., so a null callback
        /// is allowed.
        /// </summary>
        private Action OnPurchase { get; set; }
        public GameControllerArray GameControllerArray { get; set; }

        public RestoreNotification(Action onPurchase)
        {
            InitializeComponent();

            OnPurchase = onPurchase;

            // Screen width times the notification ratio, capped at 800. For example, 1200 × 0.5
            // gives 600, while 2000 × 0.5 is capped to 800.
            layout.WidthRequest = Math.Min(800, Convert.ToInt32(Controller.GetWidth() * Controller.GetNotificationRatio()));
            layout.BackgroundColor = Controller.Theme.ItemColor;

            lblRestore.FontSize = 25;
            lblRestore.TextColor = Controller.Theme.MainTextColor;

            lblStep1.TextColor = Controller.Theme.MainTextColor;
            lblStep2.TextColor = Controller.Theme.MainTextColor;
            lblStep3.TextColor = Controller.Theme.MainTextColor;
            lblStep4.TextColor = Controller.Theme.MainTextColor;

            waitStep1.Color = Controller.Theme.MainTextColor;
            waitStep2.Color = Controller.Theme.MainTextColor;
            waitStep3.Color = Controller.Theme.MainTextColor;
            waitStep4.Color = Controller.Theme.MainTextColor;

            // The button reads CANCEL while the restore runs, and OnRestoreSuccess or
            // OnRestoreFailed changes it to CLOSE.
            btnClose.OnClick = BtnBuy_Clicked;
            btnClose.Text = "CANCEL";
            btnClose.FontSize = Controller.Theme.VeryBigTextSize;
            btnClose.BackgroundColor = Controller.Theme.HLMRed;
            btnClose.TextColor = Color.White;

            // There is only one control in one row, so the D-pad moves have nothing else to
            // select. Making the button active lets ButtonA press it at once.
            GameControllerArray = new GameControllerArray();
            GameControllerArray.AddRow(new List<IGameController>()
            {
                btnClose
            });

            GameControllerArray.SetActive(btnClose);

            stkGradient.BackgroundColor = Controller.Theme.HLMRed;
        }

        /// <summary>
        /// Step rows are reused as the chain breaks: the cache check shows in row 2 with no
        /// internet, in row 3 with no store connection, and in row 4 when the purchase lookup
        /// fails.
        /// </summary>
        private async void Start()
        {
            SetStepWaiting(frameStep1, imgStep1, waitStep1);
            SetStepWaiting(frameStep2, imgStep2, waitStep2);
            SetStepWaiting(frameStep3, imgStep3, waitStep3);
            SetStepWaiting(frameStep4, imgStep4, waitStep4);

            bool hasInternet = await Controller.RestoreCheckInternet();

            // The first step's result is shown only after a further 500 ms.
            await Task.Delay(500);

            if (hasInternet)
            {
                SetStepSuccess(frameStep1, imgStep1, waitStep1);
                lblStep2.Text = "Store connection";

                if (await Controller.RestoreConnectStore())
                {
                    SetStepSuccess(frameStep2, imgStep2, waitStep2);

                    // An exception from RestoreItemPurchased is handled like a "not purchased"
                    // result. The only difference is that the exception message is added to the
                    // failure text.
                    try
                    {
                        if (await Controller.RestoreItemPurchased())
                        {
                            SetStepSuccess(frameStep3, imgStep3, waitStep3);
                            OnRestoreSuccess();
                        }
                        else
                        {
                            SetStepFailure(frameStep3, imgStep3, waitStep3);
                            lblStep4.Text = "Verifying cache";
                            // Row 4 is made visible only when the purchase lookup fails or throws.
                            stkStep4.IsVisible = true;

                            if (await Controller.RestoreVerifyCache())
                            {
                                SetStepSuccess(frameStep4, imgStep4, waitStep4);
                                OnRestoreSuccess();
                            }
                            else
                            {   
                                SetStepFailure(frameStep4, imgStep4, waitStep4);
                                OnRestoreFailed(SportLeague.Instance.APP_NAME + " Pro not found. If this is an error, contact the developer");
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        SetStepFailure(frameStep3, imgStep3, waitStep3);
                        lblStep4.Text = "Verifying cache";
                        stkStep4.IsVisible = true;

                        if (await Controller.RestoreVerifyCache())
                        {
                            SetStepSuccess(frameStep4, imgStep4, waitStep4);
                            OnRestoreSuccess();
                        }
                        else
                        {
                            SetStepFailure(frameStep4, imgStep4, waitStep4);
                            OnRestoreFailed(SportLeague.Instance.APP_NAME + " Pro not found. If this is an error, contact the developer" + Environment.NewLine + e.Message);
                        }
                    }
                }
                else
                {
                    SetStepFailure(frameStep2, imgStep2, waitStep2);
                    // In this branch the cache check takes row 3, and row 4 is left as it is.
                    lblStep3.Text = "Verifying cache";

                    if (await Controller.RestoreVerifyCache())
                    {
                        SetStepSuccess(frameStep3, imgStep3, waitStep3);
                        OnRestoreSuccess();
                    }
                    else
                    {
                        SetStepFailure(frameStep3, imgStep3, waitStep3);
                        OnRestoreFailed(SportLeague.Instance.APP_NAME + " pro not found. If this is an error, contact the developer");
                    }
                }
            }
            else
            {
                SetStepFailure(frameStep1, imgStep1, waitStep1);
                lblStep2.Text = "Verifying cache";
                // Without internet there is no purchase lookup, so row 3 is hidden and row 2 shows
                // the cache check.
                stkStep3.IsVisible = false;

                if (await Controller.RestoreVerifyCache())
                {
                    SetStepSuccess(frameStep2, imgStep2, waitStep2);
                    OnRestoreSuccess();
                }
                else
                {
                    SetStepFailure(frameStep2, imgStep2, waitStep2);
                    OnRestoreFailed(SportLeague.Instance.APP_NAME + " pro not found. If this is an error, contact the developer");
                }
            }

            // Runs once whichever branch above has finished, after a success or a failure.
            await Controller.RestoreDisconnect();
        }

        /// <summary>
        /// Sets Pro and applies the pro values before invoking OnPurchase, so the callback runs
        /// with the upgrade already in place.
        /// </summary>
        private void OnRestoreSuccess()
        {
            Controller.Notification(SportLeague.Instance.APP_NAME + " restored", NotificationType.Success);
            btnClose.Text = "CLOSE";    
            Controller.App.Pro = true;
            Controller.App.SetProValues();
            OnPurchase?.Invoke();
        }

        private void OnRestoreFailed(string message)
        {
            btnClose.Text = "CLOSE";

            // The alert is built from empty label and state lists.
            var buttons = LayoutFactory.GetButtons(new List<string>(), new List<bool>());
            Controller.PushNotification(new Alert(null, "Restore failed", message, buttons, false, true));
        }

        private async void BtnBuy_Clicked()
        {
            // Pops the whole popup stack, not only this page, and the call is not awaited.
            PopupNavigation.Instance.PopAllAsync();
        }

        /// <summary>
        /// Shows the spinner and hides the result frame. The image parameter is not touched.
        /// </summary>
        private void SetStepWaiting(Frame frameStep, Image imageStep, ActivityIndicator waitStep)
        {
            frameStep.IsVisible = false;
            waitStep.IsVisible = true;
        }

        /// <summary>
        /// Shows a green frame with the check icon in place of the spinner.
        /// </summary>
        private void SetStepSuccess(Frame frameStep, Image imageStep, ActivityIndicator waitStep)
        {
            frameStep.IsVisible = true;
            waitStep.IsVisible = false;
            imageStep.Source = Controller.GetFile("iccheck2x.png");
            frameStep.BackgroundColor = Color.FromRgb(92, 188, 110);
        }

        /// <summary>
        /// Same as SetStepSuccess, but with a red frame and the error icon.
        /// </summary>
        private void SetStepFailure(Frame frameStep, Image imageStep, ActivityIndicator waitStep)
        {
            frameStep.IsVisible = true;
            waitStep.IsVisible = false;
            imageStep.Source = Controller.GetFile("icerror2x.png");
            frameStep.BackgroundColor = Color.FromRgb(209, 54, 54);
        }

        /// <summary>
        /// Hides both the frame and the spinner, so the row shows no status.
        /// </summary>
        private void SetStepInactive(Frame frameStep, Image imageStep, ActivityIndicator waitStep)
        {
            frameStep.IsVisible = false;
            waitStep.IsVisible = false;
        }

        /// <summary>
        /// Passes the A press to the active control, which here is btnClose.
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
        /// Pad codes map 0 to left, 1 to up, 2 to right and 3 to down. Any other value does
        /// nothing.
        /// </summary>
        public void Pad(int position)
        {
            if (position == 0)
            {
                GameControllerArray.Left();
            }
            else if (position == 1)
            {
                GameControllerArray.Up();
            }
            else if (position == 2)
            {
                GameControllerArray.Right();
            }
            else if (position == 3)
            {
                GameControllerArray.Down();
            }
        }

        /// <summary>
        /// The restore sequence starts on every appearance. Start is not awaited, so OnAppearing
        /// returns at once.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            Start();
        }
    }
}
