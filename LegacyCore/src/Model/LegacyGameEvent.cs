using System;
using System.Collections.Generic;

namespace LegacyCore.Model
{
    /// <summary>
    /// One play of a game: Action is the sport's event type, Time the game second, LegacyTeam the
    /// id of the team that made it, Players the ids of the players involved (the main one first).
    /// </summary>
    [Serializable]
    public abstract class LegacyGameEvent
    {
        public LegacyGameEvent(int type, int period, int time, int teamId, List<int> players, object informations = null, object events = null)
        {
            Action = type;
            Period = period;
            Time = time;
            LegacyTeam = teamId;
            Players = players ?? new List<int>();
            Informations = informations;
        }
        public LegacyGameEvent(int type, int period, int time, int teamId, int player, object informations = null, object events = null)
            : this(type, period, time, teamId, new List<int> { player }, informations, events)
        {
        }
        public int Action { get; set; }
        public int Period { get; set; }
        public List<int> Players { get; set; }
        public abstract bool IsOT();
        public abstract string GetText();
        /// <summary>
        /// Extra data the sport attaches to the play.
        /// </summary>
        public object Informations { get; set; }
        public int LegacyTeam { get; set; }
        public int Time { get; set; }
    }
}
