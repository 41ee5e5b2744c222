namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// A request of the returns client (Clients.ReturnsAPI) for a ledger or liability: the
    /// taxpayer's access token, GST user, GSTIN and state, this machine's address, the action and
    /// the period asked for (from/to as the action takes them, or the return period).
    /// </summary>
    public class ReturnsAPIHeader
    {
        public string accesstoken { get; set; }
        public string username { get; set; }
        public string gstin { get; set; }
        public string statecd { get; set; }
        public string ipaddress { get; set; }
        public string action { get; set; }
        public string retperiod { get; set; }
        public string fr_dt { get; set; }
        public string to_dt { get; set; }
        public string fromDate { get; set; }
        public string toDate { get; set; }
        public string demid { get; set; }
    }
}
