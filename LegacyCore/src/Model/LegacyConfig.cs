/*
 * Holds the league's user settings as public read-write properties: on/off switches for
 * automation, notifications and rules, and numeric settings such as frequencies, difficulties and
 * factors. The parameterless constructor assigns the standard values. The copying constructor
 * duplicates another configuration through reflection, so it needs no per-setting code and picks
 * up every writable public property, wherever it is declared in the class.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LegacyCore.Controllers;
using LegacyCore.Interface;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    [Serializable]
    public class LegacyConfig
    {
        public bool AutoLineupOnInjury { get; set; }
        public bool AutoSave { get; set; }
        public int AutoSaveFrequency { get; set; }
        public bool AutoSignScout { get; set; }
        public bool AutoTrade { get; set; }
        public bool ChampionNotifications { get; set; }
        public bool ConfirmTrade { get; set; }
        public bool ContractNotifications { get; set; }
        public bool CustomPlayer { get; set; }
        public int DayTime { get; set; }
        public bool DetailedList { get; set; }
        public bool EditedPlayers { get; set; }
        public bool EnableStats { get; set; }
        public bool ForceSign { get; set; }
        public bool ForceTrade { get; set; }
        public bool GeneratedFreeAgents { get; set; }
        public bool GeneratedNames { get; set; }
        public bool HideTradeValue { get; set; }
        public bool ImperialSystem { get; set; }
        public bool Injury { get; set; }
        public int InjuryFrequency { get; set; }
        public bool InjuryNotifications { get; set; }
        public int KeepRetired { get; set; }
        public string ManagerName { get; set; }
        public bool MinorInjuryNotifications { get; set; }
        public bool MouvementOnInjury { get; set; }
        public bool Notifications { get; set; }
        public float PlayoffsDifficulty { get; set; }
        public int PointSystem { get; set; }
        public int ProspectProgression { get; set; }
        public float SalaryIncrease { get; set; }
        public int Scoring { get; set; }
        public bool Sounds { get; set; }
        public bool StaffCapDisabled { get; set; }
        public bool StaticSalaryCap { get; set; }
        public bool TradeAlert { get; set; }
        public float TradeDifficulty { get; set; }
        public bool UpdateLineupOnSigning { get; set; }
        public bool UpdateLineupOnTrade { get; set; }
        public bool AutoSignFreeAgent { get; set; }
        public bool AutoSignOwnFreeAgent { get; set; }
        public int RookieGenerationFactor { get; set; }
        public bool SalaryCap { get; set; }
        public int SalaryDemand { get; set; }
        /// <summary>
        /// The standard settings, the same values a challenge forces.
        /// </summary>
        public LegacyConfig()
        {
            // Settings not assigned below, such as MinorLeague, SalaryRetention, ForceSign or
            // ImperialSystem, keep their type default: false for switches and 0 for numbers.
            // LotteryCount, DraftRound and AutoSignCoaches are declared after the constructors but
            // are still set here.
            AutoSave = true;
            AutoSaveFrequency = 4;
            SalaryCap = true;
            SalaryIncrease = 1;
            Scoring = 2;
            SalaryDemand = 1;
            TradeDifficulty = 1.10f;
            PlayoffsDifficulty = 1;
            Injury = true;
            InjuryFrequency = 2;
            RookieGenerationFactor = 3;
            EditedPlayers = true;
            DayTime = 300;
            Notifications = true;
            ChampionNotifications = true;
            ContractNotifications = true;
            InjuryNotifications = true;
            TradeAlert = true;
            ConfirmTrade = true;
            Sounds = true;
            EnableStats = true;
            UpdateLineupOnSigning = true;
            UpdateLineupOnTrade = true;
            AutoLineupOnInjury = true;
            MouvementOnInjury = true;
            AutoSignFreeAgent = true;
            AutoSignOwnFreeAgent = true;
            AutoSignCoaches = true;
            AutoSignScout = true;
            LotteryCount = 4;
            DraftRound = 2;
            ManagerName = "";
        }

        /// <summary>
        /// A copy of every setting of the given configuration.
        /// </summary>
        public LegacyConfig(LegacyConfig content)
        {
            // The parameterless constructor does not run first, so every value comes from content.
            // The CanWrite filter keeps only properties with a setter, which here is all of them,
            // since each one is an auto-property with get and set.
            foreach (PropertyInfo property in typeof(LegacyConfig).GetProperties().Where(x => x.CanWrite))
            {
                // Each value is assigned as is, so the two configurations share no mutable state:
                // every property is a bool, int, float or string.
                property.SetValue(this, property.GetValue(content));
            }
        }
        /// <summary>
        /// These five settings are copied by the copying constructor like the ones above, since it
        /// finds properties by reflection rather than by their position in the class.
        /// </summary>
        public bool MinorLeague { get; set; }
        public bool SalaryRetention { get; set; }
        public int LotteryCount { get; set; }
        public int DraftRound { get; set; }
        public bool AutoSignCoaches { get; set; }
    }
}
