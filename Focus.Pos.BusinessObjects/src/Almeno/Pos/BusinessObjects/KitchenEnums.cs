/*
 * KOT stages from New (0) to Served (3), and a byte-sized start/stop choice for kitchen products.
 */
namespace Focus.Pos.BusinessObjects
{
    public enum KOTStatus
    {
        New = 0,
        Ordered = 1,
        Prepared=2,
        Served=3
    }
    public enum KitchenProductStatusToChange : byte
    {
        Start,
        Stop
    }
}
