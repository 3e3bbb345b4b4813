using System;
using System.Collections.Generic;
using System.Linq;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    public abstract partial class LegacySportLeague
    {
        /// <summary>
        /// Simulates the days from Today up to the day before dayId, then makes dayId Today. Each
        /// simulated day plays its games, runs its events, heals the injured, sets the AI
        /// lineups and charges each team's daily salary; arriving on the retirement day retires
        /// the players. A dayId past the last day of the calendar moves the league into the new
        /// year.
        /// </summary>
        public void Sim(int dayId)
        {
            LegacyDay last = DayManager.DayList.Last();
            while (Today.Id < Math.Min(dayId, last.Id + 1))
            {
                if (!Today.Simmed)
                {
                    SimDay(Today);
                }
                if (Today.Id == last.Id)
                {
                    break;
                }
                SetToday(DayManager.DayList[Today.Id - DayManager.DayList[0].Id + 1]);
                // The players retire as the league arrives on the retirement day, so that the day's
                // alert and page show them.
                if (Today.RetirementDay)
                {
                    RetirePlayers();
                }
                AutoSave();
            }

            if (dayId > last.Id)
            {
                NewYear();
                AutoSave();
            }
        }

        /// <summary>
        /// The game the team plays on the day, or null. With b, a game already played too (the
        /// office and calendar show its score); without, only a game not yet played.
        /// </summary>
        public LegacyGame IsGame(int teamId, LegacyDay day, bool b = true)
        {
            return GetGames(day).FirstOrDefault(x => (x.Home.Id == teamId || x.Away.Id == teamId) && (b || !x.Simmed));
        }

        /// <summary>
        /// The games of the league's calendar, of its playoffs and of the tournaments on the day.
        /// </summary>
        private IEnumerable<LegacyGame> GetGames(LegacyDay day)
        {
            IEnumerable<LegacyGame> playoffs = new[] { MajorPlayoffs, MinorPlayoffs }.Where(x => x != null)
                .SelectMany(x => x.PlayoffList).SelectMany(x => x.Games);
            // Playoff series are dated with the season's starting year, so days match on the
            // month and the day.
            return GameList.Concat(Tournaments.SelectMany(x => x.Games)).Where(x => x.Date.Date == day.Date.Date)
                .Concat(playoffs.Where(x => x.Date.Month == day.Date.Month && x.Date.Day == day.Date.Day));
        }

        private void SimDay(LegacyDay day)
        {
            foreach (LegacyGame game in GetGames(day).Where(x => !x.Simmed).ToList())
            {
                game.CompileStats();
                Injure(game, day);
                Tournaments.FirstOrDefault(x => x.Games.Contains(game))?.UpdateTournamentProgress(game);
            }
            // A tournament not under way is set up on the eve of its date or of its anniversary.
            DateTime tomorrow = day.Date.Date.AddDays(1);
            foreach (LegacyTournament tournament in Tournaments.Where(x => (x.Status == TournamentStatus.Planned || x.IsEnded)
                && tomorrow >= x.StartDate.Date && tomorrow.Month == x.StartDate.Month && tomorrow.Day == x.StartDate.Day))
            {
                tournament.Start(tomorrow);
            }

            // Values, needs and trade blocks are set again before the AI deals.
            TradeAI.SetTradeBlocks();
            day.RunEvents();
            // The user's scouts report once a week.
            if (day.ScoutingAllowed && day.Date.DayOfWeek == DayOfWeek.Sunday)
            {
                UserTeam.ScoutList.ForEach(x => x.ScoutWeek());
            }

            foreach (Athlete athlete in PlayerList.Concat(RookieList).Where(x => x.Injured))
            {
                athlete.Injuries.RemoveAll(x => x.GetTimeLeft(day.Date.AddDays(1)) == 0);
                if (!athlete.Injured && IsUserAthlete(athlete))
                {
                    Notifications.Add(new LegacyAlert(day.Id + 1, athlete, athlete.GetTeam(), true));
                }
            }

            // The AI teams put their healthy best players on the floor for the next day.
            foreach (LegacyTeam team in TeamList.Concat(MinorTeamList).Where(x => x.Id != UserTeam.Id && x.Players.Count > 0))
            {
                team.LineUp.BestLines(true, true);
            }

            // Salaries are charged for the days of the regular season.
            if (day.Date >= GetSeasonStartDay() && SeasonDayId < SeasonDays)
            {
                foreach (LegacyTeam team in TeamList.Concat(MinorTeamList))
                {
                    team.CompileDailySalaryCap();
                }
                SeasonDayId++;
            }

            day.Simmed = true;
        }

        /// <summary>
        /// Each player of the game may get hurt: at the normal frequency (GameConfig.InjuryFrequency
        /// 2) a one in 450 chance for the soundest health (0), rising with Health. The injury is in
        /// the news; the user's team is told the next day.
        /// </summary>
        private void Injure(LegacyGame game, LegacyDay day)
        {
            if (!game.Injury || !GameConfig.Injury || GameConfig.InjuryFrequency <= 0)
            {
                return;
            }
            foreach (Athlete athlete in game.AthleteHomeList.Concat(game.AthleteAwayList).Where(x => !x.Injured))
            {
                if (Generator.NextDouble() * 900 < GameConfig.InjuryFrequency * (1 + athlete.Health))
                {
                    List<InjuryType> types = Enum<InjuryType>.ToList();
                    int type = Generator.Next(types.Count);
                    // The worse the injury type, the longer the recovery: up to a week for the
                    // first, up to three months for the last.
                    LegacyInjury injury = new LegacyInjury { Date = day.Date, InjuryType = types[type], Recovery = Generator.Next(1, 8 + type * 14) };
                    athlete.Injuries.Add(injury);
                    News.Add(NewsType.INJURY, athlete.Id, athlete.GetTeam(), News.Tell(athlete, injury), athlete.Overall >= 80);
                    if (IsUserAthlete(athlete))
                    {
                        Notifications.Add(new LegacyAlert(day.Id + 1, athlete, athlete.GetTeam(), false));
                    }
                }
            }
        }

        private bool IsUserAthlete(Athlete athlete)
        {
            return athlete.TeamId == UserTeam.Id || (MinorUserTeam != null && athlete.TeamId == MinorUserTeam.Id);
        }

        private void SetToday(LegacyDay day)
        {
            Today = day;
            DayManager.Today = day;
            DayManager.DayId = day.Id;
        }
    }
}
