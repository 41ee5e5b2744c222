/*
 * Builds two read-only SQL reports for GST returns and returns them as DataTables. The first lists
 * the lines of self-invoice vouchers. The second lists refund vouchers together with the documents
 * their references point to. Each method builds its query in a StringBuilder from year-suffixed
 * table names, caller-supplied WHERE fragments and option flags, runs it through objBLReg.GetData
 * and keeps the first table of the result. Both handle errors the same way: a failed query or any
 * exception is logged, strError is filled and null is returned, while a query that finds nothing
 * yields an empty table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Focus.DatabaseFactory;
using Focus.Common.DataStructs;
using Focus.Common;
using Focus.Conn;
using Focus.CoreMasters.BL;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using DradeVel.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
namespace DradeVel.BL
{
    public partial class BLGSTR3B
    {
        #region Self Invoices
        /// <summary>
        /// Returns one row per body line of the voucher type found for the abbreviation RCM. Each
        /// row carries tax rates, tax amounts, taxable value and quantity, plus the bill and
        /// adjusted-voucher details held in that type's own data table. sSEDate must be a complete
        /// SQL predicate, since it is placed straight after WHERE.
        /// </summary>
        public DataTable Get3BSelfInvoices(int iCompId, string sSEDate, string sCustFilterQry, bool bReportUOM, ref string strError)
        {
            string sqlErrStr = string.Empty;
            DataTable dtFlds = new DataTable();
            try
            {
                bool bItemtypeHSNcode = false;
                StringBuilder sbQr = new StringBuilder();
                // A result of zero or less means no such voucher type exists, so the whole query
                // is skipped; the extension table names below are built from this number.
                int iSelfInvNo = objBLGen.GetVoucherTypebyAbbr(iCompId, "RCM");
                if (iSelfInvNo > 0)
                {
                    // The outer select reads the derived table built below and adds the adjusted
                    // voucher's type and name through the LEFT JOIN on cv.sAbbr. PurType is 1 when
                    // bits 8–15 of that type (the & 0xff00 mask) equal one of the listed values,
                    // and 0 when no abbreviation matched.
                    sbQr.AppendFormat("SELECT CASE WHEN ((cv.iVoucherType&0xff00) IN (2560,1280,768,2304,7936,8192)) THEN 1 ELSE 0 END as PurType,cv.iVoucherType RefAdjVType,cv.sName RefAdjVName,VName,VType,InvNo,InvDate,AdjInvVt,AdjInvNo,InvValue,"); // 04-10-2021
                    // A line whose computed TaxableValue is 0 falls back to its gross amount, so
                    // lines without tax rates still report a value.
                    sbQr.AppendFormat("ProdCategory, ProdType, FUnits,ReverseCharge,Rate,ValidRate,CGSTRate,CGSTAmount,SGSTRate,SGSTAmount,IGSTRate,IGSTAmount,CASE WHEN (TaxableValue = 0) THEN Gross ELSE TaxableValue END as TaxableValue,Quantity,Gross,BillNo,BillDate,VNo");
                    sbQr.AppendFormat(" FROM (");
                    // iYearId picks the year-specific header, data and voucher tables, and every
                    // table name below uses the same value, so the query reads a single year.
                    sbQr.AppendFormat("SELECT v.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo,Abs(d.mAmount2) InvValue,dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) InvDate,", iYearId);
                    sbQr.AppendFormat("CASE WHEN (p.ProductCategory IS NULL OR p.ProductCategory IN (0)) THEN 'Normal' WHEN (p.ProductCategory = 1) THEN 'Capital Goods' WHEN (p.ProductCategory = 2) THEN 'Exempted' WHEN(p.ProductCategory= 3) THEN 'Non-GST' WHEN(p.ProductCategory = 4) THEN 'Reverse Charge' WHEN (p.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory, ", iYearId);
                    // The product-type rule here and the GROUP BY further down must use the same
                    // column, which is why the choice is kept in bItemtypeHSNcode.
                    if (objBLGen.IsItemtypeHSNcodeEnabled(iCompId))
                    {
                        bItemtypeHSNcode = true;
                        // CHARINDEX returns 1 only when the code starts with 99: 998314 gives
                        // Service, 8471 gives Goods, and a NULL code is read as empty and gives
                        // Goods.
                        sbQr.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(p.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                    }
                    else
                    {
                        sbQr.AppendFormat(" CASE WHEN (p.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                    }
                    // With bReportUOM the quantity and unit come from the base-unit columns,
                    // otherwise from the unit entered on the line; the GROUP BY switches the same
                    // way and both places must change together.
                    if (bReportUOM)
                    {
                        sbQr.AppendFormat("ISNULL(p.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(p.iDefaultBaseUnitName) Units,");   //18-02-2020
                        sbQr.AppendFormat("ISNULL(CAST(ABS(a.fQuantityInBase) as decimal(20,2)),0) Quantity,");  //31-01-2020
                    }
                    else
                    {
                        sbQr.AppendFormat("ISNULL(mCore_Units.sName,'') FUnits,dbo.fGST_GetFUnits(mCore_Units.sName) Units,");
                        sbQr.AppendFormat("ISNULL(CAST(ABS(a.fQuantity) as decimal(20,2)),0) Quantity,");
                    }
                    // Rate takes the IGST rate when it is positive and otherwise adds the CGST and
                    // SGST rates, e.g. 9 + 9 gives 18.00.
                    sbQr.AppendFormat("CASE WHEN(p.ProductCategory = 4) THEN 'Y' ELSE 'N' END as ReverseCharge,CASE WHEN (ISNULL(TBS.mInput2,0) > 0) THEN CAST(ISNULL(TBS.mInput2,0) as decimal(20,2)) ELSE CAST(ISNULL((CAST(ISNULL(TBS.mInput0,0) as decimal(20,3)) + CAST(ISNULL(TBS.mInput1,0) as decimal(20,3))), 0) as decimal(20,2)) END as Rate,");
                    // ValidRate is 1 only when the sum of all three rates, cast to two places, is
                    // one of the listed values: 9 + 9 + 0 = 18.00 passes, 9 + 8 = 17.00 does not.
                    sbQr.AppendFormat("CASE WHEN (ISNULL((CAST(ISNULL(TBS.mInput0,0) as decimal(20,2)) + CAST(ISNULL(TBS.mInput1,0) as decimal(20,2)) + CAST(ISNULL(TBS.mInput2,0) as decimal(20,2))), 0)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00) THEN 1 ELSE 0 END as ValidRate,");
                    sbQr.AppendFormat("CAST(ISNULL(TBS.mInput0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(TBS.mVal0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(TBS.mInput1,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(TBS.mVal1,0) as decimal(20,2)) SGSTAmount,CAST(ISNULL(TBS.mInput2,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(TBS.mVal2,0) as decimal(20,2)) IGSTAmount,");
                    // Works the taxable value back from the tax: with IGST it is 100 / rate ×
                    // amount, e.g. 100 / 18 × 90 = 500.00. Otherwise CGST and SGST rates and
                    // amounts are summed first. NULLIF turns a zero divisor into NULL so the
                    // division yields NULL instead of failing. ISNULL then reports 0, which
                    // triggers the Gross fallback in the outer select.
                    sbQr.AppendFormat("CASE WHEN (ISNULL(TBS.mInput2,0) > 0) THEN ISNULL(CAST(100 / NULLIF((+cast(SUM(TBS.mInput2) as decimal(20, 2))), 0) * NULLIF((+cast(SUM(TBS.mVal2) as decimal(20, 2))), 0) as decimal(20, 2)),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(TBS.mInput0) as decimal(20, 3)) + cast(SUM(TBS.mInput1) as decimal(20, 3))), 0) * NULLIF((+cast(SUM(TBS.mVal0) as decimal(20, 2)) + cast(SUM(TBS.mVal1) as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,");
                    sbQr.AppendFormat("ISNULL(CAST(ABS(a.mGross) as decimal(20, 2)),0) Gross,");
                    // BillDate stays empty when the stored value is NULL or 0, so fGST_GetDate is
                    // only called on non-zero values.
                    sbQr.Append("ISNULL(tbody.BillNo, '') as BillNo,case when (ISNULL(tbody.BillDate,0) <> 0) then dbo.fGST_GetDate(tbody.BillDate) else '' end BillDate,ISNULL(tbody.VNO, '') as VNo,");
                    // VNO holds an abbreviation and a number split by a colon; ABC:123 gives
                    // AdjInvVt ABC and AdjInvNo 123. Without a colon CHARINDEX is 0, so AdjInvVt
                    // is empty and AdjInvNo keeps the whole text.
                    sbQr.Append("CASE WHEN (ISNULL(tbody.VNO, '') <> '') THEN (SUBSTRING(tbody.VNO,0,CHARINDEX(':',tbody.VNO))) ELSE '' END as AdjInvVt,");
                    sbQr.Append("CASE WHEN (ISNULL(tbody.VNO, '') <> '') THEN (SUBSTRING(tbody.VNO,CHARINDEX(':',tbody.VNO) + 1,LEN(tbody.VNO))) ELSE '' END as AdjInvNo");
                    sbQr.AppendFormat(" FROM tCore_Header_{0}  ", iYearId);
                    sbQr.AppendFormat(" JOIN cCore_Vouchers_{0} v on v.iVoucherType=tCore_Header_{0}.iVoucherType ", iYearId);
                    sbQr.AppendFormat(" JOIN tCore_Data_{0} d on d.iHeaderId=tCore_Header_{0}.iHeaderId ", iYearId);
                    // LEFT JOINs keep data rows that have no inventory line, product, unit or
                    // screen data; the ISNULL calls above turn their missing values into zeros or
                    // empty strings.
                    sbQr.AppendFormat(" LEFT JOIN tCore_Indta_{0} a on a.iBodyId= d.iBodyId ", iYearId);
                    sbQr.AppendFormat(" LEFT JOIN vmCore_Product p on p.iMasterId=a.iProduct");
                    sbQr.AppendFormat(" LEFT JOIN mCore_Units ON mCore_Units.iMasterId = a.iUnit", iYearId);
                    // These extension tables are named after the voucher type number as well as
                    // the year, so they are read only for the self-invoice type.
                    sbQr.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iSelfInvNo, iYearId);
                    sbQr.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = d.iBodyId", iSelfInvNo, iYearId);
                    sbQr.AppendFormat(" LEFT JOIN tCore_IndtaBodyScreenData_{0} TBS on TBS.iBodyId=d.iBodyId ", iYearId);
                    sbQr.AppendFormat("WHERE {0} and tCore_Header_{1}.iVoucherType IN (" + iSelfInvNo.ToString() + ") ", sSEDate, iYearId);
                    // Only authorised lines of vouchers that are not suspended are reported.
                    sbQr.AppendFormat(" AND d.iAuthStatus = 1  AND tCore_Header_{0}.bSuspended = 0", iYearId);
                    // Drops vouchers whose iDate lies strictly between the two fixed values; dates
                    // equal to either bound are kept.
                    sbQr.AppendFormat(" AND (tCore_Header_{0}.iDate <= {1} OR tCore_Header_{0}.iDate >= {2}) ", iYearId, 132188684, 132317697);
                    // The filter is appended right after the other WHERE conditions, so it must
                    // begin with a connective such as AND.
                    if (sCustFilterQry != "")
                    {
                        sbQr.AppendFormat(" " + sCustFilterQry);
                    }
                    // Grouping on d.iBodyId keeps one row per body line. Every non-aggregated
                    // column of the inner select must also appear in this list.
                    sbQr.AppendFormat(" GROUP BY d.iBodyId,v.sName,tCore_Header_{0}.iVoucherType ,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate,d.mAmount2,p.ProductCategory,TBS.mInput0,TBS.mInput1,TBS.mInput2,a.mGross,TBS.mVal0,TBS.mVal1,TBS.mVal2, ", iYearId);
                    if (bItemtypeHSNcode)
                    {
                        sbQr.AppendFormat("p.HSNSAC,");
                    }
                    else
                    {
                        sbQr.AppendFormat("p.iProductType,");
                    }
                    if (bReportUOM)
                    {
                        sbQr.AppendFormat("a.fQuantityInBase,p.iDefaultBaseUnitName,", iYearId);
                    }
                    else
                    {
                        sbQr.AppendFormat("a.fQuantity,mCore_Units.sName,", iYearId);
                    }
                    sbQr.AppendFormat("tbody.BillNo,tbody.BillDate,tbody.VNO");
                    // The closing parenthesis ends the derived table aliased a that the outer
                    // select reads.
                    sbQr.AppendFormat(")a LEFT JOIN cCore_Vouchers_{0} cv ON cv.sAbbr = a.AdjInvVt", iYearId);
                    string sQr = sbQr.ToString();
                    // A null DataSet is treated as a query error with its message in sqlErrStr. A
                    // result with no tables leaves dtFlds as the empty table created at the start.
                    DataSet dts = objBLReg.GetData(sQr, ref sqlErrStr, iCompId);
                    if (dts != null)
                    {
                        if (dts.Tables.Count > 0)
                        {
                            dtFlds = dts.Tables[0];
                        }
                    }
                    else
                    {
                        FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR3B] Get3BSelfInvoices - Query Error : " + sqlErrStr);
                        strError = sqlErrStr;
                        return null;
                    }
                }
                else
                {
                    // Not treated as an error: strError is left untouched and the empty table is
                    // returned below.
                    FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR3B] Get3BSelfInvoices - Self Invoices not created. ");
                }
                return dtFlds;
            }
            catch (Exception ex)
            {
                // Any exception is logged and its message passed back through strError, with null
                // returned.
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR3B] Get3BSelfInvoices : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }
        #endregion
        /// <summary>
        /// Returns refund vouchers of type iVoucherType, each joined to the documents its
        /// references point to, with party, place-of-supply, tax, rate and adjustment-match
        /// columns. sSEDate, sCustFilterQry and sCondition are appended as raw SQL inside the WHERE
        /// clause. When iTag is below 0, the MultiEntity column is left out of every level of the
        /// query.
        /// </summary>
        public DataTable GetCDNRPaymentInvoicesforExcelUpload(int iCompId, int iVoucherType, string sBType, List<GSTFieldsMapping> lstVMD, string sSEDate, int iTag, int CurSelId, string sCustFilterQry, string sCondition, int iSec, string sTbljoin, string sColumns, string sColumnsGroupBy, bool bAt, bool bTurnoverCondition, ref string strError)
        {
            string sqlErrStr = string.Empty;
            DataTable dtFlds = new DataTable();
            try
            {

                string sQry = string.Empty;
                string sBillNo = string.Empty;
                string sBillDate = string.Empty;
                string sBTable = string.Empty;
                string sBJoin = string.Empty;
                string sBusinessType = string.Empty;
                string sVNumericPrefix = string.Empty;
                string sPreGSTRefAdjInvoice = string.Empty;
                string sPreGSTInvoice = string.Empty;
                string sPreGST = string.Empty;
                // Unlike the self-invoice query, the year suffix here comes from
                // GetiYearID.iYearID.
                int iYear = GetiYearID.iYearID;
                StringBuilder sbQr = new StringBuilder();
                // The outermost level groups the joined rows so that RefAdjAmount is summed across
                // all linked documents of one refund row.
                sbQr.AppendFormat("SELECT iDate,RefAdjVType,RefAdjNo,RefAdjVName,RefAdjDate,AdjInvNo,ValidAdjInvNo,AdjInvDate,AdjInvValue,GSTIN,ValidGSTIN,Document,HSN,Product,Quantity,Units,FUnits,");// 08-07-2022
                // MultiEntity is added to select and group-by lists at several levels. Every one
                // of these iTag checks must stay in step, or SQL Server rejects the column as
                // ungrouped or unknown.
                if (iTag > -1)
                {
                    sbQr.AppendFormat("MultiEntity,");
                }
                // ValidAdjustment is 1 when the summed linked amounts equal the summed reference
                // amounts; references of 600 and 400 against linked amounts of 600 and 400 give
                // 1000 = 1000, so 1.
                sbQr.AppendFormat("CAST(ISNULL(SUM(ABS(RefAdjAmount)),0) as decimal(20,2)) RefAdjAmount, CASE WHEN (ISNULL(SUM(ABS(RefAdjAmount)),0) = ISNULL(SUM(ABS(InvAdjAmount)),0)) THEN 1 ELSE 0 END as ValidAdjustment,");
                sbQr.AppendFormat("NumericPrefix,NatureofDocument,VType,VName,VoucherNo InvNo,InvDate,CustomerVendor,SalesPurAccount, DocType,ReasonIssueNote,PlaceofSupply,ValidPlaceofSupply,iPlaceofSupply,InvValue,");// 20-06-2022
                sbQr.AppendFormat("ValidInvValue,CGSTAmount as CGST,SGSTAmount as SGST,IGSTAmount as IGST,Rate,ValidRate,TaxableValue,Cess,BusinessType,TypeofTaxpayers,URType,PreGST,iStatus");
                sbQr.AppendFormat(" FROM (");
                // At this level, tCore_Header and cCore_Vouchers are the document reached through
                // the reference join below, not the refund. So RefAdjNo, AdjInvNo and both dates
                // describe the linked document. DISTINCT removes duplicate rows the join can
                // produce.
                sbQr.AppendFormat("SELECT DISTINCT tCore_Header_{0}.iVoucherType RefAdjVType,tCore_Header_{0}.sVoucherNo RefAdjNo,cCore_Vouchers_{0}.sName RefAdjVName,dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) RefAdjDate,tCore_Header_{0}.sVoucherNo AdjInvNo,1 ValidAdjInvNo,dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) AdjInvDate,0.00 AdjInvValue,a.GSTIN,1 ValidGSTIN,", iYear); // 01-10-2021
                if (iTag > -1)
                {
                    sbQr.AppendFormat("a.MultiEntity,");
                }
                // Document, HSN, Product, Quantity, Units and FUnits are fixed values, since
                // refund rows carry no item detail here.
                sbQr.AppendFormat("a.iDate,'CN-Sales' Document,'Y' HSN,'' Product,CAST(0 as decimal(20, 2)) Quantity,'Y' Units,'Y' FUnits,");
                sbQr.AppendFormat("ISNULL(ABS(tCore_Data_{0}.mAmount2),0) RefAdjAmount, a.InvAdjAmount,", iYear); //20-06-2022
                // NumericPrefix is 1 when the voucher number holds only digits: 1045 gives 1,
                // R-1045 gives 0.
                sbQr.AppendFormat("CASE WHEN (a.VoucherNo NOT LIKE '%[^0-9]%') THEN 1 ELSE 0 END as NumericPrefix,");
                sbQr.AppendFormat("'Refund Voucher' NatureofDocument,a.VType,a.VName,a.VoucherNo,a.InvDate,a.CustomerVendor,a.SalesPurAccount, a.DocType,a.ReasonIssueNote,a.PlaceofSupply,a.ValidPlaceofSupply");
                sbQr.AppendFormat(",a.iPlaceofSupply,a.InvValue,a.ValidInvValue,a.CGSTAmount,a.SGSTAmount,a.IGSTAmount,a.Rate,CASE WHEN a.Rate IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00) THEN 1 ELSE 0 END as ValidRate,a.TaxableValue,a.Cess,a.BusinessType,a.TypeofTaxpayers,a.URType,"); // 08-07-2022
                // PreGST tests the linked document's date, not the refund's, against the fixed
                // value. The inner query separately requires the refund itself to be on or after
                // that same value.
                sbQr.AppendFormat("CASE WHEN (tCore_Header_{0}.iDate < {1}) THEN 'Y' ELSE 'N' END as PreGST,1 iStatus", iYear, 132187905);
                sbQr.AppendFormat(" FROM (");
                // The innermost query reads refund lines with their reference rows. iRef is masked
                // with 0x7fffffff to clear its top bit, and the masked value is matched against
                // tCore_Refrn.iRef below.
                sbQr.AppendFormat("SELECT tCore_Header_{0}.iDate,ISNULL(ABS(tCore_Refrn_{0}.mAmount),0) InvAdjAmount,tCore_Header_{0}.iVoucherType VType,(tCore_Refrn_{0}.iRef&0x7fffffff) iRef,cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.sVoucherNo VoucherNo,dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) InvDate,", iYear); //20-06-2022
                if (iTag > -1)
                {
                    sbQr.AppendFormat("tCore_Data_{0}.iFaTag MultiEntity,", iYear);
                }
                sbQr.AppendFormat(" vmCore_Account.sName CustomerVendor,vAcct.sName SalesPurAccount, ISNULL(vmCore_Account.GSTIN,'') GSTIN,");
                // A NULL or 0 business type counts as B2B, and any value other than 0, 1 or 2
                // becomes IMP. URType keeps only the B2B and B2CL cases and is empty otherwise.
                sbQr.AppendFormat("CASE WHEN (ISNULL(vmCore_Account.BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(vmCore_Account.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(vmCore_Account.BusinessTypes, 0) = 2) THEN 'EXP' ELSE 'IMP' END as BusinessType,ISNULL(vmCore_Account.TypeofTaxpayers, 0) TypeofTaxpayers, "); //20-06-2022
                sbQr.AppendFormat("CASE WHEN (ISNULL(vmCore_Account.BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(vmCore_Account.BusinessTypes, 0) = 1) THEN 'B2CL'  ELSE '' END as URType, "); //20-06-2022
                // DocType comes from bits 8–15 of the voucher type: 3840 gives D, 4096 gives C and
                // 4864 gives R. The section filter below admits only 4864, so refund rows get R.
                sbQr.AppendFormat("CASE WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (3840)) THEN 'D' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4096)) THEN 'C' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4864)) THEN 'R' ELSE '' END as DocType,", iYear);
                // A missing or 0 reason maps to 01-Sales Return, and any value above 5 maps to
                // 07-Others.
                sbQr.AppendFormat("CASE WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 0) THEN '01-Sales Return' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 1) THEN '02-Post Sale Discount' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 2) THEN '03-Deficiency in services' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 3) THEN '04-Correction in Invoice' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 4) THEN '05-Change in POS' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 5) THEN '06-Finalization of Provisional assessment' ELSE '07-Others' END as ReasonIssueNote,");
                // ValidPlaceofSupply needs both a place of supply on the header and a positive
                // state TIN; an empty TIN is read as 0 for both the lookup and iPlaceofSupply.
                sbQr.AppendFormat("CASE WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply, CASE WHEN (vState.TIN IS NULL OR  vState.TIN = '') THEN 0 ELSE vState.TIN END as iPlaceofSupply, CASE WHEN ((ISNULL(theader.PlaceofSupply, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply,");
                sbQr.AppendFormat(" CAST(ISNULL(tbody.irt, 0) as decimal(20, 2)) IGSTAmount, CAST(ISNULL(tbody.crt, 0) as decimal(20, 2)) CGSTAmount , CAST(ISNULL(tbody.srt, 0) as decimal(20, 2)) SGSTAmount,CAST(ISNULL(tbody.csrt, 0) as decimal(20,2)) Cess,CAST(ISNULL(tbody.crt, 0) + ISNULL(tbody.srt, 0) as decimal(20, 2)) CSGSTAmount,");
                // InvValue and TaxableValue are the same sum of absolute line amounts;
                // ValidInvValue is 1 only when that sum is positive.
                sbQr.AppendFormat("CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)),0) as decimal(20,2)) InvValue,CASE WHEN(ISNULL(CAST(SUM(ABS(tCore_Data_{0}.mAmount2)) as decimal(20, 2)), 0) > 0) THEN 1 ELSE 0 END as ValidInvValue,CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)),0) as decimal(20,2)) TaxableValue,", iYear); //20-06-2022
                // Rate is tax as a percentage of the line amount: IGST of 18 on 100 gives 100 × 18
                // / 100 = 18.00, and without IGST, CGST and SGST are added first. A zero tax or
                // amount becomes NULL through NULLIF, and ISNULL then reports 0.
                sbQr.AppendFormat("CASE WHEN (ISNULL(tbody.irt, 0) > 0) THEN ISNULL(SUM(ABS(CAST((100 * NULLIF((+cast(tbody.irt as decimal(20, 2))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2))), 0) as decimal(20, 2)))),0) ELSE ISNULL(SUM(ABS(CAST((100 * NULLIF((+cast(tbody.crt as decimal(20, 2)) + cast(tbody.srt as decimal(20, 2))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2))), 0) as decimal(20, 2)))),0) END as Rate", iYear);
                sbQr.AppendFormat(" FROM tCore_Header_{0}", iYear);
                sbQr.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYear);
                sbQr.AppendFormat(" JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYear);
                // As in the self-invoice query, these tables are named after the voucher type and
                // year, so iVoucherType must be a type that has them.
                sbQr.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVoucherType, iYear);
                sbQr.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", iVoucherType, iYear);
                sbQr.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.PlaceofSupply  ");
                sbQr.AppendFormat(" LEFT JOIN vmCore_Account ON vmCore_Account.iMasterId = tCore_Data_{0}.iCode", iYear);
                sbQr.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iBookNo", iYear);
                sbQr.AppendFormat(" LEFT JOIN tCore_Refrn_{0} ON tCore_Refrn_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYear);
                sbQr.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2}", sSEDate, iYear, iVoucherType);
                // sqlErrStr is cleared because IsReturnsEnabled writes into it and the same
                // variable is later handed to GetData.
                sqlErrStr = string.Empty;
                //Version 1.0 Starts
                if (!objBLPref.IsReturnsEnabled(iCompId, ref sqlErrStr))
                {
                    // When returns are not enabled, only vouchers whose iGSTFlag bits 4–7 read 0
                    // or 6 are kept; a flag of 0x65 gives 0x60 / 16 = 6 and passes.
                    sbQr.AppendFormat(" AND (ISNULL((0xf0&tCore_Header_{0}.iGSTFlag)/16,0) in (0,6))", iYear);
                }
                //Version 1.0 Close
                sbQr.AppendFormat(" AND tCore_Header_{0}.iVoucherType IN (select iVoucherType from cGST_Sections_{0} where sSectionName='Refund Voucher' and (iVoucherType&0xff00) IN (4864))", iYear);
                // Only authorised, current-version, unsuspended refund lines are read, and only
                // those dated on or after the same fixed value used for PreGST.
                sbQr.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYear);
                sbQr.AppendFormat(" AND (tCore_Header_{0}.iDate >= {1})", iYear, 132187905);
                // Both fragments are appended even when blank. Each non-blank one must begin with
                // a connective such as AND, since it extends the WHERE clause.
                sbQr.AppendFormat(" " + sCustFilterQry);
                sbQr.AppendFormat(" " + sCondition);
                // The inner grouping lets InvValue and Rate sum over the lines that share the same
                // voucher, reference, party and tax columns.
                sbQr.AppendFormat(" GROUP BY cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate,tCore_Refrn_{0}.mAmount,tCore_Refrn_{0}.iRef,", iYear);
                sbQr.AppendFormat("vmCore_Account.sName,vAcct.sName,vmCore_Account.iAccountType,vmCore_Account.GSTIN,vmCore_Account.BusinessTypes,vmCore_Account.TypeofTaxpayers,");
                sbQr.AppendFormat("theader.PlaceofSupply,theader.ReasonForIssuingNote,tbody.crt,tbody.srt,tbody.irt,tbody.csrt,vState.TIN", iYear);
                if (iTag > -1)
                {
                    sbQr.AppendFormat(",tCore_Data_{0}.iFaTag", iYear);
                }
                sbQr.AppendFormat(" )a ");
                // Each row of a is joined to every reference row with the same iRef, then to that
                // row's data line when iRefType is 0 or 1. Because tCore_Header is inner-joined
                // after these LEFT JOINs, rows without a matching data line drop out.
                sbQr.AppendFormat(" LEFT JOIN tCore_Refrn_{0} ON a.iRef = (tCore_Refrn_{0}.iRef)", iYear);
                sbQr.AppendFormat(" LEFT JOIN tCore_Data_{0} ON tCore_Data_{0}.iBodyId = tCore_Refrn_{0}.iBodyId AND tCore_Refrn_{0}.iRefType IN (0,1)", iYear);
                sbQr.AppendFormat(" JOIN tCore_Header_{0} ON tCore_Header_{0}.iHeaderId = tCore_Data_{0}.iHeaderId", iYear);
                sbQr.AppendFormat(" JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYear);
                // With bTurnoverCondition, linked documents are limited to those dated on or
                // before the fixed value.
                if (bTurnoverCondition)//24-02-2020
                {
                    sbQr.AppendFormat(" where (tCore_Header_{0}.iDate <= {1}) ", iYear, 132188684);
                }
                sbQr.AppendFormat(")b");

                // The outer GROUP BY repeats every non-summed column of the outer select, so a
                // column added there must be added here too.
                sbQr.AppendFormat(" GROUP BY iDate,RefAdjVType,RefAdjNo,RefAdjVName,RefAdjDate,AdjInvNo,ValidAdjInvNo,AdjInvDate,AdjInvValue,GSTIN,ValidGSTIN,Document,HSN,Product,Quantity,Units,FUnits,");
                sbQr.AppendFormat(" NumericPrefix,NatureofDocument,VType,VName,VoucherNo,InvDate,CustomerVendor,SalesPurAccount, DocType,ReasonIssueNote,PlaceofSupply,ValidPlaceofSupply,iPlaceofSupply,InvValue,");
                sbQr.AppendFormat(" ValidInvValue,CGSTAmount,SGSTAmount,IGSTAmount,Rate,ValidRate,TaxableValue,Cess,BusinessType,TypeofTaxpayers,URType,PreGST,iStatus");
                if (iTag > -1)
                {
                    sbQr.AppendFormat(",MultiEntity");
                }

                sQry = sbQr.ToString();
                // A null DataSet is logged and returned as null with strError set, while a result
                // with no tables stays the empty table.
                DataSet dts = objBLReg.GetData(sQry, ref sqlErrStr, iCompId);
                if (dts != null)
                {
                    if (dts.Tables.Count > 0)
                    {
                        dtFlds = dts.Tables[0];
                    }
                }
                else
                {
                    FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR3B] GetCDNRPaymentInvoicesforExcelUpload - Query Error : " + sqlErrStr);
                    strError = sqlErrStr;
                    return null;
                }
                return dtFlds;
            }
            catch (Exception ex)
            {
                // The exception message goes only to the log; strError receives whatever sqlErrStr
                // holds at this point, and null is returned.
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR3B] GetCDNRPaymentInvoicesforExcelUpload : " + ex.Message.ToString());
                strError = sqlErrStr;
                return null;
            }

        }


    }
}
