namespace Focus.TranSettings.DataStructs
{
    public enum PreferenceCategories
    {
        DisplayDate,
        General_Com_Outlook,
        ReportDesigns_Common,
        MRP_TransactionDefaults,
        MobilePOS,
        General,
        TranVouchers,
        StartUp,
        GSTSetting,
        Miscellaneous,
        InventoryBatch,
        GSTCreditLimitSetting,
        FixedAssetsDefaults,
        MRP,
        QuotationAnalysis,
        GstrRecon,
        POS,
        AutoIndent,
        RMA,
        RFID,
        WMS,
        LetterOfCredit,
        PronghornSettings,
        Tags,
        Account,
        Budgets,
        ARAP,
        Misc,
        PDC,
        Inventory,
        Bins,
        HP,
        QA,
        Print,
        Internet,
        MailSettings,
        ABC,
        Masters,
        Info,
        Prouction,
        QualityControl,
        QC = QualityControl,
        FixedAssets,
        TempDirectories,
        DataManagment,
        VAT,
        GST,
        TDS,
        Miscelleneous,
        Multi_Currency,
        Transaction,
        TagandTheirMasters,
        Budget,
        CompanyUsers,
        Stock,
        Dates,
        Bank_Reconcilation,
        /// <summary>The numeric settings (field 0: the number of decimals the master lists show).</summary>
        Numerics,
        /// <summary>The letters of credit read field 0 of these as the company's number of decimals; numbered on.</summary>
        CompanyDecimalFormat,
        Charges,
        /// <summary>The tag preferences as the SQL of 006 reads them: category 0, field 0 the accounting tag, 1 the inventory tag.</summary>
        TAGS = 0,
        /// <summary>008's budget planning and day-end read these; no source gives their ids: numbered on from Charges.</summary>
        BUDGETS = Charges + 1,
        AccountConfiguration,
        TransactionSettings,
        Finance,
        /// <summary>008's day-end: the end-of-day and the common settings (numbered on), the miscellaneous ones.</summary>
        EOD,
        Common,
        /// <summary>The POS configuration (028's skid labels read its palletizing mode); numbered on.</summary>
        PosConfiguration,
        /// <summary>028's exchange adjustment: the forex gain/loss accounts and the multi-currency switch; numbered on.</summary>
        Accounting,
        Exchange,
        MISCELLENOUS = Miscellaneous,
        /// <summary>011's credit management: the general settings (the round-off), the GL account and the
        /// sales preferences; numbered on from Exchange.</summary>
        GeneralSettings = Exchange + 1,
        GLAccountSettings,
        SalesPreferences,
        /// <summary>010's allocation screens: the sales settings (field 1 lets outward documents be allocated to users: another name
        /// of SalesPreferences) and the purchase-order allocation (field 1 its action type; numbered on).</summary>
        Sales_Related = SalesPreferences,
        POAllocation = SalesPreferences + 1,
        /// <summary>010's budget split (the home ledger: the first day of the week), stock allocation (the
        /// transaction preferences: the fixed-asset tag) and cheque discounting; numbered on.</summary>
        HomeLedger,
        TranPreferences,
        ChequeDiscounting,
        // 006's PriceBook: the transactions' preferences (as TranVouchers).
        TransactionsPreferences = TranVouchers,
        // 008's budgets: the categories its preference reads name; no source gives the ids: numbered on.
        TransactionPurchase = ChequeDiscounting + 1,
        Todolists,
        BudgetParameters,
        BudgetMaster,
        Accounts,
        Financials,
        CoreTransactions,
        Calendar,
        BudgetingCategory,
        // 008's StockReconciliation: the rounding category (the batch/bin setting); numbered on.
        Rounding = BudgetingCategory + 1,
        // the voucher entry screen's names; no source gives their numbers: numbered on
        AlternateUnit = 91,
        Brand = 92,
        BudgetManagement = 93,
        BusinessRules = 94,
        Cogs = 95,
        CompanyOperations = 96,
        Currency = 97,
        DefaultVoucherParams = 98,
        Documents = 99,
        Exclude = 100,
        GeneralLedger = 101,
        Int_Financial = 102,
        InventoryVoucher = 103,
        InvoiceTaxInformation = 104,
        Invoicing = 105,
        ItemLevelFilter = 106,
        Manufacturing = 107,
        Master = 108,
        Options = 109,
        PLBoxTransactions = 110,
        PackMaterial = 111,
        Production = 112,
        ProductionPrefs = 113,
        Registers = 114,
        SalesSelection = 115,
        Schemes = 116,
        TermFlyings = 117,
        TransGeneral = 118,
        Transactions = 119,
        Transfers = 120,
        VOUCHERSETTINGS = 121,
        Voucher = 122,
        Vouchering = 123,
        Vouchers = 124,
        WPMS = 125,
        // 010's budget planning import: the budget plan's tag filters and tags, the inventory
        // transactions (the first day of the week); numbered on.
        BudgetPlanTagFilters,
        BudgetPlanTag,
        InventoryTransaction,
        // 028's bins popup (the bin preferences) and inward reservation (the general preferences:
        // the inventory tag; the reservation options); numbered on.
        Others,
        GeneralPreferences,
        ResOptions,
        // 008's PDC conversion: cheque discounting (as ChequeDiscounting), printing (as Print), the
        // account filter tags (the tags category); the others numbered on.
        CashChequeDiscounting = ChequeDiscounting,
        Printing = Print,
        VoucherPrinting = Print,
        AccountFilterTags = Tags,
        PersonalPreferences = ResOptions + 1,
        Finance_PostingAccounts,
        DefaultVoucherSettings,
        CompanySetup,
        ArticleSetUp,
        // 008's allocations (clsAssignedUsers): the vendor/customer settings, the formulation
        // requirement, the inventory's default tags and parameters, the quantity (decimals), the
        // pool-stock preference and the transfer settings; no source gives the ids: numbered on.
        VendorCustomer,
        FormulationRequirement,
        Inventory_DefaultTags,
        InventoryParams,
        Quantity,
        Preference,
        TransfersSettings,
        // the report preferences 028's copy-document screen reads (PreferenceCategoriesReport);
        // numbered on
        Report,
        // the reporting and display preferences 028's pending-link status reads
        // (ReportingPreferences, DisplayPreferences); numbered on
        Reporting,
        Display,
        // 010's PDC conversion reads the reverse posting from the voucher posting preferences;
        // numbered on
        VoucherPosting,
        /// <summary>028's info-panel report reads its font size and valuation preference here; numbered on.</summary>
        Retail,
        // 010's stock reconciliation reads the product masters' tag preferences here; numbered on
        ProductMaster,
        // 010's stock reconciliation reads the amount rounding's decimals here (another name)
        AmountRounding = Rounding,
        // 010's budget planning reads the account groups its report sums (numbered on) and the
        // other preferences (another name)
        AccountGroup = ProductMaster + 1,
        Other = Others,
        // 028's hire-purchase sale reads its receipt documents from the hire-purchase settings,
        // the asset register from the fixed-asset settings, the base currency from the
        // accounting settings (other names)
        HirePurchase = HP,
        AssetPurchase = FixedAssets,
        AccountingPolicy = Accounting,
        // 028's voucher print reads the mail settings and the report (ageing) preferences under
        // these names
        Emails = MailSettings,
        Reports = Report,
        // 010's day end reads the POS masters' miscellaneous preferences (another name)
        MasterPOS = POS,
        // 028's bill adjustment: the new-reference settings, the references, the global and the
        // general transaction settings, the departments and the transfer accounts; no source
        // gives their ids: numbered on from free ids
        New_Reference_Setting = 201,
        References = 202,
        TransGlobal = 203,
        Transactions_General = 204,
        Departments = 205,
        TransferAccountSettings = 206,
        // 028's barcode print: the quantity's decimals (field 0)
        QTY_ROUND = Quantity,
        // 028's reservation reads the batch expiry settings from the batch category, the inventory
        // tag from the tag category (field 1, as 006's SQL reads it) and the quantity decimals
        // from the quantity category (field 0, as the barcode print reads them)
        INV_BATCH = InventoryBatch,
        DOCUMENTS = TAGS,
        PRODUCT_DIMENSIONS = Quantity,
        // 028's VAT return screen reads its sales/purchase field texts from the VAT category
        VATText = VAT,
        // 015's ClsDradeVel reads the GST common settings (the tax calculation method) from the GST
        // category and the invoice settings from the invoicing one (other names); the voucher-specific
        // and payments/refunds registration settings: no source gives their ids, numbered on from free ids
        GSTCommon = GST,
        Invoice = Invoicing,
        VchSpecificPref = 207,
        Payementsrefundsregistration = 208,
    }
}
