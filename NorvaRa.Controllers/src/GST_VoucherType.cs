namespace NorvaRa.Controllers
{
    /// <summary>
    /// The e-invoice mapping sections (iBDSIPRE of cGST_EInvoiceSectiondetails) that piece EInvoiceEWBJson reads
    /// for the e-way bill values taken from the e-invoice: the same five sections BLEInvoice reads
    /// for that job (EINVOICEMAPPING's buyer 1, dispatch 2, ship-to 3, shipping bill/port 7, e-way
    /// bill 8), in the order the piece lists them.
    /// </summary>
    public enum GST_VoucherType
    {
        Invoice = 1,
        Purchase = 2,
        Journal = 3,
        PurchaseOrder = 7,
        Payment = 8
    }
}
