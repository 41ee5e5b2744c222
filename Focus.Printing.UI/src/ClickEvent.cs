namespace Focus.Printing.UI
{
    /// <summary>
    /// The actions the invoice designer runs for its callers (ExecuteClickEvent): print with the
    /// printer dialog (Print), print to the default printer without a dialog (PrintDirect,
    /// SilentPrint, SilentPrintFromCode), print labels (PRINT_BARCODE). Numbered in order.
    /// </summary>
    public enum ClickEvent
    {
        Print,
        PrintDirect,
        SilentPrint,
        SilentPrintFromCode,
        PRINT_BARCODE,
        // 028's voucher print: print without the printer dialog
        PrintOnly = PrintDirect
    }
}
