using System;
using System.Globalization;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    /// <summary>
    /// One line of a person's career history, e.g. a signing or a championship.
    /// </summary>
    [Serializable]
    public class History
    {
        public History(HistoryTransaction transaction, DateTime date, string description)
        {
            Transaction = transaction;
            Print = date.ToString("MMM d, yyyy", CultureInfo.InvariantCulture) + " - " + description;
        }

        /// <summary>
        /// The date and the description, as shown.
        /// </summary>
        public string Print { get; set; }

        public HistoryTransaction Transaction { get; set; }
    }
}
