/*
 * Three image size choices: small, medium and large.
 */
namespace BLM21.Enumerable
{
    public enum ImageSize
    {
        Small,
        Medium,
        Large
    }
}
