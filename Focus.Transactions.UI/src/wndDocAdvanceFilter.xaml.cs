/*
 * Turns a list of id/name field descriptors into filter field definitions for the advanced-filter
 * grid and lets the user build a query over them. The Loaded handler passes arrDefualtFields to
 * LoadVoucherFields, so that property must be set before the window is shown. LoadVoucherFields
 * keeps only the first descriptor for each ID, picks a control type from the data type in the
 * descriptor's tag, and makes clashing field names unique. AdvFilter is handed to the grid at load
 * time to preload an existing query. OK copies the grid's query and display text back into
 * AdvFilter and FilterString. Cancel only closes the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using FControls;
using Focus.TranSettings.UI;
using System.Windows.Threading;
using Focus.TranSettings.DataStructs;
using Focus.MRP.DataStructs;
using DynamicFilterFields = FControls.FilterClass.DynamicFilterFields;
using FilterControlType = FControls.FilterClass.FilterControlType;
using OptionControlDet = FControls.FilterClass.OptionControlDet;
using TextBoxDet = FControls.FilterClass.TextBoxDet;
using ComboboxDet = FControls.FilterClass.ComboboxDet;
using FTextBoxType = FControls.FTextBox.FTextBoxType;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndDocAdvanceFilter.xaml
    /// </summary>
    public partial class wndDocAdvanceFilter : FControls.FPopupWindow
    {
        #region Private Memebers

        private CVArrSource objTranSetting = new CVArrSource();

        #endregion

        #region Properties

        /// <summary>
        /// Query given to the grid when the fields load, and replaced with the grid's query when OK
        /// is pressed.
        /// </summary>
        public AdvanceFilterQuery[] AdvFilter { get; set; }

        public IdNamePair[] arrFilterDataSource { get; set; }

        public string FilterString { get; set; }

        /// <summary>
        /// Fields loaded on Loaded; when null, the grid is left untouched.
        /// </summary>
        public IdNamePair[] arrDefualtFields { get; set; }
        #endregion

        #region Constructor

        public wndDocAdvanceFilter()
        {
            InitializeComponent();
        }

        #endregion



        #region Event Handlers********************************
        
        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            LoadVoucherFields(arrDefualtFields);
        }

        /// <summary>
        /// Builds one DynamicFilterFields per distinct ID in input order, then configures the grid
        /// from the list and captures its display text. A null array returns before any grid
        /// setting changes.
        /// </summary>
        public void LoadVoucherFields(IdNamePair[] arrFields)
        {
            if (arrFields == null)
                return;


            List<DynamicFilterFields> lstDynamicFileds = new List<DynamicFilterFields>();
            DynamicFilterFields tempField;
            if (arrFields != null)
                for (int i = 0; i < arrFields.Length; i++)
                {
                    //Check the field Id Exists in the list?
                    if (lstDynamicFileds.Where(p => p.Id == arrFields[i].ID).Count() <= 0)
                    {
                        tempField = new DynamicFilterFields();
                        tempField.Id = arrFields[i].ID;
                        tempField.FieldHeader = arrFields[i].Name;
                        // Distinct IDs can still share a name and so get equal FieldNames; the
                        // loop after field creation makes those distinct.
                        tempField.FieldName = FConvert.GetValidName(arrFields[i].Name, '_');

                        TranMasterInfo objTranMasterInfo = arrFields[i].Tag as TranMasterInfo;

                        // The type check is exact, so a subclass of TranMasterInfo in the tag goes
                        // to the else branch and leaves MasterDataType unset.
                        if (arrFields[i].Tag != null && arrFields[i].Tag.GetType() == typeof(TranMasterInfo))
                        {
                            objTranMasterInfo = (TranMasterInfo)arrFields[i].Tag;
                            tempField.MasterDataType = (MasterDataType)objTranMasterInfo.MasterType;
                        }
                        else
                        {
                            // The empty info supplies its default DataType and a null Filter to
                            // the switch below.
                            objTranMasterInfo = new TranMasterInfo();
                        }

                        // A data type with no case here still adds the field, but with only Id,
                        // header and name set and no control settings.
                        switch ((MasterDataType)Convert.ToInt32(objTranMasterInfo.DataType))
                        {
                            // Shows an option list of master records whose master type comes from
                            // the tag.
                            case MasterDataType.VoucherTypeBasedOn:
                                tempField.ControlType = FilterControlType.Option;
                                tempField.OptionControlSettings = new OptionControlDet();
                                tempField.OptionControlSettings.OptionType = OptionControlType.radioMasterList;
                                tempField.OptionControlSettings.MasterTypeId = objTranMasterInfo.MasterType;
                                tempField.MasterDataType = MasterDataType.VoucherTypeBasedOn;
                                break;
                            // All three numeric types share a numbers-only textbox.
                            case MasterDataType.Number:
                            case MasterDataType.Money:
                            case MasterDataType.Quantity:
                                tempField.TextboxSettings = new TextBoxDet();
                                tempField.ControlType = FilterControlType.Textbox;
                                tempField.TextboxSettings.TextBoxType = FTextBoxType.NUMONLY;
                                //Set Watermark
                                tempField.TextboxSettings.WaterMark = "Enter Number Only";

                                break;
                            case MasterDataType.Boolean:
                                tempField.ControlType = FilterControlType.Checkbox;
                                break;
                            case MasterDataType.DateType:
                            case MasterDataType.Date:
                                tempField.ControlType = FilterControlType.DateD;
                                break;
                            case MasterDataType.Time:
                                tempField.ControlType = FilterControlType.TimeTime;
                                break;
                            // Filter is a comma-separated list of names, and each item's id is its
                            // position. For example, "Open,Closed" gives (0,"Open") and
                            // (1,"Closed"). An empty Filter leaves ComboItemSource unset.
                            case MasterDataType.List:
                                tempField.ComboBoxSettings = new ComboboxDet();
                                tempField.ControlType = FilterControlType.Combo;

                                if (objTranMasterInfo != null && string.IsNullOrEmpty(objTranMasterInfo.Filter) == false)
                                {
                                    string strItems = objTranMasterInfo.Filter;
                                    string[] strArray = strItems.Split(',');

                                    tempField.ComboBoxSettings.ComboItemSource = new IdNamePair[strArray.Length];

                                    for (int iL = 0; iL < strArray.Length; iL += 1)
                                    {
                                        tempField.ComboBoxSettings.ComboItemSource[iL] = new IdNamePair(iL, strArray[iL]);
                                    }
                                }
                                break;
                            // Filter alternates id and name. For example, "5,Open,9,Closed" gives
                            // (5,"Open") and (9,"Closed"). The entry count is expected to be even,
                            // and each id entry must convert to an integer.
                            case MasterDataType.Index:
                                tempField.ComboBoxSettings = new ComboboxDet();
                                tempField.ControlType = FilterControlType.Combo;

                                if (objTranMasterInfo != null && string.IsNullOrEmpty(objTranMasterInfo.Filter) == false)
                                {
                                    string strItems = objTranMasterInfo.Filter;
                                    string[] strArray = strItems.Split(',');

                                    tempField.ComboBoxSettings.ComboItemSource = new IdNamePair[strArray.Length / 2];
                                    int id = 0;
                                    for (int iL = 0; iL < strArray.Length; iL += 2)
                                    {
                                        tempField.ComboBoxSettings.ComboItemSource[id++] = new IdNamePair(Convert.ToInt32(strArray[iL]), strArray[iL + 1]);
                                    }
                                }
                                break;
                            case MasterDataType.Text:
                                tempField.ControlType = FilterControlType.Textbox;
                                tempField.TextboxSettings = new TextBoxDet();
                                tempField.TextboxSettings.TextBoxType = FTextBoxType.NORMAL;
                                //Set Watermark
                                tempField.TextboxSettings.WaterMark = "Enter Text Only";

                                break;
                        }

                        lstDynamicFileds.Add(tempField);
                    }
                }

            // Every later field whose FieldName equals an earlier one's gets its own list index
            // appended. For example, with three fields named "Qty", the pass for index 0 renames
            // the others to "Qty1" and "Qty2", and the passes for indexes 1 and 2 then find no
            // match. The first occurrence keeps its name.
            if (lstDynamicFileds.Count > 0)
            {
                for (int iL = 0; iL < lstDynamicFileds.Count; iL += 1)
                {

                    for (int jL = 0; jL < lstDynamicFileds.Count; jL += 1)
                    {
                        if (iL != jL)
                        {
                            if (lstDynamicFileds[iL].FieldName == lstDynamicFileds[jL].FieldName)
                            {
                                lstDynamicFileds[jL].FieldName = lstDynamicFileds[jL].FieldName + jL.ToString();
                            }
                        }
                    }
                }
            }

            // The advanced filter opens on loading only when at least one field was built.
            grdAdvanced.ShowAdvanceFilterOnLoading = (lstDynamicFileds == null || lstDynamicFileds.Count <= 0) ? false : true;
            grdAdvanced.FilterDataSource = lstDynamicFileds.ToArray();
            // The query is applied after the fields are set, and FilterString is read last, so it
            // describes the preloaded query.
            grdAdvanced.AdvanceFilterQuery = AdvFilter;
            FilterString = grdAdvanced.DisplayFilterText;

        }

        /// <summary>
        /// Setting DialogResult to true closes a window opened with ShowDialog and reports
        /// acceptance to the caller.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            AdvFilter = grdAdvanced.AdvanceFilterQuery;

           FilterString= grdAdvanced.DisplayFilterText;
            DialogResult = true;
        }

        /// <summary>
        /// AdvFilter and FilterString keep the values they had after loading.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion Event Handlers********************************
    }
}
