namespace Focus.RD.DataStructs
{
    /// <summary>
    /// The states 028's VAT return screen (grdVATInput) lists; the chosen one is the layout's sub
    /// report (cCore_InvoiceLayout.iSubReportId). Only the member the screen names; no source
    /// gives its number: numbered in order.
    /// </summary>
    public enum IndianState
    {
        TamilNadu
    }
}
