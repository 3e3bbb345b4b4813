/*
 * Runs a Xamarin.Forms page that creates a new custom coach or edits an existing one. The
 * one-argument constructor leaves every field on "Select". The coach constructor fills the
 * controls from the LegacyCoach and snapshots their values into StringArray, IntArray, BoolArray
 * and DateTime, so Compare can tell whether anything changed. The create/update button runs
 * Validate, then Compare in edit mode, then Create, which builds a Coach from the controls and
 * serializes it. Save parses that text back, writes it to the active roster, places the face file
 * and updates CustomsCoaches. A picked face goes through "pending.png" in the roster's faces
 * folder, which ManageFace moves on save and OnDisappearing deletes.
 */
namespace BLM21.View {
    using BasketballLegacyManager.Model;
    using BasketballLegacyManager.Utils;
    using BLM21.Control;
    using BLM21.Enumerable;
    using BLM21.Notifications;
    using BLM21.Renderer;
    using BLM21.Visual;
    using LegacyCore.Model;
    using LegacyCore.Utils;
    using Plugin.Media;
    using Plugin.Media.Abstractions;
    using Rg.Plugins.Popup.Services;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Device = Xamarin.Forms.Device;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CoachEditor:HLMPage {
        /// <summary>
        /// Called at the end of Create without a null check, so it must be non-null whenever the
        /// page can save.
        /// </summary>
        private Action OnCreated { get; set; }

        /// <summary>
        /// True only when the one-argument constructor is used; it selects the title, the
        /// duplicate-role rule in Validate and add-versus-replace in Save.
        /// </summary>
        private bool CreateMode { get; set; }
        /// <summary>
        /// Snapshot arrays filled only by the edit constructor; they stay null in create mode,
        /// where Compare is never called.
        /// </summary>
        private string[] StringArray { get; set; }
        private int[] IntArray { get; set; }
        private bool[] BoolArray { get; set; }

        /// <summary>
        /// Birthdate snapshot taken in edit mode and compared by Compare.
        /// </summary>
        private DateTime DateTime { get; set; }
        private LegacyCoach Coach { get; set; }
        /// <summary>
        /// "" means no face, which ManageFace treats as a deletion; a pick sets it to an image
        /// path. The edit constructor never sets it, so it stays null until an image is picked or
        /// deleted.
        /// </summary>
        private string FacePath { get; set; }
        /// <summary>
        /// Set from whether the coach's face file exists, cleared by DELETE and set by the Android
        /// picker; it is part of BoolArray.
        /// </summary>
        private bool HasCustomFace { get; set; }
        /// <summary>
        /// Set whenever an image is picked, which always makes Compare report a change.
        /// </summary>
        private bool IsFaceUpdated { get; set; }

        /// <summary>
        /// Controls exist only after InitializeComponent, and Constructor must fill the dropdowns
        /// before SetGameController registers them for navigation.
        /// </summary>
        public CoachEditor(Action onCreated) : base(true) {
            CreateMode = true;
            this.InitializeComponent();
            this.Render();
            // No face yet, so ManageFace discards any stale pending file on save.
            this.FacePath = "";
            this.stkImagePlus.IsVisible = true;
            this.OnCreated = onCreated;
            this.btnCreate.Margin = new Thickness(0, 5, 0, Controller.App.BottomMargin);
            this.Constructor();
            this.SetGameController();
        }

        /// <summary>
        /// Face visibility depends only on whether the coach's face file is on disk.
        /// </summary>
        public CoachEditor(LegacyCoach coach, Action onCreated) : base(true) {
            this.Coach = coach;
            this.HasCustomFace = File.Exists(SportLeague.Instance.ActiveRoster.GetFace(coach.GetLogoId()));
            this.CreateMode = false;
            this.OnCreated = onCreated;
            this.InitializeComponent();
            this.Render();
            // The dropdown lists are built here, so this must run before any SelectedItem is set
            // below.
            this.Constructor();
            this.face.IsVisible = this.HasCustomFace;
            this.stkImagePlus.IsVisible = !this.face.IsVisible;
            if(this.stkImagePlus.IsVisible == false) {
                this.face.Source = SportLeague.Instance.ActiveRoster.GetFace(coach.GetLogoId());
            }
            this.tfFirstname.Text = Coach.FirstName;
            this.tfLastname.Text = Coach.LastName;
            // Each selection below is made by string, so the value must equal an entry of the
            // lists built in Constructor.
            this.ddBirthdate.SetSelectedItem(Coach.Birthday);
            this.ddCountry.SelectedItem = Coach.Nationality.GetFullName();
            this.ddInterest.SelectedItem = coach.TeamInterest.ToString();
            this.ddStyle.SelectedItem = coach.Style.ToString();
            this.ddOffense.SelectedItem = coach.ToLetter(coach.GetRating(0));
            this.ddDefense.SelectedItem = coach.ToLetter(coach.GetRating(1));
            this.ddDevelopment.SelectedItem = coach.ToLetter(coach.GetRating(2));

            // Contract fields stay hidden unless a contract is found below.
            this.stkFreeAgentHidden.IsVisible = false;
            // Setting IsToggled raises Switch.Toggled when the value changes, and the handler
            // subscribed in Constructor shows or hides the contract fields.
            if(coach.TeamId == SportLeague.Instance.UFA_TEAM_ID) {
                this.swFreeAgent.IsToggled = true;
            } else {
                this.swFreeAgent.IsToggled = false;
                this.stkContract.IsVisible = true;
                this.lblContractInformation.IsVisible = true;
                var t = SportLeague.Instance.GetTeam(Coach.TeamId);
                // For a minor-league team, the affiliate's entry is selected in the Team dropdown.
                if(t.IsMinor) {
                    t = SportLeague.Instance.GetTeam(t.Affiliate);
                }
                // The dropdown items are built as "CityName (ShortCity)".
                this.ddTeam.SelectedItem = t.CityName + " (" + t.ShortCity + ")";
                // A coach on a team but without a contract keeps the contract section hidden.
                if(this.Coach.Contract != null) {
                    this.tfSalary.Text = this.Coach.Contract.Salary.ToString();
                    this.ddLenght.SelectedItem = this.Coach.Contract.Length.ToString();
                    this.ddRole.SelectedItem = coach.GetEmployedRoleString();
                    this.stkFreeAgentHidden.IsVisible = true;
                }
            }
            this.btnCreate.Text = "UPDATE";
            this.btnCreate.Margin = new Thickness(0, 5, 0, Controller.App.BottomMargin);
            // The snapshots are taken only after every control is filled, so Compare starts from
            // the loaded values.
            this.StringArray = this.BuildStringArray();
            this.DateTime = this.ddBirthdate.GetDate();
            this.BoolArray = this.BuildBoolArray();
            this.IntArray = this.BuildIntArray();
            this.SetGameController();
        }

        private void Constructor() {
            // The list position sets the stored rating through GetAttributeFromIndex: "A+" at
            // index 1 gives 9, and "E" at index 10 gives 0.
            List<string> attribute = new List<string>() { "Select", "A+", "A", "B+", "B", "C+", "C", "D+", "D", "E+", "E" };
            List<string> style = new List<string>() { "Select", PlayStyle.NORMAL.ToString(), PlayStyle.OFFENSIVE.ToString(), PlayStyle.DEFENSIVE.ToString() };
            List<string> status = new List<string>() { "Select", Status.BAD.ToString(), Status.NEUTRAL.ToString(), Status.GOOD.ToString() };
            List<string> contract = new List<string>() { "Select" };
            List<string> role = new List<string>() { "Select", CoachingRole.HEAD_COACH.GetString(), CoachingRole.ASSISTANT_COACH.GetString() };
            this.lblFreeAgent.OnClick = () => {
                this.swFreeAgent.IsToggled = !this.swFreeAgent.IsToggled;
            };
            List<string> team = new List<string>() { "Select" };
            // Dropdown index i maps to element i-1 of this same filtered, CityName-ordered query
            // in Validate and Create. All three queries must stay identical, or a selection
            // resolves to the wrong team.
            foreach(LegacyTeam t in SportLeague.Instance.TeamList.Where(x => x.Id != 55).OrderBy(x => x.CityName)) {
                team.Add(t.CityName + " (" + t.ShortCity + ")");
            }
            // Entries run "1" to MAX_COACH_YEAR after "Select", so the selected index equals the
            // number of years, which Create uses directly.
            for(int i = 0; i < SportLeague.Instance.MAX_COACH_YEAR; i++) {
                contract.Add((i + 1).ToString());
            }

            List<Country> countryEnum = Enum<Country>.ToList();
            List<string> countryList = new List<string>();
            foreach(Country s in countryEnum) {
                countryList.Add(s.GetFullName());
            }
            // Names are sorted before "Select" is inserted, so the placeholder stays at index 0.
            countryList = countryList.OrderBy(x => x).ToList();
            countryList.Insert(0, "Select");

            this.tfFirstname.Build("Firstname");
            this.tfLastname.Build("Lastname");
            int year = SportLeague.Instance.YEAR;
            this.ddBirthdate.SetTitle("Birthdate");
            // With league year Y, the range runs from January 1 of Y-70 to January 1 of Y, and the
            // default is Y-45.
            this.ddBirthdate.SetDate(new DateTime(year - 70, 1, 1), new DateTime(year, 1, 1), new DateTime(year - 45, 1, 1));
            // No selection callback is needed, because values are read only when the button is
            // pressed.
            BuildDropDown(countryList, null, this.ddCountry, "Nationality");
            BuildDropDown(status, null, this.ddInterest, "Interest");
            BuildDropDown(style, null, this.ddStyle, "Style");
            BuildDropDown(attribute, null, this.ddOffense, "Offense");
            BuildDropDown(attribute, null, this.ddDefense, "Defense");
            BuildDropDown(attribute, null, this.ddDevelopment, "Development");
            BuildDropDown(role, null, this.ddRole, "Role");
            BuildDropDown(team, null, this.ddTeam, "Team");
            BuildDropDown(contract, null, this.ddLenght, "Length");
            this.tfSalary.Build("Salary");
            this.btnCreate.BackgroundColor = Controller.Theme.HLMRed;
            this.btnCreate.TextColor = Color.White;
            this.btnCreate.Build();
            // Xamarin switches raise Toggled, which SwFreeAgent_Toggled uses to show or hide the
            // contract section.
            this.btnCreate.OnClick = BtnCreate_Clicked;
            this.swFreeAgent.Toggled += SwFreeAgent_Toggled;
        }

        private void Fill() {
            this.tfFirstname.Text = "Firstname";
            this.tfLastname.Text = "Lastname";
            this.ddCountry.SelectedIndex = 1;
            this.ddInterest.SelectedIndex = 1;
            this.ddStyle.SelectedIndex = 1;
            this.ddOffense.SelectedIndex = 1;
            this.ddDefense.SelectedIndex = 1;
            this.ddDevelopment.SelectedIndex = 1;
            this.tfSalary.Text = "1000000";
            this.ddLenght.SelectedIndex = 1;
            this.ddRole.SelectedIndex = 1;
            this.ddTeam.SelectedIndex = 1;
        }

        /// <summary>
        /// Rows are added top to bottom in screen order, and focus starts on the image selector at
        /// row 0, column 0. The left stick scrolls the ScrollView by its y value.
        /// </summary>
        private void SetGameController() {
            this.GameControllerArray.ScrollView = this.sv;
            this.LeftThumbStick = (float x, float y) => {
                LayoutFactory.ScrollViewScroll(this.sv, this.xLayout, y);
            };
            // The first two callbacks set and clear the selector's highlight color, the third
            // opens the face menu, and the fourth does nothing.
            GenericGameController gameController = new GenericGameController(
           () => {
               this.stkImageSelector.BackgroundColor = this.Theme.DrawerSelectedColor;
           },
           () => {
               this.stkImageSelector.BackgroundColor = Color.Transparent;
           },
           async () => {
               this.ImageClick();
           },
           () => { }
       );
            this.GameControllerArray.AddRow(new List<IGameController>() { gameController });
            this.GameControllerArray.AddRow(new List<IGameController>() { this.tfFirstname, this.tfLastname });
            this.GameControllerArray.AddRow(new List<IGameController>() { this.ddBirthdate });
            this.GameControllerArray.AddRow(new List<IGameController>() { this.ddCountry });
            this.GameControllerArray.AddRow(new List<IGameController>() { this.ddInterest });
            this.GameControllerArray.AddRow(new List<IGameController>() { this.ddStyle });
            this.GameControllerArray.AddRow(new List<IGameController>() { this.ddOffense, this.ddDefense });
            this.GameControllerArray.AddRow(new List<IGameController>() { this.ddDevelopment });

            // The label row stands in for the switch, since its OnClick flips swFreeAgent.
            this.GameControllerArray.AddRow(new List<IGameController>() { this.lblFreeAgent });
            this.GameControllerArray.AddRow(new List<IGameController>() { this.tfSalary });
            this.GameControllerArray.AddRow(new List<IGameController>() { this.ddLenght });
            this.GameControllerArray.AddRow(new List<IGameController>() { this.ddRole });
            this.GameControllerArray.AddRow(new List<IGameController>() { this.ddTeam });

            this.GameControllerArray.AddRow(new List<IGameController>() { this.btnCreate });
            this.GameControllerArray.SetActive(0, 0);
        }

        /// <summary>
        /// In both modes an invalid form shows an error and stays open. Create runs before Pop, so
        /// the save and the OnCreated callback finish before the page closes.
        /// </summary>
        private async void BtnCreate_Clicked() {
            if(this.CreateMode) {
                if(this.Validate()) {
                    this.Create();
                    Controller.Pop();
                    await PopupNavigation.Instance.PushAsync(new Notification("Coach created", NotificationType.Success), true);
                } else {
                    await PopupNavigation.Instance.PushAsync(new Notification("Some fields are incomplete", NotificationType.Error), true);
                }
            } else {
                if(this.Validate()) {
                    // Compare returns true when nothing differs, which blocks a no-op update.
                    if(this.Compare()) {
                        await PopupNavigation.Instance.PushAsync(new Notification("Nothing has changed", NotificationType.Error), true);
                    } else {
                        this.Create();
                        Controller.Pop();
                        await PopupNavigation.Instance.PushAsync(new Notification("Coach updated", NotificationType.Success), true);
                    }
                } else {
                    await PopupNavigation.Instance.PushAsync(new Notification("Some fields are incomplete", NotificationType.Error), true);
                }
            }
        }

        /// <summary>
        /// Returns true only when the birthdate, the three text values, the two flags, the nine
        /// dropdown indices and the face all match the snapshot. Each loop stops at the first
        /// mismatch, and the later checks are skipped once b is false.
        /// </summary>
        private bool Compare() {
            string[] arrayA = this.BuildStringArray();
            DateTime dateTime = this.ddBirthdate.GetDate();
            bool[] boolArray = this.BuildBoolArray();
            int[] intArray = this.BuildIntArray();
            bool b = this.DateTime == dateTime;
            if(b) {
                for(int i = 0; i < arrayA.Length && b; i++) {
                    b = arrayA[i] == this.StringArray[i];
                }
            }
            if(b) {
                for(int i = 0; i < boolArray.Length && b; i++) {
                    b = boolArray[i] == this.BoolArray[i];
                }
            }
            if(b) {
                for(int i = 0; i < intArray.Length && b; i++) {
                    b = intArray[i] == this.IntArray[i];
                }
            }
            // The face check passes only if FacePath still equals the coach's stored path and no
            // image was picked.
            if(b && this.Coach != null) { b = this.FacePath == this.Coach.FacePath; }
            b = b && this.IsFaceUpdated == false;
            return b;
        }

        /// <summary>
        /// Follows the Interest list order: 1 is BAD, 2 NEUTRAL, and anything else, including 3, is
        /// GOOD. Validate rejects index 0 before this is called.
        /// </summary>
        private Status GetInterestFromIndex(int i) {
            if(i == 1) {
                return Status.BAD;
            }
            if(i == 2) {
                return Status.NEUTRAL;
            }
            return Status.GOOD;
        }

        private PlayStyle GetStyleFromIndex(int i) {
            if(i == 1) {
                return PlayStyle.NORMAL;
            }
            if(i == 2) {
                return PlayStyle.OFFENSIVE;
            }
            return PlayStyle.DEFENSIVE;
        }

        /// <summary>
        /// Inverts the letter list: index 1 ("A+") gives 9, index 4 ("B") gives 6 and index 10
        /// ("E") gives 0.
        /// </summary>
        private int GetAttributeFromIndex(int i) {
            return 10 - i;
        }

        /// <summary>
        /// Index 1 is HEAD_COACH and index 2 is ASSISTANT_COACH; TRAINER is returned for any other
        /// index, though the Role list does not offer it.
        /// </summary>
        private CoachingRole GetRoleFromIndex(int i) {
            if(i == 1) {
                return CoachingRole.HEAD_COACH;
            }
            if(i == 2) {
                return CoachingRole.ASSISTANT_COACH;
            }
            return CoachingRole.TRAINER;
        }

        /// <summary>
        /// A new coach takes CUSTOM_TEAM_MIN_IDS when no custom coaches exist, otherwise the
        /// highest custom Id plus one; existing Ids 7 and 9 give 10. An existing coach is copied
        /// and cast to Coach before its fields are overwritten.
        /// </summary>
        private void Create() {
            Coach coach;
            if(this.Coach == null) {
                coach = new Coach();
                if(SportLeague.Instance.CustomsCoaches.Count == 0) {
                    coach.Id = SportLeague.Instance.CUSTOM_TEAM_MIN_IDS;
                } else {
                    coach.Id = SportLeague.Instance.CustomsCoaches.Max(x => x.Id) + 1;
                }
            } else {
                coach = (Coach)this.Coach.Copy();
            }

            coach.FirstName = this.Clean(this.tfFirstname.Text);
            coach.LastName = this.Clean(this.tfLastname.Text);
            coach.Birthday = this.ddBirthdate.GetDate();
            coach.Nationality = this.ddCountry.SelectedItem.GetCountryFromLong();
            coach.TeamInterest = this.GetInterestFromIndex(this.ddInterest.SelectedIndex);
            coach.Style = this.GetStyleFromIndex(this.ddStyle.SelectedIndex);
            coach.Attributes[0] = this.GetAttributeFromIndex(this.ddOffense.SelectedIndex);
            coach.Attributes[1] = this.GetAttributeFromIndex(this.ddDefense.SelectedIndex);
            coach.Attributes[2] = this.GetAttributeFromIndex(this.ddDevelopment.SelectedIndex);
            // Free agents lose their contract and move to the UFA team; otherwise a contract is
            // built from the salary, length and team.
            if(this.swFreeAgent.IsToggled) {
                coach.Contract = null;
                coach.TeamId = SportLeague.Instance.UFA_TEAM_ID;
            } else {
                // Validate has already parsed the raw salary text, and Clean only removes
                // separators and newlines before the conversion.
                int salary = Convert.ToInt32(this.Clean(this.tfSalary.Text));
                int length = Convert.ToInt32(this.ddLenght.SelectedIndex);
                // Index 1 is the first team in CityName order, because index 0 is "Select".
                int team = SportLeague.Instance.TeamList.Where(x => x.Id != 55).OrderBy(x => x.CityName).ToList()[this.ddTeam.SelectedIndex - 1].Id;
                coach.Contract = SportLeague.Instance.Factory.Contract(team, length, salary);
                coach.TeamId = team;
            }
            coach.SetEmployedRole((int)this.GetRoleFromIndex(this.ddRole.SelectedIndex));
            // The coach is serialized, and Save parses the text back, so the stored LegacyCoach is
            // built from exactly what is written to the roster.
            string content = coach.GetLoadString();
            this.Save(content);
            OnCreated();
        }

        /// <summary>
        /// Removes every occurrence of SportLeague.Instance.SEPARATOR, then every occurrence of
        /// Environment.NewLine, from user text before it enters the serialized coach.
        /// </summary>
        private string Clean(string text) {
            return text.Replace(SportLeague.Instance.SEPARATOR, "")
                                        .Replace(Environment.NewLine, "");
        }

        /// <summary>
        /// Element order must match between the snapshot and Compare, since they are compared by
        /// index.
        /// </summary>
        private string[] BuildStringArray() {
            return new string[] { this.tfFirstname.Text, this.tfLastname.Text, this.tfSalary.Text };
        }

        private bool[] BuildBoolArray() {
            return new bool[] { this.swFreeAgent.IsToggled, this.HasCustomFace };
        }

        /// <summary>
        /// Nine indices, in the order country, interest, style, offense, defense, development,
        /// team, length and role.
        /// </summary>
        private int[] BuildIntArray() {
            return new int[] { this.ddCountry.SelectedIndex, this.ddInterest.SelectedIndex, this.ddStyle.SelectedIndex, this.ddOffense.SelectedIndex, this.ddDefense.SelectedIndex, this.ddDevelopment.SelectedIndex, this.ddTeam.SelectedIndex, this.ddLenght.SelectedIndex, this.ddRole.SelectedIndex };
        }

        /// <summary>
        /// ManageFace runs before the coach enters CustomsCoaches, so the stored instance already
        /// has its FacePath. In edit mode, the entry with the same Id is replaced at its index, and
        /// First throws if none exists.
        /// </summary>
        private void Save(string content) {
            LegacyCoach p = SportLeague.Instance.Factory.LegacyCoach(content);
            SportLeague.Instance.ActiveRoster.SaveCoaches(content);
            if(this.CreateMode) {
                this.ManageFace(p);
                SportLeague.Instance.CustomsCoaches.Add(p);
            } else {
                this.ManageFace(p);
                SportLeague.Instance.CustomsCoaches[SportLeague.Instance.CustomsCoaches.IndexOf(SportLeague.Instance.CustomsCoaches.First(x => x.Id == p.Id))] = p;
            }
        }

        /// <summary>
        /// A picked image first lands in "pending.png" and is moved to the coach's "c"+Id face file
        /// only on save, replacing any older file, unless the face was deleted after it was picked;
        /// cancelling leaves the pending file for OnDisappearing to delete.
        /// </summary>
        private void ManageFace(LegacyCoach p) {
            // An empty FacePath means the face was deleted after a pick, so the pending image is
            // discarded rather than saved.
            if(this.FacePath == "" && File.Exists(SportLeague.Instance.ActiveRoster.GetFaces() + "pending.png")) {
                File.Delete(SportLeague.Instance.ActiveRoster.GetFaces() + "pending.png");
            }
            // A pending image replaces any existing face file, because File.Move fails when the
            // target already exists.
            if(File.Exists(SportLeague.Instance.ActiveRoster.GetFaces() + "pending.png")) {
                if(File.Exists(SportLeague.Instance.ActiveRoster.GetFace("c" + p.Id.ToString()))) {
                    File.Delete(SportLeague.Instance.ActiveRoster.GetFace("c" + p.Id.ToString()));
                }
                File.Move(SportLeague.Instance.ActiveRoster.GetFaces() + "pending.png", SportLeague.Instance.ActiveRoster.GetFace("c" + p.Id.ToString()));
                p.FacePath = SportLeague.Instance.ActiveRoster.GetFace("c" + p.Id.ToString());
            } else {
                // With no pending image, an empty FacePath deletes the stored face. Otherwise the
                // coach takes the page's FacePath, which may be null in edit mode when no image
                // was picked.
                if(this.FacePath == "" && File.Exists(SportLeague.Instance.ActiveRoster.GetFace("c" + p.Id.ToString()))) {
                    File.Delete(SportLeague.Instance.ActiveRoster.GetFace("c" + p.Id.ToString()));
                } else {
                    p.FacePath = this.FacePath;
                }
            }
        }

        /// <summary>
        /// Checks are combined with &amp;= rather than returned early, so every invalid field gets
        /// its error state in one pass.
        /// </summary>
        private bool Validate() {
            bool b = true;
            b &= this.ValidateTextField(this.tfFirstname);
            b &= this.ValidateTextField(this.tfLastname);
            b &= this.ValidateDropDown(this.ddCountry, 0);
            b &= this.ValidateDropDown(this.ddInterest, 0);
            b &= this.ValidateDropDown(this.ddStyle, 0);
            b &= this.ValidateDropDown(this.ddOffense, 0);
            b &= this.ValidateDropDown(this.ddDefense, 0);
            b &= this.ValidateDropDown(this.ddDevelopment, 0);
            if(this.swFreeAgent.IsToggled == false) {
                // The team conflict check runs only when a role is chosen. With "Select", the role
                // dropdown is simply flagged.
                if(this.ddRole.SelectedItem != "Select") {
                    b &= this.ValidateDropDown(this.ddRole, 0);
                    b &= this.ValidateDropDown(this.ddTeam, 0);
                    b &= this.ValidateDropDown(this.ddLenght, 0);
                    if(b == true) {
                        // Index 1 gives enum value 0 and index 2 gives value 1.
                        CoachingRole role = (CoachingRole)(this.ddRole.SelectedIndex - 1);
                        // Ordered by CityName, as the Team dropdown and Create are.
                        int team = SportLeague.Instance.TeamList.Where(x => x.Id != 55).OrderBy(x => x.CityName).ToList()[this.ddTeam.SelectedIndex - 1].Id;
                        // Any role other than assistant allows no other custom coach on the team.
                        // Assistant allows at most one other, so a third is rejected. In edit
                        // mode, the coach being edited is left out of the count.
                        if(this.CreateMode) {
                            bool getProblem = false;
                            if(role == CoachingRole.ASSISTANT_COACH) {
                                getProblem = SportLeague.Instance.CustomsCoaches.Count(x => x.TeamId == team && x.GetEmployedRole() == (int)role) > 1;
                            } else {
                                getProblem = SportLeague.Instance.CustomsCoaches.Count(x => x.TeamId == team && x.GetEmployedRole() == (int)role) > 0;
                            }
                            this.ddRole.SetError(getProblem);
                            b &= getProblem == false;
                        } else {
                            bool getProblem = false;
                            if(role == CoachingRole.ASSISTANT_COACH) {
                                getProblem = SportLeague.Instance.CustomsCoaches.Count(x => x.Id != this.Coach.Id && x.TeamId == team && x.GetEmployedRole() == (int)role) > 1;
                            } else {
                                getProblem = SportLeague.Instance.CustomsCoaches.Count(x => x.Id != this.Coach.Id && x.TeamId == team && x.GetEmployedRole() == (int)role) > 0;
                            }
                            this.ddRole.SetError(getProblem);
                            b &= getProblem == false;
                        }
                    }
                } else {
                    b &= this.ValidateDropDown(this.ddRole, 0);
                }
                b &= this.ValidateDropDown(this.ddTeam, 0);
                b &= this.ValidateDropDown(this.ddLenght, 0);
                b &= this.ValidateTextField(this.tfSalary);
                // The raw text must parse as an int within MIN_COACH_SALARY to MAX_COACH_SALARY
                // inclusive. For example, "abc" or a value above the maximum sets the field error
                // and replaces its error text with the range message.
                var b2 = int.TryParse(this.tfSalary.Text, out int salary);
                if(!b2 || (b2 && salary < SportLeague.Instance.MIN_COACH_SALARY) || (b2 && salary > SportLeague.Instance.MAX_COACH_SALARY)) {
                    b = false;
                    this.tfSalary.SetError(true);
                    this.tfSalary.SetErrorText("Salary must be between " + SportLeague.Instance.MIN_COACH_SALARY + " and " + SportLeague.Instance.MAX_COACH_SALARY);
                }
            }
            return b;
        }

        /// <summary>
        /// Null, empty and whitespace-only text all fail and mark the field.
        /// </summary>
        private bool ValidateTextField(TextField tf) {
            bool getProblem = string.IsNullOrEmpty(tf.Text) || string.IsNullOrWhiteSpace(tf.Text);
            tf.SetError(getProblem);
            return !getProblem;
        }

        /// <summary>
        /// Index 0 is the "Select" placeholder in every list built here.
        /// </summary>
        private bool ValidateDropDown(DropDown dd, int badIndex = 0) {
            bool getProblem = dd.SelectedIndex == badIndex;
            dd.SetError(getProblem);
            return !getProblem;
        }

        /// <summary>
        /// A free agent has no contract, so the salary, length, role and team fields are hidden
        /// while the switch is on.
        /// </summary>
        private void SwFreeAgent_Toggled(object sender, ToggledEventArgs e) {
            this.stkFreeAgentHidden.IsVisible = !this.swFreeAgent.IsToggled;
            this.tfSalary.IsVisible = !this.swFreeAgent.IsToggled;
            this.ddLenght.IsVisible = !this.swFreeAgent.IsToggled;
            this.ddRole.IsVisible = !this.swFreeAgent.IsToggled;
            this.ddTeam.IsVisible = !this.swFreeAgent.IsToggled;
        }

        /// <summary>
        /// Selecting index 0 after Build makes every dropdown start on "Select".
        /// </summary>
        private void BuildDropDown(List<string> list, Action<object> action, DropDown dropDown, string title) {
            dropDown.ItemsSource = list;
            dropDown.OnItemSelected = action;
            dropDown.Title = title;
            dropDown.Build();
            dropDown.SelectedIndex = 0;
        }

        public override void SetColors() {
            this.xLayout.BackgroundColor = this.Theme.ContentColor;
            this.sv.BackgroundColor = this.Theme.ContentColor;
            this.stkInfo.BackgroundColor = this.Theme.ItemColor;
            this.stkRoster.BackgroundColor = this.Theme.ItemColor;
            this.stkContract.BackgroundColor = this.Theme.ItemColor;
            this.lblFaceText.TextColor = Color.Gray;
            lblImagePlus.TextColor = this.Theme.LightTextColor;
            stkImagePlus.BackgroundColor = this.Theme.DrawerSelectedColor;
        }

        public override void SetText() {
            // Edit mode shows the coach's name loaded at construction, not edited values.
            this.Title = CreateMode ? "Create a Coach" : Coach.FirstName + " " + Coach.LastName;
            Controller.SetTitle(Title);
        }

        public override void SetImages() {
        }

        /// <summary>
        /// A tap opens the same face menu as the game controller's activate action.
        /// </summary>
        public override void SetGestures() {
            TapGestureRecognizer tapGestureRecognizerName = new TapGestureRecognizer();
            tapGestureRecognizerName.Tapped += (sender, e) => {
                this.ImageClick();
            };
            this.stkImageSelector.GestureRecognizers.Add(tapGestureRecognizerName);
        }

        private async void ImageClick() {
            // The handlers are bound by index before any removal, so each handler stays with its
            // button.
            var b = LayoutFactory.GetButtons(new List<string>() { "EDIT", "DELETE", "CANCEL" }, new List<bool>() { false, false, true });
            b[0].OnClick = async () => {
                await PopupNavigation.Instance.PopAsync(true);
                this.SelectImage();
            };
            b[1].OnClick = async () => {
                // DELETE only clears the page state; the stored file is removed in ManageFace on
                // save, and nothing changes on disk if the page is left unsaved.
                this.HasCustomFace = false;
                this.FacePath = "";
                this.face.Source = "";
                this.face.IsVisible = false;
                this.stkImagePlus.IsVisible = true;
                await PopupNavigation.Instance.PopAsync(true);
            };
            b[2].OnClick = async () => {
                await PopupNavigation.Instance.PopAsync(true);
            };
            // With no face shown, DELETE is dropped and only EDIT and CANCEL remain.
            if(this.stkImagePlus.IsVisible) {
                b.RemoveAt(1);
            }
            await PopupNavigation.Instance.PushAsync(new Alert(null, "Face", "What would you like to do?", b, true, true), true);
        }

        public override void SetToolbar() {
        }

        /// <summary>
        /// Cleans up a pending image left by a pick that was never saved; after a save, ManageFace
        /// has already moved the file.
        /// </summary>
        protected override void OnDisappearing() {
            base.OnDisappearing();
            if(File.Exists(SportLeague.Instance.ActiveRoster.GetFaces() + "pending.png")) {
                File.Delete(SportLeague.Instance.ActiveRoster.GetFaces() + "pending.png");
            }
        }

        /// <summary>
        /// On iOS, the picked photo is resized to at most 150 pixels, buffered in memory and
        /// written to "pending.png". On Android, the result comes back later through
        /// Controller.OnImagePickerResult.
        /// </summary>
        private async void SelectImage() {
            if(Device.RuntimePlatform == Device.iOS) {
                await CrossMedia.Current.Initialize();
                MediaFile mediaFile = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions() { MaxWidthHeight = 150, PhotoSize = PhotoSize.MaxWidthHeight });
                Stream stream = null;
                if(mediaFile != null) {
                    stream = mediaFile.GetStream();
                    try {
                        byte[] bytes;
                        using(MemoryStream memoryStream = new MemoryStream()) {
                            stream.CopyTo(memoryStream);
                            bytes = memoryStream.ToArray();
                        }
                        string path = SportLeague.Instance.ActiveRoster.GetFaces() + "pending.png";
                        using(System.IO.FileStream fileStream = new System.IO.FileStream(path, System.IO.FileMode.OpenOrCreate)) {
                            fileStream.Write(bytes, 0, bytes.Length);
                        }
                        this.FacePath = path;
                        this.IsFaceUpdated = true;
                        this.face.IsVisible = true;
                        this.stkImagePlus.IsVisible = false;
                        this.face.Source = this.FacePath;
                    } catch(Exception exception) {
                        // On failure, FacePath and the face preview stay as they were.
                        await PopupNavigation.Instance.PushAsync(new Notification("An error occured", NotificationType.Error), true);
                    }
                }
            } else if(Device.RuntimePlatform == Device.Android) {
                Controller.OnImagePickerResult = this.OnAndrdoidImagePickerResult;
                DependencyService.Get<IHLM>().LoadImage(2000);
            }
        }

        /// <summary>
        /// Receives the Android picker's path and applies it as the face, marking it custom and
        /// changed so Compare reports an update.
        /// </summary>
        private void OnAndrdoidImagePickerResult(string path) {
            this.FacePath = path;
            this.face.Source = this.FacePath;
            this.face.IsVisible = true;
            this.stkImagePlus.IsVisible = false;
            this.HasCustomFace = true;
            this.IsFaceUpdated = true;
        }

    }
}
