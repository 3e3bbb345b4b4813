// Stand-in for the phone's main-thread synchronization context (Android's looper): what is
// awaited on the main thread goes on there in the UI loop, and an exception an async void
// handler throws comes out of the UI loop.
using System.Threading;

namespace BLM21.Host
{
    public class HostSynchronizationContext : SynchronizationContext
    {
        /// <summary>
        /// Runs the callback in the UI loop's next turn, from whichever thread posts it.
        /// </summary>
        public override void Post(SendOrPostCallback d, object state)
        {
            HostApp.Post(() => d(state));
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }
    }
}
