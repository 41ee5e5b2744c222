namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// One transaction of the electronic cash ledger (CashLedgerCL.tr); its callers only keep the
    /// list for the page.
    /// </summary>
    public class Tr
    {
    }
}
