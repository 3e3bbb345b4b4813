/*
 * A popup lets the user divide the staff salary cap between scouts and coaches with a 21-step
 * slider. Each slider move is checked against the team's current scout and coach salaries. A move
 * is saved to the team's StaffCoachSplit only if both sides stay above those salaries. The confirm
 * button closes the popup and runs the exit callback only after an accepted move. A gamepad drives
 * that one button through a single-row controller array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LegacyCore.Utils;
using BLM21.Control;
using BLM21.Renderer;
using LegacyCore.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.Notifications {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AlertStaffSalaryNotification : Rg.Plugins.Popup.Pages.PopupPage, IGameControllerArray {

		Action OnExit { set; get; }

		int ScoutSalary { set; get; }
		int CoachesSalary { set; get; }
		bool Valid { set; get; }

		public GameControllerArray GameControllerArray { set; get; }

		public AlertStaffSalaryNotification(Action onExit) {
			InitializeComponent();

			OnExit = onExit;

			ScoutSalary = SportLeague.Instance.UserTeam.ScoutSalary();
			CoachesSalary = SportLeague.Instance.UserTeam.GetCoachSalaryCapHit();

			frame.WidthRequest = (double)Math.Min(450, Convert.ToInt32(Controller.GetWidth() * Controller.GetNotificationRatio()));
			slider.Minimum = 0;
			slider.Maximum = 20;
			slider.MinimumTrackColor = Controller.GetPrimaryColor(SportLeague.Instance.ActiveTeam);
			slider.ValueChanged += Slider_ValueChanged;
			slider.ThumbColor = Color.White;
			// StaffCoachSplit is a 0–1 fraction scaled to the slider's 0–20 range; the handler is
			// attached first so this assignment goes through the same validation.
			slider.Value = SportLeague.Instance.UserTeam.StaffCoachSplit * slider.Maximum;
			SetSalaryText();

			btnConfirm.BackgroundColor = Controller.GetPrimaryColor(SportLeague.Instance.ActiveTeam);
			btnConfirm.TextColor = Color.White;
			btnConfirm.HorizontalOptions = LayoutOptions.EndAndExpand;
			btnConfirm.Text = "SAVE AND CLOSE";
			btnConfirm.GetButton().OnClick = Click;
			btnConfirm.BuildSmall();

			frame.BackgroundColor = Controller.Theme.ItemColor;
			title.TextColor = Controller.Theme.MainTextColor;
			lblRight.TextColor = Controller.Theme.LightTextColor;
			lblLeft.TextColor = Controller.Theme.LightTextColor;

			GameControllerArray = new GameControllerArray();
			GameControllerArray.AddRow(new List<IGameController> { btnConfirm });
			GameControllerArray.SetActive(0, 0);
		}


		private void Slider_ValueChanged(object sender, ValueChangedEventArgs e) {
			// Snaps to a whole step. For example, step 12 gives val 0.6, so with a cap of 1000,
			// scouts get 400 and coaches 600.
			float val = (float)Math.Round(e.NewValue) / 20f;

			int scout = Convert.ToInt32(SportLeague.Instance.MAX_STAFF_CAP * (1.0f - val));
			int coaches = Convert.ToInt32(SportLeague.Instance.MAX_STAFF_CAP * val);

			// Both strict checks must pass; rejected moves leave StaffCoachSplit unchanged.
			if (scout > SportLeague.Instance.UserTeam.ScoutSalary() && coaches > SportLeague.Instance.UserTeam.GetCoachSalaryCapHit()) {
				btnConfirm.Text = "SAVE AND CLOSE";
				lblError.IsVisible = false;
				Valid = true;
				slider.Value = Math.Round(e.NewValue);
				// Converts the snapped step back to the 0–1 fraction stored on the team.
				SportLeague.Instance.UserTeam.StaffCoachSplit = (float)slider.Value / (float)slider.Maximum;
				SetSalaryText();
			}
			else {
				lblError.IsVisible = true;
				Valid = false;
				btnConfirm.Text = "CLOSE";
			}
		}

		/// <summary>
		/// Valid is set only by Slider_ValueChanged, so the callback runs only after the latest
		/// move was accepted; the popup closes either way.
		/// </summary>
		async void Click() {
			if (Valid)
				OnExit?.Invoke();

			await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
		}

		void SetSalaryText() {
			lblRight.Text = "Coaches (" + Conv.ToString(SportLeague.Instance.UserTeam.GetCoachSalaryCap()) + ")";
			lblLeft.Text = "Scouts (" + Conv.ToString(SportLeague.Instance.UserTeam.GetScoutSalaryCap()) + ")";
		}

		//
		// Game Controller support
		//

		public void ButtonA() {
			GameControllerArray.Get().GCButtonA();
		}

		public void ButtonX() {
		}

		public void LeftJoyStick(float x, float y) {
		}

		/// <summary>
		/// Positions 0–3 map to left, up, right and down; other values are ignored.
		/// </summary>
		public void Pad(int position) {
			switch (position) {
				case 0:
					GameControllerArray.Left();
					break;
				case 1:
					GameControllerArray.Up();
					break;
				case 2:
					GameControllerArray.Right();
					break;
				case 3:
					GameControllerArray.Down();
					break;
			}
		}
	}
}
