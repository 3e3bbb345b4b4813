/*
 * Shows the injured players of one selected team, and of its affiliate when minor leagues are on,
 * as a stack of injury items that game-controller navigation can also reach. The selectable teams
 * are the user's team plus every team with injured players, sorted by city. The picker, the
 * shoulder buttons and each item's refresh callback all go through SetInjuredPlayers. That method
 * rebuilds both the visible list and the controller rows. Controller row 0 is always the team
 * selector, and each later row holds one injury item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BLM21.Control;
using BLM21.Renderer;
using BLM21.Visual;
using LegacyCore.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InjuryReserve : HLMPage
    {
        /// <summary>
        /// Built once in the constructor; the picker's names come from this same list in the same
        /// order, so TeamIndex indexes both.
        /// </summary>
        private List<LegacyTeam> Teams { get; set; }
        private int TeamIndex { get; set; }
        private List<InjuryItem> InjuryItems { get; set; }

        public InjuryReserve() : base(true)
        {
            InitializeComponent();
            Render();

            SetGameController();

            btnInjury.FontAttributes = FontAttributes.Bold | FontAttributes.Italic;

            List<string> TeamNames = new List<string>();
            // The Id test keeps the user's team in the list even when it has no injuries.
            Teams = SportLeague.Instance.TeamList.Where(x => x.Id == UserTeam.Id || SportLeague.Instance.GetInjuredPlayers(x).Count > 0).OrderBy(x => x.CityName).ToList();
            TeamIndex = Teams.IndexOf(UserTeam);
            foreach (LegacyTeam team in Teams)
            {
                TeamNames.Add(team.CityName);
            }
            picker.ItemsSource = TeamNames;
            picker.SelectedIndex = TeamIndex;

            SetInjuredPlayers(UserTeam);
        }

        void SetGameController()
        {
            Trigger = (left) => { teamSelection.Tapped.Invoke(); };
            ButtonX = () =>
            {
                IGameController igc = GameControllerArray.Get();
                // Button X acts only when the active controller row holds an injury item, not when
                // the team selector is active.
                if (igc != null && igc.GetType() == typeof(InjuryItem)) ((InjuryItem)igc).GCButtonA();
            };
            Shoulder = (left) =>
            {
                // The index wraps around: with three teams, left from 0 goes to 2 and right from 2
                // goes to 0.
                if (left)
                {
                    TeamIndex--;
                    if (TeamIndex < 0) TeamIndex = Teams.Count - 1;
                }
                else
                {
                    TeamIndex++;
                    if (TeamIndex >= Teams.Count) TeamIndex = 0;
                }
                picker.SelectedIndex = TeamIndex;
                SetInjuredPlayers(Teams[TeamIndex]);
            };
            LeftThumbStick = (x, y) => { LayoutFactory.ScrollViewScroll(xLayout, stk, y); };

            GameControllerArray.ScrollView = xLayout;
            // SetInjuredPlayers keeps this first row and replaces all rows after it.
            GameControllerArray.AddRow(new List<IGameController>() { teamSelection });
            GameControllerArray.SetActive(teamSelection);
        }

        public void SetInjuredPlayers(LegacyTeam team)
        {
            InjuryItems = new List<InjuryItem>();

            // Drops the previous team's item rows so rebuilding does not stack them behind the new
            // ones.
            if (GameControllerArray.RowCount() > 1) GameControllerArray.RemoveRange(1, GameControllerArray.RowCount() - 1);
            injuryContainer.Children.Clear();
            foreach (Athlete injuredPlayer in SportLeague.Instance.GetInjuredPlayers(team))
            {
                // The callback lets an item rebuild the whole list for the team at TeamIndex.
                InjuryItem ir = new InjuryItem() { Refresh = new Action(Refresh) };
                ir.SetPlayer(injuredPlayer, team);
                injuryContainer.Children.Add(ir);
                GameControllerArray.AddRow(new List<IGameController>() { ir });
                InjuryItems.Add(ir);
            }

            // Affiliate items follow the parent team's items, one controller row each.
            if (SportLeague.Instance.GameConfig.MinorLeague)
            {
                LegacyTeam affiliateTeam = SportLeague.Instance.GetTeam(team.Affiliate);
                foreach (Athlete injuredPlayer in SportLeague.Instance.GetInjuredPlayers(affiliateTeam))
                {
                    InjuryItem ir = new InjuryItem() { Refresh = new Action(Refresh) };
                    ir.SetPlayer(injuredPlayer, affiliateTeam);
                    injuryContainer.Children.Add(ir);
                    GameControllerArray.AddRow(new List<IGameController>() { ir });
                    InjuryItems.Add(ir);
                }
            }

            // After a rebuild, controller focus goes back to the team selector.
            GameControllerArray.SetActive(teamSelection);

            btnInjury.IsVisible = team.Id == UserTeam.Id;

            teamSelection.Text = team.CityName;

            // This assignment replaces the one above, so visibility depends only on whether the
            // user's team has injured players not on reserve.
            btnInjury.IsVisible = SportLeague.Instance.GetInjuredPlayersNotIR(UserTeam).Count() > 0;
        }

        public void Refresh()
        {
            // Uses TeamIndex rather than the picker's current item.
            SetInjuredPlayers(Teams[TeamIndex]);
        }

        public void Listener(int id)
        {
            Athlete player = SportLeague.Instance.GetPlayer(id);

            // Sets the reserve flag to 1 for a rostered player and -1 otherwise, then rebuilds the
            // list.
            player.OnInjuryReserve = player.OnRoster ? 1 : -1;

            Refresh();
        }

        public override void SetColors()
        {
            btnInjury.BackgroundColor = Controller.GetPrimaryColor(UserTeam);
            xLayout.BackgroundColor = Theme.ContentColor;
        }

        public override void SetText()
        {
            Title = "Injury Reserve";
            Controller.SetTitle(Title);
        }

        public override void SetImages()
        {
        }

        public override void SetGestures()
        {
        }

        public override void SetUniqueGestures()
        {
            base.SetUniqueGestures();
            // Tapping only opens the picker on the main thread; the choice is applied when the
            // picker loses focus.
            teamSelection.Tapped += () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    picker.IsEnabled = true;
                    picker.Focus();
                });
            };
            picker.Unfocused += Picker_Unfocused;
            btnInjury.Clicked += BtnInjury_Clicked;
        }

        void BtnInjury_Clicked(object sender, EventArgs e)
        {

        }

        void Picker_Unfocused(object sender, FocusEventArgs e)
        {
            int index = picker.SelectedIndex;
            // An index of -1 means nothing is selected, so the current list stays.
            if (index >= 0)
            {
                TeamIndex = index;
                // The team is found by city name among all league teams.
                SetInjuredPlayers(SportLeague.Instance.TeamList.First(x => x.CityName == picker.SelectedItem.ToString()));
                picker.SelectedIndex = TeamIndex;
            }
        }

        public override void SetToolbar()
        {
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // InjuryItems is filled in the constructor, so it is set before the page appears; each
            // item updates its own display.
            foreach (InjuryItem item in InjuryItems)
            {
                item.Refresh();
            }
        }
    }
}
