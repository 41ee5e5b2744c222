namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// VoucheringPref: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum VoucheringPref
    {
        BillStatus = 1,
        LedgerTag = 2,
        OffsetLedgerTag = 3,
    }
}
