/*
 * Builds a popup page that lists progression rows, each passed in as a string array, and themes
 * its list, frame and buttons. Each row's potential value is turned into ten colour slots, the
 * first ones filled and the rest shown in the light text colour. A two-row game-controller grid
 * lets the pad move focus between More and Dismiss, and button A triggers the focused control.
 */
using System;
using System.Collections.Generic;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using BLM21.Control;
using BLM21.Renderer;

namespace BLM21.Notifications
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgressionNotification : PopupPage, IGameControllerArray
    {
         public GameControllerArray GameControllerArray { get; set; }

        /// <summary>
        /// Each array holds, by index: 0 name, 1 potential name, 2 progression text, 3 fill colour,
        /// 4 row background, 5 progression text colour, 6 font size.
        /// </summary>
        public ProgressionNotification(List<string[]> items) {
            InitializeComponent();
            List<ProgressionNotificationItemSource> data = new List<ProgressionNotificationItemSource>();
            List<string> potentialStrings = LegacyCore.Utils.Enum<LegacyCore.Utils.Potential>.ToStrings(false);
            List<LegacyCore.Utils.Potential> potentials = LegacyCore.Utils.Enum<LegacyCore.Utils.Potential>.ToList();
            foreach(string[] i in items) {
                ProgressionNotificationItemSource item = new ProgressionNotificationItemSource();
                item.RowBackgroundColor = i[4];
                item.NameText = i[0];
				item.NameTextColor = Controller.GetHexString(Controller.Theme.MainTextColor);
                item.FontSize = i[6];
                item.ProgressionTextColor = i[5];
                item.ProgressionText = i[2];

                string[] colors = new string[10];
                // The string and enum lists must be in the same order, since the index found in
                // one selects from the other; if i[1] matches no string, find is -1 and the lookup
                // throws.
                int find = potentialStrings.IndexOf(i[1]);
                LegacyCore.Utils.Potential potential = potentials[find];
                // For example, if the potential casts to 3, before is 6, so slots 0 to 6 (seven
                // slots) get i[3] and slots 7 to 9 get the light colour.
                int before = 8 - (int)potential + 1;
                for(int n = 0; n < colors.Length; n++) {
                    if(n <= before) {
                        colors[n] = i[3];
                    } else {
                        colors[n] = Controller.GetHexString(Controller.Theme.LightTextColor);
                    }
                }
                item.PotentialColor = colors;
                
                data.Add(item);
            }
            
			// The width is the screen width times the notification ratio, capped at 450.
			frame.WidthRequest = Math.Min(450, Convert.ToInt32(Controller.GetWidth() * Controller.GetNotificationRatio()));
			
            More.BackgroundColor = Controller.GetPrimaryColor(LegacyCore.Model.SportLeague.Instance.UserTeam);
            More.TextColor = Controller.GetTextColor(More.BackgroundColor);
            Dismiss.BackgroundColor = Color.Transparent;
            Dismiss.TextColor = Controller.PrimaryColorFromBackground(LegacyCore.Model.SportLeague.Instance.UserTeam, Controller.Theme.ItemColor);
			listview.ItemsSource = data;
            listview.ItemTapped += Listview_ItemTapped;

            listview.BackgroundColor = Controller.Theme.ItemColor;
            frame.BackgroundColor = Controller.Theme.ItemColor;
            Title.TextColor = Controller.Theme.MainTextColor;

            GameControllerArray = new GameControllerArray();
            // Row 0 holds More and Dismiss and row 1 holds only Dismiss; both rows are added
            // before SetActive so the starting cell exists.
            GameControllerArray.AddRow(new List<IGameController>{ More, Dismiss });
            GameControllerArray.AddRow(new List<IGameController>{ Dismiss });
            GameControllerArray.SetActive(0, 0);
        } 

        private void Listview_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null) return;
            // Clearing the selection keeps a tapped row from staying selected.
            if (sender is ListView lv) lv.SelectedItem = null;
        }
	public CustomButton GetDismiss() {
	    return Dismiss;
	}
	
	public CustomButton GetMore() {
	    return More;
	}
        public void ButtonA() {
            // Forwards the press to whichever control is currently active in the grid.
            GameControllerArray.Get().GCButtonA();
        }
        public void ButtonX() {}
        public void LeftJoyStick(float x, float y) {}
        /// <summary>
        /// Positions 0 to 3 move focus left, up, right and down; any other value does nothing.
        /// </summary>
        public void Pad(int position) {
            if(position == 0) {
                GameControllerArray.Left();
            } else if(position == 1) {
                GameControllerArray.Up();
            } else if(position == 2) {
                GameControllerArray.Right();
            } else if(position == 3) {
                GameControllerArray.Down();
            }
        }
        
    }
}
