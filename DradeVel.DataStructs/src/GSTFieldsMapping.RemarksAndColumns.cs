namespace DradeVel.DataStructs
{
    /// <summary>
    /// The section field's remark code, GSTR-1 column and type, which 016's
    /// DataImportExportW.GetSalesPurchaseData groups and filters the voucher mapping by.
    /// </summary>
    public partial class GSTFieldsMapping
    {
        public string sRemarks { get; set; }
        public string sGSTR1Columns { get; set; }
        public string sType { get; set; }
    }
}
