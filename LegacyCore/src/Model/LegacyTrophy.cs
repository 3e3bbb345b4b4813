using System;
using System.Collections.Generic;
using System.Linq;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    /// <summary>
    /// An award given once a season. WinnerList holds the id of each winner in award order: a
    /// team id for team awards, a player or coach id for personal ones.
    /// </summary>
    [Serializable]
    public abstract class LegacyTrophy
    {
        public LegacyTrophy(string name, string description)
        {
            Name = name;
            OriginalName = name;
            Description = description;
            WinnerList = new List<int>();
            History = new List<string>();
        }

        public AwardType AwardType { get; set; }
        public LeagueId LeagueId { get; set; }
        public int Metadata { get; set; }
        public string Name { get; set; }
        public string OriginalName { get; set; }
        public string Description { get; set; }
        public string ShortDesc { get; set; }
        public List<int> WinnerList { get; set; }

        /// <summary>
        /// One line a winner, oldest first: "season,team id,winner name,trophy point".
        /// </summary>
        public List<string> History { get; set; }

        public void SetTrophy(LegacyTeam team)
        {
            WinnerList.Add(team.Id);
            team.TrophyList?.Add(this);
            AddHistory(team.Id, team.City + " " + team.Name);
        }

        /// <summary>
        /// The team id is the team the athlete won the award with; it is kept in Metadata.
        /// </summary>
        public void SetTrophy(Athlete athlete, int teamId)
        {
            WinnerList.Add(athlete.Id);
            Metadata = teamId;
            athlete.AddTrophy(this);
            AddHistory(teamId, athlete.FullName);
        }

        /// <summary>
        /// A null coach means no coach qualified: nobody wins the award this season.
        /// </summary>
        public void SetTrophy(LegacyCoach coach)
        {
            if (coach == null)
            {
                return;
            }
            WinnerList.Add(coach.Id);
            coach.AddTrophy(this);
            AddHistory(coach.TeamId, coach.FullName);
        }

        private void AddHistory(int teamId, string name)
        {
            int year = SportLeague.Instance.Year;
            History.Add(year + "-" + ((year + 1) % 100).ToString("00") + "," + teamId + "," + name.Replace(",", " ") + "," + GetTrophyPoint().Replace(",", " "));
        }

        protected virtual Athlete GetWinnerPlayer()
        {
            return WinnerList.Count == 0 ? null : SportLeague.Instance.GetPlayer(WinnerList.Last()) ?? SportLeague.Instance.GetRetired(WinnerList.Last());
        }

        protected virtual LegacyCoach GetWinnerCoach()
        {
            return WinnerList.Count == 0 ? null : SportLeague.Instance.GetCoach(WinnerList.Last());
        }

        protected virtual LegacyTeam GetWinnerTeam()
        {
            return WinnerList.Count == 0 ? null : SportLeague.Instance.GetTeam(WinnerList.Last());
        }

        protected virtual string GetTrophyPoint()
        {
            return "";
        }

        public abstract void Award();

        /// <summary>
        /// The roster record of the trophy's name: the original name, then the name shown.
        /// </summary>
        public override string ToString()
        {
            return OriginalName + SportLeague.Instance.SEPARATOR + Name;
        }
    }
}
