namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// A request for an e-way bill's details by its number (action getewaybill), made as the company's GSTIN with the access token.
    /// </summary>
    public class EWBDetailsREQUEST
    {
        public string accesstoken { get; set; }
        public string gstin { get; set; }
        public string ipaddress { get; set; }
        public string action { get; set; }
        public string ewbNo { get; set; }
    }
}
