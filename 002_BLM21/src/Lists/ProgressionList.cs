using System;
using BLM21.Control;
using BLM21.Visual;
using Xamarin.Forms;

namespace BLM21.Lists
{
    /// <summary>
    /// Player development: the progression of the players (drawer, and the MORE button of
    /// ProgressionNotification).
    /// </summary>
    public class ProgressionList : HLMPage
    {
        private StackLayout stk;

        public ProgressionList() : base(false)
        {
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
            Title = "Player Development";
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
