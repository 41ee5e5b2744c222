namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// The filter names the stock reconciliation's voucher filter uses.
    /// </summary>
    public static class TaxationCommon
    {
        /// <summary>
        /// A filter condition's comparison, numbered as FConvert.GetFilterString reads it (0 is "=").
        /// </summary>
        public enum Operator
        {
            Equal = 0
        }
    }
}
