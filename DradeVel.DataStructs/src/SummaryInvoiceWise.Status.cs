namespace DradeVel.DataStructs
{
    /// <summary>
    /// The invoice-wise summary row's status, the last column of the ANX-2 invoice-wise grids
    /// (016's NewGSTReturnsBLW.GetAnx2ColNames), which GSTController.Anx2AndSahajAnx1Tables draws.
    /// </summary>
    public partial class SummaryInvoiceWise
    {
        public string Status { get; set; }
    }
}
