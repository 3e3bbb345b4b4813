/*
 * A popup dialog built on Rg.Plugins.Popup that shows a title, a description, a round team sign
 * and a vertical stack of buttons, any of which can be driven by a game controller. The main
 * constructor puts each caller button in its own row of GameControllerArray. Unless preventDefault
 * is set, it also makes every button pop the popup and adds the Dismiss button as the last row.
 * Dismiss pops this popup, then pushes Next if one is chained. Pad and ButtonA forward controller
 * input to the active button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BLM21.Control;
using BLM21.Renderer;
using LegacyCore.Model;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.Notifications {
	public partial class Alert : PopupPage, IGameControllerArray {
		private LegacyTeam Team { get; set; }
		public List<CustomButton> Buttons { get; set; }
		public GameControllerArray GameControllerArray { get; set; }
		public Alert Next { get; set; }
		public Action OnDisapearingAction { get; set; }


		public string TitleText { get; set; }
		public string DescText { get; set; }

		private bool IsRunning { get; set; } = false;
		private object LockObject { get; set; }

		/// <summary>
		/// noSign hides the round logo sign. noNavBar leaves out the default bar (Dismiss, and the
		/// closing of the popup by each button), so the caller's own buttons close it.
		/// </summary>
		public Alert (LegacyTeam team, string title, string desc, List<CustomButton> buttons = null, bool preventDefault = false, bool dismissable = false, bool noSign = false, bool noNavBar = false) {
			// noNavBar forces preventDefault. That means no Dismiss row, no auto-pop handlers and
			// no Dismiss gesture.
			preventDefault |= noNavBar;
			GameControllerArray = new GameControllerArray ();

			Team = team;
			Buttons = new List<CustomButton> ();
			Next = null;
			TitleText = title;
			DescText = desc;

			InitializeComponent ();

			// The frame width is the screen width times the notification ratio, capped at 450. For
			// example, 1000 × 0.6 = 600, which gives 450.
			frame.WidthRequest = Math.Min (450, Convert.ToInt32 (Controller.GetWidth () * Controller.GetNotificationRatio ()));
			frame.BackgroundColor = Controller.Theme.ItemColor;
			Title.TextColor = Controller.Theme.MainTextColor;
			Desc.TextColor = Controller.Theme.MainTextColor;

			CloseWhenBackgroundIsClicked = dismissable;

			SetImagesAndColors ();
			roundedFrame.IsVisible = !noSign;
			SetText ();
			if (!preventDefault)
				SetGesture ();

			if (buttons != null) {
				Buttons = buttons;
				if (buttons.Count > 0) {
					foreach (CustomButton button in buttons) {
						GameControllerArray.AddRow (new List<IGameController> { button });
						// Each button is sized to 80% of the capped frame width, so a 450 frame
						// gives 360.
						button.WidthRequest = Convert.ToInt32 (Math.Min (450, Convert.ToInt32 (Controller.GetWidth () * Controller.GetNotificationRatio ()) * 0.8f));
						buttonLayout.Children.Add (button);
						// The button is disabled for half a second after a click, so quick
						// repeated taps can't fire its handlers again.
						button.Clicked += async (s, e) => {
							button.Disable (true);
							await Task.Delay (500);
							button.Enable ();
						};
						if (!preventDefault) {
							button.Clicked += async (sender, e) => {
								await PopupNavigation.Instance.PopAsync (true);
							};
						}
					}
					// This makes the first caller button the active controller target. In the
					// default case, SetActive(0, 0) below also selects row 0.
					GameControllerArray.SetActive (buttons[0]);
				}
			}

			if (!preventDefault) {
				// Dismiss is appended after the caller's buttons, so it is the last item in
				// Buttons and the last controller row.
				Buttons.Add (Dismiss);
				GameControllerArray.AddRow (new List<IGameController> { Dismiss });
				GameControllerArray.SetActive (0, 0);
			} else {
				Dismiss.IsVisible = false;
			}

			// The last entry in Buttons gets only a text color, while the others get a filled
			// background. Those colors are the theme red with no team, or the team's primary color
			// otherwise. In the default case, that last entry is Dismiss.
			if (team == null) {
				for (int i = 0; i < Buttons.Count; i++) {
					if (i == Buttons.Count - 1) {
						Buttons[i].TextColor = Controller.Theme.HLMRed;
					} else {
						Buttons[i].BackgroundColor = Controller.Theme.HLMRed;
					}
				}
			} else {
				for (int i = 0; i < Buttons.Count; i++) {
					if (i == Buttons.Count - 1) {
						Buttons[i].TextColor = Controller.PrimaryColorFromBackground (team, Controller.Theme.ItemColor);
					} else {
						Buttons[i].BackgroundColor = Controller.GetPrimaryColor (Team);
						// Text color is chosen from the fill, so the label stays readable on the
						// team color.
						Buttons[i].TextColor = Controller.GetTextColor (Buttons[i].BackgroundColor);
					}
				}
			}
		}

		/// <summary>
		/// This constructor leaves Team, Buttons and the texts unassigned. The given layout
		/// replaces the whole frame content.
		/// </summary>
		public Alert (StackLayout content) {
			GameControllerArray = new GameControllerArray ();

			InitializeComponent ();

			frame.WidthRequest = Math.Min (450, Convert.ToInt32 (Controller.GetWidth () * Controller.GetNotificationRatio ()));
			frame.Content = content;
			frame.BackgroundColor = Controller.Theme.ItemColor;
		}

		public Alert () {
			GameControllerArray = new GameControllerArray ();

			InitializeComponent ();

			frame.WidthRequest = Math.Min (450, Convert.ToInt32 (Controller.GetWidth () * Controller.GetNotificationRatio ()));
			frame.BackgroundColor = Controller.Theme.ItemColor;
		}

		public void SetMainContent (StackLayout content) {
			frame.Content = content;
		}

		private void SetImagesAndColors () {
			roundedFrame.BackgroundColor = Team == null ? Controller.Theme.HLMRed : Controller.GetPrimaryColor (Team);
			image.Source = Team == null ? "logo_blank.png" : Controller.GetTeamLogo (Team, Enumerable.ImageSize.Large, false);
			Dismiss.TextColor = Team == null ? Controller.Theme.HLMRed : Controller.GetPrimaryColor (Team);
			Dismiss.BackgroundColor = Controller.Theme.ItemColor;
			Dismiss.WidthRequest = Convert.ToInt32 (Controller.GetWidth () * Controller.GetNotificationRatio () * 0.8f);
		}

		private void SetText () {
			Title.Text = TitleText;
			Desc.Text = DescText;
		}

		private void SetGesture () {
			Dismiss.OnClick = Dismiss_Clicked;
		}

		/// <summary>
		/// The current popup is popped before Next is pushed, so chained alerts appear one after
		/// another rather than stacked.
		/// </summary>
		private async void Dismiss_Clicked () {
			await PopupNavigation.Instance.PopAsync (true);
			if (Next != null) {
				await PopupNavigation.Instance.PushAsync (Next, true);
			}
			return;
		}

		public void SetDismissable (bool dismissable) {
			CloseWhenBackgroundIsClicked = dismissable;
		}

		public void SetBackgroundImageColor (Color color) {
			roundedFrame.BackgroundColor = color;
		}

		public void SetBackgroundImage (string source) {
			image.Source = source;
		}

		/// <summary>
		/// Maps position 0 to left, 1 to up, 2 to right and 3 to down. Any other value is ignored.
		/// </summary>
		public void Pad (int position) {
			if (position == 0) {
				GameControllerArray.Left ();
			} else if (position == 1) {
				GameControllerArray.Up ();
			} else if (position == 2) {
				GameControllerArray.Right ();
			} else if (position == 3) {
				GameControllerArray.Down ();
			}
		}

		public void ButtonA () {
			GameControllerArray.Get ().GCButtonA ();
		}

		public void ButtonX () {
		}

		public void LeftJoyStick (float x, float y) {
		}

		/// <summary>
		/// The caller's callback runs before the base disappearing logic.
		/// </summary>
		protected override void OnDisappearing () {
			OnDisapearingAction?.Invoke ();
			base.OnDisappearing ();
		}
	}
}
