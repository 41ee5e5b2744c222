namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The methods of the report service (ServiceType.RDService), the first parameter of its
    /// requests.
    /// </summary>
    public enum RDMethods
    {
        AccountAgeing,
        ApprovalHistory,
        EndReport,
        FetchAuthHistoryDetail,
        GetCurrencyMaster,
        GetDefaultPrintableFields,
        GetLayout,
        GetListControlData,
        GetMasterFields,
        GetMasterScreens,
        GetNextPage,
        GetOrderByData,
        GetReport,
        GetReportByVoucherTypeAndSubReportWithMaster,
        GetReportData,
        GetReportLayoutIDs,
        GetReportLayouts,
        GetReportMatrix,
        GetStockByTagwise,
        GetUserContactDetails,
        GetVATFormsValue,
        RetriveOtherFields,
        SaveReportInteractiveFilter,
        Schema,
        ServedComboDataArray,
        Tables,
        UserContactDetails,
        // the links screen's layout window saves a layout (report, sub report, layout, kind,
        // the layout, user; answers the layout id); no service answers it yet
        SaveReportLayout
    }
}
