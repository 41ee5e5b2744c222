namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// Jumps from 2 to 5, so 3 and 4 are undefined.
    /// </summary>
    public enum ScreenTypeId
    {
        BankReconcilation,
        BankReconcilationImport,
        CustomerReconcilation,
        BankDeposit = 5,
        OnlineBRS = 6,
        // 010's bank reconciliations (wndBRS, wndbankreconciliation_new, wndBRSImport): the bank
        // and the customer/vendor (PDC) reconciliations and the statement import under their names
        frmBankReconciliation = BankReconcilation,
        BankReconciliation = BankReconcilation,
        frmCustomerVendorReconciliation = CustomerReconcilation,
        PDCReconciliation = CustomerReconcilation,
        BRS = BankReconcilationImport,
        // 010's PDC voucher details (the conversion of PDC vouchers and its grid screen); no source
        // gives their numbers: numbered on
        ConversionOfPdcVouchers = 7,
        PDCScreen = 8,
        // 010's entry window (FWindow): the bank reconciliation screen as cheque clearance and the
        // bank deposit; no source gives their numbers: numbered on
        ChequeClearance = 9,
        VoucherEntryBankDeposit = 10
    }
}
