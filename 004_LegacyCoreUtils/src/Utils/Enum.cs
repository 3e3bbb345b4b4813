using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace LegacyCore.Utils
{
    /// <summary>
    /// The values of an enum in declared order, one per value: an alias (a second name for a value
    /// already declared) is not counted again.
    /// </summary>
    public static class Enum<T>
    {
        public static List<T> ToList()
        {
            return Fields().Select(x => (T)x.GetValue(null)).ToList();
        }

        /// <summary>
        /// The name of each value; with capital true, spaced as by Conv.ToSpaceCapital.
        /// </summary>
        public static List<string> ToStrings(bool capital)
        {
            return Fields().Select(x => capital ? x.Name.ToSpaceCapital() : x.Name).ToList();
        }

        /// <summary>
        /// A random value, as an int.
        /// </summary>
        public static int Random()
        {
            List<T> list = ToList();
            return Convert.ToInt32(list[Model.SportLeague.Instance.Generator.Next(list.Count)]);
        }

        public static int Count()
        {
            return Fields().Count;
        }

        private static List<FieldInfo> Fields()
        {
            return typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static)
                .GroupBy(x => Convert.ToInt64(x.GetValue(null)))
                .Select(x => x.First()).ToList();
        }
    }
}
