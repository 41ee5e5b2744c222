namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// The details of an e-way bill by its number as the portal gives them (the answer's data). Its members come with the callers that read them.
    /// </summary>
    public class GetEWayBillDetails
    {
        // the e-way bill's number and its status on the portal ("ACT" active)
        public string ewbNo { get; set; }
        public string status { get; set; }
    }
}
