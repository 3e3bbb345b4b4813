using System;

namespace LegacyCore.Model
{
    /// <summary>
    /// A need (or surplus) of a team at a position and role; Magnetude says how strong it is.
    /// </summary>
    [Serializable]
    public abstract class LegacyNeeds
    {
        public LegacyNeeds(int position, int role, int magnitude)
        {
            Position = position;
            Role = role;
            Magnetude = magnitude;
        }
        public int Magnetude { get; set; }
        public int Position { get; set; }
        public int Role { get; set; }
        public abstract bool Match(Athlete p);
        public abstract bool Match(LegacyNeeds need);
    }
}
