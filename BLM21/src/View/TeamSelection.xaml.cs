/*
 * Shows a page for picking a team, either as a flat list or grouped under division headers, and
 * sends the pick on according to Mode: to a Settings page, to a second TeamSelection built around
 * an expansion team, or to a draft-order screen. Constructor() rebuilds the whole list from Teams.
 * GetItem adds one GameControllerArray row per team, in the order the rows are drawn, so taps and
 * controller presses both reach OnTeamClick. With edit mode on, two picks swap their division and
 * conference and the list is rebuilt; otherwise OnClick decides what happens. BuildQuickList swaps
 * a listed team for an unlisted one, and the fantasy draft methods show an order the user can
 * rearrange before it goes to Settings.
 */
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Notifications;
using BLM21.Renderer;
using BLM21.Visual;
using LegacyCore.Model;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeamSelection : HLMPage
    {
        /// <summary>
        /// Set only by the expansion constructor: the copy of team 55 that carries the passed
        /// team's identity, handed to Settings by the START CAREER button.
        /// </summary>
        private LegacyTeam ExpansionTeam { get; set; }
        /// <summary>
        /// Teams shown by the page, in display order; swaps and replacements change this list and
        /// its team objects in place before each rebuild.
        /// </summary>
        private List<LegacyTeam> Teams { get; set; }
        /// <summary>
        /// Teams picked in edit mode; reaching two triggers a swap and clears the list, so it holds
        /// at most one between clicks.
        /// </summary>
        private List<LegacyTeam> ActiveTeams { get; set; }
        private List<Grid> Layouts { get; set; }
        /// <summary>
        /// 1 gives a flat list whose pick opens the expansion constructor; 3 is set by that
        /// constructor; 0 and 2 show divisions and lead to Settings or the draft order.
        /// </summary>
        private int Mode { get; set; }
        /// <summary>
        /// When true, clicks pick teams for a division swap instead of selecting a team.
        /// </summary>
        private bool EditMode { get; set; }

        /// <summary>
        /// Render runs before the fields are set, and Constructor() needs Mode, Teams and the empty
        /// lists, so the order here matters.
        /// </summary>
        public TeamSelection(int mode) : base(false)
        {
            this.InitializeComponent();
            this.Render();

            Mode = mode;
            ActiveTeams = new List<LegacyTeam>();
            Layouts = new List<Grid>();

            SportLeague.Instance.LoadTeams();

            // Example: custom teams "B" and "A" plus team 55 are sorted by CityName, then Id, into
            // A, B and team 55 at its city's place.
            if (Mode == 1)
            {
                Teams = SportLeague.Instance.CustomTeamList.ToList();
                // First throws if TeamList has no team with Id 55.
                Teams.Add(SportLeague.Instance.TeamList.First(x => x.Id == 55));

                Teams = Teams.OrderBy(x => x.CityName).ThenBy(x => x.Id).ToList();
            }
            else
            {
                // ToList makes a new list but keeps the same team objects, so later division swaps
                // also change SportLeague's entries.
                Teams = SportLeague.Instance.TeamList.Where(x => x.Id != 55).OrderBy(x => x.CityName).ThenBy(x => x.Id).ToList();
            }

            Constructor();
            Controller.App.SetContentWidth(xLayout, 0);
        }

        /// <summary>
        /// Builds the division-configuration page: team 55's slot takes the identity of the given
        /// team, while its Id, division and conference stay those of team 55.
        /// </summary>
        public TeamSelection(LegacyTeam team) : base(false)
        {
            this.InitializeComponent();
            this.Render();
            SportLeague.Instance.LoadTeams();

            Title = "Division Configuration";
            Controller.SetTitle(Title);

            ExpansionTeam = team;
            Mode = 3;

            ActiveTeams = new List<LegacyTeam>();
            Layouts = new List<Grid>();

            Teams = SportLeague.Instance.TeamList.OrderBy(x => x.CityName).ThenBy(x => x.Id).ToList();

            // The entry is replaced by a Copy before editing, so the assignments below go to the
            // new object and not to the one taken from TeamList.
            int index = Teams.IndexOf(Teams.First(x => x.Id == 55));
            Teams[index] = Teams[index].Copy();
            Teams[index].City = team.City;
            Teams[index].Name = team.Name;
            Teams[index].ShortCity = team.ShortCity;
            Teams[index].PrimaryColor = team.PrimaryColor;
            Teams[index].SecondaryColor = team.SecondaryColor;
            Teams[index].ComplementaryColor = team.ComplementaryColor;
            Teams[index].LogoId = team.LogoId;
            Teams[index].Jersey = team.Jersey;

            // Points at the copy that now sits in Teams, so the team given to Settings is the same
            // object that division swaps change.
            ExpansionTeam = Teams[index];

            Constructor();
            Controller.App.SetContentWidth(xLayout, 0);
        }

        /// <summary>
        /// Rebuilds every row from Teams and Mode; called at start and after each swap or
        /// replacement.
        /// </summary>
        private void Constructor()
        {
            // Clearing all three first stops controller rows and grids from piling up across
            // rebuilds, which would put controller rows out of step with the drawn rows.
            GameControllerArray.ClearRows();
            xLayout.Children.Clear();
            Layouts.Clear();

            if (Mode != 1)
            {
                if (Mode == 3)
                {
                    StackLayout listLayout = new StackLayout()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Padding = 5,
                    };

                    CustomButton btn = new CustomButton()
                    {
                        Padding = 5,
                        Text = "START CAREER",
                        BackgroundColor = Theme.HLMRed,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        OnClick = delegate
                        {
                            Controller.Push(new Settings(ExpansionTeam, Teams, true), false);
                        }
                    };

                    listLayout.Children.Add(btn);
                    xLayout.Children.Add(listLayout);

                    // Edit mode is forced on here, and the switch is not shown in this mode.
                    EditMode = true;
                    GameControllerArray.AddRow(new List<IGameController>() { btn });
                }

                StackLayout layout = new StackLayout() { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, Padding = 5, BackgroundColor = Theme.ItemColor };
                CustomLabel l = new CustomLabel() { Text = "Edit division configuration", TextColor = Theme.MainTextColor, FontSize = 14, VerticalOptions = LayoutOptions.Center };

                // Starting from EditMode keeps the switch in step with the mode after a rebuild.
                Switch switchLocation = new Switch { HorizontalOptions = LayoutOptions.EndAndExpand, IsToggled = EditMode };
                switchLocation.OnColor = Color.Green;
                switchLocation.ThumbColor = Color.White;

                switchLocation.Toggled += delegate
                {
                    EditMode = !EditMode;
                };

                // Clicking the label flips the switch, and its Toggled handler then flips
                // EditMode.
                l.OnClick = delegate
                {
                    switchLocation.IsToggled = !switchLocation.IsToggled;
                };

                layout.Children.Add(l);

                GameControllerArray.AddRow(new List<IGameController>() { l });
                if (Mode != 3)
                {
                    layout.Children.Add(switchLocation);
                }
                xLayout.Children.Add(layout);

                // Teams are grouped under the divisions of Leagues[0] only; a team whose Division
                // matches none of them is not drawn.
                foreach (LegacyDivision division in SportLeague.Instance.Leagues[0].Divisions.OrderBy(x => x.ConferenceId).ThenBy(x => x.Name))
                {
                    Block block = new Block
                    {
                        Text = division.Name
                    };

                    xLayout.Children.Add(block);

                    foreach (LegacyTeam team in Teams.Where(x => x.Division == division.Id))
                    {
                        Grid grid = GetItem(team);
                        Layouts.Add(grid);
                        xLayout.Children.Add(grid);
                    }
                }
            }
            else
            {
                foreach (LegacyTeam team in Teams)
                {
                    Grid grid = GetItem(team);
                    Layouts.Add(grid);
                    xLayout.Children.Add(grid);
                }
            }

            GameControllerArray.ScrollView = sv;
            // Row 0 is the START CAREER button in mode 3, the edit label in modes 0 and 2, and the
            // first team in mode 1.
            GameControllerArray.SetActive(0, 0);
            LeftThumbStick = delegate (float x, float y)
            {
                LayoutFactory.ScrollViewScroll(sv, xLayout, y);
            };
        }

        /// <summary>
        /// Builds one team row as a 1:5 grid of logo cell and name cell, and registers its
        /// controller row, so call order sets controller order.
        /// </summary>
        private Grid GetItem(LegacyTeam team)
        {
            Grid g = new Grid() { ColumnSpacing = 0 };
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });

            // Dark theme: logo cell in team color and name cell in ItemColor; light theme: logo
            // cell white and name cell in team color.
            Color layoutColor = Theme.IsDarkTheme ? Theme.ItemColor : Controller.GetPrimaryColor(team);
            // Color the name cell takes while the team is picked in edit mode.
            Color selectedColor = Theme.IsDarkTheme ? Theme.SeparatorColor : Color.White;

            StackLayout layoutLine1 = new StackLayout();
            layoutLine1.Orientation = StackOrientation.Horizontal;
            layoutLine1.Spacing = 0;
            layoutLine1.Padding = new Thickness(5);

            if (Theme.IsDarkTheme)
            {
                layoutLine1.BackgroundColor = Controller.GetPrimaryColor(team);
            }
            else
            {
                layoutLine1.BackgroundColor = Color.White;
            }

            Image img = new Image
            {
                HeightRequest = 40,
                WidthRequest = 40,
                Source = Controller.GetTeamLogo(team, ImageSize.Medium, false),
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            StackLayout stackText = new StackLayout();
            stackText.Orientation = StackOrientation.Horizontal;
            stackText.Spacing = 0;
            stackText.BackgroundColor = layoutColor;

            Label nameLabel = new Label
            {
                Margin = new Thickness(5),
                FontSize = 25,
                TextColor = Color.White,
                Text = team.CityName.ToUpper(),
                FontAttributes = FontAttributes.Bold | FontAttributes.Italic,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            layoutLine1.Children.Add(img);
            stackText.Children.Add(nameLabel);

            g.Children.Add(layoutLine1, 0, 0);
            g.Children.Add(stackText, 1, 0);

            TapGestureRecognizer tgr = new TapGestureRecognizer();
            tgr.Tapped += delegate
            {
                OnTeamClick(layoutColor, selectedColor, team, stackText);
            };
            g.GestureRecognizers.Add(tgr);

            // The first two callbacks set the highlight and restore layoutColor, the third runs
            // the same click as a tap, and the fourth does nothing.
            GenericGameController gc = new GenericGameController(
                () => { stackText.BackgroundColor = Theme.DrawerSelectedColor; },
                () => { stackText.BackgroundColor = layoutColor; },
                () => { OnTeamClick(layoutColor, selectedColor, team, stackText); },
                () => { }
            );

            GameControllerArray.AddRow(new List<IGameController>() { gc });
            return g;
        }

        /// <summary>
        /// Nothing is awaited, so the whole method runs at once on the calling thread.
        /// </summary>
        private async void OnTeamClick(Color layoutColor, Color selectedColor, LegacyTeam team, StackLayout stackText)
        {
            Color C1 = layoutColor;
            Color C2 = selectedColor;
            if (EditMode)
            {
                // A second click on a picked team unpicks it and restores its color.
                if (ActiveTeams.Contains(team))
                {
                    ActiveTeams.Remove(team);
                    stackText.BackgroundColor = C1;
                }
                else
                {
                    ActiveTeams.Add(team);
                    stackText.BackgroundColor = C2;
                }

                // Example: A in conference 1, division 3 and B in conference 2, division 5 end as
                // A 2/5 and B 1/3; the rebuild then draws each under its new header.
                if (ActiveTeams.Count == 2)
                {
                    int[] r = new int[] { ActiveTeams[0].Conference, ActiveTeams[0].Division };

                    ActiveTeams[0].Division = ActiveTeams[1].Division;
                    ActiveTeams[0].Conference = ActiveTeams[1].Conference;

                    ActiveTeams[1].Division = r[1];
                    ActiveTeams[1].Conference = r[0];

                    ActiveTeams.Clear();

                    // Rebuilding also clears every pick highlight, which matches the emptied
                    // ActiveTeams.
                    Constructor();
                }
            }
            else
            {
                OnClick(team);
            }
        }

        /// <summary>
        /// Acts on a team pick outside edit mode; mode 3 does nothing here.
        /// </summary>
        public void OnClick(LegacyTeam team)
        {
            if (Mode != 3)
            {
                // Teams leaves out team 55 in modes 0 and 2, so the sum is larger whenever
                // TeamList holds team 55 or a custom team exists. Example: 32 league teams
                // including 55 and no custom teams give 32 > 31, so the popup shows.
                if (SportLeague.Instance.TeamList.Count + SportLeague.Instance.CustomTeamList.Count > Teams.Count && Mode != 1)
                {
                    List<CustomButton> buttons = LayoutFactory.GetButtons(new List<string>() { "START CAREER", "REPLACE", "CANCEL" }, new List<bool>() { false, false, true });
                    buttons[0].OnClick = delegate
                    {
                        // Each button closes the popup before acting.
                        PopupNavigation.Instance.PopAsync(true);
                        if (Mode == 0)
                        {
                            Controller.Push(new Settings(team, Teams, false), false);
                        }
                        else if (Mode == 2)
                        {
                            FantasyDraftTeamOrder(Teams, team);
                        }
                    };

                    buttons[1].OnClick = delegate
                    {
                        PopupNavigation.Instance.PopAsync(true);
                        // REPLACE opens a list of unlisted teams that can take this team's place.
                        BuildQuickList(team, false);
                    };

                    buttons[2].OnClick = delegate
                    {
                        PopupNavigation.Instance.PopAsync(true);
                    };

                    Controller.PushNotification(new Alert(team, team.City, $"What would you like to do?", buttons, true, true));
                }
                else
                {
                    if (Mode == 0)
                    {
                        Controller.Push(new Settings(team, Teams, false), false);
                    }
                    else if (Mode == 1)
                    {
                        // Mode 1 opens this page again in expansion form around the chosen custom
                        // team.
                        Controller.Push(new TeamSelection(team), false);
                    }
                    else if (Mode == 2)
                    {
                        FantasyDraftTeamOrder(Teams, team);
                    }
                }
            }
        }

        /// <summary>
        /// Page and scroll view both use the theme content color.
        /// </summary>
        public override void SetColors()
        {
            xLayout.BackgroundColor = Theme.ContentColor;
            sv.BackgroundColor = Theme.ContentColor;
        }

        public override void SetText()
        {
            Title = "Team Selection";
            Controller.SetTitle(Title);
        }

        public override void SetImages()
        {
            
        }

        public override void SetGestures()
        {

        }

        public override void SetToolbar()
        {
            
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Set on every appearance, after the base handler runs.
            Controller.SetToolbarColor(Theme.HLMRed);
        }

        /// <summary>
        /// Shows a popup of league and custom teams not already in Teams; picking one takes the
        /// replaced team's conference, division and slot, then the page is rebuilt.
        /// </summary>
        private void BuildQuickList(LegacyTeam toReplace, bool minor = false)
        {
            // Shared by the Press handler so only the first press acts; later presses on this
            // popup are ignored.
            bool canPress = true;
            List<string[]> rows = new List<string[]>();
            List<string[]> images = new List<string[]>();
            List<int> ids = new List<int>();
            int count = 0;
            
            List<LegacyTeam> teamList = SportLeague.Instance.TeamList.ToList();
            foreach (LegacyTeam customTeam in SportLeague.Instance.CustomTeamList)
            {
                teamList.Add(customTeam);
            }

            // Drops any team whose Id is already in Teams, so a team cannot appear twice.
            teamList.RemoveAll(x => Teams.Count(y => y.Id == x.Id) > 0);

            foreach (LegacyTeam team in teamList.OrderBy(x => x.City))
            {
                // The first cell holds the row's index in ids; it is hidden by its zero width and
                // read back by Press.
                rows.Add(new string[] { count.ToString(), "", team.CityName });
                images.Add(new string[] { "", "", Controller.GetTeamLogo(team, ImageSize.Small, false) });
                ids.Add(team.Id);
                count++;
            }

            string[] headers = new string[] { "", "", "NAME" };
            DataListView lv = new DataListView(rows, headers, Controller.Theme.RowColor, Controller.Theme.AlternateRowColor, ListViewCachingStrategy.RecycleElement);
            lv.Width = new int[] { 0, 10, Controller.GetListWidth(ListWidth.Name) };
            lv.HeaderTextColor = Color.White;
            lv.AddImages(images);
            lv.SetId(ids);
            lv.SetIsBounceEnabled(false);
            lv.TextAlignment = new TextAlignment[] { TextAlignment.Center, TextAlignment.Start, TextAlignment.Start };
            lv.Press = delegate (object o)
            {
                if (canPress)
                {
                    canPress = false;
                    // Parses the hidden index and maps it through the ids list to the team Id.
                    int num = Convert.ToInt32(((IOnClick)o).Text);
                    int id = lv.GetId(num);
                    LegacyTeam team = SportLeague.Instance.GetTeamAndCustom(id);
                    // The new team takes the replaced team's division and conference, so the
                    // rebuild draws it under the same header.
                    team.Conference = toReplace.Conference;
                    team.Division = toReplace.Division;
                    // IndexOf finds the replaced team's slot, so the new team keeps its position
                    // in the list.
                    Teams[Teams.IndexOf(toReplace)] = team;
                    Constructor();
                    PopupNavigation.Instance.PopAsync(true);
                }
            };
            lv.Build();

            QuickList ql = new QuickList();
            ql.SetHeader(Theme.HLMRed, "Replace With");
            ql.SetDataListView(lv);
            ql.SetDismissable(true);
            Controller.PushNotification(ql);
        }

        /// <summary>
        /// Sorts the teams into a draft order, shows it in a new view with RANDOMISE above and
        /// CONTINUE below, and passes the final order and the earlier one to Settings.
        /// </summary>
        private void FantasyDraftTeamOrder(List<LegacyTeam> teams, LegacyTeam userTeam)
        {
            Controller.SetTitle(Title);

            // Snapshot of the order before the draft sort, passed to Settings next to the final
            // order.
            List<LegacyTeam> orderBefore = teams.ToList();

            //Sort for draft order.
            teams = teams.OrderByDescending(x => x.Random).ToList();

            #region LAYOUT
            StackLayout layout = new StackLayout() { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, Spacing = 0 };
            StackLayout buttonLayout = new StackLayout() { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.End, Padding = 5 };
            StackLayout buttonLayout2 = new StackLayout() { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Start, Padding = 5 };

            CustomButton btn = new CustomButton()
            {
                Text = "CONTINUE",
                BackgroundColor = Theme.HLMRed
            };
            btn.TextColor = Controller.GetTextColor(btn.BackgroundColor);

            CustomButton btn2 = new CustomButton()
            {
                Text = "RANDOMISE",
                BackgroundColor = Theme.HLMRed,
                TextColor = Controller.GetTextColor(btn.BackgroundColor)
            };

            buttonLayout.Children.Add(btn);
            buttonLayout2.Children.Add(btn2);
            layout.Children.Add(buttonLayout2);
            layout.Children.Add(buttonLayout);
            // The layout holds both button rows, and the list is later inserted between them.
            GenericView view = new GenericView("Draft Order", layout, false);
            #endregion

            BuildFantasyDraftOrderListView(teams, userTeam, layout, 0, btn, btn2, view);

            btn.OnClick = delegate
            {
                // Reads the captured teams variable, so it gets the latest RANDOMISE order and
                // every swap made in the list.
                Controller.Push(new Settings(userTeam, teams, orderBefore), false);
            };

            btn2.OnClick = delegate
            {
                // Re-sorts by Random and rebuilds the list in place; reassigning teams also
                // updates what CONTINUE sends.
                teams = teams.OrderByDescending(x => x.Random).ToList();
                BuildFantasyDraftOrderListView(teams, userTeam, layout, 0, btn, btn2, view);
            };

            view.Build();
            Controller.Push(view, true);
        }

        /// <summary>
        /// Draws the draft order and lets two taps swap positions; each swap rebuilds the list from
        /// the same teams list and puts it back into the layout.
        /// </summary>
        private DataListView BuildFantasyDraftOrderListView(List<LegacyTeam> teams, LegacyTeam userTeam, StackLayout layout, int scrollTo, CustomButton btn, CustomButton btn2, GenericView gv)
        {
            // Kept per build, so a rebuilt list starts with nothing picked.
            LegacyTeam selectedOne = null;
            LegacyTeam selectedTwo = null;

            List<string[]> rows = new List<string[]>();
            List<string[]> images = new List<string[]>();
            List<int> ids = new List<int>();
            string[] headers = new string[] { " #", "TEAM" };
            List<FontAttributes[]> fontAttributes = new List<FontAttributes[]>();
            int count = 1;

            foreach (LegacyTeam team in teams)
            {
                // Row numbers start at 1 and are parsed back in Press, so the leading space must
                // still parse.
                rows.Add(new string[] { " " + count.ToString(), " " + team.CityName });
                ids.Add(team.Id);
                images.Add(new string[] { "", Controller.GetTeamLogo(team, ImageSize.Small, false) });
                // The user's team is shown in bold on every column.
                fontAttributes.Add(LayoutFactory.GenerateFontAttributeArray(headers.Length, team.Id == userTeam.Id ? FontAttributes.Bold : FontAttributes.None));
                count++;
            }

            #region LIST
            DataListView listview = new DataListView(rows, headers, Theme.RowColor, Theme.AlternateRowColor, ListViewCachingStrategy.RecycleElement);
            listview.Width = new int[] { Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.Name) * 2 };
            listview.TextAlignment = new TextAlignment[headers.Length];
            listview.AddImages(images);
            listview.FontAttributes = fontAttributes;
            listview.SelectedBackgroundColor = Theme.HLMRed;
            listview.SetId(ids);

            listview.Press = delegate (object o)
            {
                // Subtracts 1 to turn the 1-based row number into an index in ids and teams.
                int num = Convert.ToInt32(((IOnClick)o).Text) - 1;
                int id = listview.GetId(num);
                LegacyTeam team = SportLeague.Instance.GetTeam(id);
                // Tapping a picked team again unpicks it.
                if (selectedOne != null && selectedOne.Id == team.Id)
                {
                    selectedOne = null;
                    listview.UnSelect(num);
                    listview.Refresh();
                }
                else if (selectedTwo != null && selectedTwo.Id == team.Id)
                {
                    selectedTwo = null;
                    listview.UnSelect(num);
                    listview.Refresh();
                }
                else 
                {
                    if (selectedOne == null)
                    {
                        selectedOne = team;
                        listview.AddSelect(num);
                        listview.Refresh();
                    }
                    else if (selectedTwo == null)
                    {
                        selectedTwo = team;
                        listview.AddSelect(num);
                        listview.Refresh();
                    }
                }

                // Example: tapping row 3 then row 7 swaps teams[2] and teams[6], and the rebuild
                // scrolls to index 6, where the first team now sits.
                if (selectedOne != null && selectedTwo != null)
                {
                    int idx1 = teams.IndexOf(selectedOne);
                    int idx2 = teams.IndexOf(selectedTwo);

                    teams[idx1] = selectedTwo;
                    teams[idx2] = selectedOne;

                    BuildFantasyDraftOrderListView(teams, userTeam, layout, idx2, btn, btn2, gv);
                }
            };

            listview.Build();
            // Centers the rebuilt list on the given row, so after a swap the view stays where the
            // user tapped.
            listview.ScrollTo(listview.RowItems[scrollTo], ScrollToPosition.Center, false);
            #endregion

            #region HANDLER/LAYOUT
            // The first build finds two children; later builds find three and remove the old list
            // at index 1 before inserting the new one.
            if (layout.Children.Count == 3)
            {
                layout.Children.RemoveAt(1);
            }

            layout.Children.Insert(1, listview);

            // A fresh controller array each build, ordered RANDOMISE, list, CONTINUE to match the
            // screen.
            GameControllerArray gca = new GameControllerArray();
            gca.AddRow(new List<IGameController>() { btn2 });
            gca.AddListview(listview, false);
            gca.SetForceListViewScroll(listview);       
            gca.AddRow(new List<IGameController>() { btn });          
            
            gv.SetGameController(gca);
            #endregion

            return listview;
        }
    }
}
