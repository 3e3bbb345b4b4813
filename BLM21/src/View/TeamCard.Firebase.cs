/*
 * Loads one team and one of its seasons, either from the local user store or from a live database
 * subscription, and fills a card page with the season's name, record, playoff result, ratings,
 * face image and awards. GetAndDisplayData stores the two uids and loads the team, then hands off
 * to DisplayData, which does all UI work on the main thread and sets hasLoaded so OnAppearing does
 * not load again. OnAppearing then builds the premium or free layout: a five-player lineup,
 * coaches, draft-round images and placeholder labels, or upsell text. Changing ShowNewIndicators
 * runs OnPropertyChanged, which saves the viewed state and toggles the "new" badges. Tap and focus
 * handlers push detail pages, or the membership page for non-purchasers.
 */
using BasketballLegacyManager;
using BLM21.Manager;
using BLM21.Renderer;
using BLM21.Visual;
using Firebase.Auth;
using Firebase.Database;
using Firebase.Database.Query;
using Plugin.StoreReview;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeamCard : HLMPage
    {
        /// <summary>
        /// Resolves the team and season for the given uids and then calls DisplayData; in local
        /// mode this happens synchronously, otherwise it happens each time the subscribed database
        /// node emits a Team.
        /// </summary>
        void GetAndDisplayData(string teamUid, string teamSeasonUid)
        {
            // The uids are stored again here so later handlers such as FrameLineup_Focused and
            // OnPropertyChanged see the values that were actually loaded.
            this.teamSeasonUid = teamSeasonUid;
            this.teamUid = teamUid;

            if (Settings.UseLocal)
            {
                // Seasons are sorted before the lookup so GetTeamSeason and any later history
                // views work on an ordered list.
                team = User.GetTeam(teamUid);
                team.SortSeasons();
                teamSeason = team.GetTeamSeason(teamSeasonUid);
            }
            else
            {
                // Any failure while building the subscription is swallowed, so the page then stays
                // without data and hasLoaded stays false.
                try
                {
                    // Signed-out users read under the "~" key, so the query path is always
                    // teams/{user}/{team}.
                    string userUID = AccountPage.isSignedIn() ? AccountPage.currentUser.Uid : "~";
                    var stream = Settings.BreakConnection ?
                            Settings.Database.Child("teams").Child(userUID).Child(teamUid).AsObservable<Team>() :
                            Settings.Database.Child("teams").Child(userUID).Child(teamUid).AsObservable<Team>();
                    // The callback can run once per change of the database node, so the team,
                    // season and display are rebuilt on every update, not only on the first load.
                    stream.Subscribe((dbevent) => {
                        try
                        {
                            // Exceptions inside the callback, such as a null Object when the node
                            // is missing, are swallowed and leave the current display as it is.
                            team = dbevent.Object;
                            team.SortSeasons();
                            teamSeason = team.GetTeamSeason(teamSeasonUid);

                            //Displays notification that the info is new, only if there is info the database
                            if (teamSeason != null)
                            {
                                // The stored viewed flag has three states: null means the season
                                // was never seen, so it is stored as not viewed and
                                // ShowNewIndicators keeps its current value; otherwise the badges
                                // show exactly when the stored flag is false.
                                var temp = Settings.GetTeamSeasonViewedState(teamSeasonUid);
                                if (temp == null)
                                    Settings.SetTeamSeasonViewedState(teamSeasonUid, false);
                                else
                                    ShowNewIndicators = !(bool)Settings.GetTeamSeasonViewedState(teamSeasonUid);
                                
                            }

                            // The top panel is tied to the badge flag, so it is shown only while
                            // the season still counts as new.
                            topNavigationPanel.IsVisible = ShowNewIndicators;

                            // DisplayData and ShowAd both dispatch to the main thread themselves,
                            // so calling them from the database callback thread is allowed.
                            DisplayData();
                            ShowAd();
                        }
                        catch { }
                    });
                }
                catch { }
            }
        }

        /// <summary>
        /// Fills every season-dependent control on the UI thread; when teamSeason is null only
        /// hasLoaded is set, so a page with no season still counts as loaded.
        /// </summary>
        private void DisplayData()
        {
            Dispatcher.BeginInvokeOnMainThread(() =>
            {
                if (teamSeason != null)
                {
                    titleLabel.Text = "HLM21 - " + teamSeason.GetName;
                    lblName.Text = teamSeason.GetName;
                    lblDescription.Text = teamSeason.Description;
                    //DESCRIPTION 
                    var desc = teamSeason.Description.Replace("League", "");
                    // Drops one trailing dash left over after "League" is removed from the
                    // description.
                    if (desc.Length > 0 && desc.Last().Equals('-'))
                    {
                        desc = desc.Remove(desc.Length - 1);
                    }
                    //RECORD
                    var desc2 = "";
                    // The record suffix appears only when the season has playoff games, and it
                    // adds them to regular-season totals: 50-32 with 8 playoff wins and 5 losses
                    // gives " - 58-37 Record.".
                    if (teamSeason.StatsForTeam.Info.PlayoffWins > 0 || teamSeason.StatsForTeam.Info.PlayoffLoss > 0)
                    {
                        desc2 = " - " + (teamSeason.StatsForTeam.Info.Wins + teamSeason.StatsForTeam.Info.PlayoffWins) + "-" + (teamSeason.StatsForTeam.Info.Loss + teamSeason.StatsForTeam.Info.PlayoffLoss) + " Record.";
                    }
                    //ROUND
                    var desc3 = teamSeason.TeamData.Awards.OrderBy(x => !x.Description.Contains("Round"))
                                                           .FirstOrDefault()
                                                           ?.GetShortName == null ? "" : " | " + teamSeason.TeamData.Awards.OrderBy(x => !x.Description.Contains("Round")).FirstOrDefault().GetShortName;
                    //PLAYOFFS NOT MADE
                    if (desc3 == "" && teamSeason.StatsForTeam.Info.PlayoffWins == 0)
                    {
                        desc3 = " | Missed Playoffs";
                    }

                    // The suffixes are appended to the plain description set a few lines earlier,
                    // giving description, then record, then " | " and the round.
                    lblDescription.Text += desc2;
                    lblDescription.Text += desc3;

                    imgCountry.Source = teamSeason.GetCountryFlag;
                    // The team rank is taken as a 0–100 value and scaled to a fraction, so a rank
                    // of 85 fills the picture to 0.85 in the primary color.
                    teamPict.PercentInit(teamSeason.GetTeamRank / 100d, teamSeason.PrimaryColor);

                    // The face image is loaded through the ad renderer's image loader into
                    // imgFace.
                    adRenderer.LoadImageArray(new List<Image> { imgFace }, teamSeason.Face);

                    // Code to add border around team's face picture
                    var c = teamSeason.SecondaryColor;

                    // Create a BoxViewCover
                    var v = new View.BoxViewCover();

                    // Get a reference to this view's margin
                    var margin = v.Margin;

                    // Set border width's (Left, Top, Right, Bottom)
                    v.Margin = new Thickness(3);

                    // Set border color
                    v.Color = c;

                    // Get width and height
                    var Width = (int)imgFace.WidthRequest;
                    // The overlay size is the image request size plus twice the margin the cover
                    // had before its margin was set to 3 above.
                    var Height = (int)imgFace.HeightRequest;

                    // Get overlay width and height based on border width's above
                    var OverlayWidth = Width + ((int)margin.Left * 2);
                    var OverlayHeight = Height + ((int)margin.Top * 2);

                    // Set overlay width and height
                    v.WidthRequest = OverlayWidth;
                    v.HeightRequest = OverlayHeight;

                    // Double check that our view and corresponding image are visible/loaded
                    if(v.IsVisible == true && imgFace.IsVisible == true)
                    {

                        // Make sure that imgFace is on top and displayed
                        imgFace.BringToFront();

                        // Add BoxViewCover (Border) to the Grid directly on top of imgFace
                        gridTopRow.Children.Add(v, 0, 0);
                    }

                    var sTemp = teamSeason.HistoricalTeamPerformance;
                    // Round awards are left out of the awards grid and the rest are ordered by
                    // weight, so the grid lists only titles and honours.
                    var sAwards = teamSeason.TeamData.Awards.Where(x => !x.Description.Contains(" Round")).OrderBy(x => x.GetWeight).ToList();
                    frameRating.BackgroundColor = teamSeason.PrimaryColor;
                    // The team rank is turned into a rating value by AppCulture and shown with a
                    // "Team " prefix.
                    lblRating.Text = "Team " + AppCulture.GetRating(teamSeason.GetTeamRank).ToString();
                    Offense.Percent = teamSeason.GetOffenseUsingGPM / 100;
                    Defense.Percent = teamSeason.GetDefenseUsingPCT / 100;

                    // The count in the header uses the same " Round" filter as the grid; three
                    // such awards give "Awards (3)", none give just "Awards".
                    lblAwards.Text = "Awards" + (teamSeason.Awards.Count(x => !x.Contains(" Round")) == 0 ? "" : " (" + teamSeason.Awards.Count(x => !x.Contains(" Round")) + ")");
                    var counter = 1;
                    // Each award gets one new star row and, for the first six, one new star
                    // column; award 3 lands in column 2, row 1, and award 7 or later goes in
                    // column 0 of the newest row, so award 7 lands in row 6.
                    foreach (var award in sAwards)
                    {
                        var helper = new Label();
                        helper.Text = award.GetDisplayName;
                        helper.FontSize = App.SMALL_SIZE;
                        helper.TextColor = Color.Black;
                        // The bold effect is resolved by name; where no bold font is configured,
                        // FontAttributes.Bold gives the same look.
                        helper.Effects.Add(Effect.Resolve("BBLManager.BoldEffect"));
                        helper.LineBreakMode = LineBreakMode.TailTruncation;
                        helper.HorizontalOptions = LayoutOptions.FillAndExpand;
                        helper.VerticalOptions = LayoutOptions.CenterAndExpand;

                        if (App.FontBold == null)
                            helper.FontAttributes = FontAttributes.Bold;

                        helper.VerticalTextAlignment = TextAlignment.Center;
                        helper.HorizontalTextAlignment = TextAlignment.Center;
                        helper.Padding = new Thickness(5, 5, 5, 5);
                        RowDefinition rowDefinition = new RowDefinition { Height = new GridLength(1, GridUnitType.Star) };
                        ColumnDefinition columnDefinition = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) };
                        gridAward.RowDefinitions.Add(rowDefinition);
                        if (counter <= 6)
                            gridAward.ColumnDefinitions.Add(columnDefinition);
                        gridAward.Children.Add(helper, counter <= 6 ? counter - 1 : 0, counter > 6 ? gridAward.RowDefinitions.Count - 1 : gridAward.RowDefinitions.Count - 2);
                        counter++;
                    }
                }

                // Set after the UI work so OnAppearing skips a second load once this page has been
                // filled.
                hasLoaded = true;
            });
        }

        /// <summary>
        /// The season currently shown; null until loading finishes, and replaced on every database
        /// update.
        /// </summary>
        TeamSeason teamSeason { get; set; }

        /// <summary>
        /// The uid of the team
        /// </summary>
        string teamUid { get; set; }

        /// <summary>
        /// The uid of the teamSeason in the team
        /// </summary>
        string teamSeasonUid { get; set; }

        /// <summary>
        /// False until DisplayData has run once; OnAppearing loads only while it is false.
        /// </summary>
        bool hasLoaded { get; set; }

        /// <summary>
        /// The constructor only stores the uids; loading is deferred to OnAppearing.
        /// </summary>
        public TeamCard(string teamUid, string teamSeasonUid)
        {
            InitializeComponent();

            this.teamUid = teamUid;
            this.teamSeasonUid = teamSeasonUid;
            hasLoaded = false;

            // The Disappearing handler is attached only if the history flag is set when the page
            // is built, and it clears the flag so later pages do not scroll to history.
            if (ShowHistoryOnDelete)
            {
                this.Disappearing += (sender, e) =>
                {
                    if (ShowHistoryOnDelete)
                        ShowHistoryOnDelete = false;
                };
            }
        }

        /// <summary>
        /// Runs on every appearance: loads data once, scrolls to history if requested, starts the
        /// rewarded-ad flow for non-purchasers, then rebuilds the premium or free layout.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            App.HasClose = false;
            // The picker resets run only on the first load, together with the data request.
            if (!hasLoaded)
            {
                GetAndDisplayData(teamUid, teamSeasonUid);

                //This is reseting the values when loaded
                offensePick.SelectedIndex = int.MinValue;
                // Assigning an out-of-range index first makes the following assignments of 0 and 2
                // count as changes even if the pickers already held those values.
                defensePick.SelectedIndex = int.MinValue;

                offensePick.SelectedIndex = 0;
                defensePick.SelectedIndex = 2;
            }

            // Scrolls the history stack so the team-history section sits centered, without
            // animation.
            if (ShowHistoryOnDelete)
                await stkHistory.ScrollToAsync(stkTeamHistory, ScrollToPosition.Center, false);

            Dispatcher.BeginInvokeOnMainThread(async () => {
                if (!Settings.GetIsPurchased)
                {
                    try
                    {
                        await rewardedAd.LoadAd("<ADMOB_REWARDED_AD_UNIT_ID>");

                        // Loops until the ad view's opacity differs from 1 and then shows the ad
                        // through ShowAd.
                        var ready = false;
                        while (ready == false)
                        {
                            if (!(rewardedAd.Opacity == 1))
                            {
                                ready = true;
                                ShowAd();
                            }
                        }
                    }
                    catch { }
                }
            });

            //Not showing roster stats unless the player is payed
            imgRoster.LoadImageArray(new List<Image> { imgImportPlayers }, this.GetType().GetResourceStream(IMPORT_PLANTS_IMG_SOURCE));
            // The import-players prompt is shown only to users who have not purchased.
            lblImportPlayers.IsVisible = frameImportPlayers.IsVisible = !Settings.GetIsPurchased;

            // In the purchased branch the XAML placeholder cards and their titles are removed and
            // five new LineupCards are built from the season's starting lineup.
            if (Settings.GetIsPurchased)
            {
                (positionOne.Parent as Grid)?.Children.Remove(positionOne);
                (positionTwo.Parent as Grid)?.Children.Remove(positionTwo);
                (positionThree.Parent as Grid)?.Children.Remove(positionThree);
                (positionFour.Parent as Grid)?.Children.Remove(positionFour);
                (positionFive.Parent as Grid)?.Children.Remove(positionFive);

                positionLayout.Children.Remove(positionOneTitle);
                positionLayout.Children.Remove(positionTwoTitle);
                positionLayout.Children.Remove(positionThreeTitle);
                positionLayout.Children.Remove(positionFourTitle);
                positionLayout.Children.Remove(positionFiveTitle);

                // The starting lineup is computed on demand when it is missing or empty.
                if (teamSeason.TeamData.StartingLineUp == null || teamSeason.TeamData.StartingLineUp.Count == 0)
                    teamSeason.TeamData.GetStartingLineUp();

                positionOne = new LineupCard(true);
                positionTwo = new LineupCard(true);
                positionThree = new LineupCard(true);
                positionFour = new LineupCard(true);
                positionFive = new LineupCard(true);

                // Each slot takes the first starter whose position text contains the code; because
                // this is a substring test, the "C" search can also match other position strings
                // that contain C.
                var first = teamSeason.TeamData.StartingLineUp.FirstOrDefault(x => x.Current.Position.Contains("C"));
                var second = teamSeason.TeamData.StartingLineUp.FirstOrDefault(x => x.Current.Position.Contains("PF"));
                var third = teamSeason.TeamData.StartingLineUp.FirstOrDefault(x => x.Current.Position.Contains("SF"));
                var forth = teamSeason.TeamData.StartingLineUp.FirstOrDefault(x => x.Current.Position.Contains("SG"));
                var fifth = teamSeason.TeamData.StartingLineUp.FirstOrDefault(x => x.Current.Position.Contains("PG"));

                // Regular-tagged roster players sorted by rating, highest first, fill any slot
                // with no matching starter, so an unfilled center slot gets the best-rated player.
                var listOfPlayers = teamSeason.TeamData.Roster.FilterByTypeTags(new List<string>() { "regular" }, this.RatingType).OrderByDescending(x => x.CurrentRoster.GetRatingInt(this.RatingType)).ToList();

                // The mapping is crossed: positionFive gets the center and positionOne the point
                // guard, with the numbers 5 and 1 passed to match.
                positionFive.Update(this.isFree, first ?? listOfPlayers[0], teamSeason.TeamData, 5, RatingType, Settings.ShowPotentialRating);
                positionTwo.Update(this.isFree, second ?? listOfPlayers[1], teamSeason.TeamData, 2, RatingType, Settings.ShowPotentialRating);
                positionThree.Update(this.isFree, third ?? listOfPlayers[2], teamSeason.TeamData, 3, RatingType, Settings.ShowPotentialRating);
                positionFour.Update(this.isFree, forth ?? listOfPlayers[3], teamSeason.TeamData, 4, RatingType, Settings.ShowPotentialRating);
                positionOne.Update(this.isFree, fifth ?? listOfPlayers[4], teamSeason.TeamData, 1, RatingType, Settings.ShowPotentialRating);
                // Margins are 5 on outer edges and 2.5 on edges facing another card, so gaps
                // between cards add up to 5.
                positionOne.Margin = new Thickness(5, 5, 2.5, 2.5);
                positionTwo.Margin = new Thickness(2.5, 5, 5, 2.5);
                positionThree.Margin = new Thickness(5, 2.5, 2.5, 5);
                positionFour.Margin = new Thickness(2.5, 2.5, 5, 5);
                positionFive.Margin = new Thickness(5, 5, 5, 5);

                // Layout: row 0 holds One, Two and Three in columns 0–2; row 1 holds Four and Five
                // in columns 0–1.
                Grid.SetRow(positionOne, 0);
                Grid.SetRow(positionTwo, 0);
                Grid.SetRow(positionThree, 0);
                Grid.SetRow(positionFour, 1);
                Grid.SetRow(positionFive, 1);
                Grid.SetColumn(positionOne, 0);
                Grid.SetColumn(positionTwo, 1);
                Grid.SetColumn(positionThree, 2);
                Grid.SetColumn(positionFour, 0);
                Grid.SetColumn(positionFive, 1);

                positionLayout.HorizontalOptions = LayoutOptions.Fill;
                positionLayout.VerticalOptions = LayoutOptions.Fill;

                gridLineup.Children.Add(positionOne);
                gridLineup.Children.Add(positionTwo);
                gridLineup.Children.Add(positionThree);
                gridLineup.Children.Add(positionFour);
                gridLineup.Children.Add(positionFive);

                // Draft-pick and award grids are emptied, rows included, before the placeholder
                // label is added.
                gridDraftPicks.Children.Clear();
                gridDraftPicks.RowDefinitions.Clear();

                gridAward.Children.Clear();
                gridAward.RowDefinitions.Clear();

                // Coach and stats sections are shown only when their lists are non-null and
                // non-empty.
                svCoaches.IsVisible = teamSeason.Coaches != null && teamSeason.Coaches.Any();
                svStats.IsVisible = teamSeason.LeadersForTeam != null && teamSeason.LeadersForTeam.Any();

                //filling info here
                foreach (var coach in svCoaches.IsVisible ? teamSeason.Coaches : new List<TeamSeason.CoachName>())
                {
                    var helper = new Label();
                    helper.Text = coach.GetFullName;
                    helper.FontSize = App.SMALL_SIZE;
                    helper.TextColor = Color.Black;
                    helper.Effects.Add(Effect.Resolve("BBLManager.BoldEffect"));
                    helper.LineBreakMode = LineBreakMode.TailTruncation;
                    helper.HorizontalOptions = LayoutOptions.Fill;
                    helper.VerticalOptions = LayoutOptions.Fill;

                    if (App.FontBold == null)
                        helper.FontAttributes = FontAttributes.Bold;

                    helper.VerticalTextAlignment = TextAlignment.Center;
                    helper.HorizontalTextAlignment = TextAlignment.Center;

                    helper.Padding = new Thickness(5, 5, 5, 5);
                    stkCoaches.Children.Add(helper);
                }

                // One shared label serves as the empty-state message for the stats and draft-pick
                // sections below.
                empty = new Label
                {
                    Text = "Unfortunately nothing historic" + teamSeason.Description + ".",
                    FontSize = App.MEDIUM_SIZE,
                    TextColor = Color.Black,
                    LineBreakMode = LineBreakMode.WordWrap,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    MinimumHeightRequest = 0
                };

                // Each round stack is cleared before its single 25×25 image is added, so repeated
                // appearances do not duplicate images.
                stkRoundOne.Children.Clear();
                stkRoundOne.Children.Add(new Image
                {
                    Source = UriImageSource.FromUri(new Uri("https://firebasestorage.googleapis.com/v0/b/sample-project.appspot.com/o/website%2Fdrafts%2Ff72b4c614b15d29d25ab44f0065f0052.png?alt=media&token=<STORAGE_TOKEN>",
                                    UriKind.Absolute)),
                    WidthRequest = 25,
                    HeightRequest = 25,
                    Aspect = Aspect.AspectFit
                });
                stkRoundTwo.Children.Clear();
                stkRoundTwo.Children.Add(new Image
                {
                    Source = UriImageSource.FromUri(new Uri("https://firebasestorage.googleapis.com/v0/b/sample-project.appspot.com/o/website%2Fdrafts%2Ff242ec4e9c9f4ae3a05908698475e483.png?alt=media&token=<STORAGE_TOKEN>",
                                    UriKind.Absolute)),
                    WidthRequest = 25,
                    HeightRequest = 25,
                    Aspect = Aspect.AspectFit
                });

                stkRoundOne2.Children.Clear();
                stkRoundOne2.Children.Add(new Image
                {
                    Source = UriImageSource.FromUri(new Uri("https://firebasestorage.googleapis.com/v0/b/sample-project.appspot.com/o/website%2Fdrafts%2Ff72b4c614b15d29d25ab44f0065f0052.png?alt=media&token=<STORAGE_TOKEN>",
                                    UriKind.Absolute)),
                    WidthRequest = 25,
                    HeightRequest = 25,
                    Aspect = Aspect.AspectFit
                });
                stkRoundTwo2.Children.Clear();
                stkRoundTwo2.Children.Add(new Image
                {
                    Source = UriImageSource.FromUri(new Uri("https://firebasestorage.googleapis.com/v0/b/sample-project.appspot.com/o/website%2Fdrafts%2Ff242ec4e9c9f4ae3a05908698475e483.png?alt=media&token=<STORAGE_TOKEN>",
                                    UriKind.Absolute)),
                    WidthRequest = 25,
                    HeightRequest = 25,
                    Aspect = Aspect.AspectFit
                });

                stkRoundOne3.Children.Clear();
                stkRoundOne3.Children.Add(new Image
                {
                    Source = UriImageSource.FromUri(new Uri("https://firebasestorage.googleapis.com/v0/b/sample-project.appspot.com/o/website%2Fdrafts%2Ff72b4c614b15d29d25ab44f0065f0052.png?alt=media&token=<STORAGE_TOKEN>",
                                    UriKind.Absolute)),
                    WidthRequest = 25,
                    HeightRequest = 25,
                    Aspect = Aspect.AspectFit
                });
                stkRoundTwo3.Children.Clear();
                stkRoundTwo3.Children.Add(new Image
                {
                    Source = UriImageSource.FromUri(new Uri("https://firebasestorage.googleapis.com/v0/b/sample-project.appspot.com/o/website%2Fdrafts%2Ff242ec4e9c9f4ae3a05908698475e483.png?alt=media&token=<STORAGE_TOKEN>",
                                    UriKind.Absolute)),
                    WidthRequest = 25,
                    HeightRequest = 25,
                    Aspect = Aspect.AspectFit
                });

                // Frames are hidden when their scroll sections are hidden, but the empty label is
                // still added to both containers.
                if (!svStats.IsVisible)
                    frameStats.IsVisible = false;
                stkStats.Children.Add(empty);
               
                if (!svPicks.IsVisible)
                    frameDraftPicks.IsVisible = false;
                gridDraftPicks.Children.Add(empty);
            }
            else
            {
                // In the free branch the awards grid holds the placeholder and membership prompts,
                // and both "view more" labels read "Unlock".
                gridAward.Children.Add(empty);
                var lbl = new Label() { Text = "Become a Premium Member to see more!", TextColor = Color.Black, FontSize = App.MEDIUM_SIZE, HorizontalOptions = LayoutOptions.Fill, HorizontalTextAlignment = TextAlignment.Center };
                lbl.Margin = new Thickness(0, 15, 0, 0);
                gridAward.Children.Add(lbl);

                lblViewMoreLineup.Text = "Unlock";

                lblViewMore.Text = "Unlock";

                // The extra prompt is added only for users who are not anonymous.
                if (!Settings.IsAnonymous)
                {
                    gridAward.Children.Add(new Label() { Text = "Members Can Post For All New Seasons For Free!", TextColor = Color.Black, FontSize = App.MEDIUM_SIZE, HorizontalOptions = LayoutOptions.Fill, HorizontalTextAlignment = TextAlignment.Center });
                }

                (positionOne.Parent as Grid)?.Children.Remove(positionOne);
                (positionTwo.Parent as Grid)?.Children.Remove(positionTwo);
                (positionThree.Parent as Grid)?.Children.Remove(positionThree);
                (positionFour.Parent as Grid)?.Children.Remove(positionFour);
                (positionFive.Parent as Grid)?.Children.Remove(positionFive);

                positionLayout.Children.Remove(positionOneTitle);
                positionLayout.Children.Remove(positionTwoTitle);
                positionLayout.Children.Remove(positionThreeTitle);
                positionLayout.Children.Remove(positionFourTitle);
                positionLayout.Children.Remove(positionFiveTitle);
            }
        }

        /// <summary>
        /// For non-purchasers whose ad view opacity is not 1, calls the ad-loaded handler directly
        /// on the main thread, just as the load event would.
        /// </summary>
        private void ShowAd()
        {
            Dispatcher.BeginInvokeOnMainThread(() =>
            {
                if (!Settings.GetIsPurchased)
                {
                    if (!(rewardedAd.Opacity == 1))
                    {
                        AdView_AdLoaded(rewardedAd, new EventArgs());
                    }
                }
            });
        }

        /// <summary>
        /// Shared empty-state label built in OnAppearing for the purchased branch.
        /// </summary>
        private Label empty;


        #region Properties

        /// <summary>
        /// Passed to each LineupCard.Update call.
        /// </summary>
        public bool isFree { get; set; } = true;

        private bool showNewIndicators = false;

        /// <summary>
        /// Raises a property change only when the value really changes, which in turn runs the
        /// viewed-state save and badge updates in OnPropertyChanged.
        /// </summary>
        public bool ShowNewIndicators
        {
            get
            {
                return showNewIndicators;
            }
            set
            {
                if (value != showNewIndicators)
                {
                    showNewIndicators = value;
                    OnPropertyChanged(nameof(ShowNewIndicators));
                }
            }
        }

        #endregion

        /// <summary>
        /// Purchasers open the stats page for the whole team; others are sent to the membership
        /// page.
        /// </summary>
        private void OnStatTap(object sender, EventArgs e)
        {
            if (Settings.GetIsPurchased)
                (Parent as View.AppFlyoutPage)?.GetDetail().Navigation.PushAsync(new TeamCardStat(team));
            else
                (Parent as View.AppFlyoutPage)?.GetDetail().Navigation.PushAsync(new Membership());
        }
        private void OnRosterTap(object sender, EventArgs e)
        {
            if (Settings.GetIsPurchased)
                (Parent as View.AppFlyoutPage)?.GetDetail().Navigation.PushAsync(RosterManager.GET_EXPORT_ROSTER_PAGE(teamSeason));
            else
                (Parent as View.AppFlyoutPage)?.GetDetail().Navigation.PushAsync(new Membership());
        }

        /// <summary>
        /// False only for the first OnPropertyChanged call, letting the settings call tell the
        /// first save apart from later ones.
        /// </summary>
        bool isLoaded = false;
        /// <summary>
        /// Gates the awards badge and the off/def picker badge; when it is true they show in
        /// opposite states of ShowNewIndicators.
        /// </summary>
        bool awardsOff = true;
        /// <summary>
        /// Every property change, including those raised by the framework, first awaits the
        /// viewed-state save with the current uids, season and team, and only then updates badges.
        /// </summary>
        protected async override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            await Settings.UpdateViewedStateAndGlobalValue(teamUid, teamSeasonUid, teamSeason, team, isLoaded);
            isLoaded = true;

            switch (propertyName)
            {
                case nameof(ShowNewIndicators):
                    // The lineup, draft, stats and coaches badges follow ShowNewIndicators
                    // directly, while the awards and picker badges also depend on awardsOff.
                    lblNewLineUpIndicator.IsVisible = ShowNewIndicators;
                    lblNewAwardsIndicator.IsVisible = ShowNewIndicators && awardsOff;
                    pickOffDefIndicator.IsVisible = !ShowNewIndicators && awardsOff;
                    lblNewDraftIndicator.IsVisible = ShowNewIndicators;
                    lblNewStatsIndicator.IsVisible = ShowNewIndicators;

                    lblNewCoachesIndicator.IsVisible = ShowNewIndicators;
                    break;
                default:
                    break;
            }
        }

        #region Click to Update

        /// <summary>
        /// Purchasers get the roster page: locally with the loaded season, remotely with a fresh
        /// copy read from teams/{teamUid}, paired with the page's current team.
        /// </summary>
        private void FrameLineup_Focused(object sender, FocusEventArgs e)
        {
            if (Settings.GetIsPurchased)
            {
                if (Settings.UseLocal)
                {
                    (Parent as AppFlyoutPage)?.GetDetail().Navigation.PushAsync(new TeamCardRoster(team, teamSeason));
                }
                else
                {
                    var stream = Settings.BreakConnection ?
                            Settings.Database.Child("teams").Child(teamUid).AsObservable<Team>() :
                            Settings.Database.Child("teams").Child(teamUid).AsObservable<Team>();
                    // Each emission of this subscription pushes another roster page; failures
                    // inside the callback are swallowed.
                    stream.Subscribe((dbevent) =>
                    {
                        try
                        {
                            var temp = dbevent.Object;
                            temp.SortSeasons();
                            (Parent as AppFlyoutPage)?.GetDetail().Navigation.PushAsync(new TeamCardRoster(team, temp.GetTeamSeason(teamSeasonUid)));
                        }
                        catch { }
                    });
                }
            }
            else
                (Parent as AppFlyoutPage)?.GetDetail().Navigation.PushAsync(new Membership());
        }

        /// <summary>
        /// Opens the draft view for the loaded team with no purchase check.
        /// </summary>
        private void FrameDraftPicks_Focused(object sender, FocusEventArgs e)
        {
            (Parent as AppFlyoutPage)?.GetDetail().Navigation.PushAsync(new TeamCardDraft(team));
        }

        /// <summary>
        /// Opens the team history view for the loaded team with no purchase check.
        /// </summary>
        private void FrameHistory_Focused(object sender, FocusEventArgs e)
        {
            (Parent as AppFlyoutPage)?.GetDetail().Navigation.PushAsync(new TeamCardHistory(team));
        }

        #endregion
    }
}
