/*
 * Sets up a popup with a voucher-type picker whose data view depends on the current year ID, and a
 * business-type combo box filled from a fixed list; Escape closes it.
 */
using DradeVel.BL;
using System.Windows;
using System.Windows.Input;
using FControls;
using Focus.Common.DataStructs;
using System;
using System.Collections.Generic;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndDuplicateWorkflow.xaml
    /// </summary>
    public partial class wndDuplicateWorkflow : FControls.FPopupWindow
    {
        public wndDuplicateWorkflow()
        {
            InitializeComponent();

            // Hooked on PreviewKeyDown so Escape is seen before child controls handle the key.
            this.PreviewKeyDown += new KeyEventHandler(HandleEsc);
            // With a year ID of 3, for example, the picker reads from vGST_Vouchers_3.
            foptVoucherType.TableView = string.Format("vGST_Vouchers_{0}", GetiYearID.iYearID);
            BindBusinessTypes(new List<IDName>(), true);
        }

        /// <summary>
        /// When bEdit is true the passed list is replaced by the built-in list of eleven entries,
        /// starting with a blank entry at ID 0; only with bEdit false is the caller's list shown.
        /// </summary>
        public void BindBusinessTypes(List<IDName> lstBtypes,bool bEdit)
        {
            try
            {
                if (bEdit)
                {
                    lstBtypes = new List<IDName>();
                    lstBtypes.Add(new IDName { ID = 0, Name = "" });
                    lstBtypes.Add(new IDName { ID = 1, Name = "B2B" });
                    lstBtypes.Add(new IDName { ID = 2, Name = "B2C" });
                    lstBtypes.Add(new IDName { ID = 3, Name = "EXP" });
                    lstBtypes.Add(new IDName { ID = 4, Name = "IMP" });
                    lstBtypes.Add(new IDName { ID = 5, Name = "CN-Purchase" });
                    lstBtypes.Add(new IDName { ID = 6, Name = "DN-Purchase" });
                    lstBtypes.Add(new IDName { ID = 7, Name = "CN-Sales" });
                    lstBtypes.Add(new IDName { ID = 8, Name = "DN-Sales" });
                    lstBtypes.Add(new IDName { ID = 9, Name = "Advance Tax" });
                    lstBtypes.Add(new IDName { ID = 10, Name = "Reverse Charge (UR Dealer)" });
                }
                fcboBusinessType.ItemsSource = lstBtypes;
                // Both value and display use Name, so SelectedValue yields text such as "B2C", not
                // its numeric ID.
                fcboBusinessType.SelectedValuePath = "Name";
                fcboBusinessType.DisplayMemberPath = "Name";
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, AppGlobal.ProdName, MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndDuplicateWorkflow] BindBusinessTypes : " + ex.Message);
            }
        }
        void HandleEsc(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                this.Close();
        }
    }
}
