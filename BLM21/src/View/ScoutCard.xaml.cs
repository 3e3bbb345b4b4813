/*
 * Shows a scout's profile, scouting regions and current assignment, and in contract mode lets the
 * user set an offer's length and salary and send it. The constructor stores the scout and mode,
 * shows or hides the contract and assignment frames, wires the salary buttons, then calls Render
 * and sets up game-controller navigation. In the contract branch of SetText, Year, Salary and
 * MaxSalary get their starting values. UpdateYear and UpdateSalary then keep them within bounds,
 * and SetButtonsEnabled turns each step button off at its limit. BtnSendOffer_Clicked passes the
 * chosen Salary and Year to Scout.Hire and closes the page only when the hire succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BasketballLegacyManager.Model;
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Notifications;
using BLM21.Renderer;
using LegacyCore.Model;
using LegacyCore.Utils;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScoutCard : Visual.HLMPage
    {
        /// <summary>
        /// The scout whose details fill the page and who receives the offer.
        /// </summary>
        private LegacyScout Scout { get; set; }
        /// <summary>
        /// True when the page is used to negotiate a contract rather than just view the scout.
        /// </summary>
        private bool IsContract { get; set; }
        /// <summary>
        /// Offered contract length in years, kept between 1 and 5 by UpdateYear.
        /// </summary>
        private int Year { get; set; }
        /// <summary>
        /// Offered salary, kept between 50000 and MaxSalary by UpdateSalary.
        /// </summary>
        private int Salary { get; set; }
        /// <summary>
        /// Upper salary bound, set in SetText from the remaining scout salary cap but never above
        /// 500000.
        /// </summary>
        private int MaxSalary { get; set; }
        /// <summary>
        /// Optional callback run after a successful hire, before this page is popped.
        /// </summary>
        private System.Action OnOfferAccepted { get; set; }
        /// <summary>
        /// InitializeComponent must run before any named XAML element is touched. A plain click
        /// steps the salary by 10000, while a long press or long click steps it by 100000.
        /// </summary>
        public ScoutCard(LegacyScout scout, bool isContract = false, System.Action onOfferAccepted = null) : base(true)
        {
            Scout = scout;
            IsContract = isContract;
            InitializeComponent();
            frameContract.IsVisible = IsContract;
            btnSendOffer.IsVisible = IsContract;
            frameAssignment.IsVisible = !IsContract;
            btnSalaryMinus.OnClick = SalaryMinusClick;
            btnSalaryPlus.OnClick = SalaryPlusClick;
            btnSendOffer.OnClick = BtnSendOffer_Clicked;
            // Both SetLongPress and OnLongClick are assigned. OnLongClick is also what the
            // controller's X button invokes.
            btnSalaryPlus.SetLongPress(() =>
            {
                UpdateSalary(true, 100000);
            });
            btnSalaryMinus.SetLongPress(() =>
            {
                UpdateSalary(false, 100000);
            });
            btnSalaryPlus.OnLongClick = () =>
            {
                UpdateSalary(true, 100000);
            };
            btnSalaryMinus.OnLongClick = () =>
            {
                UpdateSalary(false, 100000);
            };

            OnOfferAccepted = onOfferAccepted;
            Render();
            SetGameController();
        }

        /// <summary>
        /// Clears any earlier controller rows, maps the left thumbstick to scrolling, and, in
        /// contract mode only, lays out three navigable rows.
        /// </summary>
        private void SetGameController()
        {
            GameControllerArray.ClearActive();
            GameControllerArray.ClearRows();
            LeftThumbStick = (x, y) =>
            {
                LayoutFactory.ScrollViewScroll(sv, xLayout, y);
            };
            ButtonX = () =>
            {
                IGameController controller = GameControllerArray.Get();
                // An exact type comparison, so a subclass of CustomButton does not match and X
                // does nothing for it.
                if (controller.GetType() == typeof(CustomButton))
                {
                    ((CustomButton)controller).OnLongClick?.Invoke();
                }
            };
            GameControllerArray.ScrollView = sv;
            if (IsContract)
            {
                GameControllerArray.AddRow(new List<IGameController>() { btnYearMinus, btnYearPlus });
                GameControllerArray.AddRow(new List<IGameController>() { btnSalaryMinus, btnSalaryPlus });
                GameControllerArray.AddRow(new List<IGameController>() { btnSendOffer });
                // The salary-minus button starts as the focused control.
                GameControllerArray.SetActive(btnSalaryMinus);
            }
        }

        /// <summary>
        /// On success, pushes a success notice and a waiting popup, runs the callback, pops this
        /// page and then removes the topmost popup. On failure, only an error notice is shown and
        /// the page stays open for another offer.
        /// </summary>
        private async void BtnSendOffer_Clicked()
        {
            if (Scout.Hire(Salary, Year))
            {
                await PopupNavigation.Instance.PushAsync(new Notification("Offer accepted", NotificationType.Success));
                await PopupNavigation.Instance.PushAsync(new WaitingNotification(""));
                if (OnOfferAccepted != null)
                {
                    OnOfferAccepted();
                }
                Controller.Pop();
                // Removes the topmost popup from the Rg.Plugins popup stack.
                await PopupNavigation.Instance.PopAsync(true);
            }
            else
            {
                await PopupNavigation.Instance.PushAsync(new Notification("Offer declined", NotificationType.Error));
            }
        }

        /// <summary>
        /// Applies theme colours: content colour for the background, item and separator colours for
        /// the frames, and main or light text colours for the labels.
        /// </summary>
        public override void SetColors()
        {
            xLayout.BackgroundColor = Theme.ContentColor;
            sv.BackgroundColor = Theme.ContentColor;
            frameInfo.BackgroundColor = Theme.ItemColor;
            frameInfo.BorderColor = Theme.SeparatorColor;
            frameAssignment.BackgroundColor = Theme.ItemColor;
            frameAssignment.BorderColor = Theme.SeparatorColor;
            frameContract.BackgroundColor = Theme.ItemColor;
            frameContract.BorderColor = Theme.SeparatorColor;
            frameRegion.BackgroundColor = Theme.ItemColor;
            frameRegion.BorderColor = Theme.SeparatorColor;
            lblName.TextColor = Theme.MainTextColor;
            lblDescription.TextColor = Theme.LightTextColor;
            lblRegion.TextColor = Theme.MainTextColor;
            lblAssignmentTitle.TextColor = Theme.MainTextColor;
            lblAssignment.TextColor = Theme.LightTextColor;
            lblCountryOne.TextColor = Theme.LightTextColor;
            lblCountryTwo.TextColor = Theme.LightTextColor;
            lblContractOffer.TextColor = Theme.MainTextColor;
            lblContractAsk.TextColor = Theme.LightTextColor;
            lblYear.TextColor = Theme.LightTextColor;
            lblSalary.TextColor = Theme.LightTextColor;
        }

        /// <summary>
        /// Fills the labels from the scout, builds one grid row per scouted prospect and, in
        /// contract mode, sets the starting offer values and styles the negotiation buttons.
        /// </summary>
        public override void SetText()
        {
            Title = Scout.FullName;
            Controller.SetTitle(Title);
            lblName.Text = Scout.FullName;
            // A Lenght of 0 reads as unemployed. Otherwise the text shows the length, an "x", then
            // the formatted salary, for example "Contract: 3x" followed by the salary.
            lblDescription.Text = "Age: " + Scout.Age + (Scout.Lenght == 0 ? " | Unemployed" : " | Contract: " + Scout.Lenght + "x" + Conv.ToString(Scout.Salary));
            lblDescription.FontSize = Controller.Theme.TextSize;
            lblContractAsk.FontSize = Controller.Theme.TextSize;
            // Reads Scout.Region[0] and Region[1], so the scout needs at least two region entries.
            // Each letter is coloured by its motivation value.
            Motivation motivation = Scout.GetRegionEnum(Scout.Region[0]);
            lblCountryOneValue.Text = Scout.GetRegionLetter(Scout.Region[0]);
            lblCountryOneValue.TextColor = Controller.GetColor(motivation);
            motivation = Scout.GetRegionEnum(Scout.Region[1]);
            lblCountryTwoValue.Text = Scout.GetRegionLetter(Scout.Region[1]);
            lblCountryTwoValue.TextColor = Controller.GetColor(motivation);
            lblCountryOne.FontSize = Controller.Theme.TextSize;
            lblCountryTwo.FontSize = Controller.Theme.TextSize;
            lblAssignment.FontSize = Controller.Theme.TextSize;
            // With an assignment length of 0, the grid gets no prospect rows.
            if (Scout.AssignementLenght == 0)
                lblAssignment.Text = "Currently without an assignment";
            else
            {
                lblAssignment.Text = "Currently in " + Scout.AssignementRegion.Value.GetFullName() + " scouting " + Scout.Prospect.Count + "/" + SportLeague.Instance.MAX_SCOUT_PROSPECT + " prospects";
                // Prospect i fills grid row i with three cells: position, name and draft class.
                // Even rows use RowColor and odd rows use AlternateRowColor.
                for (int i = 0; i < Scout.Prospect.Count; i++)
                {
                    Rookie rookie = SportLeague.Instance.GetRookie(Scout.Prospect[i]) as Rookie;
                    Xamarin.Forms.Color backcolor = i % 2 == 0 ? Theme.RowColor : Theme.AlternateRowColor;

                    Xamarin.Forms.StackLayout stk = new StackLayout();
                    stk.BackgroundColor = backcolor;
                    stk.Padding = new Thickness(5);
                    Xamarin.Forms.Label lbl = new Xamarin.Forms.Label();
                    lbl.FontSize = Controller.Theme.TextSize;
                    lbl.TextColor = Theme.MainTextColor;
                    lbl.VerticalOptions = LayoutOptions.CenterAndExpand;
                    lbl.Text = rookie.Position.ToString();
                    stk.Children.Add(lbl);

                    Xamarin.Forms.StackLayout stkName = new StackLayout();
                    stkName.BackgroundColor = backcolor;
                    stkName.VerticalOptions = LayoutOptions.CenterAndExpand;
                    stkName.Padding = new Thickness(5);
                    // Inside the loop, lblName is this local label and hides the page's name
                    // label.
                    Xamarin.Forms.Label lblName = new Xamarin.Forms.Label();
                    lblName.FontSize = Controller.Theme.TextSize;
                    lblName.TextColor = Theme.MainTextColor;
                    lblName.Text = rookie.FullName;
                    stkName.Children.Add(lblName);

                    Xamarin.Forms.StackLayout stkClass = new StackLayout();
                    stkClass.BackgroundColor = backcolor;
                    stkClass.VerticalOptions = LayoutOptions.CenterAndExpand;
                    stkClass.Padding = new Thickness(5);
                    Xamarin.Forms.Label lblClass = new Xamarin.Forms.Label();
                    lblClass.FontSize = Controller.Theme.TextSize;
                    lblClass.TextColor = Theme.MainTextColor;
                    lblClass.Text = rookie.DraftClass.ToString();
                    lblClass.HorizontalTextAlignment = TextAlignment.Center;
                    stkClass.Children.Add(lblClass);

                    gridAssignment.Children.Add(stk, 0, i);
                    gridAssignment.Children.Add(stkName, 1, i);
                    gridAssignment.Children.Add(stkClass, 2, i);

                    // A long press passes the rookie to LongPress, and a tap pushes the same
                    // RookieCard directly.
                    stk.SetLongPress(LongPress, rookie);
                    stkName.SetLongPress(LongPress, rookie);
                    stkClass.SetLongPress(LongPress, rookie);

                    stk.SetPress(() =>
                    {
                        Controller.Push(new RookieCard(rookie), true);
                    });
                    stkName.SetPress(() =>
                    {
                        Controller.Push(new RookieCard(rookie), true);
                    });
                    stkClass.SetPress(() =>
                    {
                        Controller.Push(new RookieCard(rookie), true);
                    });
                }
            }
            
            if (IsContract)
            {
                UserTeam.ScoutSalary();
                // The offer starts at the asking salary, lowered to the cap room left if that is
                // smaller. For example, with a cap of 1000000, 700000 already committed and an ask
                // of 400000, the offer starts at 300000.
                Salary = Math.Min(SportLeague.Instance.UserTeam.GetScoutSalaryCap() - UserTeam.ScoutSalary(), Scout.AskingSalary);
                Year = Scout.GetAskingLenght();
                // For example, 300000 of cap room gives a MaxSalary of 300000, and 800000 of room
                // gives 500000.
                MaxSalary = Math.Min(500000, SportLeague.Instance.UserTeam.GetScoutSalaryCap() - UserTeam.ScoutSalary());
                SetLenghtLabel();

                btnYearMinus.Text = "    -    ";
                btnYearMinus.BackgroundColor = Controller.GetColor(Scout.Nationality);
                btnYearMinus.TextColor = Controller.GetTextColor(btnYearMinus.BackgroundColor);
                btnYearMinus.BuildSmall();
                lblYear.Text = Year + (Year > 1 ? " years" : " year");
                btnYearPlus.Text = "    +    ";
                btnYearPlus.BackgroundColor = Controller.GetColor(Scout.Nationality);
                btnYearPlus.TextColor = Controller.GetTextColor(btnYearPlus.BackgroundColor);
                btnYearPlus.BuildSmall();

                btnSalaryMinus.Text = "    -    ";
                btnSalaryMinus.BackgroundColor = Controller.GetColor(Scout.Nationality);
                btnSalaryMinus.TextColor = Controller.GetTextColor(btnSalaryMinus.BackgroundColor);
                btnSalaryMinus.BuildSmall();
                lblSalary.Text = Conv.ToString(Salary);
                btnSalaryPlus.Text = "    +    ";
                btnSalaryPlus.BackgroundColor = Controller.GetColor(Scout.Nationality);
                btnSalaryPlus.TextColor = Controller.GetTextColor(btnSalaryPlus.BackgroundColor);
                btnSalaryPlus.BuildSmall();

                btnSendOffer.Text = "SEND OFFER";
                btnSendOffer.HorizontalOptions = LayoutOptions.FillAndExpand;
                btnSendOffer.BackgroundColor = Controller.GetColor(Scout.Nationality);
                btnSendOffer.TextColor = Controller.GetTextColor(btnSendOffer.BackgroundColor);
                btnSendOffer.Build();

                // The year buttons get their handlers here through GetButton, whereas the salary
                // buttons were wired in the constructor.
                btnYearMinus.GetButton().OnClick = YearMinusClick;
                btnYearPlus.GetButton().OnClick = YearPlusclick;
                // Syncs the enabled state with the starting Year and Salary.
                SetButtonsEnabled();
            }
        }

        private void SetLenghtLabel()
        {
            lblContractAsk.Text = Scout.ShortName + " is asking for " + Conv.ToString(Scout.AskingSalary);
        }

        /// <summary>
        /// Clamps after each step. For example, Salary 460000 plus 100000 with MaxSalary 500000
        /// becomes 500000 and disables plus, and 120000 minus 100000 floors at 50000.
        /// </summary>
        private void UpdateSalary(bool plus, int amount)
        {
            if (plus)
                Salary = Math.Min(Salary + amount, MaxSalary);
            else
                Salary = Math.Max(Salary - amount, 50000);
            // Buttons are updated before the label so that a clamped value disables its button
            // right away.
            SetButtonsEnabled();
            lblSalary.Text = Conv.ToString(Salary);
        }

        /// <summary>
        /// Moves the length by one year, clamped to the range 1 to 5, and refreshes the singular or
        /// plural label.
        /// </summary>
        private void UpdateYear(bool plus)
        {
            if (plus)
                Year = Math.Min(Year + 1, 5);
            else
                Year = Math.Max(Year - 1, 1);
            SetButtonsEnabled();
            lblYear.Text = Year + (Year > 1 ? " years" : " year");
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
        /// Compares for exact equality with each bound: Year 1 and 5, Salary 50000 and MaxSalary.
        /// Each matching step button is disabled and the rest are enabled.
        /// </summary>
        private void SetButtonsEnabled()
        {
            if (Year == 1)
                btnYearMinus.Disable(false);
            else
                btnYearMinus.Enable();
            if (Year == 5)
                btnYearPlus.Disable(false);
            else
                btnYearPlus.Enable();
            if (Salary == MaxSalary)
                btnSalaryPlus.Disable(false);
            else
                btnSalaryPlus.Enable();
            if (Salary == 50000)
                btnSalaryMinus.Disable(false);
            else
                btnSalaryMinus.Enable();
        }

        /// <summary>
        /// A single tap raises the salary by 10000, up to MaxSalary.
        /// </summary>
        private void SalaryPlusClick()
        {
            UpdateSalary(true, 10000);
        }

        /// <summary>
        /// A single tap lowers the salary by 10000, down to 50000.
        /// </summary>
        private void SalaryMinusClick()
        {
            UpdateSalary(false, 10000);
        }

        /// <summary>
        /// Receives the rookie object given to SetLongPress and casts it to LegacyRookie to open
        /// its card.
        /// </summary>
        private void LongPress(object o)
        {
            Controller.Push(new RookieCard((LegacyRookie)o), true);
        }

        /// <summary>
        /// Shows the scout's nationality flag at large size.
        /// </summary>
        public override void SetImages()
        {
            imgFlag.Source = Controller.GetFlag(Scout.Nationality, ImageSize.Large);
        }

        /// <summary>
        /// No extra gestures are registered for this page.
        /// </summary>
        public override void SetGestures()
        {

        }

        /// <summary>
        /// This page adds no toolbar items.
        /// </summary>
        public override void SetToolbar()
        {

        }

        /// <summary>
        /// Restores the default toolbar colour when leaving the page.
        /// </summary>
        protected override void OnDisappearing()
        {
            Controller.SetToolbarColor();
            base.OnDisappearing();
        }

        /// <summary>
        /// Tints the toolbar with the scout's nationality colour, the same colour used for the
        /// negotiation buttons.
        /// </summary>
        protected override void OnAppearing()
        {
            Controller.SetToolbarColor(Controller.GetColor(Scout.Nationality));
            base.OnAppearing();
        }
    }
}
