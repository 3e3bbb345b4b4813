using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LegacyCore.Controllers;
using LegacyCore.Interface;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    /// <summary>
    /// A file shared with the community (a roster, a name pack): what the community list shows of
    /// it and where it is downloaded from (URL) or uploaded from (FilePath).
    /// </summary>
    [Serializable]
    public class LegacyRosterItem
    {
        /// <summary>
        /// Days during which a shared file is shown as new.
        /// </summary>
        public const int NEW_DAYS = 7;

        /// <summary>
        /// type is the kind of file, as the community database names its collection ("roster").
        /// </summary>
        public LegacyRosterItem(string type)
        {
            Type = type;
            Date = DateTime.Now.Date;
        }
        public string Type { get; set; }
        public bool IsNew
        {
            get { return (DateTime.Now.Date - Date).TotalDays < NEW_DAYS; }
        }
        public bool IsVerified { get; set; }
        public string Author { get; set; }
        public DateTime Date { get; set; }
        public string Description { get; set; }
        public int Downloads { get; set; }
        public string FirestoreId { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public float Size { get; set; }
        public string URL { get; set; }
        public string FilePath { get; set; }
    }
}
