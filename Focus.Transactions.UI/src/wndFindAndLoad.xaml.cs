/*
 * Drives a popup window that holds an advanced filter grid and two data grids. BindAdvFilterGrid
 * turns voucher field definitions into filter controls for grdAdvancedFilter, always starting with
 * a pair of start and end date pickers. InitializeGrid builds read-only columns for
 * fgCopyDocumentData from the body fields. While it does so, it records the column positions of
 * key fields such as item, unit, quantity, rate and amounts, and the positions of tag and screen
 * fields. CreateGridColumn adds one text column to fgCopyDocument by position. The column-position
 * fields, the index lists and m_arrBodyFields are shared state that InitializeGrid resets and
 * refills on each call, and the window closes on Cancel or on Escape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Transitionals;
using Transitionals.Controls;
using FControls;

using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using DynamicFilterFields = FControls.FilterClass.DynamicFilterFields;
using FilterControlType = FControls.FilterClass.FilterControlType;
using OptionControlDet = FControls.FilterClass.OptionControlDet;
using TextBoxDet = FControls.FilterClass.TextBoxDet;
using ComboboxDet = FControls.FilterClass.ComboboxDet;
namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndFindAndLoad.xaml
    /// </summary>
    public partial class wndFindAndLoad : FControls.FPopupWindow
    {
        
         
        #region Constructor
        #region Private Variable
        
        /// <summary>
        /// Column positions in fgCopyDocumentData for particular voucher field ids. Each is -1
        /// until InitializeGrid meets that field, so -1 means the field is not in the grid.
        /// </summary>
        int m_iItemCol;
        int m_iCodeCol;
        int m_iBookCol;
        int m_iUnitCol;
        int m_iGrossCol;
        int m_iQtyCol;
        int m_iRateCol;
        int m_iDebitCol;
        int m_iCreditCol;
        int m_iAmountCol;
        int m_iBatchCol;
        /// <summary>
        /// Running counter that hands out ArrayIndex values to body columns. InitializeGrid resets
        /// it to 0 before adding them.
        /// </summary>
        int m_iSeq;
        /// <summary>
        /// Positions, within m_arrBodyFields, of currency fields whose id carries the SCREEN_FIELD
        /// bit. The list is created fresh on each InitializeGrid call and is null before the first
        /// one.
        /// </summary>
        List<int> m_lstScreenColIndex;
        /// <summary>
        /// Positions, within m_arrBodyFields (not grid column numbers), of option fields that have
        /// a master type and are not item, code, book or unit.
        /// </summary>
        List<int> m_lstTagsColIndex;
        /// <summary>
        /// The subset of the fields passed to InitializeGrid whose bBody flag is true, in their
        /// original order.
        /// </summary>
        VWVoucherFields[] m_arrBodyFields;

        #endregion
        public wndFindAndLoad()
        {
            InitializeComponent();
            // All eleven column-position fields start at -1 so that code reading them can tell an
            // absent field from column 0.
            this.m_iItemCol = this.m_iRateCol = this.m_iQtyCol = this.m_iGrossCol = this.m_iDebitCol = this.m_iCreditCol = this.m_iAmountCol = this.m_iBookCol = this.m_iCodeCol = this.m_iUnitCol = this.m_iBatchCol = -1;
            // Created here, unlike m_lstScreenColIndex, because InitializeGrid calls Clear on this
            // list rather than replacing it.
            this.m_lstTagsColIndex = new List<int>();
            
        }
        #endregion

       

        #region Grid Specific Functions

        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void fgCopyDocument_CellEnter(object Sndr, FGrid.CellEnterEventArgs e)
        {
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
        }

        #endregion

       
        private void m_expander_Expanded(object sender, RoutedEventArgs e)
        {
        }

        private void m_expander_Collapsed(object sender, RoutedEventArgs e)
        {
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        

        /// <summary>
        /// Builds one filter definition per voucher field, plus two leading date-range entries, and
        /// hands the whole array to grdAdvancedFilter. Any exception, including a null arrFields or
        /// a badly formed default value, is shown in an error box, and the filter source is then
        /// left unchanged.
        /// </summary>
        public void BindAdvFilterGrid(VWVoucherFields[] arrFields)
        {
            try
            {
                // Two extra slots hold the fixed start and end date filters. For example, 3 fields
                // give an array of 5 entries.
                DynamicFilterFields[] arrDynamicFilterFields =  new DynamicFilterFields[arrFields.Length + 2];
                // The fixed date filters use Ids 1 and 2 and are marked default, so they sit ahead
                // of every field-driven filter.
                arrDynamicFilterFields[0] = new DynamicFilterFields()
                {
                    FieldName = "dtpStartDate",
                    FieldHeader = "Starting Date",
                    Id = 1,
                    IsDefault = true,
                    ControlType = FilterControlType.DatePickerEX
                };
                
                arrDynamicFilterFields[1] = new DynamicFilterFields()
                {
                    FieldName = "dtpEndDate",
                    FieldHeader = "End Date",
                    Id = 2,
                    IsDefault = true,
                    ControlType = FilterControlType.DatePickerEX
                };

                // iPkID walks the output array from slot 2 while iArrayIndex walks arrFields from
                // 0, so field k lands in slot k + 2. With 3 fields, field 0 goes to slot 2 and
                // field 2 to slot 4.
                for (int iPkID = 2, iArrayIndex = 0; iPkID < arrDynamicFilterFields.Length; iPkID++, iArrayIndex++)
                {
                    arrDynamicFilterFields[iPkID] = new DynamicFilterFields();

                    arrDynamicFilterFields[iPkID].Id = arrFields[iArrayIndex].iFieldId;
                    // Both name and caption pass through FConvert.GetValidName before use as the
                    // filter field name and header.
                    arrDynamicFilterFields[iPkID].FieldName = FConvert.GetValidName(arrFields[iArrayIndex].sFieldName);
                    arrDynamicFilterFields[iPkID].FieldHeader = FConvert.GetValidName(arrFields[iArrayIndex].sCaption);
                    arrDynamicFilterFields[iPkID].MasterDataType = (MasterDataType)Convert.ToInt32(arrFields[iArrayIndex].iDataTypeId);

                    arrDynamicFilterFields[iPkID].IsDefault = true;


                    // The field's data type decides which filter control is shown and which
                    // settings object is filled in. Each case creates only the settings object its
                    // control needs.
                    switch ((MasterDataType)arrFields[iArrayIndex].iDataTypeId)
                    {
                        case MasterDataType.Boolean:
                            arrDynamicFilterFields[iPkID].ControlType = FilterControlType.CheckBox;
                            break;
                        case MasterDataType.DateTime:

                            arrDynamicFilterFields[iPkID].ControlType = FilterControlType.DatePickerEX;
                            break;
                        // Number fields become integer-only text boxes with a hint watermark.
                        case MasterDataType.Number:

                            arrDynamicFilterFields[iPkID].TextboxSettings = new TextBoxDet();
                            arrDynamicFilterFields[iPkID].ControlType = FilterControlType.TextBox;
                            ((DynamicFilterFields)arrDynamicFilterFields[iPkID]).TextboxSettings.TextBoxType = FTextBox.FTextBoxType.Integer;
                            ((DynamicFilterFields)arrDynamicFilterFields[iPkID]).TextboxSettings.WaterMark = "Enter Number Only";

                            break;
                        // Option fields pick their values from a master list. Whether that list is
                        // a built-in master or a named table depends on iMasterTypeId.
                        case MasterDataType.Option:

                            arrDynamicFilterFields[iPkID].ControlType = FilterControlType.OptionInt;
                            arrDynamicFilterFields[iPkID].OptionControlSettings = new OptionControlDet();

                            // A positive iMasterTypeId means a built-in master type, identified by
                            // that id.
                            if (arrFields[iArrayIndex].iMasterTypeId > 0)
                            {
                                arrDynamicFilterFields[iPkID].OptionControlSettings.OptionType = OptionControlType.Inbuilt;
                                arrDynamicFilterFields[iPkID].OptionControlSettings.MasterTypeId = arrFields[iArrayIndex].iMasterTypeId;
                            }
                            else
                            {
                                // Without a master type, only currency and unit fields get a
                                // table, key column and display column. Other option fields keep
                                // the OptionType default of OptionControlDet.
                                switch (arrFields[iArrayIndex].iFieldId)
                                {
                                    case (int)VTFIELDID.CURRENCY:
                                        arrDynamicFilterFields[iPkID].OptionControlSettings.OptionType = OptionControlType.User;
                                        arrDynamicFilterFields[iPkID].OptionControlSettings.TableOrViewName = "mCore_Currency";
                                        arrDynamicFilterFields[iPkID].OptionControlSettings.PrimaryColumn = "iCurrencyId";
                                        arrDynamicFilterFields[iPkID].OptionControlSettings.DisplayColumn = "sCurrencyName";
                                        break;
                                    case (int)VTFIELDID.UNIT:
                                        arrDynamicFilterFields[iPkID].OptionControlSettings.OptionType = OptionControlType.User;
                                        arrDynamicFilterFields[iPkID].OptionControlSettings.TableOrViewName = "mCore_Units";
                                        arrDynamicFilterFields[iPkID].OptionControlSettings.PrimaryColumn = "iUnitId";
                                        arrDynamicFilterFields[iPkID].OptionControlSettings.DisplayColumn = "sUnitName";
                                        break;
                                }
                            }
                            break;
                        case MasterDataType.RadioButtons:
                            arrDynamicFilterFields[iPkID].ControlType = FilterControlType.DatePickerEX;
                            break;
                        case MasterDataType.DropDownList:

                            // sDefaultValue holds alternating id and name entries separated by
                            // commas. For example, "1,Open,2,Closed" becomes pairs (1, Open) and
                            // (2, Closed).
                            string[] strArrDropDownValues = arrFields[iArrayIndex].sDefaultValue.Split(',');

                            // Integer division gives the pair count: 4 pieces give 2 pairs.
                            IdNamePair[] arrItemSource = new IdNamePair[strArrDropDownValues.Length / 2];

                            for (int i = 0, j = 0; i < strArrDropDownValues.Length; i += 2)
                            {
                                // Each even piece is parsed as an int id and the following piece
                                // is its name. A non-numeric id makes Convert.ToInt32 throw, which
                                // the outer catch reports.
                                arrItemSource[j++] = new IdNamePair(Convert.ToInt32(strArrDropDownValues[i]), strArrDropDownValues[i + 1]);
                            }
  
                            arrDynamicFilterFields[iPkID].ComboBoxSettings = new ComboboxDet();
                            ((DynamicFilterFields)arrDynamicFilterFields[iPkID]).ComboBoxSettings.ComboItemSource = arrItemSource;
                           
                            break;
                        case MasterDataType.CheckBoxes:
                            // Here every comma piece is a name on its own, so "Red,Blue" gives two
                            // entries, both with id 0.
                            string[] strArrComboValues = arrFields[iArrayIndex].sDefaultValue.Split(',');

                            arrDynamicFilterFields[iPkID].ComboBoxSettings = new ComboboxDet();
                            arrDynamicFilterFields[iPkID].ComboBoxSettings.ComboItemSource = new IdNamePair[strArrComboValues.Length];
                            for (int i = 0; i < strArrComboValues.Length; i++)
                            {
                                arrDynamicFilterFields[iPkID].ComboBoxSettings.ComboItemSource[i] = new IdNamePair(0, strArrComboValues[i]);
                            }
                            break;
                        // Currency fields get the same integer text box and watermark as Number
                        // fields.
                        case MasterDataType.Currency:
                            arrDynamicFilterFields[iPkID].TextboxSettings = new TextBoxDet();
                            arrDynamicFilterFields[iPkID].ControlType = FilterControlType.TextBox;
                            ((DynamicFilterFields)arrDynamicFilterFields[iPkID]).TextboxSettings.TextBoxType = FTextBox.FTextBoxType.Integer;
                            ((DynamicFilterFields)arrDynamicFilterFields[iPkID]).TextboxSettings.WaterMark = "Enter Number Only";
                            break;
                        // Any other data type falls back to an integer text box whose watermark is
                        // a single space.
                        default:
                            arrDynamicFilterFields[iPkID].TextboxSettings = new TextBoxDet();
                            arrDynamicFilterFields[iPkID].ControlType = FilterControlType.TextBox;
                            ((DynamicFilterFields)arrDynamicFilterFields[iPkID]).TextboxSettings.TextBoxType = FTextBox.FTextBoxType.Integer;
                            ((DynamicFilterFields)arrDynamicFilterFields[iPkID]).TextboxSettings.WaterMark = " ";
                            break;
                    }
                }
                // The filter grid only receives the array once every field has been built. An
                // exception part way through leaves the previous source in place.
                grdAdvancedFilter.FilterDataSource = arrDynamicFilterFields;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Rebuilds fgCopyDocumentData's columns from the body fields in arrFields, sized and
        /// ordered by objCustomization where a field appears there. It records the column positions
        /// of key fields in the m_i*Col members, and it finishes with a visible VoucherNo column
        /// before binding. Errors are shown in a message box and stop the build.
        /// </summary>
        private void InitializeGrid( VWVoucherFields[] arrFields, GridCustomizationHeader objCustomization)
        {

            

            // A new screen-field list is made here, while the tag list is cleared in place. Both
            // start empty on each call.
            m_lstScreenColIndex = new List<int>();
            this.m_lstTagsColIndex.Clear();
            try
            {
                // The grid is cleared only when it already has columns, so a first call on an
                // empty grid skips Clear.
                if (fgCopyDocumentData.Columns.Count > 0)
                    fgCopyDocumentData.Clear();

                // Only fields flagged as body fields become columns. m_arrBodyFields keeps them
                // for later lookups by the indexes stored in the lists.
                m_arrBodyFields = arrFields.Where(p => p.bBody == true).ToArray();

            
                m_lstScreenColIndex.Clear();
                m_iSeq = 0;

                GridColumnDetails objGridCol;
                // bo ends up as both Customizable and Hidden for the column. It starts true,
                // meaning hidden and customizable, and the cases that want a column shown set it
                // to false.
                bool bo = true;
                for (int iArrayIndex = 0; iArrayIndex < m_arrBodyFields.Length; iArrayIndex++)
                {
                    Int32 iIndex = 0;
                    bo = true;
                    objGridCol = new GridColumnDetails();
                    objGridCol.ReadOnly = true;

                    // Linear search for the field in the customization details. When the search
                    // finds nothing, iIndex ends equal to the array length.
                    for (iIndex = 0; iIndex < objCustomization.CustomizationDetails.Length; iIndex++)
                    {
                        if (m_arrBodyFields[iArrayIndex].iFieldId == objCustomization.CustomizationDetails[iIndex].FieldId)
                        {
                            break;
                        }
                    }
                    // A field with no saved customization gets width 100. Its header is the
                    // caption, or the field name when the caption is empty.
                    if (iIndex >= objCustomization.CustomizationDetails.Length)
                    {
                        objGridCol.Width = 100;
                        objGridCol.Name = m_arrBodyFields[iArrayIndex].sFieldName;
                        objGridCol.HeaderText = (m_arrBodyFields[iArrayIndex].sCaption.Length > 0) ? m_arrBodyFields[iArrayIndex].sCaption : m_arrBodyFields[iArrayIndex].sFieldName;
                    }
                    else
                    {
                        bo = true;
                        // This Hidden value is overwritten later from bo. Only the saved width
                        // from the customization takes lasting effect in this branch.
                        objGridCol.Hidden = true;
                        objGridCol.Name = m_arrBodyFields[iArrayIndex].sFieldName;
                        objGridCol.HeaderText = (m_arrBodyFields[iArrayIndex].sCaption.Length > 0) ? m_arrBodyFields[iArrayIndex].sCaption : m_arrBodyFields[iArrayIndex].sFieldName;
                        objGridCol.Width = objCustomization.CustomizationDetails[iIndex].Width;
                    }

                    switch ((MasterDataType)m_arrBodyFields[iArrayIndex].iDataTypeId)
                    {
                        case MasterDataType.Option:
                            // Option columns are always shown, because bo is set to false below.
                            // Their width is forced to 200 whatever the customization says.
                            objGridCol.ColumnType = GridColumnType.Option;

                            #region Inbuilt
                            
                            // This uses the same master-type or currency/unit table rule as the
                            // option filter in BindAdvFilterGrid.
                            if (m_arrBodyFields[iArrayIndex].iMasterTypeId > 0)
                            {
                                objGridCol.MasterTypeId = m_arrBodyFields[iArrayIndex].iMasterTypeId;
                                objGridCol.OptType = OptionControlType.Inbuilt;
                            }
                            else
                            {
                                switch (m_arrBodyFields[iArrayIndex].iFieldId)
                                {
                                    case (int)VTFIELDID.CURRENCY:
                                        objGridCol.OptType = OptionControlType.User;
                                        objGridCol.TableView = "mCore_Currency";
                                        objGridCol.PrimaryColumn = "iCurrencyId";
                                        objGridCol.DisplayColumn = "sCurrencyName";
                                        break;
                                    case (int)VTFIELDID.UNIT:
                                        objGridCol.OptType = OptionControlType.User;
                                        objGridCol.TableView = "mCore_Units";
                                        objGridCol.PrimaryColumn = "iUnitId";
                                        objGridCol.DisplayColumn = "sUnitName";
                                        break;
                                }
                            }
                            #endregion Inbuilt

                            #region Grid Index Initialize
                            // Each key column's position is the grid's column count read before
                            // the column is added. The first matching branch wins, so an item
                            // field is never also counted as a tag.
                            if (m_arrBodyFields[iArrayIndex].iFieldId == (int)VTFIELDID.ITEM)
                            {
                                m_iItemCol = Convert.ToInt16(fgCopyDocumentData.Columns.Count);
                            }
                            else if (m_arrBodyFields[iArrayIndex].iFieldId == (int)VTFIELDID.CODE)
                            {
                                m_iCodeCol = Convert.ToInt16(fgCopyDocumentData.Columns.Count);
                            }
                            else if (m_arrBodyFields[iArrayIndex].iFieldId == (int)VTFIELDID.BOOK)
                            {
                                m_iBookCol = Convert.ToInt16(fgCopyDocumentData.Columns.Count);
                            }
                            else if (m_arrBodyFields[iArrayIndex].iFieldId == (int)VTFIELDID.UNIT)
                            {
                                m_iUnitCol = Convert.ToInt16(fgCopyDocumentData.Columns.Count);
                            }
                            else if (objGridCol.MasterTypeId > 0)
                            {
                                m_lstTagsColIndex.Add(iArrayIndex);
                            }
                            #endregion Grid Index Intialize
                            objGridCol.Width = 200;
                            bo = false;
                            break;

                        case MasterDataType.DateTime:
                            objGridCol.ColumnType = GridColumnType.DatePicker;
                            break;

                        case MasterDataType.Boolean:
                            objGridCol.ColumnType = GridColumnType.CheckBox;
                            break;

                        case MasterDataType.Currency:
                            objGridCol.ColumnType = GridColumnType.TextBox;
                            // Currency columns are decimal text boxes with the precision of the
                            // default currency.
                            objGridCol.DataType = ColumnDataType.NumericDecimalTextBox;
                            objGridCol.Precision = GlobalPref.DefaultCurrency.NoofDecimals; 
                            switch ((VTFIELDID)m_arrBodyFields[iArrayIndex].iFieldId)
                            {
                                // Gross, quantity and rate columns are shown. Gross, debit, credit
                                // and amount columns show a column total. Debit, credit and amount
                                // keep bo true unless the screen-field check below clears it.
                                case VTFIELDID.GROSS_AMOUNT:
                                    m_iGrossCol = Convert.ToInt16(fgCopyDocumentData.Columns.Count);
                                    objGridCol.ShowTotal = true;
                                    bo = false;
                                    break;
                                case VTFIELDID.QUANTITY:
                                    m_iQtyCol = Convert.ToInt16(fgCopyDocumentData.Columns.Count);
                                    bo = false;
                                    break;
                                case VTFIELDID.RATE:
                                    m_iRateCol = Convert.ToInt16(fgCopyDocumentData.Columns.Count);
                                    bo = false;
                                    break;
                                case VTFIELDID.DEBIT:
                                    m_iDebitCol = Convert.ToInt16(fgCopyDocumentData.Columns.Count);
                                    objGridCol.ShowTotal = true;
                                    break;
                                case VTFIELDID.CREDIT:
                                    m_iCreditCol = Convert.ToInt16(fgCopyDocumentData.Columns.Count);
                                    objGridCol.ShowTotal = true;
                                    break;
                                case VTFIELDID.AMOUNT:
                                    m_iAmountCol = Convert.ToInt16(fgCopyDocumentData.Columns.Count);
                                    objGridCol.ShowTotal = true;
                                    break;
                                case VTFIELDID.TIME: break;
                                default:
                                    break;
                            }

                            // SCREEN_FIELD is tested as a bit flag in the field id. Any field id
                            // with that bit set is recorded and shown, whatever case it matched
                            // above.
                            if ((m_arrBodyFields[iArrayIndex].iFieldId & (Int32)VTFIELDID.SCREEN_FIELD) > 0)
                            {
                                m_lstScreenColIndex.Add(iArrayIndex);
                                bo = false;
                            }
                            break;
                        case MasterDataType.Number:
                            objGridCol.ColumnType = GridColumnType.TextBox;
                            objGridCol.DataType = ColumnDataType.IntergerTextBox;
                            break;
                        case MasterDataType.DropDownList:
                            objGridCol.ColumnType = GridColumnType.ComboBox;
                            objGridCol.DataType = ColumnDataType.IntergerTextBox;

                            // This parses the same id,name pair format as the drop-down filter,
                            // and the combo column shows Name while storing ID.
                            string[] strArrComboValues = m_arrBodyFields[iArrayIndex].sDefaultValue.Split(',');
                            IdNamePair[] arrItemSource = new IdNamePair[strArrComboValues.Length / 2];

                            for (int i = 0, j = 0; i < strArrComboValues.Length; i += 2)
                            {
                                arrItemSource[j++] = new IdNamePair(Convert.ToInt32(strArrComboValues[i]), strArrComboValues[i + 1]);
                            }
                            objGridCol.ComboDataSource = arrItemSource;
                            objGridCol.DisplayMember = "Name";
                            objGridCol.ValueMember = "ID";

                            break;
                        case MasterDataType.RadioButtons:
                            objGridCol.ColumnType = GridColumnType.RadioButton;
                            break;
                        case MasterDataType.CheckBoxes:

                            objGridCol.ColumnType = GridColumnType.ComboBox;
                            objGridCol.DataType = ColumnDataType.TextBox;
                            // For check-box fields the raw comma-split strings become the combo's
                            // data source, with no ids.
                            string[] strArrCheckBoxValues = m_arrBodyFields[iArrayIndex].sDefaultValue.Split(',');
                            objGridCol.ComboDataSource = strArrCheckBoxValues;
                            break;
                        default:
                            // A batch field becomes a label only when it is read-only, and its
                            // position is recorded either way. A time field is always a label, and
                            // every other unmatched type becomes a text box.
                            if (m_arrBodyFields[iArrayIndex].iFieldId == (int)VTFIELDID.BATCH)
                            {
                                if (m_arrBodyFields[iArrayIndex].bReadOnly == true)
                                {
                                    objGridCol.ColumnType = GridColumnType.Label;
                                }
                                m_iBatchCol = Convert.ToInt16(fgCopyDocumentData.Columns.Count);
                            }
                            else if (m_arrBodyFields[iArrayIndex].iFieldId == (int)VTFIELDID.TIME)//for Time field in flash.
                            {
                                objGridCol.ColumnType = GridColumnType.Label;
                            }
                            else
                            {
                                objGridCol.ColumnType = GridColumnType.TextBox;
                            }
                            objGridCol.DataType = ColumnDataType.TextBox;
                            break;
                    }
                    // The field id is kept in the column's Tag, so code reading the column can map
                    // it back to its voucher field.
                    objGridCol.Tag = m_arrBodyFields[iArrayIndex].iFieldId;

                    // m_iSeq is reset before the loop, so ArrayIndex starts from 0 on every
                    // call.
                    objGridCol.ArrayIndex = m_iSeq++;
                    // Applying bo to both properties means a hidden column can be made visible
                    // through customization, while shown columns are fixed.
                    objGridCol.Customizable = bo;
                    objGridCol.Hidden = bo;
                    fgCopyDocumentData.AddColumnToGrid(objGridCol);
                }


                // The trailing VoucherNo column is always visible and not customizable. Unlike the
                // body columns, it gets no ArrayIndex or Tag here.
                GridColumnDetails objGridCol1 = new GridColumnDetails();
                objGridCol1.HeaderText = "VoucherNo";
                objGridCol1.DataType = ColumnDataType.TextBox;
                objGridCol1.Name = "VoucherNo";
                objGridCol1.Width = 100;
                objGridCol1.Customizable = false;
                objGridCol1.Hidden = false;
                fgCopyDocumentData.AddColumnToGrid(objGridCol1);
                // Serial numbers appear in the row header, and DataBind runs only after every
                // column has been added.
                fgCopyDocumentData.RowHeaderVisible = true;
                fgCopyDocumentData.ShowSerialNumber = true;
                fgCopyDocumentData.DataBind();
            }
           
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
        }

        /// <summary>
        /// Adds one read-only, sortable text column to fgCopyDocument at array position
        /// iColumnIndex. Its name is "col" plus the header with spaces removed, so "Voucher Date"
        /// gives "colVoucherDate".
        /// </summary>
        private void CreateGridColumn(int iColumnIndex, string strHeaderText)
        {
            try
            {
                GridColumnDetails objGridCol = new GridColumnDetails();
                objGridCol.HeaderText = strHeaderText;
                objGridCol.Name = "col" + strHeaderText.Replace(" ", "");
                objGridCol.DataType = ColumnDataType.TextBox;
                objGridCol.Width = 100;
                objGridCol.Sort = true;
                objGridCol.ArrayIndex = iColumnIndex;
                objGridCol.ReadOnly = true;

                // Positions 0 and 9 are super-hidden and keep the default Customizable and Hidden
                // settings.
                if (iColumnIndex == 0 || iColumnIndex == 9)
                {
                    objGridCol.SuperHidden = true;
                }
                switch (iColumnIndex)
                {
                    case 0: break;
                    case 9: break;
                    default:
                        // The other positions are customizable. Positions 1 to 8 start visible and
                        // positions above 9 start hidden, so 5 is shown and 12 is hidden.
                        objGridCol.Hidden = (iColumnIndex <= 9) ? false : true;
                        objGridCol.Customizable = true;
                        break;
                }
                fgCopyDocument.AddColumnToGrid(objGridCol);
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
        }

        private void FPopupWindow_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // PreviewKeyUp tunnels from the window down, so Escape closes the window before any
            // child control handles the key.
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

    }
}
