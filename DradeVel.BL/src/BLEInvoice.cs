/*
 * Reads and records GST e-invoice settings for a company's voucher types, using SQL run through
 * _BLReg. GetEInvoiceVouchers finds voucher types mapped to B2B, export or note sections in the
 * year's cGST_Sections table and reduces them to one VoucherMapping per voucher type and section
 * label. GetEInvoiceFields returns a fixed in-memory catalogue of e-invoice fields whose mandatory
 * flags depend on the voucher category. SaveEInvoiceVoucherMapping makes sure a voucher type has a
 * row in the year's cGST_EInvoiceSections table and returns that row's id. Table names end in a
 * year id, so each query is built per call, and failures come back through the ref strError
 * argument together with a null or -1 result.
 */
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using TelsaRix;
using TelsaRix.Schema;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;

namespace DradeVel.BL
{
    public partial class BLEInvoice
    {
        /// <summary>
        /// Returns the e-invoice voucher mappings, ordered by iVType. It returns null if GetData
        /// gives no dataset or anything throws, and an empty list if the dataset has no tables or
        /// rows. The SQL does most of the classification, and the C# pass afterwards settles one
        /// section label per voucher type.
        /// </summary>
        public List<VoucherMapping> GetEInvoiceVouchers(int iCompanyId, ref string strError)
        {
            List<VoucherMapping> lst = new List<VoucherMapping>();
            // Passed by ref to GetData. When no dataset comes back, the text it holds is what the
            // caller receives in strError.
            string sQueryOut = string.Empty;
            string sQueryIn = string.Empty;

            // This first instance is never added to the list, because each row replaces it with a
            // new object.
            VoucherMapping vmDet = new VoucherMapping();
            StringBuilder sbQry = new StringBuilder();
            try
            {
                // The year id comes from GetiYearID.iYearID rather than from iCompanyId, so every
                // cGST_ and cCore_ table queried here uses that year's suffix.
                int iYear = GetiYearID.iYearID;
                // This outer select relabels the section: an export-mapped voucher type with
                // iVType 1 becomes EXP, and one with iVType above 1 becomes IMP. Any other row
                // keeps its own sSectionName, which includes export-mapped rows whose iVType is 0.
                sbQry.AppendFormat("SELECT iVoucherType,VName,iNatureOfDocument,bBTypeselection,iVType,iVMCount,IsExportType,IsB2CMapped,");
                sbQry.AppendFormat("CASE WHEN (IsExportType = 1 AND iVType = 1) THEN 'EXP' WHEN (IsExportType = 1 AND iVType > 1) THEN 'IMP' ELSE sSectionName END as sSectionName");
                sbQry.AppendFormat(" FROM (");
                sbQry.AppendFormat("SELECT iSId,iVoucherType,VName,sSectionName,iNatureOfDocument,bBTypeselection,iVType,");
                // iVMCount is 1 for iVType above 2. For the other categories it counts that
                // voucher type's section rows among the listed names that have iNatureOfDocument
                // 1. For example, a voucher type with B2B and CN-Sales rows, both with nature 1,
                // gets 2.
                sbQry.AppendFormat("CASE WHEN (iVType > 2) THEN 1 ELSE (SELECT COUNT(*) FROM cGST_Sections_{0} WHERE iVoucherType = a.iVoucherType AND sSectionName IN ('B2B','EXP','IMP','Reverse Charge (UR Dealer)','CN-Sales','DN-Sales','CN-Purchase','DN-Purchase') AND (iNatureOfDocument = 1)) END as iVMCount,", iYear);
                // The subquery yields 1 only when a B2C row exists. When there is none it yields
                // NULL, the comparison fails and the flag is 0.
                sbQry.AppendFormat("CASE WHEN (SELECT 1 FROM cGST_Sections_{0} WHERE iVoucherType = a.iVoucherType and (sSectionName = 'B2C')) = 1 THEN 1 ELSE 0 END as IsB2CMapped,", iYear);
                // LIKE without wildcards matches the same as equality here. EXISTS is used, so a
                // voucher type with rows for both EXP and IMP still gives a single value of 1.
                sbQry.AppendFormat("CASE WHEN EXISTS (SELECT 1 FROM cGST_Sections_{0} WHERE iVoucherType = a.iVoucherType and (sSectionName LIKE 'EXP' or sSectionName LIKE 'IMP')) THEN 1 ELSE 0 END as IsExportType", iYear);
                sbQry.AppendFormat(" FROM (");
                sbQry.AppendFormat("SELECT iSId,c.iVoucherType,v.sName VName,sSectionName,iNatureOfDocument,bBTypeselection,bCreateExtrafieldsIndiffTab,");
                // Masking with 0xff00 drops the low byte before the lookup, so 3329 (0x0D01) and
                // 3328 both map to iVType 1. Values not in any list get 0.
                sbQry.AppendFormat("CASE WHEN (c.iVoucherType&0xff00 IN (3328,5632,6144,6912,7424)) THEN 1 WHEN (c.iVoucherType&0xff00 IN (768,1280,2304,2560,7936,8192)) THEN 2 WHEN (c.iVoucherType&0xff00 = 1792) THEN 3 WHEN (c.iVoucherType&0xff00 = 6400) THEN 4 WHEN (c.iVoucherType&0xff00 = 4096) THEN 5 WHEN (c.iVoucherType&0xff00 = 3840) THEN 6 WHEN (c.iVoucherType&0xff00 = 4608) THEN 7 WHEN (c.iVoucherType&0xff00 = 4864) THEN 8 WHEN (c.iVoucherType&0xff00 = 2048) THEN 9 WHEN (c.iVoucherType&0xff00 = 5376) THEN 10 ELSE 0 END AS iVType", iYear);
                sbQry.AppendFormat(" FROM cGST_Sections_{0} c JOIN cCore_Vouchers_{0} v ON v.iVoucherType = c.iVoucherType", iYear);
                // Only rows with these section names enter the result. A voucher type mapped
                // solely to IMP or to Reverse Charge is therefore never returned, although such
                // rows still count toward iVMCount.
                sbQry.AppendFormat(" WHERE sSectionName IN ('B2B','EXP','CN-Sales','DN-Sales','CN-Purchase','DN-Purchase')");
                sbQry.AppendFormat(")a", iYear);
                // Grouping on every output column merges the section rows that differ only in iSId
                // or in the unselected bCreateExtrafieldsIndiffTab. Rows whose section name or
                // nature still differs stay separate.
                sbQry.AppendFormat(")t GROUP BY iVType,iVoucherType,VName,bBTypeselection,iVMCount,IsExportType,IsB2CMapped,sSectionName,iNatureOfDocument");

                sQueryOut = sbQry.ToString();
                // A null dataset is treated as a query failure. Returning from inside the try
                // skips the list entirely.
                DataSet ds = _BLReg.GetData(sQueryOut, ref sQueryIn, iCompanyId);
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        for (int _Index = 0; _Index < ds.Tables[0].Rows.Count; _Index++)
                        {
                            vmDet = new VoucherMapping();
                            DataRow dr = ds.Tables[0].Rows[_Index];
                            vmDet.iVoucherType = Convert.ToInt32(dr["iVoucherType"]);
                            vmDet.sVoucherName = Convert.ToString(dr["VName"]);
                            vmDet.sSectionName = Convert.ToString(dr["sSectionName"]);
                            // A DBNull nature converts to an empty string and is stored as 0, so
                            // Convert.ToInt32 never sees DBNull.
                            vmDet.iNatureOfDocument = Convert.ToInt32(string.IsNullOrEmpty(Convert.ToString(dr["iNatureOfDocument"])) ? (object)0 : dr["iNatureOfDocument"]);
                            // The boolean columns are converted directly, so a NULL
                            // bBTypeselection would throw and be reported through the catch block.
                            vmDet.bBTypeselection = Convert.ToBoolean(dr["bBTypeselection"]);
                            vmDet.iVType = Convert.ToInt32(dr["iVType"]);
                            vmDet.iVMCount = Convert.ToInt32(dr["iVMCount"]);
                            vmDet.IsExportType = Convert.ToBoolean(dr["IsExportType"]);
                            vmDet.IsB2CMapped = Convert.ToBoolean(dr["IsB2CMapped"]);
                            lst.Add(vmDet);
                        }
                        if (lst.Count > 0)
                        {
                            // Targets voucher types in categories 0 to 2 whose iVMCount shows more
                            // than one qualifying section. Their separate rows are given a single
                            // label, so that the regrouping below can merge them.
                            List<int> vsSecMatched = lst.Where(x => x.iVType <= 2 && x.iVMCount > 1).Select(x => x.iVoucherType).Distinct().ToList();
                            if (vsSecMatched.Count > 0)
                            {
                                foreach (var item in vsSecMatched)
                                {
                                    // These are the list's own objects, so the label assignments
                                    // below change the entries in lst itself.
                                    List<VoucherMapping> _lstVmDets = lst.Where(x => x.iVoucherType == item).ToList();
                                    // The label is taken from whichever row for this voucher type
                                    // the query returned first, since the SQL has no ORDER BY.
                                    bool bExpType = _lstVmDets[0].IsExportType;
                                    string sBusinessType = _lstVmDets[0].sSectionName;
                                    if (bExpType == true)
                                    {
                                        // Unlike the SQL CASE, every iVType here other than 1
                                        // falls to IMP, including 0.
                                        if (_lstVmDets[0].iVType == 1)
                                        {
                                            _lstVmDets.ForEach(x =>
                                            {
                                                x.sSectionName = "EXP";
                                            });
                                        }
                                        else
                                        {
                                            _lstVmDets.ForEach(x =>
                                            {
                                                x.sSectionName = "IMP";
                                            });
                                        }
                                    }
                                    else
                                    {
                                        // A non-export voucher type takes the first row's section
                                        // name for all its rows. For example, rows labelled B2B
                                        // and CN-Sales both become B2B.
                                        _lstVmDets.ForEach(x =>
                                        {
                                            x.sSectionName = sBusinessType;
                                        });
                                    }
                                }
                            }

                            // iNatureOfDocument is left out of the key, so rows that now differ
                            // only in nature collapse into one. The new objects leave
                            // iNatureOfDocument at its default. The order by iVType runs after the
                            // grouping.
                            lst = lst.GroupBy(x => new { x.iVType, x.iVoucherType, x.sVoucherName, x.sSectionName, x.bBTypeselection, x.iVMCount, x.IsExportType, x.IsB2CMapped })
                            .Select(y => new VoucherMapping
                            {
                                iVType = y.Key.iVType,
                                iVoucherType = y.Key.iVoucherType,
                                sVoucherName = y.Key.sVoucherName,
                                sSectionName = y.Key.sSectionName,
                                bBTypeselection = y.Key.bBTypeselection,
                                iVMCount = y.Key.iVMCount,
                                IsExportType = y.Key.IsExportType,
                                IsB2CMapped = y.Key.IsB2CMapped
                            }).Distinct().OrderBy(x => x.iVType).ToList();
                        }
                    }

                }
                else
                {
                    // GetData returned nothing, so its message is handed back and the caller gets
                    // null rather than an empty list.
                    strError = sQueryIn;
                    return null;
                }
            }
            catch (Exception e)
            {
                // Any conversion or query exception ends up here. It is logged with a timestamp
                // and the method name, and the result is null.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] GetEInvoiceVouchers : " + e.Message);
                strError = e.Message;
                return null;
            }
            return lst;
        }

        /// <summary>
        /// Returns the e-invoice field catalogue for one voucher category. iVType is only used to
        /// decide whether Country is mandatory. bExpImpType makes the ship-to address, city, PIN
        /// and state entries mandatory as well.
        /// </summary>
        public List<EInvoiceMapping> GetEInvoiceFields(int iVType, ref string strError, bool bExpImpType = false)
        {
            try
            {
                // The 86 entries are grouped by iBDSIPRE from 1 to 8, and iEInvoiceId restarts at
                // 1 in each group. Only the pair of iBDSIPRE and iEInvoiceId identifies an entry,
                // and sEInvoiceColumn holds the field's key name. Entries without bMandatory keep
                // the class default.
                List<EInvoiceMapping> lst = new List<EInvoiceMapping>()
                {
                    new EInvoiceMapping(){iEInvoiceId = 1,sEInvoiceName = "GSTIN",sEInvoiceColumn = "Gstin",iBDSIPRE = 1,bMandatory = true},
                    new EInvoiceMapping(){iEInvoiceId = 2,sEInvoiceName = "Legal Name",sEInvoiceColumn = "LglNm",iBDSIPRE = 1,bMandatory = true},
                    new EInvoiceMapping(){iEInvoiceId = 3,sEInvoiceName = "Trade Name",sEInvoiceColumn = "TrdNm",iBDSIPRE = 1},
                    new EInvoiceMapping(){iEInvoiceId = 4,sEInvoiceName = "Address",sEInvoiceColumn = "Addr1",iBDSIPRE = 1,bMandatory = true},
                    new EInvoiceMapping(){iEInvoiceId = 5,sEInvoiceName = "Address1",sEInvoiceColumn = "Addr2",iBDSIPRE = 1},
                    new EInvoiceMapping(){iEInvoiceId = 6,sEInvoiceName = "City",sEInvoiceColumn = "Loc",iBDSIPRE = 1,bMandatory = true},
                    new EInvoiceMapping(){iEInvoiceId = 7,sEInvoiceName = "Pincode",sEInvoiceColumn = "Pin",iBDSIPRE = 1,bMandatory = true},
                    new EInvoiceMapping(){iEInvoiceId = 8,sEInvoiceName = "State",sEInvoiceColumn = "State",iBDSIPRE = 1,bMandatory = true},
                    new EInvoiceMapping(){iEInvoiceId = 9,sEInvoiceName = "Phone Number",sEInvoiceColumn = "Ph",iBDSIPRE = 1},
                    new EInvoiceMapping(){iEInvoiceId = 10,sEInvoiceName = "EMail ID",sEInvoiceColumn = "Em",iBDSIPRE = 1},
                    new EInvoiceMapping(){iEInvoiceId = 1,sEInvoiceName = "Dispatch from Name",sEInvoiceColumn = "Nm",iBDSIPRE = 2,bMandatory = false},
                    new EInvoiceMapping(){iEInvoiceId = 2,sEInvoiceName = "Dispatch from Address1",sEInvoiceColumn = "Addr1",iBDSIPRE = 2,bMandatory = false},
                    new EInvoiceMapping(){iEInvoiceId = 3,sEInvoiceName = "Dispatch from Address2",sEInvoiceColumn = "Addr2",iBDSIPRE = 2},
                    new EInvoiceMapping(){iEInvoiceId = 4,sEInvoiceName = "Dispatch from City",sEInvoiceColumn = "Loc",iBDSIPRE = 2,bMandatory = false},
                    new EInvoiceMapping(){iEInvoiceId = 5,sEInvoiceName = "Dispatch from PIN",sEInvoiceColumn = "Pin",iBDSIPRE = 2,bMandatory = false},
                    new EInvoiceMapping(){iEInvoiceId = 6,sEInvoiceName = "Dispatch from State",sEInvoiceColumn = "Stcd",iBDSIPRE = 2,bMandatory = false},
                    new EInvoiceMapping(){iEInvoiceId = 1,sEInvoiceName ="GSTIN",sEInvoiceColumn = "Gstin",iBDSIPRE = 3},
                    new EInvoiceMapping(){iEInvoiceId = 2,sEInvoiceName = "Ship to LegalName",sEInvoiceColumn = "LglNm",iBDSIPRE = 3,bMandatory = false},
                    new EInvoiceMapping(){iEInvoiceId = 3,sEInvoiceName = "Trade Name",sEInvoiceColumn = "TrdNm",iBDSIPRE = 3},
                    new EInvoiceMapping(){iEInvoiceId = 4,sEInvoiceName = "Ship to Address1",sEInvoiceColumn = "Addr1",iBDSIPRE = 3,bMandatory = bExpImpType},
                    new EInvoiceMapping(){iEInvoiceId = 5,sEInvoiceName = "Ship to Address2",sEInvoiceColumn = "Addr2",iBDSIPRE = 3},
                    new EInvoiceMapping(){iEInvoiceId = 6,sEInvoiceName = "Ship to City",sEInvoiceColumn = "Loc",iBDSIPRE = 3,bMandatory = bExpImpType},
                    new EInvoiceMapping(){iEInvoiceId = 7,sEInvoiceName = "Ship to PIN",sEInvoiceColumn = "Pin",iBDSIPRE = 3,bMandatory = bExpImpType},
                    new EInvoiceMapping(){iEInvoiceId = 8,sEInvoiceName = "Ship to State",sEInvoiceColumn = "Stcd",iBDSIPRE = 3,bMandatory = bExpImpType},
                    new EInvoiceMapping(){iEInvoiceId = 1,sEInvoiceName = "Product Name",sEInvoiceColumn = "PrdDesc",iBDSIPRE = 4,bMandatory = true},
                    new EInvoiceMapping(){iEInvoiceId = 2,sEInvoiceName = "HSN Code",sEInvoiceColumn = "HsnCd",iBDSIPRE = 4,bMandatory = true},
                    new EInvoiceMapping(){iEInvoiceId = 3,sEInvoiceName = "Bar Code",sEInvoiceColumn = "BarCde",iBDSIPRE = 4},
                    new EInvoiceMapping(){iEInvoiceId = 4,sEInvoiceName = "Quantity",sEInvoiceColumn = "Qty",iBDSIPRE = 4,bMandatory = true},
                    new EInvoiceMapping(){iEInvoiceId = 5,sEInvoiceName = "Free Quantity",sEInvoiceColumn = "FreeQty",iBDSIPRE = 4},
                    new EInvoiceMapping(){iEInvoiceId = 6,sEInvoiceName = "Unit",sEInvoiceColumn = "Unit",iBDSIPRE = 4,bMandatory = true},
                    new EInvoiceMapping(){iEInvoiceId = 7,sEInvoiceName = "Unit Price",sEInvoiceColumn = "UnitPrice",iBDSIPRE = 4,bMandatory = true},
                    new EInvoiceMapping(){iEInvoiceId = 8,sEInvoiceName = "Discount",sEInvoiceColumn = "Discount",iBDSIPRE = 4},
                    new EInvoiceMapping(){iEInvoiceId = 9,sEInvoiceName = "Other Charges",sEInvoiceColumn = "OthChrg",iBDSIPRE = 4},
                    new EInvoiceMapping(){iEInvoiceId = 10,sEInvoiceName = "CGST Rate",sEInvoiceColumn = "CgstRt",iBDSIPRE = 4,bMandatory = true},
                    new EInvoiceMapping(){iEInvoiceId = 11,sEInvoiceName = "SGST Rate",sEInvoiceColumn = "SgstRt",iBDSIPRE = 4,bMandatory = true},
                    new EInvoiceMapping(){iEInvoiceId = 12,sEInvoiceName = "IGST Rate",sEInvoiceColumn = "IgstRt",iBDSIPRE = 4,bMandatory = true},
                    new EInvoiceMapping(){iEInvoiceId = 13,sEInvoiceName = "Cess Rate",sEInvoiceColumn = "CesRt",iBDSIPRE = 4,bMandatory = true},
                    new EInvoiceMapping(){iEInvoiceId = 14,sEInvoiceName = "Cess Non-Advol",sEInvoiceColumn = "CesNonAdVal",iBDSIPRE = 4},
                    new EInvoiceMapping(){iEInvoiceId = 15,sEInvoiceName = "State Cess Non-Advol",sEInvoiceColumn = "StateCesNonAdvlAmt",iBDSIPRE = 4},
                    new EInvoiceMapping(){iEInvoiceId = 16,sEInvoiceName = "State Cess Rate",sEInvoiceColumn = "StateCes",iBDSIPRE = 4},
                    new EInvoiceMapping(){iEInvoiceId = 17,sEInvoiceName = "Rounded off amount",sEInvoiceColumn = "RndOffAmt",iBDSIPRE = 4},
                    new EInvoiceMapping(){iEInvoiceId = 18,sEInvoiceName = "Batch name",sEInvoiceColumn = "BchDtls",iBDSIPRE = 4},
                    new EInvoiceMapping(){iEInvoiceId = 19,sEInvoiceName = "Batch Expiry Date",sEInvoiceColumn = "ExpDt",iBDSIPRE = 4},
                    new EInvoiceMapping(){iEInvoiceId = 20,sEInvoiceName = "Warranty Date",sEInvoiceColumn = "WrDt",iBDSIPRE = 4},
                    new EInvoiceMapping(){iEInvoiceId = 21,sEInvoiceName = "Taxable Amount",sEInvoiceColumn = "TotAmt",iBDSIPRE = 4},
                    new EInvoiceMapping(){iEInvoiceId = 1,sEInvoiceName = "Payee Name",sEInvoiceColumn = "Nm",iBDSIPRE = 5},
                    new EInvoiceMapping(){iEInvoiceId = 2,sEInvoiceName = "Account Details",sEInvoiceColumn = "AccDet",iBDSIPRE = 5},
                    new EInvoiceMapping(){iEInvoiceId = 3,sEInvoiceName = "Mode of Payment",sEInvoiceColumn = "Mode",iBDSIPRE = 5},
                    new EInvoiceMapping(){iEInvoiceId = 4,sEInvoiceName = "Branch or IFSC code",sEInvoiceColumn = "FinInsBr",iBDSIPRE = 5},
                    new EInvoiceMapping(){iEInvoiceId = 5,sEInvoiceName = "Terms of Payment",sEInvoiceColumn = "PayTerm",iBDSIPRE = 5},
                    new EInvoiceMapping(){iEInvoiceId = 6,sEInvoiceName = "Payment Instruction",sEInvoiceColumn = "PayInstr",iBDSIPRE = 5},
                    new EInvoiceMapping(){iEInvoiceId = 7,sEInvoiceName = "Credit Transfer",sEInvoiceColumn = "CrTrn",iBDSIPRE = 5},
                    new EInvoiceMapping(){iEInvoiceId = 8,sEInvoiceName = "Direct Debit",sEInvoiceColumn = "DirDr",iBDSIPRE = 5},
                    new EInvoiceMapping(){iEInvoiceId = 9,sEInvoiceName = "Credit Days",sEInvoiceColumn = "CrDay",iBDSIPRE = 5},
                    new EInvoiceMapping(){iEInvoiceId = 10,sEInvoiceName = "Advance Amount paid",sEInvoiceColumn = "PaidAmt",iBDSIPRE = 5},
                    new EInvoiceMapping(){iEInvoiceId = 11,sEInvoiceName = "Payment Due",sEInvoiceColumn = "PaymtDue",iBDSIPRE = 5},
                    new EInvoiceMapping(){iEInvoiceId = 1,sEInvoiceName = "Invoice Remarks",sEInvoiceColumn = "InvRm",iBDSIPRE = 6},
                    new EInvoiceMapping(){iEInvoiceId = 2,sEInvoiceName = "Invoice Period Start Date",sEInvoiceColumn = "InvStDt",iBDSIPRE = 6},
                    new EInvoiceMapping(){iEInvoiceId = 3,sEInvoiceName = "Invoice Period End Date",sEInvoiceColumn = "InvEndDt",iBDSIPRE = 6},
                    new EInvoiceMapping(){iEInvoiceId = 4,sEInvoiceName = "Preceeding Invoice Number",sEInvoiceColumn = "PrecInvNo",iBDSIPRE = 6},
                    new EInvoiceMapping(){iEInvoiceId = 5,sEInvoiceName = "Preceding Invoice Date",sEInvoiceColumn = "PrecInvDt",iBDSIPRE = 6},
                    new EInvoiceMapping(){iEInvoiceId = 6,sEInvoiceName = "Other Reference",sEInvoiceColumn = "OthRefNo",iBDSIPRE = 6},
                    new EInvoiceMapping(){iEInvoiceId = 7,sEInvoiceName = "Receipt Advice No",sEInvoiceColumn = "RecAdvRefr",iBDSIPRE = 6},
                    new EInvoiceMapping(){iEInvoiceId = 8,sEInvoiceName = "Receipt Advice Date",sEInvoiceColumn = "RecAdvDt",iBDSIPRE = 6},
                    new EInvoiceMapping(){iEInvoiceId = 9,sEInvoiceName = "Lot/Batch Reference No",sEInvoiceColumn = "TendRefr",iBDSIPRE = 6},
                    new EInvoiceMapping(){iEInvoiceId = 10,sEInvoiceName = "Contract Reference Number",sEInvoiceColumn = "ContrRefr",iBDSIPRE = 6},
                    new EInvoiceMapping(){iEInvoiceId = 11,sEInvoiceName = "Any other reference",sEInvoiceColumn = "ExtRefr",iBDSIPRE = 6},
                    new EInvoiceMapping(){iEInvoiceId = 12,sEInvoiceName = "Project Reference Number",sEInvoiceColumn = "ProjRefr",iBDSIPRE = 6},
                    new EInvoiceMapping(){iEInvoiceId = 13,sEInvoiceName = "Vendor PO Reference Number",sEInvoiceColumn = "PORefr",iBDSIPRE = 6},
                    new EInvoiceMapping(){iEInvoiceId = 14,sEInvoiceName = "Vendor PO Reference Date",sEInvoiceColumn = "PORefDt",iBDSIPRE = 6},
                    new EInvoiceMapping(){iEInvoiceId = 1,sEInvoiceName = "Shipping Bill No",sEInvoiceColumn = "ShipBNo",iBDSIPRE = 7},
                    new EInvoiceMapping(){iEInvoiceId = 2,sEInvoiceName = "Shipping Bill Date",sEInvoiceColumn = "ShipBDt",iBDSIPRE = 7},
                    new EInvoiceMapping(){iEInvoiceId = 3,sEInvoiceName = "Port Code",sEInvoiceColumn = "Port",iBDSIPRE = 7},
                    new EInvoiceMapping(){iEInvoiceId = 4,sEInvoiceName = "Foreign Currency",sEInvoiceColumn = "ForCur",iBDSIPRE = 7},
                    new EInvoiceMapping(){iEInvoiceId = 5,sEInvoiceName = "Country",sEInvoiceColumn = "CntCode",iBDSIPRE = 7,bMandatory = (bExpImpType==true || iVType==3 || iVType==5 || iVType==6) ? true: false},
                    new EInvoiceMapping(){iEInvoiceId = 6,sEInvoiceName = "Export duty",sEInvoiceColumn = "ExpDuty",iBDSIPRE = 7},
                    new EInvoiceMapping(){iEInvoiceId = 1,sEInvoiceName = "GSTIN",sEInvoiceColumn = "Gstin",iBDSIPRE = 8},
                    new EInvoiceMapping(){iEInvoiceId = 2,sEInvoiceName = "Legal Name",sEInvoiceColumn = "LglNm",iBDSIPRE = 8},
                    new EInvoiceMapping(){iEInvoiceId = 3,sEInvoiceName = "Trade Name",sEInvoiceColumn = "TrdNm",iBDSIPRE = 8},
                    new EInvoiceMapping(){iEInvoiceId = 4,sEInvoiceName = "Address",sEInvoiceColumn = "Addr1",iBDSIPRE = 8,bMandatory = true},
                    new EInvoiceMapping(){iEInvoiceId = 5,sEInvoiceName = "Address1",sEInvoiceColumn = "Addr2",iBDSIPRE = 8},
                    new EInvoiceMapping(){iEInvoiceId = 6,sEInvoiceName = "City",sEInvoiceColumn = "Loc",iBDSIPRE = 8,bMandatory = true},
                    new EInvoiceMapping(){iEInvoiceId = 7,sEInvoiceName = "Pincode",sEInvoiceColumn = "Pin",iBDSIPRE = 8,bMandatory = true},
                    new EInvoiceMapping(){iEInvoiceId = 8,sEInvoiceName = "State",sEInvoiceColumn = "State",iBDSIPRE = 8,bMandatory = true},
                    new EInvoiceMapping(){iEInvoiceId = 9,sEInvoiceName = "Phone Number",sEInvoiceColumn = "Ph",iBDSIPRE = 8},
                    new EInvoiceMapping(){iEInvoiceId = 10,sEInvoiceName = "EMail ID",sEInvoiceColumn = "Em",iBDSIPRE = 8}
                };

                // A new list is built on every call, so callers may change the entries without
                // affecting later calls.
                return lst;
            }
            catch (Exception e)
            {
                // Building the list runs no query, so this branch only catches unexpected
                // exceptions. It returns null with the message set.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] GetEInvoiceFields : " + e.Message);
                strError = e.Message;
                return null;
            }
        }

        /// <summary>
        /// Finds or creates the cGST_EInvoiceSections row for a voucher type and returns its
        /// iEInvoiceSId. It returns -1 if the lookup, the insert or anything else fails. Calling it
        /// twice for the same voucher type finds the first row instead of inserting another.
        /// </summary>
        public int SaveEInvoiceVoucherMapping(int iCompanyId, int iVoucherType, ref string strError)
        {
            int _Result = 0;
            try
            {
                int iEInvId = 0;
                string sQueryIn = string.Empty;
                // Here the year id is resolved from iCompanyId, whereas GetEInvoiceVouchers reads
                // it from GetiYearID.
                int iYear = FConvert.GetYearId(iCompanyId);
                // The voucher type is an int, so the concatenated filter contains only digits.
                string sQueryOut = @"SELECT iEInvoiceSId,iVoucherType FROM cGST_EInvoiceSections_" + iYear.ToString() + " where iVoucherType = " + iVoucherType.ToString();
                DataSet ds = _BLReg.GetData(sQueryOut, ref sQueryIn, iCompanyId);
                if (ds != null)
                {
                    // Tables[0] is read without checking the table count. A dataset with no tables
                    // throws, and the catch then returns -1. When several rows match, the first
                    // one's id is used.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        iEInvId = Convert.ToInt32(ds.Tables[0].Rows[0]["iEInvoiceSId"]);
                    }
                }
                else
                {
                    strError = sQueryIn;
                    return -1;
                }
                #region SaveVoucherMapping
                // Inserts when no row was found, and also when the stored id is 0 or negative.
                if (iEInvId <= 0)
                {
                    // The new id is whatever get_max_id returns for that column and table. The
                    // sQueryIn it writes is not checked before the insert.
                    iEInvId = _BLGen.get_max_id(iCompanyId, "iEInvoiceSId", @"cGST_EInvoiceSections_" + iYear.ToString(), ref sQueryIn);
                    sQueryOut = "INSERT INTO cGST_EInvoiceSections_" + iYear.ToString() + " (iEInvoiceSId,iVoucherType) values(" + iEInvId.ToString() + "," + iVoucherType.ToString() + ")";
                    _Result = _BLReg.GetExecute(sQueryOut, ref sQueryIn, iCompanyId);
                    // GetExecute's result is treated as a row count, so 0 or less counts as a
                    // failed insert and returns -1 with its message.
                    if (_Result <= 0)
                    {
                        strError = sQueryIn;
                        return -1;
                    }
                }
                // Whether the row was found or just inserted, the method reports the id, not the
                // insert's execute result.
                _Result = iEInvId;
                #endregion
            }
            catch (Exception e)
            {
                // Exceptions are logged under this method's name and turned into -1, so callers
                // test for a negative result.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] SaveEInvoiceVoucherMapping : " + e.Message);
                strError = e.Message;
                return -1;
            }
            return _Result;
        }
    }
}
