/*
 * Edits one TransformData, which describes a value mapping in one of three modes chosen by radio
 * buttons. In Table mode it looks a value up in a server table using a value column and a text
 * column. In Fixed mode it uses value/text pairs typed into a grid. In Trim mode it uses a
 * character range. The constructor builds the grid and loads the table list from the server. The
 * caller can call SetData to show an existing transform, and reads the result with GetData after
 * OK succeeds. ValidateData guards OK, and rb_Checked shows only the panel for the checked mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Focus.Common.DataStructs;
using Focus.RD.DataStructs;
using Focus.Transactions.DataStructs; 

namespace Focus.Transactions.UI
{
    #region "Transform"
    public partial class wndTransform: FControls.FPopupWindow
    {
        private FControls.FTextBox tbFixedValue;

        public wndTransform()
        {
            InitializeComponent();
            LoadGrid();
            LoadTableData();
        }

        #region "Load Data"
        private void LoadTableData()
        {
            ComboData[] cmdData = null;
            // Asks the server for the available tables, which fill cmbTable showing Name with ID
            // as the selected value.
            cmdData = GlobalPref.CallServeRequestRD(RDMethods.Tables, "u", MasterType.SupplierMaster) as ComboData[];
            cmbTable.ItemsSource = cmdData.ToArray();
            cmbTable.DisplayMemberPath = "Name";
            cmbTable.SelectedValuePath = "ID";
        }

        private void LoadGrid()
        {
            // Column 0 holds the value and column 1 its text, and GetData and ValidateData read
            // the cells by these indexes.
            FControls.GridColumnDetails gridCol = new FControls.GridColumnDetails();
            gridCol.HeaderText = "Value";
            gridCol.Width = 140;
            gridCol.Frozen = false;
            m_fGrd.AddColumnToGrid(gridCol);
            gridCol = new FControls.GridColumnDetails();
            gridCol.HeaderText = "Text";
            gridCol.Width = 140;
            gridCol.Frozen = false;
            m_fGrd.AddColumnToGrid(gridCol);
            // The grid always keeps one trailing row for new input, and ValidateData, GetData and
            // SetData all treat the last row as that empty entry row.
            m_fGrd.GridRows = 1;
            this.m_fGrd.DataBind();
        }

        #endregion



        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // When validation fails, the dialog simply stays open; only the Trim checks explain
            // why with a message.
            if (ValidateData())
                this.DialogResult = true;

        }

        private void bntCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private bool ValidateData()
        {
            if (rbTable.IsChecked == true)
            {
                if (cmbTable.SelectedItem == null)
                    return false;
            }
            else if (rbFixed.IsChecked == true)
            {
                // A single row means only the empty entry row is present, so no pair has been
                // entered.
                if (m_fGrd.GridRows == 1)
                    return false;
                // Every row except the trailing entry row needs both cells filled; with GridRows
                // 3, rows 0 and 1 are checked.
                for (int i = 0; i < m_fGrd.GridRows - 1; i++)
                {
                    if ((object)m_fGrd.GetText(i, 0) == null || (object)m_fGrd.GetText(i, 1) == null)
                        return false;
                }
            }
            else
            {
                // When neither Table nor Fixed is checked, the Trim fields are validated.
                if (txtFromChar.Text.Trim() == "" || txtToChar.Text.Trim() == "")
                    return false;
                // Pasted text or text beyond the int range does not parse and is rejected here.
                int iFrom, iTo;
                if (!int.TryParse(txtFromChar.Text, out iFrom) || !int.TryParse(txtToChar.Text, out iTo) || iFrom < 0 || iTo < 0)
                {
                    txtToChar.Text = "";
                    txtFromChar.Text = "";
                    FControls.FMessageBox.Show("Enter only positive values", "", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
                    return false;
                }
                // Equal positions pass, while From 5 and To 3 fail and clear only the To box.
                if (iTo < iFrom)
                {
                    txtToChar.Text = "";
                    FControls.FMessageBox.Show("To charecter must be greater than from character", "", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
                    return false;
                }

            }
            return true;
        }

        private void rb_Checked(object sender, RoutedEventArgs e)
        {
            // The handler does nothing until all three panels exist, so a Checked event raised
            // before they are assigned is ignored.
            if (grdTable != null && grdFixed != null && grdTrim != null)
            {
                if ((sender as RadioButton).Name.ToString() == "rbTable")
                {
                    grdTable.Visibility = System.Windows.Visibility.Visible;
                    grdTrim.Visibility = System.Windows.Visibility.Collapsed;
                    grdFixed.Visibility = System.Windows.Visibility.Collapsed;
                }
                else if ((sender as RadioButton).Name.ToString() == "rbFixed")
                {
                    grdTable.Visibility = System.Windows.Visibility.Collapsed;
                    grdFixed.Visibility = System.Windows.Visibility.Visible;
                    grdTrim.Visibility = System.Windows.Visibility.Collapsed;
                }
                else if ((sender as RadioButton).Name.ToString() == "rbTrim")
                {
                    grdTable.Visibility = System.Windows.Visibility.Collapsed;
                    grdFixed.Visibility = System.Windows.Visibility.Collapsed;
                    grdTrim.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        private void cmbTable_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Builds a select over the chosen table's name and sends it as a Schema request, which
            // returns the table's columns as IdNamePair with the data type in Tag.
            string query = string.Format("select * from {0}", (cmbTable.SelectedItem as ComboData).Name.ToString());
            List<IdNamePair> lstitems = new List<IdNamePair>();
            lstitems.AddRange((IdNamePair[])GlobalPref.CallServeRequestRD(RDMethods.Schema, query, ""));
            // Only Int or Long columns are offered as the value field, and only String columns as
            // the text field, by comparing Tag's text with the enum names.
            cmbValField.ItemsSource = lstitems.Where(p => p.Tag.ToString() == MasterDataType.Int.ToString() || p.Tag.ToString() == MasterDataType.Long.ToString()).ToArray();
            cmbValField.DisplayMemberPath = "Name";
            cmbValField.SelectedValuePath = "ID";
            cmbTxtField.ItemsSource = lstitems.Where(p => p.Tag.ToString() == MasterDataType.String.ToString()).ToArray();
            cmbTxtField.DisplayMemberPath = "Name";
            cmbTxtField.SelectedValuePath = "ID";
        }

        private void txtFromChar_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled blocks the whole typed text, so a composition like "5a" is refused
            // entirely.
            e.Handled = !TextBoxTextAllowed(e.Text);
        }

        private bool TextBoxTextAllowed(string strText)
        {
            return Array.TrueForAll<char>(strText.ToCharArray(), c => char.IsDigit(c) || char.IsControl(c));
        }

        /// <summary>
        /// The radio button is picked by the enum's integer value, so the order of grpFormatType's
        /// children must follow TransformType's order.
        /// </summary>
        public void SetData(TransformData objTransform)
        {
            (grpFormatType.Children[(int)objTransform.TransformType] as RadioButton).IsChecked = true;
            if (objTransform.TransformType == TransformType.Table)//Table
            {
                cmbTable.SelectedValue = objTransform.Table;
                cmbValField.SelectedValue = objTransform.ValueField;
                cmbTxtField.SelectedValue = objTransform.TextField;
            }
            else if (objTransform.TransformType == TransformType.Fixed)// Fixed
            {
                int iCnt = m_fGrd.GridRows;
                for (int i = 0; i < iCnt; i++)
                    m_fGrd.DeleteRow(i);
                // The loop runs one past the last pair, so two pairs give three rows, the last
                // being the empty entry row.
                for (int i = 0; i <= objTransform.FixedData.Length; i++)
                    m_fGrd.AddRowToGrid();
                for (int i = 0; i < objTransform.FixedData.Length; i++)
                {
                    // Name goes into column 0 and Tag into column 1, the same mapping GetData
                    // reads back.
                    m_fGrd.SetCellText(i, 0, objTransform.FixedData[i].Name, true);
                    m_fGrd.SetCellText(i, 1, objTransform.FixedData[i].Tag.ToString(), true);
                }
            }
            else if (objTransform.TransformType == TransformType.Trim)//Trim
            {
                txtFromChar.Text = objTransform.FromCharPosition.ToString();
                txtToChar.Text = objTransform.ToCharPosition.ToString();
            }
        }

        public TransformData GetData()
        {
            TransformData objTransform = new TransformData();
            // The mode comes from the checked radio's Tag rather than its position; with none
            // checked, TransformType keeps its default value.
            for (int i = 0; i < grpFormatType.Children.Count; i++)
            {
                if ((grpFormatType.Children[i] as RadioButton).IsChecked == true)
                    objTransform.TransformType = (TransformType)Convert.ToInt32((grpFormatType.Children[i] as RadioButton).Tag);
            }
            switch (objTransform.TransformType)
            {
                //Table
                case TransformType.Table:
                    objTransform.Table = Convert.ToInt32(cmbTable.SelectedValue);
                    objTransform.TextField = Convert.ToInt32(cmbTxtField.SelectedValue);
                    objTransform.ValueField = Convert.ToInt32(cmbValField.SelectedValue);
                    break;
                //Fixed
                case TransformType.Fixed:
                    List<IdNamePair> items = new List<IdNamePair>();

                    // The trailing entry row is skipped, and each row's column 0 becomes Name and
                    // column 1 becomes Tag.
                    for (int i = 0; i < m_fGrd.GridRows - 1; i++)
                        items.Add(new IdNamePair() { Name = m_fGrd.GetText(i, 0).ToString(), Tag = m_fGrd.GetText(i, 1).ToString() });
                    objTransform.FixedData = items.ToArray();

                    break;
                //Trim
                case TransformType.Trim:
                    // These conversions rely on ValidateData having already confirmed that both
                    // boxes hold non-negative integers.
                    objTransform.FromCharPosition = Convert.ToInt32(txtFromChar.Text);
                    objTransform.ToCharPosition = Convert.ToInt32(txtToChar.Text);
                    break;
            }
            return objTransform;
        }
    }



    #endregion
}
