/*
 * Supported interface languages: French and English.
 */
namespace BLM21.Enumerable
{
    public enum Lang
    {
        Fr,
        En
    }
}
