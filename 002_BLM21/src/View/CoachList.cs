using System;
using BLM21.Control;
using BLM21.Visual;
using Xamarin.Forms;

namespace BLM21.View
{
    /// <summary>
    /// The coaches that can be hired (Staff's VIEW MORE). The given action refreshes the Staff
    /// page when this list closes.
    /// </summary>
    public class CoachList : HLMPage
    {
        private StackLayout stk;
        private Action OnClose { get; set; }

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
            OnClose?.Invoke();
        }
    }
}
