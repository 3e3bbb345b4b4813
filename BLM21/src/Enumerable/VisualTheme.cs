/*
 * Visual theme choices: light or dark.
 */
namespace BLM21.Enumerable
{
    public enum VisualTheme
    {
        Light,
        Dark
    }
}
