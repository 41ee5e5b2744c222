namespace DradeVel.DataStructs
{
    /// <summary>
    /// One body row of a credit or debit note's GST grid as the web screen posts it: the item, its
    /// unit and account, the original invoice (number, date packed as an int and as dd/MM/yyyy
    /// text, value), the reason for the note, the state, the type of purchase, the tax rates and
    /// amounts, whether the rate includes tax and whether the row is an other charge; the first
    /// row carries the voucher's JSON.
    /// </summary>
    public class CNDNTaxes
    {
        public int iProduct { get; set; }
        public int iCDUnits { get; set; }
        public int iAccount { get; set; }
        public int iStateNameb { get; set; }
        public int iResonIssNoteb { get; set; }
        public int iTypeofPurchase { get; set; }
        public int iInclusiveTaxb { get; set; }
        public int iOtherCharges { get; set; }
        public string sInvoiceNob { get; set; }
        public int iInvoiceDateb { get; set; }
        public string sInvoiceDateb { get; set; }
        public decimal InvoiceValueb { get; set; }
        public decimal Amount { get; set; }
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public decimal IGST { get; set; }
        public decimal Cess { get; set; }
        public decimal CGSTAmount { get; set; }
        public decimal SGSTAmount { get; set; }
        public decimal IGSTAmount { get; set; }
        public decimal CessAmount { get; set; }
        public string objVoucher { get; set; }
    }
}
