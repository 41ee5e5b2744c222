/*
 * Builds one SQL Server query that lists the invoice lines of a single voucher type, one row per
 * grouped line, with tax rates, amounts, validity flags, unit and quantity data and amendment
 * details, then runs it and returns the first result table. The caller's field mappings in lstVMD
 * are resolved first into "table+year.column" references for each tax parameter. Those references,
 * the business type and the reporting-currency preference then pick one of several SELECT
 * variants. Every non-aggregated mapped expression the chosen variant emits is also collected in
 * sGroupColumns, so the GROUP BY stays valid. The finished query is wrapped with a ROW_NUMBER
 * serial and run through objBLReg. Query errors and exceptions are logged, copied into strError
 * and answered with null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using Focus.Common.DataStructs;
using Focus.CoreMasters.BL;
using DradeVel.DataStructs;
namespace DradeVel.BL
{
    public partial class BLGSTR1
    {
        /// <summary>
        /// Returns the first table of the query result, or an empty DataTable when the data set has
        /// no tables. After a failed query or an exception it returns null and sets strError; on
        /// success strError is left as passed. sSEDate, sCustFilterQry, sCondition, sColumns and
        /// sColumnsGroupBy are pasted into the SQL text unchanged, so each must already be a valid
        /// SQL fragment for the place it lands in.
        /// </summary>
        public DataTable GetGSTR1InvoicesforExcelUpload(int iCompId, bool bOnline, bool bSubLedger, GSTPreferences objPref, int iVoucherType, string sBType, List<GSTFieldsMapping> lstVMD , string sSEDate, int iTag, int CurSelId, string sCustFilterQry, string sCondition, int iFilingStatus, string sTbljoin, string sColumns, string sColumnsGroupBy, bool bReportUOM, int iShipAddIsASeperateMaster, int iPrefPlaceofSupply, ref string strError)
        {
            // Starts as an empty table, so a data set that comes back with no tables still yields
            // an empty table rather than null.
            DataTable tblQry = new DataTable();
            try
            {
                // Receives error text from the helper calls along the way. It is cleared before
                // the returns-enabled check and reaches strError only when the data call gives
                // back null.
                string strQryErr = string.Empty;
                StringBuilder sbQry = new StringBuilder();
                // The year id is appended to nearly every table name in the query. For example,
                // year 5 turns tCore_Header_{0} into tCore_Header_5, and a mapping whose table is
                // tCore_IndtaBodyScreenData_ becomes tCore_IndtaBodyScreenData_5.column.
                int iYearId = GetiYearID.iYearID;
                // Collects, each with a leading comma, every non-aggregated mapped expression the
                // SELECT emits. SQL Server rejects a grouped query whose select list uses an
                // expression missing from GROUP BY, so any mapped column newly added to the SELECT
                // must be appended here in the same form.
                string sGroupColumns = string.Empty;
                // Each of these holds a column reference built from one mapping. It stays empty
                // when the mapping is missing or has no column, and an empty value is what later
                // chooses the zero-filled SQL variants.
                string sCGSTCalc = string.Empty;
                string sSGSTCalc = string.Empty;
                string sIGSTCalc = string.Empty;
                string sIGSTCess = string.Empty;
                string sCESSNonAdvlCalc = string.Empty;
                string sCESSStateCalc = string.Empty;
                string sValueCalc = string.Empty;
                // These flags are set only when a mapping's iHBSFM is 4. They switch round-off,
                // other charges and discount between reading the value on the row and the
                // alternatives, and they are emitted as the bFooter output columns.
                bool bRndOff = false;
                bool bOthChg = false;
                bool bDiscount = false;
                bool bCessNonAdvl = false;
                bool bCESSNonAdvl = false;
                bool bCESSState = false;
                string sRoundoffCalc = string.Empty;
                string sOtherChargesCalc = string.Empty;
                string sDiscountCalc = string.Empty;
                string sCESSNonAdvlCalc2 = string.Empty;
                // Name of the separate shipping master table. The shipping GSTIN logic and the
                // shipping joins are used only when iShipAddIsASeperateMaster is positive and this
                // name also comes back non-empty.
                string sShipAddTable = string.Empty;

                if (iShipAddIsASeperateMaster > 0)
                {
                    // Resolves the table name for the given master id. Any error text goes into
                    // strQryErr and is overwritten later; only whether the returned name is empty
                    // affects the query.
                    sShipAddTable = objBLGen.GetMasterTableName(iCompId, iShipAddIsASeperateMaster, ref strQryErr);
                }

                // Trims parameter names in place, which changes the objects in the caller's list.
                // The exact string matches below depend on this; for example, " irt " would
                // otherwise not match "irt". A null sParameterName throws here and ends in the
                // catch block.
                lstVMD.ForEach(x => { x.sParameterName = x.sParameterName.Trim(); });

                // CGST and SGST are resolved separately, each from the first mapping with that
                // name. Either may stay empty while the other is set, and that decides which
                // SELECT variant is chosen later.
                var crt_srt = lstVMD.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt").ToList();
                if (crt_srt.Count > 0)
                {
                    // The result has the form table + year + "." + column. For example, table
                    // tCore_IndtaBodyScreenData_, year 5 and column CGSTInput give
                    // tCore_IndtaBodyScreenData_5.CGSTInput. Every other mapping below produces a
                    // reference of the same shape.
                    GSTFieldsMapping objCGSTField = lstVMD.Where(x => x.sParameterName == "crt").FirstOrDefault();
                    if (objCGSTField != null && !string.IsNullOrEmpty(objCGSTField.sColumn))
                        sCGSTCalc = objCGSTField.sTableName + iYearId + "." + objCGSTField.sColumn;
                    GSTFieldsMapping objSGSTField = lstVMD.Where(x => x.sParameterName == "srt").FirstOrDefault();
                    if (objSGSTField != null && !string.IsNullOrEmpty(objSGSTField.sColumn))
                        sSGSTCalc = objSGSTField.sTableName + iYearId + "." + objSGSTField.sColumn;
                }

                // This is the IGST rate reference. Wherever its value on a row is above zero, it
                // takes precedence over CGST plus SGST in the Rate and back-calculated
                // TaxableValue formulas.
                var irt = lstVMD.Where(x => x.sParameterName == "irt").ToList();
                if (irt.Count > 0)
                {
                    // Only the first "irt" mapping is read; later duplicates have no effect. A
                    // mapping with an empty column leaves sIGSTCalc empty, exactly as if it were
                    // absent.
                    if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "irt").ToList()[0].sColumn))
                        sIGSTCalc = lstVMD.Where(x => x.sParameterName == "irt").ToList()[0].sTableName + iYearId + "." + lstVMD.Where(x => x.sParameterName == "irt").ToList()[0].sColumn;
                }

                // csrt supplies the cess rate. Its unreplaced reference feeds CessRate, and its
                // "Val" form becomes one term of the Cess total.
                var csrt = lstVMD.Where(x => x.sParameterName == "csrt").ToList();
                if (csrt.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn))
                        sIGSTCess = lstVMD.Where(x => x.sParameterName == "csrt").ToList()[0].sTableName + iYearId + "." + lstVMD.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn;
                }

                // txval supplies a stored taxable value. When present, it replaces the
                // back-calculated TaxableValue and is added to the tax amounts to form InvValue.
                var txval = lstVMD.Where(x => x.sParameterName == "txval").ToList();
                if (txval.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "txval").ToList()[0].sColumn))
                        sValueCalc = lstVMD.Where(x => x.sParameterName == "txval").ToList()[0].sTableName + iYearId + "." + lstVMD.Where(x => x.sParameterName == "txval").ToList()[0].sColumn;
                }

                // Round-off, other charges, discount and the three cess-amount mappings are taken
                // only when iHBSFM is 3 or 4. Any other value leaves the reference empty, so the
                // parameter behaves as if it were not mapped.
                var roundoff = lstVMD.Where(x => x.sParameterName == "roundoff").ToList();
                if (roundoff.Count > 0)
                {
                    if (lstVMD.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 3 || lstVMD.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn))
                            sRoundoffCalc = lstVMD.Where(x => x.sParameterName == "roundoff").ToList()[0].sTableName + iYearId + "." + lstVMD.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn;
                        // Only the value 4 sets bRndOff. With 3 the reference is built, but
                        // RoundOff reads it only under bRndOff, so the output column stays zero
                        // and bFooterRoundOff is 0.
                        if (lstVMD.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 4)
                        {
                            bRndOff = true;
                        }
                    }
                }

                // For other charges, iHBSFM 4 makes each row report its own value. With 3, a
                // correlated subquery reports the total over all body rows of the same invoice.
                var otherCharges = lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList();
                if (otherCharges.Count > 0)
                {
                    if (lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 3 || lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sColumn))
                            sOtherChargesCalc = lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sTableName + iYearId + "." + lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sColumn;
                        if (lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 4)
                        {
                            bOthChg = true;
                        }
                    }
                }

                // For discount, only iHBSFM 4 produces a value, which is emitted negated. With 3
                // the reference is built but the Discount column is zero.
                var discount = lstVMD.Where(x => x.sParameterName == "Discount").ToList();
                if (discount.Count > 0)
                {
                    if (lstVMD.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 3 || lstVMD.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "Discount").ToList()[0].sColumn))
                            sDiscountCalc = lstVMD.Where(x => x.sParameterName == "Discount").ToList()[0].sTableName + iYearId + "." + lstVMD.Where(x => x.sParameterName == "Discount").ToList()[0].sColumn;
                        if (lstVMD.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 4)
                        {
                            bDiscount = true;
                        }
                    }
                }

                // The non-ad-valorem cess amount joins the Cess total whenever its reference is
                // non-empty, for iHBSFM 3 and 4 alike. It has no rate column of its own.
                var cesNonAdVal = lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList();
                if (cesNonAdVal.Count > 0)
                {
                    if (lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 3 || lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn))
                            sCESSNonAdvlCalc = lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sTableName + iYearId + "." + lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn;
                        if (lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 4)
                        {
                            bCessNonAdvl = true;
                        }
                    }
                }

                // For state cess, the unreplaced reference is emitted as StateCesRate and its
                // "Val" form is added into the Cess total.
                var stateCes = lstVMD.Where(x => x.sParameterName == "StateCes").ToList();
                if (stateCes.Count > 0)
                {
                    if (lstVMD.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 3 || lstVMD.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn))
                            sCESSStateCalc = lstVMD.Where(x => x.sParameterName == "StateCes").ToList()[0].sTableName + iYearId + "." + lstVMD.Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn;
                        if (lstVMD.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 4)
                        {
                            bCESSState = true;
                        }
                    }
                }

                // A second non-ad-valorem cess amount. Like the first, it is added into Cess and
                // to GROUP BY whenever its reference is non-empty, with no rate column.
                var stateCesNonAdvl = lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList();
                if (stateCesNonAdvl.Count > 0)
                {
                    if (lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 3 || lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn))
                            sCESSNonAdvlCalc2 = lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sTableName + iYearId + "." + lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn;
                        if (lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 4)
                        {
                            bCESSNonAdvl = true;
                        }
                    }
                }

                // NumericPrefix is 1 when the voucher number contains no non-digit character. For
                // example, "1024" gives 1 and "INV-7" gives 0. An empty number also gives 1,
                // because the NOT LIKE pattern finds no character to reject.
                sbQry.AppendFormat("SELECT CASE WHEN (tCore_Header_{0}.sVoucherNo NOT LIKE '%[^0-9]%') THEN 1 ELSE 0 END as NumericPrefix,tCore_Header_{0}.iHeaderId,cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo,", iYearId);
                // ValidCustomerType is 1 only for account types 5, 6 and 7. The year argument
                // passed here is not referenced by this format string.
                sbQry.AppendFormat(" CASE WHEN (bookac.iAccountType in (5,6,7)) then 1 else 0 END as ValidCustomerType,bookac.iAccountType,", iYearId);
                // Translates ProductCategory into text: NULL or 0 becomes "Normal", 1 to 5 become
                // the named categories, and any other value gives an empty string.
                sbQry.AppendFormat(" CASE WHEN (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0)) THEN 'Normal' WHEN (vmCore_Product.ProductCategory = 1) THEN 'Capital Goods' WHEN (vmCore_Product.ProductCategory = 2) THEN 'Exempted' WHEN(vmCore_Product.ProductCategory = 3) THEN 'Non-GST' WHEN(vmCore_Product.ProductCategory = 4) THEN 'Reverse Charge' WHEN (vmCore_Product.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,");
                // When the company setting checked here is on, ProdType is derived from the
                // HSN/SAC code; otherwise it comes from iProductType.
                if (objBLGen.IsItemtypeHSNcodeEnabled(iCompId))
                {
                    // A CHARINDEX result of 1 means the code starts with "99". For example,
                    // "998314" gives Service, while "1999" matches at position 2 and gives Goods.
                    // A NULL code becomes an empty string and gives Goods.
                    sbQry.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(vmCore_Product.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                }
                else
                {
                    // Only iProductType 1 counts as Service; every other value, including NULL,
                    // yields Goods.
                    sbQry.AppendFormat(" CASE WHEN (vmCore_Product.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                }

                // Emits sBType as a literal Document column. Single quotes are doubled, so a value
                // like B'2 becomes 'B''2' and cannot end the literal early; a null sBType becomes
                // an empty literal.
                sbQry.Append("'" + (sBType ?? string.Empty).Replace("'", "''") + "' Document,ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers,");
                // Offline and online uploads format the invoice date through different SQL
                // functions. OriginalInvDate makes the same choice further on.
                if (!bOnline)
                {
                    sbQry.AppendFormat(" dbo.fGST_GetDate(tCore_Header_{0}.iDate) InvDate,", iYearId);
                }
                else
                {
                    sbQry.AppendFormat(" dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) InvDate,", iYearId);
                }

                // With a separate shipping master, GSTIN comes from the shipping tag's record.
                // When that record's code is "NA", the booking account's GSTIN is used instead,
                // and the validity test follows the same source.
                if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(sShipAddTable))
                {
                    // The shipping name and code are emitted as empty strings when no shipping
                    // record joins.
                    sbQry.Append("ISNULL(shipAcct.sName,'') ShippingTagName,ISNULL(shipAcct.sCode,'') ShippingTagCode,");
                    if (sBType == "B2B")
                    {
                        // For B2B, ValidGSTIN is 1 when the chosen GSTIN is non-empty.
                        sbQry.Append("CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN ISNULL(bookac.GSTIN,'') ELSE ISNULL(shipAcct.GSTIN,'') END as GSTIN, CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) ELSE (CASE WHEN (ISNULL(shipAcct.GSTIN, '') <> '') THEN 1 ELSE 0 END) END as ValidGSTIN, ");
                        // ValidProduct is 1 when iProductType is above 1 with category NULL, 0 or
                        // 1, or when iProductType is 1 with category NULL or 0. For example, type
                        // 2 with category 1 passes and type 1 with category 1 fails. Only the B2B
                        // variant also accepts category 4 rows.
                        sbQry.Append("CASE WHEN ((vmCore_Product.iProductType > 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0,1))) OR ((vmCore_Product.iProductType = 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0))) OR (vmCore_Product.ProductCategory IN (4)) THEN 1 ELSE 0 END as ValidProduct,");
                    }
                    else if (sBType == "B2C")
                    {
                        // B2C reverses the GSTIN test: ValidGSTIN is 1 only when the chosen GSTIN
                        // is empty.
                        sbQry.Append("CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN ISNULL(bookac.GSTIN,'') ELSE ISNULL(shipAcct.GSTIN,'') END as GSTIN, CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 0 ELSE 1 END) ELSE (CASE WHEN (ISNULL(shipAcct.GSTIN, '') <> '') THEN 0 ELSE 1 END) END as ValidGSTIN, ");
                        sbQry.Append("CASE WHEN ((vmCore_Product.iProductType > 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0,1))) OR ((vmCore_Product.iProductType = 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0))) THEN 1 ELSE 0 END as ValidProduct,");
                    }
                    else
                    {
                        // Other business types look at theader.ex_tp. When it is NULL, 0 or 1, an
                        // empty GSTIN is valid; any other value needs a non-empty GSTIN. For
                        // example, ex_tp 2 with a GSTIN present gives 1.
                        sbQry.Append("CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN ISNULL(bookac.GSTIN,'') ELSE ISNULL(shipAcct.GSTIN,'') END as GSTIN, CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN (CASE WHEN (ISNULL(theader.ex_tp,0) IN (0,1)) THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 0 ELSE 1 END) ELSE (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) END) ELSE (CASE WHEN (ISNULL(theader.ex_tp,0) IN (0,1)) THEN (CASE WHEN (ISNULL(shipAcct.GSTIN, '') <> '') THEN 0 ELSE 1 END) ELSE (CASE WHEN (ISNULL(shipAcct.GSTIN, '') <> '') THEN 1 ELSE 0 END) END) END as ValidGSTIN, ");
                        sbQry.Append("CASE WHEN ((vmCore_Product.iProductType > 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0,1))) OR ((vmCore_Product.iProductType = 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0))) THEN 1 ELSE 0 END as ValidProduct,");
                    }
                }
                else
                {
                    // Without a shipping master, the same three GSTIN rules apply directly to the
                    // booking account's GSTIN.
                    if (sBType == "B2B")
                    {
                        sbQry.Append("ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END as ValidGSTIN, ");
                        sbQry.Append("CASE WHEN ((vmCore_Product.iProductType > 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0,1))) OR ((vmCore_Product.iProductType = 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0))) OR (vmCore_Product.ProductCategory IN (4)) THEN 1 ELSE 0 END as ValidProduct,");
                    }
                    else if (sBType == "B2C")
                    {
                        sbQry.Append("ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 0 ELSE 1 END as ValidGSTIN, ");
                        sbQry.Append("CASE WHEN ((vmCore_Product.iProductType > 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0,1))) OR ((vmCore_Product.iProductType = 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0))) THEN 1 ELSE 0 END as ValidProduct,");
                    }
                    else
                    {
                        sbQry.Append("ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(theader.ex_tp,0) IN (0,1)) THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 0 ELSE 1 END) ELSE (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) END as ValidGSTIN, ");
                        sbQry.Append("CASE WHEN ((vmCore_Product.iProductType > 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0,1))) OR ((vmCore_Product.iProductType = 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0))) THEN 1 ELSE 0 END as ValidProduct,");
                    }
                }

                sbQry.AppendFormat("");
                // When bReportTransCurrency is true, amounts are emitted as stored. When it is
                // false, each amount is multiplied by the body row's fExchangeRate, which is read
                // as 1 when no FX row joins. Rate columns are not scaled in either mode.
                if (objPref.bReportTransCurrency)
                {
                    // EXP rows also depend on theader.ex_tp. When it is NULL, 1 or 3, the tax
                    // columns and Rate are zero and ValidRate is 1; any other value takes these
                    // columns from the mappings.
                    if (sBType == "EXP")
                    {
                        // Picks one of four shapes: IGST with CGST or SGST, IGST alone, CGST and
                        // SGST together, or nothing usable. Each shape emits IGST, IGSTAmount,
                        // CGST, CGSTAmount, SGST, SGSTAmount, Rate, ValidRate and InvValue, so the
                        // result always carries those columns.
                        if ((!string.IsNullOrEmpty(sCGSTCalc) || !string.IsNullOrEmpty(sSGSTCalc)) && !string.IsNullOrEmpty(sIGSTCalc))
                        {
                            // Each mapped reference is used twice. As written it is read as the
                            // rate; with "Input" replaced by "Val" it is read as the amount, e.g.
                            // tCore_IndtaBodyScreenData_5.IGSTInput becomes
                            // tCore_IndtaBodyScreenData_5.IGSTVal. Replace changes every
                            // occurrence, so the table part of a mapping must not contain "Input".
                            sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sIGSTCalc + ",0) as decimal(20,2)) END as IGST,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST((ISNULL(" + sIGSTCalc.Replace("Input", "Val") + ",0)) as decimal(20,2)) END as IGSTAmount,");
                            sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sCGSTCalc + ",0) as decimal(20,2)) END as CGST,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST((ISNULL(" + sCGSTCalc.Replace("Input", "Val") + ",0)) as decimal(20,2)) END as CGSTAmount,");
                            sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sSGSTCalc + ",0) as decimal(20,2)) END as SGST,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST((ISNULL(" + sSGSTCalc.Replace("Input", "Val") + ",0)) as decimal(20,2)) END as SGSTAmount,");
                            // Rate prefers IGST when its value on the row is above zero; otherwise
                            // CGST and SGST are added. For example, IGST 0 with 9 + 9 gives
                            // 18.000.
                            sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sIGSTCalc + ",0) > 0) THEN CAST(ISNULL(" + sIGSTCalc + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + sCGSTCalc + ",0) as decimal(10,3)) + CAST(ISNULL(" + sSGSTCalc + ",0) as decimal(10,3))) END) END as Rate,");
                            // ValidRate is 1 when the rate, cast to two decimals, equals one of
                            // the listed values. For example, 2.5 + 2.5 = 5.00 passes and 9 + 8 =
                            // 17.00 fails.
                            sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN 1 ELSE (CASE WHEN (ISNULL(" + sIGSTCalc + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + sIGSTCalc + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN((CAST(ISNULL(" + sCGSTCalc + ", 0) as decimal(20, 2)) + CAST(ISNULL(" + sSGSTCalc + ", 0) as decimal(20, 2))) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END) END as ValidRate,");
                            if (string.IsNullOrEmpty(sValueCalc))
                            {
                                // Without a txval mapping, TaxableValue is back-calculated as 100
                                // / SUM(rate) * SUM(amount) over the grouped rows. For example,
                                // rate 18 with amount 180 gives 1000.00. NULLIF turns a zero rate
                                // sum into NULL, so the result becomes 0 instead of a
                                // divide-by-zero error, and ABS keeps it positive.
                                sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sIGSTCalc + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTCalc + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sIGSTCalc.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTCalc + ") as decimal(20, 2)) + cast(SUM(" + sSGSTCalc + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sCGSTCalc.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + sSGSTCalc.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) END) END as TaxableValue,");
                                // InvValue falls back to ABS(mAmount2) when all three rates on the
                                // row are zero. Otherwise it adds the tax amount to the
                                // back-calculated taxable value; for example, 180 + 1000 gives
                                // 1180.00.
                                sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(ABS(tCore_Data_" + iYearId + ".mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN ((ISNULL(" + sIGSTCalc + ",0) + ISNULL(" + sCGSTCalc + ",0) + ISNULL(" + sSGSTCalc + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_" + iYearId + ".mAmount2),0) as decimal(20, 2)) ELSE(CASE WHEN (ISNULL(" + sIGSTCalc + ",0) > 0) THEN ISNULL(ABS(CAST((ABS(ISNULL(" + sIGSTCalc.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTCalc + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sIGSTCalc.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST((ABS(ISNULL(" + sCGSTCalc.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + sSGSTCalc.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTCalc + ") as decimal(20, 2)) + cast(SUM(" + sSGSTCalc + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sCGSTCalc.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + sSGSTCalc.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END) END as InvValue,", iYearId);
                            }
                            else
                            {
                                // With a txval mapping, a positive stored value is used directly,
                                // and a zero or missing one falls back to ABS(mAmount2). Taxed
                                // rows add the stored value to the tax amount instead of the
                                // derived figure.
                                sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN (CASE WHEN (ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END) ELSE (CASE WHEN ((ISNULL(" + sIGSTCalc + ",0) + ISNULL(" + sCGSTCalc + ",0) + ISNULL(" + sSGSTCalc + ",0)) = 0) THEN (CASE WHEN (ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END) ELSE (CASE WHEN (ISNULL(" + sIGSTCalc + ",0) > 0) THEN ISNULL(ABS(CAST((ABS(ISNULL(" + sIGSTCalc.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST((ABS(ISNULL(" + sCGSTCalc.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + sSGSTCalc.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0) END) END) END as InvValue,", iYearId);
                            }

                            // Grouping on both the rate and the amount expressions keeps lines
                            // with different rates or amounts on separate rows. It also means the
                            // SUM calls above only total rows that already share those values.
                            sGroupColumns = sGroupColumns + ",ISNULL(" + sIGSTCalc + ",0),ISNULL(" + sCGSTCalc + ",0),ISNULL(" + sSGSTCalc + ",0),ISNULL(" + sIGSTCalc.Replace("Input", "Val") + ",0),ISNULL(" + sCGSTCalc.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTCalc.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sIGSTCalc))
                        {
                            // IGST-only mapping: the CGST and SGST columns and their amounts are
                            // constant zeros, and Rate is the IGST rate alone.
                            sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sIGSTCalc + ",0) as decimal(20,2)) END as IGST,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST((ISNULL(" + sIGSTCalc.Replace("Input", "Val") + ",0)) as decimal(20,2)) END as IGSTAmount,");
                            sbQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                            sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sIGSTCalc + ",0) as decimal(20,2)) END as Rate,");
                            sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN 1 ELSE (CASE WHEN (CAST(ISNULL(" + sIGSTCalc + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");
                            if (string.IsNullOrEmpty(sValueCalc))
                            {
                                sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTCalc + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sIGSTCalc.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) END as TaxableValue,");
                                // Here a zero IGST rate on the row sends InvValue to
                                // ABS(mAmount2). Otherwise InvValue is the IGST amount plus the
                                // derived taxable value.
                                sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(ABS(tCore_Data_" + iYearId + ".mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sIGSTCalc + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_" + iYearId + ".mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + sIGSTCalc.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTCalc + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sIGSTCalc.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END) END as InvValue,", iYearId);
                            }
                            else
                            {
                                sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN (CASE WHEN (ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END) ELSE (CASE WHEN (ISNULL(" + sIGSTCalc + ",0) = 0) THEN (CASE WHEN (ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END) ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + sIGSTCalc.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END) END as InvValue,", iYearId);
                            }

                            sGroupColumns = sGroupColumns + ",ISNULL(" + sIGSTCalc + ",0),ISNULL(" + sIGSTCalc.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sCGSTCalc) && !string.IsNullOrEmpty(sSGSTCalc))
                        {
                            // CGST and SGST without IGST: both halves must be mapped. A mapping
                            // with only one of them falls through to the all-zero branch.
                            sbQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,");
                            sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sCGSTCalc + ",0) as decimal(20,2)) END as CGST,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST((ISNULL(" + sCGSTCalc.Replace("Input", "Val") + ",0)) as decimal(20,2)) END as CGSTAmount,");
                            sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sSGSTCalc + ",0) as decimal(20,2)) END as SGST,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST((ISNULL(" + sSGSTCalc.Replace("Input", "Val") + ",0)) as decimal(20,2)) END as SGSTAmount,");
                            // Both halves are cast to decimal(10,3) before adding, so 2.5 and 2.5
                            // give 5.000.
                            sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sCGSTCalc + ",0) as decimal(10,3)) + CAST(ISNULL(" + sSGSTCalc + ",0) as decimal(10,3)) END as Rate,");
                            sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN 1 ELSE (CASE WHEN ((CAST(ISNULL(" + sCGSTCalc + ", 0) as decimal(20, 2)) + CAST(ISNULL(" + sSGSTCalc + ", 0) as decimal(20, 2))) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");
                            if (string.IsNullOrEmpty(sValueCalc))
                            {
                                // Same back-calculation, with the two rate sums added and the two
                                // amount sums added. For example, rates 9 + 9 and amounts 90 + 90
                                // give 100 / 18 * 180 = 1000.00.
                                sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTCalc + ") as decimal(20, 2)) + cast(SUM(" + sSGSTCalc + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sCGSTCalc.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + sSGSTCalc.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,");
                                sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(ABS(tCore_Data_" + iYearId + ".mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN ((ISNULL(" + sCGSTCalc + ",0) + ISNULL(" + sSGSTCalc + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_" + iYearId + ".mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + sCGSTCalc.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + sSGSTCalc.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTCalc + ") as decimal(20, 2)) + cast(SUM(" + sSGSTCalc + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sCGSTCalc.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + sSGSTCalc.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END) END as InvValue,", iYearId);
                            }
                            else
                            {
                                sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN (CASE WHEN (ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END) ELSE (CASE WHEN ((ISNULL(" + sCGSTCalc + ",0) + ISNULL(" + sSGSTCalc + ",0)) = 0) THEN (CASE WHEN (ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END) ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + sCGSTCalc.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + sSGSTCalc.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END) END as InvValue,", iYearId);
                            }

                            sGroupColumns = sGroupColumns + ",ISNULL(" + sCGSTCalc + ",0),ISNULL(" + sSGSTCalc + ",0),ISNULL(" + sCGSTCalc.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTCalc.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            // When no tax is mapped, all tax columns, Rate and InvValue are zero
                            // and ValidRate is 0, so these rows carry an invalid-rate flag.
                            sbQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                            sbQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate,CAST(ISNULL(0,0) as decimal(20,2)) InvValue,");
                        }

                        // This TaxableValue is emitted after the tax branch. When txval is mapped,
                        // the column comes from here rather than from the branch, which emits only
                        // InvValue in that case.
                        if (!string.IsNullOrEmpty(sValueCalc))
                        {
                            // EXP uses the stored taxable value when positive and ABS(mAmount2)
                            // otherwise; ex_tp plays no part in this column.
                            sbQry.AppendFormat("CASE WHEN (ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END as TaxableValue,", iYearId);
                            sGroupColumns = sGroupColumns + ",ISNULL(" + sValueCalc.Replace("Input", "Val") + ",0)";
                        }
                        else if (string.IsNullOrEmpty(sCGSTCalc) && string.IsNullOrEmpty(sSGSTCalc) && string.IsNullOrEmpty(sIGSTCalc) && string.IsNullOrEmpty(sValueCalc))
                        {
                            // With nothing mapped at all, a zero TaxableValue keeps the column
                            // present in the result.
                            sbQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ");
                        }

                        // bRndOff corresponds to iHBSFM 4. It makes RoundOff read the row's value
                        // and sets bFooterRoundOff to 1; otherwise both are zero.
                        if (bRndOff)
                        {
                            if (!string.IsNullOrEmpty(sRoundoffCalc))
                            {
                                sbQry.AppendFormat("CAST(ISNULL(" + sRoundoffCalc.Replace("Input", "Val") + ",0) as decimal(20,2)) RoundOff,");
                                sGroupColumns = sGroupColumns + ",ISNULL(" + sRoundoffCalc.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                sbQry.Append("CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                            }
                            sbQry.Append("1 bFooterRoundOff,");
                        }
                        else
                        {
                            sbQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) RoundOff, ");
                            sbQry.Append("0 bFooterRoundOff,");
                        }

                        // Other charges: with the flag set, the row's own value is emitted and
                        // grouped on. Otherwise a correlated subquery totals the column over every
                        // body row of the same header.
                        if (!string.IsNullOrEmpty(sOtherChargesCalc))
                        {
                            if (bOthChg)
                            {
                                sbQry.AppendFormat("CAST(ISNULL(" + sOtherChargesCalc.Replace("Input", "Val") + ",0) as decimal(20,2)) OtherCharges,");
                                sGroupColumns = sGroupColumns + ",ISNULL(" + sOtherChargesCalc.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                // The mapped table reference is swapped for the alias idoth before
                                // "Input" becomes "Val". For example,
                                // tCore_IndtaBodyScreenData_5.OthInput becomes idoth.OthVal, so
                                // the subquery reads its own join. Because the subquery returns
                                // one value per header, every line of an invoice shows the same
                                // invoice-level total.
                                sbQry.AppendFormat("(select CAST(ISNULL(SUM(" + sOtherChargesCalc.Replace("tCore_IndtaBodyScreenData_" + iYearId, "idoth").Replace("Input", "Val") + "), 0) as decimal(20,2)) from tCore_Data_{0} dataoth JOIN tCore_IndtaBodyScreenData_{0} idoth ON idoth.iBodyId = dataoth.iBodyId WHERE dataoth.iHeaderId = tCore_Header_{0}.iHeaderId) OtherCharges,", iYearId);
                            }
                        }
                        else
                        {
                            sbQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) OtherCharges, ");
                        }

                        // bFooterOthChg reports the flag even when the other-charges reference is
                        // empty and the OtherCharges column is zero.
                        if (bOthChg)
                        {
                            sbQry.Append("1 bFooterOthChg,");
                        }
                        else
                        {
                            sbQry.Append("0 bFooterOthChg,");
                        }

                        if (!string.IsNullOrEmpty(sDiscountCalc))
                        {
                            if (bDiscount)
                            {
                                // Discount is emitted as the negated row value; for example, a
                                // stored 50 appears as -50.00.
                                sbQry.AppendFormat("CAST(ISNULL(" + sDiscountCalc.Replace("Input", "Val") + ",0) * -1 as decimal(20,2)) Discount,");
                                sGroupColumns = sGroupColumns + ",ISNULL(" + sDiscountCalc.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                sbQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                            }
                        }
                        else
                        {
                            sbQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                        }

                        if (bDiscount)
                        {
                            sbQry.Append("1 bFooterDiscount,");
                        }
                        else
                        {
                            sbQry.Append("0 bFooterDiscount,");
                        }

                        // Cess amount terms are gathered into a list and later joined with " + "
                        // into one expression; for example, two mapped cesses produce a + b.
                        List<string> lstCess = new List<string>();
                        if (!string.IsNullOrEmpty(sIGSTCess))
                        {
                            lstCess.Add("CAST(ISNULL(" + sIGSTCess.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            // CessRate uses the unreplaced csrt reference, the rate side, while
                            // the list receives its "Val" amount.
                            sbQry.Append("CAST(ISNULL(" + sIGSTCess + ",0) as decimal(20,2)) CessRate,");
                            sGroupColumns = sGroupColumns + ",ISNULL(" + sIGSTCess + ",0),ISNULL(" + sIGSTCess.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sbQry.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                        }

                        // Non-ad-valorem amounts have no rate column, so they only add to Cess and
                        // to GROUP BY.
                        if (!string.IsNullOrEmpty(sCESSNonAdvlCalc))
                        {
                            lstCess.Add("CAST(ISNULL(" + sCESSNonAdvlCalc.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sGroupColumns = sGroupColumns + ",ISNULL(" + sCESSNonAdvlCalc.Replace("Input", "Val") + ",0)";
                        }

                        if (!string.IsNullOrEmpty(sCESSStateCalc))
                        {
                            lstCess.Add("CAST(ISNULL(" + sCESSStateCalc.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sbQry.Append("CAST(ISNULL(" + sCESSStateCalc + ",0) as decimal(20,2)) StateCesRate,");
                            sGroupColumns = sGroupColumns + ",ISNULL(" + sCESSStateCalc + ",0),ISNULL(" + sCESSStateCalc.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sbQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,");
                        }

                        if (!string.IsNullOrEmpty(sCESSNonAdvlCalc2))
                        {
                            lstCess.Add("CAST(ISNULL(" + sCESSNonAdvlCalc2.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sGroupColumns = sGroupColumns + ",ISNULL(" + sCESSNonAdvlCalc2.Replace("Input", "Val") + ",0)";
                        }

                        // With no cess mapped, Cess is a constant zero so the column still exists.
                        if (lstCess.Count > 0)
                        {
                            // For EXP, Cess is zero when ex_tp is NULL or 1. Unlike the other tax
                            // columns, ex_tp 3 still carries cess.
                            string sCess = "CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE (" + string.Join(" + ", lstCess) + ") END";
                            sbQry.AppendFormat("{0} Cess,", sCess);
                        }
                        else
                        {
                            sbQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess,");
                        }
                        // Grouping on the exchange rate keeps rows with different rates apart. It
                        // is appended in every variant, including those where amounts are not
                        // scaled.
                        sGroupColumns += ",mCurrency.fExchangeRate";
                    }
                    else
                    {
                        // Non-EXP rows ignore ex_tp and always take their tax columns from the
                        // mappings.
                        if ((!string.IsNullOrEmpty(sCGSTCalc) || !string.IsNullOrEmpty(sSGSTCalc)) && !string.IsNullOrEmpty(sIGSTCalc))
                        {
                            // Amounts are reported as stored here, with rates and amounts both
                            // cast to two decimals.
                            sbQry.AppendFormat("CAST(ISNULL(" + sIGSTCalc + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + sIGSTCalc.Replace("Input", "Val") + ",0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + sCGSTCalc + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sCGSTCalc.Replace("Input", "Val") + ",0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + sSGSTCalc + ",0) as decimal(20,2)) SGST,CAST(ISNULL(" + sSGSTCalc.Replace("Input", "Val") + ",0) as decimal(20,2)) SGSTAmount,");
                            sbQry.AppendFormat("CASE WHEN (ISNULL(" + sIGSTCalc + ",0) > 0) THEN CAST(ISNULL(" + sIGSTCalc + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + sCGSTCalc + ",0) as decimal(10,3)) + CAST(ISNULL(" + sSGSTCalc + ",0) as decimal(10,3))) END as Rate,");
                            // This ValidRate adds the halves at five decimals before comparing
                            // with the list. So 2.5 + 2.5 = 5.00000 matches 5.00, while 2.505 +
                            // 2.5 does not.
                            sbQry.AppendFormat("CASE WHEN (ISNULL(" + sIGSTCalc + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + sIGSTCalc + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN (CAST((CAST(ISNULL(" + sCGSTCalc + ", 0) as decimal(20,5)) + CAST(ISNULL(" + sSGSTCalc + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");
                            if (string.IsNullOrEmpty(sValueCalc))
                            {
                                // Same 100 / rate * amount back-calculation as for EXP but without
                                // ABS, so negative stored amounts give a negative TaxableValue.
                                sbQry.AppendFormat("CASE WHEN (ISNULL(" + sIGSTCalc + ",0) > 0) THEN ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sIGSTCalc + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGSTCalc.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)),0) ELSE ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sCGSTCalc + ") as decimal(20, 2)) + cast(SUM(" + sSGSTCalc + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGSTCalc.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTCalc.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) END as TaxableValue,");
                                // When all rates are zero, InvValue is mAmount2 negated rather
                                // than made absolute. For example, -1180 gives 1180 and +1180
                                // gives -1180.
                                sbQry.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTCalc + ",0) + ISNULL(" + sCGSTCalc + ",0) + ISNULL(" + sSGSTCalc + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_" + iYearId + ".mAmount2 * -1,0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sIGSTCalc + ",0) > 0) THEN ISNULL(CAST(ISNULL(" + sIGSTCalc.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sIGSTCalc + ") as decimal(20, 2))), 0) * NULLIF((+cast( SUM(" + sIGSTCalc.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)) ,0) ,0) ELSE ISNULL(CAST(ISNULL(" + sCGSTCalc.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sSGSTCalc.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sCGSTCalc + ") as decimal(20, 2)) + cast(SUM(" + sSGSTCalc + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGSTCalc.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTCalc.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) ,0) END) END as InvValue,", iYearId);
                            }
                            else
                            {
                                // With txval mapped, InvValue is the tax amount plus the stored
                                // taxable value; no back-calculation is done.
                                sbQry.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTCalc + ",0) + ISNULL(" + sCGSTCalc + ",0) + ISNULL(" + sSGSTCalc + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_" + iYearId + ".mAmount2 * -1,0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sIGSTCalc + ",0) > 0) THEN ISNULL(CAST(ISNULL(" + sIGSTCalc.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(CAST(ISNULL(" + sCGSTCalc.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sSGSTCalc.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iYearId);
                            }

                            sGroupColumns = sGroupColumns + ",ISNULL(" + sIGSTCalc + ",0),ISNULL(" + sCGSTCalc + ",0),ISNULL(" + sSGSTCalc + ",0),ISNULL(" + sIGSTCalc.Replace("Input", "Val") + ",0),ISNULL(" + sCGSTCalc.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTCalc.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sIGSTCalc))
                        {
                            // IGST-only for non-EXP: Rate is the IGST rate alone, and ValidRate
                            // compares it with the list at two decimals.
                            sbQry.AppendFormat("CAST(ISNULL(" + sIGSTCalc + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + sIGSTCalc.Replace("Input", "Val") + ",0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                            sbQry.AppendFormat("CAST(ISNULL(" + sIGSTCalc + ",0) as decimal(20,2)) Rate,");
                            sbQry.AppendFormat("CASE WHEN (CAST(ISNULL(" + sIGSTCalc + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                            if (string.IsNullOrEmpty(sValueCalc))
                            {
                                sbQry.AppendFormat("ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sIGSTCalc + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGSTCalc.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)),0) TaxableValue,");
                                // A zero IGST rate on the row falls back to negated mAmount2;
                                // otherwise InvValue is the IGST amount plus the derived taxable
                                // value.
                                sbQry.AppendFormat("CASE WHEN (ISNULL(" + sIGSTCalc + ",0) = 0) THEN CAST(ISNULL(tCore_Data_" + iYearId + ".mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(" + sIGSTCalc.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sIGSTCalc + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGSTCalc.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)) ,0) ,0) END as InvValue,", iYearId);
                            }
                            else
                            {
                                sbQry.AppendFormat("CASE WHEN (ISNULL(" + sIGSTCalc + ",0) = 0) THEN CAST(ISNULL(tCore_Data_" + iYearId + ".mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(" + sIGSTCalc.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END as InvValue,", iYearId);
                            }

                            sGroupColumns = sGroupColumns + ",ISNULL(" + sIGSTCalc + ",0),ISNULL(" + sIGSTCalc.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sCGSTCalc) && !string.IsNullOrEmpty(sSGSTCalc))
                        {
                            // CGST plus SGST for non-EXP, again with no ex_tp conditions.
                            sbQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + sCGSTCalc + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sCGSTCalc.Replace("Input", "Val") + ",0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + sSGSTCalc + ",0) as decimal(20,2)) SGST,CAST(ISNULL(" + sSGSTCalc.Replace("Input", "Val") + ",0) as decimal(20,2)) SGSTAmount,");
                            sbQry.AppendFormat("CAST(ISNULL(" + sCGSTCalc + ",0) as decimal(10,3)) + CAST(ISNULL(" + sSGSTCalc + ",0) as decimal(10,3)) Rate,");
                            sbQry.AppendFormat("CASE WHEN (CAST((CAST(ISNULL(" + sCGSTCalc + ", 0) as decimal(20,5)) + CAST(ISNULL(" + sSGSTCalc + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                            if (string.IsNullOrEmpty(sValueCalc))
                            {
                                sbQry.AppendFormat("ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sCGSTCalc + ") as decimal(20, 2)) + cast(SUM(" + sSGSTCalc + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGSTCalc.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTCalc.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) TaxableValue,");
                                sbQry.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTCalc + ",0) + ISNULL(" + sSGSTCalc + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_" + iYearId + ".mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(" + sCGSTCalc.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sSGSTCalc.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sCGSTCalc + ") as decimal(20, 2)) + cast(SUM(" + sSGSTCalc + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGSTCalc.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTCalc.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) ,0) END as InvValue,", iYearId);
                            }
                            else
                            {
                                sbQry.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTCalc + ",0) + ISNULL(" + sSGSTCalc + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_" + iYearId + ".mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(" + sCGSTCalc.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sSGSTCalc.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END as InvValue,", iYearId);
                            }

                            sGroupColumns = sGroupColumns + ",ISNULL(" + sCGSTCalc + ",0),ISNULL(" + sSGSTCalc + ",0),ISNULL(" + sCGSTCalc.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTCalc.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            // All-zero shape, identical to the EXP one, used when no usable tax
                            // mapping exists.
                            sbQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                            sbQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate,CAST(ISNULL(0,0) as decimal(20,2)) InvValue,");
                        }

                        if (!string.IsNullOrEmpty(sValueCalc))
                        {
                            // For non-EXP types, the stored txval amount is used as is, with no
                            // positive-value check and no mAmount2 fallback.
                            sbQry.AppendFormat("CAST(ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,");
                            sGroupColumns = sGroupColumns + ",ISNULL(" + sValueCalc.Replace("Input", "Val") + ",0)";
                        }
                        else if (string.IsNullOrEmpty(sCGSTCalc) && string.IsNullOrEmpty(sSGSTCalc) && string.IsNullOrEmpty(sIGSTCalc) && string.IsNullOrEmpty(sValueCalc))
                        {
                            sbQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ");
                        }

                        // Round-off, other charges, discount and cess below follow the same rules
                        // as the EXP variant, except that Cess has no ex_tp condition.
                        if (bRndOff)
                        {
                            if (!string.IsNullOrEmpty(sRoundoffCalc))
                            {
                                sbQry.AppendFormat("CAST(ISNULL(" + sRoundoffCalc.Replace("Input", "Val") + ",0) as decimal(20,2)) RoundOff,");
                                sGroupColumns = sGroupColumns + ",ISNULL(" + sRoundoffCalc.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                sbQry.Append("CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                            }
                            sbQry.Append("1 bFooterRoundOff,");
                        }
                        else
                        {
                            sbQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) RoundOff, ");
                            sbQry.Append("0 bFooterRoundOff,");
                        }

                        if (!string.IsNullOrEmpty(sOtherChargesCalc))
                        {
                            if (bOthChg)
                            {
                                sbQry.AppendFormat("CAST(ISNULL(" + sOtherChargesCalc.Replace("Input", "Val") + ",0) as decimal(20,2)) OtherCharges,");
                                sGroupColumns = sGroupColumns + ",ISNULL(" + sOtherChargesCalc.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                // The Replace only rewrites references to
                                // tCore_IndtaBodyScreenData_ plus the year; a mapping to any other
                                // table passes into the subquery unchanged.
                                sbQry.AppendFormat("(select CAST(ISNULL(SUM(" + sOtherChargesCalc.Replace("tCore_IndtaBodyScreenData_" + iYearId, "idoth").Replace("Input", "Val") + "), 0) as decimal(20,2)) from tCore_Data_{0} dataoth JOIN tCore_IndtaBodyScreenData_{0} idoth ON idoth.iBodyId = dataoth.iBodyId WHERE dataoth.iHeaderId = tCore_Header_{0}.iHeaderId) OtherCharges,", iYearId);
                            }
                        }
                        else
                        {
                            sbQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) OtherCharges, ");
                        }

                        if (bOthChg)
                        {
                            sbQry.Append("1 bFooterOthChg,");
                        }
                        else
                        {
                            sbQry.Append("0 bFooterOthChg,");
                        }

                        if (!string.IsNullOrEmpty(sDiscountCalc))
                        {
                            if (bDiscount)
                            {
                                sbQry.AppendFormat("CAST(ISNULL(" + sDiscountCalc.Replace("Input", "Val") + ",0)  * -1 as decimal(20,2)) Discount,");
                                sGroupColumns = sGroupColumns + ",ISNULL(" + sDiscountCalc.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                sbQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                            }
                        }
                        else
                        {
                            sbQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                        }

                        if (bDiscount)
                        {
                            sbQry.Append("1 bFooterDiscount,");
                        }
                        else
                        {
                            sbQry.Append("0 bFooterDiscount,");
                        }

                        // Separate list for this variant; the terms are the unscaled "Val"
                        // amounts.
                        List<string> lstCess1 = new List<string>();
                        if (!string.IsNullOrEmpty(sIGSTCess))
                        {
                            lstCess1.Add("CAST(ISNULL(" + sIGSTCess.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sbQry.Append("CAST(ISNULL(" + sIGSTCess + ",0) as decimal(20,2)) CessRate,");
                            sGroupColumns = sGroupColumns + ",ISNULL(" + sIGSTCess + ",0),ISNULL(" + sIGSTCess.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sbQry.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                        }

                        if (!string.IsNullOrEmpty(sCESSNonAdvlCalc))
                        {
                            lstCess1.Add("CAST(ISNULL(" + sCESSNonAdvlCalc.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sGroupColumns = sGroupColumns + ",ISNULL(" + sCESSNonAdvlCalc.Replace("Input", "Val") + ",0)";
                        }

                        if (!string.IsNullOrEmpty(sCESSStateCalc))
                        {
                            lstCess1.Add("CAST(ISNULL(" + sCESSStateCalc.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sbQry.Append("CAST(ISNULL(" + sCESSStateCalc + ",0) as decimal(20,2)) StateCesRate,");
                            sGroupColumns = sGroupColumns + ",ISNULL(" + sCESSStateCalc + ",0),ISNULL(" + sCESSStateCalc.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sbQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,");
                        }

                        if (!string.IsNullOrEmpty(sCESSNonAdvlCalc2))
                        {
                            lstCess1.Add("CAST(ISNULL(" + sCESSNonAdvlCalc2.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sGroupColumns = sGroupColumns + ",ISNULL(" + sCESSNonAdvlCalc2.Replace("Input", "Val") + ",0)";
                        }

                        if (lstCess1.Count > 0)
                        {
                            // Non-EXP Cess is the plain sum of the mapped cess amounts, with no
                            // ex_tp condition.
                            string sCess = "(" + string.Join(" + ", lstCess1) + ")";
                            sbQry.AppendFormat("{0} Cess,", sCess);
                        }
                        else
                        {
                            sbQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess,");
                        }
                        sGroupColumns += ",mCurrency.fExchangeRate";
                    }
                }
                else
                {
                    // Converted-amount mode uses the same branch layout as above. Each "Val"
                    // amount and each txval value is multiplied by ISNULL(mCurrency.fExchangeRate,
                    // 1) before casting; for example, 100.00 at rate 82.50 gives 8250.00.
                    if (sBType == "EXP")
                    {
                        if ((!string.IsNullOrEmpty(sCGSTCalc) || !string.IsNullOrEmpty(sSGSTCalc)) && !string.IsNullOrEmpty(sIGSTCalc))
                        {
                            // Only the amount columns are multiplied; the IGST, CGST and SGST rate
                            // columns keep their stored values.
                            sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sIGSTCalc + ",0) as decimal(20,2)) END as IGST,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGSTCalc.Replace("Input", "Val") + ",0)) as decimal(20,2)) END as IGSTAmount,");
                            sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sCGSTCalc + ",0) as decimal(20,2)) END as CGST,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGSTCalc.Replace("Input", "Val") + ",0)) as decimal(20,2)) END as CGSTAmount,");
                            sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sSGSTCalc + ",0) as decimal(20,2)) END as SGST,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGSTCalc.Replace("Input", "Val") + ",0)) as decimal(20,2)) END as SGSTAmount,");
                            sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sIGSTCalc + ",0) > 0) THEN CAST(ISNULL(" + sIGSTCalc + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + sCGSTCalc + ",0) as decimal(10,3)) + CAST(ISNULL(" + sSGSTCalc + ",0) as decimal(10,3))) END) END as Rate,");
                            sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN 1 ELSE (CASE WHEN (ISNULL(" + sIGSTCalc + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + sIGSTCalc + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN((CAST(ISNULL(" + sCGSTCalc + ", 0) as decimal(20, 2)) + CAST(ISNULL(" + sSGSTCalc + ", 0) as decimal(20, 2))) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END) END as ValidRate,");
                            if (string.IsNullOrEmpty(sValueCalc))
                            {
                                // The exchange rate multiplies the amount sums inside the
                                // back-calculation. For example, rate 18 with amount 2 at exchange
                                // rate 90 gives 100 / 18 * 180 = 1000.00.
                                sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sIGSTCalc + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTCalc + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTCalc.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTCalc + ") as decimal(20, 2)) + cast(SUM(" + sSGSTCalc + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTCalc.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTCalc.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) END) END as TaxableValue,");
                                // The zero-rate fallback reads ABS(mAmount2) directly; only the
                                // taxed path applies the exchange rate.
                                sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(ABS(tCore_Data_" + iYearId + ".mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN ((ISNULL(" + sIGSTCalc + ",0) + ISNULL(" + sCGSTCalc + ",0) + ISNULL(" + sSGSTCalc + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_" + iYearId + ".mAmount2),0) as decimal(20, 2)) ELSE(CASE WHEN (ISNULL(" + sIGSTCalc + ",0) > 0) THEN ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTCalc.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTCalc + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTCalc.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTCalc.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTCalc.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTCalc + ") as decimal(20, 2)) + cast(SUM(" + sSGSTCalc + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTCalc.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTCalc.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END) END as InvValue,", iYearId);
                            }
                            else
                            {
                                // A positive txval is multiplied by the exchange rate; a zero or
                                // missing one falls back to ABS(mAmount2), unscaled.
                                sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN (CASE WHEN (ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END) ELSE (CASE WHEN ((ISNULL(" + sIGSTCalc + ",0) + ISNULL(" + sCGSTCalc + ",0) + ISNULL(" + sSGSTCalc + ",0)) = 0) THEN (CASE WHEN (ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END) ELSE (CASE WHEN (ISNULL(" + sIGSTCalc + ",0) > 0) THEN ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTCalc.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTCalc.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTCalc.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0) END) END) END as InvValue,", iYearId);
                            }

                            sGroupColumns = sGroupColumns + ",ISNULL(" + sIGSTCalc + ",0),ISNULL(" + sCGSTCalc + ",0),ISNULL(" + sSGSTCalc + ",0),ISNULL(" + sIGSTCalc.Replace("Input", "Val") + ",0),ISNULL(" + sCGSTCalc.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTCalc.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sIGSTCalc))
                        {
                            sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sIGSTCalc + ",0) as decimal(20,2)) END as IGST,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGSTCalc.Replace("Input", "Val") + ",0)) as decimal(20,2)) END as IGSTAmount,");
                            sbQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                            sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sIGSTCalc + ",0) as decimal(20,2)) END as Rate,");
                            sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN 1 ELSE (CASE WHEN (CAST(ISNULL(" + sIGSTCalc + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");
                            if (string.IsNullOrEmpty(sValueCalc))
                            {
                                sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTCalc + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTCalc.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) END as TaxableValue,");
                                sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(ABS(tCore_Data_" + iYearId + ".mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sIGSTCalc + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_" + iYearId + ".mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTCalc.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTCalc + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTCalc.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END) END as InvValue,", iYearId);
                            }
                            else
                            {
                                sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN (CASE WHEN (ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END) ELSE (CASE WHEN (ISNULL(" + sIGSTCalc + ",0) = 0) THEN (CASE WHEN (ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTCalc.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END) END as InvValue,", iYearId);
                            }

                            sGroupColumns = sGroupColumns + ",ISNULL(" + sIGSTCalc + ",0),ISNULL(" + sIGSTCalc.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sCGSTCalc) && !string.IsNullOrEmpty(sSGSTCalc))
                        {
                            sbQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,");
                            sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sCGSTCalc + ",0) as decimal(20,2)) END as CGST,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGSTCalc.Replace("Input", "Val") + ",0)) as decimal(20,2)) END as CGSTAmount,");
                            sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sSGSTCalc + ",0) as decimal(20,2)) END as SGST,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGSTCalc.Replace("Input", "Val") + ",0)) as decimal(20,2)) END as SGSTAmount,");
                            sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sCGSTCalc + ",0) as decimal(10,3)) + CAST(ISNULL(" + sSGSTCalc + ",0) as decimal(10,3)) END as Rate,");
                            sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN 1 ELSE (CASE WHEN ((CAST(ISNULL(" + sCGSTCalc + ", 0) as decimal(20, 2)) + CAST(ISNULL(" + sSGSTCalc + ", 0) as decimal(20, 2))) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");
                            if (string.IsNullOrEmpty(sValueCalc))
                            {
                                sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTCalc + ") as decimal(20, 2)) + cast(SUM(" + sSGSTCalc + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTCalc.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTCalc.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,");
                                sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(ABS(tCore_Data_" + iYearId + ".mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN ((ISNULL(" + sCGSTCalc + ",0) + ISNULL(" + sSGSTCalc + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_" + iYearId + ".mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTCalc.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTCalc.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTCalc + ") as decimal(20, 2)) + cast(SUM(" + sSGSTCalc + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTCalc.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTCalc.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END) END as InvValue,", iYearId);
                            }
                            else
                            {
                                sbQry.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN (CASE WHEN (ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END) ELSE (CASE WHEN ((ISNULL(" + sCGSTCalc + ",0) + ISNULL(" + sSGSTCalc + ",0)) = 0) THEN (CASE WHEN (ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTCalc.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTCalc.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END) END as InvValue,", iYearId);
                            }

                            sGroupColumns = sGroupColumns + ",ISNULL(" + sCGSTCalc + ",0),ISNULL(" + sSGSTCalc + ",0),ISNULL(" + sCGSTCalc.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTCalc.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            // All-zero shape, the same in every mode.
                            sbQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                            sbQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate,CAST(ISNULL(0,0) as decimal(20,2)) InvValue,");
                        }

                        if (!string.IsNullOrEmpty(sValueCalc))
                        {
                            // Stored taxable value scaled by the exchange rate when positive;
                            // otherwise ABS(mAmount2) is used unscaled.
                            sbQry.AppendFormat("CASE WHEN (ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_" + iYearId + ".mAmount2),0) as decimal(20, 2)) END as TaxableValue,");
                            sGroupColumns = sGroupColumns + ",ISNULL(" + sValueCalc.Replace("Input", "Val") + ",0)";
                        }
                        else if (string.IsNullOrEmpty(sCGSTCalc) && string.IsNullOrEmpty(sSGSTCalc) && string.IsNullOrEmpty(sIGSTCalc) && string.IsNullOrEmpty(sValueCalc))
                        {
                            sbQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ");
                        }

                        if (bRndOff)
                        {
                            if (!string.IsNullOrEmpty(sRoundoffCalc))
                            {
                                // The round-off amount is scaled by the exchange rate. The GROUP
                                // BY entry stays the unscaled expression, which works because
                                // fExchangeRate is also grouped on.
                                sbQry.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sRoundoffCalc.Replace("Input", "Val") + ",0) as decimal(20,2)) RoundOff,");
                                sGroupColumns = sGroupColumns + ",ISNULL(" + sRoundoffCalc.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                sbQry.Append("CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                            }
                            sbQry.Append("1 bFooterRoundOff,");
                        }
                        else
                        {
                            sbQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) RoundOff, ");
                            sbQry.Append("0 bFooterRoundOff,");
                        }

                        if (!string.IsNullOrEmpty(sOtherChargesCalc))
                        {
                            if (bOthChg)
                            {
                                sbQry.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sOtherChargesCalc.Replace("Input", "Val") + ",0) as decimal(20,2)) OtherCharges,");
                                sGroupColumns = sGroupColumns + ",ISNULL(" + sOtherChargesCalc.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                // Inside the subquery, mCurrency refers to the outer row, so the
                                // per-invoice total is scaled by that line's exchange rate.
                                sbQry.AppendFormat("(select CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(SUM(" + sOtherChargesCalc.Replace("tCore_IndtaBodyScreenData_" + iYearId, "idoth").Replace("Input", "Val") + "), 0) as decimal(20,2)) from tCore_Data_{0} dataoth JOIN tCore_IndtaBodyScreenData_{0} idoth ON idoth.iBodyId = dataoth.iBodyId WHERE dataoth.iHeaderId = tCore_Header_{0}.iHeaderId) OtherCharges,", iYearId);
                            }
                        }
                        else
                        {
                            sbQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) OtherCharges, ");
                        }

                        if (bOthChg)
                        {
                            sbQry.Append("1 bFooterOthChg,");
                        }
                        else
                        {
                            sbQry.Append("0 bFooterOthChg,");
                        }

                        if (!string.IsNullOrEmpty(sDiscountCalc))
                        {
                            if (bDiscount)
                            {
                                // The discount is scaled and then negated; for example, 50 at rate
                                // 2 gives -100.00.
                                sbQry.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sDiscountCalc.Replace("Input", "Val") + ",0) * -1 as decimal(20,2)) Discount,");
                                sGroupColumns = sGroupColumns + ",ISNULL(" + sDiscountCalc.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                sbQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                            }
                        }
                        else
                        {
                            sbQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                        }

                        if (bDiscount)
                        {
                            sbQry.Append("1 bFooterDiscount,");
                        }
                        else
                        {
                            sbQry.Append("0 bFooterDiscount,");
                        }

                        List<string> lstCess2 = new List<string>();
                        if (!string.IsNullOrEmpty(sIGSTCess))
                        {
                            // Each cess amount is scaled before the terms are summed; CessRate
                            // stays unscaled.
                            lstCess2.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGSTCess.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sbQry.Append("CAST(ISNULL(" + sIGSTCess + ",0) as decimal(20,2)) CessRate,");
                            sGroupColumns = sGroupColumns + ",ISNULL(" + sIGSTCess + ",0),ISNULL(" + sIGSTCess.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sbQry.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                        }

                        if (!string.IsNullOrEmpty(sCESSNonAdvlCalc))
                        {
                            lstCess2.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCESSNonAdvlCalc.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sGroupColumns = sGroupColumns + ",ISNULL(" + sCESSNonAdvlCalc.Replace("Input", "Val") + ",0)";
                        }

                        if (!string.IsNullOrEmpty(sCESSStateCalc))
                        {
                            lstCess2.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCESSStateCalc.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sbQry.Append("CAST(ISNULL(" + sCESSStateCalc + ",0) as decimal(20,2)) StateCesRate,");
                            sGroupColumns = sGroupColumns + ",ISNULL(" + sCESSStateCalc + ",0),ISNULL(" + sCESSStateCalc.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sbQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,");
                        }

                        if (!string.IsNullOrEmpty(sCESSNonAdvlCalc2))
                        {
                            lstCess2.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCESSNonAdvlCalc2.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sGroupColumns = sGroupColumns + ",ISNULL(" + sCESSNonAdvlCalc2.Replace("Input", "Val") + ",0)";
                        }

                        if (lstCess2.Count > 0)
                        {
                            // EXP cess follows the same ex_tp NULL-or-1 rule as in the
                            // stored-amount variant.
                            string sCess = "CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE (" + string.Join(" + ", lstCess2) + ") END";
                            sbQry.AppendFormat("{0} Cess,", sCess);
                        }
                        else
                        {
                            sbQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess,");
                        }
                        sGroupColumns += ",mCurrency.fExchangeRate";
                    }
                    else
                    {
                        // Non-EXP with converted amounts: no ex_tp checks, and amounts are
                        // multiplied by the exchange rate.
                        if ((!string.IsNullOrEmpty(sCGSTCalc) || !string.IsNullOrEmpty(sSGSTCalc)) && !string.IsNullOrEmpty(sIGSTCalc))
                        {
                            // Rates are cast as stored, while every amount column is multiplied by
                            // the exchange rate first.
                            sbQry.AppendFormat("CAST(ISNULL(" + sIGSTCalc + ",0) as decimal(20,2)) IGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGSTCalc.Replace("Input", "Val") + ",0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + sCGSTCalc + ",0) as decimal(20,2)) CGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGSTCalc.Replace("Input", "Val") + ",0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + sSGSTCalc + ",0) as decimal(20,2)) SGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGSTCalc.Replace("Input", "Val") + ",0) as decimal(20,2)) SGSTAmount,");
                            sbQry.AppendFormat("CASE WHEN (ISNULL(" + sIGSTCalc + ",0) > 0) THEN CAST(ISNULL(" + sIGSTCalc + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + sCGSTCalc + ",0) as decimal(10,3)) + CAST(ISNULL(" + sSGSTCalc + ",0) as decimal(10,3))) END as Rate,");
                            sbQry.AppendFormat("CASE WHEN (ISNULL(" + sIGSTCalc + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + sIGSTCalc + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN (CAST((CAST(ISNULL(" + sCGSTCalc + ", 0) as decimal(20,5)) + CAST(ISNULL(" + sSGSTCalc + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");
                            if (string.IsNullOrEmpty(sValueCalc))
                            {
                                sbQry.AppendFormat("CASE WHEN (ISNULL(" + sIGSTCalc + ",0) > 0) THEN ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sIGSTCalc + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTCalc.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)),0) ELSE ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sCGSTCalc + ") as decimal(20, 2)) + cast(SUM(" + sSGSTCalc + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTCalc.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTCalc.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) END as TaxableValue,");
                                // The zero-rate fallback negates mAmount2 without scaling. Taxed
                                // rows add the scaled tax amount to the derived taxable value.
                                sbQry.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTCalc + ",0) + ISNULL(" + sCGSTCalc + ",0) + ISNULL(" + sSGSTCalc + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_" + iYearId + ".mAmount2 * -1,0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sIGSTCalc + ",0) > 0) THEN ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGSTCalc.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sIGSTCalc + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) *  SUM(" + sIGSTCalc.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)) ,0) ,0) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGSTCalc.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGSTCalc.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sCGSTCalc + ") as decimal(20, 2)) + cast(SUM(" + sSGSTCalc + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTCalc.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTCalc.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) ,0) END) END as InvValue,", iYearId);
                            }
                            else
                            {
                                // With txval mapped, both the tax amount and the stored taxable
                                // value are scaled before being added.
                                sbQry.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTCalc + ",0) + ISNULL(" + sCGSTCalc + ",0) + ISNULL(" + sSGSTCalc + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_" + iYearId + ".mAmount2 * -1,0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sIGSTCalc + ",0) > 0) THEN ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGSTCalc.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGSTCalc.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGSTCalc.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iYearId);
                            }

                            sGroupColumns = sGroupColumns + ",ISNULL(" + sIGSTCalc + ",0),ISNULL(" + sCGSTCalc + ",0),ISNULL(" + sSGSTCalc + ",0),ISNULL(" + sIGSTCalc.Replace("Input", "Val") + ",0),ISNULL(" + sCGSTCalc.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTCalc.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sIGSTCalc))
                        {
                            // IGST-only, converted: IGSTAmount is scaled, and the CGST and SGST
                            // columns are zeros.
                            sbQry.AppendFormat("CAST(ISNULL(" + sIGSTCalc + ",0) as decimal(20,2)) IGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGSTCalc.Replace("Input", "Val") + ",0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                            sbQry.AppendFormat("CAST(ISNULL(" + sIGSTCalc + ",0) as decimal(20,2)) Rate,");
                            sbQry.AppendFormat("CASE WHEN (CAST(ISNULL(" + sIGSTCalc + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                            if (string.IsNullOrEmpty(sValueCalc))
                            {
                                sbQry.AppendFormat("ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sIGSTCalc + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTCalc.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)),0) TaxableValue,");
                                sbQry.AppendFormat("CASE WHEN (ISNULL(" + sIGSTCalc + ",0) = 0) THEN CAST(ISNULL(tCore_Data_" + iYearId + ".mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGSTCalc.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sIGSTCalc + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTCalc.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)) ,0) ,0) END as InvValue,", iYearId);
                            }
                            else
                            {
                                sbQry.AppendFormat("CASE WHEN (ISNULL(" + sIGSTCalc + ",0) = 0) THEN CAST(ISNULL(tCore_Data_" + iYearId + ".mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGSTCalc.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END as InvValue,", iYearId);
                            }

                            sGroupColumns = sGroupColumns + ",ISNULL(" + sIGSTCalc + ",0),ISNULL(" + sIGSTCalc.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sCGSTCalc) && !string.IsNullOrEmpty(sSGSTCalc))
                        {
                            // CGST plus SGST, converted: both amounts are scaled, and Rate is
                            // their unscaled sum at three decimals.
                            sbQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + sCGSTCalc + ",0) as decimal(20,2)) CGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGSTCalc.Replace("Input", "Val") + ",0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + sSGSTCalc + ",0) as decimal(20,2)) SGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGSTCalc.Replace("Input", "Val") + ",0) as decimal(20,2)) SGSTAmount,");
                            sbQry.AppendFormat("CAST(ISNULL(" + sCGSTCalc + ",0) as decimal(10,3)) + CAST(ISNULL(" + sSGSTCalc + ",0) as decimal(10,3)) Rate,");
                            sbQry.AppendFormat("CASE WHEN (CAST((CAST(ISNULL(" + sCGSTCalc + ", 0) as decimal(20,5)) + CAST(ISNULL(" + sSGSTCalc + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                            if (string.IsNullOrEmpty(sValueCalc))
                            {
                                sbQry.AppendFormat("ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sCGSTCalc + ") as decimal(20, 2)) + cast(SUM(" + sSGSTCalc + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTCalc.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTCalc.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) TaxableValue,");
                                sbQry.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTCalc + ",0) + ISNULL(" + sSGSTCalc + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_" + iYearId + ".mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGSTCalc.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGSTCalc.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sCGSTCalc + ") as decimal(20, 2)) + cast(SUM(" + sSGSTCalc + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTCalc.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTCalc.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) ,0) END as InvValue,", iYearId);
                            }
                            else
                            {
                                sbQry.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTCalc + ",0) + ISNULL(" + sSGSTCalc + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_" + iYearId + ".mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGSTCalc.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGSTCalc.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END as InvValue,", iYearId);
                            }

                            sGroupColumns = sGroupColumns + ",ISNULL(" + sCGSTCalc + ",0),ISNULL(" + sSGSTCalc + ",0),ISNULL(" + sCGSTCalc.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTCalc.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sbQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                            sbQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate,CAST(ISNULL(0,0) as decimal(20,2)) InvValue,");
                        }

                        if (!string.IsNullOrEmpty(sValueCalc))
                        {
                            // Non-EXP converted txval: the stored value is scaled, with no
                            // positive check and no fallback.
                            sbQry.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sValueCalc.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,");
                            sGroupColumns = sGroupColumns + ",ISNULL(" + sValueCalc.Replace("Input", "Val") + ",0)";
                        }
                        else if (string.IsNullOrEmpty(sCGSTCalc) && string.IsNullOrEmpty(sSGSTCalc) && string.IsNullOrEmpty(sIGSTCalc) && string.IsNullOrEmpty(sValueCalc))
                        {
                            sbQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ");
                        }

                        if (bRndOff)
                        {
                            if (!string.IsNullOrEmpty(sRoundoffCalc))
                            {
                                sbQry.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sRoundoffCalc.Replace("Input", "Val") + ",0) as decimal(20,2)) RoundOff,");
                                sGroupColumns = sGroupColumns + ",ISNULL(" + sRoundoffCalc.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                sbQry.Append("CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                            }
                            sbQry.Append("1 bFooterRoundOff,");
                        }
                        else
                        {
                            sbQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) RoundOff, ");
                            sbQry.Append("0 bFooterRoundOff,");
                        }

                        if (!string.IsNullOrEmpty(sOtherChargesCalc))
                        {
                            if (bOthChg)
                            {
                                sbQry.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sOtherChargesCalc.Replace("Input", "Val") + ",0) as decimal(20,2)) OtherCharges,");
                                sGroupColumns = sGroupColumns + ",ISNULL(" + sOtherChargesCalc.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                // Same per-invoice subquery as the stored variant, with the total
                                // scaled by the outer row's exchange rate.
                                sbQry.AppendFormat("(select CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(SUM(" + sOtherChargesCalc.Replace("tCore_IndtaBodyScreenData_" + iYearId, "idoth").Replace("Input", "Val") + "), 0) as decimal(20,2)) from tCore_Data_{0} dataoth JOIN tCore_IndtaBodyScreenData_{0} idoth ON idoth.iBodyId = dataoth.iBodyId WHERE dataoth.iHeaderId = tCore_Header_{0}.iHeaderId) OtherCharges,", iYearId);
                            }
                        }
                        else
                        {
                            sbQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) OtherCharges, ");
                        }

                        if (bOthChg)
                        {
                            sbQry.Append("1 bFooterOthChg,");
                        }
                        else
                        {
                            sbQry.Append("0 bFooterOthChg,");
                        }

                        if (!string.IsNullOrEmpty(sDiscountCalc))
                        {
                            if (bDiscount)
                            {
                                // Scaled and then negated, as in the EXP converted variant.
                                sbQry.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sDiscountCalc.Replace("Input", "Val") + ",0)  * -1 as decimal(20,2)) Discount,");
                                sGroupColumns = sGroupColumns + ",ISNULL(" + sDiscountCalc.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                sbQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                            }
                        }
                        else
                        {
                            sbQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                        }

                        if (bDiscount)
                        {
                            sbQry.Append("1 bFooterDiscount,");
                        }
                        else
                        {
                            sbQry.Append("0 bFooterDiscount,");
                        }

                        List<string> lstCess3 = new List<string>();
                        if (!string.IsNullOrEmpty(sIGSTCess))
                        {
                            // Cess amounts are scaled per term before summing.
                            lstCess3.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGSTCess.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sbQry.Append("CAST(ISNULL(" + sIGSTCess + ",0) as decimal(20,2)) CessRate,");
                            sGroupColumns = sGroupColumns + ",ISNULL(" + sIGSTCess + ",0),ISNULL(" + sIGSTCess.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sbQry.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                        }

                        if (!string.IsNullOrEmpty(sCESSNonAdvlCalc))
                        {
                            lstCess3.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCESSNonAdvlCalc.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sGroupColumns = sGroupColumns + ",ISNULL(" + sCESSNonAdvlCalc.Replace("Input", "Val") + ",0)";
                        }

                        if (!string.IsNullOrEmpty(sCESSStateCalc))
                        {
                            lstCess3.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCESSStateCalc.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sbQry.Append("CAST(ISNULL(" + sCESSStateCalc + ",0) as decimal(20,2)) StateCesRate,");
                            sGroupColumns = sGroupColumns + ",ISNULL(" + sCESSStateCalc + ",0),ISNULL(" + sCESSStateCalc.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sbQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,");
                        }

                        if (!string.IsNullOrEmpty(sCESSNonAdvlCalc2))
                        {
                            lstCess3.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCESSNonAdvlCalc2.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sGroupColumns = sGroupColumns + ",ISNULL(" + sCESSNonAdvlCalc2.Replace("Input", "Val") + ",0)";
                        }

                        if (lstCess3.Count > 0)
                        {
                            // Non-EXP converted Cess: the plain sum of the scaled terms.
                            string sCess = "(" + string.Join(" + ", lstCess3) + ")";
                            sbQry.AppendFormat("{0} Cess,", sCess);
                        }
                        else
                        {
                            sbQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess,");
                        }
                        // Every one of the four variants ends by grouping on fExchangeRate.
                        sGroupColumns += ",mCurrency.fExchangeRate";
                    }
                }

                // Columns common to all variants follow. bookac is the booking account or
                // sub-ledger chosen by bSubLedger, and vAcct is the account joined on iCode.
                sbQry.AppendFormat(" bookac.sName CustomerVendor,vAcct.sName SalesPurAccount,bookac.sCode CustomerVendorCode,vAcct.sCode SalesPurAccountCode,");
                // NetInvValue and the later Gross column both read ABS(mAmount2) of the body row.
                sbQry.AppendFormat(" ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)),0) NetInvValue,", iYearId);
                // ValidInvValue is 1 when the amount is non-zero or the body row has a positive
                // iSerialNo; for example, amount 0 with serial 2 still passes.
                sbQry.AppendFormat(" CASE WHEN ((ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0) > 0) OR (tCore_Data_{0}.iSerialNo > 0)) THEN 1 ELSE 0 END as ValidInvValue,", iYearId);
                // Category 4 rows are marked "Y". This matches the extra category 4 acceptance in
                // the B2B ValidProduct test.
                sbQry.AppendFormat(" CASE WHEN (vmCore_Product.ProductCategory = 4) THEN 'Y' ELSE 'N' END as ReverseCharge,");
                // PlaceofSupply text comes from fGST_GetPOS only for a positive TIN, and
                // iPlaceofSupply maps an empty TIN to 0. This fragment has no trailing comma,
                // which is why the next step always appends one.
                sbQry.AppendFormat(" CASE WHEN (ISNULL(vmCore_State.TIN,0) > 0) THEN dbo.fGST_GetPOS(vmCore_State.TIN) ELSE '' END AS PlaceofSupply, CASE WHEN vmCore_State.TIN = '' THEN 0 ELSE ISNULL(vmCore_State.TIN, 0) END iPlaceofSupply ");
                sbQry.AppendFormat(" ");

                // sColumns is inserted as extra select items. It goes through AppendFormat with no
                // arguments, so a brace in it throws FormatException, and a null sColumns throws
                // at Trim; both end in the catch block.
                if (!string.IsNullOrEmpty(sColumns.Trim()))
                {
                    sbQry.AppendFormat(sColumns + ",");
                }
                else
                {
                    // Adds only the separator, keeping the select list valid when no extra columns
                    // are given.
                    sbQry.AppendFormat(",");
                }

                // With bReportUOM, quantity is reported in the product's default base unit from
                // fQuantityInBase; otherwise the line's own unit and fQuantity are used. Units
                // passes the name through fGST_GetFUnits, while FUnits keeps the raw name.
                if (bReportUOM)
                {
                    sbQry.AppendFormat("ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) Units,");
                    if (sBType == "B2C")
                    {
                        // B2C negates the quantity, while other types take ABS. For example, a
                        // stored -3 gives 3 in both cases, but a stored 3 gives -3 for B2C.
                        sbQry.AppendFormat("ISNULL(CAST((tCore_Indta_{0}.fQuantityInBase * -1) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                    else
                    {
                        sbQry.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantityInBase) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                }
                else
                {
                    // Unit name from the line's own unit master, with an empty string when no unit
                    // joins.
                    sbQry.AppendFormat("ISNULL(mCore_Units.sName,'') FUnits,dbo.fGST_GetFUnits(mCore_Units.sName) Units,");
                    if (sBType == "B2C")
                    {
                        sbQry.AppendFormat("ISNULL(CAST((tCore_Indta_{0}.fQuantity * -1) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                    else
                    {
                        sbQry.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantity) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                }

                // IndtaGross reads the inventory row's mGross, while Gross repeats the body
                // amount.
                sbQry.AppendFormat(" ISNULL(vmCore_Product.HSNSAC, '') HSN,ISNULL(vmCore_Product.sName, '') Product,ISNULL(vmCore_Product.sCode, '') ProductCode,ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)),0) Gross,ISNULL(CAST(ABS(tCore_Indta_{0}.mGross) as decimal(20, 2)),0) IndtaGross,", iYearId);
                // A non-empty RefDoc marks the line as an amendment and fills OriginalInvNo. A
                // bSuspended value above 0 sets SuspendedDoc.
                sbQry.AppendFormat("ISNULL(theader.RefDoc,'') OriginalInvNo,CASE WHEN (ISNULL(theader.RefDoc,'') <> '') THEN 1 ELSE 0 END AS AmendedDoc,CASE WHEN (ISNULL(tCore_Header_{0}.bSuspended,0) > 0) THEN 1 ELSE 0 end AS SuspendedDoc,", iYearId);
                // RefDate is an integer date converted by fGST_IntToDate. When it is 0 or NULL,
                // both month strings are empty; otherwise a March reference gives an uppercase
                // month name such as "MARCH" under an English session language, and "03".
                sbQry.AppendFormat("case when (ISNULL(theader.RefDate,0) <> 0) then UPPER(datename(month,  dbo.fGST_IntToDate(theader.RefDate))) else '' end as OriginalMonthName,case when (ISNULL(theader.RefDate,0) <> 0) then FORMAT(CONVERT(date,dbo.fGST_IntToDate(theader.RefDate), 105),'MM') else '' end as OriginalMonth,");
                // AmendedDocDiffMonth is 1 when a reference date exists, the invoice's integer
                // date is later, and the two "MM" values differ. For example, a March reference
                // with a May invoice gives 1, and both in March gives 0.
                sbQry.AppendFormat("CASE WHEN (ISNULL(theader.RefDate,0) <> 0) THEN (CASE WHEN (((ISNULL(tCore_Header_{0}.iDate, 0)) > (ISNULL(theader.RefDate,0))) AND ((ISNULL(FORMAT(CONVERT(date,dbo.fGST_IntToDate(tCore_Header_{0}.iDate), 105),'MM'),0)) <> (ISNULL(FORMAT(CONVERT(date,dbo.fGST_IntToDate(theader.RefDate), 105),'MM'),0))))  THEN 1 ELSE 0 END) ELSE 0 END AS AmendedDocDiffMonth,", iYearId);

                // OriginalInvDate uses the same offline or online date function as InvDate.
                if (!bOnline)
                {
                    sbQry.AppendFormat(" dbo.fGST_GetDate(theader.RefDate) OriginalInvDate,");
                }
                else
                {
                    sbQry.AppendFormat(" dbo.fGST_GetDateMonth(theader.RefDate) OriginalInvDate,");
                }

                // RefDoc, RefDate and bSuspended appear in the select list outside aggregates, so
                // they are added to GROUP BY here.
                sGroupColumns += string.Format(",theader.RefDoc,theader.RefDate,tCore_Header_{0}.bSuspended", iYearId);
                // Extracts bits 4 to 7 of iGSTFlag as a value from 0 to 15. For example, a flag of
                // 37 (0x25) gives 32 / 16 = 2, and a NULL flag gives 0. The column is referenced
                // without a table prefix.
                sbQry.Append("ISNULL((iGSTFlag&0xF0)/POWER(2,4),0) iFilingStatus,");
                // Last select item, with no trailing comma, directly before FROM.
                sbQry.Append("'Outward Supply' NatureofDocument,1 iStatus");
                sbQry.AppendFormat(" ");
                // Header, body and voucher rows are inner-joined, so a header without body rows or
                // without a voucher definition produces no output.
                sbQry.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                sbQry.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                sbQry.AppendFormat(" JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);
                // The per-voucher-type header and body extension tables are named from
                // iVoucherType and the year; for example, type 3329 in year 5 gives
                // tCore_HeaderData3329_5. theader supplies ex_tp, RefDoc, RefDate and
                // PlaceofSupply, and being a LEFT JOIN, missing rows leave those NULL.
                sbQry.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVoucherType, iYearId);
                sbQry.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", iVoucherType, iYearId);
                // With bSubLedger, the customer comes from the sub-ledger master linked through
                // the body's tag row; otherwise it comes from the account in iBookNo.
                if (bSubLedger)
                {
                    sbQry.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", iYearId);
                    // Only index {1} appears in this format string, so it resolves to
                    // subledgertag.iTag50.
                    sbQry.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", iYearId, 50);
                }
                else
                {
                    sbQry.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iBookNo", iYearId);
                }
                // vAcct supplies the sales or purchase account name and code from the body's
                // iCode.
                sbQry.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iCode", iYearId);
                // tCore_Indta is inner-joined, so body rows without an inventory row are dropped.
                // Product, unit and quantity all come from it.
                sbQry.AppendFormat(" JOIN tCore_Indta_{0} ON tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sbQry.AppendFormat(" LEFT JOIN tCore_IndtaBodyScreenData_{0} ON tCore_IndtaBodyScreenData_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                // A missing FX row leaves fExchangeRate NULL, which the converted-amount formulas
                // read as 1.
                sbQry.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                // Footer values are joined per header, so any mapped footer reference carries the
                // same value on every body row of the invoice.
                sbQry.AppendFormat(" LEFT JOIN tCore_IndtaFooterScreenData_{0} ON tCore_IndtaFooterScreenData_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                sbQry.AppendFormat(" LEFT JOIN vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{0}.iProduct", iYearId);
                sbQry.AppendFormat(" LEFT JOIN mCore_Units ON mCore_Units.iMasterId = tCore_Indta_{0}.iUnit", iYearId);
                // The place-of-supply state is looked up from the header extension's
                // PlaceofSupply; without a match, TIN is NULL and PlaceofSupply is empty.
                sbQry.AppendFormat(" LEFT JOIN vmCore_State ON vmCore_State.iMasterId = theader.PlaceofSupply");
                // Adding the shipping iTreeId condition changes only this method's copy of
                // sCondition, not the caller's string.
                if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(sShipAddTable))
                {
                    sbQry.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} shipAcctTag ON (shipAcctTag.iBodyId = tCore_Data_{0}.iBodyId)", iYearId);
                    // {1} is the shipping table name and {2} the tag column number; for example,
                    // master 7 gives shipAcctTag.iTag7.
                    sbQry.AppendFormat(" LEFT JOIN {1}_{0} shipAcct ON shipAcct.iMasterId = shipAcctTag.iTag{2}", iYearId, sShipAddTable, iShipAddIsASeperateMaster);
                    // A shipping record with a non-zero iTreeId removes the row. A NULL from a
                    // missing record counts as 0, so such a row stays.
                    sCondition += " AND ISNULL(shipAcct.iTreeId, 0) = 0 ";
                }
                sbQry.AppendFormat(" ");
                // sSEDate must be a complete predicate. It comes first after WHERE, followed by
                // the voucher-type test.
                sbQry.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2} ", sSEDate, iYearId, iVoucherType);

                strQryErr = string.Empty;
                // When returns are not enabled, only lines whose filing status equals
                // iFilingStatus or 6 are kept. The filter uses the same bit extraction as the
                // iFilingStatus column.
                if (!objBLPref.IsReturnsEnabled(iCompId, ref strQryErr))
                {
                    sbQry.AppendFormat(" AND (isnull((tCore_Header_{0}.iGSTFlag&0xF0)/POWER(2,4),0) in (" + iFilingStatus.ToString() + ",6))", iYearId);
                }

                // Only lines with iAuthStatus 1 and headers with bVersion 0 are read.
                sbQry.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 ", iYearId);
                // A NULL iTreeId after a LEFT JOIN becomes 0 through ISNULL, so lines with no
                // sales account, product or booking account are still kept.
                sbQry.AppendFormat(" AND (ISNULL(vAcct.iTreeId, 0) = 0) AND (ISNULL(vmCore_Product.iTreeId, 0) = 0) AND (ISNULL(bookac.iTreeId, 0) = 0)");
                // sCustFilterQry and sCondition follow the fixed terms, so each must begin with
                // its own connective such as AND. Both pass through AppendFormat, where a brace
                // throws FormatException. A null sCondition adds nothing, and a null
                // sCustFilterQry concatenates as empty.
                sbQry.AppendFormat(" " + sCustFilterQry + " ");
                sbQry.AppendFormat(sCondition ?? "");
                // GROUP BY lists every plain column used by the fixed parts of the select list;
                // any item added there must be mirrored here.
                sbQry.AppendFormat(" GROUP BY tCore_Header_{0}.iHeaderId,cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate,tCore_Data_{0}.mAmount2,tCore_Data_{0}.iSerialNo,tCore_Header_{0}.iGSTFlag,", iYearId);
                sbQry.AppendFormat("bookac.iAccountType,vmCore_Product.ProductCategory,vmCore_Product.iProductType,");
                sbQry.AppendFormat("bookac.sName,bookac.sCode,vAcct.sCode,bookac.TypeofTaxpayers,vAcct.sName,vmCore_State.TIN,theader.PlaceofSupply,");
                // Shipping columns are grouped only when the shipping join exists, matching the
                // select branch.
                if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(sShipAddTable))
                {
                    sbQry.AppendFormat("bookac.GSTIN,shipAcct.GSTIN,shipAcct.sName,shipAcct.sCode,");
                }
                else
                {
                    sbQry.AppendFormat("bookac.GSTIN,");
                }
                // The grouped quantity and unit columns follow the same bReportUOM choice as the
                // select list.
                if (bReportUOM)
                {
                    sbQry.AppendFormat("tCore_Indta_{0}.fQuantityInBase,vmCore_Product.iDefaultBaseUnitName,", iYearId);
                }
                else
                {
                    sbQry.AppendFormat("tCore_Indta_{0}.fQuantity,mCore_Units.sName,", iYearId);
                }

                // Ends without a comma; the mapped expressions follow.
                sbQry.AppendFormat("vmCore_State.TIN,vmCore_Product.HSNSAC,vmCore_Product.sName,vmCore_Product.sCode,tCore_Indta_{0}.mGross", iYearId);
                // Every append to sGroupColumns starts with a comma, so it is normally appended
                // unchanged; the check supplies a comma when one is missing.
                sbQry.Append(sGroupColumns.Trim().StartsWith(",") ? sGroupColumns : "," + sGroupColumns);

                // Extra group-by items matching sColumns; they may be supplied with or without a
                // leading comma, and they also pass through AppendFormat with no arguments.
                if (!string.IsNullOrEmpty(sColumnsGroupBy))
                {
                    sbQry.AppendFormat(sColumnsGroupBy.Trim().StartsWith(",") ? sColumnsGroupBy : "," + sColumnsGroupBy);
                }

                string strQry = sbQry.ToString();

                string strCondQry = string.Empty;
                // Wraps the grouped query as derived table t and numbers its rows in ascending
                // InvNo order. Rows with equal InvNo receive numbers in no guaranteed order.
                strCondQry = "SELECT ROW_NUMBER() over(order by t.InvNo asc) SNo, * FROM (";
                strCondQry += strQry;
                strCondQry += " )t";

                // HttpRuntime.AppDomainAppId is set when running inside an ASP.NET application
                // domain. Web calls use GetB2CData or GetData; other hosts use GetBulkData.
                if (HttpRuntime.AppDomainAppId != null)
                {
                    DataSet dsGSTR1 = null;
                    if (sBType == "B2C")
                    {
                        // B2C goes through a dedicated call that also receives the date predicate
                        // and the year id.
                        dsGSTR1 = objBLReg.GetB2CData(strCondQry, ref strQryErr, iCompId, sSEDate, iYearId);
                    }
                    else
                    {
                        dsGSTR1 = objBLReg.GetData(strCondQry, ref strQryErr, iCompId);
                    }

                    // A null data set signals a query error. A data set with no tables leaves
                    // tblQry as the empty table created at the start.
                    if (dsGSTR1 != null)
                    {
                        if (dsGSTR1.Tables.Count > 0)
                        {
                            tblQry = dsGSTR1.Tables[0];
                        }
                    }
                    else
                    {
                        // Logs with a timestamp, passes strQryErr to the caller through strError,
                        // and returns null.
                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1] GetGSTR1InvoicesforOutwardSupplies - Query Error : " + strQryErr);
                        strError = strQryErr;
                        return null;
                    }
                }
                else
                {
                    // Outside a web application domain the same wrapped query is run through the
                    // bulk call, for every business type.
                    DataSet dsGSTR1 = objBLReg.GetBulkData(strCondQry, ref strQryErr, iCompId);

                    if (dsGSTR1 != null)
                    {
                        if (dsGSTR1.Tables.Count > 0)
                        {
                            tblQry = dsGSTR1.Tables[0];
                        }
                    }
                    else
                    {
                        // Same error handling as the web path: log, set strError, return null.
                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1] GetGSTR1InvoicesforOutwardSupplies - Query Error : " + strQryErr);
                        strError = strQryErr;
                        return null;
                    }
                }

                // The table from the first result set; any further tables are ignored.
                return tblQry;
            }
            catch (Exception ex)
            {
                // Any exception, such as a FormatException from a brace in a pasted fragment or a
                // null reference in the mappings or sColumns, is logged and reported through
                // strError with a null result.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1] GetGSTR1InvoicesforOutwardSupplies : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }
    }
}
