using System;
using System.Collections.Generic;
using System.Linq;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    public abstract partial class LegacySportLeague
    {
        public void Sim(int dayId)
        {
            throw new NotImplementedException();
        }
        public LegacyGame IsGame(int teamId, LegacyDay day, bool b = true)
        {
            throw new NotImplementedException();
        }
    }
}
