/*
 * Fills in what the game page shows: a team leaders panel rebuilt from the game's events,
 * switching between three tabs, a countdown clock string, and the theme colors, titles and team
 * logos. SetTeamLeader gets a stats object from the league factory for each listed player on both
 * rosters. It adds made shots and assists from events earlier than the given time, then picks each
 * team's top player per category and writes names and paired values to labels. SetTab colors the
 * chosen tab, shows its panel and then calls SetGameRows. SetColors, SetText and SetImages
 * override page hooks and set only appearance, never game state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BasketballLegacyManager.Model;
using BLM21.Enumerable;
using BLM21.Renderer;
using BLM21.Visual;
using BLM21.Control;
using LegacyCore.Model;
using LegacyCore.Utils;
using GameAction = BasketballLegacyManager.Utils.GameEventType;

namespace BLM21.View
{
    public partial class PlayByPlay : HLMPage
    {
        /// <summary>
        /// Rebuilds the leader rows as of a game moment: only events with Time below the argument
        /// are counted, so leaders can be shown for any earlier point in the game. Every player id
        /// named in those events must match an entry built from the two rosters, because the
        /// lookups below dereference the result without a null check.
        /// </summary>
        private void SetTeamLeader(int time, int period)
        {
            List<BasketballLegacyManager.Model.PlayerStats> team = new List<BasketballLegacyManager.Model.PlayerStats>();

            // The comparison is strict, so an event stamped exactly at the given time is left out.
            List<LegacyGameEvent> gameEvents = GameEvents.Where(x => x != null && x.Time < time).ToList();
            foreach (var player in PlayersHome.Where(x => x != null))
            {
                // The result is cast with as, so a factory object of another type becomes a null
                // entry in the list.
                team.Add(SportLeague.Instance.Factory.PlayerStats(LeagueId.BasketballLeague, Game.Home.Id, StatType.Season, 0, player.Id) as BasketballLegacyManager.Model.PlayerStats);
            }
            foreach (var player in PlayersAway.Where(x => x != null))
            {
                team.Add(SportLeague.Instance.Factory.PlayerStats(LeagueId.BasketballLeague, Game.Away.Id, StatType.Season, 0, player.Id) as BasketballLegacyManager.Model.PlayerStats);
            }
            // Each made two, three or free throw credits its first listed player with one make and
            // 2, 3 or 1 points. For example, two made twos and one made free throw by the same
            // player add 2 field goals and 5 points.
            foreach (var item in gameEvents)
            {
                // Action is stored as an int, so each enum member is cast before comparing.
                if (item.Action == (int)GameAction.TwoPointFieldGoalMade)
                {
                    var p = team.FirstOrDefault(x => x.Id == item.Players[0]);
                    p.FieldGoals += 1;
                    p.Points += 2;
                }
                else if (item.Action == (int)GameAction.ThreePointFieldGoalMade)
                {
                    var p = team.FirstOrDefault(x => x.Id == item.Players[0]);
                    p.ThreeFieldGoals += 1;
                    p.Points += 3;
                }
                else if (item.Action == (int)GameAction.FreeThrowMade)
                {
                    var p = team.FirstOrDefault(x => x.Id == item.Players[0]);
                    p.FreeThrows += 1;
                    p.Points += 1;
                }
                // This check is separate from the shot checks above, so any event of any action
                // type that lists a second player gives that player an assist.
                if(item.Players.Count > 1)
                {
                    var p = team.FirstOrDefault(x => x.Id == item.Players[1]);
                    p.Assists +=1;
                }
            }
            // Entries are split by their Team value against the home id. Each team needs at least
            // one entry, because First below throws on an empty list.
            var homeStats = team.Where(x => x.Team == Game.Home.Id).ToList();
            // OrderByDescending is a stable sort, so a tie goes to the player who comes first in
            // roster order. For example, two home players on 10 points each show the one listed
            // earlier in PlayersHome.
            BasketballLegacyManager.Model.PlayerStats leaderHomePoints = homeStats.OrderByDescending(x => x.Points).First();
            BasketballLegacyManager.Model.PlayerStats leaderHomeFG = homeStats.OrderByDescending(x => x.FieldGoals).First();
            BasketballLegacyManager.Model.PlayerStats leaderHomeThreeFG = homeStats.OrderByDescending(x => x.ThreeFieldGoals).First();
            BasketballLegacyManager.Model.PlayerStats leaderHomeFT = homeStats.OrderByDescending(x => x.FreeThrows).First();
            BasketballLegacyManager.Model.PlayerStats leaderHomeAST = homeStats.OrderByDescending(x => x.Assists).First();

            // Leader names come from the league's player record through the stats entry's Id, not
            // from the stats object itself.
            lblHomeLeaderOne.Text = SportLeague.Instance.GetPlayer(leaderHomePoints.Id).ShortName;
            lblHomeLeaderTwo.Text = SportLeague.Instance.GetPlayer(leaderHomeFG.Id).ShortName;
            lblHomeLeaderThree.Text = SportLeague.Instance.GetPlayer(leaderHomeThreeFG.Id).ShortName;
            lblHomeLeaderFour.Text = SportLeague.Instance.GetPlayer(leaderHomeFT.Id).ShortName;
            lblHomeLeaderFive.Text = SportLeague.Instance.GetPlayer(leaderHomeAST.Id).ShortName;

            var awayStats = team.Where(x => x.Team == Game.Away.Id).ToList();
            BasketballLegacyManager.Model.PlayerStats leaderAwayPoints = awayStats.OrderByDescending(x => x.Points).First();
            BasketballLegacyManager.Model.PlayerStats leaderAwayFG = awayStats.OrderByDescending(x => x.FieldGoals).First();
            BasketballLegacyManager.Model.PlayerStats leaderAwayThreeFG = awayStats.OrderByDescending(x => x.ThreeFieldGoals).First();
            BasketballLegacyManager.Model.PlayerStats leaderAwayFT = awayStats.OrderByDescending(x => x.FreeThrows).First();
            BasketballLegacyManager.Model.PlayerStats leaderAwayAST = awayStats.OrderByDescending(x => x.Assists).First();

            lblAwayLeaderOne.Text = SportLeague.Instance.GetPlayer(leaderAwayPoints.Id).ShortName;
            lblAwayLeaderTwo.Text = SportLeague.Instance.GetPlayer(leaderAwayFG.Id).ShortName;
            lblAwayLeaderThree.Text = SportLeague.Instance.GetPlayer(leaderAwayThreeFG.Id).ShortName;
            lblAwayLeaderFour.Text = SportLeague.Instance.GetPlayer(leaderAwayFT.Id).ShortName;
            lblAwayLeaderFive.Text = SportLeague.Instance.GetPlayer(leaderAwayAST.Id).ShortName;

            // Each value label holds the home figure, a space, then the away figure, for example
            // "24 19" when the home points leader has 24 and the away leader 19.
            lblLeaderOne.Text = leaderHomePoints.Points.ToString() + " " + leaderAwayPoints.Points.ToString();
            lblLeaderTwo.Text = leaderHomeFG.FieldGoals.ToString() + " " + leaderAwayFG.FieldGoals.ToString();
            lblLeaderThree.Text = leaderHomeThreeFG.ThreeFieldGoals.ToString() + " " + leaderAwayThreeFG.ThreeFieldGoals.ToString();
            lblLeaderFour.Text = leaderHomeFT.FreeThrows.ToString() + " " + leaderAwayFT.FreeThrows.ToString();
            lblLeaderFive.Text = leaderHomeAST.Assists.ToString() + " " + leaderAwayAST.Assists.ToString();
        }
        /// <summary>
        /// Index 1 shows the box score, 2 the play-by-play and 3 the stats panel. The chosen tab
        /// takes the home team's primary color as adjusted for the content background, and the
        /// other two take the item color. Any other index changes no colors or visibility.
        /// </summary>
        private void SetTab(int index)
        {
            if (index == 1)
            {
                stkTabOne.BackgroundColor = Controller.PrimaryColorFromBackground(Game.Home, Theme.ContentColor);
                stkTabTwo.BackgroundColor = Theme.ItemColor;
                stkTabThree.BackgroundColor = Theme.ItemColor;

                stkBoxScore.IsVisible = true;
                stkPlayByPlay.IsVisible = false;
                stkStats.IsVisible = false;
            }
            else if (index == 2)
            {
                stkTabOne.BackgroundColor = Theme.ItemColor;
                stkTabTwo.BackgroundColor = Controller.PrimaryColorFromBackground(Game.Home, Theme.ContentColor);
                stkTabThree.BackgroundColor = Theme.ItemColor;

                stkBoxScore.IsVisible = false;
                stkPlayByPlay.IsVisible = true;
                stkStats.IsVisible = false;
            }

            // This is a separate if rather than another else-if, but index holds one value, so at
            // most one branch runs.
            if (index == 3)
            {
                stkTabOne.BackgroundColor = Theme.ItemColor;
                stkTabTwo.BackgroundColor = Theme.ItemColor;
                stkTabThree.BackgroundColor = Controller.PrimaryColorFromBackground(Game.Home, Theme.ContentColor);

                stkBoxScore.IsVisible = false;
                stkPlayByPlay.IsVisible = false;
                stkStats.IsVisible = true;
            }

            // SetGameRows runs after every call, whatever the index, including one that matched no
            // tab.
            SetGameRows();
        }
        /// <summary>
        /// Turns elapsed game seconds into the time left in the current period as mm:ss, using
        /// 720-second periods. For example, 1000 seconds with GetPeriodFromTime returning 2 gives
        /// 1000 - 720 = 280 elapsed, 720 - 280 = 440 remaining, which is 7 minutes 20 seconds,
        /// shown as "07:20".
        /// </summary>
        private string GetTimeString(int time)
        {
            int period = GetPeriodFromTime(time);
            time -= ((period - 1) * 720);
            time = 720 - time;
            int minutes = time / 60;
            int seconds = time - (minutes * 60);
            // Minutes and seconds of 9 or less get a leading zero, so the string always has at
            // least two digits on each side.
            return (minutes <= 9 ? "0" + minutes.ToString() : minutes.ToString()) + ":" + (seconds <= 9 ? "0" + seconds.ToString() : seconds.ToString());
        }
        /// <summary>
        /// Buttons use the home team's primary color adjusted for the content background, while the
        /// two logo panels use each team's plain primary color.
        /// </summary>
        public override void SetColors()
        {
            layout.BackgroundColor = Theme.ContentColor;

            btnSim.BackgroundColor = Controller.PrimaryColorFromBackground(Game.Home, Theme.ContentColor);
            btnStart.BackgroundColor = Controller.PrimaryColorFromBackground(Game.Home, Theme.ContentColor);
            btnSpeed.BackgroundColor = Controller.PrimaryColorFromBackground(Game.Home, Theme.ContentColor);

            // All three buttons get their text color from btnStart's background. It was just set
            // to the same value as the other two, so the contrast matches.
            btnStart.TextColor = Controller.GetTextColor(btnStart.BackgroundColor);
            btnSim.TextColor = Controller.GetTextColor(btnStart.BackgroundColor);
            btnSpeed.TextColor = Controller.GetTextColor(btnStart.BackgroundColor);

            stkLogoAway.BackgroundColor = Controller.GetPrimaryColor(Game.Away);
            stkLogoHome.BackgroundColor = Controller.GetPrimaryColor(Game.Home);
            lblGoalHome.TextColor = Theme.MainTextColor;
            lblGoalAway.TextColor = Theme.MainTextColor; 
            lblTimeLeft.TextColor = Theme.MainTextColor;
            lblPeriod.TextColor = Theme.MainTextColor;

            lblPlaybyplay.TextColor = Theme.MainTextColor;
            lblBoxScore.TextColor = Theme.MainTextColor;
            lblStats.TextColor = Theme.MainTextColor;

            lblHeaderTeam.TextColor = Theme.MainTextColor;
            lblGoalBtPeriodOT.TextColor = Theme.MainTextColor;
            lblHeaderFirst.TextColor = Theme.MainTextColor;
            lblHeaderSecond.TextColor = Theme.MainTextColor;
            lblHeaderThird.TextColor = Theme.MainTextColor;

            lblHomeGoalByPeriod1.TextColor = Theme.MainTextColor;
            lblHomeGoalByPeriod2.TextColor = Theme.MainTextColor;
            lblHomeGoalByPeriod3.TextColor = Theme.MainTextColor;
            lblHomeGoalByPeriod4.TextColor = Theme.MainTextColor;

            lblAwayGoalByPeriod1.TextColor = Theme.MainTextColor;
            lblAwayGoalByPeriod2.TextColor = Theme.MainTextColor;
            lblAwayGoalByPeriod3.TextColor = Theme.MainTextColor;
            lblAwayGoalByPeriod4.TextColor = Theme.MainTextColor;

            lblAwayGoalByPeriod.TextColor = Theme.MainTextColor;
            lblHomeGoalByPeriod.TextColor = Theme.MainTextColor;

            stkGoalHome.BackgroundColor = Theme.ItemColor;
            stkTimeLeft.BackgroundColor = Theme.ItemColor;
            stkGoalAway.BackgroundColor = Theme.ItemColor;
            
            stkTabBoxScore.BackgroundColor = Theme.ItemColor;
            stkTabPlayByPlay.BackgroundColor = Theme.ItemColor;
            stkTabStats.BackgroundColor = Theme.ItemColor;
            stkBoxScore.BackgroundColor = Theme.ContentColor;
            gridBoxScorePeriodGoals.BackgroundColor = Theme.ItemColor;
            // This resets all three tabs to the item color, so after this runs no tab looks
            // selected until SetTab is called again.
            stkTabOne.BackgroundColor = Theme.ItemColor;
            stkTabTwo.BackgroundColor = Theme.ItemColor;
            stkTabThree.BackgroundColor = Theme.ItemColor;
            sepOne.BackgroundColor = Theme.ItemColor;

            stkPbPHeader.BackgroundColor = Theme.ItemColor;
            lblPbPFirst.TextColor = Theme.MainTextColor;
            lblPbPSecond.TextColor = Theme.MainTextColor;
            lblPbPThird.TextColor = Theme.MainTextColor;
            lblPbPFourth.TextColor = Theme.MainTextColor;

            stkHome.BackgroundColor = Theme.ItemColor;
            stkAway.BackgroundColor = Theme.ItemColor;
            lblStatsAway.TextColor = Theme.MainTextColor;
            lblStatsHome.TextColor = Theme.MainTextColor;

            // Unlike the other panels, this separator uses the theme's separator color rather than
            // the item color.
            sepTabTwo.BackgroundColor = Theme.SeparatorColor;
            stkTeamLeaders.BackgroundColor = Theme.ItemColor;
            lblHomeLeaderTwo.TextColor = Theme.MainTextColor;
            lblHomeLeaderOne.TextColor = Theme.MainTextColor;
            lblHomeLeaderThree.TextColor = Theme.MainTextColor;
            lblHomeLeaderFour.TextColor = Theme.MainTextColor;
            lblHomeLeaderFive.TextColor = Theme.MainTextColor;
            lblAwayLeaderOne.TextColor = Theme.MainTextColor;
            lblAwayLeaderTwo.TextColor = Theme.MainTextColor;
            lblAwayLeaderThree.TextColor = Theme.MainTextColor;
            lblAwayLeaderFour.TextColor = Theme.MainTextColor;
            lblAwayLeaderFive.TextColor = Theme.MainTextColor;
            // The category captions use the lighter text color, which sets them apart from the
            // names and values around them.
            lblDescLeaderOne.TextColor = Theme.LightTextColor;
            lblDescLeaderTwo.TextColor  = Theme.LightTextColor;
            lblDescLeaderThree.TextColor  = Theme.LightTextColor;
            lblDescLeaderFour.TextColor  = Theme.LightTextColor;
            lblDescLeaderFive.TextColor = Theme.LightTextColor;
            lblLeaderOne.TextColor = Theme.MainTextColor;
            lblLeaderTwo.TextColor = Theme.MainTextColor;
            lblLeaderThree.TextColor = Theme.MainTextColor;
            lblLeaderFour.TextColor = Theme.MainTextColor;
            lblLeaderFive.TextColor = Theme.MainTextColor;
        }
        /// <summary>
        /// The page title pairs the short city names, with home first, and is also passed to the
        /// controller's SetTitle.
        /// </summary>
        public override void SetText()
        {
            Title = Game.Home.ShortCity + " vs " + Game.Away.ShortCity;
            Controller.SetTitle(Title);

            // The box score and stats headers use the full city names, not the short ones used in
            // the title.
            lblHomeGoalByPeriod.Text = Game.Home.City;
            lblAwayGoalByPeriod.Text = Game.Away.City;
            lblStatsHome.Text = Game.Home.City;
            lblStatsAway.Text = Game.Away.City;
        }
        public override void SetImages()
        {
            // The scoreboard and stats headers use medium logos, and the per-period box score rows
            // use small ones.
            imgLogoAway.Source = Controller.GetTeamLogo(Game.Away, ImageSize.Medium, false);
            imgLogoHome.Source = Controller.GetTeamLogo(Game.Home, ImageSize.Medium, false); 
            imgHomeGoalByPeriod.Source = Controller.GetTeamLogo(Game.Home, ImageSize.Small, false);
            imgAwayGoalByPeriod.Source = Controller.GetTeamLogo(Game.Away, ImageSize.Small, false); 
            imgStatsHome.Source = Controller.GetTeamLogo(Game.Home, ImageSize.Medium, false); 
            imgStatsAway.Source = Controller.GetTeamLogo(Game.Away, ImageSize.Medium, false); 

            // The leader rows reuse the image sources just assigned to the stats headers. Because
            // of this, SetImages must set imgStatsHome and imgStatsAway before these lines, or the
            // leader rows would copy an old source.
            imgHomeLeaderOne.Source = imgStatsHome.Source;
            imgHomeLeaderTwo.Source = imgStatsHome.Source;
            imgHomeLeaderThree.Source = imgStatsHome.Source;
            imgHomeLeaderFour.Source = imgStatsHome.Source;
            imgHomeLeaderFive.Source = imgStatsHome.Source;
            imgAwayLeaderOne.Source = imgStatsAway.Source;
            imgAwayLeaderTwo.Source = imgStatsAway.Source;
            imgAwayLeaderThree.Source = imgStatsAway.Source;
            imgAwayLeaderFour.Source = imgStatsAway.Source;
            imgAwayLeaderFive.Source = imgStatsAway.Source;
        }
    }
}
