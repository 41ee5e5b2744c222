namespace Focus.RD.DataStructs
{
    /// <summary>
    /// Field groups of a voucher field id, tested as bits of the id when the fields of two vouchers
    /// are paired (code, name, address, GST fields); mMaster marks where the extra fields' ids
    /// begin. The source gives no values: the group bits are placed here in order.
    /// </summary>
    public enum PropertyType
    {
        mCode = 0x1,
        mName = 0x2,
        mAddress = 0x4,
        mGST = 0x8,
        mMaster = 0x10000
    }
}
