/*
 * Serves as the base for the app's content pages: it exposes the current Theme and league teams,
 * routes game-controller input to a focus grid, and keeps each toolbar action twice, as a native
 * ToolbarItem and as a button in a popup. Subclasses fill in SetText, SetColors, SetImages and
 * SetGestures, which Render and OnTeamChanged call in that fixed order. Each time the page
 * appears, OnAppearing has the subclass rebuild its toolbar through SetToolbar, copies the result
 * into ToolbarItems, may show an interstitial ad, and calls OnReappearing on every appearance
 * after the first. AddToolbarItem works only after InitToolbar has created the popup button list.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

using BLM21.Notifications;
using BLM21.Control;
using BLM21.Renderer;
using LegacyCore.Model;
using BLM21.Visual;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace BLM21.Visual
{
    public abstract class HLMPage : ContentPage, IOnTeamChanged
    {
        /// <summary>
        /// Guards toolbar actions against re-entry; it is tested and set under toolbarLock, so two
        /// quick taps run onClick once.
        /// </summary>
        protected bool isToolbarBusy = false;
        protected object toolbarLock = new object();

        /// <summary>
        /// Read on each access, so the page always sees the theme currently held by the user
        /// config.
        /// </summary>
        public Theme Theme => Controller.UserConfig.Theme;
        public const int SCROLL_SPEED = 8;
        public abstract void SetText();

        public abstract void SetColors();

        public abstract void SetImages();

        public abstract void SetGestures();

        public abstract void SetToolbar();

        protected GameControllerArray GameControllerArray { get; set; }

        public LegacyTeam UserTeam => SportLeague.Instance.UserTeam;

        public LegacyTeam ActiveTeam => SportLeague.Instance.ActiveTeam;

        public LegacyTeam MinorUserTeam => SportLeague.Instance.MinorUserTeam;

        public List<ToolbarItem> Toolbar { get; set; }

        /// <summary>
        /// Fixed at construction; false keeps OnAppearing from ever showing the interstitial for
        /// this page.
        /// </summary>
        private bool ShowAd { get; set; }

        /// <summary>
        /// Only ButtonA, ButtonY and Pad get handlers in the constructor; the other input actions
        /// stay null unless assigned elsewhere.
        /// </summary>
        public Action ButtonA { get; set; }

        public Action<bool> Shoulder { get; set; }

        public Action<bool> Trigger { get; set; }

        public Action<bool> ThumbStick { get; set; }

        public Action ButtonY { get; set; }

        public Action ButtonX { get; set; }

        public Action<float, float> LeftThumbStick { get; set; }

        public Action<int> Pad { get; set; }

        /// <summary>
        /// False until the first OnAppearing, which separates the first display from later returns
        /// to the page.
        /// </summary>
        private bool Appeared { get; set; }

        /// <summary>
        /// Popup counterparts of the toolbar items, with the CANCEL button kept as the last entry;
        /// null until InitToolbar runs.
        /// </summary>
        protected List<CustomButton> ToolbarNotificationButtons { get; set; }

        protected bool HasToolBar { get; set; }

        public HLMPage(bool showAd = true)
        {
            Toolbar = new List<ToolbarItem>();
            Controller.IsGestureEnabled(true, null);
            ShowAd = showAd;
            GameControllerArray = new GameControllerArray();

            // Direction codes: 0 moves left, 1 up, 2 right, and any other value, e.g. 3, moves
            // down.
            Pad = (position) =>
            {
                switch (position)
                {
                    case 2:
                        GameControllerArray.Right();
                        break;
                    case 0:
                        GameControllerArray.Left();
                        break;
                    case 1:
                        GameControllerArray.Up();
                        break;
                    default:
                        GameControllerArray.Down();
                        break;
                }
            };


            // Presses the element currently selected in GameControllerArray; the null-conditional
            // makes it a no-op when nothing is selected.
            ButtonA = () =>
            {

                GameControllerArray.Get()?.GCButtonA();
            };

            ButtonY = () =>
            {
                if (ToolbarNotificationButtons != null)
                {
                    // Count 2 means one real action plus CANCEL, so Y fires that action directly;
                    // any other count, e.g. three actions plus CANCEL (4) or CANCEL alone (1),
                    // opens an Alert listing the buttons.
                    if (ToolbarNotificationButtons.Count == 2)
                    {
                        ToolbarNotificationButtons[0].OnClick();
                    }
                    else
                    {
                        PopupNavigation.Instance.PushAsync(
                            new Alert(SportLeague.Instance.ActiveTeam, "", "What would you like to do?", ToolbarNotificationButtons, true, true),
                            true);
                    }
                }
            };


        }

        /// <summary>
        /// Order matters to subclasses: text first, then colours, images and gestures, with
        /// SetUniqueGestures last.
        /// </summary>
        public void Render()
        {
            SetText();
            SetColors();
            SetImages();
            SetGestures();
            SetUniqueGestures();
        }

        public virtual void SetUniqueGestures()
        {

        }

        public void AddToolbarItem(string name, string icon, Action onClick)
        {
            CustomButton button;

            // When the nav-bar item colour is black, the icon switches to its _dark variant:
            // "menu.png" becomes "menu_dark.png" and "menu" becomes "menu_dark".
            if (Controller.App.GetNavigationBarToolbarItemColor() == Color.Black)
            {

                string[] ic = icon.Split('.');
                if (ic.Length > 1)
                {
                    icon = ic[0] + "_dark." + ic[1];
                }
                else
                {
                    icon += "_dark";
                }


            }

            Toolbar.Add(new ToolbarItem(name, icon, new Action(() =>
            {
                // The flag is checked and set inside the lock but onClick runs outside it, so a
                // slow action does not hold the lock, and a second tap during it returns at once.
                lock (toolbarLock)
                {
                    if (isToolbarBusy)
                        return;

                    isToolbarBusy = true;
                }
                onClick();
                isToolbarBusy = false;

            })));
            // The popup button shows the uppercased label; its handler first closes an open popup
            // when the notification stack is non-empty, and it does not use the busy flag.
            button = LayoutFactory.GetButtons(new List<string>() { name.ToUpper() }, new List<bool>() { false })[0];
            button.OnClick = () =>
            {

                if (Controller.GetNotificationStackCount() > 0)
                {
                    PopupNavigation.Instance.PopAsync();
                }
                onClick();
            };
            // Inserting before the last entry keeps CANCEL at the end; this throws if InitToolbar
            // has not yet created the list.
            ToolbarNotificationButtons.Insert(ToolbarNotificationButtons.Count - 1, button);
        }


        public void InitToolbar()
        {
            // Replaces both lists, so calling it at the start of SetToolbar discards items added
            // on a previous appearance.
            Toolbar = new List<ToolbarItem>();
            ToolbarNotificationButtons = new List<CustomButton>();
            CustomButton cancel = LayoutFactory.GetButtons(new List<string>() { "CANCEL" }, new List<bool>() { true })[0];
            cancel.OnClick = () =>
            {
                PopupNavigation.Instance.PopAsync();
            };

            ToolbarNotificationButtons.Add(cancel);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Registers the runtime subclass name, not "HLMPage", as the active page.
            Controller.SetActivePage(GetType().Name);
            // SetToolbar must run before the copy below so that ToolbarItems reflects this
            // appearance's Toolbar list.
            SetToolbar();
            ToolbarItems.Clear();
            foreach (ToolbarItem t in Toolbar)
            {
                ToolbarItems.Add(t);
            }

            // Any existing interstitial is removed before a new one is requested whenever the
            // app's counter is positive.
            if (ShowAd && Controller.App.MustShowIntersitial > 0)
            {
                Controller.RemoveIntersitial();
                Controller.Intersitial();
            }


            if (Appeared)
            {
                OnReappearing();
            }
            else
            {
                Appeared = true;
            }
        }

        /// <summary>
        /// Repeats the four core setters after a team change but skips SetUniqueGestures, so
        /// gestures set there are not rebuilt.
        /// </summary>
        public virtual void OnTeamChanged()
        {
            SetText();
            SetColors();
            SetImages();
            SetGestures();

        }

        /// <summary>
        /// The default of null means the page supplies no popup content.
        /// </summary>
        public virtual StackLayout GetPopupContent() { return null; }

        protected virtual void OnReappearing()
        {

        }

    }

}
