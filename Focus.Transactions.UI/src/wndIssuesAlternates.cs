/*
 * Shows a popup of alternate products for one raw material of a production order. The list comes
 * from a single server call made while the window is built. Each returned pair becomes an
 * AlternateRow, with the needed quantity and the stock taken from its Tag. The grid edits those
 * row objects directly through its bindings. OK turns the ticked rows that have a positive
 * quantity into normal body rows in arrAlternatesSelected, then closes the window with a true
 * dialog result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FControls;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// The alternates of a production order's raw material: the products the order's BOM variant
    /// marks as alternates of it (in the process), with the quantity needed for the size and the
    /// stock in the warehouse on the date (the transaction service's
    /// GetIssuesAlternatesforProduct). The ones ticked, with the quantities set, come back as
    /// body rows (arrAlternatesSelected) that take the material's row.
    /// </summary>
    public class wndIssuesAlternates : FPopupWindow
    {
        /// <summary>
        /// The grid is bound to these row objects, so a tick or a quantity typed in the grid is
        /// written straight into them, and the OK handler reads them back from here.
        /// </summary>
        private readonly List<AlternateRow> m_lstRows = new List<AlternateRow>();
        private readonly DataGrid m_grdAlternates = new DataGrid { AutoGenerateColumns = false, CanUserAddRows = false };

        public wndIssuesAlternates(long lProdOrderId, int iProcessId, int iMainProductId, int iProductId, decimal dSize, int iDate, int iWarehouseId, int iVariantId)
        {
            Title = "Alternates";
            Width = 520;
            Height = 340;
            Output objOut = GlobalPref.CallServeRequest(TransMethods.GetIssuesAlternatesforProduct, lProdOrderId, iProcessId, iMainProductId, iProductId, dSize, iDate, iWarehouseId, iVariantId);
            IdNamePair[] arrAlternates = objOut == null ? null : objOut.ReturnData as IdNamePair[];
            if (arrAlternates != null)
                foreach (IdNamePair objAlt in arrAlternates)
                {
                    // Tag is read as a two-element array of quantity then stock. Any other Tag
                    // gives a fresh all-zero array, so that row shows 0 stock and 0 quantity.
                    decimal[] arrQty = objAlt.Tag as decimal[] ?? new decimal[2];
                    m_lstRows.Add(new AlternateRow { ProductId = objAlt.ID, Product = objAlt.Name, Qty = arrQty[0], Stock = arrQty[1] });
                }
            m_grdAlternates.Columns.Add(new DataGridCheckBoxColumn { Header = "", Binding = new System.Windows.Data.Binding("Selected") });
            m_grdAlternates.Columns.Add(new DataGridTextColumn { Header = "Product", Binding = new System.Windows.Data.Binding("Product"), IsReadOnly = true });
            m_grdAlternates.Columns.Add(new DataGridTextColumn { Header = "Stock", Binding = new System.Windows.Data.Binding("Stock"), IsReadOnly = true });
            m_grdAlternates.Columns.Add(new DataGridTextColumn { Header = "Quantity", Binding = new System.Windows.Data.Binding("Qty") });
            m_grdAlternates.ItemsSource = m_lstRows;
            Button btnOk = new Button { Content = "OK", IsDefault = true, Width = 80, HorizontalAlignment = HorizontalAlignment.Right };
            btnOk.Click += (sender, e) =>
            {
                // Commits a cell that is still being edited, so a quantity typed without leaving
                // the cell reaches its AlternateRow before the filter below reads it.
                m_grdAlternates.CommitEdit();
                // A ticked row whose quantity is 0 or less is dropped. Quantity and base quantity
                // get the same figure, so no unit conversion is applied to an alternate.
                arrAlternatesSelected = m_lstRows.Where(p => p.Selected && p.Qty > 0).Select(p => new TransBody
                {
                    RowType = _RowType.Normal,
                    Sales = new TransSales { Product = p.ProductId, Quantity = p.Qty, BaseQuantity = p.Qty }
                }).ToArray();
                DialogResult = true;
            };
            DockPanel pnl = new DockPanel();
            // The button is docked to the bottom and added before the grid, so the grid, added
            // last, fills the rest of the panel.
            DockPanel.SetDock(btnOk, Dock.Bottom);
            pnl.Children.Add(btnOk);
            pnl.Children.Add(m_grdAlternates);
            Content = pnl;
        }

        /// <summary>
        /// Starts as an empty array, so a caller that reads it after the window is cancelled gets
        /// no rows rather than null.
        /// </summary>
        public TransBody[] arrAlternatesSelected { get; private set; } = new TransBody[0];

        private class AlternateRow
        {
            public bool Selected { get; set; }
            public int ProductId { get; set; }
            public string Product { get; set; }
            public decimal Stock { get; set; }
            public decimal Qty { get; set; }
        }
    }
}
