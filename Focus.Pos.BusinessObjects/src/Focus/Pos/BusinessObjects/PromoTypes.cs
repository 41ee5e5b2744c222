/*
 * Promotion kinds by position, from Normal at 0 through Reverted at 5.
 */
namespace Focus.Pos.BusinessObjects
{
    public enum PromoTypes
    {
        Normal,
        Discount,
        FreeItem,
        PromotionalMsg,
        DiscVoucher,
        Reverted
    }
}
