using System;
using System.Globalization;
using System.Text;

namespace LegacyCore.Utils
{
    /// <summary>
    /// Conversions used for display: money, units and enum names.
    /// </summary>
    public static class Conv
    {
        /// <summary>
        /// Money in short form: 12500000 gives "$12.50M", 750000 gives "$750K".
        /// </summary>
        public static string ToString(int money)
        {
            string sign = money < 0 ? "-" : "";
            long abs = Math.Abs((long)money);
            if (abs >= 1000000)
            {
                return sign + "$" + (abs / 1000000f).ToString("0.00", CultureInfo.InvariantCulture) + "M";
            }
            return sign + "$" + (abs / 1000f).ToString("0", CultureInfo.InvariantCulture) + "K";
        }

        public static float CmToInch(float cm)
        {
            return cm / 2.54f;
        }

        public static float InchToCm(float inch)
        {
            return inch * 2.54f;
        }

        public static float KgToLbs(float kg)
        {
            return kg * 2.20462f;
        }

        public static float LbsToKg(float lbs)
        {
            return lbs / 2.20462f;
        }

        /// <summary>
        /// Splits a name at its capitals and underscores: "BrokenLeg" gives "Broken Leg". With
        /// capital false, the words after the first are put in lower case ("Broken leg").
        /// </summary>
        public static string ToSpaceCapital(this string s, bool capital = true)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '_')
                {
                    builder.Append(' ');
                    continue;
                }
                bool newWord = i > 0 && char.IsUpper(c) && (char.IsLower(s[i - 1]) || (i + 1 < s.Length && char.IsLower(s[i + 1]) && s[i - 1] != '_'));
                if (newWord && builder.Length > 0 && builder[builder.Length - 1] != ' ')
                {
                    builder.Append(' ');
                }
                builder.Append(!capital && newWord ? char.ToLowerInvariant(c) : c);
            }
            return builder.ToString();
        }
    }
}
