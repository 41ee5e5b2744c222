namespace DradeVel.UI
{
    /// <summary>
    /// An RCM voucher type's kind (the Tag of BLPreferences.GetRCMVouchersSections: 0 purchase, 1 payment, as its query gives PurPmtType).
    /// </summary>
    public enum RcmVoucherType
    {
        Purchase = 0,
        Payment = 1
    }
}
