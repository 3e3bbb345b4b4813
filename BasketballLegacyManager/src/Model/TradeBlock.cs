using BasketballLegacyManager.Utils;
using LegacyCore.Model;
using LegacyCore.Utils;
using System;

namespace BasketballLegacyManager.Model
{
    /// <summary>
    /// The basketball trade block of a team: its needs, its surplus and the players it offers.
    /// Needs are by Position and Role: a starter is Role.Starter or better, the rotation goes down
    /// to Role.Bench.
    /// </summary>
    [Serializable]
    public class TradeBlock : LegacyTradeBlock
    {
        public TradeBlock(LegacyTeam team) : base(team)
        {
        }

        protected override int PositionCount { get { return Enum<Position>.Count(); } }
        protected override int StarterRole { get { return (int)Role.Starter; } }
        protected override int BenchRole { get { return (int)Role.Bench; } }

        protected override LegacyNeeds NewNeed(int position, int role, int magnitude)
        {
            return new Needs((Position)position, (Role)role, magnitude);
        }
    }
}
