namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Data types of the voucher fields the GST settings create (cCore_Fields' data type ids, as
    /// the other GST pieces number them: text 0, whole number 1, date 4 stored as an int, combo 9).
    /// </summary>
    public enum HBExcelDataType
    {
        EText = 0,
        EWholeNo = 1,
        EDate = 4,
        EComboBox = 9
    }
}
