using BLM21.Control;
using BLM21.Renderer;
using LegacyCore.Model;
using Xamarin.Forms;

namespace BLM21.View {
    /// <summary>
    /// One community roster in the CommunityRoster list. The property names are the binding paths
    /// of the list's cell template.
    /// </summary>
    public class CommunityRosterHolder : RowHolder {
        public CustomListView ListView { get; set; }

        /// <summary>
        /// The roster's FirestoreId, which the cell's tap handler looks up.
        /// </summary>
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string DownloadsString { get; set; }
        /// <summary>
        /// "by Author, date".
        /// </summary>
        public string Meta { get; set; }
        public bool New { get; set; }
        public bool Verified { get; set; }

        public CommunityRosterHolder(LegacyRosterItem item) {
            Id = item.FirestoreId;
            Name = item.Name;
            Description = item.Description;
            DownloadsString = item.Downloads.ToString();
            Meta = "by " + item.Author + ", " + item.Date.ToShortDateString();
            New = item.IsNew;
            Verified = item.IsVerified;
        }

        public override void GCOnSelect() {
            // ListView must be set before the row is selected, or ScrollTo fails.
            Device.BeginInvokeOnMainThread(() => {
                ListView.ScrollTo(this, ScrollToPosition.Center, false);
            });
        }

        public override void GCOnUnselect() {
        }
    }
}
