namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// Fields of the bill and credit preferences (eCoreControl.AccountsCombined): 11 keep bills in the invoice's
    /// currency (the flag AutoAdjustBills reads).
    /// </summary>
    public enum eCoreGeneralAC
    {
        MaintainInInvoiceCurrency = 11
    }
}
