namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// The e-way bill portal's details of a GSTIN (the answer's data), which the GSTIN pop-up hands
    /// to its view and 015's ClsDradeVel.GSTINValidation shows: the GSTIN, its names, address, PIN and taxpayer type.
    /// </summary>
    public class GetGSTINDetails
    {
        public string gstin { get; set; }
        public string tradeName { get; set; }
        public string legalName { get; set; }
        public string address1 { get; set; }
        public string address2 { get; set; }
        public string pinCode { get; set; }
        public string txpType { get; set; }
    }
}
