/*
 * Lists teams in a scrollable table and opens an editor for the tapped team or for a new one.
 * SetList gathers major teams, then minor and custom teams depending on IsFromGame and the game
 * config. It builds a DataListView whose first column holds each row's index, then rebuilds the
 * controller navigation. Tapping a row maps that index back to a team id; custom teams get an
 * edit, delete or cancel prompt, while others open the editor directly. Every editor receives
 * SetList as a callback, and deletions call it too, so the table is rebuilt afterwards.
 */
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Renderer;
using BLM21.View;
using BLM21.Visual;
using LegacyCore.Model;
using LegacyCore.Utils;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.View {

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateTeam : HLMPage {
        /// <summary>
        /// Replaced with a new instance by every SetList call; tap handling and GetId read
        /// whichever instance is current.
        /// </summary>
        DataListView Listview { get; set; }
        /// <summary>
        /// Row index of the last tap, kept so a rebuilt list scrolls back to it.
        /// </summary>
        int ClickedRow { get; set; }
        /// <summary>
        /// When true, custom teams are excluded, minor teams depend on the game config, and the
        /// create button is hidden.
        /// </summary>
        bool IsFromGame { get; set; }
        public CreateTeam(bool isFromGame = false) : base(false) {
            this.InitializeComponent ();
            Render();
            // Must be set before SetList, which reads it to choose the team sources.
            IsFromGame = isFromGame;
            ClickedRow = 0;
            SetList();            
            if (IsFromGame) {
                btnCreate.IsVisible = false;
            }

            SetGameController();
            
        }
        /// <summary>
        /// Rebuilds gamepad navigation with the list as the first row and the create button as the
        /// second, starting focus at row 0, column 0.
        /// </summary>
        void SetGameController() {
            GameControllerArray.ClearRows();
            GameControllerArray.AddListview(Listview, false);
            GameControllerArray.AddRow(new List<IGameController>() { btnCreate });
            GameControllerArray.SetForceListViewScroll(Listview);
            GameControllerArray.SetActive(0, 0);
            
        }
        void SetList() {
            listContainer.Children.Clear();
            List<string[]> data = new List<string[]>();
            List<string[]> images = new List<string[]>();
            List<int> idList = new List<int>();

            string[] headers = new string[5] { "", "", "TEAM", "ABV", "LEAGUE" };
            int currentRow = 0;
            List<LegacyTeam> teams = new List<LegacyTeam>();
            // Major teams come first and each group is sorted by city on its own, so the combined
            // list is not sorted as a whole.
            foreach(LegacyTeam team in SportLeague.Instance.TeamList.OrderBy(x => x.City)) {
                teams.Add(team);
            }
            if (IsFromGame == false) {
                foreach (LegacyTeam team in SportLeague.Instance.MinorTeamList.OrderBy(x => x.City))
                {
                    teams.Add(team);
                }
                foreach (LegacyTeam team in SportLeague.Instance.CustomTeamList.OrderBy(x => x.City))
                {
                    teams.Add(team);
                }
            } else
            {
                if (SportLeague.Instance.GameConfig.MinorLeague) {
                    foreach (LegacyTeam team in SportLeague.Instance.MinorTeamList.OrderBy(x => x.City))
                    {
                        teams.Add(team);
                    }
                }
            }
            // Teams in the International league are left out of the table.
            foreach (LegacyTeam current in teams.Where(x => x.LeagueId != LeagueId.International))
            {
                // The default abbreviation is that of the first league; custom teams show "Custom"
                // instead.
                string abv = SportLeague.Instance.Leagues[0].Abbreviation;
                if (current.LeagueId == LeagueId.International)
                {
                    abv = SportLeague.Instance.Leagues[1].Abbreviation;
                }
                else if (current.LeagueId == LeagueId.Custom)
                {
                    abv = "Custom";
                }
                images.Add(new string[5] { "", "", Controller.GetTeamLogo(current, ImageSize.Small, false), "", "" });
                // Column 0 holds the row index as text; ListView_ItemTapped parses it and reads
                // the id at that position in idList, e.g. the third row carries "2" and maps to
                // idList[2].
                data.Add(new string[5] { currentRow.ToString(), "", current.City + " " + current.Name, current.ShortCity, abv });
                idList.Add(current.Id);
                currentRow += 1;
            }
            Listview = new DataListView(data, headers, Theme.RowColor, Theme.AlternateRowColor, ListViewCachingStrategy.RecycleElement);
            Listview.Width = new int[5] { 0, 10, Controller.GetListWidth(ListWidth.Name), Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.Six) };
            Listview.TextAlignment = new TextAlignment[5] { TextAlignment.Center, TextAlignment.Center, TextAlignment.Start, TextAlignment.Center, TextAlignment.Center };
            Listview.SetId(idList);
            Listview.AddImages(images);
            Listview.Press = new Action<object>(ListView_ItemTapped);
            Listview.Build();
            if (ClickedRow == -1)
            {
                Listview.ScrollTo(Listview.RowItems[data.Count - 1], ScrollToPosition.End, false);
            }
            else
            {
                // Clamps to the last row, since a deletion can shrink the list below the saved
                // index: with ClickedRow 10 and 8 rows it scrolls to row 7.
                Listview.ScrollTo(Listview.RowItems[Math.Min(ClickedRow, data.Count - 1)], ScrollToPosition.Start, false);
            }
            listContainer.Children.Add(Listview);
            SetGameController();
        }
        private async void ListView_ItemTapped(object o) {
            // The tapped element's text is the row index written into column 0 by SetList.
            int row = Convert.ToInt32(((IOnClick)o).Text);
            ClickedRow = row;
            int id = Listview.GetId(row);
            SportLeague.Instance.GetEditedPlayer(id);
            LegacyTeam teamSearch = SportLeague.Instance.GetTeam(id);
            // The custom list is searched as a fallback when GetTeam returns null; an id found in
            // neither is ignored.
            if (teamSearch == null) {
                teamSearch = SportLeague.Instance.CustomTeamList.FirstOrDefault(x => x.Id == id);
            }
            if (teamSearch != null) {
                if (teamSearch.LeagueId == LeagueId.Custom) {
                    List<CustomButton> buttons = LayoutFactory.GetButtons(new List<string>() { "EDIT", "DELETE", "CANCEL" }, new List<bool> { false, false, true });

                    // Each handler closes the current popup before acting, so the editor or
                    // confirmation opens on a cleared popup stack.
                    buttons[0].OnClick += delegate {
                        PopupNavigation.Instance.PopAsync();
                        Controller.Push(new TeamEditor(teamSearch, new Action(SetList), IsFromGame));
                    };
                    buttons[1].OnClick += delegate {
                        PopupNavigation.Instance.PopAsync();
                        List<CustomButton> optionButtons = LayoutFactory.GetButtons(new List<string>() { "YES", "NO" }, new List<bool> { false, true });
                        optionButtons[0].OnClick += delegate {
                            PopupNavigation.Instance.PopAsync();
                            // The team is removed from the active roster and from the custom list,
                            // then the table is rebuilt without it.
                            SportLeague.Instance.ActiveRoster.DeleteTeam(teamSearch.Id);
                            SportLeague.Instance.CustomTeamList.Remove(teamSearch);
                            SetList();
                        };
                        optionButtons[1].OnClick += delegate {
                            PopupNavigation.Instance.PopAsync();
                        };
                        Controller.PushNotification(new Notifications.Alert(teamSearch, teamSearch.CityName, "Are you sure?", optionButtons));
                    };
                    buttons[2].OnClick += delegate {
                        PopupNavigation.Instance.PopAsync();
                    };
                    Controller.PushNotification(new Notifications.Alert(teamSearch, teamSearch.CityName, "What would you like to do?", buttons, preventDefault: true));
                } else {
                    Controller.Push(new TeamEditor(teamSearch, new Action(SetList), IsFromGame));
                }
            }
        }
        public override void SetColors() {
            btnCreate.BackgroundColor = Controller.Theme.HLMRed;
            btnCreate.TextColor = Color.White;
            stk.BackgroundColor = Theme.ContentColor;
        }
        void SetTitle() {
            Title = "Teams";
            Controller.SetTitle(Title);
        }
        public override void SetImages() {
            
        }
        public override void SetGestures() {
            btnCreate.OnClick = new Action(BtnCreate_Clicked);
        }
        void BtnCreate_Clicked() {
            // No team is passed; SetList is the callback, so the table rebuilds after the editor
            // finishes.
            Controller.Push(new TeamEditor(new Action(SetList)));
        }
        public override void SetToolbar() {
            
        }
        public override void SetText() {
            SetTitle();
        }
        protected override void OnAppearing() {
            base.OnAppearing();
        }
    }
}
