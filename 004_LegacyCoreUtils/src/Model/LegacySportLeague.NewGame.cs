using System;
using System.Collections.Generic;
using System.Linq;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    public abstract partial class LegacySportLeague
    {
        public void NewGame(int teamId, List<LegacyTeam> teams, LegacyConfig config, bool expansion = false, LegacyChallenge challenge = null)
        {
            throw new NotImplementedException();
        }
        public (string firstName, string lastName) GetNameFromCountry(Country country)
        {
            throw new NotImplementedException();
        }
    }
}
