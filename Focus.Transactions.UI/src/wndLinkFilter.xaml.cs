/*
 * A popup that lets the user choose filter values for linking one voucher to another. When it
 * loads, it asks the server which field ids act as link filters for the base and link voucher
 * pair. It matches those ids against the document fields passed to the constructor, and for each
 * match it adds a name label and a combo option control to grdMain. After the dialog closes,
 * LinkValues reads the combos back by walking the grid children in the same label-then-control
 * order that LoadFields created them.
 */
namespace Focus.Transactions.UI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using FControls;
    using Focus.Common.DataStructs;

    using Focus.TranSettings.DataStructs;
    using System.Windows;
    using System.Windows.Controls;


    /// <summary>
    /// Interaction logic for wndLinkFilter.xaml
    /// </summary>
    public partial class wndLinkFilter : FPopupWindow
    {
        int m_iBaseVoucher;
        int m_iLinkVoucher;

        /// <summary>
        /// Supplies the name and master type for each filter field id the server returns; if it is
        /// null, no fields are shown.
        /// </summary>
        VWVoucherFields[] m_arrDocFields;
        /// <summary>
        /// Built fresh from the grid on every read, so it reflects the combo selections at the
        /// moment it is read.
        /// </summary>
        public IdValuePair[] LinkValues
        {
            get
            {
                return GetLinkValues();
            }
        }

        /// <summary>
        /// With this constructor the voucher ids stay 0 and the field array stays null, so the form
        /// builds no rows.
        /// </summary>
        public wndLinkFilter()
        {
            InitializeComponent();
        }

        public wndLinkFilter(
            int iBaseVoucher,
            int iLinkVoucher,VWVoucherFields[] arrDocFields)
        {
            InitializeComponent();
            m_iBaseVoucher = iBaseVoucher;
            m_iLinkVoucher = iLinkVoucher;
            m_arrDocFields = arrDocFields;
        }
    
        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // If the server returns no array, GetFieldFromDocField gets null and the form stays
            // empty.
            int[] arrIDs = (int[])GlobalPref.CallServeRequest(new object[]
                            {
                            TransMethods.GetLinkFilterFields,
                            m_iBaseVoucher,
                            m_iLinkVoucher
                            }).ReturnData;


            this.LoadFields(this.GetFieldFromDocField(arrIDs));
        }


        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to true tells the caller to read LinkValues.
            this.DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private IdValuePair[] GetLinkValues()
        {
            ushort iCurrentIndex = 0;

            List<IdValuePair> lstArgs = null; 

            lstArgs = new List<IdValuePair>();

            // Starts at 1 and steps by 2 because LoadFields adds a label and then its combo for
            // each field, so with two fields the combos sit at children 1 and 3.
            for (iCurrentIndex = 1; iCurrentIndex < grdMain.Children.Count; iCurrentIndex += 2)
            {
                // A combo with no selection (SelectedID of 0 or less) adds no pair, so an
                // untouched form yields an empty array.
                if ((grdMain.Children[iCurrentIndex] as FOptionControl).SelectedID > 0)
                    lstArgs.Add(new IdValuePair(
                                    Convert.ToInt32((grdMain.Children[iCurrentIndex] as FOptionControl).Tag),
                                    (grdMain.Children[iCurrentIndex] as FOptionControl).SelectedID));

            }
           return lstArgs.ToArray();
        }


        /// <summary>
        /// The result follows the order of the server's ids, not the document field order: ids [5,
        /// 9] against document fields 9, 5 give 5 then 9. Ids with no matching document field are
        /// dropped.
        /// </summary>
        private List<IdNamePair> GetFieldFromDocField(int[] arrFields)
        {
            ushort iCurrentIndex = 0;
            ushort iIndex = 0;
            List<IdNamePair> lstArgs = null;
            
            lstArgs = new List<IdNamePair>();

            if (m_arrDocFields != null && arrFields != null)
            {
                for (iCurrentIndex = 0; iCurrentIndex < arrFields.Length; iCurrentIndex++)
                {
                    for (iIndex = 0; iIndex < m_arrDocFields.Length; iIndex++)
                    {
                        if (arrFields[iCurrentIndex] == m_arrDocFields[iIndex].iFieldId)
                        {
                            lstArgs.Add(new IdNamePair(
                                m_arrDocFields[iIndex].iFieldId,
                                m_arrDocFields[iIndex].sFieldName,
                                (object)m_arrDocFields[iIndex].iMasterTypeId));
                            // Stops at the first document field with this id, so a duplicate id
                            // adds only one entry.
                            break;
                        }
                    }
                }
            }
            return lstArgs;
        }

        /// <summary>
        /// Each field uses two grid rows, a 24-unit field row and a 5-unit gap, so field k lands in
        /// row 2k.
        /// </summary>
        private void LoadFields(List<IdNamePair> arrFields)
        {
            ushort iIndex = 0,
                   iGridRow = 0;

            TextBlock txtFieldName = null;
            FOptionControl uctlOption = null;
               
            RowDefinition rowField;
            RowDefinition rowGap;
            for (iIndex = 0; iIndex < arrFields.Count; iIndex++)
            {
                txtFieldName = new TextBlock();
                txtFieldName.Text = arrFields[iIndex].Name;

                uctlOption = new FOptionControl();
                uctlOption.OptionType = OptionControlType.Combo;
                // Tag carries the master type from GetFieldFromDocField, which sets which list the
                // combo offers.
                uctlOption.MasterTypeId = Convert.ToInt32(arrFields[iIndex].Tag);
                // The field id is kept in Tag so GetLinkValues can pair it with the chosen value.
                uctlOption.Tag = arrFields[iIndex].ID;

                rowField = new RowDefinition();
                rowField.Height = new GridLength(24.0);
                rowGap = new RowDefinition();
                rowGap.Height = new GridLength(5.0);

                grdMain.RowDefinitions.Add(rowField);
                grdMain.RowDefinitions.Add(rowGap);

                grdMain.Children.Add(txtFieldName);
                Grid.SetColumn(txtFieldName, 1);
                Grid.SetRow(txtFieldName, iGridRow);

                grdMain.Children.Add(uctlOption);
                Grid.SetColumn(uctlOption, 3);
                Grid.SetRow(uctlOption, iGridRow);

                iGridRow = (ushort)(iGridRow+2);
            }
        }


    }
}
