/*
 * Lists the saved careers found as subfolders of the Save folder under the league's file path,
 * newest first, as rows that respond both to taps and to gamepad input, and shows the free storage
 * space at the bottom. The constructor builds the page, fills the list through Init, ties the left
 * thumb stick to scrolling and highlights the first row when there is one. Init rebuilds the
 * visual rows and the gamepad rows together, and each GetItem call adds one gamepad row in the
 * same order as its grid. Choosing a row opens the ItemClick popup, whose rename, duplicate and
 * delete actions end by calling Init again. Import and delete-all toolbar items appear only when
 * the configured username equals the app name.
 */
using BLM21.Control;
using LegacyCore.Model;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadCareer : Visual.HLMPage
    {
        public LoadCareer() : base(false)
        {
            InitializeComponent();
            Render();
            Init();
            Controller.App.SetContentWidth(xLayout, 0);

            // Only the vertical axis moves the list; the x value is ignored.
            LeftThumbStick = (x, y) =>
            {
                LayoutFactory.ScrollViewScroll(sv, xLayout, y);
            };

            // The gamepad array is handed the same scroll view that the thumb stick scrolls.
            GameControllerArray.ScrollView = sv;

            // With an empty Save folder no gamepad row exists, so nothing is made active and no
            // missing row is indexed.
            if (GameControllerArray.RowCount() > 0)
            {
                GameControllerArray.SetActive(0, 0);
            }
        }

        private void Init()
        {
            // Clears the old rows and their gamepad rows first so a rebuild does not add the saves
            // a second time.
            xLayout.Children.Clear();
            GameControllerArray.ClearRows();

            // Each subfolder of Save counts as one career. Directory.GetDirectories throws if the
            // Save folder itself does not exist.
            List<string> directories = Directory.GetDirectories(LegacyCore.Model.SportLeague.Instance.FileLoad.Path() + "/Save").ToList();
            List<object[]> times = new List<object[]>();
            foreach(string directory in directories)
            {
                // A folder with neither save file keeps the default DateTime, the smallest value,
                // so it sorts to the end of the list.
                DateTime modificationTime = new DateTime();

                // The manual save's write time wins; the autosave's time is used only when no
                // manual save file exists in that folder.
                if (File.Exists(directory + "/save." + LegacyCore.Model.SportLeague.Instance.SAVE_FILE_NAME))
                {
                    modificationTime = File.GetLastWriteTime(directory + "/save." + LegacyCore.Model.SportLeague.Instance.SAVE_FILE_NAME);
                }
                else if (File.Exists(directory + "/auto." + LegacyCore.Model.SportLeague.Instance.SAVE_FILE_NAME))
                {
                    modificationTime = File.GetLastWriteTime(directory + "/auto." + LegacyCore.Model.SportLeague.Instance.SAVE_FILE_NAME);
                }

                // Each entry is a pair of folder path and time, cast back to string and DateTime
                // by the sort and the loop below.
                times.Add(new object[] { directory, modificationTime });
            }

            // Newest first: a folder written yesterday comes before one written last week.
            times = times.OrderByDescending(x => (DateTime)x[1]).ToList();

            foreach(object[] saveInfo in times)
            {
                LegacySaveFile saveFile = new LegacySaveFile((string)saveInfo[0]);
                // GetItem accepts a null team and then falls back to the red theme colour and an
                // empty logo.
                xLayout.Children.Add(GetItem(LegacyCore.Model.SportLeague.Instance.GetTeamAndCustom(saveFile.TeamId), saveFile));
            }

            // The value is divided twice by 1024 and labelled Mb, so it is treated as a byte
            // count.
            float totalSize = DependencyService.Get<IHLM>().GetStorageSpace() / 1024f / 1024f;
            string sizeUnit = "Mb";

            // Only values of 1024 Mb or more switch units: 2048 Mb is shown as 2.00 Gb, while 900
            // Mb stays 900.00 Mb.
            if(totalSize >= 1024)
            {
                totalSize /= 1024;
                sizeUnit = "Gb";
            }

            lblBottom.Text = totalSize.ToString("0.00") + " " + sizeUnit + " available(s)";
        }

        /// <summary>
        /// Builds one save row and registers its gamepad controller; the caller adds the returned
        /// grid to xLayout.
        /// </summary>
        private Grid GetItem(LegacyTeam team, LegacySaveFile saveFile)
        {
            Grid grid = new Grid
            {
                ColumnSpacing = 0,
            };

            // The star widths give the logo cell one sixth of the row and the text cell five
            // sixths.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });

            // A save whose team cannot be resolved is drawn in the theme's red.
            Color prim = team == null ? Theme.HLMRed : Controller.GetPrimaryColor(team);

            // In the dark theme the logo cell takes the team colour and the text cell the item
            // colour; in the light theme the logo cell is white and the text cell takes the team
            // colour.
            StackLayout stk = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Padding = new Thickness(5),
                BackgroundColor = Controller.Theme.IsDarkTheme ? prim : Color.White,
            };

            Renderer.CustomImage image = new Renderer.CustomImage
            {
                HeightRequest = 40,
                WidthRequest = 40,
                Source = team == null ? "" : Controller.GetTeamLogo(team, Enumerable.ImageSize.Medium, false),
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };

            StackLayout stackText = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Padding = new Thickness(0, 10),
                BackgroundColor = Controller.Theme.IsDarkTheme ? Controller.Theme.ItemColor : prim
            };

            // The first callback paints the selected colour and the second restores the same
            // colour the row was built with. The third opens the same menu as a tap, and the
            // fourth does nothing.
            Renderer.GenericGameController controller = new Renderer.GenericGameController(() =>
            {
                stackText.BackgroundColor = Theme.DrawerSelectedColor;
            }, () =>
            {
                stackText.BackgroundColor = Controller.Theme.IsDarkTheme ? Controller.Theme.ItemColor : prim;
            }, () =>
            {
                ItemClick(prim, saveFile, team);
            }, () =>
            {

            });

            // One gamepad row per save, added in the same order as the grids, so row indexes in
            // both lists match.
            GameControllerArray.AddRow(new List<IGameController> { controller });

            Label labelName = new Label
            {
                Margin = new Thickness(5, 0),
                FontSize = 25,
                TextColor = Color.White,
                Text = saveFile.Name,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            Label labelInfo = new Label
            {
                Margin = new Thickness(5, 0),
                FontSize = 12,
                TextColor = Controller.GetTextColor(stackText.BackgroundColor),
                Text = "Year: " + saveFile.Year + " Size: " + saveFile.GetSize().ToString("0.00") + " Mb",
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            stk.Children.Add(image);
            stackText.Children.Add(labelName);
            stackText.Children.Add(labelInfo);

            grid.Children.Add(stk, 0, 0);
            grid.Children.Add(stackText, 1, 0);

            TapGestureRecognizer tgr = new TapGestureRecognizer();
            tgr.Tapped += async (sender, e) =>
            {
                ItemClick(prim, saveFile, team);
            };

            grid.GestureRecognizers.Add(tgr);
            return grid;
        }

        /// <summary>
        /// Builds the action popup for one save. LOAD or AUTOSAVE is left out when the save has no
        /// matching file.
        /// </summary>
        private async void ItemClick(Color prim, LegacySaveFile saveFile, LegacyTeam team)
        {
            List<Renderer.CustomButton> customButtons = LayoutFactory.GetButtons(new List<string> { "LOAD", "AUTOSAVE", "OPTIONS", "CANCEL" }, new List<bool> { false, false, false, true });

            // Every button but the last, CANCEL, gets the team colour as background; CANCEL gets
            // it as text colour instead.
            for (int i = 0; i < customButtons.Count - 1; i++)
            {
                customButtons[i].BackgroundColor = prim;
            }

            customButtons[customButtons.Count - 1].TextColor = prim;

            // minus becomes 1 when LOAD is removed, which moves AUTOSAVE from index 1 to index 0.
            // With no manual save the list is AUTOSAVE, OPTIONS, CANCEL.
            int minus = 0;

            if (!saveFile.HasSave())
            {
                minus = 1;
                customButtons.RemoveAll(x => x.Text == "LOAD");
            }
            else
            {
                customButtons[0].OnClick = async () =>
                {
                    // Once this handler has disabled the load buttons, later taps on it do
                    // nothing.
                    if (customButtons[0].IsEnabled)
                    {
                        // The menu popup is closed before the waiting popup is pushed. The waiting
                        // popup is popped only when Controller.Load reports true.
                        await PopupNavigation.Instance.PopAsync();
                        await PopupNavigation.Instance.PushAsync(new Notifications.WaitingNotification("Please wait..."));

                        // The false argument selects the manual save; the AUTOSAVE handler passes
                        // true.
                        if (Controller.Load(saveFile, false))
                        {
                            await PopupNavigation.Instance.PopAsync();
                        }

                        customButtons[0].IsEnabled = false;
                        customButtons[1].IsEnabled = false;
                        // After a load the list is emptied, so the stale rows cannot be chosen
                        // again.
                        xLayout.Children.Clear();
                    }
                };
            }

            if (!saveFile.HasAutoSave())
            {
                minus = 1;
                customButtons.RemoveAll(x => x.Text == "AUTOSAVE");
            }
            else
            {
                // This branch runs only when the autosave exists, so minus here reflects only
                // whether LOAD was removed.
                customButtons[1 - minus].OnClick = async () =>
                {
                    if (customButtons[1 - minus].IsEnabled)
                    {
                        await PopupNavigation.Instance.PopAsync();
                        await PopupNavigation.Instance.PushAsync(new Notifications.WaitingNotification("Please wait..."));

                        if (Controller.Load(saveFile, true))
                        {
                            await PopupNavigation.Instance.PopAsync();
                        }

                        customButtons[1 - minus].IsEnabled = false;
                        customButtons[0].IsEnabled = false;
                        xLayout.Children.Clear();
                    }
                };
            }

            // OPTIONS is found by its text, so its position after removals does not matter.
            customButtons.First(x => x.Text == "OPTIONS").OnClick = async () =>
            {
                // These local functions capture saveFile, prim and team from the row that was
                // picked.
                async void DisplayName()
                {
                    StackLayout stk = new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                        Padding = 20,
                        BackgroundColor = Controller.Theme.ItemColor
                    };

                    Label label = new Label
                    {
                        FontAttributes = FontAttributes.Bold,
                        FontSize = 18,
                        Text = "Rename",
                        TextColor = Controller.Theme.MainTextColor,
                    };

                    Renderer.TextField tf = new Renderer.TextField();
                    tf.Build("");
                    tf.Text = saveFile.Name;

                    // This button takes the colour of UserTeam, not the colour of the picked row's
                    // team.
                    Renderer.CustomButton spinner = new Renderer.CustomButton
                    {
                        BackgroundColor = Controller.GetPrimaryColor(UserTeam),
                        TextColor = Color.White,
                        Text = "RENAME",
                        OnClick = async () =>
                        {
                            // Every popup is closed before the rename, and Init then rebuilds the
                            // rows so the new name is shown.
                            await PopupNavigation.Instance.PopAllAsync();
                            saveFile.Rename(tf.Text);
                            Init();
                        }
                    };

                    spinner.Build();

                    stk.Children.Add(label);
                    stk.Children.Add(tf);
                    stk.Children.Add(spinner);

                    Notifications.Alert alert = new Notifications.Alert(stk);
                    alert.SetDismissable(true);
                    // The push is not awaited, so DisplayName returns as soon as the alert is
                    // queued.
                    PopupNavigation.Instance.PushAsync(alert);
                }

                async void DuplicateSave()
                {
                    // The copy is made first, then Init lists it, then all popups close.
                    saveFile.Duplicate();
                    Init();
                    await PopupNavigation.Instance.PopAllAsync();
                }

                async void DeleteConfirmed()
                {
                    Controller.Delete(saveFile);
                    Init();
                    await PopupNavigation.Instance.PopAllAsync();
                }

                async void DeleteSave()
                {
                    // A confirmation step runs before DeleteConfirmed removes the save.
                    List<Renderer.CustomButton> buttons = LayoutFactory.GetButtons(new List<string> { "DELETE", "CANCEL" }, new List<bool> { false, true });
                    await PopupNavigation.Instance.PushAsync(new Notifications.Alert(team, "Are you sure?", "Deleting a file is permanent", buttons, true, true));

                    // The handlers are set after the push, on the same button objects the alert
                    // holds, so taps made later reach them.
                    buttons[0].BackgroundColor = prim;
                    buttons[0].OnClick = DeleteConfirmed;

                    buttons[1].OnClick = async () =>
                    {
                        await PopupNavigation.Instance.PopAsync();
                    };
                }

                List<Renderer.CustomButton> optionButtons = LayoutFactory.GetButtons(new List<string> { "RENAME", "DUPLICATE", "DELETE", "CANCEL" }, new List<bool> { false, false, false, true });

                for (int i = 0; i < optionButtons.Count - 1; i++)
                {
                    optionButtons[i].BackgroundColor = prim;
                }

                optionButtons[optionButtons.Count - 1].TextColor = prim;

                optionButtons[0].OnClick = DisplayName;
                optionButtons[1].OnClick = DuplicateSave;
                optionButtons[2].OnClick = DeleteSave;
                optionButtons[3].OnClick = async () =>
                {
                    await PopupNavigation.Instance.PopAsync();
                };

                await PopupNavigation.Instance.PushAsync(new Notifications.Alert(team, saveFile.Name, "", optionButtons, true, true));
            };

            // Last is always CANCEL, because removals only ever drop LOAD or AUTOSAVE.
            customButtons.Last().OnClick = async () =>
            {
                await PopupNavigation.Instance.PopAsync();
            };

            await PopupNavigation.Instance.PushAsync(new Notifications.Alert(team, saveFile.Name, "", customButtons, true, true));
        }

        public override void SetColors()
        {
            xLayout.BackgroundColor = Theme.ContentColor;
            sv.BackgroundColor = Theme.ContentColor;

            stkBottom.BackgroundColor = Theme.ItemColor;
            lblBottom.TextColor = Theme.MainTextColor;
        }

        public override void SetText()
        {
            // The title is set on the page first and then passed to the controller.
            base.Title = "Load Career";
            Controller.SetTitle(Title);
        }

        public override void SetImages()
        {            
        }

        public override void SetGestures()
        {    
        }

        /// <summary>
        /// Both toolbar items exist only when the configured username equals the app name.
        /// </summary>
        public override void SetToolbar()
        {
            if (Controller.UserConfig.Username == LegacyCore.Model.SportLeague.Instance.APP_NAME)
            {
                InitToolbar();

                // Imports a zipped career. The picked file is copied to a zip named with a new
                // GUID inside Save and unpacked into a folder of the same name. The zip is then
                // deleted, and Init lists the new folder.
                AddToolbarItem("Filter", "icfilter.png", async () =>
                {
                    try
                    {
                        var file = await Plugin.FilePicker.CrossFilePicker.Current.PickFile();

                        // A cancelled pick returns null and leaves the page unchanged.
                        if (file == null)
                        {
                            return;
                        }

                        string fileName = file.FileName;
                        string content = System.Text.Encoding.UTF8.GetString(file.DataArray);

                        // The extension is the text after the last dot, compared case-sensitively,
                        // so "career.ZIP" takes the error branch.
                        if (fileName.Split('.').Last() == "zip")
                        {
                            // A fresh GUID makes the new folder name unique, so an import never
                            // merges into an existing save folder.
                            string reference = Guid.NewGuid().ToString();

                            string temp = LegacyCore.Model.SportLeague.Instance.FileLoad.Path() + "/Save/" + reference + ".zip";

                            Stream fs = file.GetStream();

                            using (FileStream output = new FileStream(temp, FileMode.Create))
                            {
                                output.Write(new byte[] { }, 0, 0);
                            }

                            using (FileStream output = new FileStream(temp, FileMode.Create, System.IO.FileAccess.Write))
                            {
                                fs.CopyTo(output);
                            }

                            // Removing ".zip" from the path turns Save/<guid>.zip into the target
                            // folder Save/<guid>.
                            ZipFile.ExtractToDirectory(temp, temp.Replace(".zip", ""));

                            File.Delete(temp);

                            Init();
                        }
                        else
                        {
                            Controller.Notification("Invalid format", Enumerable.NotificationType.Error);
                        }
                    }
                    catch (Exception)
                    {
                        Controller.Notification("Import failed", Enumerable.NotificationType.Error);
                    }
                });

                // Removes every save folder with all its contents, with no confirmation step, then
                // rebuilds the now empty list.
                AddToolbarItem("Delete", "icstarw.png", async () =>
                {
                    List<string> directories = Directory.GetDirectories(LegacyCore.Model.SportLeague.Instance.FileLoad.Path() + "/Save").ToList();

                    foreach (string d in directories)
                    {
                        Directory.Delete(d, true);
                    }

                    Init();
                });
            }
        }
    }
}
