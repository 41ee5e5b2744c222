/*
 * Holds one HSN summary row with quantity, totals and tax splits. TotalValue is stored as given
 * and is not computed from TaxableValue, IGST, CGST, SGST and Cess.
 */
using TelsaRix.Schema;

namespace TelbeDex
{
    public class ExcelHSN
    {
        public string HSN { get; set; }
        public string Description { get; set; }
        public string UQC { get; set; }
        public double TotalQuantity { get; set; }
        public double TotalValue { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double IGST { get; set; }
        public double CGST { get; set; }
        public double SGST { get; set; }
        public double Cess { get; set; }
    }
}
