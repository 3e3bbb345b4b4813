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
        /// <summary>
        /// The players of a national team: the country's best, topped up with generated ones.
        /// </summary>
        public List<Athlete> GenerateTeam(LegacyTeam team, DateTime? ageCutoff, int baseOvr, int age, bool notOnRoster)
        {
            return GenerateTeamFromCountry(team.Location, ageCutoff, team.Id, baseOvr, age, notOnRoster);
        }
        protected abstract List<Athlete> GenerateTeamFromCountry(Country country, DateTime? ageCutoff, int teamId, int baseOvr, int age, bool notOnRoster);
    }
}
