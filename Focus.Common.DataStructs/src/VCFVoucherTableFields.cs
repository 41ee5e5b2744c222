namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Standard fields of a voucher's header table (field ids up to 1000; user fields are numbered
    /// above). The reference number and date of an inward voucher; no source gives their ids,
    /// numbered in order.
    /// </summary>
    public enum VCFVoucherTableFields
    {
        VchInRefNo = 1,
        VchInRefDate
    }
}
