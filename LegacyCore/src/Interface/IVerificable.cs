/*
 * Gathers rule checks on league moves: call-ups, coach and scout hires, contract offers, expansion
 * draft choices, roster moves and trades. Most checks return a Response. The trade checks pair it
 * with an extra object, and the Help methods give guidance for roster moves and trades. The bool
 * members test counts, contract limits and salary cap figures.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LegacyCore.Controllers;
using LegacyCore.Model;
using LegacyCore.Utils;

namespace LegacyCore.Interface
{
    public interface IVerificable
    {
        Response CanBeCallUp(Athlete athlete);
        Response CheckCoaches(LegacyCoach coach, LegacyTeam team);
        Response CheckContractOffer(Athlete athlete, LegacyTeam team);
        Response CheckExpansionDraft(Athlete[] selected, Athlete athlete);
        Response CheckRosterMove(List<Athlete> up, List<Athlete> down, LegacyTeam team);
        Response CheckScout(LegacyScout scout, LegacyTeam team);
        (Response, object) CheckTrade(LegacyTradeOffer offer);
        (Response, object) CheckTrade(List<Athlete> playersOne, List<Athlete> playersTwo, List<LegacyPick> pickOne, List<LegacyPick> pickTwo, LegacyTeam teamOne, LegacyTeam teamTwo, List<float> retentionOne = null, List<float> retentionTwo = null);
        Help HelpRosterMove(List<Athlete> up, List<Athlete> down);
        Help HelpTrade(List<Athlete> playersOne, List<Athlete> playersTwo, List<LegacyPick> pickOne, List<LegacyPick> pickTwo);
        bool MaxContract(LegacyTeam team, int add);
        /// <summary>
        /// The same contract-limit test, taking a projected contract count instead of a team.
        /// </summary>
        bool MaxContract(int projectedContracts, int add);
        bool MinContract(LegacyTeam team, int add);
        bool IsSalaryCapUnderLimit(int salaryCap);
        bool IsUnderMinAllowedForPosition(int position, int count);
        bool IsOverMaxAllowedPlayers(int count);
        bool IsGameSalaryCapCompliant(LegacyTeam team);
        Response CheckContractOfferIsSalaryCapCompliant(Athlete athlete, LegacyTeam team, LegacyContract contract);
        Response CheckContractOfferIsSalaryCapCompliant(Athlete athlete, LegacyTeam team, LegacyContract contract, int? projectedCapSpace);
        Response CheckContractOfferIsTeamValid(Athlete athlete, LegacyTeam team, LegacyContract contract);
        /// <summary>
        /// This overload also takes a projected contract count and a nullable projected cap space.
        /// </summary>
        Response CheckContractOfferIsTeamValid(Athlete athlete, LegacyTeam team, LegacyContract contract, int projectedContracts, int? projectedCapSpace);
        /// <summary>
        /// Works from plain int figures for cap space and incoming and outgoing salary, with no
        /// team or players.
        /// </summary>
        bool IsTradeSalaryCompliant(int capSpace, int incomingSalary, int outgoingSalary);
    }
}
