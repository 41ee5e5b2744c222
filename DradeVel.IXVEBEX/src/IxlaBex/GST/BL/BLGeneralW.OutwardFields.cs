/*
 * Builds the ordered list of GST parameter-to-column mappings for one outward return section of a
 * company's voucher type, and returns null if anything fails. It first loads the voucher type's
 * configured fields and checks whether the voucher type is derived from any of four base voucher
 * types. A fixed block of mappings is then chosen by section name. After that it appends one
 * mapping per user-supplied entry, resolved by focus field name against the voucher fields;
 * tax-rate entries also get paired amount entries. The caller's mapping list is renamed in place
 * along the way, and the B2CL section has its CGST/SGST and reverse-charge entries stripped at the
 * end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DradeVel.DataStructs;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using TelsaRix.Schema;
using System.Data;
using DradeVel.BL;
using System.Web;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.BL;
using System.ServiceModel;
using FControls;
using Focus.Masters.BL;
using Focus.Transactions.BL;
using Focus.GSTN.API;
using ClosedXML.Excel;
using CGSTN = Focus.GSTN;
using Formatting = Newtonsoft.Json.Formatting;
using Transactions = Focus.Transactions;

namespace IxlaBex.GST.BL
{
        public partial class BLGeneralW
    {

        /// <summary>
        /// Returns the section's fixed mappings followed by the resolved user mappings, or null
        /// when either lookup fails or any exception is raised. A null return is a failure signal,
        /// as distinct from an unmatched section name, which still yields a list holding only the
        /// blank entry and any resolved user mappings. The sParameterName of entries in lstGFM is
        /// overwritten with the short keys, so the caller's list is changed by the call. lstGFM
        /// must not be null, or the loop throws and the catch turns that into a null result.
        /// </summary>
        private List<GSTFieldsMapping> GetGSTOutwardFields(int iCompId, int iVoucherType, string sSectionName, List<GSTFieldsMapping> lstGFM)
            {
                // Accumulates the result in order: the section block first, then a blank entry,
                // then the resolved user entries. Later Where filters rebuild this list rather
                // than editing it.
                List<GSTFieldsMapping> lstOutput = new List<GSTFieldsMapping>();
                // Every field configured for the voucher type; user entries are matched against it
                // by sFocusFieldName.
                List<GSTFieldsMapping> lstVFields;
                // Set when the voucher type is among those derived from the listed base types; it
                // decides how the amount entry paired with a tax rate is built.
                bool bBlnPur = false;
                // Amount key (iamt, camt, samt, csamt or roundoffamt) paired with the current
                // tax-rate key. It stays empty for txval.
                string sLocalCustame = string.Empty;
                string sLocalCustameinp = string.Empty;
                // Value column derived from the matched rate column, used for the paired amount
                // entry.
                string sELgColumn = string.Empty;

                try
                {
                    // strError is filled by the callee on failure and written to the log below.
                    lstVFields = objBLPreferences.GetVoucherFieldsByVoucherType_(iCompId, iVoucherType, ref strError);
                    if (lstVFields == null)
                    {
                        FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [BLGeneralW] GetGSTOutwardFields : " + strError);
                        return null;
                    }

                bBlnPur = false;
                // The base voucher type ids are passed as one comma-separated string, and 0 is
                // passed as the last argument.
                List<IdNamePair> lstBaseVouchers = objBLGen.GetVTypesByBaseVType("4096,3840,4608,4864", ref strError, 0);
                // The log label here reads GetGSTInwardFields, so entries from this failure appear
                // under that name in NorvaRaBL.log.
                if (lstBaseVouchers == null)
                {
                    FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [BLGeneralW] GetGSTInwardFields : " + strError);
                    return null;
                }
                // Only membership matters. A voucher type appearing more than once in the lookup
                // still just sets the flag.
                if (lstBaseVouchers.Where(x => x.ID == iVoucherType).Count() > 0)
                    bBlnPur = true;

                // Resets the scratch strings before the section block. Inside the loop, the amount
                // key is reset again for each tax entry.
                sLocalCustame = string.Empty;
                sLocalCustameinp = string.Empty;
                sELgColumn = string.Empty;

                // The branches are tested in order, so a section name listed here and in a later
                // condition only ever gets this block. The party GSTIN comes first, then the
                // shared invoice and item fields, then empty original-invoice placeholders.
                if (sSectionName == "B2B" || sSectionName == "B2BUR" || sSectionName == "Refund Voucher" || sSectionName == "Reverse Charge (UR Dealer)")
                {
                    // Reads the GSTIN column from vmCore_Account keyed by iMasterId, with no join
                    // table, and is flagged as a custom field.
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "ctin", sFocusFieldName = "GSTIN", sColumn = "GSTIN", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5, bCustField = true });
                    // The shared invoice mappings from RetInvFields are placed ahead of the shared
                    // item mappings from RetItemsFields; several sections reuse this pair in the
                    // same order.
                    lstOutput = lstOutput.Concat(RetInvFields()).ToList();
                    lstOutput = lstOutput.Concat(RetItemsFields()).ToList();
                    // Placeholder with every source left empty, so it names a parameter but points
                    // at no column.
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "oinum", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "oidt", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                }
                else if (sSectionName == "B2C")
                {
                    // B2C uses Mn-prefixed keys for state and customer name, while B2CL uses
                    // unprefixed keys for the same sources. Anything keyed on the exact parameter
                    // name has to use the right form for each section.
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "Mnstate_cd", sFocusFieldName = "State Code", sColumn = "StateName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5 });
                    // The customer name comes from vmCore_Account, joined to tCore_Data through
                    // iBookNo.
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "Mncname", sFocusFieldName = "Customer/Vendor", sColumn = "sName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "tCore_Data", sJoinPKey = "iBookNo", iHBSFM = 5, bCustField = true });
                    lstOutput = lstOutput.Concat(RetInvFields()).ToList();
                    lstOutput = lstOutput.Concat(RetItemsFields()).ToList();
                }
                else if (sSectionName == "B2CL")
                {
                    // Same sources as B2C, but with plain keys and with original-invoice
                    // placeholders after the shared fields.
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "state_cd", sFocusFieldName = "State Code", sColumn = "StateName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5 });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "cname", sFocusFieldName = "Customer/Vendor", sColumn = "sName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "tCore_Data", sJoinPKey = "iBookNo", iHBSFM = 5, bCustField = true });
                    lstOutput = lstOutput.Concat(RetInvFields()).ToList();
                    lstOutput = lstOutput.Concat(RetItemsFields()).ToList();
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "oinum", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "oidt", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                }
                else if (sSectionName == "B2CS")
                {
                    // B2CS adds no invoice-level fields from RetInvFields. Its block mixes
                    // header-style placeholders, state and HSN sources, the shared item fields,
                    // and original-value placeholders, in that order.
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "flag", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "chksum", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "sply_ty", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "state_cd", sFocusFieldName = "State Code", sColumn = "StateName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5 });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "ty", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    // The HSN/SAC code comes from vmCore_Product, joined to tCore_Indta_ through
                    // iProduct.
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "hsn_sc", sFocusFieldName = "HSN/SAC", sColumn = "HSNSAC", sTableName = "vmCore_Product", sTablePkey = "iMasterId", sJoinTableName = "tCore_Indta_", sJoinPKey = "iProduct", iHBSFM = 5 });
                    lstOutput = lstOutput.Concat(RetItemsFields()).ToList();
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "prs", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "od_num", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "od_dt", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "etin", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    // Unlike state_cd above, pos sets no iHBSFM, so it keeps the type's default
                    // value.
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "pos", sFocusFieldName = "State Code", sColumn = "StateName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "" });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "typ", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "omon", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "oty", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    // Original HSN and original state reuse the same product and account columns
                    // as the current values.
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "ohsn_sc", sFocusFieldName = "Original HSN/SAC", sColumn = "HSNSAC", sTableName = "vmCore_Product", sTablePkey = "iMasterId", sJoinTableName = "tCore_Indta_", sJoinPKey = "iProduct", iHBSFM = 5 });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "osupst_cd", sFocusFieldName = "Original State", sColumn = "StateName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5 });
                }
                else if (sSectionName == "CN-Purchase" || sSectionName == "DN-Purchase" || sSectionName == "CN-Sales" || sSectionName == "DN-Sales" || sSectionName == "Refund Voucher")
                {
                    // Note-type sections list their fields explicitly and call neither shared
                    // helper, so changes made in RetInvFields or RetItemsFields do not reach them.
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "ctin", sFocusFieldName = "GSTIN", sColumn = "GSTIN", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5, bCustField = true });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "cfs", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5, bCustField = true });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "flag", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "chksum", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "ntty", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    // The note number and date come from the voucher header's sVoucherNo and
                    // iDate, with iHBSFM 1 and no key column.
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "nt_num", sFocusFieldName = "VNo", sColumn = "sVoucherNo", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "nt_dt", sFocusFieldName = "VDate", sColumn = "iDate", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                    // Reverse charge carries a focus field name but no column or table.
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "rchrg", sFocusFieldName = "Reverse Charge", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "val", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "pos", sFocusFieldName = "State Code", sColumn = "StateName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5 });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "num", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "etin", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "ont_num", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "ont_dt", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "inum", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "idt", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                }
                else if (sSectionName == "CDNURSal")
                {
                    // The unregistered-note section takes the customer name and state from the
                    // account master. It takes the reason and value from voucher data.
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "flag", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "chksum", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "mon", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "cname", sFocusFieldName = "Customer/Vendor", sColumn = "sName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "tCore_Data", sJoinPKey = "iBookNo", iHBSFM = 5, bCustField = true });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "state_cd", sFocusFieldName = "State Code", sColumn = "StateName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5 });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "ntty", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    // The reason is read from the narration column and joined on iHeaderId.
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "rsn", sFocusFieldName = "Narration", sColumn = "sNarration", sTableName = "tCore_HeaderData-_", sTablePkey = "iHeaderId", sJoinTableName = "tCore_Data_", sJoinPKey = "iHeaderId", iHBSFM = 1, bCustField = true });
                    // The value is read from mAmount2 in tCore_Data_, keyed by iBodyId and joined
                    // to the header on iHeaderId.
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "val", sFocusFieldName = "Inv Value", sColumn = "mAmount2", sTableName = "tCore_Data_", sTablePkey = "iBodyId", sJoinTableName = "tCore_Header_", sJoinPKey = "iHeaderId", iHBSFM = 1, bCustField = true });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "etin", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "omon", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "ocname", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                }
                else if (sSectionName == "EXP")
                {
                    // The export section starts from the shared invoice fields only, so the filter
                    // that follows touches nothing but those.
                    lstOutput = lstOutput.Concat(RetInvFields()).ToList();
                    // Removes pos, rchrg and etin from the invoice fields before the item fields
                    // are added, so same-named item fields would survive.
                    lstOutput = lstOutput.Where(x => x.sParameterName != "pos" && x.sParameterName != "rchrg" && x.sParameterName != "etin").ToList();
                    lstOutput = lstOutput.Concat(RetItemsFields()).ToList();
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "oinum", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "oidt", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                }
                else if (sSectionName == "Advance Tax")
                {
                    // Advance Tax takes business type and GSTIN from the account joined via
                    // iBookNo, and takes document number and date from the header.
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "flag", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "chksum", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    // The typ key here reads BusinessTypes, whereas in B2CS typ is an empty
                    // placeholder.
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "typ", sFocusFieldName = "Business Types", sColumn = "BusinessTypes", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "tCore_Data_", sJoinPKey = "iBookNo", iHBSFM = 5, bCustField = true });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "cpty", sFocusFieldName = "GSTIN", sColumn = "GSTIN", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "tCore_Data_", sJoinPKey = "iBookNo", iHBSFM = 5, bCustField = true });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "state_cd", sFocusFieldName = "State Code", sColumn = "StateName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5 });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "pos", sFocusFieldName = "State Code", sColumn = "StateName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5 });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "doc_num", sFocusFieldName = "VNo", sColumn = "sVoucherNo", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "doc_dt", sFocusFieldName = "VDate", sColumn = "iDate", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "ad_amt", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    // The shared item fields are added and then any num entry is removed. Because
                    // the Where runs over the whole list so far, it would also drop a num added
                    // above.
                    lstOutput = lstOutput.Concat(RetItemsFields()).ToList();
                    lstOutput = lstOutput.Where(x => x.sParameterName != "num").ToList();
                    // Original-document placeholders are added after the num filter, so they are
                    // not affected by it.
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "ocpty", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "odoc_num", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "odoc_dt", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "omon", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                }
                else if (sSectionName == "Tax Paid")
                {
                    // Tax Paid matches Advance Tax except for invoice number and date. It maps
                    // inum/idt to the header voucher number and date, leaves doc_num/doc_dt empty,
                    // and adds no original-document placeholders.
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "flag", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "chksum", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "typ", sFocusFieldName = "Business Types", sColumn = "BusinessTypes", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "tCore_Data_", sJoinPKey = "iBookNo", iHBSFM = 5, bCustField = true });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "cpty", sFocusFieldName = "GSTIN", sColumn = "GSTIN", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "tCore_Data_", sJoinPKey = "iBookNo", iHBSFM = 5, bCustField = true });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "state_cd", sFocusFieldName = "State Code", sColumn = "StateName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5 });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "inum", sFocusFieldName = "VNo", sColumn = "sVoucherNo", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "idt", sFocusFieldName = "VDate", sColumn = "iDate", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                    // These entries are flagged as custom fields with iHBSFM 1, yet they have no
                    // column or table.
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "doc_num", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "doc_dt", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "pos", sFocusFieldName = "State Code", sColumn = "StateName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5 });
                    lstOutput.Add(new GSTFieldsMapping() { sParameterName = "ad_amt", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    // The same num removal as Advance Tax, run after the item fields are added.
                    lstOutput = lstOutput.Concat(RetItemsFields()).ToList();
                    lstOutput = lstOutput.Where(x => x.sParameterName != "num").ToList();
                }
                // A default-constructed entry is appended after the section block in every case,
                // including unmatched section names. It separates the fixed mappings from the user
                // mappings that follow.
                lstOutput.Add(new GSTFieldsMapping());

                List<GSTFieldsMapping> lstTemp = new List<GSTFieldsMapping>();

                // Each user entry is processed in list order, so the resolved mappings keep the
                // caller's order after the blank entry.
                for (int i = 0; i < lstGFM.Count; i++)
                {
                    // Getting Mapping Fields Values
                    lstTemp = lstVFields.Where(x => x.sFocusFieldName == lstGFM[i].sFocusFieldName).ToList();

                    // Display names are mapped to short keys by overwriting the caller's entry. An
                    // entry already holding a short key, such as crt from an earlier call, falls
                    // through unchanged and is still treated as a tax key below.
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
                        case "ExportType":
                            lstGFM[i].sParameterName = "ex_tp";
                            break;
                        case "ShippingBillNo":
                            lstGFM[i].sParameterName = "sbnum";
                            break;
                        case "ShippingBillDate":
                            lstGFM[i].sParameterName = "sbdt";
                            break;
                        case "PortCode":
                            lstGFM[i].sParameterName = "sbpcode";
                            break;
                        // The three bill-of-entry cases assign the same name back, so those
                        // entries leave the switch unchanged.
                        case "BillofEntryNumber":
                            lstGFM[i].sParameterName = "BillofEntryNumber";
                            break;
                        case "BillofEntryDate":
                            lstGFM[i].sParameterName = "BillofEntryDate";
                            break;
                        case "BillofEntryValue":
                            lstGFM[i].sParameterName = "BillofEntryValue";
                            break;
                        // CVType becomes Type.
                        case "CVType":
                            lstGFM[i].sParameterName = "Type";
                            break;
                        // The name sNarration is mapped to the same rsn key that the
                        // unregistered-note block uses for narration.
                        case "sNarration":
                            lstGFM[i].sParameterName = "rsn";
                            break;
                    }
                    // Only the renamed CGST, SGST, IGST, cess, taxable value and round-off entries
                    // take the rate-and-amount path. Every other parameter takes the
                    // single-mapping path in the else branch.
                    if (lstGFM[i].sParameterName == "crt" || lstGFM[i].sParameterName == "srt" || lstGFM[i].sParameterName == "irt" || lstGFM[i].sParameterName == "csrt" || lstGFM[i].sParameterName == "txval" || lstGFM[i].sParameterName == "roundoff")
                    {
                        // An unmatched tax entry is skipped entirely, except txval, which always
                        // yields at least a blank rate entry. For example, a CGST entry with no
                        // configured field adds nothing.
                        if (lstTemp.Count > 0 || (lstGFM[i].sParameterName == "txval"))
                        {
                            // Both keys are cleared for each entry, so an amount key from a
                            // previous tax entry cannot carry over to txval.
                            sLocalCustameinp = string.Empty;
                            sLocalCustame = string.Empty;
                            // Chooses the amount key from the rate key: irt→iamt, crt→camt,
                            // srt→samt, csrt→csamt, roundoff→roundoffamt. For txval no key is
                            // chosen and sLocalCustame stays empty.
                            if (lstGFM[i].sParameterName == "irt")
                            {
                                sLocalCustame = "iamt";
                            }
                            else if (lstGFM[i].sParameterName == "crt")
                            {
                                sLocalCustame = "camt";
                            }
                            else if (lstGFM[i].sParameterName == "srt")
                            {
                                sLocalCustame = "samt";
                            }
                            else if (lstGFM[i].sParameterName == "csrt")
                            {
                                sLocalCustame = "csamt";
                            }
                            else if (lstGFM[i].sParameterName == "roundoff")
                            {
                                sLocalCustame = "roundoffamt";

                            }
                            // iHBSFM defaults to 3, which is the value kept by the blank txval
                            // entry when no field matched.
                            sELgColumn = string.Empty; int iHBSFM = 3;
                            if (lstTemp.Count > 0)
                            {
                                // When several voucher fields share the focus name, only the first
                                // match is used.
                                iHBSFM = lstTemp[0].iHBSFM;
                                // The rate entry takes the first match's source. Its focus name
                                // gets an Inp suffix, and the debit and credit accounts come from
                                // the user entry. For example, with focus name CGST the entry
                                // becomes CGSTInp.
                                lstOutput.Add(new GSTFieldsMapping() { sParameterName = lstGFM[i].sParameterName, sFocusFieldName = lstTemp[0].sFocusFieldName + "Inp", sColumn = lstTemp[0].sColumn, sTableName = lstTemp[0].sTableName, sTablePkey = lstTemp[0].sTablePkey, sJoinTableName = lstTemp[0].sJoinTableName, sJoinPKey = lstTemp[0].sJoinPKey, iDrAccount = lstGFM[i].iDrAccount, iCrAccount = lstGFM[i].iCrAccount, iHBSFM = iHBSFM, bCustField = true });
                                // The amount column is the rate column with mInput replaced by
                                // mVal. For example, mInput3 becomes mVal3, and a column without
                                // mInput is used as it stands.
                                sELgColumn = lstTemp[0].sColumn;
                                sELgColumn = sELgColumn.Replace("mInput", "mVal");
                            }
                            else
                            {
                                // For an unmatched txval, a rate entry is added with empty
                                // sources, zero accounts and iHBSFM 3.
                                lstOutput.Add(new GSTFieldsMapping() { sParameterName = lstGFM[i].sParameterName, sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iDrAccount = 0, iCrAccount = 0, iHBSFM = iHBSFM, bCustField = true });
                            }
                            // For derived voucher types, the amount entry uses the derived mVal
                            // column and a fixed iHBSFM of 3. It is added even for txval, where
                            // the amount key is empty, so that entry has an empty parameter name.
                            if (bBlnPur && lstTemp.Count > 0)
                                lstOutput.Add(new GSTFieldsMapping() { sParameterName = sLocalCustame, sFocusFieldName = lstTemp[0].sFocusFieldName, sColumn = sELgColumn, sTableName = lstTemp[0].sTableName, sTablePkey = lstTemp[0].sTablePkey, sJoinTableName = lstTemp[0].sJoinTableName, sJoinPKey = lstTemp[0].sJoinPKey, iHBSFM = 3, bCustField = true });
                            else
                            {
                                // For other voucher types, an amount entry is added only when a
                                // field matched and an amount key was chosen. txval therefore gets
                                // no amount entry here.
                                if (lstTemp.Count() > 0)
                                {
                                    if (!string.IsNullOrEmpty(sLocalCustame))
                                    {
                                        // This branch takes iHBSFM from the matched field, unlike
                                        // the derived-voucher branch, which fixes it at 3.
                                        iHBSFM = lstTemp[0].iHBSFM;
                                        lstOutput.Add(new GSTFieldsMapping() { sParameterName = sLocalCustame, sFocusFieldName = lstTemp[0].sFocusFieldName, sColumn = sELgColumn, sTableName = lstTemp[0].sTableName, sTablePkey = lstTemp[0].sTablePkey, sJoinTableName = lstTemp[0].sJoinTableName, sJoinPKey = lstTemp[0].sJoinPKey, iHBSFM = iHBSFM, bCustField = true });
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Non-tax entries are added only when a voucher field matches. Unmatched
                        // ones are silently dropped.
                        if (lstTemp.Count > 0)
                        {
                            // These entries always get iHBSFM 1 and leave bCustField at its
                            // default, whatever the matched field's own values are.
                            lstOutput.Add(new GSTFieldsMapping() { sParameterName = lstGFM[i].sParameterName, sFocusFieldName = lstTemp[0].sFocusFieldName, sColumn = lstTemp[0].sColumn, sTableName = lstTemp[0].sTableName, sTablePkey = lstTemp[0].sTablePkey, sJoinTableName = lstTemp[0].sJoinTableName, sJoinPKey = lstTemp[0].sJoinPKey, iHBSFM = 1 });
                        }
                    }
                }

                // B2CL is filtered after all user entries are added. CGST/SGST rate and amount
                // entries and rchrg are removed from every part of the list, while IGST and cess
                // entries stay.
                if (sSectionName == "B2CL")
                    lstOutput = lstOutput.Where(x => x.sParameterName != "crt" && x.sParameterName != "camt" && x.sParameterName != "srt" && x.sParameterName != "samt" && x.sParameterName != "rchrg").ToList();
                    
                }
                catch (Exception ex)
                {
                    // Exceptions are logged with their message only, and the method returns null
                    // instead of a partial list.
                    FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [BLGeneralW] GetGSTOutWardFields : " + ex.Message);
                    return null;
                }
                // Reached only when no exception occurred and both lookups returned lists.
                return lstOutput;
            }
        }
}
