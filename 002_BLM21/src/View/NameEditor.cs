using System;
using BLM21.Control;
using BLM21.Visual;
using Xamarin.Forms;

namespace BLM21.View
{
    /// <summary>
    /// Quick renaming of players in the active roster (PlayerEditor's NAME EDITOR tile).
    /// </summary>
    public class NameEditor : HLMPage
    {
        private StackLayout stk;
        private bool IsFromGame { get; set; }

        public NameEditor(bool isFromGame = false) : base(false)
        {
            IsFromGame = isFromGame;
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
            Title = "Name Editor";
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
