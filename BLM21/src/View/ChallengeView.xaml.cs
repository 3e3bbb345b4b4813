/*
 * Displays a single challenge: the constructor stores it, builds the XAML view and renders it,
 * then sets a progress bar from the months remaining and picks a status icon and colours. The
 * SetColors and SetText overrides fill the view from the theme, the user's team and the challenge;
 * the image, gesture and toolbar overrides do nothing.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using BLM21.Control;
using BLM21.Visual;
using LegacyCore.Model;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.View {
    public partial class ChallengeView : HLMPage {

        private LegacyChallenge Challenge { get; set; }
        public ChallengeView (LegacyChallenge challenge) : base(true) {
            Challenge = challenge;
            InitializeComponent ();
            Render();



            // Counts whole months left until the end date, ignoring days; for example, an end date
            // in June 2023 seen in January 2022 gives 12 + 6 - 1 = 17.
            float futureDate = (Challenge.EndDate.Year - SportLeague.Instance.Today.Date.Year) * 12 + Challenge.EndDate.Month -
                             SportLeague.Instance.Today.Date.Month;
            
            // The bar treats 33 months as its full span, so 17 months left gives (33 - 17) / 33 *
            // 100 = 48.48, which rounds to 48.
            float total = 33f;
            
            challengeProgress.SetProgress(Convert.ToInt32((total - futureDate ) / total * 100 ) );
            
            // Failure shows only once the challenge has expired, and success shows the check
            // whether or not it has expired; otherwise no image is set and neutral theme colours
            // are used.
            if (Challenge.Expired && !Challenge.Success) {
                img.Source = Controller.GetFile("icerror2x.png");
                imgBackground.BackgroundColor = Color.FromRgb(209, 54, 54);
            } else if (Challenge.Success) {
                img.Source = Controller.GetFile("iccheck2x.png");
                imgBackground.BackgroundColor = Color.FromRgb(92, 188, 110);
            } else {
                imgBackground.BorderColor = Theme.ItemColor;
                imgBackground.BackgroundColor = Theme.ContentColor;
            }
        }


        public override void SetColors () {
            xLayout.BackgroundColor = Theme.ContentColor;
            teamBackgroundColor.BackgroundColor = Controller.GetPrimaryColor(UserTeam);
            teamLogo.Source = Controller.GetTeamLogo (UserTeam, BLM21.Enumerable.ImageSize.Medium, false);
            stkTeamInformation.BackgroundColor = Theme.ItemColor;
            lblTeamInformation.TextColor = Theme.MainTextColor;
            lblTeamInformation2.TextColor = Theme.MainTextColor;
            lblChallengeName.TextColor = Theme.MainTextColor;
            challengeProgress.InsideColor = Controller.GetPrimaryColor(UserTeam);
        }

        public override void SetText () {
            Title = "Challenge";
            Controller.SetTitle(Title);
            
            lblChallengeName.Text = Challenge.GetTitle();
            lblTeamInformation.Text = Challenge.GetDescription();
            // The second label repeats the same description text.
            lblTeamInformation2.Text = lblTeamInformation.Text;
            // The label always shows June, whatever month EndDate holds.
            challengeProgress.EndText = "June " + Challenge.EndingYear;
        }

        public override void SetImages () {

        }


        public override void SetGestures () {

        }

        public override void SetToolbar () {

        }
    }
}
