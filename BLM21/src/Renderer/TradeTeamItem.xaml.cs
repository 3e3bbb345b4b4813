/*
 * Shows one team as a coloured card with its city name, a description line and left and right
 * arrows that step through a team list, for use on a trade page. SetTeam fills the card and picks
 * text and arrow colours from the team's colours. SetGestures makes the arrows cycle TeamList
 * through GetNext and then run the callback stored by SetObserver. Arrow does the same step for a
 * game controller. A tap on the name runs the action given to AddGesture, and a long press opens a
 * TeamCard. The IGameController members show selection as a frame border, and the card can be
 * selected only when it is forced or its arrows are visible.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xamarin.Forms;
using LegacyCore.Model;
using BLM21.View;
using LegacyCore.Utils;
using System.Resources;
using System.Runtime;
using BLM21.Control;

namespace BLM21.Renderer
{
	public partial class TradeTeamItem : ContentView, IGameController
	{
        public LegacyTeam Team { get; set; }
        Action Observer { get; set; }
        public List<LegacyTeam> TeamList { get; set; }
        public bool ArrowVisible
        {
            get { return (bool)GetValue(ArrowVisibleProperty); }
            set { SetValue(ArrowVisibleProperty, value); }
        }
        public bool DescriptionVisible
        {
            get { return (bool)GetValue(DescriptionVisibilityProperty); }
            set { SetValue(DescriptionVisibilityProperty, value); }
        }
        public bool ForceSelectable { get; set; }

        /* Trade Page callback */
        Action OnClick { get; set; }

        /// <summary>
        /// Two-way by default. The constructor binds arrowLayout's visibility to this property, so
        /// setting ArrowVisible also changes HasArrow and GCIsSelectable.
        /// </summary>
        public static readonly BindableProperty ArrowVisibleProperty = BindableProperty.Create(propertyName: "ArrowVisible", returnType: typeof(bool), declaringType: typeof(TradeTeamItem),
           defaultValue: true, defaultBindingMode: BindingMode.TwoWay);
        
        public static readonly BindableProperty DescriptionVisibilityProperty = BindableProperty.Create(propertyName: "DescriptionVisible", returnType: typeof(bool), declaringType: typeof(TradeTeamItem),
           defaultValue: true, defaultBindingMode: BindingMode.TwoWay);

        /* Game Controller interface */
        public bool _GCSelected { get; set; }
        /// <summary>
        /// Each assignment restyles the frame, even if the value is unchanged: true draws the theme
        /// border and false makes it transparent.
        /// </summary>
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
                {
                    GCOnSelect();
                }
                else
                {
                    GCOnUnselect();
                }
            }
        }
        /// <summary>
        /// The setter ignores its value, so selectability follows only ForceSelectable and the
        /// arrow layout's current visibility.
        /// </summary>
        public bool GCIsSelectable { get { return ForceSelectable || HasArrow(); } set { } }

		public TradeTeamItem ()
		{
            InitializeComponent();

            // The binding source is this view itself, not the BindingContext, so the two bindable
            // properties control the arrow and description visibility directly.
            arrowLayout.SetBinding(IsVisibleProperty, new Binding("ArrowVisible", BindingMode.Default, null, null, null, this));
            lblDesc.SetBinding(IsVisibleProperty, new Binding("DescriptionVisible", BindingMode.Default, null, null, null, this));

            lblDesc.FontSize = Controller.Theme.VerySmallTextSize;
            lblTeam.FontSize = Controller.Theme.BigTextSize;

            LayoutFactory.SetLongPress(teamNameLayout, LongPress);
            TapGestureRecognizer TGR = new TapGestureRecognizer();
            TGR.Tapped += (s,e) => {
                OnClick?.Invoke();
            };
            teamNameLayout.GestureRecognizers.Add(TGR);

        }

        /// <summary>
        /// Precondition: team must not be null, because its colours and name are read at once.
        /// </summary>
        public void SetTeam(LegacyTeam team)
        {
            Team = team;
            baseLayout.BackgroundColor = Controller.GetPrimaryColor(team);
            lblTeam.Text = team.CityName;

            // With no GameConfig, salary is passed as 0, but SetDescription never shows salary in
            // that case.
            if (SportLeague.Instance.GameConfig == null)
            {
                SetDescription(0, Team.NumberContract(false));
            }
            else
            {
                SetDescription(Team.CapSpace, Team.NumberContract(false));
            }

            // Color setting
            lblTeam.TextColor = Controller.GetTextColor(baseLayout.BackgroundColor);
            lblDesc.TextColor = Controller.GetTextColor(baseLayout.BackgroundColor);

            // Both arrows share the team's complementary colour, so testing arrowLeft alone below
            // decides the label colour for both.
            arrowLeft.BackgroundColor = Controller.GetComplementaryColor(team);
            arrowRight.BackgroundColor = Controller.GetComplementaryColor(team);

            // Verify if it have bad contrast
            if (arrowLeft.BackgroundColor == Color.White)
            {
                lblArrowLeft.TextColor = Color.Black;
                lblArrowRight.TextColor = Color.Black;
            }
            else
            {
                lblArrowLeft.TextColor = Color.White;
                lblArrowRight.TextColor = Color.White;
            }

        }

        /// <summary>
        /// Builds "contracts/max | status", then adds stats whenever a GameConfig exists and adds
        /// salary before the status only when the salary cap is on. Team must already be set.
        /// </summary>
        public void SetDescription(int salary, int contract)
        {
            if (SportLeague.Instance.GameConfig == null)
            {
                lblDesc.Text = contract + "/" + SportLeague.Instance.MaxContract + " | " + Team.Status;
                return;
            }

            if (!SportLeague.Instance.GameConfig.SalaryCap)
                lblDesc.Text = contract + "/" + SportLeague.Instance.MaxContract + " | " + Team.Status +  " | " + Team.Stats.GetString();
            else
                lblDesc.Text = contract + "/" + SportLeague.Instance.MaxContract + " | " + Conv.ToString(salary) + " | " + Team.Status + " | " + Team.Stats.GetString();
        }

        /// <summary>
        /// SetGestures adds new recognizers on every call, so clear them first when rewiring.
        /// Otherwise one tap would step through the list more than once.
        /// </summary>
        public void ClearGestures()
        {
            arrowRight.GestureRecognizers.Clear();
            arrowLeft.GestureRecognizers.Clear();
        }

        /// <summary>
        /// SetObserver must have been called before any arrow tap, because Observer is invoked
        /// directly after each step.
        /// </summary>
        public void SetGestures(List<LegacyTeam> teams)
        {
            TeamList = teams;
            TapGestureRecognizer TGR = new TapGestureRecognizer();
            TGR.Tapped += (sender, e) => 
            {
                SetTeam(GetNext(TeamList, Team, true));
                Observer(); 
            };
            arrowRight.GestureRecognizers.Add(TGR); 

            TapGestureRecognizer TGR2 = new TapGestureRecognizer();
            TGR2.Tapped += (sender, e) =>
            {
                SetTeam(GetNext(TeamList, Team, false));
                Observer();
            };
            arrowLeft.GestureRecognizers.Add(TGR2); 

        }

        void LongPress()
        {
            Controller.Push(new TeamCard(Team), true);
        }

        public void AddGesture(Action a)
        {
            OnClick = a;
        }

        /// <summary>
        /// Steps through the list with wraparound. In a list of 3 with current at index 2, stepping
        /// forward gives 2+1 == Count, so index becomes -1 and then 0. Stepping back from index 0
        /// sets index to 3 and then 2. A current team that is not in the list (IndexOf -1) steps
        /// forward to the first entry.
        /// </summary>
        LegacyTeam GetNext(List<LegacyTeam> list, LegacyTeam current, bool plus)
        {
            LegacyTeam res = null;

            if (plus)
            {
                int index = list.IndexOf(current);
                if((index + 1) == list.Count)
                {
                    index = -1;
                }
                index+=1;
                res = list[index];
            }
            else
            {
                int index = list.IndexOf(current);
                if(index == 0)
                {
                    index = list.Count;
                }
                index-=1;
                res = list[index];
            }

            return res;
        }

        public void SetObserver(Action observer)
        {
            Observer = observer;
        }

        public void GCButtonA()
        {
            OnClick?.Invoke();
        }

        public void GCOnSelect()
        {
            frame.BorderColor = Controller.Theme.MainTextColor;
        }

        public void GCOnUnselect()
        {
            frame.BorderColor = Color.Transparent;
        }

        /// <summary>
        /// left means the previous team, so plus is the negation of left. As with the tap handlers,
        /// TeamList and Observer must already be set.
        /// </summary>
        public void Arrow(bool left)
        {
            SetTeam(GetNext(TeamList, Team, !left));
            Observer();
        }

        /// <summary>
        /// Reads the live IsVisible of the arrow layout, which the ArrowVisible binding keeps in
        /// step.
        /// </summary>
        public bool HasArrow()
        {
            return arrowLayout.IsVisible;
        }
    }
}
