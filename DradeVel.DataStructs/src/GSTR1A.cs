/*
 * Declares an empty GSTR1A class and MainGSTR1AReport, a flat row holding a voucher's type, number
 * and date as text, the party, GSTIN and business type, and decimal amounts for invoice value,
 * taxable value, CGST, SGST, IGST, TaxAmount and cess; TaxAmount is stored, not summed from the
 * heads.
 */
using Newtonsoft.Json;

using System.Xml.Serialization;
using System.Windows.Media.TextFormatting;

namespace DradeVel.DataStructs
{
    public class GSTR1A
    {
    }

    public class MainGSTR1AReport
    {
        public string VType { get; set; }
        public string VNo { get; set; }
        public string VDate { get; set; }
        public int iTag { get; set; }
        public string GSTIN { get; set; }
        public string CustomerVendor { get; set; }
        public string BusinessType { get; set; }
        public decimal InvValue { get; set; }
        public decimal TaxableValue { get; set; }
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public decimal IGST { get; set; }
        public decimal TaxAmount { get; set; }
        public decimal Cess { get; set; }
        public string Status { get; set; }
        public bool Select { get; set; }
        public string Flag { get; set; }
    }
}
