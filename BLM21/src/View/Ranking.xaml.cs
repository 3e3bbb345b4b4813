/*
 * Builds a rankings page of summary cards for league teams and players, each listing its top five
 * entries and opening a full sortable table when tapped. The constructor runs InitializeComponent,
 * Render and Build in that order. Build computes each ordered list from SportLeague.Instance and
 * passes it to CreateRanking together with the method that turns it into a DataListView. That
 * method runs only when the card or its button is clicked, and uses the same list object that
 * Build made. Every table bolds the user's team and maps a tapped rank back to an id through SetId
 * and GetId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LegacyCore.Utils;
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Renderer;
using BLM21.Visual;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LegacyCore.Model;
using Xamarin.Forms.Xaml.Diagnostics;
using System.Runtime.CompilerServices;

namespace BLM21.View
{
    using BasketballStats = BasketballLegacyManager.Model.TeamStats;

    public partial class Ranking : HLMPage
    {
        /// <summary>
        /// Build has to run after InitializeComponent, because it fills container and scrolls
        /// xLayout, and both come from the XAML that InitializeComponent loads.
        /// </summary>
        public Ranking() : base(true)
        {
            InitializeComponent();
            Render();
            Build();
        }

        /// <summary>
        /// Points controller navigation at xLayout and scrolls that view with the left thumbstick;
        /// only the y value is forwarded, so horizontal stick movement does nothing here.
        /// </summary>
        private void SetGameController()
        {
            GameControllerArray.ScrollView = xLayout;
            LeftThumbStick = (x, y) =>
            {
                LayoutFactory.ScrollViewScroll(xLayout, svstk, y);
            };
        }

        /// <summary>
        /// Adds the page's ranking cards in display order: three team cards, then three player
        /// cards. Each CreateRanking call also appends one GameControllerArray row, so controller
        /// rows follow the same order as the cards.
        /// </summary>
        private void Build()
        {
            // Children are cleared first so that the container holds only the headers and cards
            // added in this pass.
            container.Children.Clear();
            SetGameController();
            Block block = new Block { Text = "Teams" };

            container.Children.Add(block);

            // Teams are ordered by how many trophies they hold whose ShortDesc is "LC", and ties
            // are broken by Overall. For example, a team with 2 such trophies and Overall 80 ranks
            // above a team with 1 and Overall 90, and two teams with 1 each are ordered by
            // Overall.
            List<LegacyTeam> teams = SportLeague.Instance.TeamList.OrderByDescending(x => x.TrophyList.Count((y) => y.ShortDesc == "LC")).ThenByDescending(x => x.Overall).ToList();

            CreateRanking("Team Ranking", teams, SetTeamsRankingList);

            // All teams are kept for this ranking and the prospect one; the card shows five, but
            // the full table lists every team.
            teams = SportLeague.Instance.TeamList.OrderByDescending(x => x.GetTradingPower()).ToList();

            CreateRanking("Trading Power", teams, SetTeamsTradePowerRankingList);

            teams = SportLeague.Instance.TeamList.OrderByDescending(x => x.GetProspectPool()).ToList();

            CreateRanking("Prospect Pool", teams, SetTeamsProspectPoolRankingList);

            block = new Block { Text = "Players" };

            container.Children.Add(block);

            // Only rookies are ranked, by Value, capped at 50. With 80 rookies, the table shows
            // the best 50 and the card shows the top five of those.
            List<Athlete> athletes = SportLeague.Instance.PlayerList.
                Where(x => x.IsRookie).OrderByDescending(x => x.Value)
                .Take(50).ToList();

            CreateRanking("Prospect Ranking", athletes, SetProspectRanking);

            // Players with a non-null Trophy collection are included even when it is empty; they
            // sort by total trophy count, then by Overall, and the list is cut to 50.
            athletes = SportLeague.Instance.PlayerList.
                Where(x => x.Trophy != null).OrderByDescending(x => x.Trophy.Count)
                .ThenByDescending(x => x.Overall).Take(50).ToList();

            CreateRanking("Award Ranking", athletes, SetAwardRanking);

            // Expects TrophyManager to be the basketball TrophyManager. With any other type the as
            // cast gives null, and reading ShortDesc or Name below throws.
            LegacyTrophy trophies = (SportLeague.Instance.TrophyManager as BasketballLegacyManager.Model.TrophyManager).LegacyChampion;

            // Counts only trophies whose ShortDesc equals the LegacyChampion's ShortDesc, then
            // breaks ties by Overall, again capped at 50 players.
            athletes = SportLeague.Instance.PlayerList.
                Where(x => x.Trophy != null).OrderByDescending(x => x.Trophy.Count((y) => y.ShortDesc == trophies.ShortDesc))
                .ThenByDescending(x => x.Overall).Take(50).ToList();

            // The card title comes from the trophy's Name, so it changes with whatever that trophy
            // is called.
            CreateRanking(trophies.Name + " Ranking", athletes, SetCupRanking);

            // Controller focus is set only after every card row has been added by the
            // CreateRanking calls above.
            GameControllerArray.SetActive(0, 0);
        }

        /// <summary>
        /// Builds the full team table from teams already in rank order. items, images, ids and
        /// fonts are parallel lists, one entry per team in the same order, and each row array must
        /// have titles.Length cells.
        /// </summary>
        private DataListView SetTeamsRankingList(List<LegacyTeam> teams)
        {
            List<string[]> items = new List<string[]>();
            List<string[]> images = new List<string[]>();
            List<int> ids = new List<int>();
            // When SalaryCap is off, the CAP title is blank and its width below is 0, so the
            // column is hidden even though cap space is still written into each row.
            string[] titles = { "#", "TEAM", "STATUS", "OVR", "OFF", "DEF", "AGE", "CUP", SportLeague.Instance.GameConfig.SalaryCap ? "CAP" : "", "W", "L" };
            List<FontAttributes[]> fonts = new List<FontAttributes[]>();

            // count is the rank shown in column 0. The Press handlers read it back and subtract 1
            // to find the row's index in ids.
            int count = 1;

            // Expects the basketball TrophyManager, as in Build; its LegacyChampion supplies the
            // CUP column.
            BasketballLegacyManager.Model.TrophyManager trophies = SportLeague.Instance.TrophyManager as BasketballLegacyManager.Model.TrophyManager;

            foreach (LegacyTeam team in teams)
            {
                // Wins and losses are totals across every stats entry with games played plus the
                // current team.Stats. For example, past entries of 50-32 and 40-42 plus a current
                // 10-5 give 100 W and 79 L.
                List<LegacyStats> stats = team.StatsList.Where(x => x.GamePlayed > 0).ToList();
                int win = 0;
                int loss = 0;

                if (stats.Count > 0)
                {
                    // Each stats object is cast with as, so every entry must be a BasketballStats
                    // or the Win read throws.
                    win = stats.Sum(x => (x as BasketballStats).Win) + (team.Stats as BasketballStats).Win;
                    loss = stats.Sum(x => (x as BasketballStats).Loss) + (team.Stats as BasketballStats).Loss;
                }
                else
                {
                    win = (team.Stats as BasketballStats).Win;
                    loss = (team.Stats as BasketballStats).Loss;
                }

                // The eleven cells follow titles in order. CUP counts how many times team.Id
                // appears in LegacyChampion.WinnerList, so a team listed three times shows 3. The
                // leading space on City pads the name away from the logo cell.
                items.Add(new string[]{ count.ToString(), " " + team.City, team.Status.ToString(),team.FormattedOverall,
                    (team as BasketballLegacyManager.Model.Team).FormattedOffense.ToString() ,
                    (team as BasketballLegacyManager.Model.Team).FormattedDefense.ToString(),team.GetFormattedAverageAge(),
                    trophies.LegacyChampion.WinnerList.Count(x => x == team.Id).ToString(), Conv.ToString(team.CapSpace),win.ToString() ,loss.ToString() });
                // Only column 1 carries an image, the small team logo; the other ten entries are
                // empty so the array length matches the columns.
                images.Add(new string[] { "", Controller.GetTeamLogo(team, ImageSize.Small), "", "", "", "", "", "", "", "", "" });
                ids.Add(team.Id);
                // Every cell in the user's team row is bold; all other rows use no font
                // attributes.
                fonts.Add(LayoutFactory.GenerateFontAttributeArray(titles.Length, team.Id == UserTeam.Id ? FontAttributes.Bold : FontAttributes.None));
                count++;
            }

            DataListView listview = new DataListView(items, titles, Theme.RowColor, Theme.AlternateRowColor);

            // One width per column, in title order; the CAP slot becomes 0 when SalaryCap is off.
            listview.Width = new int[] { Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.Name),
            Controller.GetListWidth(ListWidth.Potential),Controller.GetListWidth(ListWidth.DoubleStat),
            Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.DoubleStat),
            Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.DoubleStat),SportLeague.Instance.GameConfig.SalaryCap ? Controller.GetListWidth(ListWidth.Contract) : 0,
            Controller.GetListWidth(ListWidth.TripleStat), Controller.GetListWidth(ListWidth.TripleStat)};

            listview.TextAlignment = new TextAlignment[] { TextAlignment.Center, TextAlignment.Start, TextAlignment.Start, TextAlignment.Center,TextAlignment.Center,
                TextAlignment.Center, TextAlignment.Center, TextAlignment.Center,TextAlignment.Center,TextAlignment.Center,TextAlignment.Center};

            listview.AddImages(images);

            listview.FontAttributes = fonts;

            // Provides one longer label per column, in the same order as titles.
            listview.SetInformations(new List<string>() { "Rank","Team", "Status" , "Overall", "Offense","Defense", "Average Age", "Cup", "Cap hit", "Wins", "Losses" });

            listview.HeaderBackgroundColor = Controller.GetSecondaryColor(UserTeam);

            listview.SetId(ids);
            // Takes the tapped object's Text as a 1-based rank. For example, Text "3" gives idx 2
            // and the third id, whose TeamCard is pushed. A Text that isn't a number makes
            // Convert.ToInt32 throw.
            listview.Press = (o) =>
            {
                Int32 idx = Convert.ToInt32((o as IOnClick).Text) - 1;
                int id = listview.GetId(idx);
                Controller.Push(new TeamCard(SportLeague.Instance.GetTeam(id)), true);
            };
            // A long press opens the same TeamCard as a normal press.
            listview.LongPress = (o) =>
            {
                Int32 idx = Convert.ToInt32((o as IOnClick).Text) - 1;
                int id = listview.GetId(idx);
                Controller.Push(new TeamCard(SportLeague.Instance.GetTeam(id)), true);
            };

            listview.Build();

            // Each header index gets an OrderBy whose comparison kind suits that column: Float for
            // average age, Salary for cap space, TeamStatus for status, Text for the city and
            // Number for the rest.
            listview.AddHeaderClick(() => listview.OrderBy(Order.Number, 0), 0);
            listview.AddHeaderClick(() => listview.OrderBy(Order.Text, 1), 1);
            listview.AddHeaderClick(() => listview.OrderBy(Order.TeamStatus, 2), 2);
            listview.AddHeaderClick(() => listview.OrderBy(Order.Number, 3), 3);
            listview.AddHeaderClick(() => listview.OrderBy(Order.Number, 4), 4);
            listview.AddHeaderClick(() => listview.OrderBy(Order.Number, 5), 5);
            listview.AddHeaderClick(() => listview.OrderBy(Order.Float, 6), 6);
            listview.AddHeaderClick(() => listview.OrderBy(Order.Number, 7), 7);
            listview.AddHeaderClick(() => listview.OrderBy(Order.Salary, 8), 8);
            listview.AddHeaderClick(() => listview.OrderBy(Order.Number, 9), 9);
            listview.AddHeaderClick(() => listview.OrderBy(Order.Number, 10), 10);

            return listview;

        }

        /// <summary>
        /// Builds the rookie table, with nine columns per row. The foreach casts each Athlete to
        /// Player, so any element of another type throws InvalidCastException.
        /// </summary>
        private DataListView SetProspectRanking(List<Athlete> players)
        {
            List<string[]> items = new List<string[]>();
            List<int> ids = new List<int>();
            List<string[]> images = new List<string[]>();

            string[] titles = { "#", "NAME", "POS", "TYPE", "AGE", "OVR", "POTENTIAL", "YL", "SALARY" };

            List<FontAttributes[]> fonts = new List<FontAttributes[]>();
            var texts = new List<Color[]>();
            List<PotentialView[]> potential = new List<PotentialView[]>();

            int count = 1;
            foreach (BasketballLegacyManager.Model.Player player in players)
            {
                // Cells follow titles in order. YL comes from GetLength and SALARY from GetSalary,
                // formatted by Conv.ToString.
                items.Add(new string[] { count.ToString(), " " + player.ShortName, player.Position.ToString(), player.PlayerType.ToString(),player.Age.ToString(), player.Overall.ToString(), player.Potential.ToString(), player.GetLength().ToString(), Conv.ToString(player.GetSalary())});
                // A PotentialView array is built for every row, but it is attached only when
                // DetailedList is on.
                potential.Add(LayoutFactory.GeneratePotentialViewArray(titles.Length, player, 6));
                ids.Add(player.Id);
                count++;
                images.Add(new string[] { "", Controller.GetTeamLogo(player.GetTeam(), ImageSize.Small), "", "", "", "" , "", "", "" });
                var attributes = LayoutFactory.GenerateFontAttributeArray(titles.Length, player.TeamId == UserTeam.Id ? FontAttributes.Bold : FontAttributes.None);

                // Without the detailed list, the POTENTIAL cell (index 6) is bold, and below it is
                // also colored by the player's Motivation, standing in for the potential view.
                if(!SportLeague.Instance.GameConfig.DetailedList)
                {
                    attributes[6] = FontAttributes.Bold;
                }
                fonts.Add(attributes);

                var colorArray = LayoutFactory.GenerateTextColorArray(titles.Length);

                // Only index 6 gets a motivation color; the other cells keep the colors from
                // GenerateTextColorArray.
                colorArray[6] = Controller.GetColor(player.Motivation);

                texts.Add(colorArray);
            }


            DataListView listView = new DataListView(items, titles, Theme.RowColor, Theme.AlternateRowColor);

            listView.Width = new int[] { Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.Name),
            Controller.GetListWidth(ListWidth.Position),Controller.GetListWidth(ListWidth.TripleStat), Controller.GetListWidth(ListWidth.DoubleStat),
            Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.Potential),Controller.GetListWidth(ListWidth.SingleStat),Controller.GetListWidth(ListWidth.Contract) };

            listView.TextAlignment = new TextAlignment[] { TextAlignment.Center, TextAlignment.Start, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center,
                TextAlignment.Center, TextAlignment.Center, TextAlignment.Center,TextAlignment.Center };

            // The two settings are exclusive: a detailed list gets potential views, and otherwise
            // the per-cell text colors are applied.
            if(SportLeague.Instance.GameConfig.DetailedList) listView.AddPotential(potential);
            else listView.TextColor = texts;

            listView.FontAttributes = fonts;

            listView.SetInformations(new List<string>() { "Rank","Name", "Position", "Type", "Age", "Overall", "Potential", "Years left","Salary" });

            listView.HeaderBackgroundColor = Controller.GetSecondaryColor(UserTeam);

            listView.SetId(ids);
            listView.Press = (o) =>
            {
                Int32 idx = Convert.ToInt32((o as IOnClick).Text) - 1;
                int id = listView.GetId(idx);
                // The extra true is passed to PlayerCard by both Press and LongPress, so the two
                // gestures open the same card.
                Controller.Push(new PlayerCard(SportLeague.Instance.GetPlayer(id), true), true);
            };
            listView.LongPress = (o) =>
            {
                Int32 idx = Convert.ToInt32((o as IOnClick).Text) - 1;
                int id = listView.GetId(idx);
                Controller.Push(new PlayerCard(SportLeague.Instance.GetPlayer(id), true), true);
            };
            listView.AddImages(images);
            listView.Build();

            listView.AddHeaderClick(() => listView.OrderBy(Order.Number, 0), 0);
            // Name sorts by ShortName, position and type sort as text, and potential uses its own
            // Potential comparison.
            listView.AddHeaderClick(() => listView.OrderBy(Order.ShortName, 1), 1);
            listView.AddHeaderClick(() => listView.OrderBy(Order.Text, 2), 2);
            listView.AddHeaderClick(() => listView.OrderBy(Order.Text, 3), 3);
            listView.AddHeaderClick(() => listView.OrderBy(Order.Number, 4), 4);
            listView.AddHeaderClick(() => listView.OrderBy(Order.Number, 5), 5);
            listView.AddHeaderClick(() => listView.OrderBy(Order.Potential, 6), 6);
            listView.AddHeaderClick(() => listView.OrderBy(Order.Number, 7), 7);
            listView.AddHeaderClick(() => listView.OrderBy(Order.Salary, 8), 8);

            return listView;
        }

        /// <summary>
        /// Builds the award table with seven columns. AWD is the total trophy count, the same key
        /// Build sorts by, so the ranks and the column agree.
        /// </summary>
        private DataListView SetAwardRanking(List<Athlete> players)
        {
            List<string[]> items = new List<string[]>();
            List<int> ids = new List<int>();
            List<string[]> images = new List<string[]>();
            string[] titles = { "#", "NAME", "POS", "TYPE", "AGE", "OVR", "AWD" };
            List<FontAttributes[]> fonts = new List<FontAttributes[]>();

            int count = 1;

            foreach (Athlete player in players)
            {
                // Position and type use the short string forms here, unlike the enum ToString used
                // in the prospect table.
                items.Add(new string[] { count.ToString(), " " + player.ShortName, player.GetShortPositionString(), player.GetShortPlayerTypeString(), player.Age.ToString(), player.Overall.ToString(), player.Trophy.Count().ToString()});
                ids.Add(player.Id);
                count++;
                fonts.Add(LayoutFactory.GenerateFontAttributeArray(titles.Length, player.TeamId == UserTeam.Id ? FontAttributes.Bold : FontAttributes.None));
                // The logo comes from the player's current team through GetTeam, in column 1 only.
                images.Add(new string[] { "", Controller.GetTeamLogo(player.GetTeam(), ImageSize.Small), "", "", "", "" , ""});
            }
            DataListView listView = new DataListView(items, titles, Theme.RowColor, Theme.AlternateRowColor);

            listView.Width = new int[] { Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.Name),
            Controller.GetListWidth(ListWidth.Position),Controller.GetListWidth(ListWidth.TripleStat), Controller.GetListWidth(ListWidth.DoubleStat),
            Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.DoubleStat) };

            listView.TextAlignment = new TextAlignment[] { TextAlignment.Center, TextAlignment.Start, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center,
                TextAlignment.Center, TextAlignment.Center};

            listView.FontAttributes = fonts;

            listView.SetInformations(new List<string>() { "Rank","Name", "Position", "Type", "Age", "Overall",  "Awards" });

            listView.HeaderBackgroundColor = Controller.GetSecondaryColor(UserTeam);

            listView.SetId(ids);
            listView.Press = (o) =>
            {
                Int32 idx = Convert.ToInt32((o as IOnClick).Text) - 1;
                int id = listView.GetId(idx);
                Controller.Push(new PlayerCard(SportLeague.Instance.GetPlayer(id), true), true);
            };
            listView.LongPress = (o) =>
            {
                Int32 idx = Convert.ToInt32((o as IOnClick).Text) - 1;
                int id = listView.GetId(idx);
                Controller.Push(new PlayerCard(SportLeague.Instance.GetPlayer(id), true), true);
            };
            listView.AddImages(images);
            listView.Build();

            listView.AddHeaderClick(() => listView.OrderBy(Order.Number, 0), 0);
            listView.AddHeaderClick(() => listView.OrderBy(Order.ShortName, 1), 1);
            listView.AddHeaderClick(() => listView.OrderBy(Order.Text, 2), 2);
            listView.AddHeaderClick(() => listView.OrderBy(Order.Text, 3), 3);
            listView.AddHeaderClick(() => listView.OrderBy(Order.Number, 4), 4);
            listView.AddHeaderClick(() => listView.OrderBy(Order.Number, 5), 5);
            listView.AddHeaderClick(() => listView.OrderBy(Order.Number, 6), 6);

            return listView;
        }

        /// <summary>
        /// Builds the cup table with seven columns. The CUP cell counts the player's trophies whose
        /// ShortDesc is "LC".
        /// </summary>
        private DataListView SetCupRanking(List<Athlete> players)
        {
            List<string[]> items = new List<string[]>();
            List<int> ids = new List<int>();
            List<string[]> images = new List<string[]>();
            string[] titles = { "#", "NAME", "POS", "TYPE", "AGE", "OVR", "CUP" };
            List<FontAttributes[]> fonts = new List<FontAttributes[]>();

            int count = 1;

            foreach (Athlete player in players)
            {
                // Trophy is non-null for every player passed in, because Build filtered out null
                // collections before calling this.
                items.Add(new string[] { count.ToString(), " " + player.ShortName, player.GetShortPositionString(), player.GetShortPlayerTypeString(), player.Age.ToString(), player.Overall.ToString(),
                    player.Trophy.Count(x => x.ShortDesc == "LC").ToString() });
                ids.Add(player.Id);
                count++;
                fonts.Add(LayoutFactory.GenerateFontAttributeArray(titles.Length, player.TeamId == UserTeam.Id ? FontAttributes.Bold : FontAttributes.None));
                images.Add(new string[] { "", Controller.GetTeamLogo(player.GetTeam(), ImageSize.Small) , "", "", "", "", ""});
            }
            DataListView listView = new DataListView(items, titles, Theme.RowColor, Theme.AlternateRowColor);

            listView.Width = new int[] { Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.Name),
            Controller.GetListWidth(ListWidth.Position),Controller.GetListWidth(ListWidth.TripleStat), Controller.GetListWidth(ListWidth.DoubleStat),
            Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.DoubleStat) };

            listView.TextAlignment = new TextAlignment[] { TextAlignment.Center, TextAlignment.Start, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center,
                TextAlignment.Center, TextAlignment.Center };

            listView.FontAttributes = fonts;

            listView.SetInformations(new List<string>() { "Rank","Name", "Position", "Type", "Age", "Overall",  "Cup" });

            listView.HeaderBackgroundColor = Controller.GetSecondaryColor(UserTeam);

            listView.SetId(ids);
            listView.Press = (o) =>
            {
                Int32 idx = Convert.ToInt32((o as IOnClick).Text) - 1;
                int id = listView.GetId(idx);
                Controller.Push(new PlayerCard(SportLeague.Instance.GetPlayer(id), true), true);
            };
            listView.LongPress = (o) =>
            {
                Int32 idx = Convert.ToInt32((o as IOnClick).Text) - 1;
                int id = listView.GetId(idx);
                Controller.Push(new PlayerCard(SportLeague.Instance.GetPlayer(id), true), true);
            };
            listView.AddImages(images);
            listView.Build();

            listView.AddHeaderClick(() => listView.OrderBy(Order.Number, 0), 0);
            listView.AddHeaderClick(() => listView.OrderBy(Order.ShortName, 1), 1);
            listView.AddHeaderClick(() => listView.OrderBy(Order.Text, 2), 2);
            listView.AddHeaderClick(() => listView.OrderBy(Order.Text, 3), 3);
            listView.AddHeaderClick(() => listView.OrderBy(Order.Number, 4), 4);
            listView.AddHeaderClick(() => listView.OrderBy(Order.Number, 5), 5);
            listView.AddHeaderClick(() => listView.OrderBy(Order.Number, 6), 6);

            return listView;
        }

        /// <summary>
        /// Builds a four-column trading power table. POWER shows GetTradingPower, the same value
        /// Build sorts by, so rank 1 holds the highest power.
        /// </summary>
        private DataListView SetTeamsTradePowerRankingList(List<LegacyTeam> teams)
        {
            List<string[]> items = new List<string[]>();
            List<string[]> images = new List<string[]>();
            List<int> ids = new List<int>();
            string[] titles = { "#", "TEAM", "STATUS", "POWER" };
            List<FontAttributes[]> fonts = new List<FontAttributes[]>();

            int count = 1;

            // The foreach casts each LegacyTeam to the basketball Team, so any element of another
            // type throws.
            foreach (BasketballLegacyManager.Model.Team team in teams)
            {
                items.Add(new string[] { count.ToString(), " " + team.City, team.Status.ToString(), team.GetTradingPower().ToString()});
                ids.Add(team.Id);
                images.Add(new string[] { "", Controller.GetTeamLogo(team, ImageSize.Small), "", "" });
                fonts.Add(LayoutFactory.GenerateFontAttributeArray(titles.Length, team.Id == UserTeam.Id ? FontAttributes.Bold : FontAttributes.None));
                count++;
            }

            DataListView listview = new DataListView(items, titles, Theme.RowColor, Theme.AlternateRowColor);

            // Six is the width kind used for the POWER column.
            listview.Width = new int[] { Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.Name),
            Controller.GetListWidth(ListWidth.Potential), Controller.GetListWidth(ListWidth.Six) };

            listview.TextAlignment = new TextAlignment[] { TextAlignment.Center, TextAlignment.Start, TextAlignment.Start, TextAlignment.Center };

            listview.AddImages(images);

            listview.FontAttributes = fonts;

            listview.HeaderBackgroundColor = Controller.GetSecondaryColor(UserTeam);

            listview.SetId(ids);
            listview.Press = (o) =>
            {
                Int32 idx = Convert.ToInt32((o as IOnClick).Text) - 1;
                int id = listview.GetId(idx);
                Controller.Push(new TeamCard(SportLeague.Instance.GetTeam(id)), true);
            };
            listview.LongPress = (o) =>
            {
                Int32 idx = Convert.ToInt32((o as IOnClick).Text) - 1;
                int id = listview.GetId(idx);
                Controller.Push(new TeamCard(SportLeague.Instance.GetTeam(id)), true);
            };

            listview.Build();

            listview.AddHeaderClick(() => listview.OrderBy(Order.Number, 0), 0);
            listview.AddHeaderClick(() => listview.OrderBy(Order.Text, 1), 1);
            listview.AddHeaderClick(() => listview.OrderBy(Order.TeamStatus, 2), 2);
            listview.AddHeaderClick(() => listview.OrderBy(Order.Number, 3), 3);


            return listview;
        }

        /// <summary>
        /// Builds a table that names each team's top three prospects. Rows keep the order Build
        /// produced from GetProspectPool, while the names are picked here by Value from a separate
        /// filter.
        /// </summary>
        private DataListView SetTeamsProspectPoolRankingList(List<LegacyTeam> teams)
        {
            List<string[]> items = new List<string[]>();
            List<string[]> images = new List<string[]>();
            List<int> ids = new List<int>();
            string[] titles = { "#", "TEAM", "STATUS", "#1", "#2", "#3" };
            List<FontAttributes[]> fonts = new List<FontAttributes[]>();

            int count = 1;

            List<Athlete> prospects = new List<Athlete>();
            prospects.AddRange(SportLeague.Instance.PlayerList.Where(x => !x.AutoGenerated && x.IsRookie));

            foreach (BasketballLegacyManager.Model.Team team in teams)

            {
                // A team's prospects are sorted by Value, best first, and kept to ten, of which
                // the first three are shown.
                List<Athlete> teamProsp = prospects.Where(x => x.TeamId == team.Id).OrderByDescending(x => x.Value).Take(10).ToList();
                fonts.Add(LayoutFactory.GenerateFontAttributeArray(titles.Length, team.Id == UserTeam.Id ? FontAttributes.Bold : FontAttributes.None));
                // Missing slots read "None". For example, a team with one prospect shows that
                // name, then "None", "None".
                string[] texts = { teamProsp.Count > 0 ? teamProsp[0].ShortName : "None",
                    teamProsp.Count > 1 ? teamProsp[1].ShortName : "None",
                    teamProsp.Count > 2 ? teamProsp[2].ShortName : "None" };
                items.Add(new string[] { count.ToString(), " " + team.City, team.Status.ToString(),
                    texts[0], texts[1], texts[2]});
                ids.Add(team.Id);
                images.Add(new string[] { "", Controller.GetTeamLogo(team, ImageSize.Small), "", "", "", "" });
                count++;
            }

            DataListView listview = new DataListView(items, titles, Theme.RowColor, Theme.AlternateRowColor);

            listview.Width = new int[] { Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.Name),
            Controller.GetListWidth(ListWidth.Potential), Controller.GetListWidth(ListWidth.Name), Controller.GetListWidth(ListWidth.Name), Controller.GetListWidth(ListWidth.Name) };

            listview.TextAlignment = new TextAlignment[] { TextAlignment.Center, TextAlignment.Start, TextAlignment.Start, TextAlignment.Start, TextAlignment.Start, TextAlignment.Start };

            listview.FontAttributes = fonts;

            listview.AddImages(images);

            listview.HeaderBackgroundColor = Controller.GetSecondaryColor(UserTeam);

            listview.SetId(ids);
            listview.Press = (o) =>
            {
                Int32 idx = Convert.ToInt32((o as IOnClick).Text) - 1;
                int id = listview.GetId(idx);
                Controller.Push(new TeamCard(SportLeague.Instance.GetTeam(id)), true);
            };
            listview.LongPress = (o) =>
            {
                Int32 idx = Convert.ToInt32((o as IOnClick).Text) - 1;
                int id = listview.GetId(idx);
                Controller.Push(new TeamCard(SportLeague.Instance.GetTeam(id)), true);
            };

            listview.Build();

            listview.AddHeaderClick(() => listview.OrderBy(Order.Number, 0), 0);
            listview.AddHeaderClick(() => listview.OrderBy(Order.Text, 1), 1);
            listview.AddHeaderClick(() => listview.OrderBy(Order.TeamStatus, 2), 2);
            // The three prospect columns sort by ShortName, since they hold player names.
            listview.AddHeaderClick(() => listview.OrderBy(Order.ShortName, 3), 3);
            listview.AddHeaderClick(() => listview.OrderBy(Order.ShortName, 4), 4);
            listview.AddHeaderClick(() => listview.OrderBy(Order.ShortName, 5), 5);

            return listview;
        }

        /// <summary>
        /// Turns players into card rows of rank, team logo and ShortName. The rank starts at 1 and
        /// follows list order.
        /// </summary>
        private List<string[]> GetItemFromPlayers(List<Athlete> players)
        {
            List<string[]> result = new List<string[]>();

            int count = 1;

            foreach(BasketballLegacyManager.Model.Player player in players)
            {
                result.Add(new string[] { count.ToString(), Controller.GetTeamLogo(player.GetTeam(), ImageSize.Small), player.ShortName });
                count++;
            }

            return result;
        }

        /// <summary>
        /// The team overload fills the same three fields, using CityName where the full tables use
        /// City.
        /// </summary>
        private List<string[]> GetItemFromPlayers(List<LegacyTeam> teams)
        {
            List<string[]> result = new List<string[]>();

            int count = 1;

            foreach (BasketballLegacyManager.Model.Team team in teams)
            {
                result.Add(new string[] { count.ToString(), Controller.GetTeamLogo(team, ImageSize.Small), team.CityName });
                count++;
            }

            return result;
        }

        /// <summary>
        /// Adds one summary card and one controller row for a team ranking. The card lists at most
        /// the first five teams, fewer if the list is shorter. The full table is built only when
        /// the card or its button is clicked.
        /// </summary>
        private void CreateRanking(string title, List<LegacyTeam> teams, Func<List<LegacyTeam>, DataListView> listConfiguration)
        {
            SimpleCardItem card = new SimpleCardItem { DescVisible = false, Title = title, ButtonVisible = true};
            foreach (string[] item in GetItemFromPlayers(teams.Take(5).ToList()))
            {
                card.AddItem(item[0], item[1], item[2]);
            }

            // Each click calls listConfiguration again, so every open builds a new DataListView
            // and GenericView from the teams list captured here.
            Action onClick = () =>
            {
                GenericView genericView = new GenericView(title, listConfiguration(teams),false);
                genericView.Build();
                Controller.Push(genericView, true);
            };

            // The card's button and its own OnClick both run the same action, so either opens the
            // same table.
            card.GetButton().Clicked += (sender, e) =>
            {
                onClick?.Invoke();
            };

            container.Children.Add(card);
            card.OnClick = () =>
            {
                onClick?.Invoke();
            };

            // The card gets its own controller row, so rows follow the order in which Build calls
            // CreateRanking.
            GameControllerArray.AddRow(new List<IGameController> { card });
        }

        /// <summary>
        /// Player version of the method above: it shows the first five players, builds the table on
        /// each click and adds one controller row.
        /// </summary>
        private void CreateRanking(string title , List<Athlete> players, Func<List<Athlete> ,DataListView> listConfiguration)
        {
            SimpleCardItem card = new SimpleCardItem { DescVisible = false, Title = title, ButtonVisible = true };
            foreach (string[] item in GetItemFromPlayers(players.Take(5).ToList()))
            {
                card.AddItem(item[0],item[1], item[2]);
            }

            Action onClick = () =>
            {
                // The title passed to GenericView is the card title, so the opened table carries
                // the same heading.
                GenericView genericView = new GenericView(title, listConfiguration(players), false);
                genericView.Build();
                Controller.Push(genericView, true);
            };

            card.GetButton().Clicked += (sender, e) =>
            {
                onClick?.Invoke();
            };

            container.Children.Add(card);
            card.OnClick = () =>
            {
                onClick?.Invoke();
            };

            GameControllerArray.AddRow(new List<IGameController> {  card });
        }

        /// <summary>
        /// Only xLayout's background is themed; the cards and tables take their colors from Theme
        /// when they are built.
        /// </summary>
        public override void SetColors()
        {
            xLayout.BackgroundColor = Theme.ContentColor;
        }

        public override void SetText()
        {
            // The page Title is set first and then handed to Controller, so both show "Rankings".
            Title = "Rankings";
            Controller.SetTitle(Title);
        }

        /// <summary>
        /// No images are set here; team logos come from Controller.GetTeamLogo inside the cards and
        /// tables.
        /// </summary>
        public override void SetImages()
        {
           
        }

        /// <summary>
        /// No gestures are added at page level; taps are handled by each card's OnClick and each
        /// table's Press and LongPress.
        /// </summary>
        public override void SetGestures()
        {
        }

        /// <summary>
        /// No toolbar items are added for this page.
        /// </summary>
        public override void SetToolbar()
        {
        }
    }
}
