/*
 * Holds the display strings for one row of a progression notification: the colours, the name, the
 * font size and the progression text.
 */
namespace BLM21.Notifications

{
    class ProgressionNotificationItemSource
    {
        public string RowBackgroundColor { get; set; }
        public string NameText { get; set; }
        public string NameTextColor { get; set; }
        public string FontSize { get; set; }
        public string ProgressionTextColor { get; set; }
        public string ProgressionText { get; set; }

        /// <summary>
        /// Holds several colour strings; no count is fixed here.
        /// </summary>
        public string[] PotentialColor { get; set; }

    }
}
