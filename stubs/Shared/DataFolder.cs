// Shared by the stand-ins PCLStorage, Xamarin.Essentials, Firebase.Storage and Firebase.Auth
// (linked into each): the folder of this machine that plays the phone's app storage.
using System;
using System.IO;

namespace StandIns
{
    internal static class DataFolder
    {
        /// <summary>
        /// The app's local storage: env BLM21_DATA, else a BLM21 folder under the user's local
        /// application data. Read on every call so a change of the setting takes effect; created
        /// if missing.
        /// </summary>
        internal static string Path
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("BLM21_DATA");
                if (string.IsNullOrEmpty(path))
                {
                    var local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    path = System.IO.Path.Combine(string.IsNullOrEmpty(local) ? System.IO.Path.GetTempPath() : local, "BLM21");
                }
                path = System.IO.Path.GetFullPath(path);
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }
}
