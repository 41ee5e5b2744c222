/*
 * Declares a public HirePurchaseSale class with no fields, methods or behavior.
 */
namespace Focus.CreditManagement.BL
{
    public class HirePurchaseSale
    {
    }
}
