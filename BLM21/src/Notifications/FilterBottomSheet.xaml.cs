/*
 * A popup sheet that callers fill with filter controls (labelled dropdowns, a search field and
 * rows of selectable badges), each appended to the content layout in call order. Dropdowns and
 * badge rows are stored under their title string, so later calls can look them up, replace their
 * items or reset their selection by that same name. Apply runs the caller's OnApply callback and
 * then pops the page, while Clear only runs OnClear and leaves the sheet open.
 */
using BLM21.Control;
using BLM21.Renderer;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.Notifications
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterBottomSheet : PopupPage
    {
        private GameControllerArray GameControllerArray { get; set; }
        public Action OnClear { get; set; }
        public Action OnApply { get; set; }
        /// <summary>
        /// Names are not checked for uniqueness, so every lookup takes the first entry whose name
        /// matches.
        /// </summary>
        private List<(string, DropDown)> DropDowns { get; set; }
        private List<(string, List<Badge>)> Badges { get; set; }
        private TextField SearchBar { get; set; }
        private Color PrimaryColor { get; set; }

        public FilterBottomSheet(Color primaryColor)
        {
            PrimaryColor = primaryColor;

            GameControllerArray = new GameControllerArray();
            InitializeComponent();

            // The width is 90% of the screen width, capped at 600; for example, 400 gives 360,
            // while 1000 gives 900 and is clamped to 600.
            frame.WidthRequest = Math.Min(600, Convert.ToInt32(Controller.GetWidth() * 0.9f));

            frame.VerticalOptions = LayoutOptions.EndAndExpand;
            layout.Margin = 10;
            frame.Padding = new Thickness(0);
            frame.BackgroundColor = Controller.Theme.ItemColor;

            DropDowns = new List<(string, DropDown)>();
            Badges = new List<(string, List<Badge>)>();

            btnApply.BackgroundColor = primaryColor;
            btnApply.TextColor = Controller.GetTextColor(primaryColor);
            btnApply.OnClick = () =>
            {
                // The callback runs before the pop, while the sheet's controls are still on the
                // page for the caller to read.
                OnApply?.Invoke();
                PopupNavigation.Instance.PopAsync();
            };

            btnClear.BackgroundColor = primaryColor;
            btnClear.TextColor = Controller.GetTextColor(primaryColor);
            btnClear.OnClick = () =>
            {
                OnClear?.Invoke();
            };

            separator.BackgroundColor = Controller.Theme.SeparatorColor;
        }

        public void AddDropDown(string name, List<string> values, string selectedValue, Action<int> onValueChanged = null)
        {
            var lblTimeFrame = GenerateFilterLabel(name);

            var dropdownFrame = new DropDown(values, param =>
            {
                // The dropdown passes an object array whose first element is the chosen index,
                // which is forwarded as an int.
                onValueChanged?.Invoke((int)((object[])param)[0]);
            });

            dropdownFrame.Build();
            dropdownFrame.SetSelectedItem(selectedValue);

            content.Children.Add(lblTimeFrame);
            content.Children.Add(dropdownFrame);

            DropDowns.Add((name, dropdownFrame));
        }

        public void ReplaceDropDown(string name, List<string> values, string selectedValue)
        {
            // An unknown name makes GetDropDown return null, so this needs a name already
            // registered through AddDropDown.
            var dropdown = GetDropDown(name);
            dropdown.ItemsSource = values;
            dropdown.Build();
            dropdown.SetSelectedItem(selectedValue);

            // The entry is written back at the position of the first match, so the list order
            // stays the same.
            DropDowns[DropDowns.IndexOf(DropDowns.First(x => x.Item1 == name))] = (name, dropdown);
        }

        public void AddSearchBar()
        {
            var lblSearch = GenerateFilterLabel("Search");
            var txtSearch = new TextField();
            txtSearch.Build("");

            // Only one search field is tracked; a second call replaces this reference, while both
            // fields stay in the layout.
            SearchBar = txtSearch;

            content.Children.Add(lblSearch);
            content.Children.Add(txtSearch);
        }

        public void AddBadgeRow(string title, List<string> text, int selected = 0, List<int[]> grouping = null)
        {
            var badgeLayout = new WrapLayout();
            badgeLayout.HorizontalOptions = LayoutOptions.CenterAndExpand;

            var badgeList = new List<Badge>();

            foreach (var item in text)
            {
                var lblBadge = new Badge();
                lblBadge.SetTouchEnabled(PrimaryColor);
                lblBadge.CornerRadius = 12;
                lblBadge.FontSize = 13;
                lblBadge.SetPadding(new Thickness(10, 5));
                lblBadge.Text = item;

                badgeList.Add(lblBadge);

                badgeLayout.Children.Add(lblBadge);
            }

            for (int i = 0; i < badgeList.Count; i++)
            {
                // Copying the index gives each closure its own value instead of the shared loop
                // variable.
                var k = i;
                badgeList[k].AddTouch(SetBadgeActive(k, badgeList, grouping));
            }

            // The selected argument must be a valid index into text; an empty list leaves no badge
            // to activate.
            badgeList[selected].SetActive(true);

            var lblTitle = GenerateFilterLabel(title);

            content.Children.Add(lblTitle);
            content.Children.Add(badgeLayout);

            Badges.Add((title, badgeList));
        }

        private Label GenerateFilterLabel(string text)
        {
            return new Label()
            {
                FontSize = 13,
                Text = text,
                TextColor = Controller.Theme.LightTextColor,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
        }

        public DropDown GetDropDown(string id)
        {
            // For an unknown id, FirstOrDefault yields a default tuple, so this returns null.
            return DropDowns.FirstOrDefault(x => x.Item1 == id).Item2;
        }

        public void SetDropDownIndex(string id, int index)
        {
            GetDropDown(id).SetSelectedIndex(index);
        }

        public List<Badge> GetBadges(string id)
        {
            return Badges.FirstOrDefault(x => x.Item1 == id).Item2;
        }

        public TextField GetSearchBar()
        {
            return SearchBar;
        }

        public void ClearSearchBar()
        {
            // Requires AddSearchBar to have run first; otherwise SearchBar is null.
            SearchBar.Text = "";
        }

        /// <summary>
        /// Builds the touch handler for one badge: it finds the first group containing the tapped
        /// index and deactivates every badge outside that group. With groups [0,1] and [2], tapping
        /// 1 deactivates only badge 2. With no grouping, or no group containing the index, every
        /// badge is deactivated. The handler never activates anything.
        /// </summary>
        private Action SetBadgeActive(int currentIndex, List<Badge> badges, List<int[]> grouping)
        {
            return () =>
            {
                int[] groups = null;
                if (grouping != null)
                {
                    groups = grouping.FirstOrDefault(x => x.Contains(currentIndex));
                }

                for (int i = 0; i < badges.Count; i++)
                {
                    if (groups == null || !groups.Contains(i))
                    {
                        badges[i].SetInactive();
                    }
                }
            };
        }

        /// <summary>
        /// Deactivates the whole row and then reactivates one badge; id must name an existing row
        /// and keepActive must be in range.
        /// </summary>
        public void ClearBadge(string id, int keepActive)
        {
            var badges = GetBadges(id);

            foreach (var item in badges)
            {
                item.SetActive(false);
            }

            badges[keepActive].SetActive(true);
        }
    }
}
