namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Voucher type kinds; numbered in order. The voucher classes (compared with
    /// iVoucherType &amp; 0xFF00, as 018's master customization does) take VTTYPE's values.
    /// </summary>
    public enum VoucherType
    {
        STOCKTRANSFEROUT,
        Sales = VTTYPE.SALES,
        Purchase = VTTYPE.PURCHASE,
        SalesReturn = VTTYPE.SALES_RETURN,
        ManualJournal = VTTYPE.JOURNAL,
        // receipts, as VoucherTypes numbers them
        Receipt = VoucherTypes.Receipt,
        // the warehouse and production documents 010's quantity-wise allocation asks the pending
        // work of (gate entry, CWP, PLD and its transfer, QC, machine packing, IPD, the CWP and
        // breaking controls); no source gives their numbers: numbered on
        GateEntry,
        CWP,
        PLD,
        PLDTRF,
        QC,
        MachinePacking,
        IPD,
        CWPControl,
        BreakingControl,
        // the documents 008's allocation screens read the fields of (purchase indent, formulation
        // requirement, stock requisition); numbered on
        PurchaseIndent,
        Formulation,
        StockRequisition,
        // 010's day end posts its differences through the voucher its EOD preference names:
        // a journal or a credit note (VoucherTypes' classes)
        JournalVoucherOnPosting = VoucherTypes.Journal,
        CreditNoteVoucher = VoucherTypes.CreditNote,
        // 010's PDC voucher details: the journal class a converted voucher type is compared with
        JournalVoucher = VoucherTypes.Journal,
    }
}
