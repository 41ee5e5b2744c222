/*
 * Lets the user pick an item that has a bill of materials, one of that item's BOMs and a quantity;
 * the caller reads the public BOM and Qty fields after a true dialog result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Focus.Common.DataStructs;
using FControls;

namespace Focus.Transactions.UI.VoucherPopups
{
    public partial class wndBOMInput : FPopupWindow
    {
        public int BOM;
        public decimal Qty = 1;

        public wndBOMInput()
        {
            InitializeComponent();
        }
      
        private void CustomWindow_Loaded(object sender, RoutedEventArgs e)
        {
            optItem.Filter = "iBOM <> 0";
            optItem.Focus();
        }    
        
        private void optItem_Leave(object sender,OptionArgs o)
        {
            if (optItem.SelectedID > 0)
            {
                optBOM.Filter = "";
                // Preselects the item's own iBOM value and limits the BOM selector to BOMs of the
                // chosen product.
                int iBOMId = Convert.ToInt32(optItem.GetMandatoryValue("iBOM"));
                optBOM.Filter = string.Format(" iProductId = {0}", optItem.SelectedID);
                BOM = optBOM.SelectedID = iBOMId;
            }
        }

        private void optBOM_Leave(object sender, OptionArgs o)
        {
            if (optBOM.SelectedID > 0)
            {                
                BOM = optBOM.SelectedID;
            }
        }     

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // A blank quantity falls back to 1, matching the field's initial value.
            if (txtQty.FText == string.Empty)
            {
                Qty = 1;
            }
            else
            {
                Qty = Convert.ToDecimal(txtQty.FText);
            }
            DialogResult = true;
            this.Close();
        }
    }
}
