using System;
using System.Collections.Generic;
using System.Linq;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    public abstract partial class LegacySportLeague
    {
        public bool Trade(bool force, LegacyTradeOffer offer, List<float> retentionOne, List<float> retentionTwo)
        {
            throw new NotImplementedException();
        }
        public void InvalidateOfferSheet(Athlete player, LegacyContract contract)
        {
            throw new NotImplementedException();
        }
        public void Mouvement(LegacyTeam team, LegacyTeam minorTeam, List<Athlete> up, List<Athlete> down, bool b1, bool b2)
        {
            throw new NotImplementedException();
        }
        public bool Trade(LegacyTeam one, LegacyTeam two, List<Athlete> playerOne, List<Athlete> playerTwo, List<LegacyPick> pickOne, List<LegacyPick> pickTwo)
        {
            throw new NotImplementedException();
        }
        public void SignPlayer(Athlete player, LegacyContract contract)
        {
            throw new NotImplementedException();
        }
        public bool Trade(LegacyTradeOffer offer)
        {
            throw new NotImplementedException();
        }
        public Athlete GetPlayerFromPickId(int pickId)
        {
            throw new NotImplementedException();
        }
    }
}
