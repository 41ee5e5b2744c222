/*
 * Holds one adjusted-invoice record in settable properties with no logic. Strings start null and
 * ints start at zero until a caller sets them.
 */
namespace TelbeDex
{
    public class AdjustedInvoiceData
    {
        public string ExcelExportType { get; set; }
        public int ExportType { get; set; }
        public string InvType { get; set; }
        public string BusinessType { get; set; }
        public string GSTIN { get; set; }
        public int TypeofTaxpayers { get; set; }
        public string State { get; set; }
        public int iState { get; set; }
    }
}
