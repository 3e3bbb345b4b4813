using System.IO;
using System.Reflection;
using LegacyCore.Interface;
using LegacyCore.Model;
using PCLStorage;

namespace BLM21.Control
{
    /// <summary>
    /// The game's file access: the writable root is the app's local storage, and the original
    /// draft picks and rookies ship as embedded resources named APP_NAME + ".Assets.Roster.".
    /// </summary>
    public class BasketballFileLoader : IFileLoader
    {
        /// <summary>
        /// Root of every save, challenge and roster file, e.g. Path() + "/Save".
        /// </summary>
        public string Path()
        {
            return FileSystem.Current.LocalStorage.Path;
        }

        /// <summary>
        /// A missing file is not an error.
        /// </summary>
        public void Delete(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        public string LoadCustomPick()
        {
            return Path() + "/Roster/custompicks.txt";
        }

        public string LoadCustomPlayer()
        {
            return Path() + "/Roster/customplayers.txt";
        }

        /// <summary>
        /// The shipped picks list, copied to Path() + "/Roster/picks.txt"; null when the app
        /// carries no such resource.
        /// </summary>
        public Stream LoadOriginalPicks()
        {
            return GetResource("picks.txt");
        }

        /// <summary>
        /// The shipped rookie list, copied to Path() + "/Roster/rookie.txt"; null when the app
        /// carries no such resource.
        /// </summary>
        public Stream LoadOriginalRookies()
        {
            return GetResource("rookie.txt");
        }

        private Stream GetResource(string name)
        {
            return typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream(SportLeague.Instance.APP_NAME + ".Assets.Roster." + name);
        }
    }
}
