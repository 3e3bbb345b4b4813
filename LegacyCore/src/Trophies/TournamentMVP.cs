using System;
using LegacyCore.Model;
using LegacyCore.Utils;

namespace LegacyCore.Trophies
{
    /// <summary>
    /// Given by the tournament itself when it ends (LegacyTournament.SetTrophy), not by Award.
    /// </summary>
    [Serializable]
    public class TournamentMVP : LegacyTrophy
    {
        public TournamentMVP(string name, string description, string shortDesc, LeagueId league) : base(name, description)
        {
            AwardType = AwardType.Personal;
            ShortDesc = shortDesc;
            LeagueId = league;
        }

        public override void Award()
        {
        }
    }
}
