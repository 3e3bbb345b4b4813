/*
 * Builds a pre-game preview for one game: both team names and records, team leaders, and, for NBA
 * and G League games, scoring stats with league ranks plus the season's meetings between the two
 * teams. The constructor stores the game, inflates the XAML, calls Render, fills every section
 * through Constructor, and then wires up gamepad input. A start button stays visible only for an
 * unplayed game dated today, and it opens the play-by-play page with the game and the FromPage
 * given here.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Linq;
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Renderer;
using BLM21.Visual;
using BasketballLegacyManager.Model;
using LegacyCore.Model;
using LegacyCore.Utils;

namespace BLM21.View
{
    public partial class PreGame : HLMPage
    {
        private LegacyGame Game { get; set; }
        private FromPage FromPage { get; set; }

        public PreGame(LegacyGame game, FromPage fromPage) : base(true)
        {
            this.Game = game;
            InitializeComponent ();
            Render();
            // FromPage is assigned after Render but before Constructor. The start button's click
            // handler reads it only when clicked, so it is set by then.
            this.FromPage = fromPage;
            Constructor();
            SetGameController();
        }

        private void SetGameController()
        {
            // Only the vertical axis is used: y scrolls xLayout through svstk, and x is ignored.
            LeftThumbStick = (x, y) =>
            {
                LayoutFactory.ScrollViewScroll(xLayout, svstk, y);
            };

            // Acts on the control the navigation array marks as active. Only an exact RowItem type
            // matches, because of the GetType comparison, and it gets a long click. Any other
            // control, or no active control, does nothing.
            ButtonX = () =>
            {
                IGameController res = GameControllerArray.Get();

                if (res != null)
                    if (res.GetType() == typeof(RowItem))
                        ((RowItem)res).OnLongClick();
            };

            GameControllerArray.ScrollView = xLayout;

            // Rows are added top to bottom, which sets the gamepad navigation order. Each leader
            // row holds the home label first and the away label second.
            GameControllerArray.AddRow(new List<IGameController> { lblTeamRecordsHome });
            GameControllerArray.AddRow(new List<IGameController> { lblTeamRecordsAway });

            GameControllerArray.AddRow(new List<IGameController> { lblHomeLeaderOne, lblAwayLeaderOne });
            GameControllerArray.AddRow(new List<IGameController> { lblHomeLeaderTwo, lblAwayLeaderTwo });
            GameControllerArray.AddRow(new List<IGameController> { lblHomeLeaderThree, lblAwayLeaderThree });
            GameControllerArray.AddRow(new List<IGameController> { lblHomeLeaderFour, lblAwayLeaderFour });

            GameControllerArray.AddRow(new List<IGameController> { btnStartGame });

            // Gamepad focus starts on the home team's name.
            GameControllerArray.SetActive(lblTeamRecordsHome);
        }

        private void Constructor()
        {
            SetTeamRecords();
            SetTeamLeaders();

            // Only NBA and G League games get the stats and meetings panels. Games in any other
            // league hide both.
            if (Game.LeagueId == LeagueId.NBA || Game.LeagueId == LeagueId.G_League)
            {
                SetTeamStats();
                SetTeamMeetings();
            }
            else
            {
                stkTeamStats.IsVisible = false;
                stkTeamMeetings.IsVisible = false;
            }

            // The start button needs an unsimulated game whose month and day equal today's. Only
            // month and day are compared.
            if (Game.Simmed == false)
            {
                if (Game.Date.Month == SportLeague.Instance.Today.Date.Month)
                {
                    if (Game.Date.Day == SportLeague.Instance.Today.Date.Day)
                    {
                        btnStartGame.BackgroundColor = Controller.PrimaryColorFromBackground(ActiveTeam, Theme.ContentColor);
                        btnStartGame.TextColor = Controller.GetTextColor(btnStartGame.BackgroundColor);

                        // Keeps the button's existing margins and adds the app's BottomMargin
                        // below it.
                        btnStartGame.Margin = new Thickness(btnStartGame.Margin.Left, btnStartGame.Margin.Top, btnStartGame.Margin.Right, btnStartGame.Margin.Bottom + Controller.App.BottomMargin);

                        btnStartGame.OnClick = (() =>
                        {
                            // "Exit" is the only name passed to SetVisibleOnly before the
                            // play-by-play page is force-pushed.
                            Controller.App.SetVisibleOnly(new List<string>() { "Exit" });
                            Controller.ForcePush(new PlayByPlay(Game, FromPage), true);
                        });
                    }
                    else
                        btnStartGame.IsVisible = false;
                }
                else
                    btnStartGame.IsVisible = false;
            }
            else
                btnStartGame.IsVisible = false;
        }

        private void SetTeamMeetings()
        {
            stkTeamMeetings.BackgroundColor = Theme.ItemColor;

            lblTeamMeetings.TextColor = Theme.MainTextColor;

            lblTeamSeasonDescription.TextColor = Theme.LightTextColor;

            // Keeps every game whose home and away ids are both among the two teams, in either
            // order. For a game of A at B, both A-at-B and B-at-A games match, including this game
            // itself.
            List<LegacyGame> games = SportLeague.Instance.GameList.Where(x => (x.Home.Id == Game.Home.Id || x.Home.Id == Game.Away.Id) && (x.Away.Id == Game.Home.Id || x.Away.Id == Game.Away.Id)).ToList();

            int wins = 0;
            int losses = 0;

            foreach (LegacyGame game in games)
            {
                PlayoffsCard playoffsCard = new PlayoffsCard();

                // Unplayed meetings show a date such as the full month name, a space, and the day
                // with the suffix from GetFullIntSuffix. The first character is then upper-cased.
                string track = game.Date.ToString("MMMM") + " " + game.Date.Day.ToString() + Controller.GetFullIntSuffix(game.Date.Day, false);

                track = track[0].ToString().ToUpper() + track.Substring(1, track.Length - 1);

                // A simulated meeting shows its score, home first, instead of the date.
                if (game.Simmed)
                    track = game.ScoreHome.ToString() + " - " + game.ScoreAway.ToString();

                if (game.Simmed)
                {
                    // Counts from Game.Home's side. A simulated meeting won by Game.Home is a win,
                    // and any other simulated result is a loss. Unplayed games count for neither.
                    if (game.Winner.Id == Game.Home.Id)
                        wins++;
                    else
                        losses++;
                }

                playoffsCard.Build(game.Home.GetTeamLogo(ImageSize.Small, false), game.Home.ShortCity, track, game.Away.ShortCity, game.Away.GetTeamLogo(ImageSize.Small, false));
                playoffsCard.HideWatch();

                stkTeamMeetingsList.Children.Add(playoffsCard);
            }

            // The losses tally is shown beside Game.Away's city, so it is that team's win count.
            // With 2 home wins out of 3 played games, the text reads "Home 2 - Away 1".
            lblTeamSeasonDescription.Text = Game.Home.ShortCity + " " + wins.ToString() + " - " + Game.Away.ShortCity + " " + losses.ToString();
        }

        private void SetTeamStats()
        {
            stkTeamStats.BackgroundColor = Theme.ItemColor;

            lblTeamStats.TextColor = Theme.MainTextColor;

            lblTeamStatsDescPF.TextColor = Theme.MainTextColor;
            lblTeamStatsAwayPF.TextColor = Theme.MainTextColor;
            lblTeamStatsHomePF.TextColor = Theme.MainTextColor;
            lblTeamStatsAwayPFRank.TextColor = Theme.LightTextColor;
            lblTeamStatsHomePFRank.TextColor = Theme.LightTextColor;

            lblTeamStatsDescPA.TextColor = Theme.MainTextColor;
            lblTeamStatsAwayPA.TextColor = Theme.MainTextColor;
            lblTeamStatsHomePA.TextColor = Theme.MainTextColor;
            lblTeamStatsAwayPARank.TextColor = Theme.LightTextColor;
            lblTeamStatsHomePARank.TextColor = Theme.LightTextColor;

            lblTeamStatsDescPts.TextColor = Theme.MainTextColor;
            lblTeamStatsAwayPts.TextColor = Theme.MainTextColor;
            lblTeamStatsHomePts.TextColor = Theme.MainTextColor;
            lblTeamStatsAwayPtsRank.TextColor = Theme.LightTextColor;
            lblTeamStatsHomePtsRank.TextColor = Theme.LightTextColor;

            // An NBA game ranks against TeamList. Any other league reaching here, which is only
            // the G League, ranks against MinorTeamList.
            List<LegacyTeam> standing = Game.LeagueId == LeagueId.NBA ? SportLeague.Instance.GetStanding(SportLeague.Instance.TeamList, StandingType.League) : SportLeague.Instance.GetStanding(SportLeague.Instance.MinorTeamList, StandingType.League);

            // Each rank is the team's index in a sorted list plus one. Points for and Stats.Points
            // sort high to low, and points against sorts low to high, so rank 1 is the best value
            // each time. For example, the third-highest scoring team sits at index 2 and shows
            // rank 3.
            List<LegacyTeam> standingPointsFor = standing.OrderByDescending(x => (x.Stats as TeamStats).PointsForPerGame).ToList();
            List<LegacyTeam> standingPointsAgainst = standing.OrderBy(x => (x.Stats as TeamStats).PointsAgainstPerGame).ToList();
            List<LegacyTeam> standingPercentage = standing.OrderByDescending(x => x.Stats.Points).ToList();

            // These reads cast Stats to TeamStats with "as", so stats of another type would give
            // null here.
            lblTeamStatsHomePF.Text = (Game.Home.Stats as TeamStats).FormattedPointsForPerGame;
            lblTeamStatsHomePFRank.Text = Controller.GetFullIntSuffix(standingPointsFor.IndexOf(Game.Home) + 1, true);

            lblTeamStatsAwayPF.Text = (Game.Away.Stats as TeamStats).FormattedPointsForPerGame;
            lblTeamStatsAwayPFRank.Text = Controller.GetFullIntSuffix(standingPointsFor.IndexOf(Game.Away) + 1, true);

            lblTeamStatsHomePA.Text = (Game.Home.Stats as TeamStats).FormattedPointsAgainstPerGame;
            lblTeamStatsHomePARank.Text = Controller.GetFullIntSuffix(standingPointsAgainst.IndexOf(Game.Home) + 1, true);

            lblTeamStatsAwayPA.Text = (Game.Away.Stats as TeamStats).FormattedPointsAgainstPerGame;
            lblTeamStatsAwayPARank.Text = Controller.GetFullIntSuffix(standingPointsAgainst.IndexOf(Game.Away) + 1, true);

            lblTeamStatsHomePts.Text = (Game.Home.Stats as TeamStats).FormattedPointPercentage;
            lblTeamStatsHomePtsRank.Text = Controller.GetFullIntSuffix(standingPercentage.IndexOf(Game.Home) + 1, true);

            lblTeamStatsAwayPts.Text = (Game.Away.Stats as TeamStats).FormattedPointPercentage;
            lblTeamStatsAwayPtsRank.Text = Controller.GetFullIntSuffix(standingPercentage.IndexOf(Game.Away) + 1, true);
        }

        private void SetTeamRecords()
        {
            lblTeamRecordsHome.Text = Game.Home.CityName;
            // GetString on the team's Stats supplies the record text shown under each name.
            lblTeamRecordsRecordsHome.Text = Game.Home.Stats.GetString();

            lblTeamRecordsAway.Text = Game.Away.CityName;
            lblTeamRecordsRecordsAway.Text = Game.Away.Stats.GetString();

            // Tapping a team name opens its TeamCard only for NBA and G League games. Other
            // leagues get no click handler.
            if (Game.LeagueId == LeagueId.NBA || Game.LeagueId == LeagueId.G_League)
            {
                lblTeamRecordsHome.OnClick = (() =>
                {
                    Controller.Push(new TeamCard(Game.Home), true);
                });

                lblTeamRecordsAway.OnClick = (() =>
                {
                    Controller.Push(new TeamCard(Game.Away), true);
                });
            }
        }
    }
}
