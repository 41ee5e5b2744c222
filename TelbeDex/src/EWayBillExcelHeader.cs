/*
 * Holds six string values for a header block; the pin code is text, so leading zeros are kept.
 */
namespace TelbeDex
{
    public class EWayBillExcelHeader
    {
        public string GSTIN { get; set; }

        public string LegalName { get; set; }

        public string Address { get; set; }

        public string Place { get; set; }

        public string State { get; set; }

        public string PinCode { get; set; }
    }
}
