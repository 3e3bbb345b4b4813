using System;
using System.Collections.Generic;
using System.Linq;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    /// <summary>
    /// A draft prospect. Tier is the scouting level reached on it (compared with
    /// LegacyScoutLevel), PointScout the scouting interest used to order prospects.
    /// </summary>
    [Serializable]
    public abstract class LegacyRookie : Athlete
    {
        /// <summary>
        /// The draft year: the first league year the prospect starts at 19 (see Person.Age).
        /// </summary>
        public int GetDraftEligibility()
        {
            DateTime start = new DateTime(Birthday.Year, Math.Max(1, SportLeague.Instance.YearStartingMonth), 1);
            return Birthday.Year + (Birthday > start ? 20 : 19);
        }

        public LegacyRookie()
        {
        }

        public LegacyRookie(string content) : base(content)
        {
        }

        public LegacyRookie(int id, string firstName, string lastName, Handed handed, Potential potential, Motivation motivation, LegacyContract contract, DateTime datetime, int height, int weight, Country country, DraftClass dc, float health, int year, int maxOverall, int favoriteNumber, Motivation discipline)
            : base(id, firstName, lastName, country, datetime, height, weight, handed, potential, motivation, contract, default((int, int, int, int, int)), health, favoriteNumber, discipline)
        {
            DraftClass = dc;
            DraftEligibility = year;
            YearEligibility = year;
            MaxOverall = maxOverall;
        }

        public DraftClass DraftClass { get; set; }
        public int DraftEligibility { get; set; }
        public int Tier { get; set; }
        public int ProjectedOverall { get; set; }

        /// <summary>
        /// The setup shared by every new prospect, run once its ratings and position are set.
        /// </summary>
        public void Constructor()
        {
            OriginalPotential = Potential;
            OriginalMotivation = Motivation;
            ProjectedOverall = Overall;
            NeedGeneratedFace = true;
            SetContractStatus();
            SetPlayingCountry();
        }

        /// <summary>
        /// The scouting region the prospect plays in: its nationality when it is one of the main
        /// scouting countries, otherwise the last of them (the rest of the world).
        /// </summary>
        public void SetPlayingCountry()
        {
            List<Country> countries = SportLeague.Instance.GetMainScoutGenerationCountries();
            PlayingCountry = countries.Contains(Nationality) ? Nationality : countries.Last();
        }

        /// <summary>
        /// For a career that starts after the season's scouting: the prospect is known to a random
        /// depth, from nothing to an excellent report, with the scouting interest it would have
        /// drawn.
        /// </summary>
        public void RandomiseScoutingInformation()
        {
            Tier = SportLeague.Instance.Generator.Next(0, LegacyScoutLevel.EXCELLENT + 1);
            PointScout = Tier * 25 + SportLeague.Instance.Generator.Next(0, 25);
        }

        public override bool IsProspect()
        {
            return true;
        }

        /// <summary>
        /// Reads the Athlete fields, then draft class, draft eligibility, tier, projected overall
        /// and scouting points.
        /// </summary>
        protected override (int, string[]) Load(string content)
        {
            (int index, string[] split) = base.Load(content);
            DraftClass = ToEnum<DraftClass>(split[index++]);
            DraftEligibility = ToInt(split[index++]);
            Tier = ToInt(split[index++]);
            ProjectedOverall = ToInt(split[index++]);
            PointScout = ToInt(split[index++]);
            return (index, split);
        }

        /// <summary>
        /// The Athlete line followed by draft class, draft eligibility, tier, projected overall and
        /// scouting points.
        /// </summary>
        public override string GetLoadString()
        {
            return base.GetLoadString() + SportLeague.Instance.SEPARATOR + Join(new object[] { DraftClass, DraftEligibility, Tier, ProjectedOverall, PointScout });
        }

        public abstract Athlete ToPlayer(int teamId, (int, int, int, int, int) drafted);
        public Country PlayingCountry { get; set; }
        public int PointScout { get; set; }
    }
}
