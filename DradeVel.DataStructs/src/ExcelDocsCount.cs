namespace DradeVel.DataStructs
{
    /// <summary>
    /// The voucher name the GSTR-1 screen's documents section sorts the delivery notes by.
    /// </summary>
    public partial class ExcelDocsCount
    {
        public string VoucherName { get; set; }
    }
}
