namespace DradeVel.UI
{
    /// <summary>
    /// Where the e-way bill's delivery address comes from (the GST preferences' iShippingDetails, 081's DeliveryAddressLinkedOptions): 1 the ledger or a separate address master, 2 given on the voucher.
    /// </summary>
    public enum EWBShippingDetails
    {
        FROMADDRESSTAG = 1,
        FROMVOUCHER = 2
    }
}
