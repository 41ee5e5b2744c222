namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// The mode DataImportExportW posts imported vouchers in (Transactions.PostVoucher's second
    /// argument). No source gives the number: numbered in order.
    /// </summary>
    public enum EntryMode
    {
        Add
    }
}
