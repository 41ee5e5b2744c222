namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// Which id LoadVoucherById is given. Callers name the same kind of id in several spellings;
    /// each spelling has the value of its kind.
    /// </summary>
    public enum LoadTransactionBy
    {
        /// <summary>The voucher's header id (tCore_Header_0.iHeaderId).</summary>
        HeaderId = 0,
        ById = HeaderId,
        Id = HeaderId,
        ID = HeaderId,
        IdGiven = HeaderId,
        LoadById = HeaderId,
        VoucherId = HeaderId,
        VoucherTypeId = HeaderId,
        vid = HeaderId,
        BackTrackId = HeaderId,

        /// <summary>The id of one of the voucher's rows (tCore_Data_0.iTransactionId).</summary>
        TransactionId = 1,
        TransactionID = TransactionId,
        LoadbyTransId = TransactionId,
        ByTransaction = TransactionId,
        ReferenceNo = TransactionId,

        /// <summary>The body id of one of the voucher's rows (tCore_Data_0.iBodyId).</summary>
        BodyId = 2,

        /// <summary>A link reference (tCore_Links_0.iRefId) of one of the voucher's rows.</summary>
        RefId = 3
    }
}
