/*
 * Builds the team card's two tables: season stats and coaching staff. SetStats turns the team's
 * played seasons, plus the current season, into rows for a DataListView. It colours the RESULT
 * column by outcome and adds a total row. The VIEW MORE gesture flips Full and rebuilds that
 * table. SetCoaches gathers the staff and sorts them by overall. It records each row's coach id,
 * so the press handlers can turn a pressed item back into a coach and open its card. OnAppearing
 * tints the toolbar with the team colour, and OnDisappearing resets it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BasketballLegacyManager.Model;
using BasketballLegacyManager.Utils;
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Visual;
using LegacyCore.Model;
using LegacyCore.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.View
{
    public partial class TeamCard : HLMPage
    {
        /// <summary>
        /// When full is false, only the ten most recent played seasons are listed; when true, every
        /// season with at least one game played is listed.
        /// </summary>
        private void SetStats(bool full)
        {
            var items = new List<string[]>();
            var badges = new List<Color[]>();

            // Both branches drop seasons with no games and sort newest first; only the short
            // branch then keeps the first ten. With fifteen played seasons, the short view keeps
            // the ten most recent and the full view keeps all fifteen.
            var teamStats = full ? Team.StatsList.Where(x => x.GamePlayed > 0).OrderByDescending(x => x.Season).ToList() :
                Team.StatsList.Where(x => x.GamePlayed > 0).ToList().OrderByDescending(x => x.Season).Take(10).ToList();
            // Reversing gives oldest-first order, so the current season added next lands at the
            // bottom, just above the total row.
            teamStats.Reverse();
            // The current season is shown only after its first game.
            if (Team.Stats.GamePlayed > 0) teamStats.Add(Team.Stats);
            var headers = new[] { "YEAR", "W", "L", "W%", "PFG", "PAG", "DIF", "RESULT" };
            foreach (TeamStats stats in teamStats)
            {
                // Each row has eight cells, one for each header; the season is padded with spaces.
                items.Add(new[] { " " + stats.Season + " ", $"{stats.Win}", $"{stats.Loss}", stats.FormattedPointPercentage, stats.FormattedPointsForPerGame, stats.FormattedPointsAgainstPerGame, stats.FormattedDifferential, stats.Result.GetString() });
                var color = Color.Transparent;
                // Each outcome maps to a motivation colour, best to worst; any other result keeps
                // a transparent badge.
                if (stats.Result == TeamResult.ChampionWinnerConference) color = Controller.GetColor(Motivation.Excellent);
                else if (stats.Result == TeamResult.ChampionLooserConference) color = Controller.GetColor(Motivation.Great);
                else if (stats.Result == TeamResult.QualifiedPlayoffs) color = Controller.GetColor(Motivation.Good);
                else if (stats.Result == TeamResult.WinDraftLottery) color = Controller.GetColor(Motivation.Neutral);
                else if (stats.Result == TeamResult.DidNotQualify) color = Controller.GetColor(Motivation.Bad);
                else if (stats.Result == TeamResult.TeamErased) color = Controller.GetColor(Motivation.Awful);
                // Index 7 is the RESULT column, the last of the eight headers, so only that cell
                // gets a badge colour.
                var team = LayoutFactory.GenerateColorArray(headers.Length);
                team[7] = color;
                badges.Add(team);
            }
            // The total row is added only when at least one season row exists, so a team with no
            // games gets no TOTAL line.
            if (teamStats.Count > 0)
            {
                TeamStats stats = new TeamStats();
                // The total is summed from every played season in StatsList, whatever full is, so
                // it does not change when VIEW MORE is toggled.
                stats = stats.Add(Team.StatsList.Where(x => x.GamePlayed > 0).ToList()) as TeamStats;
                items.Add(new[] { " TOTAL", $"{stats.Win}", $"{stats.Loss}", stats.FormattedPointPercentage, stats.FormattedPointsForPerGame, stats.FormattedPointsAgainstPerGame, stats.FormattedDifferential, "" });
                var color = LayoutFactory.GenerateColorArray(headers.Length);
                color[7] = Color.Transparent;
                badges.Add(color);
            }

            // Width and TextAlignment each need eight entries in the same order as the headers.
            Listview = new BLM21.Renderer.DataListView(items, headers, Theme.RowColor, Theme.AlternateRowColor, ListViewCachingStrategy.RecycleElement)
            {
                Width = new[]
                {
                    90,
                    40,
                    40,
                    40,
                    40,
                    40,
                    40,
                    100
                },
                TextAlignment = new[]
                {
                    TextAlignment.Start,
                    TextAlignment.Center,
                    TextAlignment.Center,
                    TextAlignment.Center,
                    TextAlignment.Center,
                    TextAlignment.Center,
                    TextAlignment.Center,
                    TextAlignment.Center
                },
            };
            Listview.AddBadge(badges);
            Listview.SetIsBounceEnabled(false);
            // The table ignores touches, so taps fall through to the page and rows cannot be
            // pressed.
            Listview.InputTransparent = true;
            Listview.SetInformations(new List<string>
            {
                "Year",
                "Wins",
                "Losses",
                "Win percentage",
                "Points for per game",
                "Points against per game",
                "Differential",
                "Result"
            });
            // Build runs only after all settings are in place; the container is then cleared so
            // that repeated calls replace the table instead of stacking copies.
            Listview.Build();
            stkStats.Children.Clear();
            stkStats.Children.Add(Listview);
        }

        private void SetCoaches()
        {
            var items = new List<string[]>();
            var ids = new List<int>();
            var headers = new[] { "", "NAME", "AGE", "ROLE", "STYLE", "INTEREST", "OVR", "OFF", "DEF", "DEV", "MATCH" };
            var textcolors = new List<Color[]>();
            var listStyles = new List<FontAttributes[]>();


            var index = 0;
            List<LegacyCoach> list;
            // A minor team shows only coach slot 0. Other teams show slots 0 to 2 plus the
            // affiliate's coach 0; the null-conditional yields null when there is no affiliate.
            if (Team.IsMinor) list = new List<LegacyCoach> { Team.GetCoach(0) };
            else list = new List<LegacyCoach> { Team.GetCoach(0), Team.GetCoach(1), Team.GetCoach(2), Team.GetAffiliate()?.GetCoach(0) };
            // Empty slots, including a missing affiliate coach, are removed before sorting so that
            // the loop never reads a null.
            list.RemoveAll(x => x == null);
            foreach (var person in
                list.OrderByDescending(x => x.Overall))
            {
                var coach = person as Coach;
                // The first cell holds the row's position in the sorted list; its column width is
                // 0, so it is hidden.
                items.Add(new[]
                {
                        $"{@index}", $" {coach.ShortName}",$"{coach.Age}",coach.EmployedRole.GetShortString(),Controller.GetPlayStyleString(coach.Style),$"{coach.TeamInterest}", $"{coach.OverallString()}", $"{coach.ToLetter(coach.Offense)}", $"{coach.ToLetter(coach.Defense)}", $"{coach.ToLetter(coach.Development)}",$"{coach.GetMatch(UserTeam.Status, UserTeam.PlayStyle)}%"
                });
                ids.Add(coach.Id);
                var textcolor = LayoutFactory.GenerateTextColorArray(headers.Length);
                var attColor = LayoutFactory.GenerateFontAttributeArray(headers.Length, FontAttributes.None);

                // Overall sets the colour of the OVR column, index 6. For example, an overall of 5
                // fails the 9 and 7 checks and passes the 4 check, so it shows as Good.
                if (coach.Overall == 9) textcolor[6] = Controller.GetColor(Motivation.Excellent);
                else if (coach.Overall >= 7) textcolor[6] = Controller.GetColor(Motivation.Great);
                else if (coach.Overall >= 4) textcolor[6] = Controller.GetColor(Motivation.Good);
                else if (coach.Overall >= 1) textcolor[6] = Controller.GetColor(Motivation.Neutral);
                else textcolor[6] = Controller.GetColor(Motivation.Bad);
                attColor[6] = FontAttributes.Bold;

                // Attribute i colours column 7 + i, so the first three attributes fall on OFF, DEF
                // and DEV. For example, Attributes[1] = 6 makes the DEF cell Great.
                for (var i = 0; i < coach.Attributes.Length; i++)
                {
                    if (coach.Attributes[i] >= 8) textcolor[7 + i] = Controller.GetColor(Motivation.Excellent);
                    else if (coach.Attributes[i] >= 6) textcolor[7 + i] = Controller.GetColor(Motivation.Great);
                    else if (coach.Attributes[i] >= 4) textcolor[7 + i] = Controller.GetColor(Motivation.Good);
                    else if (coach.Attributes[i] >= 2) textcolor[7 + i] = Controller.GetColor(Motivation.Neutral);
                    else textcolor[7 + i] = Controller.GetColor(Motivation.Bad);
                    attColor[7 + i] = FontAttributes.Bold;
                }

                textcolors.Add(textcolor);
                listStyles.Add(attColor);
                // The index grows in sorted order, so each row's number matches its position in
                // ids.
                index++;
            }

            Coaches = new BLM21.Renderer.DataListView(items, headers, Theme.RowColor, Theme.AlternateRowColor,
                 ListViewCachingStrategy.RecycleElement)
            {
                Width = new[]
                {
                    0,
                    Controller.GetListWidth(ListWidth.Name),
                    Controller.GetListWidth(ListWidth.DoubleStat),
                    Controller.GetListWidth(ListWidth.TripleStat),
                    Controller.GetListWidth(ListWidth.TripleStat),
                    Controller.GetListWidth(ListWidth.Six),
                    Controller.GetListWidth(ListWidth.DoubleStat),
                    Controller.GetListWidth(ListWidth.DoubleStat),
                    Controller.GetListWidth(ListWidth.DoubleStat),
                    Controller.GetListWidth(ListWidth.DoubleStat),
                    Controller.GetListWidth(ListWidth.TripleStat)
                },
                TextAlignment = new[]
                {
                    TextAlignment.Center,
                    TextAlignment.Start,
                    TextAlignment.Center,
                    TextAlignment.Center,
                    TextAlignment.Center,
                    TextAlignment.Center,
                    TextAlignment.Center,
                    TextAlignment.Center,
                    TextAlignment.Center,
                    TextAlignment.Center,
                    TextAlignment.Center
                },
            };
            // The ids list runs parallel to the rows, which lets GetId turn a row number into a
            // coach id.
            Coaches.SetId(ids);
            Coaches.SetIsBounceEnabled(false);
            Coaches.TextColor = textcolors;
            Coaches.FontAttributes = listStyles;
            Coaches.Press = CoachPress;
            Coaches.LongPress = CoachLongPress;
            Coaches.SetIsBounceEnabled(false);
            Coaches.Build();
            stkCoaches.Children.Clear();
            stkCoaches.Children.Add(Coaches);
        }

        /// <summary>
        /// The long press and the short press do the same thing: parse the pressed item's text as
        /// an integer, map it through GetId, and open that coach's card.
        /// </summary>
        private async void CoachLongPress(object o)
        {
            var x = Convert.ToInt32((o as IOnClick).Text);
            Controller.Push(new CoachCard(SportLeague.Instance.GetCoach(Coaches.GetId(x)) as Coach), true);
        }

        private async void CoachPress(object o)
        {
            var x = Convert.ToInt32((o as IOnClick).Text);
            Controller.Push(new CoachCard(SportLeague.Instance.GetCoach(Coaches.GetId(x)) as Coach), true);
        }


        public override void SetImages()
        {
            imgFace.Source = Controller.GetTeamLogo(Team, ImageSize.Large);
            // First throws if no league has the team's LeagueId.
            imgCountry.Source = Controller.GetLeagueLogo(SportLeague.Instance.Leagues.First(x => x.LeagueId == Team.LeagueId), ImageSize.Medium);
        }

        public override void SetGestures()
        {
            // Each tap flips Full, rebuilds the stats table and swaps the label to match the new
            // state.
            lblViewMore.OnClick = () =>
            {
                Full = !Full;
                SetStats(Full);
                lblViewMore.Text = Full ? "VIEW LESS" : "VIEW MORE";
            };
            lblViewMoreLineup.OnClick = () =>
            {
                // Minor teams are looked up in the minor team list; all others use the main team
                // list.
                var sport = Team.IsMinor ? SportLeague.Instance.MinorTeamList : SportLeague.Instance.TeamList;
                // The user's own team opens Lineup through a different constructor than other
                // teams, which pass the team, its list, its league id and true.
                if (Team.Id == UserTeam.Id) Controller.Push(new Lineup(0, null, 0));
                else Controller.Push(new Lineup(Team, sport, Team.LeagueId, true));
            };
        }

        public override void SetToolbar()
        {

        }

        protected override void OnDisappearing()
        {
            // The toolbar colour is reset before the base handler runs, undoing the team tint set
            // in OnAppearing.
            Controller.SetToolbarColor();
            base.OnDisappearing();
        }

        protected override void OnAppearing()
        {
            // The toolbar takes the team's primary colour each time the page appears.
            Controller.SetToolbarColor(Controller.GetPrimaryColor(Team));
            base.OnAppearing();
        }
    }
}
