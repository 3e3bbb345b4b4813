/*
 * Shows a popup listing one row per answer array whose athlete can be found, each row with the
 * team logo and a colour chosen by whether its status reads "Accepted", above a single Dismiss
 * button. The constructor builds the rows and a one-cell controller grid, and ButtonA and Pad pass
 * game-controller input on to that grid.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using LegacyCore.Model;
using BLM21.Control;
using LegacyCore.Utils;
using BLM21.Enumerable;
using System;
using BLM21.Renderer;

namespace BLM21.Notifications
{
    public partial class ContractNotification :Rg.Plugins.Popup.Pages.PopupPage, IGameControllerArray
    {
        public GameControllerArray GameControllerArray { get; set; }
        public ContractNotification(List<string[]> answer)
        {
            this.InitializeComponent();
            // The width is the screen width times the notification ratio, capped at 450.
            frame.WidthRequest = Math.Min(450, Convert.ToInt32(Controller.GetWidth() * Controller.GetNotificationRatio()));
            Dismiss.BackgroundColor = Controller.GetPrimaryColor(SportLeague.Instance.UserTeam);
            Dismiss.TextColor=Controller.GetTextColor(Dismiss.BackgroundColor);
            List<string[]> s = new List<string[]>();
            foreach (string[] a in answer)
            {
                // Element 4 holds the player id, and a non-numeric value makes Convert.ToInt32
                // throw; answers whose player is not found are skipped.
                Athlete p = SportLeague.Instance.GetPlayer(Convert.ToInt32(a[4]));
                if (p != null)
                {
                    int t = p.TeamId;
                    // The user's own team is looked up as id 0 rather than by its real id.
                    t = t == SportLeague.Instance.UserTeam.Id ? 0 : t;
                    string x = Controller.GetTeamLogo(SportLeague.Instance.GetTeam(t), ImageSize.Small, false);
                    // This overwrites element 3 of the caller's array, and any status other than
                    // exactly "Accepted" gets the Disaster colour.
                    a[3] = a[2]=="Accepted"? Controller.GetHexString(Controller.GetColor(Motivation.PerfectMatch)) : Controller.GetHexString(Controller.GetColor(Motivation.Disaster));
                    // Each row holds the first four entries, then the text size, the text colour
                    // in hex and the logo.
                    s.Add(new string[] { a[0], a[1], a[2], a[3], Controller.Theme.BigTextSize.ToString(), Controller.GetHexString(Controller.Theme.MainTextColor), x });
                }
            }
            listview.BackgroundColor = Controller.Theme.ItemColor;
            listview.ItemsSource = s;
            listview.ItemTapped += Listview_ItemTapped;
            frame.BackgroundColor = Controller.Theme.ItemColor;
            Title.TextColor = Controller.Theme.MainTextColor;

            GameControllerArray = new GameControllerArray();
            GameControllerArray.AddRow((new List<IGameController>() {Dismiss }));
            // Dismiss is the only cell, so selecting (0,0) points ButtonA at it.
            GameControllerArray.SetActive(0, 0);
        }
        private void Listview_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;
            ListView lv = sender as ListView;
            // Clearing the selection stops a tapped row from staying highlighted.
            if(lv!=null)
                lv.SelectedItem = null;
        }
        public CustomButton GetDismiss()
        {
            return Dismiss;
        }
        public void ButtonA()
        {
            GameControllerArray.Get().GCButtonA();
        }
        public void ButtonX()
        {
        }
        public void LeftJoyStick(float x, float y)
        {
        }
        public void Pad(int position)
        {
            // Codes 0 to 3 map to left, up, right and down, and any other value is ignored.
            if (position == 0)
                GameControllerArray.Left();
            else if (position == 1)
                GameControllerArray.Up();
            else if (position == 2)
                GameControllerArray.Right();
            else if (position == 3)
                GameControllerArray.Down();
        }
    }
}
