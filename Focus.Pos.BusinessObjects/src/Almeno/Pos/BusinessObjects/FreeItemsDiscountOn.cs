/*
 * Free-item discount scope numbered from one; zero matches no member.
 */
namespace Focus.Pos.BusinessObjects
{
    public enum FreeItemsDiscountOn
    {
        AnyItem=1,
        AllItems=2
    }
}
