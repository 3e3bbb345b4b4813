/*
 * Builds a player statistics page that ranks players by points within a chosen competition
 * (season, playoffs or one of two international competitions) and shows them in a sortable,
 * filterable list. The constructor and both team-change handlers go through Constructor, which
 * picks the league and category, builds the list with SetStats and creates the filter sheet.
 * SetStats replaces Listview each time it runs, so SetGameController must run again afterwards to
 * bind controller input to the new list. A tap or long press on a row turns the row's rank back
 * into a player id and opens that player's card.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BasketballLegacyManager.Model;
using LegacyCore.Model;
using LegacyCore.Utils;
using BasketballLegacyManager.Utils;

using BLM21.Control;
using BLM21.Renderer;
using BLM21.Notifications;
using BLM21.Enumerable;
using BLM21.Visual;

using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace BLM21.View
{
    public partial class PlayerStats : HLMPage
    {
        /// <summary>
        /// Replaced on every SetStats call, so anything bound to the old instance has to be bound
        /// again.
        /// </summary>
        private DataListView Listview { get; set; }
        private FilterBottomSheet Filter { get; set; }

        /// <summary>
        /// Starting category passed to the constructor; team changes rebuild from it, which resets
        /// any category chosen in the filter.
        /// </summary>
        private int From { get; set; }
        /// <summary>
        /// True when the active league is NBA; SetStats reads that league's stats, and UFO
        /// otherwise.
        /// </summary>
        private bool MajorLeague { get; set; }
        /// <summary>
        /// Matches the first badge of the "Stat Mode" row: true shows per-game values, false shows
        /// totals.
        /// </summary>
        private bool PerGame { get; set; }
        /// <summary>
        /// Index into the seasons list built in SetFilter: 0 season, 1 playoffs, 2 and 3 the
        /// international season and playoffs.
        /// </summary>
        private int Category { get; set; }

        public PlayerStats(int from = 0, LegacyTeam team = null) : base(true)
        {
            PerGame = true;
            From = from;
            InitializeComponent();
            // PerGame is set before Constructor so the first SetStats builds per-game rows, and
            // SetGameController comes last because it needs the Listview that Constructor creates.
            Render();
            Constructor(from, team);
            SetGameController();
        }

        private void SetGameController()
        {
            // Binds controller buttons: X long-presses the focused row, the trigger clicks the
            // focused secondary label, and the left stick scrolls the list horizontally.
            GameControllerArray.ScrollView = Listview.ScrollView;

			GameControllerArray.AddListview(Listview, true);
			ButtonX = (() => {
				IGameController gameController = GameControllerArray.Get();
				if (gameController != null)
				{
					// An exact type comparison, so subclasses of RowItem are not handled here.
					if (gameController.GetType() == typeof(RowItem))
					{
						RowItem obj = gameController as RowItem;
						obj.OnLongClick();
					}
				}
			});
			Trigger = (left => {
				IGameController gameController = GameControllerArray.SecondaryGet();
				if (gameController != null)
				{
					if (gameController.GetType() == typeof(CustomLabel))
					{
						CustomLabel obj = gameController as CustomLabel;
						obj.OnClick();
					}
				}
			});
			LeftThumbStick = ((x, y) => {
				LayoutFactory.ScrollViewScrollX(Listview, listContainer, x);
			});
        }

        private void Constructor(int from, LegacyTeam team = null)
        {
            // Category is reset to the starting value, and category 0 opens filtered to the active
            // team.
            MajorLeague = SportLeague.Instance.ActiveLeague == LeagueId.NBA;
            Category = from;
            if (Category == 0)
            { 
                team = SportLeague.Instance.ActiveTeam;
            }
            SetStats();
            if(team != null)
            {
                // Rows carry no team id, so they are matched by the logo path that SetStats stores
                // in image column 1.
                Listview.FilterBy(x => x.Images[1] == Controller.GetTeamLogo(team, ImageSize.Small));
            }
            SetFilter();
        }

        private void SetFilter()
        {
            Filter = new FilterBottomSheet(Controller.GetPrimaryColor(UserTeam));
            List<string> teams = GetTeamString(GetTeamList(Category));
            string categoryId = "Category"; string teamDropDownName = "Team"; string positionName = "Position"; string statModeName = "Stat Mode";
            List<string> positions = LegacyCore.Utils.Enum<BasketballLegacyManager.Utils.Position>.ToStrings(false);
            positions.Insert(0, "ALL");
            List<string> mode = new List<string>() { "Per Game", "Total" };
            List<string> seasons = new List<string>() { "Season", "Playoffs", "World Juniors", "World Cup" };

            // Changing the category refills the team dropdown with that category's teams and
            // resets it to "ALL".
            Filter.AddDropDown(categoryId, seasons, seasons[Category], index => { Filter.GetDropDown(teamDropDownName); Filter.ReplaceDropDown(teamDropDownName, GetTeamString(GetTeamList(index)), "ALL"); });
            Filter.AddBadgeRow(statModeName, mode, 0);
            Filter.AddBadgeRow(positionName, positions, 0, new List<int[]>() { new int[] { 1, 2, 3, 4, 5 } });
            Filter.AddDropDown(teamDropDownName, teams, UserTeam.CityName);

            Filter.AddSearchBar();

            Filter.OnClear = () =>
            {
                Filter.GetDropDown(teamDropDownName).SetSelectedItem("ALL");
                Filter.GetSearchBar().Text = "";
                Filter.ClearBadge(positionName, 0);
                Filter.ClearBadge(statModeName, 0);
            };
            // Runs in two passes. If the category or stat mode changed, it rebuilds the list with
            // SetStats, passes itself as onCompletion and returns. The second call finds both
            // values unchanged and filters the new rows. Example: switching Season to Playoffs
            // with a team selected sets Category to 1 and rebuilds; the callback then applies the
            // team filter to the playoff rows.
            Filter.OnApply = () =>
            {
                var categoryFilter = Filter.GetDropDown(categoryId);
                var teamFilter = Filter.GetDropDown(teamDropDownName);
                var search = Filter.GetSearchBar();

                var badges = Filter.GetBadges(positionName);
                // True when the first badge, "Per Game", is active.
                var statMode = Filter.GetBadges(statModeName)[0].Active;

                int category = categoryFilter.SelectedIndex;
                if (category != Category)
                {
                    Category = category;
                    SetStats(true, Filter.OnApply);
                    return;
                }

                if (statMode != PerGame)
                {
                    PerGame = statMode;
                    SetStats(true, Filter.OnApply);
                    return;
                }

                List<Predicate<RowItem>> positionCriteria = new List<Predicate<RowItem>>();
                // The "ALL" badge at index 0 matches every row, so the other position badges are
                // ignored; otherwise each active badge adds a match on the POS column.
                if (badges[0].Active == true) { positionCriteria.Add(x => true); }
                else
                {
                    foreach (var badge in badges) { if (badge.Active == true) { positionCriteria.Add(x => x.Text[2] == badge.Text); } }
                }

                List<Predicate<RowItem>> teamCriteria = new List<Predicate<RowItem>>();
                // Subtracting 1 from the index skips the leading "ALL". The list is sorted by
                // CityName here so the index points to the same team that GetTeamString listed.
                if (teamFilter.SelectedItem == "ALL") { teamCriteria.Add(x => true); }
                else {
                    LegacyTeam teamFilterL = null;
                    if(category == 1 || category == 0)
                    teamFilterL = SportLeague.Instance.ActiveTeamList.OrderBy(x => x.CityName).ToList()[teamFilter.SelectedIndex - 1];
                    else teamFilterL = SportLeague.Instance.InternationalTeams.OrderBy(x => x.CityName).ToList()[teamFilter.SelectedIndex - 1];
                    teamCriteria.Add(x => x.Images[1] == Controller.GetTeamLogo(teamFilterL, ImageSize.Small)); }

                List<Predicate<RowItem>> searchCriteria = new List<Predicate<RowItem>>();
                // Case-insensitive substring match against the NAME column.
                if (!search.IsEmpty()) { searchCriteria.Add(x => x.Text[1].ToLower().Contains(search.Text.ToLower())); }
                else { searchCriteria.Add(x => true); }

                // Criteria within one list are joined with OR, and the three lists are joined with
                // AND.
                Listview.FilterBy(x =>
                    positionCriteria.Any(y => y(x)) &&
                    teamCriteria.Any(y => y(x)) &&
                    searchCriteria.Any(y => y(x))
                );
            };
        }

        /// <summary>
        /// "ALL" always comes first, followed by city names sorted alphabetically; OnApply's index
        /// offset depends on this order.
        /// </summary>
        private List<string> GetTeamString(List<LegacyTeam> teams)
        {
            List<string> l = new List<string>();
            l.Add("ALL");
            foreach(var team in teams.OrderBy(x => x.CityName))
            {
                l.Add(team.CityName);
            }
            return l;
        }

        private List<LegacyTeam> GetTeamList(int category)
        {
            // Season and playoffs both use the active league's teams, and the international
            // categories use the international teams.
            if(category == 0) { return SportLeague.Instance.ActiveTeamList; }
            else if(category == 1) { return SportLeague.Instance.ActiveTeamList; } else { return SportLeague.Instance.InternationalTeams; }
        }

        /// <summary>
        /// Keeps only players with at least one game in the current category, sorted by points in
        /// descending order, and numbers them from 1 in that order. The rows, images, ids and font
        /// lists are filled in step, so one index refers to the same player in each.
        /// </summary>
        private DataListView SetStats(bool onConfigurationChange = false, System.Action onCompletion = null)
        {
            List<string[]> list = new List<string[]>();
            List<string[]> imagesList = new List<string[]>();
            List<int> ids = new List<int>();

            string[] header = new string[] { "#", "NAME", "POS" }.AddRange(LayoutFactory.GetPlayerStatsHeader());
            var headerFont = LayoutFactory.GenerateFontAttributeArray(header.Length);
            // Only the sixth column is bold; every row shares this same array.
            headerFont[5] = FontAttributes.Bold;
            List<FontAttributes[]> fontAttributesList = new List<FontAttributes[]>();
            int rank = 1;

            List<Athlete> sortedAthletes = new List<Athlete>();
            bool forceRenderInternational = false;
            LeagueId league = MajorLeague ? LeagueId.NBA : LeagueId.UFO;

            if(Category == 0)
            {
                sortedAthletes = SportLeague.Instance.PlayerList.
                    Where(x => x.ThisYearStats(league) != null && x.ThisYearStats(league).GamePlayed > 0).
                    OrderByDescending(x => x.ThisYearStats(league).Points).ToList();
            }
            else if(Category == 1)
            {
                sortedAthletes = SportLeague.Instance.PlayerList.
                    Where(x => x.ThisYearStatsPlayoffs(league) != null && x.ThisYearStatsPlayoffs(league).GamePlayed > 0).
                    OrderByDescending(x => x.ThisYearStatsPlayoffs(league).Points).ToList();
            }else if(Category == 2)
            {
                forceRenderInternational = true;
				// International categories use the career entry for the current year whose type
				// matches, instead of a per-league accessor.
				sortedAthletes = SportLeague.Instance.PlayerList.
					Where(x => x.CareerStats.FirstOrDefault(y => y.Season == SportLeague.Instance.Year && y.Type == StatType.InternationalSeason) != null && x.CareerStats.FirstOrDefault(y => y.Season == SportLeague.Instance.Year && y.Type == StatType.InternationalSeason).GamePlayed > 0).
					OrderByDescending(x => x.CareerStats.FirstOrDefault(y => y.Season == SportLeague.Instance.Year && y.Type == StatType.InternationalSeason).Points).ToList();
			}
			else if (Category == 3)
			{
				forceRenderInternational = true;
				sortedAthletes = SportLeague.Instance.PlayerList.
					Where(x => x.CareerStats.FirstOrDefault(y => y.Season == SportLeague.Instance.Year && y.Type == StatType.InternationalPlayoffs) != null && x.CareerStats.FirstOrDefault(y => y.Season == SportLeague.Instance.Year && y.Type == StatType.InternationalPlayoffs).GamePlayed > 0).
					OrderByDescending(x => x.CareerStats.FirstOrDefault(y => y.Season == SportLeague.Instance.Year && y.Type == StatType.InternationalPlayoffs).Points).ToList();
			}
            foreach (var player in sortedAthletes)
            {
                BasketballLegacyManager.Model.PlayerStats stats = null;
                if (Category == 0) stats = player.ThisYearStats(league) as BasketballLegacyManager.Model.PlayerStats; 
                else if (Category == 1) stats = player.ThisYearStatsPlayoffs(league) as BasketballLegacyManager.Model.PlayerStats;
                else if (Category == 2) stats = player.CareerStats.FirstOrDefault(y => y.Season == SportLeague.Instance.Year && y.Type == StatType.InternationalSeason) as BasketballLegacyManager.Model.PlayerStats;
				else if (Category == 3) stats = player.CareerStats.FirstOrDefault(y => y.Season == SportLeague.Instance.Year && y.Type == StatType.InternationalPlayoffs) as BasketballLegacyManager.Model.PlayerStats;

				// Row layout is rank, short name and position, followed by the stat columns from
				// LayoutFactory in per-game or total form.
				list.Add(new string[] { rank.ToString(), player.ShortName, player.GetShortPositionString() }.AddRange(LayoutFactory.GetPlayerStatsStats(stats, PerGame)));
                // ids is indexed by rank minus 1, which is how LongPress and ListView_ItemTapped
                // find the player.
                ids.Add(player.Id);
                string img = "";

                // International rows show the nationality flag. Other rows show the team logo, or
                // the affiliate's logo when the active team is a minor team.
                if (forceRenderInternational)
                {
                    img = Controller.GetFlag(player.Nationality, ImageSize.Small);
                }
                else
                {
                    img = Controller.GetTeamLogo(ActiveTeam.IsMinor ? SportLeague.Instance.GetTeam(player.GetTeam().Affiliate) : player.GetTeam(), ImageSize.Small);
                }

                imagesList.Add(new string[] { "", img, "" }.AddRange(LayoutFactory.GetPlayerStatsImages()));
                rank += 1;
                fontAttributesList.Add(headerFont);
            }

            Listview = new DataListView(list, header, Theme.RowColor, Theme.AlternateRowColor, ListViewCachingStrategy.RecycleElement);
            Listview.Width = new int[] { Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.Name), Controller.GetListWidth(ListWidth.Position) }.AddRange(LayoutFactory.GetPlayerStatsWidth());
            Listview.TextAlignment = new TextAlignment[] { TextAlignment.Center, TextAlignment.Start, TextAlignment.Center }.AddRange(LayoutFactory.GetPlayerStatsTextAlignment());
            Listview.AddImages(imagesList);
            Listview.SetInformations(new string[] { "Rank", "Name", "Position" }.AddRange(LayoutFactory.GetPlayerStatsAbbreviations()));
            Listview.Press = ListView_ItemTapped;
            Listview.LongPress = LongPress;
            Listview.FontAttributes = fontAttributesList;
            Listview.SetId(ids);
            // Cleared on every rebuild so the previous list or the empty placeholder is removed.
            listContainer.Children.Clear();
            if (list.Count > 0)
            {
                listContainer.Children.Add(Listview);

                // A filter-driven rebuild runs on the main thread behind a waiting popup. It
                // rebinds the controller to the new Listview, and onCompletion runs after Build so
                // the second OnApply pass filters rows that exist.
                if (onConfigurationChange)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new WaitingNotification(""), true);
                        Listview.Build();
                        SetGameController();
                        // Header clicks sort columns 0–2 by number, short name and text;
                        // LayoutFactory wires the stat columns starting at index 3.
                        Listview.AddHeaderClick(()=> { Listview.OrderBy(Order.Number, 0); }, 0);
                        Listview.AddHeaderClick(()=> { Listview.OrderBy(Order.ShortName, 1); }, 1);
                        Listview.AddHeaderClick(()=> { Listview.OrderBy(Order.Text, 2); }, 2);
                        LayoutFactory.SetPlayerStatsOrderBy(Listview, 3);
                        onCompletion?.Invoke();
                        Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                    });
                }
                else
                {
                    Listview.Build();
                    Listview.AddHeaderClick(() => { Listview.OrderBy(Order.Number, 0); }, 0);
                    Listview.AddHeaderClick(() => { Listview.OrderBy(Order.ShortName, 1); }, 1);
                    Listview.AddHeaderClick(() => { Listview.OrderBy(Order.Text, 2); }, 2);
                    LayoutFactory.SetPlayerStatsOrderBy(Listview, 3);
                    onCompletion?.Invoke();
                }
            }
            else
            {
                // With no rows, only the placeholder is shown; the unattached Listview is still
                // configured and returned.
                LayoutFactory.GetNothingYet(listContainer, "Nothing yet!");
            }
            Listview.VerticalOptions = LayoutOptions.FillAndExpand;
            return Listview;
        }

        private void LongPress(object o)
        {
            // The clicked text is the rank column, which is converted to a player id through the
            // stored id list.
            int rank = Convert.ToInt32((o as IOnClick).Text);
            int id = Listview.GetId(rank - 1);
            Athlete player = SportLeague.Instance.GetPlayer(id);
            // Opens the same card as a tap with the condition reversed: a rookie card if the id is
            // a rookie, otherwise a player card.
            if (SportLeague.Instance.GetRookie(id) == null)
            {
                Controller.Push(new PlayerCard(player, true), true);
            }
            else
            {
                Controller.Push(new RookieCard(SportLeague.Instance.GetRookie(id)), true);
            }
        }

        private void ListView_ItemTapped(object o)
        {
            int rank = Convert.ToInt32((o as IOnClick).Text);
            int id = Listview.GetId(rank-1);
            Athlete player = SportLeague.Instance.GetPlayer(id);
            if (SportLeague.Instance.GetRookie(id) != null)
            {
                Controller.Push(new RookieCard(SportLeague.Instance.GetRookie(id)), true);
            }
            else
            {
                Controller.Push(new PlayerCard(player, true), true);
            }
        }

        public override void SetColors()
        {
            stk.BackgroundColor = Controller.Theme.ContentColor;
        }

        public override void SetText()
        {
            Title = "Stats";
            Controller.SetTitle(Title);
        }

        public override void SetImages()
        {
            Icon = "Icons/ic_playerstats.png";
        }

        public override void SetGestures()
        {
        }

        public override void SetToolbar()
        {
            InitToolbar();
            AddToolbarItem("Filter", "icfilter.png", async () => await Controller.PushNotification(Filter));
            // The League button appears only when minor leagues are enabled. During the off-season
            // it switches leagues within this page; otherwise it hands the change to the app.
            if (SportLeague.Instance.GameConfig.MinorLeague)
            {
                AddToolbarItem("League", "icrenew.png", async () => { if (!SportLeague.Instance.Today.OffSeason) { Controller.App.OnLeagueChanged(); } else { OnTeamChanged(!MajorLeague); } });
            }
        }


		public override void OnTeamChanged()
		{
			base.OnTeamChanged();
            // Rebuilds with the starting category, then rebinds the controller to the new
            // Listview.
            Constructor(From);
            SetGameController();
		}

        public void OnTeamChanged(bool major)
        {
            // ActiveLeague is set only for the duration of Constructor, which copies it into
            // MajorLeague, and is then put back to NBA. The page keeps the chosen league through
            // MajorLeague.
            if (major)
            {
                SportLeague.Instance.ActiveLeague = LeagueId.NBA;
            }
            else
            {
				SportLeague.Instance.ActiveLeague = LeagueId.UFO;
			}
			base.OnTeamChanged();
			Constructor(From);
            SetGameController();
            SportLeague.Instance.ActiveLeague = LeagueId.NBA;
        }
    }
}
