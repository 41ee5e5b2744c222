namespace Focus.Common.DataStructs
{
    public enum ServiceType
    {
        Option,
        Company,
        Common,
        CoreMaster,
        CoreTransaction,
        DBMnt,
        FixedAssets,
        Master,
        Synchronization,
        Home,
        WMS,
        TaxSettings,
        AuditTrails,
        FocusAuditTrails,
        OrgGroup,
        Security,
        Transaction,
        RDService,
        Scheduler,
        CommonService,
        DataManagement,
        POS,
        LocalService,
        GST,
        Masters,
        TranSettings,
        // 013's GST preferences read and save masters through the master API under this type
        // (MastersMethods.GetMasterAPIData, SaveMaster): the masters service answers it
        GeneralRequest,
        // the names 010's allocation screens give the core-transaction and transaction services
        CoreTransactions = CoreTransaction,
        TransactionRequest = Transaction,
        CoreMasters = CoreMaster,
        // the names 028's voucher entry screen gives the transaction service (it sends them
        // TransMethods), and the service that runs a query for an external module, which no
        // part answers
        Transactions = Transaction,
        TransactionsServer = Transaction,
        TranSales = Transaction,
        General = Transaction,
        TransportType = Transaction,
        Simple = Transaction,
        // the name 013's BLPreferences.RCMVoucherDataSave gives it when it reposts a voucher (TransMethods.PostVoucher)
        Trans = Transaction,
        ExternalCall = GeneralRequest + 1,
        // the name 015's GSTIN state load gives the masters service (it sends it MastersMethods)
        MasterN = Masters,
        // the name 028's pending-link status gives the report service (it sends it RDMethods)
        ReportServer = RDService,
        // the name 015's unregistered-dealer purchase gives the transaction service (it sends it
        // TransMethods.DeleteTransactions)
        TransM = Transaction,
        // the name 028's voucher entry gives the scheduler service when it queues an escalation job
        SchedulerProxy = Scheduler,
        // the names 010's stock reconciliation gives the core-transaction service (it sends it
        // CoreTransactionsMethods)
        CoreTransactionsService = CoreTransaction,
        TP_TRANSACTION_CONFIG = CoreTransaction,
        // the names 010's budget planning gives it (it sends them CoreTransactionsMethods)
        CORETRANSACTION = CoreTransaction,
        CoreTransactionService = CoreTransaction,
        TRAN = CoreTransaction,
        TModule = CoreTransaction,
        // the names 010's budget plan gives it (it sends them CoreTransactionsMethods)
        CoreTransactionsMethod = CoreTransaction,
        Coretransaction = CoreTransaction,
        // the names 015's ClsDradeVel gives the transaction service (it sends it TransMethods.DeleteVouchers,
        // DeleteByPrefix) and the masters service (MastersMethods.GetMasterAPIInfo)
        TransactionService = Transaction,
        ScriptsStatic = Transaction,
        FocusDesign = Masters
    }
}
