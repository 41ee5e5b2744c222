namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference field ids of the LetterOfCredit category (named by the preference field captions); the source names none.
    /// </summary>
    public enum LetterOfCredit
    {
        /// <summary>The voucher types of the LC's margin and release receipts; numbered in order.</summary>
        MarginReceiptType,
        ReleaseReceiptType
    }
}
