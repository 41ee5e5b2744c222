namespace Focus.Common.DataStructs
{
    /// <summary>
    /// MasterExceptionGroup: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum MasterExceptionGroup
    {
        StockDevtn2_DirectQCApproval = 1,
        StockDevtn2_FloorReceiptApprovalProd = 2,
    }
}
