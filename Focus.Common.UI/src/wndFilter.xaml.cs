/*
 * Hosts a grdReportFilter in a popup, forwarding report settings and voucher field loading to it,
 * and on OK can save the chosen filters to the server for the current user. The setters write
 * straight into the inner grid built in the constructor. Loaded places that grid into grdMain and
 * shows or hides the save checkbox according to m_bShowFilterSaving. After a successful save, the
 * report's cached parameters are removed from the application properties and IsFilterSaved returns
 * true.
 */
namespace Focus.Common.UI
{
    using Focus.Common.DataStructs;
    using Focus.RD.DataStructs;
    using Focus.TranSettings.DataStructs;
    using FControls;
    using System.Collections.Generic;
    using System.Windows;

    public partial class wndFilter : FPopupWindow
    {
        /// <summary>
        /// Holds all the filter state; created in the constructor but attached to grdMain only when
        /// the window loads.
        /// </summary>
        grdReportFilter m_grdAdvanced;
        /// <summary>
        /// Set through SaveCheckHidden; when true, the save checkbox is hidden and OK skips saving
        /// even if the box is checked.
        /// </summary>
        bool m_bShowFilterSaving;
        /// <summary>
        /// Becomes true only after a successful server save, or when IsFilterSaved is set.
        /// </summary>
        bool m_bFilterSaved;

        public uint ReportId
        {
            set { m_grdAdvanced.ReportId = value; }
        }

        public bool IsDateRangeOption
        {
            set { m_grdAdvanced.IsDateRangeOption = value; }
        }

        public bool VoucherSpecific
        {
            set { m_grdAdvanced.VoucherSpecific = value; }
        }

        public bool EnableBetweenDocNos
        {
            set { m_grdAdvanced.EnableBetweenDocNos = value; }
        }

        /// <summary>
        /// Read by OK before saving; a null value means nothing is saved.
        /// </summary>
        public _Filter[] FilterSource
        {
            get
            {
                return m_grdAdvanced.FilterSource;
            }
        }

        public bool SaveCheckHidden
        {
            set
            {
                m_bShowFilterSaving = value;
                // Despite its name, setting true hides the checkbox (in Loaded) and turns saving
                // off.
                chkSave.IsChecked = false;
            }
        }

        public bool IsFilterSaved
        {
            get { return m_bFilterSaved; }
            // Setting this also ticks or clears the save checkbox, so true preselects saving.
            set { chkSave.IsChecked = m_bFilterSaved = value; }
        }
 


        public wndFilter()
        {
            InitializeComponent();
            // The inner grid is built here so the setters above can be used before the window
            // loads.
            m_grdAdvanced = new grdReportFilter();
        }

        public string LoadVoucherFields(IdNamePair[] arrFields)
        {
            return m_grdAdvanced.LoadVoucherFields(arrFields);
        }

        /// <summary>
        /// Passes the default transaction set type to the inner grid.
        /// </summary>
        public string LoadVoucherFields(IdNamePair[] arrFields, _Filter[] arrFIlter)
        {
            return m_grdAdvanced.LoadVoucherFields(arrFields, arrFIlter, TransactionSetType.Default);
        }

        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            chkSave.Visibility = System.Windows.Visibility.Visible;
            if (m_bShowFilterSaving)
                chkSave.Visibility = System.Windows.Visibility.Hidden;
            // Clearing first lets the same grid be added again if Loaded runs more than once,
            // since an element can have only one parent.
            grdMain.Children.Clear();
            grdMain.Children.Add(m_grdAdvanced);
        }
 

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            if (chkSave.IsChecked == true && !m_bShowFilterSaving)
            {
                // Saving needs a known report and filters; otherwise the filters are applied
                // without saving.
                if (m_grdAdvanced.ReportId > 0 && m_grdAdvanced.FilterSource != null)
                {
                    // An empty or null result means success; any other text is an error message,
                    // as the check below treats it.
                    string strResult = (string)GeneralCommon.CallServeRequest(new object[] { RDMethods.SaveReportInteractiveFilter,
                        m_grdAdvanced.ReportId, m_grdAdvanced.FilterSource, CurrentData.get().UserId });

                    if (!string.IsNullOrEmpty(strResult))
                    {
                        System.Windows.MessageBox.Show(strResult, "Saving failed");
                        // Returning keeps the window open so the user can change the filters or
                        // untick saving.
                        return;
                    }
                    else
                    {
                        // The cached parameters for this report are dropped so the saved filter is
                        // loaded next time.
                        UpdateCache();
                        m_bFilterSaved = true;
                        DialogResult = true;
                        this.Close();
                    }
                }
                else
                {
                    DialogResult = true;
                }
            }
            else
            {
                DialogResult = true;
                this.Close();
            }
            this.Close();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            // Resets the inner grid's filters while the window stays open.
            m_grdAdvanced.clear();
        }

        /// <summary>
        /// Updates cache data
        /// </summary>
        private void UpdateCache()
        {
            // The cached list pairs a report id, held in ID, with that report's parameters, as
            // matched below.
            object objFilter = Application.Current.Properties[new RDKEYS().KEY_LOAD_REPORT_PARAMETER];
            // Only an exact List<IdValuePair> is handled; other values in the cache slot are left
            // alone.
            if (objFilter != null && objFilter.GetType() == typeof(List<IdValuePair>))
            {
                List<IdValuePair> lstArgs = (List<IdValuePair>)objFilter;
                for (int i = 0; i < lstArgs.Count; i++)
                {
                    if (lstArgs[i].ID == m_grdAdvanced.ReportId)
                    {
                        // Removes only the first entry for this report.
                        lstArgs.RemoveAt(i);
                        break;
                    }
                }
                // Writes the same list back; RemoveAt has already changed it in place.
                Application.Current.Properties[new RDKEYS().KEY_LOAD_REPORT_PARAMETER] = lstArgs;
            }
        }
    }
}
