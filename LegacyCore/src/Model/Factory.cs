/*
 * Declares the factory through which league code creates model objects, so that a sport-specific
 * subclass decides which concrete types are built. Athlete code reaches it as
 * SportLeague.Instance.Factory, for example to make dead-cap and minimum-ask contracts. Several
 * types have an overload that takes a content string next to one that takes the parts. The class
 * holds no fields, so its calls need no set order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LegacyCore.Controllers;
using LegacyCore.Interface;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    public abstract class Factory
    {
        /// <summary>
        /// The return type is the abstract Athlete, so the subclass decides which concrete athlete
        /// a content string becomes.
        /// </summary>
        public abstract Athlete Athlete(string content);
        public abstract LegacyCoach LegacyCoach();
        public abstract LegacyCoach LegacyCoach(int id, string firstName, string lastName, Country nationality, DateTime birthday, int height, int weight, Handed handed);
        public abstract LegacyCoach LegacyCoach(string content);
        public abstract LegacyConfig LegacyConfig();
        public abstract LegacyConfig LegacyConfig(LegacyConfig content);
        /// <summary>
        /// The shown callers pass a number of years as year, with one salary. Athlete.Buyout passes
        /// the team id, Contract.GetBuyoutLength() and GetBuyoutSalary(Age) to build the dead-cap
        /// contract. GetMinAsk passes the cheapest length it found, from 1 to the given length,
        /// with that length's asked salary.
        /// </summary>
        public abstract LegacyContract Contract(int teamId, int year, int salary);
        public abstract LegacyContract Contract(int teamId, int year, int[] salary);
        public abstract LegacyDay LegacyDay(int id);
        public abstract LegacyDraft LegacyDraft(List<LegacyPick> picks);
        public abstract LegacyFantasyDraft LegacyFantasyDraft(List<LegacyTeam> teams);
        public abstract LegacyGame Game();
        /// <summary>
        /// Default values of an abstract method come from the type the call is made through. A call
        /// through Factory that leaves out injury and saveData gets true and false, whatever
        /// defaults an override declares.
        /// </summary>
        public abstract LegacyGame Game(LegacyTeam higher, LegacyTeam away, bool playoffs, DateTime startDate, StatType statsType, bool injury = true, bool saveData = false);
        public abstract LegacyGame Game(string content);
        public abstract LegacyLeague LegacyLeague(int id, string name, string abbreviation);
        public abstract LegacyLeague LegacyLeague(string content);
        public abstract LegacyLineup Lineup(LegacyTeam team, bool set, bool contractRequired, bool salarycapRequired, bool discardInjured);
        public abstract LegacyManager Manager();
        public abstract LegacyPick LegacyPick(int year, int owner, int original, int round);
        public abstract LegacyPick LegacyPick(string content);
        public abstract LegacyPlayoffs LegacyPlayoffs();
        public abstract LegacyPlayoffs LegacyPlayoffs(List<LegacyTeam> teams, StandingType standingType, LeagueId league);
        public abstract LegacyRetired LegacyRetired(int id, string fn, string ln, int position, Country country);
        public abstract LegacyRookie LegacyRookie(string content);
        public abstract LegacyRookieFactory LegacyRookieFactory();
        public abstract LegacySaveGame LegacySaveGame(LegacyGame game);
        public abstract LegacyScout LegacyScout(int id, string firstname, string lastname, Country country, DateTime birthday, Motivation tier, bool greedy);
        public abstract LegacySerie Serie(LegacyTeam h, LegacyTeam l, bool f, DateTime start, int round);
        public abstract LegacyStats ManagerStats(StatType type, int teamId);
        public abstract LegacyStats PlayerStats(string content);
        public abstract LegacyStats TeamStats(LeagueId league, int team, StatType type, int season);
        /// <summary>
        /// As with Game, callers that go through Factory and omit the last three arguments get
        /// true, true and false.
        /// </summary>
        public abstract LegacyTeam LegacyTeam(LeagueId league, int affiliate, int id, string city, string shortCity, string name, List<Athlete> players, int conf, int div, string primary, string secondary, string complementary, Country location, bool contractRequired = true, bool salaryCapRequired = true, bool discardInjured = false);
        public abstract LegacyTournament LegacyTournament(string name, DateTime start, TournamentType type, List<string> conferenceNames, bool hasMedal, bool hasRelegation, bool askPermission);
        public abstract LegacyTeam LegacyTeam();
        public abstract LegacyTeam LegacyTeam(string content);
        public abstract LegacyStats PlayerStats(LeagueId league, int team, StatType type, int season, int playerId);
        public abstract LegacyTradeBlock LegacyTradeBlock(LegacyTeam team);
        public abstract LegacyTrophyManager TrophyManager();
    }
}
