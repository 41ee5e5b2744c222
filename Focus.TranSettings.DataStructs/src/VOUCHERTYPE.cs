namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// VOUCHERTYPE: the names 028's voucher entry screen uses; no source gives their numbers: bits in name order.
    /// </summary>
    public enum VOUCHERTYPE
    {
        CashMemo = 0x00000001,
        CreditNote = 0x00000002,
        Default = 0x00000004,
        QuickOrDefMaster = 0x00000008,
        StockJournal = 0x00000010,
    }
}
