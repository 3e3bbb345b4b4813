using System;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    /// <summary>
    /// A division of a league. ToString is its saved form: Id, LeagueId (by name), ConferenceId
    /// and Name joined by SEPARATOR.
    /// </summary>
    [Serializable]
    public class LegacyDivision
    {
        /// <summary>
        /// Rebuilds a division from its ToString content. OriginalName starts as the name read.
        /// </summary>
        public LegacyDivision(string content)
        {
            string[] split = content.Split(SportLeague.Instance.SEPARATOR[0]);
            Id = Convert.ToInt32(split[0]);
            LeagueId = (LeagueId)Enum.Parse(typeof(LeagueId), split[1]);
            ConferenceId = Convert.ToInt32(split[2]);
            Name = split[3];
            OriginalName = Name;
        }
        public int Id { get; set; }
        /// <summary>
        /// The league the division belongs to, so a saved division finds its league again.
        /// </summary>
        public LeagueId LeagueId { get; set; }
        public int ConferenceId { get; set; }
        public LegacyDivision Copy()
        {
            return (LegacyDivision)MemberwiseClone();
        }
        public string Name { get; set; }
        /// <summary>
        /// The name before any edit; not part of the saved form.
        /// </summary>
        public string OriginalName { get; set; }

        public override string ToString()
        {
            return string.Join(SportLeague.Instance.SEPARATOR, Id, LeagueId, ConferenceId, Name);
        }
    }
}
