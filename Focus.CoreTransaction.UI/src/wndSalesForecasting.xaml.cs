/*
 * Builds a sales forecasting panel hosted in a WPF Grid. Three combo boxes are filled with
 * resource-based choices for year, period and basis, and a grid control is given its column layout
 * and seeded with one default record. BindComboValue fills the combos. BindSalesForecasting sets
 * up the grid and ends by calling RefreshGrid, so the data source is assigned only after every
 * column is added and DataBind has run. The two button handlers each open a separate window
 * modally.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using System.Windows.Media.Animation;
using Focus.CoreTransaction.DataStructs;
using FControls;
using Focus.Common.DataStructs;
namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for wndSalesForecasting.xaml
    /// </summary>
    public partial class wndSalesForecasting : Grid
    {
        public wndSalesForecasting()
        {
            // Creates the XAML-named controls, such as cmbYear and fgrdSalesForecasting; the
            // binding methods need them to exist.
            InitializeComponent();
        }
        #region DataBinding

        /// <summary>
        /// Item type for the combo boxes. The DisplayMemberPath and SelectedValuePath strings below
        /// name its properties, so renaming a property means changing those strings too.
        /// </summary>
        public class BindIDName
        {
            public int ID { get; set; }
            public String Name { get; set; }
        }
        /// <summary>
        /// Backing arrays for the combo boxes; they stay null until BindComboValue runs.
        /// </summary>
        BindIDName[] objYear;
        BindIDName[] objPeriod;
        BindIDName[] objBasedOn;
        private void BindComboValue()
        {
            // Names are read by resource key through GlobalPref.GetResourceValueResx. Each entry
            // is created with ID 0, so entries differ only by Name and position.
            objYear = new BindIDName[]
            {
                new BindIDName() { ID=0, Name=GlobalPref.GetResourceValueResx("cmbThisYear").ToString() },
                new BindIDName() { ID=0, Name=GlobalPref.GetResourceValueResx("cmbNextYear").ToString() }
                };
            // Thirteen entries: the full-year choice at index 0, then the months in calendar
            // order, so a month's index equals its month number (January at 1, December at 12).
            objPeriod = new BindIDName[]
            {
                new BindIDName() { ID=0, Name=GlobalPref.GetResourceValueResx("cmbFullYear").ToString() },
                new BindIDName() { ID=0, Name=GlobalPref.GetResourceValueResx("January").ToString() },
                new BindIDName() { ID=0, Name=GlobalPref.GetResourceValueResx("February").ToString() },
                new BindIDName() { ID=0, Name=GlobalPref.GetResourceValueResx("March").ToString() },
                new BindIDName() { ID=0, Name=GlobalPref.GetResourceValueResx("April").ToString() },
                new BindIDName() { ID=0, Name=GlobalPref.GetResourceValueResx("May").ToString() },
                new BindIDName() { ID=0, Name=GlobalPref.GetResourceValueResx("June").ToString() },
                new BindIDName() { ID=0, Name=GlobalPref.GetResourceValueResx("July").ToString() },
                new BindIDName() { ID=0, Name=GlobalPref.GetResourceValueResx("August").ToString() },
                new BindIDName() { ID=0, Name=GlobalPref.GetResourceValueResx("September").ToString() },
                new BindIDName() { ID=0, Name=GlobalPref.GetResourceValueResx("October").ToString() },
                new BindIDName() { ID=0, Name=GlobalPref.GetResourceValueResx("November").ToString() },
                new BindIDName() { ID=0, Name=GlobalPref.GetResourceValueResx("December").ToString() },
                };
            objBasedOn = new BindIDName[]
                {
                 new BindIDName() { ID=0, Name=GlobalPref.GetResourceValueResx("cmbQuantity").ToString() },
                new BindIDName() { ID=0, Name=GlobalPref.GetResourceValueResx("cmbValue").ToString() }
                };

            // Each combo gets ToArray's new array holding the same item objects, so later
            // replacing an element of the field array does not change the list shown.
            cmbBasedOn.ItemsSource = objBasedOn.ToArray();
            cmbBasedOn.DisplayMemberPath = "Name";
            cmbBasedOn.SelectedValuePath = "ID";

            cmbPeriod.ItemsSource = objPeriod.ToArray();
            cmbPeriod.DisplayMemberPath = "Name";
            cmbPeriod.SelectedValuePath = "ID";

            cmbYear.ItemsSource = objYear.ToArray();
            cmbYear.DisplayMemberPath = "Name";
            cmbYear.SelectedValuePath = "ID";

        }
       private void BindSalesForecasting()
        {
            try
            {


                // Hidden numeric key column bound to SFDetailsId, added first, ahead of the
                // visible columns.
                GridColumnDetails gridcol = new GridColumnDetails();
                gridcol.DataPropertyname = "SFDetailsId";
                gridcol.Name = "SFDetailsId";
                gridcol.Hidden = true;
                gridcol.DataType = ColumnDataType.Numeric;
                gridcol.HeaderText = "SFDetailsId";
                
                fgrdSalesForecasting.AddColumnToGrid(gridcol);

                GridColumnDetails gridcol1 = new GridColumnDetails();
                gridcol1.DataPropertyname = "Product";
                gridcol1.Name = "Product";
                gridcol1.Frozen = false;
                gridcol1.Width = 150;
                gridcol1.IsMandatory = true;
                gridcol1.DataType = ColumnDataType.Text;
                // Product is the only column given TreeStructure.
                gridcol1.TreeStructure = true;
                gridcol1.HeaderText = GlobalPref.GetResourceValueResx("SaleForeCast_grdProduct").ToString();
                fgrdSalesForecasting.AddColumnToGrid(gridcol1);

                GridColumnDetails gridcol2 = new GridColumnDetails();
                gridcol2.DataPropertyname = "QtyValueForecast";
                gridcol2.Name = "QtyValueForecast";
                gridcol2.Frozen = false;
                gridcol2.Width = 150;
                gridcol2.IsMandatory = true;
                gridcol2.DataType = ColumnDataType.Numeric;
                gridcol2.HeaderText = GlobalPref.GetResourceValueResx("SaleForeCast_grdQuantity").ToString();
                fgrdSalesForecasting.AddColumnToGrid(gridcol2);

                // Name (LYQtyVal) differs from DataPropertyname (LYQtyValForecast) here, so the
                // two identifiers must not be used interchangeably for this column.
                GridColumnDetails gridcol3 = new GridColumnDetails();
                gridcol3.DataPropertyname = "LYQtyValForecast";
                gridcol3.Name = "LYQtyVal";
                gridcol3.Frozen = false;
                gridcol3.Width = 150;
                gridcol3.DataType = ColumnDataType.Text;
                gridcol3.HeaderText = GlobalPref.GetResourceValueResx("SaleForeCast_grdLAstYrQty").ToString();
                fgrdSalesForecasting.AddColumnToGrid(gridcol3);

                GridColumnDetails gridcol4 = new GridColumnDetails();
                // Name PostingValue differs from the bound property LYQtyValActual.
                gridcol4.DataPropertyname = "LYQtyValActual";
                gridcol4.Name = "PostingValue";
                gridcol4.DataType = ColumnDataType.Numeric;
                gridcol4.Frozen = false;
                gridcol4.Width = 150;
                gridcol4.IsMandatory = true;
                gridcol4.HeaderText = GlobalPref.GetResourceValueResx("SaleForeCast_grdLastYearActualQty").ToString();
                fgrdSalesForecasting.AddColumnToGrid(gridcol4);

              
                GridColumnDetails gridcol6 = new GridColumnDetails();
                gridcol6.DataPropertyname = "TYQtyValForecast";
                gridcol6.Name = "TYQtyValForecast";
                gridcol6.Frozen = false;
                gridcol6.Width = 150;
                gridcol6.DataType = ColumnDataType.Numeric;
                gridcol6.HeaderText = GlobalPref.GetResourceValueResx("SaleForeCast_grdThisYrQty").ToString();
                fgrdSalesForecasting.AddColumnToGrid(gridcol6);

                GridColumnDetails gridcol7 = new GridColumnDetails();
                gridcol7.DataPropertyname = "TYQtyValActual";
                gridcol7.Name = "TYQtyValActual";
                gridcol7.DataType = ColumnDataType.Numeric;
                gridcol7.Frozen = false;
                gridcol7.Width = 150;
                gridcol7.HeaderText = GlobalPref.GetResourceValueResx("SaleForeCast_grdThisYrActualQty").ToString();
                fgrdSalesForecasting.AddColumnToGrid(gridcol7);

                #region row header settings
                // All column definitions are added before DataBind is called, so any new column
                // belongs above this block.
                fgrdSalesForecasting.RowHeaderVisible = true;                
                fgrdSalesForecasting.DataBind();
                fgrdSalesForecasting.AllowUserToAddRows = true;
                #endregion
                // Supplies the initial data only after binding and row settings are in place.
                RefreshGrid();
            }
            catch (Exception ex)
            {
                // A failure shows the full exception text, and columns added before the failure
                // remain on the grid.
                MessageBox.Show(ex.ToString());
            }
        }
        private void RefreshGrid()
        {
            try
            {
                // One default-constructed record is wrapped in an ArrayList. ToArray yields an
                // object[] of length 1, so each call assigns a fresh one-element source to the
                // grid.
                SalesForecastingDetails objSFD = new SalesForecastingDetails();
                ArrayList listr = new ArrayList();
                listr.Add(objSFD);

                fgrdSalesForecasting.DataSource = listr.ToArray();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }

        }
        #endregion

        #region HandlerEvents
        /// <summary>
        /// A new window is created on each click. ShowDialog blocks here until it closes, and its
        /// result is not read.
        /// </summary>
        private void btnCForecast_Click(object sender, RoutedEventArgs e)
        {
            wndCreateForecast objcreatefrcst = new wndCreateForecast();
            objcreatefrcst.ShowDialog();
        }

        private void btnSplit_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as the forecast button: a fresh window shown modally, result ignored.
            wndSplitForecast objsplitforecast = new wndSplitForecast();
            objsplitforecast.ShowDialog();

        }


        #endregion HandlerEvents 

    }
}
