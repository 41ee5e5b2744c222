namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The reference preferences 028's bill adjustment reads (PreferenceCategories.References): the receivables' and payables' reference master types and maintain-in-invoice-currency flags, the field ids 026's AutoAdjustBills reads for the same settings (0, 3, 11, 12).
    /// </summary>
    public enum ReferencePrefs
    {
        AccountReceivablesRefMasterTypeId = 0,
        AccountPayablesRefMasterTypeId = 3,
        MaintainAccountReceivablesInInvoiceCurrency = 11,
        MaintainAccountPayablesInInvoiceCurrency = 12,
    }
}
