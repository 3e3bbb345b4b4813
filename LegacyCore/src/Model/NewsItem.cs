using System;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    /// <summary>
    /// One league news entry. Id depends on Type: a trade id for TRADE, a player id for CONTRACT
    /// and INJURY, a coach id for STAFF, a team id for RETIREMENT (-1 for none). Saved with its
    /// Team's id.
    /// </summary>
    [Serializable]
    public class NewsItem
    {
        public string Content { get; set; }
        public DateTime Date { get; set; }
        public int Id { get; set; }
        public bool Popular { get; set; }
        public LegacyTeam Team { get; set; }
        public NewsType Type { get; set; }
    }
}
