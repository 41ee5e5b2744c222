namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Formula behaviours of a voucher field (VWVoucherFields.FormulaBehaviour).
    /// </summary>
    public static class Formula
    {
        /// <summary>The field has no formula behaviour (the value the other callers set as 0).</summary>
        public const int None = 0;
    }
}
