namespace BLM21.Control
{
    /// <summary>
    /// Shows an interstitial ad; show defaults to true.
    /// </summary>
    public interface IAdInterstitial
    {
        void ShowAd(bool show = true);
    }
}
