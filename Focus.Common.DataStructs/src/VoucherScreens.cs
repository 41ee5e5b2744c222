namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Voucher screens an alert opens (mCore_Alert.iScreenId): the inter-company vouchers'
    /// checker (006's DataSyncInboxOutbox). No source gives the number.
    /// </summary>
    public enum VoucherScreens
    {
        InterCompanyChecker = 1
    }
}
