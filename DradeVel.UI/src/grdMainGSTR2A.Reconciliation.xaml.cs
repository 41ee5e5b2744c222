/*
 * Imports and shapes GSTR-2A data for reconciliation in this grid, and binds a tag picker for the
 * current company and year. The offline path takes B2B and credit/debit note data from a file
 * chosen in wndImportFile. It can filter that data by a counterparty GSTIN and a business type. It
 * flattens the data into GSTR2Report rows and merges rows per invoice and rate. It then passes the
 * merged lists to FillGSTR2Data. The online path asks the user whether to download, and on "Yes"
 * starts the bgGSTAPI background worker; the completed handler then releases that worker. Both
 * paths reset the shared lists lstDVGST, lstG2B2B and lstG2CDNR at the start.
 */
namespace DradeVel.UI
{
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.ComponentModel;
    using System.Data;

    using FControls;

    using Microsoft.Win32;
    using System.Windows.Controls;
    using DradeVel.DataStructs;
    using Focus.Common.DataStructs;
    using DradeVel.BL;
    using System.Data.SqlClient;
    using System.Windows.Input;
    using System.Linq;
    using Focus.TranSettings.DataStructs;
    using System.Data.Odbc;
    using System.Web.Script.Serialization;
    using TelsaRix.Schema.Models.GSTR1;
    using System.Security.Cryptography;
    using System.IO.Compression;
    using Newtonsoft.Json;
    using TelsaRix.Schema.Models;

    #endregion


    /// <summary>
    /// Interaction logic for grdMainGSTR2A.xaml
    /// </summary>
    public partial class grdMainGSTR2A : Grid
    {
        /// <summary>
        /// Binds the multi-entity tag option control to the tag master set in preferences
        /// (objPref.iTag) for the company. A null result from GetTagsData means failure and is
        /// reported. An empty list leaves the control and its label untouched, so they keep
        /// whatever enabled state and table they already had.
        /// </summary>
        private void BindOptTags()
        {
            try
            {
                int iYearId = BL.GetiYearID.iYearID;
                // sError is filled by reference and is only read when the call returns null.
                var ltsag = objBLPref.GetTagsData(iCompId, objPref.iTag, ref sError);
                if (ltsag != null)
                {
                    if (ltsag.Count() > 0)
                    {
                        foptMultyEntiyTag.IsEnabled = true;
                        lblMultyentity.IsEnabled = true;
                        // The lookup table name is the first tag's TableName, an underscore and
                        // the year id. For example, TableName "Tag" with iYearID 3 gives "Tag_3".
                        // Only the first entry in the result is used.
                        foptMultyEntiyTag.TableView = string.Format(ltsag[0].TableName + "_" + iYearId.ToString());
                        // Hides masters whose iStatus is 1 or 5 and keeps only rows with iTreeId
                        // 0.
                        foptMultyEntiyTag.Filter = string.Format("(iStatus <> 1 and iStatus <> 5) and iTreeId = 0");
                        lblMultyentity.Content = ltsag[0].MasterName;
                    }
                }
                else
                {
                    // The error is logged first and then shown, so the log gets the text even if
                    // the dialog is dismissed without reading.
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR2A] BindOptTags : " + sError);
                    FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
            catch (System.Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR2A] BindOptTags : " + ex.Message.ToString());
                return;
            }
        }

        /// <summary>
        /// Builds reconciliation lists from an imported GSTR-2A file and reconciles them against
        /// book data through FillGSTR2Data. The three parameters are not used here and are passed
        /// unchanged to FillGSTR2Data. On a successful reconciliation the offline button is
        /// disabled.
        /// </summary>
        private void ReconciliationOfflineData(string sSEDates, int iEnableCrDrBodyFldsQuery, int iAggregateTurnover)
        {
            try
            {
                string dtStarttime = string.Empty;
                string dtEndtime = string.Empty;
                string sWserror = string.Empty;

                // The shared lists are reset so that rows from an earlier run never reach
                // FillGSTR2Data.
                lstDVGST = new List<GSTR2Report>();
                lstG2B2B = new List<GSTR2Report>();
                lstG2CDNR = new List<GSTR2Report>();
                string sMsg = string.Empty;
                string sPeriod = cmbMonths.Text.Trim();
                string sPeriodText = string.Empty;
                // The last four characters of the selected month text are parsed as the year.
                // Math.Max keeps the Substring start at zero for short text, but any text that is
                // not numeric there throws and lands in the catch below.
                int year = Convert.ToInt32(sPeriod.Substring(Math.Max(0, sPeriod.Length - 4)));
                // The first three characters, lowercased, are mapped to a month string by
                // GetMonthNum. The month is then placed in front of the year to form the period
                // passed to the import window.
                string monnth = objBLGen.GetMonthNum(sPeriod.Substring(0, 3).ToLower());
                sPeriodText = monnth + year.ToString();

                // The dialog is only shown when the window has not already set bClose. After it
                // closes, bClose decides whether the import goes on or the method returns.
                wndImportFile w = new wndImportFile("", sPrefGSTIN, sPeriodText, 0);
                if (!w.bClose)
                    w.ShowDialog();
                if (w.bClose)
                {
                    var selectedDoc = w.G2OfflineModel;
                    if (selectedDoc != null)
                    {
                        // b2b and cdn from the imported model replace the fields read below. If
                        // the model is null these fields keep their previous contents.
                        lstB2BData = selectedDoc.b2b;
                        lstCDNData = selectedDoc.cdn;
                        // This field is only set to true here and is never cleared in this method.
                        bBWRunWorkerCompleted = true;
                    }
                }
                else
                {
                    return;
                }

                if (bBWRunWorkerCompleted)
                {

                    using (new OverrideCursor(Cursors.Wait))
                    {
                        // lstB2BData and lstCDNData are read here as lists, so the model must
                        // supply non-null collections.
                        if (lstB2BData.Count > 0 || lstCDNData.Count > 0)
                        {
                            // Flattens the parsed B2B data into invoice rows. A null return
                            // signals failure, with the reason left in sError.
                            var sGSTR2AinvB2B = objBLG2.GetGSTR2AB2Binvoices(lstB2BData, ref sError);
                            if (sGSTR2AinvB2B == null)
                            {
                                FControls.FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                return;

                            }
                            var sGSTR2AinvCDN = objBLG2.GetGSTR2ACDNinvoices(lstCDNData, ref sError);
                            if (sGSTR2AinvCDN == null)
                            {
                                FControls.FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                return;
                            }
                            // At least one converted collection must have rows. When both are
                            // empty, the outer else reports it and no filtering or grouping runs.
                            if (sGSTR2AinvB2B.Count > 0 || sGSTR2AinvCDN.Count > 0)
                            {
                                if (sGSTR2AinvB2B.Count > 0 || sGSTR2AinvCDN.Count > 0)
                                {
                                    #region Filter Initialization
                                    // Only the first filter entry is used, and its GSTIN and
                                    // business type are trimmed. An empty or missing filter leaves
                                    // both values empty, which means no filtering.
                                    string sFltGSTN = string.Empty;
                                    string sFltBusType = string.Empty;
                                    if (lstGST1AFilter != null && lstGST1AFilter.Count() > 0)
                                    {
                                        if (!string.IsNullOrEmpty(lstGST1AFilter[0].GSTIN))
                                        {
                                            sFltGSTN = lstGST1AFilter[0].GSTIN.Trim();
                                        }
                                        if (!string.IsNullOrEmpty(lstGST1AFilter[0].BusinessType))
                                        {
                                            sFltBusType = lstGST1AFilter[0].BusinessType.Trim();
                                        }
                                    }

                                    #endregion

                                    if (!string.IsNullOrEmpty(sFltGSTN))
                                    {
                                        // Exact match on counterparty GSTIN. It is applied to both
                                        // collections before either one is grouped.
                                        sGSTR2AinvB2B = sGSTR2AinvB2B.Where(x => x.ctin == sFltGSTN).ToList();
                                        sGSTR2AinvCDN = sGSTR2AinvCDN.Where(x => x.ctin == sFltGSTN).ToList();
                                    }

                                    if (sFltBusType == "" || sFltBusType == "B2B")//if adding two collections separately in the same grid place duplicates tax values
                                    {
                                        // One GSTR2Report is made per converted B2B row. VName is
                                        // blank, and the text amounts and rate are converted to
                                        // decimal, so a non-numeric value throws here.
                                        List<GSTR2Report> ConSales = sGSTR2AinvB2B.Select(x => new GSTR2Report()
                                        {
                                            VType = x.VType,
                                            VName = "",
                                            CFS = x.cfs,
                                            chksum = x.chksum,
                                            Flag = x.flag,
                                            InvNo = x.inum,
                                            InvDate = x.idt,
                                            GSTIN = x.ctin,
                                            rchrg = x.rchrg,
                                            pos = x.pos,
                                            Document = x.inv_typ,
                                            InvValue = Convert.ToDecimal(x.val),
                                            TaxableValue = Convert.ToDecimal(x.txval),
                                            CGST = Convert.ToDecimal(x.camt),
                                            SGST = Convert.ToDecimal(x.samt),
                                            IGST = Convert.ToDecimal(x.iamt),
                                            Cess = Convert.ToDecimal(x.csamt),
                                            Rate = Convert.ToDecimal(x.rt),
                                            BusinessType = "B2B",
                                            elg = x.elg
                                        }).ToList();

                                        // lstDVGST keeps the ungrouped detail rows from both B2B
                                        // and CDN, while lstG2B2B gets the grouped ones.
                                        lstDVGST = lstDVGST.Concat(ConSales).ToList();

                                        // Rows are merged per invoice and rate. Taxable value,
                                        // CGST, SGST, IGST and cess are summed, but InvValue is
                                        // part of the key and is not summed. For example, two 18%
                                        // rows of one invoice with taxable 100 and 50 and CGST 9
                                        // and 4.5 become one row with 150 and 13.5. A 5% row of
                                        // the same invoice stays a separate row.
                                        List<GSTR2Report> lstSales = ConSales.GroupBy(x => new { x.VType, x.VName, x.CFS, x.InvNo, x.InvDate, x.InvValue, x.GSTIN, x.Document, x.Rate })
                                         .Select(y => new GSTR2Report()
                                         {
                                             VType = y.Key.VType,
                                             VName = y.Key.VName,
                                             CFS = y.Key.CFS,
                                             InvNo = y.Key.InvNo,
                                             InvDate = y.Key.InvDate,
                                             GSTIN = y.Key.GSTIN,
                                             InvValue = y.Key.InvValue,
                                             TaxableValue = y.Sum(z => z.TaxableValue),
                                             CGST = y.Sum(z => z.CGST),
                                             SGST = y.Sum(z => z.SGST),
                                             IGST = y.Sum(z => z.IGST),
                                             Cess = y.Sum(z => z.Cess),
                                             Rate = Convert.ToDecimal(y.Key.Rate),
                                             BusinessType = "B2B",
                                             Document = y.Key.Document,
                                             Action = y.FirstOrDefault().Action,
                                             Filing = y.FirstOrDefault().Filing,
                                         }).ToList();

                                        // This is a field-by-field copy of the grouped rows.
                                        // chksum, Flag, rchrg, pos and elg are not carried into
                                        // lstG2B2B.
                                        List<GSTR2Report> lstB2BSales = lstSales.Select(x => new GSTR2Report()
                                        {
                                            VType = x.VType,
                                            VName = x.VName,
                                            CFS = x.CFS,
                                            InvNo = x.InvNo,
                                            InvDate = x.InvDate,
                                            GSTIN = x.GSTIN,
                                            InvValue = Convert.ToDecimal(x.InvValue),
                                            TaxableValue = Convert.ToDecimal(x.TaxableValue),
                                            CGST = Convert.ToDecimal(x.CGST),
                                            SGST = Convert.ToDecimal(x.SGST),
                                            IGST = Convert.ToDecimal(x.IGST),
                                            Cess = Convert.ToDecimal(x.Cess),
                                            Rate = Convert.ToDecimal(x.Rate),
                                            BusinessType = x.BusinessType,
                                            Document = x.Document,
                                            Action = x.Action,
                                            Filing = x.Filing
                                        }).ToList();
                                        lstG2B2B = lstB2BSales;
                                    }
                                    // Credit/debit notes are built when no business type filter
                                    // is set or it is "CDN", so a "B2B" filter leaves lstG2CDNR
                                    // empty.
                                    if (sFltBusType == "" || sFltBusType == "CDN")
                                    {
                                        // For notes, the note number and date go into InvNo and
                                        // InvDate, the referenced invoice goes into inum and idt,
                                        // and the note type goes into Document.
                                        List<GSTR2Report> ConCDN = sGSTR2AinvCDN.Select(x => new GSTR2Report()
                                        {
                                            VType = x.VType,
                                            VName = "",
                                            CFS = x.cfs,
                                            chksum = x.chksum,
                                            Flag = x.flag,
                                            InvNo = x.nt_num,
                                            InvDate = x.nt_dt,
                                            inum = x.inum,
                                            idt = x.idt,
                                            GSTIN = x.ctin,
                                            InvValue = Convert.ToDecimal(x.val),
                                            TaxableValue = Convert.ToDecimal(x.txval),
                                            CGST = Convert.ToDecimal(x.camt),
                                            SGST = Convert.ToDecimal(x.samt),
                                            IGST = Convert.ToDecimal(x.iamt),
                                            Cess = Convert.ToDecimal(x.csamt),
                                            Rate = Convert.ToDecimal(x.rt),
                                            BusinessType = "CDN",
                                            Document = x.ntty,
                                            elg = x.elg
                                        }).ToList();

                                        lstDVGST = lstDVGST.Concat(ConCDN).ToList();

                                        // CustomerVendor is in the key but is never set on ConCDN
                                        // rows, so it is the same for every row and does not split
                                        // groups. inum and idt are not in the key, so grouped note
                                        // rows lose the referenced invoice.
                                        List<GSTR2Report> dgv = ConCDN.GroupBy(x => new { x.VType, x.VName, x.CFS, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.Document, x.Rate })
                                        .Select(y => new GSTR2Report()
                                        {
                                            VType = y.Key.VType,
                                            VName = y.Key.VName,
                                            CFS = y.Key.CFS,
                                            InvNo = y.Key.InvNo,
                                            InvDate = y.Key.InvDate,
                                            GSTIN = y.Key.GSTIN,
                                            CustomerVendor = y.Key.CustomerVendor,
                                            InvValue = y.Key.InvValue,
                                            TaxableValue = y.Sum(z => z.TaxableValue),
                                            CGST = y.Sum(z => z.CGST),
                                            SGST = y.Sum(z => z.SGST),
                                            IGST = y.Sum(z => z.IGST),
                                            Cess = y.Sum(z => z.Cess),
                                            Rate = Convert.ToDecimal(y.Key.Rate),
                                            BusinessType = "CDN",
                                            Document = y.Key.Document,
                                        }).ToList();

                                        // This is a copy of the grouped note rows. Action and
                                        // Filing are not set here, unlike the B2B copy.
                                        List<GSTR2Report> lstSales = dgv.Select(x => new GSTR2Report()
                                        {
                                            VType = x.VType,
                                            VName = x.VName,
                                            CFS = x.CFS,
                                            InvNo = x.InvNo,
                                            InvDate = x.InvDate,
                                            GSTIN = x.GSTIN,
                                            CustomerVendor = x.CustomerVendor,
                                            InvValue = Convert.ToDecimal(x.InvValue),
                                            TaxableValue = Convert.ToDecimal(x.TaxableValue),
                                            CGST = Convert.ToDecimal(x.CGST),
                                            SGST = Convert.ToDecimal(x.SGST),
                                            IGST = Convert.ToDecimal(x.IGST),
                                            Cess = Convert.ToDecimal(x.Cess),
                                            Rate = Convert.ToDecimal(x.Rate),
                                            BusinessType = x.BusinessType,
                                            Document = x.Document
                                        }).ToList();

                                        lstG2CDNR = lstSales;
                                    }
                                    // The GSTIN filter can empty both collections even though they
                                    // had rows before. In that case the method returns before
                                    // FillGSTR2Data runs.
                                    if (sGSTR2AinvB2B.Count <= 0 && !(sGSTR2AinvCDN.Count > 0))
                                    {
                                        FControls.FMessageBox.Show("No GSTN data found.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                        return;

                                    }

                                }
                                else
                                {
                                    FControls.FMessageBox.Show("Invalid GSTN Data.(Please select the correct JSON file downloaded from the GSTN portal.It should be JSON file of GSTR - 2.)", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                    return;
                                }

                            }
                            else
                            {
                                // There is no return here, so after the message the method still
                                // reaches FillGSTR2Data with the lists emptied at the start.
                                FControls.FMessageBox.Show("No GSTN data found.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                        else
                        {
                            FControls.FMessageBox.Show("No GSTN data found.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
                // This runs on every path that has not returned, including when the import gave no
                // data. In that case FillGSTR2Data gets empty B2B and CDN lists.
                using (new OverrideCursor(Cursors.Wait))
                {
                    bool bReco = FillGSTR2Data(lstG2B2B, lstG2CDNR, sSEDates, iEnableCrDrBodyFldsQuery, iAggregateTurnover);
                    if (bReco)
                    {
                        // A true result disables the offline reconciliation button on the ribbon
                        // tab.
                        this.RBTabGSTR2A.DisableButton("btnOfflineRECO");
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception is shown and logged, and the grid keeps whatever lists were built
                // before the failure.
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR2A] ReconciliationOfflineData : " + ex.Message);
                return;
            }
        }

        /// <summary>
        /// Resets the shared lists and asks whether to download GSTN data. Option index 0 is the
        /// first option added ("Yes") and starts the background download. "No" does nothing further
        /// in this method.
        /// </summary>
        private void ReconciliationOnlineData()
        {
            try
            {
                string dtStarttime = string.Empty;
                string dtEndtime = string.Empty;
                string sWserror = string.Empty;

                lstDVGST = new List<GSTR2Report>();
                lstG2B2B = new List<GSTR2Report>();
                lstG2CDNR = new List<GSTR2Report>();
                string sMsg = string.Empty;

                // The dialog is modal here, because SelectedOption is read right after Show
                // returns.
                FDtlsMessgebox ownerObject = new FDtlsMessgebox();
                ownerObject.AddOption("Yes", "It will download GSTN data along with Focus Data");
                ownerObject.AddOption("No", "It will show Focus Data only");
                ownerObject.Show("DradeVel", "Do you want to download data from GSTN?", " Else Select No", false, true);

                if (ownerObject.SelectedOption == 0)
                {
                    // The grouped lists are emptied again just before the download starts.
                    lstG2B2B = new List<GSTR2Report>();
                    lstG2CDNR = new List<GSTR2Report>();
                    GETGSTR2APIData();
                }
            }
            catch (System.Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR2A] ReconciliationOnlineData : " + ex.Message);
                return;
            }

        }
        /// <summary>
        /// Starts bgGSTAPI only when it is not already running, so a second call during a run is
        /// ignored. The DoWork and completed handlers are attached on each start. bgGSTAPI must
        /// hold a worker when this is called.
        /// </summary>
        public void GETGSTR2APIData()
        {
            try
            {
                if (!bgGSTAPI.IsBusy)
                {
                    bgGSTAPI.WorkerReportsProgress = true;
                    bgGSTAPI.DoWork += BgGSTAPI_DoWork;
                    bgGSTAPI.RunWorkerCompleted += BgGSTAPI_RunWorkerCompleted;
                    bgGSTAPI.RunWorkerAsync();
                }
            }
            catch (System.Exception ex)
            {
                // A failure to start is only logged to the API log and is not shown to the user.
                FConvert.LogFile("FocusGSPAPI.log", DateTime.Now.ToString() + " [grdMainGSTR1] GETGSTR2APIData : " + ex.Message);
            }
        }
        /// <summary>
        /// Releases the worker when its run ends by setting the field to null. Any later start must
        /// first assign a new BackgroundWorker to bgGSTAPI.
        /// </summary>
        private void BgGSTAPI_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                bgGSTAPI = null;
            }
            catch (System.Exception ex)
            {
                FConvert.LogFile("FocusGSPAPI.log", DateTime.Now.ToString() + " [grdMainGSTR2A] BgGSTAPI_RunWorkerCompleted : " + ex.Message);
            }
        }
    }
}
