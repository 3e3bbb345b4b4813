/*
 * Shows a popup sheet that summarises a day or a single match (header, description, matchup
 * scores, record, leaders and last five results), or tracks a multi-day simulation with a progress
 * bar while refreshing those figures. The parameterless constructor themes the labels and stores
 * today's day id as the progress start. Callers then set the header, description, buttons and
 * game, and call Build to push them onto the view. StartSimulation stores the target day and locks
 * the popup open, and each Sim call refreshes the figures on the main thread. The other
 * constructor hosts a supplied layout and maps its controls into a GameControllerArray grid, which
 * Pad and ButtonA drive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Xamarin.Forms;
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Renderer;
using LegacyCore.Model;
using Device = Xamarin.Forms.Device;

namespace BLM21.Notifications
{
    public partial class BottomSheet : Rg.Plugins.Popup.Pages.PopupPage, IGameControllerArray
    {
        #region Variables

        /// <summary>
        /// Starts as white; Build paints the header with it and asks Controller.GetTextColor for a
        /// matching label colour.
        /// </summary>
        Color HeaderBackgroundColor { get; set; }

        /// <summary>
        /// Buttons queued by AddButton; Build turns each into its own controller row and adds it to
        /// the button layout.
        /// </summary>
        List<CustomButton> Buttons { get; set; }

        string HeaderText { get; set; }

        string DescriptionText { get; set; }

        /// <summary>
        /// Day id of today when the sheet was created; GetProgress measures elapsed days from it.
        /// </summary>
        private int ProgressStartId { get; set; }

        /// <summary>
        /// Day id of the target day, set by StartSimulation; GetProgress needs it before Sim runs.
        /// </summary>
        private int ProgressEndId { get; set; }

        /// <summary>
        /// Grid of focusable controls driven by Pad and ButtonA for controller navigation.
        /// </summary>
        public GameControllerArray GameControllerArray { get; set; }

        #endregion

        public BottomSheet()
        {
            InitializeComponent();
            // Frame width is 90% of the screen, capped at 600: a 400-wide screen gives 360, a
            // 1000-wide screen gives 600.
            this.frame.WidthRequest = Math.Min(600, Convert.ToInt32(Controller.GetWidth()*0.90f));
            GameControllerArray = new GameControllerArray();
            HeaderBackgroundColor = Color.White;
            Buttons = new List<CustomButton>();
            // The matchup area stays hidden until AddGame fills it in.
            this.gameLayout.IsVisible = false;
            this.percentBar.InsideColor = Controller.PrimaryColorFromBackground(SportLeague.Instance.ActiveTeam, Controller.Theme.SimulationBottomSheetColor);
            this.percentBar.StartText = SportLeague.Instance.Today.Date.ToShortDateString();
            // The start id is captured now, so progress counts from the day this sheet was created
            // and not from when StartSimulation runs.
            this.ProgressStartId = SportLeague.Instance.Today.Id;
            // Leader rows are hidden during the off-season; StartSimulation shows them again.
            this.stkLeaders.IsVisible = !SportLeague.Instance.Today.OffSeason;

            this.lblGoalLeaderDesc.FontSize = Controller.Theme.SmallTextSize;
            this.lblLast10Desc.FontSize = Controller.Theme.SmallTextSize;
            this.lblPointsLeaderDesc.FontSize = Controller.Theme.SmallTextSize;
            this.lblPositionDesc.FontSize = Controller.Theme.SmallTextSize;
            this.lblRecordDesc.FontSize = Controller.Theme.SmallTextSize;
            this.lblGoalLeader.FontSize = Controller.Theme.SmallTextSize;
            this.lblLast10.FontSize = Controller.Theme.SmallTextSize;
            this.lblPointsLeader.FontSize = Controller.Theme.SmallTextSize;
            this.lblPosition.FontSize = Controller.Theme.SmallTextSize;
            this.lblRecord.FontSize = Controller.Theme.SmallTextSize;
            this.lblAssistLeaderDesc.FontSize = Controller.Theme.SmallTextSize;
            this.lblAssistLeader.FontSize = Controller.Theme.SmallTextSize;

            this.lblLast5.FontSize = Controller.Theme.VeryBigTextSize;
            this.lblDesc1.FontSize = Controller.Theme.SmallTextSize;
            this.lblDesc2.FontSize = Controller.Theme.SmallTextSize;
            this.lblDesc3.FontSize = Controller.Theme.SmallTextSize;
            this.lblDesc4.FontSize = Controller.Theme.SmallTextSize;
            this.lblDesc5.FontSize = Controller.Theme.SmallTextSize;
            this.lblGame1.FontSize = Controller.Theme.SmallTextSize;
            this.lblGame2.FontSize = Controller.Theme.SmallTextSize;
            this.lblGame3.FontSize = Controller.Theme.SmallTextSize;
            this.lblGame4.FontSize = Controller.Theme.SmallTextSize;
            this.lblGame5.FontSize = Controller.Theme.SmallTextSize;


            this.frame.BackgroundColor = Controller.Theme.SimulationBottomSheetColor;

            this.lblDayEvent.TextColor = Controller.Theme.MainTextColor;
            this.homeDesc.TextColor = Controller.Theme.MainTextColor;
            this.homeCity.TextColor = Controller.Theme.MainTextColor;
            this.versus.TextColor = Controller.Theme.MainTextColor;
            this.awayDesc.TextColor = Controller.Theme.MainTextColor;
            this.awayCity.TextColor = Controller.Theme.MainTextColor;
            this.lblLast5.TextColor = Controller.Theme.MainTextColor;
            this.lblGame1.TextColor = Controller.Theme.MainTextColor;
            this.lblDesc1.TextColor = Controller.Theme.MainTextColor;
            this.lblGame2.TextColor = Controller.Theme.MainTextColor;
            this.lblDesc2.TextColor = Controller.Theme.MainTextColor;
            this.lblGame3.TextColor = Controller.Theme.MainTextColor;
            this.lblDesc3.TextColor = Controller.Theme.MainTextColor;
            this.lblGame4.TextColor = Controller.Theme.MainTextColor;
            this.lblDesc4.TextColor = Controller.Theme.MainTextColor;
            this.lblGame5.TextColor = Controller.Theme.MainTextColor;
            this.lblDesc5.TextColor = Controller.Theme.MainTextColor;
            this.lblAssistLeader.TextColor = Controller.Theme.MainTextColor;
            this.lblGoalLeader.TextColor = Controller.Theme.MainTextColor;
            this.lblLast10.TextColor = Controller.Theme.MainTextColor;
            this.lblPointsLeader.TextColor = Controller.Theme.MainTextColor;
            this.lblRecord.TextColor = Controller.Theme.MainTextColor;
            this.lblPosition.TextColor = Controller.Theme.MainTextColor;
            this.lblAssistLeaderDesc.TextColor = Controller.Theme.MainTextColor;
            this.lblGoalLeaderDesc.TextColor = Controller.Theme.MainTextColor;
            this.lblLast10Desc.TextColor = Controller.Theme.MainTextColor;
            this.lblPointsLeaderDesc.TextColor = Controller.Theme.MainTextColor;
            this.lblRecordDesc.TextColor = Controller.Theme.MainTextColor;
            this.lblPositionDesc.TextColor = Controller.Theme.MainTextColor;
        }

        /// <summary>
        /// Wraps a caller-built layout instead of the day summary. Buttons and the header colour
        /// stay unset on this path, so AddButton, Build and StartSimulation depend on the
        /// parameterless constructor.
        /// </summary>
        public BottomSheet(StackLayout stack)
        {
            GameControllerArray = new GameControllerArray();
            InitializeComponent();
            //Only show at middle of the screen or around the thumb area
            this.frame.WidthRequest = Math.Min(600, Convert.ToInt32(Controller.GetWidth() * 0.90f));
            this.frame.VerticalOptions = LayoutOptions.EndAndExpand;
            this.layout.Margin = new Thickness(10);
            this.frame.Padding = new Thickness(0);
            this.frame.BackgroundColor = Controller.Theme.ItemColor;

            // The designed content is dropped, and the supplied stack becomes the only child of
            // the layout.
            this.layout.Children.Clear();
            this.layout.Children.Add(stack);

            SetGameController(stack);
        }

        /// <summary>
        /// Builds controller rows from the shape of the supplied stack. The first child must hold a
        /// StackLayout whose first two children are StackLayouts, each starting with a
        /// CustomButton. Those two buttons form the first row, and any other layout throws
        /// InvalidCastException on the casts.
        /// </summary>
        private void SetGameController(StackLayout stack)
        {
            var tab = (StackLayout)((StackLayout)stack.Children[0]).Children[0];
            var taba = (StackLayout)tab.Children[0];
            var tabb = (StackLayout)tab.Children[1];
            var buttona = (CustomButton)taba.Children[0];
            var buttonb = (CustomButton)tabb.Children[0];

            GameControllerArray.AddRow(new List<IGameController>() { buttona, buttonb });

            // Each DropDown or TextField child becomes a single-entry row. A nested StackLayout
            // with at least two children contributes one row made of the Badges in its second
            // child, and only when it has at least one.
            foreach (Xamarin.Forms.View v in stack.Children)
            {
                if (v is DropDown)
                {
                    GameControllerArray.AddRow(new List<IGameController>() { (DropDown)v });
                }
                else if (v is TextField)
                {
                    GameControllerArray.AddRow(new List<IGameController>() { (TextField)v });
                }
                else if (v is StackLayout)
                {
                    StackLayout s = (StackLayout)v;

                    if (s.Children.Count > 1)
                    {
                        StackLayout grid = (StackLayout)s.Children[1];
                        List<IGameController> gcs = new List<IGameController>();
                        foreach (Xamarin.Forms.View v2 in grid.Children)
                        {
                            if (v2 is Badge)
                            {
                                gcs.Add((Badge)v2);
                            }
                        }

                        if (gcs.Count > 0)
                        {
                            GameControllerArray.AddRow(gcs);
                        }
                    }
                }
            }

          

            // The active entry is chosen by fixed indices, so it depends on the order in which
            // rows were added above.
            GameControllerArray.SetActive(1, 0);
        }

        /// <summary>
        /// Sets the header background color and text.
        /// Call Build() to refresh.
        /// </summary>
        /// <param name="backgroudColor">Background color.</param>
        /// <param name="text">Text.</param>
        public void SetHeader(Color backgroudColor, string text)
        {
            this.HeaderBackgroundColor = backgroudColor;
            this.HeaderText = text;
        }

        /// <summary>
        /// Sets the day description, this is what the day is like (0-0 or 0 games are simmed).
        /// </summary>
        /// <param name="text">Text.</param>
        public void SetDescription(string text){
            this.DescriptionText = text;
        }

        /// <summary>
        /// Adds a button to the bottom part of the day sheet.
        /// </summary>
        /// <param name="button">Button.</param>
        public void AddButton(CustomButton button){

            Buttons.Add(button);
        }

        /// <summary>
        /// Shows the matchup instead of the day description. Each side shows the final score when
        /// the game is simmed, the team's series record when it is a playoff game, and otherwise
        /// its season stats string.
        /// </summary>
        public void AddGame(LegacyGame game)
        {
            this.gameLayout.IsVisible = true;
            this.lblDayEvent.IsVisible = false;

			this.homeLogo.Source = Controller.GetTeamLogo(game.Home, ImageSize.Medium, false);

            this.homeCity.Text = game.Home.City;
            if (game.Simmed)
            {
                this.homeDesc.FontSize = 30;
                this.homeDesc.FontAttributes = FontAttributes.Bold;
                this.homeDesc.Text = game.ScoreHome.ToString();
            }
            else
            {
                this.homeDesc.FontSize = 10;
                if (game.Playoff)
                {
                    LegacySerie serie = null;
                    if (game.Home.IsMinor)
                    {
                        // Keeps only series with both teams set and orders them by round, highest
                        // first. The first match for the home team is therefore its latest series.
                        serie = SportLeague.Instance.MinorPlayoffs.PlayoffList.ToList().Where(x => x.Higher != null && x.Lower != null).OrderByDescending(x => x.Round).Where(x => x.Higher.Id == game.Home.Id || x.Lower.Id == game.Home.Id).FirstOrDefault();
                    }
                    else
                    {
                        serie = SportLeague.Instance.MajorPlayoffs.PlayoffList.ToList().Where(x => x.Higher != null && x.Lower != null).OrderByDescending(x => x.Round).Where(x => x.Higher.Id == game.Home.Id || x.Lower.Id == game.Home.Id).FirstOrDefault();
                    }
                    // Index 0 means the team is the higher seed. Math.Abs(teamIndex-1) gives the
                    // other index, so the team's own wins come first: a lower seed with Win {3,1}
                    // shows "(1-3)".
                    int teamIndex =  serie.Higher.Id == game.Home.Id ? 0 : 1;
                    this.homeDesc.Text = "("+serie.Win[teamIndex].ToString()+"-"+serie.Win[Math.Abs(teamIndex-1)].ToString()+")";
                }
                else
                {
                    this.homeDesc.Text = game.Home.Stats.GetString();
                }


            }

			this.awayLogo.Source = Controller.GetTeamLogo(game.Away, ImageSize.Medium, false);

            this.awayCity.Text = game.Away.City;
            if (game.Simmed)
            {
                this.awayDesc.FontSize = 30;
                this.awayDesc.FontAttributes = FontAttributes.Bold;
                this.awayDesc.Text = game.ScoreAway.ToString();
            }
            else
            {
                this.awayDesc.FontSize = 10;
                if (game.Playoff)
                {
                    LegacySerie serie = null;
                    if (game.Away.IsMinor)
                    {
                        // Same latest-round series lookup as for the home team, applied to the
                        // away team.
                        serie = SportLeague.Instance.MinorPlayoffs.PlayoffList.ToList().Where(x => x.Higher != null && x.Lower != null).OrderByDescending(x => x.Round).Where(x => x.Higher.Id == game.Away.Id || x.Lower.Id == game.Away.Id).FirstOrDefault();
                    }
                    else
                    {
                        serie = SportLeague.Instance.MajorPlayoffs.PlayoffList.ToList().Where(x => x.Higher != null && x.Lower != null).OrderByDescending(x => x.Round).Where(x => x.Higher.Id == game.Away.Id || x.Lower.Id == game.Away.Id).FirstOrDefault();
                    }
                    int teamIndex =  serie.Higher.Id == game.Away.Id ? 0 : 1;
                    this.awayDesc.Text = "("+serie.Win[teamIndex].ToString()+"-"+serie.Win[Math.Abs(teamIndex-1)].ToString()+")";
                }
                else
                {
                    this.awayDesc.Text = game.Away.Stats.GetString();
                }
            }
        }

        /// <summary>
        /// Build this instance.
        /// </summary>
        public void Build(){
			// Applies the stored header and description, so changes made through SetHeader and
			// SetDescription appear only after this call.
			this.header.BackgroundColor = this.HeaderBackgroundColor;
			this.lblHeader.TextColor = Controller.GetTextColor(this.HeaderBackgroundColor);

			this.lblHeader.Text = this.HeaderText;
            this.lblDayEvent.Text = this.DescriptionText;

            this.SetDynamicText();

            // Each button becomes its own controller row after any rows added earlier, and the
            // first queued button gets focus.
            foreach(CustomButton btn in Buttons){
                GameControllerArray.AddRow(new List<IGameController>() { btn });
                this.btnLayout.Children.Add(btn);
            }
            if(Buttons.Count > 0){
                GameControllerArray.SetActive(Buttons[0]);
            }
        }

        /// <summary>
        /// Refreshes record, last-ten record, division position, stat leaders and the last five
        /// results. Both Build and every Sim tick call it.
        /// </summary>
        public void SetDynamicText()
        {
            this.lblRecord.Text = SportLeague.Instance.ActiveTeam.Stats.GetString();
            this.lblLast10.Text = SportLeague.Instance.ActiveTeam.GetLastTenGameRecord(true);
            int position = 0;
            if(SportLeague.Instance.ActiveLeague == LegacyCore.Utils.LeagueId.Major){
                // Standings come from the major or minor team list depending on the active league.
                // IndexOf is zero-based, so 1 is added; a team missing from the standings gives -1
                // + 1 = 0.
                position = SportLeague.Instance.GetStanding(SportLeague.Instance.TeamList, LegacyCore.Utils.StandingType.Division).IndexOf(SportLeague.Instance.ActiveTeam)+1;
            }else{
                position = SportLeague.Instance.GetStanding(SportLeague.Instance.MinorTeamList, LegacyCore.Utils.StandingType.Division).IndexOf(SportLeague.Instance.ActiveTeam)+1;
            }


            this.lblPosition.Text = Controller.GetFullIntSuffix(position, true);
            // Only players of the user team with stats for the active league this year count; with
            // none, every leader label shows "None".
            List<Athlete> athletes = SportLeague.Instance.UserTeam.Players.Where(x => x.ThisYearStats(SportLeague.Instance.ActiveLeague) != null).ToList();

            if (athletes.Count == 0)
            {
                this.lblGoalLeader.Text = "None";
                this.lblAssistLeader.Text = "None";
                this.lblPointsLeader.Text = "None";
            }
            else
            {

                // Each leader is the first player after a descending sort on one stat.
                // OrderByDescending is stable, so on a tie the player earliest in the roster wins.
                Athlete threePointer =  athletes.OrderByDescending(x => (x.ThisYearStats(SportLeague.Instance.ActiveLeague) as BasketballLegacyManager.Model.PlayerStats).Assists).First();
                Athlete assists = athletes.OrderByDescending(x => (x.ThisYearStats(SportLeague.Instance.ActiveLeague) as BasketballLegacyManager.Model.PlayerStats).ThreeFieldGoals).First();
                Athlete points = athletes.OrderByDescending(x => (x.ThisYearStats(SportLeague.Instance.ActiveLeague) as BasketballLegacyManager.Model.PlayerStats).Points).First();
                this.lblGoalLeader.Text = threePointer.ShortName + " (" + (threePointer.ThisYearStats(SportLeague.Instance.ActiveLeague) as BasketballLegacyManager.Model.PlayerStats).FormattedAssistsPerGame + ")";
                this.lblAssistLeader.Text = assists.ShortName + " (" + (assists.ThisYearStats(SportLeague.Instance.ActiveLeague) as BasketballLegacyManager.Model.PlayerStats).FormattedThreeFieldGoalsPerGame + ")";
                this.lblPointsLeader.Text = points.ShortName + " (" + (points.ThisYearStats(SportLeague.Instance.ActiveLeague) as BasketballLegacyManager.Model.PlayerStats).FormattedPointsPerGame + ")";
            }

            // Up to five recent games fill the five slots in order; with 3 games, slots 0 to 2 are
            // shown and slots 3 and 4 are hidden.
            List<LegacyGame> games = SportLeague.Instance.ActiveTeam.LastTenGames.Take(5).ToList();
            Image[] logos = { this.imgLast1, this.imgLast2, this.imgLast3, this.imgLast4, this.imgLast5 };
            Label[] descs = { this.lblDesc1, this.lblDesc2, this.lblDesc3, this.lblDesc4, this.lblDesc5 };
            Label[] scores = { this.lblGame1, this.lblGame2, this.lblGame3, this.lblGame4, this.lblGame5 };
            for (int i = 0; i < logos.Length; i++)
            {
                if (games.Count >= i + 1)
                {
                    LegacyGame game = games[i];
                    LegacyTeam otherTeam = game.GetOtherTeam(SportLeague.Instance.ActiveTeam);

					logos[i].Source = Controller.GetTeamLogo(otherTeam, ImageSize.Small, false);
                    // "@ " marks a game where the opponent was home and "vs " one where the active
                    // team was home.
                    descs[i].Text = (otherTeam.Id == game.Home.Id ? "@ " : "vs ") + otherTeam.City;

                    int[] result = game.GetResult();
                    if (game.OT)
                    {
                        // The letter is from the active team's side: if the opponent won it reads
                        // L or OTL, otherwise W or OTW. The two numbers are printed in the order
                        // GetResult returns them.
                        scores[i].Text = (otherTeam.Id == game.Winner.Id ? "OTL " : "OTW ") + result[0] + "-" + result[1];
                    }
                    else
                    {
                        scores[i].Text = (otherTeam.Id == game.Winner.Id ? "L " : "W ") + result[0] + "-" + result[1];
                    }

                    logos[i].IsVisible = true;
                    descs[i].IsVisible = true;
                    scores[i].IsVisible = true;
                }
                else
                {
                    logos[i].IsVisible = false;
                    descs[i].IsVisible = false;
                    scores[i].IsVisible = false;
                }
            }
        }

        /// <summary>
        /// Switches the sheet into progress mode for a simulation ending on the given day. Buttons
        /// are hidden and background taps no longer close the popup, so the caller must re-enable
        /// dismissal through SetDismissable.
        /// </summary>
        public async void StartSimulation(LegacyDay day, bool animate){
            Device.BeginInvokeOnMainThread(() =>{
                this.HeaderText = SportLeague.Instance.Today.Date.ToString("d MMMM yyyy");
            });

            foreach(CustomButton btn in Buttons){
                btn.IsVisible = false;
            }

            if(animate){
                Animate.Expand(this.frame, Convert.ToInt32(this.frame.Height), 415, 100, 1, Easing.Linear);
            }
            this.lblDayEvent.IsVisible = false;
            this.gameLayout.IsVisible = false;
            this.stkLast5.IsVisible = true;
            this.percentBar.IsVisible = true;
            this.stkLeaders.IsVisible = true;

            // Sim calls GetProgress, which needs this end id.
            ProgressEndId = day.Id;
            this.percentBar.EndText = day.Date.ToShortDateString();
            this.SetDismissable(false);
        }

        /// <summary>
        /// Refreshes the sheet after each simulated day. The header text is computed on the calling
        /// thread, while label and progress updates run on the main thread. Any exception raised
        /// there is swallowed, so one failed refresh leaves the old values showing.
        /// </summary>
        public void Sim(){
            this.HeaderText = SportLeague.Instance.Today.Date.ToString("d MMMM yyyy");
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    this.SetDynamicText();
                    this.lblHeader.Text = HeaderText;
                    this.percentBar.SetProgress(this.GetProgress());
                }
                catch(Exception)
                {
                }
            });
        }

        /// <summary>
        /// Percentage of simulated days between the start and end ids, clamped to 0..100. With
        /// start 10, end 30 and today 15 it gives 100 * 5/20 = 25. If start and end are equal, the
        /// ratio is not finite and Convert.ToInt32 throws OverflowException.
        /// </summary>
        private int GetProgress()
        {
            int expected = ProgressEndId - ProgressStartId;
            int progress = SportLeague.Instance.Today.Id - ProgressStartId;

            return Math.Min(100, Math.Max(0, Convert.ToInt32((float)100 * ((float)progress / (float)expected))));
        }


        public void SetDismissable(bool dismissable)
        {
            this.CloseWhenBackgroundIsClicked = dismissable;
        }

        /// <summary>
        /// Direction codes: 0 left, 1 up, 2 right, 3 down; any other value is ignored.
        /// </summary>
        public void Pad(int position)
        {
            if (GameControllerArray != null)
            {
                if (position == 0)
                {
                    this.GameControllerArray.Left();
                }
                else if (position == 1)
                {
                    this.GameControllerArray.Up();
                }
                else if (position == 2)
                {
                    this.GameControllerArray.Right();
                }
                else if (position == 3)
                {
                    this.GameControllerArray.Down();
                }
            }
        }

        public void ButtonA()
        {
            if (GameControllerArray != null)
            {
                // Forwards the press to the focused entry, and does nothing when Get returns null.
                GameControllerArray.Get()?.GCButtonA();
            }
        }

        public void ButtonX()
        {

        }

        public void LeftJoyStick(float x, float y)
        {

        }
    }
}
