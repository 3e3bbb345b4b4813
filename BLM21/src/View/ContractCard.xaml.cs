/*
 * Builds a contract offer for one player. It starts from the player's asking contract and clamps
 * length and salary to limits taken from the league and the user's team. The user can change them
 * with plus and minus buttons, long presses, a salary picker popup or a game controller, then send
 * the offer. Either constructor fills cap space and callbacks and then calls the shared
 * Constructor, which sets the limits, attaches handlers, renders and builds the career stats
 * table. SendOffer submits directly, except for a restricted free agent on another team, which
 * first gets a compensation warning popup. Year and Salary are the state every handler reads and
 * writes, and SetButtonsEnabled keeps the step buttons in line with them.
 */
using System;
using System.IO;

using System.Collections.Generic;

using System.Linq;
using BLM21.Notifications;
using BLM21.Control;
using Rg.Plugins.Popup.Services;
using LegacyCore.Model;
using LegacyCore.Utils;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BLM21.Renderer;
using BLM21.Enumerable;
using BasketballLegacyManager.Utils;
using BasketballLegacyManager.Model;

namespace BLM21.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContractCard : Visual.HLMPage
    {
        #region Properties
        Athlete Player { get; set; }
        LegacyTeam Team { get; set; }
        /// <summary>
        /// Offered length in years. It starts at the asking length, SetMinMax caps it at MaxYear,
        /// and UpdateYear keeps it within MinYear..MaxYear.
        /// </summary>
        int Year { get; set; }
        /// <summary>
        /// Offered salary. SetMinMax and UpdateSalary keep it within MinSalary..MaxSalary, while
        /// SelectionBack and AdjustClick assign it from their own sources.
        /// </summary>
        int Salary { get; set; }
        int MaxYear { get; set; }
        int MinYear { get; set; }
        int MaxSalary { get; set; }
        int MinSalary { get; set; }
        /// <summary>
        /// Soft cap space shown in lblCapSpace. If the player's contract is still valid it is the
        /// user team's next-year figure, otherwise the current one.
        /// </summary>
        int CapSpace { get; set; }
        int HardCapSpace { get; set; }
        /// <summary>
        /// Set only by the list constructor and invoked with Row after a successful direct offer.
        /// </summary>
        Action<int> UpdateList { get; set; }
        Action OnOfferSend { get; set; }
        int Row { get; set; }
        /// <summary>
        /// The stats table built by SetSeasonStats. It is replaced on every badge tap, and the left
        /// thumbstick scrolls it sideways.
        /// </summary>
        DataListView Listview { get; set; }
        /// <summary>
        /// Read by SetMinMax and AdjustClick when asking for length and salary limits. Only the
        /// second constructor sets it, so the first leaves it false.
        /// </summary>
        bool IsExtension { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor for list callers: after a successful offer, updateList is invoked with row.
        /// Cap space is taken before Constructor runs so it is ready when the text is set.
        /// </summary>
        public ContractCard(Athlete player, Action<int> updateList, int row) : base(true)
        {
            CapSpace = player.HasValidContract() ? UserTeam.GetNextYearSoftCapSpace() : UserTeam.CapSpace;
            HardCapSpace = player.HasValidContract() ? UserTeam.GetNextYearHardCapSpace() : UserTeam.HardCapSpace;
            UpdateList = updateList;
            Row = row;
            // An asking contract is generated only if none exists yet, because Year is read from
            // AskingContract.Length on the next lines.
            if (player.AskingContract == null)
                player.GetAskContract();
            Player = player;
            Year = player.AskingContract.Length;
            // Player and Year must be set before this call, since SetMinMax clamps Year and
            // derives Salary from it.
            Constructor();
        }

        /// <summary>
        /// Variant that takes a parameterless callback and an extension flag. The flag is stored
        /// before Constructor because SetMinMax reads it.
        /// </summary>
        public ContractCard(Athlete player, Action onOfferSend, bool isExtension = false) : base(true)
        {
            CapSpace = player.HasValidContract() ? UserTeam.GetNextYearSoftCapSpace() : UserTeam.CapSpace;
            HardCapSpace = player.HasValidContract() ? UserTeam.GetNextYearHardCapSpace() : UserTeam.HardCapSpace;
            if (player.AskingContract == null)
                player.GetAskContract();
            Player = player;
            Year = player.AskingContract.Length;
            OnOfferSend = onOfferSend;
            IsExtension = isExtension;
            Constructor();
        }
        #endregion

        #region Game Controller
        /// <summary>
        /// Runs at the end of every SetSeasonStats call, so the active element and all rows are
        /// cleared first rather than stacking duplicates.
        /// </summary>
        void SetGameController()
        {
            GameControllerArray.ClearActive();
            GameControllerArray.ClearRows();

            LeftThumbStick = (x, y) =>
            {
                // A horizontal push of at least 0.5 scrolls the stats table sideways; anything
                // smaller scrolls the page by y. So x = 0.6 with y = 0.9 scrolls sideways, while x
                // = 0.3 scrolls vertically.
                if (Math.Abs(x) >= 0.5f)
                    LayoutFactory.ScrollViewScrollX(Listview, stkStats, x);
                else
                    LayoutFactory.ScrollViewScroll(sv, xLayout, y);
            };

            // Fires the long-click action of the focused element, which on the salary buttons
            // steps by 250000. The check matches the exact CustomButton type only.
            ButtonX = () =>
            {
                IGameController active = GameControllerArray.Get();
                if (active.GetType() == typeof(CustomButton))
                {
                    CustomButton cbtn = (active as CustomButton);
                    cbtn.OnLongClick?.Invoke();
                }
            };

            GameControllerArray.ScrollView = sv;
            // Rows are listed top to bottom as the controller moves through them: stat badges,
            // adjust, year stepper, salary stepper, send. Focus starts on the adjust button.
            GameControllerArray.AddRow(new List<IGameController>() { badgeSeason, badgePlayoffs, badgeInternational });
            GameControllerArray.AddRow(new List<IGameController>() { btnAdjust });
            GameControllerArray.AddRow(new List<IGameController>() { btnYearMinus, lblYear, btnYearPlus });
            GameControllerArray.AddRow(new List<IGameController>() { btnSalaryMinus, lblSalary, btnSalaryPlus });
            GameControllerArray.AddRow(new List<IGameController>() { btnSendOffer });
            GameControllerArray.SetActive(btnAdjust);
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Shared setup, and the order matters. Team must be known before colouring.
        /// InitializeComponent must create the controls before handlers are attached. SetMinMax
        /// runs before Render so the clamped Year and Salary are in place before anything is
        /// displayed.
        /// </summary>
        void Constructor()
        {
            Team = Player.GetTeam();
            InitializeComponent();
            SetMinMax();
            lblYear.ForceInvisible = true;
            btnYearMinus.GetButton().OnClick = YearMinusClick;
            btnYearPlus.GetButton().OnClick = YearPlusclick;
            btnSalaryMinus.GetButton().OnClick = SalaryMinusClick;
            btnSalaryPlus.GetButton().OnClick = SalaryPlusClick;
            btnAdjust.GetButton().OnClick = AdjustClick;
            btnSendOffer.GetButton().OnClick = SendOffer;
            btnSendOffer.Margin = new Thickness(15, 5, 15, 5 + Controller.App.BottomMargin);

            // Held presses and controller long-clicks both step the salary by 250000, ten times
            // the 25000 step of a single tap.
            LayoutFactory.SetLongPress(btnSalaryPlus, () => UpdateSalary(true, 250000));
            LayoutFactory.SetLongPress(btnSalaryMinus, () => UpdateSalary(false, 250000));
            btnSalaryPlus.OnLongClick = () => UpdateSalary(true, 250000);
            btnSalaryMinus.OnLongClick = () => UpdateSalary(false, 250000);

            // The salary picker opens only when the allowed range spans at least 500000. For
            // example, Min 1,000,000 and Max 1,400,000 give a span of 400,000, so nothing opens.
            // The picker reports back through SelectionBack.
            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.Tapped += async (s, e) =>
            {
                if (MaxSalary - MinSalary >= 500000)
                    await PopupNavigation.Instance.PushAsync(new AlertSalarySelection(SelectionBack, Salary, MinSalary, MaxSalary));
            };
            stkSalarySelection.GestureRecognizers.Add(tap);
            // The salary label's own click follows the same 500000 range rule as the tap on the
            // surrounding area.
            lblSalary.OnClick = async () =>
            {
                if (MaxSalary - MinSalary >= 500000)
                    await PopupNavigation.Instance.PushAsync(new AlertSalarySelection(SelectionBack, Salary, MinSalary, MaxSalary));
            };

            Render();
            // Sets the four step buttons from the now-clamped Year and Salary.
            SetButtonsEnabled();

            // Counts the seasons with games played for each stat type to choose the starting tab.
            // Regular season wins if it has any seasons, or if there are no playoff or
            // international seasons either; otherwise playoffs, then international. A player with
            // no games lands on the regular tab, showing only a TOTAL row.
            int seasonGP = Player.CareerStats.Count(x => x.Type == StatType.REGULAR && x.GamePlayed > 0);
            int playoffsGP = Player.CareerStats.Count(x => x.Type == StatType.PLAYOFFS && x.GamePlayed > 0);
            int internationalGP = Player.CareerStats.Count(x => (x.Type == StatType.FIBA || x.Type == StatType.FIBA2) && x.GamePlayed > 0);
            if (seasonGP > 0 || (playoffsGP == 0 && internationalGP == 0))
            {
                badgeSeason.SetActive(true);
                SetSeasonStats(new List<StatType>() { StatType.REGULAR });
            }
            else if (playoffsGP > 0)
            {
                badgePlayoffs.SetActive(true);
                SetSeasonStats(new List<StatType>() { StatType.PLAYOFFS });
            }
            else
            {
                badgeInternational.SetActive(true);
                SetSeasonStats(new List<StatType>() { StatType.FIBA, StatType.FIBA2 });
            }
        }

        /// <summary>
        /// Has two paths. An RFA on another team goes through a compensation check and a
        /// confirmation popup; every other case builds the contract and submits it at once.
        /// </summary>
        async void SendOffer()
        {
            if (Player.ContractStatus == ContractStatus.RFA && Player.TeamId != UserTeam.Id)
            {
                List<string> texts = new List<string>();
                List<bool> isDark = new List<bool>();
                // Gets the picks the user team would owe for the current Salary and Year. A null
                // result skips the pick checks and, without an offer sheet, leads to the final
                // branch.
                List<LegacyPick> picks = SportLeague.Instance.RFACompensation(Salary, Year, UserTeam);
                bool showPicks = picks != null;
                bool involvedPicks = false;
                if (showPicks)
                {
                    // A single non-tradeable pick is enough to mark the picks as tied up in
                    // another offer sheet, and the loop stops there.
                    foreach (LegacyPick pick in picks)
                    {
                        if (!pick.Tradeable)
                        {
                            involvedPicks = true;
                            break;
                        }
                    }
                }

                // PROCEED is added only when the picks exist and are all tradeable; otherwise the
                // button list holds just CANCEL.
                if (showPicks && !involvedPicks)
                {
                    texts.Add("PROCEED");
                    isDark.Add(false);
                }
                texts.Add("CANCEL");
                isDark.Add(true);

                // An existing offer sheet on the player is checked before the pick states. The
                // message lists the estimated compensation and names the owner's city for picks
                // the user team does not own.
                if (Player.HasOfferSheet)
                {
                    List<CustomButton> buttons = LayoutFactory.GetButtons(texts, isDark);
                    string message = Player.FullName + " is already involved in another offer sheet" + Environment.NewLine;
                    // This listing comes from RFACompensationEstimate rather than picks, so the
                    // text does not depend on whether picks is null.
                    foreach (var item in SportLeague.Instance.RFACompensationEstimate(Salary, Year))
                    {
                        if (item.Owner == UserTeam.Id)
                            message += Environment.NewLine + item.Year.ToString() + " " + Controller.GetFullIntSuffix(item.Round) + " round pick";
                        else
                            message += Environment.NewLine + item.Year.ToString() + " " + Controller.GetFullIntSuffix(item.Round) + " round pick - owned by " +
                                SportLeague.Instance.GetTeam(item.Owner).ShortCity;
                    }

                    await PopupNavigation.Instance.PushAsync(new Notifications.Alert(UserTeam, "Warning!", message, buttons));
                    // Only the first button gets a handler here, and it just closes the popup.
                    buttons[0].Clicked += async (s2, e2) => await PopupNavigation.Instance.PopAsync();
                }
                else if (showPicks && !involvedPicks)
                {
                    List<CustomButton> buttons = LayoutFactory.GetButtons(texts, isDark);
                    string message;
                    // An empty pick list means nothing has to be transferred, so the text only
                    // warns that the player's team can match the offer.
                    if (picks.Count > 0)
                    {
                        message = "You're about to make an offer to an RFA. Please note that these picks will need to be transfered to " + Player.LastName + "'s team" + Environment.NewLine;

                        foreach (LegacyPick pick in picks)
                        {
                            message += Environment.NewLine + pick;
                        }
                    }
                    else
                    {
                        message = "You're about to make an offer to an RFA. Please note that " + Player.LastName + "'s team can match your offer" + Environment.NewLine;
                    }

                    await PopupNavigation.Instance.PushAsync(new Notifications.Alert(UserTeam, "Warning!", message, buttons, true, false));
                    // buttons[0] is PROCEED and buttons[1] is CANCEL, matching the order in which
                    // texts was filled.
                    buttons[1].OnClick = async () => await PopupNavigation.Instance.PopAsync();
                    buttons[0].OnClick = async () =>
                    {
                        // Year and Salary are read when PROCEED is pressed. On OK the popup
                        // closes, the page is popped and a success note is shown. Any other
                        // response becomes an error note through Controller.GetMessage, and the
                        // popup stays open.
                        LegacyContract contract = SportLeague.Instance.Factory.Contract(UserTeam.Id, Year, Salary);
                        Response response = Player.ContractOffer(contract, UserTeam);
                        if (response == Response.OK)
                        {
                            await PopupNavigation.Instance.PopAsync();
                            Controller.Pop();
                            await PopupNavigation.Instance.PushAsync(new Notification("Offer sent", NotificationType.Success));
                        }
                        else
                            await PopupNavigation.Instance.PushAsync(new Notification(Controller.GetMessage(response, Player.ShortName), NotificationType.Error));
                    };
                }
                else if (involvedPicks)
                {
                    // Shown when a required pick is not tradeable; the offer cannot proceed until
                    // the other offer sheet is resolved.
                    List<CustomButton> buttons = LayoutFactory.GetButtons(texts, isDark);
                    string message = "Some of the required picks are already involved in another offer sheet. Wait for a response before offering a contract to " + Player.FullName +
                                     Environment.NewLine;
                    foreach (var item in SportLeague.Instance.RFACompensationEstimate(Salary, Year))
                    {
                        if (item.Owner == UserTeam.Id)
                            message += Environment.NewLine + item.Year.ToString() + " " + Controller.GetFullIntSuffix(item.Round) + " round pick";
                        else
                            message += Environment.NewLine + item.Year.ToString() + " " + Controller.GetFullIntSuffix(item.Round) + " round pick - owned by " +
                                SportLeague.Instance.GetTeam(item.Owner).ShortCity;
                    }

                    await PopupNavigation.Instance.PushAsync(new Notifications.Alert(UserTeam, "Warning!", message, buttons));
                    buttons[0].Clicked += async (s2, e2) => await PopupNavigation.Instance.PopAsync();
                }
                else
                {
                    // Reached when RFACompensation returned null and there is no offer sheet. The
                    // estimate is listed so the user can see which picks are needed.
                    List<CustomButton> buttons = LayoutFactory.GetButtons(texts, isDark);
                    string message = "You need to have these picks in order to make an offer to " + Player.LastName + ". They also needs to be your own" +
                                     Environment.NewLine;
                    foreach (var item in SportLeague.Instance.RFACompensationEstimate(Salary, Year))
                    {
                        if (item.Owner == UserTeam.Id)
                            message += Environment.NewLine + item.Year.ToString() + " " + Controller.GetFullIntSuffix(item.Round) + " round pick";
                        else
                            message += Environment.NewLine + item.Year.ToString() + " " + Controller.GetFullIntSuffix(item.Round) + " round pick - owned by " +
                                SportLeague.Instance.GetTeam(item.Owner).ShortCity;
                    }

                    await PopupNavigation.Instance.PushAsync(new Notifications.Alert(UserTeam, "Warning!", message, buttons));
                    buttons[0].Clicked += async (s2, e2) => await PopupNavigation.Instance.PopAsync();
                }
            }
            else
            {
                // Direct path: the contract is flagged as an extension when the player still holds
                // a valid contract, the same test the constructors use to choose next-year cap
                // space.
                LegacyContract contract = SportLeague.Instance.Factory.Contract(UserTeam.Id, Year, Salary);
                if (Player.HasValidContract())
                    contract.IsExtension = true;
                Response response = Player.ContractOffer(contract, UserTeam);
                if (response == Response.OK)
                {
                    // On success a success note and a waiting popup are pushed, the callbacks let
                    // the caller refresh, the page is popped, and the final PopAsync removes the
                    // topmost popup.
                    await PopupNavigation.Instance.PushAsync(new Notification("Offer sent", NotificationType.Success));
                    await PopupNavigation.Instance.PushAsync(new WaitingNotification(""));
                    UpdateList?.Invoke(Row);
                    OnOfferSend?.Invoke();
                    Controller.Pop();
                    await PopupNavigation.Instance.PopAsync();
                }
                else
                    await PopupNavigation.Instance.PushAsync(new Notification(Controller.GetMessage(response, Player.ShortName), NotificationType.Error));
            }
        }

        /// <summary>
        /// Callback from the salary picker. It stores the chosen value as given and refreshes the
        /// label and step buttons.
        /// </summary>
        void SelectionBack(int salary)
        {
            Salary = salary;
            lblSalary.Text = Conv.ToString(Salary);
            SetButtonsEnabled();
        }

        /// <summary>
        /// Resets the salary to what the player asks for the current length, capped by the maximum
        /// contract salary. For example, an ask of 8,000,000 for 3 years with a 6,500,000 maximum
        /// gives 6,500,000.
        /// </summary>
        void AdjustClick()
        {
            Salary = Math.Min(Player.GetMoneyFromYear(Math.Min(Year, MaxYear)), Player.GetMaxContractSalary(UserTeam, IsExtension));
            lblSalary.Text = Conv.ToString(Salary);
            SetButtonsEnabled();
        }

        /// <summary>
        /// A single tap steps by 25000; held presses and long-clicks use 250000.
        /// </summary>
        void SalaryPlusClick()
        {
            UpdateSalary(true, 25000);
        }

        void SalaryMinusClick()
        {
            UpdateSalary(false, 25000);
        }

        /// <summary>
        /// Derives the limits from the player and the user team, then clamps the asking values into
        /// them. Example: an ask of 5 years with a maximum of 4 gives Year 4. If
        /// GetMoneyFromYear(4) is 30,000,000 and MaxSalary is 25,000,000, Salary becomes
        /// 25,000,000; an ask below MinSalary is raised to MinSalary.
        /// </summary>
        void SetMinMax()
        {
            MaxYear = Player.GetMaxContractLength(UserTeam, IsExtension);
            MinYear = 1;
            MaxSalary = Player.GetMaxContractSalary(UserTeam, IsExtension);
            MinSalary = SportLeague.Instance.MinSalary;
            Year = Math.Min(Year, MaxYear);
            Salary = Math.Max(MinSalary, Math.Min(Player.GetMoneyFromYear(Math.Min(Year, MaxYear)), MaxSalary));
        }

        /// <summary>
        /// Equality checks work because the step methods clamp to the bounds, so Year and Salary
        /// stop exactly on a limit rather than passing it.
        /// </summary>
        void SetButtonsEnabled()
        {
            if (Year == MinYear)
                btnYearMinus.Disable();
            else
                btnYearMinus.Enable();
            if (Year == MaxYear)
                btnYearPlus.Disable();
            else
                btnYearPlus.Enable();
            if (Salary == MaxSalary)
                btnSalaryPlus.Disable();
            else
                btnSalaryPlus.Enable();
            if (Salary == MinSalary)
                btnSalaryMinus.Disable();
            else
                btnSalaryMinus.Enable();
        }

        void YearPlusclick()
        {
            UpdateYear(true);
        }

        void YearMinusClick()
        {
            UpdateYear(false);
        }

        /// <summary>
        /// Changing the length also rewrites the asking-contract label, because the asking money
        /// depends on length. Salary itself is left unchanged.
        /// </summary>
        void UpdateYear(bool plus)
        {
            if (plus)
                Year = Math.Min(Year + 1, MaxYear);
            else
                Year = Math.Max(Year - 1, MinYear);
            SetButtonsEnabled();
            // 1 gives "1 year" and 3 gives "3 years".
            lblYear.Text = Year.ToString() + (Year > 1 ? " years" : " year");
            SetLenghtLabel(Year);
        }

        /// <summary>
        /// Clamps to the bounds. At Salary 990,000 with MaxSalary 1,000,000, a 25000 step gives
        /// 1,000,000 and then disables the plus button.
        /// </summary>
        void UpdateSalary(bool plus, int amount)
        {
            if (plus)
                Salary = Math.Min(Salary + amount, MaxSalary);
            else
                Salary = Math.Max(Salary - amount, MinSalary);
            SetButtonsEnabled();
            lblSalary.Text = Conv.ToString(Salary);
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Applies theme colours to the frames and labels and team colours to the header bars.
        /// </summary>
        public override void SetColors()
        {
            xLayout.BackgroundColor = Theme.ContentColor;
            sv.BackgroundColor = Theme.ContentColor;

            //First Container
            Color primary = Controller.GetPrimaryColor(Player.GetTeam());
            Color secondary = Controller.GetSecondaryColor(Player.GetTeam());
            gridTopRow.BackgroundColor = primary;
            // When the team's primary and secondary colours are equal, the row uses the
            // complementary colour so the two bars stay distinct.
            stkRow.BackgroundColor = primary == secondary ? Controller.GetComplementaryColor(Player.GetTeam()) : secondary;
            stkStatsHeader.BackgroundColor = Controller.SecondaryColorFromBackground(Team, Theme.ContentColor);
            lblStatsHeader.TextColor = Controller.GetTextColor(stkStatsHeader.BackgroundColor);

            frameInfo.BackgroundColor = Theme.ItemColor;
            frameInfo.BorderColor = Theme.SeparatorColor;
            lblDescription.TextColor = Theme.LightTextColor;
            lblContract.TextColor = Theme.LightTextColor;
            lblHeightWeight.TextColor = Theme.LightTextColor;
            lblName.TextColor = Theme.MainTextColor;

            frameRating.BackgroundColor = Theme.ItemColor;
            frameRating.BorderColor = Theme.SeparatorColor;
            lblRating.TextColor = Theme.MainTextColor;

            frameContract.BackgroundColor = Theme.ItemColor;
            frameContract.BorderColor = Theme.SeparatorColor;
            lblOffer.TextColor = Theme.MainTextColor;
            lblContractAsk.TextColor = Theme.LightTextColor;
            lblContractOffers.TextColor = Theme.LightTextColor;
            lblCapSpace.TextColor = Theme.LightTextColor;
            lblYear.TextColor = Theme.LightTextColor;
            lblSalary.TextColor = Theme.LightTextColor;

            sep.BackgroundColor = Theme.SeparatorColor;

            frameStats.BorderColor = Theme.SeparatorColor;
            frameStats.BackgroundColor = Theme.ItemColor;

            // Uses the roster's face file when the player has a face path and that file exists.
            // Otherwise, if a fake face pack is loaded and the player has a FaceId, it uses that
            // pack's folder under MyDocuments. If neither applies, imgFace is left untouched.
            if (Player.FacePath != "" && File.Exists(SportLeague.Instance.ActiveRoster.RootPath + SportLeague.Instance.ActiveRoster.GetFace(Player.Id)))
            {
                imgFace.Source = SportLeague.Instance.ActiveRoster.RootPath + SportLeague.Instance.ActiveRoster.GetFace(Player.Id);
                imgFace.HeightRequest = 100;
                imgFace.WidthRequest = 100;
                imgFace.Aspect = Aspect.Fill;
            }
            else if (SportLeague.Instance.FakeFacePack != null && !string.IsNullOrEmpty(Player.FaceId))
            {
                imgFace.Source = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/Facepack/fakefacepack/" + Player.FaceId;
                imgFace.HeightRequest = 100;
                imgFace.WidthRequest = 100;
                imgFace.Aspect = Aspect.Fill;
            }
        }

        public override void SetText()
        {
            Title = $"{Player.FirstName} {Player.LastName}";
            Controller.SetTitle(Title);

            lblPotentialDesc.FontSize = Controller.Theme.TextSize;
            lblInjuryDesc.FontSize = Controller.Theme.TextSize;
            lblDisciplineDesc.FontSize = Controller.Theme.TextSize;

            // Cast to the basketball model, which is needed for position, player type and the
            // ratings below.
            BasketballLegacyManager.Model.Player player = Player as BasketballLegacyManager.Model.Player;

            lblName.Text = $"{Player.FirstName} {Player.LastName}";
            lblDescription.Text = $"{player.Position} | {Controller.GetString(Player.Handed)} | Age: {Player.Age} ({Player.Birthday.Year}-{Player.Birthday.Month}-{Player.Birthday.Day}) | {player.PlayerType.GetString()}";
            lblHeightWeight.Text = $"Height: {Player.GetHeight(SportLeague.Instance.GameConfig.ImperialSystem)} | Weight: {Player.GetWeight(SportLeague.Instance.GameConfig.ImperialSystem)}";
            // "No contract" is shown for a missing, expired or zero-salary contract.
            lblContract.Text = Player.Contract == null || Player.Contract.IsExpired() || Player.Contract.Salary == 0 ? "No contract" : Player.Contract.Short();

            potentialView.SetPotential(Player);
            badgeInjury.BackgroundColor = Controller.GetColor(Player.GetHealth());
            badgeInjury.Text = Player.GetHealth().ToString();
            badgeInjury.TextColor = Color.White;
            badgeDiscipline.BackgroundColor = Controller.GetColor(Player.Discipline);
            badgeDiscipline.Text = Player.Discipline.ToString();
            badgeDiscipline.TextColor = Color.White;

            // Ratings are divided by 100 to give each bar's fraction, so 75 becomes 0.75.
            Overall.Percent = (float)player.Overall / 100;
            Offense.Percent = (float)player.Offense / 100;
            Defense.Percent = (float)player.Defense / 100;
            Overall.Number = player.Overall.ToString();
            Offense.Number = player.Offense.ToString();
            Defense.Number = player.Defense.ToString();

            //Contract
            SetLenghtLabel(Year);
            btnAdjust.Text = "ADJUST";
            btnAdjust.BackgroundColor = Controller.GetPrimaryColor(Team);
            btnAdjust.TextColor = Controller.GetTextColor(btnAdjust.BackgroundColor);
            btnAdjust.HorizontalOptions = LayoutOptions.CenterAndExpand;
            btnAdjust.Build();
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
            // Lists the cities of the offering teams separated by commas, then cuts the trailing
            // ", ". Two offers give "Offers from: A, B".
            if (Player.Offers.Count > 0)
            {
                if (Player.Offers.Count == 1)
                    lblContractOffers.Text = "Offer from: ";
                else
                    lblContractOffers.Text = "Offers from: ";
                foreach (LegacyContract contract in Player.Offers)
                {
                    lblContractOffers.Text += SportLeague.Instance.GetTeam(contract.TeamId).ShortCity + ", ";
                }
                lblContractOffers.Text = lblContractOffers.Text.Substring(0, lblContractOffers.Text.Length - 2);
            }
            else
                lblContractOffers.IsVisible = false;

            // The cap space line is filled only when the salary cap is enabled in the game config.
            if (SportLeague.Instance.GameConfig.SalaryCap)
                lblCapSpace.Text = "Cap space: " + Conv.ToString(CapSpace);
        }

        /// <summary>
        /// Shows the money asked for the given length; UpdateYear calls it on every length change.
        /// </summary>
        void SetLenghtLabel(int lenght)
        {
            lblContractAsk.Text = Player.FirstName + " " + Player.LastName + " wants a " + lenght + (lenght > 1 ? " years" : " year") +
             " contract worth " + Conv.ToString(Player.GetMoneyFromYear(lenght));
        }

        public override void SetImages()
        {
            imgCountry.Source = Controller.GetFlag(Player.Nationality, ImageSize.Medium);
        }

        /// <summary>
        /// Each badge makes itself the only active one and rebuilds the table for its stat types.
        /// The international badge covers both FIBA and FIBA2.
        /// </summary>
        public override void SetGestures()
        {
            badgeSeason.Tapped = () =>
            {
                badgePlayoffs.SetActive(false);
                badgeSeason.SetActive(true);
                badgeInternational.SetActive(false);
                SetSeasonStats(new List<StatType>() { StatType.REGULAR });
            };
            badgeSeason.SetColors(Controller.GetPrimaryColor(Team));
            badgePlayoffs.Tapped = () =>
            {
                badgeInternational.SetActive(false);
                badgeSeason.SetActive(false);
                badgePlayoffs.SetActive(true);
                SetSeasonStats(new List<StatType>() { StatType.PLAYOFFS });
            };
            badgePlayoffs.SetColors(Controller.GetPrimaryColor(Team));
            badgeInternational.Tapped = () =>
            {
                badgePlayoffs.SetActive(false);
                badgeSeason.SetActive(false);
                badgeInternational.SetActive(true);
                SetSeasonStats(new List<StatType>() { StatType.FIBA, StatType.FIBA2 });
            };
            badgeInternational.SetColors(Controller.GetPrimaryColor(Team));
        }

        /// <summary>
        /// Builds the career table for the given stat types: one row per season with games played,
        /// ordered by season, followed by a TOTAL row. Stats, images and font attributes are
        /// parallel lists with one entry per row and must stay aligned.
        /// </summary>
        void SetSeasonStats(List<StatType> type)
        {
            List<string[]> stats = new List<string[]>();
            List<string[]> images = new List<string[]>();
            List<int> ids = new List<int>();
            string[] header = LayoutFactory.AddRange(new string[] { "", "YEAR", "TEAM" }, LayoutFactory.GetPlayerStatsHeader());
            List<FontAttributes[]> attrs = new List<FontAttributes[]>();
            string[] images2;
            foreach (LegacyStats x in Player.CareerStats.Where(x => x.GamePlayed > 0 && type.Contains(x.Type)).OrderBy(x => x.Season).ToList())
            {
                BasketballLegacyManager.Model.PlayerStats stat = x as BasketballLegacyManager.Model.PlayerStats;
                BasketballLegacyManager.Model.Team team = SportLeague.Instance.GetTeam(x.Team) as BasketballLegacyManager.Model.Team;

                // Seasons whose team lookup does not yield a basketball Team are skipped, together
                // with their image and font entries.
                if (team != null)
                {
                    string teamName = team.ShortCity;
                    string teamExtra = "";
                    string league;
                    // International rows are tagged WC for FIBA and WJ for FIBA2 and get no league
                    // logo.
                    if (x.Type == StatType.FIBA)
                    {
                        teamExtra = "WC";
                        league = "";
                    }
                    else if (x.Type == StatType.FIBA2)
                    {
                        teamExtra = "WJ";
                        league = "";
                    }
                    else
                        league = Controller.GetLeagueLogo(SportLeague.Instance.Leagues.First(l => l.LeagueId == team.LeagueId), ImageSize.Small, false);
                    string year = x.Season + "/" + (x.Season + 1);

                    // year reads like "2023/2024", so characters 2, 3, 7 and 8 give the short
                    // label "23/24".
                    stats.Add(LayoutFactory.AddRange(new string[] { "", year[2].ToString() + year[3] + "/" + year[7] + year[8] + " " + teamExtra, teamName }, LayoutFactory.GetPlayerStatsStats(stat, true)));
                    images.Add(LayoutFactory.AddRange(new string[] { "", league, Controller.GetTeamLogo(team, ImageSize.Small, false) }, LayoutFactory.GetPlayerStatsImages()));
                    // The row for the league's current season is shown in bold.
                    FontAttributes[] attr = LayoutFactory.GenerateFontAttributeArray(header.Length, x.Season == SportLeague.Instance.Year ? FontAttributes.Bold : FontAttributes.None);
                    attrs.Add(attr);
                }
            }

            // The total row shows no league logo on the international tab and the first league's
            // logo otherwise.
            if (type.Contains(StatType.FIBA))
                images2 = new string[] { "", "", "" };
            else
            {
                images2 = new string[] { "", Controller.GetLeagueLogo(SportLeague.Instance.Leagues[0], ImageSize.Small, false), "" };
            }
            // Totals exclude WORLD-league entries and, unlike the rows above, do not filter on
            // games played.
            List<BasketballLegacyManager.Model.PlayerStats> statsc = Player.CareerStats.Where(x => x.League != LeagueId.WORLD && type.Contains(x.Type)).OfType<BasketballLegacyManager.Model.PlayerStats>().ToList();
            // An all-zero stat line serves as the total when no entries match.
            BasketballLegacyManager.Model.PlayerStats totalStats = new BasketballLegacyManager.Model.PlayerStats(default(LeagueId), 0, StatType.REGULAR, 0, 0);
            if (statsc.Count > 0)
            {
                totalStats = statsc[0];
                for (int i = 1; i < statsc.Count; i++)
                {
                    totalStats = totalStats.Add(statsc[i]) as BasketballLegacyManager.Model.PlayerStats;
                }
            }

            stats.Add(LayoutFactory.AddRange(new string[] { "", "TOTAL", "   " }, LayoutFactory.GetPlayerStatsStats(totalStats, true)));
            images.Add(LayoutFactory.AddRange(new string[] { "", images2[1], "" }, LayoutFactory.GetPlayerStatsImages()));
            attrs.Add(LayoutFactory.GenerateFontAttributeArray(header.Length));

            // The three leading columns ("", YEAR, TEAM) come before the stat columns, so the
            // width and alignment arrays are prefixed to match the header.
            Listview = new DataListView(stats, header, Theme.RowColor, Theme.AlternateRowColor)
            {
                Width = LayoutFactory.AddRange(new int[] { 0, Controller.GetListWidth(ListWidth.Six),
                                                             Controller.GetListWidth(ListWidth.Six), Controller.GetListWidth(ListWidth.DoubleStat) }, LayoutFactory.GetPlayerStatsWidth()),
                TextAlignment = LayoutFactory.AddRange(new TextAlignment[3], LayoutFactory.GetPlayerStatsTextAlignment()),
            };
            Listview.AddImages(images);
            Listview.SetInformations(LayoutFactory.AddRange(new string[] { "Rank", "Name", "Team" }, LayoutFactory.GetPlayerStatsAbbreviations()));
            Listview.FontAttributes = attrs;
            Listview.SetIsBounceEnabled(false);
            // The table takes no touches, so scrolling goes to the page and the controller
            // handlers. The id list stays empty.
            Listview.InputTransparent = true;
            Listview.SetId(ids);
            Listview.Build();
            Listview.ListViewVerticalOptions = LayoutOptions.FillAndExpand;

            // Any previous table is removed before the new one is added, so tab switches replace
            // it rather than stacking.
            stkStats.Children.Clear();
            stkStats.Children.Add(Listview);

            // Rebuilt here because the controller rows must match the current page after every tab
            // change.
            SetGameController();
        }

        public override void SetToolbar()
        {
        }
        #endregion

        #region Events
        protected override void OnDisappearing()
        {
            // Restores the default toolbar colour when leaving, undoing the team colour set in
            // OnAppearing.
            Controller.SetToolbarColor();
            base.OnDisappearing();
        }

        protected override void OnAppearing()
        {
            // Tints the toolbar with the player's team primary colour while the page is shown.
            Controller.SetToolbarColor(Controller.GetPrimaryColor(Player.GetTeam()));
            base.OnAppearing();
        }
        #endregion
    }
}
