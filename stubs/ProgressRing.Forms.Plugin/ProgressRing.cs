// Stand-in for the ProgressRing.Forms.Plugin package (not served here): a progress bar shown as a
// ring, holding its colours and thickness.
using Xamarin.Forms;

namespace ProgressRingControl.Forms.Plugin
{
    public class ProgressRing : ProgressBar
    {
        public static readonly BindableProperty RingProgressColorProperty =
            BindableProperty.Create(nameof(RingProgressColor), typeof(Color), typeof(ProgressRing), Color.Default);

        /// <summary>
        /// The colour of the part of the ring that shows the progress.
        /// </summary>
        public Color RingProgressColor
        {
            get { return (Color)GetValue(RingProgressColorProperty); }
            set { SetValue(RingProgressColorProperty, value); }
        }

        /// <summary>
        /// The colour of the rest of the ring.
        /// </summary>
        public Color RingBaseColor { get; set; } = Color.Default;

        public double RingThickness { get; set; } = 5;
    }
}
