/*
 * Shows the athletes on the shared league watchlist as a sortable table, one row per athlete with
 * name, team, age, position, overall and a potential cell. Constructor rebuilds the whole table
 * from SportLeague.Instance.WatchList each time it runs, and shows a placeholder and hides the
 * clear button when the list is empty. Taps and long presses read a row's hidden index back into
 * an athlete id and open a card for an active, rookie or retired athlete. SetGameController binds
 * controller input to the list and must run again after each rebuild, because each rebuild
 * replaces Listview.
 */
#pragma warning disable RECS0108 // Warns about static fields in generic types
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BLM21.Renderer;
using BLM21.Enumerable;
using BLM21.Control;
using BLM21.Visual;
using LegacyCore.Model;

namespace BLM21.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Watchlist : HLMPage
    {
        /// <summary>
        /// Null until Constructor finds at least one watched athlete, and replaced by a new
        /// instance on every rebuild.
        /// </summary>
        private DataListView Listview { get; set; }

        public Watchlist() : base(true)
        {
            // InitializeComponent runs first so that listContainer and btnClear exist before
            // Constructor fills and toggles them.
            InitializeComponent();
            Render();
            Constructor();
            SetGameController();
        }

        private void SetGameController()
        {

            GameControllerArray.AddRow(new List<IGameController> { btnClear });
            // Constructor hides btnClear when the watchlist is empty, so in that case the list
            // bindings below are skipped and a Listview that was never built is not used.
            if (btnClear.IsVisible)
            {
                GameControllerArray.SetActive(btnClear);
                GameControllerArray.ScrollView = Listview.ScrollView;
                GameControllerArray.AddListview(Listview, true);
                // The X button acts only when the current selection's exact runtime type is
                // RowItem, so subclasses are ignored; it then fires that row's long-click.
                ButtonX = () =>
                {
                    IGameController row = GameControllerArray.Get();
                    if (row != null && row.GetType() == typeof(RowItem))
                    {
                        (row as RowItem).OnLongClick();
                    }
                };
                // The left argument is not used; the trigger clicks the secondary selection only
                // when its exact type is CustomLabel.
                Trigger = (left) =>
                {
                    IGameController row = GameControllerArray.SecondaryGet();
                    if (row != null && row.GetType() == typeof(CustomLabel))
                    {
                        (row as CustomLabel).OnClick();
                    }
                };

                // Only the horizontal stick value is used, to scroll the table sideways inside
                // listContainer; y is ignored.
                LeftThumbStick = (x, y) =>
                {
                    LayoutFactory.ScrollViewScrollX(Listview, listContainer, x);
                };
            }
        }

        private void Constructor()
        {
            // Clears earlier content so a rebuild, such as the one after clearing, doesn't stack a
            // second table or placeholder.
            listContainer.Children.Clear();

            if (SportLeague.Instance.WatchList.Count == 0)
            {
                LayoutFactory.GetNothingYet(listContainer, "Nothing yet!");
                btnClear.IsVisible = false;
                GameControllerArray.ClearActive();
                return;
            }
            // These lists run in parallel: index n in each one belongs to the nth watched athlete
            // and the nth table row.
            List<string[]> source = new List<string[]>();
            List<string[]> imageArray = new List<string[]>();
            List<int> ids = new List<int>();
            List<Color[]> badgeArray = new List<Color[]>();
            List<FontAttributes[]> fontArray = new List<FontAttributes[]>();
            List<Color[]> colorArray = new List<Color[]>();
            // There are seven columns, and every per-row array below is sized to names.Length to
            // match; column 0 holds the row index and column 6 holds potential.
            string[] names = new string[] { "", "NAME", "TEAM", "AGE", "POS", "OVR", "POTENTIAL" };
            List<PotentialView[]> potentialArray = new List<PotentialView[]>();
            // The index stored in column 0 is later parsed back by the tap handlers and passed to
            // Listview.GetId to find the athlete id.
            int i = 0;
            foreach (Athlete player in SportLeague.Instance.WatchList)
            {
                LegacyTeam team = player.GetTeam();
                bool rookie = false;
                // The team cell is the team's ShortCity if the athlete has a team, empty for a
                // rookie without one, "FA" if GetPlayer(id, false) finds the athlete, and
                // otherwise stays "R".
                string shortCity = "R";
                if (team != null)
                {
                    shortCity = team.ShortCity;
                }
                else if (player is LegacyRookie)
                {
                    shortCity = "";
                    rookie = true;
                }
                else if (SportLeague.Instance.GetPlayer(player.Id, false) != null)
                {
                    shortCity = "FA";
                }
                // A rookie gets a blank overall. The potential text is always empty because a
                // PotentialView draws that column.
                string[] row = {
                    i.ToString(),
                    " " + player.ShortName,
                    shortCity,
                    player.Age.ToString(),
                    player.GetShortPositionString(),
                    (rookie) ? "" : player.Overall.ToString(),
                    ""
                };
                ids.Add(player.Id);
                source.Add(row);

                // Only the team column (index 2) gets an image, the team logo at small size.
                string[] images = {
                    "",
                    "",
                    Controller.GetTeamLogo(player.GetTeam(), ImageSize.Small, false),
                    "",
                    "",
                    "",
                    ""
                };
                imageArray.Add(images);

                Color[] defaultBadge = LayoutFactory.GenerateColorArray(names.Length);
                PotentialView[] potentialStyle = LayoutFactory.GeneratePotentialViewArray(names.Length);
                // Rookies keep the default entry from GeneratePotentialViewArray; only other
                // athletes get a PotentialView built from their data.
                if (!rookie)
                {
                    potentialStyle[6] = new PotentialView(player);
                }

                potentialArray.Add(potentialStyle);

                FontAttributes[] fontStyle;
                Color[] colorStyle;
                fontStyle = LayoutFactory.GenerateFontAttributeArray(names.Length, FontAttributes.None);
                colorStyle = LayoutFactory.GenerateTextColorArray(names.Length);
                // The potential column is bold for every row; its colour comes from motivation,
                // except for rookies, who keep the default colour.
                fontStyle[6] = FontAttributes.Bold;

                if (!rookie)
                {
                    colorStyle[6] = Controller.GetColor(player.Motivation);
                }

                fontArray.Add(fontStyle);
                colorArray.Add(colorStyle);
                badgeArray.Add(defaultBadge);
                i++;
            }

            if (source.Count > 0)
            {
                Listview = new DataListView(source, names, Theme.RowColor, Theme.AlternateRowColor, ListViewCachingStrategy.RecycleElement);
                // Column 0 has width 0, so the index column stays hidden while still holding each
                // row's number for the tap handlers.
                Listview.Width = new int[] { 0, Controller.GetListWidth(ListWidth.Name), Controller.GetListWidth(ListWidth.TripleStat), Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.Position), Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.Potential) };
                Listview.TextAlignment = new TextAlignment[] { TextAlignment.Center, TextAlignment.Start, TextAlignment.Start, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center };
                Listview.SetId(ids);
                Listview.AddImages(imageArray);

                // DetailedList picks one styling path: badges when set, otherwise the per-cell
                // text colours and fonts; the other arrays are built but not applied.
                if (SportLeague.Instance.GameConfig.DetailedList)
                {
                    Listview.AddBadge(badgeArray);
                }
                else
                {
                    Listview.TextColor = colorArray;
                    Listview.FontAttributes = fontArray;
                }

                Listview.AddPotential(potentialArray);

                Listview.LongPress = LongPress;
                Listview.Press = ListView_ItemTapped;


                Listview.SetInformations(new List<string> { "", "Name", "Team", "Age", "Position", "Overall", "Potential" });
                // Build runs after all data and styles are set, and the header clicks are attached
                // only after the table is built and added.
                Listview.Build();
                listContainer.Children.Add(Listview);

                // Headers 1 to 6 each sort by their own column with a comparison mode suited to
                // its content (name, text, number or potential); column 0 gets no header click.
                Listview.AddHeaderClick(() =>
                {
                    Listview.OrderBy(Order.ShortName, 1);
                }, 1);

                Listview.AddHeaderClick(() =>
                {
                    Listview.OrderBy(Order.Text, 2);
                }, 2);

                Listview.AddHeaderClick(() =>
                {
                    Listview.OrderBy(Order.Number, 3);
                }, 3);

                Listview.AddHeaderClick(() =>
                {
                    Listview.OrderBy(Order.Text, 4);
                }, 4);

                Listview.AddHeaderClick(() =>
                {
                    Listview.OrderBy(Order.Number, 5);
                }, 5);

                Listview.AddHeaderClick(() =>
                {
                    Listview.OrderBy(Order.Potential, 6);
                }, 6);
            }
            // Rebinds controller input so it points at the newly built Listview, or at no list
            // when the watchlist is empty.
            SetGameController();
        }

        /// <summary>
        /// Finds the athlete in this order: an active athlete opens a RookieCard or a PlayerCard;
        /// failing that, a retired entry with the same id is loaded from the save file by year and
        /// id. If either lookup fails, an error notification is shown.
        /// </summary>
        private void ListView_ItemTapped(object o)
        {
            // The clicked item's Text is the hidden column-0 index, which Listview.GetId turns
            // into the athlete id.
            int row = Convert.ToInt32((o as IOnClick).Text);
            int id = Listview.GetId(row);
            Athlete athlete = SportLeague.Instance.GetPlayer(id);
            if (athlete != null)
            {
                if (athlete is LegacyRookie)
                {
                    Controller.Push(new RookieCard(athlete as LegacyRookie), true);
                }
                else
                {
                    Controller.Push(new PlayerCard(athlete, true), true);
                }
            }
            else
            {
                // FirstOrDefault gives null when no retired entry has this id, which leads to the
                // final notification branch.
                LegacyRetired retired = SportLeague.Instance.RetiredList.FirstOrDefault(x => x.Id == id);
                if (retired != null)
                {
                    athlete = SportLeague.Instance.SaveFile.GetRetired(retired.Year, retired.Id);
                    if (athlete != null)
                    {
                        Controller.Push(new PlayerCard(athlete, true), true);
                    }
                    else
                    {
                        Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new BLM21.Notifications.Notification("Player unavailable", BLM21.Enumerable.NotificationType.Error));
                    }

                }
                else
                {
                    Controller.Notification("Player unavailable", BLM21.Enumerable.NotificationType.Error);

                }
            }
        }

        /// <summary>
        /// Long press uses the same lookup and navigation as a plain tap.
        /// </summary>
        private void LongPress(object o)
        {
            int row = Convert.ToInt32((o as IOnClick).Text);
            int id = Listview.GetId(row);
            Athlete athlete = SportLeague.Instance.GetPlayer(id);
            if (athlete != null)
            {
                if (athlete is LegacyRookie)
                {
                    Controller.Push(new RookieCard(athlete as LegacyRookie), true);
                }
                else
                {
                    Controller.Push(new PlayerCard(athlete, true), true);
                }
            }
            else
            {
                LegacyRetired retired = SportLeague.Instance.RetiredList.FirstOrDefault(x => x.Id == id);
                if (retired != null)
                {
                    athlete = SportLeague.Instance.SaveFile.GetRetired(retired.Year, retired.Id);
                    if (athlete != null)
                    {
                        Controller.Push(new PlayerCard(athlete, true), true);
                    }
                    else
                    {
                        Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new BLM21.Notifications.Notification("Player unavailable", BLM21.Enumerable.NotificationType.Error));
                    }

                }
                else
                {
                    Controller.Notification("Player unavailable", BLM21.Enumerable.NotificationType.Error);

                }
            }
        }

        public override void SetColors()
        {
            sk.BackgroundColor = Theme.ContentColor;

            // The clear button takes the primary colour of the user's team.
            btnClear.BackgroundColor = Controller.GetPrimaryColor(UserTeam);
        }

        public override void SetText()
        {
            Title = "Watchlist";
            // Also passes the title to Controller so it shows outside the page itself.
            Controller.SetTitle(Title);
        }

        public override void SetImages()
        {
        }

        public override void SetGestures()
        {
            // btnClear is bound through its own OnClick property rather than a Xamarin.Forms
            // event.
            btnClear.OnClick = BtnClear_Clicked;
        }

        private void BtnClear_Clicked()
        {

            // Empties the shared watchlist, so every other reader of
            // SportLeague.Instance.WatchList sees the change. The rebuild then shows the
            // placeholder and hides this button.
            SportLeague.Instance.WatchList.Clear();
            Constructor();
        }

        public override void SetToolbar()
        {
            // The page sets an empty toolbar, so it shows no toolbar items.
            Toolbar = new List<ToolbarItem>();
        }
    }
}
