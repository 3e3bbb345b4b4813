/*
 * Shows one athlete's injury as a themed card with name, position, injury date, type, recovery
 * length and a bar of days left. SetPlayer fills every field and stores the athlete. Taps, long
 * presses and the A button then open that athlete's player card, so SetPlayer must run before any
 * input. Reset runs SetPlayer again with the stored athlete.
 */
using BLM21.Control;
using LegacyCore.Model;
using LegacyCore.Utils;
using System;
using System.Linq;
using Xamarin.Forms;

namespace BLM21.Renderer
{
    public partial class InjuryItem : ContentView, IGameController
    {
        public bool _GCSelected { get; set; }
        public bool GCSelected { get { return _GCSelected; } set { _GCSelected = value; if (value) GCOnSelect(); else GCOnUnselect(); } }
        public bool GCIsSelectable { get { return IsVisible; } set { } }
        /// <summary>
        /// Set only by SetPlayer, and read by the input handlers and Reset.
        /// </summary>
        Athlete Player { get; set; }
        public Action Refresh { get; set; }

        public InjuryItem()
        {
            InitializeComponent();
            SetGesture();

            lblPlayerName.FontSize = Controller.Theme.GiganticTextSize;

            lblDescription.FontSize = Controller.Theme.TextSize;
            frame.BackgroundColor = Controller.Theme.ItemColor;
            frame.BorderColor = Controller.Theme.SeparatorColor;

            lblPlayerName.TextColor = Controller.Theme.MainTextColor;
            lblDescription.TextColor = Controller.Theme.LightTextColor;
        }

        public void SetPlayer(Athlete player)
        {
            // The team is looked up from the athlete, not passed in.
            var team = player.GetTeam();
            SetPlayer(player, team);
        }
        public void SetPlayer(Athlete player, LegacyTeam team)
        {
            Player = player;
            // Picks the injury with the most days left as of today; First throws on an athlete
            // with no injuries, so only injured athletes may be passed.
            var injury = Player.Injuries.OrderByDescending(x => x.GetTimeLeft(SportLeague.Instance.DayManager.Today.Date)).First();
            countryImage.SetPlayer(player, team);

            lblPlayerName.Text = player.FirstName + " " + player.LastName;
            lblDescription.Text = player.GetShortPositionString() + " | " + injury.Date.ToString("yy/MM/dd") + " | " + Conv.ToSpaceCapital(injury.InjuryType.ToString(), false) + " | " + injury.GetRecoveryTimeShortString() + " recovery";

            var timeleft = injury.GetTimeLeft(SportLeague.Instance.DayManager.Today.Date);
            // The bar shows the share of recovery still remaining: 6 days left of a 20-day
            // recovery gives 6/20*100 = 30 and end text "6/20". A zero Recovery makes the quotient
            // non-finite, and Convert.ToInt16 throws on that.
            percentBar.SetProgress(Convert.ToInt16(((float)timeleft / (float)injury.Recovery) * 100f));
            percentBar.InsideColor = Controller.GetPrimaryColor(team); 
            percentBar.EndText = timeleft.ToString()+ "/"+ injury.Recovery.ToString();

        }
        public void SetTeam(LegacyTeam team)
        {
            // Only restyles the image; the text and the bar are left unchanged.
            countryImage.BackgroundColor = Controller.GetPrimaryColor(team);
            countryImage.Source = Controller.GetTeamLogo(team, Enumerable.ImageSize.Medium, false);
            countryImage.ClearColor();
            
        }
        public void SetPercent(int percent)
        {
            percentBar.SetProgress(percent);
        }

        void SetGesture()
        {
            TapGestureRecognizer tap = new TapGestureRecognizer();

            // Tap, long press and the A button all push the same player card.
            tap.Tapped += async (sender3, e3) => {
                Controller.Push(new BLM21.View.PlayerCard(Player, true), true);
            };

            frame.GestureRecognizers.Add(tap);
            LayoutFactory.SetLongPress(frame, LongPress);
        }

        void LongPress()
        {
            Controller.Push(new BLM21.View.PlayerCard(Player, true), true);
        }
        public void GCButtonA()
        {
            Controller.Push(new BLM21.View.PlayerCard(Player, true), true);
        }

        public void GCOnSelect()
        {
            // Selection is shown only by the border, which switches between the main text colour
            // and the separator colour set in the constructor.
            frame.BorderColor= Controller.Theme.MainTextColor;
        }

        public void GCOnUnselect()
        {
            frame.BorderColor = Controller.Theme.SeparatorColor;
        }

        public void Reset()
        {
            // Re-reads the team and today's date, so the bar and the counts reflect the current
            // day.
            SetPlayer(Player);
        }
    }
}
