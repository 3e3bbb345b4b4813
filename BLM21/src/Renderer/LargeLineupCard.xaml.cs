/*
 * Renders one lineup slot as a card showing an athlete, or an empty position, with the athlete's
 * minutes or injury days, an overall rating ring, a position line and a switchable bottom line.
 * The constructor routes frame taps, right panel taps, long presses and the plus/minus buttons to
 * the public Action callbacks, then applies small-screen font sizes, theme colors and normal mode.
 * SetPlayer fills the card from an athlete and the team lineup, and SetViewMode can then swap the
 * bottom line between type and age, stats, contract, playoff stats or potential. In normal mode a
 * tap toggles the selection and reports it through OnClick. SetMinuteMode shows the plus/minus row
 * instead and frame taps are ignored, while SetMinute and the enable/disable methods keep those
 * buttons in step.
 */
using BasketballLegacyManager.Model;
using BasketballLegacyManager.Utils;
using BLM21.Control;
using LegacyCore.Utils;
using System;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.Renderer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LargeLineupCard : ContentView
    { 
        /// <summary>
        /// Receives the selection state after a frame tap in normal mode; when IsSelectable is
        /// false it gets the unchanged IsSelected value.
        /// </summary>
        public Action<bool> OnClick { get; set; }
        public Action OnLongClick { get; set; }
        public Action OnRightPanelClick { get; set; }

        public Action OnButtonPlus { get; set; }
        public Action OnButtonLongPlus { get; set; }
        public Action OnButtonMinus { get; set; }
        public Action OnButtonLongMinus { get; set; }
        /// <summary>
        /// Flipped only by OnClickDefault and cleared by Unselect; Enable resets the frame colors
        /// but leaves this flag as it is.
        /// </summary>
        public bool IsSelected { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsNormalMode { get; set; }
        public int Meta { get; set; }

        public LegacyCore.Model.Athlete Athlete { get; set; }
        /// <summary>
        /// Value shown on the left label; zero for an empty slot and when SetPlayer hides the right
        /// panel, and replaced by SetMinute.
        /// </summary>
        public int Minutes { get; set; }

        public bool IsSelectable { get; set; }

        public int Position { get; set; }

        double OriginalHeight { get; set; }

        public bool ShowRightPanel { get; set; }

        /// <summary>
        /// Stored by SetViewMode; values 0 to 4 pick the bottom line's content.
        /// </summary>
        public int ViewMode { get; set; }

        public LargeLineupCard()
        {
            // Must run first because it creates the named elements that every line below uses.
            InitializeComponent();
            IsEnabled = true;
            IsNormalMode = true;
            IsSelectable = true;

            // Frame taps go through OnClickDefault so the enabled, mode and selectable checks
            // apply; the right panel tap calls its callback directly without them.
            LayoutFactory.SetPress(frame, () => OnClickDefault());
            LayoutFactory.SetPress(rightPanel, () => OnRightPanelClick?.Invoke());

            LayoutFactory.SetLongPress(frame, () => OnLongClick?.Invoke());

            // The lambdas read the OnButton properties when the event fires, so callbacks assigned
            // after construction still take effect.
            btnPlus.OnClick = () => OnButtonPlus?.Invoke();
            btnPlus.OnLongClick = () => OnButtonLongPlus?.Invoke();

            btnMinus.OnClick = () => OnButtonMinus?.Invoke();
            btnMinus.OnLongClick = () => OnButtonLongMinus?.Invoke();

            LayoutFactory.SetLongPress(btnPlus, () => OnButtonLongPlus?.Invoke());
            LayoutFactory.SetLongPress(btnMinus, () => OnButtonLongMinus?.Invoke());


            // On small screens labelCenterTop starts at 20, which the long-name rule in SetPlayer
            // lowers to 17.
            if (Controller.App.IsSmall)
            {
                labelCenterTopDescription.FontSize = 11;
                labelCenterTopDescription2.FontSize = 11;
                labelCenterBottom.FontSize = 10;
                labelLeft.FontSize = 18;
                labelLeftBottom.FontSize = 10;
                labelCenterTop.FontSize = 20;

                circularProgressBar.SetSmall();
            }

            // SetNormalMode hides the button row, so a new card starts in normal mode with no
            // plus/minus visible.
            SetText();
            SetColors();
            SetNormalMode();
        }

        public void SetPlayer(LegacyCore.Model.Athlete athlete, LegacyCore.Model.LegacyTeam team, int position, bool showRightPanel = true)
        {
            ShowRightPanel = showRightPanel;
            // The lineup is used only for a healthy athlete, to read minutes and the position's
            // available minutes.
            Lineup lineup = team.LineUp as Lineup;

            Athlete = athlete;
            Position = position;
            // An empty slot shows "Empty" and the slot's position, and hides the right panel
            // whatever showRightPanel says.
            if (Athlete == null)
            {
                var pos = (BasketballLegacyManager.Utils.Position)position;
                potentialView.IsVisible = false;
                labelCenterBottom.Text = "";
                circularProgressBar.Percent = 0;
                circularProgressBar.Number = "";
                circularProgressBar.Text = "";
                Minutes = 0;
                labelLeft.Text = "";
                labelCenterTop.Text = "Empty";
                // Small screens show only the short position name; others append " - " and the
                // long form.
                labelCenterTopDescription.Text = Controller.App.IsSmall ? pos.ToString() : pos.ToString() + " - " + pos.GetString();
                rightPanel.IsVisible = false;
                separator2.IsVisible = false;
            }
            else
            {
                if (athlete.Injured)
                {
                    labelLeftBottom.Text = "Days";
                    labelLeftBottom.TextColor = Controller.GetColor(Motivation.Angry);
                    // Days shown are the days of recovery left on today's date. Only the first
                    // entry in Injuries is used, so an injured athlete must have at least one.
                    var injury = athlete.Injuries[0];
                    // Days shown are the days of recovery left on today's date. Only the first
                    // entry in Injuries is used, so an injured athlete must have at least one.
                    labelLeft.Text = injury.GetTimeLeft(LegacyCore.Model.SportLeague.Instance.Today.Date).ToString();
                    labelLeft.TextColor = Controller.GetColor(Motivation.Angry);
                }
                else
                {
                    // Minutes are read from the lineup only when the right panel is shown;
                    // otherwise the card shows 0.
                    Minutes = showRightPanel ? lineup.GetMinutes(athlete) : 0;
                    labelLeft.Text = Minutes.ToString();
                    // The labels keep normal colors only when the lineup reports zero available
                    // minutes for this slot's position; any other count turns them the angry
                    // color.
                    SetIsMinuteValid(lineup.GetAvailableMinutes((BasketballLegacyManager.Utils.Position)Position, 0) == 0);
                }
                

                labelCenterTop.Text = athlete.ShortName;

                // Names of 17 or more characters lose 3 points from the label's current font size.
                if (labelCenterTop.Text.Length >= 17)
                {
                    labelCenterTop.FontSize -= 3;
                }

                // The `as` cast gives null for an athlete not in RookieList, and also for an entry
                // that is not a Rookie; either case takes the non-rookie branch.
                var rookie = LegacyCore.Model.SportLeague.Instance.RookieList.FirstOrDefault(x => x.Id == athlete.Id) as Rookie;

                potentialView.IsVisible = false;
                if (rookie != null)
                {
                    // With VisiblePlayerType at -1 only the age is shown, otherwise "type | age".
                    labelCenterBottom.Text = (rookie.VisiblePlayerType == -1 ? "" : athlete.GetShortPlayerTypeString() + " | ") + athlete.Age.ToString();
                    // When VisibleRealStats is true the ring is empty and its number is "?".
                    circularProgressBar.Percent = rookie.VisibleRealStats ? 0 : athlete.Overall / 100f;
                    circularProgressBar.Number = rookie.VisibleRealStats ? "?" : Convert.ToInt32(circularProgressBar.Percent * 100).ToString();
                    circularProgressBar.Text = "OVR";
                }
                else
                {
                    potentialView.SetPotential(athlete);
                    potentialView.SetSmall();
                    // An overall of 78 gives Percent 0.78, and Convert.ToInt32 rounds 0.78f * 100
                    // back to 78 for the ring's number.
                    circularProgressBar.Percent = athlete.Overall / 100f;
                    circularProgressBar.Number = Convert.ToInt32(circularProgressBar.Percent * 100).ToString();
                    circularProgressBar.Text = "OVR";
                }
                rightPanel.IsVisible = showRightPanel;
                separator2.IsVisible = showRightPanel;
                labelCenterTopDescription.Text = Controller.App.IsSmall ? athlete.GetShortPositionString() : athlete.GetShortPositionString() + " - " + athlete.GetPositionString();
            }
            // Both buttons use the same team color, so taking the text color from btnPlus's
            // background also suits btnMinus.
            btnPlus.BackgroundColor = Controller.PrimaryColorFromBackground(team, Controller.Theme.ItemColor);
            btnPlus.TextColor = Controller.GetTextColor(btnPlus.BackgroundColor);

            btnMinus.BackgroundColor = Controller.PrimaryColorFromBackground(team, Controller.Theme.ItemColor);
            btnMinus.TextColor = Controller.GetTextColor(btnPlus.BackgroundColor);
        }

        /// <summary>
        /// Base theme colors; SetPlayer and SetIsMinuteValid later override the left label colors
        /// per athlete.
        /// </summary>
        void SetColors()
        {
            frame.BackgroundColor = Controller.Theme.ItemColor;
            frame.BorderColor = Controller.Theme.ItemColor;

            labelLeft.TextColor = Controller.Theme.MainTextColor;
            labelLeftBottom.TextColor = Controller.Theme.MainTextColor;
            labelCenterTop.TextColor = Controller.Theme.MainTextColor;
            labelCenterBottom.TextColor = Controller.Theme.LightTextColor;

            separator.BackgroundColor = Controller.Theme.SeparatorColor;
            separator2.BackgroundColor = Controller.Theme.SeparatorColor;

            labelCenterTopDescription.TextColor = Controller.Theme.MainTextColor;
            labelCenterTopDescription2.TextColor = Controller.Theme.MainTextColor;
        }

        void SetText()
        {
            labelLeftBottom.Text = "Minutes";
        }

        void SetSelectedStyle(bool isSelected)
        {
            if (isSelected)
            {
                frame.BackgroundColor = Controller.Theme.DrawerSelectedColor;
                frame.BorderColor = Controller.Theme.DrawerSelectedColor;
            }
            else
            {
                frame.BackgroundColor = Controller.Theme.ItemColor;
                frame.BorderColor = Controller.Theme.ItemColor;
            }
        }

        /// <summary>
        /// Only the border changes, and the next SetSelectedStyle call overwrites it.
        /// </summary>
        public void SetWarningStyle()
        {
            frame.BorderColor = Controller.GetColor(Motivation.Angry);
        }

        public void SetIsMinuteValid(bool valid)
        {
            if (valid)
            {
                labelLeftBottom.TextColor = Controller.Theme.MainTextColor;
                labelLeft.TextColor = Controller.Theme.MainTextColor;
            }
            else
            {
                labelLeftBottom.TextColor = Controller.GetColor(Motivation.Angry);
                labelLeft.TextColor = Controller.GetColor(Motivation.Angry);
            }
            
        }

        /// <summary>
        /// Restores the unselected look without clearing IsSelected; Unselect clears both.
        /// </summary>
        public void Enable()
        {
            IsEnabled = true;
            SetSelectedStyle(false);
            Opacity = 1;
        }

        /// <summary>
        /// Only OnClickDefault checks IsEnabled, so long presses, the right panel and the buttons
        /// still fire while disabled.
        /// </summary>
        public void Disable()
        {
            IsEnabled = false;
            Opacity = 0.5;
        }

        public void Unselect()
        {
            IsSelected = false;
            SetSelectedStyle(IsSelected);
        }

        /// <summary>
        /// Leaving normal mode makes OnClickDefault ignore frame taps while the plus/minus row is
        /// visible.
        /// </summary>
        public void SetMinuteMode()
        {
            IsNormalMode = false;
            SetIsMinuteValid(true);
            btnRow.IsVisible = true;
        }

        public void SetNormalMode()
        {
            IsNormalMode = true;
            btnRow.IsVisible = false;
        }

        /// <summary>
        /// Example: enabled, normal and selectable with IsSelected false, a tap sets it true,
        /// highlights the frame and calls OnClick(true); a non-selectable card calls OnClick(false)
        /// with no style change.
        /// </summary>
        void OnClickDefault()
        {
            if (IsEnabled)
            {
                if (IsNormalMode)
                {
                    if (IsSelectable)
                    {
                        IsSelected = !IsSelected;
                        SetSelectedStyle(IsSelected);
                    }
                    OnClick?.Invoke(IsSelected);
                }
            }
        }

        /// <summary>
        /// The minus button is disabled at zero so minutes cannot be lowered below it; the plus
        /// button is left to DisablePlus and EnablePlus.
        /// </summary>
        public void SetMinute(int minute)
        {
            Minutes = minute;
            labelLeft.Text = Minutes.ToString();

            if (Minutes == 0)
            {
                btnMinus.Disable(false);
            }
            else
            {
                btnMinus.Enable();
            }
        }

        public void DisablePlus()
        {
            btnPlus.Disable(false);
        }

        public void DisableMinus()
        {
            btnMinus.Disable(false);
        }

        public void EnablePlus()
        {
            btnPlus.Enable();
        }


        public void SetViewMode(int viewMode, LeagueId leagueId)
        {
            ViewMode = viewMode;
            // With no athlete only ViewMode is stored, and a value outside 0 to 4 leaves the
            // labels as they were.
            if (Athlete != null)
                switch (ViewMode)
                {
                    case 0:
                        labelCenterBottom.Text = Athlete.GetShortPlayerTypeString() + " | " + Athlete.Age;
                        labelCenterBottom.IsVisible = true;
                        potentialView.IsVisible = false;
                        break;
                    case 2:
                        labelCenterBottom.Text = Athlete.Contract == null ? "" : Athlete.Contract.Short();
                        labelCenterBottom.IsVisible = true;
                        potentialView.IsVisible = false;
                        break;
                    case 1:
                        LegacyCore.Model.LegacyStats stats = null;
                        // EL and DLeague read their own stat type; any other league uses this
                        // season's stats in the active league.
                        if(leagueId == LeagueId.EL)
                        {
                            stats = Athlete.GetStats(StatType.EL, leagueId);
                        }
                        else if(leagueId == LeagueId.DLeague)
                        {
                            stats = Athlete.GetStats(StatType.DLeague, leagueId);
                        }
                        else
                        {
                            stats = Athlete.ThisYearStats(LegacyCore.Model.SportLeague.Instance.ActiveLeague);
                        }
                        
                        // Missing stats give an empty line rather than an error.
                        labelCenterBottom.Text = stats == null ? "" : stats.GetString();
                        labelCenterBottom.IsVisible = true;
                        potentialView.IsVisible = false;
                        break;
                    case 4:
                        var stats2 = Athlete.ThisYearStatsPlayoffs(LegacyCore.Model.SportLeague.Instance.ActiveLeague);
                        labelCenterBottom.Text = stats2 == null ? "" : stats2.GetString();
                        labelCenterBottom.IsVisible = true;
                        potentialView.IsVisible = false;
                        break;
                    case 3:
                        // Potential is shown only for non-rookies, the only athletes whose
                        // potentialView SetPlayer fills.
                        var isRookie = LegacyCore.Model.SportLeague.Instance.RookieList.FirstOrDefault(x => x.Id == Athlete.Id) as Rookie;
                        labelCenterBottom.IsVisible = false;
                        potentialView.IsVisible = isRookie == null;
                        break;
                }
        }
    }
}
