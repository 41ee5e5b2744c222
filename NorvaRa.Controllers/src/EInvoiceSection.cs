namespace NorvaRa.Controllers
{
    /// <summary>
    /// The e-invoice mapping's fields that the e-invoice print reads (iBDSIPRE of the mapping's rows).
    /// No source gives the numbers: numbered in order.
    /// </summary>
    public enum EInvoiceSection
    {
        Round_Off_Amount,
        Discount,
        Other_Charges,
        Shipping_Bill_No,
        Port_Code
    }
}
