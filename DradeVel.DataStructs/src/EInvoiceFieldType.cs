namespace DradeVel.DataStructs
{
    /// <summary>
    /// The sections of the e-invoice fields mapping, valued as the mapping's iBDSIPRE (the section
    /// code the mapping window stores for each grid: buyer 1, dispatch 2, shipping 3, item 4,
    /// payment 5, reference 6, export 7, buyer's shipping 8). HeaderField is the header flag that
    /// GetFieldsId takes (1 the voucher's header fields, 0 its body).
    /// </summary>
    public enum EInvoiceFieldType
    {
        Buyer = 1,
        Dispatch = 2,
        Ship = 3,
        Item = 4,
        Payment = 5,
        Reference = 6,
        Export = 7,
        BuyerShipping = 8,
        HeaderField = 1
    }
}
