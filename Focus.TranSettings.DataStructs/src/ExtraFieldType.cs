namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Data types of extra fields; numbered in order.
    /// </summary>
    public enum ExtraFieldType
    {
        Int,
        // the voucher entry screen's names; no source gives their numbers: numbered on
        ExtraInfo = 1,
        System = 2,
    }
}
