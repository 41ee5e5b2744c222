/*
 * Builds ordered lists of GSTFieldsMapping rows for inward vouchers, each tying a GST parameter
 * name to a voucher column, a table and join keys. Fixed rows come from the helper builders and
 * from the section blocks in GetGSTInwardFields. More rows come from the caller's list, each
 * matched by Focus field name against the custom fields loaded for the voucher type. Tax-like
 * entries produce an input row and, where a rate code applies, an amount row whose column has
 * mInput swapped for mVal. GetGSTInwardFields renames parameter names in the caller's list in
 * place, and it returns null after logging and showing any error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using FControls;
using IdNamePair = Focus.Common.DataStructs.IdNamePair;
using System.Windows.Controls;
using DradeVel.DataStructs;
using DradeVel.BL;

namespace DradeVel.UI
{
    public partial class wndVoucherFieldsMapping : FPopupWindow
    {
        /// <summary>
        /// Returns a new list of 11 invoice-level rows in a fixed order: flag, chksum, inum, idt,
        /// val, pos, prs, od_num, od_dt, etin and inv_typ. Only inum, idt, val and pos name a Focus
        /// field, column and table. The rest keep every string empty and leave iHBSFM and
        /// bCustField at their defaults. A new list is built on each call, so a caller may change
        /// the rows without affecting later calls.
        /// </summary>
        private List<GSTFieldsMapping> RetInvFields()
        {
            // A new GSTFieldsMapping instance is created before each Add, so every row in the list
            // is a separate object and changing one does not change another.
            List<GSTFieldsMapping> lstGFM = new List<GSTFieldsMapping>();
            GSTFieldsMapping objGFM = new GSTFieldsMapping();
            // Rows with every string set to empty still reserve their parameter name and position
            // in the output, so the row order stays fixed even where no voucher column feeds the
            // value.
            objGFM.sParameterName = "flag"; objGFM.sFocusFieldName = ""; objGFM.sColumn = ""; objGFM.sTableName = ""; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; lstGFM.Add(objGFM);
            objGFM = new GSTFieldsMapping();
            objGFM.sParameterName = "chksum"; objGFM.sFocusFieldName = ""; objGFM.sColumn = ""; objGFM.sTableName = ""; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; lstGFM.Add(objGFM);
            objGFM = new GSTFieldsMapping();
            // Invoice number and date are read straight from the header table by column name. The
            // table key and join key stay empty, so these rows need no join to be resolved.
            objGFM.sParameterName = "inum"; objGFM.sFocusFieldName = "VNo"; objGFM.sColumn = "sVoucherNo"; objGFM.sTableName = "tCore_Header_"; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; objGFM.iHBSFM = 1; objGFM.bCustField = true; lstGFM.Add(objGFM);
            objGFM = new GSTFieldsMapping();
            objGFM.sParameterName = "idt"; objGFM.sFocusFieldName = "VDate";  objGFM.sColumn = "iDate"; objGFM.sTableName = "tCore_Header_"; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; objGFM.iHBSFM = 1; objGFM.bCustField = true; lstGFM.Add(objGFM);
            objGFM = new GSTFieldsMapping();
            // Invoice value is taken from mAmount2 in the data table, keyed by iBodyId and joined
            // to the header table on iHeaderId. That lets a body-level amount be tied back to its
            // voucher header.
            objGFM.sParameterName = "val"; objGFM.sFocusFieldName = "Inv Value"; objGFM.sColumn = "mAmount2"; objGFM.sTableName = "tCore_Data_"; objGFM.sTablePkey = "iBodyId"; objGFM.sJoinTableName = "tCore_Header_"; objGFM.sJoinPKey = "iHeaderId"; objGFM.iHBSFM = 1; objGFM.bCustField = true; lstGFM.Add(objGFM);
            objGFM = new GSTFieldsMapping();
            // Place of supply comes from StateName on the account view keyed by iMasterId. In this
            // builder the row sets neither iHBSFM nor bCustField, unlike the matching row in
            // RetInvFieldsInw, which sets iHBSFM to 5.
            objGFM.sParameterName = "pos"; objGFM.sFocusFieldName = "State Code"; objGFM.sColumn = "StateName"; objGFM.sTableName = "vmCore_Account"; objGFM.sTablePkey = "iMasterId"; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; lstGFM.Add(objGFM);
            objGFM = new GSTFieldsMapping();
            // The trailing rows prs, od_num, od_dt, etin and inv_typ carry only their parameter
            // names.
            objGFM.sParameterName = "prs"; objGFM.sFocusFieldName = ""; objGFM.sColumn = ""; objGFM.sTableName = ""; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; lstGFM.Add(objGFM);
            objGFM = new GSTFieldsMapping();
            objGFM.sParameterName = "od_num"; objGFM.sFocusFieldName = ""; objGFM.sColumn = ""; objGFM.sTableName = ""; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; lstGFM.Add(objGFM);
            objGFM = new GSTFieldsMapping();
            objGFM.sParameterName = "od_dt"; objGFM.sFocusFieldName = ""; objGFM.sColumn = ""; objGFM.sTableName = ""; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; lstGFM.Add(objGFM);
            objGFM = new GSTFieldsMapping();
            objGFM.sParameterName = "etin"; objGFM.sFocusFieldName = ""; objGFM.sColumn = ""; objGFM.sTableName = ""; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; lstGFM.Add(objGFM);
            objGFM = new GSTFieldsMapping();
            objGFM.sParameterName = "inv_typ"; objGFM.sFocusFieldName = ""; objGFM.sColumn = ""; objGFM.sTableName = ""; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; lstGFM.Add(objGFM);
            return lstGFM;
        }

        /// <summary>
        /// Returns a new three-row list for item-level parameters: num, ty and hsn_sc. Only hsn_sc
        /// is mapped to a source column. The other two carry only their names and keep every string
        /// empty.
        /// </summary>
        private List<GSTFieldsMapping> RetItemsFields()
        {
            List<GSTFieldsMapping> lstGFM = new List<GSTFieldsMapping>();
            GSTFieldsMapping objGFM = new GSTFieldsMapping();
            objGFM.sParameterName = "num"; objGFM.sFocusFieldName = ""; objGFM.sColumn = ""; objGFM.sTableName = ""; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = "";lstGFM.Add(objGFM);
            objGFM = new GSTFieldsMapping();
            objGFM.sParameterName = "ty"; objGFM.sFocusFieldName = ""; objGFM.sColumn = ""; objGFM.sTableName = ""; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; lstGFM.Add(objGFM);
            objGFM = new GSTFieldsMapping();
            // HSN/SAC is read from the product view keyed by iMasterId and joined to the inventory
            // data table through iProduct, with iHBSFM set to 5. The same row is repeated word for
            // word in the import and note sections of GetGSTInwardFields.
            objGFM.sParameterName = "hsn_sc"; objGFM.sFocusFieldName = "HSN/SAC"; objGFM.sColumn = "HSNSAC"; objGFM.sTableName = "vmCore_Product"; objGFM.sTablePkey = "iMasterId"; objGFM.sJoinTableName = "tCore_Indta_"; objGFM.sJoinPKey = "iProduct"; objGFM.iHBSFM = 5; lstGFM.Add(objGFM);
            return lstGFM;
        }
    
        /// <summary>
        /// Builds the full field list for one GST section of an inward voucher type. The list
        /// starts with the section's fixed rows, then a default-constructed GSTFieldsMapping, then
        /// the rows derived from lstGFM. Each lstGFM entry is matched by sFocusFieldName against
        /// the voucher type's custom fields, and its sParameterName is rewritten in place to a
        /// short code. The method returns null if either lookup fails or any exception is thrown,
        /// after logging the message and showing it in a message box. An unrecognised sSectionName
        /// adds no fixed rows, so only the blank row and the derived rows are returned.
        /// </summary>
        private List<GSTFieldsMapping> GetGSTInwardFields(int iVoucherType, string sSectionName, List<GSTFieldsMapping> lstGFM)
        {
            // lstGFMNew is the result being built. Rows are appended in order, so the position of
            // each Add decides the order the caller receives.
            List<GSTFieldsMapping> lstGFMNew = new List<GSTFieldsMapping>();
            try
            {
                // Loads the custom field definitions for this company and voucher type. sError is
                // filled through the ref argument and is the text logged and shown when the call
                // returns null.
                List<GSTFieldsMapping> lstCustomFields = objBLPref.GetVoucherFieldsByVoucherType_(iCompId, iVoucherType, ref sError);
                // A null list is treated as a failed lookup, and the method returns null at once
                // without building anything. An empty list is not a failure: it only means no
                // lstGFM entry will find a match later.
                if (lstCustomFields == null)
                {
                    global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] GetGSTInwardFields : " + sError);
                    FMessageBox.Show(@sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }
                bool blnCompVouType = false;
                // Fetches the voucher types that belong to the listed base voucher types. This
                // list is used only to decide whether iVoucherType is one of them, which changes
                // how amount rows are added further down.
                List<IdNamePair> lstCompVouTypes = objBLGen.GetVTypesByBaseVType("4096,3840,4608,4864", ref sError, 0);
                if (lstCompVouTypes == null)
                {
                    global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] GetGSTInwardFields : " + sError);
                    FMessageBox.Show(@sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }
                // blnCompVouType is true when at least one returned pair has an ID equal to
                // iVoucherType. Duplicate IDs in the list make no difference.
                if (lstCompVouTypes.Where(x => x.ID == iVoucherType).Count() > 0) blnCompVouType = true;
                // sRate holds the amount parameter code chosen for the current tax entry inside
                // the loop. It is reset for each qualifying entry so a code from an earlier entry
                // cannot carry over.
                string sTRate = string.Empty; string sRate = string.Empty; string sTCRate = string.Empty;
                // Section names are compared with exact, case-sensitive string equality. A name
                // spelled or cased differently falls through every branch and adds no fixed rows.
                if (sSectionName == "B2B")
                {
                    GSTFieldsMapping objGFM = new GSTFieldsMapping();
                    // B2B puts the counterparty GSTIN row (ctin, from the account view) first,
                    // ahead of the invoice and item rows.
                    objGFM.sParameterName = "ctin"; objGFM.sFocusFieldName = "GSTIN"; objGFM.sColumn = "GSTIN"; objGFM.sTableName = "vmCore_Account"; objGFM.sTablePkey = "iMasterId"; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; objGFM.iHBSFM = 5; objGFM.bCustField = true; lstGFMNew.Add(objGFM);
                    // Concat followed by ToList builds a new list each time. The rows from
                    // RetInvFieldsInw therefore come after ctin, and the rows from
                    // RetItemsFieldsInw come after those.
                    lstGFMNew = lstGFMNew.Concat(RetInvFieldsInw()).ToList();
                    lstGFMNew = lstGFMNew.Concat(RetItemsFieldsInw()).ToList();
                }
                else if (sSectionName == "B2BUR")
                {
                    // B2BUR uses the same invoice and item rows as B2B, but has no ctin row at the
                    // front.
                    lstGFMNew = lstGFMNew.Concat(RetInvFieldsInw()).ToList();
                    lstGFMNew = lstGFMNew.Concat(RetItemsFieldsInw()).ToList();
                    GSTFieldsMapping objGFM = new GSTFieldsMapping();
                    // For B2BUR the party name row (cname) is appended after the invoice and item
                    // rows instead of leading them. It reads sName from the account view, joined
                    // to tCore_Data on iBookNo.
                    objGFM.sParameterName = "cname"; objGFM.sFocusFieldName = "Customer/Vendor"; objGFM.sColumn = "sName"; objGFM.sTableName = "vmCore_Account"; objGFM.sTablePkey = "iMasterId"; objGFM.sJoinTableName = "tCore_Data"; objGFM.sJoinPKey = "iBookNo"; objGFM.iHBSFM = 5; objGFM.bCustField = true; lstGFMNew.Add(objGFM);
                }
                else if (sSectionName == "Impofservicesbills")
                {
                    // The import-of-services section builds its rows inline rather than through
                    // RetInvFieldsInw. Its value parameter is named ival, not val, and it has no
                    // pos or prs row.
                    GSTFieldsMapping objGFM = new GSTFieldsMapping();
                    objGFM.sParameterName = "flag"; objGFM.sFocusFieldName = ""; objGFM.sColumn = ""; objGFM.sTableName = ""; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; lstGFMNew.Add(objGFM);
                    objGFM = new GSTFieldsMapping();
                    objGFM.sParameterName = "chksum"; objGFM.sFocusFieldName = ""; objGFM.sColumn = ""; objGFM.sTableName = ""; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; lstGFMNew.Add(objGFM);
                    objGFM = new GSTFieldsMapping();
                    // The invoice number, date and value rows repeat the header and data table
                    // mappings used by RetInvFieldsInw, so any change to those source columns has
                    // to be made in each copy.
                    objGFM.sParameterName = "inum"; objGFM.sFocusFieldName = "VNo"; objGFM.sColumn = "sVoucherNo"; objGFM.sTableName = "tCore_Header_"; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; objGFM.iHBSFM = 1; objGFM.bCustField = true; lstGFMNew.Add(objGFM);
                    objGFM = new GSTFieldsMapping();
                    objGFM.sParameterName = "idt"; objGFM.sFocusFieldName = "VDate"; objGFM.sColumn = "iDate"; objGFM.sTableName = "tCore_Header_"; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; objGFM.iHBSFM = 1; objGFM.bCustField = true; lstGFMNew.Add(objGFM);
                    objGFM = new GSTFieldsMapping();
                    objGFM.sParameterName = "ival"; objGFM.sFocusFieldName = "Inv Value"; objGFM.sColumn = "mAmount2"; objGFM.sTableName = "tCore_Data_"; objGFM.sTablePkey = "iBodyId"; objGFM.sJoinTableName = "tCore_Header_"; objGFM.sJoinPKey = "iHeaderId"; objGFM.iHBSFM = 1; objGFM.bCustField = true; lstGFMNew.Add(objGFM);
                    objGFM = new GSTFieldsMapping();
                    // The import sections put the HSN/SAC row directly among the invoice rows
                    // instead of getting it from an item builder.
                    objGFM.sParameterName = "hsn_sc"; objGFM.sFocusFieldName = "HSN/SAC"; objGFM.sColumn = "HSNSAC"; objGFM.sTableName = "vmCore_Product"; objGFM.sTablePkey = "iMasterId"; objGFM.sJoinTableName = "tCore_Indta_"; objGFM.sJoinPKey = "iProduct"; objGFM.iHBSFM = 5; lstGFMNew.Add(objGFM);
                    objGFM = new GSTFieldsMapping();
                    // The rows elg, tx_i, tc_i, tx_cs and tc_cs carry only their parameter names
                    // and no source column.
                    objGFM.sParameterName = "elg"; objGFM.sFocusFieldName = ""; objGFM.sColumn = ""; objGFM.sTableName = ""; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; lstGFMNew.Add(objGFM);
                    objGFM = new GSTFieldsMapping();
                    objGFM.sParameterName = "tx_i"; objGFM.sFocusFieldName = ""; objGFM.sColumn = ""; objGFM.sTableName = ""; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; lstGFMNew.Add(objGFM);
                    objGFM = new GSTFieldsMapping();
                    objGFM.sParameterName = "tc_i"; objGFM.sFocusFieldName = ""; objGFM.sColumn = ""; objGFM.sTableName = ""; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; lstGFMNew.Add(objGFM);
                    objGFM = new GSTFieldsMapping();
                    objGFM.sParameterName = "tx_cs"; objGFM.sFocusFieldName = ""; objGFM.sColumn = ""; objGFM.sTableName = ""; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; lstGFMNew.Add(objGFM);
                    objGFM = new GSTFieldsMapping();
                    objGFM.sParameterName = "tc_cs"; objGFM.sFocusFieldName = ""; objGFM.sColumn = ""; objGFM.sTableName = ""; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; lstGFMNew.Add(objGFM);
                }
                else if (sSectionName == "Importofgoods")
                {
                    // The import-of-goods block has the same structure as the services block. The
                    // difference is that number, date and value are named boe_num, boe_dt and
                    // boe_val.
                    GSTFieldsMapping objGFM = new GSTFieldsMapping();
                    objGFM.sParameterName = "flag"; objGFM.sFocusFieldName = ""; objGFM.sColumn = ""; objGFM.sTableName = ""; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; lstGFMNew.Add(objGFM);
                    objGFM = new GSTFieldsMapping();
                    objGFM.sParameterName = "chksum"; objGFM.sFocusFieldName = ""; objGFM.sColumn = ""; objGFM.sTableName = ""; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; lstGFMNew.Add(objGFM);
                    objGFM = new GSTFieldsMapping();
                    objGFM.sParameterName = "boe_num"; objGFM.sFocusFieldName = "VNo"; objGFM.sColumn = "sVoucherNo"; objGFM.sTableName = "tCore_Header_"; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; objGFM.iHBSFM = 1; objGFM.bCustField = true; lstGFMNew.Add(objGFM);
                    objGFM = new GSTFieldsMapping();
                    objGFM.sParameterName = "boe_dt"; objGFM.sFocusFieldName = "VDate"; objGFM.sColumn = "iDate"; objGFM.sTableName = "tCore_Header_"; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; objGFM.iHBSFM = 1; objGFM.bCustField = true; lstGFMNew.Add(objGFM);
                    objGFM = new GSTFieldsMapping();
                    objGFM.sParameterName = "boe_val"; objGFM.sFocusFieldName = "Inv Value"; objGFM.sColumn = "mAmount2"; objGFM.sTableName = "tCore_Data_"; objGFM.sTablePkey = "iBodyId"; objGFM.sJoinTableName = "tCore_Header_"; objGFM.sJoinPKey = "iHeaderId"; objGFM.iHBSFM = 1; objGFM.bCustField = true; lstGFMNew.Add(objGFM);
                    objGFM = new GSTFieldsMapping();
                    objGFM.sParameterName = "hsn_sc"; objGFM.sFocusFieldName = "HSN/SAC"; objGFM.sColumn = "HSNSAC"; objGFM.sTableName = "vmCore_Product"; objGFM.sTablePkey = "iMasterId"; objGFM.sJoinTableName = "tCore_Indta_"; objGFM.sJoinPKey = "iProduct"; objGFM.iHBSFM = 5; lstGFMNew.Add(objGFM);
                    objGFM = new GSTFieldsMapping();
                    objGFM.sParameterName = "elg"; objGFM.sFocusFieldName = ""; objGFM.sColumn = ""; objGFM.sTableName = ""; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; lstGFMNew.Add(objGFM);
                    objGFM = new GSTFieldsMapping();
                    objGFM.sParameterName = "tx_i"; objGFM.sFocusFieldName = ""; objGFM.sColumn = ""; objGFM.sTableName = ""; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; lstGFMNew.Add(objGFM);
                    objGFM = new GSTFieldsMapping();
                    objGFM.sParameterName = "tc_i"; objGFM.sFocusFieldName = ""; objGFM.sColumn = ""; objGFM.sTableName = ""; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; lstGFMNew.Add(objGFM);
                    objGFM = new GSTFieldsMapping();
                    objGFM.sParameterName = "tx_cs"; objGFM.sFocusFieldName = ""; objGFM.sColumn = ""; objGFM.sTableName = ""; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; lstGFMNew.Add(objGFM);
                    objGFM = new GSTFieldsMapping();
                    objGFM.sParameterName = "tc_cs"; objGFM.sFocusFieldName = ""; objGFM.sColumn = ""; objGFM.sTableName = ""; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; lstGFMNew.Add(objGFM);
                }
                else if (sSectionName == "CN-Purchase" || sSectionName == "DN-Purchase" || sSectionName == "CN-Sales" || sSectionName == "DN-Sales")
                {
                    // One block serves all four credit and debit note section names, so each of
                    // them gets an identical row list.
                    GSTFieldsMapping objGFM = new GSTFieldsMapping();
                    // The note rows start with cgstin, the party GSTIN from the account view,
                    // followed by typ and cname.
                    objGFM.sParameterName = "cgstin"; objGFM.sFocusFieldName = "GSTIN"; objGFM.sColumn = "GSTIN"; objGFM.sTableName = "vmCore_Account"; objGFM.sTablePkey = "iMasterId"; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; objGFM.iHBSFM = 5; objGFM.bCustField = true; lstGFMNew.Add(objGFM);
                    objGFM = new GSTFieldsMapping();
                    objGFM.sParameterName = "typ"; objGFM.sFocusFieldName = ""; objGFM.sColumn = ""; objGFM.sTableName = ""; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; lstGFMNew.Add(objGFM);
                    objGFM = new GSTFieldsMapping();
                    objGFM.sParameterName = "cname"; objGFM.sFocusFieldName = "Customer/Vendor"; objGFM.sColumn = "sName"; objGFM.sTableName = "vmCore_Account"; objGFM.sTablePkey = "iMasterId"; objGFM.sJoinTableName = "tCore_Data"; objGFM.sJoinPKey = "iBookNo"; objGFM.iHBSFM = 5; objGFM.bCustField = true; lstGFMNew.Add(objGFM);
                    objGFM = new GSTFieldsMapping();
                    objGFM.sParameterName = "flag"; objGFM.sFocusFieldName = ""; objGFM.sColumn = ""; objGFM.sTableName = ""; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; lstGFMNew.Add(objGFM);
                    objGFM = new GSTFieldsMapping();
                    objGFM.sParameterName = "ty"; objGFM.sFocusFieldName = ""; objGFM.sColumn = ""; objGFM.sTableName = ""; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; lstGFMNew.Add(objGFM);
                    objGFM = new GSTFieldsMapping();
                    objGFM.sParameterName = "chksum"; objGFM.sFocusFieldName = ""; objGFM.sColumn = ""; objGFM.sTableName = ""; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; lstGFMNew.Add(objGFM);
                    objGFM = new GSTFieldsMapping();
                    // nt_num and i_num both map to sVoucherNo on the header table, so both
                    // parameters receive the same voucher number.
                    objGFM.sParameterName = "nt_num"; objGFM.sFocusFieldName = "VNo"; objGFM.sColumn = "sVoucherNo"; objGFM.sTableName = "tCore_Header_"; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; objGFM.iHBSFM = 1; objGFM.bCustField = true; lstGFMNew.Add(objGFM);
                    objGFM = new GSTFieldsMapping();
                    objGFM.sParameterName = "i_num"; objGFM.sFocusFieldName = "VNo"; objGFM.sColumn = "sVoucherNo"; objGFM.sTableName = "tCore_Header_"; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; objGFM.iHBSFM = 1; objGFM.bCustField = true; lstGFMNew.Add(objGFM);
                    objGFM = new GSTFieldsMapping();
                    // The note date and value reuse the parameter names boe_dt and boe_val, with
                    // the same header and data table mappings as the other sections.
                    objGFM.sParameterName = "boe_dt"; objGFM.sFocusFieldName = "VDate"; objGFM.sColumn = "iDate"; objGFM.sTableName = "tCore_Header_"; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; objGFM.iHBSFM = 1; objGFM.bCustField = true; lstGFMNew.Add(objGFM);
                    objGFM = new GSTFieldsMapping();
                    objGFM.sParameterName = "boe_val"; objGFM.sFocusFieldName = "Inv Value"; objGFM.sColumn = "mAmount2"; objGFM.sTableName = "tCore_Data_"; objGFM.sTablePkey = "iBodyId"; objGFM.sJoinTableName = "tCore_Header_"; objGFM.sJoinPKey = "iHeaderId"; objGFM.iHBSFM = 1; objGFM.bCustField = true; lstGFMNew.Add(objGFM);
                    objGFM = new GSTFieldsMapping();
                    objGFM.sParameterName = "hsn_sc"; objGFM.sFocusFieldName = "HSN/SAC"; objGFM.sColumn = "HSNSAC"; objGFM.sTableName = "vmCore_Product"; objGFM.sTablePkey = "iMasterId"; objGFM.sJoinTableName = "tCore_Indta_"; objGFM.sJoinPKey = "iProduct"; objGFM.iHBSFM = 5; lstGFMNew.Add(objGFM);
                    objGFM = new GSTFieldsMapping();
                    objGFM.sParameterName = "elg"; objGFM.sFocusFieldName = ""; objGFM.sColumn = ""; objGFM.sTableName = ""; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; lstGFMNew.Add(objGFM);
                    objGFM = new GSTFieldsMapping();
                    // tia, tx_i and tc_i close the note block and carry only their names.
                    objGFM.sParameterName = "tia"; objGFM.sFocusFieldName = ""; objGFM.sColumn = ""; objGFM.sTableName = ""; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; lstGFMNew.Add(objGFM);
                    objGFM = new GSTFieldsMapping();
                    objGFM.sParameterName = "tx_i"; objGFM.sFocusFieldName = ""; objGFM.sColumn = ""; objGFM.sTableName = ""; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; lstGFMNew.Add(objGFM);
                    objGFM = new GSTFieldsMapping();
                    objGFM.sParameterName = "tc_i"; objGFM.sFocusFieldName = ""; objGFM.sColumn = ""; objGFM.sTableName = ""; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; lstGFMNew.Add(objGFM);
                }

                // A default-constructed GSTFieldsMapping is always added here, after the section
                // rows and before any row derived from lstGFM. Its properties keep their type
                // defaults.
                lstGFMNew.Add(new GSTFieldsMapping());
                List<GSTFieldsMapping> FList = new List<GSTFieldsMapping>();
                // The loop visits lstGFM in index order, so derived rows come out in the caller's
                // order. Each entry can add zero, one or two rows.
                for (int i = 0; i <= lstGFM.Count - 1; i++)
                {
                    // The match is made on the entry's Focus field name before the switch renames
                    // anything, so renaming sParameterName has no effect on which custom field is
                    // found. Only FList[0] is used when several custom fields share the name.
                    FList = lstCustomFields.Where(x => x.sFocusFieldName == lstGFM[i].sFocusFieldName).ToList();
                    // The switch changes the caller's own objects. After this method runs, the
                    // entries in lstGFM hold the short codes, and a second call on the same list
                    // no longer matches these cases. Names not listed here are kept as they are.
                    switch (lstGFM[i].sParameterName)
                    {
                        case "CGST":
                            {
                                lstGFM[i].sParameterName = "crt";
                                break;
                            }

                        case "SGST":
                            {
                                lstGFM[i].sParameterName = "srt";
                                break;
                            }

                        case "IGST":
                            {
                                lstGFM[i].sParameterName = "irt";
                                break;
                            }

                        case "Cess":
                            {
                                lstGFM[i].sParameterName = "csrt";
                                break;
                            }

                        // Both the spaced and the unspaced spelling map to the same code. The
                        // paired labels below work the same way.
                        case "Taxable Value":
                        case "TaxableValue":
                            {
                                lstGFM[i].sParameterName = "txval";
                                break;
                            }

                        case "Round Off":
                        case "RoundOff":
                            {
                                lstGFM[i].sParameterName = "roundoff";
                                break;
                            }

                        case "Other Charges":
                        case "OtherCharges":
                            {
                                lstGFM[i].sParameterName = "OtherCharges";
                                break;
                            }

                        case "Cess Non-Advol":
                        case "CessNonAdvol":
                            {
                                lstGFM[i].sParameterName = "CesNonAdVal";
                                break;
                            }

                        case "State Cess Rate":
                        case "StateCessRate":
                            {
                                lstGFM[i].sParameterName = "StateCes";
                                break;
                            }

                        case "State Cess Non-Advol":
                        case "StateCessNonAdvol":
                            {
                                lstGFM[i].sParameterName = "StateCesNonAdvlAmt";
                                break;
                            }

                        case "Export Type":
                            {
                                lstGFM[i].sParameterName = "ex_tp";
                                break;
                            }

                        case "Shipping Bill No":
                            {
                                lstGFM[i].sParameterName = "sbnum";
                                break;
                            }

                        case "Shipping Bill Date":
                            {
                                lstGFM[i].sParameterName = "sbdt";
                                break;
                            }

                        case "Port Code":
                            {
                                lstGFM[i].sParameterName = "sbpcode";
                                break;
                            }

                        case "Bill of Entry No":
                            {
                                lstGFM[i].sParameterName = "BillofEntryNumber";
                                break;
                            }

                        case "Bill of Entry Date":
                            {
                                lstGFM[i].sParameterName = "BillofEntryDate";
                                break;
                            }

                        case "Bill of Entry Value":
                            {
                                lstGFM[i].sParameterName = "BillofEntryValue";
                                break;
                            }

                        // The last cases rename non-tax entries. These go through the generic
                        // branch further down, and add a row only when a custom field matches.
                        case "CVType":
                            {
                                lstGFM[i].sParameterName = "Type";
                                break;
                            }

                        case "sNarration":
                            {
                                lstGFM[i].sParameterName = "rsn";
                                break;
                            }
                    }

                    // This branch handles tax and amount codes. Discount is tested here even
                    // though the switch never produces it, so it qualifies only when the caller's
                    // own parameter name is already Discount.
                    if (lstGFM[i].sParameterName == "crt" || lstGFM[i].sParameterName == "srt" || lstGFM[i].sParameterName == "irt" || lstGFM[i].sParameterName == "csrt" || lstGFM[i].sParameterName == "txval" || lstGFM[i].sParameterName == "roundoff" || lstGFM[i].sParameterName == "OtherCharges" || lstGFM[i].sParameterName == "Discount" || lstGFM[i].sParameterName == "CesNonAdVal" || lstGFM[i].sParameterName == "StateCes" || lstGFM[i].sParameterName == "StateCesNonAdvlAmt")
                    {
                        // The rate codes crt, srt, irt and csrt need a matching custom field, or
                        // nothing is added for them. The other codes always go ahead and add at
                        // least an input row, even when nothing matched.
                        if (FList.Count > 0 || lstGFM[i].sParameterName == "txval" || lstGFM[i].sParameterName == "roundoff" || lstGFM[i].sParameterName == "OtherCharges" || lstGFM[i].sParameterName == "Discount" || lstGFM[i].sParameterName == "CesNonAdVal" || lstGFM[i].sParameterName == "StateCes" || lstGFM[i].sParameterName == "StateCesNonAdvlAmt")
                        {
                            // sTRate and sTCRate are cleared along with sRate for each qualifying
                            // entry.
                            sTRate = string.Empty; sRate = string.Empty; sTCRate = string.Empty;
                            // Only irt, crt, srt, csrt and roundoff get an amount code, for
                            // example irt gives iamt and roundoff gives roundoffamt. For txval,
                            // OtherCharges, Discount, CesNonAdVal, StateCes and
                            // StateCesNonAdvlAmt, sRate stays empty.
                            if (lstGFM[i].sParameterName == "irt")
                            {
                                sRate = "iamt";
                            }
                            else if (lstGFM[i].sParameterName == "crt")
                            {
                                sRate = "camt";
                            }
                            else if (lstGFM[i].sParameterName == "srt")
                            {
                                sRate = "samt";
                            }
                            else if (lstGFM[i].sParameterName == "csrt")
                            {
                                sRate = "csamt";
                            }
                            else if (lstGFM[i].sParameterName == "roundoff")
                            {
                                sRate = "roundoffamt";
                            }
                            string sColumn = string.Empty;
                            // iHBSMap starts at 3 and is used as is only when no custom field
                            // matched.
                            int iHBSMap = 3;
                            if (FList.Count > 0)
                            {
                                iHBSMap = FList[0].iHBSFM;
                                GSTFieldsMapping objGFM = new GSTFieldsMapping();
                                // The input row keeps the translated parameter name and copies the
                                // column, table and join keys from the matched custom field. It
                                // appends Inp to the Focus field name, so a field named IGST is
                                // stored as IGSTInp. Its debit and credit accounts come from the
                                // caller's entry.
                                objGFM.sParameterName = lstGFM[i].sParameterName; objGFM.sFocusFieldName = FList[0].sFocusFieldName + "Inp"; objGFM.sColumn = FList[0].sColumn; objGFM.sTableName = FList[0].sTableName; objGFM.sTablePkey = FList[0].sTablePkey; objGFM.sJoinTableName = FList[0].sJoinTableName; objGFM.sJoinPKey = FList[0].sJoinPKey; objGFM.iDrAccount = lstGFM[i].iDrAccount; objGFM.iCrAccount = lstGFM[i].iCrAccount; objGFM.iHBSFM = iHBSMap; objGFM.bCustField = true; lstGFMNew.Add(objGFM);
                                sColumn = FList[0].sColumn;
                                // The amount row uses the same column with mInput replaced by
                                // mVal. For example, a matched column mInput5 gives mVal5, and a
                                // column without mInput is kept unchanged.
                                sColumn = sColumn.Replace("mInput", "mVal");

                            }
                            else
                            {
                                // With no match, a placeholder input row is added. It has empty
                                // strings, zero accounts and iHBSFM 3, which keeps the parameter
                                // present in the output.
                                GSTFieldsMapping objGFM = new GSTFieldsMapping();
                                objGFM.sParameterName = lstGFM[i].sParameterName; objGFM.sFocusFieldName = ""; objGFM.sColumn = ""; objGFM.sTableName = ""; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; objGFM.iDrAccount = 0; objGFM.iCrAccount = 0; objGFM.iHBSFM = iHBSMap; objGFM.bCustField = true; lstGFMNew.Add(objGFM);
                            }
                            // For voucher types in the fetched base-type list, an amount row is
                            // added for every matched entry and always gets iHBSFM 3. For other
                            // voucher types, the row needs a non-empty sRate and takes iHBSFM from
                            // the match.
                            if (blnCompVouType)
                            {
                                if (FList.Count > 0)
                                {
                                    GSTFieldsMapping objGFM = new GSTFieldsMapping();
                                    // sRate can be empty here, for example for a matched txval
                                    // entry, so this row can carry an empty parameter name. It
                                    // keeps the original Focus field name, without the Inp suffix.
                                    objGFM.sParameterName = sRate; objGFM.sFocusFieldName = FList[0].sFocusFieldName; objGFM.sColumn = sColumn; objGFM.sTableName = FList[0].sTableName; objGFM.sTablePkey = FList[0].sTablePkey; objGFM.sJoinTableName = FList[0].sJoinTableName; objGFM.sJoinPKey = FList[0].sJoinPKey; objGFM.iHBSFM = 3; objGFM.bCustField = true;
                                    lstGFMNew.Add(objGFM);
                                }
                            }
                            else
                            {
                                // For voucher types outside that list, an entry without an amount
                                // code, such as txval, produces only its input row.
                                if (FList.Count > 0 && !string.IsNullOrEmpty(sRate))
                                {
                                    iHBSMap = FList[0].iHBSFM;
                                    GSTFieldsMapping objGFM = new GSTFieldsMapping();
                                    objGFM.sParameterName = sRate; objGFM.sFocusFieldName = FList[0].sFocusFieldName; objGFM.sColumn = sColumn; objGFM.sTableName = FList[0].sTableName; objGFM.sTablePkey = FList[0].sTablePkey; objGFM.sJoinTableName = FList[0].sJoinTableName; objGFM.sJoinPKey = FList[0].sJoinPKey; objGFM.iHBSFM = iHBSMap; objGFM.bCustField = true;
                                    lstGFMNew.Add(objGFM);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Non-tax entries add a row only when a custom field matches. Entries with
                        // no match are dropped from the result.
                        if (FList.Count() > 0)
                        {
                            GSTFieldsMapping objGFM = new GSTFieldsMapping();
                            // Generic rows always get iHBSFM 1, and bCustField stays at its
                            // default.
                            objGFM.sParameterName = lstGFM[i].sParameterName; objGFM.sFocusFieldName = FList[0].sFocusFieldName; objGFM.sColumn = FList[0].sColumn; objGFM.sTableName = FList[0].sTableName; objGFM.sTablePkey = FList[0].sTablePkey; objGFM.sJoinTableName = FList[0].sJoinTableName; objGFM.sJoinPKey = FList[0].sJoinPKey; objGFM.iHBSFM = 1;
                            lstGFMNew.Add(objGFM);
                        }

                    }
                }
                // For both import sections this filter removes every crt, camt, srt and samt row
                // after the loop, including rows produced from lstGFM. The irt, iamt and cess rows
                // are kept.
                if (sSectionName == "Impofservicesbills" || sSectionName == "Importofgoods")
                    lstGFMNew = lstGFMNew.Where(x => x.sParameterName != "crt" && x.sParameterName != "camt" && x.sParameterName != "srt" && x.sParameterName != "samt").ToList();
            }
            catch (Exception ex)
            {
                // Any exception is logged to the UI log with a timestamp, shown to the user, and
                // turned into a null return.
                global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] GetGSTInwardFields : " + ex.Message);
                FMessageBox.Show(@ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }            
            // The list returned on success is never null. It holds at least the blank row added
            // before the loop.
            return lstGFMNew;
        }

        /// <summary>
        /// Inward version of the invoice-row builder. It returns a new list of seven rows in a
        /// fixed order: flag, chksum, inum, idt, val, pos and prs. The B2B and B2BUR sections use
        /// it.
        /// </summary>
        private List<GSTFieldsMapping> RetInvFieldsInw()
        {
            List<GSTFieldsMapping> lstGFM = new List<GSTFieldsMapping>();
            GSTFieldsMapping objGFM = new GSTFieldsMapping();
            objGFM.sParameterName = "flag"; objGFM.sFocusFieldName = ""; objGFM.sColumn = ""; objGFM.sTableName = ""; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; lstGFM.Add(objGFM);
            objGFM = new GSTFieldsMapping();
            objGFM.sParameterName = "chksum"; objGFM.sFocusFieldName = ""; objGFM.sColumn = ""; objGFM.sTableName = ""; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; lstGFM.Add(objGFM);
            objGFM = new GSTFieldsMapping();
            objGFM.sParameterName = "inum"; objGFM.sFocusFieldName = "VNo"; objGFM.sColumn = "sVoucherNo"; objGFM.sTableName = "tCore_Header_"; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; objGFM.iHBSFM = 1; objGFM.bCustField = true; lstGFM.Add(objGFM);
            objGFM = new GSTFieldsMapping();
            objGFM.sParameterName = "idt"; objGFM.sFocusFieldName = "VDate"; objGFM.sColumn = "iDate"; objGFM.sTableName = "tCore_Header_"; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; objGFM.iHBSFM = 1; objGFM.bCustField = true; lstGFM.Add(objGFM);
            objGFM = new GSTFieldsMapping();
            objGFM.sParameterName = "val"; objGFM.sFocusFieldName = "Inv Value"; objGFM.sColumn = "mAmount2"; objGFM.sTableName = "tCore_Data_"; objGFM.sTablePkey = "iBodyId"; objGFM.sJoinTableName = "tCore_Header_"; objGFM.sJoinPKey = "iHeaderId"; objGFM.iHBSFM = 1; objGFM.bCustField = true; lstGFM.Add(objGFM);
            objGFM = new GSTFieldsMapping();
            // Here the place-of-supply row sets iHBSFM to 5, while RetInvFields leaves it at the
            // default.
            objGFM.sParameterName = "pos"; objGFM.sFocusFieldName = "State Code"; objGFM.sColumn = "StateName"; objGFM.sTableName = "vmCore_Account"; objGFM.sTablePkey = "iMasterId"; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; objGFM.iHBSFM = 5; lstGFM.Add(objGFM);
            objGFM = new GSTFieldsMapping();
            // prs sets its Focus field name to Y but has no column or table to read from.
            objGFM.sParameterName = "prs"; objGFM.sFocusFieldName = "Y"; objGFM.sColumn = ""; objGFM.sTableName = ""; objGFM.sTablePkey = ""; objGFM.sJoinTableName = ""; objGFM.sJoinPKey = ""; lstGFM.Add(objGFM);
            return lstGFM;
        }
    }
}
