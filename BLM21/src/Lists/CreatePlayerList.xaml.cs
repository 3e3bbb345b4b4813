/*
 * Shows the league's custom-created players and rookies in a sortable table, with a button for
 * creating new ones. SetList rebuilds the whole table from SportLeague.Instance.CustomPlayer and
 * CustomRookie, recording each row's id, potential view, header sort handler and controller
 * navigation. Tapping a row opens a popup to edit, delete or cancel. Edit and create push a
 * CreatePlayer page that is handed SetList, and delete calls SetList itself, so the table is
 * refreshed after each change.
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
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Controller = BLM21.Control.Controller;

namespace BLM21.Lists
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreatePlayerList : HLMPage
    {
        /// <summary>
        /// Replaced on every SetList call; the tap handler reads ids from whichever list is
        /// current.
        /// </summary>
        private DataListView Listview { get; set; }

        public CreatePlayerList() : base(false)
        {
            InitializeComponent();
            Render();
            
            SetList();
            
            // The bottom inset adds the app's bottom margin to the base 10, so a BottomMargin of
            // 20 gives 30.
            btnCreate.Margin = new Thickness(10, 10, 10, 10 + Controller.App.BottomMargin);
        }

        private void SetList()
        {
            // Clearing first stops a refresh from stacking a second list under the old one.
            listContainer.Children.Clear();
            
            List<string[]> data = new List<string[]>();
            List<int> ids = new List<int>();
            
            // The header count sets the column count used below; the blank first column holds the
            // row index.
            string[] headers = {"", "NAME", "AGE", "POS", "OVR", "TYPE", "POTENTIAL", "CONTRACT"};

            List<PotentialView[]> potentials = new List<PotentialView[]>();
            
            // The counter keeps running across both loops, so indexes stay unique: three players
            // then two rookies get 0 to 4.
            int ctr = 0;
            foreach (Athlete player in SportLeague.Instance.CustomPlayer)
            {
                // The first cell is the row index, not the player id. The contract shows "$0M"
                // when it is missing or expired.
                data.Add(new[]
                {
                    ctr.ToString(),
                    " " + player.ShortName,
                    player.Age.ToString(),
                    player.GetShortPositionString(),
                    player.Overall.ToString(),
                    player.GetShortPlayerTypeString(),
                    player.Potential.ToString(),
                    player.Contract != null && !player.Contract.IsExpired() ? player.Contract.Short() : "$0M"
                });
                
                // The array is sized to the column count, and only slot 6 is filled, matching the
                // POTENTIAL column.
                PotentialView[] temp = LayoutFactory.GeneratePotentialViewArray(headers.Length);
                temp[6] = new PotentialView(player);
                potentials.Add(temp);
                // Ids are added in the same order as the rows, so a row index maps back to its
                // player id.
                ids.Add(player.Id);
                ++ctr;
            }
            
            // Rookies are appended after all players, using the same cell layout.
            foreach (LegacyRookie rookie in SportLeague.Instance.CustomRookie)
            {
                data.Add(new[]
                {
                    ctr.ToString(),
                    " " + rookie.ShortName,
                    rookie.Age.ToString(),
                    rookie.GetShortPositionString(),
                    rookie.Overall.ToString(),
                    rookie.GetShortPlayerTypeString(),
                    rookie.Potential.ToString(),
                    rookie.Contract != null && !rookie.Contract.IsExpired() ? rookie.Contract.Short() : "$0M"
                });
                
                PotentialView[] temp = LayoutFactory.GeneratePotentialViewArray(headers.Length);
                temp[6] = new PotentialView(rookie);
                potentials.Add(temp);
                ids.Add(rookie.Id);
                ++ctr;
            }
            
            Listview = new DataListView(data, 
                headers, Theme.RowColor, Theme.AlternateRowColor, ListViewCachingStrategy.RecycleElement);

            // A width of 0 hides the index column, which is kept only for id lookup.
            Listview.Width = new[] {0, 
                Controller.GetListWidth(ListWidth.Name), Controller.GetListWidth(ListWidth.DoubleStat), 
                Controller.GetListWidth(ListWidth.Position), Controller.GetListWidth(ListWidth.DoubleStat),  
                Controller.GetListWidth(ListWidth.TripleStat), Controller.GetListWidth(ListWidth.Potential), 
                Controller.GetListWidth(ListWidth.Contract)};
            
            Listview.TextAlignment = new[]
            {
                TextAlignment.Center, 
                TextAlignment.Start, 
                TextAlignment.Center,
                TextAlignment.Center,
                TextAlignment.Center,
                TextAlignment.Center,
                TextAlignment.Center,
                TextAlignment.Center
            };
            
            // Ids, potential views and the tap handler are all set before Build and before the
            // list is added to the container.
            Listview.SetId(ids);
            Listview.AddPotential(potentials);
            Listview.Press = ListView_ItemTapped;
            Listview.Build();
            listContainer.Children.Add(Listview);
            
            // Each header sorts by its own column index; column 0 has no handler, so the hidden
            // index column is never sorted.
            Listview.AddHeaderClick(() =>
            {
                Listview.OrderBy(Order.ShortName, 1);
            }, 1);
            
            Listview.AddHeaderClick(() =>
            {
                Listview.OrderBy(Order.Number, 2);
            }, 2);
            
            Listview.AddHeaderClick(() =>
            {
                Listview.OrderBy(Order.Text, 3);
            }, 3);
            
            Listview.AddHeaderClick(() =>
            {
                Listview.OrderBy(Order.Number, 4);
            }, 4);
            
            Listview.AddHeaderClick(() =>
            {
                Listview.OrderBy(Order.Text, 5);
            }, 5);
            
            Listview.AddHeaderClick(() =>
            {
                Listview.OrderBy(Order.Potential, 6);
            }, 6);
            
            Listview.AddHeaderClick(() =>
            {
                Listview.OrderBy(Order.SalaryYear, 7);
            }, 7);

            // The list is registered first and the create button row second, and the active
            // position starts at row 0, column 0.
            GameControllerArray.AddListview(Listview, false);
            GameControllerArray.SetForceListViewScroll(Listview);
            GameControllerArray.AddRow(new List<IGameController>{btnCreate});
            
            GameControllerArray.SetActive(0, 0);
        }

        private async void ListView_ItemTapped(object o)
        {
            int playerId;
            Athlete p;
            
            // The tapped item's text is the hidden index from column 0; GetId turns it back into
            // the stored player id.
            playerId = Convert.ToInt32(((IOnClick) o).Text);
            int id = Listview.GetId(playerId);
            p = SportLeague.Instance.GetCustomPlayer(id);

            List<CustomButton> btns =
                LayoutFactory.GetButtons(new List<string> {"EDIT", "DELETE", "CANCEL"}, new List<bool> {false, false, true});
            
            btns[0].Clicked += async (s, e2) =>
            {
                // The editor gets SetList as its callback so the table reflects the edit; the
                // popup is closed after the push.
                Controller.Push(new CreatePlayer(p, SetList, false), false);
                await PopupNavigation.Instance.PopAsync();
            };
            btns[1].Clicked += async (s, e2) =>
            {
                // An id found in the rookie list is deleted as a rookie; any other id is removed
                // as a custom player. Both paths also delete from the active roster.
                if (SportLeague.Instance.CustomRookie.Count(x => x.Id == p.Id) > 0)
                {
                    SportLeague.Instance.CustomRookie.RemoveAll(x => x.Id == p.Id);
                    SportLeague.Instance.ActiveRoster.DeleteRookie(p.Id);
                }
                else
                {
                    SportLeague.Instance.CustomPlayer.RemoveAll(x => x.Id == p.Id);
                    SportLeague.Instance.ActiveRoster.DeletePlayer(p.Id);
                }
                // The table is rebuilt before the popup closes, so the deleted row is already
                // gone.
                SetList();
                
                await PopupNavigation.Instance.PopAsync();
                await PopupNavigation.Instance.PushAsync(new Notification("Player deleted", NotificationType.Success));
            };
            btns[2].Clicked += async (s, e2) =>
            {
                await PopupNavigation.Instance.PopAsync();
            };
            
            // Every button handler pops this alert, so it never stays open after a choice.
            await PopupNavigation.Instance.PushAsync(new Alert(null, "What would you like to do?", "", btns));
        }

        public override void SetColors()
        {
            btnCreate.BackgroundColor = Controller.Theme.HLMRed;
            btnCreate.TextColor = Color.White;

            stk.BackgroundColor = Theme.ContentColor;
        }

        private void SetTitle()
        {
            // Called from SetText, which keeps the page title and the controller's title the same.
            Title = "Created Players";
            
            Controller.SetTitle(Title);
        }

        public override void SetImages()
        {
        }

        public override void SetGestures()
        {
            btnCreate.OnClick = BtnCreate_Clicked;
        }

        private void BtnCreate_Clicked()
        {
            // The new-player page gets SetList so that a created player shows up when control
            // returns here.
            Controller.Push(new CreatePlayer(SetList, false), true);
        }

        public override void SetToolbar()
        {
        }

        public override void SetText()
        {
            btnCreate.Text = "CREATE A PLAYER";
            
            SetTitle();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
