using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using BLM21.Control;
using FFImageLoading.Forms.Platform;
using Plugin.CurrentActivity;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace BLM21.Droid
{
    /// <summary>
    /// The phone's start of the app: the platform and plugin set-up, the platform services the app
    /// looks up, Controller.SetUp, then the app itself. It also hands the app what only the
    /// activity receives: the photo picker's result, the game controller's keys and the back key.
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/Theme.AppCompat.Light.NoActionBar", MainLauncher = true,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// The request codes with which the pages ask IHLM.LoadImage for a photo: 1000 for a team
        /// or league logo, 2000 for a face.
        /// </summary>
        const int LogoRequest = 1000;
        const int FaceRequest = 2000;

        /// <summary>
        /// The direction the controller's hat (its d-pad, on pads that report it as axes) was last
        /// pushed to, as ControllerPad numbers it (0 left, 1 up, 2 right, 3 down), or -1 centred.
        /// </summary>
        int hatDirection = -1;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            Rg.Plugins.Popup.Popup.Init(this);
            Forms.Init(this, savedInstanceState);
            CachedImageRenderer.Init(enableFastRenderer: true);

            // Registered before the app is made: its constructor asks IHLM for the bottom margin.
            // Both are made on first use, after the current activity is known.
            DependencyService.Register<IHLM, HLM21.Droid.AndroidHLM>();
            DependencyService.Register<IAdInterstitial, AndroidAdViewInterstitial>();

            Controller.SetUp(BLM21.Enumerable.Platform.Android);
            LoadApplication(new App());
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// The chooser started by AndroidHLM.LoadImage answers here. The page that asked waits on
        /// Controller.OnImagePickerResult for a file path it may move or keep, so the picked
        /// content is copied to a file of its own first.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode != LogoRequest && requestCode != FaceRequest)
                return;

            if (resultCode != Result.Ok || data?.Data == null || Controller.OnImagePickerResult == null)
                return;

            try
            {
                // The picked image becomes the active roster's pending logo or face, which the
                // editors save under the team's or the player's id.
                LegacyCore.Model.LegacyRoster roster = LegacyCore.Model.SportLeague.Instance.ActiveRoster;
                string path = (requestCode == LogoRequest ? roster.GetLogos() : roster.GetFaces()) + "pending.png";
                using (Stream input = ContentResolver.OpenInputStream(data.Data))
                using (FileStream output = File.Create(path))
                {
                    input.CopyTo(output);
                }

                Controller.OnImagePickerResult(path);
            }
            catch (Exception e)
            {
                DependencyService.Get<IHLM>().LogException("IMAGE PICKER: " + e.Message + " STK: " + e.StackTrace);
            }
        }

        /// <summary>
        /// The back key closes the popup on top when it may be closed (as a tap outside it would),
        /// and does nothing while one that may not is shown; without popups the pages handle it.
        /// </summary>
        public override void OnBackPressed()
        {
            if (Controller.GetNotificationStackCount() > 0)
            {
                if (Controller.CanDismissCurrentNotification())
                    PopupNavigation.Instance.PopAsync();

                return;
            }

            base.OnBackPressed();
        }

        /// <summary>
        /// A game controller's buttons and d-pad go to Controller. The first key from a controller
        /// only connects it (the app then shows the selection and says so).
        /// </summary>
        public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (!IsGameController(e.Source))
                return base.OnKeyDown(keyCode, e);

            if (!Controller.ControllerConnected)
            {
                Controller.SetControllerConnected(true);
                return true;
            }

            switch (keyCode)
            {
                case Keycode.ButtonA:
                    Controller.ControllerButtonA();
                    return true;
                case Keycode.ButtonB:
                    Controller.ControllerButtonB();
                    return true;
                case Keycode.ButtonX:
                    Controller.ControllerButtonX();
                    return true;
                case Keycode.ButtonY:
                    Controller.ControllerButtonY();
                    return true;
                case Keycode.ButtonL1:
                    Controller.ControllerShoudler(true);
                    return true;
                case Keycode.ButtonR1:
                    Controller.ControllerShoudler(false);
                    return true;
                case Keycode.ButtonL2:
                    Controller.ControllerTrigger(true);
                    return true;
                case Keycode.ButtonR2:
                    Controller.ControllerTrigger(false);
                    return true;
                case Keycode.DpadLeft:
                    Controller.ControllerPad(0);
                    return true;
                case Keycode.DpadUp:
                    Controller.ControllerPad(1);
                    return true;
                case Keycode.DpadRight:
                    Controller.ControllerPad(2);
                    return true;
                case Keycode.DpadDown:
                    Controller.ControllerPad(3);
                    return true;
            }

            return base.OnKeyDown(keyCode, e);
        }

        /// <summary>
        /// Pads that report their d-pad as the hat axes: each new push is one ControllerPad step.
        /// </summary>
        public override bool OnGenericMotionEvent(MotionEvent e)
        {
            if (!IsGameController(e.Source) || e.Action != MotionEventActions.Move)
                return base.OnGenericMotionEvent(e);

            float x = e.GetAxisValue(Axis.HatX);
            float y = e.GetAxisValue(Axis.HatY);
            int direction = x < -0.5f ? 0 : y < -0.5f ? 1 : x > 0.5f ? 2 : y > 0.5f ? 3 : -1;

            if (direction != hatDirection)
            {
                hatDirection = direction;

                if (direction >= 0 && Controller.ControllerConnected)
                    Controller.ControllerPad(direction);
            }

            return true;
        }

        static bool IsGameController(InputSourceType source)
        {
            return (source & InputSourceType.Gamepad) == InputSourceType.Gamepad
                || (source & InputSourceType.Joystick) == InputSourceType.Joystick;
        }
    }
}
