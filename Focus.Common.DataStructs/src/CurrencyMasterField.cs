namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The currency-master field a look-up (RDMethods.GetCurrencyMaster) answers with: the
    /// currency's id or its code. No source gives the numbers: numbered in order.
    /// </summary>
    public enum CurrencyMasterField
    {
        Id,
        Code
    }
}
