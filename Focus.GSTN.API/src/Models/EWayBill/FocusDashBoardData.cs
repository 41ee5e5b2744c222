namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// The e-invoice credits of a customer (CDID): data is null when the access point sent none.
    /// </summary>
    public class FocusDashBoardData
    {
        public FocusDashBoardCredits data { get; set; }
        /// <summary>
        /// Why no credits came (the access point's message), shown on the dashboard when data is null.
        /// </summary>
        public string sMessage { get; set; }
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
        /// <summary>
        /// E-invoices generated and cancelled today, this month and this financial year (the dashboard's column charts).
        /// </summary>
        public int EinvoicesGenToday { get; set; }
        public int EinvoicesGenThisMonth { get; set; }
        public int EinvoicesGenCurrentFY { get; set; }
        public int EInvoiceCancelToday { get; set; }
        public int EInvoiceCancelThisMonth { get; set; }
        public int EInvoiceCancelCurrentFY { get; set; }
        /// <summary>
        /// Last (LY) and current (CY) financial year's e-invoices and e-way bills generated and the cancellations (the consumption pie).
        /// </summary>
        public int iLYEinvGen { get; set; }
        public int iLYEWBGen { get; set; }
        public int iLYCancel { get; set; }
        public int iCYEinvGen { get; set; }
        public int iCYEWBGen { get; set; }
        public int iCYCancel { get; set; }
        /// <summary>
        /// The word the access point uses for "generated" (blank: "Generated").
        /// </summary>
        public string GeneratedLabel { get; set; }
    }
}
