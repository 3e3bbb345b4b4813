/*
 * Handles the logo, retired-number and save side of the team editor page: picking or removing a
 * logo, editing retired numbers, checking the form, detecting changes, and writing the team to the
 * active roster. A logo tap opens either an EDIT/DELETE/CANCEL popup or, when the editor was
 * opened from a game, a grid of logos from the roster folder. The create button runs Validate and
 * then goes one of two ways. In game mode it writes straight into the in-game team; otherwise it
 * calls Create, which builds a team and hands its serialized form to SaveTeam. In edit mode,
 * Compare checks the form against the StringArray and JerseyArray snapshots, the retired numbers
 * and IsLogoUpdated, so a save happens only when something differs. The methods share LogoPath,
 * HasCustomLogo, Jersey and the numbers list of retired numbers.
 */
using System;
using System.IO;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using BLM21.Control;
using FFImageLoading.Forms;
using BLM21.Renderer;
using BLM21.Enumerable;
using System.Linq;
using Rg.Plugins.Popup.Services;
using BLM21.Visual;
using FFImageLoading.Cache;
using LegacyCore.Model;

namespace BLM21.View
{
    public partial class TeamEditor : HLMPage
    {
        /// <summary>
        /// Outside game mode there are three cases. If the placeholder (stkImagePlus) is hidden, a
        /// logo is on screen and an action popup is shown. If the placeholder is visible and
        /// nothing is picked, the picker opens directly. If the placeholder is visible and a pick
        /// is pending, a popup is shown whose DELETE only drops that pick. In game mode a grid of
        /// existing logo files is offered instead.
        /// </summary>
        private async void ImageClick()
        {
            if (!this.IsFromGame)
            {
                if (!stkImagePlus.IsVisible)
                {
                    // The buttons come back in label order, so indices 0, 1 and 2 are EDIT, DELETE
                    // and CANCEL until the removal below.
                    List<CustomButton> buttons = LayoutFactory.GetButtons(new List<string> { "EDIT", "DELETE", "CANCEL" }, new List<bool> { false, false, true });
                    // EDIT closes the popup first and then opens the image picker.
                    buttons[0].OnClick = async () =>
                    {
                        await PopupNavigation.Instance.PopAsync();
                        this.SelectImage();
                    };
                    buttons[0].BackgroundColor = Controller.GetPrimaryColor(this.Team);
                    buttons[1].BackgroundColor = Controller.GetPrimaryColor(this.Team);
                    buttons[2].TextColor = Controller.GetPrimaryColor(this.Team);
                    // DELETE clears the custom logo flag and the pending path. Teams with an id
                    // below CUSTOM_TEAM_MIN_IDS fall back to the logo GetTeamLogo returns with its
                    // last argument true. Other teams get no fallback, so the logo is hidden and
                    // the placeholder shown, which makes Validate fail until a new logo is chosen.
                    buttons[1].OnClick = async () =>
                    {
                        this.HasCustomLogo = false;
                        this.LogoPath = "";

                        if (this.Team != null && this.Team.Id < SportLeague.Instance.CUSTOM_TEAM_MIN_IDS)
                        {
                            this.teamLogo.Source = Controller.GetTeamLogo(this.Team, ImageSize.Medium, true);
                        }
                        else
                        {
                            this.teamLogo.Source = "";
                            this.teamLogo.IsVisible = false;
                            this.stkImagePlus.IsVisible = true;
                        }
                        await PopupNavigation.Instance.PopAsync();
                    };
                    buttons[2].OnClick = async () =>
                    {
                        await PopupNavigation.Instance.PopAsync();
                    };
                    
                    // An existing team without a custom logo has nothing to delete, so DELETE is
                    // dropped. This runs after all handlers are wired because removing index 1
                    // shifts CANCEL from index 2 to 1.
                    if (this.Team != null && !this.HasCustomLogo)
                    {
                        buttons.RemoveAt(1);
                    }

                    // The popup is titled with the team's city when a team exists, otherwise with
                    // "Logo" and no team.
                    if (this.Team != null)
                    {
                        await PopupNavigation.Instance.PushAsync(new Notifications.Alert(this.Team, this.Team.City, "What would you like to do?", buttons, true, true), true);
                    }
                    else
                    {
                        await PopupNavigation.Instance.PushAsync(new Notifications.Alert(null, "Logo", "What would you like to do?", buttons, true, true), true);
                    }
                }
                else if (string.IsNullOrEmpty(this.LogoPath))
                {
                    // The placeholder is visible and no file has been picked yet, so there is
                    // nothing to edit or delete and the picker opens at once.
                    this.SelectImage();
                }
                else
                {
                    List<CustomButton> buttons = LayoutFactory.GetButtons(new List<string> { "EDIT", "DELETE", "CANCEL" }, new List<bool> { false, false, true });
                    buttons[0].OnClick = async () =>
                    {
                        await PopupNavigation.Instance.PopAsync();
                        this.SelectImage();
                    };
                    buttons[0].BackgroundColor = Controller.GetPrimaryColor(this.Team);
                    buttons[1].BackgroundColor = Controller.GetPrimaryColor(this.Team);
                    buttons[2].TextColor = Controller.GetPrimaryColor(this.Team);
                    // Here DELETE only discards the pending pick and shows the placeholder again;
                    // HasCustomLogo is left as it was.
                    buttons[1].OnClick = async () =>
                    {
                        this.LogoPath = "";
                        this.teamLogo.Source = "";
                        this.teamLogo.IsVisible = false;
                        this.stkImagePlus.IsVisible = true;
                        await PopupNavigation.Instance.PopAsync();
                    };
                    buttons[2].OnClick = async () =>
                    {
                        await PopupNavigation.Instance.PopAsync();
                    };

                    await PopupNavigation.Instance.PushAsync(new Notifications.Alert(this.Team, this.Team.City, "What would you like to do?", buttons, true, true), true);
                }
            }
            else
            {
                // In game mode no new logo can be added here. The popup lists the roster's
                // existing logo files in three equal-width columns, inside a vertical scroll view.
                StackLayout sl = new StackLayout();
                ScrollView sc = new ScrollView { Orientation = ScrollOrientation.Vertical };
                StackLayout content = new StackLayout();
                content.Orientation = StackOrientation.Vertical;
                content.Padding = new Thickness(20);
                content.BackgroundColor = Controller.Theme.ItemColor;

                Label lblTitle = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 18,
                    Text = "Select a logo",
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Controller.Theme.MainTextColor
                };
                Label lblMessage = new Label
                {
                    FontSize = 13,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Text = "To add a logo, create a team from the main roster menu",
                    TextColor = Controller.Theme.MainTextColor
                };
                Grid logos = new Grid { Margin = new Thickness(0, 10), HorizontalOptions = LayoutOptions.FillAndExpand };
                logos.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                logos.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                logos.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                List<string> list = new List<string>(System.IO.Directory.GetFiles(SportLeague.Instance.ActiveRoster.GetLogos()));
                // Keeps only files whose name, after the last '/' and before the first '.', is all
                // digits. For example "/logos/12.png" stays while "/logos/pending.png" is removed.
                list.RemoveAll(x => x.Split('/').Last().Split('.').First().Any(y => !char.IsNumber(y)));

                // When the team's small logo looked up with false differs from the one looked up
                // with true, the true variant is added as an extra choice after the folder files.
                if (Controller.GetTeamLogo(this.Team, ImageSize.Small, false) != Controller.GetTeamLogo(this.Team, ImageSize.Small, true))
                {
                    list.Add(Controller.GetTeamLogo(this.Team, ImageSize.Small, true));
                }

                // The alert is created before the loop because its GameControllerArray receives
                // the image cells row by row as they are placed.
                Notifications.Alert al = new Notifications.Alert();

                if (list.Count == 0)
                {
                    // With no files the message turns red and the grid stays empty, so no rows are
                    // handed to GameControllerArray.
                    lblMessage.TextColor = Color.Red;
                    lblMessage.Text = "No logo available. To add a logo, create a team from the main roster menu";
                }
                else
                {
                    List<IGameController> col = new List<IGameController>();

                    // Image i goes to column i % 3 and row i / 3, so i = 4 lands in column 1, row
                    // 1. When the row number changes, the finished row is passed to AddRow and a
                    // new list starts with the current image. The last row, which may be partial,
                    // is added after the loop, so 7 logos give rows of 3, 3 and 1.
                    int actualY = 0;
                    for (int i = 0; i < list.Count; i++)
                    {
                        int col2 = i % 3;
                        int row = i / 3;

                        CustomImage ci = new CustomImage();
                        ci.HeightRequest = 40;
                        ci.WidthRequest = 40;
                        ci.Aspect = Aspect.AspectFit;
                        ci.Source = list[i];

                        logos.Children.Add(ci, col2, row);
                        this.InGameLogoSelection(ci, list[i]);

                        if (row == actualY)
                        {
                            col.Add(ci);
                        }
                        else
                        {
                            actualY = row;
                            al.GameControllerArray.AddRow(col);
                            col = new List<IGameController> { ci };
                        }
                    }
                    al.GameControllerArray.AddRow(col);
                }

                content.Children.Add(lblTitle);
                content.Children.Add(lblMessage);
                content.Children.Add(logos);

                // The scroll view holds the content and is also handed to
                // GameControllerArray.ScrollView below.
                sl.Children.Add(sc);
                sc.Content = content;

                al.SetMainContent(sl);
                // The first cell starts active before the popup is pushed.
                al.GameControllerArray.SetActive(0, 0);
                
                al.GameControllerArray.ScrollView = sc;

                al.SetDismissable(true);
                await PopupNavigation.Instance.PushAsync(al, true);
            }
        }

        /// <summary>
        /// Clears FFImageLoading's entries for the team's medium logo path across all cache types
        /// before assigning it again. This makes a file rewritten at the same path load fresh
        /// instead of coming from the cache.
        /// </summary>
        private async void SetLogo(LegacyTeam team)
        {
            await CachedImage.InvalidateCache(Controller.GetTeamLogo(team, ImageSize.Medium, false), CacheType.All, true);
            this.teamLogo.Source = Controller.GetTeamLogo(team, ImageSize.Medium, false);
        }

        /// <summary>
        /// Rebuilds stkRetired from numbers sorted by jersey number, so list order on screen never
        /// depends on insertion order. Nothing is shown without a Jersey, because each JerseyItem
        /// is drawn from it. Pressing an item opens a popup to rename, renumber or delete that
        /// entry.
        /// </summary>
        private void SetRetiredNumbers()
        {
            this.stkRetired.Children.Clear();

            if (this.Jersey != null)
            {
                foreach (LegacyRetiredNumber retired in numbers.OrderBy(x => x.Number))
                {
                    JerseyItem item = new JerseyItem(this.Jersey, retired.Name, retired.Number);

                    item.OnPress = () =>
                    {
                        StackLayout stkNew = new StackLayout();
                        stkNew.Orientation = StackOrientation.Vertical;
                        stkNew.Padding = new Thickness(20);
                        stkNew.BackgroundColor = Controller.Theme.ItemColor;

                        Label lblNew = new Label
                        {
                            FontAttributes = FontAttributes.Bold,
                            FontSize = 18,
                            Text = "New Retired Number",
                            TextColor = Controller.Theme.MainTextColor
                        };

                        TextField name = new TextField();
                        name.Build("Name");
                        name.Text = retired.Name;

                        List<string> ns = new List<string>();

                        // Offers 1 to 99 minus numbers already retired, but keeps the item's own
                        // number. For example, with 7 and 23 retired, editing 7 lists 7 but not
                        // 23.
                        for (int i = 1; i < 100; i++)
                        {
                            if (numbers.Count(x => x.Number == i) == 0 || i == retired.Number)
                            {
                                ns.Add(i.ToString());
                            }
                        }

                        DropDown row = new DropDown();
                        row.ItemsSource = ns;
                        row.Title = "Number";
                        row.Build();
                        row.SelectedItem = retired.Number.ToString();

                        CustomButton btnUpdate = new CustomButton();
                        btnUpdate.BackgroundColor = Theme.HLMRed;
                        btnUpdate.TextColor = Color.White;
                        btnUpdate.Text = "UPDATE";
                        // An empty name leaves the popup open and shows an error notice. Otherwise
                        // the popup is dismissed without awaiting, the entry takes the new name
                        // with semicolons turned into commas and the chosen number, and the list
                        // is rebuilt so the new number is sorted into place.
                        btnUpdate.OnClick = () =>
                        {
                            if (string.IsNullOrEmpty(name.Text))
                            {
                                Controller.Notification("Enter a name", Enumerable.NotificationType.Error);
                                return;
                            }

                            PopupNavigation.Instance.PopAsync(true);
                            int index = numbers.IndexOf(retired);
                            retired.Name = name.Text.Replace(";", ",");
                            retired.Number = Convert.ToInt32(row.SelectedItem);
                            numbers[index] = retired;
                            this.SetRetiredNumbers();
                        };
                        btnUpdate.Build();
                        CustomButton btnDelete = new CustomButton();
                        btnDelete.BackgroundColor = Color.Transparent;
                        btnDelete.TextColor = Theme.HLMRed;
                        btnDelete.Text = "DELETE";
                        // DELETE removes the entry at the index of this same object and rebuilds
                        // the list, so the stack never shows a removed number.
                        btnDelete.OnClick = () =>
                        {
                            PopupNavigation.Instance.PopAsync(true);
                            int index = numbers.IndexOf(retired);
                            numbers.RemoveAt(index);
                            this.SetRetiredNumbers();
                        };
                        btnDelete.Build();

                        stkNew.Children.Add(lblNew);
                        stkNew.Children.Add(name);
                        stkNew.Children.Add(row);
                        stkNew.Children.Add(btnUpdate);
                        stkNew.Children.Add(btnDelete);

                        Notifications.Alert al = new Notifications.Alert(stkNew);
                        al.SetDismissable(true);
                        PopupNavigation.Instance.PushAsync(al, true);
                    };

                    this.stkRetired.Children.Add(item);
                }
            }
        }

        /// <summary>
        /// Builds the three text fields with their hints, styles the create button and wires it to
        /// BtnCreate_Clicked. The jersey preview is refreshed only when a Jersey exists.
        /// </summary>
        private void Constructor()
        {
            this.lblReset.FontSize = Controller.Theme.BigTextSize;

            this.tfCity.Build("City");
            this.tfAbreviation.Build("Abreviation");
            this.tfName.Build("Name");

            this.btnCreate.BackgroundColor = Controller.Theme.HLMRed;
            this.btnCreate.TextColor = Color.White;
            this.btnCreate.Build();
            this.btnCreate.OnClick = BtnCreate_Clicked;

            if (this.Jersey != null)
            {
                this.UpdateJersey(this.JerseyModel);
            }
        }

        /// <summary>
        /// In game mode, valid input is written straight into this.Team with no file save; then
        /// OnTeamCreated runs and the page is popped. A new team needs only Validate before Create.
        /// An edited team also needs Compare to return false, otherwise "Nothing has changed" is
        /// shown and the page stays open.
        /// </summary>
        private async void BtnCreate_Clicked()
        {
            if (this.IsFromGame)
            {
                if (this.Validate())
                {
                    this.Team.City = this.tfCity.Text;
                    this.Team.ShortCity = this.tfAbreviation.Text;
                    this.Team.Name = this.tfName.Text;
                    this.Team.PrimaryColor = Controller.GetHexString(this.PrimaryColor);
                    this.Team.SecondaryColor = Controller.GetHexString(this.SecondaryColor);
                    this.Team.ComplementaryColor = Controller.GetHexString(this.ComplementaryColor);
                    this.Team.Jersey = Jersey;

                    this.OnTeamCreated();

                    Controller.Pop();
                }
                else
                {
                    await PopupNavigation.Instance.PushAsync(new Notifications.Notification("Some fields are incomplete", Enumerable.NotificationType.Error), true);
                }
            }
            else
            {
                if (!this.Edit)
                {
                    if (this.Validate())
                    {
                        this.Create();
                        Controller.Pop();
                    }
                    else
                    {
                        await PopupNavigation.Instance.PushAsync(new Notifications.Notification("Some fields are incomplete", Enumerable.NotificationType.Error), true);
                    }
                }
                else
                {
                    if (this.Validate())
                    {
                        if (!this.Compare())
                        {
                            this.Create();
                            Controller.Pop();
                        }
                        else
                        {
                            await PopupNavigation.Instance.PushAsync(new Notifications.Notification("Nothing has changed", Enumerable.NotificationType.Error), true);
                        }
                    }
                    else
                    {
                        await PopupNavigation.Instance.PushAsync(new Notifications.Notification("Some fields are incomplete", Enumerable.NotificationType.Error), true);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when nothing differs. The seven form strings and eight jersey strings must
        /// equal StringArray and JerseyArray index by index. The retired numbers must match in
        /// count and, by ToString, in order. IsLogoUpdated must be false. Each loop stops at the
        /// first mismatch.
        /// </summary>
        private bool Compare()
        {
            string[] strings = this.BuildStringArray();
            string[] jerseys = this.BuildJerseyArray();

            bool same = true;

            if (same)
            {
                for (int i = 0; i < strings.Length && same; i++)
                {
                    same = strings[i] == this.StringArray[i];
                }
            }

            if (same)
            {
                for (int i = 0; i < jerseys.Length && same; i++)
                {
                    same = jerseys[i] == this.JerseyArray[i];
                }
            }

            if (same)
            {
                // Matching is by position, so the same retired numbers in a different order count
                // as a change. This reads this.Team, so it needs a team, which the edit path
                // provides.
                same = numbers.Count == this.Team.RetiredNumbers.Count;

                if (same)
                {
                    for (int i = 0; i < numbers.Count && same; i++)
                    {
                        same &= numbers[i].ToString() == this.Team.RetiredNumbers[i].ToString();
                    }
                }
            }

            same &= !this.IsLogoUpdated;

            return same;
        }

        /// <summary>
        /// Starts from a factory team for a new entry or from this.Team.Copy() for an edit, so
        /// this.Team itself is not changed here. Text fields are stripped of SEPARATOR and a null
        /// Name becomes "". Colors are stored as hex strings.
        /// </summary>
        private void Create()
        {
            LegacyTeam team;

            if (this.Team == null)
            {
                team = SportLeague.Instance.Factory.LegacyTeam();
            }
            else
            {
                team = this.Team.Copy();
            }

            team.City = this.tfCity.Text.Replace(SportLeague.Instance.SEPARATOR, "");
            team.ShortCity = this.tfAbreviation.Text.Replace(SportLeague.Instance.SEPARATOR, "");
            team.Name = this.tfName.Text == null ? "" : this.tfName.Text.Replace(SportLeague.Instance.SEPARATOR, "");
            team.PrimaryColor = Controller.GetHexString(this.PrimaryColor);
            team.SecondaryColor = Controller.GetHexString(this.SecondaryColor);
            team.ComplementaryColor = Controller.GetHexString(this.ComplementaryColor);

            // Only new teams outside game mode get an id. It is CUSTOM_TEAM_MIN_IDS when no custom
            // team exists, else one above the highest custom id but never below that minimum; with
            // a minimum of 1000 and ids 1000 and 1003 the new id is 1004.
            if (!Edit && !this.IsFromGame)
            {
                if (SportLeague.Instance.CustomTeamList.Count == 0)
                {
                    team.Id = SportLeague.Instance.CUSTOM_TEAM_MIN_IDS;
                }
                else
                {
                    team.Id = Math.Max(SportLeague.Instance.CUSTOM_TEAM_MIN_IDS, SportLeague.Instance.CustomTeamList.Max(x => x.Id) + 1);
                }
            }

            // The team goes to SaveTeam as its load string, and SaveTeam parses it back.
            // OnTeamCreated runs whether or not a save happened.
            if (!this.IsFromGame)
            {
                string s = team.GetLoadString();
                this.SaveTeam(s);
            }

            this.OnTeamCreated();
        }

        /// <summary>
        /// Gives the seven form values in a fixed order for Compare, which pairs them with
        /// StringArray by index. The order must match that snapshot. Colors are upper-cased so a
        /// difference only in hex letter case does not count as a change.
        /// </summary>
        private string[] BuildStringArray()
        {
            string[] strings = new string[7];

            strings[0] = this.tfCity.Text;
            strings[1] = this.tfAbreviation.Text;
            strings[2] = this.tfName.Text;
            strings[3] = Controller.GetHexString(this.PrimaryColor).ToUpper();
            strings[4] = Controller.GetHexString(this.SecondaryColor).ToUpper();
            strings[5] = Controller.GetHexString(this.ComplementaryColor).ToUpper();
            strings[6] = this.HasCustomLogo.ToString();

            return strings;
        }

        /// <summary>
        /// Gives the seven jersey colors, upper-cased as hex, followed by the jersey model. Compare
        /// pairs them with JerseyArray by index.
        /// </summary>
        private string[] BuildJerseyArray()
        {
            string[] strings = new string[8];

            strings[0] = Controller.GetHexString(JerseyColorOne).ToUpper();
            strings[1] = Controller.GetHexString(JerseyColorTwo).ToUpper();
            strings[2] = Controller.GetHexString(JerseyColorThree).ToUpper();
            strings[3] = Controller.GetHexString(JerseyColorName).ToUpper();
            strings[4] = Controller.GetHexString(JerseyColorNumber).ToUpper();
            strings[5] = Controller.GetHexString(JerseyNameStroke).ToUpper();
            strings[6] = Controller.GetHexString(JerseyNumberStroke).ToUpper();
            strings[7] = this.JerseyModel.ToString();

            return strings;
        }

        /// <summary>
        /// Parses the load string into a fresh team, takes its id, and writes the string to the
        /// active roster. A jersey whose TeamId is still -1 is given this team's id before it is
        /// saved, so a jersey made before the team had an id is linked to it.
        /// </summary>
        private void SaveTeam(string content)
        {
            LegacyTeam team = SportLeague.Instance.Factory.LegacyTeam(content);

            int id = team.Id;

            SportLeague.Instance.ActiveRoster.SaveTeam(content);

            if (this.Jersey != null)
            {
                if (this.Jersey.TeamId == -1)
                {
                    this.Jersey.TeamId = id;
                }

                SportLeague.Instance.ActiveRoster.SaveJersey(Jersey.Save());
            }

            team.Jersey = this.Jersey;

            // A logo picked during editing waits as pending.png and is only moved to the team's
            // file on save, unless a delete came after the pick. Any old file is deleted first so
            // the move does not fail on an existing target.
            if (this.LogoPath == "" && File.Exists(SportLeague.Instance.ActiveRoster.GetLogos() + "pending.png"))
            {
                File.Delete(SportLeague.Instance.ActiveRoster.GetLogos() + "pending.png");
            }

            if (File.Exists(SportLeague.Instance.ActiveRoster.GetLogos() + "pending.png"))
            {
                if (File.Exists(SportLeague.Instance.ActiveRoster.GetLogo(team.Id)))
                {
                    File.Delete(SportLeague.Instance.ActiveRoster.GetLogo(team.Id));
                }

                File.Move(SportLeague.Instance.ActiveRoster.GetLogos() + "pending.png", SportLeague.Instance.ActiveRoster.GetLogo(team.Id));
            }
            else if (this.LogoPath == "" && File.Exists(SportLeague.Instance.ActiveRoster.GetLogo(team.Id)))
            {
                File.Delete(SportLeague.Instance.ActiveRoster.GetLogo(team.Id));
            }

            // An edited team replaces the entry with its id in the first list that has one,
            // checked in the order TeamList, MinorTeamList, CustomTeamList. The last branch uses
            // First, which throws InvalidOperationException if the id is in none of the three
            // lists.
            if (Edit)
            {
                if (SportLeague.Instance.TeamList.Count(x => x.Id == id) > 0)
                {
                    int index = SportLeague.Instance.TeamList.IndexOf(SportLeague.Instance.TeamList.First(x => x.Id == id));
                    SportLeague.Instance.TeamList[index] = team;
                }
                else if (SportLeague.Instance.MinorTeamList.Count(x => x.Id == id) > 0)
                {
                    int index = SportLeague.Instance.MinorTeamList.IndexOf(SportLeague.Instance.MinorTeamList.First(x => x.Id == id));
                    SportLeague.Instance.MinorTeamList[index] = team;
                }
                else
                {
                    int index = SportLeague.Instance.CustomTeamList.IndexOf(SportLeague.Instance.CustomTeamList.First(x => x.Id == id));
                    SportLeague.Instance.CustomTeamList[index] = team;
                }
            }
            else
            {
                // New teams are appended to CustomTeamList, the list Create reads to pick the next
                // id.
                SportLeague.Instance.CustomTeamList.Add(team);
            }

            // Retired numbers are rewritten in full. The stored ones for this id are deleted, then
            // each entry in numbers takes the team's id, joins the team's list and is saved, so
            // numbers removed in the editor stay removed.
            team.RetiredNumbers = new List<LegacyRetiredNumber>();
            SportLeague.Instance.ActiveRoster.DeleteRetired(team.Id);

            foreach (LegacyRetiredNumber retired in numbers)
            {
                retired.TeamId = team.Id;
                team.RetiredNumbers.Add(retired);
                SportLeague.Instance.ActiveRoster.SaveRetired(retired.ToString());
            }
        }

        /// <summary>
        /// City and abbreviation must both be non-blank; &amp;= runs both checks so each field
        /// shows its own error. A visible logo placeholder fails and turns its label red. The
        /// five-character limit is checked only when everything else passed, so "ABCDEF" with a
        /// logo fails with "5 characters maximum". Name is not required here.
        /// </summary>
        private bool Validate()
        {
            bool v = true;

            v &= this.ValidateTextField(this.tfCity);
            v &= this.ValidateTextField(this.tfAbreviation);

            if (stkImagePlus.IsVisible)
            {
                this.lblImagePlus.TextColor = Color.Red;
                v = false;
            }
            else
            {
                this.lblImagePlus.TextColor = Color.Gray;
            }

            if (v && this.tfAbreviation.Text.Length > 5)
            {
                this.tfAbreviation.SetError(true);
                this.tfAbreviation.SetErrorText("5 characters maximum");
                v = false;
            }

            return v;
        }

        private bool ValidateTextField(TextField tf)
        {
            // Text counts as filled when it has at least one non-whitespace character. The error
            // mark is set on failure and cleared on success, so a corrected field loses its old
            // error.
            bool v = !string.IsNullOrEmpty(tf.Text) && !string.IsNullOrWhiteSpace(tf.Text);
            tf.SetError(!v);
            return v;
        }

        /// <summary>
        /// Repaints the page from the theme and the current team and jersey colors. The reset label
        /// uses the team's primary color, and the frames show each chosen color.
        /// </summary>
        public override void SetColors()
        {
            this.lblReset.TextColor = this.PrimaryColor;

            this.xLayout.BackgroundColor = Theme.ContentColor;
            this.sv.BackgroundColor = Theme.ContentColor;
            this.stkInfo.BackgroundColor = Theme.ItemColor;
            this.stkJersey.BackgroundColor = Theme.ItemColor;
            this.stkRetiredContainer.BackgroundColor = Theme.ItemColor;

            this.lblPrimaryColor.TextColor = Color.Gray;
            this.framePrimaryColor.SetColor(this.PrimaryColor, false);

            this.lblSecondaryColor.TextColor = Color.Gray;
            this.frameSecondaryColor.SetColor(this.SecondaryColor, false);

            this.lblComplementaryColor.TextColor = Color.Gray;
            this.frameComplementaryColor.SetColor(this.ComplementaryColor, false);
            
            this.lblAffiliation.TextColor = Color.Gray;

            this.lblLogoText.TextColor = Color.Gray;
            this.lblImagePlus.TextColor = Theme.LightTextColor;
            this.stkImagePlus.BackgroundColor = Theme.DrawerSelectedColor;

            this.lblJerseyColorOne.TextColor = Color.Gray;
            this.frameJerseyColorOne.SetColor(this.JerseyColorOne, false);

            this.lblJerseyColorTwo.TextColor = Color.Gray;
            this.frameJerseyColorTwo.SetColor(this.JerseyColorTwo, false);

            this.lblJerseyColorThree.TextColor = Color.Gray;
            this.frameJerseyColorThree.SetColor(this.JerseyColorThree, false);

            this.frameJerseyColorName.SetColor(this.JerseyColorName, false);
            this.frameJerseyColorNumber.SetColor(this.JerseyColorNumber, false);
            this.frameJerseyColorNameStroke.SetColor(this.JerseyNameStroke, true);
            this.frameJerseyColorNumberStroke.SetColor(this.JerseyNumberStroke, true);
            
            this.btnJerseyLeft.BackgroundColor = Theme.HLMRed;
            this.btnJerseyRight.BackgroundColor = Theme.HLMRed;
            this.btnAddRetired.BackgroundColor = Theme.HLMRed;
        }

        /// <summary>
        /// Sets the page title and passes the same text to Controller.SetTitle.
        /// </summary>
        public override void SetText()
        {
            this.Title = "Team Editor";
            Controller.SetTitle(this.Title);
        }

        public override void SetImages()
        {

        }
    }
}
