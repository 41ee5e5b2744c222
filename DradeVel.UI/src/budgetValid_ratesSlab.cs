namespace DradeVel.UI
{
    /// <summary>
    /// The rate slab ClsDradeVel.VoucherValidation hands InvoiceValidation.ProductValidation from that date; no source gives it: numbered in order.
    /// </summary>
    public enum budgetValid_ratesSlab
    {
        budget28 = 0
    }
}
