/*
 * Maps each calendar date onto league phases and daily work by overriding the base day's hooks.
 * Predicate overrides answer whether a date falls in a window such as the draft, free agency,
 * trading or playoffs. They check only Date's month and day, so the same dates come round every
 * year. Action overrides call the shared league's contract and trade AI on set days of July,
 * August, September and October, and Notification queues user messages for key dates.
 * GetTodayActions picks the menu entries for the day, with the playoff window running April 12 to
 * June 18.
 */
using BasketballLegacyManager.Utils;
using LegacyCore.Model;
using LegacyCore.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BasketballLegacyManager.Model
{
    [Serializable]
    public class Day : LegacyCore.Model.LegacyDay
    {

        public Day(int id) : base(id)
        {

        }

        /// <summary>
        /// Checks run in order and the first match wins. September and then July–August are tested
        /// by month before the Playoffs and TradeDeadLineDay flags, so those flags never change the
        /// menu in those three months. March 1 therefore gets the trade-deadline list unless
        /// Playoffs is set.
        /// </summary>
        public override List<string> GetTodayActions()
        {
            if (Date.Month == 9)
            {
                return new List<string> { "CAREER", "CALENDAR", "SCOUTS", "SEARCH", "ROSTER MOVE" };
            }
            else if (Date.Month == 7 || Date.Month == 8)
            {
                return new List<string> { "CAREER", "CALENDAR", "CONTRACT", "FREE AGENCY", "AWARDS"};
            }
            else if (Playoffs)
            {
                return new List<string> { "CAREER", "CALENDAR", "LINEUP", "PLAYOFFS", "PLAYOFFS STATS" };
            }
            else if (TradeDeadLineDay)
            {
                return new List<string> { "TRADE", "TEAM STANDING", "PLAYER STATS", "LINEUP" };

            }
            else
            {
                // Reached by every date not matched above, including regular-season days other
                // than the deadline.
                return new List<string> { "CALENDAR", "LINEUP", "TEAM STANDING", "PLAYER STATS" };
            }
        }

        protected override bool IsContractExtensionPeriod()
        {
            // True only on June 26 to 30; the June 26 message in Notification announces the start.
            return Date.Month == 6 ? Date.Day >= 26 : false;
        }

        protected override bool IsContractAnsweringPeriod()
        {
            // Closed from March through June and open in January, February and July to December.
            // Example: May gives Month < 7, so the result is Month <= 2, which is false.
            return Date.Month < 7 ? Date.Month <= 2 : true;
        }

        protected override bool IsOffSeason()
        {
            // June 16 to August 31 inclusive.
            return (Date.Month == 6 && Date.Day > 15) || Date.Month == 7 || Date.Month == 8;
        }

        protected override bool IsDraft()
        {
            return Date.Month == 6 ? Date.Day == 24 : false;
        }

        protected override bool IsPostDraft()
        {
            return Date.Month == 6 ? Date.Day == 25 : false;
        }

        protected override bool IsScoutingRetirement()
        {
            return Date.Month == 7 ? Date.Day == 15 : false;
        }

        protected override bool IsDraftLotteyDay()
        {
            return Date.Month == 6 ? Date.Day == 21 : false;
        }

        protected override bool IsProgression()
        {
            return IsDate(8, 20);
        }

        protected override bool IsPreContractExtensionPeriod()
        {
            return IsDate(6, 25);
        }

        protected override bool IsFreeAgencyDay()
        {
            return Date.Month == 7 ? Date.Day == 1 : false;
        }

        protected override bool IsRetirementDay()
        {
            return Date.Month == 6 ? Date.Day == 19 : false;
        }

        protected override bool IsPreRetirementDay()
        {
            return Date.Month == 6 ? Date.Day == 18 : false;
        }

        protected override bool IsTradeDeadLineDay()
        {
            return Date.Month == 3 ? Date.Day == 1 : false;
        }

        protected override bool IsTradePeriod()
        {
            // From March to June trading is allowed only on the deadline day, March 1; January,
            // February and July to December are open. Example: April 5 is in range and is not
            // March 1, so the result is false.
            return Date.Month < 7 && Date.Month >= 3 ? IsTradeDeadLineDay() : true;
        }

        protected override bool IsSetFreeAgents()
        {
            return Date.Month == 6 ? Date.Day == 30 : false;
        }

        protected override bool IsScoutContractExpiration()
        {
            return IsDate(8, 21);
        }

        protected override bool IsMidYearExtension()
        {
            // Complement of the extension window, so true every day except June 26 to 30; changing
            // one window changes the other.
            return !IsContractExtensionPeriod();
        }

        protected override bool IsCoachContractExpiration()
        {
            return IsDate(6, 22);
        }

        protected override bool IsScoutingAssignments()
        {
            return IsDate(9, 7);
        }

        protected override bool IsScoutingAllowed()
        {
            // Scouting is open from September 7 through May and on June 1 to 20, and closed from
            // June 21, the lottery day, until September 6. Example: June 21 fails the first two
            // tests and Day < 21 is false.
            return (Date.Day >= 7 && Date.Month == 9) || Date.Month >= 10 ? true : Date.Month >= 1 && Date.Month <= 5 ? true : Date.Month == 6 ? Date.Day < 21 : false;
        }

        protected override bool IsRFADateLimit()
        {
            return IsDate(12, 1);
        }

        protected override bool IsPostRFADateLimit()
        {
            // True in December and from January 1 to June 23, the day before the draft, and false
            // from June 24 through November.
            return Date.Month == 12 ? true : Date.Month < 6 ? true : Date.Month == 6 ? Date.Day < 24 : false;
        }

        protected override bool IsPlayoffMatchup()
        {
            return IsDate(4, 10);
        }

        protected override bool IsCapIncreaseDay()
        {
            return IsDate(6, 18);
        }

        /// <summary>
        /// Runs one AI step per day across July and August. In July, days 7, 14 and 21 call
        /// FreeAgencyProspects, days 6, 13 and 20 call SuperFixRfa, and all other days call
        /// FreeAgency(75, true). In August, day 1 calls SuperFixRfaOffer, days 2–3 make the five
        /// positional SuperFix calls, days 4–14 call FreeAgency(75, false), days 15–21 call
        /// SuperFixFreeAgent(81), and from day 22 nothing runs.
        /// </summary>
        protected override void OnMainFreeAgencyPeriod()
        {
            if(Date.Month == 7)
            {
                if(Date.Day == 7 || Date.Day == 14 || Date.Day == 21)
                {
                    SportLeague.Instance.ContractAI.FreeAgencyProspects();
                }
                else if(Date.Day == 6 | Date.Day == 13 || Date.Day == 20)
                {
                    SportLeague.Instance.ContractAI.SuperFixRfa(true);
                }
                else
                {
                    SportLeague.Instance.ContractAI.FreeAgency(75, true);
                }
            }
            else if(Date.Month == 8)
            {
                if (Date.Day == 1)
                {
                    SportLeague.Instance.ContractAI.SuperFixRfaOffer();

                }
                else if(Date.Day <= 3)
                {
                    SportLeague.Instance.ContractAI.SuperFix(new Needs(Position.C, Role.Bench, 0));
                    SportLeague.Instance.ContractAI.SuperFix(new Needs(Position.PF, Role.Bench, 0));
                    SportLeague.Instance.ContractAI.SuperFix(new Needs(Position.PG, Role.Bench, 1));
                    SportLeague.Instance.ContractAI.SuperFix(new Needs(Position.SF, Role.Bench, 1));
                    SportLeague.Instance.ContractAI.SuperFix(new Needs(Position.SG, Role.Bench, 1));
                }
                else if (Date.Day <= 14)
                {
                    SportLeague.Instance.ContractAI.FreeAgency(75, false);

                }
                else if (Date.Day <= 21)
                {
                    SportLeague.Instance.ContractAI.SuperFixFreeAgent(81);
                }
            }
        }

        /// <summary>
        /// Generates at most one offer per day for the user team. From August on it fires when the
        /// day equals the month number: August 8, September 9, October 10, November 11 and December
        /// 12. It fires in February on day 2 and from day 25 to month end, in January on day 2, and
        /// never from March to July.
        /// </summary>
        protected override void OnTradeOfferSendToUserTeam()
        {
            if(Date.Month >= 8)
            {
                if(Date.Day == Date.Month)
                {
                    SportLeague.Instance.TradeAI.GenerateUserTeamTradeOffer();
                }
            }
            else if(Date.Month <= 2)
            {
                if (Date.Month == 2)
                {
                    if (Date.Day == Date.Month || Date.Day >= 25)
                    {
                        SportLeague.Instance.TradeAI.GenerateUserTeamTradeOffer();
                    }
                }
                else if (Date.Day == 2)
                {
                    SportLeague.Instance.TradeAI.GenerateUserTeamTradeOffer();

                }
            }
        }

        /// <summary>
        /// The checks are independent ifs, not else-ifs, so one date can queue several
        /// notifications. Each match sets NotificationSent and appends an entry with its own id.
        /// </summary>
        protected override void Notification()
        {
            LegacyCore.Model.LegacyNotification notification;
            
            if(TradeDeadLineDay)
            {
                NotificationSent = true;
                notification = new LegacyCore.Model.LegacyNotification(1, "Today is trade deadline day, do you want to make some last minute trades?", NotifType.OK);
                Notifications.Add(notification);
            }

            if(Date.Month == 6)
            {

                if(Date.Day == 21)
                {
                    NotificationSent = true;
                    notification = new LegacyCore.Model.LegacyNotification(2, "Today is the Draft Lottery, do you want to stop the sim and start the lottery?", NotifType.OK);
                    Notifications.Add(notification);
                }
            }

            if(Date.Month == 6)
            {
                if(Date.Day == 26)
                {
                    NotificationSent = true;
                    notification = new LegacyCore.Model.LegacyNotification(3, "The contract extension period starts today! Give you player's a contract offer if you don't want to loose them!",NotifType.OK);
                    Notifications.Add(notification);
                }
            }

            if(Date.Month == 6)
            {
                if(Date.Day == 30)
                {
                    NotificationSent = true;
                    notification = new LegacyCore.Model.LegacyNotification(4, "Today is the last day to sign your players without a contract. Any player from your team with no contract will be available to the entire league. Do you want to continue?", NotifType.OK);
                    Notifications.Add(notification);
                }
            }

            if (Date.Month == 7)
            {
                if (Date.Day == 1)
                {
                    NotificationSent = true;
                    notification = new LegacyCore.Model.LegacyNotification(12, "", NotifType.OK);
                    Notifications.Add(notification);
                }
            }

            if (Draft)
            {
                NotificationSent = true;
                notification = new LegacyCore.Model.LegacyNotification(5, "Today is Draft day, do you want to stop the sim and start the draft?", NotifType.OK);
                Notifications.Add(notification);
            }

            if(Date.Month == 10)
            {
                if (Date.Day == 2)
                {
                    NotificationSent = true;
                    notification = new LegacyCore.Model.LegacyNotification(6, "The new season is starting soon! Check your lineup to see if you are ready!", NotifType.OK);
                    Notifications.Add(notification);
                }
            }

            if(Date.Day == 19)
            {
                if (Date.Month == 6)
                {
                    NotificationSent = true;
                    notification = new LegacyCore.Model.LegacyNotification(7, "Some players have retired. Do you want to see them?", NotifType.OK);
                    Notifications.Add(notification);
                }
            }

            if(Date.Day == 11)
            {
                if (Date.Month == 4)
                {
                    NotificationSent = true;
                    // Sent on April 11, the day before IsPlayoffs turns true on April 12.
                    notification = new LegacyCore.Model.LegacyNotification(8, "The regular season has ended.", NotifType.OK);
                    Notifications.Add(notification);
                }
            }

            if(ScoutingAssignement)
            {
                NotificationSent = true;
                notification = new LegacyCore.Model.LegacyNotification(9, "Your scouting staff are ready for assignment!", NotifType.OK);
                Notifications.Add(notification);
            }

            if(Date.Day == 2)
            {
                if (Date.Month == 9)
                {
                    NotificationSent = true;
                    notification = new LegacyCore.Model.LegacyNotification(13, "", NotifType.OK);
                    Notifications.Add(notification);
                }
            }
        }

        protected override bool IsBuyoutPeriod()
        {
            // Buyouts are allowed on every date.
            return true;
        }

        /// <summary>
        /// True from April 12 through June 18. Example: May 3 passes the first test and has Month
        /// &lt; 6, so true; June 19 reaches Day &lt; 19 and gets false; April 11 fails the first
        /// test.
        /// </summary>
        protected override bool IsPlayoffs()
        {
            if (Date.Month > 4 || (Date.Month == 4 && Date.Day >= 12))
            {
                if (Date.Month >= 6)
                {
                    if (Date.Month == 6)
                    {
                        return Date.Day < 19;
                    }
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Drives September roster fixing with one phase per day range. Days 1–4 call SuperFixRfa,
        /// days 5–7 call the trade AI's SuperFixSalary, and days 8–15 make the five contract
        /// SuperFix calls. Days 16–25 make trade SuperFix sign calls on even days only, and day 26
        /// onward calls SuperFixFreeAgent(78).
        /// </summary>
        protected override void OnPreSeasonTrade()
        {
            if(Date.Month == 9)
            {
                if(Date.Day <= 4)
                {
                    SportLeague.Instance.ContractAI.SuperFixRfa(true);
                }
                else if(Date.Day >= 5 && Date.Day <= 7)
                {
                    SportLeague.Instance.TradeAI.SuperFixSalary();
                }
                else if(Date.Day > 7 && Date.Day <= 15)
                {
                    SportLeague.Instance.ContractAI.SuperFix(new Needs(Position.C, Role.Bench, 0));
                    SportLeague.Instance.ContractAI.SuperFix(new Needs(Position.PF, Role.Bench, 0));
                    SportLeague.Instance.ContractAI.SuperFix(new Needs(Position.PG, Role.Bench, 1));
                    SportLeague.Instance.ContractAI.SuperFix(new Needs(Position.SF, Role.Bench, 1));
                    SportLeague.Instance.ContractAI.SuperFix(new Needs(Position.SG, Role.Bench, 1));
                }
                else if(Date.Day >= 16 && Date.Day <= 25)
                {
                    // Odd days 17 to 25 do nothing and even days 16 to 24 run the five calls, so
                    // they run five times in all.
                    if(Date.Day %2 == 0)
                    {
                        // The third Needs argument here differs from the contract calls above for
                        // PF and SG.
                        SportLeague.Instance.TradeAI.SuperFix(new Needs(Position.C, Role.Bench, 0), LegacyCore.Utils.TradeType.Sign);
                        SportLeague.Instance.TradeAI.SuperFix(new Needs(Position.PF, Role.Bench, 1), LegacyCore.Utils.TradeType.Sign);
                        SportLeague.Instance.TradeAI.SuperFix(new Needs(Position.PG, Role.Bench, 1), LegacyCore.Utils.TradeType.Sign);
                        SportLeague.Instance.TradeAI.SuperFix(new Needs(Position.SG, Role.Bench, 0), LegacyCore.Utils.TradeType.Sign);
                        SportLeague.Instance.TradeAI.SuperFix(new Needs(Position.SF, Role.Bench, 1), LegacyCore.Utils.TradeType.Sign);
                    }
                }
                else if(Date.Day > 25)
                {
                    SportLeague.Instance.ContractAI.SuperFixFreeAgent(78);
                }
            }
        }

        /// <summary>
        /// Carries the September 26 onward free-agent step into October 1 to 3, with the same 78
        /// value.
        /// </summary>
        protected override void OnPreSeasonFreeAgency()
        {
            if (Date.Month == 10)
            {
                if (Date.Day <= 3)
                {
                    SportLeague.Instance.ContractAI.SuperFixFreeAgent(78);
                }
            }
        }

        protected override bool IsSeasonOpener()
        {
            return IsDate(10, 3);
        }

        protected override bool IsSeasonCoachFiringPeriod()
        {
            // January 1 to 20 only.
            return Date.Month == 1 ? Date.Day <= 20 : false;
        }

        protected override bool IsPlayByPlayPeriod()
        {
            // False from June 19, right after the playoff window, through August 31, and true on
            // every other date. Example: June 18 passes Day < 19; July fails Month != 7.
            return (Date.Day < 19 || Date.Month != 6) && Date.Month != 7 && Date.Month != 8;
        }
    }
}
