/*
 * Builds the full set of awards a save holds: the constructor creates each trophy with a display
 * name and description, then registers every one in the inherited Trophies collection. The named
 * properties point at the same instances as the collection entries, so code can reach a specific
 * award by property or by iterating the collection. The class is marked serializable, so these
 * award objects travel with the rest of the model when it is serialized.
 */
using System;
using BasketballLegacyManager.Trophies;

namespace BasketballLegacyManager.Model
{
    [Serializable]
    public class TrophyManager : LegacyCore.Controllers.LegacyTrophyManager
    {
        public LegacyChampion LegacyChampion { get; set; }
        public MinorLegacyChampion MinorLegacyChampion { get; set; }
        public CoachOfTheYear CoachOfTheYear { get; set; }
        public RookieOfTheYear RookieOfTheYear { get; set; }
        public MostValuablePlayer MostValuablePlayer { get; set; }
        public PlayoffsMVP PlayoffsMVP { get; set; }
        public DefensivePlayerOfTheYear DefensivePlayerOfTheYear { get; set; }

        public LegacyCore.Trophies.MostImprovedPlayer MostImprovedPlayer { get; set; }
        public LegacyCore.Trophies.TournamentChampion WorldCupChampion { get; set; }
        public LegacyCore.Trophies.TournamentChampion WorldJuniorsChampion { get; set; }

        public LegacyCore.Trophies.TournamentMVP WorldCupMVP { get; set; }
        public LegacyCore.Trophies.TournamentMVP WorldJuniorsMVP { get; set; }

        /// <summary>
        /// The base constructor runs before this body, and the Add calls below rely on it leaving
        /// Trophies non-null.
        /// </summary>
        public TrophyManager() : base()
        {
            LegacyChampion = new LegacyChampion("Major League Champion", "Awarded to the team that won the playoffs");
            // Both tournament champions share one TournamentChampion type and are told apart only
            // by the short code and league id passed in. WorldCupChampion gets WCC with
            // InternationalPlayer, and WorldJuniorsChampion gets WJC with InternationalJunior.
            WorldCupChampion = new LegacyCore.Trophies.TournamentChampion("World Cup Champion", "Awarded to the team that won the world cup", "WCC", LegacyCore.Utils.LeagueId.InternationalPlayer);
            WorldJuniorsChampion = new LegacyCore.Trophies.TournamentChampion("World Juniors Champion", "Awarded to the team that won the world juniors", "WJC", LegacyCore.Utils.LeagueId.InternationalJunior);
            MinorLegacyChampion = new MinorLegacyChampion("Minor League Champion", "Awarded to the team that won the minor league playoffs");
            CoachOfTheYear = new CoachOfTheYear("Coach of the Year", "Awarded to the best coach of the year");
            RookieOfTheYear = new RookieOfTheYear("Rookie of the Year", "Awarded to the best rookie of the year");
            MostValuablePlayer = new MostValuablePlayer("Most Valuable Player", "Awarded to the league MVP");
            PlayoffsMVP = new PlayoffsMVP("Playoffs MVP", "Awarded to the league playoffs MVP");
            DefensivePlayerOfTheYear = new DefensivePlayerOfTheYear("Defensive Player of the Year", "Awarded to the best defensive player of the year");
            MostImprovedPlayer = new LegacyCore.Trophies.MostImprovedPlayer("Most Improved Player", "Awarded to the most improved player of the year");
            // Each tournament MVP is given the same code and league id as its matching champion,
            // so the two awards refer to the same tournament.
            WorldCupMVP = new LegacyCore.Trophies.TournamentMVP("World Cup MVP", "Awarded to the MVP of the world cup", "WCC", LegacyCore.Utils.LeagueId.InternationalPlayer);
            WorldJuniorsMVP = new LegacyCore.Trophies.TournamentMVP("World Juniors MVP", "Awarded to the MVP of the world juniors", "WJC", LegacyCore.Utils.LeagueId.InternationalJunior);

            // Twelve trophies are registered here. The registration order differs from the
            // creation order above: RookieOfTheYear is created sixth but added tenth. If the
            // inherited collection keeps insertion order, anything that iterates it sees this
            // sequence.
            Trophies.Add(LegacyChampion);
            Trophies.Add(MinorLegacyChampion);
            Trophies.Add(WorldCupChampion);
            Trophies.Add(WorldJuniorsChampion);
            Trophies.Add(CoachOfTheYear);
            Trophies.Add(MostValuablePlayer);
            Trophies.Add(PlayoffsMVP);
            Trophies.Add(DefensivePlayerOfTheYear);
            Trophies.Add(MostImprovedPlayer);
            Trophies.Add(RookieOfTheYear);
            Trophies.Add(WorldCupMVP);
            Trophies.Add(WorldJuniorsMVP);
        }
    }
}
