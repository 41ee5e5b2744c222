/*
 * Scheme voucher side: Sales is 0 and Purchases 1.
 */
namespace Focus.Pos.BusinessObjects
{
    public enum SchemeVoucherType
    {
        Sales = 0,
        Purchases = 1,
    }
}
