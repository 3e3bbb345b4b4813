/*
 * A Xamarin.Forms card that shows one lineup slot (a player, a coach or an empty place) with a
 * name, a description line that depends on a mode number, and injury and lock badges. The
 * constructor applies theme colours and builds the OnClick delegate, which both a touch press and
 * the game-controller A button (GCButtonA) run. Callers fill the card with SetPlayer or SetCoach,
 * which store Player or Coach and then format the labels. The flags IsRosterMove, CanClick and
 * CoachCard choose what a tap or long press does. Observer, OutsideLongPress and OnLongPress
 * receive Identifier or Position back.
 */
using System;
using System.Linq;
using BasketballLegacyManager.Model;
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.View;
using LegacyCore.Model;
using LegacyCore.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.Renderer {
    public partial class LineupCard : ContentView, IGameController {
        public EventHandler Clicked;

        public LineupCard() {
            InitializeComponent();
            // The lock badge starts hidden and is shown only by SetLocked or SetTopRightImage.
            stkLock.IsVisible = false;

            if (Controller.Theme.IsDarkTheme) {
                lockImage.TintColor = Controller.Theme.MainTextColor;
            } else {
                lockImage.TintColor = Color.Transparent;
            }

            Active = false;
            content.BorderColor = Controller.Theme.SeparatorColor;
            content.BackgroundColor = Controller.Theme.ItemColor;
            lblName.FontSize = Controller.Theme.TextSize;
            lblDesc.FontSize = Controller.Theme.VerySmallTextSize;
            lblDesc2.FontSize = Controller.Theme.VerySmallTextSize;
            lblName.TextColor = Controller.Theme.LineupColor;
            lblDesc.TextColor = Controller.Theme.TextColor;
            lblDesc2.TextColor = Controller.Theme.TextColor;

            // The branches are checked in order: roster move, then coach card, then clickable
            // player slot, then read-only player. A roster-move card calls Observer without a null
            // check, so SetObserver must run before the first tap.
            OnClick = () => {
                if (IsRosterMove) {
                    Observer(Identifier);
                } else {
                    if (CoachCard) {
                        if (Coach != null) {
                            Controller.Push(new CoachCard(Coach as BasketballLegacyManager.Model.Coach));
                        }
                    } else {
                        if (CanClick) {
                            // An empty slot or a user-team player toggles selection through
                            // SetActive(), so a second tap deselects it, and Position is reported.
                            // A player from another team opens a detail page instead.
                            if (Player == null || Player.TeamId == SportLeague.Instance.USERTEAM) {
                                SetActive();
                                Observer?.Invoke(Position);
                            } else {
                                if (Player != null) {
                                    if (Player.IsRookie) {
                                        // First throws if RookieList holds no rookie with this Id,
                                        // so a rookie shown here must be present in that list.
                                        Controller.Push(new RookieCard(SportLeague.Instance.RookieList.First(x => x.Id == Player.Id)));
                                    } else {
                                        Controller.Push(new PlayerCard(Player, true));
                                    }
                                }
                            }

                        } else if (Player != null) {
                            if (Player.IsRookie) {
                                // The player is fetched again by Id. If the lookup returns null,
                                // an error notification appears and no page opens. The exact-type
                                // check sends only LegacyRookie instances, not subclasses, to
                                // RookieCard.
                                var p = SportLeague.Instance.GetPlayer(Player.Id);
                                if (p == null) {
                                    Controller.Notification("Player unavailable", NotificationType.Error);
                                    return;
                                }

                                if (p.GetType() == typeof(LegacyRookie)) {
                                    Controller.Push(new RookieCard((LegacyRookie)p));
                                } else {
                                    Controller.Push(new PlayerCard(p, true));
                                }
                            } else {

                                Controller.Push(new PlayerCard(Player, true));
                            }

                        }
                    }
                }
            };

            // Press and long press are attached to the content frame. SetPress later clears
            // effects on content before it attaches its own action.
            LayoutFactory.SetPress(content, () => {
                OnClick();
            });
            LayoutFactory.SetLongPress(content, LongPressedEvent);
        }

        public void SetText(string text) {
            lblName.Text = text;
        }

        public void SetPlayer(string top, string bottom) {
            lblName.Text = top;
            lblDesc.Text = bottom;
        }

        private void SetEmptyColor() {
            content.BackgroundColor = Controller.GetColor(Motivation.SkipOut);
            content.BorderColor = Controller.GetColor(Motivation.Grey);
            lblName.TextColor = Controller.GetColor(Motivation.Grey);
        }

        public void SetNormalColor() {
            content.BackgroundColor = Controller.Theme.ItemColor;
            content.BorderColor = Controller.Theme.SeparatorColor;
            lblName.TextColor = Controller.Theme.LineupColor;
        }

        /// <summary>
        /// With a null player the card reads "Empty" and uses grey colours. Otherwise normal
        /// colours are restored only when the card is not Active, so a selected card keeps its
        /// highlighted background. The font shrinks with name length: a 13-character ShortName gets
        /// TextSize - 1, and 14 or more gets TextSize - 2.
        /// </summary>
        public void SetPlayer(Athlete player, int mode = 0) {
            IsVisible = true;
            Player = player;
            if (Player == null) {
                lblName.Text = "Empty";
                // Passes the league stored by the last SetDescription call, because this overload
                // takes no league.
                SetDescription(mode, ActiveLeague);
                stkLock.IsVisible = false;
                SetEmptyColor();
                return;
            }
            if (!Active)
            {
                SetNormalColor();
            }
            lblName.Text = player.ShortName;
            if (lblName.Text.Length >= 14) {
                lblName.FontSize = Controller.Theme.TextSize - 2;
            } else if (lblName.Text.Length >= 12) {
                lblName.FontSize = Controller.Theme.TextSize - 1;
            } else {
                lblName.FontSize = Controller.Theme.TextSize;
            }
            // Runs after the length-based font choice, so mode 3 replaces that size with TextSize
            // + 1.
            SetDescription(mode, ActiveLeague);
            stkLock.IsVisible = false;
            // SetInjury dereferences Player, so it is reached only on the non-null path.
            SetInjury();
        }

        /// <summary>
        /// Sets CoachCard, which nothing in this class resets, so taps keep taking the coach branch
        /// afterwards. Role 0 gives "Head Coach" and any other value gives "Assistant". A null
        /// coach leaves lblDesc as it was.
        /// </summary>
        public void SetCoach(LegacyCoach coach, int role) {
            CoachCard = true;
            IsVisible = true;
            Coach = coach;
            stkLock.IsVisible = false;
            if (Coach == null) {
                lblName.Text = "Empty";
                SetEmptyColor();
                return;
            }
            SetNormalColor();
            lblName.Text = coach.ShortName;
            lblDesc.Text = role == 0 ? "Head Coach" : "Assistant";
        }

        /// <summary>
        /// Only the first injury in the list is shown, as the GetTimeLeft value with a "d" suffix.
        /// An injury also hides the lock badge, so the injury badge takes priority.
        /// </summary>
        public void SetInjury() {
            if (Player.Injuries.Count > 0) {
                stkInjury.IsVisible = true;
                stkLock.IsVisible = false;
                var inj = Player.Injuries.First();
                int weeks = inj.GetTimeLeft(SportLeague.Instance.Today.Date);
                lblInjury.Text = weeks + "d";
                lblInjury.FontSize = Controller.Theme.VerySmallTextSize;
            } else {
                stkInjury.IsVisible = false;
            }

        }

        /// <summary>
        /// Mode 0 shows overall, position and type. Mode 3 adds the potential view. Mode 1 shows
        /// season stats, mode 2 the contract, and mode 4 age and potential. Any other mode hides
        /// lblDesc2 and the potential view but leaves lblDesc unchanged. The league is stored so
        /// later SetPlayer calls reuse it.
        /// </summary>
        public void SetDescription(int mode, LeagueId activeLeague) {
            ActiveLeague = activeLeague;
            lblDesc2.IsVisible = false;
            potentialView.IsVisible = false;
            if (Player == null) {
                lblDesc.Text = "";
                return;
            }
            if (mode == 0 || mode == 3) {
                if (Player.IsRookie) {
                    var rookie =
                        SportLeague.Instance.RookieList.FirstOrDefault(x => x.Id == Player.Id) as Rookie;
                    // A rookie's overall is shown only if it is missing from RookieList, or if
                    // VisibleOffense is not -1 and Tier is 4 or more. For example, a rookie with
                    // Tier 3 gets only the position and type.
                    if (rookie == null || (rookie.VisibleOffense != -1 && rookie.Tier >= 4)) {
                        lblDesc.Text = Player.Overall + " - " + Player.GetShortPositionString() + " - " + Player.GetShortPlayerTypeString();
                    } else {
                        lblDesc.Text = Player.GetShortPositionString() + " - " + Player.GetShortPlayerTypeString();
                    }
                } else {

                    lblDesc.Text = Player.Overall + " - " + Player.GetShortPositionString() + " - " + Player.GetShortPlayerTypeString();
                }

                if (mode == 3) {
                    potentialView.IsVisible = true;
                    potentialView.SetPotential(Player);
                    potentialView.SetSmall();
                    lblDesc.FontSize = Controller.Theme.TextSize;
                    lblName.FontSize = Controller.Theme.TextSize + 1;
                }
            } else if (mode == 1) {
                LegacyStats stats;
                // While the league date is in the playoffs, playoff totals replace regular-season
                // ones.
                if (SportLeague.Instance.Today.Playoffs) {
                    stats = Player.ThisYearStatsPlayoffs(activeLeague);
                } else {
                    stats = Player.ThisYearStats(activeLeague);
                }

                if (stats != null) {
                    // The cast to PlayerStats needs that runtime type to read FieldGoals and
                    // Assists. A null stats object shows all zeros in the same format.
                    lblDesc.Text = stats.GamePlayed + "GP " + ((BasketballLegacyManager.Model.PlayerStats)stats).FieldGoals + "G " + ((BasketballLegacyManager.Model.PlayerStats)stats).Assists + "A " + stats.Points + "P";
                } else {
                    lblDesc.Text = "0GP 0G 0A 0P";
                }
            } else if (mode == 2) {
                lblDesc.Text = Player.Contract == null ? "" : Player.Contract.Short();
            } else if (mode == 4) {
                var over = "";
                if (Player.IsRookie) {
                    var rookie =
                        SportLeague.Instance.RookieList.FirstOrDefault(x => x.Id == Player.Id) as Rookie;
                    if (rookie == null || (rookie.VisibleOffense != -1 && rookie.Tier >= 4)) {
                        over = Player.Overall + " - ";
                    }
                } else {
                    over = Player.Overall + " - ";
                }
                lblDesc2.IsVisible = true;
                lblDesc.Text = over + Player.Age + " years old";
                // Non-rookies show Potential in a colour chosen by Motivation. Rookies always show
                // "???". Their colour is revealed only when VisibleMotivation is not -1 or the
                // rookie is not found; otherwise the Unknown colour is used.
                if (!Player.IsRookie) {
                    lblDesc2.Text = "" + Player.Potential;
                    lblDesc2.TextColor = Controller.GetColor(Player.Motivation);
                } else {
                    lblDesc2.Text = "???";
                    var rookie =
                        SportLeague.Instance.RookieList.FirstOrDefault(x => x.Id == Player.Id) as Rookie;
                    if (rookie == null || rookie.VisibleMotivation != -1) {
                        lblDesc2.TextColor = Controller.GetColor(Player.Motivation);
                    } else {
                        lblDesc2.TextColor = Controller.GetColor(Motivation.Unknown);
                    }
                }
            }
        }

        public void SetPosition(int a) {
            Position = a;
        }

        /// <summary>
        /// Changes only the labels and the injury badge. Player stays set unless the caller clears
        /// it, as LongPressedEvent does.
        /// </summary>
        public void SetAddMode() {
            lblName.Text = "ADD PLAYER";
            lblDesc.Text = " ";
            stkInjury.IsVisible = false;

        }

        /// <summary>
        /// Toggles selection and recolours the background. The border is left to the GC selection
        /// methods.
        /// </summary>
        public void SetActive() {
            Active = !Active;

            content.BackgroundColor = Active ? Controller.Theme.DrawerSelectedColor : Controller.Theme.ItemColor;
        }

        public void SetActive(bool active) {
            Active = active;
            content.BackgroundColor = Active ? Controller.Theme.DrawerSelectedColor : Controller.Theme.ItemColor;

        }

        /// <summary>
        /// Disable and Enable change only the background, reusing the selected colour; Active is
        /// not touched.
        /// </summary>
        public void Disable() {
            content.BackgroundColor = Controller.Theme.DrawerSelectedColor;
        }

        public void Enable() {
            content.BackgroundColor = Controller.Theme.ItemColor;
        }

        public void SetObserver(Action<int> observer) {
            Observer = observer;
        }

        public void SetPress(Action action) {
            LayoutFactory.ClearEffect(content);
            LayoutFactory.SetPress(content, action);
        }

        /// <summary>
        /// A set OnLongPress replaces all the default behaviour and receives Position. Otherwise a
        /// roster-move card resets itself to add mode, clears Player, and calls OutsideLongPress
        /// with Identifier, which must therefore be set.
        /// </summary>
        public void LongPressedEvent() {
            if (OnLongPress == null) {
                if (CoachCard) {
                    if (Coach != null) {
                        Controller.Push(new CoachCard(Coach as BasketballLegacyManager.Model.Coach));
                    }
                } else {
                    if (IsRosterMove) {
                        SetAddMode();
                        Player = null;
                        OutsideLongPress(Identifier);
                    } else {
                        if (Player != null) {

                            var p = SportLeague.Instance.GetPlayer(Player.Id);
                            if (p == null) {
                                Controller.Notification("Player unavailable", NotificationType.Error);
                                return;
                            }

                            if (p.GetType() == typeof(LegacyRookie)) {
                                Controller.Push(new RookieCard((LegacyRookie)p));
                            } else {
                                Controller.Push(new PlayerCard(p, true));
                            }
                        }
                    }
                }
            } else {
                OnLongPress(Position);
            }
        }

        /// <summary>
        /// With update true, the active team's lineup is told to Lock the player before the state
        /// is read back. The badge always follows IsLocked, whatever Lock did. A null Player leaves
        /// everything unchanged.
        /// </summary>
        public void SetLocked(bool update) {
            if (Player != null) {
                if (update) {
                    SportLeague.Instance.ActiveTeam.LineUp.Lock(Player);
                }
                Locked = SportLeague.Instance.ActiveTeam.LineUp.IsLocked(Player);
                stkLock.IsVisible = Locked;
            }
        }

        /// <summary>
        /// Reuses the lock slot for any 15x15 image and clears the tint that the constructor set
        /// for dark themes.
        /// </summary>
        public void SetTopRightImage(string path) {
            stkLock.IsVisible = true;
            lockImage.IsVisible = true;
            lockImage.TintColor = Color.Transparent;
            lockImage.Source = path;
            lockImage.HeightRequest = 15;
            lockImage.WidthRequest = 15;
        }

        public void HideLock() {
            stkLock.IsVisible = false;
        }

        public void HideInjury() {
            stkInjury.IsVisible = false;
        }

        public bool Active { get; set; }
        private Action<int> Observer { get; set; }
        public Athlete Player { get; set; }
        public LegacyCoach Coach { get; set; }
        public bool CanClick { get; set; }
        public int Identifier { get; set; }
        public bool IsRosterMove { get; set; }

        /// <summary>
        /// Writing this backing property directly skips the border recolouring that GCSelected
        /// performs.
        /// </summary>
        public bool _GCSelected { get; set; }
        public bool GCSelected
        {
            get => _GCSelected;
            // Selecting highlights the border. Unselecting restores the border colour that matches
            // the card's empty or filled state.
            set
            {
                _GCSelected = value;
                if (value)
                {
                    GCOnSelect();
                }
                else
                {
                    GCOnUnselect();
                }
            }
        }

        public bool GCIsSelectable
        {
            // Selectability follows visibility, and the setter discards its value.
            get => IsVisible;
            set => _ = value;
        }
        public Action<int> OutsideLongPress { get; set; }
        public Action<int> OnLongPress { get; set; }
        public int Position { get; set; }
        public bool Locked { get; set; }
        public bool PowerPlayCard { get; set; }
        public bool PenaltyKillCard { get; set; }
        public int Unit { get; set; }
        private LeagueId ActiveLeague { get; set; }
        private bool CoachCard { get; set; }
        private Action OnClick { get; set; }

        public void GCButtonA()
        {
            OnClick?.Invoke();
        }

        public void GCOnSelect()
        {
            content.BorderColor = Controller.Theme.MainTextColor;
        }

        public void GCOnUnselect()
        {
            // Empty state is detected by the "Empty" label text, which matches the grey border set
            // by SetEmptyColor.
            if (lblName.Text == "Empty")
            {
                content.BorderColor = Controller.GetColor(Motivation.Grey);
            }
            else
            {
                content.BorderColor = Controller.Theme.SeparatorColor;
            }
        }
    }
}
