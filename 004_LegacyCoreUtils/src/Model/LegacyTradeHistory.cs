using System;
using System.Collections.Generic;

namespace LegacyCore.Model
{
    /// <summary>
    /// A past trade: the ids of the players each side sent.
    /// </summary>
    [Serializable]
    public class LegacyTradeHistory
    {
        public List<int> PlayerOneId { get; set; } = new List<int>();
        public List<int> PlayerTwoId { get; set; } = new List<int>();
    }
}
