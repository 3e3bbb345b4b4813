using System;
using BLM21.Control;
using BLM21.Visual;
using Xamarin.Forms;

namespace BLM21.View
{
    /// <summary>
    /// The playoff bracket, the Bracket tab of Playoffs: the major or the minor league's playoffs,
    /// from the given round.
    /// </summary>
    public class PlayoffsBracket : HLMPage
    {
        private StackLayout stk;
        private bool Major { get; set; }
        private int Round { get; set; }

        public PlayoffsBracket(bool major, int round) : base(true)
        {
            Major = major;
            Round = round;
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
            Title = "Bracket";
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
