namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// How a bill adjustment was asked for (no source gives the values: numbered in order).
    /// </summary>
    public enum CallingType
    {
        Default,
        Manual,
        AutoMatic,
        FIFO,
        AddingAmount,
        MSPickAdj,
        UnAdjustedBill,
        Online,
        Remote,
        External,
        Others,
        AllMethods,
        CALLTYPE_CALLCK,
        // the voucher entry screen's names; no source gives their numbers: numbered on
        Advance = 13,
        VoucherSave = 14,
    }
}
