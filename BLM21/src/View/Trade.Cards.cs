/*
 * Manages the two sides of a trade, top and bottom, each with up to five card slots filled first
 * by players and then by draft picks. Pressing a card opens the trade list or a
 * replace/remove/cancel alert. The trade list's choice comes back through Listener(int, int),
 * which edits PlayersTop/PicksTop or PlayersBottom/PicksBottom for the slot stored in LastTouched.
 * Every change then redraws both card rows, recomputes the value balance bar and refreshes the
 * info. IsFromRoster switches to a roster-editing mode with no value or need/surplus colouring,
 * where TradeRoster writes moved players into the active roster.
 */
using LegacyCore.Model;
using BLM21.Notifications;
using BLM21.Renderer;
using BLM21.Visual;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using BLM21.Control;
using Firebase.Storage;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using BLM21.View;
using BasketballLegacyManager.Model;

namespace BLM21.View {
    public partial class Trade : HLMPage {
        /// <summary>
        /// Moves each athlete to the team by saving an edited copy with the new TeamId. A custom
        /// player is saved and upserted into CustomPlayer. Any other player is saved and upserted
        /// into EditedPlayer only if the copy now differs from the original; otherwise its edit
        /// record and saved roster entry are dropped.
        /// </summary>
        private void TradeRoster(LegacyTeam team, List<Athlete> players) {
            foreach (Athlete player in players) {
                Player copy = (Player)player.Copy();
                copy.TeamId = team.Id;


                // Checks the original's TeamId because the copy's was already overwritten.
                // GetAskContract runs first so AskingContract is filled before it is read.
                if (player.TeamId == SportLeague.Instance.UFA_TEAM_ID) {
                    player.GetAskContract();

                    copy.Contract = SportLeague.Instance.Factory.Contract(
                        team.Id,
                        player.AskingContract.Length,
                        player.AskingContract.Salary);
                }


                // Runs after the free-agent branch, so a move into the free-agent team always ends
                // with a zero-length, zero-salary contract.
                if (team.Id == SportLeague.Instance.UFA_TEAM_ID) {
                    copy.Contract = SportLeague.Instance.Factory.Contract(SportLeague.Instance.UFA_TEAM_ID, 0, 0);
                }

                if (copy.Custom) {
                    // Only the custom path also changes the passed-in player's TeamId; other
                    // originals keep their old team.
                    player.TeamId = team.Id;

                    SportLeague.Instance.ActiveRoster.SavePlayer(copy.GetLoadString());

                    // Upsert by Id: a new Id is appended, and an existing one is replaced at the
                    // same index so list order is kept.
                    if (SportLeague.Instance.CustomPlayer.Count(x => x.Id == copy.Id) == 0) {
                        SportLeague.Instance.CustomPlayer.Add(copy);
                    }
                    else {
                        Player temp = (Player)SportLeague.Instance.CustomPlayer.First(x => x.Id == copy.Id);

                        SportLeague.Instance.CustomPlayer[SportLeague.Instance.CustomPlayer.IndexOf(temp)] = copy;
                    }
                }
                else if (player.GetLoadString() != copy.GetLoadString()) {
                    SportLeague.Instance.ActiveRoster.SavePlayer(copy.GetLoadString());


                    if (SportLeague.Instance.EditedPlayer.Count(x => x.Id == copy.Id) == 0) {
                        SportLeague.Instance.EditedPlayer.Add(copy);
                    }
                    else {
                        Player temp = (Player)SportLeague.Instance.EditedPlayer.First(x => x.Id == copy.Id);

                        SportLeague.Instance.EditedPlayer[SportLeague.Instance.EditedPlayer.IndexOf(temp)] = copy;
                    }
                }
                else {
                    // The copy matches the base player, so any earlier edit is stale and is
                    // removed from the list and the roster.
                    SportLeague.Instance.EditedPlayer.RemoveAll(x => x.Id == copy.Id);

                    SportLeague.Instance.ActiveRoster.DeletePlayer(copy.Id);
                }
            }
        }

        /// <summary>
        /// Copies the two pickers' teams into TeamTop and TeamBlock, then applies the bottom team
        /// through ChangeBottomTeam with the given flag.
        /// </summary>
        public void Listener(bool bottom = true) {
            TeamTop = topTeamTrade.Team;
            TeamBlock = bottomTeamTrade.Team;

            ChangeBottomTeam(bottomTeamTrade.Team, bottom);

            // In roster mode each picker lists every team except the other side's, so one team
            // cannot be on both sides.
            if (IsFromRoster) {
                topTeamTrade.TeamList = GetTeamsWithoutBottom();

                bottomTeamTrade.TeamList = GetTeamsWithoutTop();
            }

            // Resets the balance bar to its midpoint.
            UpdateProgressBar(50);
        }

        /// <summary>
        /// Applies a choice made in the trade list to the slot last touched. Identifiers 1–5 are
        /// top slots and 6–10 are bottom slots, so identifier 7 becomes bottom slot 1. `id` is a
        /// player's, or a pick's when the trade list shows picks (their ids can be players' too).
        /// </summary>
        public void Listener(int id, int row) {
            bool isTop = LastTouched.Identifier <= 5;

            int order = isTop ? LastTouched.Identifier - 1 : LastTouched.Identifier - 6;

            Athlete player = null;

            // In roster mode, edited and custom versions are looked up, so the trade reflects
            // roster edits rather than the base league data. A pick chosen leaves player null.
            if (IsFromRoster && TradeList.IsPlayers) {
                player = SportLeague.Instance.GetEditedPlayer(id);

                if (player == null) {
                    player = SportLeague.Instance.CustomPlayer.FirstOrDefault(x => x.Id == id);
                }
            }
            else if (TradeList.IsPlayers) {
                player = SportLeague.Instance.GetPlayer(id);
            }

            Athlete selected = LastTouched.Player;

            LegacyPick pick = LastTouched.Pick;

            List<LegacyPick> picks = isTop ? PicksTop : PicksBottom;

            List<Athlete> players = isTop ? PlayersTop : PlayersBottom;

            if (player != null) {
                // Player chosen: the same player in the touched slot is toggled off. If that
                // player is already elsewhere on this side, the slot's occupant is removed and the
                // player moves to the end. With [A,B,C], touching slot 0 and choosing C gives
                // [B,C]. A touched pick is swapped out for the player, which is appended so
                // players stay ahead of picks. Otherwise the slot is replaced, or the player is
                // appended from the add card.
                if (players.Count() > order && player.Id == players[order].Id) {
                    players.Remove(player);
                }
                else if (pick == null && players.Contains(player)) {
                    if (order < players.Count) {
                        players.RemoveAt(order);
                    }

                    players.Remove(player);

                    players.Add(player);
                }
                else if (pick != null) {
                    picks.Remove(pick);

                    if (players.Contains(player)) {
                        players.Remove(player);
                    }

                    players.Add(player);
                }
                else if (players.Count() > order) {
                    players[order] = player;
                }
                else {
                    players.Add(player);
                }
            }
            else {
                LegacyPick temporaryPick = SportLeague.Instance.GetPick(id);

                // Picks follow players on the cards, so the slot index becomes an index into
                // picks. With two players, identifier 9 gives order 3, which is pick index 1.
                order -= players.Count();

                // Mirrors the player cases. A touched slot that held a player loses that player,
                // and the pick is appended.
                if (selected == null && picks.Count() > order && temporaryPick.Id == picks[order].Id) {
                    picks.Remove(temporaryPick);
                }
                else if (selected == null && picks.Contains(temporaryPick)) {
                    if (order < picks.Count) {
                        picks.RemoveAt(order);
                    }

                    picks.Remove(temporaryPick);

                    picks.Add(temporaryPick);
                }
                else if (selected != null) {
                    players.Remove(selected);

                    if (picks.Contains(temporaryPick)) {
                        picks.Remove(temporaryPick);
                    }

                    picks.Add(temporaryPick);
                }
                else if (picks.Count() > order) {
                    picks[order] = temporaryPick;
                }
                else {
                    picks.Add(temporaryPick);
                }
            }

            // Player cards are reset only when the card holds a different object. Green marks top
            // assets that the bottom team's trade block needs.
            for (int index = 0; index < PlayersTop.Count; index++) {
                if (TopTradeCards[index].Player != PlayersTop[index]) {
                    TopTradeCards[index].SetPlayer(PlayersTop[index]);

                    if (!IsFromRoster && TeamBottom.TradeBlock.IsNeed(PlayersTop[index], false)) {
                        TopTradeCards[index].SetNameColor(Color.Green);
                    }
                }
            }

            // Pick cards sit after the players and are always reset, because their positions shift
            // whenever the player count changes.
            for (int index = 0; index < PicksTop.Count; index++) {
                TopTradeCards[index + PlayersTop.Count()].SetPlayer(PicksTop[index]);

                if (!IsFromRoster && TeamBottom.TradeBlock.IsNeed(PicksTop[index])) {
                    TopTradeCards[index + PlayersTop.Count()].SetNameColor(Color.Green);
                }
            }

            // With fewer than five items, the next card becomes the add card and any later cards
            // are cleared. A full side shows no add card.
            if (PlayersTop.Count + PicksTop.Count < 5) {
                TopTradeCards[PlayersTop.Count + PicksTop.Count].SetAdd();

                for (int index = PlayersTop.Count + PicksTop.Count + 1; index < TopTradeCards.Count; index++) {
                    TopTradeCards[index].SetEmpty();
                }
            }

            for (int index = 0; index < PlayersBottom.Count; index++) {
                if (BottomTradeCards[index].Player != PlayersBottom[index]) {
                    BottomTradeCards[index].SetPlayer(PlayersBottom[index]);

                    // Red marks bottom assets that the bottom team's trade block lists as surplus.
                    if (!IsFromRoster && TeamBottom.TradeBlock.IsSurplus(PlayersBottom[index])) {
                        BottomTradeCards[index].SetNameColor(Color.Red);
                    }
                }
            }

            for (int index = 0; index < PicksBottom.Count; index++) {
                BottomTradeCards[index + PlayersBottom.Count()].SetPlayer(PicksBottom[index]);

                if (!IsFromRoster && TeamBottom.TradeBlock.IsSurplus(PicksBottom[index])) {
                    BottomTradeCards[index + PlayersBottom.Count()].SetNameColor(Color.Red);
                }
            }

            if (PlayersBottom.Count + PicksBottom.Count < 5) {
                BottomTradeCards[PlayersBottom.Count + PicksBottom.Count].SetAdd();

                for (int index = PlayersBottom.Count + PicksBottom.Count + 1; index < BottomTradeCards.Count; index++) {
                    BottomTradeCards[index].SetEmpty();
                }
            }

            // Recomputes the balance bar and info from the updated lists, then restores controller
            // focus.
            SetValue();

            SetInfo();

            GameControllerArray.SetActive();
        }

        /// <summary>
        /// An empty card opens the trade list for that side's team, excluding ids already on the
        /// cards, with the other team passed as the counterpart. An occupied card opens an alert
        /// instead. LastTouched must be set before the list is pushed, because Listener(int, int)
        /// reads it to find the slot.
        /// </summary>
        private void TradeCardPress(TradeCard tc, object data, bool isTop) {
            if (tc.Player == null && tc.Pick == null) {
                if (isTop) {
                    TradeList.Build(TeamTop, GetSelectedPlayersId(TopTradeCards), ActiveFilter, TeamBottom);
                }
                else {
                    TradeList.Build(TeamBottom, GetSelectedPlayersId(BottomTradeCards), ActiveFilter, TeamTop);
                }

                LastTouched = tc;

                Controller.Push(TradeList, true);

                // On the phone this closes the waiting popup still animating; it may be gone.
                if (PopupNavigation.Instance.PopupStack.Count > 0) PopupNavigation.Instance.PopAsync(true);
            }
            else {
                // Button order matters: indices 0, 1 and 2 below are REPLACE, REMOVE and CANCEL.
                List<CustomButton> buttons = LayoutFactory.GetButtons(new List<string>() { "REPLACE", "REMOVE", "CANCEL" }, new List<bool>() { false, false, true });


                // Closes the alert, then follows the same path as pressing an empty card. The
                // later choice in Listener replaces this slot.
                buttons[0].OnClick = () => {
                    PopupNavigation.Instance.PopAsync(true);

                    if (isTop) {
                        TradeList.Build(TeamTop, GetSelectedPlayersId(TopTradeCards), ActiveFilter, TeamBottom);
                    }
                    else {
                        TradeList.Build(TeamBottom, GetSelectedPlayersId(BottomTradeCards), ActiveFilter, TeamTop);
                    }

                    LastTouched = tc;

                    Controller.Push(TradeList, true);
                };

                // The card data is an object array holding the player at 0, the pick at 1 and the
                // slot identifier (1–10) at 2.
                buttons[1].OnClick = () => {
                    object[] values = (object[])data;

                    int order = (int)values[2];

                    bool topSide = order <= 5;

                    int index = topSide ? order - 1 : order - 6;

                    Athlete player = (values[0] != null) ? (Athlete)values[0] : null;

                    List<LegacyPick> picks = topSide ? PicksTop : PicksBottom;

                    List<Athlete> players = topSide ? PlayersTop : PlayersBottom;

                    if (player != null) {
                        // Removes the item only if it still occupies the index the card claims, so
                        // a stale card changes nothing.
                        if (players.Count() > index && player.Id == players[index].Id) {
                            players.Remove(player);
                        }
                    }
                    else {
                        LegacyPick pick = (values[1] != null) ? (LegacyPick)values[1] : null;

                        // Converts the card index into a pick index, as Listener does.
                        index -= players.Count();

                        if (picks.Count() > index && pick.Id == picks[index].Id) {
                            picks.Remove(pick);
                        }
                    }

                    for (int i = 0; i < PlayersTop.Count; i++) {
                        // Compares by Id rather than by reference, unlike the redraw in Listener.
                        if (TopTradeCards[i].Player.Id != PlayersTop[i].Id) {
                            TopTradeCards[i].SetPlayer(PlayersTop[i]);

                            if (!IsFromRoster && TeamBottom.TradeBlock.IsNeed(PlayersTop[i], false)) {
                                TopTradeCards[i].SetNameColor(Color.Green);
                            }
                        }
                    }

                    for (int i = 0; i < PicksTop.Count; i++) {
                        TopTradeCards[i + PlayersTop.Count()].SetPlayer(PicksTop[i]);

                        if (!IsFromRoster && TeamBottom.TradeBlock.IsNeed(PicksTop[i])) {
                            TopTradeCards[i + PlayersTop.Count()].SetNameColor(Color.Green);
                        }
                    }

                    if (PlayersTop.Count + PicksTop.Count < 5) {
                        TopTradeCards[PlayersTop.Count + PicksTop.Count].SetAdd();

                        for (int i = PlayersTop.Count + PicksTop.Count + 1; i < TopTradeCards.Count; i++) {
                            TopTradeCards[i].SetEmpty();
                        }
                    }

                    for (int i = 0; i < PlayersBottom.Count; i++) {
                        if (BottomTradeCards[i].Player.Id != PlayersBottom[i].Id) {
                            BottomTradeCards[i].SetPlayer(PlayersBottom[i]);

                            if (!IsFromRoster && TeamBottom.TradeBlock.IsSurplus(PlayersBottom[i])) {
                                BottomTradeCards[i].SetNameColor(Color.Red);
                            }
                        }
                    }

                    for (int i = 0; i < PicksBottom.Count; i++) {
                        BottomTradeCards[i + PlayersBottom.Count()].SetPlayer(PicksBottom[i]);

                        if (!IsFromRoster && TeamBottom.TradeBlock.IsSurplus(PicksBottom[i])) {
                            BottomTradeCards[i + PlayersBottom.Count()].SetNameColor(Color.Red);
                        }
                    }

                    if (PlayersBottom.Count + PicksBottom.Count < 5) {
                        BottomTradeCards[PlayersBottom.Count + PicksBottom.Count].SetAdd();

                        for (int i = PlayersBottom.Count + PicksBottom.Count + 1; i < BottomTradeCards.Count; i++) {
                            BottomTradeCards[i].SetEmpty();
                        }
                    }

                    SetValue();

                    SetInfo();

                    GameControllerArray.SetActive();

                    // Closes the alert only after the lists and cards are refreshed.
                    PopupNavigation.Instance.PopAsync(true);
                };

                buttons[2].OnClick = () => {
                    PopupNavigation.Instance.PopAsync(true);
                };

                PopupNavigation.Instance.PushAsync(new Alert(UserTeam, "What would you like to do?", "", buttons, true, true), true);
            }
        }

        /// <summary>
        /// Outside roster mode, a long press on a player card opens that player's PlayerCard. Pick
        /// cards do nothing.
        /// </summary>
        private void TradeCardLongPress(object data) {
            if (!IsFromRoster) {
                object[] values = (object[])data;

                int order = (int)values[2];

                Athlete player = (values[0] != null) ? (Athlete)values[0] : null;

                if (player != null) {
                    Controller.Push(new PlayerCard(player, true), true);
                }
            }
        }

        /// <summary>
        /// Turns the two side values into the top side's percentage for the bar. Negatives are
        /// first shifted so both become non-negative: top 10 and bottom -4 give 14 and 0, and top
        /// -5 and bottom -2 give 0 and 3.
        /// </summary>
        private void SetValue() {
            int top = GetValue(true);

            int bottom = GetValue(false);

            float percentage = 0;

            if (bottom < 0 && top < 0) {
                int temp = Math.Min(bottom, top);

                bottom += temp * -1;
                top += temp * -1;
            }
            else if (bottom < 0) {
                top += bottom * -1;

                bottom = 0;
            }
            else if (top < 0) {
                bottom += top * -1;

                top = 0;
            }

            // Zero bottom with nonzero top gives the full bar, and equal values (including both
            // zero) give the midpoint. Otherwise the bar is top's share: 30 and 10 give 0.75, so
            // 75.
            if (bottom == 0 && top != 0) {
                percentage = 1;
            }
            else if (bottom == top) {
                percentage = 0.5f;
            }
            else if (bottom != 0) {
                percentage = (float)top / ((float)top + (float)bottom);
            }

            // Clamps the extremes to 1 and 99, so the bar is never shown completely empty or full.
            if (percentage == 0) {
                percentage = 0.01f;
            }
            else if (percentage == 1) {
                percentage = 0.99f;
            }

            UpdateProgressBar(Convert.ToInt32(percentage * 100));
        }

        /// <summary>
        /// Sums the asset values of one side. In roster mode it returns 0 for both sides, which
        /// SetValue shows as 50.
        /// </summary>
        private int GetValue(bool top) {
            if (!IsFromRoster) {
                int value = 0;

                if (top) {
                    foreach (Athlete player in PlayersTop) {

                        // Retention is read from the card showing this player. When some salary is
                        // retained, the value is recomputed on a contract copy built with 1 −
                        // retention, alongside the full salary.
                        float retention = TopTradeCards.First(x => x.Player.Id == player.Id).Retention;

                        if (retention > 0) {
                            value += player.GetValue(player.Contract.CopyWithRetention(1f - retention), (float)player.Contract.Salary);
                        }
                        else {
                            value += player.Value;
                        }
                    }

                    return value + (PicksTop.Count() > 0 ? PicksTop.Sum(x => x.Value) : 0);
                }

                foreach (Athlete player in PlayersBottom) {
                    float retention = BottomTradeCards.First(x => x.Player.Id == player.Id).Retention;

                    if (retention > 0) {
                        value += player.GetValue(player.Contract.CopyWithRetention(1f - retention), (float)player.Contract.Salary);
                    }
                    else {
                        value += player.Value;
                    }
                }

                return value + (PicksBottom.Count() > 0 ? PicksBottom.Sum(x => x.Value) : 0);
            }

            return 0;
        }

        /// <summary>
        /// Collects the ids on the cards, mixing player ids and pick ids into one list for the
        /// trade list to exclude.
        /// </summary>
        private List<int> GetSelectedPlayersId(List<TradeCard> data) {
            List<int> list = new List<int>();

            foreach (TradeCard card in data) {
                if (card.Player != null) {
                    list.Add(card.Player.Id);
                }
                else if (card.Pick != null) {
                    list.Add(card.Pick.Id);
                }
            }

            return list;
        }

        /// <summary>
        /// In roster mode the trade button is red; otherwise it uses the user team's primary colour
        /// against the content background. Text colours are derived from each button's background.
        /// </summary>
        public override void SetColors() {
            xLayout.BackgroundColor = Theme.ContentColor;
            btnTrade.BackgroundColor = (IsFromRoster) ? Theme.HLMRed : Controller.PrimaryColorFromBackground(UserTeam, Theme.ContentColor);
            btnTrade.TextColor = Controller.GetTextColor(btnTrade.BackgroundColor);
            sv.BackgroundColor = Theme.ContentColor;
            stkMain.BackgroundColor = Theme.ContentColor;

            btnViewTradeBlock.BackgroundColor = Controller.PrimaryColorFromBackground(UserTeam, Theme.ContentColor);
            btnViewTradeBlock.TextColor = Controller.GetTextColor(btnViewTradeBlock.BackgroundColor);
            btnFindTrade.BackgroundColor = Controller.PrimaryColorFromBackground(UserTeam, Theme.ContentColor);
            btnFindTrade.TextColor = Controller.GetTextColor(btnFindTrade.BackgroundColor);

            lblNobodyTradeBlock.BackgroundColor = Theme.ItemColor;
            lblNobodyTradeBlock.TextColor = Theme.MainTextColor;
            lblNobodyUntradeable.BackgroundColor = Theme.ItemColor;
            lblNobodyUntradeable.TextColor = Theme.MainTextColor;

            lblRetainSalary.TextColor = Controller.PrimaryColorFromBackground(UserTeam, Theme.ContentColor);

            blockEdit.TextColor = Theme.MainTextColor;
            blockEditUntradeable.TextColor = Theme.MainTextColor;
        }

        /// <summary>
        /// Sets the page title and passes it to the controller's title display.
        /// </summary>
        public override void SetText() {
            Title = "Trade";

            Controller.SetTitle(Title);
        }

        public override void SetImages() {
        }

        public override void SetToolbar() {
        }

        /// <summary>
        /// Replaces the trade view with a selectable list of the other teams, rebuilding the
        /// game-controller rows one per item.
        /// </summary>
        public void BuildAllTeam(bool top) {
            GameControllerArray.ClearRows();

            allTeamLayout.Children.Clear();

            foreach (LegacyTeam team in GetTeamsWithoutTopAndBottom()) {
                TradeTeamItem item = new TradeTeamItem();

                item.ForceSelectable = true;

                item.SetTeam(team);

                item.ArrowVisible = false;
                item.DescriptionVisible = !IsFromRoster;

                // Tapping a team restores the trade view and controller, puts the team on the
                // requested side, then calls Listener() to resync the pickers and reset the bar.
                item.AddGesture(() => {
                    allTeamLayout.IsVisible = false;
                    tradeLayout.IsVisible = true;

                    allTeamLayout.Children.Clear();
                    SetGameController();

                    if (top) {
                        topTeamTrade.SetTeam(team);
                    } else {
                        ChangeBottomTeam(team);
                    }

                    Listener();
                });

                allTeamLayout.Children.Add(item);
                GameControllerArray.AddRow(new List<IGameController>() { item });

                // Gives controller focus to the item for the current bottom team when it is in the
                // list.
                if (team.Id == TeamBottom.Id) {
                    GameControllerArray.SetActive(item);
                }
            }
        }

        /// <summary>
        /// Lists every team except the top team, sorted by city. It supplies the bottom picker in
        /// roster mode.
        /// </summary>
        private List<LegacyTeam> GetTeamsWithoutTop() {
            return Teams.Where(x => x.Id != TeamTop.Id).OrderBy(x => x.City).ToList();
        }
    }
}
