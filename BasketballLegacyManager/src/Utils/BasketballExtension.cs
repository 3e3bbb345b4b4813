/*
 * Turns basketball enums into display text and turns short codes back into enums. Position and
 * PlayerType map to fixed English labels. CoachingRole labels are built from league abbreviations
 * read from the SportLeague singleton, so its Leagues list must already hold the Prime and
 * Secondary entries. The parsers never throw on unknown text and return a default value instead.
 */
using LegacyCore.Model;
using System.Linq;
using LegacyCore.Controllers;
using LegacyCore.Utils;
using System;

namespace BasketballLegacyManager.Utils
{
    public static class BasketballExtension
    {
        /// <summary>
        /// Any value not listed falls back to "Shooting Guard" rather than an empty string.
        /// </summary>
        public static string GetString(this Position position)
        {
            switch(position)
            {
                case Position.PG:
                    return "Point Guard";
                case Position.SG:
                    return "Shooting Guard";
                case Position.C:
                    return "Center";
                case Position.PF:
                    return "Power Forward";
                case Position.SF:
                    return "Small Forward";
            }

            return "Shooting Guard";
        }

        /// <summary>
        /// Unlisted values return an empty string.
        /// </summary>
        public static string GetString(this PlayerType p)
        {
            switch (p)
            {
                case PlayerType.PLM:
                    return "Playmaker";
                case PlayerType.SHT:
                    return "Shooter";
                case PlayerType.DEF:
                    return "Defensive";
            }

            return "";
        }

        /// <summary>
        /// Leagues is indexed by the LeagueId cast to int. Every role other than the two listed is
        /// labelled as the secondary league's head coach.
        /// </summary>
        public static string GetString(this CoachingRole c)
        {
            switch (c)
            {
                case CoachingRole.HeadCoach:
                    return SportLeague.Instance.Leagues[(int)LeagueId.Prime].Abbreviation + " Head Coach";
                case CoachingRole.MajorAssistantCoach:
                    return SportLeague.Instance.Leagues[(int)LeagueId.Prime].Abbreviation + " Assistant Coach";
                default:
                    return SportLeague.Instance.Leagues[(int)LeagueId.Secondary].Abbreviation + " Head Coach";
            }
        }

        /// <summary>
        /// The short form uses bare codes for the prime league's roles, but prefixes the secondary
        /// league's abbreviation in the default case.
        /// </summary>
        public static string GetShortString(this CoachingRole c)
        {
            switch (c)
            {
                case CoachingRole.HeadCoach:
                    return "HC";
                case CoachingRole.MajorAssistantCoach:
                    return "AS";
                default:
                    return SportLeague.Instance.Leagues[(int)LeagueId.Secondary].Abbreviation + " HC";
            }
        }

        /// <summary>
        /// The match is exact and case-sensitive, so null, "sht" or any unknown text all yield SHT.
        /// </summary>
        public static PlayerType GetPlayerType(this string pt)
        {
            PlayerType res = PlayerType.SHT;

            switch (pt)
            {
                case "SHT":
                    res = PlayerType.SHT;
                    break;
                case "DEF":
                    res = PlayerType.DEF;
                    break;
                case "PLM":
                    res = PlayerType.PLM;
                    break;
            }

            return res;
        }

        /// <summary>
        /// Compares each enum name exactly. With no match, FirstOrDefault returns
        /// default(Position), the member whose value is 0, and does not signal failure.
        /// </summary>
        public static Position GetPosition(this string pos)
        {
            return Enum<Position>.ToList().FirstOrDefault(x => x.ToString() == pos);
        }
    }
}
