/*
 * Hands out trophies for world cup and world juniors tournaments: the last entry in Winner gets
 * the champion trophy, and the MVP's award is credited to the participating team whose Location
 * equals the MVP's nationality. Any other tournament type gets no trophy here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LegacyCore.Model;
using LegacyCore.Utils;

namespace BasketballLegacyManager.Model
{
    [Serializable]
    public class Tournament : LegacyTournament
    {
        public Tournament(string name, DateTime start, TournamentType type, List<string> conferenceNames, bool hasMedal, bool hasRelegation, bool askPermission) 
            : base(name, start, type, conferenceNames, hasMedal, hasRelegation, askPermission)
        {
        }

        protected override void SetTrophy()
        {
            // Cast to the basketball TrophyManager to reach its world cup and world juniors
            // trophies.
            var trophyManager = SportLeague.Instance.TrophyManager as TrophyManager;
            // Set winner and MVP of the tournament.
            if (Type == TournamentType.WORLD_CUP)
            {
                trophyManager.WorldCupChampion.SetTrophy(Winner.Last());
                Country country = MVP.Nationality;
                // If several teams share that country, FirstOrDefault takes the first one in
                // Teams.
                var mvpTeam = Teams.FirstOrDefault(x => x.Location == country);
                trophyManager.WorldCupMVP.SetTrophy(MVP, mvpTeam.Id);
            }
            else if (Type == TournamentType.WORLD_JUNIORS)
            {
                trophyManager.WorldJuniorsChampion.SetTrophy(Winner.Last());
                Country country = MVP.Nationality;
                var mvpTeam = Teams.FirstOrDefault(x => x.Location == country);
                trophyManager.WorldJuniorsMVP.SetTrophy(MVP, mvpTeam.Id);
            }
        }
    }
}
