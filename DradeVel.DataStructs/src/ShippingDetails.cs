namespace DradeVel.DataStructs
{
    /// <summary>
    /// Where the GST preferences take the shipping address from (iShippingDetails): none (0), a
    /// separate ship-address master (1, with iShipAddIsASeperateMaster) or the voucher's own
    /// shipping details (2), as the e-way bill and e-invoice screens compare it (the e-way bill popup
    /// names them UseShipMaster/MultipleBillingDetails and UseShipAddress/TransactionLevel).
    /// </summary>
    public enum ShippingDetails
    {
        ShippingDetailsOnly = 1,
        AllDetails = 2,
        UseShipMaster = 1,
        UseShipAddress = 2,
        MultipleBillingDetails = 1,
        TransactionLevel = 2
    }
}
