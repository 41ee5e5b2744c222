/*
 * Cashier's starting screen; OpenOrder takes value one implicitly after NewOrder.
 */
namespace Focus.Pos.BusinessObjects
{
    public enum DefaultScreenForCashier
    {
        NewOrder = 0,
        OpenOrder
    }
}
