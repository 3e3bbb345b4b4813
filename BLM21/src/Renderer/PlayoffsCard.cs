/*
 * Displays one playoff series as a card with each team's logo, city and seed, the win tally
 * between them, and a watch link for a game that can be played today. SetSerie fills the card from
 * a series and the standings, while Build fills it from plain strings. Taps and long presses on a
 * team's name or logo open that team's page using the teams SetSerie stored. HideWatch sets a flag
 * that keeps the watch link hidden through later SetSerie calls.
 */
using System;
using System.Collections.Generic;
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.View;
using FFImageLoading.Forms;
using LegacyCore.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.Renderer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlayoffsCard : ContentView
    {
        /// <summary>
        /// Assigned only in SetSerie. After Build alone they stay unset, and PressOne and PressTwo
        /// pass that to TeamCard.
        /// </summary>
        LegacyTeam TeamOne { get; set; }
        LegacyTeam TeamTwo { get; set; }
        /// <summary>
        /// Once HideWatch sets this, SetSerie never shows the watch link again, even when a game is
        /// watchable.
        /// </summary>
        bool Hide { get; set; }
        int StandingMode { get; set; }
        public PlayoffsCard()
        {
            InitializeComponent();
            layout.BackgroundColor = Controller.Theme.ItemColor;
            teamOne.TextColor = Controller.Theme.MainTextColor;
            teamTwo.TextColor = Controller.Theme.MainTextColor;
            result.TextColor = Controller.Theme.MainTextColor;
            sep.BackgroundColor = Controller.Theme.SeparatorColor;

            teamOne.FontSize = Controller.Theme.TextSize;
            teamTwo.FontSize = Controller.Theme.TextSize;

            lblWatch.TextColor = Controller.PrimaryColorFromBackground(SportLeague.Instance.ActiveTeam, Controller.Theme.ItemColor);

            // Long press, tap on the logo and OnClick on the name all lead to the same handler for
            // each side.
            LayoutFactory.SetLongPress(teamOne, new Action(PressOne));
            LayoutFactory.SetLongPress(logoOne, new Action(PressOne));
            LayoutFactory.SetLongPress(teamTwo, new Action(PressTwo));
            LayoutFactory.SetLongPress(logoTwo, new Action(PressTwo));
            var tapOne = new TapGestureRecognizer();
            tapOne.Tapped += (s, e) => { PressOne();} ;
            teamOne.OnClick = PressOne;
            logoOne.GestureRecognizers.Add(tapOne);

            var tapTwo = new TapGestureRecognizer();
            tapTwo.Tapped += (s, e) => { PressTwo(); };
            teamTwo.OnClick = PressTwo;
            logoTwo.GestureRecognizers.Add(tapTwo);
        }

        /// <summary>
        /// Sets text and images as given but leaves TeamOne and TeamTwo untouched.
        /// </summary>
        public void Build(string teamOneLogo, string teamOneCity, string resultText, string teamTwoCity, string teamTwoLogo)
        {
            layout.IsVisible = true;
            logoOne.Source = teamOneLogo;
            teamOne.Text = teamOneCity;
            result.Text = resultText;
            teamTwo.Text = teamTwoCity;
            logoTwo.Source = teamTwoLogo;
        }

        public List<IGameController> GetGameControllers()
        {
            return new List<IGameController>() { teamOne, lblWatch, teamTwo };
        }

        public void HideWatch()
        {
            lblWatch.IsVisible = false;
            Hide = true;
        }

        public void SetSerie(LegacySerie serie, List<LegacyTeam> standing)
        {
            TeamOne = serie.Higher;
            TeamTwo = serie.Lower;
            layout.IsVisible = true;
            logoOne.Source = Controller.GetTeamLogo(serie.Higher, ImageSize.Small, false);
            // The seed is the team's 1-based position in standing: index 0 shows "(1)". A team
            // missing from the list gets IndexOf -1 and shows "(0)".
            teamOne.Text = serie.Higher.ShortCity + " (" + (standing.IndexOf(serie.Higher) + 1).ToString() + ")";
            logoTwo.Source = Controller.GetTeamLogo(serie.Lower, ImageSize.Small, false);
            teamTwo.Text = serie.Lower.ShortCity + " (" + (standing.IndexOf(serie.Lower) + 1).ToString() + ")";

            result.Text = serie.Win[0] + " - " + serie.Win[1];
            // A series is over once either side reaches 4 wins, and then no game can be watched.
            if (serie.Win[0] < 4 && serie.Win[1] < 4)
            {
                // Games played so far index the next game: a 2 - 1 series gives i = 3, the fourth
                // game.
                var i = serie.Win[0] + serie.Win[1];
                // The link is offered only when that next game is not yet simulated and falls on
                // the league's current day.
                if (!serie.Games[i].Simmed && serie.Games[i].GetDay().Id == SportLeague.Instance.Today.Id)
                {
                    lblWatch.TextColor = Controller.PrimaryColorFromBackground(SportLeague.Instance.ActiveTeam, Controller.Theme.ItemColor);
                    lblWatch.IsVisible = !Hide;
                    lblWatch.OnClick = new Action(() =>
                    {
                        Controller.App.SetVisibleOnly(new List<string>() { "Exit" });
                        Controller.ForcePush(new PlayByPlay(serie.Games[i], FromPage.Playoffs), true);
                    });
                }
                else
                {
                    // Matching the item background colour makes the label blend in as well as
                    // being hidden.
                    lblWatch.TextColor = Controller.Theme.ItemColor;
                    lblWatch.IsVisible = false;
                }
            }
            else
            {
                lblWatch.TextColor = Controller.Theme.ItemColor;
                lblWatch.IsVisible = false;
            }
        }

        void PressOne()
        {
            Controller.Push(new TeamCard(TeamOne), true);
        }

        void PressTwo()
        {
            Controller.Push(new TeamCard(TeamTwo), true);
        }

        public void SetStandingMode(int mode, int league)
        {
           
        }
    }
}
