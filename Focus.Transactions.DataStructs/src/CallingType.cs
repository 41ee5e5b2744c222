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
        // 028's bill adjustment: the window shown (Frontend), the pick of the amount left (all
        // bills or the filtered ones); numbered on
        Frontend = 15,
        Pick = 16,
        Pick_Filtered = 17,
    }
}
