/*
 * Builds one SQL SELECT over a financial year's voucher tables and runs it to return sales invoice
 * lines with GST rates, tax amounts, taxable and invoice values, validity flags, place of supply,
 * quantities and product details for a B2B or B2C outward-supply listing. The caller's GST field
 * mappings are first resolved into year-qualified rate columns. Those columns then choose one of
 * four tax layouts for the select list and feed a running GROUP BY list. Optional shipping-master,
 * sub-ledger, unit-of-measure and caller-supplied column and filter fragments are spliced into the
 * same StringBuilder in select, from, where, group by order. The finished text goes to
 * objBLReg.GetData, and the first result table is returned, or null with strError set on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;

namespace DradeVel.BL
{
    public partial class BLGSTR4
    {
        #region Outward Supplies

        /// <summary>
        /// Query to Get GSTR4 Sales Data for Outward Supplies [B2B, B2C]
        /// </summary>
        /// <param name="iCompId">,Company Id</param>
        /// <param name="bSubLedger">,Sub Ledger Yes/No</param>
        /// <param name="iVoucherType">,Sales Invoice  VoucherType</param>
        /// <param name="sBType">,B2B or B2C</param>
        /// <param name="lstVMD">,GST Mapping Fields List </param>
        /// <param name="sSEDate">,Start & End Date</param>
        /// <param name="iTag">,Reports Date Tag Id</param>
        /// <param name="CurSelId">,Vch As On Date</param>
        /// <param name="sCustFilterQry">,Customer Filter Query</param>
        /// <param name="sCondition">,Voucher Filters </param>
        /// <param name="iSec">,B2B , B2C </param>
        /// <param name="sTbljoin">,Tags Query</param>
        /// <param name="sColumns">,Differnt Columns list</param>
        /// <param name="sColumnsGroupBy">,Differnt Columns list to Group By </param>
        /// <param name="bReportUOM">,Report UOM</param>
        /// <param name="iShipAddIsASeperateMaster">,Shipping Address IsASeperateMaster</param>
        /// <param name="strError">,Error Message</param>
        /// <returns></returns>
        public DataTable GetGSTR4SalesInvoicesforOutwardSupplies(int iCompId, bool bSubLedger, int iVoucherType, string sBType, List<GSTFieldsMapping> lstVMD, string sSEDate, int iTag, int CurSelId, string sCustFilterQry, string sCondition, int iSec, string sTbljoin, string sColumns, string sColumnsGroupBy,
           bool bReportUOM, int iShipAddIsASeperateMaster, ref string strError)
        {
            // sError is shared by reference with both GetMasterTableName and GetData, so a message
            // from the shipping lookup can still be in it when GetData is called.
            string sError = string.Empty;
            string Query = string.Empty;
            // Stays an empty table, not null, when the query runs but the returned DataSet has no
            // tables.
            DataTable dtGSTR4SOS = new DataTable();
            try
            {
                // Each column variable stays empty when its parameter is not mapped; later
                // branches test these empties to decide which tax layout and which TaxableValue
                // form to emit.
                string sIGSTColumn = string.Empty, sCGSTColumn = string.Empty, sSGSTColumn = string.Empty;
                string sTaxablevalueColumn = string.Empty, sRoundOffColumn = string.Empty, sGroupByColumns = string.Empty;
                string sCSRColumn = string.Empty, shippingaccountscolumn = string.Empty;

                // Any value above zero is used as a tag number; the shipping join and columns are
                // used only when the table name lookup also returns a non-empty name.
                if (iShipAddIsASeperateMaster > 0)
                {
                    shippingaccountscolumn = objBLGen.GetMasterTableName(iCompId, iShipAddIsASeperateMaster, ref sError);
                }

                // Trims parameter names in place on the caller's mapping objects, so the
                // exact-match filters below still find names stored with padding.
                lstVMD.ForEach(x => x.sParameterName = x.sParameterName.Trim());
                //Central and State/UT Tax Rate
                List<GSTFieldsMapping> lstCRcols = lstVMD.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt").ToList();
                //Integrated Tax Rate
                List<GSTFieldsMapping> lstIRcols = lstVMD.Where(x => x.sParameterName == "irt").ToList();
                //Cess Advol Rate
                List<GSTFieldsMapping> lstCSRcols = lstVMD.Where(x => x.sParameterName == "csrt").ToList();
                //Taxable Value Amount
                List<GSTFieldsMapping> lstTAXVALcols = lstVMD.Where(x => x.sParameterName == "txval").ToList();
                //Round Off
                List<GSTFieldsMapping> lstRoundOffcols = lstVMD.Where(x => x.sParameterName == "roundoff").ToList();

                // Each mapped column becomes "sTableName + iYearId + . + sColumn". For example,
                // table "tCore_IndtaBodyScreenData_", year 5 and column "IGSTInput" give
                // "tCore_IndtaBodyScreenData_5.IGSTInput". If a parameter is mapped more than
                // once, only its first mapping is used.
                if (lstCRcols.Count > 0)
                {
                    // crt and srt share one list, so each is checked for presence separately; one
                    // of the pair may be set while the other stays empty.
                    if (lstCRcols.Any(x => x.sParameterName == "crt") && !string.IsNullOrEmpty(lstCRcols.Where(x => x.sParameterName == "crt").ToList()[0].sColumn))
                    {
                        sCGSTColumn = lstCRcols.Where(x => x.sParameterName == "crt").ToList()[0].sTableName + iYearId + "." + lstCRcols.Where(x => x.sParameterName == "crt").ToList()[0].sColumn;
                    }
                    if (lstCRcols.Any(x => x.sParameterName == "srt") && !string.IsNullOrEmpty(lstCRcols.Where(x => x.sParameterName == "srt").ToList()[0].sColumn))
                    {
                        sSGSTColumn = lstCRcols.Where(x => x.sParameterName == "srt").ToList()[0].sTableName + iYearId + "." + lstCRcols.Where(x => x.sParameterName == "srt").ToList()[0].sColumn;
                    }
                }

                // The list is already filtered to irt, so a non-zero count guarantees that index 0
                // exists.
                if (lstIRcols.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstIRcols.Where(x => x.sParameterName == "irt").ToList()[0].sColumn))
                    {
                        sIGSTColumn = lstIRcols.Where(x => x.sParameterName == "irt").ToList()[0].sTableName + iYearId + "." + lstIRcols.Where(x => x.sParameterName == "irt").ToList()[0].sColumn;
                    }
                }

                if (lstCSRcols.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstCSRcols.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn))
                    {
                        sCSRColumn = lstCSRcols.Where(x => x.sParameterName == "csrt").ToList()[0].sTableName + iYearId + "." + lstCSRcols.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn;
                    }
                }

                // A mapped taxable value column makes the query read taxable value directly
                // instead of working it back from rate and tax amount.
                if (lstTAXVALcols.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstTAXVALcols.Where(x => x.sParameterName == "txval").ToList()[0].sColumn))
                    {
                        sTaxablevalueColumn = lstTAXVALcols.Where(x => x.sParameterName == "txval").ToList()[0].sTableName + iYearId + "." + lstTAXVALcols.Where(x => x.sParameterName == "txval").ToList()[0].sColumn;
                    }
                }

                if (lstRoundOffcols.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstRoundOffcols.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn))
                    {
                        sRoundOffColumn = lstRoundOffcols.Where(x => x.sParameterName == "roundoff").ToList()[0].sTableName + iYearId + "." + lstRoundOffcols.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn;
                    }
                }

                StringBuilder strQryBuilderGSTR4 = new StringBuilder();

                //With Tags and Sub Ledger
                #region

                strQryBuilderGSTR4.AppendFormat("SELECT cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo,", iYearId);
                // Style 105 of CONVERT formats the date as dd-mm-yyyy. ValidCustomerType is 1 only
                // for account types 5, 6 and 7.
                strQryBuilderGSTR4.AppendFormat(" (CONVERT(VARCHAR(10), dbo.fGST_IntToDate(tCore_Header_{0}.iDate), 105)) InvDate,CASE WHEN (bookac.iAccountType in (5,6,7)) then 1 else 0 END as ValidCustomerType,bookac.iAccountType,", iYearId);
                // Maps ProductCategory to a label; NULL and 0 both give 'Normal', and any value
                // outside 0 to 5 gives an empty string.
                strQryBuilderGSTR4.AppendFormat(" CASE WHEN (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0)) THEN 'Normal' WHEN (vmCore_Product.ProductCategory = 1) THEN 'Capital Goods' WHEN (vmCore_Product.ProductCategory = 2) THEN 'Exempted' WHEN(vmCore_Product.ProductCategory = 3) THEN 'Non-GST' WHEN(vmCore_Product.ProductCategory = 4) THEN 'Reverse Charge' WHEN (vmCore_Product.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,");
                strQryBuilderGSTR4.AppendFormat(" ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers,");
                // With the HSN setting on, the product kind comes from the code: CHARINDEX
                // returning 1 means HSNSAC starts with '99', which is reported as Service. With
                // the setting off, iProductType 1 alone decides Service.
                if (objBLGen.IsItemtypeHSNcodeEnabled(iCompId))
                {
                    strQryBuilderGSTR4.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(vmCore_Product.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                }
                else
                {
                    strQryBuilderGSTR4.AppendFormat(" CASE WHEN (vmCore_Product.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                }
                // Shipping Tags
                if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(shippingaccountscolumn))
                {
                    // Both the sName and sCode of the shipping master are emitted, and both are
                    // added to GROUP BY later to keep the select and group lists matched.
                    strQryBuilderGSTR4.Append("ISNULL(shipAcct.sName,'') ShippingTagName,ISNULL(shipAcct.sCode,'') ShippingTagCode,");
                    // If sBType is neither B2B nor B2C, none of ValidTypeofTaxpayers, GSTIN,
                    // ValidGSTIN or ValidProduct are added to the select list.
                    if (sBType == "B2B")
                    {
                        // A shipping code of 'NA' falls back to the book account's GSTIN. For B2B,
                        // ValidGSTIN is 1 when the chosen GSTIN is non-empty. ValidProduct accepts
                        // category 4 for any product type.
                        strQryBuilderGSTR4.AppendFormat("1 ValidTypeofTaxpayers,CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN ISNULL(bookac.GSTIN,'') ELSE ISNULL(shipAcct.GSTIN,'') END as GSTIN, CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) ELSE (CASE WHEN (ISNULL(shipAcct.GSTIN, '') <> '') THEN 1 ELSE 0 END) END as ValidGSTIN, ");
                        strQryBuilderGSTR4.AppendFormat("CASE WHEN ((vmCore_Product.iProductType > 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0,1))) OR ((vmCore_Product.iProductType = 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0))) OR (vmCore_Product.ProductCategory IN (4)) THEN 1 ELSE 0 END as ValidProduct,");
                    }
                    else if (sBType == "B2C")
                    {
                        // For B2C the GSTIN test is inverted, so ValidGSTIN is 1 only when the
                        // chosen GSTIN is empty. Category 4 is accepted only for iProductType
                        // above 1.
                        strQryBuilderGSTR4.AppendFormat("1 ValidTypeofTaxpayers,CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN ISNULL(bookac.GSTIN,'') ELSE ISNULL(shipAcct.GSTIN,'') END as GSTIN, CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 0 ELSE 1 END) ELSE (CASE WHEN (ISNULL(shipAcct.GSTIN, '') <> '') THEN 0 ELSE 1 END) END as ValidGSTIN, ");
                        strQryBuilderGSTR4.AppendFormat("CASE WHEN ((vmCore_Product.iProductType > 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0,1,4))) OR ((vmCore_Product.iProductType = 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0))) THEN 1 ELSE 0 END as ValidProduct,");
                    }
                }
                else
                {
                    // No Shipping Tags
                    if (sBType == "B2B")
                    {
                        // Without a shipping master, GSTIN always comes from bookac, the book
                        // account or sub-ledger row joined below.
                        strQryBuilderGSTR4.AppendFormat("1 ValidTypeofTaxpayers,ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END as ValidGSTIN, ");
                        strQryBuilderGSTR4.AppendFormat("CASE WHEN ((vmCore_Product.iProductType > 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0,1))) OR ((vmCore_Product.iProductType = 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0))) OR (vmCore_Product.ProductCategory IN (4)) THEN 1 ELSE 0 END as ValidProduct,");
                    }
                    else if (sBType == "B2C")
                    {
                        strQryBuilderGSTR4.AppendFormat("1 ValidTypeofTaxpayers,ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.GSTIN, '') = '') THEN 1 ELSE 0 END as ValidGSTIN, ");
                        strQryBuilderGSTR4.AppendFormat("CASE WHEN ((vmCore_Product.iProductType > 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0,1,4))) OR ((vmCore_Product.iProductType = 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0))) THEN 1 ELSE 0 END as ValidProduct,");
                    }
                }
                // Book Account Ledger
                strQryBuilderGSTR4.AppendFormat(" bookac.sName CustomerVendor,vAcct.sName SalesPurAccount,bookac.sCode CustomerVendorCode,vAcct.sCode SalesPurAccountCode,");
                // A line counts as a valid invoice value when its absolute mAmount2, rounded to
                // two places, is above zero or its iSerialNo is positive.
                strQryBuilderGSTR4.AppendFormat(" CASE WHEN ((ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0) > 0) OR (tCore_Data_{0}.iSerialNo > 0)) THEN 1 ELSE 0 END as ValidInvValue,", iYearId);
                strQryBuilderGSTR4.AppendFormat(" CASE WHEN (vmCore_Product.ProductCategory = 4) THEN 'Yes' ELSE 'No' END as ReverseCharge,");

                strQryBuilderGSTR4.AppendFormat("");

                // The layouts are tried in this order: all three rates, IGST alone, then CGST and
                // SGST together. Only one of CGST or SGST mapped without IGST falls through to the
                // all-zero layout.
                if ((!string.IsNullOrEmpty(sCGSTColumn) && !string.IsNullOrEmpty(sSGSTColumn)) && !string.IsNullOrEmpty(sIGSTColumn))
                {
                    #region IGST CGST SGST

                    // Each amount column is derived from its rate column by replacing "Input" with
                    // "Val" in the reference, for example ...IGSTInput becomes ...IGSTVal. Amounts
                    // are multiplied by the line's exchange rate, which defaults to 1 when there
                    // is no FX row.
                    strQryBuilderGSTR4.AppendFormat("CAST(ISNULL(" + sIGSTColumn + ",0) as decimal(20,2)) IGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGSTColumn.Replace("Input", "Val") + ",0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + sCGSTColumn + ",0) as decimal(20,2)) CGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGSTColumn.Replace("Input", "Val") + ",0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + sSGSTColumn + ",0) as decimal(20,2)) SGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGSTColumn.Replace("Input", "Val") + ",0) as decimal(20,2)) SGSTAmount,");
                    // Rate takes IGST when it is positive, otherwise CGST plus SGST; for example,
                    // CGST 9 and SGST 9 give 18.
                    strQryBuilderGSTR4.AppendFormat("CASE WHEN (ISNULL(" + sIGSTColumn + ",0) > 0) THEN CAST(ISNULL(" + sIGSTColumn + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + sCGSTColumn + ",0) as decimal(20,2)) + CAST(ISNULL(" + sSGSTColumn + ",0) as decimal(20,2))) END as Rate,");
                    // ValidRate is 1 only when the chosen rate, cast to two decimals, is one of
                    // the fixed values listed in the IN clause.
                    strQryBuilderGSTR4.AppendFormat("CASE WHEN (ISNULL(" + sIGSTColumn + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + sIGSTColumn + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN((CAST(ISNULL(" + sCGSTColumn + ", 0) as decimal(20, 2)) + CAST(ISNULL(" + sSGSTColumn + ", 0) as decimal(20, 2))) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");

                    if (string.IsNullOrEmpty(sTaxablevalueColumn))
                    {
                        // Without a taxable value column, taxable value is worked back as 100
                        // divided by the summed rate, times the converted summed amount. For
                        // example, rate 18 and amount 180 give 100/18*180 = 1000. NULLIF turns a
                        // zero divisor into NULL, and the outer ISNULL then yields 0.
                        strQryBuilderGSTR4.AppendFormat("CASE WHEN (ISNULL(" + sIGSTColumn + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTColumn + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTColumn.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTColumn + ") as decimal(20, 2)) + cast(SUM(" + sSGSTColumn + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTColumn.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTColumn.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,");

                        // When all three rates are zero, InvValue falls back to the absolute
                        // mAmount2. Otherwise it is the converted tax amount plus the derived
                        // taxable value, so 180 + 1000 gives 1180 in the example above.
                        strQryBuilderGSTR4.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTColumn + ",0) + ISNULL(" + sCGSTColumn + ",0) + ISNULL(" + sSGSTColumn + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sIGSTColumn + ",0) > 0) THEN ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTColumn.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTColumn + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTColumn.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTColumn.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTColumn.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTColumn + ") as decimal(20, 2)) + cast(SUM(" + sSGSTColumn + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTColumn.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTColumn.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                    }
                    else
                    {
                        // With a taxable value column, InvValue is the converted tax amount plus
                        // the converted taxable value. TaxableValue itself is then emitted further
                        // down, not here.
                        strQryBuilderGSTR4.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTColumn + ",0) + ISNULL(" + sCGSTColumn + ",0) + ISNULL(" + sSGSTColumn + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sIGSTColumn + ",0) > 0) THEN ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTColumn.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxablevalueColumn.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTColumn.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTColumn.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sTaxablevalueColumn.Replace("Input", "Val") + ",0)) as decimal(20, 2))) ,0) END) END as InvValue,", iYearId);
                    }

                    // The rate and amount expressions are not aggregated in the select list, so
                    // they must also appear in GROUP BY. The leading commas are joined up when the
                    // list is appended.
                    sGroupByColumns = sGroupByColumns + ",ISNULL(" + sIGSTColumn + ",0),ISNULL(" + sCGSTColumn + ",0),ISNULL(" + sSGSTColumn + ",0),ISNULL(" + sIGSTColumn.Replace("Input", "Val") + ",0),ISNULL(" + sCGSTColumn.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTColumn.Replace("Input", "Val") + ",0)";
                    #endregion
                }
                else if (!string.IsNullOrEmpty(sIGSTColumn)) // IGST Only
                {
                    #region IGST

                    // Zero CGST and SGST columns keep the same result column set as the other
                    // layouts, so callers can read any of them whichever layout was chosen.
                    strQryBuilderGSTR4.AppendFormat("CAST(ISNULL(" + sIGSTColumn + ",0) as decimal(20,2)) IGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGSTColumn.Replace("Input", "Val") + ",0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                    strQryBuilderGSTR4.AppendFormat("CAST(ISNULL(" + sIGSTColumn + ",0) as decimal(20,2)) Rate,");
                    strQryBuilderGSTR4.AppendFormat("CASE WHEN (CAST(ISNULL(" + sIGSTColumn + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                    if (string.IsNullOrEmpty(sTaxablevalueColumn))
                    {
                        strQryBuilderGSTR4.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTColumn + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTColumn.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,");
                        // The same back-derivation as the combined layout, limited to IGST; a zero
                        // IGST rate uses the absolute mAmount2 as the invoice value.
                        strQryBuilderGSTR4.AppendFormat("CASE WHEN (ISNULL(" + sIGSTColumn + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTColumn.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTColumn + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTColumn.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYearId);
                    }
                    else
                    {
                        strQryBuilderGSTR4.AppendFormat("CASE WHEN (ISNULL(" + sIGSTColumn + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTColumn.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxablevalueColumn.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                    }

                    sGroupByColumns = sGroupByColumns + ",ISNULL(" + sIGSTColumn + ",0),ISNULL(" + sIGSTColumn.Replace("Input", "Val") + ",0)";
                    #endregion
                }
                else if (!string.IsNullOrEmpty(sCGSTColumn) && !string.IsNullOrEmpty(sSGSTColumn)) // CGST AND SGST
                {
                    #region CGST AND SGST

                    // IGST is emitted as zero, and Rate below is CGST plus SGST.
                    strQryBuilderGSTR4.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + sCGSTColumn + ",0) as decimal(20,2)) CGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGSTColumn.Replace("Input", "Val") + ",0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + sSGSTColumn + ",0) as decimal(20,2)) SGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGSTColumn.Replace("Input", "Val") + ",0) as decimal(20,2)) SGSTAmount,");
                    strQryBuilderGSTR4.AppendFormat("CAST(ISNULL(" + sCGSTColumn + ",0) as decimal(20,2)) + CAST(ISNULL(" + sSGSTColumn + ",0) as decimal(20,2)) Rate,");
                    strQryBuilderGSTR4.AppendFormat("CASE WHEN ((CAST(ISNULL(" + sCGSTColumn + ", 0) as decimal(20, 2)) + CAST(ISNULL(" + sSGSTColumn + ", 0) as decimal(20, 2))) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                    if (string.IsNullOrEmpty(sTaxablevalueColumn))
                    {
                        strQryBuilderGSTR4.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTColumn + ") as decimal(20, 2)) + cast(SUM(" + sSGSTColumn + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTColumn.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTColumn.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,");
                        // The zero-rate test sums only CGST and SGST, so a line is treated as
                        // untaxed only when both are zero.
                        strQryBuilderGSTR4.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTColumn + ",0) + ISNULL(" + sSGSTColumn + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTColumn.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTColumn.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTColumn + ") as decimal(20, 2)) + cast(SUM(" + sSGSTColumn + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTColumn.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTColumn.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iYearId);
                    }
                    else
                    {
                        strQryBuilderGSTR4.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTColumn + ",0) + ISNULL(" + sSGSTColumn + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTColumn.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTColumn.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxablevalueColumn.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                    }

                    sGroupByColumns = sGroupByColumns + ",ISNULL(" + sCGSTColumn + ",0),ISNULL(" + sSGSTColumn + ",0),ISNULL(" + sCGSTColumn.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTColumn.Replace("Input", "Val") + ",0)";
                    #endregion
                }
                else
                {
                    #region No Exempt Nil
                    // With no usable rate mapping, every tax column is zero, ValidRate is 0 and
                    // InvValue is 0; mAmount2 is not used in this layout.
                    strQryBuilderGSTR4.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                    strQryBuilderGSTR4.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate, CAST(ISNULL(0,0) as decimal(20,2)) InvValue,");
                    #endregion
                }

                if (!string.IsNullOrEmpty(sCSRColumn))
                {
                    // Cess rate and amount follow the same Input-to-Val naming and exchange-rate
                    // conversion as the other tax columns.
                    strQryBuilderGSTR4.AppendFormat("CAST(ISNULL(" + sCSRColumn + ",0) as decimal(20,2)) CessRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCSRColumn.Replace("Input", "Val") + ", 0) as decimal(20, 2)) Cess,");

                    sGroupByColumns = sGroupByColumns + ",ISNULL(" + sCSRColumn + ",0),ISNULL(" + sCSRColumn.Replace("Input", "Val") + ",0)";
                }
                else
                {
                    // Zero cess columns keep CessRate and Cess present even when no cess mapping
                    // exists.
                    strQryBuilderGSTR4.AppendFormat("CAST(ISNULL(0, 0) as decimal(20, 2)) CessRate,CAST(ISNULL(0, 0) as decimal(20, 2)) Cess,");
                }

                // Exactly one TaxableValue column results overall: the tax layouts emit it only
                // when no taxable column is mapped, this branch emits it when one is, and the next
                // branch covers the case with no mappings at all.
                if (!string.IsNullOrEmpty(sTaxablevalueColumn))
                {
                    strQryBuilderGSTR4.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxablevalueColumn.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,");

                    sGroupByColumns = sGroupByColumns + ",ISNULL(" + sTaxablevalueColumn.Replace("Input", "Val") + ",0)";
                }
                else if (string.IsNullOrEmpty(sCGSTColumn) && string.IsNullOrEmpty(sSGSTColumn) && string.IsNullOrEmpty(sIGSTColumn) && string.IsNullOrEmpty(sTaxablevalueColumn))
                {
                    strQryBuilderGSTR4.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ");
                }

                // The exchange rate is multiplied outside the SUMs, so it must be grouped. It is
                // always added, which also means sGroupByColumns is never empty.
                sGroupByColumns += ",mCurrency.fExchangeRate";

                //Place of Supply
                strQryBuilderGSTR4.AppendFormat(" CASE WHEN (ISNULL(vState.TIN,0) = 36) THEN '36-Telangana' WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply, CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END AS iPlaceofSupply ");

                //Additional Fields
                if (!string.IsNullOrEmpty(sColumns.Trim()))
                {
                    // sColumns is spliced in straight after the place-of-supply item, so it has to
                    // supply its own leading comma; the trailing comma added here separates it
                    // from the unit columns.
                    strQryBuilderGSTR4.AppendFormat(sColumns + ",");
                }
                else
                {
                    // With no extra columns, this single comma is the separator the
                    // place-of-supply item lacks.
                    strQryBuilderGSTR4.AppendFormat(",");
                }

                // QTY UNITS
                if (bReportUOM)
                {
                    // Report-UOM mode takes the product's default base unit name and the base-unit
                    // quantity; otherwise the line's own unit and quantity are used.
                    strQryBuilderGSTR4.AppendFormat("ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) Units,");
                    if (sBType == "B2C")
                    {
                        // B2C multiplies the quantity by -1 instead of taking ABS, so a stored
                        // negative quantity shows as positive and a stored positive one shows as
                        // negative.
                        strQryBuilderGSTR4.AppendFormat("ISNULL(CAST((tCore_Indta_{0}.fQuantityInBase * -1) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                    else
                    {
                        strQryBuilderGSTR4.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantityInBase) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                }
                else
                {
                    strQryBuilderGSTR4.AppendFormat("ISNULL(mCore_Units.sName,'') FUnits,dbo.fGST_GetFUnits(mCore_Units.sName) Units,");
                    if (sBType == "B2C")
                    {
                        strQryBuilderGSTR4.AppendFormat("ISNULL(CAST((tCore_Indta_{0}.fQuantity * -1) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                    else
                    {
                        strQryBuilderGSTR4.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantity) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                }
                // Gross and IndtaGross carry the same absolute mGross value under two names.
                strQryBuilderGSTR4.AppendFormat(" ISNULL(vmCore_Product.HSNSAC, '') HSN,ISNULL(vmCore_Product.sName, '') Product,ISNULL(vmCore_Product.sCode, '') ProductCode,ISNULL(CAST(ABS(tCore_Indta_{0}.mGross) as decimal(20, 2)),0) Gross,ISNULL(CAST(ABS(tCore_Indta_{0}.mGross) as decimal(20, 2)),0) IndtaGross,", iYearId);
                // The last select item has no trailing comma because FROM follows directly.
                strQryBuilderGSTR4.Append("'Outward Supply' NatureofDocument,1 iStatus");

                // Voucher Header and Data
                strQryBuilderGSTR4.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                strQryBuilderGSTR4.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                strQryBuilderGSTR4.AppendFormat(" LEFT JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);
                // The header extension table name combines the voucher type and the year; for
                // example, type 3328 and year 5 give tCore_HeaderData3328_5.
                strQryBuilderGSTR4.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVoucherType, iYearId);

                // Voucher Body Data
                strQryBuilderGSTR4.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", iVoucherType, iYearId);

                // Both branches alias the customer row as bookac, so every bookac reference
                // elsewhere in the query works either way. The sub-ledger branch reads the
                // customer from tag column iTag50 of the line's tags; the other branch reads it
                // from iBookNo.
                if (bSubLedger)
                {
                    //Check subledger Flag as Per setings.
                    strQryBuilderGSTR4.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", iYearId);
                    strQryBuilderGSTR4.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", iYearId, 50);
                }
                else
                {
                    strQryBuilderGSTR4.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iBookNo", iYearId);
                }

                strQryBuilderGSTR4.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iCode", iYearId);
                strQryBuilderGSTR4.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.PlaceofSupply  ");

                // Details[Qty,Code] Joins
                strQryBuilderGSTR4.AppendFormat(" JOIN tCore_Indta_{0} ON tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                strQryBuilderGSTR4.AppendFormat(" LEFT JOIN tCore_IndtaBodyScreenData_{0} ON tCore_IndtaBodyScreenData_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                strQryBuilderGSTR4.AppendFormat(" LEFT JOIN tCore_IndtaFooterScreenData_{0} ON tCore_IndtaFooterScreenData_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                strQryBuilderGSTR4.AppendFormat(" JOIN vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{0}.iProduct", iYearId);
                strQryBuilderGSTR4.AppendFormat(" LEFT JOIN mCore_Units ON mCore_Units.iMasterId = tCore_Indta_{0}.iUnit", iYearId);

                //Get Currency Rate
                strQryBuilderGSTR4.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", iYearId);

                if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(shippingaccountscolumn))
                {
                    strQryBuilderGSTR4.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} shipAcctTag ON (shipAcctTag.iBodyId = tCore_Data_{0}.iBodyId)", iYearId);
                    // The shipping master is joined through the tag column whose number is
                    // iShipAddIsASeperateMaster; for example, 7 reads shipAcctTag.iTag7.
                    strQryBuilderGSTR4.AppendFormat(" LEFT JOIN {1}_{0} shipAcct ON shipAcct.iMasterId = shipAcctTag.iTag{2}", iYearId, shippingaccountscolumn, iShipAddIsASeperateMaster);

                    // This condition is appended to sCondition, which is only written into the
                    // WHERE clause further down, so it must be added before that point.
                    sCondition += " AND ISNULL(shipAcct.iTreeId, 0) = 0 ";
                }

                //General B2B / B2C Query Conditions
                strQryBuilderGSTR4.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2} AND (ISNULL((0xf0&tCore_Header_{1}.iGSTFlag)/16,0) in (0,6))", sSEDate, iYearId, iVoucherType);
                // Only lines with iAuthStatus 1, on headers with bVersion 0 and bSuspended 0, are
                // returned.
                strQryBuilderGSTR4.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                // ISNULL lets rows with a missing joined account, product or book row pass, while
                // any non-zero iTreeId removes the row.
                strQryBuilderGSTR4.AppendFormat(" AND (ISNULL(vAcct.iTreeId, 0) = 0) AND (ISNULL(vmCore_Product.iTreeId, 0) = 0) AND (ISNULL(bookac.iTreeId, 0) = 0)");

                // Both filter fragments are appended unchanged after the fixed conditions, so each
                // must start with its own AND or be empty.
                strQryBuilderGSTR4.AppendFormat(" " + sCustFilterQry + "");
                strQryBuilderGSTR4.AppendFormat("" + sCondition + "");

                // Group By Fields
                strQryBuilderGSTR4.AppendFormat(" GROUP BY cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate,tCore_Data_{0}.mAmount2,tCore_Data_{0}.iSerialNo,", iYearId);
                strQryBuilderGSTR4.AppendFormat("bookac.iAccountType,vmCore_Product.ProductCategory,vmCore_Product.iProductType,vmCore_Product.iDefaultBaseUnitName,");
                strQryBuilderGSTR4.AppendFormat("bookac.sName,vAcct.sName,bookac.sCode,vAcct.sCode,");

                if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(shippingaccountscolumn))
                {
                    strQryBuilderGSTR4.AppendFormat("bookac.GSTIN,shipAcct.GSTIN,shipAcct.sName,shipAcct.sCode,");
                }
                else
                {
                    strQryBuilderGSTR4.AppendFormat("bookac.GSTIN,");
                }

                // Groups by the same quantity and unit columns the select list chose under
                // bReportUOM.
                if (bReportUOM)
                {
                    strQryBuilderGSTR4.AppendFormat("tCore_Indta_{0}.fQuantityInBase,vmCore_Product.iDefaultBaseUnitName,", iYearId);
                }
                else
                {
                    strQryBuilderGSTR4.AppendFormat("tCore_Indta_{0}.fQuantity,mCore_Units.sName,", iYearId);
                }
                strQryBuilderGSTR4.AppendFormat("theader.PlaceofSupply,vmCore_Product.HSNSAC,vmCore_Product.sName,vmCore_Product.sCode,tCore_Indta_{0}.fQuantity,tCore_Indta_{0}.mGross,bookac.TypeofTaxpayers,vState.TIN", iYearId);

                // sGroupByColumns normally already starts with a comma; a comma is added only when
                // it does not.
                strQryBuilderGSTR4.AppendFormat(((sGroupByColumns.Trim().StartsWith(",")) ? sGroupByColumns : "," + sGroupByColumns) + "");

                if (!string.IsNullOrEmpty(sColumnsGroupBy))
                {
                    // sColumnsGroupBy gets the same leading-comma handling, and is skipped when
                    // empty.
                    strQryBuilderGSTR4.AppendFormat(((sColumnsGroupBy.Trim().StartsWith(",")) ? sColumnsGroupBy : "," + sColumnsGroupBy) + "");
                }

                // Order By Field
                strQryBuilderGSTR4.AppendFormat(" ORDER BY tCore_Header_{0}.sVoucherNo", iYearId);
                #endregion
            
                Query = strQryBuilderGSTR4.ToString();

                DataSet dsSOS = new DataSet();
                // The DataSet created above is replaced by whatever GetData returns.
                dsSOS = objBLReg.GetData(Query, ref sError, iCompId);

                // A non-null DataSet with no tables leaves dtGSTR4SOS as the empty table created
                // at the start.
                if(dsSOS != null)
                {
                    if (dsSOS.Tables.Count > 0)
                    {
                        dtGSTR4SOS = dsSOS.Tables[0];
                    }
                }
                else
                {
                    // A null DataSet is treated as a query failure: the GetData message is logged
                    // and passed back through strError, and null is returned.
                    FConvert.LogFile("Almeno8GSTBL.log", System.DateTime.Now.ToString() + " [BLGSTR4] GetGSTR4SalesInvoicesforOutwardSupplies - Query Error : " + sError);
                    strError = sError;
                    return null;
                }
            }
            catch(Exception ex)
            {
                // Any exception while building or running the query is logged with its message,
                // copied to strError, and turned into a null return.
                FConvert.LogFile("Almeno8GSTBL.log", System.DateTime.Now.ToString() + " [BLGSTR4] GetGSTR4SalesInvoicesforOutwardSupplies : " + ex.Message);
                strError = ex.Message;
                return null;
            }
           
           
            // On success strError is left unchanged, and the table may have zero rows.
            return dtGSTR4SOS;
        }

        #endregion
    }
}
