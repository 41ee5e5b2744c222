/*
 * Builds and runs one SQL query that lists the authorised purchase voucher lines of one voucher
 * type on headers that are not suspended, and returns the rows as a DataTable. Each row carries
 * the line's tax rates and amounts, party, product, state and validity flags. The caller's field
 * mappings decide which year-suffixed table columns feed the IGST, CGST, SGST, cess and
 * taxable-value columns, and constant zero columns are selected for any rate that is not mapped.
 * The pieces built for the taxes and the state join are also collected for the GROUP BY, which the
 * SUM-based taxable value needs. If the query fails or an exception is raised inside the query
 * step, the message is logged, strError is set and null is returned.
 */
#region "Namespace"
using System;
using Common = Focus.Common;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DradeVel.DataStructs;
#endregion "Namespace"

namespace DradeVel.IXVEBEX
{
    public partial class DataImportExportW
    {
        /// <summary>
        /// sCustFilterQry, sCondition, sColumns and sColumnsGroupBy are pasted into the SQL text as
        /// given, so each must be a valid SQL fragment. A non-empty caller sColumns lands right
        /// after the IsIGST column with no comma between them, so it must begin with a comma.
        /// Returns the first result table, or null with strError set on failure.
        /// </summary>
        public DataTable GetPurchaseInvoicesData(int iCompId,int iVoucherType, string sBType, List<GSTFieldsMapping> lstVMD, string sSEDate, int iTag, string sCustFilterQry, string sCondition, int iSec, String sTbljoin, string sColumns, string sColumnsGroupBy,int iShippingDetails,int iShippingAddrSeparateMaster, ref string strError)
        {
            // Receives error text from the tag lookup and from the query call. It is what ends up
            // in strError when GetData returns null.
            string sExportDesc = string.Empty;
            DataTable dt = new DataTable();
            // The session value is read before the try block, so a missing HTTP context reaches
            // the caller as an exception rather than through strError. A missing session entry
            // converts to 0.
            int iCompanyYearId = Convert.ToInt32(System.Web.HttpContext.Current.Session["CompanyId"]);
            // The year id is appended to every per-year table name below; for example, year id 3
            // turns tCore_Header_{0} into tCore_Header_3.
            int iYearId = IxlaBex.GST.BL.BLGeneralW.GetYearId(iCompanyYearId);

            try
            {
                #region Query : GETVAT - GST
                // The SELECT is assembled piece by piece in qryBld. sCheck gathers the plain tax
                // expressions that must be repeated in GROUP BY, and sStateJoin gathers the extra
                // state joins.
                var qryBld = new StringBuilder();
                string sQry = string.Empty, sCheck = string.Empty, sStateJoin = string.Empty;
                string InpIGST = string.Empty, InpCGST = string.Empty, InpSGST = string.Empty, InpCess = string.Empty,InpTaxableValue=string.Empty,InpQuantityValue =string.Empty,InpAdvAddValue= string.Empty;
                string InpIGSTVal = string.Empty, InpCGSTVal = string.Empty, InpSGSTVal = string.Empty, InpCessVal = string.Empty,InpReversevalue= string.Empty;

                // Trims each mapping name so the exact string comparisons below still match
                // entries stored with surrounding spaces.
                lstVMD.ForEach(delegate (GSTFieldsMapping x)
                {
                    x.sFocusFieldName = x.sFocusFieldName.Trim();
                });
                var lstCGST = lstVMD.Where(x => x.sFocusFieldName == "CGST" || x.sFocusFieldName == "SGST").ToList();
                var lstIGST = lstVMD.Where(x => x.sFocusFieldName == "IGST").ToList();
                var lstCGSTInp = lstVMD.Where(x => x.sFocusFieldName == "CGSTInp" || x.sFocusFieldName == "SGSTInp").ToList();
                var lstIGSTInp = lstVMD.Where(x => x.sFocusFieldName == "IGSTInp").ToList();
                var lstCess = lstVMD.Where(x => x.sFocusFieldName == "CessInp").ToList();
                var lstTXB = lstVMD.Where(x => x.sFocusFieldName == "Taxable ValueInp").ToList();
                // Each tax column reference is built as table name + year id + "." + column, taken
                // from the first mapping with that name. A mapping with table T, column C and year
                // 3 gives T3.C. A mapping with an empty column leaves the string empty, which
                // later drops that tax from the query.
                if (lstCGSTInp.Count > 0)
                {
                    // CGSTInp and SGSTInp are checked separately because lstCGSTInp may hold only
                    // one of the two.
                    if (lstVMD.Any(x => x.sFocusFieldName == "CGSTInp") && !string.IsNullOrEmpty((lstVMD.Where(x => x.sFocusFieldName == "CGSTInp").ToList())[0].sColumn))
                        InpCGST = (lstVMD.Where(x => x.sFocusFieldName == "CGSTInp").ToList())[0].sTableName + iYearId + "." + (lstVMD.Where(x => x.sFocusFieldName == "CGSTInp").ToList())[0].sColumn;
                    if (lstVMD.Any(x => x.sFocusFieldName == "SGSTInp") && !string.IsNullOrEmpty((lstVMD.Where(x => x.sFocusFieldName == "SGSTInp").ToList())[0].sColumn))
                        InpSGST = (lstVMD.Where(x => x.sFocusFieldName == "SGSTInp").ToList())[0].sTableName + iYearId + "." + (lstVMD.Where(x => x.sFocusFieldName == "SGSTInp").ToList())[0].sColumn;
                }
                if (lstIGSTInp.Count > 0)
                {
                    if (!string.IsNullOrEmpty((lstVMD.Where(x => x.sFocusFieldName == "IGSTInp").ToList())[0].sColumn))
                        InpIGST = (lstVMD.Where(x => x.sFocusFieldName == "IGSTInp").ToList())[0].sTableName + iYearId + "." + (lstVMD.Where(x => x.sFocusFieldName == "IGSTInp").ToList())[0].sColumn;
                }
                if (lstCess.Count > 0)
                {
                    if (!string.IsNullOrEmpty((lstVMD.Where(x => x.sFocusFieldName == "CessInp").ToList())[0].sColumn))
                        InpCess = (lstVMD.Where(x => x.sFocusFieldName == "CessInp").ToList())[0].sTableName + iYearId + "." + (lstVMD.Where(x => x.sFocusFieldName == "CessInp").ToList())[0].sColumn;
                }
                // The taxable-value mapping is only ever used through its Val form, obtained by
                // replacing Input in the reference, and through its empty check.
                if (lstTXB.Count > 0)
                {
                    if (!string.IsNullOrEmpty((lstVMD.Where(x => x.sFocusFieldName == "Taxable ValueInp").ToList())[0].sColumn))
                        InpTaxableValue = (lstVMD.Where(x => x.sFocusFieldName == "Taxable ValueInp").ToList())[0].sTableName + iYearId + "." + (lstVMD.Where(x => x.sFocusFieldName == "Taxable ValueInp").ToList())[0].sColumn;
                }

                // The first columns identify the voucher: voucher type name, type id and voucher
                // number, which is also the sort key at the end.
                qryBld.AppendFormat("SELECT DISTINCT cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo PurchaseID,", iYearId);
                // Dates are stored as integers; dbo.fGST_IntToDate converts them and style 105
                // formats them as dd-mm-yyyy. ValidCustomerType is 1 only for the three listed
                // account types.
                qryBld.AppendFormat(" (CONVERT(VARCHAR(10), dbo.fGST_IntToDate(tCore_Header_{0}.iDate), 105)) InvDate,CASE WHEN vmCore_Account.iAccountType IN (5,6,7) then 1 else 0 END as ValidCustomerType,", iYearId);
                // Maps ProductCategory codes to labels. NULL and 0 both map to Normal, and any
                // code not listed maps to an empty string.
                qryBld.AppendFormat(" CASE WHEN (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0)) THEN 'Normal' WHEN (vmCore_Product.ProductCategory = 1) THEN 'Capital Goods' WHEN (vmCore_Product.ProductCategory = 2) THEN 'Exempted' WHEN(vmCore_Product.ProductCategory = 3) THEN 'Non-GST' WHEN(vmCore_Product.ProductCategory = 4) THEN 'Reverse Charge' WHEN (vmCore_Product.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,");
                qryBld.AppendFormat(" ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) UnitQuantityCode,ISNULL(vmCore_Account.TypeofTaxpayers, 0) TypeofTaxpayers,1 ValidProduct,(CONVERT(VARCHAR(10), dbo.fGST_IntToDate(theader.PO_Date), 105)) PODate,ISNULL(theader.PO_No,'') PONo,");
                // When the company uses HSN codes to tell item types apart, an HSNSAC starting
                // with 99 (CHARINDEX returns 1) marks a service. Otherwise the product's
                // iProductType decides, with 1 meaning service.
                if (objBLGen.IsItemtypeHSNcodeEnabled(iCompId))
                {
                    qryBld.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(vmCore_Product.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                }
                else
                {
                    qryBld.AppendFormat(" CASE WHEN (vmCore_Product.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                }
                // Only B2B and IMP add the GSTIN and ValidGSTIN columns, so for any other sBType
                // these columns are absent from the result. The two branches also set
                // ValidTypeofTaxpayers differently: B2B fixes it at 1, while IMP makes it depend
                // on the data.
                if (sBType == "B2B")
                {
                    qryBld.AppendFormat("ISNULL(vmCore_Account.GSTIN,'') GSTIN, CASE WHEN (ISNULL(vmCore_Account.GSTIN, '') <> '') THEN 1 ELSE 0 END as ValidGSTIN,1 ValidTypeofTaxpayers, ");
                }
                else if (sBType == "IMP")
                {
                    // For IMP the GSTIN rule flips by taxpayer type. For the two listed
                    // TypeofTaxpayers codes a GSTIN must be present to be valid; for every other
                    // type it must be empty.
                    qryBld.AppendFormat("ISNULL(vmCore_Account.GSTIN,'') GSTIN, CASE WHEN (ISNULL(vmCore_Account.TypeofTaxpayers, 0) = 8 OR ISNULL(vmCore_Account.TypeofTaxpayers, 0) = 14) THEN (CASE WHEN (ISNULL(vmCore_Account.GSTIN, '') <> '') THEN 1 ELSE 0 END) ELSE (CASE WHEN (ISNULL(vmCore_Account.GSTIN, '') <> '') THEN 0 ELSE 1 END) END as ValidGSTIN, ");
                    qryBld.AppendFormat("CASE WHEN (ISNULL(vmCore_Account.TypeofTaxpayers, 0) = 8 OR ISNULL(vmCore_Account.TypeofTaxpayers, 0) = 14) THEN (CASE WHEN (ISNULL(vmCore_Account.GSTIN, '') <> '') THEN 1 ELSE 0 END) ELSE 1 END as ValidTypeofTaxpayers,");
                }
                qryBld.AppendFormat(" vmCore_Account.sName CustomerVendor,vAcct.sName SalesPurAccount,vmCore_Account.sCode CustomerVendorCode,vAcct.sCode SalesPurAccountCode,");
                // ABS and the decimal(20,2) cast give a non-negative amount rounded to two places;
                // for example, -1180.456 becomes 1180.46.
                qryBld.AppendFormat(" ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)),0) InvValue,", iYearId);
                // A line counts as valid if its amount is non-zero or its serial number is
                // positive, so a zero-amount line with a serial number still passes.
                qryBld.AppendFormat(" CASE WHEN ((ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0) > 0) OR (tCore_Data_{0}.iSerialNo > 0)) THEN 1 ELSE 0 END as ValidInvValue,", iYearId);
                qryBld.AppendFormat(" CASE WHEN (vmCore_Product.ProductCategory = 4) THEN 'Y' ELSE 'N' END as ReverseCharge,");
                qryBld.AppendFormat("" + sCheck + "");
                // Four cases follow, chosen by which rates are mapped: all three, IGST only, CGST
                // with SGST, or none of these. Each case emits the rate and amount columns,
                // GSTRate, ValidRate and InvValue. When no taxable-value column is mapped, the
                // first three cases also emit a TaxableValue derived from rate and tax amount.
                if (!string.IsNullOrEmpty(InpCGST) && !string.IsNullOrEmpty(InpSGST) && !string.IsNullOrEmpty(InpIGST))
                {
                    // The rate columns are the mapped references. The matching amounts use the
                    // same reference with Input replaced by Val; for example, T3.IInput gives
                    // T3.IVal.
                    qryBld.AppendFormat("CAST(ISNULL(" + InpIGST + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + InpIGST.Replace("Input", "Val") + ",0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + InpCGST + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + InpCGST.Replace("Input", "Val") + ",0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + InpSGST + ",0) as decimal(20,2)) SGST,CAST(ISNULL(" + InpSGST.Replace("Input", "Val") + ",0) as decimal(20,2)) SGSTAmount,");
                    // GSTRate takes IGST when it is positive and otherwise CGST plus SGST; for
                    // example, 9 + 9 gives 18.
                    qryBld.AppendFormat("CASE WHEN (ISNULL(" + InpIGST + ",0) > 0) THEN CAST(ISNULL(" + InpIGST + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + InpCGST + ",0) as decimal(20,2)) + CAST(ISNULL(" + InpSGST + ",0) as decimal(20,2))) END as GSTRate,");
                    // ValidRate is 1 only when that rate is exactly one of the listed values, so
                    // 18.00 passes and 17.50 does not.
                    qryBld.AppendFormat("CASE WHEN (ISNULL(" + InpIGST + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + InpIGST + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN((CAST(ISNULL(" + InpCGST + ", 0) as decimal(20, 2)) + CAST(ISNULL(" + InpSGST + ", 0) as decimal(20, 2))) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");
                    if (string.IsNullOrEmpty(InpTaxableValue))
                    {
                        // Without a mapped taxable value, it is back-calculated over the group as
                        // 100 / rate * tax amount; rate 18 and tax 180 give 100 / 18 * 180 = 1000.
                        // NULLIF turns a zero sum into NULL so the division cannot fail, and
                        // ISNULL then yields 0.
                        qryBld.AppendFormat("CASE WHEN (ISNULL(" + InpIGST + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + InpIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + InpIGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + InpCGST + ") as decimal(20, 2)) + cast(SUM(" + InpSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + InpCGST.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + InpSGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,");
                        // InvValue is the tax amount plus the back-calculated taxable value, for
                        // example 180 + 1000 = 1180. When all three rates are zero, it uses the
                        // absolute line amount instead.
                        qryBld.AppendFormat("CASE WHEN ((ISNULL(" + InpIGST + ",0) + ISNULL(" + InpCGST + ",0) + ISNULL(" + InpSGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE(CASE WHEN (ISNULL(" + InpIGST + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + InpIGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + InpIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + InpIGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + InpCGST.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + InpSGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + InpCGST + ") as decimal(20, 2)) + cast(SUM(" + InpSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + InpCGST.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + InpSGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                    }
                    else
                    {
                        // With a mapped taxable value, the IGST case adds that value to the IGST
                        // amount, while the CGST/SGST case still adds the back-calculated value.
                        qryBld.AppendFormat("CASE WHEN ((ISNULL(" + InpIGST + ",0) + ISNULL(" + InpCGST + ",0) + ISNULL(" + InpSGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + InpIGST + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + InpIGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + InpTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + InpCGST.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + InpSGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + InpCGST + ") as decimal(20, 2)) + cast(SUM(" + InpSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + InpCGST.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + InpSGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                    }
                    // These bare rate and amount expressions are selected outside SUM, so they are
                    // collected for the GROUP BY.
                    sCheck = sCheck + ",ISNULL(" + InpIGST + ",0),ISNULL(" + InpCGST + ",0),ISNULL(" + InpSGST + ",0),ISNULL(" + InpIGST.Replace("Input", "Val") + ",0),ISNULL(" + InpCGST.Replace("Input", "Val") + ",0),ISNULL(" + InpSGST.Replace("Input", "Val") + ",0)";
                }
                else if (!string.IsNullOrEmpty(InpIGST))
                {
                    // In the IGST-only case, the CGST and SGST columns are constant zero so the
                    // result keeps the same column set as the other cases.
                    qryBld.AppendFormat("CAST(ISNULL(" + InpIGST + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + InpIGST.Replace("Input", "Val") + ",0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                    qryBld.AppendFormat("CAST(ISNULL(" + InpIGST + ",0) as decimal(20,2)) GSTRate,");
                    qryBld.AppendFormat("CASE WHEN (CAST(ISNULL(" + InpIGST + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                    if (string.IsNullOrEmpty(InpTaxableValue))
                    {
                        // Same back-calculation with IGST alone; rate 12 and tax 60 give 100 / 12
                        // * 60 = 500.
                        qryBld.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + InpIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + InpIGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,");
                        // When the IGST rate is 0 the line amount is used; otherwise InvValue is
                        // the IGST amount plus the derived taxable value, for example 60 + 500 =
                        // 560.
                        qryBld.AppendFormat("CASE WHEN (ISNULL(" + InpIGST + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + InpIGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + InpIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + InpIGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYearId);
                    }
                    else
                    {
                        qryBld.AppendFormat("CASE WHEN (ISNULL(" + InpIGST + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + InpIGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + InpTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                    }
                    // Only the IGST rate and amount need grouping in this case.
                    sCheck = sCheck + ",ISNULL(" + InpIGST + ",0),ISNULL(" + InpIGST.Replace("Input", "Val") + ",0)";
                }
                else if (!string.IsNullOrEmpty(InpCGST) && !string.IsNullOrEmpty(InpSGST))
                {
                    // In the CGST/SGST case, the IGST columns are zero and the rate is the sum of
                    // the two halves.
                    qryBld.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + InpCGST + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + InpCGST.Replace("Input", "Val") + ",0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + InpSGST + ",0) as decimal(20,2)) SGST,CAST(ISNULL(" + InpSGST.Replace("Input", "Val") + ",0) as decimal(20,2)) SGSTAmount,");
                    qryBld.AppendFormat("CAST(ISNULL(" + InpCGST + ",0) as decimal(20,2)) + CAST(ISNULL(" + InpSGST + ",0) as decimal(20,2)) GSTRate,");
                    qryBld.AppendFormat("CASE WHEN ((CAST(ISNULL(" + InpCGST + ", 0) as decimal(20, 2)) + CAST(ISNULL(" + InpSGST + ", 0) as decimal(20, 2))) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                    if (string.IsNullOrEmpty(InpTaxableValue))
                    {
                        // The back-calculation uses the summed rates and amounts; rates 2.5 + 2.5
                        // and amounts 25 + 25 give 100 / 5 * 50 = 1000.
                        qryBld.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + InpCGST + ") as decimal(20, 2)) + cast(SUM(" + InpSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + InpCGST.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + InpSGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,");
                        qryBld.AppendFormat("CASE WHEN ((ISNULL(" + InpCGST + ",0) + ISNULL(" + InpSGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + InpCGST.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + InpSGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + InpCGST + ") as decimal(20, 2)) + cast(SUM(" + InpSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + InpCGST.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + InpSGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iYearId);
                    }
                    else
                    {
                        qryBld.AppendFormat("CASE WHEN ((ISNULL(" + InpCGST + ",0) + ISNULL(" + InpSGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + InpCGST.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + InpSGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + InpTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                    }
                    // All four CGST/SGST rate and amount expressions are added to the grouping.
                    sCheck = sCheck + ",ISNULL(" + InpCGST + ",0),ISNULL(" + InpSGST + ",0),ISNULL(" + InpCGST.Replace("Input", "Val") + ",0),ISNULL(" + InpSGST.Replace("Input", "Val") + ",0)";
                }
                else
                {
                    // With no usable rate mapping, every tax column, GSTRate and InvValue is 0 and
                    // ValidRate is 0, so such lines are flagged as not valid.
                    qryBld.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                    qryBld.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) GSTRate, 0 ValidRate,CAST(ISNULL(0,0) as decimal(20,2)) InvValue,");
                }


                // Cess adds its rate and its amount (Input replaced by Val) when mapped, and the
                // pair is also listed for GROUP BY; otherwise both columns are 0.
                if (!string.IsNullOrEmpty(InpCess))
                {
                    qryBld.AppendFormat("CAST(ISNULL(" + InpCess + ",0) as decimal(20,2)) CessRate,CAST(ISNULL(" + InpCess.Replace("Input", "Val") + ", 0) as decimal(20, 2)) Cess,");
                    sCheck = sCheck + ",ISNULL(" + InpCess + ",0),ISNULL(" + InpCess.Replace("Input", "Val") + ",0)";
                }
                else
                    qryBld.AppendFormat("CAST(ISNULL(0, 0) as decimal(20, 2)) CessRate,CAST(ISNULL(0, 0) as decimal(20, 2)) Cess,");
                // A mapped taxable value is read directly from its Val column. The four branches
                // above emit TaxableValue only when no taxable value is mapped, so this is the
                // single TaxableValue column in that case.
                if (!string.IsNullOrEmpty(InpTaxableValue))
                {
                    qryBld.AppendFormat("CAST(ISNULL(" + InpTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,");
                    sCheck = sCheck + ",ISNULL(" + InpTaxableValue.Replace("Input", "Val") + ",0)";
                }
                else if (string.IsNullOrEmpty(InpCGST) && string.IsNullOrEmpty(InpSGST) && string.IsNullOrEmpty(InpIGST) && string.IsNullOrEmpty(InpTaxableValue))
                {
                    // With no rate or taxable value mapped, the taxable value is 0; the trailing
                    // comma keeps the select list going.
                    qryBld.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ");
                }

                // Place of supply is resolved through dbo.fGST_GetPOS only when the header holds a
                // state id above 0, with an empty TIN treated as 0. This piece ends without a
                // comma because the state columns added to sColumns below begin with one.
                qryBld.AppendFormat(" CASE WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply, ISNULL(theader.PlaceofSupply, 0) iPlaceofSupply,CASE WHEN (ISNULL(theader.IsIGST,0) = 0) THEN 'No' WHEN (ISNULL(theader.IsIGST,0) = 1) THEN 'Yes' ELSE 'No' END as IsIGST ");

                // The State and iState columns come from one of three sources. Mode 1 with a
                // master id of 0 or more uses a shipping address master found through the line
                // tags. Mode 2 uses the header's StateName. Every other case uses the party
                // account's GSTStateName, including mode 1 when the tag lookup yields no table
                // name.
                if(iShippingDetails==1 && iShippingAddrSeparateMaster> -1)
            {
                string sColShipAddrNm = String.Empty;
                bool bShippingAddrsExists = false;
                // Only the first returned tag's TableName is used. A null or empty list, or a
                // blank name, falls back to the account state.
                List<TagDetails> lstShippingAddrs = objBLPref.GetTagsData(iCompId, iShippingAddrSeparateMaster, ref sExportDesc);
                if (lstShippingAddrs != null)
                {
                    if (lstShippingAddrs.Count() > 0)
                    {
                        sColShipAddrNm = lstShippingAddrs[0].TableName;
                        if (!String.IsNullOrEmpty(sColShipAddrNm))
                            bShippingAddrsExists = true;
                    }
                }
                if (bShippingAddrsExists)
                {
                    sStateJoin += " LEFT JOIN tCore_Data_Tags_" + iYearId + " tagShpAddr ON (tagShpAddr.iBodyId = tbody.iBodyId)";
                    // The view name is "v" plus the tag table name, joined on the tag column iTag
                    // followed by the master id; master 7, for example, joins on tagShpAddr.iTag7.
                    sStateJoin += " LEFT JOIN v" + sColShipAddrNm + " shpAddr  ON shpAddr.iMasterId = tagShpAddr.iTag" + iShippingAddrSeparateMaster.ToString() ;
                    sStateJoin += " LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = shpAddr.StateName";
                    // Each branch adds the same two column aliases and the matching GROUP BY
                    // columns, so the select list and the grouping stay in step whichever source
                    // is picked. sColumns and sColumnsGroupBy are by-value strings, so the
                    // caller's copies are unchanged.
                    sColumns += " ,CASE WHEN (ISNULL(shpAddr.StateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS State, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as iState ";
                    sColumnsGroupBy += " ,shpAddr.StateName,vAcctState.TIN";
                }
                else
                {
                    sStateJoin += " LEFT JOIN vmCore_State vAcctState  ON vAcctState.iMasterId = vmCore_Account.GSTStateName";
                    sColumns += " ,CASE WHEN (ISNULL(vmCore_Account.GSTStateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS State, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as iState ";
                    sColumnsGroupBy += " ,vmCore_Account.GSTStateName,vAcctState.TIN";
                }
            }
            else if (iShippingDetails == 2)
            {
                // Mode 2 takes the state from the voucher header's StateName.
                sStateJoin += " LEFT JOIN vmCore_State vAcctState  ON vAcctState.iMasterId = theader.StateName";
                sColumns += " ,CASE WHEN (ISNULL(theader.StateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS State, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as iState ";
                sColumnsGroupBy += " ,theader.StateName,vAcctState.TIN";
            }
            else
            {
                sStateJoin += " LEFT JOIN vmCore_State vAcctState  ON vAcctState.iMasterId = vmCore_Account.GSTStateName";
                sColumns += " ,CASE WHEN (ISNULL(vmCore_Account.GSTStateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS State, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as iState ";
                sColumnsGroupBy += " ,vmCore_Account.GSTStateName,vAcctState.TIN";
            }
            qryBld.AppendFormat(" ");
                // The caller's columns and the state columns are placed after place of supply,
                // followed by a comma for the product columns.
                if (!string.IsNullOrEmpty(sColumns.Trim()))
                    qryBld.AppendFormat(sColumns + ",");
                else
                    qryBld.AppendFormat(",");
                // Quantity, rate and gross are made non-negative and rounded to two places.
                qryBld.AppendFormat(" ISNULL(vmCore_Product.HSNSAC, '') HSN,ISNULL(vmCore_Product.sName, '') ItemDescription,ISNULL(vmCore_Product.sCode, '') ProductCode,ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantity) as decimal(20, 2)),0) Quantity,ISNULL(CAST(ABS(tCore_Indta_{0}.mRate) as decimal(20, 2)),0) Rate,ISNULL(CAST(ABS(tCore_Indta_{0}.mGross) as decimal(20, 2)),0) Gross,", iYearId);
                // TypeofPurchase codes 0 to 4 map to their own labels, and any other value maps to
                // CC Exempt Supply; NULL counts as 0.
                qryBld.AppendFormat("CASE WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' ELSE 'CC Exempt Supply' END as TypeofPurchase, ");
                // NatureofDocument treats NULL as 1, and iStatus is fixed at 1. No comma follows
                // because the FROM clause comes next.
                qryBld.AppendFormat(" CASE WHEN (ISNULL(cGST_Sections_{0}.iNatureOfDocument, 1) = 1) THEN 'Outward Supply' WHEN (ISNULL(cGST_Sections_{0}.iNatureOfDocument, 1) = 2) THEN 'None' ELSE ''  END as NatureofDocument,1 iStatus", iYearId);
                qryBld.AppendFormat(" ");
                // The inner joins to the data, voucher and line detail rows mean a header without
                // them yields no rows. The other joins are left joins, so a missing master gives
                // NULL columns.
                qryBld.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                qryBld.AppendFormat(" JOIN tCore_Data_{0}  ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                qryBld.AppendFormat(" JOIN cCore_Vouchers_{0}  ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);
                // The header and body screen tables are named by voucher type and year; type 5 in
                // year 3 gives tCore_HeaderData5_3 and tCore_Data5_3.
                qryBld.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader  ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVoucherType, iYearId);
                qryBld.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody  ON tbody.iBodyId = tCore_Data_{1}.iBodyId", iVoucherType, iYearId);
                qryBld.AppendFormat(" LEFT JOIN vmCore_Account  ON vmCore_Account.iMasterId = tCore_Data_{0}.iBookNo", iYearId);
                qryBld.AppendFormat(" LEFT JOIN vmCore_Account vAcct  ON vAcct.iMasterId = tCore_Data_{0}.iCode", iYearId);
                // vState resolves the header's place of supply, while vAcctState from sStateJoin
                // resolves the separate State column.
                qryBld.AppendFormat(" LEFT JOIN vmCore_State vState  ON vState.iMasterId = theader.PlaceofSupply ");
                // Placed after theader, tbody and vmCore_Account are joined, since the state joins
                // refer to them.
                qryBld.AppendFormat(" {0} ", sStateJoin);
                qryBld.AppendFormat(" JOIN tCore_Indta_{0}  ON tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                qryBld.AppendFormat(" LEFT JOIN tCore_IndtaBodyScreenData_{0}  ON tCore_IndtaBodyScreenData_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                qryBld.AppendFormat(" LEFT JOIN vmCore_Product  ON vmCore_Product.iMasterId = tCore_Indta_{0}.iProduct", iYearId);
                qryBld.AppendFormat(" LEFT JOIN cGST_Sections_{0}  ON cGST_Sections_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);
                qryBld.AppendFormat(" ");
                // Only lines of the requested voucher type with iAuthStatus 1 on headers that are
                // not suspended are included.
                qryBld.AppendFormat(" WHERE tCore_Header_{0}.iVoucherType = {1}", iYearId, iVoucherType);
                qryBld.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1  AND tCore_Header_{0}.bSuspended = 0", iYearId);
                // The caller's filter and condition are appended as raw SQL, so each must bring
                // its own AND. sCondition gets no leading space, so it must start with one.
                qryBld.AppendFormat(" " + sCustFilterQry + "");
                qryBld.AppendFormat("" + sCondition + "");
                // GROUP BY repeats every plain column of the select so that the SUM calls in
                // TaxableValue and InvValue are allowed. Any new plain column added to the select
                // must be added here too.
                qryBld.AppendFormat(" GROUP BY cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate,tCore_Data_{0}.mAmount2,tCore_Data_{0}.iSerialNo,", iYearId);
                qryBld.AppendFormat("vmCore_Account.iAccountType,vmCore_Product.ProductCategory,vmCore_Product.iProductType,vmCore_Product.iDefaultBaseUnitName,");
                qryBld.AppendFormat("vmCore_Account.GSTIN,vmCore_Account.sName,vAcct.sName,vmCore_Account.sCode,vAcct.sCode,tbody.TypeofPurchase,");
                qryBld.AppendFormat("theader.PlaceofSupply,theader.PO_Date,theader.PO_No,theader.IsIGST,vmCore_Product.HSNSAC,vmCore_Product.sName,vmCore_Product.sCode,tCore_Indta_{0}.fQuantity,tCore_Indta_{0}.mRate,tCore_Indta_{0}.mGross, cGST_Sections_{0}.iNatureOfDocument,vmCore_Account.TypeofTaxpayers,vState.TIN", iYearId);
                // A comma is put in front of sCheck or sColumnsGroupBy only when they do not
                // already start with one.
                if (!string.IsNullOrEmpty(sCheck.Trim()))
                    qryBld.AppendFormat("" + (sCheck.Trim().StartsWith(",") ? sCheck : "," + sCheck) + "");
                if (!string.IsNullOrEmpty(sColumnsGroupBy))
                    qryBld.AppendFormat("" + (sColumnsGroupBy.Trim().StartsWith(",") ? sColumnsGroupBy : "," + sColumnsGroupBy) + "");
                // Rows come back ordered by voucher number.
                qryBld.AppendFormat(" ORDER BY tCore_Header_{0}.sVoucherNo", iYearId);

                sQry = Convert.ToString(qryBld);
                DataSet ds = new DataSet();
                // GetData returns null on failure, with the reason in sExportDesc; a non-null
                // result supplies its first table.
                ds = objBLReg.GetData(sQry, ref sExportDesc, 0);
                if (ds != null)
                {
                    dt = ds.Tables[0];
                }
                else
                {
                    // The failure is written to a log file with the current time and passed back
                    // through strError. The method then returns null, not an empty table.
                    Common.DataStructs.FConvert.LogFile("Almeno8GSTWBL.log", Convert.ToString(System.DateTime.Now) + " [DataImportExportW] GetPurchaseInvoicesData - Query Error : " + sExportDesc);

                    strError = sExportDesc;
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Any exception while building or running the query is logged the same way and
                // reported through strError.
                Common.DataStructs.FConvert.LogFile("Almeno8GSTWBL.log", Convert.ToString(System.DateTime.Now) + " [DataImportExportW] GetPurchaseInvoicesData - Query Error : " + ex.Message.ToString());

                strError = ex.Message;
                return null;
            }

            #endregion Query : GETVAT - GST

            // On success strError is left as the caller passed it.
            return dt;

        }
    }
}
