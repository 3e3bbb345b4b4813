using System;
using System.Collections.Generic;
using System.IO;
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
            throw new NotImplementedException();
        }
        public void DeleteLeague(int id)
        {
            throw new NotImplementedException();
        }
        public void DeletePick(int id)
        {
            throw new NotImplementedException();
        }
        public void DeletePlayer(int id)
        {
            throw new NotImplementedException();
        }
        public void DeleteRookie(int id)
        {
            throw new NotImplementedException();
        }
        public void DeleteTeam(int id)
        {
            throw new NotImplementedException();
        }
        public string GetFaces()
        {
            return RootPath + "Faces/";
        }
        public string GetLogos()
        {
            return RootPath + "Logos/";
        }
        public void SaveCoaches(string content)
        {
            throw new NotImplementedException();
        }
        public void SaveDivision(string content)
        {
            throw new NotImplementedException();
        }
        public void SaveLeague(string content)
        {
            throw new NotImplementedException();
        }
        public void SavePick(string content)
        {
            throw new NotImplementedException();
        }
        public void SavePlayer(string content)
        {
            throw new NotImplementedException();
        }
        public void SaveRookie(string content)
        {
            throw new NotImplementedException();
        }
        public void SaveTrophies(string content)
        {
            throw new NotImplementedException();
        }
        public bool Active { get; set; }
        public void Delete()
        {
            Directory.Delete(RootPath, true);
        }
        public LegacyRoster Duplicate(string name, string folder = null)
        {
            throw new NotImplementedException();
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
            throw new NotImplementedException();
        }
        public bool MergeCustomDraftPicks(LegacyRoster r)
        {
            throw new NotImplementedException();
        }
        public bool MergeCustomPlayers(LegacyRoster r)
        {
            throw new NotImplementedException();
        }
        public bool MergeCustomRookies(LegacyRoster r)
        {
            throw new NotImplementedException();
        }
        public bool MergeFacepack(LegacyRoster r)
        {
            throw new NotImplementedException();
        }
        public bool MergeLeague(LegacyRoster r)
        {
            throw new NotImplementedException();
        }
        public bool MergeNamepack(LegacyRoster r)
        {
            throw new NotImplementedException();
        }
        public bool MergeStats(LegacyRoster r)
        {
            throw new NotImplementedException();
        }
        public bool MergeTeam(LegacyRoster r)
        {
            throw new NotImplementedException();
        }
        public string Name { get; set; }
        public void Rename(string name)
        {
            throw new NotImplementedException();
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
            throw new NotImplementedException();
        }
        public void SaveJersey(string content)
        {
            throw new NotImplementedException();
        }
        public void DeleteRetired(int teamId)
        {
            throw new NotImplementedException();
        }
        public void SaveRetired(string content)
        {
            throw new NotImplementedException();
        }
    }
}
