using System;
using System.Linq;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    /// <summary>
    /// A career goal: win the championship with a given team within a number of seasons. The
    /// challenge ends in June of EndingYear. New challenges start Locked.
    /// </summary>
    [Serializable]
    public class LegacyChallenge
    {
        private readonly ChallengeType type;
        private readonly int years;
        private readonly int teamId;

        /// <summary>
        /// Run once the season's awards are given: the challenge succeeds when its team (the
        /// user's when none is set) won the championship, and expires when the last season it
        /// allows ended without. Either result queues its notification for tomorrow (50 success,
        /// 51 failure), first of the day's: the simulation shows only a day's first.
        /// </summary>
        public void CheckChallenge()
        {
            if (Success || Expired)
            {
                return;
            }
            LegacySportLeague league = SportLeague.Instance;
            LegacyTeam champion = league.MajorPlayoffs.PlayoffList.LastOrDefault()?.Winner;
            int notification;
            if (champion != null && champion.Id == (Team ?? league.UserTeam).Id)
            {
                Success = true;
                notification = 50;
            }
            else if (league.Today.Date.Year >= EndingYear)
            {
                Expired = true;
                notification = 51;
            }
            else
            {
                return;
            }
            league.DayManager.DayList.FirstOrDefault(x => x.Id == league.Today.Id + 1)?.Notifications.Insert(0, new LegacyNotification(notification, ToString(), NotifType.OK));
            // A completed challenge opens the next one; the progression is kept at once.
            LegacyChallenge next = league.Challenges.FirstOrDefault(x => x.Id == Id + 1);
            if (Success && next != null)
            {
                next.Locked = false;
            }
            LegacySaveUtil.SaveChallengeProgression();
        }

        /// <summary>
        /// Type of goal, number of seasons, the challenge team id and the challenge id.
        /// </summary>
        public LegacyChallenge(ChallengeType type, int a, int b, int c)
        {
            this.type = type;
            years = a;
            teamId = b;
            Id = c;
            Locked = true;
            EndingYear = SportLeague.Instance.Year + years;
            EndDate = new DateTime(EndingYear, 6, 30);
            Team = SportLeague.Instance.GetTeam(teamId);
        }
        /// <summary>
        /// Rebuilds a challenge from GetLoadString's content.
        /// </summary>
        public LegacyChallenge(string content)
        {
            string[] split = content.Split(SportLeague.Instance.SEPARATOR[0]);
            type = (ChallengeType)Enum.Parse(typeof(ChallengeType), split[0]);
            years = Convert.ToInt32(split[1]);
            teamId = Convert.ToInt32(split[2]);
            Id = Convert.ToInt32(split[3]);
            Locked = Convert.ToBoolean(split[4]);
            Success = Convert.ToBoolean(split[5]);
            Expired = Convert.ToBoolean(split[6]);
            EndingYear = SportLeague.Instance.Year + years;
            EndDate = new DateTime(EndingYear, 6, 30);
            Team = SportLeague.Instance.GetTeam(teamId);
        }

        /// <summary>
        /// Type, seasons, team id, id, then the progression: locked, success, expired.
        /// </summary>
        public string GetLoadString()
        {
            return string.Join(SportLeague.Instance.SEPARATOR, type, years, teamId, Id, Locked, Success, Expired);
        }

        public bool Locked { get; set; }
        public DateTime EndDate { get; set; }
        public int EndingYear { get; set; }
        public bool Expired { get; set; }
        public string GetDescription()
        {
            return "Win the championship with " + (Team == null ? "your team" : Team.City + " " + Team.Name) + " in " + years + " seasons, before June " + EndingYear + ".";
        }
        public string GetTitle()
        {
            return (Team == null ? "#" + (Id + 1) : Team.City) + " Challenge";
        }
        public int Id { get; set; }

        /// <summary>
        /// Attaches the challenge to the team object of the league now loaded.
        /// </summary>
        public void Load()
        {
            Team = SportLeague.Instance.GetTeam(teamId);
        }
        public bool Success { get; set; }
        public LegacyTeam Team { get; set; }

        /// <summary>
        /// The name of the challenge's save files, for example "World-3".
        /// </summary>
        public override string ToString()
        {
            return type + "-" + Id;
        }
    }
}
