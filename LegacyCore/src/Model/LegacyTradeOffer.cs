/*
 * Holds a proposed trade between two teams, the players and picks each sends. Null lists become
 * empty lists and absent retention lists become zeros, one per player; TradeAI fills offers
 * through these lists and keeps each retention list in step by adding a 0 with every player.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LegacyCore.Model
{
    /// <summary>
    /// A proposed exchange between team One and team Two. Each retention list runs beside its
    /// player list: the share of that player's salary the sending team keeps.
    /// </summary>
    [Serializable]
    public class LegacyTradeOffer
    {
        public LegacyTradeOffer(LegacyTeam one, LegacyTeam two, List<Athlete> playerOne, List<Athlete> playerTwo, List<LegacyPick> pickOne, List<LegacyPick> pickTwo, List<float> retentionOne = null, List<float> retentionTwo = null)
        {
            One = one;
            Two = two;
            PlayerOne = playerOne ?? new List<Athlete>();
            PlayerTwo = playerTwo ?? new List<Athlete>();
            PickOne = pickOne ?? new List<LegacyPick>();
            PickTwo = pickTwo ?? new List<LegacyPick>();
            // Runs after PlayerOne is set, so the default has one 0 per player: three players give
            // [0, 0, 0].
            RetentionOne = retentionOne ?? PlayerOne.Select(x => 0f).ToList();
            RetentionTwo = retentionTwo ?? PlayerTwo.Select(x => 0f).ToList();
        }

        /// <summary>
        /// TradeAI sets this for the offers it builds.
        /// </summary>
        public bool GeneratedByAI { get; set; }
        public LegacyTeam One { get; set; }
        public LegacyTeam Two { get; set; }
        public List<Athlete> PlayerOne { get; set; }
        public List<Athlete> PlayerTwo { get; set; }
        public List<LegacyPick> PickOne { get; set; }
        public List<LegacyPick> PickTwo { get; set; }
        public List<float> RetentionOne { get; set; }
        public List<float> RetentionTwo { get; set; }

        /// <summary>
        /// False for an offer of picks only.
        /// </summary>
        public bool HasPlayer()
        {
            return PlayerOne.Count > 0 || PlayerTwo.Count > 0;
        }
    }
}
