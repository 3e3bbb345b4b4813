/*
 * Wires the touch handlers of the trade screen and its two companion pages: the trade block for
 * one team and the league-wide finder. TeamBlock is the team shown on the trade block page; it is
 * cycled by the arrow taps and read by the find-trade button. The two editors on the trade block
 * page change UserTeam.TradeBlock directly as rows are pressed. The finder replaces the
 * LeagueBlockFilter field each time it opens and sets TradeFinder to true.
 */
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Notifications;
using BLM21.Renderer;
using BLM21.Visual;
using LegacyCore.Model;
using LegacyCore.Utils;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using Xamarin.Forms.Xaml;

namespace BLM21.View {
	public partial class Trade : HLMPage {
		/// <summary>
		/// Colours the bar from the progress value: below 45 uses the Decreasing colour, above 55
		/// uses Increasing, and 45 to 55 inclusive stays Neutral. For example, 44 is Decreasing, 50
		/// is Neutral and 56 is Increasing. The two ends are labelled with the short city names of
		/// the top and bottom teams.
		/// </summary>
		void UpdateProgressBar(int progress) {
			Color c = Controller.GetColor(Motivation.Neutral);
			if (progress < 45) {
				c = Controller.GetColor(Motivation.Decreasing);
			} else if (progress > 55) {
				c = Controller.GetColor(Motivation.Increasing);
			}
			tradeProgress.SetProgress(progress);
			tradeProgress.InsideColor = c;
			tradeProgress.StartText = TeamTop.ShortCity;
			tradeProgress.EndText = TeamBottom.ShortCity;
		}

		/// <summary>
		/// Left empty; every handler for this page is attached in SetUniqueGestures.
		/// </summary>
		public override void SetGestures() {
		}

		/// <summary>
		/// Steps TeamBlock to the previous team, with teams sorted by City, and wraps from the
		/// first team to the last. With 3 teams, index 0 becomes -1 and is reset to 2.
		/// </summary>
		void TradeBlockArrowLeft() {
			List<LegacyTeam> orderedTeams = Teams.OrderBy(x => x.City).ToList();
			int indexTeamBlock = orderedTeams.IndexOf(TeamBlock);
			indexTeamBlock--;
			if (indexTeamBlock == -1) {
				indexTeamBlock = orderedTeams.Count() - 1;
			}
			TeamBlock = orderedTeams[indexTeamBlock];
			// When the user's own team is reached, the bottom trade side keeps its current team;
			// only other teams replace it.
			if (TeamBlock.Id != UserTeam.Id) {
				ChangeBottomTeam(TeamBlock, true);
			}
			ShowPage(1);
		}

		/// <summary>
		/// Steps TeamBlock to the next team in City order and wraps from the last team to the
		/// first. With 3 teams, index 2 becomes 3 and is reset to position 0.
		/// </summary>
		void TradeBlockArrowRight() {
			List<LegacyTeam> orderedTeams = Teams.OrderBy(x => x.City).ToList();
			int indexTeamBlock = orderedTeams.IndexOf(TeamBlock);
			indexTeamBlock++;
			if (indexTeamBlock == orderedTeams.Count()) {
				indexTeamBlock = orderedTeams.IndexOf(orderedTeams[0]);
			}
			TeamBlock = orderedTeams[indexTeamBlock];
			if (TeamBlock.Id != UserTeam.Id) {
				ChangeBottomTeam(TeamBlock, true);
			}
			ShowPage(1);
		}

		public override void SetUniqueGestures() {
			// Tapping a team swaps the trade layout for the all-team list. The bool passed to
			// BuildAllTeam is false for the bottom side and true for the top.
			bottomTeamTrade.AddGesture(() => {
				allTeamLayout.IsVisible = true;
				tradeLayout.IsVisible = false;
				BuildAllTeam(false);
			});
			// The top team can only be changed when IsFromRoster is set.
			if (IsFromRoster) {
				topTeamTrade.AddGesture(() => {
					allTeamLayout.IsVisible = true;
					tradeLayout.IsVisible = false;
					BuildAllTeam(true);
				});
			}

			// foreach gives each iteration its own tc, so each press lambda passes its own card.
			// The bool argument marks whether the card is on the top side.
			foreach (TradeCard tc in TopTradeCards) {
				tc.SetPress(data => TradeCardPress(tc, data, true));
				tc.SetLongPress(TradeCardLongPress);
			}
			foreach (TradeCard tc in BottomTradeCards) {
				tc.SetPress(data => TradeCardPress(tc, data, false));
				tc.SetLongPress(TradeCardLongPress);
			}

			//Bottom navigation
			bottomNav.SetOnClick(0, () => ShowPage(0), true);//Trade Page
			bottomNav.SetOnClick(1, () => ShowPage(1), true);//Trade Block

			bottomNav.SetOnClick(2, () => ShowPage(2), false);//Finder

			// The team-selection area and the block team name both enable and focus the picker on
			// the main thread. The outcome is handled in Picker_Unfocused.
			TapGestureRecognizer tapTeamSelection = new TapGestureRecognizer();
			tapTeamSelection.Tapped += async (sender,e) => {
				Device.BeginInvokeOnMainThread(() => {
					picker.IsEnabled = true;
					picker.Focus();
				});
			};

			teamSelection.GestureRecognizers.Add(tapTeamSelection);

			lblBlockTeamName.OnClick = () => {
				Device.BeginInvokeOnMainThread(() => {
					picker.IsEnabled = true;
					picker.Focus();
				});
			};
			picker.Unfocused += Picker_Unfocused;

			TapGestureRecognizer tapArrowLeft = new TapGestureRecognizer();
			tapArrowLeft.Tapped += (sender,e) => {
				TradeBlockArrowLeft();
			};
			arrowLeft.GestureRecognizers.Add(tapArrowLeft);

			TapGestureRecognizer tapArrowRight = new TapGestureRecognizer();
			tapArrowRight.Tapped += (sender, e) => {
				TradeBlockArrowRight();
			};
			arrowRight.GestureRecognizers.Add(tapArrowRight);

			//Trade Block Page
			blockEdit.Tapped = () => {
				List<Athlete> players = new List<Athlete>();
				List<int> onTheBlock = new List<int>();

				foreach(Athlete p in UserTeam.Players) {
					if (!UserTeam.TradeBlock.IsUntradeable(p)) {
						players.Add(p);
					}
				}
				foreach(Athlete otb in UserTeam.TradeBlock.OnTheBlock) {
					onTheBlock.Add(otb.Id);
				}

				DataListView leagueBlock = SetTradeBlockPlayer(UserTeam, players.Where(x => !x.AutoGenerated).OrderByDescending(x => x.Value).ToList(), false, false);
				leagueBlock.Press += o => {
					// The pressed object's Text holds the row index as a string. GetId maps that
					// row to a player id, and the player is then loaded from the league.
					int row = Convert.ToInt32((o as IOnClick).Text);
					Athlete p = SportLeague.Instance.GetPlayer(leagueBlock.GetId(row));
					// Membership is matched by Id. A pressed player who is already on the block is
					// removed and unselected; any other player is added and selected.
					if(UserTeam.TradeBlock.OnTheBlock.Count(x => x.Id == p.Id) > 0) {
						//remove player
						UserTeam.TradeBlock.OnTheBlock.Remove(p);
						leagueBlock.UnSelect(leagueBlock.Ids.IndexOf(p.Id));
						leagueBlock.Refresh();
					} else {
						// A fourth addition is refused with an error popup, and the block and the
						// selection stay unchanged.
						if(UserTeam.TradeBlock.OnTheBlock.Count >= 3) {
							PopupNavigation.Instance.PushAsync(new Notification("You can only have 3 players on the trade block",Enumerable.NotificationType.Error),true);
						} else {
							UserTeam.TradeBlock.OnTheBlock.Add(p);
							leagueBlock.AddSelect(leagueBlock.Ids.IndexOf(p.Id));
							leagueBlock.Refresh();
						}
					}
				};
				leagueBlock.LongPress = o => {
					int row = Convert.ToInt32((o as IOnClick).Text);
					Athlete p = SportLeague.Instance.GetPlayer(leagueBlock.GetId(row));
					Controller.Push(new PlayerCard(p, true), true);
				};
				leagueBlock.Build();

				// Header columns 1 to 10 each sort by a fixed key. For example, column 7 sorts by
				// Potential, 9 by Salary and 10 by SalaryYear.
				leagueBlock.AddHeaderClick(() => leagueBlock.OrderBy(Order.ShortName, 1), 1);
				leagueBlock.AddHeaderClick(() => leagueBlock.OrderBy(Order.Number, 2), 2);
				leagueBlock.AddHeaderClick(() => leagueBlock.OrderBy(Order.Text, 3), 3);
				leagueBlock.AddHeaderClick(() => leagueBlock.OrderBy(Order.Text, 4), 4);
				leagueBlock.AddHeaderClick(() => leagueBlock.OrderBy(Order.Number, 5), 5);
				leagueBlock.AddHeaderClick(() => leagueBlock.OrderBy(Order.Number, 6), 6);
				leagueBlock.AddHeaderClick(() => leagueBlock.OrderBy(Order.Potential, 7), 7);
				leagueBlock.AddHeaderClick(() => leagueBlock.OrderBy(Order.Number, 8), 8);
				leagueBlock.AddHeaderClick(() => leagueBlock.OrderBy(Order.Salary, 9), 9);
				leagueBlock.AddHeaderClick(() => leagueBlock.OrderBy(Order.SalaryYear, 10), 10);

				// GetRow maps each stored player id back to its row so the current block members
				// show as selected.
				foreach (int val in onTheBlock) {
					leagueBlock.AddSelect(leagueBlock.GetRow(val));
				}
				Controller.Push(new GenericView("Edit Trade Block", leagueBlock, false), true);
			};
			// Mirrors the trade block editor for the untradeable list. Players already on the
			// block are left out, so this editor never offers them; the block editor likewise
			// leaves out untradeable players. The limit is again 3.
			blockEditUntradeable.Tapped = () => {
				List<Athlete> players = new List<Athlete>();
				List<int> untradeable = new List<int>();
				foreach (Athlete p in UserTeam.Players) {
					if (!UserTeam.TradeBlock.IsOnTheBlock(p)) {
						players.Add(p);
					}
				}
				foreach (Athlete otb in UserTeam.TradeBlock.Untradeable) {
					untradeable.Add(otb.Id);
				}
				DataListView leagueBlock = SetTradeBlockPlayer(UserTeam, players.Where(x => !x.AutoGenerated).OrderByDescending(x => x.Value).ToList(), false, false);
				leagueBlock.Press += o => {
					int row = Convert.ToInt32((o as IOnClick).Text);
					Athlete p = SportLeague.Instance.GetPlayer(leagueBlock.GetId(row));
					if (UserTeam.TradeBlock.Untradeable.Count(x => x.Id == p.Id) > 0) {
						//remove player
						UserTeam.TradeBlock.Untradeable.Remove(p);
						leagueBlock.UnSelect(leagueBlock.Ids.IndexOf(p.Id));
						leagueBlock.Refresh();
					} else {
						if (UserTeam.TradeBlock.Untradeable.Count >= 3) {
							PopupNavigation.Instance.PushAsync(new Notification("You can only have 3 untradeable players", Enumerable.NotificationType.Error), true);
						} else {
							UserTeam.TradeBlock.Untradeable.Add(p);
							leagueBlock.AddSelect(leagueBlock.Ids.IndexOf(p.Id));
							leagueBlock.Refresh();
						}
					}
				};
				leagueBlock.LongPress = o => {
					int row = Convert.ToInt32((o as IOnClick).Text);
					Athlete p = SportLeague.Instance.GetPlayer(leagueBlock.GetId(row));
					Controller.Push(new PlayerCard(p, true), true);
				};
				leagueBlock.Build();

				leagueBlock.AddHeaderClick(() => leagueBlock.OrderBy(Order.ShortName, 1), 1);
				leagueBlock.AddHeaderClick(() => leagueBlock.OrderBy(Order.Number, 2), 2);
				leagueBlock.AddHeaderClick(() => leagueBlock.OrderBy(Order.Text, 3), 3);
				leagueBlock.AddHeaderClick(() => leagueBlock.OrderBy(Order.Text, 4), 4);
				leagueBlock.AddHeaderClick(() => leagueBlock.OrderBy(Order.Number, 5), 5);
				leagueBlock.AddHeaderClick(() => leagueBlock.OrderBy(Order.Number, 6), 6);
				leagueBlock.AddHeaderClick(() => leagueBlock.OrderBy(Order.Potential, 7), 7);
				leagueBlock.AddHeaderClick(() => leagueBlock.OrderBy(Order.Number, 8), 8);
				leagueBlock.AddHeaderClick(() => leagueBlock.OrderBy(Order.Salary, 9), 9);
				leagueBlock.AddHeaderClick(() => leagueBlock.OrderBy(Order.SalaryYear, 10), 10);

				foreach (int val in untradeable) {
					leagueBlock.AddSelect(leagueBlock.GetRow(val));
				}
				Controller.Push(new GenericView("Edit Untradeable", leagueBlock, false), true);
			};
			//Trade finder page
			btnViewTradeBlock.OnClick = () => {
				TradeFinder = true;
				List<Athlete> playersTradeBlock = new List<Athlete>();
				foreach (LegacyTeam t in SportLeague.Instance.TeamList.Where(x => x.Id != UserTeam.Id)) {
					playersTradeBlock.AddRange(t.TradeBlock.OnTheBlock);
				}
				DataListView filteredBlock = SetTradeBlockPlayer(UserTeam, playersTradeBlock.OrderByDescending(x => x.Value).ToList(), false, true);
				filteredBlock.LongPress = o => {
					int row = Convert.ToInt32((o as IOnClick).Text);
					Athlete p = SportLeague.Instance.GetPlayer(filteredBlock.GetId(row));
					Controller.Push(new PlayerCard(p, true), true);
				};
				filteredBlock.Press = o => {
					int row = Convert.ToInt32((o as IOnClick).Text);
					Athlete p = SportLeague.Instance.GetPlayer(filteredBlock.GetId(row));
					LegacyTeam t = p.GetTeam();
					ShowFindTradeNotification(p, t);
				};
				filteredBlock.Build();

				filteredBlock.AddHeaderClick(() => filteredBlock.OrderBy(Order.ShortName, 1), 1);
				filteredBlock.AddHeaderClick(() => filteredBlock.OrderBy(Order.Number, 2), 2);
				filteredBlock.AddHeaderClick(() => filteredBlock.OrderBy(Order.Text, 3), 3);
				filteredBlock.AddHeaderClick(() => filteredBlock.OrderBy(Order.Text, 4), 4);
				filteredBlock.AddHeaderClick(() => filteredBlock.OrderBy(Order.Number, 5), 5);
				filteredBlock.AddHeaderClick(() => filteredBlock.OrderBy(Order.Number, 6), 6);
				filteredBlock.AddHeaderClick(() => filteredBlock.OrderBy(Order.Potential, 7), 7);
				filteredBlock.AddHeaderClick(() => filteredBlock.OrderBy(Order.Number, 8), 8);
				filteredBlock.AddHeaderClick(() => filteredBlock.OrderBy(Order.Salary, 9), 9);
				filteredBlock.AddHeaderClick(() => filteredBlock.OrderBy(Order.SalaryYear, 10), 10);

				// A new filter sheet is created each time the page opens, so badge choices from an
				// earlier visit are not carried over.
				LeagueBlockFilter = new Notifications.FilterBottomSheet(Controller.GetPrimaryColor(UserTeam));
				string positionId = "Position";
				List<string> positions = Enum<BasketballLegacyManager.Utils.Position>.ToStrings(false);
				// "ALL" is inserted at index 0, so badge 0 is the catch-all. OnClear passes that
				// same index to ClearBadge.
				positions.Insert(0, "ALL");
				LeagueBlockFilter.AddBadgeRow(positionId, positions, 0, new List<int[]>() { new int[] { 1, 2, 3, 4, 5 } });
				LeagueBlockFilter.OnClear = () => LeagueBlockFilter.ClearBadge(positionId, 0);
				LeagueBlockFilter.OnApply = () => {
					List<Badge> positionBadges = LeagueBlockFilter.GetBadges(positionId);
					List<Predicate<RowItem>> positionCriteria = new List<Predicate<RowItem>>();
					// When ALL is active, one predicate accepts every row. Otherwise each active
					// badge adds a predicate that compares the row's Text[3] with the badge text.
					// A row is kept when any predicate matches, so with no badge active the Any
					// over an empty list is false and every row is hidden.
					if (positionBadges[0].Active) {
						positionCriteria.Add(x => true);
					} else {
						foreach (Badge b in positionBadges) {
							if (b.Active) {
								positionCriteria.Add(x => x.Text[3] == b.Text);
							}
						}
					}
					filteredBlock.FilterBy(x => {
						return positionCriteria.Any(y => y(x));
					});
				};
				// The view is built before the Filter toolbar item is added. That item pushes the
				// current LeagueBlockFilter as a popup.
				GenericView onTheBlock = new GenericView("On The Block", filteredBlock, false);
				onTheBlock.Build();
				onTheBlock.AddToolbarItem("Filter", "icfilter.png", async () => await PopupNavigation.Instance.PushAsync(LeagueBlockFilter, true));
				Controller.Push(onTheBlock, true);
			};
			// Collects Retention, in card order for each side, only from cards whose player is
			// set, has a valid contract and whose contract CanBeRetain. These lists go to the
			// SalaryRetention popup with both teams and their player lists, and
			// OnSalaryRetentionClosed is passed as the close callback.
			lblRetainSalary.OnClick = () => {
				List<float> retentionTop = new List<float>();
				List<float> retentionBottom = new List<float>();
				foreach (TradeCard tc in TopTradeCards.Where(x => x.Player != null && x.Player.HasValidContract() && x.Player.Contract.CanBeRetain())) {
					retentionTop.Add(tc.Retention);
				}
				foreach (TradeCard tc in BottomTradeCards.Where(x => x.Player != null && x.Player.HasValidContract() && x.Player.Contract.CanBeRetain())) {
					retentionBottom.Add(tc.Retention);
				}
				PopupNavigation.Instance.PushAsync(new Notifications.SalaryRetention(TeamTop, TeamBottom, PlayersTop, PlayersBottom, retentionTop, retentionBottom, OnSalaryRetentionClosed), true);
			};
			// Builds the trade finder list for TeamBlock, the team currently shown on the trade
			// block page.
			btnFindTrade.OnClick = () => {
				SetTradeFinderList(TeamBlock);
			};
			btnTrade.OnClick = () => {
				OnButtonTradeClicked();
			};
		}
	}
}
