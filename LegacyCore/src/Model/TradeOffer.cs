using System;
using System.Collections.Generic;

namespace LegacyCore.Model
{
    /// <summary>
    /// A trade offer that carries the text shown with it.
    /// </summary>
    [Serializable]
    public class TradeOffer : LegacyTradeOffer
    {
        public TradeOffer(LegacyTeam one, LegacyTeam two, List<Athlete> playerOne, List<Athlete> playerTwo, List<LegacyPick> pickOne, List<LegacyPick> pickTwo, string description) : base(one, two, playerOne, playerTwo, pickOne, pickTwo)
        {
            Description = description;
        }

        public string Description { get; set; }
    }
}
