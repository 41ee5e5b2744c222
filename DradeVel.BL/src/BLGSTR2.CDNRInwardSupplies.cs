/*
 * Builds and runs one SQL query that returns the credit and debit note rows of a single voucher
 * type for inward supplies, as a DataTable with one row per grouped body line.
 * GetG2CDNRInvoicesforInwardSupplies first fixes the year suffix used in every table name. For
 * voucher types found by the second objBLGen lookup, it turns the caller's GSTFieldsMapping
 * entries into year-qualified column references. It then builds an inner SELECT whose column set
 * depends on the voucher type, iEnableCrDrBodyFldsQuery and the transaction-currency preference,
 * collecting every non-aggregated expression in sGroupBy so the GROUP BY matches the SELECT. An
 * outer SELECT over derived table a adds Rate, ValidRate and a fallback TaxableValue before
 * objBLReg.GetData runs the text, and failures come back through strError with a null result.
 */
using System.Collections.Generic;
using System;
using System.Data;
using DradeVel.DataStructs;
using System.Linq;
using Focus.Common.DataStructs;

namespace DradeVel.BL
{
    public partial class BLGSTR2
    {
        /// <summary>
        /// Returns the first table of the query result, an empty DataTable when the result has no
        /// tables, or null after logging when GetData yields no data set or anything throws. The
        /// iSec argument is always replaced inside. sSEDate must be a complete predicate because it
        /// directly follows WHERE. sCustFilterQry and sCondition are appended as raw SQL and so
        /// must start with their own AND. sColumns, when not blank, must start with a comma because
        /// the preceding Cess column ends without one.
        /// </summary>
        public DataTable GetG2CDNRInvoicesforInwardSupplies(int iCompId, bool bOnline, bool bSubLedger, GSTPreferences objPref, int iVoucherType, string sBType, List<GSTFieldsMapping> lstVMD,
        string sSEDate, string sCustFilterQry, string sCondition, int iSec, string sTbljoin, string sColumns, string sColumnsGroupBy, int iEnableCrDrBodyFldsQuery, ref string strError, int iTypeofPurchase = -1, bool bValidateGSTIN = false, bool bRecoClosedCompany = false)
        {
            // Created up front so that a data set holding no tables still yields an empty table
            // rather than null; only the failure paths return null.
            var dt = new DataTable();
            try
            {
                // Collects error text from the objBLGen helpers and from GetData. Only the GetData
                // failure copies it into strError; helper errors written here are otherwise
                // dropped.
                string sError = string.Empty;
                string sQuery = string.Empty, sQuery1 = string.Empty, sScreenDataJoin = string.Empty, sGroupBy = string.Empty;
                // Each of these holds a "table+year.column" reference built from lstVMD. An empty
                // string means the field is not mapped, and every later branch tests for that
                // before putting the column into the SELECT or GROUP BY.
                string sColumnIGSTRate = string.Empty, sColumnCGSTRate = string.Empty, sColumnSGSTRate = string.Empty, sColumnCessRate = string.Empty, sColumnTaxableValue = string.Empty,
                sColumnRoundOff = string.Empty, sColumnOtherCharges = string.Empty, sColumnDiscount = string.Empty, sColumnCessNonAdvl = string.Empty, sColumnStateCessRate = string.Empty, sColumnStateCessNonAdvl = string.Empty;
                // Default to "NO" so that, if GetBodyFieldsPostAccountsValue leaves them
                // unchanged, the inclusive-tax CASE arms compare 'NO' = 'NO' and take the
                // subtract-the-tax denominator.
                string sInclusive = "NO", sOutExclusive = "NO", sBodyCSRT = "NO";
                // Set only when the matching mapping has iHBSFM 4. They decide whether round-off,
                // other charges and discount are read straight from the row and whether the
                // bFooter flags come out as 1.
                bool bRoundOffTaxable = false, bOtherCharges = false, bDiscount = false;
                // Turned on when the voucher has an Item body field in the non-item path. It later
                // adds the bItem product join and its iTreeId filter.
                var bItem = false;

                // The incoming iSec is discarded; the company's year id from FConvert.GetYearId
                // becomes the suffix of every year-partitioned table. For example, year id 5 makes
                // the query read tCore_Header_5 and tCore_Data_5.
                iSec = Focus.Common.DataStructs.FConvert.GetYearId(iCompId);
                // For a closed company, reconciliation reads the tables whose suffix is one lower.
                // With year id 5, the query then uses tCore_Header_4, and every column reference
                // built below also carries 4.
                if (bRecoClosedCompany)
                {
                    iSec--;
                }
                // lstARVouchersFldsQuery decides only the IsSalRet flag. lstCRVouchersFldsQuery
                // decides the main split: voucher types in it get item-level columns from mapped
                // screen-data fields, and all others get tax amounts from the per-voucher-type
                // body table.
                var lstARVouchersFldsQuery = objBLGen.GetVTypesByBaseVType("1792", ref sError, 0);
                var lstCRVouchersFldsQuery = objBLGen.GetVTypesByBaseVType("1792,6400,2048", ref sError, 0);
                // This same membership test is repeated unchanged further down. Each repeat
                // chooses the matching SQL for the same case, so the SELECT, the joins and the
                // GROUP BY stay in agreement.
                if (lstCRVouchersFldsQuery.Where(x => x.ID == iVoucherType).ToList().Count() > 0)
                {
                    // Trims sParameterName in place on the caller's objects so the exact-match
                    // lookups below still find names stored with padding. The caller's list
                    // therefore comes back trimmed.
                    lstVMD.ForEach(x => x.sParameterName = x.sParameterName.Trim());
                    // Each list holds the mapping entries for one parameter name, and only the
                    // first entry of each is used. The crt list deliberately gathers both crt and
                    // srt so the two rate columns are handled together.
                    var crt = lstVMD.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt").ToList();
                    var irt = lstVMD.Where(x => x.sParameterName == "irt").ToList();
                    var csrt = lstVMD.Where(x => x.sParameterName == "csrt").ToList();
                    var txval = lstVMD.Where(x => x.sParameterName == "txval").ToList();
                    var roundoff = lstVMD.Where(x => x.sParameterName == "roundoff").ToList();
                    var othercharges = lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList();
                    var discount = lstVMD.Where(x => x.sParameterName == "Discount").ToList();
                    var cessnonadval = lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList();
                    var statecess = lstVMD.Where(x => x.sParameterName == "StateCes").ToList();
                    var statecessnonadvlamt = lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList();

                    // If either crt or srt is mapped, both must be present: cgst[0] and sgst[0]
                    // are indexed without a count check, and an empty list throws into the outer
                    // catch, which returns null.
                    if (crt.Count > 0)
                    {
                        var cgst = crt.Where(x => x.sParameterName == "crt").ToList();
                        if (!string.IsNullOrEmpty(cgst[0].sColumn))
                        {
                            // Builds the reference by putting the year right after the table name.
                            // For example, sTableName "tCore_IndtaBodyScreenData_" with year 5 and
                            // sColumn "CGSTInput" gives "tCore_IndtaBodyScreenData_5.CGSTInput".
                            // An empty sColumn leaves the field unmapped.
                            sColumnCGSTRate = cgst[0].sTableName + iSec + "." + cgst[0].sColumn;
                        }
                        var sgst = crt.Where(x => x.sParameterName == "srt").ToList();
                        if (!string.IsNullOrEmpty(sgst[0].sColumn))
                        {
                            sColumnSGSTRate = sgst[0].sTableName + iSec + "." + sgst[0].sColumn;
                        }
                    }
                    // IGST rate, cess rate and taxable value are taken whenever they have a
                    // column, with no iHBSFM check, unlike the footer-type fields below.
                    if (irt.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(irt.ToList()[0].sColumn))
                        {
                            sColumnIGSTRate = irt.ToList()[0].sTableName + iSec + "." + irt.ToList()[0].sColumn;
                        }
                    }
                    if (csrt.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(csrt.ToList()[0].sColumn))
                        {
                            sColumnCessRate = csrt.ToList()[0].sTableName + iSec + "." + csrt.ToList()[0].sColumn;
                        }
                    }
                    if (txval.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(txval.ToList()[0].sColumn))
                        {
                            sColumnTaxableValue = txval.ToList()[0].sTableName + iSec + "." + txval.ToList()[0].sColumn;
                        }
                    }
                    // Round-off is used only when iHBSFM is 3 or 4; any other value leaves it
                    // unmapped and the query emits 0. The value 4 also sets bRoundOffTaxable, and
                    // without that flag the round-off column is never read even if mapped.
                    if (roundoff.Count > 0)
                    {
                        if (roundoff.ToList()[0].iHBSFM == 3 || roundoff.ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(roundoff.ToList()[0].sColumn))
                            {
                                sColumnRoundOff = roundoff.ToList()[0].sTableName + iSec + "." + roundoff.ToList()[0].sColumn;
                            }
                            if (roundoff.ToList()[0].iHBSFM == 4)
                            {
                                bRoundOffTaxable = true;
                            }
                        }
                    }
                    // With iHBSFM 4, other charges are read from the current row. With 3, the
                    // column is still mapped, but bOtherCharges stays false, so the query sums the
                    // column over every body row of the voucher instead.
                    if (othercharges.Count > 0)
                    {
                        if (othercharges.ToList()[0].iHBSFM == 3 || othercharges.ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(othercharges.ToList()[0].sColumn))
                            {
                                sColumnOtherCharges = othercharges.ToList()[0].sTableName + iSec + "." + othercharges.ToList()[0].sColumn;
                            }
                            if (othercharges.ToList()[0].iHBSFM == 4)
                            {
                                bOtherCharges = true;
                            }
                        }
                    }
                    // With iHBSFM 4, discount is read from the row and negated. With 3, the column
                    // is mapped but the query still emits 0 discount, because only the flag
                    // enables reading it.
                    if (discount.Count > 0)
                    {
                        if (discount.ToList()[0].iHBSFM == 3 || discount.ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(discount.ToList()[0].sColumn))
                            {
                                sColumnDiscount = discount.ToList()[0].sTableName + iSec + "." + discount.ToList()[0].sColumn;
                            }
                            if (discount.ToList()[0].iHBSFM == 4)
                            {
                                bDiscount = true;
                            }
                        }
                    }
                    // The two cess and two state cess fields need iHBSFM 3 or 4 but set no flag;
                    // once mapped, they are always added into the Cess total.
                    if (cessnonadval.Count > 0)
                    {
                        if (cessnonadval.ToList()[0].iHBSFM == 3 || cessnonadval.ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(cessnonadval.ToList()[0].sColumn))
                            {
                                sColumnCessNonAdvl = cessnonadval.ToList()[0].sTableName + iSec + "." + cessnonadval.ToList()[0].sColumn;
                            }
                        }
                    }
                    if (statecess.Count > 0)
                    {
                        if (statecess.ToList()[0].iHBSFM == 3 || statecess.ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(statecess.ToList()[0].sColumn))
                            {
                                sColumnStateCessRate = statecess.ToList()[0].sTableName + iSec + "." + statecess.ToList()[0].sColumn;
                            }
                        }
                    }
                    if (statecessnonadvlamt.Count > 0)
                    {
                        if (statecessnonadvlamt.ToList()[0].iHBSFM == 3 || statecessnonadvlamt.ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(statecessnonadvlamt.ToList()[0].sColumn))
                            {
                                sColumnStateCessNonAdvl = statecessnonadvlamt.ToList()[0].sTableName + iSec + "." + statecessnonadvlamt.ToList()[0].sColumn;
                            }
                        }
                    }

                }
                // Outer SELECT over derived table a. RefAdjVType, RefAdjVName and RefAdjNo
                // describe the adjusted invoice through the cCore_Vouchers join on its
                // abbreviation; RefAdjVType falls back to 0 when nothing matches. sBType becomes a
                // literal Document column with single quotes doubled, and null becomes an empty
                // string.
                sQuery += " SELECT ISNULL(cCore_Vouchers_" + iSec + ".iVoucherType,0) RefAdjVType,a.AdjInvNo RefAdjNo,cCore_Vouchers_" + iSec + ".sName RefAdjVName,a.AdjInvDate RefAdjDate,"
                    + " '" + (sBType ?? string.Empty).Replace("'", "''") + "' Document,a.AdjInvNo,a.AdjInvDate,a.ValidAdjInvNo,a.AdjInvValue,a.VType,a.GSTIN,a.ValidGSTIN,a.NatureofDocument,a.VName,"
                    + " 1 IsAdjInvFiled,1 ValidAdjustment,"
                    + " a.Action,a.Filing,"
                    + " a.Product,a.ProductCode,a.ProdType,a.ProdCategory,a.iRevChrg,a.TypeofPurchase,a.iITCAvbl,a.IsSPERet,a.IsSalRet,a.BillNo,a.BillDate,"
                    + " a.HSN,a.Quantity,a.Units,a.FUnits,"
                    + " a.InvNo,a.InvDate,a.MonthYear,a.DocType,a.ReasonIssueNote,a.PlaceofSupply, a.ValidPlaceofSupply,a.ValidateGSTIN,a.CustomerVendor,a.CustomerVendorCode,a.SalesPurAccount,a.CustomerVendorEMail,"
                    + " a.iPlaceofSupply,a.InvValue,a.InclusiveTax,a.ValidInvValue,";

                // For item-level vouchers, Rate is the IGST rate when positive, otherwise CGST
                // plus SGST rounded to two places. ValidRate repeats the same expression and is 1
                // only when it is in the listed set. For example, 9 + 9 gives 18.00 and ValidRate
                // 1, while 9 + 8 gives 17.00 and ValidRate 0.
                if (lstCRVouchersFldsQuery.Where(x => x.ID == iVoucherType).ToList().Count() > 0)
                {
                    sQuery += "CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) " +
                        "ELSE CAST(CAST(a.CGSTRate as decimal(20,3)) + CAST(a.SGSTRate as decimal(20,3)) as decimal(20,2)) END as Rate," +
                        "CASE WHEN (CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) " +
                        "ELSE CAST(CAST(a.CGSTRate as decimal(20,3)) + CAST(a.SGSTRate as decimal(20,3)) as decimal(20,2)) END) " +
                        "IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00) THEN 1 ELSE 0 END as ValidRate,";
                }
                else
                {
                    // For other vouchers, a positive IGST rate is used as is. Otherwise the
                    // CGST+SGST sum, computed from back-derived rates, is snapped to the first
                    // matching band before the validity check: 0.05 becomes 0.10, 0.5 becomes
                    // 0.25, 1.8 becomes 1.50, 2.5 + 2.5 = 5 becomes 5.00, and 7.2 becomes 7.50.
                    // Anything falling through the bands uses the two rates each rounded to whole
                    // numbers, so 9 + 9 stays 18 and 0 stays 0.00, which is valid.
                    sQuery += "CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE " +
                        "CAST(CASE WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0 AND (CAST(a.CGSTRate as decimal(20,2)) + " +
                        "CAST(a.SGSTRate as decimal(20,2))) <= 0.10) THEN 0.10 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0.10 AND " +
                        "(CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 1) THEN 0.25 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate " +
                        "as decimal(20,2))) > 0.25 AND (CAST(a.CGSTRate as decimal(20,2)) + " +
                        "CAST(a.SGSTRate as decimal(20,2))) <= 1) THEN 1.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 1 AND " +
                        "(CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 2) THEN 1.50 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate " +
                        "as decimal(20,2))) > 2 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 4) THEN 3.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) " +
                        "+ CAST(a.SGSTRate as decimal(20,2))) > 4 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 6) THEN 5.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 6 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 8) " +
                        "THEN 7.50 ELSE (ROUND(CAST(a.CGSTRate as decimal(20,2)), 0) + ROUND(CAST(a.SGSTRate as decimal(20,2)), 0)) END as decimal(20,2)) END as Rate," +
                        "CASE WHEN (CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE " +
                        "CAST(CASE WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0 AND (CAST(a.CGSTRate as decimal(20,2)) + " +
                        "CAST(a.SGSTRate as decimal(20,2))) <= 0.10) THEN 0.10 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0.10 AND " +
                        "(CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 1) " +
                        "THEN 0.25 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0.25 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 1) " +
                        "THEN 1.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 1 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 2) " +
                        "THEN 1.50 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 2 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 4) " +
                        "THEN 3.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 4 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 6) " +
                        "THEN 5.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 6 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 8) " +
                        "THEN 7.50 ELSE (ROUND(CAST(a.CGSTRate as decimal(20,2)), 0) + ROUND(CAST(a.SGSTRate as decimal(20,2)), 0)) END as decimal(20,2)) END) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00) THEN 1 ELSE 0 END as ValidRate,";
                }

                // TaxableValue keeps the inner value when it is positive; otherwise it is rebuilt
                // as 100 / rate × tax. For example, IGSTRate 18 and IGST 180 give 100 / 18 × 180 =
                // 1000.00. NULLIF turns a zero rate or zero tax into NULL, so the result falls
                // back to 0 instead of raising a divide-by-zero.
                sQuery += "CAST(ISNULL(a.CGST, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(a.SGST, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(a.IGST, 0) as decimal(20, 2)) as IGST,CAST(ISNULL(a.Cess,0) as decimal(20,2)) Cess,"
                         + "CASE WHEN (ISNULL(a.TaxableValue, 0) > 0) THEN CAST(ISNULL(a.TaxableValue, 0) as decimal(20, 2)) ELSE " +
                         "(CASE WHEN (ISNULL(a.IGSTRate, 0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(a.IGSTRate as decimal(20,3))), 0) * NULLIF((+cast(a.IGST as decimal(20,5))), 0) as decimal(20, 2))),0) " +
                         "ELSE CAST(ISNULL(ABS(CAST(100 / NULLIF((+cast(a.CGSTRate as decimal(20,3)) + cast(a.SGSTRate as decimal(20,3))), 0) * NULLIF((+cast(a.CGST as decimal(20,5)) + cast(a.SGST as decimal(20,5))), 0) as decimal(20,5))),0) as decimal(20, 2)) END) END as TaxableValue,"
                         + "a.RoundOff,a.OtherCharges,a.Discount,a.BusinessType,a.TypeofTaxpayers,a.FiledDate,a.URType,a.PreGST, 1 iStatus ";
                // The inner query becomes derived table a. Every column the outer SELECT reads as
                // a.X has to be produced by one of the branches below under the same alias.
                sQuery += " FROM (";
                sQuery += " select cCore_Vouchers_" + iSec + ".sName VName,tCore_Header_" + iSec + ".iVoucherType VType,tCore_Header_" + iSec + ".sVoucherNo InvNo,";
                // In online mode the voucher date becomes a dd-mm-yyyy string through CONVERT
                // style 105. Otherwise dbo.fGST_GetDate formats the integer date, so the InvDate
                // column type can differ between the two modes.
                if (bOnline)
                {
                    sQuery += "(CONVERT(VARCHAR(10), dbo.fGST_IntToDate(tCore_Header_" + iSec + ".iDate), 105)) InvDate,";
                }
                else
                {
                    sQuery += "dbo.fGST_GetDate(tCore_Header_" + iSec + ".iDate) InvDate,";
                }
                // MonthYear concatenates a two-digit month and a four-digit year taken from the
                // same converted date, giving six characters; month 7 gives "07" followed by the
                // year.
                sQuery += "FORMAT(CONVERT(date,dbo.fGST_IntToDate(tCore_Header_" + iSec + ".iDate), 105),'MM') + '' + FORMAT(CONVERT(date,dbo.fGST_IntToDate(tCore_Header_" + iSec + ".iDate), 105),'yyyy') MonthYear,";
                // When GSTINs are validated from the voucher, the party name and GSTIN come from
                // the header fields, and ValidGSTIN is just "GSTIN is not blank". The account
                // code, account e-mail and account name still come from the masters.
                if (bValidateGSTIN)
                {
                    sQuery += " 1 ValidateGSTIN,theader.VendorName CustomerVendor,bookac.sCode CustomerVendorCode,vAcct.sName SalesPurAccount,ISNULL(theader.GSTIN,'') GSTIN,CASE WHEN (ISNULL(theader.GSTIN, '') <> '') THEN 1 ELSE 0 END as ValidGSTIN,";
                }
                else
                {
                    // From the account master, ValidGSTIN depends on BusinessTypes. Type 0, or
                    // type 2 with TypeofTaxpayers 8 or 14, needs a GSTIN to be valid. Types 1, 2
                    // and 3 otherwise need it blank. Missing values count as 0, so an account with
                    // no business type must have a GSTIN.
                    sQuery += " 0 ValidateGSTIN,bookac.sName CustomerVendor,bookac.sCode CustomerVendorCode,vAcct.sName SalesPurAccount,ISNULL(bookac.GSTIN,'') GSTIN,CASE WHEN((ISNULL(bookac.BusinessTypes, 0) = 0) OR" +
                        "(ISNULL(bookac.BusinessTypes, 0) = 2 AND (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) " +
                        "WHEN (ISNULL(bookac.BusinessTypes, 0) = 1 OR ISNULL(bookac.BusinessTypes, 0) = 2 OR ISNULL(bookac.BusinessTypes, 0) = 3) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') = '') " +
                        "THEN 1 ELSE 0 END) ELSE '' END as ValidGSTIN,";
                }
                sQuery += "ISNULL(bookac.sEMail,'') CustomerVendorEMail,ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers,";

                // FiledDate comes from the header only when that field exists on the voucher type;
                // otherwise an empty literal keeps the column present. Since it is a plain column,
                // it is also added to the caller-supplied GROUP BY list.
                if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "FiledDate", 1, ref sError))
                {
                    sQuery += "ISNULL(theader.FiledDate, '') FiledDate,";
                    sColumnsGroupBy += " ,theader.FiledDate";
                }
                else
                {
                    sQuery += "'' FiledDate,";
                }
                // Action and Filing are the same value: bits 4 to 7 of iGSTFlag shifted down. For
                // example, a flag of 0x25 masks to 0x20, and 0x20 / 16 gives 2; a null flag gives
                // 0.
                sQuery += " isnull((tCore_Header_" + iSec + ".iGSTFlag&0xF0)/POWER(2,4),0) as Action,isnull((tCore_Header_" + iSec + ".iGSTFlag&0xF0)/POWER(2,4),0) Filing,";
                // Adjusted-invoice, reason and place-of-supply columns come from header fields
                // only for item-level vouchers or when body-field mode is off. The vState join and
                // the header GROUP BY columns below use the same condition, so all three appear
                // together or not at all.
                if (iEnableCrDrBodyFldsQuery <= 0 || lstCRVouchersFldsQuery.Where(x => x.ID == iVoucherType).ToList().Count() > 0)
                {
                    // inum holds the adjusted voucher abbreviation and number separated by a
                    // colon. "SR:105" gives AdjInvVt "SR" and AdjInvNo "105". With no colon,
                    // CHARINDEX is 0, so AdjInvVt is empty and AdjInvNo is the whole text. A blank
                    // inum gives empty strings for both.
                    sQuery += "CASE WHEN (ISNULL(theader.inum, '') <> '') THEN (SUBSTRING(theader.inum,0,CHARINDEX(':',theader.inum))) ELSE '' END as AdjInvVt,";
                    sQuery += "CASE WHEN (ISNULL(theader.inum, '') <> '') THEN (SUBSTRING(theader.inum,CHARINDEX(':',theader.inum) + 1,LEN(theader.inum))) ELSE '' END as AdjInvNo,1 ValidAdjInvNo,";
                    // AdjInvValue is always non-negative because of ABS, and null becomes 0.
                    // PreGST is 'Y' when the adjusted invoice's integer date is below the fixed
                    // threshold; a null idt fails the comparison and gives 'N'.
                    sQuery += "CAST(ISNULL(ABS(theader.val),0) as decimal(20,2)) AdjInvValue, CASE WHEN (theader.idt < 132187905) THEN 'Y' ELSE 'N' END as PreGST,";
                    // The adjusted invoice date is formatted the same way as InvDate, so both
                    // dates share one format within a result.
                    if (bOnline)
                    {
                        sQuery += "(CONVERT(VARCHAR(10), dbo.fGST_IntToDate(theader.idt), 105)) AdjInvDate,";
                    }
                    else
                    {
                        sQuery += "dbo.fGST_GetDate(theader.idt) AdjInvDate,";
                    }
                    // Maps the stored reason code to its label, with null treated as 0 and any
                    // code above 5 shown as 'Others'.
                    sQuery += "CASE WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 0) THEN 'Sales Return' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 1) THEN 'Post sale discount' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 2) THEN 'Deficiency in service' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 3) THEN 'Correction in invoice' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 4) THEN 'Change in POS' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 5) THEN 'Finalization of Provisional assessment' ELSE 'Others' END as ReasonIssueNote,";
                    // PlaceofSupply is looked up through the state master's TIN using the header's
                    // GSTIN state when validating GSTINs, and the header's place of supply
                    // otherwise. A blank TIN is treated as 0. ValidPlaceofSupply needs both a
                    // positive state id and a positive TIN.
                    if (bValidateGSTIN)
                    {
                        sQuery += "CASE WHEN (ISNULL(theader.GSTINState,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply,ISNULL(theader.GSTINState, 0) iPlaceofSupply,CASE WHEN ((ISNULL(theader.GSTINState, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply,";
                    }
                    else
                    {
                        sQuery += "CASE WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply,ISNULL(theader.PlaceofSupply, 0) iPlaceofSupply,CASE WHEN ((ISNULL(theader.PlaceofSupply, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply,";
                    }
                }
                // The voucher type is masked to its high byte and matched against the fixed codes
                // to label the note. Any other code gives an empty label.
                sQuery += "CASE WHEN ((tCore_Header_" + iSec + ".iVoucherType&0xff00) IN (3840)) THEN 'Debit Note' WHEN ((tCore_Header_" + iSec + ".iVoucherType&0xff00) IN (4096)) THEN 'Credit Note' WHEN ((tCore_Header_" + iSec + ".iVoucherType&0xff00) IN (4864)) THEN 'Refund Voucher' ELSE '' END as NatureofDocument, ";
                // CASE takes the first matching arm, so a masked type of 1792, 6400 or 2048 always
                // gets 'D' even though those codes also appear in the 'C' list.
                sQuery += "CASE WHEN ((tCore_Header_" + iSec + ".iVoucherType&0xff00) IN (3840,1792,6400,2048)) THEN 'D' WHEN ((tCore_Header_" + iSec + ".iVoucherType&0xff00) IN (4096,1792,6400,2048)) THEN 'C' WHEN ((tCore_Header_" + iSec + ".iVoucherType&0xff00) IN (4864)) THEN 'R' ELSE '' END as DocType,";
                // The sum runs over the rows of one group, and mAmount2 is a grouping key, so
                // ValidInvValue is 1 whenever that group's absolute amount is positive.
                sQuery += "CASE WHEN(ISNULL(CAST(SUM(ABS(tCore_Data_" + iSec + ".mAmount2)) as decimal(20, 2)), 0) > 0) THEN 1 ELSE 0 END as ValidInvValue,";
                // Item-level vouchers read HSN, absolute quantity and units from the product on
                // the inventory row. FUnits is the raw default base unit value and Units is its
                // dbo.fGST_GetFUnits form.
                if (lstCRVouchersFldsQuery.Where(x => x.ID == iVoucherType).ToList().Count() > 0)
                {
                    sQuery += " ISNULL(vmCore_Product.HSNSAC, '') HSN, ISNULL(CAST(ABS(tCore_Indta_" + iSec + ".fQuantity) as decimal(20, 2)),0) Quantity,ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) Units,";
                    // IsSalRet is 1 only for voucher types whose base type is in the first,
                    // narrower lookup.
                    if (lstARVouchersFldsQuery.Where(x => x.ID == iVoucherType).ToList().Count() > 0)
                    {
                        sQuery += "1 IsSalRet,";
                    }
                    else
                    {
                        sQuery += "0 IsSalRet,";
                    }
                    // Item-level rows are always treated as tax-exclusive (InclusiveTax 0), and
                    // IsSPERet is fixed at 1.
                    sQuery += "0 InclusiveTax,1 IsSPERet,ISNULL(vmCore_Product.sName, '') Product,ISNULL(vmCore_Product.sCode, '') ProductCode,";
                    // When item type is taken from HSN, a code starting with "99" counts as
                    // Service: "998314" is Service, while "1999" (CHARINDEX 2) and "8471" are
                    // Goods. Otherwise iProductType 1 means Service.
                    if (objBLGen.IsItemtypeHSNcodeEnabled(iCompId))
                    {
                        sQuery += " CASE WHEN (CHARINDEX('99', (ISNULL(vmCore_Product.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,";
                    }
                    else
                    {
                        sQuery += " CASE WHEN (vmCore_Product.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,";
                    }
                    // A null or 0 category is 'Normal' and unknown values give an empty label.
                    // iRevChrg is 1 exactly for category 4, matching the 'Reverse Charge' label.
                    sQuery += "CASE WHEN (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0)) THEN 'Normal' WHEN (vmCore_Product.ProductCategory = 1) THEN 'Capital Goods' WHEN (vmCore_Product.ProductCategory = 2) THEN 'Exempted' WHEN(vmCore_Product.ProductCategory = 3) THEN 'Non-GST' WHEN(vmCore_Product.ProductCategory = 4) THEN 'Reverse Charge' WHEN (vmCore_Product.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,";
                    sQuery += "CASE WHEN (vmCore_Product.ProductCategory = 4) THEN 1 ELSE 0 END as iRevChrg,";

                    // Only the purchase note types read TypeofPurchase from the body table. A null
                    // value gives an empty label, codes above 5 fall to the last label, and
                    // iITCAvbl is 1 only for code 3. The field is grouped because it is not
                    // aggregated.
                    if (sBType == "CN-Purchase" || sBType == "DN-Purchase")
                    {
                        sQuery += "CASE WHEN (tbody.TypeofPurchase IS NULL) THEN '' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ";
                        sQuery += "CASE WHEN (ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 1 ELSE 0 END as iITCAvbl,";
                        sGroupBy += ",tbody.TypeofPurchase";
                        // An optional purchase-type filter is added to the caller's condition; -1,
                        // the default, adds none. For example, iTypeofPurchase 3 appends " and
                        // ISNULL(tbody.TypeofPurchase, 0) = 3".
                        if (iTypeofPurchase > -1)
                        {
                            sCondition = sCondition + " and ISNULL(tbody.TypeofPurchase, 0) = " + iTypeofPurchase;
                        }
                    }
                    else
                    {
                        sQuery += "'' TypeofPurchase,";
                    }

                    // With the transaction-currency preference on, the amount columns are used as
                    // stored. The else branch below builds the same columns multiplied by
                    // mCurrency.fExchangeRate, with 1 used when there is no FX row.
                    if (objPref.bReportTransCurrency)
                    {
                        // Each amount column is found from its rate column by replacing "Input"
                        // with "Val" in the reference, so "…_5.IGSTInput" pairs with
                        // "…_5.IGSTVal". The mapping names must follow that pairing for the tax
                        // amounts to resolve.
                        if ((!string.IsNullOrEmpty(sColumnCGSTRate) || !string.IsNullOrEmpty(sColumnSGSTRate)) && !string.IsNullOrEmpty(sColumnIGSTRate))
                        {
                            sQuery += "CAST(ISNULL(" + sColumnIGSTRate + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(" + sColumnIGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + sColumnCGSTRate + ",0) as decimal(10,5)) CGSTRate,CAST(ISNULL(" + sColumnCGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sColumnSGSTRate + ",0) as decimal(10,5)) SGSTRate,CAST(ISNULL(" + sColumnSGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,";
                            // Without a mapped taxable column, TaxableValue is 100 / summed rate ×
                            // summed tax. InvValue is the tax plus that derived base, so IGST 18%
                            // with 180 tax gives a base of 1000.00 and an invoice value of
                            // 1180.00. When all three rates are 0, InvValue falls back to the
                            // absolute line amount.
                            if (string.IsNullOrEmpty(sColumnTaxableValue))
                            {
                                sQuery += "CASE WHEN (ISNULL(" + sColumnIGSTRate + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sColumnIGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sColumnIGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sColumnCGSTRate + ") as decimal(20, 2)) + cast(SUM(" + sColumnSGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sColumnCGSTRate.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sColumnSGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,";
                                sQuery += "CASE WHEN ((ISNULL(" + sColumnIGSTRate + ",0) + ISNULL(" + sColumnCGSTRate + ",0) + ISNULL(" + sColumnSGSTRate + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sColumnIGSTRate + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + sColumnIGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sColumnIGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sColumnIGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + sColumnCGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sColumnSGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sColumnCGSTRate + ") as decimal(20, 2)) + cast(SUM(" + sColumnSGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sColumnCGSTRate.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sColumnSGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,";
                            }
                            else
                            {
                                // With a mapped taxable column, InvValue is the absolute tax plus
                                // the taxable amount column. For example, CGST 45 + SGST 45 +
                                // taxable 500 gives 590.00.
                                sQuery += "CASE WHEN ((ISNULL(" + sColumnIGSTRate + ",0) + ISNULL(" + sColumnCGSTRate + ",0) + ISNULL(" + sColumnSGSTRate + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sColumnIGSTRate + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + sColumnIGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sColumnTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + sColumnCGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sColumnSGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sColumnTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,";
                            }
                            // Every rate and amount expression used outside an aggregate is listed
                            // here in the same ISNULL form so SQL Server accepts it in the grouped
                            // SELECT.
                            sGroupBy += ",ISNULL(" + sColumnIGSTRate + ",0),ISNULL(" + sColumnCGSTRate + ",0),ISNULL(" + sColumnSGSTRate + ",0),ISNULL(" + sColumnIGSTRate.Replace("Input", "Val") + ",0),ISNULL(" + sColumnCGSTRate.Replace("Input", "Val") + ",0),ISNULL(" + sColumnSGSTRate.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sColumnIGSTRate))
                        {
                            sQuery += "CAST(ISNULL(" + sColumnIGSTRate + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(" + sColumnIGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,";
                            if (string.IsNullOrEmpty(sColumnTaxableValue))
                            {
                                sQuery += "ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sColumnIGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sColumnIGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,";
                                sQuery += "CASE WHEN (ISNULL(" + sColumnIGSTRate + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sColumnIGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sColumnIGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sColumnIGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,";
                            }
                            else
                            {
                                sQuery += "CASE WHEN (ISNULL(" + sColumnIGSTRate + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sColumnIGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sColumnTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ,0)) END as InvValue,";
                            }
                            sGroupBy += ",ISNULL(" + sColumnIGSTRate + ",0),ISNULL(" + sColumnIGSTRate.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sColumnCGSTRate) && !string.IsNullOrEmpty(sColumnSGSTRate))
                        {
                            sQuery += "CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(" + sColumnCGSTRate + ",0) as decimal(20,2)) CGSTRate,CAST(ISNULL(" + sColumnCGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sColumnSGSTRate + ",0) as decimal(20,2)) SGSTRate,CAST(ISNULL(" + sColumnSGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,";
                            if (string.IsNullOrEmpty(sColumnTaxableValue))
                            {
                                sQuery += "ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sColumnCGSTRate + ") as decimal(20, 2)) + cast(SUM(" + sColumnSGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sColumnCGSTRate.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sColumnSGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,";
                                sQuery += "CASE WHEN ((ISNULL(" + sColumnCGSTRate + ",0) + ISNULL(" + sColumnSGSTRate + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sColumnCGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sColumnSGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sColumnCGSTRate + ") as decimal(20, 2)) + cast(SUM(" + sColumnSGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sColumnCGSTRate.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sColumnSGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,";
                            }
                            else
                            {
                                sQuery += "CASE WHEN ((ISNULL(" + sColumnCGSTRate + ",0) + ISNULL(" + sColumnSGSTRate + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sColumnCGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sColumnSGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sColumnTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,";
                            }
                            sGroupBy += ",ISNULL(" + sColumnCGSTRate + ",0),ISNULL(" + sColumnSGSTRate + ",0),ISNULL(" + sColumnCGSTRate.Replace("Input", "Val") + ",0),ISNULL(" + sColumnSGSTRate.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sQuery += "CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,";
                        }
                        // Emits the mapped taxable amount column, or zero when it is not mapped.
                        if (!string.IsNullOrEmpty(sColumnTaxableValue))
                        {
                            sQuery += "CAST(ISNULL(" + sColumnTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,";
                            sGroupBy += ",ISNULL(" + sColumnTaxableValue.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sQuery += "CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ";
                        }
                        // Round-off needs both the flag (iHBSFM 4) and a column. The flag alone
                        // gives 0 with bFooterRoundOff 1, and no flag gives 0 with bFooterRoundOff
                        // 0.
                        if (bRoundOffTaxable)
                        {
                            if (!string.IsNullOrEmpty(sColumnRoundOff))
                            {
                                sQuery += "CAST(ISNULL(" + sColumnRoundOff.Replace("Input", "Val") + ",0) as decimal(20,2)) RoundOff,";
                                sGroupBy += ",ISNULL(" + sColumnRoundOff.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                sQuery += "CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,";
                            }
                            sQuery += "1 bFooterRoundOff,";
                        }
                        else
                        {
                            sQuery += "CAST(ISNULL(0,0) as decimal(20,2)) RoundOff, ";
                            sQuery += "0 bFooterRoundOff,";
                        }
                        // When the flag is off, the mapped column name is rewritten to the idoth
                        // alias so a correlated subquery can sum it over every data row of the
                        // same header. Grouping by iHeaderId then lets the subquery reference the
                        // outer header.
                        if (!string.IsNullOrEmpty(sColumnOtherCharges))
                        {
                            if (bOtherCharges)
                            {
                                sQuery += "CAST(ISNULL(" + sColumnOtherCharges.Replace("Input", "Val") + ",0) as decimal(20,2)) OtherCharges,";
                                sGroupBy += ",ISNULL(" + sColumnOtherCharges.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                sQuery += "(select CAST(ISNULL(SUM(" + sColumnOtherCharges.Replace("tCore_IndtaBodyScreenData_" + iSec, "idoth").Replace("Input", "Val") + "), 0) as decimal(20,2)) from tCore_Data_" + iSec +
                                    " dataoth JOIN tCore_IndtaBodyScreenData_" + iSec + " idoth ON idoth.iBodyId = dataoth.iBodyId WHERE dataoth.iHeaderId = tCore_Header_" + iSec + ".iHeaderId) OtherCharges,";
                                sGroupBy += ",tCore_Header_" + iSec + ".iHeaderId";
                            }
                        }
                        else
                        {
                            sQuery += "CAST(ISNULL(0,0) as decimal(20,2)) OtherCharges, ";
                        }
                        // bFooterOthChg follows the flag only, so it can be 1 while OtherCharges
                        // is 0 when the column itself is not mapped.
                        if (bOtherCharges)
                        {
                            sQuery += "1 bFooterOthChg,";
                        }
                        else
                        {
                            sQuery += "0 bFooterOthChg,";
                        }
                        // Discount is negated when read: a stored 50 appears as -50.00. It is read
                        // only with the flag; otherwise it is 0 even if the column is mapped.
                        if (!string.IsNullOrEmpty(sColumnDiscount))
                        {
                            if (bDiscount)
                            {
                                sQuery += "CAST(ISNULL(" + sColumnDiscount.Replace("Input", "Val") + ",0) * -1 as decimal(20,2)) Discount,";
                                sGroupBy += ",ISNULL(" + sColumnDiscount.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                sQuery += "CAST(ISNULL(0,0) as decimal(20,2)) Discount,";
                            }
                        }
                        else
                        {
                            sQuery += "CAST(ISNULL(0,0) as decimal(20,2)) Discount,";
                        }
                        if (bDiscount)
                        {
                            sQuery += "1 bFooterDiscount,";
                        }
                        else
                        {
                            sQuery += "0 bFooterDiscount,";
                        }
                        // The Cess column is the sum of whichever of cess, non-ad-valorem cess,
                        // state cess and state-cess non-ad-valorem amounts are mapped. For
                        // example, 10 and 2.5 give "(… + …) Cess" = 12.50, and none gives 0.
                        var arrCessareLegs = new List<string>();
                        if (!string.IsNullOrEmpty(sColumnCessRate))
                        {
                            arrCessareLegs.Add("CAST(ISNULL(" + sColumnCessRate.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            // CessRate reads the rate column while the Cess total uses its "Val"
                            // counterpart. Both are grouped because neither is aggregated.
                            sQuery += "CAST(ISNULL(" + sColumnCessRate + ",0) as decimal(20,2)) CessRate,";
                            sGroupBy += ",ISNULL(" + sColumnCessRate + ",0),ISNULL(" + sColumnCessRate.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sQuery += "CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,";
                        }
                        // Non-ad-valorem cess adds only an amount leg and a grouping entry; it has
                        // no rate column of its own.
                        if (!string.IsNullOrEmpty(sColumnCessNonAdvl))
                        {
                            arrCessareLegs.Add("CAST(ISNULL(" + sColumnCessNonAdvl.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sGroupBy += ",ISNULL(" + sColumnCessNonAdvl.Replace("Input", "Val") + ",0)";
                        }
                        if (!string.IsNullOrEmpty(sColumnStateCessRate))
                        {
                            arrCessareLegs.Add("CAST(ISNULL(" + sColumnStateCessRate.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sQuery += "CAST(ISNULL(" + sColumnStateCessRate + ",0) as decimal(20,2)) StateCesRate,";
                            sGroupBy += ",ISNULL(" + sColumnStateCessRate + ",0),ISNULL(" + sColumnStateCessRate.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sQuery += "CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,";
                        }
                        if (!string.IsNullOrEmpty(sColumnStateCessNonAdvl))
                        {
                            arrCessareLegs.Add("CAST(ISNULL(" + sColumnStateCessNonAdvl.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sGroupBy += ",ISNULL(" + sColumnStateCessNonAdvl.Replace("Input", "Val") + ",0)";
                        }
                        // Cess is the last column of this branch and has no trailing comma; the
                        // comma comes when sColumns or the bare comma is appended after the
                        // branches.
                        if (arrCessareLegs.Count > 0)
                        {
                            string cesssareq = "(" + string.Join(" + ", arrCessareLegs) + ")";
                            sQuery += cesssareq + " Cess";
                        }
                        else
                        {
                            sQuery += "CAST(ISNULL(0,0) as decimal(20,2)) Cess";
                        }
                        // The exchange rate is grouped even here, where amounts are not converted,
                        // so rows with different FX rows stay separate.
                        sGroupBy += ",mCurrency.fExchangeRate";
                    }
                    else
                    {
                        if ((!string.IsNullOrEmpty(sColumnCGSTRate) || !string.IsNullOrEmpty(sColumnSGSTRate)) && !string.IsNullOrEmpty(sColumnIGSTRate))
                        {
                            sQuery += "CAST(ISNULL(" + sColumnIGSTRate + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sColumnIGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + sColumnCGSTRate + ",0) as decimal(10,5)) CGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sColumnCGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sColumnSGSTRate + ",0) as decimal(10,5)) SGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sColumnSGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,";
                            if (string.IsNullOrEmpty(sColumnTaxableValue))
                            {
                                sQuery += "CASE WHEN (ISNULL(" + sColumnIGSTRate + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sColumnIGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sColumnIGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sColumnCGSTRate + ") as decimal(20, 2)) + cast(SUM(" + sColumnSGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sColumnCGSTRate.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sColumnSGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,";
                                sQuery += "CASE WHEN ((ISNULL(" + sColumnIGSTRate + ",0) + ISNULL(" + sColumnCGSTRate + ",0) + ISNULL(" + sColumnSGSTRate + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sColumnIGSTRate + ",0) > 0) THEN ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sColumnIGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sColumnIGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sColumnIGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sColumnCGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sColumnSGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sColumnCGSTRate + ") as decimal(20, 2)) + cast(SUM(" + sColumnSGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sColumnCGSTRate.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sColumnSGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,";
                            }
                            else
                            {
                                sQuery += "CASE WHEN ((ISNULL(" + sColumnIGSTRate + ",0) + ISNULL(" + sColumnCGSTRate + ",0) + ISNULL(" + sColumnSGSTRate + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sColumnIGSTRate + ",0) > 0) THEN ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sColumnIGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sColumnTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sColumnCGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sColumnSGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sColumnTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,";
                            }
                            sGroupBy += ",ISNULL(" + sColumnIGSTRate + ",0),ISNULL(" + sColumnCGSTRate + ",0),ISNULL(" + sColumnSGSTRate + ",0),ISNULL(" + sColumnIGSTRate.Replace("Input", "Val") + ",0),ISNULL(" + sColumnCGSTRate.Replace("Input", "Val") + ",0),ISNULL(" + sColumnSGSTRate.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sColumnIGSTRate))
                        {
                            sQuery += "CAST(ISNULL(" + sColumnIGSTRate + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sColumnIGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,";
                            if (string.IsNullOrEmpty(sColumnTaxableValue))
                            {
                                sQuery += "ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sColumnIGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sColumnIGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,";
                                sQuery += "CASE WHEN (ISNULL(" + sColumnIGSTRate + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sColumnIGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sColumnIGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sColumnIGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,";
                            }
                            else
                            {
                                sQuery += "CASE WHEN (ISNULL(" + sColumnIGSTRate + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sColumnIGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sColumnTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ,0)) END as InvValue,";
                            }
                            sGroupBy += ",ISNULL(" + sColumnIGSTRate + ",0),ISNULL(" + sColumnIGSTRate.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sColumnCGSTRate) && !string.IsNullOrEmpty(sColumnSGSTRate))
                        {
                            sQuery += "CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(" + sColumnCGSTRate + ",0) as decimal(20,2)) CGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sColumnCGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sColumnSGSTRate + ",0) as decimal(20,2)) SGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sColumnSGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,";
                            if (string.IsNullOrEmpty(sColumnTaxableValue))
                            {
                                sQuery += "ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sColumnCGSTRate + ") as decimal(20, 2)) + cast(SUM(" + sColumnSGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sColumnCGSTRate.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sColumnSGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,";
                                sQuery += "CASE WHEN ((ISNULL(" + sColumnCGSTRate + ",0) + ISNULL(" + sColumnSGSTRate + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sColumnCGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sColumnSGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sColumnCGSTRate + ") as decimal(20, 2)) + cast(SUM(" + sColumnSGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sColumnCGSTRate.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sColumnSGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,";
                            }
                            else
                            {
                                sQuery += "CASE WHEN ((ISNULL(" + sColumnCGSTRate + ",0) + ISNULL(" + sColumnSGSTRate + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sColumnCGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sColumnSGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sColumnTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,";
                            }
                            sGroupBy += ",ISNULL(" + sColumnCGSTRate + ",0),ISNULL(" + sColumnSGSTRate + ",0),ISNULL(" + sColumnCGSTRate.Replace("Input", "Val") + ",0),ISNULL(" + sColumnSGSTRate.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sQuery += "CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,";
                        }
                        if (!string.IsNullOrEmpty(sColumnTaxableValue))
                        {
                            sQuery += "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sColumnTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,";
                            sGroupBy += ",ISNULL(" + sColumnTaxableValue.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sQuery += "CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ";
                        }
                        if (bRoundOffTaxable)
                        {
                            if (!string.IsNullOrEmpty(sColumnRoundOff))
                            {
                                sQuery += "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sColumnRoundOff.Replace("Input", "Val") + ",0) as decimal(20,2)) RoundOff,";
                                sGroupBy += ",ISNULL(" + sColumnRoundOff.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                sQuery += "CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,";
                            }
                            sQuery += "1 bFooterRoundOff,";
                        }
                        else
                        {
                            sQuery += "CAST(ISNULL(0,0) as decimal(20,2)) RoundOff, ";
                            sQuery += "0 bFooterRoundOff,";
                        }
                        if (!string.IsNullOrEmpty(sColumnOtherCharges))
                        {
                            if (bOtherCharges)
                            {
                                sQuery += "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sColumnOtherCharges.Replace("Input", "Val") + ",0) as decimal(20,2)) OtherCharges,";
                                sGroupBy += ",ISNULL(" + sColumnOtherCharges.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                // The per-voucher other-charges subquery converts its sum with the
                                // current row's exchange rate, so the total uses that row's rate
                                // for every body line.
                                sQuery += "(select CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(SUM(" + sColumnOtherCharges.Replace("tCore_IndtaBodyScreenData_" + iSec, "idoth").Replace("Input", "Val") + "), 0) as decimal(20,2)) from tCore_Data_" + iSec +
                                    " dataoth JOIN tCore_IndtaBodyScreenData_" + iSec + " idoth ON idoth.iBodyId = dataoth.iBodyId WHERE dataoth.iHeaderId = tCore_Header_" + iSec + ".iHeaderId) OtherCharges,";
                                sGroupBy += ",tCore_Header_" + iSec + ".iHeaderId";
                            }
                        }
                        else
                        {
                            sQuery += "CAST(ISNULL(0,0) as decimal(20,2)) OtherCharges, ";
                        }
                        if (bOtherCharges)
                        {
                            sQuery += "1 bFooterOthChg,";
                        }
                        else
                        {
                            sQuery += "0 bFooterOthChg,";
                        }
                        if (!string.IsNullOrEmpty(sColumnDiscount))
                        {
                            if (bDiscount)
                            {
                                sQuery += "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sColumnDiscount.Replace("Input", "Val") + ",0) * -1 as decimal(20,2)) Discount,";
                                sGroupBy += ",ISNULL(" + sColumnDiscount.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                sQuery += "CAST(ISNULL(0,0) as decimal(20,2)) Discount,";
                            }
                        }
                        else
                        {
                            sQuery += "CAST(ISNULL(0,0) as decimal(20,2)) Discount,";
                        }
                        if (bDiscount)
                        {
                            sQuery += "1 bFooterDiscount,";
                        }
                        else
                        {
                            sQuery += "0 bFooterDiscount,";
                        }
                        // Builds the Cess legs in the same order as the unconverted branch, each
                        // converted before it is added.
                        var arrCessareLegsFX = new List<string>();
                        if (!string.IsNullOrEmpty(sColumnCessRate))
                        {
                            arrCessareLegsFX.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sColumnCessRate.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sQuery += "CAST(ISNULL(" + sColumnCessRate + ",0) as decimal(20,2)) CessRate,";
                            sGroupBy += ",ISNULL(" + sColumnCessRate + ",0),ISNULL(" + sColumnCessRate.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sQuery += "CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,";
                        }
                        if (!string.IsNullOrEmpty(sColumnCessNonAdvl))
                        {
                            arrCessareLegsFX.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sColumnCessNonAdvl.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sGroupBy += ",ISNULL(" + sColumnCessNonAdvl.Replace("Input", "Val") + ",0)";
                        }
                        if (!string.IsNullOrEmpty(sColumnStateCessRate))
                        {
                            arrCessareLegsFX.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sColumnStateCessRate.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sQuery += "CAST(ISNULL(" + sColumnStateCessRate + ",0) as decimal(20,2)) StateCesRate,";
                            sGroupBy += ",ISNULL(" + sColumnStateCessRate + ",0),ISNULL(" + sColumnStateCessRate.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sQuery += "CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,";
                        }
                        if (!string.IsNullOrEmpty(sColumnStateCessNonAdvl))
                        {
                            arrCessareLegsFX.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sColumnStateCessNonAdvl.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sGroupBy += ",ISNULL(" + sColumnStateCessNonAdvl.Replace("Input", "Val") + ",0)";
                        }
                        if (arrCessareLegsFX.Count > 0)
                        {
                            string cesssareq = "(" + string.Join(" + ", arrCessareLegsFX) + ")";
                            sQuery += cesssareq + " Cess";
                        }
                        else
                        {
                            sQuery += "CAST(ISNULL(0,0) as decimal(20,2)) Cess";
                        }
                        sGroupBy += ",mCurrency.fExchangeRate";
                    }

                    // Grouping by HSN, quantity, unit and iSerialNo keeps each inventory line of a
                    // voucher as its own row, even when the lines share tax values.
                    sGroupBy += ",vmCore_Product.HSNSAC,tCore_Indta_" + iSec + ".fQuantity,vmCore_Product.iDefaultBaseUnitName,tCore_Data_" + iSec + ".iSerialNo";
                    // These joins expose the body and footer screen-data tables that the mapped
                    // column references point at; without them those references would not resolve.
                    sScreenDataJoin = " LEFT JOIN tCore_IndtaBodyScreenData_" + iSec + " ON tCore_IndtaBodyScreenData_" + iSec + ".iBodyId = tCore_Data_" + iSec + ".iBodyId";

                    sScreenDataJoin += " LEFT JOIN tCore_IndtaFooterScreenData_" + iSec + " ON tCore_IndtaFooterScreenData_" + iSec + ".iHeaderId = tCore_Header_" + iSec + ".iHeaderId";
                }
                else
                {
                    // Non-item vouchers in body-field mode read tax amounts (irt, crt, srt, csrt)
                    // from the per-voucher-type body table and derive the rates from them. Item,
                    // HSN and unit columns are placeholders ('Y', empty or 0).
                    if (iEnableCrDrBodyFldsQuery > 0)
                    {
                        sQuery += "'Y' HSN,CAST(0 as decimal(20, 2)) Quantity,'Y' Units,'Y' FUnits,";
                        sQuery += "ISNULL(tbody.InclusiveTaxb,0) InclusiveTax,0 IsSPERet,0 IsSalRet,'' Product,'' ProductCode,'' ProdType,'' ProdCategory,";
                        // The reverse-charge flag comes from the body's Item product when the
                        // voucher has an Item field; this also turns on the bItem join and its
                        // filter later.
                        if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "Item", 0, ref sError))
                        {
                            bItem = true;
                            sQuery += "CASE WHEN (bItem.ProductCategory = 4) THEN 1 ELSE 0 END as iRevChrg,";
                            sGroupBy += ",bItem.ProductCategory";
                        }
                        else
                        {
                            sQuery += "0 iRevChrg,";
                        }
                        // Same purchase-type labels and filter as in the item-level path. Other
                        // note types get empty labels and iITCAvbl 0, emitted together here.
                        if (sBType == "CN-Purchase" || sBType == "DN-Purchase")
                        {
                            sQuery += "CASE WHEN (tbody.TypeofPurchase IS NULL) THEN '' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ";
                            sQuery += "CASE WHEN (ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 1 ELSE 0 END as iITCAvbl,";
                            sGroupBy += ",tbody.TypeofPurchase";
                            if (iTypeofPurchase > -1)
                            {
                                sCondition = sCondition + " and ISNULL(tbody.TypeofPurchase, 0) = " + iTypeofPurchase;
                            }
                        }
                        else
                        {
                            sQuery += "'' TypeofPurchase,0 iITCAvbl,";
                        }
                        // Footer round-off, other charges, discount and state cess are not read in
                        // this mode, so fixed zeros and flags keep the columns present.
                        sQuery += "CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,";
                        sQuery += "0 bFooterRoundOff,";
                        sQuery += "0 OtherCharges,";
                        sQuery += "0 bFooterOthChg,";
                        sQuery += "CAST(ISNULL(0,0) as decimal(20,2)) Discount,";
                        sQuery += "0 bFooterDiscount,";
                        sQuery += "CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,";
                        string sEformula = string.Empty, sclosingformula = string.Empty;
                        // Fills the three switches from the voucher's body-field settings.
                        // sEformula becomes "NO" only when both sInclusive and sOutExclusive are
                        // "NO"; otherwise it stays empty. sclosingformula always stays empty, so
                        // it adds nothing to the SQL.
                        objBLGen.GetBodyFieldsPostAccountsValue(iVoucherType, ref sInclusive, ref sOutExclusive, ref sBodyCSRT, ref sError);
                        if (sInclusive == "NO" && sOutExclusive == "NO")
                        {
                            sEformula = sInclusive;
                        }
                        // When the line is not tax-inclusive, IGSTRate = 100 × irt / |amount|, so
                        // 180 on 1000 gives 18. When it is inclusive and sOutExclusive is NO or
                        // blank, irt is divided by amount − (irt + csrt): 180 / (1180 − 180) × 100
                        // = 18. Otherwise all four taxes are first added to the amount and irt +
                        // csrt is subtracted. NULLIF guards a zero denominator.
                        sQuery += "CASE WHEN (ISNULL(tbody.InclusiveTaxb, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sOutExclusive + "' = 'NO' OR '" + sOutExclusive + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) + CAST(ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as IGSTRate,";
                        // CGSTRate follows the same three arms, switched by sInclusive, and
                        // subtracts crt + srt + csrt in the inclusive arms. For example, an
                        // inclusive 1180 with crt 90 and srt 90 gives 90 / (1180 − 180) × 100 = 9.
                        sQuery += "CASE WHEN (ISNULL(tbody.InclusiveTaxb, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sInclusive + "' = 'NO' OR '" + sInclusive + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) + CAST(ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CGSTRate,";
                        sQuery += "CASE WHEN (ISNULL(tbody.InclusiveTaxb, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sInclusive + "' = 'NO' OR '" + sInclusive + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) + CAST(ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as SGSTRate,";
                        // CessRate uses sBodyCSRT as its switch and subtracts all four tax amounts
                        // in the inclusive arms, so cess is measured against the fully tax-free
                        // base.
                        sQuery += "CASE WHEN (ISNULL(tbody.InclusiveTaxb, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sBodyCSRT + "' = 'NO' OR '" + sBodyCSRT + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) + CAST(ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CessRate,";
                        // InvValue is the summed absolute amount. TaxableValue subtracts crt + srt
                        // + irt + csrt only when the line is inclusive and sEformula is 'NO', so
                        // 1180 with 180 tax gives 1000.00. In every other case it equals the
                        // amount.
                        sQuery += "ISNULL(CAST(SUM(ABS(tCore_Data_" + iSec + ".mAmount2)) as decimal(20, 2)), 0) InvValue, CAST(ISNULL((CASE WHEN (ISNULL(tbody.InclusiveTaxb,0) = 1 AND '" + sEformula + "' = 'NO') THEN (CAST(ISNULL(SUM(ABS(tCore_Data_" + iSec + ".mAmount2)), 0) as decimal(20,5)) - (CAST(ISNULL(tbody.crt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.srt, 0) as decimal(20,5))+ CAST(ISNULL(tbody.irt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.csrt, 0) as decimal(20,5)))) ELSE (CAST(ISNULL(SUM(ABS(tCore_Data_" + iSec + ".mAmount2)), 0) as decimal(20,5)) " + sclosingformula + ") END),0) as decimal(20,2)) TaxableValue,";
                        // Cess is summed while the other tax amounts appear directly. That is why
                        // the four tax amounts are grouped at the end of this path and csrt is
                        // also aggregated.
                        sQuery += "CAST(ISNULL(tbody.crt, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(tbody.srt, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(tbody.irt, 0) as decimal(20, 2)) as IGST,CAST(SUM(ISNULL(tbody.csrt,0)) as decimal(20,2)) Cess ";
                        sGroupBy += ",tbody.InclusiveTaxb";
                    }
                    else
                    {
                        // With the transaction-currency preference on and body-field mode off,
                        // inclusiveness comes from the header. Rates and amounts use the FX
                        // table's mFxAmount2 instead of mAmount2, and the tax amounts are not
                        // converted.
                        if (objPref.bReportTransCurrency)
                        {
                            sQuery += "'Y' HSN,CAST(0 as decimal(20, 2)) Quantity,'Y' Units,'Y' FUnits,";
                            sQuery += "ISNULL(theader.InclusiveTax,0) InclusiveTax,0 IsSPERet,0 IsSalRet,'' Product,'' ProductCode,'' ProdType,'' ProdCategory,";
                            if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "Item", 0, ref sError))
                            {
                                bItem = true;
                                sQuery += "CASE WHEN (bItem.ProductCategory = 4) THEN 1 ELSE 0 END as iRevChrg,";
                                sGroupBy += ",bItem.ProductCategory";
                            }
                            else
                            {
                                sQuery += "0 iRevChrg,";
                            }
                            if (sBType == "CN-Purchase" || sBType == "DN-Purchase")
                            {
                                sQuery += "CASE WHEN (tbody.TypeofPurchase IS NULL) THEN '' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ";
                                sQuery += "CASE WHEN (ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 1 ELSE 0 END as iITCAvbl,";
                                sGroupBy += ",tbody.TypeofPurchase";
                                if (iTypeofPurchase > -1)
                                {
                                    sCondition = sCondition + " and ISNULL(tbody.TypeofPurchase, 0) = " + iTypeofPurchase;
                                }
                            }
                            else
                            {
                                sQuery += "'' TypeofPurchase,0 iITCAvbl,";
                            }
                            sQuery += "CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,";
                            sQuery += "0 bFooterRoundOff,";
                            sQuery += "0 OtherCharges,";
                            sQuery += "0 bFooterOthChg,";
                            sQuery += "CAST(ISNULL(0,0) as decimal(20,2)) Discount,";
                            sQuery += "0 bFooterDiscount,";
                            sQuery += "CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,";
                            string sEformula = string.Empty, sclosingformula = string.Empty;
                            objBLGen.GetBodyFieldsPostAccountsValue(iVoucherType, ref sInclusive, ref sOutExclusive, ref sBodyCSRT, ref sError);
                            if (sInclusive == "NO" && sOutExclusive == "NO")
                            {
                                sEformula = sInclusive;
                            }
                            // If the voucher has a GSTRate body field and it is positive, that
                            // rate is used directly: IGSTRate gets it when irt > 0, and CGSTRate
                            // and SGSTRate get half each when irt ≤ 0. For example, 18 with no
                            // IGST gives 9 and 9. A zero GSTRate falls back to the amount-based
                            // formulas.
                            if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "GSTRate", 0, ref sError))
                            {
                                sQuery += "CASE WHEN (ISNULL(tbody.irt,0) > 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sOutExclusive + "' = 'NO' OR '" + sOutExclusive + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) + CAST(ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as IGSTRate,";
                                sQuery += "CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sInclusive + "' = 'NO' OR '" + sInclusive + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) + CAST(ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as CGSTRate,";
                                sQuery += "CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sInclusive + "' = 'NO' OR '" + sInclusive + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) + CAST(ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as SGSTRate,";
                                sGroupBy += ",tbody.GSTRate";
                            }
                            else
                            {
                                // Without a GSTRate field, the rates are always derived from
                                // amounts in the same three inclusive/exclusive arms, with
                                // mFxAmount2 as the line amount.
                                sQuery += "CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sOutExclusive + "' = 'NO' OR '" + sOutExclusive + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) + CAST(ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as IGSTRate,";
                                sQuery += "CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sInclusive + "' = 'NO' OR '" + sInclusive + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) + CAST(ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CGSTRate,";
                                sQuery += "CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sInclusive + "' = 'NO' OR '" + sInclusive + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) + CAST(ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as SGSTRate,";
                            }
                            sQuery += "CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sBodyCSRT + "' = 'NO' OR '" + sBodyCSRT + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) + CAST(ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CessRate,";
                            // InvValue sums the absolute FX amount. mFxAmount2 is grouped, which
                            // keeps lines with different foreign amounts apart.
                            sQuery += "ISNULL(CAST(SUM(ABS(mCurrency.mFxAmount2)) as decimal(20, 2)), 0) InvValue, CAST(ISNULL((CASE WHEN (ISNULL(theader.InclusiveTax,0) = 1 AND '" + sEformula + "' = 'NO') THEN (CAST(ISNULL(SUM(ABS(mCurrency.mFxAmount2)), 0) as decimal(20,5)) - (CAST(ISNULL(tbody.crt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.srt, 0) as decimal(20,5))+ CAST(ISNULL(tbody.irt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.csrt, 0) as decimal(20,5)))) ELSE (CAST(ISNULL(SUM(ABS(mCurrency.mFxAmount2)), 0) as decimal(20,5)) " + sclosingformula + ") END),0) as decimal(20,2)) TaxableValue,";
                            sQuery += "CAST(ISNULL(tbody.crt, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(tbody.srt, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(tbody.irt, 0) as decimal(20, 2)) as IGST,CAST(SUM(ISNULL(tbody.csrt,0)) as decimal(20,2)) Cess ";
                            sGroupBy += ",mCurrency.fExchangeRate,mCurrency.mFxAmount2";
                            sGroupBy += ",theader.InclusiveTax";
                        }
                        else
                        {
                            sQuery += "'Y' HSN,CAST(0 as decimal(20, 2)) Quantity,'Y' Units,'Y' FUnits,";
                            sQuery += "ISNULL(theader.InclusiveTax,0) InclusiveTax,0 IsSPERet,0 IsSalRet,'' Product,'' ProductCode,'' ProdType,'' ProdCategory,";
                            if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "Item", 0, ref sError))
                            {
                                bItem = true;
                                sQuery += "CASE WHEN (bItem.ProductCategory = 4) THEN 1 ELSE 0 END as iRevChrg,";
                                sGroupBy += ",bItem.ProductCategory";
                            }
                            else
                            {
                                sQuery += "0 iRevChrg,";
                            }
                            if (sBType == "CN-Purchase" || sBType == "DN-Purchase")
                            {
                                sQuery += "CASE WHEN (tbody.TypeofPurchase IS NULL) THEN '' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ";
                                sQuery += "CASE WHEN (ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 1 ELSE 0 END as iITCAvbl,";
                                sGroupBy += ",tbody.TypeofPurchase";
                                if (iTypeofPurchase > -1)
                                {
                                    sCondition = sCondition + " and ISNULL(tbody.TypeofPurchase, 0) = " + iTypeofPurchase;
                                }
                            }
                            else
                            {
                                sQuery += "'' TypeofPurchase,0 iITCAvbl,";
                            }
                            sQuery += "CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,";
                            sQuery += "0 bFooterRoundOff,";
                            sQuery += "0 OtherCharges,";
                            sQuery += "0 bFooterOthChg,";
                            sQuery += "CAST(ISNULL(0,0) as decimal(20,2)) Discount,";
                            sQuery += "0 bFooterDiscount,";
                            sQuery += "CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,";
                            string sEformula = string.Empty, sclosingformula = string.Empty;
                            objBLGen.GetBodyFieldsPostAccountsValue(iVoucherType, ref sInclusive, ref sOutExclusive, ref sBodyCSRT, ref sError);
                            if (sInclusive == "NO" && sOutExclusive == "NO")
                            {
                                sEformula = sInclusive;
                            }
                            if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "GSTRate", 0, ref sError))
                            {
                                // Same GSTRate shortcut as the FX variant, but each tax amount is
                                // converted first. For example, irt 2.25 at rate 80 is 180 against
                                // an amount of 1000, which gives 18.
                                sQuery += "CASE WHEN (ISNULL(tbody.irt,0) > 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sOutExclusive + "' = 'NO' OR '" + sOutExclusive + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as IGSTRate,";
                                sQuery += "CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sInclusive + "' = 'NO' OR '" + sInclusive + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as CGSTRate,";
                                sQuery += "CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sInclusive + "' = 'NO' OR '" + sInclusive + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as SGSTRate,";
                                sGroupBy += ",tbody.GSTRate";
                            }
                            else
                            {
                                sQuery += "CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sOutExclusive + "' = 'NO' OR '" + sOutExclusive + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as IGSTRate,";
                                sQuery += "CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sInclusive + "' = 'NO' OR '" + sInclusive + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CGSTRate,";
                                sQuery += "CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sInclusive + "' = 'NO' OR '" + sInclusive + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as SGSTRate,";
                            }
                            // CessRate divides converted csrt by the amount minus all four
                            // converted taxes in the inclusive arm, matching the unconverted
                            // version.
                            sQuery += "CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sBodyCSRT + "' = 'NO' OR '" + sBodyCSRT + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_" + iSec + ".mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CessRate,";
                            // TaxableValue subtracts the converted taxes only for inclusive
                            // headers when sEformula is 'NO'. For example, 1180 − (2.25 × 80) =
                            // 1000.00.
                            sQuery += "ISNULL(CAST(SUM(ABS(tCore_Data_" + iSec + ".mAmount2)) as decimal(20, 2)), 0) InvValue, CAST(ISNULL((CASE WHEN (ISNULL(theader.InclusiveTax,0) = 1 AND '" + sEformula + "' = 'NO') THEN (CAST(ISNULL(SUM(ABS(tCore_Data_" + iSec + ".mAmount2)), 0) as decimal(20,5)) - (CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.crt, 0) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.srt, 0) as decimal(20,5))+ CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.irt, 0) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.csrt, 0) as decimal(20,5)))) ELSE (CAST(ISNULL(SUM(ABS(tCore_Data_" + iSec + ".mAmount2)), 0) as decimal(20,5)) " + sclosingformula + ") END),0) as decimal(20,2)) TaxableValue,";
                            // Tax amounts are emitted converted. The exchange rate itself is
                            // grouped just after, so the converted values are valid in the grouped
                            // SELECT.
                            sQuery += "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.crt, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.srt, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.irt, 0) as decimal(20, 2)) as IGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * SUM(ISNULL(tbody.csrt,0)) as decimal(20,2)) Cess ";
                            sGroupBy += ",mCurrency.fExchangeRate";
                            sGroupBy += ",theader.InclusiveTax";
                        }
                    }
                    // All non-item paths group by the four ISNULL tax amounts, matching the bare
                    // tax columns they select.
                    sGroupBy += ",ISNULL(tbody.irt, 0),ISNULL(tbody.crt, 0),ISNULL(tbody.srt, 0),ISNULL(tbody.csrt, 0)";
                }
                // The caller's extra columns are appended after the branch columns, and the
                // trailing comma introduces BusinessType. With no extra columns, the bare comma
                // separates Cess from BusinessType.
                if (!string.IsNullOrEmpty(sColumns.Trim()))
                {
                    sQuery += sColumns.Substring(0) + ",";
                }
                else
                {
                    sQuery += ",";
                }
                // BusinessType is B2B for business type 0 or taxpayer type 8 or 14, then B2C, EXP
                // or IMP for 1, 2 and anything else. URType is B2B for 0, IMP for 3, and blank
                // otherwise. Missing values count as 0.
                sQuery += " CASE WHEN ((ISNULL(bookac.BusinessTypes, 0) = 0) OR (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14)) THEN 'B2B' WHEN(ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(bookac.BusinessTypes, 0) = 2) THEN 'EXP' ELSE 'IMP' END as BusinessType,CASE WHEN(ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN(ISNULL(bookac.BusinessTypes, 0) = 3) THEN 'IMP' ELSE '' END as URType ";
                sQuery += " ";
                // Each data row joins its header, so a voucher contributes one inner row per
                // distinct group of its data lines.
                sQuery += " FROM tCore_Header_" + iSec;
                sQuery += " JOIN tCore_Data_" + iSec + " ON tCore_Data_" + iSec + ".iHeaderId = tCore_Header_" + iSec + ".iHeaderId";
                sQuery += " LEFT JOIN cCore_Vouchers_" + iSec + " ON cCore_Vouchers_" + iSec + ".iVoucherType = tCore_Header_" + iSec + ".iVoucherType";
                // The header and body extension tables are named by voucher type and year. For
                // example, voucher type 7 in year 5 gives tCore_HeaderData7_5 and tCore_Data7_5.
                // LEFT JOINs keep lines that have no extension row.
                sQuery += " LEFT JOIN tCore_HeaderData" + iVoucherType + "_" + iSec + " theader ON theader.iHeaderId = tCore_Header_" + iSec + ".iHeaderId";
                sQuery += " LEFT JOIN tCore_Data" + iVoucherType + "_" + iSec + " tbody ON tbody.iBodyId = tCore_Data_" + iSec + ".iBodyId";
                if (!string.IsNullOrEmpty(sScreenDataJoin))
                {
                    sQuery += sScreenDataJoin;
                }
                // With sub-ledgers, the party is the sub-ledger in tag iTag50 of the body row;
                // otherwise it is the account in iBookNo. Every bookac column, including the GSTIN
                // checks, switches source with this choice.
                if (bSubLedger)
                {
                    sQuery += " LEFT JOIN tCore_Data_Tags_" + iSec + " subledgertag ON (subledgertag.iBodyId = tCore_Data_" + iSec + ".iBodyId)";
                    sQuery += " LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag50 ";
                }
                else
                {
                    sQuery += " LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_" + iSec + ".iBookNo";
                }
                // vAcct is the line's iCode account and supplies SalesPurAccount.
                sQuery += " LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_" + iSec + ".iCode";
                // The state join uses the same field chosen for PlaceofSupply, so the TIN check
                // and the place-of-supply text refer to the same state.
                if (iEnableCrDrBodyFldsQuery <= 0 || lstCRVouchersFldsQuery.Where(x => x.ID == iVoucherType).ToList().Count() > 0)
                {
                    if (bValidateGSTIN)
                    {
                        sQuery += " LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.GSTINState";
                    }
                    else
                    {
                        sQuery += " LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.PlaceofSupply";
                    }
                }
                // The item-product join is added only in the non-item path, where bItem can be
                // set. Its filter drops rows whose item has a non-zero iTreeId.
                if (bItem && !(lstCRVouchersFldsQuery.Where(x => x.ID == iVoucherType).ToList().Count() > 0))
                {
                    sQuery += " LEFT JOIN vmCore_Product bItem ON bItem.iMasterId = tbody.Item";
                    sCondition += " AND ISNULL(bItem.iTreeId, 0) = 0 ";
                }
                // The inventory row and its product are joined for every path. Non-item paths
                // still reference vmCore_Product in the filter and GROUP BY, where it is null.
                sQuery += " LEFT JOIN tCore_Indta_" + iSec + " ON tCore_Indta_" + iSec + ".iBodyId = tCore_Data_" + iSec + ".iBodyId";
                sQuery += " LEFT JOIN vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_" + iSec + ".iProduct";
                // The FX row is LEFT JOINed, so an exchange rate that is absent becomes 1 through
                // the ISNULL defaults above.
                sQuery += " LEFT JOIN tCore_Data_FX_" + iSec + " mCurrency ON mCurrency.iBodyId = tCore_Data_" + iSec + ".iBodyId";
                // The date predicate and voucher type come first. Only parties with business type
                // 0 or 3, or with none, are kept; with a null counting as 0, accounts with no type
                // pass.
                sQuery += " WHERE " + sSEDate + " AND tCore_Header_" + iSec + ".iVoucherType = " + iVoucherType + " " +
                    " and (ISNULL(bookac.BusinessTypes, 0) = 0 OR ISNULL(bookac.BusinessTypes, 0) = 3) ";
                // Only authorised data rows of current, non-suspended headers are included.
                sQuery += " AND tCore_Data_" + iSec + ".iAuthStatus = 1 AND tCore_Header_" + iSec + ".bVersion = 0 AND tCore_Header_" + iSec + ".bSuspended = 0 ";
                // The custom filter is added only when it is not empty, with a leading space; it
                // must bring its own AND.
                if (sCustFilterQry != "")
                {
                    sQuery += " " + sCustFilterQry;
                }
                // Only data rows of type 0 are kept.
                sQuery += " AND (tCore_Data_" + iSec + ".iType = 0)";
                // Rows linked to a product, party or account whose iTreeId is non-zero are
                // dropped; rows with no linked record pass through ISNULL.
                sQuery += " AND ISNULL(vmCore_Product.iTreeId, 0) = 0";
                sQuery += " AND ISNULL(bookac.iTreeId, 0) = 0";
                sQuery += " AND ISNULL(vAcct.iTreeId, 0) = 0";
                // sCondition by now may also carry the purchase-type filter and the bItem filter
                // appended above.
                sQuery += " " + sCondition + "";
                // The fixed grouping keys always include mAmount2, so every distinct line amount
                // within a voucher forms its own group.
                sQuery += " GROUP BY tCore_Header_" + iSec + ".iGSTFlag,tCore_Data_" + iSec + ".mAmount2, cCore_Vouchers_" + iSec + ".sName,tCore_Header_" + iSec + ".iVoucherType,tCore_Header_" + iSec + ".sVoucherNo,tCore_Header_" + iSec + ".iDate ";
                // A comma is added in front if the caller's list lacks one. This list may also
                // have gained FiledDate above.
                if (!string.IsNullOrEmpty(sColumnsGroupBy))
                {
                    sQuery += (sColumnsGroupBy.Trim().StartsWith(",") ? sColumnsGroupBy : "," + sColumnsGroupBy) + "";
                }
                // Both paths always append to sGroupBy, so it begins with a comma here; the check
                // only guards against a missing one.
                sQuery += (sGroupBy.Trim().StartsWith(",") ? sGroupBy : "," + sGroupBy) + "";
                // The party name and GSTIN grouped here follow the same source as the SELECT:
                // header fields when validating GSTINs, the master otherwise.
                if (bValidateGSTIN)
                {
                    sQuery += ",theader.VendorName,theader.GSTIN";
                }
                else
                {
                    sQuery += ",bookac.sName,bookac.GSTIN";
                }
                // Master and product columns used in CASE expressions are grouped. The list ends
                // with a comma, which continues into the next line.
                sQuery += ",bookac.sCode,bookac.sEMail,vAcct.sName,bookac.iAccountType,bookac.TypeofTaxpayers,vmCore_Product.sName,vmCore_Product.sCode,vmCore_Product.iProductType,vmCore_Product.ProductCategory,";
                sQuery += "vState.TIN,bookac.BusinessTypes,";
                // The header fields behind the adjusted-invoice and place-of-supply columns are
                // grouped only when those columns were selected.
                if (iEnableCrDrBodyFldsQuery <= 0 || lstCRVouchersFldsQuery.Where(x => x.ID == iVoucherType).ToList().Count() > 0)
                {
                    if (bValidateGSTIN)
                    {
                        sQuery += "theader.inum,theader.idt,theader.val,theader.GSTINState,theader.ReasonForIssuingNote";
                    }
                    else
                    {
                        sQuery += "theader.inum,theader.idt,theader.val,theader.PlaceofSupply,theader.ReasonForIssuingNote";
                    }
                }
                // Closes the inner query as derived table a, which the outer SELECT reads.
                sQuery += " )a ";
                // Resolves the adjusted voucher's abbreviation to its type and name. With no match
                // or an empty abbreviation, the Ref columns stay null apart from RefAdjVType,
                // which becomes 0.
                sQuery += " LEFT JOIN cCore_Vouchers_" + iSec + " ON cCore_Vouchers_" + iSec + ".sAbbr = a.AdjInvVt";
                // Rows are ordered by the place-of-supply text, so rows with an empty place of
                // supply sort first.
                sQuery += " ORDER BY PlaceofSupply";

                sQuery1 = sQuery;
                // GetData receives the finished query text and the company id. Any error text it
                // reports comes back through sError.
                var ds = objBLReg.GetData(sQuery1, ref sError, iCompId);
                // A data set with no tables leaves dt as the empty table created at the start and
                // reports no error; only a null data set counts as a failure.
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        dt = ds.Tables[0];
                    }
                }
                else
                {
                    // A null data set is logged with a timestamp and the error text, copied to
                    // strError, and reported to the caller as null.
                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLGSTR2] GetG2CDNRInvoicesforInwardSupplies - Query Error : " + sError);
                    strError = sError;
                    return null;
                }

                return dt;
            }
            catch (Exception ex)
            {
                // Any exception while building or running the query, including mapping lookups
                // that find no entry, is logged, its message is copied to strError, and null is
                // returned.
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLGSTR2] GetG2CDNRInvoicesforInwardSupplies : " + ex.Message.ToString());
                strError = ex.Message;
                return null;
            }
        }
    }
}
