/*
 * Device size classes, from small phone up to desktop.
 */
namespace BLM21.Enumerable
{
    public enum Device
    {
        SmallPhone,
        LargePhone,
        SmallTablet,
        LargeTablet,
        Desktop,
    }
}
