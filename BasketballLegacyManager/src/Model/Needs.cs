/*
 * Describes a roster need as a position and role pair plus a magnitude, stored as integers in the
 * base class and cast back to the enums for display.
 */
using BasketballLegacyManager.Utils;
using LegacyCore.Model;
using System;
using System.Diagnostics;

namespace BasketballLegacyManager.Model
{
    [Serializable]
    [DebuggerDisplay("{ToString()}")]
    public class Needs : LegacyNeeds
    {
        public Needs(Position position, Role role, int magnetude) : base((int)position, (int)role, magnetude) { }
        public override bool Match(LegacyNeeds need)
        {
            // The magnitude is ignored, so two needs of different strength still match on position
            // and role alone.
            return (Position == need.Position && Role == need.Role);
        }
        public override bool Match(Athlete p)
        {
            // An athlete fills the need only when both position and role agree.
            return (Position == p.GetPosition() && Role == p.GetRole());
        }
        public override string ToString()
        {
            return ((Position)Position).ToString() + " " + ((Role)Role).ToString();
        }
    }
}
