namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// The screen ids of this module's entry window (FWindow.Open, AlertOpen: the menu's type id
    /// picks the screen). No source gives their numbers: numbered from 1 in the order FWindow
    /// names them.
    /// </summary>
    public enum TransWindowTypes
    {
        PDCConversion = 1,
        BankReconciliation,
        PrinterConfiguration,
        BudgetPlan,
        BRSImport,
        ChequeClearance,
        AssignUsers,
        AllocteStock,
        AssignDelegates,
        StockReconciliation,
        DayIn,
        DayEnd,
        PDCVoucherDetailsGrid,
        UserDelegates,
        SalesMens,
        AllStockProduct,
        AllocateStockProduct,
        UserSalesMensStockProduct,
        UserDelegatesstockProduct,
        UserMngrDelegatesstockProduct,
        SalesMensStockProduct,
        UserCashCountersStockProduct,
        BankDeposit,
        ChequeDiscounting,
        MoveScreen,
        AutoAdjust,
        StockAllocationInwards,
        ProductMRP,
        CheckDisputeReferences,
        DeleteReservationVoucher
    }
}
