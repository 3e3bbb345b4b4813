using BLM21.Control;
using BLM21.Renderer;
using System;
using Xamarin.Forms;

namespace BLM21.View {
    /// <summary>
    /// One news item in the News list. The property names are the binding paths of the list's
    /// cell template.
    /// </summary>
    public class NewsRowItem : RowHolder {
        public CustomListView ListView { get; set; }
        public Action OnLongClick { get; set; }

        public string Logo { get; set; }
        public string TeamColor { get; set; }
        public string City { get; set; }
        public string Date { get; set; }
        public string Content { get; set; }
        public string Type { get; set; }
        public string BadgeColor { get; set; }
        public string Id { get; set; }

        string _BorderColor;
        public string BorderColor {
            get {
                return _BorderColor;
            }
            set {
                _BorderColor = value;
                OnPropertyChanged("BorderColor");
            }
        }

        /// <summary>
        /// Expects eight entries in this fixed order: logo, team colour, city, date, content,
        /// type, badge colour, id.
        /// </summary>
        public NewsRowItem(string[] data) {
            Logo = data[0];
            TeamColor = data[1];
            City = data[2];
            Date = data[3];
            Content = data[4];
            Type = data[5];
            BadgeColor = data[6];
            Id = data[7];
            BorderColor = Controller.GetHexString(Controller.Theme.SeparatorColor);
        }

        public override void GCOnSelect() {
            // Runs on the main thread. ListView must be set before the row is selected, or
            // ScrollTo fails.
            Device.BeginInvokeOnMainThread(() => {
                BorderColor = Controller.GetHexString(Controller.Theme.MainTextColor);
                ListView.ScrollTo(this, ScrollToPosition.Center, false);
            });
        }

        public override void GCOnUnselect() {
            Device.BeginInvokeOnMainThread(() => {
                BorderColor = Controller.GetHexString(Controller.Theme.SeparatorColor);
            });
        }
    }
}
