/*
 * A tappable bracket cell that shows one team's logo, city with standing rank, and series score on
 * a frame in the team's primary colour. SetTeam rebuilds the cell's content each time it is called
 * and replaces Tapped with a handler that pushes a TeamCard for the team. As an IGameController,
 * the cell shows selection through the frame border, is selectable only while visible, and treats
 * button A like a tap.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.Renderer
{
    public partial class BracketItem : ContentView, Control.IGameController
    {

        public Action Tapped { get; set; }

        LegacyCore.Model.LegacyTeam Team { get; set; }

        /// <summary>
        /// GCSelected stores its state here. Setting GCSelected through its property also changes
        /// the border, while writing this field directly does not.
        /// </summary>
        public bool _GCSelected { get; set; }
        public bool GCSelected
        {
            get
            {
                return _GCSelected;
            }
            set
            {
                _GCSelected = value;
                if (value)
                    GCOnSelect();
                else
                    GCOnUnselect();
            }
        }

        /// <summary>
        /// The setter ignores its value, so selectability always follows IsVisible.
        /// </summary>
        public bool GCIsSelectable { get { return this.IsVisible; } set { } }

        public BracketItem()
        {
            InitializeComponent();

            frame.BackgroundColor = Color.Red;
            var tgr = new TapGestureRecognizer();
            // Tapped is read when the tap happens, so the handler that SetTeam assigns later is
            // the one that runs.
            tgr.Tapped += (s, e) =>
            {
                Tapped?.Invoke();
            };
            GestureRecognizers.Add(tgr);
        }

        public void SetTeam(LegacyCore.Model.LegacyTeam team, int serieScore, int otherScore, int rankMode, bool reverse = false)
        {
            // Clearing first lets SetTeam be called again on the same cell without piling up
            // views.
            stk.Children.Clear();
            Team = team;

            var img = new Image() { HeightRequest = 25, WidthRequest = 25, Aspect = Aspect.AspectFit };
            var city = new Label() { FontAttributes = FontAttributes.Bold, FontSize = 15, VerticalOptions = LayoutOptions.FillAndExpand, VerticalTextAlignment = TextAlignment.Center };
            var lblScore = new Label() { FontAttributes = FontAttributes.Bold, FontSize = 16, VerticalOptions = LayoutOptions.FillAndExpand, VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.FillAndExpand, };
            frame.BackgroundColor = Control.Controller.GetPrimaryColor(team);
            img.Source = Control.Controller.GetTeamLogo(team, Enumerable.ImageSize.Medium, false);
            lblScore.TextColor = BLM21.Control.Controller.GetTextColor(frame.BackgroundColor);
            city.TextColor = BLM21.Control.Controller.GetTextColor(frame.BackgroundColor);

            var rank = GetRank(team, rankMode);

            lblScore.Text = serieScore.ToString();
            // With reverse the row reads score, city, logo and the rank comes first, e.g. "(3)
            // Boston"; otherwise it reads logo, city, score and gives "Boston (3)".
            if (reverse)
            {
                city.Text = "(" + rank.ToString() + ") " + team.City;
                lblScore.HorizontalTextAlignment = TextAlignment.Start;
                stk.Children.Add(lblScore);
                stk.Children.Add(city);
                stk.Children.Add(img);
            }
            else
            {
                city.Text = team.City + " (" + rank.ToString() + ")";
                lblScore.HorizontalTextAlignment = TextAlignment.End;
                stk.Children.Add(img);
                stk.Children.Add(city);
                stk.Children.Add(lblScore);
            }
            

            // Opacity is reset to 1 when otherScore is not 4, so a reused cell loses an earlier
            // fade.
            if (otherScore == 4) Fade();
            else frame.Opacity = 1;

            Tapped = (() =>
            {
                if (Team == null) return;
                Control.Controller.Push(new View.TeamCard(Team), true);
            });
        }

        /// <summary>
        /// Ranks the team within the minor or main team list, whichever the team belongs to. mode
        /// is compared with StandingType values as an int: Victories ordering for Victories,
        /// Confrontation ordering for any other value. Rank is the index plus one, so a team at
        /// index 2 gets 3, and a team missing from the list gets 0.
        /// </summary>
        int GetRank(LegacyCore.Model.LegacyTeam team, int mode)
        {
            List<LegacyCore.Model.LegacyTeam> teams = team.IsMinor ? LegacyCore.Model.SportLeague.Instance.GetStanding(LegacyCore.Model.SportLeague.Instance.MinorTeamList, LegacyCore.Utils.StandingType.Victories) : LegacyCore.Model.SportLeague.Instance.GetStanding(LegacyCore.Model.SportLeague.Instance.TeamList, LegacyCore.Utils.StandingType.Victories);

            if (mode == (int)LegacyCore.Utils.StandingType.Victories)
            {
                teams = LegacyCore.Model.SportLeague.Instance.GetStanding(teams, LegacyCore.Utils.StandingType.Victories);
                return teams.IndexOf(team) + 1;
            }
            teams = LegacyCore.Model.SportLeague.Instance.GetStanding(teams, LegacyCore.Utils.StandingType.Confrontation);
            return teams.IndexOf(team) + 1;
        }

        public void Fade()
        {
            frame.Opacity = 0.6f;
        }

        public void GCOnSelect()
        {
            this.frame.BorderColor = Control.Controller.Theme.MainTextColor;
        }

        public void GCOnUnselect()
        {
            this.frame.BorderColor = Color.Transparent;
        }

        public void GCButtonA()
        {
            Tapped?.Invoke();
        }
    }
}
