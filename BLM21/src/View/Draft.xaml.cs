/*
 * Runs a draft page in one of three modes, chosen by the constructor: the yearly rookie draft, an
 * expansion draft that takes one player from each other team, or a fantasy draft over a shared
 * player pool. Each mode builds its own list in listContainer and its own strip of DraftItem cards
 * in pickLayout, and wires the same three buttons and pickers to different handlers. After a pick
 * changes TheDraft, FantasyDraft or the Selected array, the handlers refresh the cards, prune or
 * rebuild the list, update the banner and rebuild controller navigation. When the draft finishes,
 * the buttons become EXIT and ExitAction commits or simulates what is left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BasketballLegacyManager.Model;
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Lists;
using BLM21.Notifications;
using BLM21.Renderer;
using BLM21.Visual;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Response = LegacyCore.Utils.Response;
using Conv = LegacyCore.Utils.Conv;
using Color = Xamarin.Forms.Color;
using Image = Xamarin.Forms.Image;
using Label = Xamarin.Forms.Label;
using Device = Xamarin.Forms.Device;

namespace BLM21.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Draft : HLMPage
    {
        /// <summary>
        /// Next season's picks sorted by Total. Code below reads DraftPickList[TheDraft.Selection -
        /// 1] as the pick now on the clock, so list position and overall selection number must stay
        /// in step: Total values 1, 2, 3 and so on with no gaps.
        /// </summary>
        public List<LegacyCore.Model.LegacyPick> DraftPickList { get; set; }
        /// <summary>
        /// The regular draft's state: the current Round, Pick and Selection, and RookieList, which
        /// UpdateDraftItem and ResetDraftItem index by pick Total minus one to find who was taken
        /// at each selection.
        /// </summary>
        public LegacyCore.Model.LegacyDraft TheDraft { get; set; }
        /// <summary>
        /// Replaced by each SetPlayerList call, by SetDraftResult when it has rows, and by the
        /// regular setup. Handlers that run later work on whichever list was assigned last, and
        /// SetGameController must be rerun so controller navigation points at the new one.
        /// </summary>
        public DataListView ListView { get; set; }
        /// <summary>
        /// Cards in the horizontal strip. The expansion draft has one per team, in the same order
        /// as Teams and Selected. The fantasy draft has one per round. The regular draft has one
        /// per pick the user owns, ordered by Total.
        /// </summary>
        private List<DraftItem> DraftItems { get; set; }
        /// <summary>
        /// Set once every pick is made. The nav handlers then act as exit buttons, and ExitAction
        /// leaves without simulating. The expansion tap handler sets it back to false when a pick
        /// is undone.
        /// </summary>
        public bool DraftDone { get; private set; }
        /// <summary>
        /// Chooses where ExitAction goes on leaving: Office when true, Calendar otherwise. The
        /// expansion and fantasy setups force it to true.
        /// </summary>
        private bool FromOffice { get; set; }
        /// <summary>
        /// In the expansion draft, slot i holds the player taken from Teams[i] and stays null while
        /// open; the draft is complete when no slot is null. The fantasy draft sizes it teams ×
        /// rounds but only reads it through Contains.
        /// </summary>
        private LegacyCore.Model.Athlete[] Selected { get; set; }
        /// <summary>
        /// Teams taking part, in the order used by the city picker; the picker's SelectedIndex and
        /// the Selected slots both index into this list.
        /// </summary>
        private List<LegacyCore.Model.LegacyTeam> Teams { get; set; }
        /// <summary>
        /// Team whose players the expansion list shows, and whose Selected slot the next tap fills.
        /// </summary>
        private LegacyCore.Model.LegacyTeam DraftActiveTeam { get; set; }
        private LegacyCore.Model.LegacyTeam ExpansionTeam { get; set; }
        private LegacyCore.Model.LegacyTeam FantasyTeam { get; set; }
        /// <summary>
        /// With neither ExpansionDraft nor IsFantasyDraft set, the page runs the regular rookie
        /// draft; several methods branch on these two flags.
        /// </summary>
        private bool ExpansionDraft { get; set; }
        private bool IsFantasyDraft { get; set; }
        /// <summary>
        /// Lets the first-appearance filter in OnAppearing run once per page instance, so coming
        /// back from a card page pushed on top does not queue it again.
        /// </summary>
        private bool OnAppearingDone { get; set; }
        private LegacyCore.Model.LegacyFantasyDraft FantasyDraft { get; set; }
        /// <summary>
        /// lockTag and tagOn3 form a busy flag shared by the three fantasy-draft sim buttons. A tap
        /// that arrives while one of them is still running finds tagOn3 set and returns at once.
        /// </summary>
        private readonly object lockTag = new object();
        private bool tagOn3;

        /// <summary>
        /// draftMode 1 selects the expansion draft, which needs expansionTeam; any other value
        /// builds the regular draft and passes fromOffice on. Game-controller wiring comes after
        /// the layout is built because it reads ListView and the nav buttons.
        /// </summary>
        public Draft(bool fromOffice = true, LegacyCore.Model.LegacyTeam expansionTeam = null, int draftMode = 0) : base(true)
        {
            if (draftMode == 1)
            {
                //Expansion Draft
                Control.Controller.UserTeam = LegacyCore.Model.SportLeague.Instance.UserTeam;
                // Must be set before SetExpansionConstructor, which filters this team out of Teams
                // by Id.
                ExpansionTeam = expansionTeam;
                SetExpansionConstructor();
            }
            else
            {
                SetDefaultConstructor(fromOffice);
            }
            SetGameController();
        }

        /// <summary>
        /// Builds the fantasy draft over fantasyDraft's teams and player pool. Both fields must be
        /// assigned before SetFantasyConstructor, which reads FantasyDraft throughout.
        /// </summary>
        public Draft(LegacyCore.Model.LegacyTeam fantasyTeam, LegacyCore.Model.LegacyFantasyDraft fantasyDraft) : base(true)
        {
            Control.Controller.UserTeam = LegacyCore.Model.SportLeague.Instance.UserTeam;
            FantasyTeam = fantasyTeam;
            FantasyDraft = fantasyDraft;
            SetFantasyConstructor();
        }

        /// <summary>
        /// Maps the gamepad onto the page. The thumbstick scrolls the player list sideways when the
        /// focused element is a list row, and the pick strip otherwise; deflections under 0.5 are
        /// ignored. X long-clicks the focused row to open its card. The left shoulder opens the
        /// 'Other' picker until the draft is done, and the right shoulder opens the draft board for
        /// the current mode. The navigation grid is then rebuilt from the button row and the
        /// current ListView.
        /// </summary>
        private void SetGameController()
        {
            LeftThumbStick = (x, y) =>
            {
                if (Math.Abs(x) >= 0.5f)
                {
                    var b = GameControllerArray.Get();
                    if (b != null && b.GetType() == typeof(RowItem))
                    {
                        LayoutFactory.ScrollViewScrollX(ListView, listContainer, x);
                    }
                    else
                    {
                        LayoutFactory.ScrollViewScrollX(svSelection, pickLayout, x);
                    }
                }
            };
            ButtonX = () =>
            {
                var b = GameControllerArray.Get();
                if (b != null && b.GetType() == typeof(RowItem))
                {
                    ((RowItem)b).OnLongClick();
                }
            };
            Shoulder = (left) =>
            {
                if (left)
                {
                    if (!DraftDone)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            pickerThirdPage.IsEnabled = true;
                            pickerThirdPage.Focus();
                        });
                    }
                }
                else
                {
                    if (IsFantasyDraft)
                    {
                        Controller.Push(new DraftResultList(FantasyDraft));
                    }
                    else if (ExpansionDraft)
                    {
                        Controller.Push(new DraftResultList(Teams, Selected));
                    }
                    else
                    {
                        Controller.Push(new DraftResultList(TheDraft, DraftPickList));
                    }
                }
            };
            // The active index is read before ClearRows and restored afterwards, so a rebuild
            // after each pick keeps focus at the same position.
            int activeIndex = GameControllerArray.X;
            GameControllerArray.ClearRows();
            GameControllerArray.AddRow(new List<Control.IGameController>() { btnUser, btnSimPick, btnAction });
            GameControllerArray.AddListview(ListView, false);
            GameControllerArray.SetForceListViewScroll(ListView);
            GameControllerArray.SetActive(activeIndex);
        }

        /// <summary>
        /// Sets up the expansion draft, in which one player is chosen from each other team. The
        /// Selected slots, DraftItems and picker entries all follow the order of Teams, so a single
        /// index ties together a team, its pick and its card.
        /// </summary>
        private void SetExpansionConstructor()
        {
            ExpansionDraft = true;
            FromOffice = true;
            Controller.App.SetExitAction(ExitAction);
            // Leaves out the expansion team itself and the team with Id 54, then sorts by City;
            // this order fixes the indexes used everywhere else in this mode.
            Teams = LegacyCore.Model.SportLeague.Instance.TeamList.Where(x => x.Id != ExpansionTeam.Id && x.Id != 54).ToList().OrderBy(x => x.City).ToList();
            DraftActiveTeam = Teams.First();
            // One slot per team, null until a player is taken from that team.
            Selected = new LegacyCore.Model.Athlete[Teams.Count()];
            for (int i = 0; i < Selected.Count(); i++)
            {
                Selected[i] = null;
            }

            // InitializeComponent must run before the named controls below are touched; Render and
            // the list build follow it.
            InitializeComponent();
            bottomNav.AddPages(new List<string>() { "Draft", "Draft Board" });
            Render();
            svSelection.Orientation = ScrollOrientation.Horizontal;
            SetPlayerList(DraftActiveTeam);

            DraftItems = new List<DraftItem>();
            foreach (var t in Teams)
            {
                var d = new DraftItem(UserTeam, t);
                d.Build(1);
                DraftItems.Add(d);
                pickLayout.Children.Add(d);
            }

            // In this mode the three buttons are '<', the active team's city and '>': previous
            // team, open the team picker, next team.
            btnUser.Text = "  <  ";
            btnSimPick.Text = DraftActiveTeam.City.ToUpper();
            btnAction.Text = "  >  ";

            btnUser.OnClick = BtnUser2_Clicked;
            btnAction.OnClick = BtnSimDraft2_Clicked;
            btnSimPick.OnClick = BtnRound2_Clicked;

            var l = new List<string>();
            foreach (var team in Teams)
            {
                l.Add(team.City);
            }
            picker.ItemsSource = l;
            // The choice is applied when the picker loses focus. SelectedIndex is -1 when nothing
            // was chosen, which leaves the active team unchanged. The index maps straight into
            // Teams because the items were added in that order.
            picker.Unfocused += (s, e) =>
            {
                var i = picker.SelectedIndex;
                if (i >= 0)
                {
                    SetActiveTeam(Teams[i]);
                }
            };

            // Banner summary of the picks so far: a count per position over the non-null slots,
            // then the estimated salary of the chosen players against the soft cap when the salary
            // cap is on. With two centers and one point guard chosen, it starts '2C - 0PF - 1PG -
            // 0SF - 0SG'. The tap handler rebuilds the same text after each change.
            lblCurrentPick.Text = Selected.Where(x => x != null).Count((x => (x as BasketballLegacyManager.Model.Player).Position == BasketballLegacyManager.Utils.Position.CENTER)).ToString() + "C - " +
                Selected.Where(x => x != null).Count((x => (x as BasketballLegacyManager.Model.Player).Position == BasketballLegacyManager.Utils.Position.POWER_FORWARD)) + "PF - " +
                Selected.Where(x => x != null).Count((x => (x as BasketballLegacyManager.Model.Player).Position == BasketballLegacyManager.Utils.Position.POINT_GUARD)) + "PG - " +
                Selected.Where(x => x != null).Count((x => (x as BasketballLegacyManager.Model.Player).Position == BasketballLegacyManager.Utils.Position.SMALL_FORWARD)) + "SF - " +
                Selected.Where(x => x != null).Count((x => (x as BasketballLegacyManager.Model.Player).Position == BasketballLegacyManager.Utils.Position.SHOOTING_GUARD)) + "SG" +
                (LegacyCore.Model.SportLeague.Instance.GameConfig.SalaryCap ? " | " + Conv.ToString(UserTeam.LineUp.SalaryEstimation(Selected.ToList())) + "/" + Conv.ToString(LegacyCore.Model.SportLeague.Instance.SoftSalaryCap) : "");
        }

        /// <summary>
        /// Sets up the fantasy draft. The league's UserTeam is replaced by the fantasy team whose
        /// Id equals SportLeague.USERTEAM, so UserTeam here and in later handlers refers to the
        /// fantasy roster; First throws if no team has that Id. The strip gets one card per round,
        /// numbered from 1.
        /// </summary>
        private void SetFantasyConstructor()
        {
            IsFantasyDraft = true;
            FromOffice = true;
            Controller.App.SetExitAction(ExitAction);
            Teams = FantasyDraft.Teams;
            LegacyCore.Model.SportLeague.Instance.UserTeam = Teams.First(x => x.Id == LegacyCore.Model.SportLeague.Instance.USERTEAM);
            Controller.UserTeam = LegacyCore.Model.SportLeague.Instance.UserTeam;
            DraftActiveTeam = Teams.First();
            // Sized for every pick of every team; in this mode it only feeds the Contains check
            // that recolors rows in SetPlayerList.
            Selected = new BasketballLegacyManager.Model.Player[Teams.Count() * FantasyDraft.ROUNDS];
            for (int i = 0; i < Selected.Count(); i++)
            {
                Selected[i] = null;
            }

            InitializeComponent();
            bottomNav.AddPages(new List<string>() { "Draft", "Draft Board" });
            Render();
            svSelection.Orientation = ScrollOrientation.Horizontal;
            SetPlayerList(FantasyDraft);

            DraftItems = new List<DraftItem>();
            for (int i = 0; i < FantasyDraft.ROUNDS; i++)
            {
                var d = new DraftItem(UserTeam, i + 1);
                DraftItems.Add(d);
                pickLayout.Children.Add(d);
            }

            // Here btnUser sims to the user's next pick, btnSimPick sims a round and btnAction
            // sims the whole draft.
            btnUser.OnClick = BtnUser3_Clicked;
            btnSimPick.OnClick = BtnRound3_Clicked;
            btnAction.OnClick = BtnSimDraft3_Clicked;
            btnAction.Text = "SIM DRAFT";
            btnSimPick.Text = "SIM ROUND";

            var l = new List<string>();
            foreach (var team in Teams)
            {
                l.Add(team.City);
            }
            picker.ItemsSource = l;
            // Choosing a team calls SetActiveTeam, which rebuilds the list with the team overload
            // of SetPlayerList rather than the fantasy pool.
            picker.Unfocused += (s, e) =>
            {
                var i = picker.SelectedIndex;
                if (i >= 0)
                {
                    SetActiveTeam(Teams[i]);
                }
            };

            // SetCurrentFantasyPick also refreshes the roster summary, and switches straight to
            // the exit state if the draft has already ended.
            SetFantasyDraftTeamInformations();
            SetCurrentFantasyPick();
        }

        /// <summary>
        /// Switching teams rebuilds the list for that team and labels the middle button with the
        /// city in capitals.
        /// </summary>
        private void SetActiveTeam(LegacyCore.Model.LegacyTeam team)
        {
            DraftActiveTeam = team;
            btnSimPick.Text = DraftActiveTeam.City.ToUpper();
            SetPlayerList(DraftActiveTeam);
        }

        /// <summary>
        /// Builds the expansion list for one team, limited to players flagged ExpansionEligible and
        /// not ExpansionProtected. Column 0 holds the row's build-time index at width 0, so it
        /// stays hidden but lets ExpansionLongPress map a row back to its id. When GameConfig is
        /// missing or hides trade value, the value column shows '0' at width 0. Players already in
        /// Selected are then marked, so returning to a team shows its pick.
        /// </summary>
        private DataListView SetPlayerList(LegacyCore.Model.LegacyTeam team)
        {
            var rows = new List<string[]>();
            var badge = new List<Color[]>();
            var ids = new List<int>();
            var rowColor = new List<Color>();

            // The VALUE header is blanked under the same condition that zeroes its width below;
            // the ten headers line up with the ten widths, alignments and information labels.
            string[] headers = new String[] { "", "NAME",
                    LegacyCore.Model.SportLeague.Instance.GameConfig == null || LegacyCore.Model.SportLeague.Instance.GameConfig.HideTradeValue ? "" : "VALUE",
                    "POS", "TYPE",
                "AGE", "OVR", "POTENTIAL", "YL", "SALARY" };

            var localFontAttributes = new List<FontAttributes[]>();
            var localTextColor = new List<Color[]>();
            var localPotential = new List<PotentialView[]>();

            int i = 0;
            foreach (LegacyCore.Model.Athlete lo in team.Players.Where(x => x.ExpansionEligible && !x.ExpansionProtected))
            {
                var player = lo as BasketballLegacyManager.Model.Player;
                rows.Add(new String[] { i.ToString(),
                " " + player.ShortName,
                    LegacyCore.Model.SportLeague.Instance.GameConfig == null || LegacyCore.Model.SportLeague.Instance.GameConfig.HideTradeValue ? "0" : player.Value.ToString(),
                player.GetShortPositionString(), player.PlayerType.ToString(),
                player.Age.ToString(), player.Overall.ToString(), "", player.GetLength().ToString(), Conv.ToString(player.GetSalary()) });
                ids.Add(player.Id);
                var s = LayoutFactory.GenerateFontAttributeArray(headers.Length);
                var p = LayoutFactory.GenerateTextColorArray(headers.Length);
                // Column 7 has empty text; the bold attribute and the PotentialView built from the
                // player at index 7 draw the potential instead.
                s[7] = FontAttributes.Bold;
                localFontAttributes.Add(s);
                localTextColor.Add(p);
                localPotential.Add(LayoutFactory.GeneratePotentialViewArray(headers.Length, player, 7));
                // Even rows use RowColor and odd rows AlternateRowColor: row 0 plain, row 1
                // alternate, row 2 plain, and so on.
                var r = i % 2 == 0 ? Control.Controller.Theme.RowColor : Control.Controller.Theme.AlternateRowColor;
                rowColor.Add(r);
                i++;
            }

            ListView = new DataListView(rows, headers, Theme.RowColor, Theme.AlternateRowColor);
            ListView.Width = new int[] { 0,
                    Control.Controller.GetListWidth(ListWidth.Name),
                    LegacyCore.Model.SportLeague.Instance.GameConfig == null || LegacyCore.Model.SportLeague.Instance.GameConfig.HideTradeValue ? 0 : Control.Controller.GetListWidth(ListWidth.TradeValue),
                    Control.Controller.GetListWidth(ListWidth.Position),
                    Control.Controller.GetListWidth(ListWidth.TripleStat),
                    Control.Controller.GetListWidth(ListWidth.DoubleStat),
                    Control.Controller.GetListWidth(ListWidth.DoubleStat),
                    Control.Controller.GetListWidth(ListWidth.Potential),
                    Control.Controller.GetListWidth(ListWidth.SingleStat),
                    Control.Controller.GetListWidth(ListWidth.Contract),
            }; ;

            ListView.TextAlignment = new TextAlignment[] { TextAlignment.Center, TextAlignment.Start, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center };

            ListView.AddPotential(localPotential);
            ListView.AddBadge(badge);
            ListView.TextColor = localTextColor;
            // Column 2, the trade value, is drawn as a percent bar.
            ListView.AddPercentBar(2);
            ListView.SetId(ids);
            ListView.SetBackgroundColor(rowColor);
            ListView.LongPress = ExpansionLongPress;
            ListView.SetInformations(new List<String> { "",
                "Name", "Value", "Position", "Type", "Age", "Overall", "Potential", "Years left", "Salary" });
            ListView.Press = ListView_ItemTapped;
            ListView.Build();

            listContainer.Children.Clear();
            listContainer.Children.Add(ListView);
            // The list starts sorted by value, column 2. The header clicks below re-sort by the
            // clicked column; column 0 has no handler.
            ListView.OrderBy(Order.Number, 2);
            ListView.AddHeaderClick(() => { ListView.OrderBy(Order.ShortName, 1); }, 1);
            ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Number, 2); }, 2);
            ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Text, 3); }, 3);
            ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Text, 4); }, 4);
            ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Number, 5); }, 5);
            ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Number, 6); }, 6);
            ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Potential, 7); }, 7);
            ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Number, 8); }, 8);
            ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Salary, 9); }, 9);

            // Selected holds picks from every team, but IndexOf returns -1 for players not in this
            // list, so only the active team's pick, if any, gets highlighted.
            foreach (LegacyCore.Model.Athlete a in Selected.Where(x => x != null))
            {
                int id = ListView.Ids.IndexOf(a.Id);
                if (id >= 0)
                {
                    ListView.Select(id);
                }
            }

            // Refresh goes through the main-thread dispatcher, where UI updates must run.
            Device.BeginInvokeOnMainThread(() =>
            {
                ListView.Refresh();
            });
            return ListView;
        }

        /// <summary>
        /// Builds the fantasy pool list, highest Value first, with the row index in hidden column 0
        /// as in the team overload. Rows of players found in Selected get the team primary color
        /// and white text. DetailedList chooses badges over per-cell text color and font. The final
        /// filter keeps rows whose index is 100 or less, so a pool of 300 players shows its top 101
        /// by value.
        /// </summary>
        private DataListView SetPlayerList(LegacyCore.Model.LegacyFantasyDraft fantasyDraft)
        {
            var rows = new List<string[]>();
            var badge = new List<Color[]>();
            var ids = new List<int>();
            var rowColor = new List<Color>();

            var images = new List<string[]>();

            string[] headers = new String[] { "", "NAME",
                    LegacyCore.Model.SportLeague.Instance.GameConfig.HideTradeValue ? "" : "VALUE",
                    "POS", "TYPE",
                "AGE", "OVR", "POTENTIAL", "YL", "SALARY" };

            var localFontAttributes = new List<FontAttributes[]>();
            var localTextColor = new List<Color[]>();
            var localPotential = new List<PotentialView[]>();

            listContainer.Children.Clear();

            int i = 0;
            foreach (BasketballLegacyManager.Model.Player player in fantasyDraft.Players.OrderByDescending(x => x.Value))
            {
                rows.Add(new String[] { i.ToString(),
                " " + player.ShortName,
                    LegacyCore.Model.SportLeague.Instance.GameConfig == null || LegacyCore.Model.SportLeague.Instance.GameConfig.HideTradeValue ? "0" : player.Value.ToString(),
                player.GetShortPositionString(), player.PlayerType.ToString(),
                player.Age.ToString(), player.Overall.ToString(), "", player.GetLength().ToString(), Conv.ToString(player.GetSalary()) });

                LayoutFactory.GenerateColorArray(headers.Length);
                ids.Add(player.Id);
                var s = LayoutFactory.GenerateFontAttributeArray(headers.Length);
                var p = LayoutFactory.GenerateTextColorArray(headers.Length);
                localFontAttributes.Add(s);
                localTextColor.Add(p);
                localPotential.Add(LayoutFactory.GeneratePotentialViewArray(headers.Length, player, 7));
                var r = i % 2 == 0 ? Control.Controller.Theme.RowColor : Control.Controller.Theme.AlternateRowColor;
                if (Selected.Contains(player))
                {
                    r = Control.Controller.PrimaryColorFromBackground(ExpansionTeam, Theme.ItemColor);
                    for (int k = 0; k < headers.Length; k++)
                    {
                        p[k] = Color.White;
                    }
                }
                rowColor.Add(r);
                i++;
            }

            ListView = new DataListView(rows, headers, Theme.RowColor, Theme.AlternateRowColor);
            ListView.Width = new int[] { 0,
                    Control.Controller.GetListWidth(ListWidth.Name),
                    LegacyCore.Model.SportLeague.Instance.GameConfig.HideTradeValue ? 0 : Control.Controller.GetListWidth(ListWidth.TradeValue),
                    Control.Controller.GetListWidth(ListWidth.Position),
                    Control.Controller.GetListWidth(ListWidth.TripleStat),
                    Control.Controller.GetListWidth(ListWidth.DoubleStat),
                    Control.Controller.GetListWidth(ListWidth.DoubleStat),
                    Control.Controller.GetListWidth(ListWidth.Potential),
                    Control.Controller.GetListWidth(ListWidth.SingleStat),
                    Control.Controller.GetListWidth(ListWidth.Contract),
            }; ;

            ListView.TextAlignment = new TextAlignment[] { TextAlignment.Center, TextAlignment.Start, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center };
            if (LegacyCore.Model.SportLeague.Instance.GameConfig.DetailedList)
            {
                ListView.AddBadge(badge);
            }
            else
            {
                ListView.TextColor = localTextColor;
                ListView.FontAttributes = localFontAttributes;
            }
            ListView.AddPotential(localPotential);
            ListView.AddPercentBar(2);
            ListView.SetInformations(new List<String> { "",
                "Name", "Value", "Position", "Type", "Age", "Overall", "Potential", "Years left", "Salary" });
            ListView.SetId(ids);
            ListView.LongPress = LongPressFantasyDraft;
            ListView.Press = ListView_ItemTapped;
            ListView.AddImages(images);
            ListView.Build();

            listContainer.Children.Add(ListView);
            ListView.AddHeaderClick(() => { ListView.OrderBy(Order.ShortName, 1); }, 1);
            ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Number, 2); }, 2);
            ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Text, 3); }, 3);
            ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Text, 4); }, 4);
            ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Number, 5); }, 5);
            ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Number, 6); }, 6);
            ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Potential, 7); }, 7);
            ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Number, 8); }, 8);
            ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Salary, 9); }, 9);

            ListView.FilterBy(x => Convert.ToInt32(x.Text[0]) <= 100);
            return ListView;
        }

        /// <summary>
        /// Column 0 holds the build-time row index from SetPlayerList, so it is parsed and passed
        /// to GetId to find the player for the card.
        /// </summary>
        private void ExpansionLongPress(object o)
        {
            int i = Convert.ToInt32(((IOnClick)o).Text);
            Control.Controller.Push(new PlayerCard((LegacyCore.Model.SportLeague.Instance.GetPlayer(ListView.GetId(i)) as BasketballLegacyManager.Model.Player), true));
        }

        /// <summary>
        /// Sets up the regular rookie draft, but only on a league day marked as a draft day;
        /// otherwise nothing is built, and OnAppearing pops the page with an error. The list shows
        /// this year's eligible rookies, the strip shows the user's own picks, and the picker
        /// offers Sim Round and Sim Draft.
        /// </summary>
        private void SetDefaultConstructor(bool fromOffice)
        {
            if (LegacyCore.Model.SportLeague.Instance.Today.Draft)
            {
                FromOffice = fromOffice;
                Controller.App.SetExitAction(ExitAction);
                if (TheDraft == null)
                {
                    // TheDraft is created from the same year-ahead picks that fill DraftPickList
                    // below; each is built only while still null.
                    TheDraft = LegacyCore.Model.SportLeague.Instance.Factory.LegacyDraft(LegacyCore.Model.SportLeague.Instance.PickList.Where(x => x.Year == LegacyCore.Model.SportLeague.Instance.Year + 1).ToList());
                }
                if (DraftPickList == null)
                {
                    DraftPickList = LegacyCore.Model.SportLeague.Instance.PickList.Where(x => x.Year == LegacyCore.Model.SportLeague.Instance.Year + 1).OrderBy(x => x.Total).ToList();
                }

                InitializeComponent();
                // The regular draft adds a third 'Other' tab, which SetGestures wires to the Trade
                // / Depth Chart picker.
                bottomNav.AddPages(new List<string>() { "Draft", "Draft Board", "Other" });
                Render();
                svSelection.Orientation = ScrollOrientation.Horizontal;
                // Index 0, 'Cancel', matches neither branch of the handler and does nothing.
                picker.ItemsSource = new String[] { "Cancel", "Sim Round", "Sim Draft" };
                picker.Unfocused += (s, e) =>
                {
                    var selected = picker.SelectedIndex;
                    // Sim Round runs SimRound, drops prospects no longer eligible from the list,
                    // then refreshes the cards and the banner.
                    if (selected == 1)
                    {
                        SimRound();
                        UpdateProspectList();
                        UpdateDraftItem();
                        SetCurrentPick();
                    }
                    else if (selected == 2)
                    {
                        // After SimAll every prospect row is removed at once instead of pruned.
                        // SetCurrentPick updates the banner, and SetExit switches to the exit
                        // state and shows the user's results in place of the list.
                        TheDraft.SimAll();
                        ListView.RowItems.Clear();
                        UpdateDraftItem();
                        SetCurrentPick();
                        SetExit();
                    }
                };
                // Picker behind the 'Other' tab and the left shoulder; 'Cancel' at index 0 and -1
                // for no choice both do nothing.
                pickerThirdPage.ItemsSource = new List<String> { "Cancel", "Trade", "Depth Chart" };
                pickerThirdPage.Unfocused += (s, e) =>
                {
                    var selected = pickerThirdPage.SelectedIndex;
                    if (selected >= 0)
                    {
                        if (selected == 1)
                        {
                            Controller.Push(new Trade(false));
                        }
                        else if (selected == 2)
                        {
                            Controller.Push(new DepthChart());
                        }
                    }
                };
                var rows = new List<string[]>();
                var images = new List<string[]>();
                var ids = new List<int>();
                var potential = new List<PotentialView[]>();

                // Ten columns: rank, name, nationality (flag only), position, projection, type,
                // offense, defense, potential and projected overall. The widths, alignments and
                // information labels below follow the same order.
                string[] headers = new String[] { "#", "NAME", "NAT", "POS", "PROJ", "TYPE","OFF", "DEF", "POT",
                "POVR" };

                var localFontAttributes = new List<FontAttributes[]>();
                var localTextColor = new List<Color[]>();

                int i = 0;
                // Only rookies eligible this year are listed. The later OrderByDescending replaces
                // the earlier OrderBy as the sort key, so rows run from the highest PointScout
                // down.
                foreach (BasketballLegacyManager.Model.Rookie r in LegacyCore.Model.SportLeague.Instance.RookieList.Where(x => x.DraftEligibility == LegacyCore.Model.SportLeague.Instance.Year).OrderBy(x => x.DraftEligibility).OrderByDescending(x => x.PointScout).ToList())
                {
                    // Offense and defense stay blank while hidden. Below tier 4 they show a
                    // 10-point range, so an OffenseRange of 60 displays '60-70'; from tier 4 up
                    // they show the exact value.
                    string off = r.VisibleOffense == -1 ? "" : r.Tier < 4 ? r.OffenseRange.ToString() + "-" + (r.OffenseRange + 10).ToString() : r.Offense.ToString();
                    string pct = r.VisiblePlayerType == -1 ? "" : r.PlayerType.ToString();
                    string def = r.VisibleDefense == -1 ? "" : r.Tier < 4 ? r.DefenseRange.ToString() + "-" + (r.DefenseRange + 10).ToString() : r.Defense.ToString();
                    string proj = r.VisibleProjectionOverall == -1 ? "" : r.VisibleProjectionOverall.ToString();
                    // Position shows Position.ToString() while handedness is hidden, and
                    // GetShortPositionString() once it is visible.
                    string pos = r.VisibleHandeness == -1 ? r.Position.ToString() : r.GetShortPositionString();

                    // Rank numbers start at 1. LongPress subtracts 1 to get the row index;
                    // ListView_ItemTapped finds the row by its number.
                    rows.Add(new String[] { (++i).ToString(),
                    r.ShortName, "", pos, r.DraftClass.ToString(), pct, off, def, r.VisibleMotivation == -1 ? " " : "???", proj});
                    ids.Add(r.Id);

                    // Nationality appears only as a small flag in column 2; its text cell stays
                    // empty.
                    images.Add(new String[] { "", "", Control.Controller.GetFlag(r.Nationality,ImageSize.Small),
                    "", "", "", "", "", "", "" });

                    var p = LayoutFactory.GeneratePotentialViewArray(headers.Length);
                    // When motivation is visible, the potential column holds '???' text and a
                    // PotentialView built from Motivation. Hidden motivation leaves a single space
                    // and no view.
                    if (r.VisibleMotivation != -1)
                    {
                        p[8] = new PotentialView(r.Motivation);
                    }
                    potential.Add(p);

                    var s = LayoutFactory.GenerateFontAttributeArray(headers.Length);
                    var c = LayoutFactory.GenerateTextColorArray(headers.Length);
                    s[8] = FontAttributes.Bold;
                    localFontAttributes.Add(s);
                    localTextColor.Add(c);
                }

                ListView = new DataListView(rows, headers, Theme.RowColor, Theme.AlternateRowColor);
                ListView.Width = new int[] {
                    Control.Controller.GetListWidth(ListWidth.DoubleStat),
                    Control.Controller.GetListWidth(ListWidth.Name),
                    Control.Controller.GetListWidth(ListWidth.DoubleStat),
                    Control.Controller.GetListWidth(ListWidth.Position),
                    Control.Controller.GetListWidth(ListWidth.TripleStat),
                    Control.Controller.GetListWidth(ListWidth.TripleStat),
                    Control.Controller.GetListWidth(ListWidth.DoubleStat),
                    Control.Controller.GetListWidth(ListWidth.DoubleStat),
                    Control.Controller.GetListWidth(ListWidth.Status),
                    Control.Controller.GetListWidth(ListWidth.DoubleStat),
                }; ;

                ListView.TextAlignment = new TextAlignment[] { TextAlignment.Center, TextAlignment.Start,TextAlignment.Start, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center};
                ListView.AddImages(images);
                ListView.SetId(ids);
                ListView.AddPotential(potential);
                // The header takes the secondary color of the league's active team, with white
                // text.
                ListView.HeaderBackgroundColor = Control.Controller.GetSecondaryColor(LegacyCore.Model.SportLeague.Instance.ActiveTeam);
                ListView.HeaderTextColor = Color.White;
                ListView.LongPress = LongPress;
                ListView.SetInformations(new List<string>() { "Rank", "Name", "Nationality", "Position", "Projection", "Type","Offense", "Defense", "Potential", "Projected overall" });
                ListView.Press = ListView_ItemTapped;
                ListView.Build();
                // Column 2, nationality, gets no sort handler; rank sorts numerically and
                // projection by draft tier.
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Number, 0); }, 0);
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.ShortName, 1); }, 1);
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Text, 3); }, 3);
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.DraftTier, 4); }, 4);
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Text, 5); }, 5);
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Text, 6); }, 6);
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Text, 7); }, 7);
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Potential, 8); }, 8);
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Number, 9); }, 9);
                listContainer.Children.Add(ListView);

                DraftItems = new List<DraftItem>();
                // One card per pick the user team owns, in draft order; UpdateDraftItem later
                // fills each card once its selection has been made.
                foreach (LegacyCore.Model.LegacyPick pick in DraftPickList.Where(x => x.Owner == UserTeam.Id).OrderBy(x => x.Total))
                {
                    var d = new DraftItem(UserTeam, pick);
                    d.Build(0);
                    DraftItems.Add(d);
                    pickLayout.Children.Add(d);
                }
                SetCurrentPick();

                // Regular-mode wiring: btnUser sims to the user's next pick, btnAction opens the
                // Sim Round / Sim Draft picker, and btnSimPick sims one pick. After SetExit,
                // btnSimPick becomes the EXIT button.
                btnUser.OnClick = BtnUser_Clicked;
                btnAction.OnClick = BtnRound_Clicked;
                btnSimPick.OnClick = BtnSimDraft_Clicked;
            }
        }

        /// <summary>
        /// Replaces the list with the rookies this team took in the draft just held: Drafted year
        /// equal to league Year + 1 and drafting team equal to this team, sorted by Item2 then
        /// Item3. If there are none, listContainer is left empty and ListView keeps its previous
        /// value.
        /// </summary>
        private void SetDraftResult(LegacyCore.Model.LegacyTeam team)
        {
            listContainer.Children.Clear();
            var localRows = new List<string[]>();
            var localIds = new List<int>();
            var localFontAttributes = new List<FontAttributes[]>();
            var localTextColor = new List<Color[]>();
            var localPotential = new List<PotentialView[]>();
            string[] localHeaders = new String[] { "", "#", "NAME", "POS",
            "TYPE", "OVR", "POT" };

            int i = 0;
            // d is the league's team count, used as the number of picks per round in the rank
            // formula below.
            int d = LegacyCore.Model.SportLeague.Instance.TeamList.Count;
            var rookies = team.Players.Where(x => x.Drafted.Item1 == LegacyCore.Model.SportLeague.Instance.Year + 1 && x.Drafted.Item4 == team.Id).OrderBy(x => x.Drafted.Item2).ThenBy(x => x.Drafted.Item3).ToList();
            if (rookies.Count > 0)
            {
                foreach (BasketballLegacyManager.Model.Player rookie in rookies)
                {
                    // The overall rank treats Item2 as the round and Item3 as the pick within it:
                    // with 30 teams, round 2 pick 5 gives (2 - 1) × 30 + 5 = 35.
                    int rank = ((rookie.Drafted.Item2 - 1) * d) + rookie.Drafted.Item3;
                    // Column 0 numbers the rows from 1; LongPressPostDraft subtracts 1 to turn it
                    // back into a row position.
                    localRows.Add(new String[] { (++i).ToString(),
                rank.ToString(),
                rookie.ShortName, rookie.GetShortPositionString(),
                rookie.PlayerType.ToString(),
                rookie.Overall.ToString(),
                ""});
                    localIds.Add(rookie.Id);
                    localPotential.Add(LayoutFactory.GeneratePotentialViewArray(localHeaders.Length, rookie, 6));

                    var localFA = LayoutFactory.GenerateFontAttributeArray(localHeaders.Length);
                    var localTC = LayoutFactory.GenerateTextColorArray(localHeaders.Length);
                    localFA[6] = FontAttributes.Bold;
                    localFontAttributes.Add(localFA);
                    localTextColor.Add(localTC);
                }
                ListView = new DataListView(localRows, localHeaders, Theme.RowColor, Theme.AlternateRowColor);

                ListView.Width = new int[] { 0,
                    Control.Controller.GetListWidth(ListWidth.DoubleStat),
                    Control.Controller.GetListWidth(ListWidth.Name),
                    Control.Controller.GetListWidth(ListWidth.Position),
                    Control.Controller.GetListWidth(ListWidth.TripleStat),
                    Control.Controller.GetListWidth(ListWidth.DoubleStat),
                    Control.Controller.GetListWidth(ListWidth.Potential),
                };

                ListView.TextAlignment = new TextAlignment[] { TextAlignment.Center, TextAlignment.Center, TextAlignment.Start, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center };
                ListView.SetId(localIds);
                // Per-cell colors and fonts apply only when DetailedList is off.
                if (!LegacyCore.Model.SportLeague.Instance.GameConfig.DetailedList)
                {
                    ListView.TextColor = localTextColor;
                    ListView.FontAttributes = localFontAttributes;
                }
                ListView.AddPotential(localPotential);

                ListView.HeaderBackgroundColor = Control.Controller.GetSecondaryColor(team);
                ListView.HeaderTextColor = Color.White;
                // In the results list, tap and long press both open the player card.
                ListView.LongPress = LongPressPostDraft;
                ListView.Press = LongPressPostDraft;
                ListView.SetInformations(new List<string>() { "", "Rank", "Name", "Position", "Type", "Overall", "Potential" });
                ListView.Build();
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Number, 1); }, 1);
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.ShortName, 2); }, 2);
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Text, 3); }, 3);
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Text, 4); }, 4);
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Number, 5); }, 5);
                ListView.AddHeaderClick(() => { ListView.OrderBy(Order.Potential, 6); }, 6);
                listContainer.Children.Add(ListView);
            }
        }

        /// <summary>
        /// Column 0 in the results list starts at 1, so it is shifted down to the zero-based
        /// position that GetId takes.
        /// </summary>
        private void LongPressPostDraft(object o)
        {
            int i = Convert.ToInt32(((IOnClick)o).Text);
            i -= 1;
            int id = ListView.GetId(i);
            Controller.Push(new PlayerCard((LegacyCore.Model.SportLeague.Instance.GetPlayer(id) as BasketballLegacyManager.Model.Player), true));
        }

        /// <summary>
        /// Prospect rows may have been removed, so the row is found by matching the rank text it
        /// shows rather than by parsing that text as an index; the position found is passed to
        /// GetId.
        /// </summary>
        private void LongPress(object o)
        {
            int i = ListView.RowItems.FindIndex(x => x.Text[0] == ((IOnClick)o).Text);
            int id = ListView.GetId(i);
            Controller.Push(new RookieCard((LegacyCore.Model.SportLeague.Instance.GetRookie(id) as BasketballLegacyManager.Model.Rookie)));
        }

        /// <summary>
        /// The fantasy list's column 0 holds the build-time row index, which is passed straight to
        /// GetId.
        /// </summary>
        private void LongPressFantasyDraft(object o)
        {
            int i = Convert.ToInt32(((IOnClick)o).Text);
            int id = ListView.GetId(i);
            Controller.Push(new PlayerCard((LegacyCore.Model.SportLeague.Instance.GetPlayer(id) as BasketballLegacyManager.Model.Player), true));
        }

        /// <summary>
        /// In the regular draft, each appearance rebuilds the pick strip and banner, so picks made
        /// while another page was on top show up; off a draft day the page removes itself and shows
        /// an error instead. The other modes queue a filter hiding rows whose first cell is empty,
        /// only on their first appearance.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (!ExpansionDraft && !IsFantasyDraft)
            {
                if (LegacyCore.Model.SportLeague.Instance.Today.Draft)
                {
                    ResetDraftItem();
                    SetCurrentPick();
                }
                else
                {
                    Controller.Pop();
                    PopupNavigation.Instance.PushAsync(new Notification("Draft is only available on June 24th", NotificationType.Error));
                }
            }
            else
            {
                if (!OnAppearingDone)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        ListView.FilterBy(x => x.Text[0] != "");
                    });
                    OnAppearingDone = true;
                }
            }
        }

        /// <summary>
        /// Handles a row tap in every mode. Regular: if the user owns the pick on the clock,
        /// confirm and select the rookie, advance TheDraft and refresh; otherwise offer to sim to
        /// the user's pick. Fantasy: check the candidate against the user's players, then confirm
        /// or offer to sim. Expansion: toggle the active team's pick, move to the next team, and
        /// update the summary and finished state.
        /// </summary>
        private async void ListView_ItemTapped(object o)
        {
            // Drafted prospects' rows are removed from the list, so the row is found by the
            // number it shows.
            int i = ListView.RowItems.FindIndex(x => x.Text[0] == ((IOnClick)o).Text);
            var id = ListView.GetId(i);
            if (!ExpansionDraft && !IsFantasyDraft)
            {
                var r = LegacyCore.Model.SportLeague.Instance.GetRookie(id);

                // The pick on the clock is the one whose Total equals TheDraft.Selection.
                LegacyCore.Model.LegacyPick lp = DraftPickList.FirstOrDefault(x => x.Total == TheDraft.Selection);

                // With no such pick the draft is past its last selection; a line of draft state is
                // written through SetInformation and the tap is ignored.
                if (lp == null)
                {
                    Control.Controller.SetInformation(TheDraft.Selection.ToString() + " " + DraftPickList.Count(x => x.Total >= TheDraft.Selection).ToString() + " " + LegacyCore.Model.SportLeague.Instance.Year.ToString() + " " + DraftPickList.Count(x => x.Total == TheDraft.Selection).ToString() + " " + LegacyCore.Model.SportLeague.Instance.Today.Date.ToShortDateString() + " " + LegacyCore.Model.SportLeague.Instance.PickList.Where(x => x.Year == LegacyCore.Model.SportLeague.Instance.Year + 1 && x.Total == TheDraft.Selection)?.ToString());
                    return;
                }

                if (lp.Owner == UserTeam.Id)
                {
                    string title = "Are you sure?";
                    string message = "Do you really want to select " + r.FirstName + " " + r.LastName + "?";
                    List<CustomButton> buttons = LayoutFactory.GetButtons(new List<string>() { "SELECT", "DISMISS" }, new List<bool>() { false, true });
                    buttons[0].OnClick = async () =>
                    {
                        await PopupNavigation.Instance.PopAllAsync();
                        // Select records the rookie for the user, and Next moves TheDraft to the
                        // following selection, before the cards, list and banner are refreshed.
                        TheDraft.Select(UserTeam, r);
                        TheDraft.Next();
                        UpdateDraftItem();
                        UpdateProspectList();
                        SetCurrentPick();
                    };
                    buttons[1].OnClick = async () =>
                    {
                        await PopupNavigation.Instance.PopAllAsync();
                    };
                    await PopupNavigation.Instance.PushAsync(new Alert(LegacyCore.Model.SportLeague.Instance.UserTeam, title, message, buttons, true, true));
                }
                else
                {
                    string title = "Warning!";
                    string message = "It's not your turn to pick! Do you want to sim to your next pick?";
                    List<CustomButton> buttons = LayoutFactory.GetButtons(new List<string>() { "SIM TO USER PICK", "DISMISS" }, new List<bool>() { false, true });
                    buttons[0].OnClick = async () =>
                    {
                        // BtnUser_Clicked sims up to the user's next pick, or the rest of the
                        // draft if the user owns no pick left.
                        BtnUser_Clicked();
                        await PopupNavigation.Instance.PopAllAsync();
                    };
                    buttons[1].OnClick = async () =>
                    {
                        await PopupNavigation.Instance.PopAllAsync();
                    };
                    await PopupNavigation.Instance.PushAsync(new Alert(LegacyCore.Model.SportLeague.Instance.UserTeam, title, message, buttons, true, true));
                }
            }
            else if (IsFantasyDraft)
            {
                var r = LegacyCore.Model.SportLeague.Instance.GetPlayer(id);
                Response response = LegacyCore.Model.SportLeague.Instance.Verification.CheckExpansionDraft(UserTeam.Players.Where(x => !x.AutoGenerated).ToArray(), r);
                if (response == 0)
                {
                    if (FantasyDraft.SelectingTeam.Id == UserTeam.Id)
                    {
                        string title = "Are you sure?";
                        string message = "Do you really want to select " + r.FirstName + " " + r.LastName + "?";
                        List<CustomButton> buttons = LayoutFactory.GetButtons(new List<string>() { "SELECT", "DISMISS" }, new List<bool>() { false, true });
                        buttons[0].OnClick = async () =>
                        {
                            await PopupNavigation.Instance.PopAllAsync();
                            FantasyDraft.Select(UserTeam, r);
                            UpdateFantasyDraftItem();
                            UpdateFantasyDraftList();
                            SetCurrentFantasyPick();
                            SetFantasyDraftTeamInformations();
                        };
                        buttons[1].OnClick = async () =>
                        {
                            await PopupNavigation.Instance.PopAllAsync();
                        };
                        await PopupNavigation.Instance.PushAsync(new Alert(LegacyCore.Model.SportLeague.Instance.UserTeam, title, message, buttons, true, true));
                    }
                    else
                    {
                        string title = "Warning!";
                        string message = "It's not your turn to pick! Do you want to sim to your next pick?";
                        List<CustomButton> buttons = LayoutFactory.GetButtons(new List<string>() { "SIM TO USER PICK", "DISMISS" }, new List<bool>() { false, true });
                        buttons[0].OnClick = async () =>
                        {
                            BtnUser3_Clicked();
                            await PopupNavigation.Instance.PopAllAsync();
                        };
                        buttons[1].OnClick = async () =>
                        {
                            await PopupNavigation.Instance.PopAllAsync();
                        };
                        await PopupNavigation.Instance.PushAsync(new Alert(LegacyCore.Model.SportLeague.Instance.UserTeam, title, message, buttons, true, true));
                    }
                }
                else
                {
                    await PopupNavigation.Instance.PushAsync(new Notification(Control.Controller.GetMessage(response), NotificationType.Error));
                }
            }
            else
            {
                var r = LegacyCore.Model.SportLeague.Instance.GetPlayer(id);
                // Starts at 0, the allowed value, so undoing an existing pick skips the
                // verification.
                Response response = 0;
                if (!Selected.Contains(r))
                {
                    // Checks the candidate against the players already in Selected.
                    response = LegacyCore.Model.SportLeague.Instance.Verification.CheckExpansionDraft(Selected, r);
                }

                if (response == 0)
                {
                    // The active team's slot. The list shows only that team's players, so a tapped
                    // player already in Selected sits in this slot.
                    int index = Teams.IndexOf(DraftActiveTeam);
                    bool back = false;
                    // Tapping the chosen player again undoes the pick: the slot and card are
                    // cleared, the row is unselected, and the active team stays put.
                    if (Selected.Contains(r))
                    {
                        Selected[index] = null;
                        DraftItems[index].Update(null, 1);
                        back = true;
                        int ide = ListView.Ids.IndexOf(r.Id);
                        if (ide >= 0)
                        {
                            ListView.UnSelect(ide);
                        }
                    }
                    else
                    {
                        // A new choice overwrites the slot, replacing any earlier pick from this
                        // team.
                        Selected[index] = r;
                        DraftItems[index].Update(r, 1);
                    }

                    if (!back)
                    {
                        // The strip scrolls to the new card except for the last two teams: with 10
                        // teams, indexes 0 to 7 scroll and 8 and 9 do not. On Android the scroll
                        // is started without being awaited.
                        if (index <= Teams.Count - 3)
                        {
                            if (Device.RuntimePlatform == Device.Android)
                            {
                                svSelection.ScrollToAsync(DraftItems[index].X, 0, true);
                            }
                            else
                            {
                                await svSelection.ScrollToAsync(DraftItems[index].X, 0, true);
                            }
                        }
                        // Moves on to the next team, wrapping from the last back to the first.
                        SetActiveTeam(Teams[GetNextIndex(true)]);
                    }
                    lblCurrentPick.Text = Selected.Where(x => x != null).Count((x => (x as BasketballLegacyManager.Model.Player).Position == BasketballLegacyManager.Utils.Position.CENTER)).ToString() + "C - " +
                    Selected.Where(x => x != null).Count((x => (x as BasketballLegacyManager.Model.Player).Position == BasketballLegacyManager.Utils.Position.POWER_FORWARD)) + "PF - " +
                    Selected.Where(x => x != null).Count((x => (x as BasketballLegacyManager.Model.Player).Position == BasketballLegacyManager.Utils.Position.POINT_GUARD)) + "PG - " +
                    Selected.Where(x => x != null).Count((x => (x as BasketballLegacyManager.Model.Player).Position == BasketballLegacyManager.Utils.Position.SMALL_FORWARD)) + "SF - " +
                    Selected.Where(x => x != null).Count((x => (x as BasketballLegacyManager.Model.Player).Position == BasketballLegacyManager.Utils.Position.SHOOTING_GUARD)) + "SG" +
                    (LegacyCore.Model.SportLeague.Instance.GameConfig.SalaryCap ? " | " + Conv.ToString(UserTeam.LineUp.SalaryEstimation(Selected.ToList())) + "/" + Conv.ToString(LegacyCore.Model.SportLeague.Instance.SoftSalaryCap) : "");

                    // Once no slot is null the draft is complete: the other two buttons hide,
                    // btnAction reads EXIT so BtnSimDraft2_Clicked calls ExitAction, and
                    // SetDraftResult runs. An undo that reopens a slot brings the buttons back.
                    if (Selected.Count(x => x == null) == 0)
                    {
                        btnSimPick.IsVisible = false;
                        btnUser.IsVisible = false;
                        btnAction.Text = "EXIT";
                        DraftDone = true;
                        if (!IsFantasyDraft)
                        {
                            SetDraftResult(UserTeam);
                        }
                    }
                    else
                    {
                        btnSimPick.IsVisible = true;
                        btnUser.IsVisible = true;
                        DraftDone = false;
                        btnSimPick.Text = DraftActiveTeam.City.ToUpper();
                    }

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ListView.Refresh();
                    });
                }
                else
                {
                    await PopupNavigation.Instance.PushAsync(new Notification(Control.Controller.GetMessage(response), NotificationType.Error));
                }
            }
        }

        /// <summary>
        /// Regular btnSimPick: sims a single pick and refreshes, or exits once the draft is done,
        /// when its label reads EXIT.
        /// </summary>
        private void BtnSimDraft_Clicked()
        {
            if (DraftDone)
            {
                ExitAction();
            }
            else
            {
                SimPick();
                UpdateDraftItem();
                UpdateProspectList();
                SetCurrentPick();
            }
        }

        /// <summary>
        /// Fantasy 'SIM DRAFT': shows a waiting popup and simulates every remaining pick. It then
        /// empties and hides the pool list, fills the cards and switches to the exit state. The
        /// busy flag makes repeat taps during the run return at once.
        /// </summary>
        private async void BtnSimDraft3_Clicked()
        {
            lock (lockTag)
            {
                if (tagOn3)
                {
                    return;
                }
                tagOn3 = true;
            }
            await PopupNavigation.Instance.PushAsync(new WaitingNotification(""));
            FantasyDraft.Sim();
            await PopupNavigation.Instance.PopAsync();
            ListView.RowItems.Clear();
            ListView.IsVisible = false;
            UpdateFantasyDraftItem();
            SetCurrentFantasyPick();
            SetExit();
            tagOn3 = false;
        }

        /// <summary>
        /// Expansion '&gt;' button: moves to the next team, wrapping at the end, or exits once
        /// every slot is filled.
        /// </summary>
        private void BtnSimDraft2_Clicked()
        {
            if (DraftDone)
            {
                ExitAction();
            }
            else
            {
                SetActiveTeam(Teams[GetNextIndex(true)]);
            }
        }

        /// <summary>
        /// Expansion city button: opens the team picker, whose Unfocused handler applies the
        /// choice.
        /// </summary>
        private void BtnRound2_Clicked()
        {
            if (DraftDone)
            {
                ExitAction();
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    picker.IsEnabled = true;
                    picker.Focus();
                });
            }
        }

        /// <summary>
        /// Returns the neighbouring index in Teams with wrap-around. With 5 teams, plus from index
        /// 4 gives 0 and minus from 0 gives 4. If DraftActiveTeam is not in Teams, IndexOf returns
        /// -1, so plus gives 0 and minus gives the last index.
        /// </summary>
        private int GetNextIndex(bool plus)
        {
            if (plus)
            {
                var i = Teams.IndexOf(DraftActiveTeam);
                int v = 0;
                if (i < Teams.Count - 1)
                {
                    v = i + 1;
                }
                return v;
            }
            else
            {
                var i = Teams.IndexOf(DraftActiveTeam);
                int v = Teams.Count - 1;
                if (i > 0)
                {
                    v = i - 1;
                }
                return v;
            }
        }

        /// <summary>
        /// Regular btnAction: opens the Sim Round / Sim Draft picker on the main thread, or exits
        /// when the draft is done.
        /// </summary>
        private void BtnRound_Clicked()
        {
            if (DraftDone)
            {
                ExitAction();
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    picker.IsEnabled = true;
                    picker.Focus();
                });
            }
        }

        /// <summary>
        /// Fantasy 'SIM ROUND': exits if the draft has ended; otherwise simulates a round. If that
        /// round ends the draft it switches to the exit state, and if not it prunes taken players
        /// from the list. It shares the busy flag with the other two fantasy sim buttons.
        /// </summary>
        private void BtnRound3_Clicked()
        {
            lock (lockTag)
            {
                if (tagOn3)
                {
                    return;
                }
                tagOn3 = true;
            }
            if (FantasyDraft.Ended)
            {
                ExitAction();
            }
            else
            {
                FantasyDraft.SimRound();
                UpdateFantasyDraftItem();
                SetCurrentFantasyPick();
                if (FantasyDraft.Ended)
                {
                    ListView.RowItems.Clear();
                    SetExit();
                }
                else
                {
                    UpdateFantasyDraftList();
                }
            }
            tagOn3 = false;
        }

        /// <summary>
        /// Regular btnUser: while picks remain, sims to the user's next pick through SimDraft, or
        /// through SimAll when the user owns no remaining pick, then refreshes list, cards and
        /// banner. The waiting popup is shown before and closed after, even when no picks remain.
        /// </summary>
        private async void BtnUser_Clicked()
        {
            await PopupNavigation.Instance.PushAsync(new WaitingNotification("Please wait..."));
            if (DraftPickList.Count(x => x.Total >= TheDraft.Selection) > 0)
            {
                if (DraftPickList.Count(x => x.Owner == UserTeam.Id && x.Total >= TheDraft.Selection) > 0)
                {
                    SimDraft();
                }
                else
                {
                    TheDraft.SimAll();
                }
                Control.Controller.SetInformation("Round: " + TheDraft.Round.ToString() + " Pick: " + TheDraft.Pick.ToString() + " Selection: " + TheDraft.Selection.ToString());
                UpdateProspectList();
                UpdateDraftItem();
                SetCurrentPick();
            }
            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Expansion '&lt;' button: moves to the previous team, wrapping from the first to the
        /// last, or exits once done.
        /// </summary>
        private void BtnUser2_Clicked()
        {
            if (DraftDone)
            {
                ExitAction();
            }
            else
            {
                SetActiveTeam(Teams[GetNextIndex(false)]);
            }
        }

        /// <summary>
        /// Fantasy btnUser: simulates until the user team's turn, then refreshes the summary, cards
        /// and banner. If that finished the draft, the list is cleared and the exit state set;
        /// otherwise taken players are pruned.
        /// </summary>
        private async void BtnUser3_Clicked()
        {
            lock (lockTag)
            {
                if (tagOn3)
                {
                    return;
                }
                tagOn3 = true;
            }
            await PopupNavigation.Instance.PushAsync(new WaitingNotification("Please wait..."));
            FantasyDraft.SimToTeam(UserTeam);
            SetFantasyDraftTeamInformations();
            UpdateFantasyDraftItem();
            SetCurrentFantasyPick();
            if (FantasyDraft.Ended)
            {
                ListView.RowItems.Clear();
                SetExit();
            }
            else
            {
                UpdateFantasyDraftList();
            }
            await PopupNavigation.Instance.PopAsync();
            tagOn3 = false;
        }

        private void SetFantasyDraftTeamInformations()
        {
            lblCurrentPick.Text =UserTeam.Players.Where(x => !x.AutoGenerated).Count((x => (x as BasketballLegacyManager.Model.Player).Position == BasketballLegacyManager.Utils.Position.CENTER)).ToString() + "C | " +
                UserTeam.Players.Where(x => !x.AutoGenerated).Count((x => (x as BasketballLegacyManager.Model.Player).Position == BasketballLegacyManager.Utils.Position.POWER_FORWARD)) + "PF | " +
                UserTeam.Players.Where(x => !x.AutoGenerated).Count((x => (x as BasketballLegacyManager.Model.Player).Position == BasketballLegacyManager.Utils.Position.POINT_GUARD)) + "PG | " +
                UserTeam.Players.Where(x => !x.AutoGenerated).Count((x => (x as BasketballLegacyManager.Model.Player).Position == BasketballLegacyManager.Utils.Position.SMALL_FORWARD)) + "SF | " +
                UserTeam.Players.Where(x => !x.AutoGenerated).Count((x => (x as BasketballLegacyManager.Model.Player).Position == BasketballLegacyManager.Utils.Position.SHOOTING_GUARD)) + "SG" +
                (LegacyCore.Model.SportLeague.Instance.GameConfig.SalaryCap ? " | " + Conv.ToString(UserTeam.CapSpend) + "/" + Conv.ToString(LegacyCore.Model.SportLeague.Instance.SoftSalaryCap) : "");
        }

        /// <summary>
        /// Simulates until the user's pick is on the clock. After each Sim it checks the owner of
        /// DraftPickList[Selection - 1] and recurses if that is another team. It stops when the
        /// user owns that pick or Selection passes the last pick. If Sim moves Selection from 9 to
        /// 10 and pick 10 is another team's, it calls itself again, returning once Selection
        /// reaches the user's pick 12.
        /// </summary>
        public void SimDraft()
        {
            TheDraft.Sim();
            if (TheDraft.Selection - 1 < DraftPickList.Count)
            {
                if (DraftPickList[TheDraft.Selection - 1].Owner != UserTeam.Id)
                {
                    SimDraft();
                }
            }
            Control.Controller.SetInformation("Round: " + TheDraft.Round.ToString() + " Pick: " + TheDraft.Pick.ToString() + " Selection: " + TheDraft.Selection.ToString());
        }

        /// <summary>
        /// A single Sim call can leave the round unchanged, so the method recurses until the round
        /// number moves. In the league's last round it simulates the rest of the draft in one call.
        /// </summary>
        private void SimRound()
        {
            if (TheDraft.Round == LegacyCore.Model.SportLeague.Instance.GameConfig.DraftRound)
            {
                TheDraft.SimAll();
            }
            else
            {
                // The round before this Sim, compared afterwards to tell whether the round has
                // moved on.
                var r = TheDraft.Round;
                TheDraft.Sim();
                if (r == TheDraft.Round || r == 7)
                {
                    SimRound();
                }
            }
            Control.Controller.SetInformation("Round: " + TheDraft.Round.ToString() + " Pick: " + TheDraft.Pick.ToString());
        }

        /// <summary>
        /// Simulates one selection only while Selection still points inside DraftPickList; past the
        /// end it only refreshes the information line.
        /// </summary>
        private void SimPick()
        {
            if (TheDraft.Selection - 1 < DraftPickList.Count)
            {
                TheDraft.Sim();
            }
            Control.Controller.SetInformation("Round: " + TheDraft.Round.ToString() + " Pick: " + TheDraft.Pick.ToString());
        }

        /// <summary>
        /// Removes rows whose rookie id is no longer among this year's eligible rookies in the
        /// league's RookieList. Ids are gathered first because removing from ListView.Ids while
        /// enumerating it would throw. Each removal takes the row and the id at the same position,
        /// keeping the two aligned. Afterwards the rows are re-striped and the controller grid is
        /// rebuilt for the changed rows.
        /// </summary>
        public void UpdateProspectList()
        {
            var lr = new List<int>();
            foreach (int id in ListView.Ids)
            {
                if (LegacyCore.Model.SportLeague.Instance.RookieList.Where(x => x.DraftEligibility == LegacyCore.Model.SportLeague.Instance.Year && x.Id == id).Count() == 0)
                {
                    lr.Add(id);
                }
            }

            foreach (int id in lr)
            {
                int i = ListView.Ids.IndexOf(id);
                if (i >= 0)
                {
                    ListView.RowItems.RemoveAt(i);
                    ListView.Ids.RemoveAt(i);
                }
            }
            // Re-striping restores alternation after removals: remaining rows get RowColor at even
            // positions and AlternateRowColor at odd ones.
            int ind = 0;
            foreach (RowItem row in ListView.RowItems)
            {
                row.UpdateBackgroundColor(ind % 2 == 0 ? Control.Controller.Theme.RowColor : Control.Controller.Theme.AlternateRowColor);
                ind++;
            }
            Device.BeginInvokeOnMainThread(() =>
            {
                ListView.Refresh();
            });
            SetGameController();
        }

        /// <summary>
        /// Same pruning for the fantasy list, against the players still in FantasyDraft.Players.
        /// The row removal is skipped when RowItems is empty, as after a sim handler has cleared
        /// it, but the id is still removed.
        /// </summary>
        public void UpdateFantasyDraftList()
        {
            var lr = new List<int>();
            foreach (int id in ListView.Ids)
            {
                if (FantasyDraft.Players.Where(x => x.Id == id).Count() == 0)
                {
                    lr.Add(id);
                }
            }

            foreach (int id in lr)
            {
                int i = ListView.Ids.IndexOf(id);
                if (ListView.RowItems.Count > 0)
                {
                    ListView.RowItems.RemoveAt(i);
                }
                ListView.Ids.RemoveAt(i);
            }
            int ind = 0;
            foreach (RowItem row in ListView.RowItems)
            {
                row.UpdateBackgroundColor(ind % 2 == 0 ? Control.Controller.Theme.RowColor : Control.Controller.Theme.AlternateRowColor);
                ind++;
            }
            ListView.Refresh();
            SetGameController();
        }

        /// <summary>
        /// Fills each user pick card once its selection has been made, with the rookie at index
        /// Total - 1 in TheDraft.RookieList. The card for selection 15 shows RookieList[14] once
        /// that list has at least 15 entries; until then the card is left as it was.
        /// </summary>
        public void UpdateDraftItem()
        {
            foreach (DraftItem d in DraftItems)
            {
                int s = d.Pick.Total - 1;
                if (TheDraft.RookieList.Count > s)
                {
                    d.Update(TheDraft.RookieList[s], 0);
                }
            }
        }

        /// <summary>
        /// Fills the round cards in order with the user team's entries from FantasyDraft.Selected:
        /// the first goes to card 0, the second to card 1, and entries beyond the number of cards
        /// are skipped.
        /// </summary>
        public void UpdateFantasyDraftItem()
        {
            var athlete = FantasyDraft.Selected.Where(x => x.TeamId == UserTeam.Id).ToList();
            int i = 0;
            foreach (LegacyCore.Model.Athlete a in athlete)
            {
                if (i < DraftItems.Count)
                {
                    DraftItems[i].Update(a, 2);
                    i++;
                }
            }
        }

        /// <summary>
        /// Rebuilds the pick strip from scratch on every appearance, filling picks already made
        /// from TheDraft.RookieList before Build. Once the draft is done, the strip is left empty.
        /// </summary>
        public void ResetDraftItem()
        {
            pickLayout.Children.Clear();
            DraftItems = new List<DraftItem>();
            if (!DraftDone)
            {
                foreach (LegacyCore.Model.LegacyPick pick in DraftPickList.Where(x => x.Owner == UserTeam.Id).OrderBy(x => x.Total))
                {
                    var d = new DraftItem(UserTeam, pick);
                    if (pick.Total <= TheDraft.RookieList.Count())
                    {
                        d.Rookie = TheDraft.RookieList[pick.Total - 1];
                    }
                    d.Build(0);
                    DraftItems.Add(d);
                    pickLayout.Children.Add(d);
                }
            }
        }

        /// <summary>
        /// Updates the banner for the pick on the clock. For round 2, pick 3, selection 33 it reads
        /// 'Current Pick: Round 2 Pick 3 (33)', with the owner's logo, and uses a fixed highlight
        /// background when the user owns the pick. When next year's pick list is empty or Selection
        /// is past the last pick, it shows the draft as over and calls SetExit.
        /// </summary>
        public void SetCurrentPick()
        {
            if (LegacyCore.Model.SportLeague.Instance.PickList.Where(x => x.Year == LegacyCore.Model.SportLeague.Instance.Year + 1).Count() > 0 && TheDraft.Selection <= DraftPickList.Count)
            {
                lblCurrentPick.Text = "Current Pick: Round " + TheDraft.Round.ToString() + " Pick " + TheDraft.Pick.ToString() + " (" + TheDraft.Selection.ToString() + ")";
                imgCurrentPick.Source = Control.Controller.GetTeamLogo(LegacyCore.Model.SportLeague.Instance.GetTeam(DraftPickList[TheDraft.Selection - 1].Owner), ImageSize.Small, false);
                if (DraftPickList[TheDraft.Selection - 1].Owner == UserTeam.Id)
                {
                    stkCurrentPick.BackgroundColor = Color.FromHex("#FFB300");
                }
                else
                {
                    stkCurrentPick.BackgroundColor = Theme.ContentColor;
                }
                // The text color is derived from the background just set, so the label stays
                // readable on either one.
                lblCurrentPick.TextColor = Control.Controller.GetTextColor(stkCurrentPick.BackgroundColor);
            }
            else
            {
                lblCurrentPick.Text = "The draft is over.";
                imgCurrentPick.Source = "";
                stkCurrentPick.BackgroundColor = Theme.ContentColor;
                lblCurrentPick.TextColor = Control.Controller.GetTextColor(stkCurrentPick.BackgroundColor);
                SetExit();
            }
        }

        /// <summary>
        /// Fantasy banner: the fixed highlight while the user team is selecting, the theme color
        /// otherwise; the label text comes from SetFantasyDraftTeamInformations. Once the draft has
        /// ended it shows the over message and calls SetExit.
        /// </summary>
        public void SetCurrentFantasyPick()
        {
            if (!FantasyDraft.Ended)
            {
                if (FantasyDraft.SelectingTeam.Id == UserTeam.Id)
                {
                    stkCurrentPick.BackgroundColor = Color.FromHex("#FFB300");
                }
                else
                {
                    stkCurrentPick.BackgroundColor = Theme.ContentColor;
                }
                lblCurrentPick.TextColor = Control.Controller.GetTextColor(stkCurrentPick.BackgroundColor);
                SetFantasyDraftTeamInformations();
            }
            else
            {
                lblCurrentPick.Text = "The draft is over.";
                imgCurrentPick.Source = "";
                stkCurrentPick.BackgroundColor = Theme.ContentColor;
                lblCurrentPick.TextColor = Control.Controller.GetTextColor(stkCurrentPick.BackgroundColor);
                SetExit();
            }
        }

        /// <summary>
        /// Puts the page into its finished state: btnAction and btnUser hide, DraftDone is set, and
        /// btnSimPick becomes the focused EXIT button. Its handler exits when DraftDone is set in
        /// regular mode, and when FantasyDraft.Ended is set in fantasy mode. Outside fantasy mode
        /// the list is replaced with the user's draft results.
        /// </summary>
        private void SetExit()
        {
            btnAction.IsVisible = false;
            btnUser.IsVisible = false;
            DraftDone = true;
            btnSimPick.Text = "EXIT";
            GameControllerArray.SetActive(btnSimPick);
            if (!IsFantasyDraft)
            {
                SetDraftResult(UserTeam);
            }
        }

        /// <summary>
        /// The buttons take the active team's primary color against the item background, and each
        /// button's text color is derived from its background.
        /// </summary>
        public override void SetColors()
        {
            layout.BackgroundColor = Theme.ContentColor;
            btnSimPick.BackgroundColor = Control.Controller.PrimaryColorFromBackground(this.ActiveTeam, Theme.ItemColor);
            btnAction.BackgroundColor = Control.Controller.PrimaryColorFromBackground(this.ActiveTeam, Theme.ItemColor);
            btnUser.BackgroundColor = Control.Controller.PrimaryColorFromBackground(this.ActiveTeam, Theme.ItemColor);
            btnSimPick.TextColor = Control.Controller.GetTextColor(btnSimPick.BackgroundColor);
            btnAction.TextColor = Control.Controller.GetTextColor(btnAction.BackgroundColor);
            btnUser.TextColor = Control.Controller.GetTextColor(btnUser.BackgroundColor);
            lblCurrentPick.TextColor = Theme.MainTextColor;
            stkBottom.BackgroundColor = Theme.ItemColor;
            svSelection.BackgroundColor = Theme.ItemColor;
        }

        /// <summary>
        /// The title names the mode; the regular draft uses next year's number, so league Year 10
        /// gives '11 Draft'.
        /// </summary>
        public override void SetText()
        {
            if (ExpansionDraft)
            {
                Title = "Expansion Draft";
            }
            else if (IsFantasyDraft)
            {
                Title = "Fantasy Draft";
            }
            else
            {
                Title = (LegacyCore.Model.SportLeague.Instance.Year + 1).ToString() + " Draft";
            }
            Control.Controller.SetTitle(Title);
        }

        public override void SetImages()
        {
        }

        /// <summary>
        /// Bottom-nav handlers mirror the shoulder buttons. Tab 2, which only the regular draft
        /// has, opens the 'Other' picker until the draft is done; tab 1 opens the draft board for
        /// the current mode.
        /// </summary>
        public override void SetGestures()
        {
            if (!IsFantasyDraft && !ExpansionDraft)
            {
                bottomNav.SetOnClick(2, () =>
                {
                    if (!DraftDone)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            pickerThirdPage.IsEnabled = true;
                            pickerThirdPage.Focus();
                        });
                    }
                }, false);
            }
            bottomNav.SetOnClick(1, () =>
            {
                if (IsFantasyDraft)
                {
                    Controller.Push(new DraftResultList(FantasyDraft));
                }
                else if (ExpansionDraft)
                {
                    Controller.Push(new DraftResultList(Teams, Selected));
                }
                else
                {
                    Controller.Push(new DraftResultList(TheDraft, DraftPickList));
                }
            }, false);
        }

        /// <summary>
        /// Leaves the draft; the constructors register it as the app's exit action, and it is
        /// cleared when leaving for Office or Calendar. Finished drafts go straight there, by
        /// FromOffice, restoring navigation with the Draft entry hidden. Unfinished drafts ask
        /// first: expansion can only quit to the main menu, fantasy can simulate the rest or quit,
        /// and the regular draft simulates the rest before leaving.
        /// </summary>
        private void ExitAction()
        {
            if (ExpansionDraft)
            {
                if (DraftDone)
                {
                    // Commits the Selected players through SetExpansionTeam before leaving.
                    LegacyCore.Model.SportLeague.Instance.SetExpansionTeam(Selected);
                    if (FromOffice)
                    {
                        Controller.ForcePush(new Office());
                    }
                    else
                    {
                        Controller.ForcePush(new Calendar());
                    }
                    Controller.App.SetAllVisible();
                    Control.Controller.SetSideBar();
                    Controller.App.SetInvisible(new List<string>() { "Draft" });
                    Controller.App.SetExitAction(null);
                }
                else
                {
                    List<CustomButton> buttons = LayoutFactory.GetButtons(new List<string>() { "EXIT", "CANCEL" }, new List<bool>() { false, true });
                    buttons[0].OnClick = async () =>
                    {
                        // Quitting an unfinished expansion draft pops to the root and shows the
                        // main menu without committing any pick.
                        await Controller.App.NavigationPage.PopToRootAsync();
                        Controller.App.SetMainMenu();
                        await PopupNavigation.Instance.PopAsync();
                    };
                    buttons[1].OnClick = async () =>
                    {
                        await PopupNavigation.Instance.PopAsync();
                    };
                    PopupNavigation.Instance.PushAsync(new Alert(UserTeam, "Exit", "What would you like to do?", buttons, true, false));
                }
            }
            else if (IsFantasyDraft)
            {
                if (!FantasyDraft.Ended)
                {
                    List<CustomButton> buttons = LayoutFactory.GetButtons(new List<string>() { "SIMULATE", "EXIT", "CANCEL" }, new List<bool>() { false, false, true });
                    buttons[0].OnClick = async () =>
                    {
                        // SIMULATE finishes the fantasy draft, restores the controller's UserTeam
                        // from the league, and leaves as if the draft had ended.
                        FantasyDraft.Sim();
                        Control.Controller.UserTeam = LegacyCore.Model.SportLeague.Instance.UserTeam;
                        await PopupNavigation.Instance.PopAsync();
                        if (FromOffice)
                        {
                            Controller.ForcePush(new Office());
                        }
                        else
                        {
                            Controller.ForcePush(new Calendar());
                        }
                        Controller.App.SetAllVisible();
                        Controller.SetSideBar();
                        Controller.App.SetInvisible(new List<string>() { "Draft" });
                        Controller.App.SetExitAction(null);
                    };
                    buttons[1].OnClick = async () =>
                    {
                        // EXIT returns to the main menu without simulating the rest of the fantasy
                        // draft.
                        await Controller.App.NavigationPage.PopToRootAsync();
                        Controller.App.SetMainMenu();
                        await PopupNavigation.Instance.PopAsync();
                    };
                    buttons[2].OnClick = async () =>
                    {
                        await PopupNavigation.Instance.PopAsync();
                    };
                    PopupNavigation.Instance.PushAsync(new Alert(UserTeam, "Exit", "What would you like to do?", buttons, true, true));
                }
                else
                {
                    Control.Controller.UserTeam = LegacyCore.Model.SportLeague.Instance.UserTeam;
                    if (FromOffice)
                    {
                        Controller.ForcePush(new Office());
                    }
                    else
                    {
                        Controller.ForcePush(new Calendar());
                    }
                    Controller.App.SetAllVisible();
                    Controller.SetSideBar();
                    Controller.App.SetInvisible(new List<string>() { "Draft" });
                    Controller.App.SetExitAction(null);
                }
            }
            else
            {
                if (!DraftDone)
                {
                    List<CustomButton> buttons = LayoutFactory.GetButtons(new List<string>() { "EXIT", "CANCEL" }, new List<bool>() { false, true });
                    buttons[0].OnClick = async () =>
                    {
                        // Exiting early simulates every remaining pick first, as the warning tells
                        // the user.
                        TheDraft.SimAll();
                        await PopupNavigation.Instance.PopAsync();
                        if (FromOffice)
                        {
                            Controller.ForcePush(new Office());
                        }
                        else
                        {
                            Controller.ForcePush(new Calendar());
                        }
                        Controller.App.SetAllVisible();
                        Controller.SetSideBar();
                        Controller.App.SetInvisible(new List<string>() { "Draft" });
                        Controller.App.SetExitAction(null);
                    };
                    buttons[1].OnClick = async () =>
                    {
                        await PopupNavigation.Instance.PopAsync();
                    };
                    PopupNavigation.Instance.PushAsync(new Alert(UserTeam, "Warning", "If you exit, the draft will be simulated", buttons, true, true));
                }
                else
                {
                    if (FromOffice)
                    {
                        Controller.ForcePush(new Office());
                    }
                    else
                    {
                        Controller.ForcePush(new Calendar());
                    }
                    Controller.App.SetAllVisible();
                    Controller.SetSideBar();
                    Controller.App.SetInvisible(new List<string>() { "Draft" });
                    Controller.App.SetExitAction(null);
                }
            }
        }

        public override void SetToolbar()
        {
            
        }
    }
}
