using System;
using System.Collections.Generic;
using System.Linq;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    /// <summary>
    /// A league (major or minor): its id, names and divisions. The id is also its LeagueId value,
    /// so Leagues[(int)LeagueId.Prime] is the major league. ToString is its saved form: Id, Name
    /// and Abbreviation joined by SEPARATOR; the divisions are saved on their own.
    /// </summary>
    [Serializable]
    public abstract class LegacyLeague
    {
        public LegacyLeague(int id, string name, string abbreviation)
        {
            Id = id;
            LeagueId = (LeagueId)id;
            Name = name;
            Abbreviation = abbreviation;
            Divisions = new List<LegacyDivision>();
        }
        /// <summary>
        /// Rebuilds a league from its ToString content, with no divisions.
        /// </summary>
        public LegacyLeague(string content)
        {
            string[] split = content.Split(SportLeague.Instance.SEPARATOR[0]);
            Id = Convert.ToInt32(split[0]);
            LeagueId = (LeagueId)Id;
            Name = split[1];
            Abbreviation = split[2];
            Divisions = new List<LegacyDivision>();
        }
        public LeagueId LeagueId { get; set; }
        public string Abbreviation { get; set; }
        public List<LegacyDivision> Divisions { get; set; }
        /// <summary>
        /// A copy with its own list of division copies.
        /// </summary>
        public LegacyLeague Copy()
        {
            LegacyLeague copy = (LegacyLeague)MemberwiseClone();
            copy.Divisions = Divisions.Select(x => x.Copy()).ToList();
            return copy;
        }
        /// <summary>
        /// The logo file name of the league, "league" + Id, apart from the team logos (team ids).
        /// </summary>
        public string GetLogoId()
        {
            return "league" + Id;
        }
        public int Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// First season shown in a player's career stats; 0 shows every season. Not saved.
        /// </summary>
        public int Season { get; set; }

        public override string ToString()
        {
            return string.Join(SportLeague.Instance.SEPARATOR, Id, Name, Abbreviation);
        }
    }
}
