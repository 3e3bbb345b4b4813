// Stand-in for the Xam.Plugin.LatestVersion package (not served here): the store's version is the
// installed one, so there is never an update; opening the store is counted in
// CrossLatestVersion.StoreOpenings and opens nothing.
using System.Threading.Tasks;

namespace Plugin.LatestVersion
{
    public static class CrossLatestVersion
    {
        public static LatestVersionImplementation Current { get; } = new LatestVersionImplementation();

        /// <summary>
        /// How many times the app asked to open its store page.
        /// </summary>
        public static int StoreOpenings { get; internal set; }
    }

    public sealed class LatestVersionImplementation
    {
        internal LatestVersionImplementation()
        {
        }

        public string InstalledVersionNumber => StandIns.AppVersion.Number;

        public Task<string> GetLatestVersionNumber()
        {
            return Task.FromResult(InstalledVersionNumber);
        }

        public Task OpenAppInStore()
        {
            CrossLatestVersion.StoreOpenings++;
            return Task.CompletedTask;
        }
    }
}
