/*
 * Builds the player card's dynamic sections from the player and the league singleton: jersey
 * numbers per team, injury rows, a season-by-season stats table with a career total, and a trophy
 * list. Three badges act as mutually exclusive tabs that rebuild the stats table for regular
 * season, playoffs, or international and WJBL play. A header tap or the toolbar's popup menu adds
 * the player to the league watch list or removes them, and keeps the star icon and button text in
 * step. The same menu opens trade screens or asks the trade AI for offers, and the page tints the
 * toolbar with the team's color while visible.
 */
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;

using LegacyCore.Model;
using Rg.Plugins.Popup.Services;

using BLM21.Visual;
using BasketballLegacyManager.Model;
using BLM21.Renderer;
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Notifications;
using LegacyCore.Utils;
using Xamarin.Essentials;

namespace BLM21.View
{
    public partial class PlayerCard : HLMPage
    {
        /// <summary>
        /// Adds one jersey with the team's city under it for each (team, number) pair the player
        /// has worn.
        /// </summary>
        private void SetJerseys()
        {
            // With no recorded numbers, the whole frame is hidden instead of showing an empty row.
            if (Player.Numbers.Count == 0)
            {
                frameNumbers.IsVisible = false;
                return;
            }

            foreach ((int TeamId, int Number) entry in Player.Numbers)
            {
                StackLayout spi = new StackLayout();
                spi.Orientation = StackOrientation.Vertical;

                LegacyTeam team = SportLeague.Instance.GetTeam(entry.TeamId);
                spi.Children.Add(new JerseyItem(team.Jersey, Player, entry.Number));

                Label lblT = new Label();
                lblT.TextColor = Theme.MainTextColor;
                lblT.FontSize = Theme.SmallTextSize;
                lblT.Text = team.City;
                lblT.HorizontalOptions = LayoutOptions.FillAndExpand;
                lblT.HorizontalTextAlignment = TextAlignment.Center;
                spi.Children.Add(lblT);

                stkNumbers.Children.Add(spi);
            }
        }

        /// <summary>
        /// Builds a block for one injury: its type in bold, the injury date with the recovery
        /// length, and a bar showing the days still left out of the full recovery.
        /// </summary>
        private StackLayout GetInjuryLayout(LegacyInjury inj)
        {
            StackLayout sl = new StackLayout()
            { Orientation = StackOrientation.Vertical };

            Label lblInj = new Label();
            lblInj.FontAttributes = FontAttributes.Bold;
            lblInj.FontSize = 18;
            lblInj.TextColor = Theme.MainTextColor;
            lblInj.Text = inj.InjuryType.ToString();

            Label lblFrom = new Label();
            lblFrom.FontSize = 13;
            lblFrom.Text = inj.Date.ToString("yy/MM/dd") + " | " + inj.GetRecoveryTimeShortString() + " recovery";
            lblFrom.TextColor = Theme.LightTextColor;

            // Days left are counted from the league's current date, not the device clock.
            int days = inj.GetTimeLeft(SportLeague.Instance.Today.Date);
            PercentBar injRemaining = new PercentBar();
            injRemaining.StartText = $"Recovery";
            injRemaining.EndText = $"{days}/{inj.Recovery} days";
            injRemaining.InsideColor = Controller.GetPrimaryColor(Team);
            // The bar's percentage is days left over total recovery, rounded to a whole number;
            // for example 10 of 40 days gives 25.
            injRemaining.SetProgress((int)System.Convert.ToInt16(((float)days / (float)inj.Recovery) * 100));

            sl.Children.Add(lblInj);
            sl.Children.Add(lblFrom);
            sl.Children.Add(injRemaining);

            return sl;
        }

        /// <summary>
        /// Counts how many trophies the player holds whose name matches exactly; used to tally each
        /// league trophy.
        /// </summary>
        private int GetTrophyCount(string s)
        {
            return Player.Trophy.Count(x => x.Name == s);
        }

        /// <summary>
        /// Rebuilds the stats table for the given stat types: one row per qualifying season and a
        /// final TOTAL row. Each row has matching entries in the value, image and font-attribute
        /// lists, so those lists must stay the same length and order.
        /// </summary>
        private void SetSeasonStats(List<StatType> type)
        {
            List<string[]> vals = new List<string[]>();
            List<string[]> imgStr = new List<string[]>();
            List<int> ids = new List<int>();
            string[] titles = LayoutFactory.AddRange(new string[] { "", "YEAR", "TEAM" }, LayoutFactory.GetPlayerStatsHeader());
            List<FontAttributes[]> attr = new List<FontAttributes[]>();

            // Only seasons from the first league's current season onward, of a requested type and
            // with at least one game, are shown, oldest first.
            foreach (LegacyStats stats in Player.CareerStats.Where(cs => cs.Season >= SportLeague.Instance.Leagues[0].Season && type.Contains(cs.Type)).Where<LegacyStats>(x => x.Games > 0).OrderBy<LegacyStats, int>(x => x.Season).ToList())
            {
                BasketballLegacyManager.Model.PlayerStats playerStats = stats as BasketballLegacyManager.Model.PlayerStats;
                BasketballLegacyManager.Model.Team team = SportLeague.Instance.GetTeam(stats.Team) as BasketballLegacyManager.Model.Team;
                // A season whose team id does not resolve to a basketball team is left out of the
                // table.
                if (team != null)
                {
                    string t = team.ShortCity;
                    string suffix = "";
                    string logo = "";
                    // International and WJBL rows get a text suffix and no league logo, while
                    // other rows show the logo of the league the stats belong to.
                    if (stats.Type == StatType.International)
                    {
                        suffix = "WC";
                    }
                    else if (stats.Type == StatType.WJBL)
                    {
                        suffix = "WJ";
                    }
                    else
                    {
                        logo = Controller.GetLeagueLogo(SportLeague.Instance.Leagues.First(x => x.LeagueId == stats.League), ImageSize.Small, false);
                    }
                    // For a four-digit season S this builds "S/S+1"; characters 2-3 and 7-8 then
                    // hold the last two digits of each year, so the row reads like "98/99" plus
                    // the suffix.
                    string season = stats.Season.ToString() + "/" + (stats.Season + 1).ToString();
                    vals.Add(LayoutFactory.AddRange(new string[] { "", season[2].ToString() + season[3] + "/" + season[7] + season[8] + " " + suffix, t }, LayoutFactory.GetPlayerStatsStats(playerStats, true)));
                    imgStr.Add(LayoutFactory.AddRange(new string[] { "", logo, Controller.GetTeamLogo(team, ImageSize.Small, false) }, LayoutFactory.GetPlayerStatsImages()));

                    // Rows for the league's current year are bold across every column.
                    FontAttributes[] fa = LayoutFactory.GenerateFontAttributeArray(titles.Length, stats.Season == SportLeague.Instance.Year ? FontAttributes.Bold : FontAttributes.None);
                    attr.Add(fa);
                }
            }
            // The TOTAL row carries the main league's logo except on the international tab, where
            // it has none.
            string ctLogo = type.Contains(StatType.International) ? "" : Controller.GetLeagueLogo(SportLeague.Instance.Leagues[0], ImageSize.Small, false);

            // The career total sums every stat line of the chosen types, including seasons and
            // zero-game lines that the rows above leave out.
            List<BasketballLegacyManager.Model.PlayerStats> ps = Player.CareerStats.Where(x => type.Contains(x.Type)).OfType<BasketballLegacyManager.Model.PlayerStats>().ToList();
            // With no matching stats, an empty stat line with zero values is used so the TOTAL row
            // still renders.
            BasketballLegacyManager.Model.PlayerStats career = new BasketballLegacyManager.Model.PlayerStats(LeagueId.NONE, 0, StatType.Season, 0, 0);
            if (ps.Count > 0)
            {
                career = ps[0];
                for (int i = 1; i < ps.Count; i++)
                {
                    // Each step folds the next season into the running total through the stat
                    // line's own Add.
                    career = career.Add(ps[i]) as BasketballLegacyManager.Model.PlayerStats;
                }
            }

            vals.Add(LayoutFactory.AddRange(new string[] { "", "TOTAL", "   " }, LayoutFactory.GetPlayerStatsStats(career, true)));
            imgStr.Add(LayoutFactory.AddRange(new string[] { "", ctLogo, "" }, LayoutFactory.GetPlayerStatsImages()));
            attr.Add(LayoutFactory.GenerateFontAttributeArray(titles.Length, FontAttributes.None));

            this.Listview = new DataListView(vals, titles, Theme.RowColor, Theme.AlternateRowColor, Xamarin.Forms.ListViewCachingStrategy.RecycleElement);
            // The leading column has zero width; year and team take six-unit widths and a
            // double-stat width, followed by the per-stat widths.
            this.Listview.Width = LayoutFactory.AddRange(new int[] { 0, Controller.GetListWidth(ListWidth.Six), Controller.GetListWidth(ListWidth.Six), Controller.GetListWidth(ListWidth.DoubleStat) }, LayoutFactory.GetPlayerStatsWidth());
            this.Listview.TextAlignment = LayoutFactory.AddRange(new TextAlignment[] { TextAlignment.Start, TextAlignment.Start, TextAlignment.Start }, LayoutFactory.GetPlayerStatsTextAlignment());
            this.Listview.AddImages(imgStr);
            this.Listview.SetInformations(LayoutFactory.AddRange(new string[] { "Rank", "Name", "Team" }, LayoutFactory.GetPlayerStatsAbbreviations()));
            this.Listview.FontAttributes = attr;
            this.Listview.SetIsBounceEnabled(false);
            // The table takes no input, so rows cannot be tapped or scrolled on their own and taps
            // pass through to the page.
            this.Listview.InputTransparent = true;

            this.Listview.SetId(ids);
            this.Listview.Build();

            this.Listview.ListViewVerticalOptions = LayoutOptions.FillAndExpand;

            // Clearing first means a badge tap replaces the previous table instead of stacking
            // another under it.
            stkStats.Children.Clear();
            stkStats.Children.Add(this.Listview);

            SetGameController();
        }

        /// <summary>
        /// Lists each league trophy the player has won with its count, on alternating row colors,
        /// highest count first.
        /// </summary>
        private void SetAwards()
        {
            int i = 0;
            this.stkAwards.Children.Clear();

            List<object[]> trophies = new List<object[]>();
            for (int x = 0; x < SportLeague.Instance.TrophyManager.Trophies.Count; x++)
            {
                trophies.Add(new object[] { SportLeague.Instance.TrophyManager.Trophies[x], GetTrophyCount(SportLeague.Instance.TrophyManager.Trophies[x].Name) });
            }

            // OrderByDescending is stable, so trophies with equal counts keep the trophy manager's
            // order.
            trophies = trophies.OrderByDescending(x => (int)x[1]).ToList();

            // If the player has no trophy at all, the awards frame is hidden and nothing is built.
            if (trophies.Count(x => (int)x[1] > 0) == 0)
            {
                frameAwards.IsVisible = false;
                return;
            }

            foreach (object[] pair in trophies.Where(x => (int)x[1] > 0))
            {
                StackLayout award = new StackLayout();
                award.Padding = 5;
                // The counter i advances only for rows actually added, so the alternating colors
                // stay correct after zero-count trophies are filtered out.
                award.BackgroundColor = i % 2 == 0 ? Theme.RowColor : Theme.AlternateRowColor;
                award.HorizontalOptions = LayoutOptions.FillAndExpand;
                award.Orientation = StackOrientation.Horizontal;

                Label lblAward = new Label();
                lblAward.TextColor = Theme.MainTextColor;
                lblAward.FontSize = 13;
                lblAward.Text = ((LegacyTrophy)pair[0]).Name;
                lblAward.HorizontalOptions = LayoutOptions.FillAndExpand;
                lblAward.HorizontalTextAlignment = TextAlignment.Start;

                Label lblWins = new Label();
                lblWins.TextColor = Theme.MainTextColor;
                lblWins.FontSize = 13;
                lblWins.Text = pair[1].ToString();
                lblWins.HorizontalOptions = LayoutOptions.FillAndExpand;
                lblWins.HorizontalTextAlignment = TextAlignment.End;

                award.Children.Add(lblAward);
                award.Children.Add(lblWins);

                stkAwards.Children.Add(award);
                i++;
            }
        }

        /// <summary>
        /// Sets the flag, the team logo (empty when the player has no team) and the watch-list
        /// star, filled when the player's id is on the list.
        /// </summary>
        public override void SetImages()
        {
            imgCountry.Source = Controller.GetFlag(Player.Nationality, ImageSize.Medium);
            imgLogo.Source = Team != null ? Controller.GetTeamLogo(Team, ImageSize.Medium, false) : null;
            imgWatchList.Source = SportLeague.Instance.WatchList.Count(x => x.Id == Player.Id) > 0 ? "icstarw2x.png" : "icstarwo2x.png";
            // Retired players cannot be watched, so the star is hidden for them.
            imgWatchList.IsVisible = !Player.Retired;
        }

        /// <summary>
        /// Wires the three stat badges as tabs: each tap makes only that badge active and rebuilds
        /// the table for its stat types.
        /// </summary>
        public override void SetGestures()
        {
            badgeSeason.Tapped = () =>
            {
                badgePlayoffs.SetActive(false);
                badgeSeason.SetActive(true);
                badgeInternational.SetActive(false);

                SetSeasonStats(new List<StatType>() { StatType.Season });
            };
            badgeSeason.SetColors(Controller.GetPrimaryColor(Team));

            badgePlayoffs.Tapped = () =>
            {
                badgeInternational.SetActive(false);
                badgeSeason.SetActive(false);
                badgePlayoffs.SetActive(true);

                SetSeasonStats(new List<StatType>() { StatType.Playoffs });
            };
            badgePlayoffs.SetColors(Controller.GetPrimaryColor(Team));

            badgeInternational.Tapped = () =>
            {
                badgePlayoffs.SetActive(false);
                badgeSeason.SetActive(false);
                badgeInternational.SetActive(true);

                // The international tab merges senior international and WJBL lines into one table.
                SetSeasonStats(new List<StatType>() { StatType.International, StatType.WJBL });
            };
            badgeInternational.SetColors(Controller.GetPrimaryColor(Team));

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                // Passes the current membership, so SetOnWatchList removes a watched player and
                // adds an unwatched one.
                SetOnWatchList(SportLeague.Instance.WatchList.Count(x => x.Id == Player.Id) > 0);
            };
            gridHeader.GestureRecognizers.Add(tapGestureRecognizer);

            lblViewTradeHistory.Tapped = () =>
            {
                Controller.Push(new BLM21.Lists.TradeHistory(Player), true);
            };
        }

        /// <summary>
        /// Toggles watch-list membership, where on means the player is currently listed; it updates
        /// the star and shows a success popup either way.
        /// </summary>
        private void SetOnWatchList(bool on)
        {
            // Retired players are never added or removed.
            if (Player.Retired) return;
            if (on)
            {
                imgWatchList.Source = "icstarwo2x.png";
                SportLeague.Instance.WatchList.Remove(Player);
                PopupNavigation.Instance.PushAsync(new Notification(Player.ShortName + " removed from watchlist", NotificationType.Success), true);
                return;
            }

            imgWatchList.Source = "icstarw2x.png";
            SportLeague.Instance.WatchList.Add(Player);
            PopupNavigation.Instance.PushAsync(new Notification(Player.ShortName + " added to watchlist", NotificationType.Success), true);
        }

        /// <summary>
        /// Adds a menu button only for active players on pages that have a toolbar; the menu is
        /// built anew on each tap, so its labels reflect the watch list at that moment.
        /// </summary>
        public override void SetToolbar()
        {
            this.InitToolbar();
            if (!this.Player.Retired && HasToolBar)
            {
                AddToolbarItem("Filter", "icdot.png", async () =>
                {
                    List<CustomButton> buttons = LayoutFactory.GetButtons(new List<string>() { "TRADE", "FIND TRADE", "ADD TO WATCHLIST", "CANCEL" }, new List<bool>() { false, false, false, true });
                    // All menu buttons use the color of the player's current team; CANCEL gets it
                    // as text color instead.
                    Color color = Controller.GetPrimaryColor(this.Player.GetTeam());
                    buttons[0].BackgroundColor = color;
                    buttons[1].BackgroundColor = color;
                    buttons[2].BackgroundColor = color;
                    buttons[3].TextColor = color;

                    // TRADE closes the popup and this card before opening the trade screen.
                    buttons[0].OnClick = () =>
                    {
                        PopupNavigation.Instance.PopAsync(true);
                        Controller.Pop();
                        // For the user's own player, the trade opens against the first other team
                        // by city, with this player already in the user's outgoing list.
                        if (this.Player.TeamId == this.UserTeam.Id)
                        {
                            Controller.Push(new Trade(this.UserTeam, SportLeague.Instance.TeamList.Where(x => x.Id != this.UserTeam.Id).OrderBy(x => x.City).First(), new List<Athlete>() { this.Player }, new List<Athlete>(), new List<LegacyPick>(), new List<LegacyPick>()), true);
                            return;
                        }

                        if (this.Player.GetTeam() == null)
                        {
                            // A missing team is logged with the player's name and team id, and the
                            // trade screen is still pushed with that team.
                            DependencyService.Get<IHLM>().LogException("TRADE PLAYER TEAM IS NULL: " + this.Player.ShortName + " " + this.Player.TeamId.ToString());
                        }

                        Controller.Push(new Trade(this.UserTeam, this.Player.GetTeam(), new List<Athlete>(), new List<Athlete>() { this.Player }, new List<LegacyPick>(), new List<LegacyPick>()), true);
                    };

                    // FIND TRADE asks the trade AI for offers, buying when the player is on
                    // another team and selling when he is on the user's team.
                    buttons[1].OnClick = () =>
                    {
                        PopupNavigation.Instance.PopAsync(true);

                        LegacyTeam team = Player.GetTeam();
                        TradeType type = TradeType.PickAndPlayer;

                        // A negative player value limits offers to players only; otherwise a team
                        // that is tanking asks only for picks, and in every other case picks and
                        // players are mixed.
                        if (this.Player.Value < 0)
                        {
                            type = TradeType.Player;
                        }
                        else if (team.Status == Status.TankingHard || team.Status == Status.TankingSoft)
                        {
                            type = TradeType.Pick;
                        }

                        List<LegacyTradeOffer> trades = new List<LegacyTradeOffer>();

                        if (team.Id != UserTeam.Id)
                        {
                            trades = SportLeague.Instance.TradeAI.Buy(Player, UserTeam, type, false);
                        }
                        else
                        {
                            trades = SportLeague.Instance.TradeAI.Sell(Player, UserTeam, type, false);
                        }
                        PopupNavigation.Instance.PopAsync(true);

                        if (trades.Count > 0)
                        {
                            // Offers are shown for browsing only: accept is hidden, decline closes
                            // the popup, and edit opens a trade screen loaded with the shown offer
                            // after closing this card.
                            TradeNotification trade = new TradeNotification(trades);
                            trade.HideAccept();
                            trade.SetDismissable(true);
                            trade.GetDecline().OnClick = () =>
                            {
                                PopupNavigation.Instance.PopAsync(true);
                            };
                            trade.GetEdit().OnClick = () =>
                            {
                                Trade t = new Trade(false);
                                t.SetDefinedTrade(trade.TradeOffer);
                                Controller.Pop();
                                PopupNavigation.Instance.PopAsync(true);
                                Controller.Push(t, true);
                            };
                            PopupNavigation.Instance.PushAsync(trade, true);
                        }
                        else
                        {
                            // With no offers, an alert in the team's style says so.
                            PopupNavigation.Instance.PushAsync(new Alert(team, "No trade found", "", null, false, false), true);
                        }
                    };

                    // The watch-list button is found as the second-to-last entry rather than index
                    // 2, because the first two buttons may have been removed below.
                    buttons[2].OnClick = () =>
                    {
                        if (SportLeague.Instance.WatchList.Count(x => x.Id == this.Player.Id) > 0)
                        {
                            buttons[buttons.Count - 2].Text = "ADD TO WATCHLIST";
                            this.SetOnWatchList(true);
                        }
                        else
                        {
                            buttons[buttons.Count - 2].Text = "REMOVE FROM WATCHLIST";
                            this.SetOnWatchList(false);
                        }
                    };

                    buttons[3].OnClick = () =>
                    {
                        // CANCEL closes every open popup, not just the menu.
                        PopupNavigation.Instance.PopAllAsync(true);
                    };

                    // The label starts as REMOVE when the player is already watched, matching what
                    // a tap would do.
                    if (SportLeague.Instance.WatchList.Count(x => x.Id == Player.Id) > 0)
                    {
                        buttons[buttons.Count - 2].Text = "REMOVE FROM WATCHLIST";
                    }

                    // Both trade buttons are removed when trading is closed for the current day or
                    // the player's team id is at or above the unsigned RFA id, which leaves the
                    // watch-list button and CANCEL.
                    if (!SportLeague.Instance.Today.Trade || Player.TeamId >= SportLeague.Instance.UNSIGNED_RFA_TEAM_ID)
                    {
                        buttons.RemoveAt(0);
                        buttons.RemoveAt(0);
                    }

                    await PopupNavigation.Instance.PushAsync(new Alert(Player.GetTeam(), this.Player.ShortName, "", buttons, true, true), true);
                });
            }
        }

        /// <summary>
        /// When the card is shown inside a popup, the trade history link is hidden and only the
        /// main layout is returned.
        /// </summary>
        public override StackLayout GetPopupContent() { lblViewTradeHistory.IsVisible = false; return this.xLayout; }
        protected override void OnDisappearing()
        {
            // Leaving the page resets the toolbar to its default color, undoing the team tint set
            // in OnAppearing.
            Controller.SetToolbarColor();

            base.OnDisappearing();
        }

        protected override void OnAppearing()
        {
            // While the card is visible the toolbar takes the primary color of the player's team.
            Controller.SetToolbarColor(Controller.GetPrimaryColor(this.Team));

            base.OnAppearing();
        }
    }
}
