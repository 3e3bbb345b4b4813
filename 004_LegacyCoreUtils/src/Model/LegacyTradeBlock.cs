using System;
using System.Collections.Generic;
using System.Linq;

namespace LegacyCore.Model
{
    /// <summary>
    /// What a team looks for and offers in trades: its Needs and Surplus (by position and role),
    /// the players it puts OnTheBlock and those it keeps Untradeable. Both trade and contract AIs
    /// read it.
    /// </summary>
    [Serializable]
    public abstract class LegacyTradeBlock
    {
        protected LegacyTradeBlock(LegacyTeam team)
        {
            Team = team;
            OnTheBlock = new List<Athlete>();
            Untradeable = new List<Athlete>();
            Needs = new List<LegacyNeeds>();
            Surplus = new List<LegacyNeeds>();
        }

        public LegacyTeam Team { get; set; }
        public List<LegacyNeeds> Needs { get; set; }
        public List<LegacyNeeds> Surplus { get; set; }
        public bool IsNeed(LegacyPick pick)
        {
            throw new NotImplementedException();
        }
        public bool IsSurplus(LegacyPick pick)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// True when one of the team's needs matches this one (same position and role).
        /// </summary>
        public bool HasNeed(LegacyNeeds need)
        {
            return Needs.Any(x => x.Match(need));
        }
        public bool IsNeed(Athlete p, bool b = true)
        {
            throw new NotImplementedException();
        }
        public bool IsSurplus(Athlete p)
        {
            throw new NotImplementedException();
        }
        public List<Athlete> OnTheBlock { get; set; }
        public List<Athlete> Untradeable { get; set; }
        /// <summary>
        /// True when the player (matched by id) is on the trade block.
        /// </summary>
        public bool IsOnTheBlock(Athlete p)
        {
            return OnTheBlock.Any(x => x.Id == p.Id);
        }
        /// <summary>
        /// True when the player (matched by id) is marked untradeable.
        /// </summary>
        public bool IsUntradeable(Athlete p)
        {
            return Untradeable.Any(x => x.Id == p.Id);
        }
        public void SetNeeds()
        {
            throw new NotImplementedException();
        }
        public void SetTradeBlock()
        {
            throw new NotImplementedException();
        }
    }
}
