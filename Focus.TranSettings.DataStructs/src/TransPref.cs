namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Bill-wise preferences 028's bill adjustment reads (PreferenceCategories.Transaction): the AR and AP reference tags and the maintain-in-invoice-currency flags, the field ids 026's AutoAdjustBills reads for the same settings (0, 3, 11, 12).
    /// </summary>
    public enum TransPref
    {
        AccountReceivableTag = 0,
        AccountPaybleTag = 3,
        MaintainInInvoiceCurrency = 11,
        MaintainInInvoiceCurencyForAP = 12,
    }
}
