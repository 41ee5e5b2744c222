namespace DradeVel.DataStructs
{
    /// <summary>
    /// What the GSTR-1 screen's documents section reads on a voucher (015's grdMainGSTR1.SaveJson).
    /// </summary>
    public partial class VoucherDocs
    {
        public bool IsCancelled { get; set; }
        public string ReferenceId { get; set; }
    }
}
