namespace Focus.Common.DataStructs
{
    /// <summary>
    /// VWHeaderFileds: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum VWHeaderFileds
    {
        AgainstAuthCopy = 1,
        BillDiscountAmount = 2,
        Currency = 3,
        Party1 = 4,
        Party2 = 5,
        SortOrder = 6,
        Vouchers = 7,
    }
}
