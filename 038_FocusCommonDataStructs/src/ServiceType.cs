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
        POS
    }
}
