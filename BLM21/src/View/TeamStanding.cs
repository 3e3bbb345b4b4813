/*
 * Shows the active league's standings as tables grouped by conference or by division, switched by
 * two badges. The badges form one controller row, and each badge's tap calls SetStanding with its
 * index. SetStanding highlights that badge and picks the minor or major team list. It orders the
 * teams with GetStanding, then rebuilds stk with one AddTable call per group. Each table row opens
 * that team's TeamCard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BasketballLegacyManager.Model;
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Renderer;
using BLM21.Visual;
using LegacyCore.Model;
using LegacyCore.Utils;
using Xamarin.Forms;

namespace BLM21.View
{
    /// <summary>
    /// The league standings of the active league, by conference or by division. Opened from the
    /// drawer, the Office quick navigation and the Office preview's VIEW MORE.
    /// </summary>
    public class TeamStanding : HLMPage
    {
        private StackLayout stk;
        private ScrollView sv;
        private StackLayout badges;
        private List<Badge> modes;

        /// <summary>
        /// The standing type of each badge: by conference, then by division.
        /// </summary>
        private readonly StandingType[] types = { StandingType.ByConference, StandingType.ByDivision };

        public TeamStanding() : base(true)
        {
            Constructor();
        }

        private void Constructor()
        {
            badges = new StackLayout() { Orientation = StackOrientation.Horizontal, Padding = new Thickness(10), Spacing = 10 };
            modes = new List<Badge>();
            // The badge order must match the types array: badge 0 is ByConference and badge 1 is
            // ByDivision.
            foreach (string text in new[] { "CONFERENCE", "DIVISION" })
            {
                Badge badge = new Badge() { Text = text, CornerRadius = 12, FontSize = 13 };
                badge.SetPadding(new Thickness(10, 5));
                // index is copied before Add so each closure keeps its own value, 0 for CONFERENCE
                // and 1 for DIVISION.
                int index = modes.Count;
                badge.Tapped = () => SetStanding(index);
                modes.Add(badge);
                badges.Children.Add(badge);
            }
            stk = new StackLayout() { Orientation = StackOrientation.Vertical, Spacing = 0 };
            sv = new ScrollView() { Content = stk };
            Content = new StackLayout() { Spacing = 0, Children = { badges, sv } };
            GameControllerArray.AddRow(modes.Cast<IGameController>().ToList());
            Render();
            // The page opens on the conference view.
            SetStanding(0);
        }

        /// <summary>
        /// One table a conference or a division, each in the order GetStanding gives.
        /// </summary>
        private void SetStanding(int mode)
        {
            for (int i = 0; i < modes.Count; i++)
            {
                // Exactly one badge is set active, the one at mode.
                modes[i].SetActive(i == mode);
            }
            // Any ActiveLeague other than Minor uses the major TeamList.
            List<LegacyTeam> teams = SportLeague.Instance.ActiveLeague == LeagueId.Minor ? SportLeague.Instance.MinorTeamList : SportLeague.Instance.TeamList;
            LegacyLeague league = SportLeague.Instance.Leagues.FirstOrDefault(x => x.LeagueId == SportLeague.Instance.ActiveLeague);
            List<LegacyTeam> ordered = SportLeague.Instance.GetStanding(teams, types[mode]);

            // The previous mode's titles and tables are removed before the new ones are added.
            stk.Children.Clear();
            // If no league matches ActiveLeague, DIVISION mode falls back to the two conference
            // tables, while the ordering still comes from ByDivision.
            if (types[mode] == StandingType.ByDivision && league != null)
            {
                foreach (LegacyDivision division in league.Divisions.OrderBy(x => x.Id))
                {
                    // Where keeps GetStanding's order inside each division, and divisions are
                    // listed by ascending Id.
                    AddTable(division.Name, ordered.Where(x => x.Division == division.Id).ToList());
                }
            }
            else
            {
                // Teams whose Conference is neither Eastern nor Western appear in no table.
                AddTable("EASTERN CONFERENCE", ordered.Where(x => x.Conference == (int)Conference.Eastern).ToList());
                AddTable("WESTERN CONFERENCE", ordered.Where(x => x.Conference == (int)Conference.Western).ToList());
            }
        }

        private void AddTable(string title, List<LegacyTeam> standing)
        {
            // An empty group adds no title or table.
            if (standing.Count == 0)
            {
                return;
            }
            List<string[]> informations = new List<string[]>();
            List<string[]> images = new List<string[]>();
            List<int> ids = new List<int>();
            for (int i = 0; i < standing.Count; i++)
            {
                TeamStats stats = standing[i].Stats as TeamStats;
                // Games back is measured against standing[0], the first team of this table, not of
                // the whole league. A team with 0 games shows "-".
                informations.Add(new string[] { (i + 1).ToString(), standing[i].ShortCity, stats.GamePlayed.ToString(), stats.Win.ToString(), stats.Loss.ToString(),
                    stats.FormattedPointPercentage, stats.GamePlayed == 0 ? "-" : stats.GetFormattedGamesBack(standing[0].Stats), stats.FormattedDifferential });
                images.Add(new string[] { "", Controller.GetTeamLogo(standing[i], ImageSize.Small), "", "", "", "", "", "" });
                ids.Add(standing[i].Id);
            }
            DataListView list = new DataListView(informations, new string[] { "#", "TEAM", "GP", "W", "L", "W%", "GB", "DIFF" }, Theme.RowColor, Theme.AlternateRowColor);
            int stat = Controller.GetListWidth(ListWidth.DoubleStat);
            list.Width = new int[] { stat, Controller.GetListWidth(ListWidth.Name), stat, stat, stat, stat, stat, stat };
            list.TextAlignment = new TextAlignment[] { TextAlignment.Center, TextAlignment.Start, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center };
            list.AddImages(images);
            list.SetId(ids);
            list.HeaderBackgroundColor = Controller.GetSecondaryColor(ActiveTeam);
            list.HeaderTextColor = Color.White;
            list.SetInformations(new List<string> { "Rank", "Team", "Games Played", "Wins", "Losses", "Points percentage", "Games back", "Point differential" });
            list.SetIsBounceEnabled(false);
            // The rank text minus one is the index into ids, so rank "1" opens the team stored
            // first.
            list.Press = (o) => Controller.Push(new TeamCard(SportLeague.Instance.GetTeam(list.GetId(Convert.ToInt32(((IOnClick)o).Text) - 1))));
            list.Build();
            stk.Children.Add(new Block() { Text = title });
            stk.Children.Add(list);
            GameControllerArray.AddListview(list);
        }

        public override void SetText()
        {
            Title = "Team Standing";
            Controller.SetTitle(Title);
        }

        public override void SetColors()
        {
            stk.BackgroundColor = Theme.ContentColor;
            badges.BackgroundColor = Theme.ContentColor;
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
