/*
 * Shows a season calendar page: a horizontal strip of months from September to August, and a list
 * whose rows each hold seven day cells. Picking a month through a tap, a shoulder button or
 * simulation callbacks goes through SetMonth. SetMonth turns that month's league days into
 * CalendarHolder rows of parallel string arrays, which the row template binds cell by cell. The
 * two buttons and each tapped cell open a SimulationBottomSheet. The sheet calls back into this
 * page to patch single cells, refresh the title and stats, or rebuild the month. Game-controller
 * navigation is kept in step by adding a row of cells each time the template builds a row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using BLM21.Control;
using LegacyCore.Model;
using BLM21.Renderer;
using Rg.Plugins.Popup.Services;
using BLM21.Notifications;
using Xamarin.Forms.Xaml;
using BLM21.Visual;
using System.ComponentModel;
using System.Collections.ObjectModel;
using BLM21.Enumerable;
using LegacyCore.Utils;
using Device = Xamarin.Forms.Device;

namespace BLM21.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Calendar : HLMPage
	{

		#region Properties
		/// <summary>
		/// Static guard shared by every instance of the page, so a second button press is ignored
		/// while the first is still pushing its simulation popup.
		/// </summary>
		static object _lockObject = new object();
		private static bool IsRunning;

		CustomListView List { get; set; }
		List<CalendarItem> CalendarItems { get; set; }
		List<MonthItem> MonthItems { get; set; }
		ObservableCollection<CalendarHolder> CalendarHolder { get; set; }
		int ActiveMonth { get; set; }
		bool Simming { get; set; }
		int DayId { get; set; }
		LeagueId LeagueId { get; set; }

		#endregion

		#region Ctor			

		/// <summary>
		/// The order matters: ListMonth must fill MonthItems before Constructor calls SetMonth,
		/// because InitialiseMonths looks up the month item there.
		/// </summary>
		public Calendar() : base(true)
		{
			InitializeComponent();
			ad.SetBackgroundColor(Color.White);
			Render();
			GameControllerArray.AddRow(new List<IGameController> { btnOne, btnTwo });
			ListMonth();
			Constructor();
			SetText();
			SetButtons();
			bottomText.FontSize = Controller.Theme.TextSize;
			btnOne.OnClick = CalendarBtnOne_Clicked;
			btnTwo.OnClick = CalendarBtnTwo_Clicked;
			// A left shoulder press moves to the previous month and a right press to the next;
			// ChangeMonth keeps the result inside the September to August season.
			Shoulder = (left) =>
			{
				SetMonth(ChangeMonth(ActiveMonth, !left));
			};
			// Adds the app's bottom margin to the existing bottom padding so the stats bar sits
			// above that inset.
			bottomInformation.Padding = new Thickness(bottomInformation.Padding.Left, bottomInformation.Padding.Top, bottomInformation.Padding.Right, bottomInformation.Padding.Bottom + Controller.App.BottomMargin);
		}

		#endregion

		#region Private Methods

		void SetButtons()
		{
			btnOne.Text = "SIM MONTH";
			btnOne.BackgroundColor = Controller.PrimaryColorFromBackground(ActiveTeam, Theme.ContentColor);
			btnOne.TextColor = Controller.GetTextColor(btnOne.BackgroundColor);
			btnOne.BuildSmall();
			btnTwo.Text = "NEXT GAME";
			btnTwo.BackgroundColor = Controller.PrimaryColorFromBackground(ActiveTeam, Theme.ContentColor);
			btnTwo.TextColor = Controller.GetTextColor(btnTwo.BackgroundColor);
			btnTwo.BuildSmall();
			// The next-game button is hidden during the off-season.
			btnTwo.IsVisible = !SportLeague.Instance.Today.OffSeason;
		}

		async void CalendarBtnTwo_Clicked()
        {
			lock (_lockObject)
			{
				if (IsRunning)
					return;
				IsRunning = true;
			}
			// Targets the first day in the list that is not yet simmed, is not today and has a
			// game for the user's team; if there is none, nothing opens.
			var day = SportLeague.Instance.DayManager.DayList.FirstOrDefault(x => !x.Simmed && x.Id != SportLeague.Instance.Today.Id && SportLeague.Instance.IsGame(UserTeam.Id, x, true) != null);
			if(day != null)
            {
				SimulationBottomSheet sim = new SimulationBottomSheet(day, OnDaySimmed, SetSimming, AddPlayoffsGame, RemovePlayoffsGame, NewYear, OnSimulationStopped, OnSimulationPaused, true);
				await PopupNavigation.Instance.PushAsync(sim.BuildDefault(), true);
			}
			IsRunning = false;
		}

		async void CalendarBtnOne_Clicked()
		{
			lock (_lockObject)
			{
				if (IsRunning)
					return;
				IsRunning = true;
			}
			LegacyDay day = null;
			// August is the last month of the season, so the target is the final day in the list;
			// otherwise it is day 1 of the following month.
			if (SportLeague.Instance.Today.Date.Month == 8)
				day = SportLeague.Instance.DayManager.DayList.Last();
			else
			{
				int nextMonth = ChangeMonth(SportLeague.Instance.Today.Date.Month, true);				
				day = SportLeague.Instance.DayManager.DayList.FirstOrDefault(x => x.Date.Day == 1 && x.Date.Month == nextMonth);
			}
			if (day != null)
			{
				SimulationBottomSheet sim = new SimulationBottomSheet(day, OnDaySimmed, SetSimming, AddPlayoffsGame, RemovePlayoffsGame, NewYear, OnSimulationStopped, OnSimulationPaused, true);
				await PopupNavigation.Instance.PushAsync(sim.BuildDefault(), true);
			}
			IsRunning = false;
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
		}

		async void NewYear()
		{
		}

		/// <summary>
		/// Rebuilds the month strip in season order and drops any month that has no day in
		/// DayManager, so the strip only shows months the league actually uses.
		/// </summary>
		private void ListMonth()
		{
			listMonth.Children.Clear();
			MonthItems = new List<MonthItem>();
			scrollView.BackgroundColor = Controller.GetPrimaryColor(SportLeague.Instance.ActiveTeam);
			List<int> list = new List<int> { 9, 10, 11, 12, 1, 2, 3, 4, 5, 6, 7, 8 };
			List<int> activeMonths = SportLeague.Instance.DayManager.DayList.Select(x => x.Date.Month).Distinct().ToList();
			list.RemoveAll(x => !activeMonths.Contains(x));
			foreach (int month in list)
			{
				MonthItem item = new MonthItem(month, month == SportLeague.Instance.Today.Date.Month);
				var tap = new TapGestureRecognizer();
				tap.Tapped += (s, e) =>
				{
					SetMonth(item.Month);
				};
				item.GestureRecognizers.Add(tap);
				MonthItems.Add(item);
			}
			foreach (var item in MonthItems)
				listMonth.Children.Add(item);
		}

		void MonthListClick(MonthItem m)
		{
			foreach (var month in MonthItems)
				month.SetInactive();
			m.SetActive();
			ScrollToMonth(m);
		}

		void ScrollToMonth(MonthItem m, bool anim = true)
		{
			int index = MonthItems.IndexOf(m);
			// Treats each month item as 120 wide and centres the chosen one, clamped to 0 through
			// 1200. For example, index 5 on a width of 400 gives 600 - 200 + 60 = 460.
			int offset = Math.Min(Math.Max(0, Convert.ToInt32(index * 120 - Controller.GetWidth() / 2 + 60)), 1200);
			scrollView.ScrollToAsync(offset, 0, anim);
		}

		/// <summary>
		/// Records the day and league that the page was built for; OnReappearing compares against
		/// these values to decide whether to refresh. It also builds a fresh list view, with
		/// SetMonth run before the item template is attached.
		/// </summary>
		private void Constructor()
		{
			DayId = SportLeague.Instance.DayManager.DayId;
			LeagueId = SportLeague.Instance.ActiveLeague;
			listContainer.Children.Clear();
			CalendarItems = new List<CalendarItem>();
			List = new CustomListView(ListViewCachingStrategy.RecycleElement);
			List.SeparatorVisibility = SeparatorVisibility.None;
			List.IsBounceEnabled = false;
			SetMonth(SportLeague.Instance.Today.Date.Month);
			List.RowHeight = 60;
			List.ItemTemplate = GetTemplate();
			listContainer.Children.Add(List);
		}

		/// <summary>
		/// Steps a month forward or back with wraparound, but stops at the season edges. For
		/// example, 12 plus gives 1, 9 minus stays 9, and 8 plus stays 8.
		/// </summary>
		int ChangeMonth(int month, bool plus)
		{
			if (month == 9 && !plus)
				return month;
			else if (month == 8 && plus)
				return month;
			if (plus)
			{
				month++;
				if (month > 12)
					month = 1;
			}
			else
			{
				month--;
				if (month < 1)
					month = 12;
			}
			return month;
		}

		/// <summary>
		/// ActiveMonth must be set here before SetMonth filters days by it. If the month is missing
		/// from the strip, the strip is rebuilt first; First would throw if the month is still
		/// absent.
		/// </summary>
		private void InitialiseMonths(int month)
		{
			if (MonthItems.Count(x => x.Month == month) == 0)
				ListMonth();
			MonthListClick(MonthItems.First(x => x.Month == month));
			ActiveMonth = month;
		}

		private void SetMonth(int month)
		{
			// Each row is filled as seven parallel arrays, one slot per column, and flushed either
			// when seven slots are used or at the month's last day. A 31-day month gives rows of
			// 7, 7, 7, 7 and 3.
			InitialiseMonths(month);
			CalendarHolder = new ObservableCollection<CalendarHolder>();
			int index = 0;
			int row = 0;
			string[] date = null;
			string[] icon = null;
			string[] text = null;
			string[] color = null;
			string[] dateColor = null;
			string[] outsideColor = null;
			LegacyDay[] days = null;
			List<LegacyDay> list = SportLeague.Instance.DayManager.DayList.Where(x => x.Date.Month == ActiveMonth).ToList();
			// Assumes the month has at least one day; Last throws on an empty list.
			int lastDay = list.Last().Id;
			foreach (LegacyDay day in list)
			{
				if(index == 0)
                {
					date = new string[] { "", "", "", "", "", "", "" };
					icon = new string[] { "", "", "", "", "", "", "" };
					text = new string[] { "", "", "", "", "", "", "" };
					color = new string[] { "white", "white", "white", "white", "white", "white", "white" };
					dateColor = new string[] { "white", "white", "white", "white", "white", "white", "white" };
					days = new LegacyDay[7];
					outsideColor = new string[] { "white", "white", "white", "white", "white", "white", "white" };
					for (int i = 0; i < 7; i++)
                    {
						color[i] = Controller.GetHexString(Controller.Theme.CalendarMedium);
						dateColor[i] = Controller.GetHexString(Controller.Theme.ContentColor);
						outsideColor[i] = Controller.GetHexString(Controller.Theme.CalendarMedium);
					}
				}
				LegacyGame game = SportLeague.Instance.IsGame(ActiveTeam.Id, day, true);
				date[index] = day.Date.Day.ToString();
				icon[index] = game == null ? "" : Controller.GetTeamLogo(game.GetOtherTeam(ActiveTeam), ImageSize.Small, false);
				text[index] = game == null ? "" : game.GetSmallText(ActiveTeam.Id);
				color[index] = Controller.GetHexString(Controller.Theme.CalendarMedium);
				dateColor[index] = Controller.GetHexString(Controller.Theme.ContentColor);
				outsideColor[index] = "#adadad";
				days[index] = day;
				// Only the first matching special-day flag, in this priority order, sets the date
				// colour. Its icon is used only when the slot has no opponent logo.
				if (day.ScoutingAssignement)
				{
					dateColor[index] = "#009688";
					if (icon[index] == "")
						icon[index] = "icscouting1.png";
				}
				else if (day.TradeDeadLineDay)
				{
					dateColor[index] = "#0288D1";
				}
				else if (day.RetirementDay)
				{
					dateColor[index] = "#424242";
					if (icon[index] == "")
						icon[index] = "icretirementg.png";
				}
				else if (day.Lottery)
				{
					dateColor[index] = "#2E7D32";
					if (icon[index] == "")
						icon[index] = "iclotteryg.png";
				}
				else if (day.Draft)
				{
					dateColor[index] = "#B71C1C";
					if (icon[index] == "")
						icon[index] = "icdraftg.png";
				}
				else if (day.ContractExtensionPeriod)
				{
					dateColor[index] = "#E65100";
					if (icon[index] == "")
						icon[index] = "iccontractg.png";
				}
				else if (day.FreeAgencyDay)
				{
					dateColor[index] = "#1A237E";
					if (icon[index] == "")
						icon[index] = "icfreeagentg.png";
				}
				// Today's highlight is applied after the special-day colours, so it replaces their
				// date colour and also sets the outer colour.
				if (day.Id == SportLeague.Instance.Today.Id)
				{
					string todayColor = Controller.GetHexString(Controller.PrimaryColorFromBackground(ActiveTeam, Controller.UserConfig.Theme.CalendarMedium));
					dateColor[index] = todayColor;
					outsideColor[index] = todayColor;
				}
				if (day.Date.Month == SportLeague.Instance.Today.Date.Month)
				{
					color[index] = Controller.GetHexString(Theme.CalendarMedium);
				}
				index++;
				if (index == 7 || day.Id == lastDay)
				{
					index = 0;
					CalendarHolder holder = new CalendarHolder(date, icon, text, color, dateColor, outsideColor, days, row);
					CalendarHolder.Add(holder);
					row++;
				}
			}
			// Pads the grid with empty rows so that at least five rows are always shown. A month
			// that fills only 3 rows gets 2 blank ones.
			for(int i = 0; i < Math.Max(0, (5 - row)); i++)
            {
				color = new string[7];
				dateColor = new string[7];
				outsideColor = new string[7];
				for (int j = 0; j < 7; j++)
				{
					color[j] = Controller.GetHexString(Controller.Theme.ContentColor);
					dateColor[j] = Controller.GetHexString(Controller.Theme.ContentColor);
					outsideColor[j] = Controller.GetHexString(Controller.Theme.CalendarMedium);
				}
				CalendarHolder holder = new CalendarHolder(new string[7], new string[7], new string[7], color, dateColor, outsideColor, new LegacyDay[7], row + 1 + i);
				CalendarHolder.Add(holder);
			}
			bottomText.Text = ActiveTeam.Stats.GetString();
			IGameController gameController = GameControllerArray.Get();
			// If the controller selection is a cell whose day number does not exist in the new
			// month, such as day 31 when moving to a 30-day month, the selection moves up a row.
			if(gameController != null && gameController.GetType() == typeof(BLM21.Renderer.CalendarItem))
            {
				BLM21.Renderer.CalendarItem cal = (BLM21.Renderer.CalendarItem)gameController;
				if(cal != null && cal.Day != null && SportLeague.Instance.DayManager.DayList.Where(x => x.Date.Month == ActiveMonth).Count(x => x.Date.Day == cal.Day.Date.Day) == 0)
                {
					GameControllerArray.Up();
                }
            }
			List.ItemsSource = CalendarHolder;
			int maxWithBorder = SportLeague.Instance.DayManager.DayList.Where(x => x.Date.Month == ActiveMonth).Count();
			int dayCount = 0;
			// Cells with an empty date sort last, using 100 as their key. A cell selected by the
			// controller gets the drawer highlight and every other cell gets the medium calendar
			// colour.
			foreach (CalendarItem day in CalendarItems.OrderBy(x => x.DateText == "" ? 100 : Convert.ToInt32(x.DateText)))
			{
				if (day.GCSelected)
					day.SetBackgroundColor(Controller.Theme.DrawerSelectedColor);
				else
				{
					if (dayCount > maxWithBorder)
						day.SetBackgroundColor(Controller.Theme.CalendarMedium);
					else
						day.SetBackgroundColor(Controller.Theme.CalendarMedium);
				}
				dayCount++;
			}
		}

		private void SetSimming(bool simming)
		{
			Simming = simming;
		}

		/// <summary>
		/// Builds one list row of seven CalendarItem cells, each bound to index i of the row's
		/// arrays. Every created row is also registered as a controller row.
		/// </summary>
		public DataTemplate GetTemplate()
		{
			return new DataTemplate(() =>
			{
				StackLayout stackLayout = new StackLayout();
				stackLayout.Orientation = StackOrientation.Horizontal;
				stackLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
				stackLayout.VerticalOptions = LayoutOptions.FillAndExpand;
				stackLayout.Spacing = 0;
				stackLayout.BackgroundColor = Controller.Theme.CalendarMedium;
				// Once the controller grid reaches six rows, the first five are removed before the
				// new row is added.
				if (GameControllerArray.RowCount() == 6)
					GameControllerArray.RemoveRange(0, 5);
				List<IGameController> list = new List<IGameController>();
				for (int i = 0; i < 7; i++)
				{					
					CalendarItem cal = new CalendarItem();
					cal.SetBinding(CalendarItem.DateTextProperty, new Binding("Date[" + i.ToString() + "]"));
					cal.SetBinding(CalendarItem.SourceProperty, new Binding("Logo[" + i.ToString() + "]"));
					cal.SetBinding(CalendarItem.GameTextProperty, new Binding("Description[" + i.ToString() + "]"));
					cal.SetBinding(CalendarItem.InsideColorProperty, new Binding("BackgroundColor[" + i.ToString() + "]"));
					cal.SetBinding(CalendarItem.OutsideColorProperty, new Binding("OutsideColor[" + i.ToString() + "]"));
					cal.SetBinding(CalendarItem.DayProperty, new Binding("Day[" + i.ToString() + "]"));
					cal.SetBinding(CalendarItem.TextColorProperty, new Binding("DateColor[" + i.ToString() + "]"));
					cal.WidthRequest = 0;
					cal.HorizontalOptions = LayoutOptions.FillAndExpand;
					stackLayout.Children.Add(cal);
					// Only the first 35 cells are tracked, matching five rows of seven; SetMonth
					// and OnAppearing search these cells.
					if (CalendarItems.Count < 35)
						CalendarItems.Add(cal);
					list.Add(cal);
					cal.Tapped = new Action(async () =>
					{
						// Padding cells have no day, so tapping them does nothing. A real day
						// opens the sheet with Constructor as its rebuild callback.
						if (cal.Day != null)
						{
							SimulationBottomSheet sim = new SimulationBottomSheet(cal.Day, OnDaySimmed, SetSimming, AddPlayoffsGame, RemovePlayoffsGame, Constructor, OnSimulationStopped, OnSimulationPaused, false);
							await PopupNavigation.Instance.PushAsync(sim.BuildDefault(), true);
						}
					});
				}
				GameControllerArray.InsertRowFromLast(list, 1);		
				return new ViewCell { View = stackLayout };
			});
		}

		/// <summary>
		/// Expects an object array of the day followed by two strings, and writes those strings
		/// into that day's cell. The row and column come from the day number.
		/// </summary>
		public void AddPlayoffsGame(object o)
		{
			var args = (object[])o;
			LegacyDay day = (LegacyDay)(args[0]);
			Device.BeginInvokeOnMainThread(() =>
			{
				CalendarHolder[GetRowIndex(day)].Update(GetColummIndex(day), "", (string)args[1], (string)args[2]);
			});
		}

		/// <summary>
		/// Clears the cell for that day, keeping a single space in the third text field.
		/// </summary>
		public void RemovePlayoffsGame(object o)
		{
			LegacyDay day = (LegacyDay)o;
			Device.BeginInvokeOnMainThread(() =>
			{
				CalendarHolder[GetRowIndex(day)].Update(GetColummIndex(day), "", " ", "");
			});
		}

		public void OnDaySimmed() 
		{
			// UI updates are marshalled to the main thread because the simulation sheet may call
			// back from elsewhere. Exceptions while refreshing are swallowed so a failed refresh
			// does not interrupt simulation.
			Device.BeginInvokeOnMainThread(() =>
			{
				try
				{
					SetText();
					bottomText.Text = ActiveTeam.Stats.GetString();
				}
				catch (Exception) { }
			});
		}

		public void OnSimulationStopped()
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				// Jumps back to the month containing the new current day, then refreshes the title
				// and team stats.
				SetMonth(SportLeague.Instance.Today.Date.Month);
				SetText();
				bottomText.Text = ActiveTeam.Stats.GetString();
			});
		}

		public void OnSimulationPaused()
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				Constructor();
			});
		}

		/// <summary>
		/// Assumes the month's cells were laid out from day 1 with no gaps, as SetMonth does. For
		/// example, day 15 gives row (15 - 1) / 7 = 2, and GetColummIndex gives column (15 - 1) % 7
		/// = 0.
		/// </summary>
		int GetRowIndex(LegacyDay day)
		{
			return (day.Date.Day - 1) / 7;
		}

		int GetColummIndex(LegacyDay day)
		{
			return (day.Date.Day - 1) % 7;
		}

        #endregion

        #region Override Methods

        protected override void OnAppearing()
        {
            base.OnAppearing();
			// Deferred to the main thread so the strip and list exist before scrolling, which is
			// done without animation. Today's cell is only made the controller selection when a
			// controller is connected.
			Device.BeginInvokeOnMainThread(() =>
			{
				ScrollToMonth(MonthItems.First(x => x.Month == SportLeague.Instance.Today.Date.Month), false);
				CalendarItem item = CalendarItems.FirstOrDefault(x => x.Day != null && x.Day.Id == SportLeague.Instance.Today.Id);
				if (item != null && Controller.ControllerConnected)
				{
					GameControllerArray.SetActive(item);
				}
			});
		}

		protected override void OnReappearing()
		{
			base.OnReappearing();
			// Refreshes only when the current day or active league differs from the values
			// recorded by Constructor.
			if (DayId != SportLeague.Instance.Today.Id || LeagueId != SportLeague.Instance.ActiveLeague)
			{
				OnSimulationStopped();
				SetColors();
			}
		}

		public override void SetColors()
		{
			layout.BackgroundColor = Controller.Theme.ContentColor;
			bottomText.TextColor = Controller.Theme.MainTextColor;
			swipeLayout.BackgroundColor = Controller.Theme.ContentColor;
			listContainer.BackgroundColor = Controller.Theme.ContentColor;
		}

		public override void SetImages()
		{
			Icon = "Icons/ic_event.png";
			bottomImage.Source = Controller.GetTeamLogo(ActiveTeam, ImageSize.Medium, false);
		}

		public override void SetText()
		{
			Title = SportLeague.Instance.Today.Date.ToString("d MMMM yyyy");
			Controller.SetTitle(Title);
		}

		public override void SetGestures()
		{
		}

		public override void SetToolbar()
		{
			InitToolbar();
			AddToolbarItem("Lineup", "iclineupsmallw", () =>
			{
				Controller.Push(new Lineup(), true);
			});
			// The League toolbar button exists only when minor leagues are enabled. During the
			// off-season it shows an error notification instead of switching leagues.
			if (SportLeague.Instance.GameConfig.MinorLeague)
			{
				AddToolbarItem("League", "icrenew", () =>
				{
					if (!SportLeague.Instance.Today.OffSeason)
						Controller.App.OnLeagueChanged();
					else
					{
						PopupNavigation.Instance.PushAsync(new Notification("Minor League will be available on September 1st", NotificationType.Error), true);
					}
				});
			}

		}

        /// <summary>
        /// Team colours feed the strip background, the buttons and today's highlight, so all three
        /// are rebuilt when the team changes.
        /// </summary>
        public override void OnTeamChanged()
        {
            base.OnTeamChanged();
			ListMonth();
			Constructor();
			SetButtons();
		}

        #endregion

    }
}
