using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace LegacyCore.Utils
{
    /// <summary>
    /// The values of an enum in declared order, one per value: an alias (a second name for a value
    /// already declared) is not counted again, and a value declared [Browsable(false)] is left
    /// out.
    /// </summary>
    public static class Enum<T>
    {
        public static List<T> ToList()
        {
            return Fields().Select(x => (T)x.GetValue(null)).ToList();
        }

        /// <summary>
        /// The name of each value, the one its ToString() gives, so that a value's ToString() is
        /// found in the list; with capital true, spaced as by Conv.ToSpaceCapital.
        /// </summary>
        public static List<string> ToStrings(bool capital)
        {
            return ToList().Select(x => capital ? x.ToString().ToSpaceCapital() : x.ToString()).ToList();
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
                .Select(x => x.First())
                .Where(x => x.GetCustomAttribute<BrowsableAttribute>()?.Browsable ?? true).ToList();
        }
    }
}
