// Stand-in for the phone's full-screen ads (Android's AdMob interstitial): shows nothing and
// counts the requests.
using BLM21.Control;

namespace BLM21.Host
{
    public class HostAdInterstitial : IAdInterstitial
    {
        /// <summary>
        /// How many times the app asked for an ad.
        /// </summary>
        public int Requests { get; private set; }

        public void ShowAd(bool show = true)
        {
            Requests++;
            System.Console.WriteLine("[ad] interstitial requested (" + Requests + ")");
        }
    }
}
