using System;
using System.Collections.Generic;
using System.Linq;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    /// <summary>
    /// The steps of the season's calendar after the regular season, which LegacyDay.RunEvents runs
    /// on their days: playoffs, retirement, draft, contracts and progression, then the rollover
    /// into the next league year.
    /// </summary>
    public abstract partial class LegacySportLeague
    {
        /// <summary>
        /// Playoff matchup day: each league's best teams (GetStanding's default order) meet in the
        /// first round; the minor league's only when it is played.
        /// </summary>
        internal void SetPlayoffs()
        {
            MajorPlayoffs = Factory.LegacyPlayoffs(TeamList, StandingType.Default, LeagueId.Major);
            if (GameConfig.MinorLeague && MinorTeamList.Count > 0)
            {
                MinorPlayoffs = Factory.LegacyPlayoffs(MinorTeamList, StandingType.Default, LeagueId.Minor);
            }
        }

        /// <summary>
        /// After the day's games, the playoff series count their wins and the rounds move on.
        /// </summary>
        internal void UpdatePlayoffs(LegacyDay day)
        {
            MajorPlayoffs?.Update(day);
            MinorPlayoffs?.Update(day);
        }

        /// <summary>
        /// Retirement day. Each player who retires (Athlete.Retire) leaves his team and the league:
        /// his career summary joins RetiredList, a club he qualifies with retires his number (the
        /// user's team decides on the Retirement page) and he may become a coach (ReorientingCoaches
        /// holds this year's). Retired athletes are kept KeepRetired years (-1: for ever), this
        /// year's always. Free coaches of 70 and more retire too.
        /// </summary>
        internal void RetirePlayers()
        {
            ReorientingCoaches = new List<LegacyCoach>();
            foreach (Athlete player in PlayerList.Where(x => !x.IsProspect()).ToList())
            {
                if (!player.Retire())
                {
                    continue;
                }
                foreach (LegacyTeam team in TeamList.Where(x => x.Id != UserTeam.Id && player.HasRetiredNumberRequirement(x)))
                {
                    List<(int team, int number)> worn = player.Numbers.Where(x => x.team == team.Id).ToList();
                    if (worn.Count > 0)
                    {
                        team.RetireNumber(player, worn.Last().number);
                    }
                }
                LegacyTeam club = player.GetTeam();
                if (club != null)
                {
                    LeaveTeam(player, club);
                    UpdateLineup(club, false);
                }
                player.Retired = true;
                player.AddHistory(HistoryTransaction.Released, Today.Date, "Retired at " + player.Age);
                PlayerList.Remove(player);
                WatchList.Remove(player);
                Retired.Add(player);
                RetiredList.Add(player.GetRetired());
                if (player.Reorientation() is LegacyCoach coach)
                {
                    CoachList.Add(coach);
                    ReorientingCoaches.Add(coach);
                }
            }
            if (GameConfig.KeepRetired >= 0)
            {
                Retired.RemoveAll(x => RetiredList.Any(y => y.Id == x.Id && Year - y.Year > GameConfig.KeepRetired));
            }
            foreach (LegacyCoach coach in CoachList.Where(x => !x.Employed && x.Age >= 70).ToList())
            {
                CoachList.Remove(coach);
                RetiredCoaches.Add(coach);
            }
        }

        /// <summary>
        /// Coach contract expiry: every employed coach's contract has a year less, and the AI
        /// teams re-sign or replace the coaches whose contract ran out.
        /// </summary>
        internal void ExpireCoachContracts()
        {
            foreach (LegacyCoach coach in CoachList.Where(x => x.Employed && x.Contract != null))
            {
                coach.Contract.Length = Math.Max(0, coach.Contract.Length - 1);
            }
            CoachSigning();
        }

        /// <summary>
        /// Draft day, when the user has not drafted on the Draft page: every pick of the draft is
        /// made by the AI, the user's too.
        /// </summary>
        internal void SimDraft()
        {
            Factory.LegacyDraft(PickList.Where(x => x.Year == Year + 1).ToList()).SimAll();
        }

        /// <summary>
        /// The contracts of the season end: each has a year less, and one that runs out is
        /// replaced by its extension. A player left without a contract stays with his team until
        /// the free agents are set, with the status his career gives him and a new asking contract.
        /// </summary>
        internal void EndContracts()
        {
            foreach (Athlete player in PlayerList.Where(x => x.HasValidContract()))
            {
                player.Contract.Length--;
                if (player.Contract.IsExpired() && player.Contract.Extension != null)
                {
                    player.Contract = player.Contract.Extension;
                    player.Contract.IsExtension = false;
                }
                if (!player.HasValidContract())
                {
                    player.AskingContract = null;
                    player.SetContractStatus();
                    player.GetAskContract();
                }
            }
            foreach (LegacyTeam team in TeamList.Concat(MinorTeamList))
            {
                team.DeadCapSpace.ForEach(x => x.Length--);
                team.DeadCapSpace.RemoveAll(x => x.IsExpired());
            }
        }

        /// <summary>
        /// The last day to sign one's players: a club player still without a contract becomes an
        /// unrestricted free agent, unless he is restricted, whose team keeps his rights.
        /// </summary>
        internal void SetFreeAgents()
        {
            foreach (LegacyTeam team in TeamList.Concat(MinorTeamList))
            {
                foreach (Athlete player in team.Players.Where(x => !x.HasValidContract() && !x.IsRFA()).ToList())
                {
                    LeaveTeam(player, team);
                    player.TeamId = UFA_TEAM_ID;
                    player.Contract = null;
                    player.ContractStatus = ContractStatus.FreeAgent;
                    player.OnBecomingFreeAgent();
                    player.AddHistory(HistoryTransaction.Released, Today.Date, "Became a free agent");
                }
                UpdateLineup(team, false);
            }
        }

        /// <summary>
        /// Progression day. Each player's overall of the season just ended joins his
        /// OverallHistory, then his ratings move (ChangeAttributes) by GetProgression, never above
        /// his MaxOverall when he has one.
        /// </summary>
        internal void Progression()
        {
            foreach (Athlete player in PlayerList.Where(x => !x.IsProspect()))
            {
                int overall = player.Overall;
                player.OverallHistory.Add(overall);
                // The season's scoring first moves the ratings by a point at most.
                player.ProgressionAugmentation();
                int change = GetProgression(player);
                if (player.MaxOverall > 0 && change > 0)
                {
                    change = Math.Max(0, Math.Min(change, player.MaxOverall - overall));
                }
                player.ChangeAttributes(change);
            }
        }

        /// <summary>
        /// A year's change of overall. Age sets the trend (up to four points a year at 21 and
        /// under, flat at 28-29, down from 30), potential adds to a young player's growth and
        /// motivation helps or hurts; the progression curve bends it (Early: sooner growth and
        /// decline, Plateau: no change from 25 to 30, Random: two points either way) and the
        /// athlete's own progression values add to it. A gain shrinks with the development penalty
        /// of his team's lineup and, for players of 24 and under, moves with
        /// GameConfig.ProspectProgression (a percentage).
        /// </summary>
        private int GetProgression(Athlete player)
        {
            int age = player.Age;
            float change = age <= 21 ? 4 : age <= 23 ? 3 : age <= 25 ? 2 : age <= 27 ? 1 : age <= 29 ? 0 : age <= 31 ? -1 : age <= 33 ? -2 : -3;
            if (age <= 27)
            {
                // FiveStar (0) adds two points, ThreeStar (4) none, OneStar (8) takes two.
                change += (4 - (int)player.Potential) / 2f;
            }
            change += (2 - (int)player.Motivation) / 2f;
            switch (player.ProgressionCurve)
            {
                case ProgressionCurve.Early:
                    change += age <= 23 ? 1 : age >= 28 ? -1 : 0;
                    break;
                case ProgressionCurve.Plateau:
                    change = age >= 25 && age <= 30 ? 0 : change;
                    break;
                case ProgressionCurve.Random:
                    change += Generator.Next(-2, 3);
                    break;
            }
            change += player.NaturalProgression + player.PotentialProgression + player.MotivationProgression + Generator.Next(-1, 2);
            if (change > 0)
            {
                LegacyTeam team = player.GetTeam();
                if (team != null && team.Players.Count > 0)
                {
                    change *= 1 + team.LineUp.GetDevelopmentPenalty(player) / 100f;
                }
                if (age <= 24)
                {
                    change *= 1 + GameConfig.ProspectProgression / 100f;
                }
            }
            return (int)Math.Round(change);
        }

        /// <summary>
        /// Scout contract expiry: every employed scout has a year less; when it runs out, an AI
        /// team re-signs him at his asking terms and the user's team lets him go.
        /// </summary>
        internal void ExpireScoutContracts()
        {
            foreach (LegacyScout scout in ScoutList.Where(x => x.Employed))
            {
                scout.Lenght--;
                if (scout.Lenght > 0)
                {
                    continue;
                }
                if (scout.TeamId == UserTeam.Id)
                {
                    scout.Fire();
                }
                else
                {
                    scout.Salary = scout.GetAskingSalary();
                    scout.Lenght = scout.GetAskingLenght();
                }
            }
        }

        /// <summary>
        /// The rollover into the next league year: Year is one more; teams, players, coaches and
        /// the manager open the new season's stats lines (the teams' past ones go to StatsList);
        /// players who have played are no longer rookies; the used picks go and every team gets
        /// its picks of a new future draft; last year's undrafted class goes and a new class is
        /// generated; the calendar, the schedule and empty playoff trees of the new season replace
        /// the old ones. The free version's game is over once MAX_YEAR seasons are played (-1:
        /// no limit), a challenge once it has succeeded or expired.
        /// </summary>
        private void NewYear()
        {
            Year++;
            foreach (LegacyTeam team in TeamList.Concat(MinorTeamList))
            {
                team.StatsList.Add(team.Stats);
                team.Stats = Factory.TeamStats(team.LeagueId, team.Id, StatType.Regular, Year);
                team.Playoffs = false;
                team.LotteryHandicap = 0;
                foreach (Athlete player in team.Players)
                {
                    player.AddStat(team.LeagueId, team.Id, StatType.Regular, Year);
                }
                team.LineUp.OnNewYear();
            }
            foreach (LegacyCoach coach in CoachList.Where(x => x.Employed))
            {
                coach.AddStats(StatType.Regular, coach.TeamId);
            }
            Manager?.TeamStats.Add(Factory.ManagerStats(StatType.Regular, UserTeam.Id));
            foreach (Athlete player in PlayerList)
            {
                player.IsRookie = player.IsRookie && player.GetProYears() == 0;
                player.SetContractStatus();
            }

            PickList.RemoveAll(x => x.Year <= Year);
            for (int round = 1; round <= GameConfig.DraftRound; round++)
            {
                foreach (LegacyTeam team in TeamList.Where(x => !PickList.Any(y => y.Year == Year + PICK_YEARS && y.Round == round && y.Original == x.Id)))
                {
                    PickList.Add(Factory.LegacyPick(Year + PICK_YEARS, team.Id, team.Id, round));
                }
            }
            RookieList.RemoveAll(x => x.DraftEligibility < Year);
            GenerateRookies(RookieList.Where(x => x.DraftEligibility == Year + 1).ToList(), Year + 1);

            GameList = new List<LegacyGame>();
            DayManager.DayList = GetDayList();
            SetToday(DayManager.DayList[0]);
            SeasonDayId = 0;
            SetSchedule(TeamList);
            SetSchedule(MinorTeamList);
            MajorPlayoffs = Factory.LegacyPlayoffs();
            MajorPlayoffs.League = LeagueId.Major;
            MinorPlayoffs = Factory.LegacyPlayoffs();
            MinorPlayoffs.League = LeagueId.Minor;
            LotteryDone = false;
            DraftDone = false;
            ShortenedSeason = false;
            foreach (LegacyTeam team in TeamList.Concat(MinorTeamList).Where(x => x.Id != UserTeam.Id && x.Players.Count > 0))
            {
                team.LineUp.BestLines(true, true);
            }

            GameOver = (MAX_YEAR != -1 && Year - YEAR >= MAX_YEAR) || (Challenge != null && (Challenge.Success || Challenge.Expired));
        }
    }
}
