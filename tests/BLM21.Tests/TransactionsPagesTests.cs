/*
 * Drives a career through the app's pages in xUnit tests and checks the league model and the
 * popups after each step. Each test starts a career, opens pages, presses cards, rows and popup
 * buttons, and then asserts on teams, contracts, picks, staff, scouts, news and trade history.
 * Private helpers wrap the repeated UI steps. Press runs a view's pressed-effect command, PressRow
 * taps a list row found by its text, and Choose and LastPopupText work on the top of the popup
 * stack. SimNextDay advances one day from the office calendar, and ProposeTrade fills the trade
 * cards. Most UI steps are followed by HostApp.RunUiLoop, so that pushed pages and popups exist
 * before the next step reads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BasketballLegacyManager.Model;
using BLM21;
using BLM21.Control;
using BLM21.Host;
using BLM21.Lists;
using BLM21.Notifications;
using BLM21.Renderer;
using BLM21.View;
using LegacyCore.Model;
using LegacyCore.Utils;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace BLM21Tests
{
    /// <summary>
    /// Trades, signings and staff through the app's pages, on a career started through them.
    /// </summary>
    [Collection("App")]
    public class TransactionsPagesTests
    {

        /// <summary>
        /// Runs the press command of the view or of the first view inside it that has one.
        /// </summary>
        private static void Press(Xamarin.Forms.View view)
        {
            // The view itself comes first in the sequence, ahead of its descendants, so its own
            // command wins over a child's. First throws if neither the view nor any descendant has
            // a command.
            Xamarin.Forms.View pressed = new[] { view }.Concat(AppFixture.Descendants(view).OfType<Xamarin.Forms.View>()).First(x => PressedEffect.GetCommand(x) != null);
            // The parameter is read from the same view as the command, so the command gets exactly
            // what that view was set up to pass.
            PressedEffect.GetCommand(pressed).Execute(PressedEffect.GetCommandParameter(pressed));
            // Runs queued UI work, such as a page push or a popup, before the caller inspects the
            // current page.
            HostApp.RunUiLoop();
        }

        /// <summary>
        /// Taps the row of the page's first list that shows the text in one of its columns.
        /// </summary>
        private static void PressRow(Page page, string text)
        {
            // Only the first DataListView in descendant order is searched, even when the page
            // holds several lists.
            DataListView list = AppFixture.Descendants(page).OfType<DataListView>().First();
            // Cells are trimmed before comparing, so padded columns still match. Any column may
            // match, and the first matching row wins. This is why several tests pick someone whose
            // short name is unique.
            RowItem row = list.RowItems.First(x => x.Text.Any(y => y.Trim() == text));
            // The click is keyed by the row's first column. In the scout assignment list that
            // column is a 1-based row number.
            list.Press(new RowItemClick(row.Text[0]));
            HostApp.RunUiLoop();
        }

        /// <summary>
        /// Clicks the top popup's button.
        /// </summary>
        private static void Choose(string text)
        {
            // Clicks on the last popup in the stack, which is the topmost one. Unlike the other
            // helpers, this does not run the UI loop itself.
            AppFixture.Click(PopupNavigation.Instance.PopupStack.Last(), text);
        }

        /// <summary>
        /// Simulates the next day from its cell in the office's calendar, as the user does (the
        /// office is shown again so that its week holds that day), and waits for the popup the
        /// simulation stops on.
        /// </summary>
        private static T SimNextDay<T>(App app, Func<T, bool> shown) where T : class
        {
            LegacySportLeague league = SportLeague.Instance;
            AppFixture.Open<Calendar>(app, "Calendar");
            Office office = AppFixture.Open<Office>(app, "Office");
            // Reads DayList by position at Today.Id + 1, so day ids are treated as positions in
            // the list.
            LegacyDay next = league.DayManager.DayList[league.Today.Id + 1];
            // Tapping the day's cell opens a popup whose button names that date.
            AppFixture.Descendants(office).OfType<CalendarItem>().First(x => x.Day.Id == next.Id).Tapped();
            HostApp.RunUiLoop();
            // Builds the button text from the date formatted as day, full month name and year, in
            // upper case. DateTime.ToString takes the month name from the current culture.
            AppFixture.Click(PopupNavigation.Instance.PopupStack.Last(), "SIM TO " + next.Date.ToString("d MMMM yyyy").ToUpper());
            // Polls up to 200 rounds of 20 ms sleeps, roughly four seconds of sleeping, until the
            // top popup is a T and the predicate accepts it.
            for (int i = 0; i < 200 && !(PopupNavigation.Instance.PopupStack.Last() is T popup && shown(popup)); i++)
            {
                // Sleeps and then runs the UI loop, so popups posted during the wait reach the
                // stack.
                Thread.Sleep(20);
                HostApp.RunUiLoop();
            }
            // If the rounds run out, IsType fails the test here. Only the type is checked at this
            // point; the predicate is not checked again.
            return Assert.IsType<T>(PopupNavigation.Instance.PopupStack.Last());
        }

        /// <summary>
        /// Simulates to the 7th of September, when scouting opens, and shows the Staff page's
        /// Scouts tab.
        /// </summary>
        private static Staff OpenScoutsWhenScoutingOpens(App app)
        {
            LegacySportLeague league = SportLeague.Instance;
            // The sim target is the day with that date in the league's current year. First throws
            // if DayList has no such day.
            league.Sim(league.DayManager.DayList.First(x => x.Date == new DateTime(league.Year, 9, 7)).Id);
            Staff page = AppFixture.Open<Staff>(app, "Staff");
            // Page tabs are CustomLabels chosen by their text, and OnClick switches to that tab.
            AppFixture.Descendants(page).OfType<CustomLabel>().First(x => x.Text == "Scouts").OnClick();
            HostApp.RunUiLoop();
            return page;
        }

        /// <summary>
        /// Joins the non-empty texts of every Label inside the top popup with spaces. Assertions
        /// therefore test for a fragment with Contains instead of matching a single label.
        /// </summary>
        private static string LastPopupText()
        {
            return string.Join(" ", AppFixture.Descendants(PopupNavigation.Instance.PopupStack.Last()).OfType<Label>().Select(x => x.Text).Where(x => !string.IsNullOrEmpty(x)));
        }

        /// <summary>
        /// On the Trade page, the top card of the user's player and the bottom card of the other
        /// team's player, chosen in the trade list each card opens; then TRADE.
        /// </summary>
        private static void ProposeTrade(App app, Trade page, Athlete mine, Athlete theirs)
        {
            // Captured once in descendant order, so the same card objects can be checked after
            // each trade list returns. Cards before index five are the user's side, and those from
            // index five on are the other team's.
            List<TradeCard> cards = AppFixture.Descendants(page).OfType<TradeCard>().ToList();
            // The first empty card on the user's side is pressed, which pushes a TradeList of the
            // user's players.
            Press(cards.First(x => x.Player == null));
            PressRow(Assert.IsType<TradeList>(HostApp.CurrentPage(app)), mine.ShortName);
            // Skip(5) moves past the user's cards, so the first empty card on the other team's
            // side is chosen.
            Press(cards.Skip(5).First(x => x.Player == null));
            PressRow(Assert.IsType<TradeList>(HostApp.CurrentPage(app)), theirs.ShortName);
            // Picking a row pops the trade list back to this same Trade page instance.
            Assert.Same(page, HostApp.CurrentPage(app));
            // The page's TRADE only submits the offer. A legal trade then shows an Alert to
            // confirm, and an illegal one shows a Notification; the callers handle either.
            AppFixture.Click(page, "TRADE");
        }

        [Fact]
        public void A_trade_made_on_the_trade_page_moves_the_players_and_shows_in_trade_history()
        {
            App app = CareerTests.StartCareer();
            LegacySportLeague league = SportLeague.Instance;
            LegacyTeam user = league.UserTeam;
            Trade page = AppFixture.Open<Trade>(app, "Trade");
            // The page opens against the first other team by city; two players of one position
            // and the closest salaries make a trade both caps allow.
            LegacyTeam other = league.TeamList.Where(x => x.Id != user.Id).OrderBy(x => x.City).First();
            // Pairs every user player with each other-team player of the same position and keeps
            // the pair with the smallest salary gap. For example, salaries 5.0 and 4.8, a gap of
            // 0.2, beat 3.0 and 2.5, a gap of 0.5.
            var pair = user.Players.SelectMany(x => other.Players.Where(y => y.GetPosition() == x.GetPosition()).Select(y => new { Mine = x, Theirs = y }))
                .OrderBy(x => Math.Abs(x.Mine.GetSalary() - x.Theirs.GetSalary())).First();
            // Precondition: the verifier accepts this one-for-one offer with no picks, so a
            // failure later lies in the pages.
            Assert.Equal(Response.POSSIBLE, league.Verification.CheckTrade(new LegacyTradeOffer(user, other, new List<Athlete> { pair.Mine }, new List<Athlete> { pair.Theirs }, new List<LegacyPick>(), new List<LegacyPick>())).Item1);

            ProposeTrade(app, page, pair.Mine, pair.Theirs);
            // This TRADE is the confirm alert's button, not the page's button of the same name.
            AppFixture.Click(Assert.IsType<Alert>(PopupNavigation.Instance.PopupStack.Last()), "TRADE");

            // Both the player's TeamId and the team rosters are checked, for each direction.
            Assert.Equal(other.Id, pair.Mine.TeamId);
            Assert.Contains(pair.Mine, other.Players);
            Assert.Equal(user.Id, pair.Theirs.TeamId);
            Assert.Contains(pair.Theirs, user.Players);
            // The success text shows in the popup that follows the confirm.
            Assert.Contains("Trade successful", LastPopupText());

            // History, the page's third tab.
            AppFixture.Descendants(page).OfType<CustomLabel>().First(x => x.Text == "History").OnClick();
            HostApp.RunUiLoop();
            // The History tab replaces the current page with a TradeHistory page.
            TradeHistory history = Assert.IsType<TradeHistory>(HostApp.CurrentPage(app));
            // A new career has no earlier trades, so exactly one entry is expected.
            TradeHistoryHolder trade = Assert.Single(history.Items);
            Assert.Equal(user, trade.One);
            Assert.Equal(other, trade.Two);
            // AwayOne ends with the user's outgoing player and HomeOne with the incoming one.
            // EndsWith allows for a prefix before the name.
            Assert.EndsWith(pair.Mine.ShortName, trade.AwayOne);
            Assert.EndsWith(pair.Theirs.ShortName, trade.HomeOne);
            // Five slots per side, with the incoming player's id first and the outgoing player's
            // id after the five. For example, a mine id of 12 and a theirs id of 34 give
            // "34;-1;-1;-1;-1;12;-1;-1;-1;-1".
            Assert.Equal(pair.Theirs.Id + ";-1;-1;-1;-1;" + pair.Mine.Id + ";-1;-1;-1;-1", trade.IdString);
        }

        [Fact]
        public void Picks_chosen_on_the_trade_page_go_on_their_cards_and_are_traded()
        {
            App app = CareerTests.StartCareer();
            LegacySportLeague league = SportLeague.Instance;
            LegacyTeam user = league.UserTeam;
            Trade page = AppFixture.Open<Trade>(app, "Trade");
            LegacyTeam other = league.TeamList.Where(x => x.Id != user.Id).OrderBy(x => x.City).First();
            // The user's first-round pick whose id is a player's too, for the other team's
            // second-round pick of that year.
            LegacyPick mine = user.GetPicks().First(x => x.Round == 1 && league.GetPlayer(x.Id) != null);
            // The other team's second-round pick in the same year as the user's pick. First throws
            // if there is none.
            LegacyPick theirs = other.GetPicks().First(x => x.Round == 2 && x.Year == mine.Year);
            List<TradeCard> cards = AppFixture.Descendants(page).OfType<TradeCard>().ToList();
            // Presses a card and selects the pick in the TradeList page that the card opens.
            void choose(TradeCard card, LegacyPick pick)
            {
                Press(card);
                TradeList list = Assert.IsType<TradeList>(HostApp.CurrentPage(app));
                // The list's filter shows the picks; it stays on them for the next card.
                if (list.IsPlayers)
                {
                    ((IMenuItemController)list.Toolbar.First(x => x.Text == "Filter")).Activate();
                    HostApp.RunUiLoop();
                    // The filter opens a popup whose PICKS badge switches the list's content.
                    Badge badge = AppFixture.Descendants(PopupNavigation.Instance.PopupStack.Last()).OfType<Badge>().First(x => x.Text == "PICKS");
                    // The badge is tapped through its own TapGestureRecognizer.
                    badge.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(badge);
                    AppFixture.Click(PopupNavigation.Instance.PopupStack.Last(), "APPLY");
                }
                DataListView rows = AppFixture.Descendants(list).OfType<DataListView>().First();
                // GetRow maps the pick's id to its row, and that row's text is the click key.
                rows.Press(new RowItemClick(rows.GetRow(pick.Id).ToString()));
                HostApp.RunUiLoop();
            }

            // The user's side is filled first and the other team's side second, matching the order
            // asserted below.
            choose(cards.First(x => x.Player == null), mine);
            choose(cards.Skip(5).First(x => x.Player == null), theirs);
            // Both cards show their pick in side order, and no card shows a player.
            Assert.Equal(new[] { mine, theirs }, cards.Select(x => x.Pick).Where(x => x != null));
            Assert.DoesNotContain(cards, x => x.Player != null);
            AppFixture.Click(page, "TRADE");
            AppFixture.Click(Assert.IsType<Alert>(PopupNavigation.Instance.PopupStack.Last()), "TRADE");

            Assert.Contains("Trade successful", LastPopupText());
            // Each pick's Owner now holds the other team's id, compared as a tuple.
            Assert.Equal((other.Id, user.Id), (mine.Owner, theirs.Owner));
        }

        [Fact]
        public void An_illegal_trade_shows_the_message_of_its_response()
        {
            App app = CareerTests.StartCareer();
            LegacySportLeague league = SportLeague.Instance;
            LegacyTeam user = league.UserTeam;
            Trade page = AppFixture.Open<Trade>(app, "Trade");
            LegacyTeam other = league.TeamList.Where(x => x.Id != user.Id).OrderBy(x => x.City).First();
            // The user's best-paid player for the other team's cheapest one.
            Athlete mine = user.Players.OrderByDescending(x => x.GetSalary()).First();
            Athlete theirs = other.Players.OrderBy(x => x.GetSalary()).First();
            (Response, object) check = league.Verification.CheckTrade(new List<Athlete> { mine }, new List<Athlete> { theirs }, new List<LegacyPick>(), new List<LegacyPick>(), user, other, new List<float> { 0 }, new List<float> { 0 });
            // Precondition: the trade must be illegal for the message path to be shown.
            Assert.NotEqual(Response.POSSIBLE, check.Item1);

            ProposeTrade(app, page, mine, theirs);

            // The subject is the team's city or the player's short name, depending on Item2's
            // type, and null for anything else.
            string subject = check.Item2 is LegacyTeam team ? team.City : check.Item2 is Athlete athlete ? athlete.ShortName : null;
            Assert.IsType<Notification>(PopupNavigation.Instance.PopupStack.Last());
            // Picks the GetMessage overload that takes a subject only when a subject exists.
            Assert.Contains(subject == null ? Controller.GetMessage(check.Item1) : Controller.GetMessage(check.Item1, subject), LastPopupText());
            // Neither player moved, and the league recorded no trade.
            Assert.Equal(user.Id, mine.TeamId);
            Assert.Equal(other.Id, theirs.TeamId);
            Assert.Empty(league.TradeHistory);
        }

        [Fact]
        public void A_contract_offered_to_a_free_agent_on_the_free_agency_page_is_signed_during_the_simulation()
        {
            App app = CareerTests.StartCareer();
            LegacySportLeague league = SportLeague.Instance;
            // Another team buys out its weakest player, who becomes a free agent.
            Athlete agent = league.TeamList.First(x => x.Id != league.UserTeam.Id).Players.Where(x => league.GetFreeAgents().All(y => y.ShortName != x.ShortName)).OrderBy(x => x.Overall).First();
            agent.Buyout();
            FreeAgency page = AppFixture.Open<FreeAgency>(app, "Free Agency");

            // Pressing his row pushes a ContractCard.
            PressRow(page, agent.ShortName);
            ContractCard card = Assert.IsType<ContractCard>(HostApp.CurrentPage(app));
            // The card offers what the player asks.
            AppFixture.Click(card, "SEND OFFER");
            Assert.Contains("Offer sent", LastPopupText());
            // Exactly one offer, from the user's team, is pending on the player.
            Assert.Equal(league.UserTeam.Id, Assert.Single(agent.Offers).TeamId);

            // The answer comes with the next day, in the notification the simulation stops on.
            AppFixture.ClosePopup();
            // Any ContractNotification ends the wait, so the predicate is always true.
            ContractNotification answers = SimNextDay<ContractNotification>(app, x => true);

            // Team id, roster and contract all point at the user's team after the signing.
            Assert.Equal(league.UserTeam.Id, agent.TeamId);
            Assert.Contains(agent, league.UserTeam.Players);
            Assert.Equal(league.UserTeam.Id, agent.Contract.TeamId);
            // One answer row. Index 0 holds the full name and index 2 the result.
            string[] answer = Assert.Single(league.ContractAnswer);
            Assert.Equal(new[] { agent.FullName, "Accepted" }, new[] { answer[0], answer[2] });
            // The notification's list has a single string[] item whose first element is that same
            // name.
            Assert.Equal(answer[0], ((string[])Assert.Single(answers.FindByName<ListView>("listview").ItemsSource.Cast<object>()))[0]);
            AppFixture.Click(answers.GetDismiss());
            // Dismissing the notification empties ContractAnswer.
            Assert.Empty(league.ContractAnswer);
        }

        [Fact]
        public void A_coach_hired_from_the_coach_list_joins_the_staff()
        {
            App app = CareerTests.StartCareer();
            LegacySportLeague league = SportLeague.Instance;
            // The cast to Team reaches Coaches and the coach salary cap methods.
            Team user = (Team)league.UserTeam;
            Staff page = AppFixture.Open<Staff>(app, "Staff");
            // The staff is full: a coach is fired first, from his row's menu.
            LegacyCoach fired = user.Coaches.Last();
            // Pressing a coach row opens its menu, and FIRE asks for a YES confirmation.
            PressRow(page, fired.ShortName);
            Choose("FIRE");
            Choose("YES");
            Assert.DoesNotContain(fired, user.Coaches);

            // VIEW MORE pushes the CoachList page.
            AppFixture.Descendants(page).OfType<CustomLabel>().First(x => x.Text == "VIEW MORE").OnClick();
            HostApp.RunUiLoop();
            CoachList list = Assert.IsType<CoachList>(HostApp.CurrentPage(app));
            // Keeps unemployed coaches with a unique short name whose asking salary fits in the
            // cap left after the current hit, then takes the best Overall. For example, a cap of
            // 10 with a hit of 7 leaves 3, so a coach asking 3.5 is out.
            LegacyCoach coach = league.CoachList.Where(x => !x.Employed && league.CoachList.Count(y => y.ShortName == x.ShortName) == 1 && x.GetAskingSalary() <= user.GetCoachSalaryCap() - user.GetCoachSalaryCapHit()).OrderByDescending(x => x.Overall).First();
            PressRow(list, coach.ShortName);
            CoachCard card = Assert.IsType<CoachCard>(HostApp.CurrentPage(app));
            AppFixture.Click(card, "SEND OFFER");

            // A coach answers at once, with no simulated day needed.
            Assert.Contains("Offer accepted", LastPopupText());
            Assert.Contains(coach, user.Coaches);
            Assert.True(coach.Employed);
            Assert.Equal(user.Id, coach.TeamId);
            // After hiring, the coach list is back on top.
            Assert.Same(list, HostApp.CurrentPage(app));

            // The staff news tell both, newest first, and open the coach's card.
            AppFixture.CloseAllPopups();
            (ListView news, List<NewsRowItem> rows) = AppFixture.ShowNews(app, "STAFF");
            // The first two rows are the hire and then the firing, newest first.
            Assert.Equal(new[] { coach.FullName + " is hired by " + user.CityName + ".", fired.FullName + " is fired by " + user.CityName + "." }, rows.Take(2).Select(x => x.Content));
            // Tapping row 0, the hire, opens a CoachCard titled with the coach's full name.
            news.NotifyRowTapped(0);
            HostApp.RunUiLoop();
            Assert.Equal(coach.FullName, Assert.IsType<CoachCard>(HostApp.CurrentPage(app)).Title);
        }

        [Fact]
        public void Profile_in_a_coach_row_menu_opens_the_coach_card()
        {
            App app = CareerTests.StartCareer();
            // Popups are closed so that the row menu becomes the top popup that Choose clicks.
            AppFixture.CloseAllPopups();
            LegacyCoach coach = SportLeague.Instance.UserTeam.Coaches.Last();
            PressRow(AppFixture.Open<Staff>(app, "Staff"), coach.ShortName);
            Choose("PROFILE");
            // The card shows the name in its label named lblName.
            Assert.Equal(coach.FullName, Assert.IsType<CoachCard>(HostApp.CurrentPage(app)).FindByName<Label>("lblName").Text);
        }

        [Fact]
        public void Find_trade_shows_the_offers_of_the_trade_ai_which_the_user_declines_or_accepts()
        {
            App app = CareerTests.StartCareer();
            LegacySportLeague league = SportLeague.Instance;
            LegacyTeam user = league.UserTeam;
            Trade page = AppFixture.Open<Trade>(app, "Trade");
            // FIND TRADE on the Block tab lists the user's players; the best one is offered around.
            AppFixture.Descendants(page).OfType<CustomLabel>().First(x => x.Text == "Block").OnClick();
            // The user's most valuable player is the one offered.
            Athlete mine = user.Players.OrderByDescending(x => x.Value).First();
            // FIND TRADE on the page pushes a TradeList. The row menu's FIND TRADE then asks the
            // trade AI.
            AppFixture.Click(page, "FIND TRADE");
            PressRow(Assert.IsType<TradeList>(HostApp.CurrentPage(app)), mine.ShortName);
            Choose("FIND TRADE");
            TradeNotification offers = Assert.IsType<TradeNotification>(PopupNavigation.Instance.PopupStack.Last());
            // The offered player is on the user's side of the offer.
            Assert.Contains(mine, offers.TradeOffer.PlayerOne);
            Assert.Equal(Response.POSSIBLE, league.Verification.CheckTrade(offers.TradeOffer).Item1);

            // Declining removes the notification, and the player stays with the user.
            AppFixture.Click(offers.GetDecline());
            Assert.DoesNotContain(offers, PopupNavigation.Instance.PopupStack);
            Assert.Equal(user.Id, mine.TeamId);

            // The finder list stays open: the player is asked about again.
            PressRow(Assert.IsType<TradeList>(HostApp.CurrentPage(app)), mine.ShortName);
            Choose("FIND TRADE");
            offers = Assert.IsType<TradeNotification>(PopupNavigation.Instance.PopupStack.Last());
            // The second offer is captured before accepting, because accepting leads to a TRADE
            // confirm popup.
            LegacyTradeOffer offer = offers.TradeOffer;
            AppFixture.Click(offers.GetAccept());
            Choose("TRADE");
            // The outgoing player joins the offer's other team, each incoming player joins the
            // user, and one trade is recorded.
            Assert.Equal(offer.Two.Id, mine.TeamId);
            Assert.All(offer.PlayerTwo, x => Assert.Equal(user.Id, x.TeamId));
            Assert.Single(league.TradeHistory);
        }

        [Fact]
        public void The_contract_list_extends_a_contract_and_buys_one_out_into_dead_cap()
        {
            App app = CareerTests.StartCareer();
            LegacySportLeague league = SportLeague.Instance;
            LegacyTeam user = league.UserTeam;
            // Qualified as BLM21.View.Contract to tell the page apart from the model Contract used
            // further down.
            BLM21.View.Contract page = AppFixture.Open<BLM21.View.Contract>(app, "Contracts");
            // MORE pushes the ContractList page.
            AppFixture.Click(page, "MORE");
            ContractList list = Assert.IsType<ContractList>(HostApp.CurrentPage(app));

            // A signed player's row offers an extension when he is eligible.
            Athlete extended = user.Players.First(x => !x.AutoGenerated && x.MidYearExtensionEligible() && x.Offers.Count == 0);
            // Precondition: the general contract-offer check returns RequestDenied for him, while
            // the row's EXTENSION item still leads to an offer.
            Assert.Equal(Response.RequestDenied, league.Verification.CheckContractOffer(extended, user));
            PressRow(list, extended.ShortName);
            // The row menu's EXTENSION pushes a ContractCard, and SEND OFFER records the offer.
            AppFixture.Click(PopupNavigation.Instance.PopupStack.Last(), "EXTENSION");
            AppFixture.Click(Assert.IsType<ContractCard>(HostApp.CurrentPage(app)), "SEND OFFER");
            Assert.Equal(user.Id, Assert.Single(extended.Offers).TeamId);
            // Pops the card back to the contract list.
            Controller.Pop();
            HostApp.RunUiLoop();

            // The buyout leaves its length and salary as dead cap and the player a free agent.
            Athlete bought = user.Players.Where(x => !x.AutoGenerated && x != extended && x.IsBuyoutEligible()).OrderBy(x => x.Overall).First();
            // Length and salary are read before the buyout changes the contract. The salary
            // depends on the player's age.
            int length = bought.Contract.GetBuyoutLength();
            int salary = bought.Contract.GetBuyoutSalary(bought.Age);
            PressRow(list, bought.ShortName);
            AppFixture.Click(PopupNavigation.Instance.PopupStack.Last(), "BUYOUT");
            // The confirm popup shows the length followed by "x", for example "2x" for two years.
            Assert.Contains(length + "x", LastPopupText());
            AppFixture.Click(PopupNavigation.Instance.PopupStack.Last(), "BUYOUT");
            // The newest dead-cap entry is the last one in the list.
            LegacyContract dead = user.DeadCapSpace.Last();
            Assert.Equal(new object[] { bought.FullName, length, salary }, new object[] { dead.PlayerName, dead.Length, dead.Salary });
            Assert.DoesNotContain(bought, user.Players);
            // He now belongs to the league's UFA team id and is listed among the free agents.
            Assert.Equal(league.UFA_TEAM_ID, bought.TeamId);
            Assert.Contains(bought, league.GetFreeAgents());

            // The extension is answered with the next day; the news tell it and open his card.
            AppFixture.CloseAllPopups();
            ContractNotification answers = SimNextDay<ContractNotification>(app, x => true);
            // One answer row, with the player's full name at index 0 and "Accepted" at index 2.
            Assert.Equal(new[] { extended.FullName, "Accepted" }, new[] { Assert.Single(league.ContractAnswer)[0], league.ContractAnswer[0][2] });
            // The accepted extension is held on the contract's Extension with the user's team id,
            // and his offers are cleared.
            Assert.Equal(user.Id, extended.Contract.Extension.TeamId);
            Assert.Empty(extended.Offers);
            AppFixture.Click(answers.GetDismiss());
            (ListView news, List<NewsRowItem> rows) = AppFixture.ShowNews(app, "CONTRACT");
            // Finds the news row by its text prefix. FindIndex gives -1 when no row matches.
            news.NotifyRowTapped(rows.FindIndex(x => x.Content.StartsWith(extended.FullName + " signs an extension with " + user.CityName)));
            HostApp.RunUiLoop();
            // A PlayerCard is titled with the short name, while a CoachCard shows the full name.
            Assert.Equal(extended.ShortName, Assert.IsType<PlayerCard>(HostApp.CurrentPage(app)).Title);
        }

        [Fact]
        public void A_restricted_free_agent_qualified_on_the_contract_list_is_kept_by_matching_his_offer_sheet()
        {
            App app = CareerTests.StartCareer();
            LegacySportLeague league = SportLeague.Instance;
            LegacyTeam user = league.UserTeam;
            // Matches month and day only and takes the first matching day in DayList.
            LegacyDay day(int month, int date) => league.DayManager.DayList.First(x => x.Date.Month == month && x.Date.Day == date);
            // A young player whose contract ends with the season stays his team's, restricted (the
            // user signs his own players).
            league.GameConfig.AutoSignOwnFreeAgent = false;
            Athlete rfa = user.Players.First(x => x.HadContract && !x.AutoGenerated);
            // A length of 1 makes the contract end with the current season.
            rfa.Contract.Length = 1;
            league.Sim(day(6, 30).Id);
            // After the sim he is a restricted free agent.
            Assert.Equal(ContractStatus.RFA, rfa.ContractStatus);

            BLM21.View.Contract page = AppFixture.Open<BLM21.View.Contract>(app, "Contracts");
            AppFixture.Click(page, "MORE");
            PressRow(Assert.IsType<ContractList>(HostApp.CurrentPage(app)), rfa.ShortName);
            // The row menu's QUALIFY makes him a qualified RFA.
            AppFixture.Click(PopupNavigation.Instance.PopupStack.Last(), "QUALIFY");
            Assert.Equal(ContractStatus.QualifiedRFA, rfa.ContractStatus);
            league.Sim(day(7, 2).Id);
            Assert.Contains(rfa, user.Players);

            // Another team's offer (as the AI makes it) becomes an offer sheet; its alert comes
            // with the next day, and MATCH keeps the player on the sheet's terms.
            LegacyTeam other = league.TeamList.Where(x => x != user).OrderByDescending(x => x.CapSpace).First();
            // Arguments are the team id, the salary and the length, as the assertion on the kept
            // terms confirms.
            LegacyContract sheet = new BasketballLegacyManager.Model.Contract(other.Id, league.MinSalary, 2);
            Assert.Equal(Response.Success, rfa.ContractOffer(sheet, other));
            // One more simulated day turns the accepted offer into an entry in the user's
            // OfferSheetList.
            league.Sim(league.Today.Id + 1);
            Assert.Contains(user.OfferSheetList, x => x.id == rfa.Id);
            AppFixture.CloseAllPopups();
            // Waits for an Alert whose text mentions the offer sheet, because other Alerts may
            // reach the top first.
            SimNextDay<Alert>(app, x => LastPopupText().Contains("offer sheet"));
            Assert.Contains(rfa.FirstName + " " + rfa.LastName + " has received an offer sheet from " + other.City, LastPopupText());
            Choose("MATCH");

            Assert.Contains(rfa, user.Players);
            // He keeps the sheet's minimum salary and two-year length, now with the user's team.
            Assert.Equal(new[] { user.Id, league.MinSalary, 2 }, new[] { rfa.Contract.TeamId, rfa.Contract.Salary, rfa.Contract.Length });
            // Matching clears both the team's sheet list and the player's flag.
            Assert.Empty(user.OfferSheetList);
            Assert.False(rfa.HasOfferSheet);
        }

        [Fact]
        public void A_player_sent_down_on_the_roster_move_page_leaves_the_roster_until_he_is_called_up()
        {
            App app = CareerTests.StartCareer();
            LegacySportLeague league = SportLeague.Instance;
            LegacyTeam user = league.UserTeam;
            league.Sim(league.DayManager.DayList.First(x => x.Date == new DateTime(league.Year, 10, 20)).Id);
            AppFixture.CloseAllPopups();
            RosterMove page = AppFixture.Open<RosterMove>(app, "Roster Move");
            // Opens a card's player list, picks the player, and confirms the move.
            void move(string card, Athlete player)
            {
                page.FindByName<LineupCard>(card).GCButtonA();
                HostApp.RunUiLoop();
                PressRow(Assert.IsType<RosterMoveList>(HostApp.CurrentPage(app)), player.ShortName);
                AppFixture.Click(page.FindByName<CustomButton>("btnConfirm"));
            }
            // The send-down slots are the top ones, the call-up slots the bottom ones.
            Athlete down = user.LineUp.GetOnRoster().GroupBy(x => x.GetPosition()).OrderByDescending(x => x.Count()).First().First();
            move("CU1", down);
            Assert.Contains("Your lineup has been updated", LastPopupText());
            // He leaves the roster but stays on the team's player list.
            Assert.False(user.LineUp.OnRoster(down));
            Assert.Contains(down, user.Players);
            AppFixture.ClosePopup();

            // An SD slot brings him back onto the roster.
            move("SD1", down);
            Assert.True(user.LineUp.OnRoster(down));

            // A position left with fewer than two players is refused with its message.
            AppFixture.ClosePopup();
            List<Athlete> centers = user.LineUp.GetOnRoster().Where(x => x.GetPosition() == (int)BasketballLegacyManager.Utils.Position.C).ToList();
            // Fills slots CU1 to CU(n-1) with all but the last center, without confirming. With
            // three centers, CU1 and CU2 are filled, and the move to CU3 confirms all three.
            for (int i = 0; i < centers.Count - 1; i++)
            {
                page.FindByName<LineupCard>("CU" + (i + 1)).GCButtonA();
                HostApp.RunUiLoop();
                PressRow(Assert.IsType<RosterMoveList>(HostApp.CurrentPage(app)), centers[i].ShortName);
            }
            move("CU" + centers.Count, centers.Last());
            // The refusal shows the LINE_UP_INCOMPLETE message, and no center leaves the roster.
            Assert.Contains(Controller.GetMessage(Response.LINE_UP_INCOMPLETE), LastPopupText());
            Assert.All(centers, x => Assert.True(user.LineUp.OnRoster(x)));
        }

        [Fact]
        public void A_scout_hired_from_the_scout_list_joins_the_team()
        {
            App app = CareerTests.StartCareer();
            LegacySportLeague league = SportLeague.Instance;
            LegacyTeam user = league.UserTeam;
            Staff page = AppFixture.Open<Staff>(app, "Staff");
            AppFixture.Descendants(page).OfType<CustomLabel>().First(x => x.Text == "Scouts").OnClick();
            HostApp.RunUiLoop();
            // HIRE SCOUTS pushes the ScoutList page.
            AppFixture.Click(page, "HIRE SCOUTS");
            ScoutList list = Assert.IsType<ScoutList>(HostApp.CurrentPage(app));
            // Keeps free-agent scouts with a unique short name whom the verifier allows the team
            // to hire, and takes the one with the highest asking salary.
            LegacyScout scout = league.GetScoutFreeAgents().Where(x => league.GetScoutFreeAgents().Count(y => y.ShortName == x.ShortName) == 1 && league.Verification.CheckScout(x, user) == Response.POSSIBLE).OrderByDescending(x => x.GetAskingSalary()).First();
            PressRow(list, scout.ShortName);
            AppFixture.Click(Assert.IsType<ScoutCard>(HostApp.CurrentPage(app)), "SEND OFFER");

            Assert.Contains("Offer accepted", LastPopupText());
            Assert.Contains(scout, user.ScoutList);
            Assert.True(scout.Employed);
            Assert.Equal(user.Id, scout.TeamId);
            // The hired scout is no longer among the free agents.
            Assert.DoesNotContain(scout, league.GetScoutFreeAgents());
        }

        [Fact]
        public void An_ai_offer_arriving_during_the_simulation_is_accepted_from_its_notification()
        {
            App app = CareerTests.StartCareer();
            LegacySportLeague league = SportLeague.Instance;
            LegacyTeam user = league.UserTeam;
            // The AI teams send their offers on the 9th of September (the month's number), for the
            // next day; the office, shown again, has the 10th in its week: it is simulated from
            // its sheet.
            league.Sim(league.DayManager.DayList.First(x => x.Date == new DateTime(league.Year, 9, 9)).Id);
            // Any TradeNotification ends the wait.
            TradeNotification notification = SimNextDay<TradeNotification>(app, x => true);
            LegacyTradeOffer offer = notification.TradeOffer;
            // The user's team is side One of the AI's offer, and the verifier accepts the offer.
            Assert.Equal(user, offer.One);
            Assert.Equal(Response.POSSIBLE, league.Verification.CheckTrade(offer).Item1);

            // Accept leads to a TRADE confirm popup.
            AppFixture.Click(notification.GetAccept());
            AppFixture.Click(PopupNavigation.Instance.PopupStack.Last(), "TRADE");

            // The players move both ways, and the other team's picks now belong to the user.
            Assert.All(offer.PlayerOne, x => Assert.Equal(offer.Two.Id, x.TeamId));
            Assert.All(offer.PlayerTwo, x => Assert.Equal(user.Id, x.TeamId));
            Assert.All(offer.PickTwo, x => Assert.Equal(user.Id, x.Owner));
            Assert.Single(league.TradeHistory);
            // The day's trade notification is removed from the league once it is handled.
            Assert.DoesNotContain(league.Notifications, x => x.IsTrade && x.DayID == league.Today.Id);
        }

        [Fact]
        public void Editing_an_ai_offer_opens_the_trade_page_with_its_players()
        {
            App app = CareerTests.StartCareer();
            LegacySportLeague league = SportLeague.Instance;
            league.Sim(league.DayManager.DayList.First(x => x.Date == new DateTime(league.Year, 9, 9)).Id);
            TradeNotification notification = SimNextDay<TradeNotification>(app, x => true);
            LegacyTradeOffer offer = notification.TradeOffer;

            // Edit pushes the Trade page filled with the offer.
            AppFixture.Click(notification.GetEdit());

            Trade page = Assert.IsType<Trade>(HostApp.CurrentPage(app));
            List<Athlete> shown = AppFixture.Descendants(page).OfType<TradeCard>().Where(x => x.Player != null).Select(x => x.Player).ToList();
            // Both sides' players are compared as one set, sorted by id.
            Assert.Equal(offer.PlayerOne.Concat(offer.PlayerTwo).OrderBy(x => x.Id), shown.OrderBy(x => x.Id));
            Assert.DoesNotContain(league.Notifications, x => x.IsTrade && x.DayID == league.Today.Id);
        }

        [Fact]
        public void A_scout_assigned_on_the_scout_assignment_page_reports_on_the_chosen_prospects()
        {
            App app = CareerTests.StartCareer();
            LegacySportLeague league = SportLeague.Instance;
            Staff page = OpenScoutsWhenScoutingOpens(app);
            // The first scout item whose scout is employed.
            ScoutItem item = AppFixture.Descendants(page).OfType<ScoutItem>().First(x => x.Scout.Employed);
            // Clicking the item opens its menu, and ASSIGN PROSPECTS pushes the ScoutAssignment
            // page.
            item.OnClick();
            Choose("ASSIGN PROSPECTS");
            ScoutAssignment assignment = Assert.IsType<ScoutAssignment>(HostApp.CurrentPage(app));

            // The region's two best prospects no other scout follows are chosen.
            DataListView list = AppFixture.Descendants(assignment).OfType<DataListView>().First();
            List<int> chosen = new List<int>();
            // Selects the first two rows of the assignment list.
            foreach (RowItem row in list.RowItems.Take(2))
            {
                list.Press(new RowItemClick(row.Text[0]));
                // The first column is a 1-based row number, so GetId receives it minus one. For
                // example, "1" gives GetId(0).
                chosen.Add(list.GetId(Convert.ToInt32(row.Text[0]) - 1));
            }
            AppFixture.Click(assignment, "SET ASSIGNMENT");

            Assert.Contains("Prospects updated", LastPopupText());
            // The scout's Prospect list equals the chosen ids in order, and all of them play in
            // his region.
            Assert.Equal(chosen, item.Scout.Prospect);
            Assert.All(chosen, x => Assert.Equal(item.Scout.AssignementRegion, league.RookieList.Single(y => y.Id == x).PlayingCountry));
            Assert.Same(page, HostApp.CurrentPage(app));

            // Ten weeks on, the chosen prospects are known better; the region's others are not.
            Dictionary<int, int> tiers = league.RookieList.ToDictionary(x => x.Id, x => x.Tier);
            // 70 days is ten weeks.
            league.Sim(league.Today.Id + 70);
            // The assignment length falls from 24 by one for each of the ten weeks.
            Assert.Equal(24 - 10, item.Scout.AssignementLenght);
            // A rookie's tier rose exactly when he was chosen and started at or below EXCELLENT.
            // Every other rookie keeps his tier.
            Assert.All(league.RookieList, x => Assert.Equal(chosen.Contains(x.Id) && tiers[x.Id] <= LegacyScoutLevel.EXCELLENT, x.Tier > tiers[x.Id]));
            // The prospects page shows what is known: the type from the first tier on.
            Prospect prospects = AppFixture.Open<Prospect>(app, "Prospects");
            DataListView rows = AppFixture.Descendants(prospects).OfType<DataListView>().Single();
            // Column 5 shows the player type once the tier is 1 or more, and is empty at tier 0.
            Assert.All(chosen.Select(x => (Rookie)league.GetRookie(x)), x => Assert.Equal(x.Tier >= 1 ? x.PlayerType.ToString() : "", rows.RowItems.Single(y => rows.GetId(Convert.ToInt32(y.Text[0]) - 1) == x.Id).Text[5]));
        }

        [Fact]
        public void Auto_assign_sends_each_scout_to_a_region_the_assignment_page_offers_with_its_prospects()
        {
            App app = CareerTests.StartCareer();
            LegacySportLeague league = SportLeague.Instance;
            Staff page = OpenScoutsWhenScoutingOpens(app);
            // AUTO ASSIGN sets a region and prospects for each of the team's scouts.
            AppFixture.Descendants(page).OfType<CustomLabel>().First(x => x.Text == "AUTO ASSIGN").OnClick();
            HostApp.RunUiLoop();

            // The team's second scout comes from outside the USA.
            ScoutItem item = AppFixture.Descendants(page).OfType<ScoutItem>().Single(x => x.Scout.Employed && x.Scout.Nationality != Country.USA);
            LegacyScout scout = item.Scout;
            Assert.NotEmpty(scout.Prospect);
            Assert.All(scout.Prospect, x => Assert.Equal(scout.AssignementRegion, league.GetRookie(x).PlayingCountry));
            item.OnClick();
            Choose("ASSIGN PROSPECTS");
            ScoutAssignment assignment = Assert.IsType<ScoutAssignment>(HostApp.CurrentPage(app));
            // The picker's index is the region's position in GetMainScoutGenerationCountries.
            Assert.Equal(league.GetMainScoutGenerationCountries().IndexOf(scout.AssignementRegion.Value), assignment.FindByName<Picker>("picker").SelectedIndex);
            Assert.NotEmpty(AppFixture.Descendants(assignment).OfType<DataListView>().First().RowItems);
        }

        [Fact]
        public void The_trade_block_and_untradeable_lists_edited_on_the_block_tab_are_kept_by_the_trade_ai()
        {
            App app = CareerTests.StartCareer();
            LegacySportLeague league = SportLeague.Instance;
            LegacyTeam user = league.UserTeam;
            Trade page = AppFixture.Open<Trade>(app, "Trade");
            AppFixture.Descendants(page).OfType<CustomLabel>().First(x => x.Text == "Block").OnClick();
            HostApp.RunUiLoop();
            // The History tab pushes its page over the block tab, which stays on screen.
            AppFixture.Descendants(page).OfType<CustomLabel>().First(x => x.Text == "History").OnClick();
            HostApp.RunUiLoop();
            // Pops the History page, returning to the block tab.
            Controller.Pop();
            HostApp.RunUiLoop();
            // The first EDIT badge edits the trade block and the second edits the untradeable
            // list, as the checks below show.
            List<Badge> edits = AppFixture.Descendants(page).OfType<Badge>().Where(x => x.Text == "EDIT").ToList();
            // The least valuable non-generated player goes on the block, and the most valuable one
            // is made untradeable.
            Athlete offered = user.Players.Where(x => !x.AutoGenerated).OrderBy(x => x.Value).First();
            Athlete kept = user.Players.OrderByDescending(x => x.Value).First();

            edits[0].Tapped();
            HostApp.RunUiLoop();
            // Pressing a row in the GenericView adds the player to that list.
            PressRow(Assert.IsType<GenericView>(HostApp.CurrentPage(app)), offered.ShortName);
            Controller.Pop();
            HostApp.RunUiLoop();
            edits[1].Tapped();
            HostApp.RunUiLoop();
            PressRow(Assert.IsType<GenericView>(HostApp.CurrentPage(app)), kept.ShortName);
            Controller.Pop();
            HostApp.RunUiLoop();
            // Back on the trade page, the block tab lists both.
            List<DataListView> lists = AppFixture.Descendants(page).OfType<DataListView>().ToList();
            // Each name must appear in some row of one of the page's lists.
            Assert.All(new[] { offered, kept }, x => Assert.Contains(lists, y => y.RowItems.Any(z => z.Text.Any(w => w.Trim() == x.ShortName))));

            // Applies the block lists to the trade AI before its methods are queried.
            league.TradeAI.SetTradeBlocks();
            Assert.True(user.TradeBlock.IsOnTheBlock(offered));
            Assert.True(user.TradeBlock.IsUntradeable(kept));
            // No team is offered the untradeable player.
            LegacyTeam other = league.TeamList.First(x => x.Id != user.Id);
            // Buying the untradeable player from another team yields no offers, and none of the
            // sale offers for the blocked player include him.
            Assert.Empty(league.TradeAI.Buy(kept, other, TradeType.Full));
            Assert.DoesNotContain(league.TradeAI.Sell(offered, user, TradeType.Full), x => x.PlayerOne.Contains(kept));
        }
    }
}
