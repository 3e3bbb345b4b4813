/*
 * Renders a staff screen with two tabs: a coaching tab with an employed-coach table and a table of
 * the ten best unemployed coaches, and a scouting tab with scout items, salary and roster totals
 * and per-country assignment counts. When the staff cap is enabled, a third bottom-nav entry opens
 * a budget popup. SetPage builds each tab only on its first visit, using the CoachLoaded and
 * ScoutsLoaded flags, and then rebuilds the game-controller navigation grid from whichever list
 * views and items currently exist. Popup actions such as promote, fire, negotiate and hire change
 * the shared league and team model and then call RefreshCoaches or Refresh. Those two methods
 * recompute the labels, recreate the lists and rewire the controller grid, in that order.
 */
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using BasketballLegacyManager.Model;
using BasketballLegacyManager.Utils;
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Lists;
using BLM21.Notifications;
using BLM21.Renderer;
using BLM21.Visual;
using LegacyCore.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LegacyCore.Model;

namespace BLM21.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Staff : HLMPage
    {
        /// <summary>
        /// Lazy-build flags: SetPage runs ConstructorCoach or ConstructorScouts only while the
        /// matching flag is false, and each constructor sets its own flag first.
        /// </summary>
        bool CoachLoaded { get; set; }
        bool ScoutsLoaded { get; set; }

        /// <summary>
        /// Kept alongside scoutContainer so that auto-assign can update each item's assignment text
        /// without rebuilding the list.
        /// </summary>
        List<ScoutItem> ScoutItems { get; set; }

        /// <summary>
        /// Both tables are recreated on every refresh, and SetGameController registers whichever
        /// instances these properties hold at the time it runs.
        /// </summary>
        DataListView EmployedCoachListView { get; set; }
        DataListView UnemployedCoachListView { get; set; }

        /// <summary>
        /// Active tab: 0 is coaches and 1 is scouts; SetGameController and the thumbstick handler
        /// treat any value other than 0 as the scouts tab.
        /// </summary>
        int Page { get; set; }

        /// <summary>
        /// The page argument picks the first tab shown; only that tab's content is built here, and
        /// the other tab is built when it is first opened.
        /// </summary>
        public Staff(int page = 0) : base(true)
        {
            InitializeComponent();
            ad.AddBlock();
            // The Budget tab exists only when the staff cap is enabled, which matches
            // SetUniqueGestures wiring bottom-nav index 2 under the same condition.
            if(SportLeague.Instance.GameConfig.StaffCapDisabled)
            {
                bottomNav.AddPages(new List<string>() { "Coaches", "Scouts"});
            } else
            {
                bottomNav.AddPages(new List<string>() { "Coaches", "Scouts", "Budget" });
            }
           
            Render();
            // Both flags must be false when SetPage runs so that the requested tab gets built.
            ScoutsLoaded = false;
            CoachLoaded = false;

            btnHire.OnClick = BtnHire_Clicked;

            // SetPage ends with SetGameController, so the controller grid is ready as soon as
            // construction finishes.
            SetPage(page);
        }
        /// <summary>
        /// Installs the controller handlers for the current tab and rebuilds the navigation grid;
        /// it must run after the lists and scout items it registers have been created.
        /// </summary>
        private void SetGameController()
        {
            // The X button forwards to the focused item's long-click action, which opens a coach
            // or scout card; the exact-type checks mean subclasses of these items are ignored.
            this.ButtonX = () => {
                var obj = GameControllerArray.Get();
                if (obj != null && obj.GetType() == typeof(ScoutItem))
                {
                    ((ScoutItem)obj).OnLongClick();
                }
                else if (obj != null && obj.GetType() == typeof(RowItem))
                {
                    ((RowItem)obj).OnLongClick();
                }
            };

            // On the coaches tab, a horizontal deflection of at least 0.5 scrolls the focused
            // row's table sideways and ignores y; smaller x values scroll the page vertically. For
            // example, (0.6, -0.9) scrolls sideways only, while (0.3, -0.9) scrolls vertically.
            this.LeftThumbStick = (x, y) =>
            {
                if (Page == 0)
                {
                    if (Math.Abs(x) >= 0.5)
                    {
                        var obj = GameControllerArray.Get();

                        if (obj != null && obj.GetType() == typeof(RowItem))
                        {
                            // Rows whose Meta is 0 scroll the employed table; any other Meta value
                            // scrolls the unemployed table.
                            if (((RowItem)obj).Meta == 0)
                            {
                                LayoutFactory.ScrollViewScrollX(EmployedCoachListView, stkCoachesListView, x);
                            } else
                            {
                                LayoutFactory.ScrollViewScrollX(UnemployedCoachListView, stkUemployedCoachesListView, x);
                            }
                        }
                    }
                    else
                    {
                        LayoutFactory.ScrollViewScroll(svCoach, svCoachLayout, y);
                    }
                } else
                {
                    LayoutFactory.ScrollViewScroll(svScout, svScoutLayout, y);
                }
            };

            // if left is false then its a right shoulder
            this.Shoulder = (left) => {
                // Right shoulder moves from coaches to scouts, and from scouts to the budget
                // popup; left shoulder moves from coaches to the budget popup, and from scouts
                // back to coaches.
                if(left == false)
                {
                    if(Page == 0)
                    {
                        SetPage(1);
                    } else if(Page == 1)
                    {
                        Controller.PushNotification(new AlertStaffSalaryNotification(OnBugdetExit));
                    }
                } else
                {
                    if (Page == 0)
                    {
                        Controller.PushNotification(new AlertStaffSalaryNotification(OnBugdetExit));

                    }
                    else if (Page == 1)
                    {
                        SetPage(0);
                    }
                }
                    
            };

            // Rows are cleared first because this method runs again on every tab switch and
            // refresh; otherwise stale rows would pile up.
            GameControllerArray.ClearRows();
            // Coaches tab navigation order is employed table, then the view-more label, then the
            // unemployed table, with focus starting at the first row.
            if (Page == 0)
            {
                GameControllerArray.ScrollView = svCoach;

                GameControllerArray.AddListview(EmployedCoachListView);

                GameControllerArray.AddRow(new List<Control.IGameController>() { lblCoachViewMore });

                GameControllerArray.AddListview(UnemployedCoachListView);

                GameControllerArray.SetActive(0, 0);
            }
            else
            {
                // Scouts tab navigation order is auto-assign, then hire, then one row per scout
                // item in display order, with focus starting on the hire button.
                GameControllerArray.ScrollView = svScout;

                GameControllerArray.AddRow(new List<Control.IGameController>() { lblAutoAssign });
                GameControllerArray.AddRow(new List<Control.IGameController>() { btnHire });
                foreach (var child in scoutContainer.Children)
                {
                    // The cast relies on SetScoutList adding only ScoutItem children to
                    // scoutContainer.
                    GameControllerArray.AddRow(new List<Control.IGameController>() { (ScoutItem)child });
                }

                GameControllerArray.SetActive(btnHire);
            }
        }

        #region HANDLING COACHES
        /// <summary>
        /// Builds the coaching tab: it sets the loaded flag, applies theme font sizes, decides
        /// whether to show the expiring notice, then fills the summary and both tables.
        /// </summary>
        public void ConstructorCoach()
        {
            this.CoachLoaded = true;

            this.lblSalaryCoaches.FontSize = Controller.Theme.TextSize;
            this.lblRosterCoaches.FontSize = Controller.Theme.TextSize;
            this.lblCoachViewMore.FontSize = Controller.Theme.BigTextSize;

            // CHECK FOR COACHES EXPIRING
            if (this.UserTeam.GetCoaches().Where(x => x != null && x.Contract != null).Where(x => x.Contract.Length == 0).Count() > 0)
            {
                // A contract with Length 0 counts as expiring, and null coaches and null contracts
                // are skipped; the notice is turned on only here, when the tab is first built.
                this.lblExpiringInfo.IsVisible = true;
            }

            SetInfoCoaches();

            SetEmployedCoaches();

            SetUnemployedCoaches();
        }

        /// <summary>
        /// Builds four parallel per-row lists (cell text, coach id, colors and fonts) into a
        /// DataListView. Column 0 holds the row index as text; the press handlers parse it back and
        /// map it through the SetId list to a coach id.
        /// </summary>
        public void SetEmployedCoaches()
        {
            List<string[]> rslt = new List<string[]>();
            List<int> id = new List<int>();
            // Eleven columns, where index 5 is CONTRACT, 6 is OVR, 7 to 9 are OFF/DEF/DEV and 10
            // is MATCH; the Width, TextAlignment and SetInformations arrays must keep the same
            // length and order.
            string[] header = new string[] { "", "NAME", "AGE", "ROLE", "STYLE", "CONTRACT", "OVR", "OFF", "DEF", "DEV", "MATCH" };
            List<Xamarin.Forms.Color[]> color = new List<Color[]>();
            List<Xamarin.Forms.FontAttributes[]> fontAttribute = new List<FontAttributes[]>();

            int cnt = 0;
            List<LegacyCoach> coaches = UserTeam.GetCoaches();
            // Null slots are dropped before numbering, so cnt matches each coach's row position
            // and index in the id list.
            coaches.RemoveAll(x => x == null);
            foreach(BasketballLegacyManager.Model.Coach c in coaches)
            {
                // ARRAYS FOR LISTVIEW
                string contract = c.Contract.Short();
                Color[] textColorArray = LayoutFactory.GenerateTextColorArray(header.Length);
                FontAttributes[] faArray = LayoutFactory.GenerateFontAttributeArray(header.Length, FontAttributes.None);

                // EXPIRING
                if(c.Contract.Length == 0)
                {
                    // An expiring contract replaces the short contract text with a bold red
                    // "Expiring" in column 5.
                    contract = "Expiring";
                    faArray[5] = FontAttributes.Bold;
                    textColorArray[5] = Color.Red;
                }

                // DATA
                rslt.Add(new string[] { cnt.ToString(), " " + c.ShortName, c.Age.ToString(), c.EmployedRole.GetShortString(), Controller.GetPlayStyleString(c.Style), contract, c.OverallString(), c.ToLetter(c.Offense), c.ToLetter(c.Defense), c.ToLetter(c.Development), c.GetMatch(UserTeam.Status, UserTeam.PlayStyle).ToString() + "%" });
                
                // DATA UNIQUE ID
                id.Add(c.Id);

                // DATA COLOR
                if (c.Overall == 9)
                {
                    textColorArray[6] = Controller.GetColor(Motivation.Excellent);
                } else if(c.Overall >= 7)
                {
                    textColorArray[6] = Controller.GetColor(Motivation.High);
                } else if(c.Overall >= 4)
                {
                    textColorArray[6] = Controller.GetColor(Motivation.Medium);
                } else if (c.Overall >= 1)
                {
                    textColorArray[6] = Controller.GetColor(Motivation.Low);
                }
                else
                {
                    textColorArray[6] = Controller.GetColor(Motivation.Useless);
                }
                faArray[6] = FontAttributes.Bold;

                // Attribute i colors column 7+i, so the first three attributes line up with OFF,
                // DEF and DEV. Bands here are ≥8 Excellent, 6–7 High, 4–5 Medium, 2–3 Low and
                // below 2 Useless, so a 7 is High.
                for (int i = 0; i < c.Attributes.Length; i++)
                {
                    if (c.Attributes[i] >= 8)
                    {
                        textColorArray[7 + i] = Controller.GetColor(Motivation.Excellent);
                    }
                    else if (c.Attributes[i] >= 6)
                    {
                        textColorArray[7 + i] = Controller.GetColor(Motivation.High);
                    }
                    else if (c.Attributes[i] >= 4)
                    {
                        textColorArray[7 + i] = Controller.GetColor(Motivation.Medium);
                    }
                    else if (c.Attributes[i] >= 2)
                    {
                        textColorArray[7 + i] = Controller.GetColor(Motivation.Low);
                    }
                    else
                    {
                        textColorArray[7 + i] = Controller.GetColor(Motivation.Useless);
                    }
                    faArray[7 + i] = FontAttributes.Bold;
                }

                color.Add(textColorArray);
                fontAttribute.Add(faArray);
                cnt++;
            }

            EmployedCoachListView = new DataListView(rslt, header, Theme.RowColor, Theme.AlternateRowColor, ListViewCachingStrategy.RecycleElement);

            // A width of 0 hides column 0, the row-index column the press handlers read.
            EmployedCoachListView.Width = new int[] {
                0,
                Controller.GetListWidth(ListWidth.Name), // name
                Controller.GetListWidth(ListWidth.DoubleStat), // AGE
                Controller.GetListWidth(ListWidth.TripleStat), // ROLE
                Controller.GetListWidth(ListWidth.TripleStat), // STYLE
                Controller.GetListWidth(ListWidth.Contract), // CONTRACT
                Controller.GetListWidth(ListWidth.DoubleStat), // OVR
                Controller.GetListWidth(ListWidth.DoubleStat), // OFF
                Controller.GetListWidth(ListWidth.DoubleStat), // DEF
                Controller.GetListWidth(ListWidth.DoubleStat), // DEV
                Controller.GetListWidth(ListWidth.TripleStat) // MATCH
            };

            EmployedCoachListView.TextAlignment = new TextAlignment[] {
                TextAlignment.Center,
                TextAlignment.Start,
                TextAlignment.Center,
                TextAlignment.Center,
                TextAlignment.Center,
                TextAlignment.Center,
                TextAlignment.Center,
                TextAlignment.Center,
                TextAlignment.Center,
                TextAlignment.Center,
                TextAlignment.Center
            };

            // Row i maps to id[i], which is the coach id that the press handlers look up in the
            // league.
            EmployedCoachListView.SetId(id);
            EmployedCoachListView.HeaderBackgroundColor = Controller.GetSecondaryColor(UserTeam);
            EmployedCoachListView.TextColor = color;
            EmployedCoachListView.SetInformations(new List<string>() { "", "Name", "Age", "Role", "Style", "Contract", "Overall", "Offense", "Defense", "Development", "Match" });
            EmployedCoachListView.FontAttributes = fontAttribute;

            EmployedCoachListView.SetIsBounceEnabled(false);

            EmployedCoachListView.Press = EmployedCoachListViewPress;
            EmployedCoachListView.LongPress = EmployedCoachListViewLongPress;

            // Build runs after every property is set, so widths, colors and handlers are all
            // applied to the rendered table.
            EmployedCoachListView.Build();

            // Clearing first replaces any previous table instead of stacking a second one.
            stkCoachesListView.Children.Clear();
            stkCoachesListView.Children.Add(EmployedCoachListView);
        }

        /// <summary>
        /// Parses the pressed row's index, maps it to a coach id and opens that coach's card.
        /// </summary>
        private void EmployedCoachListViewLongPress(object o)
        {
            int ind = Convert.ToInt32(((IOnClick)o).Text);
            Controller.Push(new CoachCard(SportLeague.Instance.GetCoach(EmployedCoachListView.GetId(ind)) as BasketballLegacyManager.Model.Coach));   
        }

        /// <summary>
        /// Shows an action menu for an employed coach. An associate can be promoted when the team
        /// has no head coach; an assistant can be promoted when the coach count is below
        /// MAX_COACH_TOTAL and their contract is not expiring.
        /// </summary>
        private async void EmployedCoachListViewPress(object o)
        {
            int ind = Convert.ToInt32(((IOnClick)o).Text);
            BasketballLegacyManager.Model.Coach coach = SportLeague.Instance.GetCoach(EmployedCoachListView.GetId(ind)) as BasketballLegacyManager.Model.Coach;

            bool promotable = false;
            if(coach.EmployedRole == CoachingRole.Associate && (this.UserTeam as Team).HeadCoach == null)
            {
                promotable = true;
            } else if(coach.EmployedRole == CoachingRole.Assistant &&UserTeam.GetCoachCount() < SportLeague.Instance.MAX_COACH_TOTAL && coach.Contract.Length > 0)
            {
                promotable = true;
            }

            List<CustomButton> buttons = null;
            List<String> texts = new List<string>();
            List<bool> red = new List<bool>();

            texts.Add("FIRE");
            texts.Add("PROFILE");

            if(promotable)
            {
                // Insert(0) puts optional actions before FIRE and PROFILE; when both apply, the
                // order becomes NEGOTIATION, PROMOTE, FIRE, PROFILE.
                texts.Insert(0, "PROMOTE");
            }
            if(coach.Contract.Length == 0)
            {
                texts.Insert(0, "NEGOTIATION");
            }
            for (int i = 0; i < texts.Count; i++)
            {
                red.Add(false);
            }
            buttons = LayoutFactory.GetButtons(texts, red);
            // DIALOG
            // CONTRACT
            int k = 0;
            if (coach.Contract.Length == 0)
            {
                // Negotiation closes the menu and opens the coach card with a callback that
                // refreshes the coaching tab when the card reports back.
                buttons[0].OnClick = async () =>
                {
                    await PopupNavigation.Instance.PopAsync();
                    Controller.Push(new CoachCard(coach, () =>
                    {
                        this.RefreshCoaches();
                    }));
                };
                k++;
            }
            if (promotable)
            {
                buttons[k].OnClick = async () =>
                {
                    // Target role defaults to Head. An assistant becomes Associate if either the
                    // associate or the assistant slot is empty; for example, with both slots
                    // filled, the assistant goes to Head.
                    CoachingRole role = CoachingRole.Head;
                    if (coach.EmployedRole == CoachingRole.Assistant)
                    {
                        if ((this.UserTeam as Team).AssociateCoach == null || (this.UserTeam as Team).AssistantCoach == null)
                        {
                            role = CoachingRole.Associate;
                        }
                    }
                    coach.Promote((int)role, UserTeam);
                    // The tables are refreshed before the menu closes, so the promoted coach shows
                    // in the new role right away.
                    RefreshCoaches();
                    await PopupNavigation.Instance.PopAsync();
                };
                k++;
            }
            // Firing asks for confirmation in a second dialog. Confirming fires the coach,
            // rebuilds the tables, closes the dialog and then shows a success notification.
            buttons[k].OnClick = async () =>
            {
                await PopupNavigation.Instance.PopAsync();
                List<CustomButton> confirmButtons = LayoutFactory.GetYesButton();
                confirmButtons[0].OnClick = async () =>
                {
                    coach.Fire();
                    RefreshCoaches();
                    await PopupNavigation.Instance.PopAsync();
                    await PopupNavigation.Instance.PushAsync(new Notification(coach.FullName + " has been fired", NotificationType.Success));
                };
                await PopupNavigation.Instance.PushAsync(new Alert(SportLeague.Instance.ActiveTeam, "Are you sure?", "", confirmButtons, false, false));
            };
            buttons[k + 1].OnClick = async () =>
            {
                await PopupNavigation.Instance.PopAsync();
                Controller.Push(new CoachCard(coach));
            };

            // The menu is shown with the team's styling and the coach's full name as its title.
            await PopupNavigation.Instance.PushAsync(new Alert(UserTeam, coach.FullName, "", buttons, false, true), true);
        }

        /// <summary>
        /// Same index-to-id lookup as the employed long-press, using the unemployed table's id
        /// list.
        /// </summary>
        private void UnemployedCoachListViewLongPress(object o)
        {
            int ind = Convert.ToInt32(((IOnClick)o).Text);
            Controller.Push(new CoachCard(SportLeague.Instance.GetCoach(UnemployedCoachListView.GetId(ind)) as BasketballLegacyManager.Model.Coach));
        }

        /// <summary>
        /// Lists the ten unemployed coaches with the highest overall from the league-wide pool. The
        /// extra INTEREST column at index 6 shifts OVR to 7 and the attributes to 8+i. It shows the
        /// coach's Role and asking contract rather than an employed role and contract.
        /// </summary>
        public void SetUnemployedCoaches()
        {
            List<string[]> rslt = new List<string[]>();
            List<int> id = new List<int>();
            string[] header = new string[] { "", "NAME", "AGE", "ROLE", "STYLE", "CONTRACT", "INTEREST", "OVR", "OFF", "DEF", "DEV", "MATCH" };
            List<Xamarin.Forms.Color[]> color = new List<Color[]>();
            List<Xamarin.Forms.FontAttributes[]> fontAttribute = new List<FontAttributes[]>();

            int cnt = 0;
            // Recomputed on each refresh, so a newly hired coach drops out and the next-best
            // unemployed coach takes their place.
            foreach (BasketballLegacyManager.Model.Coach c in SportLeague.Instance.CoachList.Where(x => !x.Employed).OrderByDescending(x => x.Overall).Take(10))
            {
                rslt.Add(new string[] { cnt.ToString(), " " + c.ShortName, c.Age.ToString(), c.Role.GetShortString(), Controller.GetPlayStyleString(c.Style), c.GetAskingContractString(), c.TeamInterest.ToString(), c.OverallString(), c.ToLetter(c.Offense), c.ToLetter(c.Defense), c.ToLetter(c.Development), c.GetMatch(UserTeam.Status, UserTeam.PlayStyle).ToString() + "%" });
                id.Add(c.Id);
                Color[] color1 = LayoutFactory.GenerateTextColorArray(header.Length);
                FontAttributes[] font = LayoutFactory.GenerateFontAttributeArray(header.Length, FontAttributes.None);

                // Same overall bands as the employed table, applied one column further right.
                if (c.Overall == 9)
                {
                    color1[7] = Controller.GetColor(Motivation.Excellent);
                }
                else if (c.Overall >= 7)
                {
                    color1[7] = Controller.GetColor(Motivation.High);

                }
                else if (c.Overall >= 4)
                {
                    color1[7] = Controller.GetColor(Motivation.Medium);
                }
                else if (c.Overall >= 1)
                {
                    color1[7] = Controller.GetColor(Motivation.Low);
                }
                else
                {
                    color1[7] = Controller.GetColor(Motivation.Useless);
                }
                font[7] = FontAttributes.Bold;

                // Same attribute bands as the employed table, offset to columns 8 and up.
                for (int i = 0; i < c.Attributes.Length; i++)
                {
                    if (c.Attributes[i] >= 8)
                    {
                        color1[8 + i] = Controller.GetColor(Motivation.Excellent);
                    }
                    else if (c.Attributes[i] >= 6)
                    {
                        color1[8 + i] = Controller.GetColor(Motivation.High);

                    }
                    else if (c.Attributes[i] >= 4)
                    {
                        color1[8 + i] = Controller.GetColor(Motivation.Medium);
                    }
                    else if (c.Attributes[i] >= 2)
                    {
                        color1[8 + i] = Controller.GetColor(Motivation.Low);
                    }
                    else
                    {
                        color1[8 + i] = Controller.GetColor(Motivation.Useless);
                    }
                    font[8 + i] = FontAttributes.Bold;
                }

                color.Add(color1);
                fontAttribute.Add(font);
                cnt++;
            }

            UnemployedCoachListView = new DataListView(rslt, header, Theme.RowColor, Theme.AlternateRowColor, ListViewCachingStrategy.RecycleElement);

            // Same layout as the employed table, plus a width for the INTEREST column; column 0
            // again stays hidden.
            UnemployedCoachListView.Width = new int[] {
                0,
                Controller.GetListWidth(ListWidth.Name), // name
                Controller.GetListWidth(ListWidth.DoubleStat), // AGE
                Controller.GetListWidth(ListWidth.TripleStat), // ROLE
                Controller.GetListWidth(ListWidth.TripleStat), // STYLE
                Controller.GetListWidth(ListWidth.Contract), // CONTRACT
                Controller.GetListWidth(ListWidth.Six), // INTEREST
                Controller.GetListWidth(ListWidth.DoubleStat), // OVR
                Controller.GetListWidth(ListWidth.DoubleStat), // OFF
                Controller.GetListWidth(ListWidth.DoubleStat), // DEF
                Controller.GetListWidth(ListWidth.DoubleStat), // DEV
                Controller.GetListWidth(ListWidth.TripleStat) // MATCH
            };

            UnemployedCoachListView.TextAlignment = new TextAlignment[] {
                TextAlignment.Center,
                TextAlignment.Start,
                TextAlignment.Center,
                TextAlignment.Center,
                TextAlignment.Center,
                TextAlignment.Center,
                TextAlignment.Center,
                TextAlignment.Center,
                TextAlignment.Center,
                TextAlignment.Center,
                TextAlignment.Center,
                TextAlignment.Center
            };

            UnemployedCoachListView.SetId(id);
            UnemployedCoachListView.SetInformations(new List<string>() { "", "Name", "Age", "Role", "Style", "Contract", "Interest", "Overall", "Offense", "Defense", "Development", "Match" });
            UnemployedCoachListView.HeaderBackgroundColor = Controller.GetSecondaryColor(UserTeam);
            UnemployedCoachListView.TextColor = color;
            UnemployedCoachListView.FontAttributes = fontAttribute;

            UnemployedCoachListView.SetIsBounceEnabled(false);

            // A press runs the hiring eligibility check; a long press only shows the profile.
            UnemployedCoachListView.Press = ListView_ItemTapped;
            UnemployedCoachListView.LongPress = UnemployedCoachListViewLongPress;

            UnemployedCoachListView.Build();

            stkUemployedCoachesListView.Children.Clear();
            stkUemployedCoachesListView.Children.Add(UnemployedCoachListView);
        }
        /// <summary>
        /// Runs the league's coach verification. Only Good or Good_TeamNeedsCoach opens the hiring
        /// card, with a callback that refreshes the coaching tab; any other response shows its
        /// message as an error.
        /// </summary>
        private async void ListView_ItemTapped(object o)
        {
            int ind = Convert.ToInt32(((IOnClick)o).Text);
            LegacyCoach coach = SportLeague.Instance.GetCoach(UnemployedCoachListView.GetId(ind));
            Response response = SportLeague.Instance.Verification.CheckCoaches(coach, UserTeam);
            if (response == Response.Good || response == Response.Good_TeamNeedsCoach)
            {
                Controller.Push(new CoachCard(coach as BasketballLegacyManager.Model.Coach, () =>
                {
                    RefreshCoaches();
                }));
            } else
            {
                await PopupNavigation.Instance.PushAsync(new Notification(Controller.GetMessage(response, coach.ShortName), NotificationType.Error));
            }
            return;
        }

        /// <summary>
        /// Builds the scouting tab: it sets the loaded flag, styles the labels and hire button,
        /// then fills the totals, the country counts and the scout list.
        /// </summary>
        public void ConstructorScouts()
        {
            this.ScoutsLoaded = true;

            this.btnHire.FontAttributes = FontAttributes.Bold | FontAttributes.Italic;
            this.lblSalary.FontSize = Controller.Theme.TextSize;
            this.lblRoster.FontSize = Controller.Theme.TextSize;
            this.btnHire.FontSize = Controller.Theme.VeryBigTextSize;
            this.lblAutoAssign.FontSize = Controller.Theme.BigTextSize;

            // SET INFO
            SetInfo();

            // SET COUNTRIES
            SetCountryAssignmentInfo();

            SetScoutList();

            // Auto-assign is hidden when scouting is not allowed today; this check runs only when
            // the tab is first built.
            if (!SportLeague.Instance.Today.ScoutingAllowed)
            {
                this.lblAutoAssign.IsVisible = false;
            }
        }
        #endregion
        #region HANDLING SCOUTS
        /// <summary>
        /// Switches visible panels, builds a tab the first time it is shown and always rebuilds the
        /// controller grid, because the grid depends on which tab is active.
        /// </summary>
        private void SetPage(int page)
        {
            this.Page = page;
            if (this.Page == 0)
            {
                this.stkScout.IsVisible = false;
                this.stkCoaches.IsVisible = true;
                if(!this.CoachLoaded)
                {
                    ConstructorCoach();
                }
            }
            else if (this.Page == 1)
            {
                this.stkScout.IsVisible = true;
                this.stkCoaches.IsVisible = false;
                if (!this.ScoutsLoaded)
                {
                    ConstructorScouts();
                }
            }
            SetGameController();
        }
        /// <summary>
        /// Recreates the scout items and ScoutItems together, ordered by nationality and then by
        /// descending sum of Region. Each item's long click opens a read-only card for an employed
        /// scout, or a hiring card for an unemployed one unless the employed count has already
        /// reached MAX_SCOUT_TOTAL.
        /// </summary>
        public void SetScoutList()
        {
            ScoutItems = new List<ScoutItem>();

            scoutContainer.Children.Clear();
            foreach (LegacyScout scout in UserTeam.ScoutList.OrderBy(x => x.Nationality).ThenByDescending(x => x.Region.Sum()))
            {
                ScoutItem item = new ScoutItem();
                item.SetScout(scout);
                item.SetCountry(scout.Nationality);
                // Items can trigger a full page refresh through this callback after their own
                // changes.
                item.Refresh = Refresh;
                item.OnLongClick = () =>
                {
                    if (scout.Employed)
                    {
                        Controller.Push(new ScoutCard(scout, false));
                    } else
                    {
                        // The cap check counts employed scouts at click time; for example, with a
                        // cap of 5 and 5 employed, the card is not opened and an error is shown
                        // instead.
                        if(UserTeam.ScoutList.Count(x => x.Employed) >= SportLeague.Instance.MAX_SCOUT_TOTAL)
                        {
                            Controller.Notification("You already have " + SportLeague.Instance.MAX_SCOUT_TOTAL + " scouts", NotificationType.Error);
                            return;
                        }
                        Controller.Push(new ScoutCard(scout, true, Refresh));
                    }
                };
                scoutContainer.Children.Add(item);
                ScoutItems.Add(item);
            }
        }

        /// <summary>
        /// Full scouting refresh. SetGameController runs last because the grid holds the scout
        /// items that SetScoutList has just replaced.
        /// </summary>
        public void Refresh()
        {
            SetInfo();
            SetCountryAssignmentInfo();
            SetScoutList();
            SetGameController();
        }

        /// <summary>
        /// Salary is shown as used/cap through Conv.ToString. The salary panel is hidden when the
        /// staff cap is disabled, but the roster line is always updated.
        /// </summary>
        public void SetInfo()
        {
            lblSalary.Text = Conv.ToString(UserTeam.ScoutSalary()) + "/" + Conv.ToString(UserTeam.GetScoutSalaryCap());
            if(SportLeague.Instance.GameConfig.StaffCapDisabled)
            {
                this.stkSalary.IsVisible = false;
            }
            lblRoster.Text = UserTeam.ScoutList.Where(x => x.Employed).Count() + "/" + SportLeague.Instance.MAX_SCOUT_TOTAL + " scouts";
        }

        /// <summary>
        /// Updates the coaching summary. The roster count turns red when HasValidCoaches is false.
        /// Each boost bar maps a boost through (b + 2.5) / 4, so -2.5 gives 0, 0.5 gives 0.75 and
        /// 1.5 gives 1.
        /// </summary>
        public void SetInfoCoaches()
        {
            lblSalaryCoaches.Text = Conv.ToString(UserTeam.GetCoachSalaryCapHit()) + "/" + Conv.ToString(UserTeam.GetCoachSalaryCap());
            if (SportLeague.Instance.GameConfig.StaffCapDisabled)
            {
                this.stkSalaryCoaches.IsVisible = false;
            }
            lblRosterCoaches.Text = UserTeam.GetCoachCount() + "/" + SportLeague.Instance.MAX_COACH_TOTAL + " coaches";
            if (!UserTeam.HasValidCoaches())
            {
                lblRosterCoaches.TextColor = Color.Red;
            }
            else
            {
                lblRosterCoaches.TextColor = Color.White;
            }
            Offense.Percent = (UserTeam.GetCoachBoost(0) + 2.5f) / 4;
            Defense.Percent = (UserTeam.GetCoachBoost(1) + 2.5f) / 4;
            Development.Percent = (UserTeam.GetCoachBoost(2) + 2.5f) / 4;

            Offense.Number = BoostToString(UserTeam.GetCoachBoost(0));
            Offense.SetNumberFontSize(17);
            Defense.Number = BoostToString(UserTeam.GetCoachBoost(1));
            Defense.SetNumberFontSize(17);
            Development.Number = BoostToString(UserTeam.GetCoachBoost(2));
            Development.SetNumberFontSize(17);
        }

        /// <summary>
        /// Formats with one decimal place and adds "+" only for positive values: 1.5 becomes
        /// "+1.5", 0 becomes "0.0" and -1.2 stays "-1.2".
        /// </summary>
        private string BoostToString(float boost)
        {
            if(boost > 0)
            {
                return "+" + boost.ToString("0.0");
            }
            return boost.ToString("0.0");
        }

        /// <summary>
        /// Shows scout counts against MAX_SCOUT_REGION for two fixed countries, each with its
        /// medium-size flag.
        /// </summary>
        public void SetCountryAssignmentInfo()
        {
            lblCountryOne.Text = UserTeam.NbScout(Country.United_States).ToString() + "/" + SportLeague.Instance.MAX_SCOUT_REGION;
            lblCountryTwo.Text = UserTeam.NbScout(Country.France).ToString() + "/" + SportLeague.Instance.MAX_SCOUT_REGION;
            flagOne.Source = Controller.GetFlag(Country.United_States, ImageSize.Medium);
            flagTwo.Source = Controller.GetFlag(Country.France, ImageSize.Medium);
        }
        #endregion
        #region COMMUN FUNCTION
        /// <summary>
        /// Theme colors for the page. The hire button's text color is derived from its background,
        /// so the background must be assigned first.
        /// </summary>
        public override void SetColors()
        {
            this.xLayout.BackgroundColor = Theme.ContentColor;
            this.btnHire.BackgroundColor = Controller.PrimaryColorFromBackground(UserTeam, Theme.ContentColor);
            this.btnHire.TextColor = Controller.GetTextColor(btnHire.BackgroundColor);
            this.lblCoachViewMore.TextColor = Controller.PrimaryColorFromBackground(UserTeam, Theme.ContentColor);
            this.lblAutoAssign.TextColor = Controller.PrimaryColorFromBackground(UserTeam, Theme.ContentColor);
            this.stkFlags.BackgroundColor = Theme.DrawerSelectedColor;
            this.lblCountryOne.TextColor = Theme.MainTextColor;
            this.lblCountryTwo.TextColor = Theme.MainTextColor;
            this.frameRating.BackgroundColor = Theme.ItemColor;
        }

        /// <summary>
        /// Sets the page title and passes it on to the controller's title display.
        /// </summary>
        public override void SetText()
        {
            this.Title = "Staff";
            Controller.SetTitle(Title);
        }
        public override void SetImages()
        {

        }
        public override void SetGestures()
        {
        }

        /// <summary>
        /// Wires handlers that belong only to this page, after the base class has wired its own.
        /// </summary>
        public override void SetUniqueGestures()
        {
            base.SetUniqueGestures();

            this.lblAutoAssign.OnClick = async () =>
            {
                // Auto-assign works at league level. Afterwards, each existing scout item updates
                // only its assignment text, and the country counts are recomputed, without
                // rebuilding the list or the controller grid.
                SportLeague.Instance.ScoutAutoAssign();
                foreach (var child in ScoutItems)
                {
                    child.SetAssignmentText();
                }
                SetCountryAssignmentInfo();
                await PopupNavigation.Instance.PushAsync(new Notification("Scouts assigned", NotificationType.Success));
            };

            // BOTTOM NAV
            this.bottomNav.SetOnClick(0, () => {
                SetPage(0);
            }, true);
            this.bottomNav.SetOnClick(1, () => {
                SetPage(1);
            }, true);
            if (!SportLeague.Instance.GameConfig.StaffCapDisabled)
            {
                this.bottomNav.SetOnClick(2, () => {
                    PopupNavigation.Instance.PushAsync(new AlertStaffSalaryNotification(OnBugdetExit));
                }); 
            }

            // COACH VIEW MORE
            this.lblCoachViewMore.OnClick += () =>
            {
                // Opens the full coach list with RefreshCoaches as its callback, so changes made
                // there show up when it reports back.
                Controller.Push(new CoachList(RefreshCoaches));
            };
        }

        /// <summary>
        /// Opens the scout market with Refresh as its callback, so hires made there update this
        /// tab.
        /// </summary>
        private void BtnHire_Clicked()
        {
            Controller.Push(new ScoutList(Refresh));
        }

        public override void SetToolbar()
        {

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Budget changes affect both salary summaries, so both summary methods run; the tables and
        /// scout list are left as they are.
        /// </summary>
        private void OnBugdetExit()
        {
            this.SetInfo();
            this.SetInfoCoaches();
        }

        #endregion

        /// <summary>
        /// Full coaching refresh. SetGameController runs last because it registers the newly
        /// created table instances; otherwise the grid would still point at the replaced tables.
        /// </summary>
        private void RefreshCoaches()
        {
            SetInfoCoaches();
            SetEmployedCoaches();
            SetUnemployedCoaches();
            SetGameController();
        }
    }
}
