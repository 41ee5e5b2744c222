namespace Focus.Transactions.UI
{
    /// <summary>
    /// A button of the print dialog control (grdPrintVoucher) was clicked.
    /// </summary>
    public delegate void PrintVoucherClickedEventHandler(object Sender, ClickButton e);
}
