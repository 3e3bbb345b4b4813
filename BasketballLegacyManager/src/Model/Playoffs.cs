/*
 * Creates the opening playoff series for a basketball league and handles the crowning of a
 * champion. SetMatchup pairs teams within each conference, using an eight-per-conference bracket
 * for a full-league list and a four-per-conference bracket for an eight-team field. OnTeamChampion
 * gives the league's trophy to the champion, its eligible players and its coaches, schedules a
 * notification and marks these playoffs over. It then triggers season-end awards once both the
 * major and the minor playoffs, where both exist, have finished.
 */
using LegacyCore.Model;
using LegacyCore.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
namespace BasketballLegacyManager.Model
{
    [Serializable]
    public class Playoffs : LegacyPlayoffs
    {
        public Playoffs() : base() { }

        public Playoffs(List<LegacyTeam> teams, StandingType standingType, LeagueId league) : base(teams, standingType, league)
        {

        }

        protected override void OnTeamChampion(LegacyTeam champion)
        {
            // Major-league playoffs award the main championship trophy; any other league gets the
            // minor one.
            LegacyTrophy trophy;
            if (League == LeagueId.MajorLeague)
                trophy = (SportLeague.Instance.TrophyManager as TrophyManager).LegacyChampion;
            else
                trophy = (SportLeague.Instance.TrophyManager as TrophyManager).MinorLegacyChampion;
            trophy.SetTrophy(champion);
            // Only players that pass IsChampionEligible for this league and team get the trophy
            // and a championship history entry. Null coach slots are skipped in the loop below.
            foreach (Athlete a in champion.Players.Where(x => x.IsChampionEligible(League, champion)))
            {
                a.AddTrophy(trophy);
                a.AddHistory(HistoryTransaction.Championship, SportLeague.Instance.Today.Date, trophy.Name);
            }
            foreach (LegacyCoach c in champion.Coaches.Where(x => x != null))
            {
                c.AddTrophy(trophy);
                c.History.Add(new History(HistoryTransaction.Championship, SportLeague.Instance.Today.Date, trophy.Name));
                (c.GetCurrentSeasonStats() as CoachStats).Result = TeamResult.Champion;
            }
            (champion.Stats as TeamStats).Result = TeamResult.Champion;
            var notif = new LegacyNotification((int)NotifId.PlayoffChampion, champion.Id.ToString(), NotifType.Playoffs);
            notif.Metadata = champion.Id;
            if (champion.Id == SportLeague.Instance.USERTEAM)
                SportLeague.Instance.Manager.Trophies.Add(trophy);
            // The notice goes on the day after today unless that day already holds a
            // playoff-champion notice, in which case it goes one day later, so the two leagues'
            // champion notices never share a day. First throws if no day with the target id
            // exists.
            if (SportLeague.Instance.DayManager.DayList.First(x => x.Id == SportLeague.Instance.DayManager.Today.Id + 1).Notifications.Count(x => x.Id == (int)NotifId.PlayoffChampion) == 0)
                SportLeague.Instance.DayManager.DayList.First(x => x.Id == SportLeague.Instance.DayManager.Today.Id + 1).Notifications.Add(notif);
            else
                SportLeague.Instance.DayManager.DayList.First(x => x.Id == SportLeague.Instance.DayManager.Today.Id + 2).Notifications.Add(notif);

            // This flag is set before the checks below because the other league's handler reads
            // it. Whichever playoffs finish second see the first as over and call Award, so Award
            // runs once.
            IsOver = true;
            if (League == LeagueId.MajorLeague)
            {
                if (!SportLeague.Instance.GameConfig.MinorLeague || SportLeague.Instance.MinorPlayoffs.IsOver)
                {
                    SportLeague.Instance.TrophyManager.Award();
                    if (SportLeague.Instance.Challenge != null)
                        SportLeague.Instance.Challenge.CheckChallenge();
                }

            }
            else
            {
                if (SportLeague.Instance.MajorPlayoffs.IsOver)
                {
                    SportLeague.Instance.TrophyManager.Award();
                    if (SportLeague.Instance.Challenge != null)
                        SportLeague.Instance.Challenge.CheckChallenge();
                }

            }
        }

        protected override void SetMatchup(List<LegacyTeam> teams)
        {
            // A list as long as the whole league is treated as full standings. Teams must arrive
            // in seed order, which Where preserves, and each conference needs at least eight.
            // Seeds 1v8 and 2v7 start on April 12 and 3v6 and 4v5 on April 13 of the current year.
            if (teams.Count == (SportLeague.Instance as SportLeague).TeamList.Count)
            {
                List<LegacyTeam> conferenceOne = teams.Where(x => x.Conference == 0).ToList();
                PlayoffList.Add(new Serie(conferenceOne[0], conferenceOne[7], false, new DateTime(SportLeague.Instance.Year, 4, 12),1));
                PlayoffList.Add(new Serie(conferenceOne[1], conferenceOne[6], false, new DateTime(SportLeague.Instance.Year, 4, 12),1));
                PlayoffList.Add(new Serie(conferenceOne[2], conferenceOne[5], false, new DateTime(SportLeague.Instance.Year, 4, 13),1));
                PlayoffList.Add(new Serie(conferenceOne[3], conferenceOne[4], false, new DateTime(SportLeague.Instance.Year, 4, 13),1));
                List<LegacyTeam> conferenceTwo = teams.Where(x => x.Conference == 1).ToList();
                PlayoffList.Add(new Serie(conferenceTwo[0], conferenceTwo[7], false, new DateTime(SportLeague.Instance.Year, 4, 12),1));
                PlayoffList.Add(new Serie(conferenceTwo[1], conferenceTwo[6], false, new DateTime(SportLeague.Instance.Year, 4, 12),1));
                PlayoffList.Add(new Serie(conferenceTwo[2], conferenceTwo[5], false, new DateTime(SportLeague.Instance.Year, 4, 13),1));
                PlayoffList.Add(new Serie(conferenceTwo[3], conferenceTwo[4], false, new DateTime(SportLeague.Instance.Year, 4, 13),1));
            }
            else if (teams.Count == 8)
            {
                // For an eight-team field, each conference is reordered by overall record
                // standing. Its first team plays its fourth two days from today and its second
                // plays its third a day later, so each conference must supply four teams. Any
                // other team count adds no series.
                List<LegacyTeam> standing = SportLeague.Instance.GetStanding(SportLeague.Instance.TeamList, StandingType.RECORD).ToList();
                List<LegacyTeam> conferenceOne = teams.Where(x => x.Conference == 0).OrderBy(x => standing.IndexOf(x)).ToList();
                PlayoffList.Add(new Serie(conferenceOne[0], conferenceOne[3], false, SportLeague.Instance.Today.Date.AddDays(2), 2));
                PlayoffList.Add(new Serie(conferenceOne[1], conferenceOne[2], false, SportLeague.Instance.Today.Date.AddDays(3), 2));
                List<LegacyTeam> conferenceTwo = teams.Where(x => x.Conference == 1).OrderBy(x => standing.IndexOf(x)).ToList();
                PlayoffList.Add(new Serie(conferenceTwo[0], conferenceTwo[3], false, SportLeague.Instance.Today.Date.AddDays(2), 2));
                PlayoffList.Add(new Serie(conferenceTwo[1], conferenceTwo[2], false, SportLeague.Instance.Today.Date.AddDays(3), 2));
            }
        }

        /// <summary>
        /// Takes no action when only two teams remain.
        /// </summary>
        protected override void WhenTwoTeamsLeft(LegacyTeam one, LegacyTeam two)
        {
        }
    }
}
