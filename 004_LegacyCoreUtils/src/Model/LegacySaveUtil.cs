using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Reflection;
using LegacyCore.Controllers;
using LegacyCore.Interface;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    /// <summary>
    /// Reads and writes the app's files (settings, user id, play time, challenge progression) and
    /// the careers' save files.
    /// </summary>
    public class LegacySaveUtil
    {
        /// <summary>
        /// The challenge progression, under the loader's root: one challenge a line.
        /// </summary>
        public const string CHALLENGE_FILE = "challenges.txt";

        public static LegacyChallengeWrapper LoadChallengeProgression()
        {
            // Without a saved progression the league builds its own challenges.
            string file = SportLeague.Instance.FileLoad.Path() + "/" + CHALLENGE_FILE;
            if (!File.Exists(file))
            {
                return null;
            }
            LegacyChallengeWrapper wrapper = new LegacyChallengeWrapper();
            foreach (string line in File.ReadAllLines(file).Where(x => x != ""))
            {
                wrapper.Challenges.Add(new LegacyChallenge(line));
            }
            return wrapper;
        }
        public LegacySaveUtil()
        {
        }
        public static void Load(LegacySaveFile saveFile, bool auto)
        {
            throw new NotImplementedException();
        }
        public static string LoadAppConfig(string path)
        {
            return File.ReadAllText(path + "/appconfig.txt");
        }
        public static LegacyConfig LoadConfig(string path)
        {
            // One "Name=Value" line a setting; a setting the file lacks keeps its default.
            LegacyConfig config = SportLeague.Instance.Factory.LegacyConfig(SportLeague.Instance.Factory.LegacyConfig());
            foreach (string line in File.ReadAllLines(path + "/config.chlm"))
            {
                int index = line.IndexOf('=');
                PropertyInfo property = typeof(LegacyConfig).GetProperty(line.Substring(0, index));
                property.SetValue(config, Convert.ChangeType(line.Substring(index + 1), property.PropertyType, CultureInfo.InvariantCulture));
            }
            return config;
        }
        public static long LoadTime(string path)
        {
            return Convert.ToInt64(File.ReadAllText(path + "/apptime.txt"), CultureInfo.InvariantCulture);
        }
        public static string LoadUserId(string path)
        {
            string userId = File.ReadAllText(path + "/userId.txt").Trim();
            // An empty file is unreadable: the caller then makes a new id.
            return Guid.Parse(userId).ToString();
        }
        public static void SaveAppConfig(string content, string path)
        {
            File.WriteAllText(path + "/appconfig.txt", content);
        }
        public static void SaveConfig(LegacyConfig config, string path)
        {
            File.WriteAllLines(path + "/config.chlm", typeof(LegacyConfig).GetProperties().Where(x => x.CanWrite)
                .Select(x => x.Name + "=" + Convert.ToString(x.GetValue(config), CultureInfo.InvariantCulture)));
        }
        public static void SaveTime(long time, string path)
        {
            File.WriteAllText(path + "/apptime.txt", time.ToString(CultureInfo.InvariantCulture));
        }
        public static void SaveUserId(string userId, string path)
        {
            File.WriteAllText(path + "/userId.txt", userId);
        }
    }
}
