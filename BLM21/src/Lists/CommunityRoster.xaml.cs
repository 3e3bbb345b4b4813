/*
 * Shows the community rosters held in SportLeague.Instance.Rosters as a card list, and lets the
 * user download one into the local roster set. The constructor builds the cell template first and
 * then the list, because SetList assigns Template to the list view. The filter bottom sheet calls
 * OnApply with a filter index and a search string. GetList stores both values, rebuilds the
 * collection and replaces the list view's ItemsSource, and SetGameController rebuilds one
 * controller row per item. Tapping a card finds its roster by id and offers a download. The
 * download writes a zip under Documents/Rosters, extracts it into a folder named from the current
 * time and registers it as a new LegacyRoster on Controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LegacyCore.Model;
using BLM21.Control;
using BLM21.Notifications;
using BLM21.Renderer;
using BLM21.Visual;
using Rg.Plugins.Popup.Pages;
using FFImageLoading.Forms;
using System.IO;
using System.IO.Compression;
using BLM21.View;
using Rg.Plugins.Popup.Services;

namespace BLM21.Lists
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommunityRoster : HLMPage
    {
        /// <summary>
        /// Built once in the constructor and reused as the item template every time the list is
        /// replaced.
        /// </summary>
        DataTemplate Template { get; set; }
        /// <summary>
        /// Replaced by a new collection on each filter change rather than edited in place.
        /// </summary>
        ObservableCollection<CommunityRosterHolder> Items { get; set; }
        /// <summary>
        /// Created once by the parameterless SetList; GetList hands this reference to every holder
        /// it creates.
        /// </summary>
        CustomListView Listview { get; set; }
        BottomSheet Filter { get; set; }
        /// <summary>
        /// 0 shows all rosters, 1 only those with IsNew, 2 only those with IsVerified; any other
        /// value filters like 0.
        /// </summary>
        int SelectedFilter { get; set; }
        /// <summary>
        /// An empty string means no text filter; GetList overwrites it on every call.
        /// </summary>
        string Search { get; set; }

        public CommunityRoster() : base(true)
        {
            InitializeComponent();
            Render();
            // Must run before Constructor, since SetList copies Template into
            // Listview.ItemTemplate.
            Template = GetTemplate();
            Constructor();
        }

        void SetGameController()
        {
            // Rows are cleared first so that re-filtering does not stack old rows under the new
            // ones, giving one single-column row per visible roster.
            GameControllerArray.ClearRows();
            if (Items != null)
            {
                foreach (CommunityRosterHolder i in Items)
                {
                    GameControllerArray.AddRow(new List<Control.IGameController> { i });
                }
                GameControllerArray.SetActive(0, 0);
            }
        }

        void Constructor()
        {
            SelectedFilter = 0;
            Search = "";

            // The sheet receives the initial search and filter once; later choices come back only
            // through OnApply.
            Filter = new BottomSheet(LayoutFactory.GetCommunityRosterFilter(Search, SelectedFilter, OnApply));

            SetList();
        }

        void OnApply(object[] arr)
        {

            // arr[0] must be a boxed int and arr[1] a non-null string, or the casts and the search
            // check in GetList throw.
            int filter = (int)arr[0];
            string search = (string)arr[1];

            // GetList also writes filter and search back into SelectedFilter and Search, so the
            // page state follows the sheet.
            Items = GetList(search, filter);

            SetList(Items);
        }

        /// <summary>
        /// Swaps the list view's source for a new collection and then resyncs the game controller
        /// rows to it.
        /// </summary>
        void SetList(ObservableCollection<CommunityRosterHolder> list)
        {
            listContainer.IsVisible = true;

            Items = list;
            Listview.ItemTemplate = Template;
            Listview.ItemsSource = Items;
            SetGameController();
        }


        void SetList()
        {
            // The container is emptied so the fresh list view is its only child.
            listContainer.Children.Clear();
            // RecycleElement reuses cells across items, so cell content must come from bindings
            // rather than from values fixed at build time.
            Listview = new CustomListView(ListViewCachingStrategy.RecycleElement)
            {
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                Footer = "",
                HasUnevenRows = true
            };

            // Listview is assigned above before GetList runs, so each holder gets the new view;
            // the search always starts empty here.
            SetList(GetList("", SelectedFilter));

            // The view is attached only after its source and template are set.
            listContainer.Children.Add(Listview);
        }

        /// <summary>
        /// Takes a snapshot of the rosters, applies the filter index and then the search, and wraps
        /// each match in a holder in descending download order. For example, filter 2 with search
        /// "ab" keeps only verified rosters whose Author or Name contains "ab" using the
        /// case-sensitive ordinal match of string.Contains, and puts one with 120 downloads ahead
        /// of one with 50.
        /// </summary>
        ObservableCollection<CommunityRosterHolder> GetList(string search, int selectedFilter)
        {
            SelectedFilter = selectedFilter;
            Search = search;

            ObservableCollection<CommunityRosterHolder> items = new ObservableCollection<CommunityRosterHolder>();

            // ToList copies the source, so the later Where calls never change
            // SportLeague.Instance.Rosters.
            var list = SportLeague.Instance.Rosters.ToList();
            if (selectedFilter == 1) {
                list = list.Where(x => x.IsNew).ToList();
            } else if (selectedFilter == 2) {
                list = list.Where(x => x.IsVerified).ToList();
            }

            if (search != "") {
                list = list.Where(x => x.Author.Contains(search) || x.Name.Contains(search)).ToList();
            }

            foreach (LegacyRosterItem i in list.OrderByDescending(x => x.Downloads))
            {
                CommunityRosterHolder h = new CommunityRosterHolder(i);
                h.ListView = Listview;
                items.Add(h);
            }

            return items;
        }

        /// <summary>
        /// The list view calls the factory once per cell it creates; GetViewCell gets no item, so
        /// every label is bound to whichever holder the cell currently shows.
        /// </summary>
        public DataTemplate GetTemplate()
        {
            return new DataTemplate(() =>
            {
                var view = GetViewCell();
                return new View.CustomViewCell { View = view };
            });
        }

       public override void SetColors() 
        {
            layout.BackgroundColor = Theme.ContentColor;
        }

        public override void SetText()
        {
            Title = "Community Roster";
            // The title is passed to Controller as well as set on the page.
            Controller.SetTitle(Title);
        }

        public override void SetImages()
        {

        }

        public override void SetGestures()
        {

        }

        public override void SetToolbar()
        {
            InitToolbar();
            // The lambda reads Filter when the item is tapped, not when it is registered, so it
            // sees the sheet built in Constructor.
            AddToolbarItem("Filter", "icfilter.png", async () =>
            {
                await Controller.PushNotification(Filter);
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // OnAppearing runs each time the page becomes visible, so the disclaimer is shown
            // again on every return to this page and not just the first time.
            Controller.PushNotification(new Alert(null, "Disclaimer", "Community rosters are made by the community. You can upload your roster by going to the active roster section. " + SportLeague.Instance.APP_NAME + " is not affiliated with any third party.", new List<CustomButton>(), false, true));
        }

        #region methods

        /// <summary>
        /// Builds one card: a frame around a grid whose left column shows the download count and
        /// whose right column shows the name, description and a meta row. When o is null, the
        /// hidden id label is bound; otherwise it is fixed to o.Id. All other labels are bound in
        /// both cases.
        /// </summary>
        public StackLayout GetViewCell(CommunityRosterHolder o = null)
        {
            StackLayout layout = new StackLayout();
            Frame frame = new Frame
            {
                CornerRadius = 10,
                Padding = 0,
                Margin = new Thickness(0, 10),
                BorderColor = Theme.ItemColor,
            };
            Grid grid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Theme.ItemColor,
                Padding = 10
            };
            grid.ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition
                {
                    // Star widths of 1 and 4 give the download column a fifth of the card width
                    // and the details column the rest.
                    Width = new GridLength(1, GridUnitType.Star),
                },
                new ColumnDefinition
                {
                    Width = new GridLength(4, GridUnitType.Star),
                },
            };

            Label l0 = new Label();
            if (o == null)
            {
                // Binding keeps the id in step with the item under a recycled cell, which the tap
                // handler relies on.
                l0.SetBinding(Label.TextProperty, "Id");
            }
            else
            {
                l0.Text = o.Id;
            }
            // Hidden because it only carries the id that the tap handler looks up.
            l0.IsVisible = false;

            grid.Children.Add(l0);

            Label l1 = new Label
            {
                FontSize = 25,
                TextColor = Theme.MainTextColor,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
            };
            l1.SetBinding(Label.TextProperty, "DownloadsString");

            // Smaller caption on small devices: 9 instead of 10.
            Label l2 = new Label
            {
                FontSize = Controller.App.IsSmall ? 9 : 10,
                TextColor = Theme.LightTextColor,
                Text = "Downloads",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
            };

            StackLayout l3 = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Center,
                Spacing = 0
            };

            l3.Children.Add(l1);
            l3.Children.Add(l2);

            StackLayout l4 = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 10
            };

            StackLayout l5 = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Start,
                Spacing = 2
            };
            StackLayout l6 = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 4
            };

            Image new_verified = new Image
            {
                HeightRequest = 10,
                WidthRequest = 10,
                Aspect = Aspect.AspectFit,
                Source = "iccheckmark.png",
            };

            Label new_l = new Label
            {
                FontSize = 12,
                TextColor = Color.Red,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.Start,
                Text = "  New",
            };

            Label name_l = new Label
            {
                FontSize = 18,
                TextColor = Theme.MainTextColor,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.Start,
            };
            name_l.SetBinding(Label.TextProperty, "Name");

            Label desc_l = new Label
            {
                FontSize = 13,
                TextColor = Theme.LightTextColor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };
            desc_l.SetBinding(Label.TextProperty, "Description");

            Label meta_l = new Label
            {
                FontSize = 12,
                TextColor = Theme.LightTextColor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.End,
            };
            meta_l.SetBinding(Label.TextProperty, "Meta");

            // Vertical order of the details column: name row, description, then the meta row.
            l4.Children.Add(l6);
            l4.Children.Add(desc_l);
            l4.Children.Add(l5);

            // Meta row order: verified checkmark, meta text, then the red "New" tag.
            l5.Children.Add(new_verified);
            l5.Children.Add(meta_l);
            l5.Children.Add(new_l);

            l6.Children.Add(name_l);

            // The tag and the checkmark are shown or hidden by the holder's New and Verified
            // values.
            new_l.SetBinding(VisualElement.IsVisibleProperty, "New");
            new_verified.SetBinding(VisualElement.IsVisibleProperty, "Verified");

            grid.Children.Add(l3, 0, 0);
            grid.Children.Add(l4, 1, 0);

            frame.Content = grid;
            layout.Children.Add(frame);

            // The gesture sits on the frame, so a tap anywhere on the card opens the alert.
            var click = new TapGestureRecognizer();
            click.Tapped += (s, e) =>
            {
                // The hidden label's text is matched against FirestoreId; if no roster matches,
                // the user gets an error and no alert is shown.
                LegacyRosterItem ri = SportLeague.Instance.Rosters.FirstOrDefault(x => x.FirestoreId == l0.Text);

                if (ri == null) {
                    Controller.Notification("An error occured", Enumerable.NotificationType.Error);
                    return;
                }
                
                var buttons = LayoutFactory.GetButtons(new List<string> { "DOWNLOAD", "CANCEL" }, new List<bool> { false, true });
                buttons[0].OnClick = async () =>
                {
                    // The choice popup is closed before the download alert takes over.
                    await PopupNavigation.Instance.PopAsync(true);

                    string imgpath = ri.URL;
                    // Every download goes to this same fixed zip path.
                    string zippath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + "/Rosters/import.zip");;
                    float size = ri.Size;
                    RosterMenu.SetDownloadAlert(imgpath, zippath, size, async() =>
                    {
                        // The download count is updated before extraction, so it is counted even
                        // if the steps below fail.
                        await DependencyService.Get<IHLM>().UpdateDownloadCount("roster", ri.FirestoreId);
                        // The folder name uses unpadded date parts. For example, day 5, month 3,
                        // hour 14, minute 7 and second 9 give roster5_3_Y_14_7_9, where Y is the
                        // year.
                        string name = "roster" + DateTime.Now.Day.ToString() + "_" + DateTime.Now.Month.ToString() + "_" + DateTime.Now.Year.ToString() + "_" + DateTime.Now.Hour.ToString() + "_" + DateTime.Now.Minute.ToString() + "_" + DateTime.Now.Second.ToString();
                        try
                        {
                            //  DELETE OLD FILES
                            if (Directory.Exists(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + "/Rosters/import/")))
                            {
                                // A leftover import folder is removed first so that its files
                                // cannot make extraction fail on existing entries.
                                Directory.Delete(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + "/Rosters/import/"), true);
                            }

                            //  EXTRACT ZIP
                            ZipFile.ExtractToDirectory(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + "/Rosters/import.zip"), Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + "/Rosters/import/"));
                            // The zip is removed once its contents are extracted.
                            File.Delete(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + "/Rosters/import.zip"));
                            
                            // Removes a _MACOSX folder directly under Rosters if one exists.
                            if (Directory.Exists(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + "/Rosters/_MACOSX"))
                            {
                                Directory.Delete(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + "/Rosters/_MACOSX", true);
                            }

                            //  ITEMS TO DEVICE
                            Directory.Move(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + "/Rosters/import/"), Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + "/Rosters/" + name));
                            // The roster is loaded from its final folder after the move, added to
                            // the controller's rosters, and the page is then popped.
                            LegacyRoster lr = new LegacyRoster(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + "/Rosters/" + name));
                            Controller.Rosters.Add(lr);
                            Controller.Pop();

                            Controller.Notification("Download Succesful", Enumerable.NotificationType.Success);
                        }
                        catch (Exception)
                        {
                            // Best-effort cleanup of the zip and the partial import; its own
                            // failures are swallowed so the user still gets the error notice.
                            try
                            {
                                if (File.Exists(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + "/Rosters/import.zip")))
                                {
                                    File.Delete(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + "/Rosters/import.zip"));
                                }

                                if (Directory.Exists(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + "/Rosters/import/")))
                                {
                                    Directory.Delete(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + "/Rosters/import/"), true);
                                }
                            }
                            catch (Exception){ }

                            Controller.Notification("An error occured. Try again", Enumerable.NotificationType.Error);
                        }
                    });
                };
                // Cancel only dismisses the popup.
                buttons[1].OnClick = async () =>
                {   
                    await PopupNavigation.Instance.PopAsync(true);
                };

                // The popup is pushed without awaiting, so the tap handler returns at once.
                PopupNavigation.Instance.PushAsync(new Alert(null, ri.Name, ri.Description, buttons, true, true), true);
            };
            frame.GestureRecognizers.Add(click);

            return layout;
        }

        #endregion
    }
}
