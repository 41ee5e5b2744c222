/*
 * Builds one SQL Server query that lists GST credit notes, debit notes and refund vouchers of a
 * single voucher type, runs it, and returns the first result table, or null after logging on
 * failure. An inner SELECT, grouped per voucher line, reads the header, body, account, state,
 * product and currency tables, whose names carry the year id. An outer SELECT over it (alias a)
 * adds rate slabs, validity flags and back-computed taxable values, then joins the referenced
 * voucher type. Voucher types returned for the base types 1792, 6400 and 2048 take a product path
 * that reads tax columns named by the caller's field mappings; all other types read fixed tbody
 * tax fields. Each expression placed in the inner select list outside an aggregate is also pushed
 * onto sColumnName, so the GROUP BY covers it. Errors are written to VelvoVan.log and copied into
 * strError.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using FControls;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;

#endregion

namespace DradeVel.BL
{
    public partial class BLGSTR3B
    {
        #region Variables
        #endregion

        #region Functions

        #region Get3BCDNRInvoicesforOutwardSupplies
        /// <summary>
        /// Returns the query result as a DataTable, an empty table when the data call yields no
        /// tables, and null after logging when the query fails or anything throws; strError is
        /// written only on those null returns. sSEDate, sCustFilterQry, sCondition, sTbljoin,
        /// sColumns and sColumnsGroupBy are spliced into the SQL text unchanged, so each must be
        /// valid SQL for its position. sColumns must be non-null, because it is trimmed before use.
        /// sCondition is a value parameter, so the shipping filter appended to it does not reach
        /// the caller.
        /// </summary>
        public DataTable Get3BCDNRInvoicesforOutwardSupplies(int iCompId, bool bSubLedger, GSTPreferences objPref, int iVoucherType, string sBType, List<GSTFieldsMapping> lstVMD, string sSEDate, int iTag, int CurSelId, string sCustFilterQry, string sCondition, int iSec, string sTbljoin, string sColumns, string sColumnsGroupBy, int iEnableCrDrBodyFldsQuery, ref string strError, bool bValidateGSTIN = false, int iShipAddIsASeperateMaster = 0,bool bReturnsOnline = false)
        {
            // Shared error slot passed by ref to every helper call. It is cleared just before the
            // returns check, so error text left by the earlier lookups does not end up in the log
            // written when the query fails.
            string sErrDesc = string.Empty;
            // Starts as an empty table, so a successful call whose DataSet holds no tables still
            // returns a non-null, column-less table.
            DataTable dtResult = new DataTable();
            try
            {
                // Fully qualified mapped column names, each built as mapping table name + year id
                // + "." + column. An empty string means the mapping was absent or had no column,
                // and the later branches test for emptiness to decide which SQL to emit.
                string sColCGST = string.Empty, sColSGST = string.Empty, sColIGST = string.Empty, sColCess = string.Empty, sColTaxableValue = string.Empty, sColRoundOff = string.Empty, sColCessNonAdval = string.Empty;
                string sColumnName = string.Empty;
                string sColOtherCharges = string.Empty;
                string sColDiscount = string.Empty;
                string sColStateCesAmount = string.Empty;
                string sColStateCesNonAdvalAmount = string.Empty;
                // The posting flags default to "NO". Only the non-product path overwrites them,
                // through GetBodyFieldsPostAccountsValue, before splicing them into the
                // inclusive-tax rate expressions.
                string sPostAccountsValue = "NO", sPostOneAccountsValue = "NO", sPostAccountsValue2 = "NO";

                // Each flag is set only when its mapping has iHBSFM 4. A value of 3 fills the
                // column name but leaves the flag false.
                bool bColRoundOffExp = false, bColOtherChargesExp = false, bColDiscountExp = false, bColStateCesExp = false, bColCessNonAdvalExp = false;
                // Set when the StateCesNonAdvlAmt mapping has iHBSFM 4.
                bool bIsExclusive = false;

                #region Get Column Name

                bool bShipAdd = false;
                // Purchase notes never use the shipping master. Forcing the argument to 0 makes
                // every later shipping test skip at once: the columns, joins, tree filter and
                // GROUP BY keys.
                if (sBType == "CN-Purchase" || sBType == "DN-Purchase")
                {
                    iShipAddIsASeperateMaster = 0;
                }
                string sShippingTable = string.Empty;
                // Only a positive master id triggers the table-name lookup. If the lookup returns
                // an empty name, the shipping columns and joins are still left out, because each
                // later test also requires sShippingTable to be non-empty.
                if (iShipAddIsASeperateMaster > 0)
                {
                    sShippingTable = objBLGen.GetMasterTableName(iCompId, iShipAddIsASeperateMaster, ref sErrDesc);
                }
                // Stays empty except on the product path, where it receives the screen-data joins.
                string sScreenDataJoin = string.Empty;
                // Accumulates the whole statement in order: outer select list, inner SELECT, FROM
                // and JOINs, WHERE, GROUP BY, the closing alias, the outer join and ORDER BY.
                StringBuilder sbBuild = new StringBuilder();


                // Year id suffix appended to every per-year table and to each mapped table name.
                // For example, id 5 gives tCore_Header_5 and cCore_Vouchers_5.
                int companyDateId = GetiYearID.iYearID;

                // Voucher types under these base types select the product path. The same
                // membership test is repeated wherever the select list, joins and GROUP BY must
                // agree.
                List<IdNamePair> lstVoucherNames = objBLGen.GetVTypesByBaseVType("1792,6400,2048", ref sErrDesc);
                // Mapped tax columns are resolved only for the product path. For other voucher
                // types every sCol variable stays empty.
                if (lstVoucherNames.Where(x => x.ID == iVoucherType).Count() > 0)
                {
                    // Trims each parameter name so that the exact-string filters below match names
                    // stored with surrounding spaces.
                    lstVMD.ForEach(x => x.sParameterName = x.sParameterName.Trim());
                    // CGST and SGST mappings are collected together. Each one is then picked out
                    // by name and indexed at [0] when present; a missing "crt" or "srt" entry
                    // leaves that tax out.
                    List<GSTFieldsMapping> objCRDTMasterDt = lstVMD.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt").ToList();
                    // Each list holds every mapping with that exact name. Only element [0] is
                    // used, so a later duplicate entry in lstVMD is ignored.
                    List<GSTFieldsMapping> objIGSTMasterDt = lstVMD.Where(x => x.sParameterName == "irt").ToList();
                    List<GSTFieldsMapping> objCessMasterDt = lstVMD.Where(x => x.sParameterName == "csrt").ToList();
                    List<GSTFieldsMapping> objTaxValMasterDt = lstVMD.Where(x => x.sParameterName == "txval").ToList();
                    List<GSTFieldsMapping> objRoundOffMasterDt = lstVMD.Where(x => x.sParameterName == "roundoff").ToList();
                    List<GSTFieldsMapping> objOtherChargesMasterDt = lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList();
                    List<GSTFieldsMapping> objDiscountMasterDt = lstVMD.Where(x => x.sParameterName == "Discount").ToList();
                    List<GSTFieldsMapping> objCessNonAdvalMasterDt = lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList();
                    List<GSTFieldsMapping> objStateCesMasterDt = lstVMD.Where(x => x.sParameterName == "StateCes").ToList();
                    List<GSTFieldsMapping> objStateCesNonAdvalMasterDt = lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList();

                    if (objCRDTMasterDt.Count > 0)
                    {
                        // Example: a crt mapping with sTableName "T_" and sColumn "CGSTInput"
                        // under year id 5 yields "T_5.CGSTInput". A mapping with an empty sColumn
                        // leaves sColCGST empty, which later routes the SQL to a branch without
                        // CGST.
                        if (objCRDTMasterDt.Any(x => x.sParameterName == "crt") && !string.IsNullOrEmpty(objCRDTMasterDt.Where(x => x.sParameterName == "crt").ToList()[0].sColumn))
                            sColCGST = objCRDTMasterDt.Where(x => x.sParameterName == "crt").ToList()[0].sTableName + companyDateId.ToString() + "." + objCRDTMasterDt.Where(x => x.sParameterName == "crt").ToList()[0].sColumn;
                        if (objCRDTMasterDt.Any(x => x.sParameterName == "srt") && !string.IsNullOrEmpty(objCRDTMasterDt.Where(x => x.sParameterName == "srt").ToList()[0].sColumn))
                            sColSGST = objCRDTMasterDt.Where(x => x.sParameterName == "srt").ToList()[0].sTableName + companyDateId.ToString() + "." + objCRDTMasterDt.Where(x => x.sParameterName == "srt").ToList()[0].sColumn;
                    }
                    if (objIGSTMasterDt.Count > 0)
                    {
                        // The IGST, cess and taxable-value mappings need only a non-empty column.
                        // They have no iHBSFM check, unlike the charge and extra-cess mappings
                        // below.
                        if (!string.IsNullOrEmpty(objIGSTMasterDt.ToList()[0].sColumn))
                            sColIGST = objIGSTMasterDt.ToList()[0].sTableName + companyDateId.ToString() + "." + objIGSTMasterDt.ToList()[0].sColumn;
                    }
                    if (objCessMasterDt.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(objCessMasterDt.ToList()[0].sColumn))
                            sColCess = objCessMasterDt.ToList()[0].sTableName + companyDateId.ToString() + "." + objCessMasterDt.ToList()[0].sColumn;
                    }
                    // Whether this mapping exists decides later whether TaxableValue is read from
                    // a column or back-computed from rates and tax amounts.
                    if (objTaxValMasterDt.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(objTaxValMasterDt.ToList()[0].sColumn))
                            sColTaxableValue = objTaxValMasterDt.ToList()[0].sTableName + companyDateId.ToString() + "." + objTaxValMasterDt.ToList()[0].sColumn;
                    }
                    if (objRoundOffMasterDt.Count > 0)
                    {
                        // Round-off and the following extra-charge mappings are taken only when
                        // iHBSFM is 3 or 4. Any other value leaves the column name empty even when
                        // a column is set.
                        if (objRoundOffMasterDt.ToList()[0].iHBSFM == 3 || objRoundOffMasterDt.ToList()[0].iHBSFM == 4)
                        {                            
                            if (!string.IsNullOrEmpty(objRoundOffMasterDt.ToList()[0].sColumn))
                                sColRoundOff = objRoundOffMasterDt.ToList()[0].sTableName + companyDateId.ToString() + "." + objRoundOffMasterDt.ToList()[0].sColumn;

                            if (objRoundOffMasterDt.ToList()[0].iHBSFM == 4)                           
                                bColRoundOffExp = true;
                        }
                    }
                    if (objOtherChargesMasterDt.Count > 0)
                    {
                        if (objOtherChargesMasterDt.ToList()[0].iHBSFM == 3 || objOtherChargesMasterDt.ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(objOtherChargesMasterDt.ToList()[0].sColumn))
                                sColOtherCharges = objOtherChargesMasterDt.ToList()[0].sTableName + companyDateId.ToString() + "." + objOtherChargesMasterDt.ToList()[0].sColumn;

                            if (objOtherChargesMasterDt.ToList()[0].iHBSFM == 4)                            
                                bColOtherChargesExp = true;                            
                        }
                    }
                    if (objDiscountMasterDt.Count > 0)
                    {
                        if (objDiscountMasterDt.ToList()[0].iHBSFM == 3 || objDiscountMasterDt.ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(objDiscountMasterDt.ToList()[0].sColumn))
                                sColDiscount = objDiscountMasterDt.ToList()[0].sTableName + companyDateId.ToString() + "." + objDiscountMasterDt.ToList()[0].sColumn;

                            if (objDiscountMasterDt.ToList()[0].iHBSFM == 4)                            
                                bColDiscountExp = true;                            
                        }
                    }
                    if (objCessNonAdvalMasterDt.Count > 0)
                    {
                        // The CesNonAdVal column only feeds the summed Cess amount later; no
                        // separate rate column is selected for it.
                        if (objCessNonAdvalMasterDt.ToList()[0].iHBSFM == 3 || objCessNonAdvalMasterDt.ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(objCessNonAdvalMasterDt.ToList()[0].sColumn))
                                sColCessNonAdval = objCessNonAdvalMasterDt.ToList()[0].sTableName + companyDateId.ToString() + "." + objCessNonAdvalMasterDt.ToList()[0].sColumn;

                            if (objCessNonAdvalMasterDt.ToList()[0].iHBSFM == 4)                            
                                bColCessNonAdvalExp = true;                            
                        }
                    }
                    // StateCes supplies both a rate column, which is grouped, and a value column
                    // that is added into the summed Cess.
                    if (objStateCesMasterDt.Count > 0)
                    {
                        if (objStateCesMasterDt.ToList()[0].iHBSFM == 3 || objStateCesMasterDt.ToList()[0].iHBSFM == 4)
                        {                            
                            if (!string.IsNullOrEmpty(objStateCesMasterDt.ToList()[0].sColumn))
                                sColStateCesAmount = objStateCesMasterDt.ToList()[0].sTableName + companyDateId.ToString() + "." + objStateCesMasterDt.ToList()[0].sColumn;

                            if (objStateCesMasterDt.ToList()[0].iHBSFM == 4)                            
                                bColStateCesExp = true;                            
                        }
                    }
                    if (objStateCesNonAdvalMasterDt.Count > 0)
                    {
                        // Follows the same 3-or-4 rule as the mappings above, but a 4 here sets
                        // bIsExclusive rather than a flag named after this mapping.
                        if (objStateCesNonAdvalMasterDt.ToList()[0].iHBSFM == 3 || objStateCesNonAdvalMasterDt.ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(objStateCesNonAdvalMasterDt.ToList()[0].sColumn))
                                sColStateCesNonAdvalAmount = objStateCesNonAdvalMasterDt.ToList()[0].sTableName + companyDateId.ToString() + "." + objStateCesNonAdvalMasterDt.ToList()[0].sColumn;

                            if (objStateCesNonAdvalMasterDt.ToList()[0].iHBSFM == 4)                            
                                bIsExclusive = true;                            
                        }
                    }
                }

                #endregion

                // Outer SELECT over the derived table a. The RefAdj columns come from
                // cCore_Vouchers, joined at the end on the abbreviation parsed from the adjusted
                // invoice number, so RefAdjVName is NULL and RefAdjVType is 0 when no abbreviation
                // matches.
                sbBuild.AppendFormat(" SELECT ISNULL(cCore_Vouchers_{0}.iVoucherType,0) RefAdjVType,a.AdjInvNo RefAdjNo,cCore_Vouchers_{0}.sName RefAdjVName,a.AdjInvDate RefAdjDate,", companyDateId);
                // sBType is emitted as a string literal with its single quotes doubled, so
                // CN-Sales becomes 'CN-Sales' Document. The text also passes through AppendFormat
                // as part of the format string, so a brace inside sBType would be read as a format
                // item.
                sbBuild.AppendFormat("'" + (sBType ?? string.Empty).Replace("'", "''") + "' Document,a.AdjInvNo,a.AdjInvDate,a.ValidAdjInvNo,a.AdjInvValue,a.VType,a.GSTIN,a.ValidGSTIN,a.NatureofDocument,a.VName,", companyDateId);
                // ShippingTagName and ShippingTagCode are carried to the outer level only when the
                // shipping join exists, although the inner SELECT emits both columns in every
                // branch.
                if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(sShippingTable))
                {
                    sbBuild.AppendFormat("a.ShippingTagName,a.ShippingTagCode,", companyDateId);
                }
                sbBuild.AppendFormat("a.ValidateGSTIN,", companyDateId);

                if (lstVoucherNames.Where(x => x.ID == iVoucherType).Count() > 0)
                {
                    // Product path: the rate is IGSTRate when positive, otherwise CGSTRate +
                    // SGSTRate, summed at three decimals and then cast to two. ValidRate is 1 only
                    // for the listed slab values. For example, 9 + 9 = 18.00 is valid, while 9 + 8
                    // = 17.00 gives 0.
                    sbBuild.Append("1 SalPurReturnType,CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CAST(a.CGSTRate as decimal(20,3)) + CAST(a.SGSTRate as decimal(20,3)) as decimal(20,2)) END as Rate,CASE WHEN (CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CAST(a.CGSTRate as decimal(20,3)) + CAST(a.SGSTRate as decimal(20,3)) as decimal(20,2)) END) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00) THEN 1 ELSE 0 END as ValidRate,");
                }
                else
                {
                    // Other vouchers: the combined CGST + SGST rate is snapped to a slab, and
                    // ValidRate is always 1. Traces: 0.05 + 0.05 = 0.10 gives 0.10; 0.125 and
                    // 0.125 each cast to 0.13, summing to 0.26, which gives 0.25; 0.75 + 0.75
                    // gives 1.50; 2.5 + 2.5 gives 5.00; 3.75 + 3.75 gives 7.50. A sum outside
                    // every band, such as 9 + 9, reaches ELSE and gives ROUND(9) + ROUND(9) =
                    // 18.00. A zero sum gives 0.00.
                    sbBuild.Append("0 SalPurReturnType,CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CASE WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 0.10) THEN 0.10 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0.10 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 1) THEN 0.25 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0.25 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 1) THEN 1.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 1 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 2) THEN 1.50 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 2 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 4) THEN 3.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 4 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 6) THEN 5.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 6 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 8) THEN 7.50 ELSE (ROUND(CAST(a.CGSTRate as decimal(20,2)), 0) + ROUND(CAST(a.SGSTRate as decimal(20,2)), 0)) END as decimal(20,2)) END as Rate,1 ValidRate,");
                }
                // The filing and adjustment validity flags are constants on every row. CVState and
                // CViState carry the party's state from the inner query.
                sbBuild.AppendFormat("1 IsAdjInvFiled,1 ValidAdjustment,a.CVState,a.CViState,", companyDateId);
                // Every row reports no reverse charge and empty note supply type texts.
                sbBuild.AppendFormat("0 iReverseCharge,'N' ReverseCharge,0 iNoteSupplyType,'' NoteSupplyType,'' JsonNoteSupplyType,", companyDateId);

                // These columns are read exactly as the inner select produced them for the chosen
                // path.
                sbBuild.AppendFormat("a.TypeofPurchase,a.Product,a.HSN,a.Units,a.FUnits,a.ITCEligible,", companyDateId);

                // When the inner row has no product type, the first ProductType from
                // vGST_GetTopProduct for the same year is looked up by the adjusted invoice number
                // and the referenced voucher name. The '' + ... + '' wrapping only concatenates
                // empty strings. If nothing matches, the result is NULL.
                sbBuild.AppendFormat("CASE WHEN (a.ProdType <> '') THEN a.ProdType ELSE (SELECT TOP 1 ProductType FROM vGST_GetTopProduct_{0} WHERE VoucherNo = '' + a.AdjInvNo + '' and VName = '' + cCore_Vouchers_{0}.sName + '') END as ProdType,", companyDateId);
                sbBuild.AppendFormat("CASE WHEN (a.ProdCategory <> '') THEN a.ProdCategory ELSE (select TOP 1 ProductCategory from vGST_GetTopProduct_{0} WHERE VoucherNo = '' + a.AdjInvNo + '' and VName = '' + cCore_Vouchers_{0}.sName + '') END as ProdCategory,", companyDateId);

                sbBuild.AppendFormat("a.EComProduct,", companyDateId);
                sbBuild.AppendFormat("a.InvNo,a.InvDate,a.DocType,a.ReasonIssueNote,a.CustomerVendor,a.CustomerVendorCode,a.SalesPurAccount,", companyDateId);
                sbBuild.AppendFormat("a.iPlaceofSupply,a.PlaceofSupply, a.ValidPlaceofSupply,a.InvValue,a.InclusiveTax,a.ValidInvValue,", companyDateId);
                sbBuild.AppendFormat("CAST(ISNULL(a.CGST, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(a.SGST, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(a.IGST, 0) as decimal(20, 2)) as IGST,CAST(ISNULL(a.Cess,0) as decimal(20,2)) Cess,", companyDateId);
                // The inner TaxableValue is kept when it is positive. Otherwise it is recomputed
                // from rate and tax: 100 / IGSTRate * IGST, e.g. 100 / 18 * 180 = 1000.00, or 100
                // / (CGSTRate + SGSTRate) * (CGST + SGST), e.g. 100 / 18 * (90 + 90) = 1000.00.
                // NULLIF turns a zero rate or zero tax into NULL, so ISNULL yields 0 instead of a
                // division error, and ABS makes negative amounts positive.
                sbBuild.AppendFormat("CASE WHEN (ISNULL(a.TaxableValue, 0) > 0) THEN CAST(ISNULL(a.TaxableValue, 0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(a.IGSTRate, 0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(a.IGSTRate as decimal(20,3))), 0) * NULLIF((+cast(a.IGST as decimal(20,5))), 0) as decimal(20, 2))),0) ELSE CAST(ISNULL(ABS(CAST(100 / NULLIF((+cast(a.CGSTRate as decimal(20,3)) + cast(a.SGSTRate as decimal(20,3))), 0) * NULLIF((+cast(a.CGST as decimal(20,5)) + cast(a.SGST as decimal(20,5))), 0) as decimal(20,5))),0) as decimal(20, 2)) END) END as TaxableValue,", companyDateId);

                // iStatus is the constant 1 for every row.
                sbBuild.AppendFormat("a.FiledDate,a.BusinessType,a.TypeofTaxpayers,a.URType,a.PreGST, 1 iStatus ", companyDateId);

                // The derived table a opens here and is closed by " )a " after the GROUP BY.
                sbBuild.AppendFormat(" FROM (", companyDateId);
                // Inner SELECT, producing one row per group of voucher lines. InvDate is formatted
                // by dbo.fGST_GetDateMonth from the header's iDate.
                sbBuild.AppendFormat(" select cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo,dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) InvDate,", companyDateId);
                // With bValidateGSTIN, the party name and GSTIN come from the voucher header
                // (VendorName, GSTIN) rather than the account master, and ValidGSTIN is 1 whenever
                // a GSTIN is present.
                if (bValidateGSTIN)
                {
                    sbBuild.AppendFormat("1 ValidateGSTIN,theader.VendorName CustomerVendor,bookac.sCode CustomerVendorCode,vAcct.sName SalesPurAccount,ISNULL(theader.GSTIN,'') GSTIN,CASE WHEN (ISNULL(theader.GSTIN, '') <> '') THEN 1 ELSE 0 END as ValidGSTIN,", companyDateId);
                    sbBuild.Append("'' ShippingTagName,'' ShippingTagCode,");
                }
                else
                {
                    // With a shipping master joined, GSTIN comes from the shipping record unless
                    // its code is 'NA', in which case the account's GSTIN is used. ValidGSTIN:
                    // BusinessTypes 0, or 2 with TypeofTaxpayers 8 or 14, needs a GSTIN present;
                    // any other 1 or 2 needs it empty; all remaining types yield ''.
                    if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(sShippingTable))
                    {
                        sbBuild.Append("ISNULL(shipAcct.sName,'') ShippingTagName,ISNULL(shipAcct.sCode,'') ShippingTagCode,");
                        sbBuild.AppendFormat("0 ValidateGSTIN,bookac.sName CustomerVendor,bookac.sCode CustomerVendorCode,vAcct.sName SalesPurAccount,CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN (ISNULL(bookac.GSTIN,'')) ELSE (ISNULL(shipAcct.GSTIN,'')) END as GSTIN,CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN (CASE WHEN ((ISNULL(bookac.BusinessTypes, 0) = 0) OR (ISNULL(bookac.BusinessTypes, 0) = 2 AND (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END)\tWHEN (ISNULL(bookac.BusinessTypes, 0) = 1 OR ISNULL(bookac.BusinessTypes, 0) = 2) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') = '') THEN 1 ELSE 0 END) ELSE '' END) ELSE (CASE WHEN ((ISNULL(bookac.BusinessTypes, 0) = 0) OR (ISNULL(bookac.BusinessTypes, 0) = 2 AND (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) THEN (CASE WHEN(ISNULL(shipAcct.GSTIN, '') <> '') THEN 1 ELSE 0 END) WHEN (ISNULL(bookac.BusinessTypes, 0) = 1 OR ISNULL(bookac.BusinessTypes, 0) = 2) THEN (CASE WHEN(ISNULL(shipAcct.GSTIN, '') = '') THEN 1 ELSE 0 END) ELSE '' END) END as ValidGSTIN,", companyDateId);
                    }
                    else
                    {
                        sbBuild.Append("'' ShippingTagName,'' ShippingTagCode,");
                        // Without a shipping master, the same rule runs on the account's GSTIN,
                        // with BusinessTypes 3 joining 1 and 2 in the group that is valid only
                        // with an empty GSTIN. Example: BusinessTypes 2 with TypeofTaxpayers 8 and
                        // a GSTIN gives 1; BusinessTypes 1 with a GSTIN gives 0.
                        sbBuild.AppendFormat("0 ValidateGSTIN,bookac.sName CustomerVendor,bookac.sCode CustomerVendorCode,vAcct.sName SalesPurAccount,ISNULL(bookac.GSTIN,'') GSTIN,CASE WHEN((ISNULL(bookac.BusinessTypes, 0) = 0) OR(ISNULL(bookac.BusinessTypes, 0) = 2 AND (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) WHEN (ISNULL(bookac.BusinessTypes, 0) = 1 OR ISNULL(bookac.BusinessTypes, 0) = 2 OR ISNULL(bookac.BusinessTypes, 0) = 3) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') = '') THEN 1 ELSE 0 END) ELSE '' END as ValidGSTIN,", companyDateId);
                    }
                }
                // TypeofTaxpayers is also listed among the fixed GROUP BY keys at the end.
                sbBuild.AppendFormat(" ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers ,", companyDateId);
                // For a non-product voucher with the body-fields query enabled, the
                // adjusted-invoice, reason and place-of-supply columns are skipped. The vState
                // join and their GROUP BY keys are skipped by the same test later, and all three
                // must stay in step.
                if (iEnableCrDrBodyFldsQuery > 0 && !(lstVoucherNames.Where(x => x.ID == iVoucherType).Count() > 0))
                { }
                else
                {
                    // theader.inum is split at the first colon: 'SR:105' gives AdjInvVt 'SR' and
                    // AdjInvNo '105'. SUBSTRING from position 0 with length CHARINDEX returns only
                    // the characters before the colon. With no colon, CHARINDEX is 0, so AdjInvVt
                    // is '' and AdjInvNo is the whole text.
                    sbBuild.AppendFormat("CASE WHEN (ISNULL(theader.inum, '') <> '') THEN (SUBSTRING(theader.inum,0,CHARINDEX(':',theader.inum))) ELSE '' END as AdjInvVt,", companyDateId);
                    sbBuild.AppendFormat("CASE WHEN (ISNULL(theader.inum, '') <> '') THEN (SUBSTRING(theader.inum,CHARINDEX(':',theader.inum) + 1,LEN(theader.inum))) ELSE '' END as AdjInvNo,1 ValidAdjInvNo,", companyDateId);
                    // AdjInvValue is the absolute header value cast to two places. PreGST is 'Y'
                    // when idt is below 132187905. It is 'N' otherwise, including when idt is
                    // NULL, because the comparison is then not true.
                    sbBuild.Append("dbo.fGST_GetDateMonth(theader.idt) AdjInvDate,CAST(ISNULL(ABS(theader.val),0) as decimal(20,2)) AdjInvValue,CASE WHEN (theader.idt < 132187905) THEN 'Y' ELSE 'N' END as PreGST,");
                    // Reason codes 0 to 5 map to fixed texts. NULL counts as 0 and so reads 'Sales
                    // Return', and any other code reads 'Others'.
                    sbBuild.Append("CASE WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 0) THEN 'Sales Return' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 1) THEN 'Post sale discount' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 2) THEN 'Deficiency in service' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 3) THEN 'Correction in invoice' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 4) THEN 'Change in POS' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 5) THEN 'Finalization of Provisional assessment' ELSE 'Others' END as ReasonIssueNote,");
                    // The place of supply reads the same header field that the vState join uses:
                    // GSTINState with bValidateGSTIN, PlaceofSupply otherwise.
                    if (bValidateGSTIN)
                    {
                        sbBuild.AppendFormat("CASE WHEN (ISNULL(theader.GSTINState,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply,CASE WHEN (vState.TIN IS NULL OR  vState.TIN = '') THEN 0 ELSE vState.TIN END as iPlaceofSupply,CASE WHEN ((ISNULL(theader.GSTINState, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply,", companyDateId);
                    }
                    else
                    {
                        // The PlaceofSupply text comes from dbo.fGST_GetPOS on the state's TIN,
                        // with an empty TIN passed as 0. ValidPlaceofSupply is 1 only when the
                        // header field and the TIN are both positive.
                        sbBuild.AppendFormat("CASE WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply,CASE WHEN (vState.TIN IS NULL OR  vState.TIN = '') THEN 0 ELSE vState.TIN END as iPlaceofSupply,CASE WHEN ((ISNULL(theader.PlaceofSupply, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply,", companyDateId);
                    }
                }
                // The party's own state gives CVState and CViState. The vAcctState join is added
                // on every path, so these columns always exist.
                sbBuild.AppendFormat("CASE WHEN (ISNULL(bookac.GSTStateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS CVState, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as CViState,", companyDateId);
                // The high byte of iVoucherType picks the nature. For 3841, iVoucherType & 0xff00
                // is 3840, giving 'Debit Note'. For 4097 it is 4096, giving 'Credit Note'. A
                // masked 4864 gives 'Refund Voucher', and anything else gives ''.
                sbBuild.AppendFormat("CASE WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (3840)) THEN 'Debit Note' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4096)) THEN 'Credit Note' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4864)) THEN 'Refund Voucher' ELSE '' END as NatureofDocument,", companyDateId);
                // WHEN branches are tested in order, so a masked type of 1792, 6400 or 2048
                // matches the first branch and yields 'D'. A masked 4096 yields 'C' and 4864
                // yields 'R'.
                sbBuild.AppendFormat("CASE WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (3840,1792,6400,2048)) THEN 'D' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4096,1792,6400,2048)) THEN 'C' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4864)) THEN 'R' ELSE '' END as DocType,", companyDateId);
                // ValidInvValue is 1 when the group's summed absolute line amount is above zero.
                sbBuild.AppendFormat("CASE WHEN(ISNULL(CAST(SUM(ABS(tCore_Data_{0}.mAmount2)) as decimal(20, 2)), 0) > 0) THEN 1 ELSE 0 END as ValidInvValue,", companyDateId);
                sbBuild.AppendFormat("", companyDateId);

                if (lstVoucherNames.Where(x => x.ID == iVoucherType).Count() > 0)
                {
                    // Product path: InclusiveTax is fixed at 0, and the product name and code come
                    // from vmCore_Product, reached through the tCore_Indta row of the line.
                    sbBuild.AppendFormat("0 InclusiveTax,ISNULL(vmCore_Product.sName, '') Product,ISNULL(vmCore_Product.sCode, '') ProductCode,", companyDateId);
                    // With the HSN-based item type enabled, an HSN that starts with '99' is a
                    // service. CHARINDEX returns 1 only when '99' is at the start, so '998311' is
                    // Service and '849199' is Goods.
                    if (objBLGen.IsItemtypeHSNcodeEnabled(iCompId))
                    {
                        sbBuild.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(vmCore_Product.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,", companyDateId);
                    }
                    else
                    {
                        // Otherwise the product master's iProductType decides: 1 is Service, and
                        // anything else, NULL included, is Goods.
                        sbBuild.Append(" CASE WHEN (vmCore_Product.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                    }
                    // ProductCategory NULL or 0 reads Normal, and 1 to 5 map to the listed texts.
                    // Other values give ''.
                    sbBuild.Append("CASE WHEN (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0)) THEN 'Normal' WHEN (vmCore_Product.ProductCategory = 1) THEN 'Capital Goods' WHEN (vmCore_Product.ProductCategory = 2) THEN 'Exempted' WHEN(vmCore_Product.ProductCategory = 3) THEN 'Non-GST' WHEN(vmCore_Product.ProductCategory = 4) THEN 'Reverse Charge' WHEN (vmCore_Product.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,");

                    // The 9(5) flag is read from the product only when the preference is on and
                    // the note is a sales note; the column is then grouped as well. Otherwise
                    // every row reads 'NA'.
                    if (objPref.bEnableSectionNineFive && (sBType == "CN-Sales" || sBType == "DN-Sales"))
                    {
                        sbBuild.Append("CASE WHEN (ISNULL(vmCore_Product.EComProduct, 0) = 1) THEN 'Sec 9(5) notified' ELSE 'NA' END as EComProduct,");
                        sColumnName += ",vmCore_Product.EComProduct";
                    }
                    else
                    {
                        sbBuild.Append("'NA' EComProduct,");
                    }
                    // Units is derived by dbo.fGST_GetFUnits from the base unit name, which is
                    // also returned unchanged as FUnits.
                    sbBuild.AppendFormat(" ISNULL(vmCore_Product.HSNSAC, '') HSN,ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) Units,", companyDateId);
                    // Purchase notes map the body TypeofPurchase code to text: NULL gives '', 0 to
                    // 5 give the listed labels, and any other code gives the section 17(5) label.
                    if (sBType == "CN-Purchase" || sBType == "DN-Purchase")
                    {
                        sbBuild.AppendFormat("CASE WHEN (tbody.TypeofPurchase IS NULL) THEN '' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ", companyDateId);
                        sColumnName += ",tbody.TypeofPurchase";

                        // ITCEligible is read from the header, and grouped, only when
                        // CheckVoucherHdrBodyFlds reports the field for this voucher type.
                        // Otherwise the constant 0 keeps the column present.
                        if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "ITCEligible", 1, ref sErrDesc))
                        {
                            sbBuild.AppendFormat("ISNULL(theader.ITCEligible, 0) ITCEligible,", companyDateId);
                            sColumnName += ",theader.ITCEligible ";
                        }
                        else
                        { sbBuild.Append("0 ITCEligible,"); }
                    }
                    else
                    { sbBuild.Append("'' TypeofPurchase,0 ITCEligible,"); }
                    // With bReportTransCurrency, the mapped tax values are used as stored. The
                    // else branch multiplies each value by ISNULL(mCurrency.fExchangeRate, 1). In
                    // both branches, a rate column becomes its value column by replacing "Input"
                    // with "Val" throughout the qualified name, table part included.
                    if (objPref.bReportTransCurrency)
                    {
                        // The branch is chosen by which tax columns are mapped: IGST with CGST or
                        // SGST, IGST alone, CGST and SGST both, or none. A lone CGST or lone SGST
                        // without IGST falls to the last branch and is selected as zero.
                        if ((!string.IsNullOrEmpty(sColCGST) || !string.IsNullOrEmpty(sColSGST)) && !string.IsNullOrEmpty(sColIGST))
                        {
                            sbBuild.AppendFormat("CAST(ISNULL(" + sColIGST + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(" + sColIGST.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + sColCGST + ",0) as decimal(10,3)) CGSTRate,CAST(ISNULL(" + sColCGST.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sColSGST + ",0) as decimal(10,3)) SGSTRate,CAST(ISNULL(" + sColSGST.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,", companyDateId);
                            // With no taxable-value mapping, TaxableValue is back-computed per
                            // group. An IGST rate of 18 with IGST 180 gives 100 / 18 * 180 =
                            // 1000.00. When the IGST rate is 0, the CGST + SGST form is used
                            // instead.
                            if (string.IsNullOrEmpty(sColTaxableValue))
                            {
                                sbBuild.AppendFormat("CASE WHEN (ISNULL(" + sColIGST + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sColIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sColIGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sColCGST + ") as decimal(20, 2)) + cast(SUM(" + sColSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sColCGST.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sColSGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,", companyDateId);
                                // InvValue is the line's absolute amount when all three rates are
                                // zero. Otherwise it is the tax value plus the derived taxable
                                // value, e.g. 180 + 1000 = 1180.00.
                                sbBuild.AppendFormat("CASE WHEN ((ISNULL(" + sColIGST + ",0) + ISNULL(" + sColCGST + ",0) + ISNULL(" + sColSGST + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sColIGST + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + sColIGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sColIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sColIGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + sColCGST.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sColSGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sColCGST + ") as decimal(20, 2)) + cast(SUM(" + sColSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sColCGST.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sColSGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", companyDateId);
                            }
                            else
                            { sbBuild.AppendFormat("CASE WHEN ((ISNULL(" + sColIGST + ",0) + ISNULL(" + sColCGST + ",0) + ISNULL(" + sColSGST + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sColIGST + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + sColIGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sColTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + sColCGST.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sColSGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sColTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", companyDateId); }
                            // Each mapped rate and value appears in the select list outside SUM,
                            // so it is added to the GROUP BY list with the same ISNULL wrapping to
                            // cover those uses.
                            sColumnName = sColumnName + ",ISNULL(" + sColIGST + ",0),ISNULL(" + sColCGST + ",0),ISNULL(" + sColSGST + ",0),ISNULL(" + sColIGST.Replace("Input", "Val") + ",0),ISNULL(" + sColCGST.Replace("Input", "Val") + ",0),ISNULL(" + sColSGST.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sColIGST))
                        {
                            // IGST alone: the CGST and SGST columns are emitted as zeros, so the
                            // outer rate and tax expressions always find them.
                            sbBuild.AppendFormat("CAST(ISNULL(" + sColIGST + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(" + sColIGST.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,", companyDateId);
                            if (string.IsNullOrEmpty(sColTaxableValue))
                            {
                                // TaxableValue = 100 / SUM(rate) * SUM(value). A group whose IGST
                                // rates sum to zero gives 0 through NULLIF and ISNULL.
                                sbBuild.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sColIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sColIGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,", companyDateId);
                                // A zero IGST rate falls back to the line's absolute amount.
                                // Otherwise InvValue adds the IGST value to the derived taxable
                                // value.
                                sbBuild.AppendFormat("CASE WHEN (ISNULL(" + sColIGST + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sColIGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sColIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sColIGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", companyDateId);
                            }
                            else
                            { sbBuild.AppendFormat("CASE WHEN (ISNULL(" + sColIGST + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sColIGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sColTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", companyDateId); }

                            sColumnName = sColumnName + ",ISNULL(" + sColIGST + ",0),ISNULL(" + sColIGST.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sColCGST) && !string.IsNullOrEmpty(sColSGST))
                        {
                            // CGST and SGST both mapped: IGST is emitted as zero and the two rates
                            // are added. For example, 9 + 9 with values 90 + 90 gives TaxableValue
                            // 100 / 18 * 180 = 1000.00.
                            sbBuild.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(" + sColCGST + ",0) as decimal(20,2)) CGSTRate,CAST(ISNULL(" + sColCGST.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sColSGST + ",0) as decimal(20,2)) SGSTRate,CAST(ISNULL(" + sColSGST.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,", companyDateId);
                            if (string.IsNullOrEmpty(sColTaxableValue))
                            {
                                sbBuild.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sColCGST + ") as decimal(20, 2)) + cast(SUM(" + sColSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sColCGST.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sColSGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,", companyDateId);
                                sbBuild.AppendFormat("CASE WHEN ((ISNULL(" + sColCGST + ",0) + ISNULL(" + sColSGST + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sColCGST.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sColSGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sColCGST + ") as decimal(20, 2)) + cast(SUM(" + sColSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sColCGST.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sColSGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", companyDateId);
                            }
                            else
                            { sbBuild.AppendFormat("CASE WHEN ((ISNULL(" + sColCGST + ",0) + ISNULL(" + sColSGST + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sColCGST.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sColSGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sColTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", companyDateId); }
                            sColumnName = sColumnName + ",ISNULL(" + sColCGST + ",0),ISNULL(" + sColSGST + ",0),ISNULL(" + sColCGST.Replace("Input", "Val") + ",0),ISNULL(" + sColSGST.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            // No usable tax mapping: all rate and tax columns are zero, and
                            // InvValue is the absolute line amount.
                            sbBuild.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,", companyDateId);
                            sbBuild.AppendFormat("ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0) InvValue,", companyDateId);
                        }
                        // A mapped taxable-value column is read through its "Val" form. The
                        // branches above emit no TaxableValue when this mapping exists, so this is
                        // the only one selected.
                        if (!string.IsNullOrEmpty(sColTaxableValue))
                        {
                            sbBuild.AppendFormat("CAST(ISNULL(" + sColTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,", companyDateId);
                            sColumnName = sColumnName + ",ISNULL(" + sColTaxableValue.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            // When nothing at all is mapped, a zero TaxableValue is emitted,
                            // because none of the branches above produced one.
                            if (string.IsNullOrEmpty(sColCGST) && string.IsNullOrEmpty(sColSGST) && string.IsNullOrEmpty(sColIGST) && string.IsNullOrEmpty(sColTaxableValue))
                            {
                                sbBuild.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ", companyDateId);
                            }
                        }

                        // Collects the cess value expressions that are summed into the single Cess
                        // column.
                        List<string> lstCessOnQty = new List<string>();

                        if (!string.IsNullOrEmpty(sColCess))
                        {
                            lstCessOnQty.Add("CAST(ISNULL(" + sColCess.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            // Only the main cess mapping supplies CessRate. Without it the rate is
                            // 0, even if other cess amounts exist.
                            sbBuild.Append("CAST(ISNULL(" + sColCess + ",0) as decimal(20,2)) CessRate,");
                            sColumnName = sColumnName + ",ISNULL(" + sColCess + ",0),ISNULL(" + sColCess.Replace("Input", "Val") + ",0)";
                        }
                        else { sbBuild.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,"); }
                        // CesNonAdVal and StateCesNonAdvlAmt contribute only their "Val" form, so
                        // only that form is grouped. StateCes groups both forms.
                        if (!string.IsNullOrEmpty(sColCessNonAdval))
                        {
                            lstCessOnQty.Add("CAST(ISNULL(" + sColCessNonAdval.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sColumnName = sColumnName + ",ISNULL(" + sColCessNonAdval.Replace("Input", "Val") + ",0)";
                        }
                        if (!string.IsNullOrEmpty(sColStateCesAmount))
                        {
                            lstCessOnQty.Add("CAST(ISNULL(" + sColStateCesAmount.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sColumnName = sColumnName + ",ISNULL(" + sColStateCesAmount + ",0),ISNULL(" + sColStateCesAmount.Replace("Input", "Val") + ",0)";
                        }
                        if (!string.IsNullOrEmpty(sColStateCesNonAdvalAmount))
                        {
                            lstCessOnQty.Add("CAST(ISNULL(" + sColStateCesNonAdvalAmount.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sColumnName = sColumnName + ",ISNULL(" + sColStateCesNonAdvalAmount.Replace("Input", "Val") + ",0)";
                        }

                        // Example: cess 10 and state cess 5 give "(CAST(...) + CAST(...)) Cess" =
                        // 15.00. The Cess column ends without a comma; the separator before
                        // BusinessType is appended after the path-specific columns.
                        if (lstCessOnQty.Count > 0)
                        {
                            string sColCessOnQty = "(" + string.Join(" + ", lstCessOnQty) + ")";
                            sbBuild.AppendFormat("{0} Cess ", sColCessOnQty);
                        }
                        else
                        { sbBuild.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess "); }
                        // fExchangeRate is grouped on both sides of the transaction-currency
                        // choice.
                        sColumnName += ",mCurrency.fExchangeRate";
                    }
                    else
                    {
                        // Same four branches as above, but each tax value, taxable value and cess
                        // amount is multiplied by ISNULL(mCurrency.fExchangeRate, 1), so a line
                        // without an FX row keeps its stored figure. Rates are not scaled.
                        // Example: an IGST value of 90 at exchange rate 2 gives IGST 180.00.
                        if ((!string.IsNullOrEmpty(sColCGST) || !string.IsNullOrEmpty(sColSGST)) && !string.IsNullOrEmpty(sColIGST))
                        {
                            sbBuild.AppendFormat("CAST(ISNULL(" + sColIGST + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sColIGST.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + sColCGST + ",0) as decimal(10,3)) CGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sColCGST.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sColSGST + ",0) as decimal(10,3)) SGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sColSGST.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,", companyDateId);
                            if (string.IsNullOrEmpty(sColTaxableValue))
                            {
                                // Rate 18 with a scaled IGST of 2 × 90 = 180 gives TaxableValue
                                // 100 / 18 * 180 = 1000.00. The rate sum in the divisor stays
                                // unscaled.
                                sbBuild.AppendFormat("CASE WHEN (ISNULL(" + sColIGST + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sColIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sColIGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sColCGST + ") as decimal(20, 2)) + cast(SUM(" + sColSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sColCGST.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sColSGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,", companyDateId);
                                // InvValue is the scaled tax plus the derived taxable value, or
                                // the line amount when all rates are zero. mAmount2 itself is not
                                // multiplied by the exchange rate.
                                sbBuild.AppendFormat("CASE WHEN ((ISNULL(" + sColIGST + ",0) + ISNULL(" + sColCGST + ",0) + ISNULL(" + sColSGST + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sColIGST + ",0) > 0) THEN ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sColIGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sColIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sColIGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sColCGST.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sColSGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sColCGST + ") as decimal(20, 2)) + cast(SUM(" + sColSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sColCGST.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sColSGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", companyDateId);
                            }
                            else
                            { sbBuild.AppendFormat("CASE WHEN ((ISNULL(" + sColIGST + ",0) + ISNULL(" + sColCGST + ",0) + ISNULL(" + sColSGST + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sColIGST + ",0) > 0) THEN ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sColIGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sColTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sColCGST.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sColSGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sColTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", companyDateId); }
                            sColumnName = sColumnName + ",ISNULL(" + sColIGST + ",0),ISNULL(" + sColCGST + ",0),ISNULL(" + sColSGST + ",0),ISNULL(" + sColIGST.Replace("Input", "Val") + ",0),ISNULL(" + sColCGST.Replace("Input", "Val") + ",0),ISNULL(" + sColSGST.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sColIGST))
                        {
                            sbBuild.AppendFormat("CAST(ISNULL(" + sColIGST + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sColIGST.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,", companyDateId);
                            if (string.IsNullOrEmpty(sColTaxableValue))
                            {
                                sbBuild.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sColIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sColIGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,", companyDateId);
                                // A zero IGST rate falls back to the line amount. Otherwise the
                                // scaled IGST value is added to the derived taxable value.
                                sbBuild.AppendFormat("CASE WHEN (ISNULL(" + sColIGST + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sColIGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sColIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sColIGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", companyDateId);
                            }
                            else
                            { sbBuild.AppendFormat("CASE WHEN (ISNULL(" + sColIGST + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sColIGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sColTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", companyDateId); }

                            sColumnName = sColumnName + ",ISNULL(" + sColIGST + ",0),ISNULL(" + sColIGST.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sColCGST) && !string.IsNullOrEmpty(sColSGST))
                        {
                            // CGST and SGST both mapped: the IGST columns are zero, and both
                            // values are scaled before the taxable value is derived.
                            sbBuild.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(" + sColCGST + ",0) as decimal(20,2)) CGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sColCGST.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sColSGST + ",0) as decimal(20,2)) SGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sColSGST.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,", companyDateId);
                            if (string.IsNullOrEmpty(sColTaxableValue))
                            {
                                sbBuild.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sColCGST + ") as decimal(20, 2)) + cast(SUM(" + sColSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sColCGST.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sColSGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,", companyDateId);
                                sbBuild.AppendFormat("CASE WHEN ((ISNULL(" + sColCGST + ",0) + ISNULL(" + sColSGST + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sColCGST.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sColSGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sColCGST + ") as decimal(20, 2)) + cast(SUM(" + sColSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sColCGST.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sColSGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", companyDateId);
                            }
                            else
                            { sbBuild.AppendFormat("CASE WHEN ((ISNULL(" + sColCGST + ",0) + ISNULL(" + sColSGST + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sColCGST.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sColSGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sColTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", companyDateId); }
                            sColumnName = sColumnName + ",ISNULL(" + sColCGST + ",0),ISNULL(" + sColSGST + ",0),ISNULL(" + sColCGST.Replace("Input", "Val") + ",0),ISNULL(" + sColSGST.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            // No usable tax mapping: all rate and tax columns are zero, and
                            // InvValue is the unscaled absolute line amount.
                            sbBuild.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,", companyDateId);
                            sbBuild.AppendFormat("ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0) InvValue,", companyDateId);
                        }
                        if (!string.IsNullOrEmpty(sColTaxableValue))
                        {
                            // The mapped taxable value is also scaled by the exchange rate in this
                            // branch.
                            sbBuild.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sColTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,", companyDateId);
                            sColumnName = sColumnName + ",ISNULL(" + sColTaxableValue.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(sColCGST) && string.IsNullOrEmpty(sColSGST) && string.IsNullOrEmpty(sColIGST) && string.IsNullOrEmpty(sColTaxableValue))
                            {
                                sbBuild.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ", companyDateId);
                            }
                        }

                        // Each cess part is scaled before summing. CessRate stays as stored.
                        List<string> lstCessOnQty = new List<string>();

                        if (!string.IsNullOrEmpty(sColCess))
                        {
                            lstCessOnQty.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sColCess.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sbBuild.Append("CAST(ISNULL(" + sColCess + ",0) as decimal(20,2)) CessRate,");
                            sColumnName = sColumnName + ",ISNULL(" + sColCess + ",0),ISNULL(" + sColCess.Replace("Input", "Val") + ",0)";
                        }
                        else { sbBuild.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,"); }
                        if (!string.IsNullOrEmpty(sColCessNonAdval))
                        {
                            lstCessOnQty.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sColCessNonAdval.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sColumnName = sColumnName + ",ISNULL(" + sColCessNonAdval.Replace("Input", "Val") + ",0)";
                        }
                        if (!string.IsNullOrEmpty(sColStateCesAmount))
                        {
                            lstCessOnQty.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sColStateCesAmount.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sColumnName = sColumnName + ",ISNULL(" + sColStateCesAmount + ",0),ISNULL(" + sColStateCesAmount.Replace("Input", "Val") + ",0)";
                        }
                        if (!string.IsNullOrEmpty(sColStateCesNonAdvalAmount))
                        {
                            lstCessOnQty.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sColStateCesNonAdvalAmount.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sColumnName = sColumnName + ",ISNULL(" + sColStateCesNonAdvalAmount.Replace("Input", "Val") + ",0)";
                        }
                        if (lstCessOnQty.Count > 0)
                        {
                            string sColCessOnQty = "(" + string.Join(" + ", lstCessOnQty) + ")";
                            sbBuild.AppendFormat("{0} Cess ", sColCessOnQty);
                        }
                        else
                        { sbBuild.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess "); }
                        sColumnName += ",mCurrency.fExchangeRate";
                    }
                    // Lines with different iSerialNo stay in separate groups, even when all other
                    // grouped values match.
                    sColumnName += string.Format(",tCore_Data_{0}.iSerialNo", companyDateId);

                    // The body and footer screen-data tables are joined only on the product path.
                    // They are inserted right after the tbody join.
                    sScreenDataJoin = string.Format(" LEFT JOIN tCore_IndtaBodyScreenData_{0} ON tCore_IndtaBodyScreenData_{0}.iBodyId = tCore_Data_{0}.iBodyId", companyDateId);
                    sScreenDataJoin += string.Format(" LEFT JOIN tCore_IndtaFooterScreenData_{0} ON tCore_IndtaFooterScreenData_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", companyDateId);
                }
                else
                {
                    // With the body-fields query enabled, this path adds no tax or product
                    // columns. The select list then continues with whatever sColumns supplies.
                    if (iEnableCrDrBodyFldsQuery > 0)
                    { }
                    else
                    {
                        // Transaction-currency form: amounts come from mCurrency.mFxAmount2, and
                        // the body tax fields crt, srt, irt and csrt are used unscaled.
                        if (objPref.bReportTransCurrency)
                        {
                            // No product data is read on this path, so the product columns are
                            // blanks and EComProduct is 'NA'.
                            sbBuild.AppendFormat("ISNULL(theader.InclusiveTax,0) InclusiveTax,'' Product,'' ProdType,'' ProdCategory,'NA' EComProduct,", companyDateId);
                            if (sBType == "CN-Purchase" || sBType == "DN-Purchase")
                            {
                                sbBuild.AppendFormat("CASE WHEN (tbody.TypeofPurchase IS NULL) THEN '' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ", companyDateId);
                                sColumnName += ",tbody.TypeofPurchase";

                                if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "ITCEligible", 1, ref sErrDesc))
                                {
                                    sbBuild.AppendFormat("ISNULL(theader.ITCEligible, 0) ITCEligible,", companyDateId);
                                    sColumnName += ",theader.ITCEligible ";
                                }
                                else
                                { sbBuild.Append("0 ITCEligible,"); }
                            }
                            else
                            { sbBuild.Append("'' TypeofPurchase,0 ITCEligible,"); }
                            // HSN is the constant 'Y', and both unit columns are empty on this
                            // path.
                            sbBuild.AppendFormat("'Y' HSN,'' Units,'' FUnits,", companyDateId);

                            string sPostAccountsValueConId = string.Empty, sPostAccountsValueCESSConId = string.Empty, sPostAccountsValueCESSCon = string.Empty;
                            // Fills the three posting flags for this voucher type. They choose
                            // between the inclusive-tax formulas below and are spliced in as SQL
                            // string literals, so each comparison such as 'NO' = 'NO' is settled
                            // once the text is built.
                            objBLGen.GetBodyFieldsPostAccountsValue(iVoucherType, ref sPostAccountsValue, ref sPostAccountsValue2, ref sPostOneAccountsValue, ref sErrDesc);

                            // When the cess posting flag is YES, the absolute body cess is added
                            // to the gross amount inside the denominators below.
                            if (sPostOneAccountsValue == "YES")
                            { sPostAccountsValueCESSCon = "+ CAST(ABS(tbody.csrt) as decimal(20,5))"; }
                            // sPostAccountsValueConId becomes 'NO' only when both posting flags
                            // are NO. The TaxableValue expression then subtracts the taxes from
                            // inclusive amounts.
                            if (sPostAccountsValue == "NO" && sPostAccountsValue2 == "NO")
                            { sPostAccountsValueConId = sPostAccountsValue; }
                            // When the voucher type has a GSTRate body field, a positive GSTRate
                            // is used directly: IGSTRate takes it when irt > 0, otherwise CGSTRate
                            // and SGSTRate each take half, so 18 gives 9 and 9. Without a positive
                            // GSTRate, the rate is derived from amounts, and GSTRate is added to
                            // the GROUP BY.
                            if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "GSTRate", 0, ref sErrDesc))
                            {
                                // Derived IGST rate: with exclusive tax it is 100 * irt / amount,
                                // so 180 on 1000 gives 18. Inclusive with the flag NO or empty, it
                                // is irt / (amount - irt - csrt) * 100, e.g. 180 / (1180 - 180) *
                                // 100 = 18. Otherwise the divisor is amount + crt + srt + irt (+
                                // csrt when cess posts) less irt and csrt, e.g. 1000 + 180 - 180 =
                                // 1000.
                                sbBuild.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) > 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sPostAccountsValue2 + "' = 'NO' OR '" + sPostAccountsValue2 + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sPostAccountsValueCESSCon + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as IGSTRate,", companyDateId);
                                // CGSTRate follows the same pattern with crt, subtracts crt, srt
                                // and csrt in the inclusive forms, and reads sPostAccountsValue.
                                // For example, inclusive amount 1180 with crt 90 and srt 90 gives
                                // 90 / (1180 - 180) * 100 = 9.
                                sbBuild.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sPostAccountsValue + "' = 'NO' OR '" + sPostAccountsValue + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sPostAccountsValueCESSCon + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as CGSTRate,", companyDateId);
                                sbBuild.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sPostAccountsValue + "' = 'NO' OR '" + sPostAccountsValue + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sPostAccountsValueCESSCon + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as SGSTRate,", companyDateId);
                                sColumnName += ",tbody.GSTRate";
                            }
                            else
                            {
                                // Without a GSTRate field, each rate is derived from its own body
                                // field with no irt gate.
                                sbBuild.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sPostAccountsValue2 + "' = 'NO' OR '" + sPostAccountsValue2 + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sPostAccountsValueCESSCon + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as IGSTRate,", companyDateId);
                                sbBuild.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sPostAccountsValue + "' = 'NO' OR '" + sPostAccountsValue + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sPostAccountsValueCESSCon + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CGSTRate,", companyDateId);
                                sbBuild.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sPostAccountsValue + "' = 'NO' OR '" + sPostAccountsValue + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sPostAccountsValueCESSCon + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as SGSTRate,", companyDateId);
                            }
                            // CessRate subtracts all four tax fields in the inclusive forms and
                            // reads sPostOneAccountsValue. For example, exclusive csrt 10 on an
                            // amount of 1000 gives 1.
                            sbBuild.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sPostOneAccountsValue + "' = 'NO' OR '" + sPostOneAccountsValue + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sPostAccountsValueCESSCon + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CessRate,", companyDateId);
                            // InvValue is the summed absolute FX amount. For inclusive vouchers
                            // with both posting flags NO, TaxableValue strips the body taxes from
                            // that amount, e.g. 1180 - (90 + 90 + 0 + 0) = 1000.00; otherwise it
                            // is the amount itself.
                            sbBuild.AppendFormat("ISNULL(CAST(SUM(ABS(mCurrency.mFxAmount2)) as decimal(20, 2)), 0) InvValue, CAST(ISNULL((CASE WHEN (ISNULL(theader.InclusiveTax,0) = 1 AND '" + sPostAccountsValueConId + "' = 'NO') THEN (CAST(ISNULL(SUM(ABS(mCurrency.mFxAmount2)), 0) as decimal(20,5)) - (CAST(ISNULL(tbody.crt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.srt, 0) as decimal(20,5))+ CAST(ISNULL(tbody.irt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.csrt, 0) as decimal(20,5)))) ELSE (CAST(ISNULL(SUM(ABS(mCurrency.mFxAmount2)), 0) as decimal(20,5)) " + sPostAccountsValueCESSConId + ") END),0) as decimal(20,2)) TaxableValue,", companyDateId);
                            // The tax columns are taken unscaled from the body. Only Cess is
                            // summed; crt, srt and irt are covered by the raw tax fields grouped
                            // at the end of this path.
                            sbBuild.AppendFormat("CAST(ISNULL(tbody.crt, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(tbody.srt, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(tbody.irt, 0) as decimal(20, 2)) as IGST,CAST(SUM(ISNULL(tbody.csrt,0)) as decimal(20,2)) Cess ", companyDateId);
                            // The FX rate and the FX amount both appear outside aggregates, so
                            // both are grouped.
                            sColumnName += ",mCurrency.fExchangeRate,mCurrency.mFxAmount2";
                            sColumnName += ",theader.InclusiveTax";
                        }
                        else
                        {
                            // Base-currency form: the same formulas use tCore_Data.mAmount2 as the
                            // amount and multiply each body tax by ISNULL(mCurrency.fExchangeRate,
                            // 1). For example, irt 90 at exchange rate 2 counts as 180 against the
                            // line amount.
                            sbBuild.AppendFormat("ISNULL(theader.InclusiveTax,0) InclusiveTax,'' Product,'' ProdType,'' ProdCategory,'NA' EComProduct,", companyDateId);
                            if (sBType == "CN-Purchase" || sBType == "DN-Purchase")
                            {
                                sbBuild.AppendFormat("CASE WHEN (tbody.TypeofPurchase IS NULL) THEN '' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ", companyDateId);
                                sColumnName += ",tbody.TypeofPurchase";

                                if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "ITCEligible", 1, ref sErrDesc))
                                {
                                    sbBuild.AppendFormat("ISNULL(theader.ITCEligible, 0) ITCEligible,", companyDateId);
                                    sColumnName += ",theader.ITCEligible ";
                                }
                                else
                                { sbBuild.Append("0 ITCEligible,"); }
                            }
                            else
                            { sbBuild.Append("'' TypeofPurchase,0 ITCEligible,"); }
                            sbBuild.AppendFormat("'Y' HSN,'' Units,'' FUnits,", companyDateId);

                            string sPostAccountsValueConId = string.Empty, sPostAccountsValueCESSConId = string.Empty, sPostAccountsValueCESSCon = string.Empty;
                            objBLGen.GetBodyFieldsPostAccountsValue(iVoucherType, ref sPostAccountsValue, ref sPostAccountsValue2, ref sPostOneAccountsValue, ref sErrDesc);

                            if (sPostOneAccountsValue == "YES")
                            { sPostAccountsValueCESSCon = "+ CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))"; }
                            if (sPostAccountsValue == "NO" && sPostAccountsValue2 == "NO")
                            { sPostAccountsValueConId = sPostAccountsValue; }
                            // Same GSTRate rule as the transaction-currency form: a positive
                            // GSTRate is used directly (halved for CGST and SGST when irt <= 0);
                            // otherwise the rate is derived from the scaled taxes.
                            if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "GSTRate", 0, ref sErrDesc))
                            {
                                sbBuild.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) > 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sPostAccountsValue2 + "' = 'NO' OR '" + sPostAccountsValue2 + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sPostAccountsValueCESSCon + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as IGSTRate,", companyDateId);
                                sbBuild.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sPostAccountsValue + "' = 'NO' OR '" + sPostAccountsValue + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sPostAccountsValueCESSCon + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as CGSTRate,", companyDateId);
                                sbBuild.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sPostAccountsValue + "' = 'NO' OR '" + sPostAccountsValue + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sPostAccountsValueCESSCon + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as SGSTRate,", companyDateId);
                                sColumnName += ",tbody.GSTRate";
                            }
                            else
                            {
                                sbBuild.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sPostAccountsValue2 + "' = 'NO' OR '" + sPostAccountsValue2 + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sPostAccountsValueCESSCon + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as IGSTRate,", companyDateId);
                                sbBuild.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sPostAccountsValue + "' = 'NO' OR '" + sPostAccountsValue + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sPostAccountsValueCESSCon + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CGSTRate,", companyDateId);
                                sbBuild.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sPostAccountsValue + "' = 'NO' OR '" + sPostAccountsValue + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sPostAccountsValueCESSCon + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as SGSTRate,", companyDateId);
                            }
                            // CessRate is built like the other rates, with every tax scaled by the
                            // exchange rate before it is subtracted or added.
                            sbBuild.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sPostOneAccountsValue + "' = 'NO' OR '" + sPostOneAccountsValue + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sPostAccountsValueCESSCon + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CessRate,", companyDateId);
                            // With inclusive tax and both flags NO, TaxableValue is the line
                            // amount less the scaled taxes. For example, at exchange rate 2 with
                            // irt 90, 1180 - 2 × 90 = 1000.00.
                            sbBuild.AppendFormat("ISNULL(CAST(SUM(ABS(tCore_Data_{0}.mAmount2)) as decimal(20, 2)), 0) InvValue, CAST(ISNULL((CASE WHEN (ISNULL(theader.InclusiveTax,0) = 1 AND '" + sPostAccountsValueConId + "' = 'NO') THEN (CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)), 0) as decimal(20,5)) - (CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.crt, 0) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.srt, 0) as decimal(20,5))+ CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.irt, 0) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.csrt, 0) as decimal(20,5)))) ELSE (CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)), 0) as decimal(20,5)) " + sPostAccountsValueCESSConId + ") END),0) as decimal(20,2)) TaxableValue,", companyDateId);
                            // Each body tax is scaled by the exchange rate, and a missing FX row
                            // leaves it unchanged through ISNULL.
                            sbBuild.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.crt, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.srt, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.irt, 0) as decimal(20, 2)) as IGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * SUM(ISNULL(tbody.csrt,0)) as decimal(20,2)) Cess ", companyDateId);
                            sColumnName += ",mCurrency.fExchangeRate";
                            sColumnName += ",theader.InclusiveTax";
                        }
                    }
                    // Both non-product forms group by serial number and by the four raw body tax
                    // fields, which the select list uses outside SUM.
                    sColumnName = sColumnName + string.Format(",tCore_Data_{0}.iSerialNo", companyDateId);
                    sColumnName = sColumnName + ",ISNULL(tbody.irt, 0),ISNULL(tbody.crt, 0),ISNULL(tbody.srt, 0),ISNULL(tbody.csrt, 0)";
                }
                // Caller columns are appended verbatim, followed by a comma. When none are given,
                // the lone comma still separates the Cess column from BusinessType. The body-fields
                // query for a non-product voucher adds no Cess column, so no comma is needed there.
                if (!string.IsNullOrEmpty(sColumns.Trim()))
                { sbBuild.AppendFormat(sColumns.Substring(0) + ","); }
                else if (iEnableCrDrBodyFldsQuery <= 0 || lstVoucherNames.Where(x => x.ID == iVoucherType).Count() > 0)
                { sbBuild.AppendFormat(",", companyDateId); }
                // BusinessTypes 0 to 2 are named B2B, B2C and EXP; a NULL reads as 0 (B2B), and
                // any other value is IMP.
                sbBuild.Append(" CASE WHEN(ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN(ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(bookac.BusinessTypes, 0) = 2) THEN 'EXP' ELSE 'IMP' END as BusinessType,");
                // URType keeps B2B for 0 and B2CL for 1; every other type gets ''. This ends the
                // inner select list.
                sbBuild.Append("CASE WHEN(ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN(ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2CL' ELSE '' END as URType ");
                sbBuild.AppendFormat(" ");
                // Every voucher line is paired with its header. The remaining joins are LEFT, so a
                // missing master row yields NULLs rather than dropping the line, apart from the
                // iTreeId filters below.
                sbBuild.AppendFormat(" FROM tCore_Header_{0}", companyDateId);
                sbBuild.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", companyDateId);
                sbBuild.AppendFormat(" LEFT JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", companyDateId);
                // Per-voucher-type tables are named by type and year. Type 3841 in year 5 gives
                // tCore_HeaderData3841_5 as theader and tCore_Data3841_5 as tbody, so these must
                // exist for the type passed.
                sbBuild.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", Convert.ToString(iVoucherType), companyDateId);
                sbBuild.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", Convert.ToString(iVoucherType), companyDateId);
                // Adds the screen-data joins only when the product path built them.
                if (!string.IsNullOrEmpty(sScreenDataJoin))
                {
                    sbBuild.AppendFormat("{0}", sScreenDataJoin);
                }
                // With bSubLedger, the party (bookac) is the sub-ledger named in the line's tag
                // column iTag50; otherwise it is the account in iBookNo. Every party column in the
                // select list reads bookac either way.
                if (bSubLedger)
                {
                    sbBuild.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", companyDateId);
                    sbBuild.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", companyDateId, 50);
                }
                else
                { sbBuild.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iBookNo", companyDateId); }
                // vAcct is the line's iCode account and supplies SalesPurAccount.
                sbBuild.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iCode", companyDateId);
                // vState is joined on the same header field that the place-of-supply columns read,
                // and it is skipped together with them.
                if (iEnableCrDrBodyFldsQuery > 0 && !(lstVoucherNames.Where(x => x.ID == iVoucherType).Count() > 0))
                { }
                else
                {
                    if (bValidateGSTIN)
                    {
                        sbBuild.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.GSTINState");
                    }
                    else
                    {
                        sbBuild.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.PlaceofSupply");
                    }
                }
                sbBuild.AppendFormat(" LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = bookac.GSTStateName");
                // The product is reached through the line's inventory row. Lines without one keep
                // NULL product columns, which the iTreeId filter still lets through.
                sbBuild.AppendFormat(" LEFT JOIN tCore_Indta_{0} ON tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId", companyDateId);
                sbBuild.AppendFormat(" LEFT JOIN vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{0}.iProduct", companyDateId);
                // The FX row supplies fExchangeRate and mFxAmount2. Without one, the exchange rate
                // reads as 1 through ISNULL.
                sbBuild.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", companyDateId);
                // The shipping record comes from the looked-up master table. A table named M with
                // id 7 in year 5 joins M_5 on iTag7. The appended iTreeId condition keeps lines
                // with no shipping record, since ISNULL makes their value 0.
                if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(sShippingTable))
                {
                    sbBuild.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} shipAcctTag ON (shipAcctTag.iBodyId = tCore_Data_{0}.iBodyId)", companyDateId);
                    sbBuild.AppendFormat(" LEFT JOIN {1}_{0} shipAcct ON shipAcct.iMasterId = shipAcctTag.iTag{2}", companyDateId, sShippingTable, iShipAddIsASeperateMaster);
                    sCondition +=" AND ISNULL(shipAcct.iTreeId, 0) = 0 ";
                }
                sbBuild.AppendFormat(" ");
                // sTbljoin goes after the built joins, so it may refer to any alias above.
                sbBuild.AppendFormat(" " + sTbljoin + " ");
                // sSEDate is placed directly after WHERE, so it must be a complete predicate. The
                // voucher type filter follows it.
                sbBuild.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2}", sSEDate, companyDateId, iVoucherType);
                sErrDesc = string.Empty;
                // When returns are not enabled for the company, only headers whose iGSTFlag bits 4
                // to 7, taken as (0xf0 & flag) / 16, equal 0 or 6 are kept. For example, flag 0x61
                // gives 0x60 / 16 = 6 and is kept, while 0x31 gives 3 and is dropped.
                if (!objBLPref.IsReturnsEnabled(iCompId, ref sErrDesc))
                {
                    sbBuild.AppendFormat(" AND (ISNULL((0xf0&tCore_Header_{0}.iGSTFlag)/16,0) in (0,6))", companyDateId);
                }
                // Only authorised lines of current, non-suspended headers, with iType 0, are read.
                sbBuild.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", companyDateId);
                sbBuild.AppendFormat(" AND (tCore_Data_{0}.iType = 0)", companyDateId);
                // Rows whose product, party or line account has a nonzero iTreeId are dropped. A
                // missing master counts as 0 and passes.
                sbBuild.AppendFormat(" AND ISNULL(vmCore_Product.iTreeId, 0) = 0");
                sbBuild.AppendFormat(" AND ISNULL(bookac.iTreeId, 0) = 0");
                sbBuild.AppendFormat(" AND ISNULL(vAcct.iTreeId, 0) = 0");
                // Caller filters follow the fixed conditions directly, so non-empty text must
                // begin with a connector such as AND.
                sbBuild.AppendFormat(" " + sCustFilterQry + "");
                sbBuild.AppendFormat(" " + sCondition + "");
                // Fixed grouping keys. They are extended by the caller's group-by text, the
                // collected sColumnName list and the party, product and state keys below; each
                // non-aggregated inner column needs its key here.
                sbBuild.AppendFormat(" GROUP BY tCore_Data_{0}.mAmount2,cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate ", companyDateId);
                if (!string.IsNullOrEmpty(sColumnsGroupBy))
                {
                    // A leading comma is added to the caller's group-by text when it lacks one.
                    sbBuild.AppendFormat((sColumnsGroupBy.Trim().StartsWith(",") ? sColumnsGroupBy : "," + sColumnsGroupBy));
                }
                // Every addition to sColumnName begins with a comma, and both paths add at least
                // iSerialNo, so the list is never empty here.
                sbBuild.AppendFormat((sColumnName.Trim().StartsWith(",") ? sColumnName : "," + sColumnName));
                // The party name and GSTIN keys follow whichever source was chosen for
                // CustomerVendor and GSTIN in the select list.
                if (bValidateGSTIN)
                {
                    sbBuild.AppendFormat(",theader.VendorName,theader.GSTIN");
                }
                else
                {
                    if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(sShippingTable))
                    {
                        sbBuild.AppendFormat(",bookac.sName,bookac.GSTIN,shipAcct.GSTIN,shipAcct.sName,shipAcct.sCode");
                    }
                    else
                    {
                        sbBuild.AppendFormat(",bookac.sName,bookac.GSTIN");
                    }
                }
                // Keys for the party, line account and product columns selected on either path.
                // The product keys are harmless on the non-product path, where those columns are
                // simply NULL.
                sbBuild.AppendFormat(",bookac.sCode,vAcct.sName,bookac.iAccountType,bookac.TypeofTaxpayers,vmCore_Product.sName,vmCore_Product.sCode,vmCore_Product.iProductType,vmCore_Product.ProductCategory,vmCore_Product.HSNSAC,vmCore_Product.iDefaultBaseUnitName,", companyDateId);
                sbBuild.AppendFormat(" bookac.BusinessTypes,bookac.GSTStateName,vAcctState.TIN", companyDateId);
                // Same test as the one that skipped the adjusted-invoice columns and the vState
                // join, so their keys are added or skipped in step with them.
                if (iEnableCrDrBodyFldsQuery > 0 && !(lstVoucherNames.Where(x => x.ID == iVoucherType).Count() > 0))
                { }
                else
                {
                    if (bValidateGSTIN)
                    {
                        sbBuild.AppendFormat(",vState.TIN,theader.inum,theader.idt,theader.val,theader.GSTINState,theader.ReasonForIssuingNote");
                    }
                    else
                    {
                        sbBuild.AppendFormat(",vState.TIN,theader.inum,theader.idt,theader.val,theader.PlaceofSupply,theader.ReasonForIssuingNote");
                    }
                }
                // Closes the derived table under the alias a.
                sbBuild.AppendFormat(" )a ");
                // The referenced voucher is matched by its abbreviation against the text before
                // the colon in inum. An empty or unknown prefix leaves RefAdjVName NULL and
                // RefAdjVType 0, and each matching voucher row yields its own output row.
                sbBuild.AppendFormat(" LEFT JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.sAbbr = a.AdjInvVt",companyDateId);
                // Rows are ordered by the place-of-supply text.
                sbBuild.AppendFormat(" ORDER BY PlaceofSupply");
                

                string sSQLCommand = sbBuild.ToString();
                // The finished statement runs through objBLReg.GetData against the company's
                // database.
                var objData = objBLReg.GetData(sSQLCommand, ref sErrDesc, iCompId);
                // A null DataSet means the query failed: the error text is logged with a
                // timestamp, copied to strError, and null is returned. A DataSet with no tables
                // returns the empty dtResult.
                if (objData != null)
                {
                    if (objData.Tables.Count > 0)
                    { dtResult = objData.Tables[0]; }
                }
                else { FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLGSTR3B] Get3BCDNRInvoicesforOutwardSupplies - Query Error : " + sErrDesc); strError = sErrDesc; return null; }

                return dtResult;
            }
            catch (Exception e)
            {
                // Any exception, including one from a helper lookup or a null sColumns, is logged
                // here and reported through strError with a null result.
                FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLGSTR3B] Get3BCDNRInvoicesforOutwardSupplies : " + e.Message.ToString());
                strError = e.Message;
                return null;
            }
        }
        #endregion

        #endregion
    }
}
