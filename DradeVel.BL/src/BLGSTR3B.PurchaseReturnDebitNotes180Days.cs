/*
 * Builds one dynamic SQL statement that lists, per voucher header, the documents of one voucher
 * type dated up to a month end whose lines have purchase types 3 to 5. Each row carries tax
 * amounts, taxable value and a linked reference id; the statement is run and the first result
 * table is returned. Field mappings in lstVMD are first turned into year-qualified column names.
 * The column set then depends on whether the voucher type is in a looked-up base-type list, on the
 * transaction-currency preference and on which rates are mapped. Errors are logged and returned
 * through strError with a null table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DradeVel.DataStructs;
using FControls;
using System.Linq;
using Focus.Common.DataStructs;
using System.Text;
using System.Windows;
using System.Web.Script.Serialization;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace DradeVel.BL
{
    public partial class BLGSTR3B
    {
        /// <summary>
        /// Returns one row per voucher header with summed CGST, SGST, IGST, cess, taxable value and
        /// reference amount. On a query failure or an exception it returns null and puts the
        /// message in strError. The SQL is assembled in three nested levels: inner a, wrapper x and
        /// per-header u. A last left join y supplies a fallback reference id. sCustFilterQry,
        /// sCondition, sTbljoin, sColumns and sColumnsGroupBy are spliced in as raw SQL text, so
        /// callers must pass fragments that fit their slots.
        /// </summary>
        public DataTable Get3B180DaysPurRetDebitNotesPurchases(int iCompId, bool bSubLedger, GSTPreferences objPref, int iVoucherType,
            string sBType, List<GSTFieldsMapping> lstVMD, string sSEDate, int iTag, int CurSelId, string sCustFilterQry, string sCondition, int iSec,
            string sTbljoin, string sColumns, string sColumnsGroupBy, int iEnableCrDrBodyFldsQuery, Int64 iMonthEndDate, Int64 iMonthStartDate,
            ref string strError, bool bValidateGSTIN = false, int iShipAddIsASeperateMaster = 0, bool bReturnsOnline = false)
        {
            // Collects messages from the helper calls that take it by ref. It is cleared again
            // before the returns check, so the message copied to strError after a failed query
            // comes only from the later calls.
            string strErrorMsg = string.Empty;
            // Stays an empty table when the query returns a DataSet with no tables, so callers get
            // an empty result rather than null in that case.
            DataTable dtSales = new DataTable();
            try
            {
                string sqlCmd = string.Empty;
                // Accumulates extra GROUP BY expressions while the SELECT grows. Every raw column
                // that a branch reads outside an aggregate is pushed here in that same branch, and
                // the whole list is appended after the fixed GROUP BY keys.
                string ECommerceSupplyCondition = string.Empty;
                // Holds extra joins that only note types need; it is emitted right after the
                // per-voucher-type body join.
                string joinTable = string.Empty;
                string sBodyColumns = string.Empty;
                // These hold qualified column names built from lstVMD, each of the form table name
                // + year id + "." + column. An empty string means the parameter is not mapped, and
                // the SQL then falls back to constant zero columns.
                string sTaxableValue = string.Empty;
                string sIGSTRate = string.Empty;
                string sCGSTRate = string.Empty;
                string sSGSTRate = string.Empty;
                string sCessRate = string.Empty;
                // These flags default to NO. In the journal path GetBodyFieldsPostAccountsValue
                // can overwrite them by ref, and their text is inlined as SQL string literals
                // inside the rate CASE expressions.
                string sGrossAcInclGSTEnabled = "NO";
                string sCrDrAcInclGSTEnabled = "NO";
                string sBodyFldsNamingIsDifferent = "NO";
                // Each flag is set only when its matching roundoff, charge, discount or cess
                // mapping has iHBSFM equal to 4.
                bool enIGSTInvoice = false;
                bool enIGSTCreditNote = false;
                bool enIGSTDebitNote = false;
                bool enIGSTCESSInvoice = false;
                bool enIGSTCESSCreditNote = false;
                bool enIGSTCESSDebitNote = false;
                // These hold qualified column names for the charge and cess mappings, filled only
                // when the mapping's iHBSFM is 3 or 4. For note types the three cess ones are
                // added into the combined Cess sum.
                string sOtherChargeCondition = string.Empty;
                string sDiscountCondition = string.Empty;
                string sCesCondition = string.Empty;
                string sRoundOffCondition = string.Empty;
                string sInputStateCesCondition = string.Empty;
                string sInputStateCesNonAdvalCondition = string.Empty;

                // For these two purchase note business types the ship-to master is switched off.
                // No ship-address columns, joins or filters are emitted for them, whatever the
                // caller passed.
                if (sBType == "CN-Purchase" || sBType == "DN-Purchase")
                {
                    iShipAddIsASeperateMaster = 0;
                }

                // Holds the master table name for the ship-to tag. The ship-address SQL is emitted
                // only when this is non-empty and iShipAddIsASeperateMaster is positive, so a
                // lookup that returns nothing drops that part of the query.
                string strAdd = string.Empty;
                if (iShipAddIsASeperateMaster > 0)
                {
                    strAdd = objBLGen.GetMasterTableName(iCompId, iShipAddIsASeperateMaster, ref strErrorMsg);
                }

                #region New GSTR-3BQuery
                StringBuilder sbPurRetDebitNotes = new StringBuilder();
                // Every year-dependent table is named with this suffix, e.g. tCore_Header_
                // followed by the id. That is why each AppendFormat passes iYearID as {0}, even
                // where the fragment has no placeholder.
                int iYearID = GetiYearID.iYearID;

                // Voucher types derived from the listed base types. Whether iVoucherType is in
                // this list is checked repeatedly below. Membership selects the note column set,
                // which reads rates from mapped fields; otherwise the journal column set reads
                // tbody.irt, crt, srt and csrt directly.
                List<IdNamePair> lstVTypes = objBLGen.GetVTypesByBaseVType("1792,6400,2048", ref strErrorMsg, 0);        //vType EQ debitnote and creditnote and Journal
                // Mappings are resolved only for listed types. For other types the rate strings
                // stay empty, and the journal branch never reads them.
                if (lstVTypes.Where(x => x.ID == iVoucherType).Count() > 0)
                {
                    // Trims each parameter name in place, which also changes the caller's mapping
                    // objects. Entries padded with spaces then still match the exact comparisons
                    // below.
                    lstVMD.ForEach(x =>
                    {
                        x.sParameterName = x.sParameterName.Trim();
                    });
                    // These lists only test whether a parameter is mapped. The values below
                    // re-query lstVMD and always take the first match, so later duplicate mappings
                    // for the same parameter are ignored.
                    var CRTColumn = lstVMD.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt").ToList();
                    var IRTColumn = lstVMD.Where(x => x.sParameterName == "irt").ToList();
                    var IRT2Column = lstVMD.Where(x => x.sParameterName == "csrt").ToList();
                    var TXVALColumn = lstVMD.Where(x => x.sParameterName == "txval").ToList();
                    var RoundOffColumn = lstVMD.Where(x => x.sParameterName == "roundoff").ToList();
                    var OtherCharges = lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList();
                    var DiscountCharges = lstVMD.Where(x => x.sParameterName == "Discount").ToList();
                    var CesRate = lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList();
                    var StateCesRate = lstVMD.Where(x => x.sParameterName == "StateCes").ToList();
                    var SCesValRate = lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList();

                    if (CRTColumn.Count > 0)
                    {
                        // crt maps to the CGST rate and srt to the SGST rate, and either can be
                        // set alone. Example: sTableName "T_", iYearID 3 and sColumn "C" give
                        // "T_3.C". An entry with an empty sColumn leaves the string empty.
                        if (lstVMD.Any(x => x.sParameterName == "crt") && !String.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "crt").ToList()[0].sColumn))
                            sCGSTRate = lstVMD.Where(x => x.sParameterName == "crt").ToList()[0].sTableName + iYearID + "." + lstVMD.Where(x => x.sParameterName == "crt").ToList()[0].sColumn;
                        if (lstVMD.Any(x => x.sParameterName == "srt") && !String.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "srt").ToList()[0].sColumn))
                            sSGSTRate = lstVMD.Where(x => x.sParameterName == "srt").ToList()[0].sTableName + iYearID + "." + lstVMD.Where(x => x.sParameterName == "srt").ToList()[0].sColumn;
                    }
                    // irt supplies the IGST rate column, csrt the cess rate column and txval a
                    // stored taxable value. When txval is mapped, the SQL reads it instead of
                    // deriving the taxable value from rate and tax.
                    if (IRTColumn.Count > 0)
                        if (!String.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "irt").ToList()[0].sColumn))
                            sIGSTRate = lstVMD.Where(x => x.sParameterName == "irt").ToList()[0].sTableName + iYearID + "." + lstVMD.Where(x => x.sParameterName == "irt").ToList()[0].sColumn;
                    if (IRT2Column.Count > 0)
                        if (!String.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn))
                            sCessRate = lstVMD.Where(x => x.sParameterName == "csrt").ToList()[0].sTableName + iYearID + "." + lstVMD.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn;
                    if (TXVALColumn.Count > 0)
                        if (!String.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "txval").ToList()[0].sColumn))
                            sTaxableValue = lstVMD.Where(x => x.sParameterName == "txval").ToList()[0].sTableName + iYearID + "." + lstVMD.Where(x => x.sParameterName == "txval").ToList()[0].sColumn;
                    if (RoundOffColumn.Count > 0)
                    {
                        // Round-off and the charge and cess mappings count only when iHBSFM is 3
                        // or 4. Any other value leaves the condition string empty and keeps that
                        // amount out of the query.
                        if (lstVMD.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 3 || lstVMD.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 4)
                        {
                            if (!String.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn))
                                sRoundOffCondition = lstVMD.Where(x => x.sParameterName == "roundoff").ToList()[0].sTableName + iYearID + "." + lstVMD.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn;
                            if (lstVMD.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 4)
                                enIGSTInvoice = true;
                        }
                    }
                    if (OtherCharges.Count > 0)
                    {
                        if (lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 3 || lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 4)
                        {
                            if (!String.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sColumn))
                                sOtherChargeCondition = lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sTableName + iYearID + "." + lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sColumn;
                            if (lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 4)
                                enIGSTCreditNote = true;
                        }
                    }
                    if (DiscountCharges.Count > 0)
                    {
                        if (lstVMD.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 3 || lstVMD.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 4)
                        {
                            if (!String.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "Discount").ToList()[0].sColumn))
                                sDiscountCondition = lstVMD.Where(x => x.sParameterName == "Discount").ToList()[0].sTableName + iYearID + "." + lstVMD.Where(x => x.sParameterName == "Discount").ToList()[0].sColumn;
                            if (lstVMD.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 4)
                                enIGSTDebitNote = true;
                        }
                    }
                    // The three cess-type mappings handled from here feed the combined Cess
                    // column, summed with the cess value from csrt when that is mapped.
                    if (CesRate.Count > 0)
                    {
                        if (lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 3 || lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 4)
                        {
                            if (!String.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn))
                                sCesCondition = lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sTableName + iYearID + "." + lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn;
                            if (lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 4)
                                enIGSTCESSInvoice = true;
                        }
                    }
                    if (StateCesRate.Count > 0)
                    {
                        if (lstVMD.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 3 || lstVMD.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 4)
                        {
                            if (!String.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn))
                                sInputStateCesCondition = lstVMD.Where(x => x.sParameterName == "StateCes").ToList()[0].sTableName + iYearID + "." + lstVMD.Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn;
                            if (lstVMD.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 4)
                                enIGSTCESSCreditNote = true;
                        }
                    }
                    if (SCesValRate.Count > 0)
                    {
                        if (lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 3 || lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 4)
                        {
                            if (!String.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn))
                                sInputStateCesNonAdvalCondition = lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sTableName + iYearID + "." + lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn;
                            if (lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 4)
                                enIGSTCESSDebitNote = true;
                        }
                    }
                }
                // Outermost SELECT over u, the per-header totals. PurRef keeps u's summed
                // reference when it is non-zero. Otherwise it takes y.PurRetRef, the highest
                // type-2 reference id for that header, or 0 when there is none.
                sbPurRetDebitNotes.AppendFormat("SELECT iDate,VName,VType,InvNo,InvDate,u.iHeaderId,CASE WHEN (ISNULL(u.PurRef, 0) = 0) THEN ISNULL(y.PurRetRef, 0) ELSE ISNULL(u.PurRef, 0) END PurRef,");
                sbPurRetDebitNotes.AppendFormat(" CGSTAmount,SGSTAmount,IGSTAmount,Cess,TaxableValue,PurNewRefAmount");
                sbPurRetDebitNotes.AppendFormat(" FROM (");
                // Middle level u groups the wrapped rows by date, header, voucher name, type,
                // number and date text. It sums reference, tax, cess, taxable value and reference
                // amount, and ISNULL turns a sum over all-null values into 0.
                sbPurRetDebitNotes.AppendFormat(" SELECT iDate,VName,VType,InvNo,InvDate,x.iHeaderId,ISNULL(SUM(x.PurRef), 0) PurRef,");
                sbPurRetDebitNotes.AppendFormat(" ISNULL(SUM(x.CGST), 0) CGSTAmount,ISNULL(SUM(x.SGST), 0) SGSTAmount,ISNULL(SUM(x.IGST), 0) IGSTAmount,");
                sbPurRetDebitNotes.AppendFormat(" ISNULL(SUM(x.Cess), 0) Cess,ISNULL(SUM(x.TaxableValue), 0) TaxableValue,ISNULL(SUM(x.PurRefAmount), 0) PurNewRefAmount");
                sbPurRetDebitNotes.AppendFormat(" FROM (");

                // Wrapper level x selects from the inner grouped set a. It adds the adjusted
                // voucher's type and name through the cCore_Vouchers join on abbreviation, which
                // is emitted after ") a". RefAdjVType is 0 when no voucher matches.
                sbPurRetDebitNotes.AppendFormat("SELECT a.iDate,a.iHeaderId,a.PurRef,a.PurRefAmount,ISNULL(cCore_Vouchers_{0}.iVoucherType,0) RefAdjVType,a.AdjInvNo RefAdjNo,cCore_Vouchers_{0}.sName RefAdjVName,a.AdjInvDate RefAdjDate,", iYearID);
                // sBType is emitted as a string literal with each single quote doubled, so a value
                // like O'B becomes 'O''B' in the SQL.
                sbPurRetDebitNotes.AppendFormat("'" + (sBType ?? "").Replace("'", "''") + "' Document,a.AdjInvNo,a.AdjInvDate,a.ValidAdjInvNo,a.AdjInvValue,a.VType,a.GSTIN,a.ValidGSTIN,a.NatureofDocument,a.VName,",iYearID);
                // Carries the ship-to name and code outward only when the ship-to master join is
                // active. The inner SELECT emits these columns, real or blank, whenever
                // bValidateGSTIN is false.
                if (!bValidateGSTIN && iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(strAdd))
                {
                    sbPurRetDebitNotes.AppendFormat("a.ShippingTagName,a.ShippingTagCode,");
                }
                sbPurRetDebitNotes.AppendFormat("a.ValidateGSTIN,");

                //CreditNote & DebitNote
                if (lstVTypes.Where(x => x.ID == iVoucherType).Count() > 0)
                {
                    // For note types, Rate is the IGST rate if positive, otherwise CGST plus SGST
                    // rate rounded to two places. ValidRate is 1 only for the listed slab values.
                    // Example: 9 and 9 give 18.00, valid; 2.5 and 2.5 give 5.00, valid; 4 and 4
                    // give 8.00 with ValidRate 0.
                    sbPurRetDebitNotes.Append("1 SalPurReturnType,CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CAST(a.CGSTRate as decimal(20,3)) + CAST(a.SGSTRate as decimal(20,3)) as decimal(20,2)) END as Rate," 
                        +"CASE WHEN (CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CAST(a.CGSTRate as decimal(20,3)) + CAST(a.SGSTRate as decimal(20,3)) as decimal(20,2)) END) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00) THEN 1 ELSE 0 END as ValidRate,");
                }
                else
                {
                    // Journal types bucket the CGST plus SGST rate into slabs and always set
                    // ValidRate 1. Examples: a sum of 0.08 gives 0.10, 0.25 gives 0.25, 1.00 gives
                    // 1.00, 3 gives 3.00 and 5 gives 5.00. Sums that hit no range, such as 4, 6 or
                    // 12, fall to the ELSE, which rounds each rate to a whole number and adds
                    // them: 6 + 6 gives 12.00.
                    sbPurRetDebitNotes.Append("0 SalPurReturnType,CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CASE WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 0.10) " 
                        + "THEN 0.10 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0.10 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 1) " 
                        + "THEN 0.25 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0.25 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 1) " 
                        + "THEN 1.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 1 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 2) " 
                        + "THEN 1.50 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 2 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 4) " 
                        + "THEN 3.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 4 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 6) " 
                        + "THEN 5.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 6 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 8) " 
                        + "THEN 7.50 ELSE (ROUND(CAST(a.CGSTRate as decimal(20,2)), 0) + ROUND(CAST(a.SGSTRate as decimal(20,2)), 0)) END as decimal(20,2)) END as Rate,1 ValidRate,");
                }
                
                // Constant columns: every row counts as filed and validly adjusted. The
                // reverse-charge and note-supply columns are fixed to 0, 'N' and blanks.
                sbPurRetDebitNotes.AppendFormat("1 IsAdjInvFiled,1 ValidAdjustment,a.CVState,a.CViState,",iYearID);
                sbPurRetDebitNotes.AppendFormat("0 iReverseCharge,'N' ReverseCharge,0 iNoteSupplyType,'' NoteSupplyType,'' JsonNoteSupplyType,",iYearID);
                sbPurRetDebitNotes.AppendFormat("a.TypeofPurchase,a.Product,a.HSN,a.Units,a.FUnits,a.ITCEligible,", iYearID);
                // When the inner row has no product type, as in the journal branch which emits '',
                // the first product type of the adjusted invoice is looked up in
                // vGST_GetTopProduct by voucher number and voucher name. No match yields NULL.
                sbPurRetDebitNotes.AppendFormat("CASE WHEN (a.ProdType <> '') THEN a.ProdType ELSE (SELECT TOP 1 ProductType FROM vGST_GetTopProduct_{0} WHERE VoucherNo = '' + a.AdjInvNo + '' and VName = '' + cCore_Vouchers_{0}.sName + '') END as ProdType,",iYearID);
                sbPurRetDebitNotes.AppendFormat("CASE WHEN (a.ProdCategory <> '') THEN a.ProdCategory ELSE (select TOP 1 ProductCategory from vGST_GetTopProduct_{0} WHERE VoucherNo = '' + a.AdjInvNo + '' and VName = '' + cCore_Vouchers_{0}.sName + '') END as ProdCategory,",iYearID);
                sbPurRetDebitNotes.AppendFormat("a.EComProduct,",iYearID);
                sbPurRetDebitNotes.AppendFormat("a.InvNo,a.InvDate,a.DocType,a.ReasonIssueNote,a.CustomerVendor,a.CustomerVendorCode,a.SalesPurAccount,", iYearID);
                sbPurRetDebitNotes.AppendFormat("a.iPlaceofSupply,a.PlaceofSupply, a.ValidPlaceofSupply,a.InvValue,a.InclusiveTax,a.ValidInvValue,",iYearID);
                // Tax amounts are rounded to two decimals here, after the inner query has already
                // grouped and cast them.
                sbPurRetDebitNotes.AppendFormat("CAST(ISNULL(a.CGST, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(a.SGST, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(a.IGST, 0) as decimal(20, 2)) as IGST,CAST(ISNULL(a.Cess,0) as decimal(20,2)) Cess,",iYearID);
                // A stored taxable value wins when positive; otherwise it is derived back from
                // tax. Example: IGSTRate 18 and IGST 180 give 100 / 18 * 180 = 1000.00. CGSTRate
                // 9, SGSTRate 9, CGST 90 and SGST 90 also give 1000.00. A zero rate or zero tax
                // makes NULLIF return NULL, so the result is 0.
                sbPurRetDebitNotes.AppendFormat("CASE WHEN (ISNULL(a.TaxableValue, 0) > 0) THEN CAST(ISNULL(a.TaxableValue, 0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(a.IGSTRate, 0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(a.IGSTRate as decimal(20,3))), 0) * NULLIF((+cast(a.IGST as decimal(20,5))), 0) as decimal(20, 2))),0) " +
                    "ELSE CAST(ISNULL(ABS(CAST(100 / NULLIF((+cast(a.CGSTRate as decimal(20,3)) + cast(a.SGSTRate as decimal(20,3))), 0) * NULLIF((+cast(a.CGST as decimal(20,5)) + cast(a.SGST as decimal(20,5))), 0) as decimal(20,5))),0) as decimal(20, 2)) END) END as TaxableValue,", iYearID);
                // iStatus is fixed at 1 for every returned row.
                sbPurRetDebitNotes.AppendFormat("a.FiledDate,a.BusinessType,a.TypeofTaxpayers,a.URType,a.PreGST, 1 iStatus ", iYearID);
                sbPurRetDebitNotes.AppendFormat(" FROM (");
                // The innermost level a starts here. PurRef and PurRefAmount come from the
                // left-joined reference row, so a line without a reference gets 0 for both, and
                // the amount is made positive.
                sbPurRetDebitNotes.AppendFormat("select tCore_Header_{0}.iDate,tCore_Header_{0}.iHeaderId,ISNULL(refrn.iRef,0) PurRef,ISNULL(ABS(refrn.mAmount), 0) PurRefAmount,",iYearID);
                // InvNo is the voucher number and InvDate is iDate passed through
                // dbo.fGST_GetDateMonth.
                sbPurRetDebitNotes.AppendFormat("cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo,dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) InvDate,", iYearID);
                // With bValidateGSTIN, the party name and GSTIN come from the header fields
                // VendorName and GSTIN, and ValidGSTIN is 1 simply when that GSTIN is non-blank.
                if (bValidateGSTIN)
                {
                    sbPurRetDebitNotes.AppendFormat("1 ValidateGSTIN,theader.VendorName CustomerVendor,bookac.sCode CustomerVendorCode,vAcct.sName SalesPurAccount,ISNULL(theader.GSTIN,'') GSTIN,CASE WHEN (ISNULL(theader.GSTIN, '') <> '') THEN 1 ELSE 0 END as ValidGSTIN,", iYearID);
                }
                else
                {
                    // With a ship-to master, GSTIN and its validity come from the ship-to account.
                    // When the ship-to code is 'NA', the booked account is used instead.
                    if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(strAdd))
                    {
                        sbPurRetDebitNotes.Append("ISNULL(shipAcct.sName,'') ShippingTagName,ISNULL(shipAcct.sCode,'') ShippingTagCode,");
                        // ValidGSTIN rules: for BusinessTypes 0, or 2 with TypeofTaxpayers 8 or
                        // 14, a GSTIN must be present to be valid. For other BusinessTypes 1 or 2,
                        // a blank GSTIN is the valid case. Any other type gives '', which this
                        // integer CASE converts to 0. Example: BusinessTypes 1 with a blank GSTIN
                        // gives 1.
                        sbPurRetDebitNotes.AppendFormat("0 ValidateGSTIN,bookac.sName CustomerVendor,bookac.sCode CustomerVendorCode,vAcct.sName SalesPurAccount,CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN (ISNULL(bookac.GSTIN,'')) ELSE (ISNULL(shipAcct.GSTIN,'')) END as GSTIN,"
                            + "CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN (CASE WHEN ((ISNULL(bookac.BusinessTypes, 0) = 0) OR (ISNULL(bookac.BusinessTypes, 0) = 2 AND (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END)"
                            + "\tWHEN (ISNULL(bookac.BusinessTypes, 0) = 1 OR ISNULL(bookac.BusinessTypes, 0) = 2) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') = '') THEN 1 ELSE 0 END) ELSE '' END) "
                            + "ELSE (CASE WHEN ((ISNULL(bookac.BusinessTypes, 0) = 0) OR (ISNULL(bookac.BusinessTypes, 0) = 2 AND (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) THEN (CASE WHEN(ISNULL(shipAcct.GSTIN, '') <> '') THEN 1 ELSE 0 END) "
                            + "WHEN (ISNULL(bookac.BusinessTypes, 0) = 1 OR ISNULL(bookac.BusinessTypes, 0) = 2) THEN (CASE WHEN(ISNULL(shipAcct.GSTIN, '') = '') THEN 1 ELSE 0 END) ELSE '' END) END as ValidGSTIN,",iYearID);
                    }
                    else
                    {
                        sbPurRetDebitNotes.Append("'' ShippingTagName,'' ShippingTagCode,");
                        // Without a ship-to master, the booked account's GSTIN is used. The rule
                        // is the same as above, except that BusinessTypes 3 also counts as a case
                        // where a blank GSTIN is valid.
                        sbPurRetDebitNotes.AppendFormat("0 ValidateGSTIN,bookac.sName CustomerVendor,bookac.sCode CustomerVendorCode,vAcct.sName SalesPurAccount,ISNULL(bookac.GSTIN,'') GSTIN,CASE WHEN((ISNULL(bookac.BusinessTypes, 0) = 0) OR(ISNULL(bookac.BusinessTypes, 0) = 2 AND (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) WHEN (ISNULL(bookac.BusinessTypes, 0) = 1 OR ISNULL(bookac.BusinessTypes, 0) = 2 OR ISNULL(bookac.BusinessTypes, 0) = 3) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') = '') THEN 1 ELSE 0 END) ELSE '' END as ValidGSTIN,", iYearID);
                    }
                }
                // TypeofTaxpayers is 0 when the account row is missing or the field is null.
                sbPurRetDebitNotes.AppendFormat(" ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers ,", iYearID);

                // The adjustment-invoice and place-of-supply columns are always emitted for note
                // types. For other types they are emitted only when iEnableCrDrBodyFldsQuery is 0
                // or less. The same condition guards the vState join and the matching GROUP BY
                // columns below, so all three places must change together.
                if (iEnableCrDrBodyFldsQuery > 0 && !(lstVTypes.Where(x => x.ID == iVoucherType).Count() > 0))
                {
                }//end of reg journal vType
                else
                {
                    // theader.inum holds "prefix:number". SQL SUBSTRING starting at 0 returns one
                    // character fewer than its length, so "AB:123" yields AdjInvVt "AB" and
                    // AdjInvNo "123". Without a colon, AdjInvVt is '' and AdjInvNo is the whole
                    // text.
                    sbPurRetDebitNotes.AppendFormat("CASE WHEN (ISNULL(theader.inum, '') <> '') THEN (SUBSTRING(theader.inum,0,CHARINDEX(':',theader.inum))) ELSE '' END as AdjInvVt,", iYearID);
                    sbPurRetDebitNotes.AppendFormat("CASE WHEN (ISNULL(theader.inum, '') <> '') THEN (SUBSTRING(theader.inum,CHARINDEX(':',theader.inum) + 1,LEN(theader.inum))) ELSE '' END as AdjInvNo,1 ValidAdjInvNo,", iYearID);
                    // AdjInvValue is the absolute header value rounded to two places. PreGST is
                    // 'Y' when the adjusted invoice date is below a fixed threshold, else 'N'.
                    sbPurRetDebitNotes.AppendFormat("dbo.fGST_GetDateMonth(theader.idt) AdjInvDate,CAST(ISNULL(ABS(theader.val),0) as decimal(20,2)) AdjInvValue,CASE WHEN (theader.idt < 132187905) THEN 'Y' ELSE 'N' END as PreGST,",iYearID);
                    // A null or 0 reason maps to 'Sales Return', codes 1 to 5 map to their labels,
                    // and any other code maps to 'Others'.
                    sbPurRetDebitNotes.AppendFormat("CASE WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 0) THEN 'Sales Return' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 1) THEN 'Post sale discount' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 2) THEN 'Deficiency in service' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 3) THEN 'Correction in invoice' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 4) THEN 'Change in POS' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 5) THEN 'Finalization of Provisional assessment' ELSE 'Others' END as ReasonIssueNote,", iYearID);
                    // The place-of-supply state comes from GSTINState when GSTINs are validated
                    // and from PlaceofSupply otherwise. The vState join and the GROUP BY use the
                    // same field. ValidPlaceofSupply needs both the header field and the state's
                    // TIN above 0.
                    if (bValidateGSTIN)
                    {
                        sbPurRetDebitNotes.AppendFormat("CASE WHEN (ISNULL(theader.GSTINState,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply,CASE WHEN (vState.TIN IS NULL OR  vState.TIN = '') THEN 0 ELSE vState.TIN END as iPlaceofSupply,CASE WHEN ((ISNULL(theader.GSTINState, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply,", iYearID);
                    }
                    else
                    {
                        sbPurRetDebitNotes.AppendFormat("CASE WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply,CASE WHEN (vState.TIN IS NULL OR  vState.TIN = '') THEN 0 ELSE vState.TIN END as iPlaceofSupply,CASE WHEN ((ISNULL(theader.PlaceofSupply, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply,", iYearID);
                    }
                }
                // CVState and CViState describe the booked account's own state. A blank or missing
                // TIN becomes 0, and an unset GSTStateName gives an empty CVState.
                sbPurRetDebitNotes.AppendFormat("CASE WHEN (ISNULL(bookac.GSTStateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS CVState, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as CViState,",iYearID);
                // The voucher type masked with 0xff00 keeps only its high byte, and that value
                // picks the document label. Types outside the three listed values get ''.
                sbPurRetDebitNotes.AppendFormat("CASE WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (3840)) THEN 'Debit Note' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4096)) THEN 'Credit Note' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4864)) THEN 'Refund Voucher' ELSE '' END as NatureofDocument,",iYearID);
                // DocType uses the same masked type. CASE takes the first match, so values listed
                // in both of the first two WHENs resolve to 'D'.
                sbPurRetDebitNotes.AppendFormat("CASE WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (3840,1792,6400,2048)) THEN 'D' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4096,1792,6400,2048)) THEN 'C' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4864)) THEN 'R' ELSE '' END as DocType,",iYearID);
                // ValidInvValue is 1 when the absolute line amounts summed over the group exceed 0
                // after rounding to two places. For example, 0.004 rounds to 0.00 and gives 0.
                sbPurRetDebitNotes.AppendFormat("CASE WHEN(ISNULL(CAST(SUM(ABS(tCore_Data_{0}.mAmount2)) as decimal(20, 2)), 0) > 0) THEN 1 ELSE 0 END as ValidInvValue,", iYearID);
                sbPurRetDebitNotes.AppendFormat("",iYearID);
                // Note-type column set: product details come from the joined product master, and
                // rates and amounts come from the mapped columns resolved above. InclusiveTax is
                // fixed at 0 here.
                if (lstVTypes.Where(x => x.ID == iVoucherType).Count() > 0)
                {
                    sbPurRetDebitNotes.AppendFormat("0 InclusiveTax,ISNULL(vmCore_Product.sName, '') Product,ISNULL(vmCore_Product.sCode, '') ProductCode,",iYearID);
                    // When item type follows HSN code, a product is a Service if its HSN/SAC text
                    // starts with "99", i.e. CHARINDEX returns 1. Otherwise iProductType 1 marks a
                    // Service. Everything else, including a line with no product, is Goods.
                    if (objBLGen.IsItemtypeHSNcodeEnabled(iCompId))
                    {
                        sbPurRetDebitNotes.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(vmCore_Product.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,",iYearID);
                    }
                    else
                    {
                        sbPurRetDebitNotes.AppendFormat(" CASE WHEN (vmCore_Product.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,",iYearID);
                    }
                    // A null or 0 category is 'Normal', categories 1 to 5 have labels, and any
                    // other value gives ''.
                    sbPurRetDebitNotes.AppendFormat("CASE WHEN (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0)) THEN 'Normal' WHEN (vmCore_Product.ProductCategory = 1) THEN 'Capital Goods' WHEN (vmCore_Product.ProductCategory = 2) THEN 'Exempted' WHEN(vmCore_Product.ProductCategory = 3) THEN 'Non-GST' WHEN(vmCore_Product.ProductCategory = 4) THEN 'Reverse Charge' WHEN (vmCore_Product.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,",iYearID);
                    // Section 9(5) tagging is read only when the preference is on and the business
                    // type is a sales note. EComProduct is then used outside an aggregate, so it
                    // is also pushed onto the GROUP BY list.
                    if (objPref.bEnableSectionNineFive && (sBType == "CN-Sales" || sBType == "DN-Sales"))
                    {
                        sbPurRetDebitNotes.Append("CASE WHEN (ISNULL(vmCore_Product.EComProduct, 0) = 1) THEN 'Sec 9(5) notified' ELSE 'NA' END as EComProduct,");
                        ECommerceSupplyCondition += ",vmCore_Product.EComProduct";
                    }
                    else
                    {
                        sbPurRetDebitNotes.Append("'NA' EComProduct,");
                    }
                    // FUnits is the raw default base unit field; Units is that value mapped
                    // through dbo.fGST_GetFUnits.
                    sbPurRetDebitNotes.AppendFormat(" ISNULL(vmCore_Product.HSNSAC, '') HSN,ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) Units,", iYearID);
                    if (sBType == "CN-Purchase" || sBType == "DN-Purchase")
                    {
                        // NULL gives '', codes 0 to 5 have labels, and any other code gives
                        // 'Ineligible Credit Section 17(5)'. The WHERE clause later keeps only
                        // codes 3, 4 and 5, so returned lines show one of those three labels.
                        sbPurRetDebitNotes.AppendFormat("CASE WHEN (tbody.TypeofPurchase IS NULL) THEN '' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ",iYearID);
                        // Every non-aggregated expression that the SELECT adds must also be
                        // grouped, so it is pushed onto ECommerceSupplyCondition, which is
                        // appended to the GROUP BY at the end.
                        ECommerceSupplyCondition += ",tbody.TypeofPurchase";
                        // theader.ITCEligible is referenced only when the voucher type is reported
                        // to have that field, so the query never names it otherwise; in that case
                        // 0 is emitted.
                        if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "ITCEligible", 1, ref strErrorMsg))
                        {
                            sbPurRetDebitNotes.AppendFormat("ISNULL(theader.ITCEligible, 0) ITCEligible,",iYearID);
                            ECommerceSupplyCondition += ",theader.ITCEligible ";
                        }
                        else
                        {
                            sbPurRetDebitNotes.AppendFormat("0 ITCEligible,", iYearID);
                        }
                    }
                    else
                    {
                        sbPurRetDebitNotes.AppendFormat("'' TypeofPurchase,0 ITCEligible,",iYearID);
                    }

                    // With transaction-currency reporting on, tax and taxable values are taken as
                    // stored. When it is off, each amount is multiplied by
                    // mCurrency.fExchangeRate, which ISNULL sets to 1 for lines without a currency
                    // row.
                    if (objPref.bReportTransCurrency)
                    {
                        // IGST and at least one of CGST or SGST are mapped, so all six rate and
                        // amount columns come from mappings. Each amount column name is its rate
                        // column name with "Input" replaced by "Val". A mapping whose name lacks
                        // "Input" therefore reads the rate column itself as the amount.
                        if ((!string.IsNullOrEmpty(sCGSTRate) || !string.IsNullOrEmpty(sSGSTRate)) && !string.IsNullOrEmpty(sIGSTRate))
                        {
                            // IGSTRate is cast to two decimals, but CGST and SGST rates are cast
                            // to three, so a half rate such as 0.125 keeps its third decimal.
                            sbPurRetDebitNotes.AppendFormat("CAST(ISNULL(" + sIGSTRate + ",0) as decimal(20,2)) IGSTRate,"
                                + "CAST(ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,"
                                + "CAST(ISNULL(" + sCGSTRate + ",0) as decimal(10,3)) CGSTRate,"
                                + "CAST(ISNULL(" + sCGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,"
                                + "CAST(ISNULL(" + sSGSTRate + ",0) as decimal(10,3)) SGSTRate,"
                                + "CAST(ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,",iYearID);
                            if (string.IsNullOrEmpty(sTaxableValue))
                            {
                                // With no txval mapping, TaxableValue is 100 / summed rate *
                                // summed tax. It uses IGST when its rate is positive, else CGST
                                // plus SGST. Example: rates 9 and 9 with taxes 45 and 45 give 100
                                // / 18 * 90 = 500.00.
                                sbPurRetDebitNotes.AppendFormat("CASE WHEN (ISNULL(" + sIGSTRate + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) " +
                                    "ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTRate + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGSTRate.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,",iYearID);
                                // InvValue is the absolute line amount when all rates are 0;
                                // otherwise it is tax plus the derived taxable value. Example:
                                // IGST rate 18 with IGST 180 gives 180 + 1000 = 1180.00.
                                sbPurRetDebitNotes.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTRate + ",0) + ISNULL(" + sCGSTRate + ",0) + ISNULL(" + sSGSTRate + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sIGSTRate + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTRate + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGSTRate.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,",iYearID);
                            }
                            else
                            {
                                // With txval mapped, InvValue adds the stored taxable value (its
                                // "Val" column) to the tax instead of deriving it, e.g. CGST 45 +
                                // SGST 45 + taxable 500 = 590.00.
                                sbPurRetDebitNotes.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTRate + ",0) + ISNULL(" + sCGSTRate + ",0) + ISNULL(" + sSGSTRate + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sIGSTRate + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,",iYearID);
                            }
                            // The raw rate and amount columns used outside aggregates are added to
                            // the GROUP BY list. Leaving one out makes SQL Server reject the
                            // query, because the column would be neither grouped nor aggregated.
                            ECommerceSupplyCondition = ECommerceSupplyCondition + ",ISNULL(" + sIGSTRate + ",0),ISNULL(" + sCGSTRate + ",0),ISNULL(" + sSGSTRate + ",0),ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0),ISNULL(" + sCGSTRate.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sIGSTRate))
                        {
                            // IGST only: the CGST and SGST columns are emitted as constant zeros,
                            // so the outer levels still find them.
                            sbPurRetDebitNotes.AppendFormat("CAST(ISNULL(" + sIGSTRate + ",0) as decimal(20,2)) IGSTRate,"
                                + "CAST(ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,"
                                + "CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,"
                                + "CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,",iYearID);
                            if (string.IsNullOrEmpty(sTaxableValue))
                            {
                                sbPurRetDebitNotes.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,",iYearID);
                                sbPurRetDebitNotes.AppendFormat("CASE WHEN (ISNULL(" + sIGSTRate + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,",iYearID);
                            }
                            else
                            {
                                sbPurRetDebitNotes.AppendFormat("CASE WHEN (ISNULL(" + sIGSTRate + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ,0)) END as InvValue,",iYearID);
                            }
                            ECommerceSupplyCondition = ECommerceSupplyCondition + ",ISNULL(" + sIGSTRate + ",0),ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sCGSTRate) && !string.IsNullOrEmpty(sSGSTRate))
                        {
                            // CGST and SGST are both mapped without IGST: the IGST columns are
                            // zeros, and the taxable value is derived from the summed CGST and
                            // SGST rates and taxes.
                            sbPurRetDebitNotes.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(" + sCGSTRate + ",0) as decimal(20,2)) CGSTRate,"
                                + "CAST(ISNULL(" + sCGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sSGSTRate + ",0) as decimal(20,2)) SGSTRate,"
                                + "CAST(ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,",iYearID);
                            if (string.IsNullOrEmpty(sTaxableValue))
                            {
                                sbPurRetDebitNotes.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTRate + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGSTRate.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,",iYearID);
                                sbPurRetDebitNotes.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTRate + ",0) + ISNULL(" + sSGSTRate + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTRate + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGSTRate.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,",iYearID);
                            }
                            else
                            {
                                sbPurRetDebitNotes.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTRate + ",0) + ISNULL(" + sSGSTRate + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,",iYearID);
                            }
                            ECommerceSupplyCondition = ECommerceSupplyCondition + ",ISNULL(" + sCGSTRate + ",0),ISNULL(" + sSGSTRate + ",0),ISNULL(" + sCGSTRate.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            // No rate is mapped: all rates and taxes are zero, and InvValue is the
                            // absolute line amount.
                            sbPurRetDebitNotes.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,"
                                + "CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,",iYearID);
                            sbPurRetDebitNotes.AppendFormat("ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0) InvValue,",iYearID);
                        }
                        // A mapped txval always supplies TaxableValue here. The derived form was
                        // emitted above only when txval is absent and some rate is mapped, and the
                        // zero form below only when nothing is mapped. So exactly one TaxableValue
                        // column exists.
                        if (!string.IsNullOrEmpty(sTaxableValue))
                        {
                            sbPurRetDebitNotes.AppendFormat("CAST(ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,",iYearID);
                            ECommerceSupplyCondition = ECommerceSupplyCondition + ",ISNULL(" + sTaxableValue.Replace("Input", "Val") + ",0)";
                        }
                        else if (string.IsNullOrEmpty(sCGSTRate) && string.IsNullOrEmpty(sSGSTRate) && string.IsNullOrEmpty(sIGSTRate) && string.IsNullOrEmpty(sTaxableValue))
                        {
                            sbPurRetDebitNotes.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ", iYearID);
                        }
                        // Cess is the sum of every mapped cess-type amount. Example: a csrt value
                        // of 10, CesNonAdVal 4 and StateCes 2 give (10 + 4 + 2) = 16.00. CessRate
                        // comes only from the csrt rate column.
                        var sCessRateList = new List<string>();
                        if (!string.IsNullOrEmpty(sCessRate))
                        {
                            sCessRateList.Add("CAST(ISNULL(" + sCessRate.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sbPurRetDebitNotes.Append("CAST(ISNULL(" + sCessRate + ",0) as decimal(20,2)) CessRate,");
                            ECommerceSupplyCondition = ECommerceSupplyCondition + ",ISNULL(" + sCessRate + ",0),ISNULL(" + sCessRate.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sbPurRetDebitNotes.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                        }
                        if (!String.IsNullOrEmpty(sCesCondition))
                        {
                            sCessRateList.Add("CAST(ISNULL(" + sCesCondition.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            ECommerceSupplyCondition = ECommerceSupplyCondition + ",ISNULL(" + sCesCondition.Replace("Input", "Val") + ",0)";
                        }
                        // For StateCes both its own column and its "Val" column are grouped; for
                        // the other cess mappings only the "Val" column is grouped.
                        if (!string.IsNullOrEmpty(sInputStateCesCondition))
                        {
                            sCessRateList.Add("CAST(ISNULL(" + sInputStateCesCondition.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            ECommerceSupplyCondition = ECommerceSupplyCondition + ",ISNULL(" + sInputStateCesCondition + ",0),ISNULL(" + sInputStateCesCondition.Replace("Input", "Val") + ",0)";
                        }
                        if (!string.IsNullOrEmpty(sInputStateCesNonAdvalCondition))
                        {
                            sCessRateList.Add("CAST(ISNULL(" + sInputStateCesNonAdvalCondition.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            ECommerceSupplyCondition = ECommerceSupplyCondition + ",ISNULL(" + sInputStateCesNonAdvalCondition.Replace("Input", "Val") + ",0)";
                        }
                        // The Cess column ends without a comma. The separator before BusinessType
                        // comes later, from sColumns or from a lone comma.
                        if (sCessRateList.Count > 0)
                        {
                            string sCessRateString = "(" + string.Join(" + ", sCessRateList) + ")";
                            sbPurRetDebitNotes.AppendFormat("{0} Cess ", sCessRateString);
                        }
                        else
                        {
                            sbPurRetDebitNotes.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess ");
                        }

                        // The exchange rate is grouped in both currency modes, so lines with
                        // different rates stay in separate inner groups.
                        ECommerceSupplyCondition += ",mCurrency.fExchangeRate";
                    }
                    else
                    {
                        // Same column choices as above, but every tax, taxable and cess amount is
                        // multiplied by the line's exchange rate, defaulting to 1. Rates are never
                        // scaled. Example: IGST 10 at exchange rate 80 gives 800.00.
                        if ((!string.IsNullOrEmpty(sCGSTRate) || !string.IsNullOrEmpty(sSGSTRate)) && !string.IsNullOrEmpty(sIGSTRate))
                        {
                            sbPurRetDebitNotes.AppendFormat("CAST(ISNULL(" + sIGSTRate + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + sCGSTRate + ",0) as decimal(10,3)) CGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sSGSTRate + ",0) as decimal(10,3)) SGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,",iYearID);
                            if (string.IsNullOrEmpty(sTaxableValue))
                            {
                                // The derived TaxableValue scales the summed tax before dividing
                                // by the summed rate. IGSTRate 18, IGST 9 and exchange rate 100
                                // give 100 / 18 * 900 = 5000.00.
                                sbPurRetDebitNotes.AppendFormat("CASE WHEN (ISNULL(" + sIGSTRate + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTRate + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTRate.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,",iYearID);
                                // InvValue is the scaled tax plus the scaled derived taxable
                                // value. With the figures above it is 900 + 5000 = 5900.00; when
                                // all rates are 0 it is the absolute booked amount.
                                sbPurRetDebitNotes.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTRate + ",0) + ISNULL(" + sCGSTRate + ",0) + ISNULL(" + sSGSTRate + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sIGSTRate + ",0) > 0) THEN ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTRate + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTRate.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,",iYearID);
                            }
                            else
                            {
                                sbPurRetDebitNotes.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTRate + ",0) + ISNULL(" + sCGSTRate + ",0) + ISNULL(" + sSGSTRate + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sIGSTRate + ",0) > 0) THEN ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,",iYearID);
                            }
                            ECommerceSupplyCondition = ECommerceSupplyCondition + ",ISNULL(" + sIGSTRate + ",0),ISNULL(" + sCGSTRate + ",0),ISNULL(" + sSGSTRate + ",0),ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0),ISNULL(" + sCGSTRate.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sIGSTRate))
                        {
                            sbPurRetDebitNotes.AppendFormat("CAST(ISNULL(" + sIGSTRate + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,",iYearID);
                            if (string.IsNullOrEmpty(sTaxableValue))
                            {
                                sbPurRetDebitNotes.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,",iYearID);
                                sbPurRetDebitNotes.AppendFormat("CASE WHEN (ISNULL(" + sIGSTRate + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,",iYearID);
                            }
                            else
                            {
                                sbPurRetDebitNotes.AppendFormat("CASE WHEN (ISNULL(" + sIGSTRate + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ,0)) END as InvValue,",iYearID);
                            }
                            ECommerceSupplyCondition = ECommerceSupplyCondition + ",ISNULL(" + sIGSTRate + ",0),ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sCGSTRate) && !string.IsNullOrEmpty(sSGSTRate))
                        {
                            sbPurRetDebitNotes.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(" + sCGSTRate + ",0) as decimal(20,2)) CGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sSGSTRate + ",0) as decimal(20,2)) SGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,",iYearID);
                            if (string.IsNullOrEmpty(sTaxableValue))
                            {
                                sbPurRetDebitNotes.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTRate + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTRate.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,",iYearID);
                                sbPurRetDebitNotes.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTRate + ",0) + ISNULL(" + sSGSTRate + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTRate + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTRate.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,",iYearID);
                            }
                            else
                            {
                                sbPurRetDebitNotes.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTRate + ",0) + ISNULL(" + sSGSTRate + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,",iYearID);
                            }
                            ECommerceSupplyCondition = ECommerceSupplyCondition + ",ISNULL(" + sCGSTRate + ",0),ISNULL(" + sSGSTRate + ",0),ISNULL(" + sCGSTRate.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sbPurRetDebitNotes.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,",iYearID);
                            sbPurRetDebitNotes.AppendFormat("ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0) InvValue,",iYearID);
                        }
                        if (!string.IsNullOrEmpty(sTaxableValue))
                        {
                            sbPurRetDebitNotes.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,",iYearID);
                            ECommerceSupplyCondition = ECommerceSupplyCondition + ",ISNULL(" + sTaxableValue.Replace("Input", "Val") + ",0)";
                        }
                        else if (string.IsNullOrEmpty(sCGSTRate) && string.IsNullOrEmpty(sSGSTRate) && string.IsNullOrEmpty(sIGSTRate) && string.IsNullOrEmpty(sTaxableValue))
                        {
                            sbPurRetDebitNotes.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ",iYearID);
                        }
                        // Each cess amount is scaled by the exchange rate before the amounts are
                        // summed; CessRate stays unscaled.
                        var sCessRateList = new List<string>();
                        if (!string.IsNullOrEmpty(sCessRate))
                        {
                            sCessRateList.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCessRate.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sbPurRetDebitNotes.Append("CAST(ISNULL(" + sCessRate + ",0) as decimal(20,2)) CessRate,");
                            ECommerceSupplyCondition = ECommerceSupplyCondition + ",ISNULL(" + sCessRate + ",0),ISNULL(" + sCessRate.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sbPurRetDebitNotes.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                        }
                        if (!string.IsNullOrEmpty(sCesCondition))
                        {
                            sCessRateList.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCesCondition.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            ECommerceSupplyCondition = ECommerceSupplyCondition + ",ISNULL(" + sCesCondition.Replace("Input", "Val") + ",0)";
                        }
                        if (!string.IsNullOrEmpty(sInputStateCesCondition))
                        {
                            sCessRateList.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputStateCesCondition.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            ECommerceSupplyCondition = ECommerceSupplyCondition + ",ISNULL(" + sInputStateCesCondition + ",0),ISNULL(" + sInputStateCesCondition.Replace("Input", "Val") + ",0)";
                        }
                        if (!string.IsNullOrEmpty(sInputStateCesNonAdvalCondition))
                        {
                            sCessRateList.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputStateCesNonAdvalCondition.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            ECommerceSupplyCondition = ECommerceSupplyCondition + ",ISNULL(" + sInputStateCesNonAdvalCondition.Replace("Input", "Val") + ",0)";
                        }
                        if (sCessRateList.Count > 0)
                        {
                            string sCessRateString = "(" + string.Join(" + ", sCessRateList) + ")";
                            sbPurRetDebitNotes.AppendFormat("{0} Cess ", sCessRateString);
                        }
                        else
                        {
                            sbPurRetDebitNotes.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess ");
                        }

                        ECommerceSupplyCondition += ",mCurrency.fExchangeRate";
                    }
                    // Grouping by the line's serial number keeps each body line in its own inner
                    // group; the u level then sums the lines per header.
                    ECommerceSupplyCondition = ECommerceSupplyCondition + string.Format(",tCore_Data_{0}.iSerialNo", iYearID);
                    // The body and footer screen-data tables are joined only for note types, whose
                    // mapped rate and value columns are read in this branch.
                    joinTable = string.Format(@" LEFT JOIN tCore_IndtaBodyScreenData_{0} ON tCore_IndtaBodyScreenData_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearID);
                    joinTable += string.Format(@" LEFT JOIN tCore_IndtaFooterScreenData_{0} ON tCore_IndtaFooterScreenData_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearID);
                }//ED of CrNote and DrNote vType
                else
                {
                    if (iEnableCrDrBodyFldsQuery > 0)
                    {
                    }//end of reg journal
                    else
                    {
                        // Journal column set: rates are computed from the body taxes irt, crt, srt
                        // and csrt against the line amount rather than read from mapped columns.
                        // With transaction currency on, the base is the FX amount mFxAmount2.
                        // Otherwise the base is the booked mAmount2, and the taxes are scaled by
                        // the exchange rate.
                        if (objPref.bReportTransCurrency)
                        {
                            // Product, product type and category are blank here, so the wrapper's
                            // ProdType and ProdCategory fall back to the adjusted invoice's
                            // product view.
                            sbPurRetDebitNotes.AppendFormat("ISNULL(theader.InclusiveTax,0) InclusiveTax,'' Product,'' ProdType,'' ProdCategory,'NA' EComProduct,",iYearID);
                            if (sBType == "CN-Purchase" || sBType == "DN-Purchase")
                            {
                                sbPurRetDebitNotes.AppendFormat("CASE WHEN (tbody.TypeofPurchase IS NULL) THEN '' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ",iYearID);
                                ECommerceSupplyCondition += ",tbody.TypeofPurchase";
                                if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "ITCEligible", 1, ref strErrorMsg))
                                {
                                    sbPurRetDebitNotes.AppendFormat("ISNULL(theader.ITCEligible, 0) ITCEligible,",iYearID);
                                    ECommerceSupplyCondition += ",theader.ITCEligible ";
                                }
                                else
                                {
                                    sbPurRetDebitNotes.AppendFormat("0 ITCEligible,", iYearID);
                                }
                            }
                            else
                            {
                                sbPurRetDebitNotes.AppendFormat("'' TypeofPurchase,0 ITCEligible,",iYearID);
                            }
                            // HSN is fixed to 'Y' and units are blank for journal rows.
                            sbPurRetDebitNotes.AppendFormat("'Y' HSN,'' Units,'' FUnits,",iYearID);
                            // The three flags keep their NO defaults unless this call changes them
                            // through ref. They decide which inclusive-tax formula each rate
                            // column uses and are inlined as string literals.
                            objBLGen.GetBodyFieldsPostAccountsValue(iVoucherType, ref sGrossAcInclGSTEnabled, ref sCrDrAcInclGSTEnabled, ref sBodyFldsNamingIsDifferent, ref strErrorMsg);
                            var strColumnVal = string.Empty;
                            var strColumnVal1 = string.Empty;
                            var sColumnVal = string.Empty;
                            // When body field naming differs, the absolute csrt is added to the
                            // inclusive gross base in the rate formulas below.
                            if (sBodyFldsNamingIsDifferent == "YES")
                            {
                                strColumnVal = "+ CAST(ABS(tbody.csrt) as decimal(20,5))";
                            }
                            // sColumnVal becomes 'NO' only when both inclusive flags are NO.
                            // TaxableValue then subtracts the taxes from an inclusive amount;
                            // otherwise it keeps the summed amount.
                            if (sGrossAcInclGSTEnabled == "NO" && sCrDrAcInclGSTEnabled == "NO")
                            {
                                sColumnVal = sGrossAcInclGSTEnabled;
                            }
                            // When the voucher type has a GSTRate body field, a positive GSTRate
                            // overrides the computed rates. IGSTRate is GSTRate when irt is
                            // positive; when it is not, CGST and SGST each get half, e.g. 18 gives
                            // 9.000 each. The tax type that does not apply gets 0.
                            if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "GSTRate", 0, ref strErrorMsg))
                            {
                                // Without a positive GSTRate there are three formulas. Exclusive
                                // tax gives the sum of 100 * irt / |amount|, e.g. 18 on 100 gives
                                // 18. Inclusive tax with the CrDr flag NO or blank gives irt /
                                // (amount - irt - csrt) * 100, e.g. 18 on 118 gives 18. Otherwise
                                // the base adds crt, srt and irt (plus csrt when naming differs)
                                // to the amount before subtracting the taxes.
                                sbPurRetDebitNotes.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) > 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sCrDrAcInclGSTEnabled + "' = 'NO' OR '" + sCrDrAcInclGSTEnabled + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + strColumnVal + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as IGSTRate,",iYearID);
                                // CGST and SGST follow the same three formulas, keyed on the gross
                                // flag and subtracting crt, srt and csrt from the inclusive
                                // amount. Example: inclusive amount 118 with crt 9 and srt 9 gives
                                // 9 / 100 * 100 = 9.000.
                                sbPurRetDebitNotes.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sGrossAcInclGSTEnabled + "' = 'NO' OR '" + sGrossAcInclGSTEnabled + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + strColumnVal + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as CGSTRate,",iYearID);
                                sbPurRetDebitNotes.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sGrossAcInclGSTEnabled + "' = 'NO' OR '" + sGrossAcInclGSTEnabled + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + strColumnVal + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as SGSTRate,",iYearID);
                                // tbody.GSTRate is read outside aggregates, so it joins the GROUP
                                // BY list.
                                ECommerceSupplyCondition += ",tbody.GSTRate";
                            }
                            else
                            {
                                sbPurRetDebitNotes.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sCrDrAcInclGSTEnabled + "' = 'NO' OR '" + sCrDrAcInclGSTEnabled + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + strColumnVal + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as IGSTRate,",iYearID);
                                sbPurRetDebitNotes.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sGrossAcInclGSTEnabled + "' = 'NO' OR '" + sGrossAcInclGSTEnabled + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + strColumnVal + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CGSTRate,",iYearID);
                                sbPurRetDebitNotes.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sGrossAcInclGSTEnabled + "' = 'NO' OR '" + sGrossAcInclGSTEnabled + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + strColumnVal + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as SGSTRate,",iYearID);
                            }
                            // CessRate picks its formula by the body-naming flag. Exclusive tax
                            // gives 100 * csrt / |amount|. Inclusive tax with the flag NO divides
                            // csrt by the amount less all four taxes.
                            sbPurRetDebitNotes.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sBodyFldsNamingIsDifferent + "' = 'NO' OR '" + sBodyFldsNamingIsDifferent + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + strColumnVal + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CessRate,",iYearID);
                            // InvValue is the summed absolute FX amount. TaxableValue subtracts
                            // crt, srt, irt and csrt from it only for inclusive vouchers when both
                            // inclusive flags are NO, e.g. 1180 - 180 = 1000.00. In every other
                            // case it is the amount itself.
                            sbPurRetDebitNotes.AppendFormat("ISNULL(CAST(SUM(ABS(mCurrency.mFxAmount2)) as decimal(20, 2)), 0) InvValue, CAST(ISNULL((CASE WHEN (ISNULL(theader.InclusiveTax,0) = 1 AND '" + sColumnVal + "' = 'NO') THEN (CAST(ISNULL(SUM(ABS(mCurrency.mFxAmount2)), 0) as decimal(20,5)) - (CAST(ISNULL(tbody.crt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.srt, 0) as decimal(20,5))+ CAST(ISNULL(tbody.irt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.csrt, 0) as decimal(20,5)))) ELSE (CAST(ISNULL(SUM(ABS(mCurrency.mFxAmount2)), 0) as decimal(20,5)) " + strColumnVal1 + ") END),0) as decimal(20,2)) TaxableValue,",iYearID);
                            // Tax amounts come straight from the body fields. Cess is summed over
                            // the group, while the other taxes are grouped values.
                            sbPurRetDebitNotes.AppendFormat("CAST(ISNULL(tbody.crt, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(tbody.srt, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(tbody.irt, 0) as decimal(20, 2)) as IGST,CAST(SUM(ISNULL(tbody.csrt,0)) as decimal(20,2)) Cess ",iYearID);
                            // The FX amount, the exchange rate and InclusiveTax are used outside
                            // aggregates here, so they are grouped.
                            ECommerceSupplyCondition += ",mCurrency.fExchangeRate,mCurrency.mFxAmount2";
                            ECommerceSupplyCondition += ",theader.InclusiveTax";
                        }
                        else
                        {
                            // Booked-currency variant: the base is tCore_Data mAmount2, and every
                            // body tax is multiplied by the exchange rate before use. Example: irt
                            // 9 at rate 100 against amount 5000 gives 900 / 5000 * 100 = 18.
                            sbPurRetDebitNotes.AppendFormat("ISNULL(theader.InclusiveTax,0) InclusiveTax,'' Product,'' ProdType,'' ProdCategory,'NA' EComProduct,",iYearID);
                            if (sBType == "CN-Purchase" || sBType == "DN-Purchase")
                            {
                                sbPurRetDebitNotes.AppendFormat("CASE WHEN (tbody.TypeofPurchase IS NULL) THEN '' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ",iYearID);
                                ECommerceSupplyCondition += ",tbody.TypeofPurchase";
                                if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "ITCEligible", 1, ref strErrorMsg))
                                {
                                    sbPurRetDebitNotes.AppendFormat("ISNULL(theader.ITCEligible, 0) ITCEligible,", iYearID);
                                    ECommerceSupplyCondition += ",theader.ITCEligible ";
                                }
                                else
                                {
                                    sbPurRetDebitNotes.AppendFormat("0 ITCEligible,", iYearID);
                                }
                            }
                            else
                            {
                                sbPurRetDebitNotes.AppendFormat("'' TypeofPurchase,0 ITCEligible,", iYearID);
                            }
                            sbPurRetDebitNotes.AppendFormat("'Y' HSN,'' Units,'' FUnits,",iYearID);
                            objBLGen.GetBodyFieldsPostAccountsValue(iVoucherType, ref sGrossAcInclGSTEnabled, ref sCrDrAcInclGSTEnabled, ref sBodyFldsNamingIsDifferent, ref strErrorMsg);
                            var strColumnVal = string.Empty;
                            var strColumnVal1 = string.Empty;
                            var sColumnVal = string.Empty;
                            if (sBodyFldsNamingIsDifferent == "YES")
                            {
                                // In this variant the extra csrt term is also scaled by the
                                // exchange rate.
                                strColumnVal = "+ CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))";
                            }
                            if (sGrossAcInclGSTEnabled == "NO" && sCrDrAcInclGSTEnabled == "NO")
                            {
                                sColumnVal = sGrossAcInclGSTEnabled;
                            }
                            if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "GSTRate", 0, ref strErrorMsg))
                            {
                                sbPurRetDebitNotes.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) > 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sCrDrAcInclGSTEnabled + "' = 'NO' OR '" + sCrDrAcInclGSTEnabled + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + strColumnVal + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as IGSTRate,",iYearID);
                                sbPurRetDebitNotes.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sGrossAcInclGSTEnabled + "' = 'NO' OR '" + sGrossAcInclGSTEnabled + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + strColumnVal + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as CGSTRate,",iYearID);
                                sbPurRetDebitNotes.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sGrossAcInclGSTEnabled + "' = 'NO' OR '" + sGrossAcInclGSTEnabled + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + strColumnVal + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as SGSTRate,",iYearID);
                                ECommerceSupplyCondition += ",tbody.GSTRate";
                            }
                            else
                            {
                                sbPurRetDebitNotes.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sCrDrAcInclGSTEnabled + "' = 'NO' OR '" + sCrDrAcInclGSTEnabled + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + strColumnVal + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as IGSTRate,",iYearID);
                                sbPurRetDebitNotes.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sGrossAcInclGSTEnabled + "' = 'NO' OR '" + sGrossAcInclGSTEnabled + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + strColumnVal + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CGSTRate,",iYearID);
                                sbPurRetDebitNotes.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sGrossAcInclGSTEnabled + "' = 'NO' OR '" + sGrossAcInclGSTEnabled + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + strColumnVal + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as SGSTRate,",iYearID);
                            }
                            sbPurRetDebitNotes.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sBodyFldsNamingIsDifferent + "' = 'NO' OR '" + sBodyFldsNamingIsDifferent + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + strColumnVal + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CessRate,",iYearID);
                            // InvValue is the summed booked amount. TaxableValue subtracts the
                            // scaled taxes under the same condition as in the FX variant.
                            sbPurRetDebitNotes.AppendFormat("ISNULL(CAST(SUM(ABS(tCore_Data_{0}.mAmount2)) as decimal(20, 2)), 0) InvValue, CAST(ISNULL((CASE WHEN (ISNULL(theader.InclusiveTax,0) = 1 AND '" + sColumnVal + "' = 'NO') THEN (CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)), 0) as decimal(20,5)) - (CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.crt, 0) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.srt, 0) as decimal(20,5))+ CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.irt, 0) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.csrt, 0) as decimal(20,5)))) ELSE (CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)), 0) as decimal(20,5)) " + strColumnVal1 + ") END),0) as decimal(20,2)) TaxableValue,",iYearID);
                            sbPurRetDebitNotes.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.crt, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.srt, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.irt, 0) as decimal(20, 2)) as IGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * SUM(ISNULL(tbody.csrt,0)) as decimal(20,2)) Cess ",iYearID);
                            ECommerceSupplyCondition += ",mCurrency.fExchangeRate";
                            ECommerceSupplyCondition += ",theader.InclusiveTax";
                        }
                    }
                    // The serial number and the four raw body taxes are grouped for every journal
                    // row, so each line keeps its own inner group.
                    ECommerceSupplyCondition = ECommerceSupplyCondition + string.Format(",tCore_Data_{0}.iSerialNo", iYearID);
                    ECommerceSupplyCondition = ECommerceSupplyCondition + ",ISNULL(tbody.irt, 0),ISNULL(tbody.crt, 0),ISNULL(tbody.srt, 0),ISNULL(tbody.csrt, 0)";
                }//else end of journal
                // Caller columns are appended with a trailing comma. Without them, a lone comma
                // separates the preceding Cess column from BusinessType.
                if (!String.IsNullOrEmpty(sColumns.Trim()))
                {
                    sbPurRetDebitNotes.AppendFormat(sColumns.Substring(0) + ",");
                }
                else if (iEnableCrDrBodyFldsQuery <= 0 || lstVTypes.Where(x => x.ID == iVoucherType).Count() > 0)
                {
                    sbPurRetDebitNotes.AppendFormat(",");
                }

                // BusinessTypes 0, 1 and 2 map to B2B, B2C and EXP, and anything else maps to IMP;
                // a missing account counts as 0, i.e. B2B. URType is B2B, B2CL or ''.
                sbPurRetDebitNotes.AppendFormat(" CASE WHEN(ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN(ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(bookac.BusinessTypes, 0) = 2) THEN 'EXP' ELSE 'IMP' END as BusinessType,CASE WHEN(ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN(ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2CL' ELSE '' END as URType ", iYearID);
                sbPurRetDebitNotes.AppendFormat(" ",iYearID);
                sbPurRetDebitNotes.AppendFormat(" FROM tCore_Header_{0}",iYearID);
                sbPurRetDebitNotes.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId",iYearID);
                sbPurRetDebitNotes.AppendFormat(" LEFT JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType",iYearID);
                // The voucher-type-specific header and body tables are named from both ids, e.g.
                // iVoucherType 5 in year 3 gives tCore_HeaderData5_3 and tCore_Data5_3. They are
                // left-joined, so their fields are NULL for lines without extra data.
                sbPurRetDebitNotes.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVoucherType, iYearID);
                sbPurRetDebitNotes.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", iVoucherType, iYearID);
                if (!string.IsNullOrEmpty(joinTable))
                {
                    sbPurRetDebitNotes.AppendFormat(joinTable ?? "");
                }
                // With sub-ledgers, the party comes from the sub-ledger tagged on the line in
                // column iTag50 instead of the line's book account. Either way it is aliased
                // bookac, so every later reference stays the same.
                if (bSubLedger)
                {
                    sbPurRetDebitNotes.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)",iYearID);
                    sbPurRetDebitNotes.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", iYearID, 50);
                }
                else
                {
                    sbPurRetDebitNotes.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iBookNo",iYearID);
                }
                // vAcct is the line's code account and is reported as SalesPurAccount.
                sbPurRetDebitNotes.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iCode",iYearID);
                if (iEnableCrDrBodyFldsQuery > 0 && !(lstVTypes.Where(x => x.ID == iVoucherType).Count() > 0))
                {
                }//end of reg journal vType
                else
                {
                    // This join must stay on the same header field as the PlaceofSupply columns
                    // above.
                    if (bValidateGSTIN)
                    {
                        sbPurRetDebitNotes.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.GSTINState");
                    }
                    else
                    {
                        sbPurRetDebitNotes.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.PlaceofSupply");
                    }
                }
                sbPurRetDebitNotes.AppendFormat(" LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = bookac.GSTStateName");
                // The product comes through the line's Indta row. Lines without one get NULL
                // product fields, which the iTreeId filter still lets through via ISNULL.
                sbPurRetDebitNotes.AppendFormat(" LEFT JOIN tCore_Indta_{0} ON tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId",iYearID);
                sbPurRetDebitNotes.AppendFormat(" LEFT JOIN vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{0}.iProduct",iYearID);
                // mCurrency is the line's FX row. When it is absent, the ISNULL defaults give an
                // exchange rate of 1, and the FX amounts are NULL.
                sbPurRetDebitNotes.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId",iYearID);
                // The ship-to table is named strAdd plus the year and joined through the tag
                // column numbered by iShipAddIsASeperateMaster, e.g. 7 gives iTag7. Its iTreeId
                // filter is added to sCondition here, before sCondition is emitted in the WHERE
                // clause.
                if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(strAdd))
                {
                    sbPurRetDebitNotes.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} shipAcctTag ON (shipAcctTag.iBodyId = tCore_Data_{0}.iBodyId)", iYearID);
                    sbPurRetDebitNotes.AppendFormat(" LEFT JOIN {1}_{0} shipAcct ON shipAcct.iMasterId = shipAcctTag.iTag{2}", iYearID, strAdd, iShipAddIsASeperateMaster);
                    sCondition += " AND ISNULL(shipAcct.iTreeId, 0) = 0 ";
                }
                // modified on 24-07-2021 for addl condition to fetch debit/credit notes of PR which is not adjusted
                sbPurRetDebitNotes.AppendFormat(" LEFT JOIN tCore_Refrn_{0} refrn ON refrn.iBodyId = tCore_Data_{0}.iBodyId ", iYearID);
                sbPurRetDebitNotes.AppendFormat(" " + "");
                sbPurRetDebitNotes.AppendFormat(" " + sTbljoin + " ");
                // Everything on or before the month end is taken for the single requested voucher
                // type; there is no lower date bound.
                sbPurRetDebitNotes.AppendFormat(" WHERE tCore_Header_{0}.iDate <= {1} AND tCore_Header_{0}.iVoucherType = {2}",iYearID,iMonthEndDate,iVoucherType);
                strErrorMsg = string.Empty;
                // When returns are not enabled, bits 4 to 7 of iGSTFlag, extracted as (flag &
                // 0xf0) / 16, must equal 0 or 6. For example, 0x65 gives 6 and passes, while 0x25
                // gives 2 and is dropped.
                if (!objBLPref.IsReturnsEnabled(iCompId, ref strErrorMsg))
                {
                    sbPurRetDebitNotes.AppendFormat(" AND (ISNULL((0xf0&tCore_Header_{0}.iGSTFlag)/16,0) in (0,6))", iYearID);
                }
                // Only authorised lines of the current, unsuspended version of a voucher are read.
                sbPurRetDebitNotes.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearID);
                // Lines with no reference row, or with a reference of type 2, pass; a reference of
                // any other type removes the line.
                sbPurRetDebitNotes.AppendFormat(" AND (refrn.iRefType IS NULL OR (ISNULL(refrn.iRefType,0) = 2))", iYearID);     // modified on 24-07-2021 for Refrn type
                // Lines whose TypeofPurchase is null or 0 to 2 are excluded, since ISNULL turns
                // null into 0.
                sbPurRetDebitNotes.AppendFormat(" AND (ISNULL(tbody.TypeofPurchase, 0) IN (3,4,5))", iYearID);
                // Only lines with iType 0 are read.
                sbPurRetDebitNotes.AppendFormat(" AND (tCore_Data_{0}.iType = 0)", iYearID);
                // Group nodes in the product and account masters are excluded by requiring iTreeId
                // 0; a missing master row counts as 0 and passes.
                sbPurRetDebitNotes.AppendFormat(" AND ISNULL(vmCore_Product.iTreeId, 0) = 0",iYearID);
                sbPurRetDebitNotes.AppendFormat(" AND ISNULL(bookac.iTreeId, 0) = 0", iYearID);
                sbPurRetDebitNotes.AppendFormat(" AND ISNULL(vAcct.iTreeId, 0) = 0", iYearID);
                // Caller filters are appended as they are after the fixed conditions, so they must
                // begin with AND or another joining keyword.
                sbPurRetDebitNotes.AppendFormat(" " + sCustFilterQry,iYearID);
                sbPurRetDebitNotes.AppendFormat(" " + sCondition,iYearID);
                // Fixed GROUP BY keys. The reference and the line amount are included, so each
                // line and each reference stays separate.
                sbPurRetDebitNotes.AppendFormat(" GROUP BY tCore_Header_{0}.iHeaderId,refrn.iRef,refrn.mAmount,tCore_Data_{0}.mAmount2,cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate ", iYearID);
                if (!string.IsNullOrEmpty(sColumnsGroupBy))
                {
                    // Caller group-by text gets a leading comma when it lacks one.
                    sbPurRetDebitNotes.AppendFormat(sColumnsGroupBy.Trim().StartsWith(",") ? sColumnsGroupBy : "," + sColumnsGroupBy);
                }
                // Appends every expression collected in ECommerceSupplyCondition, adding a leading
                // comma if it has none.
                sbPurRetDebitNotes.AppendFormat(ECommerceSupplyCondition.Trim().StartsWith(",") ? ECommerceSupplyCondition : "," + ECommerceSupplyCondition);
                // The party and GSTIN source columns are grouped to match the branch the SELECT
                // chose.
                if (bValidateGSTIN)
                {
                    sbPurRetDebitNotes.AppendFormat(",theader.VendorName,theader.GSTIN");
                }
                else
                {
                    if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(strAdd))
                    {
                        sbPurRetDebitNotes.AppendFormat(",bookac.sName,bookac.GSTIN,shipAcct.GSTIN,shipAcct.sName,shipAcct.sCode");
                    }
                    else
                    {
                        sbPurRetDebitNotes.AppendFormat(",bookac.sName,bookac.GSTIN");
                    }
                }
                // These are the remaining master fields used in the SELECT expressions. Adding a
                // non-aggregated column to the SELECT needs a matching entry here.
                sbPurRetDebitNotes.AppendFormat(",bookac.sCode,vAcct.sName,bookac.iAccountType,bookac.TypeofTaxpayers,vmCore_Product.sName,vmCore_Product.sCode,vmCore_Product.iProductType,vmCore_Product.ProductCategory,vmCore_Product.HSNSAC,vmCore_Product.iDefaultBaseUnitName,",iYearID);
                sbPurRetDebitNotes.AppendFormat(" bookac.BusinessTypes,bookac.GSTStateName,vAcctState.TIN", iYearID);
                if (iEnableCrDrBodyFldsQuery > 0 && !(lstVTypes.Where(x => x.ID == iVoucherType).Count() > 0))
                {
                }//end of reg journal vType
                else
                {
                    // Grouped header fields for the adjusted-invoice and place-of-supply columns,
                    // keyed on the same field as the vState join.
                    if (bValidateGSTIN)
                    {
                        sbPurRetDebitNotes.AppendFormat(",vState.TIN,theader.inum,theader.idt,theader.val,theader.GSTINState,theader.ReasonForIssuingNote");
                    }
                    else
                    {
                        sbPurRetDebitNotes.AppendFormat(",vState.TIN,theader.inum,theader.idt,theader.val,theader.PlaceofSupply,theader.ReasonForIssuingNote");
                    }
                }
                // Closes a and joins the adjusted voucher's definition by matching its
                // abbreviation against AdjInvVt. An unmatched abbreviation leaves the voucher name
                // and type NULL.
                sbPurRetDebitNotes.AppendFormat(" )a ");
                sbPurRetDebitNotes.AppendFormat(" LEFT JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.sAbbr = a.AdjInvVt",iYearID);
                // Closes x and aggregates it into u, one row per header and voucher identity.
                sbPurRetDebitNotes.AppendFormat(" )x GROUP BY iDate,iHeaderId,VName,VType,InvNo,InvDate");
                sbPurRetDebitNotes.AppendFormat(")u LEFT JOIN (");
                // y gives each header the largest id among its type-2 references. It uses the same
                // date, type and status filters as a, but with an inner join. Headers without such
                // a reference get no y row, so the outer PurRef falls back to 0 via ISNULL.
                sbPurRetDebitNotes.AppendFormat("select tCore_Header_{0}.iHeaderId,ISNULL(MAX(refrn.iRef),0) PurRetRef",iYearID);
                sbPurRetDebitNotes.AppendFormat(" FROM tCore_Header_{0}",iYearID);
                sbPurRetDebitNotes.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId",iYearID);
                sbPurRetDebitNotes.AppendFormat(" JOIN tCore_Refrn_{0} refrn ON refrn.iBodyId = tCore_Data_{0}.iBodyId",iYearID);
                sbPurRetDebitNotes.AppendFormat(" WHERE tCore_Header_{0}.iDate <= {1} AND tCore_Header_{0}.iVoucherType = {2}",iYearID,iMonthEndDate, iVoucherType);
                sbPurRetDebitNotes.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0",iYearID);
                sbPurRetDebitNotes.AppendFormat(" AND ISNULL(refrn.iRefType,0) = 2",iYearID);
                sbPurRetDebitNotes.AppendFormat(" GROUP BY tCore_Header_{0}.iHeaderId",iYearID);
                sbPurRetDebitNotes.AppendFormat(" )y on y.iHeaderId = u.iHeaderId",iYearID);

                // Runs the finished statement through objBLReg.GetData. A null DataSet is logged
                // with the collected message and returned as null with strError set.
                sqlCmd = sbPurRetDebitNotes.ToString();
                DataSet dsSales = objBLReg.GetData(sqlCmd, ref strErrorMsg, iCompId);
                if (dsSales != null)
                {
                    if (dsSales.Tables.Count > 0)
                    {
                        // Only the first table of the DataSet is returned.
                        dtSales = dsSales.Tables[0];
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR3B] Get3B180DaysPurRetDebitNotesPurchases - Query Error : " + strErrorMsg);
                    strError = strErrorMsg;
                    return null;
                }
                return dtSales;

                #endregion
            }
            catch (Exception ex)
            {
                // Any exception while building or running the query is logged and reported the
                // same way as a failed query: the message goes to strError and the result is null.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR3B] Get3B180DaysPurRetDebitNotesPurchases : " + ex.Message.ToString());
                strError = ex.Message;
                return null;
            }
        }
    }
}
