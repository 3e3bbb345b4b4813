/*
 * Builds a profile page for one coach, with two modes chosen by the constructor. In view mode it
 * shows the face, ratings, award counts, a season-by-season record table and a history list. In
 * contract-offer mode it hides the history and shows an editor for years, salary and coaching
 * role, then sends the offer through the coach's Offer and Hire methods. Year, Salary, Role, Roles
 * and the salary bounds are shared between the editor's click handlers, the button-enabling logic
 * and SendOffer. Both modes end by mapping the controls onto GameControllerArray rows for gamepad
 * navigation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Rg.Plugins.Popup.Services;
using LegacyCore.Model;
using LegacyCore.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BasketballLegacyManager.Model;
using BasketballLegacyManager.Utils;
using BLM21.Control;
using BLM21.Renderer;
using BLM21.Enumerable;
using BLM21.Notifications;
using BLM21.Visual;
using Device = Xamarin.Forms.Device;

namespace BLM21.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CoachCard : HLMPage
    {
        /// <summary>
        /// Team the coach belongs to, looked up from the coach's TeamId; it drives the header
        /// colours, logo and toolbar tint.
        /// </summary>
        private LegacyCore.Model.LegacyTeam Team { get; set; }
        private LegacyCore.Model.LegacyCoach Coach { get; set; }
        /// <summary>
        /// Season table built by SetStats; the left thumbstick scrolls it sideways.
        /// </summary>
        private DataListView Stats { get; set; }
        /// <summary>
        /// Contract length and salary being edited; both stay at 0 in view mode because only
        /// SetContract fills them.
        /// </summary>
        private int Year { get; set; }
        private int Salary { get; set; }
        private bool IsContractOffer { get; set; }
        /// <summary>
        /// Salary bounds for the offer editor, set by SetMinMax; the plus and minus handlers clamp
        /// Salary between them.
        /// </summary>
        private int MaxSalary { get; set; }
        private int MinSalary { get; set; }
        private CoachingRole Role { get; set; }
        /// <summary>
        /// Roles offered in the picker, in the same order as the picker's items, so a picker index
        /// is also an index into this list.
        /// </summary>
        private List<CoachingRole> Roles { get; set; }
        /// <summary>
        /// Callback run after a successful hire; only the contract-offer constructor sets it.
        /// </summary>
        private Action OnOfferAccepted { get; set; }


        /// <summary>
        /// View-mode constructor: builds the stats table and history list, with no contract editor.
        /// </summary>
        public CoachCard(LegacyCoach coach) : base(true)
        {
            IsContractOffer = false;
            Coach = coach;
            Team = SportLeague.Instance.GetTeam(coach.TeamId);
            InitializeComponent();
            Render();
            SetStats();
            SetHistory();

            // Face lookup tries the roster-relative FacePath first, then the roster face named "c"
            // plus the coach Id; if neither file exists the image is left as it is.
            if (System.IO.File.Exists(SportLeague.Instance.ActiveRoster.RootPath + Coach.FacePath))
            {
                imgFace.Source = SportLeague.Instance.ActiveRoster.RootPath + Coach.FacePath;
                imgFace.HeightRequest = 100;
                imgFace.WidthRequest = 100;
                imgFace.Aspect = Aspect.Fill;
            }
            else if(System.IO.File.Exists(SportLeague.Instance.ActiveRoster.GetFace("c" + Coach.Id.ToString())))
            {
                imgFace.Source = SportLeague.Instance.ActiveRoster.GetFace("c" + Coach.Id.ToString());
                imgFace.HeightRequest = 100;
                imgFace.WidthRequest = 100;
                imgFace.Aspect = Aspect.Fill;
            }

            SetGameController();
        }

        /// <summary>
        /// Contract-offer constructor. The coach must be the basketball Coach subtype, because
        /// SetContract and SetText cast Coach to it for roles and ratings.
        /// </summary>
        public CoachCard(BasketballLegacyManager.Model.Coach coach, Action onOfferAccepted) : base(true)
        {
            IsContractOffer = true;
            Coach = coach;
            Team = SportLeague.Instance.GetTeam(Coach.TeamId);
            InitializeComponent();
            Render();
            // Stored before SetContract runs, so the hook is in place before any button is wired.
            OnOfferAccepted = onOfferAccepted;
            SetStats();
            SetContract();

            if (System.IO.File.Exists(SportLeague.Instance.ActiveRoster.RootPath + Coach.FacePath))
            {
                imgFace.Source = SportLeague.Instance.ActiveRoster.RootPath + Coach.FacePath;
                imgFace.HeightRequest = 100;
                imgFace.WidthRequest = 100;
                imgFace.Aspect = Aspect.Fill;
            }
            else if(System.IO.File.Exists(SportLeague.Instance.ActiveRoster.GetFace("c" + Coach.Id.ToString())))
            {
                imgFace.Source = SportLeague.Instance.ActiveRoster.GetFace("c" + Coach.Id.ToString());
                imgFace.HeightRequest = 100;
                imgFace.WidthRequest = 100;
                imgFace.Aspect = Aspect.Fill;
            }

            SetGameController();
        }

        /// <summary>
        /// Clears any earlier controller state, then rebuilds the gamepad map for this page.
        /// </summary>
        private void SetGameController()
        {
            GameControllerArray.ClearActive();
            GameControllerArray.ClearRows();

            // A stick pushed at least halfway sideways scrolls the stats table horizontally;
            // otherwise the page scrolls vertically by y. For example x = 0.3, y = 0.8 scrolls the
            // page, while x = -0.6 scrolls the table left.
            LeftThumbStick = (x, y) =>
            {
                if(Math.Abs(x) >= 0.5f) LayoutFactory.ScrollViewScrollX(Stats, stkStats, x);
                else LayoutFactory.ScrollViewScroll(sv, xLayout, y);
            };
            // The X button fires the long-click action of the focused control, but only when its
            // exact type is CustomButton, because the check compares GetType() and so skips
            // subclasses.
            ButtonX = () => 
            {
                IGameController active = GameControllerArray.Get();
                if(active.GetType() == typeof(CustomButton)) (active as CustomButton).OnLongClick?.Invoke();
            };
            GameControllerArray.ScrollView = sv;
            GameControllerArray.AddRow(new List<IGameController> { btnPlayerProfile });

            // Editor rows exist only in offer mode, and focus starts on the year-minus button; in
            // view mode only the profile-button row is added.
            if(IsContractOffer)
            {
                GameControllerArray.AddRow(new List<IGameController> { btnYearMinus, btnYearPlus });
                GameControllerArray.AddRow(new List<IGameController> { btnSalaryMinus, btnSalaryPlus });
                GameControllerArray.AddRow(new List<IGameController> { lblRole });
                GameControllerArray.AddRow(new List<IGameController> { btnSendOffer });
                GameControllerArray.SetActive(btnYearMinus);
            }
        }

        /// <summary>
        /// Sets up the offer editor: salary bounds, starting values, button styles and handlers,
        /// the role picker, and the initial enabled state of the buttons.
        /// </summary>
        private void SetContract()
        {
            if(IsContractOffer)
            {
                frameHistory.IsVisible = false;
                btnSendOffer.IsVisible = true;
                SetMinMax();
                frameContract.IsVisible = true;
                // Starts at the coach's asking salary, but never above what the user team can
                // still fit under its coach cap.
                Salary = Math.Min(Coach.GetAskingSalary(), MaxSalary);
                Year = Coach.GetAskingLenght();
                btnYearMinus.GetButton().OnClick = YearMinusClick;
                btnYearPlus.GetButton().OnClick = YearPlusclick;
                btnSalaryMinus.GetButton().OnClick = SalaryMinusClick;
                btnSalaryPlus.GetButton().OnClick = SalaryPlusClick;
                btnSendOffer.GetButton().OnClick = SendOffer;

                btnYearMinus.Text = "-";
                btnYearMinus.BackgroundColor = Controller.GetPrimaryColor(Team);
                btnYearMinus.TextColor = Controller.GetTextColor(btnYearMinus.BackgroundColor);
                btnYearMinus.BuildSmall();
                lblYear.Text = Year.ToString() + (Year > 1 ? " years" : " year");

                btnYearPlus.Text = "+";
                btnYearPlus.BackgroundColor = Controller.GetPrimaryColor(Team);
                btnYearPlus.TextColor = Controller.GetTextColor(btnYearPlus.BackgroundColor);
                btnYearPlus.BuildSmall();

                btnSalaryMinus.Text = "-";
                btnSalaryMinus.BackgroundColor = Controller.GetPrimaryColor(Team);
                btnSalaryMinus.TextColor = Controller.GetTextColor(btnSalaryMinus.BackgroundColor);
                btnSalaryMinus.BuildSmall();
                lblSalary.Text = Conv.ToString(Salary);

                btnSalaryPlus.Text = "+";
                btnSalaryPlus.BackgroundColor = Controller.GetPrimaryColor(Team);
                btnSalaryPlus.TextColor = Controller.GetTextColor(btnSalaryPlus.BackgroundColor);
                btnSalaryPlus.BuildSmall();

                btnSendOffer.Text = "SEND OFFER";
                btnSendOffer.HorizontalOptions = LayoutOptions.FillAndExpand;
                btnSendOffer.BackgroundColor = Controller.PrimaryColorFromBackground(Team, Theme.ContentColor);
                btnSendOffer.TextColor = Controller.GetTextColor(btnSendOffer.BackgroundColor);
                btnSendOffer.Build();
                // Appends the fit percentage to the description text already on the label,
                // computed from the user team's status and play style.
                lblDescription.Text += " | Match: " + Coach.GetMatch(UserTeam.Status, UserTeam.PlayStyle).ToString() + "%";
                List<string> pickerItems = new List<string>();
                // Starts from all three roles and removes each one the user team cannot fill with
                // this coach.
                Roles = new List<CoachingRole> { CoachingRole.HeadCoach, CoachingRole.AssistantCoach, CoachingRole.MinorLeagueCoach };
                BasketballLegacyManager.Model.Team userTeam = (UserTeam as BasketballLegacyManager.Model.Team);
                // Head coach is removed when the team already has a head coach who is someone
                // else.
                if (userTeam.HeadCoach != null && userTeam.HeadCoach.Id != Coach.Id) Roles.Remove(CoachingRole.HeadCoach);
                // Assistant is removed only when both the assistant and associate slots are filled
                // by other coaches; one free slot keeps it.
                if (userTeam.AssistantCoach != null && userTeam.AssociateCoach != null && userTeam.AssistantCoach.Id != Coach.Id && userTeam.AssociateCoach.Id != Coach.Id) Roles.Remove(CoachingRole.AssistantCoach);
                // Minor-league coach is removed when minor leagues are off in the game config, or
                // when the affiliate's head coach is someone else.
                if (!SportLeague.Instance.GameConfig.MinorLeague || ((userTeam.GetAffiliate() as BasketballLegacyManager.Model.Team).HeadCoach != null && (userTeam.GetAffiliate() as BasketballLegacyManager.Model.Team).HeadCoach.Id != Coach.Id)) Roles.Remove(CoachingRole.MinorLeagueCoach);
                // If every role was removed, the coach's employed role is the only choice, so the
                // picker is never empty.
                if(Roles.Count == 0) Roles.Add((Coach as BasketballLegacyManager.Model.Coach).EmployedRole);
                foreach(CoachingRole role in Roles) pickerItems.Add(role.GetString());
                picker.ItemsSource = pickerItems;
                // Preselects the coach's current role when it is still offered, otherwise the
                // first remaining one.
                if(Roles.Contains((Coach as BasketballLegacyManager.Model.Coach).Role))
                {
                    Role = (Coach as BasketballLegacyManager.Model.Coach).Role;
                    SetRoleLabel((Coach as BasketballLegacyManager.Model.Coach).Role);
                }
                else
                {
                    Role = Roles.First();
                    SetRoleLabel(Roles.First());
                }
                // Tapping the role row or clicking the role label enables and focuses the hidden
                // picker on the main thread; the choice is read back in Picker_Unfocused.
                TapGestureRecognizer tapPicker = new TapGestureRecognizer();
                tapPicker.Tapped += async (sender, e) => 
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        picker.IsEnabled = true;
                        picker.Focus();
                    });
                };
                stkRole.GestureRecognizers.Add(tapPicker);
                lblRole.OnClick = () =>
                    {
                        Device.BeginInvokeOnMainThread(() => 
                        {
                            picker.IsEnabled = true;
                            picker.Focus();
                        });
                    };
                picker.Unfocused += Picker_Unfocused;
                SetButtonsEnabled();
            }
        }

        /// <summary>
        /// Applies the picker choice when it closes. An index of -1, meaning nothing selected,
        /// leaves Role unchanged; otherwise the index maps straight into Roles, whose order matches
        /// the picker items.
        /// </summary>
        private void Picker_Unfocused(object sender, FocusEventArgs e)
        {
            int i = picker.SelectedIndex;
            if(i >= 0)
            {
                Role = Roles[i];
                SetRoleLabel(Role);
            }
        }

        private void SetRoleLabel(CoachingRole r)
        {
            lblRole.Text = r.GetString();
        }

        /// <summary>
        /// Applies theme and team colours to every section of the page, and decides whether the
        /// player-profile button is shown.
        /// </summary>
        public override void SetColors()
        {
            xLayout.BackgroundColor = Theme.ContentColor;
            stkStatsHeader.BackgroundColor = Controller.SecondaryColorFromBackground(Team, Theme.ContentColor);
            lblStatsHeader.TextColor = Controller.GetTextColor(stkStatsHeader.BackgroundColor);
            lblHistory.TextColor = Theme.MainTextColor;

            Color primary = Controller.GetPrimaryColor(Team);
            Color secondary = Controller.GetSecondaryColor(Team);
            gridTopRow.BackgroundColor = primary;
            // When a team's primary and secondary colours are the same, the lower row uses the
            // complementary colour so it stands apart from the top row.
            stkRow.BackgroundColor = primary == secondary ? Controller.GetComplementaryColor(Team) : secondary;

            sv.BackgroundColor = Theme.ContentColor;

            frameInfo.BackgroundColor = Theme.ItemColor;
            frameInfo.BorderColor = Theme.SeparatorColor;

            stkStats.BackgroundColor = Theme.ItemColor;

            frameRating.BackgroundColor = Theme.ItemColor;
            frameRating.BorderColor = Theme.SeparatorColor;

            frameAwards.BackgroundColor = Theme.ItemColor;
            frameAwards.BorderColor = Theme.SeparatorColor;


            lblName.TextColor = Theme.MainTextColor;
            lblDescription.TextColor = Theme.LightTextColor;
            lblRating.TextColor = Theme.MainTextColor;
            lblAwards.TextColor = Theme.MainTextColor;
            lblLegacy.TextColor = Theme.MainTextColor;
            lblCoachOfYear.TextColor = Theme.MainTextColor;
            descLegacy.TextColor = Theme.LightTextColor;
            descCoachOfYear.TextColor = Theme.LightTextColor;
            frameStats.BackgroundColor = Theme.ItemColor;
            lblRole.TextColor = Theme.LightTextColor;
            frameHistory.BorderColor = Theme.SeparatorColor;
            frameHistory.BackgroundColor = Theme.ItemColor;
            frameContract.BackgroundColor = Theme.ItemColor;
            frameContract.BorderColor = Theme.SeparatorColor;
            lblOffer.TextColor = Theme.MainTextColor;
            lblContractAsk.TextColor = Theme.LightTextColor;
            lblYear.TextColor = Theme.LightTextColor;
            lblSalary.TextColor = Theme.LightTextColor;

            btnPlayerProfile.BackgroundColor = Controller.SecondaryColorFromBackground(Team, Theme.ContentColor);
            btnPlayerProfile.TextColor = Controller.GetTextColor(btnPlayerProfile.BackgroundColor);


            // The profile button is made visible only for a coach with a non-zero PlayerId who is
            // still an active player or has a retired record that loads from the save file;
            // SetGestures repeats the same lookup when it is clicked.
            if (Coach.PlayerId != 0)
            {
                if (SportLeague.Instance.GetPlayer(Coach.PlayerId) != null) btnPlayerProfile.IsVisible = true;
                else
                {
	                LegacyRetired rtd = SportLeague.Instance.RetiredList.FirstOrDefault(x => x.Id == Coach.PlayerId);
	                if(rtd != null && SportLeague.Instance.SaveFile.GetRetired(rtd.Year, rtd.Id) != null) btnPlayerProfile.IsVisible = true;
                }
            }
        }

        /// <summary>
        /// Fills the title, description, rating bars, award counts and contract labels from the
        /// coach.
        /// </summary>
        public override void SetText()
        {
            Title = Coach.FullName;
            Controller.SetTitle(Title);
            lblName.Text = Coach.FullName;
            lblDescription.Text = "Age: " + Coach.Age.ToString() + " | Style: " + Coach.Style.ToString() + " | Interest: " + Coach.TeamInterest.ToString();
            if(Coach.Employed && Coach.Contract.Length > 0) lblDescription.Text += " | " + Coach.Contract.Short();
            // Ratings are scaled by 9 into bar fractions: a rating of 9 fills the bar, and 6 gives
            // about 0.67.
            Offense.Percent = (Coach as BasketballLegacyManager.Model.Coach).Offense/9f;
            Defense.Percent = (Coach as BasketballLegacyManager.Model.Coach).Defense/9f;
            Development.Percent = (Coach as BasketballLegacyManager.Model.Coach).Development/9f;
            Offense.Number = Coach.ToLetter((Coach as BasketballLegacyManager.Model.Coach).Offense);
            Defense.Number = Coach.ToLetter((Coach as BasketballLegacyManager.Model.Coach).Defense);
            Development.Number = Coach.ToLetter((Coach as BasketballLegacyManager.Model.Coach).Development);

            // Award counts match on the trophy's ShortDesc, so each count is the number of the
            // coach's awards sharing that trophy's short description.
            lblLegacy.Text = Coach.Awards.Count(x => x.ShortDesc == (SportLeague.Instance.TrophyManager as TrophyManager).LegacyChampion.ShortDesc).ToString();
            descLegacy.Text = (SportLeague.Instance.TrophyManager as TrophyManager).LegacyChampion.Name;
            lblCoachOfYear.Text = Coach.Awards.Count(x => x.ShortDesc == (SportLeague.Instance.TrophyManager as TrophyManager).CoachOfTheYear.ShortDesc).ToString();
            descCoachOfYear.Text = (SportLeague.Instance.TrophyManager as TrophyManager).CoachOfTheYear.Name;

            SetAskLabel();
            lblYear.Text = Year.ToString() + (Year > 1 ? " years" : " year");
            lblSalary.Text = Conv.ToString(Salary);
        }

        /// <summary>
        /// Shows the coach's own asking terms, separate from the editable values in lblYear and
        /// lblSalary.
        /// </summary>
        private void SetAskLabel()
        {
            lblContractAsk.Text = Coach.FullName + " wants a " + Coach.GetAskingLenght().ToString() + (Coach.GetAskingLenght() > 1 ? " years" : " year") + " contract worth " + Conv.ToString(Coach.GetAskingSalary());
        }

        /// <summary>
        /// Upper bound is the room left under the user team's coach salary cap, limited by the
        /// league maximum. For example, a cap of 10,000,000 with 7,500,000 already used gives
        /// 2,500,000, as long as the league maximum is higher.
        /// </summary>
        private void SetMinMax()
        {
            MaxSalary = Math.Min(UserTeam.GetCoachSalaryCap() - UserTeam.GetCoachSalaryCapHit(), SportLeague.Instance.MAX_COACH_SALARY);
            MinSalary = SportLeague.Instance.MIN_COACH_SALARY;
            // SetContract sets Salary again right after this call, using MaxSalary instead of the
            // league maximum.
            Salary = Math.Min(Coach.GetAskingSalary(), SportLeague.Instance.MAX_COACH_SALARY);
        }

        /// <summary>
        /// Disables each step button when its value sits exactly on the bound it moves toward.
        /// Equality is enough because UpdateYear and UpdateSalary clamp to those bounds.
        /// </summary>
        private void SetButtonsEnabled()
        {
            if(Year == SportLeague.Instance.MIN_COACH_YEAR) btnYearMinus.Disable(false);
            else btnYearMinus.Enable();

            if(Year == SportLeague.Instance.MAX_COACH_YEAR) btnYearPlus.Disable(false);
            else btnYearPlus.Enable();

            if(Salary == MaxSalary) btnSalaryPlus.Disable(false);
            else btnSalaryPlus.Enable();

            if(Salary == MinSalary) btnSalaryMinus.Disable(false);
            else btnSalaryMinus.Enable();
        }

        private void YearPlusclick()
        {
            UpdateYear(true);
        }

        private void YearMinusClick()
        {
            UpdateYear(false);
        }

        /// <summary>
        /// Salary moves in fixed steps of 100,000.
        /// </summary>
        private void SalaryPlusClick()
        {
            UpdateSalary(true, 100 * 1000);
        }

        private void SalaryMinusClick()
        {
            UpdateSalary(false, 100 * 1000);
        }

        /// <summary>
        /// Clamps the salary to the bounds, asks the coach to accept, and hires on success. If
        /// MaxSalary is below MinSalary the outer Math.Max wins; for example, a minimum of 500,000
        /// and a maximum of 300,000 send 500,000.
        /// </summary>
        private async void SendOffer()
        {
            int offer = Math.Max(MinSalary, Math.Min(MaxSalary, Salary));
            // A refusal shows an error popup without waiting for it and leaves the page open so
            // the terms can be changed.
            if(!Coach.Offer(offer, Year, (int)Role, UserTeam.Status, UserTeam.PlayStyle))
            {
                _ = PopupNavigation.Instance.PushAsync(new Notification("Offer declined", NotificationType.Error));
                return;
            }
            // On acceptance the hire is recorded first, the success popup is awaited, the caller's
            // callback runs, and only then is the page popped.
            Coach.Hire(offer, Year, (int)Role, UserTeam);
            await PopupNavigation.Instance.PushAsync(new Notification("Offer accepted", NotificationType.Success));
            OnOfferAccepted?.Invoke();
            Controller.Pop();
        }

        /// <summary>
        /// Steps the year by one, clamped to the league coach-contract range, then refreshes the
        /// buttons and label; for example 1 shows "1 year" and 2 shows "2 years".
        /// </summary>
        private void UpdateYear(bool plus)
        {
            if(plus) Year = Math.Min(Year + 1, SportLeague.Instance.MAX_COACH_YEAR);
            else Year = Math.Max(Year - 1, SportLeague.Instance.MIN_COACH_YEAR);
            SetButtonsEnabled();
            lblYear.Text = Year.ToString() + (Year > 1 ? " years" : " year");
        }

        /// <summary>
        /// Steps the salary and clamps it. For example, with MaxSalary 2,500,000 and Salary
        /// 2,450,000, plus gives 2,500,000 and disables the plus button.
        /// </summary>
        private void UpdateSalary(bool plus, int amount)
        {
            if(plus) Salary = Math.Min(Salary + amount, MaxSalary);
            else Salary = Math.Max(Salary - amount, MinSalary);
            SetButtonsEnabled();
            lblSalary.Text = Conv.ToString(Salary);
        }

        /// <summary>
        /// Builds the eight-column season table. Each season with games played becomes a row, with
        /// parallel lists for the text, a per-row image array (team logo in column 1) and a per-row
        /// badge colour array.
        /// </summary>
        private void SetStats()
        {
            List<string[]> lst = new List<string[]>();
            List<string[]> img = new List<string[]>();
            List<Color[]> col = new List<Color[]>();
            List<LegacyStats> calc = Coach.Stats.ToList();

            string[] headers = { "YEAR", "TEAM", "ROLE", "G", "W", "L", "W%", "RESULT" };

            foreach(CoachStats lcs in calc.Where(x => x.GamePlayed > 0))
            {
                LegacyTeam t = SportLeague.Instance.GetTeam(lcs.Team);
                lst.Add(new string[] { " " + lcs.FormattedShortSeason + " ", t.ShortCity, lcs.Role.GetShortString(), lcs.GamePlayed.ToString(), lcs.Win.ToString(), lcs.Loss.ToString(), lcs.FormattedWinPercentage, lcs.Result.GetString() });
                // Only the RESULT column, index 7, gets a colour, taken from the season's outcome;
                // any other result stays transparent.
                Color c = Color.Transparent;
                if(lcs.Result == TeamResult.WonChampionship) c = Controller.GetColor(Motivation.Great);
                else if(lcs.Result == TeamResult.LostFinals) c = Controller.GetColor(Motivation.Good);
                else if(lcs.Result == TeamResult.PlayoffFinals) c = Controller.GetColor(Motivation.Okay);
                else if(lcs.Result == TeamResult.PlayoffQuarterfinal) c = Controller.GetColor(Motivation.Bad);
                else if(lcs.Result == TeamResult.PlayoffSemifinal) c = Controller.GetColor(Motivation.Terrible);
                else if(lcs.Result == TeamResult.PlayoffFirstRound) c = Controller.GetColor(Motivation.Horrible);
                Color[] cr = LayoutFactory.GenerateColorArray(headers.Length);
                cr[7] = c;
                col.Add(cr);
                img.Add(new string[] { "", Controller.GetTeamLogo(t, ImageSize.Small, false), "", "", "", "", "", "" });
            }
            // The TOTAL row sums head-coach seasons only, and is added only when at least one of
            // them has games played.
            List<LegacyStats> calcGuard = calc.Where(x => (x as CoachStats).Role == CoachingRole.HeadCoach).ToList();

            if(calcGuard.Count(x => x.GamePlayed > 0) > 0) {
                CoachStats tmp = new CoachStats();
                tmp = tmp.Add(calcGuard) as CoachStats;
                lst.Add(new string[] { " TOTAL ", "", CoachingRole.HeadCoach.GetShortString(), tmp.GamePlayed.ToString(), tmp.Win.ToString(), tmp.Loss.ToString(), tmp.FormattedWinPercentage, "" });
                Color[] cr = LayoutFactory.GenerateColorArray(headers.Length);
                cr[7] = Color.Transparent;
                col.Add(cr);
                img.Add(new string[] { "", "", "", "", "", "", "", "" });
            }            

            Stats = new DataListView(lst, headers, Theme.RowColor, Theme.AlternateRowColor, ListViewCachingStrategy.RecycleElement);
            // One width per header, in header order: fixed widths for the numeric columns and
            // list-width presets for team and role.
            Stats.Width = new int[] { 90, Controller.GetListWidth(ListWidth.TripleStat), Controller.GetListWidth(ListWidth.TripleStat), 40, 40, 40, 40, 100 };
            Stats.SetIsBounceEnabled(false);
            Stats.AddImages(img);
            Stats.SetInformations(new List<string> { "Year", "Team", "Role", "Games Coached", "Wins", "Losses", "Win percentage", "Result" });
            Stats.TextAlignment = new TextAlignment[] { TextAlignment.Start, TextAlignment.Start, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center };
            Stats.AddBadge(col);
            // The table ignores touch input; it is moved through the page scroll view and the
            // thumbstick handler.
            Stats.InputTransparent = true;
            Stats.Build();
            stkStats.Children.Clear();
            stkStats.Children.Add(Stats);
        }

        /// <summary>
        /// Adds one grid row per history entry, in the coach's history order: a coloured badge with
        /// the transaction name in column 0 and its printed text in column 1.
        /// </summary>
        private void SetHistory()
        {
            int row = 0;
            foreach(History h in Coach.History)
            {
                Color c = Color.Black;
                // Championship wins and firings get their own fixed hex colours, and every other
                // transaction shares one colour.
                if(h.Transaction == HistoryTransaction.WonChampionship) c = Color.FromHex("#00c851");
				else if(h.Transaction == HistoryTransaction.Fired) c = Color.FromHex("#ff3547");
				else c = Color.IndianRed;

                Badge b = new Badge();
                b.Text = h.Transaction.ToString();
                b.BackgroundColor = c;
                b.TextColor = Color.White;
                b.HorizontalOptions = LayoutOptions.Fill;
                b.VerticalOptions = LayoutOptions.CenterAndExpand;
                b.FontSize = Controller.Theme.TextSize;

                Label l = new Label();
                l.TextColor = Color.Gray;
                l.FontSize = Controller.Theme.TextSize;
                l.Text = h.Print;
                l.HorizontalOptions = LayoutOptions.StartAndExpand;
                l.VerticalOptions = LayoutOptions.FillAndExpand;
                l.VerticalTextAlignment = TextAlignment.Center;

                stkHistory.Children.Add(b, 0, row);
                stkHistory.Children.Add(l, 1, row);

                row++;
            }

        }

        public override void SetImages()
        {
            imgCountry.Source = Controller.GetFlag(Coach.Nationality, ImageSize.Medium);
            imgLogo.Source = Controller.GetTeamLogo(Team, ImageSize.Medium, false);
        }

        /// <summary>
        /// The profile button opens the player card of the coach's playing career, looking in the
        /// active players first and then in the retired records loaded from the save file; if
        /// neither is found, nothing happens.
        /// </summary>
        public override void SetGestures()
        {
            btnPlayerProfile.OnClick = () =>
            {
                Athlete a = SportLeague.Instance.GetPlayer(Coach.PlayerId);
                if(a != null) Controller.Push(new PlayerCard(a, true), true);
                else
                {
					var rtd = SportLeague.Instance.RetiredList.FirstOrDefault(x => x.Id == Coach.PlayerId);
			        if(rtd != null)
			        {
				        a = SportLeague.Instance.SaveFile.GetRetired(rtd.Year, rtd.Id);
				        if(a != null) Controller.Push(new PlayerCard(a, true), true);
			        }
                }
            };
        }

        public override void SetToolbar()
        {
        }

        /// <summary>
        /// Restores the default toolbar colour when leaving, undoing the team tint set in
        /// OnAppearing.
        /// </summary>
        protected override void OnDisappearing()
        {
            Controller.SetToolbarColor();
            base.OnDisappearing();
        }

        protected override void OnAppearing()
        {
            Controller.SetToolbarColor(Controller.GetPrimaryColor(Team));
            base.OnAppearing();
        }
    }
}
