/*
 * Displays one slot of a trade list as a Xamarin.Forms view: an athlete with contract figures, a
 * draft pick, an add prompt, or a blank slot. The SetPlayer overloads, SetAdd and SetEmpty choose
 * which container is visible and which of Player and Pick is held. Press and long-press callbacks
 * registered by callers receive an object array of Player, Pick and Identifier. Retention scales
 * the salary and cap-hit text, and GCSelected repaints the border for controller navigation.
 */
using System;
using Xamarin.Forms;
using LegacyCore.Model;
using LegacyCore.Utils;
using BLM21.Control;

namespace BLM21.Renderer
{
    public partial class TradeCard : ContentView, IGameController
    {
        public Athlete Player { get; set; }
        public LegacyPick Pick { get; set; }
        public int Identifier { get; set; }
        /// <summary>
        /// Long-press callback registered through SetLongPress, invoked with the array {Player,
        /// Pick, Identifier}.
        /// </summary>
        Action<object> Action { get; set; }
        /// <summary>
        /// Press callback registered through SetPress, forwarded only while GCIsSelectable is true.
        /// </summary>
        Action<object> OnPress { get; set; }
        /// <summary>
        /// Read as a fraction: 0.25 makes the labels show 75% of salary and cap hit plus "(25%)".
        /// </summary>
        public float Retention { get; private set; }
        Action OnClick { get; set; }
        public bool _GCSelected { get; set; }
        /// <summary>
        /// The setter calls the select or unselect hook on every assignment, even when the value is
        /// unchanged, so the border is always repainted.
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
        /// Becomes false only in SetEmpty; it gates presses and picks the unselected border colour.
        /// </summary>
        public bool GCIsSelectable { get; set; }


        public TradeCard()
        {
            InitializeComponent();

            lblOverall.TextColor = Controller.Theme.LightTextColor;
            lblName.TextColor = Controller.Theme.LightTextColor;
            lblDesc.TextColor = Controller.Theme.LightTextColor;
            lblInterest.TextColor = Controller.Theme.LightTextColor;
            lblSalary.TextColor = Controller.Theme.LightTextColor;
            lblCapHit.TextColor = Controller.Theme.LightTextColor;
            lblAdd.TextColor = Controller.Theme.LightTextColor;

            // The cap-hit label is shown only when a game config exists and it has the salary cap
            // enabled.
            lblCapHit.IsVisible = SportLeague.Instance.GameConfig != null && SportLeague.Instance.GameConfig.SalaryCap;

            LayoutFactory.SetLongPress(content, LongPressEvent);

            // Taps are dropped unless the slot is selectable, so an empty slot ignores presses.
            LayoutFactory.SetPress(content, delegate
            {
                if (GCIsSelectable)
                {
                    OnPress?.Invoke(new object[] { Player, Pick, Identifier });
                }
            });

        }

        /// <summary>
        /// Sets the labels from preformatted strings and leaves Player, Pick, Retention and the
        /// cap-hit label as they were.
        /// </summary>
        public void SetPlayer(string overall, string name, string desc, string salary)
        {
            GCIsSelectable = true;
            lblOverall.Text = overall;
            lblName.Text = name;
            lblDesc.Text = desc;
            lblSalary.Text = salary;
            playerContainer.IsVisible = true;
            emptyContainer.IsVisible = false;
            content.BackgroundColor = Controller.Theme.ItemColor;
            content.BorderColor = Controller.Theme.SeparatorColor;
        }

        public void SetPlayer(Athlete p)
        {
            GCIsSelectable = true;
            ClearNameColor();
            Player = p;
            Pick = null;
            // Because Retention was just reset, the first branch below is taken; retained figures
            // appear only after SetRetention.
            Retention = 0;
            lblOverall.Text = p.Overall.ToString();
            lblName.Text = p.FirstName + " " + p.LastName;
            lblDesc.Text = p.GetShortPositionString() + " " + p.Age.ToString() + " years old";
            if (Retention == 0)
            {
                // Shows contract length, then "x", then the salary as Conv formats it.
                lblSalary.Text = Player.GetLength().ToString() + "x" + Conv.ToString(Player.GetSalary());
                lblCapHit.Text = Conv.ToString(Player.GetRemainingCapHit());
            }
            else
            {
                // For example, a salary of 1,000,000 with Retention 0.25 gives 750000, and the
                // label ends with "(25%)".
                var retainSalary = Convert.ToInt32(Player.GetSalary() * (1 - Retention));
                lblSalary.Text = Player.GetLength().ToString() + "x" + Conv.ToString(retainSalary) + " (" + Convert.ToInt16(100 * Retention).ToString() + "%)";
                lblCapHit.Text = Conv.ToString(Convert.ToInt32(Player.GetRemainingCapHit() * (1 - Retention))) + " (" + Convert.ToInt16(100 * Retention).ToString() + "%)";
            }
            playerContainer.IsVisible = true;
            emptyContainer.IsVisible = false;
            content.BackgroundColor = Controller.Theme.ItemColor;
            content.BorderColor = Controller.Theme.SeparatorColor;
        }

        void LongPressEvent()
        {
            Action?.Invoke(new object[] { Player, Pick, Identifier });
        }

        public void SetPlayer(LegacyPick p)
        {
            GCIsSelectable = true;
            ClearNameColor();
            Retention = 0;
            // The round number is followed by the ordinal suffix from Controller.GetFullIntSuffix.
            lblOverall.Text = p.Round.ToString() + Control.Controller.GetFullIntSuffix(p.Round, false);
            lblName.Text = p.Year.ToString() + " " + p.Round.ToString() + Control.Controller.GetFullIntSuffix(p.Round, false) + " Round Pick";
            lblDesc.Text = "";
            lblCapHit.Text = "";
            // For a pick, the salary label holds the short city of the pick's original team.
            lblSalary.Text = SportLeague.Instance.GetTeam(p.Original).ShortCity;
            playerContainer.IsVisible = true;
            emptyContainer.IsVisible = false;
            content.BackgroundColor = Controller.Theme.ItemColor;
            content.BorderColor = Controller.Theme.SeparatorColor;
            // Pick is set and Player cleared, so press and long-press payloads carry only the
            // pick.
            Pick = p;
            Player = null;
        }

        /// <summary>
        /// Reads Player for contract figures, so an athlete must be loaded first; the labels are
        /// rebuilt with the new fraction.
        /// </summary>
        public void SetRetention(float percent)
        {
            Retention = percent;
            if (percent == 0)
            {
                lblSalary.Text = Player.GetLength().ToString() + "x" + Conv.ToString(Player.GetSalary());
                lblCapHit.Text = Conv.ToString(Player.GetRemainingCapHit());
            }
            else
            {
                // With salary 2,000,000 and percent 0.5, the text shows 1000000 formatted by Conv
                // and "(50%)".
                var retainSalary = Convert.ToInt32(Player.GetSalary() * (1 - percent));
                lblSalary.Text = Player.GetLength().ToString() + "x" + Conv.ToString(retainSalary) + " (" + Convert.ToInt16(100 * percent).ToString() + "%)";
                lblCapHit.Text = Conv.ToString(Convert.ToInt32(Player.GetRemainingCapHit() * (1 - Retention))) + " (" + Convert.ToInt16(100 * Retention).ToString() + "%)";
            }
        }

        /// <summary>
        /// Red and Green each map to an interest caption; any other colour clears the caption but
        /// still tints the name.
        /// </summary>
        public void SetNameColor(Color color)
        {
            if (color == Color.Red)
            {
                lblInterest.Text = "interested in trading";
            }
            else if (color == Color.Green)
            {
                lblInterest.Text = "interested in acquiring";
            }
            else
            {
                lblInterest.Text = "";
            }
            lblName.TextColor = color;
        }

        public void ClearNameColor()
        {
            lblName.TextColor = Controller.Theme.LightTextColor;
            lblInterest.Text = "";
        }

        /// <summary>
        /// Shows the add prompt in place of the player details, and the slot stays selectable.
        /// </summary>
        public void SetAdd()
        {
            GCIsSelectable = true;
            Retention = 0;
            Player = null;
            Pick = null;
            playerContainer.IsVisible = false;
            emptyContainer.IsVisible = true;
            content.BackgroundColor = Controller.Theme.ItemColor;
            content.BorderColor = Controller.Theme.SeparatorColor;
        }

        /// <summary>
        /// Hides both containers and makes the background and border transparent, leaving the slot
        /// blank and unselectable.
        /// </summary>
        public void SetEmpty()
        {
            GCIsSelectable = false;
            Retention = 0;
            Player = null;
            Pick = null;
            playerContainer.IsVisible = false;
            emptyContainer.IsVisible = false;
            content.BackgroundColor = Color.Transparent;
            content.BorderColor = Color.Transparent;
        }

        public void SetGesture(Action tap)
        {
            OnClick = tap;
        }


        public void SetLongPress(Action<object> action)
        {
            Action = action;
        }
        public void SetPress(Action<object> action)
        {
            OnPress = action;
        }

        /// <summary>
        /// The controller's A button runs the tap action registered through SetGesture, if any.
        /// </summary>
        public void GCButtonA()
        {
            OnClick?.Invoke();
        }

        public void GCOnSelect()
        {
            content.BorderColor = Controller.Theme.MainTextColor;
        }

        public void GCOnUnselect()
        {
            // Restores the separator border on selectable cards and a transparent border on empty
            // slots.
            content.BorderColor = GCIsSelectable ? Controller.Theme.SeparatorColor : Color.Transparent;
        }

        /// <summary>
        /// Sends the same payload as the long-press gesture, so a caller can trigger it directly.
        /// </summary>
        public void OnLongPress()
        {
            Action.Invoke(new object[] { Player, Pick, Identifier });
        }
    }
}
