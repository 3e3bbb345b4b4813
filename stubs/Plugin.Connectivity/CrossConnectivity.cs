// Stand-in for the Xam.Plugin.Connectivity package (not served here): the device is connected.
namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static ConnectivityImplementation Current { get; } = new ConnectivityImplementation();
    }

    public sealed class ConnectivityImplementation
    {
        internal ConnectivityImplementation()
        {
        }

        public bool IsConnected => true;
    }
}
