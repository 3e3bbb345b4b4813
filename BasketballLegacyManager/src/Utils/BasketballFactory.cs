/*
 * Supplies the basketball model classes to core code that asks the abstract Factory for its types.
 * Each override builds the matching concrete class and mostly passes its arguments straight
 * through. Many types have an overload that rebuilds an object from a content string and another
 * that builds it from values. A few overrides add behaviour of their own: the Contract overloads
 * reorder arguments, and ManagerStats fills in the league and season itself.
 */
using System;
using System.Collections.Generic;
using BasketballLegacyManager.Model;
using LegacyCore.Controllers;
using LegacyCore.Model;
using LegacyCore.Utils;

namespace BasketballLegacyManager.Utils
{
    public class BasketballFactory : Factory
    {
        public override Athlete Athlete(string content)
        {
            return new Player(content);
        }

        /// <summary>
        /// The parameters arrive as (teamId, year, salary), but Contract's constructor takes salary
        /// before year. The call swaps them, so keep that order if either signature changes.
        /// </summary>
        public override LegacyContract Contract(int teamId, int year, int salary)
        {
            return new Contract(teamId, salary, year);
        }

        /// <summary>
        /// The same swap applies to the per-year salary array.
        /// </summary>
        public override LegacyContract Contract(int teamId, int year, int[] salary)
        {
            return new Contract(teamId, salary, year);
        }

        /// <summary>
        /// The injury and saveData flags are forwarded unchanged, so callers that omit them get
        /// injuries on and no saved data.
        /// </summary>
        public override LegacyGame Game(LegacyTeam higher, LegacyTeam away, bool playoffs, DateTime startDate, StatType statsType, bool injury = true, bool saveData = false)
        {
            return new Game(higher, away, playoffs, startDate, statsType, injury, saveData);
        }

        /// <summary>
        /// Rebuilds a game from its content string rather than from teams.
        /// </summary>
        public override LegacyGame Game(string content)
        {
            return new Game(content);
        }

        public override LegacyGame Game()
        {
            return new Game();
        }

        public override LegacyManager Manager()
        {
            return new Manager();
        }

        public override LegacyCoach LegacyCoach(string content)
        {
            return new Coach(content);
        }

        public override LegacyCoach LegacyCoach()
        {
            return new Coach();
        }

        public override LegacyCoach LegacyCoach(int id, string firstName, string lastName, Country nationality, DateTime birthday, int height, int weight, Handed handed)
        {
            return new Coach(id, firstName, lastName, nationality, birthday, height, weight, handed);
        }

        /// <summary>
        /// Builds a new Config from the config passed in.
        /// </summary>
        public override LegacyConfig LegacyConfig(LegacyConfig content)
        {
            return new Config(content);
        }

        public override LegacyDay LegacyDay(int id)
        {
            return new Day(id);
        }

        public override LegacyTeam LegacyTeam()
        {
            return new Team();
        }

        /// <summary>
        /// The pick list is handed to Draft as given.
        /// </summary>
        public override LegacyDraft LegacyDraft(List<LegacyPick> picks)
        {
            return new Draft(picks);
        }

        public override LegacyLeague LegacyLeague(int id, string name, string abbreviation)
        {
            return new BasketballLeague(id, name, abbreviation);
        }

        public override LegacyLeague LegacyLeague(string content)
        {
            return new BasketballLeague(content);
        }

        public override LegacyPlayoffs LegacyPlayoffs()
        {
            return new Playoffs();
        }

        /// <summary>
        /// Passes the teams, standing type and league for the Playoffs constructor to use.
        /// </summary>
        public override LegacyPlayoffs LegacyPlayoffs(List<LegacyTeam> teams, StandingType standingType, LeagueId league)
        {
            return new Playoffs(teams, standingType, league);
        }

        public override LegacyRookie LegacyRookie(string content)
        {
            return new Rookie(content);
        }

        public override LegacyPick LegacyPick(string content)
        {
            return new Pick(content);
        }

        public override LegacySaveGame LegacySaveGame(LegacyGame game)
        {
            return new SaveGame(game);
        }

        public override LegacyScout LegacyScout(int id, string firstname, string lastname, Country country, DateTime birthday, Motivation tier, bool greedy)
        {
            return new Scout(id, firstname, lastname, country, birthday, tier, greedy);
        }

        public override LegacyTeam LegacyTeam(string content)
        {
            return new Team(content);
        }

        /// <summary>
        /// Every argument is forwarded in the same order, including the three optional flags and
        /// their defaults.
        /// </summary>
        public override LegacyTeam LegacyTeam(LeagueId league, int affiliate, int id, string city, string shortCity, string name, List<Athlete> players, int conf, int div, string primary, string secondary, string complementary, Country location, bool contractRequired = true, bool salaryCapRequired = true, bool discardInjured = false)
        {
            return new Team(league, affiliate,id, city, shortCity, name, players, conf, div, primary, secondary, complementary, location, contractRequired, salaryCapRequired, discardInjured);
        }

        public override LegacyTournament LegacyTournament(string name, DateTime start, TournamentType type, List<string> conferenceNames, bool hasMedal, bool hasRelegation, bool askPermission)
        {
            return new Tournament(name, start, type, conferenceNames, hasMedal, hasRelegation, askPermission);
        }

        public override LegacyTradeBlock LegacyTradeBlock(LegacyTeam team)
        {
            return new TradeBlock(team);
        }

        public override LegacyLineup Lineup(LegacyTeam team, bool set, bool contractRequired, bool salarycapRequired, bool discardInjured)
        {
            return new Lineup(team, set, contractRequired, salarycapRequired, discardInjured);
        }

        /// <summary>
        /// Manager stats always use the Prime league. The season is read from
        /// SportLeague.Instance.Year at call time, so the result depends on when this is called.
        /// </summary>
        public override LegacyStats ManagerStats(StatType type, int teamId)
        {
            return new TeamStats(LeagueId.Prime, teamId, type, SportLeague.Instance.Year);
        }

        public override LegacyStats PlayerStats(LeagueId league, int team, StatType type, int season, int playerId)
        {
            return new PlayerStats(league, team, type, season, playerId);
        }

        public override LegacyStats PlayerStats(string content)
        {
            return new PlayerStats(content);
        }

        /// <summary>
        /// The two teams, the flag, the start date and the round are forwarded in the same order to
        /// Serie.
        /// </summary>
        public override LegacySerie Serie(LegacyTeam h, LegacyTeam l, bool f, DateTime start, int round)
        {
            return new Serie(h, l, f, start, round);
        }

        public override LegacyStats TeamStats(LeagueId league, int team, StatType type, int season)
        {
            return new TeamStats(league, team, type, season);
        }

        public override LegacyTrophyManager TrophyManager()
        {
            // The type name is written with its namespace because this class also has a method
            // called TrophyManager.
            return new BasketballLegacyManager.Model.TrophyManager();
        }

        public override LegacyFantasyDraft LegacyFantasyDraft(List<LegacyTeam> teams)
        {
            return new FantasyDraft(teams);
        }

        /// <summary>
        /// This returns a plain LegacyConfig; only the copying overload produces a Config.
        /// </summary>
        public override LegacyConfig LegacyConfig()
        {
            return new LegacyConfig();
        }

        public override LegacyRookieFactory LegacyRookieFactory()
        {
            return new RookieFactory();
        }

        /// <summary>
        /// The position is passed as an int, not as the Position enum.
        /// </summary>
        public override LegacyRetired LegacyRetired(int id, string fn, string ln, int position, Country country)
        {
            return new Retired(id, fn, ln, position, country);
        }

        /// <summary>
        /// Builds a pick from its year, owning team, original team and round, not from a content
        /// string.
        /// </summary>
        public override LegacyPick LegacyPick(int year, int owner, int original, int round)
        {
            return new Pick(year, owner, original, round);
        }
    }
}
