namespace TelbeDex
{
    /// <summary>
    /// The members of GSTR1Filter (031) that the GST screens' filter window sets and the GST
    /// screens filter on: the voucher type (0 for all), the business type text (empty for all)
    /// and the type of purchase (-1 for all).
    /// </summary>
    public partial class GSTR1Filter
    {
        public int VoucherType { get; set; }
        public string BusinessType { get; set; }
        public int iTypeofPurchase { get; set; }
    }
}
