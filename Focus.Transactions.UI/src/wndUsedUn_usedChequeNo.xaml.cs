/*
 * A popup that lists every cheque number from FromChequeNo to ToChequeNo in a grid and fills in
 * the document number for each cheque found in the usage list that the server returns for
 * AccountId. Callers must set all three properties before the window loads. The Loaded handler
 * builds the columns and fills the rows once, and later changes to the properties are not picked
 * up. The Previous and Next buttons move the grid's start row by one page.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndUsedUn_usedChequeNo.xaml
    /// </summary>
    public partial class wndUsedUn_usedChequeNo : FControls.FPopupWindow
    {
        public int AccountId { get; set; }
        public int FromChequeNo { get; set; }
        public int ToChequeNo { get; set; }
        /// <summary>
        /// These indexes follow the order in which the Loaded handler adds the columns: 0 is the
        /// hidden id column, 1 is the cheque number and 2 is the document number.
        /// </summary>
        int COL_CHEQUENO = 1;
        int COL_DOCNO = 2;

        public wndUsedUn_usedChequeNo()
        {
            InitializeComponent();
        }

        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)//Load grid columns
        {
            FControls.ColumnDetails col = new FControls.ColumnDetails();
            col.HeaderText = "iHeaderId";
            col.Hidden = true;
            grdMain.Columns.Add(col);

            col = new FControls.ColumnDetails();
            col.HeaderText = "Cheque no";
            col.Width = 100;
            col.ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Left;
            grdMain.Columns.Add(col);

            col = new FControls.ColumnDetails();
            col.HeaderText = "Used in Doc no";
            col.Width = 100;
            col.ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Left;
            grdMain.Columns.Add(col);

            grdMain.RefreshGrid();
            SetDataToGrid();
        }

        public void SetDataToGrid()
        {
            global::Focus.Common.DataStructs.IdNamePair[] arrIdName;
            global::Focus.Common.DataStructs.Output output;
            // The reply's data is cast to IdNamePair[]. In each entry, Tag holds a cheque number,
            // ID goes into the hidden column and Name is the document number.
            output = GlobalPref.CallServeRequest(global::Focus.Common.DataStructs.TransMethods.GetAllChequeUsage, AccountId);
            arrIdName = (global::Focus.Common.DataStructs.IdNamePair[])output.ReturnData;
            int i = 0;
            grdMain.CurrentRowIndex = 0;
            // One row is added per number in the range, so From 100 and To 102 gives three rows,
            // and a To below From leaves the grid empty.
            for (int iChequeNo = FromChequeNo; iChequeNo <= ToChequeNo; iChequeNo++)
            {
                grdMain.AddRows(1);
                grdMain.SetCellText(i, COL_CHEQUENO, iChequeNo);
                if (arrIdName != null && arrIdName.Length > 0)
                {
                    for (int j = 0; j < arrIdName.Length; j++)
                    {
                        // Every usage entry is checked for each cheque, so when several entries
                        // match, the last one's ID and Name stay in the row.
                        if (iChequeNo == Convert.ToInt32(arrIdName[j].Tag))
                        {
                            grdMain.SetCellText(i, 0, arrIdName[j].ID);
                            grdMain.SetCellText(i, COL_DOCNO, arrIdName[j].Name);
                        }
                    }
                }
                i++;
            }
        }

        private void btnPrevious_Click(object sender, RoutedEventArgs e)
        {
            if (grdMain.CurrentRowIndex > 0)
            {
                // Steps back one page whenever the start row is past the first row.
                grdMain.CurrentRowIndex -= grdMain.RowsPerPage;
            }
        }

        /// <summary>
        /// Moves forward only while another page starts at or before ToChequeNo. With From 100, To 130,
        /// 10 rows per page and index 20, the test is 130 &lt;= 130, so the page advances.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            if (FromChequeNo + grdMain.CurrentRowIndex + grdMain.RowsPerPage <= ToChequeNo)
            {
                grdMain.CurrentRowIndex += grdMain.RowsPerPage;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
