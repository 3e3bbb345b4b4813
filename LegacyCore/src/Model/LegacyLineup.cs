using System;
using System.Collections.Generic;
using System.Linq;

namespace LegacyCore.Model
{
    /// <summary>
    /// A team's lineup. TeamPlayers is the pool the lineup is built from (SetTeamList fills it);
    /// the subclass keeps the lineup slots and answers OnRoster/OnLineup. The athletes' OnRoster
    /// and OnLineUp flags mirror the slots.
    /// </summary>
    [Serializable]
    public abstract class LegacyLineup
    {
        /// <summary>
        /// Players of the pool who are injured.
        /// </summary>
        public List<Athlete> GetInjured()
        {
            return TeamPlayers.Where(x => x.Injured).ToList();
        }
        /// <summary>
        /// Players of the pool who hold a lineup slot, scratched ones included.
        /// </summary>
        public List<Athlete> GetOnRoster()
        {
            return TeamPlayers.Where(x => OnRoster(x)).ToList();
        }
        protected void SetOnRoster(Athlete p, bool onRoster)
        {
            p.OnRoster = onRoster;
        }
        /// <summary>
        /// The pool starts as the team's players (only those under contract when a contract is
        /// required); the subclass sets the slots. salarycapRequired and discardInjured are not
        /// kept here.
        /// </summary>
        public LegacyLineup(LegacyTeam team, bool set, bool contractRequired, bool salarycapRequired, bool discardInjured)
        {
            Team = team;
            TeamId = team.Id;
            ContractRequired = contractRequired;
            TeamPlayers = team.Players.Where(x => !contractRequired || x.HasValidContract()).ToList();
        }
        public bool ContractRequired { get; set; }
        public LegacyTeam Team { get; set; }
        public int TeamId { get; set; }
        public List<Athlete> TeamPlayers { get; set; }
        /// <summary>
        /// Players of the pool who dress for games (scratched ones excluded).
        /// </summary>
        public List<Athlete> GetOnLineup()
        {
            return TeamPlayers.Where(x => OnLineup(x)).ToList();
        }
        /// <summary>
        /// Number of pool players at a position; with b (on roster only), only those holding a
        /// lineup slot.
        /// </summary>
        public int GetPlayerForPositionCount(int position, bool b)
        {
            return TeamPlayers.Count(x => x.GetPosition() == position && (!b || OnRoster(x)));
        }
        public List<Athlete> GetPlayersFromPosition(int position)
        {
            return TeamPlayers.Where(x => x.GetPosition() == position).ToList();
        }
        /// <summary>
        /// Nothing is ever locked in the base lineup (Lock and Unlock belong to the subclass).
        /// </summary>
        public bool IsLocked(Athlete p)
        {
            return false;
        }
        /// <summary>
        /// Clears the roster and lineup flags of the team's players, before the lineup is rebuilt.
        /// </summary>
        public void ResetRosters()
        {
            foreach (Athlete p in Team.Players)
            {
                SetOnRoster(p, false);
                SetOnLineup(p, false);
            }
        }
        public void SetOnLineup(Athlete p, bool b)
        {
            p.OnLineUp = b;
        }
        public abstract List<Athlete> GetScratched();
        public abstract bool IsScratched(Athlete p);
        public abstract bool IsValid();
        public abstract bool Mouvement(List<Athlete> callUp, List<Athlete> sendDown, bool update, bool force);
        public abstract bool OnLineup(Athlete a);
        public abstract bool OnRoster(Athlete a);
        public abstract float GetDevelopmentPenalty(Athlete p);
        public abstract int RosterMoveSalaryEstimation(List<Athlete> up, List<Athlete> down);
        public abstract int RosterSalaryEstimation(List<Athlete> playerIn, List<Athlete> playerOut, List<float> retainIn, List<float> retainOut);
        public abstract int SalaryEstimation(List<Athlete> players);
        public abstract string GetOverview(params int[] addition);
        public abstract void BestLines(bool updateTeamList, bool reset, bool generatePlayer = true);
        public abstract void GenerateMissingPlayer();
        /// <summary>
        /// Attaches a loaded lineup to its team again; the subclass then restores its slots.
        /// </summary>
        public virtual void Load(LegacyTeam team)
        {
            Team = team;
            TeamId = team.Id;
        }
        public abstract void Lock(Athlete a);
        public abstract void OnInjuryRecovery(Athlete player);
        public abstract void OnNewYear();
        public abstract void RemoveFromLineup(Athlete a);
        public abstract void SetArrays();
        public abstract void SetTeamList();
        public abstract void Switch(Athlete one, Athlete two, int metaPositionIndex = -1);
        public abstract void Switch(Athlete one, int pos);
        public abstract void UnScratch(Athlete p);
        public abstract void Unlock(Athlete a);
    }
}
