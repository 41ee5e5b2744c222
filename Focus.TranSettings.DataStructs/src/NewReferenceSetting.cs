namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The new-reference settings 028's bill adjustment reads (PreferenceCategories.New_Reference_Setting): whether account and product split a new or against reference, the reference master types; maintain-in-invoice-currency as 026's AutoAdjustBills reads it (11), the others numbered from 1 (no source gives them).
    /// </summary>
    public enum NewReferenceSetting
    {
        AccountNewRef = 1,
        AccountAgainstRef = 2,
        NewMasterType = 3,
        AgainstMasterType = 4,
        MaintainInInvoiceCurrency = 11,
    }
}
