// Stand-in for the phone's animation ticker, set up as on a phone whose animations are switched
// off (Android's animator duration scale 0): every animation jumps to its end at once.
using System.Threading;
using Xamarin.Forms.Internals;

namespace BLM21.Host
{
    public class HostTicker : Ticker
    {
        Timer timer;

        /// <summary>
        /// Off: Forms then finishes each animation at once instead of ticking it.
        /// </summary>
        public override bool SystemEnabled => false;

        protected override void EnableTimer()
        {
            // A frame every 16 ms, as the display's refresh would give.
            timer = new Timer(_ => SendSignals(16), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }
}
