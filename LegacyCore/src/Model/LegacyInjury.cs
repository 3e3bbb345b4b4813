using System;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    /// <summary>
    /// An injury that happened on Date and keeps the athlete out for Recovery days.
    /// </summary>
    [Serializable]
    public class LegacyInjury
    {
        public int Recovery { get; set; }
        public DateTime Date { get; set; }
        /// <summary>
        /// What happened, as the injury report puts it after the player's name ("suffered a broken
        /// hand"); made from the injury type unless one was set.
        /// </summary>
        public string Description
        {
            get
            {
                string type = Conv.ToSpaceCapital(InjuryType.ToString(), false).ToLower();
                return description ?? "suffered " + ("aeiou".IndexOf(type[0]) >= 0 ? "an " : "a ") + type;
            }
            set { description = value; }
        }
        private string description;

        /// <summary>
        /// The recovery time in days ("5d"), weeks ("3w") or months ("2m").
        /// </summary>
        public string GetRecoveryTimeShortString()
        {
            if (Recovery < 7)
            {
                return Recovery + "d";
            }

            return Recovery < 30 ? (Recovery / 7) + "w" : (Recovery / 30) + "m";
        }

        /// <summary>
        /// The days of recovery left on the given day, never below 0.
        /// </summary>
        public int GetTimeLeft(DateTime today)
        {
            return Math.Max(0, Recovery - (today.Date - Date.Date).Days);
        }

        public InjuryType InjuryType { get; set; }
    }
}
