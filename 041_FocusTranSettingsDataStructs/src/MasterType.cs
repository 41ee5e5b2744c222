namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Master types (iMasterTypeId): account 1 and product 2 as the masters store them; the others have no source and are numbered on.
    /// </summary>
    public enum MasterType
    {
        Account = 1,
        CreditCardType = 3,
        Bank,
        Member,
        Debtor,
        Inventory,
        QCReason,
        Product = 2
    }
}
