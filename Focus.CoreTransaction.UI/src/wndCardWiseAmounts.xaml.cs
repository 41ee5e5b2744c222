/*
 * Shows card-wise amounts for one transaction so they can be checked against entered amounts. The
 * constructor stores the transaction id, EOD type, code and voucher type. DatagridColumns then
 * builds five columns and asks the server for card movements, adding the session's user, outlet
 * and counter ids. Returned rows are merged per card name and type with their CardAmount summed.
 * The user types into Amount, and leaving that cell writes CardAmount minus Amount into
 * DiffAmount. Nothing is returned to the caller; Close only closes the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Focus.CoreTransaction.DataStructs;
using Focus.Conn;
using Focus.Common.DataStructs;
using CommonUI = Focus.Common.DataStructs;
using FocusWpfControls;

namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for wndCardWiseAmounts.xaml
    /// </summary>
    public partial class wndCardWiseAmounts : FocusWpfControls.FocusWindow
    {
        /// <summary>
        /// Constructor arguments kept only to be passed as request parameters in DatagridColumns.
        /// </summary>
        long iOpenTransId;Boolean m_bEODType;int m_iCode;int m_iVocherType;
        public wndCardWiseAmounts(long iTransId, Boolean bEodType, int iCode, int iVoucherType)
        {
            InitializeComponent();
            iOpenTransId = iTransId;
            m_bEODType = bEodType;
            m_iVocherType = iVoucherType;
            m_iCode = iCode;
            // Must run after the fields above are assigned, because the server request reads them.
            DatagridColumns();
        }
        public void DatagridColumns()
        {
            try
            {
                // Clearing first stops a second call from adding duplicate columns. The order of
                // the Add calls sets the column indexes that fgrdCardWiseAmount_CellLeave uses.
                fgrdCardWiseAmount.Columns.Clear();

                FControls.GridColumnDetails oColCardType = new FControls.GridColumnDetails
                {
                    HeaderText = GlobalPref.GetResourceValueResx("grdCardType_cwa").ToString(),
                    Name = "colCardType",
                    Width = 150,
                    DataPropertyname = "CardType",
                    ColumnType = FControls.GridColumnType.Text,ReadOnly = true,
                    DataType = FControls.ColumnDataType.String,
                };
                fgrdCardWiseAmount.Columns.Add(oColCardType);

                FControls.GridColumnDetails oColCardName = new FControls.GridColumnDetails
                {
                    HeaderText = GlobalPref.GetResourceValueResx("grdCardName_cwa").ToString(),
                    Name = "colCardName",
                    Width = 150,
                    DataPropertyname = "CardName",
                    ReadOnly = true,
                    ColumnType = FControls.GridColumnType.Text,
                    DataType = FControls.ColumnDataType.String
                };
                fgrdCardWiseAmount.Columns.Add(oColCardName);
                
                // Column index 2, holding the read-only server total that the difference is taken
                // from.
                FControls.GridColumnDetails oColCardAmount = new FControls.GridColumnDetails
                {
                    HeaderText = GlobalPref.GetResourceValueResx("grdCardAmount_cwa").ToString(),
                    Name = "colCardAmount",
                    Width = 150,
                    DataPropertyname = "CardAmount",
                    ReadOnly = true,
                    ColumnType = FControls.GridColumnType.Numeric,
                    DataType = FControls.ColumnDataType.Numeric,
                    ColumnAlignment = CommonUI.ColumnAlignment.Center,
                    ShowTotal = true
                };
                fgrdCardWiseAmount.Columns.Add(oColCardAmount);
                
                // Column index 3, the only editable column. Leaving it triggers the difference
                // calculation.
                FControls.GridColumnDetails oColAmount = new FControls.GridColumnDetails
                {
                    HeaderText = GlobalPref.GetResourceValueResx("grdAmount_cwa").ToString(),
                    Name = "colAmount",
                    Width = 150,
                    DataPropertyname = "Amount",
                    ReadOnly = false,
                    ColumnType = FControls.GridColumnType.Numeric,
                    DataType = FControls.ColumnDataType.Numeric,
                    ColumnAlignment = CommonUI.ColumnAlignment.Center,
                    ShowTotal = true
                };
                fgrdCardWiseAmount.Columns.Add(oColAmount);

                // Column index 4, filled by fgrdCardWiseAmount_CellLeave.
                FControls.GridColumnDetails oColDiffAmount = new FControls.GridColumnDetails
                {
                    HeaderText = GlobalPref.GetResourceValueResx("grdDiffAmount_cwa").ToString(),
                    Name = "colDiffAmount",
                    Width = 150,
                    DataPropertyname = "DiffAmount",
                    ReadOnly = true,
                    ColumnType = FControls.GridColumnType.Numeric,
                    DataType = FControls.ColumnDataType.Numeric,
                    ColumnAlignment = CommonUI.ColumnAlignment.Center,
                    ShowTotal = true
                };
                fgrdCardWiseAmount.Columns.Add(oColDiffAmount);
                
                // The positional parameters follow the method id in a fixed order: EOD type, user,
                // outlet, counter, transaction id, code, voucher type.
                Output objResult = Connection.CallServeRequest(ServiceType.CoreTransaction, new Object[] { CoreTransactionsMethods.GetMovementsInCardWise, m_bEODType, GlobalPref.UserId, GlobalPref.OutletID, GlobalPref.CounterID, iOpenTransId, m_iCode ,m_iVocherType});
                // A null result or an empty list leaves the grid with columns but no rows.
                if (objResult.ReturnData != null)
                {
                    List<CardWiseAmount> objList = (List<CardWiseAmount>)objResult.ReturnData;
                    if (objList.Count() > 0)
                    {
                        // Merges rows sharing a card name and type. For example, two Visa/Credit
                        // rows of 100 and 50 become one row with CardAmount 150. Amount and
                        // DiffAmount are not set here.
                        List<CardWiseAmount> lstNew = objList.GroupBy(t => new { t.CardName,t.CardType })
                                              .Select(grp => new CardWiseAmount()
                                              {
                                                  CardType = grp.Key.CardType ,
                                                  CardName = grp.Key.CardName,
                                                  CardAmount = grp.Sum(t => t.CardAmount),
                                              }).ToList<CardWiseAmount>();
                        fgrdCardWiseAmount.DataSource= lstNew.OfType<CardWiseAmount>().ToArray<CardWiseAmount>();

                    }
                }
            }
            catch (Exception)
            {
                // Any failure is swallowed, so the window opens with whatever columns and rows
                // were set up before the error.
                return;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void fgrdCardWiseAmount_CellLeave(object sender, FControls.FGrid.CellLeaveEventArgs e)
        {
            // Only leaving the Amount column (index 3) recomputes the difference.
            if (e.ColumnIndex == 3)
            {
                decimal iDifAmount = 0;
                // CardAmount minus the entered Amount, both read as grid text. With CardAmount 150
                // and Amount 120 this gives 30.
                iDifAmount = Convert.ToDecimal(fgrdCardWiseAmount.GetText(e.RowIndex, 2)) - Convert.ToDecimal(fgrdCardWiseAmount.GetText(e.RowIndex, 3));
                fgrdCardWiseAmount.SetCellText(e.RowIndex, 4, iDifAmount, true);
            }
        }
    }
}
