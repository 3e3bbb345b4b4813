/*
 * Shows one scout as a themed, tappable card and runs the actions a user can take on it. The
 * constructor applies theme sizes and colors, builds the click handler, and wires a frame tap and
 * a long press to OnClick and OnLongClick. SetScout must run before any click, because the click
 * handler, the assignment text and the region labels all read Scout. Clicking an unemployed scout
 * opens a contract card if the employed-scout cap allows it. Clicking an employed scout opens a
 * menu to view, assign or fire, and firing asks for confirmation.
 */
using System;
using System.Linq;
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Notifications;
using BLM21.View;
using LegacyCore.Model;
using LegacyCore.Utils;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BLM21.Lists;

namespace BLM21.Renderer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScoutItem : ContentView, IGameController
    {
        public LegacyScout Scout { get; set; }
        public Action Refresh { get; set; }

        public bool _GCSelected { get; set; }
        /// <summary>
        /// The setter runs the select or unselect styling on every assignment, even when the value
        /// does not change.
        /// </summary>
        public bool GCSelected
        {
            get => _GCSelected;
            set
            {
                _GCSelected = value;
                if (value) GCOnSelect();
                else GCOnUnselect();
            }
        }
        /// <summary>
        /// An item counts as selectable only while it is visible, and the setter ignores any value
        /// assigned to it.
        /// </summary>
        public bool GCIsSelectable { get => this.IsVisible; set { } }
        public Action OnClick { get; set; }
        public Action OnLongClick { get; set; }

        public ScoutItem()
        {
            InitializeComponent();

            countryImage.ClearColor();

            lblUnassigned.FontSize = Controller.Theme.TextSize;
            lblScoutName.FontSize = Controller.Theme.GiganticTextSize;

            frame.BackgroundColor = Controller.Theme.ItemColor;
            frame.BorderColor = Controller.Theme.SeparatorColor;
            lblScoutName.TextColor = Controller.Theme.MainTextColor;
            lblUnassigned.TextColor = Controller.Theme.LightTextColor;
            lblOne.TextColor = Controller.Theme.LightTextColor;
            lblTwo.TextColor = Controller.Theme.LightTextColor;
            sep.BackgroundColor = Controller.Theme.SeparatorColor;

            OnClick = async () =>
            {
                if (!Scout.Employed)
                {
                    // Counts the employed scouts on the user's team. At MAX_SCOUT_TOTAL the
                    // contract card is not opened and an error is shown instead. For example, with
                    // a cap of 3 and 3 scouts employed, the click stops here.
                    if (SportLeague.Instance.UserTeam.ScoutList.Count(x => x.Employed) >= SportLeague.Instance.MAX_SCOUT_TOTAL)
                    {
                        Controller.Notification("You already have " + SportLeague.Instance.MAX_SCOUT_TOTAL + " scouts", NotificationType.Error);
                        return;
                    }
                    Controller.Push(new ScoutCard(Scout, true, Refresh));
                }
                else
                {
                    // The menu buttons are used by position: 0 views the scout, 1 opens the
                    // assignment screen and 2 fires the scout. Each handler first closes the menu
                    // popup.
                    var al = LayoutFactory.GetScoutButtons();
                    al[0].OnClick = async () =>
                    {
                        await PopupNavigation.Instance.PopAsync(true);
                        Controller.Push(new ScoutCard(Scout));
                    };
                    al[1].OnClick = async () =>
                    {
                        await PopupNavigation.Instance.PopAsync(true);
                        Controller.Push(new ScoutAssignment(Scout, Refresh));
                    };
                    al[2].OnClick = async () =>
                    {
                        await PopupNavigation.Instance.PopAsync(true);
                        var lay2 = LayoutFactory.GetYesButton();
                        // On confirmation the scout is fired and the owner's list is refreshed
                        // through Refresh. The confirmation popup is then closed and a success
                        // notification is pushed.
                        lay2[0].OnClick = async () =>
                        {
                            Scout.Fire();
                            Refresh();
                            await PopupNavigation.Instance.PopAsync(true);
                            await PopupNavigation.Instance.PushAsync(new Notification(Scout.ShortName + " has been fired", NotificationType.Success));
                        };
                        await PopupNavigation.Instance.PushAsync(new Alert(SportLeague.Instance.ActiveTeam, "Are you sure?", "", lay2, false, true));
                    };

                    // The handlers are wired before this removal, so the fire button moves to
                    // index 1 but keeps its own handler. On days when scouting is not allowed,
                    // only view and fire remain.
                    if (!SportLeague.Instance.Today.ScoutingAllowed)
                        al.RemoveAt(1);

                    await PopupNavigation.Instance.PushAsync(new Alert(SportLeague.Instance.ActiveTeam, "What would you like to do?", "", al, false, true));
                }
            };

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            // OnClick is read when the tap happens, so assigning a new OnClick later changes what
            // a tap does.
            tapGestureRecognizer.Tapped += async (sender3, e3) => OnClick?.Invoke();
            frame.GestureRecognizers.Add(tapGestureRecognizer);
            LayoutFactory.SetLongPress(this, () => OnLongClick?.Invoke());
        }

        public void SetScout(LegacyScout scout)
        {
            Scout = scout;
            lblScoutName.Text = scout.FullName;
            SetAssignmentText();
            SetLabelValue(lblOneValue, 0);
            SetLabelValue(lblTwoValue, 1);
        }
        public void SetCountry(Country country)
        {
            countryImage.BackgroundColor = Controller.GetColor(country);
            countryImage.Source = Controller.GetFlag(country, ImageSize.Medium);
        }

        private void SetLabelValue(Label label, int index)
        {
            // Entries 0 and 1 of Scout.Region feed the two labels. The label text is the region
            // letter, and its color comes from the Motivation derived for that region.
            Motivation motivation = Scout.GetRegionEnum(Scout.Region[index]);
            label.Text = Scout.GetRegionLetter(Scout.Region[index]);
            label.TextColor = Controller.GetColor(motivation);
        }
        public void SetAssignmentText()
        {
            if (!Scout.Employed)
            {
                // The message says "today" only when the league's current date is September 7. On
                // any other date it names that day.
                lblUnassigned.Text = SportLeague.Instance.Today.Date.Month == 9 && SportLeague.Instance.Today.Date.Day == 7 ? "Contract expires today. Touch to extend." : "Contract expires on Sept. 7th. Touch to extend.";
                lblUnassigned.TextColor = Color.Red;
                lblUnassigned.FontAttributes = FontAttributes.Bold;
            }
            else
            {
                // An assignment length of 0 reads "Unassigned". Any other length shows the
                // prospect count, adding "s" only above 1 (1 prospect, 3 prospects), followed by
                // the region.
                lblUnassigned.Text = Scout.AssignementLenght == 0 ? "Unassigned" : $"Scouting {Scout.Prospect.Count()} prospect" + (Scout.Prospect.Count() > 1 ? "s" : "") + " in " + Scout.AssignementRegion;
                lblUnassigned.TextColor = Controller.Theme.LightTextColor;

                if (Scout.AssignementLenght > 0) lblUnassigned.FontAttributes = FontAttributes.Bold;
                else lblUnassigned.FontAttributes = FontAttributes.None;
            }
        }

        public void GCButtonA()
        {
            // The controller's A button behaves the same as a tap.
            OnClick?.Invoke();
        }
        public void GCOnSelect()
        {
            frame.BorderColor = Controller.Theme.MainTextColor;
        }
        public void GCOnUnselect()
        {
            frame.BorderColor = Controller.Theme.SeparatorColor;
        }
    }
}
