/*
 * Builds the popups and parts shown by screens: filter panels, alert button sets, trade history
 * cards, stat table columns, and helpers for gestures and scrolling. Every method is static, and
 * the class keeps no state, so anything that lasts lives in the passed-in badges, lists and
 * callbacks. Most filter builders follow one path. SetFilterTopButton makes a CLEAR/APPLY header,
 * badge rows and drop-downs are added below it, and SetOtherInactive makes some badges exclude
 * others. On APPLY, the handler reads the controls as they are at that moment, builds predicate
 * lists, and passes them to DataListView.FilterBy or to a caller's callback before closing the
 * popup. The stat helpers return parallel lists of headers, descriptions, widths, alignments and
 * values, which must stay the same length and order. RosterSharingForm checks a daily quota,
 * uploads a local file to Firebase Storage, and then posts a pending record through a platform
 * service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using BasketballLegacyManager.Model;
using BLM21.Enumerable;
using BLM21.Lists;
using BLM21.Notifications;
using BLM21.Renderer;
using BLM21.View;
using Firebase.Storage;
using LegacyCore.Model;
using LegacyCore.Utils;
using Plugin.StoreReview;
using Rg.Plugins.Popup.Services;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;
using PlayerStats = BasketballLegacyManager.Model.PlayerStats;

namespace BLM21.Control
{
    /// <summary>
    /// The class is static, so its extension methods (SetLongPress, SetPress and the AddRange
    /// overloads) work on any View or array once this namespace is imported. The filter builders
    /// return a bare StackLayout and do not open a popup, yet their APPLY handlers close the top
    /// popup, so the caller must show the layout inside one.
    /// </summary>
    public static class LayoutFactory
    {
        #region Filters

        /// <summary>
        /// badges[0] is the position group and must have at least six badges. badges[1] is the
        /// contract group, and the handler reads its entries 0 to 3. Rows are tested by text
        /// column: column 1 for the "any position" match, column 2 for contract status and column 3
        /// for position. The layout has the header, one badge row per group and 30 units of bottom
        /// padding.
        /// </summary>
        public static StackLayout GetContractFilter(DataListView list, List<List<Badge>> badges)
        {
            var layout = new StackLayout {Orientation = StackOrientation.Vertical, Spacing = 15};
            var button = new CustomButton {Text = "APPLY"};
            var clear = new CustomButton {Text = "CLEAR"};
            // SetFilterTopButton builds and colours both buttons. Their Text values are set in the
            // initializers above, before that build runs inside the helper.
            var filterLayout = SetFilterTopButton(clear, button);

            layout.Children.Add(filterLayout);

            var positions = badges[0];
            layout.Children.Add(SetBadgeRow(positions, "Position"));
            var contracts = badges[1];
            layout.Children.Add(SetBadgeRow(contracts, "Contract Status"));

            layout.Padding = new Thickness(0, 0, 0, 30);

            // Badge 0 clears all the others, badges 1–4 clear only 0 and 5, and badge 5 clears all
            // the others. This list needs at least six badges.
            positions[0].AddTouch(SetOtherInactive(positions, new[] {0}));
            positions[1].AddTouch(SetOtherInactive(positions, new[] {1, 2, 3, 4}));
            positions[2].AddTouch(SetOtherInactive(positions, new[] {1, 2, 3, 4}));
            positions[3].AddTouch(SetOtherInactive(positions, new[] {1, 2, 3, 4}));
            positions[4].AddTouch(SetOtherInactive(positions, new[] {1, 2, 3, 4}));
            positions[5].AddTouch(SetOtherInactive(positions, new[] {5}));

            // The handler turns badge states into predicates when APPLY is tapped. Each active
            // group gives an OR-list, and two active groups are joined with AND. For example, with
            // LW and C active and only the UFA contract badge active, a row passes if column 3 is
            // LW or C and column 2 is UFA.
            button.GetButton().OnClick = async () =>
            {
                // A group counts as in use when any one of its badges is active. A group with
                // nothing active adds no condition at all.
                var posActive = positions.Any(x => x.Active);
                var conActive = contracts.Any(x => x.Active);

                if (posActive || conActive)
                {
                    // Null marks an unused group and is different from an empty list. Any over an
                    // empty list is false, so an empty list would reject every row. Each branch
                    // below therefore creates the list only when its group is active.
                    List<Predicate<RowItem>> orCriteria = null;
                    List<Predicate<RowItem>> orCriteria2 = null;

                    if (posActive)
                    {
                        orCriteria = new List<Predicate<RowItem>>();

                        // The checks run in the order 0, then 5, then 1–4. If badges 0 and 5 were
                        // both active at once, only the badge 0 rule would be used.
                        if (positions[0].Active)
                        {
                            // Any non-empty value in column 1 acts as the "all positions" match.
                            orCriteria.Add(x => x.Text[1] != "");
                        }
                        else if(positions[5].Active)
                        {
                            orCriteria.Add(x => x.Text[3] == "G");

                        }
                        else
                        {
                            // Each active badge among 1 to 4 adds its own predicate, so several of
                            // them widen the match. With badges 1 and 3 active, a row passes on LW
                            // or RW.
                            if (positions[1].Active) orCriteria.Add(x => x.Text[3] == "LW");
                            if (positions[2].Active) orCriteria.Add(x => x.Text[3] == "C");
                            if (positions[3].Active) orCriteria.Add(x => x.Text[3] == "RW");
                            // Badge 4 is the only position badge that accepts two codes, LD or RD.
                            if (positions[4].Active) orCriteria.Add(x => x.Text[3] == "LD" || x.Text[3] == "RD");
                        }
                    }

                    if (conActive)
                    {
                        orCriteria2 = new List<Predicate<RowItem>>();
                        // The first contract badge matches every status other than the three named
                        // ones.
                        if (contracts[0].Active) orCriteria2.Add(x => x.Text[2] != "UFA" && x.Text[2] != "RFA" && x.Text[2] != "Unsigned");
                        if (contracts[1].Active) orCriteria2.Add(x => x.Text[2] == "UFA");
                        if (contracts[2].Active) orCriteria2.Add(x => x.Text[2] == "RFA");
                        if (contracts[3].Active) orCriteria2.Add(x => x.Text[2] == "Unsigned");
                    }

                    // If we reach the else branch, both lists are non-null, because at least one
                    // group was active. A row must then match both the position rule and the
                    // contract rule.
                    if (orCriteria != null && orCriteria2 == null)
                    {
                        // The lambda captures the list object, not a snapshot. It evaluates the
                        // predicates filled in above each time FilterBy tests a row.
                        list.FilterBy(x => orCriteria.Any(y => y(x)));
                    }
                    else if (orCriteria == null && orCriteria2 != null)
                    {
                        list.FilterBy(x => orCriteria2.Any(y => y(x)));
                    }
                    else
                    {
                        list.FilterBy(x => orCriteria.Any(y2 => y2(x)) && orCriteria2.Any(y2 => y2(x)));
                    }
                }
                else
                {
                    // A null filter removes filtering and shows every row.
                    list.FilterBy(null);
                }

                // PopAsync is started without await, so the handler finishes while the popup may
                // still be closing.
                PopupNavigation.Instance.PopAsync();
            };

            // CLEAR changes only badge states. The list keeps whatever filter it had until APPLY
            // runs again.
            clear.OnClick = async () =>
            {
                foreach (var badge in positions)
                {
                    badge.SetInactive();
                }

                foreach (var badge in contracts)
                {
                    badge.SetInactive();
                }

                // Clearing restores the default "All" position but does not apply it until APPLY
                // is pressed.
                positions[0].SetActive(true);
            };
            return layout;
        }

        /// <summary>
        /// Follows the same flow as GetContractFilter, but these rows have one more leading column.
        /// The "any position" test reads column 2 and position is read from column 4. The contract
        /// group here has two meaningful badges, 0 for UFA and 1 for RFA, read from column 9.
        /// </summary>
        public static StackLayout GetFreeAgentFilter(DataListView list, List<List<Badge>> badges)
        {
            var layout = new StackLayout {Orientation = StackOrientation.Vertical, Spacing = 15};
            var button = new CustomButton {Text = "APPLY"};
            var clear = new CustomButton {Text = "CLEAR"};
            var filterLayout = SetFilterTopButton(clear, button);

            layout.Children.Add(filterLayout);

            var positions = badges[0];
            layout.Children.Add(SetBadgeRow(positions, "Position"));
            var contracts = badges[1];
            layout.Children.Add(SetBadgeRow(contracts, "Contract Status"));

            layout.Padding = new Thickness(0, 0, 0, 30);

            positions[0].AddTouch(SetOtherInactive(positions, new[] {0}));
            positions[1].AddTouch(SetOtherInactive(positions, new[] {1, 2, 3, 4}));
            positions[2].AddTouch(SetOtherInactive(positions, new[] {1, 2, 3, 4}));
            positions[3].AddTouch(SetOtherInactive(positions, new[] {1, 2, 3, 4}));
            positions[4].AddTouch(SetOtherInactive(positions, new[] {1, 2, 3, 4}));
            positions[5].AddTouch(SetOtherInactive(positions, new[] {5}));

            // Both groups produce predicate lists exactly as in the contract filter, and the
            // combination rules below match it.
            button.OnClick = async () =>
            {
                var posActive = positions.Any(x => x.Active);
                var conActive = contracts.Any(x => x.Active);

                if (posActive || conActive)
                {
                    List<Predicate<RowItem>> orCriteria = null;
                    List<Predicate<RowItem>> orCriteria2 = null;

                    if (posActive)
                    {
                        orCriteria = new List<Predicate<RowItem>>();

                        if (positions[0].Active)
                        {
                            // This list's columns sit one to the right of the contract list's, so
                            // name is at 2 and position at 4.
                            orCriteria.Add(x => x.Text[2] != "");
                        }
                        else if(positions[5].Active)
                        {
                            orCriteria.Add(x => x.Text[4] == "G");
                        }
                        else
                        {
                            if (positions[1].Active) orCriteria.Add(x => x.Text[4] == "LW");
                            if (positions[2].Active) orCriteria.Add(x => x.Text[4] == "C");
                            if (positions[3].Active) orCriteria.Add(x => x.Text[4] == "RW");
                            if (positions[4].Active) orCriteria.Add(x => x.Text[4] == "LD" || x.Text[4] == "RD");
                        }
                    }

                    if (conActive)
                    {
                        orCriteria2 = new List<Predicate<RowItem>>();
                        // Column 9 holds the contract status in the free agent rows.
                        var index = 9;
                        // The two contract predicates are independent. With both badges active, a
                        // row passes when its status is UFA or RFA.
                        if (contracts[0].Active) orCriteria2.Add(x => x.Text[index] == "UFA");
                        if (contracts[1].Active) orCriteria2.Add(x => x.Text[index] == "RFA");
                    }

                    // One active group filters by its OR-list alone. When both are active, a row
                    // must satisfy both lists.
                    if (orCriteria != null && orCriteria2 == null)
                    {
                        list.FilterBy(x => orCriteria.Any(y => y(x)));
                    }
                    else if (orCriteria == null && orCriteria2 != null)
                    {
                        list.FilterBy(x => orCriteria2.Any(y => y(x)));
                    }
                    else
                    {
                        list.FilterBy(x => orCriteria.Any(y2 => y2(x)) && orCriteria2.Any(y2 => y2(x)));
                    }
                }
                else
                {
                    // With no badge active in either group, the filter is removed.
                    list.FilterBy(null);
                }

                PopupNavigation.Instance.PopAsync();
            };

            clear.OnClick = async () =>
            {
                foreach (var badge in positions)
                {
                    badge.SetInactive();
                }

                foreach (var badge in contracts)
                {
                    badge.SetInactive();
                }

                positions[0].SetActive(true);
            };
            return layout;
        }
        
        /// <summary>
        /// Builds a filter with a single position group and position in column 2. It has no
        /// contract group and no search field.
        /// </summary>
        public static StackLayout GetRosterMoveFilter(DataListView list, List<List<Badge>> badges)
        {
            var layout = new StackLayout {Orientation = StackOrientation.Vertical, Spacing = 15};
            var button = new CustomButton {Text = "APPLY"};
            var clear = new CustomButton {Text = "CLEAR"};
            var filterLayout = SetFilterTopButton(clear, button);

            layout.Children.Add(filterLayout);

            var positions = badges[0];
            layout.Children.Add(SetBadgeRow(positions, "Position"));

            layout.Padding = new Thickness(0, 0, 0, 30);

            positions[0].AddTouch(SetOtherInactive(positions, new[] {0}));
            positions[1].AddTouch(SetOtherInactive(positions, new[] {1, 2, 3, 4}));
            positions[2].AddTouch(SetOtherInactive(positions, new[] {1, 2, 3, 4}));
            positions[3].AddTouch(SetOtherInactive(positions, new[] {1, 2, 3, 4}));
            positions[4].AddTouch(SetOtherInactive(positions, new[] {1, 2, 3, 4}));
            positions[5].AddTouch(SetOtherInactive(positions, new[] {5}));

            button.OnClick = async () =>
            {
                // When no position badge is active, the else branch removes filtering. After CLEAR
                // below switches every badge off, this is the path APPLY takes.
                if (positions.Any(x => x.Active))
                {
                    List<Predicate<RowItem>> orCriteria = null;
                    // Position is column 2 here. Position 4 also accepts a plain "D".
                    var index = 2;

                    orCriteria = new List<Predicate<RowItem>>();

                    if (positions[0].Active)
                    {
                        // Badge 0 keeps every row whose position column holds some text.
                        orCriteria.Add(x => x.Text[index] != "");
                    }
                    else if(positions[5].Active)
                    {
                        orCriteria.Add(x => x.Text[index] == "G");
                    }
                    else
                    {
                        if (positions[1].Active) orCriteria.Add(x => x.Text[index] == "LW");
                        if (positions[2].Active) orCriteria.Add(x => x.Text[index] == "C");
                        if (positions[3].Active) orCriteria.Add(x => x.Text[index] == "RW");
                        // On this list badge 4 matches three codes: D, LD or RD.
                        if (positions[4].Active) orCriteria.Add(x => x.Text[index] == "D" || x.Text[index] == "LD" || x.Text[index] == "RD");
                    }

                    // The result is one OR-list with no second group, so any matching predicate is
                    // enough.
                    list.FilterBy(x => orCriteria.Any(y => y(x)));
                }
                else
                {
                    list.FilterBy(null);
                }

                PopupNavigation.Instance.PopAsync();
            };

            // Unlike most of the other position filters, CLEAR leaves every badge inactive instead
            // of turning "All" back on. A following APPLY then removes the filter and shows every
            // row.
            clear.OnClick = async () =>
            {
                foreach (var badge in positions)
                {
                    badge.SetInactive();
                }
                
            };
            return layout;
        }

        /// <summary>
        /// The color argument is required despite its default: color.Value throws when it is null.
        /// </summary>
        public static StackLayout GetTradeFilter(DataListView list, List<List<Badge>> badges, Func<bool, DataListView> update, Color? color = null, Action onApply = null)
        {
            var layout = new StackLayout {Orientation = StackOrientation.Vertical, Spacing = 15};
            var button = new CustomButton {Text = "APPLY", BackgroundColor = color.Value};
            var clear = new CustomButton {Text = "CLEAR", BackgroundColor = color.Value};
            // color is passed through so the header uses the caller's colour instead of the team
            // default. SetFilterTopButton assigns the same color.Value again to both buttons, so
            // the BackgroundColor values set in the initializers above agree with it.
            var filterLayout = SetFilterTopButton(clear, button, color);

            layout.Children.Add(filterLayout);

            var positions = badges[0];
            layout.Children.Add(SetBadgeRow(positions, "Position"));

            var label = GenerateFilterLabel("Search");
            layout.Children.Add(label);

            var search = new TextField();
            search.Build("");
            layout.Children.Add(search);

            layout.Padding = new Thickness(0, 0, 0, 30);

            // Badges 0, 5 and 6 each clear all others when touched. Badges 1 to 4 clear only the
            // exclusive ones, so several of them can stay on together.
            positions[0].AddTouch(SetOtherInactive(positions, new[] {0}));
            positions[1].AddTouch(SetOtherInactive(positions, new[] {1, 2, 3, 4}));
            positions[2].AddTouch(SetOtherInactive(positions, new[] {1, 2, 3, 4}));
            positions[3].AddTouch(SetOtherInactive(positions, new[] {1, 2, 3, 4}));
            positions[4].AddTouch(SetOtherInactive(positions, new[] {1, 2, 3, 4}));
            positions[5].AddTouch(SetOtherInactive(positions, new[] {5}));
            // Badge 6 is a seventh option that is exclusive like 0 and 5, so the badge list needs
            // seven entries.
            positions[6].AddTouch(SetOtherInactive(positions, new[] {6}));

            // APPLY first gets the list to filter from update, filters it by position, and then
            // calls FilterBy again on that same list with position and search combined. update is
            // called only when some position badge is active. Otherwise the passed-in list is the
            // one cleared.
            button.OnClick = async () =>
            {
                var posActive = positions.Any(x => x.Active);

                List<Predicate<RowItem>> orCriteria = null;


                if (posActive)
                {
                    orCriteria = new List<Predicate<RowItem>>();
                    // In these rows column 3 holds the position and column 1 holds the name that
                    // the search matches.
                    var index = 3;
                    if (positions[0].Active)
                    {
                        // update returns the list to filter, which may be a different instance.
                        // The filter below is applied to the returned list, not the one passed in.
                        list = update(false);
                        orCriteria.Add(x => x.Text[index] != "");
                    }
                    else if (positions[5].Active)
                    {
                        list = update(false);
                        orCriteria.Add(x => x.Text[index] == "G");
                    }
                    else if (positions[6].Active)
                    {
                        // Badge 6 asks update for the alternate list (true) and keeps every row
                        // with a position.
                        list = update(true);
                        orCriteria.Add(x => x.Text[index] != "");
                    }
                    else
                    {
                        list = update(false);
                        if (positions[1].Active) orCriteria.Add(x => x.Text[index] == "LW");
                        if (positions[2].Active) orCriteria.Add(x => x.Text[index] == "C");
                        if (positions[3].Active) orCriteria.Add(x => x.Text[index] == "RW");
                        if (positions[4].Active) orCriteria.Add(x => x.Text[index] == "LD" || x.Text[index] == "RD");
                    }

                    // The position-only FilterBy is followed by the combined call below on the
                    // same list object.
                    list.FilterBy(x => orCriteria.Any(y => y(x)));
                }

                // The search is joined to the position test with AND. An empty search field adds
                // an always-true predicate, so the combined test reduces to position alone.
                List<Predicate<RowItem>> orCriteria3 = new List<Predicate<RowItem>>();

                if (!search.IsEmpty())
                {
                    // The match is a case-insensitive substring test. For example, the text "smi"
                    // matches a row named "J. Smith".
                    orCriteria3.Add(x => x.Text[1].ToLower().Contains(search.Text.ToLower()));
                }
                else
                {
                    orCriteria3.Add(x => true);
                }

                // With no position badge active, the search text is ignored and filtering is
                // removed entirely.
                if (orCriteria != null)
                {
                    list.FilterBy(x => orCriteria.Any(y => y(x)) && orCriteria3.Any(y => y(x)));
                }
                else
                {
                    list.FilterBy(null);
                }

                // onApply runs after filtering and before the popup closes.
                onApply?.Invoke();
                PopupNavigation.Instance.PopAsync();
            };

            // CLEAR empties the search and turns "All" back on, but does not refilter or close the
            // popup.
            clear.OnClick = async () =>
            {
                foreach (var badge in positions)
                {
                    badge.SetInactive();
                }

                search.Text = "";
                positions[0].SetActive(true);
            };
            return layout;
        }

        /// <summary>
        /// update(alternate, category) returns the list to filter, and updateTeam is told about
        /// each team pick straight away. When from is 0 or more, updateCategory and
        /// onTeamListUpdated must both be supplied, because the category callback calls both.
        /// teamList, list and from are captured and may be replaced by that callback, so APPLY
        /// works with the latest values.
        /// </summary>
        public static StackLayout GetPlayerStatsFilter(List<LegacyTeam> teamList, DataListView list, List<List<Badge>> badges, Func<bool, int, DataListView> update, string teamCity, Action<string> updateTeam, int from = -1, Func<int, DataListView> updateCategory = null, Func<int, List<LegacyTeam>> onTeamListUpdated = null)
        {
            var layout = new StackLayout {Orientation = StackOrientation.Vertical, Spacing = 15};
            // This panel sets its own background to the theme item colour, as do the position,
            // coach and draft result filters.
            layout.BackgroundColor = Controller.Theme.ItemColor;
            var button = new CustomButton {Text = "APPLY"};
            var clear = new CustomButton {Text = "CLEAR"};
            var filterLayout = SetFilterTopButton(clear, button);

            layout.Children.Add(filterLayout);

            var label = GenerateFilterLabel("Category");

            // A negative from hides the category selector. A value of 0 or more is its initial
            // index into options.
            if (from >= 0)
            {
                layout.Children.Add(label);
            }
            
            // teams is rebuilt in the category callback. APPLY reads dd.SelectedItem, not this
            // list, so after construction only the drop-down's item source matters.
            List<string> teams = new List<string>();
            DropDown dd = null;
            // Order matters, because the callback passes each option's index here to
            // updateCategory and onTeamListUpdated: 0 Season, 1 Playoffs, 2 World Juniors, 3 World
            // Cup.
            List<string> options = new List<string> {"Season", "Playoffs","World Juniors", "World Cup"};
            
            // dd is captured here but only assigned further down. A category change must not fire
            // before it exists.
            var category = new DropDown(options, o =>
            {
                // The code reads slot 1 of the callback's object array as the chosen option text,
                // and finds its index by looking the text up in options.
                var os = (object[]) o;
                var index = options.IndexOf((string) os[1]);
                list = updateCategory(index);
                // The chosen category is written back to from so that APPLY passes it to update.
                from = index;
                // teamList is replaced here, so the team lookup at APPLY searches the teams of the
                // newly chosen category.
                teamList = onTeamListUpdated.Invoke(index);
                teams = new List<string>();
                teams.Add("All");
                foreach (LegacyTeam team in teamList.OrderBy(x => x.CityName))
                {
                    teams.Add(team.CityName);
                }

                // After a category change, the team drop-down shows "All" again plus the new
                // category's cities, sorted by name.
                dd.SetItemSource(teams);
                dd.SetSelectedItem(teams[0]);
            });

            // Every drop-down in this file is built first and then given its selection. The
            // category drop-down follows that order and starts at index from.
            if (from >= 0)
            {
                category.Build();
                category.SetSelectedIndex(from);
                
                layout.Children.Add(category);
            }

            var positions = badges[0];
            layout.Children.Add(SetBadgeRow(positions, "Position"));

            layout.Padding = new Thickness(0, 0, 0, 30);

            List<Badge> status = null;

            // The status row appears only when a second badge group is supplied. Status 0 and 1
            // exclude each other.
            if (badges.Count > 1)
            {
                status = badges[1];
                layout.Children.Add(SetBadgeRow(status, "Status"));

                layout.Padding = new Thickness(0, 0, 0, 30);

                status[0].AddTouch(SetOtherInactive(status, new[] {0}));
                status[1].AddTouch(SetOtherInactive(status, new[] {1}));
            }

            var labelTeam = GenerateFilterLabel("Team");
            layout.Children.Add(labelTeam);

            // The first team list is "All" followed by the city names in alphabetical order. The
            // category callback rebuilds it in the same shape.
            teams.Add("All");
            foreach (var team in teamList.OrderBy(x => x.CityName))
            {
                teams.Add(team.CityName);
            }

            // Each pick in the team drop-down goes to updateTeam at once, while the list itself is
            // filtered only on APPLY.
            dd = new DropDown(teams, o =>
            {
                var os = (object[]) o;
                updateTeam((string) os[1]);
            });

            dd.Build();
            // teamCity must be one of the listed city names or "All" to show as selected.
            dd.SetSelectedItem(teamCity);

            layout.Children.Add(dd);

            var labelSearch = GenerateFilterLabel("Search");
            layout.Children.Add(labelSearch);

            var search = new TextField();
            search.Build("");
            layout.Children.Add(search);

            positions[0].AddTouch(SetOtherInactive(positions, new[] {0}));
            positions[1].AddTouch(SetOtherInactive(positions, new[] {1, 2, 3, 4}));
            positions[2].AddTouch(SetOtherInactive(positions, new[] {1, 2, 3, 4}));
            positions[3].AddTouch(SetOtherInactive(positions, new[] {1, 2, 3, 4}));
            positions[4].AddTouch(SetOtherInactive(positions, new[] {1, 2, 3, 4}));
            positions[5].AddTouch(SetOtherInactive(positions, new[] {5}));

            // APPLY joins four conditions with AND: position in column 2, team by logo, name
            // search in column 1, and the flag in the last column. Team, search and flag each fall
            // back to an always-true predicate when not set. With no position badge active, the
            // else branch below is used instead.
            button.OnClick = async () =>
            {
                List<Predicate<RowItem>> orCriteria = null;

                if (positions.Any(x => x.Active))
                {
                    var index = 2;

                    orCriteria = new List<Predicate<RowItem>>();

                    if (positions[0].Active)
                    {
                        // from holds the current category, which may have changed through the
                        // category drop-down after the popup opened.
                        list = update(false, from);
                        orCriteria.Add(x => x.Text[index] != "");
                    }
                    else if (positions[5].Active)
                    {
                        // Badge 5 here requests the alternate list instead of filtering by a
                        // position value.
                        list = update(true, from);
                        orCriteria.Add(x => x.Text[index] != "");
                    }

                    else
                    {
                        list = update(false, from);
                        if (positions[1].Active) orCriteria.Add(x => x.Text[index] == "LW");
                        if (positions[2].Active) orCriteria.Add(x => x.Text[index] == "C");
                        if (positions[3].Active) orCriteria.Add(x => x.Text[index] == "RW");
                        // Badge 4 matches D, RD or LD.
                        if (positions[4].Active) orCriteria.Add(x => x.Text[index] == "D" || x.Text[index] == "RD" || x.Text[index] == "LD");
                    }
                }

                List<Predicate<RowItem>> orCriteria2 = new List<Predicate<RowItem>>();
                // "All" is compared as literal item text. It is always the first entry of every
                // teams list built in this method.
                if (dd.SelectedItem == "All")
                {
                    orCriteria2.Add(x => true);
                }
                else
                {
                    // The team is matched by its logo in image slot 1 of each row, not by name.
                    // First throws if no team has the selected city.
                    var team = teamList.First(x => x.CityName == dd.SelectedItem);
                    orCriteria2.Add(x => x.Images[1] == Controller.GetTeamLogo(team));
                }

                List<Predicate<RowItem>> orCriteria3 = new List<Predicate<RowItem>>();

                if (!search.IsEmpty())
                {
                    orCriteria3.Add(x => x.Text[1].ToLower().Contains(search.Text.ToLower()));
                }
                else
                {
                    orCriteria3.Add(x => true);
                }

                List<Predicate<RowItem>> orCriteria4 = new List<Predicate<RowItem>>();

                // Only status badge 1 adds a real condition. Status 0, or a panel without a status
                // group, leaves this test always true.
                if (status != null && status[1].Active)
                {
                    // The last text column holds a bool rendered through ToString, so the
                    // comparison is against "True".
                    orCriteria4.Add(x => x.Text[x.Text.Length-1] == true.ToString());
                }
                else
                {
                    orCriteria4.Add(x => true);
                }

                if (orCriteria != null)
                {
                    list.FilterBy(x => orCriteria.Any(y => y(x)) && orCriteria2.Any(y => y(x)) && orCriteria3.Any(y => y(x)) && orCriteria4.Any(y => y(x)));
                }
                else
                {
                    // With no position badge active, only the team filter applies, and the search
                    // and status are ignored.
                    list.FilterBy(x => orCriteria2.Any(y => y(x)));
                }

                PopupNavigation.Instance.PopAsync();
            };

            clear.OnClick = async () =>
            {
                foreach (var badge in positions)
                {
                    badge.SetInactive();
                }

                positions[0].SetActive(true);

                // The reset values only take effect on screen. The list stays as it is until
                // APPLY.
                dd.SelectedItem = "All";
                search.Text = "";

                // status is set again from badges[1], the same list assigned earlier. Status 0 is
                // turned back on and status 1 off, so the two stay exclusive.
                if (badges.Count > 1)
                {
                    status = badges[1];
                    status[0].SetActive(true);
                    status[1].SetInactive();
                }
            };

            return layout;
        }

        /// <summary>
        /// This builds no predicates. APPLY hands the indices of the active position badges to
        /// filter, and the caller decides what they mean. With badges 1 and 3 on, filter receives
        /// {1, 3}. positions must have at least six badges.
        /// </summary>
        public static StackLayout GetPositionFilter(Action<int[]> filter, List<Badge> positions)
        {
            var layout = new StackLayout {Orientation = StackOrientation.Vertical, Spacing = 15};
            layout.BackgroundColor = Controller.Theme.ItemColor;
            var button = new CustomButton {Text = "APPLY"};
            var clear = new CustomButton {Text = "CLEAR"};
            var filterLayout = SetFilterTopButton(clear, button);

            layout.Children.Add(filterLayout);

            layout.Children.Add(SetBadgeRow(positions, "Position"));

            layout.Padding = new Thickness(0, 0, 0, 30);

            positions[0].AddTouch(SetOtherInactive(positions, new[] {0}));
            positions[1].AddTouch(SetOtherInactive(positions, new[] {1, 2, 3, 4}));
            positions[2].AddTouch(SetOtherInactive(positions, new[] {1, 2, 3, 4}));
            positions[3].AddTouch(SetOtherInactive(positions, new[] {1, 2, 3, 4}));
            positions[4].AddTouch(SetOtherInactive(positions, new[] {1, 2, 3, 4}));
            positions[5].AddTouch(SetOtherInactive(positions, new[] {5}));

            // The indices of the active badges are passed in ascending order. An empty array means
            // nothing is selected.
            button.OnClick = async () =>
            {
                var list = new List<int>();
                if (positions[0].Active) list.Add(0);
                if (positions[1].Active) list.Add(1);
                if (positions[2].Active) list.Add(2);
                if (positions[3].Active) list.Add(3);
                if (positions[4].Active) list.Add(4);
                if (positions[5].Active) list.Add(5);

                filter(list.ToArray());
                PopupNavigation.Instance.PopAsync();
            };

            // CLEAR passes a fixed {0} and does not read the other badges. It also leaves the
            // popup open.
            clear.OnClick = async () =>
            {
                // CLEAR applies the "All" selection at once, without waiting for APPLY.
                positions[0].SetActive(true);

                filter(new int[] {0});
            };
            return layout;
        }

        /// <summary>
        /// This panel filters nothing itself. Changes in the role drop-down go to updateCategory as
        /// they happen, the contract badges keep their state in the Badge objects the caller passed
        /// in, and APPLY calls the argument-free filter and then closes the popup.
        /// </summary>
        public static StackLayout GetCoachFilter(List<List<Badge>> badges, Action<int> updateCategory, Action filter)
        {
            var layout = new StackLayout {Orientation = StackOrientation.Vertical, Spacing = 15};
            layout.BackgroundColor = Controller.Theme.ItemColor;
            var button = new CustomButton {Text = "APPLY"};
            var clear = new CustomButton {Text = "CLEAR"};
            var filterLayout = SetFilterTopButton(clear, button);

            layout.Children.Add(filterLayout);

            var label = GenerateFilterLabel("Role");

            // Options must stay in this order, because updateCategory receives the index within
            // this list.
            var options = new List<string> {"All", SportLeague.Instance.Leagues[0].Abbreviation+" Head Coach", SportLeague.Instance.Leagues[0].Abbreviation+" Assistant Coach", SportLeague.Instance.Leagues[1].Abbreviation +" Head Coach"};

            var ddOptions = new DropDown(options, o =>
            {
                var os = (object[]) o;
                var index = options.IndexOf((string) os[1]);
                updateCategory(index);
            });

            ddOptions.Build();
            ddOptions.SetSelectedIndex(0);
            layout.Children.Add(label);
            layout.Children.Add(ddOptions);

            var contracts = badges[0];
            layout.Children.Add(SetBadgeRow(contracts, "Contract"));

            layout.Padding = new Thickness(0, 0, 0, 30);

            // The three contract badges exclude one another. Touching any one switches the other
            // two off, so at most one stays active after a touch.
            contracts[0].AddTouch(SetOtherInactive(contracts, new[] {0}));
            contracts[1].AddTouch(SetOtherInactive(contracts, new[] {1}));
            contracts[2].AddTouch(SetOtherInactive(contracts, new[] {2}));

            button.OnClick = async () =>
            {
                filter();
                PopupNavigation.Instance.PopAsync();
            };

            clear.OnClick = async () =>
            {
                foreach (var badge in contracts)
                {
                    badge.SetInactive();
                }

                contracts[0].SetActive(true);
                // "All" is options[0]. Setting it by text and then calling updateCategory(0) keeps
                // the drop-down and the caller in step.
                ddOptions.SelectedItem = "All";
                // CLEAR resets the role to index 0 and reapplies the filter immediately.
                updateCategory(0);
                filter();
            };
            return layout;
        }

        /// <summary>
        /// A single team drop-down. APPLY sends the selected text to filter and closes the popup.
        /// This list starts with upper-case "ALL", unlike the "All" used by the team drop-downs
        /// above, so a receiver must compare against this exact text.
        /// </summary>
        public static StackLayout GetDraftResultFilter(Action<string> filter)
        {
            var layout = new StackLayout {Orientation = StackOrientation.Vertical, Spacing = 15};
            layout.BackgroundColor = Controller.Theme.ItemColor;
            var button = new CustomButton {Text = "APPLY"};
            var clear = new CustomButton {Text = "CLEAR"};
            var filterLayout = SetFilterTopButton(clear, button);

            layout.Children.Add(filterLayout);

            var label = GenerateFilterLabel("Team");

            var options = new List<string> {"ALL"};
            // Cities appear in TeamList order and are not sorted, unlike the team lists in
            // GetPlayerStatsFilter and GetTeamSelectionFilter.
            foreach (LegacyTeam team in SportLeague.Instance.TeamList)
            {
                options.Add(team.CityName);
            }

            var ddOptions = new DropDown(options, o =>
            {
                var os = (object[]) o;
                var index = options.IndexOf((string) os[1]);
            });

            ddOptions.Build();
            ddOptions.SetSelectedIndex(0);
            layout.Children.Add(label);
            layout.Children.Add(ddOptions);

            layout.Padding = new Thickness(0, 0, 0, 30);


            button.OnClick = async () =>
            {
                // The default selection passes "ALL" to the callback, not an empty value.
                filter(ddOptions.SelectedItem);
                PopupNavigation.Instance.PopAsync();
            };

            clear.OnClick = async () =>
            {
                // CLEAR goes back to "ALL" and calls filter at once, but leaves the popup open.
                ddOptions.SelectedIndex = 0;
                filter(ddOptions.SelectedItem);
            };
            return layout;
        }

        /// <summary>
        /// year is both the starting selection and the value CLEAR returns to. The year list comes
        /// from DraftItemList, so that list must not be empty.
        /// </summary>
        public static StackLayout GetDraftHistoryFilter(Action<string[]> filter, int year)
        {
            var layout = new StackLayout {Orientation = StackOrientation.Vertical, Spacing = 15};
            layout.Padding = new Thickness(0, 0, 0, 15);
            var button = new CustomButton {Text = "APPLY"};
            var clear = new CustomButton {Text = "CLEAR"};
            var filterLayout = SetFilterTopButton(clear, button);

            layout.Children.Add(filterLayout);
            
            var labelYear = GenerateFilterLabel("Year");
            var optionsYear = new List<string> {};
            var min = SportLeague.Instance.DraftItemList.Min(x => x.Year);
            // This assumes one draft entry per year, starting at the earliest. For example, a
            // minimum of 2000 with 3 entries lists 2000, 2001 and 2002. Min throws if the list is
            // empty.
            for (var i = SportLeague.Instance.DraftItemList.Min(x => x.Year); i < SportLeague.Instance.DraftItemList.Count()+min; i++)
            {
                optionsYear.Add(i.ToString());
            }

            var ddOptionsYear = new DropDown(optionsYear, o =>
            {
                var os = (object[]) o;
                var index = optionsYear.IndexOf((string) os[1]);
            });

            ddOptionsYear.Build();
            // The year argument should lie in the listed range to show as selected.
            ddOptionsYear.SetSelectedItem(year.ToString());
            layout.Children.Add(labelYear);
            layout.Children.Add(ddOptionsYear);
            
            var label = GenerateFilterLabel("Team");

            // The team options use upper-case "ALL" and TeamList order, as in
            // GetDraftResultFilter.
            var options = new List<string> {"ALL"};
            foreach (LegacyTeam team in SportLeague.Instance.TeamList)
            {
                options.Add(team.CityName);
            }

            var ddOptions = new DropDown(options, o =>
            {
                var os = (object[]) o;
                var index = options.IndexOf((string) os[1]);
            });

            ddOptions.Build();
            ddOptions.SetSelectedIndex(0);
            layout.Children.Add(label);
            layout.Children.Add(ddOptions);
            
            var labelSearch = GenerateFilterLabel("Search");
            layout.Children.Add(labelSearch);

            // The search text goes unchanged to filter as the second array element. It may be
            // empty.
            var search = new TextField();
            search.Build("");
            layout.Children.Add(search);

            button.OnClick = async () =>
            {
                // Values are passed in the order team, search text, year. The receiver reads them
                // by position.
                filter(new[] {ddOptions.SelectedItem, search.Text, ddOptionsYear.SelectedItem});
                PopupNavigation.Instance.PopAsync();
            };

            clear.OnClick = async () =>
            {
                ddOptions.SelectedIndex = 0;
                search.Text = "";
                // CLEAR only resets the controls. It does not call filter.
                ddOptionsYear.SelectedItem = year.ToString();
            };
            return layout;
        }
        
        /// <summary>
        /// A null list is allowed, and APPLY then only closes the popup. nameIndex must be a valid
        /// column for every row, or the predicate's array access fails during filtering.
        /// </summary>
        public static StackLayout GetSearchFilter(DataListView list, int nameIndex)
        {
            var layout = new StackLayout {Orientation = StackOrientation.Vertical, Spacing = 15};
            layout.Padding = new Thickness(0, 0, 0, 15);
            
            var button = new CustomButton {Text = "APPLY"};
            var clear = new CustomButton {Text = "CLEAR"};
            var filterLayout = SetFilterTopButton(clear, button);
            layout.Children.Add(filterLayout);
            
            var labelSearch = GenerateFilterLabel("Search");
            layout.Children.Add(labelSearch);

            var search = new TextField();
            search.Build("");
            layout.Children.Add(search);
            
            button.OnClick = async () =>
            {
                if (list != null)
                {
                    List<Predicate<RowItem>> orCriteria3 = new List<Predicate<RowItem>>();

                    if (!search.IsEmpty())
                    {
                        // nameIndex picks the column searched. The match is a case-insensitive
                        // substring.
                        orCriteria3.Add(x => x.Text[nameIndex].ToLower().Contains(search.Text.ToLower()));
                    }
                    else
                    {
                        orCriteria3.Add(x => true);
                    }
                

                    // With an empty search field, the single predicate accepts every row.
                    list.FilterBy(x =>orCriteria3.Any(y => y(x)));
                }
            

                PopupNavigation.Instance.PopAsync();
            };

            // CLEAR empties the field but does not refilter or close the popup.
            clear.OnClick = async () =>
            {
                search.Text = "";
            };
            return layout;
        }

        /// <summary>
        /// The drop-down lists "All" and then the cities of teamList sorted by name, and it always
        /// starts at "All". APPLY awaits the popup close, unlike the list filters above, so onApply
        /// runs before the popup goes away.
        /// </summary>
        public static StackLayout GetTeamSelectionFilter(List<LegacyTeam> teamList, string selectedTeam, Action<object[]> onApply)
        {
            var layout = new StackLayout {Orientation = StackOrientation.Vertical, Spacing = 15};
            layout.Padding = new Thickness(0, 0, 0, 15);
            var button = new CustomButton {Text = "APPLY"};
            var clear = new CustomButton {Text = "CLEAR"};
            var filterLayout = SetFilterTopButton(clear, button);

            layout.Children.Add(filterLayout);

            var label = GenerateFilterLabel("Team");
            layout.Children.Add(label);
            
            List<string> teamNames = new List<string>();
            teamNames.Add("All");
            foreach (var team in teamList.OrderBy(x => x.CityName))
            {
                teamNames.Add(team.CityName);
            }

            var dd = new DropDown(teamNames, os =>
            {
                var optionsArray = (object[])os;
            });

            dd.Build();
            dd.SetSelectedItem(teamNames[0]);

            layout.Children.Add(dd);

            button.OnClick = async () =>
            {
                // The callback gets a one-element array holding the selected city or "All".
                onApply?.Invoke(new object[]{dd.SelectedItem});
                await PopupNavigation.Instance.PopAsync();
            };

            clear.OnClick = async () =>
            {
                // CLEAR selects index 0, which is "All", without calling onApply.
                dd.SetSelectedIndex(0);
            };
            return layout;
        }
        
        #endregion

        #region Private Methods
        
        /// <summary>
        /// The heading used for filter sections is 13 points, centred, in the theme's light text
        /// colour. SetBadgeRow uses the same size and centring for its title, but in a fixed gray.
        /// </summary>
        private static Label GenerateFilterLabel(string text)
        {
            return new Label
            {
                FontSize = 13,
                Text = text,
                TextColor = Controller.Theme.LightTextColor,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
        }
        
        /// <summary>
        /// The badges whose indices are listed keep their state, and every other badge is switched
        /// off. In the filters, "All" (0) and badge 5 are exclusive, while badges 1–4 can be
        /// combined with one another.
        /// </summary>
        private static System.Action SetOtherInactive(List<Badge> list, int[] index)
        {
            // The returned action is a touch handler. It reads list.Count each time it runs, so
            // every badge in the list at that moment is considered.
            return () =>
            {
                // Example: with six badges and index {1, 2, 3, 4}, touching badge 2 turns off
                // badges 0 and 5 and leaves badges 1, 3 and 4 as they were.
                for (var i = 0; i < list.Count; i++)
                {
                    if (!index.Contains(i))
                    {
                        list[i].SetInactive();
                    }
                }
            };
        }

        #endregion

        #region Private Layouts

        /// <summary>
        /// The badge objects themselves are added to the new container. A Xamarin.Forms view has
        /// one parent at a time, so a given badge list should be placed in one row only, as every
        /// filter here does.
        /// </summary>
        private static StackLayout SetBadgeRow(List<Badge> list, string title)
        {
            var view = new StackLayout {Orientation = StackOrientation.Vertical};

            var label = new Label();
            label.FontSize = 13;
            label.Text = title;
            label.TextColor = Color.Gray;
            label.HorizontalOptions = LayoutOptions.CenterAndExpand;

            var bb = new StackLayout();
            bb.HorizontalOptions = LayoutOptions.Center;

            // Larger screens put all badges in one horizontal row. Small screens split them into
            // two centred rows stacked vertically.
            if (!Controller.IsSmall())
            {
                bb.Orientation = StackOrientation.Horizontal;

                foreach (var badge in list)
                {
                    bb.Children.Add(badge);
                }
            }
            else
            {
                bb.Orientation = StackOrientation.Vertical;
                var tb1 = new StackLayout();
                tb1.Orientation = StackOrientation.Horizontal;
                tb1.HorizontalOptions = LayoutOptions.Center;

                var tb2 = new StackLayout();
                tb2.Orientation = StackOrientation.Horizontal;
                tb2.HorizontalOptions = LayoutOptions.Center;

                // Example: with seven badges end stays 4, so badges 0–4 go in the first row and
                // 5–6 in the second. With three badges all go in the first row and the second row
                // stays empty.
                var index = 0;
                var end = 4;

                // On small screens the badges split into two rows. The first row takes indices
                // 0..end. With exactly 6 badges, end becomes 3, giving 4 + 2; otherwise the first
                // row holds 5.
                if (list.Count == end+2)
                {
                    end--;
                }

                foreach (var badge in list)
                {
                    if (index <= end)
                    {
                        tb1.Children.Add(badge);
                    }
                    else
                    {
                        tb2.Children.Add(badge);
                    }

                    index++;
                }

                bb.Children.Add(tb1);
                bb.Children.Add(tb2);
            }

            view.Children.Add(label);
            view.Children.Add(bb);

            return view;
        }
        
        /// <summary>
        /// One touchable badge is made per string, in order, so badge i shows text[i]. The filter
        /// builders rely on this, since they give meaning to indices such as 0 and 5.
        /// </summary>
        public static List<Badge> SetBadgeList(string[] text, Color? color = null)
        {
            if (color == null)
            {
                // With no colour given, the active team's primary colour is used.
                color = Controller.GetPrimaryColor(SportLeague.Instance.ActiveTeam);
            }
            
            var list = new List<Badge>();

            foreach (var s in text)
            {
                var badge = new Badge();
                // color is never null here because of the fallback above. Every badge in the list
                // gets the same touch colour, corner radius, font size and padding.
                badge.SetTouchEnabled(color.Value);
                badge.CornerRadius = 12;
                badge.FontSize = 13;
                badge.SetPadding(new Thickness(10, 5));
                badge.Text = s;
                list.Add(badge);
            }

            return list;
        }

        /// <summary>
        /// Left is the CLEAR button at the start and right is the APPLY button at the end, shown in
        /// bold. Both are built here, so they must not be built again by callers.
        /// </summary>
        private static StackLayout SetFilterTopButton(CustomButton left, CustomButton right, Color? color = null)
        {
            // A null colour falls back to the active team's primary colour. GetTradeFilter is the
            // filter in this file that passes its own.
            if (color == null)
            {
                color = Controller.GetPrimaryColor(SportLeague.Instance.ActiveTeam);
            }
            
            var filterLayout = new StackLayout {Orientation = StackOrientation.Vertical};
            var lastLayout = new StackLayout();
            lastLayout.Orientation = StackOrientation.Horizontal;
            lastLayout.HorizontalOptions = LayoutOptions.FillAndExpand;


            // The two wrappers expand toward opposite sides, one with StartAndExpand and one with
            // EndAndExpand. That pushes CLEAR to the left edge and APPLY to the right within the
            // horizontal row.
            var labelEmptyBig = new StackLayout();
            labelEmptyBig.HorizontalOptions = LayoutOptions.StartAndExpand;

            left.BackgroundColor = color.Value;
            // Each button's text colour comes from its final background, so it follows whichever
            // colour was chosen above.
            left.TextColor = Controller.GetTextColor(left.BackgroundColor);
            left.Build();

            labelEmptyBig.Children.Add(left);

            var labelEmpty = new StackLayout();
            labelEmpty.HorizontalOptions = LayoutOptions.EndAndExpand;

            right.BackgroundColor = color.Value;
            right.TextColor = Controller.GetTextColor(right.BackgroundColor);
            right.FontAttributes = FontAttributes.Bold;
            right.Build();


            labelEmpty.Children.Add(right);


            // A strip 1 unit high in the theme separator colour draws the line under the button
            // row.
            var separator = new StackLayout();
            separator.HeightRequest = 1;
            separator.BackgroundColor = Controller.Theme.SeparatorColor;


            lastLayout.Children.Add(labelEmptyBig);
            lastLayout.Children.Add(labelEmpty);

            filterLayout.Children.Add(lastLayout);
            filterLayout.Children.Add(separator);
            
            return filterLayout;
        }

        
        #endregion

        #region Alerts

        /// <summary>
        /// The list order is fixed: BEST LINES at 0, GO TO ROSTER MOVE at 1, the team button at 2
        /// and CANCEL at 3. A caller that handles taps by position depends on it.
        /// </summary>
        public static List<CustomButton> GetLineupAlertButtons()
        {
            var bestLines = GetButton("BEST LINES", Controller.GetPrimaryColor(Controller.ActiveTeam), Color.White);

            var rosterMove = GetButton("GO TO ROSTER MOVE", Controller.GetPrimaryColor(Controller.ActiveTeam), Color.White);

            // For the NBA league the third button reads "MINOR TEAM", and otherwise "MAJOR TEAM".
            var team = GetButton((SportLeague.Instance.ActiveLeague == LeagueId.NBA ? "MINOR TEAM" : "MAJOR TEAM").ToUpper(), Controller.GetPrimaryColor(Controller.ActiveTeam), Color.White);

            // CANCEL reverses the scheme, with a transparent background and text in the team
            // colour.
            var cancel = GetButton("CANCEL", Color.Transparent, Controller.GetPrimaryColor(Controller.ActiveTeam));

            return new List<CustomButton> { bestLines, rosterMove, team, cancel };
        }

        /// <summary>
        /// In list order the labels are GO TO SCOUTING STAFF, AUTO ASSIGN and DISMISS. Only DISMISS
        /// uses the theme item background with team-coloured text.
        /// </summary>
        public static List<CustomButton> GetScoutingStaffAlertButtons()
        {
            var dismiss = GetButton("GO TO SCOUTING STAFF", Controller.GetPrimaryColor(Controller.ActiveTeam), Color.White);
            var auto = GetButton("AUTO ASSIGN", Controller.GetPrimaryColor(Controller.ActiveTeam), Color.White);
            var scout = GetButton("DISMISS", Controller.Theme.ItemColor, Controller.GetPrimaryColor(Controller.ActiveTeam));

            return new List<CustomButton> { dismiss, auto, scout };
        }

        /// <summary>
        /// Two buttons: a filled GO TO LINEUP and an item-coloured DISMISS.
        /// </summary>
        public static List<CustomButton> GetNewSeasonAlert()
        {
            var go = GetButton("GO TO LINEUP", Controller.GetPrimaryColor(Controller.ActiveTeam), Color.White);
            var dismiss = GetButton("DISMISS", Controller.Theme.ItemColor, Controller.GetPrimaryColor(Controller.ActiveTeam));
            return new List<CustomButton> { go, dismiss };
        }

        /// <summary>
        /// Same two-button shape as GetNewSeasonAlert, with GO TO TRADE as the filled action.
        /// </summary>
        public static List<CustomButton> GetTradeDeadlineAlert()
        {
            var go = GetButton("GO TO TRADE", Controller.GetPrimaryColor(Controller.ActiveTeam), Color.White);
            var dismiss = GetButton("DISMISS", Controller.Theme.ItemColor, Controller.GetPrimaryColor(Controller.ActiveTeam));
            return new List<CustomButton> { go, dismiss };
        }

        /// <summary>
        /// isDismiss must have at least as many entries as text. Its entries are matched by index.
        /// </summary>
        public static List<CustomButton> GetButtons(List<string> text, List<bool> isDismiss)
        {
            var values = new List<CustomButton>();

            var index = 0;
            foreach (var s in text)
            {
                if (isDismiss[index])
                {
                    // Without a user team, both button styles fall back to red.
                    values.Add(GetButton(s, Controller.Theme.ItemColor, SportLeague.Instance.UserTeam == null ? Color.Red : Controller.PrimaryColorFromBackground(SportLeague.Instance.UserTeam, Controller.Theme.ItemColor)));
                }
                else
                {
                    // The filled style picks a text colour that contrasts with its background
                    // through GetTextColor.
                    var bg = SportLeague.Instance.UserTeam == null ? Color.Red : Controller.GetPrimaryColor(Controller.ActiveTeam);
                    values.Add(GetButton(s, bg , Controller.GetTextColor(bg)));
                }

                index++;
            }

            return values;
        }

        /// <summary>
        /// A single DISMISS button in the same style as the DISMISS buttons above.
        /// </summary>
        public static List<CustomButton> GetDismissButton()
        {
            var dismiss = GetButton("DISMISS", Controller.Theme.ItemColor, Controller.GetPrimaryColor(Controller.ActiveTeam));
            return new List<CustomButton> { dismiss };
        }

        /// <summary>
        /// Three filled buttons in the order VIEW PROFILE, ASSIGN PROSPECTS, FIRE, all in the
        /// active team's primary colour.
        /// </summary>
        public static List<CustomButton> GetScoutButtons()
        {
            var profile = GetButton("VIEW PROFILE", Controller.GetPrimaryColor(SportLeague.Instance.ActiveTeam), Color.White);
            var assign = GetButton("ASSIGN PROSPECTS", Controller.GetPrimaryColor(SportLeague.Instance.ActiveTeam), Color.White);
            var fire = GetButton("FIRE", Controller.GetPrimaryColor(SportLeague.Instance.ActiveTeam), Color.White);

            return new List<CustomButton> { profile, assign, fire };
        }

        /// <summary>
        /// Two filled buttons. The IR action comes first and VIEW PROFILE second.
        /// </summary>
        public static List<CustomButton> GetInjuryButtons()
        {
            var ir = GetButton("REMOVE FORM IR", Controller.GetPrimaryColor(SportLeague.Instance.ActiveTeam), Color.White);
            var assign = GetButton("VIEW PROFILE", Controller.GetPrimaryColor(SportLeague.Instance.ActiveTeam), Color.White);

            return new List<CustomButton> { ir, assign };
        }

        public static List<CustomButton> GetYesButton()
        {
            var yes = GetButton("YES", Controller.GetPrimaryColor(SportLeague.Instance.ActiveTeam), Color.White);
            return new List<CustomButton> { yes };
        }

        /// <summary>
        /// This set takes its colour from UserTeam, while most sets above use the active team.
        /// </summary>
        public static List<CustomButton> GetRosterMoveAlertButtons()
        {
            var yes = GetButton("GO TO LINEUP", Controller.GetPrimaryColor(SportLeague.Instance.UserTeam), Color.White);
            return new List<CustomButton> { yes }; 
        }

        /// <summary>
        /// Every alert button is bold, rounded with radius 15 and centred. It is built before it is
        /// returned, so callers can add it straight to a layout.
        /// </summary>
        private static CustomButton GetButton(string title, Color background, Color text)
        {
            var button = new CustomButton
            {
                Text = title,
                TextColor = text,
                BackgroundColor = background,
                FontAttributes = FontAttributes.Bold,
                CornerRadius = 15,
                HorizontalOptions = LayoutOptions.Center
            };
            button.Build();
            return button;
        }
        
        #endregion

        /// <summary>
        /// Every slot gets the same colour. A lenght of 0 gives an empty array, and a negative
        /// lenght makes the allocation throw.
        /// </summary>
        public static Color[] GenerateColorArray(int lenght)
        {
            var values = new Color[lenght];

            for (var i = 0; i < lenght; i++)
            {
                values[i] = Color.Pink;
            }

            return values;
        }
        
        /// <summary>
        /// Every slot gets the theme's main text colour at call time. A later theme change does not
        /// update arrays already made.
        /// </summary>
        public static Color[] GenerateTextColorArray(int lenght)
        {
            var values = new Color[lenght];

            for (var i = 0; i < lenght; i++)
            {
                values[i] = Controller.Theme.MainTextColor;
            }

            return values;
        }
        
        /// <summary>
        /// Every slot is null, the same as a fresh reference array. The loop only makes this
        /// explicit.
        /// </summary>
        public static PotentialView[] GeneratePotentialViewArray(int lenght)
        {
            var values = new PotentialView[lenght];

            for (var i = 0; i < lenght; i++)
            {
                values[i] = null;
            }

            return values;
        }

        /// <summary>
        /// Only one row's slot gets a PotentialView, built from athlete at position index.
        /// </summary>
        public static PotentialView[] GeneratePotentialViewArray(int lenght, Athlete athlete, int index)
        {
            var values = new PotentialView[lenght];

            for (var i = 0; i < lenght; i++)
            {
                values[i] = null;
            }

            // index must be below lenght. Every other slot stays null.
            values[index] = new PotentialView(athlete);

            return values;
        }
        
        /// <summary>
        /// Every slot gets the supplied colour, the same as the overload above but with a
        /// caller-chosen value.
        /// </summary>
        public static Color[] GenerateTextColorArray(int lenght, Color color)
        {
            var values = new Color[lenght];

            for (var i = 0; i < lenght; i++)
            {
                values[i] = color;
            }

            return values;
        }
        
        /// <summary>
        /// Every slot gets fa, which is FontAttributes.None unless given.
        /// </summary>
        public static FontAttributes[] GenerateFontAttributeArray(int lenght, FontAttributes fa = FontAttributes.None)
        {
            var values = new FontAttributes[lenght];

            for (var i = 0; i < lenght; i++)
            {
                values[i] = fa;
            }

            return values;
        }

        /// <summary>
        /// A null action leaves the view unchanged. Otherwise the command is stored on the view and
        /// then a new LongPressedEffect is added. Each call adds another effect, and ClearLongPress
        /// removes them.
        /// </summary>
        public static void SetLongPress(this Xamarin.Forms.View view, Action action)
        {
            if (action != null)
            {
                var command = new Command(action);
                LongPressedEffect.SetCommand(view, command);
                view.Effects.Add(new LongPressedEffect());
            }
        }

        /// <summary>
        /// Same as the overload above, except that param is stored on the view as the command
        /// parameter, so the action receives it when the long press fires.
        /// </summary>
        public static void SetLongPress(this Xamarin.Forms.View view, Action<object> action, object param)
        {
            if (action != null)
            {
                var command = new Command(action);
                LongPressedEffect.SetCommand(view, command);

                LongPressedEffect.SetCommandParameter(view, param);
                view.Effects.Add(new LongPressedEffect());
            }
        }

        public static void SetPress(this Xamarin.Forms.View view, Action action)
        {
            // On platforms other than Android a tap recognizer is used, and a null action is
            // tolerated there. On Android a press effect is attached only when an action is given.
            if (Xamarin.Forms.Device.RuntimePlatform != Xamarin.Forms.Device.Android)
            {
                var tapGestureRecognizer = new TapGestureRecognizer();
                // The tap handler checks action when the tap happens, so a null action gives a
                // recognizer that does nothing.
                tapGestureRecognizer.Tapped += (s, e) => { action?.Invoke(); }; 

                view.GestureRecognizers.Add(tapGestureRecognizer);
            }
            else
            {
                if (action != null)
                {
                    var command = new Command(action);
                    PressedEffect.SetCommand(view, command);
                    view.Effects.Add(new PressedEffect());
                }
            }
        }

        /// <summary>
        /// This overload always uses the effect, on every platform, and passes param to the action.
        /// </summary>
        public static void SetPress(this Xamarin.Forms.View view, Action<object> action, object param)
        {
            if (action != null)
            {
                var command = new Command(action);
                PressedEffect.SetCommand(view, command);

                PressedEffect.SetCommandParameter(view, param);
                view.Effects.Add(new PressedEffect());
            }
        }

        /// <summary>
        /// Leaves the view with one press handler and one long press handler, both running the same
        /// action. On Android both are effects. Elsewhere the press is a tap recognizer and the
        /// long press an effect. That is why both collections are emptied first.
        /// </summary>
        public static void SetPressAndLongPress(Xamarin.Forms.View view, Action action)
        {
            // Recognizers are removed from the front as many times as there were at the start,
            // which empties the collection.
            var count = view.GestureRecognizers.Count;

            for (var i = 0; i < count; i++)
            {
                view.GestureRecognizers.RemoveAt(0);
            }

            // Effects are cleared before the press and long-press handlers are added again, so
            // repeated calls do not stack handlers.
            view.Effects.Clear();
            SetPress(view, action);
            SetLongPress(view, action);
        }

        /// <summary>
        /// Removes every gesture recognizer and every effect on the view, including any that were
        /// not added by this class.
        /// </summary>
        public static void ClearPressAndLongPress(Xamarin.Forms.View view)
        {
            ClearPress(view);
            ClearLongPress(view);
        }

        /// <summary>
        /// Removes from the front repeatedly, using the count taken before the loop, until the
        /// collection is empty.
        /// </summary>
        public static void ClearPress(Xamarin.Forms.View view)
        {
            var count = view.GestureRecognizers.Count;

            for (var i = 0; i < count; i++)
            {
                view.GestureRecognizers.RemoveAt(0);
            }
        }

        /// <summary>
        /// Press effects live in the same Effects collection, so this removes them as well.
        /// </summary>
        public static void ClearLongPress(Xamarin.Forms.View view)
        {
            view.Effects.Clear();
        }

        /// <summary>
        /// The same operation as ClearLongPress, under a general name.
        /// </summary>
        public static void ClearEffect(Xamarin.Forms.View view)
        {
            view.Effects.Clear();
        }
        
        public static void GetNothingYet(StackLayout parent, string text = "Nothing yet!")
        {
            // This replaces everything in parent with the single message.
            parent.Children.Clear();
            var nothingLayout = new StackLayout();
            nothingLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            nothingLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            nothingLayout.Padding = new Thickness(50);

            var nothingLabel = new Label();
            nothingLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            nothingLabel.VerticalOptions = LayoutOptions.FillAndExpand;
            nothingLabel.HorizontalTextAlignment = TextAlignment.Center;
            nothingLabel.VerticalTextAlignment = TextAlignment.Center;
            nothingLabel.FontSize = Controller.Theme.BigTextSize;
            nothingLabel.FontAttributes = FontAttributes.Bold;
            nothingLabel.TextColor = Controller.Theme.MainTextColor;
            nothingLabel.Text = text;

            nothingLayout.Children.Add(nothingLabel);

            parent.Children.Add(nothingLayout);
        }

        /// <summary>
        /// itemName labels the form fields and picks the remote file name. itemPath is the local
        /// file that is uploaded, and deleted on success. baseName fills the name field in advance.
        /// beforeUpload receives the chosen name just before the file is read.
        /// </summary>
        public static void RosterSharingForm(string itemName, string itemPath, string baseName, Action<string> beforeUpload)
        {
            // Only one upload is allowed per day of the year. The comparison uses DayOfYear alone,
            // and an account whose Username equals APP_NAME skips the check.
            var count = Controller.UserConfig.LastUploadDay;
            if (count == DateTime.Now.DayOfYear && Controller.UserConfig.Username != SportLeague.Instance.APP_NAME)
            {
                // When the quota check fails, the method returns before building any UI, so no
                // form opens.
                Controller.Notification("You have reached your upload quota for the day", NotificationType.Error);
                return;
            }
            
            var layout = new StackLayout {Orientation = StackOrientation.Vertical};
            layout.Padding = 20;
            layout.BackgroundColor = Controller.Theme.ItemColor;
            var label = new Label();
            label.FontAttributes = FontAttributes.Bold;
            label.FontSize = 18;
            label.Text = "Community Sharing";
            label.TextColor = Controller.Theme.MainTextColor;

            var tfName = new TextField();
            tfName.Build(itemName + " name");
            tfName.Text = baseName;

            var tfDescription = new TextField();
            tfDescription.Build("Description");

            var button = new CustomButton();
            // The SEND button uses the theme's HLMRed background with white text, whatever the
            // team colours.
            button.BackgroundColor = Controller.Theme.HLMRed;
            button.TextColor = Color.White;
            button.Text = "SEND";

            button.OnClick = async () =>
            {
                // A true value here means both fields passed validation. Each empty field sets it
                // to false, and that blocks the upload below.
                var hasErrors = true;

                if (string.IsNullOrEmpty(tfName.Text))
                {
                    tfName.SetError(true);
                    tfName.SetErrorText("Enter a title");
                    hasErrors = false;
                }
                else
                {
                    tfName.SetError(false);
                }

                if (string.IsNullOrEmpty(tfDescription.Text))
                {
                    tfDescription.SetError(true);
                    tfDescription.SetErrorText("Enter a description");
                    hasErrors = false;
                }
                else
                {
                    tfDescription.SetError(false);
                }

                if (hasErrors)
                {
                    try
                    {
                        // This runs with the chosen name before the file at itemPath is opened, so
                        // the callback can write or prepare that file first.
                        beforeUpload?.Invoke(tfName.Text);
                        
                        string roster = tfName.Text.Replace(';', ',') + ";" +
                                        tfDescription.Text.Replace(';', ',') + ";" +
                                        Controller.UserConfig.Email + ";" +
                                        Controller.UserConfig.Username;

                        // The same GUID names the storage folder and the record id, which ties the
                        // uploaded file to its pending entry.
                        var id = Guid.NewGuid();

                        await PopupNavigation.Instance.PushAsync(new WaitingNotification("Uploading"));
                        
                        // day, month and year are read once and reused for the storage folder and
                        // the record id, so the two match. The "date" value below reads the clock
                        // again.
                        var day = DateTime.Now.Day;
                        var month = DateTime.Now.Month;
                        var year = DateTime.Now.Year;

                        var platform = Xamarin.Forms.Device.RuntimePlatform;
                        // If itemName is "Roster", the name is "Roster." followed by the league's
                        // ROSTER_FILE_NAME. Any other itemName X gives "X.txt".
                        var fileName = itemName + (itemName == "Roster" ? "." + LegacyCore.Model.SportLeague.Instance.ROSTER_FILE_NAME : ".txt");

                        // File.Open with FileMode.Open throws if the file does not exist. That
                        // exception is caught below and reported as a failed upload.
                        using (var stream = File.Open(itemPath, FileMode.Open))
                        {
                            // The storage path is
                            // rostershare/{platform}-{year}-{month}-{day}-{guid}/{fileName}. Date
                            // parts are not zero-padded, so day 7 of month 3 becomes "-3-7-".
                            await Controller.App.FirebaseStorage.Child("rostershare").Child(platform+"-"+year+"-"+month+"-"+day+"-"+id.ToString()).Child(fileName).PutAsync(stream);
                            stream.Close();
                            stream.Dispose();
                        }
                        
                        // iOS gets a keyed dictionary. Other platforms get a positional tuple
                        // whose slot numbers are marked in the trailing comments. Both carry the
                        // same seven values.
                        if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                        {
                            var toSend = new Dictionary<object, object>();
                            toSend.Add("author", Controller.UserConfig.Username);
                            toSend.Add("email", Controller.UserConfig.Email);
                            toSend.Add("description", tfDescription.Text);
                            toSend.Add("name", tfName.Text);
                            toSend.Add("type", itemName.ToLower());
                            toSend.Add("date", DateTime.Now.Day+"/"+DateTime.Now.Month+"/"+DateTime.Now.Year);
                            // This must stay identical to the folder name used in the storage path
                            // above.
                            toSend.Add("id", platform+"-"+year+"-"+month+"-"+day+"-"+id.ToString());
                            
                            // IHLM is resolved through DependencyService, so each platform project
                            // supplies its own FirestoreUpload. Both branches pass the same target
                            // name, "pendingroster".
                            DependencyService.Get<IHLM>().FirestoreUpload(toSend, "pendingroster");
                        }
                        else
                        {
                            // The receiver reads this tuple by position. Slot 6 holds the same
                            // string as the storage folder name, and the "id" key on iOS holds it
                            // too.
                            var toSend = (
                                Controller.UserConfig.Username, //0
                                Controller.UserConfig.Email, //1
                                tfDescription.Text, //2
                                tfName.Text, //3
                                itemName.ToLower(), //4
                                DateTime.Now.Day+"/"+DateTime.Now.Month+"/"+DateTime.Now.Year, //5
                                platform+"-"+year+"-"+month+"-"+day+"-"+id.ToString() //6
                            );
                            
                            DependencyService.Get<IHLM>().FirestoreUpload(toSend, "pendingroster");
                        }

                        // PopAllAsync clears the waiting popup and the sharing form before the
                        // result alert is shown.
                        await PopupNavigation.Instance.PopAllAsync();

                        await PopupNavigation.Instance.PushAsync(new Alert(null, "Upload succesful", "Your upload is under review. If there's something wrong with your upload, you will be contacted by email."));
                        // The daily quota is recorded only after the upload and record call
                        // succeed. A failure leaves the user free to retry the same day.
                        Controller.UserConfig.SetUpload();
                        
                        // The local file is removed only on success. On failure the catch below
                        // leaves it in place.
                        File.Delete(itemPath);
                    }
                    catch (Exception e)
                    {
                        // Any exception in the upload sequence ends here. The popups are cleared
                        // so the waiting notification does not stay on screen.
                        await PopupNavigation.Instance.PopAllAsync();
                        await PopupNavigation.Instance.PushAsync(new Notification("Upload failed", NotificationType.Error));
                    }
                }
            };
            
            button.Build();

            layout.Children.Add(label);
            layout.Children.Add(tfName);
            layout.Children.Add(tfDescription);
            layout.Children.Add(button);

            // The form opens as a dismissable alert. Validation and upload happen only through the
            // SEND button.
            var alert = new Alert(layout);
            alert.SetDismissable(true);

            // PushAsync is not awaited, so the method returns while the form is still opening.
            PopupNavigation.Instance.PushAsync(alert);
        }

        /// <summary>
        /// When o is null, every field is bound by property name so the card can serve as a list
        /// template. When o is given, its values are copied once and do not update afterwards.
        /// </summary>
        public static StackLayout GetTradeHistoryItem(TradeHistoryHolder o = null)
        {
            var view = new StackLayout();
            view.VerticalOptions = LayoutOptions.FillAndExpand;
            view.Spacing = 0;
            view.Padding = new Thickness(0, 20);


            // The same label is read by all ten tap handlers below, each taking one slot of its
            // text.
            var ids = new Label();
            
            if (o == null)
            {
                ids.SetBinding(Label.TextProperty, new Binding("IdString"));
            }
            else
            {
                ids.Text = o.IdString;
            }
            
            // This hidden label holds a ';'-separated list of ten ids that the tap handlers parse.
            // Slots 0–4 belong to the Home rows and slots 5–9 to the Away rows.
            ids.IsVisible = false;
            view.Children.Add(ids);

            var date = new Label();
            
            if (o == null)
            {
                date.SetBinding(Label.TextProperty, new Binding("DateText"));
            }
            else
            {
                date.Text = o.DateText;
            }
            
            date.VerticalOptions = LayoutOptions.FillAndExpand;
            date.VerticalTextAlignment = TextAlignment.Center;
            date.HorizontalTextAlignment = TextAlignment.Center;
            date.HorizontalOptions = LayoutOptions.FillAndExpand;
            date.FontSize = Controller.Theme.TextSize;
            date.TextColor = Controller.Theme.MainTextColor;

            view.Children.Add(date);

            // The frame draws the card border with zero margin, padding and corner radius. Its
            // content is the vertical stack holding the headers and the rows.
            var border = new Frame();
            border.Margin = 0;
            border.Padding = 0;
            border.HasShadow = false;
            border.CornerRadius = 0;

            // The border colour is always bound, even when o is supplied, so it depends on the
            // BindingContext being set.
            border.SetBinding(Frame.BorderColorProperty, new Binding("BorderColor"));
            
            var line = new StackLayout {Orientation = StackOrientation.Vertical};

            line.Padding = 0;
            line.Margin = 0;
            line.Spacing = 0;
            border.Content = line;

            // Two equal star columns give each team header half the width: team one on the left
            // and team two on the right.
            var grid = new Grid();
            grid.ColumnSpacing = 0;
            grid.RowSpacing = 0;
            grid.HorizontalOptions = LayoutOptions.FillAndExpand;
            grid.VerticalOptions = LayoutOptions.Start;

            grid.ColumnDefinitions.Add(
                new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)});
            grid.ColumnDefinitions.Add(
                new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)});

            #region Ensemble de l'échange de l'équipe 1

            var ensemble1 = new StackLayout();
            ensemble1.Orientation = StackOrientation.Horizontal;
            
            if (o == null)
            {
                ensemble1.SetBinding(VisualElement.BackgroundColorProperty, new Binding("ColorOne"));
            }
            else
            {
                // Color.FromHex parses the ColorOne string into the header background.
                ensemble1.BackgroundColor = Color.FromHex(o.ColorOne);
            }
            ensemble1.HorizontalOptions = LayoutOptions.FillAndExpand;
            ensemble1.Padding = 5;

            grid.Children.Add(ensemble1, 0, 0);

            var logo1 = new Image();
            logo1.HeightRequest = 20;
            logo1.WidthRequest = 20;
            logo1.Aspect = Aspect.AspectFit;
            
            if (o == null)
            {
                logo1.SetBinding(Image.SourceProperty, new Binding("LogoOne"));
            }
            else
            {
                logo1.Source = o.LogoOne;
            }

            ensemble1.Children.Add(logo1);

            var city1 = new Label();
            city1.FontAttributes = FontAttributes.Bold;
            
            if (o == null)
            {
                city1.SetBinding(Label.TextProperty, new Binding("One.City"));
            }
            else
            {
                city1.Text = o.One.City;
            }

            city1.FontSize = Controller.Theme.BigTextSize;
            city1.VerticalOptions = LayoutOptions.FillAndExpand;
            city1.VerticalTextAlignment = TextAlignment.Center;
            city1.HorizontalTextAlignment = TextAlignment.Start;
            city1.HorizontalOptions = LayoutOptions.FillAndExpand;
            city1.TextColor = Color.White;

            ensemble1.Children.Add(city1);

            #endregion

            #region Ensemble de l'échange de l'équipe 2

            // Team two's header repeats team one's setup, but its children are added in reverse
            // order further down.
            var ensemble2 = new StackLayout();
            ensemble2.Orientation = StackOrientation.Horizontal;
            
            if (o == null)
            {
                ensemble2.SetBinding(VisualElement.BackgroundColorProperty, new Binding("ColorTwo"));
            }
            else
            {
                ensemble2.BackgroundColor = Color.FromHex(o.ColorTwo);
            }
            ensemble2.HorizontalOptions = LayoutOptions.FillAndExpand;
            ensemble2.Padding = 5;

            grid.Children.Add(ensemble2, 1, 0);

            var logo2 = new Image();
            logo2.HeightRequest = 20;
            logo2.WidthRequest = 20;
            logo2.Aspect = Aspect.AspectFit;
            
            if (o == null)
            {
                logo2.SetBinding(Image.SourceProperty, new Binding("LogoTwo"));
            }
            else
            {
                logo2.Source = o.LogoTwo;
            }
            
            var city2 = new Label();
            city2.FontAttributes = FontAttributes.Bold;
            
            if (o == null)
            {
                city2.SetBinding(Label.TextProperty, new Binding("Two.City"));
            }
            else
            {
                city2.Text = o.Two.City;
            }
            
            city2.FontSize = Controller.Theme.BigTextSize;
            city2.VerticalTextAlignment = TextAlignment.Center;
            city2.HorizontalTextAlignment = TextAlignment.Start;
            // Only the last alignment assignment takes effect, so team two's city is end-aligned.
            city2.HorizontalTextAlignment = TextAlignment.End;
            city2.HorizontalOptions = LayoutOptions.FillAndExpand;
            city2.TextColor = Color.White;

            // City is added before logo so the second team mirrors the first, with the logo on the
            // outer edge.
            ensemble2.Children.Add(city2);
            ensemble2.Children.Add(logo2);


            var one1 = new CustomLabel();
            
            if (o == null)
            {
                one1.SetBinding(Label.TextProperty, new Binding("AwayOne"));
            }
            else
            {
                one1.Text = o.AwayOne;
            }
            
            one1.FontSize = Controller.Theme.TextSize;
            one1.HorizontalTextAlignment = TextAlignment.Start;
            one1.VerticalTextAlignment = TextAlignment.Center;
            one1.HorizontalOptions = LayoutOptions.FillAndExpand;
            one1.TextColor = Controller.Theme.MainTextColor;
            one1.Padding = 5;
            one1.BackgroundColor = Controller.Theme.RowColor;
            
            var tapGestureRecognizer1 = new TapGestureRecognizer();
            // Each of the ten row labels has a tap handler like this one. Only the slot read from
            // the id list differs. Example: if slot 5 holds "-35", the pick with id 35 is looked
            // up.
            tapGestureRecognizer1.Tapped += (s, e) =>
            {
                // Slot 5 is the first Away entry. A non-negative id is a player id. An id below -1
                // is a pick id stored negated. An id of -1 looks up no player and goes to the
                // retired search, which normally finds nothing.
                var id = Convert.ToInt32(ids.Text.Split(';')[5]);
                Athlete athlete = null;
                if (id >= 0)
                {
                    athlete = LegacyCore.Model.SportLeague.Instance.GetPlayer(id);
                }
                else if(id < -1)
                {
                    athlete = SportLeague.Instance.GetPlayerFromPickId(-id);
                }

                // An athlete found among current players or through a pick opens straight away.
                // Otherwise the handler falls back to the retired search below.
                if (athlete != null)
                {
                    Controller.Push(new PlayerCard(athlete, true));
                }
                else
                {
                    // Players no longer in the league are looked up in the retired list and then
                    // loaded from the save file by year and id.
                    var retired = SportLeague.Instance.RetiredList.FirstOrDefault(x =>
                        x.Id == Convert.ToInt32(ids.Text.Split(';')[5]));

                    if (retired != null)
                    {
                        athlete = SportLeague.Instance.SaveFile.GetRetired(retired.Year, retired.Id);
                        if (athlete != null)
                        {
                            Controller.Push(new PlayerCard(athlete, true));
                        }
                        else
                        {
                            Controller.Notification("Player unavailable", NotificationType.Error);
                        }
                    }
                    else
                    {
                        Controller.Notification("Player unavailable", NotificationType.Error);
                    }
                }
            };
            
            one1.GestureRecognizers.Add(tapGestureRecognizer1);
            
            var one2 = new CustomLabel();
            
            if (o == null)
            {
                one2.SetBinding(Label.TextProperty, new Binding("AwayTwo"));
            }
            else
            {
                one2.Text = o.AwayTwo;
            }
            
            one2.FontSize = Controller.Theme.TextSize;
            one2.HorizontalTextAlignment = TextAlignment.Start;
            one2.VerticalTextAlignment = TextAlignment.Center;
            one2.HorizontalOptions = LayoutOptions.FillAndExpand;
            one2.TextColor = Controller.Theme.MainTextColor;
            one2.BackgroundColor = Controller.Theme.AlternateRowColor;
            one2.Padding = 5;
            
            var tapGestureRecognizer2 = new TapGestureRecognizer();
            // The same lookup as the first Away label, using slot 6 for the second Away entry.
            tapGestureRecognizer2.Tapped += (s, e) =>
            {
                var id = Convert.ToInt32(ids.Text.Split(';')[6]);
                Athlete athlete = null;
                if (id >= 0)
                {
                    athlete = LegacyCore.Model.SportLeague.Instance.GetPlayer(id);
                }
                else if(id < -1)
                {
                    athlete = SportLeague.Instance.GetPlayerFromPickId(-id);
                }
                
                if (athlete != null)
                {
                    Controller.Push(new PlayerCard(athlete, true));
                }
                else
                {
                    var retired = SportLeague.Instance.RetiredList.FirstOrDefault(x =>
                        x.Id == Convert.ToInt32(ids.Text.Split(';')[6]));

                    if (retired != null)
                    {
                        athlete = SportLeague.Instance.SaveFile.GetRetired(retired.Year, retired.Id);
                        if (athlete != null)
                        {
                            Controller.Push(new PlayerCard(athlete, true));
                        }
                        else
                        {
                            Controller.Notification("Player unavailable", NotificationType.Error);
                        }
                    }
                    else
                    {
                        Controller.Notification("Player unavailable", NotificationType.Error);
                    }
                }
            };
            
            one2.GestureRecognizers.Add(tapGestureRecognizer2);
            
            var one3 = new CustomLabel();
            
            if (o == null)
            {
                one3.SetBinding(Label.TextProperty, new Binding("AwayThree"));
            }
            else
            {
                one3.Text = o.AwayThree;
            }
            
            one3.FontSize = Controller.Theme.TextSize;
            one3.HorizontalTextAlignment = TextAlignment.Start;
            one3.VerticalTextAlignment = TextAlignment.Center;
            one3.HorizontalOptions = LayoutOptions.FillAndExpand;
            one3.TextColor = Controller.Theme.MainTextColor;
            one3.Padding = 5;
            one3.BackgroundColor = Controller.Theme.RowColor;

            var tapGestureRecognizer3 = new TapGestureRecognizer();
            // The same lookup, using slot 7 for the third Away entry.
            tapGestureRecognizer3.Tapped += (s, e) =>
            {
                var id = Convert.ToInt32(ids.Text.Split(';')[7]);
                Athlete athlete = null;
                if (id >= 0)
                {
                    athlete = LegacyCore.Model.SportLeague.Instance.GetPlayer(id);
                }
                else if(id < -1)
                {
                    athlete = SportLeague.Instance.GetPlayerFromPickId(-id);
                }
                
                if (athlete != null)
                {
                    Controller.Push(new PlayerCard(athlete, true));
                }
                else
                {
                    var retired = SportLeague.Instance.RetiredList.FirstOrDefault(x =>
                        x.Id == Convert.ToInt32(ids.Text.Split(';')[7]));

                    if (retired != null)
                    {
                        athlete = SportLeague.Instance.SaveFile.GetRetired(retired.Year, retired.Id);
                        if (athlete != null)
                        {
                            Controller.Push(new PlayerCard(athlete, true));
                        }
                        else
                        {
                            Controller.Notification("Player unavailable", NotificationType.Error);
                        }
                    }
                    else
                    {
                        Controller.Notification("Player unavailable", NotificationType.Error);
                    }
                }
            };
            
            one3.GestureRecognizers.Add(tapGestureRecognizer3);
            
            var one4 = new CustomLabel();
            
            if (o == null)
            {
                one4.SetBinding(Label.TextProperty, new Binding("AwayFour"));
            }
            else
            {
                one4.Text = o.AwayFour;
            }
            
            one4.FontSize = Controller.Theme.TextSize;
            one4.HorizontalTextAlignment = TextAlignment.Start;
            one4.VerticalTextAlignment = TextAlignment.Center;
            one4.HorizontalOptions = LayoutOptions.FillAndExpand;
            one4.TextColor = Controller.Theme.MainTextColor;
            one4.BackgroundColor = Controller.Theme.AlternateRowColor;
            one4.Padding = 5;
            
            var tapGestureRecognizer4 = new TapGestureRecognizer();
            // The same lookup, using slot 8 for the fourth Away entry.
            tapGestureRecognizer4.Tapped += (s, e) =>
            {
                var id = Convert.ToInt32(ids.Text.Split(';')[8]);
                Athlete athlete = null;
                if (id >= 0)
                {
                    athlete = LegacyCore.Model.SportLeague.Instance.GetPlayer(id);
                }
                else if(id < -1)
                {
                    athlete = SportLeague.Instance.GetPlayerFromPickId(-id);
                }

                if (athlete != null)
                {
                    Controller.Push(new PlayerCard(athlete, true));
                }
                else
                {
                    var retired = SportLeague.Instance.RetiredList.FirstOrDefault(x =>
                        x.Id == Convert.ToInt32(ids.Text.Split(';')[8]));

                    if (retired != null)
                    {
                        athlete = SportLeague.Instance.SaveFile.GetRetired(retired.Year, retired.Id);
                        if (athlete != null)
                        {
                            Controller.Push(new PlayerCard(athlete, true));
                        }
                        else
                        {
                            Controller.Notification("Player unavailable", NotificationType.Error);
                        }
                    }
                    else
                    {
                        Controller.Notification("Player unavailable", NotificationType.Error);
                    }
                }
            };
            
            one4.GestureRecognizers.Add(tapGestureRecognizer4);
            
            var one5 = new CustomLabel();
            
            if (o == null)
            {
                one5.SetBinding(Label.TextProperty, new Binding("AwayFive"));
            }
            else
            {
                one5.Text = o.AwayFive;
            }
            
            
            one5.FontSize = Controller.Theme.TextSize;
            one5.VerticalTextAlignment = TextAlignment.Center;
            one5.HorizontalTextAlignment = TextAlignment.Start;
            one5.HorizontalOptions = LayoutOptions.FillAndExpand;
            one5.TextColor = Controller.Theme.MainTextColor;
            one5.Padding = 5;
            one5.BackgroundColor = Controller.Theme.RowColor;
            
            var tapGestureRecognizer5 = new TapGestureRecognizer();
            // The same lookup, using slot 9 for the fifth and last Away entry.
            tapGestureRecognizer5.Tapped += (s, e) =>
            {
                var id = Convert.ToInt32(ids.Text.Split(';')[9]);
                Athlete athlete = null;
                if (id >= 0)
                {
                    athlete = LegacyCore.Model.SportLeague.Instance.GetPlayer(id);
                }
                else if(id < -1)
                {
                    athlete = SportLeague.Instance.GetPlayerFromPickId(-id);
                }

                if (athlete != null)
                {
                    Controller.Push(new PlayerCard(athlete, true));
                }
                else
                {
                    var retired = SportLeague.Instance.RetiredList.FirstOrDefault(x =>
                        x.Id == Convert.ToInt32(ids.Text.Split(';')[9]));

                    if (retired != null)
                    {
                        athlete = SportLeague.Instance.SaveFile.GetRetired(retired.Year, retired.Id);
                        if (athlete != null)
                        {
                            Controller.Push(new PlayerCard(athlete, true));
                        }
                        else
                        {
                            Controller.Notification("Player unavailable", NotificationType.Error);
                        }
                    }
                    else
                    {
                        Controller.Notification("Player unavailable", NotificationType.Error);
                    }
                }
            };
            
            one5.GestureRecognizers.Add(tapGestureRecognizer5);

            var two1 = new CustomLabel();
            
            if (o == null)
            {
                two1.SetBinding(Label.TextProperty, new Binding("HomeOne"));
            }
            else
            {
                two1.Text = o.HomeOne;
            }
            
            two1.FontSize = Controller.Theme.TextSize;
            // The Home labels are end-aligned, so in each row the text hugs the card's outer right
            // edge, while the Away labels on the left are start-aligned.
            two1.HorizontalTextAlignment = TextAlignment.End;
            two1.VerticalTextAlignment = TextAlignment.Center;
            two1.HorizontalOptions = LayoutOptions.FillAndExpand;
            two1.TextColor = Controller.Theme.MainTextColor;
            two1.Padding = 5;
            two1.BackgroundColor = Controller.Theme.RowColor;
            
            var tapGestureRecognizer6 = new TapGestureRecognizer();
            // This is the first Home label's handler. It takes its id from slot 0, and otherwise
            // works like the Away handlers.
            tapGestureRecognizer6.Tapped += (s, e) =>
            {
                // Slots 0–4 of the id list map to the Home rows, with this label using slot 0.
                var id = Convert.ToInt32(ids.Text.Split(';')[0]);
                Athlete athlete = null;
                if (id >= 0)
                {
                    athlete = LegacyCore.Model.SportLeague.Instance.GetPlayer(id);
                }
                else if(id < -1)
                {
                    athlete = SportLeague.Instance.GetPlayerFromPickId(-id);
                }
                
                if (athlete != null)
                {
                    Controller.Push(new PlayerCard(athlete, true));
                }
                else
                {
                    var retired = SportLeague.Instance.RetiredList.FirstOrDefault(x =>
                        x.Id == Convert.ToInt32(ids.Text.Split(';')[0]));

                    if (retired != null)
                    {
                        athlete = SportLeague.Instance.SaveFile.GetRetired(retired.Year, retired.Id);
                        if (athlete != null)
                        {
                            Controller.Push(new PlayerCard(athlete, true));
                        }
                        else
                        {
                            Controller.Notification("Player unavailable", NotificationType.Error);
                        }
                    }
                    else
                    {
                        Controller.Notification("Player unavailable", NotificationType.Error);
                    }
                }
            };
            
            two1.GestureRecognizers.Add(tapGestureRecognizer6);
            
            var two2 = new CustomLabel();
            
            if (o == null)
            {
                two2.SetBinding(Label.TextProperty, new Binding("HomeTwo"));
            }
            else
            {
                two2.Text = o.HomeTwo;
            }
            
            two2.FontSize = Controller.Theme.TextSize;
            two2.HorizontalTextAlignment = TextAlignment.End;
            two2.VerticalTextAlignment = TextAlignment.Center;
            two2.HorizontalOptions = LayoutOptions.FillAndExpand;
            two2.TextColor = Controller.Theme.MainTextColor;
            two2.BackgroundColor = Controller.Theme.AlternateRowColor;
            two2.Padding = 5;

            var tapGestureRecognizer7 = new TapGestureRecognizer();
            // The same lookup, using slot 1 for the second Home entry.
            tapGestureRecognizer7.Tapped += (s, e) =>
            {
                var id = Convert.ToInt32(ids.Text.Split(';')[1]);
                Athlete athlete = null;
                if (id >= 0)
                {
                    athlete = LegacyCore.Model.SportLeague.Instance.GetPlayer(id);
                }
                else if(id < -1)
                {
                    athlete = SportLeague.Instance.GetPlayerFromPickId(-id);
                }
                
                if (athlete != null)
                {
                    Controller.Push(new PlayerCard(athlete, true));
                }
                else
                {
                    var retired = SportLeague.Instance.RetiredList.FirstOrDefault(x =>
                        x.Id == Convert.ToInt32(ids.Text.Split(';')[1]));

                    if (retired != null)
                    {
                        athlete = SportLeague.Instance.SaveFile.GetRetired(retired.Year, retired.Id);
                        if (athlete != null)
                        {
                            Controller.Push(new PlayerCard(athlete, true));
                        }
                        else
                        {
                            Controller.Notification("Player unavailable", NotificationType.Error);
                        }
                    }
                    else
                    {
                        Controller.Notification("Player unavailable", NotificationType.Error);
                    }
                }
            };
            
            two2.GestureRecognizers.Add(tapGestureRecognizer7);
            
            var two3 = new CustomLabel();
            
            if (o == null)
            {
                two3.SetBinding(Label.TextProperty, new Binding("HomeThree"));
            }
            else
            {
                two3.Text = o.HomeThree;
            }

            two3.FontSize = Controller.Theme.TextSize;
            two3.HorizontalTextAlignment = TextAlignment.End;
            two3.HorizontalOptions = LayoutOptions.FillAndExpand;
            two3.VerticalTextAlignment = TextAlignment.Center;
            two3.TextColor = Controller.Theme.MainTextColor;
            two3.Padding = 5;
            two3.BackgroundColor = Controller.Theme.RowColor;

            var tapGestureRecognizer8 = new TapGestureRecognizer();
            // The same lookup, using slot 2 for the third Home entry.
            tapGestureRecognizer8.Tapped += (s, e) =>
            {
                var id = Convert.ToInt32(ids.Text.Split(';')[2]);
                Athlete athlete = null;
                if (id >= 0)
                {
                    athlete = LegacyCore.Model.SportLeague.Instance.GetPlayer(id);
                }
                else if(id < -1)
                {
                    athlete = SportLeague.Instance.GetPlayerFromPickId(-id);
                }

                if (athlete != null)
                {
                    Controller.Push(new PlayerCard(athlete, true));
                }
                else
                {
                    var retired = SportLeague.Instance.RetiredList.FirstOrDefault(x =>
                        x.Id == Convert.ToInt32(ids.Text.Split(';')[2]));

                    if (retired != null)
                    {
                        athlete = SportLeague.Instance.SaveFile.GetRetired(retired.Year, retired.Id);
                        if (athlete != null)
                        {
                            Controller.Push(new PlayerCard(athlete, true));
                        }
                        else
                        {
                            Controller.Notification("Player unavailable", NotificationType.Error);
                        }
                    }
                    else
                    {
                        Controller.Notification("Player unavailable", NotificationType.Error);
                    }
                }
            };
            
            two3.GestureRecognizers.Add(tapGestureRecognizer8);

            var two4 = new CustomLabel();
            
            if (o == null)
            {
                two4.SetBinding(Label.TextProperty, new Binding("HomeFour"));
            }
            else
            {
                two4.Text = o.HomeFour;
            }
            
            two4.FontSize = Controller.Theme.TextSize;
            two4.HorizontalTextAlignment = TextAlignment.End;
            two4.HorizontalOptions = LayoutOptions.FillAndExpand;
            two4.VerticalTextAlignment = TextAlignment.Center;
            two4.BackgroundColor = Controller.Theme.AlternateRowColor;
            two4.TextColor = Controller.Theme.MainTextColor;
            two4.Padding = 5;
            
            var tapGestureRecognizer9 = new TapGestureRecognizer();
            // The same lookup, using slot 3 for the fourth Home entry.
            tapGestureRecognizer9.Tapped += (s, e) =>
            {
                var id = Convert.ToInt32(ids.Text.Split(';')[3]);
                Athlete athlete = null;
                if (id >= 0)
                {
                    athlete = LegacyCore.Model.SportLeague.Instance.GetPlayer(id);
                }
                else if(id < -1)
                {
                    athlete = SportLeague.Instance.GetPlayerFromPickId(-id);
                }
                
                if (athlete != null)
                {
                    Controller.Push(new PlayerCard(athlete, true));
                }
                else
                {
                    var retired = SportLeague.Instance.RetiredList.FirstOrDefault(x =>
                        x.Id == Convert.ToInt32(ids.Text.Split(';')[3]));

                    if (retired != null)
                    {
                        athlete = SportLeague.Instance.SaveFile.GetRetired(retired.Year, retired.Id);
                        if (athlete != null)
                        {
                            Controller.Push(new PlayerCard(athlete, true));
                        }
                        else
                        {
                            Controller.Notification("Player unavailable", NotificationType.Error);
                        }
                    }
                    else
                    {
                        Controller.Notification("Player unavailable", NotificationType.Error);
                    }
                }
            };
            
            two4.GestureRecognizers.Add(tapGestureRecognizer9);

            var two5 = new CustomLabel();
            
            if (o == null)
            {
                two5.SetBinding(Label.TextProperty, new Binding("HomeFive"));
            }
            else
            {
                two5.Text = o.HomeFive;
            }
            
            two5.FontSize = Controller.Theme.TextSize;
            two5.HorizontalTextAlignment = TextAlignment.End;
            two5.HorizontalOptions = LayoutOptions.FillAndExpand;
            two5.VerticalTextAlignment = TextAlignment.Center;
            two5.TextColor = Controller.Theme.MainTextColor;
            two5.Padding = 5;
            two5.BackgroundColor = Controller.Theme.RowColor;

            var tapGestureRecognizer10 = new TapGestureRecognizer();
            // The same lookup, using slot 4 for the fifth Home entry.
            tapGestureRecognizer10.Tapped += (s, e) =>
            {
                var id = Convert.ToInt32(ids.Text.Split(';')[4]);
                Athlete athlete = null;
                if (id >= 0)
                {
                    athlete = LegacyCore.Model.SportLeague.Instance.GetPlayer(id);
                }
                else if(id < -1)
                {
                    athlete = SportLeague.Instance.GetPlayerFromPickId(-id);
                }

                if (athlete != null)
                {
                    Controller.Push(new PlayerCard(athlete, true));
                }
                else
                {
                    var retired = SportLeague.Instance.RetiredList.FirstOrDefault(x =>
                        x.Id == Convert.ToInt32(ids.Text.Split(';')[4]));

                    if (retired != null)
                    {
                        athlete = SportLeague.Instance.SaveFile.GetRetired(retired.Year, retired.Id);
                        if (athlete != null)
                        {
                            Controller.Push(new PlayerCard(athlete, true));
                        }
                        else
                        {
                            Controller.Notification("Player unavailable", NotificationType.Error);
                        }
                    }
                    else
                    {
                        Controller.Notification("Player unavailable", NotificationType.Error);
                    }
                }
            };
            
            two5.GestureRecognizers.Add(tapGestureRecognizer10);

            // The grid holds the two team headers. Each following horizontal row pairs the Away
            // entry on the left with the Home entry on the right.
            line.Children.Add(grid);

            // The first pair row has no visibility binding, so it shows even when the trade moved
            // a single asset on each side.
            var gridOneTwo = new StackLayout();
            gridOneTwo.Orientation = StackOrientation.Horizontal;
            gridOneTwo.Spacing = 0;

            gridOneTwo.Children.Add(one1);
            gridOneTwo.Children.Add(two1);

            line.Children.Add(gridOneTwo);

            var gridThree = new StackLayout();
            gridThree.Orientation = StackOrientation.Horizontal;
            
            // The first pair is always shown. Pairs two to five are shown only when their Visible
            // flags are set, which depends on how many assets moved.
            if (o == null)
            {
                gridThree.SetBinding(VisualElement.IsVisibleProperty, new Binding("VisibleTwo"));
            }
            else
            {
                gridThree.IsVisible = o.VisibleTwo;
            }
            gridThree.Spacing = 0;

            gridThree.Children.Add(one2);
            gridThree.Children.Add(two2);

            line.Children.Add(gridThree);

            var gridFour = new StackLayout();
            gridFour.Orientation = StackOrientation.Horizontal;
            
            if (o == null)
            {
                gridFour.SetBinding(VisualElement.IsVisibleProperty, new Binding("VisibleThree"));
            }
            else
            {
                gridFour.IsVisible = o.VisibleThree;
            }
            gridFour.Spacing = 0;

            gridFour.Children.Add(one3);
            gridFour.Children.Add(two3);

            line.Children.Add(gridFour);

            var gridFive = new StackLayout();
            gridFive.Orientation = StackOrientation.Horizontal;
            
            if (o == null)
            {
                gridFive.SetBinding(VisualElement.IsVisibleProperty, new Binding("VisibleFour"));
            }
            else
            {
                gridFive.IsVisible = o.VisibleFour;
            }
            gridFive.Spacing = 0;

            gridFive.Children.Add(one4);
            gridFive.Children.Add(two4);

            line.Children.Add(gridFive);

            var gridSix = new StackLayout();
            gridSix.Orientation = StackOrientation.Horizontal;
            
            if (o == null)
            {
                gridSix.SetBinding(VisualElement.IsVisibleProperty, new Binding("VisibleFive"));
            }
            else
            {
                gridSix.IsVisible = o.VisibleFive;
            }
            gridSix.Spacing = 0;

            gridSix.Children.Add(one5);
            gridSix.Children.Add(two5);

            line.Children.Add(gridSix);

            #endregion

            view.Children.Add(border);

            return view;
        }


        /// <summary>
        /// Thirteen headers. The methods for images, abbreviations, alignments, widths and stat
        /// values each return thirteen entries in this same order, and SetPlayerStatsOrderBy
        /// registers thirteen header clicks to match.
        /// </summary>
        public static List<string> GetPlayerStatsHeader()
        {
            return new List<string>
            {
                "GP", 
                "MIN", 
                "PTS", 
                "FG", 
                "3P", 
                "FT", 
                "OREB", 
                "DREB", 
                "REB", 
                "AST", 
                "STL", 
                "BLK", 
                "+/-" 
            };
        }

        public static List<string> GetPlayerStatsImages()
        {
            return new List<string>
            {
                "", 
                "", 
                "", 
                "", 
                "", 
                "", 
                "", 
                "", 
                "", 
                "", 
                "", 
                "", 
                "" 
            };
        }

        /// <summary>
        /// The long description for each header, in the same order. GetSkaterStatsListView passes
        /// them to SetInformations after "Rank" and "Name".
        /// </summary>
        public static List<string> GetPlayerStatsAbbreviations()
        {
            return new List<string>
            {
                "Games played", 
                "Minutes played", 
                "Points", 
                "Field goals", 
                "3 point field goals", 
                "Free throws", 
                "Offensive rebounds", 
                "Defensive rebounds", 
                "Rebounds", 
                "Assists", 
                "Steals", 
                "Blocks", 
                "Plus minus"
            };
        }

        /// <summary>
        /// Every stat column is centred. The list length has to stay at thirteen so it lines up
        /// with the headers.
        /// </summary>
        public static List<TextAlignment> GetPlayerStatsTextAlignment()
        {
            return new List<TextAlignment>
            {
                TextAlignment.Center,
                TextAlignment.Center,
                TextAlignment.Center,
                TextAlignment.Center,
                TextAlignment.Center,
                TextAlignment.Center,
                TextAlignment.Center,
                TextAlignment.Center,
                TextAlignment.Center,
                TextAlignment.Center,
                TextAlignment.Center,
                TextAlignment.Center,
                TextAlignment.Center
            };
        }

        /// <summary>
        /// Header i sorts column startIndex + i. The first twelve stats sort as floats, and the
        /// last (+/-) uses the plus-minus order.
        /// </summary>
        public static void SetPlayerStatsOrderBy(DataListView listview, int startIndex)
        {
            // Each AddHeaderClick pairs a sort action with the column it applies to, and both use
            // the same computed index. A table with two columns before the stats, such as the one
            // GetSkaterStatsListView builds, would pass startIndex 2, and the stat headers would
            // then sort columns 2 to 14.
            listview.AddHeaderClick(() =>
            {
                listview.OrderBy(Order.Float, GetOrderIndex(0, startIndex));
            }, GetOrderIndex(0, startIndex));
            listview.AddHeaderClick(() =>
            {
                listview.OrderBy(Order.Float, GetOrderIndex(1, startIndex));
            }, GetOrderIndex(1, startIndex));
            listview.AddHeaderClick(() =>
            {
                listview.OrderBy(Order.Float, GetOrderIndex(2, startIndex));
            }, GetOrderIndex(2, startIndex));
            listview.AddHeaderClick(() =>
            {
                listview.OrderBy(Order.Float, GetOrderIndex(3, startIndex));
            }, GetOrderIndex(3, startIndex));
            listview.AddHeaderClick(() =>
            {
                listview.OrderBy(Order.Float, GetOrderIndex(4, startIndex));
            }, GetOrderIndex(4, startIndex));
            listview.AddHeaderClick(() =>
            {
                listview.OrderBy(Order.Float, GetOrderIndex(5, startIndex));
            }, GetOrderIndex(5, startIndex));
            listview.AddHeaderClick(() =>
            {
                listview.OrderBy(Order.Float, GetOrderIndex(6, startIndex));
            }, GetOrderIndex(6, startIndex));
            listview.AddHeaderClick(() =>
            {
                listview.OrderBy(Order.Float, GetOrderIndex(7, startIndex));
            }, GetOrderIndex(7, startIndex));
            listview.AddHeaderClick(() =>
            {
                listview.OrderBy(Order.Float, GetOrderIndex(8, startIndex));
            }, GetOrderIndex(8, startIndex));
            listview.AddHeaderClick(() =>
            {
                listview.OrderBy(Order.Float, GetOrderIndex(9, startIndex));
            }, GetOrderIndex(9, startIndex));
            listview.AddHeaderClick(() =>
            {
                listview.OrderBy(Order.Float, GetOrderIndex(10, startIndex));
            }, GetOrderIndex(10, startIndex));
            listview.AddHeaderClick(() =>
            {
                listview.OrderBy(Order.Float, GetOrderIndex(11, startIndex));
            }, GetOrderIndex(11, startIndex));
            listview.AddHeaderClick(() =>
            {
                listview.OrderBy(Order.PlusMinus, GetOrderIndex(12, startIndex));
            }, GetOrderIndex(12, startIndex));
        }

        /// <summary>
        /// Adds the offset to the stat position. For example, stat 12 with start 2 gives column 14.
        /// </summary>
        private static int GetOrderIndex(int i, int start)
        {
            return start + i;
        }

        /// <summary>
        /// All thirteen stat columns use the DoubleStat width, read from Controller each time this
        /// runs.
        /// </summary>
        public static List<int> GetPlayerStatsWidth()
        {
            return new List<int>
            {
                Controller.GetListWidth(ListWidth.DoubleStat),
                Controller.GetListWidth(ListWidth.DoubleStat),
                Controller.GetListWidth(ListWidth.DoubleStat),
                Controller.GetListWidth(ListWidth.DoubleStat),
                Controller.GetListWidth(ListWidth.DoubleStat),
                Controller.GetListWidth(ListWidth.DoubleStat),
                Controller.GetListWidth(ListWidth.DoubleStat),
                Controller.GetListWidth(ListWidth.DoubleStat),
                Controller.GetListWidth(ListWidth.DoubleStat),
                Controller.GetListWidth(ListWidth.DoubleStat),
                Controller.GetListWidth(ListWidth.DoubleStat),
                Controller.GetListWidth(ListWidth.DoubleStat),
                Controller.GetListWidth(ListWidth.DoubleStat)
            };
        }

        /// <summary>
        /// When total is true, or no stats exist for the season, an empty PlayerStats is formatted
        /// instead.
        /// </summary>
        public static List<string> GetPlayerStatsStats(Athlete athlete, bool playoffs, LeagueId league, bool total, bool perGame)
        {
            PlayerStats ss = null;

            if (!total)
            {
                if (playoffs)
                {
                    // The as cast gives null if the stored object is not this PlayerStats type,
                    // and that case also falls back to empty stats below.
                    ss = athlete.ThisYearStatsPlayoffs(league) as PlayerStats;
                }
                else
                {
                    ss = athlete.ThisYearStats(league) as PlayerStats;
                }
            }

            if (ss == null)
            {
                ss = new PlayerStats();
            }
            
            return GetPlayerStatsStats(ss, perGame);
        }

        /// <summary>
        /// Both branches return 13 values in header order. Plus/minus uses the same formatted value
        /// in both.
        /// </summary>
        public static List<string> GetPlayerStatsStats(PlayerStats ss, bool perGame)
        {
            // The per-game branch uses the preformatted strings. The totals branch calls ToString
            // on each counter, so its format follows each property's type.
            if (perGame)
            {
                return new List<string>
                {
                    ss.GamePlayed.ToString(),
                        ss.FormattedMinutesPerGame,
                        ss.FormattedPointsPerGame,
                        ss.FormattedFieldGoalsPerGame,
                        ss.FormattedThreeFieldGoalsPerGame,
                        ss.FormattedFreeThrowsPerGame,
                        ss.FormattedOffensiveReboundsPerGame,
                        ss.FormattedDefensiveReboundsPerGame,
                        ss.FormattedReboundsPerGame,
                        ss.FormattedAssistsPerGame,
                        ss.FormattedStealsPerGame,
                        ss.FormattedBlocksPerGame,
                        ss.FormattedPlusMinus
                };
            }
            else
            {
                return new List<string>
                {
                    ss.GamePlayed.ToString(),
                        ss.Minutes.ToString(),
                        ss.Points.ToString(),
                        ss.FieldGoals.ToString(),
                        ss.ThreeFieldGoals.ToString(),
                        ss.FreeThrows.ToString(),
                        ss.OffensiveRebounds.ToString(),
                        ss.DefensiveRebounds.ToString(),
                        ss.Rebounds.ToString(),
                        ss.Assists.ToString(),
                        ss.Steals.ToString(),
                        ss.Blocks.ToString(),
                        ss.FormattedPlusMinus
                };
            }
        }

        /// <summary>
        /// Rows use per-game stats for the current season, with playoffsStats choosing the playoff
        /// set. The header colours default to the active team's secondary colour and white.
        /// </summary>
        public static DataListView GetSkaterStatsListView(List<Athlete> skaters, LeagueId league, bool showTeamLogo, bool playoffsStats, Color? headerBackgroundColor = null, Color? headerTextColor = null)
        {
            List<string[]> list = new List<string[]>();
            
            List<int> ids = new List<int>();

            var total = 0;
            foreach (var skater in skaters)
            {
                // Each row is the 1-based rank, the short name, and then the 13 per-game stats.
                // That makes 15 columns to match the header, widths and alignments below.
                list.Add(new[] {total+1+"", skater.ShortName}.AddRange(GetPlayerStatsStats(skater, playoffsStats, league, false, true)));
                ids.Add(skater.Id);
                total++;
            }
                
            // "#" and "NAME" come before the thirteen stat headers, which makes fifteen in all.
            // The widths, descriptions and alignments below are built the same way so every column
            // has one of each.
            string[] header = new[] {"#", "NAME"}.AddRange(GetPlayerStatsHeader());

            var listview = new DataListView(list, header, Controller.Theme.RowColor, Controller.Theme.AlternateRowColor);
            // The rank column uses the DoubleStat width and the name column uses the Name width.
            listview.Width = new[] {Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.Name)}.AddRange(GetPlayerStatsWidth());
            listview.HeaderBackgroundColor = headerBackgroundColor ?? Controller.GetSecondaryColor(SportLeague.Instance.ActiveTeam);
            listview.HeaderTextColor = headerTextColor ?? Color.White;
            // The ids follow the row order, so row n maps to skaters[n].
            listview.SetId(ids);
            listview.SetInformations(new[] {"Rank", "Name"}.AddRange(GetPlayerStatsAbbreviations()));
            listview.TextAlignment = new[] {TextAlignment.Center, TextAlignment.Start}.AddRange(GetPlayerStatsTextAlignment());

            return listview;
        }

        /// <summary>
        /// The work is queued with BeginInvokeOnMainThread, so it runs on the UI thread even when
        /// called from another thread. The scroll is not animated.
        /// </summary>
        public static void ScrollViewScroll(ScrollView scrollView, StackLayout content, float y)
        {
            Device.BeginInvokeOnMainThread( () =>
            {
                // The scroll moves 8 points per unit of y, opposite in sign. For example, ScrollY
                // 100 with y 5 gives 60. The result is floored at 0 and capped at the content
                // height minus the view height.
                scrollView.ScrollToAsync(scrollView.ScrollX, Math.Min(content.Height - scrollView.Height, Math.Max(0, scrollView.ScrollY - y*8)), false);
            });

        }

        /// <summary>
        /// Example: ScrollX 40 with x -10 gives 40 - 80 = -40, which is floored to 0. The vertical
        /// position is kept as it is.
        /// </summary>
        public static void ScrollViewScrollX(DataListView listview, StackLayout content, float x)
        {
            Device.BeginInvokeOnMainThread( () =>
            {
                // Horizontal scrolling moves 8 points per unit in the same direction as x, with
                // the same clamping.
                listview.ScrollView.ScrollToAsync(Math.Min(content.Width - listview.ScrollView.Width, Math.Max(0, listview.ScrollView.ScrollX+x*8)), listview.ScrollView.ScrollY, false);
            });

        }

        /// <summary>
        /// Same as the DataListView overload, but it scrolls a plain ScrollView directly.
        /// </summary>
        public static void ScrollViewScrollX(ScrollView scrollview, StackLayout content, float x)
        {
            Device.BeginInvokeOnMainThread( () =>
            {
                scrollview.ScrollToAsync(Math.Min(content.Width - scrollview.Width, Math.Max(0, scrollview.ScrollX+x*8)), scrollview.ScrollY, false);
            });

        }
        
        /// <summary>
        /// searchText and selectedFilter restore the panel's previous state. APPLY returns the new
        /// state to onApply and closes the popup.
        /// </summary>
        public static StackLayout GetCommunityRosterFilter(string searchText, int selectedFilter, Action<object[]> onApply)
        {
            var layout = new StackLayout {Orientation = StackOrientation.Vertical, Spacing = 15};
            layout.Padding = new Thickness(0, 0, 0, 15);
            
            var button = new CustomButton {Text = "APPLY", BackgroundColor = Controller.Theme.HLMRed};
            var clear = new CustomButton {Text = "CLEAR", BackgroundColor = Controller.Theme.HLMRed};
            var filterLayout = SetFilterTopButton(clear, button);

            layout.Children.Add(filterLayout);

            var labelStatus = GenerateFilterLabel("Type");
            layout.Children.Add(labelStatus);
            
            // The three type options are in a fixed order, because the callback receives the
            // selected index rather than the text.
            List<string> status = new List<string>();
            status.Add("All");
            status.Add("New");
            status.Add("Verified");

            var ddStatus = new DropDown(status, os =>
            {
                var optionsArray = (object[])os;
            });

            ddStatus.Build();
            // selectedFilter is an index into All, New and Verified (0–2).
            ddStatus.SetSelectedItem(status[selectedFilter]);

            layout.Children.Add(ddStatus);
            
            var labelSearch = GenerateFilterLabel("Search");
            layout.Children.Add(labelSearch);

            var search = new TextField();
            // The text is set before Build and becomes the field's starting value.
            search.Text = searchText;
            search.Build("");
            layout.Children.Add(search);


            button.OnClick = async () =>
            {
                // The callback gets the type index and the search text, in that order.
                onApply?.Invoke(new object[]{ddStatus.SelectedIndex, search.Text});
                await PopupNavigation.Instance.PopAsync();
            };

            clear.OnClick = async () =>
            {
                // CLEAR resets to "All" and empties the search, but does not call onApply or close
                // the popup.
                ddStatus.SetSelectedIndex(0);
                search.Text = "";
            };
            return layout;
        }

        #region Extension methods

        /// <summary>
        /// These helpers return a new array and leave the original unchanged.
        /// </summary>
        public static string[] AddRange(this string[] array, List<string> contents)
        {
            // Example: {"#", "NAME"} plus a list of thirteen headers gives an array of fifteen,
            // with the original items first.
            var list = array.ToList();
            list.AddRange(contents);
            return list.ToArray();
        }

        /// <summary>
        /// The same concatenation for alignment arrays, used to put the rank and name alignments in
        /// front of the stat alignments.
        /// </summary>
        public static TextAlignment[] AddRange(this TextAlignment[] array, List<TextAlignment> contents)
        {
            var list = array.ToList();
            list.AddRange(contents);
            return list.ToArray();
        }

        /// <summary>
        /// The same concatenation for int arrays, used to put the rank and name widths in front of
        /// the stat widths.
        /// </summary>
        public static int[] AddRange(this int[] array, List<int> contents)
        {
            var list = array.ToList();
            list.AddRange(contents);
            return list.ToArray();
        }

        #endregion
    }
}
