namespace Focus.Common.DataStructs
{
    /// <summary>
    /// VTDOCTYPE: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum VTDOCTYPE
    {
        BorrowedInwardSlip = 1,
        PackingSlip = 2,
    }
}
