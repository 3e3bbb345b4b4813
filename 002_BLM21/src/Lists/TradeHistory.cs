using System;
using LegacyCore.Model;
using BLM21.Control;
using BLM21.Visual;
using Xamarin.Forms;

namespace BLM21.Lists
{
    /// <summary>
    /// The league's past trades: all of them, one trade (from News) or those of one player (from
    /// PlayerCard).
    /// </summary>
    public class TradeHistory : HLMPage
    {
        private StackLayout stk;
        private int? TradeId { get; set; }
        private Athlete Player { get; set; }

        public TradeHistory() : base(false)
        {
            Constructor();
        }

        public TradeHistory(int tradeId) : base(false)
        {
            TradeId = tradeId;
            Constructor();
        }

        public TradeHistory(Athlete player) : base(false)
        {
            Player = player;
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
            Title = "Trade History";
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
