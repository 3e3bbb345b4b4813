/*
 * Turns a recorded game action into display text and tells whether it falls in overtime. GetText
 * casts the stored numeric action back to GameEventType, looks up the first listed player through
 * the league singleton, and builds a sentence for the three scoring shot types.
 */
using LegacyCore.Model;
using System;
using System.Collections.Generic;

namespace BasketballLegacyManager.Model
{
    using BasketballLegacyManager.Utils;

    [Serializable]
    public class GameEvent : LegacyGameEvent
    {
        public GameEvent(GameEventType type, int period, int time, int teamId, List<int> players, object informations = null, object events = null) : base((int)type, period, time, teamId, players, informations, events)
        {

        }

        public GameEvent(GameEventType type, int period, int time, int teamId, int player, object informations = null, object events = null) : base((int)type, period, time, teamId, player, informations, events)
        {

        }

        public override string GetText()
        {
            GameEventType type = (GameEventType)Action;
            // Only the first player id is used, so the Players list must hold at least one entry.
            Athlete player = SportLeague.Instance.GetPlayer(Players[0]);
            // A failed lookup drops the " by name" suffix instead of failing.
            string prePost = player == null ? "" : " by " + player.ShortName;
            switch (type)
            {
                case GameEventType.TwoFieldGoal:
                    return "Two points shot" + prePost;
                case GameEventType.ThreeFieldGoal:
                    return "Three points shot" + prePost;
                case GameEventType.FreeThrow:
                    return "Free throw shot" + prePost;
            }
            // Any action other than the three shot types yields empty text.
            return "";
        }

        public override bool IsOT()
        {
            // Periods 5 and above count as overtime, so period 4 returns false and period 5
            // returns true.
            return Period >= 5;
        }
    }
}
