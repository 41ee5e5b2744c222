namespace DradeVel.IXVEBEX
{
    public partial class GSTR4OfflineW
    {
        /// <summary>
        /// The CDNR sheet row GSTR4OfflineW.JsonExcelRowUpdates's GenerateExcelCDNR builds: the template's row
        /// (DradeVel.DataStructs', whose members are the template's columns in order, so it gains
        /// none) with the note's details the method also sets: pre-GST, reason, inward supply type,
        /// the GSTIN check, the tax amounts, its serial number, sheet, bill type (credit/debit) and
        /// whether the party is inward (1) or not (0).
        /// </summary>
        public class ExcelGSTR4CDNRInvoices : DradeVel.DataStructs.ExcelGSTR4CDNRInvoices
        {
            public string PreGST { get; set; }
            public string ReasonIssueNote { get; set; }
            public string InwardSupplyType { get; set; }
            public int ValidGSTIN { get; set; }
            public double CGST { get; set; }
            public double SGST { get; set; }
            public double IGST { get; set; }
            public int SrNo { get; set; }
            public string SheetName { get; set; }
            public string BillType { get; set; }
            public int IsInward { get; set; }
        }
    }
}
