using System;
using System.Collections.Generic;
using System.Linq;

namespace LegacyCore.Model
{
    /// <summary>
    /// An alert for the user's team, shown on day DayID: an offer sheet (IsContract), a trade
    /// offer (IsTrade) or an injury (IsInjury; IsInjuryHealty when the player has recovered).
    /// For a trade, the User lists are what the user's team gives and the Away lists what
    /// AwayTeam gives.
    /// </summary>
    [Serializable]
    public class LegacyAlert
    {
        public List<LegacyPick> AwayPick { get; set; }
        public List<LegacyPick> UserPick { get; set; }
        public List<Athlete> AwayPlayer { get; set; }
        public List<Athlete> UserPlayer { get; set; }
        public LegacyTeam AwayTeam { get; set; }
        public LegacyContract Contract { get; set; }
        public bool IsContract { get; set; }

        /// <summary>
        /// A trade offer stays valid while each side still owns the players and picks it gives.
        /// </summary>
        public bool IsValid()
        {
            int userId = SportLeague.Instance.UserTeam.Id;
            return AwayTeam != null
                && UserPlayer.All(x => x.TeamId == userId) && UserPick.All(x => x.Owner == userId)
                && AwayPlayer.All(x => x.TeamId == AwayTeam.Id) && AwayPick.All(x => x.Owner == AwayTeam.Id);
        }
        public Athlete Player { get; set; }
        public bool Recall { get; set; }

        /// <summary>
        /// An offer sheet alert for the athlete. The second alert of an offer sheet (last) is the
        /// recall that must be answered at once.
        /// </summary>
        public LegacyAlert(int dayId, LegacyContract contract, Athlete athlete, bool last)
        {
            DayID = dayId;
            Contract = contract;
            Player = athlete;
            Recall = last;
            IsContract = true;
            AwayPick = new List<LegacyPick>();
            UserPick = new List<LegacyPick>();
            AwayPlayer = new List<Athlete>();
            UserPlayer = new List<Athlete>();
        }
        /// <summary>
        /// An alert that the team's athlete got injured or, with healthy, is back from injury.
        /// </summary>
        public LegacyAlert(int dayId, Athlete athlete, LegacyTeam team, bool healthy) : this(dayId, null, athlete, false)
        {
            IsContract = false;
            IsInjury = true;
            IsInjuryHealty = healthy;
            AwayTeam = team;
        }

        public int DayID { get; set; }
        public bool IsTrade { get; set; }
        public bool IsInjury { get; set; }
        public bool IsInjuryHealty { get; set; }
    }
}
