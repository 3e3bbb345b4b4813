/*
 * Builds a page of past trades from the league's trade history, narrowed by the constructor used:
 * all trades, the one with a given id, or those where a given player was sent by either team. The
 * filtered trades are sorted by date, newest first, then by id, and each becomes a
 * TradeHistoryHolder whose fields a bound list cell shows. GetAssets turns each side's player and
 * pick ids into labelled entries, and GetHolder spreads them over five rows per team. Each holder
 * is also registered as a game-controller row so the controller can step through the cards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using LegacyCore.Model;
using BLM21.Control;
using BLM21.Renderer;
using BLM21.View;
using BLM21.Visual;
using Xamarin.Forms;

namespace BLM21.Lists
{
    /// <summary>
    /// The league's past trades, newest first: all of them, one trade (from News) or those of one
    /// player (from PlayerCard). Each trade is a LayoutFactory.GetTradeHistoryItem card: under
    /// each team, what it sent; a tap on an asset opens the player.
    /// </summary>
    public class TradeHistory : HLMPage
    {
        private StackLayout stk;
        private int? TradeId { get; set; }
        private Athlete Player { get; set; }
        public ObservableCollection<TradeHistoryHolder> Items { get; private set; }

        public TradeHistory() : base(false)
        {
            Constructor();
        }

        public TradeHistory(int tradeId) : base(false)
        {
            // Set before Constructor runs, because Constructor reads it to filter the trades.
            TradeId = tradeId;
            Constructor();
        }

        public TradeHistory(Athlete player) : base(false)
        {
            Player = player;
            Constructor();
        }

        /// <summary>
        /// One card per trade in a list whose cells are bound to their holders.
        /// </summary>
        private void Constructor()
        {
            stk = new StackLayout() { Orientation = StackOrientation.Vertical, Spacing = 0, Padding = new Thickness(20, 0) };
            Content = stk;
            Render();

            // The two filters stack; with neither set, every trade in the history is listed.
            IEnumerable<LegacyTradeHistory> trades = SportLeague.Instance.TradeHistory;
            if (TradeId.HasValue)
                trades = trades.Where(x => x.Id == TradeId.Value);
            if (Player != null)
                trades = trades.Where(x => x.PlayerOneId.Contains(Player.Id) || x.PlayerTwoId.Contains(Player.Id));
            // Trades on the same date show the higher id first; for example, trade 7 comes above
            // trade 4.
            Items = new ObservableCollection<TradeHistoryHolder>(trades.OrderByDescending(x => x.Date).ThenByDescending(x => x.Id).Select(GetHolder));

            // With no match, only the label is shown, and the method returns before the list and
            // controller rows are set up.
            if (Items.Count == 0)
            {
                stk.Children.Add(new Label { Text = "No trade", TextColor = Theme.MainTextColor, FontSize = Theme.TextSize, HorizontalTextAlignment = TextAlignment.Center, Margin = 20 });
                return;
            }
            var list = new CustomListView(ListViewCachingStrategy.RecycleElement)
            {
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                HasUnevenRows = true,
                ItemTemplate = new DataTemplate(() => new CustomViewCell { View = LayoutFactory.GetTradeHistoryItem() }),
                ItemsSource = Items
            };
            stk.Children.Add(list);

            GameControllerArray.ClearRows();
            // One holder per row, so each controller row is a single trade card.
            foreach (TradeHistoryHolder holder in Items)
                GameControllerArray.AddRow(new List<IGameController> { holder });
            // Only reached when Items holds at least one trade.
            GameControllerArray.SetActive(0, 0);
        }

        /// <summary>
        /// The card of a trade: team One's assets on the Away rows (ids 5-9), team Two's on the
        /// Home rows (ids 0-4); a pick's id is stored negated and an empty row is -1.
        /// </summary>
        private TradeHistoryHolder GetHolder(LegacyTradeHistory trade)
        {
            List<Tuple<int, string>> one = GetAssets(trade.PlayerOneId, trade.PickOneId);
            List<Tuple<int, string>> two = GetAssets(trade.PlayerTwoId, trade.PickTwoId);
            // Each side shows at most five assets; any after the fifth are not shown. Players come
            // first, then picks.
            string[] away = new string[5], home = new string[5];
            int[] ids = new int[10];
            for (int i = 0; i < 5; i++)
            {
                away[i] = i < one.Count ? one[i].Item2 : "";
                home[i] = i < two.Count ? two[i].Item2 : "";
                ids[i] = i < two.Count ? two[i].Item1 : -1;
                // For example, if team One sent players 12 and 15 plus pick 3, away is ["…12",
                // "…15", "pick 3", "", ""] and ids 5-9 are 12, 15, -3, -1, -1.
                ids[i + 5] = i < one.Count ? one[i].Item1 : -1;
            }
            return new TradeHistoryHolder
            {
                IdString = string.Join(";", ids),
                DateText = trade.Date.ToString("d MMMM yyyy"),
                One = SportLeague.Instance.GetTeam(trade.TeamOneId),
                Two = SportLeague.Instance.GetTeam(trade.TeamTwoId),
                AwayOne = away[0], AwayTwo = away[1], AwayThree = away[2], AwayFour = away[3], AwayFive = away[4],
                HomeOne = home[0], HomeTwo = home[1], HomeThree = home[2], HomeFour = home[3], HomeFive = home[4],
            };
        }

        /// <summary>
        /// The players (or, once retired, their names) then the picks one side sent, with the id
        /// the card keeps for each.
        /// </summary>
        private List<Tuple<int, string>> GetAssets(List<int> players, List<int> picks)
        {
            var assets = new List<Tuple<int, string>>();
            foreach (int id in players)
            {
                Athlete p = SportLeague.Instance.GetPlayer(id);
                // A null RetiredList leaves retired null, so the name falls back to "Player".
                LegacyRetired retired = SportLeague.Instance.RetiredList?.FirstOrDefault(x => x.Id == id);
                // An active player takes precedence over a retired entry with the same id.
                string name = p != null ? p.GetShortPositionString() + " " + p.ShortName
                    : retired != null ? retired.GetShortPositionString() + " " + retired.Firstname.FirstOrDefault() + ". " + retired.Lastname : "Player";
                assets.Add(Tuple.Create(id, name));
            }
            foreach (int id in picks)
            {
                LegacyPick pick = SportLeague.Instance.GetPick(id);
                Athlete drafted = SportLeague.Instance.GetPlayerFromPickId(id);
                // A pick whose player has been drafted also shows that player's name after a
                // colon; an unknown pick id shows "Draft pick".
                string name = pick == null ? "Draft pick" : drafted == null ? pick.ToString() : pick.ToString() + ": " + drafted.ShortName;
                // Negating the id keeps pick ids apart from player ids on the card, e.g. pick 3 is
                // stored as -3.
                assets.Add(Tuple.Create(-id, name));
            }
            return assets;
        }

        public override void SetText()
        {
            // On the player-filtered page the title is the player's short name.
            Title = Player == null ? "Trade History" : Player.ShortName;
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
