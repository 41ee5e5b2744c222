/*
 * Builds the columns of the body grid grdBody from the voucher field definitions in m_arrFields,
 * then wires the grid's events and binds it. A hidden iBodyId column comes first. Each body field
 * that passes the skip rules becomes one column, and its editor, data type, precision, lookup
 * filter and MandatoryFields depend on its data type, field id and master type. While adding
 * columns, the method stores the grid index of well-known fields in the m_i...Col members and
 * fills tag, layout and info column lists held on the window. In view mode a second pass attaches
 * dependency formulas to the columns they depend on, and every column carries a FieldProperties
 * Tag that later passes cast without checks.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;

namespace Focus.Transactions.UI {
    
    
    /// <summary>
    /// wndTransactions
    /// </summary>
    public partial class wndTransactions : System.Windows.Controls.Grid, Focus.Common.DataStructs.ITabMdi, Focus.Common.DataStructs.ITabClose, System.Windows.Markup.IComponentConnector {
        /// <summary>
        /// Reads m_arrFields, m_objVoucherSettings, dtDate, m_iBaseCurrency and the GlobalPref
        /// settings, so these must be set before the call. m_objVoucherSettings and its Misc,
        /// Documents and Inventory parts are dereferenced without null checks.
        /// </summary>
        private void InitializeGrid() {
            // The bitwise AND with 65280 (0xFF00) keeps only bits 8 to 15 of m_iVoucherType; for
            // example 0x0A13 becomes 0x0A00. mVoucherType is compared with the grouped VTTYPE
            // values, while IsItTransfer and the VTDOCTYPE tests use the unmasked m_iVoucherType.
            Focus.Common.DataStructs.VTTYPE mVoucherType = (Focus.Common.DataStructs.VTTYPE)(this.m_iVoucherType) & (Focus.Common.DataStructs.VTTYPE)(65280);
            
            
            // Without field definitions no column is added, not even iBodyId. No event is wired
            // and DataBind is not called. The status bar shows the ErrorLoadingBody resource text
            // and the method returns.
            if (this.m_arrFields == null) {
                
                
                GlobalPref.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Error, GlobalPref.GetResourceValueResx("ErrorLoadingBody"), "");
                
                
                return;
            }
            // index feeds ArrayIndex and advances only when a column is actually added, so skipped
            // fields leave no gaps in the numbering.
            int index = 0;
            // These lists hold grid column indexes and are refilled from scratch while the loop
            // adds columns, so a repeated call does not keep stale entries in them.
            this.m_lstScreenColIndex.Clear();
            this.m_lstLayoutColIndex.Clear();
            this.m_lstTagsColIndex.Clear();
            this.m_lstInfoColumns.Clear();
            this.grdBody.MultipleRowSelection = true;
            // Only fields flagged bBody become grid columns. The query keeps m_arrFields order,
            // which becomes the left-to-right column order.
            Focus.TranSettings.DataStructs.VWVoucherFields[] arrBodyFields =
                (from p in this.m_arrFields
                 where p.bBody == true
                 select p).ToArray();
            // The hidden iBodyId column is added first. It still gets an empty FieldProperties Tag
            // because the view pass and the link-column scan at the end cast every column's Tag to
            // FieldProperties.
            FControls.GridColumnDetails newCol = new FControls.GridColumnDetails();
            
            newCol.Name = "iBodyId";
            newCol.DataType = FControls.ColumnDataType.Integer;
            newCol.HeaderText = "";
            newCol.Hidden = true;
            newCol.ArrayIndex = index++;
            newCol.Tag = new Focus.Transactions.DataStructs.FieldProperties();
            this.grdBody.AddColumnToGrid(newCol);
            // SalesType stays 0 unless the voucher is a sales type. It is then read from the
            // SalesSelection preferences, key 5 for inward documents and key 4 otherwise. A
            // master-linked column whose master type equals it sets m_iPricebookTag; with 0, no
            // column matches, because that branch requires iMasterTypeId above 0.
            Int32 SalesType = 0;
            if (m_bSalesType) {
                SalesType = global::Focus.TranSettings.DataStructs.Preference.GetValue(GlobalPref.Preferences, global::Focus.TranSettings.DataStructs.PreferenceCategories.SalesSelection, (m_bInwardsDoc ? 5 : 4));
            }
            // m_strItemFilter is reset on every call, so the product and sales-type columns get no
            // filter unless every condition below holds.
            this.m_strItemFilter = string.Empty;
            // The item filter applies only to sales-type vouchers whose Options preference 11
            // equals 1 and that are not delivery notes, transfers, packlist documents, packing
            // slips or borrowed inward slips. Packing slip and borrowed inward slip are tested
            // against the unmasked m_iVoucherType; the others use the masked type.
            if (((m_bSalesType == true) && (global::Focus.TranSettings.DataStructs.Preference.GetValue(GlobalPref.Preferences, global::Focus.TranSettings.DataStructs.PreferenceCategories.Options, 11) == 1) && (mVoucherType != global::Focus.Common.DataStructs.VTTYPE.DeliveryNote) && (global::Focus.Common.DataStructs.FConvert.IsItTransfer(m_iVoucherType) == false) && (mVoucherType != VTTYPE.PacklistDocument) && m_iVoucherType != (int)VTDOCTYPE.PackingSlip && m_iVoucherType != (int)VTDOCTYPE.BorrowedInwardSlip)) {
                // Both filters are SQL conditions on a.iProductType and differ only in their first
                // value. The listed invoice-like types allow 2, 3, 1 and 5, and every other type
                // allows 4, 3, 1 and 5.
                this.m_strItemFilter = 
                (((mVoucherType == global::Focus.Common.DataStructs.VTTYPE.Invoice) || 
                    (mVoucherType == VTTYPE.BiltyForUnregistered) ||
                    (mVoucherType == global::Focus.Common.DataStructs.VTTYPE.LorryHire) || 
                    (mVoucherType == global::Focus.Common.DataStructs.VTTYPE.ServiceInvoice) || 
                    (mVoucherType == global::Focus.Common.DataStructs.VTTYPE.BorrowIssue) ||
                    (mVoucherType == global::Focus.Common.DataStructs.VTTYPE.PartnerIssue) || (mVoucherType == VTTYPE.POSOrder) ||
                (mVoucherType == VTTYPE.RentalIssue)
                )? "a.iProductType = 2 OR a.iProductType = 3 OR a.iProductType = 1 OR a.iProductType = 5" : "a.iProductType = 4 OR a.iProductType = 3 OR a.iProductType = 1 OR a.iProductType = 5");
            }
            
            
            // invTagCol becomes the LinkedToFooter value in each column's FieldProperties. Only
            // the decimal formula check below sets it to something other than -1.
            int invTagCol = -1;
            
            
            for (int i = 0; i < arrBodyFields.Length; i++) {
                #region Hidden
                // Bin, batch, RMA, bill-wise, reserve and release fields are dropped when their
                // matching m_b...InInf flag is false. A dropped field gets no column and uses no
                // ArrayIndex, so its m_i...Col member is not set by this call.
                if ((arrBodyFields[i].iFieldId == ((int)global::Focus.Common.DataStructs.VTFIELDID.BINNUM) && !m_bBinInInf) || (arrBodyFields[i].iFieldId == ((int)global::Focus.Common.DataStructs.VTFIELDID.BATCHNO) && !m_bBatchInInf) || (arrBodyFields[i].iFieldId == ((int)global::Focus.Common.DataStructs.VTFIELDID.RMANUMBER) && !m_bRmaInInf)
                    || (arrBodyFields[i].iFieldId == ((int)global::Focus.Common.DataStructs.VTFIELDID.BILLWISE) && !m_bARAPInInf)
                    || ((arrBodyFields[i].iFieldId == ((int)global::Focus.Common.DataStructs.VTFIELDID.RESERVE) || arrBodyFields[i].iFieldId == ((int)global::Focus.Common.DataStructs.VTFIELDID.RELEASE)) && !m_bResInInf)
                    )
                {
                    continue;
                }
                #endregion

                #region SetColumns
                // Reset for every field so a footer link found for one decimal column does not
                // carry over to the next.
                invTagCol = -1;
                // In transfer vouchers, fields tied to the InvTag master get no column, except the
                // RCPTWH and REJWH fields, which are kept.
                if (global::Focus.Common.DataStructs.FConvert.IsItTransfer(m_iVoucherType) && arrBodyFields[i].iMasterTypeId == GlobalPref.Pref.InvTag && arrBodyFields[i].iFieldId != ((int)global::Focus.Common.DataStructs.VTFIELDID.RCPTWH) && arrBodyFields[i].iFieldId != ((int)global::Focus.Common.DataStructs.VTFIELDID.REJWH)) {
                    continue;
                }
                
                
                newCol = new FControls.GridColumnDetails();
                newCol.Name = arrBodyFields[i].sFieldName;
                // The ~InvTag~ placeholder in a caption is replaced only when an InvTag master is
                // configured (above 0). The name comes from the first GlobalPref.Masters entry
                // with that ID, and the lookup expects such an entry because indexing an empty
                // result throws. The RCPTWH and REJWH fields of transfers use "WH" instead.
                if (arrBodyFields[i].sCaption.Contains("~InvTag~") && GlobalPref.Pref.InvTag > 0) {
                    if (global::Focus.Common.DataStructs.FConvert.IsItTransfer(m_iVoucherType) && (arrBodyFields[i].iFieldId == ((int)global::Focus.Common.DataStructs.VTFIELDID.RCPTWH) || arrBodyFields[i].iFieldId == ((int)global::Focus.Common.DataStructs.VTFIELDID.REJWH)))
                        newCol.HeaderText = arrBodyFields[i].sCaption.Replace("~InvTag~", "WH");
                    else
                        newCol.HeaderText = arrBodyFields[i].sCaption.Replace("~InvTag~", (GlobalPref.Masters.Where(p => p.ID == GlobalPref.Pref.InvTag)).ToArray()[0].Name);
                }
                else if (m_bView == false && (((arrBodyFields[i].iFieldId & (int)global::Focus.Common.DataStructs.FIGenericDependencies.Cascading_Dependency) == 0) &&
                    arrBodyFields[i].iDataTypeId == (byte)global::Focus.Common.DataStructs.MasterDataType.CharType && 
                    arrBodyFields[i].iMasterTypeId > (int)global::Focus.Common.DataStructs.MasterAttributeDependancy.MasterId)) {
                    newCol.HeaderText = (GlobalPref.Masters.Where(p => p.ID == arrBodyFields[i].iMasterTypeId)).ToArray()[0].Name;
                }
                else {
                    // In view mode the stored caption is used as it is, even when empty. In edit
                    // mode an empty caption falls back to the resource text keyed by the field
                    // name.
                    newCol.HeaderText = (m_bView ? arrBodyFields[i].sCaption : arrBodyFields[i].sCaption != "" ? arrBodyFields[i].sCaption : GlobalPref.GetResourceValueResx(arrBodyFields[i].sFieldName));
                }
                
                
                // The mask test requires every BankingEntries bit to be present in m_iVoucherType.
                // Product and book headers then come from resources by field name, replacing the
                // header chosen above.
                if (m_bView == false && (m_iVoucherType & (int)VTTYPE.BankingEntries) == (int)VTTYPE.BankingEntries)
                    if (arrBodyFields[i].iFieldId == (int)VTFIELDID.PRODUCT || arrBodyFields[i].iFieldId == (int)VTFIELDID.BOOK) {
                        newCol.HeaderText = GlobalPref.GetResourceValueResx(arrBodyFields[i].sFieldName);
                    }
                // These flags are copied from the field before the type switch. Some later steps
                // change them again, such as ReadOnly for dependency text fields and the price
                // book override after the switch.
                newCol.IsMandatory = arrBodyFields[i].bMandatory;
                newCol.Hidden = arrBodyFields[i].bHidden;
                newCol.ReadOnly = arrBodyFields[i].bReadOnly;
                // Alias and short description are forced to CharType so the switch treats them as
                // text edit columns. The assignment writes into the arrBodyFields element, so the
                // changed type is what gets passed to FieldProperties at the end of the loop.
                if (arrBodyFields[i].iFieldId == ((int)global::Focus.Common.DataStructs.VTFIELDID.PRODUCT_ALIAS) || arrBodyFields[i].iFieldId == ((int)global::Focus.Common.DataStructs.VTFIELDID.SHT_DESC)) {
                    arrBodyFields[i].iDataTypeId = (byte)global::Focus.Common.DataStructs.MasterDataType.CharType;
                }
                
                
                // The data type chooses the editor: word wrap, text, check box, date, decimal,
                // integer, double, combo box, image or auto complete. Any other type falls to the
                // default text branch.
                switch ((Focus.Common.DataStructs.MasterDataType)(arrBodyFields[i].iDataTypeId)) {
                    case global::Focus.Common.DataStructs.MasterDataType.CharWrap:
                        
                        
                        newCol.ColumnType = FControls.GridColumnType.Word_Wrap;
                        newCol.DataType = FControls.ColumnDataType.String;
                        if (newCol.Width < 200) {
                            newCol.Width = 200;
                        }
                        
                        
                        break;
                    case global::Focus.Common.DataStructs.MasterDataType.CharType:
                        newCol.ColumnType = FControls.GridColumnType.TextEdit;
                        
                        
                        newCol.DataType = FControls.ColumnDataType.String;
                        
                        
                        // Only text fields linked to a master (iMasterTypeId above 0) get a
                        // lookup. Plain text fields keep the bare TextEdit settings above.
                        if ((arrBodyFields[i].iMasterTypeId > 0)) {
                            if (arrBodyFields[i].iMasterTypeId == SalesType) {
                                this.m_iPricebookTag = SalesType;
                            }
                            
                            
                            newCol.MasterTypeId = arrBodyFields[i].iMasterTypeId;
                            newCol.OptType = global::Focus.Common.DataStructs.OptionControlType.INV_TEXT_COMBOWITHDIALOG;
                            newCol.CheckClosing = true;
                            // A cascading field drops the lookup restriction when the
                            // ItemLevelFilter preference 2 is above 0.
                            if ((arrBodyFields[i].iFieldId & (int)global::Focus.Common.DataStructs.FIGenericDependencies.Cascading_Dependency) > 0 && global::Focus.TranSettings.DataStructs.Preference.GetValue(GlobalPref.Preferences, global::Focus.TranSettings.DataStructs.PreferenceCategories.ItemLevelFilter, 2) > 0) {
                                newCol.UseRestriction = false;
                            }
                            
                            
                            switch (arrBodyFields[i].iMasterTypeId) {
                                case ((int)global::Focus.Common.DataStructs.TranAttributeDependancy.Account):
                                    // MandatoryFields is a comma-separated list of extra master
                                    // columns fetched with a selection. For accounts it starts
                                    // with credit days, credit limit, account type and default
                                    // currency.
                                    newCol.MandatoryFields = "iCreditDays,fCreditLimit,iAccountTypeId,iDefaultCurrency";
                                    
                                    // When the BindAccMastersforRepair bit of MiscFlag is set, the
                                    // lookup restriction is dropped; the default branch below
                                    // applies the same bit.
                                    if ((m_objVoucherSettings.Misc.MiscFlag & (ulong)MiscOptions.BindAccMastersforRepair) > 0) {
                                        newCol.UseRestriction = false;
                                    }
                                    newCol.Filter = arrBodyFields[i].sFilterCondition;
                                    newCol.AccountType = arrBodyFields[i].AccTypes;
                                    
                                    if (m_objVoucherSettings.Documents.AccountDepandencyMaster != null) {
                                        // Each account dependency master with a positive ID and a
                                        // non-empty name is appended once. The duplicate check
                                        // looks for ",name", so with list "A,B" a master named C
                                        // gives "A,B,C", while a master named B is skipped.
                                        for (int j = 0; j < m_objVoucherSettings.Documents.AccountDepandencyMaster.Length; j++) {
                                            int tempTag = m_objVoucherSettings.Documents.AccountDepandencyMaster[j].ID;
                                            string tempTagName = m_objVoucherSettings.Documents.AccountDepandencyMaster[j].Name;
                                            if ((tempTag > 0) && !string.IsNullOrEmpty(tempTagName) && newCol.MandatoryFields.Contains("," + tempTagName) == false) {
                                                newCol.MandatoryFields += "," + tempTagName;
                                            }
                                        }
                                    }
                                    
                                    break;
                                case ((int)global::Focus.Common.DataStructs.TranAttributeDependancy.Product):
                                    // sDescription is added to the product's fetched columns only
                                    // when the field has bWordWrap set. A later description column
                                    // can still add it.
                                    string edesc = arrBodyFields[i].bWordWrap ? ",sDescription" : "";
                                    // Product lookups fetch the default base unit, the unit column
                                    // named by GetUnitColName, the stock-keeping flags, names and
                                    // codes, sales and stock accounts, make, bin capacity, product
                                    // type, valuation method, and the expiry and manufacturing
                                    // date flags.
                                    newCol.MandatoryFields = "iDefaultBaseUnit,"+GetUnitColName() + ",fReorderLevel,bDoNotInputBin,bDontMaintainStockbyBatch,bDontMaintainStocksByRMA,sName,sCode,sAlias" + edesc + ",iSalesAccount,iStocksAccount,iProductMake,iBinCapacity,iProductType,iValuationMethod,bIgnoreExpiryforthisItem,bIgnoreMfgDateforthisItem";
                                    
                                    
                                    // With VAT posting on, TaxCategory is always fetched.
                                    // VATExpenseAccount is added as well for purchase, POS, debit
                                    // note and retail POS types only.
                                    if (m_objVoucherSettings.Misc.PostVAT) {
                                        newCol.MandatoryFields += ",TaxCategory";
                                        switch (mVoucherType) {
                                            case VTTYPE.Purchase:
                                            case VTTYPE.POS:
                                            case VTTYPE.DebitNote:
                                            case VTTYPE.RetailPOS:
                                                newCol.MandatoryFields += ",VATExpenseAccount";
                                                break;
                                        }
                                    }
                                    
                                    if (m_objVoucherSettings.Documents.ProductDepandencyMaster != null) {
                                        for (int j = 0; j < m_objVoucherSettings.Documents.ProductDepandencyMaster.Length; j++) {
                                            // Dependency masters whose name ends with "__" are
                                            // never appended. Here the duplicate test is a plain
                                            // substring match on the whole list, so a name
                                            // contained anywhere in the existing text counts as
                                            // present.
                                            if (!m_objVoucherSettings.Documents.ProductDepandencyMaster[j].Name.EndsWith("__")) {
                                                int tempTag = m_objVoucherSettings.Documents.ProductDepandencyMaster[j].ID;
                                                string tempTagName = m_objVoucherSettings.Documents.ProductDepandencyMaster[j].Name;
                                                if ((tempTag > 0) && !string.IsNullOrEmpty(tempTagName) && newCol.MandatoryFields.Contains(tempTagName) == false) {
                                                    newCol.MandatoryFields += "," + tempTagName;
                                                }
                                            }
                                        }
                                    }
                                    
                                    
                                    // The product column uses m_strItemFilter, which is empty
                                    // unless the sales-type conditions above held.
                                    newCol.Filter = this.m_strItemFilter;
                                    // UseAttributes follows the ProductAttributes bit of
                                    // InventoryFlag.
                                    newCol.UseAttributes = (m_objVoucherSettings.Inventory.InventoryFlag & (ulong)(global::Focus.Common.DataStructs.InventoryOptions.ProductAttributes)) != 0;
                                    
                                    break;
                                case ((int)global::Focus.Common.DataStructs.TranAttributeDependancy.SalesType):
                                    newCol.Filter = this.m_strItemFilter;
                                    break;
                                case ((int)global::Focus.Common.DataStructs.TranAttributeDependancy.ActionCode):
                                    // An action code field becomes a multi-select only when it is
                                    // the CRACTION field. Other action code fields keep the combo
                                    // with dialog.
                                    if (arrBodyFields[i].iFieldId == (int)VTFIELDID.CRACTION) {
                                        newCol.OptType = global::Focus.Common.DataStructs.OptionControlType.MultiSelect;
                                    }
                                    break;
                                default:
                                    
                                    
                                    // The same BindAccMastersforRepair bit lifts the restriction
                                    // for every other master type too.
                                    if ((m_objVoucherSettings.Misc.MiscFlag & (ulong)MiscOptions.BindAccMastersforRepair) > 0) {
                                        newCol.UseRestriction = false;
                                    }
                                    
                                    // Only the first VoucherMasters entry is searched. Its
                                    // dependent masters whose Tag equals this column's master
                                    // type, with a positive ID and a name not ending in "__", are
                                    // appended to MandatoryFields.
                                    if ((m_objVoucherSettings.Documents.VoucherMasters != null) && (m_objVoucherSettings.Documents.VoucherMasters.Length > 0)) {
                                        for (int j = 0; j < m_objVoucherSettings.Documents.VoucherMasters[0].ArrDependentMaster.Length; j++) {
                                            if (((int)m_objVoucherSettings.Documents.VoucherMasters[0].ArrDependentMaster[j].Tag == arrBodyFields[i].iMasterTypeId) && (m_objVoucherSettings.Documents.VoucherMasters[0].ArrDependentMaster[j].ID > 0)) {
                                                string tempTagName = m_objVoucherSettings.Documents.VoucherMasters[0].ArrDependentMaster[j].Name;
                                                if ((string.IsNullOrEmpty(tempTagName) == false) && (tempTagName.EndsWith("__") == false)) {
                                                    newCol.MandatoryFields = newCol.MandatoryFields + "," + tempTagName;
                                                }
                                            }
                                        }
                                        // Each append adds a leading comma, so a list that started
                                        // empty or null comes out with one at the front, which is
                                        // stripped here. For example, ",X,Y" becomes "X,Y".
                                        if (string.IsNullOrEmpty(newCol.MandatoryFields) == false && newCol.MandatoryFields.StartsWith(",")) {
                                            newCol.MandatoryFields = newCol.MandatoryFields.Substring(1);
                                        }
                                    }
                                    // The InvTag master always fetches bDontMaintainBin as well,
                                    // appended after any dependent masters.
                                    if (arrBodyFields[i].iMasterTypeId == GlobalPref.Pref.InvTag) {
                                        if (newCol.MandatoryFields == string.Empty) {
                                            newCol.MandatoryFields = "bDontMaintainBin";
                                        }
                                        else {
                                            newCol.MandatoryFields += ",bDontMaintainBin";
                                        }
                                    }
                                    else if (arrBodyFields[i].iMasterTypeId == GlobalPref.Pref.FATag) {
                                        // The FA tag master fetches iCurrencyId, added only if it
                                        // is not already in the list.
                                        if (string.IsNullOrEmpty(newCol.MandatoryFields)) {
                                            newCol.MandatoryFields = "iCurrencyId";
                                        }
                                        else if (newCol.MandatoryFields.Contains("iCurrencyId") == false) {
                                            newCol.MandatoryFields += ",iCurrencyId";
                                        }

                                        // When GlobalPref.Country equals "OMN" and VAT posting is
                                        // on, iVATDate_Val is appended after iCurrencyId.
                                        if (GlobalPref.Country == "OMN" && m_objVoucherSettings.Misc.PostVAT) {
                                            newCol.MandatoryFields += ",iVATDate_Val";
                                        }
                                    }
                                    break;
                            }
                            // If Currency Column do the special things
                            switch ((Focus.Common.DataStructs.VTFIELDID)(arrBodyFields[i].iFieldId)) {
                                // Currency columns replace the lookup entirely. Data comes from
                                // vCore_CurrencyExchange, keyed by iCurrencyId and shown by
                                // sCurrencyCode, and MandatoryFields is overwritten with the
                                // exchange rate and rounding columns, discarding whatever the
                                // master switch built.
                                case VTFIELDID.CURRENCY:

                                    newCol.OptType = global::Focus.Common.DataStructs.OptionControlType.INV_TEXT_COMBOWITHDIALOG2;
                                    newCol.TableView = "vCore_CurrencyExchange";
                                    newCol.PrimaryColumn = "iCurrencyId";
                                    newCol.DisplayColumn = "sCurrencyCode";
                                    newCol.MandatoryFields = "fExchangeRate,iNoOfDecimals,fGeneralRoundOff,iRoundingType";

                                    // The filter is a join rather than a condition. For base
                                    // currency m_iBaseCurrency, the inner query finds each
                                    // currency's latest iEffectiveDate on or before dtDate, and
                                    // the join keeps only the rate row with that date. For
                                    // example, with rates effective on the 1st and the 15th and a
                                    // document dated the 10th, only the 1st's row remains. The
                                    // date is passed as the Value of an FDateTime built with
                                    // GlobalPref.CalType.
                                    newCol.Filter = string.Format(@"vCore_CurrencyExchange a
                                                                    join
                                                                    (
                                                                        select iBaseCurrencyId, iCurrencyId iCurrId, MAX(iEffectiveDate) iDate from vCore_CurrencyExchange
                                                                        where iBaseCurrencyId = {0} and iEffectiveDate <= {1}
                                                                        group by iBaseCurrencyId, iCurrencyId
                                                                    )curr
                                                                    on a.iBaseCurrencyId = curr.iBaseCurrencyId and a.iCurrencyId = curr.iCurrId and a.iEffectiveDate = curr.iDate", m_iBaseCurrency, new Focus.Common.DataStructs.FDateTime(new Focus.Common.DataStructs.Date(dtDate.Date, GlobalPref.CalType), GlobalPref.CalType).Value
                                                                            );

                                    break;
                                // CRACTION and PBDATE become multi-select here whatever their
                                // master type.
                                case VTFIELDID.CRACTION:
                                case VTFIELDID.PBDATE:
                                    newCol.OptType = global::Focus.Common.DataStructs.OptionControlType.MultiSelect;
                                    break;
                                // Skid lookups read the per-year skid table named from GetYearId
                                // for the current company and offer only rows with bUsed=0.
                                case VTFIELDID.SKID:
                                    // Columns.Count is read before this column is added at the end
                                    // of the loop, so it equals the index the column will take.
                                    // Every m_i...Col assignment in the loop relies on this.
                                    m_iSkidCol = Convert.ToInt16(this.grdBody.Columns.Count);
                                    newCol.OptType = global::Focus.Common.DataStructs.OptionControlType.INV_TEXT_COMBOWITHDIALOG2;
                                    newCol.TableView = "tCore_Skid_" + global::Focus.Common.DataStructs.FConvert.GetYearId(GlobalPref.iCompId);
                                    newCol.PrimaryColumn = "iId";
                                    newCol.DisplayColumn = "sSkidNo";
                                    newCol.Filter = "bUsed=0";
                                    break;
                                default:
                                    break;
                            }

                            // Records the grid index of the product, code, book, unit, currency,
                            // bin, from-bin and warehouse columns. The product column is also
                            // marked as a barcode column when the Product_Barcode inventory bit is
                            // on.
                            if (arrBodyFields[i].iFieldId == ((int)global::Focus.Common.DataStructs.VTFIELDID.PRODUCT)) {
                                m_iItemCol = Convert.ToInt16(this.grdBody.Columns.Count);
                                if ((m_objVoucherSettings.Inventory.InventoryFlag & (ulong)global::Focus.Common.DataStructs.InventoryOptions.Product_Barcode) > 0) {
                                    newCol.IsBarcode = true;
                                }
                            }
                            else if (arrBodyFields[i].iFieldId == ((int)global::Focus.Common.DataStructs.VTFIELDID.PRODUCTCODE)) {
                                m_iCodeCol = Convert.ToInt16(this.grdBody.Columns.Count);
                            }
                            else if (arrBodyFields[i].iFieldId == ((int)global::Focus.Common.DataStructs.VTFIELDID.BOOK)) {
                                m_iBookCol = Convert.ToInt16(this.grdBody.Columns.Count);
                            }
                            else if (arrBodyFields[i].iFieldId == ((int)global::Focus.Common.DataStructs.VTFIELDID.UNITS)) {
                                m_iUnitCol = Convert.ToInt16(this.grdBody.Columns.Count);
                            }
                            else if (arrBodyFields[i].iFieldId == ((int)global::Focus.Common.DataStructs.VTFIELDID.CURRENCY)) {
                                m_iCurrencyCol = Convert.ToInt16(this.grdBody.Columns.Count);
                            }
                            else if (arrBodyFields[i].iFieldId == ((int)global::Focus.Common.DataStructs.VTFIELDID.BINNUM)) {
                                m_iBinsCol = Convert.ToInt16(this.grdBody.Columns.Count);
                            }
                            else if (arrBodyFields[i].iFieldId == ((int)global::Focus.Common.DataStructs.VTFIELDID.FROMBINNUM)) {
                                m_iBins2Col = Convert.ToInt16(this.grdBody.Columns.Count);
                            }
                            else if (arrBodyFields[i].iFieldId == ((int)global::Focus.Common.DataStructs.VTFIELDID.WAREHOUSE)) {
                                // A warehouse column sets m_bHeaderIssues and also joins
                                // m_lstTagsColIndex.
                                m_bHeaderIssues = true;
                                m_iIssueWHCol = Convert.ToInt16(this.grdBody.Columns.Count);
                                m_lstTagsColIndex.Add(this.grdBody.Columns.Count);
                            }
                            else if (newCol.MasterTypeId > 0) {
                                // Other master-linked columns join m_lstTagsColIndex only when the
                                // field carries the cascading or dependency bit. The view pass
                                // searches this list for dependency targets.
                                if ((arrBodyFields[i].iFieldId & (int)global::Focus.Common.DataStructs.FIGenericDependencies.Cascading_Dependency) > 0 || (arrBodyFields[i].iFieldId & (int)global::Focus.Common.DataStructs.FIGenericDependencies.Dependency) > 0 || arrBodyFields[i].iFieldId == (int)global::Focus.Common.DataStructs.VTFIELDID.WAREHOUSE) {
                                    m_lstTagsColIndex.Add(this.grdBody.Columns.Count);
                                }
                            }
                            
                            
                            // TaxCode is recognised by field name rather than id, independently of
                            // the chain above.
                            if (arrBodyFields[i].sFieldName == "TaxCode") {
                                m_iTaxCodeCol = Convert.ToInt16(this.grdBody.Columns.Count);
                            }
                        }
                        break;
                    case global::Focus.Common.DataStructs.MasterDataType.BoolType:
                        newCol.ColumnType = FControls.GridColumnType.CheckBox;
                        newCol.DataType = FControls.ColumnDataType.Boolean;
                        break;
                    case global::Focus.Common.DataStructs.MasterDataType.DateType:
                        // Date columns are recognised partly by name (ilrdate or lrdate, in any
                        // case) and partly by field id. All of them share the DateTime editor set
                        // below.
                        if (arrBodyFields[i].sFieldName.ToLower() == "ilrdate" || arrBodyFields[i].sFieldName.ToLower() == "lrdate") {
                            m_iLRDateCol = Convert.ToInt16(this.grdBody.Columns.Count);
                        }
                        else if (arrBodyFields[i].iFieldId == ((int)(VTFIELDID.DUEDATE))) {
                            m_iDueDateCol = Convert.ToInt16(this.grdBody.Columns.Count);
                        }
                        else if (arrBodyFields[i].iFieldId == ((int)(VTFIELDID.MFGDATE))) {
                            m_iMfgDateCol = Convert.ToInt16(this.grdBody.Columns.Count);
                        }
                        else if (arrBodyFields[i].iFieldId == ((int)(VTFIELDID.EXPDATE))) {
                            m_iExpDateCol = Convert.ToInt16(this.grdBody.Columns.Count);
                            // With IgnoreDayInExp on, expiry dates use the MM/yyyy format, so only
                            // month and year are shown.
                            if (GlobalPref.Pref.BatchOptions.IgnoreDayInExp) {
                                newCol.DateFormat = "MM/yyyy";
                            }
                        }
                        newCol.ColumnType = FControls.GridColumnType.DateTime;
                        newCol.DataType = FControls.ColumnDataType.DateTime;
                        break;
                    case global::Focus.Common.DataStructs.MasterDataType.DecType:
                        newCol.ColumnType = FControls.GridColumnType.Decimal;
                        newCol.DataType = FControls.ColumnDataType.Decimal;
                        // Decimal columns default to the default currency's decimal count.
                        // Quantity fields, exchange rates, the unrounded rate and dependency
                        // fields override it below.
                        newCol.Precision = GlobalPref.DefaultCurrency.NoofDecimals;
                        // Right alignment is skipped in right-to-left layouts, leaving the grid's
                        // own alignment there.
                        if (this.FlowDirection != System.Windows.FlowDirection.RightToLeft) {
                            newCol.ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.right;
                        }
                        switch ((VTFIELDID)(arrBodyFields[i].iFieldId)) {
                            case VTFIELDID.GROSS:
                                m_iGrossCol = Convert.ToInt16(this.grdBody.Columns.Count);
                                // ShowTotal is set for the gross, quantity, debit, credit and
                                // amount columns only.
                                newCol.ShowTotal = true;
                                break;
                            case VTFIELDID.QTY:
                                m_iQtyCol = Convert.ToInt16(this.grdBody.Columns.Count);
                                newCol.Precision = GlobalPref.Pref.DecimalsInQty;
                                newCol.ShowTotal = true;
                                break;
                            case VTFIELDID.ALTQTY:
                                m_iAltQtyCol = Convert.ToInt16(this.grdBody.Columns.Count);
                                newCol.Precision = GlobalPref.Pref.DecimalsInQty;
                                break;
                            case VTFIELDID.RATE:
                                m_iRateCol = Convert.ToInt16(this.grdBody.Columns.Count);
                                if (m_objVoucherSettings.Inventory.DoNotRoundOffRate)
                                    newCol.Precision = GlobalPref.DefaultCurrency.NoofDecimals + 4;
                                break;
                            case VTFIELDID.DEBIT:
                                m_iDebitCol = Convert.ToInt16(this.grdBody.Columns.Count);
                                newCol.ShowTotal = true;
                                break;
                            case VTFIELDID.CREDIT:
                                m_iCreditCol = Convert.ToInt16(this.grdBody.Columns.Count);
                                newCol.ShowTotal = true;
                                break;
                            case VTFIELDID.AMOUNT:
                                m_iAmountCol = Convert.ToInt16(this.grdBody.Columns.Count);
                                newCol.ShowTotal = true;
                                break;
                            case VTFIELDID.EXCHRATE:
                                m_iExchangeRateCol = Convert.ToInt16(this.grdBody.Columns.Count);
                                // Exchange rate columns always use 10 decimals, whatever the
                                // currency.
                                newCol.Precision = 10;
                                break;
                            case VTFIELDID.LOCALEXCHRATE:
                                m_iLocalExchangeRateCol = Convert.ToInt16(this.grdBody.Columns.Count);
                                newCol.Precision = 10;
                                break;
                            case VTFIELDID.MAXRELEASE:
                                newCol.Precision = GlobalPref.Pref.DecimalsInQty;
                                m_iMaxReleaseCol = Convert.ToInt16(this.grdBody.Columns.Count);
                                break;
                            case VTFIELDID.BATCHRATE:
                                m_iBatchRateCol = Convert.ToInt16(this.grdBody.Columns.Count);
                                break;
                            case VTFIELDID.BATCHRATE1:
                                m_iBatchRate1Col = Convert.ToInt16(this.grdBody.Columns.Count);
                                break;
                            case VTFIELDID.BATCHRATE2:
                                m_iBatchRate2Col = Convert.ToInt16(this.grdBody.Columns.Count);
                                break;
                        }
                        // A range is applied only when either limit is nonzero, so 0 and 0 means
                        // no range is set. When applied, both bounds are copied together.
                        if (arrBodyFields[i].dMinimumValue != 0 || arrBodyFields[i].dMaximumValue != 0) {
                            newCol.Minimum = arrBodyFields[i].dMinimumValue;
                            newCol.Maximun = arrBodyFields[i].dMaximumValue;
                        }

                        // Cascading decimal fields take their own decimal count and are listed in
                        // m_lstScreenColIndex under the index they are about to get.
                        if ((arrBodyFields[i].iFieldId & (int)FIGenericDependencies.Cascading_Dependency) > 0) {
                            if (!string.IsNullOrEmpty(arrBodyFields[i].sFormula)) {
                                // A formula with exactly three variables links this column to a
                                // footer field when its lowercased text contains "sfo", digits,
                                // then "/tgr" or "/tsb". The digits after "sfo" in the first
                                // variable containing "sfo" become invTagCol; for example, a
                                // variable sfo12 gives 12.
                                string[] arrVars = new Common.DataStructs.FFormula(GlobalPref.CalType).GetVariables(arrBodyFields[i].sFormula, false);
                                if (arrVars.Length == 3) {
                                    string mWestrdn = arrBodyFields[i].sFormula.ToLower();
                                    System.Text.RegularExpressions.Regex pattern1 = new System.Text.RegularExpressions.Regex(@"sfo\d+/tgr");
                                    bool m = pattern1.IsMatch(mWestrdn);
                                    if (!m) {
                                        System.Text.RegularExpressions.Regex pattern2 = new System.Text.RegularExpressions.Regex(@"sfo\d+/tsb");
                                        m = pattern2.IsMatch(mWestrdn);
                                    }
                                    if (m) {
                                        // Substring(3) drops the three letters "sfo", and
                                        // Convert.ToInt32 throws if the remainder is not a plain
                                        // integer.
                                        invTagCol = Convert.ToInt32((arrVars.Where<string>(p => p.Contains("sfo"))).ToArray()[0].Substring(3));
                                    }
                                }
                            }
                            newCol.Precision = arrBodyFields[i].iNoDecimal;
                            m_lstScreenColIndex.Add(this.grdBody.Columns.Count);
                        }
                        
                        
                        // Dependency decimal fields also take their own decimal count. fDiscount
                        // (exact case) and setrate (any case) record their indexes.
                        if ((arrBodyFields[i].iFieldId & (int)FIGenericDependencies.Dependency) > 0) {
                            if (arrBodyFields[i].sFieldName == "fDiscount") {
                                m_iRctDiscountCol = Convert.ToInt16(this.grdBody.Columns.Count);
                            }
                            else if (arrBodyFields[i].sFieldName.ToLower() == "setrate") {
                                m_iSetRateCol = Convert.ToInt16(this.grdBody.Columns.Count);
                            }
                            newCol.Precision = arrBodyFields[i].iNoDecimal;
                        }
                        break;
                    case global::Focus.Common.DataStructs.MasterDataType.IntType:
                        newCol.ColumnType = FControls.GridColumnType.Decimal;
                        newCol.DataType = FControls.ColumnDataType.Integer;
                        if (this.FlowDirection != System.Windows.FlowDirection.RightToLeft) {
                            newCol.ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.right;
                        }
                        if (arrBodyFields[i].dMinimumValue != 0 || arrBodyFields[i].dMaximumValue != 0) {
                            newCol.Minimum = arrBodyFields[i].dMinimumValue;
                            newCol.Maximun = arrBodyFields[i].dMaximumValue;
                        }
                        // A set quantity column is recognised under three names, compared in lower
                        // case.
                        if (arrBodyFields[i].sFieldName.ToLower() == "setqty" || arrBodyFields[i].sFieldName.ToLower() == "isetqty" || arrBodyFields[i].sFieldName.ToLower() == "fsetqty") {
                            m_iSetQtyCol = Convert.ToInt16(this.grdBody.Columns.Count);
                        }
                        break;
                    case global::Focus.Common.DataStructs.MasterDataType.DoubleType:
                        newCol.ColumnType = FControls.GridColumnType.Decimal;
                        newCol.DataType = FControls.ColumnDataType.Double;
                        if (this.FlowDirection != System.Windows.FlowDirection.RightToLeft) {
                            newCol.ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.right;
                        }
                        if (arrBodyFields[i].dMinimumValue != 0 || arrBodyFields[i].dMaximumValue != 0) {
                            newCol.Minimum = arrBodyFields[i].dMinimumValue;
                            newCol.Maximun = arrBodyFields[i].dMaximumValue;
                        }
                        
                        break;
                    case global::Focus.Common.DataStructs.MasterDataType.ByteType:
                        newCol.ColumnType = FControls.GridColumnType.ComboBox;
                        newCol.DataType = FControls.ColumnDataType.Integer;
                        // QTYTYPE uses a fixed three-item list with IDs 0, 1 and 2 for issues,
                        // receipts and transform, with the texts taken from resources.
                        if (arrBodyFields[i].iFieldId == ((int)global::Focus.Common.DataStructs.VTFIELDID.QTYTYPE)) {
                            m_iRctIssueCol = Convert.ToInt16(this.grdBody.Columns.Count);
                            this.m_ComboDataSource = new Focus.Common.DataStructs.IdNamePair[]{
                                    new Focus.Common.DataStructs.IdNamePair(0, GlobalPref.GetResourceValueResx("Issues")),
                                    new Focus.Common.DataStructs.IdNamePair(1, GlobalPref.GetResourceValueResx("Receipts")),
                                    new Focus.Common.DataStructs.IdNamePair(2, GlobalPref.GetResourceValueResx("Transform"))
                                };
                        }
                        else {
                            if (arrBodyFields[i].iFieldId == ((int)global::Focus.Common.DataStructs.VTFIELDID.DEFSTATUSKEY)) {
                                m_iDefStatCol = Convert.ToInt16(this.grdBody.Columns.Count);
                            }

                            // Other byte fields read their list from sDefaultValue as alternating
                            // id,name items and expect an even count with integer ids. For
                            // example, "0,Open,1,Closed" gives the pairs (0, Open) and (1,
                            // Closed).
                            string[] arrL = arrBodyFields[i].sDefaultValue.Split(',');
                            this.m_ComboDataSource = new Focus.Common.DataStructs.IdNamePair[arrL.Length / 2];
                            for (int L = 0, iPair = 0; L < arrL.Length; L += 2, iPair++) {
                                this.m_ComboDataSource[iPair] = new Focus.Common.DataStructs.IdNamePair(Convert.ToInt32(arrL[L]), arrL[L + 1]);
                            }
                        }
                        // m_ComboDataSource is one member reused by every byte column. Each column
                        // receives the array built for it, and the member ends up holding the last
                        // one built.
                        newCol.ComboDataSource = this.m_ComboDataSource;

                        newCol.DisplayMember = "Name";
                        newCol.ValueMember = "ID";
                        break;
                    case global::Focus.Common.DataStructs.MasterDataType.StringType:
                        newCol.ColumnType = FControls.GridColumnType.ComboBox;
                        newCol.DataType = FControls.ColumnDataType.String;
                        // String combos take sDefaultValue split on commas as plain items without
                        // ids. m_ComboList likewise ends up holding the last such list.
                        m_ComboList = arrBodyFields[i].sDefaultValue.Split(',');
                        newCol.ComboDataSource = this.m_ComboList;
                        break;
                    case global::Focus.Common.DataStructs.MasterDataType.ImageType:
                        newCol.ColumnType = FControls.GridColumnType.Image;
                        break;
                    case global::Focus.Common.DataStructs.MasterDataType.AutoComplete:
                        newCol.ColumnType = FControls.GridColumnType.AutoComplete;
                        newCol.DataType = FControls.ColumnDataType.Integer;
                        newCol.OptType = global::Focus.Common.DataStructs.OptionControlType.INV_TEXT_COMBOWITHDIALOG2;
                        // Auto-complete columns take their table, key, display column and
                        // MandatoryFields directly from the field's external settings.
                        newCol.TableView = arrBodyFields[i].sExternalTableName;
                        newCol.PrimaryColumn = arrBodyFields[i].sExternalValueMember;
                        newCol.DisplayColumn = arrBodyFields[i].sExternalDisplayMember;
                        newCol.MandatoryFields = arrBodyFields[i].sMandatoryFields;
                        if (arrBodyFields[i].sFieldName.ToLower() == "toskid") {
                            m_iToSkidCol = Convert.ToInt16(this.grdBody.Columns.Count);
                        }
                        else if (arrBodyFields[i].sFieldName.ToLower() == "fromskid") {
                            m_iFromSkidCol = Convert.ToInt16(this.grdBody.Columns.Count);
                        }
                        break;
                    default:
                        // In the default branch, the dependency bit makes the column read-only,
                        // overriding the field's own bReadOnly.
                        if ((arrBodyFields[i].iFieldId & (int)global::Focus.Common.DataStructs.FIGenericDependencies.Dependency) > 0) {
                            newCol.ReadOnly = true;
                        }

                        if (arrBodyFields[i].sFieldName.ToLower() == "description" || arrBodyFields[i].sFieldName.ToLower() == "sdescription" || arrBodyFields[i].sFieldName.ToLower() == "sdescriptionyh") {
                            // A description column makes sure the product column fetches
                            // sDescription, provided m_iItemCol already points at a column above
                            // 0; column 0 is the hidden iBodyId. The existing list is split and
                            // compared item by item, so "sDescription" is appended only when no
                            // item equals it exactly.
                            m_iDescriptionCol = Convert.ToInt16(this.grdBody.Columns.Count);
                            if (m_iItemCol > 0) {
                                if (this.grdBody.Columns[m_iItemCol].MandatoryFields != null) {
                                    string[] arrm = this.grdBody.Columns[m_iItemCol].MandatoryFields.Split(',');
                                    int j = 0;
                                    for (; j < arrm.Length; j++) {
                                        if (arrm[j] == "sDescription") {
                                            break;
                                        }
                                    }
                                    if (j == arrm.Length) {
                                        this.grdBody.Columns[m_iItemCol].MandatoryFields += ",sDescription";
                                    }
                                }
                                else {
                                    this.grdBody.Columns[m_iItemCol].MandatoryFields = "sDescription";
                                }
                            }
                        }

                        else if (arrBodyFields[i].sFieldName == "ProductAlias") {
                            m_iAliasCol = Convert.ToInt16(this.grdBody.Columns.Count);
                        }
                        else if (arrBodyFields[i].sFieldName.ToLower() == "setalias") {
                            m_iSetAliasCol = Convert.ToInt16(this.grdBody.Columns.Count);
                        }
                        else if (arrBodyFields[i].sFieldName.ToLower() == "setname") {
                            m_iSetNameCol = Convert.ToInt16(this.grdBody.Columns.Count);
                        }
                        else if (arrBodyFields[i].sFieldName.ToLower() == "setcode") {
                            m_iSetCodeCol = Convert.ToInt16(this.grdBody.Columns.Count);
                        }

                        if (arrBodyFields[i].iFieldId == ((int)global::Focus.Common.DataStructs.VTFIELDID.BATCHNO)) {
                            if (!m_bInwardsDoc) {
                                newCol.ColumnType = FControls.GridColumnType.TextEdit_DialogButton;
                            }
                            m_iBatchCol = Convert.ToInt16(this.grdBody.Columns.Count);
                        }
                        
                        // Batch, RMA, bin, bill-wise, QC, attribute, reserve, release and
                        // pending-link fields get a text box with a dialog button. Batch numbers
                        // get it only outside inward documents, and for them the field's column
                        // type is otherwise left unchanged.
                        if (arrBodyFields[i].iFieldId == ((int)global::Focus.Common.DataStructs.VTFIELDID.BATCHNO)) {
                            if (!m_bInwardsDoc) {
                                newCol.ColumnType = FControls.GridColumnType.TextEdit_DialogButton;
                            }
                            m_iBatchCol = Convert.ToInt16(grdBody.Columns.Count);
                        }
                        else if (arrBodyFields[i].iFieldId == ((int)global::Focus.Common.DataStructs.VTFIELDID.RMANUMBER)) {
                            newCol.ColumnType = FControls.GridColumnType.TextEdit_DialogButton;
                            m_iRMACol = Convert.ToInt16(this.grdBody.Columns.Count);
                        }
                        else if (arrBodyFields[i].iFieldId == ((int)global::Focus.Common.DataStructs.VTFIELDID.BINNUM) || (arrBodyFields[i].iFieldId == ((int)global::Focus.Common.DataStructs.VTFIELDID.FROMBINNUM))) {
                            newCol.ColumnType = FControls.GridColumnType.TextEdit_DialogButton;
                            newCol.Hidden = arrBodyFields[i].bHidden;
                            if (arrBodyFields[i].iFieldId == ((int)global::Focus.Common.DataStructs.VTFIELDID.BINNUM)) {
                                m_iBinsCol = Convert.ToInt16(this.grdBody.Columns.Count);
                            }
                            else {
                                m_iBins2Col = Convert.ToInt16(this.grdBody.Columns.Count);
                            }
                        }
                        else if (arrBodyFields[i].iFieldId == ((int)global::Focus.Common.DataStructs.VTFIELDID.BILLWISE)) {
                            newCol.ColumnType = FControls.GridColumnType.TextEdit_DialogButton;
                            m_iBillwiseCol = Convert.ToInt16(this.grdBody.Columns.Count);
                        }
                        else if (arrBodyFields[i].iFieldId == ((int)global::Focus.Common.DataStructs.VTFIELDID.QC)) {
                            newCol.ColumnType = FControls.GridColumnType.TextEdit_DialogButton;
                            m_iQCCol = Convert.ToInt16(this.grdBody.Columns.Count);
                        }
                        else if (arrBodyFields[i].iFieldId == ((int)global::Focus.Common.DataStructs.VTFIELDID.ATTR)) {
                            newCol.ColumnType = FControls.GridColumnType.TextEdit_DialogButton;
                        }
                        else if (arrBodyFields[i].iFieldId == ((int)global::Focus.Common.DataStructs.VTFIELDID.RESERVE)) {
                            m_iReserveCol = Convert.ToInt16(this.grdBody.Columns.Count);
                            newCol.ColumnType = FControls.GridColumnType.TextEdit_DialogButton;
                        }
                        else if (arrBodyFields[i].iFieldId == ((int)global::Focus.Common.DataStructs.VTFIELDID.RELEASE)) {
                            m_iRelAllocCol = Convert.ToInt16(this.grdBody.Columns.Count);
                            newCol.ColumnType = FControls.GridColumnType.TextEdit_DialogButton;
                        }
                        else if (arrBodyFields[i].iFieldId == ((int)global::Focus.Common.DataStructs.VTFIELDID.SPLNRDERDETAILS)) {
                            newCol.ColumnType = FControls.GridColumnType.TextEdit_DialogButton;
                            // Pending-link fields also add an entry to LinkFields. Its ID is the
                            // low 16 bits of iMasterLink, negated; its name is the "Pending"
                            // resource text plus the caption from its third character on; its
                            // extra text is the top byte. For example, iMasterLink 0x05000123
                            // gives ID -291 and text "5".
                            LinkFields.Add(new Focus.Common.DataStructs.IdNamePair((int)((arrBodyFields[i].iMasterLink & 0xffff) * -1), GlobalPref.GetResourceValueResx("Pending") + " " + arrBodyFields[i].sCaption.Substring(2), ((byte)((arrBodyFields[i].iMasterLink & 0xff000000) >> 24)).ToString()));
                        }
                        else if (arrBodyFields[i].iFieldId == ((int)global::Focus.Common.DataStructs.VTFIELDID.RFIDCODE)) {
                            // RFID fields only record their index and set no column type here.
                            m_iRFIDCol = Convert.ToInt16(this.grdBody.Columns.Count);
                        }
                        else {
                            // Fields that match none of the special ids get a plain text editor.
                            newCol.ColumnType = FControls.GridColumnType.TextEdit;
                        }
                        
                        // Dependency text fields are limited to the field's iMaxSize characters.
                        if ((arrBodyFields[i].iFieldId & (int)global::Focus.Common.DataStructs.FIGenericDependencies.Dependency) > 0) {
                            newCol.TextLength = arrBodyFields[i].iMaxSize;
                        }

                        // AutoComplete is on only for fields whose behaviour is ReferenceValue.
                        newCol.AutoComplete = arrBodyFields[i].iBehaviour == (int)Common.DataStructs.VTBehavior.ReferenceValue;
                        
                        newCol.DataType = FControls.ColumnDataType.String;
                        break;
                }
                // Width and casing come from the field definition after the type switch, so they
                // apply to every data type.
                newCol.Width = arrBodyFields[i].iColumnWidth;
                newCol.CharacterCasing = arrBodyFields[i].iCharacterCasing;
                // The Tag is built from the field after the changes above, such as the forced
                // CharType. LinkedToFooter holds invTagCol, which stays -1 unless the formula
                // check matched.
                newCol.Tag = new Focus.Transactions.DataStructs.FieldProperties(arrBodyFields[i]);
                ((Focus.Transactions.DataStructs.FieldProperties)newCol.Tag).LinkedToFooter = invTagCol;

                // ArrayIndex counts added columns from 0 and advances only when a column is
                // actually added.
                newCol.ArrayIndex = index++;
                // Price book master vouchers make every field column read-only, overriding all
                // earlier ReadOnly settings. The hidden iBodyId column is not affected.
                if (mVoucherType == VTTYPE.PriceBookMaster) {
                    newCol.ReadOnly = true;
                }
                this.grdBody.AddColumnToGrid(newCol);
                if ((arrBodyFields[i].iFieldId & (int)FIGenericDependencies.Cascading_Dependency) > 0) {
                    // After the add, the new column's index is Count - 1; cascading fields record
                    // it in m_lstLayoutColIndex.
                    m_lstLayoutColIndex.Add(this.grdBody.Columns.Count - 1);
                }
                #endregion
            }
            #region View
            // In view mode, each dependency field with a formula is attached to the column it
            // depends on. Product dependencies go to the item column, account dependencies go to
            // every column of the account master type, and the others go to the first tag column
            // with the same master type. The formula is appended once to each target's
            // MandatoryFields and recorded in m_lstInfoColumns.
            if (m_bView) {
                for (int cmb = 0; cmb < arrBodyFields.Length; cmb++) {
                    if ((arrBodyFields[cmb].iFieldId & (int)FIGenericDependencies.Dependency) > 0) {
                        int depTag = arrBodyFields[cmb].iMasterTypeId;
                        // An empty target array means nothing is attached, for example when no tag
                        // column has the dependency's master type.
                        int[] iGridCol = new int[0];
                        
                        if (depTag == (int)TranAttributeDependancy.Product) {
                            iGridCol = new int[] { m_iItemCol };
                        }
                        
                        else if (depTag != (int)TranAttributeDependancy.Account) {
                            for (int j = 0; j < m_lstTagsColIndex.Count; j++) {
                                if (((Transactions.DataStructs.FieldProperties)grdBody.Columns[m_lstTagsColIndex[j]].Tag).MasterTypeId == depTag) {
                                    iGridCol = new int[] { m_lstTagsColIndex[j] };
                                    break;
                                }
                            }
                        }
                        else {
                            List<int> lstcols = new List<int>();
                            for (int j = 0; j < grdBody.Columns.Count; j++) {
                                // This scan covers every grid column, including iBodyId, whose
                                // empty FieldProperties Tag makes the cast valid.
                                if (((Transactions.DataStructs.FieldProperties)grdBody.Columns[j].Tag).MasterTypeId == depTag) {
                                    lstcols.Add(j);
                                }
                            }
                            iGridCol = lstcols.ToArray();
                        }
                        

                        if (!string.IsNullOrEmpty(arrBodyFields[cmb].sFormula)) {
                            for (int n = 0; n < iGridCol.Length; n++) {
                                // A target with no MandatoryFields yet takes the formula as its
                                // whole list.
                                if (string.IsNullOrEmpty(grdBody.Columns[iGridCol[n]].MandatoryFields)) {
                                    grdBody.Columns[iGridCol[n]].MandatoryFields = arrBodyFields[cmb].sFormula;
                                }
                                else {
                                    string[] mands = grdBody.Columns[iGridCol[n]].MandatoryFields.Split(',');
                                    int cb = 0;
                                    for (; cb < mands.Length; cb++) {
                                        // The formula is compared with each existing item exactly
                                        // and is appended only when no item equals it.
                                        if (mands[cb] == arrBodyFields[cmb].sFormula) {
                                            break;
                                        }
                                    }
                                    if (cb == mands.Length) {
                                        grdBody.Columns[iGridCol[n]].MandatoryFields += "," + arrBodyFields[cmb].sFormula;
                                    }
                                }
                                // m_lstInfoColumns keeps one entry per grid column, because a new
                                // entry is created only when none has that ColId. Each formula is
                                // stored with ID cmb + 1, the field's 1-based position in
                                // arrBodyFields; for example, the fourth body field gives ID 4.
                                InfoColumns[] arrInfoFields = (from p in m_lstInfoColumns where p.ColId == iGridCol[n] select p).ToArray();
                                if (arrInfoFields.Length > 0) {
                                    arrInfoFields[0].InfoFields.Add(new Common.DataStructs.IdNamePair(cmb + 1, arrBodyFields[cmb].sFormula));
                                    for (int j = 0; j < m_lstInfoColumns.Count; j++) {
                                        if (m_lstInfoColumns[j].ColId == iGridCol[n]) {
                                            // The updated entry replaces the list item with the
                                            // same ColId.
                                            m_lstInfoColumns[j] = arrInfoFields[0];
                                            break;
                                        }
                                    }
                                }
                                else {
                                    InfoColumns a = new InfoColumns();
                                    a.ColId = iGridCol[n];
                                    a.InfoFields.Add(new Common.DataStructs.IdNamePair(cmb + 1, arrBodyFields[cmb].sFormula));
                                    m_lstInfoColumns.Add(a);
                                }
                            }
                        }
                    }
                }
            }
            #endregion
            // Row height, row headers, cell selection and serial numbers are set once all columns
            // exist and before binding.
            this.grdBody.RowHeight = 20;
            this.grdBody.RowHeaderVisible = true;
            
            
            // Handlers are attached with +=, so each call to this method adds one more
            // subscription to each of these events.
            this.grdBody.CellEnter += new FControls.FGrid.CellEnterEventHandler(this.grdBody_CellEnter);
            this.grdBody.ForcedCellEnter += new FControls.FGrid.ForcedCellEnterEventHandler(this.grdBody_ForcedCellEnter);
            this.grdBody.CellLeave += new FControls.FGrid.CellLeaveEventHandler(this.grdBody_CellLeave);
            this.grdBody.RowDeleting += new FControls.FGrid.RowDeleteEventHandler(this.grdBody_RowDeleting);
            this.grdBody.RowFilling += new FControls.FGrid.RowFillingEventHandler(this.GrdBody_RowFilling);
            this.grdBody.RowDeleted += new FControls.FGrid.RowDeleteEventHandler(this.grdBody_RowDeleted);
            this.grdBody.RowInserted += new FControls.FGrid.RowInsertEventHandler(this.grdBody_RowInserted);
            this.grdBody.EditingMaster += new FControls.FGrid.MasterEditEventHandler(this.grdBody_EditingMaster);
            this.grdBody.CalculateTotal += new FControls.FGrid.CalcTotalEventHandler(this.grdBody_CalculateTotal);
            this.grdBody.MasterReportOpening += new FControls.FGrid.MasterOpenReportEventHandler(this.grdBody_MasterReportOpening);
            ((System.Windows.UIElement)this.grdBody).GotFocus += new System.Windows.RoutedEventHandler(this.GrdBody_GotFocus);
            this.grdBody.PopupDeleting += new FControls.FGrid.PopupDeleteEventHandler(this.GrdBody_PopupDeleting);
            this.grdBody.CellSelection = true;
            this.grdBody.DoubleClick += new FControls.FGrid.DoubleClickEventHandler(this.grdBody_DoubleClick);
            this.grdBody.ShowSerialNumber = true;
            // DataBind runs after all columns and handlers are in place.
            this.grdBody.DataBind();
            // After binding, each SPLNRDERDETAILS column is added to m_lstLinkColumns together
            // with its grid index and its FieldProperties. This list is not cleared at the start
            // of the method, unlike the index lists.
            for (int i = 0; i < grdBody.Columns.Count; i++) {
                FieldProperties f = ((FieldProperties)grdBody.Columns[i].Tag);
                if (f.FieldId == (int)VTFIELDID.SPLNRDERDETAILS) {
                    m_lstLinkColumns.Add(new Common.DataStructs.IdNamePair(i, f));
                }
            }
        }
    }
}

#pragma warning restore 1591
