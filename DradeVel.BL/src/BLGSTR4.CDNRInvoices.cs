/*
 * Builds and runs one SQL Server query that lists the notes of a single voucher type together with
 * the invoice each note adjusts, with GST rates, tax amounts, taxable and invoice values, party,
 * product and place-of-supply details. First it turns the lstVMD tax mappings into column names
 * suffixed with the year id. It then builds an inner grouped query in one of two shapes: a
 * line-level shape for voucher types returned by GetVTypesByBaseVType, or a shape that works out
 * rates from the body tax amounts. While the select list grows, the string sKey grows with it, so
 * that every expression outside an aggregate also reaches the GROUP BY. An outer query names the
 * inner result a, joins the adjusted voucher type by its abbreviation, adds computed columns and
 * sorts by place of supply. The first table that objBLReg.GetData returns is the result; on
 * failure the method returns null and sets strError.
 */
using System;
using System.Data;
using System.Text;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using System.Collections.Generic;
using FControls;
using Focus.Masters.BL;
using Focus.Transactions.BL;
using System.Linq;

namespace DradeVel.BL
{
    public partial class BLGSTR4
    {
        /// <summary>
        /// Returns one row per grouped voucher line of type iVoucherType that passes sSEDate and
        /// the filters, or null when the query fails. sCustFilterQry, sCondition, sColumns and
        /// sColumnsGroupBy are pasted into the SQL unchanged through StringBuilder.AppendFormat, so
        /// each must be a valid SQL fragment and must not contain curly braces, which AppendFormat
        /// would read as format items and throw on. The objects in lstVMD are changed in place:
        /// their parameter names are trimmed.
        /// </summary>
        public DataTable GetGSTR4CDNRInvoicesforInwardOutwardSupplies(int iCompId, bool bSubLedger, int iVoucherType, string sBType, List<GSTFieldsMapping> lstVMD, string sSEDate, int iTag, int CurSelId, string sCustFilterQry, string sCondition, int iSec, string sTbljoin, string sColumns, string sColumnsGroupBy, int iEnableCrDrBodyFldsQuery, bool bReportUOM, ref string strError, bool bValidateGSTIN = false, int iShipAddIsASeperateMaster = 0)
        {
            // The helper calls write their error text here through ref. It is copied to strError
            // only on the path where GetData fails, so an error reported by a helper does not by
            // itself stop the query.
            string sErrMsg = string.Empty;
            DataTable dtResult = new DataTable();

            try
            {
                string sKey = string.Empty, sRate = string.Empty, sTable = string.Empty, sTaxType = string.Empty, sIGSTColName = string.Empty, sCGSTColName = string.Empty, sSGSTColName = string.Empty,
                sTaxableValColName = string.Empty, sRoundOffColName = string.Empty, sCessColName = string.Empty, sCessJoin = string.Empty, sManualIncludeTax = "NO", sAutoIncludeTax = "NO",
                sBodyIncludeTax = "NO", sQry = string.Empty; ;
                StringBuilder sbQry = new StringBuilder();
                // Year id that is appended to every year-partitioned table name below; for
                // example, iYearId 7 turns the header table into tCore_Header_7.
                int iYearId = GetiYearID.iYearID;

                // Purchase credit and debit notes never use the separate shipping master, whatever
                // the argument says, so the shipping columns, the shipping join and the shipping
                // GSTIN choice are all skipped for them.
                if (sBType == "CN-Purchase" || sBType == "DN-Purchase")
                    iShipAddIsASeperateMaster = 0;

                string sShippTable = string.Empty;
                // Table name of the shipping master. The shipping columns, join and filter further
                // down need both a positive iShipAddIsASeperateMaster and a non-empty name here,
                // so an empty lookup result switches all of them off.
                if (iShipAddIsASeperateMaster > 0)
                    sShippTable = objBLGen.GetMasterTableName(iCompId, iShipAddIsASeperateMaster, ref sErrMsg);

                // Voucher types derived from the listed base types. Whether iVoucherType is in
                // this list decides between the line-level query shape (product, quantity, mapped
                // tax columns) and the body-amount shape. The same membership test is repeated at
                // every point where the two shapes have to agree.
                List<IdNamePair> lstDebitCreditVType = objBLGen.GetVTypesByBaseVType("1792,6400,2048", ref sErrMsg, 0);

                if (lstDebitCreditVType.Where(x => x.ID == iVoucherType).Count() > 0)
                {
                    // Trims the parameter names in place on the caller's objects, so that padded
                    // names such as ' irt ' still match the exact comparisons below.
                    lstVMD.ForEach(x => { x.sParameterName = x.sParameterName.Trim(); });

                    // Sorts the mappings by parameter name. When a name occurs more than once,
                    // only the first entry is used. An entry with an empty sColumn leaves the
                    // matching column name empty, and that later selects a branch that emits
                    // zeros.
                    List<GSTFieldsMapping> aGST = lstVMD.Where(x => (x.sParameterName == "crt" || x.sParameterName == "srt")).ToList();
                    List<GSTFieldsMapping> aIGST = lstVMD.Where(x => x.sParameterName == "irt").ToList();
                    List<GSTFieldsMapping> aCess = lstVMD.Where(x => x.sParameterName == "csrt").ToList();
                    List<GSTFieldsMapping> aTxVal = lstVMD.Where(x => x.sParameterName == "txval").ToList();
                    List<GSTFieldsMapping> aRoundOff = lstVMD.Where(x => x.sParameterName == "roundoff").ToList();

                    if (aGST.Count > 0)
                    {
                        // A qualified column is built as table name + year id + '.' + column; for
                        // example, sTableName 'T_', iYearId 7 and sColumn 'InputCGST' give
                        // 'T_7.InputCGST'. This column is read as the rate. The matching amount
                        // column is taken later by replacing 'Input' with 'Val', which gives
                        // 'T_7.ValCGST'.
                        if (aGST.Any(x => x.sParameterName == "crt") && !string.IsNullOrEmpty((aGST.Where(x => x.sParameterName == "crt").ToList()[0]).sColumn))
                            sCGSTColName = (aGST.Where(x => x.sParameterName == "crt").ToList()[0]).sTableName + iYearId.ToString() + "." + (aGST.Where(x => x.sParameterName == "crt").ToList()[0]).sColumn;
                        if (aGST.Any(x => x.sParameterName == "srt") && !string.IsNullOrEmpty((aGST.Where(x => x.sParameterName == "srt").ToList()[0]).sColumn))
                            sSGSTColName = (aGST.Where(x => x.sParameterName == "srt").ToList()[0]).sTableName + iYearId.ToString() + "." + (aGST.Where(x => x.sParameterName == "srt").ToList()[0]).sColumn;
                    }
                    if (aIGST.Count > 0)
                    {
                        if (!string.IsNullOrEmpty((aIGST.Where(x => x.sParameterName == "irt").ToList()[0]).sColumn))
                            sIGSTColName = (aIGST.Where(x => x.sParameterName == "irt").ToList()[0]).sTableName + iYearId.ToString() + "." + (aIGST.Where(x => x.sParameterName == "irt").ToList()[0]).sColumn;
                    }
                    if (aCess.Count > 0)
                    {
                        if (!string.IsNullOrEmpty((aCess.Where(x => x.sParameterName == "csrt").ToList()[0]).sColumn))
                            sCessColName = (aCess.Where(x => x.sParameterName == "csrt").ToList()[0]).sTableName + iYearId.ToString() + "." + (aCess.Where(x => x.sParameterName == "csrt").ToList()[0]).sColumn;
                    }
                    // The taxable-value mapping is only ever read in its 'Val' form, so its amount
                    // column is the one the query actually uses.
                    if (aTxVal.Count > 0)
                    {
                        if (!string.IsNullOrEmpty((aTxVal.Where(x => x.sParameterName == "txval").ToList()[0]).sColumn))
                            sTaxableValColName = (aTxVal.Where(x => x.sParameterName == "txval").ToList()[0]).sTableName + iYearId.ToString() + "." + (aTxVal.Where(x => x.sParameterName == "txval").ToList()[0]).sColumn;
                    }
                    // The round-off mapping is likewise read only through its 'Val' column,
                    // multiplied by the exchange rate.
                    if (aRoundOff.Count > 0)
                    {
                        if (!string.IsNullOrEmpty((aRoundOff.Where(x => x.sParameterName == "roundoff").ToList()[0]).sColumn))
                            sRoundOffColName = (aRoundOff.Where(x => x.sParameterName == "roundoff").ToList()[0]).sTableName + iYearId.ToString() + "." + (aRoundOff.Where(x => x.sParameterName == "roundoff").ToList()[0]).sColumn;
                    }
                }

                #region Reference Adjustment Invoice

                // The outer select starts here. The Ref* columns come from the cCore_Vouchers_ row
                // joined at the end on its abbreviation, which is the voucher type of the invoice
                // being adjusted. AdjInvNo and AdjInvDate come from the inner result a.
                sbQry.AppendFormat(" SELECT cCore_Vouchers_{0}.iVoucherType RefAdjVType,a.AdjInvNo RefAdjNo,cCore_Vouchers_{0}.sName RefAdjVName,a.AdjInvDate RefAdjDate,", iYearId);

                #endregion

                // sBType is written in as a string literal named Document; single quotes are
                // doubled and null becomes empty, so A'B becomes 'A''B'. The text also passes
                // through AppendFormat, so braces in sBType would be read as format items.
                sbQry.AppendFormat("'" + (sBType ?? string.Empty).Replace("'", "''") + "' Document,a.AdjInvNo,a.AdjInvDate,a.ValidAdjInvNo,a.AdjInvValue,a.VType,a.GSTIN,a.ValidGSTIN,a.NatureofDocument,a.VName,", iYearId);

                // Every outer column taken from a has to be produced by the inner select. The
                // shipping pair comes from the inner shipping-master columns, and ValidateGSTIN
                // comes from the inner GSTIN branches.
                if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(sShippTable))
                    sbQry.AppendFormat("a.ShippingTagName,a.ShippingTagCode,", new object[] { });

                if (bValidateGSTIN)
                {
                    sbQry.AppendFormat("a.ValidateGSTIN,", new object[] { });
                }

                // Every row gets IsAdjInvFiled and ValidAdjustment set to 1; nothing in this query
                // sets them to anything else.
                sbQry.AppendFormat("1 IsAdjInvFiled,1 ValidAdjustment,", new object[] { });

                // When the inner row has no product type (the body-amount shape always emits ''
                // for it), the type is looked up as the first ProductType in vGST_GetTopProduct_
                // for the adjusted invoice number and its voucher name. ProdCategory on the next
                // line falls back the same way. TOP 1 keeps the scalar subquery from returning
                // several rows, which would be an error.
                sbQry.AppendFormat("a.Product,a.ProductCode,a.Quantity,a.HSN,a.TypeofPurchase,CASE WHEN (a.ProdType <> '') THEN a.ProdType ELSE (SELECT TOP 1 ProductType FROM vGST_GetTopProduct_{0} WHERE VoucherNo=a.AdjInvNo and VName = cCore_Vouchers_{0}.sName) END as ProdType,", iYearId);
                sbQry.AppendFormat("CASE WHEN (a.ProdCategory <> '') THEN a.ProdCategory ELSE (select TOP 1 ProductCategory from vGST_GetTopProduct_{0} WHERE VoucherNo=a.AdjInvNo and VName = cCore_Vouchers_{0}.sName) END as ProdCategory,a.Units,a.FUnits,", iYearId);
                sbQry.AppendFormat("a.InvNo,a.InvDate,a.DocType,a.ReasonIssueNote,a.PlaceofSupply, a.ValidPlaceofSupply,a.CustomerVendor,a.CustomerVendorCode,a.SalesPurAccount,", new object[] { });
                sbQry.AppendFormat("a.iPlaceofSupply,a.InvValue,a.InclusiveTax,a.ValidInvValue,a.CVState,a.CViState,", new object[] { });
                if (lstDebitCreditVType.Where(x => x.ID == iVoucherType).Count() > 0)
                {
                    // For the listed voucher types, Rate is the IGST rate when it is positive;
                    // otherwise it is CGST plus SGST rounded to two places. ValidRate is 1 only
                    // when Rate equals one of the listed values. Example: CGSTRate 9 and SGSTRate
                    // 9 give Rate 18.00 and ValidRate 1; 4 and 4 give 8.00 and ValidRate 0.
                    sbQry.Append("1 SalPurReturnType,CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CAST(a.CGSTRate as decimal(20,3)) + CAST(a.SGSTRate as decimal(20,3)) as decimal(20,2)) END as Rate,CASE WHEN (CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CAST(a.CGSTRate as decimal(20,3)) + CAST(a.SGSTRate as decimal(20,3)) as decimal(20,2)) END) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00) THEN 1 ELSE 0 END as ValidRate,");
                }
                else
                {
                    // For other voucher types, a positive IGST rate is used as it is. Otherwise
                    // the CGST+SGST sum is moved to a fixed value by range: a sum of 0.05 becomes
                    // 0.10 and 2.5+2.5 stays 5.00. Sums above 8 fall to the ELSE, which adds each
                    // half rounded to a whole number, so 9+9 gives 18.00. ValidRate is always 1 on
                    // this path.
                    sbQry.Append("0 SalPurReturnType,CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CASE WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 0.10) THEN 0.10 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0.10 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 1) THEN 0.25 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0.25 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 1) THEN 1.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 1 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 2) THEN 1.50 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 2 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 4) THEN 3.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 4 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 6) THEN 5.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 6 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 8) THEN 7.50 ELSE (ROUND(CAST(a.CGSTRate as decimal(20,2)), 0) + ROUND(CAST(a.SGSTRate as decimal(20,2)), 0)) END as decimal(20,2)) END as Rate,1 ValidRate,");
                }
                sbQry.AppendFormat("CAST(ISNULL(a.CGST, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(a.SGST, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(a.IGST, 0) as decimal(20, 2)) as IGST,CAST(ISNULL(a.Cess,0) as decimal(20,2)) Cess,", new object[] { });
                // A positive TaxableValue passes through. Otherwise it is rebuilt from the tax as
                // 100 / rate * tax. Example: IGSTRate 18 and IGST 180 give 100/18*180, about
                // 999.99999, which rounds to 1000.00. NULLIF turns a zero rate or a zero tax into
                // NULL, so the expression gives NULL instead of a divide-by-zero error, and ISNULL
                // then makes it 0. ABS keeps the result non-negative.
                sbQry.AppendFormat("CASE WHEN (ISNULL(a.TaxableValue, 0) > 0) THEN CAST(ISNULL(a.TaxableValue, 0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(a.IGSTRate, 0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(a.IGSTRate as decimal(20,3))), 0) * NULLIF((+cast(a.IGST as decimal(20,5))), 0) as decimal(20, 2))),0) ELSE CAST(ISNULL(ABS(CAST(100 / NULLIF((+cast(a.CGSTRate as decimal(20,3)) + cast(a.SGSTRate as decimal(20,3))), 0) * NULLIF((+cast(a.CGST as decimal(20,5)) + cast(a.SGST as decimal(20,5))), 0) as decimal(20,5))),0) as decimal(20, 2)) END) END as TaxableValue,", new object[] { });
                // The constant iStatus is 1 on every row. The FROM ( that follows opens the inner
                // derived table, which is closed and named a near the end.
                sbQry.AppendFormat("a.RoundOff,a.BusinessType,a.TypeofTaxpayers,a.URType,a.InwardSupplyType,a.PreGST, 1 iStatus ", iYearId);
                sbQry.AppendFormat(" FROM (", new object[] { });
                // Inner select: one row per group of voucher line data. The voucher date is stored
                // as an integer; fGST_IntToDate turns it into a date, and CONVERT style 105
                // formats it as dd-mm-yyyy text.
                sbQry.AppendFormat(" select cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo,(CONVERT(VARCHAR(10), dbo.fGST_IntToDate(tCore_Header_{0}.iDate), 105)) InvDate,", iYearId);

                if (bValidateGSTIN)
                {
                    // With bValidateGSTIN, the party name and GSTIN come from the header fields
                    // VendorName and GSTIN instead of the account master. ValidGSTIN is 1 whenever
                    // that GSTIN is non-empty, and the GROUP BY adds theader.VendorName and
                    // theader.GSTIN to match.
                    sbQry.AppendFormat(" 1 ValidateGSTIN,theader.VendorName CustomerVendor,bookac.sCode CustomerVendorCode,vAcct.sName SalesPurAccount,ISNULL(theader.GSTIN,'') GSTIN,CASE WHEN (ISNULL(theader.GSTIN, '') <> '') THEN 1 ELSE 0 END as ValidGSTIN,", iYearId);
                }
                else
                {
                    if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(sShippTable))
                    {
                        sbQry.Append("ISNULL(shipAcct.sName,'') ShippingTagName,ISNULL(shipAcct.sCode,'') ShippingTagCode,");
                        // With a shipping master, GSTIN is the shipping tag's GSTIN, unless the
                        // tag's code is 'NA', in which case the account's GSTIN is used.
                        // ValidGSTIN checks the GSTIN chosen. For BusinessTypes 0, or 2 with
                        // TypeofTaxpayers 8 or 14, it must be present; for BusinessTypes 1, or any
                        // other 2, it must be empty; any other type gives ''. Example:
                        // BusinessTypes 1 with an empty GSTIN gives 1.
                        sbQry.AppendFormat(" bookac.sName CustomerVendor,bookac.sCode CustomerVendorCode,vAcct.sName SalesPurAccount,CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN (ISNULL(bookac.GSTIN,'')) ELSE (ISNULL(shipAcct.GSTIN,'')) END as GSTIN,CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN (CASE WHEN ((ISNULL(bookac.BusinessTypes, 0) = 0) OR (ISNULL(bookac.BusinessTypes, 0) = 2 AND (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END)\tWHEN (ISNULL(bookac.BusinessTypes, 0) = 1 OR ISNULL(bookac.BusinessTypes, 0) = 2) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') = '') THEN 1 ELSE 0 END) ELSE '' END) ELSE (CASE WHEN ((ISNULL(bookac.BusinessTypes, 0) = 0) OR (ISNULL(bookac.BusinessTypes, 0) = 2 AND (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) THEN (CASE WHEN(ISNULL(shipAcct.GSTIN, '') <> '') THEN 1 ELSE 0 END) WHEN (ISNULL(bookac.BusinessTypes, 0) = 1 OR ISNULL(bookac.BusinessTypes, 0) = 2) THEN (CASE WHEN(ISNULL(shipAcct.GSTIN, '') = '') THEN 1 ELSE 0 END) ELSE '' END) END as ValidGSTIN,", iYearId);
                    }
                    else
                    {
                        sbQry.Append("'' ShippingTagName,'' ShippingTagCode,");
                        // Without a shipping master, the same ValidGSTIN rules apply to the
                        // account's own GSTIN, and BusinessTypes 3 also joins the group that needs
                        // an empty GSTIN. The empty shipping columns are still emitted so that the
                        // column set stays the same.
                        sbQry.AppendFormat(" 0 ValidateGSTIN,bookac.sName CustomerVendor,bookac.sCode CustomerVendorCode,vAcct.sName SalesPurAccount,ISNULL(bookac.GSTIN,'') GSTIN,CASE WHEN((ISNULL(bookac.BusinessTypes, 0) = 0) OR(ISNULL(bookac.BusinessTypes, 0) = 2 AND (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) WHEN (ISNULL(bookac.BusinessTypes, 0) = 1 OR ISNULL(bookac.BusinessTypes, 0) = 2 OR ISNULL(bookac.BusinessTypes, 0) = 3) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') = '') THEN 1 ELSE 0 END) ELSE '' END as ValidGSTIN,", iYearId);
                    }
                }

                sbQry.AppendFormat(" ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers ,", new object[] { });

                // CVState is the place-of-supply text that fGST_GetPOS returns for the party's
                // state, and it is filled only when the account has a GST state. CViState is that
                // state's TIN, with an empty TIN treated as 0.
                sbQry.AppendFormat(" CASE WHEN (ISNULL(bookac.GSTStateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS CVState, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as CViState,", new object[] { });

                // The reference-invoice and place-of-supply columns are produced for the listed
                // voucher types, and for the other types only while iEnableCrDrBodyFldsQuery is 0
                // or less. The vState join and the GROUP BY entries for theader.inum, idt, val and
                // the state field use this same condition, so all three places must change
                // together.
                if (iEnableCrDrBodyFldsQuery <= 0 || lstDebitCreditVType.Where(x => x.ID == iVoucherType).Count() > 0)
                {
                    // theader.inum holds a voucher abbreviation and a number separated by ':'. For
                    // 'SI:123', CHARINDEX returns 3, and SUBSTRING from position 0 for 3
                    // characters gives 'SI', because SQL Server counts position 0 as lying before
                    // the first character. The number part is '123'. Without a colon, AdjInvVt is
                    // '' and AdjInvNo is the whole text.
                    sbQry.AppendFormat("CASE WHEN (ISNULL(theader.inum, '') <> '') THEN (SUBSTRING(theader.inum,0,CHARINDEX(':',theader.inum))) ELSE '' END as AdjInvVt,", new object[] { });
                    sbQry.AppendFormat("CASE WHEN (ISNULL(theader.inum, '') <> '') THEN (SUBSTRING(theader.inum,CHARINDEX(':',theader.inum) + 1,LEN(theader.inum))) ELSE '' END as AdjInvNo,1 ValidAdjInvNo,", new object[] { });
                    // AdjInvValue is the absolute header value. PreGST is 'Yes' when the stored
                    // integer date of the adjusted invoice is below the fixed cutoff written here.
                    // It is 'No' otherwise, including when idt is NULL, because the comparison is
                    // then not true.
                    sbQry.AppendFormat("CAST(ISNULL(ABS(theader.val),0) as decimal(20,2)) AdjInvValue,(CONVERT(VARCHAR(10), dbo.fGST_IntToDate(theader.idt), 105)) AdjInvDate,CASE WHEN (theader.idt < 132187905) THEN 'Yes' ELSE 'No' END as PreGST,", new object[] { });

                    // Turns the numeric reason field into its label. NULL counts as 0, so a note
                    // with no reason is reported as 'Sales Return', and any value above 5 becomes
                    // 'Others'.
                    sbQry.AppendFormat("CASE WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 0) THEN 'Sales Return' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 1) THEN 'Post sale discount' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 2) THEN 'Deficiency in service' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 3) THEN 'Correction in invoice' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 4) THEN 'Change in POS' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 5) THEN 'Finalization of Provisional assessment' ELSE 'Others' END as ReasonIssueNote,", new object[] { });

                    // With bValidateGSTIN, the place of supply comes from the header field
                    // GSTINState; otherwise it comes from PlaceofSupply, and the vState join below
                    // switches on the same flag. A TIN of 36 gets its label directly. For other
                    // states, fGST_GetPOS builds the label only when the header field is set.
                    // ValidPlaceofSupply needs both that field and a positive TIN.
                    if (bValidateGSTIN)
                        sbQry.AppendFormat("CASE WHEN (ISNULL(vState.TIN,0) = 36) THEN '36-Telangana' WHEN (ISNULL(theader.GSTINState,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply,CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END AS iPlaceofSupply,CASE WHEN ((ISNULL(theader.GSTINState, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply,", new object[] { });
                    else
                        sbQry.AppendFormat("CASE WHEN (ISNULL(vState.TIN,0) = 36) THEN '36-Telangana' WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply,CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END AS iPlaceofSupply,CASE WHEN ((ISNULL(theader.PlaceofSupply, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply,", new object[] { });
                }

                // The voucher type is masked with 0xff00 to drop its low byte before matching, so
                // for example 3841 & 0xff00 = 3840 is reported as 'Debit Note'.
                sbQry.AppendFormat("CASE WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (3840)) THEN 'Debit Note' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4096)) THEN 'Credit Note' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4864)) THEN 'Refund Voucher' ELSE '' END as NatureofDocument,", iYearId);
                // DocType uses the same mask. CASE takes the first WHEN that matches, so a masked
                // value that appears in both lists is reported as 'Debit Note'.
                sbQry.AppendFormat("CASE WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (3840,1792,6400,2048)) THEN 'Debit Note' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4096,1792,6400,2048)) THEN 'Credit Note' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4864)) THEN 'R' ELSE '' END as DocType,", iYearId);
                // ValidInvValue is 1 when the group's summed absolute line amount mAmount2 is
                // above zero. It is an aggregate, so it needs no GROUP BY entry.
                sbQry.AppendFormat("CASE WHEN(ISNULL(CAST(SUM(ABS(tCore_Data_{0}.mAmount2)) as decimal(20, 2)), 0) > 0) THEN 1 ELSE 0 END as ValidInvValue,", iYearId);
                sbQry.AppendFormat("", new object[] { });

                // Line-level shape: product, unit, quantity and the mapped tax columns;
                // InclusiveTax is fixed at 0 here.
                if (lstDebitCreditVType.Where(x => x.ID == iVoucherType).Count() > 0)
                {
                    // ProdType on the lines that follow depends on a company setting. When
                    // IsItemtypeHSNcodeEnabled is true, a product whose HSN/SAC code starts with
                    // '99' is a service; otherwise a product with iProductType 1 is a service.
                    // Every other product is goods.
                    sbQry.AppendFormat("0 InclusiveTax,ISNULL(vmCore_Product.HSNSAC, '') HSN,ISNULL(vmCore_Product.sName, '') Product,ISNULL(vmCore_Product.sCode, '') ProductCode,", new object[] { });
                    // ITEM TYPE
                    if (objBLGen.IsItemtypeHSNcodeEnabled(iCompId))
                        sbQry.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(vmCore_Product.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,", new object[] { });
                    else
                        sbQry.AppendFormat(" CASE WHEN (vmCore_Product.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,", new object[] { });

                    // ProdCategory codes become labels: NULL and 0 both give 'Normal', and codes
                    // outside 0 to 5 give ''.
                    sbQry.AppendFormat("CASE WHEN (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0)) THEN 'Normal' WHEN (vmCore_Product.ProductCategory = 1) THEN 'Capital Goods' WHEN (vmCore_Product.ProductCategory = 2) THEN 'Exempted' WHEN(vmCore_Product.ProductCategory = 3) THEN 'Non-GST' WHEN(vmCore_Product.ProductCategory = 4) THEN 'Reverse Charge' WHEN (vmCore_Product.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,", new object[] { });

                    // bReportUOM selects the base unit and fQuantityInBase instead of the line's
                    // own unit and fQuantity. The matching pair is added to sKey further down, so
                    // the grouping follows the same choice.
                    if (bReportUOM)
                    {
                        sbQry.AppendFormat("ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) Units,", new object[] { });
                        sbQry.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantityInBase) as decimal(20,2)),0) Quantity,", new object[] { });
                    }
                    else
                    {
                        sbQry.AppendFormat("ISNULL(mCore_Units.sName,'') FUnits,dbo.fGST_GetFUnits(mCore_Units.sName) Units,", new object[] { });
                        sbQry.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantity) as decimal(20,2)),0) Quantity,", new object[] { });
                    }

                    // Only purchase notes read TypeofPurchase from the voucher's body table: NULL
                    // gives '' and any code above 5 gives the last label. tbody.TypeofPurchase is
                    // not inside an aggregate, so it is also added to sKey.
                    if (sBType == "CN-Purchase" || sBType == "DN-Purchase")
                    {
                        sbQry.AppendFormat("CASE WHEN (tbody.TypeofPurchase IS NULL) THEN '' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ", new object[] { });
                        sKey += ",tbody.TypeofPurchase";
                    }
                    else
                        sbQry.AppendFormat("'' TypeofPurchase,", new object[] { });

                    // There are four cases, by which rate columns are mapped: IGST together with
                    // CGST and SGST, IGST only, CGST and SGST only, or none. Each amount is the
                    // 'Val' column times the line's exchange rate, which is taken as 1 when no
                    // currency row joins. Every expression used outside an aggregate is also added
                    // to sKey.
                    if ((!string.IsNullOrEmpty(sCGSTColName) && !string.IsNullOrEmpty(sSGSTColName)) && !string.IsNullOrEmpty(sIGSTColName))
                    {
                        sbQry.AppendFormat("CAST(ISNULL(" + sIGSTColName + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGSTColName.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + sCGSTColName + ",0) as decimal(20,2)) CGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGSTColName.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sSGSTColName + ",0) as decimal(20,2)) SGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGSTColName.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,", new object[] { });
                        if (string.IsNullOrEmpty(sTaxableValColName))
                        {
                            // With no taxable-value mapping, TaxableValue is rebuilt from the tax
                            // as 100 / summed rate * summed tax. Example: IGST rate 18 and tax 180
                            // at exchange rate 1 give 1000.00. A zero rate sum becomes NULL
                            // through NULLIF and then 0, which avoids dividing by zero.
                            sbQry.AppendFormat("CASE WHEN (ISNULL(" + sIGSTColName + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTColName + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTColName.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTColName + ") as decimal(20, 2)) + cast(SUM(" + sSGSTColName + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTColName.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTColName.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,", new object[] { });
                            // InvValue is the raw absolute line amount when every rate is zero.
                            // Otherwise it is the tax plus the derived taxable value, so the
                            // example above gives 180 + 1000 = 1180.00. AppendFormat fills the {0}
                            // placeholders with iYearId.
                            sbQry.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTColName + ",0) + ISNULL(" + sCGSTColName + ",0) + ISNULL(" + sSGSTColName + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sIGSTColName + ",0) > 0) THEN ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTColName.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTColName + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTColName.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTColName.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTColName.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTColName + ") as decimal(20, 2)) + cast(SUM(" + sSGSTColName + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTColName.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTColName.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                        }
                        else
                        {
                            // With a taxable-value mapping, InvValue adds the converted mapped
                            // taxable amount to the tax instead of deriving it. TaxableValue
                            // itself is then emitted once, after these branches.
                            sbQry.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTColName + ",0) + ISNULL(" + sCGSTColName + ",0) + ISNULL(" + sSGSTColName + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sIGSTColName + ",0) > 0) THEN ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTColName.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxableValColName.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTColName.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTColName.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxableValColName.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iYearId);
                        }
                        // These six grouping expressions mirror the rate and amount expressions
                        // above. SQL Server rejects a select expression that is neither aggregated
                        // nor grouped, so any change to the select text needs the same change
                        // here.
                        sKey += ",ISNULL(" + sIGSTColName + ",0),ISNULL(" + sCGSTColName + ",0),ISNULL(" + sSGSTColName + ",0),ISNULL(" + sIGSTColName.Replace("Input", "Val") + ",0),ISNULL(" + sCGSTColName.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTColName.Replace("Input", "Val") + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(sIGSTColName))
                    {
                        // IGST only: the CGST and SGST columns are emitted as zeros, so the column
                        // list matches the other branches.
                        sbQry.AppendFormat("CAST(ISNULL(" + sIGSTColName + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGSTColName.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,", new object[] { });

                        if (string.IsNullOrEmpty(sTaxableValColName))
                        {
                            sbQry.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTColName + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTColName.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,", new object[] { });
                            sbQry.AppendFormat("CASE WHEN (ISNULL(" + sIGSTColName + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTColName.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTColName + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTColName.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYearId);
                        }
                        else
                        {
                            sbQry.AppendFormat("CASE WHEN (ISNULL(" + sIGSTColName + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTColName.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxableValColName.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);

                        }

                        sKey += ",ISNULL(" + sIGSTColName + ",0),ISNULL(" + sIGSTColName.Replace("Input", "Val") + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(sCGSTColName) && !string.IsNullOrEmpty(sSGSTColName))
                    {
                        // CGST and SGST only: the IGST columns are zeros, and the derived taxable
                        // value divides by the sum of the two rates. Rates 9 + 9 with taxes 90 +
                        // 90 give 100/18*180 = 1000.00.
                        sbQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(" + sCGSTColName + ",0) as decimal(20,2)) CGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGSTColName.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sSGSTColName + ",0) as decimal(20,2)) SGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGSTColName.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,", new object[] { });
                        if (string.IsNullOrEmpty(sTaxableValColName))
                        {
                            sbQry.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTColName + ") as decimal(20, 2)) + cast(SUM(" + sSGSTColName + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTColName.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTColName.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,", new object[] { });
                            sbQry.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTColName + ",0) + ISNULL(" + sSGSTColName + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTColName.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTColName.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTColName + ") as decimal(20, 2)) + cast(SUM(" + sSGSTColName + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTColName.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTColName.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iYearId);
                        }
                        else
                        {
                            sbQry.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTColName + ",0) + ISNULL(" + sSGSTColName + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTColName.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTColName.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxableValColName.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);

                        }
                        sKey += ",ISNULL(" + sCGSTColName + ",0),ISNULL(" + sSGSTColName + ",0),ISNULL(" + sCGSTColName.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTColName.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        // No rate column is fully mapped: every rate and tax column is zero.
                        sbQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,", new object[] { });
                    }

                    // A mapped taxable-value column always supplies TaxableValue, and the rate
                    // branches above leave it out in that case.
                    if (!string.IsNullOrEmpty(sTaxableValColName))
                    {
                        sbQry.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxableValColName.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,", new object[] { });
                        sKey += ",ISNULL(" + sTaxableValColName.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        // The zero TaxableValue is emitted only when none of the three rate
                        // columns and no taxable column is mapped.
                        if (string.IsNullOrEmpty(sCGSTColName) && string.IsNullOrEmpty(sSGSTColName) && string.IsNullOrEmpty(sIGSTColName) && string.IsNullOrEmpty(sTaxableValColName))
                            sbQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ", new object[] { });
                    }

                    // Round-off is read from its 'Val' column times the exchange rate, or is 0
                    // when no round-off column is mapped.
                    if (!string.IsNullOrEmpty(sRoundOffColName))
                    {
                        sbQry.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sRoundOffColName.Replace("Input", "Val") + ",0) as decimal(20,2)) RoundOff,", new object[] { });
                        sKey += ",ISNULL(" + sRoundOffColName.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        sbQry.Append("CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                    }

                    // Cess rate and converted cess amount. This is the last column of the branch,
                    // so it ends without a comma; the separator comes from the sColumns step.
                    if (!string.IsNullOrEmpty(sCessColName))
                    {
                        sbQry.AppendFormat("CAST(ISNULL(" + sCessColName + ",0) as decimal(20,2)) CessRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCessColName.Replace("Input", "Val") + ", 0) as decimal(20, 2)) Cess ", new object[] { });
                        sKey += ",ISNULL(" + sCessColName + ",0),ISNULL(" + sCessColName.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        sbQry.AppendFormat("CAST(ISNULL(0, 0) as decimal(20, 2)) CessRate,CAST(ISNULL(0, 0) as decimal(20, 2)) Cess ", new object[] { });
                    }

                    // The quantity and unit columns grouped here are the ones selected for
                    // bReportUOM above.
                    if (bReportUOM)
                    {
                        sKey += string.Format(",tCore_Indta_{0}.fQuantityInBase,vmCore_Product.iDefaultBaseUnitName", iYearId);
                    }
                    else
                    {
                        sKey += string.Format(",tCore_Indta_{0}.fQuantity,mCore_Units.sName", iYearId);
                    }

                    // The exchange rate appears outside aggregates in the tax expressions, so it
                    // is grouped. Grouping by the line serial number keeps different lines of one
                    // voucher in separate groups.
                    sKey += ",mCurrency.fExchangeRate";
                    sKey += string.Format(",tCore_Data_{0}.iSerialNo", iYearId);

                    // Only the line-level shape joins the year's body and footer screen-data
                    // tables, by body id and by header id. They are appended after the tbody join.
                    sCessJoin = string.Format(" LEFT JOIN tCore_IndtaBodyScreenData_{0} ON tCore_IndtaBodyScreenData_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                    sCessJoin += string.Format(" LEFT JOIN tCore_IndtaFooterScreenData_{0} ON tCore_IndtaFooterScreenData_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                }
                else
                {
                    // Body-amount shape, built only when iEnableCrDrBodyFldsQuery is 0 or less.
                    // The product columns are blanks, and the rates are worked out from the body
                    // tax amounts irt, crt, srt and csrt against the line amount mAmount2.
                    if (iEnableCrDrBodyFldsQuery <= 0)
                    {
                        sbQry.AppendFormat("ISNULL(theader.InclusiveTax,0) InclusiveTax,'' Product,'' ProductCode,'' ProdType,'' ProdCategory,CAST(0 as decimal(20, 2)) Quantity,'' Units,'' FUnits,'' HSN,", new object[] { });
                        sbQry.AppendFormat("'' TypeofPurchase,CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff, ", new object[] { });
                        string sIncludeTax = string.Empty, sIncludeTaxJoin = string.Empty, sMinus = string.Empty;
                        // Fills the three include-tax flags for this voucher type. They start as
                        // 'NO' and are pasted into the SQL as literals, where they choose which
                        // base each rate formula divides by.
                        objBLGen.GetBodyFieldsPostAccountsValue(iVoucherType, ref sManualIncludeTax, ref sBodyIncludeTax, ref sAutoIncludeTax, ref sErrMsg);
                        if (sAutoIncludeTax == "YES")
                            sIncludeTaxJoin = "+ CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))";

                        // sIncludeTax becomes 'NO' only when both the body flag and the manual
                        // flag are 'NO'. Otherwise it stays empty, which makes the inclusive-tax
                        // test in the TaxableValue expression false.
                        if (sBodyIncludeTax == "NO" && sManualIncludeTax == "NO")
                            sIncludeTax = sManualIncludeTax;

                        // When the voucher has a GSTRate field, a positive GSTRate is reported
                        // directly: as IGSTRate when the line carries IGST, otherwise halved into
                        // CGSTRate and SGSTRate. So GSTRate 18 with no IGST gives 9 and 9. Rates
                        // are worked out from amounts only when GSTRate is 0 or NULL.
                        if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "GSTRate", 0, ref sErrMsg))
                        {
                            // Derived IGST rate when irt is positive. If the header is not
                            // tax-inclusive, it is 100 * irt / amount, so irt 18 on 100 gives 18.
                            // If it is inclusive and sBodyIncludeTax is 'NO' or '', the base is
                            // the amount minus irt and cess, so 18 on 118 gives 18. Otherwise the
                            // base is the amount plus all four taxes minus irt and cess, so 18 on
                            // 100 also gives 18. A zero amount gives NULL and then 0.
                            sbQry.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) > 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sBodyIncludeTax + "' = 'NO' OR '" + sBodyIncludeTax + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as IGSTRate,", iYearId);
                            // CGSTRate follows the same pattern with crt and sManualIncludeTax;
                            // its inclusive base subtracts crt, srt and cess. It is produced only
                            // when the line has no positive IGST. SGSTRate below is the same with
                            // srt.
                            sbQry.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sManualIncludeTax + "' = 'NO' OR '" + sManualIncludeTax + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as CGSTRate,", iYearId);
                            sbQry.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sManualIncludeTax + "' = 'NO' OR '" + sManualIncludeTax + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as SGSTRate,", iYearId);
                            // tbody.GSTRate appears outside aggregates, so it joins the grouping
                            // key.
                            sKey += ",tbody.GSTRate";
                        }
                        else
                        {
                            // Without a GSTRate field, all three rates are always worked out from
                            // the amounts, with no test on whether the line carries IGST. A line
                            // that carries both IGST and CGST/SGST amounts therefore shows all
                            // three rates.
                            sbQry.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sBodyIncludeTax + "' = 'NO' OR '" + sBodyIncludeTax + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as IGSTRate,", iYearId);
                            sbQry.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sManualIncludeTax + "' = 'NO' OR '" + sManualIncludeTax + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CGSTRate,", iYearId);
                            sbQry.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sManualIncludeTax + "' = 'NO' OR '" + sManualIncludeTax + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as SGSTRate,", iYearId);

                        }

                        // CessRate uses sAutoIncludeTax, and its inclusive base subtracts all four
                        // taxes. Example: csrt 1 on an inclusive amount of 119 with irt 18 gives 1
                        // / (119 - 19) * 100 = 1.
                        sbQry.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sAutoIncludeTax + "' = 'NO' OR '" + sAutoIncludeTax + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CessRate,", iYearId);
                        // InvValue is the summed absolute line amount. TaxableValue subtracts the
                        // four converted taxes from it only when the header is tax-inclusive and
                        // sIncludeTax is 'NO', so 118 with irt 18 gives 100.00; in every other
                        // case the amount is used unchanged.
                        sbQry.AppendFormat("ISNULL(CAST(SUM(ABS(tCore_Data_{0}.mAmount2)) as decimal(20, 2)), 0) InvValue, CAST(ISNULL((CASE WHEN (ISNULL(theader.InclusiveTax,0) = 1 AND '" + sIncludeTax + "' = 'NO') THEN (CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)), 0) as decimal(20,5)) - (CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.crt, 0) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.srt, 0) as decimal(20,5))+ CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.irt, 0) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.csrt, 0) as decimal(20,5)))) ELSE (CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)), 0) as decimal(20,5)) " + sMinus + ") END),0) as decimal(20,2)) TaxableValue,", iYearId);
                        // Tax amounts are converted by the exchange rate, and only cess is summed
                        // over the group.
                        sbQry.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.crt, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.srt, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.irt, 0) as decimal(20, 2)) as IGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * SUM(ISNULL(tbody.csrt,0)) as decimal(20,2)) Cess ", new object[] { });
                        sKey += ",mCurrency.fExchangeRate";
                        sKey += ",theader.InclusiveTax";
                    }

                    // Grouping keys for the body-amount shape. They are added even when
                    // iEnableCrDrBodyFldsQuery is positive and no body columns were selected.
                    // Repeating a key that was already added above is allowed in a GROUP BY.
                    sKey += ",theader.InclusiveTax,ISNULL(tbody.irt, 0),ISNULL(tbody.crt, 0),ISNULL(tbody.srt, 0),ISNULL(tbody.csrt, 0)";
                }
                // sColumns is appended as it is (Substring(0) returns the whole string), followed
                // by a comma. In both tax shapes the text before it ends with the Cess column and
                // no comma, so a non-empty sColumns has to start with its own separator. When
                // sColumns is blank, the comma alone separates Cess from BusinessType.
                if (!string.IsNullOrEmpty(sColumns.Trim()))
                {
                    sbQry.AppendFormat(sColumns.Substring(0) + ",", new object[] { });
                }
                else
                    sbQry.AppendFormat(",", new object[] { });

                // BusinessType and URType come from the account's BusinessTypes code, with NULL
                // counted as 0. For example, 1 gives 'B2C' and 'B2CL', and 3 gives 'IMP' with an
                // empty URType.
                sbQry.AppendFormat(" CASE WHEN (ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN(ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(bookac.BusinessTypes, 0) = 2) THEN 'EXP' ELSE 'IMP' END as BusinessType,CASE WHEN(ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN(ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2CL' ELSE '' END as URType, ", new object[] { });
                // InwardSupplyType is 'IMPS' only for BusinessTypes 3, and 'B2BUR' for every other
                // value, NULL included.
                sbQry.AppendFormat(" CASE WHEN (ISNULL(bookac.BusinessTypes, 0) = 3) THEN 'IMPS' ELSE 'B2BUR' END as InwardSupplyType", new object[] { });

                // Every line of a matching voucher header is joined. The other joins are LEFT
                // JOINs, so a missing master row or extra-field row leaves NULLs instead of
                // dropping the line, and the iTreeId filters later accept those NULLs.
                sbQry.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                sbQry.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                sbQry.AppendFormat(" LEFT JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);
                // The extra-field header and body tables are named by voucher type and year, for
                // example tCore_HeaderData3841_7 for type 3841 in year 7, so each voucher type
                // reads its own field tables.
                sbQry.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVoucherType, iYearId);
                sbQry.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", iVoucherType, iYearId);
                if (!string.IsNullOrEmpty(sCessJoin))
                    sbQry.AppendFormat(sCessJoin ?? "", new object[] { });


                // With bSubLedger, the party (bookac) is the sub-ledger master reached through the
                // line's tag row, in the tag column whose name ends in 50. Otherwise it is the
                // account in the line's iBookNo. All party columns above read bookac, so both
                // sources must have the same column names.
                if (bSubLedger)
                {
                    sbQry.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", iYearId);
                    sbQry.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", iYearId, 50);
                }
                else
                    sbQry.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iBookNo", iYearId);

                // vAcct is the account in the line's iCode and is reported as SalesPurAccount.
                sbQry.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iCode", iYearId);
                if (iEnableCrDrBodyFldsQuery <= 0 || lstDebitCreditVType.Where(x => x.ID == iVoucherType).Count() > 0)
                {
                    if (bValidateGSTIN)
                        sbQry.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.GSTINState", new object[] { });
                    else
                        sbQry.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.PlaceofSupply", new object[] { });
                }
                // The party's GST state supplies the TIN used for CVState and CViState.
                sbQry.AppendFormat(" LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = bookac.GSTStateName ", new object[] { });
                // The inventory row, the product and unit masters and the currency row are looked
                // up by body id. A line without an FX row gets exchange rate 1 through the ISNULL
                // wrappers.
                sbQry.AppendFormat(" LEFT JOIN tCore_Indta_{0} ON tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sbQry.AppendFormat(" LEFT JOIN vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{0}.iProduct", iYearId);
                sbQry.AppendFormat(" LEFT JOIN mCore_Units ON mCore_Units.iMasterId = tCore_Indta_{0}.iUnit", iYearId);
                sbQry.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", iYearId);

                // The shipping tag and master are joined only when there is a shipping master
                // table. The filter on its iTreeId is appended to sCondition here, and this has to
                // happen before sCondition is written into the WHERE clause below.
                if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(sShippTable))
                {
                    sbQry.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} shipAcctTag ON (shipAcctTag.iBodyId = tCore_Data_{0}.iBodyId)", iYearId);
                    sbQry.AppendFormat(" LEFT JOIN {1}_{0} shipAcct ON shipAcct.iMasterId = shipAcctTag.iTag{2}", iYearId, sShippTable, iShipAddIsASeperateMaster);
                    sCondition += " AND ISNULL(shipAcct.iTreeId, 0) = 0 ";
                }

                sbQry.AppendFormat(" ", new object[] { });
                // sSEDate is placed directly after WHERE, so it must be a complete predicate
                // without a leading AND. The GST-flag test keeps rows whose bits 4 to 7 hold 0 or
                // 6: iGSTFlag 0x65 gives 0x60/16 = 6 and is kept. A NULL flag counts as 0.
                sbQry.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2} AND (ISNULL((0xf0&tCore_Header_{1}.iGSTFlag)/16,0) in (0,6))", sSEDate, iYearId, iVoucherType);
                // Only authorised lines of current, non-suspended vouchers are reported.
                sbQry.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                // sCustFilterQry and sCondition are appended after a space with no connecting
                // word, so each must begin with AND when it is non-empty, as the shipping filter
                // added above does.
                sbQry.AppendFormat(" " + sCustFilterQry, new object[] { });
                sbQry.AppendFormat(" " + sCondition, new object[] { });
                sbQry.AppendFormat(" AND (tCore_Data_{0}.iType = 0)", iYearId);
                // The iTreeId tests use ISNULL, so lines with no product, party or account from
                // the LEFT JOINs still pass; rows whose master has a non-zero iTreeId are left
                // out.
                sbQry.AppendFormat(" AND ISNULL(vmCore_Product.iTreeId, 0) = 0", new object[] { });
                sbQry.AppendFormat(" AND ISNULL(bookac.iTreeId, 0) = 0", new object[] { });
                sbQry.AppendFormat(" AND ISNULL(vAcct.iTreeId, 0) = 0", new object[] { });
                // Fixed grouping columns. mAmount2 is grouped, so lines with different amounts
                // never merge, and the extra keys follow.
                sbQry.AppendFormat(" GROUP BY tCore_Data_{0}.mAmount2,cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate ", iYearId);

                // sColumnsGroupBy gets a leading comma when it lacks one, so 'x.A' becomes ',x.A'.
                // It has to list the non-aggregated columns that sColumns added.
                if (!string.IsNullOrEmpty(sColumnsGroupBy))
                    sbQry.AppendFormat((sColumnsGroupBy.Trim().StartsWith(",") ? sColumnsGroupBy : "," + sColumnsGroupBy), new object[] { });

                // sKey gets the same comma treatment. It is never empty here, because both tax
                // shapes append to it.
                sbQry.AppendFormat((sKey.Trim().StartsWith(",") ? sKey : "," + sKey), new object[] { });

                // These party columns mirror the GSTIN branch chosen in the inner select.
                if (bValidateGSTIN)
                {
                    sbQry.AppendFormat(",theader.VendorName,theader.GSTIN", new object[] { });
                }
                else
                {
                    if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(sShippTable))
                        sbQry.AppendFormat(",bookac.sName,bookac.GSTIN,shipAcct.GSTIN,shipAcct.sName,shipAcct.sCode", new object[] { });
                    else
                        sbQry.AppendFormat(",bookac.sName,bookac.GSTIN", new object[] { });
                }

                // Master columns grouped for every shape, whether or not the current shape selects
                // them.
                sbQry.AppendFormat(",bookac.sCode,vAcct.sName,bookac.iAccountType,bookac.TypeofTaxpayers,vmCore_Product.sName,vmCore_Product.sCode,vmCore_Product.iProductType,vmCore_Product.ProductCategory,", new object[] { });
                sbQry.AppendFormat("vmCore_Product.HSNSAC,vmCore_Product.iDefaultBaseUnitName,bookac.BusinessTypes", new object[] { });

                // Same condition as the reference-invoice columns in the inner select, so their
                // source fields are grouped exactly when they are selected.
                if (iEnableCrDrBodyFldsQuery <= 0 || lstDebitCreditVType.Where(x => x.ID == iVoucherType).Count() > 0)
                {
                    if (bValidateGSTIN)
                        sbQry.AppendFormat(",vState.TIN,theader.inum,theader.idt,theader.val,theader.GSTINState,theader.ReasonForIssuingNote", new object[] { });
                    else
                        sbQry.AppendFormat(",vState.TIN,theader.inum,theader.idt,theader.val,theader.PlaceofSupply,theader.ReasonForIssuingNote", new object[] { });
                }

                // Closes the inner query and names it a.
                sbQry.AppendFormat(" )a ", new object[] { });
                // Inner join on the abbreviation split from theader.inum. A row whose AdjInvVt
                // matches no sAbbr is dropped from the result; an empty AdjInvVt, from a reference
                // without ':', survives only if some voucher has an empty abbreviation.
                sbQry.AppendFormat(" JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.sAbbr = a.AdjInvVt", iYearId);
                // Rows are sorted by the place-of-supply label, which is text, so the order
                // follows the label and not the TIN.
                sbQry.AppendFormat(" ORDER BY PlaceofSupply", new object[] { });

                sQry = sbQry.ToString();

                // GetData runs the text against company iCompId. A null DataSet is the failure
                // signal; a DataSet with no tables returns the empty DataTable created at the
                // start.
                DataSet ds = objBLReg.GetData(sQry, ref sErrMsg, iCompId);

                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                        dtResult = ds.Tables[0];
                }
                else
                {
                    // On failure, the query error is written to the BL log file with a timestamp
                    // and copied to strError, and null is returned, so callers must test for null
                    // before using the result.
                    FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR4] GetGSTR4CDNRInvoicesforInwardOutwardSupplies - Query Error : " + sErrMsg);
                    strError = sErrMsg;
                    return null;
                }

                return dtResult;

            }
            catch (Exception ex)
            {
                // Any exception while building or running the query, including a format error from
                // text passed through AppendFormat, is logged the same way and reported through
                // strError, with a null result.
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR4] GetGSTR4CDNRInvoicesforInwardOutwardSupplies : " + ex.Message.ToString());
                strError = ex.Message;
                return null;
            }
        }
    }
}
