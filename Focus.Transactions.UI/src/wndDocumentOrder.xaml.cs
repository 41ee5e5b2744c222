/*
 * Lets the user set the order of voucher types by placing each one in a numbered grid row. The
 * constructor adds the single voucher column and then loads the stored order, which needs that
 * column to exist first. m_lstVouchers holds pairs of row index and voucher type. It is filled
 * from the stored order, updated by the cell-leave handler as the user picks types, and sent whole
 * to the server on Save.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Focus.TranSettings.DataStructs;
using FControls;

using Focus.Common.DataStructs;
using Focus.Common.UI;
namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndDocumentOrder.xaml
    /// </summary>
    public partial class wndDocumentOrder : FPopupWindow
    {
        /// <summary>
        /// ID is the grid row index and Value is the voucher type id, one entry per row; the
        /// cell-leave handler rejects a type that another row already holds.
        /// </summary>
        List<IdValuePair> m_lstVouchers = new List<IdValuePair>();

        public wndDocumentOrder()
        {
            InitializeComponent();
           
            AddColumnToFgrid();
            SetData();

           
        }

        /// <summary>
        /// To Add Column of VoucherType to fgrdVouchers
        /// </summary>

        private void AddColumnToFgrid()
        {
            // The combo lists voucher types from a table for the current company and language,
            // showing sName and storing iVoucherType as the cell value.
            FControls.GridColumnDetails oVoucher = new FControls.GridColumnDetails();
            oVoucher.HeaderText = "Voucher Type";
            oVoucher.OptType = OptionControlType.Table;
            oVoucher.ColumnType = GridColumnType.MasterCombo;
            oVoucher.TableView = FConvert.GetVoucherTable(CurrentData.get().CompanyId, CurrentData.get().LanguageId);
            oVoucher.DisplayColumn = "sName";
            oVoucher.PrimaryColumn = "iVoucherType";
            oVoucher.Frozen = false;            
            oVoucher.Width = 300;
            fgrdVouchers.AddColumnToGrid(oVoucher);

            // The grid starts with five rows, and users can add and delete rows; SetData widens
            // the grid when the stored indexes go higher.
            fgrdVouchers.GridRows = 5;
            fgrdVouchers.ShowSerialNumber = true;
            fgrdVouchers.AllowUserToAddRows = true;
            fgrdVouchers.AllowUserToDeleteRows = true;
            fgrdVouchers.RowHeaderVisible = true;
            fgrdVouchers.CellSelection=true;
            fgrdVouchers.DataBind();
        }

        /// <summary>
        /// To Set Data in fgrdVouchers if any data present to set.
        /// </summary>

        private void SetData()
        {
            List<IdValuePair> lstData =GlobalPref.CallServeRequest(TransMethods.FetchDocOrder,GlobalPref.LogId).ReturnData as List<IdValuePair>;

            if (lstData != null && lstData.Count > 0)
            {                
                // The grid grows to hold the highest stored row index, then rows 0 to GridRows-1 are filled.
                int iRows = lstData.Max(a => Convert.ToInt32(a.ID)) + 1;
                if (iRows > fgrdVouchers.GridRows)
                {
                    fgrdVouchers.GridRows = iRows;
                    fgrdVouchers.DataBind();
                }
                // Example: stored IDs 0, 2 and 7 give iRows 8, so the grid grows from 5 to 8 rows;
                // rows 0, 2 and 7 are filled and the others stay empty.
                for (int i = 0; i < fgrdVouchers.GridRows; i++)
                {                    
                    var oData = lstData.Where(a => a.ID == i).Select(a=>a);
                    if (oData != null && oData.Count() > 0)
                    {
                        fgrdVouchers.SetCellText(oData.FirstOrDefault().ID, 0, oData.FirstOrDefault().Value,true); //setting Data in grid
                        // Loaded pairs are copied into m_lstVouchers so that an unchanged order
                        // can be saved and the duplicate check can see them.
                        m_lstVouchers.Add(new IdValuePair(oData.FirstOrDefault().ID,oData.FirstOrDefault().Value));
                    }
                }
            }
        }

        /// <summary>
        /// Saving Order of vouchers if any changes is done.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            string sMessage = "Data saved successfully";
            if (m_lstVouchers != null)
            {
                // The whole list goes to the server with the log id, and any non-empty text in
                // ReturnData replaces the success message.
                Output oOut=GlobalPref.CallServeRequest(TransMethods.SaveDocOrder, m_lstVouchers,GlobalPref.LogId);
                if (!string.IsNullOrEmpty(Convert.ToString(oOut.ReturnData)))
                {
                    sMessage = Convert.ToString(oOut.ReturnData);
                }
            }
            else
            {
                sMessage = "No voucher selected to save";
            }
            FMessageBox.Show( sMessage);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// To check row index if voucher is entered prefferentially.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void fgrdVouchers_CellLeave(object sender, FGrid.CellLeaveEventArgs e)
        {
            int iVoucher = 0;
           
            bool bValue = false;
            // Column 0 is the only column and holds the selected voucher type id.
            iVoucher = Convert.ToInt32(fgrdVouchers.GetValue(e.RowIndex, 0)); //current Voucher Selected in grid.

            if (m_lstVouchers != null)
            {
                // Example: row 3 picks voucher type 12 while the list already has row 1 with 12.
                // The match on another row clears row 3's cell and shows the warning, and the list
                // is left as it was.
                for (int i = 0; i < m_lstVouchers.Count; i++)
                {
                    if (iVoucher == Convert.ToInt32(m_lstVouchers[i].Value) && e.RowIndex != m_lstVouchers[i].ID)    //To check vouchertype already selected in another row.
                    {
                        bValue = true;
                        break;
                    }
                }
            }
            if (bValue)
            {
                fgrdVouchers.SetCellText(e.RowIndex, 0, "", true);
                 FMessageBox.Show("One voucher type can select only once in grid", "warning", MessageBoxButton.OK,MessageBoxImage.Warning);
                return;
            }
           

            bValue = m_lstVouchers.Where(a => (Convert.ToInt32(a.ID)) == e.RowIndex).Count() > 0; //To check rowindex is already in list
            
            // A new row with a chosen type is appended. A row already in the list has its type
            // replaced, including with 0 when the cell is cleared, and a new row with no type adds
            // nothing.
            if (iVoucher > 0 && !bValue)
            {
                m_lstVouchers.Add(new IdValuePair(e.RowIndex, iVoucher));
            }
            else
            {
                IdValuePair oPair = m_lstVouchers.FirstOrDefault(a => Convert.ToInt32(a.ID) == e.RowIndex);
                if (oPair != null)
                {
                    oPair.Value = iVoucher;
                }
            }
        }       
    }
}
