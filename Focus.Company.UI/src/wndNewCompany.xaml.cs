/*
 * Runs the dialog that creates a new company, either from scratch or from a backup template, or
 * that edits the current company when it is built with type 2. OK first checks the form and copies
 * it into a CompanyStruct in SetCompanyDetails. If a template was picked (its file path is kept in
 * txtCompanyTemplate.Tag), or the executable type is a lite one, a progress control uploads the
 * file, has the server allocate a code and restore the backup, rebuilds indexes and writes the
 * form's details. Otherwise SaveCompanyDetails either updates the edited company or asks the
 * server to create one, then builds its database on a BackgroundWorker and deletes the company
 * again if that fails. The m_strErrorMsg field carries errors between server calls, work steps and
 * their completion handlers, and Loaded must run before OK because it fills every list and stores
 * the Exetype property that OK unboxes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Focus.Common.DataStructs;
using Focus.Company.DataStructs;
using FControls;
using System.ComponentModel;
using Focus.Masters.DataStructs;
using Focus.Masters.UI;
using Focus.Conn;
using GlobalPref = Focus.Conn.GlobalPref;
using Microsoft.Win32;
using Focus.CoreMasters.DataStructs;

namespace Focus.Company.UI
{
    /// <summary>
    /// Interaction logic for wndNewCompany.xaml
    /// </summary>
    public partial class wndNewCompany : FControls.FPopupWindow
    {
        #region -- Variable Declaration --
        /// <summary>
        /// To Decide whether writelog is needed or not 
        /// </summary>
        private bool bWriteLog = FConvert.ContainsLog();
        /// <summary>
        /// Error text shared by every server step and completion handler; an empty string means the
        /// last step succeeded, and several handlers test its Length directly.
        /// </summary>
        string m_strErrorMsg = string.Empty;
        /// <summary>
        /// Dialog mode from the constructor: Loaded treats 0 as a standalone new company, 1 as a
        /// child company and 2 as editing the company open in GlobalPref.
        /// </summary>
        byte m_bCompanyType;
        /// <summary>
        /// Languages currently checked in the language list. chkLang_Click adds and removes entries
        /// and binds this list as the source of the default-language combo, and LoadCompanyDetails
        /// replaces it with the edited company's languages.
        /// </summary>
        List<AllLanguagues> m_lstLanguages = new List<AllLanguagues>();
        /// <summary>
        /// Error number returned by CreateCompany, or -1 after an exception; only 0 lets
        /// SaveCompanyDetails start building the database.
        /// </summary>
        int m_iErrorNo = 0;
        /// <summary>
        /// One entry per supported language, in the same order as the checkboxes that
        /// LoadAllLanguages adds; GetSelectedLanguages looks entries up here by checkbox Uid, so
        /// this array must be filled first.
        /// </summary>
        AllLanguagues[] m_arrAllLanguages;
        OtherMasterTabs arrMasterTabs;
        /// <summary>
        /// Company loaded in edit mode; it stays null in create mode, which is how Loaded decides
        /// to pre-check the first language.
        /// </summary>
        CompanyStruct objCompanyStruct;
        /// <summary>
        /// Last server reply, reused by several steps; each step reads it right after its own call,
        /// because the next call overwrites it.
        /// </summary>
        Output objOutput;
        OtherMasterRendeing objOtherMasterRendeing;
        /// <summary>
        /// Path of ErrorLog.txt, shared by all instances and rebuilt on each writeToLogFile call.
        /// </summary>
        static string strLogFile = "";
        /// <summary>
        /// Start and end of the creation work; their difference is logged as minutes and seconds.
        /// </summary>
        DateTime dtStart, dtEnd;
        /// <summary>
        /// Short file name under which the template is uploaded and then named in the server
        /// restore call.
        /// </summary>
        string m_strFilePath = "";
        /// <summary>
        /// Local full path of the template file that the upload reads.
        /// </summary>
        string m_strFullFilePath = "";
        string strTemplatePath = "";
        /// <summary>
        /// Code of the company restored from a template, set by the work step and read by its
        /// completion handler.
        /// </summary>
        string strCompCode = "";
        string strMsg = "";
        /// <summary>
        /// Id returned by CreateCompany; DoWork builds that company's database and WorkerCompleted
        /// deletes the company on failure.
        /// </summary>
        int iCompanyId;
        /// <summary>
        /// Default language id read from the language combo at create time and passed to both
        /// CreateCompany and CreateDatabase.
        /// </summary>
        int iLanguageId;
        MessageBoxResult result;
        /// <summary>
        /// Default currency, then country, in that order, handed to CreateDatabase as an array.
        /// </summary>
        List<CompanyPair> lstCountryCurrency = new List<CompanyPair>();
        /// <summary>
        /// Company added by this dialog, for the caller: taken from CreateCompany's reply, or built
        /// with only the code after a template restore.
        /// </summary>
        public CompanyList m_NewAddedCompany;
        /// <summary>
        /// Company built from the form by SetCompanyDetails and sent to the server; each OK click
        /// replaces it with a fresh instance.
        /// </summary>
        CompanyStruct objCompany;
        bool bNotEdit = false;
        bool bSeeErrorLog = false;
        /// <summary>
        /// Errors reported by CreateDatabase; WorkerCompleted deletes the new company when this
        /// holds any.
        /// </summary>
        ErrorInfo objErrorInfo;
        /// <summary>
        /// Keeps creation from running twice, for example after a second OK click during the work;
        /// nothing sets it back to false, so it stays set for the life of the dialog.
        /// </summary>
        bool bWorkStarted = false;
        /// <summary>
        /// Tells the Mongo completion handler which step failed: it stays true when the image field
        /// conversion fails and becomes false when the later migration call fails.
        /// </summary>
        bool bMaster = true;

        AllLanguagues[] arrUpdateLanguages;
        #endregion

        #region -- Delegates --
        /// <summary>
        /// Signature of OnLanguageChange, which is raised with the id chosen in the
        /// default-language combo.
        /// </summary>
        public delegate void LanguageChange(int iLanguageId);
        public event LanguageChange OnLanguageChange;
        #endregion

        #region -- Properties --
        /// <summary>
        /// Returns True, If Calling Parent window just do not show this window
        /// </summary>
        public bool m_bIsChild
        {
            get; set;
        }

        /// <summary>
        /// Code of the company restored from a template, for the caller; both the work step and its
        /// completion handler set it.
        /// </summary>
        public string RestoredCode { get; set; }
        #endregion

        #region -- Constructor --
        /// <summary>
        /// Stores the mode, builds the controls and then adjusts them for create or edit mode.
        /// </summary>
        public wndNewCompany(byte bCompanyType)
        {

            m_bCompanyType = bCompanyType;

            // Non-edit modes reset the application-wide CalendarType property to Gregorian before
            // LoadDefaultCurrency reads it, so a value left by CalendarTypeChange in an earlier
            // dialog does not carry over.
            if (bCompanyType != 2)
                Application.Current.Properties["CalendarType"] = global::Focus.Common.DataStructs.CalendarType.Gregorian;

            string strTitle = GlobalPref.GetResourceValueResx("ttlNewCompany");
            try
            {
                // A failure here is only logged to TargetError.txt with its message, inner
                // exception, stack trace and source, and construction continues.
                InitializeComponent();
            }
            catch (Exception e)
            {
                global::Focus.Common.DataStructs.FConvert.LogFile("TargetError.txt", "ex.Message :" + e.Message);
                global::Focus.Common.DataStructs.FConvert.LogFile("TargetError.txt", "ex.InnerException :" + e.InnerException.ToString());
                global::Focus.Common.DataStructs.FConvert.LogFile("TargetError.txt", "ex.StackTrace :" + e.StackTrace.ToString());
                global::Focus.Common.DataStructs.FConvert.LogFile("TargetError.txt", "ex.Source " + e.Source.ToString());
            }

            // Fixed trace markers are written to TargetError.txt on every construction, whether or
            // not bWriteLog is set.
            global::Focus.Common.DataStructs.FConvert.LogFile("TargetError.txt", "D.0.2");
            // Edit mode disables the calendar, template and default-language controls and sets the
            // edit title.
            if (bCompanyType == 2)
            {
                cmbCalenderType.IsEnabled = false;
                Title = GlobalPref.GetResourceValueResx("ttlEditCompany").ToString();
                btnSelectTemplate.IsEnabled = false;
                // The tab renderer is created only in edit mode. The field customization button
                // and the edit save path both use it, and Loaded hides that button in the other
                // modes.
                objOtherMasterRendeing = new OtherMasterRendeing(3001, ref tabNewCompany);
                cmbLanguages.IsEnabled = false;
            }
            else
            {
                // Adding languages afterwards is offered only when editing.
                btnUpdateLanguage.Visibility = System.Windows.Visibility.Collapsed;

                global::Focus.Common.DataStructs.FConvert.LogFile("TargetError.txt", "D.1" + bCompanyType.ToString());
            }
            global::Focus.Common.DataStructs.FConvert.LogFile("TargetError.txt", "D.2");
            m_bCompanyType = bCompanyType;
            global::Focus.Common.DataStructs.FConvert.LogFile("TargetError.txt", "D.3");
        }
        #endregion

        #region -- Button Click --
        /// <summary>
        /// Opens field customization for the extra master tabs drawn into tabNewCompany.
        /// </summary>
        private void btnFieldCustomize_Click(object sender, RoutedEventArgs e)
        {
            objOtherMasterRendeing.ShowOtherMasterFieldCustomization(ref tabNewCompany);
        }
        /// <summary>
        /// Checks the form and then takes one of two paths. A picked template, or a lite executable
        /// type in create mode, goes through a busy progress control whose work step restores the
        /// template; any other case is saved by SaveCompanyDetails. The branch test unboxes the
        /// application's Exetype property without a null check, so it relies on Loaded having
        /// stored a value when none was set.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {


            // A second click after the work has started does nothing.
            if (bWorkStarted)
                return;

            // SetCompanyDetails rebuilds objCompany from the form and shows its own message when a
            // field is missing, so a false result just stops here.
            if (!SetCompanyDetails()) return;


            // select template
            if (txtCompanyTemplate.Tag != null || (m_bCompanyType != 2 && ((ExeType)Application.Current.Properties["Exetype"] == ExeType.PosLite || (ExeType)Application.Current.Properties["Exetype"] == ExeType.RetailLite || (ExeType)Application.Current.Properties["Exetype"] == ExeType.RestaurantLite)))
            {


                // Each lite executable type uses a fixed template file in the Templates folder
                // under the current directory, and a missing file or an exception while checking
                // for it ends the click with a message. Example: PosLite reads
                // Templates\POSLite.tmp and uploads it as POSLite.tmp.
                if (Application.Current.Properties["Exetype"] != null && (ExeType)Application.Current.Properties["Exetype"] == ExeType.PosLite)
                {

                    m_strFilePath = "POSLite.tmp";
                    m_strFullFilePath = Environment.CurrentDirectory + "\\Templates\\POSLite.tmp";
                    try
                    {
                        if (!File.Exists(m_strFullFilePath))
                        {
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("AGK_POSLiteTemplatefilenotfou"), GlobalPref.GetResourceValueResx("AGK_CreationofPOSLiteCompany"), MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("AGK_CreationofPOSLiteCompany"), MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                }
                else if (Application.Current.Properties["Exetype"] != null && (ExeType)Application.Current.Properties["Exetype"] == ExeType.RetailLite)
                {

                    m_strFilePath = "Retail_Lyte.tmp";
                    m_strFullFilePath = Environment.CurrentDirectory + "\\Templates\\Retail_Lyte.tmp";
                    try
                    {
                        if (!File.Exists(m_strFullFilePath))
                        {
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("AGK_RetailLiteTemplatefilenotfou"), GlobalPref.GetResourceValueResx("AGK_CreationofPOSLiteCompany"), MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("AGK_CreationofPOSLiteCompany"), MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                }
                else if (Application.Current.Properties["Exetype"] != null && (ExeType)Application.Current.Properties["Exetype"] == ExeType.RestaurantLite)
                {

                    m_strFilePath = "Restaurant_Lyte.tmp";
                    m_strFullFilePath = Environment.CurrentDirectory + "\\Templates\\Restaurant_Lyte.tmp";
                    try
                    {
                        if (!File.Exists(m_strFullFilePath))
                        {
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("AGK_RestaurantLiteTemplatefilenotfou"), GlobalPref.GetResourceValueResx("AGK_CreationofPOSLiteCompany"), MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("AGK_CreationofPOSLiteCompany"), MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                }
                else
                {
                    // For a template picked in btnSelectTemplate_Click, the visible name becomes
                    // the upload name and the Tag holds the local path.
                    m_strFilePath = txtCompanyTemplate.Text.Trim();
                    m_strFullFilePath = txtCompanyTemplate.Tag.ToString();
                }
                if (!bWorkStarted)
                {
                    // On this path the currency combo can be disabled, by a picked template or a
                    // lite type, and SetCompanyDetails then leaves Currency unset, so the code and
                    // name are copied from the current selections here.
                    objCompany.Currency = new CompanyPair();
                    objCompany.Currency.Code = (cmbDefaultCurrency.SelectedItem as CompanyPair).Code;
                    objCompany.Currency.Name = (cmbDefaultCurrency.SelectedItem as CompanyPair).Name;
                    objCompany.CountryPair = cmbCountry.SelectedItem as CompanyPair;

                    // The busy control calls objProgress_OnProgressWork to do the restore and
                    // objProgress_OnProgressComplated afterwards to report the result; both
                    // handlers are attached before StartProgress.
                    FControls.ucProgressControl objProgress = new FControls.ucProgressControl();
                    objProgress.Title = "Please wait";
                    objProgress.Type = ProgressType.Busy;
                    objProgress.PlacementTarget = this;
                    objProgress.OnProgressWork += new FProgress(objProgress_OnProgressWork);
                    objProgress.OnProgressComplated += new FProgress(objProgress_OnProgressComplated);
                    objProgress.StartProgress();
                    bWorkStarted = true;
                }
            }
            else
            {

                // save details and call new company form
                SaveCompanyDetails();
                // bNotEdit is set when an edit is not saved, so the edit dialog stays open
                // for correction.
                if (bNotEdit == true)
                    return;
            }

            // After a successful edit (bNotEdit false), a true result closes the dialog; in create
            // mode the completion handlers close it instead.
            if (m_bCompanyType == 2)
            {
                this.DialogResult = true;
            }

            // Marks the work as started when nothing has failed, so OK cannot run a second
            // creation.
            if (m_strErrorMsg.Length == 0)
                bWorkStarted = true;

        }

        /// <summary>
        /// Completion handler of the template restore. If the work step left an error it shows it,
        /// and the dialog stays open with bWorkStarted still set. Otherwise it logs the elapsed
        /// time, passes the new code out through m_NewAddedCompany and RestoredCode, and closes the
        /// dialog with a true result.
        /// </summary>
        private void objProgress_OnProgressComplated(object sender, EventArgs e)
        {
            dtEnd = DateTime.Now;

            // TimeSpan.Minutes and Seconds are components, not totals: a run of 1 h 2 min 5 s is
            // logged as 2 Min : 5 Sec.
            TimeSpan diff = dtEnd - dtStart;


            if (m_strErrorMsg.Length > 0)
            {
                FMessageBox.Show(m_strErrorMsg, GlobalPref.GetResourceValueResx("msgCompanyCreation"), MessageBoxButton.OK, MessageBoxImage.Error);

                return;
            }
            FConvert.LogFile("CompanyCreatedTime.txt", " Time Taken : " + diff.Minutes + " Min : " + diff.Seconds + " Sec ");
            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgCompanycreatedwithselectedtemplate"), GlobalPref.GetResourceValueResx("msgCreateCompany"), MessageBoxButton.OK, MessageBoxImage.Information);
            // Only CreateCompany fills m_NewAddedCompany, and this path does not call it, so a
            // CompanyList carrying just the code is built for the caller.
            if (m_NewAddedCompany == null)
            {
                m_NewAddedCompany = new CompanyList();
                m_NewAddedCompany.Code = strCompCode;
            }
            RestoredCode = strCompCode;
            DialogResult = true;
        }

        /// <summary>
        /// Work step of the template path, in four server stages: upload the template file, restore
        /// it as a new company through RestoreCompany, rebuild the database indexes, then write the
        /// form's details into the company with UpdateCompany. A stage that fails stores its
        /// message in m_strErrorMsg and returns, and the completion handler reports it.
        /// </summary>
        private void objProgress_OnProgressWork(object sender, EventArgs e)
        {
            dtStart = DateTime.Now;
            // The local file is uploaded under its short name, and RestoreCompany then passes that
            // name to the server's restore call.
            FilesUploadDownload objUL = new FilesUploadDownload();
            objUL.UploadFileToServer(m_strFullFilePath, m_strFilePath);
            strCompCode = RestoreCompany();
            // An empty code means RestoreCompany failed and has already set m_strErrorMsg.
            if (strCompCode.Length == 0)
            {
                return;
            }

            RestoredCode = strCompCode;
            objCompany.CompanyCode = strCompCode;
            global::Focus.Common.DataStructs.FConvert.LogFile("CreateCompanyUsingTemplate.txt", "Company Code :" + strCompCode);

            try
            {
                if (bWriteLog)
                    FConvert.LogFile("CreateCompanyUsingTemplate.txt", "ReIndexing Process start at :" + DateTime.Now.ToLongTimeString());
                // Indexes are rebuilt in full-company mode for the id that FConvert derives from
                // the new code.
                objOutput = Connection.CallServeRequest(ServiceType.DBMnt, DbMntMethods.CreateDBIndexes, (int)ApplicationMode.FullCompany, 0, global::Focus.Common.DataStructs.FConvert.CompanyIdFromCode(strCompCode));
                m_strErrorMsg = objOutput.Message;

                if (m_strErrorMsg != null && m_strErrorMsg.Length > 0)
                {
                    if (bWriteLog)
                        FConvert.LogFile("CreateCompanyUsingTemplate.txt", "ReIndexing Process ends with error :" + DateTime.Now.ToLongTimeString() + "\t" + m_strErrorMsg);
                    return;
                }
            }
            catch (Exception ex)
            {
                m_strErrorMsg = ex.Message;
                return;
            }

            // Index errors listed in ErrorInfo are only written to the log when logging is
            // enabled; they do not stop the update that follows.
            ErrorInfo objErrorInfo = (ErrorInfo)objOutput.ReturnData;
            try
            {
                if (objErrorInfo.Errors != null && objErrorInfo.Errors.Length > 0)
                {
                    for (int i = 0; i < objErrorInfo.Errors.Length; i++)
                    {
                        if (bWriteLog)
                            FConvert.LogFile("CreateCompanyUsingTemplate.txt", "Error in DB Creation process \t:" + DateTime.Now.ToLongTimeString() + "\t Type :" + objErrorInfo.Errors[i].Type + " Message :" + objErrorInfo.Errors[i].Message + "\t Desc :" + objErrorInfo.Errors[i].Description);
                    }
                }
            }
            catch (Exception ex)
            {
                m_strErrorMsg = ex.Message;
                return;
            }

            if (bWriteLog)
            {
                FConvert.LogFile("CreateCompanyUsingTemplate.txt", "ReIndexing Process ends at :" + DateTime.Now.ToLongTimeString());
                FConvert.LogFile("CreateCompanyUsingTemplate.txt", "Update Company Details Process start at :" + DateTime.Now.ToLongTimeString());
            }
            // objCompany now carries the new code, so the restored company receives the name,
            // logo, currency, country and other values entered in the form; this call passes true
            // where the edit path passes false.
            objOutput = Connection.CallServeRequest(ServiceType.Company, CompanyMethods.UpdateCompany, objCompany, FConvert.CompanyIdFromCode(strCompCode), true);
            m_strErrorMsg = objOutput.Message;
            if (m_strErrorMsg.Length > 0)
            {
                if (bWriteLog)
                    FConvert.LogFile("CreateCompanyUsingTemplate.txt", "Update Company Details Process ends at with error :" + DateTime.Now.ToLongTimeString() + "\t" + m_strErrorMsg);
                return;
            }
            if (bWriteLog)
            {
                FConvert.LogFile("CreateCompanyUsingTemplate.txt", "Update Company Details Process ends at :" + DateTime.Now.ToLongTimeString());
                FConvert.LogFile("CreateCompanyUsingTemplate.txt", "Company created using template successfull at :" + DateTime.Now.ToLongTimeString());
            }
        }

        /// <summary>
        /// Deletes a company given its code, converting the code to an id with GetCompanyId; an
        /// empty code does nothing. The outcome is left in m_strErrorMsg and only logged.
        /// </summary>
        private void DeleteCompanyByCode(string strCompCode)
        {
            if (strCompCode.Length > 0)
            {
                // DeleteCompany writes the server message into m_strErrorMsg itself, so the check
                // below reads the result of the delete.
                DeleteCompany(GetCompanyId(strCompCode), ref m_strErrorMsg);
                if (m_strErrorMsg.Length > 0)
                {
                    if (bWriteLog)
                        FConvert.LogFile("CreateCompanyUsingTemplate.txt", "While deleting the company Process ends at with error :" + DateTime.Now.ToLongTimeString() + "\t" + m_strErrorMsg);
                }
                else
                {
                    if (bWriteLog)
                        FConvert.LogFile("CreateCompanyUsingTemplate.txt", "Deleting the company for some reason check the above log :" + DateTime.Now.ToLongTimeString() + "\t");
                }
            }
        }

        /// <summary>
        /// Reads a company code as a base-36 number whose digits are 0-9 followed by the upper-case
        /// letters, and returns it as the id. The characters are reversed so that index i holds the
        /// digit of weight 36^i. Example: "1A" reversed is "A1"; 'A' gives 10 × 1 and '1' gives 1 ×
        /// 36, so the id is 46. An empty code gives 0. A character outside the set, such as a
        /// lower-case letter, has IndexOf -1 and subtracts its place value.
        /// </summary>
        public static Int32 GetCompanyId(string sCompCode)
        {
            string sValidCharSet = @"0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            char[] chArr = sCompCode.ToCharArray();
            Array.Reverse(chArr);
            Int32 iInt = 0;
            for (int i = 0; i < chArr.Length; i++)
            {
                int iVal = sValidCharSet.IndexOf(chArr[i]);
                // Math.Pow returns a double, and Convert.ToInt32 rounds the product back to an
                // integer before it is added.
                iInt += Convert.ToInt32(iVal * Math.Pow(36, i));
            }
            return iInt;
        }

        /// <summary>
        /// Creates the company record and restores the uploaded template into it. It returns the
        /// new code, or an empty string with m_strErrorMsg set on failure. Three server calls run
        /// in order: CreateCompanyCode allocates a code, database path and instance id for the name
        /// and fiscal period; RestoreCompany loads the uploaded file into that database;
        /// CopyBackupFileToServer follows. If that last call fails, m_strErrorMsg is set but the
        /// code is still returned.
        /// </summary>
        private string RestoreCompany()
        {

            if (bWriteLog)
                FConvert.LogFile("CreateCompanyUsingTemplate.txt", "Generate Company Code Process start here at :" + DateTime.Now.ToLongTimeString());
            objOutput = Connection.CallServeRequest(ServiceType.Company, CompanyMethods.CreateCompanyCode, true, objCompany.CompanyName, objCompany.FiscalPeriod, false, Convert.ToByte(0), m_strErrorMsg);
            if (objOutput.Message != null && objOutput.Message.Length > 0)
            {
                m_strErrorMsg = objOutput.Message;
                return "";
            }
            Focus.Company.DataStructs.CompanyStatus objCompanyStatus = (Focus.Company.DataStructs.CompanyStatus)objOutput.ReturnData;
            if (bWriteLog)
            {
                FConvert.LogFile("CreateCompanyUsingTemplate.txt", "Generate Company Code Process end here at :" + DateTime.Now.ToLongTimeString());
                FConvert.LogFile("CreateCompanyUsingTemplate.txt", "Company Restore Process start at :" + DateTime.Now.ToLongTimeString());
            }
            objOutput = Connection.CallServeRequest(ServiceType.DataManagement, DataManagementMethods.RestoreCompany, m_strFilePath, objCompanyStatus.CompanyCode, objCompanyStatus.DBPath, false, objCompanyStatus.InstanceId);
            if (objOutput.Message != null && objOutput.Message.Length > 0)
            {
                m_strErrorMsg = objOutput.Message;
                return "";
            }
            else if (Convert.ToString(objOutput.ReturnData).Length > 0)
            {
                // The restore reply text is checked. Text reporting that RESTORE FILELIST
                // terminated abnormally removes the company just allocated. Any other non-empty
                // text that lacks RESTORE DATABASE counts as a failure. An empty reply, or one
                // that mentions RESTORE DATABASE, lets the process continue.
                if (Convert.ToString(objOutput.ReturnData).Contains("RESTORE FILELIST is terminating abnormally."))
                {
                    if (bWriteLog)
                        FConvert.LogFile("CreateCompanyUsingTemplate.txt", "Company Restore Process ends at with error :" + DateTime.Now.ToLongTimeString() + "\t" + Convert.ToString(objOutput.ReturnData));
                    DeleteCompanyByCode(objCompanyStatus.CompanyCode);
                    // When the delete succeeded, m_strErrorMsg is still empty, so the restore
                    // output becomes the error that the caller reports.
                    if (m_strErrorMsg.Length == 0)
                        m_strErrorMsg = Convert.ToString(objOutput.ReturnData);
                    return "";
                }
                else if (Convert.ToString(objOutput.ReturnData).Contains("RESTORE DATABASE") == false)
                {
                    m_strErrorMsg = Convert.ToString(objOutput.ReturnData);
                    return "";
                }
            }
            if (bWriteLog)
            {
                FConvert.LogFile("CreateCompanyUsingTemplate.txt", "Company Restore Process ends at :" + DateTime.Now.ToLongTimeString());
                FConvert.LogFile("CreateCompanyUsingTemplate.txt", "Copy backup File To Server Process end start at :" + DateTime.Now.ToLongTimeString());
            }
            objOutput = Connection.CallServeRequest(ServiceType.Company, CompanyMethods.CopyBackupFileToServer, objCompanyStatus.CompanyCode, false, objCompanyStatus.InstanceId);
            if (objOutput.Message != null && objOutput.Message.Length > 0)
            {
                m_strErrorMsg = objOutput.Message;
            }
            if (bWriteLog)
                FConvert.LogFile("CreateCompanyUsingTemplate.txt", "Copy backup File To Server Process end ends at :" + DateTime.Now.ToLongTimeString());
            return objCompanyStatus.CompanyCode;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void chkHideCompany_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Shows tbSecurityLevel only while the Highest option is checked; the null check covers a
        /// Checked event that arrives before tbSecurityLevel is connected.
        /// </summary>
        private void rdoSecurityLevel_Checked(object sender, RoutedEventArgs e)
        {

            if (tbSecurityLevel != null)
            {
                RadioButton rb = (RadioButton)sender;
                if (rb.Name == "rdoHighest")
                {
                    tbSecurityLevel.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    tbSecurityLevel.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }
        #endregion

        #region -- Methods --
        /// <summary>
        /// Checks the form and builds a fresh objCompany from it, returning false after a message
        /// at the first missing value. The checks run in this order: name, database path (only on
        /// premises), super-user password, at least one language (only while the list is enabled),
        /// country, default currency (only while its combo is enabled) and calendar type. Fields
        /// are filled as the checks pass, so a false result leaves objCompany partly filled.
        /// </summary>
        private bool SetCompanyDetails()
        {
            if (string.IsNullOrEmpty(txtCompanyName.Text.Trim().ToString()))
            {
                FMessageBox.Show(GlobalPref.GetResourceValueResx("msgCompanyCantBlank"), GlobalPref.GetResourceValueResx("msgheadingCompany"), MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            // The path is required only for an on-premises database; GetDBType reads the registry
            // on each call.
            if (string.IsNullOrEmpty(txtDBPath.Text.Trim().ToString()) && (GetDBType() == FocusDbType.OnPrem))
            {
                FMessageBox.Show(GlobalPref.GetResourceValueResx("msgCompanyDbpathcannotblank"), GlobalPref.GetResourceValueResx("msgheadingCompany"), MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            objCompany = new CompanyStruct();
            objCompany.CompanyLogo = this.dcC0ompanyLogo.ByteSource;
            objCompany.CompanyName = Convert.ToString(txtCompanyName.Text);
            objCompany.DbPath = Convert.ToString(txtDBPath.Text.Trim());
            objCompany.bIsChildCompnay = m_bIsChild;
            objCompany.FiscalPeriod = dtFiscalPeriod.Date;
            objCompany.MonthlyAcctClosing = chkMonthlyAcctClosing.IsChecked.Value;
            objCompany.DonotAllowRememberCredentials = chkDonotAllowRememberCredentials.IsChecked.Value;
            // If none of the three options is checked, SecurityLevel keeps whatever value a new
            // CompanyStruct has.
            if (rdoNormal.IsChecked == true)
            {
                objCompany.SecurityLevel = 0;
            }
            else if (rdoLow.IsChecked == true)
            {
                objCompany.SecurityLevel = 1;
            }
            else if (rdoHighest.IsChecked == true)
            {
                objCompany.SecurityLevel = 2;
            }
            if (chkHideCompany.IsChecked == true)
            {
                objCompany.HideUnauthorizedCompany = true;
            }
            else
            {
                objCompany.HideUnauthorizedCompany = false;
            }

            if (string.IsNullOrEmpty(txtPassword.Text))
            {
                FMessageBox.Show(GlobalPref.GetResourceValueResx("msgSuserCantBlank"), GlobalPref.GetResourceValueResx("msgheadingCompany"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            // Only the encrypted password goes into the struct; DoWork reads the plain text from
            // the box again for CreateDatabase.
            objCompany.SUserPassword = Encryption.Encrypt(txtPassword.Text.ToCharArray());
            // The creation date sent is the fiscal period date picked in the form.
            objCompany.CreatedDate = dtFiscalPeriod.Date;
            // The list is disabled once a template is picked in btnSelectTemplate_Click, and then
            // no language array is sent.
            if (lstLanguages.IsEnabled)
            {
                objCompany.Languages = GetSelectedLanguages();
                if (objCompany.Languages.Length == 0)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgSelectatleastonelanguage"), this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
            }
            // Read only while the combo is enabled; it is disabled when editing and after a
            // template is picked.
            if (cmbLanguages.IsEnabled)
            {
                objCompany.LanguageId = (this.cmbLanguages.SelectedItem as AllLanguagues).iLanguageId;
            }
            // Index 0 is rejected as well as -1, so the first entry of the country list is never
            // accepted as a choice.
            if (cmbCountry.SelectedIndex <= 0)
            {
                FMessageBox.Show(GlobalPref.GetResourceValueResx("msgSelectthecountry"), this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            // This combo is disabled in lite modes and after a template is picked; btnOk_Click
            // then fills the currency itself.
            if (cmbDefaultCurrency.IsEnabled)
            {
                if (cmbDefaultCurrency.SelectedIndex == -1)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgselectdefaultcurrencyofthecompany"), this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
                objCompany.Currency = (this.cmbDefaultCurrency.SelectedItem as CompanyPair);
                objCompany.CountryPair = cmbCountry.SelectedItem as CompanyPair;
            }

            if (cmbCalenderType.SelectedIndex == -1)
            {
                FMessageBox.Show(GlobalPref.GetResourceValueResx("msgselectCalenderTypeforcompany"), this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            // CalenderType holds the selected IdNamePair.ID narrowed to a byte.
            objCompany.CalenderType = Convert.ToByte((cmbCalenderType.SelectedItem as IdNamePair).ID);
            objCompany.CustomerPortalLink = txtCustomerPortalLink.Text.Trim();
            // Ad file names are trimmed only when present, so a missing name stays null.
            objCompany.AdFileName1 = dcAdBox1.DocName == null ? null : dcAdBox1.DocName.Trim();
            objCompany.AdFileName2 = dcAdBox2.DocName == null ? null : dcAdBox2.DocName.Trim();
            objCompany.AdFile1 = dcAdBox1.ByteSource;
            objCompany.AdFile2 = dcAdBox2.ByteSource;

            return true;

        }

        /// <summary>
        /// Chooses between cloud and on-premises storage from the registry. The configured key
        /// under HKEY_LOCAL_MACHINE is opened read-only and, if the default view has no such key,
        /// retried through the 32-bit registry view. A value named azuredb, in any letter case,
        /// means cloud. Any exception, including the case where neither lookup finds the key, is
        /// caught and answered with on-premises.
        /// </summary>
        private FocusDbType GetDBType()
        {
            try
            {
                string AzureKey = @"Software\Focus";
                RegistryKey AzureRegistryKey = Registry.LocalMachine.OpenSubKey(AzureKey, false);

                if (AzureRegistryKey == null) //If I can't open the registry then try to open this way.
                {
                    AzureRegistryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                    AzureRegistryKey = AzureRegistryKey.OpenSubKey(AzureKey, false);
                }

                string[] RegValueNames = AzureRegistryKey.GetValueNames(); //Get all value names.

                foreach (string item in RegValueNames)
                {
                    if (item.ToLower().Equals("azuredb"))
                    {
                        return FocusDbType.OnCloud;
                    }
                }
                AzureRegistryKey.Close();
                return FocusDbType.OnPrem;
            }
            catch (Exception)
            {
                return FocusDbType.OnPrem;
            }
        }
        /// <summary>
        /// To check the edit rights of the companies while selecting a particular company from the menu is valid
        /// </summary>
        /// <returns></returns>
        public bool EditValidation()
        {

            // Each check applies only while its combo is enabled, so combos locked in edit mode,
            // such as country and currency when the locking status is non-zero, pass without a
            // selection.
            if (cmbCountry.IsEnabled)
                if (cmbCountry.SelectedIndex == -1)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgSelectthecountry"));
                    return false;
                }

            if (cmbLanguages.IsEnabled)
                if (this.cmbLanguages.SelectedIndex == -1)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgSelectatleastonelanguage"));
                    return false;
                }

            if (this.cmbDefaultCurrency.IsEnabled)
                if (cmbDefaultCurrency.SelectedIndex == -1)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgselectdefaultcurrencyofthecompany"));
                    return false;
                }
            return true;
        }

        /// <summary>
        /// Saves the form through the server when no template is used. In edit mode it stores the
        /// extra master tabs, checks the form and updates the current company, setting bNotEdit on
        /// any failure. In create mode it asks the server to create the company and, when the
        /// returned error number is 0, starts building its database on a background worker.
        /// </summary>
        private void SaveCompanyDetails()
        {
            m_iErrorNo = 0;
            bNotEdit = false;
            // The inner handler catches every Exception, so the outer one only sees exceptions
            // raised inside the inner handler; it closes the dialog once the message is
            // acknowledged.
            try
            {
                try
                {
                    if (m_bCompanyType == 2)
                    {
                        // Saving the extra tabs comes first, and a failure there keeps the dialog
                        // open without touching the company record.
                        Output objOut = null;
                        //To update the master images
                        if (objOtherMasterRendeing.SaveOtherTabsData(ref tabNewCompany))
                        {
                            if (EditValidation())
                            {

                                // The currency is rebuilt from the selection with only its code
                                // and name, and the code and id come from GlobalPref, so the
                                // update targets the company that is open.
                                objCompany.Currency = new CompanyPair();
                                objCompany.Currency.Code = (this.cmbDefaultCurrency.SelectedItem as CompanyPair).Code;
                                objCompany.Currency.Name = (this.cmbDefaultCurrency.SelectedItem as CompanyPair).Name;
                                objCompany.CountryPair = cmbCountry.SelectedItem as CompanyPair;
                                objCompany.CompanyCode = GlobalPref.CompanyCode;
                                objOut = Connection.CallServeRequest(ServiceType.Company, CompanyMethods.UpdateCompany, objCompany, GlobalPref.CompId, false);
                                m_strErrorMsg = objOut.Message;
                                if (m_strErrorMsg.Length > 0)
                                {
                                    FMessageBox.Show(m_strErrorMsg, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                                    bNotEdit = true;
                                    return;
                                }
                                else
                                {
                                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgCompanyupdatedsuccessfully"), GlobalPref.GetResourceValueResx("msgEditCompany"), MessageBoxButton.OK, MessageBoxImage.Information);
                                    return;
                                }
                            }
                            else
                            {
                                bNotEdit = true;
                                return;
                            }
                        }
                        else
                        {
                            bNotEdit = true;
                            return;
                        }
                    }
                    else
                    {
                        // Currency first, then country; CreateDatabase receives them in this order
                        // through lstCountryCurrency.
                        lstCountryCurrency.Add(cmbDefaultCurrency.SelectedItem as CompanyPair);
                        lstCountryCurrency.Add(cmbCountry.SelectedItem as CompanyPair);
                        iLanguageId = Convert.ToInt32(cmbLanguages.SelectedValue);
                        // The database type read from the registry is sent along with the company
                        // and the default language id.
                        objOutput = Connection.CallServeRequest(ServiceType.Company, CompanyMethods.CreateCompany, objCompany, iLanguageId, GetDBType());

                        m_strErrorMsg = objOutput.Message;
                        if (m_strErrorMsg.Length > 0)
                        {
                            FMessageBox.Show(m_strErrorMsg, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        iCompanyId = (int)objOutput.ReturnData;
                        // array of error number and object of newly added company
                        object[] objTemp = (object[])objOutput.Status;
                        // Status carries an object array: slot 0 is the error number and slot 1
                        // the new CompanyList.
                        m_iErrorNo = Convert.ToInt32(objTemp[0]);
                        m_NewAddedCompany = (CompanyList)objTemp[1];

                    }
                }
                catch (Exception ex)
                {
                    // The inner exception's message is shown when there is one. m_iErrorNo -1
                    // keeps the database step from starting, and bNotEdit keeps the dialog open.
                    FMessageBox.Show((ex.InnerException ?? ex).Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    m_iErrorNo = -1;
                    m_strErrorMsg = (ex.InnerException ?? ex).Message;
                    bNotEdit = true;
                    return;
                }
            }
            catch (Exception exOuter)
            {
                if (FMessageBox.Show(exOuter.Message, GlobalPref.GetResourceValueResx("msgheadingCompany"), MessageBoxButton.OK, MessageBoxImage.Error) == MessageBoxResult.OK)
                {
                    this.Close();
                    return;
                }
            }
            // Only a create with a zero error number reaches StartWorkCreateAll; every edit-mode
            // branch has already returned.
            if (m_iErrorNo == 0)
            {
                StartWorkCreateAll();
            }
            else
            {
                result = FMessageBox.Show(m_strErrorMsg, GlobalPref.GetResourceValueResx("msgheadingCompany"), MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Asks the server to delete the company with this id. The server's message is written
        /// straight into m_strErrorMsg, while an exception's message is appended to strErrorMsg.
        /// Every caller here passes m_strErrorMsg as that argument, so either way the field holds
        /// the outcome.
        /// </summary>
        private void DeleteCompany(int CompanyId, ref string strErrorMsg)
        {
            try
            {
                Output objOut = Connection.CallServeRequest(ServiceType.Company, CompanyMethods.DeleteCompany, CompanyId);
                m_strErrorMsg = objOut.Message;
            }
            catch (Exception ex)
            {
                strErrorMsg = strErrorMsg + ex.Message;
            }
        }

        /// <summary>
        /// Appends a timestamped message and an empty line to ErrorLog.txt in the folder of the
        /// executing assembly, creating the file when it does not exist. The folder comes from the
        /// assembly's CodeBase URI, turned into a local path and cut after its last backslash.
        /// </summary>
        public static void writeToLogFile(string logMessage)
        {
            String strDtTime = String.Empty;
            Uri uri = new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase);
            strLogFile = uri.LocalPath.Substring(0, uri.LocalPath.LastIndexOf('\\') + 1);
            strLogFile += "\\ErrorLog.txt";
            strDtTime = string.Format("{0}: {1}", DateTime.Now, logMessage);
            StreamWriter sw;
            if (!File.Exists(strLogFile))
                sw = new StreamWriter(strLogFile);
            else
                sw = File.AppendText(strLogFile);
            sw.WriteLine(strDtTime); sw.WriteLine();
            sw.Close();
        }

        /// <summary>
        /// Collects the languages whose checkboxes are checked, in checkbox order, and marks as
        /// default the one whose id matches the default-language combo. Each checkbox Uid holds a
        /// language id that is looked up in m_arrAllLanguages, so LoadAllLanguages must have run
        /// first. Example: with ids 0 and 3 checked and 3 chosen as default, two entries come back
        /// and only the one with id 3 has bDefault true.
        /// </summary>
        private AllLanguagues[] GetSelectedLanguages()
        {
            List<AllLanguagues> objLngs = new List<AllLanguagues>();
            for (int itemcount = 0; itemcount < lstLanguages.Children.Count; itemcount++)
            {
                CheckBox chkLang = (CheckBox)lstLanguages.Children[itemcount];
                if (chkLang.IsChecked == true)
                {
                    AllLanguagues[] objLng = m_arrAllLanguages.Where(p => p.iLanguageId == Convert.ToInt32(chkLang.Uid)).ToArray();
                    if (Convert.ToInt32(cmbLanguages.SelectedValue) == objLng[0].iLanguageId)
                        objLng[0].bDefault = true;
                    else
                        objLng[0].bDefault = false;
                    objLngs.Add(objLng[0]);
                }
            }
            return objLngs.ToArray();
        }

        /// <summary>
        /// Rebuilds the language checkboxes and m_arrAllLanguages from the SupportedLanguages enum,
        /// one checkbox and one entry per member, in the same order. Each member's id goes into
        /// iLanguageId and the checkbox Uid, its name into sLanguageName and the checkbox text, and
        /// the pair's Name into sLanguageCulture. Clearing the panel first stops a second call from
        /// adding duplicates.
        /// </summary>
        private void LoadAllLanguages()
        {
            try
            {
                List<AllLanguagues> lstLngs = new List<AllLanguagues>();
                lstLanguages.Children.Clear();
                AllLanguagues objAlng;

                IdNamePair[] arrLng = EnumUtils.GetEnumMembers(new SupportedLanguages(), true);
                for (int idLng = 0; idLng < arrLng.Length; idLng++)
                {
                    objAlng = new AllLanguagues();
                    objAlng.iLanguageId = arrLng[idLng].ID;
                    objAlng.sLanguageName = ((SupportedLanguages)arrLng[idLng].ID).ToString();
                    objAlng.sLanguageCulture = arrLng[idLng].Name;
                    lstLngs.Add(objAlng);

                    CheckBox chk = new CheckBox();
                    chk.Click += chkLang_Click;
                    chk.Margin = new Thickness(0, 2, 0, 2);
                    chk.Uid = Convert.ToString(arrLng[idLng].ID);

                    chk.Content = ((SupportedLanguages)arrLng[idLng].ID).ToString();
                    lstLanguages.Children.Add(chk);
                }
                m_arrAllLanguages = lstLngs.ToArray();
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgheadingCompany"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Keeps m_lstLanguages in step with the checkboxes and rebinds the default-language combo
        /// to it. When the CDID object in the application properties has IsMultiLingual false and a
        /// language is already listed, checking another one is undone with a message. Loaded also
        /// calls this with null event arguments to pre-check the first language.
        /// </summary>
        private void chkLang_Click(object sender, RoutedEventArgs e)
        {
            CheckBox chkLang = (CheckBox)sender;
            CDID objCDID = (CDID)Application.Current.Properties["CDID"];
            if (objCDID != null && objCDID.IsMultiLingual == false && (Convert.ToInt32(m_lstLanguages.Count) > 0 && chkLang.IsChecked == true))
            {
                chkLang.IsChecked = false;
                FMessageBox.Show(GlobalPref.GetResourceValueResx("lbINFdoesnotsupportmultilingualcompany"), this.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            AllLanguagues objLng = new AllLanguagues();
            try
            {
                objLng.iLanguageId = Convert.ToInt32(chkLang.Uid);
                objLng.sLanguageName = chkLang.Content.ToString();

                if (chkLang.IsChecked == true)
                {
                    m_lstLanguages.Add(objLng);
                }
                else
                {
                    AllLanguagues[] arrlng = null;
                    // Unchecking removes the entry with the same language id from the list.
                    arrlng = m_lstLanguages.Where(p => p.iLanguageId == objLng.iLanguageId).ToArray();

                    if (arrlng != null)
                        m_lstLanguages.Remove(arrlng[0]);
                }
                // The default-language label and combo are shown only while at least one language
                // is listed.
                if (m_lstLanguages.Count > 0)
                {
                    lblDefaultLang.Visibility = System.Windows.Visibility.Visible;
                    cmbLanguages.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    lblDefaultLang.Visibility = System.Windows.Visibility.Collapsed;
                    cmbLanguages.Visibility = System.Windows.Visibility.Collapsed;
                }
                // ItemsSource is cleared first so the combo rebuilds its items: m_lstLanguages is
                // the same List instance each time, and a plain List raises no change
                // notifications. The selection then resets to the first listed language.
                this.cmbLanguages.ItemsSource = null;
                this.cmbLanguages.SelectedValuePath = "iLanguageId";
                this.cmbLanguages.DisplayMemberPath = "sLanguageName";
                this.cmbLanguages.ItemsSource = m_lstLanguages;
                this.cmbLanguages.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgheadingCompany"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        /// <summary>
        /// Pushes a nested dispatcher frame that ends when a Render-priority callback runs, so the
        /// dispatcher first processes the work queued ahead of that callback. It acts on the
        /// dispatcher of whichever thread calls it.
        /// </summary>
        public static void ForceUIToUpdate()
        {
            DispatcherFrame objFrame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Render, (DispatcherOperationCallback)delegate(object parameter)
            {
                objFrame.Continue = false;
                return null;
            }, null);
            Dispatcher.PushFrame(objFrame);
        }
        /// <summary>
        /// Background step of the plain create path: CompanyCreation.CreateDatabase builds the
        /// database of the company that CreateCompany made. Errors come back by reference through
        /// objErrorInfo and m_strErrorMsg for WorkerCompleted to read.
        /// </summary>
        void DoWork(object sender, DoWorkEventArgs e)
        {
            dtStart = DateTime.Now;
            ForceUIToUpdate();
            CompanyCreation MyCompany = new CompanyCreation();
            // Controls belong to the UI thread, so the password text is fetched through the
            // window's Dispatcher; the plain text is needed because objCompany holds only the
            // encrypted form.
            string strPassword = (string)this.Dispatcher.Invoke(new Func<string>(() => txtPassword.Text));
            MyCompany.CreateDatabase(iCompanyId, iLanguageId, strPassword, lstCountryCurrency.ToArray(), false, ref objErrorInfo, ref m_strErrorMsg);
        }

        /// <summary>
        /// Runs after DoWork on the UI thread that started the worker. It imports template settings
        /// when there is template text, restores the form and then reports one outcome. Error text
        /// is shown and the created company is deleted. Errors listed in objErrorInfo are shown in
        /// wndErrorInfo and the company is deleted. Otherwise success is reported. Every outcome
        /// ends with a true dialog result.
        /// </summary>
        private void WorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (txtCompanyTemplate.Text.Trim().Length > 0)
                new CompanyTemplate().ImportSettings(txtCompanyTemplate.Text.Trim(), iCompanyId, (Int32)GlobalPref.UserId, (Int32)GlobalPref.LanguageId, GlobalPref.POSServer, ExportSettingScreens.CompanyTemplate, ref m_strErrorMsg);

            grdMain.IsEnabled = true;
            tabNewCompany.Opacity = 1;
            this.ctrrLoadAnimation.Visibility = Visibility.Hidden;
            // An exception thrown inside DoWork arrives here as e.Error and is added to the error
            // text.
            if (e.Error != null)
                m_strErrorMsg = m_strErrorMsg + e.Error.Message;
            if (m_strErrorMsg.Length > 0)
            {
                FMessageBox.Show(m_strErrorMsg, GlobalPref.GetResourceValueResx("msgheadingCompany"), MessageBoxButton.OK, MessageBoxImage.Information);
                // The text is cleared before the delete, so afterwards it holds only the delete
                // result.
                m_strErrorMsg = "";
                DeleteCompany(iCompanyId, ref m_strErrorMsg);
            }
            else if (objErrorInfo != null)
            {
                if (objErrorInfo.Errors.Length > 0)
                {
                    wndErrorInfo window = new wndErrorInfo();
                    window.DataContext = objErrorInfo;
                    window.ShowDialog();

                    DeleteCompany(iCompanyId, ref this.m_strErrorMsg);
                    if (m_strErrorMsg.Length > 0)
                    {
                        FMessageBox.Show(m_strErrorMsg, GlobalPref.GetResourceValueResx("msgheadingCompany"), MessageBoxButton.OK, MessageBoxImage.Information);
                        m_strErrorMsg = "";
                    }
                }
                else
                {
                    dtEnd = DateTime.Now;

                    TimeSpan diff = dtEnd - dtStart;
                    // The time is logged here only when logging is enabled; the template path logs
                    // it unconditionally.
                    if (bWriteLog)
                        FConvert.LogFile("CompanyCreatedTime.txt", " Time Taken : " + diff.Minutes + " Min : " + diff.Seconds + " Sec ");
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgCompanyCreatedSuccessfully"), this.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            else
            {
                FMessageBox.Show(GlobalPref.GetResourceValueResx("msgCompanyCreatedSuccessfully"), this.Title, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Starts DoWork on a BackgroundWorker with WorkerCompleted as its completion handler, at
        /// most once per dialog. The grid is disabled, the tab dimmed to 30% opacity and the load
        /// animation shown until WorkerCompleted undoes them.
        /// </summary>
        private void StartWorkCreateAll()
        {
            if (bWorkStarted)
                return;
            bWorkStarted = true;
            grdMain.IsEnabled = false;
            tabNewCompany.Opacity = 0.3;
            this.ctrrLoadAnimation.Visibility = Visibility.Visible;
            BackgroundWorker objworker = new BackgroundWorker();


            objworker.DoWork += new DoWorkEventHandler(DoWork);
            objworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(WorkerCompleted);

            objworker.RunWorkerAsync();

        }
        #endregion

        #region -- Events --
        /// <summary>
        /// Fills the form when the window loads: default database path, reading direction,
        /// languages, countries, currencies and calendar types, then setup for the mode. Edit mode
        /// also reads the MongoDB migration status and loads the current company. In create mode
        /// the first language is pre-checked, lite executable types lock currency, calendar and
        /// template choice, and a default ExeType is stored when none is set so the casts in
        /// btnOk_Click have a value.
        /// </summary>
        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Output objOut = Connection.CallServeRequest(ServiceType.Company, CompanyMethods.GetDefaultDBPath);
                string strMsg = objOut.Message;
                if (strMsg.Length > 0)
                {
                    FMessageBox.Show(strMsg, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    // Returning inside the try leaves the method, so the language, currency and
                    // Exetype setup below is skipped too.
                    return;
                }
                txtDBPath.Text = Convert.ToString(objOut.ReturnData);
                // The database path can be edited only on premises.
                txtDBPath.IsEnabled = GetDBType() == FocusDbType.OnPrem;

                // Fixes the logo group's height at its laid-out size.
                grpImageLogo.Height = grpImageLogo.ActualHeight;
                // Language ids 1 and 2 switch the window to right-to-left, the same rule as
                // cmbLanguages_SelectionChanged.
                if (GlobalPref.LanguageId == 1 || GlobalPref.LanguageId == 2)
                {
                    FlowDirection = FlowDirection.RightToLeft;
                }
                this.txtCompanyName.Focus();
                LoadAllLanguages();
                LoadDefaultCurrency();
                if (m_bCompanyType == 0)
                {
                    m_bIsChild = false;
                    btnFieldCustomize.Visibility = btnCancelSync.Visibility = System.Windows.Visibility.Collapsed;

                }

                else if (m_bCompanyType == 1)
                {
                    m_bIsChild = true;
                    btnFieldCustomize.Visibility = btnCancelSync.Visibility = System.Windows.Visibility.Collapsed;

                }
                else if (m_bCompanyType == 2)
                {
                    btnEnableMongo.Visibility = Visibility.Visible;
                    objOutput = Connection.CallServeRequest(ServiceType.Master, MastersMethods.GetMongoDbMigrationStatus);
                    strMsg = objOutput.Message;
                    if (strMsg.Length > 0)
                    {
                        FMessageBox.Show("Error while Getting Image field for mongo DB implementation -" + strMsg, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    // A finished migration disables the button and relabels it; otherwise
                    // btnEnableMongo_Click stays available.
                    Boolean bMigrate = Convert.ToBoolean(objOutput.ReturnData);
                    btnEnableMongo.IsEnabled = !bMigrate;
                    if (bMigrate) this.btnEnableMongo.Content = "MongoDB Enabled";
                    this.txtDBPath.IsEnabled = false;

                    m_bIsChild = false;
                    btnFieldCustomize.Visibility = btnCancelSync.Visibility = System.Windows.Visibility.Visible;
                    LoadCompanyDetails();
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show((ex.InnerException ?? ex).Message, GlobalPref.GetResourceValueResx("msgheadingCompany"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // Only LoadCompanyDetails sets objCompanyStruct, so in create mode the first language
            // is checked here. chkLang_Click is then called directly, because setting IsChecked in
            // code raises no Click event.
            if (objCompanyStruct == null)
            {
                (this.lstLanguages.Children[0] as CheckBox).IsChecked = true;
                chkLang_Click(this.lstLanguages.Children[0] as CheckBox, null);
            }
            if (Application.Current.Properties["Exetype"] != null)
            {
                if (((ExeType)Application.Current.Properties["Exetype"] == ExeType.PosLite || (ExeType)Application.Current.Properties["Exetype"] == ExeType.RestaurantLite || ((ExeType)Application.Current.Properties["Exetype"] == ExeType.RetailLite && m_bCompanyType != 2)))
                {
                    // Appends Templates without doubling the separator when the current directory
                    // already ends in a backslash.
                    if (Environment.CurrentDirectory.Substring(Environment.CurrentDirectory.Length - 1, 1) == "\\")
                        strTemplatePath = Environment.CurrentDirectory + "Templates";
                    else
                        strTemplatePath = Environment.CurrentDirectory + "\\Templates";
                    if (strTemplatePath.Length > 0)
                    {
                        cmbDefaultCurrency.IsEnabled = cmbCalenderType.IsEnabled = false;
                        this.txtCompanyTemplate.IsEnabled = this.btnSelectTemplate.IsEnabled = false;
                    }
                }
            }
            else
            {
                Application.Current.Properties["Exetype"] = ExeType.Focusnxt;
            }
        }
        /// <summary>
        /// Returns the friendly name of the user's nation as GeoTools reports it, read into a
        /// 256-character buffer; LoadDefaultCurrency compares it with country names.
        /// </summary>
        private string GetMyLocationName()
        {
            uint GeoClass = 8; // GEO_FRIENDLYNAME
            int ri = GeoTools.GetUserGeoID(GeoTools.GEOCLASS_NATION);
            StringBuilder rs = new StringBuilder(256);
            GeoTools.GetGeoInfo(ri, GeoClass, rs, 256, 0);
            return rs.ToString();
        }

        /// <summary>
        /// Binds the country, currency and calendar combos. For a new company it uses the built-in
        /// country and currency lists and preselects the country whose name equals the user's
        /// location name. When editing it uses the lists the server returns for the current company
        /// and locks both combos when the transaction locking status is non-zero. Both combos show
        /// Name and bind by Code.
        /// </summary>
        private void LoadDefaultCurrency()
        {

            if (m_bCompanyType != 2)
            {
                this.cmbCountry.ItemsSource = new CountryList();
                this.cmbCountry.DisplayMemberPath = "Name";
                this.cmbCountry.SelectedValuePath = "Code";

                this.cmbDefaultCurrency.ItemsSource = new DefaultCurrencyList();
                this.cmbDefaultCurrency.DisplayMemberPath = "Name";
                this.cmbDefaultCurrency.SelectedValuePath = "Code";

                string strName = GetMyLocationName();

                // Nothing is preselected when the location name matches no country.
                if (new Focus.Company.DataStructs.CountryList().Where(p => p.Name == strName).Count() > 0)
                {
                    this.cmbCountry.SelectedValue = new Focus.Company.DataStructs.CountryList().Where(p => p.Name == strName).First().Code;
                }
            }
            else
            {
                if (Convert.ToInt32(Connection.CallServeRequest(ServiceType.Transaction, TransMethods.GetLockingStatus).ReturnData) != 0)
                {
                    cmbDefaultCurrency.IsEnabled = cmbCountry.IsEnabled = false;
                    lblNote.Visibility = System.Windows.Visibility.Visible;
                }
                Output objOut = Connection.CallServeRequest(ServiceType.Company, CompanyMethods.GetCountryCurrencyList, GlobalPref.CompId);
                m_strErrorMsg = objOut.Message;
                // ReturnData is an object array: slot 0 holds the countries and slot 1 the
                // currencies.
                object[] objRetVal = (object[])objOut.ReturnData;
                IList<CompanyPair> lstCountry = (IList<CompanyPair>)objRetVal[0];
                this.cmbCountry.ItemsSource = lstCountry;
                this.cmbCountry.DisplayMemberPath = "Name";
                this.cmbCountry.SelectedValuePath = "Code";
                IList<CompanyPair> lstCurrency = (IList<CompanyPair>)objRetVal[1];
                this.cmbDefaultCurrency.ItemsSource = lstCurrency;
                this.cmbDefaultCurrency.DisplayMemberPath = "Name";
                this.cmbDefaultCurrency.SelectedValuePath = "Code";
            }
            IdNamePair[] arrCalenderType = new IdNamePair[]
            {
                new IdNamePair(){ID = (int)global::Focus.Common.DataStructs.CalendarType.Gregorian, Name = GlobalPref.GetResourceValueResx("lblGregorean")},
                new IdNamePair(){ID = (int)global::Focus.Common.DataStructs.CalendarType.Hijri, Name = GlobalPref.GetResourceValueResx("lblHijri")},
                new IdNamePair(){ID = (int)global::Focus.Common.DataStructs.CalendarType.Shamsi, Name = GlobalPref.GetResourceValueResx("lblShamsi")},
                new IdNamePair(){ID = (int)global::Focus.Common.DataStructs.CalendarType.Bikrami, Name = GlobalPref.GetResourceValueResx("lblBikram")}
            };
            this.cmbCalenderType.ItemsSource = arrCalenderType;
            this.cmbCalenderType.DisplayMemberPath = "Name";
            this.cmbCalenderType.SelectedValuePath = "ID";

            // The handler is detached while the first value is set, so CalendarTypeChange does not
            // run and reset the fiscal date to today, and is then attached again. The first value
            // is the application's CalendarType, or Gregorian when none is stored.
            this.cmbCalenderType.SelectionChanged -= cmbCalenderType_SelectionChanged;
            this.cmbCalenderType.SelectedValue = Application.Current.Properties["CalendarType"] == null ? (int)global::Focus.Common.DataStructs.CalendarType.Gregorian : (int)(global::Focus.Common.DataStructs.CalendarType)Application.Current.Properties["CalendarType"];
            this.cmbCalenderType.SelectionChanged += cmbCalenderType_SelectionChanged;
        }

        /// <summary>
        /// Fills the form from the current company (GlobalPref.CompId) in edit mode. The company's
        /// languages are checked and disabled so they cannot be removed, and they become the source
        /// of the default-language combo, with the entry flagged bDefault selected. Any exception,
        /// such as First throwing because no language is flagged default, is added to m_strErrorMsg
        /// and shown.
        /// </summary>
        private void LoadCompanyDetails()
        {
            try
            {
                Output objOutput = Connection.CallServeRequest(ServiceType.Company, CompanyMethods.GetCompanyDetailsById, GlobalPref.CompId, 0);
                m_strErrorMsg = objOutput.Message;
                objCompanyStruct = (CompanyStruct)objOutput.ReturnData;
                this.txtCompanyName.Text = objCompanyStruct.CompanyName;
                this.txtCompanyName.Tag = objCompanyStruct.CompanyID;
                this.chkMonthlyAcctClosing.IsChecked = objCompanyStruct.MonthlyAcctClosing;
                this.chkDonotAllowRememberCredentials.IsChecked = objCompanyStruct.DonotAllowRememberCredentials;
                this.dcC0ompanyLogo.ByteSource = objCompanyStruct.CompanyLogo;
                this.cmbCountry.SelectedValue = objCompanyStruct.CountryPair.Code;
                // An empty stored country code re-enables the country combo so a country can be
                // set.
                if (objCompanyStruct.CountryPair.Code.Length == 0)
                    this.cmbCountry.IsEnabled = true;

                if (objCompanyStruct.SecurityLevel == 0)
                {
                    rdoNormal.IsChecked = true;

                }
                else if (objCompanyStruct.SecurityLevel == 1)
                {
                    rdoLow.IsChecked = true;

                }
                else if (objCompanyStruct.SecurityLevel == 2)
                {
                    rdoHighest.IsChecked = true;

                }
                this.txtPassword.Text = objCompanyStruct.SUserPassword;
                this.chkHideCompany.IsChecked = objCompanyStruct.HideUnauthorizedCompany;
                for (int i = 0; i < lstLanguages.Children.Count; i++)
                {
                    for (int j = 0; j < objCompanyStruct.Languages.Length; j++)
                    {
                        if (Convert.ToInt32((lstLanguages.Children[i] as CheckBox).Uid) == objCompanyStruct.Languages[j].iLanguageId)
                        {
                            (lstLanguages.Children[i] as CheckBox).IsChecked = true;
                            (lstLanguages.Children[i] as CheckBox).IsEnabled = false;
                        }
                    }
                }
                // m_lstLanguages now holds the stored languages, so languages checked later in
                // chkLang_Click are added after them.
                m_lstLanguages = objCompanyStruct.Languages.ToList();
                if (Convert.ToInt32(m_lstLanguages.Count) > 0)
                {
                    lblDefaultLang.Visibility = System.Windows.Visibility.Visible;
                    cmbLanguages.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    lblDefaultLang.Visibility = System.Windows.Visibility.Collapsed;
                    cmbLanguages.Visibility = System.Windows.Visibility.Collapsed;
                }
                this.cmbLanguages.ItemsSource = null;
                this.cmbLanguages.SelectedValuePath = "iLanguageId";
                this.cmbLanguages.DisplayMemberPath = "sLanguageName";
                this.cmbLanguages.ItemsSource = m_lstLanguages;
                this.cmbLanguages.SelectedItem = m_lstLanguages.Where(p => p.bDefault == true).First();

                // The calendar is set first and CalendarTypeChange is run explicitly, which puts
                // today's date in the fiscal period; the stored fiscal period is assigned
                // afterwards, so it wins.
                this.cmbCalenderType.SelectedValue = objCompanyStruct.CalenderType;
                CalendarTypeChange();
                this.dtFiscalPeriod.Date = objCompanyStruct.FiscalPeriod;

                // When the stored country matches no list entry, the currency stays editable.
                if (this.cmbCountry.SelectedItem == null)
                {
                    cmbDefaultCurrency.IsEnabled = true;
                }

                this.cmbDefaultCurrency.SelectedValue = objCompanyStruct.Currency.CurrencyCode;
                this.txtDBPath.Text = objCompanyStruct.DbPath;
                this.txtCustomerPortalLink.Text = objCompanyStruct.CustomerPortalLink;
                dcAdBox1.ByteSource = objCompanyStruct.AdFile1;
                dcAdBox2.ByteSource = objCompanyStruct.AdFile2;
                dcAdBox1.DocName = objCompanyStruct.AdFileName1;
                dcAdBox2.DocName = objCompanyStruct.AdFileName2;
            }
            catch (Exception ex)
            {
                m_strErrorMsg = m_strErrorMsg + ex.Message;
                FMessageBox.Show(m_strErrorMsg, GlobalPref.GetResourceValueResx("msgheadingCompany"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Lets the user pick a template in wndCompanyTemplates. The file path goes into
        /// txtCompanyTemplate.Tag, which btnOk_Click tests to choose the restore path. A non-empty
        /// name locks languages, currency, calendar and default language.
        /// </summary>
        private void btnSelectTemplate_Click(object sender, RoutedEventArgs e)
        {
            wndCompanyTemplates objCompanyTemplates = new wndCompanyTemplates();
            objCompanyTemplates.ShowInTaskbar = false;
            objCompanyTemplates.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            if ((bool)objCompanyTemplates.ShowDialog())
            {
                txtCompanyTemplate.Text = objCompanyTemplates.TemplateName;
                txtCompanyTemplate.Tag = objCompanyTemplates.FilePath;

                if (objCompanyTemplates.TemplateName.Length > 0)
                {
                    lstLanguages.IsEnabled = false;
                    cmbDefaultCurrency.IsEnabled = cmbCalenderType.IsEnabled = false;
                    cmbLanguages.IsEnabled = false;
                };
            }
        }

        /// <summary>
        /// After confirmation, asks the server to cancel sync registration for the current company
        /// under its loaded name. The button is visible only in edit mode, where objCompanyStruct
        /// has been loaded.
        /// </summary>
        private void btnCancelSync_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (FMessageBox.Show(GlobalPref.GetResourceValueResx("msgAreyousuretoCancelSyncRegistration"), GlobalPref.GetResourceValueResx("msgheadingCompany"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    Output objOut = Connection.CallServeRequest(ServiceType.Company, CompanyMethods.CancelSyncRegistration, GlobalPref.CompId, objCompanyStruct.CompanyName);
                    m_strErrorMsg = objOut.Message;
                    bool IsSynchronizedData = (bool)objOut.ReturnData;
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show((ex.InnerException ?? ex).Message, GlobalPref.GetResourceValueResx("msgheadingCompany"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Raises OnLanguageChange with the new default language id only when a listener is
        /// attached. The flow direction follows the same 1-or-2 right-to-left rule as Loaded and is
        /// left unchanged when there is no listener.
        /// </summary>
        private void cmbLanguages_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (OnLanguageChange != null)
            {
                int iLanguageId = Convert.ToInt32(cmbLanguages.SelectedValue);
                OnLanguageChange(iLanguageId);
                if (iLanguageId == 1 || iLanguageId == 2)
                {
                    FlowDirection = FlowDirection.RightToLeft;
                }
                else
                {
                    FlowDirection = FlowDirection.LeftToRight;
                }
            }
        }

        /// <summary>
        /// Selects the currency whose Code equals the selected country's CurrencyCode.
        /// </summary>
        private void cmbCountry_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.cmbDefaultCurrency.SelectedValue = (this.cmbCountry.SelectedItem as CompanyPair).CurrencyCode;
        }

        private void cmbCalenderType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CalendarTypeChange();
        }

        /// <summary>
        /// Sends only the checked languages, with their default flags, to UpdateCompanyLanguages
        /// for the current company, inside a busy progress control. The constructor collapses this
        /// button outside edit mode. Setting bWorkStarted afterwards blocks OK for the rest of this
        /// dialog, which the completion handler closes anyway.
        /// </summary>
        private void btnUpdateLanguage_Click(object sender, RoutedEventArgs e)
        {
            objCompany = new CompanyStruct();
            objCompany.Languages = GetSelectedLanguages();

            if (objCompany.Languages.Length == 0)
            {
                FMessageBox.Show(GlobalPref.GetResourceValueResx("msgSelectatleastonelanguage"), this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            FControls.ucProgressControl objProgress = new FControls.ucProgressControl();
            objProgress.Title = "Please wait";
            objProgress.Type = ProgressType.Busy;
            objProgress.PlacementTarget = this;
            objProgress.OnProgressWork += new FProgress(ObjULProgress_OnProgressWork);
            objProgress.OnProgressComplated += new FControls.FProgress(ObjULProgress_OnProgressComplated);
            objProgress.StartProgress();
            bWorkStarted = true;



        }

        /// <summary>
        /// Reports the result of the language update and closes the window either way.
        /// </summary>
        private void ObjULProgress_OnProgressComplated(object sender, System.EventArgs e)
        {
            if (m_strErrorMsg.Length > 0)
            {
                FMessageBox.Show(m_strErrorMsg, "Language Update", MessageBoxButton.OK, MessageBoxImage.Information);

            }
            else
            {
                FMessageBox.Show("Languages Updated Successfully", "Language Update", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            this.Close();
        }

        /// <summary>
        /// Only a non-empty server message marks a failure; the boolean reply is read into bResult.
        /// </summary>
        private void ObjULProgress_OnProgressWork(object sender, System.EventArgs e)
        {
            Output objOut = Connection.CallServeRequest(ServiceType.Company, CompanyMethods.UpdateCompanyLanguages, GlobalPref.CompId, objCompany);
            Boolean bResult = Convert.ToBoolean(objOut.ReturnData);
            if (objOut.Message != null && objOut.Message.Length > 0)
            {
                m_strErrorMsg = objOut.Message;
                return;
            }
        }
        private void btnAdBox2Browse_Click(object sender, RoutedEventArgs e)
        {
            BrowseImage(false);
        }

        private void BrowseImage(bool bBox1)
        {
        }

        private void btnAdBox1Browse_Click(object sender, RoutedEventArgs e)
        {
            BrowseImage(true);
        }

        #region MongoDb migration
        /// <summary>
        /// After confirmation, loads the MongoDB connection settings, lets the user edit them in
        /// wndMongoDbConfig and saves them when that dialog is accepted, then starts the migration.
        /// If the server returns no settings, the dialog is skipped and the migration starts
        /// directly. A failed load or save stops with a message.
        /// </summary>
        private void btnEnableMongo_Click(object sender, RoutedEventArgs e)
        {
            if (FMessageBox.Show(GlobalPref.GetResourceValueResx("msgEnableMongoDb"), GlobalPref.GetResourceValueResx("msgheadingCompany"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                objOutput = Connection.CallServeRequest(ServiceType.Common, CommonMethods.GetMongoConfiguration);

                m_strErrorMsg = objOutput.Message;
                if (m_strErrorMsg.Length > 0)
                {
                    FMessageBox.Show("Error updateing mongoDb Configuration  -->" + m_strErrorMsg, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                MongoConn objmongo = null;
                if (objOutput.ReturnData != null)
                {
                    objmongo = (MongoConn)objOutput.ReturnData;
                    wndMongoDbConfig objfrm = new wndMongoDbConfig();
                    objfrm.MongoCon = objmongo;
                    objfrm.ShowDialog();
                    if (objfrm.DialogResult == true)
                    {
                        objOutput = Connection.CallServeRequest(ServiceType.Common, CommonMethods.UpdateMongoConfiguration, objfrm.MongoCon);

                        m_strErrorMsg = objOutput.Message;
                        if (m_strErrorMsg.Length > 0)
                        {
                            FMessageBox.Show("Error updateing mongoDb Configuration  -->" + m_strErrorMsg, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }
                }
                MongoDBMigrationProcess();

            }
        }

        /// <summary>
        /// Runs WorkerMongoDBMigration_DoWork on a BackgroundWorker with the form disabled and
        /// dimmed, as StartWorkCreateAll does, but without the bWorkStarted check.
        /// </summary>
        private void MongoDBMigrationProcess()
        {

            grdMain.IsEnabled = false;
            tabNewCompany.Opacity = 0.3;
            this.ctrrLoadAnimation.Visibility = Visibility.Visible;
            BackgroundWorker objworker = new BackgroundWorker();

            objworker.DoWork += new DoWorkEventHandler(WorkerMongoDBMigration_DoWork);
            objworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(WorkerMongoDBMigration_RunWorkerCompleted);
            objworker.RunWorkerAsync();
        }



        /// <summary>
        /// Picks the error wording from bMaster: while it is true the master image conversion
        /// failed, and when it is false the later transaction migration call failed. Success
        /// relabels and disables the button, and every outcome re-enables the form.
        /// </summary>
        void WorkerMongoDBMigration_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (m_strErrorMsg.Length > 0 && bMaster)
            {
                FMessageBox.Show("Error while Migrating Master Images/documents field to Mongo DB -->" + m_strErrorMsg, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                grdMain.IsEnabled = true;
                tabNewCompany.Opacity = 1;
                this.ctrrLoadAnimation.Visibility = Visibility.Collapsed;
                return;
            }

            if (m_strErrorMsg.Length > 0 && !bMaster)
            {
                FMessageBox.Show("Error while Migrating Transaction Images/documents field to Mongo DB -->" + m_strErrorMsg, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                grdMain.IsEnabled = true;
                tabNewCompany.Opacity = 1;
                this.ctrrLoadAnimation.Visibility = Visibility.Collapsed;
                return;
            }
            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgMongoDbMigrationSuccessfull"), this.Title, MessageBoxButton.OK, MessageBoxImage.Information);
            this.btnEnableMongo.Content = "MongoDB Enabled";
            this.btnEnableMongo.IsEnabled = false;
            grdMain.IsEnabled = true;
            tabNewCompany.Opacity = 1;
            this.ctrrLoadAnimation.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Two server steps in order: ConvertImageField, then MongodbMigrationProcess, which runs
        /// only if the first step left no error. Only a failure of the second step clears bMaster.
        /// </summary>
        void WorkerMongoDBMigration_DoWork(object sender, DoWorkEventArgs e)
        {
            objOutput = Connection.CallServeRequest(ServiceType.Master, MastersMethods.ConvertImageField);
            m_strErrorMsg = objOutput.Message;
            if (m_strErrorMsg.Length > 0)
            {
                return;
            }

            objOutput = Connection.CallServeRequest(ServiceType.Common, CommonMethods.MongodbMigrationProcess);
            m_strErrorMsg = objOutput.Message;

            if (m_strErrorMsg.Length > 0)
            {
                bMaster = false;
                return;

            }

        }

        /// <summary>
        /// Applies the selected calendar. It stores the calendar in the application's CalendarType
        /// property, resets the fiscal period to today's date in that calendar, and enables Hijri
        /// date input when the selected id is 2. Exceptions are written to EditCompany.txt only
        /// when logging is enabled.
        /// </summary>
        private void CalendarTypeChange()
        {
            try
            {
                Application.Current.Properties["CalendarType"] = (Focus.Common.DataStructs.CalendarType)Convert.ToByte(cmbCalenderType.SelectedValue);
                this.dtFiscalPeriod.Date = new Focus.Common.DataStructs.Date().GetToday((Focus.Common.DataStructs.CalendarType)Convert.ToByte(cmbCalenderType.SelectedValue)).Value;
                dtFiscalPeriod.IsEnableHijriDate = Convert.ToByte(cmbCalenderType.SelectedValue) == 2 ? true : false;
            }
            catch (Exception ex)
            {
                if (bWriteLog)
                    FConvert.LogFile("EditCompany.txt", ex.Message);
            }
        }
        #endregion

        #endregion
    }
}
