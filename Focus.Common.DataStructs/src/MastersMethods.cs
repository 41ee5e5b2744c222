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
        SetSnoozeTime,
        // 013's GST preferences: the GST fields of the shipping-address, GST tag and e-commerce
        // masters, and one extra field (018's MasterCustomization)
        GSTFieldCreationShippingAddress,
        GSTFieldCreationGSTTag,
        GSTFieldCreationECom,
        SaveExtraField,
        // the master fields (header and body) of a master type, as 013's e-invoice settings ask the masters service
        GetMasterHeaderBodyFields,
        // a master record saved through MasterGeneration's API save (013's GST preferences: SaveMaster; 015's GSTIN state: Save)
        SaveMaster,
        Save,
        // a master record read through MasterGeneration's API read (013's GST preferences: master
        // type, master id, language, alternate language, tree, with product attributes)
        GetMasterAPIData,
        // 013's e-way bill settings: the GST fields of the master type the tag names; a master
        // record (MasterAPI) saved as SaveMaster saves it
        MasterExtraFieldsCreation,
        SaveMasterFromJSON,
        // the voucher entry screen's names; no source gives their numbers: numbered on
        IItemValuation,
        MasterVariable,
        // 015's GSTIN state load reads an account through it with GetMasterAPIData's arguments
        // (master type, master id, language, alternate language, tree, attributes)
        Master = GetMasterAPIData,
        // 028's voucher print: the company's extra fields (logo and the others); numbered on
        CompanyExtraFields = MasterVariable + 1,
        // 010's stock reconciliation: a master's id by its name or code (table given), a master
        // of a master type by one field (code or name); numbered on
        GetExistingMasterIdBN,
        SearchMasterIdBySingleField,
        // 015's ClsDradeVel reads an account or ship-to master through it with GetMasterAPIData's arguments
        GetMasterAPIInfo = GetMasterAPIData
    }
}
