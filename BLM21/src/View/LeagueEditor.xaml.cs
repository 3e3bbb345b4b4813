/*
 * Lets the user rename a league, its abbreviation, its divisions and its trophies, and replace or
 * remove its logo, then writes the edits to the active roster. The constructor takes a snapshot of
 * every editable value into StringArray, builds one text field per division and trophy, and
 * registers each input as a row of GameControllerArray for controller navigation. On the create
 * button, Validate and Compare gate Create, which saves a copied league, each division and each
 * trophy, and then reloads the trophies. A picked logo travels through LogoPath and, on iOS, a
 * pending.png file that SaveLeague moves into place or OnDisappearing discards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Notifications;
using BLM21.Visual;
using LegacyCore.Model;
using LegacyCore.Utils;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace BLM21.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LeagueEditor : HLMPage
    {
        /// <summary>
        /// Snapshot of the values at open, in the order name, abbreviation, logo flag, divisions by
        /// Id, trophies by ShortDesc; BuildStringArray must produce the same order so that Compare
        /// can match entries by index.
        /// </summary>
        List<string> StringArray { get; set; }

        Action OnCreated { get; set; }

        /// <summary>
        /// Stays null until the user picks or deletes a logo; the delete button sets it to "",
        /// which SaveLeague reads as a request to remove the logo file.
        /// </summary>
        string LogoPath { get; set; }

        LeagueId Id { get; set; }

        LegacyLeague LeagueInformation { get; set; }

        bool HasCustomLogo { get; set; }

        /// <summary>
        /// Set only by a successful pick, so a new image counts as a change in Compare even when
        /// the text snapshot is identical.
        /// </summary>
        bool IsLogoUpdated { get; set; }

        /// <summary>
        /// Division fields in ascending division Id order; Create pairs each field with the
        /// division at the same index, so the two orderings must stay the same.
        /// </summary>
        List<Renderer.TextField> DivisionTextField { get; set; }

        List<Renderer.TextField> TrophiesTextField { get; set; }

        public LeagueEditor(LegacyLeague league, Action onCreated) : base(true)
        {
            LeagueInformation = league;
            Id = league.LeagueId;
            // A custom logo exists exactly when a file is present at the logo path derived from
            // the league's logo id.
            HasCustomLogo = File.Exists(SportLeague.Instance.ActiveRoster.GetLogo(league.GetLogoId()));
            StringArray = new List<string>
            {
                league.Name,
                league.Abbreviation,
                HasCustomLogo.ToString()
            };
            foreach (LegacyDivision d in league.Divisions.OrderBy(x => x.Id))
            {
                StringArray.Add(d.Name);
            }

            foreach (LegacyTrophy t in SportLeague.Instance.TrophyManager.Trophies.Where(x => x.LeagueId == league.LeagueId).OrderBy(x => x.ShortDesc))
            {
                StringArray.Add(t.Name);
            }

            OnCreated = onCreated;
            InitializeComponent();
            Render();
            tfName.Text = league.Name;
            tfAbreviation.Text = league.Abbreviation;
            teamLogo.IsVisible = true;
            teamLogo.Source = Controller.GetLeagueLogo(league, ImageSize.Medium);
            GameControllerArray.ScrollView = sv;
            // Only the vertical stick value scrolls the page; the horizontal value is ignored.
            LeftThumbStick = (float x, float y) =>
            {
                LayoutFactory.ScrollViewScroll(sv, xLayout, y);
            };
            Constructor();
        }

        /// <summary>
        /// Builds the navigation grid row by row: image selector, name, abbreviation, one row per
        /// division, one per trophy, then the create button, and finally activates row 0, the image
        /// selector.
        /// </summary>
        void Constructor()
        {
            lblReset.FontSize = Controller.Theme.BigTextSize;
            // The first two lambdas set and clear the selector's highlight colour, and the third
            // opens the logo menu through ImageClick.
            Renderer.GenericGameController imageController = new Renderer.GenericGameController(() => stkImageSelector.BackgroundColor = Theme.DrawerSelectedColor, () => stkImageSelector.BackgroundColor = Color.Transparent, async () => ImageClick(), () => { });
            GameControllerArray.AddRow(new List<IGameController>() { imageController });
            tfName.Build("Name");
            tfAbreviation.Build("Abreviation");
            GameControllerArray.AddRow(new List<IGameController>() { tfName });
            GameControllerArray.AddRow(new List<IGameController>() { tfAbreviation });
            btnCreate.BackgroundColor = Controller.Theme.HLMRed;
            btnCreate.TextColor = Color.White;
            btnCreate.Build();
            btnCreate.OnClick = BtnCreate_Clicked;
            btnCreate.Margin = new Thickness(0, 5, 0, Controller.App.BottomMargin);
            SetDivisions();
            SetAwards();
            GameControllerArray.AddRow(new List<IGameController>() { btnCreate});
            GameControllerArray.SetActive(0, 0);
        }

        /// <summary>
        /// Fills DivisionTextField and the divisions panel in ascending Id order, adding each field
        /// as its own controller row.
        /// </summary>
        void SetDivisions()
        {
            DivisionTextField = new List<Renderer.TextField>();
            foreach (LegacyDivision d in LeagueInformation.Divisions.OrderBy(x => x.Id))
            {
                Renderer.TextField tf = GetDivisionTextField(d);
                DivisionTextField.Add(tf);
                GameControllerArray.AddRow(new List<IGameController>() { tf });
                stkDivisions.Children.Add(tf);
            }
        }

        Renderer.TextField GetDivisionTextField(LegacyDivision division)
        {
            Renderer.TextField textField = new Renderer.TextField();
            // The field is labelled with the original name and prefilled with the current name, so
            // the label stays fixed after renames.
            textField.Build(division.OriginalName);
            textField.Text = division.Name;
            return textField;
        }

        Renderer.TextField GetTrophyTextField(LegacyTrophy trophy)
        {
            Renderer.TextField textField = new Renderer.TextField();
            textField.Build(trophy.OriginalName);
            textField.Text = trophy.Name;
            return textField;
        }

        /// <summary>
        /// Uses the same filter and ShortDesc order as the constructor and Create; with no trophies
        /// for this league the awards panel is hidden and no rows are added.
        /// </summary>
        void SetAwards()
        {
            TrophiesTextField = new List<Renderer.TextField>();
            List<LegacyTrophy> trophies = SportLeague.Instance.TrophyManager.Trophies.Where(x => (x.LeagueId == LeagueInformation.LeagueId)).OrderBy(x => x.ShortDesc).ToList();
            if (trophies.Count > 0)
            {
                foreach (LegacyTrophy trophy in trophies)
                {
                    Renderer.TextField tf = GetTrophyTextField(trophy);
                    TrophiesTextField.Add(tf);
                    GameControllerArray.AddRow(new List<IGameController>() { tf });
                    stkAwards.Children.Add(tf);
                }
            }
            else
            {
                stkAwards.IsVisible = false;
            }
        }

        /// <summary>
        /// Shows an error when a field is invalid or nothing differs; otherwise saves, runs the
        /// OnCreated callback inside Create, and pops the page.
        /// </summary>
        async void BtnCreate_Clicked()
        {
            if (Validate())
            {
                if (Compare())
                {
                    await PopupNavigation.Instance.PushAsync(new Notification("Nothing has changed", NotificationType.Error));
                }
                else
                {

                    Create();
                    Controller.Pop();
                }
            }
            else
            {
                await PopupNavigation.Instance.PushAsync(new Notification("Some fields are incomplete", NotificationType.Error));
            }
        }

        /// <summary>
        /// Compares the current values against the snapshot position by position and stops at the
        /// first difference. Example: if only the second division is renamed, index 4 differs, so
        /// the method returns false and the save goes ahead. Deleting a custom logo turns entry 2
        /// from "True" into "False", which also counts as a change.
        /// </summary>
        bool Compare()
        {
            List<string> list = BuildStringArray();
            bool unchanged = true;
            if (unchanged)
            {
                for (int i = 0; i < list.Count && unchanged; i++)
                {
                    unchanged = (list[i] == StringArray[i]);
                }
            }
            unchanged = (unchanged && !IsLogoUpdated);
            return unchanged;
        }

        /// <summary>
        /// Name and abbreviation are written to a copy, so LeagueInformation keeps its values until
        /// SaveLeague has updated the loaded league.
        /// </summary>
        void Create()
        {

            LegacyLeague league = LeagueInformation.Copy();
            league.Name = Clean(tfName);
            league.Abbreviation = Clean(tfAbreviation);

            SaveLeague(league.ToString());

            LegacyLeague realLeague = SportLeague.Instance.Leagues.FirstOrDefault(x => (x.Id == league.Id));


            // Sorted by Id to line up with DivisionTextField, whose fields were built in the same
            // order.
            List<LegacyDivision> divisions = realLeague.Divisions.OrderBy(x => x.Id).ToList();
            for (int i = 0; i < DivisionTextField.Count; i++)
            {
                LegacyDivision division = divisions[i].Copy();
                division.Name = Clean(DivisionTextField[i]);
                SaveDivision(division.ToString(), realLeague);
            }

            List <LegacyTrophy> trophies = SportLeague.Instance.TrophyManager.Trophies.Where(x => (x.LeagueId == realLeague.LeagueId)).OrderBy(x => x.ShortDesc).ToList();
            for (int i = 0; i < TrophiesTextField.Count; i++)
            {
                // Trophies are renamed in place rather than copied, then the trophy manager is
                // rebuilt and reloaded so the new names are picked up.
                LegacyTrophy trophy = trophies[i];
                trophy.Name = Clean(TrophiesTextField[i]);
                SaveTrophy(trophy.ToString());
            }
            SportLeague.Instance.TrophyManager = SportLeague.Instance.Factory.TrophyManager();
            SportLeague.Instance.LoadTrophies();
            OnCreated();
        }

        /// <summary>
        /// Strips the separator and newlines from user text, because SaveLeague and SaveDivision
        /// split saved records on the first separator character and a stray one would shift the
        /// fields.
        /// </summary>
        string Clean(Renderer.TextField tf)
        {
            string text = tf.Text.Replace(SportLeague.Instance.SEPARATOR, "");
            return text.Replace(Environment.NewLine, "");
        }

        /// <summary>
        /// Produces the current values in the same layout as StringArray; the logo entry reflects
        /// HasCustomLogo at the moment of the call.
        /// </summary>
        List<string> BuildStringArray()
        {
            List<string> list = new List<string>() { tfName.Text, tfAbreviation.Text, HasCustomLogo.ToString() };

            foreach (Renderer.TextField t in DivisionTextField)
            {
                list.Add(t.Text);
            }
            foreach (Renderer.TextField t in TrophiesTextField)
            {
                list.Add(t.Text);
            }
            return list;
        }

        /// <summary>
        /// Saves the league record, parses it back to get the logo id, and updates the name and
        /// abbreviation of the matching league in SportLeague.Instance.Leagues.
        /// </summary>
        void SaveLeague(string content)
        {
            int id = Convert.ToInt32(content.Split(SportLeague.Instance.SEPARATOR[0])[0]);
            SportLeague.Instance.ActiveRoster.SaveLeague(content);
            LegacyLeague league = SportLeague.Instance.Factory.LegacyLeague(content);
            string logoId = league.GetLogoId();

            LegacyLeague lgl = SportLeague.Instance.Leagues.FirstOrDefault(x => (x.Id == league.Id));
            lgl.Name = league.Name;
            lgl.Abbreviation = league.Abbreviation;
            // A logo picked on iOS waits in pending.png until the edit is saved, and a delete after
            // the pick drops it. Any existing logo
            // file is deleted first, because File.Move throws when the target file already exists.
            if (LogoPath == "" && File.Exists(SportLeague.Instance.ActiveRoster.GetLogos() + "pending.png"))
            {
                File.Delete(SportLeague.Instance.ActiveRoster.GetLogos() + "pending.png");
            }
            // Case trace: delete chosen (LogoPath "") removes any pending file and then the
            // existing logo; an iOS pick (LogoPath points at pending.png) replaces the logo; an
            // untouched logo (LogoPath null) or an Android pick with no pending file changes no
            // file.
            if (File.Exists(SportLeague.Instance.ActiveRoster.GetLogos() + "pending.png"))
            {
                if (File.Exists(SportLeague.Instance.ActiveRoster.GetLogo(logoId)))
                {
                    File.Delete(SportLeague.Instance.ActiveRoster.GetLogo(logoId));
                }
                File.Move(SportLeague.Instance.ActiveRoster.GetLogos() + "pending.png", SportLeague.Instance.ActiveRoster.GetLogo(logoId));
            }
            else if (LogoPath == "" && File.Exists(SportLeague.Instance.ActiveRoster.GetLogo(logoId)))
            {
                File.Delete(SportLeague.Instance.ActiveRoster.GetLogo(logoId));
            }
        }

        /// <summary>
        /// Saves the division record and swaps the parsed division into the league's list at the
        /// old entry's position.
        /// </summary>
        void SaveDivision(string content, LegacyLeague league)
        {
            int id = Convert.ToInt32(content.Split(SportLeague.Instance.SEPARATOR[0])[0]);
            SportLeague.Instance.ActiveRoster.SaveDivision(content);
            LegacyDivision divison = new LegacyDivision(content);

            LegacyDivision realDivision = league.Divisions.FirstOrDefault(x => (x.Id == divison.Id));
            int index = league.Divisions.IndexOf(realDivision);
            league.Divisions[index] = divison;
            // The original name is carried over so that GetDivisionTextField keeps labelling the
            // field with it on later edits.
            league.Divisions[index].OriginalName = realDivision.OriginalName;
        }

        void SaveTrophy(string content)
        {
            string[] parts = content.Split(SportLeague.Instance.SEPARATOR[0]);
            SportLeague.Instance.ActiveRoster.SaveTrophies(content);
        }

        /// <summary>
        /// Uses &amp;= rather than &amp;&amp; so that every field is checked and gets its error
        /// state set, not just fields up to the first failure.
        /// </summary>
        bool Validate()
        {
            bool validated = true;

            validated &= ValidateTextField(tfName);
            validated &= ValidateTextField(tfAbreviation);
            foreach (Renderer.TextField t in DivisionTextField)
            {
                validated &= ValidateTextField(t);
            }
            foreach (Renderer.TextField t in TrophiesTextField)
            {
                validated &= ValidateTextField(t);
            }
            // A visible plus panel means no logo image is shown, which blocks the save and marks
            // the prompt red.
            if (stkImagePlus.IsVisible)
            {
                lblImagePlus.TextColor = Color.Red;
                validated = false;
            }
            else
            {
                lblImagePlus.TextColor = Color.Gray;
            }
            // Checked only when everything else passed; for example, "ABCDEF" has 6 characters and
            // is rejected with the error text.
            if (validated && tfAbreviation.Text.Length > 5)
            {
                tfAbreviation.SetError(true);
                tfAbreviation.SetErrorText("5 characters maximum");
                validated = false;
            }

            return validated;
        }

        bool ValidateTextField(Renderer.TextField tf)
        {
            // Null, empty or whitespace-only text marks the field as bad.
            bool bad = string.IsNullOrEmpty(tf.Text) || string.IsNullOrWhiteSpace(tf.Text);
            tf.SetError(bad);
            return !bad;
        }

        /// <summary>
        /// Treats the item at badIndex, the first item by default, as no selection.
        /// </summary>
        bool ValidateDropDown(Renderer.DropDown dd, int badIndex = 0)
        {
            bool bad = (dd.SelectedIndex == badIndex);
            dd.SetError(bad);
            return !bad;
        }

        void BuildDropDown(List<string> list, Action<object> action, Renderer.DropDown dropDown, string title)
        {
            dropDown.ItemsSource = list;
            dropDown.OnItemSelected = action;
            dropDown.Title = title;
            dropDown.Build();
            // Selecting index 0 starts the list on its first item, which ValidateDropDown treats
            // as unselected by default.
            dropDown.SelectedIndex = 0;
        }

        /// <summary>
        /// Applies the theme colours to the panels, labels and the image placeholder.
        /// </summary>
        public override void SetColors()
        {
            stkAwards.BackgroundColor = Theme.ItemColor;
            stkDivisions.BackgroundColor = Theme.ItemColor;
            lblReset.TextColor = Theme.HLMRed;
            xLayout.BackgroundColor = Theme.ContentColor;
            sv.BackgroundColor = Theme.ContentColor;
            stkInfo.BackgroundColor = Theme.ItemColor;
            lblLogoText.TextColor = Color.Gray;
            lblImagePlus.TextColor = Theme.LightTextColor;
            stkImagePlus.BackgroundColor = Theme.DrawerSelectedColor;
        }
        public override void SetText()
        {
            Title = "League Editor";
            Controller.SetTitle(Title);
        }
        public override void SetImages()
        {
        }

        /// <summary>
        /// The reset label deletes the league from the active roster and runs Constructor again;
        /// tapping the image selector opens the same logo menu as the controller does.
        /// </summary>
        public override void SetGestures()
        {
            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.Tapped += async (sender, e) =>
            {
                SportLeague.Instance.ActiveRoster.DeleteLeague(Convert.ToInt32(Id));
                Constructor();
            };
            lblReset.GestureRecognizers.Add(tap);
            tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) =>
            {
                ImageClick();
            };
            stkImageSelector.GestureRecognizers.Add(tap);
        }

        /// <summary>
        /// Builds an EDIT, DELETE, CANCEL menu and shows it as a popup; the third argument to
        /// GetButtons is passed as given.
        /// </summary>
        async void ImageClick()
        {
            List<Renderer.CustomButton> list = LayoutFactory.GetButtons(new List<string> { "EDIT", "DELETE", "CANCEL" }, new List<bool> { false, false, true });

            list[0].OnClick = async () =>
            {
                await PopupNavigation.Instance.PopAsync(true);
                SelectImage();
            };
            list[1].OnClick = async () =>
            {
                // Clearing HasCustomLogo and setting LogoPath to "" defers the file deletion to
                // SaveLeague, so nothing on disk changes until the user saves.
                HasCustomLogo = false;
                LogoPath = "";
                teamLogo.Source = Controller.GetLeagueLogo(LeagueInformation, ImageSize.Medium, true);
                await PopupNavigation.Instance.PopAsync(true);
            };
            list[2].OnClick = async () =>
            {
                await PopupNavigation.Instance.PopAsync(true);
            };
            // Handlers are attached before the removal, so dropping DELETE when there is no custom
            // logo leaves EDIT and CANCEL with their own actions.
            if (LeagueInformation != null && !HasCustomLogo)
            {
                list.RemoveAt(1);
            }
            await PopupNavigation.Instance.PushAsync(new Alert((LegacyTeam)null, "", "What would you like to do?", list, true, true));
        }

        public override void SetToolbar()
        {

        }

        /// <summary>
        /// Removes an unsaved iOS pick when leaving the page; after a save, SaveLeague has already
        /// moved pending.png, so nothing is left to delete.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (File.Exists(SportLeague.Instance.ActiveRoster.GetLogos() + "pending.png"))
            {
                File.Delete(SportLeague.Instance.ActiveRoster.GetLogos() + "pending.png");
            }
        }

        /// <summary>
        /// On iOS the picked photo, limited to 75 pixels on its longest side, is copied into
        /// pending.png and shown at once; on Android the pick is handed to the platform service and
        /// the result arrives through the callback.
        /// </summary>
        async void SelectImage()
        {
            byte[] imageAsBytes;
            Stream imageStream = null;
            if (Device.RuntimePlatform == "iOS")
            {
                await CrossMedia.Current.Initialize();
                MediaFile file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions { MaxWidthHeight = 75, PhotoSize = PhotoSize.MaxWidthHeight });

                if (file != null)
                {
                    imageStream = file.GetStream();
                    try
                    {
                        using (var ms = new MemoryStream())
                        {
                            imageStream.CopyTo(ms);
                            imageAsBytes = ms.ToArray();
                        }
                        // The pick is written to a fixed pending file rather than the league's
                        // logo, so cancelling the edit leaves the saved logo untouched.
                        string fileName = SportLeague.Instance.ActiveRoster.GetLogos() + "pending.png";
                        using (FileStream fs = new FileStream(fileName, FileMode.Create))
                        {
                            fs.Write(imageAsBytes, 0, imageAsBytes.Length);
                        }
                        LogoPath = fileName;
                        IsLogoUpdated = true;
                        teamLogo.IsVisible = true;
                        stkImagePlus.IsVisible = false;
                        teamLogo.Source = LogoPath;
                    }
                    catch (Exception e)
                    {
                        await PopupNavigation.Instance.PushAsync(new Notification("An error occured", NotificationType.Error));
                    }
                }
            }
            else if (Device.RuntimePlatform == "Android")
            {
                // The callback is registered before LoadImage starts, so the result can be
                // delivered through Controller.OnImagePickerResult.
                Controller.OnImagePickerResult = OnAndrdoidImagePickerResult;
                DependencyService.Get<IHLM>().LoadImage(1000);
            }
        }

        /// <summary>
        /// Receives the Android pick path, shows the image, and marks the logo as custom and
        /// updated so that Compare and Validate both accept it.
        /// </summary>
        void OnAndrdoidImagePickerResult(string path)
        {
            LogoPath = path;
            teamLogo.Source = LogoPath;
            teamLogo.IsVisible = true;
            stkImagePlus.IsVisible = false;
            HasCustomLogo = true;
            IsLogoUpdated = true;
        }
    }
}
