/*
 * Builds and runs one large SQL query that lists the credit and debit note vouchers of a single
 * voucher type, and returns them as CDNRCDNURInvoices rows. Each row carries the referenced
 * invoice, the party, tax rates, tax amounts and validity flags. GetR2CDNRInvoices first turns the
 * voucher's field mappings into table-qualified column names for the chosen year's tables. It then
 * appends select-list text in one of several branches, chosen by whether the voucher type is in
 * the adjustment list, whether body-field queries are enabled and whether amounts are reported in
 * transaction currency. Every branch also adds its non-aggregated expressions to a group-by
 * string, which is appended after the WHERE so that the SUM aggregates stay valid. The grouped
 * query becomes a derived table a, which an outer SELECT reshapes and joins to the referenced
 * voucher; errors are logged and passed back through strError.
 */
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using FControls;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace DradeVel.BL
{
    public partial class BLReturnsOnlineDB
    {
        /// <summary>
        /// Getting Transaction Invoice Details to Display in Grid and Bulk Upload
        /// </summary>
        public List<CDNRCDNURInvoices> GetR2CDNRInvoices(int iCompId, GSTPreferences _Prefrences, GSTInvoiceReturns _InvoiceReturns, ref string strError)
        {
            // The list starts empty and is what the method returns on every failure path,
            // including a thrown exception. It is replaced only when the query returns at least
            // one row.
            List<CDNRCDNURInvoices> lstInvoices = new List<CDNRCDNURInvoices>();
            try
            {
                #region Variable Declaration - B2B Invoices
                // sError collects error text from the helper calls below. It is copied to strError
                // only when the final query yields no usable dataset, so an error set by an
                // earlier helper alone does not reach the caller.
                string sError = string.Empty;
                // The year id becomes the suffix of every table name in the query. For example,
                // tCore_Header_ with year id 5 is read as tCore_Header_5.
                int iYearId = FConvert.GetYearId(iCompId);
                // For a reconciliation run on a closed company, the tables of the year id one
                // lower are read. Year id 6 becomes 5, and every table suffix and mapped column
                // name below follows it.
                if (_InvoiceReturns.bRecoClosedCompany) { iYearId -= 1; }
                // These strings hold table-qualified column names resolved from the voucher
                // mapping, in the form table, year id, a dot, then column. They stay empty when
                // the mapping has no usable entry, and an empty name makes the select list fall
                // back to a zero column.
                string sCRate = string.Empty;
                string sCTaxableValue = string.Empty;
                string sIGSTRate = string.Empty;
                string sIGSTTaxableValue = string.Empty;
                string sSGSTRate = string.Empty;
                string sSTaxableValue = string.Empty;
                string sTaxableValue = string.Empty;
                // sDataColsGrpBy gathers every non-aggregated expression that the chosen branch
                // puts in the select list. It is appended to GROUP BY so the query stays valid
                // alongside its SUM columns, and each addition starts with its own comma.
                string sDataColsGrpBy = string.Empty;
                // sJoinQuery carries extra joins to the screen-data tables. It is set only in the
                // item-level branch used for adjustment voucher types.
                string sJoinQuery = string.Empty;
                // These three "NO" defaults are overwritten through ref by
                // GetBodyFieldsPostAccountsValue in the header-level branches. The SQL compares
                // them against 'NO' or an empty string, so either value selects the plain formula.
                string sFooterRoundOff = "NO";
                string sFooterOtherCharges = "NO";
                string sFooterCharges = "NO";
                // A footer flag becomes true only for a mapping entry whose iHBSFM is 4. The
                // round-off, other-charges and discount flags then decide whether the mapped value
                // enters the select list, and they set the matching bFooter column to 1.
                bool bIsRoundoffFooter = false; bool bIsOtherChargesFooter = false;
                bool bIsDiscountFooter = false; bool bIsCessFooter = false;
                bool bIsStateCesRateFooter = false; bool bIsCessNonAdvFooter = false;
                string sRoundOffColName = string.Empty; string sOtherChargesColName = string.Empty;
                string sDiscountColName = string.Empty; string sCessRateColName = string.Empty;
                string sCessColName = string.Empty; string sStateCesRateColName = string.Empty;
                string sStateCesColumnName = string.Empty; string sCessNonAdvColName = string.Empty;
                // bAddNewJoin records that the voucher has an Item body field, which later adds a
                // join to vmCore_Product under the alias bItem.
                string sStateCessNonAdvFieldName = string.Empty; bool bAddNewJoin = false;
                #endregion Variable Declaration - B2B Invoices
                #region Variable Declaration - CDNR Invoice
                // lstIDName_NAdj holds the voucher types returned for base type 1792, and
                // lstIDName_CDNAdj those for 1792, 6400 and 2048. Whether the requested
                // iVoucherType is in the second list chooses between the item-level and
                // header-level query shapes throughout the method.
                List<IdNamePair> lstIDName_NAdj = GetVTypesByBaseVType(iCompId, "1792", ref sError);
                List<IdNamePair> lstIDName_CDNAdj = GetVTypesByBaseVType(iCompId, "1792,6400,2048", ref sError);
                // The mapping list is read from the caller's object. When it is null or empty no
                // column names are resolved, and the query is still built with zeros wherever a
                // mapped column would appear.
                List<GSTFieldsMapping> lstVoucherMapping = _InvoiceReturns.VoucherMapping;
                #endregion Variable Declaration - CDNR Invoice
                #region CDNR
                if (lstVoucherMapping != null && lstVoucherMapping.Count > 0)
                {
                    // Mapping entries are resolved only for voucher types in the adjustment list,
                    // because only the item-level branch reads the resolved names.
                    if (lstIDName_CDNAdj.Where(x => x.ID == _InvoiceReturns.iVoucherType).Count() > 0)
                    {
                        // Parameter names are trimmed first so that the exact string comparisons
                        // below also match names stored with surrounding spaces.
                        lstVoucherMapping.ForEach(x => x.sParameterName = x.sParameterName.Trim());
                        // Each list holds the entries for one parameter name; the first list takes
                        // both "crt" and "srt" and is split again below. When a name appears more
                        // than once, only the first entry is ever used.
                        List<GSTFieldsMapping> lstVoucherMappingNonAdj_CRate = lstVoucherMapping.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt").ToList();
                        List<GSTFieldsMapping> lstVoucherMappingNonAdj_IGSTRate = lstVoucherMapping.Where(x => x.sParameterName == "irt").ToList();
                        List<GSTFieldsMapping> lstVoucherMappingNonAdj_CessRate = lstVoucherMapping.Where(x => x.sParameterName == "csrt").ToList();
                        List<GSTFieldsMapping> lstVoucherMappingNonAdj_TaxableValue = lstVoucherMapping.Where(x => x.sParameterName == "txval").ToList();
                        List<GSTFieldsMapping> lstVoucherMappingNonAdj_RoundOff = lstVoucherMapping.Where(x => x.sParameterName == "roundoff").ToList();
                        List<GSTFieldsMapping> lstVoucherMappingNonAdj_OtherCharges = lstVoucherMapping.Where(x => x.sParameterName == "OtherCharges").ToList();
                        List<GSTFieldsMapping> lstVoucherMappingNonAdj_Discount = lstVoucherMapping.Where(x => x.sParameterName == "Discount").ToList();
                        List<GSTFieldsMapping> lstVoucherMappingNonAdj_CesRateNonAdv = lstVoucherMapping.Where(x => x.sParameterName == "CesNonAdVal").ToList();
                        List<GSTFieldsMapping> lstVoucherMappingNonAdj_StateCesRate = lstVoucherMapping.Where(x => x.sParameterName == "StateCes").ToList();
                        List<GSTFieldsMapping> lstVoucherMappingNonAdj_StateCesNonAdvlAmt = lstVoucherMapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList();

                        if (lstVoucherMappingNonAdj_CRate.Count > 0)
                        {
                            // The qualified name is sTableName, the year id, a dot and sColumn.
                            // For example, table "tCore_IndtaBodyScreenData_" with column X in
                            // year 5 gives tCore_IndtaBodyScreenData_5.X. An entry with an empty
                            // sColumn leaves the name empty.
                            if (lstVoucherMappingNonAdj_CRate.Any(x => x.sParameterName == "crt") && !string.IsNullOrEmpty(lstVoucherMappingNonAdj_CRate.Where(x => x.sParameterName == "crt").ToList()[0].sColumn)) //crt
                            {
                                sCRate = lstVoucherMappingNonAdj_CRate.Where(x => x.sParameterName == "crt").ToList()[0].sTableName + iYearId.ToString() + "." + lstVoucherMappingNonAdj_CRate.Where(x => x.sParameterName == "crt").ToList()[0].sColumn;
                            }
                            // The "srt" entry sets sSGSTRate. The branches below read CGST and
                            // SGST columns only when both sCRate and sSGSTRate are non-empty.
                            if (lstVoucherMappingNonAdj_CRate.Any(x => x.sParameterName == "srt") && !string.IsNullOrEmpty(lstVoucherMappingNonAdj_CRate.Where(x => x.sParameterName == "srt").ToList()[0].sColumn)) //srt
                            {
                                sSGSTRate = lstVoucherMappingNonAdj_CRate.Where(x => x.sParameterName == "srt").ToList()[0].sTableName + iYearId.ToString() + "." + lstVoucherMappingNonAdj_CRate.Where(x => x.sParameterName == "srt").ToList()[0].sColumn;
                            }
                        }
                        if (lstVoucherMappingNonAdj_IGSTRate.Count > 0)
                        {
                            // The IGST rate column is resolved without any iHBSFM check, and so
                            // are the CGST, SGST, cess-rate and taxable-value columns. An entry
                            // with an empty column leaves the name empty.
                            if (!string.IsNullOrEmpty(lstVoucherMappingNonAdj_IGSTRate.Where(x => x.sParameterName == "irt").ToList()[0].sColumn))
                            {
                                sIGSTRate = lstVoucherMappingNonAdj_IGSTRate.Where(x => x.sParameterName == "irt").ToList()[0].sTableName + iYearId.ToString() + "." + lstVoucherMappingNonAdj_IGSTRate.Where(x => x.sParameterName == "irt").ToList()[0].sColumn;
                            }
                        }
                        // sCessRateColName later feeds two things: the CessRate column, and, after
                        // the Input-to-Val swap, one term of the Cess total.
                        if (lstVoucherMappingNonAdj_CessRate.Count > 0)
                        {
                            if (!string.IsNullOrEmpty(lstVoucherMappingNonAdj_CessRate.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn))
                            {
                                sCessRateColName = lstVoucherMappingNonAdj_CessRate.Where(x => x.sParameterName == "csrt").ToList()[0].sTableName + iYearId.ToString() + "." + lstVoucherMappingNonAdj_CessRate.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn;
                            }
                        }
                        // A mapped taxable-value column replaces the back-calculation from tax and
                        // rate in the branches below, and it also changes how InvValue is formed.
                        if (lstVoucherMappingNonAdj_TaxableValue.Count > 0)
                        {
                            if (!string.IsNullOrEmpty(lstVoucherMappingNonAdj_TaxableValue.Where(x => x.sParameterName == "txval").ToList()[0].sColumn))
                            {
                                sTaxableValue = lstVoucherMappingNonAdj_TaxableValue.Where(x => x.sParameterName == "txval").ToList()[0].sTableName + iYearId.ToString() + "." + lstVoucherMappingNonAdj_TaxableValue.Where(x => x.sParameterName == "txval").ToList()[0].sColumn;
                            }
                        }
                        if (lstVoucherMappingNonAdj_RoundOff.Count > 0)
                        {
                            // Round-off is taken only when iHBSFM is 3 or 4. With any other value
                            // the name stays empty and the flag stays false, so RoundOff comes out
                            // as zero.
                            if (lstVoucherMappingNonAdj_RoundOff.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 3
                                || lstVoucherMappingNonAdj_RoundOff.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 4)
                            {
                                if (!string.IsNullOrEmpty(lstVoucherMappingNonAdj_RoundOff.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn))
                                {
                                    sRoundOffColName = lstVoucherMappingNonAdj_RoundOff.Where(x => x.sParameterName == "roundoff").ToList()[0].sTableName + iYearId.ToString() + "." + lstVoucherMappingNonAdj_RoundOff.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn;
                                }
                                // The value 4 also marks the round-off as a footer value. That is
                                // the only case in which the mapped column is actually selected
                                // rather than replaced by zero.
                                if (lstVoucherMappingNonAdj_RoundOff.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 4)
                                {
                                    bIsRoundoffFooter = true;
                                }
                            }
                        }
                        // Other charges follow the same 3-or-4 rule. Here the footer flag picks
                        // between reading the column directly and summing it over every body row
                        // of the same voucher.
                        if (lstVoucherMappingNonAdj_OtherCharges.Count > 0)
                        {
                            if (lstVoucherMappingNonAdj_OtherCharges.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 3
                                || lstVoucherMappingNonAdj_OtherCharges.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 4)
                            {
                                if (!string.IsNullOrEmpty(lstVoucherMappingNonAdj_OtherCharges.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sColumn))
                                {
                                    sOtherChargesColName = lstVoucherMappingNonAdj_OtherCharges.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sTableName + iYearId.ToString() + "." + lstVoucherMappingNonAdj_OtherCharges.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sColumn;
                                }
                                if (lstVoucherMappingNonAdj_OtherCharges.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 4)
                                {
                                    bIsOtherChargesFooter = true;
                                }
                            }
                        }
                        // Discount follows the same rule. The discount column is selected only
                        // when its footer flag is set; otherwise Discount is zero even when the
                        // name was resolved.
                        if (lstVoucherMappingNonAdj_Discount.Count > 0)
                        {
                            if (lstVoucherMappingNonAdj_Discount.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 3
                                || lstVoucherMappingNonAdj_Discount.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 4)
                            {
                                if (!string.IsNullOrEmpty(lstVoucherMappingNonAdj_Discount.Where(x => x.sParameterName == "Discount").ToList()[0].sColumn))
                                {
                                    sDiscountColName = lstVoucherMappingNonAdj_Discount.Where(x => x.sParameterName == "Discount").ToList()[0].sTableName + iYearId.ToString() + "." + lstVoucherMappingNonAdj_Discount.Where(x => x.sParameterName == "Discount").ToList()[0].sColumn;
                                }
                                if (lstVoucherMappingNonAdj_Discount.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 4)
                                {
                                    bIsDiscountFooter = true;
                                }
                            }
                        }
                        // The non-ad-valorem cess column, when resolved, adds one term to the Cess
                        // total and has no column of its own in the result.
                        if (lstVoucherMappingNonAdj_CesRateNonAdv.Count > 0)
                        {
                            if (lstVoucherMappingNonAdj_CesRateNonAdv.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 3
                                || lstVoucherMappingNonAdj_CesRateNonAdv.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 4)
                            {
                                if (!string.IsNullOrEmpty(lstVoucherMappingNonAdj_CesRateNonAdv.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn))
                                {
                                    sCessNonAdvColName = lstVoucherMappingNonAdj_CesRateNonAdv.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sTableName + iYearId.ToString() + "." + lstVoucherMappingNonAdj_CesRateNonAdv.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn;
                                }
                                if (lstVoucherMappingNonAdj_CesRateNonAdv.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 4)
                                {
                                    bIsCessNonAdvFooter = true;
                                }
                            }
                        }
                        // The StateCes entry supplies the StateCesRate column and, through the
                        // Input-to-Val swap, one term of the Cess total.
                        if (lstVoucherMappingNonAdj_StateCesRate.Count > 0)
                        {
                            if (lstVoucherMappingNonAdj_StateCesRate.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 3 ||
                                lstVoucherMappingNonAdj_StateCesRate.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 4)
                            {
                                if (!string.IsNullOrEmpty(lstVoucherMappingNonAdj_StateCesRate.Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn))
                                {
                                    sStateCesRateColName = lstVoucherMappingNonAdj_StateCesRate.Where(x => x.sParameterName == "StateCes").ToList()[0].sTableName + iYearId.ToString() + "." + lstVoucherMappingNonAdj_StateCesRate.Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn;
                                }
                                if (lstVoucherMappingNonAdj_StateCesRate.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 4)
                                {
                                    bIsStateCesRateFooter = true;
                                }
                            }
                        }
                        // The StateCesNonAdvlAmt entry is stored in sCessColName and only adds a
                        // term to the Cess total.
                        if (lstVoucherMappingNonAdj_StateCesNonAdvlAmt.Count > 0)
                        {
                            if (lstVoucherMappingNonAdj_StateCesNonAdvlAmt.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 3 ||
                                lstVoucherMappingNonAdj_StateCesNonAdvlAmt.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 4)
                            {
                                if (!string.IsNullOrEmpty(lstVoucherMappingNonAdj_StateCesNonAdvlAmt.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn))
                                {
                                    sCessColName = lstVoucherMappingNonAdj_StateCesNonAdvlAmt.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sTableName + iYearId.ToString() + "." + lstVoucherMappingNonAdj_StateCesNonAdvlAmt.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn;
                                }
                                if (lstVoucherMappingNonAdj_StateCesNonAdvlAmt.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 4)
                                {
                                    bIsCessFooter = true;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // With no mapping the list is reset to empty, but the method does not return
                    // here; it still builds and runs the query.
                    lstInvoices = new List<CDNRCDNURInvoices>();
                }
                #endregion CDNR
                // The caller's where text is the starting point. It is appended verbatim after the
                // fixed conditions, so it needs its own leading AND, just like the conditions the
                // branches below add to it.
                string sWhereCond = string.Empty;
                if (!string.IsNullOrWhiteSpace(_InvoiceReturns.sWhereCondition)) { sWhereCond = _InvoiceReturns.sWhereCondition; }
                #region Select Query
                // The query is an outer SELECT over a derived table named a. Everything up to the
                // closing ")a" builds the inner grouped query, and the outer part renames and
                // validates its columns.
                StringBuilder SQLCommand = new StringBuilder();
                // RefAdjVType and RefAdjVName come from the voucher joined after the derived table
                // on the abbreviation AdjInvVt. ISNULL turns an unmatched abbreviation into type
                // 0.
                SQLCommand.AppendFormat(" SELECT ISNULL(cCore_Vouchers_{0}.iVoucherType,0) RefAdjVType,a.AdjInvNo RefAdjNo,cCore_Vouchers_{0}.sName RefAdjVName,a.AdjInvDate RefAdjDate,", iYearId);
                // The business type is embedded as a string literal labelled Document. Doubling
                // each single quote keeps the value inside the literal, and a null business type
                // becomes an empty string.
                SQLCommand.AppendFormat("'" + (_InvoiceReturns.sBusinessType ?? "").Replace("'", "''") + "' Document,a.AdjInvNo,a.AdjInvDate,a.ValidAdjInvNo,a.AdjInvValue,a.VType,a.GSTIN,a.ValidGSTIN,a.NatureofDocument,a.VName,", iYearId);
                // IsAdjInvFiled and ValidAdjustment are constant 1 on every row.
                SQLCommand.AppendFormat("1 IsAdjInvFiled,1 ValidAdjustment,");
                SQLCommand.Append("a.Action,a.Filing,");
                SQLCommand.Append("a.Product,a.ProductCode,a.ProdType,a.ProdCategory,a.iRevChrg,a.TypeofPurchase,a.iITCAvbl,a.IsSPERet,a.IsSalRet,a.BillNo,a.BillDate,");
                SQLCommand.Append("a.HSN,a.Quantity,a.Units,a.FUnits,");
                SQLCommand.AppendFormat("a.InvNo,a.InvDate,a.MonthYear,a.DocType,a.ReasonIssueNote,a.PlaceofSupply, a.ValidPlaceofSupply,a.ValidateGSTIN,a.CustomerVendor,a.CustomerVendorCode,a.SalesPurAccount,a.CustomerVendorEMail,");                
                SQLCommand.AppendFormat("a.iPlaceofSupply,a.InvValue,a.InclusiveTax,a.ValidInvValue,");
                // Item-level rows take Rate as IGSTRate when it is positive, otherwise as CGSTRate
                // plus SGSTRate. ValidRate is 1 only when that rate is one of the listed slabs: 9
                // plus 9 gives 18.00 and is valid, while 8 plus 8 gives 16.00 and is not.
                if (lstIDName_CDNAdj.Where(x => x.ID == _InvoiceReturns.iVoucherType).Count() > 0)
                {                    
                    SQLCommand.Append("CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CAST(a.CGSTRate as decimal(20,3)) + CAST(a.SGSTRate as decimal(20,3)) as decimal(20,2)) END as Rate,CASE WHEN (CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CAST(a.CGSTRate as decimal(20,3)) + CAST(a.SGSTRate as decimal(20,3)) as decimal(20,2)) END) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00) THEN 1 ELSE 0 END as ValidRate,");
                }
                else
                {                    
                    // Header-level rows snap the CGST plus SGST sum into bands before checking it.
                    // For example, 0.05 plus 0.05 gives 0.10, 1.5 plus 1.5 gives 3.00, 2.5 plus
                    // 2.5 gives 5.00 and 3.75 plus 3.75 gives 7.50. A sum above 8 falls through to
                    // the two rates each rounded to a whole number, so 9 plus 9 gives 18.00. A
                    // positive IGST rate is used as it stands, and ValidRate repeats the whole
                    // expression.
                    SQLCommand.Append("CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CASE WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 0.10) THEN 0.10 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0.10 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 1) THEN 0.25 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0.25 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 1) THEN 1.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 1 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 2) THEN 1.50 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 2 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 4) THEN 3.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 4 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 6) THEN 5.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 6 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 8) THEN 7.50 ELSE (ROUND(CAST(a.CGSTRate as decimal(20,2)), 0) + ROUND(CAST(a.SGSTRate as decimal(20,2)), 0)) END as decimal(20,2)) END as Rate,CASE WHEN (CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CASE WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 0.10) THEN 0.10 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0.10 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 1) THEN 0.25 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0.25 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 1) THEN 1.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 1 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 2) THEN 1.50 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 2 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 4) THEN 3.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 4 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 6) THEN 5.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 6 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 8) THEN 7.50 ELSE (ROUND(CAST(a.CGSTRate as decimal(20,2)), 0) + ROUND(CAST(a.SGSTRate as decimal(20,2)), 0)) END as decimal(20,2)) END) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00) THEN 1 ELSE 0 END as ValidRate,");
                }
                // Tax amounts are cast to two decimals, and null amounts from the derived table
                // become zero.
                SQLCommand.Append("CAST(ISNULL(a.CGST, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(a.SGST, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(a.IGST, 0) as decimal(20, 2)) as IGST,CAST(ISNULL(a.Cess,0) as decimal(20,2)) Cess,");
                // A positive stored taxable value is kept; otherwise it is rebuilt as 100 divided
                // by the rate, times the tax. An IGST rate of 18 with IGST 180 gives 1000. NULLIF
                // turns a zero rate or zero tax into null, and the outer ISNULL then yields 0
                // instead of a divide-by-zero error.
                SQLCommand.Append("CASE WHEN (ISNULL(a.TaxableValue, 0) > 0) THEN CAST(ISNULL(a.TaxableValue, 0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(a.IGSTRate, 0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(a.IGSTRate as decimal(20,3))), 0) * NULLIF((+cast(a.IGST as decimal(20,5))), 0) as decimal(20, 2))),0) ELSE CAST(ISNULL(ABS(CAST(100 / NULLIF((+cast(a.CGSTRate as decimal(20,3)) + cast(a.SGSTRate as decimal(20,3))), 0) * NULLIF((+cast(a.CGST as decimal(20,5)) + cast(a.SGST as decimal(20,5))), 0) as decimal(20,5))),0) as decimal(20, 2)) END) END as TaxableValue,");
                // iStatus is a constant 1 on every row.
                SQLCommand.AppendFormat("a.RoundOff,a.OtherCharges,a.Discount,a.BusinessType,a.TypeofTaxpayers,a.FiledDate,a.URType,a.PreGST, 1 iStatus ", iYearId);
                #endregion Select Query
                #region From Query
                // Here the inner query begins. Its columns are per-row or aggregated expressions
                // over the header, body and joined master tables, grouped by the list assembled
                // further down.
                SQLCommand.Append(" FROM (");
                SQLCommand.AppendFormat(" select cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo,", iYearId);
                // For the online report the date is turned into text with CONVERT style 105, which
                // gives dd-mm-yyyy. Otherwise fGST_GetDate produces it.
                if (_InvoiceReturns.bFocusOnlineReport)
                    SQLCommand.AppendFormat("(CONVERT(VARCHAR(10), dbo.fGST_IntToDate(tCore_Header_{0}.iDate), 105)) InvDate,", iYearId);
                else
                    SQLCommand.AppendFormat("dbo.fGST_GetDate(tCore_Header_{0}.iDate) InvDate,", iYearId);
                // MonthYear is the two-digit month followed directly by the four-digit year, so
                // month 3 produces "03" and then the year, with no separator.
                SQLCommand.AppendFormat("FORMAT(CONVERT(date,dbo.fGST_IntToDate(tCore_Header_{0}.iDate), 105),'MM') + '' + FORMAT(CONVERT(date,dbo.fGST_IntToDate(tCore_Header_{0}.iDate), 105),'yyyy') MonthYear,", iYearId);
                // With GSTIN validation on, the party name and GSTIN come from the voucher's own
                // header fields. ValidGSTIN is then 1 whenever that GSTIN is not blank.
                if (_InvoiceReturns.bValidateGSTIN)
                {
                    SQLCommand.AppendFormat(" 1 ValidateGSTIN,theader.VendorName CustomerVendor,bookac.sCode CustomerVendorCode,vAcct.sName SalesPurAccount,ISNULL(theader.GSTIN,'') GSTIN,CASE WHEN (ISNULL(theader.GSTIN, '') <> '') THEN 1 ELSE 0 END as ValidGSTIN,", iYearId);
                }
                else
                {
                    // Without validation the party comes from the account in bookac, and
                    // ValidGSTIN depends on its BusinessTypes. Type 0, or type 2 with
                    // TypeofTaxpayers 8 or 14, needs a GSTIN. Types 1, 2 or 3 otherwise need a
                    // blank GSTIN, and any other type yields an empty string.
                    SQLCommand.AppendFormat(" 0 ValidateGSTIN,bookac.sName CustomerVendor,bookac.sCode CustomerVendorCode,vAcct.sName SalesPurAccount,ISNULL(bookac.GSTIN,'') GSTIN,CASE WHEN((ISNULL(bookac.BusinessTypes, 0) = 0) OR(ISNULL(bookac.BusinessTypes, 0) = 2 AND (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) WHEN (ISNULL(bookac.BusinessTypes, 0) = 1 OR ISNULL(bookac.BusinessTypes, 0) = 2 OR ISNULL(bookac.BusinessTypes, 0) = 3) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') = '') THEN 1 ELSE 0 END) ELSE '' END as ValidGSTIN,", iYearId);
                }
                SQLCommand.Append("ISNULL(bookac.sEMail,'') CustomerVendorEMail,ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers,");
                // FiledDate is selected only when the voucher has that header field. It must then
                // also be grouped, so it is appended to the caller's sDataColumnsGroupBy, and that
                // addition remains on the caller's object after this method returns.
                if (_BLGen.CheckVoucherHdrBodyFlds(iCompId, _InvoiceReturns.iVoucherType, "FiledDate", 1, ref sError))
                {
                    SQLCommand.AppendFormat("ISNULL(theader.FiledDate, '') FiledDate,");
                    _InvoiceReturns.sDataColumnsGroupBy = _InvoiceReturns.sDataColumnsGroupBy + " ,theader.FiledDate";
                }
                else
                    SQLCommand.AppendFormat("'' FiledDate,");
                // Action and Filing both read bits 4 to 7 of iGSTFlag. Masking with 0xF0 and
                // dividing by 2 to the power 4 turns a flag of 0x35 into 3.
                SQLCommand.AppendFormat(" isnull((tCore_Header_{0}.iGSTFlag&0xF0)/POWER(2,4),0) as Action,isnull((tCore_Header_{0}.iGSTFlag&0xF0)/POWER(2,4),0) Filing,", iYearId);
                // The adjusted-invoice, place-of-supply and reason columns exist only when
                // body-field queries are off or the voucher is in the adjustment list. The vState
                // join and the last group-by columns use the same test, and all three must stay in
                // step.
                if (_InvoiceReturns.iEnableCrDrBodyFldsQuery <= 0 || lstIDName_CDNAdj.Where(x => x.ID == _InvoiceReturns.iVoucherType).Count() > 0)
                {
                    // theader.inum holds a voucher abbreviation and a number separated by a colon,
                    // so "SR:105" splits into AdjInvVt "SR" and AdjInvNo "105". Without a colon,
                    // AdjInvVt is empty and AdjInvNo is the whole text.
                    SQLCommand.AppendFormat("CASE WHEN (ISNULL(theader.inum, '') <> '') THEN (SUBSTRING(theader.inum,0,CHARINDEX(':',theader.inum))) ELSE '' END as AdjInvVt,");
                    SQLCommand.AppendFormat("CASE WHEN (ISNULL(theader.inum, '') <> '') THEN (SUBSTRING(theader.inum,CHARINDEX(':',theader.inum) + 1,LEN(theader.inum))) ELSE '' END as AdjInvNo,1 ValidAdjInvNo,");
                    // AdjInvValue is the absolute header value, so a negative stored value is
                    // reported as positive. PreGST is 'Y' when the adjusted invoice's integer date
                    // idt lies below the fixed cut-off in the expression.
                    SQLCommand.AppendFormat("CAST(ISNULL(ABS(theader.val),0) as decimal(20,2)) AdjInvValue, CASE WHEN (theader.idt < 132187905) THEN 'Y' ELSE 'N' END as PreGST,");
                    // The adjusted invoice's date idt gets the same formatting choice as InvDate.
                    if (_InvoiceReturns.bFocusOnlineReport)
                        SQLCommand.AppendFormat("(CONVERT(VARCHAR(10), dbo.fGST_IntToDate(theader.idt), 105)) AdjInvDate,", iYearId);
                    else
                        SQLCommand.AppendFormat("dbo.fGST_GetDate(theader.idt) AdjInvDate,");
                    // Reason codes 0 to 5 map to fixed texts. A null code counts as 0 and so reads
                    // 'Sales Return', and any other code reads 'Others'.
                    SQLCommand.AppendFormat("CASE WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 0) THEN 'Sales Return' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 1) THEN 'Post sale discount' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 2) THEN 'Deficiency in service' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 3) THEN 'Correction in invoice' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 4) THEN 'Change in POS' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 5) THEN 'Finalization of Provisional assessment' ELSE 'Others' END as ReasonIssueNote,");
                    // Place of supply text comes from fGST_GetPOS applied to the joined state's
                    // TIN, with an empty TIN read as 0. ValidPlaceofSupply is 1 only when both the
                    // stored state id and its TIN are above zero. The state id column depends on
                    // GSTIN validation and matches the vState join below.
                    if (_InvoiceReturns.bValidateGSTIN)
                        SQLCommand.AppendFormat("CASE WHEN (ISNULL(theader.GSTINState,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply,ISNULL(theader.GSTINState, 0) iPlaceofSupply,CASE WHEN ((ISNULL(theader.GSTINState, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply,");
                    else
                        SQLCommand.AppendFormat("CASE WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply,ISNULL(theader.PlaceofSupply, 0) iPlaceofSupply,CASE WHEN ((ISNULL(theader.PlaceofSupply, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply,");
                }
                // The high byte of iVoucherType picks the document label. Masking with 0xff00
                // turns 3845 into 3840, which is labelled 'Debit Note'; values with no label give
                // an empty text.
                SQLCommand.AppendFormat("CASE WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (3840)) THEN 'Debit Note' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4096)) THEN 'Credit Note' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4864)) THEN 'Refund Voucher' ELSE '' END as NatureofDocument, ", iYearId);
                // DocType is tested on the same masked value, in order: 3840 and the listed
                // adjustment bases give 'D', 4096 gives 'C' and 4864 gives 'R'. The first list
                // that matches wins.
                SQLCommand.AppendFormat("CASE WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (3840,1792,6400,2048)) THEN 'D' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4096,1792,6400,2048)) THEN 'C' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4864)) THEN 'R' ELSE '' END as DocType,", iYearId);
                // ValidInvValue is 1 when the summed absolute body amount of the group is above
                // zero.
                SQLCommand.AppendFormat("CASE WHEN(ISNULL(CAST(SUM(ABS(tCore_Data_{0}.mAmount2)) as decimal(20, 2)), 0) > 0) THEN 1 ELSE 0 END as ValidInvValue,", iYearId);
                // The item-level branch produces one row per body line, with product details. Its
                // tax columns are read from the mapped screen-data columns rather than from the
                // voucher's own body table.
                if (lstIDName_CDNAdj.Where(x => x.ID == _InvoiceReturns.iVoucherType).Count() > 0)
                {                    
                    // Quantity is the absolute item quantity at two decimals. Units comes from
                    // fGST_GetFUnits applied to the product's default base unit name, which is
                    // also returned raw as FUnits.
                    SQLCommand.AppendFormat(" ISNULL(vmCore_Product.HSNSAC, '') HSN, ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantity) as decimal(20, 2)),0) Quantity,ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) Units,", iYearId);
                    // IsSalRet is 1 only for voucher types in the list returned for base 1792.
                    if (lstIDName_NAdj.Where(x => x.ID == _InvoiceReturns.iVoucherType).Count() > 0)
                    {
                        SQLCommand.AppendFormat("1 IsSalRet,");
                    }
                    else
                    {
                        SQLCommand.AppendFormat("0 IsSalRet,");
                    }                    
                    // In this branch InclusiveTax is fixed at 0 and IsSPERet at 1.
                    SQLCommand.AppendFormat("0 InclusiveTax,1 IsSPERet,ISNULL(vmCore_Product.sName, '') Product,ISNULL(vmCore_Product.sCode, '') ProductCode,");
                    // With the HSN-based item type setting, a code starting with "99" is a
                    // service. "998314" gives Service, while "1999" has its first "99" at position
                    // 3 and gives Goods. Without the setting, iProductType 1 means Service.
                    if (_BLGen.IsItemtypeHSNcodeEnabled(iCompId))
                    {
                        SQLCommand.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(vmCore_Product.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                    }
                    else
                    {
                        SQLCommand.AppendFormat(" CASE WHEN (vmCore_Product.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                    }
                    // Product categories 0 to 5 map to fixed labels, with null counted as 0. The
                    // iRevChrg column that follows is 1 only for category 4.
                    SQLCommand.AppendFormat("CASE WHEN (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0)) THEN 'Normal' WHEN (vmCore_Product.ProductCategory = 1) THEN 'Capital Goods' WHEN (vmCore_Product.ProductCategory = 2) THEN 'Exempted' WHEN(vmCore_Product.ProductCategory = 3) THEN 'Non-GST' WHEN(vmCore_Product.ProductCategory = 4) THEN 'Reverse Charge' WHEN (vmCore_Product.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,");
                    SQLCommand.AppendFormat("CASE WHEN (vmCore_Product.ProductCategory = 4) THEN 1 ELSE 0 END as iRevChrg,");
                    // Only the two purchase note types read TypeofPurchase from the body. For them
                    // iITCAvbl is 1 when the value is 3, and the column is added to the grouping.
                    if (_InvoiceReturns.sBusinessType == "CN-Purchase" || _InvoiceReturns.sBusinessType == "DN-Purchase")
                    {
                        SQLCommand.AppendFormat("CASE WHEN (tbody.TypeofPurchase IS NULL) THEN '' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ");
                        SQLCommand.AppendFormat("CASE WHEN (ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 1 ELSE 0 END as iITCAvbl,");
                        sDataColsGrpBy += ",tbody.TypeofPurchase";
                        // A Filter value of -1 or below means no filter. A value of 0 or above
                        // restricts rows to that TypeofPurchase, with null read as 0.
                        if (_InvoiceReturns.Filter != null && _InvoiceReturns.Filter.iTypeofPurchase > -1)
                        {
                            // The filter value is an int and is appended with a leading "and", so
                            // it chains onto the conditions before it.
                            sWhereCond = sWhereCond + " and ISNULL(tbody.TypeofPurchase, 0) = " + _InvoiceReturns.Filter.iTypeofPurchase;
                        }
                    }
                    else
                    {
                        // Other business types get an empty TypeofPurchase.
                        SQLCommand.AppendFormat("'' TypeofPurchase,");
                    }
                    // With reporting in transaction currency, mapped amounts are used as stored.
                    // The else branch multiplies each amount by mCurrency.fExchangeRate, treating
                    // a missing rate as 1.
                    if (_Prefrences.bReportTransCurrency)
                    {
                        // The sub-branches run from the most to the least complete mapping: all
                        // three rates, IGST only, CGST and SGST together, then none.
                        if ((!string.IsNullOrEmpty(sCRate) && !string.IsNullOrEmpty(sSGSTRate)) && !string.IsNullOrEmpty(sIGSTRate))
                        {
                            // Each amount column is derived from its rate column by replacing
                            // "Input" with "Val" in the qualified name. The rate and its amount
                            // must therefore share a table and differ only in that part of the
                            // column name.
                            SQLCommand.Append("CAST(ISNULL(" + sIGSTRate + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + sCRate + ",0) as decimal(10,5)) CGSTRate,CAST(ISNULL(" + sCRate.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sSGSTRate + ",0) as decimal(10,5)) SGSTRate,CAST(ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,");
                            if (string.IsNullOrEmpty(sTaxableValue))
                            {
                                // Without a mapped taxable value, it is back-calculated as 100
                                // over the summed rate, times the summed tax. An IGST rate of 18
                                // with IGST 90 gives 500, and a zero rate yields null through
                                // NULLIF and then 0.
                                SQLCommand.AppendFormat("CASE WHEN (ISNULL(" + sIGSTRate + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCRate + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCRate.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,");
                                // InvValue is the absolute body amount when all three rates are
                                // zero. Otherwise it is the tax plus the back-calculated taxable
                                // value, so IGST 90 on 500 gives 590.
                                SQLCommand.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTRate + ",0) + ISNULL(" + sCRate + ",0) + ISNULL(" + sSGSTRate + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sIGSTRate + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + sCRate.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCRate + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCRate.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                            }
                            else
                            {
                                // With a mapped taxable value, InvValue is the absolute tax plus
                                // that mapped value, and the taxable value itself is selected
                                // further down.
                                SQLCommand.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTRate + ",0) + ISNULL(" + sCRate + ",0) + ISNULL(" + sSGSTRate + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sIGSTRate + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + sCRate.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iYearId);
                            }
                            // These per-row rate and amount expressions sit beside SUM aggregates.
                            // Each one is therefore grouped in exactly the form in which it is
                            // selected.
                            sDataColsGrpBy += ",ISNULL(" + sIGSTRate + ",0),ISNULL(" + sCRate + ",0),ISNULL(" + sSGSTRate + ",0),ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0),ISNULL(" + sCRate.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sIGSTRate))
                        {
                            // With only IGST mapped, the CGST and SGST rate and amount columns are
                            // fixed zeros.
                            SQLCommand.Append("CAST(ISNULL(" + sIGSTRate + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,");
                            if (string.IsNullOrEmpty(sTaxableValue))
                            {
                                SQLCommand.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,");
                                // InvValue falls back to the absolute body amount when the row's
                                // IGST rate is zero.
                                SQLCommand.AppendFormat("CASE WHEN (ISNULL(" + sIGSTRate + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYearId);
                            }
                            else
                            {
                                SQLCommand.AppendFormat("CASE WHEN (ISNULL(" + sIGSTRate + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                            }
                            sDataColsGrpBy += ",ISNULL(" + sIGSTRate + ",0),ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sCRate) && !string.IsNullOrEmpty(sSGSTRate))
                        {
                            // With CGST and SGST mapped but no IGST, the IGST columns are zeros
                            // and both rates are read at two decimals.
                            SQLCommand.Append("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(" + sCRate + ",0) as decimal(20,2)) CGSTRate,CAST(ISNULL(" + sCRate.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sSGSTRate + ",0) as decimal(20,2)) SGSTRate,CAST(ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,");
                            if (string.IsNullOrEmpty(sTaxableValue))
                            {
                                SQLCommand.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCRate + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCRate.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,");
                                SQLCommand.AppendFormat("CASE WHEN ((ISNULL(" + sCRate + ",0) + ISNULL(" + sSGSTRate + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sCRate.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCRate + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCRate.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iYearId);
                            }
                            else
                            {
                                SQLCommand.AppendFormat("CASE WHEN ((ISNULL(" + sCRate + ",0) + ISNULL(" + sSGSTRate + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sCRate.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                            }
                            sDataColsGrpBy += ",ISNULL(" + sCRate + ",0),ISNULL(" + sSGSTRate + ",0),ISNULL(" + sCRate.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            // With no rate mapped, all six tax columns are zero and InvValue is
                            // the absolute body amount.
                            SQLCommand.Append("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,");
                            SQLCommand.AppendFormat("(ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) InvValue,", iYearId);
                        }
                        // A mapped taxable value is selected as TaxableValue and grouped; without
                        // one, TaxableValue is zero here.
                        if (!string.IsNullOrEmpty(sTaxableValue))
                        {
                            SQLCommand.AppendFormat("CAST(ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,");
                            sDataColsGrpBy += ",ISNULL(" + sTaxableValue.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            SQLCommand.Append("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ");
                        }
                        // RoundOff is read only when the round-off mapping is a footer value;
                        // otherwise it is zero. bFooterRoundOff reports which case applied.
                        if (bIsRoundoffFooter)
                        {
                            if (!string.IsNullOrEmpty(sRoundOffColName))
                            {
                                SQLCommand.AppendFormat("CAST(ISNULL(" + sRoundOffColName.Replace("Input", "Val") + ",0) as decimal(20,2)) RoundOff,");
                                sDataColsGrpBy += ",ISNULL(" + sRoundOffColName.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                SQLCommand.Append("CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                            }
                            SQLCommand.Append("1 bFooterRoundOff,");
                        }
                        else
                        {
                            SQLCommand.Append("CAST(ISNULL(0,0) as decimal(20,2)) RoundOff, ");
                            SQLCommand.Append("0 bFooterRoundOff,");
                        }
                        // A footer other-charges value is read from the joined footer data. A body
                        // value is summed by a correlated subquery over all body rows of the same
                        // voucher header, so every line of that voucher shows the voucher total.
                        if (!string.IsNullOrEmpty(sOtherChargesColName))
                        {
                            if (bIsOtherChargesFooter)
                            {
                                SQLCommand.AppendFormat("CAST(ISNULL(" + sOtherChargesColName.Replace("Input", "Val") + ",0) as decimal(20,2)) OtherCharges,");
                                sDataColsGrpBy += ",ISNULL(" + sOtherChargesColName.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                // The table prefix is renamed to the subquery alias idoth so that
                                // the SUM reads the subquery's own rows and not the outer row. The
                                // header id is then grouped because the subquery refers to it.
                                SQLCommand.AppendFormat("(select CAST(ISNULL(SUM(" + sOtherChargesColName.Replace("tCore_IndtaBodyScreenData_" + iYearId.ToString(), "idoth").Replace("Input", "Val") + "), 0) as decimal(20,2)) from tCore_Data_{0} dataoth JOIN tCore_IndtaBodyScreenData_{0} idoth ON idoth.iBodyId = dataoth.iBodyId WHERE dataoth.iHeaderId = tCore_Header_{0}.iHeaderId) OtherCharges,", iYearId);
                                sDataColsGrpBy += ",tCore_Header_" + iYearId + ".iHeaderId";
                            }
                        }
                        else
                        {
                            SQLCommand.Append("CAST(ISNULL(0,0) as decimal(20,2)) OtherCharges, ");
                        }
                        if (bIsOtherChargesFooter)
                        {
                            SQLCommand.Append("1 bFooterOthChg,");
                        }
                        else
                        {
                            SQLCommand.Append("0 bFooterOthChg,");
                        }
                        // Discount is read only as a footer value, and its sign is flipped, so 50
                        // appears as -50. A body discount reports zero.
                        if (!string.IsNullOrEmpty(sDiscountColName))
                        {
                            if (bIsDiscountFooter)
                            {
                                SQLCommand.AppendFormat("CAST(ISNULL(" + sDiscountColName.Replace("Input", "Val") + ",0) * -1 as decimal(20,2)) Discount,");
                                sDataColsGrpBy += ",ISNULL(" + sDiscountColName.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                SQLCommand.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                            }
                        }
                        else
                        {
                            SQLCommand.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                        }
                        // bFooterDiscount follows the footer flag alone, independent of whether a
                        // discount column was resolved.
                        if (bIsDiscountFooter)
                        {
                            SQLCommand.Append("1 bFooterDiscount,");
                        }
                        else
                        {
                            SQLCommand.Append("0 bFooterDiscount,");
                        }
                        // Cess is the sum of up to four mapped amounts: cess, non-ad-valorem cess,
                        // state cess and the state non-ad-valorem amount. With cess 10 and state
                        // cess 5 the total is 15; with none mapped it is zero.
                        List<string> lstCESs = new List<string>();
                        if (!string.IsNullOrEmpty(sCessRateColName))
                        {
                            lstCESs.Add("CAST(ISNULL(" + sCessRateColName.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            // CessRate and StateCesRate read the rate columns as they stand, while
                            // their Input-to-Val counterparts feed the Cess total.
                            SQLCommand.Append("CAST(ISNULL(" + sCessRateColName + ",0) as decimal(20,2)) CessRate,");
                            sDataColsGrpBy += ",ISNULL(" + sCessRateColName + ",0),ISNULL(" + sCessRateColName.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            SQLCommand.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                        }
                        if (!string.IsNullOrEmpty(sCessNonAdvColName))
                        {
                            lstCESs.Add("CAST(ISNULL(" + sCessNonAdvColName.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sDataColsGrpBy += ",ISNULL(" + sCessNonAdvColName.Replace("Input", "Val") + ",0)";
                        }
                        if (!string.IsNullOrEmpty(sStateCesRateColName))
                        {
                            lstCESs.Add("CAST(ISNULL(" + sStateCesRateColName.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            SQLCommand.Append("CAST(ISNULL(" + sStateCesRateColName + ",0) as decimal(20,2)) StateCesRate,");
                            sDataColsGrpBy += ",ISNULL(" + sStateCesRateColName + ",0),ISNULL(" + sStateCesRateColName.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            SQLCommand.Append("CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,");
                        }
                        if (!string.IsNullOrEmpty(sCessColName))
                        {
                            lstCESs.Add("CAST(ISNULL(" + sCessColName.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sDataColsGrpBy += ",ISNULL(" + sCessColName.Replace("Input", "Val") + ",0)";
                        }
                        if (lstCESs.Count > 0)
                        {
                            string sTotCESs = "(" + String.Join(" + ", lstCESs) + ")";
                            // Cess is the last column of this part and has no trailing comma. The
                            // separator comes from the caller's column text appended after the
                            // branches.
                            SQLCommand.AppendFormat("{0} Cess", sTotCESs);
                        }
                        else
                        {
                            SQLCommand.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess");
                        }
                        // The exchange rate is grouped in this mode as well, so body lines
                        // carrying different rates are never merged into one row.
                        sDataColsGrpBy += ",mCurrency.fExchangeRate";
                    }
                    else
                    {
                        if ((!string.IsNullOrEmpty(sCRate) && !string.IsNullOrEmpty(sSGSTRate)) && !string.IsNullOrEmpty(sIGSTRate))
                        {
                            SQLCommand.Append("CAST(ISNULL(" + sIGSTRate + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + sCRate + ",0) as decimal(10,5)) CGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCRate.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sSGSTRate + ",0) as decimal(10,5)) SGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,");
                            if (string.IsNullOrEmpty(sTaxableValue))
                            {
                                // In the back-calculation only the summed tax is scaled, so the
                                // taxable value comes out in the converted amount. A rate of 18
                                // with tax 90 at exchange rate 2 gives 100 over 18, times 180,
                                // which is 1000.
                                SQLCommand.AppendFormat("CASE WHEN (ISNULL(" + sIGSTRate + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCRate + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCRate.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,", iYearId);
                                // When all rates are zero, InvValue falls back to the body amount
                                // taken unscaled. Otherwise it is the scaled tax plus the scaled
                                // taxable value.
                                SQLCommand.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTRate + ",0) + ISNULL(" + sCRate + ",0) + ISNULL(" + sSGSTRate + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sIGSTRate + ",0) > 0) THEN ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCRate.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCRate + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCRate.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                            }
                            else
                            {
                                // With a mapped taxable value, InvValue is the scaled tax plus the
                                // scaled mapped value.
                                SQLCommand.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTRate + ",0) + ISNULL(" + sCRate + ",0) + ISNULL(" + sSGSTRate + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sIGSTRate + ",0) > 0) THEN ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCRate.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iYearId);
                            }
                            sDataColsGrpBy += ",ISNULL(" + sIGSTRate + ",0),ISNULL(" + sCRate + ",0),ISNULL(" + sSGSTRate + ",0),ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0),ISNULL(" + sCRate.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sIGSTRate))
                        {
                            SQLCommand.Append("CAST(ISNULL(" + sIGSTRate + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,");
                            if (string.IsNullOrEmpty(sTaxableValue))
                            {
                                SQLCommand.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,", iYearId);
                                SQLCommand.AppendFormat("CASE WHEN (ISNULL(" + sIGSTRate + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYearId);
                            }
                            else
                            {
                                SQLCommand.AppendFormat("CASE WHEN (ISNULL(" + sIGSTRate + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                            }
                            sDataColsGrpBy += ",ISNULL(" + sIGSTRate + ",0),ISNULL(" + sIGSTRate.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sCRate) && !string.IsNullOrEmpty(sSGSTRate))
                        {
                            SQLCommand.Append("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(" + sCRate + ",0) as decimal(20,2)) CGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCRate.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sSGSTRate + ",0) as decimal(20,2)) SGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,");
                            if (string.IsNullOrEmpty(sTaxableValue))
                            {
                                SQLCommand.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCRate + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCRate.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,", iYearId);
                                SQLCommand.AppendFormat("CASE WHEN ((ISNULL(" + sCRate + ",0) + ISNULL(" + sSGSTRate + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCRate.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCRate + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRate + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCRate.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTRate.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iYearId);
                            }
                            else
                            {
                                SQLCommand.AppendFormat("CASE WHEN ((ISNULL(" + sCRate + ",0) + ISNULL(" + sSGSTRate + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCRate.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                            }
                            sDataColsGrpBy += ",ISNULL(" + sCRate + ",0),ISNULL(" + sSGSTRate + ",0),ISNULL(" + sCRate.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTRate.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            SQLCommand.Append("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,");
                            SQLCommand.AppendFormat("(ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) InvValue,", iYearId);
                        }
                        if (!string.IsNullOrEmpty(sTaxableValue))
                        {
                            // The mapped taxable value is scaled by the exchange rate before it is
                            // selected.
                            SQLCommand.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,");
                            sDataColsGrpBy += ",ISNULL(" + sTaxableValue.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            SQLCommand.Append("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ");
                        }
                        if (bIsRoundoffFooter)
                        {
                            if (!string.IsNullOrEmpty(sRoundOffColName))
                            {
                                // A footer round-off is scaled in the same way, and a null rate
                                // again counts as 1.
                                SQLCommand.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sRoundOffColName.Replace("Input", "Val") + ",0) as decimal(20,2)) RoundOff,");
                                sDataColsGrpBy += ",ISNULL(" + sRoundOffColName.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                SQLCommand.Append("CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                            }
                            SQLCommand.Append("1 bFooterRoundOff,");
                        }
                        else
                        {
                            SQLCommand.Append("CAST(ISNULL(0,0) as decimal(20,2)) RoundOff, ");
                            SQLCommand.Append("0 bFooterRoundOff,");
                        }
                        if (!string.IsNullOrEmpty(sOtherChargesColName))
                        {
                            if (bIsOtherChargesFooter)
                            {
                                SQLCommand.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sOtherChargesColName.Replace("Input", "Val") + ",0) as decimal(20,2)) OtherCharges,");
                                sDataColsGrpBy += ",ISNULL(" + sOtherChargesColName.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                // The correlated other-charges subquery multiplies the
                                // voucher-wide sum by the outer row's exchange rate.
                                SQLCommand.AppendFormat("(select CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(SUM(" + sOtherChargesColName.Replace("tCore_IndtaBodyScreenData_" + iYearId.ToString(), "idoth").Replace("Input", "Val") + "), 0) as decimal(20,2)) from tCore_Data_{0} dataoth JOIN tCore_IndtaBodyScreenData_{0} idoth ON idoth.iBodyId = dataoth.iBodyId WHERE dataoth.iHeaderId = tCore_Header_{0}.iHeaderId) OtherCharges,", iYearId);
                                sDataColsGrpBy += ",tCore_Header_" + iYearId + ".iHeaderId";
                            }
                        }
                        else
                        {
                            SQLCommand.Append("CAST(ISNULL(0,0) as decimal(20,2)) OtherCharges, ");
                        }
                        if (bIsOtherChargesFooter)
                        {
                            SQLCommand.Append("1 bFooterOthChg,");
                        }
                        else
                        {
                            SQLCommand.Append("0 bFooterOthChg,");
                        }
                        if (!string.IsNullOrEmpty(sDiscountColName))
                        {
                            if (bIsDiscountFooter)
                            {
                                // The footer discount is scaled and then negated, so 50 at rate 2
                                // becomes -100.
                                SQLCommand.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sDiscountColName.Replace("Input", "Val") + ",0) * -1 as decimal(20,2)) Discount,");
                                sDataColsGrpBy += ",ISNULL(" + sDiscountColName.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                SQLCommand.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                            }
                        }
                        else
                        {
                            SQLCommand.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                        }
                        if (bIsDiscountFooter)
                        {
                            SQLCommand.Append("1 bFooterDiscount,");
                        }
                        else
                        {
                            SQLCommand.Append("0 bFooterDiscount,");
                        }
                        List<string> lstCESs = new List<string>();
                        if (!string.IsNullOrEmpty(sCessRateColName))
                        {
                            // Each cess term is scaled separately before the terms are added into
                            // Cess.
                            lstCESs.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCessRateColName.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            SQLCommand.Append("CAST(ISNULL(" + sCessRateColName + ",0) as decimal(20,2)) CessRate,");
                            sDataColsGrpBy += ",ISNULL(" + sCessRateColName + ",0),ISNULL(" + sCessRateColName.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            SQLCommand.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                        }
                        if (!string.IsNullOrEmpty(sCessNonAdvColName))
                        {
                            lstCESs.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCessNonAdvColName.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sDataColsGrpBy += ",ISNULL(" + sCessNonAdvColName.Replace("Input", "Val") + ",0)";
                        }
                        if (!string.IsNullOrEmpty(sStateCesRateColName))
                        {
                            lstCESs.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sStateCesRateColName.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            SQLCommand.Append("CAST(ISNULL(" + sStateCesRateColName + ",0) as decimal(20,2)) StateCesRate,");
                            sDataColsGrpBy += ",ISNULL(" + sStateCesRateColName + ",0),ISNULL(" + sStateCesRateColName.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            SQLCommand.Append("CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,");
                        }
                        if (!string.IsNullOrEmpty(sCessColName))
                        {
                            lstCESs.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCessColName.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sDataColsGrpBy += ",ISNULL(" + sCessColName.Replace("Input", "Val") + ",0)";
                        }
                        if (lstCESs.Count > 0)
                        {
                            string sTotCESs = "(" + String.Join(" + ", lstCESs) + ")";
                            SQLCommand.AppendFormat("{0} Cess", sTotCESs);
                        }
                        else
                        {
                            SQLCommand.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess");
                        }
                        sDataColsGrpBy += ",mCurrency.fExchangeRate";
                    }
                    // Grouping by product code, quantity, unit and the body serial number keeps
                    // every body line as its own row in the item-level branch.
                    sDataColsGrpBy += string.Format(",vmCore_Product.HSNSAC,tCore_Indta_{0}.fQuantity,vmCore_Product.iDefaultBaseUnitName,tCore_Data_{0}.iSerialNo", iYearId);
                    // These joins supply the screen-data tables that the mapped column names refer
                    // to: body data is joined per body row and footer data per voucher header.
                    sJoinQuery = string.Format(" LEFT JOIN tCore_IndtaBodyScreenData_{0} ON tCore_IndtaBodyScreenData_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                    sJoinQuery += string.Format(" LEFT JOIN tCore_IndtaFooterScreenData_{0} ON tCore_IndtaFooterScreenData_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                }
                else
                {
                    // This header-level branch serves vouchers outside the adjustment list. It has
                    // no product detail, and its rates are derived from the tax amounts in the
                    // voucher's own body table tbody. With body-field queries enabled, the
                    // inclusive flag comes from tbody.InclusiveTaxb and the base amount is
                    // mAmount2.
                    if (_InvoiceReturns.iEnableCrDrBodyFldsQuery > 0)
                    {
                        // HSN and the unit columns are the placeholder 'Y', and Quantity is zero,
                        // because this shape has no item line.
                        SQLCommand.Append("'Y' HSN,CAST(0 as decimal(20, 2)) Quantity,'Y' Units,'Y' FUnits,");
                        SQLCommand.Append("ISNULL(tbody.InclusiveTaxb,0) InclusiveTax,0 IsSPERet,0 IsSalRet,'' Product,'' ProductCode,'' ProdType,'' ProdCategory,");
                        // When the voucher has an Item body field, reverse charge comes from that
                        // item's category through bItem. That join is added later, and only
                        // outside the adjustment list.
                        if (_BLGen.CheckVoucherHdrBodyFlds(iCompId, _InvoiceReturns.iVoucherType, "Item", 0, ref sError))
                        {
                            bAddNewJoin = true;
                            SQLCommand.AppendFormat("CASE WHEN (bItem.ProductCategory = 4) THEN 1 ELSE 0 END as iRevChrg,");
                            // The item category is grouped because the iRevChrg expression reads
                            // it per row.
                            sDataColsGrpBy += ",bItem.ProductCategory";
                        }
                        else
                        {
                            SQLCommand.AppendFormat("0 iRevChrg,");
                        }
                        if (_InvoiceReturns.sBusinessType == "CN-Purchase" || _InvoiceReturns.sBusinessType == "DN-Purchase")
                        {
                            SQLCommand.AppendFormat("CASE WHEN (tbody.TypeofPurchase IS NULL) THEN '' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ");
                            SQLCommand.AppendFormat("CASE WHEN (ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 1 ELSE 0 END as iITCAvbl,");
                            sDataColsGrpBy += ",tbody.TypeofPurchase";
                            if (_InvoiceReturns.Filter != null && _InvoiceReturns.Filter.iTypeofPurchase > -1)
                            {
                                sWhereCond = sWhereCond + " and ISNULL(tbody.TypeofPurchase, 0) = " + _InvoiceReturns.Filter.iTypeofPurchase;
                            }
                        }
                        else
                        {
                            SQLCommand.AppendFormat("'' TypeofPurchase,0 iITCAvbl,");
                        }
                        // Round-off, other charges, discount and state cess rate are fixed zeros
                        // in this shape, with their footer flags set to 0.
                        SQLCommand.AppendFormat("CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                        SQLCommand.Append("0 bFooterRoundOff,");
                        SQLCommand.Append("0 OtherCharges,");
                        SQLCommand.Append("0 bFooterOthChg,");
                        SQLCommand.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                        SQLCommand.Append("0 bFooterDiscount,");
                        SQLCommand.Append("CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,");
                        string _AddGSTValorBasic = string.Empty;
                        string _PlaSupplyIGSTPST = string.Empty;
                        string _PlaSupplyIGSTPSTSt = string.Empty;                        
                        // This call fetches whether round-off, other charges and charges are
                        // footer values for this voucher type. It returns "YES" or "NO" strings,
                        // which are then embedded as literals in the SQL text.
                        _BLGen.GetBodyFieldsPostAccountsValue(_InvoiceReturns.iVoucherType, ref sFooterRoundOff, ref sFooterOtherCharges, ref sFooterCharges, ref sError);
                        // With footer charges the cess addend is prepared as text to append to an
                        // amount.
                        if (sFooterCharges == "YES")
                        {
                            _PlaSupplyIGSTPST = "+ CAST(ABS(tbody.csrt) as decimal(20,5))";
                        }
                        // _AddGSTValorBasic becomes "NO" only when neither round-off nor other
                        // charges is a footer value. The TaxableValue expression removes the taxes
                        // from an inclusive amount only in that case.
                        if ((sFooterRoundOff == "NO" && sFooterOtherCharges == "NO"))
                        {
                            _AddGSTValorBasic = sFooterRoundOff;
                        }
                        // For exclusive tax the rate is 100 times the tax, divided by the absolute
                        // amount: IGST 180 on 1000 gives 18. For inclusive tax the taxes are
                        // removed from the amount first, so 180 over (1180 minus 180), times 100,
                        // also gives 18. When other charges are footer values, the denominator
                        // starts from the amount plus all four taxes instead. The result keeps
                        // three decimals, and a zero amount yields 0 through NULLIF and ISNULL.
                        SQLCommand.AppendFormat("CASE WHEN (ISNULL(tbody.InclusiveTaxb, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sFooterOtherCharges + "' = 'NO' OR '" + sFooterOtherCharges + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) + CAST(ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as IGSTRate,", iYearId);
                        // The CGST and SGST rates subtract CGST, SGST and cess in the inclusive
                        // case, and they switch formula on the round-off setting. CGST 90 and SGST
                        // 90 in an inclusive 1180 give 90 over 1000, times 100, which is 9.
                        SQLCommand.AppendFormat("CASE WHEN (ISNULL(tbody.InclusiveTaxb, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sFooterRoundOff + "' = 'NO' OR '" + sFooterRoundOff + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) + CAST(ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CGSTRate,", iYearId);
                        SQLCommand.AppendFormat("CASE WHEN (ISNULL(tbody.InclusiveTaxb, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sFooterRoundOff + "' = 'NO' OR '" + sFooterRoundOff + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) + CAST(ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as SGSTRate,", iYearId);
                        // The cess rate subtracts all four taxes in the inclusive case and
                        // switches formula on the charges setting.
                        SQLCommand.AppendFormat("CASE WHEN (ISNULL(tbody.InclusiveTaxb, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sFooterCharges + "' = 'NO' OR '" + sFooterCharges + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) + CAST(ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CessRate,", iYearId);
                        // InvValue is the summed absolute amount. When _AddGSTValorBasic is "NO",
                        // an inclusive voucher's TaxableValue is that amount less the four taxes,
                        // so 1180 with 180 of tax gives 1000. Otherwise TaxableValue is the amount
                        // followed by the _PlaSupplyIGSTPSTSt text.
                        SQLCommand.AppendFormat("ISNULL(CAST(SUM(ABS(tCore_Data_{0}.mAmount2)) as decimal(20, 2)), 0) InvValue, CAST(ISNULL((CASE WHEN (ISNULL(tbody.InclusiveTaxb,0) = 1 AND '" + _AddGSTValorBasic + "' = 'NO') THEN (CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)), 0) as decimal(20,5)) - (CAST(ISNULL(tbody.crt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.srt, 0) as decimal(20,5))+ CAST(ISNULL(tbody.irt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.csrt, 0) as decimal(20,5)))) ELSE (CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)), 0) as decimal(20,5)) " + _PlaSupplyIGSTPSTSt + ") END),0) as decimal(20,2)) TaxableValue,", iYearId);

                        // Cess sums csrt across the group, while CGST, SGST and IGST read the
                        // grouped per-row values as stored.
                        SQLCommand.AppendFormat("CAST(ISNULL(tbody.crt, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(tbody.srt, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(tbody.irt, 0) as decimal(20, 2)) as IGST,CAST(SUM(ISNULL(tbody.csrt,0)) as decimal(20,2)) Cess ");
                        // The inclusive flag is grouped because the rate and value expressions
                        // read it outside any aggregate.
                        sDataColsGrpBy += ",tbody.InclusiveTaxb";
                    }
                    else
                    {
                        #region May 2020
                        // In transaction-currency mode, rates and values are computed against the
                        // foreign amount mCurrency.mFxAmount2, and the tbody taxes are used
                        // unscaled.
                        if (_Prefrences.bReportTransCurrency)
                        {
                            SQLCommand.Append("'Y' HSN,CAST(0 as decimal(20, 2)) Quantity,'Y' Units,'Y' FUnits,");
                            // In the two branches without body-field queries, the inclusive flag
                            // comes from the header field theader.InclusiveTax rather than the
                            // body.
                            SQLCommand.Append("ISNULL(theader.InclusiveTax,0) InclusiveTax,0 IsSPERet,0 IsSalRet,'' Product,'' ProductCode,'' ProdType,'' ProdCategory,");
                            if (_BLGen.CheckVoucherHdrBodyFlds(iCompId, _InvoiceReturns.iVoucherType, "Item", 0, ref sError))
                            {
                                bAddNewJoin = true;
                                SQLCommand.AppendFormat("CASE WHEN (bItem.ProductCategory = 4) THEN 1 ELSE 0 END as iRevChrg,");
                                sDataColsGrpBy += ",bItem.ProductCategory";
                            }
                            else
                            {
                                SQLCommand.AppendFormat("0 iRevChrg,");
                            }
                            if (_InvoiceReturns.sBusinessType == "CN-Purchase" || _InvoiceReturns.sBusinessType == "DN-Purchase")
                            {
                                SQLCommand.AppendFormat("CASE WHEN (tbody.TypeofPurchase IS NULL) THEN '' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ");
                                SQLCommand.AppendFormat("CASE WHEN (ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 1 ELSE 0 END as iITCAvbl,");
                                sDataColsGrpBy += ",tbody.TypeofPurchase";
                                if (_InvoiceReturns.Filter != null && _InvoiceReturns.Filter.iTypeofPurchase > -1)
                                {
                                    sWhereCond = sWhereCond + " and ISNULL(tbody.TypeofPurchase, 0) = " + _InvoiceReturns.Filter.iTypeofPurchase;
                                }
                            }
                            else
                            {
                                SQLCommand.AppendFormat("'' TypeofPurchase,0 iITCAvbl,");
                            }
                            SQLCommand.AppendFormat("CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                            SQLCommand.Append("0 bFooterRoundOff,");
                            SQLCommand.Append("0 OtherCharges,");
                            SQLCommand.Append("0 bFooterOthChg,");
                            SQLCommand.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                            SQLCommand.Append("0 bFooterDiscount,");
                            SQLCommand.Append("CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,");
                            string _AddGSTValorBasic = string.Empty;
                            string _PlaSupplyIGSTPST = string.Empty;
                            string _PlaSupplyIGSTPSTSt = string.Empty;
                            // The footer settings are fetched again for this branch, and they
                            // drive the same rate formulas as above.
                            _BLGen.GetBodyFieldsPostAccountsValue(_InvoiceReturns.iVoucherType, ref sFooterRoundOff, ref sFooterOtherCharges, ref sFooterCharges, ref sError);
                            if (sFooterCharges == "YES")
                            {
                                _PlaSupplyIGSTPST = "+ CAST(ABS(tbody.csrt) as decimal(20,5))";
                            }
                            if ((sFooterRoundOff == "NO" && sFooterOtherCharges == "NO"))
                            {
                                _AddGSTValorBasic = sFooterRoundOff;
                            }
                            // When the voucher has a GSTRate body field and IGST is positive, a
                            // positive GSTRate is used as IGSTRate directly. With no IGST, the
                            // CGST and SGST rates are each half of it, so GSTRate 18 gives 9 and
                            // 9. A zero GSTRate falls back to the derived formulas, and the side
                            // not in use reads 0.
                            if (_BLGen.CheckVoucherHdrBodyFlds(iCompId, _InvoiceReturns.iVoucherType, "GSTRate", 0, ref sError))
                            {
                                SQLCommand.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) > 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sFooterOtherCharges + "' = 'NO' OR '" + sFooterOtherCharges + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) + CAST(ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as IGSTRate,", iYearId);
                                SQLCommand.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sFooterRoundOff + "' = 'NO' OR '" + sFooterRoundOff + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) + CAST(ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as CGSTRate,", iYearId);
                                SQLCommand.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sFooterRoundOff + "' = 'NO' OR '" + sFooterRoundOff + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) + CAST(ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as SGSTRate,", iYearId);
                                // GSTRate is grouped because the rate expressions read it per row.
                                sDataColsGrpBy += ",tbody.GSTRate";
                            }
                            else
                            {
                                SQLCommand.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sFooterOtherCharges + "' = 'NO' OR '" + sFooterOtherCharges + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) + CAST(ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as IGSTRate,", iYearId);
                                SQLCommand.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sFooterRoundOff + "' = 'NO' OR '" + sFooterRoundOff + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) + CAST(ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CGSTRate,", iYearId);
                                SQLCommand.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sFooterRoundOff + "' = 'NO' OR '" + sFooterRoundOff + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) + CAST(ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as SGSTRate,", iYearId);
                            }
                            SQLCommand.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sFooterCharges + "' = 'NO' OR '" + sFooterCharges + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) + CAST(ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CessRate,", iYearId);
                            // InvValue and TaxableValue follow the same rules as the body-field
                            // branch, but they are built on the foreign amount mFxAmount2.
                            SQLCommand.AppendFormat("ISNULL(CAST(SUM(ABS(mCurrency.mFxAmount2)) as decimal(20, 2)), 0) InvValue, CAST(ISNULL((CASE WHEN (ISNULL(theader.InclusiveTax,0) = 1 AND '" + _AddGSTValorBasic + "' = 'NO') THEN (CAST(ISNULL(SUM(ABS(mCurrency.mFxAmount2)), 0) as decimal(20,5)) - (CAST(ISNULL(tbody.crt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.srt, 0) as decimal(20,5))+ CAST(ISNULL(tbody.irt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.csrt, 0) as decimal(20,5)))) ELSE (CAST(ISNULL(SUM(ABS(mCurrency.mFxAmount2)), 0) as decimal(20,5)) " + _PlaSupplyIGSTPSTSt + ") END),0) as decimal(20,2)) TaxableValue,", iYearId);

                            SQLCommand.AppendFormat("CAST(ISNULL(tbody.crt, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(tbody.srt, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(tbody.irt, 0) as decimal(20, 2)) as IGST,CAST(SUM(ISNULL(tbody.csrt,0)) as decimal(20,2)) Cess ");
                            // The exchange rate and the foreign amount are both grouped, which
                            // keeps rows with different values apart.
                            sDataColsGrpBy += ",mCurrency.fExchangeRate,mCurrency.mFxAmount2";

                            sDataColsGrpBy += ",theader.InclusiveTax";
                        }
                        else
                        {
                            // The base-currency branch uses mAmount2 as the base, and it
                            // multiplies every tbody tax by the exchange rate before use, so crt
                            // 45 at rate 2 counts as 90.
                            SQLCommand.Append("'Y' HSN,CAST(0 as decimal(20, 2)) Quantity,'Y' Units,'Y' FUnits,");
                            SQLCommand.Append("ISNULL(theader.InclusiveTax,0) InclusiveTax,0 IsSPERet,0 IsSalRet,'' Product,'' ProductCode,'' ProdType,'' ProdCategory,");
                            if (_BLGen.CheckVoucherHdrBodyFlds(iCompId, _InvoiceReturns.iVoucherType, "Item", 0, ref sError))
                            {
                                bAddNewJoin = true;
                                SQLCommand.AppendFormat("CASE WHEN (bItem.ProductCategory = 4) THEN 1 ELSE 0 END as iRevChrg,");
                                sDataColsGrpBy += ",bItem.ProductCategory";
                            }
                            else
                            {
                                SQLCommand.AppendFormat("0 iRevChrg,");
                            }
                            if (_InvoiceReturns.sBusinessType == "CN-Purchase" || _InvoiceReturns.sBusinessType == "DN-Purchase")
                            {
                                SQLCommand.AppendFormat("CASE WHEN (tbody.TypeofPurchase IS NULL) THEN '' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ");
                                SQLCommand.AppendFormat("CASE WHEN (ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 1 ELSE 0 END as iITCAvbl,");
                                sDataColsGrpBy += ",tbody.TypeofPurchase";
                                if (_InvoiceReturns.Filter != null && _InvoiceReturns.Filter.iTypeofPurchase > -1)
                                {
                                    sWhereCond = sWhereCond + " and ISNULL(tbody.TypeofPurchase, 0) = " + _InvoiceReturns.Filter.iTypeofPurchase;
                                }
                            }
                            else
                            {
                                SQLCommand.AppendFormat("'' TypeofPurchase,0 iITCAvbl,");
                            }
                            SQLCommand.AppendFormat("CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                            SQLCommand.Append("0 bFooterRoundOff,");
                            SQLCommand.Append("0 OtherCharges,");
                            SQLCommand.Append("0 bFooterOthChg,");
                            SQLCommand.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                            SQLCommand.Append("0 bFooterDiscount,");
                            SQLCommand.Append("CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,");
                            string _AddGSTValorBasic = string.Empty;
                            string _PlaSupplyIGSTPST = string.Empty;
                            string _PlaSupplyIGSTPSTSt = string.Empty;
                            _BLGen.GetBodyFieldsPostAccountsValue(_InvoiceReturns.iVoucherType, ref sFooterRoundOff, ref sFooterOtherCharges, ref sFooterCharges, ref sError);
                            if (sFooterCharges == "YES")
                            {
                                // The cess addend is scaled by the exchange rate in this mode.
                                _PlaSupplyIGSTPST = "+ CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))";
                            }
                            if ((sFooterRoundOff == "NO" && sFooterOtherCharges == "NO"))
                            {
                                _AddGSTValorBasic = sFooterRoundOff;
                            }
                            if (_BLGen.CheckVoucherHdrBodyFlds(iCompId, _InvoiceReturns.iVoucherType, "GSTRate", 0, ref sError))
                            {
                                // This is the same GSTRate rule as above: a stored GSTRate is used
                                // as it stands or halved and is not scaled, while the derived
                                // formulas use scaled taxes against mAmount2.
                                SQLCommand.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) > 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sFooterOtherCharges + "' = 'NO' OR '" + sFooterOtherCharges + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as IGSTRate,", iYearId);
                                SQLCommand.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sFooterRoundOff + "' = 'NO' OR '" + sFooterRoundOff + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as CGSTRate,", iYearId);
                                SQLCommand.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sFooterRoundOff + "' = 'NO' OR '" + sFooterRoundOff + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as SGSTRate,", iYearId);
                                sDataColsGrpBy += ",tbody.GSTRate";
                            }
                            else
                            {
                                SQLCommand.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sFooterOtherCharges + "' = 'NO' OR '" + sFooterOtherCharges + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as IGSTRate,", iYearId);
                                SQLCommand.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sFooterRoundOff + "' = 'NO' OR '" + sFooterRoundOff + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CGSTRate,", iYearId);
                                SQLCommand.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sFooterRoundOff + "' = 'NO' OR '" + sFooterRoundOff + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as SGSTRate,", iYearId);
                            }
                            SQLCommand.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sFooterCharges + "' = 'NO' OR '" + sFooterCharges + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CessRate,", iYearId);
                            // For an inclusive voucher, the scaled taxes are subtracted from the
                            // summed base amount. For example, 1180 less 2 times 90 gives 1000.
                            SQLCommand.AppendFormat("ISNULL(CAST(SUM(ABS(tCore_Data_{0}.mAmount2)) as decimal(20, 2)), 0) InvValue, CAST(ISNULL((CASE WHEN (ISNULL(theader.InclusiveTax,0) = 1 AND '" + _AddGSTValorBasic + "' = 'NO') THEN (CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)), 0) as decimal(20,5)) - (CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.crt, 0) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.srt, 0) as decimal(20,5))+ CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.irt, 0) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.csrt, 0) as decimal(20,5)))) ELSE (CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)), 0) as decimal(20,5)) " + _PlaSupplyIGSTPSTSt + ") END),0) as decimal(20,2)) TaxableValue,", iYearId);

                            // Each tax amount is multiplied by the exchange rate, and Cess scales
                            // the summed csrt.
                            SQLCommand.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.crt, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.srt, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.irt, 0) as decimal(20, 2)) as IGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * SUM(ISNULL(tbody.csrt,0)) as decimal(20,2)) Cess ");
                            sDataColsGrpBy += ",mCurrency.fExchangeRate";
                            sDataColsGrpBy += ",theader.InclusiveTax";
                        }
                        #endregion May 2020
                    }
                    // Grouping by the four raw tax columns keeps body lines with different taxes
                    // apart, since the CGST, SGST and IGST columns read them unaggregated.
                    sDataColsGrpBy += ",ISNULL(tbody.irt, 0),ISNULL(tbody.crt, 0),ISNULL(tbody.srt, 0),ISNULL(tbody.csrt, 0)";
                }
                // The caller's extra columns are placed directly after the last column with no
                // separator before them, so a non-blank sDataColumns must begin with a comma. Its
                // trailing comma, or the lone comma when it is blank, separates what follows.
                if (!string.IsNullOrEmpty(_InvoiceReturns.sDataColumns.Trim()))
                    SQLCommand.Append(_InvoiceReturns.sDataColumns.Substring(0) + ",");
                else
                    SQLCommand.Append(",");
                // BusinessType is 'B2B' for accounts with BusinessTypes 0 or TypeofTaxpayers 8 or
                // 14, 'B2C' for 1, 'EXP' for 2 and 'IMP' otherwise. URType is 'B2B' for 0, 'IMP'
                // for 3 and empty otherwise. Since the WHERE keeps only types 0 and 3, rows here
                // read 'B2B' or 'IMP'.
                SQLCommand.AppendFormat(" CASE WHEN ((ISNULL(bookac.BusinessTypes, 0) = 0) OR (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14)) THEN 'B2B' WHEN(ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(bookac.BusinessTypes, 0) = 2) THEN 'EXP' ELSE 'IMP' END as BusinessType,CASE WHEN(ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN(ISNULL(bookac.BusinessTypes, 0) = 3) THEN 'IMP' ELSE '' END as URType ");
                SQLCommand.AppendFormat(" ");
                SQLCommand.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                // The inner join keeps only headers that have body rows, and it produces one
                // candidate row per body row before grouping.
                SQLCommand.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                SQLCommand.AppendFormat(" LEFT JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);
                // The per-voucher tables are named by voucher type, then year: type 3841 in year 5
                // reads tCore_HeaderData3841_5 and tCore_Data3841_5. theader and tbody are those
                // tables.
                SQLCommand.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", _InvoiceReturns.iVoucherType, iYearId);
                SQLCommand.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", _InvoiceReturns.iVoucherType, iYearId);
                // The screen-data joins are appended only when the item-level branch set them.
                if (!string.IsNullOrEmpty(sJoinQuery))
                    SQLCommand.AppendFormat(sJoinQuery ?? "");
                // In sub-ledger mode the party comes from the sub-ledger master, through the
                // iTag50 column of the body's tag row; the format fills {1} with 50. Otherwise it
                // comes from the account in the body's iBookNo.
                if (_InvoiceReturns.bSubLedger)
                {
                    SQLCommand.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", iYearId);
                    SQLCommand.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", iYearId, 50);
                }
                else
                {
                    SQLCommand.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iBookNo", iYearId);
                }
                // vAcct is the body's iCode account, which gives SalesPurAccount.
                SQLCommand.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iCode", iYearId);
                // The state join follows the same test as the place-of-supply columns, and it
                // reads GSTINState or PlaceofSupply accordingly.
                if (_InvoiceReturns.iEnableCrDrBodyFldsQuery <= 0 || lstIDName_CDNAdj.Where(x => x.ID == _InvoiceReturns.iVoucherType).Count() > 0)
                {
                    if (_InvoiceReturns.bValidateGSTIN)
                        SQLCommand.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.GSTINState");
                    else
                        SQLCommand.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.PlaceofSupply");
                }
                // The bItem join is added only outside the adjustment list. Its condition goes
                // into sWhereCond, so rows pass only when the item's iTreeId is zero or the item
                // is missing.
                if (bAddNewJoin && lstIDName_CDNAdj.Where(x => x.ID == _InvoiceReturns.iVoucherType).Count() == 0)
                {
                    SQLCommand.AppendFormat(" LEFT JOIN vmCore_Product bItem ON bItem.iMasterId = tbody.Item");
                    sWhereCond = sWhereCond + " AND ISNULL(bItem.iTreeId, 0) = 0 ";
                }
                // These joins are always present because the final GROUP BY names vmCore_Product
                // columns and the WHERE reads their iTreeId, even in the header-level shape.
                SQLCommand.AppendFormat(" LEFT JOIN tCore_Indta_{0} ON tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                SQLCommand.AppendFormat(" LEFT JOIN vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{0}.iProduct", iYearId);
                // mCurrency supplies the exchange rate and the foreign amount per body row. As a
                // left join, a missing row gives null, which the expressions read as rate 1.
                SQLCommand.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                // sStartEndDate is inserted as raw SQL at the head of the WHERE. Only parties with
                // BusinessTypes 0 or 3 are kept, and null counts as 0.
                SQLCommand.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2}  and (ISNULL(bookac.BusinessTypes, 0) = 0 OR ISNULL(bookac.BusinessTypes, 0) = 3) ", _InvoiceReturns.sStartEndDate, iYearId, _InvoiceReturns.iVoucherType);
                // Only rows with iAuthStatus 1, bVersion 0 and bSuspended 0 are kept.
                SQLCommand.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0 ", iYearId);
                // sFilterQuery is appended verbatim after a space, so it must carry its own AND.
                if (!string.IsNullOrWhiteSpace(_InvoiceReturns.sFilterQuery))
                {
                    SQLCommand.AppendFormat(" " + _InvoiceReturns.sFilterQuery);
                }
                // Only body rows with iType 0 are read.
                SQLCommand.AppendFormat(" AND (tCore_Data_{0}.iType = 0)", iYearId);
                // A null iTreeId from an unmatched left join counts as 0, so a missing product or
                // account does not drop the row.
                SQLCommand.AppendFormat(" AND ISNULL(vmCore_Product.iTreeId, 0) = 0");
                SQLCommand.AppendFormat(" AND ISNULL(bookac.iTreeId, 0) = 0");
                SQLCommand.AppendFormat(" AND ISNULL(vAcct.iTreeId, 0) = 0");
                // The multi-entity filter applies only when both the preference tag and the entity
                // master id are positive. Without group ids it matches that single id on iFaTag.
                if (_Prefrences.iTag > 0 && _InvoiceReturns.iMultiEntityMasterId > 0)
                {
                    if (string.IsNullOrWhiteSpace(_InvoiceReturns.sMultiEntityGroupMasterIds))
                        SQLCommand.AppendFormat(" AND tCore_Data_{0}.iFaTag = {1} ", iYearId, _InvoiceReturns.iMultiEntityMasterId.ToString());
                    else
                    {
                        // Group ids are split on commas with empty parts dropped, then trimmed and
                        // parsed, so " 4, 7," becomes "4,7". A non-numeric part makes int.Parse
                        // throw, and the catch block logs that and returns it in strError.
                        string sGroupMasterIds = string.Join(",", _InvoiceReturns.sMultiEntityGroupMasterIds.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => int.Parse(x.Trim())));
                        // Any comma in the original text selects IN, so "4," becomes IN (4); a
                        // single id uses equality.
                        if (_InvoiceReturns.sMultiEntityGroupMasterIds.Contains(","))
                            SQLCommand.AppendFormat(" AND tCore_Data_{0}.iFaTag IN ({1}) ", iYearId, sGroupMasterIds);
                        else
                            SQLCommand.AppendFormat(" AND tCore_Data_{0}.iFaTag = {1} ", iYearId, sGroupMasterIds);
                    }
                }
                // The accumulated conditions follow the fixed ones, each starting with its own
                // AND.
                SQLCommand.AppendFormat(sWhereCond ?? "");
                // GROUP BY starts with header fields and the body amount mAmount2. Grouping by the
                // amount itself means body lines with different amounts stay separate rows.
                SQLCommand.AppendFormat(" GROUP BY tCore_Header_{0}.iGSTFlag,tCore_Data_{0}.mAmount2, cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate ", iYearId);
                // The caller's group-by text is added with a comma ensured before it; this
                // includes FiledDate when it was added above.
                if (!string.IsNullOrEmpty(_InvoiceReturns.sDataColumnsGroupBy))
                    SQLCommand.Append(_InvoiceReturns.sDataColumnsGroupBy.Trim().StartsWith(",") ? _InvoiceReturns.sDataColumnsGroupBy : "," + _InvoiceReturns.sDataColumnsGroupBy);
                // sDataColsGrpBy is never empty at this point, because both the item-level and the
                // header-level branches append to it, so the check only guards its leading comma.
                SQLCommand.Append(sDataColsGrpBy.Trim().StartsWith(",") ? sDataColsGrpBy : "," + sDataColsGrpBy);
                // The party name and GSTIN are grouped from the same source they were selected
                // from: header fields with validation, or the account master without it.
                if (_InvoiceReturns.bValidateGSTIN)
                {
                    SQLCommand.AppendFormat(",theader.VendorName,theader.GSTIN");
                }
                else
                {
                    SQLCommand.AppendFormat(",bookac.sName,bookac.GSTIN");
                }
                // These account and product fields appear unaggregated in the select list and are
                // grouped in every shape.
                SQLCommand.AppendFormat(",bookac.sCode,bookac.sEMail,vAcct.sName,bookac.iAccountType,bookac.TypeofTaxpayers,vmCore_Product.sName,vmCore_Product.sCode,vmCore_Product.iProductType,vmCore_Product.ProductCategory,");
                SQLCommand.AppendFormat("bookac.BusinessTypes");
                // The adjusted-invoice and state columns are grouped under the same test that
                // selected them.
                if (_InvoiceReturns.iEnableCrDrBodyFldsQuery <= 0 || lstIDName_CDNAdj.Where(x => x.ID == _InvoiceReturns.iVoucherType).Count() > 0)
                {
                    if (_InvoiceReturns.bValidateGSTIN)
                        SQLCommand.AppendFormat(",vState.TIN,theader.inum,theader.idt,theader.val,theader.GSTINState,theader.ReasonForIssuingNote");
                    else
                        SQLCommand.AppendFormat(",vState.TIN,theader.inum,theader.idt,theader.val,theader.PlaceofSupply,theader.ReasonForIssuingNote");
                }
                // This closes the inner query as the derived table a.
                SQLCommand.AppendFormat(" )a ");
                #endregion From Query
                // The referenced voucher is looked up by abbreviation. As a left join, an
                // unmatched abbreviation leaves null columns, and an abbreviation shared by
                // several voucher types repeats the row once per match.
                SQLCommand.AppendFormat(" LEFT JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.sAbbr = a.AdjInvVt", iYearId);
                // Rows are ordered by the place-of-supply text, and empty texts sort first.
                SQLCommand.Append(" ORDER BY PlaceofSupply");
                string sQuery = SQLCommand.ToString();
                #region CDNR
                // The finished text runs against the company's database, and sError receives any
                // error from the run.
                DataSet dsInvoices = _BLReg.GetData(sQuery, ref sError, iCompId);
                // A null dataset, or one with no tables, is logged and reported through strError.
                // A dataset whose table has no rows leaves the list empty and strError unchanged.
                if (dsInvoices != null && dsInvoices.Tables.Count > 0)
                {
                    DataTable dtInvoices = dsInvoices.Tables[0];
                    if (dtInvoices != null && dtInvoices.Rows.Count > 0)
                    {
                        // The rows are mapped into CDNRCDNURInvoices objects by ConvertToList.
                        lstInvoices = _BLGen.ConvertToList<CDNRCDNURInvoices>(dtInvoices);
                    }
                }
                else
                {
                    // The log line carries the current time, the class and method name, and the
                    // query error text.
                    FConvert.LogFile("DradeVelReturnsDB.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR2CDNRInvoices - Query Error : " + sError);
                    strError = sError;
                }
                #endregion CDNR
            }
            catch (Exception ex)
            {
                // Any exception while building or running the query is logged and copied to
                // strError. The list is returned as it stood, which is empty unless conversion had
                // already finished.
                FConvert.LogFile("DradeVelReturnsDB.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR2CDNRInvoices : " + ex.Message);
                strError = ex.Message;
            }
            // On success strError is left untouched, so a caller cannot use its value alone to
            // tell success from an empty result.
            return lstInvoices;
        }
    }
}
