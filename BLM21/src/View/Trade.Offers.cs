/*
 * Handles the trade screen's actions: committing a built trade, applying salary retention, asking
 * the trade AI for offers around one player or pick, switching between the builder and the trade
 * block, and moving picks between teams. A built trade either goes through league verification and
 * SportLeague.Trade, or, when IsFromRoster is set, goes straight to TradeRoster and TradePick
 * without checks. All popups go on the shared PopupNavigation stack, and most handlers pop the
 * alert that called them before pushing the next one. When TradeFinder is set, choosing a trade
 * clears it and calls Controller.Pop.
 */
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Lists;
using BLM21.Notifications;
using BLM21.Renderer;
using BLM21.Visual;
using LegacyCore.Model;
using LegacyCore.Utils;
using Plugin.LatestVersion;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace BLM21.View
{
    public partial class Trade : HLMPage
    {
        /// <summary>
        /// Commits the trade set up in the two card lists: the top team gives PlayersTop and
        /// PicksTop, and the bottom team gives PlayersBottom and PicksBottom. Outside roster mode
        /// the league rules are checked first, and any problem stops the trade with a popup. In
        /// roster mode players and picks are moved directly.
        /// </summary>
        async void OnButtonTradeClicked()
        {
            // These stay empty in roster mode, where retention is not applied. Otherwise they hold
            // one percentage per player, in PlayersTop and PlayersBottom order.
            List<float> retentionTop = new List<float>();
            List<float> retentionBottom = new List<float>();
            if (!IsFromRoster)
            {
                // Retention is read from the cards before verification because CheckTrade also
                // takes it.
                retentionTop = GetRetentionList(true);
                retentionBottom = GetRetentionList(false);
                // CheckTrade returns a status plus the object that broke the rule. That object may
                // be a team, an athlete, a pick or nothing.
                Help help = SportLeague.Instance.Verification.HelpTrade(PlayersTop, PlayersBottom, PicksTop, PicksBottom);
                (Response, Object) response = SportLeague.Instance.Verification.CheckTrade(PlayersTop, PlayersBottom, PicksTop, PicksBottom, TeamTop, TeamBottom, retentionTop, retentionBottom);
                var r = response.Item1;
                var errorTeam = response.Item2 != null && response.Item2 is LegacyTeam ? ((LegacyTeam)response.Item2) : null;
                var errorAthlete = response.Item2 != null && response.Item2 is Athlete ? ((Athlete)response.Item2) : null;
                var errorPick = response.Item2 != null && response.Item2 is LegacyPick ? ((LegacyPick)response.Item2) : null;
                // Messages are chosen in order: the help warning first, then an error naming the
                // offending team's city, the athlete's short name or the pick, then a plain error
                // when no object came back. Only a result that passes both checks reaches the
                // confirmation step.
                if (help != Help.Valide)
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Notification(Controller.GetMessage(help), NotificationType.Warning));
                else if (r != Response.Valide && errorTeam != null)
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Notification(Controller.GetMessage(r, errorTeam.City), NotificationType.Error));
                else if (r != Response.Valide && errorAthlete != null)
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Notification(Controller.GetMessage(r, errorAthlete.ShortName), NotificationType.Error));
                else if (r != Response.Valide && errorPick != null)
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Notification(Controller.GetMessage(r, errorPick.ToString()), NotificationType.Error));
                else if (r != Response.Valide)
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Notification(Controller.GetMessage(r), NotificationType.Error));
                else
                {
                    // Index 0 is TRADE and index 1 is CANCEL, matching the label order that the
                    // handlers below rely on.
                    List<CustomButton> buttons = LayoutFactory.GetButtons(
                        new List<string>() { "TRADE", "CANCEL" },
                        new List<bool>() { false, true });

                    buttons[0].OnClick = () => 
                    {
                        // Builds the text stored with the offer. For top team A giving player X
                        // and one pick, and bottom team B giving player Y, the text is "Team: A",
                        // "Roster: X, <pick>, ", a blank line, "Team: B", "Roster: Y, ", a blank
                        // line and "Offer accepted". Every entry keeps its trailing comma.
                        string offer = "Team: " + TeamTop.City + Environment.NewLine + "Roster: ";
                        foreach (var p in PlayersTop)
                            offer += p.ShortName + ", ";
                        foreach (var p in PicksTop)
                            offer += p.ToString() + ", ";
                        offer += Environment.NewLine + Environment.NewLine + "Team: " + TeamBottom.City + Environment.NewLine + "Roster: ";
                        foreach (var p in PlayersBottom)
                            offer += p.ShortName + ", ";
                        foreach (var p in PicksBottom)
                            offer += p.ToString() + ", ";
                        offer += Environment.NewLine + Environment.NewLine + "Offer accepted";
                        TradeOffer tradeOffer = new TradeOffer(TeamTop, TeamBottom, PlayersTop, PlayersBottom, PicksTop, PicksBottom, offer);
                        // Uses the retention values read when the trade button was pressed, which
                        // this closure captures.
                        SportLeague.Instance.Trade(true, tradeOffer, retentionTop, retentionBottom);
                        Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                        Controller.Notification("Trade successful", NotificationType.Success);
                        // Both card lists are emptied, both teams are shown again with their new
                        // rosters, the last touched card and the list selection are dropped, and
                        // the summary is rebuilt last, so SetInfo reads the cleared state.
                        ClearPlayers(false);
                        ClearPlayers(true);
                        SetActiveRoster();
                        ClearRoster();
                        SetInfo();
                    };

                    buttons[1].OnClick = () =>
                    {
                        Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                    };

                    // With ConfirmTrade off, the TRADE handler runs at once and no alert is shown.
                    if (SportLeague.Instance.GameConfig.ConfirmTrade)
                        await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Alert(SportLeague.Instance.UserTeam, "Are you sure?", "", buttons, true, true));
                    else
                        buttons[0].OnClick();
                }
            }
            else
            {
                // Nothing happens when no player or pick is selected on either side.
                if (PlayersTop.Count() + PlayersBottom.Count() + PicksTop.Count() + PicksBottom.Count() > 0)
                {
                    // Picks may not go to or come from the team with UFA_TEAM_ID. A single pick on
                    // either side blocks the whole trade, while players alone can still move to or
                    // from that team.
                    if ((TeamTop.Id == SportLeague.Instance.UFA_TEAM_ID || TeamBottom.Id == SportLeague.Instance.UFA_TEAM_ID) && (PicksTop.Count() + PicksBottom.Count()) > 0)
                    {
                        await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Notification("Can't trade draft pick to this team", NotificationType.Error));
                        return;
                    }

                    // Each side's selection goes to the other team: top players and picks go to
                    // TeamBottom, and bottom ones go to TeamTop. This path applies no league
                    // verification and no retention.
                    TradeRoster(TeamBottom, PlayersTop);
                    TradeRoster(TeamTop, PlayersBottom);
                    TradePick(TeamBottom, PicksTop);
                    TradePick(TeamTop, PicksBottom);

                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Notification("Trade successful", NotificationType.Success));

                    ClearPlayers(false);
                    ClearPlayers(true);
                    SetInfo();
                }
            }
        }

        /// <summary>
        /// Receives the percentages chosen in the retention dialog. Each list is matched by
        /// position to the cards whose player has a valid contract that can be retained, in card
        /// order. With three such top cards, percentTop[1] goes to the second one. Other cards get
        /// no value, and an empty list leaves that side unchanged.
        /// </summary>
        void OnSalaryRetentionClosed(List<float> percentTop, List<float> percentBottom)
        {
            int index = 0;
            if (percentTop.Count > 0)
            {
                foreach (TradeCard card in TopTradeCards.Where(x => x.Player != null && x.Player.HasValidContract() && x.Player.Contract.CanBeRetain()))
                {
                    card.SetRetention(percentTop[index]);
                    index++;
                }
            }

            index = 0;
            if (percentBottom.Count > 0)
            {
                foreach (TradeCard card in BottomTradeCards.Where(x => x.Player != null && x.Player.HasValidContract() && x.Player.Contract.CanBeRetain()))
                {
                    card.SetRetention(percentBottom[index]);
                    index++;
                }
            }

            // The summary and the trade value are both recomputed so that they reflect the new
            // retention.
            SetInfo();
            SetValue();
        }

        /// <summary>
        /// Opens a menu for one athlete, tinted with the given team's primary color. The team's id
        /// decides whether the athlete counts as the user's own.
        /// </summary>
        void ShowFindTradeNotification(Athlete p, LegacyTeam team)
        {
            List<CustomButton> buttons = LayoutFactory.GetButtons(
                new List<string>() { "TRADE", "FIND TRADE", "VIEW PROFILE", "CANCEL" },
                new List<bool>() { false, false, false, true });

            buttons[0].BackgroundColor = Controller.GetPrimaryColor(team);
            buttons[1].BackgroundColor = Controller.GetPrimaryColor(team);
            buttons[2].BackgroundColor = Controller.GetPrimaryColor(team);
            buttons[3].TextColor = Controller.GetPrimaryColor(team);

            // Preloads the builder with only this athlete. When team is the user's, the athlete
            // goes on the user's side against the current bottom team; otherwise the athlete goes
            // on the other side with team as the partner. If TradeFinder is set, it is cleared and
            // Controller.Pop is called.
            buttons[0].OnClick = () =>
            {
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                ShowPage(0);
                if (team.Id == UserTeam.Id)
                    SetDefinedTrade(UserTeam, TeamBottom, new List<Athlete>() { p }, new List<Athlete>(), new List<LegacyPick>(), new List<LegacyPick>());
                else
                    SetDefinedTrade(UserTeam, team, new List<Athlete>(), new List<Athlete>() { p }, new List<LegacyPick>(), new List<LegacyPick>());

                if (TradeFinder)
                {
                    TradeFinder = false;
                    Controller.Pop();
                }
            };

            buttons[1].OnClick = () =>
            {
                // Chooses the kind of offer to ask for. A negative value asks for Minimum, a
                // tanking or retooling team asks for Future, and anything else asks for Full; for
                // example, a player valued 5 on a retooling team gets Future. Only the buying
                // branch uses this, because selling the user's own athlete asks for both Future
                // and Full.
                TradeType tradeType = TradeType.Full;
                if (p.Value < 0)
                    tradeType = TradeType.Minimum;
                else if (team.Status == Status.Tanking || team.Status == Status.Retooling)
                    tradeType = TradeType.Future;

                List<LegacyTradeOffer> offers = new List<LegacyTradeOffer>();
                if (team.Id != UserTeam.Id)
                    offers = SportLeague.Instance.TradeAI.Buy(p, UserTeam, tradeType, false);
                else
                {
                    // Future offers are gathered first, so when both kinds come from the same
                    // partner, matched on Two.Id, the Future one is kept. Future offers from teams
                    // 3 and 5 plus Full offers from teams 5 and 7 leave three offers, from 3, 5
                    // and 7.
                    List<LegacyTradeOffer> toAdd = SportLeague.Instance.TradeAI.Sell(p, UserTeam, TradeType.Future, false);
                    toAdd.AddRange(SportLeague.Instance.TradeAI.Sell(p, UserTeam, TradeType.Full, false));

                    foreach (var offer in toAdd)
                    {
                        if (offers.Count(x => x.Two.Id == offer.Two.Id) == 0)
                            offers.Add(offer);
                    }
                }

                // The athlete menu is closed before either the offers or the no-trade alert is
                // shown.
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();

                if (offers.Count > 0)
                {
                    // Accept and Edit read notification.TradeOffer when they are clicked, not when
                    // these handlers are set up.
                    TradeNotification notification = new TradeNotification(offers);
                    notification.SetDismissable(true);
                    notification.GetDecline().OnClick = new Action(() =>
                    {
                        Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                    });
                    notification.GetAccept().OnClick = new Action(() =>
                    {
                        List<CustomButton> confirmButtons = LayoutFactory.GetButtons(
                        new List<string>() { "TRADE", "CANCEL" },
                        new List<bool>() { false, true });
                        // The confirmation alert is popped only when ConfirmTrade is on, because
                        // only then was it pushed. On success the offers notification is closed
                        // and the trade block page is shown. A failed trade leaves the
                        // notification open and shows an error.
                        confirmButtons[0].OnClick = new Action(async () =>
                        {
                            if (SportLeague.Instance.GameConfig.ConfirmTrade)
                                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();

                            bool done = SportLeague.Instance.Trade(notification.TradeOffer);
                            if (done)
                            {
                                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                                ShowPage(1);
                                if (TradeFinder)
                                {
                                    TradeFinder = false;
                                    Controller.Pop();
                                }
                            }
                            else
                                Controller.Notification("Trade failed", NotificationType.Error);
                        });

                        confirmButtons[1].OnClick = new Action(() =>
                        {
                            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                        });

                        if (SportLeague.Instance.GameConfig.ConfirmTrade)
                            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Alert(SportLeague.Instance.UserTeam, "Are you sure?", "", confirmButtons, true, true));
                        else
                            confirmButtons[0].OnClick();
                    });
                    // Closes the offers and loads the current offer into the builder on page 0, so
                    // it can be changed before trading.
                    notification.GetEdit().OnClick = new Action(() =>
                    {
                        Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                        SetDefinedTrade(notification.TradeOffer);
                        ShowPage(0);
                        if (TradeFinder)
                        {
                            TradeFinder = false;
                            Controller.Pop();
                        }
                    });
                    Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(notification);
                }
                else
                    Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Alert(team, "No trade found", "", null, false, true));
            };

            // Closes the menu, then opens the athlete's profile as a new page.
            buttons[2].OnClick = new Action(() =>
            {
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                PlayerCard playerCard = new PlayerCard(p, true);
                Controller.Push(playerCard, true);
            });

            buttons[3].OnClick = new Action(() =>
            {
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
            });

            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Alert(team, p.ShortName, "", buttons, true, true));
        }

        /// <summary>
        /// Pick counterpart of the athlete menu, without a profile button. Here ownership is read
        /// from p.Owner rather than from team, and the user's own pick is sold only for Future
        /// offers.
        /// </summary>
        void ShowFindTradeNotification(LegacyPick p, LegacyTeam team)
        {
            List<CustomButton> buttons = LayoutFactory.GetButtons(
                new List<string>() { "TRADE", "FIND TRADE", "CANCEL" },
                new List<bool>() { false, false, true });

            buttons[0].BackgroundColor = Controller.GetPrimaryColor(team);
            buttons[1].BackgroundColor = Controller.GetPrimaryColor(team);
            buttons[2].TextColor = Controller.GetPrimaryColor(team);

            // Preloads the builder the same way as for an athlete, with the pick placed among the
            // user's picks or the partner's picks.
            buttons[0].OnClick = () =>
            {
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                ShowPage(0);
                if (team.Id == UserTeam.Id)
                    SetDefinedTrade(UserTeam, TeamBottom, new List<Athlete>(), new List<Athlete>(), new List<LegacyPick>() { p }, new List<LegacyPick>());
                else
                    SetDefinedTrade(UserTeam, team, new List<Athlete>(), new List<Athlete>(), new List<LegacyPick>(), new List<LegacyPick>() { p });

                if (TradeFinder)
                {
                    TradeFinder = false;
                    Controller.Pop();
                }
            };

            // The same value and status rules choose the offer type, but the type only applies
            // when buying a pick the user does not own.
            buttons[1].OnClick = () =>
            {
                TradeType tradeType = TradeType.Full;
                if (p.Value < 0)
                    tradeType = TradeType.Minimum;
                else if (team.Status == Status.Tanking || team.Status == Status.Retooling)
                    tradeType = TradeType.Future;

                List<LegacyTradeOffer> offers = new List<LegacyTradeOffer>();
                List<LegacyTradeOffer> toAdd = new List<LegacyTradeOffer>();
                if (p.Owner != UserTeam.Id)
                    toAdd = SportLeague.Instance.TradeAI.Buy(p, UserTeam, tradeType, false);
                else
                    toAdd = SportLeague.Instance.TradeAI.Sell(p, UserTeam, TradeType.Future, false);

                // Keeps one offer per partner team, and the first offer from each Two.Id wins.
                // Since only one Buy or Sell list is gathered here, this only drops repeats.
                foreach (var offer in toAdd)
                {
                    if (offers.Count(x => x.Two.Id == offer.Two.Id) == 0)
                        offers.Add(offer);
                }

                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();

                if (offers.Count > 0)
                {
                    TradeNotification notification = new TradeNotification(offers);
                    notification.SetDismissable(true);
                    notification.GetDecline().OnClick = new Action(() =>
                    {
                        Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                    });
                    notification.GetAccept().OnClick = new Action(() =>
                    {
                        List<CustomButton> confirmButtons = LayoutFactory.GetButtons(
                        new List<string>() { "TRADE", "CANCEL" },
                        new List<bool>() { false, true });
                        // Handles confirmation like the athlete menu: the alert is popped only if
                        // it was pushed, and a failed trade shows an error.
                        confirmButtons[0].OnClick = new Action(async () =>
                        {
                            if (SportLeague.Instance.GameConfig.ConfirmTrade)
                                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();

                            bool done = SportLeague.Instance.Trade(notification.TradeOffer);
                            if (done)
                            {
                                if (SportLeague.Instance.GameConfig.ConfirmTrade)
                                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();

                                ShowPage(1);
                                if (TradeFinder)
                                {
                                    TradeFinder = false;
                                    Controller.Pop();
                                }
                            }
                            else
                                Controller.Notification("Trade failed", NotificationType.Error);
                        });

                        confirmButtons[1].OnClick = new Action(() =>
                        {
                            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                        });

                        if (SportLeague.Instance.GameConfig.ConfirmTrade)
                            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Alert(SportLeague.Instance.UserTeam, "Are you sure?", "", confirmButtons, true, true));
                        else
                            confirmButtons[0].OnClick();
                    });
                    notification.GetEdit().OnClick = new Action(() =>
                    {
                        Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                        SetDefinedTrade(notification.TradeOffer);
                        ShowPage(0);
                        if (TradeFinder)
                        {
                            TradeFinder = false;
                            Controller.Pop();
                        }
                    });
                    Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(notification);
                }
                else
                    Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Alert(team, "No trade found", "", null, false, true));
            };

            buttons[2].OnClick = new Action(() =>
            {
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
            });

            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Alert(team, p.ToString(), "", buttons, true, true));
        }

        /// <summary>
        /// Fires when the team picker loses focus, and SelectedIndex is -1 when nothing is chosen.
        /// The index is used directly on Teams, so Teams must list teams in the picker's order. The
        /// chosen team's trade block is shown, and any team other than the user's also becomes the
        /// builder's bottom team.
        /// </summary>
        void Picker_Unfocused(object sender, FocusEventArgs e)
        {
            int selectedIndex = picker.SelectedIndex;
            if (selectedIndex >= 0)
            {
                var selectedTeam = Teams[selectedIndex];
                SetTradeBlock(selectedTeam);
                if (selectedTeam != UserTeam)
                    ChangeBottomTeam(selectedTeam, true);
            }
        }

        /// <summary>
        /// Page 0 is the trade builder and page 1 the trade block. Page 2 pushes the history page
        /// on top and changes neither the visible section nor ActivePage. Any other number only
        /// sets ActivePage.
        /// </summary>
        void ShowPage(int page)
        {
            if (page != 2)
                ActivePage = page;
            if (page == 0)
            {
                sv.IsVisible = true;
                stkTradeBlock.IsVisible = false;
                SetInfo();
                SetGameController();
            }
            else if (page == 1)
            {
                // The trade block opens on the user's team the first time, then stays on the last
                // team shown.
                if (TeamBlock == null)
                    TeamBlock = UserTeam;
                sv.IsVisible = false;
                stkTradeBlock.IsVisible = true;
                SetTradeBlock(TeamBlock);
                SetGameController();
            }
            else if (page == 2)
            {
                SetHistory();
            }
        }

        /// <summary>
        /// Creates a new history page on each call and pushes it over this page.
        /// </summary>
        void SetHistory()
        {
            TradeHistory tradeHistory = new TradeHistory();
            Controller.Push(tradeHistory, true);
        }

        /// <summary>
        /// Returns one retention value per selected player, in PlayersTop or PlayersBottom order,
        /// read from that player's card. Each player must have a card with the same Player.Id, or
        /// First throws. An empty player list gives an empty result.
        /// </summary>
        List<float> GetRetentionList(bool top)
        {
            List<TradeCard> cards = null;
            List<Athlete> players = null;
            List<float> retention = new List<float>();
            if (top)
            {
                cards = TopTradeCards;
                players = PlayersTop;
            }
            else
            {
                cards = BottomTradeCards;
                players = PlayersBottom;
            }

            foreach (var p in players)
            {
                var tradeCard = cards.First(x => x.Player.Id == p.Id);
                retention.Add(tradeCard.Retention);
            }

            return retention;
        }

        /// <summary>
        /// Moves each pick to team by saving an edited copy, unless the move leaves the pick as the
        /// league already stores it.
        /// </summary>
        void TradePick(LegacyTeam team, List<LegacyPick> picks)
        {
            foreach (var p in picks)
            {
                // The copy's owner is changed, so the pick stored in the league is left untouched.
                LegacyPick pickTmp = p.Copy();
                pickTmp.Owner = team.Id;

                string loadPickString = pickTmp.GetLoadString();
                LegacyPick dataPick = SportLeague.Instance.PickList.First(x => x.Id == pickTmp.Id);
                string dataPickString = dataPick.GetLoadString();
                // Equal load strings mean the moved copy matches the pick stored in PickList, so
                // no edit needs to be kept.
                bool optionsChanged = dataPickString != loadPickString;

                if (optionsChanged)
                {
                    SportLeague.Instance.ActiveRoster.SavePick(loadPickString);
                    pickTmp.Edited = true;
                    // EditedPick keeps one entry per pick id here: a new id is appended, and an
                    // existing one is replaced in place, so its position is kept.
                    if (SportLeague.Instance.EditedPick.Count(x => x.Id == pickTmp.Id) == 0)
                        SportLeague.Instance.EditedPick.Add(pickTmp);
                    else
                    {
                        LegacyPick pick = SportLeague.Instance.EditedPick.First(x => x.Id == pickTmp.Id);
                        SportLeague.Instance.EditedPick[SportLeague.Instance.EditedPick.IndexOf(pick)] = pickTmp;
                    }
                }
                else
                {
                    // Drops both the in-memory edit and the saved pick, so the stored form of the
                    // pick applies again.
                    SportLeague.Instance.EditedPick.RemoveAll(x => x.Id == pickTmp.Id);
                    SportLeague.Instance.ActiveRoster.DeletePick(pickTmp.Id);
                }
            }
        }

        /// <summary>
        /// Shows both teams again as they stand after the trade, so their cap space and contract
        /// counts are read afresh.
        /// </summary>
        void SetActiveRoster()
        {
            topTeamTrade.SetTeam(TeamTop);
            bottomTeamTrade.SetTeam(TeamBottom);
        }

        /// <summary>
        /// Forgets the card last touched and the rows chosen in the trade list, whose players
        /// have just changed teams.
        /// </summary>
        void ClearRoster()
        {
            LastTouched = null;
            TradeList.ResetSelected(new List<int>());
        }
    }
}
