namespace DradeVel.UI
{
    /// <summary>
    /// The RCM self-invoice (expense) voucher's kind among BLPreferences.GetRCMVouchersSections' tags (2, after the purchase 0 and the payment 1, as the web part's GSTRCMVoucherType numbers it).
    /// </summary>
    public enum RcmTypes
    {
        SelfInvoice = 2
    }
}
