namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Master type ids. Account (1) and Product (2) are the ids the screens use for the account
    /// and item masters; the source gives no id for the others, so they follow in order.
    /// </summary>
    public enum MasterTypes
    {
        None = 0,
        Account = 1,
        Product = 2,
        Users,
        Mst_Book,
        LC,
        PaymentTermType,
        ProdOrder,
        Process,
        MasterTransaction,
        Currency,
        Unit,
        Bins,
        StringList,
        StockItemMaster,
        Storer,
        Portaluser,
        Ledger,
        LHCUsers,
        FixedAssetMaster,
        BranchTransfer,
        BizPartner
    }
}
