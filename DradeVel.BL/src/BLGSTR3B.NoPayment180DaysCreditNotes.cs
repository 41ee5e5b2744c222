/*
 * Builds and runs one nested SQL query that returns, per voucher header of one type, tax totals
 * and reference balances. It covers lines whose reference type is 0 or missing and whose
 * TypeofPurchase is 3, 4 or 5. When iMonthEndDate is positive, lines must also be dated more than
 * 180 days before it, and when the voucher has the field, ITCEligible must not be 1 or 2. For
 * voucher types built on base types 1792, 6400 or 2048, tax columns come from lstVMD field
 * mappings; otherwise they come from the tbody irt, crt, srt and csrt columns. Line rows (x) are
 * summed per header (u), given a fallback reference (z), labelled 'CN-Purchase' (q) and joined by
 * reference id to amounts on vouchers whose masked type is 4864 (p).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Transactions;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using System.Data.Common;

namespace DradeVel.BL
{
    public partial class BLGSTR3B
    {
        /// <summary>
        /// Returns the rows of the final level, or null after logging when the data layer gives
        /// back no DataSet or an exception is thrown; strError then holds the message. sColumns
        /// must not be null because it is trimmed, and lstVMD must not be null for types from the
        /// base-type list. sCustFilterQry and sCondition pass through AppendFormat with the year
        /// id, so a {0} in them becomes the year id and any other brace throws. sTbljoin, sColumns,
        /// sColumnsGroupBy and the mapped column names go through AppendFormat with no arguments,
        /// so any unescaped brace in them throws FormatException.
        /// </summary>
        public DataTable Get3B180DaysNoPaymentCreditNotes(int iCompId, bool bSubLedger, GSTPreferences objPref,
                                                                int iVoucherType, string sBType, List<GSTFieldsMapping> lstVMD,
                                                                string sSEDate, int iTag, int CurSelId, string sCustFilterQry, string sCondition,
                                                                int iSec, string sTbljoin, string sColumns, string sColumnsGroupBy, int iEnableCrDrBodyFldsQuery,
                                                                long iMonthEndDate, long iMonthStartDate, ref string strError, bool bValidateGSTIN = false, bool bReturnsOnline = false)
        {
            string strQry = string.Empty;
            string sErrMsg = string.Empty;
            // Stays empty when the query returns no tables.
            DataTable dtOutput = new DataTable();
            try
            {
                // sjoinAdd holds the extra joins for the base-type branch. sColGroupByCr collects
                // the non-aggregated expressions each branch selects, so they can be added to the
                // GROUP BY of x.
                string sjoinAdd = string.Empty;
                string sColGroupByCr = string.Empty;
                string sColGroupByCrDr = string.Empty;
                string sColGroupByCrDrPlaceofSupply = string.Empty;
                string sColGroupByCrDrCessRateVal = string.Empty;
                string sColGroupByCrDrCessValRate = string.Empty;
                string sColGroupByCrDrCessValVal = string.Empty;
                
                // These are posting switches filled by GetBodyFieldsPostAccountsValue in the tbody
                // branch. They start as "NO" and are compared as text inside the generated SQL,
                // where an empty value behaves like NO.
                string sbyCess = "NO";
                string sbyRtSup = "NO";
                string sbyAddV = "NO";

                // Qualified column references are built from lstVMD as table name, year id, a dot
                // and the column. sFAV holds crt, sFV srt, sFR irt, sFAdVal csrt and sFActVal
                // txval; sFOV, sFOP and sFCessP hold the extra cess fields. An empty string means
                // unmapped and steers the branch choice in the tax-column section.
                string sFAV = string.Empty;
                string sFV = string.Empty;
                string sFR = string.Empty;
                string sFActVal = string.Empty;
                string sFCessP = string.Empty;
                string sFAdVal = string.Empty;
                string sFVal = string.Empty;
                string sFM = string.Empty;
                string sFOP = string.Empty;
                string sFOV = string.Empty;
                string sFDisc = string.Empty;

                // Each flag is set when the matching mapping has iHBSFM 4 rather than 3.
                bool bAddCesValC = false;
                bool bAddOthValD = false;
                bool bAddOthValG = false;
                bool bAddOthValM = false;
                bool bAddOthValO = false;
                bool bAddOthValP = false;

                // sbErp collects the whole query in select-list order, so whether a separator
                // precedes each fragment depends on which branches ran before it.
                StringBuilder sbErp = new StringBuilder();
                // The year id is appended to every table name and to the mapped table names; for
                // example, 7 gives tCore_Header_7.
                int iYearId = GetiYearID.iYearID;

                // This returns the voucher types whose base type is 1792, 6400 or 2048. Membership
                // of iVoucherType decides between the mapped-field branch and the tbody branch. It
                // is tested again for the columns, joins and GROUP BY entries that only the first
                // branch needs.
                List<IdNamePair> plstCRDRType = objBLGen.GetVTypesByBaseVType("1792,6400,2048", ref sErrMsg, 0);

                // Mappings are read only for voucher types in that list; for any other type every
                // column reference stays empty.
                if (plstCRDRType.Where(x => x.ID == iVoucherType).Count() > 0)
                {
                    // Names are trimmed first so that the exact comparisons below also match names
                    // stored with padding.
                    lstVMD.ForEach(x => { x.sParameterName = x.sParameterName.Trim(); });
                    // Each list holds the mappings for one parameter name. Only the first entry of
                    // each list is used, so later duplicates are ignored.
                    List<GSTFieldsMapping> lstCitiCessRt = lstVMD.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt").ToList();
                    List<GSTFieldsMapping> lstComCessRt = lstVMD.Where(x => x.sParameterName == "irt").ToList();
                    List<GSTFieldsMapping> lstOthCessRt = lstVMD.Where(x => x.sParameterName == "csrt").ToList();
                    List<GSTFieldsMapping> lstAssAmt = lstVMD.Where(x => x.sParameterName == "txval").ToList();
                    List<GSTFieldsMapping> lstRoundOff = lstVMD.Where(x => x.sParameterName == "roundoff").ToList();
                    List<GSTFieldsMapping> lstOthChrg = lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList();
                    List<GSTFieldsMapping> lstDiscount = lstVMD.Where(x => x.sParameterName == "Discount").ToList();
                    List<GSTFieldsMapping> lstFreight = lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList();
                    List<GSTFieldsMapping> lstNonAmt = lstVMD.Where(x => x.sParameterName == "StateCes").ToList();
                    List<GSTFieldsMapping> lstTCSAmt = lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList();


                    // CGST and SGST are looked up separately, and either may be mapped alone. A
                    // table name of tbl_, year 7 and column CGSTInput give tbl_7.CGSTInput.
                    if (lstCitiCessRt.Count > 0)
                    {
                        if (lstCitiCessRt.Any(x => x.sParameterName == "crt") && !String.IsNullOrEmpty(lstCitiCessRt.Where(x => x.sParameterName == "crt").ToList()[0].sColumn))
                        {
                            sFAV = lstCitiCessRt.Where(x => x.sParameterName == "crt").ToList()[0].sTableName + Convert.ToString(iYearId) + "." + lstCitiCessRt.Where(x => x.sParameterName == "crt").ToList()[0].sColumn;
                        }
                        if (lstCitiCessRt.Any(x => x.sParameterName == "srt") && !String.IsNullOrEmpty(lstCitiCessRt.Where(x => x.sParameterName == "srt").ToList()[0].sColumn))
                        {
                            sFV = lstCitiCessRt.Where(x => x.sParameterName == "srt").ToList()[0].sTableName + Convert.ToString(iYearId) + "." + lstCitiCessRt.Where(x => x.sParameterName == "srt").ToList()[0].sColumn;
                        }
                    }
                    // This is the IGST (irt) mapping. An empty column name leaves sFR empty, so
                    // IGST is treated as absent.
                    if (lstComCessRt.Count > 0)
                    {
                        if (!String.IsNullOrEmpty(lstComCessRt.ToList()[0].sColumn))
                        {
                            sFR = lstComCessRt.ToList()[0].sTableName + Convert.ToString(iYearId) + "." + lstComCessRt.ToList()[0].sColumn;
                        }
                    }
                    // The csrt mapping gives the cess rate column; its Val counterpart is added
                    // into Cess later.
                    if (lstOthCessRt.Count > 0)
                    {
                        if (!String.IsNullOrEmpty(lstOthCessRt.ToList()[0].sColumn))
                        {
                            sFAdVal = lstOthCessRt.ToList()[0].sTableName + Convert.ToString(iYearId) + "." + lstOthCessRt.ToList()[0].sColumn;
                        }
                    }
                    // txval gives a taxable-value column. When it is present it replaces the
                    // rate-based derivation of TaxableValue and the derived base inside InvValue.
                    if (lstAssAmt.Count > 0)
                    {
                        if (!String.IsNullOrEmpty(lstAssAmt.ToList()[0].sColumn))
                        {
                            sFActVal = lstAssAmt.ToList()[0].sTableName + Convert.ToString(iYearId) + "." + lstAssAmt.ToList()[0].sColumn;
                        }
                    }
                    // The remaining fields are taken only when iHBSFM is 3 or 4; other values
                    // leave them unmapped, and 4 also raises the matching flag.
                    if (lstRoundOff.Count > 0)
                    {
                        if (lstRoundOff.ToList()[0].iHBSFM == 3 || lstRoundOff.ToList()[0].iHBSFM == 4)
                        {
                            if (!String.IsNullOrEmpty(lstRoundOff.ToList()[0].sColumn))
                            {
                                sFM = lstRoundOff.ToList()[0].sTableName + Convert.ToString(iYearId) + "." + lstRoundOff.ToList()[0].sColumn;
                            }
                            if (lstRoundOff.ToList()[0].iHBSFM == 4)
                            {
                                bAddOthValM = true;
                            }
                        }
                    }
                    if (lstOthChrg.Count > 0)
                    {
                        if (lstOthChrg.ToList()[0].iHBSFM == 3 || lstOthChrg.ToList()[0].iHBSFM == 4)
                        {
                            if (!String.IsNullOrEmpty(lstOthChrg.ToList()[0].sColumn))
                            {
                                sFVal = lstOthChrg.ToList()[0].sTableName + Convert.ToString(iYearId) + "." + lstOthChrg.ToList()[0].sColumn;
                            }
                            if (lstOthChrg.ToList()[0].iHBSFM == 4)
                            {
                                bAddOthValD = true;
                            }
                        }
                    }
                    if (lstDiscount.Count > 0)
                    {
                        if (lstDiscount.ToList()[0].iHBSFM == 3 || lstDiscount.ToList()[0].iHBSFM == 4)
                        {
                            if (!String.IsNullOrEmpty(lstDiscount.ToList()[0].sColumn))
                            {
                                sFDisc = lstDiscount.ToList()[0].sTableName + Convert.ToString(iYearId) + "." + lstDiscount.ToList()[0].sColumn;
                            }
                            if (lstDiscount.ToList()[0].iHBSFM == 4)
                            {
                                bAddOthValG = true;
                            }
                        }
                    }
                    // CesNonAdVal fills sFOV, whose Val column is added into Cess.
                    if (lstFreight.Count > 0)
                    {
                        if (lstFreight.ToList()[0].iHBSFM == 3 || lstFreight.ToList()[0].iHBSFM == 4)
                        {
                            if (!String.IsNullOrEmpty(lstFreight.ToList()[0].sColumn))
                            {
                                sFOV = lstFreight.ToList()[0].sTableName + Convert.ToString(iYearId) + "." + lstFreight.ToList()[0].sColumn;
                            }
                            if (lstFreight.ToList()[0].iHBSFM == 4)
                            {
                                bAddCesValC = true;
                            }
                        }
                    }
                    // StateCes fills sFOP, which is also added into Cess.
                    if (lstNonAmt.Count > 0)
                    {
                        if (lstNonAmt.ToList()[0].iHBSFM == 3 || lstNonAmt.ToList()[0].iHBSFM == 4)
                        {
                            if (!String.IsNullOrEmpty(lstNonAmt.ToList()[0].sColumn))
                            {
                                sFOP = lstNonAmt.ToList()[0].sTableName + Convert.ToString(iYearId) + "." + lstNonAmt.ToList()[0].sColumn;
                            }
                            if (lstNonAmt.ToList()[0].iHBSFM == 4)
                            {
                                bAddOthValP = true;
                            }

                        }
                    }
                    // StateCesNonAdvlAmt fills sFCessP, the last part added into Cess.
                    if (lstTCSAmt.Count > 0)
                    {
                        if (lstTCSAmt.ToList()[0].iHBSFM == 3 || lstTCSAmt.ToList()[0].iHBSFM == 4)
                        {
                            if (!String.IsNullOrEmpty(lstTCSAmt.ToList()[0].sColumn))
                            {
                                sFCessP = lstTCSAmt.ToList()[0].sTableName + Convert.ToString(iYearId) + "." + lstTCSAmt.ToList()[0].sColumn;
                            }
                            if (lstTCSAmt.ToList()[0].iHBSFM == 4)
                            {
                                bAddOthValO = true;
                            }
                        }
                    }
                }

                #region Single Query
                // The final level adds the p amounts to the per-header balance from q.
                sbErp.AppendFormat(@" SELECT BusinessType,VName,VType,InvNo,InvDate,iDate,q.iHeaderId,PurRef,iNoPaymentDays,iPrevMonthNoPaymentDays,");
                sbErp.AppendFormat(@" CGSTAmount,SGSTAmount,IGSTAmount,Cess,TaxableValue,q.PurNetAmount,");
                // For example, PurNetAmount 600, PmtAdjRefAmount 400 and PmtAdjustedAmount -100
                // give PmtAdjRefAmount 300 and PurNewRefAmount 900. A header with no p row counts
                // its amount as 0.
                sbErp.AppendFormat(@" (ISNULL(q.PurNetAmount, 0) + (ISNULL(PmtAdjRefAmount, 0) + ISNULL(PmtAdjustedAmount, 0))) PurNewRefAmount,ISNULL(PmtAdjRefAmount, 0) + ISNULL(PmtAdjustedAmount, 0) PmtAdjRefAmount,ITCEligible,FiledDate,PlaceofSupply");

                sbErp.AppendFormat(@" FROM (");
                // Level q stamps every row as 'CN-Purchase' whatever sBType is, and replaces null
                // tax, reference and value totals with 0.
                sbErp.Append(@" SELECT 'CN-Purchase' BusinessType,VName,VType,InvNo,InvDate,iDate,iHeaderId,ISNULL(PurRef, 0) PurRef,iNoPaymentDays,iPrevMonthNoPaymentDays,");
                sbErp.Append(@" ISNULL(CGSTAmount, 0) CGSTAmount,ISNULL(SGSTAmount, 0) SGSTAmount,ISNULL(IGSTAmount, 0) IGSTAmount, ISNULL(Cess, 0) Cess,");
                sbErp.Append(@" ISNULL(TaxableValue, 0) TaxableValue,PurNewRefAmount,PurNetAmount,PmtAdjRefAmount,ITCEligible,FiledDate,PlaceofSupply");
                sbErp.Append(@" FROM (");

                // Level z uses the header's largest reference id from v when u found no type-0
                // reference (PurRef 0), so the header can still match a row in p.
                sbErp.AppendFormat(@" SELECT iDate,VName,VType,InvNo,InvDate,u.iHeaderId,CASE WHEN (ISNULL(u.PurRef, 0) = 0) THEN ISNULL(v.PurRetRef, 0) ELSE ISNULL(u.PurRef, 0) END PurRef,");
                sbErp.AppendFormat(@" iNoPaymentDays,iPrevMonthNoPaymentDays,CGSTAmount,SGSTAmount,IGSTAmount,Cess,TaxableValue,PurNewRefAmount,PurNetAmount,PmtAdjRefAmount,");
                sbErp.AppendFormat(@" ITCEligible,FiledDate,PlaceofSupply");

                sbErp.AppendFormat(@" FROM (");

                // Level u sums the line rows of x per header. PurRef is the sum of the iRef values
                // of those rows, and tax amounts and taxable values are added across lines.
                sbErp.Append(@" SELECT iDate,VName,VType,InvNo,InvDate,x.iHeaderId,ISNULL(SUM(x.PurRef), 0) PurRef,x.iNoPaymentDays,x.iPrevMonthNoPaymentDays,");
                sbErp.Append(@" ISNULL(SUM(x.CGST), 0) CGSTAmount,ISNULL(SUM(x.SGST), 0) SGSTAmount,ISNULL(SUM(x.IGST), 0) IGSTAmount,ISNULL(SUM(x.Cess), 0) Cess,ISNULL(SUM(x.TaxableValue), 0) TaxableValue,");
                // For example, line reference amounts of 600 + 400 = 1000 and a header
                // PurNetAmount of 600 give PurNewRefAmount 1000 and PmtAdjRefAmount 400. With no
                // type-0 references the sum is 0, so PurNewRefAmount falls back to PurNetAmount
                // and PmtAdjRefAmount is 0.
                sbErp.Append(@" y.PurNetAmount,CASE WHEN (ISNULL(SUM(x.PurRefAmount), 0) = 0) THEN ISNULL(y.PurNetAmount, 0) ELSE  ISNULL(SUM(x.PurRefAmount), 0) END PurNewRefAmount,CASE WHEN (ISNULL(SUM(x.PurRefAmount), 0) = 0) THEN 0 ELSE (ISNULL(SUM(x.PurRefAmount), 0) - ISNULL(y.PurNetAmount, 0)) END PmtAdjRefAmount,");
                sbErp.Append(@" ITCEligible,FiledDate,PlaceofSupply");

                sbErp.Append(@" FROM (");

                // Level x gives one row per voucher line and reference after its GROUP BY.
                // PurRefAmount is the absolute reference amount, and InvNo is the voucher number.
                sbErp.AppendFormat(" select  tCore_Header_{0}.iDate,tCore_Header_{0}.iHeaderId,refrn.iRef PurRef,ISNULL(ABS(refrn.mAmount), 0) PurRefAmount,cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo,dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) InvDate,", iYearId);
                // With bValidateGSTIN the party name and GSTIN come from the header's VendorName
                // and GSTIN. ValidGSTIN is then 1 whenever the header GSTIN is not empty, and the
                // GROUP BY at the end switches the same way.
                if (bValidateGSTIN)
                {
                    sbErp.AppendFormat(@"1 ValidateGSTIN,theader.VendorName CustomerVendor,bookac.sCode CustomerVendorCode,vAcct.sName SalesPurAccount,ISNULL(theader.GSTIN,'') GSTIN,CASE WHEN (ISNULL(theader.GSTIN, '') <> '') THEN 1 ELSE 0 END as ValidGSTIN,", iYearId);
                }
                else
                {
                    // This branch adds two empty shipping columns that the other branch does not
                    // have.
                    sbErp.Append(@"'' ShippingTagName,'' ShippingTagCode,");
                    // ValidGSTIN depends on business type. B2B (0), and type 2 with
                    // TypeofTaxpayers 8 or 14, need a GSTIN; types 1, 2 and 3 otherwise need none,
                    // so type 1 with an empty GSTIN gives 1. Any other type gets an empty string.
                    sbErp.AppendFormat(@"0 ValidateGSTIN,bookac.sName CustomerVendor,bookac.sCode CustomerVendorCode,vAcct.sName SalesPurAccount,ISNULL(bookac.GSTIN,'') GSTIN,CASE WHEN((ISNULL(bookac.BusinessTypes, 0) = 0) OR(ISNULL(bookac.BusinessTypes, 0) = 2 AND (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) WHEN (ISNULL(bookac.BusinessTypes, 0) = 1 OR ISNULL(bookac.BusinessTypes, 0) = 2 OR ISNULL(bookac.BusinessTypes, 0) = 3) THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') = '') THEN 1 ELSE 0 END) ELSE '' END as ValidGSTIN,", iYearId);
                }
                // With a month end, iNoPaymentDays counts days from the voucher date to
                // iMonthEndDate, and iPrevMonthNoPaymentDays counts days to iMonthStartDate. A
                // voucher 200 days before a month end whose start is 30 days earlier gives 200 and
                // 170. Without a month end both are 0, and the 180-day filter below is skipped
                // too.
                if ((iMonthEndDate > 0))
                {
                    sbErp.AppendFormat("DATEDIFF(DAY, dbo.IntToDate(tCore_Header_{0}.iDate), dbo.IntToDate({1})) iNoPaymentDays,", iYearId, iMonthEndDate);
                    sbErp.AppendFormat("DATEDIFF(DAY, dbo.IntToDate(tCore_Header_{0}.iDate), dbo.IntToDate({1})) iPrevMonthNoPaymentDays,", iYearId, iMonthStartDate);
                }
                else
                {
                    sbErp.AppendFormat("0 iNoPaymentDays,0 iPrevMonthNoPaymentDays,");
                }
                sbErp.AppendFormat(" ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers ,");
                // Checks whether the voucher type has an ITCEligible field. The answer decides
                // both the column selected here and the ITCEligible filter in the WHERE clause.
                bool bITCEligibleFld = objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "ITCEligible", 1, ref sErrMsg);
                if (sBType == "CN-Purchase")
                {
                    // Only CN-Purchase reads the header's ITCEligible; other types, and vouchers
                    // without the field, report 0.
                    if (bITCEligibleFld)
                    {
                        sbErp.AppendFormat(@"ISNULL(theader.ITCEligible, 0) ITCEligible,");
                        // sColumnsGroupBy is a by-value parameter, so this addition only affects
                        // the GROUP BY built by this call.
                        sColumnsGroupBy += ",theader.ITCEligible ";
                    }
                    else
                    {
                        sbErp.AppendFormat(@"0 ITCEligible,");
                    }
                }
                else
                {
                    sbErp.AppendFormat(@"0 ITCEligible,");
                }
                // Adjusted-invoice, reason and place-of-supply columns are emitted for base-type
                // vouchers, or for any type when iEnableCrDrBodyFldsQuery is 0 or less. The vState
                // join and the GROUP BY entries use the same test.
                if (iEnableCrDrBodyFldsQuery <= 0 || plstCRDRType.Where(x => x.ID == iVoucherType).Count() > 0)
                {
                    // inum is split at the first colon, so 'SI:42' gives AdjInvVt 'SI' and
                    // AdjInvNo '42'. Without a colon CHARINDEX is 0, so AdjInvVt is empty and
                    // AdjInvNo is the whole text. ValidAdjInvNo is always 1.
                    sbErp.AppendFormat("CASE WHEN (ISNULL(theader.inum, '') <> '') THEN (SUBSTRING(theader.inum,0,CHARINDEX(':',theader.inum))) ELSE '' END as AdjInvVt,", iYearId);
                    sbErp.AppendFormat("CASE WHEN (ISNULL(theader.inum, '') <> '') THEN (SUBSTRING(theader.inum,CHARINDEX(':',theader.inum) + 1,LEN(theader.inum))) ELSE '' END as AdjInvNo,1 ValidAdjInvNo,", iYearId);
                    // AdjInvValue is the absolute header val rounded to two decimals. PreGST is
                    // 'Y' only when idt is below 132187905; a null idt gives 'N'.
                    sbErp.AppendFormat("dbo.fGST_GetDateMonth(theader.idt) AdjInvDate,CAST(ISNULL(ABS(theader.val),0) as decimal(20,2)) AdjInvValue,CASE WHEN (theader.idt < 132187905) THEN 'Y' ELSE 'N' END as PreGST,", iYearId);
                    // ReasonForIssuingNote values 0 to 5 map to fixed labels. A null counts as 0
                    // (Sales Return), and anything else is 'Others'.
                    sbErp.AppendFormat("CASE WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 0) THEN 'Sales Return' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 1) THEN 'Post sale discount' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 2) THEN 'Deficiency in service' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 3) THEN 'Correction in invoice' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 4) THEN 'Change in POS' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 5) THEN 'Finalization of Provisional assessment' ELSE 'Others' END as ReasonIssueNote,", iYearId);

                    // Place of supply uses GSTINState with bValidateGSTIN and PlaceofSupply
                    // otherwise. The vState join and the GROUP BY make the same choice and must
                    // stay in step with this one.
                    if (bValidateGSTIN)
                    {
                        sbErp.AppendFormat("CASE WHEN (ISNULL(theader.GSTINState,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply,CASE WHEN (vState.TIN IS NULL OR  vState.TIN = '') THEN 0 ELSE vState.TIN END as iPlaceofSupply,CASE WHEN ((ISNULL(theader.GSTINState, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply,", iYearId);
                    }
                    else
                    {
                        sbErp.AppendFormat("CASE WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply,CASE WHEN (vState.TIN IS NULL OR  vState.TIN = '') THEN 0 ELSE vState.TIN END as iPlaceofSupply,CASE WHEN ((ISNULL(theader.PlaceofSupply, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply,", iYearId);
                    }
                }
                // CVState and CViState describe the party's own GST state through the vAcctState
                // join; an empty TIN is read as 0.
                sbErp.AppendFormat("CASE WHEN (ISNULL(bookac.GSTStateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS CVState, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as CViState,", iYearId);
                // The document kind is taken from the voucher type's high byte (type & 0xff00).
                // Values not listed give an empty string.
                sbErp.AppendFormat("CASE WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (3840)) THEN 'Debit Note' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4096)) THEN 'Credit Note' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4864)) THEN 'Refund Voucher' ELSE '' END as NatureofDocument,", iYearId);
                // The CASE is tested in order, so 3840, 1792, 6400 and 2048 all give 'D'. 'C'
                // comes only from 4096, and 4864 gives 'R'.
                sbErp.AppendFormat("CASE WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (3840,1792,6400,2048)) THEN 'D' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4096,1792,6400,2048)) THEN 'C' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4864)) THEN 'R' ELSE '' END as DocType,", iYearId);

                // ValidInvValue is 1 when the absolute mAmount2 summed over the group is above
                // zero.
                sbErp.AppendFormat("CASE WHEN(ISNULL(CAST(SUM(ABS(tCore_Data_{0}.mAmount2)) as decimal(20, 2)), 0) > 0) THEN 1 ELSE 0 END as ValidInvValue,", iYearId);
                sbErp.AppendFormat("", iYearId);

                // In the base-type branch, product columns come from the line's product,
                // InclusiveTax is fixed at 0, and tax columns are read from the mapped fields.
                if (plstCRDRType.Where(x => x.ID == iVoucherType).Count() > 0)
                {
                    sbErp.AppendFormat("0 InclusiveTax,ISNULL(vmCore_Product.sName, '') Product,ISNULL(vmCore_Product.sCode, '') ProductCode,");
                    // With HSN-based item types, a product is a Service when its HSNSAC starts
                    // with '99' (CHARINDEX returns 1); otherwise iProductType 1 means Service. A
                    // missing product becomes Goods in both cases.
                    if (objBLGen.IsItemtypeHSNcodeEnabled(iCompId))
                    {
                        sbErp.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(vmCore_Product.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                    }
                    else
                    {
                        sbErp.AppendFormat(" CASE WHEN (vmCore_Product.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                    }
                    // ProductCategory 0 or null is Normal, 1 to 5 map to the listed labels, and
                    // other values give an empty string.
                    sbErp.AppendFormat("CASE WHEN (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0)) THEN 'Normal' WHEN (vmCore_Product.ProductCategory = 1) THEN 'Capital Goods' WHEN (vmCore_Product.ProductCategory = 2) THEN 'Exempted' WHEN(vmCore_Product.ProductCategory = 3) THEN 'Non-GST' WHEN(vmCore_Product.ProductCategory = 4) THEN 'Reverse Charge' WHEN (vmCore_Product.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,");
                    // EComProduct is read from the product only when the preference is on and
                    // sBType is CN-Sales or DN-Sales. In that case the column joins the GROUP BY
                    // as well.
                    if (objPref.bEnableSectionNineFive && (sBType == "CN-Sales" ||
                                                            sBType == "DN-Sales"))
                    {
                        sbErp.Append(@"CASE WHEN (ISNULL(vmCore_Product.EComProduct, 0) = 1) THEN 'Sec 9(5) notified' ELSE 'NA' END as EComProduct,");
                        sColGroupByCr += ",vmCore_Product.EComProduct";
                    }
                    else
                    {
                        sbErp.Append(@"'NA' EComProduct,");
                    }
                    // Units is whatever dbo.fGST_GetFUnits returns for the product's default base
                    // unit name, which is also returned raw as FUnits.
                    sbErp.AppendFormat(" ISNULL(vmCore_Product.HSNSAC, '') HSN,ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) Units,", iYearId);
                    // TypeofPurchase is labelled only for CN-Purchase and DN-Purchase. Values 0 to
                    // 5 have their own labels, any other value becomes the Section 17(5) label,
                    // and a missing tbody row gives an empty string.
                    if (sBType == "CN-Purchase" || sBType == "DN-Purchase")
                    {
                        sbErp.AppendFormat("CASE WHEN (tbody.TypeofPurchase IS NULL) THEN '' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ", iYearId);
                        // The labelled column is not aggregated, so its source is grouped.
                        sColGroupByCr += ",tbody.TypeofPurchase";
                    }
                    else
                    {
                        sbErp.AppendFormat("'' TypeofPurchase,");
                    }
                    // With bReportTransCurrency the mapped amounts are used as stored. The else
                    // branch multiplies every amount by the line's exchange rate, which defaults
                    // to 1.
                    if (objPref.bReportTransCurrency)
                    {
                        // The branches are tried in this order: IGST with CGST or SGST, then IGST
                        // alone, then both CGST and SGST, else zero taxes. Only CGST, or only
                        // SGST, without IGST falls to the last case.
                        if ((!string.IsNullOrEmpty(sFAV) || !string.IsNullOrEmpty(sFV)) && !string.IsNullOrEmpty(sFR))
                        {
                            // Amount columns are derived from rate columns by replacing 'Input'
                            // with 'Val' everywhere in the reference, so tbl_7.IGSTInput becomes
                            // tbl_7.IGSTVal. Mapped rate and amount columns must follow that
                            // naming, and table names must not contain 'Input'.
                            sbErp.AppendFormat("CAST(ISNULL(" + sFR + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(" + sFR.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + sFAV + ",0) as decimal(10,3)) CGSTRate,CAST(ISNULL(" + sFAV.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sFV + ",0) as decimal(10,3)) SGSTRate,CAST(ISNULL(" + sFV.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,");
                            if (string.IsNullOrEmpty(sFActVal))
                            {
                                // Without a txval mapping, TaxableValue is 100 / rate * tax over
                                // the group, so an IGST rate of 18 and amount of 180 give 1000.00.
                                // When the IGST rate is 0, the CGST plus SGST rates and amounts
                                // are used. A zero rate or tax yields 0 through NULLIF and ISNULL.
                                sbErp.AppendFormat("CASE WHEN (ISNULL(" + sFR + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sFR + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sFR.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sFAV + ") as decimal(20, 2)) + cast(SUM(" + sFV + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sFAV.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sFV.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,", iYearId);

                                // InvValue is the tax plus that derived taxable value, for example
                                // 180 + 1000 = 1180.00. When every mapped rate on the line is 0,
                                // the line's absolute mAmount2 is used instead.
                                sbErp.AppendFormat("CASE WHEN ((ISNULL(" + sFR + ",0) + ISNULL(" + sFAV + ",0) + ISNULL(" + sFV + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sFR + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + sFR.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sFR + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sFR.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + sFAV.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sFV.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sFAV + ") as decimal(20, 2)) + cast(SUM(" + sFV + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sFAV.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sFV.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                            }
                            else
                            {
                                // With a txval mapping, InvValue is the tax plus the Val column of
                                // the taxable-value field instead of the derived base.
                                sbErp.AppendFormat("CASE WHEN ((ISNULL(" + sFR + ",0) + ISNULL(" + sFAV + ",0) + ISNULL(" + sFV + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sFR + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + sFR.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sFActVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + sFAV.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sFV.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sFActVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iYearId);
                            }
                            // Each non-aggregated mapped expression selected above is added to
                            // sColGroupByCr in the same ISNULL form. Changing a selected
                            // expression without changing its entry here breaks the GROUP BY.
                            sColGroupByCr = sColGroupByCr + ",ISNULL(" + sFR + ",0),ISNULL(" + sFAV + ",0),ISNULL(" + sFV + ",0),ISNULL(" + sFR.Replace("Input", "Val") + ",0),ISNULL(" + sFAV.Replace("Input", "Val") + ",0),ISNULL(" + sFV.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sFR))
                        {
                            // IGST only: the CGST and SGST columns are zero literals, and only the
                            // IGST rate and amount need grouping.
                            sbErp.AppendFormat("CAST(ISNULL(" + sFR + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(" + sFR.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,");
                            if (string.IsNullOrEmpty(sFActVal))
                            {
                                sbErp.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sFR + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sFR.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,", iYearId);
                                sbErp.AppendFormat("CASE WHEN (ISNULL(" + sFR + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sFR.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sFR + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sFR.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYearId);
                            }
                            else
                            {
                                sbErp.AppendFormat("CASE WHEN (ISNULL(" + sFR + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sFR.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sFActVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ,0)) END as InvValue,", iYearId);
                            }
                            sColGroupByCr += ",ISNULL(" + sFR + ",0),ISNULL(" + sFR.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sFAV) && !string.IsNullOrEmpty(sFV))
                        {
                            // CGST and SGST without IGST: the IGST columns are zeros, and
                            // TaxableValue uses the combined rate, so 9 + 9 with 90 + 90 gives
                            // 1000.00.
                            sbErp.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(" + sFAV + ",0) as decimal(20,2)) CGSTRate,CAST(ISNULL(" + sFAV.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sFV + ",0) as decimal(20,2)) SGSTRate,CAST(ISNULL(" + sFV.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,");
                            if (string.IsNullOrEmpty(sFActVal))
                            {
                                sbErp.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sFAV + ") as decimal(20, 2)) + cast(SUM(" + sFV + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sFAV.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sFV.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,", iYearId);
                                sbErp.AppendFormat("CASE WHEN ((ISNULL(" + sFAV + ",0) + ISNULL(" + sFV + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sFAV.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sFV.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sFAV + ") as decimal(20, 2)) + cast(SUM(" + sFV + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sFAV.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sFV.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iYearId);
                            }
                            else
                            {
                                sbErp.AppendFormat("CASE WHEN ((ISNULL(" + sFAV + ",0) + ISNULL(" + sFV + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sFAV.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sFV.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sFActVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                            }
                            sColGroupByCr = sColGroupByCr + ",ISNULL(" + sFAV + ",0),ISNULL(" + sFV + ",0),ISNULL(" + sFAV.Replace("Input", "Val") + ",0),ISNULL(" + sFV.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            // When no tax mapping is usable, all six tax columns are zero
                            // literals.
                            sbErp.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,");
                        }
                        // A txval mapping always supplies TaxableValue directly. Without one, a
                        // zero TaxableValue is added here only when no tax field is mapped either.
                        if (!string.IsNullOrEmpty(sFActVal))
                        {
                            sbErp.AppendFormat("CAST(ISNULL(" + sFActVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,", iYearId);
                            sColGroupByCr = sColGroupByCr + ",ISNULL(" + sFActVal.Replace("Input", "Val") + ",0)";
                        }
                        else if (string.IsNullOrEmpty(sFAV) && string.IsNullOrEmpty(sFV) && string.IsNullOrEmpty(sFR) && string.IsNullOrEmpty(sFActVal))
                        {
                            sbErp.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ");
                        }
                        // Cess is the sum of the Val columns of every mapped cess field (csrt,
                        // CesNonAdVal, StateCes, StateCesNonAdvlAmt). CessRate comes only from the
                        // csrt rate column.
                        List<string> lstAddVal = new List<string>();
                        if (!string.IsNullOrEmpty(sFAdVal))
                        {
                            lstAddVal.Add("CAST(ISNULL(" + sFAdVal.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sbErp.Append("CAST(ISNULL(" + sFAdVal + ",0) as decimal(20,2)) CessRate,");
                            sColGroupByCr = sColGroupByCr + ",ISNULL(" + sFAdVal + ",0),ISNULL(" + sFAdVal.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            // Without a csrt mapping, CessRate is a zero literal.
                            sbErp.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                        }
                        if (!string.IsNullOrEmpty(sFOV))
                        {
                            lstAddVal.Add("CAST(ISNULL(" + sFOV.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sColGroupByCr = sColGroupByCr + ",ISNULL(" + sFOV.Replace("Input", "Val") + ",0)";
                        }
                        if (!string.IsNullOrEmpty(sFOP))
                        {
                            lstAddVal.Add("CAST(ISNULL(" + sFOP.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sColGroupByCr = sColGroupByCr + ",ISNULL(" + sFOP + ",0),ISNULL(" + sFOP.Replace("Input", "Val") + ",0)";
                        }
                        if (!string.IsNullOrEmpty(sFCessP))
                        {
                            lstAddVal.Add("CAST(ISNULL(" + sFCessP.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sColGroupByCr = sColGroupByCr + ",ISNULL(" + sFCessP.Replace("Input", "Val") + ",0)";
                        }
                        if (lstAddVal.Count > 0)
                        {
                            // Two mapped parts give (CAST(...) + CAST(...)) Cess; with none, Cess
                            // is a zero literal. No comma follows Cess, so the next fragment
                            // supplies its own separator.
                            string sAddCol = "(" + String.Join(@" + ", lstAddVal) + ")";
                            sbErp.AppendFormat(@"{0} Cess ", sAddCol);
                        }
                        else
                        {
                            sbErp.Append(@"CAST(ISNULL(0,0) as decimal(20,2)) Cess ");
                        }
                        sColGroupByCr += ",mCurrency.fExchangeRate";
                    }
                    else
                    {
                        if ((!string.IsNullOrEmpty(sFAV) || !string.IsNullOrEmpty(sFV)) && !string.IsNullOrEmpty(sFR))
                        {
                            // This follows the same branch structure as above, but each amount is
                            // multiplied by ISNULL(fExchangeRate, 1) before rounding, so 180 at
                            // rate 2 gives IGST 360.00. Rate columns are not converted.
                            sbErp.AppendFormat("CAST(ISNULL(" + sFR + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sFR.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + sFAV + ",0) as decimal(10,3)) CGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sFAV.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sFV + ",0) as decimal(10,3)) SGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sFV.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,");
                            if (string.IsNullOrEmpty(sFActVal))
                            {
                                // TaxableValue divides by the summed rate and multiplies by the
                                // converted summed tax, so at rate 2 the earlier base of 1000
                                // becomes 100 / 18 * 360 = 2000.00.
                                sbErp.AppendFormat("CASE WHEN (ISNULL(" + sFR + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sFR + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sFR.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sFAV + ") as decimal(20, 2)) + cast(SUM(" + sFV + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sFAV.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sFV.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,", iYearId);

                                sbErp.AppendFormat("CASE WHEN ((ISNULL(" + sFR + ",0) + ISNULL(" + sFAV + ",0) + ISNULL(" + sFV + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sFR + ",0) > 0) THEN ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sFR.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sFR + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sFR.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sFAV.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sFV.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sFAV + ") as decimal(20, 2)) + cast(SUM(" + sFV + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sFAV.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sFV.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                            }
                            else
                            {
                                sbErp.AppendFormat("CASE WHEN ((ISNULL(" + sFR + ",0) + ISNULL(" + sFAV + ",0) + ISNULL(" + sFV + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sFR + ",0) > 0) THEN ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sFR.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sFActVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sFAV.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sFV.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sFActVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iYearId);
                            }
                            sColGroupByCr = sColGroupByCr + ",ISNULL(" + sFR + ",0),ISNULL(" + sFAV + ",0),ISNULL(" + sFV + ",0),ISNULL(" + sFR.Replace("Input", "Val") + ",0),ISNULL(" + sFAV.Replace("Input", "Val") + ",0),ISNULL(" + sFV.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sFR))
                        {
                            sbErp.AppendFormat("CAST(ISNULL(" + sFR + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sFR.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,");
                            if (string.IsNullOrEmpty(sFActVal))
                            {
                                sbErp.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sFR + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sFR.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,", iYearId);
                                sbErp.AppendFormat("CASE WHEN (ISNULL(" + sFR + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sFR.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sFR + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sFR.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYearId);
                            }
                            else
                            {
                                sbErp.AppendFormat("CASE WHEN (ISNULL(" + sFR + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sFR.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sFActVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ,0)) END as InvValue,", iYearId);
                            }
                            sColGroupByCr += ",ISNULL(" + sFR + ",0),ISNULL(" + sFR.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sFAV) && !string.IsNullOrEmpty(sFV))
                        {
                            sbErp.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(" + sFAV + ",0) as decimal(20,2)) CGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sFAV.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sFV + ",0) as decimal(20,2)) SGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sFV.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,");
                            if (string.IsNullOrEmpty(sFActVal))
                            {
                                sbErp.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sFAV + ") as decimal(20, 2)) + cast(SUM(" + sFV + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sFAV.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sFV.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,", iYearId);
                                sbErp.AppendFormat("CASE WHEN ((ISNULL(" + sFAV + ",0) + ISNULL(" + sFV + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sFAV.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sFV.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sFAV + ") as decimal(20, 2)) + cast(SUM(" + sFV + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sFAV.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sFV.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iYearId);
                            }
                            else
                            {
                                sbErp.AppendFormat("CASE WHEN ((ISNULL(" + sFAV + ",0) + ISNULL(" + sFV + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sFAV.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sFV.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sFActVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                            }
                            sColGroupByCr = sColGroupByCr + ",ISNULL(" + sFAV + ",0),ISNULL(" + sFV + ",0),ISNULL(" + sFAV.Replace("Input", "Val") + ",0),ISNULL(" + sFV.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sbErp.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,");
                        }
                        if (!string.IsNullOrEmpty(sFActVal))
                        {
                            // A mapped taxable value is converted with the same exchange rate.
                            sbErp.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sFActVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,", iYearId);
                            sColGroupByCr = sColGroupByCr + ",ISNULL(" + sFActVal.Replace("Input", "Val") + ",0)";
                        }
                        else if (string.IsNullOrEmpty(sFAV) && string.IsNullOrEmpty(sFV) && string.IsNullOrEmpty(sFR) && string.IsNullOrEmpty(sFActVal))
                        {
                            sbErp.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ");
                        }
                        List<string> lstOfAddVal = new List<string>();
                        if (!string.IsNullOrEmpty(sFAdVal))
                        {
                            // Each cess part is converted before the parts are added into Cess.
                            lstOfAddVal.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sFAdVal.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sbErp.Append("CAST(ISNULL(" + sFAdVal + ",0) as decimal(20,2)) CessRate,");
                            sColGroupByCr = sColGroupByCr + ",ISNULL(" + sFAdVal + ",0),ISNULL(" + sFAdVal.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sbErp.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                        }
                        if (!string.IsNullOrEmpty(sFOV))
                        {
                            lstOfAddVal.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sFOV.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sColGroupByCr = sColGroupByCr + ",ISNULL(" + sFOV.Replace("Input", "Val") + ",0)";
                        }
                        if (!string.IsNullOrEmpty(sFOP))
                        {
                            lstOfAddVal.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sFOP.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sColGroupByCr = sColGroupByCr + ",ISNULL(" + sFOP + ",0),ISNULL(" + sFOP.Replace("Input", "Val") + ",0)";
                        }
                        if (!string.IsNullOrEmpty(sFCessP))
                        {
                            lstOfAddVal.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sFCessP.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sColGroupByCr = sColGroupByCr + ",ISNULL(" + sFCessP.Replace("Input", "Val") + ",0)";
                        }
                        if (lstOfAddVal.Count > 0)
                        {
                            string sAddCol = "(" + String.Join(@" + ", lstOfAddVal) + ")";
                            sbErp.AppendFormat(@"{0} Cess ", sAddCol);
                        }
                        else
                        {
                            sbErp.Append(@"CAST(ISNULL(0,0) as decimal(20,2)) Cess ");
                        }
                        // In this mode fExchangeRate appears outside aggregates, so it has to be
                        // grouped.
                        sColGroupByCr += ",mCurrency.fExchangeRate";
                    }
                    // Grouping by iSerialNo keeps each voucher line as its own x row, even when
                    // lines share every other value.
                    sColGroupByCr += string.Format(",tCore_Data_{0}.iSerialNo", iYearId);
                    // Base-type vouchers also join the body and footer screen-data tables, on
                    // iBodyId and iHeaderId respectively.
                    sjoinAdd = String.Format(@" LEFT JOIN tCore_IndtaBodyScreenData_{0} ON tCore_IndtaBodyScreenData_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                    sjoinAdd += String.Format(@" LEFT JOIN tCore_IndtaFooterScreenData_{0} ON tCore_IndtaFooterScreenData_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                }
                else
                {
                    // In the tbody branch, tax amounts come from the irt, crt, srt and csrt
                    // columns of the voucher type's body table. With iEnableCrDrBodyFldsQuery
                    // above 0 no tax columns are emitted here, and only what sColumns adds is
                    // selected.
                    if (iEnableCrDrBodyFldsQuery <= 0)
                    {
                        // In transaction-currency mode the base amount is mFxAmount2 from the
                        // currency row, and taxes are not converted.
                        if (objPref.bReportTransCurrency)
                        {
                            sbErp.AppendFormat("ISNULL(theader.InclusiveTax,0) InclusiveTax,'' Product,'' ProdType,'' ProdCategory,'NA' EComProduct,");
                            if (sBType == "CN-Purchase" || sBType == "DN-Purchase")
                            {
                                sbErp.AppendFormat("CASE WHEN (tbody.TypeofPurchase IS NULL) THEN '' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ", iYearId);
                                sColGroupByCr += ",tbody.TypeofPurchase";
                            }
                            else
                            {
                                sbErp.AppendFormat("'' TypeofPurchase,");
                            }
                            // For these vouchers HSN is the literal 'Y' and both units columns are
                            // empty.
                            sbErp.AppendFormat("'Y' HSN,'' Units,'' FUnits,");
                            string sisinsuppvalyn = string.Empty;
                            string sbycess = string.Empty;
                            string sbyaddv = string.Empty;
                            // Reads the voucher type's three posting switches into sbyCess,
                            // sbyRtSup and sbyAddV; they choose the tax-inclusive formulas below.
                            objBLGen.GetBodyFieldsPostAccountsValue(iVoucherType, ref sbyCess, ref sbyRtSup, ref sbyAddV, ref sErrMsg);
                            // When sbyAddV is YES, the absolute csrt is added into the divisor of
                            // the tax-inclusive formulas.
                            if (sbyAddV == "YES")
                            {
                                sbycess = "+ CAST(ABS(tbody.csrt) as decimal(20,5))";
                            }
                            // sisinsuppvalyn becomes "NO" only when both switches are NO;
                            // otherwise it stays empty, and TaxableValue keeps the full amount.
                            if (sbyCess == "NO" && sbyRtSup == "NO")
                            {
                                sisinsuppvalyn = sbyCess;
                            }
                            // When the body has a GSTRate field, a positive GSTRate overrides the
                            // derived rates. With irt above 0, IGSTRate is GSTRate; otherwise CGST
                            // and SGST rates are each half of it (18 gives 9 and 9) and IGSTRate
                            // is 0.
                            if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "GSTRate", 0, ref sErrMsg))
                            {
                                // Tax-exclusive rates are 100 * tax / amount, so 180 over 1000
                                // gives 18. Tax-inclusive with the switch NO removes the taxes
                                // first: 180 / (1180 - 180) * 100 = 18. With the switch YES the
                                // taxes are added to the amount and then subtracted, so an
                                // IGST-only line gives 180 / (1000 + 180 - 180) * 100 = 18. A zero
                                // amount gives 0.
                                sbErp.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) > 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sbyRtSup + "' = 'NO' OR '" + sbyRtSup + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sbycess + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as IGSTRate,", iYearId);
                                sbErp.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sbyCess + "' = 'NO' OR '" + sbyCess + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sbycess + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as CGSTRate,", iYearId);
                                sbErp.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sbyCess + "' = 'NO' OR '" + sbyCess + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sbycess + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as SGSTRate,", iYearId);
                                // GSTRate is selected outside aggregates, so it is grouped.
                                sColGroupByCr += ",tbody.GSTRate";
                            }
                            else
                            {
                                // Without a GSTRate field every rate is derived. IGST follows
                                // sbyRtSup, while CGST and SGST follow sbyCess.
                                sbErp.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sbyRtSup + "' = 'NO' OR '" + sbyRtSup + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sbycess + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as IGSTRate,", iYearId);
                                sbErp.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sbyCess + "' = 'NO' OR '" + sbyCess + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sbycess + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CGSTRate,", iYearId);
                                sbErp.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sbyCess + "' = 'NO' OR '" + sbyCess + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sbycess + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as SGSTRate,", iYearId);
                            }
                            // CessRate follows sbyAddV and, in the tax-inclusive case, subtracts
                            // all four taxes.
                            sbErp.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sbyAddV + "' = 'NO' OR '" + sbyAddV + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sbycess + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CessRate,", iYearId);
                            // InvValue is the summed absolute base amount. TaxableValue removes
                            // all four taxes only for tax-inclusive lines when sisinsuppvalyn is
                            // NO, so 1180 - (90 + 90 + 0 + 0) = 1000.00. In every other case it is
                            // the base amount unchanged.
                            sbErp.AppendFormat("ISNULL(CAST(SUM(ABS(mCurrency.mFxAmount2)) as decimal(20, 2)), 0) InvValue, CAST(ISNULL((CASE WHEN (ISNULL(theader.InclusiveTax,0) = 1 AND '" + sisinsuppvalyn + "' = 'NO') THEN (CAST(ISNULL(SUM(ABS(mCurrency.mFxAmount2)), 0) as decimal(20,5)) - (CAST(ISNULL(tbody.crt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.srt, 0) as decimal(20,5))+ CAST(ISNULL(tbody.irt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.csrt, 0) as decimal(20,5)))) ELSE (CAST(ISNULL(SUM(ABS(mCurrency.mFxAmount2)), 0) as decimal(20,5)) " + sbyaddv + ") END),0) as decimal(20,2)) TaxableValue,", iYearId);


                            // Tax amounts are the stored line values rounded to two decimals, and
                            // Cess is summed over the group. No comma follows Cess.
                            sbErp.AppendFormat("CAST(ISNULL(tbody.crt, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(tbody.srt, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(tbody.irt, 0) as decimal(20, 2)) as IGST,CAST(SUM(ISNULL(tbody.csrt,0)) as decimal(20,2)) Cess ", iYearId);
                            // The currency row's columns and InclusiveTax appear outside
                            // aggregates here, so they are grouped.
                            sColGroupByCr += ",mCurrency.fExchangeRate,mCurrency.mFxAmount2";
                            sColGroupByCr += ",theader.InclusiveTax";
                        }
                        else
                        {
                            sbErp.AppendFormat("ISNULL(theader.InclusiveTax,0) InclusiveTax,'' Product,'' ProdType,'' ProdCategory,'NA' EComProduct,");
                            if (sBType == "CN-Purchase" || sBType == "DN-Purchase")
                            {
                                sbErp.AppendFormat("CASE WHEN (tbody.TypeofPurchase IS NULL) THEN '' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ", iYearId);
                                sColGroupByCr += ",tbody.TypeofPurchase";
                            }
                            else
                            {
                                sbErp.AppendFormat("'' TypeofPurchase,");
                            }
                            sbErp.AppendFormat("'Y' HSN,'' Units,'' FUnits,");
                            string sisinsuppvalyn = string.Empty;
                            string sbycess = string.Empty;
                            string sbyaddv = string.Empty;
                            // Base-currency mode repeats the same formulas with the line's
                            // mAmount2 as the base and every tax multiplied by
                            // ISNULL(fExchangeRate, 1), so irt 90 at rate 2 counts as 180.
                            objBLGen.GetBodyFieldsPostAccountsValue(iVoucherType, ref sbyCess, ref sbyRtSup, ref sbyAddV, ref sErrMsg);
                            if (sbyAddV == "YES")
                            {
                                // The optional cess term in the divisor is converted as well.
                                sbycess = "+ CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))";
                            }
                            if (sbyCess == "NO" && sbyRtSup == "NO")
                            {
                                sisinsuppvalyn = sbyCess;
                            }
                            if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "GSTRate", 0, ref sErrMsg))
                            {
                                sbErp.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) > 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sbyRtSup + "' = 'NO' OR '" + sbyRtSup + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sbycess + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as IGSTRate,", iYearId);
                                sbErp.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sbyCess + "' = 'NO' OR '" + sbyCess + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sbycess + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as CGSTRate,", iYearId);
                                sbErp.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sbyCess + "' = 'NO' OR '" + sbyCess + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sbycess + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as SGSTRate,", iYearId);
                                sColGroupByCr += ",tbody.GSTRate";
                            }
                            else
                            {
                                sbErp.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sbyRtSup + "' = 'NO' OR '" + sbyRtSup + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sbycess + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as IGSTRate,", iYearId);
                                sbErp.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sbyCess + "' = 'NO' OR '" + sbyCess + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sbycess + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CGSTRate,", iYearId);
                                sbErp.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sbyCess + "' = 'NO' OR '" + sbyCess + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sbycess + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as SGSTRate,", iYearId);
                            }
                            sbErp.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sbyAddV + "' = 'NO' OR '" + sbyAddV + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sbycess + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CessRate,", iYearId);
                            sbErp.AppendFormat("ISNULL(CAST(SUM(ABS(tCore_Data_{0}.mAmount2)) as decimal(20, 2)), 0) InvValue, CAST(ISNULL((CASE WHEN (ISNULL(theader.InclusiveTax,0) = 1 AND '" + sisinsuppvalyn + "' = 'NO') THEN (CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)), 0) as decimal(20,5)) - (CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.crt, 0) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.srt, 0) as decimal(20,5))+ CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.irt, 0) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.csrt, 0) as decimal(20,5)))) ELSE (CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)), 0) as decimal(20,5)) " + sbyaddv + ") END),0) as decimal(20,2)) TaxableValue,", iYearId);
                            sbErp.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.crt, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.srt, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.irt, 0) as decimal(20, 2)) as IGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * SUM(ISNULL(tbody.csrt,0)) as decimal(20,2)) Cess ", iYearId);
                            sColGroupByCr += ",mCurrency.fExchangeRate";
                            sColGroupByCr += ",theader.InclusiveTax";
                        }
                    }
                    // Both tbody modes group by the line serial and the four raw tax columns,
                    // which also means sColGroupByCr is never empty by the time it is appended.
                    sColGroupByCr += string.Format(",tCore_Data_{0}.iSerialNo", iYearId);
                    sColGroupByCr += ",ISNULL(tbody.irt, 0),ISNULL(tbody.crt, 0),ISNULL(tbody.srt, 0),ISNULL(tbody.csrt, 0)";
                }
                // sColumns is appended with a trailing comma. In the branches above it follows
                // Cess with no separator, so there it must open with its own comma. With no
                // sColumns a lone comma is written, except when neither branch emitted columns,
                // because the text already ends with a comma.
                if (!string.IsNullOrEmpty(sColumns.Trim()))
                {
                    sbErp.AppendFormat(sColumns.Substring(0) + ",");
                }
                else if (iEnableCrDrBodyFldsQuery <= 0 || plstCRDRType.Where(x => x.ID == iVoucherType).Count() > 0)
                {
                    sbErp.AppendFormat(",");
                }
                // BusinessType uses the 0/1/2 mapping, with every other value becoming IMP. URType
                // gives B2B, B2CL or an empty string.
                sbErp.AppendFormat(" CASE WHEN(ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN(ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(bookac.BusinessTypes, 0) = 2) THEN 'EXP' ELSE 'IMP' END as BusinessType,CASE WHEN(ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN(ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2CL' ELSE '' END as URType ", iYearId);
                sbErp.AppendFormat(@" FROM tCore_Header_{0}", iYearId);
                sbErp.AppendFormat(@" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                sbErp.AppendFormat(@" LEFT JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);
                // Header and body tables are per voucher type and year, so type 5 in year 7 gives
                // tCore_HeaderData5_7 and tCore_Data5_7, aliased theader and tbody.
                sbErp.AppendFormat(@" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVoucherType, iYearId);
                sbErp.AppendFormat(@" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", iVoucherType, iYearId);
                if (!String.IsNullOrEmpty(sjoinAdd))
                {
                    sbErp.AppendFormat(sjoinAdd);
                }
                // With bSubLedger the party is the sub-ledger in tag column iTag50 of the line;
                // otherwise it is the line's iBookNo account. vAcct below is the line's iCode
                // account.
                if (bSubLedger)
                {
                    sbErp.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", iYearId);
                    sbErp.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", iYearId, 50);
                }
                else
                {
                    sbErp.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iBookNo", iYearId);
                }
                sbErp.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iCode", iYearId);
                // vState joins on GSTINState or PlaceofSupply, matching the columns chosen
                // earlier, and is joined only when those columns are emitted.
                if (iEnableCrDrBodyFldsQuery <= 0 || plstCRDRType.Where(x => x.ID == iVoucherType).Count() > 0)
                {
                    if (bValidateGSTIN)
                    {
                        sbErp.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.GSTINState", iYearId);
                    }
                    else
                    {
                        sbErp.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.PlaceofSupply", iYearId);
                    }
                }
                // The party's own state, the line's inventory row and its product are always
                // joined, so the product filter and GROUP BY entries work for every branch.
                sbErp.AppendFormat(" LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = bookac.GSTStateName", iYearId);
                sbErp.AppendFormat(" LEFT JOIN tCore_Indta_{0} ON tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sbErp.AppendFormat(" LEFT JOIN vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{0}.iProduct", iYearId);

                // These join the currency row and the reference row of each line. refrn is a LEFT
                // join, but the WHERE clause keeps only lines whose reference type is 0 or
                // missing.
                sbErp.AppendFormat(@" LEFT JOIN tCore_Data_FX_{1} mCurrency ON mCurrency.iBodyId = tCore_Data_{1}.iBodyId", iVoucherType, iYearId);
                sbErp.AppendFormat(@" LEFT JOIN tCore_Refrn_{0} refrn ON refrn.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sbErp.AppendFormat(@" ");

                // sTbljoin is spliced raw between the joins and the WHERE clause, and can use any
                // alias defined above.
                sbErp.AppendFormat(@" "+ sTbljoin + @" ");
                // sSEDate goes in as a format argument, so braces inside it are not interpreted.
                sbErp.AppendFormat(@" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2}", sSEDate, iYearId, iVoucherType);
                // Only type-0 references, or lines with no reference row at all, are kept in x.
                sbErp.Append(@" AND (ISNULL(refrn.iRefType,0) = 0)");
                // With a month end, only vouchers dated more than 180 days before it remain; 181
                // days passes and exactly 180 does not.
                if ((iMonthEndDate > 0))
                {
                    sbErp.AppendFormat(@" AND (DATEDIFF(DAY, dbo.IntToDate(tCore_Header_{0}.iDate), dbo.IntToDate({1})) > 180)", iYearId, iMonthEndDate);
                }
                // Only lines whose TypeofPurchase is 3, 4 or 5 are kept. A missing value counts as
                // 0 and is excluded.
                sbErp.Append(@" AND (ISNULL(tbody.TypeofPurchase, 0) IN (3,4,5))");
                // When the field exists, vouchers with ITCEligible 1 or 2 are excluded. A null
                // counts as 0 and stays.
                if (bITCEligibleFld)
                    sbErp.Append(@" AND (ISNULL(theader.ITCEligible, 0) NOT IN (1,2))");
                // Only lines with iAuthStatus 1, on headers with bVersion 0 and bSuspended 0, are
                // counted.
                sbErp.AppendFormat(@" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                sbErp.AppendFormat(@" AND (tCore_Data_{0}.iType = 0)", iYearId);
                // Products and accounts with a non-zero iTreeId are excluded. Missing ones pass
                // because ISNULL maps them to 0.
                sbErp.AppendFormat(@" AND ISNULL(vmCore_Product.iTreeId, 0) = 0", iYearId);
                sbErp.AppendFormat(@" AND ISNULL(bookac.iTreeId, 0) = 0", iYearId);
                sbErp.AppendFormat(@" AND ISNULL(vAcct.iTreeId, 0) = 0", iYearId);
                // Caller filters are appended raw, so each must start with its own AND or OR; a
                // {0} inside them is replaced by the year id.
                sbErp.AppendFormat(@" " + sCustFilterQry + "", iYearId);
                sbErp.AppendFormat(@" " + sCondition + "", iYearId);

                // This is the base GROUP BY for x. Caller and branch entries follow it, each
                // starting with a comma.
                sbErp.AppendFormat(@" GROUP BY tCore_Header_{0}.iHeaderId,refrn.iRef,refrn.mAmount,tCore_Data_{0}.mAmount2,cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate ", iYearId);

                // A leading comma is added to either list when it lacks one, so both lists may be
                // passed with or without it.
                if (!String.IsNullOrEmpty(sColumnsGroupBy))
                {
                    sbErp.AppendFormat((sColumnsGroupBy.Trim().StartsWith(",") ? sColumnsGroupBy : "," + sColumnsGroupBy) + "");
                }
                sbErp.AppendFormat((sColGroupByCr.Trim().StartsWith(",") ? sColGroupByCr : "," + sColGroupByCr) + "");
                // Party name and GSTIN are grouped from the header or the account, matching the
                // columns chosen at the start of x.
                if (bValidateGSTIN)
                {
                    sbErp.AppendFormat(",theader.VendorName,theader.GSTIN");
                }
                else
                {
                    sbErp.AppendFormat(",bookac.sName,bookac.GSTIN");
                }
                // The account, product and party-state columns used in the select list are grouped
                // for every branch.
                sbErp.AppendFormat(",bookac.sCode,vAcct.sName,bookac.iAccountType,bookac.TypeofTaxpayers,vmCore_Product.sName,vmCore_Product.sCode,vmCore_Product.iProductType,vmCore_Product.ProductCategory,vmCore_Product.HSNSAC,vmCore_Product.iDefaultBaseUnitName,");
                sbErp.AppendFormat(@" bookac.BusinessTypes,bookac.GSTStateName,vAcctState.TIN");
                // State and adjusted-invoice header fields are grouped only when those columns
                // were emitted, under the same test as before.
                if (iEnableCrDrBodyFldsQuery <= 0 || plstCRDRType.Where(x => x.ID == iVoucherType).Count() > 0)
                {
                    if (bValidateGSTIN)
                    {
                        sbErp.AppendFormat(",vState.TIN,theader.inum,theader.idt,theader.val,theader.GSTINState,theader.ReasonForIssuingNote");
                    }
                    else
                    {
                        sbErp.AppendFormat(",vState.TIN,theader.inum,theader.idt,theader.val,theader.PlaceofSupply,theader.ReasonForIssuingNote");
                    }
                }

                // Level y is the signed sum of all reference amounts per header of this voucher
                // type within the date predicate, with no reference-type filter. It is an inner
                // join, so a header without reference rows is dropped.
                sbErp.AppendFormat(")x JOIN (");


                sbErp.AppendFormat("select tCore_Header_{0}.iHeaderId,ISNULL(SUM(refrn.mAmount), 0) PurNetAmount", iYearId);
                sbErp.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                sbErp.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                sbErp.AppendFormat(@" JOIN tCore_Refrn_{0} refrn ON refrn.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sbErp.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2}", sSEDate, iYearId, iVoucherType);
                sbErp.AppendFormat(@" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                sbErp.AppendFormat(@" GROUP BY tCore_Header_{0}.iHeaderId", iYearId);
                sbErp.AppendFormat(@" )y  on y.iHeaderId = x.iHeaderId");
                // u groups by the header-level columns of x, so they must hold the same value on
                // every line of a header. FiledDate is grouped here but is not among the fixed
                // columns of x, so it has to arrive through sColumns.
                sbErp.AppendFormat(@" GROUP BY x.iHeaderId,iNoPaymentDays,iPrevMonthNoPaymentDays,VName,VType,InvNo,InvDate,iDate,PurNetAmount,ITCEligible,FiledDate,PlaceofSupply");
                // Level v gives the largest reference id on each header of the same vouchers, used
                // as the fallback PurRef. A header missing here keeps PurRef 0.
                sbErp.AppendFormat(@" )u LEFT JOIN (");
                sbErp.AppendFormat("select tCore_Header_{0}.iHeaderId,ISNULL(MAX(refrn.iRef),0) PurRetRef", iYearId);
                sbErp.AppendFormat(@" FROM tCore_Header_{0}", iYearId);
                sbErp.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                sbErp.AppendFormat(@" JOIN tCore_Refrn_{0} refrn ON refrn.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sbErp.AppendFormat(@" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2}", sSEDate, iYearId, iVoucherType);
                sbErp.AppendFormat(@" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                sbErp.AppendFormat(@" GROUP BY tCore_Header_{0}.iHeaderId", iYearId);
                sbErp.AppendFormat(@" )v on v.iHeaderId = u.iHeaderId ");
                sbErp.AppendFormat(@" )z ");
                // Level p holds, for vouchers whose masked type equals 4864, the signed reference
                // amounts summed per reference id, plus the largest header id. It is matched
                // against PurRef.
                sbErp.AppendFormat(@" )q LEFT JOIN (");
                sbErp.AppendFormat(@" select MAX(tCore_Header_{0}.iHeaderId) iHeaderId,ISNULL(SUM(refrn.mAmount), 0) PmtAdjustedAmount,refrn.iRef", iYearId);
                sbErp.AppendFormat(@" FROM tCore_Header_{0}", iYearId);
                sbErp.AppendFormat(@" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                sbErp.AppendFormat(@" JOIN tCore_Refrn_{0} refrn ON refrn.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sbErp.AppendFormat(@" WHERE {0} AND tCore_Header_{1}.iVoucherType&0xff00 = 4864", sSEDate, iYearId);
                sbErp.AppendFormat(@" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                sbErp.AppendFormat(@" GROUP BY refrn.iRef");
                sbErp.AppendFormat(@" )p on p.iRef = PurRef");
                // A header is returned only when its level-q reference amount plus the matched p
                // amount is above zero. So 1000 + (-1000) = 0 is dropped, while 1000 + (-600) is
                // kept.
                sbErp.AppendFormat(@" WHERE ((ISNULL(q.PurNewRefAmount,0) + ISNULL(p.PmtAdjustedAmount,0)) > 0)");
                strQry = sbErp.ToString();
                #endregion

                // A null DataSet marks a failed query. The data layer's message is then logged and
                // returned in strError, with a null result.
                DataSet cfs = objBLReg.GetData(strQry, ref sErrMsg, iCompId);
                if (cfs != null)
                {
                    if (cfs.Tables.Count > 0)
                    {
                        dtOutput = cfs.Tables[0];
                    }
                }
                else { FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR3B] Get3B180DaysNoPaymentCreditNotes - Query Error : " + sErrMsg); strError = sErrMsg; return null; }
            }
            catch (Exception ex) { FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR3B] Get3B180DaysNoPaymentCreditNotes : " + ex.Message.ToString()); strError = ex.Message; return null; }
            // Reached only on success; the table is empty when the data set had no tables.
            return dtOutput;
        }



    }
}
