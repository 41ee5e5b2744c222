namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The PDC and cheque-discounting preference fields 008's PDC conversion reads (categories PDC,
    /// CashChequeDiscounting, VoucherPrinting): the bank and contra accounts, whether the cash
    /// account is set company-wide, the discounting voucher type, the PDC voucher type and the
    /// discounted-cheque account. No source gives the ids: in order.
    /// </summary>
    public enum PDC
    {
        BankAccount,
        CashAccountSettingsGlobalLevel,
        ContraAccount,
        PDCDiscountingVoucherType,
        PDC_PDC,
        PDRDisAC
    }
}
