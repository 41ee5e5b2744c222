namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Field ids of the bill-wise columns a print layout can show. The text columns have ids up
    /// to DATE; narration and bill number are text columns above it; the amounts come after, and
    /// id 9 is the adjusted amount in invoice currency, which has no name here.
    /// </summary>
    public enum BILLWISE_FIELD
    {
        ACCOUNT = 0,
        REFERENCE = 1,
        DOC_NO = 2,
        DUE_DATE = 3,
        DATE = 4,
        NARRATION = 5,
        BILLNO = 6,
        ACTUAL_AMT = 7,
        ADJ_AMT = 8,
        BALANCE_AMT = 10,
        BILL_BASE_AMT = 11
    }
}
