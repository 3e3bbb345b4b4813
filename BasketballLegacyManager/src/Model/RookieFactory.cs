/*
 * Builds random basketball rookies for a given draft class and year. The Set* overrides fill
 * per-class weight tables for motivation, position, player type and potential, plus the overall
 * ranges. GetRookie draws one index from each table for the class and maps it onto the matching
 * value array or enum. It then rolls height, weight, name, birthday, health, discipline, ratings
 * and jersey before constructing a Rookie. Potential weights are shifted first by the league's
 * rookie generation factor, and all randomness comes from the shared SportLeague generator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LegacyCore.Model;
using LegacyCore.Utils;
using BasketballLegacyManager.Utils;

namespace BasketballLegacyManager.Model
{
    public class RookieFactory : LegacyRookieFactory
    {
        public RookieFactory() : base()
        {
            // The ten countries pair by position with the ten weights in SetCountryOdds, so an
            // index drawn from CountryOdds picks the entry here; reordering one list without the
            // other moves weights onto different countries.
            CountryArray = new Country[] { 
                Country.USA, Country.ITA,
                Country.RUS, Country.BRA, Country.SRB, Country.FRA, Country.ESP, Country.GRE, Country.GER, Country.ARG
            };
            SetCountryOdds();
        }

        public override LegacyRookie GetRookie(DraftClass draftClass, int year)
        {
            // The class value indexes each per-class list, and those lists hold seven rows, so
            // only class values 0 to 6 have a row.
            int draftIndex = (int)draftClass;
            
            // One delta per potential slot, scaled by RookieGenerationFactor - 3: a factor of 5
            // adds 200 to the first three slots and takes 200 from slots 4 to 8 (floored at 0), a
            // factor of 3 changes nothing, and a factor of 1 moves weight the other way.
            int[] deltaPotential = new int[] { 100, 100, 100, 000, -100, -100, -100, -100, -100 };
            // The last slot is never adjusted, and a slot equal to its successor is skipped. The
            // change is applied to a copy of PotentialOdds, so it does not build up across calls
            // for the same class.
            int[] potentialOdds = (int[])PotentialOdds[draftIndex].Clone();
            for (int i = 0; i < potentialOdds.Length - 1; i++)
            {
                if (potentialOdds[i] != potentialOdds[i + 1])
                    potentialOdds[i] = Math.Max(0, potentialOdds[i] + deltaPotential[i] * (SportLeague.Instance.GameConfig.RookieGenerationFactor - 3));
            }

            int motivationIndex = GetIndexFromOddsArray(MotivationOdds[draftIndex]);
            int positionIndex = GetIndexFromOddsArray(PositionOdds[draftIndex]);
            int playerTypeIndex = GetIndexFromOddsArray(PlayerTypeOdds[draftIndex]);
            int potentialIndex = GetIndexFromOddsArray(potentialOdds);
            int countryIndex = GetIndexFromOddsArray(CountryOdds.ToArray());
            int handedIndex = GetIndexFromOddsArray(HandedOdds.ToArray());

            Potential potential = PotentialArray[potentialIndex];
            Motivation motivation = MotivationArray[motivationIndex];
            // Position and player type are plain casts of the drawn index, so slot order in
            // SetPositionOdds and SetPlayerTypeOdds must follow the enum order.
            Position position = (Position)positionIndex;
            PlayerType playerType = (PlayerType)playerTypeIndex;
            Country country = CountryArray[countryIndex];
            Handed handed = HandedArray[handedIndex];

            // The upper bound is OverallMax + 1, so with an upper-exclusive Next class 0 yields 75
            // to 85 inclusive.
            int overall = SportLeague.Instance.Generator.Next(OverallMin[draftIndex], OverallMax[draftIndex]+1);

            int height = GetHeight(position);
            int weight = GetWeight(height);
            var name = SportLeague.Instance.GetNameFromCountry(country);
            var birthday = GetBirthday(year, 19);

            float health = GetHealth();
            var discipline = GetDiscipline();

            // Offense and defense start at overall, and a coin flip lowers one of them
            // by 0 to 3 points.
            int delta = SportLeague.Instance.Generator.Next(0, 4);
            bool add = (SportLeague.Instance.Generator.Next(0,2) == 0);
            int offense = overall, defense = overall;
            if (add)
                offense -= delta;
            else
                defense -= delta;

            int jersey = SportLeague.Instance.Generator.Next(SportLeague.Instance.MIN_JERSEY_NUMBER, 100);

            var rookie = new Rookie(SportLeague.Instance.GetId(), name.Item1, name.Item2, position, playerType,
                handed, potential, motivation, offense, defense,
                null, birthday, height, weight, country, draftClass, health, year, 
                -1, jersey, discipline);

            return rookie;
        }

        /// <summary>
        /// Ten weights, one per CountryArray entry in the same order; the result is kept as a list
        /// and turned back into an array on every GetRookie call.
        /// </summary>
        protected override void SetCountryOdds()
        {
            var array = GenerateOddsArray(new float[] { 
                8858.0f, 255, 237, 123, 97, 97, 97, 97, 70, 70
            }, 4);
            CountryOdds = array.ToList();
        }

        protected override void SetHandedOdds()
        {
            // Two equal weights give each HandedArray entry the same chance.
            HandedOdds = new List<int>() { 50, 50 };
        }

        protected override void SetOveralls()
        {
            // Seven entries, one per draft class; neither bound ever rises as the class index
            // grows.
            OverallMin = new List<int>() { 75, 72, 70, 65, 60, 60, 55 };
            OverallMax = new List<int>() { 85, 81, 80, 75, 70, 70, 65 };
        }

        protected override void SetMotivationOdds()
        {
            // Each of the seven rows holds five weights for one draft class, read against
            // MotivationArray; weight drifts toward the last two slots in later classes, and class
            // 0 gives those two zero weight.
            List<int[]> odds = new List<int[]>();
            odds.Add(GenerateOddsArray(new float[] { 25, 25, 50, 0.00f, 0.00f }, 2));
            odds.Add(GenerateOddsArray(new float[] { 10.75f, 25, 50, 6.25f, 8 }, 2));
            odds.Add(GenerateOddsArray(new float[] { 8.5f, 15.75f, 50, 19.25f, 6.25f }, 2));
            odds.Add(GenerateOddsArray(new float[] { 5, 10, 47.50f, 22, 15.50f }, 2));
            odds.Add(GenerateOddsArray(new float[] { 2.50f, 8.50f, 43.75f, 27.75f, 18.50f }, 2));
            odds.Add(GenerateOddsArray(new float[] { 2.00f, 6, 37.5f, 27.5f, 27 }, 2));
            odds.Add(GenerateOddsArray(new float[] { 1, 4, 35.42f, 30.48f, 29.10f }, 2));
            MotivationOdds = odds;
        }

        protected override void SetPositionOdds()
        {
            List<int[]> odds = new List<int[]>();
            // Every class weights the five positions equally, so position does not depend on draft
            // class.
            odds.Add(GenerateOddsArray(new float[] { 20, 20, 20, 20, 20 }, 2));
            odds.Add(GenerateOddsArray(new float[] { 20, 20, 20, 20, 20 }, 2));
            odds.Add(GenerateOddsArray(new float[] { 20, 20, 20, 20, 20 }, 2));
            odds.Add(GenerateOddsArray(new float[] { 20, 20, 20, 20, 20 }, 2));
            odds.Add(GenerateOddsArray(new float[] { 20, 20, 20, 20, 20 }, 2));
            odds.Add(GenerateOddsArray(new float[] { 20, 20, 20, 20, 20 }, 2));
            odds.Add(GenerateOddsArray(new float[] { 20, 20, 20, 20, 20 }, 2));
            PositionOdds = odds;
        }

        protected override void SetPlayerTypeOdds()
        {
            List<int[]> odds = new List<int[]>();
            // All classes share one split: half the weight on the first player type, a quarter on
            // each of the others.
            odds.Add(GenerateOddsArray(new float[] { 50, 25, 25 }, 2));
            odds.Add(GenerateOddsArray(new float[] { 50, 25, 25 }, 2));
            odds.Add(GenerateOddsArray(new float[] { 50, 25, 25 }, 2));
            odds.Add(GenerateOddsArray(new float[] { 50, 25, 25 }, 2));
            odds.Add(GenerateOddsArray(new float[] { 50, 25, 25 }, 2));
            odds.Add(GenerateOddsArray(new float[] { 50, 25, 25 }, 2));
            odds.Add(GenerateOddsArray(new float[] { 50, 25, 25 }, 2));
            PlayerTypeOdds = odds;
        }

        protected override void SetPotentialOdds()
        {
            // Nine slots per row match the nine deltas in GetRookie; later classes put weight on
            // later slots, class 6 is the only row with weight in slot 6, and no row uses slots 7
            // or 8.
            List<int[]> odds = new List<int[]>();
            odds.Add(GenerateOddsArray(new float[] { 25, 50, 25, 0.00f, 0.00f, 0.00f, 0.00f, 0.00f, 0.00f }, 2));
            odds.Add(GenerateOddsArray(new float[] { 5.25f, 35.50f, 33.75f, 25.5f, 0.00f, 0.00f, 0.00f, 0.00f, 0.00f }, 2));
            odds.Add(GenerateOddsArray(new float[] { 4.25f, 22, 31.25f, 22.75f, 19.75f, 0.00f, 0.00f, 0.00f, 0.00f }, 2));
            odds.Add(GenerateOddsArray(new float[] { 1.5f, 5, 15, 50, 28.5f, 0.00f, 0.00f, 0.00f, 0.00f }, 2));
            odds.Add(GenerateOddsArray(new float[] { 0.5f, 2.25f, 6, 29.5f, 35.5f, 26.25f, 0.00f, 0.00f, 0.00f }, 2));
            odds.Add(GenerateOddsArray(new float[] { 0.25f, 1.00f, 3, 20, 38, 37.75f, 0.00f, 0.00f, 0.00f }, 2));
            odds.Add(GenerateOddsArray(new float[] { 0.05f, 0.40f, 3.17f, 8.33f, 14.58f, 20.83f, 52.64f, 0.00f, 0.00f }, 2));
            PotentialOdds = odds;
        }

        /// <summary>
        /// Rolls feet and inches by position and returns them as digits joined into one number,
        /// feet first: 6 feet 4 inches gives 64, 6 feet 10 inches gives 610. Centers draw from the
        /// tallest ranges and point guards from the shortest.
        /// </summary>
        public int GetHeight(Position position)
        {
            int height = 6;
            int inch = 0;
            if (position == Position.C)
            {
                if (SportLeague.Instance.Generator.Next(0, 2) == 1)
                    inch = SportLeague.Instance.Generator.Next(9, 13);
                else
                    inch = SportLeague.Instance.Generator.Next(7, 9);
            }
            else if (position == Position.PG)
            {
                inch = SportLeague.Instance.Generator.Next(0, 7);
            }
            else
            {
                if (SportLeague.Instance.Generator.Next(0, 2) == 1)
                    inch = SportLeague.Instance.Generator.Next(7, 12);
                else
                    inch = SportLeague.Instance.Generator.Next(2, 7);
            }

            // An inch draw of 12 or more carries into feet, so a center's 12 becomes 7 feet 0
            // inches and returns 70.
            while (inch >= 12)
            {
                inch -= 12;
                height++;
            }
            return Convert.ToInt32(height.ToString() + inch.ToString());
        }
    }
}
