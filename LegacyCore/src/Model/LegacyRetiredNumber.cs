using System;

namespace LegacyCore.Model
{
    /// <summary>
    /// A number a team has retired for a player. ToString is its saved form: TeamId, PlayerId,
    /// Number and Name joined by SEPARATOR.
    /// </summary>
    [Serializable]
    public class LegacyRetiredNumber
    {
        /// <summary>
        /// A playerId of -1 is a number retired for no known player; TeamId is set when the team
        /// takes it.
        /// </summary>
        public LegacyRetiredNumber(string name, int playerId, int number)
        {
            Name = name;
            PlayerId = playerId;
            Number = number;
        }
        /// <summary>
        /// Rebuilds a retired number from its ToString content.
        /// </summary>
        public LegacyRetiredNumber(string content)
        {
            string[] split = content.Split(SportLeague.Instance.SEPARATOR[0]);
            TeamId = Convert.ToInt32(split[0]);
            PlayerId = Convert.ToInt32(split[1]);
            Number = Convert.ToInt32(split[2]);
            Name = split[3];
        }
        public LegacyRetiredNumber Copy()
        {
            return (LegacyRetiredNumber)MemberwiseClone();
        }
        public string Name { get; set; }
        public int Number { get; set; }
        public int PlayerId { get; set; }
        public int TeamId { get; set; }

        public override string ToString()
        {
            return string.Join(SportLeague.Instance.SEPARATOR, TeamId, PlayerId, Number, Name);
        }
    }
}
