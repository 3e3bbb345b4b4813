/*
 * Ranks players by one career total, taken from the record name the Records page passes in.
 * Constructor splits off a "Playoffs " prefix and looks the name up in Totals. It then gathers
 * rows from active players' stat lines and, unless Active is set, from retired players. The rows
 * are sorted by total, cut to 50 and shown in a DataListView whose press opens a PlayerCard.
 * Unknown names and empty results show the "Nothing yet!" placeholder instead.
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
    /// The full list of one record from Records, with the same active-only, position and team
    /// filters as the Records page (-1 for all teams, position 0 for all): the 50 best career
    /// totals in the major league, active and retired players together.
    /// </summary>
    public class RecordList : HLMPage
    {
        private StackLayout stk;
        private string Record { get; set; }
        private bool Active { get; set; }
        private int SelectedPosition { get; set; }
        private int SelectedTeam { get; set; }

        /// <summary>
        /// Each record's total for an active player's stats lines and for a retired player.
        /// "Playoffs " before a name gives the same record over the playoffs.
        /// </summary>
        private static readonly Dictionary<string, (Func<BasketballLegacyManager.Model.PlayerStats, int> player, Func<Retired, bool, int, int> retired)> Totals = new Dictionary<string, (Func<BasketballLegacyManager.Model.PlayerStats, int>, Func<Retired, bool, int, int>)>
        {
            { "Games Played", (x => x.GamePlayed, (r, p, t) => r.GetGamesPlayed(p, t)) },
            { "Points", (x => x.Points, (r, p, t) => r.GetPoints(p, t)) },
            { "Field Goals", (x => x.FieldGoals, (r, p, t) => r.GetFieldGoals(p, t)) },
            { "Three Field Goals", (x => x.ThreeFieldGoals, (r, p, t) => r.GetThreeFieldGoals(p, t)) },
            { "Free Throws", (x => x.FreeThrows, (r, p, t) => r.GetFreeThrows(p, t)) },
            { "Minutes", (x => x.Minutes, (r, p, t) => r.GetMinutes(p, t)) },
            { "Plus/Minus", (x => x.PlusMinus, (r, p, t) => r.GetPlusMinus(p, t)) },
            { "Assists", (x => x.Assists, (r, p, t) => r.GetAssists(p, t)) },
            { "Offensive Rebounds", (x => x.OffensiveRebounds, (r, p, t) => r.GetOffensiveRebounds(p, t)) },
            { "Defensive Rebounds", (x => x.DefensiveRebounds, (r, p, t) => r.GetDefensiveRebounds(p, t)) },
            { "Steals", (x => x.Steals, (r, p, t) => r.GetSteals(p, t)) },
            { "Blocks", (x => x.Blocks, (r, p, t) => r.GetBlocks(p, t)) },
        };

        public RecordList(string record, bool active, int selectedPosition, int selectedTeam) : base(true)
        {
            Record = record;
            Active = active;
            SelectedPosition = selectedPosition;
            SelectedTeam = selectedTeam;
            Constructor();
        }

        private void Constructor()
        {
            stk = new StackLayout() { Orientation = StackOrientation.Vertical, Spacing = 0 };
            Content = stk;
            Render();
            // "Playoffs Points" gives playoffs true and name "Points". A name missing from Totals,
            // such as "Rebounds", takes the placeholder path.
            bool playoffs = Record.StartsWith("Playoffs ");
            string name = playoffs ? Record.Substring("Playoffs ".Length) : Record;
            if (!Totals.ContainsKey(name))
            {
                LayoutFactory.GetNothingYet(stk, "Nothing yet!");
                return;
            }
            (Func<BasketballLegacyManager.Model.PlayerStats, int> player, Func<Retired, bool, int, int> retired) total = Totals[name];
            StatType type = playoffs ? StatType.Playoffs : StatType.Regular;
            // SelectedPosition is a 1-based index into the enum's list, and 0 means every
            // position. For example, 2 keeps only players whose position equals (int)positions[1].
            List<BasketballLegacyManager.Utils.Position> positions = LegacyCore.Utils.Enum<BasketballLegacyManager.Utils.Position>.ToList();
            bool eligible(int position) => SelectedPosition == 0 || (int)positions[SelectedPosition - 1] == position;

            // Rows of id, name, team (-1 for a retired player), games and the total.
            List<(int id, string name, int team, int games, int total)> rows = new List<(int, string, int, int, int)>();
            foreach (Athlete athlete in SportLeague.Instance.PlayerList.Where(x => eligible(x.GetPosition())))
            {
                // Only stat lines of the chosen type in LeagueId.Regular are kept, and from one
                // team when SelectedTeam is not -1. OfType drops any line that is not a
                // BasketballLegacyManager PlayerStats.
                List<BasketballLegacyManager.Model.PlayerStats> stats = athlete.CareerStats.Where(x => x.Type == type && x.League == LeagueId.Regular && (SelectedTeam == -1 || x.Team == SelectedTeam)).OfType<BasketballLegacyManager.Model.PlayerStats>().ToList();
                // A player with no games under these filters is left out, even when other lines of
                // theirs exist.
                if (stats.Sum(x => x.GamePlayed) > 0)
                {
                    // athlete.TeamId is the current team, used only for the logo column.
                    rows.Add((athlete.Id, athlete.FullName, athlete.TeamId, stats.Sum(x => x.GamePlayed), stats.Sum(total.player)));
                }
            }
            if (!Active)
            {
                // Retired players are only added when Active is false. The playoffs flag and
                // SelectedTeam, -1 included, go straight to the Retired getters.
                foreach (Retired retired in SportLeague.Instance.RetiredList.OfType<Retired>().Where(x => eligible(x.Position) && (SelectedTeam == -1 || x.PlayedFor(SelectedTeam))))
                {
                    if (retired.GetGamesPlayed(playoffs, SelectedTeam) > 0)
                    {
                        rows.Add((retired.Id, retired.Firstname + " " + retired.Lastname, -1, retired.GetGamesPlayed(playoffs, SelectedTeam), total.retired(retired, playoffs, SelectedTeam)));
                    }
                }
            }
            // OrderByDescending is a stable sort, so on equal totals active players keep their
            // place ahead of retired ones.
            rows = rows.OrderByDescending(x => x.total).Take(50).ToList();
            if (rows.Count == 0)
            {
                LayoutFactory.GetNothingYet(stk, "Nothing yet!");
                return;
            }

            // The rank text in the first column is what the Press handler parses back to a row
            // index.
            List<string[]> informations = rows.Select((x, i) => new string[] { (i + 1).ToString(), "", x.name, x.games.ToString(), x.total.ToString() }).ToList();
            List<string[]> images = rows.Select(x => new string[] { "", Controller.GetTeamLogo(SportLeague.Instance.GetTeam(x.team), ImageSize.Small, false), "", "", "" }).ToList();
            DataListView list = new DataListView(informations, new string[] { "#", "", "NAME", "GP", "TOT" }, Theme.RowColor, Theme.AlternateRowColor);
            int stat = Controller.GetListWidth(ListWidth.DoubleStat);
            list.Width = new int[] { stat, stat, Controller.GetListWidth(ListWidth.Name), stat, stat };
            list.TextAlignment = new TextAlignment[] { TextAlignment.Center, TextAlignment.Center, TextAlignment.Start, TextAlignment.Center, TextAlignment.Center };
            list.AddImages(images);
            // Ids follow row order, so rank "3" maps to GetId(2).
            list.SetId(rows.Select(x => x.id).ToList());
            list.HeaderBackgroundColor = Controller.GetSecondaryColor(ActiveTeam);
            list.HeaderTextColor = Color.White;
            list.SetInformations(new List<string> { "Rank", "Team", "Name", "Games played", Record });
            list.Press = (o) =>
            {
                // A PlayerCard only opens when GetPlayer returns a player for the row's id.
                Athlete athlete = SportLeague.Instance.GetPlayer(list.GetId(Convert.ToInt32(((IOnClick)o).Text) - 1));
                if (athlete != null)
                {
                    Controller.Push(new PlayerCard(athlete));
                }
            };
            list.Build();
            stk.Children.Add(list);
            GameControllerArray.AddListview(list);
        }

        public override void SetText()
        {
            // The title keeps the full record text, "Playoffs " prefix included.
            Title = Record;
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
