/*
 * Builds and runs one SQL SELECT over year-suffixed voucher tables for a single voucher type,
 * returning rows per voucher body line with tax rates, tax amounts, derived taxable and invoice
 * values, cess, charges and a set of 0/1 validity flags. A caller-supplied field mapping list
 * decides which physical columns hold each rate and amount. The method first turns each mapping
 * into a "table+year.column" reference. It then assembles the SELECT list, joins, filters and a
 * GROUP BY that has to repeat every non-aggregated expression the SELECT used, collected along the
 * way in strQrySelect. The text goes to objBLReg.GetData, and failures are logged, reported
 * through strError and returned as null.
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
    public partial class BLGSTR2
    {
        /// <summary>
        /// Returns the first table of the query result. That table is empty when the call succeeds
        /// but yields no tables, and the method returns null when the query fails or throws.
        /// sSEDate must be a complete SQL predicate because it opens the WHERE clause.
        /// sCustFilterQry, sCondition, sColumns and sColumnsGroupBy are spliced in as raw SQL text.
        /// sBType chooses the validity rules ("B2B", "IMP" or any other value), and "Reverse Charge
        /// (UR Dealer)" also excludes self invoices. An iTypeofPurchase of -1 applies no
        /// purchase-type filter.
        /// </summary>
        public DataTable GetG2InvoicesforInwardSupplies(int iCompId, bool bGSTR2B, bool bOnline, bool bSubLedger, GSTPreferences objPref, int iVoucherType, string sBType, List<GSTFieldsMapping> lstVMD, string sSEDate, string sCustFilterQry, string sCondition, int iSec, string sTbljoin, string sColumns, string sColumnsGroupBy, ref string strError, int iTypeofPurchase = -1, bool bValidateGSTIN = false, bool bRecoClosedCompany = false)
        {
            // Starts as an empty table rather than null, so a successful call whose DataSet holds
            // no tables still hands the caller an empty DataTable.
            DataTable dt = new DataTable();
            try
            {
                string strCon = string.Empty;
                StringBuilder strQry = new StringBuilder();
                string strQry1 = string.Empty;
                string strQrySelect = string.Empty;
                string strQrySelect1 = string.Empty;
                string strIGST = string.Empty;
                string strCGST = string.Empty;
                string strSGST = string.Empty;
                string strIGSTAmt = string.Empty;
                string strCGSTAmt = string.Empty;
                string strSGSTAmt = string.Empty;
                string strTaxable = string.Empty;
                string strInvValue = string.Empty;
                string strRoundOff = string.Empty;
                string strOtherChg = string.Empty;
                string strDiscount = string.Empty;
                string strCs = string.Empty;
                string strStateCs = string.Empty;
                string strCsNA = string.Empty;
                string strStateCsNA = string.Empty;
                string strRate = string.Empty;
                bool bRnd = false;
                bool bOtherChg = false;
                bool bDisc = false;
                bool bStateCess = false;
                bool bNonAdCess = false;
                bool bStateNonAdCess = false;
                // This value is appended to every table name the query touches, so all joins read
                // one consistent set of year tables. When reconciling a closed company the suffix
                // is lowered by one, so a value of 8 makes the query read the tables ending in 7.
                int iNextYear = FConvert.GetYearId(iCompId);
                if (bRecoClosedCompany)
                    iNextYear -= 1;
                string sQryGFO = string.Empty;
                // Trims the names on the caller's own mapping objects, which changes the caller's
                // list. The lookups below then compare exactly and case-sensitively, so "crt "
                // matches "crt" after trimming but "CRT" never matches.
                lstVMD.ForEach(x => { x.sParameterName = x.sParameterName.Trim(); });
                // Each lookup keeps every mapping with that name, but only the first entry of each
                // list is ever used. The "crt" and "srt" entries are fetched together and split
                // apart below.
                List<GSTFieldsMapping> lstVMDcrt = lstVMD.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt").ToList();
                List<GSTFieldsMapping> lstVMDirt = lstVMD.Where(x => x.sParameterName == "irt").ToList();
                List<GSTFieldsMapping> lstVMDcsrt = lstVMD.Where(x => x.sParameterName == "csrt").ToList();
                List<GSTFieldsMapping> lstVMDtxval = lstVMD.Where(x => x.sParameterName == "txval").ToList();
                List<GSTFieldsMapping> lstVMDroundoff = lstVMD.Where(x => x.sParameterName == "roundoff").ToList();
                List<GSTFieldsMapping> lstVMDOtherCharges = lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList();
                List<GSTFieldsMapping> lstVMDDiscount = lstVMD.Where(x => x.sParameterName == "Discount").ToList();
                List<GSTFieldsMapping> lstVMDCesNonAdVal = lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList();
                List<GSTFieldsMapping> lstVMDStateCes = lstVMD.Where(x => x.sParameterName == "StateCes").ToList();
                List<GSTFieldsMapping> lstVMDStateCesNonAdvlAmt = lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList();

                if (lstVMDcrt.Count > 0)
                {
                    // A mapping with sTableName "X_", year 7 and sColumn "C" becomes the reference
                    // "X_7.C". An empty sColumn leaves the reference empty, which later counts as
                    // "not mapped".
                    List<GSTFieldsMapping> lstVMDcgst = lstVMDcrt.Where(x => x.sParameterName == "crt").ToList();
                    List<GSTFieldsMapping> lstVMDsrt = lstVMDcrt.Where(x => x.sParameterName == "srt").ToList();
                    if (!string.IsNullOrEmpty(lstVMDcgst[0].sColumn))
                        strCGST = lstVMDcgst[0].sTableName + iNextYear.ToString() + "." + lstVMDcgst[0].sColumn;
                    if (!string.IsNullOrEmpty(lstVMDsrt[0].sColumn))
                        strSGST = lstVMDsrt[0].sTableName + iNextYear.ToString() + "." + lstVMDsrt[0].sColumn;
                }
                // The IGST rate, cess rate and taxable-value references are built whenever a
                // column is set, with no iHBSFM check, unlike the footer-style fields further
                // down.
                if (lstVMDirt.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstVMDirt[0].sColumn))
                        strIGST = lstVMDirt[0].sTableName + iNextYear.ToString() + "." + lstVMDirt[0].sColumn;
                }

                if (lstVMDcsrt.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstVMDcsrt[0].sColumn))
                        strCs = lstVMDcsrt[0].sTableName + iNextYear.ToString() + "." + lstVMDcsrt[0].sColumn;
                }

                // A non-empty strTaxable switches every later invoice-value formula from a
                // back-calculated taxable value to this column read directly.
                if (lstVMDtxval.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstVMDtxval[0].sColumn))
                        strTaxable = lstVMDtxval[0].sTableName + iNextYear.ToString() + "." + lstVMDtxval[0].sColumn;
                }

                // Round off, other charges, discount and the three cess variants are mapped only
                // when iHBSFM is 3 or 4. Any other value leaves the reference empty, so the field
                // reports zero. The value 4 also raises a flag that later decides whether the
                // value is read directly and whether its bFooter… column is 1.
                if (lstVMDroundoff.Count > 0)
                {
                    if (lstVMDroundoff[0].iHBSFM == 3 || lstVMDroundoff[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstVMDroundoff[0].sColumn))
                            strRoundOff = lstVMDroundoff[0].sTableName + iNextYear.ToString() + "." + lstVMDroundoff[0].sColumn;
                        // With iHBSFM 3 the reference is still built, but bRnd stays false, so the
                        // RoundOff column later reports 0 and bFooterRoundOff reports 0.
                        if (lstVMDroundoff[0].iHBSFM == 4)
                            bRnd = true;
                    }
                }

                if (lstVMDOtherCharges.Count > 0)
                {
                    if (lstVMDOtherCharges[0].iHBSFM == 3 || lstVMDOtherCharges[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstVMDOtherCharges[0].sColumn))
                            strOtherChg = lstVMDOtherCharges[0].sTableName + iNextYear.ToString() + "." + lstVMDOtherCharges[0].sColumn;
                        // With iHBSFM 3, other charges are later summed over all body lines of the
                        // voucher through a subquery. With iHBSFM 4 the column is read directly on
                        // each row.
                        if (lstVMDOtherCharges[0].iHBSFM == 4)
                            bOtherChg = true;
                    }
                }

                if (lstVMDDiscount.Count > 0)
                {
                    if (lstVMDDiscount[0].iHBSFM == 3 || lstVMDDiscount[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstVMDDiscount[0].sColumn))
                            strDiscount = lstVMDDiscount[0].sTableName + iNextYear.ToString() + "." + lstVMDDiscount[0].sColumn;
                        // With iHBSFM 3 a mapped discount column still produces a Discount of 0.
                        // Only the value 4 reads the column.
                        if (lstVMDDiscount[0].iHBSFM == 4)
                            bDisc = true;
                    }
                }

                // For the non-ad-valorem and state cess fields, only whether a column was produced
                // matters to the output. Each one mapped is added into the combined Cess sum.
                if (lstVMDCesNonAdVal.Count > 0)
                {
                    if (lstVMDCesNonAdVal[0].iHBSFM == 3 || lstVMDCesNonAdVal[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstVMDCesNonAdVal[0].sColumn))
                            strCsNA = lstVMDCesNonAdVal[0].sTableName + iNextYear.ToString() + "." + lstVMDCesNonAdVal[0].sColumn;
                        if (lstVMDCesNonAdVal[0].iHBSFM == 4)
                            bNonAdCess = true;
                    }
                }

                if (lstVMDStateCes.Count > 0)
                {
                    if (lstVMDStateCes[0].iHBSFM == 3 || lstVMDStateCes[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstVMDStateCes[0].sColumn))
                            strStateCs = lstVMDStateCes[0].sTableName + iNextYear.ToString() + "." + lstVMDStateCes[0].sColumn;
                        if (lstVMDStateCes[0].iHBSFM == 4)
                            bStateCess = true;
                    }
                }

                if (lstVMDStateCesNonAdvlAmt.Count > 0)
                {
                    if (lstVMDStateCesNonAdvlAmt[0].iHBSFM == 3 || lstVMDStateCesNonAdvlAmt[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstVMDStateCesNonAdvlAmt[0].sColumn))
                            strStateCsNA = lstVMDStateCesNonAdvlAmt[0].sTableName + iNextYear.ToString() + "." + lstVMDStateCesNonAdvlAmt[0].sColumn;
                        if (lstVMDStateCesNonAdvlAmt[0].iHBSFM == 4)
                            bStateNonAdCess = true;
                    }
                }

                // The SELECT list is appended in a fixed order. Each fragment ends with a comma
                // except the State/iState fragment, so fragments must stay in sequence when new
                // columns are added.
                strQry.Clear();
                strQry.AppendFormat("SELECT cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo,", iNextYear);
                // The online form produces a text date through CONVERT style 105, which is
                // dd-mm-yyyy. The other form returns whatever dbo.fGST_GetDate yields for the
                // stored integer date.
                if (bOnline)
                {
                    strQry.AppendFormat("(CONVERT(VARCHAR(10), dbo.fGST_IntToDate(tCore_Header_{0}.iDate), 105)) InvDate,", iNextYear);
                }
                else
                {
                    strQry.AppendFormat("dbo.fGST_GetDate(tCore_Header_{0}.iDate) InvDate,", iNextYear);
                }
                // Concatenates the two-digit month with the four-digit year, so a July voucher
                // gives "07" followed by its year, with no separator between them.
                strQry.AppendFormat("FORMAT(CONVERT(date,dbo.fGST_IntToDate(tCore_Header_{0}.iDate), 105),'MM') + '' + FORMAT(CONVERT(date,dbo.fGST_IntToDate(tCore_Header_{0}.iDate), 105),'yyyy') MonthYear,bookac.iAccountType AccountType,", iNextYear);
                // ValidCustomerType is 1 only when the book account type is in the listed set. B2B
                // accepts one more type (2) than the other business types do.
                if (sBType == "B2B")
                {
                    strQry.AppendFormat("CASE WHEN bookac.iAccountType IN (2,5,6,7) then 1 else 0 END as ValidCustomerType,");
                }
                else
                {
                    strQry.AppendFormat("CASE WHEN bookac.iAccountType IN (5,6,7) then 1 else 0 END as ValidCustomerType,");
                }
                // Maps ProductCategory to a label. A NULL value or 0 becomes 'Normal', 1 to 5 get
                // their own labels, and any other value becomes an empty string.
                strQry.AppendFormat("CASE WHEN (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0)) THEN 'Normal' WHEN (vmCore_Product.ProductCategory = 1) THEN 'Capital Goods' WHEN (vmCore_Product.ProductCategory = 2) THEN 'Exempted' WHEN" +
                    "(vmCore_Product.ProductCategory = 3) THEN 'Non-GST' WHEN(vmCore_Product.ProductCategory = 4) THEN 'Reverse Charge' WHEN (vmCore_Product.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,");
                // When the HSN-based item type setting is on, a product counts as a service only
                // if its HSNSAC code starts with "99". CHARINDEX must return 1, so "998311" is
                // Service while "1999" (match at position 2) and an empty code are Goods.
                if (objBLGen.IsItemtypeHSNcodeEnabled(iCompId))
                {
                    strQry.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(vmCore_Product.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                }
                else
                {
                    strQry.AppendFormat(" CASE WHEN (vmCore_Product.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                }
                // ValidProduct is always 1 here, so product validity is not checked by this query.
                strQry.AppendFormat("ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) Units,ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers,1 ValidProduct, ");
                // Action and Filing both take bits 4–7 of iGSTFlag. A flag of 0x35 (53) masks to
                // 0x30 (48), and dividing by 2^4 gives 3, so both columns show 3. A NULL flag
                // gives 0.
                strQry.AppendFormat("isnull((tCore_Header_{0}.iGSTFlag&0xF0)/POWER(2,4),0) as Action,isnull((tCore_Header_{0}.iGSTFlag&0xF0)/POWER(2,4),0) Filing,", iNextYear);
                if (sBType == "B2B")
                {
                    if (bValidateGSTIN)
                    {
                        // For B2B, a row is GSTIN-valid when a GSTIN is present. With
                        // bValidateGSTIN the GSTIN comes from the voucher header data, otherwise
                        // from the book account.
                        strQry.Append("ISNULL(theader.GSTIN,'') GSTIN, CASE WHEN (ISNULL(theader.GSTIN, '') <> '') THEN 1 ELSE 0 END as ValidGSTIN,1 ValidTypeofTaxpayers, ");
                    }
                    else
                    {
                        strQry.Append("ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END as ValidGSTIN,1 ValidTypeofTaxpayers, ");
                    }
                }
                else if (sBType == "IMP")
                {
                    // For imports, taxpayer types 8 and 14 must carry a GSTIN and every other type
                    // must have none. ValidTypeofTaxpayers accepts only types 8, 10 and 14, and a
                    // NULL type counts as 0 and so fails.
                    strQry.Append("ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14) THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) ELSE (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 0 ELSE 1 END) END as ValidGSTIN,");
                    strQry.Append("CASE WHEN (ISNULL(bookac.TypeofTaxpayers, 0) = 10" +
                        " OR (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14)) THEN 1 ELSE 0 END as ValidTypeofTaxpayers,");
                }
                else
                {
                    if (bValidateGSTIN)
                    {
                        // For the remaining business types the rule is inverted: a row is valid
                        // only when no GSTIN is present. The header or book account is again
                        // chosen by bValidateGSTIN.
                        strQry.Append("ISNULL(theader.GSTIN,'') GSTIN, CASE WHEN (ISNULL(theader.GSTIN, '') <> '') THEN 0 ELSE 1 END as ValidGSTIN,1 ValidTypeofTaxpayers, ");
                    }
                    else
                    {
                        strQry.Append("ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 0 ELSE 1 END as ValidGSTIN,1 ValidTypeofTaxpayers, ");
                    }
                }
                if(bValidateGSTIN)
                {
                    // The ValidateGSTIN constant tells consumers which source filled the vendor
                    // name and place of supply. It is 1 when both come from the header GSTIN
                    // fields, and the 0 form below uses the book account name and the header
                    // PlaceofSupply.
                    strQry.AppendFormat(" 1 ValidateGSTIN,theader.VendorName CustomerVendor,");
                    // The place-of-supply text is produced only when the header state id is
                    // positive; otherwise it is an empty string. An empty state TIN is treated as
                    // 0 before it is passed to dbo.fGST_GetPOS.
                    strQry.AppendFormat(" CASE WHEN (ISNULL(theader.GSTINState,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply,ISNULL(theader.GSTINState, 0) iPlaceofSupply,");
                }
                else
                {
                    strQry.AppendFormat(" 0 ValidateGSTIN,bookac.sName CustomerVendor,");
                    strQry.AppendFormat(" CASE WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply,ISNULL(theader.PlaceofSupply, 0) iPlaceofSupply,");
                }

                strQry.AppendFormat(" vAcct.sName SalesPurAccount,bookac.sCode CustomerVendorCode,vAcct.sCode SalesPurAccountCode,ISNULL(bookac.sEMail,'') CustomerVendorEMail,");
                // The invoice value is valid when the absolute line amount, rounded to two
                // decimals, is above zero, or when the line has a positive serial number. A line
                // of 0.004 therefore rounds to 0.00 and fails unless iSerialNo is positive.
                strQry.AppendFormat("CASE WHEN ((ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0) > 0) OR (tCore_Data_{0}.iSerialNo > 0)) THEN 1 ELSE 0 END as ValidInvValue,", iNextYear);
                // Reverse charge is decided only by product category 4. It is reported both as
                // 'Y'/'N' and as 1/0.
                strQry.AppendFormat("CASE WHEN (vmCore_Product.ProductCategory = 4) THEN 'Y' ELSE 'N' END as ReverseCharge,CASE WHEN (vmCore_Product.ProductCategory = 4) THEN 1 ELSE 0 END as iRevChrg,");

                // In transaction-currency mode the amounts are reported exactly as stored. The
                // else branch multiplies every amount, though never a rate, by the line's exchange
                // rate, which defaults to 1 when no FX row joins. Each mode picks one of four
                // shapes: IGST with CGST/SGST, IGST only, CGST and SGST only, or none mapped.
                if(objPref.bReportTransCurrency)
                {
                    if ((!string.IsNullOrEmpty(strCGST) || !string.IsNullOrEmpty(strSGST)) && !string.IsNullOrEmpty(strIGST))
                    {
                        // Each amount column is derived from its rate column by replacing "Input"
                        // with "Val" in the reference. A mapped rate column is therefore expected
                        // to have a sibling amount column named that way in the same table.
                        strQry.AppendFormat("CAST(ISNULL(" + strIGST + ",0) as decimal(20,2)) IGST,CAST((ISNULL(" + strIGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + strCGST + ",0) as decimal(20,2)) CGST,CAST((ISNULL(" + strCGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + strSGST + ",0) as decimal(20,2)) SGST,CAST((ISNULL(" + strSGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) SGSTAmount,");
                        // Rate is the IGST rate when it is positive, otherwise CGST plus SGST. The
                        // sum is taken at three decimals and then rounded to two, so 2.5 + 2.5
                        // gives 5.00 and 0.125 + 0.125 gives 0.25.
                        strQry.AppendFormat("CASE WHEN (ISNULL(" + strIGST + ",0) > 0) THEN CAST(ISNULL(" + strIGST + ",0) as decimal(20,2)) ELSE CAST(CAST((CAST(ISNULL(" + strCGST + ",0) as decimal(10,3)) + CAST(ISNULL(" + strSGST + ",0) as decimal(10,3))) as decimal(20,2)) as decimal(20,2)) END as Rate,");
                        // ValidRate is 1 only when the effective rate equals one entry of a fixed
                        // list. The CGST+SGST sum is compared at three decimals, so 0.05 + 0.05 =
                        // 0.100 matches 0.10, while 4.000 matches nothing and yields 0.
                        strQry.AppendFormat("CASE WHEN (ISNULL(" + strIGST + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + strIGST + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN (CAST((CAST(ISNULL(" + strCGST + ", 0) as decimal(20,3)) + CAST(ISNULL(" + strSGST + ", 0) as decimal(20,3))) as decimal(20,3)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");

                        if (string.IsNullOrEmpty(strTaxable))
                        {
                            // Without a mapped taxable column, the taxable value is
                            // back-calculated as 100 / SUM(rate) × SUM(amount). For example, IGST
                            // at 5 with 25 tax gives 100/5 × 25 = 500, and CGST 2.5 + SGST 2.5
                            // with 25 + 25 tax gives 100/5 × 50 = 1000. NULLIF turns a zero rate
                            // sum or zero tax into NULL, so the result becomes 0 instead of a
                            // divide-by-zero error.
                            strQry.AppendFormat("CASE WHEN (ISNULL(" + strIGST + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + strIGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strCGST + ") as decimal(20, 2)) + cast(SUM(" + strSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + strCGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + strSGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,");
                            // A line whose three rates add to zero uses the absolute line amount
                            // as its invoice value. Otherwise the invoice value is the absolute
                            // tax amount plus the back-calculated taxable value, so the IGST
                            // example gives 25 + 500 = 525.
                            strQry.AppendFormat("CASE WHEN ((ISNULL(" + strIGST + ",0) + ISNULL(" + strCGST + ",0) + ISNULL(" + strSGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE(CASE WHEN (ISNULL(" + strIGST + ",0) > 0) THEN ISNULL(ABS(CAST((ABS(ISNULL(" + strIGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + strIGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST((ABS(ISNULL(" + strCGST.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + strSGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strCGST + ") as decimal(20, 2)) + cast(SUM(" + strSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + strCGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + strSGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iNextYear);
                        }
                        else
                        {
                            // With a taxable column mapped, the invoice value is tax plus that
                            // column's amount taken directly. A line with 18 tax and 100 taxable
                            // gives 118, and zero-rate lines still fall back to the absolute line
                            // amount.
                            strQry.AppendFormat("CASE WHEN ((ISNULL(" + strIGST + ",0) + ISNULL(" + strCGST + ",0) + ISNULL(" + strSGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + strIGST + ",0) > 0) THEN ISNULL(ABS(CAST((ABS(ISNULL(" + strIGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(" + strTaxable.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST((ABS(ISNULL(" + strCGST.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + strSGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST(ISNULL(" + strTaxable.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iNextYear);
                        }
                        // Every raw expression used outside an aggregate is recorded here so that
                        // the GROUP BY can repeat it. The query groups by body line while also
                        // using SUM, and omitting an expression would make the server reject the
                        // query.
                        strQrySelect = strQrySelect + ",ISNULL(" + strIGST + ",0),ISNULL(" + strCGST + ",0),ISNULL(" + strSGST + ",0),ISNULL(" + strIGST.Replace("Input", "Val") + ",0),ISNULL(" + strCGST.Replace("Input", "Val") + ",0),ISNULL(" + strSGST.Replace("Input", "Val") + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(strIGST))
                    {
                        // With only IGST mapped, the CGST and SGST columns are constant zeros and
                        // the rate and its validity come from IGST alone.
                        strQry.AppendFormat("CAST(ISNULL(" + strIGST + ",0) as decimal(20,2)) IGST,CAST((ISNULL(" + strIGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        strQry.AppendFormat("CAST(ISNULL(" + strIGST + ",0) as decimal(20,2)) Rate,");
                        strQry.AppendFormat("CASE WHEN (CAST(ISNULL(" + strIGST + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");

                        if (string.IsNullOrEmpty(strTaxable))
                        {
                            strQry.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + strIGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,");
                            // A zero IGST rate falls back to the absolute line amount. Otherwise
                            // the invoice value is the tax plus the back-calculated base, so 5%
                            // with 25 tax gives 525.
                            strQry.AppendFormat("CASE WHEN (ISNULL(" + strIGST + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + strIGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + strIGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iNextYear);
                        }
                        else
                        {
                            strQry.AppendFormat("CASE WHEN (ISNULL(" + strIGST + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + strIGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(" + strTaxable.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END as InvValue,", iNextYear);
                        }
                        strQrySelect = strQrySelect + ",ISNULL(" + strIGST + ",0),ISNULL(" + strIGST.Replace("Input", "Val") + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(strCGST) && !string.IsNullOrEmpty(strSGST))
                    {
                        // With only CGST and SGST mapped, IGST is reported as zero and Rate is the
                        // rounded sum of the two intra-state rates.
                        strQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + strCGST + ",0) as decimal(20,2)) CGST,CAST((ISNULL(" + strCGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + strSGST + ",0) as decimal(20,2)) SGST,CAST((ISNULL(" + strSGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) SGSTAmount,");
                        strQry.Append("CAST(CAST((CAST(ISNULL(" + strCGST + ",0) as decimal(10,3)) + CAST(ISNULL(" + strSGST + ",0) as decimal(10,3))) as decimal(20,2)) as decimal(20,2)) Rate,");
                        strQry.Append("CASE WHEN (CAST((CAST(ISNULL(" + strCGST + ", 0) as decimal(20,3)) + CAST(ISNULL(" + strSGST + ", 0) as decimal(20,3))) as decimal(20,3)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");

                        if (string.IsNullOrEmpty(strTaxable))
                        {
                            strQry.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strCGST + ") as decimal(20, 2)) + cast(SUM(" + strSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + strCGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + strSGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,");
                            // A zero combined rate falls back to the line amount. CGST 9 + SGST 9
                            // with 9 + 9 tax gives 100/18 × 18 = 100 base, plus 18 tax, for 118.
                            strQry.AppendFormat("CASE WHEN ((ISNULL(" + strCGST + ",0) + ISNULL(" + strSGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + strCGST.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + strSGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strCGST + ") as decimal(20, 2)) + cast(SUM(" + strSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + strCGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + strSGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iNextYear);
                        }
                        else
                        {
                            strQry.AppendFormat("CASE WHEN ((ISNULL(" + strCGST + ",0) + ISNULL(" + strSGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE ISNULL(ABS(CAST((ABS(ISNULL(" + strCGST.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + strSGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(" + strTaxable.Replace("Input", "Val") + ",0)) as decimal(20, 2)), 0) END as InvValue,", iNextYear);
                        }
                        strQrySelect = strQrySelect + ",ISNULL(" + strCGST + ",0),ISNULL(" + strSGST + ",0),ISNULL(" + strCGST.Replace("Input", "Val") + ",0),ISNULL(" + strSGST.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        // When no rate column is mapped, every tax column, Rate and TaxableValue
                        // are zero and ValidRate is 0. The column order differs from the other
                        // branches, so consumers must read these columns by name.
                        strQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        strQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate, CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue,");
                    }

                    if (!string.IsNullOrEmpty(strTaxable))
                    {
                        // A mapped taxable column is reported as TaxableValue directly. Its
                        // expression joins the GROUP BY list like every other raw column.
                        strQry.AppendFormat("CAST((ISNULL(" + strTaxable.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) TaxableValue,");
                        strQrySelect = strQrySelect + ",ISNULL(" + strTaxable.Replace("Input", "Val") + ",0)";
                    }
                    else if (string.IsNullOrEmpty(strCGST) && string.IsNullOrEmpty(strSGST) && string.IsNullOrEmpty(strIGST) && string.IsNullOrEmpty(strTaxable))
                    {
                        strQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ");
                    }

                    // RoundOff is read from the column only when the round-off mapping had iHBSFM
                    // 4. bFooterRoundOff tells the consumer whether the RoundOff value is real (1)
                    // or a placeholder zero (0).
                    if (bRnd)
                    {
                        if (!string.IsNullOrEmpty(strRoundOff))
                        {
                            strQry.AppendFormat("CAST(ISNULL(" + strRoundOff.Replace("Input", "Val") + ",0) as decimal(20,2)) RoundOff,");
                            strQrySelect = strQrySelect + ",ISNULL(" + strRoundOff.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            strQry.Append("CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                        }
                        strQry.Append("1 bFooterRoundOff,");
                    }
                    else
                    {
                        strQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) RoundOff, ");
                        strQry.Append("0 bFooterRoundOff,");
                    }
                    if (!string.IsNullOrEmpty(strOtherChg))
                    {
                        // A direct read takes the mapped other-charges column from the current
                        // row.
                        if (bOtherChg)
                        {
                            strQry.AppendFormat("CAST(ISNULL(" + strOtherChg.Replace("Input", "Val") + ",0) as decimal(20,2)) OtherCharges,");
                            strQrySelect = strQrySelect + ",ISNULL(" + strOtherChg.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            // The summed form totals the other-charges amount over every body line
                            // of the same voucher through a correlated subquery. When the mapped
                            // table is the body screen-data table for this year, its name is
                            // rewritten to the subquery alias idoth. The header id is then added
                            // to the grouping because the subquery refers to it.
                            strQry.AppendFormat("(select CAST(ISNULL(SUM(" + strOtherChg.Replace("tCore_IndtaBodyScreenData_" + iNextYear.ToString(), "idoth").Replace("Input", "Val") + "), 0) as decimal(20,2)) from tCore_Data_{0} dataoth JOIN tCore_IndtaBodyScreenData_{0} idoth ON idoth.iBodyId = dataoth.iBodyId WHERE dataoth.iHeaderId = tCore_Header_{0}.iHeaderId) OtherCharges,", iNextYear);
                            strQrySelect = strQrySelect + ",tCore_Header_" + iNextYear + ".iHeaderId";
                        }
                    }
                    else
                    {
                        strQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) OtherCharges, ");
                    }
                    // bFooterOthChg follows only the iHBSFM 4 flag. It can be 1 while OtherCharges
                    // is 0 when no column name was set.
                    if (bOtherChg)
                    {
                        strQry.Append("1 bFooterOthChg,");
                    }
                    else
                    {
                        strQry.Append("0 bFooterOthChg,");
                    }
                    if (!string.IsNullOrEmpty(strDiscount))
                    {
                        if (bDisc)
                        {
                            // The stored discount is sign-flipped, so a stored -50 is reported as
                            // 50 and a stored 50 as -50.
                            strQry.AppendFormat("CAST(ISNULL(" + strDiscount.Replace("Input", "Val") + ",0)  * -1 as decimal(20,2)) Discount,");
                            strQrySelect = strQrySelect + ",ISNULL(" + strDiscount.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            strQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                        }
                    }
                    else
                    {
                        strQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                    }
                    if (bDisc)
                    {
                        strQry.Append("1 bFooterDiscount,");
                    }
                    else
                    {
                        strQry.Append("0 bFooterDiscount,");
                    }
                    // Collects one amount term per mapped cess kind: cess, non-ad-valorem cess,
                    // state cess and state non-ad-valorem cess. Cess is their sum, so amounts of
                    // 10 and 4 give a Cess of 14. CessRate and StateCesRate report only the two
                    // rate columns.
                    List<string> lstCes = new List<string>();
                    if (!string.IsNullOrEmpty(strCs))
                    {
                        lstCes.Add("CAST(ISNULL(" + strCs.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        strQry.Append("CAST(ISNULL(" + strCs + ",0) as decimal(20,2)) CessRate,");
                        strQrySelect = strQrySelect + ",ISNULL(" + strCs + ",0),ISNULL(" + strCs.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        strQry.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                    }
                    if (!string.IsNullOrEmpty(strCsNA))
                    {
                        lstCes.Add("CAST(ISNULL(" + strCsNA.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        strQrySelect = strQrySelect + ",ISNULL(" + strCsNA.Replace("Input", "Val") + ",0)";
                    }
                    if (!string.IsNullOrEmpty(strStateCs))
                    {
                        lstCes.Add("CAST(ISNULL(" + strStateCs.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        strQry.Append("CAST(ISNULL(" + strStateCs + ",0) as decimal(20,2)) StateCesRate,");
                        strQrySelect = strQrySelect + ",ISNULL(" + strStateCs + ",0),ISNULL(" + strStateCs.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        strQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,");
                    }
                    if (!string.IsNullOrEmpty(strStateCsNA))
                    {
                        lstCes.Add("CAST(ISNULL(" + strStateCsNA.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        strQrySelect = strQrySelect + ",ISNULL(" + strStateCsNA.Replace("Input", "Val") + ",0)";
                    }
                    // With no cess mapped, Cess is a constant zero. This keeps the column present
                    // in every result shape.
                    if (lstCes.Count > 0)
                    {
                        string sCSS = "(" + string.Join(" + ", lstCes) + ")";
                        strQry.AppendFormat("{0} Cess,", sCSS);
                    }
                    else
                    {
                        strQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess,");
                    }
                    // The exchange rate is grouped on in both currency modes, so lines that
                    // otherwise match but carry different rates stay separate rows.
                    strQrySelect = strQrySelect + ",mCurrency.fExchangeRate";
                }
                else
                {
                    if ((!string.IsNullOrEmpty(strCGST) || !string.IsNullOrEmpty(strSGST)) && !string.IsNullOrEmpty(strIGST))
                    {
                        // This branch converts amounts into the base currency by multiplying by
                        // the line's exchange rate, using 1 when no FX row exists. Rates stay as
                        // stored, so a 5% rate with 25 tax at an exchange rate of 2 reports IGST
                        // 5.00 and IGSTAmount 50.00.
                        strQry.AppendFormat("CAST(ISNULL(" + strIGST + ",0) as decimal(20,2)) IGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strIGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + strCGST + ",0) as decimal(20,2)) CGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strCGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + strSGST + ",0) as decimal(20,2)) SGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strSGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) SGSTAmount,");
                        strQry.AppendFormat("CASE WHEN (ISNULL(" + strIGST + ",0) > 0) THEN CAST(ISNULL(" + strIGST + ",0) as decimal(20,2)) ELSE CAST(CAST((CAST(ISNULL(" + strCGST + ",0) as decimal(10,3)) + CAST(ISNULL(" + strSGST + ",0) as decimal(10,3))) as decimal(20,2)) as decimal(20,2)) END as Rate,");
                        strQry.AppendFormat("CASE WHEN (ISNULL(" + strIGST + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + strIGST + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN (CAST((CAST(ISNULL(" + strCGST + ", 0) as decimal(20,3)) + CAST(ISNULL(" + strSGST + ", 0) as decimal(20,3))) as decimal(20,3)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");

                        if (string.IsNullOrEmpty(strTaxable))
                        {
                            // The exchange rate is applied to the summed tax before the
                            // back-calculation. With 5% rate, 25 tax and a rate of 2, this gives
                            // 100/5 × 50 = 1000 base.
                            strQry.AppendFormat("CASE WHEN (ISNULL(" + strIGST + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strIGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strCGST + ") as decimal(20, 2)) + cast(SUM(" + strSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strCGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strSGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,");
                            // The zero-rate fallback still uses the unconverted absolute line
                            // amount. Taxed lines add the converted tax to the converted
                            // back-calculated base, so the example above gives 50 + 1000 = 1050.
                            strQry.AppendFormat("CASE WHEN ((ISNULL(" + strIGST + ",0) + ISNULL(" + strCGST + ",0) + ISNULL(" + strSGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE(CASE WHEN (ISNULL(" + strIGST + ",0) > 0) THEN ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strIGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strIGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strCGST.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strSGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strCGST + ") as decimal(20, 2)) + cast(SUM(" + strSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strCGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strSGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iNextYear);
                        }
                        else
                        {
                            // With a mapped taxable column, both the tax and the taxable amount
                            // are multiplied by the exchange rate before they are added.
                            strQry.AppendFormat("CASE WHEN ((ISNULL(" + strIGST + ",0) + ISNULL(" + strCGST + ",0) + ISNULL(" + strSGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + strIGST + ",0) > 0) THEN ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strIGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strTaxable.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strCGST.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strSGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strTaxable.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0) END) END as InvValue,", iNextYear);
                        }
                        strQrySelect = strQrySelect + ",ISNULL(" + strIGST + ",0),ISNULL(" + strCGST + ",0),ISNULL(" + strSGST + ",0),ISNULL(" + strIGST.Replace("Input", "Val") + ",0),ISNULL(" + strCGST.Replace("Input", "Val") + ",0),ISNULL(" + strSGST.Replace("Input", "Val") + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(strIGST))
                    {
                        strQry.AppendFormat("CAST(ISNULL(" + strIGST + ",0) as decimal(20,2)) IGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strIGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        strQry.AppendFormat("CAST(ISNULL(" + strIGST + ",0) as decimal(20,2)) Rate,");
                        strQry.AppendFormat("CASE WHEN (CAST(ISNULL(" + strIGST + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");

                        if (string.IsNullOrEmpty(strTaxable))
                        {
                            strQry.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strIGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,");
                            // A zero IGST rate falls back to the line amount. Otherwise the
                            // converted IGST tax is added to the converted back-calculated base.
                            strQry.AppendFormat("CASE WHEN (ISNULL(" + strIGST + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strIGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strIGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iNextYear);
                        }
                        else
                        {
                            strQry.AppendFormat("CASE WHEN (ISNULL(" + strIGST + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strIGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strTaxable.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END as InvValue,", iNextYear);
                        }
                        strQrySelect = strQrySelect + ",ISNULL(" + strIGST + ",0),ISNULL(" + strIGST.Replace("Input", "Val") + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(strCGST) && !string.IsNullOrEmpty(strSGST))
                    {
                        // Only the CGST and SGST amounts are converted. IGST is a constant zero in
                        // this shape.
                        strQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + strCGST + ",0) as decimal(20,2)) CGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strCGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + strSGST + ",0) as decimal(20,2)) SGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strSGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) SGSTAmount,");
                        strQry.Append("CAST(CAST((CAST(ISNULL(" + strCGST + ",0) as decimal(10,3)) + CAST(ISNULL(" + strSGST + ",0) as decimal(10,3))) as decimal(20,2)) as decimal(20,2)) Rate,");
                        strQry.Append("CASE WHEN (CAST((CAST(ISNULL(" + strCGST + ", 0) as decimal(20,3)) + CAST(ISNULL(" + strSGST + ", 0) as decimal(20,3))) as decimal(20,3)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");

                        if (string.IsNullOrEmpty(strTaxable))
                        {
                            strQry.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strCGST + ") as decimal(20, 2)) + cast(SUM(" + strSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strCGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strSGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,");
                            // The converted intra-state tax plus the converted back-calculated
                            // base makes the invoice value. A zero combined rate uses the line
                            // amount instead.
                            strQry.AppendFormat("CASE WHEN ((ISNULL(" + strCGST + ",0) + ISNULL(" + strSGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strCGST.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strSGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strCGST + ") as decimal(20, 2)) + cast(SUM(" + strSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strCGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strSGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iNextYear);
                        }
                        else
                        {
                            strQry.AppendFormat("CASE WHEN ((ISNULL(" + strCGST + ",0) + ISNULL(" + strSGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strCGST.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strSGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strTaxable.Replace("Input", "Val") + ", 0) as decimal(20, 2)), 0) END as InvValue,", iNextYear);
                        }
                        strQrySelect = strQrySelect + ",ISNULL(" + strCGST + ",0),ISNULL(" + strSGST + ",0),ISNULL(" + strCGST.Replace("Input", "Val") + ",0),ISNULL(" + strSGST.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        strQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        strQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate, CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue,");
                    }

                    if (!string.IsNullOrEmpty(strTaxable))
                    {
                        // The mapped taxable amount is converted with the same exchange-rate rule
                        // as the tax amounts.
                        strQry.AppendFormat("CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strTaxable.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) TaxableValue,");
                        strQrySelect = strQrySelect + ",ISNULL(" + strTaxable.Replace("Input", "Val") + ",0)";
                    }
                    else if (string.IsNullOrEmpty(strCGST) && string.IsNullOrEmpty(strSGST) && string.IsNullOrEmpty(strIGST) && string.IsNullOrEmpty(strTaxable))
                    {
                        strQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ");
                    }

                    if (bRnd)
                    {
                        if (!string.IsNullOrEmpty(strRoundOff))
                        {
                            // Round off, other charges and discount follow the same rules as the
                            // transaction-currency branch, with each amount multiplied by the
                            // exchange rate.
                            strQry.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strRoundOff.Replace("Input", "Val") + ",0) as decimal(20,2)) RoundOff,");
                            strQrySelect = strQrySelect + ",ISNULL(" + strRoundOff.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            strQry.Append("CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                        }
                        strQry.Append("1 bFooterRoundOff,");
                    }
                    else
                    {
                        strQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) RoundOff, ");
                        strQry.Append("0 bFooterRoundOff,");
                    }
                    if (!string.IsNullOrEmpty(strOtherChg))
                    {
                        if (bOtherChg)
                        {
                            strQry.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strOtherChg.Replace("Input", "Val") + ",0) as decimal(20,2)) OtherCharges,");
                            strQrySelect = strQrySelect + ",ISNULL(" + strOtherChg.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            // The per-voucher other-charges sum is multiplied by the exchange rate
                            // of the outer row, not the rate of each summed line.
                            strQry.AppendFormat("(select CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(SUM(" + strOtherChg.Replace("tCore_IndtaBodyScreenData_" + iNextYear.ToString(), "idoth").Replace("Input", "Val") + "), 0) as decimal(20,2)) from tCore_Data_{0} dataoth JOIN tCore_IndtaBodyScreenData_{0} idoth ON idoth.iBodyId = dataoth.iBodyId WHERE dataoth.iHeaderId = tCore_Header_{0}.iHeaderId) OtherCharges,", iNextYear);
                            strQrySelect = strQrySelect + ",tCore_Header_" + iNextYear + ".iHeaderId";
                        }
                    }
                    else
                    {
                        strQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) OtherCharges, ");
                    }
                    if (bOtherChg)
                    {
                        strQry.Append("1 bFooterOthChg,");
                    }
                    else
                    {
                        strQry.Append("0 bFooterOthChg,");
                    }
                    if (!string.IsNullOrEmpty(strDiscount))
                    {
                        if (bDisc)
                        {
                            // The discount is converted and then sign-flipped, so a stored -50 at
                            // an exchange rate of 2 reports 100.
                            strQry.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strDiscount.Replace("Input", "Val") + ",0)  * -1 as decimal(20,2)) Discount,");
                            strQrySelect = strQrySelect + ",ISNULL(" + strDiscount.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            strQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                        }
                    }
                    else
                    {
                        strQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                    }
                    if (bDisc)
                    {
                        strQry.Append("1 bFooterDiscount,");
                    }
                    else
                    {
                        strQry.Append("0 bFooterDiscount,");
                    }
                    // Each cess term is converted separately before summing. Cess amounts of 10
                    // and 4 at an exchange rate of 2 give a Cess of 28.
                    List<string> lstCessFX = new List<string>();
                    if (!string.IsNullOrEmpty(strCs))
                    {
                        lstCessFX.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strCs.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        strQry.Append("CAST(ISNULL(" + strCs + ",0) as decimal(20,2)) CessRate,");
                        strQrySelect = strQrySelect + ",ISNULL(" + strCs + ",0),ISNULL(" + strCs.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        strQry.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                    }
                    if (!string.IsNullOrEmpty(strCsNA))
                    {
                        lstCessFX.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strCsNA.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        strQrySelect = strQrySelect + ",ISNULL(" + strCsNA.Replace("Input", "Val") + ",0)";
                    }
                    if (!string.IsNullOrEmpty(strStateCs))
                    {
                        lstCessFX.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strStateCs.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        strQry.Append("CAST(ISNULL(" + strStateCs + ",0) as decimal(20,2)) StateCesRate,");
                        strQrySelect = strQrySelect + ",ISNULL(" + strStateCs + ",0),ISNULL(" + strStateCs.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        strQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,");
                    }
                    if (!string.IsNullOrEmpty(strStateCsNA))
                    {
                        lstCessFX.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strStateCsNA.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        strQrySelect = strQrySelect + ",ISNULL(" + strStateCsNA.Replace("Input", "Val") + ",0)";
                    }
                    if (lstCessFX.Count > 0)
                    {
                        string sCSS = "(" + string.Join(" + ", lstCessFX) + ")";
                        strQry.AppendFormat("{0} Cess,", sCSS);
                    }
                    else
                    {
                        strQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess,");
                    }
                    strQrySelect = strQrySelect + ",mCurrency.fExchangeRate";
                }
                // State and iState come from the book account's GST state, not the place of
                // supply. A state id of 0 or NULL yields an empty State text. This fragment ends
                // without a comma.
                strQry.AppendFormat("CASE WHEN (ISNULL(bookac.GSTStateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS State, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as iState ");

                // The caller's extra columns follow iState directly, so sColumns must begin with
                // its own comma. It also passes through AppendFormat, so any literal braces in it
                // must be doubled. When it is blank, a lone comma keeps the list well-formed.
                if (sColumns.Trim() != "")
                {
                    strQry.AppendFormat(sColumns + ",");
                }
                else
                {
                    strQry.Append(",");
                }

                // Quantity and gross are reported as absolute values rounded to two decimals.
                // Missing item data gives 0.
                strQry.AppendFormat("ISNULL(vmCore_Product.HSNSAC, '') HSN,ISNULL(vmCore_Product.sName, '') Product,ISNULL(vmCore_Product.sCode, '') ProductCode,ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantity) as decimal(20, 2)),0) Quantity,ISNULL(CAST(ABS(tCore_Indta_{0}.mGross) as decimal(20, 2)),0) Gross,", iNextYear);
                // Maps the body TypeofPurchase to a label. NULL is treated as 0, and any value
                // outside 0–5 is labelled 'Ineligible Credit Section 17(5)'.
                strQry.AppendFormat("CASE WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN" +
                    "(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN" +
                    "(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ");
                // iITCAvbl is 1 only for purchase type 3, labelled 'Taxable Supply(T4)'.
                strQry.AppendFormat("CASE WHEN (ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 1 ELSE 0 END as iITCAvbl,");
                // FiledDate is selected only when the voucher type defines that header field,
                // because the header data table would otherwise lack the column. The field is then
                // also added to the caller's grouping list so the GROUP BY stays complete.
                if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "FiledDate", 1, ref strCon))  //  FiledDate
                {
                    strQry.AppendFormat("ISNULL(theader.FiledDate, '') FiledDate,");
                    sColumnsGroupBy += " ,theader.FiledDate";
                }
                else
                {
                    strQry.AppendFormat("'' FiledDate,");
                }
                // Ends the SELECT list with fixed constants. No comma follows, because FROM comes
                // next.
                strQry.Append("'Inward Supply' NatureofDocument,1 iStatus");
                strQry.AppendFormat(" ");

                // Header, body data, voucher definition and item rows are inner joined, so a body
                // line without an item row is dropped. All other lookups are left joins that leave
                // NULLs, which the ISNULL wrappers above turn into defaults.
                strQry.AppendFormat(" FROM tCore_Header_{0}", iNextYear);
                strQry.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iNextYear);
                strQry.AppendFormat(" JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iNextYear);
                // The per-voucher-type header and body field tables are named with both the
                // voucher type and the year, giving a name such as tCore_HeaderData<type>_<year>.
                strQry.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVoucherType, iNextYear);
                strQry.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", iVoucherType, iNextYear);
                // In sub-ledger mode the party comes from the sub-ledger view, matched through the
                // body tag column iTag50. Otherwise it comes from the account view through the
                // line's book number. Either way it is aliased bookac, so every later reference
                // works unchanged.
                if (bSubLedger)
                {
                    strQry.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", iNextYear);
                    strQry.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", iNextYear, 50);
                }
                else
                {
                    strQry.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iBookNo", iNextYear);
                }
                // vAcct is the line's own account code, reported as the sales/purchase account.
                strQry.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iCode", iNextYear);
                // The place-of-supply state is joined on the same header field chosen for the
                // SELECT, so PlaceofSupply and its TIN always describe the same state.
                if (bValidateGSTIN)
                    strQry.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.GSTINState");
                else
                    strQry.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.PlaceofSupply");
                strQry.AppendFormat(" LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = bookac.GSTStateName");
                strQry.AppendFormat(" JOIN tCore_Indta_{0} ON tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId", iNextYear);
                strQry.AppendFormat(" LEFT JOIN tCore_IndtaBodyScreenData_{0} ON tCore_IndtaBodyScreenData_{0}.iBodyId = tCore_Data_{0}.iBodyId", iNextYear);
                strQry.AppendFormat(" LEFT JOIN tCore_IndtaFooterScreenData_{0} ON tCore_IndtaFooterScreenData_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iNextYear);
                // Each line joins at most its own FX row by body id. Lines without one get a NULL
                // rate, which the expressions replace with 1.
                strQry.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", iNextYear);
                strQry.AppendFormat(" LEFT JOIN vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{0}.iProduct", iNextYear);

                // The date predicate is spliced in unchanged and the voucher type is fixed. Both
                // are required, so an empty sSEDate would leave "WHERE  AND" and break the query.
                strQry.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2} ", sSEDate, iNextYear, iVoucherType);
                // Only lines with authorisation status 1 on headers with bVersion 0 and bSuspended
                // 0 are read.
                strQry.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0 ", iNextYear);
                // Rows whose account, product or book account has a non-zero iTreeId are excluded.
                // A missing join counts as 0 and passes.
                strQry.AppendFormat(" AND (ISNULL(vAcct.iTreeId, 0) = 0) AND (ISNULL(vmCore_Product.iTreeId, 0) = 0) AND (ISNULL(bookac.iTreeId, 0) = 0)");

                // For reverse-charge unregistered-dealer reporting outside the 2B mode, vouchers
                // whose "abbreviation:number" key appears in the self-invoice subquery are
                // excluded. That subquery must return a single text column in the same form. An
                // empty subquery adds no filter.
                if (!bGSTR2B && sBType == "Reverse Charge (UR Dealer)")
                {
                    sQryGFO = GetG2SelfInvoicesQry(iCompId, false, sSEDate, sCustFilterQry, ref strCon);

                    if (!string.IsNullOrEmpty(sQryGFO))
                    {
                        strQry.AppendFormat(" and (cCore_Vouchers_{0}.sAbbr + ':' + tCore_Header_{0}.sVoucherNo) NOT IN ( " + sQryGFO + " ) ", iNextYear);
                    }
                }
                // The customer filter and sCondition are appended as raw text. Each must carry its
                // own leading AND or OR, and sCondition gets no separating space.
                if (sCustFilterQry != "")
                {
                    strQry.AppendFormat(" " + sCustFilterQry + "");
                }
                strQry.AppendFormat(sCondition + "");
                // A non-negative purchase type restricts rows to that TypeofPurchase, with NULL
                // treated as 0. The default of -1 skips the filter.
                if (iTypeofPurchase > -1)
                {
                    strQry.Append(" and ISNULL(tbody.TypeofPurchase, 0) = " + iTypeofPurchase);
                }

                // Grouping starts with the body id, so rows come out per body line. Every other
                // plain column or raw expression in the SELECT list is also listed here, which the
                // server requires alongside the SUM aggregates.
                strQry.AppendFormat(" GROUP BY tCore_Data_{0}.iBodyId,tCore_Header_{0}.iGSTFlag,cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate,tCore_Data_{0}.mAmount2,tCore_Data_{0}.iSerialNo,", iNextYear);
                strQry.AppendFormat("bookac.iAccountType,vmCore_Product.ProductCategory,vmCore_Product.iProductType,vmCore_Product.iDefaultBaseUnitName,", iNextYear);
                strQry.AppendFormat("vAcct.sName,bookac.sCode,bookac.sEMail,vAcct.sCode,bookac.GSTStateName,vAcctState.TIN,", iNextYear);
                // The grouping columns follow the same bValidateGSTIN choice as the SELECT list,
                // so vendor name, GSTIN and state columns stay consistent with what was selected.
                if (bValidateGSTIN)
                {
                    strQry.AppendFormat("theader.GSTIN,bookac.GSTIN,theader.GSTINState,theader.VendorName,vState.TIN,", iNextYear);
                }
                else
                {
                    strQry.AppendFormat("bookac.GSTIN,theader.PlaceofSupply,bookac.sName,vState.TIN,", iNextYear);
                }
                strQry.AppendFormat("vmCore_Product.HSNSAC,vmCore_Product.sName,vmCore_Product.sCode,tCore_Indta_{0}.fQuantity,tCore_Indta_{0}.mGross,tbody.TypeofPurchase,bookac.TypeofTaxpayers", iNextYear);
                // strQrySelect always begins with a comma in practice. The check guards the join
                // between the fixed list and the collected expressions.
                strQry.AppendFormat(strQrySelect.Trim().StartsWith(",") ? strQrySelect : "," + strQrySelect);
                if (!string.IsNullOrEmpty(sColumnsGroupBy))
                {
                    // The caller's grouping text, possibly extended with FiledDate above, is
                    // appended with one leading comma. It must cover the extra columns given in
                    // sColumns.
                    strQry.AppendFormat(sColumnsGroupBy.Trim().StartsWith(",") ? sColumnsGroupBy : "," + sColumnsGroupBy);
                }
                // Rows are ordered by voucher number text and then body id, so the lines of one
                // voucher stay together in entry order.
                strQry.AppendFormat(" ORDER BY tCore_Header_{0}.sVoucherNo,tCore_Data_{0}.iBodyId", iNextYear);
                strQry1 = strQry.ToString();
                // strCon is passed by reference and carries back the query error text when GetData
                // returns null. That text becomes strError below.
                DataSet ds = objBLReg.GetData(strQry1, ref strCon, iCompId);
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        // Only the first table is used. A DataSet with no tables leaves the
                        // initial empty DataTable as the result.
                        dt = ds.Tables[0];
                    }
                }
                else
                {
                    // Logs the failure to the log file with a timestamp, copies the error text to
                    // strError and returns null. Callers therefore have to check for null before
                    // reading rows.
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR2] GetG2InvoicesforInwardSupplies - Query Error : " + strCon);
                    strError = strCon;
                    dt = null;
                }
                return dt;
            }
            catch (Exception ex)
            {
                // Any exception while building or running the query, such as a mapping list
                // without the expected entries, is logged and returned as a null result. The
                // message is placed in strError.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR2] GetG2InvoicesforInwardSupplies - Query Error : " + ex.Message.ToString());
                strError = ex.Message;
                return null;
            }
        }
    }
}
