// Stand-in for Xamarin.Essentials' VersionTracking (the served package only throws off the
// phone): the version of the running app, from its entry assembly.
namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        public static string CurrentVersion => StandIns.AppVersion.Number;

        public static string CurrentBuild => StandIns.AppVersion.Build;
    }
}
