/*
 * Platforms the app targets: iOS, Android, UWP and macOS.
 */
namespace BLM21.Enumerable
{
    public enum Platform
    {
        iOS,
        Android,
        UWP,
        MacOS
    }
}
