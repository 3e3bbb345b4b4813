/*
 * Builds a champion popup for one team: the constructor colors the frame, banners and buttons from
 * the team, writes a season summary with its standing and its four playoff opponents, then puts
 * the two buttons into a controller grid. The more button swaps between a front and a back layout,
 * and controller input reaches the active button through the grid. The dismiss button gets no
 * click handler here; GetDismissButton hands it to callers.
 */
using System.Collections.Generic;
using System.Linq;
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Renderer;
using LegacyCore.Model;
using LegacyCore.Utils;

namespace BLM21.Notifications
{
    public partial class ChampionNotification : Rg.Plugins.Popup.Pages.PopupPage, IGameControllerArray
    {
        /// <summary>
        /// True while the front layout is shown; MoreButton_Clicked flips it.
        /// </summary>
        bool Front { get; set; }
        public GameControllerArray GameControllerArray { get; set; }
        
        public ChampionNotification(LegacyTeam team)
        {
            InitializeComponent();

            Front = true;

            // Screen width times the notification ratio, capped at 450; for example a width of
            // 1000 and a ratio of 0.6 give 600, so 450 is used.
            frame.WidthRequest = System.Math.Min(450, System.Convert.ToInt32(Controller.GetWidth() * Controller.GetNotificationRatio()));

            frame.BackgroundColor = BLM21.Control.Controller.GetPrimaryColor(team);
            
            Xamarin.Forms.Color secondaryColor = BLM21.Control.Controller.GetSecondaryColor(team);
            topBanner.BackgroundColor = secondaryColor == Controller.GetPrimaryColor(team) ? Controller.GetComplementaryColor(team) : secondaryColor;
            bottomBanner.BackgroundColor = Xamarin.Forms.Color.White;

            seasonResult.FontSize = Controller.Theme.TextSize;

            title.Text = (SportLeague.Instance.Year + 1).ToString() + " Champions";
            teamName.Text = team.City;
            logo.Source = Controller.GetTeamLogo(team, ImageSize.Large);

            dismissButton.BackgroundColor = Controller.GetPrimaryColor(team);
            moreButton.BackgroundColor = secondaryColor == Controller.GetPrimaryColor(team) ? Controller.GetComplementaryColor(team) : secondaryColor;

            moreButton.TextColor = BLM21.Control.Controller.GetTextColor(moreButton.BackgroundColor);

            moreButton.OnClick = MoreButton_Clicked;

            // Both faces request the same height, so toggling does not change the requested size.
            backLayout.HeightRequest = frontLayout.HeightRequest;

            // One-based rank in the normal standings; a team missing from the list gives IndexOf
            // -1, so 0.
            int standing = SportLeague.Instance.GetStanding(SportLeague.Instance.TeamList, StandingType.Normal).IndexOf(team) + 1;
            string standingSuffix = Controller.GetFullIntSuffix(standing);

            List<LegacySerie> playoffs = SportLeague.Instance.MajorPlayoffs.PlayoffList;

            // First throws if no series in a round includes the team, so the team must have a
            // series in each of rounds 1 to 4.
            LegacySerie round1 = playoffs.First(x => x.Round == 1 && (x.Higher.Id == team.Id || x.Lower.Id == team.Id));
            LegacySerie round2 = playoffs.First(x => x.Round == 2 && (x.Higher.Id == team.Id || x.Lower.Id == team.Id));
            LegacySerie round3 = playoffs.First(x => x.Round == 3 && (x.Higher.Id == team.Id || x.Lower.Id == team.Id));
            LegacySerie round4 = playoffs.First(x => x.Round == 4 && (x.Higher.Id == team.Id || x.Lower.Id == team.Id));

            // The opponent is whichever side of the series has a different Id from the team.
            string[] versus = {
                round1.Higher.Id != team.Id? round1.Higher.City : round1.Lower.City,
                round2.Higher.Id != team.Id? round2.Higher.City : round2.Lower.City,
                round3.Higher.Id != team.Id? round3.Higher.City : round3.Lower.City,
                round4.Higher.Id != team.Id? round4.Higher.City : round4.Lower.City,
            };

            int[] gameSum = {
                round1.GameSum(),
                round2.GameSum(),
                round3.GameSum(),
                round4.GameSum()
            };

            seasonResult.Text = 
            team.Stats.GetString() + " (" + standing.ToString() + standingSuffix + " in the league)" + System.Environment.NewLine +
            System.Environment.NewLine + 
            "1st round vs " + versus[0] +" (" + gameSum[0].ToString() + " games)" + System.Environment.NewLine +
            "2nd round vs " + versus[1] +" (" + gameSum[1].ToString() + " games)" + System.Environment.NewLine +
            "3rd round vs " + versus[2] +" (" + gameSum[2].ToString() + " games)" + System.Environment.NewLine +
            "Final vs " + versus[3] +" (" + gameSum[3].ToString() + " games)";


            SetGameController();
        }


        void SetGameController()
        {
            // More sits in row 0 and dismiss in row 1; SetActive(0, 0) starts on the more button.
            GameControllerArray = new GameControllerArray();

            GameControllerArray.AddRow(new List<IGameController> { moreButton });
            GameControllerArray.AddRow(new List<IGameController> { dismissButton });

            GameControllerArray.SetActive(0, 0);
        }

        public Renderer.CustomButton GetDismissButton()
        {
            return dismissButton;
        }

        void MoreButton_Clicked()
        {
            // The flag flips before the check, so when Front becomes true the back is hidden and
            // the button offers "MORE" again.
            Front = !Front;

            if (Front)
            {
                moreButton.Text = "MORE";
                backLayout.IsVisible = false;
                frontLayout.IsVisible = true;
            }
            else 
            {
                moreButton.Text = "LESS";
                backLayout.IsVisible = true;
                frontLayout.IsVisible = false;
            }
        }

        public void ButtonA()
        {
            // Passes A to whichever control the grid has active.
            GameControllerArray.Get().GCButtonA();     
        }

        public void ButtonX()
        {
              
        }

        public void LeftJoyStick(float x, float y)
        {
            
        }

        public void Pad(int position)
        {
            // Positions 0 to 3 move left, up, right and down; any other value does nothing.
            if (position == 0)
                GameControllerArray.Left();
            else if (position == 1)
                GameControllerArray.Up();
            else if (position == 2)
                GameControllerArray.Right();
            else if (position == 3)
                GameControllerArray.Down();
        }
    }
}
