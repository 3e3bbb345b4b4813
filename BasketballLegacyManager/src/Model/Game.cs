using BasketballLegacyManager.Utils;
using LegacyCore.Model;
using LegacyCore.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BasketballLegacyManager.Model
{
    /// <summary>
    /// A basketball game: the shots of each side and the minutes each player spent on the floor.
    /// </summary>
    [Serializable]
    public class Game : LegacyGame
    {
        const int QUARTERS = 4;
        const int QUARTER_LENGTH = 12 * 60;
        const int OVERTIME_LENGTH = 5 * 60;
        /// <summary>
        /// Overtimes stop after this many periods even when tied (a side with no one to play).
        /// </summary>
        const int MAX_PERIODS = QUARTERS + 20;
        const int FORFEIT_POINTS = 2;

        const double TURNOVER = 0.13;
        const double STEAL = 0.5;
        const double SHOOTING_FOUL = 0.09;
        const double TWO_MAKE = 0.50;
        const double THREE_MAKE = 0.36;
        const double ASSIST = 0.6;
        const double BLOCK = 0.08;
        const double OFFENSIVE_REBOUND = 0.25;
        const double HOME_ADVANTAGE = 0.015;

        /// <summary>
        /// Per position (PG, SG, SF, PF, C): the share of threes among shots, and how often a
        /// player rebounds, blocks or steals compared to his teammates.
        /// </summary>
        static readonly double[] THREE_SHARE = { 0.40, 0.42, 0.36, 0.24, 0.10 };
        static readonly double[] REBOUND_WEIGHT = { 1.0, 1.2, 1.6, 2.2, 2.6 };
        static readonly double[] BLOCK_WEIGHT = { 0.5, 0.7, 1.0, 1.8, 2.6 };
        static readonly double[] STEAL_WEIGHT = { 1.6, 1.4, 1.2, 1.0, 0.8 };

        public List<Throw> ThrowHome { get; set; }
        public List<Throw> ThrowAway { get; set; }

        /// <summary>
        /// Each shift is a player with the second he entered and the second he left the floor.
        /// </summary>
        public List<(Athlete, int, int)> ShiftHome { get; set; }
        public List<(Athlete, int, int)> ShiftAway { get; set; }

        /// <summary>
        /// The defenders credited with each steal and each block, for the box score.
        /// </summary>
        private List<Athlete> steals = new List<Athlete>();
        private List<Athlete> blocks = new List<Athlete>();

        /// <summary>
        /// Each team's offense and defense (coach boosts included) and offense boost, home first.
        /// </summary>
        private float[] offense, defense, offenseBoost;

        public Game() : base()
        {
            ThrowHome = new List<Throw>();
            ThrowAway = new List<Throw>();
            ShiftHome = new List<(Athlete, int, int)>();
            ShiftAway = new List<(Athlete, int, int)>();
        }

        public Game(string content) : base(content)
        {
            ThrowHome = new List<Throw>();
            ThrowAway = new List<Throw>();
            ShiftHome = new List<(Athlete, int, int)>();
            ShiftAway = new List<(Athlete, int, int)>();
        }

        public Game(LegacyTeam home, LegacyTeam away, bool playoffs, DateTime date, StatType statType, bool injury = true, bool saveData = false) : base(home, away, playoffs, date, statType, injury, saveData)
        {
            ThrowHome = new List<Throw>();
            ThrowAway = new List<Throw>();
            ShiftHome = new List<(Athlete, int, int)>();
            ShiftAway = new List<(Athlete, int, int)>();
        }

        /// <summary>
        /// Four 12-minute quarters, then 5-minute overtimes until the score is not tied. Each
        /// period the rotations are put on the floor by the lineups' minutes, and the teams play
        /// possessions of 8 to 22 seconds in turn; an offensive rebound keeps the ball.
        /// </summary>
        public override void Play()
        {
            Clear();
            offense = new[] { Home.GetRating(Team.OFFENSE), Away.GetRating(Team.OFFENSE) };
            defense = new[] { Home.GetRating(Team.DEFENSE), Away.GetRating(Team.DEFENSE) };
            offenseBoost = new[] { Home.GetCoachBoost(Team.OFFENSE), Away.GetCoachBoost(Team.OFFENSE) };
            List<List<(Athlete, int)>> rotationHome = GetRotation(Home), rotationAway = GetRotation(Away);
            bool homeTip = SportLeague.Instance.Generator.Next(2) == 0;

            int start = 0;
            int period = 0;
            while (period < QUARTERS || (ScoreHome == ScoreAway && period < MAX_PERIODS))
            {
                period++;
                int length = period <= QUARTERS ? QUARTER_LENGTH : OVERTIME_LENGTH;
                // The starters open the odd quarters and close the even ones.
                AddShifts(ShiftHome, rotationHome, start, length, period % 2 == 0);
                AddShifts(ShiftAway, rotationAway, start, length, period % 2 == 0);

                bool home = homeTip == (period % 2 == 1);
                int clock = start;
                bool keep = false;
                while (clock < start + length)
                {
                    clock += keep ? SportLeague.Instance.Generator.Next(4, 15) : SportLeague.Instance.Generator.Next(8, 23);
                    // The last play of a period happens before its buzzer.
                    keep = Possession(home, period, Math.Min(clock, start + length - 1));
                    home = keep ? home : !home;
                }
                start += length;
            }

            OT = period > QUARTERS;
            Winner = ScoreHome >= ScoreAway ? Home : Away;
            AthleteHomeList = ShiftHome.Select(x => x.Item1).Distinct().ToList();
            AthleteAwayList = ShiftAway.Select(x => x.Item1).Distinct().ToList();
            // The three stars by a simple game score: points, rebounds, assists, steals and blocks.
            ThreeStars = GetBoxScore().Values.OrderByDescending(x => x.Points + x.Rebounds + x.Assists + x.Steals + x.Blocks).Take(3)
                .Select(x => new[] { x.Id, x.Points, x.Assists, x.Rebounds, x.Team == Home.Id ? 1 : 0 }).ToList();
        }

        /// <summary>
        /// The box score goes into each player's stats line of the game's league, team, type and
        /// season; a game outside the playoffs (regular season, preliminary rounds of a tournament)
        /// also counts in both teams' records and their coaches'.
        /// </summary>
        public override void CompileStats()
        {
            if (Simmed)
            {
                return;
            }
            if (Winner == null)
            {
                Play();
            }

            Dictionary<int, PlayerStats> box = GetBoxScore();
            foreach (Athlete athlete in AthleteHomeList.Concat(AthleteAwayList))
            {
                PlayerStats game = box[athlete.Id];
                athlete.AddStat(LeagueId, game.Team, StatType, SportLeague.Instance.Year);
                int index = athlete.CareerStats.FindIndex(x => x.League == LeagueId && x.Team == game.Team && x.Type == StatType && x.Season == SportLeague.Instance.Year);
                athlete.CareerStats[index] = athlete.CareerStats[index].Add(game);
            }

            if (!Playoff)
            {
                AddResult(Home, ScoreHome, ScoreAway);
                AddResult(Away, ScoreAway, ScoreHome);
            }
            Simmed = true;
        }

        /// <summary>
        /// The other team wins 2-0; nobody plays, so only the records and the coaches count it.
        /// </summary>
        public override void Forfeit(LegacyTeam team)
        {
            if (Simmed)
            {
                return;
            }
            Clear();
            Winner = GetOtherTeam(team);
            ScoreHome = Winner.Id == Home.Id ? FORFEIT_POINTS : 0;
            ScoreAway = Winner.Id == Away.Id ? FORFEIT_POINTS : 0;
            CompileStats();
        }

        private void Clear()
        {
            ThrowHome = new List<Throw>();
            ThrowAway = new List<Throw>();
            ShiftHome = new List<(Athlete, int, int)>();
            ShiftAway = new List<(Athlete, int, int)>();
            Events = new List<LegacyGameEvent>();
            AthleteHomeList = new List<Athlete>();
            AthleteAwayList = new List<Athlete>();
            ThreeStars = new List<int[]>();
            steals = new List<Athlete>();
            blocks = new List<Athlete>();
            ScoreHome = 0;
            ScoreAway = 0;
            OT = false;
        }

        /// <summary>
        /// One possession ending at the given second: a turnover (sometimes a steal), a shooting
        /// foul, or a two or a three. Returns true when the offense keeps the ball.
        /// </summary>
        private bool Possession(bool home, int period, int time)
        {
            int side = home ? 0 : 1;
            LegacyTeam team = home ? Home : Away;
            List<Athlete> attackers = OnFloor(home ? ShiftHome : ShiftAway, time);
            List<Athlete> defenders = OnFloor(home ? ShiftAway : ShiftHome, time);
            if (attackers.Count == 0)
            {
                return false;
            }

            if (Chance(TURNOVER - (offense[side] - defense[1 - side]) * 0.002))
            {
                if (defenders.Count > 0 && Chance(STEAL))
                {
                    steals.Add(Pick(defenders, x => Weight(x, Team.DEFENSE) * STEAL_WEIGHT[x.GetPosition()]));
                }
                return false;
            }

            Athlete shooter = Pick(attackers, x => Weight(x, Team.OFFENSE));
            bool three = Chance(THREE_SHARE[shooter.GetPosition()] + (shooter.GetPlayerType() == (int)PlayerType.SHT ? 0.08 : 0));
            if (Chance(SHOOTING_FOUL))
            {
                return FreeThrows(home, shooter, three ? 3 : 2, period, time, attackers, defenders);
            }

            double make = (three ? THREE_MAKE : TWO_MAKE) + (home ? HOME_ADVANTAGE : 0)
                + (shooter.GetRating(Team.OFFENSE) + offenseBoost[side] - defense[1 - side]) * 0.005;
            if (Chance(make))
            {
                List<Athlete> passers = attackers.Where(x => x != shooter).ToList();
                Athlete assist = passers.Count > 0 && Chance(ASSIST)
                    ? Pick(passers, x => Weight(x, Team.OFFENSE) * (x.GetPlayerType() == (int)PlayerType.PLM || x.GetPosition() == (int)Position.PG ? 2 : 1))
                    : null;
                Score(home, shooter, three ? 3 : 2, assist, period, time);
                return false;
            }
            if (defenders.Count > 0 && Chance(BLOCK))
            {
                blocks.Add(Pick(defenders, x => Weight(x, Team.DEFENSE) * BLOCK_WEIGHT[x.GetPosition()]));
            }
            return Rebound(home, shooter, time, attackers, defenders);
        }

        /// <summary>
        /// The fouled shooter's free throws; a miss on the last one is rebounded.
        /// </summary>
        private bool FreeThrows(bool home, Athlete shooter, int count, int period, int time, List<Athlete> attackers, List<Athlete> defenders)
        {
            for (int i = 1; i <= count; i++)
            {
                if (Chance(0.55 + shooter.GetRating(Team.OFFENSE) / 350))
                {
                    Score(home, shooter, 1, null, period, time);
                }
                else if (i == count)
                {
                    return Rebound(home, shooter, time, attackers, defenders);
                }
                else
                {
                    AddThrow(home, new Throw(shooter, 0, (home ? Home : Away).Id, null, null) { Time = time });
                }
            }
            return false;
        }

        /// <summary>
        /// A missed shot and who got its rebound; true when it was the offense.
        /// </summary>
        private bool Rebound(bool home, Athlete shooter, int time, List<Athlete> attackers, List<Athlete> defenders)
        {
            int side = home ? 0 : 1;
            bool offensive = defenders.Count == 0 || Chance(OFFENSIVE_REBOUND + (offense[side] - defense[1 - side]) * 0.003);
            Athlete rebound = Pick(offensive ? attackers : defenders, x => Weight(x, Team.DEFENSE) * REBOUND_WEIGHT[x.GetPosition()]);
            AddThrow(home, new Throw(shooter, 0, (home ? Home : Away).Id, null, rebound) { Time = time });
            return offensive;
        }

        /// <summary>
        /// A made shot: its throw, its play-by-play event (scorer first, then the assist) and the
        /// score.
        /// </summary>
        private void Score(bool home, Athlete shooter, int points, Athlete assist, int period, int time)
        {
            LegacyTeam team = home ? Home : Away;
            AddThrow(home, new Throw(shooter, points, team.Id, assist, null) { Time = time });
            GameEventType type = points == 1 ? GameEventType.FreeThrow : points == 2 ? GameEventType.TwoFieldGoal : GameEventType.ThreeFieldGoal;
            List<int> players = assist == null ? new List<int> { shooter.Id } : new List<int> { shooter.Id, assist.Id };
            Events.Add(new GameEvent(type, period, time, team.Id, players));
            if (home)
            {
                ScoreHome += points;
            }
            else
            {
                ScoreAway += points;
            }
        }

        private void AddThrow(bool home, Throw shot)
        {
            (home ? ThrowHome : ThrowAway).Add(shot);
        }

        /// <summary>
        /// Per position, the healthy starter of its slot and bench players of the position with
        /// their minutes, brought to 48 (the lineup's own minutes when it is valid). A position
        /// left empty takes the best healthy player of the lineup who has no minutes.
        /// </summary>
        private List<List<(Athlete, int)>> GetRotation(LegacyTeam team)
        {
            Lineup lineup = team.LineUp as Lineup;
            var rotation = new List<List<(Athlete, int)>>();
            for (int position = 0; position < 5; position++)
            {
                Athlete starter = lineup.Players[lineup.GetStartingFiveIndexFromPosition((Position)position)];
                rotation.Add(new[] { starter }.Concat(lineup.GetBench().Where(x => x.GetPosition() == position))
                    .Where(x => x != null && !x.Injured).Select(x => (x, Math.Max(0, lineup.GetMinutes(x)))).ToList());
            }
            foreach (var group in rotation.Where(x => x.Count == 0))
            {
                Athlete spare = lineup.Players.Where(x => x != null && !x.Injured && !rotation.Any(y => y.Any(z => z.Item1 == x)))
                    .OrderByDescending(x => x.Overall).FirstOrDefault();
                if (spare != null)
                {
                    group.Add((spare, Lineup.MINUTES_PER_GAME));
                }
            }
            return rotation.Select(ToFullGame).ToList();
        }

        /// <summary>
        /// Scales the minutes to sum to 48 (equal shares when none are set); the rounding goes to
        /// the first player, the starter.
        /// </summary>
        private static List<(Athlete, int)> ToFullGame(List<(Athlete, int)> group)
        {
            if (group.Count == 0)
            {
                return group;
            }
            bool set = group.Sum(x => x.Item2) > 0;
            int total = set ? group.Sum(x => x.Item2) : group.Count;
            var result = group.Select(x => (x.Item1, (set ? x.Item2 : 1) * Lineup.MINUTES_PER_GAME / total)).ToList();
            result[0] = (result[0].Item1, result[0].Item2 + Lineup.MINUTES_PER_GAME - result.Sum(x => x.Item2));
            return result.Where(x => x.Item2 > 0).ToList();
        }

        /// <summary>
        /// Puts each position's players on the floor for their share of the period, one after
        /// the other (bench first when benchFirst); a player who stays on is kept in one shift.
        /// </summary>
        private static void AddShifts(List<(Athlete, int, int)> shifts, List<List<(Athlete, int)>> rotation, int start, int length, bool benchFirst)
        {
            foreach (var group in rotation.Where(x => x.Count > 0))
            {
                List<(Athlete, int)> seconds = group.Select(x => (x.Item1, x.Item2 * length / Lineup.MINUTES_PER_GAME)).ToList();
                seconds[0] = (seconds[0].Item1, seconds[0].Item2 + length - seconds.Sum(x => x.Item2));
                if (benchFirst)
                {
                    seconds.Reverse();
                }
                int at = start;
                foreach ((Athlete athlete, int duration) in seconds.Where(x => x.Item2 > 0))
                {
                    int last = shifts.FindLastIndex(x => x.Item1 == athlete && x.Item3 == at);
                    if (last >= 0)
                    {
                        shifts[last] = (athlete, shifts[last].Item2, at + duration);
                    }
                    else
                    {
                        shifts.Add((athlete, at, at + duration));
                    }
                    at += duration;
                }
            }
        }

        private static List<Athlete> OnFloor(List<(Athlete, int, int)> shifts, int time)
        {
            return shifts.Where(x => x.Item2 <= time && time < x.Item3).Select(x => x.Item1).ToList();
        }

        /// <summary>
        /// The game's line of each player who played, by player id, from the shifts (games,
        /// minutes, plus-minus), the throws and the steals and blocks.
        /// </summary>
        private Dictionary<int, PlayerStats> GetBoxScore()
        {
            var box = new Dictionary<int, PlayerStats>();
            foreach (var shift in ShiftHome.Concat(ShiftAway).GroupBy(x => x.Item1))
            {
                int teamId = ShiftHome.Contains(shift.First()) ? Home.Id : Away.Id;
                box[shift.Key.Id] = new PlayerStats(LeagueId, teamId, StatType, SportLeague.Instance.Year, shift.Key.Id)
                {
                    GamePlayed = 1,
                    Minutes = (int)Math.Round(shift.Sum(x => x.Item3 - x.Item2) / 60.0)
                };
            }

            foreach (Throw shot in ThrowHome.Concat(ThrowAway))
            {
                PlayerStats shooter = box[shot.AthleteId];
                shooter.Points += shot.Points;
                shooter.FieldGoals += shot.Points == 2 ? 1 : 0;
                shooter.ThreeFieldGoals += shot.Points == 3 ? 1 : 0;
                shooter.FreeThrows += shot.Points == 1 ? 1 : 0;
                if (shot.AssistId != -1)
                {
                    box[shot.AssistId].Assists++;
                }
                if (shot.ReboundId != -1)
                {
                    PlayerStats rebound = box[shot.ReboundId];
                    rebound.OffensiveRebounds += rebound.Team == shot.Team ? 1 : 0;
                    rebound.DefensiveRebounds += rebound.Team == shot.Team ? 0 : 1;
                }
                foreach (Athlete athlete in OnFloor(ShiftHome, shot.Time).Concat(OnFloor(ShiftAway, shot.Time)))
                {
                    box[athlete.Id].PlusMinus += box[athlete.Id].Team == shot.Team ? shot.Points : -shot.Points;
                }
            }

            steals.ForEach(x => box[x.Id].Steals++);
            blocks.ForEach(x => box[x.Id].Blocks++);
            return box;
        }

        /// <summary>
        /// The game in the team's record (its standing points are its wins) and in each of its
        /// coaches' line for the team this season, opened when missing.
        /// </summary>
        private void AddResult(LegacyTeam team, int pointsFor, int pointsAgainst)
        {
            bool win = Winner.Id == team.Id;
            if (team.Stats is TeamStats stats)
            {
                stats.GamePlayed++;
                stats.Win += win ? 1 : 0;
                stats.Loss += win ? 0 : 1;
                stats.PointsFor += pointsFor;
                stats.PointsAgainst += pointsAgainst;
                stats.Points = stats.Win;
            }
            foreach (LegacyCoach coach in team.Coaches.Where(x => x != null))
            {
                LegacyStats line = coach.GetCurrentSeasonStats();
                if (line == null || line.Team != team.Id || line.Season != SportLeague.Instance.Year)
                {
                    coach.AddStats(StatType.Regular, team.Id);
                    line = coach.GetCurrentSeasonStats();
                }
                line.GamePlayed++;
                (line as CoachStats).Win += win ? 1 : 0;
                (line as CoachStats).Loss += win ? 0 : 1;
            }
            // The user's own record as the manager of the team.
            if (team.Id == SportLeague.Instance.USERTEAM && SportLeague.Instance.Manager is Manager manager && manager.TeamStats.Count > 0)
            {
                if (win)
                {
                    manager.AddWin();
                }
                else
                {
                    manager.AddLoss();
                }
            }
        }

        private static double Weight(Athlete athlete, int rating)
        {
            return Math.Max(5, athlete.GetRating(rating) - 40);
        }

        private static bool Chance(double probability)
        {
            return SportLeague.Instance.Generator.NextDouble() < probability;
        }

        /// <summary>
        /// One of the players, drawn in proportion to its weight.
        /// </summary>
        private static Athlete Pick(List<Athlete> players, Func<Athlete, double> weight)
        {
            List<double> weights = players.Select(weight).ToList();
            double draw = SportLeague.Instance.Generator.NextDouble() * weights.Sum();
            for (int i = 0; i < players.Count - 1; i++)
            {
                draw -= weights[i];
                if (draw < 0)
                {
                    return players[i];
                }
            }
            return players.Last();
        }
    }
}
