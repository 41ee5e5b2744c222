namespace DradeVel.DataStructs
{
    /// <summary>
    /// A row of the new GST return's annexure summary (the procedure's third result, read by column
    /// name) and of the summary grids 016's NewGSTReturnsBLW builds from it: the table's serial and
    /// section, the supply (outward/inward type, business type, document type, voucher kind VType: 1
    /// sales, 2 purchases, as the summaries split them), the product's category and type, the count
    /// of documents and the amounts as text; img/bExpand are the grid's expander image and state.
    /// </summary>
    public class Annexure1Summary
    {
        public string SNO { get; set; }
        public string SectionName { get; set; }
        public string OutwardInwardSupplyType { get; set; }
        public string Typeofinwardsupplies { get; set; }
        public string NRBusinessType { get; set; }
        public string TypeofPurchase { get; set; }
        public string DocumentType { get; set; }
        public int VType { get; set; }
        public string ProdCategory { get; set; }
        public string ProdType { get; set; }
        public string NumberofRecords { get; set; }
        public string NoofInvoices { get; set; }
        public string TaxableValue { get; set; }
        public string Totaltaxablevalue { get; set; }
        public string Integratedtax { get; set; }
        public string Centraltax { get; set; }
        public string Statetax { get; set; }
        public string StateUTtax { get; set; }
        public string StatetaxUTtax { get; set; }
        public string Cess { get; set; }
        public string Totaltax { get; set; }
        public string img { get; set; }
        public string bExpand { get; set; }
    }
}
