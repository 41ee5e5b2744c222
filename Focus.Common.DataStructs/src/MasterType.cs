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
        QCReason,
        SupplierMaster,
        // MasterGeneration's names: the account and item masters, and the unit, bin and fixed-asset
        // masters with the ids MasterTypes gives them (unit 11, bin 12 as the stock screens store them).
        BaseAccount = Account,
        Item = Product,
        Unit = MasterTypes.Unit,
        Bin = MasterTypes.Bins,
        FixedAsset = MasterTypes.FixedAssetMaster,
        // 028's skid labels: the entry types whose prefixes number the skids, and the logo a
        // label's image field shows; numbered on.
        EntryType,
        TableLogo,
        // 010's quantity-wise allocation: every master type, the general masters; numbered on
        All,
        GeneralMaster,
        // 006's PriceBook: an organization (an account of the vendor or customer tag); numbered on.
        Organization = GeneralMaster + 1,
        // 008's stock reconciliation: the FA tags are the masters whose type id is above this one;
        // numbered on past 006's Organization.
        FATagGroup = GeneralMaster + 2,
        // the voucher entry screen's names; no source gives their numbers: numbered on
        ItemType = 25,
        // 032's GST pages: the sub-ledger master (50, as MaintainBy and the pages that ask
        // GetMasterName for 50 give it), whose own name they show in place of "Sub Ledger".
        SubLedger = 50,
        Delivery_Address = SubLedger,
        // 028's hire-purchase sale: no master type; a field whose master type is above it is a
        // master look-up
        Default = TVAT,
        // 010's assigned-users control: the sales men and the gates masters it looks up;
        // numbered on
        SalesMan = 51,
        Gate = 52,
        // 028's voucher print: the product category (product filter) master; numbered on
        PctFilter = 53,
    }
}
