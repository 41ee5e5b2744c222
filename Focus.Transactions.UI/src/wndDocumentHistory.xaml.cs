/*
 * Popup window for a document history view, with OK and Cancel buttons that close it. It also has
 * a routine that lays out a four-row grid with a hidden body id column plus created-on, created-by
 * and last-modified columns. The grid gets its columns and rows only when
 * CreateDocumentHistoryGrid runs.
 */
using FControls;
using Focus.Common.DataStructs;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndDocumentHistory.xaml
    /// </summary>
    public partial class wndDocumentHistory : FPopupWindow
    {
        public wndDocumentHistory()
        {
            InitializeComponent();
        }

        private void CustomWindow_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // The box offers only an OK button, and the window closes when OK comes back.
            if (MessageBox.Show("Ok", "Information", MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK) == MessageBoxResult.OK)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Adds the columns and binds the grid. Every column is read-only, while the grid itself
        /// still lets users add rows.
        /// </summary>
        private void CreateDocumentHistoryGrid()
        {
            // Adding Hidden Column to fgDocHistory for BodyId
            FControls.GridColumnDetails oHiddenColDetail = new FControls.GridColumnDetails();
            // The hidden BodyId column keeps each row's id bound next to the visible columns
            // without showing it.
            oHiddenColDetail.DataType = ColumnDataType.Integer;
            oHiddenColDetail.Hidden = true;
            oHiddenColDetail.HeaderText = "BodyId";
            oHiddenColDetail.DataPropertyname = "BodyId";
            oHiddenColDetail.Name = "BodyId";
            oHiddenColDetail.ReadOnly = true;
            fgDocHistory.AddColumnToGrid(oHiddenColDetail);

            // Adding Created on column to fgDocHistory for Created On
            FControls.GridColumnDetails oCreatedOnColDetail = new FControls.GridColumnDetails();
            // Both date columns use the Date column type instead of setting a DataType, as the id
            // and name columns do.
            oCreatedOnColDetail.ColumnType = GridColumnType.Date;
            oCreatedOnColDetail.HeaderText = "Created On";
            oCreatedOnColDetail.DataPropertyname = "CreatedOn";
            oCreatedOnColDetail.Width = 150;
            oCreatedOnColDetail.Name = "CreatedOn";
            oCreatedOnColDetail.ReadOnly = true;
            fgDocHistory.AddColumnToGrid(oCreatedOnColDetail);

            // Adding Created by column to fgDocHistory for Createby
            FControls.GridColumnDetails oCreatedByColDetail = new FControls.GridColumnDetails();
            oCreatedByColDetail.HeaderText = "Created By";
            oCreatedByColDetail.DataType = ColumnDataType.String;
            // DataPropertyname must match the bound item's property name exactly, including the
            // lower-case b in Createdby.
            oCreatedByColDetail.DataPropertyname = "Createdby";
            oCreatedByColDetail.Width = 180;
            oCreatedByColDetail.Name = "Createdby";
            oCreatedByColDetail.ReadOnly = true;
            fgDocHistory.AddColumnToGrid(oCreatedByColDetail);

            // Adding Modified On column to fgDocHistory for Modified On
            FControls.GridColumnDetails oModifiedOnColDetails = new FControls.GridColumnDetails();
            oModifiedOnColDetails.ColumnType = GridColumnType.Date;
            oModifiedOnColDetails.HeaderText = "Last Modified On";
            oModifiedOnColDetails.DataPropertyname = "LastModified";
            oModifiedOnColDetails.Width = 150;
            oModifiedOnColDetails.Name = "LastModified";
            oModifiedOnColDetails.ReadOnly = true;
            fgDocHistory.AddColumnToGrid(oModifiedOnColDetails);
            
            //Loading Grid with configuration
            fgDocHistory.RowHeaderVisible = true;
            fgDocHistory.ShowSerialNumber = true;
            fgDocHistory.CellLeave += new FGrid.CellLeaveEventHandler(fgDocHistory_CellLeave);

            // Four rows are bound up front, and AllowUserToAddRows lets the grid grow past them.
            fgDocHistory.AllowUserToAddRows = true;
            fgDocHistory.GridRows = 4;
            fgDocHistory.DataBind();
        }

        void fgDocHistory_CellLeave(object Sndr, FGrid.CellLeaveEventArgs e)
        {
        }

        private void btnCustomize_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
