/*
 * Shows a basketball team's lineup as PositionLineupCard rows in four groups tagged by Meta: 0
 * starting five, 1 bench, 2 scratched, 3 injured. One constructor builds the user's editable page,
 * and the other builds a read-only browser over a list of teams with a picker. Both call
 * Constructor, which builds the cards (SetPlayers), applies colours and ratings (SetTeam),
 * reapplies minute mode and registers the game-controller row. LineupCards is the shared list that
 * click, swap and minute handlers search by Meta, position label and athlete. MinuteAvailable
 * carries the unassigned minutes of the edited position between SetMinute, SetMinuteMode and
 * SetMinuteRemainingLabel, and swaps and minute commits write into Team.LineUp before the affected
 * cards are repainted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BasketballLegacyManager.Model;
using BasketballLegacyManager.Utils;
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Notifications;
using BLM21.Renderer;
using BLM21.Visual;
using LegacyCore.Model;
using LegacyCore.Utils;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace BLM21.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Lineup : HLMPage, IOnTeamChanged
    {
        private Color SecondaryColor { get; set; }
        /// <summary>
        /// Team whose lineup is shown. League switches, the picker and both OnTeamChanged methods
        /// replace it, and the cards are then rebuilt from its LineUp.
        /// </summary>
        private LegacyTeam Team { get; set; }
        /// <summary>
        /// Index of the active display badge, matched against badge order in SetSelectedBadgeColor;
        /// it is also passed with FromLeague to every card's SetViewMode.
        /// </summary>
        private int ViewMode { get; set; }
        private bool Lock { get; set; }
        /// <summary>
        /// Page index kept so that OnTeamChanged can rerun Constructor with it.
        /// </summary>
        private int ActivePage { get; set; }
        /// <summary>
        /// League context handed to each card's SetViewMode; it is refreshed from the active league
        /// whenever the team changes.
        /// </summary>
        private LeagueId FromLeague { get; set; }
        /// <summary>
        /// True on the browse page: taps open player cards instead of selecting them, and
        /// SetMinuteMode returns at once.
        /// </summary>
        private bool ReadOnly { get; set; }
        private bool ViewOnly { get; set; }
        /// <summary>
        /// True while the minute editor is open; swap taps and the best-lines menu are ignored
        /// during it.
        /// </summary>
        private bool EditMinuteMode { get; set; }
        /// <summary>
        /// Every card currently built, across all groups. Each builder removes only its own Meta
        /// before re-adding, so rebuilding one group leaves the other groups' cards in place.
        /// </summary>
        private List<PositionLineupCard> LineupCards { get; set; }
        /// <summary>
        /// Recreated empty by SetBench. SetMinuteMode loops over it, so SetBench must have run
        /// before minute mode is touched.
        /// </summary>
        private List<StackLayout> Separators { get; set; }
        /// <summary>
        /// Minutes of the edited position not yet assigned. SetMinuteRemainingLabel and SetMinute
        /// write it, and minute mode can only be left while it is 0.
        /// </summary>
        private int MinuteAvailable { get; set; }
        /// <summary>
        /// Position whose minutes are being edited. The save path and the best-minutes link read
        /// this value rather than the argument passed when leaving.
        /// </summary>
        private Position MinutePositionSelected { get; set; }
        /// <summary>
        /// Teams offered by the picker, in the same order as its ItemsSource; it stays null on the
        /// user's own page.
        /// </summary>
        private List<LegacyTeam> Teams { get; set; }

        #region Constructor

        /// <summary>
        /// This is the user's own editable lineup. Without a forced league it follows the active
        /// team and league. A minor-league request shows the user's minor-league team, any other
        /// league the user's team.
        /// </summary>
        public Lineup(int page = 0, LeagueId? forceLeague = null, int viewMode = (int)DisplayMode.Information) : base(true)
        {
            if (forceLeague == null)
            {
                Team = SportLeague.Instance.ActiveTeam;
                FromLeague = SportLeague.Instance.ActiveLeague;
            }
            else
            {
                if (forceLeague == LeagueId.MinorLeague)
                {
                    Team = SportLeague.Instance.MinorUserTeam;
                }
                else
                {
                    Team = SportLeague.Instance.UserTeam;
                }
                FromLeague = forceLeague.Value;
            }          

            // The XAML-named controls used below are created by InitializeComponent, so it has to
            // run before any of them are touched.
            InitializeComponent();
            Render();

            // LineupCards must exist before Constructor runs, because every group builder calls
            // RemoveAll on it.
            LineupCards = new List<PositionLineupCard>();
            ViewOnly = false;
            ReadOnly = false;
            ViewMode = viewMode;
            EditMinuteMode = false;

            ControllerGestures();

            bottomNav.AddPages(new List<string>() { "Lineup", "Browse" });
            // Browse opens a read-only Lineup over every team in the active list except the active
            // one, sorted by city name. Passing null as the team makes that page show the first
            // team of the list.
            bottomNav.SetOnClick(1, () => Controller.Push(new Lineup(null, SportLeague.Instance.ActiveTeamList.Where(x => x.Id != ActiveTeam.Id).OrderBy(x => x.CityName).ToList(), FromLeague, true, ViewMode), true));
            Constructor(page);
          
			// League toggle: during the season it asks the app to switch league, and in the
			// off-season it only shows an error notification.
			if (SportLeague.Instance.GameConfig.MinorLeague)
			{
				ToolbarItems.Add(new ToolbarItem("League", "icrenew.png", () => {

					if (!SportLeague.Instance.Today.OffSeason)
					{
                        Controller.App.OnLeagueChanged();
					}
					else
					{
						Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Notification("Minor SportLeague.Instance will be available on september 1st", NotificationType.Error), true);
					}
				}, ToolbarItemOrder.Default, 0));
			}
        }

        /// <summary>
        /// Read-only browse page over a list of teams. When team is null the first entry of teams
        /// is shown, and showSalaryCap false hides the cap and status line.
        /// </summary>
        public Lineup(LegacyTeam team, List<LegacyTeam> teams, LeagueId forceLeague, bool showSalaryCap = true, int viewMode = (int)DisplayMode.Information) : base(true)
        {
            Teams = teams;
            Team = team == null ? Teams[0] : team;

            FromLeague = forceLeague;
            ViewMode = viewMode;

            InitializeComponent();
            Render();

            // Picker labels are city names in list order, so TeamPicker_Unfocused can use
            // SelectedIndex directly as an index into Teams.
            var _teamList = new List<string>();
            foreach (var t in Teams)
            {
                _teamList.Add(t.CityName);
            }

            teamPicker.ItemsSource = _teamList;

            LineupCards = new List<PositionLineupCard>();
            // Browse mode: nothing here can be selected, swapped or edited.
            ViewOnly = true;
            ReadOnly = true;
            EditMinuteMode = false;

            ControllerGestures();

            // Navigation and the minute editor are hidden because this page cannot edit.
            bottomNav.IsVisible = false;
            stkEditMinutes.IsVisible = false;
            Constructor(0);

            // The title is set after Constructor because Constructor overwrites it with "Lineup".
            Title = Team.CityName;
            Controller.SetToolbarColor(Controller.GetPrimaryColor(Team));

            // When a team list is given, the settings icon becomes a filter button that focuses
            // the team picker (see SetGestures).
            if (teams == null) 
            {
                settingBackground.IsVisible = false;
            }
            else
            {
                settingBackground.IsVisible = true;
                settingBackground.Source = "icfilter.png";
            }


            if (SportLeague.Instance.GameConfig.MinorLeague)
            {
                ToolbarItems.Add(new ToolbarItem("League", "icrenew.png", () => {

                    if (!SportLeague.Instance.Today.OffSeason)
                    {
                        Controller.App.OnLeagueChanged();
                    }
                    else
                    {
                        Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Notification("Minor SportLeague.Instance will be available on september 1st", NotificationType.Error), true);
                    }
                }, ToolbarItemOrder.Default, 0));
            }

            // Without the salary-cap flag the cap space and status line is not shown at all.
            if(!showSalaryCap)
            {
                lblTeamInformation.IsVisible = false;
            }
        }

        /// <summary>
        /// Maps controller input: the left stick scrolls the content, a shoulder press clicks the
        /// Browse tab, and the triggers do nothing.
        /// </summary>
        private void ControllerGestures()
        {
            LeftThumbStick = (x, y) =>
            {
                LayoutFactory.ScrollViewScroll(svO, xLayout, y);
            };

            Shoulder = (left) =>
            {
                bottomNav.Click(1);
            };

            Trigger = (left) =>
            {
            };

            // Only a focused element whose runtime type is exactly LineupCard responds, because an
            // exact type comparison does not match derived types.
            ButtonX = () =>
            {
                var c = GameControllerArray.Get();
                if (c != null && c.GetType() == typeof(LineupCard))
                {
                    ((LineupCard)c).LongPressedEvent();
                }
            };

            // Y behaves like the League toolbar item that the constructors add.
            ButtonY = () =>
            {
                if (SportLeague.Instance.GameConfig.MinorLeague)
                {
                    if (!SportLeague.Instance.Today.OffSeason)
                    {
                        Controller.App.OnLeagueChanged();
                    }
                    else
                    {
                        Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Notification("Minor SportLeague.Instance will be available on september 1st", NotificationType.Error), true);
                    }
                }
            };
        }

        /// <summary>
        /// Resets controller navigation: it clears the rows, binds the scroll view, scrolls to the
        /// top without animation and registers the settings icon as the only navigable row.
        /// </summary>
        private void SetGameController()
        {
            GameControllerArray.ClearRows();
            GameControllerArray.ScrollView = svO;
            svO.ScrollToAsync(0, 0, false);
            GameControllerArray.AddRow(new List<IGameController>() { settingBackground});
        }

        /// <summary>
        /// Build sequence shared by both constructors and both team-change paths. SetPlayers has to
        /// come before SetMinuteMode, because SetBench creates the Separators list that
        /// SetMinuteMode iterates. The minute-mode call reapplies the current EditMinuteMode flag,
        /// and on the read-only page it returns immediately.
        /// </summary>
        private void Constructor(int page)
        {
            ActivePage = page;
            Title = "Lineup";

            // No settings icon is shown during the off-season; SetGestures also refuses best lines
            // then.
            if (SportLeague.Instance.Today.OffSeason)
            {
                settingBackground.IsVisible = false;
            }

            SetPlayers();
            SetTeam();
            SetMinuteMode(EditMinuteMode, Position.Remplacant);

            SetGameController();
        }

        /// <summary>
        /// Builds the four groups in order: starters, bench, scratched, injured. Each step clears
        /// only its own container and its own Meta entries.
        /// </summary>
        private void SetPlayers()
        {
            SetStartingFive();
            SetBench();
            SetScratched();
            SetInjured();
        }

        private void SetTeam()
        {
            // Team colours drive the header, the settings icon and the four display badges.
            teamBackgroundColor.BackgroundColor = Controller.GetPrimaryColor(Team);
            teamLogo.Source = Controller.GetTeamLogo(Team, ImageSize.Medium);

            settingBackground.IconBackgroundColor = Controller.GetPrimaryColor(Team);

            // The save button uses a team colour adjusted for the content background, and its text
            // colour is derived from that result.
            btnSaveMinutes.BackgroundColor = Controller.PrimaryColorFromBackground(Team, Controller.Theme.ContentColor);
            btnSaveMinutes.TextColor = Controller.GetTextColor(btnSaveMinutes.BackgroundColor);

            badgeInfo.SetColors(Controller.GetPrimaryColor(Team));
            badgeStats.SetColors(Controller.GetPrimaryColor(Team));
            badgeContract.SetColors(Controller.GetPrimaryColor(Team));
            badgePotential.SetColors(Controller.GetPrimaryColor(Team));

            SetTeamOverall();
            SetSelectedBadgeColor();

            // Reapplies the current display mode to all cards that were just built.
            UpdateLineupCardViewMode();
        }

        /// <summary>
        /// Offense and Defense are treated as 0 to 100 ratings. For example, an Offense of 78
        /// becomes Percent 0.78 and the label "78".
        /// </summary>
        private void SetTeamOverall()
        {
            progressOffense.Percent = (Team as Team).Offense / 100f;
            progressDefense.Percent = (Team as Team).Defense / 100f;

            progressOffense.Number = Convert.ToInt32(progressOffense.Percent * 100).ToString();
            progressDefense.Number = Convert.ToInt32(progressDefense.Percent * 100).ToString();

            lblTeamInformation.Text = "Status: " + Team.Status.ToString();

            // With a salary cap the cap space is added in front, giving "Cap space: <amount>
            // Status: <status>".
            if (SportLeague.Instance.GameConfig.SalaryCap)
                lblTeamInformation.Text = "Cap space: " + Conv.ToString(Team.CapSpace) + " " + lblTeamInformation.Text;
        }

        /// <summary>
        /// Rebuilds the starter cards (Meta 0). Card i shows the athlete stored at
        /// GetStartingFiveIndexFromPosition((Position)i), so the cards follow positions 0 to 4 and
        /// not the order of the array.
        /// </summary>
        private void SetStartingFive()
        {
            stkStartingFive.Children.Clear();
            var meta = 0;
            // Removing the previous starter cards keeps LineupCards free of duplicates when only
            // this group is rebuilt.
            LineupCards.RemoveAll(x => x.Meta == meta);

            var basketballLineup = (Team.LineUp as BasketballLegacyManager.Model.Lineup);
            var startingFive = basketballLineup.GetStartingFive();
            int[] positionListEnum = { 0, 1, 2, 3, 4 };
            var dts = new List<Athlete> { startingFive[basketballLineup.GetStartingFiveIndexFromPosition((Position)positionListEnum[0])], startingFive[basketballLineup.GetStartingFiveIndexFromPosition((Position)positionListEnum[1])], startingFive[basketballLineup.GetStartingFiveIndexFromPosition((Position)positionListEnum[2])], startingFive[basketballLineup.GetStartingFiveIndexFromPosition((Position)positionListEnum[3])], startingFive[basketballLineup.GetStartingFiveIndexFromPosition((Position)positionListEnum[4])] };

            int i = 0;
            foreach (var p in (dts))
            {
                var position = (Position)positionListEnum[i];
                var card = new PositionLineupCard();
                card.Meta = meta;
                // The label is the Position's ToString. Click and minute code later recover the
                // Position by matching this text, so it must stay the enum name.
                card.SetPlayer(p, Team, positionListEnum[i], ((Position)positionListEnum[i]).ToString(), true);
                card.SetViewMode(ViewMode, FromLeague);

                // Only the user's own team gets selectable cards.
                card.IsSelectable = Team.Id == UserTeam.Id;
                card.OnClick = (isSelected) =>
                {
                    LineupCardOnClick(card, isSelected);
                };
                card.OnLongClick = () =>
                {
                    LineupCardOnLongClick(card);
                };
                // position is a local of each iteration, so each card opens minute mode for its
                // own slot.
                card.OnRightPanelClick = () =>
                {
                    SetMinuteMode(true, position);
                };
                // Plus and minus step by 1 minute and long presses by 10; SetMinute clamps both.
                card.OnButtonPlus = () =>
                {
                    SetMinute(true, card, 1);
                };
                card.OnButtonLongPlus = () =>
                {
                    SetMinute(true, card, 10);
                };
                card.OnButtonMinus = () =>
                {
                    SetMinute(false, card, 1);
                };
                card.OnButtonLongMinus = () =>
                {
                    SetMinute(false, card, 10);
                };

                LineupCards.Add(card);
                stkStartingFive.Children.Add(card);

                i++;
            }
        }

        /// <summary>
        /// Rebuilds the bench cards (Meta 1), sorted by position and then by overall with the
        /// highest first, and starts a fresh Separators list.
        /// </summary>
        private void SetBench()
        {
            stkBench.Children.Clear();
            var meta = 1;
            Separators = new List<StackLayout>();
            LineupCards.RemoveAll(x => x.Meta == meta);

            var basketballLineup = (Team.LineUp as BasketballLegacyManager.Model.Lineup);

            var orderedPlayers = basketballLineup.GetBench().OrderBy(x => x.GetPosition()).ThenByDescending(x => x.Overall).ToList();


            foreach (var p in orderedPlayers)
            {
                var card = new PositionLineupCard();

                card.Meta = meta;

                // The label is "BN", so bench cards find their minute group through the athlete's
                // position rather than through the label.
                card.SetPlayer(p, Team, p.GetPosition(), "BN", true);
                card.SetViewMode(ViewMode, FromLeague);

                card.IsSelectable = Team.Id == UserTeam.Id;
                card.OnClick = (isSelected) =>
                {
                    LineupCardOnClick(card, isSelected);
                };
                // Minute mode opens for the card's own position.
                card.OnRightPanelClick = () =>
                {
                    SetMinuteMode(true, (Position)card.Position);
                };
                card.OnLongClick = () =>
                {
                    LineupCardOnLongClick(card);
                };
                card.OnButtonPlus = () =>
                {
                    SetMinute(true, card, 1);
                };
                card.OnButtonLongPlus = () =>
                {
                    SetMinute(true, card, 10);
                };
                card.OnButtonMinus = () =>
                {
                    SetMinute(false, card, 1);
                };
                card.OnButtonLongMinus = () =>
                {
                    SetMinute(false, card, 10);
                };

                LineupCards.Add(card);
                stkBench.Children.Add(card);
            }
        }

        /// <summary>
        /// Scratched cards (Meta 2) get no minute handlers, because minute mode never shows this
        /// group.
        /// </summary>
        private void SetScratched()
        {
            var players = ((Team.LineUp as BasketballLegacyManager.Model.Lineup).GetScratched()).OrderBy(x => x.GetShortPositionString()).ToList();

            // The old cards are removed first, and the whole container is hidden when
            // there are no scratched players.
            stkScratched.Children.Clear();
            var meta = 2;
            LineupCards.RemoveAll(x => x.Meta == meta);
            stkScratchedContainer.IsVisible = players.Count > 0;
            if (players.Count > 0)
            {
                foreach (var p in (players))
                {
                    var card = new PositionLineupCard();
                    card.Meta = meta;
                    // The label is "SC".
                    card.SetPlayer(p, Team, p.GetPosition(), "SC", false);
                    card.SetViewMode(ViewMode, FromLeague);

                    card.IsSelectable = Team.Id == UserTeam.Id;
                    card.OnClick = (isSelected) =>
                    {
                        LineupCardOnClick(card, isSelected);
                    };
                    card.OnLongClick = () =>
                    {
                        LineupCardOnLongClick(card);
                    };

                    LineupCards.Add(card);
                    stkScratched.Children.Add(card);
                }
            }
        }

        /// <summary>
        /// Injured cards (Meta 3) use the warning style and cannot be selected, so a tap and a long
        /// press both open the player's card.
        /// </summary>
        private void SetInjured()
        {
            var players = ((Team.LineUp as BasketballLegacyManager.Model.Lineup).GetInjured().OrderBy(x => x.GetPosition())).ToList();

            // The old cards are removed first, and the whole container is hidden when
            // there are no injured players.
            stkInjury.Children.Clear();
            var meta = 3;
            LineupCards.RemoveAll(x => x.Meta == meta);
            stkInjuryContainer.IsVisible = players.Count > 0;
            if (players.Count > 0)
            {
                foreach (var p in (players))
                {
                    var card = new PositionLineupCard();
                    card.Meta = meta;
                    card.SetPlayer(p, Team, p.GetPosition(), "IR", true);
                    card.SetWarningStyle();
                    card.SetViewMode(ViewMode, FromLeague);

                    card.IsSelectable = false;
                    card.OnClick = (isSelected) =>
                    {
                        LineupCardOnLongClick(card);
                    };
                    card.OnLongClick = () =>
                    {
                        LineupCardOnLongClick(card);
                    };

                    LineupCards.Add(card);
                    stkInjury.Children.Add(card);
                }
            }
        }

        /// <summary>
        /// Opens a detail page: a RookieCard when the athlete's Id is found in the rookie list as a
        /// Rookie, otherwise a PlayerCard. A card without an athlete does nothing.
        /// </summary>
        private void LineupCardOnLongClick(PositionLineupCard card)
        {
            if (card.Athlete != null)
            {
                var r = SportLeague.Instance.RookieList.FirstOrDefault(x => x.Id == card.Athlete.Id) as BasketballLegacyManager.Model.Rookie;

                if (r == null)
                    Controller.Push(new PlayerCard(card.Athlete, true), true);
                else
                    Controller.Push(new RookieCard(r), true);
            }
        }

        /// <summary>
        /// Two-tap swap, driven by how many cards are selected when it runs: 0, 1 or 2. It acts
        /// only on an editable page outside minute mode.
        /// </summary>
        private void LineupCardOnClick(PositionLineupCard card, bool isSelected)
        {
            if (!ReadOnly && !EditMinuteMode)
            {
                var lineup = (Team.LineUp as BasketballLegacyManager.Model.Lineup);

                // Nothing selected: every bench and scratched card becomes usable again.
                if (LineupCards.Count(x => x.IsSelected) == 0)
                {
                    foreach (var c in LineupCards.Where(x => x.Meta == 1 || x.Meta == 2))
                    {
                        c.Enable();
                    }
                }
                else if (LineupCards.Count(x => x.IsSelected) == 1)
                {
                    // One selected: picking a bench or scratched card disables the rest of its own
                    // group, so the second pick must be a starter or a card from the other group.
                    if (card.Meta == 1 || card.Meta == 2)
                    {
                        foreach (var c in LineupCards.Where(x => x.Meta == card.Meta && x != card))
                        {
                            c.Disable();
                        }
                    }
                }
                else if (LineupCards.Count(x => x.IsSelected) == 2)
                {
                    // Two selected: the other selected card is the swap partner. Its athletes and
                    // positions are copied before SetPlayer overwrites them.
                    var otherCard = LineupCards.First(x => x.IsSelected && x != card);

                    var athlete = card.Athlete;
                    var otherAthlete = otherCard.Athlete;

                    var cardPosition = card.Position;
                    var otherCardPosition = otherCard.Position;
                    var autoMinutes = new List<int>();

                    // Si other player vide
                    if (otherCard.Athlete == null && (otherCard.Meta == 0))
                    {
                        // An empty starter slot has no athlete to locate, so the slot index is
                        // resolved from its label (the Position whose name equals the text) and
                        // passed to Switch.
                        var posP = LegacyCore.Utils.Enum<Position>.ToList().First(x => x.ToString() == otherCard.PositionLabel.Text);
                        Team.LineUp.Switch(otherCard.Athlete, athlete, lineup.GetStartingFiveIndexFromPosition(posP));
                        otherCard.SetPlayer(athlete, Team, cardPosition, otherCard.PositionLabel.Text, otherCard.Meta != 2);
                        card.SetPlayer(otherAthlete, Team, otherCard.Position, card.PositionLabel.Text, card.Meta != 2);
                    }
                    else if (card.Athlete == null && (card.Meta == 0))
                    {
                        // This is the same as above with the roles reversed: the clicked card is
                        // the empty starter slot.
                        var posOtherP = LegacyCore.Utils.Enum<Position>.ToList().First(x => x.ToString() == card.PositionLabel.Text);
                        Team.LineUp.Switch(otherCard.Athlete, athlete, lineup.GetStartingFiveIndexFromPosition(posOtherP));
                        card.SetPlayer(otherAthlete, Team, otherCard.Position, card.PositionLabel.Text, card.Meta != 2);
                        otherCard.SetPlayer(athlete, Team, cardPosition, otherCard.PositionLabel.Text, otherCard.Meta != 2);
                    }
                    else
                    {
                        // Otherwise Switch is called with the two athletes only, and the cards
                        // exchange athletes and positions.
                        Team.LineUp.Switch(otherCard.Athlete, athlete);
                        otherCard.SetPlayer(athlete, Team, cardPosition, otherCard.PositionLabel.Text, otherCard.Meta != 2);
                        card.SetPlayer(otherAthlete, Team, otherCardPosition, card.PositionLabel.Text, card.Meta != 2);
                    }

                    // A non-starter card left without an athlete is hidden. A card that still
                    // holds an athlete adds that athlete's position to the minute recheck.
                    if (card.Meta > 0 && card.Athlete == null)
                    {
                        card.IsVisible = false;
                    }
                    else if (card.Athlete != null)
                    {
                        autoMinutes.Add(card.Athlete.GetPosition());
                    }

                    if (otherCard.Meta > 0 && otherCard.Athlete == null)
                    {
                        otherCard.IsVisible = false;
                    }
                    else if (otherCard.Athlete != null)
                    {
                        autoMinutes.Add(otherCard.Athlete.GetPosition());
                    }

                    // A starter slot also adds the position named by its label, because that
                    // slot's minute group changed.
                    if (card.Meta == 0)
                    {
                        var thispos = LegacyCore.Utils.Enum<Position>.ToList().First(x => x.ToString() == card.PositionLabel.Text);
                        autoMinutes.Add((int)thispos);
                    }


                    if (otherCard.Meta == 0)
                    {
                        var otherpos = LegacyCore.Utils.Enum<Position>.ToList().First(x => x.ToString() == otherCard.PositionLabel.Text);
                        autoMinutes.Add((int)otherpos);
                    }

                    // For each affected position, the starter slot with that label and every
                    // non-starter card whose athlete plays it are marked valid only when the model
                    // reports 0 available minutes. Example: bench card with a position-1 athlete
                    // swapped with slot 3, whose starter's GetPosition is 3, gives {3, 1, 3}. A
                    // repeated position only repeats the check.
                    foreach (var p in autoMinutes)
                    {
                        var pos = (Position)p;
                        var positionCards = new List<PositionLineupCard>
                        {
                            LineupCards.First(x => x.PositionLabel.Text == pos.ToString())
                        };
                        positionCards.AddRange(LineupCards.Where(x => x.Meta > 0 && x.Athlete != null && x.Athlete.GetPosition() == p).ToList());

                        foreach (var pc in positionCards)
                        {
                            pc.SetIsMinuteValid(lineup.GetAvailableMinutes(pos) == 0);
                        }
                    }

                    // Both cards are deselected and the bench and scratched groups are re-enabled
                    // for the next swap; ratings refresh because the lineup changed.
                    card.IsSelected = false;
                    card.SetSelectedStyle(false);

                    otherCard.IsSelected = false;
                    otherCard.SetSelectedStyle(false);

                    SetTeamOverall();

                    foreach (var c in LineupCards.Where(x => x.Meta == 1 || x.Meta == 2))
                    {
                        c.Enable();
                    }
                }
            }
            else if (ReadOnly && !EditMinuteMode)
            {
                // On the read-only page a tap just opens the player's card; in minute mode taps do
                // nothing.
                LineupCardOnLongClick(card);
            }
        }

        /// <summary>
        /// Builds a popup list of places to move this card's athlete. The first column of each row
        /// is its index i, and ids receives the matching id in the same order, because Press maps
        /// the tapped index back through lv.GetId. Ids -2 and -1 mark "Add to starters" and "Add to
        /// bench", while other rows carry athlete Ids.
        /// </summary>
        private void BuildQuickList(PositionLineupCard card)
        {
            var row = new List<string[]>();
            var ids = new List<int>();

            int i = 0;

            var lineup = (Team.LineUp as BasketballLegacyManager.Model.Lineup);
            var athleteId = card.Athlete == null ? -1 : card.Athlete.Id;

            var positionList = LegacyCore.Utils.Enum<Position>.ToList();
            // Other rostered athletes of the card's position, with the best overall first.
            var onRosterAthletes = lineup.GetOnRoster().Where(x => x != null && x.GetPosition() == card.Position && x.Id != athleteId).ToList().OrderByDescending(x => x.Overall).ToList();

            var hasEmptyCardInStartingPosition = false;

            // If another empty starter slot has the same position, "Add to starters" is offered as
            // the first row.
            if (LineupCards.Count(x => x != card && x.Meta == 0 && x.Athlete == null && x.Position == card.Position) > 0)
            {
                row.Add(new string[] { (i).ToString(), " ?", "Add to starters", "", "", "", "" });
                ids.Add(-2);
                i++;
                hasEmptyCardInStartingPosition = true;
            }


            // One row per Position value, showing the athlete stored in that starting slot and
            // skipping this card's own athlete. The MIN column comes from the minutes stored in
            // the model.
            foreach (var pos in positionList)
            {
                var athletePos = lineup.Players[lineup.GetStartingFiveIndexFromPosition(pos)];

                if (athletePos.Id == athleteId)
                    continue;

                row.Add(new string[] { (i).ToString(), " " + pos.ToString(), athletePos.ShortName.ToString(), (Team.LineUp as BasketballLegacyManager.Model.Lineup).GetMinutes(athletePos).ToString(), athletePos.Overall.ToString(), athletePos.Age.ToString(), athletePos.GetShortPlayerTypeString() });
                ids.Add(athletePos.Id);
                i++;
            }

            foreach (var athlete in onRosterAthletes)
            {
                row.Add(new string[] { (i).ToString(), " ?", athlete.ShortName.ToString(), (Team.LineUp as BasketballLegacyManager.Model.Lineup).GetMinutes(athlete).ToString(), athlete.Overall.ToString(), athlete.Age.ToString(), athlete.GetShortPlayerTypeString() });
                ids.Add(athlete.Id);
                i++;
            }

            //Bench
            if (!hasEmptyCardInStartingPosition && Team.LineUp.GetOnLineup().Count < SportLeague.Instance.MaxOnLineup && card.Athlete != null && Team.LineUp.IsScratched(card.Athlete))
            {
                // Offered only for a scratched athlete, when the lineup is below MaxOnLineup and
                // no empty starter slot was offered; i is not advanced because this is the last
                // row.
                row.Add(new string[] { (i).ToString(), " BN", "Add to bench", "", "", "", "" });
                ids.Add(-1);
            }

            var rowHeader = new string[] { "", "POS", "NAME", "MIN", "OVR", "AGE", "TYPE" };

            var lv = new Renderer.DataListView(row, rowHeader, Controller.Theme.RowColor, Controller.Theme.AlternateRowColor);
            // The index column gets zero width, so it is carried for Press without taking visible
            // space.
            lv.Width = new int[] { 0, Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.Name), Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.TripleStat) };
            lv.HeaderTextColor = Xamarin.Forms.Color.White;
            lv.SetId(ids);
            lv.SetIsBounceEnabled(false);
            lv.TextAlignment = new TextAlignment[] { TextAlignment.Center, TextAlignment.Start, TextAlignment.Start, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center };
            lv.Press = (o) =>
            {
                // The tapped row's first column is the index used to fetch its id.
                int index = Convert.ToInt32(((IOnClick)o).Text);
                int id = lv.GetId(index);

                // The card's contents are copied first because SetPlayer below replaces them.
                var cardPlayerCopy = card.Athlete;
                var cardPositionCopy = card.Position;

                //bench
                if (id == -1)
                {
                    // Add to bench: the model unscratches the athlete, the bench group is rebuilt
                    // to include him, and this card is emptied and hidden.
                    Team.LineUp.UnScratch(cardPlayerCopy);
                    SetBench();

                    if (cardPlayerCopy != null)
                        card.SetPlayer(null, Team, cardPlayerCopy.GetPosition(), "?", true);

                    card.IsVisible = false;
                }
                else
                {
                    PositionLineupCard nextCard;

                    // -2 targets the empty starter slot of the same position; any other id targets
                    // the card currently showing that athlete.
                    if (id == -2)
                    {
                        nextCard = LineupCards.First(x => x != card && x.Meta == 0 && x.Athlete == null && x.Position == card.Position);
                    }
                    else
                    {
                        nextCard = LineupCards.First(x => x.Athlete != null && x.Athlete.Id == id);
                    }

                    // The two cards exchange athletes and positions, and any card left empty is
                    // hidden.
                    Team.LineUp.Switch(nextCard.Athlete, cardPlayerCopy);

                    card.SetPlayer(nextCard.Athlete, Team, nextCard.Position, "?", card.Meta != 2);
                    nextCard.SetPlayer(cardPlayerCopy, Team, cardPositionCopy, "?", nextCard.Meta != 2);

                    if (card.Athlete == null)
                    {
                        card.IsVisible = false;
                    }

                    if (nextCard.Athlete == null)
                    {
                        nextCard.IsVisible = false;
                    }
                }

                // Ratings refresh and the popup closes after either path.
                SetTeamOverall();
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
            };
            lv.Build();

            // The popup title is "Move " followed by the athlete's short name, which is empty for
            // an empty card, and the popup can be dismissed.
            var pl = new QuickList();
            var name = card.Athlete == null ? "" : card.Athlete.ShortName;
            pl.SetHeader(Controller.GetPrimaryColor(Team), "Move " + name);
            pl.SetDataListView(lv);
            pl.SetDismissable(true);

            Controller.PushNotification(pl);
        }

        /// <summary>
        /// Steps one card's minutes within its position group. The group is the starter slot
        /// labelled with the position plus every non-starter card whose athlete has that position.
        /// MinuteAvailable is recomputed from MINUTES_PER_GAME minus the minutes the cards show, so
        /// it reflects edits that are not yet saved.
        /// </summary>
        private async void SetMinute(bool plus, PositionLineupCard card, int value)
        {
            Position position;

            if (card.Meta == 0)
            {
                position = LegacyCore.Utils.Enum<Position>.ToList().First(x => x.ToString() == card.PositionLabel.Text);
            }
            else
            {
                position = (Position)card.Athlete.GetPosition();
            }

            var cards = LineupCards.Where(x => (x.Meta > 0 && x.Athlete != null && x.Athlete.GetPosition() == (int)position) || (x.Meta == 0 && x.PositionLabel.Text == position.ToString())).ToList();

            // Example: if the group's cards already total MINUTES_PER_GAME minus 4, a long plus of
            // 10 is clamped to 4, the card gains 4, and MinuteAvailable drops to 0.
            MinuteAvailable = BasketballLegacyManager.Model.Lineup.MINUTES_PER_GAME - cards.Sum(x => x.Minutes);
            var min = card.Minutes;

            if (plus)
            {
                value = Math.Min(value, MinuteAvailable);

                card.SetMinute(min + value);
                MinuteAvailable -= value;
            }
            else
            {
                // Minus is clamped to the card's current minutes, so a card at 3 loses only 3 on a
                // long minus and never goes below zero.
                value = Math.Min(value, min);
                card.SetMinute(min - value);
                MinuteAvailable += value;
            }

            // Plus buttons across the whole group are disabled exactly when nothing is left, and
            // re-enabled otherwise.
            foreach (var c in cards)
            {
                if (MinuteAvailable == 0)
                {
                    c.DisablePlus();
                }
                else
                {
                    c.EnablePlus();
                }
            }

            SetMinuteRemainingLabel(MinuteAvailable);
        }

        /// <summary>
        /// On each appearance it shows a pending interstitial if one is flagged and applies the
        /// team colour to the toolbar.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (Controller.App.MustShowIntersitial > 0)
            {
                Controller.RemoveIntersitial();
                Controller.Intersitial();
            }
            Controller.SetToolbarColor(Controller.GetPrimaryColor(Team));
        }

        protected override void OnDisappearing()
        {
            // The toolbar returns to its default colour before the page goes away.
            Controller.SetToolbarColor();

            base.OnDisappearing();
        }

        protected override void OnReappearing()
        {
            base.OnReappearing();
        }

        /// <summary>
        /// Rebuilds the starters only. SetStartingFive appends the new starter cards at the end, so
        /// the list is sorted by Meta again to put starters first, and minute mode reopens for the
        /// same position if it was open.
        /// </summary>
        private void UpdatePlayersOnAppearing()
        {
            SetStartingFive();
            LineupCards = LineupCards.OrderBy(x => x.Meta).ToList();

            if (EditMinuteMode)
            {
                SetMinuteMode(true, MinutePositionSelected);
            }
        }

        #endregion

        #region implements IOnTeamChanged
        /// <summary>
        /// Moves to the affiliate in the newly active league: the minor team whose Id equals
        /// Team.Affiliate, or the major team whose Affiliate equals Team.Id. Any other league keeps
        /// the current Team. First throws if no affiliate matches, and the page is rebuilt
        /// afterwards.
        /// </summary>
        public override void OnTeamChanged()
        {
            FromLeague = SportLeague.Instance.ActiveLeague;

            if (SportLeague.Instance.ActiveLeague == LeagueId.MinorLeague)
            {
                Team = SportLeague.Instance.MinorTeamList.First(x => x.Id == Team.Affiliate);
            }
            else if (SportLeague.Instance.ActiveLeague == LeagueId.MajorLeague)
            {
                Team = SportLeague.Instance.TeamList.First(x => x.Affiliate == Team.Id);
            }

            Constructor(ActivePage);
        }

        /// <summary>
        /// Enters or leaves minute editing for one position. It does nothing while a card is
        /// selected for a swap or on the read-only page. Entering shows only the starter slot
        /// labelled with the position and the bench cards whose athlete plays it; leaving commits
        /// only when MinuteAvailable is 0, and otherwise warns how many minutes are left.
        /// </summary>
        private void SetMinuteMode(bool edit, Position position)
        {
            //Check if a player card is selected, disable modification from
            if (LineupCards.Where(x => x.IsSelected).Count() > 0 || ReadOnly)
            {
                return;
            }

            EditMinuteMode = edit;

            if (edit)
            {
                blockInjured.IsVisible = false;
                blockScratched.IsVisible = false;

                MinutePositionSelected = position;
                btnSaveMinutes.IsVisible = true;
                var minuteLeft = (Team.LineUp as BasketballLegacyManager.Model.Lineup).GetAvailableMinutes(position);
                stkBadge.IsVisible = false;
                stkEditMinutes.IsVisible = true;

                // This must run before the card loop: it sets MinuteAvailable from the model's
                // count, and the loop uses that value to disable plus buttons.
                SetMinuteRemainingLabel(minuteLeft);

                foreach (var s in Separators)
                {
                    s.IsVisible = false;
                }

                foreach (var c in LineupCards)
                {
                    if (c.Meta == 0)
                    {
                        if (c.PositionLabel.Text == position.ToString())
                        {
                            c.IsVisible = true;
                            c.SetMinuteMode();

                            if (MinuteAvailable == 0)
                            {
                                c.DisablePlus();
                            }

                            if (c.Minutes == 0)
                            {
                                c.DisableMinus();
                            }
                        }
                        else
                        {
                            c.IsVisible = false;
                        }
                    }
                    else
                    {
                        // Scratched and injured cards, empty cards and cards of other positions
                        // are hidden.
                        if (c.Meta >= 2 || c.Athlete == null || c.Athlete.GetPosition() != (int)position)
                        {
                            c.IsVisible = false;
                        }
                        else
                        {
                            c.IsVisible = true;
                            c.SetMinuteMode();

                            if (MinuteAvailable == 0)
                            {
                                c.DisablePlus();
                            }

                            if (c.Minutes == 0)
                            {
                                c.DisableMinus();
                            }
                        }
                    }
                }
            }
            else
            {
                // Leaving: the position argument is ignored here and MinutePositionSelected is
                // used instead.
                if (MinuteAvailable == 0)
                {
                    var lineup = Team.LineUp as BasketballLegacyManager.Model.Lineup;
                    // Saved cards are the selected position's starter slot and the bench cards of
                    // that position that hold an athlete. Each card's shown minutes are written to
                    // the model.
                    var cards = LineupCards.Where(x => (x.Meta == 0 && x.PositionLabel.Text == MinutePositionSelected.ToString() && x.Athlete != null) || (x.Meta == 1 && x.Athlete != null && x.Athlete.GetPosition() == (int)MinutePositionSelected)).ToList();

                    foreach (var c in cards)
                    {
                        lineup.SetMinutes(c.Athlete, c.Minutes);
                    }

                    // The model's own remaining count decides the valid flag on the saved cards.
                    var minuteMode = lineup.GetAvailableMinutes(MinutePositionSelected);
                    foreach (var c in cards)
                    {
                        c.SetIsMinuteValid(minuteMode == 0);
                    }

                    blockInjured.IsVisible = true;
                    blockScratched.IsVisible = true;
                    btnSaveMinutes.IsVisible = false;
                    stkEditMinutes.IsVisible = false;
                    stkBadge.IsVisible = true;
                    foreach (var s in Separators)
                    {
                        s.IsVisible = true;
                    }
                    // Back to the normal layout: every card is visible again except empty
                    // non-starter cards, and each card leaves minute mode.
                    foreach (var c in LineupCards)
                    {
                        c.IsVisible = true;

                        if (c.Meta >= 1 && c.Athlete == null)
                            c.IsVisible = false;

                        c.SetNormalMode();
                    }
                }
                else
                {
                    var buttons = LayoutFactory.GetButtons(new List<string>() { "CONTINUE" }, new List<bool>() { true });
                    buttons[0].OnClick = () =>
                    {
                        Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                    };

                    // "minute" is singular only when exactly 1 minute is left.
                    var desc = MinuteAvailable > 1 ? "minutes" : "minute";
                    Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Alert(Team, "Warning", "There is still " + MinuteAvailable + " " + desc + " left to assign", buttons, true, true), true);
                }
            }
        }

        /// <summary>
        /// Stores the shared MinuteAvailable and updates the label, using the Motivation.Elite
        /// colour at 0 and Motivation.Average otherwise.
        /// </summary>
        private void SetMinuteRemainingLabel(int minuteRemaning)
        {
            MinuteAvailable = minuteRemaning;

            lblMinuteLeft.Text = minuteRemaning.ToString() + " available";

            if (minuteRemaning == 0)
            {
                lblMinuteLeft.TextColor = Controller.GetColor(Motivation.Elite);
            }
            else
            {
                lblMinuteLeft.TextColor = Controller.GetColor(Motivation.Average);
            }
        }
        #endregion

        /// <summary>
        /// Shows the given team directly, in the current active league, and rebuilds the page.
        /// </summary>
        public void OnTeamChanged(LegacyTeam team)
        {
            Team = team;
            FromLeague = SportLeague.Instance.ActiveLeague;
            Constructor(ActivePage);
        }

        #region virtual HLMPage
        public override void SetText()
        {
        }

        /// <summary>
        /// Applies theme colours to backgrounds and labels; the best-minutes link uses the team
        /// colour adjusted for the item background.
        /// </summary>
        public override void SetColors()
        {
            sepO.BackgroundColor = Theme.SeparatorColor;

            xLayout.BackgroundColor = Theme.ContentColor;
            svO.BackgroundColor = Theme.ContentColor;
            stkTeamInformation.BackgroundColor = Theme.ItemColor;

            lblTeamInformation.TextColor = Theme.MainTextColor;
            bg.BackgroundColor = Theme.ContentColor;
            lblBestMinutes.TextColor = Controller.PrimaryColorFromBackground(Team, Theme.ItemColor);

            blockInjured.TextColor = Controller.Theme.MainTextColor;
            blockScratched.TextColor = Controller.Theme.MainTextColor;
            blockBench.TextColor = Controller.Theme.MainTextColor;
        }

        public override void SetImages()
        {
        }

        /// <summary>
        /// Registers all tap handlers together with the picker and save-button events.
        /// </summary>
        public override void SetGestures()
        {
            var tgrSepO = new TapGestureRecognizer();
            tgrSepO.Tapped += (s, e) =>
            {
                // On the user's team, outside minute mode and the off-season, a tap offers an
                // automatic "BEST LINES" rebuild. On another team in browse mode it opens the team
                // picker instead.
                if (Team.Id == UserTeam.Id && !EditMinuteMode && !SportLeague.Instance.Today.OffSeason)
                {
                    var buttons = LayoutFactory.GetButtons(new List<string>() { "BEST LINES", "CANCEL" }, new List<bool>() { false, true });
                    buttons[0].OnClick = () =>
                    {
                        // BestLines rewrites the lineup in the model, so ratings and all four
                        // groups are rebuilt afterwards.
                        Team.LineUp.BestLines(false, false, true);

                        SetTeamOverall();
                        SetPlayers();
                        Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                    };

                    buttons[1].OnClick = () =>
                    {
                        Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                    };

                    Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Alert(Team, "Lineup", "What would you like to do?", buttons, true, true), true);
                }
                else if (Team.Id != UserTeam.Id && Teams != null)
                {
                    // Focus is requested on the main thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        teamPicker.Focus();
                    });
                }
            };

            sepO.GestureRecognizers.Add(tgrSepO);

            var tgrBestMinutes = new TapGestureRecognizer();
            tgrBestMinutes.Tapped += (s, e) =>
            {
                // The model returns suggested minutes for the edited position as pairs of athlete
                // Id and minutes. Each matching card takes its value with plus disabled, and the
                // remaining count becomes MINUTES_PER_GAME minus the total of the suggestions.
                var optimalMinutes = (Team.LineUp as BasketballLegacyManager.Model.Lineup).SetMinutes(MinutePositionSelected, false);
                foreach (var item in optimalMinutes)
                {
                    var card = LineupCards.FirstOrDefault(x => x.Athlete != null && x.Athlete.Id == item.Item1);
                    card.SetMinute(item.Item2);
                    card.DisablePlus();
                }

                SetMinuteRemainingLabel(BasketballLegacyManager.Model.Lineup.MINUTES_PER_GAME - optimalMinutes.Sum(x => x.Item2));
            };

            lblBestMinutes.GestureRecognizers.Add(tgrBestMinutes);

            var tgrBadgeInfo = new TapGestureRecognizer();
            tgrBadgeInfo.Tapped += (s, e) =>
            {
                // Each badge sets its display mode, lights itself and repaints the cards.
                ViewMode = (int)DisplayMode.Information;
                SetSelectedBadgeColor();
                UpdateLineupCardViewMode();
            };
            badgeInfo.GestureRecognizers.Add(tgrBadgeInfo);

            var tgrBadgeStats = new TapGestureRecognizer();
            tgrBadgeStats.Tapped += (s, e) =>
            {
                ViewMode = (int)DisplayMode.Statistique;

                // During the playoffs, for a team that took part, the stats badge switches to
                // playoff statistics.
                if (SportLeague.Instance.Today.Playoffs && !SportLeague.Instance.Today.OffSeason && SportLeague.Instance.GetPlayoffs(Team.LeagueId).HasParticipated(Team))
                {
                    ViewMode = (int)DisplayMode.Playoffs;
                }

                SetSelectedBadgeColor();
                UpdateLineupCardViewMode();
            };
            badgeStats.GestureRecognizers.Add(tgrBadgeStats);

            var tgrBadgeContract = new TapGestureRecognizer();
            tgrBadgeContract.Tapped += (s, e) =>
            {
                ViewMode = (int)DisplayMode.Contract;
                SetSelectedBadgeColor();
                UpdateLineupCardViewMode();
            };
            badgeContract.GestureRecognizers.Add(tgrBadgeContract);

            var tgrBadgePotential = new TapGestureRecognizer();
            tgrBadgePotential.Tapped += (s, e) =>
            {
                ViewMode = (int)DisplayMode.Potential;
                SetSelectedBadgeColor();
                UpdateLineupCardViewMode();
            };
            badgePotential.GestureRecognizers.Add(tgrBadgePotential);

            teamPicker.Unfocused += TeamPicker_Unfocused;

            // Save leaves minute mode; the position argument plays no part on that path.
            btnSaveMinutes.OnClick = () =>
            {
                SetMinuteMode(false, Position.Remplacant);
            };
        }

        /// <summary>
        /// With minor leagues enabled, the League item switches league during the season. In the
        /// off-season it toggles between the user's major and minor team through
        /// OnTeamChanged(LegacyTeam).
        /// </summary>
        public override void SetToolbar()
        {
			if (SportLeague.Instance.GameConfig.MinorLeague)
			{

				InitToolbar();

				AddToolbarItem("League", "icrenew", () => {

					if (!SportLeague.Instance.Today.OffSeason)
					{
						Controller.App.OnLeagueChanged();
					}
					else
					{
                        OnTeamChanged(Team.LeagueId == LeagueId.MajorLeague ? SportLeague.Instance.MinorUserTeam : SportLeague.Instance.UserTeam);
					}
				});
			}
		}
        #endregion

        #region Set Selected Badge Color
        /// <summary>
        /// Applies a picker choice when the picker loses focus. A SelectedIndex of -1, or the team
        /// already shown, does nothing. Otherwise a waiting popup covers the rebuild of colours and
        /// cards, and the title becomes the team's City.
        /// </summary>
        private async void TeamPicker_Unfocused(object sender, FocusEventArgs e)
        {
            var index = teamPicker.SelectedIndex;
            if (index >= 0 && Teams[index].Id != Team.Id)
            {
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new WaitingNotification(""), true);
                Team = Teams[index];
                SetTeam();
                SetPlayers();
                Title = Team.City;
                Controller.SetToolbarColor(Controller.GetPrimaryColor(Team));
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
            }

        }

        /// <summary>
        /// Lights the badge whose index equals ViewMode, in the order info, stats, contract,
        /// potential; a ViewMode outside 0 to 3 lights none of them.
        /// </summary>
        private void SetSelectedBadgeColor()
        {
            var badges = new List<Badge>() { badgeInfo, badgeStats, badgeContract, badgePotential };

            // View Mode
            for (int i = 0; i < badges.Count(); i++)
            {
                badges[i].SetActive(i == ViewMode);
            }
        }
        #endregion

        /// <summary>
        /// Pushes the current ViewMode and FromLeague to every built card.
        /// </summary>
        private void UpdateLineupCardViewMode()
        {
            foreach (var lineupCard in LineupCards)
            {
                lineupCard.SetViewMode(ViewMode, FromLeague);
            }
        }
    }
}
