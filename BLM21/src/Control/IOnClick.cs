/*
 * Contract for a clickable element that exposes a readable and writable Text property.
 */
namespace BLM21.Control
{
    public interface IOnClick
    {
        string Text { get; set; }
    }
}
