/*
 * Lists every player of the user team by GetDeltaOverall, largest first, with ties broken by
 * higher current overall. Beside the current overall it shows the last entry of OverallHistory. A
 * badge array parallel to the rows colours only the change column: green for a gain, red for a
 * loss, transparent for none. A tap finds the player through the name in column 0 and pushes his
 * card.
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
    /// Player development: the progression of the user team's players (drawer, and the MORE
    /// button of ProgressionNotification), biggest gain first: age, potential, overall at the end
    /// of last season, overall now and the change.
    /// </summary>
    public class ProgressionList : HLMPage
    {
        private StackLayout stk;

        public ProgressionList() : base(false)
        {
            Constructor();
        }

        private void Constructor()
        {
            stk = new StackLayout() { Orientation = StackOrientation.Vertical, Spacing = 0 };
            Content = stk;
            Render();
            // An empty roster ends here with the placeholder, before any list is made.
            List<Athlete> players = SportLeague.Instance.GetPlayerList(UserTeam.Id).OrderByDescending(x => x.GetDeltaOverall()).ThenByDescending(x => x.Overall).ToList();
            if (players.Count == 0)
            {
                LayoutFactory.GetNothingYet(stk, "Nothing yet!");
                return;
            }
            List<string[]> informations = new List<string[]>();
            List<Color[]> badges = new List<Color[]>();
            foreach (Athlete player in players)
            {
                int delta = player.GetDeltaOverall();
                // LAST is "-" when OverallHistory is empty. The change prints "+3" for 3, "-2" for
                // -2 (the sign comes from the number itself) and "0" for no change.
                informations.Add(new string[] { player.FullName, player.Age.ToString(), player.GetPotentialString(),
                    player.OverallHistory.Count == 0 ? "-" : player.OverallHistory.Last().ToString(), player.Overall.ToString(), (delta > 0 ? "+" : "") + delta });
                // Pink marks a column without a badge.
                badges.Add(new Color[] { Color.Pink, Color.Pink, Color.Pink, Color.Pink, Color.Pink, delta > 0 ? Color.Green : delta < 0 ? Color.Red : Color.Transparent });
            }
            DataListView list = new DataListView(informations, new string[] { "NAME", "AGE", "POT", "LAST", "OVR", "+/-" }, Theme.RowColor, Theme.AlternateRowColor);
            int stat = Controller.GetListWidth(ListWidth.DoubleStat);
            list.Width = new int[] { Controller.GetListWidth(ListWidth.Name), stat, Controller.GetListWidth(ListWidth.Name), stat, stat, stat };
            list.TextAlignment = new TextAlignment[] { TextAlignment.Start, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center };
            list.AddBadge(badges);
            // Ids are in the same order as the players and the rows, so a row index given to GetId
            // returns that row's player.
            list.SetId(players.Select(x => x.Id).ToList());
            list.HeaderBackgroundColor = Controller.GetSecondaryColor(ActiveTeam);
            list.HeaderTextColor = Color.White;
            list.SetInformations(new List<string> { "Name", "Age", "Potential", "Overall at the end of last season", "Overall", "Change" });
            // Column 0 holds FullName, so FindIndex returns the first row whose name equals the
            // tapped text. GetId then turns that index into the id of the player pushed.
            list.Press = (o) => Controller.Push(new PlayerCard(SportLeague.Instance.GetPlayer(list.GetId(informations.FindIndex(x => x[0] == ((IOnClick)o).Text)))));
            list.Build();
            stk.Children.Add(list);
            GameControllerArray.AddListview(list);
        }

        public override void SetText()
        {
            Title = "Player Development";
            // The title is also given to Controller, which shows it.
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
