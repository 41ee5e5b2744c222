namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// What a voucher save reports back to the screen (VoucherPostStatus.Messages): approvals the
    /// user may grant, warnings and stops. The source gives no stored values; None is 0 (the
    /// default of a status with no message) and the others follow in the order the voucher
    /// screen handles them.
    /// </summary>
    public enum MessagesToUI
    {
        None,
        NegativeCashApproval,
        NegativeCashWarning,
        NegativeCashStop,
        CreditLimitExceededApproval,
        CreditLimitExceededWarning,
        CreditLimitExceededStop,
        OverDueBillsApproval,
        OverDueBillsApprovalWarning,
        OverDueBillsStop,
        NegativeStockApproval,
        NegativeStockWarning,
        NegativeStockStop,
        NegativeStockApprovalReOrderLevel,
        NegativeStockWarningReOrderLevel,
        NegativeStockStopReOrderLevel,
        LCError,
        BudgetNotDefined,
        NegativeBudgetApproval,
        NegativeBudgetWarning,
        NegativeBudgetStop,
        DuplicateBatch,
        NoCogsAccount,
        BaseNotFoundForCogs,
        ExhaustedLinks,
        ExhaustedLinkTolerance,
        AlreadyCompleted,
        NoTag,
        NoFutureTrans,
        CannotAddAfter,
        CannotEditAfter,
        CannotAddAfterCutOff,
        CannotEditAfterCutOff,
        DocDateCantBePrior,
        RMAUsedInOther,
        BatchUsedInOther,
        NotSuspended,
        NotModifyAfterNewNO,
        PartyOnlyAdjBills,
        AccountTypeNoChange,
        BillsAdjOtherLocation,
        DemoTransLimit,
        DeptOnlyAdjBills,
        LockNotReleased,
        VoucherNotAvailable,
        RMANotAvailable,
        RMANotUnique,
        NoAutoTransaction,
        Base_Already_Closed,
        UniqueConstraintViolated,
        QC_Inspection_Error,
        Base_Date_Greater,
        QC_Inspection_Update_Error
    }
}
