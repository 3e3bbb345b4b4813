/*
 * Shows one lineup slot as a tappable card: a round slot label, an overall ring, name and
 * position, a description line that changes with the view mode, and a right panel with minutes or
 * injury days. SetPlayer fills the card from an athlete and team, then reapplies the stored view
 * mode, so a mode set earlier still holds after a refill. Tapping the middle block toggles
 * selection only when the card is enabled, selectable and in normal mode, then reports the new
 * state through OnClick. The right panel and the plus/minus buttons only forward to actions the
 * caller supplies. SetMinuteMode shows the plus/minus row and suspends tap selection until
 * SetNormalMode.
 */
using System;
using System.Linq;
using BasketballLegacyManager.Model;
using BasketballLegacyManager.Utils;
using BLM21.Renderer;
using LegacyCore.Model;
using LegacyCore.Utils;
using BLM21.Control;
using Xamarin.Forms;

namespace BLM21.View
{
    internal class PositionLineupCard : Frame
    {
	    private CircularProgressBar Overall { get; set; }
        /// <summary>
        /// Picks what SetViewMode puts under the name: 0 type and age, 1 season totals, 2 contract,
        /// 3 potential, 4 playoff stats. Any other value leaves the description as it was. It
        /// defaults to 0, so a new card shows type and age.
        /// </summary>
        int ViewMode { get; set; }
        Label NameLabel { get; set; }
        Label DescriptionLabel { get; set; }
        Label PlayerPositionLabel { get; set; }
        public Label PositionLabel { get; set; }
        Frame PositionFrame { get; set; }
        /// <summary>
        /// Null marks an empty slot; while it is null, SetViewMode changes nothing.
        /// </summary>
        public Athlete Athlete { get; set; }
	    Label MinuteLabel { get; set; }

	    PotentialView PotentialView { get; set; }

	    /// <summary>
	    /// SetMinute and SetPlayer keep this in step with MinuteLabel. It is 0 for an empty slot or
	    /// a hidden right panel, and stays unchanged for an injured athlete, whose label shows days
	    /// instead.
	    /// </summary>
	    public int Minutes { get; set; }
	    Label MinuteText { get; set; }
	    
	    StackLayout MinuteStack { get; set; }

	    /// <summary>
	    /// Slot number that SetPlayer casts to the Position enum when Meta is not 0.
	    /// </summary>
	    public int Position { get; set; }
	    /// <summary>
	    /// When 0, SetPlayer finds the slot's Position by matching the shown label text against
	    /// enum names; any other value uses the numeric Position instead.
	    /// </summary>
	    public int Meta { get; set; }
	    public bool IsSelectable { get; set; }

	    /// <summary>
	    /// Receives IsSelected after any toggle; a non-selectable card passes its unchanged state.
	    /// </summary>
	    public Action<bool> OnClick { get; set; }
	    public Action OnLongClick { get; set; }
	    public Action OnRightPanelClick { get; set; }

	    public Action OnButtonPlus { get; set; }
	    public Action OnButtonLongPlus { get; set; }
	    public Action OnButtonMinus { get; set; }
	    public Action OnButtonLongMinus { get; set; }

	    /// <summary>
	    /// False while in minute mode, which makes OnClickDefault ignore taps entirely.
	    /// </summary>
	    public bool IsNormalMode { get; set; }

	    public bool IsSelected { get; set; }

        CustomButton BtnPlus { get; set; }
        CustomButton BtnMinus { get; set; }
        StackLayout ButtonStack { get; set; }
        /// <summary>
        /// Builds the tree: cont puts statsStack above the hidden button row, and statsStack holds
        /// the slot circle, the middle block (ring plus name, position, description and potential)
        /// and the minutes panel. Press handlers go only on the middle block and the minutes panel,
        /// so a tap on the slot circle does nothing.
        /// </summary>
        public PositionLineupCard()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand;
            Padding = 5;

            Margin = 0;
            CornerRadius = 0;
            HasShadow = false;
            BackgroundColor = Controller.Theme.ItemColor;
            var cont = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };
            
            var statsStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 10
            };

            // A 50 by 50 frame with a corner radius of 25 draws as a circle around the slot label.
            PositionFrame = new Frame
            {
                HeightRequest = 50,
                WidthRequest = 50,
                CornerRadius = 25f,
                HorizontalOptions = LayoutOptions.Start,
                Margin = 0,
                Padding = 0,
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Center
            };
            PositionLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                HeightRequest = 50,
                WidthRequest = 50,
                FontSize = 18,
            };

            Overall = new CircularProgressBar {Text = "OVR"};
            Overall.SetSmall();
            
            var innerStack = new StackLayout
            {
	            Orientation = StackOrientation.Horizontal,
	            VerticalOptions = LayoutOptions.StartAndExpand
            };
            
            var innerLeftStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            NameLabel = new Label
            {
                TextColor = Controller.Theme.MainTextColor,
                FontAttributes = FontAttributes.Bold,
                FontSize = 20,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Fill
            };

            PlayerPositionLabel = new Label
            {
                TextColor = Controller.Theme.LightTextColor,
                FontSize = 16,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Fill
            };
            
            DescriptionLabel = new Label
            {
                TextColor = Controller.Theme.LightTextColor,
                FontSize = 15,
                VerticalOptions = LayoutOptions.EndAndExpand
            };

            // Starts hidden; only view mode 3 shows it, and only for non-rookies.
            PotentialView = new PotentialView
            {
                IsVisible = false
            };

            PotentialView.SetSmall();
            PotentialView.VerticalOptions = LayoutOptions.EndAndExpand;
            
            var innerStack2 = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 15
            };
            
            innerStack2.Children.Add(Overall);
            innerStack2.Children.Add(innerLeftStack);

            innerStack.Children.Add(NameLabel);
            innerStack.Children.Add(PlayerPositionLabel);
            
            innerLeftStack.Children.Add(innerStack);
            innerLeftStack.Children.Add(DescriptionLabel);
            innerLeftStack.Children.Add(PotentialView);
            
            PositionFrame.Content = PositionLabel;

            var InnerStackLayout3 = new StackLayout
            {
	            Orientation = StackOrientation.Horizontal
            };
            InnerStackLayout3.Children.Add(PositionFrame);

            MinuteStack = new StackLayout
            {
	            Orientation = StackOrientation.Horizontal,
	            HorizontalOptions = LayoutOptions.End,
            };

            var MinuteStack2 = new StackLayout
            {
	            VerticalOptions = LayoutOptions.CenterAndExpand,
	            Orientation = StackOrientation.Vertical,
	            Spacing = 2,
	            Padding = new Thickness(0, 0, 8, 0)
            };
            
            MinuteLabel = new Label
            {
                TextColor = Controller.Theme.MainTextColor,
                FontSize = 25,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center
            };

            MinuteText = new Label
            {
                TextColor = Controller.Theme.MainTextColor,
                Text = "Minutes",
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.Center
            };

            BtnPlus = new CustomButton {Text = "+", FontSize = 24, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center};
	        BtnMinus = new CustomButton {Text = "-", FontSize = 24, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center};
	        ButtonStack = new StackLayout {Orientation = StackOrientation.Horizontal, Padding = new Thickness(8, 8, 8, 8)};
	        ButtonStack.Children.Add(BtnMinus);
	        ButtonStack.Children.Add(BtnPlus);

            statsStack.Children.Add(InnerStackLayout3);
            statsStack.Children.Add(innerStack2);
            statsStack.Children.Add(MinuteStack);

            MinuteStack.Children.Add(MinuteStack2);
            MinuteStack2.Children.Add(MinuteLabel);
            MinuteStack2.Children.Add(MinuteText);


            cont.Children.Add(statsStack);
            cont.Children.Add(ButtonStack);

            Content = cont;
            // Starts enabled, selectable and in normal mode, so taps select at once.
            IsEnabled = true;
            IsNormalMode = true;
            IsSelectable = true;

            // The plus/minus row stays hidden until SetMinuteMode.
            ButtonStack.IsVisible = false;

            innerStack2.SetPress(OnClickDefault);
            
            MinuteStack.SetPress(() => OnRightPanelClick?.Invoke());

            innerStack2.SetLongPress(() => { OnLongClick?.Invoke(); });

            // Each lambda reads the action property when the button fires, so callers can assign
            // or replace OnButtonPlus and the others after construction.
            BtnPlus.OnClick = () => OnButtonPlus?.Invoke();
            BtnPlus.OnLongClick = () => OnButtonLongPlus?.Invoke();
            
            BtnMinus.OnClick = () => OnButtonMinus?.Invoke();
            BtnMinus.OnLongClick = () => OnButtonLongMinus?.Invoke();

            BtnPlus.SetLongPress(() => OnButtonLongPlus?.Invoke());
            BtnMinus.SetLongPress(() => OnButtonLongMinus?.Invoke());
        }

        /// <summary>
        /// Example: an enabled, selectable, unselected card in normal mode becomes selected, is
        /// recolored, and calls OnClick(true); a non-selectable card keeps its style and calls
        /// OnClick with the current value.
        /// </summary>
        void OnClickDefault()
        {
	        if (IsEnabled && IsNormalMode)
	        {
		        if (IsSelectable)
		        {
			        IsSelected = !IsSelected;
			        SetSelectedStyle(IsSelected);
		        }
		        
		        OnClick?.Invoke(IsSelected);   
	        }
        }

        /// <summary>
        /// Also resets the border to match the background, which clears any border set by
        /// SetWarningStyle.
        /// </summary>
        public void SetSelectedStyle(bool isSelected)
        {
	        if (isSelected)
	        {
		        BackgroundColor = Controller.Theme.DrawerSelectedColor;
		        BorderColor = Controller.Theme.DrawerSelectedColor;
	        }
	        else
	        {
		        BackgroundColor = Controller.Theme.ItemColor;
		        BorderColor = Controller.Theme.ItemColor;
	        }
        }

        /// <summary>
        /// Changes only the border, so the next SetSelectedStyle call removes the warning.
        /// </summary>
        public void SetWarningStyle()
        {
	        BorderColor = Controller.GetColor(Motivation.Bad);
        }
        
        /// <summary>
        /// team.LineUp is cast to the BasketballLegacyManager Lineup. The cast yields null for
        /// other types, and lineUp is dereferenced for any athlete who is not injured, so that path
        /// needs this Lineup type.
        /// </summary>
        public void SetPlayer(Athlete athlete, LegacyTeam team, int playerPosition, string shownPosition, bool showRightPanel = true)
        {
            Athlete = athlete;
            var lineUp = team.LineUp as BasketballLegacyManager.Model.Lineup;

            // The team's primary color is chosen against the card's item background. Button text
            // color is then derived from each button's resulting background for contrast.
            PositionFrame.BorderColor = Controller.PrimaryColorFromBackground(team, Controller.Theme.ItemColor);
            PositionLabel.TextColor = Controller.PrimaryColorFromBackground(team, Controller.Theme.ItemColor);

            BtnPlus.BackgroundColor = Controller.PrimaryColorFromBackground(team, Controller.Theme.ItemColor);
            BtnPlus.TextColor = Controller.GetTextColor(BtnPlus.BackgroundColor);
            
            BtnMinus.BackgroundColor = Controller.PrimaryColorFromBackground(team, Controller.Theme.ItemColor);
            BtnMinus.TextColor = Controller.GetTextColor(BtnMinus.BackgroundColor);
            
            PositionLabel.Text = shownPosition;

            Position = playerPosition;

            // An empty slot clears every stat field, shows "Empty" and hides the minutes panel.
            if (Athlete == null)
            {
                PotentialView.IsVisible = false;
                DescriptionLabel.Text = "";
                Overall.Percent = 0;
                Overall.Number = "";
                Minutes = 0;
                PositionLabel.Text = shownPosition;
                PlayerPositionLabel.Text = "";
                NameLabel.Text = "Empty";
                MinuteStack.IsVisible = false;
            }
            else
            {
                PlayerPositionLabel.Text = athlete.GetShortPositionString();
                PotentialView.SetPotential(athlete);
	            
                // Uses the first injury entry, so an injured athlete must have at least one in
                // Injuries.
                if (athlete.Injured)
	            {
		            MinuteText.Text = "Days";
		            MinuteText.TextColor = Controller.GetColor(Motivation.Bad);
		            var injury = athlete.Injuries[0];
		            // Shows the days of recovery left on today's date.
		            MinuteLabel.Text = injury.GetTimeLeft(SportLeague.Instance.Today.Date).ToString();
		            MinuteLabel.TextColor = Controller.GetColor(Motivation.Bad);
	            }	            
	            else
	            {
		            // With the right panel hidden, Minutes is forced to 0 rather than read from
		            // the lineup.
		            Minutes = showRightPanel ? lineUp.GetMinutes(athlete) : 0;
		            MinuteText.Text = "Minutes";
		            MinuteLabel.Text = Minutes.ToString();
		            
		            // First throws when no Position name equals the shown label, so with Meta 0
		            // shownPosition must be an enum name. The minutes read as valid only when the
		            // slot has no minutes left to assign. For example, 10 unassigned minutes give
		            // a = 10 and a red label.
		            if (Meta == 0)
		            {
			            var position = LegacyCore.Utils.Enum<Position>.ToList().First(x => x.ToString() == PositionLabel.Text);
			            
			            var a = lineUp.GetAvailableMinutes(position);
			            SetIsMinuteValid(a == 0);
		            }
		            else
		            {
			            SetIsMinuteValid(lineUp.GetAvailableMinutes((Position)Position) == 0);	
		            }
	            }

                NameLabel.Text = athlete.ShortName;
                // Names of 17 characters or more drop the font by 3 points from the default size.
                NameLabel.FontSize = 20;
                if (NameLabel.Text.Length >= 17)
                {
                    NameLabel.FontSize -= 3;
                }

                // A match in the league's rookie list changes how type and overall are shown
                // below.
                var rookie = SportLeague.Instance.RookieList.FirstOrDefault(x => x.Id == athlete.Id) as Rookie;

                // Hidden here; SetViewMode, called at the end, decides whether it becomes visible.
                PotentialView.IsVisible = false;

                if (rookie != null)
                {
                    // A VisiblePlayerType of -1 hides the type, leaving just the age. This text is
                    // replaced again when SetViewMode runs in mode 0, 1, 2 or 4.
                    DescriptionLabel.Text = (rookie.VisiblePlayerType == -1 ? "" : athlete.GetShortPlayerTypeString() + " | ") +
                                            athlete.Age;
                    // Example: Overall 78 gives Percent 0.78 and Number "78". A rookie with
                    // VisibleRealStats true gets an empty ring and "?".
                    Overall.Percent = rookie.VisibleRealStats ? 0 : athlete.Overall / 100f;
                    Overall.Number = rookie.VisibleRealStats ? "?" : Convert.ToInt32(Overall.Percent * 100).ToString();
                }
                else
                {
                    PotentialView.SetPotential(athlete);
                    Overall.Percent = athlete.Overall / 100f;
                    Overall.Number = Convert.ToInt32(Overall.Percent * 100).ToString();
                }

                MinuteStack.IsVisible = showRightPanel;
                PlayerPositionLabel.Text = athlete.GetShortPositionString();
            }

            // LeagueId.None sends view mode 1 to the active league's current-season stats.
            SetViewMode(ViewMode, LeagueId.None);
        }

        /// <summary>
        /// Half opacity marks the card inactive; OnClickDefault then ignores taps because IsEnabled
        /// is false.
        /// </summary>
        public void Disable()
        {
	        IsEnabled = false;
	        IsSelectable = false;
	        Opacity = 0.5;
        }

        public void Enable()
        {
	        IsEnabled = true;
	        IsSelectable = true;
	        Opacity = 1;
        }
        
        /// <summary>
        /// The mode is stored even when Athlete is null, so a later SetPlayer applies it.
        /// </summary>
        public void SetViewMode(int viewMode, LeagueId leagueId)
        {
            ViewMode = viewMode;

            if (Athlete != null)
            {
                if (ViewMode == 0)
                {
                    var rookie = SportLeague.Instance.RookieList.FirstOrDefault(x => x.Id == Athlete.Id) as Rookie;
                    DescriptionLabel.Text = (rookie != null && rookie.VisiblePlayerType == -1 ? "" : Athlete.GetShortPlayerTypeString() + " | ") + Athlete.Age;
                    DescriptionLabel.IsVisible = true;
                    PotentialView.IsVisible = false;
                }
                else if (ViewMode == 2)
                {
                    DescriptionLabel.Text = Athlete.Contract == null ? "" : Athlete.Contract.Short();
                    DescriptionLabel.IsVisible = true;
                    PotentialView.IsVisible = false;
                }
                else if (ViewMode == 1)
                {
                    LegacyStats stats = null;
                    
                    // NBA and EU pull totals of the matching stat type; any other league id falls
                    // back to this year's stats in the active league.
                    if (leagueId == LeagueId.NBA)
                    {
                        stats = Athlete.GetStats(StatType.nbaTotals, leagueId);
                    }
                    else if (leagueId == LeagueId.EU)
                    {
                        stats = Athlete.GetStats(StatType.euTotals, leagueId);
                    }
                    else
                    {
                        stats = Athlete.ThisYearStats(SportLeague.Instance.ActiveLeague);
                    }
                    
                    DescriptionLabel.Text = stats == null ? "" : stats.GetString();
                    DescriptionLabel.IsVisible = true; 
                    PotentialView.IsVisible = false;
                }
                else if (ViewMode == 4)
                {
	                var stats = Athlete.ThisYearStatsPlayoffs(SportLeague.Instance.ActiveLeague);

	                DescriptionLabel.Text = stats == null ? "" : stats.GetString();
                    DescriptionLabel.IsVisible = true;
	                PotentialView.IsVisible = false;
                }
                else if (ViewMode == 3)
                {
	                // Rookies show neither the description nor the potential view in this mode.
	                Rookie rookie = SportLeague.Instance.RookieList.FirstOrDefault(x => x.Id == Athlete.Id) as Rookie;
                    
                    DescriptionLabel.IsVisible = false;
                    PotentialView.IsVisible = rookie == null;
                }
            }
        }

        /// <summary>
        /// The minus button is disabled at 0 minutes and enabled otherwise. The plus button is left
        /// alone; callers manage it with DisablePlus and EnablePlus.
        /// </summary>
        public void SetMinute(int minute)
        {
	        Minutes = minute;
	        MinuteLabel.Text = Minutes.ToString();
	        if (Minutes == 0)
	        {
		        BtnMinus.Disable(false);
	        }
	        else
	        {
		        BtnMinus.Enable();
	        }
        }

        public void DisablePlus()
        {
	        BtnPlus.Disable(false);
        }

        public void DisableMinus()
        {
	        BtnMinus.Disable(false);
        }

        public void EnablePlus()
        {
	        BtnPlus.Enable();
        }
        
        /// <summary>
        /// Resets the minute colors to the normal theme, shows the buttons, and stops taps from
        /// toggling selection.
        /// </summary>
        public void SetMinuteMode()
        {
	        IsNormalMode = false;
	        SetIsMinuteValid(true);
	        ButtonStack.IsVisible = true;
        }

        /// <summary>
        /// Leaves the minute colors as they are; the next SetPlayer recomputes them.
        /// </summary>
        public void SetNormalMode()
        {
	        IsNormalMode = true;
	        ButtonStack.IsVisible = false;
        }

        /// <summary>
        /// Invalid turns both the number and its caption to the bad-motivation color; valid
        /// restores the main text color.
        /// </summary>
        public void SetIsMinuteValid(bool valid)
        {
	        if (valid)
	        {
		        MinuteText.TextColor = Controller.Theme.MainTextColor;
		        MinuteLabel.TextColor = Controller.Theme.MainTextColor;
	        }
	        else
	        {
		        MinuteText.TextColor = Controller.GetColor(Motivation.Bad);
		        MinuteLabel.TextColor = Controller.GetColor(Motivation.Bad);
	        }
        }
    }
}
