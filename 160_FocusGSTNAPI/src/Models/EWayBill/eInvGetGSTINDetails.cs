namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// The e-invoice portal's details of a GSTIN (the answer's data): its registration date (DtDReg; the portal gives 1900 for none).
    /// </summary>
    public class eInvGetGSTINDetails
    {
        public string DtDReg { get; set; }
    }
}
