/*
 * Builds a scrolling page of playoff series tables for the major or minor league chosen at
 * construction. Constructor picks the league's playoffs object and, when it exists and is active,
 * calls AddRound for each round from the starting round up to the active round. Each round adds a
 * titled Block and a six-column DataListView of higher and lower seeds with logos and series wins.
 * Every list is registered with GameControllerArray for controller navigation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Renderer;
using BLM21.Visual;
using LegacyCore.Model;
using Xamarin.Forms;

namespace BLM21.View
{
    /// <summary>
    /// The playoff bracket, the Bracket tab of Playoffs: the major or the minor league's playoffs,
    /// from the given round (0 and 1 both start at the first), one table a round with each
    /// series' seeds and wins.
    /// </summary>
    public class PlayoffsBracket : HLMPage
    {
        private StackLayout stk;
        private bool Major { get; set; }
        private int Round { get; set; }

        private static readonly string[] RoundNames = { "FIRST ROUND", "CONFERENCE SEMIFINALS", "CONFERENCE FINALS", "FINALS" };

        public PlayoffsBracket(bool major, int round) : base(true)
        {
            Major = major;
            Round = round;
            Constructor();
        }

        /// <summary>
        /// A scrolling stack with a table for each round played so far.
        /// </summary>
        private void Constructor()
        {
            // stk is created before Render and filled after it, so the later AddRound calls append
            // into a page whose layout already exists.
            stk = new StackLayout() { Orientation = StackOrientation.Vertical, Spacing = 0 };
            Content = new ScrollView() { Content = stk };
            Render();
            LegacyPlayoffs playoffs = Major ? SportLeague.Instance.MajorPlayoffs : SportLeague.Instance.MinorPlayoffs;
            // A missing or inactive playoffs object gets the placeholder text and no tables.
            if (playoffs == null || !playoffs.IsActive())
            {
                LayoutFactory.GetNothingYet(stk, "Nothing yet!");
                return;
            }
            // Math.Max maps round 0 to 1. When Round is above ActiveRound, for example 3 against
            // 2, the loop body never runs and stk stays empty with no placeholder.
            for (int round = Math.Max(1, Round); round <= playoffs.ActiveRound; round++)
            {
                AddRound(round, playoffs.GetRound(round));
            }
        }

        private void AddRound(int round, List<LegacySerie> series)
        {
            // A round with no series adds neither a title nor a table, and later rounds still
            // follow.
            if (series.Count == 0)
            {
                return;
            }
            List<string[]> informations = new List<string[]>();
            List<string[]> images = new List<string[]>();
            List<int> ids = new List<int>();
            foreach (LegacySerie serie in series)
            {
                // The blank first and fourth columns hold the logos from images. Win[0] fills the
                // higher seed's W column and Win[1] the lower seed's.
                informations.Add(new string[] { "", serie.Higher.ShortCity, serie.Win[0].ToString(), "", serie.Lower.ShortCity, serie.Win[1].ToString() });
                images.Add(new string[] { Controller.GetTeamLogo(serie.Higher, ImageSize.Small), "", "", Controller.GetTeamLogo(serie.Lower, ImageSize.Small), "", "" });
                // Only the higher seed's id is kept, one per row, in series order.
                ids.Add(serie.Higher.Id);
            }
            DataListView list = new DataListView(informations, new string[] { "", "HIGH", "W", "", "LOW", "W" }, Theme.RowColor, Theme.AlternateRowColor);
            int stat = Controller.GetListWidth(ListWidth.DoubleStat);
            int name = Controller.GetListWidth(ListWidth.Name);
            list.Width = new int[] { stat, name, stat, stat, name, stat };
            list.TextAlignment = new TextAlignment[] { TextAlignment.Center, TextAlignment.Start, TextAlignment.Center, TextAlignment.Center, TextAlignment.Start, TextAlignment.Center };
            list.AddImages(images);
            list.SetId(ids);
            list.HeaderBackgroundColor = Controller.GetSecondaryColor(ActiveTeam);
            list.HeaderTextColor = Color.White;
            list.SetInformations(new List<string> { "", "Higher seed", "Wins of the higher seed", "", "Lower seed", "Wins of the lower seed" });
            list.SetIsBounceEnabled(false);
            list.Build();
            // The index is clamped to the last name, so round 1 gives FIRST ROUND and rounds 4, 5
            // or 6 all give FINALS.
            stk.Children.Add(new Block() { Text = RoundNames[Math.Min(round, RoundNames.Length) - 1] });
            stk.Children.Add(list);
            GameControllerArray.AddListview(list);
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
