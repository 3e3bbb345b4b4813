/*
 * Wires the play-by-play page's buttons, tabs and swipes, ends the game, and builds the per-player
 * stats grid, action rows, goal cards and three-stars panel. The Start, Sim and Speed buttons
 * drive Simulate through the Simming, SimmedClicked and GameOver flags, while tab taps and swipes
 * change ActiveTab and call SetTab. SetStatsGrid has to run for a team before UpdateStatsGrid,
 * because the update helpers index the label rows built there by each player's position in the
 * same player list. UpdateStatsGrid replays GameEvents in a time window and adds to the counters
 * held as label text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LegacyCore.Model;
using BLM21.Control;
using Color = Xamarin.Forms.Color;
using Image = Xamarin.Forms.Image;
using BLM21.Enumerable;
using Label = Xamarin.Forms.Label;
using BLM21.Renderer;
using BasketballLegacyManager;
using BLM21.Visual;

namespace BLM21.View
{
	public partial class PlayByPlay : HLMPage
	{
		public override void SetGestures()
		{
			// Start has three roles: once GameOver is set it exits; otherwise it toggles between
			// running the timed simulation and pausing it. While running, the Sim and Speed
			// buttons are disabled, and they are re-enabled on stop.
			btnStart.OnClick = () =>
			{
				if (GameOver)
				{
					ExitAction();
				}
				else
				{
					if (!Simming)
					{
						Simming = true;

						btnStart.Text = "STOP";
						btnSim.Disable(false);
						btnSpeed.Disable(false);

						stkTimeLeft.BackgroundColor = Theme.DrawerSelectedColor;
						Simulate(SimSpeed, true);
					}
					else
					{
                        // Stopping only re-enables buttons, restores the strip colour and clears
                        // Simming; nothing here calls into the running simulation, so the flag is
                        // the only signal this handler sends.
                        btnSpeed.Enable();
                        btnSim.Enable();

                        stkTimeLeft.BackgroundColor = Theme.ItemColor;
						Simming = false;
						btnStart.Text = "START";
					}
				}
			};

			// SimmedClicked latches to true and is never reset in this file, so Sim works once and
			// later clicks do nothing. It simulates with MaxTime rather than the current SimSpeed.
			btnSim.OnClick = () =>
			{
				if (!SimmedClicked)
				{
					btnSim.Disable(false);

					SimmedClicked = true;
					Simming = true;
					Simulate(MaxTime, false);
				}
			};

			// The label is SimSpeed divided by 60, e.g. 120 / 60 gives "x2" and 30 gives "x0.5".
			// Any value other than the four listed falls to the last branch and shows "x0.25".
			btnSpeed.OnClick = () =>
			{
				ChangeSimSpeed();

				if (SimSpeed == 240)
				{
					btnSpeed.Text = "  x4  ";
				}
				else if (SimSpeed == 120)
				{
					btnSpeed.Text = "  x2  ";
				}
				else if (SimSpeed == 60)
				{
					btnSpeed.Text = "  x1  ";
				}
				else if (SimSpeed == 30)
				{
					btnSpeed.Text = " x0.5 ";
				}
				else
				{
					btnSpeed.Text = " x0.25 ";
				}
			};

			// Tabs are numbered 1 for box score, 2 for play by play and 3 for stats; each tap
			// stores the number in ActiveTab before SetTab so swipes start from the right tab.
			var tabBoxScoreTap = new TapGestureRecognizer();
			tabBoxScoreTap.Tapped += (s, e) =>
			{
				ActiveTab = 1;
				SetTab(ActiveTab);
			};
			stkTabBoxScore.GestureRecognizers.Add(tabBoxScoreTap);

			var tabPlayByPlayTap = new TapGestureRecognizer();
			tabPlayByPlayTap.Tapped += (s, e) =>
			{
				ActiveTab = 2;
				SetTab(ActiveTab);
			};
			stkTabPlayByPlay.GestureRecognizers.Add(tabPlayByPlayTap);

			var tabStatsTap = new TapGestureRecognizer();
			tabStatsTap.Tapped += (s, e) =>
			{
				ActiveTab = 3;
				SetTab(ActiveTab);
			};
			stkTabStats.GestureRecognizers.Add(tabStatsTap);

			// Period tabs pass the period number 1 to 4 straight to ChangePlayByPlayPeriod.
			var tabPeriodOne = new TapGestureRecognizer();
			tabPeriodOne.Tapped += (s, e) => ChangePlayByPlayPeriod(1);
			stkTabFirst.GestureRecognizers.Add(tabPeriodOne);

			var tabPeriodTwo = new TapGestureRecognizer();
			tabPeriodTwo.Tapped += (s, e) => ChangePlayByPlayPeriod(2);
			stkTabSecond.GestureRecognizers.Add(tabPeriodTwo);

			var tabPeriodThree = new TapGestureRecognizer();
			tabPeriodThree.Tapped += (s, e) => ChangePlayByPlayPeriod(3);
			stkTabThird.GestureRecognizers.Add(tabPeriodThree);

			var tabPeriodFour = new TapGestureRecognizer();
			tabPeriodFour.Tapped += (s, e) => ChangePlayByPlayPeriod(4);
			stkTabFourth.GestureRecognizers.Add(tabPeriodFour);

			// A leftward swipe advances to the next tab, which is why the recognizer named
			// swipeToRight uses Direction Left. It only advances while ActiveTab is below 2, so
			// swiping never reaches tab 3, which is reachable only by tapping.
			var swipeToRight = new SwipeGestureRecognizer()
			{
				Direction = SwipeDirection.Left
			};
			swipeToRight.Swiped += (s, e) =>
			{
				if(ActiveTab < 2)
				{
					ActiveTab += 1;
					SetTab(ActiveTab);
				}
			};
			layout.GestureRecognizers.Add(swipeToRight);

			var swipeToLeft = new SwipeGestureRecognizer()
			{
				Direction = SwipeDirection.Right
			};
			// A rightward swipe steps back one tab and stops at tab 1; from tab 3 it returns to
			// tab 2.
			swipeToLeft.Swiped += (s, e) =>
			{
				if (ActiveTab > 1)
				{
					ActiveTab -= 1;
					SetTab(ActiveTab);
				}
			};
			layout.GestureRecognizers.Add(swipeToLeft);
		}

		/// <summary>
		/// When the games if finished.
		/// </summary>
		private async Task GameEndedAsync()
		{
			// Game stats and the series winner are compiled only when WasAlreadySimmed is false;
			// the end-of-game UI below runs either way.
			if (!WasAlreadySimmed)
			{
				Game.CompileStats();
				try
				{
					if (Serie != null)
					{
						Serie.CompileWinner();
					}
				}
				catch(Exception e)
				{
					// Builds a message naming the null found in the Games chain, then checks
					// Higher separately, and that check overwrites any earlier message. If no
					// check matches, an empty message is passed on. The exception is then
					// rethrown, so the UI changes below are skipped.
					string msg = "";
					if(Serie.Games == null)
					{
						msg = "Games is null";
					}
					else if(Serie.Games[Serie.Game] == null)
					{
						msg = "Games[Game] is null";
					}
					else if (Serie.Games[Serie.Game].Winner == null)
					{
						msg = "Games[Game].Winner is null";
					}
					if (Serie.Higher == null)
					{
						msg = "Higher is null";
					}
					Controller.SetInformation(msg);
					throw e;
				}
			}

			// With GameOver set, the Start handler routes its next click to ExitAction, which
			// matches the EXIT caption.
			GameOver = true;

			btnStart.Text = "EXIT";
			btnSim.IsVisible = false;
			btnSpeed.IsVisible = false;
			lblTimeLeft.Text = "ENDED";
		}

		/// <summary>
		/// Animation
		/// </summary>
		/// <param name="stk">Element for animation</param>
		private async void GoalAnimation(StackLayout stk)
		{
			// The blink fades to 10% opacity over 200 ms, then back to full over another 200 ms.
			// The method is async void, so callers continue without waiting for it.
			await stk.FadeTo(0.1, 200);
			await stk.FadeTo(1, 200);
		}

		public override void SetToolbar()
		{
			//NOTHING
		}

		/// <summary>
		/// Set the stats grid for each skaters.
		/// </summary>
		/// <param name="team">Concern team.</param>
		/// <param name="time">Last time scanned.</param>
		/// <param name="oldTime">first time scanned.</param>
		private void UpdateStatsGrid(LegacyTeam team, int time, int oldTime)
        {
			// Row labels and players are chosen by comparing the team id with the home team; any
			// other team is treated as away.
			var home = Game.Home.Id == team.Id;
			var athletes = home ? PlayersHome : PlayersAway;
			var labels = home ? StatsHomeList : StatsAwayList;

			// The window is half-open: with oldTime 100 and time 160, events at 100 to 159 count.
			// Calls that pass the previous time as the next oldTime therefore count each event
			// exactly once. Action 0 adds 2 points, 1 adds 3 and 2 adds 1; other actions only
			// reach the assist step.
			foreach (var e in GameEvents.Where(x => x.Time >= oldTime && x.Time < time && x.LegacyTeam == team.Id))
            {
				if (e.Action == 0)
				{
					StatsGridFieldGoal(e, labels, athletes);
				}
				else if (e.Action == 1)
				{
					StatsGridThreeFieldGoal(e, labels, athletes);
				}
				else if (e.Action == 2)
				{
					StatsGridFreeThrow(e, labels, athletes);
				}

				// Assists are checked for every event in the window, whatever its Action.
				StatsGridAssists(e, labels, athletes);
			}
		}

		/// <summary>
		/// Set stats grid for free throw actions.
		/// </summary>
		/// <param name="e">Game event.</param>
		/// <param name="labels">Grid labels.</param>
		/// <param name="skaters">Team skaters.</param>
		private void StatsGridFreeThrow(LegacyGameEvent e, List<Label[]> labels, List<Athlete> skaters)
        {
			//Getting players
			var ath = SportLeague.Instance.GetPlayer(e.Players.First());
			//Skater index
			var i = skaters.IndexOf(ath);

			// IndexOf returns -1 when the shooter is not in this team's player list, and the event
			// is then skipped. The counts live only in the label text, which is parsed,
			// incremented and written back. Column 4 is free throws and column 1 is points.
			if (i >= 0)
			{
				//+1 For Free throws
				var i1 = labels[i][4];
				var value = Convert.ToInt32(i1.Text);
				i1.Text = (value + 1).ToString();

				//+1 For points
				var i2 = labels[i][1];
				value = Convert.ToInt32(i2.Text);
				i2.Text = (value + 1).ToString();
			}
		}

		/// <summary>
		/// Set stats grid for three points actions.
		/// </summary>
		/// <param name="e">Game event.</param>
		/// <param name="labels">Grid labels.</param>
		/// <param name="skaters">Team skaters.</param>
		private void StatsGridThreeFieldGoal(LegacyGameEvent e, List<Label[]> labels, List<Athlete> skaters)
		{
			//Getting players
			var ath = SportLeague.Instance.GetPlayer(e.Players.First());
			//Skater index
			var i = skaters.IndexOf(ath);

			// Column 3 counts three-pointers, and points get 3, e.g. "2" and "10" become "3" and
			// "13".
			if (i >= 0)
			{
				//+1 For 3Goals
				var i1 = labels[i][3];
				var value = Convert.ToInt32(i1.Text);
				i1.Text = (value + 1).ToString();

				//+3 For points
				var i2 = labels[i][1];
				value = Convert.ToInt32(i2.Text);
				i2.Text = (value + 3).ToString();
			}
		}

		/// <summary>
		/// Set stats grid for field goal actions.
		/// </summary>
		/// <param name="e">Game event.</param>
		/// <param name="labels">Grid labels.</param>
		/// <param name="skaters">Team skaters.</param>
		private void StatsGridFieldGoal(LegacyGameEvent e, List<Label[]> labels, List<Athlete> skaters)
		{
			//Getting players
			var ath = SportLeague.Instance.GetPlayer(e.Players.First());
			//Skater index
			var i = skaters.IndexOf(ath);

			if (i >= 0)
			{
				// Column 2 counts field goals and points get 2, e.g. "4" and "10" become "5" and
				// "12".
				var i1 = labels[i][2];
				var value = Convert.ToInt32(i1.Text);
				i1.Text = (value + 1).ToString();

				var i2 = labels[i][1];
				value = Convert.ToInt32(i2.Text);
				i2.Text = (value + 2).ToString();
			}
		}

		/// <summary>
		/// Set stats grid for assists of actions.
		/// </summary>
		/// <param name="e">Game event.</param>
		/// <param name="labels">Grid labels.</param>
		/// <param name="skaters">Teams skaters.</param>
		private void StatsGridAssists(LegacyGameEvent e, List<Label[]> labels, List<Athlete> skaters)
		{
			// Only the second entry in Players is credited with an assist. The goal card lists
			// every entry after the first, but this grid credits just the first of them.
			if (e.Players.Count > 1)
			{
				var ath = SportLeague.Instance.GetPlayer(e.Players[1]);

				var i = skaters.IndexOf(ath);

				if (i >= 0)
				{
					var i2 = labels[i][5];
					var value = Convert.ToInt32(i2.Text);
					i2.Text = (value + 1).ToString();
				}
			}
		}

		/// <summary>
		/// Load and new team grid stats skaters.
		/// </summary>
		/// <param name="team">Concern team.</param>
		private void SetStatsGrid(LegacyTeam team)
		{
			// The columns are name, points, field goals, threes, free throws and assists, in the
			// order of the array built below. The update helpers rely on these positions.
			var home = Game.Home.Id == team.Id;
			var labels = home ? StatsHomeList : StatsAwayList;
			var grid = home ? gridStatsHome : gridStatsAway;

			var i = 0;
			foreach (var a in home ? PlayersHome : PlayersAway)
			{
				//Labels
				CustomLabel name = new CustomLabel()
				{
					Text = " " + a.ShortName,
					FontSize = 13,
					BackgroundColor = i % 2 == 0 ? Controller.UserConfig.Theme.RowColor : Controller.UserConfig.Theme.AlternateRowColor,
					HorizontalTextAlignment = TextAlignment.Start,
					VerticalTextAlignment = TextAlignment.Center,
					TextColor = Theme.MainTextColor
				};
				CustomLabel pts = new CustomLabel()
				{
					Text = "0",
					FontSize = 13,
					BackgroundColor = i % 2 == 0 ? Controller.UserConfig.Theme.RowColor : Controller.UserConfig.Theme.AlternateRowColor,
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalTextAlignment = TextAlignment.Center,
					TextColor = Theme.MainTextColor
				};
				CustomLabel gls = new CustomLabel()
				{
					Text = "0",
					FontSize = 13,
					BackgroundColor = i % 2 == 0 ? Controller.UserConfig.Theme.RowColor : Controller.UserConfig.Theme.AlternateRowColor,
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalTextAlignment = TextAlignment.Center,
					TextColor = Theme.MainTextColor
				};
				CustomLabel tGls = new CustomLabel()
				{
					Text = "0",
					FontSize = 13,
					BackgroundColor = i % 2 == 0 ? Controller.UserConfig.Theme.RowColor : Controller.UserConfig.Theme.AlternateRowColor,
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalTextAlignment = TextAlignment.Center,
					TextColor = Theme.MainTextColor
				};
				CustomLabel frees = new CustomLabel()
				{
					Text = "0",
					FontSize = 13,
					BackgroundColor = i % 2 == 0 ? Controller.UserConfig.Theme.RowColor : Controller.UserConfig.Theme.AlternateRowColor,
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalTextAlignment = TextAlignment.Center,
					TextColor = Theme.MainTextColor
				};
				CustomLabel assists = new CustomLabel()
				{
					Text = "0",
					FontSize = 13,
					BackgroundColor = i % 2 == 0 ? Controller.UserConfig.Theme.RowColor : Controller.UserConfig.Theme.AlternateRowColor,
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalTextAlignment = TextAlignment.Center,
					TextColor = Theme.MainTextColor
				};

				// The row is appended to the team's label list in the same order as the player
				// list. This lets the update helpers use a player's list index as the row index.
				Label[] temp = { name, pts, gls, tGls, frees, assists };

				//Hacky, but does the job
				labels.Add(temp);

				// i is incremented after the colour choice but before the children are placed. The
				// first player gets RowColor and goes into grid row 1, so row 0 is not filled
				// here.
				i++;

				//Effect on tap
				if (SportLeague.Instance.RookieList.Count(x => x.Id == a.Id) > 0)
				{
					name.OnClick = () =>
					{
						Controller.Push(new RookieCard(SportLeague.Instance.RookieList.Where(x => x.Id == a.Id).First()), true);
					};
					//Effect on long press
					LayoutFactory.SetLongPress(name, () =>
					{
						Controller.Push(new RookieCard(SportLeague.Instance.RookieList.Where(x => x.Id == a.Id).First()), true);
					});
				}
				else
				{
					name.OnClick = () =>
					{
						Controller.Push(new PlayerCard(a, true), true);
					};
					//Effect on long press
					LayoutFactory.SetLongPress(name, () =>
					{
						Controller.Push(new PlayerCard(a, true), true);
					});
				}

				for (int j = 0; j < temp.Length; j++)
				{
					// Each of the six labels goes in column j of row i. One 25-unit row definition
					// is added per player.
					grid.Children.Add(temp[j], j, i);
				}

				TeamStatsNameLabels.Add(name);
				grid.RowDefinitions.Add(new RowDefinition() { Height = 25 });
			}
		}

		/// <summary>
		/// Getting the view to see an action in play by play tab.
		/// </summary>
		/// <param name="e">Game event</param>
		/// <param name="index">Action index</param>
		/// <returns></returns>
		private StackLayout GetActionLayout(LegacyGameEvent e, int index)
		{
			// Rows alternate colours by the parity of index: even rows use RowColor, odd rows use
			// AlternateRowColor.
			StackLayout stk = new StackLayout()
			{
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness(8),
				BackgroundColor = index % 2 == 0 ? Controller.UserConfig.Theme.RowColor : Controller.UserConfig.Theme.AlternateRowColor
			};
			Label lblTime = new Label()
			{
				FontSize = 13,
				TextColor = Theme.MainTextColor,
				Text = GetTimeString(e.Time)
			};
			Image logo = new Image()
			{
				HeightRequest = 15,
				WidthRequest = 15,
				Aspect = Aspect.AspectFit,
				Source = Controller.GetTeamLogo(SportLeague.Instance.GetTeam(e.LegacyTeam), ImageSize.Small, false)
			};
			Label lbl = new Label()
			{
				FontSize = 13,
				TextColor = Theme.MainTextColor,
				Text = e.GetText()
			};

			stk.Children.Add(lblTime);
			stk.Children.Add(logo);
			stk.Children.Add(lbl);

			return stk;
		}

		/// <summary>
		/// Set the three star view.
		/// </summary>
		private void SetThreeStars()
		{
			lblThreeStars.TextColor = Theme.MainTextColor;
			stkThreeStars.BackgroundColor = Theme.SimulationBottomSheetColor;

			frameStarOne.BackgroundColor = Theme.ItemColor;
			threeStarsNameOne.TextColor = Theme.MainTextColor;
			threeStarsStatsOne.TextColor = Theme.LightTextColor;
			threeStarsLabelOne.TextColor = Theme.MainTextColor;

			frameStarTwo.BackgroundColor = Theme.ItemColor;
			threeStarsNameTwo.TextColor = Theme.MainTextColor;
			threeStarsStatsTwo.TextColor = Theme.LightTextColor;
			threeStarsLabelTwo.TextColor = Theme.MainTextColor;

			frameStarThree.BackgroundColor = Theme.ItemColor;
			threeStarsNameThree.TextColor = Theme.MainTextColor;
			threeStarsStatsThree.TextColor = Theme.LightTextColor;
			threeStarsLabelThree.TextColor = Theme.MainTextColor;

			// Each ThreeStars entry holds the player id at [0], three stat values at [1] to [3],
			// and 1 at [4] for a home player. The arrays hold three slots and the code below reads
			// all three, so exactly three entries are expected.
			Athlete[] athletes = new Athlete[3];
			bool[] teams = new bool[3];
			int[][] guaSvGh = new int[3][];
			int[] numbers = new int[3];

			for (int i = 0; i < Game.ThreeStars.Count; i++)
			{
				var ath = SportLeague.Instance.GetPlayer(Game.ThreeStars[i][0]);

				athletes[i] = ath;
				teams[i] = Game.ThreeStars[i][4] == 1;
				guaSvGh[i] = new int[] { Game.ThreeStars[i][1], Game.ThreeStars[i][2], Game.ThreeStars[i][3] };

				numbers[i] = ath.Number;
			}

			threeStarsMugShotOne.SetPlayer(athletes[0], teams[0] ? Game.Home : Game.Away);
			threeStarsNameOne.Text = athletes[0].ShortName;
			// A first stat of -1 selects the GA/SV format, where GA is the third value minus the
			// second. For example, [-1, 25, 28] gives "3GA 25SV" and [2, 1, 4] gives "2G 1A 4S". A
			// jersey number of 0 drops the "#n - " prefix.
			var playerStats = guaSvGh[0][0] == -1 ? (guaSvGh[0][2] - guaSvGh[0][1]).ToString() + "GA " + guaSvGh[0][1].ToString() + "SV" : guaSvGh[0][0].ToString() + "G " + guaSvGh[0][1].ToString() + "A " + guaSvGh[0][2].ToString() + "S";
			threeStarsStatsOne.Text = (numbers[0] == 0 ? "" : ("#" + numbers[0].ToString() + " - ")) + athletes[0].GetShortPositionString() + " - " + playerStats;

			threeStarsMugShotTwo.SetPlayer(athletes[1], teams[1] ? Game.Home : Game.Away);
			threeStarsNameTwo.Text = athletes[1].ShortName;
			playerStats = guaSvGh[1][0] == -1 ? (guaSvGh[1][2] - guaSvGh[1][1]).ToString() + "GA " + guaSvGh[1][1].ToString() + "SV" : guaSvGh[1][0].ToString() + "G " + guaSvGh[1][1].ToString() + "A " + guaSvGh[1][2].ToString() + "S";
			threeStarsStatsTwo.Text = (numbers[1] == 0 ? "" : ("#" + numbers[1].ToString() + " - ")) + athletes[1].GetShortPositionString() + " - " + playerStats;

			threeStarsMugShotThree.SetPlayer(athletes[2], teams[2] ? Game.Home : Game.Away);
			threeStarsNameThree.Text = athletes[2].ShortName;
			playerStats = guaSvGh[2][0] == -1 ? (guaSvGh[2][2] - guaSvGh[2][1]).ToString() + "GA " + guaSvGh[2][1].ToString() + "SV" : guaSvGh[2][0].ToString() + "G " + guaSvGh[2][1].ToString() + "A " + guaSvGh[2][2].ToString() + "S";
			threeStarsStatsThree.Text = (numbers[2] == 0 ? "" : ("#" + numbers[2].ToString() + " - ")) + athletes[2].GetShortPositionString() + " - " + playerStats;
		}

		private Frame GetGoalLayout(LegacyGameEvent e)
		{
			// The scorer is the first entry in Players. The annual count is FieldGoals from this
			// year's stats cast to the basketball PlayerStats, or 0 when there are no stats. The
			// scorer's stats are looked up by Game.LeagueId, but assisters use ActiveLeague.
			var homeTeamScoring = Game.Home.Id == e.LegacyTeam;
			var team = SportLeague.Instance.GetTeam(e.LegacyTeam);
			Athlete scorer = SportLeague.Instance.GetPlayer(e.Players.First());
            LegacyStats scorerStats = scorer.GetThisYearStats(Game.StatType, Game.LeagueId);

            int annualGoals = scorerStats == null ? 0 : ((BasketballLegacyManager.Model.PlayerStats)scorerStats).FieldGoals;

			Frame goalLayout = new Frame()
			{
				CornerRadius = 10,
				BackgroundColor = Theme.ItemColor,
				HasShadow = false,
				Padding = 5,
				Margin = 10
			};

			StackLayout goalStk = new StackLayout()
			{
				Orientation = StackOrientation.Vertical,
				BackgroundColor = Theme.ItemColor,
				Spacing = 0
			};

			StackLayout goalDataStk = new StackLayout()
			{
				Orientation = StackOrientation.Horizontal,
				Margin = 5,
				Spacing = 10
			};

			//Scorer/Assisters name and annual goal scored
			RoundImage scorerMugShot = new RoundImage();
			scorerMugShot.SetPlayer(scorer, team);
			scorerMugShot.HeightRequest = 50;
            scorerMugShot.WidthRequest = 50;
            scorerMugShot.VerticalOptions = LayoutOptions.StartAndExpand;
            scorerMugShot.HorizontalOptions = LayoutOptions.Fill;

            StackLayout goalInfo = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 3
            };

			goalDataStk.Children.Add(scorerMugShot);
			goalDataStk.Children.Add(goalInfo);

			//Scorer name
			Label name = new Label()
			{
				FontSize = 16,
				FontAttributes = FontAttributes.Bold,
				TextColor = Theme.MainTextColor,
				Text = scorer.FirstName + " " + scorer.LastName + (WasAlreadySimmed ? "" : " (" + annualGoals.ToString() + ")")
			};

			//Assists name
			Label assisterName = new Label()
			{
				FontSize = 12,
				TextColor = Theme.LightTextColor
			};

			// When there are several assisters, each name is followed by ", " or " (n), ", and the
			// final Remove cuts the last two characters. For example, "A (3), B (5), " becomes "A
			// (3), B (5)".
			if (e.Players.Count == 1)
			{
				assisterName.Text = "Unassisted";
			}
			else
			{
				//At least one assists
				for (int i = 1; i < e.Players.Count; i++)
				{
					Athlete assister = SportLeague.Instance.GetPlayer(e.Players[i]);
					LegacyStats assisterStats = assister.GetThisYearStats(Game.StatType, SportLeague.Instance.ActiveLeague);
					int annualAssists = assisterStats == null ? 0 : ((BasketballLegacyManager.Model.PlayerStats)assisterStats).Assists;
					assisterName.Text = assisterName.Text + assister.ShortName + (WasAlreadySimmed ? ", " : " (" + annualAssists.ToString() + "), ");
				}
				assisterName.Text = assisterName.Text.Remove(assisterName.Text.Length - 2);
            }

            // The score label is always created with the text "0"; nothing in this method sets a
            // real score.
            Label score = new Label()
            {
                FontSize = 13,
                FontAttributes = FontAttributes.Bold,
                TextColor = Theme.LightTextColor,
                Text = "0"
            };

            goalInfo.Children.Add(name);
			goalInfo.Children.Add(assisterName);
			goalInfo.Children.Add(score);

            Label powerPlay = new Label()
		    {
			    FontSize = 15,
			    TextColor = Theme.MainTextColor,
			    FontAttributes = FontAttributes.Bold | FontAttributes.Italic,
                HorizontalOptions = LayoutOptions.FillAndExpand,
			    HorizontalTextAlignment = TextAlignment.End,
                Padding = new Thickness(5, 0),
		    };

		    powerPlay.Text = "PP";

            // Informations is cast to bool, so for goal events it must hold a boolean. The PP
            // badge is added only when that value is non-null and true.
            if (e.Informations != null && (bool)e.Informations)
            {
                goalDataStk.Children.Add(powerPlay);
            }

			goalStk.Children.Add(goalDataStk);
			goalLayout.Content = goalStk;
			return goalLayout;
		}

		protected override void OnDisappearing()
		{
            // Leaving the page resets the toolbar to ActiveTeam's primary colour before the base
            // handler runs.
            Controller.SetToolbarColor(Controller.GetPrimaryColor(ActiveTeam));
			base.OnDisappearing();
		}
	}
}
