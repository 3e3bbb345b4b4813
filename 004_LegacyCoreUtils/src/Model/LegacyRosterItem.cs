using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LegacyCore.Controllers;
using LegacyCore.Interface;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    public class LegacyRosterItem
    {
        public LegacyRosterItem(string type)
        {
            throw new NotImplementedException();
        }
        public bool IsNew { get; set; }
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
