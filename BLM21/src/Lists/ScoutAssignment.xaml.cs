/*
 * Lets the user pick a region for one scout and choose which draft-eligible rookies from that
 * region the scout should follow. The constructor fills a country picker, picks a starting region
 * and builds the rookie list. Changing the picker rebuilds the list and drops the current picks.
 * Taps toggle rookie ids in Selected, limited by MAX_SCOUT_PROSPECT and refused for rookies
 * already listed by another of the user's scouts. The assign button writes the region and picks
 * back to the scout, runs the update callback and closes the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Notifications;
using BLM21.Renderer;
using BLM21.View;
using BLM21.Visual;
using LegacyCore.Model;
using LegacyCore.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace BLM21.Lists
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScoutAssignment : HLMPage
    {
        private DataListView Listview { get; set; }
        private Country Region { get; set; }
        /// <summary>
        /// Ids of rookies picked for this scout; it starts as a copy of the scout's prospects, so
        /// edits only reach the scout when the assignment is saved.
        /// </summary>
        private List<int> Selected { get; set; }
        /// <summary>
        /// Ids of rookies in the current region that another of the user's scouts already follows;
        /// SetList rebuilds it for each region.
        /// </summary>
        private List<int> AlreadyScouted { get; set; }
        private LegacyScout Scout { get; set; }
        private Action Update { get; set; }
        /// <summary>
        /// Kept in the same order as the picker items, so picker.SelectedIndex indexes this list
        /// directly.
        /// </summary>
        private List<Country> CountryArray { get; set; }
        public ScoutAssignment(LegacyScout scout, Action update) : base(false)
        {
            Update = update;
            Scout = scout;
            InitializeComponent();
            Render();
            CountryArray = SportLeague.Instance.GetMainScoutGenerationCountries();
            var countries = new string[CountryArray.Count];

            for (var i = 0; i < countries.Length; i++)
                countries[i] = CountryArray[i].GetFullName();
                
            picker.ItemsSource = countries;
            // ToList makes a new list, so toggling rows here does not change Scout.Prospect.
            Selected = Scout.Prospect.ToList();
            // With no saved region, the scout's nationality is used if it has room under the
            // per-region scout limit and appears exactly once in the picker list; otherwise USA is
            // used. If the nationality region is full, the first region in the scout's familiarity
            // order that still has room is used. If no region has room, this loop assigns nothing.
            if (!Scout.AssignementRegion.HasValue)
            {
                if (UserTeam.NbScout(Scout.Nationality) < SportLeague.Instance.MAX_SCOUT_REGION)
                {
                    if (CountryArray.Count(x => x == Scout.Nationality) == 1)
                        Region = Scout.Nationality;
                    else
                        Region = Country.USA;
                }
                else
                {
                    foreach (var c in Scout.GetOrderedRegionFamiliarity())
                    {
                        if (UserTeam.NbScout(c) < SportLeague.Instance.MAX_SCOUT_REGION)
                        {
                            Region = c;
                            break;
                        }
                    }
                }
            }
            else
            {
                Region = Scout.AssignementRegion.Value;
            }
            // IndexOf gives -1 when Region is not in CountryArray, which leaves the picker with no
            // selection.
            picker.SelectedIndex = CountryArray.IndexOf(Region);
            SetSelectedText();
            SetBadge();
            SetTitle();
            SetList();
            country.Source = Controller.GetFlag(Region, ImageSize.Medium);
            picker.Unfocused += Picker_Unfocused;
        }
        private void SetGameController()
        {
            // Gamepad mapping: Y opens the region picker, X long-clicks the focused row, the
            // trigger clicks the focused secondary label, and the left stick scrolls the list
            // sideways.
            GameControllerArray.ScrollView = Listview.ScrollView;
            GameControllerArray.AddListview(Listview, true);
            ButtonY = () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    picker.IsEnabled = true;
                    picker.Focus();
                });
            };
            ButtonX = () =>
            {
                var temp = GameControllerArray.Get();
                // The exact type check matches only RowItem itself, not types derived from it.
                if (temp != null && temp.GetType() == typeof(RowItem))
                    ((RowItem)temp).OnLongClick();
            };
            Trigger = left =>
            {
                var temp = GameControllerArray.SecondaryGet();
                if (temp != null && temp.GetType() == typeof(CustomLabel))
                    ((CustomLabel)temp).OnClick();
            };
            LeftThumbStick = (x, y) => LayoutFactory.ScrollViewScrollX(Listview, listContainer, x);
            GameControllerArray.AddRow(new List<IGameController>
            {
                btnAssign
            });
        }
        private void SetList()
        {
            AlreadyScouted = new List<int>();
            // First pass: for each rookie in this region who is eligible this year, record the
            // rookie if any other scout of the user already lists the rookie's id.
            foreach (LegacyRookie rookie in SportLeague.Instance.RookieList.Where(x => x.DraftEligibility == SportLeague.Instance.Year)
                .OrderByDescending(x => x.PointScout).Where(x => x.PlayingCountry == Region).ToList())
            {
                foreach (LegacyScout scout in UserTeam.ScoutList.Where(x => x.Id != Scout.Id))
                {
                    if (scout.Id != Scout.Id && scout.Prospect.Contains(rookie.Id))
                    {
                        AlreadyScouted.Add(rookie.Id);
                        break;
                    }
                }
            }
            listContainer.Children.Clear();
            var temp = new List<string[]>();
            var tempId = new List<int>();
            var header = new[] { "#", "NAME", "POS", "PROJ" };
            var count = 0;
            var selectedIndex = new List<int>();
            var alreadyScoutedIndex = new List<int>();
            var colorList = new List<Color>();

            // Second pass uses the same filter and order as the first, so row position count,
            // tempId[count] and colorList[count] all refer to the same rookie.
            foreach (LegacyRookie rookie in SportLeague.Instance.RookieList.Where(x => x.PlayingCountry == Region && x.DraftEligibility == SportLeague.Instance.Year).OrderByDescending(x => x.PointScout))
            {
                var c = count % 2 == 0 ? Theme.RowColor : Theme.AlternateRowColor;
                // A rookie who is both selected and already scouted is treated as selected and
                // keeps the normal alternating row color.
                if (Selected.Contains(rookie.Id))
                    selectedIndex.Add(count);
                else if (AlreadyScouted.Contains(rookie.Id))
                {
                    alreadyScoutedIndex.Add(count);
                    c = Color.LightGray;
                }
                // The "#" column holds count + 1. The tap handlers parse it back to an index; for
                // example, the third row shows "3", which maps to index 2 and tempId[2].
                temp.Add(new[]
                {
                    ( count + 1 ).ToString(),
                    $"{rookie.FirstName} {rookie.LastName}",
                    rookie.GetShortPositionString(),
                    rookie.DraftClass.ToString()
                });
                tempId.Add(rookie.Id);
                colorList.Add(c);
                count++;
            }
            Listview = new DataListView(temp, header, Theme.RowColor, Theme.AlternateRowColor, ListViewCachingStrategy.RecycleElement)
            {
                Width = new[]
                {
                    Controller.GetListWidth(ListWidth.DoubleStat),
                    Controller.GetListWidth(ListWidth.Name),
                    Controller.GetListWidth(ListWidth.Position),
                    Controller.GetListWidth(ListWidth.TripleStat)
                },
                TextAlignment = new[]
                {
                    TextAlignment.Center,
                    TextAlignment.Start,
                    TextAlignment.Center,
                    TextAlignment.Center
                }
            };
            Listview.SetId(tempId);
            // This per-row color list replaces the plain alternating colors, so already-scouted
            // rows show light gray.
            Listview.UnselectedBackgroundColor = colorList;
            Listview.Press = ListView_ItemTapped;
            Listview.LongPress = LongPress;
            Listview.Build();
            listContainer.Children.Add(Listview);
            // Rows are marked selected only after Build, once the rows exist.
            foreach (var t in selectedIndex)
                Listview.Select(t);
            // Runs after every rebuild, so the gamepad hooks point at the new Listview.
            SetGameController();
        }
        private void LongPress(object o)
        {
            // Clicked items expose the "#" column text, so subtracting 1 gives the row index used
            // by GetId.
            var selected = Convert.ToInt32(((IOnClick)o).Text) - 1;
            var rookie = SportLeague.Instance.GetRookie(Listview.GetId(selected));
            Controller.Push(new RookieCard(rookie), true);
        }
        private async void ListView_ItemTapped(object o)
        {
            var selected = Convert.ToInt32(((IOnClick)o).Text) - 1;
            var playerId = Listview.GetId(selected);

            // A selected rookie is removed without any other check; an unselected one must pass
            // the already-scouted check and the limit check before it is added.
            if (Selected.Contains(playerId))
            {
                Selected.Remove(playerId);
                Listview.Select(selected, true);
                Listview.Refresh();
            }
            else
            {
                if (AlreadyScouted.Contains(playerId))
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Notification("This prospect is already scouted", NotificationType.Error));
                else
                {
                    // With a limit of 5 and 5 already picked, a sixth tap shows the error popup
                    // and leaves the list unchanged.
                    if (Selected.Count < SportLeague.Instance.MAX_SCOUT_PROSPECT)
                    {
                        Selected.Add(playerId);
                        Listview.Select(selected, true);
                        Listview.Refresh();
                    }
                    else
                        await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Notification("You have reached the maximum amount of prospects", NotificationType.Error));
                }
            }
            // The counter is refreshed even when a pick is refused.
            SetSelectedText();
        }
        private void SetSelectedText()
        {
            // Shows picks against the limit, for example "3/5".
            lblCount.Text = Selected.Count.ToString() + "/" + SportLeague.Instance.MAX_SCOUT_PROSPECT;
        }
        private void SetBadge()
        {
            // Finds Region's position in the scout's Region array, turns that entry into the enum
            // shown on the badge, and colors the badge by that value.
            var objPos = Scout.GetRegionEnum(Scout.Region[Scout.GetRegionIndex(Region)]);
            countryBadge.BackgroundColor = Controller.GetColor(objPos);
            countryBadge.TextColor = Color.White;
            countryBadge.Text = objPos.ToString();
        }
        public override void SetColors()
        {
            btnAssign.BackgroundColor = Controller.GetPrimaryColor(UserTeam);
            btnAssign.TextColor = Color.White;
            stk.BackgroundColor = Controller.Theme.ContentColor;
        }
        public override void SetText()
        {
            SetTitle();
            btnAssign.Text = "SET ASSIGNMENT";
        }
        private void SetTitle()
        {
            var criteria = Region;
            Title = criteria.GetFullName();
            Controller.SetTitle(Title);
        }
        public override void SetImages()
        {
        }
        public override void SetGestures()
        {
            btnAssign.OnClick = BtnAssign_Clicked;
            var recognizer = new TapGestureRecognizer();
            // Opens the region picker on a tap of the filter area, the same action as the gamepad
            // Y button.
            recognizer.Tapped += async (sender, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    picker.IsEnabled = true;
                    picker.Focus();
                });
            };
            filter.GestureRecognizers.Add(recognizer);
        }
        private void Picker_Unfocused(object sender, FocusEventArgs e)
        {
            var selectedIndex = picker.SelectedIndex;
            // Nothing happens for -1 (no selection) or for the region already shown, so picks
            // survive when the picker is reopened without a change.
            if (selectedIndex >= 0 && CountryArray[selectedIndex] != Region)
            {
                Region = CountryArray[selectedIndex];
                // Picks belong to the old region's rookies, so they are cleared before the list is
                // rebuilt for the new region.
                Selected.Clear();
                SetSelectedText();
                SetBadge();
                SetTitle();
                SetList();
                country.Source = Controller.GetFlag(Region, ImageSize.Medium);
            }
        }
        private async void BtnAssign_Clicked()
        {
            // The region is saved before the prospect list. The update callback runs before the
            // page is popped, and the success popup is shown after the pop.
            Scout.SetAssignement(Region, 24, true);
            Scout.SetProspectList(Selected);
            Update();
            Controller.Pop();
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Notification("Prospects updated", NotificationType.Success));
        }
        public override void SetToolbar()
        {
        }
    }
}
