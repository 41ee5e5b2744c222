/*
 * Header and detail records keyed by iDNAId. GST_DataNA is the header with month, user and a
 * created date and time stored as long. GST_DataNADetails lines point back to it through the same
 * iDNAId. GSTR2DataNotAvailableDetails holds similar line values with a formatted bill date.
 * FocusDNADetails groups GSTR2Report rows into b2b, cn and dn lists, and the remaining classes are
 * small lookups for vendor, product and import details.
 */
using System.Collections.Generic;

namespace TelbeDex
{
        public class GST_DataNA
        {
                public int iDNAId { get; set; }
                public int iMonth { get; set; }
                public int iUserId { get; set; }
                public long iCreatedDate { get; set; }
                public long iCreatedTime { get; set; }
        }
    public class GST_DataNADetails
        {
                public int iBodyId { get; set; }
                /// <summary>
                /// This links a detail row to its GST_DataNA header; nothing here checks that the
                /// header exists.
                /// </summary>
                public int iDNAId { get; set; }
                public string sBillNo { get; set; }
                /// <summary>
                /// The bill date is a long here, while GSTR2DataNotAvailableDetails keeps it as a
                /// formatted string, so copying between the two needs a conversion in each
                /// direction.
                /// </summary>
                public long iBillDate { get; set; }
                public int iVendor { get; set; }
                public string sGSTIN { get; set; }
                public string sBusinessType { get; set; }
                public int iProduct { get; set; }
                public string sHSNSAC { get; set; }
                public decimal fINVValue { get; set; }
                public decimal fTaxableValue { get; set; }
                public decimal fCGST { get; set; }
                public decimal fSGST { get; set; }
                public decimal fIGST { get; set; }
                public decimal fCess { get; set; }
                /// <summary>
                /// Filing status is a free string with no values defined in this type.
                /// </summary>
                public string sFilingStatus { get; set; }
        }
        public class GSTR2DataNotAvailableDetails
        {
                public string BillNo { get; set; }
                /// <summary>
                /// Formatted
                /// </summary>
                public string BillDate { get; set; }
                /// <summary>
                /// CustomerVendor and Item are ints here, matching iVendor and iProduct, while
                /// GSTRDetailedView uses the same names for strings.
                /// </summary>
                public int CustomerVendor { get; set; }
                public string GSTIN { get; set; }
                // Formatted
                public string BusinessType { get; set; }
                public int Item { get; set; }
                public string HSNSAC { get; set; }
                public decimal InvValue { get; set; }
                public decimal TaxableValue { get; set; }
                public decimal CGST { get; set; }
                public decimal SGST { get; set; }
                public decimal IGST { get; set; }
                public decimal Cess { get; set; }
        }
        public class FocusDNADetails
        {
                /// <summary>
                /// The three lists are not initialised and stay null until they are assigned.
                /// </summary>
                public List<GSTR2Report> b2b { get; set; }
                public List<GSTR2Report> cn { get; set; }
                public List<GSTR2Report> dn { get; set; }
        }
        public class GSTR2DNAVendorDetails
        {
                public int iVendorId { get; set; }                
                public string sMasterName { get; set; }
                public string sBusinessType { get; set; }
                public string sEmail { get; set; }
        }

        public class GSTR2DNAProductDetails
        {
                public int iProductId { get; set; }
                public string sMasterName { get; set; }                
        }
        public class GSTR2ImportsDetails
        {
                public string sVNO { get; set; }
                public string sPrdType { get; set; }
        }
}
