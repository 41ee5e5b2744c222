namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The master a data-sync status names (SyncStatus.iDocumentType): the master type ids
    /// (account 1, product 2, unit as MasterTypes); a vendor and an account category are
    /// accounts.
    /// </summary>
    public enum DocumentType
    {
        ACCOUNT = MasterType.Account,
        AccountMaster = ACCOUNT,
        VENDOR = ACCOUNT,
        AccountCategoryClassification = ACCOUNT,
        PRODUCT = MasterType.Product,
        ProductMaster = PRODUCT,
        UNIT = MasterTypes.Unit,
        Unit = UNIT
    }
}
