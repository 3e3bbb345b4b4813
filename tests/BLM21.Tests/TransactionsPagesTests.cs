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
        /// Taps the drawer item and waits for its page (the drawer opens pages after a short delay).
        /// </summary>
        private static T Open<T>(App app, string item) where T : Page
        {
            AppFixture.Descendants(app.MainPage).OfType<DrawerItem>().First(x => x.Text == item).Tapped();
            for (int i = 0; i < 200 && !(HostApp.CurrentPage(app) is T); i++)
            {
                Thread.Sleep(20);
            }
            return Assert.IsType<T>(HostApp.CurrentPage(app));
        }

        /// <summary>
        /// Runs the press command of the view or of the first view inside it that has one.
        /// </summary>
        private static void Press(Xamarin.Forms.View view)
        {
            Xamarin.Forms.View pressed = new[] { view }.Concat(AppFixture.Descendants(view).OfType<Xamarin.Forms.View>()).First(x => PressedEffect.GetCommand(x) != null);
            PressedEffect.GetCommand(pressed).Execute(PressedEffect.GetCommandParameter(pressed));
        }

        /// <summary>
        /// Taps the row of the page's first list that shows the text in one of its columns.
        /// </summary>
        private static void PressRow(Page page, string text)
        {
            DataListView list = AppFixture.Descendants(page).OfType<DataListView>().First();
            RowItem row = list.RowItems.First(x => x.Text.Any(y => y.Trim() == text));
            list.Press(new RowItemClick(row.Text[0]));
        }

        private static void Click(Element page, string text)
        {
            ((IButtonController)AppFixture.Descendants(page).OfType<Button>().First(x => x.Text == text && x.IsVisible)).SendClicked();
        }

        /// <summary>
        /// Runs the action of the top popup's button. The alert's own closing on the click is left
        /// out: on the phone it comes while the action's pop is still animating and changes
        /// nothing, where the stand-in's pops complete at once.
        /// </summary>
        private static void Choose(string text)
        {
            AppFixture.Descendants(PopupNavigation.Instance.PopupStack.Last()).OfType<CustomButton>().First(x => x.Text == text).OnClick();
        }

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
            List<TradeCard> cards = AppFixture.Descendants(page).OfType<TradeCard>().ToList();
            Press(cards.First(x => x.Player == null));
            PressRow(Assert.IsType<TradeList>(HostApp.CurrentPage(app)), mine.ShortName);
            Press(cards.Skip(5).First(x => x.Player == null));
            PressRow(Assert.IsType<TradeList>(HostApp.CurrentPage(app)), theirs.ShortName);
            Assert.Same(page, HostApp.CurrentPage(app));
            Click(page, "TRADE");
        }

        [Fact]
        public void A_trade_made_on_the_trade_page_moves_the_players_and_shows_in_trade_history()
        {
            App app = CareerTests.StartCareer();
            LegacySportLeague league = SportLeague.Instance;
            LegacyTeam user = league.UserTeam;
            Trade page = Open<Trade>(app, "Trade");
            // The page opens against the first other team by city; two players of one position
            // and the closest salaries make a trade both caps allow.
            LegacyTeam other = league.TeamList.Where(x => x.Id != user.Id).OrderBy(x => x.City).First();
            var pair = user.Players.SelectMany(x => other.Players.Where(y => y.GetPosition() == x.GetPosition()).Select(y => new { Mine = x, Theirs = y }))
                .OrderBy(x => Math.Abs(x.Mine.GetSalary() - x.Theirs.GetSalary())).First();
            Assert.Equal(Response.POSSIBLE, league.Verification.CheckTrade(new LegacyTradeOffer(user, other, new List<Athlete> { pair.Mine }, new List<Athlete> { pair.Theirs }, new List<LegacyPick>(), new List<LegacyPick>())).Item1);

            ProposeTrade(app, page, pair.Mine, pair.Theirs);
            Click(Assert.IsType<Alert>(PopupNavigation.Instance.PopupStack.Last()), "TRADE");

            Assert.Equal(other.Id, pair.Mine.TeamId);
            Assert.Contains(pair.Mine, other.Players);
            Assert.Equal(user.Id, pair.Theirs.TeamId);
            Assert.Contains(pair.Theirs, user.Players);
            Assert.Contains("Trade successful", LastPopupText());

            // History, the page's third tab.
            AppFixture.Descendants(page).OfType<CustomLabel>().First(x => x.Text == "History").OnClick();
            TradeHistory history = Assert.IsType<TradeHistory>(HostApp.CurrentPage(app));
            TradeHistoryHolder trade = Assert.Single(history.Items);
            Assert.Equal(user, trade.One);
            Assert.Equal(other, trade.Two);
            Assert.EndsWith(pair.Mine.ShortName, trade.AwayOne);
            Assert.EndsWith(pair.Theirs.ShortName, trade.HomeOne);
            Assert.Equal(pair.Theirs.Id + ";-1;-1;-1;-1;" + pair.Mine.Id + ";-1;-1;-1;-1", trade.IdString);
        }

        [Fact]
        public void An_illegal_trade_shows_the_message_of_its_response()
        {
            App app = CareerTests.StartCareer();
            LegacySportLeague league = SportLeague.Instance;
            LegacyTeam user = league.UserTeam;
            Trade page = Open<Trade>(app, "Trade");
            LegacyTeam other = league.TeamList.Where(x => x.Id != user.Id).OrderBy(x => x.City).First();
            // The user's best-paid player for the other team's cheapest one.
            Athlete mine = user.Players.OrderByDescending(x => x.GetSalary()).First();
            Athlete theirs = other.Players.OrderBy(x => x.GetSalary()).First();
            (Response, object) check = league.Verification.CheckTrade(new List<Athlete> { mine }, new List<Athlete> { theirs }, new List<LegacyPick>(), new List<LegacyPick>(), user, other, new List<float> { 0 }, new List<float> { 0 });
            Assert.NotEqual(Response.POSSIBLE, check.Item1);

            ProposeTrade(app, page, mine, theirs);

            string subject = check.Item2 is LegacyTeam team ? team.City : check.Item2 is Athlete athlete ? athlete.ShortName : null;
            Assert.IsType<Notification>(PopupNavigation.Instance.PopupStack.Last());
            Assert.Contains(subject == null ? Controller.GetMessage(check.Item1) : Controller.GetMessage(check.Item1, subject), LastPopupText());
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
            Athlete agent = league.TeamList.First(x => x.Id != league.UserTeam.Id).Players.OrderBy(x => x.Overall).First();
            agent.Buyout();
            FreeAgency page = Open<FreeAgency>(app, "Free Agency");

            PressRow(page, agent.ShortName);
            ContractCard card = Assert.IsType<ContractCard>(HostApp.CurrentPage(app));
            // The card offers what the player asks.
            Click(card, "SEND OFFER");
            Assert.Contains("Offer sent", LastPopupText());
            Assert.Equal(league.UserTeam.Id, Assert.Single(agent.Offers).TeamId);

            league.Sim(league.Today.Id + 1);

            Assert.Equal(league.UserTeam.Id, agent.TeamId);
            Assert.Contains(agent, league.UserTeam.Players);
            Assert.Equal(league.UserTeam.Id, agent.Contract.TeamId);
            string[] answer = Assert.Single(league.ContractAnswer);
            Assert.Equal(new[] { agent.FullName, "Accepted" }, new[] { answer[0], answer[2] });
        }

        [Fact]
        public void A_coach_hired_from_the_coach_list_joins_the_staff()
        {
            App app = CareerTests.StartCareer();
            LegacySportLeague league = SportLeague.Instance;
            Team user = (Team)league.UserTeam;
            Staff page = Open<Staff>(app, "Staff");
            // The staff is full: a coach is fired first, from his row's menu.
            LegacyCoach fired = user.Coaches.Last();
            PressRow(page, fired.ShortName);
            Choose("FIRE");
            Choose("YES");
            Assert.DoesNotContain(fired, user.Coaches);

            AppFixture.Descendants(page).OfType<CustomLabel>().First(x => x.Text == "VIEW MORE").OnClick();
            CoachList list = Assert.IsType<CoachList>(HostApp.CurrentPage(app));
            LegacyCoach coach = league.CoachList.Where(x => !x.Employed && x.GetAskingSalary() <= user.GetCoachSalaryCap() - user.GetCoachSalaryCapHit()).OrderByDescending(x => x.Overall).First();
            PressRow(list, coach.ShortName);
            CoachCard card = Assert.IsType<CoachCard>(HostApp.CurrentPage(app));
            Click(card, "SEND OFFER");

            Assert.Contains("Offer accepted", LastPopupText());
            Assert.Contains(coach, user.Coaches);
            Assert.True(coach.Employed);
            Assert.Equal(user.Id, coach.TeamId);
            Assert.Same(list, HostApp.CurrentPage(app));
        }
    }
}
