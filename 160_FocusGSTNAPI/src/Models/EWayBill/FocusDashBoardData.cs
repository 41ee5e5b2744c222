namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// The e-invoice credits of a customer (CDID): data is null when the access point sent none.
    /// </summary>
    public class FocusDashBoardData
    {
        public FocusDashBoardCredits data { get; set; }
    }

    /// <summary>
    /// Credits bought, e-invoices generated, credits left and the day (dd/MM/yyyy) they are valid to.
    /// </summary>
    public class FocusDashBoardCredits
    {
        public int EinvoiceCredits { get; set; }
        public int EinvoicesGenerated { get; set; }
        public int EinvoiceBalance { get; set; }
        public string EInvoiceValidity { get; set; }
    }
}
