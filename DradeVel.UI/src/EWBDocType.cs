namespace DradeVel.UI
{
    /// <summary>
    /// An e-way bill's document type as the voucher's DocType field stores it (0 Tax Invoice, 1 Bill of Supply, 2 Bill of Entry, 3 Challan, 4 Credit Note, 5 Others, as the e-way bill fields list it).
    /// </summary>
    public enum EWBDocType
    {
        TaxInvoice = 0,
        BillOfSupply = 1,
        BillOfEntry = 2,
        DeliveryChallan = 3,
        CreditNote = 4,
        Others = 5
    }
}
