/*
 * Builds a table of one past draft from the record whose Year matches. Each draft.Info entry pairs
 * a player id with a team id, and both are resolved through SportLeague. Rows, logo images and ids
 * are kept in three parallel lists that must stay aligned row for row. A tap on a row opens that
 * player's card, and the list is added to GameControllerArray.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Renderer;
using BLM21.View;
using BLM21.Visual;
using LegacyCore.Model;
using Xamarin.Forms;

namespace BLM21.Lists
{
    /// <summary>
    /// The picks of one past draft, opened from DraftHistory: in selection order, the player
    /// (retired ones too), the team that drafted him, his position and his overall now (his best
    /// for a retired player).
    /// </summary>
    public class DraftHistoryList : HLMPage
    {
        private StackLayout stk;
        private int Year { get; set; }

        public DraftHistoryList(int year) : base(false)
        {
            Year = year;
            // Year must be set before this call, because Constructor filters DraftItemList by it.
            Constructor();
        }

        private void Constructor()
        {
            stk = new StackLayout() { Orientation = StackOrientation.Vertical, Spacing = 0 };
            Content = stk;
            Render();
            // FirstOrDefault shows only the first record of a year; no record or an empty Info
            // gives the placeholder instead of a table.
            LegacyDraftItem draft = SportLeague.Instance.DraftItemList.FirstOrDefault(x => x.Year == Year);
            if (draft == null || draft.Info.Count == 0)
            {
                LayoutFactory.GetNothingYet(stk, "Nothing yet!");
                return;
            }
            List<string[]> informations = new List<string[]>();
            List<string[]> images = new List<string[]>();
            List<int> ids = new List<int>();
            for (int i = 0; i < draft.Info.Count; i++)
            {
                Athlete player = SportLeague.Instance.GetPlayer(draft.Info[i][0], true);
                LegacyTeam team = SportLeague.Instance.GetTeam(draft.Info[i][1]);
                // A pick whose player or team is no longer found is skipped but still uses up its
                // number.
                if (player == null || team == null)
                {
                    continue;
                }
                // The selection number is i + 1, the pick's position in Info, not the row count:
                // if pick 3 is skipped, rows read 1, 2, 4. Column 1 is empty text because images
                // supplies the team logo there.
                informations.Add(new string[] { (i + 1).ToString(), "", player.FullName, player.GetShortPositionString(), (player.Retired ? player.GetMaxOverall() : player.Overall).ToString() });
                // Matches informations column by column; only the TEAM column carries a picture.
                images.Add(new string[] { "", Controller.GetTeamLogo(team, ImageSize.Small), "", "", "" });
                ids.Add(player.Id);
            }
            DataListView list = new DataListView(informations, new string[] { "#", "TEAM", "PLAYER", "POS", "OVR" }, Theme.RowColor, Theme.AlternateRowColor);
            int stat = Controller.GetListWidth(ListWidth.DoubleStat);
            list.Width = new int[] { stat, stat, Controller.GetListWidth(ListWidth.Name), stat, stat };
            list.TextAlignment = new TextAlignment[] { TextAlignment.Center, TextAlignment.Center, TextAlignment.Start, TextAlignment.Center, TextAlignment.Center };
            list.AddImages(images);
            list.SetId(ids);
            list.HeaderBackgroundColor = Controller.GetSecondaryColor(ActiveTeam);
            list.HeaderTextColor = Color.White;
            list.SetInformations(new List<string> { "Selection", "Team", "Player", "Position", "Overall" });
            // The handler receives the tapped row's IOnClick, whose Text is column 0, the
            // selection number. FindIndex maps that number back to the row index, and GetId maps
            // the row index to the player id. Selection numbers are unique, so the match is exact.
            list.Press = (o) =>
            {
                // The first column is the selection number; a row is looked up by it.
                Athlete player = SportLeague.Instance.GetPlayer(list.GetId(informations.FindIndex(x => x[0] == ((IOnClick)o).Text)));
                if (player != null)
                {
                    Controller.Push(new PlayerCard(player));
                }
            };
            list.Build();
            stk.Children.Add(list);
            GameControllerArray.AddListview(list);
        }

        public override void SetText()
        {
            // For example, 2019 gives "2019 Draft".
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
