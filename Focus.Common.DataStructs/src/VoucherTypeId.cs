namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Voucher type ids by class (the high byte of iVoucherType), as 028's grdAdjustExchange
    /// filters the journals it posts with: the ids of VoucherTypes.
    /// </summary>
    public enum VoucherTypeId
    {
        Journal = VoucherTypes.Journal
    }
}
