/*
 * Builds and runs one SQL query that lists refund vouchers of the given voucher type together with
 * the other vouchers adjusted against them, shaped as rows for the CDNR Excel upload.
 * GetCDNRPaymentInvoicesforExcelUpload assembles three nested SELECTs in a StringBuilder. An inner
 * query (a) totals each refund voucher line with its party, place of supply, tax and rate. A
 * middle query (b) follows each line's reference to the vouchers adjusted against it. The outer
 * query sums the adjusted amounts per row. Every table name carries the year id, and the result is
 * the first table returned by objBLReg.GetData.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using DradeVel.DataStructs;
using Focus.GSTN;
using Focus.Common.DataStructs;
using System.Data;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using Focus.DatabaseFactory;

namespace DradeVel.BL
{
    public partial class BLGSTR1
    {
        

        #region CDNR-Others

        /// <summary>
        /// Returns null and sets strError when GetData gives no DataSet or an exception is thrown,
        /// and returns an empty DataTable when the DataSet has no tables. sSEDate, sCustFilterQry
        /// and sCondition are pasted into the SQL text as they are. sSEDate opens the inner WHERE
        /// clause, so it must be a non-empty condition. When iTag &gt; -1, a MultiEntity column
        /// taken from tCore_Data iFaTag is added at every query level.
        /// </summary>
        public DataTable GetCDNRPaymentInvoicesforExcelUpload(int iCompId, bool bOnline, int iVoucherType, string sBType, List<GSTFieldsMapping> lstVMD,
        string sSEDate, int iTag, int CurSelId, string sCustFilterQry, string sCondition, int iFilingStatus, string sTbljoin, string sColumns, string sColumnsGroupBy, bool bAt, bool bTurnoverCondition, ref string strError)
        {
            // Holds the error text filled in by IsReturnsEnabled and GetData, and is copied to
            // strError on failure. In the catch path it holds only what those calls left in it;
            // the exception message goes to the log file only.
            String strErrorMsg = String.Empty;
            DataTable dt = new DataTable();
            try
            {
                string sFinalQry = string.Empty;
                // Extra GROUP BY columns for the inner query; each entry begins with a comma.
                string sJoin = string.Empty;

                StringBuilder sb = new StringBuilder();

                // Every tCore_ and cCore_ table name below is formatted with this year id.
                int iYearID = GetiYearID.iYearID;



                #region Refund Vouchers

                // Outer select list. Each non-aggregated column named here must also appear in the
                // GROUP BY further down, including MultiEntity when iTag > -1.
                sb.AppendFormat("SELECT iDate,RefAdjVType,RefAdjNo,RefAdjVName,RefAdjDate,AdjInvNo,ValidAdjInvNo,AdjInvDate,AdjInvValue,GSTIN,ValidGSTIN,Document,HSN,Product,Quantity,Units,FUnits,", new object[0]);
                if (iTag > -1)
                    sb.Append("MultiEntity,");
                // ValidAdjustment is 1 only when the summed adjusted amount equals the summed
                // reference amount. For example, 500.00 against 500.00 gives 1, while 500.00
                // against 450.00 gives 0. ABS makes the signs of the entries irrelevant.
                sb.AppendFormat("CAST(ISNULL(SUM(ABS(RefAdjAmount)),0) as decimal(20,2)) RefAdjAmount, CASE WHEN (ISNULL(SUM(ABS(RefAdjAmount)),0) = ISNULL(SUM(ABS(InvAdjAmount)),0)) THEN 1 ELSE 0 END as ValidAdjustment,", new object[0]);
                sb.AppendFormat("NumericPrefix,NatureofDocument,VType,VName,VoucherNo InvNo,InvDate,CustomerVendor,SalesPurAccount, DocType,ReasonIssueNote,PlaceofSupply,ValidPlaceofSupply,iPlaceofSupply,InvValue,", new object[0]);
                sb.Append("OriginalInvNo,OriginalInvDate,AmendedDoc,SuspendedDoc,OriginalMonthName,OriginalMonth,AmendedDocDiffMonth,");
                sb.AppendFormat("ValidInvValue,CGSTAmount as CGST,SGSTAmount as SGST,IGSTAmount as IGST,Rate,ValidRate,TaxableValue,Cess,BusinessType,TypeofTaxpayers,URType,PreGST,iStatus", new object[0]);
                sb.AppendFormat(" FROM (", new object[0]);
                // Middle query b. Here tCore_Header is the voucher reached through the reference
                // join further down, so RefAdj* and AdjInv* describe the adjusting voucher, while
                // the a.* columns describe the refund voucher.
                sb.AppendFormat("SELECT DISTINCT tCore_Header_{0}.iVoucherType RefAdjVType,tCore_Header_{0}.sVoucherNo RefAdjNo,cCore_Vouchers_{0}.sName RefAdjVName,dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) RefAdjDate,tCore_Header_{0}.sVoucherNo AdjInvNo,1 ValidAdjInvNo,0.00 AdjInvValue,a.GSTIN,1 ValidGSTIN,", new object[1] { iYearID });
                if (!bOnline)
                {
                    sb.AppendFormat("dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) AdjInvDate,", new object[1] { iYearID });
                }
                else
                    sb.AppendFormat("dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) AdjInvDate,", new object[1] { iYearID });
                if (iTag > -1)
                    sb.AppendFormat("a.MultiEntity,", new object[0]);
                // Document, HSN, Product, Quantity, Units and FUnits are fixed literals, so every
                // row has the same shape.
                sb.AppendFormat("a.iDate,'CN-Sales' Document,'Y' HSN,'' Product,CAST(0 as decimal(20, 2)) Quantity,'Y' Units,'Y' FUnits,", new object[0]);
                sb.AppendFormat("ISNULL(ABS(tCore_Data_{0}.mAmount2),0) RefAdjAmount, a.InvAdjAmount,", new object[1] { iYearID });
                // NumericPrefix is 1 only when the voucher number has no non-digit character:
                // "0042" gives 1 and "RV-12" gives 0.
                sb.AppendFormat("CASE WHEN (a.VoucherNo NOT LIKE '%[^0-9]%') THEN 1 ELSE 0 END as NumericPrefix,", new object[0]);
                sb.AppendFormat("'Refund Voucher' NatureofDocument,a.VType,a.VName,a.VoucherNo,a.InvDate,a.CustomerVendor,a.SalesPurAccount, a.DocType,a.ReasonIssueNote,a.PlaceofSupply,a.ValidPlaceofSupply,", new object[0]);
                // ValidRate is 1 only when the computed Rate exactly equals a listed value, so a
                // rate that rounds to 17.99 gives 0.
                sb.AppendFormat("a.iPlaceofSupply,a.InvValue,a.ValidInvValue,a.CGSTAmount,a.SGSTAmount,a.IGSTAmount,a.Rate,CASE WHEN a.Rate IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00) THEN 1 ELSE 0 END as ValidRate,a.TaxableValue,a.Cess,a.BusinessType,a.TypeofTaxpayers,a.URType,", new object[0]);
                sb.AppendFormat("a.OriginalInvNo,a.OriginalInvDate,a.AmendedDoc,a.SuspendedDoc,a.OriginalMonthName,a.OriginalMonth,a.AmendedDocDiffMonth,", new object[0]);
                // PreGST compares the adjusting voucher's date with the same fixed iDate cutoff
                // that the inner WHERE applies to refund vouchers.
                sb.AppendFormat("CASE WHEN (tCore_Header_{0}.iDate < 132187905) THEN 'Y' ELSE 'N' END as PreGST,1 iStatus", new object[1] { iYearID });
                sb.AppendFormat(" FROM (", new object[0]);
                // Inner query a. iRef is masked with 0x7fffffff to clear its top bit before it is
                // matched against tCore_Refrn in the join back. InvAdjAmount is the absolute
                // reference amount.
                sb.AppendFormat("SELECT tCore_Header_{0}.iDate,ISNULL(ABS(tCore_Refrn_{0}.mAmount),0) InvAdjAmount,tCore_Header_{0}.iVoucherType VType,(tCore_Refrn_{0}.iRef&0x7fffffff) iRef,cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.sVoucherNo VoucherNo,", new object[1] { iYearID });
                if (!bOnline)
                {
                    sb.AppendFormat(" dbo.fGST_GetDate(tCore_Header_{0}.iDate) InvDate,", new object[1] { iYearID });
                }
                else
                    sb.AppendFormat(" dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) InvDate,", new object[1] { iYearID });
                if (iTag > -1)
                    sb.AppendFormat("tCore_Data_{0}.iFaTag MultiEntity,", new object[1] { iYearID });
                // Amendment columns are fixed to "not amended". SuspendedDoc reads bSuspended,
                // which is why bSuspended is added to the inner grouping through sJoin.
                sb.AppendFormat("'' OriginalInvNo,0 AmendedDoc,CASE WHEN (ISNULL(tCore_Header_{0}.bSuspended,0) > 0) THEN 1 ELSE 0 end AS SuspendedDoc,", new object[1] { iYearID });
                sb.AppendFormat("'' OriginalMonthName,'' OriginalMonth,0 AmendedDocDiffMonth,'' OriginalInvDate,", new object[0]);
                sJoin += string.Format(",tCore_Header_{0}.bSuspended", iYearID);
                sb.AppendFormat(" vmCore_Account.sName CustomerVendor,vAcct.sName SalesPurAccount, ISNULL(vmCore_Account.GSTIN,'') GSTIN,", new object[0]);
                // BusinessTypes 0 or NULL gives B2B, 1 gives B2C, 2 gives EXP and anything else
                // gives IMP. URType gives B2B for 0, B2CL for 1 and an empty string otherwise.
                sb.AppendFormat("CASE WHEN (ISNULL(vmCore_Account.BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(vmCore_Account.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(vmCore_Account.BusinessTypes, 0) = 2) THEN 'EXP' ELSE 'IMP' END as BusinessType,ISNULL(vmCore_Account.TypeofTaxpayers, 0) TypeofTaxpayers, ", new object[0]);
                sb.AppendFormat("CASE WHEN (ISNULL(vmCore_Account.BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(vmCore_Account.BusinessTypes, 0) = 1) THEN 'B2CL'  ELSE '' END as URType, ", new object[0]);
                // DocType is taken from the high byte of the voucher type: 3840 gives D, 4096
                // gives C and 4864 gives R. Because the inner WHERE restricts voucher types to
                // 4864, inner rows get R.
                sb.AppendFormat("CASE WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (3840)) THEN 'D' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4096)) THEN 'C' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4864)) THEN 'R' ELSE '' END as DocType,", new object[1] { iYearID });
                // ReasonForIssuingNote values 0 to 5 map to reasons 01 to 06, NULL counts as 0,
                // and any other value gives '07-Others'.
                sb.AppendFormat("CASE WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 0) THEN '01-Sales Return' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 1) THEN '02-Post Sale Discount' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 2) THEN '03-Deficiency in services' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 3) THEN '04-Correction in Invoice' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 4) THEN '05-Change in POS' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 5) THEN '06-Finalization of Provisional assessment' ELSE '07-Others' END as ReasonIssueNote,", new object[0]);
                // PlaceofSupply text comes from the state TIN only when the header has a place of
                // supply. ValidPlaceofSupply needs both the header value and the TIN to be greater
                // than 0.
                sb.AppendFormat("CASE WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply, ISNULL(theader.PlaceofSupply, 0) iPlaceofSupply, CASE WHEN ((ISNULL(theader.PlaceofSupply, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply,", new object[0]);
                sb.AppendFormat(" CAST(ISNULL(tbody.irt, 0) as decimal(20, 2)) IGSTAmount, CAST(ISNULL(tbody.crt, 0) as decimal(20, 2)) CGSTAmount , CAST(ISNULL(tbody.srt, 0) as decimal(20, 2)) SGSTAmount,CAST(ISNULL(tbody.csrt, 0) as decimal(20,2)) Cess,CAST(ISNULL(tbody.crt, 0) + ISNULL(tbody.srt, 0) as decimal(20, 2)) CSGSTAmount,", new object[0]);
                // InvValue and TaxableValue are both the sum of absolute mAmount2 over the grouped
                // lines, so here they are always equal. ValidInvValue is 1 when that sum is
                // positive.
                sb.AppendFormat("CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)),0) as decimal(20,2)) InvValue,CASE WHEN(ISNULL(CAST(SUM(ABS(tCore_Data_{0}.mAmount2)) as decimal(20, 2)), 0) > 0) THEN 1 ELSE 0 END as ValidInvValue,CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)),0) as decimal(20,2)) TaxableValue,", new object[1] { iYearID });
                // Rate is tax divided by the absolute line amount, times 100, using IGST when it
                // is positive and CGST+SGST otherwise. For example, irt 180 on mAmount2 -1000
                // gives 18.00. NULLIF turns a zero tax or a zero amount into NULL, so there is no
                // division by zero, and ISNULL then yields 0. The rate is summed over the grouped
                // rows.
                sb.AppendFormat("CASE WHEN (ISNULL(tbody.irt, 0) > 0) THEN ISNULL(SUM(ABS(CAST((100 * NULLIF((+cast(tbody.irt as decimal(20, 2))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2))), 0) as decimal(20, 2)))),0) ELSE ISNULL(SUM(ABS(CAST((100 * NULLIF((+cast(tbody.crt as decimal(20, 2)) + cast(tbody.srt as decimal(20, 2))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2))), 0) as decimal(20, 2)))),0) END as Rate", new object[1] { iYearID });
                sb.AppendFormat(" FROM tCore_Header_{0}", new object[1] { iYearID });
                sb.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", new object[1] { iYearID });
                sb.AppendFormat(" JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", new object[1] { iYearID });
                // Header and body extension tables are named by both voucher type and year id.
                sb.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVoucherType, iYearID);
                sb.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", iVoucherType, iYearID);
                sb.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.PlaceofSupply  ", new object[0]);
                sb.AppendFormat(" LEFT JOIN vmCore_Account ON vmCore_Account.iMasterId = tCore_Data_{0}.iCode", new object[1] { iYearID });
                sb.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iBookNo", new object[1] { iYearID });
                // A line with no reference row gets a NULL iRef. It then finds no match in the
                // join back, and the inner JOIN on tCore_Header drops it.
                sb.AppendFormat(" LEFT JOIN tCore_Refrn_{0} ON tCore_Refrn_{0}.iBodyId = tCore_Data_{0}.iBodyId", new object[1] { iYearID });
                sb.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2}", sSEDate, iYearID, iVoucherType);
                strErrorMsg = string.Empty;
                // The filing-status filter applies only when returns are disabled. Bits 4 to 7 of
                // iGSTFlag ((iGSTFlag & 0xF0)/16) must equal iFilingStatus or 6.
                if (!objBLPref.IsReturnsEnabled(iCompId, ref strErrorMsg))
                {
                    sb.AppendFormat(" AND (isnull((tCore_Header_{0}.iGSTFlag&0xF0)/POWER(2,4),0) in (" + iFilingStatus.ToString() + ",6))", new object[1] { iYearID });
                }
                // Keeps only lines with iAuthStatus 1 on headers with bVersion 0.
                sb.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 ", new object[1] { iYearID });
                // The voucher type must also be listed in cGST_Sections as 'Refund Voucher' with
                // high byte 4864.
                sb.AppendFormat(" AND tCore_Header_{0}.iVoucherType IN (select iVoucherType from cGST_Sections_{0} where sSectionName='Refund Voucher' and (iVoucherType&0xff00) IN (4864))", new object[1] { iYearID });
                sb.AppendFormat(" AND (tCore_Header_{0}.iDate >= 132187905)", new object[1] { iYearID });

                // Both the custom filter and sCondition go through AppendFormat with no arguments.
                // A brace in either string is read as a placeholder and throws FormatException,
                // which makes the method return null. sCondition is always appended, so it must be
                // blank or begin with AND.
                if (sCustFilterQry != "")
                {
                    sb.AppendFormat(" " + sCustFilterQry, new object[0]);
                }
                sb.AppendFormat(" " + sCondition, new object[0]);
                // Every non-aggregated column of the inner select must be listed here, or SQL
                // Server rejects the query.
                sb.AppendFormat(" GROUP BY cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate,tCore_Refrn_{0}.mAmount,tCore_Refrn_{0}.iRef,", new object[1] { iYearID });
                sb.AppendFormat("vmCore_Account.sName,vAcct.sName,vmCore_Account.iAccountType,vmCore_Account.GSTIN,vmCore_Account.BusinessTypes,vmCore_Account.TypeofTaxpayers,", new object[0]);
                sb.AppendFormat("theader.PlaceofSupply,theader.ReasonForIssuingNote,tbody.crt,tbody.srt,tbody.irt,tbody.csrt,vState.TIN", new object[1] { iYearID });
                // sJoin already starts with a comma, so it is appended as it is; otherwise a comma
                // is added in front of it.
                sb.Append((sJoin.Trim().StartsWith(",") ? sJoin : "," + sJoin) ?? "");
                if (iTag > -1)
                {
                    sb.AppendFormat(",tCore_Data_{0}.iFaTag", new object[1] { iYearID });
                }
                sb.AppendFormat(" )a ", new object[0]);
                // Joins back on the masked iRef to find every reference row that shares it, which
                // brings in the other vouchers linked through that reference. Only reference types
                // 0 and 1 reach tCore_Data.
                sb.AppendFormat(" LEFT JOIN tCore_Refrn_{0} ON a.iRef = (tCore_Refrn_{0}.iRef)", new object[1] { iYearID });
                sb.AppendFormat(" LEFT JOIN tCore_Data_{0} ON tCore_Data_{0}.iBodyId = tCore_Refrn_{0}.iBodyId AND tCore_Refrn_{0}.iRefType IN (0,1)", new object[1] { iYearID });
                sb.AppendFormat(" JOIN tCore_Header_{0} ON tCore_Header_{0}.iHeaderId = tCore_Data_{0}.iHeaderId", new object[1] { iYearID });
                sb.AppendFormat(" JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", new object[1] { iYearID });
                // bTurnoverCondition adds an upper iDate bound for adjusting vouchers. The next
                // line then either opens WHERE or continues after the AND.
                if (bTurnoverCondition)
                {
                    sb.AppendFormat(" where (tCore_Header_{0}.iDate <= 132188684) AND", new object[1] { iYearID });
                }
                // Excludes vouchers of the refund's own type, so the refund voucher's own
                // reference row is not counted as an adjustment.
                sb.AppendFormat((bTurnoverCondition ? "" : " WHERE") + " (tCore_Header_{0}.iVoucherType != {1}))b", iYearID, iVoucherType);
                // The outer grouping collapses the middle rows so that RefAdjAmount is summed per
                // refund row and adjusting voucher.
                sb.AppendFormat(" GROUP BY iDate,RefAdjVType,RefAdjNo,RefAdjVName,RefAdjDate,AdjInvNo,ValidAdjInvNo,AdjInvDate,AdjInvValue,GSTIN,ValidGSTIN,Document,HSN,Product,Quantity,Units,FUnits,", new object[0]);
                sb.AppendFormat(" NumericPrefix,NatureofDocument,VType,VName,VoucherNo,InvDate,CustomerVendor,SalesPurAccount, DocType,ReasonIssueNote,PlaceofSupply,ValidPlaceofSupply,iPlaceofSupply,InvValue,", new object[0]);
                sb.Append(" OriginalInvNo,OriginalInvDate,AmendedDoc,SuspendedDoc,OriginalMonthName,OriginalMonth,AmendedDocDiffMonth,");
                sb.AppendFormat(" ValidInvValue,CGSTAmount,SGSTAmount,IGSTAmount,Rate,ValidRate,TaxableValue,Cess,BusinessType,TypeofTaxpayers,URType,PreGST,iStatus", new object[0]);
                if (iTag > -1)
                    sb.Append(",MultiEntity");
                sFinalQry = sb.ToString();

                // A null DataSet from GetData is treated as a query failure.
                DataSet ds = objBLReg.GetData(sFinalQry, ref strErrorMsg, iCompId);

                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        dt = ds.Tables[0];
                    }
                }
                else
                {
                    // The log line records the time and the error text returned by GetData.
                    Focus.Common.DataStructs.FConvert.LogFile("Almeno8GSTBL.log", System.DateTime.Now.ToString() + " [BLGSTR1] GetCDNRPaymentInvoicesforExcelUpload - Query Error : " + strErrorMsg);
                    strError=strErrorMsg;
                    return null;
                }
                return dt;
                #endregion

            }
            catch (Exception croEX)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Almeno8GSTBL.log", System.DateTime.Now.ToString() + " [BLGSTR1] GetCDNRPaymentInvoicesforExcelUpload : " + croEX.Message.ToString());
                strError = strErrorMsg;
                return null;

            }
        }
        #endregion
    }
}
