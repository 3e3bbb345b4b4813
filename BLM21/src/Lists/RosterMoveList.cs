using System;
using System.Collections.Generic;
using System.Linq;
using BLM21.Control;
using BLM21.Renderer;
using BLM21.Visual;
using LegacyCore.Model;
using Xamarin.Forms;

namespace BLM21.Lists
{
    /// <summary>
    /// The player list that RosterMove pushes when a slot is tapped: the user team's players on its
    /// roster for a send down, its players off the roster (those the minor team's lineup draws
    /// from) for a call up. Players already placed on a slot are shown in bold. A tap hands the
    /// player's id and row to the observer and closes the list.
    /// </summary>
    public class RosterMoveList : HLMPage
    {
        private StackLayout stk;
        private DataListView ListView { get; set; }
        private Action<int, int> Observer { get; set; }
        private List<int> Selected { get; set; }
        private bool? SendDown { get; set; }

        public RosterMoveList() : base(false)
        {
            Selected = new List<int>();
            stk = new StackLayout() { Orientation = StackOrientation.Vertical, Spacing = 0 };
            Content = stk;
            Render();
        }

        /// <summary>
        /// The observer receives the chosen player's id and its row in the list.
        /// </summary>
        public void SetObserver(Action<int, int> observer)
        {
            Observer = observer;
        }

        /// <summary>
        /// Lists the user team's players on its roster when sendDown, otherwise those off it.
        /// </summary>
        public void Build(bool sendDown, List<int> selected)
        {
            SendDown = sendDown;
            Selected = selected ?? new List<int>();

            List<Athlete> players = UserTeam.Players.Where(x => UserTeam.LineUp.OnRoster(x) == sendDown).OrderBy(x => x.GetPosition()).ToList();
            string[] titles = { "", "NAME", "POS", "OVR", "AGE" };

            var rows = new List<string[]>();
            var fontAttributes = new List<FontAttributes[]>();
            var ids = new List<int>();
            foreach (Athlete p in players)
            {
                // Column 0 holds the id as text, hidden by its width of 0; the tap reads it back.
                rows.Add(new string[] { p.Id.ToString(), " " + p.ShortName, p.GetShortPositionString(), p.Overall.ToString(), p.Age.ToString() });
                FontAttributes attribute = Selected.Contains(p.Id) ? FontAttributes.Bold : FontAttributes.None;
                fontAttributes.Add(LayoutFactory.GenerateFontAttributeArray(titles.Length, attribute));
                ids.Add(p.Id);
            }

            ListView = new DataListView(rows, titles, Theme.RowColor, Theme.AlternateRowColor, ListViewCachingStrategy.RecycleElement);
            ListView.Width = new int[] { 0, Controller.GetListWidth(ListWidth.Name), Controller.GetListWidth(ListWidth.Position), Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.DoubleStat) };
            ListView.TextAlignment = new TextAlignment[] { TextAlignment.Center, TextAlignment.Start, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center };
            ListView.FontAttributes = fontAttributes;
            ListView.SetId(ids);
            ListView.Press = ListView_ItemTapped;
            ListView.Build();

            stk.Children.Clear();
            stk.Children.Add(ListView);

            GameControllerArray.ClearRows();
            GameControllerArray.ScrollView = ListView.ScrollView;
            GameControllerArray.AddListview(ListView, true);
        }

        /// <summary>
        /// Marks the given players as placed; a list already built is rebuilt for the same side.
        /// </summary>
        public void ResetSelected(List<int> selected)
        {
            Selected = selected ?? new List<int>();
            if (SendDown.HasValue)
            {
                Build(SendDown.Value, Selected);
            }
        }

        private void ListView_ItemTapped(object o)
        {
            var row = o as IOnClick;
            if (row == null || row.Text == null)
            {
                return;
            }
            int id = Convert.ToInt32(row.Text);
            Controller.Pop();
            Observer?.Invoke(id, ListView.GetRow(id));
        }

        public override void SetText()
        {
            Title = "Roster Move";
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
        }
    }
}
