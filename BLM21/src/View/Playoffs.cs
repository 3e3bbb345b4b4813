/*
 * Shows the current playoff series as cards grouped by round, for either the major or minor league
 * depending on the Major flag. Constructor checks whether that league's playoffs are active, then
 * either rebuilds the round cards through SetVisibleRounds or shows a placeholder and hides all
 * four round sections. SetVisibleRounds counts the series in the active round to decide how many
 * rounds to show, builds cards from round 1 up to that round, and registers each card's
 * controllers as a row in the game controller grid. The sim button opens a simulation sheet whose
 * stop callback re-runs Constructor, and the toolbar and team-change handlers reset Major and
 * rebuild.
 */
using LegacyCore.Model;
using LegacyCore.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using BLM21.Control;
using BLM21.Visual;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Playoffs : HLMPage
    {
        /// <summary>
        /// Cards from the latest SetVisibleRounds call, replaced on each rebuild, in round order
        /// with east before west; the team-change handlers walk it to set each card's standing
        /// mode.
        /// </summary>
        List<Renderer.PlayoffsCard> Card { get; set; }
        /// <summary>
        /// Highest round shown, from 1 to 4, derived from how many series the active round holds.
        /// </summary>
        int Round { get; set; }

        /// <summary>
        /// True selects the major playoffs and the major team list for standings; false selects the
        /// minor ones.
        /// </summary>
        bool Major { get; set; }

        public Playoffs() : base(true)
        {
            InitializeComponent();
            bottomNav.AddPages("Overview", "Bracket");
            Render();
            // Must be set before Constructor runs, because Constructor reads it to pick which
            // playoffs to check.
            Major = !ActiveTeam.IsMinor;
            bottomNav.SetOnClick(1, () =>
            {
                Controller.Push(new PlayoffsBracket(Major, 0));
            });
            Constructor();
            // Visibility is set only here, so the button keeps its construction-time state while
            // the page stays open.
            simDay.IsVisible = !SportLeague.Instance.Today.OffSeason;
            simDay.OnClick = () =>
            {
                // Looks up the day whose Id is one past today's; First throws if no such day
                // exists. Only the stop callback does work, rebuilding the cards after simulation.
                var popup = new Renderer.SimulationBottomSheet(
                    SportLeague.Instance.DayManager.DayList.First(x => x.Id == SportLeague.Instance.Today.Id + 1),
                    () => { }, (bool b) => { }, null, null, null, OnSimulationStopped, null);
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup.BuildDefault());
            };
        }

        void OnSimulationStopped()
        {
            Constructor();
        }

        void Constructor()
        {
            // All view changes run on the main thread, since this is also reached from the
            // simulation stop callback.
            Device.BeginInvokeOnMainThread(() =>
            {
                if ((Major) ? SportLeague.Instance.MajorPlayoffs.IsActive() : SportLeague.Instance.MinorPlayoffs.IsActive())
                {
                    SetVisibleRounds();
                    return;
                }

                LayoutFactory.GetNothingYet(svstk, "Nothing yet!");
                firstRound.IsVisible = false;
                secondRound.IsVisible = false;
                thirdRound.IsVisible = false;
                finalRound.IsVisible = false;
            });
        }

        void SetGameController()
        {
            // Only the vertical axis scrolls; x is ignored.
            LeftThumbStick = (float x, float y) =>
            {
                LayoutFactory.ScrollViewScroll(sv, svstk, y);
            };
            Trigger = (bool left) =>
            {

            };
            // Either shoulder opens the Bracket tab, the same as tapping it.
            Shoulder = (bool left) =>
            {
                bottomNav.Click(1);
            };
            // Rows are cleared so a rebuild does not append to rows from the previous cards.
            GameControllerArray.ClearRows();
            GameControllerArray.ScrollView = sv;
        }

        void SetVisibleRounds()
        {
            SetGameController();
            // Every container is emptied first so repeated rebuilds do not stack duplicate cards.
            Card = new List<Renderer.PlayoffsCard>();
            eastRoundOne.Children.Clear();
            westRoundOne.Children.Clear();
            eastRoundSecond.Children.Clear();
            westRoundSecond.Children.Clear();
            conferenceFinals.Children.Clear();
            finals.Children.Clear();


            var playoffsLegacy = (Major) ? SportLeague.Instance.MajorPlayoffs : SportLeague.Instance.MinorPlayoffs;
            var serieList = playoffsLegacy.PlayoffList;
            var playoffRound = playoffsLegacy.ActiveRound;
            // Series in the active round set how far the bracket has advanced: 8 gives Round 1, 4
            // gives 2, 2 gives 3, and any other count, such as 1 for the final, leaves Round at 4.
            var leftRounds = serieList.Where(x => x.Round == playoffRound).Count();
            Round = 4;
            if (leftRounds == 8)
            {
                Round = 1;
                firstRound.IsVisible = true;
            }
            else if (leftRounds == 4)
            {
                Round = 2;
            }
            else if (leftRounds == 2)
            {
                Round = 3;
            }



            // Sections cascade from Round; for Round 3, the first three sections show and the
            // finals section hides.
            finalRound.IsVisible = Round == 4;
            thirdRound.IsVisible = Round >= 3;
            secondRound.IsVisible = Round >= 2;
            firstRound.IsVisible = Round >= 1;

            if (Round >= 1)
            {
                // One standings list, from the chosen league's teams, is passed to every card.
                var standings = (Major) ? SportLeague.Instance.GetStanding(SportLeague.Instance.TeamList, StandingType.Overall) : SportLeague.Instance.GetStanding(SportLeague.Instance.MinorTeamList, StandingType.Overall);
                var listOfSeries = playoffsLegacy.GetRound(1);
                for (int i = 0; i < listOfSeries.Count(); i++)
                {
                    var card = new Renderer.PlayoffsCard();
                    card.SetSerie(listOfSeries[i], standings);
                    // The first four round-one series go to the east column and the rest to the
                    // west; round two splits at two.
                    if (i < 4)
                        eastRoundOne.Children.Add(card);
                    else
                        westRoundOne.Children.Add(card);
                    Card.Add(card);
                    GameControllerArray.AddRow(card.GetGameControllers());
                }
                if (Round >= 2)
                {


                    listOfSeries = playoffsLegacy.GetRound(2);
                    for (int i = 0; i < listOfSeries.Count(); i++)
                    {
                        var card = new Renderer.PlayoffsCard();
                        card.SetSerie(listOfSeries[i], standings);
                        if (i < 2)
                            eastRoundSecond.Children.Add(card);
                        else
                            westRoundSecond.Children.Add(card);
                        Card.Add(card);
                        GameControllerArray.AddRow(card.GetGameControllers());
                    }

                    if (Round >= 3)
                    {


                        listOfSeries = playoffsLegacy.GetRound(3);
                        for (int i = 0; i < listOfSeries.Count(); i++)
                        {
                            var card = new Renderer.PlayoffsCard();
                            card.SetSerie(listOfSeries[i], standings);
                            conferenceFinals.Children.Add(card);
                            Card.Add(card);
                            GameControllerArray.AddRow(card.GetGameControllers());
                        }

                        if (Round == 4)
                        {



                            listOfSeries = playoffsLegacy.GetRound(4);
                            for (int i = 0; i < listOfSeries.Count(); i++)
                            {
                                var card = new Renderer.PlayoffsCard();
                                card.SetSerie(listOfSeries[i], standings);
                                finals.Children.Add(card);
                                Card.Add(card);
                                GameControllerArray.AddRow(card.GetGameControllers());
                            }
                        }
                    }
                }
                // Focus starts on the first card's row after all rows are added.
                GameControllerArray.SetActive(0, 0);
            }
        }

        public override void SetColors()
        {
            xLayout.BackgroundColor = Theme.ContentColor;
            // Background comes from the team's primary color against the content color, and the
            // text color is derived from that background so it stays readable.
            simDay.BackgroundColor = Controller.PrimaryColorFromBackground(ActiveTeam, Theme.ContentColor);
            simDay.TextColor = Controller.GetTextColor(simDay.BackgroundColor);
        }
        public override void SetText()
        {
            Title = "Playoffs";
            Controller.SetTitle(Title);
        }

        public override void SetImages()
        {
        }

        public override void SetGestures()
        {
        }

        public override void SetUniqueGestures()
        {
            base.SetUniqueGestures();
        }

        public override void SetToolbar()
        {
            // The league switch appears only when minor leagues are enabled.
            if (SportLeague.Instance.GameConfig.MinorLeague)
            {
                InitToolbar();
                AddToolbarItem("League", "icrenew.png", async () =>
                {
                    // In season the app handles the league change; in the offseason the page just
                    // flips between major and minor playoffs itself.
                    if (!SportLeague.Instance.Today.OffSeason) {
                        Controller.App.OnLeagueChanged();
                    }
                    else
                    {
                        OnTeamChanged(!Major);
                    }
                });
            }
        }

        public override void OnTeamChanged()
        {
            base.OnTeamChanged();
            // Major follows the active team; if that league's playoffs are inactive, the existing
            // cards are left untouched.
            Major = !ActiveTeam.IsMinor;
            if ((Major) ? SportLeague.Instance.MajorPlayoffs.IsActive() : SportLeague.Instance.MinorPlayoffs.IsActive())
            {
                SetVisibleRounds();
                foreach (var card in Card)
                {
                    // Standing mode 1 is used for major cards and 2 for minor ones.
                    card.SetStandingMode(0, (Major) ? 1 : 2);
                }
            }
        }

        /// <summary>
        /// Switches league without changing the active team, and unlike the override it skips the
        /// base team-change handling.
        /// </summary>
        public void OnTeamChanged(bool major)
        {
            Major = major;
            if ((Major) ? SportLeague.Instance.MajorPlayoffs.IsActive() : SportLeague.Instance.MinorPlayoffs.IsActive())
            {
                SetVisibleRounds();
                foreach (var card in Card)
                {
                    card.SetStandingMode(0, (Major) ? 1 : 2);
                }
            }
        }
    }
}
