namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// An e-invoice / e-way bill request: token, GSTIN, action (INVOICE, CANCEL, EWAYBILL,
    /// CANEWB, …), the document's JSON, and the IRN or the customer's GSTIN a lookup names.
    /// </summary>
    public class FASPEWBAPI
    {
        public string accesstoken { get; set; }
        public string gstin { get; set; }
        public string username { get; set; }
        public string UserName { get; set; }
        public string ipaddress { get; set; }
        public string taxpayerip { get; set; }
        public string action { get; set; }
        public string json { get; set; }
        public string irn { get; set; }
        public string custgstin { get; set; }
    }
}
