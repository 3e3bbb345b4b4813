// Stand-in for Xamarin.Essentials' Connectivity (the served package only throws off the phone):
// the device is on the internet.
namespace Xamarin.Essentials
{
    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;
    }

    public enum NetworkAccess
    {
        None,
        Internet
    }
}
