namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// The e-way bill of an IRN as the e-invoice portal gives it (the answer's data). Its members come with the callers that read them.
    /// </summary>
    public class eInvEwaybillStatus
    {
        // the e-way bill's status on the portal ("ACT" active)
        public string Status { get; set; }
    }
}
