namespace Focus.RD.DataStructs
{
    /// <summary>
    /// The date formats a report column can show its dates in (stored in bits 20-23 of the
    /// column's miscellaneous flags, so at most 16). No source gives them; numbered in order.
    /// </summary>
    public enum StandardDataFormat
    {
        DDMMYYYY,
        MMDDYYYY,
        YYYYMMDD,
        DDMMMYYYY,
        DDMMYY,
        MMDDYY,
        // the date as the approval history shows it (023); numbered on
        OBJECT_DETAILS,
        // 008's budget history: the date as the database keeps it; numbered on.
        Database
    }
}
