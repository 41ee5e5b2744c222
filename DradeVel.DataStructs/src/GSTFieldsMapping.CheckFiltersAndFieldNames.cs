namespace DradeVel.DataStructs
{
    /// <summary>
    /// The members of GSTFieldsMapping (014) that the GST field check filters on: the mapping's
    /// order (a negative order is not checked) and the voucher column type (3 is not checked).
    /// </summary>
    public partial class GSTFieldsMapping
    {
        public int iOrderBy { get; set; }
        public int iVoucherColumnType { get; set; }
        // the field's name in the voucher, its dictionary key (GRB.TOTAL, BILLNO, …), and the
        // section and return it is mapped for (cGST_Sections_ sSectionName, sRetrunName)
        public string sFieldName { get; set; }
        public string sDictDesc { get; set; }
        public string sSectionName { get; set; }
        public string sRetrunName { get; set; }
        // the bill fields' names (Bill_No, …) and the voucher type, as BLGSTR2B reads the purchase mappings
        public string sName { get; set; }
        public int iVoucherType { get; set; }
    }
}
