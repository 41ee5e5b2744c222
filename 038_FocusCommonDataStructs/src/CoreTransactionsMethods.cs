namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Method codes of the core-transaction and POS services: element 0 of the Input's parameters.
    /// </summary>
    public enum CoreTransactionsMethods
    {
        CheckDayInUsebyCounter,
        CheckUserBussinessDayClosing,
        GetDayFLUser,
        GetUserLogedMachineName,
        IsRestrictPosUserCount,
        DayInGetDetails,
        DayInSave,
        GetCardTransactionAmounts,
        GetDayInDetailsForDayEnd,
        GetDenominationDetails,
        GetMovementsInCardWise,
        GetOutletTotSalesAtEODReportValue,
        GetTransactionAmounts,
        GetVoidTransactions,
        PostVoidTransaction,
        SaveDayEndInfo,
        GetBudgetPlanDetails,
        SaveGridCustomization,
        GetBankDepositData,
        SaveBankDeposit,
        GetAllPrinterConfigurations,
        SetPrinterConfig,
        DeletePrinterConfig,
        GetEmployeeDocDetails,
        BRSGetColumnNames,
        BRSGet,
        BRSPost,
        GetMoveDetails,
        SaveMovehdr,
        // 010's allocation screens (008's clsAssignedUsers does the work)
        SetSelectedColumns,
        SaveAssignedUsers,
        GetAssignedUsers,
        SetAllocationStatus,
        GetAssignedCount,
        GetAssignedProgress,
        SaveAssignedStatus,
        LoadSummaryGet,
        GetAllBRSFields,
        // 010's quantity-wise allocation
        GetPendingWork,
        SetAssignedUsersCustomization,
        GetAllocationLines,
        SetAllocationProgress,
        RemoveAllocationProgress,
        RemoveAllocation,
        GetProgress,
        GetPending,
        GetAllocationsQtyData,
        GetAllocationTypeList,
        // 010's budget split, stock allocation of inwards and cheque discounting
        DefaultSettingsMethods,
        GetCalculatedBudgetplan,
        GetVoucher,
        AllocateStock,
        FillReallocation,
        getAvailableBankDiscountLimits,
        SaveChequeDiscountingPostings,
        GetChequeDiscountingDetails,
        SaveCashDisbursementGridCutomization,
        // 010's budget planning import
        InsertImportBudgetPlanning,
        // 010's PDC conversion screens (008's PDCToVoucherConversion does the work): the PDC
        // documents' mapping read and saved, the cheques listed and converted, the grid's columns
        GetPDCDetails,
        SavePDCMappingDetails,
        LoadPDCPostFields,
        PostPDCDetails,
        GetPDCGridCustomization,
        SavePDCGridCustomization,
        // 010's EOD summary: the day end's save and the outlet's total sales file of the day
        DayEndInsert,
        getEODExcelReportBytes,
        // 010's assigned-users control (wndAssignedUsersNew): the users' lists, details and
        // line-wise allocations, their deletion, the load summary and the allocation progress
        GetAssignedUsersDetails,
        GetAssignedUsersLinewise,
        DeleteAssignedUsers,
        ExecuteLoadSummary,
        GetLoadSummary,
        GetAllocationProgress,
        SaveAllocationProgress,
        GetVouchersCountwithAllocProgress,
    }
}
