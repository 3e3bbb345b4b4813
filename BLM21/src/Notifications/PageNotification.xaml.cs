/*
 * Wraps the popup content of an HLMPage in a scrollable popup with one close button. The width is
 * capped at 450, and the button takes the user team's primary colour. Closing pops this popup and
 * then, if Next is set, pushes that alert, so alerts can be chained one after another. Callers can
 * hook appearing and disappearing through the two Action properties. Controller input goes through
 * GameControllerArray, which starts empty here.
 */
using BLM21.Control;
using BLM21.Renderer;
using BLM21.Visual;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;

namespace BLM21.Notifications
{
    public partial class PageNotification : PopupPage, IGameControllerArray
    {
        public List<CustomButton> Buttons { get; set; }
        public GameControllerArray GameControllerArray { get; set; }
        /// <summary>
        /// Alert pushed after this popup closes. It is null by default, so closing only dismisses
        /// this popup.
        /// </summary>
        public Alert Next { get; set; }

        public Action OnDisapearingAction { get; set; }
        public Action OnAppearingAction { get; set; }

        private bool IsRunning { get; set; }
        private object LockObject { get; set; }

        public PageNotification(HLMPage page)
        {
            InitializeComponent();

            GameControllerArray = new GameControllerArray();
            Buttons = new List<CustomButton>();
            Next = null;

            sv.Content = page.GetPopupContent();
            // Uses the full screen width, capped at 450, for both the layout and the scroll view.
            int width = Math.Min(450, Convert.ToInt32(Controller.GetWidth()));
            layout.WidthRequest = width;
            sv.WidthRequest = width;
            layout.BackgroundColor = Controller.Theme.ItemColor;
            btnClose.BackgroundColor = Controller.GetPrimaryColor(LegacyCore.Model.SportLeague.Instance.UserTeam);
            btnClose.TextColor = Controller.GetTextColor(btnClose.BackgroundColor);
            SetGesture();
        }

        private void SetGesture()
        {
            btnClose.OnClick = Dismiss_Clicked;
        }

        /// <summary>
        /// Awaits the pop before the push, so the next alert only opens once this one is gone.
        /// </summary>
        private async void Dismiss_Clicked()
        {
             await PopupNavigation.Instance.PopAsync(true);

            if (Next != null)
            {
              await PopupNavigation.Instance.PushAsync(Next, true);
            }

        }

        public void SetDismissable(bool dismissable)
        {
            // True lets a tap on the background close the popup without going through
            // Dismiss_Clicked, so Next is not pushed in that case.
            CloseWhenBackgroundIsClicked = dismissable;
        }
        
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

        public void ButtonA()
        {
            // Passes the A button to whichever element the array returns from Get.
            GameControllerArray.Get().GCButtonA();
        }

        public void ButtonX()
        {
        }

        public void LeftJoyStick(float x, float y)
        {
        }

        protected override void OnDisappearing()
        {
            // The callback runs before the base handler.
            OnDisapearingAction?.Invoke();

            base.OnDisappearing();
        }

        protected override void OnAppearing()
        {
            OnAppearingAction?.Invoke();

            base.OnAppearing();
        }
    }
}
