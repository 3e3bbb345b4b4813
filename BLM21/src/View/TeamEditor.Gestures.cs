/*
 * Wires the team editor's controls: the team and jersey color pickers, the jersey model arrows,
 * the reset link, the logo picker and the retired-number dialog. Each jersey color handler stores
 * the picked color in a page field, writes its RGB form into the shared Jersey object, then calls
 * UpdateJersey, which rebuilds the preview and refreshes the retired numbers. Logo picking depends
 * on the platform. On iOS the photo is written to pending.png in the roster's logo folder. On
 * Android a callback later receives a path. OnDisappearing deletes any pending.png still on disk.
 */
using FFImageLoading.Forms;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Notifications;
using BLM21.Renderer;
using BLM21.Visual;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using Plugin.Media.Abstractions;
using Plugin.Media;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using LegacyCore.Model;

namespace BLM21.View
{
    public partial class TeamEditor : HLMPage
    {
        public override void SetGestures()
        {
            // The three team color pickers only store the picked value. Unlike the jersey pickers,
            // they don't touch Jersey or redraw the preview.
            framePrimaryColor.OnColorPicked = (color) =>
            {
                PrimaryColor = color;
            };
            frameSecondaryColor.OnColorPicked = (color) =>
            {
                SecondaryColor = color;
            };
            frameComplementaryColor.OnColorPicked = (color) =>
            {
                ComplementaryColor = color;
            };
            // Copies the team colors into the three jersey slots. It sets the page fields, the
            // picker frames and the Jersey arrays, then redraws. UpdateJersey keeps Jersey.Model
            // equal to JerseyModel, so passing Jersey.Model keeps the current model.
            btnCopyTeam.Tapped = () =>
            {
                JerseyColorOne = PrimaryColor;
                JerseyColorTwo = SecondaryColor;
                JerseyColorThree = ComplementaryColor;
                frameJerseyColorOne.SetColor(JerseyColorOne, false);
                frameJerseyColorTwo.SetColor(JerseyColorTwo, false);
                frameJerseyColorThree.SetColor(JerseyColorThree, false);
                Jersey.ColorOne = ColorToIntArray(JerseyColorOne);
                Jersey.ColorTwo = ColorToIntArray(JerseyColorTwo);
                Jersey.ColorThree = ColorToIntArray(JerseyColorThree);
                UpdateJersey(Jersey.Model);
            };

            // Each jersey picker follows the same steps: field, RGB array on Jersey, then a redraw
            // with the current model.
            frameJerseyColorOne.OnColorPicked = (color) =>
            {
                JerseyColorOne = color;
                Jersey.ColorOne = ColorToIntArray(JerseyColorOne);
                UpdateJersey(JerseyModel);
            };
            frameJerseyColorTwo.OnColorPicked = (color) =>
            {
                JerseyColorTwo = color;
                Jersey.ColorTwo = ColorToIntArray(JerseyColorTwo);
                UpdateJersey(JerseyModel);
            };
            frameJerseyColorThree.OnColorPicked = (color) =>
            {
                JerseyColorThree = color;
                Jersey.ColorThree = ColorToIntArray(JerseyColorThree);
                UpdateJersey(JerseyModel);
            };
            frameJerseyColorName.OnColorPicked = (color) =>
            {
                JerseyColorName = color;
                Jersey.NameColor = ColorToIntArray(JerseyColorName);
                UpdateJersey(JerseyModel);
            };
            // The stroke color is written here even if its alpha is 0. In that case UpdateJersey
            // sets HasNameStroke to false and doesn't rewrite NameStrokeColor. ColorToIntArray
            // drops alpha, so only the Has flag records that the stroke is off.
            frameJerseyColorNameStroke.OnColorPicked = (color) =>
            {
                JerseyNameStroke = color;
                Jersey.NameStrokeColor = ColorToIntArray(JerseyNameStroke);
                UpdateJersey(JerseyModel);
            };
            frameJerseyColorNumber.OnColorPicked = (color) =>
            {
                JerseyColorNumber = color;
                Jersey.NumberColor = ColorToIntArray(JerseyColorNumber);
                UpdateJersey(JerseyModel);
            };
            frameJerseyColorNumberStroke.OnColorPicked = (color) =>
            {
                JerseyNumberStroke = color;
                Jersey.NumberStrokeColor = ColorToIntArray(JerseyNumberStroke);
                UpdateJersey(JerseyModel);
            };

            // Reset deletes the team with this Id from the active roster and then calls
            // Constructor.
            TapGestureRecognizer defaultTapGesture = new TapGestureRecognizer();
            defaultTapGesture.Tapped += (sender, e) =>
            {
                SportLeague.Instance.ActiveRoster.DeleteTeam(Team.Id);
                Constructor();
            };
            lblReset.GestureRecognizers.Add(defaultTapGesture);
            TapGestureRecognizer ImageTapGesture = new TapGestureRecognizer();
            ImageTapGesture.Tapped += (sender, e) =>
            {
                ImageClick();
            };
            stkImageSelector.GestureRecognizers.Add(ImageTapGesture);
            // The model arrows wrap around. Pressing left at model 1 jumps to MAX_JERSEY_MODEL,
            // and pressing right at MAX_JERSEY_MODEL goes back to 1.
            btnJerseyLeft.OnClick = () =>
            {
                JerseyModel--;
                if (JerseyModel < 1)
                {
                    JerseyModel = MAX_JERSEY_MODEL;
                }
                UpdateJersey(JerseyModel);
            };
            btnJerseyRight.OnClick = () =>
            {
                JerseyModel++;
                if (JerseyModel > MAX_JERSEY_MODEL)
                {
                    JerseyModel = 1;
                }
                UpdateJersey(JerseyModel);
            };
            btnAddRetired.OnClick = () =>
            {
                // The dialog opens only while the list is below MAX_RETIRED_NUMBERS. Otherwise an
                // error notification is shown.
                if (numbers.Count < SportLeague.Instance.MAX_RETIRED_NUMBERS)
                {
                    StackLayout stk = new StackLayout()
                    {
                        Orientation = StackOrientation.Vertical,
                        Padding = 20,
                        BackgroundColor = Controller.Theme.ItemColor
                    };
                    Label lbl = new Label
                    {
                        FontAttributes = FontAttributes.Bold,
                        FontSize = 18,
                        Text = "New Retired Number",
                        TextColor = Controller.Theme.MainTextColor
                    };
                    TextField tf = new TextField();
                    tf.Build("Name");

                    // Nums collects every number from 1 to 99 that no retired entry uses yet.
                    // FirstNum is the lowest of them and becomes the preselected item. Example: if
                    // 1 and 2 are retired, the list starts at "3" and FirstNum is 3. If all 99 are
                    // taken, Nums is empty and FirstNum stays 0, so the selection is set to "0".
                    List<string> Nums = new List<string>();
                    int FirstNum = 0;

                    for (int i = 1; i < 100; i++)
                    {
                        if (numbers.Count(x => x.Number == i) == 0)
                        {
                            Nums.Add(i.ToString());
                            if (FirstNum == 0)
                            {
                                FirstNum = i;
                            }
                        }
                    }

                    DropDown dropDown = new DropDown();
                    dropDown.ItemsSource = Nums;
                    dropDown.Title = "Number";
                    dropDown.Build();
                    dropDown.SelectedItem = FirstNum.ToString();

                    CustomButton btn = new CustomButton
                    {
                        BackgroundColor = Theme.HLMRed,
                        TextColor = Color.White,
                        Text = "ADD",
                        OnClick = () =>
                        {
                            // An empty name keeps the dialog open and shows an error. Otherwise
                            // the popup closes, semicolons in the name become commas, and the
                            // selected string is converted to an int. The new entry is appended
                            // and the list is redrawn.
                            if (string.IsNullOrEmpty(tf.Text))
                            {
                                Controller.Notification("Enter a name", NotificationType.Error);
                                return;
                            }
                            PopupNavigation.Instance.PopAsync();
                            LegacyRetiredNumber num = new LegacyRetiredNumber(tf.Text.Replace(";", ","), -1, Convert.ToInt32(dropDown.SelectedItem));
                            numbers.Add(num);
                            SetRetiredNumbers();
                        }
                    };
                    btn.Build();
                    stk.Children.Add(lbl);
                    stk.Children.Add(tf);
                    stk.Children.Add(dropDown);
                    stk.Children.Add(btn);
                    // The form is wrapped in a dismissable Alert and pushed as a popup. The ADD
                    // button pops it again.
                    Alert alert = new Alert(stk);
                    alert.SetDismissable(true);
                    PopupNavigation.Instance.PushAsync(alert);
                }
                else
                {
                    Controller.Notification("You already have 50 retired numbers", NotificationType.Error);
                }
            };
        }
        /// <summary>
        /// Assigns the click action for one logo choice in the popup. A path with no '/' means the
        /// default logo: LogoPath is cleared and the image comes from Controller.GetTeamLogo. Any
        /// other path is only shown in teamLogo, and LogoPath is left unchanged. For example,
        /// "default" resets the logo, while "logos/a.png" is displayed. The popup is closed in both
        /// cases.
        /// </summary>
        void InGameLogoSelection(CustomImage img, string path)
        {
            img.OnClick = () =>
            {
                if (path.Split('/').Length == 1)
                {
                    LogoPath = "";
                    teamLogo.Source = Controller.GetTeamLogo(Team, ImageSize.Medium, true);
                }
                else
                {
                    teamLogo.Source = path;
                }
                PopupNavigation.Instance.PopAsync();
            };
        }
        public override void SetToolbar()
        {

        }
        /// <summary>
        /// Removes the pending.png that the iOS branch of SelectImage writes, if it exists.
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
        /// The iOS branch opens the photo picker with the size capped at 75 by MaxWidthHeight. A
        /// null file (nothing picked) leaves everything unchanged. The Android branch only starts
        /// the pick. Its result arrives later through OnAndrdoidImagePickerResult. Any other
        /// platform does nothing.
        /// </summary>
        async void SelectImage()
        {
            byte[] _newpic = null;
            Stream stream = null;
            if (Device.RuntimePlatform == "iOS")
            {
                await CrossMedia.Current.Initialize();

                MediaFile file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {
                    PhotoSize = PhotoSize.MaxWidthHeight,
                    MaxWidthHeight = 75
                });

                if (file != null)
                {
                    // The photo is copied into a byte array and written to pending.png. On success
                    // the logo path and preview are updated, the plus placeholder is hidden and
                    // IsLogoUpdated is set. Any exception during the copy or write shows an error
                    // notification, and the logo state stays as it was.
                    stream = file.GetStream();
                    try
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            stream.CopyTo(ms);
                            _newpic = ms.ToArray();
                        }
                        string pendingLogoPath = SportLeague.Instance.ActiveRoster.GetLogos() + "pending.png";
                        using (var fs = new FileStream(pendingLogoPath, FileMode.OpenOrCreate))
                        {
                            fs.Write(_newpic, 0, _newpic.Length);
                        }
                        LogoPath = pendingLogoPath;
                        teamLogo.IsVisible = true;
                        stkImagePlus.IsVisible = false;
                        IsLogoUpdated = true;
                        teamLogo.Source = LogoPath;
                    }
                    catch (Exception)
                    {
                        await PopupNavigation.Instance.PushAsync(new Notification("An error occured", NotificationType.Error));
                    }
                }
            }
            else if (Device.RuntimePlatform == "Android")
            {
                // The callback is registered on Controller before LoadImage is called, so it is in
                // place when the platform picker reports back.
                Controller.OnImagePickerResult = OnAndrdoidImagePickerResult;
                DependencyService.Get<IHLM>().LoadImage(1000);
            }
        }
        /// <summary>
        /// Applies the picked Android path the same way the iOS branch does. It also sets
        /// HasCustomLogo, which the iOS branch does not set.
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
        /// <summary>
        /// Keeps JerseyModel, Jersey.Model and the label in step. It then re-derives the name and
        /// number colors from the page fields. A stroke counts as present only when its alpha is
        /// nonzero, and only then is its color rewritten. Next it replaces the preview with a new
        /// JerseyItem built from Jersey and refreshes the retired numbers.
        /// </summary>
        void UpdateJersey(int model)
        {
            JerseyModel = model;
            lblJersey.Text = "Model " + model.ToString();
            Jersey.Model = model;
            Jersey.NameColor = ColorToIntArray(JerseyColorName);
            Jersey.NumberColor = ColorToIntArray(JerseyColorNumber);
            Jersey.HasNameStroke = JerseyNameStroke.A != 0;
            Jersey.HasNumberStroke = JerseyNumberStroke.A != 0;
            if (Jersey.HasNameStroke)
            {
                Jersey.NameStrokeColor = ColorToIntArray(JerseyNameStroke);
            }

            if (Jersey.HasNumberStroke)
            {
                Jersey.NumberStrokeColor = ColorToIntArray(JerseyNumberStroke);
            }

            JerseyItem jersey = new JerseyItem(Jersey, SportLeague.Instance.APP_NAME, 21);
            stkJerseyHolder.Children.Clear();
            stkJerseyHolder.Children.Add(jersey);
            SetRetiredNumbers();
        }
        /// <summary>
        /// Xamarin color channels are doubles from 0 to 1. Each is scaled to 0–255 and truncated,
        /// so R = 0.5 gives 127. Alpha is dropped.
        /// </summary>
        int[] ColorToIntArray(Color c)
        {
            return new int[] { (int)(c.R * 255), (int)(c.G * 255), (int)(c.B * 255) };
        }
    }
}
