using System;
using System.Collections.Generic;
using System.Linq;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    /// <summary>
    /// A game between two teams on a date. The load string holds, joined by SEPARATOR: home team
    /// id, away team id, date (ticks), StatType, Playoff, Injury, SaveData, LeagueId, ScoreHome,
    /// ScoreAway, OT, Simmed, winner team id (-1 when none) and GameDescription. Events and the
    /// athlete lists are not part of it.
    /// </summary>
    [Serializable]
    public abstract class LegacyGame
    {
        protected LegacyGame()
        {
            Events = new List<LegacyGameEvent>();
            AthleteHomeList = new List<Athlete>();
            AthleteAwayList = new List<Athlete>();
            ThreeStars = new List<int[]>();
        }

        protected LegacyGame(string content) : this()
        {
            Load(content);
        }

        protected LegacyGame(LegacyTeam home, LegacyTeam away, bool playoff, DateTime date, StatType statType, bool injury, bool saveData) : this()
        {
            Home = home;
            Away = away;
            Playoff = playoff;
            Date = date;
            StatType = statType;
            Injury = injury;
            SaveData = saveData;
            LeagueId = home.LeagueId;
        }

        /// <summary>
        /// Reads the fields in the order GetLoadString writes them and returns the next index.
        /// Teams are looked up by id in the league.
        /// </summary>
        protected virtual (int, string[]) Load(string content)
        {
            string[] split = content.Split(new[] { SportLeague.Instance.SEPARATOR }, StringSplitOptions.None);
            int index = 0;
            Home = SportLeague.Instance.GetTeam(Convert.ToInt32(split[index++]));
            Away = SportLeague.Instance.GetTeam(Convert.ToInt32(split[index++]));
            Date = new DateTime(Convert.ToInt64(split[index++]));
            StatType = (StatType)Convert.ToInt32(split[index++]);
            Playoff = Convert.ToBoolean(split[index++]);
            Injury = Convert.ToBoolean(split[index++]);
            SaveData = Convert.ToBoolean(split[index++]);
            LeagueId = (LeagueId)Convert.ToInt32(split[index++]);
            ScoreHome = Convert.ToInt32(split[index++]);
            ScoreAway = Convert.ToInt32(split[index++]);
            OT = Convert.ToBoolean(split[index++]);
            Simmed = Convert.ToBoolean(split[index++]);
            int winnerId = Convert.ToInt32(split[index++]);
            Winner = winnerId == -1 ? null : winnerId == Home?.Id ? Home : winnerId == Away?.Id ? Away : SportLeague.Instance.GetTeam(winnerId);
            GameDescription = split[index++];
            return (index, split);
        }

        public virtual string GetLoadString()
        {
            var fields = new List<object>
            {
                Home.Id,
                Away.Id,
                Date.Ticks,
                (int)StatType,
                Playoff,
                Injury,
                SaveData,
                (int)LeagueId,
                ScoreHome,
                ScoreAway,
                OT,
                Simmed,
                Winner == null ? -1 : Winner.Id,
                GameDescription ?? ""
            };
            return string.Join(SportLeague.Instance.SEPARATOR, fields);
        }

        public StatType StatType { get; set; }
        public bool Injury { get; set; }
        public bool SaveData { get; set; }
        public List<Athlete> AthleteAwayList { get; set; }
        public List<Athlete> AthleteHomeList { get; set; }
        public LegacyTeam Away { get; set; }
        public LegacyTeam Home { get; set; }
        public DateTime Date { get; set; }
        public List<LegacyGameEvent> Events { get; set; }

        /// <summary>
        /// Gives the game to the other team by the sport's forfeit score, then compiles the
        /// result like a played game (Simmed is set).
        /// </summary>
        public abstract void Forfeit(LegacyTeam team);
        public string GameDescription { get; set; }

        /// <summary>
        /// The calendar day of this game, matched on month and day only: the day list covers one
        /// league year, and playoff dates may be built with the season's starting year.
        /// </summary>
        public LegacyDay GetDay()
        {
            return SportLeague.Instance.DayManager.DayList.FirstOrDefault(x => x.Date.Month == Date.Month && x.Date.Day == Date.Day);
        }

        public LegacyTeam GetOtherTeam(LegacyTeam team)
        {
            return team.Id == Home.Id ? Away : Home;
        }

        /// <summary>
        /// The final score, winner's points first.
        /// </summary>
        public int[] GetResult()
        {
            return new[] { Math.Max(ScoreHome, ScoreAway), Math.Min(ScoreHome, ScoreAway) };
        }

        /// <summary>
        /// Calendar text for the given team: "W 101-95" (or "L", with " OT") once played,
        /// otherwise "vs CITY" at home and "@ CITY" away.
        /// </summary>
        public string GetSmallText(int teamId)
        {
            if (Simmed)
            {
                int[] result = GetResult();
                return (Winner != null && Winner.Id == teamId ? "W " : "L ") + result[0] + "-" + result[1] + (OT ? " OT" : "");
            }
            return Home.Id == teamId ? "vs " + Away.ShortCity : "@ " + Home.ShortCity;
        }
        public LeagueId LeagueId { get; set; }
        public bool OT { get; set; }

        /// <summary>
        /// Plays the whole game: Events, the scores, OT, Winner and ThreeStars. It leaves Simmed
        /// unset, so that the play-by-play page can show the game live; CompileStats records it.
        /// </summary>
        public abstract void Play();
        public int ScoreAway { get; set; }
        public int ScoreHome { get; set; }
        public bool Simmed { get; set; }
        public LegacyTeam Winner { get; set; }
        public bool Playoff { get; set; }

        /// <summary>
        /// The game's three stars, each { player id, three stats, 1 when the player is on the home
        /// team }.
        /// </summary>
        public List<int[]> ThreeStars { get; set; }

        /// <summary>
        /// Records the played game (played first when it was not) into the players', teams' and
        /// coaches' stats and sets Simmed; a game already Simmed is left as it is.
        /// </summary>
        public abstract void CompileStats();
    }
}
