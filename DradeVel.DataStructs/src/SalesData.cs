namespace DradeVel.DataStructs
{
    /// <summary>
    /// A sales invoice line of the e-way bill data exchange, posted as a sales voucher
    /// (BLPreferences.PostSalPurVoucherData takes a list of them; the members its readers use
    /// come with them).
    /// </summary>
    public partial class SalesData
    {
    }
}
