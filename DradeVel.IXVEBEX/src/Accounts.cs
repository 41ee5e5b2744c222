using Focus.Common.DataStructs;

namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// The voucher types DataImportExportW.GetSalesPurchaseData checks a voucher mapping against:
    /// the sales (3328) and purchase (768) invoices and the debit note as the source gives them
    /// (VoucherTypes), the credit note, returns, delivery and receipt notes as VTTYPE holds them.
    /// </summary>
    public static class Accounts
    {
        public const int SalesInvoice = (int)VoucherTypes.TaxableSales;
        public const int PurchaseInvoice = (int)VoucherTypes.Purchases;
        public const int SalesReturn = (int)VTTYPE.SALES_RETURN;
        public const int PurchaseReturn = (int)VTTYPE.PURCHASE_RETURN;
        public const int DeliveryNote = (int)VTTYPE.DELIVERY_NOTE;
        public const int ReceiptNote = (int)VTTYPE.RECEIPT_NOTE;
        public const int cCreditNoteVoucher = (int)VoucherTypes.CreditNote;
        public const int cDebitNoteVoucher = (int)VoucherTypes.DebitNote;
    }
}
