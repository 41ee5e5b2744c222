/*
 * Builds the ordered list of GST return parameters for one outward return section of a voucher
 * type, pairing each parameter code with the table, column, key and join it is read from. A fixed
 * block of parameters is chosen by section name, partly from RetInvFields and RetItemsFields. The
 * caller's mapped fields in lstGFM are then renamed from display names to short codes and matched
 * by focus field name against the company voucher fields loaded through objBLPref. Tax and value
 * fields produce a rate entry and, for some codes, a paired amount entry whose column is derived
 * from the rate column. The method reads the shared iCompId, objBLPref, objBLGen and sError
 * members, and returns null after logging and showing a message box when a lookup fails or an
 * exception is raised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using FControls;
using Focus.Common.DataStructs;
using Focus.GSTN.API;
using System.Windows.Resources;
using DradeVel.BL;
using DradeVel.DataStructs;
using System.Windows.Media.Animation;
using System.Data;
using System.Data.SqlClient;
namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndVoucherFieldsMapping.xaml
    /// </summary>
    public partial class wndVoucherFieldsMapping : FPopupWindow
    {
        /// <summary>
        /// Returns the parameter list, or null on any failure, so callers must test for null before
        /// use. lstGFM is walked by index and each item's sParameterName is overwritten in place,
        /// so the caller's objects hold the short codes after the call. A section name that matches
        /// no branch adds no fixed block, and the result then holds only the blank entry and the
        /// entries built from the mapped fields.
        /// </summary>
        List<GSTFieldsMapping> GetGSTOutwardFields(int iVoucherType, string sSectionName, List<GSTFieldsMapping> lstGFM)
        {
            // Result list in build order: the fixed section entries first, then one blank entry,
            // then the entries built from lstGFM.
            List<GSTFieldsMapping> lstGSTFields = new List<GSTFieldsMapping>();
            try
            {
                // Company voucher fields for this voucher type. Each mapped field is matched
                // against these by sFocusFieldName, and the first match supplies the table,
                // column, key and join data. A null result means the business layer call failed
                // and left its reason in sError.
                List<GSTFieldsMapping> lstCompFields = objBLPref.GetVoucherFieldsByVoucherType_(iCompId, iVoucherType, ref sError);
                if (lstCompFields == null)
                {
                    // The failure text is written to the UI log with a timestamp, and the same
                    // text is then shown to the user.
                    FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] GetGSTOutwardFields : " + sError);
                    FMessageBox.Show(sError, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    // Returning here leaves no partial list, so callers get the same null as for
                    // an exception further down.
                    return null;
                }
                // Set when iVoucherType is one of the voucher types returned for the listed base
                // types. Later, it makes every matched tax or value field get an extra amount
                // entry with iHBSFM fixed at 3.
                bool bReverseCharge = false;
                // The base voucher type IDs are passed as one comma-separated string. The call
                // returns the voucher types built on them as IdNamePair items, or null with sError
                // set.
                List<IdNamePair> lstReverseChargeVTypes = objBLGen.GetVTypesByBaseVType("4096,3840,4608,4864", ref sError);
                if (lstReverseChargeVTypes == null)
                {
                    FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] GetGSTInwardFields : " + sError);
                    FMessageBox.Show(sError, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }
                // Any returned ID equal to iVoucherType turns on reverse charge handling; an empty
                // list leaves it off.
                if (lstReverseChargeVTypes.Where(x => x.ID == iVoucherType).Count() > 0)
                    bReverseCharge = true;

                // sTaxColumn holds the amount code paired with the current rate code. It is reset
                // for every tax field in the loop, so a value never carries over from an earlier
                // field.
                string sTaxColumn = string.Empty;
                string sGroupType = string.Empty;
                string sTaxType = string.Empty;
                // Each branch appends the fixed parameters for one section in the listed order.
                // The comparisons are exact and case sensitive, so a section name with other
                // casing or spacing falls through every branch.
                if (sSectionName == "B2B" || sSectionName == "B2BUR" || sSectionName == "Refund Voucher" || sSectionName == "Reverse Charge (UR Dealer)")
                {
                    // ctin is read from the GSTIN column of the account master keyed by iMasterId.
                    // It is followed by the shared invoice and item field blocks.
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "ctin", sFocusFieldName = "GSTIN", sColumn = "GSTIN", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5, bCustField = true });
                    lstGSTFields = lstGSTFields.Concat(RetInvFields()).ToList();
                    lstGSTFields = lstGSTFields.Concat(RetItemsFields()).ToList();
                    // oinum and oidt carry empty source data, so they appear in the list as
                    // parameters with nothing mapped to them.
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "oinum", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "oidt", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                }
                else if (sSectionName == "B2C")
                {
                    // B2C uses Mn-prefixed codes for state and customer name. B2CL below uses
                    // state_cd and cname with the same sources.
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "Mnstate_cd", sFocusFieldName = "State Code", sColumn = "StateName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5 });
                    // The customer name comes from sName in the account master, joined to
                    // tCore_Data through iBookNo.
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "Mncname", sFocusFieldName = "Customer/Vendor", sColumn = "sName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "tCore_Data", sJoinPKey = "iBookNo", iHBSFM = 5, bCustField = true });
                    lstGSTFields = lstGSTFields.Concat(RetInvFields()).ToList();
                    lstGSTFields = lstGSTFields.Concat(RetItemsFields()).ToList();
                }
                else if (sSectionName == "B2CL")
                {
                    // Same sources as B2C but with plain codes. B2CL also adds the oinum and oidt
                    // placeholders, and its crt, camt, srt and samt entries are stripped after the
                    // mapping loop.
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "state_cd", sFocusFieldName = "State Code", sColumn = "StateName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5 });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "cname", sFocusFieldName = "Customer/Vendor", sColumn = "sName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "tCore_Data", sJoinPKey = "iBookNo", iHBSFM = 5, bCustField = true });
                    lstGSTFields = lstGSTFields.Concat(RetInvFields()).ToList();
                    lstGSTFields = lstGSTFields.Concat(RetItemsFields()).ToList();
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "oinum", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "oidt", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                }
                else if (sSectionName == "B2CS")
                {
                    // B2CS does not take the invoice block. It lists its own header codes, and the
                    // item fields follow hsn_sc.
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "flag", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "chksum", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "sply_ty", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "state_cd", sFocusFieldName = "State Code", sColumn = "StateName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5 });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "ty", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    // hsn_sc is read from the product master's HSNSAC column, joined to
                    // tCore_Indta_ through iProduct.
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "hsn_sc", sFocusFieldName = "HSN/SAC", sColumn = "HSNSAC", sTableName = "vmCore_Product", sTablePkey = "iMasterId", sJoinTableName = "tCore_Indta_", sJoinPKey = "iProduct", iHBSFM = 5 });
                    lstGSTFields = lstGSTFields.Concat(RetItemsFields()).ToList();
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "prs", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "od_num", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "od_dt", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "etin", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    // pos reuses the account state column but does not set iHBSFM, unlike state_cd
                    // above.
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "pos", sFocusFieldName = "State Code", sColumn = "StateName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "" });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "typ", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "omon", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "oty", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    // The original HSN and original state entries use the same sources as hsn_sc
                    // and state_cd, under different focus names.
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "ohsn_sc", sFocusFieldName = "Original HSN/SAC", sColumn = "HSNSAC", sTableName = "vmCore_Product", sTablePkey = "iMasterId", sJoinTableName = "tCore_Indta_", sJoinPKey = "iProduct", iHBSFM = 5 });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "osupst_cd", sFocusFieldName = "Original State", sColumn = "StateName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5 });
                }
                else if (sSectionName == "CN-Purchase" || sSectionName == "DN-Purchase" || sSectionName == "CN-Sales" || sSectionName == "DN-Sales" || sSectionName == "Refund Voucher")
                {
                    // The credit and debit note sections build their whole fixed list here and use
                    // neither the invoice block nor the item block.
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "ctin", sFocusFieldName = "GSTIN", sColumn = "GSTIN", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5, bCustField = true });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "cfs", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5, bCustField = true });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "flag", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "chksum", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "ntty", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    // The note number and date come straight from tCore_Header_ with no key
                    // column, and are flagged with iHBSFM 1 and bCustField.
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "nt_num", sFocusFieldName = "VNo", sColumn = "sVoucherNo", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "nt_dt", sFocusFieldName = "VDate", sColumn = "iDate", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                    // rchrg has a focus name but no source column, table or key.
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "rchrg", sFocusFieldName = "Reverse Charge", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "val", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "pos", sFocusFieldName = "State Code", sColumn = "StateName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5 });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "num", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "etin", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "ont_num", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "ont_dt", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "inum", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "idt", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                }
                else if (sSectionName == "CDNURSal")
                {
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "flag", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "chksum", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "mon", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    // cname and state_cd use the same account master sources as in B2CL.
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "cname", sFocusFieldName = "Customer/Vendor", sColumn = "sName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "tCore_Data", sJoinPKey = "iBookNo", iHBSFM = 5, bCustField = true });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "state_cd", sFocusFieldName = "State Code", sColumn = "StateName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5 });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "ntty", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    // The reason is taken from the sNarration column, keyed and joined on
                    // iHeaderId.
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "rsn", sFocusFieldName = "Narration", sColumn = "sNarration", sTableName = "tCore_HeaderData-_", sTablePkey = "iHeaderId", sJoinTableName = "tCore_Data_", sJoinPKey = "iHeaderId", iHBSFM = 1, bCustField = true });
                    // val reads mAmount2 from tCore_Data_, keyed by iBodyId and joined to
                    // tCore_Header_ on iHeaderId.
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "val", sFocusFieldName = "Inv Value", sColumn = "mAmount2", sTableName = "tCore_Data_", sTablePkey = "iBodyId", sJoinTableName = "tCore_Header_", sJoinPKey = "iHeaderId", iHBSFM = 1, bCustField = true });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "etin", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "omon", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "ocname", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                }
                else if (sSectionName == "EXP")
                {
                    // EXP starts from the invoice block and drops pos, rchrg and etin before the
                    // item fields are appended, so an item field with one of those names would
                    // still be kept.
                    lstGSTFields = lstGSTFields.Concat(RetInvFields()).ToList();
                    lstGSTFields = lstGSTFields.Where(x => x.sParameterName != "pos" && x.sParameterName != "rchrg" && x.sParameterName != "etin").ToList();
                    lstGSTFields = lstGSTFields.Concat(RetItemsFields()).ToList();
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "oinum", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "oidt", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                }
                else if (sSectionName == "Advance Tax")
                {
                    // Advance Tax lists its own header codes and then the item block.
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "flag", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "chksum", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    // typ and cpty read the business type and GSTIN from the account master,
                    // joined to tCore_Data_ on iBookNo.
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "typ", sFocusFieldName = "Business Types", sColumn = "BusinessTypes", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "tCore_Data_", sJoinPKey = "iBookNo", iHBSFM = 5, bCustField = true });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "cpty", sFocusFieldName = "GSTIN", sColumn = "GSTIN", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "tCore_Data_", sJoinPKey = "iBookNo", iHBSFM = 5, bCustField = true });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "state_cd", sFocusFieldName = "State Code", sColumn = "StateName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5 });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "pos", sFocusFieldName = "State Code", sColumn = "StateName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5 });
                    // doc_num and doc_dt come from the voucher header number and date.
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "doc_num", sFocusFieldName = "VNo", sColumn = "sVoucherNo", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "doc_dt", sFocusFieldName = "VDate", sColumn = "iDate", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "ad_amt", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGSTFields = lstGSTFields.Concat(RetItemsFields()).ToList();
                    // This filter runs after the item fields are added, so any entry named num
                    // gathered up to this point is removed, whichever block added it.
                    lstGSTFields = lstGSTFields.Where(x => x.sParameterName != "num").ToList();
                    // The original-document codes are appended after the filter and have no
                    // source.
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "ocpty", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "odoc_num", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "odoc_dt", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "omon", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                }
                else if (sSectionName == "Tax Paid")
                {
                    // Tax Paid follows the Advance Tax layout but maps the header number and date
                    // to inum and idt. It keeps doc_num and doc_dt with no source and adds no
                    // original-document codes.
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "flag", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "chksum", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "typ", sFocusFieldName = "Business Types", sColumn = "BusinessTypes", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "tCore_Data_", sJoinPKey = "iBookNo", iHBSFM = 5, bCustField = true });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "cpty", sFocusFieldName = "GSTIN", sColumn = "GSTIN", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "tCore_Data_", sJoinPKey = "iBookNo", iHBSFM = 5, bCustField = true });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "state_cd", sFocusFieldName = "State Code", sColumn = "StateName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5 });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "inum", sFocusFieldName = "VNo", sColumn = "sVoucherNo", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "idt", sFocusFieldName = "VDate", sColumn = "iDate", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "doc_num", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "doc_dt", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "pos", sFocusFieldName = "State Code", sColumn = "StateName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5 });
                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = "ad_amt", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstGSTFields = lstGSTFields.Concat(RetItemsFields()).ToList();
                    // As in Advance Tax, num is dropped from everything gathered so far.
                    lstGSTFields = lstGSTFields.Where(x => x.sParameterName != "num").ToList();
                }
                // A blank entry with every member at its default is appended after the section
                // block, even when no section matched, so the mapped fields always follow it.
                lstGSTFields.Add(new GSTFieldsMapping() { });
                // Reassigned on each pass, so it holds only the company fields for the current
                // mapped field.
                List<GSTFieldsMapping> lstcommonFields = new List<GSTFieldsMapping>();
                // lstGFM must not be null. Each of its items is matched, renamed and turned into
                // zero, one or two result entries.
                for (int i = 0; i < lstGFM.Count; i++)
                {
                    // Matching uses the focus name, not the parameter name, so the renaming below
                    // does not change which company fields are found.
                    lstcommonFields = lstCompFields.Where(x => x.sFocusFieldName == lstGFM[i].sFocusFieldName).ToList();
                    // Display names and their unspaced forms are turned into short parameter
                    // codes; names with no case keep their value. Some cases assign the same text
                    // back, which leaves the name unchanged.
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
                        case "TaxableValue":
                            lstGFM[i].sParameterName = "txval";
                            break;
                        case "Round Off":
                        case "RoundOff":
                            lstGFM[i].sParameterName = "roundoff";
                            break;
                        case "Other Charges":
                        case "OtherCharges":
                            lstGFM[i].sParameterName = "OtherCharges";
                            break;
                        case "Cess Non-Advol":
                        case "CessNonAdvol":
                            lstGFM[i].sParameterName = "CesNonAdVal";
                            break;
                        case "State Cess Rate":
                        case "StateCessRate":
                            lstGFM[i].sParameterName = "StateCes";
                            break;
                        case "State Cess Non-Advol":
                        case "StateCessNonAdvol":
                            lstGFM[i].sParameterName = "StateCesNonAdvlAmt";
                            break;
                        //Exp Type
                        case "ExportType":
                            // The export field codes set here are not in the tax list below. They
                            // take the plain branch and are added only when a company field
                            // matches.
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
                        case "BillofEntryNumber":
                            lstGFM[i].sParameterName = "BillofEntryNumber";
                            break;
                        case "BillofEntryDate":
                            lstGFM[i].sParameterName = "BillofEntryDate";
                            break;
                        case "BillofEntryValue":
                            lstGFM[i].sParameterName = "BillofEntryValue";
                            break;
                        //Advance Tax
                        case "CVType":
                            // CVType becomes Type and sNarration becomes rsn; both then take the
                            // plain branch.
                            lstGFM[i].sParameterName = "Type";
                            break;
                        case "sNarration":
                            lstGFM[i].sParameterName = "rsn";
                            break;
                    }
                    // These are the tax and value codes. Discount is accepted only when it arrives
                    // under that exact name, since no case above produces it.
                    if (lstGFM[i].sParameterName == "crt" || lstGFM[i].sParameterName == "srt" || lstGFM[i].sParameterName == "irt" || lstGFM[i].sParameterName == "csrt" || lstGFM[i].sParameterName == "txval" || lstGFM[i].sParameterName == "roundoff" || lstGFM[i].sParameterName == "OtherCharges" || lstGFM[i].sParameterName == "Discount" || lstGFM[i].sParameterName == "CesNonAdVal" || lstGFM[i].sParameterName == "StateCes" || lstGFM[i].sParameterName == "StateCesNonAdvlAmt")
                    {
                        // The rate codes crt, srt, irt and csrt need at least one matching company
                        // field. The other value codes pass even with no match and then get an
                        // empty entry.
                        if (lstcommonFields.Count > 0 || (lstGFM[i].sParameterName == "txval" || lstGFM[i].sParameterName == "roundoff" || lstGFM[i].sParameterName == "OtherCharges" || lstGFM[i].sParameterName == "Discount" || lstGFM[i].sParameterName == "CesNonAdVal" || lstGFM[i].sParameterName == "StateCes")  || lstGFM[i].sParameterName == "StateCesNonAdvlAmt")
                        {
                            sTaxType = string.Empty;
                            sTaxColumn = string.Empty;
                            // Only the four rate codes and roundoff have an amount code. txval,
                            // OtherCharges, Discount and the cess value codes leave sTaxColumn
                            // empty. For example, irt pairs with iamt and crt with camt.
                            if (lstGFM[i].sParameterName == "irt")
                            {
                                sTaxColumn = "iamt";
                            }
                            else if (lstGFM[i].sParameterName == "crt")
                            {
                                sTaxColumn = "camt";
                            }
                            else if (lstGFM[i].sParameterName == "srt")
                            {
                                sTaxColumn = "samt";
                            }
                            else if (lstGFM[i].sParameterName == "csrt")
                            {
                                sTaxColumn = "csamt";
                            }
                            else if (lstGFM[i].sParameterName == "roundoff")
                            {
                                sTaxColumn = "roundoffamt";
                            }
                            string sColumn = string.Empty;
                            // Default mode when no company field matched; a match replaces it with
                            // the company field's iHBSFM.
                            int iHBSFM = 3;
                            if (lstcommonFields.Count > 0)
                            {

                                iHBSFM = lstcommonFields[0].iHBSFM;
                                // The rate entry copies its source data from the first match and
                                // its debit and credit accounts from the mapped field. It also
                                // appends Inp to the focus name, so a focus name Tax is stored as
                                // TaxInp.
                                lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = lstGFM[i].sParameterName, sFocusFieldName = lstcommonFields[0].sFocusFieldName + "Inp", sColumn = lstcommonFields[0].sColumn, sTableName = lstcommonFields[0].sTableName, sTablePkey = lstcommonFields[0].sTablePkey, sJoinTableName = lstcommonFields[0].sJoinTableName, sJoinPKey = lstcommonFields[0].sJoinPKey, iDrAccount = lstGFM[i].iDrAccount, iCrAccount = lstGFM[i].iCrAccount, iHBSFM = iHBSFM, bCustField = true });
                                sColumn = lstcommonFields[0].sColumn;
                                // The amount column is derived from the rate column by text
                                // replacement. A column named mInput5 becomes mVal5, while a name
                                // without mInput is kept as it is.
                                sColumn = sColumn.Replace("mInput", "mVal");
                            }
                            else
                            {
                                // With no match, only value codes reach here. They get an empty
                                // source, zero accounts and iHBSFM 3.
                                lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = lstGFM[i].sParameterName, sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iDrAccount = 0, iCrAccount = 0, iHBSFM = iHBSFM, bCustField = true });
                            }
                            // For reverse charge voucher types, every matched field also gets an
                            // amount entry named by sTaxColumn, with iHBSFM fixed at 3, whatever
                            // sTaxColumn holds.
                            if (bReverseCharge && lstcommonFields.Count > 0)
                                lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = sTaxColumn, sFocusFieldName = lstcommonFields[0].sFocusFieldName, sColumn = sColumn, sTableName = lstcommonFields[0].sTableName, sTablePkey = lstcommonFields[0].sTablePkey, sJoinTableName = lstcommonFields[0].sJoinTableName, sJoinPKey = lstcommonFields[0].sJoinPKey, iHBSFM = 3, bCustField = true });
                            else
                            {
                                // Otherwise an amount entry is added only for a match with a
                                // non-empty sTaxColumn, using the company field's mode. For
                                // example, a matched csrt adds a csamt entry reading the mVal
                                // column derived above.
                                if (lstcommonFields.Count() > 0 && !string.IsNullOrEmpty(sTaxColumn))
                                {
                                    iHBSFM = lstcommonFields[0].iHBSFM;
                                    lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = sTaxColumn, sFocusFieldName = lstcommonFields[0].sFocusFieldName, sColumn = sColumn, sTableName = lstcommonFields[0].sTableName, sTablePkey = lstcommonFields[0].sTablePkey, sJoinTableName = lstcommonFields[0].sJoinTableName, sJoinPKey = lstcommonFields[0].sJoinPKey, iHBSFM = iHBSFM, bCustField = true });
                                }
                            }

                        }
                    }
                    else
                    {
                        // Other fields are added only when a company field matches. They always
                        // get iHBSFM 1 and leave bCustField and the accounts unset.
                        if (lstcommonFields.Count > 0)
                        {
                            lstGSTFields.Add(new GSTFieldsMapping() { sParameterName = lstGFM[i].sParameterName, sFocusFieldName = lstcommonFields[0].sFocusFieldName, sColumn = lstcommonFields[0].sColumn, sTableName = lstcommonFields[0].sTableName, sTablePkey = lstcommonFields[0].sTablePkey, sJoinTableName = lstcommonFields[0].sJoinTableName, sJoinPKey = lstcommonFields[0].sJoinPKey, iHBSFM = 1 });
                        }
                    }
                }
                // For B2CL this removes crt, camt, srt and samt along with any rchrg entry,
                // whichever block added them.
                if (sSectionName == "B2CL")
                    lstGSTFields = lstGSTFields.Where(x => x.sParameterName != "crt" && x.sParameterName != "camt" && x.sParameterName != "srt" && x.sParameterName != "samt" && x.sParameterName != "rchrg").ToList();
            }
            catch (Exception ex)
            {
                // Any exception in the lookups or the list building is logged and shown with its
                // message, and the partly built list is discarded.
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] GetGSTOutwardFields : " + ex.Message);
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
            // Reached only when no lookup failed and no exception was raised.
            return lstGSTFields;
        }
    }
}
