namespace Focus.RD.DataStructs
{
    /// <summary>
    /// Report ids of the program's own layouts (cCore_InvoiceLayout.iReportId): the skid labels
    /// (028's wndSkidDefinition filters its layouts by it). No source gives the id; the carton RFID
    /// labels use 163, the skid labels take the next.
    /// </summary>
    public enum DefaultReport
    {
        Skid = 164
    }
}
