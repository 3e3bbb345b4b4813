/*
 * A popup page that merges one category of data from another loaded roster into the current
 * roster. The constructor sizes the frame, builds two dropdowns and a confirm button, and stacks
 * them as three rows in a GameControllerArray so a gamepad can move between them. Picking a source
 * roster unlocks the category dropdown, and picking a category unlocks confirm and shows an
 * overwrite warning. OnMerge turns both selections back into a roster and a merge call, then
 * reactivates the roster and closes the popup on success.
 */
using BLM21.Control;
using BLM21.Renderer;
using LegacyCore.Model;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.Notifications {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RosterMerge : PopupPage, IGameControllerArray {
        public GameControllerArray GameControllerArray { get; set; }

        LegacyRoster Roster { get; set; }

        public RosterMerge(LegacyRoster currentRoster) {
            InitializeComponent();
            this.Roster = currentRoster;
            // Size is 90% of screen width capped at 600, and 60% of height capped at 750; e.g. a
            // width of 500 gives 450, a width of 1000 gives 900, capped to 600.
            this.frame.WidthRequest = Math.Min(600, Convert.ToInt32(Controller.GetWidth() * 0.9f));
            this.frame.HeightRequest = Math.Min(750, Convert.ToInt32(Controller.GetHeight() * 0.6f));
            this.layout.BackgroundColor = Controller.Theme.ItemColor;
            this.header.BackgroundColor = Controller.Theme.HLMRed;
            this.GameControllerArray = new GameControllerArray();
            // One control per row, so Up and Down move focus between the source dropdown, the
            // category dropdown and the button.
            this.GameControllerArray.AddRow(new List<IGameController>() { this.ddRosterFrom });
            this.GameControllerArray.AddRow(new List<IGameController>() { this.ddMergeSelector });
            this.GameControllerArray.AddRow(new List<IGameController>() { this.btnConfirm});

            List<string> fromItemsSource = new List<string>();
            // "Select" sits at index 0, followed by every roster except the current one in
            // Controller.Rosters order; OnMerge repeats this filter and subtracts 1 to find the
            // chosen roster.
            fromItemsSource.Add("Select");
            foreach (LegacyRoster r in Controller.Rosters) {
                if (r != currentRoster) fromItemsSource.Add(r.Name);
            }
            // Positions here are matched by index in OnMerge's if chain (1 is Coaches, 9 is
            // Rookies), so reordering this list means changing both.
            List<string> mergeItemsSource = new List<string> {
                "Select",
                "Coaches",
                "Draft picks",
                "Facepack",
                "Leagues",
                "Namepack",
                "Players",
                "Stats",
                "Teams",
                "Rookies"
            };
            this.ddRosterFrom.Build(fromItemsSource, this.OnRosterChanged, "From Roster");
            this.ddMergeSelector.Build(mergeItemsSource, this.OnMergeActionChanged, "Merge");
            // The category dropdown and the confirm button stay locked until a source roster is
            // chosen.
            this.ddMergeSelector.Disable();
            this.btnConfirm.BackgroundColor = Controller.Theme.HLMRed;
            this.btnConfirm.TextColor = Color.White;
            this.btnConfirm.Disable(false);
            this.btnConfirm.OnClick = this.OnMerge;
            // Focus starts on row 0, column 0, the source dropdown.
            this.GameControllerArray.SetActive(0, 0);
        }

        private void OnMerge() {
            // Example: with rosters [A, current, B], picking "B" gives index 2, and the filtered
            // list [A, B] at 2 - 1 yields B. This assumes Controller.Rosters has not changed since
            // the constructor.
            LegacyRoster mergeRoster = Controller.Rosters.Where(x => x != this.Roster).ToList()[this.ddRosterFrom.SelectedIndex - 1];
            bool success = false;
            // Index 0 or any index above 9 leaves success false, so the failure notification is
            // shown.
            if (ddMergeSelector.SelectedIndex == 1) {
                success = this.Roster.MergeCoaches(mergeRoster);
            }
            else if (ddMergeSelector.SelectedIndex == 2) {
                success = this.Roster.MergeCustomDraftPicks(mergeRoster);
            }
            else if (ddMergeSelector.SelectedIndex == 3) {
                success = this.Roster.MergeFacepack(mergeRoster);
            }
            else if (ddMergeSelector.SelectedIndex == 4) {
                success = this.Roster.MergeLeague(mergeRoster);
            }
            else if (ddMergeSelector.SelectedIndex == 5) {
                success = this.Roster.MergeNamepack(mergeRoster);
            }
            else if (ddMergeSelector.SelectedIndex == 6) {
                success = this.Roster.MergeCustomPlayers(mergeRoster);
            }
            else if (ddMergeSelector.SelectedIndex == 7) {
                success = this.Roster.MergeStats(mergeRoster);
            }
            else if (ddMergeSelector.SelectedIndex == 8) {
                success = this.Roster.MergeTeam(mergeRoster);
            }
            else if (ddMergeSelector.SelectedIndex == 9) {
                success = this.Roster.MergeCustomRookies(mergeRoster);
            }

            if (success) {
                // The popup closes only on success; after a failure it stays open so the user can
                // change the selection and retry.
                SportLeague.Instance.SetActiveRoster(this.Roster, true);
                PopupNavigation.Instance.PopAsync(true);
                Controller.Notification("Merge successful", Enumerable.NotificationType.Success);
            }
            else {
                Controller.Notification("Merge failed", Enumerable.NotificationType.Error);
            }
        }

        private void OnRosterChanged(object o) {
            // The dropdown callback receives an object array holding the selected index and then
            // the selected text.
            object[] items = o as object[];
            int num = (int)items[0];
            _ = (string)items[1];
            // Going back to "Select" locks the merge kind and the confirm button again.
            if (num > 0) {
                this.ddMergeSelector.Enable();
                // Confirm is re-enabled here only if a category was already picked before the
                // source roster changed.
                if (this.ddMergeSelector.SelectedIndex > 0) this.btnConfirm.Enable();
            }
            else {
                this.ddMergeSelector.Disable();
                this.btnConfirm.Disable(false);
            }
        }

        private void OnMergeActionChanged(object o) {
            object[] items = o as object[];
            int num = (int)items[0];
            string text = (string)items[1];
            if (num > 0) {
                this.btnConfirm.Enable();
                // The warning names the chosen category in lower case and the roster that will
                // receive the merge.
                this.lblWarning.Text = "Warning! The " + text.ToLower() + " of the roster " + Roster.Name + " will be overwritten";
                this.lblWarning.IsVisible = true;
            }
            else {
                this.lblWarning.IsVisible = false;
                this.btnConfirm.Disable(false);
            }
        }

        public void SetDismissable(bool isDimissable) {
            // Controls whether tapping outside the popup closes it.
            this.CloseWhenBackgroundIsClicked = isDimissable;
        }

        public void ButtonA() {
            // Button A is forwarded to whichever control is currently active in the array.
            this.GameControllerArray.Get().GCButtonA();
        }

        public void ButtonX() {

        }

        public void LeftJoyStick(float x, float y) {

        }

        /// <summary>
        /// The position is compared against the Directions values; any other value is ignored.
        /// </summary>
        public void Pad(int position) {
            if (position == (int)Enumerable.Directions.Left) {
                this.GameControllerArray.Left();
                return;
            }
            if (position == (int)Enumerable.Directions.Up) {
                this.GameControllerArray.Up();
                return;
            }
            if (position == (int)Enumerable.Directions.Right) {
                this.GameControllerArray.Right();
                return;
            }
            if (position == (int)Enumerable.Directions.Down) {
                this.GameControllerArray.Down();
                return;
            }
        }
    }
}
