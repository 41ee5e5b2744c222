namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The requests of the common and option services: the first parameter of CallServeRequest,
    /// naming what the service is to do with the parameters that follow.
    /// </summary>
    public enum CommonMethods
    {
        AddToConfigureProductBom,
        BomExtra,
        BomExtraGetAll,
        FetchLinkedRecord,
        GenerateHashValue,
        GenerateProductBarCode,
        GenerateTransBarCode,
        GetBarCodeTemplates,
        GetBarcodeTemplates,
        GetBarcodeTrans,
        GetConfigureProductAttributeBom,
        GetMasterData,
        GetMasterDataIds,
        GetMasterLayout,
        GetMongoConfiguration,
        GetOptionControlData,
        GetOptionControlFields,
        GetOptionValueData,
        GetProductAttributes,
        GetRegularExp,
        GetRibbonStructure,
        GetUnitData,
        GetValueFromMasterCache,
        MongodbMigrationProcess,
        QueryFields,
        SaveOptionControlFields,
        SaveRegularExp,
        SetRibbonStructure,
        ShowBarcode,
        UpdateMongoConfiguration,
        cmGetListItems
    }
}
