// Stand-in for the phone's screen (Device.Info): a 360 x 780 phone at density 3, held upright.
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BLM21.Host
{
    public class HostDeviceInfo : DeviceInfo
    {
        public const double Width = 360;
        public const double Height = 780;
        public const double Density = 3;

        public HostDeviceInfo()
        {
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => new Size(Width * Density, Height * Density);

        public override Size ScaledScreenSize => new Size(Width, Height);

        public override double ScalingFactor => Density;
    }
}
