namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// To Identify the Voucher type to be displayed in Re-print Credit Note Screen.
    /// </summary>
    public enum ReprintCreditNoteType
    {
        /// <summary>
        /// Ordinals run from 0. This enum is separate from ReprintScreen, which has a leading
        /// Normal member.
        /// </summary>
        CreditNote,
        SalesReturn,
    }

    /// <summary>
    /// To Identify the Screen 
    /// </summary>
    public enum ReprintScreen
    {
        Normal,
        SalesReturn,
        CreditNote
    }
}
