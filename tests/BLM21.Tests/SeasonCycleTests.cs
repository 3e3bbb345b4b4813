using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BasketballLegacyManager.Model;
using LegacyCore.Model;
using LegacyCore.Utils;
using BLM21;
using BLM21.Host;
using BLM21.Lists;
using BLM21.Notifications;
using BLM21.Renderer;
using BLM21.View;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace BLM21Tests
{
    [Collection("App")]
    public class SeasonCycleTests
    {
        private static LegacyDay Day(LegacySportLeague league, int month, int day)
        {
            return league.DayManager.DayList.First(x => x.Date.Month == month && x.Date.Day == day);
        }

        /// <summary>
        /// Lets the UI loop run until the condition holds: the sim and the pages the drawer opens
        /// come in the background.
        /// </summary>
        private static void WaitUntil(Func<bool> done)
        {
            Assert.True(AppFixture.RunUiLoopUntil(done));
        }

        /// <summary>
        /// Waits for the popup the running sim shows.
        /// </summary>
        private static T WaitFor<T>(Func<T, bool> shown) where T : class
        {
            WaitUntil(() => PopupNavigation.Instance.PopupStack.OfType<T>().Any(shown));
            return PopupNavigation.Instance.PopupStack.OfType<T>().First(shown);
        }

        /// <summary>
        /// Waits for the alert with which the game over stops the sim, then for the sim's pass to
        /// end: after the alert it still runs the day's checks and notifications, on the league
        /// that the next test's start replaces.
        /// </summary>
        private static void WaitForGameOver(string title)
        {
            WaitFor<Alert>(x => x.TitleText == title);
            Thread.Sleep(1000);
        }

        /// <summary>
        /// Sims the next day from its cell in the office's calendar, as the user does (the office is
        /// opened again through the drawer, so that its week holds today).
        /// </summary>
        private static void SimNextDay(App app)
        {
            LegacySportLeague league = SportLeague.Instance;
            AppFixture.Open<Calendar>(app, "Calendar");
            Office office = AppFixture.Open<Office>(app, "Office");
            LegacyDay next = league.DayManager.DayList.First(x => x.Id == league.Today.Id + 1);
            CalendarItem cell = AppFixture.Descendants(office).OfType<CalendarItem>().First(x => x.Day.Id == next.Id);
            cell.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(cell);
            HostApp.RunUiLoop();
            AppFixture.Click(PopupNavigation.Instance.PopupStack.Last(), "SIM TO " + next.Date.ToString("d MMMM yyyy").ToUpper());
        }

        [Fact]
        public void A_season_runs_its_playoffs_awards_and_off_season_into_the_next_year()
        {
            App app = CareerTests.StartCareer();
            LegacySportLeague league = SportLeague.Instance;
            int year = league.Year;
            // The user's team, without a win in the last days of the season, misses the playoffs.
            league.Sim(Day(league, 4, 1).Id);
            ((TeamStats)league.UserTeam.Stats).Win = 0;
            league.Sim(Day(league, 4, 11).Id);
            Dictionary<int, int> lengths = league.PlayerList.Where(x => x.HasValidContract() && x.TeamId < league.UFA_TEAM_ID).ToDictionary(x => x.Id, x => x.Contract.Length);
            Assert.Equal(16, league.MajorPlayoffs.GetRound(1).Count * 2);
            Assert.All(league.TeamList, x => Assert.Equal(league.MajorPlayoffs.HasParticipated(x), x.Playoffs));
            Assert.False(league.UserTeam.Playoffs);
            // On the playoffs' first day its office shows its season leaders, not the playoff
            // leaders it has none of.
            league.Sim(Day(league, 4, 12).Id);
            Office office = AppFixture.Open<Office>(app, "Office");
            Assert.Equal(5, AppFixture.Descendants(office.FindByName<StackLayout>("playerStatsContainer")).OfType<DataListView>().Single().Data.Count);

            league.Sim(Day(league, 6, 19).Id);

            // The bracket: 8, 4, 2, 1 series, each won by the first to four wins over teams of the
            // round before; the champion won the final.
            LegacyPlayoffs playoffs = league.MajorPlayoffs;
            Assert.True(playoffs.IsOver);
            Assert.Equal(new[] { 8, 4, 2, 1 }, Enumerable.Range(1, 4).Select(x => playoffs.GetRound(x).Count));
            Assert.All(playoffs.PlayoffList, x =>
            {
                Assert.Equal(4, x.Win.Max());
                Assert.Equal(x.GameSum(), x.Games.Count);
                Assert.All(x.Games, y => Assert.True(y.Simmed));
                Assert.Equal(4, x.Games.Count(y => y.Winner == x.Winner));
            });
            for (int round = 2; round <= 4; round++)
            {
                List<LegacyTeam> winners = playoffs.GetRound(round - 1).Select(x => x.Winner).ToList();
                Assert.All(playoffs.GetRound(round), x => Assert.Contains(x.Higher, winners));
            }
            LegacyTeam champion = playoffs.GetRound(4)[0].Winner;
            Assert.Equal(TeamResult.Champion, ((TeamStats)champion.Stats).Result);
            // The champion's challenge is completed and opens the next one; another team's,
            // with seasons left, is neither completed nor failed.
            LegacyChallenge won = league.Challenges.First(x => x.Team.Id == champion.Id);
            LegacyChallenge other = league.Challenges.First(x => x.Team.Id != champion.Id);
            won.CheckChallenge();
            other.CheckChallenge();
            Assert.True(won.Success);
            Assert.False(league.Challenges.FirstOrDefault(x => x.Id == won.Id + 1)?.Locked ?? false);
            Assert.False(other.Success || other.Expired);
            TrophyManager trophies = (TrophyManager)league.TrophyManager;
            Assert.Equal(champion.Id, trophies.LegacyChampion.WinnerList.Single());
            // The players' awards go to players who played this season.
            foreach (LegacyTrophy trophy in new LegacyTrophy[] { trophies.MostValuablePlayer, trophies.DefensivePlayerOfTheYear, trophies.PlayoffsMVP, trophies.MostImprovedPlayer })
            {
                Athlete winner = league.GetPlayer(trophy.WinnerList.Single(), true);
                Assert.True(winner.ThisYearStats(LeagueId.Major).GamePlayed > 0);
            }
            Assert.Equal(champion.Id, league.GetPlayer(trophies.PlayoffsMVP.WinnerList.Single(), true).TeamId);
            Assert.All(league.Retired, x => Assert.DoesNotContain(x, league.PlayerList));
            Assert.Equal(league.Retired.Select(x => x.Id), league.RetiredList.Select(x => x.Id));
            // Arriving on the retirement day retired the players: its page lists them; the news tell
            // the retirements, opening the team's retired numbers, and the season's injuries,
            // healed ones too.
            Retirement retirement = AppFixture.Open<Retirement>(app, "Retirement");
            List<string> retirees = AppFixture.Descendants(retirement).OfType<DataListView>().First().Data.Select(x => x.Text[1].Trim()).ToList();
            Assert.NotEmpty(retirees);
            Assert.All(retirees, x => Assert.Contains(league.Retired, y => y.ShortName == x));
            (ListView news, List<NewsRowItem> rows) = AppFixture.ShowNews(app, "RETIREMENT");
            Assert.Equal(league.Retired.Where(x => !x.AutoGenerated).Select(x => x.FullName + " retires at " + x.Age + ".").OrderBy(x => x), rows.Select(x => x.Content).OrderBy(x => x));
            news.NotifyRowTapped(0);
            HostApp.RunUiLoop();
            Assert.IsType<Numbers>(HostApp.CurrentPage(app));
            (_, rows) = AppFixture.ShowNews(app, "INJURY");
            Assert.Contains(rows, x => league.GetPlayer(Convert.ToInt32(x.Id))?.Injured == false);

            // The lottery, drawn and revealed on its page, gives the first picks to the teams out
            // of the playoffs and the others to the playoff teams, each worst first; the worst
            // record here is a playoff team's, as a weak conference can send.
            league.Sim(Day(league, 6, 21).Id);
            AppFixture.CloseAllPopups();
            List<LegacyTeam> standing = league.GetStanding(league.TeamList);
            (standing.Last(x => !x.Playoffs).Playoffs, standing.Last(x => x.Playoffs).Playoffs) = (true, false);
            Lottery lottery = Assert.IsType<Lottery>(SeasonPagesTests.Open(app, "Lottery"));
            foreach (string button in new[] { "btnOne", "btnThree", "btnOne" })
            {
                ((IButtonController)lottery.FindByName<CustomButton>(button)).SendClicked();
            }
            SeasonPagesTests.WaitFor(() => HostApp.CurrentPage(app) as Office);
            List<LegacyTeam> firstRound = league.PickList.Where(x => x.Year == year + 1 && x.Round == 1).OrderBy(x => x.Total).Select(x => league.GetTeam(x.Original)).ToList();
            int lotteryTeams = standing.Count(x => !x.Playoffs);
            Assert.All(firstRound.Take(lotteryTeams), x => Assert.False(x.Playoffs));
            Assert.Equal(standing.Where(x => x.Playoffs).Reverse(), firstRound.Skip(lotteryTeams));
            // The draft, simulated round by round on its page, gives every pick one rookie, who
            // joins the owner of the pick.
            league.Sim(Day(league, 6, 24).Id);
            BLM21.View.Draft draftPage = Assert.IsType<BLM21.View.Draft>(SeasonPagesTests.Open(app, "Draft"));
            for (int round = 1; round <= league.GameConfig.DraftRound; round++)
            {
                ((IButtonController)draftPage.FindByName<CustomButton>("btnAction")).SendClicked();
                AppFixture.Choose(draftPage.FindByName<Picker>("picker"), "Sim Round");
            }
            Assert.True(league.DraftDone);
            Assert.Equal("The draft is over.", draftPage.FindByName<Label>("lblCurrentPick").Text);
            league.Sim(Day(league, 6, 25).Id);
            List<LegacyPick> picks = league.PickList.Where(x => x.Year == year + 1).OrderBy(x => x.Total).ToList();
            Assert.Equal(Enumerable.Range(1, picks.Count), picks.Select(x => x.Total));
            LegacyDraftItem draft = league.DraftItemList.Single(x => x.Year == year + 1);
            Assert.Equal(picks.Select(x => x.Owner), draft.Info.Select(x => x[1]));
            Assert.All(draft.Info, x => Assert.Contains(league.GetPlayer(x[0]), league.GetTeam(x[1]).Players));
            // The pages of these steps open on what happened.
            foreach (Func<ContentPage> page in new Func<ContentPage>[] { () => new BLM21.View.Playoffs(), () => new PlayoffsBracket(true, 0), () => new Awards(), () => new Records(),
                () => new RecordList("Points", false, 0, -1), () => new DraftHistory(), () => new DraftHistoryList(year + 1), () => new Retirement(), () => new ProgressionList() })
            {
                Assert.NotNull(page());
            }

            // Into the next season: free agency and progression run, the new year has its
            // schedule, contracts that went on are one year shorter.
            // The free version's career began MAX_YEAR - 1 seasons ago: this rollover ends it.
            Assert.False(league.GameOver);
            league.YEAR = league.Year - (league.MAX_YEAR - 1);
            league.Sim(league.DayManager.DayList.Last().Id + 1);
            Assert.True(league.GameOver);
            Assert.Equal(year + 1, league.Year);
            Assert.Equal(new DateTime(year + 1, 9, 1), league.Today.Date);
            Assert.All(league.TeamList, x => Assert.Equal(league.GamePerSeason, league.GameList.Count(y => y.Home == x || y.Away == x)));
            Assert.False(league.MajorPlayoffs.IsActive());
            Assert.Contains(league.PlayerList, x => x.OverallHistory.Count > 0 && x.GetDeltaOverall() != 0);
            List<Athlete> kept = league.PlayerList.Where(x => lengths.ContainsKey(x.Id) && lengths[x.Id] > 1 && x.HasValidContract() && x.Contract.Extension == null).ToList();
            Assert.NotEmpty(kept);
            Assert.All(kept, x => Assert.Equal(lengths[x.Id] - 1, x.Contract.Length));
            Assert.Contains(league.PlayerList, x => x.Drafted.Item1 == year + 1 && x.TeamId < league.UFA_TEAM_ID && x.HasValidContract());
            // The World Cup of August was played by squads of every age, club players among them.
            LegacyTournament worldCup = league.Tournaments.Single(x => x.Name == "World Cup");
            Assert.True(worldCup.IsEnded);
            Assert.Single(worldCup.Winner);
            Assert.Contains(worldCup.GetPlayers(), x => league.TeamList.Any(y => y.Id == x.TeamId) && x.Age > 21);
            Assert.All(worldCup.GetPlayers(), x => Assert.False(x.OnATournament));
        }

        [Fact]
        public void A_free_career_ends_with_trial_ended_once_its_seventh_season_is_over()
        {
            App app = CareerTests.StartCareer();
            AppFixture.CloseAllPopups();
            LegacySportLeague league = SportLeague.Instance;
            // The career is taken as begun five seasons ago: the sixth season ends it not, the
            // seventh does.
            league.YEAR = league.Year - 5;
            league.Sim(league.DayManager.DayList.Last().Id + 1);
            Assert.False(league.GameOver);
            league.Sim(league.DayManager.DayList.Last().Id + 1);
            Assert.True(league.GameOver);

            SimNextDay(app);
            WaitForGameOver("Trial ended!");
        }

        [Fact]
        public void A_failed_challenge_of_a_free_user_shows_the_challenge_ended()
        {
            AppFixture.NewDataFolder();
            App app = AppFixture.Start();
            LegacyChallenge challenge = AppFixture.StartFirstChallenge(app);
            AppFixture.CloseAllPopups();
            Assert.False(app.Pro);
            LegacySportLeague league = SportLeague.Instance;
            // The challenge is taken as in its last season: the final of this one, which its team
            // (among the league's weakest) does not win, ends it.
            challenge.EndingYear = league.Year + 1;
            while (!challenge.Expired && !challenge.Success)
            {
                league.Sim(league.Today.Id + 1);
            }
            Assert.True(challenge.Expired);

            // The day after the final tells the challenge's failure, even with the notifications off.
            league.GameConfig.Notifications = false;
            league.GameConfig.ChampionNotifications = false;
            SimNextDay(app);
            Alert failed = WaitFor<Alert>(x => x.TitleText == "Challenge Failed!");
            Page office = HostApp.CurrentPage(app);
            AppFixture.Click(failed, "DISMISS");
            Assert.True(league.GameOver);
            // The office is opened anew.
            WaitUntil(() => HostApp.CurrentPage(app) is Office && HostApp.CurrentPage(app) != office);

            SimNextDay(app);
            WaitForGameOver("Challenge ended!");
        }
    }
}
