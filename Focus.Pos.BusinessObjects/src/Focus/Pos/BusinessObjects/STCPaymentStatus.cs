/*
 * Payment states as a byte: Pending 1, Paid 2, Cancelled 4, Expired 5; 0 and 3 are unnamed.
 */
namespace Focus.Pos.BusinessObjects
{
    public enum STCPaymentStatus : byte
    {
        Pending=1,
        Paid=2,
        Cancelled=4,
        Expired=5
    }
}
