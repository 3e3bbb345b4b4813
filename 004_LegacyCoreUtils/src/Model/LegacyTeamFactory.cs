using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LegacyCore.Controllers;
using LegacyCore.Interface;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    public abstract class LegacyTeamFactory
    {
        protected abstract List<Athlete> GenerateTeamFromCountry(Country country, DateTime? ageCutoff, int teamId, int baseOvr, int age, bool notOnRoster);
    }
}
