/*
 * Three scheme settings, each starting at 1 so that 0 has no name.
 */
namespace Focus.Pos.BusinessObjects
{
    public enum SchemeCalculationTypes
    {
        Bill = 1,
        Item = 2,
        Cumulative = 3
    }

    public enum SchemeDiscType
    {
        DiscountAmount = 1,
        Percentage = 2,
        FreeItem = 3,
        FixedPrice=4,
        DiscountVouchers = 5,        
    }

    /// <summary>
    /// Same numbers as SchemeImplementedType, which adds None at 0.
    /// </summary>
    public enum SchemeImplTypes
    {
        LineWise = 1,
        OnBill = 2,
        AtBillSettlement = 3
    }
}
