/*
 * Builds one nested SQL Server query for a single voucher type, runs it, and returns the first
 * result table. The query keeps authorised, current, unsuspended document lines whose
 * TypeofPurchase is 3, 4 or 5 and whose ITCEligible is 3 or 4, and with a month end given only
 * those more than 180 days old. It also attaches each document's bill reference, net reference
 * amount and matching payment-side references. Column mappings in lstVMD and several preference
 * and configuration checks decide which tax, rate, product and currency expressions go into the
 * SELECT. The same checks must decide the matching GROUP BY and JOIN text, so the branches for
 * SELECT, joins and GROUP BY have to be kept in step. It returns null on a query or runtime error,
 * with the message copied into strError.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web.UI.WebControls;
using System.Web.UI;
using FControls;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Focus.DatabaseFactory;
using Focus.Common.DataStructs;
using DradeVel.BL;

namespace DradeVel.BL
{
    public partial class BLGSTR3B
    {
		#region 3B Tags Rule 37 Reversal to Reclaimed Credit Notes
        /// <summary>
        /// Function to get to 3B Tags Rule 37 Reversal to Reclaimed Credit Notes
        /// </summary>
        /// <param name="iCompId">param is the name of the iCompId-DataType int</param>
        /// <param name="iVoucherType">param is the name of the iVoucherType-DataType int</param>
        /// <param name="objPref">param is the name of the objPref-DataType GSTPreferences</param>
        /// <param name="lstVMD">param is the name of the lstVMD-DataType List<GSTFieldsMapping></param>
        /// <param name="bSubLedger">param is the name of the bSubLedger-DataType bool</param>
        /// <param name="sBType">param is the name of the sBType-DataType string</param>
        /// <param name="sSelectedMonthSEDate">param is the name of the sSelectedMonthSEDate-DataType string</param>
        /// <param name="iMonthEndDate">param is the name of the iMonthEndDate-DataType long</param>
        /// <param name="iMonthStartDate">param is the name of the iMonthStartDate-DataType long</param>
        /// <param name="sTbljoin">param is the name of the sTbljoin-DataType string</param>
        /// <param name="strError">param is the name of the strError-DataType string</param>
        /// <param name="iSec">param is the name of the iSec-DataType int</param>
        /// <returns>return name is DataTable</returns>
        public DataTable Get3BRule37ReversalToReclaimedCreditNotes(int iCompId, bool bSubLedger, GSTPreferences objPref, int iVoucherType, string sBType, List<GSTFieldsMapping> lstVMD, string sSEDate, string sSelectedMonthSEDate, int iTag, int CurSelId, string sCustFilterQry, string sCondition, int iSec, string sTbljoin, string sColumns, string sColumnsGroupBy, int iEnableCrDrBodyFldsQuery, long iMonthEndDate, long iMonthStartDate, ref string strError, bool bValidateGSTIN = false, bool bReturnsOnline = false)
        {
            // Receives error text from every helper call below, and each call can overwrite it. It
            // reaches the caller through strError only when GetData returns no dataset, so errors
            // from the earlier lookups are not reported on their own.
            string sError = string.Empty;
            // Returned as is when the dataset comes back with no tables, so callers can get an
            // empty table as well as null.
            DataTable dtable = new DataTable();
            try
            {
                // The five name strings hold "table+year.column" references built from lstVMD; an
                // empty string means the field is not mapped and the matching SQL branch falls
                // back to zeros.
                string sQry = string.Empty;
                string sCGSTName = string.Empty;
                string sSGSTName = string.Empty;
                string sIGSTName = string.Empty;
                string sCessName = string.Empty;
                string sColGroupBy = string.Empty;
                // sJoin collects every non-aggregated SELECT expression that must also go into the
                // GROUP BY, and sRefJoin holds extra JOIN text used only on the item-level path.
                string sJoin = string.Empty;
                string sRefJoin = string.Empty;

                // Defaults for the three voucher configuration flags.
                // GetBodyFieldsPostAccountsValue overwrites them on the non-item path, and they
                // are then spliced into the SQL as quoted literals such as 'NO'.
                string sDataisnotInclusive = "NO";
                string sDataisnotInclusiveWithCess = "NO";
                string sCessSameRow = "NO";
                // Set to true only when the matching mapping has iHBSFM 4; the query text below
                // does not read them.
                bool bRoundOffMatch = false;
                bool bExpMatch = false;
                bool bDiscMatch = false;
                bool bCessNonAdvMatch = false;
                bool bStateCessMatch = false;
                bool bStateCessNonAdvMatch = false;

                // Hold column references for the round-off, other-charge, discount and cess
                // mappings, filled only when the mapping's iHBSFM is 3 or 4. Of these, only the
                // three cess references are used in the SQL below.
                string sRoundQuery = string.Empty;
                string sExpQuery = string.Empty;
                string sDiscQuery = string.Empty;
                string sCessNonAdvQuery = string.Empty;
                string sStateCessQuery = string.Empty;
                string sStateCessNonAdvQuery = string.Empty;

                // Every per-year table name is suffixed with this value; for example, with iYearId
                // 3 the header table becomes tCore_Header_3 and a mapped column becomes
                // "sTableName3.sColumn".
                int iYearId = GetiYearID.iYearID;

                // Holds the entire statement: innermost line-level subquery x, per-header net
                // amount y, grouped result u, reference fallback v, outer set z, and the
                // payment-side join t.
                StringBuilder sb = new StringBuilder();

                // Voucher types whose base type is in the given list. Membership of iVoucherType
                // in this list decides the item-level path everywhere below, so it is tested again
                // at each branch rather than cached.
                List<IdNamePair> lstIDName = objBLGen.GetVTypesByBaseVType("1792,6400,2048", ref sError, 0);

                // When the voucher type is not in the list, no mapping is resolved and every name
                // string stays empty; the non-item path below then reads tax straight from the
                // tbody columns instead.
                if (lstIDName.Where(x => x.ID == iVoucherType).Count() > 0)
                {
                    // Trims names in the caller's list objects in place, so later exact string
                    // comparisons work even when the stored names carry padding.
                    lstVMD.ForEach(x => x.sParameterName = x.sParameterName.Trim());

                    // Each list keeps every mapping with that parameter name, but only the first
                    // entry of each is used below; later duplicates are ignored.
                    var listCRT = lstVMD.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt").ToList();
                    var listIRT = lstVMD.Where(x => x.sParameterName == "irt").ToList();
                    var listCSRT = lstVMD.Where(x => x.sParameterName == "csrt").ToList();
                    var listTXVal = lstVMD.Where(x => x.sParameterName == "txval").ToList();
                    var listRoundOff = lstVMD.Where(x => x.sParameterName == "roundoff").ToList();
                    var listExp = lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList();//Other Charges
                    var listDiscount = lstVMD.Where(x => x.sParameterName == "Discount").ToList();
                    var listCessNonAdv = lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList();
                    var listStateCess = lstVMD.Where(x => x.sParameterName == "StateCes").ToList();
                    var listStateCessNonAdv = lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList();

                    if (listCRT.Count > 0)
                    {
                        // Splits the combined crt/srt list into central and state mappings; if
                        // either is absent or has an empty column, that name stays empty.
                        var listCGST = listCRT.Where(x => x.sParameterName == "crt").ToList();
                        var listSGST = listCRT.Where(x => x.sParameterName == "srt").ToList();
                        // Worked example: sTableName "tbl_", iYearId 3 and sColumn "CGSTInput"
                        // give "tbl_3.CGSTInput". Later code derives the amount column by
                        // replacing "Input" with "Val", which gives "tbl_3.CGSTVal".
                        if (listCGST.Count > 0 && !string.IsNullOrEmpty(listCGST[0].sColumn))
                            sCGSTName = listCGST[0].sTableName + iYearId.ToString() +
                                   "." + listCGST[0].sColumn;
                        if (listSGST.Count > 0 && !string.IsNullOrEmpty(listSGST[0].sColumn))
                            sSGSTName = listSGST[0].sTableName + iYearId.ToString() +
                                   "." + listSGST[0].sColumn;
                    }
                    // The integrated tax mapping resolves the same way. Its presence or absence
                    // picks among the four tax layouts in the SELECT below.
                    if (listIRT.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(listIRT[0].sColumn))
                            sIGSTName = listIRT[0].sTableName + iYearId.ToString() +
                                   "." + listIRT[0].sColumn;
                    }
                    // The cess rate column. Its "Val" counterpart is added into the combined Cess
                    // amount further down.
                    if (listCSRT.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(listCSRT[0].sColumn))
                            sCessName = listCSRT[0].sTableName + iYearId.ToString() +
                                   "." + listCSRT[0].sColumn;
                    }
                    // The txval mapping goes into sColGroupBy. It is used as the taxable value
                    // column in TaxableValue and InvValue, and when it is empty the taxable value
                    // is derived from rate and tax instead.
                    if (listTXVal.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(listTXVal[0].sColumn))
                            sColGroupBy = listTXVal[0].sTableName + iYearId.ToString() +
                                   "." + listTXVal[0].sColumn;
                    }
                    if (listRoundOff.Count > 0)
                    {
                        // Only iHBSFM 3 or 4 takes the column; any other value leaves sRoundQuery
                        // empty. Value 4 also raises the match flag.
                        if (listRoundOff[0].iHBSFM == 3 || listRoundOff[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(listRoundOff[0].sColumn))
                                sRoundQuery = listRoundOff[0].sTableName + iYearId.ToString() +
                                       "." + listRoundOff[0].sColumn;
                            if (listRoundOff[0].iHBSFM == 4)
                            {
                                bRoundOffMatch = true;
                            }
                        }
                    }
                    // Same pattern as round-off: the other-charges column is taken only for iHBSFM
                    // 3 or 4.
                    if (listExp.Count > 0)
                    {
                        if (listExp[0].iHBSFM == 3 || listExp[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(listExp[0].sColumn))
                                sExpQuery = listExp[0].sTableName + iYearId.ToString() +
                                       "." + listExp[0].sColumn;
                            if (listExp[0].iHBSFM == 4)
                            {
                                bExpMatch = true;
                            }
                        }
                    }
                    // Same pattern for the discount mapping.
                    if (listDiscount.Count > 0)
                    {
                        if (listDiscount[0].iHBSFM == 3 || listDiscount[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(listDiscount[0].sColumn))
                                sDiscQuery = listDiscount[0].sTableName + iYearId.ToString() +
                                       "." + listDiscount[0].sColumn;
                            if (listDiscount[0].iHBSFM == 4)
                            {
                                bDiscMatch = true;
                            }
                        }
                    }
                    // The non-ad-valorem cess column resolved here contributes only an amount to
                    // the combined Cess column, not a rate.
                    if (listCessNonAdv.Count > 0)
                    {
                        if (listCessNonAdv[0].iHBSFM == 3 || listCessNonAdv[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(listCessNonAdv[0].sColumn))
                                sCessNonAdvQuery = listCessNonAdv[0].sTableName + iYearId.ToString() +
                                       "." + listCessNonAdv[0].sColumn;
                            if (listCessNonAdv[0].iHBSFM == 4)
                            {
                                bCessNonAdvMatch = true;
                            }
                        }
                    }
                    // The state cess column adds both its raw and "Val" forms to the GROUP BY, but
                    // only the "Val" amount goes into Cess.
                    if (listStateCess.Count > 0)
                    {
                        if (listStateCess[0].iHBSFM == 3 || listStateCess[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(listStateCess[0].sColumn))
                                sStateCessQuery = listStateCess[0].sTableName + iYearId.ToString() +
                                       "." + listStateCess[0].sColumn;
                            if (listStateCess[0].iHBSFM == 4)
                            {
                                bStateCessMatch = true;
                            }
                        }
                    }
                    // The state non-ad-valorem cess contributes its "Val" amount to Cess, like the
                    // other cess mappings.
                    if (listStateCessNonAdv.Count > 0)
                    {
                        if (listStateCessNonAdv[0].iHBSFM == 3 || listStateCessNonAdv[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(listStateCessNonAdv[0].sColumn))
                                sStateCessNonAdvQuery = listStateCessNonAdv[0].sTableName + iYearId.ToString() +
                                       "." + listStateCessNonAdv[0].sColumn;
                            if (listStateCessNonAdv[0].iHBSFM == 4)
                            {
                                bStateCessNonAdvMatch = true;
                            }
                        }
                    }
                }

                // The outer layer over z. It fills nulls with zero for amounts and PurRef, adds a
                // fixed 'CN-Purchase' BusinessType, and takes iPmtDate and PurPmtAdjAmount from
                // the payment-side join t, which is 0 when nothing matched.
                sb.AppendFormat(" SELECT 'CN-Purchase' BusinessType,VName,VType,InvNo,InvDate,iDate,z.iHeaderId,ISNULL(PurRef, 0) PurRef,z.iNoPaymentDays,z.iPrevMonthNoPaymentDays,");
                sb.AppendFormat(" ISNULL(z.CGSTAmount, 0) CGSTAmount,ISNULL(z.SGSTAmount, 0) SGSTAmount,ISNULL(z.IGSTAmount, 0) IGSTAmount,");
                sb.AppendFormat(" ISNULL(z.Cess, 0) Cess, ISNULL(z.TaxableValue, 0) TaxableValue,ISNULL(z.PurNewRefAmount, 0) PurNewRefAmount,z.PurNetAmount,");
                sb.AppendFormat(" ISNULL(z.PmtAdjRefAmount, 0) PmtAdjRefAmount,ISNULL(PurPmtAdjAmount, 0) PurPmtAdjAmount,ISNULL(iPmtDate, 0) iPmtDate,ITCEligible,FiledDate,PlaceofSupply ");
                sb.AppendFormat(" FROM (");
                // PurRef fallback: when u's summed reference is 0 or null, the reference from v is
                // used. For example, u.PurRef 0 and v.PurRetRef 77 give 77. v is not grouped, so a
                // header with several reference rows in v yields one row here per v row.
                sb.AppendFormat(" SELECT iDate,VName,VType,InvNo,InvDate,u.iHeaderId,CASE WHEN (ISNULL(u.PurRef, 0) = 0) THEN ISNULL(v.PurRetRef, 0) ELSE ISNULL(u.PurRef, 0) END PurRef,");
                sb.AppendFormat(" iNoPaymentDays,iPrevMonthNoPaymentDays,CGSTAmount,SGSTAmount,IGSTAmount,Cess,TaxableValue,PurNewRefAmount,PurNetAmount,PmtAdjRefAmount,");
                sb.AppendFormat(" ITCEligible,FiledDate,PlaceofSupply");
                sb.AppendFormat(" FROM (");
                // Groups the line rows of x per header and carries PurNetAmount from y. Every
                // column listed here must also appear in the GROUP BY at the end of the u level.
                sb.Append(" SELECT iDate,VName,VType,InvNo,InvDate,x.iHeaderId,ISNULL(SUM(x.PurRef), 0) PurRef,x.iNoPaymentDays,x.iPrevMonthNoPaymentDays,");
                sb.Append(" ISNULL(SUM(x.CGST), 0) CGSTAmount,ISNULL(SUM(x.SGST), 0) SGSTAmount,ISNULL(SUM(x.IGST), 0) IGSTAmount,ISNULL(SUM(x.Cess), 0) Cess,");
                // PmtAdjRefAmount is the sum of absolute reference amounts minus y's signed net
                // reference total. For example, references of -1000 and +400 give a
                // PurNewRefAmount of 1400, a PurNetAmount of -600 and a PmtAdjRefAmount of 2000.
                sb.Append(" ISNULL(SUM(x.TaxableValue), 0) TaxableValue,ISNULL(SUM(x.PurRefAmount), 0) PurNewRefAmount,y.PurNetAmount,ISNULL(SUM(x.PurRefAmount), 0) - ISNULL(y.PurNetAmount, 0) PmtAdjRefAmount,ITCEligible,FiledDate,PlaceofSupply");
                sb.Append(" FROM (");   
                // Start of the innermost line-level SELECT. The reference amount is taken as an
                // absolute value, and the date is formatted by fGST_GetDateMonth for display while
                // the raw iDate is kept for the day arithmetic.
                sb.AppendFormat(" select  tCore_Header_{0}.iDate,tCore_Header_{0}.iHeaderId,refrn.iRef PurRef,ISNULL(ABS(refrn.mAmount), 0) PurRefAmount,cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo,dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) InvDate,", iYearId);

                // With bValidateGSTIN, the party name and GSTIN come from the voucher header
                // fields; otherwise they come from the party master. ValidGSTIN is then simply
                // whether a GSTIN is present. The GROUP BY near the end switches on the same flag.
                if (bValidateGSTIN)
                {
                    sb.AppendFormat("1 ValidateGSTIN,theader.VendorName CustomerVendor,bookac.sCode CustomerVendorCode,vAcct.sName SalesPurAccount,ISNULL(theader.GSTIN,'') GSTIN,CASE WHEN (ISNULL(theader.GSTIN, '') <> '') THEN 1 ELSE 0 END as ValidGSTIN,", iYearId);
                }
                else
                {
                    // These two empty shipping columns are produced only on this path, so the
                    // column set differs with bValidateGSTIN.
                    sb.Append("'' ShippingTagName,'' ShippingTagCode,");
                    // ValidGSTIN rule: BusinessTypes 0, or 2 with TypeofTaxpayers 8 or 14, is
                    // valid when a GSTIN is present. BusinessTypes 1, 2 or 3 is valid when the
                    // GSTIN is empty. The first WHEN wins, so type 2 with taxpayer type 8 or 14
                    // uses the present-GSTIN test. Any other type gives ''.
                    sb.AppendFormat("0 ValidateGSTIN,bookac.sName CustomerVendor,bookac.sCode CustomerVendorCode,vAcct.sName SalesPurAccount,ISNULL(bookac.GSTIN,'') GSTIN,CASE WHEN((ISNULL(bookac.BusinessTypes, 0) = 0) OR(ISNULL(bookac.BusinessTypes, 0) = 2 AND (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) WHEN (ISNULL(bookac.BusinessTypes, 0) = 1 OR ISNULL(bookac.BusinessTypes, 0) = 2 OR ISNULL(bookac.BusinessTypes, 0) = 3) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') = '') THEN 1 ELSE 0 END) ELSE '' END as ValidGSTIN,", iYearId);
                }

                // Days from the document date to the month end and to the month start. For
                // example, 10 Jan to 31 Jul in a non-leap year is 202 days. The same month-end
                // difference drives the more-than-180-day filter in the WHERE clause.
                if (iMonthEndDate > 0)
                {
                    sb.AppendFormat("DATEDIFF(DAY, dbo.IntToDate(tCore_Header_{0}.iDate), dbo.IntToDate({1})) iNoPaymentDays,", iYearId, iMonthEndDate);
                    sb.AppendFormat("DATEDIFF(DAY, dbo.IntToDate(tCore_Header_{0}.iDate), dbo.IntToDate({1})) iPrevMonthNoPaymentDays,", iYearId, iMonthStartDate);
                }
                else
                {
                    // With no month end given, both day counts are 0 and the 180-day filter is not
                    // added, so documents of any age inside sSEDate are kept.
                    sb.AppendFormat("0 iNoPaymentDays,0 iPrevMonthNoPaymentDays,");
                }

                // The raw taxpayer type is selected and also listed in the GROUP BY as
                // bookac.TypeofTaxpayers.
                sb.AppendFormat(" ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers ,");

                // Checked once here and used twice: to select the header ITCEligible column, and
                // to build the ITCEligible filter in the WHERE clause.
                bool bITCEligibleFld = objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "ITCEligible", 1, ref sError);
                // Only the 'CN-Purchase' business type reads theader.ITCEligible. The column is
                // appended to the local sColumnsGroupBy, and the caller's string is untouched
                // because the parameter is not passed by ref.
                if (sBType == "CN-Purchase")
                {
                    if (bITCEligibleFld)
                    {
                        sb.AppendFormat("ISNULL(theader.ITCEligible, 0) ITCEligible,");
                        sColumnsGroupBy += ",theader.ITCEligible ";
                    }
                    else
                    {
                        sb.AppendFormat("0 ITCEligible,");
                    }
                }
                else
                {
                    sb.AppendFormat("0 ITCEligible,");
                }

                // The same condition guards the adjusted-invoice columns here, the separating
                // comma, the vState join and the trailing GROUP BY columns. All four must change
                // together, or the SELECT, JOIN and GROUP BY stop matching.
                if (iEnableCrDrBodyFldsQuery <= 0 || lstIDName.Where(x => x.ID == iVoucherType).Count() > 0)
                {
                    // theader.inum is split at the first colon. "PINV:123" has CHARINDEX 5, so
                    // SUBSTRING(inum,0,5) gives "PINV" and the rest gives "123". With no colon,
                    // AdjInvVt is '' and AdjInvNo is the whole value.
                    sb.AppendFormat("CASE WHEN (ISNULL(theader.inum, '') <> '') THEN (SUBSTRING(theader.inum,0,CHARINDEX(':',theader.inum))) ELSE '' END as AdjInvVt,", iYearId);
                    sb.AppendFormat("CASE WHEN (ISNULL(theader.inum, '') <> '') THEN (SUBSTRING(theader.inum,CHARINDEX(':',theader.inum) + 1,LEN(theader.inum))) ELSE '' END as AdjInvNo,1 ValidAdjInvNo,", iYearId);
                    // PreGST is 'Y' when theader.idt is below the fixed integer threshold in the
                    // expression. AdjInvValue is the absolute header value rounded to two
                    // decimals.
                    sb.AppendFormat("dbo.fGST_GetDateMonth(theader.idt) AdjInvDate,CAST(ISNULL(ABS(theader.val),0) as decimal(20,2)) AdjInvValue,CASE WHEN (theader.idt < 132187905) THEN 'Y' ELSE 'N' END as PreGST,");
                    // A null reason is treated as 0 and so reads 'Sales Return'. Codes 1 to 5 map
                    // to the listed texts, and any other code gives 'Others'.
                    sb.AppendFormat("CASE WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 0) THEN 'Sales Return' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 1) THEN 'Post sale discount' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 2) THEN 'Deficiency in service' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 3) THEN 'Correction in invoice' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 4) THEN 'Change in POS' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 5) THEN 'Finalization of Provisional assessment' ELSE 'Others' END as ReasonIssueNote,");

                    if (bValidateGSTIN)
                    {
                        // With bValidateGSTIN, place of supply is judged from theader.GSTINState;
                        // otherwise it comes from theader.PlaceofSupply. The vState join below
                        // uses the same field, so these two branches must stay paired.
                        sb.AppendFormat("CASE WHEN (ISNULL(theader.GSTINState,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply,CASE WHEN (vState.TIN IS NULL OR  vState.TIN = '') THEN 0 ELSE vState.TIN END as iPlaceofSupply,CASE WHEN ((ISNULL(theader.GSTINState, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply,");
                    }
                    else
                    {
                        sb.AppendFormat("CASE WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply,CASE WHEN (vState.TIN IS NULL OR  vState.TIN = '') THEN 0 ELSE vState.TIN END as iPlaceofSupply,CASE WHEN ((ISNULL(theader.PlaceofSupply, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply,");
                    }
                }
                // The party's own state, derived from the master's GSTStateName through
                // vAcctState. An empty TIN gives 0 for the numeric column.
                sb.AppendFormat("CASE WHEN (ISNULL(bookac.GSTStateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS CVState, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as CViState,", iYearId);
                // The voucher type is masked with 0xff00 to get its base type. For example, 4097 &
                // 0xff00 = 4096, which this CASE labels 'Credit Note'. Types outside the three
                // listed bases give ''.
                sb.AppendFormat("CASE WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (3840)) THEN 'Debit Note' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4096)) THEN 'Credit Note' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4864)) THEN 'Refund Voucher' ELSE '' END as NatureofDocument,", iYearId);
                // The first WHEN wins, so base types 1792, 6400 and 2048, which appear in both
                // lists, always get 'D' and never 'C'.
                sb.AppendFormat("CASE WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (3840,1792,6400,2048)) THEN 'D' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4096,1792,6400,2048)) THEN 'C' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4864)) THEN 'R' ELSE '' END as DocType,", iYearId);
                // An aggregate over the grouped line. It is 1 when the summed absolute line amount
                // is above zero, and 0 otherwise.
                sb.AppendFormat("CASE WHEN(ISNULL(CAST(SUM(ABS(tCore_Data_{0}.mAmount2)) as decimal(20, 2)), 0) > 0) THEN 1 ELSE 0 END as ValidInvValue,", iYearId);

                // Item-level path, for voucher types in lstIDName. Product details come from
                // vmCore_Product, and tax rates and amounts come from the mapped columns resolved
                // earlier.
                if (lstIDName.Where(x => x.ID == iVoucherType).Count() > 0)
                {
                    sb.AppendFormat("0 InclusiveTax,ISNULL(vmCore_Product.sName, '') Product,ISNULL(vmCore_Product.sCode, '') ProductCode,");
                    // When HSN-based item type is enabled, an HSN/SAC starting with "99"
                    // (CHARINDEX returns 1) counts as Service. Otherwise the product's
                    // iProductType flag decides, with 1 meaning Service.
                    if (objBLGen.IsItemtypeHSNcodeEnabled(iCompId))
                    {
                        sb.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(vmCore_Product.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                    }
                    else
                    {
                        sb.AppendFormat(" CASE WHEN (vmCore_Product.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                    }
                    // A null or 0 category reads 'Normal', values 1 to 5 map to the listed labels,
                    // and anything else gives ''.
                    sb.AppendFormat("CASE WHEN (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0)) THEN 'Normal' WHEN (vmCore_Product.ProductCategory = 1) THEN 'Capital Goods' WHEN (vmCore_Product.ProductCategory = 2) THEN 'Exempted' WHEN(vmCore_Product.ProductCategory = 3) THEN 'Non-GST' WHEN(vmCore_Product.ProductCategory = 4) THEN 'Reverse Charge' WHEN (vmCore_Product.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,");
                    // The e-commerce column is real only for sales credit or debit notes with the
                    // preference on, and only then is EComProduct added to the GROUP BY.
                    if (objPref.bEnableSectionNineFive && (sBType == "CN-Sales" || sBType == "DN-Sales"))
                    {
                        sb.Append("CASE WHEN (ISNULL(vmCore_Product.EComProduct, 0) = 1) THEN 'Sec 9(5) notified' ELSE 'NA' END as EComProduct,");
                        sJoin += ",vmCore_Product.EComProduct";
                    }
                    else
                    {
                        sb.Append("'NA' EComProduct,");
                    }
                    sb.AppendFormat(" ISNULL(vmCore_Product.HSNSAC, '') HSN,ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) Units,");
                    
                    // Purchase notes label tbody.TypeofPurchase and group by it. A null value
                    // gives '', 0 to 5 map to the listed labels, and other values fall to the
                    // Section 17(5) label.
                    if (sBType == "CN-Purchase" || sBType == "DN-Purchase")
                    {
                        sb.AppendFormat("CASE WHEN (tbody.TypeofPurchase IS NULL) THEN '' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ");
                        sJoin += ",tbody.TypeofPurchase";
                    }
                    else
                    {
                        sb.AppendFormat("'' TypeofPurchase,");
                    }
                    // When this preference is on, amounts are used as stored. The else branch
                    // applies the same formulas with every tax and taxable amount multiplied by
                    // ISNULL(mCurrency.fExchangeRate, 1).
                    if (objPref.bReportTransCurrency)
                    {
                        // Layout when IGST is mapped together with CGST or SGST. All six rate and
                        // amount columns come from the mapped columns and their "Val"
                        // counterparts.
                        if ((!string.IsNullOrEmpty(sCGSTName) || !string.IsNullOrEmpty(sSGSTName)) && !string.IsNullOrEmpty(sIGSTName))
                        {
                            // The CGST and SGST rates are cast to decimal(10,3), while IGSTRate is
                            // cast to decimal(20,2), so fractional IGST rates are rounded to two
                            // places.
                            sb.AppendFormat("CAST(ISNULL(" + sIGSTName + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(" + sIGSTName.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + sCGSTName + ",0) as decimal(10,3)) CGSTRate,CAST(ISNULL(" + sCGSTName.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sSGSTName + ",0) as decimal(10,3)) SGSTRate,CAST(ISNULL(" + sSGSTName.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,");
                            // Without a txval mapping, TaxableValue is rebuilt as 100 divided by
                            // the summed rate, times the summed tax. For example, rate 18 and tax
                            // 180 give 100/18*180 = 1000. NULLIF turns a zero sum into NULL, and
                            // ISNULL then gives 0 instead of a division error.
                            if (String.IsNullOrEmpty(sColGroupBy))
                            {
                                // If Taxable Values Is Not Present, Calculate From Tax, Item GST Rate And Tax Amt
                                sb.AppendFormat("CASE WHEN (ISNULL(" + sIGSTName + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTName + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGSTName.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTName + ") as decimal(20, 2)) + cast(SUM(" + sSGSTName + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGSTName.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTName.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,");
                                // InvValue is tax plus the derived taxable value. For example, 180
                                // plus 1000 gives 1180. When all three rates are zero, the
                                // absolute line amount mAmount2 is used instead.
                                sb.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTName + ",0) + ISNULL(" + sCGSTName + ",0) + ISNULL(" + sSGSTName + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sIGSTName + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTName.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTName + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGSTName.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTName.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTName.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTName + ") as decimal(20, 2)) + cast(SUM(" + sSGSTName + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGSTName.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTName.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                            }
                            else
                            {
                                // With a txval column, InvValue is the tax plus that column's
                                // "Val" amount; for example, tax 90 and taxable 500 give 590. The
                                // zero-rate fallback to mAmount2 still applies.
                                sb.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTName + ",0) + ISNULL(" + sCGSTName + ",0) + ISNULL(" + sSGSTName + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sIGSTName + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTName.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sColGroupBy.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTName.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTName.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sColGroupBy.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iYearId);
                            }
                            // Every row-level expression used above is repeated in the GROUP BY.
                            // The SELECT mixes SUM aggregates with these raw columns, and the
                            // statement fails if any of them is missing.
                            sJoin = sJoin + ",ISNULL(" + sIGSTName + ",0),ISNULL(" + sCGSTName + ",0),ISNULL(" + sSGSTName + ",0),ISNULL(" + sIGSTName.Replace("Input", "Val") + ",0),ISNULL(" + sCGSTName.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTName.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sIGSTName))
                        {
                            // IGST-only layout. The CGST and SGST columns are constant zeros, so
                            // nothing for them is added to the GROUP BY.
                            sb.AppendFormat("CAST(ISNULL(" + sIGSTName + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(" + sIGSTName.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,");
                            if (String.IsNullOrEmpty(sColGroupBy))
                            {
                                // If Taxable Values Is Not Present, Calculate From Tax, Item GST Rate And Tax Amt
                                sb.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTName + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGSTName.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,");
                                // Same derivation with IGST alone; for example, rate 12 and tax 60
                                // give taxable 500 and InvValue 560.
                                sb.AppendFormat("CASE WHEN (ISNULL(" + sIGSTName + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTName.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTName + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGSTName.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYearId);
                            }
                            else
                            {
                                sb.AppendFormat("CASE WHEN (ISNULL(" + sIGSTName + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTName.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sColGroupBy.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ,0)) END as InvValue,", iYearId);
                            }
                            // Only the IGST rate and amount expressions need grouping in this
                            // layout.
                            sJoin = sJoin + ",ISNULL(" + sIGSTName + ",0),ISNULL(" + sIGSTName.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sCGSTName) && !string.IsNullOrEmpty(sSGSTName))
                        {
                            // Layout with both CGST and SGST mapped and no IGST. The combined rate
                            // and tax drive the derivation below.
                            sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(" + sCGSTName + ",0) as decimal(20,2)) CGSTRate,CAST(ISNULL(" + sCGSTName.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sSGSTName + ",0) as decimal(20,2)) SGSTRate,CAST(ISNULL(" + sSGSTName.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,");
                            if (String.IsNullOrEmpty(sColGroupBy))
                            {
                                // If Taxable Values Is Not Present, Calculate From Tax, Item GST Rate And Tax Amt
                                sb.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTName + ") as decimal(20, 2)) + cast(SUM(" + sSGSTName + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGSTName.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTName.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,");
                                // The divisor adds the CGST and SGST rates. For example, 9 plus 9
                                // with taxes 90 plus 90 give 100/18*180 = 1000 taxable and 1180
                                // InvValue.
                                sb.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTName + ",0) + ISNULL(" + sSGSTName + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTName.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTName.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTName + ") as decimal(20, 2)) + cast(SUM(" + sSGSTName + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGSTName.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTName.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iYearId);
                            }
                            else
                            {
                                sb.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTName + ",0) + ISNULL(" + sSGSTName + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTName.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTName.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sColGroupBy.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                            }
                            sJoin = sJoin + ",ISNULL(" + sCGSTName + ",0),ISNULL(" + sSGSTName + ",0),ISNULL(" + sCGSTName.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTName.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            // No usable tax mapping, so all six columns are zero. No InvValue is
                            // produced in this case.
                            sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,");
                        }

                        // When txval is mapped, TaxableValue is emitted here, since the branches
                        // above produced only InvValue. When IGST, or both CGST and SGST, are
                        // mapped without txval, the derived TaxableValue above stands. When
                        // nothing is mapped, zero is emitted.
                        if (!string.IsNullOrEmpty(sColGroupBy))
                        {
                            sb.AppendFormat("CAST(ISNULL(" + sColGroupBy.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,");
                            sJoin = sJoin + ",ISNULL(" + sColGroupBy.Replace("Input", "Val") + ",0)";
                        }
                        else if (String.IsNullOrEmpty(sCGSTName) && String.IsNullOrEmpty(sSGSTName) && String.IsNullOrEmpty(sIGSTName) && String.IsNullOrEmpty(sColGroupBy))
                        {
                            sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ");
                        }
                        //For Tax Rate & Tax Amount , Taxable Value & Inv. Value of 'Item based on GST Flag'
                        List<string> lstStr = new List<string>();

                        // Only the main cess mapping supplies CessRate. Its amount is the first
                        // term of the sum.
                        if (!string.IsNullOrEmpty(sCessName))
                        {
                            lstStr.Add("CAST(ISNULL(" + sCessName.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sb.Append("CAST(ISNULL(" + sCessName + ",0) as decimal(20,2)) CessRate,");
                            sJoin = sJoin + ",ISNULL(" + sCessName + ",0),ISNULL(" + sCessName.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sb.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                        }

                        // The non-ad-valorem cess adds only an amount term; no rate column is
                        // produced for it.
                        if (!string.IsNullOrEmpty(sCessNonAdvQuery))
                        {
                            lstStr.Add("CAST(ISNULL(" + sCessNonAdvQuery.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sJoin = sJoin + ",ISNULL(" + sCessNonAdvQuery.Replace("Input", "Val") + ",0)";
                        }

                        if (!string.IsNullOrEmpty(sStateCessQuery))
                        {
                            lstStr.Add("CAST(ISNULL(" + sStateCessQuery.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sJoin = sJoin + ",ISNULL(" + sStateCessQuery + ",0),ISNULL(" + sStateCessQuery.Replace("Input", "Val") + ",0)";
                        }
                        if (!string.IsNullOrEmpty(sStateCessNonAdvQuery))
                        {
                            lstStr.Add("CAST(ISNULL(" + sStateCessNonAdvQuery.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sJoin = sJoin + ",ISNULL(" + sStateCessNonAdvQuery.Replace("Input", "Val") + ",0)";
                        }

                        // For example, cess 10 and state cess 5 give "(10 + 5) Cess" = 15. With no
                        // cess mapping, Cess is a constant zero. No comma follows Cess; the
                        // separator is added after this block.
                        if (lstStr.Count > 0)
                        {
                            var strCess = "(" + string.Join(" + ", lstStr) + ")";
                            sb.AppendFormat("{0} Cess ", strCess);
                        }
                        else
                        {
                            sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess ");
                        }
                        // The exchange rate is added to the GROUP BY on both currency paths, even
                        // though this path does not multiply by it.
                        sJoin += ",mCurrency.fExchangeRate";
                    }
                    else
                    {
                        // The same four layouts as above, with every amount multiplied by
                        // ISNULL(fExchangeRate, 1), which gives 1 when no FX row exists. For
                        // example, a stored tax of 90 at rate 2 reports 180.
                        if ((!string.IsNullOrEmpty(sCGSTName) || !string.IsNullOrEmpty(sSGSTName)) && !string.IsNullOrEmpty(sIGSTName))
                        {
                            sb.AppendFormat("CAST(ISNULL(" + sIGSTName + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGSTName.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + sCGSTName + ",0) as decimal(10,3)) CGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGSTName.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sSGSTName + ",0) as decimal(10,3)) SGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGSTName.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,");
                            if (String.IsNullOrEmpty(sColGroupBy))
                            {
                                // If Taxable Values Is Not Present, Calculate From Tax, Item GST Rate And Tax Amt
                                sb.AppendFormat("CASE WHEN (ISNULL(" + sIGSTName + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTName + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTName.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTName + ") as decimal(20, 2)) + cast(SUM(" + sSGSTName + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTName.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTName.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,");
                                sb.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTName + ",0) + ISNULL(" + sCGSTName + ",0) + ISNULL(" + sSGSTName + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sIGSTName + ",0) > 0) THEN ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTName.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTName + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTName.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTName.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTName.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTName + ") as decimal(20, 2)) + cast(SUM(" + sSGSTName + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTName.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTName.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                            }
                            else
                            {
                                sb.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTName + ",0) + ISNULL(" + sCGSTName + ",0) + ISNULL(" + sSGSTName + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sIGSTName + ",0) > 0) THEN ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTName.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sColGroupBy.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTName.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTName.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sColGroupBy.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iYearId);
                            }
                            sJoin = sJoin + ",ISNULL(" + sIGSTName + ",0),ISNULL(" + sCGSTName + ",0),ISNULL(" + sSGSTName + ",0),ISNULL(" + sIGSTName.Replace("Input", "Val") + ",0),ISNULL(" + sCGSTName.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTName.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sIGSTName))
                        {
                            sb.AppendFormat("CAST(ISNULL(" + sIGSTName + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGSTName.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,");
                            if (String.IsNullOrEmpty(sColGroupBy))
                            {
                                // If Taxable Values Is Not Present, Calculate From Tax, Item GST Rate And Tax Amt
                                sb.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTName + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTName.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,");
                                sb.AppendFormat("CASE WHEN (ISNULL(" + sIGSTName + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTName.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTName + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTName.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYearId);
                            }
                            else
                            {
                                sb.AppendFormat("CASE WHEN (ISNULL(" + sIGSTName + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTName.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sColGroupBy.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ,0)) END as InvValue,", iYearId);
                            }
                            sJoin = sJoin + ",ISNULL(" + sIGSTName + ",0),ISNULL(" + sIGSTName.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sCGSTName) && !string.IsNullOrEmpty(sSGSTName))
                        {
                            sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(" + sCGSTName + ",0) as decimal(20,2)) CGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGSTName.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sSGSTName + ",0) as decimal(20,2)) SGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGSTName.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,");
                            if (String.IsNullOrEmpty(sColGroupBy))
                            {
                                // If Taxable Values Is Not Present, Calculate From Tax, Item GST Rate And Tax Amt
                                sb.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTName + ") as decimal(20, 2)) + cast(SUM(" + sSGSTName + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTName.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTName.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,");
                                sb.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTName + ",0) + ISNULL(" + sSGSTName + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTName.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTName.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTName + ") as decimal(20, 2)) + cast(SUM(" + sSGSTName + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTName.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTName.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iYearId);
                            }
                            else
                            {
                                sb.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTName + ",0) + ISNULL(" + sSGSTName + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTName.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTName.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sColGroupBy.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                            }
                            sJoin = sJoin + ",ISNULL(" + sCGSTName + ",0),ISNULL(" + sSGSTName + ",0),ISNULL(" + sCGSTName.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTName.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,");
                        }

                        if (!string.IsNullOrEmpty(sColGroupBy))
                        {
                            // The txval amount is scaled by the exchange rate, like the tax
                            // amounts, so InvValue and TaxableValue stay in the same currency.
                            sb.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sColGroupBy.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,");
                            sJoin = sJoin + ",ISNULL(" + sColGroupBy.Replace("Input", "Val") + ",0)";
                        }
                        else if (String.IsNullOrEmpty(sCGSTName) && String.IsNullOrEmpty(sSGSTName) && String.IsNullOrEmpty(sIGSTName) && String.IsNullOrEmpty(sColGroupBy))
                        {
                            sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ");
                        }

                        //For Tax Rate & Tax Amount , Taxable Value & Inv. Value of 'Item based on GST Flag'
                        List<string> lstStr = new List<string>();

                        // Cess amounts on this path are scaled, while CessRate stays the raw
                        // mapped rate.
                        if (!string.IsNullOrEmpty(sCessName))
                        {
                            lstStr.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCessName.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sb.Append("CAST(ISNULL(" + sCessName + ",0) as decimal(20,2)) CessRate,");
                            sJoin = sJoin + ",ISNULL(" + sCessName + ",0),ISNULL(" + sCessName.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sb.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                        }

                        if (!string.IsNullOrEmpty(sCessNonAdvQuery))
                        {
                            lstStr.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCessNonAdvQuery.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sJoin = sJoin + ",ISNULL(" + sCessNonAdvQuery.Replace("Input", "Val") + ",0)";
                        }

                        if (!string.IsNullOrEmpty(sStateCessQuery))
                        {
                            lstStr.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sStateCessQuery.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sJoin = sJoin + ",ISNULL(" + sStateCessQuery + ",0),ISNULL(" + sStateCessQuery.Replace("Input", "Val") + ",0)";
                        }
                        if (!string.IsNullOrEmpty(sStateCessNonAdvQuery))
                        {
                            lstStr.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sStateCessNonAdvQuery.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sJoin = sJoin + ",ISNULL(" + sStateCessNonAdvQuery.Replace("Input", "Val") + ",0)";
                        }
                        if (lstStr.Count > 0)
                        {
                            var strCess = "(" + string.Join(" + ", lstStr) + ")";
                            sb.AppendFormat("{0} Cess ", strCess);
                        }
                        else
                        {
                            sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess ");
                        }
                        sJoin += ",mCurrency.fExchangeRate";
                    }
                    // iSerialNo in the GROUP BY keeps each body line as its own row in x, even
                    // when two lines have identical values.
                    sJoin += string.Format(",tCore_Data_{0}.iSerialNo", iYearId);
                    // The screen-data joins are added only on the item-level path and are appended
                    // right after the tbody join further down.
                    sRefJoin = string.Format(" LEFT JOIN tCore_IndtaBodyScreenData_{0} ON tCore_IndtaBodyScreenData_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                    sRefJoin += string.Format(" LEFT JOIN tCore_IndtaFooterScreenData_{0} ON tCore_IndtaFooterScreenData_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                }
                else
                {
                    // On the non-item path, rate and amount columns are built only when
                    // iEnableCrDrBodyFldsQuery is zero or less; above zero, the caller's sColumns
                    // must supply them.
                    if (iEnableCrDrBodyFldsQuery <= 0)
                    {
                        // With the preference on, the line amount is taken from
                        // mCurrency.mFxAmount2 and tax is used unscaled. The else branch uses
                        // tCore_Data.mAmount2 and scales the tax by the exchange rate.
                        if (objPref.bReportTransCurrency)
                        {
                            sb.AppendFormat("ISNULL(theader.InclusiveTax,0) InclusiveTax,'' Product,'' ProdType,'' ProdCategory,'NA' EComProduct,");
                            if (sBType == "CN-Purchase" || sBType == "DN-Purchase")
                            {
                                sb.AppendFormat("CASE WHEN (tbody.TypeofPurchase IS NULL) THEN '' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ");
                                sJoin += ",tbody.TypeofPurchase";
                            }
                            else
                            {
                                sb.AppendFormat("'' TypeofPurchase,");
                            }
                            // HSN is a fixed 'Y' and units are empty on this path, because no
                            // product is resolved.
                            sb.AppendFormat("'Y' HSN,'' Units,'' FUnits,");

                            // sIGST is appended into the TaxableValue expression below and is
                            // empty on this path, so the non-inclusive case uses the summed amount
                            // as it stands.
                            string sInclusive = string.Empty;
                            string sIGST = string.Empty;
                            string sExtra = string.Empty;

                            // Fills the three YES/NO flags for this voucher type. An empty flag is
                            // treated like 'NO' inside the SQL CASE expressions.
                            objBLGen.GetBodyFieldsPostAccountsValue(iVoucherType, ref sDataisnotInclusive,
                            ref sDataisnotInclusiveWithCess, ref sCessSameRow, ref sError);

                            // With cess on the same row, the absolute cess is added to the
                            // grossed-up amount in the "else" formulas below.
                            if (sCessSameRow == "YES")
                            {
                                sExtra = "+ CAST(ABS(tbody.csrt) as decimal(20,5))";
                            }

                            // sInclusive becomes "NO" only when both inclusive flags are "NO";
                            // otherwise it stays empty and TaxableValue never subtracts the taxes.
                            if (sDataisnotInclusive == "NO" && sDataisnotInclusiveWithCess == "NO")
                            {
                                sInclusive = sDataisnotInclusive;
                            }

                            // When the voucher has a GSTRate field, that rate takes priority. With
                            // irt above 0, IGSTRate = GSTRate. With irt 0, CGSTRate and SGSTRate
                            // are half each, so 18 gives 9 and 9. A zero GSTRate falls back to the
                            // derived formulas.
                            if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "GSTRate", 0, ref sError))// Priority to GST Rate
                            {
                                // Derived IGST rate. Exclusive: 100*irt/amount, so 180 on 1000
                                // gives 18. Inclusive with the flag 'NO':
                                // irt/(amount-irt-csrt)*100, so 180 on 1180 gives 18. Otherwise
                                // the amount is grossed up by the taxes before the same
                                // subtraction.
                                sb.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) > 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sDataisnotInclusiveWithCess + @"' = 'NO' OR '" + sDataisnotInclusiveWithCess + @"' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sExtra + @"), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as IGSTRate,", iYearId);
                                // Same scheme for the central rate. The inclusive divisor
                                // subtracts crt, srt and csrt; for example, 90 on 1180 gives
                                // 90/1000*100 = 9.
                                sb.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sDataisnotInclusive + @"' = 'NO' OR '" + sDataisnotInclusive + @"' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sExtra + @"), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as CGSTRate,", iYearId);
                                sb.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sDataisnotInclusive + @"' = 'NO' OR '" + sDataisnotInclusive + @"' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sExtra + @"), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as SGSTRate,", iYearId);
                                sJoin += ",tbody.GSTRate";
                            }
                            else
                            {
                                // Without a GSTRate field, all three rates always come from the
                                // derived formulas, so the irt test is not applied and both IGST
                                // and CGST/SGST rates can be non-zero.
                                sb.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sDataisnotInclusiveWithCess + @"' = 'NO' OR '" + sDataisnotInclusiveWithCess + @"' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sExtra + @"), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as IGSTRate,", iYearId);
                                sb.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sDataisnotInclusive + @"' = 'NO' OR '" + sDataisnotInclusive + @"' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sExtra + @"), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CGSTRate,", iYearId);
                                sb.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sDataisnotInclusive + @"' = 'NO' OR '" + sDataisnotInclusive + @"' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sExtra + @"), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as SGSTRate,", iYearId);
                            }

                            // Cess rate, derived like the other rates, with sCessSameRow choosing
                            // between the plain and the grossed-up divisor. For example, exclusive
                            // cess 10 on 1000 gives 1.
                            sb.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sCessSameRow + @"' = 'NO' OR '" + sCessSameRow + @"' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sExtra + @"), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CessRate,", iYearId);
                            // InvValue is the summed absolute amount. TaxableValue subtracts
                            // crt+srt+irt+csrt only for inclusive headers with sInclusive 'NO';
                            // for example, 1180-180 = 1000. Otherwise it equals InvValue.
                            sb.AppendFormat("ISNULL(CAST(SUM(ABS(mCurrency.mFxAmount2)) as decimal(20, 2)), 0) InvValue, CAST(ISNULL((CASE WHEN (ISNULL(theader.InclusiveTax,0) = 1 AND '" + sInclusive + "' = 'NO') THEN (CAST(ISNULL(SUM(ABS(mCurrency.mFxAmount2)), 0) as decimal(20,5)) - (CAST(ISNULL(tbody.crt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.srt, 0) as decimal(20,5))+ CAST(ISNULL(tbody.irt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.csrt, 0) as decimal(20,5)))) ELSE (CAST(ISNULL(SUM(ABS(mCurrency.mFxAmount2)), 0) as decimal(20,5)) " + sIGST + ") END),0) as decimal(20,2)) TaxableValue,", iYearId);
                            // The tax amounts are the raw tbody values and are grouped by below.
                            // Cess is summed, so it totals across the grouped rows.
                            sb.AppendFormat("CAST(ISNULL(tbody.crt, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(tbody.srt, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(tbody.irt, 0) as decimal(20, 2)) as IGST,CAST(SUM(ISNULL(tbody.csrt,0)) as decimal(20,2)) Cess ");
                            // These three columns appear unaggregated in the expressions above and
                            // so must also be grouped by.
                            sJoin += ",mCurrency.fExchangeRate";
                            sJoin += ",mCurrency.mFxAmount2";
                            sJoin += ",theader.InclusiveTax";
                        }
                        else
                        {
                            sb.AppendFormat("ISNULL(theader.InclusiveTax,0) InclusiveTax,'' Product,'' ProdType,'' ProdCategory,'NA' EComProduct,");
                            if (sBType == "CN-Purchase" || sBType == "DN-Purchase")
                            {
                                sb.AppendFormat("CASE WHEN (tbody.TypeofPurchase IS NULL) THEN '' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ");
                                sJoin += ",tbody.TypeofPurchase";
                            }
                            else
                            {
                                sb.AppendFormat("'' TypeofPurchase,");
                            }
                            sb.AppendFormat("'Y' HSN,'' Units,'' FUnits,");

                            string sInclusive = string.Empty;
                            string sIGST = string.Empty;
                            string sExtra = string.Empty;

                            objBLGen.GetBodyFieldsPostAccountsValue(iVoucherType, ref sDataisnotInclusive,
                            ref sDataisnotInclusiveWithCess, ref sCessSameRow, ref sError);

                            if (sCessSameRow == "YES")
                            {
                                // On this path, the extra cess term is scaled by the exchange rate
                                // to match the scaled taxes.
                                sExtra = "+ CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))";
                            }

                            if (sDataisnotInclusive == "NO" && sDataisnotInclusiveWithCess == "NO")
                            {
                                sInclusive = sDataisnotInclusive;
                            }

                            if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "GSTRate", 0, ref sError))// Priority to GST Rate
                            {
                                // Same rate logic as the FX-amount path, but it divides scaled
                                // taxes by the base line amount tCore_Data.mAmount2. For example,
                                // a stored irt of 90 at rate 2 on 1000 gives 18.
                                sb.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) > 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sDataisnotInclusiveWithCess + @"' = 'NO' OR '" + sDataisnotInclusiveWithCess + @"' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sExtra + @"), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as IGSTRate,", iYearId);
                                sb.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sDataisnotInclusive + @"' = 'NO' OR '" + sDataisnotInclusive + @"' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sExtra + @"), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as CGSTRate,", iYearId);
                                sb.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sDataisnotInclusive + @"' = 'NO' OR '" + sDataisnotInclusive + @"' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sExtra + @"), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as SGSTRate,", iYearId);
                                sJoin += ",tbody.GSTRate";
                            }
                            else
                            {
                                sb.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sDataisnotInclusiveWithCess + @"' = 'NO' OR '" + sDataisnotInclusiveWithCess + @"' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sExtra + @"), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as IGSTRate,", iYearId);
                                sb.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sDataisnotInclusive + @"' = 'NO' OR '" + sDataisnotInclusive + @"' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sExtra + @"), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CGSTRate,", iYearId);
                                sb.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sDataisnotInclusive + @"' = 'NO' OR '" + sDataisnotInclusive + @"' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sExtra + @"), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as SGSTRate,", iYearId);
                            }

                            // The cess rate is derived from the scaled cess and the base amount,
                            // with the same inclusive and same-row rules.
                            sb.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sCessSameRow + @"' = 'NO' OR '" + sCessSameRow + @"' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sExtra + @"), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CessRate,", iYearId);
                            // TaxableValue subtracts the scaled taxes from the base amount for
                            // inclusive headers; for example, 1180 minus 2*90 gives 1000.
                            sb.AppendFormat("ISNULL(CAST(SUM(ABS(tCore_Data_{0}.mAmount2)) as decimal(20, 2)), 0) InvValue, CAST(ISNULL((CASE WHEN (ISNULL(theader.InclusiveTax,0) = 1 AND '" + sInclusive + "' = 'NO') THEN (CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)), 0) as decimal(20,5)) - (CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.crt, 0) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.srt, 0) as decimal(20,5))+ CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.irt, 0) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.csrt, 0) as decimal(20,5)))) ELSE (CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)), 0) as decimal(20,5)) " + sIGST + ") END),0) as decimal(20,2)) TaxableValue,", iYearId);
                            // The reported tax amounts are scaled by ISNULL(fExchangeRate, 1).
                            sb.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.crt, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.srt, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.irt, 0) as decimal(20, 2)) as IGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * SUM(ISNULL(tbody.csrt,0)) as decimal(20,2)) Cess ");
                            sJoin += ",mCurrency.fExchangeRate";
                            sJoin += ",theader.InclusiveTax";
                        }
                    }

                    // Grouped on the whole non-item path. When iEnableCrDrBodyFldsQuery is above
                    // zero, these are still grouped even though only caller columns are selected.
                    sJoin += string.Format(",tCore_Data_{0}.iSerialNo", iYearId);
                    // The raw tbody tax values are grouped as row values, so lines with different
                    // tax amounts stay separate.
                    sJoin += ",ISNULL(tbody.irt, 0),ISNULL(tbody.crt, 0),ISNULL(tbody.srt, 0),ISNULL(tbody.csrt, 0)";
                }

                // sColumns is used as the format string, so literal braces in it must be doubled.
                // It is inserted directly after the previous text, so whether it needs a leading
                // comma depends on which branch came before.
                if (!String.IsNullOrEmpty(sColumns.Trim()))
                {
                    sb.AppendFormat(sColumns.Substring(0) + ",");
                }
                else if (iEnableCrDrBodyFldsQuery <= 0 || lstIDName.Where(x => x.ID == iVoucherType).Count() > 0)
                {
                    sb.AppendFormat(",");
                }

                // BusinessType maps master types 0 to 3 as shown, and any other value reads 'IMP'.
                // URType gives 'B2B' or 'B2CL' for types 0 and 1, and '' otherwise. This inner
                // BusinessType is not carried to the outer result, which has a fixed value.
                sb.AppendFormat(" CASE WHEN(ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN(ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(bookac.BusinessTypes, 0) = 2) THEN 'EXP' ELSE 'IMP' END as BusinessType,CASE WHEN(ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN(ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2CL' ELSE '' END as URType ");
                sb.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                sb.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                sb.AppendFormat(" LEFT JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);
                // The header and body extension tables are named by voucher type and year, for
                // example tCore_HeaderData{type}_{year}, so the query only works for the single
                // voucher type passed in.
                sb.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVoucherType, iYearId);
                sb.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", iVoucherType, iYearId);

                if (!string.IsNullOrEmpty(sRefJoin))
                {
                    // Adds the screen-data joins built on the item-level path; empty on the other
                    // path.
                    sb.AppendFormat("" + sRefJoin + "");
                }

                // With sub-ledgers, bookac is the sub-ledger master reached through tag column
                // iTag50. Otherwise it is the account on iBookNo. Both paths use the alias bookac,
                // so every later reference works unchanged.
                if (bSubLedger)
                {
                    sb.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", iYearId);
                    sb.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", iYearId, 50);
                }
                else
                {
                    sb.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iBookNo", iYearId);
                }

                // vAcct is the line's counter account on iCode and supplies SalesPurAccount.
                sb.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iCode", iYearId);

                // vState is joined only when the adjusted-invoice columns were selected. Its
                // source field follows bValidateGSTIN, just as the place-of-supply expressions do.
                if (iEnableCrDrBodyFldsQuery <= 0 || lstIDName.Where(x => x.ID == iVoucherType).Count() > 0)
                {
                    if (bValidateGSTIN)
                    {
                        sb.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.GSTINState");
                    }
                    else
                    {
                        sb.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.PlaceofSupply");
                    }
                }
                
                sb.AppendFormat(" LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = bookac.GSTStateName");

                // The product is reached through the inventory row for the body line. Lines with
                // no inventory row keep null product columns and pass the iTreeId filter below.
                sb.AppendFormat(" LEFT JOIN tCore_Indta_{0} ON tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sb.AppendFormat(" LEFT JOIN vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{0}.iProduct", iYearId);
                // One FX row per body line supplies fExchangeRate and mFxAmount2. A missing row
                // makes the rate null, which the expressions treat as 1.
                sb.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sb.AppendFormat(" LEFT JOIN tCore_Refrn_{0} refrn ON refrn.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sb.AppendFormat(" ");
                // sTbljoin is inserted verbatim as extra JOIN text from the caller.
                sb.AppendFormat(" " + sTbljoin + " ");

                // sSEDate is a complete SQL predicate, usually the date range. It is reused in the
                // WHERE clause of all four subqueries.
                sb.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2}", sSEDate, iYearId, iVoucherType);
                // Keeps only reference rows whose iRefType is 0 or null. Lines without any
                // reference row also pass because of the LEFT JOIN.
                sb.Append(" AND (ISNULL(refrn.iRefType,0) = 0)");
                if (iMonthEndDate > 0)
                {
                    // Keeps documents more than 180 days old at the month end. For example, 202
                    // days passes and exactly 180 does not.
                    sb.AppendFormat(" AND (DATEDIFF(DAY, dbo.IntToDate(tCore_Header_{0}.iDate), dbo.IntToDate({1})) > 180)", iYearId, iMonthEndDate);
                }
                // A null TypeofPurchase counts as 0 and is excluded, so only 3, 4 and 5 remain.
                sb.Append(" AND (ISNULL(tbody.TypeofPurchase, 0) IN (3,4,5))");
                if (bITCEligibleFld)
                {
                    // Keeps only headers whose ITCEligible is 3 or 4, with null treated as 0.
                    sb.Append(" AND (ISNULL(theader.ITCEligible, 0) IN (3,4))");
                }
                else
                {
                    // Without an ITCEligible field the predicate can never be true, so the query
                    // returns its columns with no rows, and the method returns an empty table.
                    sb.Append(" AND 1 = 0");
                }
                // Only authorised lines of the current, unsuspended version of each document are
                // counted.
                sb.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                //  Debit Note Qty = Negative , added iType = 0 Condition - To avoid ref. before Newlly added body.
                sb.AppendFormat(" AND (tCore_Data_{0}.iType = 0)", iYearId);

                // Masters with a non-zero iTreeId are excluded. A null from an unmatched LEFT JOIN
                // becomes 0 and passes.
                sb.AppendFormat(" AND ISNULL(vmCore_Product.iTreeId, 0) = 0");
                sb.AppendFormat(" AND ISNULL(bookac.iTreeId, 0) = 0");
                sb.AppendFormat(" AND ISNULL(vAcct.iTreeId, 0) = 0");

                // The caller's filter and condition are appended verbatim, so each must begin with
                // its own connector such as AND. Literal braces must be doubled because both go
                // through AppendFormat.
                sb.AppendFormat(" " + sCustFilterQry + "");
                sb.AppendFormat(" " + sCondition + "");
                // Grouping by refrn.iRef and refrn.mAmount keeps each reference row separate
                // inside x, so the SUMs at the u level add them per header.
                sb.AppendFormat(" GROUP BY tCore_Header_{0}.iHeaderId,refrn.iRef,refrn.mAmount,tCore_Data_{0}.mAmount2,cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate ", iYearId);
                if (!String.IsNullOrEmpty(sColumnsGroupBy))
                {
                    // Adds a leading comma when missing; for example, "theader.ITCEligible"
                    // becomes ",theader.ITCEligible".
                    sb.AppendFormat("" + (sColumnsGroupBy.Trim().StartsWith(",") ? sColumnsGroupBy : "," + sColumnsGroupBy) + "");
                }

                // The GROUP BY expressions gathered while building the SELECT, normalised to start
                // with a comma.
                sb.AppendFormat("" + (sJoin.Trim().StartsWith(",") ? sJoin : "," + sJoin) + "");

                // Must mirror the party name and GSTIN source chosen at the top of the SELECT, or
                // the grouped columns no longer match the selected ones.
                if (bValidateGSTIN)
                {
                    sb.AppendFormat(",theader.VendorName,theader.GSTIN");
                }
                else
                {
                    sb.AppendFormat(",bookac.sName,bookac.GSTIN");
                }
                // Master columns read unaggregated in the SELECT. Their order here does not
                // matter, but none can be dropped while the SELECT still uses it.
                sb.AppendFormat(",bookac.sCode,vAcct.sName,bookac.iAccountType,bookac.TypeofTaxpayers,vmCore_Product.sName,vmCore_Product.sCode,vmCore_Product.iProductType,vmCore_Product.ProductCategory,vmCore_Product.HSNSAC,vmCore_Product.iDefaultBaseUnitName,");
                
                sb.AppendFormat(" bookac.BusinessTypes,bookac.GSTStateName,vAcctState.TIN");

                if (iEnableCrDrBodyFldsQuery <= 0 || lstIDName.Where(x => x.ID == iVoucherType).Count() > 0)
                {
                    if (bValidateGSTIN)
                    {
                        // Adjusted-invoice and state columns, needed only when the matching SELECT
                        // block was built.
                        sb.AppendFormat(",vState.TIN,theader.inum,theader.idt,theader.val,theader.GSTINState,theader.ReasonForIssuingNote");
                    }
                    else
                    {
                        sb.AppendFormat(",vState.TIN,theader.inum,theader.idt,theader.val,theader.PlaceofSupply,theader.ReasonForIssuingNote");
                    }
                }
                // y totals the signed reference amounts per header over every reference type and
                // with no age filter. The inner JOIN drops headers that have no reference rows at
                // all.
                sb.AppendFormat(")x JOIN (");
                sb.AppendFormat("select tCore_Header_{0}.iHeaderId,ISNULL(SUM(refrn.mAmount), 0) PurNetAmount", iYearId);
                sb.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                sb.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                sb.AppendFormat(" JOIN tCore_Refrn_{0} refrn ON refrn.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sb.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2}", sSEDate, iYearId, iVoucherType);
                sb.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                sb.AppendFormat(" GROUP BY tCore_Header_{0}.iHeaderId", iYearId);
                sb.AppendFormat(" )y  on y.iHeaderId = x.iHeaderId");
                // The u level groups by header plus the carried columns. PurNetAmount is grouped
                // because it comes from y unaggregated.
                sb.AppendFormat(" GROUP BY x.iHeaderId,iNoPaymentDays,iPrevMonthNoPaymentDays,VName,VType,InvNo,InvDate,iDate,PurNetAmount,ITCEligible,FiledDate,PlaceofSupply");
                // v lists each header's references, again for this voucher type only, and feeds
                // the PurRef fallback at the top of the query.
                sb.AppendFormat(" )u LEFT JOIN (");
                sb.AppendFormat("select tCore_Header_{0}.iHeaderId,ISNULL(refrn.iRef,0) PurRetRef", iYearId);
                sb.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                sb.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                sb.AppendFormat(" JOIN tCore_Refrn_{0} refrn ON refrn.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sb.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2}", sSEDate, iYearId, iVoucherType);
                sb.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                sb.AppendFormat(" )v on v.iHeaderId = u.iHeaderId ");
                // t takes reference rows from documents whose masked base type is 4864, the type
                // the CASE above labels 'Refund Voucher'. Each is matched on iRef to z.PurRef, so
                // one z row can repeat once per matching row.
                sb.AppendFormat(" )z LEFT JOIN (");
                sb.AppendFormat(" select tCore_Header_{0}.iDate iPmtDate,ISNULL(refrn.mAmount, 0) PurPmtAdjAmount,refrn.iRef", iYearId);
                sb.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                sb.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                sb.AppendFormat(" JOIN tCore_Refrn_{0} refrn ON refrn.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sb.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType&0xff00 = 4864", sSEDate, iYearId);
                sb.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                sb.AppendFormat(" )t on t.iRef = z.PurRef");

                // The finished statement, run once against the company database.
                sQry = sb.ToString();

                // GetData is given the company id. A null dataset is treated as a query failure,
                // while a dataset with no tables returns the empty dtable.
                DataSet dset = objBLReg.GetData(sQry, ref sError, iCompId);
                if (dset != null)
                {
                    if (dset.Tables.Count > 0)
                    {
                        dtable = dset.Tables[0];
                    }
                }
                else
                {
                    // Logs the GetData error text with a timestamp before handing it to the caller
                    // through strError.
                    Focus.Common.DataStructs.FConvert.LogFile("Almeno8GSTBL.log", System.DateTime.Now.ToString() + " [BLGSTR3B] Get3BRule37ReversalToReclaimedCreditNotes - Query Error : " + sError);
                    strError = sError;
                    return null;
                }
                return dtable;
            }
            catch (Exception ex)
            {
                // Any exception while building or running the query is logged and reported through
                // strError. The method then returns null, so callers must check for null as well
                // as an empty table.
                Focus.Common.DataStructs.FConvert.LogFile("Almeno8GSTBL.log", System.DateTime.Now.ToString() + " [BLGSTR3B] Get3BRule37ReversalToReclaimedCreditNotes : " + ex.Message.ToString());
                strError = ex.Message;
                return null;
            }
        }
        #endregion
    }
}
