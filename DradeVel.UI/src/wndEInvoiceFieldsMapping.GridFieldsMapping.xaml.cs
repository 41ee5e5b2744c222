/*
 * Collects the e-invoice field mappings set up in the window's section grids and turns them into
 * one list of EInvoiceMapping records, checking each section as it goes. Each grid row is resolved
 * in one of two ways. When the selected column value is a positive number it is taken as a master
 * type id and resolved against lstFMasterFields; otherwise it is resolved against the voucher's
 * own fields from GetVoucherGridFields, and the table, key, join and type data found there are
 * copied into the record. Sections run in a fixed order (Buyer, the optional buyer-shipping grid,
 * Item, Payment, Shipping, Dispatch, Reference, Export), and their records are appended in that
 * same order. Validation messages are gathered per section into the caller's error list and do not
 * stop the run; lstEInvoiceFields and lstFMasterFields must already be loaded, as must _GSTPref
 * when the buyer-shipping grid is on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FControls;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndEInvoiceFieldsMapping.xaml
    /// </summary>
    public partial class wndEInvoiceFieldsMapping : FPopupWindow
    {
        #region Methods

        #region Grid Properties

        /// <summary>
        /// Returns the combined mapping list, or null if any step throws. lstError is replaced with
        /// a fresh list, so whatever the caller passed in is discarded; it ends up holding one text
        /// block per section that failed validation. Validation failures do not make the result
        /// null, so a caller must check lstError as well as the return value. bCreateFldsView only
        /// changes the heading of the first section's block (Buyer when true, Seller when false).
        /// Example: a Buyer row marked mandatory with no column adds a Buyer block, and the method
        /// still returns the full list.
        /// </summary>
        private List<EInvoiceMapping> GetDGVEInvoiceFieldsMapping(bool bCreateFldsView, bool bExportType, ref List<string> lstError)
        {
            // Starts empty; each section builds its own list and concatenates it here, so the
            // final order follows the section order in this method.
            List<EInvoiceMapping> lstGSTMapping = new List<EInvoiceMapping>();
            // Assigned before the try, so even when an exception makes the method return null, the
            // caller holds this new list with any section blocks added before the failure.
            lstError = new List<string>();
            try
            {
                // Fields of the voucher type selected in foptVoucherType. Every non-master row is
                // looked up here by Focus field name, and master-linked rows look here for their
                // table name and key.
                List<GSTFieldsMapping> lstVoucherGridFields = GetVoucherGridFields(foptVoucherType.SelectedID);
                // A null or empty result is replaced with an empty list so the Where calls below
                // cannot hit a null reference. Rows then match nothing and keep their defaults:
                // iHBSFM 0, iMasterLink -1, and empty table and join names.
                if (lstVoucherGridFields == null || !(lstVoucherGridFields.Count > 0))
                {
                    lstVoucherGridFields = new List<GSTFieldsMapping>();
                }
                // Shared message buffer. Each section clears it, appends one line per problem row,
                // and hands it to lstError as a single block under that section's heading.
                string sError = string.Empty;

                #region Buyer

                // Buyer records, all tagged with section code 1 in iBDSIPRE.
                List<EInvoiceMapping> lstBuyerGSTMapping = new List<EInvoiceMapping>();
                // Every grid row produces a record, including rows whose e-invoice name cell is
                // blank. Such rows skip the cell reads and keep empty strings, but they still go
                // through the lookups below and are still appended.
                for (int iR = 0; iR < fgBuyer.GridRows; iR++)
                {
                    // Per-row defaults. A row that matches nothing keeps these values, so its
                    // stored iMasterLink is -1, iHBSFM is 0 and the data types are 0.
                    string sEInvoiceName = string.Empty;
                    string sEInvFieldColumn = string.Empty;
                    string sFocusFieldName = string.Empty;
                    string sColumn = string.Empty;
                    string sFocusMasterFieldName = string.Empty;
                    string sMasterColumn = string.Empty;
                    string sTableName = string.Empty;
                    string sTablePkey = string.Empty;
                    string sJoinTableName = string.Empty;
                    string sJoinPKey = string.Empty;
                    string sDefaultValue = string.Empty;
                    int iHBSFM = 0;
                    int iDataType = 0;
                    int iMasterLink = -1;
                    int iMasterDataType = 0;
                    bool bMandatory = false;

                    // Only rows with an e-invoice field name read their other cells.
                    // Convert.ToString turns a null cell into an empty string, so a null cell
                    // counts as blank.
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBuyer.GetText(iR, "sEInvFieldName"))))
                    {
                        sEInvoiceName = Convert.ToString(fgBuyer.GetText(iR, "sEInvFieldName"));
                        sFocusFieldName = Convert.ToString(fgBuyer.GetText(iR, "sFocusFieldName"));
                        sFocusMasterFieldName = Convert.ToString(fgBuyer.GetText(iR, "sFocusMasterFieldName"));
                        // Takes the e-invoice column code for this name from the Buyer entries
                        // (code 1) of lstEInvoiceFields. If no entry matches, indexing the empty
                        // list throws ArgumentOutOfRangeException; the catch block logs it and the
                        // whole method returns null.
                        sEInvFieldColumn = lstEInvoiceFields.Where(x => x.iBDSIPRE == 1 && x.sEInvoiceName == sEInvoiceName).ToList()[0].sEInvoiceColumn;
                        // Reads the cell's value through GetValue, while the names above come from
                        // GetText. This value picks the branch below: a positive integer is
                        // treated as a master type id, anything else as a voucher field.
                        sColumn = Convert.ToString(fgBuyer.GetValue(iR, "sFocusFieldName"));
                        // Any non-empty text in the bMandatory cell makes the row mandatory; what
                        // the text says is not examined.
                        bMandatory = (!(String.IsNullOrEmpty(Convert.ToString(fgBuyer.GetText(iR, "bMandatory")))) ? true : false);
                    }
                    // The initial -1 does not survive a failed parse, because int.TryParse sets
                    // its out argument to 0 when it fails. Both 0 and negative numbers fall
                    // through to the voucher-field branch. Example: "17" gives 17 and takes the
                    // master branch, "abc" gives 0 and "-1" gives -1.
                    int iMasterId = -1;
                    if (int.TryParse(sColumn, out iMasterId))
                    { //set true
                    }

                    // Master-linked row: iHBSFM is forced to 5. The table data and the master
                    // column come from two separate lookups, and either one may find nothing and
                    // leave its values empty.
                    if (iMasterId > 0)
                    {
                        iHBSFM = 5;
                        // Looks for a voucher field whose column equals the master id text and
                        // that is itself marked 5. Only the first match is used, and only its
                        // table name and key are copied.
                        if (lstVoucherGridFields.Where(x => x.sColumn == sColumn && x.iHBSFM == 5).ToList().Count() > 0)
                        {
                            GSTFieldsMapping oGSTFieldsMapping = lstVoucherGridFields.Where(x => x.sColumn == sColumn && x.iHBSFM == 5).ToList()[0];
                            if (oGSTFieldsMapping != null)
                            {
                                sTableName = oGSTFieldsMapping.sTableName;
                                sTablePkey = oGSTFieldsMapping.sTablePkey;
                            }
                        }
                        // lstFMasterFields holds entries by master type, each with its field list
                        // in MFields, and the first entry with this id is used. With no such
                        // entry, sMasterColumn stays empty, and the mandatory check below reports
                        // that.
                        if (lstFMasterFields.Where(x => x.iMasterType == iMasterId).ToList().Count() > 0)
                        {
                            List<GSTFieldsMapping> lstGSTFieldsMapping = lstFMasterFields.Where(x => x.iMasterType == iMasterId).ToList()[0].MFields;
                            // Matches the chosen master field by the Focus name from the
                            // sFocusMasterFieldName cell, then copies its column and master data
                            // type. The same Where runs up to three times, and each time the first
                            // match in list order wins.
                            if (lstGSTFieldsMapping.Where(x => x.sFocusFieldName == sFocusMasterFieldName).ToList().Count() > 0)
                            {
                                sMasterColumn = lstGSTFieldsMapping.Where(x => x.sFocusFieldName == sFocusMasterFieldName).ToList()[0].sColumn;
                                iMasterDataType = lstGSTFieldsMapping.Where(x => x.sFocusFieldName == sFocusMasterFieldName).ToList()[0].iMasterDataType;
                            }

                        }
                    }
                    else
                    {
                        // Voucher-field row: the first voucher field with the same Focus name
                        // supplies every mapping value, and the grid's sColumn is replaced by that
                        // field's column. With no match, sColumn keeps the grid value and the rest
                        // keep their defaults.
                        if (lstVoucherGridFields.Where(x => x.sFocusFieldName == sFocusFieldName).ToList().Count() > 0)
                        {
                            GSTFieldsMapping oGSTFieldsMapping = lstVoucherGridFields.Where(x => x.sFocusFieldName == sFocusFieldName).ToList()[0];
                            if (oGSTFieldsMapping != null)
                            {
                                iHBSFM = oGSTFieldsMapping.iHBSFM;
                                sColumn = oGSTFieldsMapping.sColumn;
                                sTableName = oGSTFieldsMapping.sTableName;
                                sTablePkey = oGSTFieldsMapping.sTablePkey;
                                sJoinTableName = oGSTFieldsMapping.sJoinTableName;
                                sJoinPKey = oGSTFieldsMapping.sJoinPKey;
                                sJoinPKey = oGSTFieldsMapping.sJoinPKey;
                                iDataType = oGSTFieldsMapping.iDataType;
                                iMasterLink = oGSTFieldsMapping.iMasterLink;
                                sDefaultValue = oGSTFieldsMapping.sDefaultValue;
                            }

                        }
                    }
                    // A mandatory row needs a target. A non-master row needs a non-blank column; a
                    // master row needs a master column that is neither blank nor "-1".
                    if (bMandatory == true)
                    {
                        if (iHBSFM != 5 && string.IsNullOrWhiteSpace(sColumn))
                        {
                            // The non-master message lists just the e-invoice name, one per line,
                            // with a leading space.
                            sError += " " + sEInvoiceName + Environment.NewLine;
                        }
                        else if (iHBSFM == 5 && (string.IsNullOrWhiteSpace(sMasterColumn) || sMasterColumn == "-1"))
                        {
                            // Example: a master row whose master field was not found keeps an
                            // empty sMasterColumn and adds a line of the form " name -> Focus
                            // field name".
                            sError += " " + sEInvoiceName + " -> " + sFocusFieldName + Environment.NewLine;
                        }
                    }

                    // The State row is checked whether or not it is mandatory, but only when
                    // something is mapped. An unmapped State row passes here and is caught only by
                    // the mandatory check.
                    if (sEInvoiceName == "State") //Information Validation
                    {
                        if (!string.IsNullOrWhiteSpace(sColumn) || !string.IsNullOrWhiteSpace(sMasterColumn))
                        {
                            // Either the voucher field's data type or the master field's data type
                            // must be 12; if neither is, the row gets the State master message.
                            if (iDataType != 12 && iMasterDataType != 12)
                            {
                                sError += " " + sEInvoiceName + " must be State master" + Environment.NewLine;
                            }
                        }
                    }

                    // Every Buyer row is added whether it is valid or not; validation only adds
                    // messages and never drops a record.
                    lstBuyerGSTMapping.Add(new EInvoiceMapping
                    {
                        sEInvoiceName = sEInvoiceName,
                        sEInvoiceColumn = sEInvFieldColumn,
                        sFocusFieldName = sFocusFieldName,
                        sColumn = sColumn,
                        sFocusMasterFieldName = sFocusMasterFieldName,
                        sMasterColumn = sMasterColumn,
                        iHBSFM = iHBSFM,
                        iBDSIPRE = 1,
                        bMandatory = bMandatory,
                        sTableName = sTableName,
                        sTablePkey = sTablePkey,
                        sJoinTableName = sJoinTableName,
                        sJoinPKey = sJoinPKey,
                        iDataType = iDataType,
                        iMasterLink = iMasterLink,
                        sDefaultValue = sDefaultValue,
                        iMasterDataType = iMasterDataType
                    });
                }
                // Concat followed by ToList builds a new list, so lstGSTMapping now starts with
                // the Buyer records.
                lstGSTMapping = lstGSTMapping.Concat(lstBuyerGSTMapping).ToList();
                if (!string.IsNullOrEmpty(sError))
                {
                    // The first block is headed Buyer when bCreateFldsView is true and Seller
                    // otherwise, although its rows come from fgBuyer in both cases.
                    lstError.Add((bCreateFldsView ? "Buyer" : "Seller") + " error details: " + Environment.NewLine + sError);
                }
                // The buyer-shipping grid is processed only when bBuyerShippingGrid is set;
                // otherwise no code-8 records and no block for it appear.
                if (bBuyerShippingGrid)
                {
                    // Cleared so that Buyer messages, already handed to lstError, are not repeated
                    // in the buyer-shipping block.
                    sError = string.Empty;
                    List<EInvoiceMapping> lstBuyerShippingGSTMapping = new List<EInvoiceMapping>();
                    for (int iR = 0; iR < fgBuyerShipping.GridRows; iR++)
                    {
                        // Same per-row defaults as in the Buyer loop.
                        string sEInvoiceName = string.Empty;
                        string sEInvFieldColumn = string.Empty;
                        string sFocusFieldName = string.Empty;
                        string sColumn = string.Empty;
                        string sFocusMasterFieldName = string.Empty;
                        string sMasterColumn = string.Empty;
                        string sTableName = string.Empty;
                        string sTablePkey = string.Empty;
                        string sJoinTableName = string.Empty;
                        string sJoinPKey = string.Empty;
                        string sDefaultValue = string.Empty;
                        int iHBSFM = 0;
                        int iDataType = 0;
                        int iMasterLink = -1;
                        int iMasterDataType = 0;
                        bool bMandatory = false;

                        if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBuyerShipping.GetText(iR, "sEInvFieldName"))))
                        {
                            sEInvoiceName = Convert.ToString(fgBuyerShipping.GetText(iR, "sEInvFieldName"));
                            sFocusFieldName = Convert.ToString(fgBuyerShipping.GetText(iR, "sFocusFieldName"));
                            sFocusMasterFieldName = Convert.ToString(fgBuyerShipping.GetText(iR, "sFocusMasterFieldName"));
                            // Takes the column code from the code-8 entries. As in the Buyer loop,
                            // a name with no match throws and ends the method with null.
                            sEInvFieldColumn = lstEInvoiceFields.Where(x => x.iBDSIPRE == 8 && x.sEInvoiceName == sEInvoiceName).ToList()[0].sEInvoiceColumn;
                            sColumn = Convert.ToString(fgBuyerShipping.GetValue(iR, "sFocusFieldName"));

                            // For shipping details - based on EInv field name for Buyer
                            #region EInv buyer field name based for prefrence - Buyer Voucher
                            if (_GSTPref.iShippingDetails == 2)
                            {
                                // When the shipping-details preference is 2, the GSTIN and name
                                // columns are forced onto the customer master, whatever the grid
                                // row selected. Setting sColumn to "1" sends these rows down the
                                // master branch with id 1, and the preset sMasterColumn already
                                // satisfies the mandatory check even if the master lookup finds no
                                // field.
                                if (sEInvFieldColumn == "Gstin")
                                {
                                    sFocusFieldName = "Customer";
                                    sColumn = "1";
                                    sFocusMasterFieldName = "GSTIN";
                                    // sMasterColumn and sTablePkey here are only presets. The
                                    // master-branch lookups below overwrite them whenever a
                                    // matching master field or voucher field exists.
                                    sMasterColumn = "GSTIN";
                                    sTablePkey = "iMasterId";
                                }
                                else if (sEInvFieldColumn == "LglNm" || sEInvFieldColumn == "TrdNm")
                                {
                                    // LglNm and TrdNm both get the same preset: the customer
                                    // master's Name field, with column sName.
                                    sFocusFieldName = "Customer";
                                    sColumn = "1";
                                    sFocusMasterFieldName = "Name";
                                    sMasterColumn = "sName";
                                    sTablePkey = "iMasterId";
                                }
                            }
                            #endregion
                            // Read after the overrides, so the mandatory flag still comes from the
                            // grid row even when the mapping target was replaced.
                            bMandatory = (!(String.IsNullOrEmpty(Convert.ToString(fgBuyerShipping.GetText(iR, "bMandatory")))) ? true : false);
                        }
                        // Same parse as in the Buyer loop. For the overridden rows, "1" parses to
                        // 1 and takes the master branch.
                        int iMasterId = -1;
                        if (int.TryParse(sColumn, out iMasterId))
                        { //set true
                        }

                        // Master branch identical to the Buyer loop: table data from the voucher
                        // fields marked 5, and the master column and data type from
                        // lstFMasterFields.
                        if (iMasterId > 0)
                        {
                            iHBSFM = 5;
                            if (lstVoucherGridFields.Where(x => x.sColumn == sColumn && x.iHBSFM == 5).ToList().Count() > 0)
                            {
                                GSTFieldsMapping oGSTFieldsMapping = lstVoucherGridFields.Where(x => x.sColumn == sColumn && x.iHBSFM == 5).ToList()[0];
                                if (oGSTFieldsMapping != null)
                                {
                                    sTableName = oGSTFieldsMapping.sTableName;
                                    sTablePkey = oGSTFieldsMapping.sTablePkey;
                                }
                            }
                            if (lstFMasterFields.Where(x => x.iMasterType == iMasterId).ToList().Count() > 0)
                            {
                                List<GSTFieldsMapping> lstGSTFieldsMapping = lstFMasterFields.Where(x => x.iMasterType == iMasterId).ToList()[0].MFields;
                                if (lstGSTFieldsMapping.Where(x => x.sFocusFieldName == sFocusMasterFieldName).ToList().Count() > 0)
                                {
                                    sMasterColumn = lstGSTFieldsMapping.Where(x => x.sFocusFieldName == sFocusMasterFieldName).ToList()[0].sColumn;
                                    iMasterDataType = lstGSTFieldsMapping.Where(x => x.sFocusFieldName == sFocusMasterFieldName).ToList()[0].iMasterDataType;
                                }

                            }
                        }
                        else
                        {
                            // Non-master rows resolve through the voucher fields by Focus name,
                            // and sColumn is replaced when a match is found.
                            if (lstVoucherGridFields.Where(x => x.sFocusFieldName == sFocusFieldName).ToList().Count() > 0)
                            {
                                GSTFieldsMapping oGSTFieldsMapping = lstVoucherGridFields.Where(x => x.sFocusFieldName == sFocusFieldName).ToList()[0];
                                if (oGSTFieldsMapping != null)
                                {
                                    iHBSFM = oGSTFieldsMapping.iHBSFM;
                                    sColumn = oGSTFieldsMapping.sColumn;
                                    sTableName = oGSTFieldsMapping.sTableName;
                                    sTablePkey = oGSTFieldsMapping.sTablePkey;
                                    sJoinTableName = oGSTFieldsMapping.sJoinTableName;
                                    sJoinPKey = oGSTFieldsMapping.sJoinPKey;
                                    sJoinPKey = oGSTFieldsMapping.sJoinPKey;
                                    iDataType = oGSTFieldsMapping.iDataType;
                                    iMasterLink = oGSTFieldsMapping.iMasterLink;
                                    sDefaultValue = oGSTFieldsMapping.sDefaultValue;
                                }

                            }
                        }
                        // Same mandatory rule as in the Buyer loop; messages go into the
                        // buyer-shipping block.
                        if (bMandatory == true)
                        {
                            if (iHBSFM != 5 && string.IsNullOrWhiteSpace(sColumn))
                            {
                                sError += " " + sEInvoiceName + Environment.NewLine;
                            }
                            else if (iHBSFM == 5 && (string.IsNullOrWhiteSpace(sMasterColumn) || sMasterColumn == "-1"))
                            {
                                sError += " " + sEInvoiceName + " -> " + sFocusFieldName + Environment.NewLine;
                            }
                        }
                        // Same State check as in the Buyer loop: when something is mapped, one of
                        // the two data types must be 12.
                        if (sEInvoiceName == "State") //Information Validation
                        {
                            if (!string.IsNullOrWhiteSpace(sColumn) || !string.IsNullOrWhiteSpace(sMasterColumn))
                            {
                                if (iDataType != 12 && iMasterDataType != 12)
                                {
                                    sError += " " + sEInvoiceName + " must be State master" + Environment.NewLine;
                                }
                            }
                        }
                        // Records are tagged with section code 8 and keep the grid's mandatory
                        // flag.
                        lstBuyerShippingGSTMapping.Add(new EInvoiceMapping
                        {
                            sEInvoiceName = sEInvoiceName,
                            sEInvoiceColumn = sEInvFieldColumn,
                            sFocusFieldName = sFocusFieldName,
                            sColumn = sColumn,
                            sFocusMasterFieldName = sFocusMasterFieldName,
                            sMasterColumn = sMasterColumn,
                            iHBSFM = iHBSFM,
                            iBDSIPRE = 8,
                            bMandatory = bMandatory,
                            sTableName = sTableName,
                            sTablePkey = sTablePkey,
                            sJoinTableName = sJoinTableName,
                            sJoinPKey = sJoinPKey,
                            iDataType = iDataType,
                            iMasterLink = iMasterLink,
                            sDefaultValue = sDefaultValue,
                            iMasterDataType = iMasterDataType
                        });
                    }
                    // Buyer-shipping records follow the Buyer records in the combined list.
                    lstGSTMapping = lstGSTMapping.Concat(lstBuyerShippingGSTMapping).ToList();
                    // The block heading follows the same preference: 2 gives the Buyer Voucher
                    // heading, and any other value gives Buyer Shipping.
                    if (!string.IsNullOrEmpty(sError))
                    {
                        // For vouchers loads "Buyer Voucher" else "Buyer Shipping"
                        lstError.Add(_GSTPref.iShippingDetails==2 ? "Buyer Voucher error details: " + Environment.NewLine + sError : "Buyer Shipping error details: " + Environment.NewLine + sError);
                    }
                }

                #endregion

                #region Item

                // Item section, code 4. Same structure as Buyer, but without the State check.
                sError = string.Empty;
                List<EInvoiceMapping> lstItemGSTMapping = new List<EInvoiceMapping>();
                // Each Item grid row becomes one record, blank rows included.
                for (int iR = 0; iR < fgItem.GridRows; iR++)
                {
                    string sEInvoiceName = string.Empty;
                    string sEInvFieldColumn = string.Empty;
                    string sFocusFieldName = string.Empty;
                    string sColumn = string.Empty;
                    string sFocusMasterFieldName = string.Empty;
                    string sMasterColumn = string.Empty;
                    string sTableName = string.Empty;
                    string sTablePkey = string.Empty;
                    string sJoinTableName = string.Empty;
                    string sJoinPKey = string.Empty;
                    string sDefaultValue = string.Empty;
                    int iHBSFM = 0;
                    int iDataType = 0;
                    int iMasterLink = -1;
                    int iMasterDataType = 0;
                    bool bMandatory = false;
                    // Set when the row is master-linked, so every master-linked Item row goes
                    // through the mandatory check even when its bMandatory cell is blank.
                    bool bItemMandatory = false;

                    if (!string.IsNullOrWhiteSpace(Convert.ToString(fgItem.GetText(iR, "sEInvFieldName"))))
                    {
                        sEInvoiceName = Convert.ToString(fgItem.GetText(iR, "sEInvFieldName"));
                        sFocusFieldName = Convert.ToString(fgItem.GetText(iR, "sFocusFieldName"));
                        sFocusMasterFieldName = Convert.ToString(fgItem.GetText(iR, "sFocusMasterFieldName"));
                        // Takes the column code from the Item entries (code 4). An unmatched name
                        // throws, and the method returns null.
                        sEInvFieldColumn = lstEInvoiceFields.Where(x => x.iBDSIPRE == 4 && x.sEInvoiceName == sEInvoiceName).ToList()[0].sEInvoiceColumn;
                        sColumn = Convert.ToString(fgItem.GetValue(iR, "sFocusFieldName"));
                        bMandatory = (!(String.IsNullOrEmpty(Convert.ToString(fgItem.GetText(iR, "bMandatory")))) ? true : false);
                    }
                    int iMasterId = -1;
                    if (int.TryParse(sColumn, out iMasterId))
                    { //set true
                    }

                    // The same parsed id as above decides between the master lookups and the
                    // voucher-field lookup.
                    if (iMasterId > 0)
                    {
                        // Forces the check below for master rows: a master row whose master field
                        // cannot be resolved is always reported in this section.
                        bItemMandatory = true;
                        iHBSFM = 5;
                        if (lstVoucherGridFields.Where(x => x.sColumn == sColumn && x.iHBSFM == 5).ToList().Count() > 0)
                        {
                            GSTFieldsMapping oGSTFieldsMapping = lstVoucherGridFields.Where(x => x.sColumn == sColumn && x.iHBSFM == 5).ToList()[0];
                            if (oGSTFieldsMapping != null)
                            {
                                sTableName = oGSTFieldsMapping.sTableName;
                                sTablePkey = oGSTFieldsMapping.sTablePkey;
                            }
                        }
                        if (lstFMasterFields.Where(x => x.iMasterType == iMasterId).ToList().Count() > 0)
                        {
                            List<GSTFieldsMapping> lstGSTFieldsMapping = lstFMasterFields.Where(x => x.iMasterType == iMasterId).ToList()[0].MFields;
                            if (lstGSTFieldsMapping.Where(x => x.sFocusFieldName == sFocusMasterFieldName).ToList().Count() > 0)
                            {
                                sMasterColumn = lstGSTFieldsMapping.Where(x => x.sFocusFieldName == sFocusMasterFieldName).ToList()[0].sColumn;
                                iMasterDataType = lstGSTFieldsMapping.Where(x => x.sFocusFieldName == sFocusMasterFieldName).ToList()[0].iMasterDataType;
                            }

                        }
                    }
                    else
                    {
                        // Non-master Item rows take every value from the first voucher field with
                        // the same Focus name.
                        if (lstVoucherGridFields.Where(x => x.sFocusFieldName == sFocusFieldName).ToList().Count() > 0)
                        {
                            GSTFieldsMapping oGSTFieldsMapping = lstVoucherGridFields.Where(x => x.sFocusFieldName == sFocusFieldName).ToList()[0];
                            if (oGSTFieldsMapping != null)
                            {
                                iHBSFM = oGSTFieldsMapping.iHBSFM;
                                sColumn = oGSTFieldsMapping.sColumn;
                                sTableName = oGSTFieldsMapping.sTableName;
                                sTablePkey = oGSTFieldsMapping.sTablePkey;
                                sJoinTableName = oGSTFieldsMapping.sJoinTableName;
                                sJoinPKey = oGSTFieldsMapping.sJoinPKey;
                                iDataType = oGSTFieldsMapping.iDataType;
                                iMasterLink = oGSTFieldsMapping.iMasterLink;
                                sDefaultValue = oGSTFieldsMapping.sDefaultValue;
                            }

                        }
                    }
                    // Either flag triggers the check. Example: a row linked to master id 23 with
                    // an empty mandatory cell still adds a "name -> Focus field" line if its
                    // master field is not found.
                    if (bMandatory == true || bItemMandatory == true)
                    {
                        if (iHBSFM != 5 && string.IsNullOrWhiteSpace(sColumn))
                        {
                            sError += " " + sEInvoiceName + Environment.NewLine;
                        }
                        else if (iHBSFM == 5 && (string.IsNullOrWhiteSpace(sMasterColumn) || sMasterColumn == "-1"))
                        {
                            sError += " " + sEInvoiceName + " -> " + sFocusFieldName + Environment.NewLine;
                        }
                    }

                    // The stored bMandatory is the grid flag only; bItemMandatory affects
                    // validation here but is not written to the record.
                    lstItemGSTMapping.Add(new EInvoiceMapping
                    {
                        sEInvoiceName = sEInvoiceName,
                        sEInvoiceColumn = sEInvFieldColumn,
                        sFocusFieldName = sFocusFieldName,
                        sColumn = sColumn,
                        sFocusMasterFieldName = sFocusMasterFieldName,
                        sMasterColumn = sMasterColumn,
                        iHBSFM = iHBSFM,
                        iBDSIPRE = 4,
                        bMandatory = bMandatory,
                        sTableName = sTableName,
                        sTablePkey = sTablePkey,
                        sJoinTableName = sJoinTableName,
                        sJoinPKey = sJoinPKey,
                        iDataType = iDataType,
                        iMasterLink = iMasterLink,
                        sDefaultValue = sDefaultValue,
                        iMasterDataType = iMasterDataType
                    });
                }
                // Item records are appended after Buyer and, when present, buyer-shipping records.
                lstGSTMapping = lstGSTMapping.Concat(lstItemGSTMapping).ToList();
                if (!string.IsNullOrEmpty(sError))
                {
                    // Item messages form their own block, separate from the Buyer blocks.
                    lstError.Add("Item error details: " + Environment.NewLine + sError);
                }

                #endregion

                #region Payment

                // Payment section, code 5. Same logic as Item, with bPaymentMandatory making every
                // master-linked row mandatory for validation.
                sError = string.Empty;
                List<EInvoiceMapping> lstPaymentGSTMapping = new List<EInvoiceMapping>();
                for (int iR = 0; iR < fgPayment.GridRows; iR++)
                {
                    string sEInvoiceName = string.Empty;
                    string sEInvFieldColumn = string.Empty;
                    string sFocusFieldName = string.Empty;
                    string sColumn = string.Empty;
                    string sFocusMasterFieldName = string.Empty;
                    string sMasterColumn = string.Empty;
                    string sTableName = string.Empty;
                    string sTablePkey = string.Empty;
                    string sJoinTableName = string.Empty;
                    string sJoinPKey = string.Empty;
                    string sDefaultValue = string.Empty;
                    int iHBSFM = 0;
                    int iDataType = 0;
                    int iMasterLink = -1;
                    int iMasterDataType = 0;
                    bool bMandatory = false;
                    bool bPaymentMandatory = false;

                    if (!string.IsNullOrWhiteSpace(Convert.ToString(fgPayment.GetText(iR, "sEInvFieldName"))))
                    {
                        sEInvoiceName = Convert.ToString(fgPayment.GetText(iR, "sEInvFieldName"));
                        sFocusFieldName = Convert.ToString(fgPayment.GetText(iR, "sFocusFieldName"));
                        sFocusMasterFieldName = Convert.ToString(fgPayment.GetText(iR, "sFocusMasterFieldName"));
                        // Takes the column code from the Payment entries. An unmatched name throws
                        // into the catch and the method returns null.
                        sEInvFieldColumn = lstEInvoiceFields.Where(x => x.iBDSIPRE == 5 && x.sEInvoiceName == sEInvoiceName).ToList()[0].sEInvoiceColumn;
                        sColumn = Convert.ToString(fgPayment.GetValue(iR, "sFocusFieldName"));
                        bMandatory = (!(String.IsNullOrEmpty(Convert.ToString(fgPayment.GetText(iR, "bMandatory")))) ? true : false);
                    }
                    int iMasterId = -1;
                    if (int.TryParse(sColumn, out iMasterId))
                    { //set true
                    }

                    if (iMasterId > 0)
                    {
                        // Master-linked Payment rows are always validated, as in the Item section.
                        bPaymentMandatory = true;
                        iHBSFM = 5;
                        if (lstVoucherGridFields.Where(x => x.sColumn == sColumn && x.iHBSFM == 5).ToList().Count() > 0)
                        {
                            GSTFieldsMapping oGSTFieldsMapping = lstVoucherGridFields.Where(x => x.sColumn == sColumn && x.iHBSFM == 5).ToList()[0];
                            if (oGSTFieldsMapping != null)
                            {
                                sTableName = oGSTFieldsMapping.sTableName;
                                sTablePkey = oGSTFieldsMapping.sTablePkey;
                            }
                        }
                        if (lstFMasterFields.Where(x => x.iMasterType == iMasterId).ToList().Count() > 0)
                        {
                            List<GSTFieldsMapping> lstGSTFieldsMapping = lstFMasterFields.Where(x => x.iMasterType == iMasterId).ToList()[0].MFields;
                            if (lstGSTFieldsMapping.Where(x => x.sFocusFieldName == sFocusMasterFieldName).ToList().Count() > 0)
                            {
                                sMasterColumn = lstGSTFieldsMapping.Where(x => x.sFocusFieldName == sFocusMasterFieldName).ToList()[0].sColumn;
                                iMasterDataType = lstGSTFieldsMapping.Where(x => x.sFocusFieldName == sFocusMasterFieldName).ToList()[0].iMasterDataType;
                            }

                        }
                    }
                    else
                    {
                        // Non-master Payment rows resolve through the voucher fields by Focus
                        // name.
                        if (lstVoucherGridFields.Where(x => x.sFocusFieldName == sFocusFieldName).ToList().Count() > 0)
                        {
                            GSTFieldsMapping oGSTFieldsMapping = lstVoucherGridFields.Where(x => x.sFocusFieldName == sFocusFieldName).ToList()[0];
                            if (oGSTFieldsMapping != null)
                            {
                                iHBSFM = oGSTFieldsMapping.iHBSFM;
                                sColumn = oGSTFieldsMapping.sColumn;
                                sTableName = oGSTFieldsMapping.sTableName;
                                sTablePkey = oGSTFieldsMapping.sTablePkey;
                                sJoinTableName = oGSTFieldsMapping.sJoinTableName;
                                sJoinPKey = oGSTFieldsMapping.sJoinPKey;
                                iDataType = oGSTFieldsMapping.iDataType;
                                iMasterLink = oGSTFieldsMapping.iMasterLink;
                                sDefaultValue = oGSTFieldsMapping.sDefaultValue;
                            }

                        }
                    }
                    // The grid flag and the master-link flag both trigger the check, as in the
                    // Item section.
                    if (bMandatory == true || bPaymentMandatory == true)
                    {
                        if (iHBSFM != 5 && string.IsNullOrWhiteSpace(sColumn))
                        {
                            sError += " " + sEInvoiceName + Environment.NewLine;
                        }
                        else if (iHBSFM == 5 && (string.IsNullOrWhiteSpace(sMasterColumn) || sMasterColumn == "-1"))
                        {
                            sError += " " + sEInvoiceName + " -> " + sFocusFieldName + Environment.NewLine;
                        }
                    }

                    // Tagged 5; the stored bMandatory is again only the grid flag.
                    lstPaymentGSTMapping.Add(new EInvoiceMapping
                    {
                        sEInvoiceName = sEInvoiceName,
                        sEInvoiceColumn = sEInvFieldColumn,
                        sFocusFieldName = sFocusFieldName,
                        sColumn = sColumn,
                        sFocusMasterFieldName = sFocusMasterFieldName,
                        sMasterColumn = sMasterColumn,
                        iHBSFM = iHBSFM,
                        iBDSIPRE = 5,
                        bMandatory = bMandatory,
                        sTableName = sTableName,
                        sTablePkey = sTablePkey,
                        sJoinTableName = sJoinTableName,
                        sJoinPKey = sJoinPKey,
                        iDataType = iDataType,
                        iMasterLink = iMasterLink,
                        sDefaultValue = sDefaultValue,
                        iMasterDataType = iMasterDataType
                    });
                }
                // Payment records follow the Item records.
                lstGSTMapping = lstGSTMapping.Concat(lstPaymentGSTMapping).ToList();
                if (!string.IsNullOrEmpty(sError))
                {
                    lstError.Add("Payment error details: " + Environment.NewLine + sError);
                }

                #endregion

                #region Shipping

                // Shipping section, code 3. Unlike the sections above, it has no master branch:
                // every row is resolved only through the voucher fields, so sMasterColumn and
                // iMasterDataType keep their empty and 0 defaults.
                sError = string.Empty;
                List<EInvoiceMapping> lstShippingGSTMapping = new List<EInvoiceMapping>();
                for (int iR = 0; iR < fgShipping.GridRows; iR++)
                {
                    string sEInvoiceName = string.Empty;
                    string sEInvFieldColumn = string.Empty;
                    string sFocusFieldName = string.Empty;
                    string sColumn = string.Empty;
                    string sFocusMasterFieldName = string.Empty;
                    string sMasterColumn = string.Empty;
                    string sTableName = string.Empty;
                    string sTablePkey = string.Empty;
                    string sJoinTableName = string.Empty;
                    string sJoinPKey = string.Empty;
                    string sDefaultValue = string.Empty;
                    int iHBSFM = 0;
                    int iDataType = 0;
                    int iMasterLink = -1;
                    int iMasterDataType = 0;
                    bool bMandatory = false;
                    bool bShippingMandatory = false;

                    if (!string.IsNullOrWhiteSpace(Convert.ToString(fgShipping.GetText(iR, "sEInvFieldName"))))
                    {
                        sEInvoiceName = Convert.ToString(fgShipping.GetText(iR, "sEInvFieldName"));
                        sFocusFieldName = Convert.ToString(fgShipping.GetText(iR, "sFocusFieldName"));
                        sFocusMasterFieldName = Convert.ToString(fgShipping.GetText(iR, "sFocusMasterFieldName"));
                        // Takes the column code from the Shipping entries. An unmatched name
                        // throws into the catch.
                        sEInvFieldColumn = lstEInvoiceFields.Where(x => x.iBDSIPRE == 3 && x.sEInvoiceName == sEInvoiceName).ToList()[0].sEInvoiceColumn;
                        // The grid value survives only if no voucher field matches the Focus name.
                        // A positive number here is not treated as a master id.
                        sColumn = Convert.ToString(fgShipping.GetValue(iR, "sFocusFieldName"));
                        bMandatory = (!(String.IsNullOrEmpty(Convert.ToString(fgShipping.GetText(iR, "bMandatory")))) ? true : false);
                    }

                    // The first match by Focus name supplies iHBSFM as well. If that value is 5,
                    // the master-column branch of the mandatory rule applies, and because
                    // sMasterColumn is always empty in this section, a mandatory row is then
                    // reported.
                    if (lstVoucherGridFields.Where(x => x.sFocusFieldName == sFocusFieldName).ToList().Count() > 0)
                    {
                        GSTFieldsMapping oGSTFieldsMapping = lstVoucherGridFields.Where(x => x.sFocusFieldName == sFocusFieldName).ToList()[0];
                        if (oGSTFieldsMapping != null)
                        {
                            iHBSFM = oGSTFieldsMapping.iHBSFM;
                            sColumn = oGSTFieldsMapping.sColumn;
                            sTableName = oGSTFieldsMapping.sTableName;
                            sTablePkey = oGSTFieldsMapping.sTablePkey;
                            sJoinTableName = oGSTFieldsMapping.sJoinTableName;
                            sJoinPKey = oGSTFieldsMapping.sJoinPKey;
                            iDataType = oGSTFieldsMapping.iDataType;
                            iMasterLink = oGSTFieldsMapping.iMasterLink;
                            sDefaultValue = oGSTFieldsMapping.sDefaultValue;
                        }

                    }
                    // Only the grid's mandatory cell can make a Shipping row mandatory here.
                    if (bMandatory == true || bShippingMandatory == true)
                    {
                        if (iHBSFM != 5 && string.IsNullOrWhiteSpace(sColumn))
                        {
                            sError += " " + sEInvoiceName + Environment.NewLine;
                        }
                        else if (iHBSFM == 5 && (string.IsNullOrWhiteSpace(sMasterColumn) || sMasterColumn == "-1"))
                        {
                            sError += " " + sEInvoiceName + " -> " + sFocusFieldName + Environment.NewLine;
                        }
                    }
                    // When Ship to State is mapped, it must point to a field with data type 12.
                    // Because iMasterDataType stays 0 in this section, only the voucher field's
                    // iDataType decides. Example: a mapped field with iDataType 0 adds the State
                    // master line.
                    if (sEInvoiceName == "Ship to State") //Information Validation
                    {
                        if (!string.IsNullOrWhiteSpace(sColumn) || !string.IsNullOrWhiteSpace(sMasterColumn))
                        {
                            if (iDataType != 12 && iMasterDataType != 12)
                            {
                                sError += " " + sEInvoiceName + " must be State master" + Environment.NewLine;
                            }
                        }
                    }
                    else if (sEInvoiceName == "Ship to PIN") //Information Validation
                    {
                        // Ship to PIN, when mapped, must have data type 0, which the message calls
                        // a text column. A blank sColumn is left to the mandatory check.
                        if (!string.IsNullOrWhiteSpace(sColumn))
                        {
                            if (iDataType != 0)
                            {
                                sError += " " + sEInvoiceName + " must be text column" + Environment.NewLine;
                            }
                        }
                    }
                    // Tagged 3; like the others, added even when invalid.
                    lstShippingGSTMapping.Add(new EInvoiceMapping
                    {
                        sEInvoiceName = sEInvoiceName,
                        sEInvoiceColumn = sEInvFieldColumn,
                        sFocusFieldName = sFocusFieldName,
                        sColumn = sColumn,
                        sFocusMasterFieldName = sFocusMasterFieldName,
                        sMasterColumn = sMasterColumn,
                        iHBSFM = iHBSFM,
                        iBDSIPRE = 3,
                        bMandatory = bMandatory,
                        sTableName = sTableName,
                        sTablePkey = sTablePkey,
                        sJoinTableName = sJoinTableName,
                        sJoinPKey = sJoinPKey,
                        iDataType = iDataType,
                        iMasterLink = iMasterLink,
                        sDefaultValue = sDefaultValue,
                        iMasterDataType = iMasterDataType
                    });
                }
                // Shipping records follow the Payment records.
                lstGSTMapping = lstGSTMapping.Concat(lstShippingGSTMapping).ToList();
                if (!string.IsNullOrEmpty(sError))
                {
                    lstError.Add("Shipping error details: " + Environment.NewLine + sError);
                }

                #endregion

                #region Dispatch

                // Dispatch section, code 2. It mirrors Shipping: voucher-field lookup only, plus
                // State and PIN checks on the Dispatch from names.
                sError = string.Empty;
                List<EInvoiceMapping> lstDispatchGSTMapping = new List<EInvoiceMapping>();
                for (int iR = 0; iR < fgDispatch.GridRows; iR++)
                {
                    string sEInvoiceName = string.Empty;
                    string sEInvFieldColumn = string.Empty;
                    string sFocusFieldName = string.Empty;
                    string sColumn = string.Empty;
                    string sFocusMasterFieldName = string.Empty;
                    string sMasterColumn = string.Empty;
                    string sTableName = string.Empty;
                    string sTablePkey = string.Empty;
                    string sJoinTableName = string.Empty;
                    string sJoinPKey = string.Empty;
                    string sDefaultValue = string.Empty;
                    int iHBSFM = 0;
                    int iDataType = 0;
                    int iMasterLink = -1;
                    int iMasterDataType = 0;
                    bool bMandatory = false;
                    bool bDispatchMandatory = false;

                    if (!string.IsNullOrWhiteSpace(Convert.ToString(fgDispatch.GetText(iR, "sEInvFieldName"))))
                    {
                        sEInvoiceName = Convert.ToString(fgDispatch.GetText(iR, "sEInvFieldName"));
                        sFocusFieldName = Convert.ToString(fgDispatch.GetText(iR, "sFocusFieldName"));
                        sFocusMasterFieldName = Convert.ToString(fgDispatch.GetText(iR, "sFocusMasterFieldName"));
                        // Takes the column code from the Dispatch entries. An unmatched name
                        // throws into the catch.
                        sEInvFieldColumn = lstEInvoiceFields.Where(x => x.iBDSIPRE == 2 && x.sEInvoiceName == sEInvoiceName).ToList()[0].sEInvoiceColumn;
                        sColumn = Convert.ToString(fgDispatch.GetValue(iR, "sFocusFieldName"));
                        bMandatory = (!(String.IsNullOrEmpty(Convert.ToString(fgDispatch.GetText(iR, "bMandatory")))) ? true : false);
                    }

                    // As in Shipping, a matching voucher field overwrites sColumn and supplies
                    // every other value.
                    if (lstVoucherGridFields.Where(x => x.sFocusFieldName == sFocusFieldName).ToList().Count() > 0)
                    {
                        GSTFieldsMapping oGSTFieldsMapping = lstVoucherGridFields.Where(x => x.sFocusFieldName == sFocusFieldName).ToList()[0];
                        if (oGSTFieldsMapping != null)
                        {
                            iHBSFM = oGSTFieldsMapping.iHBSFM;
                            sColumn = oGSTFieldsMapping.sColumn;
                            sTableName = oGSTFieldsMapping.sTableName;
                            sTablePkey = oGSTFieldsMapping.sTablePkey;
                            sJoinTableName = oGSTFieldsMapping.sJoinTableName;
                            sJoinPKey = oGSTFieldsMapping.sJoinPKey;
                            iDataType = oGSTFieldsMapping.iDataType;
                            iMasterLink = oGSTFieldsMapping.iMasterLink;
                            sDefaultValue = oGSTFieldsMapping.sDefaultValue;
                        }
                    }
                    // Only the grid flag matters here, as in the Shipping section.
                    if (bMandatory == true || bDispatchMandatory == true)
                    {
                        if (iHBSFM != 5 && string.IsNullOrWhiteSpace(sColumn))
                        {
                            sError += " " + sEInvoiceName + Environment.NewLine;
                        }
                        else if (iHBSFM == 5 && (string.IsNullOrWhiteSpace(sMasterColumn) || sMasterColumn == "-1"))
                        {
                            sError += " " + sEInvoiceName + " -> " + sFocusFieldName + Environment.NewLine;
                        }
                    }
                    // Same data-type-12 rule as Ship to State, with iMasterDataType fixed at 0 in
                    // this section.
                    if (sEInvoiceName == "Dispatch from State") //Information Validation
                    {
                        if (!string.IsNullOrWhiteSpace(sColumn) || !string.IsNullOrWhiteSpace(sMasterColumn))
                        {
                            if (iDataType != 12 && iMasterDataType != 12)
                            {
                                sError += " " + sEInvoiceName + " must be State master" + Environment.NewLine;
                            }
                        }
                    }
                    else if (sEInvoiceName == "Dispatch from PIN") //Information Validation
                    {
                        // When Dispatch from PIN is mapped, it needs data type 0. An unmapped PIN
                        // passes here and is left to the mandatory check.
                        if (!string.IsNullOrWhiteSpace(sColumn))
                        {
                            if (iDataType != 0)
                            {
                                sError += " " + sEInvoiceName + " must be text column" + Environment.NewLine;
                            }
                        }
                    }
                    // Tagged 2.
                    lstDispatchGSTMapping.Add(new EInvoiceMapping
                    {
                        sEInvoiceName = sEInvoiceName,
                        sEInvoiceColumn = sEInvFieldColumn,
                        sFocusFieldName = sFocusFieldName,
                        sColumn = sColumn,
                        sFocusMasterFieldName = sFocusMasterFieldName,
                        sMasterColumn = sMasterColumn,
                        iHBSFM = iHBSFM,
                        iBDSIPRE = 2,
                        bMandatory = bMandatory,
                        sTableName = sTableName,
                        sTablePkey = sTablePkey,
                        sJoinTableName = sJoinTableName,
                        sJoinPKey = sJoinPKey,
                        iDataType = iDataType,
                        iMasterLink = iMasterLink,
                        sDefaultValue = sDefaultValue,
                        iMasterDataType = iMasterDataType
                    });
                }
                // Dispatch records follow the Shipping records.
                lstGSTMapping = lstGSTMapping.Concat(lstDispatchGSTMapping).ToList();
                if (!string.IsNullOrEmpty(sError))
                {
                    lstError.Add("Dispatch error details: " + Environment.NewLine + sError);
                }

                #endregion

                #region Reference
                // Reference section, code 6. Same master and voucher branches as Item, with no
                // field-specific checks.
                sError = string.Empty;
                List<EInvoiceMapping> lstReferenceGSTMapping = new List<EInvoiceMapping>();
                for (int iR = 0; iR < fgReference.GridRows; iR++)
                {
                    string sEInvoiceName = string.Empty;
                    string sEInvFieldColumn = string.Empty;
                    string sFocusFieldName = string.Empty;
                    string sColumn = string.Empty;
                    string sFocusMasterFieldName = string.Empty;
                    string sMasterColumn = string.Empty;
                    string sTableName = string.Empty;
                    string sTablePkey = string.Empty;
                    string sJoinTableName = string.Empty;
                    string sJoinPKey = string.Empty;
                    string sDefaultValue = string.Empty;
                    int iHBSFM = 0;
                    int iDataType = 0;
                    int iMasterLink = -1;
                    int iMasterDataType = 0;
                    bool bMandatory = false;
                    bool bReferenceMandatory = false;

                    if (!string.IsNullOrWhiteSpace(Convert.ToString(fgReference.GetText(iR, "sEInvFieldName"))))
                    {
                        sEInvoiceName = Convert.ToString(fgReference.GetText(iR, "sEInvFieldName"));
                        sFocusFieldName = Convert.ToString(fgReference.GetText(iR, "sFocusFieldName"));
                        sFocusMasterFieldName = Convert.ToString(fgReference.GetText(iR, "sFocusMasterFieldName"));
                        // Takes the column code from the Reference entries. An unmatched name
                        // throws into the catch.
                        sEInvFieldColumn = lstEInvoiceFields.Where(x => x.iBDSIPRE == 6 && x.sEInvoiceName == sEInvoiceName).ToList()[0].sEInvoiceColumn;
                        sColumn = Convert.ToString(fgReference.GetValue(iR, "sFocusFieldName"));
                        bMandatory = (!(String.IsNullOrEmpty(Convert.ToString(fgReference.GetText(iR, "bMandatory")))) ? true : false);
                    }
                    int iMasterId = -1;
                    if (int.TryParse(sColumn, out iMasterId))
                    { //set true
                    }

                    if (iMasterId > 0)
                    {
                        // Makes master-linked Reference rows mandatory for validation.
                        bReferenceMandatory = true;
                        iHBSFM = 5;
                        if (lstVoucherGridFields.Where(x => x.sColumn == sColumn && x.iHBSFM == 5).ToList().Count() > 0)
                        {
                            GSTFieldsMapping oGSTFieldsMapping = lstVoucherGridFields.Where(x => x.sColumn == sColumn && x.iHBSFM == 5).ToList()[0];
                            if (oGSTFieldsMapping != null)
                            {
                                sTableName = oGSTFieldsMapping.sTableName;
                                sTablePkey = oGSTFieldsMapping.sTablePkey;
                            }
                        }
                        if (lstFMasterFields.Where(x => x.iMasterType == iMasterId).ToList().Count() > 0)
                        {
                            List<GSTFieldsMapping> lstGSTFieldsMapping = lstFMasterFields.Where(x => x.iMasterType == iMasterId).ToList()[0].MFields;
                            if (lstGSTFieldsMapping.Where(x => x.sFocusFieldName == sFocusMasterFieldName).ToList().Count() > 0)
                            {
                                sMasterColumn = lstGSTFieldsMapping.Where(x => x.sFocusFieldName == sFocusMasterFieldName).ToList()[0].sColumn;
                                iMasterDataType = lstGSTFieldsMapping.Where(x => x.sFocusFieldName == sFocusMasterFieldName).ToList()[0].iMasterDataType;
                            }

                        }
                    }
                    else
                    {
                        if (lstVoucherGridFields.Where(x => x.sFocusFieldName == sFocusFieldName).ToList().Count() > 0)
                        {
                            GSTFieldsMapping oGSTFieldsMapping = lstVoucherGridFields.Where(x => x.sFocusFieldName == sFocusFieldName).ToList()[0];
                            if (oGSTFieldsMapping != null)
                            {
                                iHBSFM = oGSTFieldsMapping.iHBSFM;
                                sColumn = oGSTFieldsMapping.sColumn;
                                sTableName = oGSTFieldsMapping.sTableName;
                                sTablePkey = oGSTFieldsMapping.sTablePkey;
                                sJoinTableName = oGSTFieldsMapping.sJoinTableName;
                                sJoinPKey = oGSTFieldsMapping.sJoinPKey;
                                iDataType = oGSTFieldsMapping.iDataType;
                                iMasterLink = oGSTFieldsMapping.iMasterLink;
                                sDefaultValue = oGSTFieldsMapping.sDefaultValue;
                            }

                        }
                    }
                    // Same two-part mandatory rule as in the Item section.
                    if (bMandatory == true || bReferenceMandatory == true)
                    {
                        if (iHBSFM != 5 && string.IsNullOrWhiteSpace(sColumn))
                        {
                            sError += " " + sEInvoiceName + Environment.NewLine;
                        }
                        else if (iHBSFM == 5 && (string.IsNullOrWhiteSpace(sMasterColumn) || sMasterColumn == "-1"))
                        {
                            sError += " " + sEInvoiceName + " -> " + sFocusFieldName + Environment.NewLine;
                        }
                    }


                    // Tagged 6; bReferenceMandatory is not stored.
                    lstReferenceGSTMapping.Add(new EInvoiceMapping
                    {
                        sEInvoiceName = sEInvoiceName,
                        sEInvoiceColumn = sEInvFieldColumn,
                        sFocusFieldName = sFocusFieldName,
                        sColumn = sColumn,
                        sFocusMasterFieldName = sFocusMasterFieldName,
                        sMasterColumn = sMasterColumn,
                        iHBSFM = iHBSFM,
                        iBDSIPRE = 6,
                        bMandatory = bMandatory,
                        sTableName = sTableName,
                        sTablePkey = sTablePkey,
                        sJoinTableName = sJoinTableName,
                        sJoinPKey = sJoinPKey,
                        iDataType = iDataType,
                        iMasterLink = iMasterLink,
                        sDefaultValue = sDefaultValue,
                        iMasterDataType = iMasterDataType
                    });
                }
                // Reference records follow the Dispatch records.
                lstGSTMapping = lstGSTMapping.Concat(lstReferenceGSTMapping).ToList();
                if (!string.IsNullOrEmpty(sError))
                {
                    lstError.Add("Reference error details: " + Environment.NewLine + sError);
                }

                #endregion

                #region Export

                // Export section, code 7. It resolves rows like Item, but the CntCode column has
                // its own rules in place of the generic mandatory check.
                sError = string.Empty;
                List<EInvoiceMapping> lstExportGSTMapping = new List<EInvoiceMapping>();
                for (int iR = 0; iR < fgExport.GridRows; iR++)
                {
                    string sEInvoiceName = string.Empty;
                    string sEInvFieldColumn = string.Empty;
                    string sFocusFieldName = string.Empty;
                    string sColumn = string.Empty;
                    string sFocusMasterFieldName = string.Empty;
                    string sMasterColumn = string.Empty;
                    string sTableName = string.Empty;
                    string sTablePkey = string.Empty;
                    string sJoinTableName = string.Empty;
                    string sJoinPKey = string.Empty;
                    string sDefaultValue = string.Empty;
                    int iHBSFM = 0;
                    int iDataType = 0;
                    int iMasterLink = -1;
                    int iMasterDataType = 0;
                    bool bMandatory = false;
                    bool bExportMandatory = false;

                    if (!string.IsNullOrWhiteSpace(Convert.ToString(fgExport.GetText(iR, "sEInvFieldName"))))
                    {
                        sEInvoiceName = Convert.ToString(fgExport.GetText(iR, "sEInvFieldName"));
                        sFocusFieldName = Convert.ToString(fgExport.GetText(iR, "sFocusFieldName"));
                        sFocusMasterFieldName = Convert.ToString(fgExport.GetText(iR, "sFocusMasterFieldName"));
                        // Takes the column code from the Export entries. An unmatched name throws
                        // into the catch.
                        sEInvFieldColumn = lstEInvoiceFields.Where(x => x.iBDSIPRE == 7 && x.sEInvoiceName == sEInvoiceName).ToList()[0].sEInvoiceColumn;
                        sColumn = Convert.ToString(fgExport.GetValue(iR, "sFocusFieldName"));
                        bMandatory = (!(String.IsNullOrEmpty(Convert.ToString(fgExport.GetText(iR, "bMandatory")))) ? true : false);
                    }
                    int iMasterId = -1;
                    if (int.TryParse(sColumn, out iMasterId))
                    { //set true
                    }

                    if (iMasterId > 0)
                    {
                        // Set for master rows. In the CntCode branch below it chooses between the
                        // master rule and the header rule instead of forcing the check.
                        bExportMandatory = true;
                        iHBSFM = 5;
                        if (lstVoucherGridFields.Where(x => x.sColumn == sColumn && x.iHBSFM == 5).ToList().Count() > 0)
                        {
                            GSTFieldsMapping oGSTFieldsMapping = lstVoucherGridFields.Where(x => x.sColumn == sColumn && x.iHBSFM == 5).ToList()[0];
                            if (oGSTFieldsMapping != null)
                            {
                                sTableName = oGSTFieldsMapping.sTableName;
                                sTablePkey = oGSTFieldsMapping.sTablePkey;
                            }
                        }
                        if (lstFMasterFields.Where(x => x.iMasterType == iMasterId).ToList().Count() > 0)
                        {
                            List<GSTFieldsMapping> lstGSTFieldsMapping = lstFMasterFields.Where(x => x.iMasterType == iMasterId).ToList()[0].MFields;
                            if (lstGSTFieldsMapping.Where(x => x.sFocusFieldName == sFocusMasterFieldName).ToList().Count() > 0)
                            {
                                sMasterColumn = lstGSTFieldsMapping.Where(x => x.sFocusFieldName == sFocusMasterFieldName).ToList()[0].sColumn;
                                iMasterDataType = lstGSTFieldsMapping.Where(x => x.sFocusFieldName == sFocusMasterFieldName).ToList()[0].iMasterDataType;
                            }

                        }
                    }
                    else
                    {
                        if (lstVoucherGridFields.Where(x => x.sFocusFieldName == sFocusFieldName).ToList().Count() > 0)
                        {
                            GSTFieldsMapping oGSTFieldsMapping = lstVoucherGridFields.Where(x => x.sFocusFieldName == sFocusFieldName).ToList()[0];
                            if (oGSTFieldsMapping != null)
                            {
                                iHBSFM = oGSTFieldsMapping.iHBSFM;
                                sColumn = oGSTFieldsMapping.sColumn;
                                sTableName = oGSTFieldsMapping.sTableName;
                                sTablePkey = oGSTFieldsMapping.sTablePkey;
                                sJoinTableName = oGSTFieldsMapping.sJoinTableName;
                                sJoinPKey = oGSTFieldsMapping.sJoinPKey;
                                iDataType = oGSTFieldsMapping.iDataType;
                                iMasterLink = oGSTFieldsMapping.iMasterLink;
                                sDefaultValue = oGSTFieldsMapping.sDefaultValue;
                            }

                        }
                    }
                    // The CntCode row is validated only when the grid marks it mandatory. Other
                    // Export rows use the generic rule, under which master-linked rows are always
                    // checked.
                    if (sEInvFieldColumn == "CntCode") //Information Validation
                    {
                        if (bMandatory == true)
                        {
                            // An empty sColumn reports just the e-invoice name. Otherwise sColumn
                            // holds the master id text for a master row, or the voucher field's
                            // column for a header row.
                            if (string.IsNullOrWhiteSpace(sColumn))
                            {
                                sError += " " + sEInvoiceName + Environment.NewLine;
                            }
                            else
                            {
                                // Gets the Country master type id for the company, passing the
                                // window's sError member by reference. That member is not the
                                // local sError declared above, so the local message buffer is left
                                // alone. The call runs once for each mandatory CntCode row that
                                // has a column.
                                int iCountryMasterId = this._BLGen.GetMasterTypeId(iCompId, "Country", "Core", ref this.sError);
                                if (bExportMandatory == true)
                                {
                                    // A master row must point at the Country master or at master
                                    // id 1. Example: if the Country master id is 42, sColumn "42"
                                    // or "1" passes this test, while "7" adds the Country/Account
                                    // message.
                                    if (sColumn != iCountryMasterId.ToString() && sColumn != "1")
                                    {
                                        sError += " Country must be mapped with Country/Account master" + Environment.NewLine;
                                    }

                                    // When the row points at the Country master, the chosen master
                                    // field must be named Alpha-2 Code.
                                    if (sColumn == iCountryMasterId.ToString())
                                    {
                                        if (sFocusMasterFieldName != "Alpha-2 Code")
                                        {
                                            sError += " Country must be mapped with Country -> Alpha-2 Code field" + Environment.NewLine;
                                        }
                                    }
                                    else if (sColumn == "1")
                                    {
                                        // When the row points at master id 1, the chosen master
                                        // field must be named Country; the message calls this the
                                        // Account master.
                                        if (sFocusMasterFieldName != "Country")
                                        {
                                            sError += " Country must be mapped with Account -> Country field" + Environment.NewLine;
                                        }
                                    }
                                }
                                else
                                {
                                    // A header row passes only when its voucher field's
                                    // iMasterLink equals the Country master id. A row with no
                                    // matching voucher field keeps iMasterLink -1 and is compared
                                    // with that value.
                                    if (iMasterLink != iCountryMasterId)
                                    {
                                        sError += " Country must be mapped with header field link to Country master" + Environment.NewLine;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Generic rule for all other Export rows, with master-linked rows always
                        // checked.
                        if (bMandatory == true || bExportMandatory == true)
                        {
                            if (iHBSFM != 5 && string.IsNullOrWhiteSpace(sColumn))
                            {
                                sError += " " + sEInvoiceName + Environment.NewLine;
                            }
                            else if (iHBSFM == 5 && (string.IsNullOrWhiteSpace(sMasterColumn) || sMasterColumn == "-1"))
                            {
                                sError += " " + sEInvoiceName + " -> " + sFocusFieldName + Environment.NewLine;
                            }
                        }
                    }


                    // Tagged 7; bExportMandatory is not stored.
                    lstExportGSTMapping.Add(new EInvoiceMapping
                    {
                        sEInvoiceName = sEInvoiceName,
                        sEInvoiceColumn = sEInvFieldColumn,
                        sFocusFieldName = sFocusFieldName,
                        sColumn = sColumn,
                        sFocusMasterFieldName = sFocusMasterFieldName,
                        sMasterColumn = sMasterColumn,
                        iHBSFM = iHBSFM,
                        iBDSIPRE = 7,
                        bMandatory = bMandatory,
                        sTableName = sTableName,
                        sTablePkey = sTablePkey,
                        sJoinTableName = sJoinTableName,
                        sJoinPKey = sJoinPKey,
                        iDataType = iDataType,
                        iMasterLink = iMasterLink,
                        sDefaultValue = sDefaultValue,
                        iMasterDataType = iMasterDataType
                    });
                }
                // Export records come last in the combined list.
                lstGSTMapping = lstGSTMapping.Concat(lstExportGSTMapping).ToList();
                if (!string.IsNullOrEmpty(sError))
                {
                    // Export messages, including the country-code ones, form the final block.
                    lstError.Add("Export error details: " + Environment.NewLine + sError);
                }

                #endregion
            }
            catch (Exception ex)
            {
                // Any exception from any section, including an unmatched lookup in
                // lstEInvoiceFields, is logged with its message and then shown to the user.
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndEInvoiceFieldsMapping] GetDGVEInvoiceFieldsMapping : " + ex.Message);
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                // Null tells the caller the run failed. Records built so far are dropped, but
                // section blocks already added to lstError remain.
                return null;
            }

            // Reached even when lstError has entries, so a non-null result does not mean the
            // mapping passed validation.
            return lstGSTMapping;
        }

        #endregion

        #endregion
    }
}
