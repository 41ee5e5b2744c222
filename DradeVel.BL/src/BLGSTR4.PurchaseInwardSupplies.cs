/*
 * Builds and runs one aggregated SQL query that lists purchase voucher lines of a single voucher
 * type as inward supply rows, returning the first result table or null on failure. The caller's
 * mapping list names the tables and columns that hold the IGST, CGST, SGST and cess rates, the
 * taxable value and the round-off. These are resolved first into qualified column names that
 * decide which SELECT branches are emitted. As the SELECT grows, every non-aggregated tax
 * expression is also gathered into strQrys, because the query's GROUP BY must repeat it. For that
 * reason the SELECT list has to be finished before the GROUP BY is appended.
 */
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace DradeVel.BL
{
    public partial class BLGSTR4
    {
        /// <summary>
        /// The result has one row per grouped voucher line, carrying rates, converted amounts,
        /// derived taxable and invoice values and 0/1 validity flags. sSEDate, sCustFilterQry,
        /// sCondition, sColumns and sColumnsGroupBy are spliced into the SQL text exactly as given.
        /// On any failure the method returns null and puts the message in strError.
        /// </summary>
        public DataTable GetGSTR4PurchaseInvoicesforInwardSupplies(int iCompId, bool bSubLedger, int iVoucherType, string sBType, List<GSTFieldsMapping> lstVMD, string sSEDate, int iTag, int CurSelId, string sCustFilterQry,
            string sCondition, int iSec, string sTbljoin, string sColumns, string sColumnsGroupBy, bool bReportUOM, ref string strError, bool bValidateGSTIN = false)
        {
            // Passed by ref to GetData. If GetData returns no data set, whatever text it left here
            // is logged and handed back as the error.
            string sConnectionString = string.Empty;
            // Stays an empty table when the query returns a data set that has no tables, so
            // callers only get null on error.
            DataTable dtResult = new DataTable();
            try
            {
                // strQry collects the SELECT, FROM, WHERE, GROUP BY and ORDER BY text in that
                // order.
                StringBuilder strQry = new StringBuilder();
                // Holds each non-aggregated tax expression, with a leading comma, so the same text
                // can be appended to the GROUP BY. SQL Server rejects a selected expression that
                // is neither aggregated nor grouped.
                String strQrys = string.Empty;
                String strIGSTC = string.Empty;
                String strIGSTCsal = string.Empty;
                String strCGSTC = string.Empty;
                String strCGSTCsal = string.Empty;
                String strSGSTC = string.Empty;
                String strSGSTCsal = string.Empty;
                String strRouOff = string.Empty;
                String strCess = string.Empty;
                String strTaxableVal = string.Empty;
                String strCessval = string.Empty;

                // Trims parameter names in the caller's own mapping objects, so that padded names
                // such as "crt " still match the exact comparisons below.
                lstVMD.ForEach(x => { x.sParameterName = x.sParameterName.Trim(); });

                // CGST and SGST mappings share one list. Each of the lists below may be empty, and
                // an empty list leaves its column string empty.
                List<GSTFieldsMapping> lstMapColumn = lstVMD.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt").ToList();
                List<GSTFieldsMapping> lstMapColumnIGST = lstVMD.Where(x => x.sParameterName == "irt").ToList();
                List<GSTFieldsMapping> lstMapColumnCESS = lstVMD.Where(x => x.sParameterName == "csrt").ToList();
                List<GSTFieldsMapping> lstMapColumnTAX = lstVMD.Where(x => x.sParameterName == "txval").ToList();
                List<GSTFieldsMapping> lstMapColumnROUNDOFF = lstVMD.Where(x => x.sParameterName == "roundoff").ToList();

                if (lstMapColumn.Count > 0)
                {
                    // Only the first mapping with a given name is used, and any duplicates are
                    // ignored. A mapping with an empty column counts as unmapped, and the string
                    // stays empty.
                    if (lstMapColumn.Any(x => x.sParameterName == "crt") && !string.IsNullOrEmpty(lstMapColumn.Where(x => x.sParameterName == "crt").ToList()[0].sColumn))
                    {
                        // The qualified name is sTableName, then iYearId, then a dot, then
                        // sColumn. For example, sTableName "tCore_IndtaBodyScreenData_", iYearId 5
                        // and sColumn "InputCGST" give "tCore_IndtaBodyScreenData_5.InputCGST".
                        strCGSTC = lstMapColumn.Where(x => x.sParameterName == "crt").ToList()[0].sTableName + iYearId.ToString() + "." + lstMapColumn.Where(x => x.sParameterName == "crt").ToList()[0].sColumn;
                    }
                    if (lstMapColumn.Any(x => x.sParameterName == "srt") && !string.IsNullOrEmpty(lstMapColumn.Where(x => x.sParameterName == "srt").ToList()[0].sColumn))
                    {
                        strSGSTC = lstMapColumn.Where(x => x.sParameterName == "srt").ToList()[0].sTableName + iYearId.ToString() + "." + lstMapColumn.Where(x => x.sParameterName == "srt").ToList()[0].sColumn;
                    }
                }

                if (lstMapColumnIGST.Count > 0)
                {
                    // The IGST, cess, taxable-value and round-off columns below are resolved the
                    // same way as CGST and SGST: first match only, and an empty column means
                    // unmapped.
                    if (!string.IsNullOrEmpty(lstMapColumnIGST.Where(x => x.sParameterName == "irt").ToList()[0].sColumn))
                    {
                        strIGSTC = lstMapColumnIGST.Where(x => x.sParameterName == "irt").ToList()[0].sTableName + iYearId.ToString() + "." + lstMapColumnIGST.Where(x => x.sParameterName == "irt").ToList()[0].sColumn;
                    }
                }

                if (lstMapColumnCESS.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstMapColumnCESS.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn))
                    {
                        strCessval = lstMapColumnCESS.Where(x => x.sParameterName == "csrt").ToList()[0].sTableName + iYearId.ToString() + "." + lstMapColumnCESS.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn;
                    }
                }

                if (lstMapColumnTAX.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstMapColumnTAX.Where(x => x.sParameterName == "txval").ToList()[0].sColumn))
                    {
                        strTaxableVal = lstMapColumnTAX.Where(x => x.sParameterName == "txval").ToList()[0].sTableName + iYearId.ToString() + "." + lstMapColumnTAX.Where(x => x.sParameterName == "txval").ToList()[0].sColumn;
                    }
                }

                if (lstMapColumnROUNDOFF.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstMapColumnROUNDOFF.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn))
                    {
                        strRouOff = lstMapColumnROUNDOFF.Where(x => x.sParameterName == "roundoff").ToList()[0].sTableName + iYearId.ToString() + "." + lstMapColumnROUNDOFF.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn;
                    }
                }

                // Fixed identifying columns come first. Voucher tables are named with the iYearId
                // suffix, for example tCore_Header_5 when iYearId is 5.
                strQry.AppendFormat("SELECT cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo,", iYearId);
                // The invoice date is converted by dbo.fGST_IntToDate and then formatted with
                // style 105, which gives dd-mm-yyyy. ValidCustomerType is 1 only for account types
                // 5, 6 and 7.
                strQry.AppendFormat(" (CONVERT(VARCHAR(10), dbo.fGST_IntToDate(tCore_Header_{0}.iDate), 105)) InvDate,CASE WHEN bookac.iAccountType IN (5,6,7) then 1 else 0 END as ValidCustomerType,'Regular' InvType,", iYearId);
                // A null ProductCategory is treated as 0, which gives 'Normal'. Categories outside
                // 0 to 5 give an empty string.
                strQry.AppendFormat(" CASE WHEN (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0)) THEN 'Normal' WHEN (vmCore_Product.ProductCategory = 1) THEN 'Capital Goods' WHEN (vmCore_Product.ProductCategory = 2) THEN 'Exempted' WHEN(vmCore_Product.ProductCategory = 3) THEN 'Non-GST' WHEN(vmCore_Product.ProductCategory = 4) THEN 'Reverse Charge' WHEN (vmCore_Product.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,");
                strQry.AppendFormat(" ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers,1 ValidProduct, ");
                // The company setting chooses how ProdType is derived: from the HSN/SAC code or
                // from the product's iProductType flag.
                if (objBLGen.IsItemtypeHSNcodeEnabled(iCompId))
                {
                    // CHARINDEX equal to 1 means the HSN/SAC code starts with "99", so "998314"
                    // gives Service and "8471" gives Goods. An empty or null code gives Goods.
                    strQry.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(vmCore_Product.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                }
                else
                {
                    strQry.AppendFormat(" CASE WHEN (vmCore_Product.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                }
                // The GSTIN and its flags are emitted only for B2B and IMP. For any other sBType
                // these columns are absent from the result.
                if (sBType == "B2B")
                {
                    // With bValidateGSTIN the GSTIN comes from the voucher header instead of the
                    // party master. ValidGSTIN is 1 whenever that GSTIN is non-empty.
                    if (bValidateGSTIN)
                        strQry.AppendFormat("ISNULL(theader.GSTIN,'') GSTIN, CASE WHEN (ISNULL(theader.GSTIN, '') <> '') THEN 1 ELSE 0 END as ValidGSTIN,1 ValidTypeofTaxpayers,");
                    else
                        strQry.AppendFormat("ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END as ValidGSTIN,1 ValidTypeofTaxpayers,");
                }
                else if (sBType == "IMP")
                {
                    // For taxpayer types 8 and 14 a GSTIN is required, so ValidGSTIN is 1 only
                    // when one is present. For every other type, ValidGSTIN is 1 only when the
                    // GSTIN is empty.
                    strQry.AppendFormat("ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14) THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) ELSE (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 0 ELSE 1 END) END as ValidGSTIN, ");
                    // Taxpayer types 8 and 14 are valid only when they carry a GSTIN. All other
                    // types are always flagged valid.
                    strQry.AppendFormat("CASE WHEN (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14) THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) ELSE 1 END as ValidTypeofTaxpayers,");
                }
                // ValidateGSTIN records which source was used. It also switches the vendor name
                // and state to header fields, and the state join near the end of the query
                // switches to match.
                if (bValidateGSTIN)
                {
                    strQry.AppendFormat(" 1 ValidateGSTIN,theader.VendorName CustomerVendor,");
                    // State TIN 36 is always labelled '36-Telangana'. Otherwise dbo.fGST_GetPOS is
                    // used only when a header state is set, and an empty TIN is passed as 0.
                    // iPlaceofSupply carries the numeric TIN.
                    strQry.AppendFormat(" CASE WHEN (ISNULL(vState.TIN,0) = 36) THEN '36-Telangana' WHEN (ISNULL(theader.GSTINState,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply, CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END AS iPlaceofSupply,");
                }
                else
                {
                    strQry.AppendFormat(" 0 ValidateGSTIN,bookac.sName CustomerVendor,");
                    strQry.AppendFormat(" CASE WHEN (ISNULL(vState.TIN,0) = 36) THEN '36-Telangana' WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply, CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END AS iPlaceofSupply,");
                }
                // vAcct is joined on the line's iCode, while bookac is the party, taken from
                // either the book account or the sub-ledger tag.
                strQry.AppendFormat(" vAcct.sName SalesPurAccount,bookac.sCode CustomerVendorCode,vAcct.sCode SalesPurAccountCode,");

                // A line counts as having a valid invoice value when its absolute mAmount2,
                // rounded to two places, is positive or when its iSerialNo is above 0.
                strQry.AppendFormat(" CASE WHEN ((ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0) > 0) OR (tCore_Data_{0}.iSerialNo > 0)) THEN 1 ELSE 0 END as ValidInvValue,", iYearId);
                strQry.AppendFormat(" CASE WHEN (vmCore_Product.ProductCategory = 4) THEN 'Yes' ELSE 'No' END as ReverseCharge,");
                strQry.AppendFormat("");
                // The branches are chosen in order. This one needs all three rates. If IGST and
                // only one of CGST or SGST is mapped, the IGST-only branch runs. If only CGST or
                // only SGST is mapped, the all-zero branch runs.
                if ((!string.IsNullOrEmpty(strCGSTC) && !string.IsNullOrEmpty(strSGSTC)) && !string.IsNullOrEmpty(strIGSTC))
                {
                    // Each amount column is found by replacing "Input" with "Val" in the rate
                    // column's name, so ".InputIGST" becomes ".ValIGST". Amounts are multiplied by
                    // the exchange rate, with 1 used when there is no FX row. Rates are not
                    // converted.
                    strQry.AppendFormat("CAST(ISNULL(" + strIGSTC + ",0) as decimal(20,2)) IGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strIGSTC.Replace("Input", "Val") + ",0)) as decimal(20,2)) IGSTAmount," +
                        "CAST(ISNULL(" + strCGSTC + ",0) as decimal(20,2)) CGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strCGSTC.Replace("Input", "Val") + ",0)) as decimal(20,2)) CGSTAmount," +
                        "CAST(ISNULL(" + strSGSTC + ",0) as decimal(20,2)) SGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strSGSTC.Replace("Input", "Val") + ",0)) as decimal(20,2)) SGSTAmount,");
                    // If the IGST rate is positive it is the line's rate. Otherwise the rate is
                    // CGST plus SGST, so 9 + 9 gives 18.
                    strQry.AppendFormat("CASE WHEN (ISNULL(" + strIGSTC + ",0) > 0) THEN CAST(ISNULL(" + strIGSTC + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + strCGSTC + ",0) as decimal(20,2)) + CAST(ISNULL(" + strSGSTC + ",0) as decimal(20,2))) END as Rate,");
                    // ValidRate is 1 only when the effective rate, rounded to two places, is one
                    // of the listed values. For example, CGST 9 plus SGST 9 gives 18.00, which is
                    // valid, while 2.50 plus 2.50 gives 5.00, which is also valid.
                    strQry.AppendFormat("CASE WHEN (ISNULL(" + strIGSTC + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + strIGSTC + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN((CAST(ISNULL(" + strCGSTC + ", 0) as decimal(20, 2)) + CAST(ISNULL(" + strSGSTC + ", 0) as decimal(20, 2))) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");
                    // With no mapped taxable-value column, the taxable value is worked back from
                    // the tax: 100 / SUM(rate) * SUM(amount) * exchange rate.
                    if (string.IsNullOrEmpty(strTaxableVal))
                    {
                        // For example, an IGST rate of 18 with an IGST amount of 180 and exchange
                        // rate 1 gives 100 / 18 * 180 = 1000. NULLIF turns a zero rate sum or zero
                        // amount into NULL, so division by zero cannot occur, and ISNULL then
                        // yields 0.
                        strQry.AppendFormat("CASE WHEN (ISNULL(" + strIGSTC + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strIGSTC + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strIGSTC.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strCGSTC + ") as decimal(20, 2)) + cast(SUM(" + strSGSTC + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strCGSTC.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strSGSTC.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,");
                        // When all three rates are zero, InvValue falls back to ABS(mAmount2).
                        // Otherwise it is the converted tax amount plus the derived taxable value,
                        // so the example above gives 180 + 1000 = 1180.
                        strQry.AppendFormat("CASE WHEN ((ISNULL(" + strIGSTC + ",0) + ISNULL(" + strCGSTC + ",0) + ISNULL(" + strSGSTC + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE(CASE WHEN (ISNULL(" + strIGSTC + ",0) > 0) THEN ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strIGSTC.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strIGSTC + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strIGSTC.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strCGSTC.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strSGSTC.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strCGSTC + ") as decimal(20, 2)) + cast(SUM(" + strSGSTC + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strCGSTC.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strSGSTC.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                    }
                    else
                    {
                        // With a mapped taxable-value column, InvValue is the converted tax amount
                        // plus the converted taxable value. No derivation is used here.
                        // TaxableValue itself is emitted further down.
                        strQry.AppendFormat("CASE WHEN ((ISNULL(" + strIGSTC + ",0) + ISNULL(" + strCGSTC + ",0) + ISNULL(" + strSGSTC + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + strIGSTC + ",0) > 0) THEN ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strIGSTC.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strTaxableVal.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strCGSTC.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strSGSTC.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strTaxableVal.Replace("Input", "Val") + ",0))) as decimal(20, 2))) ,0) END) END as InvValue,", iYearId);
                    }
                    // Every rate and amount used outside SUM above is queued for the GROUP BY, in
                    // the same ISNULL form.
                    strQrys += ",ISNULL(" + strIGSTC + ",0),ISNULL(" + strCGSTC + ",0),ISNULL(" + strSGSTC + ",0),ISNULL(" + strIGSTC.Replace("Input", "Val") + ",0)," +
                               "ISNULL(" + strCGSTC.Replace("Input", "Val") + ",0),ISNULL(" + strSGSTC.Replace("Input", "Val") + ",0)";
                }
                else if (!string.IsNullOrEmpty(strIGSTC))
                {
                    // In the IGST-only branch, CGST and SGST columns are emitted as constant zeros
                    // so the result always has the same columns.
                    strQry.AppendFormat("CAST(ISNULL(" + strIGSTC + ",0) as decimal(20,2)) IGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strIGSTC.Replace("Input", "Val") + ",0)) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                    strQry.AppendFormat("CAST(ISNULL(" + strIGSTC + ",0) as decimal(20,2)) Rate,");
                    strQry.AppendFormat("CASE WHEN (CAST(ISNULL(" + strIGSTC + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                    if (string.IsNullOrEmpty(strTaxableVal))
                    {
                        // This uses the same derivation as before. For example, a rate of 12 with
                        // an amount of 60 gives 100 / 12 * 60 = 500.
                        strQry.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strIGSTC + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strIGSTC.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,");
                        // A zero IGST rate gives ABS(mAmount2). Otherwise InvValue is the
                        // converted IGST amount plus the derived taxable value.
                        strQry.AppendFormat("CASE WHEN (ISNULL(" + strIGSTC + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strIGSTC.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strIGSTC + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strIGSTC.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYearId);
                    }
                    else
                    {
                        strQry.AppendFormat("CASE WHEN (ISNULL(" + strIGSTC + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strIGSTC.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strTaxableVal.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                    }
                    // Only the IGST rate and amount appear outside aggregates in this branch, so
                    // only those two are grouped.
                    strQrys += ",ISNULL(" + strIGSTC + ",0),ISNULL(" + strIGSTC.Replace("Input", "Val") + ",0)";
                }
                else if (!string.IsNullOrEmpty(strCGSTC) && !string.IsNullOrEmpty(strSGSTC))
                {
                    // In the CGST/SGST branch IGST is emitted as zero, and the rate is the sum of
                    // the two component rates.
                    strQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + strCGSTC + ",0) as decimal(20,2)) CGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strCGSTC.Replace("Input", "Val") + ",0)) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + strSGSTC + ",0) as decimal(20,2)) SGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strSGSTC.Replace("Input", "Val") + ",0)) as decimal(20,2)) SGSTAmount,");
                    strQry.AppendFormat("CAST(ISNULL(" + strCGSTC + ",0) as decimal(20,2)) + CAST(ISNULL(" + strSGSTC + ",0) as decimal(20,2)) Rate,");
                    strQry.AppendFormat("CASE WHEN ((CAST(ISNULL(" + strCGSTC + ", 0) as decimal(20, 2)) + CAST(ISNULL(" + strSGSTC + ", 0) as decimal(20, 2))) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                    if (string.IsNullOrEmpty(strTaxableVal))
                    {
                        // For example, CGST 6 plus SGST 6 with amounts 30 and 30 gives 100 / 12 *
                        // 60 = 500.
                        strQry.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strCGSTC + ") as decimal(20, 2)) + cast(SUM(" + strSGSTC + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strCGSTC.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strSGSTC.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,");
                        strQry.AppendFormat("CASE WHEN ((ISNULL(" + strCGSTC + ",0) + ISNULL(" + strSGSTC + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strCGSTC.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strSGSTC.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strCGSTC + ") as decimal(20, 2)) + cast(SUM(" + strSGSTC + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strCGSTC.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strSGSTC.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iYearId);
                    }
                    else
                    {
                        // The mapped taxable value is added to both converted component amounts,
                        // so 30 + 30 + 500 gives 560.
                        strQry.AppendFormat("CASE WHEN ((ISNULL(" + strCGSTC + ",0) + ISNULL(" + strSGSTC + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strCGSTC.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strSGSTC.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strTaxableVal.Replace("Input", "Val") + ",0))) as decimal(20, 2))) ,0)) END as InvValue,", iYearId);
                    }

                    // Queues the two rates and two amounts for the GROUP BY.
                    strQrys += ",ISNULL(" + strCGSTC + ",0),ISNULL(" + strSGSTC + ",0),ISNULL(" + strCGSTC.Replace("Input", "Val") + ",0)," +
                               "ISNULL(" + strSGSTC.Replace("Input", "Val") + ",0)";
                }
                else
                {
                    // When no usable tax mapping exists, every tax column, Rate and InvValue is
                    // zero and ValidRate is 0. Nothing is added to strQrys.
                    strQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                    strQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate,CAST(ISNULL(0,0) as decimal(20,2)) InvValue,");
                }

                // CessRate is taken as stored. The Cess amount comes from the "Val" column and is
                // converted by the exchange rate.
                if (!string.IsNullOrEmpty(strCessval))
                {
                    strQry.AppendFormat("CAST(ISNULL(" + strCessval + ",0) as decimal(20,2)) CessRate,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strCessval.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) Cess,");
                    strQrys += ",ISNULL(" + strCessval + ",0),ISNULL(" + strCessval.Replace("Input", "Val") + ",0)";
                }
                else
                {
                    strQry.AppendFormat("CAST(ISNULL(0, 0) as decimal(20, 2)) CessRate,CAST(ISNULL(0, 0) as decimal(20, 2)) Cess,");
                }

                // Only the converted "Val" form of the round-off column is selected, so only that
                // form is grouped.
                if (!string.IsNullOrEmpty(strRouOff))
                {
                    strQry.AppendFormat("CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strRouOff.Replace("Input", "Val") + ",0)) as decimal(20,2)) RoundOff,");
                    strQrys += ",ISNULL(" + strRouOff.Replace("Input", "Val") + ",0)";
                }
                else
                {
                    strQry.Append("CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                }

                // A mapped taxable value always overrides derivation. This TaxableValue is the
                // only one emitted in that case, because the earlier branches skip it whenever
                // strTaxableVal is set.
                if (!string.IsNullOrEmpty(strTaxableVal))
                {
                    strQry.AppendFormat("CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strTaxableVal.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) TaxableValue ");
                    strQrys += ",ISNULL(" + strTaxableVal.Replace("Input", "Val") + ",0)";
                }
                else if (string.IsNullOrEmpty(strCGSTC) && string.IsNullOrEmpty(strSGSTC) && string.IsNullOrEmpty(strIGSTC) && string.IsNullOrEmpty(strTaxableVal))
                {
                    // Reached only when nothing at all is mapped, so the all-zero branch still
                    // gets a TaxableValue column. This text, like the one at 206, has no trailing
                    // comma.
                    strQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue ");
                }

                // The exchange rate multiplies non-aggregated amounts, so it must always be
                // grouped.
                strQrys += ",mCurrency.fExchangeRate";

                strQry.AppendFormat(" ");
                // Extra caller columns are spliced in followed by a comma. Without them, a comma
                // is added only if the select list does not already end with one, which covers the
                // TaxableValue text that has no trailing comma.
                if (!string.IsNullOrEmpty(sColumns.Trim()))
                {
                    strQry.AppendFormat("" + sColumns + ",");
                }
                else if (!strQry.ToString().TrimEnd().EndsWith(",")) { strQry.AppendFormat(","); }
                // bReportUOM switches the unit and quantity to the product's default base unit and
                // the base quantity. Otherwise the line's own unit and quantity are used.
                if (bReportUOM)
                {
                    strQry.AppendFormat("dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) Units,ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits,");
                    strQry.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantityInBase) as decimal(20,2)),0) Quantity,", iYearId);
                }
                else
                {
                    strQry.AppendFormat("dbo.fGST_GetFUnits(mCore_Units.sName) Units,ISNULL(mCore_Units.sName,'') FUnits,");
                    strQry.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantity) as decimal(20,2)),0) Quantity,", iYearId);
                }

                // Quantities and gross amounts are reported as absolute values rounded to two
                // places, so negative line values appear positive.
                strQry.AppendFormat(" ISNULL(vmCore_Product.HSNSAC, '') HSN,ISNULL(vmCore_Product.sName, '') Product,ISNULL(vmCore_Product.sCode, '') ProductCode,ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantity) as decimal(20, 2)),0) Quantity,ISNULL(CAST(ABS(tCore_Indta_{0}.mGross) as decimal(20, 2)),0) Gross,", iYearId);
                strQry.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.mGross) as decimal(20, 2)),0) IndtaGross,", iYearId);
                // A null TypeofPurchase counts as 0, which gives 'Non Business(T1)'. Any value
                // above 5 gets the last label.
                strQry.AppendFormat("CASE WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ");

                // The last select item has no trailing comma, so the FROM clause can follow
                // directly.
                strQry.AppendFormat("'Inward Supply' NatureofDocument,1 iStatus");

                // The header, data and voucher-type joins are inner joins, so lines missing any of
                // these rows are dropped.
                strQry.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                strQry.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                strQry.AppendFormat(" JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);

                // Both the header-extra and body-extra tables are named by voucher type and then
                // iYearId. For example, iVoucherType 1280 and iYearId 5 give
                // tCore_HeaderData1280_5.
                strQry.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVoucherType, iYearId);
                strQry.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", iVoucherType, iYearId);

                // The party alias bookac comes from one of two sources, and all later references
                // to bookac use whichever source this chooses.
                if (bSubLedger)
                {
                    strQry.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", iYearId);
                    // The second format argument fills {1}, so the join column is iTag50 on the
                    // tags row of the same body.
                    strQry.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", iYearId, 50);
                }
                else
                {
                    // Without sub-ledgers, the party is the account held in the line's iBookNo.
                    strQry.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iBookNo", iYearId);
                }

                // vAcct supplies the SalesPurAccount name and code.
                strQry.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iCode", iYearId);

                // The state join must match the place-of-supply column chosen earlier: GSTINState
                // when bValidateGSTIN is set, and PlaceofSupply otherwise.
                if (bValidateGSTIN)
                {
                    strQry.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.GSTINState");
                }
                else
                {
                    strQry.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.PlaceofSupply");
                }

                // Only lines with an inventory row and a product survive, because both joins are
                // inner joins. Body screen data, FX, footer and units are optional.
                strQry.AppendFormat(" JOIN tCore_Indta_{0} ON tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                strQry.AppendFormat(" LEFT JOIN tCore_IndtaBodyScreenData_{0} ON tCore_IndtaBodyScreenData_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                // This FX row supplies fExchangeRate. When it is missing, the rate is NULL and the
                // ISNULL(..., 1) expressions treat it as 1.
                strQry.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                strQry.AppendFormat(" LEFT JOIN tCore_IndtaFooterScreenData_{0} ON tCore_IndtaFooterScreenData_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                strQry.AppendFormat(" JOIN vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{0}.iProduct", iYearId);
                strQry.AppendFormat(" LEFT JOIN mCore_Units ON mCore_Units.iMasterId = tCore_Indta_{0}.iUnit", iYearId);
                // sSEDate is placed first in the WHERE clause as given, so it must be a complete
                // predicate. The flag test keeps bits 4 to 7 of iGSTFlag. For example, 0x65 gives
                // 0x60 / 16 = 6, which passes, and a NULL flag counts as 0.
                strQry.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2} AND (ISNULL((0xf0&tCore_Header_{1}.iGSTFlag)/16,0) in (0,6))", sSEDate, iYearId, iVoucherType);
                // Only lines with iAuthStatus 1 are kept, and only headers whose bVersion and
                // bSuspended are both 0.
                strQry.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                // Accounts, products and parties whose iTreeId is non-zero are excluded. When the
                // row is missing, a NULL iTreeId counts as 0.
                strQry.AppendFormat(" AND (ISNULL(vAcct.iTreeId, 0) = 0) AND (ISNULL(vmCore_Product.iTreeId, 0) = 0) AND (ISNULL(bookac.iTreeId, 0) = 0)");
                // The custom filter follows a space, so it must begin with its own connective,
                // such as AND.
                strQry.AppendFormat(" " + sCustFilterQry);
                // sCondition follows with no space, so any separator it needs must be part of it.
                strQry.AppendFormat("" + sCondition ?? "");
                // Every non-aggregated select column is grouped here, so lines of the same voucher
                // with identical values merge into one row. The SUMs used in the derivations run
                // over each merged group.
                strQry.AppendFormat(" GROUP BY cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate,tCore_Data_{0}.mAmount2,tCore_Data_{0}.iSerialNo,", iYearId);
                strQry.AppendFormat("bookac.iAccountType,vmCore_Product.ProductCategory,vmCore_Product.iProductType,vmCore_Product.iDefaultBaseUnitName,");
                strQry.AppendFormat("vAcct.sName,tbody.TypeofPurchase,bookac.sCode,vAcct.sCode,");
                if (bReportUOM)
                    strQry.AppendFormat("tCore_Indta_{0}.fQuantityInBase,vmCore_Product.iDefaultBaseUnitName,", iYearId);
                else
                    strQry.AppendFormat("tCore_Indta_{0}.fQuantity,mCore_Units.sName,", iYearId);
                // These grouped columns must follow the same bValidateGSTIN choice as the SELECT
                // list, or SQL Server rejects the query.
                if (bValidateGSTIN)
                    strQry.AppendFormat("theader.GSTIN,theader.GSTINState,theader.VendorName,");
                else
                    strQry.AppendFormat("bookac.GSTIN,theader.PlaceofSupply,bookac.sName,");
                // This list ends without a comma, and the queued tax expressions are appended
                // next.
                strQry.AppendFormat("vmCore_Product.HSNSAC,vmCore_Product.sName,vmCore_Product.sCode,tCore_Indta_{0}.fQuantity,tCore_Indta_{0}.mGross,bookac.TypeofTaxpayers,vState.TIN", iYearId);

                // strQrys normally starts with a comma, because each queued piece begins with one.
                // Otherwise a comma is added here.
                strQry.AppendFormat(("" + (strQrys.Trim().StartsWith(",") ? strQrys : "," + strQrys) + ""));

                // Caller group-by columns are appended and given a leading comma when they lack
                // one. They should cover any non-aggregated columns passed in sColumns.
                if (!string.IsNullOrEmpty(sColumnsGroupBy))
                {
                    strQry.AppendFormat("" + (sColumnsGroupBy.Trim().StartsWith(",") ? sColumnsGroupBy : "," + sColumnsGroupBy) + "");
                }
                // Ordering by voucher number keeps all lines of one invoice next to each other.
                strQry.AppendFormat(" ORDER BY tCore_Header_{0}.sVoucherNo", iYearId);

                String sQry = strQry.ToString();
                // sConnectionString is passed by ref, and on failure it is read back as the error
                // text.
                DataSet fdsData = objBLReg.GetData(sQry, ref sConnectionString, iCompId);

                // A non-null data set with no tables still returns the empty dtResult, not null.
                if (fdsData != null)
                {
                    if (fdsData.Tables.Count > 0)
                    {
                        dtResult = fdsData.Tables[0];
                    }
                }
                else
                {
                    // A null data set is logged and reported through strError, and the method
                    // returns null.
                    FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR4] GetGSTR4PurchaseInvoicesforInwardSupplies - Query Error : " + sConnectionString);
                    strError = sConnectionString;
                    return null;
                }

                // Returns the first table of the data set, or the empty table.
                return dtResult;
            }
            catch (Exception ex)
            {
                // Any exception, including a failure while building the query, is logged, and its
                // message is returned through strError with a null result.
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR4] GetGSTR4PurchaseInvoicesforInwardSupplies - Query Error : " + ex.Message.ToString());
                strError = ex.Message;
                return null;
            }
        }
    }
}
