/*
 * One tax summary entry: a Description with decimal CGST, SGST, IGST, Cess and taxable value,
 * tagged by the RMonth text.
 */
namespace DradeVel.DataStructs
{
    public class Taxes
    {
        public string Description { get; set; }
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public decimal IGST { get; set; }
        public decimal Cess { get; set; }
        public decimal TaxableValue { get; set; }
        public string RMonth { get; set; }
    }
}
