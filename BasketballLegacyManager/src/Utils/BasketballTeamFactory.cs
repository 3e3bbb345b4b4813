/*
 * Builds a squad for one country. It pools that country's players and rookies, keeps the best
 * three per position by Overall, and generates new players for any position that has fewer than
 * three. All data comes from the SportLeague singleton, and GeneratePlayer supplies the fill-ins.
 * The result is grouped by position, with the found players first and the generated ones after.
 */
using BasketballLegacyManager.Model;
using LegacyCore.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using LegacyCore.Utils;

namespace BasketballLegacyManager.Utils
{
    public class BasketballTeamFactory : LegacyTeamFactory
    {

        /// <summary>
        /// A null ageCutoff disables the age filter; otherwise only athletes born on or after it
        /// qualify. notOnRoster only screens the player list, and rookies are never checked for
        /// roster status or injuries.
        /// </summary>
        protected override List<Athlete> GenerateTeamFromCountry(Country country, DateTime? ageCutoff, int teamId, int baseOvr, int age, bool notOnRoster)
        {
            List<Athlete> ppl = new List<Athlete>();
            // Only players whose Injuries list is empty are eligible.
            var great = SportLeague.Instance.PlayerList.Where(x => x.Nationality == country && x.Injuries.Count == 0 && (ageCutoff != null ? (x.Birthday >= ageCutoff) : true));
            foreach (var m in great)
            {
                if (notOnRoster && m.OnRoster)
                {
                    continue;
                }

                ppl.Add(m);
            }

            var gotRookies = SportLeague.Instance.RookieList.Where(x => x.Nationality == country && (ageCutoff != null ? (x.Birthday >= ageCutoff) : true));
            foreach (var m in gotRookies)
            {
                ppl.Add(m);
            }

            // Sorting first makes each Take(3) below keep the three highest-rated athletes at that
            // position.
            ppl = ppl.OrderByDescending(x => x.Overall).ToList();

            var best = new List<Athlete>();
            best.AddRange(ppl.Where(x => x.GetPosition() == (int)Utils.Position.PF).Take(3));
            best.AddRange(ppl.Where(x => x.GetPosition() == (int)Utils.Position.SF).Take(3));
            best.AddRange(ppl.Where(x => x.GetPosition() == (int)Utils.Position.PG).Take(3));
            best.AddRange(ppl.Where(x => x.GetPosition() == (int)Utils.Position.SG).Take(3));
            best.AddRange(ppl.Where(x => x.GetPosition() == (int)Utils.Position.C).Take(3));
            // Each count is at most 3 because of the Take(3) above.
            int pfcount = best.Count(x => x.GetPosition() == (int)Utils.Position.PF);
            int sfcount = best.Count(x => x.GetPosition() == (int)Utils.Position.SF);
            int pgcount = best.Count(x => x.GetPosition() == (int)Utils.Position.PG);
            int sgcount = best.Count(x => x.GetPosition() == (int)Utils.Position.SG);
            int ccount = best.Count(x => x.GetPosition() == (int)Utils.Position.C);
            // Example: if only two PF are found, pfcount is 2 and the loop runs once, adding one
            // generated PF. Fill-ins get baseOvr with variability 8, Average potential, and year
            // set to the current year minus age.
            if (pfcount < 3)
            {
                for (int i = 0; i < 3 - pfcount; i++)
                {
                    var plr = SportLeague.Instance.GeneratePlayer(teamId: teamId, position: (int)Utils.Position.PF, Enum<PlayerType>.Random(),
                    country: country, baseOvr: baseOvr, variability: 8, potential: Potential.Average, year: SportLeague.Instance.Year - age, true);
                    best.Add(plr);
                }
            }
            // The same fill-up applies to SF, and likewise to PG, SG and C below.
            if (sfcount < 3)
            {
                for (int i = 0; i < 3 - sfcount; i++)
                {
                    var plr = SportLeague.Instance.GeneratePlayer(teamId: teamId, position: (int)Utils.Position.SF, Enum<PlayerType>.Random(),
                    country: country, baseOvr: baseOvr, variability: 8, potential: Potential.Average, year: SportLeague.Instance.Year - age, true);

                    best.Add(plr);
                }
            }
            if (pgcount < 3)
            {
                for (int i = 0; i < 3 - pgcount; i++)
                {
                    var plr = SportLeague.Instance.GeneratePlayer(teamId: teamId, position: (int)Utils.Position.PG, Enum<PlayerType>.Random(),
                    country: country, baseOvr: baseOvr, variability: 8, potential: Potential.Average, year: SportLeague.Instance.Year - age, true);

                    best.Add(plr);
                }
            }
            if (sgcount < 3)
            {
                for (int i = 0; i < 3 - sgcount; i++)
                {
                    var plr = SportLeague.Instance.GeneratePlayer(teamId: teamId, position: (int)Utils.Position.SG, Enum<PlayerType>.Random(),
                    country: country, baseOvr: baseOvr, variability: 8, potential: Potential.Average, year: SportLeague.Instance.Year - age, true);

                    best.Add(plr);
                }
            }
            if (ccount < 3)
            {
                for (int i = 0; i < 3 - ccount; i++)
                {
                    var plr = SportLeague.Instance.GeneratePlayer(teamId: teamId, position: (int)Utils.Position.C, Enum<PlayerType>.Random(),
                    country: country, baseOvr: baseOvr, variability: 8, potential: Potential.Average, year: SportLeague.Instance.Year - age, true);

                    best.Add(plr);
                }
            }

            // Order: found PF, SF, PG, SG and C, then generated players in that same position
            // order.
            return best;
        }
    }
}
