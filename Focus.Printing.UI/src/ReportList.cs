namespace Focus.Printing.UI
{
    /// <summary>
    /// The kinds of layout the invoice designer works on: a voucher's invoice, a layout of the
    /// voucher's body rows (skids, cartons), labels. Numbered in order; INVOICE_REPORT is the
    /// invoice under the name the barcode screen gives it.
    /// </summary>
    public enum ReportList
    {
        Invoice,
        Body,
        LabelDesigner,
        INVOICE_REPORT = Invoice
    }
}
