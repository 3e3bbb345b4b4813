using System;
using System.Collections.Generic;
using System.Linq;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    public abstract partial class LegacySportLeague
    {
        /// <summary>
        /// Drafts ahead for which every team holds its own picks at the start of a career.
        /// </summary>
        private const int PICK_YEARS = 3;

        /// <summary>
        /// Scouts on each team's staff, and scouts left free, at the start of a career.
        /// </summary>
        private const int TEAM_SCOUTS = 2;
        private const int FREE_SCOUTS = 16;

        /// <summary>
        /// Builds a new career for the user team on the active roster: the teams given (in their
        /// order, with the divisions the user chose; the roster's teams with players when null)
        /// and their players, staff, prospects, lineups, picks, the calendar from September 1 of
        /// Year to the end of August, and the regular season's schedule.
        /// </summary>
        public void NewGame(int teamId, List<LegacyTeam> teams, LegacyConfig config, bool expansion = false, LegacyChallenge challenge = null)
        {
            // A career starts in the base year.
            Year = YEAR;
            GameConfig = config;
            Expansion = expansion;
            GameOver = false;
            DraftDone = false;
            LotteryDone = false;
            if (teams == null)
            {
                LoadTeams();
                // The expansion slot holds no players and is left out of a career.
                teams = TeamList.Where(x => x.Players.Count > 0).ToList();
            }
            TeamList = teams.ToList();
            ActiveTeamList = TeamList;
            MinorTeamList = GameConfig.MinorLeague ? MinorTeamList.ToList() : new List<LegacyTeam>();
            CoachList = new List<LegacyCoach>();
            ScoutList = new List<LegacyScout>();
            RookieList = new List<LegacyRookie>();
            PickList = new List<LegacyPick>();
            GameList = new List<LegacyGame>();
            InternationalTeams = new List<LegacyTeam>();
            Notifications = new List<LegacyAlert>();
            WatchList = new List<Athlete>();
            TradeHistory = new List<LegacyTradeHistory>();
            DraftItemList = new List<LegacyDraftItem>();
            ContractAnswer = new List<string[]>();
            SetPlayers();
            ChangeTeam(GetTeam(teamId));
            ActiveLeague = UserTeam.LeagueId;
            MinorUserTeam = GameConfig.MinorLeague ? UserTeam.GetAffiliate() : null;

            GenerateTeamCoaches();
            GenerateScouts();
            if (GameConfig.CustomPlayer)
            {
                RookieList.AddRange(CustomRookie);
            }
            // This year's class is drafted in June of Year + 1, next year's a year later.
            for (int year = Year; year <= Year + 1; year++)
            {
                GenerateRookies(RookieList.Where(x => x.DraftEligibility == year).ToList(), year);
            }
            foreach (LegacyTeam team in TeamList.Concat(MinorTeamList))
            {
                team.LineUp.BestLines(true, true, true);
                team.GenerateNumber(false);
                team.SetCaptancy();
                // The season's stats line of each player with his team.
                foreach (Athlete player in team.Players)
                {
                    player.AddStat(team.LeagueId, team.Id, StatType.Regular, Year);
                }
            }
            SetPicks();
            GenerateInternationalTeams();
            List<string> groups = new List<string> { "Group A", "Group B" };
            Tournaments = new List<LegacyTournament>
            {
                Factory.LegacyTournament("World Juniors", new DateTime(Year, 12, 26), TournamentType.WORLD_JUNIORS, groups, true, false, false),
                Factory.LegacyTournament("World Cup", new DateTime(Year + 1, 8, 1), TournamentType.WORLD_CUP, groups, true, false, false)
            };

            DayManager = new LegacyDayManager { DayList = GetDayList() };
            void startOn(LegacyDay day)
            {
                Today = day;
                DayManager.Today = day;
                DayManager.DayId = day.Id;
            }
            startOn(DayManager.DayList[0]);
            SeasonDayId = 0;
            SetSchedule(TeamList);
            SetSchedule(MinorTeamList);
            // No playoff tree until the regular season ends.
            MajorPlayoffs = Factory.LegacyPlayoffs();
            MajorPlayoffs.League = LeagueId.Major;
            MinorPlayoffs = Factory.LegacyPlayoffs();
            MinorPlayoffs.League = LeagueId.Minor;

            Manager = Factory.Manager();
            Manager.FirstName = GameConfig.ManagerName ?? "";
            Manager.LastName = "";
            Manager.TeamId = teamId;
            Manager.TeamStats.Add(Factory.ManagerStats(StatType.Regular, teamId));
            TrophyManager = null;
            LoadTrophies();
            Challenge = challenge;
            Challenge?.Load();
            if (expansion)
            {
                // The expansion career starts on June 20, before its expansion draft.
                SetJuneAsStartingDate(true);
                startOn(DayManager.DayList[0]);
            }
            // The staff hired while the league is built is not news.
            NewsList = new List<NewsItem>();
            // Trade values, needs and blocks are known from the first day.
            TradeAI.SetTradeBlocks();
        }

        /// <summary>
        /// A fictional name made of syllables that sound like the country's language. The
        /// syllables are drawn with Generator, so a seeded league repeats its names.
        /// </summary>
        public (string firstName, string lastName) GetNameFromCountry(Country country)
        {
            string[][] parts = NameParts.FirstOrDefault(x => x.Key.Contains(country)).Value ?? NameParts[0].Value;
            string pick(string[] syllables) => syllables[Generator.Next(0, syllables.Length)];
            string first = pick(parts[0]) + pick(parts[1]);
            string last = pick(parts[2]) + (Generator.Next(0, 3) == 0 ? pick(parts[1]) : "") + pick(parts[3]);
            return (char.ToUpper(first[0]) + first.Substring(1), char.ToUpper(last[0]) + last.Substring(1));
        }

        /// <summary>
        /// Per language: first-name starts, first-name ends, last-name starts, last-name ends. The
        /// first entry is used for countries not listed.
        /// </summary>
        private static readonly List<KeyValuePair<Country[], string[][]>> NameParts = new List<KeyValuePair<Country[], string[][]>>
        {
            new KeyValuePair<Country[], string[][]>(new[] { Country.USA, Country.Canada, Country.Australia, Country.Other },
                new[] { new[] { "Ja", "Mar", "Dev", "Ty", "Bran", "Kel", "Jo", "Ca", "Der", "Tre", "Mal", "Da", "Lu", "No", "Ro" },
                    new[] { "son", "den", "ron", "vin", "lan", "mar", "rick", "ell", "ley", "ton" },
                    new[] { "Har", "Whit", "Brook", "Dun", "Gar", "Sut", "Cald", "Ash", "Pem", "Win", "Hol", "Mor", "Stan", "Ful" },
                    new[] { "well", "ley", "worth", "by", "ford", "wick", "ton", "field", "more", "ridge", "son" } }),
            new KeyValuePair<Country[], string[][]>(new[] { Country.France, Country.Belgium, Country.Switzerland },
                new[] { new[] { "Ju", "Ma", "Lo", "Ba", "Clé", "Ro", "Thé", "Gi", "Fa", "Ni" },
                    new[] { "lien", "this", "ric", "stien", "ment", "main", "o", "bin", "ane" },
                    new[] { "Du", "Le", "Mar", "Bel", "Four", "Gar", "Ro", "Cha", "Lam" },
                    new[] { "mont", "rand", "val", "nier", "caud", "teau", "bert", "lin", "sard" } }),
            new KeyValuePair<Country[], string[][]>(new[] { Country.Spain, Country.Italy, Country.Brazil, Country.ARG, Country.Colombia },
                new[] { new[] { "Ma", "Lu", "Gia", "Ser", "Ra", "Fe", "Ro", "Da", "Pa", "Tia" },
                    new[] { "rio", "cas", "como", "gio", "nuel", "lipe", "berto", "niel", "blo", "go" },
                    new[] { "Fer", "Ros", "Bel", "Mar", "Gal", "Var", "Cas", "Oli", "San" },
                    new[] { "rini", "ardo", "lez", "tez", "vera", "teiro", "elli", "ano", "quez" } }),
            new KeyValuePair<Country[], string[][]>(new[] { Country.Serbia, Country.Croatia, Country.Russia, Country.Czechia, Country.Slovakia },
                new[] { new[] { "Bo", "Mi", "Ni", "Dra", "Ste", "Vla", "Ser", "Lu", "Iva", "Pe" },
                    new[] { "jan", "lan", "kola", "gan", "fan", "dimir", "gei", "ka", "tar" },
                    new[] { "Jo", "Pe", "Mar", "Kov", "Bog", "Vuk", "Sto", "Dra", "Ras" },
                    new[] { "vic", "ković", "danov", "anovic", "ev", "inov", "ić", "ski" } }),
            new KeyValuePair<Country[], string[][]>(new[] { Country.Germany, Country.Sweden, Country.Finland, Country.Denmark, Country.Norway },
                new[] { new[] { "Jo", "Lu", "Fi", "Ma", "Hen", "Ti", "Ni", "Bjo", "Ma", "Le" },
                    new[] { "nas", "kas", "lip", "rik", "mo", "ls", "rn", "ttis", "on" },
                    new[] { "Berg", "Lind", "Schwar", "Hol", "Kal", "Wal", "Stein", "Hau", "Brun" },
                    new[] { "mann", "ström", "er", "gren", "sen", "berg", "inen", "holm", "feld" } }),
            new KeyValuePair<Country[], string[][]>(new[] { Country.Lithuania, Country.Latvia },
                new[] { new[] { "Do", "Jo", "Ma", "Ri", "Ar", "Ed", "Min", "Lau" },
                    new[] { "nas", "vydas", "tas", "gimas", "vis", "das", "rius" },
                    new[] { "Kaz", "Jan", "Val", "Sab", "Mot", "Gai", "Dau" },
                    new[] { "auskas", "onis", "aitis", "iūnas", "elis", "evičius" } }),
            new KeyValuePair<Country[], string[][]>(new[] { Country.GRE },
                new[] { new[] { "Ni", "Gi", "Kos", "Di", "The", "Va", "Ste", "Ale" },
                    new[] { "kos", "orgos", "tas", "mitris", "o", "silis", "fanos", "xis" },
                    new[] { "Papa", "Kara", "Anto", "Geor", "Vla", "Dou", "Cala" },
                    new[] { "dakis", "poulos", "nidis", "giou", "sis", "tsis", "thas" } }),
        };

        /// <summary>
        /// The roster's players as the configuration wants them: edited players in place of the
        /// originals, created players added, generated names. A player of a club that is not in
        /// the league becomes a free agent. Each team gets its players.
        /// </summary>
        private void SetPlayers()
        {
            PlayerList = ActiveRoster.GetLines(LegacyRoster.PLAYERS).Select(x => Factory.Athlete(x)).ToList();
            if (GameConfig.EditedPlayers)
            {
                PlayerList = PlayerList.Select(x => EditedPlayer.FirstOrDefault(y => y.Id == x.Id) ?? x).ToList();
            }
            if (GameConfig.CustomPlayer)
            {
                PlayerList.AddRange(CustomPlayer.Where(x => x.Custom));
            }
            List<int> clubs = TeamList.Concat(MinorTeamList).Select(x => x.Id).ToList();
            foreach (Athlete player in PlayerList)
            {
                if (GameConfig.GeneratedNames)
                {
                    (player.FirstName, player.LastName) = GetNameFromCountry(player.Nationality);
                }
                if (!clubs.Contains(player.TeamId) && player.TeamId < UNSIGNED_RFA_TEAM_ID)
                {
                    player.TeamId = UFA_TEAM_ID;
                    player.Contract = null;
                    player.ContractStatus = ContractStatus.FreeAgent;
                }
            }
            foreach (LegacyTeam team in TeamList.Concat(MinorTeamList))
            {
                team.Players = PlayerList.Where(x => x.TeamId == team.Id).ToList();
            }
        }

        /// <summary>
        /// Each team hires TEAM_SCOUTS scouts, one from home and the others from abroad, at their
        /// asking terms; FREE_SCOUTS more are left free for hire.
        /// </summary>
        private void GenerateScouts()
        {
            Motivation[] tiers = { Motivation.DoesNotMeetExpectations, Motivation.MeetsExpectations, Motivation.ExceedsExpectations, Motivation.Champions };
            List<Country> home = GetMainScoutGenerationCountries();
            List<Country> abroad = GetSecondaryScoutGenerationCountries();
            LegacyScout newScout(bool fromHome)
            {
                Country country = fromHome ? home[0] : abroad[Generator.Next(0, abroad.Count)];
                (string firstName, string lastName) = GetNameFromCountry(country);
                DateTime birthday = new DateTime(Year - Generator.Next(30, 66), Generator.Next(1, 13), Generator.Next(1, 29));
                LegacyScout scout = Factory.LegacyScout(GetId(), firstName, lastName, country, birthday, tiers[Generator.Next(0, tiers.Length)], Generator.Next(0, 4) == 0);
                ScoutList.Add(scout);
                return scout;
            }
            foreach (LegacyTeam team in TeamList)
            {
                for (int i = 0; i < TEAM_SCOUTS; i++)
                {
                    LegacyScout scout = newScout(i == 0);
                    scout.TeamId = team.Id;
                    scout.Employed = true;
                    scout.Salary = scout.GetAskingSalary();
                    scout.Lenght = scout.GetAskingLenght();
                    team.ScoutList.Add(scout);
                }
            }
            for (int i = 0; i < FREE_SCOUTS; i++)
            {
                newScout(Generator.Next(0, 2) == 0);
            }
        }

        /// <summary>
        /// The roster's picks, with the edited ones in their place; picks of clubs that are not in
        /// the league are dropped, and every team gets each pick it lacks of every round for the
        /// next PICK_YEARS drafts.
        /// </summary>
        private void SetPicks()
        {
            PickList = GetRosterPicks().Where(x => GetTeam(x.Original) != null && x.Year > Year).ToList();
            foreach (LegacyPick pick in PickList.Where(x => GetTeam(x.Owner) == null))
            {
                pick.Owner = pick.Original;
            }
            for (int year = Year + 1; year <= Year + PICK_YEARS; year++)
            {
                for (int round = 1; round <= GameConfig.DraftRound; round++)
                {
                    foreach (LegacyTeam team in TeamList)
                    {
                        if (!PickList.Any(x => x.Year == year && x.Round == round && x.Original == team.Id))
                        {
                            // The new pick's id follows PickList, so it joins the list at once.
                            PickList.Add(Factory.LegacyPick(year, team.Id, team.Id, round));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// One day per date from the first day of YearStartingMonth in Year to the day before it a
        /// year later, with ids from 0.
        /// </summary>
        private List<LegacyDay> GetDayList()
        {
            DateTime start = new DateTime(Year, YearStartingMonth, 1);
            int count = (start.AddYears(1) - start).Days;
            return Enumerable.Range(0, count).Select(x => Factory.LegacyDay(x)).ToList();
        }

        /// <summary>
        /// GamePerSeason games for each team, within GetSeasonDayLength() days from
        /// GetSeasonStartDay(). The pairings come from round robins (the circle method, a bye when
        /// the count is odd) in a new random team order each cycle, hosts as SetHosts gives them;
        /// each game goes on the first day from its even share of the season on which neither
        /// team plays.
        /// </summary>
        private void SetSchedule(List<LegacyTeam> teams)
        {
            if (teams.Count < 2)
            {
                return;
            }
            List<(LegacyTeam home, LegacyTeam away)> pairs = new List<(LegacyTeam, LegacyTeam)>();
            Dictionary<LegacyTeam, int> games = teams.ToDictionary(x => x, x => 0);
            void add(LegacyTeam one, LegacyTeam two)
            {
                pairs.Add((one, two));
                games[one]++;
                games[two]++;
            }
            while (teams.Any(x => games[x] < GamePerSeason))
            {
                List<LegacyTeam> order = teams.OrderBy(x => Generator.Next()).ToList();
                if (order.Count % 2 == 1)
                {
                    order.Add(null);
                }
                int added = 0;
                for (int round = 0; round < order.Count - 1; round++)
                {
                    for (int i = 0; i < order.Count / 2; i++)
                    {
                        LegacyTeam one = order[i];
                        LegacyTeam two = order[order.Count - 1 - i];
                        if (one != null && two != null && games[one] < GamePerSeason && games[two] < GamePerSeason)
                        {
                            add(one, two);
                            added++;
                        }
                    }
                    // The circle method: the first team stays, the others turn one place.
                    order.Insert(1, order[order.Count - 1]);
                    order.RemoveAt(order.Count - 1);
                }
                if (added == 0)
                {
                    List<LegacyTeam> lacking = teams.Where(x => games[x] < GamePerSeason).ToList();
                    // The teams still short of games only meet teams that are full: they meet
                    // each other instead (a lone one can't be matched without passing the count).
                    if (lacking.Count < 2)
                    {
                        break;
                    }
                    add(lacking[0], lacking[1]);
                }
            }

            SetHosts(pairs);

            DateTime start = GetSeasonStartDay();
            int days = GetSeasonDayLength();
            HashSet<(LegacyTeam, int)> busy = new HashSet<(LegacyTeam, int)>();
            bool free(LegacyTeam one, LegacyTeam two, int day) => !busy.Contains((one, day)) && !busy.Contains((two, day));
            for (int k = 0; k < pairs.Count; k++)
            {
                (LegacyTeam home, LegacyTeam away) = pairs[k];
                int share = (int)((long)k * days / pairs.Count);
                int day = Enumerable.Range(share, days - share).Concat(Enumerable.Range(0, share).Reverse()).First(x => free(home, away, x));
                busy.Add((home, day));
                busy.Add((away, day));
                GameList.Add(Factory.Game(home, away, false, start.AddDays(day), StatType.Regular));
            }
        }

        /// <summary>
        /// Makes each team host as many of its games as it visits (one more or less when its count
        /// is odd): the games are walked as trails from team to team, and each game is hosted by
        /// the team the trail leaves from. A trail that can't go on returns to its first team,
        /// which with even counts is where it stands.
        /// </summary>
        private static void SetHosts(List<(LegacyTeam home, LegacyTeam away)> pairs)
        {
            Dictionary<LegacyTeam, Queue<int>> games = pairs.SelectMany(x => new[] { x.home, x.away }).Distinct().ToDictionary(x => x, x => new Queue<int>());
            for (int k = 0; k < pairs.Count; k++)
            {
                games[pairs[k].home].Enqueue(k);
                games[pairs[k].away].Enqueue(k);
            }
            bool[] hosted = new bool[pairs.Count];
            foreach (LegacyTeam first in games.Keys)
            {
                LegacyTeam at = first;
                while (true)
                {
                    Queue<int> left = games[at];
                    while (left.Count > 0 && hosted[left.Peek()])
                    {
                        left.Dequeue();
                    }
                    if (left.Count == 0)
                    {
                        if (at == first)
                        {
                            break;
                        }
                        at = first;
                        continue;
                    }
                    int k = left.Dequeue();
                    hosted[k] = true;
                    LegacyTeam other = pairs[k].home == at ? pairs[k].away : pairs[k].home;
                    pairs[k] = (at, other);
                    at = other;
                }
            }
        }
    }
}
