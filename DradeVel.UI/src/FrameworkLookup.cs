namespace DradeVel.UI
{
    /// <summary>
    /// The bit of a voucher field's id that marks a header extra field (StaticResources' bit, as ClsDradeVel.VoucherValidation ORs it in by hand).
    /// </summary>
    public enum FrameworkLookup
    {
        BasicFeature = (int)Focus.Transactions.UI.StaticResources.DefaultFieldIDs.IDIsBillFirstAttributes
    }
}
