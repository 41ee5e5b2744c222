namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Voucher field data types beyond the master data types; numbered in order.
    /// </summary>
    public enum VDATATYPE
    {
        RICHTEXT,
        MULTILINETEXT
    }
}
