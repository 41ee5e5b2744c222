namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Which currency a currency-master look-up (RDMethods.GetCurrencyMaster) is about: the
    /// voucher's transaction currency. No source gives the number.
    /// </summary>
    public enum CurrencyType
    {
        Transaction
    }
}
