namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// A yes/no answer of the access point: iStatus 1 yes, 0 no (or not reachable), -1 refused,
    /// with its message.
    /// </summary>
    public class FResult
    {
        public int iStatus { get; set; }
        public string sMessage { get; set; }
    }
}
