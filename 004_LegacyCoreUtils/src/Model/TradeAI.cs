using System;
using System.Collections.Generic;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    /// <summary>
    /// The AI that builds trade offers: buying or selling a player or pick, sign-and-trades
    /// (SuperFix), salary dumps (SuperFixSalary) and offers sent to the user's team.
    /// </summary>
    public class TradeAI
    {
        public List<LegacyTradeOffer> Buy(LegacyPick pick, LegacyTeam team, TradeType type, bool b = false)
        {
            throw new NotImplementedException();
        }
        public List<LegacyTradeOffer> Sell(LegacyPick pick, LegacyTeam team, TradeType type, bool b = false)
        {
            throw new NotImplementedException();
        }
        public void GenerateUserTeamTradeOffer()
        {
            throw new NotImplementedException();
        }
        public List<LegacyTradeOffer> RFASell(Athlete player, LegacyTeam team, bool b = false)
        {
            throw new NotImplementedException();
        }
        public void SuperFix(LegacyNeeds need, TradeType type)
        {
            throw new NotImplementedException();
        }
        public void SuperFixSalary()
        {
            throw new NotImplementedException();
        }
        public List<LegacyTradeOffer> Buy(Athlete player, LegacyTeam team, TradeType type, bool b = false)
        {
            throw new NotImplementedException();
        }
        public List<LegacyTradeOffer> Sell(Athlete player, LegacyTeam team, TradeType type, bool b = false)
        {
            throw new NotImplementedException();
        }
    }
}
