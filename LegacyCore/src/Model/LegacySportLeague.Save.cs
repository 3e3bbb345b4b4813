/*
 * Writes a career to its save file and reads it back. Save, SaveChallenge and AutoSave choose the
 * file and call its Save with a new LegacySaveUtil; GetSaveLines builds the lines. LoadSave clears
 * the league, keeps the roster's data, and hands the lines to ReadSave, which dispatches on each
 * record's tag. Record order matters: a record applies to the athlete, coach, scout, game, series,
 * playoffs or alert read most recently, and ids are resolved against objects read earlier. Lineups
 * are set last, once every team has its players.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    /// <summary>
    /// Saving a career and loading it back. A save file holds one record a line, its fields
    /// joined by SEPARATOR and its tag first. An object is written as its load string (the count
    /// of its fields first), then as "Name=value" fields what the load string doesn't carry
    /// (LegacySaveUtil.GetState); the objects and lists it holds follow as records of their own,
    /// keyed by its id. The first line is the header the save list reads: tag, version, user team
    /// id, year, team name.
    /// </summary>
    public abstract partial class LegacySportLeague
    {
        /// <summary>
        /// ReadSave checks only this first field of the first line and rejects any file where it
        /// differs.
        /// </summary>
        public const string SAVE_HEADER = "HLM";
        private const int SAVE_VERSION = 1;

        /// <summary>
        /// The league's own values that a career changes, saved by name.
        /// </summary>
        private static readonly string[] SavedLeagueValues = { "Year", "YEAR", "SeasonDayId", "SeasonDays", "USERTEAM", "ActiveLeague", "DraftDone",
            "LotteryDone", "GameOver", "Expansion", "ShortenedSeason", "SoftSalaryCap", "HardSalaryCap", "BASE_CAP_SOFT", "MaxSalary", "MinSalary" };

        /// <summary>
        /// Saves the career into its save file; the first save of a career makes a folder named
        /// after the user's team. A challenge is saved as a challenge. False when the file could
        /// not be written.
        /// </summary>
        public bool Save()
        {
            // A challenge career goes through SaveChallenge so that challenge progression is
            // written too.
            if (Challenge != null)
            {
                return SaveChallenge(Challenge, SaveFile, false);
            }
            try
            {
                // The first save creates the file from the user team's city name; later saves
                // reuse that file.
                SaveFile = SaveFile ?? LegacySaveFile.Create(UserTeam.CityName);
                SaveFile.Save(new LegacySaveUtil(), false);
                return true;
            }
            catch (Exception)
            {
                // Any exception while writing is turned into false, so the caller sees no error.
                return false;
            }
        }

        /// <summary>
        /// Saves the challenge's career into its save file (the autosave with auto) and the
        /// progression of every challenge. False when the files could not be written.
        /// </summary>
        public bool SaveChallenge(LegacyChallenge challenge, LegacySaveFile saveFile, bool auto)
        {
            try
            {
                // When no file is given, a new one is made for the challenge and kept as the
                // career's file.
                SaveFile = saveFile ?? new LegacySaveFile(challenge);
                SaveFile.Save(new LegacySaveUtil(), auto);
                // Progression is written after the career, so a failed career write also skips the
                // progression.
                LegacySaveUtil.SaveChallengeProgression();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Run once a day is simulated: with GameConfig.AutoSave, the career is written into its
        /// autosave on the first day of every AutoSaveFrequency-th month of the league year
        /// (frequency 4: September, January and May).
        /// </summary>
        public void AutoSave()
        {
            // The method returns when autosave is off or GameConfig is null (the ?. yields null,
            // which is not true), when there is no day, when it is not the 1st of the month, or
            // when there is no user team.
            if (GameConfig?.AutoSave != true || Today == null || Today.Date.Day != 1 || UserTeam == null)
            {
                return;
            }
            // This counts months since the league year began, from 0 to 11. With YearStartingMonth
            // 9, January gives (1 - 9 + 12) % 12 = 4 and September gives 0.
            int month = (Today.Date.Month - YearStartingMonth + 12) % 12;
            // Math.Max treats a frequency of 0 or less as 1 (every month) and avoids a division by
            // zero. With frequency 3, months 0, 3, 6 and 9 save: September, December, March and
            // June.
            if (month % Math.Max(1, GameConfig.AutoSaveFrequency) != 0)
            {
                return;
            }
            if (Challenge != null)
            {
                // SaveChallenge reports failure through its return value, which is ignored here as
                // in the non-challenge case.
                SaveChallenge(Challenge, SaveFile, true);
                return;
            }
            try
            {
                SaveFile = SaveFile ?? LegacySaveFile.Create(UserTeam.CityName);
                // true writes the autosave instead of the regular save.
                SaveFile.Save(new LegacySaveUtil(), true);
            }
            catch (Exception)
            {
                // A failed autosave leaves the previous one; the simulation goes on.
            }
        }

        #region Writing

        /// <summary>
        /// The career as the lines of a save file.
        /// </summary>
        internal List<string> GetSaveLines()
        {
            List<string> lines = new List<string>();
            // Each argument becomes a field through its ToString. Arguments that are already
            // joined strings (state, body, the LEAGUE values) spread into several fields, so a
            // record's field count varies.
            void add(params object[] fields) => lines.Add(string.Join(SEPARATOR, fields));
            string state(object o) => string.Join(SEPARATOR, LegacySaveUtil.GetState(o));
            // The body is the load string's field count, then the load string, then the state. A
            // load string of three fields gives 3, those three fields, then the state fields.
            // ReadSave's content(i) and after(i) split the body back apart using that count.
            string body(string content, object o) => content.Split(new[] { SEPARATOR }, StringSplitOptions.None).Length + SEPARATOR + content + SEPARATOR + state(o);
            // The list becomes a single field, which ReadSave's ids(i) decodes with the same type.
            string ids(IEnumerable<int> list) => LegacySaveUtil.Encode(list.ToList(), typeof(List<int>));
            // The value is "full name, assembly name" so that CreateObject can find the runtime
            // type, including subclasses, through Type.GetType.
            string typeName(object o) => o.GetType().FullName + ", " + o.GetType().Assembly.GetName().Name;
            // Awards are written as positions in this list. IndexOf gives -1 for a trophy that is
            // not in it, and the reader's awards() drops that.
            List<LegacyTrophy> trophies = TrophyManager?.Trophies ?? new List<LegacyTrophy>();
            void contract(string role, int owner, object key, LegacyContract c)
            {
                // Null contracts are not written, so on load the field stays as the object's
                // factory left it.
                if (c != null)
                {
                    // Fields 1 to 3 are role, owner and key (an offer's index or an offer sheet's
                    // id); the state starts at field 4.
                    add("K", role, owner, key, state(c));
                }
            }
            void stats(string role, int owner, IEnumerable<LegacyStats> list)
            {
                // Null stats entries are skipped.
                foreach (LegacyStats s in list.Where(x => x != null))
                {
                    add("ST", role, owner, typeName(s), state(s));
                }
            }
            void person(string role, Person p, IEnumerable<LegacyTrophy> awards)
            {
                foreach (History h in p.History)
                {
                    // The entry's date is not written; the reader gives each entry
                    // DateTime.MinValue.
                    add("HI", role, p.Id, h.Transaction, LegacySaveUtil.Escape(h.Print));
                }
                // This record is written even for an empty award list; scouts get one too.
                add("AW", role, p.Id, ids(awards.Select(x => trophies.IndexOf(x))));
            }

            add(SAVE_HEADER, SAVE_VERSION, UserTeam.Id, Year, LegacySaveUtil.Escape(UserTeam.CityName));
            // This must be the second line, because ReadSave reads lines[1] again at the end for
            // Today, ActiveTeam, MinorUserTeam and ActiveTeamList. Every name in SavedLeagueValues
            // must be a public property of the runtime type, or GetProperty gives null.
            // ActiveTeamList is compared by reference: "N" only when it is the minor list object
            // itself.
            add("LEAGUE", string.Join(SEPARATOR, SavedLeagueValues.Select(x => x + "=" + LegacySaveUtil.Encode(GetType().GetProperty(x).GetValue(this), GetType().GetProperty(x).PropertyType))),
                "Today=" + Today.Id, "ActiveTeam=" + (ActiveTeam ?? UserTeam).Id, "MinorUserTeam=" + (MinorUserTeam?.Id.ToString() ?? ""),
                "ActiveTeamList=" + (ActiveTeamList == MinorTeamList ? "N" : "M"));
            add("CONFIG", state(GameConfig));
            foreach (LegacyLeague league in Leagues)
            {
                // Each league precedes its divisions, because the reader adds a division to the
                // already-read league with the same LeagueId.
                add("LG", body(league.ToString(), league));
                league.Divisions.ForEach(x => add("DV", body(x.ToString(), x)));
            }
            foreach ((string list, LegacyTeam team) in TeamList.Select(x => ("M", x)).Concat(MinorTeamList.Select(x => ("N", x))).Concat(InternationalTeams.Select(x => ("I", x))))
            {
                add("TE", list, body(team.GetLoadString(), team));
            }
            foreach (LegacyScout scout in ScoutList)
            {
                // A scout has no load string; the reader builds it from the Id, name, nationality
                // and birthday fields of this state.
                add("SC", state(scout));
                person("S", scout, new LegacyTrophy[0]);
            }

            // An object can sit in several lists. The first time it is met it is written in full;
            // after that a CR or AR record with only its id is written, so the reader adds the
            // same instance to each list.
            HashSet<object> written = new HashSet<object>();
            foreach ((string list, LegacyCoach coach) in CoachList.Select(x => ("C", x)).Concat(RetiredCoaches.Select(x => ("R", x)))
                .Concat(ReorientingCoaches.Select(x => ("O", x))).Concat(CustomsCoaches.Select(x => ("U", x))))
            {
                if (!written.Add(coach))
                {
                    add("CR", list, coach.Id);
                    continue;
                }
                // This record's contract, stats, history and awards follow it, and the reader
                // applies them to the coach just read.
                add("CO", list, body(coach.GetLoadString(), coach));
                contract("C", coach.Id, "", coach.Contract);
                stats("C", coach.Id, coach.Stats);
                person("C", coach, coach.Awards);
            }
            foreach ((string list, Athlete athlete) in PlayerList.Select(x => ("P", x)).Concat(RookieList.Select(x => ("R", (Athlete)x)))
                .Concat(GeneratedRookieList.Select(x => ("G", (Athlete)x))).Concat(Retired.Select(x => ("X", x))))
            {
                if (!written.Add(athlete))
                {
                    add("AR", list, athlete.Id);
                    continue;
                }
                // "R" makes the reader build a LegacyRookie, which AddAthlete requires for lists R
                // and G.
                add("AT", list, athlete is LegacyRookie ? "R" : "A", body(athlete.GetLoadString(), athlete));
                contract("A", athlete.Id, "", athlete.Contract);
                // The extension must follow the main contract, because the reader attaches it to
                // athlete.Contract.
                contract("AE", athlete.Id, "", athlete.Contract?.Extension);
                contract("AA", athlete.Id, "", athlete.AskingContract);
                for (int i = 0; i < athlete.Offers.Count; i++)
                {
                    // Offers are re-added in index order.
                    contract("AO", athlete.Id, i, athlete.Offers[i]);
                }
                stats("A", athlete.Id, athlete.CareerStats);
                athlete.Injuries.ForEach(x => add("IJ", athlete.Id, state(x)));
                person("A", athlete, athlete.Trophy);
            }

            foreach (LegacyTeam team in TeamList.Concat(MinorTeamList).Concat(InternationalTeams))
            {
                // This must follow every athlete, coach and scout, whose ids the reader resolves
                // here. An empty coach slot is written as int.MinValue, which matches no coach and
                // is read back as null.
                add("TD", team.Id, ids(team.Players.Select(x => x.Id)), ids(team.Coaches.Select(x => x?.Id ?? int.MinValue)), ids(team.ScoutList.Select(x => x.Id)));
                // When the team's Stats is null, stats() writes nothing for it.
                stats("T", team.Id, new[] { team.Stats });
                stats("TL", team.Id, team.StatsList);
                add("AW", "T", team.Id, ids(team.TrophyList.Select(x => trophies.IndexOf(x))));
                // The reader keeps this state until every team has its players.
                add("LU", team.Id, state(team.LineUp));
                add("TB", team.Id, ids(team.TradeBlock.OnTheBlock.Select(x => x.Id)), ids(team.TradeBlock.Untradeable.Select(x => x.Id)));
                // Only the number's own text is written; the reader finds the team from the
                // number's TeamId.
                team.RetiredNumbers.ForEach(x => add("RN", x.ToString()));
                for (int i = 0; i < team.DeadCapSpace.Count; i++)
                {
                    // Dead-cap contracts are keyed by position and offer sheets by their id.
                    contract("TD", team.Id, i, team.DeadCapSpace[i]);
                }
                team.OfferSheetList.ForEach(x => contract("TO", team.Id, x.id, x.contract));
                if (team.Jersey != null)
                {
                    add("JE", team.Id, team.Jersey.Save());
                }
            }

            // Picks follow the teams.
            PickList.ForEach(x => add("PK", body(x.GetLoadString(), x)));
            for (int i = 0; i < trophies.Count; i++)
            {
                // The reader applies each state to TrophyManager.Trophies at the same index, so
                // the new manager must hold at least that many trophies.
                add("TY", i, state(trophies[i]));
            }
            foreach (LegacyDay day in DayManager.DayList)
            {
                add("DAY", state(day));
                foreach (LegacyNotification n in day.Notifications)
                {
                    // Metadata is stored with a type prefix: an int 42 becomes "i42", a string
                    // becomes "s" plus its escaped text, and any other value becomes an empty
                    // field that loads as null.
                    add("DN", day.Id, n.Id, LegacySaveUtil.Escape(n.Message), n.Metadata is int metadata ? "i" + metadata : n.Metadata is string text ? "s" + LegacySaveUtil.Escape(text) : "");
                }
            }

            // GA and GE records follow their GM record and are applied to the game just read.
            void games(string owner, IEnumerable<LegacyGame> list)
            {
                foreach (LegacyGame game in list)
                {
                    add("GM", owner, body(game.GetLoadString(), game));
                    // The athlete lists are written only when at least one of them is non-empty.
                    if (game.AthleteHomeList.Count + game.AthleteAwayList.Count > 0)
                    {
                        add("GA", ids(game.AthleteHomeList.Select(x => x.Id)), ids(game.AthleteAwayList.Select(x => x.Id)));
                    }
                    game.Events.ForEach(x => add("GE", typeName(x), state(x)));
                }
            }
            games("L", GameList);
            // Null playoffs are skipped. Each SE record is followed by its games with owner "S",
            // which the reader adds to that series.
            foreach ((string league, LegacyPlayoffs playoffs) in new[] { ("M", MajorPlayoffs), ("N", MinorPlayoffs) }.Where(x => x.Item2 != null))
            {
                add("PO", league, state(playoffs));
                foreach (LegacySerie serie in playoffs.PlayoffList)
                {
                    // An empty field stands for no winner or no loser yet.
                    add("SE", league, serie.Higher.Id, serie.Lower.Id, serie.Winner?.Id.ToString() ?? "", serie.Looser?.Id.ToString() ?? "", state(serie));
                    games("S", serie.Games);
                }
            }

            // A tournament's teams are the league's national teams with the squads it picked.
            foreach (LegacyTournament tournament in Tournaments)
            {
                // The state starts at field 5. An empty MVP field reads back as null.
                add("TN", ids(tournament.Winner.Select(x => x.Id)), ids(tournament.Looser.Select(x => x.Id)), ids(tournament.Bronze.Select(x => x.Id)),
                    tournament.MVP?.Id.ToString() ?? "", state(tournament));
                foreach (LegacyTeam team in tournament.Teams)
                {
                    // On load, the tournament takes the league's national team with this id
                    // through AddTeam. The TS stats that follow go to that same team.
                    add("TT", team.Id, ids(team.Players.Select(x => x.Id)), state(team.LineUp));
                    stats("TS", team.Id, new[] { team.Stats });
                }
                // The games come after the teams, because the reader swaps each game's teams for
                // the tournament's teams with the same id.
                games("T", tournament.Games);
            }

            if (Manager != null)
            {
                // MG precedes its stats, history and award records, which the reader applies to
                // Manager.
                add("MG", state(Manager));
                stats("M", Manager.Id, Manager.TeamStats);
                person("M", Manager, Manager.Trophies);
            }
            if (Challenge != null)
            {
                // The end date is written as ticks so it round-trips exactly.
                add("CH", Challenge.EndingYear, Challenge.EndDate.Ticks, Challenge.GetLoadString());
            }
            WatchList.ForEach(x => add("WL", x.Id));
            foreach (LegacyAlert alert in Notifications)
            {
                add("AL", alert.AwayTeam?.Id.ToString() ?? "", alert.Player?.Id.ToString() ?? "", ids(alert.UserPlayer.Select(x => x.Id)), ids(alert.AwayPlayer.Select(x => x.Id)),
                    ids(alert.UserPick.Select(x => x.Id)), ids(alert.AwayPick.Select(x => x.Id)), state(alert));
                // Written with owner 0, this contract goes to the alert just read.
                contract("AL", 0, "", alert.Contract);
            }
            TradeHistory.ForEach(x => add("TH", state(x)));
            DraftItemList.ForEach(x => add("DI", state(x)));
            // The type name lets the reader build the right LegacyRetired subclass.
            RetiredList.ForEach(x => add("RT", typeName(x), state(x)));
            ContractAnswer.ForEach(x => add("CA", string.Join(SEPARATOR, x.Select(LegacySaveUtil.Escape))));
            NewsList.ForEach(x => add("NW", x.Team?.Id.ToString() ?? "", state(x)));
            return lines;
        }

        #endregion

        #region Loading

        /// <summary>
        /// Replaces the game with the career of the save file's lines. The roster's data (custom
        /// and edited players, picks and teams) and the challenges stay. A file that can't be read
        /// leaves the league as the main menu has it (the roster loaded again), and the error goes
        /// to the caller.
        /// </summary>
        internal void LoadSave(string[] lines)
        {
            // This tuple carries the roster's data across UnLoad; restoreRoster puts it back
            // before reading.
            var roster = (CustomTeamList, CustomPlayer, CustomRookie, EditedPlayer, EditedPick, Challenges);
            void restoreRoster()
            {
                (CustomTeamList, CustomPlayer, CustomRookie, EditedPlayer, EditedPick, Challenges) = roster;
            }
            UnLoad();
            restoreRoster();
            try
            {
                ReadSave(lines);
            }
            catch (Exception)
            {
                // The league is reset and reloaded from the roster, then throw rethrows the
                // original exception with its stack trace.
                UnLoad();
                Load();
                throw;
            }
        }

        private void ReadSave(string[] lines)
        {
            string[] header = lines[0].Split(new[] { SEPARATOR }, StringSplitOptions.None);
            if (header[0] != SAVE_HEADER)
            {
                throw new FormatException("Not a save file");
            }

            // These maps by id resolve CR and AR records and the id lists in later records.
            Dictionary<int, Athlete> athletes = new Dictionary<int, Athlete>();
            Dictionary<int, LegacyCoach> coaches = new Dictionary<int, LegacyCoach>();
            List<LegacyDay> days = new List<LegacyDay>();
            List<(LegacyTeam team, string[] state)> lineups = new List<(LegacyTeam, string[])>();
            // These hold the object read most recently of each kind. For example, an IJ record
            // after an AT record is added to that athlete.
            Dictionary<string, string> values = null;
            Athlete athlete = null;
            LegacyCoach coach = null;
            LegacyScout scout = null;
            LegacyGame game = null;
            LegacySerie serie = null;
            LegacyPlayoffs playoffs = null;
            LegacyAlert alert = null;
            List<LegacyGame> gameOwner = GameList;
            // This fresh manager's Trophies list is what the AW and TY indexes refer to.
            TrophyManager = Factory.TrophyManager();

            foreach (string line in lines.Skip(1).Where(x => x != ""))
            {
                string[] f = line.Split(new[] { SEPARATOR }, StringSplitOptions.None);
                int id(int i) => Convert.ToInt32(f[i]);
                List<int> ids(int i) => (List<int>)LegacySaveUtil.Decode(f[i], typeof(List<int>));
                // Field i holds a count n, and content(i) joins the n fields after it; after(i)
                // returns the fields beyond those. With i = 1 and f[1] = "3", content is
                // f[2]..f[4] and after starts at f[5].
                string content(int i) => string.Join(SEPARATOR, f.Skip(i + 1).Take(id(i)));
                string[] rest(int i) => f.Skip(i).ToArray();
                string[] after(int i) => f.Skip(i + 1 + id(i)).ToArray();
                T load<T>(T o, string[] state)
                {
                    LegacySaveUtil.SetState(o, state);
                    return o;
                }
                Person owner(string role, int ownerId) => role == "A" ? athlete : role == "C" ? coach : role == "S" ? (Person)scout : Manager;
                // An athlete who is no longer in the league's lists is left out of the lists that name him.
                List<Athlete> found(int i) => ids(i).Where(athletes.ContainsKey).Select(x => athletes[x]).ToList();
                // Indexes outside the list, including -1, are dropped.
                List<LegacyTrophy> awards(int[] list) => list.Where(x => x >= 0 && x < TrophyManager.Trophies.Count).Select(x => TrophyManager.Trophies[x]).ToList();

                switch (f[0])
                {
                    case "LEAGUE":
                        // Only names present in the record are set; the other fields (Today and
                        // the rest) are read after the loop.
                        values = LegacySaveUtil.ToFields(rest(1));
                        foreach (string name in SavedLeagueValues.Where(values.ContainsKey))
                        {
                            GetType().GetProperty(name).SetValue(this, LegacySaveUtil.Decode(values[name], GetType().GetProperty(name).PropertyType));
                        }
                        break;
                    case "CONFIG":
                        GameConfig = load(Factory.LegacyConfig(), rest(1));
                        break;
                    case "LG":
                        Leagues.Add(load(Factory.LegacyLeague(content(1)), after(1)));
                        break;
                    case "DV":
                        // First throws when no league with the division's LeagueId was read before
                        // it.
                        LegacyDivision division = load(new LegacyDivision(content(1)), after(1));
                        Leagues.First(x => x.LeagueId == division.LeagueId).Divisions.Add(division);
                        break;
                    case "TE":
                        LegacyTeam team = load(Factory.LegacyTeam(content(2)), after(2));
                        (f[1] == "M" ? TeamList : f[1] == "N" ? MinorTeamList : InternationalTeams).Add(team);
                        break;
                    case "SC":
                        Dictionary<string, string> s = LegacySaveUtil.ToFields(rest(1));
                        string text(string name) => (string)LegacySaveUtil.Decode(s[name], typeof(string));
                        // The scout is built from its identity fields, and load then gives it the
                        // rest of the same state.
                        scout = Factory.LegacyScout(Convert.ToInt32(s["Id"]), text("FirstName"), text("LastName"), (Country)LegacySaveUtil.Decode(s["Nationality"], typeof(Country)),
                            (DateTime)LegacySaveUtil.Decode(s["Birthday"], typeof(DateTime)), Motivation.MeetsExpectations, false);
                        ScoutList.Add(load(scout, rest(1)));
                        break;
                    case "CO":
                        coach = load(Factory.LegacyCoach(content(2)), after(2));
                        // The map keeps the first coach read for an id; a later CO record with the
                        // same id does not replace it.
                        coaches[coach.Id] = coaches.ContainsKey(coach.Id) ? coaches[coach.Id] : coach;
                        AddCoach(f[1], coach);
                        break;
                    case "CR":
                        // A CR record must follow a CO record with the same id, or the lookup
                        // throws.
                        AddCoach(f[1], coaches[id(2)]);
                        break;
                    case "AT":
                        athlete = load(f[2] == "R" ? Factory.LegacyRookie(content(3)) : Factory.Athlete(content(3)), after(3));
                        athletes[athlete.Id] = athletes.ContainsKey(athlete.Id) ? athletes[athlete.Id] : athlete;
                        AddAthlete(f[1], athlete);
                        break;
                    case "AR":
                        AddAthlete(f[1], athletes[id(2)]);
                        break;
                    case "K":
                        // Roles A, AE, AA, AO, C and AL apply to the current object, TD and TO
                        // find the team by the owner field, and any other role is ignored.
                        LegacyContract c = LoadContract(rest(4));
                        switch (f[1])
                        {
                            case "A": athlete.Contract = c; break;
                            // This needs the A record first; otherwise athlete.Contract is null.
                            case "AE": athlete.Contract.Extension = c; break;
                            case "AA": athlete.AskingContract = c; break;
                            case "AO": athlete.Offers.Add(c); break;
                            case "C": coach.Contract = c; break;
                            case "TD": GetTeam(id(2)).DeadCapSpace.Add(c); break;
                            case "TO": GetTeam(id(2)).OfferSheetList.Add((id(3), c)); break;
                            case "AL": alert.Contract = c; break;
                        }
                        break;
                    case "ST":
                        // The stats object is built from its saved type name, then given its
                        // state.
                        LegacyStats stats = load((LegacyStats)CreateObject(f[3]), rest(4));
                        switch (f[1])
                        {
                            case "A": athlete.CareerStats.Add(stats); break;
                            case "C": coach.Stats.Add(stats); break;
                            case "T": GetTeam(id(2)).Stats = stats; break;
                            case "TL": GetTeam(id(2)).StatsList.Add(stats); break;
                            case "M": Manager.TeamStats.Add(stats); break;
                            // These stats go to the last team added to the last tournament read.
                            case "TS": Tournaments.Last().Teams.Last().Stats = stats; break;
                        }
                        break;
                    case "IJ":
                        athlete.Injuries.Add(load(new LegacyInjury(), rest(2)));
                        break;
                    case "HI":
                        // Only the transaction and print text are restored; the date is
                        // DateTime.MinValue.
                        owner(f[1], id(2)).History.Add(new History((HistoryTransaction)Enum.Parse(typeof(HistoryTransaction), f[3]), DateTime.MinValue, "") { Print = LegacySaveUtil.Unescape(f[4]) });
                        break;
                    case "AW":
                        List<LegacyTrophy> won = awards(ids(3).ToArray());
                        switch (f[1])
                        {
                            case "A": athlete.Trophy.AddRange(won); break;
                            case "C": coach.Awards.AddRange(won); break;
                            case "T": GetTeam(id(2)).TrophyList.AddRange(won); break;
                            case "M": Manager.Trophies.AddRange(won); break;
                        }
                        break;
                    case "TD":
                        team = GetTeam(id(1));
                        team.Players = found(2);
                        List<int> slots = ids(3);
                        // Slots beyond the team's Coaches array are ignored, and unknown ids, such
                        // as int.MinValue, become null.
                        for (int i = 0; i < slots.Count && i < team.Coaches.Length; i++)
                        {
                            team.Coaches[i] = coaches.TryGetValue(slots[i], out LegacyCoach slot) ? slot : null;
                        }
                        // First throws when a scout id is not in ScoutList.
                        team.ScoutList = ids(4).Select(x => ScoutList.First(y => y.Id == x)).ToList();
                        break;
                    case "LU":
                        lineups.Add((GetTeam(id(1)), rest(2)));
                        break;
                    case "TB":
                        team = GetTeam(id(1));
                        team.TradeBlock.OnTheBlock = found(2);
                        team.TradeBlock.Untradeable = found(3);
                        break;
                    case "RN":
                        LegacyRetiredNumber number = new LegacyRetiredNumber(string.Join(SEPARATOR, rest(1)));
                        GetTeam(number.TeamId).RetiredNumbers.Add(number);
                        break;
                    case "JE":
                        GetTeam(id(1)).Jersey = new LegacyJersey(string.Join(SEPARATOR, rest(2)));
                        break;
                    case "PK":
                        PickList.Add(load(Factory.LegacyPick(content(1)), after(1)));
                        break;
                    case "TY":
                        // The index must fall within the new manager's trophy list.
                        LegacySaveUtil.SetState(TrophyManager.Trophies[id(1)], rest(2));
                        break;
                    case "DAY":
                        values = LegacySaveUtil.ToFields(rest(1));
                        // The day is built from its Id field, then given the full state.
                        LegacyDay day = load(Factory.LegacyDay(Convert.ToInt32(values["Id"])), rest(1));
                        // The day's notifications are the ones saved, not the ones it queues itself.
                        day.Notifications.Clear();
                        days.Add(day);
                        break;
                    case "DN":
                        object metadata = f[4] == "" ? null : f[4][0] == 'i' ? (object)Convert.ToInt32(f[4].Substring(1)) : LegacySaveUtil.Unescape(f[4].Substring(1));
                        // The notification type is not saved; each notification gets NotifType's
                        // default.
                        days.Last().Notifications.Add(new LegacyNotification(id(2), LegacySaveUtil.Unescape(f[3]), default(NotifType)) { Metadata = metadata });
                        break;
                    case "GM":
                        game = load(Factory.Game(content(2)), after(2));
                        if (f[1] == "T")
                        {
                            List<LegacyTeam> nations = Tournaments.Last().Teams;
                            // First throws when the tournament has no team with that id. A null
                            // team or winner stays null.
                            LegacyTeam nation(LegacyTeam t) => t == null ? null : nations.First(x => x.Id == t.Id);
                            (game.Home, game.Away, game.Winner) = (nation(game.Home), nation(game.Away), nation(game.Winner));
                        }
                        (f[1] == "L" ? GameList : f[1] == "T" ? Tournaments.Last().Games : serie.Games).Add(game);
                        break;
                    case "TN":
                        // Winner, Looser and Bronze become the league teams with those ids. The
                        // MVP is set only when that athlete was read.
                        LegacyTournament tournament = load(Factory.LegacyTournament("", DateTime.MinValue, default(TournamentType), null, false, false, false), rest(5));
                        tournament.Winner = ids(1).Select(GetTeam).ToList();
                        tournament.Looser = ids(2).Select(GetTeam).ToList();
                        tournament.Bronze = ids(3).Select(GetTeam).ToList();
                        tournament.MVP = f[4] != "" && athletes.TryGetValue(id(4), out Athlete mvp) ? mvp : null;
                        Tournaments.Add(tournament);
                        break;
                    case "TT":
                        // AddTeam's returned team is the one that TS stats and GM team lookups
                        // then use.
                        team = Tournaments.Last().AddTeam(GetTeam(id(1)));
                        team.Players = found(2);
                        lineups.Add((team, rest(3)));
                        break;
                    case "GA":
                        game.AthleteHomeList = found(1);
                        game.AthleteAwayList = found(2);
                        break;
                    case "GE":
                        game.Events.Add(load((LegacyGameEvent)CreateObject(f[1]), rest(2)));
                        break;
                    case "PO":
                        // The state starts at field 2, after the league tag.
                        playoffs = load(Factory.LegacyPlayoffs(), rest(2));
                        if (f[1] == "M")
                        {
                            MajorPlayoffs = playoffs;
                        }
                        else
                        {
                            MinorPlayoffs = playoffs;
                        }
                        break;
                    case "SE":
                        // The constructor schedules seven new games from the given date, and Clear
                        // discards them.
                        serie = load(Factory.Serie(GetTeam(id(2)), GetTeam(id(3)), false, Today?.Date ?? DateTime.MinValue, 1), rest(6));
                        serie.Winner = f[4] == "" ? null : GetTeam(id(4));
                        serie.Looser = f[5] == "" ? null : GetTeam(id(5));
                        // The series' games are the ones saved.
                        serie.Games.Clear();
                        playoffs.PlayoffList.Add(serie);
                        break;
                    case "MG":
                        Manager = load(Factory.Manager(), rest(1));
                        break;
                    case "CH":
                        LegacyChallenge saved = new LegacyChallenge(string.Join(SEPARATOR, rest(3)));
                        // A matching roster challenge (same ToString) is reused instead of the
                        // parsed copy.
                        Challenge = Challenges.FirstOrDefault(x => x.ToString() == saved.ToString()) ?? saved;
                        Challenge.EndingYear = id(1);
                        Challenge.EndDate = new DateTime(Convert.ToInt64(f[2]));
                        break;
                    case "WL":
                        WatchList.AddRange(found(1));
                        break;
                    case "AL":
                        alert = load(new LegacyAlert(0, (LegacyContract)null, null, false), rest(7));
                        alert.AwayTeam = f[1] == "" ? null : GetTeam(id(1));
                        alert.Player = found(2).FirstOrDefault();
                        alert.UserPlayer = found(3);
                        alert.AwayPlayer = found(4);
                        alert.UserPick = ids(5).Select(x => GetPick(x)).ToList();
                        alert.AwayPick = ids(6).Select(x => GetPick(x)).ToList();
                        Notifications.Add(alert);
                        break;
                    case "TH":
                        // The object is created without running a constructor, so its fields are
                        // the defaults until SetState fills them.
                        TradeHistory.Add(load((LegacyTradeHistory)FormatterServices.GetUninitializedObject(typeof(LegacyTradeHistory)), rest(1)));
                        break;
                    case "DI":
                        DraftItemList.Add(load(new LegacyDraftItem(), rest(1)));
                        break;
                    case "RT":
                        RetiredList.Add(load((LegacyRetired)CreateObject(f[1]), rest(2)));
                        break;
                    case "CA":
                        ContractAnswer.Add(rest(1).Select(LegacySaveUtil.Unescape).ToArray());
                        break;
                    case "NW":
                        NewsList.Add(load(new NewsItem { Team = f[1] == "" ? null : GetTeam(id(1)) }, rest(2)));
                        break;
                }
            }

            // This requires the LEAGUE record on the second line, which is where GetSaveLines
            // writes it.
            values = LegacySaveUtil.ToFields(lines[1].Split(new[] { SEPARATOR }, StringSplitOptions.None));
            // First throws when the saved Today id is not among the days read.
            LegacyDay today = days.First(x => x.Id == Convert.ToInt32(values["Today"]));
            DayManager = new LegacyDayManager { DayList = days, Today = today, DayId = today.Id };
            Today = today;
            // USERTEAM was set from the LEAGUE record's values.
            UserTeam = GetTeam(USERTEAM);
            // When no team has the saved id, the user team is used.
            ActiveTeam = GetTeam(Convert.ToInt32(values["ActiveTeam"])) ?? UserTeam;
            MinorUserTeam = values["MinorUserTeam"] == "" ? null : GetTeam(Convert.ToInt32(values["MinorUserTeam"]));
            ActiveTeamList = values["ActiveTeamList"] == "N" ? MinorTeamList : TeamList;
            // The lineups find their players once every team has its own.
            foreach ((LegacyTeam team, string[] state) in lineups)
            {
                // This runs after every team and tournament squad has its players, so the lineup
                // can find them.
                LegacySaveUtil.SetState(team.LineUp, state);
                team.LineUp.SetTeamList();
                team.LineUp.Load(team);
            }
            // The challenge is loaded last, after the whole league is in place.
            Challenge?.Load();
        }

        /// <summary>
        /// Any tag other than C, R or O goes to CustomsCoaches.
        /// </summary>
        private void AddCoach(string list, LegacyCoach coach)
        {
            (list == "C" ? CoachList : list == "R" ? RetiredCoaches : list == "O" ? ReorientingCoaches : CustomsCoaches).Add(coach);
        }

        private void AddAthlete(string list, Athlete athlete)
        {
            switch (list)
            {
                case "P": PlayerList.Add(athlete); break;
                case "R": RookieList.Add((LegacyRookie)athlete); break;
                case "G": GeneratedRookieList.Add((LegacyRookie)athlete); break;
                // Any tag other than P, R or G, such as "X", goes to Retired.
                default: Retired.Add(athlete); break;
            }
        }

        /// <summary>
        /// A contract from its saved state: made by the factory with its team, length and
        /// salaries, then given the rest.
        /// </summary>
        private LegacyContract LoadContract(string[] state)
        {
            Dictionary<string, string> values = LegacySaveUtil.ToFields(state);
            // Null salaries become a single 0 salary so the factory receives an array; SetState
            // then overwrites the rest from the same state.
            int[] salaries = (int[])LegacySaveUtil.Decode(values["Salaries"], typeof(int[])) ?? new[] { 0 };
            LegacyContract contract = Factory.Contract(Convert.ToInt32(values["TeamId"]), Convert.ToInt32(values["Length"]), salaries);
            LegacySaveUtil.SetState(contract, state);
            return contract;
        }

        /// <summary>
        /// An empty object of the saved type ("full name, assembly"), to be given its saved state.
        /// </summary>
        private static object CreateObject(string typeName)
        {
            // With throwOnError true, an unknown type name throws, and LoadSave reloads the
            // roster.
            Type type = Type.GetType(typeName, true);
            // Types without a parameterless constructor are created uninitialized, with no
            // constructor run, until SetState fills them.
            return type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : FormatterServices.GetUninitializedObject(type);
        }

        #endregion
    }
}
