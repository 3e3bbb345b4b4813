// Shared by the stand-ins Xamarin.Essentials and Plugin.LatestVersion (linked into each): the
// version of the running app, read from the program's entry assembly.
using System;
using System.Reflection;

namespace StandIns
{
    internal static class AppVersion
    {
        private static Version Version => Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0, 0, 0);

        /// <summary>
        /// The version shown to the user, e.g. "1.0.0".
        /// </summary>
        internal static string Number => Version.ToString(3);

        /// <summary>
        /// The build number, the version's fourth part.
        /// </summary>
        internal static string Build => Math.Max(Version.Revision, 0).ToString();
    }
}
