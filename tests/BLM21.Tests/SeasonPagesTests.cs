/*
 * Tests of the season's pages. Each test starts a career, moves the league on with
 * SportLeague.Instance.Sim or with the pages' own buttons, and then drives the Xamarin.Forms views
 * directly: drawer taps, PressedEffect commands, and clicks on CustomButtons found on the popup
 * stack. It then compares what the views show with the league model. Sims and navigation finish on
 * later turns of the host's UI loop, so WaitFor and Open poll and pump that loop until a condition
 * holds. The league singleton and the popup stack are shared state, read through
 * SportLeague.Instance and PopupNavigation.Instance. The xUnit collection "App" keeps these tests
 * from running in parallel with others of that collection.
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
using LineupPage = BLM21.View.Lineup;

namespace BLM21Tests
{
    /// <summary>
    /// What the season shows, through the pages of a career started on the host.
    /// </summary>
    [Collection("App")]
    public class SeasonPagesTests
    {
        /// <summary>
        /// A career on the Office with the popups of its start dismissed (as the free-version
        /// alert's CONTINUE does).
        /// </summary>
        private static App StartCareer()
        {
            // The popups the shared career setup leaves are closed here, so that PopupStack.Last()
            // in a later step is a popup the test itself opened.
            App app = CareerTests.StartCareer();
            AppFixture.CloseAllPopups();
            return app;
        }

        /// <summary>
        /// Polls find every 20 ms, giving the host's UI loop a turn between polls, until it returns
        /// non-null or 30 seconds of wall-clock time pass. It then asserts a result was found and
        /// returns it. The returned value often only signals that the condition held, as with the
        /// start button or league.Today handed back by the callers below.
        /// </summary>
        internal static T WaitFor<T>(Func<T> find) where T : class
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            T found;
            // find runs before the deadline is checked, so a condition already true returns at
            // once without pumping the UI loop.
            while ((found = find()) == null && DateTime.Now < end)
            {
                Thread.Sleep(20);
                HostApp.RunUiLoop();
            }
            // On failure the message lists every popup still on the stack, by Alert title or else
            // by type name, so a wait blocked by an unexpected alert says which one.
            Assert.True(found != null, "Not found; popups shown: " + string.Join(", ", PopupNavigation.Instance.PopupStack.Select(x => (x as Alert)?.TitleText ?? x.GetType().Name)));
            return found;
        }

        /// <summary>
        /// Answers an injury report that a simulation shows first (of the days simulated before)
        /// with CONTINUE, as the user does: the simulation goes on. Always true.
        /// </summary>
        internal static bool ContinueAfterInjuryReport()
        {
            // Only the topmost popup is looked at; any other popup, or an alert with another
            // title, is left alone. The constant true lets this call sit at the head of a WaitFor
            // condition joined with &&, answering a report on each poll.
            if (PopupNavigation.Instance.PopupStack.LastOrDefault() is Alert report && report.TitleText == "Injury Report")
                AppFixture.Click(AppFixture.Descendants(report).OfType<CustomButton>().Single(x => x.Text == "CONTINUE"));
            return true;
        }

        /// <summary>
        /// Taps the drawer item and waits for the new page it shows.
        /// </summary>
        internal static Page Open(App app, string item)
        {
            // The current page is kept so that the wait below can tell the newly shown page from
            // the one that was already there.
            Page before = HostApp.CurrentPage(app);
            // Single fails if the drawer has no item, or more than one item, with exactly this
            // text.
            AppFixture.Descendants(app.MainPage).OfType<DrawerItem>().Single(x => x.Text == item).Tapped();
            // A Loading page counts as not yet arrived, so the wait goes on until the real page
            // replaces it.
            return WaitFor(() => HostApp.CurrentPage(app) is Page p && p != before && !(p is Loading) ? p : null);
        }

        /// <summary>
        /// Stands in for a tap: finds the first view, in the order Descendants yields, that has a
        /// PressedEffect command and holds a label with exactly this text. It then runs that
        /// command with its parameter.
        /// </summary>
        private static void Press(Element card, string text)
        {
            Xamarin.Forms.View view = AppFixture.Descendants(card).OfType<Xamarin.Forms.View>().First(x => PressedEffect.GetCommand(x) != null
                && AppFixture.Descendants(x).OfType<Label>().Any(y => y.Text == text));
            PressedEffect.GetCommand(view).Execute(PressedEffect.GetCommandParameter(view));
        }

        [Fact]
        public void Sim_to_a_day_of_the_office_calendar_moves_today_to_that_day()
        {
            // The shared setup is called directly rather than through the local StartCareer,
            // because this test answers the free-version alert itself.
            App app = CareerTests.StartCareer();
            // The free-version alert the Office shows is answered as the user does; no popup is
            // left behind.
            AppFixture.Click(AppFixture.Descendants(PopupNavigation.Instance.PopupStack.Last()).OfType<CustomButton>().First(x => x.Text == "CONTINUE WITH FREE VERSION"));
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            LegacySportLeague league = SportLeague.Instance;
            // Three days on: before the scouts' assignment (September 7), whose alert pauses a sim.
            CalendarItem cell = AppFixture.Descendants(Assert.IsType<Office>(HostApp.CurrentPage(app))).OfType<CalendarItem>().Single(x => x.Day.Id == league.Today.Id + 3);
            LegacyDay target = cell.Day;

            cell.Tapped();
            // The button text is built from the target's date with the "d MMMM yyyy" pattern (day
            // without a leading zero, full month name, four-digit year) in the current culture,
            // then upper-cased. A day of another format would not be found.
            CustomButton sim = AppFixture.Descendants(PopupNavigation.Instance.PopupStack.Last()).OfType<CustomButton>().Single(x => x.Text == "SIM TO " + target.Date.ToString("d MMMM yyyy").ToUpper());
            ((IButtonController)sim).SendClicked();

            // The sim runs in the background and closes the sheet when it reaches the day.
            WaitFor(() => league.Today.Id == target.Id && PopupNavigation.Instance.PopupStack.Count == 0 ? league.Today : null);
            // Same, not Equal: today must be the very day object that the tapped cell holds.
            Assert.Same(target, league.Today);
        }

        [Fact]
        public void A_played_day_shows_its_score_on_the_calendar_and_the_office_whose_sheet_opens_its_play_by_play()
        {
            App app = StartCareer();
            LegacySportLeague league = SportLeague.Instance;
            LegacyTeam team = league.UserTeam;
            // The user team's first game in GameList order, and the day whose Date equals that
            // game's date.
            LegacyGame game = league.GameList.First(x => x.Home == team || x.Away == team);
            LegacyDay day = league.DayManager.DayList.First(x => x.Date == game.Date);
            // Drawn until it goes to overtime; the day's simulation keeps a game already played.
            do
            {
                // Each Play draws the game again, so the loop runs until one draw ends in
                // overtime.
                game.Play();
            }
            while (!game.OT);
            // Sim to an id stops on that day without playing it, as the later tests' Simmed checks
            // show, so the +1 is what runs the game's own day.
            league.Sim(day.Id + 1);
            // The small text is the result from the user team's side, for example "W 101-99 OT": a
            // W or L, the two scores joined by a dash, and the overtime mark.
            string score = game.GetSmallText(team.Id);
            Assert.Matches("^[WL] [0-9]+-[0-9]+ OT$", score);

            Calendar calendar = Assert.IsType<Calendar>(Open(app, "Calendar"));
            // Each row of the calendar list is a week, a CalendarHolder. Its Description array
            // runs parallel to its Day array, so the day's index in Day picks its text.
            CalendarHolder week = AppFixture.Descendants(calendar).OfType<ListView>().Single().ItemsSource.Cast<CalendarHolder>().Single(x => x.Day.Contains(day));
            Assert.Equal(score, week.Description[Array.IndexOf(week.Day, day)]);
            Office office = Assert.IsType<Office>(Open(app, "Office"));
            // Cells are matched by reference to the same day object.
            CalendarItem cell = AppFixture.Descendants(office).OfType<CalendarItem>().Single(x => x.Day == day);
            Assert.Equal(score, cell.GameText);

            cell.Tapped();
            // A turn of the UI loop lets the day's sheet appear on the popup stack before its top
            // is read.
            HostApp.RunUiLoop();
            AppFixture.Click(AppFixture.Descendants(PopupNavigation.Instance.PopupStack.Last()).OfType<CustomButton>().Single(x => x.Text == "PLAY BY PLAY"));
            PlayByPlay replay = WaitFor(() => HostApp.CurrentPage(app) as PlayByPlay);
            // The sheet must close once the replay page is shown; RunUiLoopUntil returning false
            // fails the assertion.
            Assert.True(AppFixture.RunUiLoopUntil(() => PopupNavigation.Instance.PopupStack.Count == 0));
            // The replay plays the overtime and ends on the score of the calendar.
            Assert.Equal(new[] { "OT", "ENDED", game.ScoreHome.ToString(), game.ScoreAway.ToString() },
                new[] { "lblPeriod", "lblTimeLeft", "lblGoalHome", "lblGoalAway" }.Select(x => replay.FindByName<Label>(x).Text));
        }

        [Fact]
        public void A_live_overtime_game_stopped_in_overtime_and_started_again_ends_on_its_score_which_its_stats_add_up_to()
        {
            App app = StartCareer();
            LegacySportLeague league = SportLeague.Instance;
            LegacyGame game = league.GameList.First(x => x.Home == league.UserTeam || x.Away == league.UserTeam);
            LegacyDay day = league.DayManager.DayList.First(x => x.Date == game.Date);
            // The league stops on the game's day with the game not yet simulated.
            league.Sim(day.Id);
            // A seed with which the game goes to overtime; the page plays it again from that seed.
            int seed = Enumerable.Range(0, 1000).First(x => { league.Generator = new Random(x); game.Play(); return game.OT; });
            Office office = Assert.IsType<Office>(Open(app, "Office"));
            AppFixture.Descendants(office).OfType<CalendarItem>().Single(x => x.Day == day).Tapped();
            HostApp.RunUiLoop();
            league.Generator = new Random(seed);
            AppFixture.Click(AppFixture.Descendants(PopupNavigation.Instance.PopupStack.Last()).OfType<CustomButton>().Single(x => x.Text == "PLAY BY PLAY"));
            PlayByPlay live = WaitFor(() => HostApp.CurrentPage(app) as PlayByPlay);
            Assert.True(game.OT);
            CustomButton start = live.FindByName<CustomButton>("btnStart");
            AppFixture.Click(live.FindByName<CustomButton>("btnSpeed"));
            AppFixture.Click(start);
            // The wait hands back the start button only as a non-null signal that the period label
            // reads "OT".
            WaitFor(() => live.FindByName<Label>("lblPeriod").Text == "OT" ? start : null);
            // STOP in overtime: the step under way ends and the game waits for START.
            AppFixture.Click(start);
            // The one-second sleep and a UI-loop turn give the step under way time to end before
            // the button text and Simmed are read. Simmed being false shows the game was left
            // unfinished rather than played out.
            Thread.Sleep(1000);
            HostApp.RunUiLoop();
            Assert.Equal(("START", false), (start.Text, game.Simmed));

            AppFixture.Click(start);
            WaitFor(() => live.FindByName<Label>("lblTimeLeft").Text == "ENDED" ? start : null);
            // The score labels are parsed as integers and must equal the model's final home and
            // away scores.
            Assert.Equal(new[] { game.ScoreHome, game.ScoreAway }, new[] { "lblGoalHome", "lblGoalAway" }.Select(x => Convert.ToInt32(live.FindByName<Label>(x).Text)));
            // In each team's stats grid, row 0 is skipped and the integers in column 1 of the
            // other rows are summed. The test treats that column as points, so the players' rows
            // must add up to the team's score.
            Assert.Equal(new[] { game.ScoreHome, game.ScoreAway }, new[] { "gridStatsHome", "gridStatsAway" }.Select(x => live.FindByName<Grid>(x).Children
                .Where(y => Grid.GetColumn(y) == 1 && Grid.GetRow(y) > 0).Sum(y => Convert.ToInt32(((Label)y).Text))));
        }

        [Fact]
        public void The_second_season_shows_the_progression_of_the_user_team_on_september_2()
        {
            App app = StartCareer();
            LegacySportLeague league = SportLeague.Instance;
            // The first season, its off-season and progression day, into September 1.
            league.Sim(league.DayManager.DayList.Last().Id + 1);
            // Popups left by the long sim are cleared so the Office's own sheet is the top of the
            // stack below.
            AppFixture.CloseAllPopups();

            // A sim of one day from the Office's calendar stops on the progression popup (the
            // answers to contract offers, which the day can bring, turned off in the settings).
            league.GameConfig.ContractNotifications = false;
            Office office = Assert.IsType<Office>(Open(app, "Office"));
            AppFixture.Descendants(office).OfType<CalendarItem>().Single(x => x.Day.Id == league.Today.Id + 1).Tapped();
            // The SIM TO button's text carries the target date, so only its prefix is matched.
            AppFixture.Click(AppFixture.Descendants(PopupNavigation.Instance.PopupStack.Last()).OfType<CustomButton>().Single(x => x.Text.StartsWith("SIM TO ")));

            // Each poll first answers an injury report, then looks for a progression popup
            // anywhere in the stack, not only at its top.
            ProgressionNotification progression = WaitFor(() => ContinueAfterInjuryReport() ? PopupNavigation.Instance.PopupStack.OfType<ProgressionNotification>().FirstOrDefault() : null);
            Assert.Equal(new DateTime(league.Year, 9, 2), league.Today.Date);
            // The players of the user team whose overall changed. There must be at least one, and
            // the popup's list must hold one row for each of them.
            int changed = league.PlayerList.Count(x => x.TeamId == league.UserTeam.Id && x.GetDeltaOverall() != 0);
            Assert.True(changed > 0);
            Assert.Equal(changed, progression.FindByName<ListView>("listview").ItemsSource.Cast<object>().Count());
        }

        [Fact]
        public void A_player_moved_to_the_bench_on_the_lineup_page_no_longer_starts_the_next_game()
        {
            App app = StartCareer();
            LegacySportLeague league = SportLeague.Instance;
            LegacyGame game = league.GameList.First(x => x.Home == league.UserTeam || x.Away == league.UserTeam);
            // The sim stops on the game's day, so the lineup can still be changed before the game
            // is played.
            league.Sim(league.DayManager.DayList.First(x => x.Date == game.Date).Id);

            // The cast to the model's Lineup is what gives access to GetStartingFive and GetBench.
            BasketballLegacyManager.Model.Lineup lineup = (BasketballLegacyManager.Model.Lineup)league.UserTeam.LineUp;
            // The benched starter is the highest-overall healthy starter who has a healthy bench
            // player of the same position. Empty starter slots are skipped, and First throws if no
            // starter has such a backup.
            Athlete benched = lineup.GetStartingFive().Where(x => x != null && !x.Injured).OrderByDescending(x => x.Overall)
                .First(x => lineup.GetBench().Any(y => !y.Injured && y.GetPosition() == x.GetPosition()));
            // The promoted player is the first healthy bench player at the benched starter's
            // position, so the swap keeps positions matched and the lineup valid.
            Athlete promoted = lineup.GetBench().First(x => !x.Injured && x.GetPosition() == benched.GetPosition());

            // A tap on the starter's card, then on the bench player's, swaps them.
            LineupPage page = Assert.IsType<LineupPage>(Open(app, "Lineup"));
            Press(page, benched.ShortName);
            Press(page, promoted.ShortName);

            Assert.Contains(promoted, lineup.GetStartingFive());
            Assert.Contains(benched, lineup.GetBench());
            Assert.True(lineup.IsValid());

            // Plays the game's day with the changed lineup.
            league.Sim(league.Today.Id + 1);

            Game played = Assert.IsType<Game>(game);
            Assert.True(played.Simmed);
            // Shifts are taken from the user team's side of the game. Each tuple holds a player,
            // the second the shift starts and the second it ends.
            List<(Athlete, int, int)> shifts = played.Home == league.UserTeam ? played.ShiftHome : played.ShiftAway;
            int seconds(Athlete a) => shifts.Where(x => x.Item1 == a).Sum(x => x.Item3 - x.Item2);
            // A shift starting at second 0 marks a starter, so the promoted player must start and
            // the benched one must not.
            Assert.Contains(shifts, x => x.Item1 == promoted && x.Item2 == 0);
            Assert.DoesNotContain(shifts, x => x.Item1 == benched && x.Item2 == 0);
            // Playing time is the sum of end minus start over a player's shifts, and it must be
            // lower for the benched player.
            Assert.True(seconds(benched) < seconds(promoted));

            // A player out for 10 days since 3 days ago has 7 days left on his card.
            Athlete hurt = lineup.GetBench().First(x => !x.Injured);
            hurt.Injuries.Add(new LegacyInjury { Recovery = 10, Date = league.Today.Date.AddDays(-3) });
            // The page is opened again so that it is built after the injury was added.
            page = Assert.IsType<LineupPage>(Open(app, "Lineup"));
            // Last picks the final Frame, in descendant order, that holds the player's short name;
            // that card must show the "Days" label and the count.
            Frame card = AppFixture.Descendants(page).OfType<Frame>().Last(x => AppFixture.Descendants(x).OfType<Label>().Any(y => y.Text == hurt.ShortName));
            Assert.Contains(AppFixture.Descendants(card).OfType<Label>(), x => x.Text == "Days");
            Assert.Contains(AppFixture.Descendants(card).OfType<Label>(), x => x.Text == "7");
        }

        [Fact]
        public void The_search_page_lists_the_players_who_meet_its_criteria()
        {
            App app = StartCareer();
            Search page = Assert.IsType<Search>(Open(app, "Search"));
            // The motivation list starts with "None", followed by the six motivations.
            Assert.Equal(new[] { "None", "DIVA", "EGOIST", "ENIGMATIC", "MERCENARY", "PROFESSIONAL", "TEAMPLAYER" }, page.FindByName<DropDown>("ddMotivation").ItemsSource);
            // Index 3 of the position list is expected to mean centre, as the filter of the
            // expected list below shows.
            page.FindByName<DropDown>("ddPosition").SelectedIndex = 3;
            // The minimum overall is inclusive: a player of exactly 78 is expected in the results.
            page.FindByName<DropDown>("ddOvrMin").SelectedItem = "78";
            // "Medium" injury resistance: a health from 1 to 2.
            page.FindByName<DropDown>("ddInjuryResistance").SelectedIndex = 2;
            ((IButtonController)page.FindByName<CustomButton>("btnSearch")).SendClicked();

            SearchList list = WaitFor(() => HostApp.CurrentPage(app) as SearchList);
            DataListView rows = AppFixture.Descendants(list).OfType<DataListView>().Single();
            // Column 1 of each result row holds the player's short name. It is trimmed and sorted,
            // so row order plays no part.
            List<string> shown = rows.Data.Select(x => x.Text[1].Trim()).OrderBy(x => x).ToList();
            List<string> expected = SportLeague.Instance.PlayerList.Where(x => !x.AutoGenerated && x.GetPosition() == (int)BasketballLegacyManager.Utils.Position.C && x.Overall >= 78 && x.Health >= 1 && x.Health < 2)
                .Select(x => x.ShortName).OrderBy(x => x).ToList();
            // Guards against both lists being empty, which would make the comparison pass
            // vacuously.
            Assert.NotEmpty(expected);
            Assert.Equal(expected, shown);

            // A long press opens the player's card: its badges show the grade of his health and of
            // his discipline, given here in the model's words, each in the grade's colour.
            Athlete player = SportLeague.Instance.GetPlayer(rows.GetId(0));
            player.Discipline = Motivation.Bad;
            // The row is addressed by its index given as a string.
            rows.LongPress(new RowItemClick("0"));
            PlayerCard card = WaitFor(() => HostApp.CurrentPage(app) as PlayerCard);
            // Finds the single StackLayout holding the label with this description and returns its
            // single Badge.
            Badge badge(string description) => AppFixture.Descendants(card).OfType<StackLayout>()
                .Single(x => x.Children.OfType<Label>().Any(y => y.Text == description)).Children.OfType<Badge>().Single();
            // Both badges show the grade's name and the background colour that Controller.GetColor
            // gives that grade. The health range used above grades as MeetsExpectations, and the
            // Bad discipline shows as Unacceptable.
            Assert.Equal(("MeetsExpectations", Controller.GetColor(Motivation.MeetsExpectations)), (badge("Injury Resistance").Text, badge("Injury Resistance").BackgroundColor));
            Assert.Equal(("Unacceptable", Controller.GetColor(Motivation.Unacceptable)), (badge("Discipline").Text, badge("Discipline").BackgroundColor));
        }

        [Fact]
        public void The_season_pages_open_after_simulated_days()
        {
            App app = StartCareer();
            LegacySportLeague league = SportLeague.Instance;
            // The sim stops on the tenth of November of the season's year; First throws if the day
            // list has no such day.
            league.Sim(league.DayManager.DayList.First(x => x.Date == new DateTime(league.Year, 11, 10)).Id);
            // At least one game must have been played, so the pages are built with stats and
            // results to show.
            Assert.Contains(league.GameList, x => x.Simmed);

            // Each drawer item must open a page of its listed type, one after another in this
            // order.
            foreach ((string item, Type page) in new[] { ("Office", typeof(Office)), ("News", typeof(BLM21.View.News)), ("Calendar", typeof(Calendar)),
                ("Lineup", typeof(LineupPage)), ("Depth Chart", typeof(DepthChart)), ("Team Standing", typeof(TeamStanding)), ("Player Stats", typeof(BLM21.View.PlayerStats)),
                ("Rankings", typeof(Ranking)), ("Search", typeof(Search)), ("Watchlist", typeof(Watchlist)), ("Injury Reserve", typeof(InjuryReserve)) })
            {
                Assert.IsType(page, Open(app, item));
            }
            Team team = (Team)league.UserTeam;
            LegacyGame past = league.GameList.Last(x => x.Simmed && (x.Home == team || x.Away == team));
            LegacyGame next = league.GameList.First(x => !x.Simmed && (x.Home == team || x.Away == team));
            // These pages are built directly, not through navigation: the play-by-play of the user
            // team's last played game and the pre-game of its next one.
            Assert.Contains(AppFixture.Descendants(new PlayByPlay(past, FromPage.Office)).OfType<Label>(), x => x.Text == "Team Leaders");
            Assert.Contains(AppFixture.Descendants(new PreGame(next, FromPage.Office)).OfType<Label>(), x => x.Text == "Team Leaders");
            // The cards are built directly too, and each must show its subject's full name; the
            // team card shows its city.
            Athlete best = team.Players.OrderByDescending(x => x.Overall).First();
            LegacyRookie rookie = league.RookieList.First();
            foreach ((Element card, string name) in new (Element, string)[] { (new PlayerCard(best), best.FirstName + " " + best.LastName),
                (new RookieCard(rookie), rookie.FirstName + " " + rookie.LastName), (new TeamCard(team), team.CityName),
                (new CoachCard(team.HeadCoach), team.HeadCoach.FullName), (new ScoutCard(league.ScoutList.First()), league.ScoutList.First().FullName) })
            {
                Assert.Contains(AppFixture.Descendants(card).OfType<Label>(), x => x.Text == name);
            }
        }

        [Fact]
        public void The_user_drafts_the_tapped_rookie_on_the_draft_page_and_the_day_drafts_the_picks_left()
        {
            App app = StartCareer();
            LegacySportLeague league = SportLeague.Instance;
            // The sim stops on the first day marked as the draft day.
            league.Sim(league.DayManager.DayList.First(x => x.Draft).Id);
            AppFixture.CloseAllPopups();
            BLM21.View.Draft page = Assert.IsType<BLM21.View.Draft>(Open(app, "Draft"));
            // The next year's picks in overall order, Total being the 1-based number of the pick
            // in the whole draft.
            List<LegacyPick> picks = league.PickList.Where(x => x.Year == league.Year + 1).OrderBy(x => x.Total).ToList();

            // SIM TO USER PICK, then a prospect whose row moved up as the rows of drafted ones
            // above it left the list, tapped and selected.
            AppFixture.Click(page.FindByName<CustomButton>("btnUser"));
            WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 0 ? page : null);
            LegacyDraftItem draft = league.DraftItemList.Single(x => x.Year == league.Year + 1);
            // Info holds one entry for each pick made so far, so its count is the 0-based index of
            // the user's pick. For example, 12 picks made means picks[12], the 13th pick.
            LegacyPick mine = picks[draft.Info.Count];
            DataListView list = AppFixture.Descendants(page).OfType<DataListView>().First();
            // The first row whose first column differs from its 1-based position is a prospect
            // ranked lower who moved up as the rows of drafted ones left the list.
            RowItem row = list.RowItems.First(x => x.Text[0] != (list.RowItems.IndexOf(x) + 1).ToString());
            LegacyRookie chosen = league.GetRookie(list.GetId(list.RowItems.IndexOf(row)));
            // The row is pressed by the value of its first column, and a UI-loop turn lets the
            // rookie's popup appear before SELECT is clicked.
            list.Press(new RowItemClick(row.Text[0]));
            HostApp.RunUiLoop();
            AppFixture.Click(AppFixture.Descendants(PopupNavigation.Instance.PopupStack.Last()).OfType<CustomButton>().First(x => x.Text == "SELECT"));

            Athlete drafted = league.UserTeam.Players.Single(x => x.Id == chosen.Id);
            // Item1 of Drafted is the draft year and Item5 the overall pick number.
            Assert.Equal((league.Year + 1, mine.Total), (drafted.Drafted.Item1, drafted.Drafted.Item5));
            // The draft board lists every pick, the ones made with their rookie.
            AppFixture.Descendants(page).OfType<CustomLabel>().First(x => x.Text == "Draft Board").OnClick();
            DraftResultList board = WaitFor(() => HostApp.CurrentPage(app) as DraftResultList);
            List<RowItem> rows = AppFixture.Descendants(board).OfType<DataListView>().Single().Data;
            Assert.Equal(picks.Count, rows.Count);
            // The board's rows are in pick order, so row Total - 1 is the user's pick: its first
            // column the pick number and its third the rookie.
            Assert.Equal(new[] { mine.Total.ToString(), chosen.ShortName }, new[] { rows[mine.Total - 1].Text[0], rows[mine.Total - 1].Text[2] });
            // Left unfinished, the draft goes on with the day from the next pick: one rookie a pick.
            league.Sim(league.Today.Id + 1);
            Assert.True(league.DraftDone);
            // Each Info entry holds a rookie id and a team id. The owners must follow the pick
            // order, and the rookie ids must all differ, one rookie for each pick.
            Assert.Equal(picks.Select(x => x.Owner), draft.Info.Select(x => x[1]));
            Assert.Equal(picks.Count, draft.Info.Select(x => x[0]).Distinct().Count());
            Assert.Equal(new[] { chosen.Id, league.UserTeam.Id }, draft.Info[mine.Total - 1]);
        }

        [Fact]
        public void The_world_juniors_run_from_their_eve_through_the_tournament_card_to_their_medals()
        {
            App app = StartCareer();
            LegacySportLeague league = SportLeague.Instance;
            LegacyTournament juniors = league.Tournaments.Single(x => x.Name == "World Juniors");
            LegacyDay first = league.DayManager.DayList.Single(x => x.Date == juniors.StartDate);
            // The sim stops on the tournament's first day, before its games are played.
            league.Sim(first.Id);

            // Ten nations in two groups of five; each meets the four others of its group, one
            // game a day; the squads are juniors off the club rosters.
            Assert.Equal(TournamentStatus.PreliminaryRounds, juniors.Status);
            Assert.Equal(10, juniors.Teams.Count);
            Assert.All(juniors.Teams, team =>
            {
                List<LegacyGame> games = juniors.Games.Where(x => x.Home == team || x.Away == team).ToList();
                Assert.Equal(4, games.Count);
                Assert.Equal(4, games.Select(x => x.Date).Distinct().Count());
                Assert.All(games, x => Assert.Equal(x.Home.Conference, x.Away.Conference));
                // Every squad member is flagged as on a tournament, with a birth year no more than
                // 19 before the start year.
                Assert.All(team.Players, x => Assert.True(x.OnATournament && x.Birthday.Year >= juniors.StartDate.Year - 19));
            });
            // The first day carries exactly one notification with id -1.
            Assert.Single(first.Notifications, x => x.Id == -1);

            Tournaments list = Assert.IsType<Tournaments>(Open(app, "Tournaments"));
            AppFixture.Descendants(list).OfType<SimpleCardItem>().Single(x => x.Title == "World Juniors").OnClick();
            TournamentCard card = WaitFor(() => HostApp.CurrentPage(app) as TournamentCard);
            // Ten teams with four games each, two teams to a game, make 10 × 4 / 2 = 20 game
            // cards.
            Assert.Equal(20, AppFixture.Descendants(card).OfType<GameCard>().Count());
            // ADVANCE DAY first shows the day's alert, which leads to the tournament again.
            ((IButtonController)card.FindByName<CustomButton>("simDay")).SendClicked();
            Alert alert = WaitFor(() => PopupNavigation.Instance.PopupStack.OfType<Alert>().FirstOrDefault(x =>
                AppFixture.Descendants(x).OfType<Label>().Any(y => y.Text?.StartsWith("World Juniors starts today!") == true)));
            AppFixture.Click(AppFixture.Descendants(alert).OfType<CustomButton>().Single(x => x.Text == "GO TO TOURNAMENTS"));
            // Following the alert shows a new TournamentCard instance, told apart from the old one
            // by reference.
            card = WaitFor(() => HostApp.CurrentPage(app) is TournamentCard c && c != card ? c : null);
            AppFixture.Click(card.FindByName<CustomButton>("simDay"));
            // Each poll answers any injury report; the wait ends when today has moved one day on
            // and the popup stack is empty.
            WaitFor(() => ContinueAfterInjuryReport() && league.Today.Id == first.Id + 1 && PopupNavigation.Instance.PopupStack.Count == 0 ? league.Today : null);
            // Each group of five has two games on a day with one team resting, so one day plays 2
            // × 2 = 4 games.
            Assert.Equal(4, juniors.Games.Count(x => x.Simmed));
            // Each team card shows its own nation's record, and the world rank counts from the
            // nation with the most points.
            Dictionary<LegacyTeam, string> shown = AppFixture.Descendants(card.FindByName<StackLayout>("teamsLayout")).OfType<SimpleCardItem>().ToDictionary(
                x => juniors.Teams.Single(y => y.City == x.Title), x => AppFixture.Descendants(x).OfType<Label>().Single(y => y.Text?.Contains("World Rank") == true).Text);
            Assert.Equal(10, shown.Count);
            // Each card's text starts with its own team's record string followed by the rank.
            Assert.All(shown, x => Assert.StartsWith(x.Key.Stats.GetString() + " | World Rank: ", x.Value));
            // Ranks are compared through points, so a tie for the top still passes if the card
            // ranked 1st has the highest points.
            Assert.Equal(juniors.Teams.Max(x => x.GetSeasonPoints()), shown.Single(x => x.Value.EndsWith("World Rank: 1st")).Key.GetSeasonPoints());

            // The sim stops twelve days after the first day, after the final and the day that
            // announces the champion.
            league.Sim(first.Id + 12);
            // The first four of each group reach the quarterfinals; the medals go to the final's
            // teams and the bronze game's winner; the champion is announced the day after.
            List<LegacyGame> quarters = juniors.Games.Where(x => x.GameDescription == "Quarterfinals").ToList();
            // For each group, keyed by Conference, its top four in the standings must be exactly
            // its teams found in the quarterfinal games. Both sides are sorted by Id so order
            // plays no part.
            Assert.All(juniors.Teams.GroupBy(x => x.Conference), group => Assert.Equal(
                league.GetStanding(group.ToList()).Take(4).OrderBy(x => x.Id), quarters.SelectMany(x => new[] { x.Home, x.Away }).Where(x => x.Conference == group.Key).OrderBy(x => x.Id)));
            LegacyGame final = juniors.Games.Single(x => x.GameDescription == "Gold Medal Game");
            Assert.Equal(TournamentStatus.Completed, juniors.Status);
            // Winner, Looser and Bronze are collections, each expected to hold one team.
            Assert.Equal(new[] { final.Winner }, juniors.Winner);
            Assert.Equal(final.GetOtherTeam(final.Winner), juniors.Looser.Single());
            Assert.Same(juniors.Games.Single(x => x.GameDescription == "Bronze Medal Game").Winner, juniors.Bronze.Single());
            Assert.Contains(juniors.MVP, juniors.GetPlayers());
            // Once the tournament is over, no player of its squads is still flagged as on a
            // tournament.
            Assert.All(juniors.GetPlayers(), x => Assert.False(x.OnATournament));
            TrophyManager trophies = (TrophyManager)league.TrophyManager;
            Assert.Equal(final.Winner.Id, trophies.WorldJuniorsChampion.WinnerList.Single());
            Assert.Equal(juniors.MVP.Id, trophies.WorldJuniorsMVP.WinnerList.Single());
            LegacyDay after = league.DayManager.DayList.Single(x => x.Date == final.Date.AddDays(1));
            // The notification with id -2 on the day after the final carries the champion's team
            // id as its message.
            Assert.Equal(final.Winner.Id.ToString(), Assert.Single(after.Notifications, x => x.Id == -2).Message);

            // Each nation's STATS list the players of its squad (those of the league's player list,
            // which the page lists), the rows under its flag.
            Page stats = null;
            foreach (LegacyTeam nation in juniors.Teams)
            {
                CustomButton button = AppFixture.Descendants(AppFixture.Descendants(card).OfType<SimpleCardItem>().Single(x => x.Title == nation.City)).OfType<CustomButton>().Single(x => x.Text == "STATS");
                ((IButtonController)button).SendClicked();
                // The previous stats page is kept so that the wait can tell the next nation's page
                // from the one just left.
                Page previous = stats;
                stats = WaitFor(() => HostApp.CurrentPage(app) is BLM21.View.PlayerStats p && p != previous ? p : null);
                // The expected rows are the squad players found in the league's player list who
                // have international-season stats of this year with at least one game played,
                // compared by sorted short name.
                Assert.Equal(nation.Players.Where(x => league.PlayerList.Contains(x) && x.CareerStats.Any(y => y.Season == league.Year && y.Type == StatType.InternationalSeason && y.GamePlayed > 0)).Select(x => x.ShortName).OrderBy(x => x),
                    AppFixture.Descendants(stats).OfType<DataListView>().Single().RowItems.Select(x => x.Text[1]).OrderBy(x => x));
                // Pops the stats page so that the tournament card is current again for the next
                // nation.
                Controller.Pop();
            }

            // A card built after the tournament ended must show the gold medal.
            card = new TournamentCard(juniors);
            Assert.Contains(AppFixture.Descendants(card).OfType<Label>(), x => x.Text == "Gold Medal");
        }

        [Fact]
        public void Each_league_filter_of_the_depth_chart_narrows_the_list_and_the_last_one_on_stays_on()
        {
            App app = StartCareer();
            LegacySportLeague league = SportLeague.Instance;
            LegacyTeam user = league.UserTeam;
            // A player the roster move sent off the roster.
            Athlete off = user.Players.Where(x => x.OnRoster).OrderBy(x => x.Overall).First();
            off.OnRoster = false;
            DepthChart page = Assert.IsType<DepthChart>(Open(app, "Depth Chart"));
            // The first two leagues' abbreviations are the texts of the filter badges that are
            // tapped below.
            string major = league.Leagues[0].Abbreviation, minor = league.Leagues[1].Abbreviation;
            List<Athlete> shown() => AppFixture.Descendants(page).OfType<LineupCard>().Select(x => x.Player).ToList();
            Assert.Equal(user.Players.Count(x => !x.AutoGenerated), shown().Count);

            // With the first league's filter on, only the player taken off the roster is listed.
            AppFixture.Tap(page, major);
            Assert.Equal(new[] { off }, shown());
            AppFixture.Tap(page, minor);
            // Tapping the second league's filter makes the rookie badge active, and the list still
            // holds only the player taken off the roster.
            Assert.True(page.FindByName<Badge>("bdRookie").Active);
            Assert.Equal(new[] { off }, shown());
            AppFixture.Tap(page, major);
            AppFixture.Tap(page, minor);
            Assert.Equal(user.Players.Count(x => !x.AutoGenerated) - 1, shown().Count);
            Assert.DoesNotContain(off, shown());
        }

        [Fact]
        public void A_retired_number_with_no_player_says_so_from_its_menu_and_unretires()
        {
            App app = StartCareer();
            LegacyTeam user = SportLeague.Instance.UserTeam;
            // As the team editor's New Retired Number gives it: a name and no player.
            user.RetiredNumbers.Add(new LegacyRetiredNumber("Old Legend", -1, 98) { TeamId = user.Id });
            Numbers page = Assert.IsType<Numbers>(Open(app, "Numbers"));
            CustomLabel retired = AppFixture.Descendants(page).OfType<CustomLabel>().Single(x => x.Text == "Retired");
            // Tapping the "Retired" label switches the page to the retired numbers.
            retired.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(retired);
            // Runs the first pressable view under retiredNumbers, the one jersey there, then gives
            // the UI loop a turn so its menu popup appears.
            void open()
            {
                Xamarin.Forms.View jersey = AppFixture.Descendants(page.FindByName<Element>("retiredNumbers")).OfType<Xamarin.Forms.View>().First(x => PressedEffect.GetCommand(x) != null);
                PressedEffect.GetCommand(jersey).Execute(PressedEffect.GetCommandParameter(jersey));
                HostApp.RunUiLoop();
            }

            open();
            AppFixture.Click(AppFixture.Descendants(PopupNavigation.Instance.PopupStack.Last()).OfType<CustomButton>().Single(x => x.Text == "PROFILE"));
            // PROFILE must leave a single popup, a Notification saying the player is unavailable,
            // in place of a profile page.
            Assert.Equal("Player unavailable", Assert.IsType<Notification>(Assert.Single(PopupNavigation.Instance.PopupStack)).Message);
            AppFixture.CloseAllPopups();
            // The menu is opened again after the notification is dismissed.
            open();
            AppFixture.Click(AppFixture.Descendants(PopupNavigation.Instance.PopupStack.Last()).OfType<CustomButton>().Single(x => x.Text == "UNRETIRE"));
            // UNRETIRE closes every popup and removes number 98 from the team's retired numbers.
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            Assert.DoesNotContain(user.RetiredNumbers, x => x.Number == 98);
        }
    }
}
