using System.Collections.Generic;
using LegacyCore.Interface;

namespace LegacyCore.Model
{
    /// <summary>
    /// The running league. Instance is the one league the whole program reads; Init registers it
    /// with the sport's factories, rules and AI.
    /// </summary>
    public abstract class SportLeague
    {
        public List<LegacyTeam> TeamList { get; set; }
        public static LegacySportLeague Instance { get; set; }

        public static void Init(LegacySportLeague league, Factory factory, IFileLoader fileLoader, IVerificable verification, LegacyContractAI contractAI, TradeAI tradeAI, LegacyTeamFactory teamFactory, LegacyRookieFactory rookieFactory)
        {
            Instance = league;
            league.Factory = factory;
            league.FileLoad = fileLoader;
            league.Verification = verification;
            league.ContractAI = contractAI;
            league.TradeAI = tradeAI;
            league.TeamFactory = teamFactory;
            league.RookieFactory = rookieFactory;
        }
    }
}
