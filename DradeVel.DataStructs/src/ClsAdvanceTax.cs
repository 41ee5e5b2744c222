namespace DradeVel.DataStructs
{
    /// <summary>
    /// A row of the GST on an advance received or paid: the product, the amount and the CGST,
    /// SGST, IGST and cess rates, with the voucher's date, the company's state and the shipping
    /// place of supply the advance-tax window starts from, the place of supply chosen (iStateCode)
    /// and whether the amount includes the tax (iInclusiveTax not 0).
    /// </summary>
    public class ClsAdvanceTax
    {
        public int iProduct { get; set; }
        public decimal dAmount { get; set; }
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public decimal IGST { get; set; }
        public decimal Cess { get; set; }
        public int iDocDate { get; set; }
        public int iCompStateCode { get; set; }
        public int iShippingPOS { get; set; }
        public int iStateCode { get; set; }
        public int iInclusiveTax { get; set; }
    }
}
