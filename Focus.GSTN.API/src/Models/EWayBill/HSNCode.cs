namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// One item of an e-way bill as the portal's answer lists it (itemList): its HSN code and
    /// taxable amount, which the printed e-way bill shows for the largest item.
    /// </summary>
    public class HSNCode
    {
        public string hsnCode { get; set; }
        public double taxableAmount { get; set; }
    }
}
