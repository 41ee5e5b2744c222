namespace NorvaRa.Controllers
{
    /// <summary>
    /// The kind of an RCM voucher type in the GST preferences' RCM mapping (the Tag of
    /// BLPreferences.GetRCMVouchersSections' rows), as 015's ClsDradeVel.ReverseChargeDelete reads the tags:
    /// 0 purchase, 1 payment, 2 the self-invoice (expense) voucher.
    /// </summary>
    public enum GSTRCMVoucherType
    {
        Purchase = 0,
        Payment = 1,
        Expense = 2
    }
}
