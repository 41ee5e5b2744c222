namespace DradeVel.UI
{
    /// <summary>
    /// The date (packed as year·65536+month·256+day) from which ClsDradeVel.VoucherValidation validates products against the budget's 28% slab; no source gives it: numbered in order.
    /// </summary>
    public enum budget_rateslab_Implement
    {
        IGST28 = 0
    }
}
