/*
 * SelectedData identifies a chosen voucher by its type, invoice, GSTIN and bill fields, plus a
 * status string. GSTDataDiff marks, for one voucher, which fields differ between two sources.
 */
namespace TelbeDex
{
    public class SelectedData
    {
        public int VType { get; set; }
        public string InvNo { get; set; }
        // Formatted
        public string InvDate { get; set; }
        public string GSTIN { get; set; }
        public string BillNo { get; set; }
        // Formatted
        public string BillDate { get; set; }
        public string BusinessType { get; set; }
        /// <summary>
        /// New/Mapped/Unmapped/Cancelled
        /// </summary>
        public string Status { get; set; }
    }
    public class GSTDataDiff
    {
        public int VType { get; set; }
        public string InvNo { get; set; }
        public string GSTIN { get; set; }
        /// <summary>
        /// Date, Rate, InvValue, TaxableValue and each tax head are bools, so they carry only a
        /// yes/no per field; the size of any gap has to be recomputed from the source rows.
        /// </summary>
        public bool Date { get; set; }

        public string BusinessType { get; set; }

        public bool Rate { get; set; }
        public bool TaxableValue { get; set; }
        public bool InvValue { get; set; }
        public bool CGST { get; set; }
        public bool SGST { get; set; }
        public bool IGST { get; set; }
        public bool Cess { get; set; }
        public string Document { get; set; }

        public string exp_typ { get; set; }

        public string pos { get; set; }
    }
}
