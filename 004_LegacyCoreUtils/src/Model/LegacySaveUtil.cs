using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LegacyCore.Controllers;
using LegacyCore.Interface;
using LegacyCore.Utils;

namespace LegacyCore.Model
{
    public class LegacySaveUtil
    {
        public static LegacyChallengeWrapper LoadChallengeProgression()
        {
            throw new NotImplementedException();
        }
        public LegacySaveUtil()
        {
            throw new NotImplementedException();
        }
        public static void Load(LegacySaveFile saveFile, bool auto)
        {
            throw new NotImplementedException();
        }
        public static string LoadAppConfig(string path)
        {
            throw new NotImplementedException();
        }
        public static LegacyConfig LoadConfig(string path)
        {
            throw new NotImplementedException();
        }
        public static long LoadTime(string path)
        {
            throw new NotImplementedException();
        }
        public static string LoadUserId(string path)
        {
            throw new NotImplementedException();
        }
        public static void SaveAppConfig(string content, string path)
        {
            throw new NotImplementedException();
        }
        public static void SaveConfig(LegacyConfig config, string path)
        {
            throw new NotImplementedException();
        }
        public static void SaveTime(long time, string path)
        {
            throw new NotImplementedException();
        }
        public static void SaveUserId(string userId, string path)
        {
            throw new NotImplementedException();
        }
    }
}
