namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// The blocked credit balance of a period (action GETITCBLOCKTRANDETLS), as the returns client (Clients.ReturnsAPI) reads it; its callers only hand it to the
    /// page that shows it.
    /// </summary>
    public class BlockedbalanceCL
    {
    }
}
