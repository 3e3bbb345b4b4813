/*
 * Builds the PreGame page's visual tree from its XAML markup and binds each named element to a
 * same-named field, so the page's other code can fill the named labels, images and layouts. The
 * element tree must be loaded before any lookup, because the names only resolve once the markup
 * has been parsed into this page.
 */
using BasketballLegacyManager;
using BasketballLegacyManager.Model;

using LegacyCore;
using LegacyCore.Model;

using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Renderer;
using BLM21.Visual;
using Plugin.InAppBilling;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.View
{
    public partial class PreGame : HLMPage
    {
        /// <summary>
        /// Loads the markup, then resolves each element by its string name. Each string must match
        /// an x:Name in the markup exactly, and the generic type must match that element's declared
        /// type. After a rename in the markup, the matching string and field here must change with
        /// it.
        /// </summary>
        private void __InitComponentRuntime()
        {
            // This must come first. It parses the markup and registers every x:Name in this page's
            // name scope, and each FindByName call below depends on that scope.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::BLM21.View.PreGame));

            // The outer containers. The ScrollView between the two stacks holds the scrolling
            // content of the page.
            stk = this.FindByName<global::Xamarin.Forms.StackLayout>("stk");
            xLayout = this.FindByName<global::Xamarin.Forms.ScrollView>("xLayout");
            svstk = this.FindByName<global::Xamarin.Forms.StackLayout>("svstk");
            stkTeamRecords = this.FindByName<global::Xamarin.Forms.StackLayout>("stkTeamRecords");
            // The record block is split into a home stack and an away stack. Each stack holds an
            // image and two labels: a CustomLabel and a plain Label.
            stkHome = this.FindByName<global::Xamarin.Forms.StackLayout>("stkHome");
            imgTeamRecodsHome = this.FindByName<global::Xamarin.Forms.Image>("imgTeamRecodsHome");
            lblTeamRecordsHome = this.FindByName<global::BLM21.Renderer.CustomLabel>("lblTeamRecordsHome");
            lblTeamRecordsRecordsHome = this.FindByName<global::Xamarin.Forms.Label>("lblTeamRecordsRecordsHome");
            stkAway = this.FindByName<global::Xamarin.Forms.StackLayout>("stkAway");
            imgTeamRecodsAway = this.FindByName<global::Xamarin.Forms.Image>("imgTeamRecodsAway");
            lblTeamRecordsAway = this.FindByName<global::BLM21.Renderer.CustomLabel>("lblTeamRecordsAway");
            lblTeamRecordsRecordsAway = this.FindByName<global::Xamarin.Forms.Label>("lblTeamRecordsRecordsAway");
            // The leaders block is laid out in three columns. First come five home image/label
            // pairs, then five description/value label pairs for the middle column, then five away
            // label/image pairs. The five levels are numbered One to Five in the names.
            stkTeamLeaders = this.FindByName<global::Xamarin.Forms.StackLayout>("stkTeamLeaders");
            lblTeamLeaders = this.FindByName<global::Xamarin.Forms.Label>("lblTeamLeaders");
            imgHomeLeaderOne = this.FindByName<global::Xamarin.Forms.Image>("imgHomeLeaderOne");
            lblHomeLeaderOne = this.FindByName<global::BLM21.Renderer.CustomLabel>("lblHomeLeaderOne");
            imgHomeLeaderTwo = this.FindByName<global::Xamarin.Forms.Image>("imgHomeLeaderTwo");
            lblHomeLeaderTwo = this.FindByName<global::BLM21.Renderer.CustomLabel>("lblHomeLeaderTwo");
            imgHomeLeaderThree = this.FindByName<global::Xamarin.Forms.Image>("imgHomeLeaderThree");
            lblHomeLeaderThree = this.FindByName<global::BLM21.Renderer.CustomLabel>("lblHomeLeaderThree");
            imgHomeLeaderFour = this.FindByName<global::Xamarin.Forms.Image>("imgHomeLeaderFour");
            lblHomeLeaderFour = this.FindByName<global::BLM21.Renderer.CustomLabel>("lblHomeLeaderFour");
            imgHomeLeaderFive = this.FindByName<global::Xamarin.Forms.Image>("imgHomeLeaderFive");
            lblHomeLeaderFive = this.FindByName<global::BLM21.Renderer.CustomLabel>("lblHomeLeaderFive");
            lblDescLeaderOne = this.FindByName<global::Xamarin.Forms.Label>("lblDescLeaderOne");
            lblLeaderOne = this.FindByName<global::BLM21.Renderer.CustomLabel>("lblLeaderOne");
            lblDescLeaderTwo = this.FindByName<global::Xamarin.Forms.Label>("lblDescLeaderTwo");
            lblLeaderTwo = this.FindByName<global::BLM21.Renderer.CustomLabel>("lblLeaderTwo");
            lblDescLeaderThree = this.FindByName<global::Xamarin.Forms.Label>("lblDescLeaderThree");
            lblLeaderThree = this.FindByName<global::BLM21.Renderer.CustomLabel>("lblLeaderThree");
            lblDescLeaderFour = this.FindByName<global::Xamarin.Forms.Label>("lblDescLeaderFour");
            lblLeaderFour = this.FindByName<global::BLM21.Renderer.CustomLabel>("lblLeaderFour");
            lblDescLeaderFive = this.FindByName<global::Xamarin.Forms.Label>("lblDescLeaderFive");
            lblLeaderFive = this.FindByName<global::BLM21.Renderer.CustomLabel>("lblLeaderFive");
            lblAwayLeaderOne = this.FindByName<global::BLM21.Renderer.CustomLabel>("lblAwayLeaderOne");
            imgAwayLeaderOne = this.FindByName<global::Xamarin.Forms.Image>("imgAwayLeaderOne");
            lblAwayLeaderTwo = this.FindByName<global::BLM21.Renderer.CustomLabel>("lblAwayLeaderTwo");
            imgAwayLeaderTwo = this.FindByName<global::Xamarin.Forms.Image>("imgAwayLeaderTwo");
            lblAwayLeaderThree = this.FindByName<global::BLM21.Renderer.CustomLabel>("lblAwayLeaderThree");
            imgAwayLeaderThree = this.FindByName<global::Xamarin.Forms.Image>("imgAwayLeaderThree");
            lblAwayLeaderFour = this.FindByName<global::BLM21.Renderer.CustomLabel>("lblAwayLeaderFour");
            imgAwayLeaderFour = this.FindByName<global::Xamarin.Forms.Image>("imgAwayLeaderFour");
            lblAwayLeaderFive = this.FindByName<global::BLM21.Renderer.CustomLabel>("lblAwayLeaderFive");
            imgAwayLeaderFive = this.FindByName<global::Xamarin.Forms.Image>("imgAwayLeaderFive");
            // The team stats block has a header image for each side around a title label. Then
            // come three rows, PF, PA and Pts. Each row is bound in the order home value, home
            // rank, description, away rank, away value, which mirrors the left-to-right layout.
            stkTeamStats = this.FindByName<global::Xamarin.Forms.StackLayout>("stkTeamStats");
            imgTeamStatsHome = this.FindByName<global::Xamarin.Forms.Image>("imgTeamStatsHome");
            lblTeamStats = this.FindByName<global::Xamarin.Forms.Label>("lblTeamStats");
            imgTeamStatsAway = this.FindByName<global::Xamarin.Forms.Image>("imgTeamStatsAway");
            lblTeamStatsHomePF = this.FindByName<global::Xamarin.Forms.Label>("lblTeamStatsHomePF");
            lblTeamStatsHomePFRank = this.FindByName<global::Xamarin.Forms.Label>("lblTeamStatsHomePFRank");
            lblTeamStatsDescPF = this.FindByName<global::Xamarin.Forms.Label>("lblTeamStatsDescPF");
            lblTeamStatsAwayPFRank = this.FindByName<global::Xamarin.Forms.Label>("lblTeamStatsAwayPFRank");
            lblTeamStatsAwayPF = this.FindByName<global::Xamarin.Forms.Label>("lblTeamStatsAwayPF");
            lblTeamStatsHomePA = this.FindByName<global::Xamarin.Forms.Label>("lblTeamStatsHomePA");
            lblTeamStatsHomePARank = this.FindByName<global::Xamarin.Forms.Label>("lblTeamStatsHomePARank");
            lblTeamStatsDescPA = this.FindByName<global::Xamarin.Forms.Label>("lblTeamStatsDescPA");
            lblTeamStatsAwayPARank = this.FindByName<global::Xamarin.Forms.Label>("lblTeamStatsAwayPARank");
            lblTeamStatsAwayPA = this.FindByName<global::Xamarin.Forms.Label>("lblTeamStatsAwayPA");
            lblTeamStatsHomePts = this.FindByName<global::Xamarin.Forms.Label>("lblTeamStatsHomePts");
            lblTeamStatsHomePtsRank = this.FindByName<global::Xamarin.Forms.Label>("lblTeamStatsHomePtsRank");
            lblTeamStatsDescPts = this.FindByName<global::Xamarin.Forms.Label>("lblTeamStatsDescPts");
            lblTeamStatsAwayPtsRank = this.FindByName<global::Xamarin.Forms.Label>("lblTeamStatsAwayPtsRank");
            lblTeamStatsAwayPts = this.FindByName<global::Xamarin.Forms.Label>("lblTeamStatsAwayPts");
            // The meetings section has a title, a season description label and a stack. That stack
            // is the container the page's code fills with the list of earlier games.
            stkTeamMeetings = this.FindByName<global::Xamarin.Forms.StackLayout>("stkTeamMeetings");
            lblTeamMeetings = this.FindByName<global::Xamarin.Forms.Label>("lblTeamMeetings");
            lblTeamSeasonDescription = this.FindByName<global::Xamarin.Forms.Label>("lblTeamSeasonDescription");
            stkTeamMeetingsList = this.FindByName<global::Xamarin.Forms.StackLayout>("stkTeamMeetingsList");
            // The start button is a CustomButton rather than a plain Xamarin.Forms Button, so this
            // field must keep that type.
            btnStartGame = this.FindByName<global::BLM21.Renderer.CustomButton>("btnStartGame");
        }
    }
}
