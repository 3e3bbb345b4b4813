/*
 * Builds a records screen that shows, for each statistic, a card with the top five career totals,
 * computed from active players and retired players. Changing the position, team, season/playoffs
 * or active/all-time filter updates the matching field and calls BuildLeague, which rebuilds every
 * card. BuildLeague takes its record names from GetRecordFromParameters and asks GetRecord for
 * each one. GetRecord sends each name to BuildRecordList, which returns rows of strings whose
 * column positions match the index fields. Game-controller navigation is reset on every rebuild:
 * the filter badges form the first row and each card gets its own row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BasketballLegacyManager.Model;
using BasketballLegacyManager.Utils;
using BLM21.Control;
using BLM21.Lists;
using BLM21.Renderer;
using LegacyCore.Model;
using LegacyCore.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Records : Visual.HLMPage
    {
		/// <summary>
		/// Teams sorted by city name, in the same order as the team picker entries that follow
		/// "League".
		/// </summary>
		private List<LegacyTeam> Teams { get; set; }
		/// <summary>
		/// Image and athlete pairs that OnAppearing refreshes. BuildSeason resets this to an empty
		/// list.
		/// </summary>
		private List<(RoundImage, Athlete)> PlayerRecordsImages { get; set; }
		private List<(RoundImage, LegacyTeam)> TeamRecordsImages { get; set; }

        /// <summary>
        /// Picker index, where 0 means "ALL" and n selects Positions[n - 1].
        /// </summary>
        private int SelectedPosition { get; set; }
        /// <summary>
        /// Team Id used to filter stats, or -1 for the whole league.
        /// </summary>
        private int SelectedTeam { get; set; }
        /// <summary>
        /// True shows regular-season records and false shows playoff records.
        /// GetRecordFromParameters reads this to choose the record names.
        /// </summary>
        private bool Season { get; set; }
		/// <summary>
		/// When true, retired players are left out of every list.
		/// </summary>
		private bool Active { get; set; }
		/// <summary>
		/// Every value of the Position enum, in the same order as the picker entries after "ALL".
		/// </summary>
		private List<BasketballLegacyManager.Utils.Position> Positions { get; set; }

		/// <summary>
		/// Column positions inside each row that BuildRecordList builds: 0 Id, 1 name, 2 position,
		/// then the stats from 3 through 15, with total rebounds at 11.
		/// </summary>
		int GAMEPLAYED_INDEX = 3;
		int MINUTES_INDEX = 4;
		int POINT_INDEX = 5;
		int FIELD_GOAL_INDEX = 6;
		int THREE_FIELD_GOAL = 7;
		int FREE_THROW_INDEX = 8;
		int ORB_INDEX = 9;
		int DRB_INDEX = 10;
		int RB_INDEX = 11;
		int AST_INDEX = 12;
		int STL_INDEX = 13;
		int BLK_INDEX = 14;
		int PLUS_MINUS_INDEX = 15;

		public Records() : base(true)
		{
			InitializeComponent();
			Render();
			this.SelectedPosition = 0;
            this.Season = true;
			this.Active = false;
			this.SelectedTeam = -1;

			// "League" sits at picker index 0, so the team entries are shifted by one against
			// Teams.
			var teams = new List<string>();
			teams.Add("League");
			Teams = SportLeague.Instance.TeamList.OrderBy(x => x.CityName).ToList();
			foreach (LegacyTeam team in Teams)
			{
				teams.Add(team.CityName);
			}
			pickerTeam.ItemsSource = teams;
			pickerTeam.Unfocused += PickerTeam_Unfocused;


			// "ALL" is put first so that picker index 0 means no position filter, which Eligible
			// relies on.
			List<string> newValues = new List<string> { "ALL" };
			this.Positions = LegacyCore.Utils.Enum<BasketballLegacyManager.Utils.Position>.ToList();
			foreach (BasketballLegacyManager.Utils.Position position in this.Positions)
			{
				newValues.Add(position.GetString());
			}
			picker.ItemsSource = newValues.ToArray();
			picker.Unfocused += Picker_Unfocused;
			// BuildSeason runs here so the image lists are not null when OnAppearing iterates
			// them.
			this.BuildLeague();
			this.BuildSeason();
		}

		/// <summary>
		/// Clears the earlier controller layout and adds the badge row first. Cards added later by
		/// BuildLeague become the rows below it, so this must run before the cards are added.
		/// </summary>
		private void SetGameController()
		{
			GameControllerArray.ClearActive();
			GameControllerArray.ClearRows();

			// The left stick's vertical value scrolls the records scroll view.
			this.LeftThumbStick = (x, y) =>
			{
				LayoutFactory.ScrollViewScroll(this.xLayout, this.svstk, y);
			};

			GameControllerArray.ScrollView = xLayout;
			GameControllerArray.AddRow(new List<IGameController>()
			{
				this.badgeSkater,
				this.badgeSeason,
				this.badgeActive,
				this.badgeTeam,
			});
		}

		/// <summary>
		/// Runs when the team picker closes. A null selection leaves the filter and the cards
		/// unchanged.
		/// </summary>
		private void PickerTeam_Unfocused(object sender, FocusEventArgs e)
		{
			if (pickerTeam.SelectedItem != null)
			{
				this.badgeTeam.Text = pickerTeam.SelectedItem.ToString();
				if (pickerTeam.SelectedItem.ToString() == "League")
				{
					this.SelectedTeam = -1;
				}
				else
				{
					// The Id comes from the first team whose CityName equals the picked text.
					// First throws if no team matches.
					this.SelectedTeam = SportLeague.Instance.TeamList.First(x => x.CityName == pickerTeam.SelectedItem.ToString()).Id;
				}

				this.BuildLeague();
			}
		}

		/// <summary>
		/// Runs when the position picker closes. The raw picker index is stored, so index 0 ("ALL")
		/// turns the position filter off.
		/// </summary>
		private void Picker_Unfocused(object sender, FocusEventArgs e)
		{
			if (picker.SelectedItem != null)
			{
				this.badgeSkater.Text = picker.SelectedItem.ToString();
				this.SelectedPosition = picker.SelectedIndex;
				this.BuildLeague();
			}
		}

		/// <summary>
		/// Index 0 accepts every position. Any other index is shifted down by one for the "ALL"
		/// entry, so picker index 2 compares against Positions[1].
		/// </summary>
		private bool Eligible(BasketballLegacyManager.Utils.Position p)
		{
			if (this.SelectedPosition == 0) return true;
			return this.Positions[this.SelectedPosition - 1] == p;
		}

		/// <summary>
		/// Sets both image lists to new empty lists. Any entries they held before are dropped.
		/// </summary>
		public void BuildSeason()
		{
            this.PlayerRecordsImages = new List<(RoundImage, Athlete)>();
			this.TeamRecordsImages = new List<(RoundImage, LegacyTeam)>();
		}

		/// <summary>
		/// Rebuilds the whole records view from the current filters. Every filter change calls it.
		/// </summary>
		public void BuildLeague()
		{
			this.SetGameController();

			// Old cards are removed first so that a rebuild does not stack cards under the
			// previous ones.
			this.layout.Children.Clear();
			string[] records = this.GetRecordFromParameters();
			for(int i = 0; i < records.Length; ++i)
			{
				string record = records[i];
				SimpleCardItem card = new SimpleCardItem();
				card.DescVisible = false;
				card.Title = record;
				card.TitlePosition = TextAlignment.Center;
				card.ButtonVisible = true;

				// Ranks on the card start at 1, in the descending order that BuildRecordList
				// returns.
				int count = 1;
				// Only the first five of the up to fifty ranked rows are shown. The full list is
				// opened through RecordList.
				foreach(string[] info in this.GetRecord(record).Take(5))
				{
					Int32 playerId = System.Convert.ToInt32(info[0]);
					Athlete player = SportLeague.Instance.GetPlayer(playerId);

					// The logo uses the team of the athlete that GetPlayer returns by the row's
					// Id. If no athlete is found, team stays null.
					LegacyTeam team = null;
					if (player != null)
					{
						team = SportLeague.Instance.GetTeam(player.TeamId);
					}

					string val = "";

					// Picks the column that matches this record's name. For "Points" that is
					// info[5], so the item reads like "Name (1234)".
					if (record == "Games Played")
					{
						val = info[GAMEPLAYED_INDEX];
					}
					else if (record == "Points")
					{
						val = info[POINT_INDEX];
					}
					else if (record == "Field Goals")
					{
						val = info[FIELD_GOAL_INDEX];
					}
					else if (record == "Three Field Goals")
					{
						val = info[THREE_FIELD_GOAL];
					}
					else if (record == "Free Throws")
					{
						val = info[FREE_THROW_INDEX];
					}
					else if (record == "Minutes")
					{
						val = info[MINUTES_INDEX];
					}
					else if (record == "Plus/Minus")
					{
						val = info[PLUS_MINUS_INDEX];
					}
					else if (record == "Assists")
					{
						val = info[AST_INDEX];
					}
					else if (record == "Offensive Rebounds")
					{
						val = info[ORB_INDEX];
					}
					else if (record == "Defensive Rebounds")
					{
						val = info[DRB_INDEX];
					}
					else if (record == "Steals")
					{
						val = info[STL_INDEX];
					}
					else if (record == "Blocks")
					{
						val = info[BLK_INDEX];
					}


					else if (record == "Playoffs Games Played")
					{
						val = info[GAMEPLAYED_INDEX];
					}
					else if (record == "Playoffs Points")
					{
						val = info[POINT_INDEX];
					}
					else if (record == "Playoffs Field Goals")
					{
						val = info[FIELD_GOAL_INDEX];
					}
					else if (record == "Playoffs Three Field Goals")
					{
						val = info[THREE_FIELD_GOAL];
					}
					else if (record == "Playoffs Free Throws")
					{
						val = info[FREE_THROW_INDEX];
					}
					else if (record == "Playoffs Plus/Minus")
					{
						val = info[PLUS_MINUS_INDEX];
					}
					else if (record == "Playoffs Assists")
					{
						val = info[AST_INDEX];
					}
					else if (record == "Playoffs Offensive Rebounds")
					{
						val = info[ORB_INDEX];
					}
					else if (record == "Playoffs Defensive Rebounds")
					{
						val = info[DRB_INDEX];
					}
					else if (record == "Playoffs Steals")
					{
						val = info[STL_INDEX];
					}
					else if (record == "Playoffs Blocks")
					{
						val = info[BLK_INDEX];
					}
					else if (record == "Playoffs Minutes")
					{
						val = info[MINUTES_INDEX];
					}

					// Each line holds the rank, a small team logo, and the name with the record
					// value in brackets.
					card.AddItem(count.ToString(), Control.Controller.GetTeamLogo(team, Enumerable.ImageSize.Small, false), info[1] + $" ({val})");
					++count;

				}
                // Opens the full list for this record with the current filters. record is declared
                // inside the loop, so each card keeps its own name.
                card.GetButton().Clicked += (sender, e) =>
				{
					Control.Controller.Push(new RecordList(record, this.Active, this.SelectedPosition, this.SelectedTeam), true);
                };
				
                this.layout.Children.Add(card);

				// Tapping the card itself does the same as its button: it pushes RecordList with
				// the filter values read at tap time.
				card.OnClick = () =>
				{
					Control.Controller.Push(new RecordList(record, this.Active, this.SelectedPosition, this.SelectedTeam), true);
				};


				// Each card is its own controller row, placed after the badge row that
				// SetGameController added.
				GameControllerArray.AddRow(new List<IGameController>() { card });
				
			}
			GameControllerArray.SetActive(0, 1);
		}

		/// <summary>
		/// Returns twelve names when Season is true and twelve "Playoffs" names otherwise.
		/// GetRecord and BuildLeague both match these exact strings, so a renamed entry would fall
		/// through with no data.
		/// </summary>
		private string[] GetRecordFromParameters()
		{
			if (this.Season)
			{
				return new string[]
				{
					"Games Played", "Points", "Field Goals", "Three Field Goals", "Free Throws",
				"Minutes", "Plus/Minus", "Assists", "Offensive Rebounds", "Defensive Rebounds",
				"Steals", "Blocks" };
			}
			else
			{
				return new string[] { "Playoffs Games Played", "Playoffs Points", "Playoffs Field Goals", "Playoffs Three Field Goals", "Playoffs Free Throws",
					"Playoffs Minutes", "Playoffs Plus/Minus", "Playoffs Assists", "Playoffs Offensive Rebounds", "Playoffs Defensive Rebounds",
					"Playoffs Steals", "Playoffs Blocks" };
			}
			
		}

		public override void SetColors()
		{
			this.xLayout.BackgroundColor = Theme.ContentColor;
        }

        public override void SetText()
        {
            this.Title = "Records";
            Control.Controller.SetTitle(Title);
        }

        public override void SetImages()
		{
		}

		/// <summary>
		/// The badge taps for position and team enable and focus the hidden pickers on the main
		/// thread. Closing a picker then triggers its Unfocused handler.
		/// </summary>
		public override void SetGestures()
		{
			this.badgeSkater.Tapped = () =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					picker.IsEnabled = true;
					picker.Focus();
				});
			};

			
			this.badgeTeam.Tapped = () =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					pickerTeam.IsEnabled = true;
					pickerTeam.Focus();
				});
			};
			

			// Flips between season and playoff records, updates the badge label, and rebuilds,
			// because the record names change.
			this.badgeSeason.Tapped = () =>
			{
				this.Season = !this.Season;
				this.badgeSeason.Text = this.Season ? "Season" : "Playoffs";
                this.BuildLeague();
			};

			// Flips between active-only and all-time lists, then rebuilds.
			this.badgeActive.Tapped = () =>
			{
				this.Active = !this.Active;
				this.badgeActive.Text = this.Active ? "Active" : "All Time";
				this.BuildLeague();
			};
			
		}

		private void SetPageVisibility(int page)
		{
			this.leagueRecords.IsVisible = page == 0;
		}

		public override void SetToolbar()
		{
		}

		/// <summary>
		/// Turns a record name into a playoffs flag, two selectors and a column index, then passes
		/// them to BuildRecordList. An unknown name returns an empty list.
		/// </summary>
		public List<string[]> GetRecord(string record)
		{
			bool activeOnly = this.Active;

			List<string[]> toReturn = new List<string[]>();

			if (record == "Games Played")
			{
				bool playoffs = false;
				// Each branch pairs the player selector and the retired selector with the column
				// they fill. For example, Points uses Points, GetPoints and POINT_INDEX, so
				// sorting and the threshold read the same value.
				toReturn = this.BuildRecordList(playoffs, activeOnly, x => x.GamePlayed, x => x.GetGamesPlayed(playoffs, this.SelectedTeam), GAMEPLAYED_INDEX);
			}
			else if (record == "Points")
			{
				bool playoffs = false;
				toReturn = this.BuildRecordList(playoffs, activeOnly, x => x.Points, x => x.GetPoints(playoffs, this.SelectedTeam), POINT_INDEX);
			}
			else if (record == "Field Goals")
			{
				bool playoffs = false;
				toReturn = this.BuildRecordList(playoffs, activeOnly, x => x.FieldGoals, x => x.GetFieldGoals(playoffs, this.SelectedTeam), FIELD_GOAL_INDEX);
			}
			else if (record == "Three Field Goals")
			{
				bool playoffs = false;

				toReturn = this.BuildRecordList(playoffs, activeOnly, x => x.ThreeFieldGoals, x => x.GetThreeFieldGoals(playoffs, this.SelectedTeam), THREE_FIELD_GOAL);
			}
			else if (record == "Free Throws")
			{
				bool playoffs = false;

				toReturn = this.BuildRecordList(playoffs, activeOnly, x => x.FreeThrows, x => x.GetFreeThrows(playoffs, this.SelectedTeam), FREE_THROW_INDEX);
			}
			else if (record == "Minutes")
			{
				bool playoffs = false;

				toReturn = this.BuildRecordList(playoffs, activeOnly, x => x.Minutes, x => x.GetMinutes(playoffs, this.SelectedTeam), MINUTES_INDEX);

			}
			else if (record == "Plus/Minus")
			{
				bool playoffs = false;

				toReturn = this.BuildRecordList(playoffs, activeOnly, x => x.PlusMinus, x => x.GetPlusMinus(playoffs, this.SelectedTeam), PLUS_MINUS_INDEX);
			}
			else if (record == "Assists")
			{
				bool playoffs = false;

				toReturn = this.BuildRecordList(playoffs, activeOnly, x => x.Assists, x => x.GetAssists(playoffs, this.SelectedTeam), AST_INDEX);
			}
			else if (record == "Offensive Rebounds")
			{
				bool playoffs = false;

				toReturn = this.BuildRecordList(playoffs, activeOnly, x => x.OffensiveRebounds, x => x.GetOffensiveRebounds(playoffs, this.SelectedTeam), ORB_INDEX);
			}
			else if (record == "Defensive Rebounds")
			{
				bool playoffs = false;

				toReturn = this.BuildRecordList(playoffs, activeOnly, x => x.DefensiveRebounds, x => x.GetDefensiveRebounds(playoffs, this.SelectedTeam), DRB_INDEX);
			}
			else if (record == "Steals")
			{
				bool playoffs = false;

				toReturn = this.BuildRecordList(playoffs, activeOnly, x => x.Steals, x => x.GetSteals(playoffs, this.SelectedTeam), STL_INDEX);
			}
			else if (record == "Blocks")
			{
				bool playoffs = false;

				toReturn = this.BuildRecordList(playoffs, activeOnly, x => x.Blocks, x => x.GetBlocks(playoffs, this.SelectedTeam), BLK_INDEX);
			}
			else if (record == "Playoffs Games Played")
			{
				bool playoffs = true;

				toReturn = this.BuildRecordList(playoffs, activeOnly, x => x.GamePlayed, x => x.GetGamesPlayed(playoffs, this.SelectedTeam), GAMEPLAYED_INDEX);
			}
			else if (record == "Playoffs Points")
			{
				bool playoffs = true;
				toReturn = this.BuildRecordList(playoffs, activeOnly, x => x.Points, x => x.GetPoints(playoffs, this.SelectedTeam), POINT_INDEX);

			}
			else if (record == "Playoffs Field Goals")
			{
				bool playoffs = true;
				toReturn = this.BuildRecordList(playoffs, activeOnly, x => x.FieldGoals, x => x.GetFieldGoals(playoffs, this.SelectedTeam), FIELD_GOAL_INDEX);
			}
			else if (record == "Playoffs Three Field Goals")
			{
				bool playoffs = true;
				toReturn = this.BuildRecordList(playoffs, activeOnly, x => x.ThreeFieldGoals, x => x.GetThreeFieldGoals(playoffs, this.SelectedTeam), THREE_FIELD_GOAL);
			}
			else if (record == "Playoffs Free Throws")
			{
				bool playoffs = true;
				toReturn = this.BuildRecordList(playoffs, activeOnly, x => x.FreeThrows, x => x.GetFreeThrows(playoffs, this.SelectedTeam), FREE_THROW_INDEX);
			}
			else if (record == "Playoffs Plus/Minus")
			{
				bool playoffs = true;
				toReturn = this.BuildRecordList(playoffs, activeOnly, x => x.PlusMinus, x => x.GetPlusMinus(playoffs, this.SelectedTeam), PLUS_MINUS_INDEX);
			}
			else if (record == "Playoffs Assists")
			{
				bool playoffs = true;
				toReturn = this.BuildRecordList(playoffs, activeOnly, x => x.Assists, x => x.GetAssists(playoffs, this.SelectedTeam), AST_INDEX);
			}
			else if (record == "Playoffs Offensive Rebounds")
			{
				bool playoffs = true;
				toReturn = this.BuildRecordList(playoffs, activeOnly, x => x.OffensiveRebounds, x => x.GetOffensiveRebounds(playoffs, this.SelectedTeam), ORB_INDEX);
			}
			else if (record == "Playoffs Minutes")
			{
				bool playoffs = true;
				toReturn = this.BuildRecordList(playoffs, activeOnly, x => x.Minutes, x => x.GetMinutes(playoffs, this.SelectedTeam), MINUTES_INDEX);
			}
			else if (record == "Playoffs Defensive Rebounds")
			{
				bool playoffs = true;
				toReturn = this.BuildRecordList(playoffs, activeOnly, x => x.DefensiveRebounds, x => x.GetDefensiveRebounds(playoffs, this.SelectedTeam), DRB_INDEX);
			}
			else if (record == "Playoffs Steals")
			{
				bool playoffs = true;
				toReturn = this.BuildRecordList(playoffs, activeOnly, x => x.Steals, x => x.GetSteals(playoffs, this.SelectedTeam), STL_INDEX);
			}
			else if (record == "Playoffs Blocks")
			{
				bool playoffs = true;
				toReturn = this.BuildRecordList(playoffs, activeOnly, x => x.Blocks, x => x.GetBlocks(playoffs, this.SelectedTeam), BLK_INDEX);
			}
			return toReturn;
		}

		/// <summary>
		/// Merges retired and active players into at most fifty rows, sorted from high to low by
		/// the column at lastIndex. Only stats of the chosen type in LeagueId.Regular are used, and
		/// only for the selected team when one is set.
		/// </summary>
		private List<string[]> BuildRecordList(bool playoffs, bool activeOnly, Func<BasketballLegacyManager.Model.PlayerStats, int> playerSumBy, Func<Retired, int> retiredSumBy, int lastIndex)
		{
			List<string[]> toReturn = new List<string[]>();
			// Chooses between playoff stats and regular-season stats. This is separate from the
			// league filter on LeagueId.Regular.
			StatType stat = playoffs ? StatType.Playoffs : StatType.Regular;
			// Active candidates must match the position filter and have at least one matching stat
			// line. The top fifty by summed value are kept.
			var players = SportLeague.Instance.PlayerList
						.Where(x => this.Eligible((x as Player).Position) && x.CareerStats.Count(y => y.Type == stat && y.League == LeagueId.Regular && (this.SelectedTeam == -1 || y.Team == this.SelectedTeam)) > 0)
						.OrderByDescending(x => x.CareerStats.Where(y => y.Type == stat && y.League == LeagueId.Regular && (this.SelectedTeam == -1 || y.Team == this.SelectedTeam))
						.OfType<BasketballLegacyManager.Model.PlayerStats>().Sum(playerSumBy))
						.Take(50).ToList();

			// In active-only mode no retired candidates are taken. Otherwise the top fifty
			// eligible retired players who played for the selected team are taken, sorted by the
			// same value.
			var retired = activeOnly ? new List<Retired>() : SportLeague.Instance.RetiredList
				.Where(x => this.Eligible((BasketballLegacyManager.Utils.Position)(x as Retired).Position) && x.PlayedFor(this.SelectedTeam))
				.OfType<Retired>().OrderByDescending(retiredSumBy).Take(50).ToList();

			// Retired players with zero games in the chosen scope are skipped, so fewer than fifty
			// rows can remain.
			foreach (var r in retired)
			{
				if (r.GetGamesPlayed(playoffs, this.SelectedTeam) > 0)
				{
					// The row layout must match the index fields. Total rebounds are computed here
					// as defensive plus offensive rebounds.
					toReturn.Add(new string[]
					{
						r.Id.ToString(),
						r.Firstname + " " + r.Lastname,
						r.Position.ToString(),
						r.GetGamesPlayed(playoffs, this.SelectedTeam).ToString(),
						r.GetMinutes(playoffs, this.SelectedTeam).ToString(),
						r.GetPoints(playoffs, this.SelectedTeam).ToString(),
						r.GetFieldGoals(playoffs, this.SelectedTeam).ToString(),
						r.GetThreeFieldGoals(playoffs, this.SelectedTeam).ToString(),
						r.GetFreeThrows(playoffs, this.SelectedTeam).ToString(),
						r.GetOffensiveRebounds(playoffs, this.SelectedTeam).ToString(),
						r.GetDefensiveRebounds(playoffs, this.SelectedTeam).ToString(),
						(r.GetDefensiveRebounds(playoffs, this.SelectedTeam) + r.GetOffensiveRebounds(playoffs, this.SelectedTeam)).ToString(), // Total
						r.GetAssists(playoffs, this.SelectedTeam).ToString(),
						r.GetSteals(playoffs, this.SelectedTeam).ToString(),
						r.GetBlocks(playoffs, this.SelectedTeam).ToString(),
						r.GetPlusMinus(playoffs, this.SelectedTeam).ToString()
					});
				}
			}

			// When there are fifty retired rows, the lowest value among them becomes the entry
			// bar. For example, if the fiftieth row has 8000 points, a player with 7500 is skipped
			// and one with 9000 is added. With fewer rows the bar is -1000, which still admits
			// negative plus/minus totals.
			int last = toReturn.Count < 50 ? -1000 : System.Convert.ToInt32(toReturn.Last<string[]>()[lastIndex]);
			// Each active candidate is summed again over its matching stat lines to compare
			// against the bar.
			foreach (var p in players)
			{
				if (p.CareerStats.Where(x => x.Type == stat && x.League == LeagueId.Regular && (this.SelectedTeam == -1 || x.Team == this.SelectedTeam)).OfType<BasketballLegacyManager.Model.PlayerStats>().Sum(playerSumBy) > last)
				{
					var stats = p.CareerStats.Where(x => x.Type == stat && x.League == LeagueId.Regular && (this.SelectedTeam == -1 || x.Team == this.SelectedTeam)).OfType<BasketballLegacyManager.Model.PlayerStats>().ToList();
					if (stats.Count > 0)
					{
						// Players whose matching lines add up to zero games are left out, as with
						// retired rows.
						if (stats.Sum(x => x.GamePlayed) > 0)
						{
							toReturn.Add(new string[]
							{
								p.Id.ToString(),
								p.FirstName + " " + p.LastName,
								(p as Player).Position.ToString(),
							stats.Sum(y => y.GamePlayed).ToString(),
							stats.Sum(y => y.Minutes).ToString(),
							stats.Sum(y => y.Points).ToString(),
							stats.Sum(y => y.FieldGoals).ToString(),
							stats.Sum(y => y.ThreeFieldGoals).ToString(),
							stats.Sum(y => y.FreeThrows).ToString(),
							stats.Sum(y => y.OffensiveRebounds).ToString(),
							stats.Sum(y => y.DefensiveRebounds).ToString(),
							stats.Sum(y => y.Rebounds).ToString(),
							stats.Sum(y => y.Assists).ToString(),
							stats.Sum(y => y.Steals).ToString(),
							stats.Sum(y => y.Blocks).ToString(),
							stats.Sum(y => y.PlusMinus).ToString()
							});
						}
					}

				}
			}

			// Sorts the merged rows by the numeric value at lastIndex, because the retired and
			// active rows were appended separately. It then keeps the top fifty.
			return toReturn.OrderByDescending(x => System.Convert.ToInt32(x[lastIndex])).Take(50).ToList();
		}


		/// <summary>
		/// Reapplies each stored athlete or team to its image every time the page appears. Pairs
		/// with a null element are skipped.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();
			
			foreach(var val in this.PlayerRecordsImages)
			{
				if (val.Item1 != null && val.Item2 != null)
				{
					val.Item1.SetPlayer(val.Item2);
				}
				
			}

			foreach (var val in this.TeamRecordsImages)
			{
				if (val.Item1 != null && val.Item2 != null)
				{
					val.Item1.SetTeam(val.Item2);
				}
			}
		}
	}
}
