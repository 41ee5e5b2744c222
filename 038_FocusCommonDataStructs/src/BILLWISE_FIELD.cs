namespace Focus.Common.DataStructs
{
    public enum BILLWISE_FIELD
    {
        DATE,
        NARRATION,
        BILLNO,
        ACTUAL_AMT,
        ADJ_AMT,
        BALANCE_AMT,
        DUE_DATE,
        REFERENCE,
        DOC_NO,
        ACCOUNT,
        BILL_BASE_AMT
    }
}
