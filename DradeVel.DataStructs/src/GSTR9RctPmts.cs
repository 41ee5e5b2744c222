/*
 * One entry classified by BusinessType, the integer TypeofTaxpayers and product category and type,
 * with decimal taxable value and tax amounts, tagged by Document and RMonth.
 */
namespace DradeVel.DataStructs
{
    public class GSTR9RctPmts
    {
        public string Document { get; set; }
        public string BusinessType { get; set; }
        public int TypeofTaxpayers { get; set; }
        public string ProdCategory { get; set; }
        public string ProdType { get; set; }
        public decimal CGSTAmount { get; set; }
        public decimal SGSTAmount { get; set; }
        public decimal IGSTAmount { get; set; }
        public decimal Cess { get; set; }
        public decimal TaxableValue { get; set; }
        public string RMonth { get; set; }
    }
}
