namespace DradeVel.UI
{
    /// <summary>
    /// The GST preferences' shipping-details setting (iShippingDetails) as the e-way bill screen
    /// reads it for the printed bill: the GSTIN and legal name with the ship address of the master
    /// (1) or the ship address given on the invoice (2), the values the e-way bill popup compares
    /// the same setting with.
    /// </summary>
    public enum PrefEInvEWayBillPrintOption
    {
        DisplayGstnLegalNAmeANDShippingADDRESSAsperMaster = 1,
        DisplayShippingADDRESInvoiceOnly = 2
    }
}
