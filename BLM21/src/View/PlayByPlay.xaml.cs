/*
 * Replays a basketball game from its recorded events. The constructor plays the game if it has not
 * been simmed yet and builds one hidden row per event in time order. It then either waits for the
 * user or, for a game that was already simmed, runs straight to the end. Simulate moves the clock
 * Time forward in steps, and at each step it recomputes the scoreboard, stats grids, per-quarter
 * score labels, team leaders and visible play-by-play rows from the events up to the new time.
 * Time and Period are state shared by these methods: ChangePeriod moves the play-by-play view
 * along with the clock, and SetGoalByPeriod(int) fixes a quarter's totals once the clock has left
 * it. The Shoulder handler cycles the three tabs, and the Trigger handler cycles the four quarters
 * on the play-by-play tab.
 */
using BLM21.Control;
using BLM21.Renderer;
using BLM21.Visual;
using LegacyCore.Model;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlayByPlay : HLMPage
    {
        private LegacyGame Game { get; set; }

        /// <summary>
        /// The playoff series this game belongs to; it stays null for a non-playoff game.
        /// </summary>
        private LegacySerie Serie { get; set; }

        /// <summary>
        /// The selected tab, kept in 1 to 3 by the Shoulder handler's wraparound.
        /// </summary>
        private int ActiveTab { get; set; }

        /// <summary>
        /// All events of the game, sorted by Time descending; the counting helpers below don't
        /// depend on that order.
        /// </summary>
        private List<LegacyGameEvent> GameEvents { get; set; }

        private List<Frame> StackGoalList { get; set; }

        /// <summary>
        /// One row per event in ascending Time order, so the first n rows are exactly the events at
        /// or before a given time.
        /// </summary>
        private List<StackLayout> StackPlayByPlayList { get; set; }

        private List<Label[]> StatsHomeList { get; set; }

        private List<Label[]> StatsAwayList { get; set; }

        private List<Athlete> PlayersHome { get; set; }

        private List<Athlete> PlayersAway { get; set; }

        private List<CustomLabel> TeamStatsNameLabels { get; set; }

        /// <summary>
        /// Game seconds added per simulation step; ChangeSimSpeed cycles it through 15, 30, 60, 120
        /// and 240.
        /// </summary>
        private int SimSpeed { get; set; }

        /// <summary>
        /// Loop condition for Simulate; clearing it stops the loop after its current step.
        /// </summary>
        private bool Simming { get; set; }

        /// <summary>
        /// Elapsed game time in seconds from tip-off, counting up from 0.
        /// </summary>
        private int Time { get; set; }

        private int MaxTime { get; set; }

        /// <summary>
        /// The quarter now shown in lblPeriod, 1 to 4; overtime stays at 4.
        /// </summary>
        private int Period { get; set; }

        /// <summary>
        /// Keeps OT() to a single call, the first time the clock passes MaxTime.
        /// </summary>
        private bool OtVisible { get; set; }

        /// <summary>
        /// Read before Game.Play runs, so it tells whether the game was simmed before this page
        /// opened.
        /// </summary>
        private bool WasAlreadySimmed { get; set; }

        /// <summary>
        /// Simulate checks it before each step and stops once it is set.
        /// </summary>
        private bool GameExited { get; set; }

        /// <summary>
        /// The quarter shown on the play-by-play tab, 1 to 4; both the Trigger handler and
        /// ChangePeriod move it.
        /// </summary>
        private int PlayByPlayActivePeriod { get; set; }

        private FromPage FromPage { get; set; }

        /// <summary>
        /// Set once the game has ended; from then on the start button exits the page.
        /// </summary>
        private bool GameOver { get; set; }

        /// <summary>
        /// Set by the sim button, which simulates the rest of the game only once.
        /// </summary>
        private bool SimmedClicked { get; set; }

        /// <summary>
        /// Works in a fixed order: the game is played and the page built first, then rows and
        /// labels are set at time 0, and a simmed game is run to its end before controller input is
        /// wired.
        /// </summary>
        public PlayByPlay(LegacyGame game, FromPage fromPage = FromPage.Office) : base(true)
        {
            FromPage = fromPage;
            Game = game;
            if (Game.Playoff)
            {
                // The series is searched among minor playoffs when the active team is minor,
                // otherwise among major playoffs.
                if (ActiveTeam.IsMinor)
                {
                    // First throws if nothing matches; a series matches when the home team is its
                    // Higher or Lower team and it has exactly one game on this game's date.
                    Serie = SportLeague.Instance.MinorPlayoffs.PlayoffList.First(x => (x.Higher.Id == game.Home.Id || x.Lower.Id == game.Home.Id)
                        && x.Games.Count(y => y.Date == game.Date) == 1);
                }
                else
                {
                    Serie = SportLeague.Instance.MajorPlayoffs.PlayoffList.First(x => (x.Higher.Id == game.Home.Id || x.Lower.Id == game.Home.Id)
                        && x.Games.Count(y => y.Date == game.Date) == 1);
                }
            }

            WasAlreadySimmed = Game.Simmed;

            // The exit action is only registered when the game has not been simmed yet, that is,
            // when it is played on this page.
            if(WasAlreadySimmed == false)
                Controller.App.SetExitAction(ExitAction);

            if (!Game.Simmed)
            {
                // Playing happens before Game.Events is copied below, so the rows, scores and
                // stats come from the played game.
                Game.Play();
            }

            InitializeComponent();

            ad.AddBlock();
            Render();

            ActiveTab = 1;

            Time = 0;
            // 2880 seconds is four 12-minute quarters (4 * 12 * 60): the end of regulation. The
            // simulation loop runs on to the end of an overtime game's last overtime.
            MaxTime = 2880;
            // A simmed game starts at quarter 4, so the loop below fills all four per-quarter
            // score labels at once.
            Period = Game.Simmed ? 4 : 1; 
            SimSpeed = 120;

            btnSim.Build();
            btnSpeed.Build();
            btnStart.Build();

            GameEvents = new List<LegacyGameEvent>();
            StackGoalList = new List<Frame>();
            StackPlayByPlayList = new List<StackLayout>();
            StatsHomeList = new List<Label[]>();
            StatsAwayList = new List<Label[]>();
            TeamStatsNameLabels = new List<CustomLabel>();

            GameEvents = Game.Events.OrderByDescending(x => x.Time).ToList();
            PlayersHome = Game.AthleteHomeList.OrderBy(x => x.LastName).ToList();
            PlayersAway = Game.AthleteAwayList.OrderBy(x => x.LastName).ToList();

            int ind = 0;
            // Rows are built in ascending time, so index i of StackPlayByPlayList is the i-th
            // event in time order; SetPlayByPlayeEvent relies on this.
            foreach (var ev in GameEvents.OrderBy(x => x.Time))
            {
                var period = GetPeriodFromTime(ev.Time);
                var layout = GetActionLayout(ev, ind);

                // Only quarters 1 to 4 have a stack. An event at 2880 or later (period 5 or more)
                // goes into none of them, yet it is still kept in StackPlayByPlayList.
                if (period == 1)
                {
                    stkPbPFirst.Children.Add(layout);
                }
                else if (period == 2)
                {
                    stkPbPSecond.Children.Add(layout);
                }
                else if (period == 3)
                {
                    stkPbPThird.Children.Add(layout);
                }
                else if (period == 4)
                {
                    stkPbPFourth.Children.Add(layout);
                }

                // Every row starts hidden; SetPlayByPlayeEvent reveals the rows as the clock
                // reaches each event.
                layout.IsVisible = false;
                StackPlayByPlayList.Add(layout);
                ind++;
            }

            SetTab(ActiveTab);
            SetScroreboard(Time);
            ChangePeriod(Period);
            if (WasAlreadySimmed)
            {
                // With time -1 each quarter's labels sum all of that quarter's events; Period is 4
                // here, so quarters 1 to 4 are filled.
                for (int i = 0; i < Period; i++)
                {
                    SetGoalByPeriod(-1, i + 1);
                }
            }
            else
            {
                SetGoalByPeriod(Time, Period);
                SetTeamLeader(Time, Period);
            }
            SetPlayByPlayeEvent(Time);
            SetStatsGrid(Game.Home);
            SetStatsGrid(Game.Away);
            UpdateStatsGrid(Game.Home, Time, Time - 1);
            UpdateStatsGrid(Game.Away, Time, Time - 1);

            if (Game.Simmed)
            {
                // With animation false, Simulate never awaits, so it runs to the end, including
                // the call to GameEndedAsync, before the constructor goes on.
                Simming = true;
                // For a game that is already simmed, the step is at least MaxTime. The loop then
                // reaches the end (after overtime, in a second pass) with no delay.
                Simulate(Math.Abs(Math.Max(MaxTime, GameEvents.Last().Time)), false);
            }
            // Only the index is reset here; the visible stack stays as ChangePeriod left it, so
            // the next trigger press counts from quarter 1.
            PlayByPlayActivePeriod = 1;
            SetGameController();
        }

        private void SetGameController()
        {
            // Left wraps 1 to 3 and right wraps 3 to 1, so the tab always stays within 1 to 3.
            Shoulder = left =>
            {
                if (left)
                {
                    ActiveTab--;
                    if (ActiveTab == 0)
                        ActiveTab = 3;
                }
                else
                {
                    ActiveTab++;
                    if (ActiveTab == 4)
                        ActiveTab = 1;
                }

                SetTab(ActiveTab);
            };

            Trigger = left =>
            {
                // Triggers act only on tab 2; bounds is the number of quarter stacks.
                if (ActiveTab == 2)
                {
                    var bounds = 4;
                    if (left)
                    {
                        PlayByPlayActivePeriod--;
                        if (PlayByPlayActivePeriod == 0)
                            PlayByPlayActivePeriod = bounds;
                    }
                    else
                    {
                        PlayByPlayActivePeriod++;
                        if (PlayByPlayActivePeriod == bounds + 1)
                            PlayByPlayActivePeriod = 1;
                    }

                    ChangePlayByPlayPeriod(PlayByPlayActivePeriod);
                }
            };

            GameControllerArray.ScrollView = sv;
            // Only the vertical axis is used, to scroll sv.
            LeftThumbStick = (x, y) =>
            {
                LayoutFactory.ScrollViewScroll(sv, svstk, y);
            };
        }

        /// <summary>
        /// Rebuilds controller navigation: the three buttons form the first row and, on tab 3 only,
        /// each team stats name label adds its own row below; focus then goes to btnStart.
        /// </summary>
        private void SetGameRows()
        {
            GameControllerArray.ClearRows();

            GameControllerArray.AddRow(new List<IGameController>
            {
                btnSim, btnStart, btnSpeed,
            });

            if (ActiveTab == 3)
            {
                foreach(var lbl in TeamStatsNameLabels)
                {
                    GameControllerArray.AddRow(new List<IGameController>
                    {
                        lbl
                    });
                }
            }

            GameControllerArray.SetActive(btnStart);
        }

        /// <summary>
        /// lower is the number of game seconds per step. With animation, each step is followed by
        /// an 800 ms delay, so lower seconds of play pass per 0.8 s; without it nothing is awaited
        /// and the method finishes synchronously.
        /// </summary>
        private async void Simulate(int lower, bool animation)
        {
            // The game ends at 2880, or at the end of its last 5-minute overtime (each period's
            // last play comes before its buzzer).
            int last = GameEvents.Select(x => x.Time).DefaultIfEmpty().Max();
            // Example: a last event at 3000 gives (120 / 300) * 300 = 0, so end is 2880 + 300 =
            // 3180. With no event at or after 2880, end is 2880, and an empty list gives last 0.
            int end = last < MaxTime ? MaxTime : MaxTime + (last - MaxTime) / 300 * 300 + 300;
            // Both flags are rechecked on every pass, so clearing either one stops the loop after
            // the current delay.
            while (!GameExited && Simming && Time < end)
            {
                // The step is capped at the end. Time therefore never passes it here.
                int future = Math.Min(Time + lower, end);
                // From 2880 on (the final buzzer, then overtime) the period stays the 4th: only
                // periods 1 to 4 have labels and a tab.
                int period = Math.Min(GetPeriodFromTime(future), 4);
                // Saved before ChangePeriod overwrites Period, so the loop below knows which
                // quarters this step finished.
                int prevPeriod = Period;
                if (period != Period && period <= 4)
                    ChangePeriod(period);
                SetScroreboard(future);
                UpdateStatsGrid(Game.Home, future, Time);
                UpdateStatsGrid(Game.Away, future, Time);
                SetPlayByPlayeEvent(future);

                // Each quarter passed in this step gets its final totals at its own end time.
                // Example: Time 600 and step 240 give future 840 and period 2, so quarter 1 is
                // finalized at 720 and quarter 2 shows totals up to 840.
                for (int i = prevPeriod; i < period; i++)
                {
                    SetGoalByPeriod(i);
                }

                if (period <= 4)
                {
                    SetGoalByPeriod(future, period);
                    SetTeamLeader(future, period);
                }
                Time = future;
                // The test is strictly greater: a step landing exactly on 2880 doesn't show OT,
                // only a later step does.
                if (future > MaxTime && OtVisible == false)
                {
                    OtVisible = true;
                    OT();
                }

                if (animation)
                {
                    await Task.Delay(800);
                }         
            }
            Simming = false;
            btnSpeed.Enable();
            btnSim.Enable();

            if(!GameExited && !GameOver)
            {
                // Reaching the game's end ends the game. Stopping earlier only resets the start
                // button so play can resume.
                if(Time == end)
                {
                    GameEndedAsync();
                }
                else
                {
                    btnStart.Text = "START"; 
                }
            }
        }

        /// <summary>
        /// Switches the period label to OT and shows the OT column together with the 4th-quarter
        /// labels, stack and tab.
        /// </summary>
        private void OT()
        {
            lblPeriod.Text = "OT";
            lblGoalBtPeriodOT.IsVisible = true;
            lblHomeGoalByPeriod4.IsVisible = true;
            lblAwayGoalByPeriod4.IsVisible = true;
            stkPbPFourth.IsVisible = true;
            stkTabFourth.IsVisible = true;
        }

        /// <summary>
        /// Doubling from 15 gives 15, 30, 60, 120 and 240; the next double, 480, wraps back to 15.
        /// </summary>
        private void ChangeSimSpeed()
        {
            SimSpeed *= 2;
            if (SimSpeed == 8 * 60)
            {
                SimSpeed = 15;
            }
        }


        /// <summary>
        /// Sums the points of the chosen team's events at or before threshold.
        /// </summary>
        private int GetPointsCount(bool home, int threshold)
        {
            return GetPointsCount(GetPointsList(threshold).Where(x => x.LegacyTeam == (home ? Game.Home : Game.Away).Id).ToList());
        }

        

        private int GetPointsCount(List<LegacyGameEvent> events)
        {
            int goal = 0;
            foreach (var ev in events)
            {
                // Action 0 scores 2, action 1 scores 3 and action 2 scores 1; any other action
                // adds nothing. Example: two 2s, one 3 and one free throw give 8.
                if (ev.Action == 0)
                    goal += 2;
                else if (ev.Action == 1)
                    goal += 3;
                else if (ev.Action == 2)
                    goal++;
            }
            return goal;
        }

        private List<LegacyGameEvent> GetPointsList(int threshold)
        {
            // The test is inclusive, so an event exactly at threshold counts; the result keeps the
            // descending order of GameEvents.
            return GameEvents.Where(x => threshold >= x.Time).ToList();
        }

        private int GetFreeThrowCount(bool home, int threshold, int player)
        {

            // Counts the team's action-2 events up to threshold whose first player is player;
            // First throws on an event with no players.
            return GameEvents.Count(x => x.Action == 2
            && x.LegacyTeam == (home ? Game.Home : Game.Away).Id
            && threshold >= x.Time
            && x.Players.First() == player);
        }

        private int GetThreeFieldGoalCount(bool home, int threshold, int player)
        {

            // The same count for action 1, again matched on the first player only.
            return GameEvents.Count(x => x.Action == 1
            && x.LegacyTeam == (home ? Game.Home : Game.Away).Id
            && threshold >= x.Time
            && x.Players.First() == player);
        }

        private int GetFieldGoalCount(bool home, int threshold, int player)
        {

            // For action 0, player matches at any position after the first entry in Players, never
            // the first entry itself.
            return GameEvents.Count(x => x.Action == 0
            && x.LegacyTeam == (home ? Game.Home : Game.Away).Id
            && threshold >= x.Time
            && x.Players.Skip(1).Count(y => y == player) > 0);
        }

        /// <summary>
        /// Returns the period from time in seconds
        /// </summary>
        private int GetPeriodFromTime(int time)
        {
            // Integer division: 719 gives 1, 720 gives 2, 2879 gives 4 and 2880 gives 5, so a
            // quarter's end time falls in the next period.
            return 1 + (time / 60) / 12;
        }

        private void SetPlayByPlayeEvent(int time)
        {
            // The count doesn't depend on the order of GameEvents. Rows are only ever shown here
            // and never hidden again.
            int n = GameEvents.Count(x => x.Time <= time);

            for (int i = 0; i < n; i++)
            {
                StackPlayByPlayList[i].IsVisible = true; 
            }
        }

        private void SetScroreboard(int time)
        {
            // The clock text comes from GetTimeString, fed the elapsed seconds.
            lblTimeLeft.Text = GetTimeString(time);

            int goalH = GetPointsCount(true, time);
            int goalA = GetPointsCount(false, time);

            lblGoalHome.Text = goalH.ToString();
            lblGoalAway.Text = goalA.ToString();
            // The team ahead gets its primary color on its indicator and the other indicator is
            // cleared; a tie clears both.
            if (goalH > goalA)
            {
                stkGoalHomeIndicator.BackgroundColor = Controller.GetPrimaryColor(Game.Home);
                stkGoalAwayIndicator.BackgroundColor = Color.Transparent;
            }
            else if (goalA > goalH)
            {
                stkGoalHomeIndicator.BackgroundColor = Color.Transparent;
                stkGoalAwayIndicator.BackgroundColor = Controller.GetPrimaryColor(Game.Away);
            }
            else
            {
                stkGoalAwayIndicator.BackgroundColor = Color.Transparent;
                stkGoalHomeIndicator.BackgroundColor = Color.Transparent;
            }
        }

        private void ChangePeriod(int period)
        {
            // The label takes the suffix from Controller.GetFullIntSuffix; the play-by-play view
            // then moves to the same quarter, overriding the user's choice as the clock advances.
            lblPeriod.Text = period.ToString() + Controller.GetFullIntSuffix(period, false);

            Period = period;

            ChangePlayByPlayPeriod(period);
        }

        /// <summary>
        /// The selected quarter's tab underline takes the home team's color against
        /// Theme.ContentColor, and only its stack is shown; a value outside 1 to 4 changes only
        /// PlayByPlayActivePeriod.
        /// </summary>
        private void ChangePlayByPlayPeriod(int period)
        {
            PlayByPlayActivePeriod = period;
            if (period == 1)
            {
                stkTabFirstBottom.BackgroundColor = Controller.PrimaryColorFromBackground(Game.Home, Theme.ContentColor);
                stkTabSecondBottom.BackgroundColor = Theme.ItemColor;
                stkTabThirdBottom.BackgroundColor = Theme.ItemColor;
                stkTabFourthBottom.BackgroundColor = Theme.ItemColor;

                stkPbPFirst.IsVisible = true;
                stkPbPSecond.IsVisible = false;
                stkPbPThird.IsVisible = false;
                stkPbPFourth.IsVisible = false;
            }
            else if (period == 2)
            {
                stkTabFirstBottom.BackgroundColor = Theme.ItemColor;
                stkTabSecondBottom.BackgroundColor = Controller.PrimaryColorFromBackground(Game.Home, Theme.ContentColor);
                stkTabThirdBottom.BackgroundColor = Theme.ItemColor;
                stkTabFourthBottom.BackgroundColor = Theme.ItemColor;

                stkPbPFirst.IsVisible = false;
                stkPbPSecond.IsVisible = true;
                stkPbPThird.IsVisible = false;
                stkPbPFourth.IsVisible = false;
            }
            else if (period == 3)
            {
                stkTabFirstBottom.BackgroundColor = Theme.ItemColor;
                stkTabSecondBottom.BackgroundColor = Theme.ItemColor;
                stkTabThirdBottom.BackgroundColor = Controller.PrimaryColorFromBackground(Game.Home, Theme.ContentColor);
                stkTabFourthBottom.BackgroundColor = Theme.ItemColor;

                stkPbPFirst.IsVisible = false;
                stkPbPSecond.IsVisible = false;
                stkPbPThird.IsVisible = true;
                stkPbPFourth.IsVisible = false;
            }
            else if (period == 4)
            {
                stkTabFirstBottom.BackgroundColor = Theme.ItemColor;
                stkTabSecondBottom.BackgroundColor = Theme.ItemColor;
                stkTabThirdBottom.BackgroundColor = Theme.ItemColor;
                stkTabFourthBottom.BackgroundColor = Controller.PrimaryColorFromBackground(Game.Home, Theme.ContentColor);

                stkPbPFirst.IsVisible = false;
                stkPbPSecond.IsVisible = false;
                stkPbPThird.IsVisible = false;
                stkPbPFourth.IsVisible = true;
            }
        }

        /// <summary>
        /// Finalizes a finished quarter at its end time, 720 times its number (720, 1440, 2160,
        /// 2880), setting both its score labels and its team leaders.
        /// </summary>
        private void SetGoalByPeriod(int period)
        {
            int time = 0;
            if (period == 1)
            {
                time = 12 * 60;
            }
            else if (period == 2)
            {
                time = 12 * 60 * 2;
            }
            else if (period == 3)
            {
                time = 12 * 60 * 3;
            }
            else if (period == 4)
            {
                time = 12 * 60 * 4;
            }

            SetGoalByPeriod(time, period);
            SetTeamLeader(time, period);
        }


        private void SetGoalByPeriod(int time, int period)
        {
            Label lblHome = null;
            Label lblAway = null;

            if (period == 1)
            {
                lblHome = lblHomeGoalByPeriod1;
                lblAway = lblAwayGoalByPeriod1;
            }
            else if (period == 2)
            {
                lblHome = lblHomeGoalByPeriod2;
                lblAway = lblAwayGoalByPeriod2;
            }
            else if (period == 3)
            {
                lblHome = lblHomeGoalByPeriod3;
                lblAway = lblAwayGoalByPeriod3;
            }
            else if (period == 4)
            {
                lblHome = lblHomeGoalByPeriod4;
                lblAway = lblAwayGoalByPeriod4;
            }
            // Events are matched by their own Period field, not by time; time -1 removes the time
            // cap so the whole quarter is summed.
            lblHome.Text = (GetPointsCount(GameEvents.Where(x => x.Period == period && x.LegacyTeam == Game.Home.Id && (time == -1 || x.Time <= time)).ToList())).ToString();
            lblAway.Text = (GetPointsCount(GameEvents.Where(x => x.Period == period && x.LegacyTeam == Game.Away.Id && (time == -1 || x.Time <= time)).ToList())).ToString();
        }
    }
}
