namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Report ids of the program's own layouts (cCore_InvoiceLayout.iReportId) that 028's VAT
    /// return screen (grdVATInput) designs and prints: the VAT return and the control (CST)
    /// return. No source gives the ids: numbered on after 042's DefaultReport (163 carton RFID
    /// labels, 164 skid labels).
    /// </summary>
    public enum Report
    {
        VATReturn = 165,
        VATControlReturn
    }
}
