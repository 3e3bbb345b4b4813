using System;
using System.Collections.Generic;
using System.Linq;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    /// <summary>
    /// An international tournament. Winner, Looser and Bronze hold, per medal game, the winner,
    /// the loser and the bronze medallist, so Winner.Last() is the champion. The World Juniors
    /// play under LeagueId.WJC with StatType.WJBL, the World Cup under LeagueId.WC with
    /// StatType.International. StartDate is the first day of the edition being (or last) played;
    /// the next one starts on its anniversary.
    /// </summary>
    [Serializable]
    public abstract class LegacyTournament
    {
        public List<LegacyTeam> Bronze { get; set; }
        public List<LegacyTeam> Looser { get; set; }
        public int ConferenceCount { get; set; }
        public List<string> ConferenceNames { get; set; }
        public List<LegacyGame> Games { get; set; }

        /// <summary>
        /// Every player on a team of the tournament.
        /// </summary>
        public List<Athlete> GetPlayers()
        {
            return Teams.SelectMany(x => x.Players).ToList();
        }
        public bool HasMedal { get; set; }
        public bool IsEnded { get; set; }
        public LeagueId LeagueId { get; set; }
        public string Name { get; set; }
        public DateTime StartDate { get; set; }
        public StatType StatType { get; set; }
        public TournamentStatus Status { get; set; }
        public LegacyTournament(string name, DateTime start, TournamentType type, List<string> conferenceNames, bool hasMedal, bool hasRelegation, bool askPermission)
        {
            Name = name;
            StartDate = start;
            Type = type;
            ConferenceNames = conferenceNames ?? new List<string>();
            ConferenceCount = ConferenceNames.Count;
            HasMedal = hasMedal;
            Status = TournamentStatus.Planned;
            LeagueId = type == TournamentType.WORLD_JUNIORS ? LeagueId.WJC : LeagueId.WC;
            StatType = type == TournamentType.WORLD_JUNIORS ? StatType.WJBL : StatType.International;
            Teams = new List<LegacyTeam>();
            Games = new List<LegacyGame>();
            Winner = new List<LegacyTeam>();
            Looser = new List<LegacyTeam>();
            Bronze = new List<LegacyTeam>();
        }
        public Athlete MVP { get; set; }
        public List<LegacyTeam> Teams { get; set; }
        public TournamentType Type { get; set; }
        public List<LegacyTeam> Winner { get; set; }
        protected abstract void SetTrophy();

        private const string PRELIMINARY = "Preliminary Rounds";

        /// <summary>
        /// Sets the edition up on the eve of its first day: each national team of the league,
        /// with its best players (juniors: born in StartDate.Year - 19 or later and off the club
        /// rosters), the round robin of each group, and the notification of the first day with
        /// the invited players of the user's team.
        /// </summary>
        internal void Start(DateTime start)
        {
            LegacySportLeague league = SportLeague.Instance;
            bool junior = LeagueId == LeagueId.WJC;
            StartDate = start;
            Status = TournamentStatus.PreliminaryRounds;
            IsEnded = false;
            MVP = null;
            Teams = new List<LegacyTeam>();
            Games = new List<LegacyGame>();
            foreach (LegacyTeam national in league.InternationalTeams)
            {
                LegacyTeam team = AddTeam(national);
                team.Players = league.TeamFactory.GenerateTeam(team, junior ? new DateTime(start.Year - 19, 1, 1) : (DateTime?)null, junior ? 50 : 65, junior ? 18 : 27, junior);
                // The club lineups keep their own roster flags.
                var flags = team.Players.Select(x => (x, x.OnRoster, x.OnLineUp)).ToList();
                team.LineUp.BestLines(true, true, false);
                flags.ForEach(x => { x.Item1.OnRoster = x.Item2; x.Item1.OnLineUp = x.Item3; });
                foreach (Athlete player in team.Players)
                {
                    player.OnATournament = true;
                    player.AddStat(LeagueId, team.Id, StatType, league.Year);
                }
            }
            for (int conference = 0; conference < ConferenceCount; conference++)
            {
                List<LegacyTeam> group = Teams.Where(x => x.Conference == conference).ToList();
                // Each day the teams whose indexes add up to the same number play each other.
                for (int i = 0; i < group.Count; i++)
                {
                    for (int j = i + 1; j < group.Count; j++)
                    {
                        AddGame(group[i], group[j], start.AddDays((i + j) % group.Count), PRELIMINARY);
                    }
                }
            }
            string invited = string.Join(",", GetPlayers().Where(x => x.TeamId == league.UserTeam.Id).Select(x => x.FullName));
            league.DayManager.DayList.FirstOrDefault(x => x.Date.Date == start.Date)?.Notifications.Add(new LegacyNotification(junior ? -1 : -3, invited, NotifType.OK));
        }

        /// <summary>
        /// A national team of the league joins the tournament as a copy of its own, under the
        /// tournament's league with a new stats line.
        /// </summary>
        internal LegacyTeam AddTeam(LegacyTeam national)
        {
            LegacyTeam team = national.Copy();
            team.LeagueId = LeagueId;
            team.Stats = SportLeague.Instance.Factory.TeamStats(LeagueId, team.Id, StatType, SportLeague.Instance.Year);
            Teams.Add(team);
            return team;
        }

        private void AddGame(LegacyTeam home, LegacyTeam away, DateTime date, string description)
        {
            LegacyGame game = SportLeague.Instance.Factory.Game(home, away, description != PRELIMINARY, date, StatType);
            game.GameDescription = description;
            Games.Add(game);
        }

        private LegacyTeam Loser(LegacyGame game)
        {
            return game.GetOtherTeam(game.Winner);
        }

        /// <summary>
        /// Once every game of a stage is played, the next one is scheduled two days after it: the
        /// first four of each group in the quarterfinals (first against the other group's
        /// fourth, second against its third), then the semifinals, then the gold and bronze
        /// medal games (or the final). After the last game the medals, the MVP and the trophies
        /// are given and the champion is announced the next day.
        /// </summary>
        public void UpdateTournamentProgress(LegacyGame game)
        {
            if (IsEnded || !Games.Contains(game) || Games.Any(x => !x.Simmed))
            {
                return;
            }
            string stage = Games.Last().GameDescription;
            List<LegacyGame> played = Games.Where(x => x.GameDescription == stage).ToList();
            DateTime next = Games.Max(x => x.Date).AddDays(2);
            if (stage == PRELIMINARY)
            {
                Status = TournamentStatus.EleminationRounds;
                // The international teams play in two groups.
                List<List<LegacyTeam>> groups = Enumerable.Range(0, 2).Select(x => SportLeague.Instance.GetStanding(Teams.Where(y => y.Conference == x).ToList())).ToList();
                for (int i = 0; i < 4; i++)
                {
                    int group = (i + 1) / 2 % 2;
                    AddGame(groups[group][i % 2], groups[1 - group][3 - i % 2], next, "Quarterfinals");
                }
            }
            else if (stage == "Quarterfinals")
            {
                AddGame(played[0].Winner, played[1].Winner, next, "Semifinals");
                AddGame(played[2].Winner, played[3].Winner, next, "Semifinals");
            }
            else if (stage == "Semifinals")
            {
                AddGame(played[0].Winner, played[1].Winner, next, HasMedal ? "Gold Medal Game" : "Finals");
                if (HasMedal)
                {
                    AddGame(Loser(played[0]), Loser(played[1]), next, "Bronze Medal Game");
                }
            }
            else
            {
                LegacyGame final = Games.First(x => x.GameDescription == "Gold Medal Game" || x.GameDescription == "Finals");
                Winner.Add(final.Winner);
                Looser.Add(Loser(final));
                if (HasMedal)
                {
                    Bronze.Add(Games.Last().Winner);
                }
                MVP = GetPlayers().OrderByDescending(x => x.GetStats(StatType, LeagueId)?.Points ?? 0).First();
                SetTrophy();
                GetPlayers().ForEach(x => x.OnATournament = false);
                Status = TournamentStatus.Completed;
                IsEnded = true;
                SportLeague.Instance.DayManager.DayList.FirstOrDefault(x => x.Date.Date == final.Date.Date.AddDays(1))?.Notifications
                    .Add(new LegacyNotification(LeagueId == LeagueId.WJC ? -2 : -4, final.Winner.Id.ToString(), NotifType.OK));
            }
        }
    }
}
