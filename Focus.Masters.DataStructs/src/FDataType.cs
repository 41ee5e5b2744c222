namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A field's data type (iDataTypeId). From the fields the code creates: 0 text (with a size),
    /// 4 a date (with the date control), 6 an amount, 8 a text without size limit, 9 a list;
    /// 3–5 are the date/time types whose defaults are DateTimeDefaultValues, 12 a link to a
    /// master. The other numbers are not in the source and are placed in the gaps.
    /// </summary>
    public enum FDataType
    {
        Text = 0,
        Integer = 1,
        BigInteger = 2,
        DateTime = 3,
        Date = 4,
        Time = 5,
        StrongDecimal = 6,
        SmallDecimal = 7,
        Memo = 8,
        Enum = 9,
        Boolean = 10,
        LargeDecimal = 11,
        Email = 13,
        DateTime2 = 16,
        DateTimeOffset = 17,
        // the voucher entry screen's names; no source gives their numbers: numbered on
        AccountBook = 33,
        // the names the GST voucher field creation (013's BLPreferences.AddInFieldsCreation) gives the types that
        // BLPreferences.VoucherFieldsCreation writes as numbers for the same fields: text 0, amount 6, list 9, master link 12
        PlainText = Text,
        DecimalNumber = StrongDecimal,
        Control = Enum,
        Tag = 12,
    }
}
