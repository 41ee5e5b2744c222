namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Data types of fields; numbered in order.
    /// </summary>
    public enum DataType
    {
        EntityText,
        LinkedMasters,
        Dropdown,
        YesNo,
        NumericInteger,
        LookUp,
        String,
        Date,
        Master,
        Amount,
        // the voucher entry screen's names; no source gives their numbers: numbered on
        FATags = 10,
        InvTags = 11,
        Number = 12,
        Option = 13,
        // 008's allocation grids quote these kinds of extra fields as text; numbered on
        Char = 14,
        DateTime = 15,
    }
}
