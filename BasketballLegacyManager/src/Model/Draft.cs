/*
 * Builds a draft on the shared base class and flags each player taken in the first round as
 * rookie-scale eligible.
 */
using LegacyCore.Model;
using System.Collections.Generic;

namespace BasketballLegacyManager.Model
{
    public class Draft : LegacyCore.Model.LegacyDraft
    {
        public Draft(List<LegacyCore.Model.LegacyPick> picks) : base(picks)
        {
        }

        public override void OnAthleteSelected(Athlete athlete)
        {
            Player player = athlete as Player;
            // Later rounds never set the flag here.
            if (Round == 1)
            {
                player.IsRookieScaleEligible = true;
            }
        }
    }
}
