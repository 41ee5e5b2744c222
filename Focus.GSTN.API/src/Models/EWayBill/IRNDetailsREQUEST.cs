namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// A request for an e-invoice (action geteInvoice) or its e-way bill (action ewaybillbyirn) by IRN, made as the company's GSTIN and user with the access token.
    /// </summary>
    public class IRNDetailsREQUEST
    {
        public string UserName { get; set; }
        public string accesstoken { get; set; }
        public string gstin { get; set; }
        public string ipaddress { get; set; }
        public string action { get; set; }
        public string irn { get; set; }
    }
}
