using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BasketballLegacyManager.Model;
using BasketballLegacyManager.Utils;
using LegacyCore.Interface;
using LegacyCore.Model;
using LegacyCore.Utils;

namespace BLM21Tests
{
    /// <summary>
    /// The file root of a test league: a new temporary folder.
    /// </summary>
    internal sealed class TestFileLoader : IFileLoader
    {
        private readonly string root = Directory.CreateTempSubdirectory("blm21-").FullName;

        public void Delete(string path) => File.Delete(path);
        public string LoadCustomPick() => System.IO.Path.Combine(root, "Roster", "picks.txt");
        public string LoadCustomPlayer() => System.IO.Path.Combine(root, "Roster", "players.txt");
        public Stream LoadOriginalPicks() => Stream.Null;
        public Stream LoadOriginalRookies() => Stream.Null;
        public string Path() => root;
    }

    /// <summary>
    /// Builds a league the way the app does (new League with a file loader) and fills it with
    /// teams made here.
    /// </summary>
    internal static class LeagueFixture
    {
        /// <summary>
        /// Guards SportLeague.Instance, which every league replaces.
        /// </summary>
        public static readonly object Lock = new object();

        private static int nextId = 1;

        public static League NewLeague()
        {
            League league = new League(new TestFileLoader());
            league.GameConfig = new Config();
            // Day 60 of the year is at the end of October, in the regular season.
            league.Today = new Day(60);
            return league;
        }

        public static Player NewPlayer(int teamId, Position position, int salary, int overall = 75, int age = 27)
        {
            int id = nextId++;
            Player player = new Player(id, "First" + id, "Last" + id, Country.USA, new DateTime(SportLeague.Instance.Year - age, 1, 1), 200, 100,
                Handed.Right, Potential.ThreeStar, Motivation.Normal, new Contract(teamId, salary, 2), (2015, 1, 10, teamId, 0), 1, 10, Motivation.Normal,
                position, PlayerType.SHT, overall, overall);
            player.TeamId = teamId;
            return player;
        }

        /// <summary>
        /// A team of thirteen under contract, its lineup set: three guards and small forwards of
        /// each kind, two power forwards and two centers.
        /// </summary>
        public static Team NewTeam(League league, int id, int salary = 5000000)
        {
            Position[] positions = { Position.PG, Position.PG, Position.PG, Position.SG, Position.SG, Position.SG, Position.SF, Position.SF, Position.SF, Position.PF, Position.PF, Position.C, Position.C };
            List<Athlete> players = positions.Select(x => (Athlete)NewPlayer(id, x, salary)).ToList();
            Team team = new Team(LeagueId.Major, -1, id, "City" + id, "C" + id, "Team" + id, players, 0, 0, "#ffffff", "#000000", "#ff0000", Country.USA);
            league.PlayerList.AddRange(players);
            league.TeamList.Add(team);
            team.LineUp.BestLines(true, true, false);
            return team;
        }
    }
}
