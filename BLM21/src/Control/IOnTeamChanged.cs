/*
 * Callback contract for objects that react when a team changes.
 */
namespace BLM21.Control
{
    public interface IOnTeamChanged
    {
        void OnTeamChanged();
    }
}
