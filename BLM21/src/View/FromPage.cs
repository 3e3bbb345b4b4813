/*
 * Pages a view can be opened from; HomePage shares the value of Office.
 */
namespace BLM21.View
{
    public enum FromPage
    {
        Office,
        HomePage = Office,
        Calendar,
        TournamentWJC,
        TournamentWC,
        Playoffs,
    }
}
