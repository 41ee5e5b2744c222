namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// The electronic credit ledger of a period (action ITC), as the returns client (Clients.ReturnsAPI) reads it; its callers only hand it to the
    /// page that shows it.
    /// </summary>
    public class CreditLedgerCL
    {
    }
}
