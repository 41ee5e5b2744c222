namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Master types (iMasterTypeId). Account 1 and product 2 as the masters store them; the
    /// others (the screens' master lists of RDMethods.GetMasterScreens, the settings classes'
    /// masters) have no stored number in the source and are numbered on.
    /// </summary>
    public enum MasterType
    {
        TVAT,
        Account = 1,
        Product = 2,
        CreditCardType = 3,
        Bank,
        Member,
        Debtor,
        Inventory,
        QCReason
    }
}
