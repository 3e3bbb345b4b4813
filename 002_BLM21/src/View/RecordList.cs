using System;
using BLM21.Control;
using BLM21.Visual;
using Xamarin.Forms;

namespace BLM21.View
{
    /// <summary>
    /// The full list of one record from Records, with the same active-only, position and team
    /// filters as the Records page (-1 for all).
    /// </summary>
    public class RecordList : HLMPage
    {
        private StackLayout stk;
        private string Record { get; set; }
        private bool Active { get; set; }
        private int SelectedPosition { get; set; }
        private int SelectedTeam { get; set; }

        public RecordList(string record, bool active, int selectedPosition, int selectedTeam) : base(true)
        {
            Record = record;
            Active = active;
            SelectedPosition = selectedPosition;
            SelectedTeam = selectedTeam;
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
        }

        public override void SetText()
        {
            Title = Record;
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
    }
}
