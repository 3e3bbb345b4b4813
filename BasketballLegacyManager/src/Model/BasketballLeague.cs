/*
 * A basketball league type that adds nothing to LegacyLeague; both constructors pass their
 * arguments straight to the base.
 */
using LegacyCore.Model;

namespace BasketballLegacyManager.Model
{
    [System.Serializable]
    public class BasketballLeague : LegacyLeague
    {
        public BasketballLeague(int id, string name, string abbreviation) : base(id, name, abbreviation)
        {
        }
        public BasketballLeague(string content) : base(content) { }
    }
}
