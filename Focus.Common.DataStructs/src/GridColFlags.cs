namespace Focus.Common.DataStructs
{
    /// <summary>
    /// GridColFlags: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum GridColFlags
    {
        ALLOW_DUPLICATE_ROW = 1,
        CN_APPLICABLE_FOR_GTA = 2,
        DIS_AS_BILL_REF = 3,
        DIS_AS_TRAN_REF = 4,
        INIT_AS_CREDIT = 5,
        INIT_AS_DEBIT = 6,
        PURCHASE = 7,
        SALES_RETURN = 8,
    }
}
