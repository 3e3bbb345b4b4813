/*
 * Builds the office dashboard for the active team: a seven-day calendar strip, quick-navigation
 * badges, a record and contract summary, offense and defense ratings, either season progress or
 * the current playoff series, the top five point leaders, the division standing and, when the user
 * team has injuries, an injury list. Constructor reads the league state, fills the sections in a
 * fixed order and ends with SetGameController, which rebuilds gamepad navigation from the widgets
 * just created. DayId and LeagueId are captured on each rebuild. OnAppearing compares them with
 * the league's current values and rebuilds when either changed, and the calendar's simulation
 * callbacks trigger the same rebuild on the UI thread. List taps map the rank shown in a row's
 * first column back to an id stored in the same row order.
 */
using BasketballLegacyManager.Model;
using LegacyCore.Model;
using LegacyCore.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Notifications;
using BLM21.Renderer;
using BLM21.Visual;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;
using Device = Xamarin.Forms.Device;

namespace BLM21.View
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Office : HLMPage
    {
        #region props

        /// <summary>
        /// Top point-leaders list, rebuilt by SetPlayerStats; the left stick scrolls it sideways
        /// when the focused row item has Meta 0.
        /// </summary>
        DataListView StatsListview { get; set; }
        /// <summary>
        /// Division standing list, rebuilt by SetTeamStanding; the left stick scrolls it sideways
        /// when the focused row item has any Meta other than 0.
        /// </summary>
        DataListView TeamListview { get; set; }
        /// <summary>
        /// Injury list, assigned only by SetInjured, which runs when the user team has at least one
        /// injury; SetGameController adds its rows only when this is non-null.
        /// </summary>
        DataListView InjuredListview { get; set; }

        /// <summary>
        /// True only during playoffs outside the offseason when the relevant user team took part;
        /// it selects playoff leader stats, the series panel and the playoff target of the stats
        /// link.
        /// </summary>
        bool Playoff { get; set; }
        /// <summary>
        /// Latest series of the active team with both teams assigned, or null; the series gestures
        /// and navigation cells read it when pressed.
        /// </summary>
        LegacySerie PlayoffSerie { get; set; }
        /// <summary>
        /// Day id captured at the last rebuild; OnAppearing rebuilds the page when the league's
        /// current day differs from it.
        /// </summary>
        int DayId { get; set; }
        /// <summary>
        /// League captured alongside DayId, so switching between major and minor league also
        /// triggers a rebuild in OnAppearing.
        /// </summary>
        LeagueId LeagueId { get; set; }
        /// <summary>
        /// Optional callback that OnAppearing runs once and then clears.
        /// </summary>
        Action OnAppearingAction { get; set; }

        #endregion


        #region constructor

        /// <summary>
        /// The callback is stored before the page is built; Constructor runs after
        /// InitializeComponent and Render because it fills the XAML-named elements.
        /// </summary>
        public Office(Action onAppearing = null) : base(true)
        {
            OnAppearingAction = onAppearing;
            InitializeComponent();
            Render();
            Constructor();
        }
        #endregion
        /// <summary>
        /// Rebuilds gamepad navigation from scratch: it clears the row grid, then adds rows top to
        /// bottom as quick-nav badges, the seven calendar cells, the two playoff team panels when a
        /// series exists, the team card, then each list followed by its view-more link, and finally
        /// the career button. The stick and the Y and X button handlers are reassigned on every
        /// call.
        /// </summary>
        void SetGameController()
        {
            LeftThumbStick = (x, y) =>
            {
                // A horizontal push of at least 0.5 either way scrolls the focused list sideways,
                // otherwise the page scrolls vertically by y; a diagonal with x = 0.6 and y = 0.9
                // therefore scrolls only sideways.
                if (Math.Abs(x) >= 0.5f)
                {
                    IGameController gc = GameControllerArray.Get();
                    // Sideways scrolling applies only when the focused item is exactly a RowItem;
                    // with any other focus a strong horizontal push does nothing.
                    if (gc != null && gc.GetType() == typeof(RowItem))
                    {
                        RowItem rowItem = ((RowItem)gc);
                        // Meta 0 routes to the stats list and every other value to the standing
                        // list.
                        if (rowItem.Meta == 0)
                        {
                            LayoutFactory.ScrollViewScrollX(StatsListview, playerStatsContainer, x);
                        }
                        else
                        {
                            LayoutFactory.ScrollViewScrollX(TeamListview, teamStandingContainer, x);
                        }
                    }
                }
                else
                {
                    LayoutFactory.ScrollViewScroll(sv, xLayout, y);
                }
            };

            ButtonY = () =>
            {
                // Y switches the league only when the minor league is enabled, and during the
                // offseason shows an error notification instead; SetToolbar applies the same rule.
                if (SportLeague.Instance.GameConfig.MinorLeague)
                {
                    if (!SportLeague.Instance.Today.OffSeason)
                    {
                        Controller.App.OnLeagueChanged();
                    }
                    else
                    {
                        PopupNavigation.Instance.PushAsync(new Notification("Minor League will be available on september 1st", Enumerable.NotificationType.Error));
                    }
                }
            };
            ButtonX = () =>
            {
                // X forwards a long click to the focused list row when the focus is a RowItem.
                IGameController gc = GameControllerArray.Get();
                if (gc != null && gc.GetType() == typeof(RowItem))
                {
                    ((RowItem)gc).OnLongClick();
                }
            };
            GameControllerArray.ClearRows();
            GameControllerArray.ScrollView = sv;
            List<IGameController> list = new List<IGameController>();
            // The cast requires each child of layoutQuickNav to be a Badge, which holds because
            // SetQuickNav adds only badges.
            foreach (Xamarin.Forms.View v in layoutQuickNav.Children)
            {
                list.Add((Badge)v);
            }
            GameControllerArray.AddRow(list);
            GameControllerArray.AddRow(new List<IGameController> { cal1, cal2, cal3, cal4, cal5, cal6, cal7 });
            // Each GenericGameController gets four actions: the first paints the selection color,
            // the second restores the team's primary color, and the last two both open the team
            // card.
            if (Playoff && PlayoffSerie != null)
            {
                GenericGameController playoffTeam1 = new GenericGameController(() =>
                {
                    stkHigher.BackgroundColor = Theme.DrawerSelectedColor;
                }, () =>
                {
                    stkHigher.BackgroundColor = Controller.GetPrimaryColor(PlayoffSerie.Higher);
                }, () =>
                {
                    Controller.Push(new TeamCard(PlayoffSerie.Higher));
                }, () =>
                {
                    Controller.Push(new TeamCard(PlayoffSerie.Higher));
                });
                GenericGameController playoffTeam2 = new GenericGameController(() =>
                {
                    stkLower.BackgroundColor = Theme.DrawerSelectedColor;
                }, () =>
                {
                    stkLower.BackgroundColor = Controller.GetPrimaryColor(PlayoffSerie.Lower);
                }, () =>
                {
                    Controller.Push(new TeamCard(PlayoffSerie.Lower));
                }, () =>
                {
                    Controller.Push(new TeamCard(PlayoffSerie.Lower));
                });
                GameControllerArray.AddRow(new List<IGameController> { playoffTeam1, playoffTeam2 });
            }
            GenericGameController team = new GenericGameController(() =>
            {
                teamBackgroundColor.BackgroundColor = Theme.DrawerSelectedColor;
            }, () =>
            {
                teamBackgroundColor.BackgroundColor = Controller.GetPrimaryColor(ActiveTeam);
            }, () =>
            {
                Controller.Push(new TeamCard(ActiveTeam));
            }, () =>
            {
                Controller.Push(new TeamCard(ActiveTeam));
            });
            GameControllerArray.AddRow(new List<IGameController> { team});
            // InjuredListview is non-null only after SetInjured has run, so the injury rows and
            // their view-more link are added only then.
            if(InjuredListview != null)
            {
                GameControllerArray.AddListview(InjuredListview);
                GameControllerArray.AddRow(new List<IGameController> { injuryViewMore });
            }
            GameControllerArray.AddListview(StatsListview);
            GameControllerArray.AddRow(new List<IGameController> { playerStatsViewMore });
            GameControllerArray.AddListview(TeamListview);
            GameControllerArray.AddRow(new List<IGameController> { teamStandingViewMore });
            GameControllerArray.AddRow(new List<IGameController> { btnCareer });
            // With the rows rebuilt, focus goes to the first calendar cell, checked left to right,
            // whose day is today; when no cell matches, this step sets no focus.
            if (cal1.Day.Id == SportLeague.Instance.Today.Id)
                GameControllerArray.SetActive(cal1);
            else if (cal2.Day.Id == SportLeague.Instance.Today.Id)
                GameControllerArray.SetActive(cal2);
            else if (cal3.Day.Id == SportLeague.Instance.Today.Id)
                GameControllerArray.SetActive(cal3);
            else if (cal4.Day.Id == SportLeague.Instance.Today.Id)
                GameControllerArray.SetActive(cal4);
            else if (cal5.Day.Id == SportLeague.Instance.Today.Id)
                GameControllerArray.SetActive(cal5);
            else if (cal6.Day.Id == SportLeague.Instance.Today.Id)
                GameControllerArray.SetActive(cal6);
            else if (cal7.Day.Id == SportLeague.Instance.Today.Id)
                GameControllerArray.SetActive(cal7);
        }
        /// <summary>
        /// Rebuilds the page content. Playoff must be final before SetPlayerStats, which asks for
        /// playoff leaders, and SetGameController must come last because it registers the lists and
        /// cells created by the earlier calls.
        /// </summary>
        void Constructor()
        {
            // Snapshot of day and league, compared by OnAppearing to detect a later change.
            DayId = SportLeague.Instance.DayManager.DayId;
            LeagueId = SportLeague.Instance.ActiveLeague;
            // Starts as the league-wide playoff phase and is narrowed below by the user team's
            // participation.
            Playoff = SportLeague.Instance.Today.Playoffs && !SportLeague.Instance.Today.OffSeason;
            SetImages();
            SetTeamStanding();
            SetMyTeamContainer();
            // Offense 78 gives Percent 0.78, and Number converts it back to "78"; ActiveTeam must
            // be the basketball Team type for the cast to yield an object.
            ratingOffense.Percent = (ActiveTeam as BasketballLegacyManager.Model.Team).Offense / 100f;
            ratingDefense.Percent = (ActiveTeam as BasketballLegacyManager.Model.Team).Defense / 100f;
            ratingOffense.Number = Convert.ToInt32(ratingOffense.Percent * 100).ToString();
            ratingDefense.Number = Convert.ToInt32(ratingDefense.Percent * 100).ToString();
            // Participation is checked for UserTeam in the major league and MinorUserTeam
            // otherwise, while the series lookup below uses ActiveTeam.
            if (SportLeague.Instance.ActiveLeague == LeagueId.Major)
            {
                Playoff &= SportLeague.Instance.MajorPlayoffs.HasParticipated(UserTeam);
            }
            else
            {
                Playoff &= SportLeague.Instance.MinorPlayoffs.HasParticipated(MinorUserTeam);
            }
            SetPlayerStats();
            if (Playoff)
            {
                // The bracket is picked by whether the active team is a minor-league team.
                List<LegacySerie> matchups = !ActiveTeam.IsMinor ? SportLeague.Instance.MajorPlayoffs.PlayoffList : SportLeague.Instance.MinorPlayoffs.PlayoffList;
                // Among series with both teams assigned, ordering by Round descending and taking
                // the first that contains the active team yields its latest series; a team that
                // played rounds 1 and 2 gets the round-2 series. The result is null when the team
                // appears in none.
                PlayoffSerie = matchups
                    .ToList()
                    .Where(x=>x.Higher != null && x.Lower != null)
                    .OrderByDescending(x => x.Round)
                    .Where(x => x.Higher.Id == ActiveTeam.Id || x.Lower.Id == ActiveTeam.Id)
                    .FirstOrDefault();
                if (PlayoffSerie != null && PlayoffSerie.Higher != null)
                {
                    seasonProgress.IsVisible = false;
                    stkPlayoffs.IsVisible = true;
                    stkHigher.BackgroundColor = Controller.GetPrimaryColor(PlayoffSerie.Higher);
                    imgHigher.Source = Controller.GetTeamLogo(PlayoffSerie.Higher, ImageSize.Medium);
                    stkLower.BackgroundColor = Controller.GetPrimaryColor(PlayoffSerie.Lower);
                    imgLower.Source = Controller.GetTeamLogo(PlayoffSerie.Lower, ImageSize.Medium);
                    LegacyTeam favorite = PlayoffSerie.GetFavorite();
                    imgFavorite.Source = Controller.GetTeamLogo(favorite, ImageSize.Small);
                    lblRound.Text = "Round 1";

                    // Rounds 1 to 3 read as the number, the suffix from GetFullIntSuffix and "
                    // Round"; any higher round reads "Finals".
                    if (PlayoffSerie.Round <= 3)
                    {
                        lblRound.Text = PlayoffSerie.Round.ToString() + Controller.GetFullIntSuffix(PlayoffSerie.Round) + " Round";
                    }
                    else { lblRound.Text = "Finals"; }

                    // Win[0] is shown under the higher team and Win[1] under the lower team.
                    lblHigher.Text = PlayoffSerie.Win[0].ToString();
                    lblLower.Text = PlayoffSerie.Win[1].ToString();
                    lblTeams.Text = PlayoffSerie.Higher.City + " vs " + PlayoffSerie.Lower.City;
                }
            }
            else
            {
                seasonProgress.IsVisible = true;
                stkPlayoffs.IsVisible = false;
                // Progress is games played out of 82 as a whole percent: 41 games gives 41 / 82 *
                // 100 = 50 and the end text "41/82". The float cast keeps the division from
                // truncating to 0.
                seasonProgress.SetProgress(Convert.ToInt32((float)ActiveTeam.Stats.GamePlayed / 82 * 100));
                seasonProgress.EndText = ActiveTeam.Stats.GamePlayed.ToString() + "/82";
                seasonProgress.InsideColor = Controller.PrimaryColorFromBackground(ActiveTeam, Theme.ContentColor);
            }
            SetCalendar();
            blockDate.Text = SportLeague.Instance.Today.Date.ToLongDateString();
            SetQuickNav();
            // The injury section is built only when the user team has injuries; otherwise its
            // stack is hidden.
            if(UserTeam.GetInjuriesCount() > 0)
            {
                SetInjured();
            }
            else
            {
                stackInjured.IsVisible = false;
            }
            SetGameController();
        }
        /// <summary>
        /// A change of active team rebuilds all content, including standing, calendar and
        /// navigation, for the new team.
        /// </summary>
        public override void OnTeamChanged()
        {
            base.OnTeamChanged();
            Constructor();
        }
        /// <summary>
        /// Fills the seven calendar cells with a window of days: the first seven when today is
        /// within two ids of min, the last seven when today is within three ids of max, and
        /// otherwise three days on each side of today. Each cell gets the opponent logo and game
        /// text, or an event icon, plus a color. The index math assumes DayList is ordered by Id
        /// with consecutive ids from min, so position k holds id min + k.
        /// </summary>
        public void SetCalendar()
        {
            cal1.SetInactive();
            cal2.SetInactive();
            cal3.SetInactive();
            cal4.SetInactive();
            cal5.SetInactive();
            cal6.SetInactive();
            cal7.SetInactive();
            string[] images = new string[7];
            string[] statements = new string[7];
            string[] colors = new string[7];
            // min and max come from the day ids themselves, not from list positions.
            int max = SportLeague.Instance.DayManager.DayList.Max(x => x.Id);
            int min = SportLeague.Instance.DayManager.DayList.Min(x => x.Id);
            for (int i = 0; i < 7; i++)
            {
                // Starting from -min turns a day id into a list position. With min 1, max 200 and
                // today 50, the middle case gives 46 + i, so i = 3 lands on position 49, id 50.
                // With today 198, the end case gives 193 + i, the last seven positions.
                int index = -min;
                // Near the start the window is simply positions 0 to 6.
                if (SportLeague.Instance.Today.Id - min <= 2)
                {
                    index = i;
                }
                else if (SportLeague.Instance.Today.Id >= max - 3)
                {
                    index += max - 7 + i + 1;
                }
                else
                {
                    index += SportLeague.Instance.Today.Id - 3 + i;
                }
                LegacyDay d = SportLeague.Instance.DayManager.DayList[index];
                LegacyGame game = SportLeague.Instance.IsGame(ActiveTeam.Id, d, true);

                // An empty string marks a day without a game for the active team; the event checks
                // below put an icon only into such empty slots.
                images[i] = game == null ? "" : Controller.GetTeamLogo(game.GetOtherTeam(ActiveTeam), ImageSize.Small);
                statements[i] = game == null ? "" : game.GetSmallText(ActiveTeam.Id);
                // Default color from the user theme; the event flags are then tested in a fixed
                // order and only the first true one sets the color, so a scouting day that is also
                // a draft day gets the scouting color.
                colors[i] = Controller.GetHexString(Controller.UserConfig.Theme.CalendarLight);
                if (d.ScoutingAssignement)
                {
                    colors[i] = "#009688";
                    if (images[i] == "")
                    {
                        images[i] = "icscouting1.png";
                    }
                }
                else if (d.TradeDeadLineDay)
                {
                    // Trade deadline days change only the color and leave an empty image empty.
                    colors[i] = "#0288D1";
                }
                else if (d.RetirementDay)
                {
                    colors[i] = "#424242";
                    if (images[i] == "")
                    {
                        images[i] = "icretirementg.png";
                    }
                }
                else if (d.Lottery)
                {
                    colors[i] = "#2E7D32";
                    if (images[i] == "")
                    {
                        images[i] = "iclotteryg.png";
                    }
                }
                else if (d.Draft)
                {
                    colors[i] = "#B71C1C";
                    if (images[i] == "")
                    {
                        images[i] = "icdraftg.png";
                    }
                }
                else if (d.ContractExtensionPeriod)
                {
                    colors[i] = "#E65100";
                    if (images[i] == "")
                    {
                        images[i] = "iccontractg.png";
                    }
                }
                else if (d.FreeAgencyDay)
                {
                    colors[i] = "#1A237E";
                    if (images[i] == "")
                    {
                        images[i] = "icfreeagentg.png";
                    }
                }
                // Today overrides any event color with the team's primary color adjusted against
                // the calendar background.
                if(d.Id == SportLeague.Instance.Today.Id)
                {
                    colors[i] = Controller.GetHexString(Controller.PrimaryColorFromBackground(ActiveTeam, Controller.UserConfig.Theme.CalendarLight));
                }
            }
            cal1.SetBackgroundColor(Controller.Theme.CalendarLight);
            cal2.SetBackgroundColor(Controller.Theme.CalendarLight);
            cal3.SetBackgroundColor(Controller.Theme.CalendarLight);
            cal4.SetBackgroundColor(Controller.Theme.CalendarLight);
            cal5.SetBackgroundColor(Controller.Theme.CalendarLight);
            cal6.SetBackgroundColor(Controller.Theme.CalendarLight);
            cal7.SetBackgroundColor(Controller.Theme.CalendarLight);
            // These branches repeat the window choice made in the loop, so each cell receives the
            // day whose data was built at the same array index; both sets of conditions must stay
            // identical.
            if (SportLeague.Instance.Today.Id - min <= 2)
            {
                cal1.SetInfo(SportLeague.Instance.DayManager.DayList[0], images[0], statements[0], colors[0]);
                cal2.SetInfo(SportLeague.Instance.DayManager.DayList[1], images[1], statements[1], colors[1]);
                cal3.SetInfo(SportLeague.Instance.DayManager.DayList[2], images[2], statements[2], colors[2]);
                cal4.SetInfo(SportLeague.Instance.DayManager.DayList[3], images[3], statements[3], colors[3]);
                cal5.SetInfo(SportLeague.Instance.DayManager.DayList[4], images[4], statements[4], colors[4]);
                cal6.SetInfo(SportLeague.Instance.DayManager.DayList[5], images[5], statements[5], colors[5]);
                cal7.SetInfo(SportLeague.Instance.DayManager.DayList[6], images[6], statements[6], colors[6]);
                // In this branch today is one of the first three cells, chosen by its offset from
                // min.
                if (SportLeague.Instance.Today.Id - min == 0)
                {
                    cal1.SetActive();
                    GameControllerArray.SetActive(cal1);
                }
                else if (SportLeague.Instance.Today.Id - min == 1)
                {
                    cal2.SetActive();
                    GameControllerArray.SetActive(cal2);
                }
                else if (SportLeague.Instance.Today.Id - min == 2)
                {
                    cal3.SetActive();
                    GameControllerArray.SetActive(cal3);
                }
            }
            else if (SportLeague.Instance.Today.Id >= max - 3)
            {
                // count is the last list position; with 200 days it is 199, so cal1 to cal7 get
                // positions 193 to 199.
                int count = SportLeague.Instance.DayManager.DayList.Count() - 1;
                cal1.SetInfo(SportLeague.Instance.DayManager.DayList[count - 6], images[0], statements[0], colors[0]);
                cal2.SetInfo(SportLeague.Instance.DayManager.DayList[count - 5], images[1], statements[1], colors[1]);
                cal3.SetInfo(SportLeague.Instance.DayManager.DayList[count - 4], images[2], statements[2], colors[2]);
                cal4.SetInfo(SportLeague.Instance.DayManager.DayList[count - 3], images[3], statements[3], colors[3]);
                cal5.SetInfo(SportLeague.Instance.DayManager.DayList[count - 2], images[4], statements[4], colors[4]);
                cal6.SetInfo(SportLeague.Instance.DayManager.DayList[count - 1], images[5], statements[5], colors[5]);
                cal7.SetInfo(SportLeague.Instance.DayManager.DayList[count], images[6], statements[6], colors[6]);
                // Here today can fall on cells 4 to 7, matching its distance from max.
                if (SportLeague.Instance.Today.Id == max - 3)
                {
                    cal4.SetActive();
                    GameControllerArray.SetActive(cal4);
                }
                else if (SportLeague.Instance.Today.Id == max - 2)
                {
                    cal5.SetActive();
                    GameControllerArray.SetActive(cal5);
                }
                else if (SportLeague.Instance.Today.Id == max - 1)
                {
                    cal6.SetActive();
                    GameControllerArray.SetActive(cal6);
                }
                else if (SportLeague.Instance.Today.Id == max)
                {
                    cal7.SetActive();
                    GameControllerArray.SetActive(cal7);
                }
            }
            else
            {
                // start is today's position, so today sits in cal4 with three days on each side;
                // cal4 is given Today directly, which under the ordering assumption is the day at
                // position start.
                int start = SportLeague.Instance.Today.Id - min;
                cal1.SetInfo(SportLeague.Instance.DayManager.DayList[start - 3], images[0], statements[0], colors[0]);
                cal2.SetInfo(SportLeague.Instance.DayManager.DayList[start - 2], images[1], statements[1], colors[1]);
                cal3.SetInfo(SportLeague.Instance.DayManager.DayList[start - 1], images[2], statements[2], colors[2]);
                cal5.SetInfo(SportLeague.Instance.DayManager.DayList[start + 1], images[4], statements[4], colors[4]);
                cal6.SetInfo(SportLeague.Instance.DayManager.DayList[start + 2], images[5], statements[5], colors[5]);
                cal7.SetInfo(SportLeague.Instance.DayManager.DayList[start + 3], images[6], statements[6], colors[6]);
                cal4.SetActive();
                GameControllerArray.SetActive(cal4);
                cal4.SetInfo(SportLeague.Instance.Today, images[3], statements[3], colors[3]);
            }
        }

        #region overrides

        /// <summary>
        /// Applies theme and team colors; the view-more links and career button use the team
        /// primary color adjusted against the content background, and the career text color is
        /// derived from the button color, so that color is set first.
        /// </summary>
        public override void SetColors()
        {
            xLayout.BackgroundColor = Theme.ContentColor;
            playerStatsViewMore.TextColor = Controller.PrimaryColorFromBackground(ActiveTeam, Theme.ContentColor);
            teamStandingViewMore.TextColor = Controller.PrimaryColorFromBackground(ActiveTeam, Theme.ContentColor);
            teamBackgroundColor.BackgroundColor = Controller.GetPrimaryColor(ActiveTeam);
            teamOverallContainer.BackgroundColor = Theme.SeparatorColor;
            stkRating.BackgroundColor = Theme.ItemColor;
            sv.BackgroundColor = Theme.ContentColor;
            stkPlayoffs.BackgroundColor = Theme.ItemColor;
            lblRound.TextColor = Theme.MainTextColor;
            lblHigher.TextColor = Theme.MainTextColor;
            lblLower.TextColor = Theme.MainTextColor;
            lblTeams.TextColor = Theme.MainTextColor;
            lblFavorite.TextColor = Theme.LightTextColor;
            btnCareer.BackgroundColor = Controller.PrimaryColorFromBackground(ActiveTeam, Theme.ContentColor);
            btnCareer.TextColor = Controller.GetTextColor(btnCareer.BackgroundColor);
        }
        /// <summary>
        /// Sets the page title and passes it to Controller.
        /// </summary>
        public override void SetText()
        {
            Title = "Office";
            Controller.SetTitle(Title);
        }

        /// <summary>
        /// Sets the page icon and the active team's medium logo; Constructor calls this first on
        /// each rebuild, so a team change refreshes the logo.
        /// </summary>
        public override void SetImages()
        {
            Icon = "Icons/ic_office.png";
            teamLogo.Source = Controller.GetTeamLogo(ActiveTeam, ImageSize.Medium);
        }

        /// <summary>
        /// Builds the injury list for the user team, one row per injured athlete with a rank
        /// column, name, injury type and days left. The rank written in the first column is what
        /// the tap handlers parse to find the row's athlete id.
        /// </summary>
        public void SetInjured()
        {
            stackInjured.IsVisible = true;
            injuryViewMore.TextColor = Controller.PrimaryColorFromBackground(ActiveTeam, Theme.ContentColor);
            List<string[]> imgurls = new List<string[]>();
            List<string[]> informations = new List<string[]>();
            List<Athlete> injured = UserTeam.GetInjured();
            List<int> ids = new List<int>();
            for (int i = 0; i < injured.Count; i++)
            {
                Athlete a = injured[i];
                // Only the first injury of each athlete is shown; First throws on an empty list,
                // so each athlete from GetInjured must carry at least one injury.
                LegacyInjury injury = a.Injuries.First();
                // Logo team: the athlete's own team when OnInjuryReserve is above zero, otherwise
                // the team whose id is the own team's Affiliate.
                LegacyTeam team = a.OnInjuryReserve > 0 ? a.GetTeam() : SportLeague.Instance.GetTeam(a.GetTeam().Affiliate);
                imgurls.Add(new string[] { "", Controller.GetTeamLogo(team, ImageSize.Small), "", "" });
                // Row values: 1-based rank, name with a leading space, injury type spaced by
                // ToSpaceCapital, and time left counted from today's date.
                informations.Add(new string[] { (i + 1).ToString(), " " + a.ShortName, injury.InjuryType.ToString().ToSpaceCapital(), injury.GetTimeLeft(SportLeague.Instance.Today.Date).ToString() });
                ids.Add(a.Id);
            }
            string[] headers = new string[] { "", "NAME", "INJURY", "DAYS" };
            InjuredListview = new DataListView(informations, headers, Theme.RowColor, Theme.AlternateRowColor);
            // The rank column gets width 0, yet its text still drives the tap lookup.
            InjuredListview.Width = new int[] { 0, 120, 100, 120 };
            InjuredListview.HeaderBackgroundColor = Controller.GetSecondaryColor(ActiveTeam);
            InjuredListview.HeaderTextColor = Color.White;
            InjuredListview.AddImages(imgurls);
            // Ids are stored in row order, so the row ranked r maps to id index r - 1.
            InjuredListview.SetId(ids);
            InjuredListview.SetIsBounceEnabled(false);
            InjuredListview.TextAlignment = new TextAlignment[4] { TextAlignment.Center, TextAlignment.Start, TextAlignment.Center, TextAlignment.Center };
            InjuredListview.Press = ListView_ItemTapped2;
            InjuredListview.LongPress = InjuryLongPress;
            InjuredListview.Build();
            injuryContainer.Children.Clear();
            injuryContainer.Children.Add(InjuredListview);
        }
        /// <summary>
        /// Lists the active team's top five point leaders, with playoff figures when Playoff is
        /// true; Constructor sets Playoff before calling this.
        /// </summary>
        public void SetPlayerStats()
        {
            List<Athlete> leaders = ActiveTeam.GetPointLeaders(5, Playoff);
            StatsListview = LayoutFactory.GetSkaterStatsListView(leaders, SportLeague.Instance.ActiveLeague, false, Playoff);
            StatsListview.SetIsBounceEnabled(false);
            StatsListview.Press = ListView_ItemTapped;
            StatsListview.LongPress = PlayerLongPress;
            StatsListview.Build();
            playerStatsContainer.Children.Clear();
            playerStatsContainer.Children.Add(StatsListview);
        }
        /// <summary>
        /// Parses the tapped row's rank text and opens that injured athlete's card; rank 3 reads id
        /// index 2.
        /// </summary>
        private void ListView_ItemTapped2(object o)
        {
            int rank = Convert.ToInt32(((IOnClick)o).Text);
            int id = InjuredListview.GetId(rank - 1);
            Controller.Push(new PlayerCard(SportLeague.Instance.GetPlayer(id)));
        }
        /// <summary>
        /// A long press on a leader row opens the same player card as a tap.
        /// </summary>
        private void PlayerLongPress(object o)
        {
            int rank = Convert.ToInt32(((IOnClick)o).Text) - 1;
            Controller.Push(new PlayerCard(SportLeague.Instance.GetPlayer(StatsListview.GetId(rank))));
        }
        /// <summary>
        /// A long press on an injury row opens the same card as a tap.
        /// </summary>
        private void InjuryLongPress(object o)
        {
            int rank = Convert.ToInt32(((IOnClick)o).Text) - 1;
            Controller.Push(new PlayerCard(SportLeague.Instance.GetPlayer(InjuredListview.GetId(rank))));
        }
        /// <summary>
        /// A long press on a standing row opens the team card for the id at rank minus one.
        /// </summary>
        private void TeamLongPress(object o)
        {
            int rank = Convert.ToInt32(((IOnClick)o).Text) - 1;
            Controller.Push(new TeamCard(SportLeague.Instance.GetTeam(TeamListview.GetId(rank))));
        }
        /// <summary>
        /// Parses the tapped leader's rank and opens the player card for the id at rank minus one.
        /// </summary>
        private void ListView_ItemTapped(object o)
        {
            int rank = Convert.ToInt32(((IOnClick)o).Text);
            int id = StatsListview.GetId(rank - 1);
            Controller.Push(new PlayerCard(SportLeague.Instance.GetPlayer(id)));
        }
        /// <summary>
        /// Builds the active team's division standing from the major or minor team list, ranked by
        /// GetStanding with ApaStanding, showing rank, city, games, wins, losses, percentage and
        /// games back.
        /// </summary>
        public void SetTeamStanding()
        {
            List<string[]> informations = new List<string[]>();
            List<string[]> imgurls = new List<string[]>();
            List<int> ids = new List<int>();
            List<LegacyTeam> standing = null;
            if(SportLeague.Instance.ActiveLeague == LeagueId.Major)
            {
                standing = SportLeague.Instance.GetStanding(SportLeague.Instance.TeamList.Where(x => x.Division == ActiveTeam.Division).ToList(), StandingType.ApaStanding);
            }
            else
            {
                standing = SportLeague.Instance.GetStanding(SportLeague.Instance.MinorTeamList.Where(x => x.Division == ActiveTeam.Division).ToList(), StandingType.ApaStanding);
            }
            for (int i = 0; i < standing.Count(); i++)
            {
                LegacyTeam team = standing[i];
                TeamStats stats = team.Stats as TeamStats;
                // The zero check reads the active team's games, not each row's; before it has
                // played, every row shows zeros and "-" for games back.
                if (ActiveTeam.Stats.GamePlayed == 0)
                {
                    informations.Add(new string[] { (i + 1).ToString(), team.ShortCity, "0", "0", "0", "0", "-" });
                }
                else
                {
                    // Games back is measured against the first-ranked team, standing[0].
                    informations.Add(new string[] { (i + 1).ToString(), team.ShortCity, stats.GamePlayed.ToString(), stats.Win.ToString(), stats.Loss.ToString(), stats.FormattedPointPercentage, stats.GetFormattedGamesBack(standing[0].Stats) });
                }
                imgurls.Add(new string[] { "", Controller.GetTeamLogo(team, ImageSize.Small), "", "", "", "", "" });
                ids.Add(team.Id);
            }
            string[] headers = new string[] { "#", "TEAM", "GP", "W", "L", "W%", "GB" };
            TeamListview = new DataListView(informations, headers, Theme.RowColor, Theme.AlternateRowColor);
            TeamListview.Width = new int[7] { Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.Name), Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.DoubleStat) };
            TeamListview.AddImages(imgurls);
            TeamListview.SetId(ids);
            TeamListview.HeaderBackgroundColor = Controller.GetSecondaryColor(ActiveTeam);
            TeamListview.HeaderTextColor = Color.White;
            TeamListview.LongPress = TeamLongPress;
            TeamListview.Press = ListView_ItemTapped1;
            // Long labels for the seven columns, in header order.
            TeamListview.SetInformations(new List<string> { "Rank", "Team", "Games Played", "Wins", "Losses", "Points percentage", "Games back" });
            TeamListview.SetIsBounceEnabled(false);
            TeamListview.TextAlignment = new TextAlignment[7] { TextAlignment.Center, TextAlignment.Start, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center};
            TeamListview.Build();
            teamStandingContainer.Children.Clear();
            teamStandingContainer.Children.Add(TeamListview);
            // When the expansion flag is set and the year is 2018, the standing block, its content
            // and its view-more link are hidden.
            if(SportLeague.Instance.Expansion && SportLeague.Instance.Year == 2018)
            {
                teamStandingContainer.Children.Clear();
                blockTeamStanding.IsVisible = false;
                teamStandingViewMore.IsVisible = false;
            }
        }
        /// <summary>
        /// Parses the tapped standing row's rank and opens the team card for the id at rank minus
        /// one.
        /// </summary>
        private void ListView_ItemTapped1(object o)
        {
            int rank = Convert.ToInt32(((IOnClick)o).Text) - 1;
            int id = TeamListview.GetId(rank);
            Controller.Push(new TeamCard(SportLeague.Instance.GetTeam(id)));
        }
        /// <summary>
        /// Builds a two-column summary without headers: record, cap space when the salary cap is
        /// on, contracts used against the league maximum, status and average age.
        /// </summary>
        public void SetMyTeamContainer()
        {
            List<string[]> infos = new List<string[]>();
            if (this.ActiveTeam.Stats.GamePlayed == 0)
            {
                infos.Add(new string[] { " Record", "(0 - 0 - 0)" });
            }
            else
            {
                infos.Add(new string[] { " Record", ActiveTeam.Stats.GetString() + " " });
            }
            if (SportLeague.Instance.GameConfig.SalaryCap)
            {
                // If cap space throws, that row is left out and each player's daily cap hit is
                // computed alone to log which one fails, with its contract length and salary
                // count; the rest of the summary still builds.
                try
                {
                    infos.Add(new string[] { " Cap space", Conv.ToString(UserTeam.CapSpace) + " " });
                }
                catch (Exception)
                {
                    foreach (var item in UserTeam.LineUp.TeamPlayers)
                    {
                        try
                        {
                            item.GetDailyCapHit();
                        }
                        catch (Exception)
                        {
                            DependencyService.Get<IHLM>().LogException("OFFICE EXCEPTION: " + item.ShortName + " " + item.Contract.Length.ToString() + " " + item.Contract.Salaries.Length.ToString());
                        }
                    }
                }
            }
            // Shown as used/max, for example 13 of 15 gives "13/15 ".
            infos.Add(new string[] { " Contracts", UserTeam.NumberContract(false).ToString() + "/" + SportLeague.Instance.MaxContract.ToString() + " " });
            infos.Add(new string[] { " Status", UserTeam.Status.ToString() + " " });
            infos.Add(new string[] { " Average age", UserTeam.GetFormattedAverageAge() + " " });
            DataListView list = new DataListView(infos, null, Theme.RowColor, Theme.AlternateRowColor)
            {
                Width = new int[] { 100, 100 }
            };
            list.TextAlignment = new TextAlignment[2] { TextAlignment.Start, TextAlignment.End };
            list.SetIsBounceEnabled(false);
            list.Build();
            myTeamContainer.Children.Clear();
            myTeamContainer.Children.Add(list);
        }
        /// <summary>
        /// Rebuilds the quick-navigation badges from today's action labels; each badge pushes the
        /// page matching its exact label, and a label not listed below does nothing on touch.
        /// </summary>
        void SetQuickNav()
        {
            layoutQuickNav.Children.Clear();
            foreach (string s in SportLeague.Instance.Today.GetTodayActions())
            {
                Badge badge = new Badge()
                {
                    CornerRadius = 12,
                    Text = s,
                    FontSize = 13,
                };
                badge.SetPadding(new Thickness(10, 5));
                layoutQuickNav.Children.Add(badge);
                // On gamepad focus the badge scrolls into view; the casts require layoutQuickNav
                // to be a StackLayout placed directly inside a ScrollView.
                badge.OnSelectAction = () =>
                {
                    StackLayout parent = (StackLayout)badge.Parent;
                    ScrollView baseParent = (ScrollView)parent.Parent;
                    baseParent.ScrollToAsync(badge, ScrollToPosition.MakeVisible, true);
                };
                badge.AddTouch(() =>
                {
                    // Each badge's handler compares its own label s, captured per loop iteration.
                    if (s == "CALENDAR")
                    {
                        Controller.Push(new Calendar());
                    }
                    else if (s == "SCOUTS")
                    {
                        Controller.Push(new Staff(1));
                    }
                    else if (s == "CAREER")
                    {
                        Controller.Push(new Career());
                    }
                    else if (s == "SEARCH")
                    {
                        Controller.Push(new Search());
                    }
                    else if (s == "ROSTER MOVE")
                    {
                        Controller.Push(new RosterMove());
                    }
                    else if (s == "CONTRACT")
                    {
                        Controller.Push(new Contract());
                    }
                    else if (s == "FREE AGENCY")
                    {
                        Controller.Push(new FreeAgency());
                    }
                    else if (s == "AWARDS")
                    {
                        Controller.Push(new Awards());
                    }
                    else if (s == "LINEUP")
                    {
                        Controller.Push(new Lineup());
                    }
                    else if (s == "PLAYOFFS")
                    {
                        Controller.Push(new Playoffs());
                    }
                    else if (s == "PLAYOFFS STATS")
                    {
                        // PLAYOFFS STATS opens PlayerStats with argument 1, the same target the
                        // stats link uses during playoffs.
                        Controller.Push(new PlayerStats(1));
                    }
                    else if (s == "TRADE")
                    {
                        Controller.Push(new Trade(false));
                    }
                    else if (s == "TEAM STANDING")
                    {
                        Controller.Push(new TeamStanding());
                    }
                    else if (s == "PLAYER STATS")
                    {
                        Controller.Push(new PlayerStats());
                    }
                });
            }
        }
        void OnDaySimmed()
        {
        }
        void AddPlayoffsMatchup(object o)
        {
        }
        void IsSimming(bool simming)
        {
        }
        void RemovePlayoffs(object o)
        {
        }
        void NewYear()
        {
        }
        /// <summary>
        /// Rebuilds the whole page after a simulation stops; BeginInvokeOnMainThread queues the
        /// rebuild on the UI thread, so the callback can be raised from any thread.
        /// </summary>
        void OnSimulationStopped()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                Constructor();
            });
        }
        /// <summary>
        /// A pause refreshes the page the same way as a stop.
        /// </summary>
        void OnSimulationPaused()
        {
            OnSimulationStopped();
        }
        #region gestures

        /// <summary>
        /// Binds taps and presses. Each calendar cell opens a SimulationBottomSheet for its day,
        /// passing this page's simulation callbacks; the other handlers open team, stats, standing,
        /// injury and career pages.
        /// </summary>
        public override void SetGestures()
        {
            // cal1.Day is read inside the handler, so after SetCalendar moves the window the tap
            // targets the new day without rebinding.
            cal1.Tapped = async () =>
            {
                Renderer.SimulationBottomSheet bs = new SimulationBottomSheet(cal1.Day, OnDaySimmed, IsSimming, AddPlayoffsMatchup, RemovePlayoffs, NewYear, OnSimulationStopped, OnSimulationPaused, false);
                await PopupNavigation.Instance.PushAsync(bs.BuildDefault()).ConfigureAwait(true);
            };
            cal2.Tapped = async () =>
            {
                Renderer.SimulationBottomSheet bs = new SimulationBottomSheet(cal2.Day, OnDaySimmed, IsSimming, AddPlayoffsMatchup, RemovePlayoffs, NewYear, OnSimulationStopped, OnSimulationPaused, false);
                await PopupNavigation.Instance.PushAsync(bs.BuildDefault()).ConfigureAwait(true);
            };
            cal3.Tapped = async () =>
            {
                Renderer.SimulationBottomSheet bs = new SimulationBottomSheet(cal3.Day, OnDaySimmed, IsSimming, AddPlayoffsMatchup, RemovePlayoffs, NewYear, OnSimulationStopped, OnSimulationPaused, false);
                await PopupNavigation.Instance.PushAsync(bs.BuildDefault()).ConfigureAwait(true);
            };
            cal4.Tapped = async () =>
            {
                Renderer.SimulationBottomSheet bs = new SimulationBottomSheet(cal4.Day, OnDaySimmed, IsSimming, AddPlayoffsMatchup, RemovePlayoffs, NewYear, OnSimulationStopped, OnSimulationPaused, false);
                await PopupNavigation.Instance.PushAsync(bs.BuildDefault()).ConfigureAwait(true);
            };
            cal5.Tapped = async () =>
            {
                Renderer.SimulationBottomSheet bs = new SimulationBottomSheet(cal5.Day, OnDaySimmed, IsSimming, AddPlayoffsMatchup, RemovePlayoffs, NewYear, OnSimulationStopped, OnSimulationPaused, false);
                await PopupNavigation.Instance.PushAsync(bs.BuildDefault()).ConfigureAwait(true);
            };
            cal6.Tapped = async () =>
            {
                Renderer.SimulationBottomSheet bs = new SimulationBottomSheet(cal6.Day, OnDaySimmed, IsSimming, AddPlayoffsMatchup, RemovePlayoffs, NewYear, OnSimulationStopped, OnSimulationPaused, false);
                await PopupNavigation.Instance.PushAsync(bs.BuildDefault()).ConfigureAwait(true);
            };
            cal7.Tapped = async () =>
            {
                Renderer.SimulationBottomSheet bs = new SimulationBottomSheet(cal7.Day, OnDaySimmed, IsSimming, AddPlayoffsMatchup, RemovePlayoffs, NewYear, OnSimulationStopped, OnSimulationPaused, false);
                await PopupNavigation.Instance.PushAsync(bs.BuildDefault()).ConfigureAwait(true);
            };
            LayoutFactory.ClearPressAndLongPress(teamBackgroundColor);
            LayoutFactory.SetPress(teamBackgroundColor, () =>
            {
                Controller.Push(new TeamCard(ActiveTeam));
            });
            // Playoff is read on click, so the link follows the latest rebuild.
            playerStatsViewMore.OnClick = () =>
            {
                if (Playoff)
                    Controller.Push(new PlayerStats(1));
                else
                    Controller.Push(new PlayerStats());
            };
            teamStandingViewMore.OnClick = () =>
            {
                Controller.Push(new TeamStanding());
            };
            // The injury link is wired through both OnClick and a press gesture, each opening
            // InjuryReserve.
            injuryViewMore.OnClick = () =>
            {
                Controller.Push(new InjuryReserve());
            };
            LayoutFactory.ClearPressAndLongPress(injuryViewMore);
            LayoutFactory.SetPress(injuryViewMore, () =>
            {
                Controller.Push(new InjuryReserve());
            });
            LayoutFactory.ClearPressAndLongPress(stkHigher);
            LayoutFactory.ClearPressAndLongPress(stkLower);
            // PlayoffSerie is read when pressed, not when bound, so it reflects the latest
            // rebuild.
            LayoutFactory.SetPressAndLongPress(stkHigher, () => 
            { 
                Controller.Push(new TeamCard(PlayoffSerie.Higher)); 
            });
            LayoutFactory.SetPressAndLongPress(stkLower, () => 
            { 
                Controller.Push(new TeamCard(PlayoffSerie.Lower)); 
            });
            btnCareer.OnClick = () =>
            {
                Controller.Push(new Career());
            };
        }
        #endregion

        /// <summary>
        /// The league toolbar item exists only when the minor league is enabled and follows the
        /// same offseason rule as the Y button.
        /// </summary>
        public override void SetToolbar()
        {
            if (SportLeague.Instance.GameConfig.MinorLeague)
            {
                InitToolbar();
                AddToolbarItem("League", "icrenew", () =>
                {
                    if (!SportLeague.Instance.Today.OffSeason)
                    {
                        Controller.App.OnLeagueChanged();
                    }
                    else
                    {
                        PopupNavigation.Instance.PushAsync(new Notification("Minor League will be available on september 1st", Enumerable.NotificationType.Error));
                    }
                });
            }
        }
        /// <summary>
        /// Rebuilds when the day or league changed since the last rebuild, such as after simulating
        /// from another page; the rebuild refreshes DayId and LeagueId, so a later return with no
        /// change does nothing here.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (DayId != SportLeague.Instance.Today.Id || LeagueId != SportLeague.Instance.ActiveLeague)
            {
                OnSimulationStopped();
                SetColors();
                SetGameController();
            }
            // The stored callback fires on the first appearance only and is cleared so later
            // appearances skip it.
            if (OnAppearingAction != null)
            {
                OnAppearingAction();
                OnAppearingAction = null;
            }
        }
    }
}
#endregion
