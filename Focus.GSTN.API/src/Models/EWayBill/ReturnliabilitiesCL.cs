namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// The return-related liabilities of a period (action TAX), as the returns client (Clients.ReturnsAPI) reads it; its callers only hand it to the
    /// page that shows it.
    /// </summary>
    public class ReturnliabilitiesCL
    {
    }
}
