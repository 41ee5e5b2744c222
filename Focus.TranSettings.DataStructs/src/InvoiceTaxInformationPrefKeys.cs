namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// InvoiceTaxInformationPrefKeys: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum InvoiceTaxInformationPrefKeys
    {
        InvoiceDateTypeForDueDate = 1,
    }
}
