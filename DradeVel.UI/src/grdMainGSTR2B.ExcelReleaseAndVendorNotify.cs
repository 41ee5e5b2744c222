/*
 * Releases a COM object after use and mails the checked rows of the GSTR-2B detailed report to
 * their vendors. NotifyMail finds the grid behind the selected tab, collects the rows whose
 * first-column checkbox is ticked, and groups them by vendor name and GSTIN. It asks wndNotifyData
 * once for the address choice, then builds one PDF per vendor in the application's GSTR2 Upload
 * folder and mails it through objBLG2. Both methods report failures in message boxes, and
 * NotifyMail also logs them. The shared sError field carries error text back from the lookup, PDF
 * and mail calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DradeVel.BL;
using DradeVel.DataStructs;
using FControls;
using Focus.Common.DataStructs;

namespace DradeVel.UI
{
    /// <summary>
    /// The GSTR-2B screen's members no piece holds: the Excel objects' release and the vendor
    /// notification its detailed report's Notify button calls.
    /// </summary>
    public partial class grdMainGSTR2B
    {
        /// <summary>
        /// Lowers the runtime wrapper's COM reference count through Marshal.ReleaseComObject. An
        /// exception from the release is shown to the user instead of being thrown on, and a full
        /// garbage collection is forced on both paths.
        /// </summary>
        private void releaseobject(object obj)
        {
            try
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
                obj = null;
            }
            catch (Exception ex)
            {
                obj = null;
                FMessageBox.Show("Exception Occured while releasing object " + ex.ToString(), "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // The finally block runs whether the release succeeded or threw, so a collection
                // follows every call.
                GC.Collect();
            }
        }

        /// <summary>
        /// Mails the checked rows of the selected tab to their vendor as a PDF, as the GSTR-2A
        /// screen notifies: one vendor gets the address chosen in wndNotifyData; several vendors get
        /// each their own address (the vendor choice) or all the one address typed.
        /// </summary>
        private void NotifyMail()
        {
            try
            {
                DataGrid dgv = null;
                // The selected tab's element name picks the grid. A tab that is not listed leaves
                // dgv null, and the method then returns without any message.
                switch (((FrameworkElement)tcDetailsReportGrids.SelectedItem).Name)
                {
                    case "tabitemPartialmatchedData": dgv = dgPartialMatchedData; break;
                    case "tabitemProbablematchedData": dgv = dgProbablematchedData; break;
                    case "tabitemMismatchedData": dgv = dgMismatchedData; break;
                    case "tabitemNotAvblInACData": dgv = dgNotAvblInACData; break;
                    case "tabitemAvblInACData": dgv = dgAvblInACData; break;
                }
                if (dgv == null)
                    return;
                // The tab's header text is used both as the PDF title and as the title argument of
                // the mail call.
                string sTitle = Convert.ToString(((HeaderedContentControl)tcDetailsReportGrids.SelectedItem).Header);

                List<GSTR2Report> lstChecked = new List<GSTR2Report>();
                // The selection checkbox is taken to be the check-box column shown at display
                // position 0. Each row's tick is read from its generated cell, not from the data
                // item.
                var cb = dgv.Columns.OfType<DataGridCheckBoxColumn>().FirstOrDefault(c => c.DisplayIndex == 0);
                foreach (var item in dgv.Items)
                {
                    var cbSingleRow = cb.GetCellContent(item) as System.Windows.Controls.CheckBox;
                    // Items that are not GSTR2Report are skipped even when their box is ticked.
                    if (cbSingleRow != null && cbSingleRow.IsChecked == true && item is GSTR2Report)
                        lstChecked.Add((GSTR2Report)item);
                }
                if (lstChecked.Count == 0)
                {
                    FMessageBox.Show("Check atleast one checkbox in Grid.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Stop);
                    return;
                }

                string sCompanyName = objPref.sCompanyName;
                if (string.IsNullOrWhiteSpace(sCompanyName))
                {
                    FMessageBox.Show("Company Name is not defined in the respective Tag.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Grouping uses name and GSTIN together, so one name under two GSTINs counts as
                // two vendors. For example, ticked rows A/G1, A/G1 and B/G2 make two groups, so
                // bMultipleVendor is true.
                var lstVendors = lstChecked.GroupBy(x => new { x.CustomerVendor, x.GSTIN }).ToList();
                bool bMultipleVendor = lstVendors.Count > 1;
                // lstVendors has at least one group here, because an empty check list has already
                // returned. For one vendor the dialog opens with that vendor's name and GSTIN. For
                // several vendors it opens blank with the multi-vendor flag set.
                wndNotifyData wndNotify = bMultipleVendor ? new wndNotifyData("", "", true) : new wndNotifyData(lstVendors[0].Key.CustomerVendor, lstVendors[0].Key.GSTIN, false);
                wndNotify.ShowDialog();

                // Each PDF is named from the vendor name and GSTIN inside this folder, so a later
                // send for the same vendor writes to the same file name.
                string sPath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "GSTR2 Upload";
                int iSent = 0, iNoMail = 0;
                using (new OverrideCursor(Cursors.Wait))
                {
                    foreach (var vendor in lstVendors)
                    {
                        // The address typed in the dialog is the default. It is replaced per
                        // vendor only when several vendors were checked and the dialog's vendor
                        // option is on.
                        string sMail = wndNotify.sEmailId;
                        if (bMultipleVendor && wndNotify.bCustomerVendor)
                            sMail = objBLG2.GetCustomerEmailId(iCompId, vendor.Key.CustomerVendor, vendor.Key.GSTIN, ref sError);
                        if (string.IsNullOrWhiteSpace(sMail))
                        {
                            // A vendor without an address is counted and skipped, so the rest
                            // still get mail. A single message after the loop reports all such
                            // vendors.
                            iNoMail++;
                            continue;
                        }

                        List<GSTRFields> lstRows = vendor.Select(x => new GSTRFields()
                        {
                            VoucherType = x.VType, Vtype = x.VName, VNo = x.InvNo, VDate = x.InvDate, BillNo = x.BillNo, BillDate = x.BillDate,
                            iTag = x.iTag, GSTIN = x.GSTIN, CustomerVendor = x.CustomerVendor, BusinessType = x.BusinessType, Item = x.Item, HSNSAC = x.HSNSAC,
                            InvValue = x.InvValue, TaxableValue = x.TaxableValue, CGST = x.CGST, SGST = x.SGST, IGST = x.IGST, Cess = x.Cess, Rate = x.Rate,
                            Select = x.Select, Flag = x.Flag, sReferenceType = x.sReferenceType
                        }).ToList();
                        string sFileName = vendor.Key.CustomerVendor + " " + vendor.Key.GSTIN + ".pdf";
                        // A failed PDF is only logged, with no message box. That vendor is neither
                        // sent nor counted as missing an address.
                        if (!new PDFCreation().GeneratePDF(sPath, sFileName, lstRows, new List<GSTRFields>(), sTitle, vendor.Key.CustomerVendor, sCompanyName, true, ref sError))
                        {
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR2B] GeneratePDF : " + sError);
                            continue;
                        }
                        // A failed send shows sError only when it has text. Either way the loop
                        // moves on to the next vendor.
                        if (objBLG2.SendingEmail(sPath + "\\" + sFileName, sMail, sCompanyName, sTitle, ref sError))
                            iSent++;
                        else if (!string.IsNullOrEmpty(sError))
                            FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                // The success and no-address messages are independent, so a run with both outcomes
                // shows both.
                if (iSent > 0)
                    FMessageBox.Show("Mail sent successfully.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                if (iNoMail > 0)
                    FMessageBox.Show("Mail cannot be sent as there is/are no Email addresse(s) available for selected vendor(s).", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR2B] NotifyMail : " + ex.Message);
            }
        }
    }
}
