/*
 * Builds the profile page for one athlete and fills it from league data. The constructor fixes
 * which team the page is tied to (the main team for retired players) and calls Render. It then
 * opens the stat category that has games played, with regular season first. After that it fills
 * the progression chart, awards, history, injuries and jersey sections. SetColors and SetText
 * override page hooks and take colors from that team, and SetGameController maps controller
 * buttons and the thumbstick to watch-list handling, scrolling and initial focus.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BasketballLegacyManager.Model;
using BasketballLegacyManager.Utils;
using BLM21.Control;
using BLM21.Renderer;
using BLM21.Visual;
using LegacyCore.Model;
using LegacyCore.Utils;
using Microcharts;
using Plugin.InAppBilling;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlayerCard : HLMPage
    {
        private Athlete Player { get; set; }
        /// <summary>
        /// Source of the team colors used throughout SetColors; for retired players it is replaced
        /// by their main team in the constructor.
        /// </summary>
        private LegacyTeam Team { get; set; }
        /// <summary>
        /// Target of horizontal scrolling when the thumbstick is pushed sideways.
        /// </summary>
        private DataListView Listview { get; set; }

        public PlayerCard(Athlete player, bool hasToolBar = true) : base(true)
        {
            Player = player;
            HasToolBar = hasToolBar;
            // Looked up from the player's current TeamId first, then possibly replaced for retired
            // players below.
            Team = SportLeague.Instance.GetTeam(Player.TeamId);
            InitializeComponent();

            if (Player.Retired)
            {
                Team = Player.GetMainTeam();
            }

            // Runs after Team is final, so anything it reads from Team already sees a retired
            // player's main team.
            Render();

            // Each count covers only stat lines with at least one game played; 3-on-3 defense
            // lines are grouped with international ones.
            int statsSeason = Player.CareerStats.Count(x => x.Type == StatType.Season && x.GamePlayed > 0);
            int statsPlayoffs = Player.CareerStats.Count(x => x.Type == StatType.Playoffs && x.GamePlayed > 0);
            int statsInt = Player.CareerStats.Count(x =>
                (x.Type == StatType.International ||
                 x.Type == StatType.ThreeOffThreeDefense) && x.GamePlayed > 0);

            // Season wins whenever it has games; it is also the fallback when nothing has games.
            // Example: season 0, playoffs 2 opens playoffs; season 0, playoffs 0, international 3
            // opens international; all zero opens an empty season view.
            if (statsSeason > 0 || (statsPlayoffs == 0 && statsInt == 0))
            {
                badgeSeason.SetActive(true);
                SetSeasonStats(new List<StatType>
                {
                    StatType.Season
                });
            }
            else if (statsPlayoffs > 0)
            {
                badgePlayoffs.SetActive(true);
                SetSeasonStats(new List<StatType> 
                {
                    StatType.Playoffs
                });
            }
            else
            {
                badgeInternational.SetActive(true);
                SetSeasonStats(new List<StatType>
                {
                    StatType.ThreeOffThreeDefense,
                    StatType.International
                });
            }
            // These sections do not depend on which stat category was picked above.
            SetProgression();
            SetAwards();
            SetHistory();
            SetInjuries();
            SetJerseys();

            // Resets the scroll position to the top without animation; the returned task is not
            // awaited.
            scrollView.ScrollToAsync(0, 0, false);
        }

        private void SetGameController()
        {
            // Clears the previous focus and rows before rebuilding, so repeated calls do not stack
            // duplicate rows.
            GameControllerArray.ClearActive();
            GameControllerArray.ClearRows();

            ButtonX = delegate
            {
                // Passes whether any watch-list entry has this player's Id.
                SetOnWatchList(SportLeague.Instance.WatchList.Count(x => x.Id == Player.Id) > 0);
            };

            LeftThumbStick = delegate (float x, float y) {
                // Horizontal intent is checked first: x = 0.7 scrolls the stats table sideways,
                // while x = 0.3, y = -1 scrolls the page. Any push with |x| ≥ 0.5 never scrolls
                // vertically.
                if (Math.Abs(x) >= 0.5)
                {
                    //Scroll left or right
                    LayoutFactory.ScrollViewScrollX(Listview, stkStats, x);
                }
                else
                {
                    //Scroll up or down
                    LayoutFactory.ScrollViewScroll(scrollView, xLayout, y);
                }
            };

            GameControllerArray.ScrollView = scrollView;
            // Row 0 holds the three stat badges in order season, playoffs, international; row 1
            // holds the trade-history button.
            GameControllerArray.AddRow(new List<IGameController>
            {
                badgeSeason,
                badgePlayoffs,
                badgeInternational,
            });
            GameControllerArray.AddRow(new List<IGameController>
            {
                lblViewTradeHistory,
            });

            // Initial focus follows whichever badge the constructor activated; the first argument
            // indexes the badge within row 0.
            if (badgeSeason.Active)
            {
                GameControllerArray.SetActive(0, 0);
            }
            else if (badgePlayoffs.Active)
            {
                GameControllerArray.SetActive(1, 0);
            }
            else
            {
                GameControllerArray.SetActive(2, 0);
            }
        }

        public override void SetColors()
        {
            xLayout.BackgroundColor = Theme.ContentColor;
            scrollView.BackgroundColor = Controller.Theme.ContentColor;
            lblName.TextColor = Theme.MainTextColor;
            lblDescription.TextColor = Theme.LightTextColor;
            lblHeightWeight.TextColor = Theme.LightTextColor;
            lblContract.TextColor = Theme.LightTextColor;
            separatorPlayerInfo.BackgroundColor = Theme.SeparatorColor;
            lblInjury.TextColor = Theme.MainTextColor;
            lblRating.TextColor = Theme.MainTextColor;
            lblProgression.TextColor = Theme.MainTextColor;
            lblHistory.TextColor = Theme.MainTextColor;
            lblNumbers.TextColor = Theme.MainTextColor;
            lblProgressAge.TextColor = Theme.LightTextColor;
            lblProgressOvr.TextColor = Theme.LightTextColor;

            // The trade-history button uses the team's primary color, with text color chosen from
            // that background for contrast.
            lblViewTradeHistory.BackgroundColor = Controller.GetPrimaryColor(Team);
            lblViewTradeHistory.TextColor = Controller.GetTextColor(lblViewTradeHistory.BackgroundColor);

            Color primary = Controller.GetPrimaryColor(Team);
            Color secondary = Controller.GetSecondaryColor(Team);

            stkStatsHeader.BackgroundColor = Controller.SecondaryColorFromBackground(Team, Theme.ContentColor);
            lblStatsHeader.TextColor = Controller.GetTextColor(stkStatsHeader.BackgroundColor);
            stkAwardsHeader.BackgroundColor = Controller.SecondaryColorFromBackground(Team, Theme.ContentColor);
            lblAwardsHeader.TextColor = Controller.GetTextColor(stkAwardsHeader.BackgroundColor);

            gridTopRow.BackgroundColor = primary;
            // When a team's primary and secondary colors are identical, the complementary color
            // keeps this strip distinct from the top row.
            stkRow.BackgroundColor = (primary == secondary) ? Controller.GetComplementaryColor(Team) : secondary;

            framePlayerInfo.BorderColor = Theme.SeparatorColor;
            framePlayerInfo.BackgroundColor = Theme.ItemColor;
            frameInjury.BorderColor = Theme.SeparatorColor;
            frameInjury.BackgroundColor = Theme.ItemColor;
            frameNumbers.BorderColor = Theme.SeparatorColor;
            frameNumbers.BackgroundColor = Theme.ItemColor;
            frameRating.BorderColor = Theme.SeparatorColor;
            frameRating.BackgroundColor = Theme.ItemColor;
            frameProgression.BorderColor = Theme.SeparatorColor;
            frameProgression.BackgroundColor = Theme.ItemColor;
            frameAwards.BorderColor = Theme.SeparatorColor;
            frameAwards.BackgroundColor = Theme.ItemColor;
            frameStats.BorderColor = Theme.SeparatorColor;
            frameStats.BackgroundColor = Theme.ItemColor;
            frameAwards.BorderColor = Theme.SeparatorColor;
            frameAwards.BackgroundColor = Theme.ItemColor;
            frameHistory.BorderColor = Theme.SeparatorColor;
            frameHistory.BackgroundColor = Theme.ItemColor;
            stkStats.BackgroundColor = Theme.ContentColor;
            stkAwards.BackgroundColor = Theme.ContentColor;

            // The roster face is used only when FacePath is non-empty and the resolved file
            // exists. Otherwise a fake face pack image under MyDocuments is tried by FaceId. If
            // neither applies, imgFace keeps its current source.
            if (Player.FacePath != "" && File.Exists(SportLeague.Instance.ActiveRoster.RootPath + SportLeague.Instance.ActiveRoster.GetFace(Player.GetFaceId(), true)))
            {
                imgFace.Source = SportLeague.Instance.ActiveRoster.RootPath + SportLeague.Instance.ActiveRoster.GetFace(Player.GetFaceId(), true);
                imgFace.HeightRequest = 100;
                imgFace.WidthRequest = 100;
                imgFace.Aspect = Aspect.Fill;
            }
            else if(SportLeague.Instance.FakeFacePack != null)
            {
                if(!string.IsNullOrEmpty(Player.FaceId))
                {
                    imgFace.Source = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/Facepack/fakefacepack/" + Player.FaceId;
                    imgFace.HeightRequest = 100;
                    imgFace.WidthRequest = 100;
                    imgFace.Aspect = Aspect.Fill;
                }
            }
        }

        public override void SetText()
        {
            Title = Player.ShortName;
            Controller.SetTitle(Title);

            lblPotentialDesc.FontSize = Controller.Theme.TextSize;
            lblInjuryDesc.FontSize = Controller.Theme.TextSize;
            lblDisciplineDesc.FontSize = Controller.Theme.TextSize;
            lblName.Text = Player.FirstName + " " + Player.LastName;
            // Casts the athlete to Player, so the page assumes a Player instance. The birthday is
            // printed unpadded, e.g. 1998-3-7.
            lblDescription.Text = (Player as Player).Position + " | "
                + Controller.GetString(Player.Handed) + " | Age: " + Player.Age + " (" + Player.Birthday.Year + "-" + Player.Birthday.Month + "-" + Player.Birthday.Day + ") | "
                + ((Player as Player).PlayerType).GetString();
            lblHeightWeight.Text = "Height: " + Player.GetHeight(SportLeague.Instance.GameConfig.ImperialSystem)
                + " | Weight: " + Player.GetWeight(SportLeague.Instance.GameConfig.ImperialSystem);

            // Retirement takes precedence. A missing or expired contract, or one with zero salary,
            // shows as no contract. Otherwise the short form is shown, with any extension on a
            // second line.
            if (Player.Retired)
            {
                lblContract.Text = ("Retired at " + Player.RetirementAge + " years old");
            }
            else if (Player.Contract == null || Player.Contract.IsExpired() || Player.Contract.Salary == 0)
            {
                lblContract.Text = ("No contract");
            }
            else
            {
                lblContract.Text = Player.Contract.Short();
                if (Player.Contract.Extension != null)
                {
                    lblContract.Text += Environment.NewLine + Player.Contract.Extension.Short();
                }
            }

            potentialView.SetPotential(Player.Potential, Player.Motivation);

            // The same health value drives both the badge color and its text.
            badgeInjury.BackgroundColor = Controller.GetColor(Player.GetHealth());
            badgeInjury.Text = Player.GetHealth().ToString();
            badgeInjury.TextColor = Color.White;

            badgeDiscipline.BackgroundColor = Controller.GetColor(Player.Discipline);
            badgeDiscipline.Text = Player.Discipline.ToString();
            badgeDiscipline.TextColor = Color.White;

            // Ratings are 0–100 values scaled to gauge fractions, e.g. an overall of 85 gives
            // 0.85.
            Overall.Percent = Player.Overall / 100f;
            Offense.Percent = (Player as Player).Offense / 100f;
            Defense.Percent = (Player as Player).Defense / 100f;
            Overall.Number = (Player.Overall).ToString();
            Offense.Number = (Player as Player).Offense.ToString();
            Defense.Number = (Player as Player).Defense.ToString();
        }

        private void SetProgression()
        {
            // Copies the stored history and appends the current overall, so the last chart point
            // is today's rating.
            List<int> history = Player.OverallHistory.ToList();
            history.Add(Player.Overall);

            List<ChartEntry> entries = new List<ChartEntry>();
            DateTime defaultDate = new DateTime(1, 1, 1);
            DateTime playerDate = Player.Birthday;
            // The age reference date is September 1 of the retirement year for retired players, or
            // of the current league year otherwise.
            TimeSpan difference = new DateTime((Player.Retired ? Player.Birthday.Year + Player.RetirementAge : SportLeague.Instance.Year), 9, 1)
                - playerDate;
            // Adding the span to year 1 yields completed years plus one. Example: born 2000-10-15,
            // league year 2024 gives about 23.9 years, so year 24. With 5 history points the first
            // label is 24 − 5 = 19 and the last is 23, the age on the reference date.
            int ageOverall = (defaultDate + difference).Year - history.Count;

            DisplayInfo mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
            var pixelDensity = mainDisplayInfo.Density;
            foreach (int overall in history)
            {
                ChartEntry entry = new ChartEntry(overall);
                // Formatted to two digits, e.g. 7 becomes "07".
                entry.Label = ageOverall.ToString("00");
                entry.ValueLabel = overall.ToString();
                // Converts the Forms color to SkiaSharp through its hex string, since the chart
                // takes SKColor.
                entry.Color = SKColor.Parse(GetColorFromOverall(overall).ToHex());
                entries.Add(entry);
                ageOverall++;
                // Wraps at 100 back to 0 so labels stay two digits.
                if (ageOverall == 100)
                {
                    ageOverall = 0;
                }
            }

            LineChart chart = new LineChart()
            {
                Entries = entries,
                LineMode = LineMode.Spline,
                MaxValue = 100,
                MinValue = Math.Min(60, history.Min()),
                LabelOrientation = Orientation.Vertical,
                LabelTextSize = (float)pixelDensity * ((history.Count > 12) ? 10 : 15),
                ValueLabelOrientation = Orientation.Vertical,
            };
            chartProgression.Chart = chart;
            chartProgression.Chart.BackgroundColor = SKColor.Parse(Theme.ItemColor.ToHex());
        }

        /// <summary>
        /// Maps a rating to a motivation tier color: 92+ God, 86–91 HighStar, 80–85 Star, 70–79
        /// Starter, below 70 RolePlayer; e.g. 88 gives HighStar.
        /// </summary>
        private Color GetColorFromOverall(int ovr)
        {
            if (ovr >= 92)
            {
                return Controller.GetColor(Motivation.God);
            }
            else if (ovr >= 86)
            {
                return Controller.GetColor(Motivation.HighStar);
            }
            else if (ovr >= 80)
            {
                return Controller.GetColor(Motivation.Star);
            }
            else if (ovr >= 70)
            {
                return Controller.GetColor(Motivation.Starter);
            }
            else
            {
                return Controller.GetColor(Motivation.RolePlayer);
            }
        }

        private void SetHistory()
        {
            // Hides the trade-history button when no recorded trade lists this player on either
            // side.
            if (SportLeague.Instance.TradeHistory.Count(x => x.PlayerOneId.Count(y => y == Player.Id) > 0
                || x.PlayerTwoId.Count(y => y == Player.Id) > 0) == 0)
            {
                lblViewTradeHistory.IsVisible = false;
            }

            int row = 0;
            // Adds one grid row per history entry, with the transaction badge in column 0 and its
            // description in column 1.
            foreach (History history in Player.History)
            {
                // Every branch below reassigns this value; transaction types not listed fall
                // through to IndianRed.
                Color backgroundColor = Color.Black;
                if (history.Transaction == HistoryTransaction.Signing)
                {
                    backgroundColor = Color.FromHex("#2bbbad");
                }
                else if (history.Transaction == HistoryTransaction.Resigning)
                {
                    backgroundColor = Color.Orange;
                }
                else if (history.Transaction == HistoryTransaction.Contract)
                {
                    backgroundColor = Color.FromHex("#4285f4");
                }
                else if (history.Transaction == HistoryTransaction.Released)
                {
                    backgroundColor = Color.FromHex("#212121");
                }
                else if (history.Transaction == HistoryTransaction.Buyout)
                {
                    backgroundColor = Color.FromHex("#00c851");
                }
                else if (history.Transaction == HistoryTransaction.TradeSent)
                {
                    backgroundColor = Color.FromHex("#ff3547");
                }
                else
                {
                    backgroundColor = Color.IndianRed;
                }

                Badge transaction = new Badge();
                transaction.Text = history.Transaction.ToString();
                transaction.BackgroundColor = backgroundColor;
                transaction.TextColor = Color.White;
                transaction.HorizontalOptions = LayoutOptions.Fill;
                transaction.VerticalOptions = LayoutOptions.CenterAndExpand;
                transaction.FontSize = Controller.Theme.TextSize;

                Label description = new Label();
                description.TextColor = Color.Gray;
                description.FontSize = Controller.Theme.TextSize;
                description.Text = history.Print;
                description.HorizontalOptions = LayoutOptions.StartAndExpand;
                description.VerticalOptions = LayoutOptions.FillAndExpand;
                description.VerticalTextAlignment = TextAlignment.Center;

                // Grid children are added by column then row, keeping each badge aligned with its
                // description.
                stkHistory.Children.Add(transaction, 0, row);
                stkHistory.Children.Add(description, 1, row);

                row++;
            }
        }

        private void SetInjuries()
        {
            // Each injury gets its own layout from GetInjuryLayout; with no injuries the whole
            // frame is hidden rather than left empty.
            if(Player.Injuries.Count() > 0)
            {
                foreach(LegacyInjury injury in Player.Injuries)
                {
                    stkInjury.Children.Add(GetInjuryLayout(injury));
                }
            }
            else
            {
                frameInjury.IsVisible = false;
            }
        }
    }
}
