using System;
using System.Collections.Generic;

namespace LegacyCore.Model
{
    /// <summary>
    /// One calendar day of the league year. Day ids count from 0 on the first day of
    /// YearStartingMonth of the league Year, so the date follows from the id. The flag properties
    /// are filled once, at construction, from the Is*() predicates that the sport overrides.
    /// </summary>
    [Serializable]
    public abstract class LegacyDay
    {
        public LegacyDay(int id)
        {
            Id = id;
            Date = new DateTime(SportLeague.Instance.Year, SportLeague.Instance.YearStartingMonth, 1).AddDays(id);
            Notifications = new List<LegacyNotification>();

            Draft = IsDraft();
            Playoffs = IsPlayoffs();
            OffSeason = IsOffSeason();
            Lottery = IsDraftLotteyDay();
            TradeDeadLineDay = IsTradeDeadLineDay();
            Trade = IsTradePeriod();
            ScoutingAssignement = IsScoutingAssignments();
            ScoutingAllowed = IsScoutingAllowed();
            ContractExtensionPeriod = IsContractExtensionPeriod();
            FreeAgencyDay = IsFreeAgencyDay();
            RetirementDay = IsRetirementDay();
            MidYearExtension = IsMidYearExtension();
            Buyout = IsBuyoutPeriod();
            PlayoffMatchup = IsPlayoffMatchup();
            PlayByPlay = IsPlayByPlayPeriod();
            // After the RFA date limit a qualified RFA can no longer get offers from other teams.
            CanSignQualifiedRFA = IsPostRFADateLimit();

            // The day's reminders depend only on its date and flags, so they are queued now.
            Notification();
        }
        public int Id { get; set; }
        public DateTime Date { get; set; }
        public bool Draft { get; set; }
        public bool Playoffs { get; set; }
        public bool OffSeason { get; set; }
        public bool CanSignQualifiedRFA { get; set; }
        public bool ScoutingAssignement { get; set; }
        public bool TradeDeadLineDay { get; set; }
        public bool NotificationSent { get; set; }
        public List<LegacyNotification> Notifications { get; set; }
        public bool IsDate(int month, int day)
        {
            return Date.Month == month && Date.Day == day;
        }
        protected abstract bool IsBuyoutPeriod();
        protected abstract bool IsCapIncreaseDay();
        protected abstract bool IsCoachContractExpiration();
        protected abstract bool IsContractAnsweringPeriod();
        protected abstract bool IsContractExtensionPeriod();
        protected abstract bool IsDraft();
        protected abstract bool IsDraftLotteyDay();
        protected abstract bool IsFreeAgencyDay();
        protected abstract bool IsMidYearExtension();
        protected abstract bool IsOffSeason();
        protected abstract bool IsPlayByPlayPeriod();
        protected abstract bool IsPlayoffMatchup();
        protected abstract bool IsPlayoffs();
        protected abstract bool IsPostDraft();
        protected abstract bool IsPostRFADateLimit();
        protected abstract bool IsPreContractExtensionPeriod();
        protected abstract bool IsPreRetirementDay();
        protected abstract bool IsProgression();
        protected abstract bool IsRFADateLimit();
        protected abstract bool IsRetirementDay();
        protected abstract bool IsScoutContractExpiration();
        protected abstract bool IsScoutingAllowed();
        protected abstract bool IsScoutingAssignments();
        protected abstract bool IsScoutingRetirement();
        protected abstract bool IsSeasonCoachFiringPeriod();
        protected abstract bool IsSeasonOpener();
        protected abstract bool IsSetFreeAgents();
        protected abstract bool IsTradeDeadLineDay();
        protected abstract bool IsTradePeriod();
        protected abstract void Notification();
        protected abstract void OnMainFreeAgencyPeriod();
        protected abstract void OnPreSeasonFreeAgency();
        protected abstract void OnPreSeasonTrade();
        protected abstract void OnTradeOfferSendToUserTeam();
        public abstract List<string> GetTodayActions();
        public bool Buyout { get; set; }
        public bool ContractExtensionPeriod { get; set; }
        public bool FreeAgencyDay { get; set; }
        public bool Lottery { get; set; }
        public bool MidYearExtension { get; set; }
        public bool NewPlayoffRound { get; set; }
        public bool NewPlayoffRoundMinor { get; set; }
        public bool PlayByPlay { get; set; }
        public bool PlayoffMatchup { get; set; }
        public bool RetirementDay { get; set; }
        public bool ScoutingAllowed { get; set; }
        public bool Simmed { get; set; }
        public bool Trade { get; set; }

        /// <summary>
        /// Runs the day's events once its games are played: first the steps of the season's
        /// calendar (playoffs, lottery, draft, contracts, progression), then the AI's
        /// pre-season and main free-agency passes, a trade offer to the user's team in the trade
        /// period, the answers to contract offers and the mid-season coach firing. Each hook
        /// checks the date itself.
        /// </summary>
        internal void RunEvents()
        {
            LegacySportLeague league = SportLeague.Instance;
            if (PlayoffMatchup)
            {
                league.SetPlayoffs();
            }
            league.UpdatePlayoffs(this);
            if (Lottery && !league.LotteryDone)
            {
                league.Lottery(league.GetStanding(league.TeamList, Utils.StandingType.Lottery));
            }
            if (IsCoachContractExpiration())
            {
                league.ExpireCoachContracts();
            }
            if (Draft && !league.DraftDone)
            {
                league.SimDraft();
            }
            if (IsPreContractExtensionPeriod())
            {
                league.EndContracts();
            }
            if (ContractExtensionPeriod)
            {
                league.ContractAI.ContractExtension();
            }
            if (IsSetFreeAgents())
            {
                league.SetFreeAgents();
            }
            if (IsProgression())
            {
                league.Progression();
            }
            if (IsScoutContractExpiration())
            {
                league.ExpireScoutContracts();
            }
            OnPreSeasonTrade();
            OnPreSeasonFreeAgency();
            OnMainFreeAgencyPeriod();
            if (Trade)
            {
                OnTradeOfferSendToUserTeam();
            }
            if (IsContractAnsweringPeriod())
            {
                SportLeague.Instance.AnswerContractOffers();
            }
            if (IsSeasonCoachFiringPeriod())
            {
                SportLeague.Instance.MidSeasonCoachFiring();
            }
        }
    }
}
