/*
 * Shows one product's stock, split by inventory tag, in a three-column grid: a hidden tag id, the
 * tag name and the stock. On load, Grid_Loaded builds the columns. It then calls LoadTagwiseData
 * only when a positive product id was passed and a tag name is configured. LoadTagwiseData fetches
 * the balances from the server, writes the non-zero ones as rows and adds a total row beneath
 * them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Focus.TranSettings.DataStructs;
using Focus.RD.DataStructs;
using Focus.Common.DataStructs;
using Focus.Common.UI;
using Focus.TranSettings.UI;
using Focus.Transactions.DataStructs;
using FControls;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndBalanceByTag.xaml
    /// </summary>
    public partial class wndBalanceByTag : Grid
    {
        /// <summary>
        /// Stays 0 with the parameterless constructor, so Grid_Loaded then builds only the columns
        /// and loads no data.
        /// </summary>
        private int m_iProductId;

        public wndBalanceByTag()
        {
            InitializeComponent();
        }

        public wndBalanceByTag(int iProductId)
        {
            InitializeComponent();

            m_iProductId = iProductId;
        }

        /// <summary>
        /// The columns must exist before LoadTagwiseData writes cells by column index 0 to 2.
        /// </summary>
        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {            
            ColumnDetails col = new ColumnDetails();
            col.HeaderText = "TagId";
            col.Hidden = true;
            grdMain.Columns.Add(col);

            col = new ColumnDetails();
            col.HeaderText = CurrentData.Get().InvTagName;
            col.Width = 100;
            grdMain.Columns.Add(col);

            col = new ColumnDetails();
            col.HeaderText = "Stock";
            col.Width = 80;
            col.ColumnAlignment = ColumnAlignment.RIGHT;
            grdMain.Columns.Add(col);

            grdMain.RefreshGrid();

            // Without both a positive product id and a non-empty tag name, the grid keeps only its
            // headers.
            if (m_iProductId > 0 && String.IsNullOrEmpty(CurrentData.Get().InvTagName) == false)
            {
                LoadTagwiseData(m_iProductId);
            }
        }

        public void LoadTagwiseData(int iProductId)
        {
            TagwiseBalance[] arabalance;
            arabalance = (TagwiseBalance[])GlobalPref.CallServeRequestRD(new object[] { RDMethods.GetStockByTagwise, iProductId, CurrentData.Get().UserId });

            int intRowLoop = 0;

            double dbTotal = 0;

            StaticTextClass dataFormatter = new StaticTextClass();
            RDConversion rdConversion = new RDConversion(GlobalPref.CalType);
            rdConversion.RDPreferenceData = new RDPreferenceData();
            // The numeric separator is switched on only when the Dates preference value equals 1.
            rdConversion.RDPreferenceData.IsNumericSeparator = CurrentData.Get().GetPreferenceValue(PreferenceCategories.Dates, (int)Dates_P.NumericSeparator) == 1 ? true : false;

            dataFormatter.DecimalInColumn = (byte)CurrentData.Get().DecimalInColumn;

            dataFormatter.InsertComma = true;

            // Counts rows actually written, which can differ from intRowLoop because zero-quantity
            // entries add no row.
            int intRow = 0;

            if (arabalance != null)
            {
                for (intRowLoop = 0; intRowLoop < arabalance.Length; intRowLoop++)
                {
                    // Zero-quantity tags are skipped; for example, quantities 5, 0 and 3 give two
                    // rows and a total of 8.
                    if (Convert.ToDecimal(arabalance[intRowLoop].Quantity) != 0.0m)
                    {
                        grdMain.AddRows(1);
                        grdMain.SetCellText(intRow, 0, arabalance[intRowLoop].Id);
                        grdMain.SetCellText(intRow, 1, arabalance[intRowLoop].Name);
                        grdMain.SetCellText(intRow, 2, rdConversion.ApplyNumericProperties(dataFormatter, Sign.Positive, Convert.ToString(arabalance[intRowLoop].Quantity)));
                        
                        dbTotal += Convert.ToDouble(arabalance[intRowLoop].Quantity);
                        intRow++;
                    }
                }

                // The total row goes at index intRow, just after the last data row, with a blank
                // row header in column 0. It is added only when the sum is not zero.
                if (dbTotal != 0.0)
                {
                    grdMain.AddRows(1);

                    ReportRowHeader repRowHeaderTemp = new ReportRowHeader();
                    repRowHeaderTemp.RowType = ReportRowType.Blank;
                    grdMain.SetCellText(intRow, 0, repRowHeaderTemp);
                    grdMain.SetCellText(intRow, 2, rdConversion.ApplyNumericProperties(dataFormatter, Sign.Positive, Convert.ToString(dbTotal)));
                }

                // Reached only when the server returned an array; a null result leaves the grid as
                // it was.
                grdMain.RefreshGrid();
            }
        }
        
    }
}
