/*
 * Shows the rookies whose DraftEligibility equals the league's current year, sorted by PointScout
 * from highest to lowest, in a sortable ten-column list. For each rookie the constructor builds
 * parallel per-row collections: texts, flag images, ids, potential views, fonts and colours. These
 * share one row index and one column order with the headers. Tapping or long-pressing a row
 * resolves the rank shown in column 0 back to a rookie id and opens its RookieCard. When no rookie
 * is eligible, a placeholder replaces the list, and the list and controller input are never set
 * up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BasketballLegacyManager;
using BasketballLegacyManager.Model;
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Renderer;
using BLM21.Visual;
using Color = Xamarin.Forms.Color;

using LegacyCore;
using LegacyCore.Model;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Prospect: HLMPage
    {
        /// <summary>
        /// Null when no rookie is eligible this year. Only the non-empty branch of the constructor
        /// assigns it.
        /// </summary>
        private DataListView Listview { get; set; }

        public Prospect() : base(true)
        {
            // The markup must be loaded before listContainer and stk are used below.
            InitializeComponent();
            Render();

            // This check uses the same filter as the loop. The list, header sorting and controller
            // wiring are built only when at least one rookie matches.
            if (SportLeague.Instance.RookieList.Where(x => x.DraftEligibility == SportLeague.Instance.Year).Count() > 0)
            {
                List<string[]> texts = new List<string[]>();
                List<string[]> images = new List<string[]>();
                List<int> idList = new List<int>();
                List<FontAttributes[]> listMiscFontAttributes = new List<FontAttributes[]>();
                List<Color[]> listMiscColors = new List<Color[]>();
                string[] headers = new string[] { "#", "NAME", "NAT", "POS", "PROJ", "TYPE", "OFF", "DEF", "POT", "POVR" };
                List<PotentialView[]> potentials = new List<PotentialView[]>();

                int rank = 1;
                // The last ordering applied is PointScout descending, so rank 1 is the highest
                // PointScout. Every filtered rookie shares the same DraftEligibility.
                foreach (Rookie athlete in SportLeague.Instance.RookieList.Where(x => x.DraftEligibility == SportLeague.Instance.Year)
                    .OrderBy(x => x.DraftEligibility)
                    .OrderByDescending(x => x.PointScout))
                {
                    // A value of -1 in a Visible field means the attribute is hidden and the cell
                    // is empty. Below tier 4 the cell shows a 10-point range: OffenseRange 55
                    // gives "55-65". Tier 4 and above shows the exact Offense.
                    string offense = athlete.VisibleOffense == -1 ? "" : athlete.Tier < 4 ? athlete.OffenseRange + "-" + (athlete.OffenseRange + 10) : athlete.Offense.ToString();
                    string type = athlete.VisiblePlayerType == -1 ? "" : athlete.PlayerType.ToString();
                    string defense = athlete.VisibleDefense == -1 ? "" : athlete.Tier < 4 ? athlete.DefenseRange + "-" + (athlete.DefenseRange + 10) : athlete.Defense.ToString();
                    string projection = athlete.VisibleProjectionOverall == -1 ? "" : athlete.VisibleProjectionOverall.ToString();
                    // While handedness is hidden the cell shows the plain Position. Once it is
                    // visible it shows the short position string instead.
                    string position = athlete.VisibleHandeness == -1 ? athlete.Position.ToString() : athlete.GetShortPositionString();
                    // The row has ten cells, matching headers. The NAT cell is empty because the
                    // flag image fills it. The POT cell holds "???" when motivation is visible,
                    // with the potential view placed at index 8, and " " when it is hidden. rank++
                    // is a post-increment, so the first row shows 1.
                    texts.Add(new string[] { $"{rank++}", athlete.ShortName, "", position, 
                        athlete.DraftClass.ToString(), type, offense, defense, 
                        athlete.VisibleMotivation == -1 ? " ": "???", projection,
                    });
                    // The index in idList equals the row's original rank minus one. The tap
                    // handlers rely on this mapping.
                    idList.Add(athlete.Id);

                    // Only index 2, the NAT column, gets an image.
                    images.Add(new string[] { "", "", Controller.GetFlag(athlete.Nationality), "", "", "", "", "", "", "" });

                    // The row has one slot per header. Only slot 8 is filled, and only when
                    // motivation is visible.
                    PotentialView[] potentiaslRow = LayoutFactory.GeneratePotentialViewArray(headers.Length);
                    if (athlete.VisibleMotivation != -1)
                    {
                        potentiaslRow[8] = new PotentialView(athlete.Motivation);
                    }
                    potentials.Add(potentiaslRow);

                    FontAttributes[] fta = LayoutFactory.GenerateFontAttributeArray(headers.Length);
                    Color[] cs = LayoutFactory.GenerateTextColorArray(headers.Length);
                    // Column 8 is bold in every row, whether or not motivation is visible.
                    fta[8] = FontAttributes.Bold;
                    listMiscFontAttributes.Add(fta);
                    listMiscColors.Add(cs);
                }

                // Width and TextAlignment each have ten entries, index-aligned with headers.
                Listview = new DataListView(texts, headers, Theme.RowColor, Theme.AlternateRowColor, ListViewCachingStrategy.RecycleElement)
                {
                    Width = new int[] { Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.Name),
                        Controller.GetListWidth(ListWidth.SingleStat), Controller.GetListWidth(ListWidth.Position), Controller.GetListWidth(ListWidth.TripleStat),
                        Controller.GetListWidth(ListWidth.TripleStat), Controller.GetListWidth(ListWidth.TripleStat), Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.Position), Controller.GetListWidth(ListWidth.DoubleStat)
                    },
                    TextAlignment = new TextAlignment[] { TextAlignment.Center, TextAlignment.Start, TextAlignment.Start,
                                                          TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center,
                                                          TextAlignment.Center, TextAlignment.Center, TextAlignment.Center }
                };
                Listview.AddImages(images);
                Listview.SetInformations(new List<string> { "Rank", "Name", "Nationality", "Position", "Projection", "Type", "Offense", "Defense", "Projected Overall" });
                Listview.SetId(idList);
                Listview.AddPotential(potentials);

                Listview.LongPress = LongPress;
                Listview.Press = ListView_ItemTapped;
                Listview.Build();

                listContainer.Children.Add(Listview);

                // Column 2 (NAT) has no header click, so it cannot be sorted. DEF at column 7
                // sorts descending. POVR at column 9 sorts as a number.
                Listview.AddHeaderClick(() => Listview.OrderBy(Order.Number, 0), 0);
                Listview.AddHeaderClick(() => Listview.OrderBy(Order.ShortName, 1), 1);
                Listview.AddHeaderClick(() => Listview.OrderBy(Order.Text, 3), 3);
                Listview.AddHeaderClick(() => Listview.OrderBy(Order.DraftTier, 4), 4);
                Listview.AddHeaderClick(() => Listview.OrderBy(Order.Text, 5), 5);
                Listview.AddHeaderClick(() => Listview.OrderBy(Order.Text, 6), 6);
                Listview.AddHeaderClick(() => Listview.OrderByDescending(Order.Text, 7), 7);
                Listview.AddHeaderClick(() => Listview.OrderBy(Order.Potential, 8), 8);
                Listview.AddHeaderClick(() => Listview.OrderBy(Order.Number, 9), 9);

                // Called only in this branch, because it dereferences Listview.
                SetGameController();
            }
            else
            {
                LayoutFactory.GetNothingYet(listContainer, "Nothing yet!");
            }
        }

        /// <summary>
        /// Maps gamepad input to this page. Button X long-clicks the focused row. The trigger
        /// clicks the secondary selection when it is a CustomLabel. The left stick scrolls the list
        /// horizontally. GetType() is compared for exact type equality, so subclasses of RowItem or
        /// CustomLabel are not matched.
        /// </summary>
        private void SetGameController()
        {
            GameControllerArray.ScrollView = Listview.ScrollView;
            GameControllerArray.AddListview(Listview, true);

            ButtonX = () =>
            {
                IGameController controller = GameControllerArray.Get();
                if (controller != null && controller.GetType() == typeof(RowItem))
                {
                    ((RowItem)controller).OnLongClick();
                }
            };

            Trigger = (left) =>
            {
                IGameController controller = GameControllerArray.SecondaryGet();
                if (controller != null && controller.GetType() == typeof(CustomLabel))
                {
                    ((CustomLabel)controller).OnClick();
                }
            };

            LeftThumbStick = (x, y) =>
            {
                LayoutFactory.ScrollViewScrollX(Listview, listContainer, x);
            };
        }

        private void ListView_ItemTapped(object o)
        {
            // The cell's text is the rank. Rank 3 gives index 2, which is that rookie's position
            // in idList. Convert.ToInt32 throws if the text is not a number.
            int number = Convert.ToInt32(((IOnClick)o).Text) - 1;

            int id = Listview.GetId(number);
            Controller.Push(new RookieCard(SportLeague.Instance.GetRookie(id)));
        }

        private void LongPress(object o)
        {
            // Resolves the rank the same way as a tap and opens the same RookieCard.
            int number = Convert.ToInt32(((IOnClick)o).Text) - 1;

            Controller.Push(new RookieCard(SportLeague.Instance.GetRookie(Listview.GetId(number))));
        }

        /// <summary>
        /// Only the root stack is themed. The list takes its row colours from Theme when it is
        /// constructed.
        /// </summary>
        public override void SetColors()
        {
            stk.BackgroundColor = Theme.ContentColor;
        }

        public override void SetText()
        {
            // Title is set before being passed on, so the page and the controller show the same
            // text.
            Title = "Prospects";
            Controller.SetTitle(Title);
        }

        /// <summary>
        /// This page has no images, gestures or toolbar items, so these overrides are left empty.
        /// </summary>
        public override void SetImages()
        {
            
        }

        public override void SetGestures()
        {
            
        }

        public override void SetToolbar()
        {

        }
    }
}
