/*
 * Builds the pre-game matchup screen for one game: the team leaders panel plus the page's theme
 * colors, title and team logos. SetTeamLeaders picks, for each side, the player with the highest
 * value in five per-game categories (points, field goals, three-pointers, free throws, assists).
 * It shows each leader's short name as a tappable label that opens that player's card. It also
 * shows both teams' values side by side on one row per category. The other members are page hooks
 * that apply colors, the title and logos, with gestures and the toolbar left empty.
 */
using System;
using System.Linq;

using BLM21.Control;
using LegacyCore.Model;
using BasketballLegacyManager.Model;
using BLM21.Enumerable;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.View
{
    public partial class PreGame : Visual.HLMPage
    {
        /// <summary>
        /// Fills the five leader rows for both teams. It ranks players by a stats object fetched
        /// per player and casts to the basketball PlayerStats type. If GetThisYearStats returns any
        /// other type, the cast throws InvalidCastException. An empty roster makes First() throw
        /// InvalidOperationException.
        /// </summary>
        private void SetTeamLeaders()
        {
            // On small screens every name and value label in the panel drops to font size 13. The
            // description labels keep their size.
            if (Controller.App.IsSmall)
            {
                lblHomeLeaderOne.FontSize = 13;
                lblHomeLeaderTwo.FontSize = 13;
                lblHomeLeaderThree.FontSize = 13;
                lblHomeLeaderFour.FontSize = 13;
                lblHomeLeaderFive.FontSize = 13;
                lblAwayLeaderOne.FontSize = 13;
                lblAwayLeaderTwo.FontSize = 13;
                lblAwayLeaderThree.FontSize = 13;
                lblAwayLeaderFour.FontSize = 13;
                lblAwayLeaderFive.FontSize = 13;
                lblLeaderOne.FontSize = 13;
                lblLeaderTwo.FontSize = 13;
                lblLeaderThree.FontSize = 13;
                lblLeaderFour.FontSize = 13;
                lblLeaderFive.FontSize = 13;
            }

            // The panel's colors are applied here rather than in SetColors, so they only take
            // effect when the leaders are rebuilt.
            this.stkTeamLeaders.BackgroundColor =       Theme.ItemColor;
            this.lblHomeLeaderTwo.TextColor =           Theme.MainTextColor;
            this.lblHomeLeaderOne.TextColor =           Theme.MainTextColor;
            this.lblHomeLeaderThree.TextColor =         Theme.MainTextColor;
            this.lblHomeLeaderFour.TextColor =          Theme.MainTextColor;
            this.lblHomeLeaderFive.TextColor =          Theme.MainTextColor;
            this.lblAwayLeaderOne.TextColor =           Theme.MainTextColor;
            this.lblAwayLeaderTwo.TextColor =           Theme.MainTextColor;
            this.lblAwayLeaderThree.TextColor =         Theme.MainTextColor;
            this.lblAwayLeaderFour.TextColor =          Theme.MainTextColor;
            this.lblAwayLeaderFive.TextColor =          Theme.MainTextColor;
            // The category description labels use the lighter text color so they read as captions
            // next to the names and values.
            this.lblDescLeaderOne.TextColor =           Theme.LightTextColor;
            this.lblDescLeaderTwo.TextColor =           Theme.LightTextColor;
            this.lblDescLeaderThree.TextColor =         Theme.LightTextColor;
            this.lblDescLeaderFour.TextColor =          Theme.LightTextColor;
            this.lblDescLeaderFive.TextColor =          Theme.LightTextColor;
            this.lblLeaderOne.TextColor =               Theme.MainTextColor;
            this.lblLeaderTwo.TextColor =               Theme.MainTextColor;
            this.lblLeaderThree.TextColor =             Theme.MainTextColor;
            this.lblLeaderFour.TextColor =              Theme.MainTextColor;
            this.lblLeaderFive.TextColor =              Theme.MainTextColor;

            // Index 0..4 maps to points, field goals, three-pointers, free throws and assists. The
            // label rows below and the value rows at the end use the same order.
            LegacyCore.Model.Athlete[] leadersHome = new LegacyCore.Model.Athlete[5];
            // A minor-league side is swapped for its affiliate, so leaders come from the
            // affiliate's roster. The logos and the page title still use the game's own Home and
            // Away teams.
            var home = this.Game.Home; if (home.IsMinor) home = this.Game.Home.GetAffiliate();
            var away = this.Game.Away; if (away.IsMinor) away = this.Game.Away.GetAffiliate();
            // A player who has not played yet this season gets his empty record, so he ranks at 0.
            foreach (var p in home.Players.Concat(away.Players)) p.AddStat(this.Game.LeagueId, p.TeamId, this.Game.StatType, SportLeague.Instance.Year);

            // OrderByDescending is a stable sort, so ties go to the earlier player in roster
            // order. For example, with points per game of 18.2, 22.5 and 22.5, the first player at
            // 22.5 is chosen. Each category re-sorts the full roster and re-fetches every player's
            // stats.
            leadersHome[0] = home.Players.OrderByDescending(x => ((BasketballLegacyManager.Model.PlayerStats)x.GetThisYearStats(this.Game.StatType, this.Game.LeagueId)).PointsPerGame).First();
            leadersHome[1] = home.Players.OrderByDescending(x => ((BasketballLegacyManager.Model.PlayerStats)x.GetThisYearStats(this.Game.StatType, this.Game.LeagueId)).FieldGoalsPerGame).First();
            leadersHome[2] = home.Players.OrderByDescending(x => ((BasketballLegacyManager.Model.PlayerStats)x.GetThisYearStats(this.Game.StatType, this.Game.LeagueId)).ThreeFieldGoalsPerGame).First();
            leadersHome[3] = home.Players.OrderByDescending(x => ((BasketballLegacyManager.Model.PlayerStats)x.GetThisYearStats(this.Game.StatType, this.Game.LeagueId)).FreeThrowsPerGame).First();
            leadersHome[4] = home.Players.OrderByDescending(x => ((BasketballLegacyManager.Model.PlayerStats)x.GetThisYearStats(this.Game.StatType, this.Game.LeagueId)).AssistsPerGame).First();

            this.lblHomeLeaderOne.Text = leadersHome[0].ShortName;
            // The handler captures the leadersHome array and reads the element when tapped. The
            // array is local and not changed after this point, so a tap always opens the player
            // chosen here. The second argument to PlayerCard is passed as true.
            this.lblHomeLeaderOne.OnClick = new Action(() =>
            {
                Controller.Push(new PlayerCard(leadersHome[0], true), true);
            });
            this.lblHomeLeaderTwo.Text = leadersHome[1].ShortName;
            this.lblHomeLeaderTwo.OnClick = new Action(() =>
            {
                Controller.Push(new PlayerCard(leadersHome[1], true), true);
            });
            this.lblHomeLeaderThree.Text = leadersHome[2].ShortName;
            this.lblHomeLeaderThree.OnClick = new Action(() =>
            {
                Controller.Push(new PlayerCard(leadersHome[2], true), true);
            });
            this.lblHomeLeaderFour.Text = leadersHome[3].ShortName;
            this.lblHomeLeaderFour.OnClick = new Action(() =>
            {
                Controller.Push(new PlayerCard(leadersHome[3], true), true);
            });
            this.lblHomeLeaderFive.Text = leadersHome[4].ShortName;
            this.lblHomeLeaderFive.OnClick = new Action(() =>
            {
                Controller.Push(new PlayerCard(leadersHome[4], true), true);
            });

            // Every home row shows the same medium logo of Game.Home, even when the names came
            // from an affiliate roster.
            this.imgHomeLeaderOne.Source                    =   Controller.GetTeamLogo(this.Game.Home, ImageSize.Medium);
            this.imgHomeLeaderTwo.Source                    =   Controller.GetTeamLogo(this.Game.Home, ImageSize.Medium);
            this.imgHomeLeaderThree.Source     =   Controller.GetTeamLogo(this.Game.Home, ImageSize.Medium);
            this.imgHomeLeaderFour.Source     =   Controller.GetTeamLogo(this.Game.Home, ImageSize.Medium);
            this.imgHomeLeaderFive.Source     =   Controller.GetTeamLogo(this.Game.Home, ImageSize.Medium);

            // The away leaders repeat the home steps on the away roster (affiliate if minor),
            // filling the same five categories in the same order.
            LegacyCore.Model.Athlete[] leadersAway = new LegacyCore.Model.Athlete[5];

            leadersAway[0] = away.Players.OrderByDescending(x => ((BasketballLegacyManager.Model.PlayerStats)x.GetThisYearStats(this.Game.StatType, this.Game.LeagueId)).PointsPerGame).First();
            leadersAway[1] = away.Players.OrderByDescending(x => ((BasketballLegacyManager.Model.PlayerStats)x.GetThisYearStats(this.Game.StatType, this.Game.LeagueId)).FieldGoalsPerGame).First();
            leadersAway[2] = away.Players.OrderByDescending(x => ((BasketballLegacyManager.Model.PlayerStats)x.GetThisYearStats(this.Game.StatType, this.Game.LeagueId)).ThreeFieldGoalsPerGame).First();
            leadersAway[3] = away.Players.OrderByDescending(x => ((BasketballLegacyManager.Model.PlayerStats)x.GetThisYearStats(this.Game.StatType, this.Game.LeagueId)).FreeThrowsPerGame).First();
            leadersAway[4] = away.Players.OrderByDescending(x => ((BasketballLegacyManager.Model.PlayerStats)x.GetThisYearStats(this.Game.StatType, this.Game.LeagueId)).AssistsPerGame).First();

            this.lblAwayLeaderOne.Text = leadersAway[0].ShortName;
            // Same tap behavior as the home rows: the captured leadersAway element is pushed as a
            // PlayerCard.
            this.lblAwayLeaderOne.OnClick = new Action(() =>
            {
                Controller.Push(new PlayerCard(leadersAway[0], true), true);
            });
            this.lblAwayLeaderTwo.Text = leadersAway[1].ShortName;
            this.lblAwayLeaderTwo.OnClick = new Action(() =>
            {
                Controller.Push(new PlayerCard(leadersAway[1], true), true);
            });
            this.lblAwayLeaderThree.Text = leadersAway[2].ShortName;
            this.lblAwayLeaderThree.OnClick = new Action(() =>
            {
                Controller.Push(new PlayerCard(leadersAway[2], true), true);
            });
            this.lblAwayLeaderFour.Text = leadersAway[3].ShortName;
            this.lblAwayLeaderFour.OnClick = new Action(() =>
            {
                Controller.Push(new PlayerCard(leadersAway[3], true), true);
            });
            this.lblAwayLeaderFive.Text = leadersAway[4].ShortName;
            this.lblAwayLeaderFive.OnClick = new Action(() =>
            {
                Controller.Push(new PlayerCard(leadersAway[4], true), true);
            });

            // Every away row shows the medium logo of Game.Away.
            this.imgAwayLeaderOne.Source                    =   Controller.GetTeamLogo(this.Game.Away, ImageSize.Medium);
            this.imgAwayLeaderTwo.Source                    =   Controller.GetTeamLogo(this.Game.Away, ImageSize.Medium);
            this.imgAwayLeaderThree.Source     =   Controller.GetTeamLogo(this.Game.Away, ImageSize.Medium);
            this.imgAwayLeaderFour.Source     =   Controller.GetTeamLogo(this.Game.Away, ImageSize.Medium);
            this.imgAwayLeaderFive.Source     =   Controller.GetTeamLogo(this.Game.Away, ImageSize.Medium);

            // Each value row joins the home leader's formatted value, three spaces, then the away
            // leader's value. It sits between the two name labels, so home is on the left. The
            // stats are fetched again with the same StatType and LeagueId used for ranking, so the
            // shown value is the one the leader was picked by.
            this.lblLeaderOne.Text =      ((BasketballLegacyManager.Model.PlayerStats)leadersHome[0].GetThisYearStats(this.Game.StatType, this.Game.LeagueId)).FormattedPointsPerGame + "   " + ((BasketballLegacyManager.Model.PlayerStats)leadersAway[0].GetThisYearStats(this.Game.StatType, this.Game.LeagueId)).FormattedPointsPerGame;
            this.lblLeaderTwo.Text =      ((BasketballLegacyManager.Model.PlayerStats)leadersHome[1].GetThisYearStats(this.Game.StatType, this.Game.LeagueId)).FormattedFieldGoalsPerGame + "   " + ((BasketballLegacyManager.Model.PlayerStats)leadersAway[1].GetThisYearStats(this.Game.StatType, this.Game.LeagueId)).FormattedFieldGoalsPerGame;
            this.lblLeaderThree.Text =    ((BasketballLegacyManager.Model.PlayerStats)leadersHome[2].GetThisYearStats(this.Game.StatType, this.Game.LeagueId)).FormattedThreeFieldGoalsPerGame + "   " + ((BasketballLegacyManager.Model.PlayerStats)leadersAway[2].GetThisYearStats(this.Game.StatType, this.Game.LeagueId)).FormattedThreeFieldGoalsPerGame;
            this.lblLeaderFour.Text =     ((BasketballLegacyManager.Model.PlayerStats)leadersHome[3].GetThisYearStats(this.Game.StatType, this.Game.LeagueId)).FormattedFreeThrowsPerGame + "   " + ((BasketballLegacyManager.Model.PlayerStats)leadersAway[3].GetThisYearStats(this.Game.StatType, this.Game.LeagueId)).FormattedFreeThrowsPerGame;
            this.lblLeaderFive.Text =   ((BasketballLegacyManager.Model.PlayerStats)leadersHome[4].GetThisYearStats(this.Game.StatType, this.Game.LeagueId)).FormattedAssistsPerGame + "   " + ((BasketballLegacyManager.Model.PlayerStats)leadersAway[4].GetThisYearStats(this.Game.StatType, this.Game.LeagueId)).FormattedAssistsPerGame;
        }

        /// <summary>
        /// Applies the theme to the page background and the team records block. The leaders panel
        /// gets its colors in SetTeamLeaders instead.
        /// </summary>
        public override void SetColors()
        {
            this.xLayout.BackgroundColor =       Theme.ContentColor;
            this.stk.BackgroundColor =           Theme.ContentColor;
            this.stkTeamRecords.BackgroundColor =       Theme.ItemColor;
            this.lblTeamRecordsHome.TextColor =         Theme.MainTextColor;
            this.lblTeamRecordsRecordsHome.TextColor =  Theme.MainTextColor;
            this.lblTeamRecordsAway.TextColor =         Theme.MainTextColor;
            this.lblTeamRecordsRecordsAway.TextColor =  Theme.MainTextColor;
            this.lblTeamLeaders.TextColor =             Theme.MainTextColor;
        }

        public override void SetText()
        {
            // The title is the two short cities joined by " vs ", home first; for home "A" and
            // away "B" it reads "A vs B". It uses the game's own teams, not affiliates.
            this.Title = this.Game.Home.ShortCity + " vs " + this.Game.Away.ShortCity;
            // The page's Title is set first and then handed to the controller, so both hold the
            // same text.
            Control.Controller.SetTitle(this.Title);
        }

        public override void SetImages()
        {
            // The records and stats blocks each show the medium logo of both game teams.
            this.imgTeamRecodsHome.Source =      Controller.GetTeamLogo(this.Game.Home, ImageSize.Medium);
            this.imgTeamRecodsAway.Source =      Controller.GetTeamLogo(this.Game.Away, ImageSize.Medium);
            this.imgTeamStatsHome.Source =       Controller.GetTeamLogo(this.Game.Home, ImageSize.Medium);
            this.imgTeamStatsAway.Source =       Controller.GetTeamLogo(this.Game.Away, ImageSize.Medium);
        }

        /// <summary>
        /// No gestures are added for this page.
        /// </summary>
        public override void SetGestures()
        {
        }

        /// <summary>
        /// No toolbar items are added for this page.
        /// </summary>
        public override void SetToolbar()
        {
        }
    }
}
