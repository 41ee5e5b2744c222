/*
 * Hosts a tab page that generates and prints consecutive skid or pallet number labels for an entry
 * type chosen in optSkid, using a selectable label layout. A cached list of prefixes and
 * last-issued numbers, loaded from the server, supplies the start number for the chosen series.
 * Print turns prefix, start number and quantity into label strings and sends them to the invoice
 * designer for silent printing. It then saves the new last number on the server and reloads the
 * list. Reprint mode instead lets the user type a start number and prints only if the whole range
 * was already issued, without saving. Toolbar clicks arrive through one ButtonClicked handler that
 * dispatches to the per-button methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using FControls;
using Focus.Transactions.DataStructs;
using Focus.Common.DataStructs;
using Focus.Printing.UI;
using Focus.RD.DataStructs;
using System.Text.RegularExpressions;

namespace Focus.Transactions.UI
{
    public partial class wndSkidDefinition : Grid
    {
        /// <summary>
        /// Either "Skid" or "Pallet", set once in the constructor from the palletizing preference;
        /// used for the caption, the label field name and status messages.
        /// </summary>
        string strSkid = null;
        /// <summary>
        /// One entry per issued series as the server returns it: ID is compared with
        /// optSkid.SelectedID, Name holds the prefix and Tag the last number issued. Replaced as a
        /// whole by LoadPrefixMaxCount and read by the lost-focus and reprint handlers.
        /// </summary>
        private List<IdNamePair> m_lstPrefixAndMaxCount = new List<IdNamePair>();
        /// <summary>
        /// Filters the layout list and is passed to the designer, so layouts are both offered and
        /// created under this one report id.
        /// </summary>
        int m_iReportId = (int)DefaultReport.Skid;
        public wndSkidDefinition()
        {
            InitializeComponent();
            // Layouts are kept in a company-specific table, so the current company's suffix is
            // appended to the table name.
            m_grdSkidDefinition.optLayoutName.TableView = string.Format("cCore_InvoiceLayout{0}", global::Focus.Common.DataStructs.FConvert.GetSuffix(global::Focus.TranSettings.DataStructs.CurrentData.Get().CompanyId));
            m_grdSkidDefinition.optLayoutName.Filter = string.Format(" iReportId = {0}", m_iReportId);
            LoadPrefixMaxCount();
            m_grdSkidDefinition.btnRePrint.IsEnabled = false;
          
            optSkid.OptionType = Common.DataStructs.OptionControlType.StandardOption;
            optSkid.MasterTypeId = (int)MasterType.EntryType;
            optSkid.MandatoryFields = "sPrefix";
            // When the CoreMasters module bit is set, the option also fetches the entry type's
            // starting number, which the lost-focus handler uses for a series with no history.
            if ((Convert.ToInt32(Application.Current.Properties["ModulesImplemented"]) & (int)Modules.CoreMasters) > 0)
            {
                optSkid.MandatoryFields = optSkid.MandatoryFields + ",sStartingNumber";
            }
            // The prefix comes only from the selected entry type and is filled in by
            // optSkid_SelectedIDChanged.
            m_grdSkidDefinition.txtPrefix.IsEnabled = false;
            if (global::Focus.TranSettings.DataStructs.Preference.GetValue(GlobalPref.Preferences, global::Focus.TranSettings.DataStructs.PreferenceCategories.PosConfiguration, (int)PosConfiguration.PalletizingMode) == (int)TrnConfig_PalletOrSkid.Skid)
            {
                strSkid = "Skid";
            }
            else
            {
                strSkid = "Pallet";
            }
            lblSkid.Text = strSkid;
        }

        /// <summary>
        /// Asks the server for every known prefix and last number and replaces the cached list. On
        /// failure the message is shown and the previous list stays in place.
        /// </summary>
        private void LoadPrefixMaxCount()
        {

            IdNamePair[] arrSkidData;
            try
            {
                Output output = GlobalPref.CallServeRequest(new object[] { TransMethods.GetSkidPrefixAndMaxCount, true });
                // as A=>Prefix, B=>MaxCount[how much skid generated]
                arrSkidData = (IdNamePair[])output.ReturnData;
                m_lstPrefixAndMaxCount = arrSkidData.ToList();

            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Previews the labels that Print would produce. A missing layout or an empty start number
        /// both turn only the layout label red; the entry type is not checked here.
        /// </summary>
        private void btnPreview_Click()
        {
            if (m_grdSkidDefinition.optLayoutName.SelectedID > 0 && m_grdSkidDefinition.txtMaxCount.Text != "")
            {
                m_grdSkidDefinition.lblLayout.Foreground = Brushes.Black;
                DoAction(false);
            }
            else
            {
                m_grdSkidDefinition.lblLayout.Foreground = Brushes.Red;
            }
        }

        /// <summary>
        /// Checks entry type, layout and start number in that order, turning the first missing
        /// one's label red and stopping. On success it prints, then saves so the server records the
        /// range, then reloads the list so the next computed start number follows the printed
        /// range, and finally clears the inputs.
        /// </summary>
        private void btnPrint_Click()
        {
            if (optSkid.SelectedID > 0)
            {
                lblSkid.Foreground = Brushes.Black;
                if (m_grdSkidDefinition.optLayoutName.SelectedID > 0)
                {
                    m_grdSkidDefinition.lblLayout.Foreground = Brushes.Black;
                    if (m_grdSkidDefinition.txtMaxCount.Text.Trim() == string.Empty)
                    {
                        m_grdSkidDefinition.lblStartNo.Foreground = Brushes.Red;
                        return;
                    }
                    m_grdSkidDefinition.lblStartNo.Foreground = Brushes.Black;
                    DoAction(true);
                    Save();
                    LoadPrefixMaxCount();
                    m_grdSkidDefinition.txtMaxCount.Text = m_grdSkidDefinition.txtPrefix.Text = String.Empty;
                    m_grdSkidDefinition.txtQty.Text = Convert.ToString(0);
                    m_grdSkidDefinition.optLayoutName.SelectedID = -1;
                    optSkid.SelectedID = 0;
                }
                else
                {
                    m_grdSkidDefinition.lblLayout.Foreground = Brushes.Red;
                }
            }
            else
            {
                lblSkid.Foreground = Brushes.Red;
            }
        }


        /// <summary>
        /// Fetches the last saved number from the server and splits the first entry's Name into
        /// leading letters and following digits, e.g. "SK105" gives "SK" and 105. The number
        /// becomes the Tag of the cached entry whose ID matches the selected entry type, or a new
        /// entry is appended if none does. An empty digit group makes Convert.ToInt64 throw
        /// FormatException.
        /// </summary>
        private void LoadLastSavedSkidNumber()
        {
            IdNamePair[] arrSkid;
            string sPrefix;
            bool bIsFlag = false;
            Output oOutput;
            Regex syllablePattern = new Regex("(?<Alpha>[a-zA-Z]*)(?<Numeric>[0-9]*)");
            oOutput = GlobalPref.CallServeRequest(new object[] { TransMethods.GetSkidPrefixAndMaxCount, false });
            // as A=>Prefix, B=>MaxCount[how much skid generated]
            sPrefix = ((IdNamePair[])(oOutput.ReturnData))[0].Name.ToString();
            var syllableMatcher = syllablePattern.Match(sPrefix);
            sPrefix = syllableMatcher.Groups["Alpha"].Value;
            arrSkid = m_lstPrefixAndMaxCount.ToArray();
            for (int i = 0; i < arrSkid.Length; i++)
            {
                if (arrSkid[i].ID == optSkid.SelectedID)
                {
                    arrSkid[i].Tag = Convert.ToInt64(syllableMatcher.Groups["Numeric"].Value);
                    bIsFlag = true;
                    break;
                }
            }
            // The edited array is written back so the cached list carries the new Tag.
            if (bIsFlag == true)
            {
                m_lstPrefixAndMaxCount.Clear();
                m_lstPrefixAndMaxCount.AddRange(arrSkid);
            }
            else
            {
                m_lstPrefixAndMaxCount.Add(new IdNamePair(optSkid.SelectedID, sPrefix, Convert.ToInt64(syllableMatcher.Groups["Numeric"].Value)));
            }
        }

        /// <summary>
        /// Builds one label per requested copy from the prefix and consecutive numbers beginning at
        /// the start-number box, then hands them to the designer for print or preview. Example:
        /// prefix "SK", start 7, quantity 3 gives SK7, SK8, SK9.
        /// </summary>
        private void DoAction(bool bIsPrint)
        {
            // A quantity of zero or less still yields one label. Non-numeric text in these boxes
            // throws here, outside the try block.
            int _iQty = Convert.ToInt32(m_grdSkidDefinition.txtQty.Text) > 0 ? Convert.ToInt32(m_grdSkidDefinition.txtQty.Text) : 1;
            List<string> arrLabels = null;
            arrLabels = new List<string>();

            int _iMaxCount = (Convert.ToInt32(m_grdSkidDefinition.txtMaxCount.Text));

            for (int i = 0; i < _iQty; i++)
            {
                arrLabels.Add("" + m_grdSkidDefinition.txtPrefix.Text + (_iMaxCount++));
            }
            // Only errors raised by the designer are caught and shown as a message.
            try
            {
                if (bIsPrint)
                {
                    CallWindow(ClickButton.Print, arrLabels, _iQty);
                }
                if (!bIsPrint)
                {
                    CallWindow(ClickButton.Preview, arrLabels, _iQty);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnCancel_Click()
        {
            // Closes the tab holding this grid; the casts require the grid to sit directly in an
            // FMDITabItem inside an FMDITab, otherwise they throw InvalidCastException.
            FMDITabItem oItemToRemove = (FMDITabItem)Parent;
            ((FMDITab)((FMDITabItem)Parent).Parent).RemoveTabItem(oItemToRemove); ;
        }

        /// <summary>
        /// Sends start number, quantity, entry type id and prefix to the server so it can record
        /// the last number issued. The quantity uses the same minimum of one as DoAction, so the
        /// saved range matches what was printed. A positive result shows the success message;
        /// anything else is only traced.
        /// </summary>
        private void Save()
        {

            int _iQty = Convert.ToInt32(m_grdSkidDefinition.txtQty.Text);
            _iQty = _iQty > 0 ? Convert.ToInt32(m_grdSkidDefinition.txtQty.Text) : 1;
            Output oOutput = GlobalPref.CallServeRequest(new object[] { TransMethods.UpdateSkidLabelLastNumber, Convert.ToInt32(m_grdSkidDefinition.txtMaxCount.Text), _iQty, optSkid.SelectedID, m_grdSkidDefinition.txtPrefix.Text });
            var bResult = oOutput.ReturnData;
            if (Convert.ToInt32(bResult) > 0)
            {
                General.ShowMessage(GlobalPref.GetResourceValueResx("DataSavedSucessfully"));
            }
            else
            {
                General.TraceError("Error");
            }


        }

        /// <summary>
        /// Opens the designer without labels or a loaded layout, to create a new layout under this
        /// report id.
        /// </summary>
        private void btnNew_Click()
        {
            CallWindow(ClickButton.New, null, 1);
        }

        /// <summary>
        /// Edits the chosen layout; does nothing when none is selected.
        /// </summary>
        private void btnEdit_Click()
        {
            if (m_grdSkidDefinition.optLayoutName.SelectedID > 0)
            {
                CallWindow(ClickButton.Modify, null, 1);
            }
        }
        /// <summary>
        /// Configures a designer for this report with one header field carrying arrLabels. For
        /// every event except New it loads the selected layout, sets TotalLabels to one copy per
        /// label (three labels give {1,1,1}) and TotalLabel to the count. Print runs a silent print
        /// without showing the window; Preview shows it as a WPF window; New and Modify open it as
        /// a dialog.
        /// </summary>
        private void CallWindow(ClickButton oEvent, List<string> arrLabels, int iTotalLabel)
        {
            List<int> arrTotalLabels = new List<int>();
            if (arrLabels != null)
            {
                for (int i = 0; i < arrLabels.Count; i++)
                {
                    arrTotalLabels.Add(1);
                }
            }
            wndInvoiceDesigner _wndVinvoiceDesigner = new wndInvoiceDesigner();
            _wndVinvoiceDesigner.HeaderGroups = GetVoucherFields(arrLabels);
            _wndVinvoiceDesigner.ReportType = ReportList.Body;
            _wndVinvoiceDesigner.ReportID = m_iReportId;
            _wndVinvoiceDesigner.ModuleType = (Module)Enum.Parse(typeof(Module), Module.Transaction.ToString());
            if (oEvent != ClickButton.New)
            {
                _wndVinvoiceDesigner.Layout = new ComboData(m_grdSkidDefinition.optLayoutName.SelectedID, m_grdSkidDefinition.optLayoutName.Text);
                _wndVinvoiceDesigner.LoadLayout(true, false);
                _wndVinvoiceDesigner.TotalLabels = arrTotalLabels.ToArray();
                _wndVinvoiceDesigner.TotalLabel = iTotalLabel;
            }
            if (oEvent == ClickButton.Preview)
            {
                _wndVinvoiceDesigner.DisplayType = DisplayWindow.WPFWindow;
            }

            if (oEvent == ClickButton.Print)
            {
                _wndVinvoiceDesigner.ExecuteClickEvent(ClickEvent.SilentPrint);
            }
            else
            {
                _wndVinvoiceDesigner.ShowDialog();
            }
        }

        /// <summary>
        /// Same setup as the Print path of CallWindow, always loading the selected layout, but
        /// triggers SilentPrintFromCode.
        /// </summary>
        private void PrintBarcode(List<string> arrLabels, int iTotalLabel)
        {
            wndInvoiceDesigner _wndVinvoiceDesigner = new wndInvoiceDesigner();
            List<int> arrTotalLabels = new List<int>();
            if (arrLabels != null)
            {
                for (int i = 0; i < arrLabels.Count; i++)
                {
                    arrTotalLabels.Add(1);
                }
            }
            _wndVinvoiceDesigner.HeaderGroups = GetVoucherFields(arrLabels);
            _wndVinvoiceDesigner.ReportType = ReportList.Body;
            _wndVinvoiceDesigner.ReportID = m_iReportId;
            _wndVinvoiceDesigner.ModuleType = (Module)Enum.Parse(typeof(Module), Module.Transaction.ToString());
            _wndVinvoiceDesigner.Layout = new ComboData(m_grdSkidDefinition.optLayoutName.SelectedID, m_grdSkidDefinition.optLayoutName.Text);
            _wndVinvoiceDesigner.LoadLayout(true, false);
            _wndVinvoiceDesigner.TotalLabels = arrTotalLabels.ToArray();
            _wndVinvoiceDesigner.TotalLabel = iTotalLabel;
            _wndVinvoiceDesigner.ExecuteClickEvent(ClickEvent.SilentPrintFromCode);
        }


        /// <summary>
        /// Wraps the labels in a single header group with MasterId 2 that contains one string field
        /// under the TotalItems field id, named after strSkid, e.g. "Pallet Number".
        /// </summary>
        private List<HeaderGroup> GetVoucherFields(List<string> arrLabels)
        {
            HeaderGroup _oHeaderGroup = null;
            List<TemplateFields> _arrFields = null;
            List<HeaderGroup> _arrHeaderGroups = new List<HeaderGroup>();
            _oHeaderGroup = new HeaderGroup();
            _oHeaderGroup.MasterId = 2;
            _oHeaderGroup.GroupName = "Header";
            _arrFields = new List<TemplateFields>();
            // The flag is set only while the field is built and cleared right after.
            GlobalPref.IsDontConvertField = true;
            global::Focus.TranSettings.DataStructs.Preference.GetValue(GlobalPref.Preferences, global::Focus.TranSettings.DataStructs.PreferenceCategories.PosConfiguration, (int)PosConfiguration.PalletizingMode);
            string sSkidText = string.Empty;
            sSkidText = strSkid + " Number";

            _arrFields.Add(GetTemplateField(arrLabels, (int)FieldList.TotalItems, sSkidText, MasterDataType.String));
            GlobalPref.IsDontConvertField = false;
            _oHeaderGroup.Fields = _arrFields.ToArray();
            _arrHeaderGroups.Add(_oHeaderGroup);
            return _arrHeaderGroups;
        }
        /// <summary>
        /// Creates one template field whose Values are the label strings in order; a null list, as
        /// passed for New and Modify, gives an empty array. MasterType is TableLogo only for image
        /// fields, otherwise -1.
        /// </summary>
        private TemplateFields GetTemplateField(List<string> arrLabels, int iFieldId, string sFieldName, MasterDataType oDataType)
        {
            List<object> arrValue = new List<object>();
            TemplateFields _oFields = new TemplateFields
            {
                FieldId = iFieldId,
                Name = sFieldName,
                DataType = oDataType
            };
            _oFields.MasterType = oDataType == MasterDataType.Image ? (int)MasterType.TableLogo : -1;
            if (arrLabels != null)
            {
                arrValue.AddRange(arrLabels.ToArray());
            }
            _oFields.Values = arrValue.ToArray();
            return _oFields;
        }

        /// <summary>
        /// Computes the next start number for the selected entry type and prefix, only while Print
        /// is enabled. An existing series continues at its stored Tag plus one, e.g. Tag 42 gives
        /// 43. A new series starts at 1, or at the entry type's starting number when CoreMasters is
        /// implemented and that value is not blank. Also called directly with null arguments after
        /// a selection change.
        /// </summary>
        private void m_grdSkidDefinition_TextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            if (m_grdSkidDefinition.btnPrint.IsEnabled)
            {
                m_grdSkidDefinition.txtMaxCount.Text = "";
                long? lIsSkidExist = null;
                var lPrefixs = m_lstPrefixAndMaxCount.Where(p => p.Name == m_grdSkidDefinition.txtPrefix.Text.Trim() && p.ID == optSkid.SelectedID).Select(p => p.Name).ToList();
                // if skid is exist then get max count
                if (lPrefixs.Count > 0)
                {
                    // This lookup compares the untrimmed prefix; if it finds nothing, First throws
                    // and the catch falls back to 0, so the start becomes 1.
                    try
                    {
                        m_grdSkidDefinition.txtMaxCount.Text = Convert.ToString(lIsSkidExist = m_lstPrefixAndMaxCount.Where(p => p.Name == m_grdSkidDefinition.txtPrefix.Text && p.ID == optSkid.SelectedID).Select(p => Convert.ToInt64(p.Tag)).First());
                    }
                    catch (Exception)
                    {
                        m_grdSkidDefinition.txtMaxCount.Text = "0";
                    }
                    m_grdSkidDefinition.txtMaxCount.Text = Convert.ToString(Convert.ToInt64(m_grdSkidDefinition.txtMaxCount.Text) + 1);
                    return;
                }// if skid is not exist then maxcount is 1
                else
                {
                    string sValue = "1";
                    if ((Convert.ToInt32(Application.Current.Properties["ModulesImplemented"]) & (int)Modules.CoreMasters) > 0)
                    {
                        object oStartingNo = optSkid.GetMandatoryValue("sStartingNumber");
                        if (oStartingNo != null && !string.IsNullOrWhiteSpace(Convert.ToString(oStartingNo)))
                        {
                            sValue = Convert.ToString(oStartingNo);
                        }

                    }
                    m_grdSkidDefinition.txtMaxCount.Text = sValue;
                }


            }
        }

        /// <summary>
        /// Cancels any text input containing a character that is neither a digit nor a control
        /// character.
        /// </summary>
        private void m_grdSkidDefinition_TextBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !Array.TrueForAll<char>
                   (e.Text.ToCharArray(), delegate(char c)
                   { return char.IsDigit(c) || char.IsControl(c); });
        }

        /// <summary>
        /// Validates like Print, then requires the prefix to exist in the cached list under any
        /// entry type. The range must lie within the stored last number of the series matching both
        /// prefix and entry type: with last number 50, start 48 and quantity 3 end at 50 and print,
        /// while quantity 4 reaches 51 and reports the number exceeded. Nothing is saved, so the
        /// stored last number is unchanged.
        /// </summary>
        private void btnRePrint_Click()
        {
            if (optSkid.SelectedID > 0)
            {
                lblSkid.Foreground = Brushes.Black;
                if (m_grdSkidDefinition.optLayoutName.SelectedID > 0)
                {
                    m_grdSkidDefinition.lblLayout.Foreground = Brushes.Black;
                    var lPrefixs = m_lstPrefixAndMaxCount.Select(p => p.Name).ToList();
                    if (lPrefixs.Contains(m_grdSkidDefinition.txtPrefix.Text))
                    {
                        if (m_grdSkidDefinition.txtMaxCount.Text.Trim() != string.Empty)
                        {
                            m_grdSkidDefinition.lblStartNo.Foreground = Brushes.Black;
                            var _lMaxCount = m_lstPrefixAndMaxCount.Where(p => p.Name == m_grdSkidDefinition.txtPrefix.Text && p.ID == optSkid.SelectedID).Select(p => (long?)Convert.ToInt64(p.Tag)).ToList().FirstOrDefault();
                            // If no series matches, the null maximum fails both comparisons. The
                            // quantity here is taken raw, so 0 checks start minus one, while
                            // DoAction still prints one label.
                            if (Convert.ToInt32(m_grdSkidDefinition.txtMaxCount.Text) <= _lMaxCount && ((Convert.ToInt32(m_grdSkidDefinition.txtMaxCount.Text) + Convert.ToInt32(m_grdSkidDefinition.txtQty.Text)) - 1) <= _lMaxCount)
                            {
                                DoAction(true);
                                m_grdSkidDefinition.txtMaxCount.Text = m_grdSkidDefinition.txtPrefix.Text = String.Empty;
                                m_grdSkidDefinition.txtQty.Text = Convert.ToString(0);
                                m_grdSkidDefinition.optLayoutName.SelectedID = -1;
                            }
                            else
                            {
                                General.StatusBar.SetMessage(FStatusControl.ImageType.Error, strSkid + " Number Exceeded", "");
                            }
                        }
                        else
                        {
                            m_grdSkidDefinition.lblStartNo.Foreground = Brushes.Red;
                        }
                    }
                    else
                    {
                        General.StatusBar.SetMessage(FStatusControl.ImageType.Error, strSkid + " Does not Exist", "");
                    }
                }
                else
                {
                    m_grdSkidDefinition.lblLayout.Foreground = Brushes.Red;
                }
            }
            else
            {
                lblSkid.Foreground = Brushes.Red;
            }
        }

        /// <summary>
        /// Routes toolbar clicks from the embedded control to the matching handler; any other
        /// button type is ignored.
        /// </summary>
        private void m_grdSkidDefinition_ButtonClicked(object Sender, ClickButtonType e)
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
        /// Switches between reprint mode, where the start number is typed and only Reprint is
        /// enabled, and normal mode, where it is computed and only Print is enabled. Both modes
        /// clear the start number and reset the quantity to 0.
        /// </summary>
        private void m_grdSkidDefinition_EnableRePrintChecked(object sender, RoutedEventArgs e)
        {
            if (m_grdSkidDefinition.chkEnableRePrint.IsChecked == true)
            {
                m_grdSkidDefinition.txtMaxCount.Text = "";
                m_grdSkidDefinition.txtQty.Text = Convert.ToString(0);
                m_grdSkidDefinition.txtMaxCount.IsEnabled = true;
                m_grdSkidDefinition.btnPrint.IsEnabled = false;
                m_grdSkidDefinition.btnRePrint.IsEnabled = true;
            }
            else
            {
                m_grdSkidDefinition.txtMaxCount.Text = "";
                m_grdSkidDefinition.txtQty.Text = Convert.ToString(0);
                m_grdSkidDefinition.txtMaxCount.IsEnabled = false;
                m_grdSkidDefinition.btnPrint.IsEnabled = true;
                m_grdSkidDefinition.btnRePrint.IsEnabled = false;
            }
        }

        /// <summary>
        /// Fills the prefix from the first mandatory value, which is sPrefix because it is listed
        /// first in MandatoryFields, then recomputes the start number. A blank prefix or no
        /// selection leaves the box empty.
        /// </summary>
        private void optSkid_SelectedIDChanged(object sender, OptionArgs o)
        {
            m_grdSkidDefinition.txtPrefix.Text = "";
            if (optSkid.SelectedID > 0)
            {
                lblSkid.Foreground = Brushes.Black;
                string[] strPrefix = (string[])optSkid.MandatoryValues;
                if (strPrefix[0].Trim() != string.Empty)
                {
                    m_grdSkidDefinition.lblPrefix.Foreground = Brushes.Black;
                    m_grdSkidDefinition.txtPrefix.Text = strPrefix[0];
                }
            }
            m_grdSkidDefinition_TextBoxLostFocus(null, null);
        }
    }
}
