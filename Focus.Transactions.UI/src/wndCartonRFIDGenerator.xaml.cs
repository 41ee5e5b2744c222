/*
 * Generates carton labels: choosing a carton loads its number prefix from the server, and the user
 * then previews, prints or reprints a run of sequential carton numbers through the invoice
 * designer. Each action derives a start number into m_strCartonNo. DoAction expands it into one
 * label per unit of quantity, and CallWindow passes those labels to the designer as the values of
 * a single "Carton Number" header field. Printing records the run's last number on the server and
 * resets the form, while reprinting only allows numbers below the current prefix and saves
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Focus.Common.DataStructs;
using Focus.Printing.UI;
using Focus.RD.DataStructs;
using Focus.TranSettings.DataStructs;
using FControls;
using Focus.Common;


namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndCartonRFIDGenerator.xaml
    /// </summary>
    public partial class wndCartonRFIDGenerator : Grid
    {
        /// <summary>
        /// Start number of the current run: set by Preview, Print or Reprint before DoAction reads
        /// it, moved to the run's last number by Save, and cleared by ResetData.
        /// </summary>
        string m_strCartonNo = "";
        /// <summary>
        /// Report id shared by the layout picker's filter and the designer window, so only layouts
        /// saved under this id can be chosen.
        /// </summary>
        int m_iReportId = 163;

        #region Constructor
        public wndCartonRFIDGenerator()
        {
            InitializeComponent();
            // The visible captions differ from the control names: the prefix box is captioned as
            // the start number and the max-count box as the reprint start, while the code below
            // uses the control names.
            m_grdCartonGen.lblStartNo.Text = "Re-Print from";
            m_grdCartonGen.lblPrefix.Text = "Start Number";

            m_grdCartonGen.optLayoutName.TableView = "cCore_InvoiceLayout" + FConvert.GetSuffix(CurrentData.Get().CompanyId);
            m_grdCartonGen.optLayoutName.Filter = " iReportId = " + m_iReportId;

            // Everything that needs a carton prefix stays disabled until a carton with a non-empty
            // prefix is selected in optCarton_SelectedIDChanged.
            m_grdCartonGen.txtPrefix.IsEnabled = false;
            m_grdCartonGen.btnRePrint.IsEnabled = false;
            m_grdCartonGen.btnPrint.IsEnabled = false;
            m_grdCartonGen.btnPreview.IsEnabled = false;
            m_grdCartonGen.txtMaxCount.IsEnabled = false;

            optCarton.OptionType = OptionControlType.MasterOption;
            optCarton.MasterTypeId = 1004;
        }
        #endregion

        /// <summary>
        /// Routes the shared toolbar's button clicks to the local handlers; any other button type
        /// is ignored.
        /// </summary>
        private void m_grdCartonGen_ButtonClicked(object Sender, ClickButtonType e)
        {
            switch (e)
            {
                case ClickButtonType.New:
                    btnNew_Click();
                    break;
                case ClickButtonType.Modify:
                    btnEdit_Click();
                    break;
                case ClickButtonType.Preview:
                    btnPreview_Click();
                    break;
                case ClickButtonType.Print:
                    btnPrint_Click();
                    break;
                case ClickButtonType.Reprint:
                    btnRePrint_Click();
                    break;
                case ClickButtonType.Cancel:
                    btnCancel_Click();
                    break;
            }
        }

        /// <summary>
        /// Opens an empty designer to create a new layout; no labels are passed, so the carton
        /// field has no values.
        /// </summary>
        private void btnNew_Click()
        {
            int iCartonID = optCarton.SelectedID;
            CallWindow(ClickButton.New, null, 1);
        }

        private void btnEdit_Click()
        {
            // Editing needs an existing layout; with none selected the click does nothing.
            if (m_grdCartonGen.optLayoutName.SelectedID > 0)
            {
                CallWindow(ClickButton.Modify, null, 1);
            }
        }

        /// <summary>
        /// Configures and opens the invoice designer. arrLabels become the carton field's values,
        /// and each label gets a count of one in TotalLabels; with null labels that array is empty.
        /// </summary>
        private void CallWindow(ClickButton oEvent, List<string> arrLabels, int iTotalLabel)
        {
            List<int> lstTotalLabels = new List<int>();

            if (arrLabels != null)
            {
                for (int i = 0; i < arrLabels.Count; i++)
                {
                    lstTotalLabels.Add(1);
                }
            }

            wndInvoiceDesigner wnd = new wndInvoiceDesigner();
            wnd.HeaderGroups = GetVoucherFields(arrLabels);
            wnd.ReportType = ReportList.Invoice;
            wnd.ReportID = m_iReportId;
            wnd.ModuleType = Module.Transactions;

            // A new layout has nothing to load, so the layout, label counts and total are set only
            // for events other than New.
            if (oEvent != ClickButton.New)
            {
                wnd.Layout = new ComboData(m_grdCartonGen.optLayoutName.SelectedID, m_grdCartonGen.optLayoutName.Text);
                wnd.LoadLayout(true);
                wnd.TotalLabels = lstTotalLabels.ToArray();
                wnd.TotalLabel = iTotalLabel;
            }
            if (oEvent == ClickButton.Preview)
            {
                wnd.DisplayType = DisplayWindow.FlashCom;
            }
            // Print sends the labels straight to the printer without showing the designer; every
            // other event, including Preview, opens it modally.
            if (oEvent == ClickButton.Print)
            {
                wnd.ExecuteClickEvent(ClickEvent.PrintDirect);
            }
            else
                wnd.ShowDialog();
        }

        /// <summary>
        /// Builds the single header group the designer fills: one string field with id 26, named
        /// "Carton Number", carrying the labels.
        /// </summary>
        private List<HeaderGroup> GetVoucherFields(List<string> arrLabels)
        {
            HeaderGroup groupRecords = null;
            List<TemplateFields> lstTempFields = null;
            List<HeaderGroup> lstHDGroup = null;
            groupRecords = new HeaderGroup();
            // Header
            groupRecords.MasterId = 2;
            groupRecords.GroupName = "Header";
            lstTempFields = new List<TemplateFields>();
            // The flag is raised only while this field is built and lowered right after, so it is
            // not left set for later field building.
            GlobalPref.IsDontConvertField = true;
            lstTempFields.Add(GetTemplateField(arrLabels, 26, "Carton Number", MasterDataType.String));
            GlobalPref.IsDontConvertField = false;
            groupRecords.Fields = lstTempFields.ToArray();

            lstHDGroup = new List<HeaderGroup>();
            lstHDGroup.Add(groupRecords);
            return lstHDGroup;
        }

        private TemplateFields GetTemplateField(List<string> arrLabels, int iFieldId, string sFieldName, MasterDataType oDataType)
        {
            List<object> lstvalues = new List<object>();
            TemplateFields tempField = new TemplateFields() { FieldId = iFieldId, Name = sFieldName, DataType = oDataType };
            // Only lookup fields get a master type (2); the carton field is a String, so it gets
            // -1.
            tempField.MasterType = oDataType == MasterDataType.LookUp ? 2 : -1;
            // Null labels give an empty value array rather than null.
            if (arrLabels != null) lstvalues.AddRange(arrLabels.ToArray());
            tempField.Values = lstvalues.ToArray();
            return tempField;
        }

        private void btnPreview_Click()
        {
            // The pattern is matched from the start of the text: "CT100" gives Alpha "CT" and
            // Numeric "100"; "CT" gives an empty Numeric; "CT-5" stops at the dash, so Numeric is
            // empty.
            Regex pattern = new Regex("(?<Alpha>[a-zA-Z]*)(?<Numeric>[0-9]*)");
            Match match = pattern.Match(m_grdCartonGen.txtPrefix.Text.Trim());

            // With a prefix but no layout nothing is shown; with no prefix the layout caption
            // turns red.
            if (m_grdCartonGen.txtPrefix.Text.Trim() != String.Empty)
            {
                if (m_grdCartonGen.optLayoutName.SelectedID > 0)
                {
                    m_grdCartonGen.lblLayout.Foreground = Brushes.Black;
                    // A prefix without leading digits after its letters is turned into its first
                    // number by GetNextNo; a prefix whose match ends in digits is used as the
                    // start number as is.
                    if (match.Groups["Numeric"].Value == String.Empty)
                    {
                        m_strCartonNo = FConvert.GetNextNo(m_grdCartonGen.txtPrefix.Text.Trim());
                    }
                    else
                    {
                        m_strCartonNo = m_grdCartonGen.txtPrefix.Text.Trim();
                    }
                    DoAction(false);
                }
            }
            else
            {
                m_grdCartonGen.lblLayout.Foreground = Brushes.Red;
            }
        }

        /// <summary>
        /// Uses the same start-number rule as Preview, but the run is printed, then recorded on the
        /// server, then the form is reset. An empty prefix does nothing here, and a missing layout
        /// turns the layout caption red.
        /// </summary>
        private void btnPrint_Click()
        {
            Regex pattern = new Regex("(?<Alpha>[a-zA-Z]*)(?<Numeric>[0-9]*)");
            Match match = pattern.Match(m_grdCartonGen.txtPrefix.Text.Trim());

            if (m_grdCartonGen.txtPrefix.Text.Trim() != String.Empty)
            {
                if (m_grdCartonGen.optLayoutName.SelectedID > 0)
                {
                    m_grdCartonGen.lblLayout.Foreground = Brushes.Black;
                    if (match.Groups["Numeric"].Value == String.Empty)
                    {
                        m_strCartonNo = FConvert.GetNextNo(m_grdCartonGen.txtPrefix.Text.Trim());
                    }
                    else
                    {
                        m_strCartonNo = m_grdCartonGen.txtPrefix.Text.Trim();
                    }
                    DoAction(true);
                    Save();
                    ResetData();
                }
                else
                {
                    m_grdCartonGen.lblLayout.Foreground = Brushes.Red;
                }
            }
        }

        /// <summary>
        /// Reruns the number sequence only to find the run's last number, then sends it with the
        /// carton id to CreateCarton. For example, start "CT100" with quantity 3 leaves
        /// m_strCartonNo on the start advanced twice by GetNextNo, which is the number on the third
        /// label.
        /// </summary>
        private void Save()
        {
            // A quantity of zero or less counts as one, the same rule DoAction uses, so the saved
            // number is the last printed label.
            int iQty = (Convert.ToInt32(m_grdCartonGen.txtQty.Text) > 0) ? Convert.ToInt32(m_grdCartonGen.txtQty.Text) : 1;
            string startNo = m_strCartonNo;
            for (int i = 0; i < iQty; i++)
            {
                m_strCartonNo = startNo;
                startNo = FConvert.GetNextNo(startNo);
            }
            // A positive return counts as saved; anything else only traces an error, and the
            // caller resets the form either way.
            if ((int)GlobalPref.CallServeRequest(TransMethods.CreateCarton, optCarton.SelectedID, m_strCartonNo).ReturnData > 0)
            {
                General.ShowMessage(GlobalPref.GetResourceValueResx("DataSavedSucessfully"));
                return;
            }
            General.TraceError("Error");
        }

        /// <summary>
        /// Reprints numbers already issued below the current prefix. txtMaxCount gives the first
        /// number and the quantity gives the count; nothing is saved.
        /// </summary>
        private void btnRePrint_Click()
        {
            Regex pattern = new Regex("(?<Alpha>[a-zA-Z]*)(?<Numeric>[0-9]*)");

            Match match = pattern.Match(m_grdCartonGen.txtPrefix.Text.Trim());

            if (m_grdCartonGen.optLayoutName.SelectedID > 0)
            {
                m_grdCartonGen.lblLayout.Foreground = Brushes.Black;
                if (m_grdCartonGen.txtMaxCount.Text.Trim() != string.Empty)
                {
                    m_grdCartonGen.lblStartNo.Foreground = Brushes.Black;
                    // Numeric is the last number already issued, one less than the prefix digits.
                    // With no digits it is -1, so every reprint is rejected.
                    int Numeric = (match.Groups["Numeric"].Value == String.Empty ? 0 : Convert.ToInt32(match.Groups["Numeric"].Value)) - 1;
                    // Both ends of the range must stay at or below Numeric. For example, prefix
                    // "CT100" gives 99: starting from 95 with quantity 5 ends at 99 and passes,
                    // while quantity 6 ends at 100 and fails. A quantity of 0 passes here and
                    // DoAction still prints one label.
                    if ((Convert.ToInt32(m_grdCartonGen.txtMaxCount.Text) <= Numeric) && ((Convert.ToInt32(m_grdCartonGen.txtMaxCount.Text) + Convert.ToInt32(m_grdCartonGen.txtQty.Text) - 1) <= Numeric))
                    {
                        // The reprint start keeps the prefix letters and takes the typed digits as
                        // typed, so "CT" with 95 gives "CT95".
                        m_strCartonNo = match.Groups["Alpha"].Value + m_grdCartonGen.txtMaxCount.Text;
                        DoAction(true);
                        ResetData();
                    }
                    else
                    {
                        General.StatusBar.SetMessage(FStatusControl.ImageType.Error, "Skid Number Exceeded", "");
                    }
                }
                else
                {
                    m_grdCartonGen.lblStartNo.Foreground = Brushes.Red;
                }
            }
            else
            {
                m_grdCartonGen.lblLayout.Foreground = Brushes.Red;
            }
        }

        private void m_grdCartonGen_TextBoxLostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Expands m_strCartonNo into one label per unit of quantity and sends them to the designer
        /// for printing or preview. For example, quantity 3 from "CT100" gives CT100 and the next
        /// two numbers from GetNextNo.
        /// </summary>
        private void DoAction(bool bIsPrint)
        {
            List<string> arrLabel = null;
            // The quantity is parsed before the try block, so a parse failure here is not caught
            // below; only failures from the designer are shown in a message box.
            int iQty = (Convert.ToInt32(m_grdCartonGen.txtQty.Text) > 0) ? Convert.ToInt32(m_grdCartonGen.txtQty.Text) : 1;
            string StartNo = m_strCartonNo;
            arrLabel = new List<string>();

            for (int i = 0; i < iQty; i++)
            {
                arrLabel.Add(StartNo);
                StartNo = FConvert.GetNextNo(StartNo);
            }

            try
            {
                if (bIsPrint)
                {
                    CallWindow(ClickButton.Print, arrLabel, iQty);

                }
                if (!bIsPrint)
                {
                    CallWindow(ClickButton.Preview, arrLabel, iQty);
                }
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message);
            }
        }

        /// <summary>
        /// Toggles between print mode and reprint mode, and each switch clears the reprint start.
        /// Reprint mode needs a prefix: without one the box is unchecked again and the start-number
        /// caption turns red.
        /// </summary>
        private void m_grdCartonGen_EnableRePrintChecked(object sender, RoutedEventArgs e)
        {
            if (m_grdCartonGen.txtPrefix.Text != string.Empty)
            {
                if (m_grdCartonGen.chkEnableRePrint.IsChecked == true)
                {
                    m_grdCartonGen.txtMaxCount.Text = "";
                    m_grdCartonGen.txtMaxCount.IsEnabled = true;
                    m_grdCartonGen.btnPrint.IsEnabled = false;
                    m_grdCartonGen.btnRePrint.IsEnabled = true;
                }
                else
                {
                    m_grdCartonGen.txtMaxCount.Text = "";
                    m_grdCartonGen.txtMaxCount.IsEnabled = false;
                    m_grdCartonGen.btnPrint.IsEnabled = true;
                    m_grdCartonGen.btnRePrint.IsEnabled = false;
                }
            }
            else
            {
                m_grdCartonGen.chkEnableRePrint.IsChecked = false;
                m_grdCartonGen.lblPrefix.Foreground = Brushes.Red;
            }
        }

        private void m_grdCartonGen_TextBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects typed text containing anything other than digits or control characters, so
            // typed input into the numeric boxes stays digits only.
            e.Handled = !Array.TrueForAll<char>(e.Text.ToCharArray(), delegate(char c) { return Char.IsDigit(c) | Char.IsControl(c); });
        }

        private void btnCancel_Click()
        {
            // Closes the tab hosting this screen. The screen must sit directly in an FMDITabItem
            // inside an FMDITab, otherwise the casts throw.
            FMDITabItem tabItem = (FMDITabItem)this.Parent;
            FMDITab Tab = (FMDITab)((FMDITabItem)this.Parent).Parent;

            Tab.RemoveTabItem(tabItem);
        }

        /// <summary>
        /// A carton with a non-empty server prefix fills the start number and enables Print and
        /// Preview; a carton without one, or no carton at all, resets the form.
        /// </summary>
        private void optCarton_SelectedIDChanged(object sender, OptionArgs o)
        {
            Output oOutput;
            // The id is saved first because ResetData sets optCarton.SelectedID to 0; it is
            // restored afterwards so the chosen carton stays selected while the rest of the form
            // is cleared.
            int iSelectedID = 0;
            iSelectedID = optCarton.SelectedID;
            if (optCarton.SelectedID > 0)
            {
                lblCarton.Foreground = Brushes.Black;
                oOutput = GlobalPref.CallServeRequest(TransMethods.GetCartonPrefix, optCarton.SelectedID);
                if (Convert.ToString(oOutput.ReturnData).Trim() != string.Empty)
                {
                    m_grdCartonGen.lblPrefix.Foreground = Brushes.Black;
                    m_grdCartonGen.btnPrint.IsEnabled = true;
                    m_grdCartonGen.btnPreview.IsEnabled = true;
                    m_grdCartonGen.txtPrefix.Text = Convert.ToString(oOutput.ReturnData);

                }
                else
                {
                    ResetData();
                    optCarton.SelectedID = iSelectedID;
                }
            }
            else
            {
                ResetData();
            }
        }

        /// <summary>
        /// Returns the form to its idle state: no carton or layout, all action buttons off, counts
        /// at "0", prefix and start number empty, and reprint mode off.
        /// </summary>
        private void ResetData()
        {
            optCarton.SelectedID = 0;
            m_grdCartonGen.optLayoutName.SelectedID = -1;
            m_grdCartonGen.btnPrint.IsEnabled = false;
            m_grdCartonGen.btnPreview.IsEnabled = false;
            m_grdCartonGen.btnRePrint.IsEnabled = false;
            m_grdCartonGen.txtMaxCount.IsEnabled = false;
            m_grdCartonGen.txtMaxCount.Text = "0";
            m_grdCartonGen.txtQty.Text = "0";
            m_grdCartonGen.txtPrefix.Text = "";
            m_strCartonNo = "";
            m_grdCartonGen.chkEnableRePrint.IsChecked = false;
        }
    }
}
