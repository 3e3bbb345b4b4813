/*
 * Builds a two-team trade: a top team and a bottom team each get five trade cards that hold
 * athletes or picks, with matching player and pick lists per side. The first constructor starts a
 * fresh trade, while the second preloads a given trade through SetDefinedTrade. Init wires both
 * team selectors and the TradeList to Listener, numbers the cards, and has to run before any card
 * is filled. SetGameController maps controller input to actions according to ActivePage and
 * rebuilds the focus grid. Changing a team recolours the other side's cards against that team's
 * trade block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BLM21.Control;
using BLM21.Lists;
using BLM21.Notifications;
using BLM21.Renderer;
using BLM21.Visual;
using LegacyCore.Model;
using LegacyCore.Utils;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.View
{
	[XamlFilePath("View\\TradeView.xaml")]
    public partial class Trade : HLMPage
	{
        private FilterBottomSheet LeagueBlockFilter { get; set; }
        private DataListView BlockListView { get; set; }
        private DataListView UntradeableListView { get; set; }
        private TradeList TradeList { get; set; }
        private TradeCard LastTouched { get; set; }
        private LegacyTeam TeamTop { get; set; }
        private LegacyTeam TeamBottom { get; set; }
        private LegacyTeam TeamBlock { get; set; }
        private List<TradeCard> TopTradeCards { get; set; } 
        private List<TradeCard> BottomTradeCards { get; set; }
        private List<Athlete> PlayersTop { get; set; }
        private List<LegacyPick> PicksTop { get; set; }
        private List<Athlete> PlayersBottom { get; set; }
        private List<LegacyPick> PicksBottom { get; set; }
        private List<LegacyTeam> Teams { get; set; }
        private List<int> ActiveFilter { get; set; }
        private bool IsFromRoster { get; set; }
        private bool TradeFinder { get; set; }
        /// <summary>
        /// Read by the controller lambdas: 0 selects the trade grid and handlers, and any other
        /// value selects the trade block grid.
        /// </summary>
        private int ActivePage { get; set; }

        /// <summary>
        /// Roster mode hides the ad and bottom navigation and skips the trade block setup. It also
        /// gives the top selector gestures, so both teams can be changed; otherwise only the bottom
        /// team can.
        /// </summary>
        public Trade(bool isFromRoster = false) : base(true)
        {
            InitializeComponent();

            IsFromRoster = isFromRoster;
            // Both constructors start the filter with a single 0 entry.
            ActiveFilter = new List<int> { 0 };
            bottomNav.AddPages("Trade", "Block", "History");
            ShowPage(0);
            ad.IsVisible = !IsFromRoster;
            bottomNav.IsVisible = !IsFromRoster;
            InitialiseTradePage(isFromRoster);
            if(!isFromRoster) InitialiseTradeBlock();
            bottomTeamTrade.SetGestures(GetTeamsWithoutTop());
            if (IsFromRoster) topTeamTrade.SetGestures(GetTeamsWithoutBottom());
            SetGameController();
        }

        /// <summary>
        /// Teams are sorted by city. In roster mode a Free Agent team is appended after sorting, so
        /// it sits last in the list.
        /// </summary>
        private void InitialiseTradePage(bool isFromRoster)
        {
            Teams = SportLeague.Instance.TeamList.OrderBy(x => x.City).ToList();
            if (isFromRoster)
            {
                // Builds a team with an empty athlete list under the league's free-agent id, so
                // free agents can take part in a roster trade.
                var freeAgent = SportLeague.Instance.Factory.LegacyTeam(LeagueId.BLM, -1, SportLeague.Instance.UFA_TEAM_ID, "Free Agent", "FA", "", new List<Athlete>(), 0, 0, "#ffffff", "#000000", "#000000", Country.Australia, true, true);
                Teams.Add(freeAgent);
                Teams.RemoveAll(x => x.Id == 55);
            }
            TradeList = new TradeList(true, isFromRoster);
            PlayersTop = new List<Athlete>();
            PlayersBottom = new List<Athlete>();
            PicksTop = new List<LegacyPick>();
            PicksBottom = new List<LegacyPick>();
            // Outside roster mode the user's team is always on top and the bottom team is the
            // first team from GetTeamsWithoutTop. In roster mode the first two list entries are
            // used, so Teams must still hold at least two teams after the removal above, or
            // Teams[1] throws.
            if (!isFromRoster)
            {
                TeamTop = UserTeam;
                TeamBottom = GetTeamsWithoutTop().First();
            }
            else
            {
                TeamTop = Teams.First();
                TeamBottom = Teams[1];
            }
            Init();
            Render();
        }

        private void Init()
        {
            // Roster mode shows the top arrow, hides both descriptions and hides the value bar.
            // Outside roster mode the bar is hidden only when the game config hides trade values.
            if (IsFromRoster)
            {
                topTeamTrade.ArrowVisible = true;
                topTeamTrade.DescriptionVisible = false;
                bottomTeamTrade.DescriptionVisible = false;
                tradeProgress.IsVisible = false;
            }
            else if (SportLeague.Instance.GameConfig.HideTradeValue)
            {
                tradeProgress.IsVisible = false;
            }
            lblRetainSalary.IsVisible = false;
            topTeamTrade.SetTeam(TeamTop);
            bottomTeamTrade.SetTeam(TeamBottom);
            // A change of the top team reports false to Listener and a change of the bottom team
            // reports true. TradeList passes its own value straight through.
            topTeamTrade.SetObserver(() => { Listener(false); });
            bottomTeamTrade.SetObserver(() => { Listener(true); });
            TradeList.SetObserver(Listener);

            // Only the first card of each side starts as an add slot.
            cardTop1.SetAdd();
            cardBottom1.SetAdd();
            TopTradeCards = new List<TradeCard> {cardTop1, cardTop2, cardTop3, cardTop4, cardTop5};
            BottomTradeCards = new List<TradeCard> {cardBottom1, cardBottom2, cardBottom3, cardBottom4, cardBottom5};
            // Top cards get identifiers 1 to 5 and bottom cards 6 to 10, so an identifier alone
            // gives side and slot; for example, cardBottom3 gets 8.
            for (var x = 0; x < TopTradeCards.Count(); x++)
            {
                TopTradeCards[x].Identifier = x + 1;
            }

            for (var x = 0; x < BottomTradeCards.Count(); x++)
            {
                BottomTradeCards[x].Identifier = x + 6;
            }
            UpdateProgressBar(50);
        }

        /// <summary>
        /// Preloads a trade. InitialiseTradePage is not called, so Teams keeps league order and
        /// IsFromRoster stays false. The top selector therefore never gets gestures here, and the
        /// trade block is not initialised.
        /// </summary>
        public Trade(LegacyTeam top, LegacyTeam bottom, List<Athlete> pTop, List<Athlete> pBottom, List<LegacyPick> piTop, List<LegacyPick> piBottom) : base(true)
        {
            InitializeComponent();
            TradeList = new TradeList(true, false);
            Teams = SportLeague.Instance.TeamList.ToList();
            ActiveFilter = new List<int> { 0 };
            bottomNav.AddPages("Trade", "Block", "History");
            ShowPage(0);
            SetDefinedTrade(top, bottom, pTop, pBottom, piTop, piBottom);
            Render();
            bottomTeamTrade.SetGestures(GetTeamsWithoutTop());
            if (IsFromRoster) topTeamTrade.SetGestures(GetTeamsWithoutBottom());
            SetGameController();
        }


        private void SetGameController()
        {
            // Shoulders switch tabs only outside roster mode. Right moves from Trade to Block and
            // from Block to History; left moves from Trade to History and from Block to Trade.
            // After a History click, ActivePage is set back to the page it came from.
            Shoulder = left =>
            {
                if (!IsFromRoster)
                {
                    if (!left)
                    {
                        if (ActivePage == 0)
                        {
                            bottomNav.Click(1);
                        }
                        else if (ActivePage == 1)
                        {
                            bottomNav.Click(2);
                            ActivePage = 1;
                        }
                    }
                    else
                    {
                        if (ActivePage == 0)
                        {
                            bottomNav.Click(2);
                            ActivePage = 0;
                        }
                        else if (ActivePage == 1)
                        {
                            bottomNav.Click(1);
                        }
                    }
                }
            };
            LeftThumbStick = (x, y) =>
            {
                if (ActivePage == 0)
                {
                    LayoutFactory.ScrollViewScroll(sv, xLayout, y);
                }
                else if (ActivePage == 1)
                {
                    // On the block page a strong horizontal push (|x| ≥ 0.5) scrolls sideways the
                    // list that holds the focused row. Meta 0 means the on-the-block list and
                    // anything else the untradeable list. A weaker push scrolls the whole block
                    // page vertically instead.
                    if (Math.Abs(x) >= 0.5f)
                    {
                        var gmc = GameControllerArray.Get();
                        // The exact type check means subclasses of RowItem are not treated as
                        // rows.
                        if (gmc != null && gmc.GetType() == typeof(RowItem))
                        {
                            if (((RowItem) gmc).Meta == 0)
                            {
                                LayoutFactory.ScrollViewScrollX(BlockListView, onTheBlockContainer, x);
                            }
                            else
                            {
                                LayoutFactory.ScrollViewScrollX(UntradeableListView, untradeableContainer, x);
                            }
                        }
                    }
                    else
                    {
                        LayoutFactory.ScrollViewScroll(stkTradeBlock, svll, y);
                    }
                }
            };
            // X acts as a long press on the focused trade card or list row. Other focused controls
            // are ignored.
            ButtonX = () =>
            {
                var gmc = GameControllerArray.Get();
                if (gmc != null && gmc.GetType() == typeof(TradeCard))
                {
                    ((TradeCard) gmc).OnLongPress();
                }
                else if (gmc != null && gmc.GetType() == typeof(RowItem))
                {
                    ((RowItem) gmc).OnLongClick();
                }
            };
            Trigger = left =>
            {
                if (ActivePage == 0)
                {
                    // Only roster mode shows the top arrow. Rows 0 to 5 of the grid are the top
                    // selector and top cards, so Y ≤ 5 steers the top team; for example, Y = 6 is
                    // the bottom selector row and steers the bottom team.
                    if (topTeamTrade.HasArrow())
                    {
                        if(GameControllerArray.Y <= 5) topTeamTrade.Arrow(left);
                        else bottomTeamTrade.Arrow(left);
                    }
                    else
                    {
                        bottomTeamTrade.Arrow(left);
                    }
                }
                else
                {
                    if(left)
                        TradeBlockArrowLeft();
                    else
                        TradeBlockArrowRight();
                }
            };
            // Row order sets the Y index that the trigger handler relies on, so reordering these
            // rows changes which team a trigger press affects.
            GameControllerArray.ClearRows();
            if (ActivePage == 0)
            {
                GameControllerArray.ScrollView = sv;
                sv.ScrollToAsync(0, 0, false);

                GameControllerArray.AddRow(new List<IGameController>{topTeamTrade});
                GameControllerArray.AddRow(new List<IGameController>{cardTop1});
                GameControllerArray.AddRow(new List<IGameController>{cardTop2});
                GameControllerArray.AddRow(new List<IGameController>{cardTop3});
                GameControllerArray.AddRow(new List<IGameController>{cardTop4});
                GameControllerArray.AddRow(new List<IGameController>{cardTop5});
                GameControllerArray.AddRow(new List<IGameController>{bottomTeamTrade});
                GameControllerArray.AddRow(new List<IGameController>{cardBottom1});
                GameControllerArray.AddRow(new List<IGameController>{cardBottom2});
                GameControllerArray.AddRow(new List<IGameController>{cardBottom3});
                GameControllerArray.AddRow(new List<IGameController>{cardBottom4});
                GameControllerArray.AddRow(new List<IGameController>{cardBottom5});
                // The retain-salary row exists only outside roster mode, so the trade button
                // shifts up one row in roster mode.
                if (!IsFromRoster) GameControllerArray.AddRow(new List<IGameController> { lblRetainSalary });
                GameControllerArray.AddRow(new List<IGameController>{btnTrade});

                // Focus starts on the first top card.
                GameControllerArray.SetActive(cardTop1);
                
            }
            else
            {

                GameControllerArray.ScrollView = stkTradeBlock;
                stkTradeBlock.ScrollToAsync(0, 0, false);

                GameControllerArray.AddRow(new List<IGameController> { lblBlockTeamName });
                GameControllerArray.AddRow(new List<IGameController> { blockEdit });
                GameControllerArray.AddListview(BlockListView,false);

                GameControllerArray.AddRow(new List<IGameController> { blockEditUntradeable });
                GameControllerArray.AddListview(UntradeableListView,false);

                GameControllerArray.AddRow(new List<IGameController> { btnFindTrade, btnViewTradeBlock });
                // TeamBlock must already be set by the block setup before this branch runs. The
                // edit button gets focus on the user's own block and Find Trade gets focus on any
                // other team's block.
                if (TeamBlock.Id == UserTeam.Id) GameControllerArray.SetActive(blockEdit);
                else GameControllerArray.SetActive(btnFindTrade);
            }
        }


        /// <summary>
        /// Orients the offer so the user's team is on top. For example, if team One is the user's,
        /// One, its players and its picks go on top. If neither side is the user's team, Two goes
        /// on top.
        /// </summary>
        public void SetDefinedTrade(LegacyTradeOffer offer)
        {
            if (offer.One.Id == UserTeam.Id)
            {
                SetDefinedTrade(offer.One, offer.Two, offer.PlayerOne, offer.PlayerTwo, offer.PickOne, offer.PickTwo);
            }
            else
            {
                SetDefinedTrade(offer.Two, offer.One, offer.PlayerTwo, offer.PlayerOne, offer.PickTwo, offer.PickOne);
            }
        }

        /// <summary>
        /// Stores the lists, reruns Init, and resets every card to one add slot followed by
        /// empties. Each side is then filled with players first and picks after them in consecutive
        /// cards. Top items turn green when the bottom team's block needs them, and bottom items
        /// turn red when the bottom team's block lists them as surplus.
        /// </summary>
        private void SetDefinedTrade(LegacyTeam top, LegacyTeam bottom, List<Athlete> pTop, List<Athlete> pBottom, List<LegacyPick> piTop, List<LegacyPick> piBottom)
        {
            PlayersTop = pTop;
            PlayersBottom = pBottom;
            PicksTop = piTop;
            PicksBottom = piBottom;
            TeamTop = top;
            TeamBottom = bottom;
            Init();
            try
            {
                TopTradeCards[0].SetAdd();
                for (var x = 1; x < TopTradeCards.Count; x++)
                {
                    TopTradeCards[x].SetEmpty();
                }
                BottomTradeCards[0].SetAdd();
                for (var x = 1; x < BottomTradeCards.Count; x++)
                {
                    BottomTradeCards[x].SetEmpty();
                }
                for (var x = 0; x < pTop.Count; x++)
                {
                    TopTradeCards[x].SetPlayer(pTop[x]);
                    if (!IsFromRoster && TeamBottom.TradeBlock.IsNeed(pTop[x], false))
                    {
                        TopTradeCards[x].SetNameColor(Color.Green);
                    }
                }

                for (var x = 0; x < piTop.Count; x++)
                {
                    TopTradeCards[x + pTop.Count()].SetPlayer(piTop[x]);
                    if (!IsFromRoster && TeamBottom.TradeBlock.IsNeed(piTop[x]))
                    {
                        TopTradeCards[x + pTop.Count()].SetNameColor(Color.Green);
                    }
                }

                // The next card becomes an add slot only while a card is free: 2 players and 1
                // pick fill cards 0 to 2, so card 3 gets the add. At 5 items no add slot is shown.
                if (pTop.Count() + piTop.Count() <= TopTradeCards.Count() - 1) TopTradeCards[pTop.Count() + piTop.Count()].SetAdd();
                for (var x = 0; x < pBottom.Count; x++)
                {
                    BottomTradeCards[x].SetPlayer(pBottom[x]);
                    if (!IsFromRoster && TeamBottom.TradeBlock.IsSurplus(pBottom[x]))
                    {
                        BottomTradeCards[x].SetNameColor(Color.Red);
                    }
                }

                for (var x = 0; x < piBottom.Count; x++)
                {
                    BottomTradeCards[x + pBottom.Count()].SetPlayer(piBottom[x]);
                    if (!IsFromRoster && TeamBottom.TradeBlock.IsSurplus(piBottom[x]))
                    {
                        BottomTradeCards[x + pBottom.Count()].SetNameColor(Color.Red);
                    }
                }

                if (pBottom.Count() + piBottom.Count() <= BottomTradeCards.Count() - 1) BottomTradeCards[pBottom.Count() + piBottom.Count()].SetAdd();
            }
            catch (Exception e)
            {
                // More than five items on one side overruns the card list. The four counts are
                // reported before the exception is rethrown.
                Controller.SetInformation(pTop.Count + " " + piTop.Count + " " + pBottom.Count + " " + piBottom.Count);
                throw e;
            }
            // Value and info are refreshed only after every card is filled.
            SetValue();
            SetInfo();
            GameControllerArray.SetActive();
        }

        /// <summary>
        /// Passes the inverse of bottom to ClearPlayers, which is false by default. Only the top
        /// cards are recoloured, green when the new bottom team needs them. A card's player is
        /// checked first and its pick only when it holds no player. In roster mode the colours stay
        /// cleared.
        /// </summary>
        private void ChangeBottomTeam(LegacyTeam team, bool bottom = true)
        {
            TeamBottom = team;
            ClearPlayers(!bottom);
            bottomTeamTrade.SetTeam(TeamBottom);
            foreach (var tradeCard in TopTradeCards)
            {
                tradeCard.ClearNameColor();
                if (!IsFromRoster && tradeCard.Player != null && TeamBottom.TradeBlock.IsNeed(tradeCard.Player, false))
                {
                    tradeCard.SetNameColor(Color.Green);
                }
                else if (!IsFromRoster && tradeCard.Pick != null && TeamBottom.TradeBlock.IsNeed(tradeCard.Pick))
                {
                    tradeCard.SetNameColor(Color.Green);
                }
            }

            SetInfo();
        }

        /// <summary>
        /// Clears players with true and recolours only the bottom cards, green when the new top
        /// team's block needs them. This differs from the red surplus marking that SetDefinedTrade
        /// applies to bottom cards.
        /// </summary>
        private void ChangeTopTeam(LegacyTeam team)
        {
            TeamTop = team;
            ClearPlayers(true);
            topTeamTrade.SetTeam(TeamTop);
            foreach (var tradeCard in BottomTradeCards)
            {
                tradeCard.ClearNameColor();
                if (!IsFromRoster && tradeCard.Player != null && TeamTop.TradeBlock.IsNeed(tradeCard.Player, false))
                {
                    tradeCard.SetNameColor(Color.Green);
                }
                else if (!IsFromRoster && tradeCard.Pick != null && TeamTop.TradeBlock.IsNeed(tradeCard.Pick))
                {
                    tradeCard.SetNameColor(Color.Green);
                }
            }

            SetInfo();
        }
    }
}
