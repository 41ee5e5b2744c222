namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// The e-invoice portal's details of a GSTIN (the answer's data): its registration date (DtDReg; the portal gives 1900 for none).
    /// </summary>
    public class eInvGetGSTINDetails
    {
        public string DtDReg { get; set; }

        // the GSTIN, its names, address (building name and number, floor, street, locality, PIN) and
        // registration date as 015's ClsDradeVel.GSTINValidation shows them (the portal's field names)
        public string Gstin { get; set; }
        public string TradeName { get; set; }
        public string LegalName { get; set; }
        public string AddrBnm { get; set; }
        public string AddrBno { get; set; }
        public string AddrFlno { get; set; }
        public string AddrSt { get; set; }
        public string AddrLoc { get; set; }
        public int AddrPncd { get; set; }
        public string DtReg { get; set; }

        // the GSTIN's status ("ACT" active, "SUS" suspended, "CNL", "INA", "PRO"), taxpayer type
        // ("REG", "SEZ", "SED", …) and block status ("B" blocked, "U" unblocked)
        public string Status { get; set; }
        public string TxpType { get; set; }
        public string BlkStatus { get; set; }
    }
}
