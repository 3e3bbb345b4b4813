namespace BLM21.Enumerable
{
    /// <summary>
    /// What the lineup cards show. Information to Potential follow the order of the lineup badges;
    /// Playoffs has no badge of its own and is reached from the stats badge.
    /// </summary>
    public enum DisplayMode
    {
        Information = 0,
        Statistique = 1,
        Contract = 2,
        Potential = 3,
        Playoffs = 4,
    }
}
