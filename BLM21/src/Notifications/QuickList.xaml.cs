/*
 * Shows a supplied data list in a popup and lets a game controller drive it. The constructor sizes
 * the popup from the screen. SetDataListView then places the list in the container and builds a
 * GameControllerArray over it. The button, pad and joystick handlers pass input on to that array
 * or to the list.
 */
using BLM21.Control;
using BLM21.Renderer;
using Xamarin.Forms;
using Rg.Plugins.Popup.Pages;
using System;

namespace BLM21.Notifications
{
    public partial class QuickList : PopupPage, IGameControllerArray
    {
        public GameControllerArray GameControllerArray { get; set; }

        DataListView ListView { get; set; }

        public Action OnDisappearingAction { set; get; }

        public QuickList()
        {
            InitializeComponent();

            // Width is 90% of the screen width, capped at 600. For example, a 1000-wide screen
            // gives 900, so 600 is used. Height works the same way, at 60% capped at 700.
            frame.WidthRequest = Math.Min(600, Convert.ToInt32(Controller.GetWidth() * 0.9f));
            listContainer.HeightRequest = Math.Min(700, Convert.ToInt32(Controller.GetHeight() * 0.6f));
            layout.BackgroundColor = Controller.Theme.ContentColor;
        }

        private void SetGameController()
        {
            // A new array is built on each call, so controller selection follows the most recently
            // supplied list.
            GameControllerArray = new GameControllerArray();
            GameControllerArray.ScrollView = ListView.ScrollView;
            GameControllerArray.AddListview(ListView, true);
        }

        public void SetDataListView(DataListView lv)
        {
            ListView = lv;
            ListView.VerticalOptions = LayoutOptions.FillAndExpand;
            ListView.SetVerticalOptions(LayoutOptions.FillAndExpand);
            listContainer.Children.Add(lv);
            SetGameController();
        }

        public void SetHeader(Color backgroudColor, string text)
        {
            lblHeader.Text = text;
            header.BackgroundColor = backgroudColor;
            lblHeader.TextColor = Controller.GetTextColor(backgroudColor);
        }

        public void SetDescription(string text)
        {

        }

        public void SetDismissable(bool isDimissable)
        {
            CloseWhenBackgroundIsClicked = isDimissable;
        }

        public void Build()
        {

        }

        public void ButtonA()
        {
            GameControllerArray.Get().GCButtonA();
        }

        public void ButtonX()
        {
            var item = GameControllerArray.Get();
            // The exact type must match, so subclasses of RowItem are not long-clicked.
            if (item != null && item.GetType() == typeof(RowItem))
            {
                var rw = (RowItem)item;
                rw.OnLongClick.Invoke();
            }
        }

        public void LeftJoyStick(float x, float y)
        {
            LayoutFactory.ScrollViewScrollX(ListView, listContainer, x);
        }

        public void Pad(int position)
        {
            // Positions map 0 to left, 1 to up, 2 to right and 3 to down; any other value does
            // nothing.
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

        protected override void OnDisappearing()
        {
            // The caller's callback runs before the base popup handling.
            OnDisappearingAction?.Invoke();
            base.OnDisappearing();
        }
    }
}
