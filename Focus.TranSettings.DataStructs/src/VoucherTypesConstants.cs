namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The point-of-sale voucher types 022's PosVoucherEditLayout compares a voucher type with: the
    /// pre-order and the restaurant order, the voucher types 030's POS set-up (Preference) creates
    /// as Constants.Vouchertype.
    /// </summary>
    public static class VoucherTypesConstants
    {
        public const int PreOrder = (int)Constants.Vouchertype.PreOrder;
        public const int Restaurant = (int)Constants.Vouchertype.RestaurantOrder;
    }
}
