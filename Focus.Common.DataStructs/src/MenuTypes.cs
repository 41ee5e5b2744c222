using System;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The module a log entry, menu or alert belongs to (iModuleId). The given ids are those the
    /// alerts store (018's Alert, 011's credit alerts); the name of an id is the module's name the
    /// alert list shows. Ids nothing gives are numbered in order.
    /// </summary>
    public enum MenuTypes
    {
        CoreMaster = 1,
        Transactions = 2,
        ExtraMaster = 10,
        CreditManagement = 11,
        Credit_Management = CreditManagement,
        MaturedPdc = 15,
        FixedAsset = 18,
        MRP = 20,
        WMS = 23,
        Budget = 28,
        ProductionOrder = 29,
        External = 30,
        /// <summary>The masters module (the id the alerts store for the core masters).</summary>
        Masters = CoreMaster,
        Master = CoreMaster,
        /// <summary>The accounts' credit-limit module: its alerts are stored under the credit
        /// management module (11, 011's credit-limit alerts).</summary>
        Accounts = CreditManagement,
        /// <summary>The authorization screens' module; numbered on, no source gives it.</summary>
        Authorization = External + 1,
        /// <summary>011's reminder letters; numbered on, no source gives it.</summary>
        ReminderLetters,
        /// <summary>011's letters of credit; numbered on.</summary>
        LetterOfCredit,
        /// <summary>The credit screens' module (the letters-of-credit lists): credit management.</summary>
        Credit = CreditManagement,
        /// <summary>011's other spelling of the credit management module.</summary>
        CreditManagemet = CreditManagement,
        /// <summary>011's credit-limit screens: credit management.</summary>
        CreditLimit = CreditManagement,
        /// <summary>011's payment terms' and credit approvals' modules; numbered on, no source gives them.</summary>
        Inventory_Agriculture = LetterOfCredit + 1,
        Accounting,
        /// <summary>018's customer portal administration; numbered on, no source gives it.</summary>
        CustomerAdmin,
        /// <summary>023's quality control module (25, as its alert queries and alert-status
        /// updates write it; production is the MRP module, 20); its authorization screens are
        /// these modules too, as the choice of the authorization user table reads them.</summary>
        QualityControl = 25,
        QC = QualityControl,
        QualityControlAuthorization = QualityControl,
        Production = MRP,
        Production_AuthorizationScreen = Production,
        // The price books' modules (006's PriceBook): masters and transactions; the two books numbered on.
        CoreMasters = CoreMaster,
        MASTER = CoreMaster,
        CORE = CoreMaster,
        PriceBook = CoreMaster,
        Tran = Transactions,
        BuyingPriceBook = CustomerAdmin + 1,
        SellingPriceBook,
        // 008's budgets: its screens' modules are the budget module (28); the transactions ones are 2.
        BUDGET = Budget,
        BD = Budget,
        BudgetTransaction = Budget,
        DefineBudget = Budget,
        TransferBudget = Budget,
        CoreTransaction = Transactions,
        CoreTransactions = Transactions,
        Transaction = Transactions,
        // 008's stock reconciliation's module; numbered on.
        Stock = SellingPriceBook + 1,
        // 008's PDC conversion: its screen's module (the matured PDCs), the financial and voucher-entry
        // modules (accounting, transactions); payroll numbered on.
        PDCToVoucherConversion = MaturedPdc,
        Financial = Accounting,
        VoucherEntry = Transactions,
        Payroll = Stock + 1,
        // 008's allocation deletes: the employees' common module; numbered on.
        EMPCommon
    }
}
