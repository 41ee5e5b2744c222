namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The kind of voucher BLPreferences.VoucherAddInFieldsCreation adds GST fields for (iTypeofVoucher).
    /// Its callers (015's voucher field mapping, 016's BLGeneralW.SectionDetailsSave/.VoucherTypeSectionSave) pass the base voucher class of
    /// the voucher's list: 3328 sales, 768 purchases, 3840 debit notes, 4096 credit notes, 4608 and 4864
    /// (receipts and payments, as 028's voucher entry and cheque screens number them), -1 none.
    /// Assembly, stock journal and journal are passed by no caller and take free class codes.
    /// </summary>
    public enum FTypeOfVoucher
    {
        Sales = 3328,
        DebitNote = 3840,
        CreditNote = 4096,
        Receipt = 4608,
        Payment = 4864,
        Assembly = 0x5200,
        StockJournal = 0x5300,
        Journal = 0x5400
    }
}
