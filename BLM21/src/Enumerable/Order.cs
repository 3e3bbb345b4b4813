/*
 * Sort keys for lists, each naming the kind of value compared, such as salary, percent or record.
 */
namespace BLM21.Enumerable
{
    public enum Order
    {
        Number,
        ShortName,
        Text,
        Salary,
        Potential,
        SalaryYear,
        DraftTier,
        Motivation,
        PlusMinus,
        TimeOnIce,
        Float,
        Letter,
        Percent,
        TeamStatus,
        Record,
        Size,
    }
}
