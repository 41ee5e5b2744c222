/*
 * Runs company-level jobs from the client through remote service calls made with
 * Connection.CallServeRequest: closing a company's year, duplicating a company from a template,
 * importing an exported settings package, and fetching the data used for exports. Duplication
 * starts at CreateDuplicateCompany, which stores the company definition in m_objCompany and calls
 * CreateCompany. CreateCompany builds a template, creates the company and its database, imports
 * data and settings into it step by step, and calls DeleteCompany when most later steps fail.
 * Errors travel back through a ref string that each step overwrites or appends to, and a non-empty
 * string is what stops the next step. Some state is shared between calls through fields:
 * m_iDuplicateCompanyId and m_iErrorNo are set during creation, and arrVoucherType is filled by
 * GetAllVoucher before GetExportVoucherAuthorization reads it. Progress goes to text log files
 * while bWriteLog is true.
 */
using FControls;
using Focus.Common.DataStructs;
using Focus.Company.DataStructs;
using Focus.Conn;
using GlobalPref = Focus.Conn.GlobalPref;
using Focus.CoreMasters.DataStructs;
using Focus.Pos.BusinessObjects;
using Focus.RD.DataStructs;
using Focus.Security.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.ServerSetting.UI;
using VoucherTypes = Focus.CoreMasters.DataStructs.VoucherTypes;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using System.Xml.Serialization;
using Output = Focus.Common.DataStructs.Output;

namespace Focus.Company.UI
{
    public class TemplateCompany
    {
        /// <summary>
        /// First element of the Status array returned by the CreateCompany service call. 0 lets the
        /// database build run, 2 is reported as an existing database, and -1 is set locally when
        /// that call throws.
        /// </summary>
        private int m_iErrorNo = 0;
        /// <summary>
        /// Id of the company made by the CreateCompany service call. It is assigned only on
        /// success, so after a failed run it keeps its earlier value, which starts at 0.
        /// CreateDuplicateCompany returns it, and every rollback passes it to DeleteCompany.
        /// </summary>
        private int m_iDuplicateCompanyId = 0;
        private bool IsDataInclude;
        /// <summary>
        /// Holds the message of the latest service call in ExportAndImportMasters,
        /// CreateBackupCompany and DeleteCompany. Those methods do not copy it into their ref error
        /// strings, so a caller only sees it by reading this field.
        /// </summary>
        private string m_strErrorMsg = string.Empty;
        private int i2;
        private string strNewCompName = "";
        private ErrorInfo objErrorInfo;
        /// <summary>
        /// Company definition handed in by CreateDuplicateCompany. CreateCompany overwrites its
        /// CompanyID with the current company's id before sending it, so the new id comes back from
        /// the service and not from this object.
        /// </summary>
        private CompanyStruct m_objCompany;
        /// <summary>
        /// Master list fetched by GetMastersXMLString for the requested company. It stays here
        /// after the call and is replaced on the next call.
        /// </summary>
        private IdNamePair[] arrMasters;
        /// <summary>
        /// Voucher type ids recorded by GetAllVoucher. The field is null until that method
        /// succeeds, and GetExportVoucherAuthorization sends whatever it holds, so GetAllVoucher
        /// must run first.
        /// </summary>
        private int[] arrVoucherType = null;
        private string strArr;

        /// <summary>
        /// Gates most of the progress logging in the duplication and delete paths. It starts true
        /// and nothing in this class changes it.
        /// </summary>
        private bool bWriteLog = true;

        public TemplateCompany()
        { 
        }
        
        /// <summary>
        /// Copies the closing options into a CompanyClose record tagged with the current company's
        /// year and stores it through the Company service. When ReturnData is false, the service
        /// message is written to strError. On success strError is left untouched, so a caller that
        /// wants to detect failure by length must pass in an empty string.
        /// </summary>
        public void FillCompanyClosingDetails(CloseCompanyParam objcloseCompanyParam, ref string strError)
        {
            CompanyClose objCompanyClose = new CompanyClose();
            objCompanyClose.iClosingDate = objcloseCompanyParam.CloingDate;
            // The year id is derived from GlobalPref.CompId, so the record always describes the
            // year of the company that is open now, whatever the options say.
            objCompanyClose.iYearId = (int)FConvert.GetYearId(GlobalPref.CompId);
            objCompanyClose.bCFrwStockAgeOnWtAvg = objcloseCompanyParam.CarryUsingFIFO;
            objCompanyClose.bCFrwStockByBatch = objcloseCompanyParam.Batch;
            objCompanyClose.bCFrwStockByBin = objcloseCompanyParam.Bins;
            objCompanyClose.bRetireProdNotInTrans = objcloseCompanyParam.RetireProduct;
            objCompanyClose.bRetireActNotInTrans = objcloseCompanyParam.RetireAcount;
            objCompanyClose.RetireAccWithZero = objcloseCompanyParam.RetireAcountWithZeroBalance;
            objCompanyClose.RetireProdWithZero = objcloseCompanyParam.RetireProductWithZeroBalance;
            objCompanyClose.bCopyNewTransBelongsToNextyear = objcloseCompanyParam.CopyNewTransactions;
            objCompanyClose.bCFrwdUnReconcileVouchers = objcloseCompanyParam.BRS;
            objCompanyClose.arrFinMatserTypeId = objcloseCompanyParam.PreserveTagsFA;
            objCompanyClose.arrStockMatserTypeId = objcloseCompanyParam.PreserveTagsInv;

            // The service receives the method selector first, then the closing record, then the id
            // of the company being closed.
            Output output = Connection.CallServeRequest(ServiceType.Company, new object[]{ CompanyMethods.InsertCompanyClosingData,
                                                                                                    objCompanyClose,GlobalPref.CompId});
            if (!(bool)output.ReturnData)
            {
                strError = output.Message;
                return;
            }
        }

        /// <summary>
        /// Closes the current company into a target company whose id comes from a derived code, and
        /// returns the ErrorInfo produced by the CoreMaster service. The closing options are stored
        /// first, but an error from that step is only logged, and the close call still runs.
        /// ErrorMsg is then replaced by the close call's message, so an earlier
        /// FillCompanyClosingDetails error is lost to the caller after being logged.
        /// </summary>
        public ErrorInfo CompanyClosing(CloseCompanyParam objCloseCompanyParam, ref string ErrorMsg)
        {
            try
            {
                // The target code keeps the first two characters of the current company code and
                // appends "0". For example, "AB7" becomes "AB0". A code shorter than two
                // characters throws here, and the catch returns null.
                string sCode = GlobalPref.CompanyCode.Substring(0, 2) + "0";
                int iNewCompanyID = FConvert.CompanyIdFromCode(sCode);


                // ErrorMsg must not be null on entry, because its Length is read right after this
                // call.
                FillCompanyClosingDetails(objCloseCompanyParam, ref ErrorMsg);
                if (ErrorMsg.Length > 0)
                {
                    FConvert.LogFile("ClosingLog.txt", "error from FillCompanyClosingDetails -->" + ErrorMsg);
                }
                // The closing parameters are sent a second time here, along with the target id and
                // the current company id, so the server has both the stored record and the raw
                // options.
                Output output = Connection.CallServeRequest(ServiceType.CoreMaster,
                                                                new object[]{ DbMntMethods.CloseCompany, iNewCompanyID, GlobalPref.CompId, 
                                                                            objCloseCompanyParam, false});
                ErrorInfo objErrorInfo = (ErrorInfo)output.ReturnData;

                // Overwrites whatever FillCompanyClosingDetails left in ErrorMsg. From here on,
                // the caller sees only the close call's message.
                ErrorMsg = output.Message;
                if (ErrorMsg.Length > 0)
                {
                    FConvert.LogFile("ClosingLog.txt", "error from CloseCompany Web Method -->" + ErrorMsg);
                }
                return objErrorInfo;
            }
            catch
            {
                // Any exception ends here, including those from the code substring or the result
                // casts. Only the word null is logged, the caller receives null, and ErrorMsg
                // keeps whatever value it had at the moment of the throw.
                FConvert.LogFile("ClosingLog.txt", "null");
                return null;
            }
        }

        /// <summary>
        /// Stores the company definition for CreateCompany and runs the full duplication. It
        /// returns the new company id only when strErrorMsg comes back empty, otherwise 0. An
        /// exception thrown outside CreateCompany's own handlers appends its message and also
        /// returns 0. strErrorMsg must not be null, since its Length is read.
        /// </summary>
        public int CreateDuplicateCompany(CompanyStruct objCompany, CompanyExpSetting objCompanyExpSetting, ref string strErrorMsg)
        {
            try
            {
                m_objCompany = objCompany;
                CreateCompany(ref strErrorMsg, objCompanyExpSetting);
                if (strErrorMsg.Length == 0)
                {
                    if (bWriteLog)
                    {
                        FConvert.LogFile("DuplicateCompany.txt", "Duplicate Company Process end here at :" + DateTime.Now.ToLongTimeString());
                    }
                    return m_iDuplicateCompanyId;
                }
                return 0;
            }
            catch (Exception ex)
            {
                strErrorMsg = strErrorMsg + ex.Message;
                return 0;
            }
        }
        /// <summary>
        /// Asks the Company service to create a company from a name and an account date, then asks
        /// the Master service to save all preferences. It returns 1 once both calls complete
        /// without an exception. An exception appends its message to strErrorMsg and returns 0.
        /// </summary>
        public int CreateDuplicateCompanyNew(string sCompanyName, int iAccountDate, ref string strErrorMsg)
        {
            try
            {
                if (bWriteLog)
                {
                    FConvert.LogFile("DuplicateCompany.txt", "Duplicate Company Process end here at :" + DateTime.Now.ToLongTimeString());
                }

                var outputs = Connection.CallServeRequest(ServiceType.Company,
                                                                  new object[]{ CompanyMethods.CreateCompanyfromName,  sCompanyName,
                                                                                  iAccountDate});
                
                if (strErrorMsg.Length == 0 && bWriteLog)
                {
                    
                    FConvert.LogFile("DuplicateCompany.txt", "Error while Duplicate Company Process end here at :" + strErrorMsg + " at" + DateTime.Now.ToLongTimeString());
                }
                // ReturnData must be a string or null. Any other type throws InvalidCastException
                // here, and the method returns 0 through the catch.
                var outputData = (string)outputs.ReturnData;
                                
                // The two flags are passed to SaveAllPreference as they stand, after the
                // company-creation call has returned.
                Connection.CallServeRequest(ServiceType.Master, new object[] { TransMethods.SaveAllPreference, true, false });
                if (strErrorMsg.Length == 0 && bWriteLog)
                {

                    FConvert.LogFile("DuplicateCompany.txt", "Error while Duplicate Company Process end here at :" + strErrorMsg + " at" + DateTime.Now.ToLongTimeString());
                }
                return 1;
            }
            catch (Exception ex)
            {
                strErrorMsg = strErrorMsg + ex.Message;
                return 0;
            }
        }


        public void CreateCompanyTemplate(ref string strErrorMsg)
        {
            
        }
       
        #region CreateCompany

        /// <summary>
        /// Runs the duplication in a fixed order. The steps are: template export, company creation,
        /// database build, SU account update, master settings import, user data import, master data
        /// import, settings import from the template, and workflow authorization import. A later
        /// step runs only when strErrorMsg is empty after the step before it. Once the database
        /// exists, most failures call DeleteCompany with the new id before returning. The text
        /// built up in strErrorMsg stays for the caller, because DeleteCompany adds to it only if
        /// the delete itself throws.
        /// </summary>
        private void CreateCompany(ref string strErrorMsg, CompanyExpSetting objCompanyExpSetting)
        {
            try
            {
                CompanyTemplate CompanyTemplate = new CompanyTemplate();
                if (bWriteLog)
                {
                    FConvert.LogFile("DuplicateCompany.txt", "Creating Template For DuplicateCompany started at :" + DateTime.Now.ToLongTimeString());
                }
                // The returned string names the template file. It is passed to ImportSettings as
                // the file name much later, so this call must finish before the settings import. A
                // template error is only logged here, and creation goes on.
                string strDefaultSt = CompanyTemplate.CreateTemplateForDuplicateCompany(
                                                GlobalPref.POSServer, GlobalPref.CompId, "template description", ref strErrorMsg);
                if (strErrorMsg.Length > 0 && bWriteLog)
                {
                    FConvert.LogFile("CreateCompanyTemplate.txt", "Creating Template For DuplicateCompany  ended with error /t" + strErrorMsg);
                }
                if (bWriteLog)
                {
                    FConvert.LogFile("DuplicateCompany.txt", "Creating Template For DuplicateCompany ended at :" + DateTime.Now.ToLongTimeString());
                }
                try
                {
                    if (m_objCompany != null)
                    {

                        // The source company's id is placed in the definition sent to the service.
                        // The id of the new company comes back in ReturnData.
                        m_objCompany.CompanyID = GlobalPref.CompId;
                        if (bWriteLog)
                        {
                            FConvert.LogFile("DuplicateCompany.txt", "New Company Creation process started at :" + DateTime.Now.ToLongTimeString());
                        }
                        Output output = Connection.CallServeRequest(ServiceType.Company,
                                                                        new object[]{ CompanyMethods.CreateCompany, m_objCompany,  
                                                                                            CurrentData.Instance.DefaultLanguageId, FocusDbType.SQLServer});
                        // This assignment replaces any template error from above. If the service
                        // reports no problem, creation continues as if the template step had
                        // succeeded.
                        strErrorMsg = output.Message;
                        if (strErrorMsg.Length > 0)
                        {
                            if (bWriteLog)
                            {
                                FConvert.LogFile("DuplicateCompany.txt", "New Company Creation process ended with error :" + strErrorMsg);
                            }
                            return;
                        }
                        m_iDuplicateCompanyId = (int)output.ReturnData;

                        // Status must be an object array whose first element converts to the error
                        // number. Any other shape throws, and the catch below sets m_iErrorNo to
                        // -1.
                        object[] arrOutputs = (object[])output.Status;
                        m_iErrorNo = System.Convert.ToInt32(arrOutputs[0]);
                    }
                    else
                    {
                        // When m_objCompany is null no service call is made. The message is
                        // appended, and m_iErrorNo and m_iDuplicateCompanyId keep their existing
                        // values.
                        strErrorMsg = strErrorMsg + "Errror Loading Company Details";
                    }
                }
                catch (Exception ex)
                {
                    // Setting -1 makes the check below fail, so no database is built after an
                    // exception in the creation call.
                    m_iErrorNo = -1;
                    strErrorMsg = strErrorMsg + ex.Message;
                }
                if (bWriteLog)
                {
                    FConvert.LogFile("DuplicateCompany.txt", "New Company Creation process ended at :" + DateTime.Now.ToLongTimeString());
                }
                // Both conditions are needed. For example, error 0 with an id of 0 still takes the
                // else branch and reports an error, and so does a positive id with error 2.
                if (m_iErrorNo == 0 && m_iDuplicateCompanyId > 0)
                {
                    try
                    {
                        // The two pairs sent to the database build are the current currency id
                        // under the name CurrencyId and the current company id under the name
                        // InsertCountry. Both values are passed as strings in Code.
                        CompanyPair[] arrOutputs = new CompanyPair[2];
                        arrOutputs[0] = new CompanyPair(); arrOutputs[0].Code = CurrentData.Instance.Currency.CurrencyId.ToString(); 
                        arrOutputs[0].Name = "CurrencyId";                       
                        arrOutputs[1] = new CompanyPair(); arrOutputs[1].Code = GlobalPref.CompId.ToString(); arrOutputs[1].Name = "InsertCountry";
                        
                        if (bWriteLog)
                        {
                            FConvert.LogFile("DuplicateCompany.txt", "Create All Database Table And Procedure etc . process started at :" + DateTime.Now.ToLongTimeString());
                        }
                        // Builds the new company's database. The id comes from the creation call
                        // above, and the two flags are passed as they stand.
                        Output output = Connection.CallServeRequest(ServiceType.CoreMaster,
                                                                        new object[]{   DbMntMethods.CreateDatabase, m_iDuplicateCompanyId, 
                                                                                        arrOutputs, true, true});
                        strErrorMsg = output.Message;
                        if (output.ReturnData != null)
                        {
                            ErrorInfo objErrorInfo = (ErrorInfo)output.ReturnData;
                            // If ErrorInfo carries any entries, the new company is deleted first.
                            // Each entry is then appended on a new line as its type, message and
                            // description. For example, two entries add two lines after the
                            // service message, and the method returns without running the import
                            // steps.
                            if (objErrorInfo.Errors.Length != 0)
                            {
                                DeleteCompany(m_iDuplicateCompanyId, ref strErrorMsg);
                                for (int index = 0; index < objErrorInfo.Errors.Length; ++index)
                                {
                                    object[] objArray = new object[] { strErrorMsg, Environment.NewLine,
                                                     "Type: ",  objErrorInfo.Errors[index].Type,                                                   
                                                     " : Message: ",  objErrorInfo.Errors[index].Message,
                                                     " : Desc :",  objErrorInfo.Errors[index].Description};
                                    strErrorMsg = string.Concat(objArray);
                                }
                                return;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        strErrorMsg = strErrorMsg + ex.Message;
                    }
                    // This catches two cases: a service message that came without ErrorInfo
                    // errors, and an exception during the build. Both roll the company back.
                    if (strErrorMsg.Length > 0)
                    {
                        // Delete database created by CreateCompany method
                        DeleteCompany(m_iDuplicateCompanyId, ref strErrorMsg);
                        return;
                    }
                    try
                    {
                        string strPwd = "su";
                        // The SU password is encrypted on the client before it is sent, together
                        // with the language id and the new company id, to the Security service.
                        string strEncryptedPwd = Encryption.Encrypt(strPwd.ToCharArray());
                        Output output = Connection.CallServeRequest(ServiceType.Security, new object[] 
                                                                { SecurityMethods.UpdateSUDetails, "SU", strEncryptedPwd,GlobalPref.LanguageId, m_iDuplicateCompanyId });
                        // The next step overwrites this message before anything reads it, so a
                        // non-empty message from the SU update alone does not stop the
                        // duplication. Only an exception returns here, and that return does not
                        // roll back.
                        strErrorMsg = output.Message;                        
                    }
                    catch (Exception ex1)
                    {
                        strErrorMsg = strErrorMsg + ex1.Message;
                        return;
                    }
                }
                else
                {
                    // The company was not created, so the import steps do not run. Error 2 is
                    // reported as the existing database; any other failure that left no message
                    // is reported as the company details not loading.
                    if (m_iErrorNo == 2)
                    {
                        // Error 2 appends the localized existing-database message. DeleteCompany
                        // is not called, because this branch is only reached when no usable new
                        // company was made.
                        strErrorMsg = strErrorMsg + GlobalPref.GetResourceValueResx("msgDbExisted");
                        return;
                    }
                    if (strErrorMsg.Length == 0)
                        strErrorMsg = "Errror Loading Company Details";
                    return;
                }

                if (bWriteLog)
                {
                    FConvert.LogFile("DuplicateCompany.txt", "Create All Database Table And Procedure etc . process ended at :" + DateTime.Now.ToLongTimeString());
                }
                try
                {
                    if (bWriteLog)
                    {
                        FConvert.LogFile("DuplicateCompany.txt", "Import Master Setting Process Started at :" + DateTime.Now.ToLongTimeString());
                    }
                    // Imports master settings into the new company from the old company code held
                    // in objCompanyExpSetting. If objCompanyExpSetting is null this throws, the
                    // catch appends the message, and the company is deleted below.
                    Output output = Connection.CallServeRequest(ServiceType.Master,
                                                                    new object[]{ MastersMethods.ImportMstSettinFrmExpCoCodeInNewLanguage,
                                                                                    objCompanyExpSetting.OldCompanyCode, GlobalPref.LanguageId, GlobalPref.UserId,
                                                                                    m_iDuplicateCompanyId, GlobalPref.AlternateLanguageId });
                    strErrorMsg = output.Message;
                    // A false result is only logged. Only a message or an exception leads to the
                    // rollback. A null ReturnData makes the bool cast throw, which counts as an
                    // exception.
                    if (!(bool)output.ReturnData && bWriteLog)
                    {
                        FConvert.LogFile("DuplicateCompany.txt", "Problem in Importing Masters :" + DateTime.Now.ToLongTimeString());
                    }

                    if (strErrorMsg.Length == 0)
                    {
                        if (bWriteLog)
                        {
                            FConvert.LogFile("DuplicateCompany.txt", "Import Master Setting Process ended at :" + DateTime.Now.ToLongTimeString());
                        }
                    }
                    else
                    {
                        if (bWriteLog)
                        {
                            FConvert.LogFile("DuplicateCompany.txt", "Import Master Setting Process ended with error /t :" + strErrorMsg);
                        }
                    }
                }
                catch (Exception ex)
                {
                    strErrorMsg = strErrorMsg + ex.Message;
                }
                if (strErrorMsg.Length > 0)
                {
                    // Delete database created by CreateCompany method
                    DeleteCompany(m_iDuplicateCompanyId, ref strErrorMsg);
                    return;
                }
                strErrorMsg = "";


                // Import UserData Screen
                try
                {
                    if (bWriteLog)
                    {
                        FConvert.LogFile("DuplicateCompany.txt", "Import User Data Process Started at :" + DateTime.Now.ToLongTimeString());
                    }
                    // The whole export setting object goes to ImportUserData with the new id. The
                    // service message decides between the two log entries and the rollback below.
                    Output output = Connection.CallServeRequest(ServiceType.Company,
                                                                    new object[]{  CompanyMethods.ImportUserData, objCompanyExpSetting,
                                                                                        m_iDuplicateCompanyId });
                    strErrorMsg = output.Message;
                    if (strErrorMsg.Length == 0)
                    {
                        if (bWriteLog)
                        {
                            FConvert.LogFile("DuplicateCompany.txt", "Import User Data Process ended at :" + DateTime.Now.ToLongTimeString());
                        }
                    }
                    else
                    {
                        if (bWriteLog)
                        {
                            FConvert.LogFile("DuplicateCompany.txt", "Import User Data Process ended with error /t :" + strErrorMsg);
                        }
                    }
                }
                catch (Exception ex)
                {
                    strErrorMsg = strErrorMsg + ex.Message;
                }
                if (strErrorMsg.Length > 0)
                {
                    // Delete database created by CreateCompany method
                    DeleteCompany(m_iDuplicateCompanyId, ref strErrorMsg);
                    return;
                }

                // Import Master Data
                try
                {
                    // Master data is imported after user data and after master settings. Its
                    // message, or an exception, ends the duplication.
                    Output output = Connection.CallServeRequest(ServiceType.Company,
                                                                    new object[] { CompanyMethods.ImportMasterData, objCompanyExpSetting,
                                                                                        m_iDuplicateCompanyId });
                    strErrorMsg = output.Message;
                    if (strErrorMsg.Length == 0)
                    {
                        if (bWriteLog)
                        {
                            FConvert.LogFile("DuplicateCompany.txt", "Import MasterData Process ended at :" + DateTime.Now.ToLongTimeString());
                        }
                    }
                    else
                    {
                        if (bWriteLog)
                        {
                            FConvert.LogFile("DuplicateCompany.txt", "Import MasterData Process ended with error /t :" + strErrorMsg);
                        }
                    }
                }
                catch (Exception ex)
                {
                    strErrorMsg = strErrorMsg + ex.Message;
                    return;
                }
                // Checks whether any Errors found, if YES delete Created Company database.
                if (strErrorMsg.Length > 0)
                {
                    // Delete database created by CreateCompany method
                    DeleteCompany(m_iDuplicateCompanyId, ref strErrorMsg);
                    return;
                }
                strErrorMsg = "";
            
                if (bWriteLog)
                {
                    FConvert.LogFile("DuplicateCompany.txt", "Import Settings Process Started at :" + DateTime.Now.ToLongTimeString());
                }
                // These three values come from the WPF application property bag, not from
                // GlobalPref. A missing key converts to 0 for the ids and to an empty string for
                // the server.
                int iUserId = Convert.ToInt32(System.Windows.Application.Current.Properties["UserId"]);
                int iLanguageId = Convert.ToInt32(System.Windows.Application.Current.Properties["LanguageId"]);
                string sPOSServer = Convert.ToString(System.Windows.Application.Current.Properties["POSServer"]);
                // Imports the template produced at the start into the new company, using the
                // CompanyTemplate screen. Its .ftl file is therefore turned into a zip inside the
                // Templates folder.
                CoreMasters.DataStructs.ImportSettingsStatus eIsSuccess = ImportSettings(strDefaultSt, m_iDuplicateCompanyId,
                                                                                         iUserId,
                                                                                         iLanguageId,
                                                                                         sPOSServer,
                                                                                         CoreMasters.DataStructs.ExportSettingScreens.CompanyTemplate,                                                                                         
                                                                                         ref strErrorMsg);
                // Failed and Exception keep whatever message ImportSettings left. Any other status
                // clears the message, including VersionMismatch and the status cast from 0, so
                // those continue as success.
                switch (eIsSuccess)
                {
                    case  CoreMasters.DataStructs.ImportSettingsStatus.Failed:
                        break;                       
                    case CoreMasters.DataStructs.ImportSettingsStatus.Exception:
                        break;
                    default:
                        strErrorMsg = "";
                        break;
                }
                
                // A message is present only for Failed or Exception. In practice that is the
                // exception text written by ImportSettings' catch, and the method returns after
                // logging it.
                if (strErrorMsg.Length > 0)
                {
                    if (bWriteLog)
                    {
                        FConvert.LogFile("DuplicateCompany.txt", "ImportSettings Process ended with error /t :" + strErrorMsg);
                    }
                    return;
                }
                else
                {
                    // This branch covers Exception with no message. For example, a failed upload
                    // leaves the result at 0, which maps to Exception without any text. A message
                    // is set here and the new company is deleted.
                    if (eIsSuccess == CoreMasters.DataStructs.ImportSettingsStatus.Exception)
                    {
                        strErrorMsg = "ImportSettings Process Failed Company Duplication not Completed";
                        if (bWriteLog)
                        {
                            FConvert.LogFile("DuplicateCompany.txt", string.Format("ImportSettings Process Failedt :"));
                        }
                        DeleteCompany(m_iDuplicateCompanyId, ref strErrorMsg);
                        return;
                    }
                }
                                
                if (bWriteLog)
                {
                    FConvert.LogFile("DuplicateCompany.txt", "Import Settings Process Ended at :" + DateTime.Now.ToLongTimeString());
                }
                #region WorkflowAuthName
                // Import Workflow Auth dashboard
                try
                {
                    // The workflow authorization import is the last step. Its message triggers the
                    // same rollback as the earlier steps.
                    Output output = Connection.CallServeRequest(ServiceType.Company,
                                                                    new object[]{ CompanyMethods.ImportWorkflowAuth, objCompanyExpSetting,
                                                                                        m_iDuplicateCompanyId});
                    strErrorMsg = output.Message;
                    if (strErrorMsg.Length == 0)
                    {
                        if (bWriteLog)
                        {
                            FConvert.LogFile("DuplicateCompany.txt", "Import Workflow Auth Dashboard Process ended at :" + DateTime.Now.ToLongTimeString());
                        }
                    }
                    else
                    {
                        if (bWriteLog)
                        {
                            FConvert.LogFile("DuplicateCompany.txt", "Import Workflow Auth Dashboard Process ended with error /t :" + strErrorMsg);
                        }
                    }
                }
                catch (Exception ex)
                {
                    strErrorMsg = strErrorMsg + ex.Message;
                    return;
                }
                // Checks whether any Errors found, if YES delete Created Company database.
                if (strErrorMsg.Length > 0)
                {
                    // Delete database created by CreateCompany method
                    DeleteCompany(m_iDuplicateCompanyId, ref strErrorMsg);
                    return;
                }
                #endregion 

                

                if (bWriteLog)
                {
                    FConvert.LogFile("DuplicateCompany.txt", "Company Duplication Process end at :" + DateTime.Now.ToLongTimeString());
                }
            }
            catch (Exception ex)
            {
                // Catches anything thrown outside the inner handlers, for example from the
                // template call or the property reads, and appends the message without rolling
                // back.
                strErrorMsg = strErrorMsg + ex.Message;
            }
        }
        #endregion

        /// <summary>
        /// Turns an exported settings file into a zip, uploads it to the Master server, and asks
        /// the server to import it for the given company, user, language and screen. The server's
        /// integer result is mapped to ImportSettingsStatus. Any exception stores its message in
        /// strErrorMsg and returns Exception.
        /// </summary>
        public CoreMasters.DataStructs.ImportSettingsStatus ImportSettings(string strFileName, int iCompanyId, int iUserId,
                                                                      int iLanguageId, string strPOSServer,
                                                                      CoreMasters.DataStructs.ExportSettingScreens eScreen,
                                                                      ref string strErrorMsg)
        {
            try
            {
                // The same password is used to build the zip and is sent to the server so it can
                // open the package.
                string strPassword = "<zip-password>";
                // This holds the result. It starts at 1, and a server code outside the mapped set
                // leaves it at 1, which is returned cast to the enum.
                int iDataBase = 1;
                ExportSettingsData objExportSetting = new ExportSettingsData();
                string fileNameWithPath = string.Empty;

                //1 - Zip Folder Management
                if (eScreen == CoreMasters.DataStructs.ExportSettingScreens.MasterSetting)
                {
                    // The zip is placed beside the source path under the same base name. For
                    // example, C:\Exp\Data.xml gives C:\Exp\Data.zip.
                    fileNameWithPath = System.IO.Path.GetDirectoryName(strFileName) + "\\" + System.IO.Path.GetFileNameWithoutExtension(strFileName) + ".zip";
                    ZipHelper objZipHelper = new ZipHelper();
                    objZipHelper.AddFilesToZip(fileNameWithPath, strFileName, "*.*", true, strPassword);
                }
                else if (eScreen == CoreMasters.DataStructs.ExportSettingScreens.CompanyTemplate && System.IO.Path.GetExtension(strFileName) == ".ftl")
                {
                    // The file name is treated as relative to a Templates folder next to the
                    // executing assembly. For example, Co.ftl is renamed in place to
                    // Templates\Co.zip. File.Move throws if that zip already exists, and the catch
                    // turns this into the Exception status.
                    string strTemplatesPath = System.IO.Path.GetDirectoryName(
                                                System.Reflection.Assembly.GetExecutingAssembly().Location) + @"\Templates\";
                    System.IO.File.Move(strTemplatesPath + strFileName, 
                        fileNameWithPath = strTemplatesPath + System.IO.Path.GetFileNameWithoutExtension(strFileName) + ".zip");
                    strFileName = fileNameWithPath;
                }

                //2 - Upload file to Server
                ServSetting objServSetting = new ServerSettingDetails().GetServerSettingDtls();
                string strUrl = string.Format("{2}://{0}/{1}/MasterServices.svc/wsHttpMasterServices",
                                              objServSetting.MasterServer.ServerName, objServSetting.MasterServer.VirtualDirectory,
                                              objServSetting.MasterServer.Binding);
                SyncFiles objSyncFiles = new SyncFiles();
                // fileNameWithPath is set only by the two branches above. It is the path that gets
                // uploaded and whose file name the import call sends.
                bool blResult = objSyncFiles.UploadFileToServer(fileNameWithPath, fileNameWithPath, strUrl, 0, iCompanyId, true);

                // Stays 0 when the upload fails, so a failed upload maps to Exception below
                // without any message.
                int iReturnResult = 0;
                Output objOutput = new Output();

                //3 - ImportSettings
                if (blResult)
                {
                    // The server's answer is read from Status, not ReturnData, and converted to
                    // int before mapping.
                    iReturnResult = Convert.ToInt32(Connection.CallServeRequest(ServiceType.Master,
                                                                            new object[]{ CoreMastersMethods.ImportSettingsInfo , 
                                                                                          strUrl,System.IO.Path.GetFileName(fileNameWithPath),
                                                                                          iCompanyId, strPassword, iUserId,iLanguageId,eScreen
                                                                    }).Status);
                }

                // -2 sets 0, and none of the later branches match -2, so the caller receives the
                // status cast from 0.
                if (iReturnResult == -2)
                {
                    iDataBase = 0;
                }

                // Mapping of server results: -1, -3 and 0 give Exception, 1 gives Success, and 2
                // gives VersionMismatch.
                if (iReturnResult == -1)
                {
                    iDataBase = (int) CoreMasters.DataStructs.ImportSettingsStatus.Exception;
                   
                }
                else if (iReturnResult == 1)
                {
                    iDataBase = (int)CoreMasters.DataStructs.ImportSettingsStatus.Success;
                }
                else if (iReturnResult == 2)
                {
                    iDataBase = (int)CoreMasters.DataStructs.ImportSettingsStatus.VersionMismatch;
                }
                else if ((iReturnResult == -3)|| (iReturnResult == 0))
                {
                    iDataBase = (int)CoreMasters.DataStructs.ImportSettingsStatus.Exception;
                }
                return (CoreMasters.DataStructs.ImportSettingsStatus)iDataBase;
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return (CoreMasters.DataStructs.ImportSettingsStatus)CoreMasters.DataStructs.ImportSettingsStatus.Exception;
            }
        }

        /// <summary>
        /// Requests a full master export for one company and returns the XML text. Every master
        /// type is marked new, edited and deleted, with a single sync detail whose iMaxId is 0.
        /// bIsDataExists is only ever set to false, so the caller must initialize it. An export
        /// error is written to strErrorMsg and SyncLog.txt, while an exception returns an empty
        /// string without any message.
        /// </summary>
        private string GetMastersXMLString(ref string strErrorMsg, ref bool bIsDataExists, int iCompanyId)
        {
            try
            {
                string strMastersRequest = string.Empty;
                // Clears the caller's message first, so an empty string on return means no export
                // error was reported.
                strErrorMsg = string.Empty;
                Output objOutput = new Output();

                objOutput = Connection.CallServeRequest(ServiceType.Master, new object[] { MastersMethods.GetMastersList, iCompanyId, GlobalPref.LanguageId });

                // Any master types returned are held in the arrMasters field. A null ReturnData
                // makes the loop throw, and the catch returns an empty string.
                this.arrMasters = (IdNamePair[])objOutput.ReturnData;
                List<SyncStatus> lstSyncStatus = new List<SyncStatus>();

                for (int i = 0; i < arrMasters.Length; i++)
                {
                    SyncStatus syncStatus = new SyncStatus();
                    syncStatus.bNew = true;
                    syncStatus.bEdited = true;
                    syncStatus.bDeleted = true;
                    syncStatus.iDocumentType = arrMasters[i].ID;
                    syncStatus.arrSyncStatusDetails = new Common.DataStructs.SyncStatusDetails[] { new Common.DataStructs.SyncStatusDetails() { iMaxId = 0 } };
                    lstSyncStatus.Add(syncStatus);
                }

                objOutput = new Output();

                Masters.DataStructs.MDIERetrieve MDIEbjMDIERetrieve = new Masters.DataStructs.MDIERetrieve();
                MDIEbjMDIERetrieve.SyncStatus = lstSyncStatus.ToArray();
                MDIEbjMDIERetrieve.LocationId = 0;
                MDIEbjMDIERetrieve.IsExportFromMaster = true;

                objOutput = Connection.CallServeRequest(ServiceType.Master, new object[] { MastersMethods.GetMDIExportData, MDIEbjMDIERetrieve, iCompanyId });

                Masters.DataStructs.ReturnMessege objrReturnMessege = (Masters.DataStructs.ReturnMessege)objOutput.ReturnData;
                // A null ReturnMessege skips both checks, so the method returns an empty string
                // without touching bIsDataExists.
                if (objrReturnMessege != null)
                {
                    if ((objrReturnMessege != null) && (objrReturnMessege.ErrorMessege != null) && (objrReturnMessege.ErrorMessege.Length > 0))
                    {
                        strErrorMsg = objrReturnMessege.ErrorMessege;
                        FConvert.LogFile("SyncLog.txt", string.Format("Sync:{0}\t METHOD:{1}\t ERROR:{2}", DateTime.Now, "GetMastersXMLString", strErrorMsg));
                        bIsDataExists = false;
                        return "";
                    }

                    strMastersRequest = objrReturnMessege.Value;
                    // A null or empty Value means there is nothing to export. It returns an empty
                    // string and sets bIsDataExists to false.
                    if (strMastersRequest == null || (strMastersRequest != null && strMastersRequest.Length <= 0))
                    {
                        bIsDataExists = false;
                        return "";
                    }
                }

                return strMastersRequest;
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Wraps a fragment in an XML declaration and a Synchronization root so that several
        /// top-level elements can be parsed together. For example, "&lt;A/&gt;&lt;B/&gt;" becomes a
        /// document whose root has two children. Malformed input returns null.
        /// </summary>
        private XDocument CreateXDocFromString(string strXML)
        {
            XDocument xDoc = null;
            try
            {
                String strXMLHeaderInfo = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
                String strBeginNode = "<Synchronization>";
                String strEndNode = "</Synchronization>";
                xDoc = XDocument.Load(new System.IO.StringReader(strXMLHeaderInfo + strBeginNode + strXML + strEndNode));
            }
            catch (Exception ex)
            {
                return null;
            }
            return xDoc;
        }

        #region Export
       
        private PreferencesImportExport GetPosPreferences()
        {
            try
            {
                return (PreferencesImportExport)null;
            }
            catch (System.Exception e)
            {              
                FMessageBox.Show(e.Message.ToString(), GlobalPref.GetResourceValueResx("msgErrorHead")
                    , MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return null;
            }
        }

        /// <summary>
        /// Requests report layouts from the RD service with -1 as the argument and copies the
        /// result to an array. Like the other export helpers below, a failure shows the exception
        /// text in a message box and returns null, so callers must check for null.
        /// </summary>
        private LayoutInformation[] GetExportSDReports()
        {
            try
            {
                return ((LayoutInformation[])Connection.CallServeRequest(ServiceType.RDService,
                            new object[] { RDMethods.GetReportLayouts, -1 }).ReturnData).ToArray();
            }
            catch (System.Exception e)
            {               
                FMessageBox.Show(e.Message.ToString(), GlobalPref.GetResourceValueResx("msgErrorHead")
                    , MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return null;
            }
        }
        
        /// <summary>
        /// Reads the current company's preferences from the Master service. No company id is
        /// passed, so the server decides which company it uses.
        /// </summary>
        private CompanyPreferences GetExportPreferences()
        {
            try
            {
                Output objOutput = new Output();
                return (CompanyPreferences)Connection.CallServeRequest(ServiceType.Master,
                                            new object[]{ TransMethods.GetCompanyPreferences}).ReturnData;
            }
            catch (System.Exception e)
            {                
                FMessageBox.Show(e.Message.ToString(), GlobalPref.GetResourceValueResx("msgErrorHead")
                    , MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return null;
            }
        }
       
        /// <summary>
        /// Sends the voucher type ids saved by GetAllVoucher, with 2 passed as it stands. If
        /// GetAllVoucher has not succeeded, null is sent.
        /// </summary>
        private Masters.DataStructs.AuthorizationMasterTrans[] GetExportVoucherAuthorization()
        {
            try
            {
                Output objOutput = new Output();
                return (Masters.DataStructs.AuthorizationMasterTrans[])Connection.CallServeRequest(ServiceType.Master,
                                            new object[]{ MastersMethods.GetAll_AuthorizationScreenInfo, 
                                                            2,
                                                            arrVoucherType}).ReturnData;
            }
            catch (System.Exception e)
            {
              
                FMessageBox.Show(e.Message.ToString(), GlobalPref.GetResourceValueResx("msgErrorHead")
                    , MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return null;
            }
        }
       
        /// <summary>
        /// Returns the dashboard items of the logged-in user from GlobalPref.UserId.
        /// </summary>
        private DashBoardDtls[] GetExportDashboardData()
        {
            try
            {
                Output objOutput = new Output();
                return (DashBoardDtls[])Connection.CallServeRequest(ServiceType.Home,
                                            new object[]{ HomeMethods.GetDashBoardItemsList,
                                                            GlobalPref.UserId}).ReturnData;
            }
            catch (System.Exception e)
            {
               
                FMessageBox.Show(e.Message.ToString(), GlobalPref.GetResourceValueResx("msgErrorHead")
                    , MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return null;
            }
        }
       
        /// <summary>
        /// Uses two calls: first the profile ids for the user, then the profiles for those ids. If
        /// the first call returns null, Select throws, and the result is the message box and null.
        /// </summary>
        private Profile[] GetExportProfiles()
        {
            try
            {
                Output objOutput = new Output();
                IdNamePair[] arrIDNamePair = null;
                arrIDNamePair = (IdNamePair[])Connection.CallServeRequest(ServiceType.Security,
                                            new object[]{ SecurityMethods.GetProfileIdsByUserId}).ReturnData;
                return (Profile[])Connection.CallServeRequest(ServiceType.Security,
                                            new object[]{
                                                            SecurityMethods.GetUserSecurityProfilesByIds,
                                                            arrIDNamePair.Select(p=>p.ID).ToArray()}).ReturnData;
            }
            catch (System.Exception e)
            {
              
                FMessageBox.Show(e.Message.ToString(), GlobalPref.GetResourceValueResx("msgErrorHead")
                    , MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return null;
            }
        }

        /// <summary>
        /// First fetches all role details, then requests export data for their role ids. A null
        /// first result throws and ends in the message box path.
        /// </summary>
        private ExportRoles GetExportRoles()
        {
            try
            {
                Output objOutput = new Output();
                RoleInfo[] arrRoleInfo = null;
                arrRoleInfo = (RoleInfo[])Connection.CallServeRequest(ServiceType.Security,
                                            new object[]{
                                                            SecurityMethods.GetRoleDetail }).ReturnData;
                return (ExportRoles)Connection.CallServeRequest(ServiceType.Security,
                                            new object[]{
                                                            SecurityMethods.GetExportRoles,
                                                            arrRoleInfo.Select(p=>p.RoleId).ToArray()}).ReturnData;
            }
            catch (System.Exception e)
            {
              
                FMessageBox.Show(e.Message.ToString(), GlobalPref.GetResourceValueResx("msgErrorHead")
                    , MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return null;
            }
        }
       
        /// <summary>
        /// First fetches the user list, then the export security data for those user ids. The two
        /// calls must run in this order, because the second depends on the first.
        /// </summary>
        private ExportSecurity GetExportUserData()
        {
            try
            {
                Output objOutput = new Output();
                IdNamePair[] arrUserInfo = null;
                arrUserInfo = (IdNamePair[])Connection.CallServeRequest(ServiceType.Security,
                                            new object[]{
                                                            SecurityMethods.GetUserDetail }).ReturnData;
                return (ExportSecurity)Connection.CallServeRequest(ServiceType.Security,
                                            new object[]{
                                                            SecurityMethods.GetExportUserData,
                                                            arrUserInfo.Select(p=>p.ID).ToArray()}).ReturnData;
            }
            catch (System.Exception e)
            {
              
                FMessageBox.Show(e.Message.ToString(), GlobalPref.GetResourceValueResx("msgErrorHead")
                    , MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return null;
            }
        }

        /// <summary>
        /// Builds one export setting per voucher type, each asking for documents and views. It
        /// fetches the export data for them and records the type ids for the authorization export.
        /// ReturnData of the first call must be a List of VoucherTypes, or the cast throws.
        /// </summary>
        private ExportVoucherWizard GetAllVoucher()
        {
            try
            {
                VoucherTypes[] arrVouchersInfo = ((List<VoucherTypes>)
                                                    Connection.CallServeRequest(ServiceType.CoreMaster,
                                                                                    new object[]{ CoreMastersMethods.GetVoucherTypeForDataManagement}).ReturnData).ToArray();
                List<ExportVoucherSettings> exportVoucher = new List<ExportVoucherSettings>();
                for (int i = 0; i < arrVouchersInfo.Length; i++)
                {
                    ExportVoucherSettings objexportVocSet = new ExportVoucherSettings()
                    {
                        IsDocuments = true,
                        IsView = true,
                        VoucherType = arrVouchersInfo[i].VoucherTypeID
                    };
                    exportVoucher.Add(objexportVocSet);
                }

                ExportVoucherWizard objExportVoucherWizard = (ExportVoucherWizard)Connection.CallServeRequest(ServiceType.Master,
                                            new object[]{
                                                            TransMethods.GetExportData,
                                                            exportVoucher.ToArray()}).ReturnData;

                // Set only after the export call returns, so a failure in either call leaves
                // arrVoucherType at its previous value.
                arrVoucherType = arrVouchersInfo.Select(p => p.VoucherTypeID).ToArray();

                return objExportVoucherWizard;
            }
            catch (System.Exception e)
            {                
                FMessageBox.Show(e.Message.ToString(), GlobalPref.GetResourceValueResx("msgErrorHead")
                    , MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return null;
            }
        }

        /// <summary>
        /// When a master server is configured, lists the master types, exports all of them with
        /// IsMasterSetting set, and imports the exported data. Without a master server,
        /// ImportMasters is still called, but the data it receives is null. Each service message is
        /// kept only in m_strErrorMsg. An exception is shown using the inner exception's message
        /// when there is one.
        /// </summary>
        private void ExportAndImportMasters(int iCompanyId)
        {
            Masters.DataStructs.MasterImportExportData objProductGroupsExport = null;
            Output objOutput = null;

            try
            {
                if (!string.IsNullOrEmpty(GlobalPref.MasterServer))
                {
                    // The master list is requested with company id 0, not with iCompanyId.
                    objOutput = Connection.CallServeRequest(ServiceType.Master, new object[] { MastersMethods.GetMastersList, 0, GlobalPref.LanguageId });
                    m_strErrorMsg = objOutput.Message;

                    int[] arrExportMstType = ((IdNamePair[])objOutput.ReturnData).Select(p => p.ID).ToArray();

                    List<Masters.DataStructs.MasterExport> lstMasterExport = new List<Masters.DataStructs.MasterExport>();
                    for (int iCount = 0; iCount < arrExportMstType.Length; iCount++)
                    {
                        Masters.DataStructs.MasterExport objExportMas = new Masters.DataStructs.MasterExport()
                        {
                            MasterTypeID = arrExportMstType[iCount],
                            IsMasterSetting = true
                        };
                        lstMasterExport.Add(objExportMas);
                    }

                    objOutput = Connection.CallServeRequest(ServiceType.Master, new object[] { MastersMethods.ExportMasters, 
                                                                        GlobalPref.UserId,  lstMasterExport.ToArray(),
                                                                        GlobalPref.LanguageId});
                    m_strErrorMsg = objOutput.Message;

                    objProductGroupsExport = (Masters.DataStructs.MasterImportExportData)objOutput.ReturnData;
                }

                int iLangaugeId = GlobalPref.LanguageId;


                // The trailing 0 is passed to ImportMasters as it stands, after the user and
                // language ids.
                objOutput = Connection.CallServeRequest(ServiceType.Master, new object[] { MastersMethods.ImportMasters, 
                                                                                objProductGroupsExport, GlobalPref.UserId, 
                                                                                GlobalPref.LanguageId, 0 });
                m_strErrorMsg = objOutput.Message;

                int iResult = Convert.ToInt32(objOutput.ReturnData);
            }
            catch (Exception ex)
            {
                FMessageBox.Show((ex.InnerException ?? ex).Message, GlobalPref.GetResourceValueResx("msgErrorHead")
                        , MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
        }

        /// <summary>
        /// Serializes objStructure as MasterImportExportData and overwrites the file at
        /// strFilePath. An object of any other type makes XmlSerializer throw, and the message is
        /// shown in a box.
        /// </summary>
        private void WriteToXML<T>(object objStructure, string strFilePath)
        {
            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(Masters.DataStructs.MasterImportExportData));
                System.IO.StreamWriter wr = new System.IO.StreamWriter(strFilePath);
                xs.Serialize(wr, objStructure);
                wr.Close();
            }
            catch (Exception ex)
            {
                FMessageBox.Show((ex.InnerException ?? ex).Message, GlobalPref.GetResourceValueResx("msgErrorHead")
                        , MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
        }

        /// <summary>
        /// Reads a MasterImportExportData object back from the file. On failure it shows a message
        /// and returns null, so callers must cast and check the result.
        /// </summary>
        private object GetFromXML<T>(string strFilePath)
        {
            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(Masters.DataStructs.MasterImportExportData));
                System.IO.StreamReader sr = new System.IO.StreamReader(strFilePath);
                return xs.Deserialize(sr);
            }
            catch (Exception ex)
            {
                FMessageBox.Show((ex.InnerException ?? ex).Message, GlobalPref.GetResourceValueResx("msgErrorHead")
                        , MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return null;
            }
        }

        /// <summary>
        /// Shows a save dialog whose suggested name is the company name followed by -Template,
        /// using the .ftmp extension. On OK it returns the full path and writes the bare file name
        /// to OnlyFileName. On cancel it returns an empty string and leaves OnlyFileName unchanged.
        /// </summary>
        private string GetFileName(ref string OnlyFileName)
        {
            SaveFileDialog objSaveDlg = new SaveFileDialog();
            objSaveDlg.FileName = GlobalPref.CompName + "-" + "Template";
            objSaveDlg.AddExtension = true;
            objSaveDlg.DefaultExt = ".ftmp";
            objSaveDlg.Filter = "Focus Templates Files | *.ftmp";
            if (objSaveDlg.ShowDialog() == true)
            {
                OnlyFileName = objSaveDlg.SafeFileName;
                return objSaveDlg.FileName;
            }
            else
                return "";          
        }

        private void objSaveDlg_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            string strError = string.Empty, strFileName = string.Empty;
            strFileName = ((SaveFileDialog)sender).FileName;
            try
            { 
            }
            catch (Exception ex)
            {
                FMessageBox.Show((ex.InnerException ?? ex).Message, GlobalPref.GetResourceValueResx("msgErrorHead")
                        , MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
        }
        #endregion

        #region Common Method to call service

        /// <summary>
        /// Downloads a company backup in chunks and appends each chunk to the file named strName.
        /// Any content already in that file is kept, so the caller should start from a missing or
        /// empty file. The loop stops when the service reports end of file, when a chunk is null,
        /// or when a call throws. A throw appends its message to strErrorMsg.
        /// </summary>
        private void CreateBackupCompany(string strName, int iCompanyID, ref string strErrorMsg)
        {
            //Create a Chunk Size
            int iChunkSize = (1000 * 10000);//Chunk Size 10 MB
            // Append the database to the backup file by BufferSize.
            bool blnIsEOF = false;
            // This is the offset of the next chunk. It goes 0, 10,000,000, 20,000,000 and so on. A
            // 25 MB backup needs three requests if the service flags end of file on the third.
            int iBufferSize = 0;
            do
            {
                byte[] bData = null;
                try
                {
                    Output objOutput = Connection.CallServeRequest(ServiceType.DataManagement,
                                                                        new object[] { DataManagementMethods.GetCompanyBackup, strName, iBufferSize, iChunkSize, iCompanyID, blnIsEOF });
                    m_strErrorMsg = objOutput.Message;
                    // The loop stops as soon as this is true, so every request sends false as the
                    // end-of-file flag.
                    blnIsEOF = (bool)objOutput.Status;
                    bData = (byte[])objOutput.ReturnData;
                    
                }
                catch (Exception ex)
                {
                    strErrorMsg = strErrorMsg + ex.Message;
                    break;
                }
                if (bData == null)
                    break;
                // Each chunk opens the file in Append mode, writes the bytes, and closes it before
                // the next request.
                System.IO.FileStream bf = new System.IO.FileStream(strName, System.IO.FileMode.Append, System.IO.FileAccess.Write);
                System.IO.BinaryWriter binWriter = new System.IO.BinaryWriter(bf);
                binWriter.Write(bData);
                binWriter.Close();
                bf.Close();
                if (iBufferSize == -1)
                    iBufferSize++;
                else
                    iBufferSize = iBufferSize + iChunkSize;
            } while (!blnIsEOF);
        }

        /// <summary>
        /// Asks the Company service to delete the given company. The service message goes only to
        /// m_strErrorMsg, so a failed delete does not change the caller's error text. Only an
        /// exception is appended to strErrorMsg, and it is logged with the time.
        /// </summary>
        private void DeleteCompany(int DuplicateCompanyId, ref string strErrorMsg)
        {
            try
            {
                Output objOutput = Connection.CallServeRequest(ServiceType.Company,
                                                                    new object[] { CompanyMethods.DeleteCompany, DuplicateCompanyId });
                m_strErrorMsg = objOutput.Message;
                if (m_strErrorMsg.Length == 0)
                {
                    if (bWriteLog)
                    {
                        FConvert.LogFile("DeleteCompany.txt", "Company Deleted at :" + DateTime.Now.ToLongTimeString());
                    }
                }
            }
            catch (Exception ex)
            {
                strErrorMsg = strErrorMsg + ex.Message;
                if (bWriteLog)
                {
                    FConvert.LogFile("DeleteCompany.txt", "Error while company Deletion at :" + DateTime.Now.ToLongTimeString() + " :Error : " + strErrorMsg);
                }
            }
        }

        /// <summary>
        /// to open popup and handle file transfer
        /// </summary>
        /// <param name="MessageToShow"></param>
        /// <param name="DestinationDirectoryPath"></param>
        /// <param name="FileName"></param>
        public void FileDownloadfromServer(string MessageToShow, string DestinationDirectoryPath, string FileName)
        {
            // The message, destination directory and file name go unchanged to the window's
            // constructor. ShowDialog is modal, so this method returns only after the window
            // closes.
            wndVersionConfirmation wndVersionConfirmationInstance = new wndVersionConfirmation(MessageToShow, DestinationDirectoryPath, FileName);
            //to show the message popup and initiate the FileTransfer operation
            wndVersionConfirmationInstance.ShowDialog();
        }
        #endregion
    }
}
