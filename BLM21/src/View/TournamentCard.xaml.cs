/*
 * Builds a tournament screen with three switchable pages: home (results, scoring leaders,
 * conference standings, past winners and the user team's players), games grouped by round, and
 * team cards with lineup and stats buttons. The constructor builds every layout once through
 * Constructor, then SetPage shows one of them and SetGameStructure rebuilds the gamepad grid from
 * the list views and cards kept in fields. Advancing a day opens a simulation popup; when it
 * stops, OnSimulationStopped refreshes team ranks, updates existing game cards, appends new ones
 * and rebuilds the home page. Table presses read the tapped rank cell and map it back to a team or
 * player id stored on the list view.
 */
using BasketballLegacyManager.Model;

using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Renderer;
using BLM21.Visual;

using LegacyCore;
using LegacyCore.Model;
using LegacyCore.Utils;

using Rg.Plugins.Popup.Services;

using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace BLM21.View
{
    public partial class TournamentCard : HLMPage
    {
        /// <summary>
        /// The tournament that every page reads from; it is set once in the constructor and never
        /// replaced.
        /// </summary>
        private LegacyTournament Tournament { get; set; }
        /// <summary>
        /// Index of the visible page: 0 home, 1 games, 2 teams. SetPage writes it, and the shoulder
        /// handler and SetGameStructure branch on it.
        /// </summary>
        private int Page { get; set; }
        /// <summary>
        /// Team cards in the order SetTeams built them, by season points at build time;
        /// OnSimulationStopped rewrites their descriptions in place without reordering the cards.
        /// </summary>
        private List<SimpleCardItem> TeamCards { get; set; }
        /// <summary>
        /// Every game card built so far. Its count tells SetGames how many games already have a
        /// card, so later calls only add the newer ones.
        /// </summary>
        private List<GameCard> GameCards { get; set; }
        /// <summary>
        /// One standings table per conference, refilled by each SetHome call and added row by row
        /// to the gamepad grid on the home page.
        /// </summary>
        private List<DataListView> TeamStandingListView { get; set; }
        /// <summary>
        /// Container for the results heading, medal rows and MVP row; it stays hidden until
        /// SetMedals or SetMVP shows it.
        /// </summary>
        private StackLayout ChampionLayout { get; set; }
        /// <summary>
        /// Scoring leaders table assigned by SetPlayerStats; it is not built while the tournament
        /// is in setup, so SetGameStructure checks it for null.
        /// </summary>
        private DataListView StatsListview { get; set; }
        /// <summary>
        /// The user team's player table assigned by SetMyPlayerStats, built under the same status
        /// rule as the leaders table.
        /// </summary>
        private DataListView MyStatsListview { get; set; }
        /// <summary>
        /// Past winners table from SetWinners, or null when the tournament has no recorded winners.
        /// </summary>
        private DataListView Winners { get; set; }
        /// <summary>
        /// Holder whose single child is swapped for the rebuilt Winners table when VIEW MORE or
        /// VIEW LESS is pressed.
        /// </summary>
        private StackLayout WinnersLayout { get; set; }
        private Athlete MVP { get; set; }
        private RoundImage RoundImage { get; set; }

        /// <summary>
        /// page selects the first tab shown, 0 for home, 1 for games or 2 for teams.
        /// </summary>
        public TournamentCard(LegacyTournament tournament, int page = 0) : base(true)
        {
            InitializeComponent();
            Tournament = tournament;

            // The tab order fixes the indexes used by SetGestures and SetPage: 0 Home, 1 Games, 2
            // Teams, 3 Stats.
            bottomNav.AddPages("Home", "Games", "Teams", "Stats");
            Render();
            // The standings list must exist before Constructor runs below, because SetHome clears
            // and fills it.
            TeamStandingListView = new List<DataListView>();
           
            simDay.Text = "ADVANCE DAY";
            // The advance button takes the user team's primary color.
            simDay.BackgroundColor = Controller.GetPrimaryColor(UserTeam);
            simDay.HorizontalOptions = LayoutOptions.FillAndExpand;
            simDay.Clicked += SimDay_Clicked;
          
            // The gamepad handlers are wired before any layout exists; they read Page and the grid
            // only when a button is pressed.
            SetGameController();
            // Both card lists must be created before Constructor, which adds to them through
            // SetTeams and SetGames.
            TeamCards = new List<SimpleCardItem>();
            GameCards = new List<GameCard>();
            Constructor();
            // SetPage comes last: it hides the layouts of the other pages and builds the gamepad
            // grid from the cards and list views Constructor just created.
            SetPage(page);
        }
        /// <summary>
        /// Rebuilds the gamepad navigation grid for the visible page: one row per list view on
        /// home, one row per game card's buttons on games, and one row per team card's buttons on
        /// teams. Selection always resets to the first cell.
        /// </summary>
        private void SetGameStructure()
        {
            // Rows from the previous page are dropped first, so each call starts from an empty
            // grid.
            GameControllerArray.ClearRows();
            // The scroll is not awaited and runs without animation; the grid is rebuilt right
            // after it starts.
            sv.ScrollToAsync(0, 0, false);
            // On home, rows are added in the same top-to-bottom order in which SetHome lays out
            // the tables: leaders, each conference's standings, past winners, then the user team's
            // players.
            if (Page == 0)
            {
                

                if (StatsListview != null)
                {
                    GameControllerArray.AddListview(StatsListview, false);
                    
                }

                foreach (var item in TeamStandingListView)
                {
                    GameControllerArray.AddListview(item, false);
                   
                }

                if (Winners != null)
                {
                    GameControllerArray.AddListview(Winners, false);
                   
                }

                if (MyStatsListview != null)
                {
                    GameControllerArray.AddListview(MyStatsListview, false);
                    
                }

                GameControllerArray.SetActive(0,0);
            }
            else if(Page == 1)
            {
                // Each game card contributes one row made of its own buttons, in the order the
                // cards were created.
                foreach(var item in GameCards)
                {
                    GameControllerArray.AddRow(item.GetButtons().ToList<IGameController>());
                }
                GameControllerArray.SetActive(0, 0);
            }
            else if(Page == 2)
            {
                // Children are walked in layout order and matched by exact type, so a subclass of
                // SimpleCardItem would not become a row.
                foreach (var item in teamsLayout.Children)
                {
                    if (item.GetType() == typeof(SimpleCardItem))
                    {
                        SimpleCardItem sci = (SimpleCardItem)item;
                        
                        List<IGameController> builder = new List<IGameController>();
                        // Assumes the last child of the card's custom layout is the button row
                        // built in SetTeams, which holds only CustomButtons. Any other child there
                        // would make this cast throw.
                        foreach(CustomButton button in ((StackLayout)((Layout<Xamarin.Forms.View>)sci.GetCustomLayout()).Children.Last()).Children)
                        {
                            builder.Add(button);
                        }
                        // Each team card becomes one row holding the LINEUP and STATS buttons
                        // added in SetTeams.
                        GameControllerArray.AddRow(builder);
                    }
                }
                GameControllerArray.SetActive(0, 0);
            }
        }
        private void SetGameController()
        {
            GameControllerArray.ClearRows();

            // Shoulder buttons step through the pages. Stepping right from Teams or left from Home
            // opens the stats screen: id 2 for regular tournaments and 3 for playoffs, matching
            // the Stats tab.
            this.Shoulder = (left) =>
            {
                // The right shoulder moves one page forward and the left shoulder one page back.
                if (!left)
                {
                    if (Page == 0)
                    {
                        SetPage(1);
                    }
                    else if (Page == 1)
                    {
                        SetPage(2);
                    }
                    else if (Page == 2)
                    {
                        if(this.Tournament.Type == TournamentType.Regular)
                        {
                            Controller.Push(new PlayerStats(2), true);
                        }else if(this.Tournament.Type == TournamentType.Playoffs)
                        {
                            Controller.Push(new PlayerStats(3), true);
                        }
                        // The page index is set again after pushing stats, so returning to this
                        // screen keeps the same page.
                        Page = 2;
                    }
                }
                else
                {
                    if (Page == 0)
                    {
                        if (this.Tournament.Type == TournamentType.Regular)
                        {
                            Controller.Push(new PlayerStats(2), true);
                        }
                        else if (this.Tournament.Type == TournamentType.Playoffs)
                        {
                            Controller.Push(new PlayerStats(3), true);
                        }
                        Page = 0;
                    }
                    else if (Page == 1)
                    {
                        SetPage(0);
                    }
                    else if (Page == 2)
                    {
                        SetPage(1);
                    }
                    else if (Page == 3)
                    {
                        SetPage(2);
                    }
                }
            };

            // X triggers the long press action of whichever grid cell is selected.
            this.ButtonX = () =>
            {
                // The selected cell is matched by exact type; any other control type, or a null
                // selection, is ignored.
                var item = GameControllerArray.Get();
                if (item != null && item.GetType() == typeof(GenericGameController))
                {
                    ((GenericGameController)item).OnLongPress.Invoke();
                }else if (item != null && item.GetType() == typeof(RowItem))
                {
                    ((RowItem)item).OnLongClick.Invoke();
                }
            };

            // Only the vertical axis y is used to scroll the page; x is ignored.
            this.LeftThumbStick = (x, y) =>
            {
                LayoutFactory.ScrollViewScroll(this.sv, this.svstk, y);
              
            };

            // Hands the grid the page's own scroll view, the same one SetPage and SetGameStructure
            // reset to the top.
            GameControllerArray.ScrollView = sv;
        }
        #region Setter
        /// <summary>
        /// A tournament still in setup has no games or teams to show, so only the home page is
        /// built and the bottom navigation is hidden.
        /// </summary>
        private void Constructor()
        {
            // The winners table starts collapsed to at most ten seasons.
            SetHome(false);

            if (Tournament.Status != TournamentStatus.Setup)
            {
                // These fill TeamCards and GameCards, which OnSimulationStopped later walks to
                // refresh the cards.
                SetTeams();
                SetGames();

                // All three layouts are shown here; SetPage, which the constructor calls next,
                // hides the two that are not selected.
                gamesLayout.IsVisible = true;
                homeLayout.IsVisible = true;
                teamsLayout.IsVisible = true;
            }
            else
            {
                stkBottom.IsVisible = false;
                bottomNav.IsVisible = false;
            }
        }
        private void SetHome(bool showAll)
        {
            // Clearing both containers lets SetHome run again after a simulated day without
            // duplicating the home page or keeping old standings for the gamepad grid.
            homeLayout.Children.Clear();
            TeamStandingListView.Clear();
            // Advancing a day only makes sense while the tournament is running.
            simDay.IsVisible = (Tournament.Status != TournamentStatus.Setup && Tournament.Status != TournamentStatus.Ended);

            // A fresh results container is created on each call and added at the top of the home
            // page.
            ChampionLayout = new StackLayout();
            ChampionLayout.Spacing = 0;
            ChampionLayout.IsVisible = false;
            ChampionLayout.Orientation = StackOrientation.Vertical;

            Block champion = new Block();
            champion.Text = "Results";
            ChampionLayout.Children.Add(champion);

            homeLayout.Children.Add(ChampionLayout);
            // Medals and MVP are only built for an ended tournament, since SetMedals reads the
            // last entries of the result lists.
            if (Tournament.IsEnded)
            {
                SetMedals();
                SetMVP();
            }


            // During setup this stack stays empty, but its scroll view is still added to the page.
            StackLayout sl = new StackLayout();
            if (Tournament.Status != TournamentStatus.Setup)
            {
                Block leaders = new Block();
                leaders.Text = "Leaders";
                homeLayout.Children.Add(leaders);
                // SetPlayerStats also stores the table in StatsListview, where SetGameStructure
                // finds it.
                sl.Children.Add(SetPlayerStats());
            }
            ScrollView sv = new ScrollView();
            sv.Orientation = ScrollOrientation.Horizontal;
            sv.Content = sl;
            homeLayout.Children.Add(sv);




            // Builds one standings table per conference, using only the teams whose Conference
            // index matches.
            for (int i = 0; i < Tournament.ConferenceCount; i++)
            {
                // ToList runs the filter at once, so the lambda reads i during this iteration. A
                // team whose Conference lies outside 0 to ConferenceCount - 1 appears in no table.
                List<LegacyTeam> teams = Tournament.Teams.Where(x => x.Conference == i).ToList();
                var block = new Block();
                // ConferenceNames needs an entry for every index below ConferenceCount.
                block.Text = Tournament.ConferenceNames[i];
                homeLayout.Children.Add(block);
                sl = new StackLayout();
                DataListView dlv = SetTeamStanding(teams);
                // Kept in TeamStandingListView so SetGameStructure can add each table as a gamepad
                // row.
                TeamStandingListView.Add(dlv);
                sl.Children.Add(dlv);
                sv = new ScrollView();
                sv.Orientation = ScrollOrientation.Horizontal;
                sv.Content = sl;
                homeLayout.Children.Add(sv);


            }

            homeLayout.Children.Add(new Block());
            // showAll comes from the caller; Constructor and OnSimulationStopped both pass false,
            // so the table starts collapsed after each rebuild.
            SetWinners(showAll);

            if (Winners != null)
            {
                // WinnersLayout is kept in a field so the press handler below can replace its
                // child with the rebuilt table.
                WinnersLayout = new StackLayout();
                WinnersLayout.Children.Add(Winners);
                sv = new ScrollView();
                sv.Orientation = ScrollOrientation.Horizontal;
                sv.Content = WinnersLayout;
                homeLayout.Children.Add(sv);
                Label viewMore = new Label();
                viewMore.Text = "VIEW MORE";
                viewMore.FontAttributes = FontAttributes.Bold;
                viewMore.FontSize = Theme.TextSize;
                viewMore.TextColor = Controller.GetPrimaryColor(UserTeam);
                viewMore.HorizontalOptions = LayoutOptions.FillAndExpand;
                viewMore.HorizontalTextAlignment = TextAlignment.End;
                LayoutFactory.SetPress(viewMore, () =>
                {
                    // The label text is the only toggle state: "VIEW MORE" means the list is
                    // collapsed and should now expand.
                    bool expand = (viewMore.Text == "VIEW MORE");
                    // SetWinners replaces the Winners field, so the old table is removed from the
                    // holder and the new one put in its place.
                    SetWinners(expand);
                    WinnersLayout.Children.Clear();
                    WinnersLayout.Children.Add(Winners);
                    // The label flips only after the table has been swapped, so the next press
                    // does the opposite.
                    viewMore.Text = (viewMore.Text == "VIEW MORE")
                    ? "VIEW LESS"
                    : "VIEW MORE";
                    
                });
                // The same ScrollView was already added above, so it is added to homeLayout a
                // second time here.
                homeLayout.Children.Add(sv);
                // With ten or fewer winners the collapsed table already lists every season, so no
                // toggle is shown.
                if (Tournament.Winner.Count > 10)
                {
                    homeLayout.Children.Add(viewMore);
                }
            }

            ScrollView svmy = new ScrollView();
            svmy.Orientation = ScrollOrientation.Horizontal;
            StackLayout sm = new StackLayout();
            if (Tournament.Status != TournamentStatus.Setup)
            {
                Block myTeam = new Block();
                // The user team's section is headed by its city name.
                myTeam.Text = UserTeam.CityName;
                homeLayout.Children.Add(myTeam);
                // SetMyPlayerStats also stores this table in MyStatsListview, so mySl and the
                // field are the same object.
                var mySl = SetMyPlayerStats();
                sm.Children.Add(mySl);
                // When the user's team has no players in this tournament, the header and the empty
                // list are hidden rather than removed.
                if(mySl.Items.Count == 0)
                {
                    myTeam.IsVisible = false;
                    MyStatsListview.IsVisible = false;
                }
            }
            svmy.Content = sm;
            // The scroll view is added even during setup, when its stack is empty.
            homeLayout.Children.Add(svmy);

            homeLayout.Children.Add(new Block());
        }
        private void SetMedals()
        {
            // Shows the results container built by SetHome. Last takes the most recent entry of
            // each list and throws if that list is empty.
            ChampionLayout.IsVisible = true;
            // The numbers 1, 2 and 3 select the placement text in GetMedalLayout.
            ChampionLayout.Children.Add(GetMedalLayout(Tournament.Winner.Last(), 1));
            ChampionLayout.Children.Add(GetMedalLayout(Tournament.Looser.Last(), 2));
            // Bronze is only read in medal tournaments; otherwise only winner and finalist are
            // shown.
            if(Tournament.HasMedal)
                ChampionLayout.Children.Add(GetMedalLayout(Tournament.Bronze.Last(), 3));
        }
        private void SetMVP()
        {
            ChampionLayout.IsVisible = true;
            ChampionLayout.Children.Add(new Block());
            // Tournament.MVP must be set here, because GetMVPLayout reads its nationality.
            ChampionLayout.Children.Add(GetMVPLayout(Tournament.MVP));
        }
        /// <summary>
        /// Builds one results row: a 50 by 50 team logo beside the city name and a placement label,
        /// followed by a one-unit separator line. result 1 is first place, 2 second, and any other
        /// value third.
        /// </summary>
        private StackLayout GetMedalLayout(LegacyTeam team, int result)
        {
            StackLayout mainLayout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Controller.Theme.ItemColor
            };
            mainLayout.Spacing = 0;

            StackLayout main = new StackLayout();
            main.Orientation = StackOrientation.Horizontal;
            main.Margin = new Thickness(5);
            main.Spacing = 10;
            

            RoundImage ri = new RoundImage();
            ri.Source = Controller.GetTeamLogo(team, ImageSize.Medium, false);
            ri.BackgroundColor = Controller.GetPrimaryColor(team);
            ri.HeightRequest = 50;
            ri.WidthRequest = 50;
            ri.ClearColor();
            ri.VerticalOptions = LayoutOptions.StartAndExpand;
            ri.HorizontalOptions = LayoutOptions.Fill;

            StackLayout textLayout = new StackLayout();
            textLayout.Orientation = StackOrientation.Vertical;
            textLayout.Spacing = 5;
                
            main.Children.Add(ri);
            main.Children.Add(textLayout);

            Label teamText = new Label();
            teamText.FontSize = 18;
            teamText.FontAttributes = FontAttributes.Bold;
            teamText.TextColor = Theme.MainTextColor;
            teamText.Text = team.City;

            // For example, result 2 reads Silver Medal in a medal tournament and Finalist
            // otherwise; third place in a tournament without medals gets an empty label.
            string additional = "";
            if(result == 1)
            {
                additional = Tournament.HasMedal ? "Gold Medal" : "Champion";
            }
            else if(result == 2)
            {
                additional = Tournament.HasMedal ? "Silver Medal" : "Finalist";
            }
            else
            {
                additional = Tournament.HasMedal ? "Bronze Medal" : "";
            }
            Label medalText = new Label();
            medalText.FontSize = 13;
            medalText.TextColor = Theme.LightTextColor;
            medalText.Text = additional;

            textLayout.Children.Add(teamText);
            textLayout.Children.Add(medalText);

            StackLayout separator = new StackLayout();
            separator.BackgroundColor = Theme.SeparatorColor;
            separator.HeightRequest = 1;
            

            mainLayout.Children.Add(main);
            mainLayout.Children.Add(separator);
            return mainLayout;
        }
        /// <summary>
        /// Same row layout as GetMedalLayout, but the round image shows the player through
        /// SetPlayer and the text is the player's first and last name.
        /// </summary>
        private StackLayout GetMVPLayout(Athlete p)
        {
            StackLayout mainLayout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Controller.Theme.ItemColor
            };
            mainLayout.Spacing = 0;

            StackLayout main = new StackLayout();
            main.Orientation = StackOrientation.Horizontal;
            main.Margin = new Thickness(5);
            main.Spacing = 10;

             // The player and the image are kept so OnAppearing can set the picture again when the
             // page comes back into view.
             MVP = p;
            RoundImage = new RoundImage();
            RoundImage.HeightRequest = 50;
            RoundImage.WidthRequest = 50;
            RoundImage.VerticalOptions = LayoutOptions.StartAndExpand;
            RoundImage.HorizontalOptions = LayoutOptions.Fill;
            RoundImage.SetPlayer(MVP, MVP.Nationality);
            StackLayout textLayout = new StackLayout();
            textLayout.Orientation = StackOrientation.Vertical;
            textLayout.Spacing = 5;

            main.Children.Add(RoundImage);
            main.Children.Add(textLayout);

            Label teamText = new Label();
            teamText.FontSize = 18;
            teamText.FontAttributes = FontAttributes.Bold;
            teamText.TextColor = Theme.MainTextColor;
            teamText.Text = p.FirstName + " " + p.LastName;


            Label medalText = new Label();
            medalText.FontSize = 13;
            medalText.TextColor = Theme.LightTextColor;
            medalText.Text = "Most Valuable Player";

            textLayout.Children.Add(teamText);
            textLayout.Children.Add(medalText);

            StackLayout separator = new StackLayout();
            separator.BackgroundColor = Theme.SeparatorColor;
            separator.HeightRequest = 1;


            mainLayout.Children.Add(main);
            mainLayout.Children.Add(separator);
            return mainLayout;
        }
        private void SetGames()
        {
            // Sorted by date descending so the newest games come first; SetGames relies on this
            // order to find the games that have no card yet.
            var games = Tournament.Games.ToList().OrderByDescending(x => x.Date).ToList().ToList();
            // t is the number of cards from earlier calls; it is zero on the first call from
            // Constructor.
            int t = GameCards.Count;
            for (int i = 0; i < Tournament.Games.Count; i++)
            {
                var game = games[i];
                // Games are walked newest first and only the first (Games.Count - t) are turned
                // into cards, where t is the number of cards already built. With 12 games and 9
                // existing cards, only the three newest are added, so a second call after a
                // simulated day appends just the new games.
                if (Tournament.Games.Count - i > t)
                {
                    GameCard gc = new GameCard(game, Tournament);
                    GameCards.Add(gc);
                    // The round name picks the section, and a section becomes visible when it
                    // receives its first card.
                    if (game.GameDescription == "Preliminary Rounds")
                    {
                        stkPreliminary.IsVisible = true;
                        stkPreliminary.Children.Add(gc);
                    }
                    else if (game.GameDescription == "Quarterfinals")
                    {
                        stkElimination.IsVisible = true;
                        // Quarterfinals and semifinals share the elimination section, which is
                        // shown once either of them gets a card.
                        stkQuarterFinals.Children.Add(gc);
                    }
                    else if (game.GameDescription == "Semifinals")
                    {
                        stkElimination.IsVisible = true;
                        stkSemiFinals.Children.Add(gc);
                    }  
                    else if(game.GameDescription == "Relegation")
                    {
                        stkRelegation.IsVisible = true;
                        stkRelegation.Children.Add(gc);
                    }
                    else if (game.GameDescription == "Gold Medal Game" || game.GameDescription == "Bronze Medal Game" || game.GameDescription == "Finals")
                    {
                        stkFinals.IsVisible = true;
                        if (game.GameDescription == "Gold Medal Game")
                        {
                            // Index 0 of stkFinals is the "Final Rounds" block, so inserting at 1
                            // keeps the gold medal game directly under the heading, above bronze
                            // or other final games.
                            stkFinals.Children.Insert(1, gc);
                        }
                        else
                        {
                            // Bronze medal and Finals cards go after any cards already in the
                            // finals section.
                            stkFinals.Children.Add(gc);
                        }
                    }
                }
            }

            
            
        }
        private void SetTeams()
        {
            teamsLayout.Children.Clear();
            int index = 1;
            // Teams are ordered descending by season points and the position in that order is shown
            // as the world rank, starting at 1.
            foreach (var team in Tournament.Teams.OrderByDescending(x => x.GetSeasonPoints()))
            {
                SimpleCardItem sci = new SimpleCardItem();
                    
                // The card title is the team's city, which OnSimulationStopped later matches to
                // find the team again. For example, the second team in this order shows World
                // Rank: 2 followed by the suffix from GetFullIntSuffix.
                sci.Build(team.City, team.GetStats(Tournament.StatType, SportLeague.Instance.Year).GetString()
                    + " | World Rank: " + index + Controller.GetFullIntSuffix(index));
                sci.SetHeaderImage(Controller.GetTeamLogo(team, ImageSize.Small, false));
                // holder gets the rating circles first and the button row last; SetGameStructure
                // reads Children.Last() as that button row.
                StackLayout holder = new StackLayout();
                holder.Orientation = StackOrientation.Vertical;
                StackLayout padder = new StackLayout();
                padder.Padding = new Thickness(0, 10);
                padder.Orientation = StackOrientation.Horizontal;
                CustomButton button = new CustomButton();
                button.BackgroundColor = Theme.DrawerSelectedColor;
                button.TextColor = Color.White;
                button.Text = "LINEUP";
                // team is the foreach variable, which C# scopes to each iteration, so every button
                // opens the lineup of its own team.
                button.OnClick = () =>
                {
                    // The lineup screen is opened with the NBA league for regular tournaments and
                    // EL for all others.
                    Controller.Push(new Lineup(team, Tournament.Teams, (Tournament.Type == TournamentType.Regular) ? LeagueId.NBA : LeagueId.EL), true);
                };
                button.Build();

                CustomButton button2 = new CustomButton();
                button2.BackgroundColor = Theme.DrawerSelectedColor;
                button2.TextColor = Color.White;
                button2.Text = "STATS";
                button2.OnClick = () =>
                {
                    // No screen is pushed for tournament types other than Regular and Playoffs.
                    if (this.Tournament.Type == TournamentType.Regular)
                    {
                        Controller.Push(new PlayerStats(2, team), true);
                    }
                    else if (this.Tournament.Type == TournamentType.Playoffs)
                    {
                        Controller.Push(new PlayerStats(3, team), true);
                    }
                };
                button2.Build();

                padder.Children.Add(button);
                padder.Children.Add(button2);

                holder.Children.Add(GetOverallLayout(team));

                holder.Children.Add(padder);

                sci.SetCustomLayout(holder);

                TeamCards.Add(sci);
                teamsLayout.Children.Add(sci);

                index = index + 1;
            }
        }
        #endregion
        #region Visual
        /// <summary>
        /// Shows the layout for page 0, 1 or 2, marks the matching tab and resets the scroll. Any
        /// other value only updates Page and rebuilds the grid, leaving visibility as it was.
        /// </summary>
        private void SetPage(int page)
        {
            Page = page;
            sv.ScrollToAsync(0, 0, false);
            if (Page == 0)
            {
                bottomNav.SetActive(0);
                // The advance button appears on the home page only, and there only while the
                // tournament is neither in setup nor ended.
                simDay.IsVisible = (Tournament.Status != TournamentStatus.Setup && Tournament.Status != TournamentStatus.Ended);
                teamsLayout.IsVisible = false;
                // The teams heading is shown together with the team cards and hidden on the other
                // pages.
                blockTeams.IsVisible = false;
                gamesLayout.IsVisible = false;
                homeLayout.IsVisible = true;
            }
            else if (Page == 1)
            {
                bottomNav.SetActive(1);
                simDay.IsVisible = false;
                teamsLayout.IsVisible = false;
                blockTeams.IsVisible = false;
                gamesLayout.IsVisible = true;
                homeLayout.IsVisible = false;
            }
            else if (Page == 2)
            {
                bottomNav.SetActive(2);
                simDay.IsVisible = false;
                teamsLayout.IsVisible = true;
                blockTeams.IsVisible = true;
                gamesLayout.IsVisible = false;
                homeLayout.IsVisible = false;
            }
            // The grid is rebuilt after visibility is set, so gamepad rows follow the page just
            // shown.
            SetGameStructure();
        }
        /// <summary>
        /// Opens the day simulation as a popup. Only the stop callback does work here; the other
        /// callbacks passed are empty or null.
        /// </summary>
        private async void SimDay_Clicked(object sender, EventArgs e)
        {

            // Opens the simulation sheet for the day after today. First throws if no day with that
            // id exists in DayList.
            SimulationBottomSheet sbs = new SimulationBottomSheet(SportLeague.Instance.DayManager.DayList.First(x => x.Id == SportLeague.Instance.Today.Id + 1),
                () => { },
                (b) => { },
                null, null, null, OnSimulationStopped, null, true);

            // The page refresh happens later through OnSimulationStopped, not after this await.
            await PopupNavigation.Instance.PushAsync(sbs.BuildDefault());
        }

        private void OnSimulationStopped()
        {
            // Runs on the UI thread because the simulation's stop callback may arrive on a worker
            // thread, and the views below must be touched on the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Teams are ranked again by season points, the same order SetTeams used for World
                // Rank.
                List<LegacyTeam> ranked = Tournament.Teams.OrderByDescending(x => x.GetSeasonPoints()).ToList();
                for (int i = 0; i < TeamCards.Count; i++)
                {
                    // Each card keeps the team it was built for (its title is the team's city) and
                    // shows that team's record and its new rank by season points.
                    LegacyTeam team = ranked.First(x => x.City == TeamCards[i].Title);
                    // IndexOf is zero-based, so a team third in ranked shows 2 + 1 = 3 with its
                    // suffix.
                    TeamCards[i].SetDescription(team.Stats.GetString() + " | World Rank: " + (ranked.IndexOf(team) + 1) + Controller.GetFullIntSuffix(ranked.IndexOf(team) + 1));
                }
               
                for (int j = 0; j < GameCards.Count; j++)
                {
                    // Existing cards are refreshed in place before any new cards are built.
                    GameCards[j].Update();
                }
               
                // This must run after the existing cards are updated, because it only appends
                // cards for games added since the last build.
                SetGames();
              
                // SetHome rebuilds the home page, and its standings list views, from scratch.
                SetHome(false);
            });

        }
        public override void SetColors()
        {
            this.xLayout.BackgroundColor = Theme.ContentColor;
            this.stkBottom.BackgroundColor = Theme.ItemColor;
           
        }
        public override void SetText()
        {
            // The page title is the tournament name, which is also passed to Controller.SetTitle.
            this.Title = Tournament.Name;
            Controller.SetTitle(this.Title);
        }
        public override void SetImages()
        {

        }
        public override void SetGestures()
        {
            // Tabs 0 to 2 switch pages in place; tab 3 pushes the stats screen instead, with id 2
            // for regular and 3 for playoff tournaments, as the shoulder buttons do.
            bottomNav.SetOnClick(0, () =>
            {
                SetPage(0);
            });
            bottomNav.SetOnClick(1, () =>
            {
                SetPage(1);
            });
            bottomNav.SetOnClick(2, () =>
            {
                SetPage(2);
            });
            bottomNav.SetOnClick(3, () =>
            {
                if(this.Tournament.Type == TournamentType.Regular)
                {
                    Controller.Push(new PlayerStats(2), true);
                }else if(this.Tournament.Type == TournamentType.Playoffs)
                {
                    Controller.Push(new PlayerStats(3), true);
                }
            }, false);
            
        }
        public override void SetToolbar()
        {
           
        }
        #endregion
        #region Override
        #region Layout
        /// <summary>
        /// Two circular gauges for offense and defense. The cast to float keeps the division from
        /// truncating: a rating of 85 gives 0.85, where integer division would give 0.
        /// </summary>
        private StackLayout GetOverallLayout(LegacyTeam team)
        {
            StackLayout overallLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal
            };

            CircularProgressBar cpb = new CircularProgressBar();
            cpb.Text = "OFF";
            cpb.HorizontalOptions = LayoutOptions.FillAndExpand;
            cpb.VerticalOptions = LayoutOptions.FillAndExpand;
            // Ratings are treated as 0–100 and scaled to the 0–1 range the progress bar expects.
            // Index 0 is offense and index 1 is defense, matching the labels.
            cpb.Percent = ((float)team.GetRating(0) / 100);
            cpb.Number = team.GetFormattedRating(0);

            CircularProgressBar cpb2 = new CircularProgressBar();
            cpb2.Text = "DEF";
            cpb2.HorizontalOptions = LayoutOptions.FillAndExpand;
            cpb2.VerticalOptions = LayoutOptions.FillAndExpand;
            cpb2.Percent = ((float)team.GetRating(1) / 100);
            cpb2.Number = team.GetFormattedRating(1);
            
            overallLayout.Children.Add(cpb);
            overallLayout.Children.Add(cpb2);

            return overallLayout;
        }
        #endregion
        #region ListView
        /// <summary>
        /// Builds one standings table from the given teams. stats, images and id are parallel
        /// lists: row i holds the text cells, image cells and team id of the team ranked i + 1, so
        /// GetId(row) later maps a row back to its team.
        /// </summary>
        public DataListView SetTeamStanding(List<LegacyTeam> teams)
        {
            List<string[]> stats = new List<string[]>();
            List<string[]> images = new List<string[]>();
            List<int> id = new List<int>();
            // Standing order is by points descending, and the rank column is the position in that
            // order; TeamListViewPress relies on that rank to find the row.
            List<LegacyTeam> orderedTeams = teams.OrderByDescending(x => x.Stats.Points).ToList();
            DataListView teamListview = null;
            for (int i = 0; i < orderedTeams.Count(); i++)
            {
               
                LegacyTeam team = orderedTeams[i];

                // The games, wins and losses shown come from the tournament's stat type for the
                // current league year.
                TeamStats ts = team.GetStats(Tournament.StatType, SportLeague.Instance.Year) as TeamStats;
               
                stats.Add(new string[] {
                            (i + 1).ToString(),
                            team.ShortCity,
                            ts.GamePlayed.ToString(),
                            ts.Win.ToString(),
                            ts.Loss.ToString(),
                        });
                // Only the TEAM column carries an image, the team logo; empty strings leave the
                // other cells without one.
                images.Add(new string[] {
                            "",
                            Controller.GetTeamLogo(team, ImageSize.Small),
                            "",
                            "",
                            "",

                        });
                id.Add(team.Id);


            }
            // Header, widths, descriptions and alignments each list five entries, one per column
            // of a stats row.
            string[] header = { "#", "TEAM", "GP", "W", "L" };
            teamListview = new DataListView(stats, header, Theme.RowColor, Theme.AlternateRowColor);
            teamListview.Width = new int[]
            {
                        Controller.GetListWidth(ListWidth.DoubleStat),
                        Controller.GetListWidth(ListWidth.Name),
                        Controller.GetListWidth(ListWidth.DoubleStat),
                        Controller.GetListWidth(ListWidth.DoubleStat),
                        Controller.GetListWidth(ListWidth.DoubleStat)

            };
            teamListview.AddImages(images);
            teamListview.SetId(id);
            teamListview.SetInformations(new List<string> {
                "Rank",
                "Team",
                "Games played",
                "Wins",
                "Losses"
            });
            teamListview.HeaderBackgroundColor = Controller.GetSecondaryColor(SportLeague.Instance.ActiveTeam);
            teamListview.HeaderTextColor = Color.White;
            // Press and long press both open the lineup; the lambdas read teamListview, which is
            // assigned before either can run.
            teamListview.LongPress = (o) =>
            {
                TeamListViewPress(o, teamListview);
            };
            teamListview.Press = (o) =>
            {
                TeamListViewPress(o, teamListview);
            };
            teamListview.SetIsBounceEnabled(false);

            teamListview.TextAlignment = new TextAlignment[]
            {
                        TextAlignment.Center,
                        TextAlignment.Start,
                        TextAlignment.Center,
                        TextAlignment.Center,
                        TextAlignment.Center
            };
            teamListview.Build();
            return teamListview;
        }
        /// <summary>
        /// Presses are ignored while the tournament is in setup.
        /// </summary>
        private void TeamListViewPress(object o, DataListView list)
        {
            int row;
            if (Tournament.Status != TournamentStatus.Setup)
            {
                // The first column holds the 1-based rank, so subtracting 1 gives the row index
                // used to look up the team id.
                row = Convert.ToInt32(((IOnClick)o).Text) - 1;

                // For example, tapping rank 3 gives row 2, GetId(2) gives that team's id, and
                // First finds the matching team in the tournament.
                Controller.Push(new Lineup(
                    (Tournament.Teams.First(x => x.Id == list.GetId(row))),
                    Tournament.Teams, 
                    (Tournament.Type == TournamentType.Regular) ? LeagueId.NBA : LeagueId.EL), true);
            }
            
        }
        /// <summary>
        /// Builds the past winners table into the Winners field, with year, gold, silver and bronze
        /// columns in medal tournaments and year, winner and finalist otherwise. With no winners it
        /// sets Winners to null, and SetHome then adds no table.
        /// </summary>
        public void SetWinners(bool showAll)
        {
            if (Tournament.Winner.Count > 0)
            {
                List<string[]> stats = new List<string[]>();
                List<string[]> images = new List<string[]>();

                // By default at most 10 seasons are listed; showAll lists every winner. The VIEW
                // MORE label only appears when there are more than 10.
                int count = showAll
                    ? Tournament.Winner.Count()
                    : Math.Min(Tournament.Winner.Count(), 10);
                // For example, with 12 winners and showAll false, count is 10 and the rows read
                // indices 11 down to 2.
                if (Tournament.HasMedal)
                {
                    for (int i = 0; i < count; i++)
                    {
                        // Winner, Looser and Bronze are read from the end, so row i shows the
                        // entry i places from the latest, labelled StartDate.Year - i. With 3
                        // winners and a start year of 2021, row 0 reads index 2 as 2021 and row 2
                        // reads index 0 as 2019. Looser and Bronze must be at least as long as
                        // Winner.
                        int realCount = Tournament.Winner.Count() - 1 - i;

                        stats.Add(new string[] {
                            " " + (Tournament.StartDate.Year - i).ToString(),
                            Tournament.Winner[realCount].ShortCity,
                            Tournament.Looser[realCount].ShortCity,
                            Tournament.Bronze[realCount].ShortCity,
                        });

                        // The year cell has no image; each team cell shows that team's logo.
                        images.Add(new string[] {
                            "",
                            Controller.GetTeamLogo(Tournament.Winner[realCount], ImageSize.Small),
                            Controller.GetTeamLogo(Tournament.Looser[realCount], ImageSize.Small),
                            Controller.GetTeamLogo(Tournament.Bronze[realCount], ImageSize.Small),

                        });
                    }
                    string[] header = { "YEAR", "GOLD", "SILVER", "BRONZE" };
                    Winners = new DataListView(stats, header, Theme.RowColor, Theme.AlternateRowColor);
                    Winners.Width = new int[]
                    {
                        Controller.GetListWidth(ListWidth.Contract),
                        Controller.GetListWidth(ListWidth.Contract),
                        Controller.GetListWidth(ListWidth.Contract),
                        Controller.GetListWidth(ListWidth.Contract)
                    };
                    Winners.AddImages(images);
                    Winners.HeaderBackgroundColor = Controller.GetSecondaryColor(SportLeague.Instance.ActiveTeam);
                    Winners.HeaderTextColor = Color.White;
                    // InputTransparent keeps the table from taking touches, and no Press handler
                    // is set on it.
                    Winners.InputTransparent = true;
                    Winners.SetIsBounceEnabled(false);
                    Winners.TextAlignment = new TextAlignment[]
                    {
                        TextAlignment.Start,
                        TextAlignment.Start,
                        TextAlignment.Start,
                        TextAlignment.Start
                    };

                    Winners.Build();
                }
                else
                {
                    // Same row mapping as the medal branch, without the Bronze column.
                    for (int i = 0; i < count; i++)
                    {
                        int realCount = Tournament.Winner.Count() - 1 - i;
                        
                        stats.Add(new string[] {
                            " " + (Tournament.StartDate.Year - i).ToString(),
                            Tournament.Winner[realCount].ShortCity,
                            Tournament.Looser[realCount].ShortCity,
                        });
                        images.Add(new string[] {
                            "",
                            Controller.GetTeamLogo(Tournament.Winner[realCount], ImageSize.Small),
                            Controller.GetTeamLogo(Tournament.Looser[realCount], ImageSize.Small),
                        });
                    }
                    string[] header = { "YEAR", "WINNER", "FINALIST"};
                    Winners = new DataListView(stats, header, Theme.RowColor, Theme.AlternateRowColor);
                    Winners.Width = new int[]
                    {
                        Controller.GetListWidth(ListWidth.Contract),
                        Controller.GetListWidth(ListWidth.Contract),
                        Controller.GetListWidth(ListWidth.Contract)
                    };
                    Winners.AddImages(images);
                    Winners.HeaderBackgroundColor = Controller.GetSecondaryColor(SportLeague.Instance.ActiveTeam);
                    Winners.HeaderTextColor = Color.White;
                    Winners.SetIsBounceEnabled(false);
                    Winners.InputTransparent = true;
                    Winners.TextAlignment = new TextAlignment[]
                    {
                        TextAlignment.Start,
                        TextAlignment.Start,
                        TextAlignment.Start
                    };

                    Winners.Build();
                }
            }
            else
            {
                Winners = null;
            }
        }
        /// <summary>
        /// Fills StatsListview with the top scorers and returns it. Each row is rank and short name
        /// followed by the LayoutFactory stat columns; header, widths, descriptions and alignments
        /// are built the same way, two fixed entries plus the LayoutFactory arrays, so their
        /// lengths line up.
        /// </summary>
        public DataListView SetPlayerStats()
        {
            List<string[]> stats = new List<string[]>();
            // Leaders are the top five players by points across the whole tournament.
            List<Athlete> athletes = Tournament.GetPlayers().OrderByDescending(x => x.GetStats(Tournament.StatType, Tournament.LeagueId).Points).Take(5).ToList();

            List<string[]> images = new List<string[]>();
            List<int> id = new List<int>();
            // Fewer than five rows appear when the tournament has fewer than five players.
            for (int i = 0; i < athletes.Count; i++)
            {
                Athlete p = athletes[i];
                BasketballLegacyManager.Model.PlayerStats playerStats = p.GetStats(Tournament.StatType, Tournament.LeagueId) as BasketballLegacyManager.Model.PlayerStats;
                stats.Add(LayoutFactory.AddRange(
                    new string[]
                    {
                            (i + 1).ToString(),
                            p.ShortName
                    }, LayoutFactory.GetPlayerStatsStats(
                        playerStats, true)));
                
                id.Add(p.Id);
                // The flag sits in the NAME column; the rank cell has no image.
                images.Add(LayoutFactory.AddRange(new string[]
                {
                    "",
                    Controller.GetFlag(p.Nationality, ImageSize.Small)

                }, LayoutFactory.GetPlayerStatsImages()));

            }
            string[] header = LayoutFactory.AddRange(new string[] { "#", "NAME" }, LayoutFactory.GetPlayerStatsHeader());
            StatsListview = new DataListView(stats, header, Theme.RowColor, Theme.AlternateRowColor);
            StatsListview.Width = LayoutFactory.AddRange(new int[]
            {
                Controller.GetListWidth(ListWidth.DoubleStat),
                Controller.GetListWidth(ListWidth.Name)
            }, LayoutFactory.GetPlayerStatsWidth());
            StatsListview.HeaderBackgroundColor = Controller.GetSecondaryColor(SportLeague.Instance.ActiveTeam);
            StatsListview.SetInformations(LayoutFactory.AddRange(new string[]
            {
                "Rank",
                "Name"
            }, LayoutFactory.GetPlayerStatsAbbreviations()));
            StatsListview.HeaderTextColor = Color.White;
            StatsListview.SetId(id);

            StatsListview.AddImages(images);
            StatsListview.SetIsBounceEnabled(false);
            StatsListview.TextAlignment = LayoutFactory.AddRange(new TextAlignment[]
            {
                        TextAlignment.Center,
                        TextAlignment.Start
            }, LayoutFactory.GetPlayerStatsTextAlignment());
            // Tap and long press lead to the same player screen.
            StatsListview.Press = ListView_ItemTapped;
            StatsListview.LongPress = PlayerLongPress;
            StatsListview.Build();
            return StatsListview;
        }
        /// <summary>
        /// Same table as SetPlayerStats, but only for players whose TeamId is the user team's and
        /// with no cap of five; ranks start again at 1 within the team, and the table is stored in
        /// MyStatsListview.
        /// </summary>
        public DataListView SetMyPlayerStats()
        {
            List<string[]> stats = new List<string[]>();
            List<Athlete> athletes = Tournament.GetPlayers().Where(x => x.TeamId == UserTeam.Id).OrderByDescending(x => x.GetStats(Tournament.StatType, Tournament.LeagueId).Points).ToList();

            List<string[]> images = new List<string[]>();
            List<int> id = new List<int>();
            for (int i = 0; i < athletes.Count; i++)
            {
                Athlete p = athletes[i];
                BasketballLegacyManager.Model.PlayerStats playerStats = p.GetStats(Tournament.StatType, Tournament.LeagueId) as BasketballLegacyManager.Model.PlayerStats;
                stats.Add(LayoutFactory.AddRange(
                    new string[]
                    {
                            (i + 1).ToString(),
                            p.ShortName
                    }, LayoutFactory.GetPlayerStatsStats(
                        playerStats, true)));

                id.Add(p.Id);
                images.Add(LayoutFactory.AddRange(new string[]
                {
                    "",
                    Controller.GetFlag(p.Nationality, ImageSize.Small)

                }, LayoutFactory.GetPlayerStatsImages()));

            }
            string[] header = LayoutFactory.AddRange(new string[] { "#", "NAME" }, LayoutFactory.GetPlayerStatsHeader());
            MyStatsListview = new DataListView(stats, header, Theme.RowColor, Theme.AlternateRowColor);
            MyStatsListview.Width = LayoutFactory.AddRange(new int[]
            {
                Controller.GetListWidth(ListWidth.DoubleStat),
                Controller.GetListWidth(ListWidth.Name)
            }, LayoutFactory.GetPlayerStatsWidth());
            MyStatsListview.HeaderBackgroundColor = Controller.GetSecondaryColor(SportLeague.Instance.ActiveTeam);
            MyStatsListview.HeaderTextColor = Color.White;

            MyStatsListview.SetInformations(LayoutFactory.AddRange(new string[]
            {
                "Rank",
                "Name"
            }, LayoutFactory.GetPlayerStatsAbbreviations()));
            MyStatsListview.SetId(id);
            MyStatsListview.AddImages(images);
            MyStatsListview.SetIsBounceEnabled(false);
            MyStatsListview.TextAlignment = LayoutFactory.AddRange(new TextAlignment[]
            {
                        TextAlignment.Center,
                        TextAlignment.Start
            }, LayoutFactory.GetPlayerStatsTextAlignment());
            MyStatsListview.Press = MyListView_ItemTapped;
            MyStatsListview.LongPress = MyPlayerLongPress;
            MyStatsListview.Build();
            return MyStatsListview;
        }
        private void PlayerLongPress(object o)
        {
            // The tapped cell's text is the 1-based rank, which is turned into the row index for
            // the id lookup. This is the same for all four player handlers.
            int rank = Convert.ToInt32(((IOnClick)o).Text) - 1;
            // The id is resolved through the league's player lookup rather than through the
            // tournament.
            Athlete p = SportLeague.Instance.GetPlayer(StatsListview.GetId(rank));

            if (p.IsProspect())
            {
                // A prospect is opened through its RookieList entry, and First throws if the id is
                // missing from that list.
                Controller.Push(new RookieCard(SportLeague.Instance.RookieList.First(x => x.Id == p.Id)), true);
            }
            else
            {
                Controller.Push(new PlayerCard(p), true);
            }
        }
        /// <summary>
        /// Same as PlayerLongPress, but ids come from MyStatsListview, so rank 1 here is the user
        /// team's top scorer.
        /// </summary>
        private void MyPlayerLongPress(object o)
        {
            int rank = Convert.ToInt32(((IOnClick)o).Text) - 1;
            Athlete p = SportLeague.Instance.GetPlayer(MyStatsListview.GetId(rank));

            if (p.IsProspect())
            {
                Controller.Push(new RookieCard(SportLeague.Instance.RookieList.First(x => x.Id == p.Id)), true);
            }
            else
            {
                Controller.Push(new PlayerCard(p), true);
            }
        }
        /// <summary>
        /// Tap handler for the leaders table; it finds and opens the player the same way
        /// PlayerLongPress does.
        /// </summary>
        private void ListView_ItemTapped(object o)
        {
            int rank = Convert.ToInt32(((IOnClick)o).Text);
            int id = StatsListview.GetId(rank - 1);
            Athlete player = SportLeague.Instance.GetPlayer(id);

            if (player.IsProspect())
            {
                Controller.Push(new RookieCard(SportLeague.Instance.RookieList.First(x => x.Id == player.Id)), true);
            }
            else
            {
                Controller.Push(new PlayerCard(player), true);

            }
        }
        /// <summary>
        /// Tap handler for the user team's table, reading ids from MyStatsListview.
        /// </summary>
        private void MyListView_ItemTapped(object o)
        {
            int rank = Convert.ToInt32(((IOnClick)o).Text);
            int id = MyStatsListview.GetId(rank - 1);
            Athlete player = SportLeague.Instance.GetPlayer(id);

            if (player.IsProspect())
            {
                Controller.Push(new RookieCard(SportLeague.Instance.RookieList.First(x => x.Id == player.Id)), true);
            }
            else
            {
                Controller.Push(new PlayerCard(player), true);
            }
        }
        #endregion
        #endregion

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The MVP image is set again each time the page appears; both values are only set once
            // the MVP layout has been built.
            if(RoundImage != null && MVP != null)
            RoundImage.SetPlayer(MVP, MVP.Nationality); 
        }
    }
}
