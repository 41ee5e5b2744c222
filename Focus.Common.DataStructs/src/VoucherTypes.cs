namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Voucher type ids (iVoucherType). Given by the source: purchases 768 and sales 3328 (the
    /// pending-bill voucher types of the reminders), receipts 4608 and payments 4864 (the voucher
    /// types unadjusted cheques are loaded from), debit note 0x0500 (FConvert's inward classes).
    /// Credit note and journal are compared with a voucher type's class (VoucherType &amp; 0xFF00),
    /// so they are class codes; the source gives neither, so they take free ones. DebitNotet is
    /// PostInterest's spelling.
    /// </summary>
    public enum VoucherTypes
    {
        Purchases = 768,
        TaxableSales = 3328,
        Receipt = 4608,
        Payment = 4864,
        DebitNote = 1280,
        DebitNotet = DebitNote,
        CreditNote = 0x0600,
        Journal = 0x1000,
        DOCUMENT_MASTERS = 2,
        ACCOUNT_MASTER = 1,
        PRODUCT_MASTER = 2,
        // 011's last-sale query compares classes: the sales class (TaxableSales') and the retail-sale
        // class, which no source gives: a free class code.
        rSale = TaxableSales,
        rRetailSale = 0x0E00,
        // the voucher entry screen's names; no source gives their numbers: numbered on
        AnonymousConsumptionIssue = 4878,
        AnonymousProductionIssue = 4879,
        AnonymousProductionReceipt = 4880,
        AnonymousRawMaterialsReturn = 4881,
        AnonymousReceiptFromProcess = 4882,
        CNOTE = 4883,
        Contra = 4884,
        ContractorConsumptionIssue = 4885,
        ContractorProductionReceipt = 4886,
        ContractorReceiptFromProcess = 4887,
        JournalOrder = 4888,
        PackingMerge = 4889,
        PackingMergeCF = 4890,
        PackingMergeCFOut = 4891,
        PackingMergeOut = 4892,
        PackingSplitCFIn = 4893,
        PackingSplitIn = 4894,
        PurchaseInvoice = 4895,
        PurchaseOrder = 4896,
        SalesInvoice = 4897,
        SalesOrder = 4898,
        // 008's PDC conversion: the credit (credit-note) class it lists receipts as, and the
        // post-dated receipt class, which no source gives: a free class past VTTYPE's.
        Credit = CreditNote,
        PDR = 0x5100,
        // 008's warehouse allocations (clsAssignedUsers) compare voucher classes: the material receipt
        // (receiving, the receipt voucher type 8960 its gate-in reads), the put-away (12032 as its
        // put-away screen reads), the material consumption (picking: the pick list's 11008) and the
        // bin transfer (the move, 9984) as the source gives them; the replenishment (request),
        // rework and QC clearance classes: no source, free class codes
        Material_Receipt = 8960,
        Put_Away = 12032,
        Material_Consumption = 11008,
        BinTransfer = 9984,
        Replenish = 0x5500,
        ReplinishMentRequest = Replenish,
        Rework = 0x5600,
        QCClearance = 0x5700
    }
}
