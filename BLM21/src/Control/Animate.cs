using Xamarin.Forms;

namespace BLM21.Control
{
    /// <summary>
    /// Small view animations built on Xamarin.Forms' Animation.
    /// </summary>
    public static class Animate
    {
        /// <summary>
        /// Grows or shrinks the view's HeightRequest from one height to another over length
        /// milliseconds, one step every rate milliseconds. A second call on the same view replaces
        /// the running one.
        /// </summary>
        public static void Expand(VisualElement view, int from, int to, int length, int rate, Easing easing)
        {
            var animation = new Animation(v => view.HeightRequest = v, from, to, easing);
            animation.Commit(view, nameof(Expand), (uint)rate, (uint)length);
        }
    }
}
