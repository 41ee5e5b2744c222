/*
 * Plain record of three integer ids plus name, code and sGSTINHSN strings, with no logic or
 * validation.
 */
namespace TelsaRix.Schema.Models.EInvoice
{
    public class eInvoice_Import
    {
        public int iId { get; set; }
        public int iType { get; set; }
        public int iMasterId { get; set; }
        public string sName { get; set; }
        public string sCode { get; set; }
        public string sGSTINHSN { get; set; }
    }
}
