namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Preference ids of the Accounting category: the accounts the exchange adjustment (028's
    /// grdAdjustExchange) posts forex gains and losses to. No source gives the ids: numbered from 1.
    /// </summary>
    public enum AccountingPreferences
    {
        sForexGainAccount = 1,
        sForexLossAccount
    }
}
