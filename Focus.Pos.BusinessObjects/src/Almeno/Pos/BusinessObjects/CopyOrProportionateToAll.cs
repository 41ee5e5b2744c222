/*
 * Byte-sized choice to copy a value to all, or spread it proportionately.
 */
namespace Focus.Pos.BusinessObjects
{
    public enum CopyOrProportionateToAll : byte
    {
        CopyToAll,
        ProportionateToAll
    }
}
