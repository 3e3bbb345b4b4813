using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using LegacyCore.Controllers;
using LegacyCore.Interface;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    /// <summary>
    /// A roster: the folder of data a new career starts from. Each data file holds one record a
    /// line, in the load-string form of its type; faces and logos are PNG files in their folders.
    /// </summary>
    public class LegacyRoster
    {
        public const string INFO = "roster.txt";
        public const string LEAGUES = "leagues.txt";
        public const string DIVISIONS = "divisions.txt";
        public const string TEAMS = "teams.txt";
        public const string PLAYERS = "players.txt";
        public const string PICKS = "picks.txt";
        public const string JERSEYS = "jerseys.txt";
        public const string TROPHIES = "trophies.txt";
        public const string CUSTOM_TEAMS = "customteams.txt";
        public const string CUSTOM_PLAYERS = "customplayers.txt";
        public const string CUSTOM_ROOKIES = "customrookies.txt";
        public const string EDITED_PICKS = "editedpicks.txt";
        public const string COACHES = "coaches.txt";
        public const string RETIRED = "retired.txt";
        /// <summary>
        /// The records of the roster's own data (leagues, divisions, teams) as they were before
        /// their first edit, one file of the same name each, so that a reset can bring them back.
        /// </summary>
        public const string ORIGINALS = "Original/";

        /// <summary>
        /// The records of one data file; none when the file is missing.
        /// </summary>
        public List<string> GetLines(string file)
        {
            return File.Exists(RootPath + file) ? File.ReadAllLines(RootPath + file).Where(x => x.Trim() != "").ToList() : new List<string>();
        }

        private void SaveInfo()
        {
            File.WriteAllLines(RootPath + INFO, new[] { "Name=" + Name, "Active=" + Active, "Editable=" + Editable });
        }

        /// <summary>
        /// The first field of a record: the id of players, rookies, coaches, teams, leagues,
        /// divisions and picks, the team of jerseys and retired numbers, the original name of
        /// trophies.
        /// </summary>
        private static string Key(string record)
        {
            return record.Split(SportLeague.Instance.SEPARATOR[0])[0];
        }

        /// <summary>
        /// Replaces the record of the same key in the file, or appends it. With keepOriginal the
        /// replaced record is kept in ORIGINALS the first time its key is edited.
        /// </summary>
        private void SaveRecord(string file, string content, bool keepOriginal = false)
        {
            List<string> lines = GetLines(file);
            int index = lines.FindIndex(x => Key(x) == Key(content));
            if (index < 0)
            {
                lines.Add(content);
            }
            else
            {
                if (keepOriginal && !GetLines(ORIGINALS + file).Any(x => Key(x) == Key(content)))
                {
                    Directory.CreateDirectory(RootPath + ORIGINALS);
                    File.AppendAllLines(RootPath + ORIGINALS + file, new[] { lines[index] });
                }
                lines[index] = content;
            }
            File.WriteAllLines(RootPath + file, lines);
        }

        /// <summary>
        /// Removes every record of the key from the file.
        /// </summary>
        private void DeleteRecords(string file, string key)
        {
            if (File.Exists(RootPath + file))
            {
                File.WriteAllLines(RootPath + file, GetLines(file).Where(x => Key(x) != key));
            }
        }

        /// <summary>
        /// Puts back the original record of the key, if it was edited. The roster's own records
        /// are never removed: a career needs them.
        /// </summary>
        private void RestoreRecord(string file, string key)
        {
            string original = GetLines(ORIGINALS + file).FirstOrDefault(x => Key(x) == key);
            if (original != null)
            {
                SaveRecord(file, original);
                DeleteRecords(ORIGINALS + file, key);
            }
        }

        /// <summary>
        /// Players are kept apart from the roster's own: one a created player (an id from
        /// CUSTOM_PLAYER_MIN_IDS) or an edit of a roster player, marked as such.
        /// </summary>
        private string MarkPerson(Athlete athlete)
        {
            athlete.Custom = athlete.Id >= SportLeague.Instance.CUSTOM_PLAYER_MIN_IDS;
            athlete.Edited = !athlete.Custom;
            return athlete.GetLoadString();
        }

        /// <summary>
        /// Replaces this roster's files with those of r (a file r lacks is removed here too) and
        /// forgets their originals. False when r has none of them.
        /// </summary>
        private bool MergeFiles(LegacyRoster r, params string[] files)
        {
            if (!files.Any(x => File.Exists(r.RootPath + x)))
            {
                return false;
            }
            foreach (string file in files)
            {
                if (File.Exists(r.RootPath + file))
                {
                    File.Copy(r.RootPath + file, RootPath + file, true);
                }
                else if (File.Exists(RootPath + file))
                {
                    File.Delete(RootPath + file);
                }
                if (File.Exists(RootPath + ORIGINALS + file))
                {
                    File.Delete(RootPath + ORIGINALS + file);
                }
            }
            return true;
        }

        /// <summary>
        /// Copies the PNG files of a folder of r whose name (without extension) matches, over
        /// those of the same name here. False when r has none.
        /// </summary>
        private bool MergeImages(string from, string to, Func<string, bool> match)
        {
            if (!Directory.Exists(from))
            {
                return false;
            }
            List<string> files = Directory.GetFiles(from, "*.png").Where(x => Path.GetFileNameWithoutExtension(x) != "pending" && match(Path.GetFileNameWithoutExtension(x))).ToList();
            Directory.CreateDirectory(to);
            files.ForEach(x => File.Copy(x, to + Path.GetFileName(x), true));
            return files.Count > 0;
        }

        /// <summary>
        /// Rewrites the players of the file here, each taking from r's player of the same id what
        /// take gives.
        /// </summary>
        private void MergePlayerFields(LegacyRoster r, string file, Action<Athlete, Athlete> take)
        {
            Dictionary<int, Athlete> theirs = r.GetLines(PLAYERS).Concat(r.GetLines(CUSTOM_PLAYERS)).Select(x => SportLeague.Instance.Factory.Athlete(x))
                .GroupBy(x => x.Id).ToDictionary(x => x.Key, x => x.Last());
            File.WriteAllLines(RootPath + file, GetLines(file).Select(x => SportLeague.Instance.Factory.Athlete(x)).Select(x =>
            {
                if (theirs.ContainsKey(x.Id))
                {
                    take(x, theirs[x.Id]);
                }
                return x.GetLoadString();
            }));
        }

        private static void DeleteFile(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        private static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
            {
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
            }
            foreach (string folder in Directory.GetDirectories(from))
            {
                CopyFolder(folder, Path.Combine(to, Path.GetFileName(folder)));
            }
        }

        public LegacyRoster(string path)
        {
            RootPath = path.TrimEnd('/', '\\') + "/";
            Name = new DirectoryInfo(RootPath).Name;
            Editable = true;
            // A folder without its information file is read as it is; IsValid then refuses it.
            if (File.Exists(RootPath + INFO))
            {
                foreach (string line in File.ReadAllLines(RootPath + INFO))
                {
                    string[] pair = line.Split(new[] { '=' }, 2);
                    if (pair[0] == "Name") { Name = pair[1]; }
                    else if (pair[0] == "Active") { Active = Convert.ToBoolean(pair[1]); }
                    else if (pair[0] == "Editable") { Editable = Convert.ToBoolean(pair[1]); }
                }
            }
        }
        public string GetFace(int id, bool b = false)
        {
            return GetFace(id.ToString(), b);
        }
        public void DeleteCustoms()
        {
            // The edits of roster players and picks go; the created players and rookies stay.
            if (File.Exists(RootPath + CUSTOM_PLAYERS))
            {
                File.WriteAllLines(RootPath + CUSTOM_PLAYERS, GetLines(CUSTOM_PLAYERS).Where(x => SportLeague.Instance.Factory.Athlete(x).Id >= SportLeague.Instance.CUSTOM_PLAYER_MIN_IDS));
            }
            File.Delete(RootPath + EDITED_PICKS);
        }
        public void DeleteLeague(int id)
        {
            // The reset of a league: its name, its divisions and its trophies' names as the roster
            // had them, and no logo of its own.
            RestoreRecord(LEAGUES, id.ToString());
            foreach (string division in GetLines(ORIGINALS + DIVISIONS).Where(x => (int)new LegacyDivision(x).LeagueId == id))
            {
                RestoreRecord(DIVISIONS, Key(division));
            }
            foreach (LegacyTrophy trophy in SportLeague.Instance.TrophyManager?.Trophies.Where(x => (int)x.LeagueId == id) ?? Enumerable.Empty<LegacyTrophy>())
            {
                DeleteRecords(TROPHIES, trophy.OriginalName);
            }
            DeleteFile(GetLogo("league" + id));
        }
        public void DeletePick(int id)
        {
            DeleteRecords(EDITED_PICKS, id.ToString());
        }
        public void DeletePlayer(int id)
        {
            DeleteRecords(CUSTOM_PLAYERS, id.ToString());
        }
        public void DeleteRookie(int id)
        {
            DeleteRecords(CUSTOM_ROOKIES, id.ToString());
        }
        public void DeleteTeam(int id)
        {
            // A created team goes with all it has; a team of the roster gets back its original
            // record, and loses its jersey, retired numbers and logo.
            DeleteRecords(CUSTOM_TEAMS, id.ToString());
            RestoreRecord(TEAMS, id.ToString());
            DeleteRecords(JERSEYS, id.ToString());
            DeleteRetired(id);
            DeleteFile(GetLogo(id));
        }
        /// <summary>
        /// The folder of the roster's faces, made when missing: the editors write into it.
        /// </summary>
        public string GetFaces()
        {
            Directory.CreateDirectory(RootPath + "Faces/");
            return RootPath + "Faces/";
        }
        /// <summary>
        /// The folder of the roster's logos, made when missing: the editors write into it.
        /// </summary>
        public string GetLogos()
        {
            Directory.CreateDirectory(RootPath + "Logos/");
            return RootPath + "Logos/";
        }
        public void SaveCoaches(string content)
        {
            SaveRecord(COACHES, content);
        }
        public void SaveDivision(string content)
        {
            SaveRecord(DIVISIONS, content, true);
        }
        public void SaveLeague(string content)
        {
            SaveRecord(LEAGUES, content, true);
        }
        public void SavePick(string content)
        {
            SaveRecord(EDITED_PICKS, content);
        }
        public void SavePlayer(string content)
        {
            SaveRecord(CUSTOM_PLAYERS, MarkPerson(SportLeague.Instance.Factory.Athlete(content)));
        }
        public void SaveRookie(string content)
        {
            SaveRecord(CUSTOM_ROOKIES, MarkPerson(SportLeague.Instance.Factory.LegacyRookie(content)));
        }
        public void SaveTrophies(string content)
        {
            // "OriginalName;Name": the name the roster gives the trophy.
            SaveRecord(TROPHIES, content);
        }
        public bool Active { get; set; }
        public void Delete()
        {
            Directory.Delete(RootPath, true);
        }
        /// <summary>
        /// A copy of the roster, editable and not active: with only a name, a new roster beside
        /// this one, named so; with a file name, name is a folder, and the copy is exported there
        /// as the archive fileName.ROSTER_FILE_NAME (which then gives no roster: null).
        /// </summary>
        public LegacyRoster Duplicate(string name, string fileName = null)
        {
            if (fileName != null)
            {
                Directory.CreateDirectory(name);
                string zip = Path.Combine(name, fileName + "." + SportLeague.Instance.ROSTER_FILE_NAME);
                File.Delete(zip);
                ZipFile.CreateFromDirectory(RootPath, zip, CompressionLevel.Optimal, false);
                using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Update))
                {
                    archive.GetEntry(INFO)?.Delete();
                    using (StreamWriter writer = new StreamWriter(archive.CreateEntry(INFO).Open()))
                    {
                        writer.Write(string.Join("\n", "Name=" + Name, "Active=False", "Editable=True"));
                    }
                }
                return null;
            }
            string folder = Path.Combine(Path.GetDirectoryName(RootPath.TrimEnd('/')), "roster" + Guid.NewGuid().ToString("N"));
            CopyFolder(RootPath, folder);
            LegacyRoster copy = new LegacyRoster(folder) { Name = name, Active = false, Editable = true };
            copy.SaveInfo();
            return copy;
        }
        public bool Editable { get; set; }
        public float GetSize()
        {
            // In megabytes.
            return new DirectoryInfo(RootPath).GetFiles("*", SearchOption.AllDirectories).Sum(x => x.Length) / 1048576f;
        }
        public bool IsValid()
        {
            // The information file and the league data a new career starts from must be there.
            return new[] { INFO, LEAGUES, DIVISIONS, TEAMS, PLAYERS }.All(x => File.Exists(RootPath + x));
        }
        public bool MergeCoaches(LegacyRoster r)
        {
            bool faces = MergeImages(r.RootPath + "Faces/", GetFaces(), x => x.StartsWith("c"));
            return MergeFiles(r, COACHES) || faces;
        }
        public bool MergeCustomDraftPicks(LegacyRoster r)
        {
            return MergeFiles(r, PICKS, EDITED_PICKS);
        }
        public bool MergeCustomPlayers(LegacyRoster r)
        {
            return MergeFiles(r, CUSTOM_PLAYERS);
        }
        public bool MergeCustomRookies(LegacyRoster r)
        {
            return MergeFiles(r, CUSTOM_ROOKIES);
        }
        public bool MergeFacepack(LegacyRoster r)
        {
            // Player faces (named by id); coach faces go with the coaches.
            return MergeImages(r.RootPath + "Faces/", GetFaces(), x => !x.StartsWith("c"));
        }
        public bool MergeLeague(LegacyRoster r)
        {
            bool logos = MergeImages(r.RootPath + "Logos/", GetLogos(), x => x.StartsWith("league"));
            return MergeFiles(r, LEAGUES, DIVISIONS, TROPHIES) || logos;
        }
        public bool MergeNamepack(LegacyRoster r)
        {
            // The names of r's players go to the players of the same id here.
            if (!r.GetLines(PLAYERS).Any())
            {
                return false;
            }
            foreach (string file in new[] { PLAYERS, CUSTOM_PLAYERS })
            {
                MergePlayerFields(r, file, (mine, theirs) => { mine.FirstName = theirs.FirstName; mine.LastName = theirs.LastName; });
            }
            return true;
        }
        public bool MergeStats(LegacyRoster r)
        {
            // r's players (ratings, contracts, teams) replace those of the same id here, which
            // keep their names and faces.
            if (!r.GetLines(PLAYERS).Any())
            {
                return false;
            }
            Dictionary<int, Athlete> mine = GetLines(PLAYERS).Select(x => SportLeague.Instance.Factory.Athlete(x)).ToDictionary(x => x.Id);
            File.WriteAllLines(RootPath + PLAYERS, r.GetLines(PLAYERS).Select(x => SportLeague.Instance.Factory.Athlete(x)).Select(x =>
            {
                if (mine.ContainsKey(x.Id))
                {
                    x.FirstName = mine[x.Id].FirstName;
                    x.LastName = mine[x.Id].LastName;
                    x.FacePath = mine[x.Id].FacePath;
                }
                return x.GetLoadString();
            }));
            return true;
        }
        public bool MergeTeam(LegacyRoster r)
        {
            bool logos = MergeImages(r.RootPath + "Logos/", GetLogos(), x => x.All(char.IsDigit));
            return MergeFiles(r, TEAMS, CUSTOM_TEAMS, JERSEYS, RETIRED) || logos;
        }
        public string Name { get; set; }
        public void Rename(string name)
        {
            Name = name;
            SaveInfo();
        }
        public string RootPath { get; set; }
        public void SetActive(bool active)
        {
            Active = active;
            SaveInfo();
        }
        public string GetFace(string id, bool b = false)
        {
            // With b the path is relative to RootPath.
            return (b ? "Faces/" : GetFaces()) + id + ".png";
        }
        public string GetLogo(string id)
        {
            return GetLogos() + id + ".png";
        }
        public string GetLogo(int id)
        {
            return GetLogo(id.ToString());
        }
        public void SaveTeam(string content)
        {
            // Created teams (from CUSTOM_TEAM_MIN_IDS) are kept apart from the roster's own.
            if (Convert.ToInt32(Key(content)) >= SportLeague.Instance.CUSTOM_TEAM_MIN_IDS)
            {
                SaveRecord(CUSTOM_TEAMS, content);
            }
            else
            {
                SaveRecord(TEAMS, content, true);
            }
        }
        public void SaveJersey(string content)
        {
            SaveRecord(JERSEYS, content);
        }
        public void DeleteRetired(int teamId)
        {
            DeleteRecords(RETIRED, teamId.ToString());
        }
        public void SaveRetired(string content)
        {
            // A team has several: each is added.
            File.AppendAllLines(RootPath + RETIRED, new[] { content });
        }
    }
}
