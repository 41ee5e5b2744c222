namespace Focus.CoreTransaction.BL
{
    /// <summary>
    /// Preference field ids of the calendar category Budget reads (the quantity's decimals); no
    /// source gives the number. Kept beside Budget: Focus.TranSettings.BL has a Calendar class.
    /// </summary>
    public enum Calendar
    {
        QtyDecimal
    }
}
