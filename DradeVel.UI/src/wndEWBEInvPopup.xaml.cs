/*
 * Shows a popup where the user picks e-way bill, e-invoice or both for the transaction given to
 * the constructor, then starts that generation. The constructor stores the transaction, settings,
 * field, row, e-way bill record and flags. btnOk_Click reads the checked radio button and runs the
 * checks: EWayBillCheckMessage, the sub-type rule and the nil/exempt flag. It then sets static
 * ClsDradeVel.Session values and calls GenerateEWayBillData or GenerateEInvoice with the stored
 * values. The session values are set before each generation call rather than passed as arguments.
 * A failed check shows a message and keeps the window open, except in the Both option, which asks
 * whether to generate the IRN alone and then closes.
 */
namespace DradeVel.UI
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using FControls;
    using DradeVel.BL;
    using Focus.Transactions.DataStructs;
    using Focus.TranSettings.DataStructs;

    public partial class wndEWBEInvPopup : FPopupWindow
    {
        /// <summary>
        /// Stored constructor arguments, passed unchanged to GenerateEWayBillData or
        /// GenerateEInvoice in btnOk_Click.
        /// </summary>
        Transaction objTransG = new Transaction();
        VWVoucherSettings objSettingsG = new VWVoucherSettings();
        int iFieldIdG = 0;
        string strFieldNameG = "";
        /// <summary>
        /// Assigned from the constructor, so the generation calls receive the caller's row index.
        /// </summary>
        int iRowindexG = 0;
        /// <summary>
        /// E-way bill record from the caller; only EWayBillCheckMessage reads it, through iEWId,
        /// iSendMsgType and iEWBEnable.
        /// </summary>
        DradeVel.DataStructs.GSTEWayBill _EWayBill = new DradeVel.DataStructs.GSTEWayBill();
        /// <summary>
        /// Sub-type code from the caller. In the e-way bill option, values 0, 2, 6, 7 and 9 add a
        /// blocking message when the transaction has no e-way bill number yet.
        /// </summary>
        private int iSubType = -1;
        /// <summary>
        /// When true, the e-invoice and Both options refuse to generate and show the nil/exempt
        /// message; the e-way bill option ignores it.
        /// </summary>
        private bool bNilNonGSTExemptExists = false;
        /// <summary>
        /// Business type copied into ClsDradeVel.Session.BusinessType before generation.
        /// </summary>
        string sBType = string.Empty;

        public wndEWBEInvPopup(Transaction objTrans, VWVoucherSettings objSettings, int iFieldId, string strFieldName, int iRowindex , DradeVel.DataStructs.GSTEWayBill objEWayBill , string BusinessType , int iSubTypeCode , bool bNilNonGSTExempt)
        {
            InitializeComponent();
            this.objTransG = objTrans;
            this.objSettingsG = objSettings;
            this.iFieldIdG = iFieldId;
            this.strFieldNameG = strFieldName;
            this.iRowindexG = iRowindex;
            bNilNonGSTExemptExists = bNilNonGSTExempt;
            iSubType = iSubTypeCode;
            _EWayBill = objEWayBill;
            sBType = BusinessType;
            // PreviewKeyDown tunnels from the window down, so Escape reaches this handler even
            // when a child control has focus.
            this.PreviewKeyDown += new KeyEventHandler(HandleEsc);

            
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            ClsDradeVel objDradeVel = new ClsDradeVel();
            
            if (rbnNone.IsChecked == true)
            {
                this.Close();
            }

            // Shown while generation runs; each blocking-message path blanks it first.
            lblStatus.Content = "Please wait...";

            // These values are shared through ClsDradeVel.Session rather than passed to the
            // generation calls. EWBIRNboth is reset here so that only the Both branch, which sets
            // it to true, leaves it on for this click.
            ClsDradeVel.Session.BusinessType = sBType;
            ClsDradeVel.Session.EWBIRNboth = false;
            if (rbnewb.IsChecked == true)
            {
                
                string sMessage = EWayBillCheckMessage();
                string EwayNo = string.Empty;
                // The e-way bill number is the Tag of the first HeaderExtra entry named
                // EWaybillNo; with no such entry, or a null Tag (Convert.ToString gives an empty
                // string), EwayNo stays empty.
                if (objTransG.HeaderExtra.Where(x => x.Name == "EWaybillNo").ToList().Count > 0)
                {
                    EwayNo = Convert.ToString(objTransG.HeaderExtra.Where(x => x.Name == "EWaybillNo").ToList()[0].Tag);
                }
                if (EwayNo=="")
                {
                    // Example: sub-type 2, no e-way bill number and iEWBEnable 5 gives "E-Way Bill
                    // fields are mandatory. and Generate e-invoice before generating e-waybill or
                    // use both option." With an existing number the sub-type is not checked.
                    if (iSubType == 0 || iSubType == 2 || iSubType == 6 || iSubType == 7 || iSubType == 9)
                    {
                        string sAdditionalMessage = string.Empty;
                        if (!string.IsNullOrEmpty(sMessage))
                        {
                            sAdditionalMessage = "Generate e-invoice before generating e-waybill or use both option.";
                            sMessage = sMessage + " and " + sAdditionalMessage;
                        }
                        else
                        {
                            sAdditionalMessage = "Generate e-invoice before generating e-waybill or use both option.";
                            sMessage = sAdditionalMessage;
                        }
                    }
                }
                // Any message blocks generation and leaves the popup open so another option can be
                // chosen.
                if (!string.IsNullOrEmpty(sMessage))
                {
                    lblStatus.Content = "   ";
                    FMessageBox.Show(sMessage, "DradeVel", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    objDradeVel.GenerateEWayBillData(objTransG, objSettingsG, iFieldIdG, strFieldNameG, iRowindexG);
                    this.Close();
                }
            }
            else if (rbneinv.IsChecked == true)
            {
                if (bNilNonGSTExemptExists)
                {
                    lblStatus.Content = "";
                    FMessageBox.Show("Do not include exempted, nil, non-gst products along with taxable products in same invoice.", "Focus-eInvoice", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    // The wait cursor is scoped to the using block, so it covers only the
                    // generation call.
                    using (new OverrideCursor(Cursors.Wait))
                    {
                        // The e-invoice and Both options both call GenerateEInvoice; Session.EWB
                        // tells them apart, false here and true in Both when the e-way bill checks
                        // pass.
                        ClsDradeVel.Session.EWB = false;
                        objDradeVel.GenerateEInvoice(objTransG, objSettingsG, iFieldIdG, strFieldNameG, iRowindexG);
                    }
                    this.Close();
                }
            }
            else if (rbnboth.IsChecked == true)
            {
                if (bNilNonGSTExemptExists)
                {
                    lblStatus.Content = "";
                    FMessageBox.Show("Do not include exempted, nil, non-gst products along with taxable products in same invoice.", "Focus-eInvoice", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    bool bEWB = true;
                    ClsDradeVel.Session.EWBIRNboth = true;
                    // Unlike the e-way bill option, Both does not check the sub-type or an
                    // existing e-way bill number, and a failed check does not block but offers an
                    // IRN-only run.
                    string sMessage = EWayBillCheckMessage();

                   if (!string.IsNullOrEmpty(sMessage))
                    {
                        bEWB = false;
                        lblStatus.Content = "";
                        // Yes generates the e-invoice with Session.EWB false; No generates
                        // nothing. The popup closes after the prompt either way.
                        MessageBoxResult MSGBOX = FMessageBox.Show(sMessage + " Do you want to generate e-Invoice IRN?", "e-Invoice", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (MSGBOX == MessageBoxResult.Yes)
                        {
                            lblStatus.Content = "Please wait...";
                            ClsDradeVel.Session.EWB = bEWB;
                            ClsDradeVel.Session.BusinessType = sBType;
                            using (new OverrideCursor(Cursors.Wait))
                            {
                              objDradeVel.GenerateEInvoice(objTransG, objSettingsG, iFieldIdG, strFieldNameG, iRowindexG);
                            }
                        }
                    }
                    else
                    {
                        ClsDradeVel.Session.EWB = bEWB;
                        ClsDradeVel.Session.BusinessType = sBType;
                        using (new OverrideCursor(Cursors.Wait))
                        {
                           objDradeVel.GenerateEInvoice(objTransG, objSettingsG, iFieldIdG, strFieldNameG, iRowindexG);
                        }
                        this.Close();
                    }
                    this.Close();
                }
            }  
        }

        /// <summary>
        /// The e-way bill checks shared by the e-way bill and Both options. They run only when an
        /// e-way bill record exists (iEWId above zero); otherwise the message is empty and
        /// generation proceeds. In sandbox the online-sending switch is not checked; only the
        /// per-voucher codes 4 and 5 block generation.
        /// </summary>
        private string EWayBillCheckMessage()
        {
            string sMessage = string.Empty;
            if (_EWayBill.iEWId > 0)
            {
                if (!DradeVel.BL.BL_General.bSandBox && _EWayBill.iSendMsgType != 2)
                {
                    sMessage = "E-Way Bill online not enabled.";
                }
                else if (_EWayBill.iEWBEnable == 4)
                {
                    sMessage = "E-Way Bill not enabled for this voucher.";
                }
                else if (_EWayBill.iEWBEnable == 5)
                {
                    sMessage = "E-Way Bill fields are mandatory.";
                }
            }
            return sMessage;
        }

        /// <summary>
        /// Escape closes without generating anything.
        /// </summary>
        void HandleEsc(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
