/*
 * Builds lists of GSTFieldsMapping entries, each pairing a GST parameter name with the focus
 * field, column, table and join keys its value is read from. RetItemsFields, RetInvFields and
 * RetInvFieldsInw return fixed lists. GetGSTInwardFields assembles the list for one inward section
 * in a fixed order: section-specific leading entries (B2B and B2BUR reuse RetInvFieldsInw and
 * RetItemsFieldsInw), then one default entry, then entries derived from the caller's list by
 * matching against the voucher type's own fields. It relies on the shared objBLPreferences and
 * objBLGen objects and on strError, which those calls fill when they fail. Every failure is logged
 * to NorvaRaBL.log and makes the method return null.
 */
using DradeVel.DataStructs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using Focus.Common.DataStructs;
using DradeVel.BL;

namespace IxlaBex.GST.BL
{
    public partial class BLGeneralW
    {
        /// <summary>
        /// Returns three item-level mappings. Only hsn_sc names a source: the HSNSAC column of
        /// vmCore_Product keyed by iMasterId, reached from tCore_Indta_ through iProduct. The other
        /// two carry just a parameter name.
        /// </summary>
        List<GSTFieldsMapping> RetItemsFields()
        {
            List<GSTFieldsMapping> lstBIF = new List<GSTFieldsMapping>();
            // Every source field here is an empty string, so the entry holds a parameter name and
            // nothing to read.
            lstBIF.Add(new GSTFieldsMapping { sParameterName = "num", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstBIF.Add(new GSTFieldsMapping { sParameterName = "ty", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            // iHBSFM is 5 on this product-based entry, the same value the account-based entries
            // further down use; the voucher header entries use 1.
            lstBIF.Add(new GSTFieldsMapping { sParameterName = "hsn_sc", sFocusFieldName = "HSN/SAC", sColumn = "HSNSAC", sTableName = "vmCore_Product", sTablePkey = "iMasterId", sJoinTableName = "tCore_Indta_", sJoinPKey = "iProduct",iHBSFM =5});

            return lstBIF;
        }
        /// <summary>
        /// Invoice-level mappings. Compared with RetInvFieldsInw, pos leaves iHBSFM at its default,
        /// prs has an empty focus name, and four more name-only entries follow (od_num, od_dt,
        /// etin, inv_typ).
        /// </summary>
        List<GSTFieldsMapping> RetInvFields()
        {
            List<GSTFieldsMapping> lstBIF = new List<GSTFieldsMapping>();
            lstBIF.Add(new GSTFieldsMapping { sParameterName = "flag", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstBIF.Add(new GSTFieldsMapping { sParameterName = "chksum", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            // inum and idt read sVoucherNo and iDate straight from tCore_Header_ with no join, so
            // their key fields stay empty.
            lstBIF.Add(new GSTFieldsMapping { sParameterName = "inum", sFocusFieldName = "VNo", sColumn = "sVoucherNo", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "",iHBSFM=1,bCustField=true });
            lstBIF.Add(new GSTFieldsMapping { sParameterName = "idt", sFocusFieldName = "VDate", sColumn = "iDate", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
            // The invoice value comes from mAmount2 on tCore_Data_, keyed by iBodyId and joined to
            // tCore_Header_ on iHeaderId.
            lstBIF.Add(new GSTFieldsMapping { sParameterName = "val", sFocusFieldName = "Inv Value", sColumn = "mAmount2", sTableName = "tCore_Data_", sTablePkey = "iBodyId", sJoinTableName = "tCore_Header_", sJoinPKey = "iHeaderId", iHBSFM = 1,bCustField = true });
            // pos reads StateName from vmCore_Account by iMasterId but sets neither iHBSFM nor
            // bCustField, so both keep their defaults.
            lstBIF.Add(new GSTFieldsMapping { sParameterName = "pos", sFocusFieldName = "State Code", sColumn = "StateName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "" });
            lstBIF.Add(new GSTFieldsMapping { sParameterName = "prs", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstBIF.Add(new GSTFieldsMapping { sParameterName = "od_num", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstBIF.Add(new GSTFieldsMapping { sParameterName = "od_dt", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstBIF.Add(new GSTFieldsMapping { sParameterName = "etin", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstBIF.Add(new GSTFieldsMapping { sParameterName = "inv_typ", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });

            return lstBIF;
        }
        /// <summary>
        /// Returns the mapping list for sSectionName, or null if either lookup fails or anything
        /// throws. The sParameterName of entries in lstGFM is overwritten in place by the rename
        /// switch below, so the caller's list comes back altered. A null lstGFM throws at Count and
        /// ends in the catch, giving null.
        /// </summary>
        List<GSTFieldsMapping> GetGSTInwardFields(int iCompId, int iVoucherType, string sSectionName, List<GSTFieldsMapping> lstGFM)
        {
            List<GSTFieldsMapping> lstGFMN = new List<GSTFieldsMapping>();
            try
            {
                // The voucher type's own field definitions. Every entry of lstGFM is matched
                // against these by sFocusFieldName, and only a match supplies column, table and
                // join data.
                List<GSTFieldsMapping> lstBIF = objBLPreferences.GetVoucherFieldsByVoucherType_(iCompId, iVoucherType, ref strError);
                // A null result means the lookup failed; strError then holds the reason that gets
                // logged.
                if (lstBIF == null)
                {
                    Focus.Common.DataStructs.FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [BLGeneralW] GetGSTInwardFields : " + strError);
                    return null;
                }
                Boolean bIsPhyStockGRN = false;
                // Fetches the voucher types whose base type is in the listed set. If iVoucherType
                // is one of them, bIsPhyStockGRN is set, and that changes how amount rows are
                // added for tax parameters further down.
                List<IdNamePair> lstIDName = objBLGen.GetVTypesByBaseVType("4096,3840,4608,4864", ref strError, 0);
                if (lstIDName == null)
                {
                    Focus.Common.DataStructs.FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [BLGeneralW] GetGSTInwardFields : " + strError);
                    return null;
                }
                // Equivalent to Any: one matching ID is enough to set the flag.
                if(lstIDName.Where(x=>x.ID == iVoucherType).Count() >0)
                    bIsPhyStockGRN = true;


                // Holds the amount parameter paired with the current rate parameter. It is cleared
                // for each tax entry, so a value never carries over to the next one.
                String sCol = string.Empty;

                // Picks the leading entries by exact, case-sensitive section name. Any other name
                // adds none, and the list starts with the default entry.
                if (sSectionName == "B2B")
                {
                    // For B2B, ctin (GSTIN from vmCore_Account) comes first, then the inward
                    // invoice fields, then the item fields.
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "ctin", sFocusFieldName = "GSTIN", sColumn = "GSTIN", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5, bCustField = true });
                    lstGFMN = lstGFMN.Concat(RetInvFieldsInw()).ToList();
                    lstGFMN = lstGFMN.Concat(RetItemsFieldsInw()).ToList();
                }
                else if (sSectionName == "B2BUR")
                {
                    // B2BUR uses the same invoice and item fields as B2B but has no ctin entry at
                    // the front.
                    lstGFMN = lstGFMN.Concat(RetInvFieldsInw()).ToList();
                    lstGFMN = lstGFMN.Concat(RetItemsFieldsInw()).ToList();
                    // cname is added after the invoice and item fields, not before them. It reads
                    // sName from vmCore_Account, joined from tCore_Data on iBookNo.
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "cname", sFocusFieldName = "Customer/Vendor", sColumn = "sName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "tCore_Data", sJoinPKey = "iBookNo", iHBSFM = 5,bCustField=true });
                }
                else if (sSectionName == "Impofservicesbills")
                {
                    // The services import section builds its list inline. Unlike the inward
                    // invoice list it has no pos or prs, and its value parameter is ival rather
                    // than val.
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "flag", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "chksum", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "inum", sFocusFieldName = "VNo", sColumn = "sVoucherNo", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "idt", sFocusFieldName = "VDate", sColumn = "iDate", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "ival", sFocusFieldName = "Inv Value", sColumn = "mAmount2", sTableName = "tCore_Data_", sTablePkey = "iBodyId", sJoinTableName = "tCore_Header_", sJoinPKey = "iHeaderId", iHBSFM = 1, bCustField = true });
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "hsn_sc", sFocusFieldName = "HSN/SAC", sColumn = "HSNSAC", sTableName = "vmCore_Product", sTablePkey = "iMasterId", sJoinTableName = "tCore_Indta_", sJoinPKey = "iProduct", iHBSFM = 5 });
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "elg", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "tx_i", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "tc_i", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "tx_cs", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "tc_cs", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                }
                else if (sSectionName == "Importofgoods")
                {
                    // The goods import section uses the same sources as the services section, with
                    // parameter names prefixed boe_ for number, date and value.
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "flag", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "chksum", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "boe_num", sFocusFieldName = "VNo", sColumn = "sVoucherNo", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "boe_dt", sFocusFieldName = "VDate", sColumn = "iDate", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "boe_val", sFocusFieldName = "Inv Value", sColumn = "mAmount2", sTableName = "tCore_Data_", sTablePkey = "iBodyId", sJoinTableName = "tCore_Header_", sJoinPKey = "iHeaderId", iHBSFM = 1, bCustField = true });
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "hsn_sc", sFocusFieldName = "HSN/SAC", sColumn = "HSNSAC", sTableName = "vmCore_Product", sTablePkey = "iMasterId", sJoinTableName = "tCore_Indta_", sJoinPKey = "iProduct", iHBSFM = 5 });
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "elg", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "tx_i", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "tc_i", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "tx_cs", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "tc_cs", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                }
                else if (sSectionName == "CN-Purchase" || sSectionName == "DN-Purchase" || sSectionName == "CN-Sales" || sSectionName == "DN-Sales")
                {
                    // The four note sections share one list. nt_num and i_num both read
                    // sVoucherNo, and the date and value use the boe_ names.
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "cgstin", sFocusFieldName = "GSTIN", sColumn = "GSTIN", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5, bCustField = true });
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "typ", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "cname", sFocusFieldName = "Customer/Vendor", sColumn = "sName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "tCore_Data", sJoinPKey = "iBookNo", iHBSFM = 5, bCustField = true });
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "flag", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "ty", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "chksum", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "nt_num", sFocusFieldName = "VNo", sColumn = "sVoucherNo", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "i_num", sFocusFieldName = "VNo", sColumn = "sVoucherNo", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "boe_dt", sFocusFieldName = "VDate", sColumn = "iDate", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "boe_val", sFocusFieldName = "Inv Value", sColumn = "mAmount2", sTableName = "tCore_Data_", sTablePkey = "iBodyId", sJoinTableName = "tCore_Header_", sJoinPKey = "iHeaderId", iHBSFM = 1, bCustField = true });
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "hsn_sc", sFocusFieldName = "HSN/SAC", sColumn = "HSNSAC", sTableName = "vmCore_Product", sTablePkey = "iMasterId", sJoinTableName = "tCore_Indta_", sJoinPKey = "iProduct", iHBSFM = 5 });
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "elg", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "tia", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "tx_i", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = "tc_i", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                }

                // One entry with every field left at its default is appended after the section
                // entries. Entries derived from lstGFM always follow it.
                lstGFMN.Add(new GSTFieldsMapping());
                List<GSTFieldsMapping> lstNew = new List<GSTFieldsMapping>();
                // For each caller entry, lstNew is rebuilt as all voucher fields with the same
                // focus name. Only its first element is ever used.
                for (int i = 0; i < lstGFM.Count; i++)
                {
                    lstNew = lstBIF.Where(x => x.sFocusFieldName == lstGFM[i].sFocusFieldName).ToList();
                    // Renames the caller's names to short parameter names, for example "CGST"
                    // becomes "crt" and "Taxable Value" becomes "txval". Names with no case stay
                    // as they are. The renaming writes into lstGFM itself, so passing the same
                    // list again finds the short names and no case matches.
                    switch (lstGFM[i].sParameterName)
                    {
                        case "CGST":
                            lstGFM[i].sParameterName = "crt";
                            break;
                        case "SGST":
                            lstGFM[i].sParameterName = "srt";
                            break;
                        case "IGST":
                            lstGFM[i].sParameterName = "irt";
                            break;
                        case "Cess":
                            lstGFM[i].sParameterName = "csrt";
                            break;
                        case "Taxable Value":
                            lstGFM[i].sParameterName = "txval";
                            break;
                        case "Round Off":
                            lstGFM[i].sParameterName = "roundoff";
                            break;
                        case "Export Type":
                            lstGFM[i].sParameterName = "ex_tp";
                            break;
                        case "Shipping Bill No":
                            lstGFM[i].sParameterName = "sbnum";
                            break;
                        case "Shipping Bill Date":
                            lstGFM[i].sParameterName = "sbdt";
                            break;
                        case "Port Code":
                            lstGFM[i].sParameterName = "sbpcode";
                            break;
                        case "Bill of Entry No":
                            lstGFM[i].sParameterName = "BillofEntryNumber";
                            break;
                        case "Bill of Entry Date":
                            lstGFM[i].sParameterName = "BillofEntryDate";
                            break;
                        case "Bill of Entry Value":
                            lstGFM[i].sParameterName = "BillofEntryValue";
                            break;
                        case "CVType":
                            lstGFM[i].sParameterName = "Type";
                            break;
                        case "sNarration":
                            lstGFM[i].sParameterName = "rsn";
                            break;
                    }

                    // These six parameters can produce a rate row plus an amount row. Every other
                    // parameter goes to the else branch and gives at most one row.
                    if (lstGFM[i].sParameterName == "crt" || lstGFM[i].sParameterName == "srt" || lstGFM[i].sParameterName == "irt" || lstGFM[i].sParameterName == "csrt" || lstGFM[i].sParameterName == "txval" || lstGFM[i].sParameterName=="roundoff")
                    {
                        // txval is kept even when the voucher type has no field with its focus
                        // name. The other five are dropped without any row when there is no match.
                        if (lstNew.Count > 0 || lstGFM[i].sParameterName == "txval")
                        {
                            sCol = string.Empty;

                            // Pairs each rate parameter with its amount parameter: irt with iamt,
                            // crt with camt, srt with samt, csrt with csamt, roundoff with
                            // roundoffamt. txval leaves sCol empty.
                            if (lstGFM[i].sParameterName == "irt")
                            {
                                sCol = "iamt";
                            }
                            else if (lstGFM[i].sParameterName == "crt")
                            {
                                sCol = "camt";
                            }
                            else if (lstGFM[i].sParameterName == "srt")
                            {
                                sCol = "samt";
                            }
                            else if (lstGFM[i].sParameterName == "csrt")
                            {
                                sCol = "csamt";
                            }
                            else if (lstGFM[i].sParameterName == "roundoff")
                            {
                                sCol = "roundoffamt";
                            }

                            String sColValue = string.Empty;
                            // 3 is used only when nothing matched, which can only happen for
                            // txval. A match replaces it with the voucher field's iHBSFM.
                            int iHBSFMN = 3;
                            if (lstNew.Count > 0)
                            {
                                iHBSFMN = lstNew[0].iHBSFM;
                                // The rate row takes its sources from the matched voucher field
                                // and adds "Inp" to its focus name. It keeps the caller's
                                // iDrAccount and iCrAccount.
                                lstGFMN.Add(new GSTFieldsMapping { sParameterName = lstGFM[i].sParameterName, sFocusFieldName = lstNew[0].sFocusFieldName + "Inp", sColumn = lstNew[0].sColumn, sTableName = lstNew[0].sTableName, sTablePkey = lstNew[0].sTablePkey, sJoinTableName = lstNew[0].sJoinTableName, sJoinPKey = lstNew[0].sJoinPKey, iDrAccount = lstGFM[i].iDrAccount, iCrAccount = lstGFM[i].iCrAccount, iHBSFM = iHBSFMN, bCustField = true });
                                sColValue = lstNew[0].sColumn;
                                // The amount column is the rate column with "mInput" replaced by
                                // "mVal", so for example mInput7 becomes mVal7. A column name
                                // without that text passes through unchanged.
                                sColValue = sColValue.Replace("mInput", "mVal");
                            }
                            else
                            {
                                // An unmatched txval still gets a row: empty sources, zero
                                // accounts and iHBSFM 3.
                                lstGFMN.Add(new GSTFieldsMapping { sParameterName = lstGFM[i].sParameterName, sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iDrAccount = 0, iCrAccount = 0, iHBSFM = iHBSFMN, bCustField = true });
                            }
                            // For the voucher types found above, an amount row is added whenever
                            // there was a match, with iHBSFM fixed at 3. Because this branch does
                            // not check sCol, a matched txval also adds a second row whose
                            // parameter name is empty.
                            if (bIsPhyStockGRN)
                            {
                                if (lstNew.Count > 0)
                                {
                                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = sCol, sFocusFieldName = lstNew[0].sFocusFieldName, sColumn = sColValue, sTableName = lstNew[0].sTableName, sTablePkey = lstNew[0].sTablePkey, sJoinTableName = lstNew[0].sJoinTableName, sJoinPKey = lstNew[0].sJoinPKey, iHBSFM = 3, bCustField = true });
                                }
                            }
                            else
                            {
                                // For other voucher types an amount row needs both a match and a
                                // non-empty sCol, so txval only ever gets its rate row. Here
                                // iHBSFM is copied from the matched field.
                                if (lstNew.Count > 0 && !string.IsNullOrEmpty(sCol))
                                {
                                    iHBSFMN = lstNew[0].iHBSFM;
                                    lstGFMN.Add(new GSTFieldsMapping { sParameterName = sCol, sFocusFieldName = lstNew[0].sFocusFieldName, sColumn = sColValue, sTableName = lstNew[0].sTableName, sTablePkey = lstNew[0].sTablePkey, sJoinTableName = lstNew[0].sJoinTableName, sJoinPKey = lstNew[0].sJoinPKey, iHBSFM = iHBSFMN, bCustField = true });
                                }
                            }
                        }
                    }
                    else
                    {
                        // A non-tax entry is added only if its focus name matched. It always gets
                        // iHBSFM 1 and no accounts, and bCustField keeps its default.
                        if (lstNew.Count() > 0)
                        {
                            lstGFMN.Add(new GSTFieldsMapping { sParameterName = lstGFM[i].sParameterName, sFocusFieldName = lstNew[0].sFocusFieldName, sColumn = lstNew[0].sColumn, sTableName = lstNew[0].sTableName, sTablePkey = lstNew[0].sTablePkey, sJoinTableName = lstNew[0].sJoinTableName, sJoinPKey = lstNew[0].sJoinPKey, iHBSFM = 1 });
                        }
                    }
                }

                // For both import sections, the rows renamed from CGST and SGST and their camt and
                // samt amount rows are removed. IGST, cess, taxable value and round-off rows
                // remain.
                if (sSectionName == "Impofservicesbills" || sSectionName == "Importofgoods") lstGFMN = lstGFMN.Where(x => x.sParameterName != "crt" && x.sParameterName != "camt" && x.sParameterName != "srt" && x.sParameterName != "samt").ToList();
            }
            catch (Exception ex)
            {
                // Only the exception message is logged. The partly built list is discarded and
                // null is returned, the same signal as a failed lookup.
                Focus.Common.DataStructs.FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [BLGeneralW] GetGSTInwardFields : " + ex.Message);
                return null;
            }
            return lstGFMN;
        }
        /// <summary>
        /// Inward invoice-level mappings used by B2B and B2BUR. Unlike RetInvFields, pos sets
        /// iHBSFM to 5, prs has the focus name "Y", and there are no od_num, od_dt, etin or inv_typ
        /// entries.
        /// </summary>
        List<GSTFieldsMapping> RetInvFieldsInw()
        {
            List<GSTFieldsMapping> lstBIF = new List<GSTFieldsMapping>();
            lstBIF.Add(new GSTFieldsMapping { sParameterName = "flag", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstBIF.Add(new GSTFieldsMapping { sParameterName = "chksum", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstBIF.Add(new GSTFieldsMapping { sParameterName = "inum", sFocusFieldName = "VNo", sColumn = "sVoucherNo", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
            lstBIF.Add(new GSTFieldsMapping { sParameterName = "idt", sFocusFieldName = "VDate", sColumn = "iDate", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
            lstBIF.Add(new GSTFieldsMapping { sParameterName = "val", sFocusFieldName = "Inv Value", sColumn = "mAmount2", sTableName = "tCore_Data_", sTablePkey = "iBodyId", sJoinTableName = "tCore_Header_", sJoinPKey = "iHeaderId", iHBSFM = 1, bCustField = true });
            // pos reads StateName from vmCore_Account by iMasterId with no join table.
            lstBIF.Add(new GSTFieldsMapping { sParameterName = "pos", sFocusFieldName = "State Code", sColumn = "StateName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5 });
            // prs has a focus name but no column, table or keys to read a value from.
            lstBIF.Add(new GSTFieldsMapping { sParameterName = "prs", sFocusFieldName = "Y", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });

            return lstBIF;
        }
    }
}
