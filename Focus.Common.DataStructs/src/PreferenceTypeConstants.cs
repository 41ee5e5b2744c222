namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Preference categories (cCore_PreferenceVal_{year}.iCategory): 3 holds the bill and credit
    /// preferences (the reference master types and the maintain-in-invoice-currency flags 11/12
    /// that AutoAdjustBills reads), 4 the accounts ones (field 10 the base currency).
    /// </summary>
    public static class PreferenceTypeConstants
    {
        public const int CreditManagement = 3;
        public const int Account = 4;
    }
}
