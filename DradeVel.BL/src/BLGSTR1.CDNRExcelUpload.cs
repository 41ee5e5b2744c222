/*
 * Builds one large SQL Server query that returns one row per voucher body line for a given credit
 * or debit note voucher type, runs it through objBLReg.GetData and returns the first result table.
 * The GST field mappings in lstVMD are first turned into table.column references, and which of
 * those references exist decides the tax, cess, charge and discount columns the inner grouped
 * select emits. The inner select is wrapped as derived table a, and an outer select fills
 * defaults, derives rates and validity flags and joins the referenced voucher by its abbreviation.
 * While columns are emitted, sColDataAmount collects every non-aggregated expression so that the
 * GROUP BY written near the end matches the select list, and the two must be changed together. Any
 * failure comes back as a null table with the message in strError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Focus.Common.DataStructs;
using DradeVel.DataStructs;

using Focus.DatabaseFactory;
using System.Data.SqlClient;
using System.Windows;
using System.Security.Cryptography;
using System.Web.Security;
using System.Data;
using System.Transactions;
using System.Xml.Serialization;

using FControls;

namespace DradeVel.BL
{
    public partial class BLGSTR1
    {
        /// <summary>
        /// Whether iVoucherType is in lstVouchersWithGST22A splits the work into two paths. The
        /// item path reads products, quantities and the mapped tax columns. The body-field path
        /// reads tax amounts from the voucher-specific tbody table. sSEDate, sCustFilterQry,
        /// sCondition, sTbljoin, sColumns and sColumnsGroupBy are pasted into the SQL text as
        /// given, so they must be valid SQL fragments: sSEDate a complete predicate, the two
        /// filters starting with their own AND, and sColumnsGroupBy covering every plain column
        /// that sColumns adds. Returns an empty table when the query yields no tables and null on
        /// any failure.
        /// </summary>
        public DataTable GetCDNRInvoicesforExcelUpload(int iCompId, bool bOnline, bool bSubLedger, GSTPreferences objPref, int iVoucherType, string sBType, List<GSTFieldsMapping> lstVMD,
            string sSEDate, int iTag, int CurSelId, string sCustFilterQry, string sCondition, int iFilingStatus, string sTbljoin, string sColumns, string sColumnsGroupBy, bool bReportUOM, int iEnableCrDrBodyFldsQuery, int iShipAddIsASeperateMaster, ref string strError)
        {
            // Shared error buffer passed by ref to every helper call. It is cleared before
            // IsReturnsEnabled, and its latest text is what gets logged and copied to strError
            // when the query fails.
            string sReturn = string.Empty;
            // Stays empty and is returned as such when GetData gives back a DataSet with no
            // tables.
            DataTable dtTable = new DataTable();
            try
            {
                // Voucher types derived from the listed base types. Membership of iVoucherType in
                // this list is tested repeatedly below and selects the item path. That path brings
                // product-level columns, rate validation against a fixed set, the adjusted-invoice
                // header columns regardless of iEnableCrDrBodyFldsQuery, and the filter that drops
                // lines without a product.
                List<IdNamePair> lstVouchersWithGST22A = objBLGen.GetVTypesByBaseVType("1792,6400,2048", ref sReturn, 0);

                StringBuilder sb = new StringBuilder();

                // The year id is the suffix of every year-specific table name, and it is also
                // appended straight onto each mapping's sTableName before the dot. For example,
                // sTableName "T_" with year 3 and column "InputX" gives "T_3.InputX". The
                // other-charges subquery relies on this shape when it swaps the body screen table
                // name for its alias.
                int iYearID = GetiYearID.iYearID;
                // Comma-led list of the non-aggregated expressions used in the inner select's
                // column list. It is appended to the GROUP BY, so any plain column added to the
                // select without also being added here makes SQL Server reject the query.
                string sColDataAmount = string.Empty;
                // Full column references for the mapped rate columns and the taxable value. Each
                // stays empty when its mapping is absent or has no column, and the empty checks
                // further down pick the query shape from that.
                string sRTValue = string.Empty; string sCTValue = string.Empty; string sIRTValue = string.Empty; string sCSRTValue = string.Empty; string sInValue = string.Empty;
                string sRoundOffSumSelect = string.Empty; string sOtherChargesSumSelect = string.Empty; string sDiscountSumSelect = string.Empty; string sCessNonAdValSumSelect = string.Empty; string sStateCesSumSelect = string.Empty; string sStateCesNonAdvlAmtSumSelect = string.Empty;
                // Each flag is true only when the matching mapping is a footer field. A body-line
                // mapping fills the matching *SumSelect reference but leaves the flag false, which
                // changes how round-off, other charges and discount are emitted and what the
                // bFooter* output columns say.
                bool bRoundOff = false; bool bOtherCharges = false; bool bDiscount = false; bool bCessNonAdVal = false; bool bStateCes = false; bool bStateCesNonAdvlAmt = false;

                // Defaults that stay in place unless GetBodyFieldsPostAccountsValue changes them.
                // On the body-field path they are written into the SQL as quoted literals, so the
                // CASE tests on them resolve the same way for every row of the query.
                string sTypeofInterState = "NO";
                string sTypeofIntraState = "NO";
                string sJourSubWithIGST = "NO";

                // Table name of the ship-to master. When it stays empty, all shipping columns,
                // joins and group-by entries are left out, because each of those places checks
                // both the master number and this name.
                string sShipAddTableName = string.Empty;

                #region Additional
                // Looked up only for a positive master number; a failed lookup leaves the name
                // empty, and the query then runs as if no ship-to master were configured.
                if (iShipAddIsASeperateMaster > 0)
                {
                    sShipAddTableName = objBLGen.GetMasterTableName(iCompId, iShipAddIsASeperateMaster, ref sReturn);
                }
                // Names are trimmed so that the exact, case-sensitive comparisons below still
                // match names stored with stray spaces.
                lstVMD.ForEach(x => x.sParameterName = x.sParameterName.Trim());
                #endregion
                // Each list gathers the mappings with one exact parameter name. Only the first
                // entry of each list is read below, so any duplicate mapping for the same name
                // after the first has no effect on the query.
                List<GSTFieldsMapping> lstCGSTSGST = lstVMD.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt").ToList();
                List<GSTFieldsMapping> lstIGST = lstVMD.Where(x => x.sParameterName == "irt").ToList();
                List<GSTFieldsMapping> lstCess = lstVMD.Where(x => x.sParameterName == "csrt").ToList();
                List<GSTFieldsMapping> lstTaxableValue = lstVMD.Where(x => x.sParameterName == "txval").ToList();
                List<GSTFieldsMapping> lstRoundOff = lstVMD.Where(x => x.sParameterName == "roundoff").ToList();
                List<GSTFieldsMapping> lstOtherCharges = lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList();
                List<GSTFieldsMapping> lstDiscount = lstVMD.Where(x => x.sParameterName == "Discount").ToList();
                List<GSTFieldsMapping> lstCessNonAdVal = lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList();
                List<GSTFieldsMapping> lstStateCes = lstVMD.Where(x => x.sParameterName == "StateCes").ToList();
                List<GSTFieldsMapping> lstStateCesNonAdvlAmt = lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList();
                if (lstCGSTSGST.Count > 0)
                {
                    // lstCGSTSGST can hold only one of "crt" and "srt"; the missing one is
                    // skipped.
                    GSTFieldsMapping objCGSTField = lstCGSTSGST.Where(x => x.sParameterName == "crt").FirstOrDefault();
                    if (objCGSTField != null && !string.IsNullOrEmpty(objCGSTField.sColumn))
                    {
                        sCTValue = objCGSTField.sTableName + iYearID.ToString() + "." + objCGSTField.sColumn;
                    }
                    GSTFieldsMapping objSGSTField = lstCGSTSGST.Where(x => x.sParameterName == "srt").FirstOrDefault();
                    if (objSGSTField != null && !string.IsNullOrEmpty(objSGSTField.sColumn))
                    {
                        sRTValue = objSGSTField.sTableName + iYearID.ToString() + "." + objSGSTField.sColumn;
                    }
                }
                // The list already holds only "irt" entries, so the repeated filter returns the
                // same list, and index 0 exists because Count is above zero. A mapping with an
                // empty sColumn leaves sIRTValue empty, which routes the later branches as if IGST
                // were not mapped at all. The cess and taxable-value blocks that follow use the
                // same rule.
                if (lstIGST.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstIGST.Where(x => x.sParameterName == "irt").ToList()[0].sColumn))
                    {
                        sIRTValue = lstIGST.Where(x => x.sParameterName == "irt").ToList()[0].sTableName + iYearID.ToString() + "." + lstIGST.Where(x => x.sParameterName == "irt").ToList()[0].sColumn;
                    }
                }
                if (lstCess.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstCess.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn))
                    {
                        sCSRTValue = lstCess.Where(x => x.sParameterName == "csrt").ToList()[0].sTableName + iYearID.ToString() + "." + lstCess.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn;
                    }
                }
                if (lstTaxableValue.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstTaxableValue.Where(x => x.sParameterName == "txval").ToList()[0].sColumn))
                    {
                        sInValue = lstTaxableValue.Where(x => x.sParameterName == "txval").ToList()[0].sTableName + iYearID.ToString() + "." + lstTaxableValue.Where(x => x.sParameterName == "txval").ToList()[0].sColumn;
                    }
                }
                // Round-off counts only when it is mapped as a body-line or a footer field; any
                // other placement leaves both the reference and the flag unset. Only the footer
                // case sets bRoundOff, and RoundOff is read from the column only when bRoundOff is
                // true. A body-line round-off mapping therefore yields a zero RoundOff.
                if (lstRoundOff.Count > 0)
                {
                    if (lstRoundOff.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == Convert.ToInt32((HeaderBodySettingsFieldMappings.BodyLineFields))
                        || lstRoundOff.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == Convert.ToInt32((HeaderBodySettingsFieldMappings.FooterFields)))
                    {
                        if (!string.IsNullOrEmpty(lstRoundOff.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn))
                        {
                            sRoundOffSumSelect = lstRoundOff.Where(x => x.sParameterName == "roundoff").ToList()[0].sTableName + iYearID.ToString() + "." + lstRoundOff.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn;
                        }
                        if (lstRoundOff.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == Convert.ToInt32((HeaderBodySettingsFieldMappings.FooterFields)))
                        {
                            bRoundOff = true;
                        }
                    }
                }
                // Other charges use both placements. A footer mapping is read from its column
                // directly. A body-line mapping makes the query sum the column over all body lines
                // of the same header in a correlated subquery.
                if (lstOtherCharges.Count > 0)
                {
                    if (lstOtherCharges.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == Convert.ToInt32((HeaderBodySettingsFieldMappings.BodyLineFields))
                        || lstOtherCharges.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == Convert.ToInt32((HeaderBodySettingsFieldMappings.FooterFields)))
                    {
                        if (!string.IsNullOrEmpty(lstOtherCharges.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sColumn))
                        {
                            sOtherChargesSumSelect = lstOtherCharges.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sTableName + iYearID.ToString() + "." + lstOtherCharges.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sColumn;
                        }
                        if (lstOtherCharges.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == Convert.ToInt32((HeaderBodySettingsFieldMappings.FooterFields)))
                        {
                            bOtherCharges = true;
                        }

                    }
                }
                // Discount is read only for a footer mapping. A body-line mapping fills
                // sDiscountSumSelect, but the emitted Discount is still zero, because the value
                // branch also requires bDiscount.
                if (lstDiscount.Count > 0)
                {
                    if (lstDiscount.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == Convert.ToInt32((HeaderBodySettingsFieldMappings.BodyLineFields))
                        || lstDiscount.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == Convert.ToInt32((HeaderBodySettingsFieldMappings.FooterFields)))
                    {
                        if (!string.IsNullOrEmpty(lstDiscount.Where(x => x.sParameterName == "Discount").ToList()[0].sColumn))
                        {
                            sDiscountSumSelect = lstDiscount.Where(x => x.sParameterName == "Discount").ToList()[0].sTableName + iYearID.ToString() + "." + lstDiscount.Where(x => x.sParameterName == "Discount").ToList()[0].sColumn;
                        }
                        if (lstDiscount.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == Convert.ToInt32((HeaderBodySettingsFieldMappings.FooterFields)))
                        {
                            bDiscount = true;
                        }
                    }
                }
                // Non-ad-valorem cess, state cess and the state cess non-ad-valorem amount are
                // added into the Cess total whenever their reference is set, whether the mapping
                // is a body-line or a footer field.
                if (lstCessNonAdVal.Count > 0)
                {
                    if (lstCessNonAdVal.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == Convert.ToInt32((HeaderBodySettingsFieldMappings.BodyLineFields))
                        || lstCessNonAdVal.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == Convert.ToInt32((HeaderBodySettingsFieldMappings.FooterFields)))
                    {
                        if (!string.IsNullOrEmpty(lstCessNonAdVal.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn))
                        {
                            sCessNonAdValSumSelect = lstCessNonAdVal.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sTableName + iYearID.ToString() + "." + lstCessNonAdVal.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn;
                        }
                        if (lstCessNonAdVal.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == Convert.ToInt32((HeaderBodySettingsFieldMappings.FooterFields)))
                        {
                            bCessNonAdVal = true;
                        }
                    }
                }
                if (lstStateCes.Count > 0)
                {
                    if (lstStateCes.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == Convert.ToInt32((HeaderBodySettingsFieldMappings.BodyLineFields))
                        || lstStateCes.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == Convert.ToInt32((HeaderBodySettingsFieldMappings.FooterFields)))
                    {
                        if (!string.IsNullOrEmpty(lstStateCes.Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn))
                        {
                            sStateCesSumSelect = lstStateCes.Where(x => x.sParameterName == "StateCes").ToList()[0].sTableName + iYearID.ToString() + "." + lstStateCes.Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn;
                        }
                        if (lstStateCes.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == Convert.ToInt32((HeaderBodySettingsFieldMappings.FooterFields)))
                        {
                            bStateCes = true;
                        }
                    }
                }
                if (lstStateCesNonAdvlAmt.Count > 0)
                {
                    if (lstStateCesNonAdvlAmt.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == Convert.ToInt32((HeaderBodySettingsFieldMappings.BodyLineFields))
                        || lstStateCesNonAdvlAmt.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == Convert.ToInt32((HeaderBodySettingsFieldMappings.FooterFields)))
                    {
                        if (!string.IsNullOrEmpty(lstStateCesNonAdvlAmt.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn))
                        {
                            sStateCesNonAdvlAmtSumSelect = lstStateCesNonAdvlAmt.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sTableName + iYearID.ToString() + "." + lstStateCesNonAdvlAmt.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn;
                        }
                        if (lstStateCesNonAdvlAmt.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == Convert.ToInt32((HeaderBodySettingsFieldMappings.FooterFields)))
                        {
                            bStateCesNonAdvlAmt = true;
                        }
                    }
                }

                #region Additional Info for Credit Note/Debit Note
                // Start of the outer select over derived table a. For CN-Sales the reference
                // voucher type and name come from the outer cCore_Vouchers join on a.AdjInvVt, and
                // AdjInvNo and AdjInvDate are repeated as RefAdjNo and RefAdjDate. Other document
                // types get a blank reference name and date, and a NULL AdjInvNo becomes ''. An
                // empty or NULL NatureofDocument or DocType from the inner select is replaced with
                // the credit or debit default.
                if (sBType == "CN-Sales")
                {
                    sb.AppendFormat("SELECT a.iHeaderId,ISNULL(cCore_Vouchers_{0}.iVoucherType,0) RefAdjVType,a.AdjInvNo RefAdjNo, a.AdjInvDate RefAdjDate,cCore_Vouchers_{0}.sName RefAdjVName,0 IsAdjInvFiled,", iYearID);
                    sb.Append("CASE WHEN (ISNULL(a.NatureofDocument,'') <> '') THEN a.NatureofDocument ELSE 'Credit Note' END as NatureofDocument,");
                    sb.Append("CASE WHEN (ISNULL(a.DocType,'') <> '') THEN a.DocType ELSE 'C' END as DocType,");
                }
                else
                {
                    sb.AppendFormat("SELECT a.iHeaderId,ISNULL(cCore_Vouchers_{0}.iVoucherType,0) RefAdjVType,CASE WHEN (ISNULL(a.AdjInvNo,'') <> '') THEN a.AdjInvNo ELSE '' END as RefAdjNo,'' RefAdjVName,'' RefAdjDate,0 IsAdjInvFiled,", iYearID);
                    sb.Append("CASE WHEN (ISNULL(a.NatureofDocument,'') <> '') THEN a.NatureofDocument ELSE 'Debit Note' END as NatureofDocument,");
                    sb.Append("CASE WHEN (ISNULL(a.DocType,'') <> '') THEN a.DocType ELSE 'D' END as DocType,");
                }
                
                // ReverseCharge is 'Y' only when the line's category text is exactly 'Reverse
                // Charge', so a NULL or any other category gives 'N'.
                sb.Append("a.AdjInvVt, a.AdjInvNo, a.AdjInvDate,CASE WHEN (ISNULL(a.ProdCategory,'') = 'Reverse Charge') THEN 'Y' ELSE 'N' END as ReverseCharge,");
                sb.Append("a.ValidAdjInvNo,a.CVState,a.CViState,");
                // NumericPrefix is 1 when InvNo has no character outside 0-9: '1024' gives 1 and
                // 'CN/12' gives 0. An empty InvNo also gives 1, while a NULL InvNo makes the LIKE
                // unknown and gives 0.
                sb.Append("CASE WHEN (a.InvNo NOT LIKE '%[^0-9]%') THEN 1 ELSE 0 END as NumericPrefix,");
                // sBType becomes a constant Document column. Single quotes are doubled so the
                // literal stays closed, e.g. CN's becomes 'CN''s', and a null sBType becomes ''.
                sb.Append("'" + (sBType ?? string.Empty).Replace("'", "''") + "' Document, a.AdjInvValue,a.VType,a.ShippingTagName,a.ShippingTagCode,a.GSTIN,a.ValidGSTIN,1 ValidAdjustment,a.VName,");
                sb.Append("a.InvNo,a.InvDate,a.ReasonIssueNote,a.PlaceofSupply,a.ValidPlaceofSupply,a.CustomerVendor,a.CustomerVendorCode,a.SalesPurAccount,a.TypeofTaxpayers,");
                sb.Append("a.EcomType,a.EcomTIN,a.iPlaceofSupply,a.InvValue,a.InclusiveTax,a.ValidInvValue,a.CGST,a.SGST,a.IGST,a.RoundOff,a.OtherCharges,a.Discount,");
                // A positive TaxableValue from the inner select wins. Otherwise it is rebuilt from
                // the tax as 100 / rate * tax, using IGST when its rate is positive, else CGST
                // plus SGST. Example: IGSTRate 18 and IGST 90 give 100/18*90, about 500.00.
                // CGSTRate 9 and SGSTRate 9 with 45 tax each give the same result. NULLIF turns a
                // zero rate or zero tax into NULL, and ISNULL then yields 0.
                sb.AppendFormat("CASE WHEN (ISNULL(a.TaxableValue, 0) > 0) THEN CAST(ISNULL(a.TaxableValue, 0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(a.IGSTRate, 0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(a.IGSTRate as decimal(20,3))), 0) * NULLIF((+cast(a.IGST as decimal(20,5))), 0) as decimal(20, 2))),0) ELSE CAST(ISNULL(ABS(CAST(100 / NULLIF((+cast(a.CGSTRate as decimal(20,3)) + cast(a.SGSTRate as decimal(20,3))), 0) * NULLIF((+cast(a.CGST as decimal(20,5)) + cast(a.SGST as decimal(20,5))), 0) as decimal(20,5))),0) as decimal(20, 2)) END) END as TaxableValue,", iYearID);

                if (lstVouchersWithGST22A.Where(x => x.ID == iVoucherType).Count() > 0)
                {
                    // On the item path, Rate is IGSTRate when it is positive, else CGSTRate plus
                    // SGSTRate, to two decimals. ValidRate is 1 only when that rate is one of the
                    // listed values. For example, 9 + 9 gives 18.00 and 1, while 9 + 8 gives 17.00
                    // and 0.
                    sb.Append("1 SalPurReturnType,CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CAST(a.CGSTRate as decimal(20,3)) + CAST(a.SGSTRate as decimal(20,3)) as decimal(20,2)) END as Rate,CASE WHEN (CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CAST(a.CGSTRate as decimal(20,3)) + CAST(a.SGSTRate as decimal(20,3)) as decimal(20,2)) END) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00) THEN 1 ELSE 0 END as ValidRate,");
                }
                else
                {
                    // On the body-field path, a positive IGSTRate is used as it is; otherwise the
                    // CGST+SGST sum is snapped into bands tested in order, and ValidRate is always
                    // 1. Traces: a sum of 0.05 gives 0.10, 0.5 gives 0.25, exactly 1 gives 1.00,
                    // 1.5 gives 1.50, 2.5 gives 3.00, 4.5 gives 5.00 and 7 gives 7.50. Sums of 0,
                    // exactly 4, exactly 6 or above 8 fall to the ELSE, which rounds each rate to
                    // a whole number and adds them, so 9 + 9 gives 18.00.
                    sb.Append("0 SalPurReturnType,CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CASE WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 0.10) THEN 0.10 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0.10 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 1) THEN 0.25 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0.25 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 1) THEN 1.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 1 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 2) THEN 1.50 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 2 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 4) THEN 3.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 4 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 6) THEN 5.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 6 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 8) THEN 7.50 ELSE (ROUND(CAST(a.CGSTRate as decimal(20,2)), 0) + ROUND(CAST(a.SGSTRate as decimal(20,2)), 0)) END as decimal(20,2)) END as Rate,1 ValidRate,");
                }


                // Product, HSN, unit and quantity columns pass through from the inner select
                // unchanged; on the body-field path they hold the placeholders set there.
                sb.AppendFormat("a.HSN,a.Product,a.ProductCode,a.ProdType,a.Quantity,a.Units,a.FUnits,");                
                // ProdCategory keeps a non-empty inner value; a NULL inner value makes the first
                // test unknown, so the row falls through. Next, any positive rate gives 'Normal'.
                // With all rates zero, the referenced voucher's lines are looked up in
                // vGST_GetTopProduct by AdjInvNo and voucher name. The first Exempted, Nil or
                // Non-GST line by iBodyId is used if one exists; otherwise any one row of that
                // voucher is used.
                sb.AppendFormat("CASE WHEN (a.ProdCategory <> '') THEN a.ProdCategory WHEN ((ISNULL(a.IGSTRate,0) + ISNULL(a.CGSTRate,0) + ISNULL(a.SGSTRate,0)) > 0) THEN 'Normal' ELSE (CASE WHEN ((select COUNT(*) from vGST_GetTopProduct_{0} WHERE VoucherNo=a.AdjInvNo and VName=cCore_Vouchers_{0}.sName AND ProductCategory IN ('Exempted','Nil','Non-GST')) > 0) THEN (select TOP 1 ProductCategory from vGST_GetTopProduct_{0} WHERE VoucherNo=a.AdjInvNo and VName=cCore_Vouchers_{0}.sName AND ProductCategory IN ('Exempted','Nil','Non-GST') ORDER BY iBodyId) ELSE (select TOP 1 ProductCategory from vGST_GetTopProduct_{0} WHERE VoucherNo=a.AdjInvNo and VName=cCore_Vouchers_{0}.sName) END) END as ProdCategory,", iYearID);
                // IsEXPInvoice is 1 when the referenced voucher type has a section named EXP.
                // Otherwise it is NULL, since the subquery then returns no row.
                sb.AppendFormat("a.Cess,a.BusinessType,a.URType,a.CustBType,(select 1 from cGST_Sections_{0} where iVoucherType= cCore_Vouchers_{0}.iVoucherType and sSectionName='EXP') as IsEXPInvoice, ", iYearID);
                sb.Append("a.OriginalInvNo,a.OriginalInvDate,a.AmendedDoc,a.SuspendedDoc,a.OriginalMonthName,a.OriginalMonth,a.AmendedDocDiffMonth,");
                // iStatus is a fixed 1 on every row, and iFilingStatus passes through from the
                // inner select.
                sb.Append("a.PreGST,1 iStatus,iFilingStatus");
                // Opens the derived table that is closed and aliased a just before the outer
                // voucher join.
                sb.AppendFormat(" FROM ( ", iYearID);
                #endregion

                // The inner select groups rows by body id, so each output row is one voucher line.
                // bookac is either the ledger account or the subledger, depending on bSubLedger,
                // and vAcct, joined on the line's iCode, supplies SalesPurAccount.
                sb.AppendFormat(" select tCore_Header_{0}.iHeaderId,cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo,bookac.sName CustomerVendor,bookac.sCode CustomerVendorCode,vAcct.sName SalesPurAccount,", iYearID);

                // bOnline picks which date function formats the header date, and the same choice
                // is repeated for the adjusted-invoice date.
                if (!bOnline)
                {
                    sb.AppendFormat(" dbo.fGST_GetDate(tCore_Header_{0}.iDate) InvDate,", iYearID);
                }
                else
                {
                    sb.AppendFormat(" dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) InvDate,", iYearID);
                }
                #region Shipping Account
                if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(sShipAddTableName))
                {
                    // With a ship-to master, a ship-to code of 'NA' falls back to the book
                    // account's GSTIN, and any other code uses the ship-to GSTIN. The shipping
                    // name and code are blank strings when no ship-to row joins.
                    sb.Append("ISNULL(shipAcct.sName,'') ShippingTagName,ISNULL(shipAcct.sCode,'') ShippingTagCode,");
                    sb.AppendFormat(" CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN (ISNULL(bookac.GSTIN,'')) ELSE (ISNULL(shipAcct.GSTIN,'')) END as GSTIN,ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers,", iYearID);
                    // For ValidGSTIN, BusinessTypes 0, or 2 with TypeofTaxpayers 8 or 14, needs a
                    // GSTIN to be present. BusinessTypes 1, or the remaining cases of 2, needs it
                    // to be absent; for example, BusinessTypes 1 with an empty GSTIN gives 1.
                    // Other types give '', which the int-typed CASE turns into 0. The GSTIN tested
                    // follows the same 'NA' rule as the GSTIN column.
                    sb.AppendFormat(" CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN (CASE WHEN ((ISNULL(bookac.BusinessTypes, 0) = 0) OR (ISNULL(bookac.BusinessTypes, 0) = 2 AND (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END)	WHEN (ISNULL(bookac.BusinessTypes, 0) = 1 OR ISNULL(bookac.BusinessTypes, 0) = 2) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') = '') THEN 1 ELSE 0 END) ELSE '' END) ELSE (CASE WHEN ((ISNULL(bookac.BusinessTypes, 0) = 0) OR (ISNULL(bookac.BusinessTypes, 0) = 2 AND ((ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14) OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) THEN (CASE WHEN(ISNULL(shipAcct.GSTIN, '') <> '') THEN 1 ELSE 0 END) WHEN (ISNULL(bookac.BusinessTypes, 0) = 1 OR ISNULL(bookac.BusinessTypes, 0) = 2) THEN (CASE WHEN(ISNULL(shipAcct.GSTIN, '') = '') THEN 1 ELSE 0 END) ELSE '' END) END as ValidGSTIN,", iYearID);
                }
                else
                {
                    // Without a ship-to master, the book account alone supplies GSTIN and
                    // ValidGSTIN, under the same business-type rules as above.
                    sb.Append("'' ShippingTagName,'' ShippingTagCode,");
                    sb.AppendFormat(" ISNULL(bookac.GSTIN,'') GSTIN,ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers,", iYearID);
                    sb.AppendFormat(" CASE WHEN ((ISNULL(bookac.BusinessTypes, 0) = 0) OR (ISNULL(bookac.BusinessTypes, 0) = 2 AND (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END)	WHEN (ISNULL(bookac.BusinessTypes, 0) = 1 OR ISNULL(bookac.BusinessTypes, 0) = 2) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') = '') THEN 1 ELSE 0 END) ELSE '' END as ValidGSTIN,", iYearID);
                }
                #endregion

                #region Amended Doc- Credit/Debit
                // Adjusted-invoice columns are read from the voucher's header table on the item
                // path, or when iEnableCrDrBodyFldsQuery is zero or less. Otherwise the outer
                // select still refers to AdjInvVt, AdjInvNo, ValidAdjInvNo, AdjInvValue, PreGST,
                // AdjInvDate and ReasonIssueNote, so those columns must arrive through sColumns.
                // The same condition guards the state join and the header group-by columns.
                if (iEnableCrDrBodyFldsQuery <= 0 || lstVouchersWithGST22A.Where(x => x.ID == iVoucherType).Count() > 0)
                {
                    // theader.inum is split at its first colon into a voucher abbreviation and a
                    // number, so 'SI:0045' gives 'SI' and '0045'. SUBSTRING from position 0, with
                    // the colon's index as the length, yields exactly the characters before the
                    // colon. With no colon, CHARINDEX is 0, so AdjInvVt becomes '' and AdjInvNo
                    // the whole text.
                    sb.AppendFormat(" CASE WHEN (ISNULL(theader.inum, '') <> '') THEN (SUBSTRING(theader.inum,0,CHARINDEX(':',theader.inum))) ELSE '' END as AdjInvVt,CASE WHEN (ISNULL(theader.inum, '') <> '') THEN (SUBSTRING(theader.inum,CHARINDEX(':',theader.inum) + 1,LEN(theader.inum))) ELSE '' END as AdjInvNo,");
                    // AdjInvValue is the absolute value rounded to two decimals. PreGST is 'Y'
                    // when the referenced date is below the same iDate cutoff that the WHERE
                    // clause applies to this voucher.
                    sb.AppendFormat(" CASE WHEN(ISNULL(theader.inum, '') <> '') THEN 1 ELSE 0 END as ValidAdjInvNo,CAST(ISNULL(ABS(theader.val),0) as decimal(20,2)) AdjInvValue,CASE WHEN (theader.idt < 132187905) THEN 'Y' ELSE 'N' END as PreGST,");
                    if (!bOnline)
                    {
                        sb.AppendFormat("dbo.fGST_GetDate(theader.idt) AdjInvDate,");
                    }
                    else
                    {
                        sb.AppendFormat("dbo.fGST_GetDateMonth(theader.idt) AdjInvDate,");
                    }
                    // Reason codes 0 through 5 map to the first six labels. A NULL reason counts
                    // as 0, and any other value gives '07-Others'.
                    sb.AppendFormat(" CASE WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 0) THEN '01-Sales Return' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 1) THEN '02-Post Sale Discount' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 2) THEN '03-Deficiency in services' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 3) THEN '04-Correction in Invoice' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 4) THEN '05-Change in POS' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 5) THEN '06-Finalization of Provisional assessment' ELSE '07-Others' END as ReasonIssueNote,", iYearID);                    
                }
                #endregion
                // CVState is the formatted state for a positive GSTStateName and '' otherwise,
                // while CViState turns an empty string into 0. Both come from bookac, so they
                // follow the subledger or account choice.
                sb.AppendFormat(" CASE WHEN (ISNULL(bookac.GSTStateName,0) > 0) THEN dbo.fGST_GetPOS(bookac.GSTStateName) ELSE '' END AS CVState, CASE WHEN bookac.GSTStateName = '' THEN 0 ELSE ISNULL(bookac.GSTStateName, 0) END CViState,", iYearID);

                
                // Masking with 0xff00 keeps bits 8 to 15 of the voucher type, so for 0x0F05 the
                // test sees 3840 and labels the row 'Debit Note'. Values outside the listed ones
                // leave '', which the outer select replaces with its default.
                sb.AppendFormat(" CASE WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (3840)) THEN 'Debit Note' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4096)) THEN 'Credit Note' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4864)) THEN 'Refund Voucher' ELSE '' END as NatureofDocument,", iYearID);
                sb.AppendFormat(" CASE WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (3840)) THEN 'D' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4096,1793)) THEN 'C' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4864)) THEN 'R' ELSE '' END as DocType,", iYearID);
                // Place of supply comes from vmCore_State. The columns are the formatted name, the
                // numeric TIN with '' turned into 0, and ValidPlaceofSupply, which is 1 only for a
                // positive TIN. A missing state row gives '', 0 and 0.
                sb.AppendFormat(" CASE WHEN (ISNULL(vmCore_State.TIN,0) > 0) THEN dbo.fGST_GetPOS(vmCore_State.TIN) ELSE '' END AS PlaceofSupply, CASE WHEN vmCore_State.TIN = '' THEN 0 ELSE ISNULL(vmCore_State.TIN, 0) END iPlaceofSupply, CASE WHEN (ISNULL(vmCore_State.TIN, 0) > 0) THEN 1 ELSE 0 END as ValidPlaceofSupply, ", iYearID);                
                sb.AppendFormat(" 1 ValidInvValue,", iYearID);
                // The amendment columns are fixed blanks or zeros here, and SuspendedDoc is 1 for
                // any positive bSuspended.
                sb.AppendFormat("'' OriginalInvNo,0 AmendedDoc,CASE WHEN (ISNULL(tCore_Header_{0}.bSuspended,0) > 0) THEN 1 ELSE 0 end AS SuspendedDoc,", iYearID);
                sb.AppendFormat("'' OriginalMonthName,'' OriginalMonth,0 AmendedDocDiffMonth,'' OriginalInvDate,", iYearID);
                // bSuspended is read outside any aggregate, so it goes into the group-by list.
                // This entry also guarantees that sColDataAmount starts with a comma.
                sColDataAmount = sColDataAmount + string.Format(",tCore_Header_{0}.bSuspended", iYearID);
                // On the item path, product, unit and quantity columns are selected per line, and
                // the tax comes from the mapped columns.
                if (lstVouchersWithGST22A.Where(x => x.ID == iVoucherType).Count() > 0)
                {
                    sb.AppendFormat(" 0 InclusiveTax,ISNULL(vmCore_Product.HSNSAC, '') HSN,ISNULL(vmCore_Product.sName, '') Product,ISNULL(vmCore_Product.sCode, '') ProductCode,", iYearID);
                    // With the HSN-based item type setting on, a line is a service when its HSN
                    // code starts with 99. So '998314' gives Service, '8471' gives Goods, and
                    // '1999' gives Goods because CHARINDEX returns 3 there. With the setting off,
                    // iProductType 1 means Service.
                    if (objBLGen.IsItemtypeHSNcodeEnabled(iCompId))
                    {
                        sb.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(vmCore_Product.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,", iYearID);
                    }
                    else
                    {
                        sb.AppendFormat(" CASE WHEN (vmCore_Product.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,", iYearID);
                    }
                    // A NULL or 0 category is 'Normal', codes 1 to 5 get their labels, and
                    // anything else gives ''.
                    sb.AppendFormat(" CASE WHEN (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0)) THEN 'Normal' WHEN (vmCore_Product.ProductCategory = 1) THEN 'Capital Goods' WHEN (vmCore_Product.ProductCategory = 2) THEN 'Exempted' WHEN(vmCore_Product.ProductCategory = 3) THEN 'Non-GST' WHEN(vmCore_Product.ProductCategory = 4) THEN 'Reverse Charge' WHEN (vmCore_Product.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,", iYearID);
                    // With bReportUOM set, the product's base unit is used together with the
                    // quantity in base units; otherwise the line's own unit and quantity are used.
                    // The group-by additions at the end of the item path follow the same choice.
                    if (bReportUOM)
                    {
                        sb.AppendFormat("ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) Units,");
                        sb.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantityInBase) as decimal(20,2)),0) Quantity,",iYearID);
                    }
                    else
                    {
                        sb.AppendFormat("ISNULL(mCore_Units.sName,'') FUnits,dbo.fGST_GetFUnits(mCore_Units.sName) Units,");
                        sb.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantity) as decimal(20,2)),0) Quantity,",iYearID);
                    }
                    // With transaction-currency reporting, amounts are taken as stored. The else
                    // branch multiplies each amount by mCurrency.fExchangeRate, using 1 when no FX
                    // row joins. Within each, the branch depends on which tax columns are mapped:
                    // IGST together with CGST or SGST, IGST alone, both CGST and SGST, or none.
                    if (objPref.bReportTransCurrency)
                    {
                        if ((!string.IsNullOrEmpty(sCTValue) || !string.IsNullOrEmpty(sRTValue)) && !string.IsNullOrEmpty(sIRTValue))
                        {
                            // Each rate column is the mapped reference. Its amount is the same
                            // reference with "Input" replaced by "Val", so the mappings must
                            // follow that naming for the amount to be found. CGST and SGST rates
                            // keep three decimals, while IGST keeps two.
                            sb.AppendFormat("CAST(ISNULL(" + sIRTValue + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(" + sIRTValue.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + sCTValue + ",0) as decimal(10,3)) CGSTRate,CAST(ISNULL(" + sCTValue.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sRTValue + ",0) as decimal(10,3)) SGSTRate,CAST(ISNULL(" + sRTValue.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,");
                            if (string.IsNullOrEmpty(sInValue))
                            {
                                // Without a taxable-value mapping, TaxableValue is rebuilt as 100
                                // / rate * tax over the line's group. IGST at 18% with 90 tax
                                // gives about 500.00. When the IGST rate is zero, CGST plus SGST
                                // is used instead.
                                sb.AppendFormat("CASE WHEN (ISNULL(" + sIRTValue + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIRTValue + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIRTValue.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCTValue + ") as decimal(20, 2)) + cast(SUM(" + sRTValue + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCTValue.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sRTValue.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,", iYearID);
                                // InvValue is the line amount when all three rates are zero.
                                // Otherwise it is the tax plus the rebuilt taxable value, e.g. 90
                                // + 500 = 590.00.
                                sb.AppendFormat("CASE WHEN ((ISNULL(" + sIRTValue + ",0) + ISNULL(" + sCTValue + ",0) + ISNULL(" + sRTValue + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sIRTValue + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + sIRTValue.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIRTValue + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIRTValue.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + sCTValue.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sRTValue.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCTValue + ") as decimal(20, 2)) + cast(SUM(" + sRTValue + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCTValue.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sRTValue.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearID);
                            }
                            else
                            {
                                // With a taxable-value mapping, InvValue is the tax plus the
                                // mapped taxable amount, so CGST 90 and SGST 90 on 1000 give
                                // 1180.00. TaxableValue itself is emitted after these branches.
                                sb.AppendFormat("CASE WHEN ((ISNULL(" + sIRTValue + ",0) + ISNULL(" + sCTValue + ",0) + ISNULL(" + sRTValue + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sIRTValue + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + sIRTValue.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sInValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + sCTValue.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sRTValue.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sInValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iYearID);
                            }
                            // Both the rate and the amount columns are grouped, because they
                            // appear outside SUM in the CASE tests and in the column values.
                            sColDataAmount = sColDataAmount + ",ISNULL(" + sIRTValue + ",0),ISNULL(" + sCTValue + ",0),ISNULL(" + sRTValue + ",0),ISNULL(" + sIRTValue.Replace("Input", "Val") + ",0),ISNULL(" + sCTValue.Replace("Input", "Val") + ",0),ISNULL(" + sRTValue.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sIRTValue))
                        {
                            // With IGST alone, the CGST and SGST columns are constant zeros, and
                            // the zero-rate fallback to the line amount tests only the IGST rate.
                            sb.AppendFormat("CAST(ISNULL(" + sIRTValue + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(" + sIRTValue.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,");
                            if (string.IsNullOrEmpty(sInValue))
                            {
                                sb.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIRTValue + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIRTValue.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,", iYearID);
                                sb.AppendFormat("CASE WHEN (ISNULL(" + sIRTValue + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sIRTValue.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIRTValue + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIRTValue.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYearID);
                            }
                            else
                            {
                                sb.AppendFormat("CASE WHEN (ISNULL(" + sIRTValue + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sIRTValue.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sInValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ,0)) END as InvValue,", iYearID);
                            }
                            sColDataAmount = sColDataAmount + ",ISNULL(" + sIRTValue + ",0),ISNULL(" + sIRTValue.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sCTValue) && !string.IsNullOrEmpty(sRTValue))
                        {
                            // With CGST and SGST, the IGST columns are zeros. A mapping with only
                            // one of CGST and SGST and no IGST reaches the last branch instead and
                            // reports no tax.
                            sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(" + sCTValue + ",0) as decimal(10,3)) CGSTRate,CAST(ISNULL(" + sCTValue.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sRTValue + ",0) as decimal(10,3)) SGSTRate,CAST(ISNULL(" + sRTValue.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,");
                            if (string.IsNullOrEmpty(sInValue))
                            {
                                sb.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCTValue + ") as decimal(20, 2)) + cast(SUM(" + sRTValue + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCTValue.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sRTValue.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,", iYearID);
                                sb.AppendFormat("CASE WHEN ((ISNULL(" + sCTValue + ",0) + ISNULL(" + sRTValue + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sCTValue.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sRTValue.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCTValue + ") as decimal(20, 2)) + cast(SUM(" + sRTValue + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCTValue.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sRTValue.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iYearID);
                            }
                            else
                            {
                                sb.AppendFormat("CASE WHEN ((ISNULL(" + sCTValue + ",0) + ISNULL(" + sRTValue + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sCTValue.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sRTValue.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sInValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iYearID);
                            }

                            sColDataAmount = sColDataAmount + ",ISNULL(" + sCTValue + ",0),ISNULL(" + sRTValue + ",0),ISNULL(" + sCTValue.Replace("Input", "Val") + ",0),ISNULL(" + sRTValue.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            // With no usable tax mapping, every tax and rate is zero and InvValue
                            // is the line amount. TaxableValue is zero unless a taxable mapping
                            // supplies it just below.
                            sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,");
                            sb.AppendFormat("ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0) InvValue,", iYearID);
                            if (string.IsNullOrEmpty(sInValue))
                            {
                                sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ", iYearID);
                            }
                        }
                        // A mapped taxable value adds a TaxableValue column here. Otherwise the
                        // branches above already emitted one (derived, or zero with no tax
                        // mappings), and the outer select reads a.TaxableValue by name.
                        if (!string.IsNullOrEmpty(sInValue))
                        {
                            // The mapped taxable amount is read from the "Val" form of its
                            // reference, like the tax amounts, and is grouped because it is not
                            // aggregated.
                            sb.AppendFormat("CAST(ISNULL(" + sInValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,", iYearID);
                            sColDataAmount = sColDataAmount + ",ISNULL(" + sInValue.Replace("Input", "Val") + ",0)";
                        }
                        // RoundOff carries a value only for a footer mapping that has a column. A
                        // footer mapping without a column still sets bFooterRoundOff to 1, with a
                        // zero amount.
                        if (bRoundOff)
                        {
                            if (!string.IsNullOrEmpty(sRoundOffSumSelect))
                            {
                                sb.AppendFormat("CAST(ISNULL(" + sRoundOffSumSelect.Replace("Input", "Val") + ",0) as decimal(20,2)) RoundOff,", iYearID);
                                sColDataAmount = sColDataAmount + ",ISNULL(" + sRoundOffSumSelect.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                sb.Append("CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                            }
                            sb.Append("1 bFooterRoundOff,");
                        }
                        else
                        {
                            sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) RoundOff, ");
                            sb.Append("0 bFooterRoundOff,");
                        }

                        // A footer other-charges column is read directly. A body-line mapping
                        // instead sums the column over every line of the same header in a
                        // correlated subquery, with the mapped table name swapped for the alias
                        // idoth. Every row of that voucher then carries the header total, so lines
                        // with 100 and 50 both show 150.
                        if (!string.IsNullOrEmpty(sOtherChargesSumSelect))
                        {
                            if (bOtherCharges)
                            {
                                sb.AppendFormat("CAST(ISNULL(" + sOtherChargesSumSelect.Replace("Input", "Val") + ",0) as decimal(20,2)) OtherCharges,", iYearID);
                                sColDataAmount = sColDataAmount + ",ISNULL(" + sOtherChargesSumSelect.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                sb.AppendFormat("(select CAST(ISNULL(SUM(" + sOtherChargesSumSelect.Replace("tCore_IndtaBodyScreenData_" + iYearID.ToString(), "idoth").Replace("Input", "Val") + "), 0) as decimal(20,2)) from tCore_Data_{0} dataoth JOIN tCore_IndtaBodyScreenData_{0} idoth ON idoth.iBodyId = dataoth.iBodyId WHERE dataoth.iHeaderId = tCore_Header_{0}.iHeaderId) OtherCharges,", iYearID);
                            }
                        }
                        else
                        {
                            sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) OtherCharges, ");
                        }
                        // bFooterOthChg tells consumers whether OtherCharges came from the footer.
                        // It is 0 both for the body-line subquery total and when nothing is
                        // mapped.
                        if (bOtherCharges)
                        {
                            sb.Append("1 bFooterOthChg,");
                        }
                        else
                        {
                            sb.Append("0 bFooterOthChg,");
                        }

                        // Discount is read only from a footer mapping and is negated, so a stored
                        // 25 is reported as -25.00.
                        if (!string.IsNullOrEmpty(sDiscountSumSelect))
                        {
                            if (bDiscount)
                            {
                                sb.AppendFormat("CAST(ISNULL(" + sDiscountSumSelect.Replace("Input", "Val") + ",0) * -1 as decimal(20,2)) Discount,", iYearID);
                                sColDataAmount = sColDataAmount + ",ISNULL(" + sDiscountSumSelect.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                            }
                        }
                        else
                        {
                            sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                        }
                        if (bDiscount)
                        {
                            sb.Append("1 bFooterDiscount,");
                        }
                        else
                        {
                            sb.Append("0 bFooterDiscount,");
                        }
                        // Cess is the sum of every mapped cess amount: ad-valorem cess,
                        // non-ad-valorem cess, state cess and the state cess non-ad-valorem
                        // amount, so 10 and 5 give 15.00. CessRate and StateCesRate read the rate
                        // references themselves, and only those two cess parts get a rate column.
                        List<string> sCalculateIN = new List<string>();
                        if (!string.IsNullOrEmpty(sCSRTValue))
                        {
                            sCalculateIN.Add("CAST(ISNULL(" + sCSRTValue.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sb.Append("CAST(ISNULL(" + sCSRTValue + ",0) as decimal(20,2)) CessRate,");
                            sColDataAmount = sColDataAmount + ",ISNULL(" + sCSRTValue + ",0),ISNULL(" + sCSRTValue.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sb.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                        }
                        if (!string.IsNullOrEmpty(sCessNonAdValSumSelect))
                        {
                            sCalculateIN.Add("CAST(ISNULL(" + sCessNonAdValSumSelect.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sColDataAmount = sColDataAmount + ",ISNULL(" + sCessNonAdValSumSelect.Replace("Input", "Val") + ",0)";
                        }
                        if (!string.IsNullOrEmpty(sStateCesSumSelect))
                        {
                            sCalculateIN.Add("CAST(ISNULL(" + sStateCesSumSelect.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sb.Append("CAST(ISNULL(" + sStateCesSumSelect + ",0) as decimal(20,2)) StateCesRate,");
                            sColDataAmount = sColDataAmount + ",ISNULL(" + sStateCesSumSelect + ",0),ISNULL(" + sStateCesSumSelect.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,");
                        }
                        if (!string.IsNullOrEmpty(sStateCesNonAdvlAmtSumSelect))
                        {
                            sCalculateIN.Add("CAST(ISNULL(" + sStateCesNonAdvlAmtSumSelect.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sColDataAmount = sColDataAmount + ",ISNULL(" + sStateCesNonAdvlAmtSumSelect.Replace("Input", "Val") + ",0)";
                        }
                        // Cess is the last column of this section and has no trailing comma; the
                        // text appended after the branches supplies the separator.
                        if (sCalculateIN.Count > 0)
                        {
                            string sCesIN = "(" + string.Join(" + ", sCalculateIN) + ")";
                            sb.AppendFormat("{0} Cess", sCesIN);
                        }
                        else
                        {
                            sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess");
                        }
                        // The exchange rate enters the group-by list on this path as well as on
                        // the converted one.
                        sColDataAmount += ",mCurrency.fExchangeRate";
                    }
                    else
                    {
                        // This is the same four-way choice as above, but every amount is
                        // multiplied by the exchange rate, which defaults to 1. A rate of 2 with
                        // IGST 45 in the voucher currency gives 90.00. Rates are not converted.
                        if ((!string.IsNullOrEmpty(sCTValue) || !string.IsNullOrEmpty(sRTValue)) && !string.IsNullOrEmpty(sIRTValue))
                        {
                            sb.AppendFormat("CAST(ISNULL(" + sIRTValue + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIRTValue.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + sCTValue + ",0) as decimal(10,3)) CGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCTValue.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sRTValue + ",0) as decimal(10,3)) SGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sRTValue.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,", iYearID);
                            if (string.IsNullOrEmpty(sInValue))
                            {
                                // Only the tax sums are converted, so the rebuilt taxable value is
                                // in converted terms. IGST at 18% with tax 18 and a rate of 2
                                // gives 100/18*36, about 200.00.
                                sb.AppendFormat("CASE WHEN (ISNULL(" + sIRTValue + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIRTValue + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIRTValue.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCTValue + ") as decimal(20, 2)) + cast(SUM(" + sRTValue + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCTValue.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sRTValue.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,", iYearID);
                                sb.AppendFormat("CASE WHEN ((ISNULL(" + sIRTValue + ",0) + ISNULL(" + sCTValue + ",0) + ISNULL(" + sRTValue + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sIRTValue + ",0) > 0) THEN ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIRTValue.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIRTValue + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIRTValue.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCTValue.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sRTValue.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCTValue + ") as decimal(20, 2)) + cast(SUM(" + sRTValue + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCTValue.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sRTValue.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearID);
                            }
                            else
                            {
                                sb.AppendFormat("CASE WHEN ((ISNULL(" + sIRTValue + ",0) + ISNULL(" + sCTValue + ",0) + ISNULL(" + sRTValue + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sIRTValue + ",0) > 0) THEN ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIRTValue.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCTValue.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sRTValue.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iYearID);
                            }
                            sColDataAmount = sColDataAmount + ",ISNULL(" + sIRTValue + ",0),ISNULL(" + sCTValue + ",0),ISNULL(" + sRTValue + ",0),ISNULL(" + sIRTValue.Replace("Input", "Val") + ",0),ISNULL(" + sCTValue.Replace("Input", "Val") + ",0),ISNULL(" + sRTValue.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sIRTValue))
                        {
                            sb.AppendFormat("CAST(ISNULL(" + sIRTValue + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIRTValue.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,", iYearID);
                            if (string.IsNullOrEmpty(sInValue))
                            {
                                sb.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIRTValue + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIRTValue.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,", iYearID);
                                sb.AppendFormat("CASE WHEN (ISNULL(" + sIRTValue + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIRTValue.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIRTValue + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIRTValue.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYearID);
                            }
                            else
                            {
                                sb.AppendFormat("CASE WHEN (ISNULL(" + sIRTValue + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIRTValue.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ,0)) END as InvValue,", iYearID);
                            }
                            sColDataAmount = sColDataAmount + ",ISNULL(" + sIRTValue + ",0),ISNULL(" + sIRTValue.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sCTValue) && !string.IsNullOrEmpty(sRTValue))
                        {
                            sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(" + sCTValue + ",0) as decimal(10,3)) CGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCTValue.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sRTValue + ",0) as decimal(10,3)) SGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sRTValue.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,", iYearID);
                            if (string.IsNullOrEmpty(sInValue))
                            {
                                sb.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCTValue + ") as decimal(20, 2)) + cast(SUM(" + sRTValue + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCTValue.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sRTValue.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,", iYearID);
                                sb.AppendFormat("CASE WHEN ((ISNULL(" + sCTValue + ",0) + ISNULL(" + sRTValue + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCTValue.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sRTValue.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCTValue + ") as decimal(20, 2)) + cast(SUM(" + sRTValue + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCTValue.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sRTValue.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iYearID);
                            }
                            else
                            {
                                sb.AppendFormat("CASE WHEN ((ISNULL(" + sCTValue + ",0) + ISNULL(" + sRTValue + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCTValue.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sRTValue.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iYearID);
                            }

                            sColDataAmount = sColDataAmount + ",ISNULL(" + sCTValue + ",0),ISNULL(" + sRTValue + ",0),ISNULL(" + sCTValue.Replace("Input", "Val") + ",0),ISNULL(" + sRTValue.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,", iYearID);
                            sb.AppendFormat("ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0) InvValue,", iYearID);
                            if (string.IsNullOrEmpty(sInValue))
                            {
                                sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ", iYearID);
                            }
                        }
                        // The mapped taxable amount is converted as well, so InvValue and
                        // TaxableValue stay in the same currency.
                        if (!string.IsNullOrEmpty(sInValue))
                        {
                            sb.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,", iYearID);
                            sColDataAmount = sColDataAmount + ",ISNULL(" + sInValue.Replace("Input", "Val") + ",0)";
                        }
                        if (bRoundOff)
                        {
                            if (!string.IsNullOrEmpty(sRoundOffSumSelect))
                            {
                                sb.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sRoundOffSumSelect.Replace("Input", "Val") + ",0) as decimal(20,2)) RoundOff,", iYearID);
                                sColDataAmount = sColDataAmount + ",ISNULL(" + sRoundOffSumSelect.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                sb.Append("CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                            }
                            sb.Append("1 bFooterRoundOff,");
                        }
                        else
                        {
                            sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) RoundOff, ");
                            sb.Append("0 bFooterRoundOff,");
                        }

                        if (!string.IsNullOrEmpty(sOtherChargesSumSelect))
                        {
                            if (bOtherCharges)
                            {
                                sb.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sOtherChargesSumSelect.Replace("Input", "Val") + ",0) as decimal(20,2)) OtherCharges,", iYearID);
                                sColDataAmount = sColDataAmount + ",ISNULL(" + sOtherChargesSumSelect.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                sb.AppendFormat("(select CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(SUM(" + sOtherChargesSumSelect.Replace("tCore_IndtaBodyScreenData_" + iYearID.ToString(), "idoth").Replace("Input", "Val") + "), 0) as decimal(20,2)) from tCore_Data_{0} dataoth JOIN tCore_IndtaBodyScreenData_{0} idoth ON idoth.iBodyId = dataoth.iBodyId WHERE dataoth.iHeaderId = tCore_Header_{0}.iHeaderId) OtherCharges,", iYearID);
                            }
                        }
                        else
                        {
                            sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) OtherCharges, ");
                        }
                        if (bOtherCharges)
                        {
                            sb.Append("1 bFooterOthChg,");
                        }
                        else
                        {
                            sb.Append("0 bFooterOthChg,");
                        }

                        if (!string.IsNullOrEmpty(sDiscountSumSelect))
                        {
                            if (bDiscount)
                            {
                                sb.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sDiscountSumSelect.Replace("Input", "Val") + ",0) * -1 as decimal(20,2)) Discount,", iYearID);
                                sColDataAmount = sColDataAmount + ",ISNULL(" + sDiscountSumSelect.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                            }
                        }
                        else
                        {
                            sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                        }
                        if (bDiscount)
                        {
                            sb.Append("1 bFooterDiscount,");
                        }
                        else
                        {
                            sb.Append("0 bFooterDiscount,");
                        }
                        List<string> sCalculateIN = new List<string>();
                        if (!string.IsNullOrEmpty(sCSRTValue))
                        {
                            sCalculateIN.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCSRTValue.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sb.Append("CAST(ISNULL(" + sCSRTValue + ",0) as decimal(20,2)) CessRate,");
                            sColDataAmount = sColDataAmount + ",ISNULL(" + sCSRTValue + ",0),ISNULL(" + sCSRTValue.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sb.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                        }
                        if (!string.IsNullOrEmpty(sCessNonAdValSumSelect))
                        {
                            sCalculateIN.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCessNonAdValSumSelect.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sColDataAmount = sColDataAmount + ",ISNULL(" + sCessNonAdValSumSelect.Replace("Input", "Val") + ",0)";
                        }
                        if (!string.IsNullOrEmpty(sStateCesSumSelect))
                        {
                            sCalculateIN.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sStateCesSumSelect.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sb.Append("CAST(ISNULL(" + sStateCesSumSelect + ",0) as decimal(20,2)) StateCesRate,");
                            sColDataAmount = sColDataAmount + ",ISNULL(" + sStateCesSumSelect + ",0),ISNULL(" + sStateCesSumSelect.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,");
                        }
                        if (!string.IsNullOrEmpty(sStateCesNonAdvlAmtSumSelect))
                        {
                            sCalculateIN.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sStateCesNonAdvlAmtSumSelect.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sColDataAmount = sColDataAmount + ",ISNULL(" + sStateCesNonAdvlAmtSumSelect.Replace("Input", "Val") + ",0)";
                        }
                        if (sCalculateIN.Count > 0)
                        {
                            string sCesIN = "(" + string.Join(" + ", sCalculateIN) + ")";
                            sb.AppendFormat("{0} Cess", sCesIN);
                        }
                        else
                        {
                            sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess");
                        }
                        // In this branch fExchangeRate is used outside aggregates, so it must be
                        // grouped.
                        sColDataAmount += ",mCurrency.fExchangeRate";
                    }

                    // The product columns used on the item path are grouped here, along with the
                    // unit and quantity columns chosen by bReportUOM.
                    sColDataAmount = sColDataAmount + string.Format(",vmCore_Product.HSNSAC,vmCore_Product.sName,vmCore_Product.iProductType,vmCore_Product.ProductCategory,vmCore_Product.sCode,tCore_Data_{0}.iSerialNo", iYearID);
                    if (bReportUOM)
                    {
                        sColDataAmount = sColDataAmount + string.Format(",tCore_Indta_{0}.fQuantityInBase,vmCore_Product.iDefaultBaseUnitName", iYearID);
                    }
                    else
                    {
                        sColDataAmount = sColDataAmount + string.Format(",tCore_Indta_{0}.fQuantity,mCore_Units.sName", iYearID);
                    }
                }
                else
                {
                    // On the body-field path, tax amounts come from tbody.crt, srt, irt and csrt,
                    // and rates are derived from them against the line amount. With
                    // iEnableCrDrBodyFldsQuery above zero, nothing is selected here, and sColumns
                    // has to supply these columns.
                    if (objPref.bReportTransCurrency)
                    {
                        if (iEnableCrDrBodyFldsQuery <= 0)
                        {
                            // Product fields are placeholders here: 'Y' for HSN and units, '' for
                            // names and category, and a zero quantity. When all rates are zero,
                            // the outer ProdCategory lookup then fills the category from the
                            // referenced voucher.
                            sb.Append("ISNULL(theader.InclusiveTax,0) InclusiveTax,'Y' HSN,'' Product,'' ProdType,'' ProductCode,'' ProdCategory,CAST(0 as decimal(20, 2)) Quantity,'Y' Units,'Y' FUnits,");
                            sb.AppendFormat("CAST(ISNULL(tbody.crt, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(tbody.srt, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(tbody.irt, 0) as decimal(20, 2)) as IGST,");
                            sb.AppendFormat("CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                            sb.Append("0 bFooterRoundOff,");

                            // When the voucher has an OtherCharges body field, OtherCharges sums
                            // the absolute line amounts of the lines flagged 1 on the same header.
                            // For CN-Sales and DN-Sales the WHERE clause removes those flagged
                            // lines from the rows, so their value appears only through this total.
                            if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "OtherCharges", 0, ref sReturn))
                            {
                                sb.AppendFormat("(select CAST(ISNULL(ABS(SUM(datacr.mAmount2)),0) as decimal(20,2)) from tCore_Data_{0} datacr JOIN tCore_Data{1}_{0} tbodycr ON tbodycr.iBodyId = datacr.iBodyId WHERE (ISNULL(tbodycr.OtherCharges, 0) = 1) and datacr.iHeaderId = tCore_Header_{0}.iHeaderId) OtherCharges,", iYearID, iVoucherType);
                            }
                            else
                            {
                                sb.Append("0 OtherCharges,");
                            }
                            sb.Append("0 bFooterOthChg,");

                            sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                            sb.Append("0 bFooterDiscount,");
                            sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,");

                            string sTaxablevalueCalc = string.Empty;
                            string strIGST = string.Empty;
                            string sCessexpression = string.Empty;

                            // Fills the three "YES"/"NO" flags for this voucher type. They are
                            // then compared as literals inside the SQL, so each CASE below
                            // resolves the same way for every row.
                            objBLGen.GetBodyFieldsPostAccountsValue(iVoucherType, ref sTypeofInterState, ref sTypeofIntraState, ref sJourSubWithIGST, ref sReturn);

                            // With sJourSubWithIGST set to "YES", cess is also added to the gross
                            // base used for the inclusive-tax rates.
                            if (sJourSubWithIGST == "YES")
                            {
                                sCessexpression = "+ CAST(ABS(tbody.csrt) as decimal(20,5))";
                            }
                            // strIGST becomes "NO" only when both state flags are "NO", and only
                            // then does the inclusive-tax TaxableValue subtract the tax amounts
                            // from the line amount.
                            if (sTypeofInterState == "NO" && sTypeofIntraState == "NO")
                            {
                                strIGST = sTypeofInterState;
                            }
                            // For exclusive tax, IGSTRate is 100 * irt / |amount|, so irt 18 on
                            // 100 gives 18. For inclusive tax with the intra-state flag "NO" or
                            // empty, the base is the amount less IGST and cess: 18 / (118 - 18) *
                            // 100 = 18. Otherwise the tax amounts are first added to the amount
                            // and then IGST and cess are taken off, so amount 100 with irt 18 and
                            // no other tax gives 18 / (100 + 18 - 18) * 100 = 18. The amounts here
                            // are mCurrency.mFxAmount2.
                            sb.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sTypeofIntraState + "' = 'NO' OR '" + sTypeofIntraState + "' = '') THEN  CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sCessexpression + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as IGSTRate,", iYearID);
                            // CGSTRate and SGSTRate use the same scheme, but the inclusive base
                            // removes CGST, SGST and cess, and the choice between bases follows
                            // sTypeofInterState. For example, amount 118 with crt 9 and srt 9
                            // gives 9 / 100 * 100 = 9.
                            sb.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sTypeofInterState + "' = 'NO' OR '" + sTypeofInterState + "' = '') THEN  CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sCessexpression + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CGSTRate,", iYearID);
                            sb.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sTypeofInterState + "' = 'NO' OR '" + sTypeofInterState + "' = '') THEN  CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sCessexpression + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as SGSTRate,", iYearID);
                            // CessRate removes all four taxes from the inclusive base, and its
                            // choice between bases follows sJourSubWithIGST.
                            sb.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sJourSubWithIGST + "' = 'NO' OR '" + sJourSubWithIGST + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sCessexpression + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CessRate,", iYearID);

                            // InvValue is the summed absolute FX amount. For an inclusive voucher
                            // with strIGST "NO", TaxableValue is that amount less all four tax
                            // amounts, e.g. 118 - 9 - 9 = 100. Otherwise it is the amount
                            // unchanged, since sTaxablevalueCalc stays empty.
                            sb.AppendFormat("ISNULL(CAST(SUM(ABS(mCurrency.mFxAmount2)) as decimal(20, 2)), 0) InvValue, CAST(ISNULL((CASE WHEN (ISNULL(theader.InclusiveTax,0) = 1 AND '" + strIGST + "' = 'NO') THEN (CAST(ISNULL(SUM(ABS(mCurrency.mFxAmount2)), 0) as decimal(20,5)) - (CAST(ISNULL(tbody.crt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.srt, 0) as decimal(20,5))+ CAST(ISNULL(tbody.irt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.csrt, 0) as decimal(20,5)))) ELSE (CAST(ISNULL(SUM(ABS(mCurrency.mFxAmount2)), 0) as decimal(20,5)) " + sTaxablevalueCalc + ") END),0) as decimal(20,2)) TaxableValue,", iYearID);
                            sb.AppendFormat(" CAST(SUM(ISNULL(tbody.csrt,0)) as decimal(20,2)) Cess", iYearID);
                            // InclusiveTax is tested outside aggregates, so it is grouped whenever
                            // these columns are selected.
                            sColDataAmount += ",theader.InclusiveTax";
                        }
                        // The FX fields and the tbody amounts are grouped on this path because the
                        // expressions above use them unaggregated. They are added even when
                        // iEnableCrDrBodyFldsQuery is above zero.
                        sColDataAmount += ",mCurrency.fExchangeRate,mCurrency.mFxAmount2";
                        sColDataAmount += ",tbody.crt,tbody.srt,tbody.irt,tbody.csrt";
                    }
                    else
                    {
                        if (iEnableCrDrBodyFldsQuery <= 0)
                        {
                            // These are the same columns taken from base-currency data: the line
                            // amounts come from tCore_Data.mAmount2, and the tax amounts are
                            // converted with the exchange rate.
                            sb.Append("ISNULL(theader.InclusiveTax,0) InclusiveTax,'Y' HSN,'' Product,'' ProdType,'' ProductCode,'' ProdCategory,CAST(0 as decimal(20, 2)) Quantity,'Y' Units,'Y' FUnits,");
                            sb.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.crt, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.srt, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.irt, 0) as decimal(20, 2)) as IGST,", iYearID);
                            sb.AppendFormat("CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                            sb.Append("0 bFooterRoundOff,");
                        
                            if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "OtherCharges", 0, ref sReturn))
                            {
                                sb.AppendFormat("(select CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(ABS(SUM(datacr.mAmount2)),0) as decimal(20,2)) from tCore_Data_{0} datacr JOIN tCore_Data{1}_{0} tbodycr ON tbodycr.iBodyId = datacr.iBodyId WHERE (ISNULL(tbodycr.OtherCharges, 0) = 1) and datacr.iHeaderId = tCore_Header_{0}.iHeaderId) OtherCharges,", iYearID, iVoucherType);
                            }
                            else
                            {
                                sb.Append("0 OtherCharges,");
                            }
                            sb.Append("0 bFooterOthChg,");

                            sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                            sb.Append("0 bFooterDiscount,");
                            sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,");

                            string sTaxablevalueCalc = string.Empty; string strIGST = string.Empty; string sCessexpression = string.Empty;
                            objBLGen.GetBodyFieldsPostAccountsValue(iVoucherType, ref sTypeofInterState, ref sTypeofIntraState, ref sJourSubWithIGST, ref sReturn);
                            if (sJourSubWithIGST == "YES")
                            {
                                sCessexpression = "+ CAST(ABS(tbody.csrt) as decimal(20,5))";
                            }
                            if (sTypeofInterState == "NO" && sTypeofIntraState == "NO")
                            {
                                strIGST = sTypeofInterState;
                            }

                            // Here the exclusive-tax rate divides the converted tax by the base
                            // line amount, so a rate of 2 with irt 9 on amount 100 gives 100 * 18
                            // / 100 = 18. In the inclusive case where the flag is "NO", the whole
                            // result is multiplied by the exchange rate.
                            sb.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sTypeofIntraState + "' = 'NO' OR '" + sTypeofIntraState + "' = '') THEN  CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sCessexpression + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as IGSTRate,", iYearID);
                            sb.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sTypeofInterState + "' = 'NO' OR '" + sTypeofInterState + "' = '') THEN  CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sCessexpression + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CGSTRate,", iYearID);
                            sb.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sTypeofInterState + "' = 'NO' OR '" + sTypeofInterState + "' = '') THEN  CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sCessexpression + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as SGSTRate,", iYearID);
                            sb.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sJourSubWithIGST + "' = 'NO' OR '" + sJourSubWithIGST + "' = '') THEN CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sCessexpression + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CessRate,", iYearID);

                            // InvValue and TaxableValue come from the base line amounts, while the
                            // inclusive subtraction uses the unconverted tbody amounts.
                            sb.AppendFormat("ISNULL(CAST(SUM(ABS(tCore_Data_{0}.mAmount2)) as decimal(20, 2)), 0) InvValue, CAST(ISNULL((CASE WHEN (ISNULL(theader.InclusiveTax,0) = 1 AND '" + strIGST + "' = 'NO') THEN (CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)), 0) as decimal(20,5)) - (CAST(ISNULL(tbody.crt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.srt, 0) as decimal(20,5))+ CAST(ISNULL(tbody.irt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.csrt, 0) as decimal(20,5)))) ELSE (CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)), 0) as decimal(20,5)) " + sTaxablevalueCalc + ") END),0) as decimal(20,2)) TaxableValue,", iYearID);

                            // Cess converts the summed csrt with the exchange rate, using 1 when
                            // no FX row joins.
                            sb.AppendFormat(" CAST(ISNULL(mCurrency.fExchangeRate, 1) * SUM(ISNULL(tbody.csrt,0)) as decimal(20,2)) Cess", iYearID);
                            sColDataAmount += ",theader.InclusiveTax";
                        }
                        sColDataAmount += ",mCurrency.fExchangeRate";
                        sColDataAmount += ",tbody.crt,tbody.srt,tbody.irt,tbody.csrt";
                    }
                }

               

                #region Vouchers
                // The caller's sColumns are inserted here, followed by a comma; with no sColumns,
                // a lone comma separates Cess from BusinessType. Where Cess was emitted, a
                // non-empty sColumns must open with its own comma. On the body-field path with
                // iEnableCrDrBodyFldsQuery above zero, the previous column already ends with one.
                if (!string.IsNullOrEmpty(sColumns.Trim()))
                {
                    sb.AppendFormat(sColumns + ",");
                }
                else
                {
                    sb.AppendFormat(",", iYearID);
                }
                // BusinessTypes 0 to 3 become B2B, B2C, EXP and IMP. URType uses B2CL for 1, and
                // CustBType is EXP only for BusinessTypes 2 with TypeofTaxpayers 10. NULL counts
                // as 0, so an account without the field is treated as B2B.
                sb.AppendFormat(" CASE WHEN(ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(bookac.BusinessTypes, 0) = 2) THEN 'EXP' WHEN (ISNULL(bookac.BusinessTypes, 0) = 3) THEN 'IMP' ELSE '' END as BusinessType,CASE WHEN(ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN(ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2CL' ELSE '' END as URType, CASE WHEN (ISNULL(bookac.BusinessTypes, 0) = 2 AND ISNULL(bookac.TypeofTaxpayers, 0) = 10) THEN 'EXP' ELSE '' END as CustBType ", iYearID);
                // iFilingStatus is bits 4 to 7 of iGSTFlag: (0x35 & 0xF0) / 16 = 48 / 16 = 3.
                sb.AppendFormat(",ISNULL((iGSTFlag&0xF0)/POWER(2,4),0) iFilingStatus", iYearID);
                sb.AppendFormat(" ", iYearID);
                #endregion
                // The header joins its lines and the voucher-specific header table with inner
                // joins, so vouchers lacking either are dropped. All other joins are left joins
                // and keep lines that have no matching row.
                sb.AppendFormat(" FROM tCore_Header_{0}", iYearID);
                sb.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearID);
                sb.AppendFormat(" LEFT JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearID);
                // The header data and body tables are named from iVoucherType as well as iYearID,
                // so type 7 in year 3 reads tCore_HeaderData7_3 and tCore_Data7_3.
                sb.AppendFormat(" JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVoucherType, iYearID);
                sb.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", iVoucherType, iYearID);
                sb.AppendFormat(" LEFT JOIN tCore_Indta_{0} ON tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearID);
                sb.AppendFormat(" LEFT JOIN vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{0}.iProduct", iYearID);
                sb.AppendFormat(" LEFT JOIN mCore_Units ON mCore_Units.iMasterId = tCore_Indta_{0}.iUnit", iYearID);
                sb.AppendFormat(" LEFT JOIN tCore_IndtaBodyScreenData_{0} ON tCore_IndtaBodyScreenData_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearID);
                sb.AppendFormat(" LEFT JOIN tCore_IndtaFooterScreenData_{0} ON tCore_IndtaFooterScreenData_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearID);
                // With bSubLedger set, bookac is the subledger referenced by the line's iTag50
                // column; otherwise it is the account in iBookNo. Either view must provide the
                // GSTIN, state, business-type and tree columns used above.
                if (bSubLedger)
                {                    
                    sb.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", iYearID);
                    sb.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", iYearID, 50);
                }
                else
                {
                    sb.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iBookNo", iYearID);                    
                }
                sb.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iCode", iYearID);
                if (iEnableCrDrBodyFldsQuery <= 0 || lstVouchersWithGST22A.Where(x => x.ID == iVoucherType).Count() > 0)
                {
                    // The state join is added here when the header columns are selected.
                    // Otherwise the caller's joins are used, and must supply vmCore_State.
                    sb.AppendFormat(" LEFT JOIN vmCore_State ON vmCore_State.iMasterId = theader.PlaceofSupply", iYearID);
                }                                                
                else
                {
                    sb.Append(" " + sTbljoin + " ");
                }
                // A missing FX row leaves the mCurrency columns NULL, which the ISNULL(..., 1)
                // around fExchangeRate treats as a rate of 1.
                sb.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", iYearID);
                #region Shipping Account
                if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(sShipAddTableName))
                {
                    // The ship-to master is found through the tag column numbered
                    // iShipAddIsASeperateMaster, so 12 reads iTag12 from the table named
                    // sShipAddTableName plus the year. The tree filter is added to sCondition,
                    // which is appended to the WHERE clause later, and its ISNULL keeps lines with
                    // no ship-to row.
                    sb.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} shipAcctTag ON (shipAcctTag.iBodyId = tCore_Data_{0}.iBodyId)", iYearID);
                    sb.AppendFormat(" LEFT JOIN {1}_{0} shipAcct ON shipAcct.iMasterId = shipAcctTag.iTag{2}", iYearID, sShipAddTableName, iShipAddIsASeperateMaster);
                    sCondition += " AND ISNULL(shipAcct.iTreeId, 0) = 0 ";
                }
                #endregion
                sb.AppendFormat(" ", iYearID);
                // sSEDate is pasted in as the first predicate. Vouchers dated before the fixed
                // iDate cutoff are always excluded, which matches the PreGST test.
                sb.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2} AND (tCore_Header_{1}.iDate >= 132187905)", sSEDate, iYearID, iVoucherType);

                #region For Covering INV Scenario in Credit/Debit Note (Import of Declartion reflected in CDNR)
                // Cleared so that a message left over from earlier helper calls is not reported as
                // coming from IsReturnsEnabled or from the query.
                sReturn = string.Empty;
                // When returns are not enabled, only vouchers whose filing status, bits 4 to 7 of
                // iGSTFlag, equals iFilingStatus or 6 are kept. For example, iFilingStatus 2 gives
                // "in (2,6)".
                if (!objBLPref.IsReturnsEnabled(iCompId, ref sReturn))
                {
                    sb.AppendFormat(" AND (isnull((tCore_Header_{0}.iGSTFlag&0xF0)/POWER(2,4),0) in (" + iFilingStatus.ToString() + ",6))", iYearID);
                }
                #endregion
                if ((lstVouchersWithGST22A.Where(x => x.ID == iVoucherType).Count() > 0))
                {                    
                    // On the item path, lines without a product are dropped.
                    sb.AppendFormat(" and tCore_Indta_{0}.iProduct != 0 ", iYearID);
                }
                // Only lines with iAuthStatus 1 and iType 0, on headers with bVersion 0, are kept.
                sb.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 ", iYearID);
                sb.AppendFormat(" AND (tCore_Data_{0}.iType = 0)", iYearID);
                // Rows whose product, book account or SalesPurAccount master has a non-zero
                // iTreeId are excluded. ISNULL keeps lines where the left join found no master.
                sb.AppendFormat(" AND ISNULL(vmCore_Product.iTreeId, 0) = 0", iYearID);
                sb.AppendFormat(" AND ISNULL(bookac.iTreeId, 0) = 0", iYearID);
                sb.AppendFormat(" AND ISNULL(vAcct.iTreeId, 0) = 0", iYearID);
                // For CN-Sales and DN-Sales on the body-field path, lines flagged as other charges
                // are dropped from the rows so that they are counted only in the OtherCharges
                // total. This calls CheckVoucherHdrBodyFlds again with the same arguments as the
                // select did.
                if ((sBType == "CN-Sales" || sBType == "DN-Sales") && !(lstVouchersWithGST22A.Where(x => x.ID == iVoucherType).Count() > 0))
                {
                    if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "OtherCharges", 0, ref sReturn))
                    {
                        sb.AppendFormat(" AND (ISNULL(tbody.OtherCharges, 0) = 0) ", iYearID);
                    }
                }
                // Both filters are appended verbatim and must begin with AND; a null sCondition
                // adds nothing.
                sb.AppendFormat(" " + sCustFilterQry + " ");
                sb.AppendFormat(sCondition ?? "");
                // Grouping starts with the body id, so each group is one voucher line and the SUMs
                // above total only that line's joined rows. Every column used outside an aggregate
                // must appear here, which is why sColDataAmount, the branch-specific lists and
                // sColumnsGroupBy are appended.
                sb.AppendFormat(" GROUP BY tCore_Data_{0}.iBodyId,tCore_Header_{0}.iHeaderId,cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate,tCore_Data_{0}.mAmount2,tCore_Header_{0}.iGSTFlag,", iYearID);
                // vmCore_State.TIN is grouped on every path, so on the body-field path the
                // caller's sTbljoin must bring in vmCore_State.
                sb.AppendFormat("bookac.sName,bookac.sCode,vAcct.sName,bookac.iAccountType,bookac.BusinessTypes,bookac.TypeofTaxpayers,vmCore_State.TIN,bookac.GSTStateName,",iYearID);

                // The grouped GSTIN and ship-to columns mirror the shipping choice made in the
                // select.
                if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(sShipAddTableName))
                {
                    sb.AppendFormat("bookac.GSTIN,shipAcct.GSTIN,shipAcct.sName,shipAcct.sCode", iYearID);
                }
                else
                {
                    sb.AppendFormat("bookac.GSTIN",iYearID);
                }
                                
                // The header columns grouped here mirror the condition that selected them.
                if (iEnableCrDrBodyFldsQuery <= 0 || lstVouchersWithGST22A.Where(x => x.ID == iVoucherType).Count() > 0)
                {
                    sb.AppendFormat(",theader.inum,theader.idt,theader.val,theader.PlaceofSupply,theader.ReasonForIssuingNote",iYearID);
                }
                // sColDataAmount always begins with a comma from the bSuspended entry, so this
                // check only keeps the separator in place if that entry changes.
                sb.Append(sColDataAmount.Trim().StartsWith(",") ? sColDataAmount : "," + sColDataAmount);
                // A leading comma is added when sColumnsGroupBy lacks one.
                if (!string.IsNullOrEmpty(sColumnsGroupBy))
                {
                    sb.AppendFormat(sColumnsGroupBy.Trim().StartsWith(",") ? sColumnsGroupBy : "," + sColumnsGroupBy);
                }
                // Closes the inner grouped select as a.
                sb.AppendFormat(" )a ");
                #region Additional Info for Credit Note/Debit Note
                // Joins the referenced voucher by its abbreviation. If several voucher rows share
                // an abbreviation, each produces its own copy of the line.
                sb.AppendFormat(" LEFT JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.sAbbr = a.AdjInvVt  ", iYearID);
                #endregion
                // Rows are ordered by the place-of-supply text, so rows with '' come first.
                sb.AppendFormat(" ORDER BY a.PlaceofSupply");

                string s = sb.ToString();
                // A null DataSet means the query failed: the error is logged with sReturn, copied
                // to strError, and null is returned.
                DataSet ds = objBLReg.GetData(s, ref sReturn, iCompId);
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        dtTable = ds.Tables[0];
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1] GetCDNRInvoicesforOutwardSupplies- Query Error : " + sReturn);
                    strError = sReturn;
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown in the try block is logged with the current sReturn text,
                // while strError receives the exception message.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1] GetCDNRInvoicesforOutwardSupplies: " + sReturn);
                strError = ex.Message;
                return null;
            }
            // On success this is the first table, or the empty table when none came back.
            return dtTable;
        }
    }
}
