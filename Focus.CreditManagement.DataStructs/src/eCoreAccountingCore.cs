namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// Fields of the accounts preferences (eCoreControl.AccountingCore): 10 the base currency.
    /// </summary>
    public enum eCoreAccountingCore
    {
        BaseCurrency = 10
    }
}
