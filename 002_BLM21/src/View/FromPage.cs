namespace BLM21.View
{
    public enum FromPage
    {
        Office,
        Calendar,
        TournamentWJC,
        TournamentWC,
        Playoffs,
    }
}
