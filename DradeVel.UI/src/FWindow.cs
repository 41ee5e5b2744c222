/*
 * Builds the GST module's screens for the host menu and keeps the local install in step with the
 * server's. Open reads this assembly's file version and the open company, sets the shared year id,
 * and refuses every entry when the host patch check fails. It then dispatches on the menu type id:
 * most entries record the version for the company, pass a condition check and return a new grid or
 * window, or null. Preferences (102) also runs the version compare and FileDownload, reindexing,
 * trigger handling, the Excel imports and AutoSaveSectionDetails before opening. The other public
 * methods save section details for one voucher type or return two returns screens with no action
 * ids.
 */
using FControls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Diagnostics;

using System.Reflection;
using System.IO;

using Newtonsoft.Json;

using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.Help;
using Focus.Company.UI;

namespace DradeVel.UI
{
    /// <summary>
    /// Has no fields, so each call builds its own ClsDradeVel, BLPreferences and UpdateDatabase
    /// objects, and instances share nothing between calls.
    /// </summary>
    public class FWindow
    {
        /// <summary>
        /// Runs only after the user confirms; a missing GST8.zip leaves the installation unchanged.
        /// </summary>
        public void FileDownload(string sServerPatchVersion, string sClientPatchVersion)
        {
            // The server's version comes first in the message and this client's second, the order
            // in which Open passes them.
            string Message = "The version of GST running on the server(" + sServerPatchVersion + ") is different from the one running at this client(" + sClientPatchVersion + "). \n Do you want to upgrade ?";
            // The window gets the application base directory and the zip's name; the existence
            // check below looks for GST8.zip in that same directory.
            wndVersionConfirmation wndConfirmation = new wndVersionConfirmation(Message, System.AppDomain.CurrentDomain.BaseDirectory.ToString(), "GST8.zip");
            wndConfirmation.ShowInTaskbar = false;
            // ShowDialog returns a nullable bool, so only an explicit true goes on; false, or null
            // when the window closes without a result, leaves everything as it was.
            bool? Result = wndConfirmation.ShowDialog();
            if (Result == true)
            {
                if (File.Exists(System.AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\GST8.zip"))
                {
                    // This instance is used only for CreateBatchFile after the unzip.
                    ClsDradeVel ClsDradeVel = new ClsDradeVel();
                    // A DirectoryInfo can be made for a folder that does not exist; Delete is
                    // called only when the folder is found.
                    DirectoryInfo Dinfo = new DirectoryInfo(System.AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\GST8");
                    bool Exists = System.IO.Directory.Exists(System.AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\GST8");
                    if (Exists)
                    {
                        // The old GST8 folder is removed first so no files from the earlier
                        // package remain after unzipping.
                        Dinfo.Delete(true);
                    }

                    // The zip is extracted into a fresh GST8 folder under the base directory, so
                    // the folder holds exactly the package's contents.
                    UnZipper.UnZipTo(System.AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\GST8.zip", System.AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\GST8");
                    // The batch file is written only after extraction, once the new files are in
                    // place.
                    ClsDradeVel.CreateBatchFile();
                }
            }
        }
        /// <summary>
        /// Dispatches only on iTypeId; arrActionId is handed to the screens whose constructors take
        /// it. The result is the screen to show, or null when nothing should open.
        /// </summary>
        public object Open(int iType, int iTypeId, string strMenuName, int[] arrActionId)
        {
            ClsDradeVel objClsDradeVel = new ClsDradeVel();
            Assembly assembly = Assembly.GetExecutingAssembly();
            // The file version of the running assembly is the client version that is compared with
            // the server's and recorded per company.
            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
            string sVersion = fileVersionInfo.FileVersion;
            // The company id comes from the WPF application's properties; Convert.ToInt32 turns a
            // missing entry into 0.
            int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
            // The open company's year, before anything reads the year tables' suffix.
            GetiYearID.iYearID = Focus.Common.DataStructs.FConvert.GetYearId(iCompId);

            // Every menu entry is refused when the host patch check fails, before any
            // screen-specific work.
            if (!objClsDradeVel.CheckLatestPatch())
            {
                FMessageBox.Show("The version you are using for Valdetra needs to be upgraded for compatibility with the GST module. Please upgrade your Valdetra patch.", "Focus9GST", MessageBoxButton.OK, MessageBoxImage.Information);
                return null;
            }

            switch (iTypeId)
            {
                case 102:
                    // Only a return of 0 runs the zip removal and version compare below; any other
                    // value goes straight to the database work.
                    int iServer = objClsDradeVel.IsitServer();
                    if (iServer == 0)
                    {
                        if (File.Exists(System.AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\GST8.zip"))
                        {
                            // Deleting the zip first means FileDownload finds GST8.zip only if the
                            // confirmation window has just fetched it.
                            File.Delete(System.AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\GST8.zip");
                        }
                        string sServerVersion = objClsDradeVel.GSTVersion();
                        if (!sServerVersion.Equals(sVersion))
                        {
                            FileDownload(sServerVersion, sVersion);
                        }
                    }
                    // Both reindex calls run here, before any trigger question or import.
                    UpdateDatabase objUpdateDatabase = new UpdateDatabase();
                    // Reindexing and trigger checks run on every opening of preferences, server or
                    // client.
                    objUpdateDatabase.ReindexDataBase(iCompId, false);
                    objClsDradeVel.ReIndexDataBase8(iCompId);
                    // TriggersCount reports true when web triggers already exist; the Yes/No
                    // prompt appears only then.
                    if (objUpdateDatabase.TriggersCount(iCompId))
                    {
                        MessageBoxResult rsltMessageBox = FMessageBox.Show("GST Web triggers are already configured in this backup.  Do you want to replace them with client server GST triggers?", "Focus9GST", MessageBoxButton.YesNo, MessageBoxImage.Information);
                        if (rsltMessageBox == MessageBoxResult.Yes)
                        {
                            // Existing web triggers are removed only on Yes; the later
                            // missed-trigger insert then adds the client server ones.
                            objUpdateDatabase.DeleteTriggers(iCompId);
                        }
                    }
                    // An empty version string skips recording but does not stop the screen from
                    // opening.
                    if (!string.IsNullOrEmpty(sVersion))
                    {
                        objClsDradeVel.CheckVersionInfoUpdate(iCompId, sVersion);
                    }
                    // The three Excel imports run on each opening of preferences and complete
                    // before the section details save is attempted.
                    BLPreferences objBLPreferences = new BLPreferences();
                    objBLPreferences.Savedata_Fromexcel(iCompId);
                    objBLPreferences.Savedata_FromPortcodeExcel(iCompId);
                    objBLPreferences.Savedata_FromHSNSACExcel(iCompId);
                    // Preferences open only if the section details save succeeds; otherwise null
                    // is returned after the imports already ran.
                    if (AutoSaveSectionDetails())
                    {
                        // The code id update and missed-trigger insert run only after a successful
                        // section save; the grid opens whatever the insert writes into
                        // sTriggerError.
                        objClsDradeVel.UpdateComCodeId();
                        string sTriggerError = string.Empty;
                        objClsDradeVel.InsertTriggerIfAnyMissed(iCompId, ref sTriggerError, "");
                        // The preferences grid gets the action ids and the version read at the
                        // start of Open.
                        grdPreferences grdPrefer = new grdPreferences(arrActionId, sVersion);
                        return grdPrefer;
                    }
                    return null;
                // Each report entry from here follows the same steps: record the version, check
                // its condition code, then build its screen.
                case 103:
                    if (!string.IsNullOrEmpty(sVersion))
                    {
                        objClsDradeVel.CheckVersionInfoUpdate(iCompId, sVersion);
                    }
                    // Several entries share a condition code: 103 and 104 both check 104 and open
                    // the same GSTR1 grid.
                    if (!objClsDradeVel.CheckConditions(104)) return null;
                    grdMainGSTR1 grdGSTR1 = new grdMainGSTR1(arrActionId);
                    return grdGSTR1;
                case 104:
                    if (!string.IsNullOrEmpty(sVersion))
                    {
                        objClsDradeVel.CheckVersionInfoUpdate(iCompId, sVersion);
                    }
                    if (!objClsDradeVel.CheckConditions(104)) return null;
                    grdMainGSTR1 grdMainGSTR1 = new grdMainGSTR1(arrActionId);
                    return grdMainGSTR1;
                // GSTR1 export checks its own code 105 and gets only the version, not the action
                // ids.
                case 105:
                    if (!string.IsNullOrEmpty(sVersion))
                    {
                        objClsDradeVel.CheckVersionInfoUpdate(iCompId, sVersion);
                    }
                    if (!objClsDradeVel.CheckConditions(105)) return null;
                    wndGSTR1ExcelCSVJSON wndGSTR1 = new wndGSTR1ExcelCSVJSON(sVersion);
                    return wndGSTR1;
                // The GSTR2A (107), GSTR2B (108) and unreconciled (119) screens share condition
                // code 106.
                case 107:
                    if (!string.IsNullOrEmpty(sVersion))
                    {
                        objClsDradeVel.CheckVersionInfoUpdate(iCompId, sVersion);
                    }
                    if (!objClsDradeVel.CheckConditions(106)) return null;
                    grdMainGSTR2A grdMainGSTR2A = new grdMainGSTR2A(arrActionId, sVersion);
                    return grdMainGSTR2A;
                case 108:
                    if (!string.IsNullOrEmpty(sVersion))
                    {
                        objClsDradeVel.CheckVersionInfoUpdate(iCompId, sVersion);
                    }
                    if (!objClsDradeVel.CheckConditions(106)) return null;
                    grdMainGSTR2B grdMainGSTR2B = new grdMainGSTR2B(arrActionId, sVersion);
                    return grdMainGSTR2B;
                case 109:
                    if (!string.IsNullOrEmpty(sVersion))
                    {
                        objClsDradeVel.CheckVersionInfoUpdate(iCompId, sVersion);
                    }
                    if (!objClsDradeVel.CheckConditions(104)) return null;
                    // GSTR3B is gated by code 104 like GSTR1 and takes only the version.
                    grdMainGSTR3B grdMainGSTR3B = new grdMainGSTR3B(sVersion);
                    return grdMainGSTR3B;
                case 110:
                    if (!string.IsNullOrEmpty(sVersion))
                    {
                        objClsDradeVel.CheckVersionInfoUpdate(iCompId, sVersion);
                    }
                    if (!objClsDradeVel.CheckConditions(110)) return null;
                    string sCompoundError = string.Empty;
                    // The error text is filled by reference; only the returned status picks the
                    // branch below.
                    int iCompoundStatus = objClsDradeVel.GetCompoundTaxPayerEnableStatus(ref sCompoundError);
                    // Compound status 1 or 2 opens GSTR4 with the flag true, 3 opens it with
                    // false, and any other value opens nothing.
                    if (iCompoundStatus == 1 || iCompoundStatus == 2)
                    {
                        wndGSTR4ExcelCSVJSON wndGSTR4Enabled = new wndGSTR4ExcelCSVJSON(sVersion, true);
                        return wndGSTR4Enabled;
                    }
                    if (iCompoundStatus == 3)
                    {
                        wndGSTR4ExcelCSVJSON wndGSTR4 = new wndGSTR4ExcelCSVJSON(sVersion, false);
                        return wndGSTR4;
                    }
                    return null;
                case 111:
                    if (!string.IsNullOrEmpty(sVersion))
                    {
                        objClsDradeVel.CheckVersionInfoUpdate(iCompId, sVersion);
                    }
                    if (!objClsDradeVel.CheckConditions(104)) return null;
                    grdMainGSTR9 grdMainGSTR9 = new grdMainGSTR9(arrActionId, sVersion);
                    return grdMainGSTR9;
                // The e-way bill grid passes the same 104 check as the GSTR1 screens.
                case 113:
                    if (!string.IsNullOrEmpty(sVersion))
                    {
                        objClsDradeVel.CheckVersionInfoUpdate(iCompId, sVersion);
                    }
                    if (!objClsDradeVel.CheckConditions(104)) return null;
                    grdEWayBill grdEWayBill = new grdEWayBill(arrActionId, sVersion);
                    return grdEWayBill;
                // Update masters and About skip the version record update and check condition 110
                // only.
                case 114:
                    if (!objClsDradeVel.CheckConditions(110)) return null;
                    grdUpdateMasters grdUpdateMasters = new grdUpdateMasters();
                    return grdUpdateMasters;
                case 116:
                    if (!objClsDradeVel.CheckConditions(110)) return null;
                    wndAbout About = new wndAbout();
                    return About;
                case 117:
                    // The BLPreferences object is made before the version and condition checks, so
                    // it exists even when they return null.
                    BLPreferences objBLPrefDashboard = new BLPreferences();
                    if (!string.IsNullOrEmpty(sVersion))
                    {
                        objClsDradeVel.CheckVersionInfoUpdate(iCompId, sVersion);
                    }
                    if (!objClsDradeVel.CheckConditions(104)) return null;
                    string sDashboardError = string.Empty;
                    // The e-invoice record is read after the checks; the dashboard opens only when
                    // it exists and has a positive id.
                    GSTEInvoice objEInvoiceDashboard = objBLPrefDashboard.GetEInvoiceDetails(iCompId, ref sDashboardError);
                    // The dashboard needs a stored e-invoice record with a positive id; otherwise
                    // the user is told e-invoice is off.
                    if (objEInvoiceDashboard != null && objEInvoiceDashboard.iEInvoiceId > 0)
                    {
                        wndeInvoiceDashboard wndeInvoiceDashboard = new wndeInvoiceDashboard(sVersion);
                        return wndeInvoiceDashboard;
                    }
                    FMessageBox.Show("e-Invoice not enabled.", "DradeVel", MessageBoxButton.OK, MessageBoxImage.Information);
                    return null;
                case 118:
                    // Bulk e-invoice uses the same e-invoice gate as the dashboard and shows the
                    // same message when it fails.
                    BLPreferences objBLPrefBulk = new BLPreferences();
                    if (!string.IsNullOrEmpty(sVersion))
                    {
                        objClsDradeVel.CheckVersionInfoUpdate(iCompId, sVersion);
                    }
                    if (!objClsDradeVel.CheckConditions(104)) return null;
                    string sBulkError = string.Empty;
                    GSTEInvoice objEInvoiceBulk = objBLPrefBulk.GetEInvoiceDetails(iCompId, ref sBulkError);
                    if (objEInvoiceBulk != null && objEInvoiceBulk.iEInvoiceId > 0)
                    {
                        grdBulkEInvoice grdBulkEInvoice = new grdBulkEInvoice(arrActionId, sVersion);
                        return grdBulkEInvoice;
                    }
                    FMessageBox.Show("e-Invoice not enabled.", "DradeVel", MessageBoxButton.OK, MessageBoxImage.Information);
                    return null;
                case 119:
                    if (!string.IsNullOrEmpty(sVersion))
                    {
                        objClsDradeVel.CheckVersionInfoUpdate(iCompId, sVersion);
                    }
                    if (!objClsDradeVel.CheckConditions(106)) return null;
                    grdMainUnReconsile grdMainUnReconsile = new grdMainUnReconsile(arrActionId, sVersion);
                    return grdMainUnReconsile;
            }

            // An unknown type id returns null, as does any failed check above.
            return null;

        }

        /// <summary>
        /// Its result decides whether Open returns the preferences grid; false makes Open return
        /// null after the imports have already run.
        /// </summary>
        private bool AutoSaveSectionDetails()
        {
            // Type 0 saves section details for all vouchers, while SaveSctionDtlsVoucherwise
            // passes a single voucher type.
            wndVoucherFieldsMapping objwndVoucherFieldsMapping = new wndVoucherFieldsMapping(true, new string[0]);
            return objwndVoucherFieldsMapping.SaveSectionDetails(0);
        }

        /// <summary>
        /// Builds the same mapping window as AutoSaveSectionDetails and returns its save result for
        /// the single voucher type given.
        /// </summary>
        public bool SaveSctionDtlsVoucherwise(int iVtype)
        {
            wndVoucherFieldsMapping objwndVoucherFieldsMapping = new wndVoucherFieldsMapping(true, new string[0]);
            return objwndVoucherFieldsMapping.SaveSectionDetails(iVtype);
        }

        /// <summary>
        /// The screen is built with an empty action id array, so it gets no action ids.
        /// </summary>
        public grdNewGSTReturns NewGSTReturns()
        {
            grdNewGSTReturns grdNewGSTReturns = new grdNewGSTReturns(new int[0]);
            return grdNewGSTReturns;
        }
        /// <summary>
        /// Like NewGSTReturns, this passes an empty action id array to the older returns screen.
        /// </summary>
        public grdStatuatoryReturns StatuatoryReturnsOld()
        {
            grdStatuatoryReturns grdSReturns = new grdStatuatoryReturns(new int[0]);
            return grdSReturns;
        }
    }
}
