using System;
using System.Collections.Generic;
using System.Linq;

namespace LegacyCore.Model
{
    /// <summary>
    /// The yearly draft. Selection is the overall number (pick Total, from 1) of the pick on the
    /// clock, Round and Pick its round and number in the round. RookieList holds the rookies
    /// chosen so far in selection order.
    /// </summary>
    public abstract class LegacyDraft
    {
        /// <summary>
        /// The picks of this draft in selection order.
        /// </summary>
        private readonly List<LegacyPick> picks;

        public void Select(LegacyTeam team, LegacyRookie rookie)
        {
            throw new NotImplementedException();
        }
        public LegacyDraft(List<LegacyPick> picks)
        {
            this.picks = picks.OrderBy(x => x.Total).ToList();
            RookieList = new List<LegacyRookie>();
            Round = 1;
            Pick = 1;
            Selection = 1;
        }
        public int Round { get; set; }
        public abstract void OnAthleteSelected(Athlete athlete);
        public void Next()
        {
            throw new NotImplementedException();
        }
        public int Pick { get; set; }
        public List<LegacyRookie> RookieList { get; set; }
        public int Selection { get; set; }
        public void Sim()
        {
            throw new NotImplementedException();
        }
        public void SimAll()
        {
            throw new NotImplementedException();
        }
    }
}
