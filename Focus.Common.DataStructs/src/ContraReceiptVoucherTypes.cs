namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The bank receipt class a converted PDC's voucher type (& 0xFF00) is compared with (008's PDC
    /// conversion): the receipt class.
    /// </summary>
    public enum ContraReceiptVoucherTypes
    {
        BankReceipt = VTTYPE.RECEIPT
    }
}
