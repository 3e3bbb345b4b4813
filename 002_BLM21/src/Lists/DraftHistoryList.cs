using System;
using BLM21.Control;
using BLM21.Visual;
using Xamarin.Forms;

namespace BLM21.Lists
{
    /// <summary>
    /// The picks of one past draft, opened from DraftHistory.
    /// </summary>
    public class DraftHistoryList : HLMPage
    {
        private StackLayout stk;
        private int Year { get; set; }

        public DraftHistoryList(int year) : base(false)
        {
            Year = year;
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
            Title = Year + " Draft";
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
