namespace DradeVel.UI
{
    /// <summary>
    /// The header flag BL_General.CheckVoucherHdrBodyFlds takes for the e-invoice's header fields (1, as its other callers pass it).
    /// </summary>
    public enum GSTPrefFields
    {
        e_Invoice = 1
    }
}
