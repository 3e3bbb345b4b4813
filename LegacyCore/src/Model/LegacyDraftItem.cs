using System;
using System.Collections.Generic;

namespace LegacyCore.Model
{
    /// <summary>
    /// The record of one year's draft: each Info entry is { player id, team id } in selection
    /// order.
    /// </summary>
    [Serializable]
    public class LegacyDraftItem
    {
        public LegacyDraftItem()
        {
            Info = new List<int[]>();
        }

        public int Year { get; set; }
        public List<int[]> Info { get; set; }
    }
}
