namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The program's modules as an alert (AlertStruct.ModuleId) or a scheduled task (Task.Module,
    /// tCore_Scheduler.iModuleId) names them. The masters module is the id the alerts store for
    /// the core masters (MenuTypes.Masters); its service, which the scheduler calls back
    /// (Authorization.UpdateEsclation), has the module's id, as the credit-management service's
    /// alerts carry that module's id.
    /// </summary>
    public enum Modules
    {
        Masters = (int)MenuTypes.Masters,
        MasterServices = Masters,
        // Modules implemented in a company: bits of tCore_Company_Details.iModulesImplemented
        // (the voucher wizard's tag columns).
        MFGImplemented = 0x1,
        PIImplemented = 0x2,
        // the core masters bit (028's wndSkidDefinition: starting numbers of entry types); no source
        // gives the bit
        CoreMasters = 0x4,
        // the storer master (WMS) whose groups the customer portal filters its storers by: its
        // master type id
        Storer = MasterTypes.Storer,
        // 020's MRP bits: MRP is the bit the voucher settings test (0x10); production planning and
        // vendor-managed inventory are not in the source: bits after the MRP ones 020 uses
        // (DravaTra.DataStructs.CompanyDetails, IntegrationSettingsKey).
        Mrp = 0x10,
        Production = 0x200,
        VMI = 0x400,
        // the voucher entry screen's names; no source gives their numbers: numbered on
        CRM = 0x00000008,
        PTS = 0x00000020,
        PUR = 0x00000040,
        // the POS vouchers' module the inter-company alerts name (006's DataSyncInboxOutbox); no
        // source gives its id: numbered on
        PosVoucher = PUR + 1,
    }
}
