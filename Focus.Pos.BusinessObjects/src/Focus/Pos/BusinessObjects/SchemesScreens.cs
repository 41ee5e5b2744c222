/*
 * Scheme screens with All at 0; 3 is skipped between FreeItems and PaymentDiscount.
 */
namespace Focus.Pos.BusinessObjects
{
    public enum SchemesScreens
    {
        All = 0,
        Schemes = 1,
        FreeItems = 2,
        PaymentDiscount = 4,
        MemberDiscount = 5,
        EmployeeDiscount = 6
    }
}
