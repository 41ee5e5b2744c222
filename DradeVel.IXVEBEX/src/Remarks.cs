namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// The remark codes of the voucher-mapping fields (GSTFieldsMapping.sRemarks) that
    /// DataImportExportW.GetSalesPurchaseData looks for: the bill number, date, and the bill of
    /// entry number and value. No source gives the stored codes: each is its own name, in the
    /// upper-case form of the one code the pieces spell out ("CGSTSGSTIGSTCESS").
    /// </summary>
    public static class Remarks
    {
        public const string BILDETAIL = "BILDETAIL";
        public const string BILDATE = "BILDATE";
        public const string BILNUMBER = "BILNUMBER";
        public const string BILVALUE = "BILVALUE";
    }
}
