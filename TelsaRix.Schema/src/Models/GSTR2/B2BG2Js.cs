namespace TelsaRix.Schema.Models.GSTR2
{
    /// <summary>
    /// A GSTR-2 invoice line from a registered supplier (b2b; also the unregistered-supplier and self-
    /// invoice rows, with sply_ty): one row per invoice and rate as the GSTR-2 screens group them,
    /// turned into the return's JSON by BLGSTR2.UploadGSTR2JsonData.
    /// </summary>
    public class B2BG2Js
    {
        public string ctin { get; set; }
        public string chksum { get; set; }
        public string flag { get; set; }
        public string inum { get; set; }
        public string idt { get; set; }
        public decimal val { get; set; }
        public string pos { get; set; }
        public string rchrg { get; set; }
        public string inv_typ { get; set; }
        public string sply_ty { get; set; }
        public decimal rt { get; set; }
        public decimal txval { get; set; }
        public decimal iamt { get; set; }
        public decimal camt { get; set; }
        public decimal samt { get; set; }
        public decimal csamt { get; set; }
        public string elg { get; set; }
        // a GSTR-2A row (BLGSTR2.GetGSTR2AB2Binvoices): the voucher type (none on a portal row), the
        // supplier's GSTR-1 and GSTR-3B filing status and the return period it was downloaded for
        public int VType { get; set; }
        public string cfs { get; set; }
        public string cfs3b { get; set; }
        public string retperiod { get; set; }
    }
}
