/*
 * Two visual weights, thin or fat, for styling data grids.
 */
namespace BLM21.Enumerable
{
    public enum DataGridWeight
    {
        Thin,
        Fat,
    }
}
