namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Ids of the bill-wise fields of a print template (TransactionPrintCommon's bill-wise field
    /// list): 8 and 9 are the totals of the actual and adjusted amounts.
    /// </summary>
    public enum BILLWISE_FIELD
    {
        ACTUAL_AMT = 0,
        ADJ_AMT = 1,
        BALANCE_AMT = 2,
        DUE_DATE = 3,
        REFERENCE = 4,
        ACCOUNT = 5,
        DOC_NO = 6,
        DATE = 7,
        BILL_BASE_AMT = 8,
        NARRATION = 10,
        BILLNO = 11
    }
}
