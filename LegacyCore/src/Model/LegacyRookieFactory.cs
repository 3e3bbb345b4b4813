using System;
using System.Collections.Generic;
using System.Linq;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    /// <summary>
    /// Draws new prospects. Every odds array holds integer weights (not cumulative), one per entry
    /// of the matching value array; the per-draft-class lists have one array per DraftClass.
    /// </summary>
    public abstract class LegacyRookieFactory
    {
        /// <summary>
        /// Sets the value arrays and calls the Set*Odds hooks but SetCountryOdds, which the subclass
        /// calls once it has set CountryArray.
        /// </summary>
        public LegacyRookieFactory()
        {
            HandedArray = new[] { Handed.Left, Handed.Right };
            // Best first, as the motivation odds rows are written.
            MotivationArray = new[] { Motivation.Excellent, Motivation.High, Motivation.Medium, Motivation.Low, Motivation.VeryLow };
            PotentialArray = new[] { Potential.FiveStar, Potential.FourHalfStar, Potential.FourStar, Potential.ThreeHalfStar, Potential.ThreeStar,
                Potential.TwoHalfStar, Potential.TwoStar, Potential.OneHalfStar, Potential.OneStar };
            SetHandedOdds();
            SetMotivationOdds();
            SetOveralls();
            SetPlayerTypeOdds();
            SetPositionOdds();
            SetPotentialOdds();
        }

        public Country[] CountryArray { get; set; }
        public List<int> CountryOdds { get; set; }
        public Handed[] HandedArray { get; set; }
        public List<int> HandedOdds { get; set; }
        public Motivation[] MotivationArray { get; set; }
        public List<int[]> MotivationOdds { get; set; }
        public Potential[] PotentialArray { get; set; }
        public List<int[]> PotentialOdds { get; set; }
        public List<int[]> PositionOdds { get; set; }
        public List<int[]> PlayerTypeOdds { get; set; }
        public List<int> OverallMin { get; set; }
        public List<int> OverallMax { get; set; }

        /// <summary>
        /// Turns weights with the given number of decimals into integer weights: 6.25 with 2
        /// decimals gives 625.
        /// </summary>
        public int[] GenerateOddsArray(float[] odds, int decimals)
        {
            return odds.Select(x => Convert.ToInt32(Math.Round(x * Math.Pow(10, decimals)))).ToArray();
        }

        /// <summary>
        /// Draws an index with a chance proportional to its weight.
        /// </summary>
        public int GetIndexFromOddsArray(int[] odds)
        {
            int draw = SportLeague.Instance.Generator.Next(0, Math.Max(1, odds.Sum()));
            for (int i = 0; i < odds.Length; i++)
            {
                draw -= odds[i];
                if (draw < 0)
                {
                    return i;
                }
            }

            return odds.Length - 1;
        }

        /// <summary>
        /// A random day of the year that makes the age in the given year.
        /// </summary>
        public DateTime GetBirthday(int year, int age)
        {
            return new DateTime(year - age, SportLeague.Instance.Generator.Next(1, 13), SportLeague.Instance.Generator.Next(1, 29));
        }

        public Motivation GetDiscipline()
        {
            return MotivationArray[SportLeague.Instance.Generator.Next(0, MotivationArray.Length)];
        }

        /// <summary>
        /// An injury resistance from 0 to 3 (exclusive).
        /// </summary>
        public float GetHealth()
        {
            return (float)(SportLeague.Instance.Generator.NextDouble() * 3);
        }

        /// <summary>
        /// A weight in pounds for the height (feet and inches written together, e.g. 610 for
        /// 6'10''): 180 lbs at 6'0'', 6 more per inch, give or take 10.
        /// </summary>
        public int GetWeight(int height)
        {
            string h = height.ToString();
            int inches = (h[0] - '0') * 12 + (h.Length > 1 ? Convert.ToInt32(h.Substring(1)) : 0);
            return 180 + (inches - 72) * 6 + SportLeague.Instance.Generator.Next(-10, 11);
        }

        protected abstract void SetCountryOdds();
        protected abstract void SetHandedOdds();
        protected abstract void SetMotivationOdds();
        protected abstract void SetOveralls();
        protected abstract void SetPlayerTypeOdds();
        protected abstract void SetPositionOdds();
        protected abstract void SetPotentialOdds();
        public abstract LegacyRookie GetRookie(DraftClass draftClass, int year);
    }
}
