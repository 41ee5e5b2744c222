/*
 * Runs the one-time setup of the transaction entry screen for the voucher type in m_iVoucherType,
 * then either shows an existing transaction or prepares a new entry. It first asks the user which
 * view to use, and cancelling that popup closes the screen. It then loads the field list, voucher
 * settings, action triggers and info panels from the server through GlobalPref.CallServeRequest.
 * For returns with PostVAT on, it may create a missing VAT advance field and close the screen.
 * Next it builds the header, grid and footer, fills the summary bar from the resulting columns and
 * footer fields, and ends with DisplayTransaction or ResetScreen. m_bLoaded is set only when every
 * step reaches the end.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using FControls;

namespace Focus.Transactions.UI
{
    public partial class wndTransactions : Grid, ITabMdi, ITabClose
    {
        /// <summary>
        /// Loaded handler declared async void so it can await PrefetchMasters, DisplayTransaction
        /// and ResetScreen; the code after each await resumes on the UI thread.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            bool bLog = true;
            // WPF can raise Loaded again when the element re-enters the visual tree, so bLoaded
            // keeps setup to one run, and m_bClosing stops it once closing has begun.
            if (bLoaded || m_bClosing)
                return;
            bLoaded = true;
            // Masking with 0xFF00 keeps only the second byte of the voucher type, so 0x0A05 and
            // 0x0A07 both become 0x0A00; this value is compared with VTTYPE members for returns,
            // notes and payments further down.
            var iTranType = (VTTYPE)(m_iVoucherType & 0xFF00);
            m_bSalesType = FConvert.IsItSales(m_iVoucherType);
            m_bNegative = FConvert.IsItNegative(m_iVoucherType);
            m_bInwardsDoc = FConvert.IsItInwardVoucher(m_iVoucherType);

            // The grid row count comes from the "voucherrows" registry value; zero or a negative
            // value falls back to 200 rows.
            var iVoucherRows = Convert.ToInt32(FConvert.GetRegistryValue("voucherrows"));
            grdBody.GridRows = iVoucherRows > 0 ? iVoucherRows : 200;
            grdBody.AllowUserToDeleteRows = true;
            dOrigPopupHeight = grdScreen.RowDefinitions[2].ActualHeight;
            int viewId = 0, viewCount = 0;

            try
            {
                // The popup result selects the field set: -1 means cancelled, 0 means the full
                // voucher field list, and a positive id means that user view's fields.
                var views = new UserViews();
                views.ShowViewPopup(m_iVoucherType);
                viewId = views.ViewId;
                viewCount = views.ViewCount;
                // On cancel the screen closes and m_bClosing is set so later Loaded events return
                // at once; when hosted in a Grid, the code walks three parents up to the
                // wndTransactionHome and closes it as well.
                if (viewId == -1)
                {
                    CloseScreen(false);
                    m_bClosing = true;
                    if (Parent is Grid)
                        ((wndTransactionHome)((Grid)((Grid)this.Parent).Parent).Parent).CloseScreen();
                    return;
                }

                if (viewId == 0)
                {
                    // A non-zero voucher type in the transaction header takes precedence over
                    // m_iVoucherType, and the current language id selects the captions.
                    var _arrFields = GlobalPref.CallServeRequest(TransMethods.get_TranFields, m_objTrans.Header.VoucherType != 0 ? m_objTrans.Header.VoucherType : m_iVoucherType, CurrentData.get().LanguageId);
                    m_arrFields = (VWVoucherFields[])_arrFields.ReturnData;
                }
                else
                {
                    //Using ViewID 
                    var objViewData = (VWViewData)GlobalPref.CallServeRequest(TransMethods.get_TransVouchView, m_objTrans.Header.VoucherType != 0 ? m_objTrans.Header.VoucherType : m_iVoucherType, viewId).ReturnData;
                    // The view supplies its own field list, but the loop below corrects its
                    // header/body placement against the complete field list.
                    m_arrFields = objViewData.Fields;

                    var _arrFields = GlobalPref.CallServeRequest(TransMethods.get_TranFields, m_objTrans.Header.VoucherType != 0 ? m_objTrans.Header.VoucherType : m_iVoucherType, CurrentData.get().LanguageId);
                    var allFields = (VWVoucherFields[])_arrFields.ReturnData;
                    // The 0x7F000000 mask keeps only the flag bits of each field id. Master fields
                    // copy bBody from the matching full-list field and stay unchanged if no match
                    // exists. Collateral ledger, reference type and reference number fields are
                    // always placed in the body.
                    for (int i = 0; i < m_arrFields.Length; ++i)
                    {
                        var tempFields = allFields.Where(p => p.iFieldId == m_arrFields[i].iFieldId).ToArray();

                        switch ((VTFIELDFLAG)(m_arrFields[i].iFieldId & 0x7F000000))
                        {
                            case VTFIELDFLAG.FLAG_MASTER:
                                if (tempFields.Length != 0)
                                    m_arrFields[i].bBody = tempFields[0].bBody;
                                break;
                            
                            case VTFIELDFLAG.FLAG_COLLADGER: 
                            case VTFIELDFLAG.FLAG_REFTYPE: 
                            case VTFIELDFLAG.FLAG_REFNO:
                                m_arrFields[i].bBody = true;
                                break;

                            default:
                                break;
                        }
                    }

                    m_bView = true;
                    // Field id 1, when the view has it, supplies the caption of the document
                    // number label and whether the document number box can be edited.
                    var dateField = m_arrFields.Where(p => p.iFieldId == 1).ToArray();
                    if (dateField.Length != 0)
                    {
                        lblDocNo.Content = dateField[0].sCaption;
                        txtDocNo.IsEnabled = !dateField[0].bReadOnly;
                    }

                    // The view can also make the body read-only, limit the screen to authorization
                    // and hide the Net total used by the summary bar below.
                    grdBody.ReadOnly = objViewData.BodyReadOnly;
                    m_bAuthOnly = objViewData.AuthorizeOnly;
                    m_bHideNet = objViewData.HideNet;
                }
            
                // Settings are fetched only if none were supplied. In both branches, Title and the
                // tab header are filled from the document name only while they are still null, so
                // values set earlier are kept.
                if (m_objVoucherSettings == null)
                {
                    var output = GlobalPref.CallServeRequest(TransMethods.get_VoucherSetting, m_iVoucherType);
                    m_objVoucherSettings = (VWVoucherSettings)output.ReturnData;
                    if (Title == null) Title = m_objVoucherSettings.Documents.Name;
                    // Invalidating the parent FMDITab redraws the tab strip so the new header
                    // appears.
                    if (Parent is FMDITabItem && ((FMDITabItem)Parent).Header == null)
                    {
                        ((FMDITabItem)Parent).Header = m_objVoucherSettings.Documents.Name;
                        ((FMDITab)((FMDITabItem)Parent).Parent).InvalidateVisual();
                    }
                }
                else
                {
                    if (Title == null) Title = m_objVoucherSettings.Documents.Name; 
                    if (Parent is FMDITabItem && ((FMDITabItem)Parent).Header == null)
                    {
                        ((FMDITabItem)Parent).Header = m_objVoucherSettings.Documents.Name;
                        ((FMDITab)((FMDITabItem)Parent).Parent).InvalidateVisual();
                    }
                }
                
                InitializeRibbon();

                //Get Entry Screen Action Triggers 
                var _arrTriggers = GlobalPref.CallServeRequest(TransMethods.get_TransVouchTriggersByVoucher, m_iVoucherType);
                // iAction is a set of bit flags, so a trigger is listed in m_lstSms whenever its
                // Sms bit is set, whatever other actions it also carries; m_lstSms stores trigger
                // indexes, not the triggers, and is appended to rather than cleared here.
                if (_arrTriggers != null)
                {
                    m_arrTriggers = (VWVoucherTriggers[])_arrTriggers.ReturnData;
                    if (m_arrTriggers != null && m_arrTriggers.Length > 0)
                    {
                        //  SMS
                        for (int i = 0; i < m_arrTriggers.Length; i++)
                        {
                            if ((m_arrTriggers[i].iAction & (int)EntryScreenActions.Sms) > 0)
                                m_lstSms.Add(i);
                        }
                    }
                }

                //Get Info Panel For View
                var infoOutput = GlobalPref.CallServeRequest(TransMethods.get_TranInfoPanel, m_iVoucherType);
                m_arrVWInfoPanel = (VWInfoPanel[])infoOutput.ReturnData;
                var lstIPs = new List<Masters.DataStructs.InfoPanel>();
                var lstVariables = new List<Masters.DataStructs.VariableDtls>();

                // A null or empty panel array hides the slider; otherwise each non-null panel
                // becomes a slider entry according to its type.
                if (m_arrVWInfoPanel != null)
                {
                    if (m_arrVWInfoPanel.Length == 0)
                        grdInfoPanelSlider.Visibility = Visibility.Collapsed;
                    else
                        grdInfoPanelSlider.Visibility = Visibility.Visible;
                    
                    for (int i = 0; i < m_arrVWInfoPanel.Length; i++)
                    {
                        if (m_arrVWInfoPanel[i] != null)
                        {
                            if(m_arrVWInfoPanel[i].Type == InfoType.SIP_LNK)
                            {
                                // The link panel shows the current voucher between the previous
                                // and next vouchers from settings, and node double-clicks go to
                                // objLinkCtrl_NodeDoubleClick.
                                CLinkVoucher objLinkCtrl = new CLinkVoucher();
                                objLinkCtrl.IsShowAbbreviation = true;
                                objLinkCtrl.NodeDoubleClick += new CLinkVoucher.NodeClickEventHandler(objLinkCtrl_NodeDoubleClick);
                                objLinkCtrl.CurrentVoucher = new IdNamePair(m_iVoucherType, m_objVoucherSettings.Documents.Name ,m_objVoucherSettings.Misc.Abbr);
                                objLinkCtrl.PreviousVouchers = m_objVoucherSettings.PrevVouchers;
                                objLinkCtrl.NextVouchers = m_objVoucherSettings.NextVouchers;
                                IdNamePair objPair = new IdNamePair();
                                objPair.Name = m_arrVWInfoPanel[i].sPanelName;
                                objPair.Tag = objLinkCtrl;
                                grdInfoPanelSlider.AddControls(new Common.DataStructs.IdNamePair[] { objPair });
                            }
                            else if(m_arrVWInfoPanel[i].Type == InfoType.SIP_IMG)
                            {
                                // The image panel places the screen's existing img control in the
                                // slider.
                                IdNamePair objPair = new IdNamePair();
                                objPair.Name = m_arrVWInfoPanel[i].sPanelName;
                                objPair.Tag = img;
                                grdInfoPanelSlider.AddControls(new Common.DataStructs.IdNamePair[] { objPair });
                            }
                            else if (m_arrVWInfoPanel[i].Type == InfoType.SIP_RPT || m_arrVWInfoPanel[i].Type == InfoType.SIP_RPT_CHART
                                    || m_arrVWInfoPanel[i].Type == InfoType.SIP_RPT_GRAPH || m_arrVWInfoPanel[i].Type == InfoType.SIP_RPT_LIST || m_arrVWInfoPanel[i].Type == InfoType.SIP_RPT_LIST_CHART)
                            {
                                // The five report panel types each get a grdInfoPanelReport built
                                // from the panel id, the voucher type and the numeric panel type.
                                grdInfoPanelReport objGRDReport = new grdInfoPanelReport(m_arrVWInfoPanel[i].PanelId, m_iVoucherType, (int)m_arrVWInfoPanel[i].Type, null);
                                IdNamePair objPair = new IdNamePair();
                                objPair.Name = m_arrVWInfoPanel[i].sPanelName;
                                objPair.Tag = objGRDReport;
                                grdInfoPanelSlider.AddControls(new Common.DataStructs.IdNamePair[] { objPair });
                            }
                            else
                            {
                                // Every other type becomes a user panel built from a procedure,
                                // and each variable's id is turned into a string for VariableName.
                                // Row is the index in m_arrVWInfoPanel, so row numbers skip
                                // indexes used by link, image or report panels.
                                lstVariables = new List<Masters.DataStructs.VariableDtls>();
                                for (int j = 0; j < m_arrVWInfoPanel[i].ArrVariables.Length; j++)
                                {
                                    lstVariables.Add(new Masters.DataStructs.VariableDtls() { Caption = m_arrVWInfoPanel[i].ArrVariables[j].sItemName, VariableName = m_arrVWInfoPanel[i].ArrVariables[j].iVariable.ToString() });
                                }
                                lstIPs.Add(new Masters.DataStructs.InfoPanel() { Buildfrom = ((byte)Common.DataStructs.IPBuildFrom.FromProcedure), Caption = m_arrVWInfoPanel[i].sPanelName, IsAdded = true, PanelId = m_arrVWInfoPanel[i].PanelId, PanelType = Masters.DataStructs.IPanelType.UserPanel, Row = i, RowSpan = 1, VariableColumns = lstVariables.ToArray() });
                            }
                        }
                    }
                    // All user panels are added in one call after the loop, even when the list is
                    // empty.
                    grdInfoPanelSlider.AddIPControl(lstIPs.ToArray());
                    }
                else
                {
                    grdInfoPanelSlider.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                // Any failure in the steps above is written to Transaction.log and traced, and
                // loading continues with whatever fields were assigned before the failure.
                if (bLog)
                    FConvert.LogFile("Transaction.log", ex.Message);                
                General.TraceError(ex.Message);
            }

            //vat advanced
            if (m_objVoucherSettings.Misc.PostVAT)
            {
                // For purchase and sales returns with PostVAT on, a system field captioned exactly
                // "VAT advance" must exist; when it is missing, it is created on the server and
                // the screen closes so it can be reopened with the new field.
                if (iTranType == VTTYPE.VT_PURCHASE_RETURN || iTranType == VTTYPE.VT_SALES_RETURN)
                {
                    var fields = m_arrFields.Where(p => (p.iFieldId & (int)VTFIELDFLAG.FLAG_SYSTEM) > 0 && p.sCaption == "VAT advance").ToArray();

                    if (fields.Length == 0)
                    {
                        FControls.FMessageBox.Show("VAT advance field not found. It will be created now and screen will be reset. You may need to re-login.", 
                            GlobalPref.GetResourceValueResx("Error"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        // Inward vouchers take the purchase VAT adjustment accounts and all others
                        // take the sales ones, for both the credit and debit sides.
                        bool isIn = FConvert.IsItInwardVoucher(m_iVoucherType); 
                        
                        VWVoucherFields objFT = new VWVoucherFields();

                        // The new field is a read-only header amount with 2 decimals rounded to
                        // .01; it adds to net, has no stock effect and posts to accounts.
                        objFT.bBody = false;
                        objFT.iDataTypeId = (byte)FCONTROLTYPE.Amount;
                        objFT.FormulaBehaviour = 0;
                        objFT.iNoDecimal = 2;
                        objFT.fRoundOffTo = .01M;
                        objFT.iAddToNet = (byte)NumConstants.ADD;
                        objFT.iAddToStock = (byte)NumConstants.NO_EFFECT;
                        objFT.bPostToAccount = true;
                        objFT.sCaption = "VAT advance";
                        objFT.bReadOnly = true;
                        objFT.iVoucherType = m_iVoucherType;
                        objFT.iCreditAccount = isIn ? Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Common, (int)CommonPref.VATInPURAdjustment) : Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Common, (int)CommonPref.VATInSALAdjustment);
                        objFT.iDebitAccount = isIn? Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Common, (int)CommonPref.VATOutPURAdjustment) : Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Common, (int)CommonPref.VATOutSALAdjustment);

                        // A positive return value from set_CreateFieldInsert closes the screen
                        // with CloseScreen(true); with zero, loading carries on without the field.
                        if (Convert.ToUInt32(Conn.Connection.CallServeRequest(ServiceType.TransportType, TransMethods.set_CreateFieldInsert, objFT, true).ReturnData) > 0)
                        {
                            CloseScreen(true);
                            return;
                        }
                    }
                }
            }

            // Bill-wise handling on save applies only when UpdateFA is set and the voucher is a
            // sales type or a credit or debit note.
            m_bOnSaveBillwise = m_objVoucherSettings.Misc.UpdateFA &&
                                   (m_bSalesType || iTranType == VTTYPE.VT_CREDIT_NOTE ||
                                    iTranType == VTTYPE.VT_DEBIT_NOTE);

            // The due-days source is read from PickDueDaysFrom only when CalculateDueDays equals
            // 1; otherwise -1 is stored.
            if (Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transaction,
                                    (int)TransactionPref.CalculateDueDays) == 1)
                m_iPickCreditDaysFrom = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transaction,
                                                            (int) TransactionPref.PickDueDaysFrom);
            else
                m_iPickCreditDaysFrom = -1;


            // Fields can still be null here if their request failed in the try above; in that case
            // a status message is shown and setup stops with m_bLoaded still false.
            if (m_arrFields == null)
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Information,
                                                GlobalPref.GetResourceValueResx("msgCantLoadFields"), "");
                return;
            }
            // When an inventory tag is configured and the voucher has the BANDREFNO field, a field
            // whose master type is that tag must also be present. Otherwise a message is shown,
            // the screen closes and the failure reason is set to Others.
            if (GlobalPref.Pref.InvTag > 0)
            {
                //Maintain reservation 
                if (m_arrFields.Where(p => p.iFieldId == (int)ACC_FIELDS.BANDREFNO).ToArray().Length != 0)
                {
                    if (m_arrFields.Where(p => p.iMasterTypeId == GlobalPref.Pref.InvTag).ToArray().Length == 0)
                    {
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("Inventory tag must be activated in order to use reservation."), "", MessageBoxButton.OK, MessageBoxImage.Stop);
                        CloseScreen(false);
                        m_iFailedReason = (byte)OpenScreenFailureReasons.Others;
                        return;
                    }
                }
            }

            // The summary built next reads grdBody.Columns, m_iGrossCol, m_lstScreenColIndex and
            // m_lstFooterFields, so it runs after these three calls.
            CreateHeaderControls();
            InitializeGrid();
            CreateFooterControl();

            // Any exception while building the summary bar is ignored, and loading continues
            // without it.
            try
            {
                var sis = new List<SummaryInfoData>();

                // Summary items are added in this order: the gross column if it is visible, then
                // visible screen columns not hidden from the summary, then footer fields not
                // hidden, then Net unless m_bHideNet is set.
                if (m_iGrossCol > 0)
                {
                    var grossCol = grdBody.Columns[m_iGrossCol];
                    if (!grossCol.Hidden)
                        sis.Add(new SummaryInfoData((grossCol.Tag as FieldProperties).FieldId, grossCol.HeaderText, 0, (byte)grossCol.Precision, 0));
                }

                for (int i = 0; i < m_lstScreenColIndex.Count; i++)
                {
                    var col = grdBody.Columns[m_lstScreenColIndex[i]];
                    var fp = col.Tag as FieldProperties;
                    if (!col.Hidden && !fp.HideFromSummary)
                        sis.Add(new SummaryInfoData(fp.FieldId, col.HeaderText, 0, (byte)col.Precision, fp.AddToNet));
                }

                for (int i = 0; i < m_lstFooterFields.Count; i++)
                {
                    if (!m_lstFooterFields[i].HideFromSummary)
                        sis.Add(new SummaryInfoData(m_lstFooterFields[i].FieldId, m_lstFooterFields[i].FieldName, 0, (byte)m_lstFooterFields[i].NoDecimals, m_lstFooterFields[i].AddToNet));
                }

                if (!m_bHideNet)
                    sis.Add(new SummaryInfoData(0, GlobalPref.GetResourceValueResx("Net"), 0, (byte)GlobalPref.DefaultCurrency.NoofDecimals, (byte)NumConstants.INFO_NET));

                // Bit value 64 of MiscFlag toggles the summary. The full list goes to SummaryMode
                // when toggled or when the voucher is not a sales type, and to DetailMode
                // otherwise. For a sales voucher without the toggle, DetailMode gets the full list
                // and SummaryMode gets only Net.
                m_bToggleSummary = (m_objVoucherSettings.Misc.MiscFlag & 64ul) != 0;
                var si = sis.ToArray();
                if (m_bToggleSummary || m_bSalesType == false) pnlSummaryBar.SummaryMode = si;
                else pnlSummaryBar.DetailMode = si;

                // Payment and receipt posting, manufacturing and other vouchers hide the summary
                // bar entirely; for the rest, the mode not given the full list shows only Net.
                if (iTranType == VTTYPE.VT_POST_CUSTOMER_PAYMENT || iTranType == VTTYPE.VT_POST_CUSTOMER_RECEIPT || iTranType == VTTYPE.VT_MANUFACTURING_VOUCHER || iTranType == VTTYPE.VT_OTHER_VOUCHER)
                {
                    pnlSummaryBar.Visibility = Visibility.Collapsed;
                }
                else if (!m_bHideNet)
                {
                    var netSummary = new[] { new SummaryInfoData(0, GlobalPref.GetResourceValueResx("Net"), 0, (byte)GlobalPref.DefaultCurrency.NoofDecimals, (byte)NumConstants.INFO_NET) };
                    if (m_bToggleSummary) pnlSummaryBar.DetailMode = netSummary;
                    else pnlSummaryBar.SummaryMode = netSummary;
                }

                // The summary bar is reloaded only when a user view was picked and more than one
                // view exists.
                if (viewId > 0 && viewCount > 1) pnlSummaryBar.Reload();
            }
            catch (Exception)
            {
            }

            // A non-zero header voucher type means a transaction to display; zero means a new
            // entry.
            if (m_objTrans.Header.VoucherType != 0)
            {
                // m_bLoading stays true while the transaction is displayed and the buttons are
                // set, and is cleared at the end of this branch.
                m_bLoading = true;
                m_strOldVoucherNo = m_objTrans.Header.DocNo;
                // A transaction with an empty document number gets the next number from the series
                // for its own date.
                if (m_objTrans.Header.DocNo == string.Empty)
                {
                    var si = new SeriesValues();
                    si.VoucherDate = new Date(m_objTrans.Header.Date, GlobalPref.CalType);
                    var objFT = GlobalPref.CallServeRequest(TransMethods.get_DocNo, m_iVoucherType, si);
                    m_objTrans.Header.DocNo = (string)objFT.ReturnData;
                }

                ImplementDefaultSecurity();

                // A zoomback needs body data, or the screen closes. The grid is reset and the
                // masters are prefetched before the display.
                if (m_bZoomback)
                {
                    if (m_objTrans.BodyData == null)
                    {
                        CloseScreen(false);
                        return;
                    }
                    grdBody.Reset();
                    await PrefetchMasters();
                }

                await DisplayTransaction();

                // The authorize, reject and stop buttons are enabled one by one by the user's
                // security rights, and only when authorization data exists and the transaction is
                // not write-locked; otherwise all three are disabled.
                if (m_objTrans.AuthData != null && m_objTrans.AuthData.Length > 0 &&
                    !m_objTrans.Header.Flags.WriteLocked)
                {
                    if (m_arrSecurityRights.Where(p => p == (int)MenuItems.Authorize).ToArray().Length > 0)
                        rbnTrans.EnableButton("btn_Authorize");
                    if (m_arrSecurityRights.Where(p => p == (int)MenuItems.UnAuthorize).ToArray().Length > 0)
                        rbnTrans.EnableButton("btn_Reject");
                    if (m_arrSecurityRights.Where(p => p == (int)MenuItems.StopAuthorization).ToArray().Length > 0)
                        rbnTrans.EnableButton("btn_Stop");
                }
                else
                {
                    rbnTrans.DisableButton("btn_Authorize");
                    rbnTrans.DisableButton("btn_Reject");
                    rbnTrans.DisableButton("btn_Stop");
                }
                m_bLoading = false;

                // For a zoomback by vid, the code finds the first body row whose column 0 equals
                // m_iZoombackId; ScrollToRow receives i + 1 while SelectRow receives i.
                if (m_bZoomback && m_objTrans.BodyData != null && m_objLoadBy == LoadTransactionBy.vid)
                {
                    for (int i = 0; i < m_objTrans.BodyData.Length; i++)
                    {
                        if (Convert.ToInt32(grdBody[i, 0]) == m_iZoombackId)
                        {
                            grdBody.ScrollToRow(i + 1);
                            grdBody.SelectRow(new int[] { i });
                            break;
                        }
                    }
                }
            }
            else
            {
                // A new entry is reset only while bResetCalledNotDone is still set.
                if (bResetCalledNotDone)
                    await ResetScreen(true, true, false);
            }
            // The document number box gets focus with its text selected, so typing replaces it.
            txtDocNo.Focus();
            txtDocNo.SelectAll();
            m_bLoaded = true;
        }
    }
}
