namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// The e-invoice portal's details of a GSTIN (the answer's data): its registration date (DtDReg; the portal gives 1900 for none).
    /// </summary>
    public class eInvGetGSTINDetails
    {
        public string DtDReg { get; set; }

        // the GSTIN's status ("ACT" active, "SUS" suspended, "CNL", "INA", "PRO"), taxpayer type
        // ("REG", "SEZ", "SED", …) and block status ("B" blocked, "U" unblocked)
        public string Status { get; set; }
        public string TxpType { get; set; }
        public string BlkStatus { get; set; }
    }
}
