/*
 * Persists a basketball game by carrying its throw and shift lists alongside the state the base
 * save handles. The constructor copies the four lists out of a Game, and Load restores them onto
 * the game rebuilt by the base class.
 */
using LegacyCore.Model;
using System;
using System.Collections.Generic;

namespace BasketballLegacyManager.Model
{
    [Serializable]
    public class SaveGame : LegacySaveGame
    {
        public List<Throw> ThrowHome { get; private set; }
        public List<Throw> ThrowAway { get; private set; }

        public List<(Athlete, int, int)> ShiftHome { get; private set; }
        public List<(Athlete, int, int)> ShiftAway { get; private set; }

        public SaveGame(LegacyGame game) : base(game)
        {
            // The game must be a Game; otherwise tmp is null and the property reads throw.
            Game tmp = game as Game;
            ThrowHome = tmp.ThrowHome;
            ThrowAway = tmp.ThrowAway;
            ShiftHome = tmp.ShiftHome;
            ShiftAway = tmp.ShiftAway;
        }

        public override LegacyGame Load(LegacyTournament tournament = null)
        {
            // The saved list objects are handed to the loaded game by reference, not copied.
            Game result = base.Load(tournament) as Game;
            result.ThrowHome = ThrowHome;
            result.ThrowAway = ThrowAway;
            result.ShiftHome = ShiftHome;
            result.ShiftAway = ShiftAway;
            return result;
        }
    }
}
