/*
 * Builds the trade-block side of the trade page and sums up the two sides of a pending trade.
 * SetTradeBlock draws one team's on-the-block and untradeable players as DataListViews, with
 * SetTradeBlockPlayer building each list. It also records that team in TeamBlock and, for teams
 * other than UserTeam, in TeamBottom. SetInfo then uses TeamTop, TeamBottom,
 * PlayersTop/PlayersBottom and the trade cards' retention values to estimate each side's cap room
 * and contract count. The page keeps a TradeFinder flag so that tapping a block player closes an
 * open trade-finder list first, and OnAppearing rebuilds the block whenever ActivePage is 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BLM21.Control;
using BLM21.Renderer;
using BLM21.Visual;
using LegacyCore.Model;
using LegacyCore.Utils;
using Xamarin.Forms;

namespace BLM21.View
{
	public partial class Trade : HLMPage
	{
		/// <summary>
		/// TeamBottom must be set, because its Id is read for every team; the result is sorted by
		/// City.
		/// </summary>
		private List<LegacyTeam> GetTeamsWithoutBottom()
		{
			return Teams.Where(x => x.Id != TeamBottom.Id).OrderBy(x => x.City).ToList();
		}

		/// <summary>
		/// Needs both TeamTop and TeamBottom to be set, and excludes both of them.
		/// </summary>
		private List<LegacyTeam> GetTeamsWithoutTopAndBottom()
		{
			return Teams.Where(x => x.Id != TeamBottom.Id && x.Id != TeamTop.Id).OrderBy(x => x.City).ToList();
		}

		/// <summary>
		/// Does nothing when the page was opened from a roster or when either trade side is unset.
		/// </summary>
		public void SetInfo()
        {
			if (IsFromRoster == false && TeamTop != null && TeamBottom != null)
            {
				// Counts contracts after the trade: the team's contracts, minus the contracted
				// players it sends, plus the contracted players it receives. For example, 20 − 2 +
				// 1 = 19. Null slots and players without a Contract are not counted.
				int topTeamEmptyRosterSpot = TeamTop.NumberContract(false) - PlayersTop.Count(x => x != null && x.Contract != null) + PlayersBottom.Count(x => x != null && x.Contract != null);
				int bottomTeamEmptyRosterSpot = TeamBottom.NumberContract(false) - PlayersBottom.Count(x => x != null && x.Contract != null) + PlayersTop.Count(x => x != null && x.Contract != null);

				// Each retention list holds one value per trade card, in card order, to line up
				// with the player lists passed below.
				List<float> retainAmountTop = GetRetainAmount(true);
				List<float> retainAmountBottom = GetRetainAmount(false);
				// The incoming players and their retentions come first and the outgoing ones
				// second. A negative leftover means the estimate exceeds SoftSalaryCap.
				int topLeftOver = SportLeague.Instance.SoftSalaryCap - TeamTop.LineUp.RosterSalaryEstimation(PlayersBottom, PlayersTop, retainAmountBottom, retainAmountTop);
				int bottomLeftOver = SportLeague.Instance.SoftSalaryCap - TeamBottom.LineUp.RosterSalaryEstimation(PlayersTop, PlayersBottom, retainAmountTop, retainAmountBottom);

				topTeamTrade.SetDescription(topLeftOver, topTeamEmptyRosterSpot);
				bottomTeamTrade.SetDescription(bottomLeftOver, bottomTeamEmptyRosterSpot);
			}
        }

		/// <summary>
		/// Adds one entry per card on the chosen side, and turns any non-positive retention into 0.
		/// For example, retentions 0.5, −1, 0 become 0.5, 0, 0, so the list length always equals
		/// the card count.
		/// </summary>
		private List<float> GetRetainAmount(bool top)
		{
			List<float> retainAmount = new List<float>();

			if (top == true)
            {
				foreach (var tradeCard in TopTradeCards)
				{
					if (tradeCard.Retention > 0)
                    {
						retainAmount.Add(tradeCard.Retention);
					}
                    else
					{
						retainAmount.Add(0);
					}
				}

				return retainAmount;
			}

			foreach (var tradeCard in BottomTradeCards)
            {
				if (tradeCard.Retention > 0)
				{
					retainAmount.Add(tradeCard.Retention);
				}
				else
				{
					retainAmount.Add(0);
				}
			}

			return retainAmount;
		}

		/// <summary>
		/// Empties one side's players and picks. It assumes the card list has at least one card,
		/// which becomes the "add" card while every other card is set empty.
		/// </summary>
		private void ClearPlayers(bool top)
        {
			if (top == true)
            {
				PlayersTop.Clear();
				PicksTop.Clear();
				TopTradeCards[0].SetAdd();

				for (int i = 1; i < TopTradeCards.Count; i++)
                {
					TopTradeCards[i].SetEmpty();
				}
			}
			else
			{
				PlayersBottom.Clear();
				PicksBottom.Clear();
				BottomTradeCards[0].SetAdd();

				for (int i = 1; i < BottomTradeCards.Count; i++)
				{
					BottomTradeCards[i].SetEmpty();
				}
			}
		}

		/// <summary>
		/// The picker lists every league team's city in alphabetical order, and the trade block
		/// starts on the user's team.
		/// </summary>
		private void InitialiseTradeBlock()
        {
			List<string> entities = new List<string>();

			foreach (var team in SportLeague.Instance.TeamList.OrderBy(x => x.City))
            {
				entities.Add(team.City);
            }

			picker.ItemsSource = entities;
			TeamBlock = UserTeam;
		}

		/// <summary>
		/// Redraws the trade-block panel for the given team: colors, edit controls, header text and
		/// both player lists.
		/// </summary>
		private void SetTradeBlock(LegacyTeam team)
        {
			btnViewTradeBlock.BackgroundColor = Controller.PrimaryColorFromBackground(team, Theme.ContentColor);
			btnViewTradeBlock.TextColor = Controller.GetTextColor(btnViewTradeBlock.BackgroundColor);

			// Only the user's own team can edit its block, so the "nobody" labels below are only
			// shown for that team.
			blockEdit.IsVisible = team.Id == UserTeam.Id;

			if (blockEdit.IsVisible == true && team.TradeBlock.OnTheBlock.Count(x => true) == 0)
            {
				lblNobodyTradeBlock.IsVisible = true;
            }
			else
            {
				lblNobodyTradeBlock.IsVisible = false;
            }

			stkNotTradeable.IsVisible = team.Id == UserTeam.Id;
			blockEditUntradeable.IsVisible = stkNotTradeable.IsVisible;

			if (blockEditUntradeable.IsVisible == true && team.TradeBlock.Untradeable.Count(x => true) == 0)
			{
				lblNobodyUntradeable.IsVisible = true;
			}
			else
			{
				lblNobodyUntradeable.IsVisible = false;
			}

			TeamBlock = team;

			// Choosing another team also makes it the bottom trade partner. Choosing the user's
			// team leaves TeamBottom unchanged.
			if (team.Id != UserTeam.Id)
			{
				TeamBottom = team;
			}

			blockTeamInfo.BackgroundColor = Controller.PrimaryColorFromBackground(team,Theme.ContentColor);
			lblBlockTeamName.Text = team.City.ToUpper();
			lblBlockTeamName.TextColor = Controller.GetTextColor(blockTeamInfo.BackgroundColor);
			lblBlockTeamDescription.Text = team.Stats.GetString() + " | " + team.Status + " | " + Conv.ToString(team.CapSpace);
			lblBlockTeamDescription.TextColor = Controller.GetTextColor(blockTeamInfo.BackgroundColor);
			arrowLeft.BackgroundColor = Controller.GetComplementaryColor(team);
			arrowRight.BackgroundColor = Controller.GetComplementaryColor(team);
			btnFindTrade.BackgroundColor = Controller.PrimaryColorFromBackground(team, Theme.ContentColor);
			btnFindTrade.TextColor = Controller.GetTextColor(btnFindTrade.BackgroundColor);
			lblArrowLeft.TextColor = Controller.ColorFromBackground(Color.White, arrowLeft.BackgroundColor);
			lblArrowRight.TextColor = Controller.ColorFromBackground(Color.White,arrowRight.BackgroundColor);

			// SetTradeBlockPlayer re-sorts rows by Overall, so this Value ordering does not set
			// the shown row order. Build is passed false so the press handlers are attached before
			// the explicit Build call.
			BlockListView = SetTradeBlockPlayer(team, team.TradeBlock.OnTheBlock.OrderByDescending(x => x.Value).ToList(),false,false);
			BlockListView.LongPress = LongPress_Open;
			BlockListView.Press = ListView_ItemTapped_Open;
			BlockListView.SetIsBounceEnabled(false);
			BlockListView.Build();
			// The container is cleared on every call, and the list is only added when it has rows.
			onTheBlockContainer.Children.Clear();

			if (BlockListView.Items.Count > 0)
            {
				onTheBlockContainer.Children.Add(BlockListView);
			}

			UntradeableListView = SetTradeBlockPlayer(team, team.TradeBlock.Untradeable.OrderByDescending(x => x.Value).ToList(),false,false);
			// Both a press and a long press on an untradeable player open the player card.
			UntradeableListView.LongPress = UntradeablePress;
			UntradeableListView.Press = UntradeablePress;
			UntradeableListView.SetIsBounceEnabled(false);
			UntradeableListView.Build();
			untradeableContainer.Children.Clear();

			if (UntradeableListView.Items.Count > 0)
			{
				untradeableContainer.Children.Add(UntradeableListView);
			}
		}

		/// <summary>
		/// Sets TradeFinder so that a later tap on a block player pops this pushed list before
		/// showing the notification.
		/// </summary>
		private void SetTradeFinderList(LegacyTeam team)
        {
			TradeFinder = true;
			Lists.TradeList tradeList = new Lists.TradeList(true,false);
			tradeList.PopOnClick = false;
			// The reported id is looked up first as a player and then as a pick. If it matches
			// neither, the tap is ignored.
			tradeList.SetObserver((int id, int row) =>
			{
				Athlete athlete = SportLeague.Instance.GetPlayer(id);
				if (athlete != null)
				{
					ShowFindTradeNotification(athlete, team);
				}
				else
				{
					LegacyPick pick = SportLeague.Instance.GetPick(id);
					if (pick != null)
					{
						ShowFindTradeNotification(pick, team);
					}
				}
			});
			// For another team, the list is built against the user's team. For the user's own
			// team, the fourth argument is null.
			if (team.Id != UserTeam.Id)
            {
				tradeList.Build(team, new List<int>(), new List<int>(), UserTeam);
			}
            else
            {
				tradeList.Build(UserTeam, new List<int>(), new List<int>(), null);
			}

			Controller.Push(tradeList,true);
		}

		/// <summary>
		/// Fills parallel per-row lists (texts, ids, colors, fonts, images, potential views), all
		/// in the same Overall-descending order.
		/// </summary>
		private DataListView SetTradeBlockPlayer(LegacyTeam team, List<Athlete> players, bool build, bool showLogo)
        {
			List<string[]> priorities = new List<string[]>();
			List<int> id = new List<int>();
			List<Color> backColor = new List<Color>();
			List<FontAttributes[]> fontAttributes = new List<FontAttributes[]>();
			List<Color[]> colors = new List<Color[]>();
			List<string[]> images = new List<string[]>();

			// When GameConfig is null or HideTradeValue is set, the value header is blanked, the
			// cells become "0", and the column width below is 0.
			string[] headers = new string[] { "", "NAME", (SportLeague.Instance.GameConfig == null || SportLeague.Instance.GameConfig.HideTradeValue) ? "" : "VALUE", "POS", "TYPE", "AGE", "OVR", "POTENTIAL", "YL", "SALARY", "EXTENSION" };
			int count = 0;

			List<PotentialView[]> views = new List<PotentialView[]>();

			foreach (var player in players.OrderByDescending(x => x.Overall))
			{
				// The first cell holds the row index as text. The press handlers parse it back
				// with Convert.ToInt32 and map it to a player id through GetId(row).
				priorities.Add(new string[] { count.ToString(), " " + player.ShortName,
					(SportLeague.Instance.GameConfig == null || SportLeague.Instance.GameConfig.HideTradeValue) ? "0" : player.Value.ToString(),
					player.GetShortPositionString(), player.GetShortPlayerTypeString(),
					player.Age.ToString(),
					player.Overall.ToString(), player.Potential.ToString(), 
					player.GetLength().ToString(), Conv.ToString(player.GetSalary()), 
					player.GetExtensionString()
				});

				LayoutFactory.GenerateColorArray(headers.Length);
				id.Add(player.Id);

				// Index 7 is the POTENTIAL column, which is made bold and, in non-detailed mode,
				// colored by Motivation.
				views.Add(LayoutFactory.GeneratePotentialViewArray(headers.Length, player, 7));
				FontAttributes[] attributes = LayoutFactory.GenerateFontAttributeArray(headers.Length, FontAttributes.None);
				Color[] col = LayoutFactory.GenerateTextColorArray(headers.Length, Controller.Theme.MainTextColor);
				attributes[7] = FontAttributes.Bold;

				if (SportLeague.Instance.GameConfig.DetailedList == false)
				{
					col[7] = Controller.GetColor(player.Motivation);
				}

				// Even rows use RowColor and odd rows use AlternateRowColor.
				Color back = (count % 2 == 0) ? Controller.Theme.RowColor : Controller.Theme.AlternateRowColor;
				fontAttributes.Add(attributes);
				colors.Add(col);
				backColor.Add(back);

				// Only column 1 can hold an image, and only when showLogo is true.
				images.Add(new string[] { "",
					(showLogo == false) ? "" : Controller.GetTeamLogo(player.GetTeam(), Enumerable.ImageSize.Small, false),
					"",
					"",
					"",
					"",
					"",
					"",
					"",
					"",
					"" });

				count++;
			}
			DataListView listView = new DataListView(priorities, headers, Theme.RowColor, Theme.AlternateRowColor, ListViewCachingStrategy.RecycleElement);
			listView.Width = new int[] { 0,
				Controller.GetListWidth(ListWidth.Name), (SportLeague.Instance.GameConfig == null || SportLeague.Instance.GameConfig.HideTradeValue) ? 0 : Controller.GetListWidth(ListWidth.TradeValue),
				Controller.GetListWidth(ListWidth.Position), Controller.GetListWidth(ListWidth.TripleStat),
				Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.DoubleStat),
				Controller.GetListWidth(ListWidth.Potential), Controller.GetListWidth(ListWidth.SingleStat),
				Controller.GetListWidth(ListWidth.Contract), Controller.GetListWidth(ListWidth.Contract)
				};
			listView.TextAlignment = new TextAlignment[] { TextAlignment.Center, TextAlignment.Start, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center };
			// Column 2 is the trade-value column.
			listView.AddPercentBar(2);
			listView.SetId(id);
			listView.SetInformations(new List<string>() { "", "Name", "Value", "Position", "Type", "Age", "Overall", "Potential", "Years left", "Salary", "Contract extension" });
			listView.SetBackgroundColor(backColor);
			listView.AddPotential(views);
			listView.AddImages(images);
			listView.HeaderBackgroundColor = Controller.GetSecondaryColor(team);
			listView.HeaderTextColor = Color.White;
			// The bold potential attributes are only applied in non-detailed mode, while the text
			// colors are always applied.
			if (SportLeague.Instance.GameConfig.DetailedList == false)
			{
				listView.FontAttributes = fontAttributes;
			}
			listView.TextColor = colors;

			if (build == true)
				listView.Build();

			// Building any list also makes the trade-block stack visible.
			stkTradeBlock.IsVisible = true;

			return listView;
		}

		/// <summary>
		/// Shows needs and surplus as badges, strongest Magnetude first, with at most one badge per
		/// Position. For example, needs at one position with magnitudes 5 and 2 give a single badge
		/// for the 5. An empty list gives a "None" badge.
		/// </summary>
		private void SetNeedAndSurplus(LegacyTeam team)
        {
			stkNeeds.Children.Clear();
			stkSurplus.Children.Clear();

			List<int> write = new List<int>();

			if (team.TradeBlock.Needs.Count == 0)
            {
				Badge badge = new Badge();
				badge.Text = "None";
				stkNeeds.Children.Add(badge);
			}
			else
            {
				foreach (var need in team.TradeBlock.Needs.OrderByDescending(x => x.Magnetude))
				{
					if (write.Count(y => y == need.Position) == 0)
					{
						Badge badge = new Badge();
						badge.Text = Conv.ToSpaceCapital(need.ToString(), true);
						stkNeeds.Children.Add(badge);
						write.Add(need.Position);
					}
				}
			}

			// Reset so that positions already shown as needs do not hide the same positions in the
			// surplus list.
			write = new List<int>();

			if (team.TradeBlock.Surplus.Count == 0)
			{
				Badge badge = new Badge();
				badge.Text = "None";
				stkSurplus.Children.Add(badge);
			}
			else
			{
				foreach (var surplus in team.TradeBlock.Surplus.OrderByDescending(x => x.Magnetude))
				{
					if (write.Count(y => y == surplus.Position) == 0)
					{
						Badge badge = new Badge();
						badge.Text = Conv.ToSpaceCapital(surplus.ToString(), true);
						stkSurplus.Children.Add(badge);
						write.Add(surplus.Position);
					}
				}
			}
		}

		private void LongPress_Open(object o)
        {
			int row = Convert.ToInt32(((IOnClick)o).Text);
			Controller.Push(new PlayerCard(SportLeague.Instance.GetPlayer(BlockListView.GetId(row)),true),true);
		}

		/// <summary>
		/// This reads BlockListView, so it only applies to on-the-block rows. The team offered in
		/// the notification is the player's own team.
		/// </summary>
		private void ListView_ItemTapped_Open(object o)
		{
			if (TradeFinder == true)
			{
				TradeFinder = false;
				Controller.Pop();
			}
			int row = Convert.ToInt32(((IOnClick)o).Text);
			Athlete athlete = SportLeague.Instance.GetPlayer(BlockListView.GetId(row));
			LegacyTeam team = athlete.GetTeam();
			ShowFindTradeNotification(athlete, team);
		}

		private void UntradeablePress(object o)
        {
			int row = Convert.ToInt32(((IOnClick)o).Text);
			Controller.Push(new PlayerCard(SportLeague.Instance.GetPlayer(UntradeableListView.GetId(row)),true),true);
		}

		/// <summary>
		/// Clears the trade-finder flag each time the page shows, and only rebuilds the block when
		/// ActivePage is 1, falling back to the user's team.
		/// </summary>
		protected override void OnAppearing()
        {
            base.OnAppearing();
			TradeFinder = false;

            if (ActivePage == 1)
			{
				if (TeamBlock == null)
                {
					TeamBlock = UserTeam;
				}

				SetTradeBlock(TeamBlock);
				SetGameController();
			}

			Controller.App.SetToolbarColor();
		}
	}
}
