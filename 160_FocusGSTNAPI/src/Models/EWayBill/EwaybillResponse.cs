namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// The e-way bill portal's answer to a cancellation or update (the answer's data). Its members come with the callers that read them.
    /// </summary>
    public class EwaybillResponse
    {
    }
}
