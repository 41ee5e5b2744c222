namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// Values a voucher's printed documents hand to the voucher entry screen's footer computation.
    /// </summary>
    public static class TransPrinterDocuments
    {
        /// <summary>
        /// An invoice total worked out outside the screen (0: none); when positive it takes the
        /// place of the invoice total a percentage-of-net footer is computed on.
        /// </summary>
        public static decimal ExtraCalc { get; set; }
    }
}
