namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// A request for the e-invoice portal's details of a customer's GSTIN (custgstin), made as the company's GSTIN and user with the access token.
    /// </summary>
    public class FGSTINREQUEST
    {
        public string accesstoken { get; set; }
        public string custgstin { get; set; }
        public string gstin { get; set; }
        public string username { get; set; }
        public string taxpayerip { get; set; }
    }
}
