/*
 * Handles leaving the play-by-play screen. ExitAction branches on GameOver: a finished game that
 * was already simmed just pops back; otherwise it pushes the page recorded in FromPage, first
 * updating the matching tournament's progress for tournament origins, then restores the app's
 * chrome. An unfinished game instead shows a confirmation alert whose Exit button marks the game
 * exited, compiles stats and any series winner, then follows the same navigation.
 */
using LegacyCore.Model;
using LegacyCore.Utils;
using BLM21.Control;
using BLM21.Notifications;
using BLM21.Visual;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.View
{	
	public partial class PlayByPlay : HLMPage
	{
		void ExitAction()
		{			
			try
			{
				if (GameOver)
				{
					if (WasAlreadySimmed)
					{
						// Pop goes back to the previous page instead of pushing a new one.
						Controller.Pop();
					}
					else 
					{
						if (FromPage == FromPage.HomePage)
						{
							Controller.ForcePush(new Office());
						}
						else if (FromPage == FromPage.Calendar)
						{
							Controller.ForcePush(new Calendar());
						}			
						else if (FromPage == FromPage.TournamentWJC)
						{
							// First throws if no tournament of this type exists; the catch below
							// reports it.
							var t = SportLeague.Instance.Tournaments.First(x => x.Type == TournamentType.WorldJuniorChampionship);

							t.UpdateTournamentProgress(this.Game);
							Controller.ForcePush(new TournamentCard(t));
						}
						else if (FromPage == FromPage.TournamentWC)
						{
							var t = SportLeague.Instance.Tournaments.First(x => x.Type == TournamentType.WorldChampionship);

							t.UpdateTournamentProgress(this.Game);
							Controller.ForcePush(new TournamentCard(t));
						}
						else if (FromPage == FromPage.Playoffs)
							Controller.ForcePush(new Playoffs());

						// These three calls run for every origin, including one not matched above,
						// where no page is pushed.
						Controller.App.SetAllVisible();
						Controller.SetSideBar();
						Controller.App.SetExitAction(null);
					}
				}
				else
				{
					var buttons = LayoutFactory.GetButtons(new List<string> { "EXIT", "CANCEL" }, new List<bool> { false, true });

					Action onExitConfirm = () =>
					{
						GameExited = true;
                        Game.CompileStats();

                        if (Serie != null)
                            Serie.CompileWinner();

						PopupNavigation.Instance.PopAsync();

						if (FromPage == FromPage.HomePage)
						{
							Controller.ForcePush(new Office());
						}
						else if (FromPage == FromPage.Calendar)
						{
							Controller.ForcePush(new Calendar());
						}					
						else if (FromPage == FromPage.TournamentWJC)
						{
							// This lookup matches the tournament by Name, while the finished-game
							// path matches by Type.
							var t = SportLeague.Instance.Tournaments.First(x => x.Name == "World Juniors");

							t.UpdateTournamentProgress(this.Game);
							Controller.ForcePush(new TournamentCard(t));
						}
						else if (FromPage == FromPage.TournamentWC)
						{
							var t = SportLeague.Instance.Tournaments.First(x => x.Type == TournamentType.WorldChampionship);

							t.UpdateTournamentProgress(this.Game);
							Controller.ForcePush(new TournamentCard(t));
						}
						else if (FromPage == FromPage.Playoffs)
							Controller.ForcePush(new Playoffs());

						Controller.App.SetAllVisible();
						Controller.SetSideBar();
						Controller.App.SetExitAction(null);
					};

					Action onCancel = () =>
					{
						PopupNavigation.Instance.PopAsync();
					};

					// Buttons come back in list order, so EXIT is at index 0 and CANCEL at index
					// 1.
					buttons[0].OnClick = onExitConfirm;
					buttons[1].OnClick = onCancel;

					PopupNavigation.Instance.PushAsync(new Alert(UserTeam, "Warning", "If you exit, the game will be simulated", buttons, true, true));
				}
			}
			catch (Exception ex)
			{
				// Only failures raised while building the alert or navigating directly are caught;
				// the click handlers run later, outside this try.
				Controller.SendExceptionFile(ex, "playbyplay");
			}			
		}

		protected override void OnAppearing()
        {
            base.OnAppearing();
            // The toolbar takes the home team's primary color each time the page appears.
            Controller.SetToolbarColor(Controller.GetPrimaryColor(this.Game.Home));
        }
    }
}
