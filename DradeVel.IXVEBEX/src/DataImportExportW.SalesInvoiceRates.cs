/*
 * Builds and runs one SQL query that lists the inventory lines of authorised, unsuspended vouchers
 * of one type for the session's company and financial year. Each row carries party and product
 * details, GST rates and amounts, taxable and invoice values, and 0/1 validity flags. The caller's
 * GSTFieldsMapping list decides which year-suffixed columns supply the IGST, CGST, SGST, cess and
 * taxable-value data, and sBType picks the GSTIN, product and taxpayer rules. A missing mapping
 * puts zero columns in its place, and each raw column that sits beside an aggregate is collected
 * in sAppend and added to the GROUP BY. The result comes back as a DataTable, or as null with
 * strError set.
 */
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using DataTable = System.Data.DataTable;

namespace DradeVel.IXVEBEX
{
    public partial class DataImportExportW
    {
        /// <summary>
        /// Tax column names are resolved first, then the SELECT list, FROM joins, WHERE, GROUP BY
        /// and ORDER BY are concatenated in that order. sCustFilterQry and sCondition follow the
        /// fixed WHERE terms, sColumns follows the IsIGST column, and sColumnsGroupBy follows the
        /// GROUP BY list, all as raw SQL text. A null lstVMD or sColumns throws inside the try, so
        /// it ends in the logged null result.
        /// </summary>
        public DataTable GetSalesInvoiceRate(int iCompId, int iVoucherType, string sBType,
            List<GSTFieldsMapping> lstVMD, int iTag, string sCustFilterQry, string sCondition, int iSec,
            string sTbljoin, string sColumns, string sColumnsGroupBy, ref string strError)
        {
            string strErrMsg = string.Empty;
            string sQry;
            DataTable dtSalesInvoiceRate = new DataTable();
            // The company and year come from the session, not from iCompId, which is used here
            // only for the HSN item-type setting. These lines run before the try block, so an
            // exception from them reaches the caller instead of being logged.
            int iCompanyId = Convert.ToInt32(HttpContext.Current.Session["CompanyId"]);
            int iYearId = IxlaBex.GST.BL.BLGeneralW.GetYearId(iCompanyId);
            try
            {
                // Each of these stays empty unless a mapping with a non-empty column is found. An
                // empty string then selects the branches below that emit constant zero columns for
                // that tax.
                string sIGST = string.Empty, sCess = string.Empty, sTaxableValue = string.Empty,
                    sColSFSGST = string.Empty, sColSSGST = string.Empty;
                string sAppend = string.Empty;
                // Trimming lets padded field names match the exact comparisons below. A mapping
                // with a null field name throws here and ends in the catch block.
                lstVMD.ForEach(x => { x.sFocusFieldName = x.sFocusFieldName.Trim(); });
                // Names are compared exactly and case-sensitively, so a mapping named "cgstinp" or
                // "CGST Inp" is not picked up.
                var lstCGSTSGSTInp = lstVMD.Where(x => x.sFocusFieldName == "CGSTInp" || x.sFocusFieldName == "SGSTInp").ToList();
                var lstIGSTInp = lstVMD.Where(x => x.sFocusFieldName == "IGSTInp").ToList();
                var lstCessInp = lstVMD.Where(x => x.sFocusFieldName == "CessInp").ToList();
                var lstTaxValInp = lstVMD.Where(x => x.sFocusFieldName == "Taxable ValueInp").ToList();

                // Only the first IGSTInp mapping is used, and the year id is appended to its table
                // name before the column. For example, table "T_" with year 5 and column
                // "IGSTInput" gives "T_5.IGSTInput".
                if (lstIGSTInp.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstIGSTInp.Where(x => x.sFocusFieldName == "IGSTInp").ToList()[0].sColumn))
                    {
                        sIGST = lstIGSTInp.Where(x => x.sFocusFieldName == "IGSTInp").ToList()[0].sTableName + iYearId + "." + lstIGSTInp.Where(x => x.sFocusFieldName == "IGSTInp").ToList()[0].sColumn;
                    }
                }

                if (lstCessInp.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstCessInp.Where(x => x.sFocusFieldName == "CessInp").ToList()[0].sColumn))
                    {
                        sCess = lstCessInp.Where(x => x.sFocusFieldName == "CessInp").ToList()[0].sTableName + iYearId + "." + lstCessInp.Where(x => x.sFocusFieldName == "CessInp").ToList()[0].sColumn;
                    }
                }

                if (lstTaxValInp.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstTaxValInp.Where(x => x.sFocusFieldName == "Taxable ValueInp").ToList()[0].sColumn))
                    {
                        sTaxableValue = lstTaxValInp.Where(x => x.sFocusFieldName == "Taxable ValueInp").ToList()[0].sTableName + iYearId + "." + lstTaxValInp.Where(x => x.sFocusFieldName == "Taxable ValueInp").ToList()[0].sColumn;
                    }
                }
                // CGST and SGST are resolved separately, so one can be set while the other stays
                // empty. The branches below use the pair only when both are set.
                if (lstCGSTSGSTInp.Count > 0)
                {
                    if (lstCGSTSGSTInp.Any(x => x.sFocusFieldName == "CGSTInp") && !string.IsNullOrEmpty(lstCGSTSGSTInp.Where(x => x.sFocusFieldName == "CGSTInp").ToList()[0].sColumn))
                    {
                        sColSFSGST = lstCGSTSGSTInp.Where(x => x.sFocusFieldName == "CGSTInp").ToList()[0].sTableName + iYearId + "." + lstCGSTSGSTInp.Where(x => x.sFocusFieldName == "CGSTInp").ToList()[0].sColumn;
                    }
                    if (lstCGSTSGSTInp.Any(x => x.sFocusFieldName == "SGSTInp") && !string.IsNullOrEmpty(lstCGSTSGSTInp.Where(x => x.sFocusFieldName == "SGSTInp").ToList()[0].sColumn))
                    {
                        sColSSGST = lstCGSTSGSTInp.Where(x => x.sFocusFieldName == "SGSTInp").ToList()[0].sTableName + iYearId + "." + lstCGSTSGSTInp.Where(x => x.sFocusFieldName == "SGSTInp").ToList()[0].sColumn;
                    }
                }

                // The "Val" columns hold the tax amounts belonging to the "Input" rate columns.
                string sIGSTVal = sIGST.Replace("Input", "Val");
                // An empty name stays empty, and every occurrence of "Input" is replaced,
                // including one inside the table part.
                string sCGSTVal = sColSFSGST.Replace("Input", "Val");
                string sSGSTVal = sColSSGST.Replace("Input", "Val");
                string sCessVal = sCess.Replace("Input", "Val");
                string sTaxableValueVal = sTaxableValue.Replace("Input", "Val");

                // Opening fragment of a CASE that each EXP column completes with its own THEN,
                // ELSE and END. A null ex_tp counts the same as 1 or 3, and in those cases the EXP
                // tax columns are forced to zero.
                string sExTpCase = "CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3))";
                // ValidRate is 1 only when the combined rate, cast to two decimals, equals one of
                // these values. For example, CGST 9 plus SGST 9 gives 18.00 and is valid, while 9
                // plus 8 gives 17.00 and is not.
                string sValidRates = "(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)";
                // Absolute line amount to two decimals, with 0 for a null amount. It is the
                // fallback invoice value when no rate applies.
                string sAbsAmount = "CAST(ISNULL(ABS(tCore_Data_" + iYearId + ".mAmount2),0) as decimal(20, 2))";
                // Taxable value is worked back as 100 divided by the summed rate, times the summed
                // amount. With rate 18 and amount 90 this gives about 500.00. NULLIF turns a zero
                // rate or amount into NULL, so the outer ISNULL returns 0 instead of failing on
                // division by zero.
                string sIGSTTaxable = "ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGSTVal + ") as decimal(20, 2))), 0) as decimal(20, 2))),0)";
                // Same back-calculation on the CGST and SGST rates and amounts added together. For
                // example, rates 9 + 9 and amounts 45 + 45 give 100 / 18 × 90, about 500.00. Zero
                // totals again yield 0.
                string sCGSTSGSTTaxable = "ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sColSFSGST + ") as decimal(20, 2)) + cast(SUM(" + sColSSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGSTVal + ") as decimal(20, 2)) + cast(SUM(" + sSGSTVal + ") as decimal(20, 2))), 0) as decimal(20,2))),0)";

                sQry = "SELECT cCore_Vouchers_" + iYearId + ".sName VName,tCore_Header_" + iYearId + ".iVoucherType VType,tCore_Header_" + iYearId + ".sVoucherNo InvNo,";
                // Style 105 formats the integer date as dd-mm-yyyy. ValidCustomerType is 1 only
                // for account types 5, 6 and 7.
                sQry += " (CONVERT(VARCHAR(10), dbo.fGST_IntToDate(tCore_Header_" + iYearId + ".iDate), 105)) InvDate,CASE WHEN (vmCore_Account.iAccountType in (5,6,7)) then 1 else 0 END as ValidCustomerType,";
                // A null category counts as Normal, and any category outside 0 to 5 gives an empty
                // string.
                sQry += " CASE WHEN (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0)) THEN 'Normal' WHEN (vmCore_Product.ProductCategory = 1) THEN 'Capital Goods' WHEN (vmCore_Product.ProductCategory = 2) THEN 'Exempted' WHEN(vmCore_Product.ProductCategory = 3) THEN 'Non-GST' WHEN(vmCore_Product.ProductCategory = 4) THEN 'Reverse Charge' WHEN (vmCore_Product.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,";
                sQry += " ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) UnitQuantityCode,ISNULL(vmCore_Account.TypeofTaxpayers, 0) TypeofTaxpayers,";

                // With the HSN setting on, a product is a Service only when its HSNSAC starts with
                // "99", since CHARINDEX returns 1 for a match at the first character. Otherwise
                // iProductType 1 decides.
                if (objBLGen.IsItemtypeHSNcodeEnabled(iCompId))
                    sQry += " CASE WHEN (CHARINDEX('99', (ISNULL(vmCore_Product.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,";
                else
                    sQry += " CASE WHEN (vmCore_Product.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,";
                // B2B rows need a non-empty GSTIN. Category 4 products count as valid whatever
                // their product type, and category 1 only when iProductType is above 1.
                if (sBType == "B2B")
                {
                    sQry += "1 ValidTypeofTaxpayers,ISNULL(vmCore_Account.GSTIN,'') GSTIN, CASE WHEN (ISNULL(vmCore_Account.GSTIN, '') <> '') THEN 1 ELSE 0 END as ValidGSTIN, " +
                    "CASE WHEN ((vmCore_Product.iProductType > 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0,1))) OR ((vmCore_Product.iProductType = 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0))) OR (vmCore_Product.ProductCategory IN (4)) THEN 1 ELSE 0 END as ValidProduct,";
                }
                else if (sBType == "B2C")
                {
                    // B2C rows are valid only when the GSTIN is empty. Category 4 is accepted here
                    // only for iProductType above 1.
                    sQry += "1 ValidTypeofTaxpayers,ISNULL(vmCore_Account.GSTIN,'') GSTIN, CASE WHEN (ISNULL(vmCore_Account.GSTIN, '') = '') THEN 1 ELSE 0 END as ValidGSTIN, " +
                    "CASE WHEN ((vmCore_Product.iProductType > 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0,1,4))) OR ((vmCore_Product.iProductType = 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0))) THEN 1 ELSE 0 END as ValidProduct,";
                }
                else
                {
                    // For any other sBType, including EXP, ex_tp decides the rules: when it is 2
                    // or 3 the party's TypeofTaxpayers must be 8 or 14. A GSTIN must be empty when
                    // ex_tp is 0, 1, 4 or null, and present for every other value.
                    sQry += "CASE WHEN (ISNULL(theader.ex_tp,0) IN (2,3)) THEN (CASE WHEN (ISNULL(vmCore_Account.TypeofTaxpayers, 0) = 8 OR ISNULL(vmCore_Account.TypeofTaxpayers, 0) = 14) THEN 1 ELSE 0 END) ELSE 1 END as ValidTypeofTaxpayers," +
                    "ISNULL(vmCore_Account.GSTIN,'') GSTIN, CASE WHEN (ISNULL(theader.ex_tp,0) IN (0,1,4)) THEN (CASE WHEN (ISNULL(vmCore_Account.GSTIN, '') <> '') THEN 0 ELSE 1 END) ELSE (CASE WHEN (ISNULL(vmCore_Account.GSTIN, '') <> '') THEN 1 ELSE 0 END) END as ValidGSTIN, " +
                    "CASE WHEN ((vmCore_Product.iProductType > 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0,1))) OR ((vmCore_Product.iProductType = 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0))) THEN 1 ELSE 0 END as ValidProduct,";
                }

                // vAcct is the account on the line's iCode and vmCore_Account the party on
                // iBookNo. ValidInvValue is 1 when the absolute amount is above 0 or iSerialNo is
                // positive, and ReverseCharge is "Y" only for product category 4.
                sQry += " vmCore_Account.sName CustomerVendor,vAcct.sName SalesPurAccount,vmCore_Account.sCode CustomerVendorCode,vAcct.sCode SalesPurAccountCode," +
                        " CASE WHEN ((ISNULL(CAST(ABS(tCore_Data_" + iYearId + ".mAmount2) as decimal(20, 2)), 0) > 0) OR (tCore_Data_" + iYearId + ".iSerialNo > 0)) THEN 1 ELSE 0 END as ValidInvValue," +
                        " CASE WHEN (vmCore_Product.ProductCategory = 4) THEN 'Y' ELSE 'N' END as ReverseCharge,";

                // Export rows get the same four-way choice as the other types, keyed on which tax
                // columns are mapped, but each tax value is also wrapped in the ex_tp CASE.
                if (sBType == "EXP")
                {
                    // The full branch needs IGST, CGST and SGST all mapped. IGST with only one of
                    // CGST or SGST falls to the IGST-only branch.
                    if (!string.IsNullOrEmpty(sColSFSGST) && !string.IsNullOrEmpty(sColSSGST) && !string.IsNullOrEmpty(sIGST))
                    {
                        // Each rate and amount column is 0 when ex_tp is null, 1 or 3, and
                        // otherwise the stored value cast to two decimals.
                        sQry += sExTpCase + " THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sIGST + ",0) as decimal(20,2)) END as IGST," + sExTpCase + " THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sIGSTVal + ",0) as decimal(20,2)) END as IGSTAmount,";
                        sQry += sExTpCase + " THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sColSFSGST + ",0) as decimal(20,2)) END as CGST," + sExTpCase + " THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sCGSTVal + ",0) as decimal(20,2)) END as CGSTAmount,";
                        sQry += sExTpCase + " THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sColSSGST + ",0) as decimal(20,2)) END as SGST," + sExTpCase + " THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sSGSTVal + ",0) as decimal(20,2)) END as SGSTAmount,";
                        // A positive IGST rate wins, and otherwise the rate is CGST plus SGST, so
                        // 0 IGST with 9 + 9 gives 18.00.
                        sQry += sExTpCase + " THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sIGST + ",0) > 0) THEN CAST(ISNULL(" + sIGST + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + sColSFSGST + ",0) as decimal(20,2)) + CAST(ISNULL(" + sColSSGST + ",0) as decimal(20,2))) END) END as GSTRate,";
                        // Rows with ex_tp null, 1 or 3 are always rate-valid, because their rates
                        // are forced to zero.
                        sQry += sExTpCase + " THEN 1 ELSE (CASE WHEN (ISNULL(" + sIGST + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + sIGST + ",0) as decimal(20,2)) IN " + sValidRates + ") THEN 1 ELSE 0 END) ELSE (CASE WHEN((CAST(ISNULL(" + sColSFSGST + ", 0) as decimal(20, 2)) + CAST(ISNULL(" + sColSSGST + ", 0) as decimal(20, 2))) IN " + sValidRates + ") THEN 1 ELSE 0 END) END) END as ValidRate,";

                        if (string.IsNullOrEmpty(sTaxableValue))
                        {
                            // With no taxable-value mapping, the taxable value is worked back from
                            // rate and amount, choosing the IGST form when an IGST rate is
                            // present.
                            sQry += sExTpCase + " THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sIGST + ",0) > 0) THEN " + sIGSTTaxable + " ELSE " + sCGSTSGSTTaxable + " END) END as TaxableValue,";
                            // Invoice value is the tax amount plus the worked-back taxable value,
                            // for example 90 + 500 = 590. Rows with ex_tp null, 1 or 3, or with
                            // all three rates zero, use the absolute line amount instead.
                            sQry += sExTpCase + " THEN " + sAbsAmount + " ELSE (CASE WHEN ((ISNULL(" + sIGST + ",0) + ISNULL(" + sColSFSGST + ",0) + ISNULL(" + sColSSGST + ",0)) = 0) THEN " + sAbsAmount + " ELSE(CASE WHEN (ISNULL(" + sIGST + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTVal + ",0)) as decimal(20, 2))) + " + sIGSTTaxable + " ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTVal + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTVal + ",0)) as decimal(20, 2))) + " + sCGSTSGSTTaxable + " ,0) END) END) END as InvValue,";
                        }
                        else
                        {
                            // With a taxable-value mapping, rows with ex_tp null, 1 or 3 use that
                            // value when it is positive and fall back to the absolute line amount
                            // otherwise. Other rows add the tax amounts to the mapped taxable
                            // value.
                            sQry += sExTpCase + " THEN (CASE WHEN (ISNULL(" + sTaxableValueVal + ", 0) > 0) THEN CAST(ISNULL(" + sTaxableValueVal + ", 0) as decimal(20, 2)) ELSE " + sAbsAmount + " END) ELSE (CASE WHEN ((ISNULL(" + sIGST + ",0) + ISNULL(" + sColSFSGST + ",0) + ISNULL(" + sColSSGST + ",0)) = 0) THEN " + sAbsAmount + " ELSE(CASE WHEN (ISNULL(" + sIGST + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTVal + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTaxableValueVal + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTVal + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTVal + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTaxableValueVal + ", 0) as decimal(20, 2)) ,0) END) END) END as InvValue,";
                        }
                        // Every raw column placed outside SUM must also appear in the GROUP BY, so
                        // each one used in this branch is recorded here.
                        sAppend = sAppend + ",ISNULL(" + sIGST + ",0),ISNULL(" + sColSFSGST + ",0),ISNULL(" + sColSSGST + ",0),ISNULL(" + sIGSTVal + ",0),ISNULL(" + sCGSTVal + ",0),ISNULL(" + sSGSTVal + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(sIGST))
                    {
                        // CGST and SGST are fixed at zero in this branch, so GSTRate and ValidRate
                        // depend on IGST alone.
                        sQry += sExTpCase + " THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sIGST + ",0) as decimal(20,2)) END as IGST," + sExTpCase + " THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sIGSTVal + ",0) as decimal(20,2)) END as IGSTAmount,";
                        sQry += "CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,";
                        sQry += sExTpCase + " THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sIGST + ",0) as decimal(20,2)) END as GSTRate,";
                        sQry += sExTpCase + " THEN 1 ELSE (CASE WHEN (CAST(ISNULL(" + sIGST + ",0) as decimal(20,2)) IN " + sValidRates + ") THEN 1 ELSE 0 END) END as ValidRate,";

                        if (string.IsNullOrEmpty(sTaxableValue))
                        {
                            sQry += sExTpCase + " THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE " + sIGSTTaxable + " END as TaxableValue,";
                            sQry += sExTpCase + " THEN " + sAbsAmount + " ELSE (CASE WHEN (ISNULL(" + sIGST + ",0) = 0) THEN " + sAbsAmount + " ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTVal + ",0)) as decimal(20, 2))) + " + sIGSTTaxable + " ,0)) END) END as InvValue,";
                        }
                        else
                        {
                            sQry += sExTpCase + " THEN (CASE WHEN (ISNULL(" + sTaxableValueVal + ", 0) > 0) THEN CAST(ISNULL(" + sTaxableValueVal + ", 0) as decimal(20, 2)) ELSE " + sAbsAmount + " END) ELSE (CASE WHEN (ISNULL(" + sIGST + ",0) = 0) THEN " + sAbsAmount + " ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTVal + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTaxableValueVal + ", 0) as decimal(20, 2)) ,0)) END) END as InvValue,";
                        }
                        sAppend = sAppend + ",ISNULL(" + sIGST + ",0),ISNULL(" + sIGSTVal + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(sColSFSGST) && !string.IsNullOrEmpty(sColSSGST))
                    {
                        // Reached only when both CGST and SGST are mapped and IGST is not, so the
                        // IGST columns are fixed at zero.
                        sQry += "CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,";
                        sQry += sExTpCase + " THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sColSFSGST + ",0) as decimal(20,2)) END as CGST," + sExTpCase + " THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sCGSTVal + ",0) as decimal(20,2)) END as CGSTAmount,";
                        sQry += sExTpCase + " THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sColSSGST + ",0) as decimal(20,2)) END as SGST," + sExTpCase + " THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sSGSTVal + ",0) as decimal(20,2)) END as SGSTAmount,";
                        sQry += sExTpCase + " THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sColSFSGST + ",0) as decimal(20,2)) + CAST(ISNULL(" + sColSSGST + ",0) as decimal(20,2)) END as GSTRate,";
                        sQry += sExTpCase + " THEN 1 ELSE (CASE WHEN ((CAST(ISNULL(" + sColSFSGST + ", 0) as decimal(20, 2)) + CAST(ISNULL(" + sColSSGST + ", 0) as decimal(20, 2))) IN " + sValidRates + ") THEN 1 ELSE 0 END) END as ValidRate,";

                        if (string.IsNullOrEmpty(sTaxableValue))
                        {
                            sQry += sExTpCase + " THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE " + sCGSTSGSTTaxable + " END as TaxableValue,";
                            sQry += sExTpCase + " THEN " + sAbsAmount + " ELSE (CASE WHEN ((ISNULL(" + sColSFSGST + ",0) + ISNULL(" + sColSSGST + ",0)) = 0) THEN " + sAbsAmount + " ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTVal + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTVal + ",0)) as decimal(20, 2))) + " + sCGSTSGSTTaxable + " ,0)) END) END as InvValue,";
                        }
                        else
                        {
                            sQry += sExTpCase + " THEN (CASE WHEN (ISNULL(" + sTaxableValueVal + ", 0) > 0) THEN CAST(ISNULL(" + sTaxableValueVal + ", 0) as decimal(20, 2)) ELSE " + sAbsAmount + " END) ELSE (CASE WHEN ((ISNULL(" + sColSFSGST + ",0) + ISNULL(" + sColSSGST + ",0)) = 0) THEN " + sAbsAmount + " ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTVal + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTVal + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTaxableValueVal + ", 0) as decimal(20, 2)) ,0)) END) END as InvValue,";
                        }
                        sAppend = sAppend + ",ISNULL(" + sColSFSGST + ",0),ISNULL(" + sColSSGST + ",0),ISNULL(" + sCGSTVal + ",0),ISNULL(" + sSGSTVal + ",0)";
                    }
                    else
                    {
                        // With no usable tax mapping, every tax column and InvValue is zero and
                        // ValidRate is 0, so every such row is rate-invalid.
                        sQry += "CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,";
                        sQry += "CAST(ISNULL(0,0) as decimal(20,2)) GSTRate, 0 ValidRate,CAST(ISNULL(0,0) as decimal(20,2)) InvValue,";
                    }

                    // The cess rate is shown as stored, while the cess amount is still zeroed when
                    // ex_tp is null, 1 or 3.
                    if (!string.IsNullOrEmpty(sCess))
                    {
                        sQry += "CAST(ISNULL(" + sCess + ",0) as decimal(20,2)) CessRate," + sExTpCase + " THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sCessVal + ", 0) as decimal(20, 2)) END as Cess, ";
                        sAppend = sAppend + ",ISNULL(" + sCess + ",0),ISNULL(" + sCessVal + ",0)";
                    }
                    else
                    {
                        sQry += "CAST(ISNULL(0, 0) as decimal(20, 2)) CessRate,CAST(ISNULL(0, 0) as decimal(20, 2)) Cess,";
                    }

                    if (!string.IsNullOrEmpty(sTaxableValue))
                    {
                        // The mapped taxable value is used except for ex_tp null, 1 or 3, which
                        // take the absolute line amount.
                        sQry += sExTpCase + " THEN " + sAbsAmount + " ELSE CAST(ISNULL(" + sTaxableValueVal + ", 0) as decimal(20, 2)) END as TaxableValue,";
                        sAppend = sAppend + ",ISNULL(" + sTaxableValueVal + ",0)";
                    }
                    else if (string.IsNullOrEmpty(sColSFSGST) && string.IsNullOrEmpty(sColSSGST) && string.IsNullOrEmpty(sIGST) && string.IsNullOrEmpty(sTaxableValue))
                    {
                        // When no tax column is mapped at all, a zero TaxableValue keeps the
                        // column present in the result.
                        sQry += "CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue,";
                    }
                }
                else
                {
                    // Non-export rows use the stored values directly with no ex_tp zeroing, so
                    // ValidRate is computed from the rates on every row.
                    if (!string.IsNullOrEmpty(sColSFSGST) && !string.IsNullOrEmpty(sColSSGST) && !string.IsNullOrEmpty(sIGST))
                    {
                        sQry += "CAST(ISNULL(" + sIGST + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + sIGSTVal + ",0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + sColSFSGST + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sCGSTVal + ",0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + sColSSGST + ",0) as decimal(20,2)) SGST,CAST(ISNULL(" + sSGSTVal + ",0) as decimal(20,2)) SGSTAmount,";
                        sQry += "CASE WHEN (ISNULL(" + sIGST + ",0) > 0) THEN CAST(ISNULL(" + sIGST + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + sColSFSGST + ",0) as decimal(20,2)) + CAST(ISNULL(" + sColSSGST + ",0) as decimal(20,2))) END as GSTRate,";
                        sQry += "CASE WHEN (ISNULL(" + sIGST + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + sIGST + ",0) as decimal(20,2)) IN " + sValidRates + ") THEN 1 ELSE 0 END) ELSE (CASE WHEN((CAST(ISNULL(" + sColSFSGST + ", 0) as decimal(20, 2)) + CAST(ISNULL(" + sColSSGST + ", 0) as decimal(20, 2))) IN " + sValidRates + ") THEN 1 ELSE 0 END) END as ValidRate,";

                        if (string.IsNullOrEmpty(sTaxableValue))
                        {
                            // The IGST form of the worked-back taxable value is chosen when an
                            // IGST rate is positive, and the CGST plus SGST form otherwise.
                            sQry += "CASE WHEN (ISNULL(" + sIGST + ",0) > 0) THEN " + sIGSTTaxable + " ELSE " + sCGSTSGSTTaxable + " END as TaxableValue,";
                            sQry += "CASE WHEN ((ISNULL(" + sIGST + ",0) + ISNULL(" + sColSFSGST + ",0) + ISNULL(" + sColSSGST + ",0)) = 0) THEN " + sAbsAmount + " ELSE (CASE WHEN (ISNULL(" + sIGST + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTVal + ",0)) as decimal(20, 2))) + " + sIGSTTaxable + " ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTVal + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTVal + ",0)) as decimal(20, 2))) + " + sCGSTSGSTTaxable + " ,0) END) END as InvValue,";
                        }
                        else
                        {
                            // With a taxable-value mapping, the IGST side adds the mapped taxable
                            // value, while the CGST and SGST side still adds the worked-back
                            // value. An all-zero rate row uses the absolute line amount.
                            sQry += "CASE WHEN ((ISNULL(" + sIGST + ",0) + ISNULL(" + sColSFSGST + ",0) + ISNULL(" + sColSSGST + ",0)) = 0) THEN " + sAbsAmount + " ELSE (CASE WHEN (ISNULL(" + sIGST + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTVal + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTaxableValueVal + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTVal + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTVal + ",0)) as decimal(20, 2))) + " + sCGSTSGSTTaxable + " ,0) END) END as InvValue,";
                        }
                        sAppend = sAppend + ",ISNULL(" + sIGST + ",0),ISNULL(" + sColSFSGST + ",0),ISNULL(" + sColSSGST + ",0),ISNULL(" + sIGSTVal + ",0),ISNULL(" + sCGSTVal + ",0),ISNULL(" + sSGSTVal + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(sIGST))
                    {
                        sQry += "CAST(ISNULL(" + sIGST + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + sIGSTVal + ",0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,";
                        sQry += "CAST(ISNULL(" + sIGST + ",0) as decimal(20,2)) GSTRate,";
                        sQry += "CASE WHEN (CAST(ISNULL(" + sIGST + ",0) as decimal(20,2)) IN " + sValidRates + ") THEN 1 ELSE 0 END as ValidRate,";

                        if (string.IsNullOrEmpty(sTaxableValue))
                        {
                            // The IGST-only taxable value is always worked back, so a zero rate or
                            // amount gives 0.
                            sQry += sIGSTTaxable + " TaxableValue,";
                            sQry += "CASE WHEN (ISNULL(" + sIGST + ",0) = 0) THEN " + sAbsAmount + " ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTVal + ",0)) as decimal(20, 2))) + " + sIGSTTaxable + " ,0)) END as InvValue,";
                        }
                        else
                        {
                            // With a taxable mapping no TaxableValue is emitted here, because the
                            // mapped column is added after the cess columns.
                            sQry += "CASE WHEN (ISNULL(" + sIGST + ",0) = 0) THEN " + sAbsAmount + " ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTVal + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTaxableValueVal + ", 0) as decimal(20, 2)) ,0)) END as InvValue,";
                        }
                        sAppend = sAppend + ",ISNULL(" + sIGST + ",0),ISNULL(" + sIGSTVal + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(sColSFSGST) && !string.IsNullOrEmpty(sColSSGST))
                    {
                        sQry += "CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + sColSFSGST + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sCGSTVal + ",0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + sColSSGST + ",0) as decimal(20,2)) SGST,CAST(ISNULL(" + sSGSTVal + ",0) as decimal(20,2)) SGSTAmount,";
                        sQry += "CAST(ISNULL(" + sColSFSGST + ",0) as decimal(20,2)) + CAST(ISNULL(" + sColSSGST + ",0) as decimal(20,2)) GSTRate,";
                        sQry += "CASE WHEN ((CAST(ISNULL(" + sColSFSGST + ", 0) as decimal(20, 2)) + CAST(ISNULL(" + sColSSGST + ", 0) as decimal(20, 2))) IN " + sValidRates + ") THEN 1 ELSE 0 END as ValidRate,";

                        if (string.IsNullOrEmpty(sTaxableValue))
                        {
                            sQry += sCGSTSGSTTaxable + " TaxableValue,";
                            sQry += "CASE WHEN ((ISNULL(" + sColSFSGST + ",0) + ISNULL(" + sColSSGST + ",0)) = 0) THEN " + sAbsAmount + " ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTVal + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTVal + ",0)) as decimal(20, 2))) + " + sCGSTSGSTTaxable + " ,0)) END as InvValue,";
                        }
                        else
                        {
                            sQry += "CASE WHEN ((ISNULL(" + sColSFSGST + ",0) + ISNULL(" + sColSSGST + ",0)) = 0) THEN " + sAbsAmount + " ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTVal + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTVal + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTaxableValueVal + ", 0) as decimal(20, 2)) ,0)) END as InvValue,";
                        }
                        sAppend = sAppend + ",ISNULL(" + sColSFSGST + ",0),ISNULL(" + sColSSGST + ",0),ISNULL(" + sCGSTVal + ",0),ISNULL(" + sSGSTVal + ",0)";
                    }
                    else
                    {
                        // Reached when no IGST is mapped and CGST or SGST is missing. The constant
                        // zeros keep the column layout the same for the caller.
                        sQry += "CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,";
                        sQry += "CAST(ISNULL(0,0) as decimal(20,2)) GSTRate, 0 ValidRate, CAST(ISNULL(0,0) as decimal(20,2)) InvValue,";
                    }

                    if (!string.IsNullOrEmpty(sCess))
                    {
                        // Both the cess rate and the cess amount come straight from the mapped
                        // columns for non-export rows.
                        sQry += "CAST(ISNULL(" + sCess + ",0) as decimal(20,2)) CessRate,CAST(ISNULL(" + sCessVal + ", 0) as decimal(20, 2)) Cess,";
                        sAppend = sAppend + ",ISNULL(" + sCess + ",0),ISNULL(" + sCessVal + ",0)";
                    }
                    else
                    {
                        sQry += "CAST(ISNULL(0, 0) as decimal(20, 2)) CessRate,CAST(ISNULL(0, 0) as decimal(20, 2)) Cess,";
                    }

                    if (!string.IsNullOrEmpty(sTaxableValue))
                    {
                        // The mapped taxable value becomes the TaxableValue column, and its raw
                        // expression joins the GROUP BY.
                        sQry += "CAST(ISNULL(" + sTaxableValueVal + ", 0) as decimal(20, 2)) TaxableValue,";
                        sAppend = sAppend + ",ISNULL(" + sTaxableValueVal + ",0)";
                    }
                    else if (string.IsNullOrEmpty(sColSFSGST) && string.IsNullOrEmpty(sColSSGST) && string.IsNullOrEmpty(sIGST) && string.IsNullOrEmpty(sTaxableValue))
                    {
                        sQry += "CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ";
                    }
                }

                // PlaceofSupply is filled only when the header stores a positive state id, and an
                // empty TIN is passed as 0. IsIGST reads "Yes" only for 1, and null or any other
                // value reads "No".
                sQry += " CASE WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply, ISNULL(theader.PlaceofSupply, 0) iPlaceofSupply,CASE WHEN (ISNULL(theader.IsIGST,0) = 0) THEN 'No' WHEN (ISNULL(theader.IsIGST,0) = 1) THEN 'Yes' ELSE 'No' END as IsIGST ";
                // sColumns is appended straight after IsIGST with nothing before it, so it must
                // start with its own comma. The comma added after it, or the lone comma when it is
                // blank, separates it from Quantity.
                if (!string.IsNullOrEmpty(sColumns.Trim()))
                {
                    sQry += sColumns + ",";
                }
                else
                {
                    sQry += ",";
                }

                // B2C quantity is negated rather than made absolute, so a stored -5 becomes 5 and
                // a stored 5 becomes -5. The rate keeps its stored sign.
                if (sBType == "B2C")
                {
                    sQry += "ISNULL(CAST((tCore_Indta_" + iYearId + ".fQuantity * -1) as decimal(20, 2)),0) Quantity,";
                    sQry += "ISNULL(CAST((tCore_Indta_" + iYearId + ".mRate) as decimal(20, 2)),0) Rate,";
                }
                else
                {
                    sQry += "ISNULL(CAST(ABS(tCore_Indta_" + iYearId + ".fQuantity) as decimal(20, 2)),0) Quantity,";
                    sQry += "ISNULL(CAST(ABS(tCore_Indta_" + iYearId + ".mRate) as decimal(20, 2)),0) Rate,";
                }
                // NatureofDocument treats a null as 1 ("Outward Supply"), and values other than 1,
                // 2 and 3 give NULL. iStatus is 1 on every row.
                sQry += " ISNULL(vmCore_Product.HSNSAC, '') HSN,ISNULL(vmCore_Product.sName, '') ItemDescription,ISNULL(vmCore_Product.sCode, '') ProductCode,ISNULL(CAST(ABS(tCore_Indta_" + iYearId + ".mGross) as decimal(20, 2)),0) Gross," +
                    " CASE WHEN (ISNULL(cGST_Sections_" + iYearId + ".iNatureOfDocument, 1) = 1) THEN 'Outward Supply' WHEN (ISNULL(cGST_Sections_" + iYearId + ".iNatureOfDocument, 1) = 2) THEN 'None' WHEN (ISNULL(cGST_Sections_" + iYearId + ".iNatureOfDocument, 1) = 3) THEN 'Delivery Notes'  END as NatureofDocument,1 iStatus";

                sQry += " FROM tCore_Header_" + iYearId + "";
                sQry += " JOIN tCore_Data_" + iYearId + "  ON tCore_Data_" + iYearId + ".iHeaderId = tCore_Header_" + iYearId + ".iHeaderId";
                sQry += " LEFT JOIN cCore_Vouchers_" + iYearId + "  ON cCore_Vouchers_" + iYearId + ".iVoucherType = tCore_Header_" + iYearId + ".iVoucherType";
                // The voucher-specific tables take their name from the voucher type and then the
                // year, so type 768 in year 5 reads tCore_HeaderData768_5.
                sQry += " LEFT JOIN tCore_HeaderData" + iVoucherType + "_" + iYearId + " theader  ON theader.iHeaderId = tCore_Header_" + iYearId + ".iHeaderId";
                sQry += " LEFT JOIN tCore_Data" + iVoucherType + "_" + iYearId + " tbody  ON tbody.iBodyId = tCore_Data_" + iYearId + ".iBodyId";
                sQry += " LEFT JOIN vmCore_Account  ON vmCore_Account.iMasterId = tCore_Data_" + iYearId + ".iBookNo";
                sQry += " LEFT JOIN vmCore_Account vAcct  ON vAcct.iMasterId = tCore_Data_" + iYearId + ".iCode";
                sQry += " LEFT JOIN vmCore_State vState  ON vState.iMasterId = theader.PlaceofSupply  ";
                // These inner joins drop any voucher line that has no inventory row or matching
                // product, and any voucher type without a GST section row.
                sQry += " JOIN tCore_Indta_" + iYearId + "  ON tCore_Indta_" + iYearId + ".iBodyId = tCore_Data_" + iYearId + ".iBodyId";
                sQry += " LEFT JOIN tCore_IndtaBodyScreenData_" + iYearId + "  ON tCore_IndtaBodyScreenData_" + iYearId + ".iBodyId = tCore_Data_" + iYearId + ".iBodyId";
                sQry += " JOIN vmCore_Product  ON vmCore_Product.iMasterId = tCore_Indta_" + iYearId + ".iProduct";
                sQry += " JOIN cGST_Sections_" + iYearId + "  ON cGST_Sections_" + iYearId + ".iVoucherType = tCore_Header_" + iYearId + ".iVoucherType";
                sQry += " ";
                // Only lines with iAuthStatus 1 in unsuspended headers of the requested voucher
                // type are read.
                sQry += " WHERE tCore_Header_" + iYearId + ".iVoucherType = " + iVoucherType + " AND tCore_Data_" + iYearId + ".iAuthStatus = 1  AND tCore_Header_" + iYearId + ".bSuspended = 0";
                // Both filters are pasted in as SQL text after the fixed conditions, so each must
                // begin with its own AND or OR. A null sCondition adds nothing.
                sQry += " " + sCustFilterQry + "";
                sQry += sCondition ?? "";
                // The grouping holds every non-aggregated column, including amount, serial number,
                // quantity, rate and gross. The SUMs in the taxable-value expressions therefore
                // add up only rows that share all of these values.
                sQry += " GROUP BY cCore_Vouchers_" + iYearId + ".sName,tCore_Header_" + iYearId + ".iVoucherType,tCore_Header_" + iYearId + ".sVoucherNo,tCore_Header_" + iYearId + ".iDate,tCore_Data_" + iYearId + ".mAmount2,tCore_Data_" + iYearId + ".iSerialNo,";
                sQry += "vmCore_Account.iAccountType,vmCore_Product.ProductCategory,vmCore_Product.iProductType,vmCore_Product.iDefaultBaseUnitName,";
                sQry += "vmCore_Account.GSTIN,vmCore_Account.sName,vAcct.sName,vmCore_Account.sCode,vAcct.sCode,";
                sQry += "theader.PlaceofSupply,theader.IsIGST,vmCore_Product.HSNSAC,vmCore_Product.sName,vmCore_Product.sCode,tCore_Indta_" + iYearId + ".fQuantity,tCore_Indta_" + iYearId + ".mRate,tCore_Indta_" + iYearId + ".mGross, cGST_Sections_" + iYearId + ".iNatureOfDocument,vmCore_Account.TypeofTaxpayers,vState.TIN";
                // A leading comma is added when sAppend lacks one, so its columns continue the
                // fixed GROUP BY list.
                sQry += "" + (sAppend.Trim().StartsWith(",") ? sAppend : "," + sAppend) + "";

                if (!string.IsNullOrEmpty(sColumnsGroupBy))
                {
                    // sColumnsGroupBy gets the same comma handling and should list the raw columns
                    // used in sColumns.
                    sQry += "" + (sColumnsGroupBy.Trim().StartsWith(",") ? sColumnsGroupBy : "," + sColumnsGroupBy) + "";
                }

                // Sorting by voucher number keeps the rows of one invoice next to each other.
                sQry += " ORDER BY tCore_Header_" + iYearId + ".sVoucherNo";

                // A null DataSet signals a failed query, and strErrMsg then holds the reason,
                // which is copied to strError.
                DataSet dsSalesInvRate = objBLReg.GetData(sQry, ref strErrMsg, 0);
                if (dsSalesInvRate != null)
                    dtSalesInvoiceRate = dsSalesInvRate.Tables[0];
                else
                {
                    FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [DataImportExportW] GetSalesInvoiceRate - Query Error : " + strErrMsg);
                    strError = strErrMsg;
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a null mapping name, null sColumns or a failed query, is
                // logged and turned into a null result with strError set.
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [DataImportExportW] GetSalesInvoiceRate : " + ex.Message);
                strError = ex.Message;
                return null;
            }

            // On success the first table of the DataSet is returned, and it may hold no rows.
            return dtSalesInvoiceRate;
        }
    }
}
