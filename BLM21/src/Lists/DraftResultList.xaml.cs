/*
 * Builds a seven-column draft board (rank, team, name, position, type, overall, potential) from
 * one of three sources: a draft's picks matched to its rookies, parallel team and player arrays,
 * or a fantasy draft walked round by round in snake order. Each constructor fills parallel per-row
 * lists of text, ids, logos, badge colors, font attributes and text colors. It then hands them to
 * a DataListView and, depending on the DetailedList setting, shows potential either as badges or
 * as bold colored text. After the list is built and added to listContainer, SetFilter wires a team
 * filter sheet and SetGameController maps controller input to the list. Team filtering compares
 * each row's logo path, so the logo column set during construction is what FilterList depends on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BLM21.Control;
using BLM21.Notifications;
using LegacyCore.Model;
using BLM21.Renderer;
using BLM21.Visual;
using BLM21.Enumerable;

namespace BLM21.Lists
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DraftResultList : HLMPage
    {
        /// <summary>
        /// Created by whichever constructor ran and read later by SetGameController and FilterList,
        /// so those methods expect a constructor to have built it first.
        /// </summary>
        DataListView ListView { get; set; }
        LegacyDraft TheDraft { get; set; }
        List<LegacyPick> DraftPickList { get; set; }
        /// <summary>
        /// Created by SetFilter during construction; the toolbar's Filter button pushes this same
        /// instance.
        /// </summary>
        private FilterBottomSheet Filter { get; set; }
        /// <summary>
        /// Pairs picks with rookies by position: pick i shows RookieList[i]. With 32 picks and 20
        /// rookies, picks 21 to 32 become empty rows with id -1.
        /// </summary>
        public DraftResultList(LegacyDraft draft, List<LegacyPick> picks) : base(false)
        {
            InitializeComponent();
            Render();
            DraftPickList = picks;
            TheDraft = draft;
            List<string[]> playerDetail = new List<string[]>();
            List<int> idList = new List<int>();
            List<string[]> imageList = new List<string[]>();
            List<Color[]> colors = new List<Color[]>();
            string[] elements = new string[] { "#", "TEAM", "NAME", "POS", "TYPE", "OVR", "POT" };

            var attributesArray = new List<FontAttributes[]>();
            var colorArray = new List<Color[]>();
            var potentialList = new List<PotentialView[]>();

            int index = 0;
            foreach (LegacyPick pick in DraftPickList)
            {
                LegacyTeam team = SportLeague.Instance.GetTeam(pick.Owner);
                Color[] textColors = LayoutFactory.GenerateColorArray(elements.Length);

                // Picks past the end of RookieList are still listed, so the board shows every
                // pick's rank and owner even before a rookie is assigned.
                if (index < TheDraft.RookieList.Count)
                {
                    Athlete player = TheDraft.RookieList[index];
                    // Only six text entries are given here; the potential column for player rows
                    // comes from the PotentialView array built on the next step, not from text.
                    playerDetail.Add(new string[] { pick.Total.ToString(), team.ShortCity, player.ShortName, player.GetShortPositionString(),
                    player.GetShortPlayerTypeString(), player.Overall.ToString()});
                    // The trailing 6 is the potential column's index, matching position 6 in
                    // elements.
                    potentialList.Add(LayoutFactory.GeneratePotentialViewArray(elements.Length, player, 6));
                    idList.Add(player.Id);
                }
                else
                {
                    playerDetail.Add(new string[] { pick.Total.ToString(), team.ShortCity, "", "",
                    "", "", "" });
                    // A transparent color at column 6 hides the potential badge on rows with no
                    // player.
                    textColors[6] = Color.Transparent;
                    potentialList.Add(LayoutFactory.GeneratePotentialViewArray(elements.Length));
                    // Id -1 marks rows with no player; SetId receives one id per row in the same
                    // order as playerDetail.
                    idList.Add(-1);
                }

                FontAttributes[] att = LayoutFactory.GenerateFontAttributeArray(elements.Length, FontAttributes.None);
                Color[] colour = LayoutFactory.GenerateTextColorArray(elements.Length);
                // Column 6 is potential: bold, and given the same color as its badge, so the
                // plain-text mode looks like the badge mode.
                att[6] = FontAttributes.Bold;
                colour[6] = textColors[6];

                attributesArray.Add(att);
                colorArray.Add(colour);

                colors.Add(textColors);
                // Column 1 holds the team logo path, and FilterList matches rows against this
                // exact string, so it must be built with the same GetTeamLogo arguments used
                // there.
                imageList.Add(new string[] { "", Controller.GetTeamLogo(team, ImageSize.Small, false), "", "", "", "", "" });
                index++;
            }

            // The seven widths and seven alignments line up with the seven columns in elements.
            ListView = new DataListView(playerDetail, elements, Theme.RowColor, Theme.AlternateRowColor
                            , ListViewCachingStrategy.RecycleElement)
            {
                Width = new int[] { 
                    Controller.GetListWidth(ListWidth.DoubleStat),
                    Controller.GetListWidth(ListWidth.Potential),
                    Controller.GetListWidth(ListWidth.Name),
                    Controller.GetListWidth(ListWidth.Position), Controller.GetListWidth(ListWidth.TripleStat),
                    Controller.GetListWidth(ListWidth.DoubleStat),
                    Controller.GetListWidth(ListWidth.Potential)},
                TextAlignment = new TextAlignment[] { TextAlignment.Center, TextAlignment.Start,
                        TextAlignment.Start, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center}
            };
            ListView.AddImages(imageList);
            ListView.SetInformations(new List<string>() { "Rank", "Team", "Name", "Position", "Player type", "Overall", "Potential" });
            ListView.SetId(idList);
            ListView.AddPotential(potentialList);
            // DetailedList picks one style: badges take the per-row colors, otherwise text colors
            // and font attributes are applied to the cells.
            if (SportLeague.Instance.GameConfig.DetailedList)
            {
                ListView.AddBadge(colors);
            }
            else
            {
                ListView.TextColor = colorArray;
                ListView.FontAttributes = attributesArray;
            }
            // Build runs after all images, ids, potentials and styles are set, since the list is
            // created from what has been supplied up to this point.
            ListView.Build();

            listContainer.Children.Add(ListView);

            SetFilter();
            SetGameController();
        }
        /// <summary>
        /// Treats teams and players as parallel: row i is teams[i] with players[i], and rank is i +
        /// 1. A null player gives an empty row with id -1. players needs at least as many entries
        /// as teams, or indexing past its end throws.
        /// </summary>
        public DraftResultList(List<LegacyTeam> teams, Athlete[] players) : base(false)
        {
            InitializeComponent();
            Render();

            List<int> idList = new List<int>();
            List<string[]> playerDetail = new List<string[]>();
            List<string[]> imageList = new List<string[]>();
            List<Color[]> colors = new List<Color[]>();
            string[] elements = new string[] { "#", "TEAM", "NAME", "POS", "TYPE", "OVR", "POT" };

            var attributesArray = new List<FontAttributes[]>();
            var colorArray = new List<Color[]>();

            int index = 0;
            foreach (LegacyTeam team in teams)
            {
                Color[] textColors = LayoutFactory.GenerateColorArray(elements.Length);

                if (players[index] != null)
                {
                    Athlete player = players[index];
                    playerDetail.Add(new string[] { (index+1).ToString(), team.ShortCity, player.ShortName, player.GetShortPositionString(),
                    player.GetShortPlayerTypeString(), player.Overall.ToString(), player.GetPotentialString() });
                    // The potential color comes from the player's motivation rather than from
                    // potential itself.
                    textColors[6] = Controller.GetColor(player.Motivation);
                    idList.Add(player.Id);
                }
                else
                {
                    playerDetail.Add(new string[] { (index + 1).ToString(), team.ShortCity, "", "",
                    "", "", "" });
                    textColors[6] = Color.Transparent;
                    idList.Add(-1);
                }
                FontAttributes[] att = LayoutFactory.GenerateFontAttributeArray(elements.Length, FontAttributes.None);
                Color[] colour = LayoutFactory.GenerateTextColorArray(elements.Length);
                att[6] = FontAttributes.Bold;
                colour[6] = textColors[6];

                attributesArray.Add(att);
                colorArray.Add(colour);

                colors.Add(textColors);
                imageList.Add(new string[] { "", Controller.GetTeamLogo(team, ImageSize.Small, false), "", "", "", "", "" });
                index++;
            }

            ListView = new DataListView(playerDetail, elements, Theme.RowColor, Theme.AlternateRowColor
                            , ListViewCachingStrategy.RecycleElement)
            {
                Width = new int[] {
                    Controller.GetListWidth(ListWidth.DoubleStat),
                    Controller.GetListWidth(ListWidth.Potential),
                    Controller.GetListWidth(ListWidth.Name),
                    Controller.GetListWidth(ListWidth.Position), Controller.GetListWidth(ListWidth.DoubleStat),
                    Controller.GetListWidth(ListWidth.DoubleStat),
                    Controller.GetListWidth(ListWidth.Potential)},
                TextAlignment = new TextAlignment[] { TextAlignment.Center, TextAlignment.Start,
                        TextAlignment.Start, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center }
            };
            ListView.AddImages(imageList);
            ListView.SetInformations(new List<string>() { "Rank", "Team", "Name", "Position", "Player type", "Overall", "Potential" });
            ListView.SetId(idList);
            if (SportLeague.Instance.GameConfig.DetailedList)
            {
                ListView.AddBadge(colors);
            }
            else
            {
                ListView.TextColor = colorArray;
                ListView.FontAttributes = attributesArray;
            }
            ListView.Build();

            listContainer.Children.Add(ListView);

            SetFilter();
            SetGameController();
        }
        /// <summary>
        /// Produces ROUNDS × team-count rows in snake order. With teams A, B, C and two rounds the
        /// rows run A, B, C, C, B, A, ranked 1 to 6. Slots beyond the number of selected players
        /// are shown as empty rows with id -1.
        /// </summary>
        public DraftResultList(LegacyFantasyDraft fantasyDraft) : base(false)
        {
            InitializeComponent();
            Render();

            List<int> idList = new List<int>();
            List<string[]> playerDetail = new List<string[]>();
            List<string[]> imageList = new List<string[]>();
            List<Color[]> colors = new List<Color[]>();
            string[] elements = new string[] { "#", "TEAM", "NAME", "POS", "TYPE", "OVR", "POT" };

            var attributesArray = new List<FontAttributes[]>();
            var colorArray = new List<Color[]>();

            int index = 0;
            // teamOrder is the same list object as fantasyDraft.OriginalOrder, not a copy.
            List<LegacyTeam> teamOrder = fantasyDraft.OriginalOrder;
            for (int round = 0; round < fantasyDraft.ROUNDS; round++)
            {
                foreach (LegacyTeam team in teamOrder)
                {
                    Color[] textColors = LayoutFactory.GenerateColorArray(elements.Length);

                    // index counts overall picks across all rounds, so it lines up with the order
                    // of the Selected entries.
                    if (index < fantasyDraft.Selected.Count())
                    {
                        Athlete player = fantasyDraft.Selected[index];
                        playerDetail.Add(new string[] { (index + 1).ToString(), team.ShortCity, player.ShortName, player.GetShortPositionString(),
                    player.GetShortPlayerTypeString(), player.Overall.ToString(), player.GetPotentialString() });
                        textColors[6] = Controller.GetColor(player.Motivation);
                        idList.Add(player.Id);
                    }
                    else
                    {
                        playerDetail.Add(new string[] { (index + 1).ToString(), team.ShortCity, "", "",
                    "", "", "" });
                        textColors[6] = Color.Transparent;
                        idList.Add(-1);
                    }
                    FontAttributes[] att = LayoutFactory.GenerateFontAttributeArray(elements.Length, FontAttributes.None);
                    Color[] colour = LayoutFactory.GenerateTextColorArray(elements.Length);
                    att[6] = FontAttributes.Bold;
                    colour[6] = textColors[6];

                    attributesArray.Add(att);
                    colorArray.Add(colour);

                    colors.Add(textColors);
                    imageList.Add(new string[] { "", Controller.GetTeamLogo(team, ImageSize.Small, false), "", "", "", "", "" });
                    index++;
                }
                // List.Reverse works in place, which gives the snake order. It also reverses
                // fantasyDraft.OriginalOrder itself, so after an odd number of rounds that list is
                // left reversed.
                teamOrder.Reverse();
            }

            ListView = new DataListView(playerDetail, elements, Theme.RowColor, Theme.AlternateRowColor
                            , ListViewCachingStrategy.RecycleElement)
            {
                Width = new int[] {
                    Controller.GetListWidth(ListWidth.DoubleStat),
                    Controller.GetListWidth(ListWidth.Potential),
                    Controller.GetListWidth(ListWidth.Name),
                    Controller.GetListWidth(ListWidth.Position), Controller.GetListWidth(ListWidth.DoubleStat),
                    Controller.GetListWidth(ListWidth.DoubleStat),
                    Controller.GetListWidth(ListWidth.Potential)},
                TextAlignment = new TextAlignment[] { TextAlignment.Center, TextAlignment.Start,
                        TextAlignment.Start, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center }
            };
            ListView.AddImages(imageList);
            ListView.SetInformations(new List<string>() { "Rank", "Team", "Name", "Position", "Player type", "Overall", "Potential" });
            ListView.SetId(idList);
            if (SportLeague.Instance.GameConfig.DetailedList)
            {
                ListView.AddBadge(colors);
            }
            else
            {
                ListView.TextColor = colorArray;
                ListView.FontAttributes = attributesArray;
            }
            ListView.Build();

            listContainer.Children.Add(ListView);

            SetFilter();
            SetGameController();
        }
        /// <summary>
        /// Builds a one-dropdown filter sheet: "All" followed by every league team sorted by city
        /// name. Applying it maps the chosen index back to a team and calls FilterList. Clearing
        /// resets the dropdown to "All".
        /// </summary>
        private void SetFilter()
        {
            Filter = new FilterBottomSheet(Controller.GetPrimaryColor(UserTeam));
            string TEAM_ID = "Team";
            List<string> teamItems = new List<string>();
            // The sorted teamList is captured by the OnApply closure, so its order must stay the
            // same as the dropdown items built from it.
            List<LegacyTeam> teamList = SportLeague.Instance.TeamList.OrderBy(x => x.CityName).ToList();
            foreach (LegacyTeam team in teamList)
            {
                teamItems.Add(team.CityName);
            }
            // Inserting "All" at index 0 shifts every team down by one, which is why OnApply
            // subtracts 1. Selecting index 3 gives teamList[2].
            teamItems.Insert(0, "All");
            Filter.AddDropDown(TEAM_ID, teamItems, teamItems[0], null);

            Filter.OnClear = () =>
            {
                Filter.SetDropDownIndex(TEAM_ID, 0);
            };
            Filter.OnApply = () =>
            {
                DropDown teamDropDown = Filter.GetDropDown(TEAM_ID);
                if (teamDropDown.SelectedIndex == 0)
                {
                    // Null means no team restriction; FilterList then keeps all rows.
                    FilterList(null);
                }
                else
                {
                    FilterList(teamList[teamDropDown.SelectedIndex - 1].Id);
                }
            };
        }
        /// <summary>
        /// Connects the page to a game controller. The list's rows become the navigable items and
        /// its scroll view is the one scrolled. X long-clicks the selected row, either trigger
        /// clicks the selected label, and the left stick scrolls sideways.
        /// </summary>
        private void SetGameController()
        {
            GameControllerArray.ScrollView = ListView.ScrollView;
            GameControllerArray.AddListview(ListView, true);

            ButtonX = () =>
            {
                IGameController selected = GameControllerArray.Get();
                // Only a RowItem has the long-click action; any other selected control is ignored.
                if (selected != null && selected.GetType() == typeof(RowItem))
                {
                    ((RowItem)selected).OnLongClick.Invoke();
                }
            };
            // The left flag is not used, so both triggers do the same thing.
            Trigger = (bool left) =>
            {
                IGameController selected = GameControllerArray.SecondaryGet();
                // Uses the secondary selection and acts only when it is a CustomLabel; OnClick is
                // null-checked before it is called.
                if (selected != null && selected.GetType() == typeof(CustomLabel))
                {
                    ((CustomLabel)selected).OnClick?.Invoke();
                }
            };
            LeftThumbStick = (float x, float y) =>
            {
                // Horizontal scrolling is needed because the seven fixed-width columns can be
                // wider than the container.
                LayoutFactory.ScrollViewScrollX(ListView, listContainer, x);
            };
        }
        public override void SetColors()
        {
            stk.BackgroundColor = Theme.ContentColor;
        }
        /// <summary>
        /// Sets the page title and passes it to Controller so both show the same text.
        /// </summary>
        public void SetTitle(){
            Title = "Draft Board";
            Controller.SetTitle(Title);
        }
        public override void SetText()
        {
            SetTitle();
        }
        public override void SetImages()
        {
        }

        public override void SetGestures()
        {
        }
        /// <summary>
        /// The toolbar's only item opens the filter sheet, using the Filter object that SetFilter
        /// created during construction.
        /// </summary>
        public override void SetToolbar()
        {

            InitToolbar();
            AddToolbarItem("Filter", "icfilter.png", async () =>
            {
                await Controller.PushNotification(Filter);
            });
        }

        /// <summary>
        /// Rows are picked by their logo strings, not by team ids, because the list rows carry
        /// images but no team reference.
        /// </summary>
        private void FilterList(int? teamId)
        {
            if (teamId == null)
            {
                // Each constructor sets the first image entry of every row to an empty string, so
                // this predicate matches every row and clears any earlier team filter.
                ListView.FilterBy((x) => x.Images[0] == "");
            }
            else
            {
                // First throws if no team has this id; the ids passed in come from the same
                // TeamList, so a match exists.
                LegacyTeam team = SportLeague.Instance.TeamList.First(x => x.Id == teamId);
                string logoPath = Controller.GetTeamLogo(team, ImageSize.Small, false);
                // Any row whose logo path equals this team's logo matches, including empty pick
                // rows owned by that team.
                ListView.FilterBy((x) => x.Images[1] == logoPath);
            }
        }
    }
}
