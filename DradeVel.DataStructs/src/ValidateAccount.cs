namespace DradeVel.DataStructs
{
    /// <summary>
    /// An account or sub-ledger as the GST checks read it: its name, code, GSTIN, business type,
    /// PIN, GST state and type of tax payer.
    /// </summary>
    public class ValidateAccount
    {
        public int iMasterId { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public string GSTIN { get; set; }
        public string BusinessType { get; set; }
        public string PIN { get; set; }
        public string StateName { get; set; }
        public int iTypeofTaxpayer { get; set; }
    }
}
