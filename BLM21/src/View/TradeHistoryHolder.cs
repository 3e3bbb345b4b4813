using BLM21.Control;
using LegacyCore.Model;
using Xamarin.Forms;

namespace BLM21.View {
    /// <summary>
    /// One past trade for LayoutFactory.GetTradeHistoryItem: team One (the Away rows) against
    /// team Two (the Home rows), up to five assets each. The property names are the binding paths
    /// of that card.
    /// </summary>
    public class TradeHistoryHolder : RowHolder {
        /// <summary>
        /// Ten ';'-separated ids: slots 0-4 for the Home rows, 5-9 for the Away rows. A player id,
        /// a pick id stored negated (below -1), or -1 for an empty row.
        /// </summary>
        public string IdString { get; set; }
        public string DateText { get; set; }
        public LegacyTeam One { get; set; }
        public LegacyTeam Two { get; set; }

        public string ColorOne { get { return Controller.GetHexString(Controller.GetPrimaryColor(One)); } }
        public string ColorTwo { get { return Controller.GetHexString(Controller.GetPrimaryColor(Two)); } }
        public ImageSource LogoOne { get { return Controller.GetTeamLogo(One, BLM21.Enumerable.ImageSize.Medium, false); } }
        public ImageSource LogoTwo { get { return Controller.GetTeamLogo(Two, BLM21.Enumerable.ImageSize.Medium, false); } }

        public string AwayOne { get; set; } = "";
        public string AwayTwo { get; set; } = "";
        public string AwayThree { get; set; } = "";
        public string AwayFour { get; set; } = "";
        public string AwayFive { get; set; } = "";
        public string HomeOne { get; set; } = "";
        public string HomeTwo { get; set; } = "";
        public string HomeThree { get; set; } = "";
        public string HomeFour { get; set; } = "";
        public string HomeFive { get; set; } = "";

        /// <summary>
        /// A row shows when either side has an asset in it.
        /// </summary>
        public bool VisibleTwo { get { return AwayTwo != "" || HomeTwo != ""; } }
        public bool VisibleThree { get { return AwayThree != "" || HomeThree != ""; } }
        public bool VisibleFour { get { return AwayFour != "" || HomeFour != ""; } }
        public bool VisibleFive { get { return AwayFive != "" || HomeFive != ""; } }

        string _BorderColor = Controller.GetHexString(Controller.Theme.SeparatorColor);
        public string BorderColor {
            get {
                return _BorderColor;
            }
            set {
                _BorderColor = value;
                OnPropertyChanged("BorderColor");
            }
        }

        public override void GCOnSelect() {
            Device.BeginInvokeOnMainThread(() => {
                BorderColor = Controller.GetHexString(Controller.Theme.MainTextColor);
            });
        }

        public override void GCOnUnselect() {
            Device.BeginInvokeOnMainThread(() => {
                BorderColor = Controller.GetHexString(Controller.Theme.SeparatorColor);
            });
        }
    }
}
