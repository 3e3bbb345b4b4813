/*
 * Runs and shows the draft lottery page for the teams that miss the top 16 of the Cup standing,
 * one row per lottery slot, plus four large slots for the first four picks. The constructor lists
 * pre-lottery order and fixed odds, and the first button press runs the league lottery and blanks
 * the rows. Later presses reveal picks one at a time from the last slot upward, or all at once,
 * through UpdateList. OriginalPosition, LotteryResult, ShowCount and LotteryDone are the state
 * shared between these handlers. Leaving the page goes through ExitAction, which simulates the
 * lottery if needed and returns to Office or Calendar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Notifications;
using BLM21.Renderer;
using BLM21.Visual;
using LegacyCore.Model;
using LegacyCore.Utils;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Image = Xamarin.Forms.Image;
using Device = Xamarin.Forms.Device;

namespace BLM21.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Lottery : HLMPage
    {
        /// <summary>
        /// Cup standing taken at construction; a team's index here is its pre-lottery slot, used
        /// both for the change column and as the index into the odds tables.
        /// </summary>
        List<LegacyTeam> OriginalPosition{get;set;}
        /// <summary>
        /// Next-year first-round picks after the draw, sorted by Total, so element i is the pick
        /// drawn into slot i.
        /// </summary>
        List<LegacyPick> LotteryResult { get; set; }
        DataListView Listview { get; set; }
        /// <summary>
        /// Number of picks already revealed, counted from the last lottery slot upward.
        /// </summary>
        int ShowCount { get; set; }
        /// <summary>
        /// Set only once every pick is revealed; until then the first button still starts the draw
        /// and exit asks for confirmation.
        /// </summary>
        public Boolean LotteryDone { get; private set; }
        /// <summary>
        /// Chooses where ExitAction goes: Office when true, Calendar otherwise.
        /// </summary>
        bool FromOffice { get; set; }
        public Lottery(bool fromOffice = true) : base(true)
        {
            InitializeComponent();
            Render();
            FromOffice = fromOffice;

            // Routes the app-level exit through ExitAction so leaving mid-lottery can still
            // simulate the draw.
            Controller.App.SetExitAction(ExitAction);

            // Display strings by pre-lottery rank, read by index j below; ranks past the end of
            // either list get an empty cell.
            List<String> topThree = new List<string> { "52.1%", "52.1%", "52.1%","48.1%","42.1%","37.1%","32.0%","26.3%",
                                                       "20.3%","13.9%","9.4%","6.2%","5.7%","2.4%"};
            List<String> topOne = new List<string> { "14.0%", "14.0%", "14.0%", "12.5%", "10.5%", "9.0%", "7.5%", "6.0%",
                                                     "4.5%", "3.0%", "2.0%", "1.3%", "1.2%", "0.5%"};


            List<string[]> itemList = new List<string[]>();
            List<string[]> storageImageList = new List<string[]>();
            string[] basics = new string[]
            {
                "#",
                "",
                "Team",
                "Record",
                "W",
                "TOP4",
                "TOP1"
            };
            // The lottery rows follow this order; SetLogos and UpdateList both rely on it being
            // the same list.
            OriginalPosition = SportLeague.Instance.GetStanding(SportLeague.Instance.TeamList,StandingType.Cup);

            int j = 0;
            // Only teams below the top 16 get a row: with 30 teams count is 14, which matches the
            // 14 entries in each odds list above.
            int count = SportLeague.Instance.TeamList.Count - 16;
            foreach (LegacyTeam t in OriginalPosition.Take(count))
            {
                // The pick shown in a row is the team's own next-year first-rounder, so a traded
                // pick shows its current owner.
                LegacyPick pick = SportLeague.Instance.PickList.FirstOrDefault(x => x.Year == SportLeague.Instance.Year + 1 && x.Round == 1 && x.Original == t.Id);
                if (pick == null)
                {
                    // Shows the team's city, how many next-year picks list it as original, and the
                    // current year.
                    Controller.SetInformation(t.City+" "+SportLeague.Instance.PickList.Count(x=>x.Original==t.Id&&x.Year==SportLeague.Instance.Year + 1)+" " + SportLeague.Instance.Year);
                }
                LegacyTeam owner = SportLeague.Instance.GetTeam(pick.Owner);
                string record = t.Stats.GetString();
                // A team with no games played shows "0" rather than its Points value.
                string points = t.Stats.GamePlayed == 0 ? "0" : t.Stats.Points.ToString();


                // Own pick shows just the team; a traded pick shows "Owner (Original)", with the
                // owner's logo in the image row.
                if (owner.Id == t.Id)
                {
                    itemList.Add(new string[]
                    {
                        (j+1).ToString(),"",t.ShortCity,record, points,j < topThree.Count ? topThree[j] : "",j < topOne.Count ? topOne[j] : ""
                    });
                    // Image rows line up with text rows column by column; only column 2 carries a
                    // logo.
                    storageImageList.Add(new string[]
                    {
                        "","",Controller.GetTeamLogo(t, ImageSize.Small, false),"","","",""
                    });
                }
                else
                {
                    itemList.Add(new string[]
                    {
                          (j+1).ToString(),"",owner.ShortCity+ " ("+t.ShortCity+ ")",record, points,j < topThree.Count ? topThree[j] : "",j < topOne.Count ? topOne[j] : ""
                    });
                    storageImageList.Add(new string[]
                    {
                        "","",Controller.GetTeamLogo(owner, ImageSize.Small, false),"","","",""
                    });
                }

                j += 1;
            }
            // Fills the four large slots before the draw, so OriginalPosition needs at least four
            // teams and each needs a matching pick, since First throws when nothing matches.
            SetLogos();
            // Seven widths and alignments, one per column of basics; the counts have to match.
            Listview = new DataListView(itemList, basics, Theme.RowColor, Theme.AlternateRowColor,ListViewCachingStrategy.RecycleElement)
            {
                Width = new[] { Controller.GetListWidth(ListWidth.SingleStat),Controller.GetListWidth(ListWidth.SingleStat),Controller.GetListWidth(ListWidth.Seven),
                    Controller.GetListWidth(ListWidth.Seven),Controller.GetListWidth(ListWidth.DoubleStat),Controller.GetListWidth(ListWidth.TripleStat),Controller.GetListWidth(ListWidth.TripleStat) },
                TextAlignment = new TextAlignment[] { TextAlignment.Center, TextAlignment.Center, TextAlignment.Start,
                    TextAlignment.Center,TextAlignment.Center,TextAlignment.Center,TextAlignment.Center}
            };

            Listview.AddImages(storageImageList);
            Listview.SetInformations(new List<string> { "Rank", "", "Team", "Record", "Wins", "Top 3 odds", "Top 1 odds" });
            Listview.HeaderBackgroundColor = Controller.GetSecondaryColor(SportLeague.Instance.ActiveTeam);
            Listview.HeaderTextColor = Color.White;
            Listview.Build();

            listContainer.Children.Add(Listview);

            btnOne.OnClick = BtnOne_Clicked;
            btnTwo.OnClick = BtnTwo_Clicked;
            btnThree.OnClick = BtnThree_Clicked;
            // Run last, because it registers Listview, which is only created above.
            SetGameController();
        }

        private void SetGameController()
        {
            LeftThumbStick = (x, y) => { };
            // The X button fires the long-click action of the focused list row; other focused
            // controls ignore it.
            ButtonX = ()=>
            {
                IGameController controller = GameControllerArray.Get();
                if(controller!=null && controller.GetType() == typeof(RowItem))
                {
                    ((RowItem)controller).OnLongClick.Invoke();
                }
            };
            // Navigation grid: the three buttons form row 0, the list follows, and focus starts on
            // the first button.
            GameControllerArray.AddRow(new List<IGameController> { btnOne, btnTwo, btnThree });
            GameControllerArray.AddListview(Listview,false);
            GameControllerArray.SetForceListViewScroll(Listview);
            GameControllerArray.SetActive(0, 0);
        }
        private void SetLogos()
        {
            SetFirstLogo(SportLeague.Instance.GetTeam(SportLeague.Instance.PickList.First(x => x.Year == SportLeague.Instance.Year + 1 && x.Round == 1 && x.Original == OriginalPosition[0].Id).Owner));
            SetSecondLogo(SportLeague.Instance.GetTeam(SportLeague.Instance.PickList.First(x => x.Year == SportLeague.Instance.Year + 1 && x.Round == 1 && x.Original == OriginalPosition[1].Id).Owner));
            SetThirdLogo(SportLeague.Instance.GetTeam(SportLeague.Instance.PickList.First(x => x.Year == SportLeague.Instance.Year + 1 && x.Round == 1 && x.Original == OriginalPosition[2].Id).Owner));
            SetForthLogo(SportLeague.Instance.GetTeam(SportLeague.Instance.PickList.First(x => x.Year == SportLeague.Instance.Year + 1 && x.Round == 1 && x.Original == OriginalPosition[3].Id).Owner));
        }

        /// <summary>
        /// Redraws the list with slots below whiteTo hidden and slots from whiteTo to the end
        /// revealed. Example with 14 lottery slots: whiteTo 13 blanks rows 0–12 and fills only row
        /// 13; whiteTo 0 fills every row.
        /// </summary>
        public void UpdateList( int whiteTo)
        {

            // Post-draw odds, indexed by the team's pre-lottery position rather than by its drawn
            // slot.
            List<String> topThree  = new List<string> { "49.4%", "38.8%", "33.9%","28.8%","26.1%","23.3%","20.4%","19.0%",
                                                       "16.0%","11.4%","9.8%","8.2%","6.6%","5.0%","3.3%"};
            List<String> topOne = new List<string> { "18.5%", "13.5%", "11.5%", "9.5%", "8.5%", "7.5%", "6.5%", "6.0%",
                                                     "5.0%", "3.5%", "3.0%", "2.5%", "2.0%", "1.5%", "1.0%"};
            // With 32 teams there are 16 slots, so both lists get a 16th entry and the 15th is
            // replaced to match it.
            if(SportLeague.Instance.TeamList.Count == 32)
            {
                topThree[topThree.Count - 1] = "2.0%";
                topThree.Add("2.0%");
                topOne[topOne.Count - 1] = "0.5%";
                topOne.Add("0.5%");
            }

            // Blanking is queued on the main thread and may run after the fill loop below; this is
            // harmless because it touches only rows below whiteTo, and the loop only rows from
            // whiteTo on.
            Device.BeginInvokeOnMainThread(()=> {
                for(int i = 0; i < whiteTo; i++)
                {
                    // Hidden rows keep only their slot number.
                    Listview.RowItems[i].Text = new[] { (i + 1).ToString(),"","","","","","" };
                    Listview.RowItems[i].Images = new[] { "", "", "", "", "", "", "" };
                }
                    
            });

            int lotteryCount = SportLeague.Instance.TeamList.Count - 16;
            // LotteryResult must hold at least lotteryCount picks, and each original team must be
            // found in OriginalPosition within the odds list length.
            for (int i = whiteTo; i < lotteryCount; i++)
            {
                LegacyPick pick = LotteryResult[i];
                LegacyTeam original = SportLeague.Instance.GetTeam(pick.Original);
                LegacyTeam owner = SportLeague.Instance.GetTeam(pick.Owner);

                var index = OriginalPosition.IndexOf(original);
                Color[] changeColor = new[] { Theme.MainTextColor, Theme.MainTextColor, Theme.MainTextColor,
                    Theme.MainTextColor,Theme.MainTextColor,Theme.MainTextColor,Theme.MainTextColor };

                string change = "";
                var originalPos = OriginalPosition.IndexOf(original);
                // Positive change means the team moved up: a team at pre-lottery index 5 drawn
                // into slot 1 shows "+4" in green, and one drawn below its index shows a red
                // negative number.
                if (originalPos > i)
                {
                    change = "+" + (originalPos - i).ToString();
                    // Index 1 of the color array is the change column; every other column keeps
                    // the main text color.
                    changeColor[1] = Color.Green;
                }
                else if (originalPos < i)
                {
                    change = (originalPos - i).ToString();
                    changeColor[1] = Color.Red;
                }

                string record = original.Stats.GetString();
                string points = original.Stats.GamePlayed == 0 ? "0" : original.Stats.Points.ToString();

                if (owner.Id == original.Id)
                {
                    Listview.RowItems[i].Text = new[]
                    {
                        (i+1).ToString(),change,original.ShortCity,record, points,topThree[index],topOne[index]
                    };
                    Listview.RowItems[i].Images = new[]
                    {
                        "","",Controller.GetTeamLogo(original, ImageSize.Small, false),"", "", "", ""
                    };
                }
                else
                {
                    Listview.RowItems[i].Text = new string[]
                    {
                          (i+1).ToString(),change,owner.ShortCity+ " ("+original.ShortCity+ ")",record,points,topThree[index],topOne[index]
                    };
                    Listview.RowItems[i].Images = new[]
                    {
                        "","",Controller.GetTeamLogo(owner, ImageSize.Small, false),"", "", "", ""
                    };
                }
                // Colors are reset on each call, so a row that no longer moved loses an earlier
                // green or red.
                Listview.RowItems[i].UpdateTextColor(changeColor);
                // The first four slots mirror their owner into the large logos as they are
                // revealed.
                if (i == 0)
                {
                    SetFirstLogo(owner);
                }
                else if (i == 1)
                {
                    SetSecondLogo(owner);
                }
                else if(i==2)
                {
                    SetThirdLogo(owner);
                }
                else if (i == 3)
                {
                    SetForthLogo(owner);
                }
                
            }
            // The refresh and scroll are queued after the blanking above, and the scroll lands on
            // the last hidden row.
            Device.BeginInvokeOnMainThread(() => {
                Listview.Refresh();
                Listview.ScrollTo(whiteTo-1);
                
            });
        }
        void BtnThree_Clicked()
        {
            // Reveals everything: ShowCount equals count, so UpdateList gets 0 and fills every
            // row.
            int count = SportLeague.Instance.TeamList.Count - 16;
            ShowCount = count;
            // Forces the same finished state as BtnTwo reaching the end.
            UpdateList(count - ShowCount);
            Listview.ScrollTo(Listview.RowItems[count - ShowCount], ScrollToPosition.MakeVisible, false);
            btnOne.IsVisible = true;
            btnTwo.IsVisible = false;
            btnThree.IsVisible = false;
            LotteryDone = true;
            GameControllerArray.SetActive(btnOne);
        }
        /// <summary>
        /// Reveals one more pick from the bottom; with 14 slots the first press shows slot 14, the
        /// fourteenth shows slot 1.
        /// </summary>
        void BtnTwo_Clicked()
        {
            int count = SportLeague.Instance.TeamList.Count - 16;
            if (ShowCount < count)
            {
                // Shows the number of picks revealed so far.
                Controller.SetInformation((++ShowCount).ToString());
                UpdateList(count - ShowCount);
                // Scrolls to the row that was just filled.
                Listview.ScrollTo(Listview.RowItems[count - ShowCount], ScrollToPosition.MakeVisible, false);
               
            }
            // Checked after the increment, so the press that reveals the last pick also ends the
            // lottery and moves focus to the exit button.
            if (ShowCount >= count)
            {
                btnOne.IsVisible = true;
                btnTwo.IsVisible = false;
                btnThree.IsVisible = false;
                LotteryDone = true;
                GameControllerArray.SetActive(btnOne);
            }
            else
            {
                GameControllerArray.SetActive(btnTwo);
            }
        }
        /// <summary>
        /// Has two roles: before the draw it runs the lottery, and once LotteryDone is set it exits
        /// the page.
        /// </summary>
        void BtnOne_Clicked()
        {
            if (!LotteryDone)
            {
                int count = SportLeague.Instance.TeamList.Count - 16;
                // Standing is recomputed here instead of reusing OriginalPosition.
                SportLeague.Instance.Lottery(SportLeague.Instance.GetStanding(SportLeague.Instance.TeamList,StandingType.Cup));
                // Sorting by Total sets the order of the drawn slots; only the lottery slots are
                // kept.
                LotteryResult =SportLeague.Instance.PickList.Where(x => x.Year == SportLeague.Instance.Year + 1 && x.Round == 1).OrderBy(x => x.Total).ToList().Take(count).ToList();
                btnOne.IsVisible = false;
                btnTwo.IsVisible = true;
                btnThree.IsVisible = true;
                // Renamed now but hidden until every pick is revealed, when it becomes the way
                // out.
                btnOne.Text = "EXIT";
                SetFirstLogo(null);
                SetSecondLogo(null);
                SetThirdLogo(null);
                SetForthLogo(null);
                
                // UpdateList(count) hides every row, and its fill loop runs zero times, so the
                // list starts fully hidden.
                ShowCount = 0;
                UpdateList(count - ShowCount);
                GameControllerArray.SetActive(btnTwo);
            }
            else
            {
                ExitAction();
            }
        }

        public override void SetColors()
        {
            layout.BackgroundColor = Theme.ContentColor;

            // Each button gets its colors before Build is called on it; the text color is derived
            // from the background just set.
            btnOne.BackgroundColor = Controller.PrimaryColorFromBackground(ActiveTeam, Theme.ItemColor);
            btnOne.TextColor = Controller.GetTextColor(btnOne.BackgroundColor);
            btnOne.Build();
            btnTwo.BackgroundColor = Controller.PrimaryColorFromBackground(ActiveTeam, Theme.ItemColor);
            btnTwo.TextColor = Controller.GetTextColor(btnTwo.BackgroundColor);
            btnTwo.Build();
            btnThree.BackgroundColor =Controller.PrimaryColorFromBackground(ActiveTeam, Theme.ItemColor);
            btnThree.TextColor = Controller.GetTextColor(btnThree.BackgroundColor);
            btnThree.Build();
            stkOne.BackgroundColor = Theme.ItemColor;
            stkTwo.BackgroundColor = Theme.ItemColor;
            stkThree.BackgroundColor = Theme.ItemColor;
            stkFour.BackgroundColor = Theme.ItemColor;

            lblOvrOne.TextColor = Theme.MainTextColor;
            lblOvrTwo.TextColor = Theme.MainTextColor;
            lblOvrThree.TextColor = Theme.MainTextColor;
            lblOvrFour.TextColor = Theme.MainTextColor;
            lblTeamOne.TextColor = Theme.MainTextColor;
            lblTeamTwo.TextColor = Theme.MainTextColor;
            lblTeamThree.TextColor = Theme.MainTextColor;
            lblTeamFour.TextColor = Theme.MainTextColor;
        }

        public override void SetText()
        {
            Title = "Lottery";
            Controller.SetTitle(Title);
        }

        /// <summary>
        /// Null clears the slot; this is how BtnOne_Clicked empties all four slots before
        /// revealing.
        /// </summary>
        public void SetFirstLogo(LegacyTeam team)
        {
            if (team != null)
            {
                lblTeamOne.Text = team.City;
                imgOne.Source = Controller.GetTeamLogo(team, ImageSize.Large, false);
            }
            else
            {
                lblTeamOne.Text = "";
                imgOne.Source = "";
            }
        }
        /// <summary>
        /// Same as SetFirstLogo for the second large slot.
        /// </summary>
        public void SetSecondLogo(LegacyTeam team)
        {
            if (team != null)
            {
                lblTeamTwo.Text = team.City;
                imgTwo.Source = Controller.GetTeamLogo(team, ImageSize.Large, false);
            }
            else
            {
                lblTeamTwo.Text = "";
                imgTwo.Source = "";
            }
        }
        /// <summary>
        /// Same as SetFirstLogo for the third large slot.
        /// </summary>
        public void SetThirdLogo(LegacyTeam team)
        {
            if (team != null)
            {
                lblTeamThree.Text = team.City;
                imgThree.Source = Controller.GetTeamLogo(team, ImageSize.Large, false);
            }
            else
            {
                lblTeamThree.Text = "";
                imgThree.Source = "";
            }
        }
        /// <summary>
        /// Same as SetFirstLogo for the fourth large slot.
        /// </summary>
        public void SetForthLogo(LegacyTeam team)
        {
            if (team != null)
            {
                lblTeamFour.Text = team.City;
                imgFour.Source = Controller.GetTeamLogo(team, ImageSize.Large, false);
            }
            else
            {
                lblTeamFour.Text = "";
                imgFour.Source = "";
            }
        }
        public override void SetImages()
        {

        }

        public override void SetGestures()
        {

        }

        public override void SetToolbar()
        {
            
        }
        /// <summary>
        /// Before the lottery is fully shown, exiting needs confirmation. After that it navigates
        /// right away.
        /// </summary>
        void ExitAction()
        {
            if (!LotteryDone)
            {
                List<CustomButton> custombutton = LayoutFactory.GetButtons(new List<String> { "EXIT", "CANCEL" }, new List<bool> { false, true });
                custombutton[0].OnClick = () =>
                {
                    // Checks the league's own flag rather than the page's, since the page flag
                    // stays false during a reveal that has already drawn; the draw only runs here
                    // when the league flag is false.
                    if (!SportLeague.Instance.LotteryDone)
                    {
                        SportLeague.Instance.Lottery(SportLeague.Instance.GetStanding(SportLeague.Instance.TeamList,StandingType.Cup));
                    }
                    // The alert is closed before the new page is pushed.
                    PopupNavigation.Instance.PopAsync(true);
                    if (FromOffice)
                    {
                        Controller.ForcePush(new Office(null),false);
                    }
                    else
                    {
                        Controller.ForcePush(new Calendar(), false);
                    }
                    // Restores app chrome and drops the exit hook so it no longer calls this page
                    // after it is left.
                    Controller.App.SetAllVisible();
                    Controller.SetSideBar();
                    Controller.App.SetExitAction(null);
                };
                // Cancel only closes the alert and leaves the page and lottery state as they were.
                custombutton[1].OnClick = () =>
                {
                    PopupNavigation.Instance.PopAsync(true);
                };
                PopupNavigation.Instance.PushAsync(new Alert(UserTeam, "Warning",
                    "If you exit, the lottery will be simulated", custombutton, true, true), true);
            }
            else
            {
                // Done path: the same navigation and cleanup as the confirmed exit, but without
                // the alert or a draw.
                if (FromOffice)
                {
                    Controller.ForcePush(new Office(null),false);
                }
                else
                {
                    Controller.ForcePush(new Calendar(), false);
                }
                
                Controller.App.SetAllVisible();
                Controller.SetSideBar();
                Controller.App.SetExitAction(null);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
