/*
 * Builds a card view for one tournament game. The constructor applies the current theme, shows
 * both team logos and a date and description line, and wires three buttons: one opens the
 * play-by-play, the other two open each team's lineup. Update then sets the score and the
 * play-by-play button from the game's simmed flag and the league's current date. The constructor
 * calls Update last, and callers can call it again after the game changes.
 */
using System;
using System.Collections.Generic;
using BLM21.Control;
using BLM21.Enumerable;
using LegacyCore.Model;
using LegacyCore.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.Renderer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GameCard : ContentView
    {
        private LegacyGame Game { get; set; }
        private LegacyTournament Tournament { get; set; }

        public GameCard(LegacyGame game, LegacyTournament tournament)
        {
            this.InitializeComponent();

            this.Tournament = tournament;
            this.Game = game;

            this.lblScore.TextColor = Controller.Theme.MainTextColor;
            
            this.lblTitle.TextColor = Controller.Theme.MainTextColor;
            this.lblTitle2.TextColor = Controller.Theme.MainTextColor;
            this.lblDesc.TextColor = Controller.Theme.LightTextColor;

            this.frame.BackgroundColor = Controller.Theme.ItemColor;
            this.frame.BorderColor = Controller.Theme.SeparatorColor;

            this.imgHeader.Source = Controller.GetTeamLogo(this.Game.Home, ImageSize.Small, false);
            this.imgHeader2.Source = Controller.GetTeamLogo(this.Game.Away, ImageSize.Small, false);

            this.lblTitle.Text = this.Game.Home.City + " vs";
            this.lblTitle2.Text = this.Game.Away.City;

            // The conference name is appended only when both teams share a conference, and it is
            // looked up by the home team's conference.
            this.lblDesc.Text = this.Game.Date.ToShortDateString() + " | " + this.Game.GameDescription + (this.Game.Home.Conference == this.Game.Away.Conference ? " | " + this.Tournament.ConferenceNames[this.Game.Home.Conference] : "");

            this.btnFour.BackgroundColor = Controller.Theme.DrawerSelectedColor;
            this.btnFour.TextColor = Color.White;
            
            this.btnFour.Text = "WATCH";
            this.btnFour.OnClick = () =>
            {
                // Office is the default return page. World championships map to TournamentWC and
                // WBLA to TournamentWJC, and PlayByPlay receives that page.
                View.FromPage page = View.FromPage.Office;

                if (this.Tournament.Type == TournamentType.WorldChampionship)
                {
                    page = View.FromPage.TournamentWC;
                }
                else if (this.Tournament.Type == TournamentType.WBLA)
                {
                    page = View.FromPage.TournamentWJC;
                }

                // A simmed game is pushed normally. An unplayed game first limits the app's
                // visible items to "Exit" and is then force-pushed.
                if (this.Game.Simmed)
                {
                    Controller.Push(new View.PlayByPlay(game, page), true);
                }
                else
                {
                    Controller.App.SetVisibleOnly(new List<string> { "Exit" });
                    Controller.ForcePush(new View.PlayByPlay(game, page), true);
                }
            };

            this.btnFour.Build();

            this.btnTwo.BackgroundColor = Controller.Theme.DrawerSelectedColor;
            this.btnTwo.TextColor = Color.White;
            
            this.btnTwo.Text = game.Home.ShortCity.ToUpper();
            this.btnTwo.OnClick = () =>
            {
                // WBLA tournaments pass the WJC league id, and every other tournament type passes
                // WC.
                Controller.Push(new View.Lineup(game.Home, this.Tournament.Teams, (this.Tournament.Type == LegacyCore.Utils.TournamentType.WBLA ? LeagueId.WJC : LeagueId.WC), false, 0), true);
            };

            this.btnTwo.Build();

            this.btnThree.BackgroundColor = Controller.Theme.DrawerSelectedColor;
            this.btnThree.TextColor = Color.White;
            
            this.btnThree.Text = game.Away.ShortCity.ToUpper();
            this.btnThree.OnClick = () =>
            {
                Controller.Push(new View.Lineup(game.Away, this.Tournament.Teams, (this.Tournament.Type == LegacyCore.Utils.TournamentType.WBLA ? LeagueId.WJC : LeagueId.WC), false, 0), true);
            };

            this.btnThree.Build();

            // Update replaces the "WATCH" caption with "RESULTS" once the game is simmed.
            this.Update();
        }

        public void Update()
        {
            this.lblScore.IsVisible = this.Game.Simmed;
            this.lblScore.Text = this.Game.ScoreHome.ToString() + " - " + this.Game.ScoreAway.ToString();
            
            this.btnFour.Text = (this.Game.Simmed ? "RESULTS" : "WATCH");

            // Dropping the time of day makes the comparison go by calendar date only.
            DateTime gameDate = new DateTime(this.Game.Date.Year, this.Game.Date.Month, this.Game.Date.Day);
            // The button shows only on or after the game day. If today is the 10th and the game is
            // on the 11th, the difference is -1 day and the button is hidden; a game on the 10th
            // gives 0 and is shown.
            this.btnFour.IsVisible = SportLeague.Instance.Today.Date - gameDate is var diff && diff.TotalDays >= 0.0;
        }

        public List<CustomButton> GetButtons()
        {
            // The list order is btnFour, btnTwo, btnThree.
            return new List<CustomButton>(new CustomButton[] { this.btnFour, this.btnTwo, this.btnThree });
        }
    }
}
