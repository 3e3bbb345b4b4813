/*
 * Records one scoring shot: shooter, points, team, and optional assist and rebound players. Only
 * the integer ids and values are serialized; the Athlete references are marked NonSerialized, so
 * after deserialization Load must be called to resolve them again through the league singleton.
 */
using LegacyCore.Model;
using System;

namespace BasketballLegacyManager.Model
{
    [Serializable]
    public class Throw
    {
        [NonSerialized]
        public Athlete Athlete;
        [NonSerialized]
        public Athlete Assist;
        [NonSerialized]
        public Athlete Rebound;

        /// <summary>
        /// The shooter must not be null because its Id is read directly.
        /// </summary>
        public Throw(Athlete athlete, int points, int teamId, Athlete assist, Athlete rebound)
        {
            AthleteId = athlete.Id;
            Athlete = athlete;
            Points = points;
            Team = teamId;
            // A missing assist or rebound is stored as id -1 with a null reference.
            if(assist == null)
            {
                Assist = null;
                AssistId = -1;
            }
            else
            {
                Assist = assist;
                AssistId = assist.Id;
            }
            if (rebound == null)
            {
                Rebound = null;
                ReboundId = -1;
            }
            else
            {
                Rebound = rebound;
                ReboundId = rebound.Id;
            }
        }

        /// <summary>
        /// Builds from ids alone and resolves the Athlete references immediately via Load.
        /// </summary>
        public Throw(int athleteId, int points, int teamId, int assistId, int reboundId)
        {
            Points = points;
            AthleteId = athleteId;
            Team = teamId;
            AssistId = assistId;
            ReboundId = reboundId;
            Load();
        }

        /// <summary>
        /// Neither constructor sets Time, so it starts at 0 until assigned.
        /// </summary>
        public int Time { get; set; }

        public int AthleteId { get; set; }
        public int AssistId { get; set; }
        public int ReboundId { get; set; }

        public int Points { get; set; }

        public int Team { get; set; }

        public void Load()
        {
            Athlete = LegacyCore.Model.SportLeague.Instance.GetPlayer(AthleteId);
            Assist = LegacyCore.Model.SportLeague.Instance.GetPlayer(AssistId);
            Rebound = LegacyCore.Model.SportLeague.Instance.GetPlayer(ReboundId);
        }
    }
}
