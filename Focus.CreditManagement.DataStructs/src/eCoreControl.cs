namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// Preference categories (cCore_PreferenceVal_{year}.iCategory) the letters of credit read: 3 the bill and
    /// credit preferences, 4 the accounts ones (as Focus.Common.DataStructs.PreferenceTypeConstants gives them).
    /// </summary>
    public enum eCoreControl
    {
        AccountsCombined = 3,
        AccountingCore = 4
    }
}
