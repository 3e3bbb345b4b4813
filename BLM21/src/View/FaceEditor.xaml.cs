/*
 * Lists the custom players of one chosen roster group (free agents, generated prospects or a team)
 * with a face thumbnail each, and lets the user add, replace or delete that face image. The
 * constructor fills the team picker and picks a starting team, then Build draws one row per player
 * from TeamId. The picker's selection is turned back into a TeamId, and Build runs again. Picking
 * a photo goes through SelectImage, which stores the target row in the Last* properties so the iOS
 * path or the later Android callback can write the file and update that row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using BLM21.Control;
using BLM21.Notifications;
using BLM21.Renderer;
using BLM21.Visual;
using FFImageLoading.Cache;
using FFImageLoading.Forms;
using LegacyCore.Model;
using PCLStorage;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FaceEditor : HLMPage
    {
        /// <summary>
        /// The Last* properties hold the row that SelectImage was last called for; the Android
        /// result callback has no other way to know which player and controls to update, so a
        /// second pick before the result arrives redirects it.
        /// </summary>
        private CachedImage LastImage { get; set; }
        private StackLayout LastPlus { get; set; }
        private Athlete LastPlayer { get; set; }
        private int TeamId { get; set; }
        
        /// <summary>
        /// The picker list has two fixed entries, Free Agent and Prospects, followed by the teams
        /// sorted by city name. Picker_Unfocused relies on this exact order to map an index back to
        /// a team.
        /// </summary>
        public FaceEditor(bool isFromGame= false) : base(false)
        {
            InitializeComponent();
            Render();
            var list = new List<string>();
            list.Add("Free Agent");
            list.Add("Prospects");
            foreach (var t in SportLeague.Instance.TeamList.OrderBy(x => x.CityName)) {
                list.Add(t.CityName + " (" + t.ShortCity + ")");
            }
            picker.ItemsSource = list;
            // If the page is not opened from a game, it starts on the alphabetically first team,
            // not on free agents.
            var ufaTeam = SportLeague.Instance.TeamList.OrderBy(x => x.CityName).First();
            if (isFromGame)
            {
                SetTeam(UserTeam.Id, UserTeam.CityName);
            }
            else
            {
                SetTeam(ufaTeam.Id, ufaTeam.CityName);
            }
            Build();
        }

        /// <summary>
        /// Clears the game-controller navigation rows and makes the team button the active control.
        /// </summary>
        private void SetGameController()
        {
            GameControllerArray.ClearRows();
            GameControllerArray.SetActive(btnTeam);
        }
        
        void SetTeam(int id, string name)
        {
            TeamId = id;
            btnTeam.Text = name;
        }

        /// <summary>
        /// Rebuilds the whole player list for the current TeamId. It is called at startup, after a
        /// team change, and as the callback handed to CreatePlayer.
        /// </summary>
        private void Build()
        {
            stkFace.Children.Clear();
            var team = SportLeague.Instance.GetTeam(TeamId);
            List<Athlete> listAthletes = null;
            // There are three sources. Free agents are filtered by the UFA team id, id 150 returns
            // the generated rookie list, and any other id filters custom players by team.
            if (TeamId == SportLeague.Instance.UFA_TEAM_ID)
            {
                listAthletes = SportLeague.Instance.GetCustomPlayerList().Where(x=>x.TeamId== SportLeague.Instance.UFA_TEAM_ID).ToList();
            }
            else if (TeamId == 150)
            {
                listAthletes = SportLeague.Instance.GetCustomGeneratedRookieList().OrderBy(x => x.LastName).ToList<Athlete>();
            }
            else
            {
                listAthletes = SportLeague.Instance.GetCustomPlayerList().Where(x=>x.TeamId==TeamId).ToList<Athlete>();
            }
            foreach (var p in listAthletes.OrderBy(x => x.LastName))
            {
                // The face is shown only when FacePath is non-empty and the file at GetFace
                // exists. Otherwise the "+" placeholder is shown instead.
                var showFull = !(p.FacePath == "" || !File.Exists(SportLeague.Instance.ActiveRoster.GetFace(p.Id)));
                var stk = new StackLayout
                {
                    BackgroundColor = Theme.ItemColor,
                    Padding = 10,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal
                };
                //player name
                var lblPlayer = new Label
                {
                    Text = p.FullName + " (" + p.Id + ")",
                    TextColor = Theme.MainTextColor,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 15,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                
                // This local shadows the page's stkFace field; the row is added to the page list
                // through this.stkFace below.
                var stkFace = new StackLayout {HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.FillAndExpand};
                var stkFace3 = stkFace;
                StackLayout imgStackPlus;
                CachedImage img;
                // The placeholder and the image share one 40x40 slot, and exactly one of them is
                // visible at a time. The tap handler uses that visibility to decide what to do.
                stkFace3.Children.Add(imgStackPlus = new StackLayout
                {
                    HeightRequest = 40,
                    WidthRequest = 40,
                    BackgroundColor = Theme.DrawerSelectedColor,
                    VerticalOptions = LayoutOptions.Center,
                });
                imgStackPlus.Children.Add(new Label
                {
                    Text = "+",
                    TextColor = Theme.LightTextColor,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 30,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                });
                stkFace3.Children.Add(img = new CachedImage
                {
                    HeightRequest = 40,
                    WidthRequest = 40,
                    Aspect = Aspect.AspectFit,
                    VerticalOptions = LayoutOptions.Center,
                    CacheType = CacheType.All,
                    Source = SportLeague.Instance.ActiveRoster.GetFace(p.Id)
                });
                img.IsVisible = showFull;
                imgStackPlus.IsVisible = !showFull;

                var stkButton = new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.End };
                var btnFull = new CustomButton
                {
                    BackgroundColor = Theme.HLMRed,
                    TextColor = Color.White,
                    Text = "FULL EDIT",
                    VerticalOptions = LayoutOptions.Center,
                };
                btnFull.OnClick = () =>
                {
                    // Passes Build as the callback, so CreatePlayer can trigger a rebuild of this
                    // list.
                    Controller.Push(new CreatePlayer(p, Build, false), false);
                };
                stkButton.Children.Add(btnFull);
                
                stk.Children.Add(stkFace);
                stk.Children.Add(lblPlayer);
                stk.Children.Add(stkButton);
                this.stkFace.Children.Add(stk);

                var TapGestureRecognizer = new TapGestureRecognizer();
                TapGestureRecognizer.Tapped += async (sender, e) =>
                {
                    var listButtons = LayoutFactory.GetButtons(new List<string>
                    {
                        "EDIT",
                        "DELETE",
                        "CANCEL"
                    }, new List<bool>
                    {
                        false,
                        false,
                        true
                    });
                    // EDIT closes the popup before starting the pick, so the picker is not opened
                    // underneath the alert.
                    listButtons[0].OnClick = async () =>
                    {
                        await PopupNavigation.Instance.PopAsync(true);
                        SelectImage(p, img, imgStackPlus);
                    };
                    listButtons[1].OnClick = async () =>
                    {
                        // The path is read before FacePath is cleared, so the file can still be
                        // found and deleted after the row has been switched to the placeholder.
                        var path = SportLeague.Instance.ActiveRoster.GetFace(p.Id);
                        p.FacePath = "";
                        img.IsVisible = false;
                        imgStackPlus.IsVisible = true;
                        img.Source = "";
                        // PCLStorage looks up the file, and deletion is skipped when no file is
                        // returned for the path.
                        var imgFile = await PCLStorage.FileSystem.Current.GetFileFromPathAsync(path, new CancellationToken());
                        if (imgFile != null)
                        {
                            await imgFile.DeleteAsync();
                        }
                        await PopupNavigation.Instance.PopAsync(true);
                    };
                    listButtons[2].OnClick = async () =>
                    {
                        await PopupNavigation.Instance.PopAsync(true);
                    };
                    //if picture is empty
                    if (imgStackPlus.IsVisible)
                    {
                        //Keep the scroll position while picking
                        double ScrollX = svFace.ScrollX;
                        // SelectImage is async void, so this scroll restore runs as soon as
                        // SelectImage yields, not after a photo has been chosen.
                        double ScrollY = svFace.ScrollY;
                        SelectImage(p, img, imgStackPlus);
                        await svFace.ScrollToAsync(ScrollX, ScrollY, false);
                    }
                    else
                    {
                        // A row that already has a face asks first, offering edit, delete or
                        // cancel; only an empty row goes straight to picking.
                        await PopupNavigation.Instance.PushAsync(new Alert(null, "Face", "What would you like to do?", listButtons), true);
                    }
                };
                stkFace.GestureRecognizers.Add(TapGestureRecognizer);
            }
        }
        
        public override void SetColors()
        {
            btnTeam.BackgroundColor = Theme.HLMRed;
            btnTeam.TextColor = Color.White;
            xLayout.BackgroundColor = Theme.ContentColor;
        }

        private void SetTitle()
        {
            Title = "Face Editor";
            Controller.SetTitle(Title);
        }

        public override void SetImages()
        {
        }

        public override void SetGestures()
        {
            // The team button only focuses the hidden picker; the choice is applied when the
            // picker loses focus.
            btnTeam.OnClick = () =>
            {
                BtnCreate_Clicked();
            };
            picker.Unfocused += Picker_Unfocused;
        }

        private void BtnCreate_Clicked()
        {
            picker.Focus();
        }

        private async void Picker_Unfocused(object sender, FocusEventArgs e)
        {
            // Closing the picker with nothing selected changes nothing. Otherwise a waiting popup
            // covers the rebuild and is removed after Build finishes.
            if (picker.SelectedItem != null)
            {
                await PopupNavigation.Instance.PushAsync(new WaitingNotification(""), true);
                var listTeams = SportLeague.Instance.TeamList.OrderBy(x => x.CityName).ToList();
                var index = picker.SelectedIndex;
                // Indexes 0 and 1 are the fixed entries, which map to the UFA team id and 150. Any
                // higher index is shifted by two into the same city-sorted list used by the
                // constructor. For example, index 3 gives listTeams[1], the second team
                // alphabetically.
                if (index <= 1)
                {
                    // For the fixed entries, the button shows the picker text, while a team shows
                    // only its city name.
                    SetTeam(picker.SelectedIndex == 0 ? SportLeague.Instance.UFA_TEAM_ID : 150, picker.SelectedItem.ToString());
                }
                else
                {
                    index -= 2;
                    LegacyTeam teamObj = listTeams[index];
                    SetTeam(teamObj.Id, teamObj.CityName);
                }

                Build();
                await PopupNavigation.Instance.PopAsync(true);
            }
        }

        public override void SetToolbar()
        {
        }

        /// <summary>
        /// The only localisable text here is the title, which is set on the page and passed to the
        /// shared Controller.
        /// </summary>
        public override void SetText()
        {
            SetTitle();
        }
        
        protected override void OnAppearing()
        {
            base.OnAppearing();

        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private async void SelectImage(Athlete player, CachedImage img, StackLayout plus)
        {
            LastImage = img;
            LastPlus = plus;
            LastPlayer = player;
            // The iOS path picks and saves the photo inline. The Android path starts a native
            // picker and finishes in OnAndrdoidImagePickerResult.
            if (Device.RuntimePlatform == "iOS")
            {
                await CrossMedia.Current.Initialize();
                // The photo is requested scaled to at most 150 pixels on its longer side. A
                // cancelled pick returns null, and nothing changes.
                var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {
                    MaxWidthHeight = 150,
                    PhotoSize = PhotoSize.MaxWidthHeight
                });
                if (file != null)
                {
                    Stream stream = file.GetStream();
                    try
                    {
                        byte[] image;
                        using (MemoryStream ms = new MemoryStream())
                        {
                            stream.CopyTo(ms);
                            image = ms.ToArray();
                        }
                        // Faces are stored as the roster's faces folder plus the player id plus
                        // ".png", so each player has one file that a new pick replaces.
                        var newPath = SportLeague.Instance.ActiveRoster.GetFaces() + LastPlayer.Id + ".png";
                        // The old file is deleted first because FileMode.OpenOrCreate does not
                        // truncate, so a smaller new image would otherwise leave trailing bytes of
                        // the old one.
                        if (File.Exists(newPath))
                        {
                            File.Delete(newPath);
                        }

                        using (FileStream fileWriter = new FileStream(newPath, FileMode.OpenOrCreate))
                        {
                            fileWriter.Write(image, 0, image.Length);
                        }
                        LastImage.IsVisible = true;
                        LastPlus.IsVisible = false;
                        LastImage.Source = newPath;
                        // FacePath is refreshed through GetFace with the extra true argument,
                        // rather than set to newPath directly.
                        LastPlayer.FacePath = SportLeague.Instance.ActiveRoster.GetFace(player.Id, true);
                    }
                    catch(Exception ex)
                    {
                        // Any failure while copying or writing shows an error notification, and
                        // the row keeps its previous state.
                        await PopupNavigation.Instance.PushAsync(new Notification("An error occured", Enumerable.NotificationType.Error), true);
                    }
                }
            }
            else if (Device.RuntimePlatform == "Android")
            {
                // The result callback is stored on the shared Controller before the native picker
                // is launched, so the picker's result is routed back to this page.
                BLM21.Control.Controller.OnImagePickerResult = OnAndrdoidImagePickerResult;
                DependencyService.Get<IHLM>().LoadImage(2000);
            }
        }

        private void OnAndrdoidImagePickerResult(string path)
        {

            // File.Move fails when the destination already exists, so any previous face file for
            // this player is removed first.
            var newPath = SportLeague.Instance.ActiveRoster.GetFaces() + LastPlayer.Id + ".png";
            if (File.Exists(newPath))
            {
                File.Delete(newPath);
            }
            File.Move(path, newPath);
            // Setting the source to null before assigning the new path makes the control see a
            // change even when the path string is the same as before, so the new image is
            // reloaded.
            LastImage.Source = null;
            LastImage.Source = newPath;
            LastImage.IsVisible = true;
            LastPlus.IsVisible = false;
            LastPlayer.FacePath = SportLeague.Instance.ActiveRoster.GetFace(LastPlayer.Id, true);
        }
    }
}
