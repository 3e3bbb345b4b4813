using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using LegacyCore.Model;

namespace LegacyCore.Utils
{
    public static class UtilsExtensions
    {
        /// <summary>
        /// A random element, drawn with the league's generator. Throws on an empty list.
        /// </summary>
        public static T Random<T>(this List<T> list)
        {
            return list[SportLeague.Instance.Generator.Next(list.Count)];
        }

        /// <summary>
        /// Whole years from one date to the other, counting a year only once its anniversary is
        /// reached.
        /// </summary>
        public static int YearBetweenDate(this DateTime from, DateTime to)
        {
            int years = to.Year - from.Year;
            if (to.Month < from.Month || (to.Month == from.Month && to.Day < from.Day))
            {
                years--;
            }
            return years;
        }

        /// <summary>
        /// The potential as a star count: FiveStar gives "5", FourHalfStar "4.5" and OneStar "1".
        /// </summary>
        public static string GetString(this Potential p)
        {
            return (5f - (int)p * 0.5f).ToString("0.#", CultureInfo.InvariantCulture);
        }

        public static string GetString(this ContractStatus status)
        {
            return status.ToString().ToSpaceCapital();
        }

        /// <summary>
        /// The country whose full name (GetFullName) this is.
        /// </summary>
        public static Country GetCountryFromLong(this string fullName)
        {
            return Enum<Country>.ToList().First(x => x.GetFullName() == fullName);
        }

        public static string GetString(this TeamResult result)
        {
            return result.ToString().ToSpaceCapital();
        }

        /// <summary>
        /// The country's first name that is not all capitals, with spaces: "United_States" gives
        /// "United States"; a country of one code only (GRE) is named by it.
        /// </summary>
        public static string GetFullName(this Country c)
        {
            return (GetNames(c).FirstOrDefault(x => !x.All(char.IsUpper)) ?? c.GetCode()).ToSpaceCapital();
        }

        /// <summary>
        /// The country's code: its first name of three capitals, the short name of its national
        /// team (Canada gives "CAN", Germany "DEU"); a country without one gives its first name.
        /// </summary>
        public static string GetCode(this Country c)
        {
            List<string> names = GetNames(c);
            return names.FirstOrDefault(x => x.Length == 3 && x.All(char.IsUpper)) ?? names[0];
        }

        /// <summary>
        /// The names of an enum value, in declared order.
        /// </summary>
        private static List<string> GetNames<T>(T value)
        {
            return typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static).Where(x => x.GetValue(null).Equals(value)).Select(x => x.Name).ToList();
        }

        /// <summary>
        /// The grade (Champions, the best, to Unacceptable) a motivation stands for: a grade is
        /// its own, the model's words Excellent to VeryLow (and their aliases) give the grades in
        /// order, and so do the player motivations from HighMotivation to NotWellMotivated. Any
        /// other value has no grade and is returned as it is.
        /// </summary>
        public static Motivation GetGrade(this Motivation m)
        {
            switch (m)
            {
                case Motivation.Excellent:
                case Motivation.HighMotivation:
                    return Motivation.Champions;
                case Motivation.High:
                case Motivation.WellMotivated:
                    return Motivation.ExceedsExpectations;
                case Motivation.Medium:
                case Motivation.MediocreMotivation:
                    return Motivation.MeetsExpectations;
                case Motivation.Low:
                case Motivation.LowMotivation:
                    return Motivation.DoesNotMeetExpectations;
                case Motivation.VeryLow:
                case Motivation.NotWellMotivated:
                    return Motivation.Unacceptable;
                default:
                    return m;
            }
        }
    }
}
