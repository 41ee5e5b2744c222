namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Voucher types by name (iVoucherType), the classes of VTTYPE where one is the same kind (receipt, payment, debit/credit note, sales, purchase, material receipt, purchase order, stock journal, receipt note, delivery); the others take free classes (no source).
    /// </summary>
    public enum EnumVoucherType
    {
        ReceiptVoucher = 0x1200,
        DebitNote = 0x0500,
        PaymentVoucher = 0x1300,
        CreditNote = 0x0600,
        SalesVoucher = 0x1800,
        PurchaseVoucher = 0x0900,
        PhysicalStock = 0x3E00,
        MaterialIn = 0x2000,
        MaterialOut = 0x3F00,
        Purchase_Order = 0x0300,
        Stock_Journal = 0x1F00,
        JobWorkOrder = 0x4600,
        Receipt_Purchase_Order = 0x1900,
        Delivery_Sales_Order = 0x1D00,
        OtherDocument = 0x4700
    }
}
