/*
 * Shows a popup grid of number badges for picking one value, sized to a share of the screen and
 * capped at a fixed size. Each number sits at row number / 10 and column number % 10. The same
 * badges are grouped into rows of a GameControllerArray, so a game controller can move between
 * them with Pad and pick one with ButtonA. Locked numbers are drawn in the header colour and
 * cannot be picked. Picking any other number calls onTouch and then closes the popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BLM21.Control;
using BLM21.Renderer;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.Notifications
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NumberSelector : PopupPage, IGameControllerArray
    {
        /// <summary>
        /// Sets both the grid column (number % 10) and the row (number / 10), so each row holds one
        /// run of ten values, such as 20 to 29.
        /// </summary>
        private const int MAX_PER_ROW = 10;

        public GameControllerArray GameControllerArray { get; set; }

        public NumberSelector(string text, Color headerColor, List<int> numbers, int selectedNumber, List<int> locked = null, Action<int> onTouch = null)
        {
            InitializeComponent();
            // The size is 90% of the screen width capped at 600, so an 800-wide screen gives 720,
            // which is capped to 600. The height below is 60% of the screen height capped at 750.
            frame.WidthRequest = Math.Min(600, Convert.ToInt32(Control.Controller.GetWidth() * 0.9f));
            frame.HeightRequest = Math.Min(750, Convert.ToInt32(Control.Controller.GetHeight() * 0.6f));

            layout.BackgroundColor = Control.Controller.Theme.ContentColor;

            lblHeader.Text = text;
            header.BackgroundColor = headerColor;

            GameControllerArray = new GameControllerArray();

            // The loop starts a new controller row whenever a number's grid row differs from the
            // one before it, so the grouping follows the order of the numbers list.
            int previousRow = 0;

            var row = new List<IGameController>();

            foreach (var number in numbers)
            {
                var badge = new Badge();
                badge.Text = number.ToString();
                badge.BackgroundColor = Control.Controller.Theme.ContentColor;
                badge.TextColor = Control.Controller.GetTextColor(badge.BackgroundColor);
                badge.HorizontalOptions = LayoutOptions.CenterAndExpand;

                // Locked badges get no touch handler, so tapping them does nothing. A null locked
                // list means every number can be picked.
                if (locked != null && locked.Contains(number))
                {
                    badge.BackgroundColor = headerColor;
                    badge.TextColor = Color.White;
                }
                else
                {
                    badge.SetTouchEnabled(headerColor);
                    badge.AddTouch(() =>
                    {
                        // The callback runs before the pop is started, and the pop is not awaited.
                        onTouch?.Invoke(number);
                        PopupNavigation.Instance.PopAsync(true);
                    });
                }
                
                // The selected badge is marked active even when it is also locked.
                if (number == selectedNumber)
                {
                    badge.SetActive(true);
                }

                // Example: 23 goes to row 2, column 3, and 7 goes to row 0, column 7.
                int currentRow = number / MAX_PER_ROW;
                int position = number % MAX_PER_ROW;

                if (currentRow == previousRow)
                {
                    row.Add(badge);
                }
                else
                {
                    // The finished row is stored before the new one is started, so no badge is
                    // lost when the row changes.
                    GameControllerArray.AddRow(row);

                    row = new List<IGameController>();
                    row.Add(badge);

                    previousRow = currentRow;
                }

                stk.Children.Add(badge, position, currentRow);
            }

            // Adds the last row, which the loop never stores itself.
            GameControllerArray.AddRow(row);
            // Controller navigation starts at row 0, column 0 of the array.
            GameControllerArray.SetActive(0, 0);
        }

        public void SetDismissable(bool isDimissable)
        {
            CloseWhenBackgroundIsClicked = isDimissable;
        }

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

        public void Pad(int position)
        {
            // Position 0 to 3 maps to left, up, right and down; any other value is ignored.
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
    }
}
