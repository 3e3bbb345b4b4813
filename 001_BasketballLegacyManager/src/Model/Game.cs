using LegacyCore.Model;
using LegacyCore.Utils;
using System;
using System.Collections.Generic;

namespace BasketballLegacyManager.Model
{
    /// <summary>
    /// A basketball game: the shots of each side and the minutes each player spent on the floor.
    /// </summary>
    [Serializable]
    public class Game : LegacyGame
    {
        public List<Throw> ThrowHome { get; set; }
        public List<Throw> ThrowAway { get; set; }

        /// <summary>
        /// Each shift is a player with the second he entered and the second he left the floor.
        /// </summary>
        public List<(Athlete, int, int)> ShiftHome { get; set; }
        public List<(Athlete, int, int)> ShiftAway { get; set; }

        public Game() : base()
        {
            ThrowHome = new List<Throw>();
            ThrowAway = new List<Throw>();
            ShiftHome = new List<(Athlete, int, int)>();
            ShiftAway = new List<(Athlete, int, int)>();
        }

        public Game(string content) : base(content)
        {
            ThrowHome = new List<Throw>();
            ThrowAway = new List<Throw>();
            ShiftHome = new List<(Athlete, int, int)>();
            ShiftAway = new List<(Athlete, int, int)>();
        }

        public Game(LegacyTeam home, LegacyTeam away, bool playoffs, DateTime date, StatType statType, bool injury = true, bool saveData = false) : base(home, away, playoffs, date, statType, injury, saveData)
        {
            ThrowHome = new List<Throw>();
            ThrowAway = new List<Throw>();
            ShiftHome = new List<(Athlete, int, int)>();
            ShiftAway = new List<(Athlete, int, int)>();
        }
    }
}
