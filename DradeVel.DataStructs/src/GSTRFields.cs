/*
 * Declares three plain property bags with no logic. GSTRFields is a voucher row with decimal
 * amounts, and GSTRDNAFields carries the same int iDNAId as GST_DataNA but names its line id
 * iDNABodyId and its GSTIN GSTIN where GST_DataNADetails uses iBodyId and sGSTIN, so copying by
 * matching names misses those two. ClsScreenFields pairs a field id with a column number and
 * caption.
 */
using Newtonsoft.Json;

using System.Xml.Serialization;
using System.Windows.Media.TextFormatting;

namespace DradeVel.DataStructs
{
    public class GSTRFields
    {
        /// <summary>
        /// VoucherType (int) and Vtype (string) are separate properties; setting one leaves the
        /// other unchanged, so each must be set on its own.
        /// </summary>
        public int VoucherType { get; set; }
        public string Vtype { get; set; }
        public string VNo { get; set; }
        public string VDate { get; set; }
        public string BillNo { get; set; }
        public string BillDate { get; set; }
        public int iTag { get; set; }
        public string GSTIN { get; set; }
        public string CustomerVendor { get; set; }
        public string BusinessType { get; set; }
        public int iVendor { get; set; }
        public int iProduct { get; set; }
        public string Item { get; set; }
        public string HSNSAC { get; set; }
        public decimal InvValue { get; set; }
        public decimal TaxableValue { get; set; }
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public decimal IGST { get; set; }
        public decimal Cess { get; set; }
        public decimal Rate { get; set; }
        public string Status { get; set; }
        public bool Select { get; set; }
        public string Flag { get; set; }
        public string sReferenceType { get; set; }
    }

    public class GSTRDNAFields
    {
        public int iDNAId { get; set; }
        public int iDNABodyId { get; set; }
        public int iVendor { get; set; }
        public int iProduct { get; set; }
        public string sBillNo { get; set; }
        /// <summary>
        /// A long, as in GST_DataNADetails.iBillDate, so it copies across without conversion.
        /// </summary>
        public long iBillDate { get; set; }
        public string GSTIN { get; set; }
        public string CustomerVendor { get; set; }
        public string BusinessType { get; set; }
        public string Item { get; set; }
        public string HSNSAC { get; set; }
        public decimal InvValue { get; set; }
        public decimal TaxableValue { get; set; }
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public decimal IGST { get; set; }
        public decimal Cess { get; set; }
        public string sFillingstatus { get; set; }
    }

    public class ClsScreenFields
    {
        public int iFieldId { get; set; }
        public int iColMap { get; set; }
        public string sCaption { get; set; }
    }

}
