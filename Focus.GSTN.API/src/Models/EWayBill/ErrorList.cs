namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// One entry of the e-way bill portal's error list (Clients.EWayBill.GetErrorList); its callers
    /// only keep the list.
    /// </summary>
    public class ErrorList
    {
    }
}
