/*
 * Runs a page where the user fills four call-up and four send-down slots with athletes, checks the
 * choice, and applies it as a roster move. Two four-slot arrays hold the chosen athletes, and
 * eight lineup cards show them. Tapping a card records which card was touched and opens the player
 * list; the list reports the picked player back through Listener, which fills or clears slots and
 * then refreshes the salary and roster indicators. Long-pressing a card clears its slot.
 * Confirming checks the non-empty slots, applies the move, empties every slot, and offers to open
 * the lineup.
 */
using BLM21.Visual;
using LegacyCore.Model;
using LegacyCore.Utils;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Xaml;

namespace BLM21.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RosterMove : HLMPage
	{
		/// <summary>
		/// Four slots, one per call-up pick; a null entry is an empty slot.
		/// </summary>
		Athlete[] CallUp       { get; set; }

		Athlete[] SendDown     { get; set; }

		Lists.RosterMoveList RosterMoveList { get; set; }

		List<Renderer.LineupCard> LineupCards { get; set; }

		/// <summary>
		/// Identifier (1 to 8) of the card last tapped, which tells Listener where to place the
		/// player picked from the list.
		/// </summary>
		Int32 TouchedIndex { get; set; }

		public RosterMove() : base(true)
		{
			this.RosterMoveList = new Lists.RosterMoveList();
			this.RosterMoveList.SetObserver(Listener);

			// Both arrays must exist before Render, SetInfo and SetPlayers run below, because
			// SetInfo and SetPlayers read every slot.
			this.CallUp    = new Athlete[4];
			this.SendDown  = new Athlete[4];
			this.InitializeComponent();

			this.ad.AddBlock();

			// The card order gives identifiers 1 to 8: CU1..CU4 get 1..4 and SD1..SD4 get 5..8.
			this.LineupCards = new List<Renderer.LineupCard>() { this.CU1, this.CU2, this.CU3, this.CU4, this.SD1, this.SD2, this.SD3, this.SD4 };
			for(Int32 i = 0; i < this.LineupCards.Count; i++) 
			{
				this.LineupCards[i].Identifier = i + 1;
				this.LineupCards[i].HideLock();
				this.LineupCards[i].IsRosterMove = true;
			}

			this.Render();
			this.SetInfo();
			this.SetPlayers();

			this.lblSalary.FontSize = Control.Controller.Theme.SmallTextSize;
			this.lblRoster.FontSize = Control.Controller.Theme.SmallTextSize;

			this.lblSalary.IsVisible = SportLeague.Instance.GameConfig.SalaryCap;
			this.imgSalary.IsVisible = SportLeague.Instance.GameConfig.SalaryCap;

			this.btnConfirm.OnClick = OnConfirmClick;

			this.SetGameController();
		}

		/// <summary>
		/// Maps gamepad input: the left stick scrolls the page vertically, and X long-presses the
		/// active card if it is a LineupCard. The grid has the confirm button on its own first row,
		/// then two cards per row, and focus starts on CU1.
		/// </summary>
		private void SetGameController()
		{
			//Left Thumb Stick
			this.LeftThumbStick = (x, y) => { Control.LayoutFactory.ScrollViewScroll(this.sv, this.svl, y); };

			//Button X
			this.ButtonX = () => 
			{ 
				Control.IGameController current = this.GameControllerArray.Get();
				if (current != null && current.GetType() == typeof(Renderer.LineupCard))
				{
					Renderer.LineupCard card = (Renderer.LineupCard)current;
					card.LongPressedEvent();
				}
			};

			//Associate the GameControllerArray
			this.GameControllerArray.ScrollView = this.sv;
			this.GameControllerArray.AddRow( new List<Control.IGameController>() { this.btnConfirm });
			this.GameControllerArray.AddRow( new List<Control.IGameController>() { this.CU1,         this.CU2 });
			this.GameControllerArray.AddRow( new List<Control.IGameController>() { this.CU3,         this.CU4 });
			this.GameControllerArray.AddRow( new List<Control.IGameController>() { this.SD1,         this.SD2 }); 
			this.GameControllerArray.AddRow( new List<Control.IGameController>() { this.SD3,         this.SD4 }); 
			this.GameControllerArray.SetActive((Control.IGameController)this.CU1);
		}

		public override void SetColors()
		{
			this.xLayout.BackgroundColor     = this.Theme.ContentColor;
			this.btnConfirm.BackgroundColor  = Control.Controller.GetPrimaryColor(UserTeam);
			this.blockCallUp.SetColors(Control.Controller.GetSecondaryColor(UserTeam), Control.Controller.GetTextColor(Control.Controller.GetSecondaryColor(UserTeam)));
			this.blockSendDown.SetColors(Control.Controller.GetSecondaryColor(UserTeam), Control.Controller.GetTextColor(Control.Controller.GetSecondaryColor(UserTeam)));
		}

		/// <summary>
		/// Sums the estimated salary after the move and checks the move as a whole, each time any
		/// slot changes.
		/// </summary>
		public void SetInfo()
		{
			Int32 salary               = this.UserTeam.GetProjectedSalaryCap(this.UserTeam.LineUp.RosterMoveSalaryEstimation(this.CallUp.ToList(),this.SendDown.ToList()));
			Response roster            = SportLeague.Instance.Verification.CheckRosterMove(this.CallUp.ToList(), this.SendDown.ToList(), this.UserTeam);
			// Each entry is the number of call-ups minus the number of send-downs for one position
			// code, in the order 4, 0, 3, 1, 2. For example, two call-ups and one send-down with
			// code 0 give 1 in the second entry. Null slots are skipped.
			Int32[] overview = new Int32[] 
			{
				this.CallUp.Count(x=> x != null && x.GetPosition() == 4) - this.SendDown.Count(x => x != null && x.GetPosition() == 4),
				this.CallUp.Count(x=> x != null && x.GetPosition() == 0) - this.SendDown.Count(x => x != null && x.GetPosition() == 0),
				this.CallUp.Count(x=> x != null && x.GetPosition() == 3) - this.SendDown.Count(x => x != null && x.GetPosition() == 3),
				this.CallUp.Count(x=> x != null && x.GetPosition() == 1) - this.SendDown.Count(x => x != null && x.GetPosition() == 1),
				this.CallUp.Count(x=> x != null && x.GetPosition() == 2) - this.SendDown.Count(x => x != null && x.GetPosition() == 2)
			};

			this.lblSalary.Text = Conv.ToString(salary) + "/" + Conv.ToString(SportLeague.Instance.SoftSalaryCap);
			this.lblRoster.Text = this.UserTeam.LineUp.GetOverview(overview);

			// InsufficientPower still counts as an acceptable roster, so it also shows the green
			// icon.
			if (roster == Response.NoError || roster == Response.InsufficientPower)
			{
				this.imgRoster.Source = "icplayergreen.png";
			} else {
				this.imgRoster.Source = "icplayerred.png";
			}

			if (SportLeague.Instance.Verification.IsSalaryCapUnderLimit(salary) == false)
			{
				this.imgSalary.Source = "icmoneyred.png";
			} else {
				this.imgSalary.Source = "icmoneygreen.png";
			}
		}

		/// <summary>
		/// Shows each slot on its card: an empty slot puts the card in add mode, and a filled one
		/// shows that athlete.
		/// </summary>
		public void SetPlayers()
		{
			if (this.CallUp[0] == null)
			{
				this.CU1.SetAddMode();
			} else {
				this.CU1.SetPlayer(this.CallUp[0],0);
			}

			if (this.CallUp[1] == null)
			{
				this.CU2.SetAddMode();
			} else {
				this.CU2.SetPlayer(this.CallUp[1],0);
			}

			if (this.CallUp[2] == null)
			{
				this.CU3.SetAddMode();
			} else {
				this.CU3.SetPlayer(this.CallUp[2],0);
			}

			if (this.CallUp[3] == null)
			{
				this.CU4.SetAddMode();
			} else {
				this.CU4.SetPlayer(this.CallUp[3],0);
			}

			if (this.SendDown[0] == null)
			{
				this.SD1.SetAddMode();
			} else {
				this.SD1.SetPlayer(this.SendDown[0],0);
			}

			if (this.SendDown[1] == null)
			{
				this.SD2.SetAddMode();
			} else {
				this.SD2.SetPlayer(this.SendDown[1],0);
			}

			if (this.SendDown[2] == null)
			{
				this.SD3.SetAddMode();
			} else {
				this.SD3.SetPlayer(this.SendDown[2],0);
			}

			if (this.SendDown[3] == null)
			{
				this.SD4.SetAddMode();
			} else {
				this.SD4.SetPlayer(this.SendDown[3],0);
			}
		}

		public override void SetText()
		{
			this.Title = "Roster Move";
			Control.Controller.SetTitle(this.Title);
		}

		public override void SetImages()
		{
			return;
		}

		/// <summary>
		/// Each card's tap handler builds the list with a flag that is true for identifiers 1 to 4.
		/// It excludes no one but passes the ids already on cards so they can be marked, then opens
		/// the list and remembers the tapped card.
		/// </summary>
		public override void SetGestures()
		{
			foreach(Renderer.LineupCard CU in this.LineupCards)
			{
				CU.SetObserver((id) => 
				{
					this.RosterMoveList.Build((id <= 4), this.GetSelectedPlayersId());
					Control.Controller.Push(this.RosterMoveList, true);
					this.TouchedIndex = id;
				});

				CU.OutsideLongPress = LongPress;
			}
		}

		/// <summary>
		/// Only non-empty slots are checked and moved, so a partly filled page is fine.
		/// </summary>
		async void OnConfirmClick()
		{
			List<Athlete> up = this.CallUp.Where(x => x != null).ToList();
			List<Athlete> down = this.SendDown.Where(x => x != null).ToList();
			Help helper = SportLeague.Instance.Verification.HelpRosterMove(up, down);
			Response response = SportLeague.Instance.Verification.CheckRosterMove(up, down, this.UserTeam);

			// The help check runs before the response check, so this warning stops the move even
			// when the response is NoError.
			if (helper == Help.ExpTeamLineUp)
			{
				await PopupNavigation.Instance.PushAsync(new Notifications.Notification( Control.Controller.GetMessage(helper), Enumerable.NotificationType.Warning));
				return;
			}

			if (response == Response.NoError)
			{
				SportLeague.Instance.Mouvement(this.UserTeam, this.MinorUserTeam, up, down, false, true);

				// After a successful move every slot and card is reset, so the page is ready for a
				// new move.
				for(Int32 i = 0; i < this.CallUp.Count()    ; i++) this.CallUp[i]   = null;
				for(Int32 i = 0; i < this.SendDown.Count()  ; i++) this.SendDown[i] = null;

				foreach(Renderer.LineupCard CU in this.LineupCards)
				{
					CU.Player = null;
					CU.SetAddMode();
				}

				List<Renderer.CustomButton> CustomAlertButtons = Control.LayoutFactory.GetRosterMoveAlertButtons();

				// Only the first alert button gets a handler here: it opens the lineup page and
				// then closes all popups.
				Renderer.CustomButton review = CustomAlertButtons[0];
				review.OnClick += async () =>
				{
					Control.Controller.Push(new Lineup(0, null, 0), true);
					await PopupNavigation.Instance.PopAllAsync(true);
				};

				await PopupNavigation.Instance.PushAsync(new Notifications.Alert(this.UserTeam, "Lineup Updated", "Your lineup has been updated, do you want to review it?", CustomAlertButtons, false, false));
			} else {
				await PopupNavigation.Instance.PushAsync(new Notifications.Notification( Control.Controller.GetMessage(response), Enumerable.NotificationType.Error));
			}
		}

		public override void SetToolbar()
		{
			return;
		}

		/// <summary>
		/// Handles a player chosen in the list; index is not used. Identifiers 1 to 4 map to
		/// SendDown slots 0 to 3 and 5 to 8 map to CallUp slots 0 to 3, so touching identifier 6
		/// writes CallUp[1].
		/// </summary>
		public void Listener(Int32 player, Int32 index)
		{
			Athlete[] list                  = (this.TouchedIndex <= 4) ? this.SendDown : this.CallUp;
			Int32 realIndex                 = (this.TouchedIndex <= 4) ? this.TouchedIndex - 1 : this.TouchedIndex - 5;
			Renderer.LineupCard matchCard   = this.LineupCards.FirstOrDefault(x=> x.Player != null && x.Player.Id == player);
			// If the player is already on a card, that card and its slot are cleared first, so no
			// athlete sits in two slots. Picking the same player for the same card leaves it
			// empty, which acts as a toggle.
			if (matchCard != null)
			{
				matchCard.Player = null;
				matchCard.SetAddMode();
				Athlete[] matchList = (matchCard.Identifier <= 4) ? this.SendDown : this.CallUp;
				matchList[(matchCard.Identifier <= 4) ? matchCard.Identifier - 1 : matchCard.Identifier - 5] = null;

				if (matchCard.Identifier != this.TouchedIndex)
				{
					Renderer.LineupCard card = this.LineupCards.First(x => x.Identifier == this.TouchedIndex);
					card.SetPlayer(SportLeague.Instance.GetPlayer(player), 0);
					list[realIndex] = card.Player;
				}
			} else {
				Renderer.LineupCard card = this.LineupCards.First(x => x.Identifier == this.TouchedIndex);
				card.SetPlayer(SportLeague.Instance.GetPlayer(player),0);
				list[realIndex] = card.Player;
			}
			// Keeps the list's selection marks and the indicators in step with the new slot
			// contents.
			this.RosterMoveList.ResetSelected(this.GetSelectedPlayersId());
			this.SetInfo();
		}

		/// <summary>
		/// Reads ids from the cards rather than the arrays, in card order, skipping empty cards.
		/// </summary>
		private List<Int32> GetSelectedPlayersId()
		{
			List<Int32> ids = new List<Int32>();

			foreach(Renderer.LineupCard CU in this.LineupCards)
			{
				if( CU.Player != null)
				{
					ids.Add(CU.Player.Id);
				}
			}
			return ids;
		}

		/// <summary>
		/// Uses the same identifier-to-slot mapping as Listener. It only clears the slot; it does
		/// not change the card here.
		/// </summary>
		private void LongPress(Int32 idx)
		{
			Athlete[] list     = (idx <= 4) ? this.SendDown : this.CallUp;
			Int32 realIndex    = (idx <= 4) ? idx - 1 : idx - 5;
			list[realIndex]    = null;
			this.RosterMoveList.ResetSelected(this.GetSelectedPlayersId());
			this.SetInfo();
		}
	}
}
