/*
 * Provides the page that creates a new player or edits an existing Athlete, with an in-game
 * variant that hides the rating, contract and face controls. The editing constructor fills every
 * control from the athlete and then snapshots the form into StringArray, BoolArray, IntArray and
 * DateTime, which Compare checks before an update is allowed. Constructor builds all dropdown
 * lists and defaults, and SetGameController rebuilds the gamepad rows whenever section visibility
 * changes. On the button, Validate, Compare and Create turn the form into a load string through
 * GetPlayerString or GetRookieString. Outside a game, SavePlayer stores that string while
 * ManageFace settles the face image chosen through SelectImage.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using LegacyCore.Model;
using LegacyCore.Utils;
using BasketballLegacyManager.Model;
using BasketballLegacyManager.Utils;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BLM21.Visual;
using BLM21.Control;
using BLM21.Renderer;

namespace BLM21.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreatePlayer : HLMPage
    {
        /// <summary>
        /// Starts in create mode with an empty face. Constructor must run after InitializeComponent
        /// because it builds the named controls. SetGameController runs last so its rows reflect
        /// the visibility that Constructor and the in-game branch have set; with IsFromGame the
        /// face row is left out of the grid entirely.
        /// </summary>
        public CreatePlayer(Action onPlayerCreated, bool isFromGame = false) : base(true)
        {
            // IsFromGame is set before anything else because Constructor and SetGameController
            // both read it.
            IsFromGame = isFromGame;
            CreateMode = true;
            InitializeComponent();
            Render();
            // An empty FacePath means no face has been chosen, and ManageFace reads it that way:
            // it drops any leftover pending image and removes an existing face file.
            FacePath = "";
            stkImagePlus.IsVisible = true;
            OnPlayerCreated = onPlayerCreated;
            Constructor();
            if(IsFromGame)
            {
                stkImageSelector.IsVisible = false;
                lblFaceText.IsVisible = false;
            }
            SetGameController();
        }

        /// <summary>
        /// Player is assigned before Constructor runs because Constructor picks the birthdate range
        /// from it. HasCustomFace is also set early so the bool snapshot at the end sees it. Every
        /// control is filled from the athlete, and only then are the comparison snapshots taken.
        /// </summary>
        public CreatePlayer(Athlete player, Action onPlayerCreated, bool isFromGame = false) : base(true)
        {
            IsFromGame = isFromGame;
            Player = player;
            // The face counts as custom only when a file actually exists at the roster's face path
            // for the athlete's logo id.
            HasCustomFace = File.Exists(SportLeague.Instance.ActiveRoster.GetFace(player.GetLogoId()));
            CreateMode = false;
            OnPlayerCreated = onPlayerCreated;
            InitializeComponent();
            Render();
            Constructor();
            // The face image and the plus placeholder are kept opposite, so exactly one of them is
            // shown.
            face.IsVisible = HasCustomFace;
            stkImagePlus.IsVisible = !face.IsVisible;
            if(!stkImagePlus.IsVisible)
            {
                face.Source = SportLeague.Instance.ActiveRoster.GetFace(player.GetLogoId());
            }
            tfFirstname.Text = player.FirstName;
            tfLastname.Text = player.LastName;
            ddBirthdate.SetSelectedItem(player.Birthday);
            // Selection works by text, so the nationality's full name has to equal one of the
            // GetFullName entries that Constructor put in the country list.
            ddCountry.SelectedItem = player.Nationality.GetFullName();
            // The health grades ExceedsExpectations to DoesNotMeetExpectations (1 to 3) are the
            // indexes of High, Medium and Low.
            ddInjuryResistance.SelectedIndex = (int)player.GetHealth();
            // The string returned by Controller.GetString must equal "Left" or "Right" from the
            // handedness list for the selection to land.
            ddHandeness.SelectedItem = Controller.GetString(player.Handed);
            // Imperial heights are stored as feet and inches concatenated into one integer, e.g. 6
            // feet 2 inches is 62, shown as 6'2''. The first digit is taken as feet, so this
            // assumes a single-digit feet value.
            var height = (Config.ImperialSystem ? player.Height.ToString()[0] + "'" + player.Height.ToString().Substring(1) + "''" : Conv.InchToCm(player.Height).ToString().Replace(",", "."));
            ddHeight.SelectedItem = height;
            // The "0.00" format and dot replacement must match the strings built in Constructor,
            // otherwise SelectedItem finds no entry.
            ddWeight.SelectedItem = (Config.ImperialSystem? player.Weight.ToString() : Conv.LbsToKg(player.Weight).ToString("0.00").Replace(",", "."));
            // A missing favourite number, stored as -1, is replaced by a random one so the
            // dropdown can select it.
            if(player.FavoriteNumber == -1)
            {
                // Next excludes its upper bound, so this draws MIN_JERSEY_NUMBER to 99, the same
                // range as the favourite number list. The value is written onto the athlete object
                // that was passed in, not onto a copy.
                player.FavoriteNumber = SportLeague.Instance.Generator.Next(SportLeague.Instance.MIN_JERSEY_NUMBER, 100);
            }
            ddFavoriteNumber.SelectedItem = player.FavoriteNumber.ToString();
            ddPosition.SetItemSource(GetPositionStringList());
            // The position handler is removed before the selection, so choosing the player's
            // position does not run it, and stkRosterHidden is opened directly on the next lines
            // instead. Because the handler stays null, changing the position later on this page no
            // longer toggles the ratings section or rebuilds the controller rows.
            ddPosition.OnItemSelected = null;
            ddPosition.SelectedItem = player.GetPositionString();
            stkRosterHidden.IsVisible = true;
            ddPotential.SetItemSource(GetPotentialStringList());
            ddPotential.SelectedItem = player.GetPotentialString();
            // The motivation list is rebuilt while ddStatus still reads index 0 (or 1 in game), so
            // it still contains LeftTheTeam.
            ddMotivation.SetItemSource(GetMotivationStringList());
            // A model's word (Excellent to VeryLow) opens as the player motivation of its grade.
            var grade = player.Motivation.GetGrade();
            ddMotivation.SelectedItem = (grade <= Motivation.Unacceptable ? Motivation.HighMotivation - (int)grade : player.Motivation).ToString();
            ddPlayerType.SetItemSource(GetPlayerTypeStringList());
            ddPlayerType.SelectedItem = player.GetPlayerTypeString();
            // GetRating(0) fills offense and GetRating(1) fills defense. Both are selected by
            // text, so only values from 40 to 99 find an entry.
            ddOffense.SelectedItem = player.GetRating(0).ToString();
            ddDefense.SelectedItem = player.GetRating(1).ToString();
            // While editing, the status and team pickers are hidden and the free-agent switch is
            // disabled, so status cannot change here. The free-agent label's click handler in
            // SetGestures also does nothing because it checks IsEnabled.
            ddStatus.IsVisible = false;
            ddTeam.IsVisible = false;
            swFreeAgent.IsEnabled = false;
            stkFreeAgentHidden.IsVisible = false;
            // A player on the unrestricted free agent team opens with the free-agent switch on and
            // no qualified option.
            if (player.TeamId == SportLeague.Instance.UFA_TEAM_ID)
            {
                swFreeAgent.IsToggled = true;
                stkQualified.IsVisible = false;
            }
            else if (!IsFromGame)
            {
                stkQualified.IsVisible = true;
                if (Player.IsProspect())
                {
                    stkContract.IsVisible = false;
                    lblContractInformation.IsVisible = false;
                }
                else
                {
                    // The index comes from the same city-sorted order used to fill ddTeam, and a
                    // team that is not found gives 0, the placeholder.
                    ddTeam.SelectedIndex = GetTeamDropdownIndex(Player.GetTeam());
                    // A one-year contract with zero salary is shown as a qualified contract rather
                    // than as salary fields.
                    if (player.Contract != null && Player.Contract.Length == 1 && Player.Contract.Salary == 0)
                    {
                        swQualified.IsToggled = true;
                        stkFreeAgentHidden.IsVisible = false;
                    }
                    else if (player.Contract != null)
                    {
                        tfSalary.Text = player.Contract.Salary.ToString();
                        ddLenght.SelectedItem = player.Contract.Length.ToString();
                        stkFreeAgentHidden.IsVisible = true;
                        // A contracted player aged 20 or younger keeps the salary fields, but the
                        // qualified label reads "Unsigned".
                        if (Player.Age <= 20)
                        {
                            lblQualified.Text = "Unsigned";
                        }
                    }
                    else
                    {
                        lblQualified.Text = "Unsigned";
                        swQualified.IsToggled = true;
                        stkFreeAgentHidden.IsVisible = false;
                    }
                }
            }
            else
            {
                stkQualified.IsVisible = false;
                stkFreeAgentHidden.IsVisible = false;
            }
            // Players older than 26 by birth year never show the qualified option.
            if (SportLeague.Instance.YEAR - player.Birthday.Year > 26)
            {
                stkQualified.IsVisible = false;
            }
            // Draft Information
            lblDraftInformation.IsVisible = false;
            // With stkDraft hidden, GetPlayerString and GetRookieString skip their draft blocks,
            // so Drafted is not rewritten from the draft dropdowns while editing.
            stkDraft.IsVisible = false;
            // Prospect
            if (player.IsProspect())
            {
                lblContractInformation.IsVisible = false;
                stkContract.IsVisible = false;
                ddDraftProjection.IsVisible = true;
                // IsProspect is taken to mean the athlete is a LegacyRookie; any other type would
                // make this cast throw InvalidCastException.
                var rookie = (LegacyRookie)player;
                ddDraftProjection.SelectedItem = Controller.GetString(rookie.DraftClass);
            }
            btnCreate.Text = "UPDATE";
            // These snapshots must be taken after every field has been filled from the player,
            // otherwise Compare would report changes the user never made.
            StringArray = BuildStringArray();
            DateTime = ddBirthdate.GetDate();
            BoolArray = BuildBoolArray();
            IntArray = BuildIntArray();
            // In game these controls are hidden only after the snapshots were taken, so their
            // filled values are already in IntArray and still compare equal later.
            if(IsFromGame)
            {
                lblContractInformation.IsVisible = false;
                stkContract.IsVisible = false;
                ddPotential.IsVisible = false;
                ddMotivation.IsVisible = false;
                ddOffense.IsVisible = false;
                ddDefense.IsVisible = false;
                ddInjuryResistance.IsVisible = false;
                ddDiscipline.IsVisible = false;
                lblFaceText.IsVisible = false;
                stkImageSelector.IsVisible = false;
                ddBirthdate.Disable();
            }
            // Called last, after every visibility decision above, so the controller grid skips
            // exactly the sections that ended up hidden.
            SetGameController();
        }

        /// <summary>
        /// Set only while SelectImage runs, so OnDisappearing leaves pending.png in place if the
        /// picker hides the page.
        /// </summary>
        private bool IsSelectingImage { get; set; }
        /// <summary>
        /// Invoked by Create after the player or rookie has been built, in both create and edit
        /// modes.
        /// </summary>
        private Action OnPlayerCreated { get; set; }
        private bool CreateMode { get; set; }
        /// <summary>
        /// StringArray, IntArray, BoolArray and DateTime are set only by the editing constructor.
        /// Compare, which reads them, is reached only when CreateMode is false.
        /// </summary>
        private string[] StringArray { get; set; }
        private int[] IntArray { get; set; }
        private bool[] BoolArray { get; set; }
        private DateTime DateTime { get; set; }
        private Athlete Player { get; set; }
        /// <summary>
        /// Path of the chosen face: empty for none, the pending.png path after an iOS pick, or the
        /// path reported by the Android picker.
        /// </summary>
        private string FacePath { get; set; }
        /// <summary>
        /// Set by Constructor. The height, weight and draft round lists depend on it, so it is null
        /// until Constructor has run.
        /// </summary>
        private LegacyConfig Config { get; set; }
        private bool IsFromGame { get; set; }
        /// <summary>
        /// True when a face file existed at load or after an Android pick. The tap gesture's Delete
        /// sets it false, and it is part of the bool snapshot.
        /// </summary>
        private bool HasCustomFace { get; set; }
        /// <summary>
        /// Set by both picker paths so that Compare treats the form as changed.
        /// </summary>
        private bool IsFaceUpdated { get; set; }

        /// <summary>
        /// Entries are sorted alphabetically by display string, with "Select" inserted at index 0,
        /// so a dropdown index depends on the sorted text rather than on the enum order.
        /// </summary>
        private List<string> GetPositionStringList()
        {
            List<Position> positions = Enum<Position>.ToList();
            List<string> list = new List<string>();
            foreach (Position position in positions)
            {
                list.Add(position.GetString());
            }
            list = list.OrderBy(x => x).ToList();
            list.Insert(0, "Select");
            return list;
        }
        /// <summary>
        /// Keeps the enum order after the placeholder, unlike the sorted position list.
        /// </summary>
        private List<string> GetPotentialStringList()
        {
            List<LegacyCore.Utils.Potential> e = Enum<LegacyCore.Utils.Potential>.ToList();
            List<string> list = new List<string>() { "Select" };
            foreach (LegacyCore.Utils.Potential potential in e)
            {
                list.Add(potential.GetString());
            }
            return list;
        }
        /// <summary>
        /// Uses the enum names themselves as text, in enum order after the placeholder. With status
        /// at index 2, "Eligible to draft", LeftTheTeam is removed, so the list is one entry
        /// shorter.
        /// </summary>
        private List<string> GetMotivationStringList()
        {
            List<Motivation> motivations = Enum<Motivation>.ToList();
            List<string> list = new List<string>() { "Select" };
            foreach (Motivation motivation in motivations)
            {
                list.Add(motivation.ToString());
            }
            if (ddStatus.SelectedIndex == 2)
            {
                list.Remove(Motivation.LeftTheTeam.ToString());
            }
            return list;
        }
        /// <summary>
        /// Display strings of PlayerType, in enum order after the placeholder.
        /// </summary>
        private List<string> GetPlayerTypeStringList()
        {
            List<PlayerType> types = Enum<PlayerType>.ToList();
            List<string> list = new List<string>() { "Select" };
            foreach (PlayerType type in types)
            {
                list.Add(type.GetString());
            }
            return list;
        }
        /// <summary>
        /// Builds the gamepad navigation grid row by row in screen order; rows for hidden sections
        /// are skipped. The previous cursor position is restored after rebuilding.
        /// </summary>
        private void SetGameController()
        {
            // The vertical value from the left stick scrolls the page; the horizontal value is
            // ignored.
            LeftThumbStick = (xx, y) =>
            {
                LayoutFactory.ScrollViewScroll(sv, xLayout, y);
            };
            GameControllerArray.ScrollView = sv;
            // The cursor is saved before the rows are cleared and restored by SetActive at the
            // end, so a rebuild after a position change keeps the focus where it was.
            int savedX = GameControllerArray.X;
            int savedY = GameControllerArray.Y;
            GameControllerArray.ClearRows();

            if (!IsFromGame)
            {
                // The face row takes four callbacks: the first two set and clear the selector's
                // highlight, the third opens the face menu and the last is empty. This Delete
                // clears FacePath and the preview but, unlike the tap gesture's Delete in
                // SetGestures, leaves HasCustomFace unchanged.
                GenericGameController faceController = new GenericGameController(
                () =>
                {
                    stkImageSelector.BackgroundColor = Theme.DrawerSelectedColor;
                },
                () =>
                {
                    stkImageSelector.BackgroundColor = Color.Transparent;
                },
                async () =>
                {
                    var btns = LayoutFactory.GetButtons(new List<string> { "EDIT", "DELETE", "CANCEL" }, new List<bool> { false, false, true });
                    btns[0].OnClick = async () =>
                    {
                        await PopupNavigation.Instance.PopAsync();
                        SelectImage();
                    };
                    btns[1].OnClick = async () =>
                    {
                        FacePath = "";
                        face.Source = "";
                        face.IsVisible = false;
                        stkImagePlus.IsVisible = true;
                        await PopupNavigation.Instance.PopAsync();
                    };
                    btns[2].OnClick = async () =>
                    {
                        await PopupNavigation.Instance.PopAsync();
                    };
                    // With no face shown there is nothing to delete, so the menu is cut down to
                    // EDIT and CANCEL.
                    if (stkImagePlus.IsVisible)
                    {
                        btns.RemoveAt(1);
                    }
                    await PopupNavigation.Instance.PushAsync(new Notifications.Alert(null, "Face", "What would you like to do?", btns, true, true));
                },
                () =>
                {
                });
                // The face controller takes the first row, above the name fields.
                GameControllerArray.AddRow(new List<BLM21.Control.IGameController> { faceController });
            }

            // Rows are added in on-screen order, and a row with two controllers, such as first and
            // last name, holds them side by side.
            GameControllerArray.AddRow(new List<BLM21.Control.IGameController> { tfFirstname, tfLastname });
            GameControllerArray.AddRow(new List<BLM21.Control.IGameController> { ddBirthdate });
            GameControllerArray.AddRow(new List<BLM21.Control.IGameController> { ddCountry });
            GameControllerArray.AddRow(new List<BLM21.Control.IGameController> { ddHandeness });
            GameControllerArray.AddRow(new List<BLM21.Control.IGameController> { ddHeight });
            GameControllerArray.AddRow(new List<BLM21.Control.IGameController> { ddWeight });
            GameControllerArray.AddRow(new List<BLM21.Control.IGameController> { ddFavoriteNumber });
            GameControllerArray.AddRow(new List<BLM21.Control.IGameController> { ddStatus });
            GameControllerArray.AddRow(new List<BLM21.Control.IGameController> { ddPosition });
            GameControllerArray.AddRow(new List<BLM21.Control.IGameController> { ddPlayerType });
            // The draft projection row is added whether or not the dropdown is visible.
            GameControllerArray.AddRow(new List<BLM21.Control.IGameController> { ddDraftProjection });
            // The rating rows exist only once a position is chosen or the athlete is being edited,
            // which is when stkRosterHidden is shown.
            if (stkRosterHidden.IsVisible)
            {
                GameControllerArray.AddRow(new List<BLM21.Control.IGameController> { ddPotential, ddMotivation });
                GameControllerArray.AddRow(new List<BLM21.Control.IGameController> { ddInjuryResistance });
                GameControllerArray.AddRow(new List<BLM21.Control.IGameController> { ddOffense, ddDefense });
            }
            if (stkDraft.IsVisible)
            {
                GameControllerArray.AddRow(new List<BLM21.Control.IGameController> { lblUndrafted });
                GameControllerArray.AddRow(new List<BLM21.Control.IGameController> { ddDraftYear, ddDraftTeam });
                GameControllerArray.AddRow(new List<BLM21.Control.IGameController> { ddDraftRound, ddDraftPick });
            }
            if (stkContract.IsVisible)
            {
                GameControllerArray.AddRow(new List<BLM21.Control.IGameController> { lblFreeAgent });
                GameControllerArray.AddRow(new List<BLM21.Control.IGameController> { lblQualified });
                GameControllerArray.AddRow(new List<BLM21.Control.IGameController> { tfSalary });
                GameControllerArray.AddRow(new List<BLM21.Control.IGameController> { ddLenght });
                GameControllerArray.AddRow(new List<BLM21.Control.IGameController> { ddTeam });
            }
            // The create or update button is always the last row.
            GameControllerArray.AddRow(new List<BLM21.Control.IGameController> { btnCreate });
            GameControllerArray.SetActive(savedX, savedY);
        }
        private void Constructor()
        {
            // When the league has no GameConfig, the app's general config supplies the unit system
            // and draft round count instead.
            if (SportLeague.Instance.GameConfig == null)
            {
                Config = Controller.App.GeneralGameConfig;
            }
            else
            {
                Config = SportLeague.Instance.GameConfig;
            }
            // Countries are listed by full name, sorted, with "Select" first. The edit constructor
            // selects by full name and GetPlayerString converts the chosen full name back into a
            // country.
            List<Country> countries = Enum<Country>.ToList();
            List<string> countryList = new List<string>();
            foreach (Country country in countries)
            {
                countryList.Add(country.GetFullName());
            }
            countryList = countryList.OrderBy(x => x).ToList();
            countryList.Insert(0, "Select");

            // Index 1 is High, 2 Medium and 3 Low, and GetHealthFromIndex turns these into 0, 1
            // and 2.
            List<string> ratingDropDownItemSource = new List<string>() { "Select", "High", "Medium", "Low" };
            // Five fixed TOP tiers come first, and the loop below appends one ROUND entry per
            // draft round. With DraftRound 2 the list is Select, TOP 1, TOP 3, TOP 5, TOP 10, TOP
            // 20, ROUND 1, ROUND 2, so index 6 (ROUND 1) gives DraftClass value 5 through
            // GetDraftClassFromIndex.
            List<string> draftClassDropDownItemSource = new List<string>() { "Select", "TOP 1", "TOP 3", "TOP 5", "TOP 10", "TOP 20" };
            List<string> handednessDropDownItemSource = new List<string>() { "Select", "Left", "Right" };
            List<string> heightDropDownItemSource = new List<string>() { "Select" };
            List<string> weightDropDownItemSource = new List<string> { "Select" };
            List<string> favoriteNumberDropDownItemSource = new List<string> { "Select" };
            List<string> discriptionDropDownItemSource = new List<string> { "Select" };
            List<string> potentialDropDownItemSource = new List<string> { "Select" };
            List<string> yearDropDownItemSource = new List<string> { "Select" };
            List<string> roundDropDownItemSource = new List<string> { "Select" };
            List<string> pickDropDownItemSource = new List<string> { "Select" };
            List<string> contractLenghtDropDownItemSource = new List<string> { "Select" };
            // Index 1 is a playable player and index 2 a draft prospect. SavePlayer, Create,
            // Validate and the motivation list all test these indexes.
            List<string> statusDropDownItemSource = new List<string> { "Select", "Eligible to play", "Eligible to draft" };

            for (int i = 1; i < Config.DraftRound + 1; i++)
            {
                draftClassDropDownItemSource.Add("ROUND " + i.ToString());
            }
            // Builds heights from 4'0'' to 7'11''. In metric mode the same concatenated number
            // (e.g. "5"+"11" = 511) is passed to InchToCm, so the metric list follows that
            // encoding rather than true inches.
            for (int i = 4; i < 8; i++)
            {
                // Four feet values times twelve inch values give 48 height entries after the
                // placeholder.
                for (int j = 0; j < 12; j++)
                {
                    if (Config.ImperialSystem)
                    {
                        heightDropDownItemSource.Add(i.ToString() + "'" + j.ToString() + "''");
                    }
                    else
                    {
                        heightDropDownItemSource.Add(Conv.InchToCm((float)Convert.ToInt32(i.ToString() + j.ToString())).ToString().Replace(",", "."));
                    }
                }
            }
            // Weights run from 100 to 350 lbs; metric entries use two decimals so the selected
            // item string matches the value set when editing.
            for (int i = 100; i < 351; i++)
            {
                // The loop bounds give 251 entries, from 100 to 350 inclusive.
                if (Config.ImperialSystem)
                {
                    weightDropDownItemSource.Add(i.ToString());
                }
                else
                {
                    weightDropDownItemSource.Add(Conv.LbsToKg((float)i).ToString("0.00").Replace(",", "."));
                }
            }
            // Jersey numbers run from MIN_JERSEY_NUMBER to 99, the same range the editing
            // constructor draws from.
            for (int i = SportLeague.Instance.MIN_JERSEY_NUMBER; i < 100; i++)
            {
                favoriteNumberDropDownItemSource.Add(i.ToString());
            }
            // Offense and defense values both run from 40 to 99, 60 entries each; the second list
            // is the one used for defense.
            for (int i = 40; i < 100; i++)
            {
                discriptionDropDownItemSource.Add(i.ToString());
            }
            for (int i = 40; i < 100; i++)
            {
                potentialDropDownItemSource.Add(i.ToString());
            }
            // Draft years count down from 2020 to 1951, so the newest year sits right after the
            // placeholder.
            for (int i = 2020; i > 1950; i--)
            {
                yearDropDownItemSource.Add(i.ToString());
            }
            for (int i = 1; i < Config.DraftRound + 1; i++)
            {
                roundDropDownItemSource.Add(i.ToString());
            }
            // One pick per team in the league, from 1 to TeamList.Count.
            for (int i = 1; i < SportLeague.Instance.TeamList.Count + 1; i++)
            {
                pickDropDownItemSource.Add(i.ToString());
            }
            // Teams are listed by city name in the same order that GetPlayerString,
            // GetRookieString and GetTeamDropdownIndex rebuild. That shared order is what lets a
            // dropdown index minus one pick the right team.
            List<string> teamList = new List<string>() { "Select" };
            foreach (LegacyTeam team in SportLeague.Instance.TeamList.OrderBy(x => x.CityName))
            {
                teamList.Add(team.CityName);
            }
            // Contract lengths run from 1 to MAX_CONTRACT_YEAR_OWN_PLAYER years.
            for (int i = 1; i < SportLeague.Instance.MAX_CONTRACT_YEAR_OWN_PLAYER + 1; i++)
            {
                contractLenghtDropDownItemSource.Add(i.ToString());
            }
            tfFirstname.Build("Firstname");
            tfLastname.Build("Lastname");
            int ddBirthdateYear = SportLeague.Instance.Year;
            ddBirthdate.SetTitle("Birthdate");
            // Any failure while setting the date range is rethrown with the reference year
            // appended to the message.
            try
            {
                if (IsFromGame)
                {
                    // After the draft is done, the next year's class is used as the reference
                    // year.
                    ddBirthdateYear = (SportLeague.Instance.DraftDone ? SportLeague.Instance.Year + 1 : SportLeague.Instance.Year);
                    if (Player != null)
                    {
                        // Editing in game allows 60 years on either side of the reference year and
                        // defaults to 20 years before it. With a reference year of 2021 the range
                        // is 1961 to 2081 and the default is 2001.
                        ddBirthdate.SetDate(new DateTime(ddBirthdateYear - 60, 1, 1), new DateTime(ddBirthdateYear + 60, 1, 1), new DateTime(ddBirthdateYear - 20, 1, 1));
                    }
                    else
                    {
                        // A new rookie created during a game must be born between 16 and 15 years
                        // before the current draft year.
                        ddBirthdate.SetDate(new DateTime(ddBirthdateYear - 16, 1, 1), new DateTime(ddBirthdateYear - 15, 1, 1), new DateTime(ddBirthdateYear - 16, 1, 1));
                    }
                }
                else if (Player != null && Player.Custom && Player.IsProspect())
                {
                    // A custom prospect edited outside a game gets the same wide range, which
                    // allows birth years after the current year.
                    ddBirthdate.SetDate(new DateTime(ddBirthdateYear - 60, 1, 1), new DateTime(ddBirthdateYear + 60, 1, 1), new DateTime(ddBirthdateYear - 20, 1, 1));
                }
                else
                {
                    // Everyone else must be born no later than the current league year: with Year
                    // 2021 the range is 1961 to 2021 and the default is 2001.
                    ddBirthdate.SetDate(new DateTime(ddBirthdateYear - 60, 1, 1), new DateTime(ddBirthdateYear, 1, 1), new DateTime(ddBirthdateYear - 20, 1, 1));
                }
            }
            catch(Exception e)
            {
                throw new Exception(e.Message + " " + ddBirthdateYear.ToString());
            }
            BuildDropDown(countryList, null, ddCountry, "Nationality");
            BuildDropDown(ratingDropDownItemSource, null, ddInjuryResistance, "Injury Resistance");
            BuildDropDown(handednessDropDownItemSource, null, ddHandeness, "Handedness");
            BuildDropDown(heightDropDownItemSource, null, ddHeight, "Height");
            BuildDropDown(weightDropDownItemSource, null, ddWeight, "Weight");
            BuildDropDown(favoriteNumberDropDownItemSource, null, ddFavoriteNumber, "Favorite Number");
            BuildDropDown(statusDropDownItemSource, o =>
            {
                // Switching to "Eligible to draft" hides draft and contract sections, widens the
                // birthdate range into the future and rebuilds motivation without LeftTheTeam.
                if (ddStatus.SelectedIndex == 2)
                {
                    lblContractInformation.IsVisible = false;
                    lblDraftInformation.IsVisible = false;
                    stkContract.IsVisible = false;
                    stkDraft.IsVisible = false;
                    ddDraftProjection.IsVisible = true;
                    // The current date stays as the default while the range is widened to 60 years
                    // past the reference year.
                    ddBirthdate.SetDate(new DateTime(ddBirthdateYear - 60, 1, 1), new DateTime(ddBirthdateYear + 60, 1, 1), ddBirthdate.GetDate());
                    // The motivation index is remembered and restored after the list is rebuilt,
                    // clamped because the list can be one entry shorter.
                    int j = ddMotivation.SelectedIndex;
                    ddMotivation.SetSelectedIndex(0);
                    ddMotivation.SetItemSource(GetMotivationStringList());
                    ddMotivation.SetSelectedIndex(Math.Min(j, ddMotivation.ItemsSource.Count));
                }
                else
                {
                    lblContractInformation.IsVisible = true;
                    lblDraftInformation.IsVisible = true;
                    stkContract.IsVisible = true;
                    stkDraft.IsVisible = true;
                    ddDraftProjection.IsVisible = false;
                    // Going back to a playable status caps the birth year at the current year so
                    // the date stays inside the narrower range.
                    ddBirthdate.SetDate(new DateTime(ddBirthdateYear - 60, 1, 1), new DateTime(ddBirthdateYear, 1, 1), new DateTime(Math.Min(ddBirthdate.GetDate().Year, ddBirthdateYear), ddBirthdate.GetDate().Month, ddBirthdate.GetDate().Day));
                    int j = ddMotivation.SelectedIndex;
                    ddMotivation.SetSelectedIndex(0);
                    ddMotivation.SetItemSource(GetMotivationStringList());
                    ddMotivation.SetSelectedIndex(Math.Min(j, ddMotivation.ItemsSource.Count));
                }
            }, ddStatus, "Status");
            if(IsFromGame)
            {
                // In game the status is fixed: 2 (draft-eligible) for a new player, 1 for an
                // existing one.
                ddStatus.SelectedIndex = (Player == null ? 2 : 1);
                ddStatus.Disable();
                lblContractInformation.IsVisible = false;
                lblDraftInformation.IsVisible = false;
                stkContract.IsVisible = false;
                stkDraft.IsVisible = false;
                // Only a new in-game player, who is always draft-eligible here, shows the draft
                // projection.
                ddDraftProjection.IsVisible = (Player == null);
            }
            BuildDropDown(GetPositionStringList(), o =>
            {
                // Ratings stay hidden until a position is chosen, and the controller rows are
                // rebuilt because they depend on which sections are visible.
                stkRosterHidden.IsVisible = ddPosition.SelectedIndex > 0;
                SetGameController();
            }, ddPosition, "Position");
            BuildDropDown(GetPlayerTypeStringList(), null, ddPlayerType, "Player Type");
            BuildDropDown(GetPotentialStringList(), null, ddPotential, "Potential");
            BuildDropDown(GetMotivationStringList(), null, ddMotivation, "Motivation");
            // Offense uses the 40 to 99 list held in discriptionDropDownItemSource and defense
            // uses the identical list in potentialDropDownItemSource. The potential dropdown
            // itself is filled from GetPotentialStringList.
            BuildDropDown(discriptionDropDownItemSource, null, ddOffense, "Offense");
            BuildDropDown(draftClassDropDownItemSource, null, ddDraftProjection, "Draft Projection");
            BuildDropDown(potentialDropDownItemSource, null, ddDefense, "Defense");
            BuildDropDown(yearDropDownItemSource, null, ddDraftYear, "Year");
            BuildDropDown(teamList, null, ddDraftTeam, "Team");
            BuildDropDown(roundDropDownItemSource, null, ddDraftRound, "Round");
            BuildDropDown(pickDropDownItemSource, null, ddDraftPick, "Pick");
            BuildDropDown(teamList, null, ddTeam, "Team");
            BuildDropDown(contractLenghtDropDownItemSource, null, ddLenght, "Length");
            tfSalary.Build("Salary");
            // The defaults are injury resistance Medium (index 2) and handedness Left (index 1).
            ddInjuryResistance.SelectedIndex = 2;
            ddHandeness.SelectedIndex = 1;
            // In metric mode the default is InchToCm(60), the encoded form of 6'0'', so it matches
            // an entry built by the loop above.
            ddHeight.SelectedItem = (Config.ImperialSystem ? "6'0''" : Conv.InchToCm((float)60).ToString().Replace(",", "."));
            // The default is 180 lbs, or its kilogram value formatted the same way as the weight
            // list entries.
            ddWeight.SelectedItem = (Config.ImperialSystem ? "180" : Conv.LbsToKg((float)180).ToString("0.00").Replace(",", "."));
            // Next excludes 99, so this draws 1 to 98, and the value is then selected by text
            // within the favourite number list.
            ddFavoriteNumber.SelectedItem = SportLeague.Instance.Generator.Next(1, 99).ToString();
            btnCreate.BackgroundColor = Controller.Theme.HLMRed;
            btnCreate.TextColor = Color.White;
            btnCreate.Build();
            // The button and switch handlers are attached last, once every control and default
            // exists.
            btnCreate.OnClick = BtnCreate_Clicked;
            swUndrafted.Toggled += SwUndrafted_Toggled;
            swFreeAgent.Toggled += SwFreeAgent_Toggled;
            swQualified.Toggled += SwQualified_Toggled;
        }
        /// <summary>
        /// A qualified contract has no salary or length, so the salary section is hidden while this
        /// switch is on.
        /// </summary>
        private void SwQualified_Toggled(object sender, ToggledEventArgs e)
        {
            stkFreeAgentHidden.IsVisible = !swQualified.IsToggled;
        }
        /// <summary>
        /// Create mode goes straight from Validate to Create, while edit mode also needs Compare to
        /// report a difference. On success the page is popped before the notification is shown, and
        /// OnPlayerCreated has already run inside Create.
        /// </summary>
        private async void BtnCreate_Clicked()
        {
            if (CreateMode)
            {
                if (Validate())
                {
                    Create();
                    Controller.Pop();
                    await PopupNavigation.Instance.PushAsync(new Notifications.Notification("Player created", Enumerable.NotificationType.Success));
                }
                else
                {
                    await PopupNavigation.Instance.PushAsync(new Notifications.Notification("Some fields are incomplete", Enumerable.NotificationType.Error));
                }
            }
            else
            {
                if (Validate())
                {
                    if (Compare())
                    {
                        await PopupNavigation.Instance.PushAsync(new Notifications.Notification("Nothing has changed", Enumerable.NotificationType.Error));
                    }
                    else
                    {
                        Create();
                        Controller.Pop();
                        await PopupNavigation.Instance.PushAsync(new Notifications.Notification("Player updated", Enumerable.NotificationType.Success));
                    }
                }
                else
                {
                    await PopupNavigation.Instance.PushAsync(new Notifications.Notification("Some fields are incomplete", Enumerable.NotificationType.Error));
                }
            }
        }
        private bool Compare()
        {
            // The current form is captured with the same builders as the snapshot, so each array
            // lines up with it index by index.
            string[] tempStringArray = BuildStringArray();
            DateTime tempDateTime = ddBirthdate.GetDate();
            bool[] tempBoolArray = BuildBoolArray();
            int[] tempIntArray = BuildIntArray();
            // Despite its name, hasChanged is true while everything still matches; Compare returns
            // true only when the form equals the snapshot taken at the end of the editing
            // constructor and no new face was picked.
            bool hasChanged = (DateTime == tempDateTime);
            if (hasChanged)
            {
                // Stops at the first mismatch: the loop condition checks hasChanged before the
                // next index, so a false result is never overwritten by a later equal pair.
                for (int i = 0; i < tempStringArray.Length && hasChanged; hasChanged = tempStringArray[i] == StringArray[i], i++) ;
            }
            if (hasChanged)
            {
                for (int i = 0; i < tempBoolArray.Length && hasChanged; hasChanged = tempBoolArray[i] == BoolArray[i], i++) ;
            }
            if (hasChanged)
            {
                for (int i = 0; i < tempIntArray.Length && hasChanged; hasChanged = tempIntArray[i] == IntArray[i], i++) ;
            }
            if(hasChanged && Player != null)
            {
                // When Player is set, a FacePath that differs from the athlete's stored FacePath
                // counts as a change.
                hasChanged = FacePath == Player.FacePath;
            }
            // Picking a new face always counts as a change, even if the path string happens to
            // match the stored one.
            hasChanged = hasChanged && !IsFaceUpdated;
            return hasChanged;
        }
        private void Create()
        {
            // In game the load string is discarded. GetPlayerString writes directly into the live
            // athlete and GetRookieString adds the rookie to RookieList itself, so nothing is
            // saved to the roster here.
            if (IsFromGame)
            {
                if (ddStatus.SelectedIndex == 2 || (Player != null && Player.IsProspect()))
                {
                    GetRookieString();
                }
                else
                {
                    GetPlayerString();
                }

            }
            else
            {
                string content;
                // The rookie format is used for a new draft-eligible player or for any existing
                // prospect; every other case becomes a Player.
                if (ddStatus.SelectedIndex == 2 || (Player != null && Player.IsProspect()))
                {
                    content = GetRookieString();
                }
                else
                {
                    content = GetPlayerString();
                }
                SavePlayer(content);
            }
            // The callback runs after the record is built (and, outside a game, saved), whether
            // the player was created or updated.
            OnPlayerCreated?.Invoke();
        }
        private string GetPlayerString()
        {
            // The list is city-sorted so that a dropdown index minus one selects the same team the
            // user saw.
            List<LegacyTeam> teams = SportLeague.Instance.TeamList.OrderBy(x => x.CityName).ToList();
            Player player;
            if(IsFromGame)
            {
                // In game the cast keeps the same object, so every assignment below changes the
                // athlete in place; the cast throws if the athlete is not a Player.
                player = (Player)Player;
            }
            else if(Player == null)
            {
                player = new Player();
                // Custom ids start at CUSTOM_PLAYER_MIN_IDS and then continue one above the
                // highest id among both custom players and custom rookies, so the two lists never
                // share an id.
                if (SportLeague.Instance.CustomPlayer.Count + SportLeague.Instance.CustomRookie.Count == 0)
                {
                    player.Id = SportLeague.Instance.CUSTOM_PLAYER_MIN_IDS;
                }
                else
                {
                    // Max throws on an empty list, hence the explicit zero fallback for each list.
                    int idMenCustom = (SportLeague.Instance.CustomPlayer.Count == 0 ? 0 : SportLeague.Instance.CustomPlayer.Max(x => x.Id));
                    int idRookieCustom = (SportLeague.Instance.CustomRookie.Count == 0 ? 0 : SportLeague.Instance.CustomRookie.Max(x => x.Id));
                    player.Id = Math.Max(idMenCustom, idRookieCustom) + 1;
                }
            }
            else
            {
                // Outside a game the existing athlete is copied, so it stays unchanged until
                // SavePlayer stores the new version.
                player = (Player)Player.Copy();
            }
            player.FirstName = Clean(tfFirstname.Text);
            player.LastName = Clean(tfLastname.Text);
            player.Birthday = ddBirthdate.GetDate();
            player.Nationality = ddCountry.SelectedItem.GetCountryFromLong();
            player.Handed = GetHandedFromIndex(ddHandeness.SelectedIndex);
            player.Height = GetHeight();
            player.Weight = GetWeight();
            player.FavoriteNumber = Convert.ToInt32(ddFavoriteNumber.SelectedItem);
            player.Position = GetPositionFromIndex(ddPosition.SelectedIndex);
            player.PlayerType = GetPlayerTypeFromIndex(ddPlayerType.SelectedIndex);
            // Potential, motivation, health, ratings, draft and contract are set only outside a
            // game; in game they keep their current values.
            if(!IsFromGame)
            {
                player.Potential = GetPotentialFromIndex(ddPotential.SelectedIndex);
                player.Motivation = GetMotivationFromIndex(ddMotivation.SelectedIndex);
                player.Health = GetHealthFromIndex(ddInjuryResistance.SelectedIndex);
                player.BaseOffense = Convert.ToInt32(ddOffense.SelectedItem);
                player.BaseDefense = Convert.ToInt32(ddDefense.SelectedItem);
                // Draft data is written only when the draft section is visible and the player is
                // not marked undrafted. The tuple holds year, round, pick and team id, with -1 as
                // the fifth value.
                if (!swUndrafted.IsToggled && stkDraft.IsVisible)
                {
                    int year = Convert.ToInt32(ddDraftYear.SelectedItem);
                    // The team dropdown is sorted by city name with "Select" at index 0, so index
                    // minus one maps into the same city-sorted list built here.
                    int teamId = teams[ddDraftTeam.SelectedIndex - 1].Id;
                    int round = Convert.ToInt32(ddDraftRound.SelectedItem);
                    int pick = Convert.ToInt32(ddDraftPick.SelectedItem);
                    player.Drafted = (year, round, pick, teamId, -1);
                }


                // There are three contract cases. A free agent gets no contract and the
                // unrestricted free agent team. A qualified player being edited gets a
                // zero-length, zero-salary contract on the current team, while a new qualified
                // player keeps whatever new Player() set. Otherwise salary and length come from
                // the form.
                if (swFreeAgent.IsToggled)
                {
                    player.Contract = null;
                    player.TeamId = SportLeague.Instance.UFA_TEAM_ID;
                }
                else if (swQualified.IsToggled)
                {
                    if (Player != null)
                    {
                        player.Contract = SportLeague.Instance.Factory.Contract(Player.TeamId, 0, 0);
                    }
                }
                else
                {
                    int salary = Convert.ToInt32(Clean(tfSalary.Text));
                    int length = Convert.ToInt32(ddLenght.SelectedItem);
                    // A new player takes the team chosen in ddTeam, so index 3 selects teams[2].
                    // An edited player keeps the current TeamId because ddTeam is hidden in edit
                    // mode.
                    int teamId = (Player == null ? teams[ddTeam.SelectedIndex - 1].Id : Player.TeamId);
                    player.Contract = SportLeague.Instance.Factory.Contract(teamId, length, salary);
                    player.TeamId = teamId;
                }

            }

            // Returns the serialised record that SavePlayer parses back into a Player.
            return player.GetLoadString();
        }
        private string GetRookieString()
        {
            List<LegacyTeam> teams = SportLeague.Instance.TeamList.OrderBy(x => x.CityName).ToList();
            Rookie rookie;
            if (Player == null)
            {
                rookie = new Rookie();
                if (IsFromGame)
                {
                    // A new in-game rookie takes a league id here, and the block at the end of
                    // this method assigns another one anyway.
                    rookie.Id = SportLeague.Instance.GetId();
                }
                else
                {
                    // The null-conditional counts make the sum null when either list is null; null
                    // == 0 is false, so that case falls through to the branch below.
                    if (SportLeague.Instance.CustomPlayer?.Count + SportLeague.Instance.CustomRookie?.Count == 0)
                    {
                        rookie.Id = SportLeague.Instance.CUSTOM_PLAYER_MIN_IDS;
                    }
                    else
                    {
                        int idMenCustom = (SportLeague.Instance.CustomPlayer.Count == 0 ? 0 : SportLeague.Instance.CustomPlayer.Max(x => x.Id));
                        int idRookieCustom = (SportLeague.Instance.CustomRookie.Count == 0 ? 0 : SportLeague.Instance.CustomRookie.Max(x => x.Id));
                        rookie.Id = Math.Max(idMenCustom, idRookieCustom) + 1;
                    }
                }
            }
            else
            {
                // An existing prospect is copied and cast to Rookie, which throws if the copy is
                // not one.
                rookie = (Rookie)Player.Copy();
            }
            rookie.FirstName = Clean(tfFirstname.Text);
            rookie.LastName = Clean(tfLastname.Text);
            rookie.Birthday = ddBirthdate.GetDate();
            rookie.Nationality = ddCountry.SelectedItem.GetCountryFromLong();
            rookie.Handed = GetHandedFromIndex(ddHandeness.SelectedIndex);
            rookie.Height = GetHeight();
            rookie.Weight = GetWeight();
            rookie.FavoriteNumber = Convert.ToInt32(ddFavoriteNumber.SelectedItem);
            rookie.Position = GetPositionFromIndex(ddPosition.SelectedIndex);
            rookie.PlayerType = GetPlayerTypeFromIndex(ddPlayerType.SelectedIndex);
            rookie.Potential = GetPotentialFromIndex(ddPotential.SelectedIndex);
            rookie.Motivation = GetMotivationFromIndex(ddMotivation.SelectedIndex);
            rookie.Health = GetHealthFromIndex(ddInjuryResistance.SelectedIndex);
            rookie.Offense = Convert.ToInt32(ddOffense.SelectedItem);
            rookie.Defense = Convert.ToInt32(ddDefense.SelectedItem);
            // The draft class comes from the projection index through GetDraftClassFromIndex.
            // Draft eligibility is then derived from the rookie, after all its other fields have
            // been written.
            rookie.DraftClass = GetDraftClassFromIndex(ddDraftProjection.SelectedIndex);
            rookie.DraftEligibility = rookie.GetDraftEligibility();
            if (!swUndrafted.IsToggled && stkDraft.IsVisible)
            {
                int year = Convert.ToInt32(ddDraftYear.SelectedItem);
                int teamId = teams[ddDraftTeam.SelectedIndex - 1].Id;
                int round = Convert.ToInt32(ddDraftRound.SelectedItem);
                int pick = Convert.ToInt32(ddDraftPick.SelectedItem);
                // The fifth draft element is kept from the existing rookie, while a player being
                // drafted gets -1 instead.
                rookie.Drafted = (year, round, pick, teamId, rookie.Drafted.Item5);
            }
            if(IsFromGame)
            {
                // In-game rookies always receive a fresh league id here, replacing the one
                // assigned above or copied from the player.
                rookie.Id = SportLeague.Instance.GetId();
                // Constructor is called on the rookie before it joins the league's RookieList. The
                // load string is still returned, but Create ignores it in game.
                rookie.Constructor();
                SportLeague.Instance.RookieList.Add(rookie);
            }
            return rookie.GetLoadString();
        }
        /// <summary>
        /// Dropdown index 1 maps to the first DraftClass value, since index 0 is "Select".
        /// </summary>
        private DraftClass GetDraftClassFromIndex(int i)
        {
            return (DraftClass)(i - 1);
        }
        /// <summary>
        /// Index 1 (High) gives 0, 2 (Medium) gives 1, anything else gives 2.
        /// </summary>
        private float GetHealthFromIndex(int i)
        {
            if (i == 1)
            {
                return 0f;
            }
            if (i == 2)
            {
                return 1f;
            }
            return 2f;
        }
        /// <summary>
        /// Indexes 1 to 5 map to NotWellMotivated through HighMotivation; any other index,
        /// including 0 or 6, yields LeftTheTeam.
        /// </summary>
        private Motivation GetMotivationFromIndex(int i)
        {
            if (i == 1)
            {
                return Motivation.NotWellMotivated;
            }
            if (i == 2)
            {
                return Motivation.LowMotivation;
            }
            if (i == 3)
            {
                return Motivation.MediocreMotivation;
            }
            if (i == 4)
            {
                return Motivation.WellMotivated;
            }
            if (i == 5)
            {
                return Motivation.HighMotivation;
            }
            return Motivation.LeftTheTeam;
        }
        /// <summary>
        /// Indexes 1 to 8 give V40 through V95; any other index gives V99.
        /// </summary>
        private LegacyCore.Utils.Potential GetPotentialFromIndex(int i)
        {
            if (i == 1)
            {
                return LegacyCore.Utils.Potential.V40;
            }
            if (i == 2)
            {
                return LegacyCore.Utils.Potential.V50;
            }
            if (i == 3)
            {
                return LegacyCore.Utils.Potential.V60;
            }
            if (i == 4)
            {
                return LegacyCore.Utils.Potential.V70;
            }
            if (i == 5)
            {
                return LegacyCore.Utils.Potential.V80;
            }
            if (i == 6)
            {
                return LegacyCore.Utils.Potential.V85;
            }
            if (i == 7)
            {
                return LegacyCore.Utils.Potential.V90;
            }
            if (i == 8)
            {
                return LegacyCore.Utils.Potential.V95;
            }
            return LegacyCore.Utils.Potential.V99;
        }
        /// <summary>
        /// Index 1 gives Average and 2 gives Simple; anything else gives Complex.
        /// </summary>
        private PlayerType GetPlayerTypeFromIndex(int i)
        {
            if (i == 1)
            {
                return PlayerType.Average;
            }
            if (i == 2)
            {
                return PlayerType.Simple;
            }

            return PlayerType.Complex;
        }
        /// <summary>
        /// Index 1 gives D, 2 PG, 3 RW and 4 LW; anything else gives G. Validate separately treats
        /// index 5 as exempt from the defense and player type checks.
        /// </summary>
        private Position GetPositionFromIndex(int i)
        {
            if (i == 1)
            {
                return Position.D;
            }
            if (i == 2)
            {
                return Position.PG;
            }
            if (i == 3)
            {
                return Position.RW;
            }
            if (i == 4)
            {
                return Position.LW;
            }
            return Position.G;
        }
        /// <summary>
        /// In metric mode the centimetre entry goes back through CmToInch, and Convert.ToInt32
        /// rounds the result to an integer.
        /// </summary>
        private int GetHeight()
        {
            if (Config.ImperialSystem)
            {
                // Removing the quote marks turns 6'2'' back into 62, the concatenated
                // feet-and-inches value used as the stored height.
                return Convert.ToInt32(ddHeight.SelectedItem.Replace("'", ""));
            }
            else
            {
                // The decimal separator is normalised to a dot and parsed with the invariant
                // culture, because the list entries were written with commas replaced by dots.
                return Convert.ToInt32(Conv.CmToInch(float.Parse(ddHeight.SelectedItem.Replace(",", "."), CultureInfo.InvariantCulture.NumberFormat)));
            }
        }
        /// <summary>
        /// Imperial entries are whole pounds. Metric entries are converted back from kilograms, and
        /// Convert.ToInt32 rounds to the nearest integer, with exact halves going to the even
        /// number.
        /// </summary>
        private int GetWeight()
        {
            if (Config.ImperialSystem)
            {
                return Convert.ToInt32(ddWeight.SelectedItem);
            }
            else
            {
                return Convert.ToInt32(Conv.KgToLbs(float.Parse(ddWeight.SelectedItem.Replace(",", "."), CultureInfo.InvariantCulture.NumberFormat)));
            }
        }
        /// <summary>
        /// Index 1 gives Left; index 2 and every other index give Right.
        /// </summary>
        private Handed GetHandedFromIndex(int i)
        {
            if (i == 1)
            {
                return Handed.Left;
            }
            return Handed.Right;
        }
        /// <summary>
        /// Strips the league separator and newlines so a name or salary cannot break the text
        /// record produced by GetLoadString.
        /// </summary>
        private string Clean(string text)
        {
            return text.Replace(SportLeague.Instance.SEPARATOR, "").Replace(System.Environment.NewLine, "");
        }
        /// <summary>
        /// Maps a team dropdown index to a team id through the city-sorted list. Index 0, the
        /// placeholder, would look up position -1 and throw ArgumentOutOfRangeException.
        /// </summary>
        private int GetTeamId(DropDown dd)
        {
            List<LegacyTeam> teams = SportLeague.Instance.TeamList.OrderBy(x => x.CityName).ToList();
            return teams[dd.SelectedIndex - 1].Id;
        }
        /// <summary>
        /// Returns 0 (the "Select" entry) when the team is not in the list, because IndexOf gives
        /// -1.
        /// </summary>
        private int GetTeamDropdownIndex(LegacyTeam team)
        {
            List<LegacyTeam> teams = SportLeague.Instance.TeamList.OrderBy(x => x.CityName).ToList();
            return teams.IndexOf(team) + 1;
        }
        /// <summary>
        /// Only the two names and the salary text are compared as strings; every other field is
        /// compared by index through BuildIntArray.
        /// </summary>
        private string[] BuildStringArray()
        {
            return new string[]
            {
                tfFirstname.Text,
                tfLastname.Text,
                tfSalary.Text
            };
        }
        /// <summary>
        /// HasCustomFace is included so that deleting a face through the tap menu, which clears it,
        /// registers as a change.
        /// </summary>
        private bool[] BuildBoolArray()
        {
            return new bool[]
            {
                swUndrafted.IsToggled,
                swFreeAgent.IsToggled,
                swQualified.IsToggled,
                HasCustomFace
            };
        }
        /// <summary>
        /// The order of entries must stay the same as when the snapshot was built; Compare matches
        /// them by position, so adding a field means adding it here only, never reordering.
        /// </summary>
        private int[] BuildIntArray()
        {
            return new int[]
            {
                ddCountry.SelectedIndex,
                ddInjuryResistance.SelectedIndex,
                ddHandeness.SelectedIndex,
                ddHeight.SelectedIndex,
                ddWeight.SelectedIndex,
                ddPosition.SelectedIndex,
                ddPlayerType.SelectedIndex,
                ddPotential.SelectedIndex,
                ddMotivation.SelectedIndex,
                ddDraftProjection.SelectedIndex,
                ddOffense.SelectedIndex,
                ddDefense.SelectedIndex,
                ddDraftTeam.SelectedIndex,
                ddDraftYear.SelectedIndex,
                ddDraftRound.SelectedIndex,
                ddDraftPick.SelectedIndex,
                ddTeam.SelectedIndex,
                ddLenght.SelectedIndex,
                ddFavoriteNumber.SelectedIndex
            };
        }
        /// <summary>
        /// In create mode the status decides the type, and the new object is flagged Custom and
        /// appended to CustomPlayer or CustomRookie. In edit mode the athlete's prospect flag
        /// decides the type, and its id chooses between the custom lists and GeneratedRookieList or
        /// EditedPlayer. Each path saves the load string to the active roster and runs ManageFace
        /// on the parsed object.
        /// </summary>
        private void SavePlayer(string content)
        {
            if(CreateMode)
            {
                // Status index 1 is "Eligible to play" and 2 is "Eligible to draft"; anything
                // other than 1 is saved as a rookie.
                if(ddStatus.SelectedIndex == 1)
                {
                    // The load string is parsed back into a fresh Player rather than reusing the
                    // object that built it.
                    Player p = new Player(content) { Custom = true };
                    ManageFace(p);
                    SportLeague.Instance.ActiveRoster.SavePlayer(content);
                    SportLeague.Instance.CustomPlayer.Add(p);
                }
                else
                {
                    Rookie p = new Rookie(content) { Custom = true };
                    ManageFace(p);
                    SportLeague.Instance.ActiveRoster.SaveRookie(content);
                    SportLeague.Instance.CustomRookie.Add(p);
                }
            }
            else
            {
                if(Player.IsProspect())
                {
                    Rookie p = new Rookie(content);
                    SportLeague.Instance.ActiveRoster.SaveRookie(content);
                    ManageFace(p);
                    // Ids at or above CUSTOM_PLAYER_MIN_IDS belong to user-created players and go
                    // into the custom lists; lower ids are league players and are recorded as
                    // edits instead. An existing entry with the same id is replaced, not
                    // duplicated.
                    if (Player.Id >= SportLeague.Instance.CUSTOM_PLAYER_MIN_IDS)
                    {
                        // Adds the rookie when no entry has this id; otherwise it overwrites the
                        // first matching entry, so saving twice does not add a second entry.
                        if (SportLeague.Instance.CustomRookie.Count(x => x.Id == p.Id) == 0)
                        {
                            SportLeague.Instance.CustomRookie.Add(p);
                        }
                        else
                        {
                            int indexCustomRookie = SportLeague.Instance.CustomRookie.IndexOf(SportLeague.Instance.CustomRookie.First(x => x.Id == p.Id));
                            SportLeague.Instance.CustomRookie[indexCustomRookie] = p;
                        }
                    }
                    else
                    {
                        // League prospects below the custom id range are tracked in
                        // GeneratedRookieList with the same replace-or-add rule.
                        if (SportLeague.Instance.GeneratedRookieList.Count(x => x.Id == p.Id) == 0)
                        {
                            SportLeague.Instance.GeneratedRookieList.Add(p);
                        }
                        else
                        {
                            int index = SportLeague.Instance.GeneratedRookieList.IndexOf(SportLeague.Instance.GeneratedRookieList.First(x => x.Id == p.Id));
                            SportLeague.Instance.GeneratedRookieList[index] = p;
                        }
                    }
                }
                else
                {
                    Player player = new Player(content);
                    SportLeague.Instance.ActiveRoster.SavePlayer(content);
                    ManageFace(player);
                    if (Player.Id >= SportLeague.Instance.CUSTOM_PLAYER_MIN_IDS)
                    {
                        if (SportLeague.Instance.CustomPlayer.Count(x => x.Id == player.Id) == 0)
                        {
                            SportLeague.Instance.CustomPlayer.Add(player);
                        }
                        else
                        {
                            int indexCustomRookie = SportLeague.Instance.CustomPlayer.IndexOf(SportLeague.Instance.CustomPlayer.First(x => x.Id == player.Id));
                            SportLeague.Instance.CustomPlayer[indexCustomRookie] = player;
                        }
                    }
                    else
                    {
                        // Edited league players go to EditedPlayer, again replacing any entry with
                        // the same id.
                        if (SportLeague.Instance.EditedPlayer.Count(x => x.Id == player.Id) == 0)
                        {
                            SportLeague.Instance.EditedPlayer.Add(player);
                        }
                        else
                        {
                            int index = SportLeague.Instance.EditedPlayer.IndexOf(SportLeague.Instance.EditedPlayer.First(x => x.Id == player.Id));
                            SportLeague.Instance.EditedPlayer[index] = player;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// A pending.png left by the image picker replaces any existing face file for this id,
        /// unless the face was deleted after it was picked. With an empty FacePath, a face the
        /// user deleted is removed from disk.
        /// </summary>
        private void ManageFace(Athlete p)
        {
            // With no face chosen, a leftover pending.png is discarded first so it cannot be
            // applied below.
            if (FacePath == "" && File.Exists(SportLeague.Instance.ActiveRoster.GetFaces() + "pending.png"))
            {
                File.Delete(SportLeague.Instance.ActiveRoster.GetFaces() + "pending.png");
            }
            // A pending image becomes the athlete's face file. Any old file at GetFace(id, false)
            // is deleted first because File.Move throws when the destination already exists.
            if (File.Exists(SportLeague.Instance.ActiveRoster.GetFaces() + "pending.png"))
            {
                if (File.Exists(SportLeague.Instance.ActiveRoster.GetFace(p.Id, false)))
                {
                    File.Delete(SportLeague.Instance.ActiveRoster.GetFace(p.Id, false));
                }
                File.Move(SportLeague.Instance.ActiveRoster.GetFaces() + "pending.png", SportLeague.Instance.ActiveRoster.GetFace(p.Id, false));
                p.FacePath = SportLeague.Instance.ActiveRoster.GetFace(p.Id, false);
            }
            else if (FacePath == "" && File.Exists(SportLeague.Instance.ActiveRoster.GetFace(p.Id, false)))
            {
                File.Delete(SportLeague.Instance.ActiveRoster.GetFace(p.Id, false));
            }
            else
            {
                // Otherwise FacePath is stored as it is. This covers a path reported by the
                // Android picker, or an empty path when no face file exists.
                p.FacePath = FacePath;
            }
        }
        /// <summary>
        /// Maps a position index to a short code: 1 gives C, 2 LW, 3 RW and 4 D; anything else
        /// gives G.
        /// </summary>
        private string GetPositionBuildable(int index)
        {
            switch (index)
            {
                case 1:
                    return "C";
                case 2:
                    return "LW";
                case 3:
                    return "RW";
                case 4:
                    return "D";
                default:
                    return "G";
            }
        }
        /// <summary>
        /// Index 1 gives L; every other index gives R.
        /// </summary>
        private string GetHandenessBuildable(int index)
        {
            switch (index)
            {
                case 1:
                    return "L";
                default:
                    return "R";
            }
        }
        private bool Validate()
        {
            // Each check uses &=, which evaluates its right side every time, so every invalid
            // field is flagged at once instead of stopping at the first.
            bool isValid = true;
            bool isProspect = Player != null && Player.IsProspect();
            isValid &= ValidateTextField(tfFirstname);
            isValid &= ValidateTextField(tfLastname);
            isValid &= ValidateDropDown(ddCountry);
            isValid &= ValidateDropDown(ddInjuryResistance);
            isValid &= ValidateDropDown(ddHandeness);
            isValid &= ValidateDropDown(ddHeight);
            isValid &= ValidateDropDown(ddWeight);
            isValid &= ValidateDropDown(ddFavoriteNumber);
            if (CreateMode)
            {
                // Status is hidden while editing, so it is required only when creating.
                isValid &= ValidateDropDown(ddStatus);
            }
            isValid &= ValidateDropDown(ddPosition);
            // Draft and contract fields are checked only for players eligible to play, and draft
            // fields only when creating.
            if (ddStatus.SelectedIndex != 2 && !isProspect)
            {
                if (!swUndrafted.IsToggled && CreateMode)
                {
                    // Round and pick pass 0 explicitly, which is the same as the default
                    // placeholder index.
                    isValid &= ValidateDropDown(ddDraftPick, 0);
                    isValid &= ValidateDropDown(ddDraftRound, 0);
                    isValid &= ValidateDropDown(ddDraftTeam);
                    isValid &= ValidateDropDown(ddDraftYear);
                }
                if (!swFreeAgent.IsToggled && !swQualified.IsToggled && !IsFromGame)
                {
                    isValid &= ValidateDropDown(ddLenght);
                    isValid &= ValidateDropDown(ddTeam);
                    // The empty-text check runs first, and the range check below may then replace
                    // its error state with the salary message.
                    isValid &= ValidateTextField(tfSalary);
                    int salary;
                    bool validSalary = int.TryParse(tfSalary.Text, out salary);
                    // Salary must parse as an integer and lie within the league's minimum and
                    // maximum, inclusive.
                    if (!validSalary || (validSalary && salary < SportLeague.Instance.MinSalary) || (validSalary && salary > SportLeague.Instance.MaxSalary))
                    {
                        isValid = false;
                        tfSalary.SetError(true);
                        tfSalary.SetErrorText("Salary must be between " + SportLeague.Instance.MinSalary + " and " + SportLeague.Instance.MaxSalary);
                    }
                }
            }
            // Index 5 is the last position in the list; defense and player type are not required
            // for it.
            if (ddPosition.SelectedIndex != 5)
            {
                isValid &= ValidateDropDown(ddDefense);
                isValid &= ValidateDropDown(ddPlayerType);
            }
            isValid &= ValidateDropDown(ddPotential);
            isValid &= ValidateDropDown(ddMotivation);
            isValid &= ValidateDropDown(ddOffense);
            return isValid;
        }
        /// <summary>
        /// IsNullOrWhiteSpace already covers null and empty text. The error state is set or cleared
        /// on every call.
        /// </summary>
        private bool ValidateTextField(TextField tf)
        {
            bool error = string.IsNullOrEmpty(tf.Text) || string.IsNullOrWhiteSpace(tf.Text);
            tf.SetError(error);
            return !error;
        }
        /// <summary>
        /// Index 0 is the "Select" placeholder in every list, so it counts as no choice.
        /// </summary>
        private bool ValidateDropDown(DropDown dd, int badIndex = 0)
        {
            // This also clears an earlier error once a real entry has been chosen.
            bool error = dd.SelectedIndex == badIndex;
            dd.SetError(error);
            return !error;
        }
        /// <summary>
        /// Turning free agency on hides the whole contract block: salary, length and team.
        /// </summary>
        private void SwFreeAgent_Toggled(object sender, ToggledEventArgs e)
        {
            stkFreeAgentHidden.IsVisible = !swFreeAgent.IsToggled;
            tfSalary.IsVisible = !swFreeAgent.IsToggled;
            ddLenght.IsVisible = !swFreeAgent.IsToggled;
            ddTeam.IsVisible = !swFreeAgent.IsToggled;
        }
        /// <summary>
        /// Turning undrafted on hides year, team, round and pick, and GetPlayerString and
        /// GetRookieString then skip the draft data.
        /// </summary>
        private void SwUndrafted_Toggled(object sender, ToggledEventArgs e)
        {
            stkDraftHidden.IsVisible = !swUndrafted.IsToggled;
            ddDraftYear.IsVisible = !swUndrafted.IsToggled;
            ddDraftTeam.IsVisible = !swUndrafted.IsToggled;
            ddDraftRound.IsVisible = !swUndrafted.IsToggled;
            ddDraftPick.IsVisible = !swUndrafted.IsToggled;
        }
        /// <summary>
        /// Every dropdown starts on index 0, the "Select" placeholder.
        /// </summary>
        private void BuildDropDown(List<string> list, Action<object> action, DropDown dropDown, string title)
        {
            dropDown.ItemsSource = list;
            dropDown.OnItemSelected = action;
            dropDown.Title = title;
            dropDown.Build();
            // SelectedIndex is set after Build, so the placeholder is showing once the control has
            // been built.
            dropDown.SelectedIndex = 0;
        }

        #region Init
        public override void SetColors()
        {
            xLayout.BackgroundColor = Theme.ContentColor;
            sv.BackgroundColor = Theme.ContentColor;
            stkInfo.BackgroundColor = Theme.ItemColor;
            stkRoster.BackgroundColor = Theme.ItemColor;
            stkContract.BackgroundColor = Theme.ItemColor;
            stkDraft.BackgroundColor = Theme.ItemColor;
            // Face
            lblFaceText.TextColor = Color.Gray;
            lblImagePlus.TextColor = Theme.LightTextColor;
            stkImagePlus.BackgroundColor = Theme.DrawerSelectedColor;
        }
        public override void SetText()
        {
            // Create mode shows a fixed title, while edit mode shows the athlete's full name, so
            // Player must be set before this runs.
            Title = (CreateMode ? "Create a Player" : Player.FirstName + " " + Player.LastName);
            Controller.SetTitle(Title);
        }
        public override void SetImages()
        {

        }
        public override void SetGestures()
        {
            var tapGestureRecognizer = new TapGestureRecognizer();
            // Tapping the face area opens the EDIT, DELETE, CANCEL menu. This Delete also clears
            // HasCustomFace, so the bool snapshot reports a change.
            tapGestureRecognizer.Tapped += async (s, e) =>
            {
                List<CustomButton> btns = LayoutFactory.GetButtons(new List<string> { "EDIT", "DELETE", "CANCEL" }, new List<bool> { false, false, true });
                btns[0].OnClick = async () =>
                {
                    await PopupNavigation.Instance.PopAsync();
                    SelectImage();
                };
                btns[1].OnClick = async () =>
                {
                    HasCustomFace = false;
                    FacePath = "";
                    face.Source = "";
                    face.IsVisible = false;
                    stkImagePlus.IsVisible = true;
                    await PopupNavigation.Instance.PopAsync();
                };
                btns[2].OnClick = async () =>
                {
                    await PopupNavigation.Instance.PopAsync();
                };
                if (stkImagePlus.IsVisible)
                {
                    btns.RemoveAt(1);
                }
                await PopupNavigation.Instance.PushAsync(new Notifications.Alert(null, "Face", "What would you like to do?", btns, true, true));
            };
            stkImageSelector.GestureRecognizers.Add(tapGestureRecognizer);
            // Each label flips its switch only while the switch is enabled, and the switch's
            // Toggled handler then updates the sections.
            lblUndrafted.OnClick = () =>
            {
                if (swUndrafted.IsEnabled)
                {
                    swUndrafted.IsToggled = !swUndrafted.IsToggled;
                }
            };
            lblFreeAgent.OnClick = () =>
            {
                if (swFreeAgent.IsEnabled)
                {
                    swFreeAgent.IsToggled = !swFreeAgent.IsToggled;
                }
            };
            lblQualified.OnClick = () =>
            {
                if (swQualified.IsEnabled)
                {
                    swQualified.IsToggled = !swQualified.IsToggled;
                }
            };
        }
        public override void SetToolbar()
        {

        }
        /// <summary>
        /// The pending image is deleted when the page goes away, except while the picker is open,
        /// since opening the picker can make this page disappear.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (!IsSelectingImage && File.Exists(SportLeague.Instance.ActiveRoster.GetFaces() + "pending.png"))
            {
                File.Delete(SportLeague.Instance.ActiveRoster.GetFaces() + "pending.png");
            }
        }
        private async void SelectImage()
        {
            IsSelectingImage = true;
            // On iOS the photo is picked and stored right here. On Android the pick is only
            // started, and the result arrives later.
            if (Device.RuntimePlatform == Device.iOS)
            {
                await CrossMedia.Current.Initialize();
                // The picker scales the photo so its larger side is at most 150 pixels.
                MediaFile file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions()
                {
                    MaxWidthHeight = 150,
                    PhotoSize = PhotoSize.MaxWidthHeight
                });
                // A cancelled pick returns null and leaves the face unchanged.
                if (file != null)
                {
                    Stream stream = file.GetStream();
                    try
                    {
                        byte[] buffer;
                        using (var memoryStream = new MemoryStream())
                        {
                            stream.CopyTo(memoryStream);
                            buffer = memoryStream.ToArray();
                        }
                        // The chosen photo is first written to pending.png and only moved to the
                        // player's face file when the player is saved.
                        string path = SportLeague.Instance.ActiveRoster.GetFaces() + "pending.png";
                        // The old pending.png is deleted first because FileMode.OpenOrCreate does
                        // not truncate, so a shorter new image would otherwise keep the old file's
                        // trailing bytes.
                        if (File.Exists(path))
                        {
                            File.Delete(path);
                        }
                        using (var fileStream = new FileStream(path, FileMode.OpenOrCreate))
                        {
                            fileStream.Write(buffer, 0, buffer.Length);
                        }
                        FacePath = path;
                        IsFaceUpdated = true;
                        face.IsVisible = true;
                        stkImagePlus.IsVisible = false;
                        face.Source = FacePath;
                    }
                    catch (Exception e)
                    {
                        // Any failure while copying or writing shows an error and leaves FacePath
                        // as it was.
                        await PopupNavigation.Instance.PushAsync(new Notifications.Notification("An error occured", Enumerable.NotificationType.Error));
                    }
                }
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                // On Android the result arrives later through this callback, so IsSelectingImage
                // is reset below before a file has been picked.
                Controller.OnImagePickerResult = OnAndrdoidImagePickerResult;
                // Asks the platform service to open the image picker, and
                // OnAndrdoidImagePickerResult receives the chosen path.
                DependencyService.Get<BLM21.Control.IHLM>().LoadImage(2000);
            }
            IsSelectingImage = false;
        }
        private void OnAndrdoidImagePickerResult(string path)
        {
            // Sets both HasCustomFace and IsFaceUpdated, so the pick counts as a change in
            // Compare. No pending.png is written here, so unless one already exists, ManageFace
            // stores this path as given.
            FacePath = path;
            face.Source = null;
            face.Source = FacePath;
            face.IsVisible = true;
            stkImagePlus.IsVisible = false;
            HasCustomFace = true;
            IsFaceUpdated = true;
        }
        #endregion
    }
}
