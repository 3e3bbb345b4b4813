/*
 * Shows a popup with a slider for picking a salary between a minimum and maximum in steps of
 * 250,000. The chosen value is passed to the caller's callback when the button is pressed, and
 * then the popup closes. The constructor turns the starting salary into a slider step, and the
 * ValueChanged handler turns each step back into a salary and updates the label. Gamepad input
 * goes to a one-row controller array that holds only the confirm button.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;

using LegacyCore.Utils;
using LegacyCore.Model;

using BLM21.Renderer;
using BLM21.Control;
using static BLM21.Control.Controller;
using Rg.Plugins.Popup.Services;

namespace BLM21.Notifications
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertSalarySelection : PopupPage, IGameControllerArray
    {
        /// <summary>
        /// Receives the chosen salary when the user confirms.
        /// </summary>
        private Action<int> Back { get; set; }
        private int Salary { get; set; }
        private int Min { get; set; }
        private int Max { get; set; }
        public GameControllerArray GameControllerArray { get; set; }
        public AlertSalarySelection(Action<int> back, int salary, int min, int max)
        {
            Back = back;
            Salary = salary;
            Min = min;
            Max = max;
            InitializeComponent();

            frame.WidthRequest = Math.Min(450, Convert.ToInt32(GetWidth() * GetNotificationRatio()));
            slider.Minimum = 0;
            // Integer division gives the number of whole steps: min 1,000,000 and max 3,100,000
            // give 8 steps.
            slider.Maximum = Convert.ToInt32((max - min) / 250000);
            slider.MinimumTrackColor = Controller.GetPrimaryColor(SportLeague.Instance.UserTeam);
            slider.ValueChanged += Slider_ValueChanged;
            // The handler is attached before this, so setting the value runs it and recomputes
            // Salary from the step.
            slider.Value = Convert.ToInt32((salary - min) / 250000);

            lblLeft.Text = Conv.ToString(max);
            lblRight.Text = Conv.ToString(min);

            btnConfirm.BackgroundColor = Controller.GetPrimaryColor(SportLeague.Instance.UserTeam);
            btnConfirm.TextColor = Color.White;
            btnConfirm.HorizontalOptions = LayoutOptions.EndAndExpand;
            btnConfirm.Text = "CLOSE";
            btnConfirm.BuildSmall();
            btnConfirm.GetButton().OnClick = AlertSalarySelection_Clicked;

            lblSalary.Text = "Select Salary (" + Conv.ToString(Salary) + ")";

            frame.BackgroundColor = Theme.ItemColor;
            lblSalary.TextColor = Theme.MainTextColor;
            lblRight.TextColor = Theme.LightTextColor;
            lblLeft.TextColor = Theme.LightTextColor;

            GameControllerArray = new GameControllerArray();
            GameControllerArray.AddRow(new List<IGameController>() { btnConfirm });
            GameControllerArray.SetActive(0, 0);
        }

        private void Slider_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // Snaps to a whole step; assigning Value re-raises ValueChanged, but the second pass
            // rounds to the same value.
            slider.Value = Math.Round(e.NewValue);
            // The end steps map exactly to Max and Min, so any leftover from the step division is
            // still reachable (step 8 gives 3,100,000, not 3,000,000).
            if (slider.Value == slider.Maximum)
            {
                Salary = Max;
            }
            else if (slider.Value == 0)
            {
                Salary = Min;
            }
            else
            {
                Salary = Convert.ToInt32(Math.Min(Max, Math.Max(Min, slider.Value * 250000 + Min)));
            }
            lblSalary.Text = "Select Salary (" + Conv.ToString(Salary) + ")";
        }


        private async void AlertSalarySelection_Clicked()
        {
            // The callback runs before the popup is removed.
            Back.Invoke(Salary);
            await PopupNavigation.Instance.PopAsync(true);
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
            // Pad positions 0 to 3 are left, up, right and down; other values are ignored.
            if (position == 0)
                GameControllerArray.Left();
            else if (position == 1)
                GameControllerArray.Up();
            else if (position == 2)
                GameControllerArray.Right();
            else if (position == 3)
                GameControllerArray.Down();
        }
    }
}
