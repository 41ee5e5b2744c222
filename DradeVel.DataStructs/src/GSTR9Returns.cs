/*
 * One entry with the same classification and decimal amounts as GSTR9RctPmts plus ExportType,
 * TypeofPurchase and an integer PlaceofSupply; the two classes share no base type, so a field
 * added to one does not appear in the other.
 */
namespace DradeVel.DataStructs
{
    public class GSTR9Returns
    {
        public string Document { get; set; }
        public string BusinessType { get; set; }
        public int TypeofTaxpayers { get; set; }
        public string ExportType { get; set; }
        public string TypeofPurchase { get; set; }
        public string ProdCategory { get; set; }
        public string ProdType { get; set; }
        public decimal CGSTAmount { get; set; }
        public decimal SGSTAmount { get; set; }
        public decimal IGSTAmount { get; set; }
        public decimal Cess { get; set; }
        public decimal TaxableValue { get; set; }
        public string RMonth { get; set; }
        public int PlaceofSupply { get; set; }
    }
}
