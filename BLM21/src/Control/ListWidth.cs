/*
 * Column width categories for list layouts, from name and contract columns to stat columns.
 */
namespace BLM21.Control
{
    public enum ListWidth
    {
        Name,
        Contract,
        Position,
        DoubleStat,
        Potential,
        Status,
        TripleStat,
        TradeValue,
        SingleStat,
        Six,
        Seven,
    }
}
