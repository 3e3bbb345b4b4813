/*
 * Basketball defaults: no minor league, no salary retention, a lottery count of four and two draft
 * rounds. The other constructor takes its values from an existing config.
 */
using LegacyCore.Model;

namespace BasketballLegacyManager.Model
{
    [System.Serializable]
    public class Config : LegacyConfig
    {
        public Config() : base()
        {
            MinorLeague = false;
            SalaryRetention = false;
            LotteryCount = 4;
            DraftRound = 2;
        }
        public Config(LegacyConfig content) : base(content) { }
    }
}
