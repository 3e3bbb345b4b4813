/*
 * Shows the league's draft history grouped by decade. The constructor works out the range of
 * decades from the draft list, fills the picker with them and builds cards for the latest decade.
 * Each card lists up to five picks from one draft year, and tapping the card or its button opens
 * the full list for that year. Game controller rows are rebuilt with the cards: the decade badge
 * is row 0 and each card adds a row, so SetGameController must run before Build. Tapping the badge
 * or pressing a trigger opens the picker.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

using BLM21.Renderer;
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Visual;

using LegacyCore.Model;
using Device = Xamarin.Forms.Device;

namespace BLM21.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DraftHistory : HLMPage
    {
        /// <summary>
        /// First year of the decade being shown, for example 2010.
        /// </summary>
        public int SelectedDecade { get; set; }
        /// <summary>
        /// Picker items, so picker.SelectedIndex indexes straight into this list.
        /// </summary>
        private List<int> Decades { get; set; }

        public DraftHistory() : base(true)
        {
            InitializeComponent();
            Render();

            Decades = new List<int>();
            // With no drafts both bounds stay 2020, so only that one decade is offered and no
            // cards are built.
            var min = 2020;
            var max = 2020;
            if (SportLeague.Instance.DraftItemList.Count != 0)
            {
                // Integer division floors a year to its decade, for example 2017 / 10 * 10 = 2010.
                min = SportLeague.Instance.DraftItemList.Min(x => x.Year) / 10 * 10;
                // The latest year is floored the same way, so drafts from 1997 to 2023 give the
                // decades 1990, 2000, 2010 and 2020.
                max = SportLeague.Instance.DraftItemList.OrderByDescending(x => x.Year).First().Year / 10 * 10;
            }
            // Runs before Build so that the badge row comes before the card rows.
            SetGameController();

            if (SportLeague.Instance.DraftItemList.Count() > 0)
            {
                for (int i = min; i <= max; i += 10)
                    Decades.Add(i);
                picker.ItemsSource = Decades;
                // The page opens on the most recent decade.
                Build(max);
            }
            else
            {
                Decades.Add(min);
                picker.ItemsSource = Decades;
            }
        }

        private void SetGameController()
        {
            GameControllerArray.ClearRows();

            ButtonX = () =>
            {
                var control = GameControllerArray.Get();
                // Compares exact runtime types, so only these two control types respond to the X
                // button.
                if (control != null && control.GetType() == typeof(JerseyItem))
                    (control as JerseyItem).OnLongPress();
                else if (control != null && control.GetType() == typeof(GenericGameController))
                    (control as GenericGameController).OnLongPress();
            };

            // Either trigger opens the picker, because the left flag is not used.
            Trigger = (bool left) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    picker.IsEnabled = true;
                    picker.Focus();
                });
            };

            LeftThumbStick = (x, y) =>
            {
                // The left stick's vertical axis scrolls the page.
                LayoutFactory.ScrollViewScroll(xLayout, svstk, y);
            };
            GameControllerArray.ScrollView = xLayout;
            GameControllerArray.AddRow(new List<IGameController> { badgeDecade });
            GameControllerArray.SetActive(0, 0);
        }

        private void Build(int decade)
        {
            SelectedDecade = decade;
            badgeDecade.Text = SelectedDecade.ToString();
            // Only the visual cards are cleared here; their controller rows are reset by
            // SetGameController before Build is called.
            draftContainer.Children.Clear();

            // Covers the decade's start year through start + 9, newest first, so decade 2010 shows
            // 2010 to 2019.
            foreach (var draft in SportLeague.Instance.DraftItemList.Where(x => x.Year >= SelectedDecade && x.Year < SelectedDecade + 10).OrderByDescending(x => x.Year))
            {
                var card = new SimpleCardItem();
                card.DescVisible = false;
                card.Title = draft.Year.ToString() + " Draft";
                card.TitlePosition = TextAlignment.Center;
                card.ButtonVisible = true;

                var count = 1;
                // info[0] is used as a player id and info[1] as a team id.
                foreach (var info in draft.Info.Take(5))
                {
                    LegacyRetired retired = null;
                    var athlete = SportLeague.Instance.GetPlayer(info[0]);
                    // A player who is not found among active players shows "R" instead of an
                    // overall rating and is looked up in the retired list.
                    var overall = athlete == null ? "R" : athlete.Overall.ToString();
                    if (athlete == null)
                        retired = SportLeague.Instance.RetiredList.FirstOrDefault(x => x.Id == info[0]);

                    // A pick found in neither list is skipped, but count still advances so each
                    // shown number keeps its pick position.
                    if (retired != null || athlete != null)
                    {
                        var name = athlete == null ? retired.Firstname + " " + retired.Lastname : athlete.FirstName + " " + athlete.LastName;
                        card.AddItem(count.ToString(), Controller.GetTeamLogo(SportLeague.Instance.GetTeam(info[1]), ImageSize.Small, false), name + " (" + overall + ")");
                    }
                    count++;
                }

                // The button and the card click both push the same full list for this draft year.
                card.GetButton().Clicked += (sender, e) => Controller.Push(new Lists.DraftHistoryList(draft.Year), true);
                draftContainer.Children.Add(card);
                
                card.OnClick = () =>
                {
                    Controller.Push(new Lists.DraftHistoryList(draft.Year), true);
                };
                // Each card becomes its own controller row below the badge.
                GameControllerArray.AddRow(new List<IGameController> { card });
            }
        }

        #region Method
        public override void SetColors()
        {
            xLayout.BackgroundColor = Theme.ContentColor;
        }

        public override void SetText()
        {
            Title = "Draft History";
            Controller.SetTitle(Title);
        }

        public override void SetImages()
        {

        }

        public override void SetGestures()
        {
            var tapBadge = new TapGestureRecognizer();
            tapBadge.Tapped += (object sender, EventArgs e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    picker.IsEnabled = true;
                    picker.Focus();
                });
            };
            badgeDecade.GestureRecognizers.Add(tapBadge);

            // The chosen decade is applied when the picker loses focus, not on each selection
            // change.
            picker.Unfocused += Picker_Unfocused;
        }

        private void Picker_Unfocused(object sender, FocusEventArgs e)
        {
            var index = picker.SelectedIndex;
            // An index of -1 means nothing was chosen, so the current cards stay.
            if (index >= 0)
            {
                // Rows are reset before rebuilding so the old cards' controller rows do not
                // remain.
                SetGameController();
                Build(Decades[index]);
            }
        }

        public override void SetToolbar()
        {
        }
        #endregion
    }
}
