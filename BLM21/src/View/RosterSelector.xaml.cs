/*
 * Lists the stored rosters in a table and lets the user import a roster archive or act on a tapped
 * roster through popup menus. Constructor rebuilds the whole table from Controller.Rosters, marks
 * SportLeague.Instance.ActiveRoster, and registers the table and import button with
 * GameControllerArray; each handler that adds or removes a roster calls it again afterwards. A
 * tapped row carries its position in Controller.Rosters as hidden text, which ListView_ItemTapped
 * turns back into a roster before building a menu trimmed by whether that roster is active and
 * editable. Popups are pushed and popped through PopupNavigation, and outcomes are reported
 * through Controller.Notification.
 */
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Notifications;
using BLM21.Renderer;
using BLM21.Visual;
using LegacyCore.Model;
using Plugin.Connectivity;
using Plugin.FilePicker;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace BLM21.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RosterSelector : HLMPage
    {
        /// <summary>
        /// Table of rosters; each Constructor call replaces it with a new instance.
        /// </summary>
        private DataListView Listview { get; set; }

        public RosterSelector() : base(false)
        {
            // Constructor uses listContainer and btnImport, so the XAML must be loaded before it
            // runs.
            InitializeComponent();
            Render();
            Constructor();

            btnImport.OnClick = ImportOnClick;
        }

        /// <summary>
        /// Copies a picked archive into the personal Rosters folder under a unique name, unpacks it
        /// into a folder with the same path minus the extension, deletes the archive, and keeps the
        /// folder as a roster if LegacyRoster reports it valid. Any exception along the way ends in
        /// an "Import failed" notification.
        /// </summary>
        async private void ImportOnClick()
        {
            try
            {
                var result = await CrossFilePicker.Current.PickFile();
                // A null result means the picker closed without a file.
                if (result == null)
                {
                    return;
                }
                var name = result.FileName;

                var data = Encoding.UTF8.GetString(result.DataArray);

                // Only the text after the last dot is compared, so "team.zip" passes as zip. A
                // name with no dot is compared whole and fails unless it equals an accepted
                // extension.
                if(name.Split('.').Last() == SportLeague.Instance.ROSTER_FILE_NAME || name.Split('.').Last() == "zip")
                {
                    // The GUID gives each import its own file and folder, so importing the same
                    // file twice yields two separate rosters.
                    var unique_identifier = Guid.NewGuid().ToString();

                    var folderPath = Controller.GetPersonnalPath() + "/Rosters/roster" + unique_identifier + "." + SportLeague.Instance.ROSTER_FILE_NAME;
                    Stream streamData = result.GetStream();

                    // Creates or truncates the target file before the copy below writes to it.
                    using (FileStream fs = new FileStream(folderPath, FileMode.Create)) fs.Write(new byte[0], 0, 0);

                    using (var fileStream = new FileStream(folderPath, FileMode.Create, FileAccess.Write))
                    {
                        streamData.CopyTo(fileStream);
                    }

                    // Stripping the extension gives the folder to extract into, such as
                    // .../Rosters/roster<guid>. ExtractToDirectory throws if the data is not a
                    // valid zip, which lands in the catch.
                    ZipFile.ExtractToDirectory(folderPath, folderPath.Replace("." + SportLeague.Instance.ROSTER_FILE_NAME, ""));
                    File.Delete(folderPath);

                    // Removes a _MACOSX directory under MyDocuments/Rosters, with its contents, if
                    // one exists.
                    if (Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/Rosters" + "/_MACOSX"))
                    {
                        Directory.Delete(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/Rosters" + "/_MACOSX", true);
                    }

                    // The roster is built from the extracted folder, not from the deleted archive.
                    var roster = new LegacyRoster(folderPath.Replace("." + SportLeague.Instance.ROSTER_FILE_NAME, ""));
                    if (roster.IsValid())
                    {
                        Controller.Rosters.Add(roster);
                        // Rebuilding shows the new roster as the last row, whose index equals its
                        // position in Controller.Rosters.
                        Constructor();
                        Controller.Notification("Roster imported", NotificationType.Success);
                    }
                    else
                    {
                        Controller.Notification("Invalid roster", NotificationType.Error);
                    }

                    return;
                }
                // Reached only when the extension check fails.
                Controller.Notification("Invalid format", NotificationType.Error);
            }
            catch
            {
                Controller.Notification("Import failed", NotificationType.Error);
            }
        }

        /// <summary>
        /// Rebuilds the roster table from scratch. For each roster it fills three parallel lists
        /// with one entry per row: cell texts, font attributes and text colors, so entry i of each
        /// list describes Controller.Rosters[i]. The table is then sized, wired to
        /// ListView_ItemTapped and registered with GameControllerArray together with the import
        /// button, and the first cell is made active.
        /// </summary>
        private void Constructor()
        {
            listContainer.Children.Clear();

            var row = new List<string[]>();
            var fontAttribute = new List<FontAttributes[]>();
            var color = new List<Color[]>();
            List<int> ids = new List<int>();

            // The first column has no title; it holds the row index that ListView_ItemTapped reads
            // back.
            string[] titles = {"", "NAME", "SIZE" };
            int index = 0;

            foreach(var roster in Controller.Rosters)
            {
                var sizeInMb = roster.GetSize();
                // Size gets two decimals and any comma becomes a dot, so 1.5 under a culture with
                // decimal commas shows as "1.50MB" rather than "1,50MB".
                row.Add(new string[] { index.ToString(), " " + roster.Name, sizeInMb.ToString("0.00").Replace(",", ".")+"MB" });
                // Casting 0 gives no font attribute, so only the active roster's name and size are
                // bold.
                fontAttribute.Add(new FontAttributes[] { 0, roster == SportLeague.Instance.ActiveRoster ? FontAttributes.Bold : 0, roster == SportLeague.Instance.ActiveRoster ? FontAttributes.Bold : 0 });

                // One color per column, so index 1 below is the name column.
                var cClr = LayoutFactory.GenerateTextColorArray(titles.Length);
                if(roster == SportLeague.Instance.ActiveRoster)
                {
                    cClr[1] = Color.Green;
                }

                color.Add(cClr);

                index++;
            }

            Listview = new DataListView(row, titles, Theme.RowColor, Theme.AlternateRowColor, ListViewCachingStrategy.RecycleElement);
            // A width of 0 hides the index column, while its text stays available to the tap
            // handler.
            Listview.Width = new int[] { 0, Controller.GetListWidth(ListWidth.Name),Controller.GetListWidth(ListWidth.TripleStat) };
            Listview.TextAlignment = new TextAlignment[] { TextAlignment.Center, TextAlignment.Start, TextAlignment.Center};

            Listview.FontAttributes = fontAttribute;
            Listview.TextColor = color;
            Listview.SetId(ids);

            Listview.Press = ListView_ItemTapped;
            Listview.Build();

            listContainer.Children.Add(Listview);

            GameControllerArray.AddListview(Listview, false);
            GameControllerArray.SetForceListViewScroll(Listview);

            GameControllerArray.AddRow(new List<IGameController>() { btnImport }, validate : false);

            // Puts focus on the first registered cell, at position 0,0.
            GameControllerArray.SetActive(0, 0);
        }

        /// <summary>
        /// Handles a tap on a row. It reads the row index from the tapped element's text, looks up
        /// the roster, and shows a menu whose buttons depend on whether the roster is active and
        /// editable. Each menu entry then gets its own handler.
        /// </summary>
        async private void ListView_ItemTapped(object o)
        {
            // This is a direct cast: a null argument reaches the check below, while an object of
            // another type throws.
            var btnAction = (IOnClick)o;
            if (btnAction == null || btnAction.Text == null)
            {
                Controller.Notification("An error occured. Reload the page", NotificationType.Error);
            }
            else
            {
                // The text is the index written by Constructor. It matches the list because every
                // handler that adds or removes a roster calls Constructor right after.
                var ind = Convert.ToInt32(btnAction.Text);
                var roster = Controller.Rosters[ind];
                if (roster != null)
                {
                    // popList and skip are parallel: skip[i] is passed with popList[i] to
                    // LayoutFactory.GetButtons, and only CANCEL is marked true.
                    var popList = new List<string> { "SET ACTIVE", "RENAME", "DELETE", "DUPLICATE", "MERGE", "EXPORT", "CANCEL" };
                    var skip = new List<bool> { false, false, false, false, false, false, true };

                    int cnt = 0;

                    // Both branches remove one entry from each list, so the two lists keep equal
                    // length. For the active roster SET ACTIVE is dropped, leaving RENAME, DELETE,
                    // DUPLICATE, MERGE, EXPORT, CANCEL. Otherwise MERGE is dropped, leaving SET
                    // ACTIVE, RENAME, DELETE, DUPLICATE, EXPORT, CANCEL. Removing skip's first
                    // entry keeps true aligned with CANCEL because every other entry is false.
                    if (roster == SportLeague.Instance.ActiveRoster)
                    {
                        popList.RemoveAt(0);
                        skip.RemoveAt(0);
                    }    
                    else
                    {
                        popList.RemoveAll(x => x == "MERGE");
                        skip.RemoveAt(0);
                    }
                        

                    // RENAME, DELETE and EXPORT are present in both menus here, so their IndexOf
                    // results are never -1. MERGE exists only for the active roster, hence the
                    // check. A non-editable active roster ends with DUPLICATE and CANCEL; a
                    // non-editable inactive one ends with SET ACTIVE, DUPLICATE and CANCEL.
                    if (!roster.Editable)
                    {
                        var idTemp = popList.IndexOf("RENAME");
                        popList.RemoveAt(idTemp);
                        skip.RemoveAt(idTemp);

                        idTemp = popList.IndexOf("DELETE");
                        popList.RemoveAt(idTemp);
                        skip.RemoveAt(idTemp);

                        idTemp = popList.IndexOf("EXPORT");
                        popList.RemoveAt(idTemp);
                        skip.RemoveAt(idTemp);

                        idTemp = popList.IndexOf("MERGE");
                        if (idTemp >= 0)
                        {
                            popList.RemoveAt(idTemp);
                            skip.RemoveAt(idTemp);
                        }    
                    }
                        

                    var popButtons = LayoutFactory.GetButtons(popList, skip);

                    // For a roster that is not active, SET ACTIVE is the first button.
                    if (roster != SportLeague.Instance.ActiveRoster)
                    {
                        popButtons[0].OnClick = async () =>
                        {
                            // The previously active roster is kept so it can be reinstated if
                            // loading the new one throws.
                            var rosterSave = Controller.Rosters.FirstOrDefault(x => x.Active);
                            if (rosterSave != null)
                                rosterSave.SetActive(false);
                            try
                            {
                                SportLeague.Instance.SetActiveRoster(roster, true);
                                Constructor();
                                await PopupNavigation.Instance.PopAsync();
                            }
                            catch
                            {
                                // On failure, whichever roster is now flagged active is cleared
                                // and the saved one is made active again before the error is
                                // shown.
                                var rosterNow = Controller.Rosters.FirstOrDefault(x => x.Active);
                                if (rosterNow != null)
                                    rosterNow.SetActive(false);
                                SportLeague.Instance.SetActiveRoster(rosterSave, true);

                                Controller.Notification("Can't load roster", NotificationType.Error);
                            }
                        };

                        cnt++;
                    }
                    else
                    {
                        // MERGE exists only in the active roster's menu, and only when that roster
                        // is editable.
                        if (roster.Editable)
                            popButtons[popButtons.IndexOf(popButtons.First(x => x.Text == "MERGE"))].OnClick = () =>
                            {
                                PopupNavigation.Instance.PushAsync(new BLM21.Notifications.RosterMerge(roster));
                            };
                    }
                        

                    if (roster.Editable)
                    {
                        // Opens a dismissable alert with a text field and a CONFIRM button.
                        popButtons[popButtons.IndexOf(popButtons.First(x => x.Text == "RENAME"))].OnClick = async () =>
                        {
                            var inputLayout = new StackLayout() { Orientation = StackOrientation.Vertical };
                            inputLayout.Padding = 20;
                            var tf = new TextField();
                            tf.Build("");

                            var btn = new CustomButton();
                            btn.BackgroundColor = Theme.HLMRed;
                            btn.TextColor = Color.White;
                            btn.Text = "CONFIRM";
                            btn.OnClick = async () =>
                            {
                                // Blank input marks the field as required and keeps the popup
                                // open.
                                if (string.IsNullOrEmpty(tf.Text) || string.IsNullOrWhiteSpace(tf.Text))
                                {
                                    tf.SetError(true);
                                    tf.SetErrorText("Required");
                                }
                                else
                                {
                                    // Slashes are removed from the new name, the list is rebuilt,
                                    // and every popup is closed, including both the input and the
                                    // menu.
                                    roster.Rename(tf.Text.Replace("/", ""));
                                    Constructor();

                                    PopupNavigation.Instance.PopAllAsync();
                                }
                            };
                            btn.Build();

                            inputLayout.Children.Add(tf);
                            inputLayout.Children.Add(btn);

                            var input = new Alert(inputLayout);
                            input.SetDismissable(true);

                            PopupNavigation.Instance.PushAsync(input);
                        };
                        cnt++;

                        // Asks for confirmation in a second popup; NO pops only that popup, which
                        // returns to the menu.
                        popButtons[popButtons.IndexOf(popButtons.First(x => x.Text == "DELETE"))].OnClick = async () =>
                        {
                            var deletePop = BLM21.Control.LayoutFactory.GetButtons(new List<string> { "YES", "NO" }, new List<bool> { false, true });
                            deletePop[0].OnClick = async () =>
                            {
                                // Deleting the active roster first makes the first other roster in
                                // Controller.Rosters active. If there is no other roster, First
                                // throws before anything is deleted.
                                if (SportLeague.Instance.ActiveRoster == roster)
                                {
                                    SportLeague.Instance.ActiveRoster = Controller.Rosters.First(x => x != roster);
                                    SportLeague.Instance.ActiveRoster.SetActive(true);
                                }

                                // Storage is removed, then the list entry, and then the table is
                                // rebuilt so row indexes match the shortened list.
                                roster.Delete();
                                Controller.Rosters.Remove(roster);

                                Constructor();
                                await PopupNavigation.Instance.PopAllAsync();
                            };
                            deletePop[1].OnClick = async () =>
                            {
                                await PopupNavigation.Instance.PopAsync();
                            };

                            PopupNavigation.Instance.PushAsync(new Notifications.Alert(null, "Are you sure?", "", deletePop, noSign: true, noNavBar: true));
                        };
                        cnt++;

                        // Offers two sharing routes plus cancel. The first button is DEVICE on
                        // every platform except iOS, where it is EMAIL.
                        popButtons[popButtons.IndexOf(popButtons.First(x => x.Text == "EXPORT"))].OnClick = async () =>
                        {
                            bool onDevice = Device.RuntimePlatform != "iOS";
                            var buttons = BLM21.Control.LayoutFactory.GetButtons(new List<string> { onDevice ? "DEVICE" : "EMAIL", "COMMUNITY", "CANCEL" }, new List<bool> { false, false, true });
                            buttons[0].OnClick = async () =>
                            {
                                if (onDevice)
                                {
                                    var downloadFolder = DependencyService.Get<IHLM>().GetDownloadFolderPath();

                                    // An empty path produces a warning asking the user to retry,
                                    // and nothing is exported.
                                    if (downloadFolder == "")
                                    {
                                        Controller.Notification("Requiring permission, try again", NotificationType.Warning);
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // The file name is "roster" followed by year, month,
                                            // day, hour, minute and second without zero padding,
                                            // so month 3 contributes "3" rather than "03".
                                            roster.Duplicate(downloadFolder, "roster" + DateTime.Now.Date.Year.ToString() + DateTime.Now.Date.Month.ToString() +
                                                                                     DateTime.Now.Date.Day.ToString() + DateTime.Now.Hour.ToString() +
                                                                                     DateTime.Now.Minute.ToString() + DateTime.Now.Second.ToString());

                                            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync();

                                            Controller.Notification("Exported to download folder", NotificationType.Success);
                                        }
                                        catch
                                        {
                                            Controller.Notification("An error occured", NotificationType.Error);
                                        }
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        // The roster is copied into MyDocuments/inbox under the
                                        // name "roster" and then sent as an email attachment.
                                        roster.Duplicate(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/inbox", "roster");

                                        var message = new Xamarin.Essentials.EmailMessage();

                                        var file = Path.Combine(new string[] { Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/inbox/roster." + SportLeague.Instance.ROSTER_FILE_NAME });
                                        // File.Move throws if the destination exists, so any
                                        // earlier roster.zip is deleted first. The copy is then
                                        // renamed to the .zip extension and attached.
                                        if (File.Exists(file.Replace("." + SportLeague.Instance.ROSTER_FILE_NAME, ".zip")))
                                        {
                                            File.Delete(file.Replace("." + SportLeague.Instance.ROSTER_FILE_NAME, ".zip"));
                                        }
                                        File.Move(file, file.Replace("." + SportLeague.Instance.ROSTER_FILE_NAME, ".zip"));

                                        // Email attachments in Xamarin.Essentials sit behind this
                                        // experimental flag, which must be enabled before an
                                        // attachment is added.
                                        Xamarin.Essentials.ExperimentalFeatures.Enable(Xamarin.Essentials.ExperimentalFeatures.EmailAttachments);
                                        message.Attachments.Add(new Xamarin.Essentials.EmailAttachment(file.Replace("." + SportLeague.Instance.ROSTER_FILE_NAME, ".zip")));

                                        await Xamarin.Essentials.Email.ComposeAsync(message).ContinueWith(t =>
                                        {
                                            File.Delete(file);
                                        });
                                    }
                                    catch
                                    {
                                        Controller.Notification("An error occured", NotificationType.Error);
                                    }

                                }


                            };
                            buttons[1].OnClick = async () =>
                            {
                                // Publishing needs a connection and a logged-in user. A login is
                                // attempted if needed, and sharing proceeds only if it succeeds.
                                if (CrossConnectivity.Current.IsConnected)
                                {
                                    if (Controller.UserConfig.LoggedIn == false)
                                        await Controller.Login();

                                    if (Controller.UserConfig.LoggedIn == true)
                                    {
                                        // Uses the same inbox copy as the email route. The form
                                        // receives its path and the current name, and its callback
                                        // renames the local roster to the name chosen there.
                                        roster.Duplicate(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/inbox", "roster");

                                        var text = "Roster";
                                        var file = Path.Combine(new string[] { Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/inbox/roster." + SportLeague.Instance.ROSTER_FILE_NAME });
                                        var oldName = roster.Name;
                                        LayoutFactory.RosterSharingForm(text, file, oldName, (newName) =>
                                        {
                                            roster.Rename(newName);
                                        });
                                    }
                                }
                                else
                                {
                                    Controller.Notification("No internet connection", NotificationType.Error);
                                }
                            };
                            buttons[2].OnClick = () =>
                            {
                                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                            };

                            PopupNavigation.Instance.PushAsync(new Notifications.Alert(null, "Share method", "Community makes it available to everyone", buttons, noSign: true, noNavBar: true));
                        };
                    }



                    // Available in every menu. The copy takes the original's name with " - Copy"
                    // appended, goes to the end of the list and appears after a rebuild.
                    popButtons[popButtons.IndexOf(popButtons.First(x => x.Text == "DUPLICATE"))].OnClick = async () =>
                    {
                        var replica = roster.Duplicate(roster.Name + " - Copy");
                        Controller.Rosters.Add(replica);
                        Constructor();

                        await PopupNavigation.Instance.PopAsync();
                    };

                    // The last button is always CANCEL, whatever was removed above.
                    popButtons[popButtons.Count - 1].OnClick = async () =>
                    {
                        await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                    };

                    await PopupNavigation.Instance.PushAsync(new Notifications.Alert(null, "What would you like to do?", "", popButtons, noSign: true, noNavBar: true));
                }
                else
                {
                    Controller.Notification("An error occured. Reload the page", NotificationType.Error);
                }
            }
        }

        /// <summary>
        /// Applies the theme colors to the page background and the import button.
        /// </summary>
        public override void SetColors()
        {
            stk.BackgroundColor = Theme.ContentColor;
            btnImport.BackgroundColor = Theme.HLMRed;
        }

        public override void SetText()
        {
            Title = "Rosters";
            Controller.SetTitle(Title);
        }

        /// <summary>
        /// The page adds no images, gestures or toolbar items, so these overrides stay empty.
        /// </summary>
        public override void SetImages()
        {
        }

        public override void SetGestures()
        {
        }

        public override void SetToolbar()
        {
        }
    }
}
