/*
 * Shows one team's players in five position columns, each sorted by overall rating from highest to
 * lowest, with a picker for choosing the team and two toggle badges for filtering. The constructor
 * turns both filters on, wires the controller delegates, builds the city-sorted team list and
 * picker, then shows the user's team. SetTeam redraws the columns and rebuilds the controller
 * navigation grid: the first row holds the team badge and both toggles, and each later row holds
 * the n-th card of every position. Shoulder buttons, the picker and the toggles all change state
 * and then call SetTeam again.
 */
using BasketballLegacyManager.Utils;
using BLM21.Control;
using BLM21.Renderer;
using LegacyCore.Model;
using LegacyCore.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DepthChart : BLM21.Visual.HLMPage
    {
        private int TeamIndex { get; set; }
        private LegacyTeam Team { get; set; }
        private List<LegacyTeam> Teams { get; set; }
        private bool Veteran { get; set; }
        private bool Rookie { get; set; }

        public DepthChart() : base(true)
        {
            InitializeComponent();
            // Both filters start on, so on-roster and off-roster players both appear; they must be
            // set before Constructor calls SetTeam.
            this.Veteran = true;
            this.Rookie = true;
            this.SetGameController();
            this.Constructor();
            this.Render();
        }

        private void SetGameController()
        {
            // The trigger acts as a tap on the team badge, which opens the picker.
            this.Trigger = delegate (bool left)
            {
                this.badge.Tapped.Invoke();
            };

            this.ButtonX = delegate ()
            {
                // A long press is passed on only when the focused controller's exact type is
                // LineupCard, so subclasses and the badges are ignored.
                IGameController currentController = GameControllerArray.Get();
                if (!(currentController == null) && currentController.GetType() == typeof(LineupCard))
                {
                    ((LineupCard)currentController).LongPressedEvent();
                }
            };

            this.Shoulder = delegate (bool left)
            {
                // Cycling wraps at both ends. With 30 teams, left from index 0 goes to 29, and
                // right from 29 goes to 0.
                if (left)
                {
                    this.TeamIndex--;
                    if (this.TeamIndex < 0)
                    {
                        this.TeamIndex = this.Teams.Count - 1;
                    }
                }
                else
                {
                    this.TeamIndex++;
                    if (this.TeamIndex >= this.Teams.Count)
                    {
                        this.TeamIndex = 0;
                    }
                }
                // Setting the picker keeps it in step with TeamIndex, so a later picker unfocus
                // re-selects the same team.
                this.picker.SelectedIndex = this.TeamIndex;
                this.SetTeam(this.Teams[this.TeamIndex]);
            };

            this.LeftThumbStick = delegate (float x, float y)
            {
                LayoutFactory.ScrollViewScrollX(this.sv, this.svstk, x);
                LayoutFactory.ScrollViewScroll(this.sv2, this.svstk2, y);
            };
        }

        private void Constructor()
        {
            List<string> session = new List<string>();
            // Picker items are added in this same city order, so a picker index is also an index
            // into Teams.
            this.Teams = (from x in SportLeague.Instance.TeamList orderby x.CityName select x).ToList();

            foreach (LegacyTeam loop in this.Teams)
            {
                session.Add(loop.CityName);
            }

            this.picker.ItemsSource = session;

            this.bdVeteran.SetTouchEnabled(Controller.PrimaryColorFromBackground(this.ActiveTeam, Theme.ContentColor));
            this.bdRookie.SetTouchEnabled(Controller.PrimaryColorFromBackground(this.ActiveTeam, Theme.ContentColor));
            this.bdVeteran.SetActive(Veteran);
            this.bdRookie.SetActive(Rookie);
            this.bdVeteran.Text = SportLeague.Instance.Leagues[0].Abbreviation;
            this.bdRookie.Text = SportLeague.Instance.Leagues[1].Abbreviation;
            // If the user's team is not in the list, IndexOf gives -1 and the picker shows no
            // selection.
            this.TeamIndex = this.Teams.IndexOf(this.UserTeam);
            this.picker.SelectedIndex = this.TeamIndex;
            this.SetTeam(this.UserTeam);
        }

        private void SetTeam(LegacyTeam team)
        {
            // The grid is cleared and rebuilt each time because SetPosition replaces every card
            // with a new instance.
            GameControllerArray.ClearRows();
            GameControllerArray.AddRow(new List<IGameController>() { this.badge, this.bdVeteran, this.bdRookie });
            GameControllerArray.SetActive(this.badge);

            this.Team = team;
            this.badge.Text = this.Team.CityName;
            this.lblPositionOne.BackgroundColor = Controller.GetSecondaryColor(this.Team);
            this.lblPositionTwo.BackgroundColor = Controller.GetSecondaryColor(this.Team);
            this.lblPositionThree.BackgroundColor = Controller.GetSecondaryColor(this.Team);
            this.lblPositionFour.BackgroundColor = Controller.GetSecondaryColor(this.Team);
            this.lblPositionFive.BackgroundColor = Controller.GetSecondaryColor(this.Team);
            this.lblPositionOne.TextColor = Controller.GetTextColor(this.lblPositionOne.BackgroundColor);
            this.lblPositionTwo.TextColor = Controller.GetTextColor(this.lblPositionTwo.BackgroundColor);
            this.lblPositionThree.TextColor = Controller.GetTextColor(this.lblPositionThree.BackgroundColor);
            this.lblPositionFour.TextColor = Controller.GetTextColor(this.lblPositionFour.BackgroundColor);
            this.lblPositionFive.TextColor = Controller.GetTextColor(this.lblPositionFive.BackgroundColor);

            // Each inner list is one navigation row. SetPosition puts its n-th card into slot
            // (int)p of row n.
            List<List<IGameController>> lists = new List<List<IGameController>>();
            // A null handedness argument skips the handedness filter, so every matching player is
            // shown.
            this.SetPosition(Position.PointGuard, this.stkPositionOne, null, lists);
            this.SetPosition(Position.ShootingGuard, this.stkPositionTwo, null, lists);
            this.SetPosition(Position.SmallForward, this.stkPositionThree, null, lists);
            this.SetPosition(Position.PowerForward, this.stkPositionFour, null, lists);
            this.SetPosition(Position.Center, this.stkPositionFive, null, lists);

            foreach (List<IGameController> loop in lists)
            {
                // Positions with fewer players leave null slots, and removing them compacts the
                // row. For example, a third row with only point guard and center cards becomes a
                // two-entry row, so entries no longer line up with positions.
                loop.RemoveAll(x => x == null);
                GameControllerArray.AddRow(loop);
            }
        }

        private void SetPosition(Position p, StackLayout layout, LegacyCore.Utils.Handed? h, List<List<IGameController>> lists)
        {
            layout.Children.Clear();

            int index = 0;
            // The query keeps non-generated players of this team at position p. Veteran admits
            // on-roster players and Rookie admits off-roster ones. Sorting by Overall descending
            // puts each position's best player in row 0.
            List<Athlete> filtered = (from x in SportLeague.Instance.PlayerList
                                      where !x.AutoGenerated && x.TeamId == this.Team.Id && x.GetPosition() == (int)p
                                      && ((this.Veteran && x.OnRoster) || (this.Rookie && !x.OnRoster))
                                      orderby x.Overall descending
                                      select x).ToList();

            if (h != null)
            {
                filtered = (from x in filtered where x.Handed == h.Value select x).ToList();
            }

            foreach (Athlete loop in filtered)
            {
                LineupCard lineupCard = new LineupCard();
                lineupCard.SetPlayer(loop, 3);
                lineupCard.HideLock();
                layout.Children.Add(lineupCard);
                if (lists.Count <= index)
                {
                    // New rows hold six null slots so that (int)p can index them. A slot stays
                    // null when that position has fewer players than the row number.
                    lists.Add(new List<IGameController> { null, null, null, null, null, null });
                }

                lists[index][(int)p] = lineupCard;
                index++;
            }
        }

        public override void SetColors()
        {
            // Only the outer layout follows the theme. Label colors come from the team's secondary
            // color in SetTeam.
            this.xLayout.BackgroundColor = Theme.ContentColor;
        }

        public override void SetText()
        {
            // The title is set on the page and also passed to the shared controller's title
            // display.
            this.Title = "Depth Chart";
            Control.Controller.SetTitle(this.Title);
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
            this.badge.Tapped = delegate ()
            {
                // Tapping only opens the picker. The chosen team is applied later, in
                // Picker_Unfocused.
                Device.BeginInvokeOnMainThread(delegate ()
                {
                    this.picker.IsEnabled = true;
                    this.picker.Focus();
                });
            };

            this.bdVeteran.Tapped = delegate ()
            {
                Device.BeginInvokeOnMainThread(delegate ()
                {
                    // This reads the badge's state after the tap. If both filters would be off,
                    // the badge is switched back on without a redraw, so at least one filter
                    // always stays on.
                    this.Veteran = this.bdVeteran.Active;
                    if (this.Veteran || this.Rookie)
                    {
                        this.SetTeam(this.Team);
                    }
                    else
                    {
                        this.bdVeteran.SetActive(true);
                        this.Veteran = true;
                    }
                });
            };

            this.bdRookie.Tapped = delegate ()
            {
                Device.BeginInvokeOnMainThread(delegate ()
                {
                    // Mirrors the veteran toggle, keeping at least one filter on.
                    this.Rookie = this.bdRookie.Active;
                    if (this.Veteran || this.Rookie)
                    {
                        this.SetTeam(this.Team);
                    }
                    else
                    {
                        this.bdRookie.SetActive(true);
                        this.Rookie = true;
                    }
                });
            };

            // The selection is applied when the picker loses focus, not on each change of the
            // selected item.
            this.picker.Unfocused += Picker_Unfocused;
        }

        private void Picker_Unfocused(object sender, FocusEventArgs e)
        {
            int index = this.picker.SelectedIndex;
            // An index of -1 means nothing is selected; in that case the current team and
            // TeamIndex are kept.
            if (index >= 0)
            {
                this.TeamIndex = index;
                this.SetTeam(this.Teams[index]);
            }
        }

        public override void SetToolbar()
        {

        }
    }
}
