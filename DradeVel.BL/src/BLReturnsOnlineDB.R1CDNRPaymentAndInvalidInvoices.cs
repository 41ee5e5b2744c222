/*
 * Builds and runs two GST report queries over year-specific ledger tables, whose names carry the
 * company's year id as a suffix. GetR1CDNRPaymentInvoices reports refund vouchers in three nested
 * levels. Level 'a' aggregates each refund voucher with its party, tax and place-of-supply data.
 * Level 'b' follows each refund's reference rows to the other vouchers they settle. The outer
 * query groups the rows and totals the settled amounts. GetInvalidBusinessTypeInvoices lists
 * vouchers whose business type, read from the account or from the voucher header, is outside an
 * allowed list. Both methods run their SQL through _BLReg.GetData, map the rows with
 * _BLGen.ConvertToList, and report failures through the ref error string and a log file instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using EL = Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.Conn;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using System.Dynamic;
using System.Web.Script.Serialization;
using FControls;
using Focus.CoreMasters.BL;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using System.Web.Security;

namespace DradeVel.BL
{
    public partial class BLReturnsOnlineDB
    {
        /// <summary>
        /// Always returns a list and never null. If the query fails or an exception is caught, the
        /// list stays empty and strError receives the message.
        /// </summary>
        public List<CDNRCDNURInvoices> GetR1CDNRPaymentInvoices(int iCompId, GSTPreferences _Prefrences, GSTInvoiceReturns _InvoiceReturns, ref string strError)
        {
            List<CDNRCDNURInvoices> _htRes = new List<CDNRCDNURInvoices>();
            try
            {
                string sErrorMsg = string.Empty;

                // The year id becomes the suffix of every transaction and voucher table name; for
                // example, year 3 gives tCore_Header_3.
                int iYearId = FConvert.GetYearId(iCompId); //Year Id
                string tr = string.Empty;
                string st = string.Empty;
                
                // The caller's extra condition is appended verbatim after the inner WHERE filters,
                // so it must begin with its own connector, such as AND.
                if (!(string.IsNullOrWhiteSpace(_InvoiceReturns.sWhereCondition)))
                {
                    tr = _InvoiceReturns.sWhereCondition;
                }
                StringBuilder stringcmd = new StringBuilder();
                stringcmd.AppendFormat("SELECT iDate,RefAdjVType,RefAdjNo,RefAdjVName,RefAdjDate,AdjInvNo,ValidAdjInvNo,AdjInvDate,AdjInvValue,GSTIN,ValidGSTIN,Document,HSN,Product,Quantity,Units,FUnits,");
                // MultiEntity is gated by iTag > 0 in the outer select, in both inner selects and
                // in both GROUP BY lists. All of these must stay in step, or the SQL names a
                // column that does not exist at that level.
                if (_Prefrences.iTag > 0)
                {
                    stringcmd.Append("MultiEntity,");
                }
                // RefAdjAmount totals the absolute settled amounts in each outer group.
                // ValidAdjustment is 1 only when that total equals the total of the refund's own
                // reference amounts; for example, 500 against 500 gives 1 and 500 against 450
                // gives 0.
                stringcmd.AppendFormat("CAST(ISNULL(SUM(ABS(RefAdjAmount)),0) as decimal(20,2)) RefAdjAmount, CASE WHEN (ISNULL(SUM(ABS(RefAdjAmount)),0) = ISNULL(SUM(ABS(InvAdjAmount)),0)) THEN 1 ELSE 0 END as ValidAdjustment,");
                stringcmd.AppendFormat("NumericPrefix,NatureofDocument,VType,VName,VoucherNo InvNo,InvDate,CustomerVendor,SalesPurAccount, DocType,ReasonIssueNote,PlaceofSupply,ValidPlaceofSupply,iPlaceofSupply,InvValue,");
                stringcmd.Append("OriginalInvNo,OriginalInvDate,AmendedDoc,SuspendedDoc,OriginalMonthName,OriginalMonth,AmendedDocDiffMonth,");
                stringcmd.AppendFormat("ValidInvValue,CGSTAmount as CGST,SGSTAmount as SGST,IGSTAmount as IGST,Rate,ValidRate,TaxableValue,Cess,BusinessType,TypeofTaxpayers,URType,PreGST,iStatus");
                stringcmd.AppendFormat(" FROM (");
                // In level 'b', tCore_Header and tCore_Data are the rows of the voucher reached
                // through the reference, not the refund itself. The RefAdj* columns therefore
                // describe the counterpart voucher.
                stringcmd.AppendFormat("SELECT DISTINCT tCore_Header_{0}.iVoucherType RefAdjVType,tCore_Header_{0}.sVoucherNo RefAdjNo,cCore_Vouchers_{0}.sName RefAdjVName,dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) RefAdjDate,tCore_Header_{0}.sVoucherNo AdjInvNo,1 ValidAdjInvNo,0.00 AdjInvValue,a.GSTIN,1 ValidGSTIN,", iYearId);

                if (!(_InvoiceReturns.bFocusOnlineReport))
                    stringcmd.AppendFormat("dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) AdjInvDate,", iYearId);
                else
                    stringcmd.AppendFormat("dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) AdjInvDate,", iYearId);




                if (_Prefrences.iTag > 0)
                {
                    stringcmd.AppendFormat("a.MultiEntity,");
                }

                // Constant columns fill CDNR fields that refund vouchers do not carry, so the rows
                // still map onto CDNRCDNURInvoices.
                stringcmd.AppendFormat("a.iDate,'CN-Sales' Document,'Y' HSN,'' Product,CAST(0 as decimal(20, 2)) Quantity,'Y' Units,'Y' FUnits,");
                stringcmd.AppendFormat("ISNULL(ABS(tCore_Data_{0}.mAmount2),0) RefAdjAmount, a.InvAdjAmount,", iYearId);
                // NumericPrefix is 1 when the refund voucher number has no non-digit character;
                // for example, "1023" gives 1 and "RV/12" gives 0.
                stringcmd.AppendFormat("CASE WHEN (a.VoucherNo NOT LIKE '%[^0-9]%') THEN 1 ELSE 0 END as NumericPrefix,");
                stringcmd.AppendFormat("'Refund Voucher' NatureofDocument,a.VType,a.VName,a.VoucherNo,a.InvDate,a.CustomerVendor,a.SalesPurAccount, a.DocType,a.ReasonIssueNote,a.PlaceofSupply,a.ValidPlaceofSupply,");
                // ValidRate is 1 only when the computed Rate exactly equals one of the listed
                // percentages; for example, 18.00 gives 1 and 17.99 gives 0.
                stringcmd.AppendFormat("a.iPlaceofSupply,a.InvValue,a.ValidInvValue,a.CGSTAmount,a.SGSTAmount,a.IGSTAmount,a.Rate,CASE WHEN a.Rate IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00) THEN 1 ELSE 0 END as ValidRate,a.TaxableValue,a.Cess,a.BusinessType,a.TypeofTaxpayers,a.URType,");
                stringcmd.AppendFormat("a.OriginalInvNo,a.OriginalInvDate,a.AmendedDoc,a.SuspendedDoc,a.OriginalMonthName,a.OriginalMonth,a.AmendedDocDiffMonth,");
                // PreGST compares the counterpart voucher's packed integer date with the same
                // constant that level 'a' uses as its lower date bound.
                stringcmd.AppendFormat("CASE WHEN (tCore_Header_{0}.iDate < 132187905) THEN 'Y' ELSE 'N' END as PreGST,1 iStatus", iYearId);
                stringcmd.AppendFormat(" FROM (");
                // Level 'a' masks iRef with 0x7fffffff, which clears bit 31; for example,
                // 0x80000005 becomes 5. The later join compares this masked value with the
                // unmasked tCore_Refrn.iRef.
                stringcmd.AppendFormat("SELECT tCore_Header_{0}.iDate,ISNULL(ABS(tCore_Refrn_{0}.mAmount),0) InvAdjAmount,tCore_Header_{0}.iVoucherType VType,(tCore_Refrn_{0}.iRef&0x7fffffff) iRef,cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.sVoucherNo VoucherNo,", iYearId);
                if (!(_InvoiceReturns.bFocusOnlineReport))
                    stringcmd.AppendFormat(" dbo.fGST_GetDate(tCore_Header_{0}.iDate) InvDate,", iYearId);
                else
                    stringcmd.AppendFormat(" dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) InvDate,", iYearId);


                if (_Prefrences.iTag > 0)
                {
                    stringcmd.AppendFormat("tCore_Data_{0}.iFaTag MultiEntity,", iYearId);
                }

                // SuspendedDoc reads bSuspended outside any aggregate, so the same column is
                // recorded in st and added to the GROUP BY.
                stringcmd.AppendFormat("'' OriginalInvNo,0 AmendedDoc,CASE WHEN (ISNULL(tCore_Header_{0}.bSuspended,0) > 0) THEN 1 ELSE 0 end AS SuspendedDoc,", iYearId);
                stringcmd.AppendFormat("'' OriginalMonthName,'' OriginalMonth,0 AmendedDocDiffMonth,'' OriginalInvDate,");
                st += string.Format(",tCore_Header_{0}.bSuspended", iYearId);

                stringcmd.AppendFormat(" vmCore_Account.sName CustomerVendor,vAcct.sName SalesPurAccount, ISNULL(vmCore_Account.GSTIN,'') GSTIN,");
                // A null BusinessTypes counts as 0 and maps to B2B. The value 1 gives B2C and 2
                // gives EXP; every other value gives IMP.
                stringcmd.AppendFormat("CASE WHEN (ISNULL(vmCore_Account.BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(vmCore_Account.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(vmCore_Account.BusinessTypes, 0) = 2) THEN 'EXP' ELSE 'IMP' END as BusinessType,ISNULL(vmCore_Account.TypeofTaxpayers, 0) TypeofTaxpayers, ");
                stringcmd.AppendFormat("CASE WHEN (ISNULL(vmCore_Account.BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(vmCore_Account.BusinessTypes, 0) = 1) THEN 'B2CL'  ELSE '' END as URType, ");
                // Masking with 0xff00 keeps the upper byte of the voucher type. The values 3840,
                // 4096 and 4864 map to D, C and R, and anything else maps to an empty string. The
                // section filter below allows only the 4864 class, so rows here get R.
                stringcmd.AppendFormat("CASE WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (3840)) THEN 'D' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4096)) THEN 'C' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4864)) THEN 'R' ELSE '' END as DocType,", iYearId);
                stringcmd.AppendFormat("CASE WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 0) THEN '01-Sales Return' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 1) THEN '02-Post Sale Discount' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 2) THEN '03-Deficiency in services' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 3) THEN '04-Correction in Invoice' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 4) THEN '05-Change in POS' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 5) THEN '06-Finalization of Provisional assessment' ELSE '07-Others' END as ReasonIssueNote,");
                // The place of supply is formatted only when the header holds a positive state id.
                // ValidPlaceofSupply also needs a positive state TIN, and an empty TIN counts as
                // 0.
                stringcmd.AppendFormat("CASE WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply, ISNULL(theader.PlaceofSupply, 0) iPlaceofSupply, CASE WHEN ((ISNULL(theader.PlaceofSupply, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply,");
                stringcmd.AppendFormat(" CAST(ISNULL(tbody.irt, 0) as decimal(20, 2)) IGSTAmount, CAST(ISNULL(tbody.crt, 0) as decimal(20, 2)) CGSTAmount , CAST(ISNULL(tbody.srt, 0) as decimal(20, 2)) SGSTAmount,CAST(ISNULL(tbody.csrt, 0) as decimal(20,2)) Cess,CAST(ISNULL(tbody.crt, 0) + ISNULL(tbody.srt, 0) as decimal(20, 2)) CSGSTAmount,");
                // InvValue and TaxableValue are the same total of absolute mAmount2 over the
                // grouped lines. ValidInvValue is 1 only when that total is positive.
                stringcmd.AppendFormat("CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)),0) as decimal(20,2)) InvValue,CASE WHEN(ISNULL(CAST(SUM(ABS(tCore_Data_{0}.mAmount2)) as decimal(20, 2)), 0) > 0) THEN 1 ELSE 0 END as ValidInvValue,CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)),0) as decimal(20,2)) TaxableValue,", iYearId);
                // Rate is 100 × tax ÷ absolute line amount, summed over the grouped lines. IGST is
                // used when present, otherwise CGST plus SGST. For example, irt 90 on an amount of
                // 500 gives 18.00. A zero tax or amount becomes NULL through NULLIF, and the
                // result falls back to 0.
                stringcmd.AppendFormat("CASE WHEN (ISNULL(tbody.irt, 0) > 0) THEN ISNULL(SUM(ABS(CAST((100 * NULLIF((+cast(tbody.irt as decimal(20, 2))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2))), 0) as decimal(20, 2)))),0) ELSE ISNULL(SUM(ABS(CAST((100 * NULLIF((+cast(tbody.crt as decimal(20, 2)) + cast(tbody.srt as decimal(20, 2))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2))), 0) as decimal(20, 2)))),0) END as Rate", iYearId);
                stringcmd.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                stringcmd.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                stringcmd.AppendFormat(" JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);
                // The header and body extension tables are named by voucher type and then year;
                // for example, type 1234 in year 3 gives tCore_HeaderData1234_3.
                stringcmd.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", _InvoiceReturns.iVoucherType, iYearId);
                stringcmd.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", _InvoiceReturns.iVoucherType, iYearId);
                stringcmd.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.PlaceofSupply  ");
                stringcmd.AppendFormat(" LEFT JOIN vmCore_Account ON vmCore_Account.iMasterId = tCore_Data_{0}.iCode", iYearId); 
                stringcmd.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iBookNo", iYearId);
                stringcmd.AppendFormat(" LEFT JOIN tCore_Refrn_{0} ON tCore_Refrn_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                // sStartEndDate is inserted as a complete SQL predicate, so the caller must supply
                // valid condition text.
                stringcmd.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2}", _InvoiceReturns.sStartEndDate, iYearId, _InvoiceReturns.iVoucherType);
                sErrorMsg = string.Empty;
                // This filter is added only when returns are not enabled. It reads bits 4 to 7 of
                // iGSTFlag; for example, 0x65 & 0xF0 is 0x60, and 0x60 ÷ 16 is 6. Rows with the
                // requested filing status or with status 6 are kept.
                if (!_BLPref.IsReturnsEnabled(iCompId, ref sErrorMsg))
                {
                    stringcmd.AppendFormat(" AND (isnull((tCore_Header_{0}.iGSTFlag&0xF0)/POWER(2,4),0) in (" + _InvoiceReturns.iFilingStatus.ToString() + ",6))", iYearId);
                }
                // Only authorised lines (iAuthStatus = 1) on headers with bVersion = 0 are
                // included.
                stringcmd.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 ", iYearId);
                // The voucher type must be listed in the 'Refund Voucher' section and must also
                // belong to the 4864 type class.
                stringcmd.AppendFormat(" AND tCore_Header_{0}.iVoucherType IN (select iVoucherType from cGST_Sections_{0} where sSectionName='Refund Voucher' and (iVoucherType&0xff00) IN (4864))", iYearId);
                stringcmd.AppendFormat(" AND (tCore_Header_{0}.iDate >= 132187905)", iYearId);


                // The multi-entity filter applies only when tagging is on and an entity is chosen.
                // Without group ids it matches that single entity. With group ids it uses IN when
                // a comma is present, otherwise equality.
                if (_Prefrences.iTag > 0 && _InvoiceReturns.iMultiEntityMasterId > 0)
                {
                    if (string.IsNullOrWhiteSpace(_InvoiceReturns.sMultiEntityGroupMasterIds))
                    {
                        stringcmd.AppendFormat(" AND tCore_Data_{0}.iFaTag = {1} ", iYearId, _InvoiceReturns.iMultiEntityMasterId.ToString());
                    }
                    else
                    {
                        if (_InvoiceReturns.sMultiEntityGroupMasterIds.Contains(","))
                        {
                            stringcmd.AppendFormat(" AND tCore_Data_{0}.iFaTag IN ({1}) ", iYearId, SanitizeIdList(_InvoiceReturns.sMultiEntityGroupMasterIds));
                        }
                        else
                        {
                            stringcmd.AppendFormat(" AND tCore_Data_{0}.iFaTag = {1} ", iYearId, SanitizeIdList(_InvoiceReturns.sMultiEntityGroupMasterIds));
                        }
                    }
                }

                stringcmd.AppendFormat(" " + tr);
                // Every column selected outside an aggregate in level 'a' must be listed here.
                // Adding a column to that select means adding it here too.
                stringcmd.AppendFormat(" GROUP BY cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate,tCore_Refrn_{0}.mAmount,tCore_Refrn_{0}.iRef,", iYearId);
                stringcmd.AppendFormat("vmCore_Account.sName,vAcct.sName,vmCore_Account.iAccountType,vmCore_Account.GSTIN,vmCore_Account.BusinessTypes,vmCore_Account.TypeofTaxpayers,");
                stringcmd.AppendFormat("theader.PlaceofSupply,theader.ReasonForIssuingNote,tbody.crt,tbody.srt,tbody.irt,tbody.csrt,vState.TIN", iYearId);
                // st is appended with exactly one leading comma: ",x" stays ",x" and "x" becomes
                // ",x".
                stringcmd.Append(((st.Trim().StartsWith(",")) ? st : ("," + st)));
                if (_Prefrences.iTag > 0)
                {
                    stringcmd.AppendFormat(",tCore_Data_{0}.iFaTag", iYearId);
                }
                stringcmd.AppendFormat(" )a ");
                // Each refund's masked reference id is joined back to every reference row with
                // that id, so that other voucher lines settled by it can be found. Only reference
                // types 0 and 1 contribute a data line.
                stringcmd.AppendFormat(" LEFT JOIN tCore_Refrn_{0} ON a.iRef = (tCore_Refrn_{0}.iRef)", iYearId);
                
                stringcmd.AppendFormat(" LEFT JOIN tCore_Data_{0} ON tCore_Data_{0}.iBodyId = tCore_Refrn_{0}.iBodyId AND tCore_Refrn_{0}.iRefType IN (0,1)", iYearId);
                stringcmd.AppendFormat(" JOIN tCore_Header_{0} ON tCore_Header_{0}.iHeaderId = tCore_Data_{0}.iHeaderId", iYearId);
                stringcmd.AppendFormat(" JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);
                
                // bTurnoverCondition adds an upper date bound and also decides whether the next
                // clause starts with AND or WHERE.
                if (_InvoiceReturns.bTurnoverCondition)
                {
                    stringcmd.AppendFormat(" where (tCore_Header_{0}.iDate <= 132188684) ", iYearId);
                }

                // Excludes the refund's own voucher type, so level 'b' keeps only counterpart
                // vouchers.
                stringcmd.AppendFormat((_InvoiceReturns.bTurnoverCondition ? " AND" : " WHERE") + " (tCore_Header_{0}.iVoucherType != {1}))b", iYearId, _InvoiceReturns.iVoucherType);      



                // The outer grouping merges rows that repeat because one refund settles several
                // lines, and sums their RefAdjAmount.
                stringcmd.AppendFormat(" GROUP BY iDate,RefAdjVType,RefAdjNo,RefAdjVName,RefAdjDate,AdjInvNo,ValidAdjInvNo,AdjInvDate,AdjInvValue,GSTIN,ValidGSTIN,Document,HSN,Product,Quantity,Units,FUnits,");
                stringcmd.AppendFormat(" NumericPrefix,NatureofDocument,VType,VName,VoucherNo,InvDate,CustomerVendor,SalesPurAccount, DocType,ReasonIssueNote,PlaceofSupply,ValidPlaceofSupply,iPlaceofSupply,InvValue,");
                stringcmd.Append(" OriginalInvNo,OriginalInvDate,AmendedDoc,SuspendedDoc,OriginalMonthName,OriginalMonth,AmendedDocDiffMonth,");
                

                stringcmd.AppendFormat(" ValidInvValue,CGSTAmount,SGSTAmount,IGSTAmount,Rate,ValidRate,TaxableValue,Cess,BusinessType,TypeofTaxpayers,URType,PreGST,iStatus");

                if (_Prefrences.iTag > 0)
                {
                    stringcmd.Append(",MultiEntity");
                }


                string str = stringcmd.ToString();
                // GetData reports failures through sErrorMsg. A null dataset or one with no tables
                // is logged and copied to strError.
                DataSet ds = _BLReg.GetData(str, ref sErrorMsg, iCompId);

                if (ds != null && ds.Tables.Count > 0)
                {
                    DataTable _dtR1Data = ds.Tables[0];
                    // An empty result table leaves the list empty and sets no error.
                    if (_dtR1Data != null && _dtR1Data.Rows.Count > 0)
                    {
                        _htRes = _BLGen.ConvertToList<CDNRCDNURInvoices>(_dtR1Data);
                    }
                }
                else
                {
                    FConvert.LogFile("DradeVelReturnsDB.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR1CDNRPaymentInvoices - Query Error : " + sErrorMsg);
                    strError = sErrorMsg;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("DradeVelReturnsDB.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR1CDNRPaymentInvoices : " + ex.Message);
                strError = ex.Message;
            }

            return _htRes;

        }

        /// <summary>
        /// Always returns a list and never null. iBTFrom chooses where the business type is read: 1
        /// reads the party account, and 0 reads the voucher header extension table.
        /// </summary>
        public List<InvalidBusinessTypeInvoices> GetInvalidBusinessTypeInvoices(int iCompId, int iVoucherType, string sSEDate, int iBTFrom, int iTypeofTaxPayers, string sBusinessTypes, int iFilingStatus, ref string strError, bool bSubLedger = false)
        {
            List<InvalidBusinessTypeInvoices> _lstInvoices = new List<InvalidBusinessTypeInvoices>();
            try
            {
                string sErrorMsg = string.Empty;

                int iYearId = FConvert.GetYearId(iCompId); //Year Id

                // Only the filtered id text is inserted into the NOT IN clauses below.
                sBusinessTypes = SanitizeIdList(sBusinessTypes);

                StringBuilder stringcmd = new StringBuilder();

                stringcmd.AppendFormat("SELECT tCore_Header_{0}.iHeaderId,cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo,(CONVERT(VARCHAR(10), dbo.fGST_IntToDate(tCore_Header_{0}.iDate), 105)) InvDate,", iYearId);
                stringcmd.AppendFormat(" bookac.sName CustomerVendor,bookac.sCode CustomerVendorCode,");

                // TaxPayersLogType records whether the taxpayer-type exclusion was applied, so
                // each row carries the rule that produced it.
                if (iTypeofTaxPayers == 1)
                {
                    stringcmd.AppendFormat("1 TaxPayersLogType,");
                }
                else
                {
                    stringcmd.AppendFormat("0 TaxPayersLogType,");
                }

                if (iBTFrom == 1)
                {
                    stringcmd.AppendFormat("1 LogType,CASE WHEN (ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(bookac.BusinessTypes, 0) = 2) THEN 'EXP' ELSE 'IMP' END as BusinessType");
                }
                else if (iBTFrom == 0)
                {
                    // The header mapping has no default. A null or unknown header value gives an
                    // empty string, unlike the account mapping, which treats null as B2B.
                    stringcmd.AppendFormat("0 LogType,CASE WHEN (theader.BusinessTypes = 0) THEN 'B2B' WHEN (theader.BusinessTypes = 1) THEN 'B2C' WHEN (theader.BusinessTypes = 2) THEN 'EXP' WHEN (theader.BusinessTypes = 3) THEN 'IMP' ELSE '' END as BusinessType");
                }

                stringcmd.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                stringcmd.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                stringcmd.AppendFormat("  JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);
                stringcmd.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVoucherType, iYearId);

                // With bSubLedger set, the party is the sub-ledger master referenced by tag column
                // iTag50. Otherwise it is the book account.
                if (bSubLedger)
                {
                    stringcmd.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", iYearId);
                    stringcmd.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", iYearId, 50);
                }
                else
                {

                    stringcmd.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iBookNo", iYearId);
                }

                stringcmd.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2} ", sSEDate, iYearId, iVoucherType);
                // Voucher types whose section sets bBTypeselection to 1 are skipped. If the
                // subquery returns NULL, the comparison is unknown and no rows pass.
                stringcmd.AppendFormat(" AND ((select DISTINCT bBTypeselection from cGST_Sections_{0} where iVoucherType = {1}) <>  1)", iYearId, iVoucherType);

                if (iBTFrom == 1)
                {
                    if (iTypeofTaxPayers == 1)
                    {
                        // A row is listed when its business type is outside the list and its
                        // taxpayer type is not 8 or 14, or when its business type is null. For
                        // example, with list "0,1", a row with type 2 and taxpayer 3 is listed,
                        // and a row with type 2 and taxpayer 8 is not.
                        stringcmd.AppendFormat(" AND ((bookac.BusinessTypes NOT IN (" + sBusinessTypes + ") AND bookac.TypeofTaxpayers NOT IN (8,14)) OR bookac.BusinessTypes IS NULL)");
                    }
                    else
                    {
                        stringcmd.AppendFormat(" AND (bookac.BusinessTypes NOT IN (" + sBusinessTypes + ") OR bookac.BusinessTypes IS NULL)");
                    }
                }
                else if (iBTFrom == 0)
                {
                    if (iTypeofTaxPayers == 1)
                    {
                        stringcmd.AppendFormat(" AND ((theader.BusinessTypes NOT IN (" + sBusinessTypes + ") AND bookac.TypeofTaxpayers NOT IN (8,14)) OR theader.BusinessTypes IS NULL)");
                    }
                    else
                    {
                        stringcmd.AppendFormat(" AND (theader.BusinessTypes NOT IN (" + sBusinessTypes + ") OR theader.BusinessTypes IS NULL)");
                    }
                }

                // Only authorised lines on current headers (bVersion = 0) that are not suspended
                // are checked.
                stringcmd.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                // Parties with a non-zero iTreeId are excluded; a missing party counts as 0 and is
                // kept.
                stringcmd.AppendFormat(" AND (ISNULL(bookac.iTreeId, 0) = 0)");


                string str = stringcmd.ToString();

                DataSet ds = _BLReg.GetData(str, ref sErrorMsg, iCompId);

                if (ds != null && ds.Tables.Count > 0)
                {
                    DataTable _dtR1Data = ds.Tables[0];
                    if (_dtR1Data != null && _dtR1Data.Rows.Count > 0)
                    {
                        _lstInvoices = _BLGen.ConvertToList<InvalidBusinessTypeInvoices>(_dtR1Data);
                    }
                }
                else
                {
                    FConvert.LogFile("DradeVelReturnsDB.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetInvalidBusinessTypeInvoices - Query Error : " + sErrorMsg);
                    strError = sErrorMsg;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("DradeVelReturnsDB.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetInvalidBusinessTypeInvoices : " + ex.Message);
                strError = ex.Message;
            }

            return _lstInvoices;
        }

        /// <summary>
        /// Returns null or empty input unchanged. Otherwise it removes every character except
        /// digits, commas, hyphens and spaces; for example, "5, 7;9x" becomes "5, 79", because
        /// removed characters are not replaced with separators.
        /// </summary>
        private static string SanitizeIdList(string sIds)
        {
            if (string.IsNullOrEmpty(sIds))
                return sIds;
            return new string(sIds.Where(ch => (ch >= '0' && ch <= '9') || ch == ',' || ch == '-' || ch == ' ').ToArray());
        }

    }
}
