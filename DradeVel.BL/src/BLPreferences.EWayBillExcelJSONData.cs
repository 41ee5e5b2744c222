/*
 * Builds a single SQL Server query that lists e-way bill line items for one voucher type, runs it,
 * and returns the rows as a DataTable. The voucher's section and field mappings are read first and
 * turned into qualified column names and footer flags. Header, party, seller and shipping
 * expressions are then collected in strQry and sVouMasterTables, while every unaggregated column
 * is recorded in sCGSTFs or strFldsToConvert for the inner GROUP BY. These pieces are stitched
 * into an inner per-line SELECT and an outer grouping SELECT. After the query runs, export rows
 * can take the port PIN as their customer PIN.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using System.Data;
using Focus.Masters.DataStructs;
using Focus.TranSettings.BL;
using System.Web;

namespace DradeVel.BL
{
    public partial class BLPreferences
    {
        /// <summary>
        /// Builds and runs one grouped SQL query that returns e-way bill line items for one voucher
        /// type, one row per HSN/product/rate combination of each voucher. Returns null only when
        /// no field mapping list can be read; returns an empty table when the mapping lacks
        /// eTransType or on any exception, with the message copied to strError.
        /// </summary>
        public DataTable GetEWayBillExcelJSONData(int iCompanyId, bool bJSON, int iVoucherType, string sVoucherNo, string sBType, GSTPreferences objPref,
                                                    long iFromdate, long iTodate, string sMETag, string sCustomer, ref string strError, int iExpImpPointPIN = 0,
                                                    bool bPurchase = false, bool bOnline = false, int iShipAddIsASeperateMasterGSTIN = 0, int iEInvEnabled = 0,
                                                    bool bCancelledeInvoice = false)
        {
            // dt is the value returned on every normal path. When the mapping list is empty it is
            // returned unchanged, so the caller gets a table with no columns and no rows rather
            // than null.
            DataTable dt = new DataTable();

            // strError1 receives the messages of the helper lookups made while the query is built.
            // It is copied into the caller's strError only when the query returns no DataSet. On
            // the other paths those messages stay inside this method.
            string strError1 = string.Empty;
            // sbQry receives the final query text in this order: the outer SELECT list, the inner
            // SELECT list, the FROM clause and joins, WHERE, the inner GROUP BY, then the outer
            // GROUP BY and ORDER BY. Anything appended out of that order would produce invalid
            // SQL.
            StringBuilder sbQry = new StringBuilder();
            // strQry gathers the header, party, seller and shipping column expressions. It is
            // spliced into the inner SELECT after the tax and footer columns and before the
            // place-of-supply column, so each fragment added to it must end with a comma.
            StringBuilder strQry = new StringBuilder();
            string strQry1 = string.Empty;
            // Set only when several sections share this voucher type, the first of them has
            // bBTypeselection 0, and the voucher header carries a BusinessTypes field. When set,
            // the per-row business type is read from theader instead of from the party master.
            bool bBTSelectionOnHdrBdyFlds = false;

            // Holds the number of sections mapped to this voucher type. It stays 1 unless more
            // than one section matches. A value above 1 replaces the constant sBType literal in
            // the inner SELECT with a CASE expression that is evaluated per row.
            int iVoucherCount = 1;

            // sCGSTFs collects GROUP BY terms for the tax, footer, place-of-supply and online
            // columns. Each term starts with a comma so it can follow the fixed party columns at
            // the end of the inner GROUP BY.
            string sCGSTFs = string.Empty;
            // sTVal and the four *Input strings hold qualified names of the form table, year id,
            // dot, column. An empty string means the parameter was not mapped, and the later tax
            // branches then fall back to literal zeros or a back-calculated taxable value.
            string sTVal = string.Empty;
            string sCGSTInput = string.Empty;
            string sSGSTInput = string.Empty;
            string sIGSTInput = string.Empty;
            string sCessInput = string.Empty;
            // sVouMasterTables collects the LEFT JOIN clauses behind the aliases used in strQry,
            // such as ststate, stcity, metag, sdtbl, city and cvstate. It is inserted after the
            // fixed joins, so theader, tCore_Data, vmCore_Account and subledger are already in
            // scope when these ON clauses refer to them.
            string sVouMasterTables = string.Empty;
            // Holds the ExpImpPointPIN column expression when that column is deferred. It is
            // appended to strQry after the customer address columns, and stays empty when the
            // literal column was already written straight into strQry.
            string strExpImpPointPIN = string.Empty;

            // Collects the names of outer-query amount columns that are selected without SUM
            // because they are voucher-level. They are appended to the outer GROUP BY, and a name
            // missing there would make the outer SELECT invalid.
            string sSectionFooterFlds = string.Empty;
            // Qualified columns for the footer-style amounts. Each is filled only when its mapping
            // has iHBSFM 3 or 4 and a non-empty sColumn; otherwise the inner SELECT emits a
            // literal 0 under the same alias.
            string sRoundOffFs = string.Empty;
            string sOtherChargesByUserFs = string.Empty;
            string sDiscountByUserFs = string.Empty;
            string sCesNonAdValFs = string.Empty;
            string sStateCESFs = string.Empty;
            string sStateCESNonAdvlAmtFs = string.Empty;

            // Each flag is set when its amount's mapping has iHBSFM 4. A set flag changes three
            // things: the outer query groups on the value instead of summing it, the matching
            // bFooter column is 1, and the footer screen table is joined.
            bool bRoundOffActiveonVou = false;
            bool bOtherCharActiveonVou = false;
            bool bDiscountActiveonVou = false;

            bool bCFSActiveonVou = false;
            bool bStateCESActiveonVou = false;
            bool bStateNonAdvanceCESActiveonVou = false;

            // Becomes true only after the ship-to master table has been resolved and joined as
            // sdtbl. When it stays false, iShipAddIsASeperateMasterGSTIN is reset to 0 later, so
            // no CustGSTIN expression refers to sdtbl without its join.
            bool bShippingAccount = false;

            try
            {
                // The year id is appended to every yearly table name, such as tCore_Header_ or
                // tCore_Data_, and to each mapped table name. All qualified columns built below
                // therefore point at the same year.
                int iYearID = GetiYearID.iYearID;
                // When more than one section is mapped for this voucher type, the business type is
                // resolved per row in SQL (see iVoucherCount). A single section fixes sBType for
                // the whole query.
                List<VoucherMapping> lstVouDet = GetSectionsDataforEwayBill(iCompanyId, ref strError1);

                // A null or empty section list skips business-type resolution, so sBType keeps the
                // caller's value.
                if (lstVouDet != null && lstVouDet.Count > 0)
                {
                    // Only sections mapped to the requested voucher type are kept. If none match,
                    // lstVouDet keeps every section and sBType is left as the caller passed it.
                    if(lstVouDet.Where(x => x.iVoucherType == iVoucherType).Count() > 0)
                    {
                        lstVouDet = lstVouDet.Where(x => x.iVoucherType == iVoucherType).ToList();

                        if (lstVouDet.Count > 1)
                        {
                            // From here on, iVoucherCount above 1 tells the query builder to
                            // compute sBType per row instead of writing one constant.
                            iVoucherCount = lstVouDet.Count;

                            // bBTypeselection is read from the first matching section only. The
                            // BusinessTypes header check runs only when that value converts to 0.
                            if (Convert.ToInt32(lstVouDet[0].bBTypeselection) == 0)
                            {
                                // CheckVoucherHdrBodyFlds is asked whether the voucher type has a
                                // header field named BusinessTypes. The answer decides between
                                // theader.BusinessTypes and the party master's BusinessTypes in
                                // the per-row CASE expression.
                                if (objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVoucherType, "BusinessTypes", 1, ref strError1))
                                {
                                    bBTSelectionOnHdrBdyFlds = true;
                                }
                            }

                            // If the caller gives no business type, EXP is preferred when an
                            // export section has e-way bill enabled. Otherwise sBType stays empty.
                            if (string.IsNullOrWhiteSpace(sBType))
                            {
                                foreach (var ntt in lstVouDet)
                                {
                                    if (ntt.sSectionName == "EXP")
                                    {
                                        if (ntt.bEWaybill == true)
                                        {
                                            // The loop stops at the first EXP section with e-way
                                            // bill enabled. An EXP section without that flag does
                                            // not set sBType.
                                            sBType = "EXP";
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // With exactly one matching section, its name becomes the business
                            // type and replaces whatever the caller passed.
                            sBType = lstVouDet[0].sSectionName;
                        }
                    }
                }

                // This assumes lstVouDet is not null. A null list from GetSectionsDataforEwayBill
                // throws here and is caught as a general error.
                if (lstVouDet.Where(x => x.iVoucherType == iVoucherType).Count() == 1)
                {
                    sBType = lstVouDet.Where(x => x.iVoucherType == iVoucherType).ToList()[0].sSectionName;
                }

                // The mapping lookup uses the resolved sBType. With several sections, no caller
                // value and no enabled EXP section, an empty business type is passed. Any error
                // from this lookup is written straight into the caller's strError.
                List<GSTFieldsMapping> lstVouFldMapping = GetVoucherMappingDatabyVtBt(iCompanyId, iVoucherType, sBType, ref strError);
                // A null mapping list means the lookup failed, and the caller sees null rather
                // than an empty table.
                if (lstVouFldMapping == null) return null;

                // An empty mapping list skips the whole build and falls through to the final
                // return of the empty table created at the start.
                if (lstVouFldMapping.Count() > 0)
                {

                    // Chooses the party source for the whole query. When set, every party column,
                    // join and filter goes through the subledger alias found by tag. Otherwise
                    // vmCore_Account joined on iBookNo is used.
                    bool bSubLedgerEnabled = false;

                    if(objBLGen.IsSubLedgerEnabledOnGST(iCompanyId))
                    {
                        bSubLedgerEnabled = true;
                    }

                    // Online e-way bill status columns are only selected when the voucher actually
                    // has the EWBGenDt header field. Selecting them otherwise would reference
                    // columns that do not exist.
                    if (bOnline)
                    {
                        // The check uses the fixed field name EWBGenDt. When it fails, bOnline is
                        // cleared, and the eight online status columns are left out of both SELECT
                        // lists and both GROUP BY clauses.
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVoucherType, "EWBGenDt", 1, ref strError1))
                        {
                            bOnline = false;
                        }
                    }

                    // Parameter names are trimmed before the exact string comparisons below. Stray
                    // spaces in the configuration would otherwise hide a mapping.
                    lstVouFldMapping.ForEach(x => { x.sFocusFieldName = x.sFocusFieldName.Trim(); x.sParameterName = x.sParameterName.Trim(); });

                    // Each list holds the mapping rows for one parameter name. Only the first row
                    // of each list is read below, so any further rows with the same name have no
                    // effect.
                    List<GSTFieldsMapping> lstCfs = lstVouFldMapping.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt").ToList();
                    // lstCSTFs holds the IGST rate mapping, and lstCSRTFs holds the cess rate
                    // mapping.
                    List<GSTFieldsMapping> lstCSTFs = lstVouFldMapping.Where(x => x.sParameterName == "irt").ToList();
                    List<GSTFieldsMapping> lstCSRTFs = lstVouFldMapping.Where(x => x.sParameterName == "csrt").ToList();
                    // lstTValFs holds the taxable-value mapping. When it is present, the taxable
                    // value is read directly instead of being rebuilt from the tax.
                    List<GSTFieldsMapping> lstTValFs = lstVouFldMapping.Where(x => x.sParameterName == "txval").ToList();
                    // The remaining lists hold the footer-style amounts. Each of them is accepted
                    // only with iHBSFM 3 or 4.
                    List<GSTFieldsMapping> lstRoundOffFs = lstVouFldMapping.Where(x => x.sParameterName == "roundoff").ToList();
                    List<GSTFieldsMapping> lstOtherCharByUserFLst = lstVouFldMapping.Where(x => x.sParameterName == "OtherCharges").ToList();
                    List<GSTFieldsMapping> lstDiscountByUserFLst = lstVouFldMapping.Where(x => x.sParameterName == "Discount").ToList();
                    List<GSTFieldsMapping> lstCNAVFLst = lstVouFldMapping.Where(x => x.sParameterName == "CesNonAdVal").ToList();
                    List<GSTFieldsMapping> lstSCESFLst = lstVouFldMapping.Where(x => x.sParameterName == "StateCes").ToList();
                    List<GSTFieldsMapping> lstSCESNAAFLst = lstVouFldMapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList();

                    // Each mapped field becomes "table" + year id + "." + column, so the table
                    // used matches the current year. A missing crt or srt entry leaves its
                    // string empty.
                    if (lstCfs.Count > 0)
                    {
                        // crt and srt share lstCfs, so each is looked up on its own. A mapping
                        // that has only one of them leaves the other string empty.
                        if (lstCfs.Any(x => x.sParameterName == "crt") && !string.IsNullOrEmpty(lstCfs.Where(x => x.sParameterName == "crt").ToList()[0].sColumn))
                        {
                            // For example, sTableName T, year id 5 and sColumn C give T5.C as the
                            // CGST rate column. The matching amount column is derived later by
                            // replacing Input with Val in this string.
                            sCGSTInput = lstCfs.Where(x => x.sParameterName == "crt").ToList()[0].sTableName + iYearID + "." + lstCfs.Where(x => x.sParameterName == "crt").ToList()[0].sColumn;
                        }

                        // The SGST half is built the same way from the srt entry.
                        if (lstCfs.Any(x => x.sParameterName == "srt") && !string.IsNullOrEmpty(lstCfs.Where(x => x.sParameterName == "srt").ToList()[0].sColumn))
                        {
                            sSGSTInput = lstCfs.Where(x => x.sParameterName == "srt").ToList()[0].sTableName + iYearID + "." + lstCfs.Where(x => x.sParameterName == "srt").ToList()[0].sColumn;
                        }
                    }
                    if (lstCSTFs.Count > 0)
                    {
                        // Only the first irt row is used. A non-empty sIGSTInput makes the query
                        // use one of the two IGST tax branches below.
                        if (!string.IsNullOrEmpty(lstCSTFs.Where(x => x.sParameterName == "irt").ToList()[0].sColumn))
                        {
                            sIGSTInput = lstCSTFs.Where(x => x.sParameterName == "irt").ToList()[0].sTableName + iYearID + "." + lstCSTFs.Where(x => x.sParameterName == "irt").ToList()[0].sColumn;
                        }
                    }
                    if (lstCSRTFs.Count > 0)
                    {
                        // The cess rate column is built the same way. An empty result gives
                        // literal zero Cess and CessAmount columns.
                        if (!string.IsNullOrEmpty(lstCSRTFs.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn))
                        {
                            sCessInput = lstCSRTFs.Where(x => x.sParameterName == "csrt").ToList()[0].sTableName + iYearID + "." + lstCSRTFs.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn;
                        }
                    }
                    if (lstTValFs.Count > 0)
                    {
                        // When this yields a column, TaxableValue is read from its Val form. When
                        // it is empty, the taxable value is rebuilt from the tax amounts in the
                        // inner query.
                        if (!string.IsNullOrEmpty(lstTValFs.Where(x => x.sParameterName == "txval").ToList()[0].sColumn))
                        {
                            sTVal = lstTValFs.Where(x => x.sParameterName == "txval").ToList()[0].sTableName + iYearID + "." + lstTValFs.Where(x => x.sParameterName == "txval").ToList()[0].sColumn;
                        }
                    }
                    if (lstRoundOffFs.Count > 0)
                    {
                        // iHBSFM values 3 and 4 both supply a column. Only 4 marks the value as a
                        // voucher-level footer amount, which changes how the outer query
                        // aggregates it.
                        if (lstRoundOffFs.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 3 ||
                            lstRoundOffFs.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 4)
                        {
                            // A mapping with iHBSFM 4 but no column still sets the footer flag
                            // below. The outer query then groups on a RoundOff column that is a
                            // literal 0.
                            if (!string.IsNullOrEmpty(lstRoundOffFs.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn))
                            {
                                sRoundOffFs = lstRoundOffFs.Where(x => x.sParameterName == "roundoff").ToList()[0].sTableName + iYearID + "." + lstRoundOffFs.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn;
                            }

                            // Only iHBSFM 4 marks the round-off as voucher-level. Value 3 leaves
                            // the flag false, so the amount is summed across lines.
                            if (lstRoundOffFs.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 4)
                            {
                                bRoundOffActiveonVou = true;
                            }
                        }
                    }
                    // Other charges follow the same rule as round-off: iHBSFM 3 gives a per-line
                    // amount that is summed, and 4 gives a voucher-level amount that is grouped
                    // on.
                    if (lstOtherCharByUserFLst.Count > 0)
                    {
                        if (lstOtherCharByUserFLst.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 3 ||
                            lstOtherCharByUserFLst.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(lstOtherCharByUserFLst.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sColumn))
                            {
                                sOtherChargesByUserFs = lstOtherCharByUserFLst.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sTableName + iYearID + "." + lstOtherCharByUserFLst.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sColumn;
                            }

                            if (lstOtherCharByUserFLst.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 4)
                            {
                                bOtherCharActiveonVou = true;
                            }
                        }
                    }
                    // Discount follows the same rule. Its column is read in the inner SELECT
                    // through its Val form.
                    if (lstDiscountByUserFLst.Count > 0)
                    {
                        if (lstDiscountByUserFLst.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 3 ||
                            lstDiscountByUserFLst.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(lstDiscountByUserFLst.Where(x => x.sParameterName == "Discount").ToList()[0].sColumn))
                            {
                                sDiscountByUserFs = lstDiscountByUserFLst.Where(x => x.sParameterName == "Discount").ToList()[0].sTableName + iYearID + "." + lstDiscountByUserFLst.Where(x => x.sParameterName == "Discount").ToList()[0].sColumn;
                            }

                            if (lstDiscountByUserFLst.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 4)
                            {
                                bDiscountActiveonVou = true;
                            }
                        }
                    }
                    // The flag for CesNonAdVal is named bCFSActiveonVou. It drives the CesNonAdVal
                    // grouping and the bFooterCesNonAdVal marker.
                    if (lstCNAVFLst.Count > 0)
                    {
                        if (lstCNAVFLst.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 3 ||
                            lstCNAVFLst.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(lstCNAVFLst.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn))
                            {
                                sCesNonAdValFs = lstCNAVFLst.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sTableName + iYearID + "." + lstCNAVFLst.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn;
                            }

                            if (lstCNAVFLst.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 4)
                            {
                                bCFSActiveonVou = true;
                            }
                        }
                    }
                    // For StateCes both forms of the column are used: the string itself as
                    // StateCesRate and its Val form as StateCesAmt. Only the amount can become
                    // voucher-level.
                    if (lstSCESFLst.Count > 0)
                    {
                        if (lstSCESFLst.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 3 ||
                            lstSCESFLst.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(lstSCESFLst.Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn))
                            {
                                sStateCESFs = lstSCESFLst.Where(x => x.sParameterName == "StateCes").ToList()[0].sTableName + iYearID + "." + lstSCESFLst.Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn;
                            }

                            if (lstSCESFLst.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 4)
                            {
                                bStateCESActiveonVou = true;
                            }
                        }
                    }
                    // StateCesNonAdvlAmt produces only an amount column; no rate is read for it.
                    if (lstSCESNAAFLst.Count > 0)
                    {
                        if (lstSCESNAAFLst.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 3 ||
                            lstSCESNAAFLst.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(lstSCESNAAFLst.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn))
                            {
                                sStateCESNonAdvlAmtFs = lstSCESNAAFLst.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sTableName + iYearID + "." + lstSCESNAAFLst.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn;
                            }

                            if (lstSCESNAAFLst.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 4)
                            {
                                bStateNonAdvanceCESActiveonVou = true;
                            }
                        }
                    }

                    // Holds the header column names for the document and transport fields. A
                    // property left empty makes the builder emit a literal default column under
                    // the same alias.
                    EWayBillHeaderFNames objEWayBillHeaderFNames = new EWayBillHeaderFNames();
                    string strFldsToConvert = string.Empty;
                    if (lstVouFldMapping.Count > 0)
                    {
                        // Without an eTransType mapping the voucher type is not set up for e-way
                        // bills, so an empty table is returned. The later header lookups assume
                        // every listed parameter exists; if one is missing, the [0] index throws.
                        if (lstVouFldMapping.Where(x => x.sParameterName == "eTransType").ToList().Count() == 0)
                        {
                            return new DataTable();
                        }
                        else
                        {
                            // A parameter that is present with an empty sColumn is accepted here.
                            // It later yields the literal default column instead of a read from
                            // theader.
                            objEWayBillHeaderFNames.eTransType = lstVouFldMapping.Where(x => x.sParameterName == "eTransType").ToList()[0].sColumn;
                            objEWayBillHeaderFNames.TransMode = lstVouFldMapping.Where(x => x.sParameterName == "TransMode").ToList()[0].sColumn;
                            objEWayBillHeaderFNames.VehicleNo = lstVouFldMapping.Where(x => x.sParameterName == "EWayBillVehicleNo").ToList()[0].sColumn;
                            objEWayBillHeaderFNames.ApproxKM = lstVouFldMapping.Where(x => x.sParameterName == "ApproxKM").ToList()[0].sColumn;
                            objEWayBillHeaderFNames.EWaybillNo = lstVouFldMapping.Where(x => x.sParameterName == "EWaybillNo").ToList()[0].sColumn;
                            objEWayBillHeaderFNames.TransName = lstVouFldMapping.Where(x => x.sParameterName == "TransName").ToList()[0].sColumn;
                            objEWayBillHeaderFNames.TransId = lstVouFldMapping.Where(x => x.sParameterName == "TransId").ToList()[0].sColumn;
                            objEWayBillHeaderFNames.TransDocNo = lstVouFldMapping.Where(x => x.sParameterName == "TransDocNo").ToList()[0].sColumn;
                            objEWayBillHeaderFNames.TransDate = lstVouFldMapping.Where(x => x.sParameterName == "TransDate").ToList()[0].sColumn;
                            // SupplyType, SubType, DocType and TransactionType each produce a
                            // numeric code column plus one or two text label columns.
                            objEWayBillHeaderFNames.SupplyType = lstVouFldMapping.Where(x => x.sParameterName == "SupplyType").ToList()[0].sColumn;
                            objEWayBillHeaderFNames.SubType = lstVouFldMapping.Where(x => x.sParameterName == "SubType").ToList()[0].sColumn;
                            objEWayBillHeaderFNames.DocType = lstVouFldMapping.Where(x => x.sParameterName == "DocType").ToList()[0].sColumn;
                            objEWayBillHeaderFNames.TransactionType = lstVouFldMapping.Where(x => x.sParameterName == "TransactionType").ToList()[0].sColumn;

                            // Ship-to and dispatch fields are used only if the mapped column
                            // really exists on the voucher header. This keeps the SQL from
                            // referencing a column that is not there.
                            if (lstVouFldMapping.Where(x => x.sParameterName == "ShipToState").Count() > 0)
                            {
                                // The existence check uses the mapped column name itself. A
                                // mapping that points at a field absent from this voucher type
                                // leaves ShipToState empty, so the literal ship-to state columns
                                // are used.
                                if (objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVoucherType, lstVouFldMapping.Where(x => x.sParameterName == "ShipToState").ToList()[0].sColumn, 1, ref strError1))
                                {
                                    objEWayBillHeaderFNames.ShipToState = lstVouFldMapping.Where(x => x.sParameterName == "ShipToState").ToList()[0].sColumn;
                                }
                            }
                            if (lstVouFldMapping.Where(x => x.sParameterName == "ShipToCity").Count() > 0)
                            {
                                if (objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVoucherType, lstVouFldMapping.Where(x => x.sParameterName == "ShipToCity").ToList()[0].sColumn, 1, ref strError1))
                                {
                                    objEWayBillHeaderFNames.ShipToCity = lstVouFldMapping.Where(x => x.sParameterName == "ShipToCity").ToList()[0].sColumn;
                                }
                            }
                            // PIN, dispatch and sub-supply fields follow the same pattern: they
                            // are mapped only when the named field exists on the voucher.
                            if (lstVouFldMapping.Where(x => x.sParameterName == "ShipToPIN").Count() > 0)
                            {
                                if (objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVoucherType, lstVouFldMapping.Where(x => x.sParameterName == "ShipToPIN").ToList()[0].sColumn, 1, ref strError1))
                                {
                                    objEWayBillHeaderFNames.ShipToPin = lstVouFldMapping.Where(x => x.sParameterName == "ShipToPIN").ToList()[0].sColumn;
                                }
                            }
                            if (lstVouFldMapping.Where(x => x.sParameterName == "DispatchFromState").Count() > 0)
                            {
                                if (objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVoucherType, lstVouFldMapping.Where(x => x.sParameterName == "DispatchFromState").ToList()[0].sColumn, 1, ref strError1))
                                {
                                    objEWayBillHeaderFNames.DispatchFromState = lstVouFldMapping.Where(x => x.sParameterName == "DispatchFromState").ToList()[0].sColumn;
                                }
                            }
                            if (lstVouFldMapping.Where(x => x.sParameterName == "DispatchFromCity").Count() > 0)
                            {
                                if (objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVoucherType, lstVouFldMapping.Where(x => x.sParameterName == "DispatchFromCity").ToList()[0].sColumn, 1, ref strError1))
                                {
                                    objEWayBillHeaderFNames.DispatchFromCity = lstVouFldMapping.Where(x => x.sParameterName == "DispatchFromCity").ToList()[0].sColumn;
                                }
                            }
                            if (lstVouFldMapping.Where(x => x.sParameterName == "DispatchFromPIN").Count() > 0)
                            {
                                if (objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVoucherType, lstVouFldMapping.Where(x => x.sParameterName == "DispatchFromPIN").ToList()[0].sColumn, 1, ref strError1))
                                {
                                    objEWayBillHeaderFNames.DispatchFromPin = lstVouFldMapping.Where(x => x.sParameterName == "DispatchFromPIN").ToList()[0].sColumn;
                                }
                            }
                            if (lstVouFldMapping.Where(x => x.sParameterName == "SubSupplyDescription").Count() > 0)
                            {
                                if (objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVoucherType, lstVouFldMapping.Where(x => x.sParameterName == "SubSupplyDescription").ToList()[0].sColumn, 1, ref strError1))
                                {
                                    objEWayBillHeaderFNames.SubSupplyDescription = lstVouFldMapping.Where(x => x.sParameterName == "SubSupplyDescription").ToList()[0].sColumn;
                                }
                            }

                            // ExportType reads theader.ex_tp only for EXP vouchers that also map a
                            // SupplyType. Every other case emits -1.
                            if (sBType == "EXP" && !string.IsNullOrEmpty(objEWayBillHeaderFNames.SupplyType))
                            {
                                strQry.Append("ISNULL(theader.ex_tp,0) ExportType,");
                                strFldsToConvert = strFldsToConvert + " ,theader.ex_tp";
                            }
                            else
                            {
                                // Every branch emits the same aliases with default values. This
                                // keeps the column list identical whatever the configuration,
                                // because the outer SELECT and GROUP BY name them all.
                                strQry.Append("-1 ExportType,");
                            }

                            if (!string.IsNullOrEmpty(objEWayBillHeaderFNames.SupplyType))
                            {
                                strQry.Append("ISNULL(theader." + objEWayBillHeaderFNames.SupplyType + ",0) SupplyTypeCode,CASE WHEN (ISNULL(theader." + objEWayBillHeaderFNames.SupplyType + ",0) = 0) THEN 'I' WHEN (ISNULL(theader." + objEWayBillHeaderFNames.SupplyType + ",0) = 1) THEN 'O' ELSE '' END as SupplyTypeAbbr,CASE WHEN (ISNULL(theader." + objEWayBillHeaderFNames.SupplyType + ",0) = 0) THEN 'Inward' WHEN (ISNULL(theader." + objEWayBillHeaderFNames.SupplyType + ",0) = 1) THEN 'Outward' ELSE '' END as SupplyType,");
                                // Every header column read without aggregation is added to
                                // strFldsToConvert, which later extends the inner GROUP BY.
                                strFldsToConvert = strFldsToConvert + " ,theader." + objEWayBillHeaderFNames.SupplyType;
                            }
                            else
                            {
                                // SupplyTypeCode -1 marks an unmapped supply type, as distinct
                                // from a stored 0.
                                strQry.Append("-1 SupplyTypeCode,'' SupplyTypeAbbr,'' SupplyType,");
                            }

                            if (!string.IsNullOrEmpty(objEWayBillHeaderFNames.SubType))
                            {
                                // SubType codes 0 to 11 map to fixed labels. For example, a stored
                                // 2 gives Export and 9 gives Line Sales. A code above 11 gives an
                                // empty label while SubTypeCode keeps the number.
                                strQry.Append("ISNULL(theader." + objEWayBillHeaderFNames.SubType + ", 0) SubTypeCode, CASE WHEN(ISNULL(theader." + objEWayBillHeaderFNames.SubType + ", 0) = 0) THEN 'Supply' WHEN(ISNULL(theader." + objEWayBillHeaderFNames.SubType + ", 0) = 1) THEN 'Import' WHEN(ISNULL(theader." + objEWayBillHeaderFNames.SubType + ", 0) = 2) THEN 'Export' WHEN(ISNULL(theader." + objEWayBillHeaderFNames.SubType + ", 0) = 3) THEN 'Job Work' WHEN(ISNULL(theader." + objEWayBillHeaderFNames.SubType + ", 0) = 4) THEN 'For Own Use' WHEN(ISNULL(theader." + objEWayBillHeaderFNames.SubType + ", 0) = 5) THEN 'Job work Returns' WHEN(ISNULL(theader." + objEWayBillHeaderFNames.SubType + ", 0) = 6) THEN 'Sales Return' WHEN(ISNULL(theader." + objEWayBillHeaderFNames.SubType + ", 0) = 7) THEN 'Others' WHEN(ISNULL(theader." + objEWayBillHeaderFNames.SubType + ", 0) = 8) THEN 'SKD/CKD' WHEN(ISNULL(theader." + objEWayBillHeaderFNames.SubType + ", 0) = 9) THEN 'Line Sales' WHEN(ISNULL(theader." + objEWayBillHeaderFNames.SubType + ", 0) = 10) THEN 'Recipient  Not Known' WHEN(ISNULL(theader." + objEWayBillHeaderFNames.SubType + ", 0) = 11) THEN 'Exhibition or Fairs' ELSE '' END as SubType,");
                                strFldsToConvert = strFldsToConvert + " ,theader." + objEWayBillHeaderFNames.SubType;
                            }
                            else
                            {
                                strQry.Append("-1 SubTypeCode, '' SubType,");
                            }

                            if (!string.IsNullOrEmpty(objEWayBillHeaderFNames.DocType))
                            {
                                // DocType produces both a short code and a long label for codes 0
                                // to 5. For example, 3 gives CHL and Challan, and a NULL value
                                // reads as 0 and gives INV and Tax Invoice.
                                strQry.Append("ISNULL(theader." + objEWayBillHeaderFNames.DocType + ",0) DocTypeCode,CASE WHEN (ISNULL(theader." + objEWayBillHeaderFNames.DocType + ",0) = 0) THEN 'INV' WHEN (ISNULL(theader." + objEWayBillHeaderFNames.DocType + ",0) = 1) THEN 'BIL' WHEN (ISNULL(theader." + objEWayBillHeaderFNames.DocType + ",0) = 2) THEN 'BOE' WHEN (ISNULL(theader." + objEWayBillHeaderFNames.DocType + ",0) = 3) THEN 'CHL' WHEN (ISNULL(theader." + objEWayBillHeaderFNames.DocType + ",0) = 4) THEN 'CNT' WHEN (ISNULL(theader." + objEWayBillHeaderFNames.DocType + ",0) = 5) THEN 'OTH' ELSE '' END as DocTypeAbbr,CASE WHEN(ISNULL(theader." + objEWayBillHeaderFNames.DocType + ", 0) = 0) THEN 'Tax Invoice' WHEN(ISNULL(theader." + objEWayBillHeaderFNames.DocType + ", 0) = 1) THEN 'Bill of Supply' WHEN(ISNULL(theader." + objEWayBillHeaderFNames.DocType + ", 0) = 2) THEN 'Bill of Entry' WHEN(ISNULL(theader." + objEWayBillHeaderFNames.DocType + ", 0) = 3) THEN 'Challan' WHEN(ISNULL(theader." + objEWayBillHeaderFNames.DocType + ", 0) = 4) THEN 'Credit Note' WHEN(ISNULL(theader." + objEWayBillHeaderFNames.DocType + ", 0) = 5) THEN 'Others' ELSE '' END as DocType,");
                                strFldsToConvert = strFldsToConvert + " ,theader." + objEWayBillHeaderFNames.DocType;
                            }
                            else
                            {
                                strQry.Append("-1 DocTypeCode,'' DocTypeAbbr,'' DocType,");
                            }

                            if (!string.IsNullOrEmpty(objEWayBillHeaderFNames.TransactionType))
                            {
                                // TransactionType codes start at 1. A NULL or 0 value falls
                                // through to an empty label while TransactionTypeCode reports 0.
                                strQry.Append("ISNULL(theader." + objEWayBillHeaderFNames.TransactionType + ",0) TransactionTypeCode,CASE WHEN (ISNULL(theader." + objEWayBillHeaderFNames.TransactionType + ",0) = 1) THEN 'Regular' WHEN (ISNULL(theader." + objEWayBillHeaderFNames.TransactionType + ",0) = 2) THEN 'Bill To-Ship To' WHEN (ISNULL(theader." + objEWayBillHeaderFNames.TransactionType + ",0) = 3) THEN 'Bill From-Ship From' WHEN (ISNULL(theader." + objEWayBillHeaderFNames.TransactionType + ",0) = 4) THEN 'Combination of 2 and 3' ELSE '' END as TransactionType,");
                                strFldsToConvert = strFldsToConvert + " ,theader." + objEWayBillHeaderFNames.TransactionType;
                            }
                            else
                            {
                                // The unmapped default is 0 here, not -1 as for the other code
                                // columns.
                                strQry.Append("0 TransactionTypeCode,'' TransactionType,");
                            }

                            if (!string.IsNullOrEmpty(objEWayBillHeaderFNames.ShipToState))
                            {
                                // The ststate alias looks up the ship-to state master by the id
                                // stored in the header, to obtain its TIN.
                                sVouMasterTables = sVouMasterTables + " LEFT JOIN vmCore_State ststate ON ststate.iMasterId = theader." + objEWayBillHeaderFNames.ShipToState;

                                // sShipToState is filled by dbo.fGST_GetPOS only when the TIN is
                                // above 0. The code column maps an empty TIN to 0 and otherwise
                                // passes the TIN through.
                                strQry.Append("ISNULL(theader." + objEWayBillHeaderFNames.ShipToState + ",0) iShipToState,CASE WHEN (ISNULL(ststate.TIN,0) > 0) THEN dbo.fGST_GetPOS(ststate.TIN) ELSE '' END AS sShipToState,CASE WHEN (ISNULL(ststate.TIN, 0) = '') THEN 0 ELSE ISNULL(ststate.TIN, 0) END as sShipToStateCode,");

                                // Both the header column and ststate.TIN go into the GROUP BY
                                // because the inner SELECT reads both without aggregation.
                                strFldsToConvert = strFldsToConvert + " ,theader." + objEWayBillHeaderFNames.ShipToState + ",ststate.TIN";
                            }
                            else
                            {
                                strQry.Append("0 iShipToState,'' sShipToState,0 sShipToStateCode,");
                            }
                            if (!string.IsNullOrEmpty(objEWayBillHeaderFNames.ShipToCity))
                            {
                                strError1 = string.Empty;
                                // A city field can be linked to a master, in which case the name
                                // is read from that master's table. If it is a plain text field,
                                // it is read directly.
                                int iMasterId = objBLGen.GetFieldMasterLink(iCompanyId, objEWayBillHeaderFNames.ShipToCity, ref strError1);

                                // GetFieldMasterLink returns a master id for a master-linked
                                // field. A result of 0 or less means a plain text field, which is
                                // read from theader as stored.
                                if(iMasterId > 0)
                                {
                                    strError1 = string.Empty;
                                    string strTableName = objBLGen.GetMasterTableName(iCompanyId, iMasterId, ref strError1);
                                    // If the master's table name cannot be resolved, the city
                                    // column is an empty string and no join is added, so stcity is
                                    // never referenced without its join.
                                    if(!string.IsNullOrEmpty(strTableName))
                                    {
                                        // The join matches the master id stored in the header
                                        // against the master table's iMasterId, and that table's
                                        // sName supplies the city text.
                                        sVouMasterTables = sVouMasterTables + " LEFT JOIN " + strTableName + " stcity ON stcity.iMasterId = theader." + objEWayBillHeaderFNames.ShipToCity;
                                        strQry.Append("ISNULL(stcity.sName,'') sShipToCity,");

                                        strFldsToConvert = strFldsToConvert + " ,stcity.sName";
                                    }
                                    else
                                    {
                                        strQry.Append("'' sShipToCity,");
                                    }
                                }
                                else
                                {
                                    // A plain-text city field is read straight from the header,
                                    // with NULL turned into an empty string.
                                    strQry.Append("ISNULL(theader." + objEWayBillHeaderFNames.ShipToCity + ",'') sShipToCity,");

                                    strFldsToConvert = strFldsToConvert + " ,theader." + objEWayBillHeaderFNames.ShipToCity;
                                }
                            }
                            else
                            {
                                strQry.Append("'' sShipToCity,");
                            }
                            if (!string.IsNullOrEmpty(objEWayBillHeaderFNames.ShipToPin))
                            {
                                // The ship-to PIN is passed through as stored, with NULL read as
                                // 0. When it is unmapped, the column is an empty string instead.
                                strQry.Append("ISNULL(theader." + objEWayBillHeaderFNames.ShipToPin + ", 0) sShipToPin,");

                                strFldsToConvert = strFldsToConvert + " ,theader." + objEWayBillHeaderFNames.ShipToPin;
                            }
                            else
                            {
                                strQry.Append("'' sShipToPin,");
                            }
                            if (!string.IsNullOrEmpty(objEWayBillHeaderFNames.DispatchFromState))
                            {
                                // The dfstate alias mirrors ststate for the dispatch-from state
                                // and uses the same TIN rules for the name and code columns.
                                sVouMasterTables = sVouMasterTables + " LEFT JOIN vmCore_State dfstate  ON dfstate.iMasterId = theader." + objEWayBillHeaderFNames.DispatchFromState;

                                strQry.Append("ISNULL(theader." + objEWayBillHeaderFNames.DispatchFromState + ",0) iDispatchFromState,CASE WHEN (ISNULL(dfstate.TIN,0) > 0) THEN dbo.fGST_GetPOS(dfstate.TIN) ELSE '' END AS sDispatchFromState,CASE WHEN (ISNULL(dfstate.TIN, 0) = '') THEN 0 ELSE ISNULL(dfstate.TIN, 0) END as sDispatchFromStateCode,");

                                // dfstate.TIN is grouped on because both dispatch state columns
                                // read it without aggregation.
                                strFldsToConvert = strFldsToConvert + " ,theader." + objEWayBillHeaderFNames.DispatchFromState + ",dfstate.TIN";
                            }
                            else
                            {
                                strQry.Append("0 iDispatchFromState,'' sDispatchFromState,0 sDispatchFromStateCode,");
                            }
                            if (!string.IsNullOrEmpty(objEWayBillHeaderFNames.DispatchFromCity))
                            {
                                strError1 = string.Empty;
                                // The dispatch city follows the ship-to city rules. A
                                // master-linked field is joined through its master table as
                                // dfcity; otherwise the header text is read.
                                int iMasterId = objBLGen.GetFieldMasterLink(iCompanyId, objEWayBillHeaderFNames.DispatchFromCity, ref strError1);

                                if (iMasterId > 0)
                                {
                                    strError1 = string.Empty;
                                    string strTableName = objBLGen.GetMasterTableName(iCompanyId, iMasterId, ref strError1);
                                    if (!string.IsNullOrEmpty(strTableName))
                                    {
                                        sVouMasterTables = sVouMasterTables + " LEFT JOIN " + strTableName + " dfcity ON dfcity.iMasterId = theader." + objEWayBillHeaderFNames.DispatchFromCity;
                                        strQry.Append("ISNULL(dfcity.sName,'') sDispatchFromCity,");

                                        strFldsToConvert = strFldsToConvert + " ,dfcity.sName";
                                    }
                                    else
                                    {
                                        strQry.Append("'' sDispatchFromCity,");
                                    }
                                }
                                else
                                {
                                    strQry.Append("ISNULL(theader." + objEWayBillHeaderFNames.DispatchFromCity + ",'') sDispatchFromCity,");

                                    strFldsToConvert = strFldsToConvert + " ,theader." + objEWayBillHeaderFNames.DispatchFromCity;
                                }
                            }
                            else
                            {
                                strQry.Append("'' sDispatchFromCity,");
                            }
                            if (!string.IsNullOrEmpty(objEWayBillHeaderFNames.DispatchFromPin))
                            {
                                // The dispatch PIN, like the ship-to PIN, is read with NULL turned
                                // into 0.
                                strQry.Append("ISNULL(theader." + objEWayBillHeaderFNames.DispatchFromPin + ", 0) sDispatchFromPin,");

                                strFldsToConvert = strFldsToConvert + " ,theader." + objEWayBillHeaderFNames.DispatchFromPin;
                            }
                            else
                            {
                                strQry.Append("'' sDispatchFromPin,");
                            }
                            if (!string.IsNullOrEmpty(objEWayBillHeaderFNames.TransMode))
                            {
                                // Transport mode codes map to labels: 0 NA, 1 Road, 2 Rail, 3 Air,
                                // 4 Ship, 5 Road and 6 Ship. Any other value gives NULL, because
                                // this CASE has no ELSE.
                                strQry.Append("ISNULL(theader." + objEWayBillHeaderFNames.TransMode + ",0) TransModeCode,CASE WHEN (ISNULL(theader." + objEWayBillHeaderFNames.TransMode + ",0) = 0) THEN 'NA' WHEN (ISNULL(theader." + objEWayBillHeaderFNames.TransMode + ",0) = 1) THEN 'Road' WHEN(ISNULL(theader." + objEWayBillHeaderFNames.TransMode + ", 0) = 2) THEN 'Rail' WHEN(ISNULL(theader." + objEWayBillHeaderFNames.TransMode + ", 0) = 3) THEN 'Air' WHEN(ISNULL(theader." + objEWayBillHeaderFNames.TransMode + ", 0) = 4) THEN 'Ship' WHEN (ISNULL(theader." + objEWayBillHeaderFNames.TransMode + ", 0) = 5) THEN 'Road' WHEN (ISNULL(theader." + objEWayBillHeaderFNames.TransMode + ", 0) = 6) THEN 'Ship' END as TransMode, ");
                                // vehicleType depends on bJSON. Code 1 gives R or Regular, codes 5
                                // and 6 give O or ODC, and every other code gives an empty string.
                                // For example, mode 5 in a JSON request yields TransMode Road and
                                // vehicleType O.
                                strQry.Append("CASE WHEN (ISNULL(theader." + objEWayBillHeaderFNames.TransMode + ",0) = 1) THEN '" + (bJSON ? "R" : "Regular") + "' WHEN(ISNULL(theader." + objEWayBillHeaderFNames.TransMode + ", 0) = 5) THEN '" + (bJSON ? "O" : "ODC") + "' WHEN(ISNULL(theader." + objEWayBillHeaderFNames.TransMode + ", 0) = 6) THEN '" + (bJSON ? "O" : "ODC") + "' ELSE '' END as vehicleType, ");

                                strFldsToConvert = strFldsToConvert + " ,theader." + objEWayBillHeaderFNames.TransMode + ",theader." + objEWayBillHeaderFNames.TransMode;
                            }
                            else
                            {
                                // TransModeCode -1 marks an unmapped transport mode.
                                strQry.Append("-1 TransModeCode,'' TransMode,'' vehicleType, ");
                            }
                            if (!string.IsNullOrEmpty(objEWayBillHeaderFNames.ApproxKM))
                            {
                                // ApproxKM is passed through with NULL read as 0. In the outer
                                // query it is grouped on, not summed.
                                strQry.Append("ISNULL(theader." + objEWayBillHeaderFNames.ApproxKM + ", 0) ApproxKM,");
                                strFldsToConvert = strFldsToConvert + " ,theader." + objEWayBillHeaderFNames.ApproxKM;
                            }
                            else
                            {
                                strQry.Append("0 ApproxKM,");
                            }
                            if (!string.IsNullOrEmpty(objEWayBillHeaderFNames.TransName))
                            {
                                int iNum = -1;
                                // A numeric TransName is treated as a tag index into the data tags
                                // table, and the name is taken from that master. A non-numeric
                                // value is a header column name.
                                if (Int32.TryParse(objEWayBillHeaderFNames.TransName, out iNum))
                                {
                                    // The numeric TransName also serves as the master id whose
                                    // table supplies the name. For example, TransName 7 joins
                                    // tntbl on tntag.iTag7 and reads tntbl.sName.
                                    string sMTbl = objBLGen.GetMasterTableName(iCompanyId, Convert.ToInt32(objEWayBillHeaderFNames.TransName), ref strError1);

                                    // A value of 0 or less, or a table that cannot be resolved,
                                    // gives an empty TransName and adds no join.
                                    if (iNum > 0 && !string.IsNullOrWhiteSpace(sMTbl))
                                    {

                                        // This join is per line through iBodyId. Lines of one
                                        // voucher that carry different transporter tags therefore
                                        // produce separate output rows, because TransName is
                                        // grouped on.
                                        sVouMasterTables = sVouMasterTables + " LEFT JOIN tCore_Data_Tags_" + iYearID.ToString() + " tntag ON (tntag.iBodyId = tCore_Data_" + iYearID.ToString() + ".iBodyId)";
                                        sVouMasterTables = sVouMasterTables + " LEFT JOIN " + sMTbl + " tntbl ON tntbl.iMasterId = tntag.iTag" + Convert.ToInt32(objEWayBillHeaderFNames.TransName).ToString();
                                        strQry.Append("ISNULL(tntbl.sName,'') TransName,");
                                        strFldsToConvert = strFldsToConvert + " ,tntbl.sName";
                                    }
                                    else
                                    {
                                        strQry.Append("'' TransName,");
                                    }
                                }
                                else
                                {
                                    // A non-numeric TransName is used directly as a header column
                                    // name.
                                    strQry.Append("ISNULL(theader." + objEWayBillHeaderFNames.TransName + ",'') TransName,");
                                    strFldsToConvert = strFldsToConvert + " ,theader." + objEWayBillHeaderFNames.TransName;
                                }
                            }
                            else
                            {
                                strQry.Append("'' TransName,");
                            }
                            if (!string.IsNullOrEmpty(objEWayBillHeaderFNames.TransId))
                            {
                                // Transporter id and document number are read as text, with NULL
                                // turned into an empty string.
                                strQry.Append("ISNULL(theader." + objEWayBillHeaderFNames.TransId + ",'') TransId,");
                                strFldsToConvert = strFldsToConvert + " ,theader." + objEWayBillHeaderFNames.TransId;
                            }
                            else
                            {
                                strQry.Append("'' TransId,");
                            }
                            if (!string.IsNullOrEmpty(objEWayBillHeaderFNames.TransDocNo))
                            {
                                strQry.Append("ISNULL(theader." + objEWayBillHeaderFNames.TransDocNo + ",'') TransDocNo,");
                                strFldsToConvert = strFldsToConvert + " ,theader." + objEWayBillHeaderFNames.TransDocNo;
                            }
                            else
                            {
                                strQry.Append("'' TransDocNo,");
                            }
                            if (!string.IsNullOrEmpty(objEWayBillHeaderFNames.TransDate))
                            {
                                // The stored integer date is converted through dbo.fGST_IntToDate
                                // and style 105, then rebuilt as dd/mm/yyyy with two-digit
                                // padding. For example, day 5 and month 3 give 05/03 followed by
                                // the four-digit year. A value of 0 or NULL gives an empty string.
                                strQry.Append("CASE WHEN (ISNULL(theader." + objEWayBillHeaderFNames.TransDate + ",0) > 0) THEN RIGHT('0' + CONVERT(VARCHAR(2), DATEPART(DD, CONVERT(datetime, dbo.fGST_IntToDate(theader." + objEWayBillHeaderFNames.TransDate + "), 105))), 2) " +
                                                    "+'/' + RIGHT('0' + CONVERT(VARCHAR(2), DATEPART(MM, CONVERT(datetime, dbo.fGST_IntToDate(theader." + objEWayBillHeaderFNames.TransDate + "), 105))), 2) + '/' + " +
                                                    "CAST(DATEPART(YEAR, CONVERT(datetime, dbo.fGST_IntToDate(theader." + objEWayBillHeaderFNames.TransDate + "), 105)) AS VARCHAR(4)) ELSE '' END as TransDate");
                                // iTransDate carries the raw stored integer next to the formatted
                                // text, or 0 when the value is NULL.
                                strQry.Append(",ISNULL(theader." + objEWayBillHeaderFNames.TransDate + ",0) iTransDate,");
                                strFldsToConvert = strFldsToConvert + " ,theader." + objEWayBillHeaderFNames.TransDate;
                            }
                            else
                            {
                                // The TransDate literal has no trailing comma; the next Append
                                // supplies it before iTransDate.
                                strQry.Append("'' TransDate");
                                strQry.Append(",0 iTransDate,");
                            }
                            if (!string.IsNullOrEmpty(objEWayBillHeaderFNames.VehicleNo))
                            {
                                // The vehicle number, e-way bill number and sub-supply description
                                // are read as text, with NULL turned into an empty string.
                                strQry.Append("ISNULL(theader." + objEWayBillHeaderFNames.VehicleNo + ",'') VehicleNo,");
                                strFldsToConvert = strFldsToConvert + " ,theader." + objEWayBillHeaderFNames.VehicleNo;
                            }
                            else
                            {
                                strQry.Append("'' VehicleNo,");
                            }
                            if (!string.IsNullOrEmpty(objEWayBillHeaderFNames.EWaybillNo))
                            {
                                strQry.Append("ISNULL(theader." + objEWayBillHeaderFNames.EWaybillNo + ",'') EWayBillNo,");
                                strFldsToConvert = strFldsToConvert + " ,theader." + objEWayBillHeaderFNames.EWaybillNo;
                            }
                            else
                            {
                                strQry.Append("'' EWayBillNo,");
                            }
                            if (!string.IsNullOrEmpty(objEWayBillHeaderFNames.SubSupplyDescription))
                            {
                                strQry.Append("ISNULL(theader." + objEWayBillHeaderFNames.SubSupplyDescription + ",'') SubSupplyDescription,");
                                strFldsToConvert = strFldsToConvert + " ,theader." + objEWayBillHeaderFNames.SubSupplyDescription;
                            }
                            else
                            {
                                strQry.Append("'' SubSupplyDescription,");
                            }
                        }
                    }

                    // Set when ExpImpPointPIN is a real column or a deferred literal. After the
                    // query it triggers copying that value into CustPIN for rows whose sBType is
                    // EXP.
                    bool bExpImpPointPIN = false;

                    // The port PIN applies only to export and import. The tag-based master takes
                    // precedence over the session flag, and the session is read only when running
                    // inside ASP.NET.
                    if (sBType == "EXP" || sBType == "IMP")
                    {
                        if (iExpImpPointPIN > 0)
                        {
                            // The flag is set before the table lookup, so the PIN copy after the
                            // query runs even when the table cannot be resolved.
                            bExpImpPointPIN = true;

                            // iExpImpPointPIN is used as a master id. Its table is joined through
                            // the line's tag row at the tag column with the same number; for
                            // example, 12 joins expimptbl on expimptag.iTag12.
                            string sMTblNm = objBLGen.GetMasterTableName(iCompanyId, iExpImpPointPIN, ref strError1);

                            if (!string.IsNullOrWhiteSpace(sMTblNm))
                            {
                                sVouMasterTables = sVouMasterTables + " LEFT JOIN tCore_Data_Tags_" + iYearID.ToString() + " expimptag ON (expimptag.iBodyId = tCore_Data_" + iYearID.ToString() + ".iBodyId)";
                                sVouMasterTables = sVouMasterTables + " LEFT JOIN " + sMTblNm + " expimptbl ON expimptbl.iMasterId = expimptag.iTag" + iExpImpPointPIN.ToString();

                                // The PIN is read from the master's PIN column, with NULL turned
                                // into an empty string.
                                strExpImpPointPIN = "ISNULL(expimptbl.PIN,'') ExpImpPointPIN,";
                                strFldsToConvert = strFldsToConvert + " ,expimptbl.PIN";
                            }
                            else
                            {
                                // This literal is kept in strExpImpPointPIN and appended later
                                // with the party columns. The other branches append directly to
                                // strQry, so both paths end up adding the column.
                                strExpImpPointPIN = "'0' ExpImpPointPIN,";
                            }
                        }
                        else if (HttpRuntime.AppDomainAppId != null && HttpContext.Current != null && HttpContext.Current.Session != null && HttpContext.Current.Session["bValreNix_Version"] != null)
                        {
                            // The session value goes through Convert.ToBoolean, so it must be a
                            // bool or a text such as True or False. Any other value throws and
                            // ends in the general catch.
                            bool bValreNix_Version = Convert.ToBoolean(HttpContext.Current.Session["bValreNix_Version"]);

                            if (bValreNix_Version)
                            {
                                bExpImpPointPIN = true;

                                // When the session flag is true, the PIN comes from a fixed header
                                // column named ExpImpPointPin, not from a tag master.
                                strExpImpPointPIN = "ISNULL(theader.ExpImpPointPin,'') ExpImpPointPIN,";
                                strFldsToConvert = strFldsToConvert + " ,theader.ExpImpPointPin";
                            }
                            else
                            {
                                // A false session flag writes the literal straight into strQry and
                                // leaves strExpImpPointPIN empty, so the later append adds
                                // nothing.
                                strQry.Append("'0' ExpImpPointPIN,");
                            }
                        }
                        else
                        {
                            strQry.Append("'0' ExpImpPointPIN,");
                        }
                    }
                    else
                    {
                        // Vouchers other than EXP and IMP always get the literal '0' port PIN, and
                        // the PIN copy after the query is skipped.
                        strQry.Append("'0' ExpImpPointPIN,");
                    }

                    if (objPref != null)
                    {
                        GSTIntegration objGSTInteg = new GSTIntegration();
                        // objGSTInteg supplies the seller's address lines and city. It is fetched
                        // before the branch, but only the fixed-value branch reads it.
                        objGSTInteg = GetIntegrationDetails(iCompanyId, ref strError1);

                        // A non-negative iTag means seller details come per row from a tag master.
                        // Otherwise the fixed preference values are embedded as literals, with
                        // single quotes doubled.
                        if (objPref.iTag > -1)
                        {
                            // objPref.iTag is treated as a master id. That master is joined on the
                            // line's iFaTag, so each line's seller details come from the matching
                            // master row.
                            string strMTbl = objBLGen.GetMasterTableName(iCompanyId, objPref.iTag, ref strError1);
                            if (!string.IsNullOrWhiteSpace(strMTbl))
                            {
                                sVouMasterTables = sVouMasterTables + " left join " + strMTbl + " metag  on metag.iMasterId = tCore_Data_" + iYearID.ToString() + ".iFaTag";
                                sVouMasterTables = sVouMasterTables + " LEFT JOIN vmCore_City mecity  ON mecity.iMasterId = metag.iCity ";

                                // GSTIN, name, both address lines and PIN are read from metag,
                                // with NULL turned into empty strings.
                                strQry.Append("ISNULL(metag.GSTIN,'') PrefGSTIN,ISNULL(metag.CompanyName,'') PrefCompName,ISNULL(metag.Address,'') PrefAddress1,ISNULL(metag.Address1,'') PrefAddress2,ISNULL(metag.PIN,'') PrefPIN,");

                                // mecity turns metag.iCity into a city name through vmCore_City.
                                strQry.Append("ISNULL(mecity.sName,'') PrefCity,");
                                
                                // The state code comes from a subquery on vmCore_State keyed by
                                // metag.StateName. PrefStateName stays blank when that id is 0 or
                                // NULL; otherwise the TIN is passed to dbo.fGST_GetPOS.
                                strQry.Append("ISNULL((select TIN from vmCore_State where iMasterId = metag.StateName), 0) PrefStateCode,CASE WHEN (ISNULL(metag.StateName,0) > 0) THEN dbo.fGST_GetPOS((select TIN from vmCore_State where iMasterId = metag.StateName)) ELSE '' END AS PrefStateName,");

                                // Every metag and mecity column used above is grouped on, since
                                // the inner SELECT reads them without aggregation.
                                strFldsToConvert = strFldsToConvert + " ,metag.GSTIN,metag.CompanyName,metag.Address,metag.Address1,metag.PIN,metag.StateName";
                                strFldsToConvert = strFldsToConvert + " ,mecity.sName";
                            }
                            else
                            {
                                // When the tag master cannot be resolved, all eight seller columns
                                // become empty literals.
                                strQry.Append("'' PrefGSTIN,'' PrefCompName,'' PrefAddress1,'' PrefAddress2,'' PrefCity,'' PrefPIN,'' PrefStateCode,'' PrefStateName,");
                            }
                        }
                        else
                        {
                            // Preference text is embedded as a quoted literal with each single
                            // quote doubled; for example, A'B becomes A''B inside the SQL. A null
                            // value becomes an empty literal.
                            strQry.Append("ISNULL('" + (objPref.sGSTIN ?? "").Replace("'", "''") + "','') PrefGSTIN,");
                            strQry.Append("ISNULL('" + (objPref.sCompanyName ?? "").Replace("'", "''") + "','') PrefCompName,");
                            // The address lines come from the integration details, not from
                            // objPref, and are quoted the same way.
                            strQry.Append("ISNULL('" + (objGSTInteg.sAddress ?? "").Replace("'", "''") + "','') PrefAddress1,");
                            strQry.Append("ISNULL('" + (objGSTInteg.sAddress1 ?? "").Replace("'", "''") + "','') PrefAddress2,");

                            int iChkVal = -1;
                            // objGSTInteg.iCity is turned into text and parsed back. A value that
                            // does not parse, or that is 0 or less, leaves PrefCity blank and adds
                            // no city join.
                            if (Int32.TryParse(objGSTInteg.iCity.ToString(), out iChkVal))
                            {
                                if (iChkVal > 0)
                                {
                                    // This join has no alias and a constant key, so every row
                                    // receives the same city name from vmCore_City.
                                    sVouMasterTables = sVouMasterTables + " LEFT JOIN vmCore_City  ON vmCore_City.iMasterId = " + iChkVal.ToString() + " ";

                                    strQry.Append("ISNULL(vmCore_City.sName,'') PrefCity,");

                                    strFldsToConvert = strFldsToConvert + " ,vmCore_City.sName";
                                }
                                else
                                {
                                    strQry.Append("'' PrefCity,");
                                }
                            }
                            else
                            {
                                strQry.Append("'' PrefCity,");
                            }

                            // The PIN is quoted like the other preference text.
                            strQry.Append("ISNULL('" + (objPref.sPIN ?? "").Replace("'", "''") + "','') PrefPIN,");

                            // sStateCode is written into the SQL as a bare value, so it is read as
                            // a number. The same value gives both PrefStateCode and, through
                            // dbo.fGST_GetPOS when above 0, PrefStateName.
                            strQry.Append("ISNULL(" + objPref.sStateCode + ",0) PrefStateCode,CASE WHEN (ISNULL(" + objPref.sStateCode + ",0) > 0) THEN dbo.fGST_GetPOS(" + objPref.sStateCode + ") ELSE '' END AS PrefStateName,");
                        }
                    }
                    else
                    {
                        // With no preferences, the seller columns are empty literals.
                        strQry.Append("'' PrefGSTIN,'' PrefCompName,'' PrefAddress1,'' PrefAddress2,'' PrefPIN,'' PrefStateCode,'' PrefStateName,");
                    }

                    int iShippingDetails = 0, iShipAddIsASeperateMaster = -1;

                    // objPref is dereferenced here without the null check used above, so a null
                    // preference throws here and returns an empty table.
                    iShippingDetails = objPref.iShippingDetails;
                    iShipAddIsASeperateMaster = objPref.iShipAddIsASeperateMaster;

                    // When shipping details come from the ledger through a separate master, a
                    // master row with code 'NA' means no separate ship-to address, and the party's
                    // own address is used instead.
                    if (iShippingDetails == (int)ShippingDetailsToGetFrom.Ledger && iShipAddIsASeperateMaster > 0)
                    {
                        // The ship-to master is joined through the line's tag row at the tag
                        // column numbered by the master id; for example, master 9 joins sdtbl on
                        // sdtag.iTag9.
                        string sMTbl = objBLGen.GetMasterTableName(iCompanyId, iShipAddIsASeperateMaster, ref strError1);

                        if (!string.IsNullOrWhiteSpace(sMTbl))
                        {
                            bShippingAccount = true;

                            sVouMasterTables = sVouMasterTables + " LEFT JOIN tCore_Data_Tags_" + iYearID.ToString() + " sdtag ON (sdtag.iBodyId = tCore_Data_" + iYearID.ToString() + ".iBodyId)";
                            sVouMasterTables = sVouMasterTables + " LEFT JOIN " + sMTbl + " sdtbl ON sdtbl.iMasterId = sdtag.iTag" + iShipAddIsASeperateMaster.ToString();

                            // For rows whose master code is NA, the address and PIN fall back to
                            // the sub-ledger when it is enabled, otherwise to the account master.
                            // CustAddress2 is blank for NA rows in both cases.
                            if (bSubLedgerEnabled)
                            {
                                strQry.Append("CASE WHEN (ISNULL(sdtbl.sCode,'') = 'NA') THEN (ISNULL(subledger.sAddress,'')) ELSE (ISNULL(sdtbl.ShippingAddress1,'')) END as CustAddress1,");
                                strQry.Append("CASE WHEN (ISNULL(sdtbl.sCode,'') = 'NA') THEN ('') ELSE (ISNULL(sdtbl.ShippingAddress2,'')) END as CustAddress2,");

                                strQry.Append("CASE WHEN (ISNULL(sdtbl.sCode,'') = 'NA') THEN (ISNULL(subledger.sPin,'')) ELSE (ISNULL(sdtbl.PIN,'')) END as CustPIN,");
                                // Both the fallback PIN and the master PIN are grouped on, because
                                // the CASE expressions read them unaggregated.
                                strFldsToConvert = strFldsToConvert + " ,subledger.sPin,sdtbl.PIN";
                            }
                            else
                            {
                                strQry.Append("CASE WHEN (ISNULL(sdtbl.sCode,'') = 'NA') THEN (ISNULL(vmCore_Account.sAddress,'')) ELSE (ISNULL(sdtbl.ShippingAddress1,'')) END as CustAddress1,");
                                strQry.Append("CASE WHEN (ISNULL(sdtbl.sCode,'') = 'NA') THEN ('') ELSE (ISNULL(sdtbl.ShippingAddress2,'')) END as CustAddress2,");

                                strQry.Append("CASE WHEN (ISNULL(sdtbl.sCode,'') = 'NA') THEN (ISNULL(vmCore_Account.sPin,'')) ELSE (ISNULL(sdtbl.PIN,'')) END as CustPIN,");
                                strFldsToConvert = strFldsToConvert + " ,vmCore_Account.sPin,sdtbl.PIN";
                            }

                            strError1 = string.Empty;
                            // GetMasterFieldMasterLink tells whether the ship-to master's City
                            // field is itself a master link. If it is, the name comes from
                            // vmCore_City through sdtblcity; otherwise the stored text is used.
                            int iMasterId = objBLGen.GetMasterFieldMasterLink(iCompanyId, iShipAddIsASeperateMaster, "City", ref strError1);
                            if(iMasterId > 0)
                            {
                                sVouMasterTables = sVouMasterTables + " LEFT JOIN vmCore_City sdtblcity  ON sdtblcity.iMasterId = sdtbl.City ";

                                // For NA rows the city comes from alias city, which is joined
                                // further down against the party's own city. Both the sdtblcity
                                // join and the city join must therefore be present together.
                                strQry.Append("CASE WHEN (ISNULL(sdtbl.sCode,'') = 'NA') THEN (ISNULL(city.sName,'')) ELSE (ISNULL(sdtblcity.sName,'')) END as CustCity,");

                                strFldsToConvert = strFldsToConvert + " ,sdtblcity.sName";
                            }
                            else
                            {
                                strQry.Append("CASE WHEN (ISNULL(sdtbl.sCode,'') = 'NA') THEN (ISNULL(city.sName,'')) ELSE (ISNULL(sdtbl.City,'')) END as CustCity,");
                                strFldsToConvert = strFldsToConvert + " ,sdtbl.City";
                            }

                            // The state alias here is the ship-to master's state. acctsdtblstate,
                            // joined below, is the party's state and is used for NA rows.
                            sVouMasterTables = sVouMasterTables + " LEFT JOIN vmCore_State state  ON state.iMasterId = sdtbl.StateName ";


                            if (bSubLedgerEnabled)
                            {
                                // These joins give the NA fallback its city and state from the
                                // sub-ledger's iCity and GSTStateName.
                                sVouMasterTables = sVouMasterTables + " LEFT JOIN vmCore_City city ON city.iMasterId = subledger.iCity ";
                                sVouMasterTables = sVouMasterTables + " LEFT JOIN vmCore_State acctsdtblstate ON acctsdtblstate.iMasterId = subledger.GSTStateName ";
                                strFldsToConvert = strFldsToConvert + " ,subledger.sAddress,city.sName,acctsdtblstate.TIN";
                            }
                            else
                            {
                                sVouMasterTables = sVouMasterTables + " LEFT JOIN vmCore_City city ON city.iMasterId = vmCore_Account.iCity ";
                                sVouMasterTables = sVouMasterTables + " LEFT JOIN vmCore_State acctsdtblstate ON acctsdtblstate.iMasterId = vmCore_Account.GSTStateName ";
                                strFldsToConvert = strFldsToConvert + " ,vmCore_Account.sAddress,city.sName,acctsdtblstate.TIN";
                            }

                            // For example, a row whose sdtbl.sCode is NA reports the party's state
                            // name. Any other code reports the ship-to master's state, and a TIN
                            // of 0 gives an empty name.
                            strQry.Append("CASE WHEN (ISNULL(sdtbl.sCode,'') = 'NA') THEN (CASE WHEN (ISNULL(acctsdtblstate.TIN,0) > 0) THEN dbo.fGST_GetPOS(acctsdtblstate.TIN) ELSE '' END) ELSE (CASE WHEN (ISNULL(state.TIN,0) > 0) THEN dbo.fGST_GetPOS(state.TIN) ELSE '' END) END as CustState,");
                            strQry.Append("CASE WHEN (ISNULL(sdtbl.sCode,'') = 'NA') THEN (CASE WHEN (ISNULL(acctsdtblstate.TIN, 0) = '') THEN 0 ELSE ISNULL(acctsdtblstate.TIN, 0) END) ELSE (CASE WHEN (ISNULL(state.TIN, 0) = '') THEN 0 ELSE ISNULL(state.TIN, 0) END) END as CustStateCode,");

                            // The ship-to master's code, address lines and state TIN are grouped
                            // on, because every CASE above reads them unaggregated.
                            strFldsToConvert = strFldsToConvert + " ,sdtbl.sCode,sdtbl.ShippingAddress1,sdtbl.ShippingAddress2,state.TIN";
                        }
                        else
                        {
                            // No ship-to master table could be resolved, so the party's own
                            // address is used, as in the default branch.
                            if (bSubLedgerEnabled)
                            {
                                sVouMasterTables = sVouMasterTables + " LEFT JOIN vmCore_City city  ON city.iMasterId = subledger.iCity ";
                                sVouMasterTables = sVouMasterTables + " LEFT JOIN vmCore_State state  ON state.iMasterId = subledger.GSTStateName ";

                                strQry.Append("ISNULL(subledger.sPin,'') CustPIN,");
                                strFldsToConvert = strFldsToConvert + " ,subledger.sPin";

                                strQry.Append("ISNULL(subledger.sAddress,'') CustAddress1,'' CustAddress2,CASE WHEN (ISNULL(city.sName,'') <> '') THEN city.sName ELSE '' END as CustCity,CASE WHEN (ISNULL(state.TIN,0) > 0) THEN dbo.fGST_GetPOS(state.TIN) ELSE '' END AS CustState, CASE WHEN (ISNULL(state.TIN, 0) = '') THEN 0 ELSE ISNULL(state.TIN, 0) END as CustStateCode,");

                                strFldsToConvert = strFldsToConvert + " ,subledger.sAddress,city.sName,state.TIN";
                            }
                            else
                            {
                                sVouMasterTables = sVouMasterTables + " LEFT JOIN vmCore_City city  ON city.iMasterId = vmCore_Account.iCity ";
                                sVouMasterTables = sVouMasterTables + " LEFT JOIN vmCore_State state  ON state.iMasterId = vmCore_Account.GSTStateName ";

                                strQry.Append("ISNULL(vmCore_Account.sPin,'') CustPIN,");
                                strFldsToConvert = strFldsToConvert + " ,vmCore_Account.sPin";

                                strQry.Append("ISNULL(vmCore_Account.sAddress,'') CustAddress1,'' CustAddress2,CASE WHEN (ISNULL(city.sName,'') <> '') THEN city.sName ELSE '' END as CustCity,CASE WHEN (ISNULL(state.TIN,0) > 0) THEN dbo.fGST_GetPOS(state.TIN) ELSE '' END AS CustState, CASE WHEN (ISNULL(state.TIN, 0) = '') THEN 0 ELSE ISNULL(state.TIN, 0) END as CustStateCode,");

                                strFldsToConvert = strFldsToConvert + " ,vmCore_Account.sAddress,city.sName,state.TIN";
                            }
                        }
                    }
                    else if (iShippingDetails == (int)ShippingDetailsToGetFrom.Header)
                    {
                        // Header mode reads the ship-to address from fixed header columns City,
                        // StateName, PIN, ShippingAddress1 and ShippingAddress2, which must exist
                        // on the voucher's header table.
                        sVouMasterTables = sVouMasterTables + " LEFT JOIN vmCore_City city  ON city.iMasterId = theader.City ";
                        sVouMasterTables = sVouMasterTables + " LEFT JOIN vmCore_State state  ON state.iMasterId = theader.StateName ";

                        strQry.Append("ISNULL(theader.PIN,'') CustPIN,");
                        strFldsToConvert = strFldsToConvert + " ,theader.PIN";

                        // City and state names come from the city and state joins added just
                        // above.
                        strQry.Append("ISNULL(theader.ShippingAddress1,'') CustAddress1,ISNULL(theader.ShippingAddress2,'') CustAddress2,CASE WHEN (ISNULL(city.sName,'') <> '') THEN city.sName ELSE '' END as CustCity,CASE WHEN (ISNULL(state.TIN,0) > 0) THEN dbo.fGST_GetPOS(state.TIN) ELSE '' END AS CustState, CASE WHEN (ISNULL(state.TIN, 0) = '') THEN 0 ELSE ISNULL(state.TIN, 0) END as CustStateCode,");

                        strFldsToConvert = strFldsToConvert + " ,theader.ShippingAddress1,theader.ShippingAddress2,city.sName,state.TIN";
                    }
                    else
                    {
                        // Any other shipping setting takes the address from the party's own
                        // master, either the sub-ledger or vmCore_Account.
                        if (bSubLedgerEnabled)
                        {
                            sVouMasterTables = sVouMasterTables + " LEFT JOIN vmCore_City city  ON city.iMasterId = subledger.iCity ";
                            sVouMasterTables = sVouMasterTables + " LEFT JOIN vmCore_State state  ON state.iMasterId = subledger.GSTStateName ";

                            strQry.Append("ISNULL(subledger.sPin,'') CustPIN,");
                            strFldsToConvert = strFldsToConvert + " ,subledger.sPin";

                            strQry.Append("ISNULL(subledger.sAddress,'') CustAddress1,'' CustAddress2,CASE WHEN (ISNULL(city.sName,'') <> '') THEN city.sName ELSE '' END as CustCity,CASE WHEN (ISNULL(state.TIN,0) > 0) THEN dbo.fGST_GetPOS(state.TIN) ELSE '' END AS CustState, CASE WHEN (ISNULL(state.TIN, 0) = '') THEN 0 ELSE ISNULL(state.TIN, 0) END as CustStateCode,");

                            strFldsToConvert = strFldsToConvert + " ,subledger.sAddress,city.sName,state.TIN";
                        }
                        else
                        {
                            sVouMasterTables = sVouMasterTables + " LEFT JOIN vmCore_City city  ON city.iMasterId = vmCore_Account.iCity ";
                            sVouMasterTables = sVouMasterTables + " LEFT JOIN vmCore_State state  ON state.iMasterId = vmCore_Account.GSTStateName ";

                            strQry.Append("ISNULL(vmCore_Account.sPin,'') CustPIN,");
                            strFldsToConvert = strFldsToConvert + " ,vmCore_Account.sPin";

                            strQry.Append("ISNULL(vmCore_Account.sAddress,'') CustAddress1,'' CustAddress2,CASE WHEN (ISNULL(city.sName,'') <> '') THEN city.sName ELSE '' END as CustCity,CASE WHEN (ISNULL(state.TIN,0) > 0) THEN dbo.fGST_GetPOS(state.TIN) ELSE '' END AS CustState, CASE WHEN (ISNULL(state.TIN, 0) = '') THEN 0 ELSE ISNULL(state.TIN, 0) END as CustStateCode,");

                            strFldsToConvert = strFldsToConvert + " ,vmCore_Account.sAddress,city.sName,state.TIN";
                        }
                    }

                    // Appended whether or not it is empty. The literal branches earlier wrote
                    // directly to strQry, so exactly one ExpImpPointPIN column results.
                    strQry.Append(strExpImpPointPIN);

                    if (!bShippingAccount)
                    {
                        // Resetting the parameter here makes the CustGSTIN builders below take the
                        // party-only branch.
                        iShipAddIsASeperateMasterGSTIN = 0;
                    }

                    // CustVenState is always the bill-to party's registered state, whatever source
                    // the shipping address came from.
                    if (bSubLedgerEnabled)
                    {
                        sVouMasterTables = sVouMasterTables + " LEFT JOIN vmCore_State cvstate  ON cvstate.iMasterId = subledger.GSTStateName ";
                    }
                    else
                    {
                        sVouMasterTables = sVouMasterTables + " LEFT JOIN vmCore_State cvstate  ON cvstate.iMasterId = vmCore_Account.GSTStateName ";
                    }
                    // cvstate yields CustVenState and CustVenStateCode with the same TIN rules as
                    // the other state columns.
                    strQry.Append("CASE WHEN (ISNULL(cvstate.TIN,0) > 0) THEN dbo.fGST_GetPOS(cvstate.TIN) ELSE '' END AS CustVenState, CASE WHEN (ISNULL(cvstate.TIN, 0) = '') THEN 0 ELSE ISNULL(cvstate.TIN, 0) END as CustVenStateCode,");

                    strFldsToConvert = strFldsToConvert + " ,cvstate.TIN";

                    // EInvEnabled is a constant 1 or 0 taken from the caller's parameter, so it is
                    // the same on every row.
                    if (iEInvEnabled > 0)
                    {
                        strQry.Append("1 EInvEnabled,");
                    }
                    else
                    {
                        strQry.Append("0 EInvEnabled,");
                    }
                    // IRNNumber, AckNo and AckDt are read only when the voucher type has fields
                    // with these exact names. Otherwise empty literals keep the column list fixed.
                    if (objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVoucherType, "IRNNumber", 1, ref strError1))
                    {
                        strQry.Append("ISNULL(theader.IRNNumber,'') IRNNumber,");
                        strFldsToConvert = strFldsToConvert + " ,theader.IRNNumber";
                    }
                    else
                    {
                        strQry.Append("'' IRNNumber,");
                    }
                    if (objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVoucherType, "AckNo", 1, ref strError1))
                    {
                        strQry.Append("ISNULL(theader.AckNo,'') AckNo,");
                        strFldsToConvert = strFldsToConvert + " ,theader.AckNo";
                    }
                    else
                    {
                        strQry.Append("'' AckNo,");
                    }
                    if (objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVoucherType, "AckDt", 1, ref strError1))
                    {
                        strQry.Append("ISNULL(theader.AckDt,'') AckDt,");
                        strFldsToConvert = strFldsToConvert + " ,theader.AckDt";
                    }
                    else
                    {
                        strQry.Append("'' AckDt,");
                    }

                    // This flag keeps amounts in transaction currency. The else branch scales them
                    // by the exchange rate.
                    if (objPref.bReportTransCurrency)
                    {
                        // The outer SELECT merges inner per-line rows that share invoice, product,
                        // HSN, rates and every descriptive column. Quantity and amounts are
                        // summed. InvValue is recomputed here as the sum of the taxes and the
                        // taxable value; the inner InvValue column is not selected.
                        sbQry.AppendFormat("SELECT sBType,ExportType,iHeaderId,VName,VType,InvNo,InvDate,iInvDate,Product,ProductCode,HSN,IGST,CGST,SGST,Cess,Rate,ValidRate,");
                        // Quantity is summed and cast to two decimals, and a NULL sum becomes 0.
                        sbQry.AppendFormat("CAST(ISNULL(SUM(Quantity),0) as decimal(20,2)) Quantity,");
                        // For example, two lines of one product with IGST amounts 90 and 90 and
                        // taxable values 500 and 500 give IGSTAmount 180, TaxableValue 1000 and
                        // InvValue 1180.
                        sbQry.AppendFormat("SUM(IGSTAmount) IGSTAmount,SUM(CGSTAmount) CGSTAmount,SUM(SGSTAmount) SGSTAmount,SUM(CessAmount) CessAmount,SUM(TaxableValue) TaxableValue,(SUM(IGSTAmount) + SUM(CGSTAmount) + SUM(SGSTAmount) + SUM(CessAmount) + SUM(TaxableValue)) InvValue,");
                        if (bRoundOffActiveonVou)
                        {
                            // For example, a footer round-off of 0.40 on a voucher with three
                            // lines yields 0.40 here, where SUM would give 1.20.
                            sbQry.AppendFormat("(RoundOff) RoundOff,");
                            sSectionFooterFlds = sSectionFooterFlds + ",RoundOff";
                        }
                        else
                        {
                            sbQry.AppendFormat("SUM(RoundOff) RoundOff,");
                        }
                        if (bOtherCharActiveonVou)
                        {
                            sbQry.AppendFormat("(OtherCharges) OtherCharges,");
                            sSectionFooterFlds = sSectionFooterFlds + ",OtherCharges";
                        }
                        else
                        {
                            sbQry.AppendFormat("SUM(OtherCharges) OtherCharges,");
                        }
                        if (bDiscountActiveonVou)
                        {
                            sbQry.AppendFormat("(Discount) Discount,");
                            sSectionFooterFlds = sSectionFooterFlds + ",Discount";
                        }
                        else
                        {
                            sbQry.AppendFormat("SUM(Discount) Discount,");
                        }
                        if (bCFSActiveonVou)
                        {
                            sbQry.AppendFormat("(CesNonAdVal) CesNonAdVal,");
                            sSectionFooterFlds = sSectionFooterFlds + ",CesNonAdVal";
                        }
                        else
                        {
                            sbQry.AppendFormat("SUM(CesNonAdVal) CesNonAdVal,");
                        }
                        if (bStateCESActiveonVou)
                        {
                            sbQry.AppendFormat("(StateCesAmt) StateCesAmt,");
                            sSectionFooterFlds = sSectionFooterFlds + ",StateCesAmt";
                        }
                        else
                        {
                            sbQry.AppendFormat("SUM(StateCesAmt) StateCesAmt,");
                        }
                        if (bStateNonAdvanceCESActiveonVou)
                        {
                            sbQry.AppendFormat("(StateCesNonAdvlAmt) StateCesNonAdvlAmt,");
                            sSectionFooterFlds = sSectionFooterFlds + ",StateCesNonAdvlAmt";
                        }
                        else
                        {
                            sbQry.AppendFormat("SUM(StateCesNonAdvlAmt) StateCesNonAdvlAmt,");
                        }
                        // The bFooter columns carry 1 when the matching amount is voucher-level
                        // and 0 when it is a sum of line values.
                        sbQry.AppendFormat("bFooterRoundOff,bFooterOthChg,bFooterDiscount,bFooterCesNonAdVal,StateCesRate,bFooterStateCes,bFooterStateCesNonAdvlAmt,");
                        sbQry.AppendFormat("SupplyTypeCode,SupplyTypeAbbr,SupplyType,SubTypeCode,SubType,DocTypeCode,DocTypeAbbr,DocType,TransModeCode,TransMode,ApproxKM,TransName,TransId,TransDocNo,TransDate,iTransDate,VehicleNo,EWayBillNo,SubSupplyDescription,");
                        sbQry.AppendFormat("TransactionTypeCode,TransactionType,iShipToState,sShipToState,sShipToStateCode,sShipToCity,sShipToPin,iDispatchFromState,sDispatchFromState,sDispatchFromStateCode,sDispatchFromCity,sDispatchFromPin,");
                        sbQry.AppendFormat("TypeofTaxpayers,CustName,CustCode,CustGSTIN,CustAddress1,CustAddress2,CustCity,CustPIN,CustState,CustStateCode,CustVenState,CustVenStateCode,ExpImpPointPIN,");
                        sbQry.AppendFormat("PrefGSTIN,PrefCompName,PrefAddress1,PrefAddress2,PrefCity,PrefPIN,PrefStateCode,PrefStateName,");
                        sbQry.Append("EInvEnabled,IRNNumber,AckNo,AckDt,");
                        sbQry.AppendFormat("FUnits,Units,");
                        sbQry.AppendFormat("fExchangeRate,VouPlaceofSupplyCode,VouPlaceofSupplyName,vehicleType ");
                        // The online status columns appear in both SELECT lists and both GROUP BY
                        // clauses only when bOnline stayed true after the EWBGenDt check.
                        if (bOnline)
                        {
                            sbQry.AppendFormat(",EWBReason,RemaingDistance,EWBGenDt,EWBValiduptoDt,EWBCancelDt,EWBRejectDt,TripsheetNo,TripsheetDt");
                        }
                        sbQry.Append(" FROM (");
                        // The inner SELECT yields one row per voucher line, because the inner
                        // GROUP BY includes iSerialNo. Its columns are the tax rates and amounts
                        // plus all header, party and seller fields as plain values.
                        sbQry.AppendFormat("SELECT tCore_Header_{0}.iHeaderId,cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo, tCore_Header_{0}.iDate iInvDate,", iYearID);

                        // With several sections mapped, the business type per row comes from the
                        // header field when present, otherwise from the party master. The codes 0
                        // to 3 map to B2B, B2C, EXP and IMP.
                        if (iVoucherCount > 1)
                        {
                            if (bBTSelectionOnHdrBdyFlds)
                            {
                                // For example, a header BusinessTypes of 2 gives EXP, and a NULL
                                // value reads as 0 and gives B2B.
                                sbQry.Append("CASE WHEN (ISNULL(theader.BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(theader.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(theader.BusinessTypes, 0) = 2) THEN 'EXP' WHEN (ISNULL(theader.BusinessTypes, 0) = 3) THEN 'IMP' ELSE '' END as sBType,");
                                strFldsToConvert = strFldsToConvert + " ,theader.BusinessTypes";
                            }
                            else
                            {
                                if (bSubLedgerEnabled)
                                {
                                    sbQry.Append("CASE WHEN (ISNULL(subledger.BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(subledger.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(subledger.BusinessTypes, 0) = 2) THEN 'EXP' WHEN (ISNULL(subledger.BusinessTypes, 0) = 3) THEN 'IMP' ELSE '' END as sBType,");
                                    strFldsToConvert = strFldsToConvert + " ,subledger.BusinessTypes";
                                }
                                else
                                {
                                    sbQry.Append("CASE WHEN (ISNULL(vmCore_Account.BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(vmCore_Account.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(vmCore_Account.BusinessTypes, 0) = 2) THEN 'EXP' WHEN (ISNULL(vmCore_Account.BusinessTypes, 0) = 3) THEN 'IMP' ELSE '' END as sBType,");
                                    strFldsToConvert = strFldsToConvert + " ,vmCore_Account.BusinessTypes";
                                }
                            }
                        }
                        else
                        {
                            // With a single section, the business type is a quoted constant with
                            // its quotes doubled, so every row carries the same value.
                            sbQry.Append("'" + (sBType ?? "").Replace("'", "''") + "' sBType,");
                        }

                        // InvDate is the voucher date rendered as dd/mm/yyyy in the same way as
                        // TransDate, while iInvDate keeps the raw integer.
                        sbQry.AppendFormat("RIGHT('0' + CONVERT(VARCHAR(2), DATEPART(DD, CONVERT(datetime, dbo.fGST_IntToDate(tCore_Header_{0}.iDate), 105))), 2) +'/' + RIGHT('0' + CONVERT(VARCHAR(2), DATEPART(MM, CONVERT(datetime, dbo.fGST_IntToDate(tCore_Header_{0}.iDate), 105))), 2) + '/' + CAST(DATEPART(YEAR, CONVERT(datetime, dbo.fGST_IntToDate(tCore_Header_{0}.iDate), 105)) AS VARCHAR(4)) InvDate,", iYearID);
                        sbQry.AppendFormat("ISNULL(vmCore_Product.HSNSAC, '') HSN,ISNULL(vmCore_Product.sName, '') Product,ISNULL(vmCore_Product.sCode, '') ProductCode,", iYearID);

                        if (bSubLedgerEnabled)
                        {
                            // fExchangeRate defaults to 1 when the line has no currency row. In
                            // this branch it is only reported, not applied to amounts.
                            sbQry.Append("ISNULL(subledger.sName,'') CustName,ISNULL(subledger.TypeofTaxpayers, 0) TypeofTaxpayers,ISNULL(subledger.sCode,'') CustCode,ISNULL(mCurrency.fExchangeRate, 1) fExchangeRate,");
                        }
                        else
                        {
                            sbQry.Append("ISNULL(vmCore_Account.sName,'') CustName,ISNULL(vmCore_Account.TypeofTaxpayers, 0) TypeofTaxpayers,ISNULL(vmCore_Account.sCode,'') CustCode,ISNULL(mCurrency.fExchangeRate, 1) fExchangeRate,");
                        }

                        // URP is written when no GSTIN is recorded, so the column is never blank.
                        if (iShipAddIsASeperateMasterGSTIN > 0)
                        {
                            // When the ship-to master carries its own GSTIN, rows whose master
                            // code is NA use the party GSTIN and all other rows use the master's
                            // GSTIN. If the chosen value is missing, URP is written.
                            if (bSubLedgerEnabled)
                            {
                                sbQry.Append("CASE WHEN (ISNULL(sdtbl.sCode,'') = 'NA') THEN (CASE WHEN (ISNULL(subledger.GSTIN,'') <> '') THEN subledger.GSTIN ELSE 'URP' END) ELSE (CASE WHEN (ISNULL(sdtbl.GSTIN,'') <> '') THEN sdtbl.GSTIN ELSE 'URP' END) END as CustGSTIN,");
                            }
                            else
                            {
                                sbQry.Append("CASE WHEN (ISNULL(sdtbl.sCode,'') = 'NA') THEN (CASE WHEN (ISNULL(vmCore_Account.GSTIN,'') <> '') THEN vmCore_Account.GSTIN ELSE 'URP' END) ELSE (CASE WHEN (ISNULL(sdtbl.GSTIN,'') <> '') THEN sdtbl.GSTIN ELSE 'URP' END) END as CustGSTIN,");
                            }
                            strFldsToConvert = strFldsToConvert + " ,sdtbl.GSTIN";
                        }
                        else
                        {
                            if (bSubLedgerEnabled)
                            {
                                sbQry.Append("CASE WHEN (ISNULL(subledger.GSTIN,'') <> '') THEN subledger.GSTIN ELSE 'URP' END as CustGSTIN,");
                            }
                            else
                            {
                                sbQry.Append("CASE WHEN (ISNULL(vmCore_Account.GSTIN,'') <> '') THEN vmCore_Account.GSTIN ELSE 'URP' END as CustGSTIN,");
                            }
                        }

                        // Input columns hold rates. Replacing Input with Val names the matching
                        // amount column in the same table.
                        if ((!string.IsNullOrEmpty(sCGSTInput) || !string.IsNullOrEmpty(sSGSTInput)) && !string.IsNullOrEmpty(sIGSTInput))
                        {
                            // An unmapped half of the CGST/SGST pair is read as a literal 0,
                            // which stays out of the GROUP BY list.
                            if (string.IsNullOrEmpty(sCGSTInput)) sCGSTInput = "0";
                            if (string.IsNullOrEmpty(sSGSTInput)) sSGSTInput = "0";
                            // Rates come from the Input columns and amounts from the matching Val
                            // columns, all cast to two decimals.
                            sbQry.AppendFormat("CAST(ISNULL(" + sIGSTInput + ",0) as decimal(20, 2)) IGST,CAST(ISNULL(" + sIGSTInput.Replace("Input", "Val") + ",0) as decimal(20, 2)) IGSTAmount,CAST(ISNULL(" + sCGSTInput + ",0) as decimal(20, 2)) CGST,CAST(ISNULL(" + sCGSTInput.Replace("Input", "Val") + ",0) as decimal(20, 2)) CGSTAmount,CAST(ISNULL(" + sSGSTInput + ",0) as decimal(20, 2)) SGST,CAST(ISNULL(" + sSGSTInput.Replace("Input", "Val") + ",0) as decimal(20, 2)) SGSTAmount,");

                            // Rate is the IGST rate when it is above zero, otherwise CGST plus
                            // SGST. For example, CGST 6 and SGST 6 with IGST 0 give 12.00.
                            sbQry.AppendFormat("CASE WHEN (ISNULL(" + sIGSTInput + ",0) > 0) THEN CAST(ISNULL(" + sIGSTInput + ",0) as decimal(20, 2)) ELSE (CAST(ISNULL(" + sCGSTInput + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sSGSTInput + ",0) as decimal(20, 2))) END as Rate,");

                            // ValidRate is 1 only when the effective rate (IGST, or CGST plus
                            // SGST) exactly equals one of the listed slabs after rounding to two
                            // decimals. For example, CGST 9 plus SGST 9 gives 18.00 and passes;
                            // CGST 9 plus SGST 8.5 gives 17.50 and yields 0.
                            sbQry.AppendFormat("CASE WHEN (ISNULL(" + sIGSTInput + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + sIGSTInput + ",0) as decimal(20, 2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN((CAST(ISNULL(" + sCGSTInput + ", 0) as decimal(20, 2)) + CAST(ISNULL(" + sSGSTInput + ", 0) as decimal(20, 2))) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");

                            if (string.IsNullOrEmpty(sTVal))
                            {
                                // With no taxable-value field mapped, the taxable value is rebuilt
                                // from the tax as 100 / rate * tax. For example, IGST 18 and IGST
                                // amount 180 give 100 / 18 * 180 = 1000.00. NULLIF turns a zero
                                // rate or zero tax into NULL, so a zero-rated line gives 0 instead
                                // of a divide-by-zero error.
                                sbQry.AppendFormat("CASE WHEN (ISNULL(" + sIGSTInput + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTInput + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGSTInput.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTInput + ") as decimal(20, 2)) + cast(SUM(" + sSGSTInput + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGSTInput.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTInput.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) END as TaxableValue,");
                                // InvValue is the tax amount plus the taxable value. When every
                                // rate is zero, the line amount mAmount2 is used instead, because
                                // the back-calculation would have nothing to divide by.
                                sbQry.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTInput + ",0) + ISNULL(" + sCGSTInput + ",0) + ISNULL(" + sSGSTInput + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sIGSTInput + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTInput.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTInput + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGSTInput.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTInput.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTInput.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTInput + ") as decimal(20, 2)) + cast(SUM(" + sSGSTInput + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGSTInput.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTInput.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) ,0) END) END as InvValue,", iYearID);
                            }
                            else
                            {
                                // With a mapped taxable value, InvValue is the tax amount plus
                                // that column; for example, IGST amount 180 and taxable value 1000
                                // give 1180.00. A line whose rates are all zero uses the absolute
                                // line amount mAmount2 instead.
                                sbQry.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTInput + ",0) + ISNULL(" + sCGSTInput + ",0) + ISNULL(" + sSGSTInput + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sIGSTInput + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTInput.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTInput.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTInput.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iYearID);
                            }

                            // For example, with only SGST missing, sSGSTInput is 0 and its Val
                            // form is also 0. Both ",ISNULL(0,0)" terms are removed, and four
                            // terms remain in the GROUP BY list.
                            sCGSTFs = sCGSTFs + (",ISNULL(" + sIGSTInput + ",0),ISNULL(" + sCGSTInput + ",0),ISNULL(" + sSGSTInput + ",0),ISNULL(" + sIGSTInput.Replace("Input", "Val") + ",0),ISNULL(" + sCGSTInput.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTInput.Replace("Input", "Val") + ",0)").Replace(",ISNULL(0,0)", "");
                        }
                        else if (!string.IsNullOrEmpty(sIGSTInput))
                        {
                            // Only IGST is mapped, so the CGST and SGST columns are literal zeros
                            // and Rate equals the IGST rate.
                            sbQry.AppendFormat("CAST(ISNULL(" + sIGSTInput + ",0) as decimal(20, 2)) IGST,CAST(ISNULL(" + sIGSTInput.Replace("Input", "Val") + ",0) as decimal(20, 2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20, 2)) CGST,CAST(ISNULL(0,0) as decimal(20, 2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20, 2)) SGST,CAST(ISNULL(0,0) as decimal(20, 2)) SGSTAmount,");

                            sbQry.AppendFormat("CAST(ISNULL(" + sIGSTInput + ",0) as decimal(20, 2)) Rate,");

                            // With IGST only, ValidRate checks just the IGST rate against the slab
                            // list.
                            sbQry.AppendFormat("CASE WHEN (CAST(ISNULL(" + sIGSTInput + ",0) as decimal(20, 2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");

                            if (string.IsNullOrEmpty(sTVal))
                            {
                                // For example, IGST rate 5 and IGST amount 50 give 100 / 5 * 50 =
                                // 1000.00 as the taxable value.
                                sbQry.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTInput + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGSTInput.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,");
                                // A zero IGST rate falls back to the absolute line amount.
                                // Otherwise the IGST amount is added to the back-calculated
                                // taxable value.
                                sbQry.AppendFormat("CASE WHEN (ISNULL(" + sIGSTInput + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTInput.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTInput + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGSTInput.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYearID);
                            }
                            else
                            {
                                sbQry.AppendFormat("CASE WHEN (ISNULL(" + sIGSTInput + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTInput.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iYearID);
                            }

                            // The IGST rate and amount expressions are added to the inner GROUP
                            // BY, since they are selected unaggregated.
                            sCGSTFs = sCGSTFs + ",ISNULL(" + sIGSTInput + ",0),ISNULL(" + sIGSTInput.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sCGSTInput) && !string.IsNullOrEmpty(sSGSTInput))
                        {
                            // Only CGST and SGST are mapped, so IGST is zero and Rate is the sum
                            // of the two rates.
                            sbQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20, 2)) IGST,CAST(ISNULL(0,0) as decimal(20, 2)) IGSTAmount,CAST(ISNULL(" + sCGSTInput + ",0) as decimal(20, 2)) CGST,CAST(ISNULL(" + sCGSTInput.Replace("Input", "Val") + ",0) as decimal(20, 2)) CGSTAmount,CAST(ISNULL(" + sSGSTInput + ",0) as decimal(20, 2)) SGST,CAST(ISNULL(" + sSGSTInput.Replace("Input", "Val") + ",0) as decimal(20, 2)) SGSTAmount,");

                            sbQry.AppendFormat("CAST(ISNULL(" + sCGSTInput + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sSGSTInput + ",0) as decimal(20, 2)) Rate,");

                            sbQry.AppendFormat("CASE WHEN ((CAST(ISNULL(" + sCGSTInput + ", 0) as decimal(20, 2)) + CAST(ISNULL(" + sSGSTInput + ", 0) as decimal(20, 2))) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");

                            if (string.IsNullOrEmpty(sTVal))
                            {
                                // For example, CGST 9 and SGST 9 with amounts 90 and 90 give 100 /
                                // 18 * 180 = 1000.00.
                                sbQry.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTInput + ") as decimal(20, 2)) + cast(SUM(" + sSGSTInput + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGSTInput.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTInput.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,");
                                sbQry.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTInput + ",0) + ISNULL(" + sSGSTInput + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTInput.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTInput.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTInput + ") as decimal(20, 2)) + cast(SUM(" + sSGSTInput + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGSTInput.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTInput.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) ,0)) END as InvValue,", iYearID);
                            }
                            else
                            {
                                // InvValue is the sum of both tax amounts plus the mapped taxable
                                // value, or the line amount when both rates are zero.
                                sbQry.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTInput + ",0) + ISNULL(" + sSGSTInput + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTInput.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTInput.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iYearID);
                            }

                            sCGSTFs = sCGSTFs + ",ISNULL(" + sCGSTInput + ",0),ISNULL(" + sSGSTInput + ",0),ISNULL(" + sCGSTInput.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTInput.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            // No usable tax columns are mapped. Every rate and amount is zero,
                            // ValidRate is 0, and InvValue is a literal zero rather than the line
                            // amount.
                            sbQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20, 2)) IGST,CAST(ISNULL(0,0) as decimal(20, 2)) CGST,CAST(ISNULL(0,0) as decimal(20, 2)) SGST,CAST(ISNULL(0,0) as decimal(20, 2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20, 2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20, 2)) SGSTAmount,");

                            sbQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20, 2)) Rate, 0 ValidRate,CAST(ISNULL(0,0) as decimal(20, 2)) InvValue,");
                        }
                        if (!string.IsNullOrEmpty(sCessInput))
                        {
                            // The cess rate and amount are plain columns. The amount is summed in
                            // the outer query, and the rate is part of its grouping.
                            sbQry.Append("CAST(ISNULL(" + sCessInput + ",0) as decimal(20, 2)) Cess,CAST(ISNULL(" + sCessInput.Replace("Input", "Val") + ", 0) as decimal(20, 2)) CessAmount, ");
                            sCGSTFs = sCGSTFs + ",ISNULL(" + sCessInput + ",0),ISNULL(" + sCessInput.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sbQry.Append("CAST(ISNULL(0, 0) as decimal(20, 2)) Cess,CAST(ISNULL(0, 0) as decimal(20, 2)) CessAmount, ");
                        }
                        // When a taxable-value field is mapped, this is the TaxableValue column.
                        // The back-calculated one is only emitted when sTVal is empty, so exactly
                        // one TaxableValue alias appears.
                        if (!string.IsNullOrEmpty(sTVal))
                        {
                            sbQry.AppendFormat("CAST(ISNULL(" + sTVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,");
                            sCGSTFs = sCGSTFs + ",ISNULL(" + sTVal.Replace("Input", "Val") + ",0)";
                        }
                        else if (string.IsNullOrEmpty(sIGSTInput) && (string.IsNullOrEmpty(sCGSTInput) || string.IsNullOrEmpty(sSGSTInput)))
                        {
                            // This condition matches exactly the all-zero tax branch: no IGST, and
                            // not both CGST and SGST.
                            sbQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20, 2)) TaxableValue, ");
                        }

                        if (!string.IsNullOrEmpty(sRoundOffFs))
                        {
                            // Round-off and the other footer amounts read only the Val form of
                            // their column.
                            sbQry.AppendFormat("CAST(ISNULL(" + sRoundOffFs.Replace("Input", "Val") + ", 0) as decimal(20, 2)) RoundOff,");
                            sCGSTFs = sCGSTFs + ",ISNULL(" + sRoundOffFs.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sbQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) RoundOff,");
                        }
                        // The marker is a constant for the whole query, because it comes from the
                        // mapping and not from the data.
                        if (bRoundOffActiveonVou)
                        {
                            sbQry.Append("1 bFooterRoundOff,");
                        }
                        else
                        {
                            sbQry.Append("0 bFooterRoundOff,");
                        }

                        if (!string.IsNullOrEmpty(sOtherChargesByUserFs))
                        {
                            sbQry.AppendFormat("CAST(ISNULL(" + sOtherChargesByUserFs.Replace("Input", "Val") + ", 0) as decimal(20, 2)) OtherCharges,");
                            sCGSTFs = sCGSTFs + ",ISNULL(" + sOtherChargesByUserFs.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sbQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) OtherCharges,");
                        }
                        if (bOtherCharActiveonVou)
                        {
                            sbQry.Append("1 bFooterOthChg,");
                        }
                        else
                        {
                            sbQry.Append("0 bFooterOthChg,");
                        }

                        if (!string.IsNullOrEmpty(sDiscountByUserFs))
                        {
                            sbQry.AppendFormat("CAST(ISNULL(" + sDiscountByUserFs.Replace("Input", "Val") + ", 0) as decimal(20, 2)) Discount,");
                            sCGSTFs = sCGSTFs + ",ISNULL(" + sDiscountByUserFs.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sbQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                        }
                        if (bDiscountActiveonVou)
                        {
                            sbQry.Append("1 bFooterDiscount,");
                        }
                        else
                        {
                            sbQry.Append("0 bFooterDiscount,");
                        }

                        if (!string.IsNullOrEmpty(sCesNonAdValFs))
                        {
                            sbQry.AppendFormat("CAST(ISNULL(" + sCesNonAdValFs.Replace("Input", "Val") + ", 0) as decimal(20, 2)) CesNonAdVal,");
                            sCGSTFs = sCGSTFs + ",ISNULL(" + sCesNonAdValFs.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sbQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) CesNonAdVal,");
                        }
                        if (bCFSActiveonVou)
                        {
                            sbQry.Append("1 bFooterCesNonAdVal,");
                        }
                        else
                        {
                            sbQry.Append("0 bFooterCesNonAdVal,");
                        }

                        if (!string.IsNullOrEmpty(sStateCESFs))
                        {
                            // StateCesRate is grouped on in the outer query, while StateCesAmt is
                            // summed unless it is voucher-level.
                            sbQry.AppendFormat("CAST(ISNULL(" + sStateCESFs + ",0) as decimal(20, 2)) StateCesRate,CAST(ISNULL(" + sStateCESFs.Replace("Input", "Val") + ", 0) as decimal(20, 2)) StateCesAmt,");
                            sCGSTFs = sCGSTFs + ",ISNULL(" + sStateCESFs + ",0),ISNULL(" + sStateCESFs.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sbQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,CAST(ISNULL(0,0) as decimal(20,2)) StateCesAmt,");
                        }
                        if (bStateCESActiveonVou)
                        {
                            sbQry.Append("1 bFooterStateCes,");
                        }
                        else
                        {
                            sbQry.Append("0 bFooterStateCes,");
                        }

                        if (!string.IsNullOrEmpty(sStateCESNonAdvlAmtFs))
                        {
                            sbQry.AppendFormat("CAST(ISNULL(" + sStateCESNonAdvlAmtFs.Replace("Input", "Val") + ", 0) as decimal(20, 2)) StateCesNonAdvlAmt,");
                            sCGSTFs = sCGSTFs + ",ISNULL(" + sStateCESNonAdvlAmtFs.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sbQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) StateCesNonAdvlAmt,");
                        }
                        if (bStateNonAdvanceCESActiveonVou)
                        {
                            sbQry.Append("1 bFooterStateCesNonAdvlAmt,");
                        }
                        else
                        {
                            sbQry.Append("0 bFooterStateCesNonAdvlAmt,");
                        }

                        // strQry is spliced in here. Each of its fragments ends with a comma,
                        // which the place-of-supply expression then follows.
                        sbQry.Append(strQry.ToString() ?? "");
                        // dbo.fGST_GetStateTinByMasterId turns the header's PlaceofSupply master
                        // id into a TIN. The name is filled only when that TIN is above 0.
                        sbQry.AppendFormat("dbo.fGST_GetStateTinByMasterId(ISNULL(theader.PlaceofSupply, 0)) VouPlaceofSupplyCode, CASE WHEN(ISNULL(dbo.fGST_GetStateTinByMasterId(ISNULL(theader.PlaceofSupply, 0)), 0) > 0) THEN dbo.fGST_GetPOS(dbo.fGST_GetStateTinByMasterId(ISNULL(theader.PlaceofSupply, 0))) ELSE '' END AS VouPlaceofSupplyName,");

                        sCGSTFs += ",theader.PlaceofSupply";

                        // bReportUOM picks the product's base unit and base quantity; otherwise
                        // the line's own unit and quantity are reported. The chosen quantity is
                        // grouped on in the inner query and summed in the outer one.
                        if (objPref.bReportUOM)
                        {
                            sbQry.AppendFormat("ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) Units,");
                            sbQry.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantityInBase) as decimal(20, 2)),0) Quantity", iYearID);

                            strFldsToConvert = strFldsToConvert + " ,vmCore_Product.iDefaultBaseUnitName, tCore_Indta_" + iYearID.ToString() + ".fQuantityInBase";
                        }
                        else
                        {
                            sbQry.AppendFormat("ISNULL(mCore_Units.sName,'') FUnits,dbo.fGST_GetFUnits(mCore_Units.sName) Units,");
                            sbQry.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantity) as decimal(20, 2)),0) Quantity", iYearID);

                            strFldsToConvert = strFldsToConvert + " ,mCore_Units.sName, tCore_Indta_" + iYearID.ToString() + ".fQuantity";
                        }

                        if (bOnline)
                        {
                            // Numeric status fields default to 0 and text fields to an empty
                            // string.
                            sbQry.AppendFormat(",ISNULL(theader.EWBReason,0) as EWBReason,ISNULL(theader.RemaingDistance,0) as RemaingDistance,ISNULL(theader.EWBGenDt, '') as EWBGenDt, ISNULL(theader.EWBValiduptoDt, '') as EWBValiduptoDt, ISNULL(theader.EWBCancelDt, '') as EWBCancelDt, ISNULL(theader.EWBRejectDt, '') as EWBRejectDt, ISNULL(theader.TripsheetNo,'') as TripsheetNo,ISNULL(theader.TripsheetDt, '') as TripsheetDt");
                            sCGSTFs += ",theader.EWBReason,theader.RemaingDistance,theader.EWBGenDt,theader.EWBValiduptoDt,theader.EWBCancelDt,theader.EWBRejectDt,theader.TripsheetNo,theader.TripsheetDt";
                        }

                        // The fixed joins link the header to its lines and to the voucher names,
                        // then to the voucher type's own header and body screen tables, and then
                        // to the party, inventory, product, unit and currency tables.
                        sbQry.AppendFormat(" FROM tCore_Header_{0}", iYearID);
                        sbQry.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearID);
                        sbQry.AppendFormat(" JOIN cCore_Vouchers_{0}  ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearID);
                        // theader is tCore_HeaderData followed by the voucher type, an underscore
                        // and the year id; for example, type 3 and year 5 give
                        // tCore_HeaderData3_5. All mapped header fields are read from it.
                        sbQry.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVoucherType, iYearID);
                        sbQry.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", iVoucherType, iYearID);

                        if (bSubLedgerEnabled)
                        {
                            sbQry.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", iYearID);
                            // The sub-ledger is found from the line's tag row, at the tag column
                            // numbered by SubLedgerFields.BillToPartSLGSTFieldsMstr.
                            sbQry.AppendFormat(" LEFT JOIN vmCore_SubLedger subledger ON subledger.iMasterId = subledgertag.iTag{1} ", iYearID, (int)SubLedgerFields.BillToPartSLGSTFieldsMstr);
                        }
                        else
                        {
                            sbQry.AppendFormat(" LEFT JOIN vmCore_Account ON vmCore_Account.iMasterId = tCore_Data_{0}.iBookNo", iYearID);
                        }

                        // This inner JOIN drops lines without an inventory row, so only item lines
                        // reach the result.
                        sbQry.AppendFormat(" JOIN tCore_Indta_{0} ON tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearID);
                        sbQry.AppendFormat(" LEFT JOIN tCore_IndtaBodyScreenData_{0} ON tCore_IndtaBodyScreenData_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearID);
                        sbQry.AppendFormat(" LEFT JOIN vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{0}.iProduct", iYearID);

                        // This unaliased vmCore_State join is separate from the aliased state
                        // joins in sVouMasterTables.
                        sbQry.AppendFormat(" LEFT JOIN vmCore_State ON vmCore_State.iMasterId = theader.PlaceofSupply", iYearID);
                        sbQry.AppendFormat(" LEFT JOIN mCore_Units on tCore_Indta_{0}.iUnit = mCore_Units.iMasterId", iYearID);
                        // The footer screen table is joined only when some footer value is
                        // voucher-level.
                        if (bOtherCharActiveonVou || bDiscountActiveonVou || bCFSActiveonVou || bStateCESActiveonVou || bStateNonAdvanceCESActiveonVou || bRoundOffActiveonVou)
                        {
                            // The footer screen table is joined on iHeaderId, so each of a
                            // voucher's lines sees the same footer row.
                            sbQry.AppendFormat(" LEFT JOIN tCore_IndtaFooterScreenData_{0} on tCore_IndtaFooterScreenData_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearID);
                        }
                        sbQry.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", iYearID);
                        sbQry.AppendFormat(" ", iYearID);
                        // sVouMasterTables is placed after every fixed join, because its ON
                        // clauses refer to theader, tCore_Data, vmCore_Account or subledger joined
                        // above.
                        sbQry.AppendFormat(" " + sVouMasterTables + " ", iYearID);
                        // This keeps only the current version of authorised vouchers and only
                        // ordinary data rows. Suspended vouchers are excluded unless cancelled
                        // invoices are requested.
                        sbQry.AppendFormat(" WHERE tCore_Header_{0}.iVoucherType = {1} ", iYearID, iVoucherType);
                        sbQry.AppendFormat(" AND tCore_Header_{0}.bVersion = 0", iYearID);
                        sbQry.AppendFormat(" AND tCore_Header_{0}.iAuth = 1", iYearID);
                        if (!bCancelledeInvoice)
                        {
                            sbQry.AppendFormat(" AND tCore_Header_{0}.bSuspended = 0", iYearID);
                        }
                        // Only lines with iType 0 are kept.
                        sbQry.AppendFormat(" AND (tCore_Data_{0}.iType = 0)", iYearID);
                        // iTreeId 0 restricts products and parties to leaf masters, not groups.
                        sbQry.AppendFormat(" AND vmCore_Product.iTreeId = 0", iYearID);
                        if (bSubLedgerEnabled)
                        {
                            sbQry.AppendFormat(" AND subledger.iTreeId = 0", iYearID);
                        }
                        else
                        {
                            sbQry.AppendFormat(" AND vmCore_Account.iTreeId = 0", iYearID);
                        }

                        // The date filter applies only when both bounds are positive.
                        if (iFromdate > 0 && iTodate > 0)
                        {
                            // Dates are compared as stored integers with BETWEEN, so both bounds
                            // are inclusive.
                            sbQry.AppendFormat(" AND tCore_Header_{0}.iDate between {1} and {2} ", iYearID, iFromdate, iTodate);
                        }

                        if (!string.IsNullOrEmpty(sCustomer))
                        {
                            if (bSubLedgerEnabled)
                            {
                                // The customer filter uses equality, so sCustomer is expected to
                                // hold a single id. GetSafeSqlIdList strips every other character
                                // before the value is placed in the SQL.
                                sbQry.AppendFormat(" AND subledger.iMasterId = {0} ", GetSafeSqlIdList(sCustomer));
                            }
                            else
                            {
                                sbQry.AppendFormat(" AND tCore_Data_{0}.iBookNo = {1} ", iYearID, GetSafeSqlIdList(sCustomer));
                            }
                        }
                        if (!string.IsNullOrEmpty(sMETag))
                        {
                            // sMETag may hold a comma-separated id list, which is filtered and
                            // placed inside IN.
                            sbQry.AppendFormat(" AND tCore_Data_{0}.iFaTag IN ({1}) ", iYearID, GetSafeSqlIdList(sMETag));
                        }

                        if (!string.IsNullOrEmpty(sVoucherNo))
                        {
                            // The voucher number is matched as a quoted literal with single quotes
                            // doubled.
                            sbQry.AppendFormat(" AND tCore_Header_{0}.sVoucherNo = '{1}' ", iYearID, sVoucherNo.Replace("'", "''"));
                        }

                        // Every non-aggregated column of the inner select must appear here.
                        // sCGSTFs and strFldsToConvert collect those columns while the select is
                        // being built, so a new joined column needs a matching append to one of
                        // them or SQL Server rejects the query.
                        sbQry.AppendFormat(" GROUP BY tCore_Header_{0}.iHeaderId,cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate,tCore_Data_{0}.mAmount2,tCore_Data_{0}.iSerialNo,", iYearID);
                        // The product and currency columns are grouped here because the inner
                        // SELECT reads them without aggregation.
                        sbQry.AppendFormat("vmCore_Product.HSNSAC,vmCore_Product.sName,vmCore_Product.sCode,mCurrency.fExchangeRate,");
                        if (bSubLedgerEnabled)
                        {
                            // The party columns read unaggregated by the inner SELECT are grouped
                            // here. Columns added through strQry reach the GROUP BY through
                            // strFldsToConvert instead.
                            sbQry.Append("subledger.sName,subledger.TypeofTaxpayers,subledger.sCode,subledger.sPin,subledger.GSTIN");
                        }
                        else
                        {
                            sbQry.Append("vmCore_Account.sName,vmCore_Account.TypeofTaxpayers,vmCore_Account.sCode,vmCore_Account.sPin,vmCore_Account.GSTIN");
                        }
                        sbQry.Append("");
                        if (!string.IsNullOrEmpty(sCGSTFs))
                        {
                            // The fragments begin with a comma. The check adds one only when it is
                            // missing, so the GROUP BY list stays well-formed.
                            sbQry.AppendFormat(sCGSTFs.Trim().StartsWith(",") ? sCGSTFs : "," + sCGSTFs);
                        }
                        if (!string.IsNullOrEmpty(strFldsToConvert))
                        {
                            sbQry.AppendFormat(strFldsToConvert.Trim().StartsWith(",") ? strFldsToConvert : "," + strFldsToConvert);
                        }
                        // The outer GROUP BY repeats every non-summed output column, so it must
                        // stay in step with the outer SELECT list above. Grouping on iSerialNo in
                        // the inner query keeps each line separate until this outer grouping
                        // merges the lines.
                        sbQry.AppendFormat(" )a GROUP BY sBType,ExportType,iHeaderId,VName,VType,InvNo,InvDate,iInvDate,Product,ProductCode,HSN,IGST,CGST,SGST,Cess,Rate,ValidRate,FUnits,Units,fExchangeRate,");
                        sbQry.Append("EInvEnabled,IRNNumber,AckNo,AckDt,");
                        sbQry.Append("bFooterRoundOff,bFooterOthChg,bFooterDiscount,bFooterCesNonAdVal,StateCesRate,bFooterStateCes,bFooterStateCesNonAdvlAmt,");
                        sbQry.AppendFormat("SupplyTypeCode,SupplyTypeAbbr,SupplyType,SubTypeCode,SubType,DocTypeCode,DocTypeAbbr,DocType,TransModeCode,TransMode,ApproxKM,TransName,TransId,TransDocNo,TransDate,iTransDate,VehicleNo,EWayBillNo,SubSupplyDescription,");
                        sbQry.AppendFormat("TransactionTypeCode,TransactionType,iShipToState,sShipToState,sShipToStateCode,sShipToCity,sShipToPin,iDispatchFromState,sDispatchFromState,sDispatchFromStateCode,sDispatchFromCity,sDispatchFromPin, ");
                        sbQry.AppendFormat("TypeofTaxpayers,CustName,CustCode,CustGSTIN,CustPIN,CustAddress1,CustAddress2,CustCity,CustState,CustStateCode,CustVenState,CustVenStateCode,ExpImpPointPIN,");
                        sbQry.AppendFormat("PrefGSTIN,PrefCompName,PrefAddress1,PrefAddress2,PrefCity,PrefPIN,PrefStateCode,PrefStateName,VouPlaceofSupplyCode,VouPlaceofSupplyName,vehicleType");
                        if (bOnline)
                        {
                            sbQry.AppendFormat(",EWBReason,RemaingDistance,EWBGenDt,EWBValiduptoDt,EWBCancelDt,EWBRejectDt,TripsheetNo,TripsheetDt");
                        }
                        if (!string.IsNullOrEmpty(sSectionFooterFlds))
                        {
                            // Voucher-level footer amounts are appended last, so each one is
                            // grouped on once.
                            sbQry.AppendFormat(sSectionFooterFlds.Trim().StartsWith(",") ? sSectionFooterFlds : "," + sSectionFooterFlds);
                        }
                        // Rows are ordered by HSN and unit only, so lines of different vouchers
                        // that share an HSN sit next to each other.
                        sbQry.AppendFormat(" ORDER BY HSN,Units");
                        strQry1 = sbQry.ToString();
                    }

                    else
                    {
                        // This branch has the same structure as the transaction-currency branch,
                        // except that every amount is multiplied by fExchangeRate before summing.
                        // For example, a taxable value of 100 at rate 82.5 gives 8250.
                        sbQry.AppendFormat("SELECT sBType,ExportType,iHeaderId,VName,VType,InvNo,InvDate,iInvDate,Product,ProductCode,HSN,IGST,CGST,SGST,Cess,Rate,ValidRate,");
                        sbQry.AppendFormat("CAST(ISNULL(SUM(Quantity),0) as decimal(20,2)) Quantity,");
                        // This branch converts every amount to the base currency by multiplying by
                        // the row's exchange rate. A missing rate is treated as 1, so amounts that
                        // are not foreign currency pass through unchanged.
                        sbQry.AppendFormat("SUM(IGSTAmount * ISNULL(fExchangeRate, 1)) IGSTAmount,SUM(CGSTAmount * ISNULL(fExchangeRate, 1)) CGSTAmount,SUM(SGSTAmount * ISNULL(fExchangeRate, 1)) SGSTAmount,SUM(CessAmount * ISNULL(fExchangeRate, 1)) CessAmount,SUM(TaxableValue * ISNULL(fExchangeRate, 1)) TaxableValue,(SUM(IGSTAmount * ISNULL(fExchangeRate, 1)) + SUM(CGSTAmount * ISNULL(fExchangeRate, 1)) + SUM(SGSTAmount * ISNULL(fExchangeRate, 1)) + SUM(CessAmount * ISNULL(fExchangeRate, 1)) + SUM(TaxableValue * ISNULL(fExchangeRate, 1))) InvValue,");
                        if (bRoundOffActiveonVou)
                        {
                            // Footer amounts belong to the voucher, not to a line. They are
                            // therefore taken once and grouped on, not summed; summing would
                            // multiply them by the number of lines.
                            sbQry.AppendFormat("(RoundOff * ISNULL(fExchangeRate, 1)) RoundOff,");
                            sSectionFooterFlds = sSectionFooterFlds + ",RoundOff";
                        }
                        else
                        {
                            sbQry.AppendFormat("SUM(RoundOff * ISNULL(fExchangeRate, 1)) RoundOff,");
                        }
                        if (bOtherCharActiveonVou)
                        {
                            sbQry.AppendFormat("(OtherCharges * ISNULL(fExchangeRate, 1)) OtherCharges,");
                            sSectionFooterFlds = sSectionFooterFlds + ",OtherCharges";
                        }
                        else
                        {
                            sbQry.AppendFormat("SUM(OtherCharges * ISNULL(fExchangeRate, 1)) OtherCharges,");
                        }
                        if (bDiscountActiveonVou)
                        {
                            sbQry.AppendFormat("(Discount * ISNULL(fExchangeRate, 1)) Discount,");
                            sSectionFooterFlds = sSectionFooterFlds + ",Discount";
                        }
                        else
                        {
                            sbQry.AppendFormat("SUM(Discount * ISNULL(fExchangeRate, 1)) Discount,");
                        }
                        if (bCFSActiveonVou)
                        {
                            sbQry.AppendFormat("(CesNonAdVal * ISNULL(fExchangeRate, 1)) CesNonAdVal,");
                            sSectionFooterFlds = sSectionFooterFlds + ",CesNonAdVal";
                        }
                        else
                        {
                            sbQry.AppendFormat("SUM(CesNonAdVal * ISNULL(fExchangeRate, 1)) CesNonAdVal,");
                        }
                        if (bStateCESActiveonVou)
                        {
                            sbQry.AppendFormat("(StateCesAmt * ISNULL(fExchangeRate, 1)) StateCesAmt,");
                            sSectionFooterFlds = sSectionFooterFlds + ",StateCesAmt";
                        }
                        else
                        {
                            sbQry.AppendFormat("SUM(StateCesAmt * ISNULL(fExchangeRate, 1)) StateCesAmt,");
                        }
                        if (bStateNonAdvanceCESActiveonVou)
                        {
                            sbQry.AppendFormat("(StateCesNonAdvlAmt * ISNULL(fExchangeRate, 1)) StateCesNonAdvlAmt,");
                            sSectionFooterFlds = sSectionFooterFlds + ",StateCesNonAdvlAmt";
                        }
                        else
                        {
                            sbQry.AppendFormat("SUM(StateCesNonAdvlAmt * ISNULL(fExchangeRate, 1)) StateCesNonAdvlAmt,");
                        }
                        sbQry.AppendFormat("bFooterRoundOff,bFooterOthChg,bFooterDiscount,bFooterCesNonAdVal,StateCesRate,bFooterStateCes,bFooterStateCesNonAdvlAmt,");
                        sbQry.AppendFormat("SupplyTypeCode,SupplyTypeAbbr,SupplyType,SubTypeCode,SubType,DocTypeCode,DocTypeAbbr,DocType,TransModeCode,TransMode,ApproxKM,TransName,TransId,TransDocNo,TransDate,iTransDate,VehicleNo,EWayBillNo,SubSupplyDescription,");
                        sbQry.AppendFormat("TransactionTypeCode,TransactionType,iShipToState,sShipToState,sShipToStateCode,sShipToCity,sShipToPin,iDispatchFromState,sDispatchFromState,sDispatchFromStateCode,sDispatchFromCity,sDispatchFromPin,");
                        sbQry.AppendFormat("TypeofTaxpayers,CustName,CustCode,CustGSTIN,CustAddress1,CustAddress2,CustCity,CustPIN,CustState,CustStateCode,CustVenState,CustVenStateCode,ExpImpPointPIN,");
                        sbQry.AppendFormat("PrefGSTIN,PrefCompName,PrefAddress1,PrefAddress2,PrefCity,PrefPIN,PrefStateCode,PrefStateName,");
                        sbQry.Append("EInvEnabled,IRNNumber,AckNo,AckDt,");
                        sbQry.AppendFormat("FUnits,Units,");
                        sbQry.AppendFormat("fExchangeRate,VouPlaceofSupplyCode,VouPlaceofSupplyName,vehicleType ");
                        if (bOnline)
                        {
                            sbQry.AppendFormat(",EWBReason,RemaingDistance,EWBGenDt,EWBValiduptoDt,EWBCancelDt,EWBRejectDt,TripsheetNo,TripsheetDt");
                        }
                        sbQry.Append(" FROM (");
                        // The inner query is identical to the transaction-currency branch. Only
                        // the outer SELECT applies the exchange rate.
                        sbQry.AppendFormat("SELECT tCore_Header_{0}.iHeaderId,cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo, tCore_Header_{0}.iDate iInvDate,", iYearID);

                        if (iVoucherCount > 1)
                        {
                            if (bBTSelectionOnHdrBdyFlds)
                            {
                                sbQry.Append("CASE WHEN (ISNULL(theader.BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(theader.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(theader.BusinessTypes, 0) = 2) THEN 'EXP' WHEN (ISNULL(theader.BusinessTypes, 0) = 3) THEN 'IMP' ELSE '' END as sBType,");
                                strFldsToConvert = strFldsToConvert + " ,theader.BusinessTypes";
                            }
                            else
                            {
                                if (bSubLedgerEnabled)
                                {
                                    sbQry.Append("CASE WHEN (ISNULL(subledger.BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(subledger.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(subledger.BusinessTypes, 0) = 2) THEN 'EXP' WHEN (ISNULL(subledger.BusinessTypes, 0) = 3) THEN 'IMP' ELSE '' END as sBType,");
                                    strFldsToConvert = strFldsToConvert + " ,subledger.BusinessTypes";
                                }
                                else
                                {
                                    sbQry.Append("CASE WHEN (ISNULL(vmCore_Account.BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(vmCore_Account.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(vmCore_Account.BusinessTypes, 0) = 2) THEN 'EXP' WHEN (ISNULL(vmCore_Account.BusinessTypes, 0) = 3) THEN 'IMP' ELSE '' END as sBType,");
                                    strFldsToConvert = strFldsToConvert + " ,vmCore_Account.BusinessTypes";
                                }
                            }
                        }
                        else
                        {
                            // With a single section, the constant business type is quoted with its
                            // quotes doubled.
                            sbQry.Append("'" + (sBType ?? "").Replace("'", "''") + "' sBType,");
                        }

                        sbQry.AppendFormat("RIGHT('0' + CONVERT(VARCHAR(2), DATEPART(DD, CONVERT(datetime, dbo.fGST_IntToDate(tCore_Header_{0}.iDate), 105))), 2) +'/' + RIGHT('0' + CONVERT(VARCHAR(2), DATEPART(MM, CONVERT(datetime, dbo.fGST_IntToDate(tCore_Header_{0}.iDate), 105))), 2) + '/' + CAST(DATEPART(YEAR, CONVERT(datetime, dbo.fGST_IntToDate(tCore_Header_{0}.iDate), 105)) AS VARCHAR(4)) InvDate,", iYearID);
                        sbQry.AppendFormat("ISNULL(vmCore_Product.HSNSAC, '') HSN,ISNULL(vmCore_Product.sName, '') Product,ISNULL(vmCore_Product.sCode, '') ProductCode,", iYearID);

                        if (bSubLedgerEnabled)
                        {
                            sbQry.Append("ISNULL(subledger.sName,'') CustName,ISNULL(subledger.TypeofTaxpayers, 0) TypeofTaxpayers,ISNULL(subledger.sCode,'') CustCode,ISNULL(mCurrency.fExchangeRate, 1) fExchangeRate,");
                        }
                        else
                        {
                            sbQry.Append("ISNULL(vmCore_Account.sName,'') CustName,ISNULL(vmCore_Account.TypeofTaxpayers, 0) TypeofTaxpayers,ISNULL(vmCore_Account.sCode,'') CustCode,ISNULL(mCurrency.fExchangeRate, 1) fExchangeRate,");
                        }

                        if (iShipAddIsASeperateMasterGSTIN > 0)
                        {
                            if (bSubLedgerEnabled)
                            {
                                sbQry.Append("CASE WHEN (ISNULL(sdtbl.sCode,'') = 'NA') THEN (CASE WHEN (ISNULL(subledger.GSTIN,'') <> '') THEN subledger.GSTIN ELSE 'URP' END) ELSE (CASE WHEN (ISNULL(sdtbl.GSTIN,'') <> '') THEN sdtbl.GSTIN ELSE 'URP' END) END as CustGSTIN,");
                            }
                            else
                            {
                                sbQry.Append("CASE WHEN (ISNULL(sdtbl.sCode,'') = 'NA') THEN (CASE WHEN (ISNULL(vmCore_Account.GSTIN,'') <> '') THEN vmCore_Account.GSTIN ELSE 'URP' END) ELSE (CASE WHEN (ISNULL(sdtbl.GSTIN,'') <> '') THEN sdtbl.GSTIN ELSE 'URP' END) END as CustGSTIN,");
                            }
                            strFldsToConvert = strFldsToConvert + " ,sdtbl.GSTIN";
                        }
                        else
                        {
                            if (bSubLedgerEnabled)
                            {
                                sbQry.Append("CASE WHEN (ISNULL(subledger.GSTIN,'') <> '') THEN subledger.GSTIN ELSE 'URP' END as CustGSTIN,");
                            }
                            else
                            {
                                sbQry.Append("CASE WHEN (ISNULL(vmCore_Account.GSTIN,'') <> '') THEN vmCore_Account.GSTIN ELSE 'URP' END as CustGSTIN,");
                            }
                        }

                        if ((!string.IsNullOrEmpty(sCGSTInput) || !string.IsNullOrEmpty(sSGSTInput)) && !string.IsNullOrEmpty(sIGSTInput))
                        {
                            // An unmapped half of the CGST/SGST pair is read as a literal 0,
                            // which stays out of the GROUP BY list.
                            if (string.IsNullOrEmpty(sCGSTInput)) sCGSTInput = "0";
                            if (string.IsNullOrEmpty(sSGSTInput)) sSGSTInput = "0";
                            // As in the other branch, rates come from the Input columns and
                            // amounts from the Val columns.
                            sbQry.AppendFormat("CAST(ISNULL(" + sIGSTInput + ",0) as decimal(20, 2)) IGST,CAST(ISNULL(" + sIGSTInput.Replace("Input", "Val") + ",0) as decimal(20, 2)) IGSTAmount,CAST(ISNULL(" + sCGSTInput + ",0) as decimal(20, 2)) CGST,CAST(ISNULL(" + sCGSTInput.Replace("Input", "Val") + ",0) as decimal(20, 2)) CGSTAmount,CAST(ISNULL(" + sSGSTInput + ",0) as decimal(20, 2)) SGST,CAST(ISNULL(" + sSGSTInput.Replace("Input", "Val") + ",0) as decimal(20, 2)) SGSTAmount,");

                            sbQry.AppendFormat("CASE WHEN (ISNULL(" + sIGSTInput + ",0) > 0) THEN CAST(ISNULL(" + sIGSTInput + ",0) as decimal(20, 2)) ELSE (CAST(ISNULL(" + sCGSTInput + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sSGSTInput + ",0) as decimal(20, 2))) END as Rate,");

                            sbQry.AppendFormat("CASE WHEN (ISNULL(" + sIGSTInput + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + sIGSTInput + ",0) as decimal(20, 2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN((CAST(ISNULL(" + sCGSTInput + ", 0) as decimal(20, 2)) + CAST(ISNULL(" + sSGSTInput + ", 0) as decimal(20, 2))) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");

                            if (string.IsNullOrEmpty(sTVal))
                            {
                                sbQry.AppendFormat("CASE WHEN (ISNULL(" + sIGSTInput + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTInput + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGSTInput.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTInput + ") as decimal(20, 2)) + cast(SUM(" + sSGSTInput + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGSTInput.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTInput.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) END as TaxableValue,");
                                // For example, IGST 0, CGST 0 and SGST 0 with line amount -250
                                // give InvValue 250.00, because ABS is applied to mAmount2.
                                sbQry.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTInput + ",0) + ISNULL(" + sCGSTInput + ",0) + ISNULL(" + sSGSTInput + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sIGSTInput + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTInput.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTInput + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGSTInput.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTInput.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTInput.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTInput + ") as decimal(20, 2)) + cast(SUM(" + sSGSTInput + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGSTInput.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTInput.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) ,0) END) END as InvValue,", iYearID);
                            }
                            else
                            {
                                sbQry.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTInput + ",0) + ISNULL(" + sCGSTInput + ",0) + ISNULL(" + sSGSTInput + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sIGSTInput + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTInput.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTInput.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTInput.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iYearID);
                            }

                            sCGSTFs = sCGSTFs + (",ISNULL(" + sIGSTInput + ",0),ISNULL(" + sCGSTInput + ",0),ISNULL(" + sSGSTInput + ",0),ISNULL(" + sIGSTInput.Replace("Input", "Val") + ",0),ISNULL(" + sCGSTInput.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTInput.Replace("Input", "Val") + ",0)").Replace(",ISNULL(0,0)", "");
                        }
                        else if (!string.IsNullOrEmpty(sIGSTInput))
                        {
                            sbQry.AppendFormat("CAST(ISNULL(" + sIGSTInput + ",0) as decimal(20, 2)) IGST,CAST(ISNULL(" + sIGSTInput.Replace("Input", "Val") + ",0) as decimal(20, 2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20, 2)) CGST,CAST(ISNULL(0,0) as decimal(20, 2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20, 2)) SGST,CAST(ISNULL(0,0) as decimal(20, 2)) SGSTAmount,");

                            sbQry.AppendFormat("CAST(ISNULL(" + sIGSTInput + ",0) as decimal(20, 2)) Rate,");

                            sbQry.AppendFormat("CASE WHEN (CAST(ISNULL(" + sIGSTInput + ",0) as decimal(20, 2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");

                            if (string.IsNullOrEmpty(sTVal))
                            {
                                // For example, IGST rate 18 and amount 36 give 100 / 18 * 36 =
                                // 200.00 before the exchange rate is applied outside.
                                sbQry.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTInput + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGSTInput.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,");
                                sbQry.AppendFormat("CASE WHEN (ISNULL(" + sIGSTInput + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTInput.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTInput + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGSTInput.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYearID);
                            }
                            else
                            {
                                sbQry.AppendFormat("CASE WHEN (ISNULL(" + sIGSTInput + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTInput.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iYearID);
                            }

                            sCGSTFs = sCGSTFs + ",ISNULL(" + sIGSTInput + ",0),ISNULL(" + sIGSTInput.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sCGSTInput) && !string.IsNullOrEmpty(sSGSTInput))
                        {
                            sbQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20, 2)) IGST,CAST(ISNULL(0,0) as decimal(20, 2)) IGSTAmount,CAST(ISNULL(" + sCGSTInput + ",0) as decimal(20, 2)) CGST,CAST(ISNULL(" + sCGSTInput.Replace("Input", "Val") + ",0) as decimal(20, 2)) CGSTAmount,CAST(ISNULL(" + sSGSTInput + ",0) as decimal(20, 2)) SGST,CAST(ISNULL(" + sSGSTInput.Replace("Input", "Val") + ",0) as decimal(20, 2)) SGSTAmount,");

                            sbQry.AppendFormat("CAST(ISNULL(" + sCGSTInput + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sSGSTInput + ",0) as decimal(20, 2)) Rate,");

                            sbQry.AppendFormat("CASE WHEN ((CAST(ISNULL(" + sCGSTInput + ", 0) as decimal(20, 2)) + CAST(ISNULL(" + sSGSTInput + ", 0) as decimal(20, 2))) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");

                            if (string.IsNullOrEmpty(sTVal))
                            {
                                // For example, CGST 2.5 and SGST 2.5 with amounts 5 and 5 give 100
                                // / 5 * 10 = 200.00.
                                sbQry.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTInput + ") as decimal(20, 2)) + cast(SUM(" + sSGSTInput + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGSTInput.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTInput.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,");
                                sbQry.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTInput + ",0) + ISNULL(" + sSGSTInput + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTInput.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTInput.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTInput + ") as decimal(20, 2)) + cast(SUM(" + sSGSTInput + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGSTInput.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTInput.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) ,0)) END as InvValue,", iYearID);
                            }
                            else
                            {
                                sbQry.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTInput + ",0) + ISNULL(" + sSGSTInput + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTInput.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTInput.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iYearID);
                            }

                            sCGSTFs = sCGSTFs + ",ISNULL(" + sCGSTInput + ",0),ISNULL(" + sSGSTInput + ",0),ISNULL(" + sCGSTInput.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTInput.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sbQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20, 2)) IGST,CAST(ISNULL(0,0) as decimal(20, 2)) CGST,CAST(ISNULL(0,0) as decimal(20, 2)) SGST,CAST(ISNULL(0,0) as decimal(20, 2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20, 2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20, 2)) SGSTAmount,");

                            sbQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20, 2)) Rate, 0 ValidRate,CAST(ISNULL(0,0) as decimal(20, 2)) InvValue,");
                        }
                        if (!string.IsNullOrEmpty(sCessInput))
                        {
                            sbQry.Append("CAST(ISNULL(" + sCessInput + ",0) as decimal(20, 2)) Cess,CAST(ISNULL(" + sCessInput.Replace("Input", "Val") + ", 0) as decimal(20, 2)) CessAmount, ");
                            sCGSTFs = sCGSTFs + ",ISNULL(" + sCessInput + ",0),ISNULL(" + sCessInput.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sbQry.Append("CAST(ISNULL(0, 0) as decimal(20, 2)) Cess,CAST(ISNULL(0, 0) as decimal(20, 2)) CessAmount, ");
                        }
                        // A mapped taxable-value column overrides the back-calculation, because
                        // the back-calculated alias is only emitted when sTVal is empty.
                        if (!string.IsNullOrEmpty(sTVal))
                        {
                            sbQry.AppendFormat("CAST(ISNULL(" + sTVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,");
                            sCGSTFs = sCGSTFs + ",ISNULL(" + sTVal.Replace("Input", "Val") + ",0)";
                        }
                        else if (string.IsNullOrEmpty(sIGSTInput) && (string.IsNullOrEmpty(sCGSTInput) || string.IsNullOrEmpty(sSGSTInput)))
                        {
                            sbQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20, 2)) TaxableValue, ");
                        }

                        if (!string.IsNullOrEmpty(sRoundOffFs))
                        {
                            sbQry.AppendFormat("CAST(ISNULL(" + sRoundOffFs.Replace("Input", "Val") + ", 0) as decimal(20, 2)) RoundOff,");
                            sCGSTFs = sCGSTFs + ",ISNULL(" + sRoundOffFs.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sbQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) RoundOff,");
                        }
                        if (bRoundOffActiveonVou)
                        {
                            sbQry.Append("1 bFooterRoundOff,");
                        }
                        else
                        {
                            sbQry.Append("0 bFooterRoundOff,");
                        }

                        if (!string.IsNullOrEmpty(sOtherChargesByUserFs))
                        {
                            sbQry.AppendFormat("CAST(ISNULL(" + sOtherChargesByUserFs.Replace("Input", "Val") + ", 0) as decimal(20, 2)) OtherCharges,");
                            sCGSTFs = sCGSTFs + ",ISNULL(" + sOtherChargesByUserFs.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sbQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) OtherCharges,");
                        }
                        if (bOtherCharActiveonVou)
                        {
                            sbQry.Append("1 bFooterOthChg,");
                        }
                        else
                        {
                            sbQry.Append("0 bFooterOthChg,");
                        }

                        if (!string.IsNullOrEmpty(sDiscountByUserFs))
                        {
                            sbQry.AppendFormat("CAST(ISNULL(" + sDiscountByUserFs.Replace("Input", "Val") + ", 0) as decimal(20, 2)) Discount,");
                            sCGSTFs = sCGSTFs + ",ISNULL(" + sDiscountByUserFs.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sbQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                        }
                        if (bDiscountActiveonVou)
                        {
                            sbQry.Append("1 bFooterDiscount,");
                        }
                        else
                        {
                            sbQry.Append("0 bFooterDiscount,");
                        }

                        if (!string.IsNullOrEmpty(sCesNonAdValFs))
                        {
                            sbQry.AppendFormat("CAST(ISNULL(" + sCesNonAdValFs.Replace("Input", "Val") + ", 0) as decimal(20, 2)) CesNonAdVal,");
                            sCGSTFs = sCGSTFs + ",ISNULL(" + sCesNonAdValFs.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sbQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) CesNonAdVal,");
                        }
                        if (bCFSActiveonVou)
                        {
                            sbQry.Append("1 bFooterCesNonAdVal,");
                        }
                        else
                        {
                            sbQry.Append("0 bFooterCesNonAdVal,");
                        }

                        if (!string.IsNullOrEmpty(sStateCESFs))
                        {
                            sbQry.AppendFormat("CAST(ISNULL(" + sStateCESFs + ",0) as decimal(20, 2)) StateCesRate,CAST(ISNULL(" + sStateCESFs.Replace("Input", "Val") + ", 0) as decimal(20, 2)) StateCesAmt,");
                            sCGSTFs = sCGSTFs + ",ISNULL(" + sStateCESFs + ",0),ISNULL(" + sStateCESFs.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sbQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,CAST(ISNULL(0,0) as decimal(20,2)) StateCesAmt,");
                        }
                        if (bStateCESActiveonVou)
                        {
                            sbQry.Append("1 bFooterStateCes,");
                        }
                        else
                        {
                            sbQry.Append("0 bFooterStateCes,");
                        }

                        if (!string.IsNullOrEmpty(sStateCESNonAdvlAmtFs))
                        {
                            sbQry.AppendFormat("CAST(ISNULL(" + sStateCESNonAdvlAmtFs.Replace("Input", "Val") + ", 0) as decimal(20, 2)) StateCesNonAdvlAmt,");
                            sCGSTFs = sCGSTFs + ",ISNULL(" + sStateCESNonAdvlAmtFs.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sbQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) StateCesNonAdvlAmt,");
                        }
                        if (bStateNonAdvanceCESActiveonVou)
                        {
                            sbQry.Append("1 bFooterStateCesNonAdvlAmt,");
                        }
                        else
                        {
                            sbQry.Append("0 bFooterStateCesNonAdvlAmt,");
                        }

                        // strQry is shared by both branches. It was built once above and is not
                        // changed by either branch.
                        sbQry.Append(strQry.ToString() ?? "");
                        sbQry.AppendFormat("dbo.fGST_GetStateTinByMasterId(ISNULL(theader.PlaceofSupply, 0)) VouPlaceofSupplyCode, CASE WHEN(ISNULL(dbo.fGST_GetStateTinByMasterId(ISNULL(theader.PlaceofSupply, 0)), 0) > 0) THEN dbo.fGST_GetPOS(dbo.fGST_GetStateTinByMasterId(ISNULL(theader.PlaceofSupply, 0))) ELSE '' END AS VouPlaceofSupplyName,");

                        sCGSTFs += ",theader.PlaceofSupply";

                        // The unit choice and the Quantity column end the plain column list; the
                        // online columns, when present, follow with a leading comma.
                        if (objPref.bReportUOM)
                        {
                            sbQry.AppendFormat("ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) Units,");
                            sbQry.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantityInBase) as decimal(20, 2)),0) Quantity", iYearID);

                            strFldsToConvert = strFldsToConvert + " ,vmCore_Product.iDefaultBaseUnitName, tCore_Indta_" + iYearID.ToString() + ".fQuantityInBase";
                        }
                        else
                        {
                            sbQry.AppendFormat("ISNULL(mCore_Units.sName,'') FUnits,dbo.fGST_GetFUnits(mCore_Units.sName) Units,");
                            sbQry.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantity) as decimal(20, 2)),0) Quantity", iYearID);

                            strFldsToConvert = strFldsToConvert + " ,mCore_Units.sName, tCore_Indta_" + iYearID.ToString() + ".fQuantity";
                        }

                        if (bOnline)
                        {
                            sbQry.AppendFormat(",ISNULL(theader.EWBReason,0) as EWBReason,ISNULL(theader.RemaingDistance,0) as RemaingDistance,ISNULL(theader.EWBGenDt, '') as EWBGenDt, ISNULL(theader.EWBValiduptoDt, '') as EWBValiduptoDt, ISNULL(theader.EWBCancelDt, '') as EWBCancelDt, ISNULL(theader.EWBRejectDt, '') as EWBRejectDt, ISNULL(theader.TripsheetNo,'') as TripsheetNo,ISNULL(theader.TripsheetDt, '') as TripsheetDt");
                            sCGSTFs += ",theader.EWBReason,theader.RemaingDistance,theader.EWBGenDt,theader.EWBValiduptoDt,theader.EWBCancelDt,theader.EWBRejectDt,theader.TripsheetNo,theader.TripsheetDt";
                        }

                        sbQry.AppendFormat(" FROM tCore_Header_{0}", iYearID);
                        sbQry.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearID);
                        sbQry.AppendFormat(" JOIN cCore_Vouchers_{0}  ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearID);
                        // The joins mirror the transaction-currency branch, so both branches read
                        // the same source rows.
                        sbQry.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVoucherType, iYearID);
                        sbQry.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", iVoucherType, iYearID);

                        if (bSubLedgerEnabled)
                        {
                            sbQry.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", iYearID);
                            sbQry.AppendFormat(" LEFT JOIN vmCore_SubLedger subledger ON subledger.iMasterId = subledgertag.iTag{1} ", iYearID, (int)SubLedgerFields.BillToPartSLGSTFieldsMstr);
                        }
                        else
                        {
                            sbQry.AppendFormat(" LEFT JOIN vmCore_Account ON vmCore_Account.iMasterId = tCore_Data_{0}.iBookNo", iYearID);
                        }

                        sbQry.AppendFormat(" JOIN tCore_Indta_{0} ON tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearID);
                        sbQry.AppendFormat(" LEFT JOIN tCore_IndtaBodyScreenData_{0} ON tCore_IndtaBodyScreenData_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearID);
                        sbQry.AppendFormat(" LEFT JOIN vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{0}.iProduct", iYearID);

                        sbQry.AppendFormat(" LEFT JOIN vmCore_State ON vmCore_State.iMasterId = theader.PlaceofSupply", iYearID);
                        sbQry.AppendFormat(" LEFT JOIN mCore_Units on tCore_Indta_{0}.iUnit = mCore_Units.iMasterId", iYearID);
                        if (bOtherCharActiveonVou || bDiscountActiveonVou || bCFSActiveonVou || bStateCESActiveonVou || bStateNonAdvanceCESActiveonVou || bRoundOffActiveonVou)
                        {
                            sbQry.AppendFormat(" LEFT JOIN tCore_IndtaFooterScreenData_{0} on tCore_IndtaFooterScreenData_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearID);
                        }
                        sbQry.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", iYearID);
                        sbQry.AppendFormat(" ", iYearID);
                        sbQry.AppendFormat(" " + sVouMasterTables + " ", iYearID);
                        // The filters are the same as in the other branch: voucher type, current
                        // version, authorised, optionally not suspended, and item lines only.
                        sbQry.AppendFormat(" WHERE tCore_Header_{0}.iVoucherType = {1} ", iYearID, iVoucherType);
                        sbQry.AppendFormat(" AND tCore_Header_{0}.bVersion = 0", iYearID);
                        sbQry.AppendFormat(" AND tCore_Header_{0}.iAuth = 1", iYearID);
                        if (!bCancelledeInvoice)
                        {
                            sbQry.AppendFormat(" AND tCore_Header_{0}.bSuspended = 0", iYearID);
                        }
                        sbQry.AppendFormat(" AND (tCore_Data_{0}.iType = 0)", iYearID);
                        sbQry.AppendFormat(" AND vmCore_Product.iTreeId = 0", iYearID);

                        if (bSubLedgerEnabled)
                        {
                            sbQry.AppendFormat(" AND subledger.iTreeId = 0", iYearID);
                        }
                        else
                        {
                            sbQry.AppendFormat(" AND vmCore_Account.iTreeId = 0", iYearID);
                        }

                        if (iFromdate > 0 && iTodate > 0)
                        {
                            sbQry.AppendFormat(" AND tCore_Header_{0}.iDate between {1} and {2} ", iYearID, iFromdate, iTodate);
                        }

                        if (!string.IsNullOrEmpty(sCustomer))
                        {
                            if (bSubLedgerEnabled)
                            {
                                sbQry.AppendFormat(" AND subledger.iMasterId = {0} ", GetSafeSqlIdList(sCustomer));
                            }
                            else
                            {
                                sbQry.AppendFormat(" AND tCore_Data_{0}.iBookNo = {1} ", iYearID, GetSafeSqlIdList(sCustomer));
                            }
                        }

                        if (!string.IsNullOrEmpty(sMETag))
                        {
                            sbQry.AppendFormat(" AND tCore_Data_{0}.iFaTag IN ({1}) ", iYearID, GetSafeSqlIdList(sMETag));
                        }

                        if (!string.IsNullOrEmpty(sVoucherNo))
                        {
                            sbQry.AppendFormat(" AND tCore_Header_{0}.sVoucherNo = '{1}' ", iYearID, sVoucherNo.Replace("'", "''"));
                        }

                        // The inner GROUP BY matches the other branch, and iSerialNo keeps each
                        // line separate.
                        sbQry.AppendFormat(" GROUP BY tCore_Header_{0}.iHeaderId,cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate,tCore_Data_{0}.mAmount2,tCore_Data_{0}.iSerialNo,", iYearID);
                        sbQry.AppendFormat("vmCore_Product.HSNSAC,vmCore_Product.sName,vmCore_Product.sCode,mCurrency.fExchangeRate,");
                        if (bSubLedgerEnabled)
                        {
                            sbQry.Append("subledger.sName,subledger.TypeofTaxpayers,subledger.sCode,subledger.sPin,subledger.GSTIN");
                        }
                        else
                        {
                            sbQry.Append("vmCore_Account.sName,vmCore_Account.TypeofTaxpayers,vmCore_Account.sCode,vmCore_Account.sPin,vmCore_Account.GSTIN");
                        }
                        sbQry.Append("");
                        if (!string.IsNullOrEmpty(sCGSTFs))
                        {
                            sbQry.AppendFormat(sCGSTFs.Trim().StartsWith(",") ? sCGSTFs : "," + sCGSTFs);
                        }
                        if (!string.IsNullOrEmpty(strFldsToConvert))
                        {
                            sbQry.AppendFormat(strFldsToConvert.Trim().StartsWith(",") ? strFldsToConvert : "," + strFldsToConvert);
                        }
                        // fExchangeRate is grouped on in the outer query, so lines with different
                        // rates stay in separate rows.
                        sbQry.AppendFormat(" )a GROUP BY sBType,ExportType,iHeaderId,VName,VType,InvNo,InvDate,iInvDate,Product,ProductCode,HSN,IGST,CGST,SGST,Cess,Rate,ValidRate,FUnits,Units,fExchangeRate,");
                        sbQry.Append("EInvEnabled,IRNNumber,AckNo,AckDt,");
                        sbQry.Append("bFooterRoundOff,bFooterOthChg,bFooterDiscount,bFooterCesNonAdVal,StateCesRate,bFooterStateCes,bFooterStateCesNonAdvlAmt,");
                        sbQry.AppendFormat("SupplyTypeCode,SupplyTypeAbbr,SupplyType,SubTypeCode,SubType,DocTypeCode,DocTypeAbbr,DocType,TransModeCode,TransMode,ApproxKM,TransName,TransId,TransDocNo,TransDate,iTransDate,VehicleNo,EWayBillNo,SubSupplyDescription,");
                        sbQry.AppendFormat("TransactionTypeCode,TransactionType,iShipToState,sShipToState,sShipToStateCode,sShipToCity,sShipToPin,iDispatchFromState,sDispatchFromState,sDispatchFromStateCode,sDispatchFromCity,sDispatchFromPin, ");
                        sbQry.AppendFormat("TypeofTaxpayers,CustName,CustCode,CustGSTIN,CustPIN,CustAddress1,CustAddress2,CustCity,CustState,CustStateCode,CustVenState,CustVenStateCode,ExpImpPointPIN,");
                        sbQry.AppendFormat("PrefGSTIN,PrefCompName,PrefAddress1,PrefAddress2,PrefCity,PrefPIN,PrefStateCode,PrefStateName,VouPlaceofSupplyCode,VouPlaceofSupplyName,vehicleType");
                        if (bOnline)
                        {
                            sbQry.AppendFormat(",EWBReason,RemaingDistance,EWBGenDt,EWBValiduptoDt,EWBCancelDt,EWBRejectDt,TripsheetNo,TripsheetDt");
                        }
                        if (!string.IsNullOrEmpty(sSectionFooterFlds))
                        {
                            sbQry.AppendFormat(sSectionFooterFlds.Trim().StartsWith(",") ? sSectionFooterFlds : "," + sSectionFooterFlds);
                        }
                        // The same ordering as the other branch is used.
                        sbQry.AppendFormat(" ORDER BY HSN,Units");
                        strQry1 = sbQry.ToString();
                    }

                        // Only the first table of the result set is used.
                        DataSet ds = objBLReg.GetData(strQry1, ref strError1, iCompanyId);

                        if (ds != null)
                        {
                            dt = ds.Tables[0];

                            if (dt.Rows.Count > 0)
                            {
                                // ConvertToList maps the rows to EWayBillExcelJSON objects. It
                                // runs for every non-empty result, even when no PIN change
                                // follows.
                                List<EWayBillExcelJSON> lstEWBExcle = objBLGen.ConvertToList<EWayBillExcelJSON>(dt);

                                if (lstEWBExcle.Count > 0)
                                {
                                    // For exports the customer PIN in the result is replaced by
                                    // the port PIN. The table is then rebuilt from the list,
                                    // because the change was made to list items and not to the
                                    // original DataTable.
                                    if (bExpImpPointPIN && lstEWBExcle.Where(x => x.sBType == "EXP").Count() > 0)
                                    {
                                        lstEWBExcle.Where(x => x.sBType == "EXP").ToList().ForEach(x =>
                                        {

                                            // When the port master table could not be resolved,
                                            // ExpImpPointPIN is the literal '0', and that value
                                            // replaces CustPIN.
                                            x.CustPIN = x.ExpImpPointPIN;

                                        });

                                        // ToDataTable rebuilds dt from the objects, so the
                                        // returned columns come from EWayBillExcelJSON rather than
                                        // straight from the query.
                                        dt = objBLGen.ToDataTable(lstEWBExcle);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A null DataSet is the only path that copies the lookup error into
                            // strError. The error is also written to the log with the current
                            // time.
                            dt = new System.Data.DataTable();

                            FConvert.LogFile("Almeno8GSTBL.log", System.DateTime.Now.ToString() + " [BLPreferences] GetEWayBillExcelJSONData : " + strError1);
                            strError = strError1;
                        }
                    return dt;
                }
                // Reached only when the mapping list is empty; dt is still the empty table created
                // at the start.
                return dt;
            }
            catch (Exception eX)
            {
                // The exception message replaces strError and is logged with a timestamp. Apart
                // from strError, callers cannot tell this empty table from a query that returned
                // no rows.
                FConvert.LogFile("Almeno8GSTBL.log", System.DateTime.Now.ToString() + " [BLPreferences] GetEWayBillExcelJSONData : " + eX.Message);
                strError = eX.Message;
                return new System.Data.DataTable();
            }
        }

        /// <summary>
        /// For example, "12, 34" becomes "12,34" and "x5" becomes "5". Minus signs are kept, so
        /// negative ids stay intact.
        /// </summary>
        private static string GetSafeSqlIdList(string sValue)
        {
            // Keeps only digits, commas and minus signs. This lets id lists be placed straight
            // into the SQL text without any quoting. An input with no valid characters becomes an
            // empty string.
            return new string((sValue ?? string.Empty).Where(ch => char.IsDigit(ch) || ch == ',' || ch == '-').ToArray());
        }
    }
}
