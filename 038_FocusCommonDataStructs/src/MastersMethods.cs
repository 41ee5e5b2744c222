namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Method codes of the masters service: element 0 of the Input's parameters.
    /// </summary>
    public enum MastersMethods
    {
        ConvertImageField,
        DataMigRemDuplicate,
        DataMigRemDuplicateCurr,
        ExportMasters,
        GetAll_AuthorizationScreenInfo,
        GetExternalModules,
        GetMDIExportData,
        GetMastersList,
        GetMongoDbMigrationStatus,
        GetVoucherTypeForDataManagement,
        ImportMasters,
        ImportMstSettinFrmExpCoCodeInNewLanguage,
        ImportSettingsInfo,
        MigrateCompany,
        GetAlerts,
        SetAlertStatus,
        SetSnoozeTime
    }
}
