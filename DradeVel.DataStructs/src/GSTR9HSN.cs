/*
 * One goods line keyed by HSN and Units, with decimal Quantity, Rate, taxable value and tax
 * amounts, tagged by Document and the RMonth text.
 */
namespace DradeVel.DataStructs
{
    public class GSTR9HSN
    {
        public string Document { get; set; }
        public string HSN { get; set; }
        public string Units { get; set; }
        public decimal Quantity { get; set; }
        public decimal Rate { get; set; }
        public decimal CGSTAmount { get; set; }
        public decimal SGSTAmount { get; set; }
        public decimal IGSTAmount { get; set; }
        public decimal Cess { get; set; }
        public decimal TaxableValue { get; set; }
        public string RMonth { get; set; }
    }
}
