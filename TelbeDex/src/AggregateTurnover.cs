/*
 * Two plain property bags: one holds a product's name, HSN, units, codes and flags as strings, and
 * the other pairs a GSTIN and master id with a decimal turnover and an integer condition flag.
 */
namespace TelbeDex
{
    public class ValidateProduct
    {
        public string Name { get; set; }
        public string HSN { get; set; }
        public string Units { get; set; }
        public string FUnits { get; set; }
        public string ProductCode { get; set; }
        // Mostly we use ProdCategory alone to map
        public string ProdCategory { get; set; }

        public string EComProduct { get; set; }
        public string IsService { get; set; }
    }
    public class AggregateTurnover
    {
        public int MasterId { get; set; }
        public string GSTIN { get; set; }
        public decimal dAggregateTurnover { get; set; }
        public int iTurnoverConditionFlag { get; set; }
    }
}
