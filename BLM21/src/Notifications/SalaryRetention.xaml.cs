/*
 * A popup lets the user set, for each player on both sides of a deal, what fraction of his
 * contract salary his current team keeps paying, from 0% to 50% in 5% steps. The constructor first
 * trims each side's player list: it drops invalid contracts, empties a side whose team cannot
 * retain, and drops contracts that cannot be retained again, adding a red message for each
 * removal. SetListPlayer then builds one row per player with minus and plus buttons, and their
 * handlers edit the retention lists in place. After each accepted step they redraw both teams' cap
 * labels through SetCap. Close hands the same two list instances to the callback, so the caller
 * receives the edited values.
 */
using BLM21.Control;
using BLM21.Renderer;
using LegacyCore.Model;
using LegacyCore.Utils;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.Notifications
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SalaryRetention : PopupPage, IGameControllerArray
    {
        /// <summary>
        /// Retention fractions read by position alongside the filtered player lists, so each list
        /// needs at least as many entries as its filtered players; the button handlers write into
        /// these same instances.
        /// </summary>
        private List<float> RetainTop { get; set; }
        private List<float> RetainBottom { get; set; }

        /// <summary>
        /// Filtered copies of the caller's player lists; removals here leave the caller's lists
        /// untouched.
        /// </summary>
        private List<Athlete> PlayerTop { get; set; }
        private List<Athlete> PlayerBottom { get; set; }

        private LegacyTeam TeamTop { get; set; }
        private LegacyTeam TeamBottom { get; set; }

        /// <summary>
        /// Receives the top and bottom retention lists when Close is pressed.
        /// </summary>
        private Action<List<float>, List<float>> OnClose { get; set; }


        /// <summary>
        /// Rows of focusable controls for gamepad navigation; it is created by SetGameController
        /// before any row is added.
        /// </summary>
        public GameControllerArray GameControllerArray { get; set; }

        public SalaryRetention(LegacyTeam teamTop, LegacyTeam teamBottom, List<Athlete> playerTop, List<Athlete> playerBottom, List<float> retentionTop, List<float> retentionBottom, Action<List<float>, List<float>> onClose)
        {
            InitializeComponent();

            OnClose = onClose;
            TeamTop = teamTop;
            TeamBottom = teamBottom;
           
            // ToList builds new lists, so the Clear and Remove calls below do not touch the
            // caller's collections.
            PlayerTop = playerTop.Where(x => x.HasValidContract()).ToList();
            PlayerBottom = playerBottom.Where(x => x.HasValidContract()).ToList();


            // A team that cannot take on another retention gets no editable players at all.
            if (!TeamTop.CanRetain())
            {
                PlayerTop.Clear();
                AddError(TeamTop.City + " is already retaining 3 contracts");
            }


            if (!teamBottom.CanRetain())
            {
                PlayerBottom.Clear();
                AddError(TeamBottom.City + " is already retaining 3 contracts");
            }

            // The ToList snapshot is needed because PlayerTop is modified inside the loop, and
            // removing from the list while enumerating its Where query directly would throw.
            foreach (var player in PlayerTop.Where(x => !x.Contract.CanBeRetain()).ToList())
            {
                AddError(player.ShortName + " isn't eligible for retention, because he's already retained twice");
                PlayerTop.Remove(player);
            }

            foreach (var player in PlayerBottom.Where(x => !x.Contract.CanBeRetain()).ToList())
            {
                AddError(player.ShortName + " isn't eligible for retention, because he's already retained twice");
                PlayerBottom.Remove(player);
            }
            
            // The popup is given a fraction of the screen width set by the notification ratio,
            // capped at 450.
            frame.WidthRequest = Math.Min(450, Convert.ToInt32(Controller.GetWidth() * Controller.GetNotificationRatio()));
            frame.BackgroundColor = Controller.Theme.ItemColor;
            Title.TextColor = Controller.Theme.MainTextColor;
            Close.TextColor = Controller.PrimaryColorFromBackground(SportLeague.Instance.UserTeam, frame.BackgroundColor);
            lblHome.BackgroundColor = Controller.GetPrimaryColor(teamTop);
            lblAway.BackgroundColor = Controller.GetPrimaryColor(teamBottom);
            lblNobodyHome.BackgroundColor = Controller.Theme.ItemColor;
            lblNobodyAway.BackgroundColor = Controller.Theme.ItemColor;
            lblNobodyHome.TextColor = Controller.Theme.MainTextColor;
            lblNobodyAway.TextColor = Controller.Theme.MainTextColor;
            // These labels are set after filtering, so a side emptied above shows its "nobody"
            // label.
            lblNobodyAway.IsVisible = PlayerBottom.Count == 0;
            lblNobodyHome.IsVisible = PlayerTop.Count == 0;


            RetainTop = retentionTop;
            RetainBottom = retentionBottom;

            // Each team's call passes the other side's players and retention before its own.
            SetCap(lblHome, teamTop, PlayerTop, PlayerBottom, RetainTop, RetainBottom);
            SetCap(lblAway, teamBottom, PlayerBottom, PlayerTop, RetainBottom, RetainTop);
            // The array has to exist here because SetListPlayer adds a minus/plus row for each
            // player.
            SetGameController();
            SetListPlayer(stkHome, PlayerTop, teamTop, RetainTop);
            SetListPlayer(stkAway, PlayerBottom, teamBottom, RetainBottom);

            // Close is appended after every player row, so SetActive(0, 0) focuses the first
            // player's minus button, or Close when both lists are empty.
            GameControllerArray.AddRow(
                new List<IGameController> { Close }
                );

            GameControllerArray.SetActive(0, 0);

            lblError15PercentBottom.Text = TeamBottom.City + " would be retaining more than 15% of the salary cap";
            lblError15PercentTop.Text = TeamTop.City + " would be retaining more than 15% of the salary cap";
            lblError3RetentionTop.Text = TeamTop.City + " would be retaining more than 3 contracts";
            lblError3RetentionBottom.Text = TeamBottom.City + " would be retaining more than 3 contracts";

            // The popup is closed only after the callback has received the lists.
            Close.OnClick = () =>
            {
                OnClose(RetainTop, RetainBottom);
                PopupNavigation.Instance.PopAsync(true);
            };
        }

        private void SetCap(Label lbl, LegacyTeam team, List<Athlete> teamPlayer, List<Athlete> otherTeamPlayer, List<float> retain, List<float> retainOther)
        {
            // Subtracts the team's projected payroll, estimated from the players and retention on
            // both sides, from the league soft cap; a negative result means the team would be over
            // the cap.
            int availableSpace = SportLeague.Instance.SoftSalaryCap - team.GetProjectedSalaryCap(team.LineUp.RosterSalaryEstimation(otherTeamPlayer, teamPlayer, retainOther, retain));
            lbl.Text = team.City + " " + Conv.ToString(availableSpace);
        }

        /// <summary>
        /// The row counter is declared outside the loop, so the click handlers below cannot use it:
        /// by the time they run it holds the final count. They look the player up with IndexOf
        /// instead.
        /// </summary>
        private void SetListPlayer(StackLayout layout, List<Athlete> players, LegacyTeam team, List<float> retain)
        {
            int index = 0;

            foreach (var p in players)
            {
                var stack = new StackLayout();
                stack.Orientation = StackOrientation.Horizontal;

                Label name = new Label();
                name.TextColor = Controller.Theme.LightTextColor;
                name.FontSize = 13;
                // Shows the salary still charged after retention; for example, 8,000,000 at 0.25
                // retained displays 6,000,000.
                name.Text = p.ShortName + " " + p.Contract.Length + "x" + Conv.ToString(Convert.ToInt32(p.Contract.Salary * (1f - retain[index])));
                name.HorizontalOptions = LayoutOptions.FillAndExpand;
                name.VerticalTextAlignment = TextAlignment.Center;

                CustomButton minus = new CustomButton();
                minus.Text = "-";
                minus.BackgroundColor = Controller.GetPrimaryColor(team);
                minus.TextColor = Color.White;
                minus.HorizontalOptions = LayoutOptions.End;
                minus.VerticalOptions = LayoutOptions.Center;
                minus.BuildSmall();
                minus.WidthRequest = 25;

                Label percent = new Label();
                percent.TextColor = Controller.Theme.LightTextColor;
                percent.FontSize = 15;
                // Convert.ToInt16 rounds to the nearest integer, so float drift from repeated 0.05
                // steps still prints a whole percentage, such as 35%.
                percent.Text = Convert.ToInt16(retain[index] * 100).ToString() + "%";
                percent.VerticalTextAlignment = TextAlignment.Center;
                percent.HorizontalOptions = LayoutOptions.End;

                CustomButton plus = new CustomButton();
                plus.Text = "+";
                plus.BackgroundColor = Controller.GetPrimaryColor(team);
                plus.TextColor = Color.White;
                plus.HorizontalOptions = LayoutOptions.Fill;
                plus.VerticalOptions = LayoutOptions.Center;
                plus.BuildSmall();
                plus.WidthRequest = 25;

                stack.Children.Add(name);
                stack.Children.Add(minus);
                stack.Children.Add(percent);
                stack.Children.Add(plus);



                layout.Children.Add(stack);
                
                // Buttons start disabled when the initial value already sits at a bound, for
                // example plus at 0.5 or minus at 0.
                if(!CanPlus(retain[index]))
                {
                    plus.Disable(false);
                }

                if (!CanMinus(retain[index]))
                {
                    minus.Disable(false);
                }


                plus.OnClick = () =>
                {
                    var pp = p;
                    var i = players.IndexOf(pp);

                    // The step is applied before validation and undone below if it breaks a rule.
                    retain[i] =  UpdatePercent(retain[i], true);

                    if (!CanPlus(retain[i]))
                    {
                        plus.Disable(false);
                    }

                    if (CanMinus(retain[i]))
                    {
                        minus.Enable();
                    }


                    // Combines the team's existing retentions with the number of nonzero entries
                    // in this list. A contract counts once it goes above 0%, so its first step can
                    // push the total past three.
                    var count = team.RetainCount() + retain.Count(x => x != 0);
                    if (count <= 3)
                    {
                        // Checks the summed retained dollars, not the percentages, against the
                        // team's retention allowance.
                        if (team.CanRetain(GetRetainSum(players, retain, false)))
                        {
                            // Labels change only for an accepted step, so a rejected one leaves
                            // the previous value on screen.
                            percent.Text = Convert.ToInt16(retain[i] * 100).ToString() + "%";
                            name.Text = pp.ShortName + " " + pp.Contract.Length + "x" + Conv.ToString(Convert.ToInt32(pp.Contract.Salary * (1f - retain[i])));
                            SetCap(lblHome, TeamTop, PlayerTop, PlayerBottom, RetainTop, RetainBottom);
                            SetCap(lblAway, TeamBottom, PlayerBottom, PlayerTop, RetainBottom, RetainTop);
                        }
                        else
                        {
                            // Rolls back the step and blocks further increases on this row,
                            // because the cash limit was exceeded.
                            retain[i] = UpdatePercent(retain[i], false);
                            plus.Disable(false);
                            Show15PercentError(team, true);
                        }
                    }
                    else
                    {
                        // Rolls back the step that would have created a fourth retained contract.
                        retain[i] = UpdatePercent(retain[i], false);
                        Show3ContractError(team, true);
                    }
                };


                minus.OnClick = () =>
                {
                    var pp = p;
                    var i = players.IndexOf(pp);

                    retain[i] = UpdatePercent(retain[i], false);

                    if (CanPlus(retain[i]))
                    {
                        plus.Enable();
                    }

                    if (!CanMinus(retain[i]))
                    {
                        minus.Disable(false);
                    }


                    var count = team.RetainCount() + retain.Count(x => x != 0);
                    // The three-contract message is hidden only once the combined count falls to
                    // two or fewer.
                    if (count <= 2)
                    {
                        Show3ContractError(team, false);
                    }

                    // Increases are re-checked only through their own handler; a decrease can only
                    // lower the sum, so the 15% message is cleared here when the team is back
                    // within its allowance.
                    if (team.CanRetain(GetRetainSum(players, retain, false)))
                    {
                        Show15PercentError(team, false);
                        percent.Text = Convert.ToInt16(retain[i] * 100).ToString() + "%";
                        name.Text = pp.ShortName + " " + pp.Contract.Length + "x" + Conv.ToString(Convert.ToInt32(pp.Contract.Salary * (1f - retain[i])));
                        SetCap(lblHome, TeamTop, PlayerTop, PlayerBottom, RetainTop, RetainBottom);
                        SetCap(lblAway, TeamBottom, PlayerBottom, PlayerTop, RetainBottom, RetainTop);
                    }

                };

                GameControllerArray.AddRow(
                    new List<IGameController> { minus, plus }
                    );


                index++;
            }

        }

        /// <summary>
        /// Moves 0.05 in the requested direction and clamps to [0, 0.5]; for example, 0.5 plus
        /// stays 0.5, and 0.05 minus gives 0, with Max also absorbing float results just below
        /// zero.
        /// </summary>
        private float UpdatePercent(float percent, bool plus)
        {
            if (plus)
                return Math.Min(0.5f, percent + 0.05f);
            else
                return Math.Max(0, percent - 0.05f);
        }

        private bool CanPlus(float percent)
        {
            return percent < 0.5f;
        }

        private bool CanMinus(float percent)
        {
            return percent > 0f;
        }

        /// <summary>
        /// With minusOne false, sums the dollars each team keeps paying; with true, sums the salary
        /// left after retention. For example, 4,000,000 at 0.1 and 2,000,000 at 0.5 give 400,000 +
        /// 1,000,000 = 1,400,000 when false, with each term rounded to an int separately.
        /// </summary>
        private int GetRetainSum(List<Athlete> players, List<float> retain, bool minusOne)
        {
            int index = 0;
            int sum = 0;
            foreach (var p in players)
            {
                if (minusOne)
                    sum += Convert.ToInt32(p.Contract.Salary * (1f - retain[index]));
                else
                    sum += Convert.ToInt32(p.Contract.Salary * retain[index]);

                index++;
            }
            return sum;
        }

        /// <summary>
        /// Messages are stacked in stkError in the order they are added; the later color assignment
        /// leaves the text red.
        /// </summary>
        private void AddError(string text)
        {
            Label error = new Label();
            error.TextColor = Controller.Theme.LightTextColor;
            error.FontSize = 10;
            error.Text = text;
            error.TextColor = Color.Red;
            error.FontAttributes = FontAttributes.Bold;
            error.HorizontalOptions = LayoutOptions.StartAndExpand;
            error.VerticalTextAlignment = TextAlignment.Center;
            stkError.Children.Add(error);
        }

        private void Show15PercentError(LegacyTeam team, bool show)
        {
            // Teams are matched by Id; any team other than TeamTop updates the bottom label.
            if (team.Id == TeamTop.Id)
                lblError15PercentTop.IsVisible = show;
            else
                lblError15PercentBottom.IsVisible = show;
        }

        private void Show3ContractError(LegacyTeam team, bool show)
        {
            if (team.Id == TeamTop.Id)
                lblError3RetentionTop.IsVisible = show;
            else
                lblError3RetentionBottom.IsVisible = show;
        }

        private void SetGameController()
        {
            GameControllerArray = new GameControllerArray();
        }


        public void ButtonA()
        {
            // Triggers whichever control currently has gamepad focus.
            GameControllerArray.Get().GCButtonA();
        }

        public void ButtonX()
        {
        }

        public void LeftJoyStick(float x, float y)
        {
          
        }

        /// <summary>
        /// Positions 0 to 3 map to left, up, right and down; any other value is ignored.
        /// </summary>
        public void Pad(int position)
        {
            if (position == 0)
            {
                GameControllerArray.Left();
            }
            else if (position == 1)
            {
                GameControllerArray.Up();
            }
            else if (position == 2)
            {
                GameControllerArray.Right();
            }
            else if (position == 3)
            {
                GameControllerArray.Down();
            }
        }
    }
}
