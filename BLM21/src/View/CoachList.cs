/*
 * Builds a table of every coach who is not employed, sorted from highest overall down, with a row,
 * an id, a colour array and a font array for each coach, all kept in the same order. Build makes
 * the DataListView, swaps it into the page's single stack and registers it with
 * GameControllerArray. Build runs from the constructor and is also handed to the offer card. Both
 * press handlers turn the tapped row's position back into a coach id. The close action runs
 * whenever the page disappears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BasketballLegacyManager.Model;
using BasketballLegacyManager.Utils;
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Notifications;
using BLM21.Renderer;
using BLM21.Visual;
using LegacyCore.Model;
using LegacyCore.Utils;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace BLM21.View
{
    /// <summary>
    /// The coaches that can be hired (Staff's VIEW MORE): every unemployed coach, best first, with
    /// the columns of Staff's short list. A tap checks the coach against the user team's staff
    /// (Verification.CheckCoaches) and opens his contract offer; a long press opens his profile.
    /// The given action refreshes the Staff page when this list closes.
    /// </summary>
    public class CoachList : HLMPage
    {
        private StackLayout stk;
        private Action OnClose { get; set; }
        private DataListView ListView { get; set; }

        public CoachList(Action onClose) : base(true)
        {
            OnClose = onClose;
            Constructor();
        }

        /// <summary>
        /// The page's plain layout: one vertical stack that the page's content goes into.
        /// </summary>
        private void Constructor()
        {
            stk = new StackLayout() { Orientation = StackOrientation.Vertical, Spacing = 0 };
            Content = stk;
            Render();
            Build();
        }

        /// <summary>
        /// Lists the unemployed coaches again, as after a hire.
        /// </summary>
        private void Build()
        {
            // There are twelve columns. The width, alignment and long-name arrays below must match
            // this count and order.
            string[] header = new string[] { "", "NAME", "AGE", "ROLE", "STYLE", "CONTRACT", "INTEREST", "OVR", "OFF", "DEF", "DEV", "MATCH" };
            var rows = new List<string[]>();
            var ids = new List<int>();
            var colors = new List<Color[]>();
            var fonts = new List<FontAttributes[]>();
            // Each entry must be a Coach for Cast<Coach> to succeed. The sort is descending, so
            // row 0 is the coach with the highest overall.
            foreach (Coach c in SportLeague.Instance.CoachList.Where(x => !x.Employed).OrderByDescending(x => x.Overall).Cast<Coach>())
            {
                // Column 0 holds the row's position (0, 1, 2 and on), which equals the coach's
                // index in ids. MATCH is GetMatch for the user team's status and play style,
                // followed by a % sign.
                rows.Add(new string[] { rows.Count.ToString(), " " + c.ShortName, c.Age.ToString(), c.Role.GetShortString(), Controller.GetPlayStyleString(c.Style), c.GetAskingContractString(), c.TeamInterest.ToString(), c.OverallString(), c.ToLetter(c.Offense), c.ToLetter(c.Defense), c.ToLetter(c.Development), c.GetMatch(UserTeam.Status, UserTeam.PlayStyle).ToString() + "%" });
                ids.Add(c.Id);
                // The grades are coloured as on the Staff page: overall out of 9, attributes out of 10.
                Color[] color = LayoutFactory.GenerateTextColorArray(header.Length);
                FontAttributes[] font = LayoutFactory.GenerateFontAttributeArray(header.Length, FontAttributes.None);
                // With thresholds 9, 7, 4 and 1, an overall of 8 is High, 3 is Low and 0 is
                // Useless.
                color[7] = GetGradeColor(c.Overall, 9, 7, 4, 1);
                font[7] = FontAttributes.Bold;
                for (int i = 0; i < c.Attributes.Length; i++)
                {
                    // Attribute i goes to column 8 + i, so the first three land on OFF, DEF and
                    // DEV. With thresholds 8, 6, 4 and 2, a value of 5 is Medium.
                    color[8 + i] = GetGradeColor(c.Attributes[i], 8, 6, 4, 2);
                    font[8 + i] = FontAttributes.Bold;
                }
                colors.Add(color);
                fonts.Add(font);
            }

            ListView = new DataListView(rows, header, Theme.RowColor, Theme.AlternateRowColor, ListViewCachingStrategy.RecycleElement);
            // Column 0 gets width 0, so the position text is carried in each row but not shown.
            ListView.Width = new int[] {
                0,
                Controller.GetListWidth(ListWidth.Name),
                Controller.GetListWidth(ListWidth.DoubleStat),
                Controller.GetListWidth(ListWidth.TripleStat),
                Controller.GetListWidth(ListWidth.TripleStat),
                Controller.GetListWidth(ListWidth.Contract),
                Controller.GetListWidth(ListWidth.Six),
                Controller.GetListWidth(ListWidth.DoubleStat),
                Controller.GetListWidth(ListWidth.DoubleStat),
                Controller.GetListWidth(ListWidth.DoubleStat),
                Controller.GetListWidth(ListWidth.DoubleStat),
                Controller.GetListWidth(ListWidth.TripleStat)
            };
            ListView.TextAlignment = header.Select((x, i) => i == 1 ? TextAlignment.Start : TextAlignment.Center).ToArray();
            ListView.SetId(ids);
            ListView.SetInformations(new List<string>() { "", "Name", "Age", "Role", "Style", "Contract", "Interest", "Overall", "Offense", "Defense", "Development", "Match" });
            ListView.HeaderBackgroundColor = Controller.GetSecondaryColor(UserTeam);
            ListView.TextColor = colors;
            ListView.FontAttributes = fonts;
            ListView.VerticalOptions = LayoutOptions.FillAndExpand;
            ListView.Press = ListView_ItemTapped;
            ListView.LongPress = ListView_LongPress;
            ListView.Build();

            // Clearing the stack first lets a second Build replace the old list rather than add a
            // second list below it.
            stk.Children.Clear();
            stk.Children.Add(ListView);

            // The controller rows are cleared and the new list is added, so controller navigation
            // follows the new list rather than the replaced one.
            GameControllerArray.ClearRows();
            GameControllerArray.ScrollView = ListView.ScrollView;
            GameControllerArray.AddListview(ListView, true);
        }

        private Color GetGradeColor(int value, int excellent, int high, int medium, int low)
        {
            // The thresholds are tested from highest down and the first one met wins. Anything
            // below low is Useless, so the arguments must satisfy excellent >= high >= medium >=
            // low.
            Motivation grade = value >= excellent ? Motivation.Excellent : value >= high ? Motivation.High : value >= medium ? Motivation.Medium : value >= low ? Motivation.Low : Motivation.Useless;
            return Controller.GetColor(grade);
        }

        /// <summary>
        /// Only a coach the staff can take (Good, or Good_TeamNeedsCoach) gets an offer; any other
        /// answer is shown as its message.
        /// </summary>
        private async void ListView_ItemTapped(object o)
        {
            // The tapped item's Text must parse as an int, since Convert.ToInt32 throws otherwise.
            // It is the row position, which GetId turns into a coach id.
            LegacyCoach coach = SportLeague.Instance.GetCoach(ListView.GetId(Convert.ToInt32(((IOnClick)o).Text)));
            Response response = SportLeague.Instance.Verification.CheckCoaches(coach, UserTeam);
            if (response == Response.Good || response == Response.Good_TeamNeedsCoach)
            {
                // Build is handed to the offer card.
                Controller.Push(new CoachCard(coach as Coach, Build));
            }
            else
            {
                // Because the handler is async void, the popup is awaited here but the caller of
                // the handler does not wait for it.
                await PopupNavigation.Instance.PushAsync(new Notification(Controller.GetMessage(response, coach.ShortName), NotificationType.Error));
            }
        }

        private void ListView_LongPress(object o)
        {
            // Uses the same lookup as a tap, but runs no CheckCoaches test and gives the card no
            // Build callback.
            Controller.Push(new CoachCard(SportLeague.Instance.GetCoach(ListView.GetId(Convert.ToInt32(((IOnClick)o).Text)))));
        }

        public override void SetText()
        {
            Title = "Coaches";
            Controller.SetTitle(Title);
        }

        public override void SetColors()
        {
            stk.BackgroundColor = Theme.ContentColor;
        }

        public override void SetImages()
        {
        }

        public override void SetGestures()
        {
        }

        public override void SetToolbar()
        {
            InitToolbar();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // OnDisappearing also runs when another page is pushed over this one, so OnClose can
            // run while the list is still open.
            OnClose?.Invoke();
        }
    }
}
