using LegacyCore.Model;
using System;

namespace BasketballLegacyManager.Model
{
    /// <summary>
    /// The basketball trade block of a team: its needs, its surplus and the players it offers.
    /// </summary>
    [Serializable]
    public class TradeBlock : LegacyTradeBlock
    {
        public TradeBlock(LegacyTeam team) : base(team)
        {
        }
    }
}
