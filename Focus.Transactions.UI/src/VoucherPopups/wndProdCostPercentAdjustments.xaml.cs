/*
 * Shows a grid of production output products so the user can edit each product's cost percentage,
 * and returns the edited rows only when they add up to exactly 100. The caller sets
 * lstCostPercentageData before the window loads. The Loaded handler builds the columns and binds
 * that list. The OK handler totals the edited column and rejects any total other than 100;
 * otherwise it replaces lstCostPercentageData with the grid's rows and closes with DialogResult
 * true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using FControls;
using Focus.Common.DataStructs;
using Focus.MRP.DataStructs;

namespace Focus.Transactions.UI.VoucherPopups
{
    /// <summary>
    /// Interaction logic for wndProdCostPercentAdjustments.xaml
    /// </summary>
    public partial class wndProdCostPercentAdjustments : FPopupWindow
    {
        /// <summary>
        /// This is both the input and the output of the dialog. It must be non-null before Loaded
        /// runs, because the grid binds to its array. After a successful OK it holds the rows read
        /// back from the grid.
        /// </summary>
        public List<ProdOutPutCostingPerData> lstCostPercentageData { get; set; }

        public wndProdCostPercentAdjustments()
        {
            InitializeComponent();
        }

        #region loading

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            CreateCostPerGridColumns();
        }

        /// <summary>  Create columns in cost percentage grid dynamically  </summary>
        private void CreateCostPerGridColumns()
        {

            GridColumnDetails col;

            // Columns bind by property name, and OK later reads cells by the column Name values,
            // so colProductId and colCostPerModified must keep these names.
            col = new GridColumnDetails();
            col.Frozen = false;
            col.DataPropertyname = "iProductId";
            col.DataType = ColumnDataType.NumericType;
            col.HeaderText = "iProductId";
            col.Name = "colProductId";
            col.Hidden = true;
            fgCostPercentages.AddColumnToGrid(col);


            col = new GridColumnDetails();
            col.Frozen = false;
            col.DataPropertyname = "sProductName"; ;
            col.DataType = ColumnDataType.TextType;
            col.HeaderText = "Product Name";
            col.Name = "colProductName";
            col.Width = 150; col.Hidden = false;
            col.ReadOnly = true;
            fgCostPercentages.AddColumnToGrid(col);

            col = new GridColumnDetails();
            col.Frozen = false;
            col.DataPropertyname = "sProductCode";
            col.DataType = ColumnDataType.TextType;
            col.HeaderText = "Product Code";
            col.Name = "colProductCode";
            col.ReadOnly = true;
            col.Width = 150; col.Hidden = false;
            fgCostPercentages.AddColumnToGrid(col);

            col = new GridColumnDetails();
            col.Frozen = false;
            col.DataPropertyname = "bMainOutPut";
            col.DataType = ColumnDataType.BooleanType;
            col.ColumnType = GridColumnType.CheckBox;
            col.HeaderText = "Main Output";
            col.Name = "colMainProduct";
            col.ReadOnly = true;
            col.Hidden = false;
            fgCostPercentages.AddColumnToGrid(col);

            // Cost Percentage is the only visible column not marked read-only, so this is where
            // the user edits; the original value sits in a hidden column beside it.
            col = new GridColumnDetails();
            col.Frozen = false;
            col.DataPropertyname = "dCostPercentageMod";
            col.DataType = ColumnDataType.DecimalType;
            col.ColumnType = GridColumnType.text;
            col.HeaderText = "Cost Percentage";
            col.Name = "colCostPerModified";
            col.Width = 150; col.Hidden = false;
            fgCostPercentages.AddColumnToGrid(col);

            col = new GridColumnDetails();
            col.Frozen = false;
            col.DataPropertyname = "dCostPercentageOrg"; ;
            col.DataType = ColumnDataType.DecimalType;
            col.HeaderText = "Cost Percentage Original";
            col.Name = "colCostPerOriginal";
            col.Hidden = true;
            fgCostPercentages.AddColumnToGrid(col);


            // Binding happens after every column exists, so each column maps onto the
            // ProdOutPutCostingPerData property named in its DataPropertyname.
            fgCostPercentages.DataSource = (lstCostPercentageData.ToArray());

        }

        #endregion loading

        #region Events


        private void btnOk_Click(object sender, RoutedEventArgs e)
        {

            Decimal costPerTotal = 0;

            // Rows whose hidden product id is not positive are left out of the total. For example,
            // modified percentages of 60 and 40 on two product rows give 100 and pass, while 60
            // and 39.5 give 99.5 and are rejected.
            for (int iRow = 0; iRow < fgCostPercentages.GridRows; iRow++)
            {
                if (Convert.ToInt32(fgCostPercentages.GetText(iRow, "colProductId")) > 0)
                {
                    costPerTotal += Convert.ToDecimal(fgCostPercentages.GetText(iRow, "colCostPerModified"));
                }
            }

            // The comparison is exact on decimal, so 99.99 also fails; the window stays open for
            // another edit.
            if (costPerTotal != 100)
            {
                FMessageBox.Show("Total Cost Percentage should be 100%", "Focus9", MessageBoxButton.OK);
                return;
            }

            // The grid's data source is read back as an array and filtered to
            // ProdOutPutCostingPerData items, so the caller gets the rows as the grid holds them.
            lstCostPercentageData = ((object[])fgCostPercentages.DataSource).OfType<ProdOutPutCostingPerData>().ToList();

            DialogResult = true;
            Close();
        }

        #endregion Events



    }//Class
}//NameSpace
