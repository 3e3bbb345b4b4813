/*
 * Turns a pick's overall slot into a trade value on a piecewise scale that drops as the slot
 * number rises.
 */
using System;
using LegacyCore.Model;

namespace BasketballLegacyManager.Model
{
    [Serializable()]
    public class Pick : LegacyPick
    {
        public Pick(string content) : base(content) { }
        public Pick(int y, int ow, int or, int r) : base(y, ow, or, r) { }

        protected override int GetValueFromTotal(int total)
        {
            var valeur = 0;
            if (total == 1)
            {
                valeur = 3500;
            }
            else if (total == 2)
            {
                valeur = 3000;
            }
            else if (total >= 2 && total < 15)
            {
                // Only slots 3 to 14 reach here; slot 10 gives 2809.8 - 1095.8 = 1714, rounded by
                // Convert.ToInt32.
                valeur = Convert.ToInt32(-109.58 * total + 2809.8);
            }
            else if (total >= 15 && total < 31)
            {
                // Slot 20 gives 2002.1 - 1029.12 = 972.98, rounded to 973.
                valeur = Convert.ToInt32(-51.456 * total + 2002.1);
            }
            else if (total >= 31 && total <= 39)
            {
                // Runs from 350 at slot 31 down to 190 at slot 39.
                valeur = Convert.ToInt32((-20 * total + 970));
            }
            else if (total >= 40 && total < 49)
            {
                valeur = Convert.ToInt32((-10 * total + 580));
            }
            else
            {
                // Covers slot 49 and above, plus zero or negative totals; slot 49 gives 95 and
                // slot 60 gives 40.
                valeur = Convert.ToInt32((-5 * total + 340));
            }
            return valeur;
        }
    }
}
