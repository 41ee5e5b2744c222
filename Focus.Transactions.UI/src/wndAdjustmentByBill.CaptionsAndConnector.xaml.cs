using Focus.Transactions.DataStructs;
using Focus.Common.UI;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Focus.MRP.DataStructs;
using Focus.Common.DataStructs;

namespace Focus.Transactions.UI
{
    public partial class wndAdjustmentByBill : FControls.FPopupWindow, System.Windows.Markup.IComponentConnector
    {
        private void AssignLableCaptions()
        {
           
            string sTranCurrName = "";
            string sLocalCurrName = "";

            if (m_iPickAmountControl >= 0)
            {
                int iTranCurrencyId = m_lstPendingBills[m_iPickAmountControl].iCurrencyId;
                int iLocalCurrencyID = m_lstPendingBills[m_iPickAmountControl].iLocalCurrencyId;

                int iAccountID = m_lstPendingBills[m_iPickAmountControl].iAccount;
                int iProductID = m_lstPendingBills[m_iPickAmountControl].iProduct;
                int iTagID = m_lstPendingBills[m_iPickAmountControl].iTag;
                #region PopulateCurrencyNames

                for (int x = 0; x < lstCurrencys.Count; x++)
                {
                    if (lstCurrencys[x].ID == iTranCurrencyId)
                    {
                        sTranCurrName = lstCurrencys[x].Name;
                    }
                    if (lstCurrencys[x].ID == iLocalCurrencyID)
                    {
                        sLocalCurrName = lstCurrencys[x].Name;
                    }
                }

                #endregion
                if (lstAccount.Count > 0)
                {
                    for (int i = 0; i < lstAccount.Count; i++)
                    {
                        if (lstAccount[i].ID == iAccountID)
                        {
                            lblAccountText.Text = lstAccount[i].Name;
                            break;
                        }
                    }
                    lblAccountText.Visibility = System.Windows.Visibility.Visible;
                    lblAccount.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    lblAccountText.Visibility = System.Windows.Visibility.Collapsed;
                    lblAccount.Visibility = System.Windows.Visibility.Collapsed;
                }
                if (lstProducts.Count > 0)
                {
                    for (int i = 0; i < lstProducts.Count; i++)
                    {
                        if (lstProducts[i].ID == iProductID)
                        {
                            lblProductText.Text = lstProducts[i].Name;
                            if (lstProducts[i].Name == "")
                            {
                                lblProductText.Visibility = System.Windows.Visibility.Collapsed;
                                lblProduct.Visibility = System.Windows.Visibility.Collapsed;
                            }
                            else
                            {
                                lblProductText.Visibility = System.Windows.Visibility.Visible;
                                lblProduct.Visibility = System.Windows.Visibility.Visible;
                            }
                            break;
                        }
                    }
                }
                else
                {
                    lblProductText.Visibility = System.Windows.Visibility.Collapsed;
                    lblProduct.Visibility = System.Windows.Visibility.Collapsed;
                }

                if (lstTags.Count > 0)
                {
                    for (int i = 0; i < lstTags.Count; i++)
                    {
                        if (lstTags[i].ID == iTagID)
                        {
                            lblTagText.Text = lstTags[i].Name;
                            break;
                        }
                    }
                }
                else
                {
                    lblTagText.Visibility = System.Windows.Visibility.Collapsed;
                    lblTag.Visibility = System.Windows.Visibility.Collapsed;
                }
           
            }
            lblTag.Text = m_strAgainstRefTagName;
            lblAADTranAmountText.Text = GlobalPref.GetResourceValueResx("lblAmount") + " (" + ((bMaintainInInvoiceCurrency == true) ? sTranCurrName : GlobalPref.DefaultCurrency.Symbol) + ")";
            lblAEDTranAmountText.Text = GlobalPref.GetResourceValueResx("lblAmount") + " (" + ((bMaintainInInvoiceCurrency == true) ? sTranCurrName : GlobalPref.DefaultCurrency.Symbol) + ")";
            lblAdjTranAmountText.Text = GlobalPref.GetResourceValueResx("lblAmount") + " (" + ((bMaintainInInvoiceCurrency == true) ? sTranCurrName : GlobalPref.DefaultCurrency.Symbol) + ")";
            lblAEDBaseAmountText.Text = GlobalPref.GetResourceValueResx("lblAmount") + " (" + GlobalPref.DefaultCurrency.Symbol + ")";
            lblAADBaseAmountText.Text = GlobalPref.GetResourceValueResx("lblAmount") + " (" + GlobalPref.DefaultCurrency.Symbol + ")";
            lblAdjBaseAmountText.Text = GlobalPref.GetResourceValueResx("lblAmount") + " (" + GlobalPref.DefaultCurrency.Symbol + ")";
            if (!bMaintainInInvoiceCurrency)
            {
                lblAADBaseAmountText.Visibility = System.Windows.Visibility.Collapsed;
                lblAADBaseAmountValue.Visibility = System.Windows.Visibility.Collapsed;
                lblAADBaseConversionText.Visibility = System.Windows.Visibility.Collapsed;
                lblAADBaseConversionValue.Visibility = System.Windows.Visibility.Collapsed;
                lblAEDBaseAmountText.Visibility = System.Windows.Visibility.Collapsed;
                lblAEDBaseAmountValue.Visibility = System.Windows.Visibility.Collapsed;
                lblAEDBaseConversionText.Visibility = System.Windows.Visibility.Collapsed;
                lblAEDBaseConversionValue.Visibility = System.Windows.Visibility.Collapsed;
                lblAdjBaseAmountText.Visibility = System.Windows.Visibility.Collapsed;
                lblAdjBaseAmountValue.Visibility = System.Windows.Visibility.Collapsed;

                grpExchangeDiff.Visibility = System.Windows.Visibility.Collapsed;
            }
            if (bUseLocalCurrency && m_iFATagId > 0)
            {
                lblAEDLocalAmount.Text = GlobalPref.GetResourceValueResx("lblAmount") + " (" + sLocalCurrName + ")";
                lblAADLocalAmount.Text = GlobalPref.GetResourceValueResx("lblAmount") + " (" + sLocalCurrName + ")";
                lblAdjLocalAmount.Text = GlobalPref.GetResourceValueResx("lblAmount") + " (" + sLocalCurrName + ")";

                lblAEDLocalAmount.Visibility = System.Windows.Visibility.Visible;
                lblAADLocalAmount.Visibility = System.Windows.Visibility.Visible;
                lblAdjLocalAmount.Visibility = System.Windows.Visibility.Visible;

                lblAADLocalConversionText.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                lblAADLocalConversionText.Visibility = System.Windows.Visibility.Collapsed;
                lblAEDLocalAmount.Visibility = System.Windows.Visibility.Collapsed;
                lblAADLocalAmount.Visibility = System.Windows.Visibility.Collapsed;
                lblAdjLocalAmount.Visibility = System.Windows.Visibility.Collapsed;
            }
            
                lblExDiffTranAmountText.Text = GlobalPref.GetResourceValueResx("lblBaseCurr") + " (" + GlobalPref.DefaultCurrency.Symbol + ")";
            if (bUseLocalCurrency && m_iFATagId > 0)
            {
                lblExDiffLocalAmount.Text = GlobalPref.GetResourceValueResx("lblLocalCurr") + " (" + sLocalCurrName + ")";
                lblExDiffLocalAmount.Visibility = System.Windows.Visibility.Visible;
            }
            else
                lblExDiffLocalAmount.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            cboShowBills.Tag = ((RadioButton)sender).Tag;            
            iAdjustBillsPreviousIndex = Convert.ToInt16(cboAdjustBills.Tag);
            RefreshScreenData();

        }

        private void RadioButton_Checked_1(object sender, RoutedEventArgs e)
        {
            cboAdjustBills.Tag = ((RadioButton)sender).Tag;
            if (iAdjustBillsPreviousIndex != Convert.ToInt16(cboAdjustBills.Tag))
            {
                iAdjustBillsPreviousIndex = Convert.ToInt16(cboAdjustBills.Tag);
                RefreshScreenData();
            }
        }

        private void tbAgainstRefAmountAdjValue_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MisRefAdjustments();
        }
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            fgAdjustment.Focus();
            fgAdjustment.DisplaySearch();
        }
        private void cmbRecFrequency_GotFocus(object sender, RoutedEventArgs e)
        {
            iPreviousFrequency = cmbRecFrequency.SelectedIndex;
        }

        private bool _contentLoaded;

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Focus.Transactions.UI;component/voucherpopups/wndadjustmentbybill.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\VoucherPopups\wndAdjustmentByBill.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            ((wndAdjustmentByBill)(target)).Loaded += new System.Windows.RoutedEventHandler(this.Window_Loaded);
            
            #line 61 "..\..\..\VoucherPopups\wndAdjustmentByBill.xaml"
            ((wndAdjustmentByBill)(target)).PreviewKeyDown += new System.Windows.Input.KeyEventHandler(this.Grid_PreviewKeyDown);
            
            #line default
            #line hidden
            return;
            case 2:
            this.grdMain = ((System.Windows.Controls.Grid)(target));
            return;
            case 3:
            this.MainGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 4:
            this.tbCustomer = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 5:
            this.tbCustomerValue = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 6:
            this.tbAmtToAdjInTransCurrency = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 7:
            this.tbAmtToAdjInTransCurrencyValue = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 8:
            this.grdConversionRate = ((System.Windows.Controls.Grid)(target));
            return;
            case 9:
            this.tbConversionRate = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 10:
            this.tbConversionRateValue = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 11:
            this.grdConversionValue = ((System.Windows.Controls.Grid)(target));
            return;
            case 12:
            this.tbAmountToAdjustInBaseCurrency = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 13:
            this.tbAmountToAdjustInBaseCurrencyValue = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 14:
            this.grdLocalCurrConversionRate = ((System.Windows.Controls.Grid)(target));
            return;
            case 15:
            this.tbLocalConversionRate = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 16:
            this.tbLocalConversionRateValue = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 17:
            this.grdLocalCurrConversionValue = ((System.Windows.Controls.Grid)(target));
            return;
            case 18:
            this.tbAmtToAdjInLocalCurrency = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 19:
            this.tbAmtToAdjInLocalCurrencyValue = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 20:
            this.lblNewReference = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 21:
            this.txtNewref = ((FControls.FTextBox)(target));
            
            #line 378 "..\..\..\VoucherPopups\wndAdjustmentByBill.xaml"
            this.txtNewref.LostFocus += new System.Windows.RoutedEventHandler(this.txtNewref_LostFocus);
            
            #line default
            #line hidden
            
            #line 378 "..\..\..\VoucherPopups\wndAdjustmentByBill.xaml"
            this.txtNewref.GotFocus += new System.Windows.RoutedEventHandler(this.txtNewref_GotFocus);
            
            #line default
            #line hidden
            return;
            case 22:
            this.txtNewrefTranCurr = ((FControls.FTextBox)(target));
            
            #line 379 "..\..\..\VoucherPopups\wndAdjustmentByBill.xaml"
            this.txtNewrefTranCurr.LostFocus += new System.Windows.RoutedEventHandler(this.txtNewrefTranCurr_LostFocus);
            
            #line default
            #line hidden
            
            #line 379 "..\..\..\VoucherPopups\wndAdjustmentByBill.xaml"
            this.txtNewrefTranCurr.GotFocus += new System.Windows.RoutedEventHandler(this.txtNewref_GotFocus);
            
            #line default
            #line hidden
            return;
            case 23:
            this.lblOnAccount = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 24:
            this.txtOnAccount = ((FControls.FTextBox)(target));
            
            #line 402 "..\..\..\VoucherPopups\wndAdjustmentByBill.xaml"
            this.txtOnAccount.LostFocus += new System.Windows.RoutedEventHandler(this.txtOnAccount_LostFocus);
            
            #line default
            #line hidden
            
            #line 402 "..\..\..\VoucherPopups\wndAdjustmentByBill.xaml"
            this.txtOnAccount.GotFocus += new System.Windows.RoutedEventHandler(this.txtOnAccount_GotFocus);
            
            #line default
            #line hidden
            return;
            case 25:
            this.txtOnAccountTranCurr = ((FControls.FTextBox)(target));
            
            #line 403 "..\..\..\VoucherPopups\wndAdjustmentByBill.xaml"
            this.txtOnAccountTranCurr.LostFocus += new System.Windows.RoutedEventHandler(this.txtOnAccountTranCurr_LostFocus);
            
            #line default
            #line hidden
            
            #line 403 "..\..\..\VoucherPopups\wndAdjustmentByBill.xaml"
            this.txtOnAccountTranCurr.GotFocus += new System.Windows.RoutedEventHandler(this.txtOnAccountTranCurr_GotFocus);
            
            #line default
            #line hidden
            return;
            case 26:
            this.brdAdjBrd = ((System.Windows.Controls.Grid)(target));
            return;
            case 27:
            this.tbNewRefAmountAdj = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 28:
            this.tbNewRefAmountAdjValue = ((System.Windows.Controls.TextBlock)(target));
            
            #line 439 "..\..\..\VoucherPopups\wndAdjustmentByBill.xaml"
            this.tbNewRefAmountAdjValue.PreviewMouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.tbNewRefAmountAdjValue_PreviewMouseLeftButtonUp);
            
            #line default
            #line hidden
            return;
            case 29:
            this.tbNewRefAmountAdjValueTranCurr = ((System.Windows.Controls.TextBlock)(target));
            
            #line 440 "..\..\..\VoucherPopups\wndAdjustmentByBill.xaml"
            this.tbNewRefAmountAdjValueTranCurr.PreviewMouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.tbNewRefAmountAdjValue_PreviewMouseLeftButtonUp);
            
            #line default
            #line hidden
            return;
            case 30:
            this.tbNewRefBalAmount = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 31:
            this.tbNewRefBalAmountValue = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 32:
            this.tbNewRefBalAmountValueTranCurr = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 33:
            this.brdMisAdjBrd = ((System.Windows.Controls.Grid)(target));
            return;
            case 34:
            this.tbAgainstRefAmountAdj = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 35:
            this.tbAgainstRefAmountAdjValue = ((System.Windows.Controls.TextBlock)(target));
            
            #line 459 "..\..\..\VoucherPopups\wndAdjustmentByBill.xaml"
            this.tbAgainstRefAmountAdjValue.PreviewMouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.tbAgainstRefAmountAdjValue_PreviewMouseLeftButtonUp);
            
            #line default
            #line hidden
            return;
            case 36:
            this.tbAgainstRefAmountAdjValueTranCurr = ((System.Windows.Controls.TextBlock)(target));
            
            #line 460 "..\..\..\VoucherPopups\wndAdjustmentByBill.xaml"
            this.tbAgainstRefAmountAdjValueTranCurr.PreviewMouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.tbAgainstRefAmountAdjValue_PreviewMouseLeftButtonUp);
            
            #line default
            #line hidden
            return;
            case 37:
            this.tabBillAdj = ((System.Windows.Controls.TabControl)(target));
            
            #line 482 "..\..\..\VoucherPopups\wndAdjustmentByBill.xaml"
            this.tabBillAdj.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.tabBillAdj_SelectionChanged);
            
            #line default
            #line hidden
            return;
            case 38:
            this.tbAdjustment = ((System.Windows.Controls.TabItem)(target));
            return;
            case 39:
            this.grdAdjust = ((System.Windows.Controls.Grid)(target));
            return;
            case 40:
            this.grpAdjustBills = ((System.Windows.Controls.GroupBox)(target));
            return;
            case 41:
            this.cboAdjustBills = ((System.Windows.Controls.WrapPanel)(target));
            return;
            case 42:
            this.cmbAgainstReferences = ((System.Windows.Controls.RadioButton)(target));
            
            #line 514 "..\..\..\VoucherPopups\wndAdjustmentByBill.xaml"
            this.cmbAgainstReferences.Checked += new System.Windows.RoutedEventHandler(this.RadioButton_Checked_1);
            
            #line default
            #line hidden
            return;
            case 43:
            this.cmbAdvanceAdjustments = ((System.Windows.Controls.RadioButton)(target));
            
            #line 515 "..\..\..\VoucherPopups\wndAdjustmentByBill.xaml"
            this.cmbAdvanceAdjustments.Checked += new System.Windows.RoutedEventHandler(this.RadioButton_Checked_1);
            
            #line default
            #line hidden
            return;
            case 44:
            this.grpShowBills = ((System.Windows.Controls.GroupBox)(target));
            return;
            case 45:
            this.cboShowBills = ((System.Windows.Controls.WrapPanel)(target));
            return;
            case 46:
            this.cmbItemAll = ((System.Windows.Controls.RadioButton)(target));
            
            #line 522 "..\..\..\VoucherPopups\wndAdjustmentByBill.xaml"
            this.cmbItemAll.Checked += new System.Windows.RoutedEventHandler(this.RadioButton_Checked);
            
            #line default
            #line hidden
            return;
            case 47:
            this.cmbItemDueBills = ((System.Windows.Controls.RadioButton)(target));
            
            #line 523 "..\..\..\VoucherPopups\wndAdjustmentByBill.xaml"
            this.cmbItemDueBills.Checked += new System.Windows.RoutedEventHandler(this.RadioButton_Checked);
            
            #line default
            #line hidden
            return;
            case 48:
            this.cmbItemOverDueBills = ((System.Windows.Controls.RadioButton)(target));
            
            #line 524 "..\..\..\VoucherPopups\wndAdjustmentByBill.xaml"
            this.cmbItemOverDueBills.Checked += new System.Windows.RoutedEventHandler(this.RadioButton_Checked);
            
            #line default
            #line hidden
            return;
            case 49:
            this.fgAdjustment = ((FControls.FGrid)(target));
            
            #line 536 "..\..\..\VoucherPopups\wndAdjustmentByBill.xaml"
            this.fgAdjustment.CellEnter += new FControls.FGrid.CellEnterEventHandler(this.fgAdjustment_CellEnter);
            
            #line default
            #line hidden
            return;
            case 50:
            this.tbBreakUpTagWise = ((System.Windows.Controls.TabItem)(target));
            return;
            case 51:
            this.fgTagWiseBreakUp = ((FControls.FGrid)(target));
            return;
            case 52:
            this.tbInstallment = ((System.Windows.Controls.TabItem)(target));
            return;
            case 53:
            this.lblFirgstName = ((System.Windows.Controls.Label)(target));
            return;
            case 54:
            this.cmbRecFrequency = ((System.Windows.Controls.ComboBox)(target));
            
            #line 567 "..\..\..\VoucherPopups\wndAdjustmentByBill.xaml"
            this.cmbRecFrequency.LostFocus += new System.Windows.RoutedEventHandler(this.cmbRecFrequency_LostFocus);
            
            #line default
            #line hidden
            
            #line 567 "..\..\..\VoucherPopups\wndAdjustmentByBill.xaml"
            this.cmbRecFrequency.GotFocus += new System.Windows.RoutedEventHandler(this.cmbRecFrequency_GotFocus);
            
            #line default
            #line hidden
            return;
            case 55:
            this.lblNoInstallment = ((System.Windows.Controls.Label)(target));
            return;
            case 56:
            this.txtNoInstallment = ((FControls.FTextBox)(target));
            
            #line 570 "..\..\..\VoucherPopups\wndAdjustmentByBill.xaml"
            this.txtNoInstallment.LostFocus += new System.Windows.RoutedEventHandler(this.txtNoInstallment_LostFocus);
            
            #line default
            #line hidden
            return;
            case 57:
            this.lblDueDate = ((System.Windows.Controls.Label)(target));
            return;
            case 58:
            this.dtDueDate = ((FControls.FDateTimePicker)(target));
            return;
            case 59:
            this.lblDepartment = ((System.Windows.Controls.Label)(target));
            return;
            case 60:
            this.optDepartment = ((FControls.FOptionControl)(target));
            
            #line 582 "..\..\..\VoucherPopups\wndAdjustmentByBill.xaml"
            this.optDepartment.SelectedIDChanged += new FControls.OptionEventHandler(this.optDepartment_SelectedIDChanged);
            
            #line default
            #line hidden
            return;
            case 61:
            this.lblBalanceInstallment = ((System.Windows.Controls.Label)(target));
            return;
            case 62:
            this.lblBalanceInstallmentAmount = ((System.Windows.Controls.Label)(target));
            return;
            case 63:
            this.fgInstallment = ((FControls.FGrid)(target));
            return;
            case 64:
            this.lblAmountAdjustedInBaseCurrency = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 65:
            this.txtblkAmountadjusted = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 66:
            this.lblAmountAdjustedInTranCurrency = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 67:
            this.txtblkAmountadjustedTranCurr = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 68:
            this.lblAmountToBeAdjustedInBaseCurrency = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 69:
            this.txtblkAmounttobeadjust = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 70:
            this.lblAmountToBeAdjustedInTranCurrency = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 71:
            this.txtblkAmounttobeadjustTranCurr = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 72:
            this.btnSearch = ((System.Windows.Controls.Button)(target));
            
            #line 755 "..\..\..\VoucherPopups\wndAdjustmentByBill.xaml"
            this.btnSearch.Click += new System.Windows.RoutedEventHandler(this.btnSearch_Click);
            
            #line default
            #line hidden
            return;
            case 73:
            this.btnSelectAll = ((System.Windows.Controls.Button)(target));
            
            #line 764 "..\..\..\VoucherPopups\wndAdjustmentByBill.xaml"
            this.btnSelectAll.Click += new System.Windows.RoutedEventHandler(this.btnSelectAll_Click);
            
            #line default
            #line hidden
            return;
            case 74:
            this.btnPickAmount = ((System.Windows.Controls.Button)(target));
            
            #line 765 "..\..\..\VoucherPopups\wndAdjustmentByBill.xaml"
            this.btnPickAmount.Click += new System.Windows.RoutedEventHandler(this.btnPickAmount_Click);
            
            #line default
            #line hidden
            return;
            case 75:
            this.btnAdjustFIFO = ((System.Windows.Controls.Button)(target));
            
            #line 766 "..\..\..\VoucherPopups\wndAdjustmentByBill.xaml"
            this.btnAdjustFIFO.Click += new System.Windows.RoutedEventHandler(this.btnAdjustFIFO_Click);
            
            #line default
            #line hidden
            return;
            case 76:
            this.btnFilter = ((System.Windows.Controls.Button)(target));
            return;
            case 77:
            this.btnCustomize = ((System.Windows.Controls.Button)(target));
            return;
            case 78:
            this.btnOk = ((System.Windows.Controls.Button)(target));
            
            #line 769 "..\..\..\VoucherPopups\wndAdjustmentByBill.xaml"
            this.btnOk.Click += new System.Windows.RoutedEventHandler(this.btnOk_Click);
            
            #line default
            #line hidden
            return;
            case 79:
            this.btnCancel = ((System.Windows.Controls.Button)(target));
            
            #line 770 "..\..\..\VoucherPopups\wndAdjustmentByBill.xaml"
            this.btnCancel.Click += new System.Windows.RoutedEventHandler(this.btnCancel_Click);
            
            #line default
            #line hidden
            return;
            case 80:
            this.grdAdjDisplayMain = ((System.Windows.Controls.Grid)(target));
            return;
            case 81:
            this.grdAdjDisplay = ((System.Windows.Controls.Grid)(target));
            return;
            case 82:
            this.grdTagsDisplay = ((System.Windows.Controls.Grid)(target));
            return;
            case 83:
            this.lblBreakUpDetails = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 84:
            this.lblAccount = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 85:
            this.lblAccountText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 86:
            this.lblProduct = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 87:
            this.lblProductText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 88:
            this.lblTag = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 89:
            this.lblTagText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 90:
            this.lblAsOnEntryDate = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 91:
            this.lblAEDTranAmountText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 92:
            this.lblAEDTranAmountValue = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 93:
            this.lblAEDBaseConversionText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 94:
            this.lblAEDBaseConversionValue = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 95:
            this.lblAEDBaseAmountText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 96:
            this.lblAEDBaseAmountValue = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 97:
            this.lblAEDLocalConversionText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 98:
            this.lblAEDLocalConversionValue = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 99:
            this.lblAEDLocalAmount = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 100:
            this.lblAEDLocalAmountValue = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 101:
            this.lblAsOnAdjustmentDate = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 102:
            this.lblAADTranAmountText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 103:
            this.lblAADTranAmountValue = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 104:
            this.lblAADBaseConversionText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 105:
            this.lblAADBaseConversionValue = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 106:
            this.lblAADBaseAmountText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 107:
            this.lblAADBaseAmountValue = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 108:
            this.lblAADLocalConversionText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 109:
            this.lblAADLocalConversionValue = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 110:
            this.lblAADLocalAmount = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 111:
            this.lblAADLocalAmountValue = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 112:
            this.lblNativeConversion = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 113:
            this.lblNativeAmountValue = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 114:
            this.lblAdjustment = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 115:
            this.lblAdjTranAmountText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 116:
            this.lblAdjTranAmountValue = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 117:
            this.lblAdjBaseAmountText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 118:
            this.lblAdjBaseAmountValue = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 119:
            this.lblAdjLocalAmount = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 120:
            this.lblAdjLocalAmountValue = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 121:
            this.lblNativeCurrency = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 122:
            this.lblNativeCurrencyValue = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 123:
            this.grpExchangeDiff = ((System.Windows.Controls.GroupBox)(target));
            return;
            case 124:
            this.lblExchangeDiff = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 125:
            this.lblExDiffTranAmountText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 126:
            this.lblExDiffTranAmountValue = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 127:
            this.lblExDiffLocalAmount = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 128:
            this.lblExDiffLocalAmountValue = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 129:
            this.grdAlreadyAdj = ((System.Windows.Controls.Grid)(target));
            return;
            case 130:
            this.grpMisAdj = ((System.Windows.Controls.GroupBox)(target));
            return;
            case 131:
            this.grdMiscAlreadyAdj = ((System.Windows.Controls.Grid)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }

}
