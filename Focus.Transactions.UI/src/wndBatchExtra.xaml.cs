/*
 * A popup that shows Receipt voucher fields in a grid, ticks the ones already saved as batch
 * requisition fields, and saves the ticked rows back to the server. On load, the server's field
 * list is filtered into m_VoucherFields. The grid columns are then built, with the row count taken
 * from that list, and each row is filled in list order. Saved selections are matched by field id
 * to tick rows and restore their width. Save and load both read cells by column index, so the
 * column order in CreateColumnPOPReqSetting is tied to every GetText and SetCellText call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Focus.Common.DataStructs;
using Focus.RD.DataStructs;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndBatchExtra.xaml
    /// </summary>
    public partial class wndBatchExtra : FControls.FPopupWindow
    {

        /// <summary>
        /// Filtered fields in grid-row order: row i of the grid shows element i of this list.
        /// </summary>
        private List<DocumentField> m_VoucherFields = new List<DocumentField>();
        public wndBatchExtra()
        {
            InitializeComponent();
 
        }


        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            List<DocumentField> m_documentFields = new List<DocumentField>();
            // Asks the server for the other fields of Receipt vouchers and casts the returned data
            // to a DocumentField array.
            m_documentFields = ((DocumentField[])GlobalPref.CallServeRequestRD(RDMethods.RetriveOtherFields, Module.Voucher, (int)VoucherType.Receipt, -1)).ToList();
            for (int iIndex = 0; iIndex < m_documentFields.Count; iIndex++)
            {
                // Keeps a field only when its id is above 1000 and the id does not carry all the
                // DOCROWFLAG bits, nor all the REFDOCFLAG bits. An id above 1000 that contains the
                // full DOCROWFLAG mask is dropped here.
                if(m_documentFields[iIndex].iFieldId > 1000 && (m_documentFields[iIndex].iFieldId & Convert.ToInt32(VTFIELDFLAG.DOCROWFLAG)) != Convert.ToInt32(VTFIELDFLAG.DOCROWFLAG) 
                    && (m_documentFields[iIndex].iFieldId & Convert.ToInt32(VTFIELDFLAG.REFDOCFLAG)) != Convert.ToInt32(VTFIELDFLAG.REFDOCFLAG))

                {
                    m_VoucherFields.Add(m_documentFields[iIndex]);
                }
                else if(m_documentFields[iIndex].iFieldId == (int)VCFVoucherTableFields.VchInRefNo )
                {
                    m_VoucherFields.Add(m_documentFields[iIndex]);
                   
                }
                else if (m_documentFields[iIndex].iFieldId == (int)VCFVoucherTableFields.VchInRefDate)
                {
                    m_VoucherFields.Add(m_documentFields[iIndex]);
                }
            }

            // Must run after the filtering, because the grid's row count is set from
            // m_VoucherFields.Count; the rows are only filled afterwards.
            CreateColumnPOPReqSetting();
            LoadVoucherExtraFields();

            List<IdNamePair> m_availableReqFields = new List<IdNamePair>();
            // Previously saved selections. Each ID is matched against the hidden field-id column,
            // and each Tag holds the saved width.
            m_availableReqFields = ((IdNamePair[])GlobalPref.CallServeRequest(TransMethods.RetriveBatchRequisition).ReturnData).ToList();
            for(int iIndex = 0;iIndex < m_availableReqFields.Count; iIndex++)
            {
                // Linear search over the rows. A saved ID with no matching row is ignored, and
                // only the first matching row is updated.
                for(int jIndex = 0;jIndex < fgReqVoucherExtrafield.GridRows;jIndex++)
                {
                    if(Convert.ToInt32(fgReqVoucherExtrafield.GetText(jIndex,1))
                        == m_availableReqFields[iIndex].ID)
                    {
                        // Column 0 is the Select checkbox and column 3 is the hidden width.
                        // Writing the width here replaces the default of 100.
                        fgReqVoucherExtrafield.SetCellText(jIndex,0,true, true);
                        fgReqVoucherExtrafield.SetCellText(jIndex,3,m_availableReqFields[iIndex].Tag,true);
                        break;
                    }
                }
            }


        }


        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Each ticked row becomes a pair of field id (column 1), data type as text (column 4)
            // and width (column 3) as the tag, the same shape that loading reads back.
            List<IdNamePair> lstSelectedField = new List<IdNamePair>();
            for (int rowIndex = 0; rowIndex < fgReqVoucherExtrafield.GridRows; rowIndex++)

            {
                if (Convert.ToBoolean(fgReqVoucherExtrafield.GetText(rowIndex, 0)))
                {
                    lstSelectedField.Add(new IdNamePair(Convert.ToInt32(fgReqVoucherExtrafield.GetText(rowIndex, 1)), Convert.ToString(fgReqVoucherExtrafield.GetText(rowIndex, 4)), Convert.ToInt32(fgReqVoucherExtrafield.GetText(rowIndex, 3))));

                }
            }
            // This test passes for any count, so an empty selection is still sent to the server.
            if (lstSelectedField.Count >= 0)
            {
                // The window closes only when the server's ReturnData converts to true. Otherwise
                // a message is shown and the window stays open so the user can retry.
                if (Convert.ToBoolean(GlobalPref.CallServeRequest(TransMethods.SaveBatchRequisition,lstSelectedField.ToArray()).ReturnData))
                {
                    this.Close();
                }
                else
                {
                    FControls.FMessageBox.Show("Cannot save the field list", "Batch", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Fills row i from m_VoucherFields[i] and gives every row a width of "100". Loaded later
        /// overwrites that width for rows that match a saved selection.
        /// </summary>
        private void LoadVoucherExtraFields()
        {
            if (m_VoucherFields != null)
            {
                for (int iIndex = 0; iIndex < m_VoucherFields.Count; iIndex++)
                {
                    fgReqVoucherExtrafield.SetCellText(iIndex, 1, m_VoucherFields[iIndex].iFieldId, true);
                    fgReqVoucherExtrafield.SetCellText(iIndex, 2, m_VoucherFields[iIndex].sFieldName, true);
                    fgReqVoucherExtrafield.SetCellText(iIndex, 3, "100", true);
                    fgReqVoucherExtrafield.SetCellText(iIndex, 4, m_VoucherFields[iIndex].iDataTypeId, true);
                }
            }
        }

        /// <summary>
        /// Columns are added in a fixed order: 0 Select, 1 Field Id (hidden), 2 Name (read-only), 3
        /// Width (hidden), 4 Datatype (hidden). Reordering them breaks every index-based cell
        /// access in this class. Only the checkbox is visible and editable.
        /// </summary>
        private void CreateColumnPOPReqSetting()
        {

            fgReqVoucherExtrafield.Columns.Clear();

            FControls.GridColumnDetails SelectCol = new FControls.GridColumnDetails();
            SelectCol.Width = 50;
            SelectCol.HeaderText = "Select";
            SelectCol.Name = "colSelect";
            SelectCol.DataPropertyname = "bStatus";
            SelectCol.DataType = FControls.ColumnDataType.Boolean;
            SelectCol.ColumnType = FControls.GridColumnType.CheckBox;
            SelectCol.Hidden = false;
            SelectCol.ReadOnly = false;
            fgReqVoucherExtrafield.AddColumnToGrid(SelectCol);

            FControls.GridColumnDetails ExtraFieldCol = new FControls.GridColumnDetails();
            ExtraFieldCol.Width = 150;
            ExtraFieldCol.HeaderText = "Field Id";
            ExtraFieldCol.Name = "colFieldId";
            ExtraFieldCol.DataType = FControls.ColumnDataType.Int32;
            ExtraFieldCol.ColumnType = FControls.GridColumnType.NormalText;
            ExtraFieldCol.Hidden = true;
            ExtraFieldCol.ReadOnly = false;

            fgReqVoucherExtrafield.AddColumnToGrid(ExtraFieldCol);

            FControls.GridColumnDetails ExtraFieldName = new FControls.GridColumnDetails();
            ExtraFieldName.Width = 150;
            ExtraFieldName.HeaderText = "Name";
            ExtraFieldName.Name = "colName";
            ExtraFieldName.DataType = FControls.ColumnDataType.String;
            ExtraFieldName.ColumnType = FControls.GridColumnType.NormalText;
            ExtraFieldName.Hidden = false;
            ExtraFieldName.ReadOnly = true;

            fgReqVoucherExtrafield.AddColumnToGrid(ExtraFieldName);

            FControls.GridColumnDetails ExtraFieldWidth = new FControls.GridColumnDetails();
            ExtraFieldWidth.Width = 150;
            ExtraFieldWidth.HeaderText = "Width";
            ExtraFieldWidth.Name = "colWidth";
            ExtraFieldWidth.DataType = FControls.ColumnDataType.Int32;
            ExtraFieldWidth.ColumnType = FControls.GridColumnType.NormalText;
            ExtraFieldWidth.Hidden = true;
            ExtraFieldWidth.ReadOnly = false;

            fgReqVoucherExtrafield.AddColumnToGrid(ExtraFieldWidth);


            FControls.GridColumnDetails ExtraFieldDataType = new FControls.GridColumnDetails();
            ExtraFieldDataType.Width = 150;
            ExtraFieldDataType.HeaderText = "Datatype";
            ExtraFieldDataType.Name = "colDatatype";
            ExtraFieldDataType.DataType = FControls.ColumnDataType.Int32;
            ExtraFieldDataType.ColumnType = FControls.GridColumnType.NormalText;
            ExtraFieldDataType.Hidden = true;
            ExtraFieldDataType.ReadOnly = false;

            fgReqVoucherExtrafield.AddColumnToGrid(ExtraFieldDataType);

            // The row count is fixed to the field count, and users cannot add rows, so rows stay
            // one-to-one with m_VoucherFields.
            fgReqVoucherExtrafield.GridRows = m_VoucherFields.Count;
            fgReqVoucherExtrafield.ShowSerialNumber = true;
            fgReqVoucherExtrafield.AllowUserToAddRows = false;
            fgReqVoucherExtrafield.RowHeaderVisible = true;
            fgReqVoucherExtrafield.DataBind();
        }
    }
}
