/*
 * Builds and runs one SQL Server query that lists the outward (sales) lines of a single voucher
 * type for GSTR-3B, one row per grouped line, and returns them as TelbeDex.B2BB2CEXPInvoices
 * objects. The caller's GSTFieldsMapping entries are first resolved into year-qualified column
 * names, and those names then decide which SELECT expressions and GROUP BY columns are emitted.
 * Separate branches handle EXP versus other business types, and transaction-currency versus
 * exchange-rate-converted amounts. The SELECT list, FROM/WHERE text and GROUP BY list are appended
 * in one fixed order to a single StringBuilder. Any expression that reads a column outside an
 * aggregate must also add that column to sTaxGroupByColumns. The finished query is wrapped to add
 * a serial number and run through _BLReg.GetBulkData, and failures are logged and reported through
 * strError rather than thrown.
 */
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DradeVel.BL
{
    public partial class BLReturnsOnlineDB
    {
        #region "GSTR-3B Transactions - Sales"

        /// <summary>
        /// Method for GSTR-3B Transactions
        /// </summary>
        public List<TelbeDex.B2BB2CEXPInvoices> GetR3BSalesInvoices(Int32 iCompId, GSTPreferences _Prefrences, GSTInvoiceReturns _InvoiceReturns, ref String strError)
        {
            // Created up front so the method never returns null. It stays empty when the mapping
            // is absent, when the query yields no rows, when the data fetch fails or when an
            // exception is caught. It is replaced only by the converted result near the end.
            List<TelbeDex.B2BB2CEXPInvoices> _returns = new List<TelbeDex.B2BB2CEXPInvoices>();
            try
            {
                // The year id is appended to every year-partitioned table name and to each mapped
                // table prefix. With a year id of 5 the query reads tCore_Header_5, tCore_Data_5
                // and so on. A mapping entry with sTableName 'T' and sColumn 'C' becomes 'T5.C',
                // because no separator is inserted between the prefix and the year.
                Int32 iYearId = FConvert.GetYearId(iCompId);
                // The mapping below fills sTaxColumnInput from irt, sTaxColumnSGSTInput from crt,
                // sTaxColumnIGSTInput from srt, sTaxColumnCessInput from csrt and
                // sTaxColumnValPerFormula from txval. The output columns follow the parameters,
                // not these variable names: irt feeds IGST, crt feeds CGST and srt feeds SGST. An
                // empty string means "not mapped", and every later branch tests for that with
                // IsNullOrEmpty.
                String sTaxColumnInput = string.Empty, sTaxColumnSGSTInput = string.Empty, sTaxColumnIGSTInput = string.Empty;
                String sTaxColumnInputPer = string.Empty, sTaxColumnSGSTInputPer = string.Empty, sTaxColumnIGSTInputPer = string.Empty;
                String sTaxColumnVal = string.Empty, sTaxColumnSGSTVal = string.Empty, sTaxColumnIGSTVal = string.Empty;
                String sTaxColumnValPerFormula = string.Empty, sTaxColumnCessInput = string.Empty, sTaxGroupByColumns = string.Empty;
                // These six flags and the ...TableName strings for round-off, other charges,
                // discount and the three cess parameters are set from the mapping below. Of the
                // strings, the cess, state cess and state cess amount ones later add terms to the
                // Cess total.
                Boolean bRoundoffPerRoundof = false, bOtherChargesRoundof = false, bDiscountRoundof = false, bCessRoundof = false, bStateCessRoundof = false, bStateCessAmountRoundof = false;
                String sRoundoffColumnName = string.Empty, sRoundoffColumnTableName = string.Empty, sOtherChargesColumnTableName = string.Empty, sDiscountColumnTableName = string.Empty, sCessTableName = string.Empty, sStateCessTableName = string.Empty, sStateCessAmountTableName = string.Empty;

                #region Get Tax Column

                // The mapping list comes from the caller. A null or empty list skips all column
                // resolution and leaves every tax column string empty. The query below is still
                // built and run, but its tax, taxable and invoice value columns come out as
                // literal zeros.
                List<GSTFieldsMapping> _VoucherMapping = _InvoiceReturns.VoucherMapping;
                if (_VoucherMapping != null && _VoucherMapping.Count > 0)
                {
                    // Trimming is written back into the caller's GSTFieldsMapping objects, so the
                    // trimmed names persist after the call. The equality tests below are exact and
                    // case-sensitive: ' crt' matches only because of this step, while 'CRT' never
                    // matches.
                    _VoucherMapping.ForEach(x => x.sParameterName = x.sParameterName.Trim());
                    // These lists only tell whether a parameter is present. The branches below
                    // query _VoucherMapping again and read element [0], so when a parameter name
                    // occurs more than once, only its first entry in list order is used.
                    List<GSTFieldsMapping> sTaxColumnMap = _VoucherMapping.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt").ToList();
                    List<GSTFieldsMapping> sTaxColumnSGSTMap = _VoucherMapping.Where(x => x.sParameterName == "irt").ToList();
                    // The list names here do not describe the output. sTaxColumnSGSTMap collects
                    // irt, which fills sTaxColumnInput and the IGST column. sTaxColumnIGSTMap
                    // collects csrt, which fills sTaxColumnCessInput and the CessRate column.
                    List<GSTFieldsMapping> sTaxColumnIGSTMap = _VoucherMapping.Where(x => x.sParameterName == "csrt").ToList();
                    // txval is the optional taxable-value column. When it resolves, TaxableValue
                    // is read from it instead of being derived from rate and tax amount, and
                    // InvValue adds it to the tax amounts.
                    List<GSTFieldsMapping> TaxableValue = _VoucherMapping.Where(x => x.sParameterName == "txval").ToList();
                    List<GSTFieldsMapping> sRoundoffColumnMap = _VoucherMapping.Where(x => x.sParameterName == "roundoff").ToList();
                    List<GSTFieldsMapping> sOtherChargesColumnMap = _VoucherMapping.Where(x => x.sParameterName == "OtherCharges").ToList();
                    List<GSTFieldsMapping> sDiscountColumnMap = _VoucherMapping.Where(x => x.sParameterName == "Discount").ToList();
                    // The three cess-related parameters found here each add a term to the Cess
                    // sum, but only when their entry passes the iHBSFM test further down.
                    List<GSTFieldsMapping> sCessMap = _VoucherMapping.Where(x => x.sParameterName == "CesNonAdVal").ToList();
                    List<GSTFieldsMapping> sStateCessMap = _VoucherMapping.Where(x => x.sParameterName == "StateCes").ToList();
                    List<GSTFieldsMapping> sStateCessAmountMap = _VoucherMapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList();


                    // crt and srt are resolved independently, so either can be set without the
                    // other. The output branches use them only as a pair. With just one of them
                    // and no irt, the query falls to the branch where every tax column is zero.
                    if (sTaxColumnMap.Count > 0)
                    {
                        // An entry whose sColumn is null or empty leaves the target string empty.
                        // Later code treats that exactly like an unmapped parameter.
                        if (_VoucherMapping.Any(x => x.sParameterName == "crt") && !string.IsNullOrEmpty(_VoucherMapping.Where(x => x.sParameterName == "crt").ToList()[0].sColumn))
                        {
                            // crt lands in sTaxColumnSGSTInput. Every output branch emits that
                            // string as the CGST rate and, with 'Input' replaced by 'Val', as
                            // CGSTAmount.
                            sTaxColumnSGSTInput = _VoucherMapping.Where(x => x.sParameterName == "crt").ToList()[0].sTableName + iYearId.ToString() + "." + _VoucherMapping.Where(x => x.sParameterName == "crt").ToList()[0].sColumn;
                        }
                        if (_VoucherMapping.Any(x => x.sParameterName == "srt") && !string.IsNullOrEmpty(_VoucherMapping.Where(x => x.sParameterName == "srt").ToList()[0].sColumn))
                        {
                            // srt lands in sTaxColumnIGSTInput, which the output branches emit as
                            // the SGST rate and, through its 'Val' name, as SGSTAmount.
                            sTaxColumnIGSTInput = _VoucherMapping.Where(x => x.sParameterName == "srt").ToList()[0].sTableName + iYearId.ToString() + "." + _VoucherMapping.Where(x => x.sParameterName == "srt").ToList()[0].sColumn;
                        }
                    }
                    if (sTaxColumnSGSTMap.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(_VoucherMapping.Where(x => x.sParameterName == "irt").ToList()[0].sColumn))
                        {
                            // irt lands in sTaxColumnInput, the IGST rate. When it is positive on
                            // a row, Rate and the derived taxable value use it alone and ignore
                            // the CGST/SGST pair.
                            sTaxColumnInput = _VoucherMapping.Where(x => x.sParameterName == "irt").ToList()[0].sTableName + iYearId.ToString() + "." + _VoucherMapping.Where(x => x.sParameterName == "irt").ToList()[0].sColumn;
                        }
                    }
                    if (sTaxColumnIGSTMap.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(_VoucherMapping.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn))
                        {
                            // csrt sets the CessRate column directly. Its 'Val' counterpart is the
                            // first term of the Cess sum built later.
                            sTaxColumnCessInput = _VoucherMapping.Where(x => x.sParameterName == "csrt").ToList()[0].sTableName + iYearId.ToString() + "." + _VoucherMapping.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn;
                        }
                    }
                    if (TaxableValue.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(_VoucherMapping.Where(x => x.sParameterName == "txval").ToList()[0].sColumn))
                        {
                            // Stored with its 'Input' spelling. Every use below applies
                            // Replace("Input", "Val") to every occurrence in the qualified name,
                            // table part included. A column named XInput is therefore read as
                            // XVal, and a name without 'Input' is read unchanged.
                            sTaxColumnValPerFormula = _VoucherMapping.Where(x => x.sParameterName == "txval").ToList()[0].sTableName + iYearId.ToString() + "." + _VoucherMapping.Where(x => x.sParameterName == "txval").ToList()[0].sColumn;
                        }
                    }
                    if (sRoundoffColumnMap.Count > 0)
                    {
                        // For round-off and the five parameters after it, a column is resolved
                        // only when the entry's iHBSFM is 3 or 4. Any other value, including 0,
                        // leaves the string empty and the flag false even when sColumn is filled.
                        if (_VoucherMapping.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 3 || _VoucherMapping.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(_VoucherMapping.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn))
                            {
                                sRoundoffColumnTableName = _VoucherMapping.Where(x => x.sParameterName == "roundoff").ToList()[0].sTableName + iYearId.ToString() + "." + _VoucherMapping.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn;
                            }
                            // A value of 4 also sets the matching ...Roundof flag. A value of 3
                            // resolves the column but leaves the flag false.
                            if (_VoucherMapping.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 4)
                            {
                                bRoundoffPerRoundof = true;
                            }
                        }
                    }
                    // Other charges follow the same 3-or-4 rule as round-off, setting
                    // sOtherChargesColumnTableName and bOtherChargesRoundof.
                    if (sOtherChargesColumnMap.Count > 0)
                    {
                        if (_VoucherMapping.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 3 || _VoucherMapping.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(_VoucherMapping.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sColumn))
                            {
                                sOtherChargesColumnTableName = _VoucherMapping.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sTableName + iYearId.ToString() + "." + _VoucherMapping.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sColumn;
                            }
                            if (_VoucherMapping.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 4)
                            {
                                bOtherChargesRoundof = true;
                            }
                        }
                    }
                    // Discount follows the same rule, setting sDiscountColumnTableName and
                    // bDiscountRoundof.
                    if (sDiscountColumnMap.Count > 0)
                    {
                        if (_VoucherMapping.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 3 || _VoucherMapping.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(_VoucherMapping.Where(x => x.sParameterName == "Discount").ToList()[0].sColumn))
                            {
                                sDiscountColumnTableName = _VoucherMapping.Where(x => x.sParameterName == "Discount").ToList()[0].sTableName + iYearId.ToString() + "." + _VoucherMapping.Where(x => x.sParameterName == "Discount").ToList()[0].sColumn;
                            }
                            if (_VoucherMapping.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 4)
                            {
                                bDiscountRoundof = true;
                            }
                        }
                    }
                    // CesNonAdVal resolves into sCessTableName. Its 'Val' column becomes a Cess
                    // term, and only that Val column is added to the GROUP BY.
                    if (sCessMap.Count > 0)
                    {
                        if (_VoucherMapping.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 3 || _VoucherMapping.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(_VoucherMapping.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn))
                            {
                                sCessTableName = _VoucherMapping.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sTableName + iYearId.ToString() + "." + _VoucherMapping.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn;
                            }
                            if (_VoucherMapping.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 4)
                            {
                                bCessRoundof = true;
                            }
                        }
                    }
                    // StateCes resolves into sStateCessTableName. Both its Input and its Val
                    // column go into the GROUP BY later, but only the Val column adds into Cess.
                    if (sStateCessMap.Count > 0)
                    {
                        if (_VoucherMapping.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 3 || _VoucherMapping.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(_VoucherMapping.Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn))
                            {
                                sStateCessTableName = _VoucherMapping.Where(x => x.sParameterName == "StateCes").ToList()[0].sTableName + iYearId.ToString() + "." + _VoucherMapping.Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn;
                            }
                            if (_VoucherMapping.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 4)
                            {
                                bStateCessRoundof = true;
                            }
                        }
                    }
                    // StateCesNonAdvlAmt resolves into sStateCessAmountTableName, the last
                    // possible term of the Cess sum.
                    if (sStateCessAmountMap.Count > 0)
                    {
                        if (_VoucherMapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 3 || _VoucherMapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(_VoucherMapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn))
                            {
                                sStateCessAmountTableName = _VoucherMapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sTableName + iYearId.ToString() + "." + _VoucherMapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn;
                            }
                            if (_VoucherMapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 4)
                            {
                                bStateCessAmountRoundof = true;
                            }
                        }
                    }
                }
                else
                {
                    // With no mapping, the list is reset to empty and execution continues. The
                    // query is still built and run, with every tax column string empty.
                    _returns = new List<TelbeDex.B2BB2CEXPInvoices>();
                }
                #endregion

                // A positive iShipAddIsASeperateMaster together with a non-empty master name
                // switches on a second account source. The number becomes the tag column index and
                // the name the table prefix in the join further down. GSTIN, its validity and the
                // GROUP BY list then read from that ship-to account.
                Int32 iShipAddIsASeperateMaster = _InvoiceReturns.iShipAddIsASeperateMaster;
                String sShipAddIsASeperateMasterName = _InvoiceReturns.sShipAddIsASeperateMasterName;
                String WhereCondition = string.Empty;

                // A whitespace-only filter counts as none. Any kept text is appended verbatim
                // after the built WHERE predicates, so it has to start with a connective such as
                // AND. The ship-to branch below appends to it in that form.
                if (!string.IsNullOrWhiteSpace(_InvoiceReturns.sWhereCondition))
                {
                    WhereCondition = _InvoiceReturns.sWhereCondition;
                }

                // The SELECT list is assembled in a fixed order: voucher and party columns,
                // validity flags, tax and value columns, place of supply, caller data columns,
                // then product and quantity columns. Nearly every fragment carries its own
                // trailing comma, so edits must keep the separators intact.
                System.Text.StringBuilder SQLCommand = new System.Text.StringBuilder();

                // VName, VType and InvNo identify the voucher. InvNo is also the ordering key for
                // the serial number added when the query is wrapped.
                SQLCommand.AppendFormat("SELECT cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo,", iYearId);
                // InvDate is whatever dbo.fGST_GetDateMonth returns for the stored iDate.
                // ValidCustomerType is 1 only when the party's iAccountType is 5, 6 or 7. It is 0
                // otherwise, including when no party row joins and iAccountType is NULL.
                SQLCommand.AppendFormat(" dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) InvDate,CASE WHEN (bookac.iAccountType in (5,6,7)) then 1 else 0 END as ValidCustomerType,bookac.iAccountType,", iYearId);
                // Turns the numeric ProductCategory into a label: NULL or 0 is Normal, 1 Capital
                // Goods, 2 Exempted, 3 Non-GST, 4 Reverse Charge and 5 Nil. Any other value gives
                // an empty string. The same numbers drive ValidProduct and ReverseCharge below, so
                // a new category has to be handled in all three places.
                SQLCommand.AppendFormat(" CASE WHEN (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0)) THEN 'Normal' WHEN (vmCore_Product.ProductCategory = 1) THEN 'Capital Goods' WHEN (vmCore_Product.ProductCategory = 2) THEN 'Exempted' WHEN(vmCore_Product.ProductCategory = 3) THEN 'Non-GST' WHEN(vmCore_Product.ProductCategory = 4) THEN 'Reverse Charge' WHEN (vmCore_Product.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,");
                // With the section 9(5) preference on, EComProduct is 'Sec 9(5) notified' for
                // products whose EComProduct flag is 1, and 'NA' otherwise. The flag is read
                // outside an aggregate, so it is also added to the GROUP BY.
                if (_Prefrences.bEnableSectionNineFive)
                {
                    SQLCommand.Append("CASE WHEN (ISNULL(vmCore_Product.EComProduct, 0) = 1) THEN 'Sec 9(5) notified' ELSE 'NA' END as EComProduct,");
                    sTaxGroupByColumns = sTaxGroupByColumns + ",vmCore_Product.EComProduct";
                }
                else
                {
                    // With the preference off, a constant 'NA' keeps the EComProduct column
                    // present in every query shape, and nothing extra is grouped.
                    SQLCommand.Append("'NA' EComProduct,");
                }

                // TypeofTaxpayers defaults to 0 when the party row is absent or the value is NULL.
                // ValidTypeofTaxpayers compares it against 8 and 14 in the non-B2B, non-B2C
                // branches.
                SQLCommand.Append("ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers,");
                // This is the same condition as the ship-to join and the ship-to GROUP BY columns
                // below. All three places must agree, otherwise shipAcct columns would be selected
                // without being joined or grouped.
                if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(sShipAddIsASeperateMasterName))
                {
                    SQLCommand.Append("ISNULL(shipAcct.sName,'') ShippingTagName,ISNULL(shipAcct.sCode,'') ShippingTagCode,");
                    // For B2B, the GSTIN comes from the ship-to account unless its code is 'NA',
                    // in which case the booking account's GSTIN is used. ValidGSTIN is 1 when the
                    // chosen GSTIN is non-empty, and the taxpayer type is not checked.
                    if (_InvoiceReturns.sBusinessType == "B2B")
                    {
                        // Example: a ship-to code of 'NA' with an empty booking GSTIN gives GSTIN
                        // '' and ValidGSTIN 0. A ship-to account with its own GSTIN reports that
                        // GSTIN even when the booking account has a different one.
                        SQLCommand.AppendFormat("1 ValidTypeofTaxpayers,CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN ISNULL(bookac.GSTIN,'') ELSE ISNULL(shipAcct.GSTIN,'') END as GSTIN, CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) ELSE (CASE WHEN (ISNULL(shipAcct.GSTIN, '') <> '') THEN 1 ELSE 0 END) END as ValidGSTIN, ");
                        // B2B ValidProduct accepts products whose iProductType is above 1 with
                        // category NULL, 0 or 1, type-1 products with category NULL or 0, and any
                        // product with category 4. A type-1 product with category 1 gives 0, while
                        // the same product with category 4 gives 1.
                        SQLCommand.AppendFormat("CASE WHEN ((vmCore_Product.iProductType > 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0,1))) OR ((vmCore_Product.iProductType = 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0))) OR (vmCore_Product.ProductCategory IN (4)) THEN 1 ELSE 0 END as ValidProduct,");
                    }
                    else if (_InvoiceReturns.sBusinessType == "B2C")
                    {
                        // B2C uses the same GSTIN choice but inverts validity: ValidGSTIN is 1
                        // only when the chosen GSTIN is empty, so a registered buyer marks the row
                        // invalid for this business type.
                        SQLCommand.AppendFormat("1 ValidTypeofTaxpayers,CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN ISNULL(bookac.GSTIN,'') ELSE ISNULL(shipAcct.GSTIN,'') END as GSTIN, CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 0 ELSE 1 END) ELSE (CASE WHEN (ISNULL(shipAcct.GSTIN, '') <> '') THEN 0 ELSE 1 END) END as ValidGSTIN, ");
                        // B2C moves category 4 into the type-above-1 clause. A category-4 product
                        // is valid only when its iProductType is above 1, whereas the B2B rule
                        // passes category 4 for any type.
                        SQLCommand.AppendFormat("CASE WHEN ((vmCore_Product.iProductType > 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0,1,4))) OR ((vmCore_Product.iProductType = 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0))) THEN 1 ELSE 0 END as ValidProduct,");
                    }
                    else
                    {
                        // Other business types, EXP included, read theader.ex_tp, with NULL
                        // counting as 0. With ex_tp 2 or 3, TypeofTaxpayers must be 8 or 14. With
                        // 0 or 1, the GSTIN must be empty; with any other value it must be
                        // present. Example: ex_tp 2, GSTIN present and TypeofTaxpayers 8 gives 1
                        // for both flags.
                        SQLCommand.AppendFormat("CASE WHEN (ISNULL(theader.ex_tp,0) IN (2,3)) THEN (CASE WHEN (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14) THEN 1 ELSE 0 END) ELSE 1 END as ValidTypeofTaxpayers,CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN ISNULL(bookac.GSTIN,'') ELSE ISNULL(shipAcct.GSTIN,'') END as GSTIN, CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN (CASE WHEN (ISNULL(theader.ex_tp,0) IN (0,1)) THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 0 ELSE 1 END) ELSE (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) END) ELSE (CASE WHEN (ISNULL(theader.ex_tp,0) IN (0,1)) THEN (CASE WHEN (ISNULL(shipAcct.GSTIN, '') <> '') THEN 0 ELSE 1 END) ELSE (CASE WHEN (ISNULL(shipAcct.GSTIN, '') <> '') THEN 1 ELSE 0 END) END) END as ValidGSTIN, ");
                        // Here ValidProduct has no category-4 clause, and category 4 fits neither
                        // type test, so a category-4 product always gets 0 for these types.
                        SQLCommand.AppendFormat("CASE WHEN ((vmCore_Product.iProductType > 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0,1))) OR ((vmCore_Product.iProductType = 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0))) THEN 1 ELSE 0 END as ValidProduct,");
                    }
                }
                else
                {
                    // Without a separate ship-to master, the same three rule sets apply to
                    // bookac's GSTIN alone. The B2B, B2C and other-type expressions mirror the
                    // ship-to ones one for one.
                    if (_InvoiceReturns.sBusinessType == "B2B")
                    {
                        SQLCommand.AppendFormat("1 ValidTypeofTaxpayers,ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END as ValidGSTIN, ");
                        SQLCommand.AppendFormat("CASE WHEN ((vmCore_Product.iProductType > 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0,1))) OR ((vmCore_Product.iProductType = 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0))) OR (vmCore_Product.ProductCategory IN (4)) THEN 1 ELSE 0 END as ValidProduct,");
                    }
                    else if (_InvoiceReturns.sBusinessType == "B2C")
                    {
                        // B2C tests GSTIN = '' directly here, which gives the same result as the
                        // inverted test in the ship-to branch.
                        SQLCommand.AppendFormat("1 ValidTypeofTaxpayers,ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.GSTIN, '') = '') THEN 1 ELSE 0 END as ValidGSTIN, ");
                        SQLCommand.AppendFormat("CASE WHEN ((vmCore_Product.iProductType > 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0,1,4))) OR ((vmCore_Product.iProductType = 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0))) THEN 1 ELSE 0 END as ValidProduct,");
                    }
                    else
                    {
                        SQLCommand.AppendFormat("CASE WHEN (ISNULL(theader.ex_tp,0) IN (2,3)) THEN (CASE WHEN (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14) THEN 1 ELSE 0 END) ELSE 1 END as ValidTypeofTaxpayers,ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(theader.ex_tp,0) IN (0,1)) THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 0 ELSE 1 END) ELSE (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) END as ValidGSTIN, ");
                        SQLCommand.AppendFormat("CASE WHEN ((vmCore_Product.iProductType > 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0,1))) OR ((vmCore_Product.iProductType = 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0))) THEN 1 ELSE 0 END as ValidProduct,");
                    }
                }
                // CustomerVendor and its code come from bookac, which is an account or a
                // sub-ledger depending on bSubLedger. SalesPurAccount comes from the line's iCode
                // account.
                SQLCommand.AppendFormat(" bookac.sName CustomerVendor,vAcct.sName SalesPurAccount,bookac.sCode CustomerVendorCode,vAcct.sCode SalesPurAccountCode,");
                // ValidInvValue is 1 when the line amount, made absolute and rounded to two
                // decimals, is above zero, or when iSerialNo is positive. Example: an mAmount2 of
                // -0.004 rounds to 0.00, so that row is valid only if its iSerialNo is above 0.
                SQLCommand.AppendFormat(" CASE WHEN ((ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0) > 0) OR (tCore_Data_{0}.iSerialNo > 0)) THEN 1 ELSE 0 END as ValidInvValue,", iYearId);
                // ReverseCharge is 'Y' only for ProductCategory 4. NULL and every other category
                // give 'N'.
                SQLCommand.AppendFormat(" CASE WHEN (vmCore_Product.ProductCategory = 4) THEN 'Y' ELSE 'N' END as ReverseCharge,");
                SQLCommand.AppendFormat("");
                #region "Calculation values - Output"
                // With bReportTransCurrency set, tax amounts and values are taken as stored.
                // Otherwise each amount is multiplied by ISNULL(mCurrency.fExchangeRate, 1), so
                // lines without an FX row are left unconverted. Rates are never converted in
                // either mode.
                if (_Prefrences.bReportTransCurrency)
                {
                    // EXP rows are special-cased on theader.ex_tp. When it is NULL, 1 or 3, every
                    // rate and tax amount is forced to 0.00 and ValidRate to 1, and a derived
                    // TaxableValue is 0.00. InvValue then falls back to the txval value or the
                    // absolute line amount.
                    if (_InvoiceReturns.sBusinessType == "EXP")
                    {
                        // Branches are tried in order: irt with both crt and srt, then irt alone,
                        // then crt and srt together, and otherwise no tax columns. Example: irt
                        // and crt mapped but srt not fails the first test and takes the irt-only
                        // branch, so CGST and SGST come out as zero.
                        if ((!String.IsNullOrEmpty(sTaxColumnSGSTInput) && !String.IsNullOrEmpty(sTaxColumnIGSTInput)) && !String.IsNullOrEmpty(sTaxColumnInput))  //with variant input and gst input
                        {
                            // Each EXP column repeats the same ex_tp test. Changing which ex_tp
                            // values zero the tax means editing every one of these expressions,
                            // including Rate, ValidRate, TaxableValue and InvValue.
                            SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sTaxColumnInput + ",0) as decimal(20,2)) END as IGST,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST((ISNULL(" + sTaxColumnInput.Replace("Input", "Val") + ",0)) as decimal(20,2)) END as IGSTAmount,");
                            SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sTaxColumnSGSTInput + ",0) as decimal(20,2)) END as CGST,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST((ISNULL(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ",0)) as decimal(20,2)) END as CGSTAmount,");
                            SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sTaxColumnIGSTInput + ",0) as decimal(20,2)) END as SGST,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST((ISNULL(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ",0)) as decimal(20,2)) END as SGSTAmount,");
                            // Rate prefers the IGST rate when it is positive on the row, otherwise
                            // the CGST plus SGST rates. Example: IGST 0 with 9 and 9 gives 18.00,
                            // and IGST 18 with 9 and 9 gives 18.00 from the IGST side alone.
                            SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sTaxColumnInput + ",0) > 0) THEN CAST(ISNULL(" + sTaxColumnInput + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + sTaxColumnSGSTInput + ",0) as decimal(20,2)) + CAST(ISNULL(" + sTaxColumnIGSTInput + ",0) as decimal(20,2))) END) END as Rate,");
                            // ValidRate is 1 when the chosen rate equals one of the listed values,
                            // else 0. The CGST plus SGST sum is compared at five decimals: 2.5
                            // plus 2.5 gives 5.00000 and passes, while 2.505 plus 2.5 gives
                            // 5.00500 and fails.
                            SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN 1 ELSE (CASE WHEN (ISNULL(" + sTaxColumnInput + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + sTaxColumnInput + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN (CAST((CAST(ISNULL(" + sTaxColumnSGSTInput + ", 0) as decimal(20,5)) + CAST(ISNULL(" + sTaxColumnIGSTInput + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END) END as ValidRate,");
                            if (string.IsNullOrEmpty(sTaxColumnValPerFormula))
                            {
                                // TaxableValue is derived as 100 divided by the summed rate, times
                                // the summed tax amount, then made absolute and cast to two
                                // decimals. Example: rate 18 and tax amount 180 give 100 / 18 *
                                // 180, roughly 1000.00. NULLIF turns a zero rate or zero amount
                                // into NULL, so no division by zero occurs, and the outer ISNULL
                                // returns 0 instead.
                                SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sTaxColumnInput + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sTaxColumnInput + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sTaxColumnInput.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sTaxColumnSGSTInput + ") as decimal(20, 2)) + cast(SUM(" + sTaxColumnIGSTInput + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) END) END as TaxableValue,");
                                // InvValue adds the absolute tax amount to the same derived
                                // taxable value, so 180 plus 1000.00 gives 1180.00. When the three
                                // rates sum to zero on the row, it falls back to the absolute line
                                // amount mAmount2, as it also does for ex_tp NULL, 1 or 3.
                                SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN ((ISNULL(" + sTaxColumnInput + ",0) + ISNULL(" + sTaxColumnSGSTInput + ",0) + ISNULL(" + sTaxColumnIGSTInput + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE(CASE WHEN (ISNULL(" + sTaxColumnInput + ",0) > 0) THEN ISNULL(ABS(CAST((ABS(ISNULL(" + sTaxColumnInput.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sTaxColumnInput + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sTaxColumnInput.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST((ABS(ISNULL(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sTaxColumnSGSTInput + ") as decimal(20, 2)) + cast(SUM(" + sTaxColumnIGSTInput + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END) END as InvValue,", iYearId);
                            }
                            else
                            {
                                // With a txval column the taxable value is not derived. For
                                // zero-rate rows and ex_tp NULL, 1 or 3, InvValue is the txval
                                // value when positive, otherwise the absolute line amount. For
                                // taxed rows it is the absolute tax amount plus the txval value.
                                SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN (CASE WHEN (ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END) ELSE (CASE WHEN ((ISNULL(" + sTaxColumnInput + ",0) + ISNULL(" + sTaxColumnSGSTInput + ",0) + ISNULL(" + sTaxColumnIGSTInput + ",0)) = 0) THEN (CASE WHEN (ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END) ELSE (CASE WHEN (ISNULL(" + sTaxColumnInput + ",0) > 0) THEN ISNULL(ABS(CAST((ABS(ISNULL(" + sTaxColumnInput.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST((ABS(ISNULL(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0) END) END) END as InvValue,", iYearId);
                            }
                            // Every column read outside an aggregate above is added to the GROUP
                            // BY here. Because rate and tax amount are grouped, rows merged into
                            // one group share them, so the SUM ratio equals the single-row ratio.
                            // Two lines of 18 and 180 give 100 / 36 * 360, still about 1000.00.
                            sTaxGroupByColumns = sTaxGroupByColumns + ",ISNULL(" + sTaxColumnInput + ",0),ISNULL(" + sTaxColumnSGSTInput + ",0),ISNULL(" + sTaxColumnIGSTInput + ",0),ISNULL(" + sTaxColumnInput.Replace("Input", "Val") + ",0),ISNULL(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ",0),ISNULL(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ",0)";
                        }
                        else if (!String.IsNullOrEmpty(sTaxColumnInput))  //with variant input
                        {
                            // Only the IGST rate is mapped in this branch. CGST, SGST and their
                            // amounts are constant zeros, Rate is the IGST rate, and the zero-rate
                            // fallback in InvValue tests that single column.
                            SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sTaxColumnInput + ",0) as decimal(20,2)) END as IGST,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST((ISNULL(" + sTaxColumnInput.Replace("Input", "Val") + ",0)) as decimal(20,2)) END as IGSTAmount,");
                            SQLCommand.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                            // ValidRate here checks the IGST rate at two decimals, so 0.1 passes
                            // as 0.10 and 17.995 rounds to 18.00 and passes.
                            SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sTaxColumnInput + ",0) as decimal(20,2)) END as Rate,");
                            SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN 1 ELSE (CASE WHEN (CAST(ISNULL(" + sTaxColumnInput + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");
                            if (string.IsNullOrEmpty(sTaxColumnValPerFormula))
                            {
                                // This uses the same derivation as the full branch, but from the
                                // IGST side only. A zero IGST rate leaves TaxableValue at 0.00
                                // through NULLIF and ISNULL.
                                SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sTaxColumnInput + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sTaxColumnInput.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) END as TaxableValue,");
                                // A zero IGST rate falls back to the absolute line amount.
                                // Otherwise InvValue is the absolute tax amount plus the derived
                                // taxable value: rate 5 and tax 50 give 50 plus 1000.00, which is
                                // 1050.00.
                                SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sTaxColumnInput + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + sTaxColumnInput.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sTaxColumnInput + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sTaxColumnInput.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END) END as InvValue,", iYearId);
                            }
                            else
                            {
                                SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN (CASE WHEN (ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END) ELSE (CASE WHEN (ISNULL(" + sTaxColumnInput + ",0) = 0) THEN (CASE WHEN (ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END) ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + sTaxColumnInput.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END) END as InvValue,", iYearId);
                            }
                            // Only the irt Input and Val columns are grouped in this case, because
                            // the crt and srt columns are not read.
                            sTaxGroupByColumns = sTaxGroupByColumns + ",ISNULL(" + sTaxColumnInput + ",0),ISNULL(" + sTaxColumnInput.Replace("Input", "Val") + ",0)";
                        }
                        else if (!String.IsNullOrEmpty(sTaxColumnSGSTInput) && !String.IsNullOrEmpty(sTaxColumnIGSTInput))    //with variant gst input
                        {
                            // crt and srt are mapped without irt, so IGST and IGSTAmount are
                            // constant zeros and Rate is the CGST rate plus the SGST rate.
                            SQLCommand.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,");
                            SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sTaxColumnSGSTInput + ",0) as decimal(20,2)) END as CGST,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST((ISNULL(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ",0)) as decimal(20,2)) END as CGSTAmount,");
                            SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sTaxColumnIGSTInput + ",0) as decimal(20,2)) END as SGST,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST((ISNULL(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ",0)) as decimal(20,2)) END as SGSTAmount,");
                            // Rate adds the two rates, so 6 plus 6 gives 12.00. ValidRate below
                            // tests that sum at five decimals.
                            SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sTaxColumnSGSTInput + ",0) as decimal(20,2)) + CAST(ISNULL(" + sTaxColumnIGSTInput + ",0) as decimal(20,2)) END as Rate,");
                            SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN 1 ELSE (CASE WHEN (CAST((CAST(ISNULL(" + sTaxColumnSGSTInput + ", 0) as decimal(20,5)) + CAST(ISNULL(" + sTaxColumnIGSTInput + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");
                            if (string.IsNullOrEmpty(sTaxColumnValPerFormula))
                            {
                                SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sTaxColumnSGSTInput + ") as decimal(20, 2)) + cast(SUM(" + sTaxColumnIGSTInput + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,");
                                // When both rates are zero, InvValue falls back to the absolute
                                // line amount. Otherwise it is the absolute sum of both tax
                                // amounts plus the derived taxable value: 60 plus 60, plus 100 /
                                // 12 * 120, gives 1120.00.
                                SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN ((ISNULL(" + sTaxColumnSGSTInput + ",0) + ISNULL(" + sTaxColumnIGSTInput + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sTaxColumnSGSTInput + ") as decimal(20, 2)) + cast(SUM(" + sTaxColumnIGSTInput + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END) END as InvValue,", iYearId);
                            }
                            else
                            {
                                SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN (CASE WHEN (ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END) ELSE (CASE WHEN ((ISNULL(" + sTaxColumnSGSTInput + ",0) + ISNULL(" + sTaxColumnIGSTInput + ",0)) = 0) THEN (CASE WHEN (ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END) ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END) END as InvValue,", iYearId);
                            }
                            // Groups both rate columns and both amount columns, which every
                            // expression in this branch reads outside SUM.
                            sTaxGroupByColumns = sTaxGroupByColumns + ",ISNULL(" + sTaxColumnSGSTInput + ",0),ISNULL(" + sTaxColumnIGSTInput + ",0),ISNULL(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ",0),ISNULL(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            // No usable tax column: every tax figure is 0.00, ValidRate is 0 so
                            // these rows read as invalid-rate, and InvValue is 0.00 rather than
                            // the line amount.
                            SQLCommand.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                            SQLCommand.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate,CAST(ISNULL(0,0) as decimal(20,2)) InvValue,");
                        }

                        // When txval is mapped, TaxableValue is emitted here rather than in the
                        // branch above. It is the txval value if positive, otherwise the absolute
                        // line amount. This EXP form ignores ex_tp, unlike the rates.
                        if (!String.IsNullOrEmpty(sTaxColumnValPerFormula))
                        {
                            SQLCommand.AppendFormat("CASE WHEN (ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END as TaxableValue,", iYearId);
                            sTaxGroupByColumns = sTaxGroupByColumns + ",ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ",0)";
                        }
                        else if (string.IsNullOrEmpty(sTaxColumnInput) && string.IsNullOrEmpty(sTaxColumnSGSTInput) && string.IsNullOrEmpty(sTaxColumnIGSTInput) && string.IsNullOrEmpty(sTaxColumnValPerFormula))
                        {
                            SQLCommand.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue,");
                        }
                        // Cessonfulls collects one cast expression per mapped cess source. Their
                        // sum becomes the single Cess column, and an empty list produces a
                        // constant zero instead.
                        List<String> Cessonfulls = new List<String>();

                        if (!String.IsNullOrEmpty(sTaxColumnCessInput))
                        {
                            Cessonfulls.Add("CAST(ISNULL(" + sTaxColumnCessInput.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            // CessRate is the csrt Input column as stored. Only its Val column
                            // counts toward the Cess amount.
                            SQLCommand.Append("CAST(ISNULL(" + sTaxColumnCessInput + ",0) as decimal(20,2)) CessRate,");
                            sTaxGroupByColumns = sTaxGroupByColumns + ",ISNULL(" + sTaxColumnCessInput + ",0),ISNULL(" + sTaxColumnCessInput.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            // A zero CessRate keeps the column present when csrt is not mapped.
                            SQLCommand.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                        }
                        // The non-ad-valorem, state and state amount cess columns add to Cess
                        // without a rate column of their own. Each is read through its 'Val' name.
                        if (!String.IsNullOrEmpty(sCessTableName))
                        {
                            Cessonfulls.Add("CAST(ISNULL(" + sCessTableName.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sTaxGroupByColumns = sTaxGroupByColumns + ",ISNULL(" + sCessTableName.Replace("Input", "Val") + ",0)";
                        }
                        if (!String.IsNullOrEmpty(sStateCessTableName))
                        {
                            Cessonfulls.Add("CAST(ISNULL(" + sStateCessTableName.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sTaxGroupByColumns = sTaxGroupByColumns + ",ISNULL(" + sStateCessTableName + ",0),ISNULL(" + sStateCessTableName.Replace("Input", "Val") + ",0)";
                        }
                        if (!String.IsNullOrEmpty(sStateCessAmountTableName))
                        {
                            Cessonfulls.Add("CAST(ISNULL(" + sStateCessAmountTableName.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sTaxGroupByColumns = sTaxGroupByColumns + ",ISNULL(" + sStateCessAmountTableName.Replace("Input", "Val") + ",0)";
                        }
                        if (Cessonfulls.Count > 0)
                        {
                            // For EXP, Cess is zeroed when ex_tp is NULL or 1. An ex_tp of 3
                            // zeroes the rates above but keeps its cess here. Example with csrt
                            // Val 20 and CesNonAdVal Val 5: ex_tp 2 gives 25.00 and ex_tp 1 gives
                            // 0.00.
                            String Cessonful = "CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE (" + String.Join(" + ", Cessonfulls) + ") END";
                            SQLCommand.AppendFormat("{0} Cess,", Cessonful);
                        }
                        else
                        {
                            SQLCommand.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess,");
                        }
                        // The exchange-rate column is grouped in all four blocks, including this
                        // one where it is not multiplied in. Every piece added to
                        // sTaxGroupByColumns starts with a comma, so the string is never empty and
                        // always begins with a comma when it reaches the GROUP BY.
                        sTaxGroupByColumns = sTaxGroupByColumns + ",mCurrency.fExchangeRate";
                    }
                    else
                    {
                        // Non-EXP rows have no ex_tp handling: rates and tax amounts are reported
                        // on every row, using the same branch order as EXP.
                        if ((!String.IsNullOrEmpty(sTaxColumnSGSTInput) && !String.IsNullOrEmpty(sTaxColumnIGSTInput)) && !String.IsNullOrEmpty(sTaxColumnInput))  //with variant input and gst input
                        {
                            // The six tax columns are read as stored and rounded to two decimals,
                            // with no row-level condition that blanks them.
                            SQLCommand.AppendFormat("CAST(ISNULL(" + sTaxColumnInput + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + sTaxColumnInput.Replace("Input", "Val") + ",0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + sTaxColumnSGSTInput + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ",0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + sTaxColumnIGSTInput + ",0) as decimal(20,2)) SGST,CAST(ISNULL(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ",0) as decimal(20,2)) SGSTAmount,");
                            // Rate and ValidRate use the same IGST-first choice as the EXP branch,
                            // without the ex_tp override.
                            SQLCommand.AppendFormat("CASE WHEN (ISNULL(" + sTaxColumnInput + ",0) > 0) THEN CAST(ISNULL(" + sTaxColumnInput + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + sTaxColumnSGSTInput + ",0) as decimal(20,2)) + CAST(ISNULL(" + sTaxColumnIGSTInput + ",0) as decimal(20,2))) END as Rate,");
                            SQLCommand.AppendFormat("CASE WHEN (ISNULL(" + sTaxColumnInput + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + sTaxColumnInput + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN (CAST((CAST(ISNULL(" + sTaxColumnSGSTInput + ", 0) as decimal(20,5)) + CAST(ISNULL(" + sTaxColumnIGSTInput + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");
                            if (string.IsNullOrEmpty(sTaxColumnValPerFormula))
                            {
                                // Unlike EXP, the derived taxable value is not made absolute here,
                                // so its sign follows the signs of the summed rate and tax amount.
                                SQLCommand.AppendFormat("CASE WHEN (ISNULL(" + sTaxColumnInput + ",0) > 0) THEN ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sTaxColumnInput + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sTaxColumnInput.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)),0) ELSE ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sTaxColumnSGSTInput + ") as decimal(20, 2)) + cast(SUM(" + sTaxColumnIGSTInput + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) END as TaxableValue,");
                                // When the rates sum to zero, InvValue is the line amount with its
                                // sign flipped, not its absolute value: an mAmount2 of -1180 gives
                                // 1180.00, but +1180 gives -1180.00. Otherwise it is the tax
                                // amount plus the derived taxable value, with no ABS.
                                SQLCommand.AppendFormat("CASE WHEN ((ISNULL(" + sTaxColumnInput + ",0) + ISNULL(" + sTaxColumnSGSTInput + ",0) + ISNULL(" + sTaxColumnIGSTInput + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sTaxColumnInput + ",0) > 0) THEN ISNULL(CAST(ISNULL(" + sTaxColumnInput.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sTaxColumnInput + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sTaxColumnInput.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)) ,0) ,0) ELSE ISNULL(CAST(ISNULL(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sTaxColumnSGSTInput + ") as decimal(20, 2)) + cast(SUM(" + sTaxColumnIGSTInput + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) ,0) END) END as InvValue,", iYearId);
                            }
                            else
                            {
                                // With txval mapped, taxed rows get tax amount plus the txval
                                // value. Zero-rate rows still use the negated line amount rather
                                // than txval.
                                SQLCommand.AppendFormat("CASE WHEN ((ISNULL(" + sTaxColumnInput + ",0) + ISNULL(" + sTaxColumnSGSTInput + ",0) + ISNULL(" + sTaxColumnIGSTInput + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sTaxColumnInput + ",0) > 0) THEN ISNULL(CAST(ISNULL(" + sTaxColumnInput.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(CAST(ISNULL(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iYearId);
                            }
                            sTaxGroupByColumns = sTaxGroupByColumns + ",ISNULL(" + sTaxColumnInput + ",0),ISNULL(" + sTaxColumnSGSTInput + ",0),ISNULL(" + sTaxColumnIGSTInput + ",0),ISNULL(" + sTaxColumnInput.Replace("Input", "Val") + ",0),ISNULL(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ",0),ISNULL(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ",0)";
                        }
                        else if (!String.IsNullOrEmpty(sTaxColumnInput))  //with variant input
                        {
                            // IGST-only, non-EXP: CGST and SGST are constant zeros and the IGST
                            // columns are read as stored.
                            SQLCommand.AppendFormat("CAST(ISNULL(" + sTaxColumnInput + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + sTaxColumnInput.Replace("Input", "Val") + ",0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                            SQLCommand.AppendFormat("CAST(ISNULL(" + sTaxColumnInput + ",0) as decimal(20,2)) Rate,");
                            // ValidRate compares the IGST rate, rounded to two decimals, against
                            // the listed values.
                            SQLCommand.AppendFormat("CASE WHEN (CAST(ISNULL(" + sTaxColumnInput + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                            if (string.IsNullOrEmpty(sTaxColumnValPerFormula))
                            {
                                // No CASE is needed here: a zero IGST rate is caught by NULLIF and
                                // ISNULL and yields 0.00.
                                SQLCommand.AppendFormat("ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sTaxColumnInput + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sTaxColumnInput.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)),0) TaxableValue,");
                                // A zero IGST rate gives the negated line amount. Otherwise
                                // InvValue is the tax amount plus the derived taxable value, both
                                // signed.
                                SQLCommand.AppendFormat("CASE WHEN (ISNULL(" + sTaxColumnInput + ",0) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(" + sTaxColumnInput.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sTaxColumnInput + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sTaxColumnInput.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)) ,0) ,0) END as InvValue,", iYearId);
                            }
                            else
                            {
                                // With txval mapped, InvValue is the tax amount plus the txval
                                // value, or the negated line amount when the IGST rate is zero.
                                SQLCommand.AppendFormat("CASE WHEN (ISNULL(" + sTaxColumnInput + ",0) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(" + sTaxColumnInput.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END as InvValue,", iYearId);
                            }
                            sTaxGroupByColumns = sTaxGroupByColumns + ",ISNULL(" + sTaxColumnInput + ",0),ISNULL(" + sTaxColumnInput.Replace("Input", "Val") + ",0)";
                        }
                        else if (!String.IsNullOrEmpty(sTaxColumnSGSTInput) && !String.IsNullOrEmpty(sTaxColumnIGSTInput))    //with variant gst input
                        {
                            // CGST/SGST pair without irt, read as stored. IGST and its amount are
                            // zeros, and Rate is the sum of the pair.
                            SQLCommand.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + sTaxColumnSGSTInput + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ",0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + sTaxColumnIGSTInput + ",0) as decimal(20,2)) SGST,CAST(ISNULL(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ",0) as decimal(20,2)) SGSTAmount,");
                            SQLCommand.AppendFormat("CAST(ISNULL(" + sTaxColumnSGSTInput + ",0) as decimal(20,2)) + CAST(ISNULL(" + sTaxColumnIGSTInput + ",0) as decimal(20,2)) Rate,");
                            SQLCommand.AppendFormat("CASE WHEN (CAST((CAST(ISNULL(" + sTaxColumnSGSTInput + ", 0) as decimal(20,5)) + CAST(ISNULL(" + sTaxColumnIGSTInput + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                            if (string.IsNullOrEmpty(sTaxColumnValPerFormula))
                            {
                                SQLCommand.AppendFormat("ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sTaxColumnSGSTInput + ") as decimal(20, 2)) + cast(SUM(" + sTaxColumnIGSTInput + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) TaxableValue,");
                                // When both rates are zero, InvValue is the negated line amount.
                                // Otherwise it is the two signed tax amounts plus the derived
                                // taxable value.
                                SQLCommand.AppendFormat("CASE WHEN ((ISNULL(" + sTaxColumnSGSTInput + ",0) + ISNULL(" + sTaxColumnIGSTInput + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sTaxColumnSGSTInput + ") as decimal(20, 2)) + cast(SUM(" + sTaxColumnIGSTInput + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) ,0) END as InvValue,", iYearId);
                            }
                            else
                            {
                                SQLCommand.AppendFormat("CASE WHEN ((ISNULL(" + sTaxColumnSGSTInput + ",0) + ISNULL(" + sTaxColumnIGSTInput + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END as InvValue,", iYearId);
                            }
                            sTaxGroupByColumns = sTaxGroupByColumns + ",ISNULL(" + sTaxColumnSGSTInput + ",0),ISNULL(" + sTaxColumnIGSTInput + ",0),ISNULL(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ",0),ISNULL(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            // The non-EXP zero branch matches the EXP one: every tax and value
                            // column is 0.00 and ValidRate is 0.
                            SQLCommand.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                            SQLCommand.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate, CAST(ISNULL(0,0) as decimal(20,2)) InvValue,");
                        }


                        // Non-EXP takes the txval value as TaxableValue unconditionally, with no
                        // fallback to the line amount when it is zero or negative.
                        if (!String.IsNullOrEmpty(sTaxColumnValPerFormula))
                        {
                            SQLCommand.AppendFormat("CAST(ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,");
                            sTaxGroupByColumns = sTaxGroupByColumns + ",ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ",0)";
                        }
                        else if (string.IsNullOrEmpty(sTaxColumnInput) && string.IsNullOrEmpty(sTaxColumnSGSTInput) && string.IsNullOrEmpty(sTaxColumnIGSTInput) && string.IsNullOrEmpty(sTaxColumnValPerFormula))
                        {
                            SQLCommand.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ");
                        }
                        List<String> Cessonfulls = new List<String>();

                        if (!String.IsNullOrEmpty(sTaxColumnCessInput))
                        {
                            Cessonfulls.Add("CAST(ISNULL(" + sTaxColumnCessInput.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            // CessRate reads csrt as stored in both currency modes, since rates
                            // are never multiplied by the exchange rate.
                            SQLCommand.Append("CAST(ISNULL(" + sTaxColumnCessInput + ",0) as decimal(20,2)) CessRate,");
                            sTaxGroupByColumns = sTaxGroupByColumns + ",ISNULL(" + sTaxColumnCessInput + ",0),ISNULL(" + sTaxColumnCessInput.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            SQLCommand.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                        }
                        if (!String.IsNullOrEmpty(sCessTableName))
                        {
                            Cessonfulls.Add("CAST(ISNULL(" + sCessTableName.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sTaxGroupByColumns = sTaxGroupByColumns + ",ISNULL(" + sCessTableName.Replace("Input", "Val") + ",0)";
                        }
                        if (!String.IsNullOrEmpty(sStateCessTableName))
                        {
                            Cessonfulls.Add("CAST(ISNULL(" + sStateCessTableName.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sTaxGroupByColumns = sTaxGroupByColumns + ",ISNULL(" + sStateCessTableName + ",0),ISNULL(" + sStateCessTableName.Replace("Input", "Val") + ",0)";
                        }
                        if (!String.IsNullOrEmpty(sStateCessAmountTableName))
                        {
                            Cessonfulls.Add("CAST(ISNULL(" + sStateCessAmountTableName.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sTaxGroupByColumns = sTaxGroupByColumns + ",ISNULL(" + sStateCessAmountTableName.Replace("Input", "Val") + ",0)";
                        }
                        if (Cessonfulls.Count > 0)
                        {
                            // Non-EXP Cess is the plain sum of the collected terms and applies to
                            // every row, whatever ex_tp holds.
                            String Cessonful = "(" + String.Join(" + ", Cessonfulls) + ")";
                            SQLCommand.AppendFormat("{0} Cess,", Cessonful);
                        }
                        else
                        {
                            SQLCommand.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess,");
                        }
                        sTaxGroupByColumns = sTaxGroupByColumns + ",mCurrency.fExchangeRate";
                    }
                }
                else
                {
                    // This block converts amounts, but its structure and branch choice are
                    // identical to the block above. Every tax amount, txval value and cess term is
                    // multiplied by ISNULL(mCurrency.fExchangeRate, 1) before rounding. Rates and
                    // the mAmount2 fallbacks are not converted. Example: a tax amount of 2.25 at
                    // rate 80 gives 180.00.
                    if (_InvoiceReturns.sBusinessType == "EXP")
                    {
                        if ((!String.IsNullOrEmpty(sTaxColumnSGSTInput) && !String.IsNullOrEmpty(sTaxColumnIGSTInput)) && !String.IsNullOrEmpty(sTaxColumnInput))  //with variant input and gst input
                        {
                            SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sTaxColumnInput + ",0) as decimal(20,2)) END as IGST,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnInput.Replace("Input", "Val") + ",0)) as decimal(20,2)) END as IGSTAmount,");
                            SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sTaxColumnSGSTInput + ",0) as decimal(20,2)) END as CGST,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ",0)) as decimal(20,2)) END as CGSTAmount,");
                            SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sTaxColumnIGSTInput + ",0) as decimal(20,2)) END as SGST,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ",0)) as decimal(20,2)) END as SGSTAmount,");
                            SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sTaxColumnInput + ",0) > 0) THEN CAST(ISNULL(" + sTaxColumnInput + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + sTaxColumnSGSTInput + ",0) as decimal(20,2)) + CAST(ISNULL(" + sTaxColumnIGSTInput + ",0) as decimal(20,2))) END) END as Rate,");
                            SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN 1 ELSE (CASE WHEN (ISNULL(" + sTaxColumnInput + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + sTaxColumnInput + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN (CAST((CAST(ISNULL(" + sTaxColumnSGSTInput + ", 0) as decimal(20,5)) + CAST(ISNULL(" + sTaxColumnIGSTInput + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END) END as ValidRate,");
                            if (string.IsNullOrEmpty(sTaxColumnValPerFormula))
                            {
                                // In the derived taxable value only the tax-amount side is
                                // converted. With a tax of 2.25 in transaction currency and an
                                // exchange rate of 80, 100 / 18 * (80 * 2.25) gives about 1000.00.
                                SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sTaxColumnInput + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sTaxColumnInput + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sTaxColumnInput.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sTaxColumnSGSTInput + ") as decimal(20, 2)) + cast(SUM(" + sTaxColumnIGSTInput + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) END) END as TaxableValue,");
                                // InvValue converts the tax amount the same way but leaves its
                                // zero-rate fallback, the absolute mAmount2, as stored.
                                SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN ((ISNULL(" + sTaxColumnInput + ",0) + ISNULL(" + sTaxColumnSGSTInput + ",0) + ISNULL(" + sTaxColumnIGSTInput + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE(CASE WHEN (ISNULL(" + sTaxColumnInput + ",0) > 0) THEN ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sTaxColumnInput.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sTaxColumnInput + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sTaxColumnInput.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sTaxColumnSGSTInput + ") as decimal(20, 2)) + cast(SUM(" + sTaxColumnIGSTInput + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END) END as InvValue,", iYearId);
                            }
                            else
                            {
                                SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN (CASE WHEN (ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END) ELSE (CASE WHEN ((ISNULL(" + sTaxColumnInput + ",0) + ISNULL(" + sTaxColumnSGSTInput + ",0) + ISNULL(" + sTaxColumnIGSTInput + ",0)) = 0) THEN (CASE WHEN (ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END) ELSE (CASE WHEN (ISNULL(" + sTaxColumnInput + ",0) > 0) THEN ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sTaxColumnInput.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0) END) END) END as InvValue,", iYearId);
                            }
                            sTaxGroupByColumns = sTaxGroupByColumns + ",ISNULL(" + sTaxColumnInput + ",0),ISNULL(" + sTaxColumnSGSTInput + ",0),ISNULL(" + sTaxColumnIGSTInput + ",0),ISNULL(" + sTaxColumnInput.Replace("Input", "Val") + ",0),ISNULL(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ",0),ISNULL(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ",0)";
                        }
                        else if (!String.IsNullOrEmpty(sTaxColumnInput))  //with variant input
                        {
                            SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sTaxColumnInput + ",0) as decimal(20,2)) END as IGST,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnInput.Replace("Input", "Val") + ",0)) as decimal(20,2)) END as IGSTAmount,");
                            SQLCommand.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                            SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sTaxColumnInput + ",0) as decimal(20,2)) END as Rate,");
                            SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN 1 ELSE (CASE WHEN (CAST(ISNULL(" + sTaxColumnInput + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");
                            if (string.IsNullOrEmpty(sTaxColumnValPerFormula))
                            {
                                // These are the converted counterparts of the irt-only EXP
                                // expressions; only tax amounts and txval pick up the exchange
                                // rate.
                                SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sTaxColumnInput + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sTaxColumnInput.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) END as TaxableValue,");
                                SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sTaxColumnInput + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sTaxColumnInput.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sTaxColumnInput + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sTaxColumnInput.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END) END as InvValue,", iYearId);
                            }
                            else
                            {
                                SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN (CASE WHEN (ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END) ELSE (CASE WHEN (ISNULL(" + sTaxColumnInput + ",0) = 0) THEN (CASE WHEN (ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sTaxColumnInput.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END) END as InvValue,", iYearId);
                            }
                            sTaxGroupByColumns = sTaxGroupByColumns + ",ISNULL(" + sTaxColumnInput + ",0),ISNULL(" + sTaxColumnInput.Replace("Input", "Val") + ",0)";
                        }
                        else if (!String.IsNullOrEmpty(sTaxColumnSGSTInput) && !String.IsNullOrEmpty(sTaxColumnIGSTInput))    //with variant gst input
                        {
                            SQLCommand.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,");
                            SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sTaxColumnSGSTInput + ",0) as decimal(20,2)) END as CGST,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ",0)) as decimal(20,2)) END as CGSTAmount,");
                            SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sTaxColumnIGSTInput + ",0) as decimal(20,2)) END as SGST,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ",0)) as decimal(20,2)) END as SGSTAmount,");
                            SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sTaxColumnSGSTInput + ",0) as decimal(20,2)) + CAST(ISNULL(" + sTaxColumnIGSTInput + ",0) as decimal(20,2)) END as Rate,");
                            SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN 1 ELSE (CASE WHEN (CAST((CAST(ISNULL(" + sTaxColumnSGSTInput + ", 0) as decimal(20,5)) + CAST(ISNULL(" + sTaxColumnIGSTInput + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");
                            if (string.IsNullOrEmpty(sTaxColumnValPerFormula))
                            {
                                SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sTaxColumnSGSTInput + ") as decimal(20, 2)) + cast(SUM(" + sTaxColumnIGSTInput + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,");
                                // Example at exchange rate 80: CGST and SGST amounts of 0.75 each
                                // convert to 60.00 each. The derived taxable value is 100 / 12 *
                                // 120, which is 1000.00, and InvValue is 1120.00.
                                SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN ((ISNULL(" + sTaxColumnSGSTInput + ",0) + ISNULL(" + sTaxColumnIGSTInput + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sTaxColumnSGSTInput + ") as decimal(20, 2)) + cast(SUM(" + sTaxColumnIGSTInput + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END) END as InvValue,", iYearId);
                            }
                            else
                            {
                                SQLCommand.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN (CASE WHEN (ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END) ELSE (CASE WHEN ((ISNULL(" + sTaxColumnSGSTInput + ",0) + ISNULL(" + sTaxColumnIGSTInput + ",0)) = 0) THEN (CASE WHEN (ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END) END as InvValue,", iYearId);
                            }
                            sTaxGroupByColumns = sTaxGroupByColumns + ",ISNULL(" + sTaxColumnSGSTInput + ",0),ISNULL(" + sTaxColumnIGSTInput + ",0),ISNULL(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ",0),ISNULL(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            SQLCommand.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                            SQLCommand.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate,CAST(ISNULL(0,0) as decimal(20,2)) InvValue,");
                        }

                        if (!String.IsNullOrEmpty(sTaxColumnValPerFormula))
                        {
                            // Converted EXP TaxableValue when txval is mapped. The positivity test
                            // uses the raw value, and the result multiplies it by the exchange
                            // rate. The mAmount2 fallback is not multiplied.
                            SQLCommand.AppendFormat("CASE WHEN (ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END as TaxableValue,", iYearId);
                            sTaxGroupByColumns = sTaxGroupByColumns + ",ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ",0)";
                        }
                        else if (string.IsNullOrEmpty(sTaxColumnInput) && string.IsNullOrEmpty(sTaxColumnSGSTInput) && string.IsNullOrEmpty(sTaxColumnIGSTInput) && string.IsNullOrEmpty(sTaxColumnValPerFormula))
                        {
                            SQLCommand.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue,");
                        }
                        List<String> Cessonfulls = new List<String>();

                        if (!String.IsNullOrEmpty(sTaxColumnCessInput))
                        {
                            // Each cess term is converted and then cast, so rounding to two
                            // decimals happens per term. The sum can therefore differ from
                            // rounding the total: two terms that each come to 0.004 round to 0.00
                            // each and sum to 0.00.
                            Cessonfulls.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnCessInput.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            SQLCommand.Append("CAST(ISNULL(" + sTaxColumnCessInput + ",0) as decimal(20,2)) CessRate,");
                            sTaxGroupByColumns = sTaxGroupByColumns + ",ISNULL(" + sTaxColumnCessInput + ",0),ISNULL(" + sTaxColumnCessInput.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            SQLCommand.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                        }
                        if (!String.IsNullOrEmpty(sCessTableName))
                        {
                            Cessonfulls.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCessTableName.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sTaxGroupByColumns = sTaxGroupByColumns + ",ISNULL(" + sCessTableName.Replace("Input", "Val") + ",0)";
                        }
                        if (!String.IsNullOrEmpty(sStateCessTableName))
                        {
                            Cessonfulls.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sStateCessTableName.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sTaxGroupByColumns = sTaxGroupByColumns + ",ISNULL(" + sStateCessTableName + ",0),ISNULL(" + sStateCessTableName.Replace("Input", "Val") + ",0)";
                        }
                        if (!String.IsNullOrEmpty(sStateCessAmountTableName))
                        {
                            Cessonfulls.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sStateCessAmountTableName.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sTaxGroupByColumns = sTaxGroupByColumns + ",ISNULL(" + sStateCessAmountTableName.Replace("Input", "Val") + ",0)";
                        }
                        if (Cessonfulls.Count > 0)
                        {
                            // Same ex_tp rule as the unconverted EXP Cess: only NULL or 1 zeroes
                            // the converted sum.
                            String Cessonful = "CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE (" + String.Join(" + ", Cessonfulls) + ") END";
                            SQLCommand.AppendFormat("{0} Cess,", Cessonful);
                        }
                        else
                        {
                            SQLCommand.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess,");
                        }
                        sTaxGroupByColumns = sTaxGroupByColumns + ",mCurrency.fExchangeRate";
                    }
                    else
                    {
                        // Non-EXP converted block. Branch choice matches the unconverted one, and
                        // no ex_tp test applies.
                        if ((!String.IsNullOrEmpty(sTaxColumnSGSTInput) && !String.IsNullOrEmpty(sTaxColumnIGSTInput)) && !String.IsNullOrEmpty(sTaxColumnInput))  //with variant input and gst input
                        {
                            // Each amount is multiplied by the exchange rate, defaulting to 1,
                            // then rounded to two decimals. Rates are copied unchanged.
                            SQLCommand.AppendFormat("CAST(ISNULL(" + sTaxColumnInput + ",0) as decimal(20,2)) IGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnInput.Replace("Input", "Val") + ",0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + sTaxColumnSGSTInput + ",0) as decimal(20,2)) CGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ",0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + sTaxColumnIGSTInput + ",0) as decimal(20,2)) SGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ",0) as decimal(20,2)) SGSTAmount,");
                            SQLCommand.AppendFormat("CASE WHEN (ISNULL(" + sTaxColumnInput + ",0) > 0) THEN CAST(ISNULL(" + sTaxColumnInput + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + sTaxColumnSGSTInput + ",0) as decimal(20,2)) + CAST(ISNULL(" + sTaxColumnIGSTInput + ",0) as decimal(20,2))) END as Rate,");
                            SQLCommand.AppendFormat("CASE WHEN (ISNULL(" + sTaxColumnInput + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + sTaxColumnInput + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN (CAST((CAST(ISNULL(" + sTaxColumnSGSTInput + ", 0) as decimal(20,5)) + CAST(ISNULL(" + sTaxColumnIGSTInput + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");
                            if (string.IsNullOrEmpty(sTaxColumnValPerFormula))
                            {
                                SQLCommand.AppendFormat("CASE WHEN (ISNULL(" + sTaxColumnInput + ",0) > 0) THEN ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sTaxColumnInput + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sTaxColumnInput.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)),0) ELSE ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sTaxColumnSGSTInput + ") as decimal(20, 2)) + cast(SUM(" + sTaxColumnIGSTInput + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) END as TaxableValue,");
                                // The zero-rate fallback is still the negated raw line amount and
                                // is not converted. The taxed branch converts both the tax amount
                                // and the derived taxable value.
                                SQLCommand.AppendFormat("CASE WHEN ((ISNULL(" + sTaxColumnInput + ",0) + ISNULL(" + sTaxColumnSGSTInput + ",0) + ISNULL(" + sTaxColumnIGSTInput + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sTaxColumnInput + ",0) > 0) THEN ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnInput.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sTaxColumnInput + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sTaxColumnInput.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)) ,0) ,0) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sTaxColumnSGSTInput + ") as decimal(20, 2)) + cast(SUM(" + sTaxColumnIGSTInput + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) ,0) END) END as InvValue,", iYearId);
                            }
                            else
                            {
                                SQLCommand.AppendFormat("CASE WHEN ((ISNULL(" + sTaxColumnInput + ",0) + ISNULL(" + sTaxColumnSGSTInput + ",0) + ISNULL(" + sTaxColumnIGSTInput + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sTaxColumnInput + ",0) > 0) THEN ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnInput.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iYearId);
                            }
                            sTaxGroupByColumns = sTaxGroupByColumns + ",ISNULL(" + sTaxColumnInput + ",0),ISNULL(" + sTaxColumnSGSTInput + ",0),ISNULL(" + sTaxColumnIGSTInput + ",0),ISNULL(" + sTaxColumnInput.Replace("Input", "Val") + ",0),ISNULL(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ",0),ISNULL(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ",0)";
                        }
                        else if (!String.IsNullOrEmpty(sTaxColumnInput))  //with variant input
                        {
                            SQLCommand.AppendFormat("CAST(ISNULL(" + sTaxColumnInput + ",0) as decimal(20,2)) IGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnInput.Replace("Input", "Val") + ",0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                            SQLCommand.AppendFormat("CAST(ISNULL(" + sTaxColumnInput + ",0) as decimal(20,2)) Rate,");
                            SQLCommand.AppendFormat("CASE WHEN (CAST(ISNULL(" + sTaxColumnInput + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                            if (string.IsNullOrEmpty(sTaxColumnValPerFormula))
                            {
                                SQLCommand.AppendFormat("ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sTaxColumnInput + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sTaxColumnInput.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)),0) TaxableValue,");
                                // A zero IGST rate still gives the unconverted negated line
                                // amount. Taxed rows convert both the tax and the derived taxable
                                // value.
                                SQLCommand.AppendFormat("CASE WHEN (ISNULL(" + sTaxColumnInput + ",0) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnInput.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sTaxColumnInput + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sTaxColumnInput.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)) ,0) ,0) END as InvValue,", iYearId);
                            }
                            else
                            {
                                SQLCommand.AppendFormat("CASE WHEN (ISNULL(" + sTaxColumnInput + ",0) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnInput.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END as InvValue,", iYearId);
                            }
                            sTaxGroupByColumns = sTaxGroupByColumns + ",ISNULL(" + sTaxColumnInput + ",0),ISNULL(" + sTaxColumnInput.Replace("Input", "Val") + ",0)";
                        }
                        else if (!String.IsNullOrEmpty(sTaxColumnSGSTInput) && !String.IsNullOrEmpty(sTaxColumnIGSTInput))    //with variant gst input
                        {
                            SQLCommand.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + sTaxColumnSGSTInput + ",0) as decimal(20,2)) CGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ",0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + sTaxColumnIGSTInput + ",0) as decimal(20,2)) SGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ",0) as decimal(20,2)) SGSTAmount,");
                            SQLCommand.AppendFormat("CAST(ISNULL(" + sTaxColumnSGSTInput + ",0) as decimal(20,2)) + CAST(ISNULL(" + sTaxColumnIGSTInput + ",0) as decimal(20,2)) Rate,");
                            SQLCommand.AppendFormat("CASE WHEN (CAST((CAST(ISNULL(" + sTaxColumnSGSTInput + ", 0) as decimal(20,5)) + CAST(ISNULL(" + sTaxColumnIGSTInput + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                            if (string.IsNullOrEmpty(sTaxColumnValPerFormula))
                            {
                                SQLCommand.AppendFormat("ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sTaxColumnSGSTInput + ") as decimal(20, 2)) + cast(SUM(" + sTaxColumnIGSTInput + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) TaxableValue,");
                                SQLCommand.AppendFormat("CASE WHEN ((ISNULL(" + sTaxColumnSGSTInput + ",0) + ISNULL(" + sTaxColumnIGSTInput + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sTaxColumnSGSTInput + ") as decimal(20, 2)) + cast(SUM(" + sTaxColumnIGSTInput + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) ,0) END as InvValue,", iYearId);
                            }
                            else
                            {
                                SQLCommand.AppendFormat("CASE WHEN ((ISNULL(" + sTaxColumnSGSTInput + ",0) + ISNULL(" + sTaxColumnIGSTInput + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END as InvValue,", iYearId);
                            }
                            sTaxGroupByColumns = sTaxGroupByColumns + ",ISNULL(" + sTaxColumnSGSTInput + ",0),ISNULL(" + sTaxColumnIGSTInput + ",0),ISNULL(" + sTaxColumnSGSTInput.Replace("Input", "Val") + ",0),ISNULL(" + sTaxColumnIGSTInput.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            SQLCommand.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                            SQLCommand.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate, CAST(ISNULL(0,0) as decimal(20,2)) InvValue,");
                        }

                        if (!String.IsNullOrEmpty(sTaxColumnValPerFormula))
                        {
                            // Non-EXP converted TaxableValue is the txval value times the exchange
                            // rate, with no fallback when it is zero.
                            SQLCommand.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,", iYearId);
                            sTaxGroupByColumns = sTaxGroupByColumns + ",ISNULL(" + sTaxColumnValPerFormula.Replace("Input", "Val") + ",0)";
                        }
                        else if (string.IsNullOrEmpty(sTaxColumnInput) && string.IsNullOrEmpty(sTaxColumnSGSTInput) && string.IsNullOrEmpty(sTaxColumnIGSTInput) && string.IsNullOrEmpty(sTaxColumnValPerFormula))
                        {
                            SQLCommand.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ");
                        }
                        List<String> Cessonfulls = new List<String>();

                        if (!String.IsNullOrEmpty(sTaxColumnCessInput))
                        {
                            // Cess terms are converted per term as in EXP, but the sum below
                            // applies to every row regardless of ex_tp.
                            Cessonfulls.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxColumnCessInput.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            SQLCommand.Append("CAST(ISNULL(" + sTaxColumnCessInput + ",0) as decimal(20,2)) CessRate,");
                            sTaxGroupByColumns = sTaxGroupByColumns + ",ISNULL(" + sTaxColumnCessInput + ",0),ISNULL(" + sTaxColumnCessInput.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            SQLCommand.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                        }
                        if (!String.IsNullOrEmpty(sCessTableName))
                        {
                            Cessonfulls.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCessTableName.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sTaxGroupByColumns = sTaxGroupByColumns + ",ISNULL(" + sCessTableName.Replace("Input", "Val") + ",0)";
                        }
                        if (!String.IsNullOrEmpty(sStateCessTableName))
                        {
                            Cessonfulls.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sStateCessTableName.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sTaxGroupByColumns = sTaxGroupByColumns + ",ISNULL(" + sStateCessTableName + ",0),ISNULL(" + sStateCessTableName.Replace("Input", "Val") + ",0)";
                        }
                        if (!String.IsNullOrEmpty(sStateCessAmountTableName))
                        {
                            Cessonfulls.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sStateCessAmountTableName.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sTaxGroupByColumns = sTaxGroupByColumns + ",ISNULL(" + sStateCessAmountTableName.Replace("Input", "Val") + ",0)";
                        }
                        if (Cessonfulls.Count > 0)
                        {
                            String Cessonful = "(" + String.Join(" + ", Cessonfulls) + ")";
                            SQLCommand.AppendFormat("{0} Cess,", Cessonful);
                        }
                        else
                        {
                            SQLCommand.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess,");
                        }
                        // Grouping on the exchange rate is required here, because it is multiplied
                        // into expressions that are not aggregated.
                        sTaxGroupByColumns = sTaxGroupByColumns + ",mCurrency.fExchangeRate";
                    }
                }
                #endregion

                // PlaceofSupply is dbo.fGST_GetPOS of the state's TIN when the header carries a
                // positive place-of-supply id, with an empty or NULL TIN passed as 0; otherwise it
                // is ''. iPlaceofSupply is the TIN itself, or 0. This fragment has no trailing
                // comma, which the next step supplies.
                SQLCommand.AppendFormat(" CASE WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply,CASE WHEN (vState.TIN IS NULL OR  vState.TIN = '') THEN 0 ELSE vState.TIN END as iPlaceofSupply");
                // Caller-supplied sDataColumns is appended right after iPlaceofSupply, so a
                // non-empty value must start with its own comma. A comma is then added after it,
                // or on its own when there are none. Non-aggregate columns named there need
                // entries in sDataColumnsGroupBy.
                if (!string.IsNullOrEmpty(_InvoiceReturns.sDataColumns.Trim()))
                {
                    SQLCommand.AppendFormat(_InvoiceReturns.sDataColumns + ",");
                }
                else
                {
                    SQLCommand.AppendFormat(",");
                }
                // When the company's HSN-based item type setting is on, ProdType comes from the
                // HSN/SAC code: a code starting with '99' is Service, anything else, including
                // empty, is Goods. '998313' gives Service, while '1999' gives Goods because
                // CHARINDEX finds '99' at position 2, not 1.
                if (_BLGen.IsItemtypeHSNcodeEnabled(iCompId))
                {
                    SQLCommand.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(vmCore_Product.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                }
                else
                {
                    SQLCommand.AppendFormat(" CASE WHEN (vmCore_Product.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                }
                // bReportUOM chooses the unit source: either the product's default base unit with
                // fQuantityInBase, or the line's own unit from mCore_Units with fQuantity. The
                // GROUP BY further down switches between the same two column pairs, so both places
                // must change together.
                if (_Prefrences.bReportUOM)
                {
                    // Units is whatever dbo.fGST_GetFUnits returns for the base unit name, and
                    // FUnits is the raw name or ''.
                    SQLCommand.AppendFormat("dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) Units,ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits,");
                    if (_InvoiceReturns.sBusinessType == "B2C")
                    {
                        // B2C negates the quantity instead of taking its absolute value, so a
                        // stored -5 reports 5.00 and a stored 5 reports -5.00. Other business
                        // types report 5.00 either way.
                        SQLCommand.AppendFormat("ISNULL(CAST((tCore_Indta_{0}.fQuantityInBase * -1) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                    else
                    {
                        SQLCommand.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantityInBase) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                }
                else
                {

                    // Units is whatever dbo.fGST_GetFUnits returns for the line's unit name.
                    // FUnits keeps that name, or '' when no unit row joins.
                    SQLCommand.AppendFormat("dbo.fGST_GetFUnits(mCore_Units.sName) Units,ISNULL(mCore_Units.sName,'') FUnits,");
                    if (_InvoiceReturns.sBusinessType == "B2C")
                    {
                        SQLCommand.AppendFormat("ISNULL(CAST((tCore_Indta_{0}.fQuantity * -1) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                    else
                    {
                        SQLCommand.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantity) as decimal(20,2)),0) Quantity,", iYearId);
                    }

                }
                // Gross is the absolute line gross rounded to two decimals. HSN, Product and
                // ProductCode default to empty strings.
                SQLCommand.AppendFormat(" ISNULL(vmCore_Product.HSNSAC, '') HSN,ISNULL(vmCore_Product.sName, '') Product,ISNULL(vmCore_Product.sCode, '') ProductCode,ISNULL(CAST(ABS(tCore_Indta_{0}.mGross) as decimal(20, 2)),0) Gross,", iYearId);
                // Fixed values end the select list: every row is labelled 'Outward Supply' with
                // iStatus 1. This is the one fragment with no trailing comma, because FROM
                // follows.
                SQLCommand.Append("'Outward Supply' NatureofDocument,1 iStatus");

                // Only the header, data line, inventory line and product are inner-joined, so a
                // line without an inventory row or a product is dropped. Every other source is a
                // LEFT JOIN whose absent rows yield NULLs, which the ISNULL defaults above absorb.
                SQLCommand.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                SQLCommand.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                SQLCommand.AppendFormat(" LEFT JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);
                // Per-voucher-type tables are named from iVoucherType and the year: voucher type 7
                // in year 5 reads tCore_HeaderData7_5 as theader and tCore_Data7_5 as tbody.
                // theader must have a PlaceofSupply column, and an ex_tp column wherever the
                // chosen branch reads it.
                SQLCommand.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", _InvoiceReturns.iVoucherType, iYearId);
                SQLCommand.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", _InvoiceReturns.iVoucherType, iYearId);

                // bSubLedger switches the party source. It is either the sub-ledger master reached
                // through tag column iTag50 of the line's tag row, or the account in the line's
                // iBookNo. Both sources use the alias bookac, so every bookac column read above
                // must exist on both views.
                if (_InvoiceReturns.bSubLedger)
                {
                    SQLCommand.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", iYearId);
                    SQLCommand.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", iYearId, 50);
                }
                else
                {
                    SQLCommand.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iBookNo", iYearId);
                }
                // vAcct is the account in iCode and feeds SalesPurAccount; its iTreeId is filtered
                // below.
                SQLCommand.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iCode", iYearId);
                // Joined on the header's PlaceofSupply id to reach the state TIN used for the
                // place-of-supply columns.
                SQLCommand.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.PlaceofSupply  ");

                // tCore_Indta supplies product, quantity, unit and gross. The body and footer
                // screen-data tables are joined without being named in the built expressions;
                // mapped columns and caller text can read from them.
                SQLCommand.AppendFormat(" JOIN tCore_Indta_{0} ON tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                SQLCommand.AppendFormat(" LEFT JOIN tCore_IndtaBodyScreenData_{0} ON tCore_IndtaBodyScreenData_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                // The FX row is matched by iBodyId. When none exists, fExchangeRate is NULL and
                // the ISNULL(..., 1) wrappers leave the line unconverted.
                SQLCommand.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                SQLCommand.AppendFormat(" LEFT JOIN tCore_IndtaFooterScreenData_{0} ON tCore_IndtaFooterScreenData_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                SQLCommand.AppendFormat(" JOIN vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{0}.iProduct", iYearId);
                // mCore_Units is left-joined, so a line without a unit gives FUnits ''.
                SQLCommand.AppendFormat(" LEFT JOIN mCore_Units ON mCore_Units.iMasterId = tCore_Indta_{0}.iUnit", iYearId);

                if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(sShipAddIsASeperateMasterName))
                {
                    SQLCommand.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} shipAcctTag ON (shipAcctTag.iBodyId = tCore_Data_{0}.iBodyId)", iYearId);
                    // Joins the ship-to master as <name>_<year> through tag column iTag<n>. Name
                    // 'X', year 5 and n 3 give LEFT JOIN X_5 shipAcct ON shipAcct.iMasterId =
                    // shipAcctTag.iTag3.
                    SQLCommand.AppendFormat(" LEFT JOIN {1}_{0} shipAcct ON shipAcct.iMasterId = shipAcctTag.iTag{2}", iYearId, sShipAddIsASeperateMasterName, iShipAddIsASeperateMaster);
                    // Added to the caller's filter text rather than directly to the WHERE clause,
                    // so it is appended at the end together with it. It keeps rows whose ship-to
                    // iTreeId is 0 or absent.
                    WhereCondition += " AND ISNULL(shipAcct.iTreeId, 0) = 0 ";
                }
                SQLCommand.AppendFormat(" ");
                // Caller-supplied extra joins go in verbatim after the built ones and can
                // reference any alias above.
                SQLCommand.AppendFormat(" " + _InvoiceReturns.sTableJoin + " ");

                // sStartEndDate is dropped in as the first WHERE predicate, so it must be a
                // complete condition by itself. The voucher type filter matches the type used to
                // name theader and tbody.
                SQLCommand.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2}", _InvoiceReturns.sStartEndDate, iYearId, _InvoiceReturns.iVoucherType);

                string strError1 = string.Empty;
                // When IsReturnsEnabled reports false, lines are kept only if bits 4 to 7 of
                // iGSTFlag, read as (flag & 0xf0) / 16, equal 0 or 6. A flag of 0x65 gives 0x60 /
                // 16 = 6 and is kept; 0x25 gives 2 and is dropped. The same strError1 variable is
                // reused for the data fetch below.
                if (!_BLPref.IsReturnsEnabled(iCompId, ref strError1))
                {
                    SQLCommand.AppendFormat(" AND (ISNULL((0xf0&tCore_Header_{0}.iGSTFlag)/16,0) in (0,6))", iYearId);
                }


                // Only authorised lines (iAuthStatus 1) of headers with bVersion 0 and bSuspended
                // 0 are reported.
                SQLCommand.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                // Accounts, product and party must have iTreeId 0. An absent vAcct or bookac row
                // passes, because ISNULL turns its NULL into 0.
                SQLCommand.AppendFormat(" AND (ISNULL(vAcct.iTreeId, 0) = 0) AND (ISNULL(vmCore_Product.iTreeId, 0) = 0) AND (ISNULL(bookac.iTreeId, 0) = 0)");

                // Entity filtering applies only when both the preference iTag and the caller's
                // iMultiEntityMasterId are positive. A blank group list filters iFaTag on
                // iMultiEntityMasterId. A list containing a comma, such as '12,15', becomes IN
                // (12,15). A single id is compared with =, and then the group list, not
                // iMultiEntityMasterId, decides the filter.
                if (_Prefrences.iTag > 0 && _InvoiceReturns.iMultiEntityMasterId > 0)
                {
                    if (string.IsNullOrWhiteSpace(_InvoiceReturns.sMultiEntityGroupMasterIds))
                    {
                        SQLCommand.AppendFormat(" AND tCore_Data_{0}.iFaTag = {1} ", iYearId, _InvoiceReturns.iMultiEntityMasterId.ToString());
                    }
                    else
                    {
                        if (_InvoiceReturns.sMultiEntityGroupMasterIds.Contains(","))
                        {
                            SQLCommand.AppendFormat(" AND tCore_Data_{0}.iFaTag IN ({1}) ", iYearId, _InvoiceReturns.sMultiEntityGroupMasterIds);
                        }
                        else
                        {
                            SQLCommand.AppendFormat(" AND tCore_Data_{0}.iFaTag = {1} ", iYearId, _InvoiceReturns.sMultiEntityGroupMasterIds);
                        }
                    }

                }

                // The caller's filter, plus the ship-to iTreeId test if one was added, closes the
                // WHERE clause here.
                SQLCommand.AppendFormat(WhereCondition ?? "");
                // Lines identical in every grouped column merge into one output row without being
                // summed, so two lines with the same product, quantity, amount and rates appear
                // once. Every non-aggregated column in the select list has to be listed here, in
                // sTaxGroupByColumns or in sDataColumnsGroupBy.
                SQLCommand.AppendFormat(" GROUP BY cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate,tCore_Data_{0}.mAmount2,tCore_Data_{0}.iSerialNo,", iYearId);
                SQLCommand.AppendFormat("bookac.iAccountType,vmCore_Product.ProductCategory,vmCore_Product.iProductType,");
                SQLCommand.AppendFormat("bookac.sName,vAcct.sName,bookac.sCode,vAcct.sCode,");
                // Must use the same ship-to condition as the select list and the joins, since the
                // shipAcct alias exists only when joined.
                if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(sShipAddIsASeperateMasterName))
                {
                    SQLCommand.AppendFormat("bookac.GSTIN,shipAcct.GSTIN,shipAcct.sName,shipAcct.sCode,");
                }
                else
                {
                    SQLCommand.AppendFormat("bookac.GSTIN,");
                }
                // Mirrors the unit choice in the select list, so the quantity and unit columns
                // read there are grouped here.
                if (_Prefrences.bReportUOM)
                {
                    SQLCommand.AppendFormat("tCore_Indta_{0}.fQuantityInBase,vmCore_Product.iDefaultBaseUnitName,", iYearId);
                }
                else
                {
                    SQLCommand.AppendFormat("tCore_Indta_{0}.fQuantity,mCore_Units.sName,", iYearId);
                }
                // theader.PlaceofSupply and vState.TIN are grouped because both place-of-supply
                // columns are computed from them.
                SQLCommand.AppendFormat("theader.PlaceofSupply,vmCore_Product.HSNSAC,vmCore_Product.sName,vmCore_Product.sCode,tCore_Indta_{0}.mGross,bookac.TypeofTaxpayers,vState.TIN", iYearId);
                // Every piece added to sTaxGroupByColumns begins with a comma, so the string is
                // used as it stands; the other branch would prepend one.
                SQLCommand.AppendFormat((sTaxGroupByColumns.Trim().StartsWith(",") ? sTaxGroupByColumns : "," + sTaxGroupByColumns ?? ""));
                // Grouping for the caller's sDataColumns; a comma is prepended when the text lacks
                // one.
                if (!string.IsNullOrEmpty(_InvoiceReturns.sDataColumnsGroupBy))
                {
                    SQLCommand.AppendFormat((_InvoiceReturns.sDataColumnsGroupBy.Trim().StartsWith(",") ? _InvoiceReturns.sDataColumnsGroupBy : "," + _InvoiceReturns.sDataColumnsGroupBy));
                }
                string query = SQLCommand.ToString();

                string cdn = string.Empty;
                // The built query becomes derived table t, and each row gets SNo from ROW_NUMBER
                // ordered by InvNo ascending. Lines of the same voucher number get consecutive SNo
                // values, with no guaranteed order among them.
                cdn = "SELECT ROW_NUMBER() over(order by t.InvNo asc) SNo, * FROM (";
                cdn += query;
                cdn += " )t";

                // GetBulkData runs the wrapped query for the company. A null data set, or one with
                // no tables, is logged and its error text copied to strError. A table with zero
                // rows simply returns the empty list and leaves strError untouched.
                System.Data.DataSet dsGSTIN = _BLReg.GetBulkData(cdn, ref strError1, iCompId);
                // A data set whose first table is null or empty counts as success with no rows.
                if (dsGSTIN != null && dsGSTIN.Tables.Count > 0)
                {
                    var dt = dsGSTIN.Tables[0];
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // _BLGen.ConvertToList turns the table into the result type, and its
                        // result replaces the empty list only on this path.
                        _returns = _BLGen.ConvertToList<TelbeDex.B2BB2CEXPInvoices>(dt);
                    }
                }
                else
                {
                    // The timestamped log line names the class and method, followed by the error
                    // text reported by the data call.
                    FConvert.LogFile("DradeVelReturnsDB.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR3BSalesInvoices - Query Error : " + strError1);
                    strError = strError1;
                }
            }
            catch (Exception ex)
            {
                // Any exception while building, running or converting is logged, and its message
                // is put into strError. The method then returns normally with whatever _returns
                // holds, which is the empty list unless ConvertToList had completed.
                FConvert.LogFile("DradeVelReturnsDB.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR3BSalesInvoices : " + ex.Message);
                strError = ex.Message;
            }

            // strError is set only on failure and never cleared, so a caller must reset it before
            // the call to tell success from failure.
            return _returns;
        }

        #endregion
    }
}
