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
    /// A saved career: a folder under the loader's root (FolderPath, then BasePath) holding the
    /// manual save "save.hlm" and the autosave "auto.hlm". Careers are in "/Save/", named after
    /// the folder; a challenge has one folder in "/Challenge/", named after the challenge. The
    /// first line of a save file holds the user team id and the year, which the list shows.
    /// </summary>
    public class LegacySaveFile
    {
        public const string CAREER_FOLDER = "/Save/";
        public const string CHALLENGE_FOLDER = "/Challenge/";

        /// <summary>
        /// The save of a challenge, in its own folder.
        /// </summary>
        public LegacySaveFile(LegacyChallenge challenge)
        {
            FolderPath = CHALLENGE_FOLDER;
            BasePath = challenge.ToString();
            Name = challenge.GetTitle();
            ReadHeader();
        }

        /// <summary>
        /// The save of a career, from its folder's path or name.
        /// </summary>
        public LegacySaveFile(string content)
        {
            FolderPath = CAREER_FOLDER;
            BasePath = Path.GetFileName(content.TrimEnd('/', '\\'));
            Name = BasePath;
            ReadHeader();
        }

        /// <summary>
        /// A new career save, in a folder named after the name that no other save uses yet.
        /// </summary>
        public static LegacySaveFile Create(string name)
        {
            string root = SportLeague.Instance.FileLoad.Path() + CAREER_FOLDER;
            string folder = GetFreeName(root, ToFolderName(name));
            Directory.CreateDirectory(root + folder);
            return new LegacySaveFile(folder);
        }

        public string BasePath { get; set; }

        /// <summary>
        /// The folder under the loader's root that holds the save's folder, e.g. "/Save/".
        /// </summary>
        public string FolderPath { get; set; }
        public string Name { get; set; }
        public int TeamId { get; set; }
        public int Year { get; set; }

        /// <summary>
        /// The full path of the save's folder.
        /// </summary>
        public string GetFolder()
        {
            return SportLeague.Instance.FileLoad.Path() + FolderPath + BasePath;
        }

        /// <summary>
        /// The full path of the manual save, or of the autosave with auto.
        /// </summary>
        public string GetFile(bool auto)
        {
            return GetFolder() + "/" + (auto ? "auto." : "save.") + SportLeague.Instance.SAVE_FILE_NAME;
        }

        public bool HasSave()
        {
            return File.Exists(GetFile(false));
        }

        public bool HasAutoSave()
        {
            return File.Exists(GetFile(true));
        }

        /// <summary>
        /// The size of the save's files, in megabytes.
        /// </summary>
        public float GetSize()
        {
            return !Directory.Exists(GetFolder()) ? 0 : new DirectoryInfo(GetFolder()).GetFiles().Sum(x => x.Length) / 1024f / 1024f;
        }

        /// <summary>
        /// Writes the league's career into the save (the autosave with auto).
        /// </summary>
        public void Save(LegacySaveUtil util, bool auto)
        {
            Directory.CreateDirectory(GetFolder());
            util.Write(GetFile(auto));
            ReadHeader();
        }

        /// <summary>
        /// Gives the save a new name; its folder takes the name, unless another save has it.
        /// </summary>
        public void Rename(string name)
        {
            string folder = ToFolderName(name);
            if (folder == "" || folder == BasePath)
            {
                return;
            }
            string root = SportLeague.Instance.FileLoad.Path() + FolderPath;
            folder = GetFreeName(root, folder);
            Directory.Move(GetFolder(), root + folder);
            BasePath = folder;
            Name = folder;
        }

        /// <summary>
        /// A copy of the save's files in a new folder, "name - Copy".
        /// </summary>
        public LegacySaveFile Duplicate()
        {
            string root = SportLeague.Instance.FileLoad.Path() + FolderPath;
            string folder = GetFreeName(root, BasePath + " - Copy");
            Directory.CreateDirectory(root + folder);
            if (Directory.Exists(GetFolder()))
            {
                foreach (string file in Directory.GetFiles(GetFolder()))
                {
                    File.Copy(file, root + folder + "/" + Path.GetFileName(file));
                }
            }
            LegacySaveFile copy = new LegacySaveFile(folder) { FolderPath = FolderPath };
            copy.ReadHeader();
            return copy;
        }

        public void Delete()
        {
            if (Directory.Exists(GetFolder()))
            {
                Directory.Delete(GetFolder(), true);
            }
        }

        /// <summary>
        /// Packs the save's files into the loader's root + FolderPath + BasePath + ".zip", to be
        /// uploaded.
        /// </summary>
        public void Zip()
        {
            DeleteZip();
            ZipFile.CreateFromDirectory(GetFolder(), GetFolder() + ".zip");
        }

        public void DeleteZip()
        {
            if (File.Exists(GetFolder() + ".zip"))
            {
                File.Delete(GetFolder() + ".zip");
            }
        }

        /// <summary>
        /// A retired athlete of the career, by id; the year he retired in is kept with him.
        /// </summary>
        public Athlete GetRetired(int year, int id)
        {
            return SportLeague.Instance.Retired.FirstOrDefault(x => x.Id == id);
        }

        /// <summary>
        /// The user team id and the year from the first line of the manual save, else of the
        /// autosave ("HLM", version, team id, year, team name).
        /// </summary>
        private void ReadHeader()
        {
            string file = HasSave() ? GetFile(false) : HasAutoSave() ? GetFile(true) : null;
            if (file == null)
            {
                return;
            }
            string[] header;
            using (StreamReader reader = new StreamReader(file))
            {
                header = (reader.ReadLine() ?? "").Split(SportLeague.Instance.SEPARATOR[0]);
            }
            if (header.Length > 3 && header[0] == LegacySportLeague.SAVE_HEADER)
            {
                TeamId = Convert.ToInt32(header[2]);
                Year = Convert.ToInt32(header[3]);
            }
        }

        /// <summary>
        /// The name without the characters a folder name can't hold.
        /// </summary>
        private static string ToFolderName(string name)
        {
            char[] invalid = Path.GetInvalidFileNameChars();
            return new string((name ?? "").Where(x => !invalid.Contains(x) && x != '/' && x != '\\').ToArray()).Trim();
        }

        /// <summary>
        /// The name, or the name followed by the first number from 2 that no folder of the root
        /// has.
        /// </summary>
        private static string GetFreeName(string root, string name)
        {
            string free = name;
            for (int i = 2; Directory.Exists(root + free) || File.Exists(root + free); i++)
            {
                free = name + " " + i;
            }
            return free;
        }
    }
}
