/*
 * Holds per-instance state for saving masters, plus code that runs server-side external modules
 * after a save, looks up master definitions and account or product types, and saves a batch of
 * master API objects. ExecuteExternalModuleOnSave reads the matching cCore_ExternalModule rows in
 * calling order, then CheckExternalModEvent hands each row to DynamicDllFunctionInvoke, which
 * loads the DLL by reflection from the folder of the executing assembly. All queries go through
 * m_db, which only the company-id constructor assigns. Most errors are logged or written into a
 * ref error string rather than thrown.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.Linq;
using System.Data.Common;
using System.Text;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.Reflection;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Masters.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.BL;
using Focus.CoreTransaction.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Company.DataStructs;

using Focus.RD.DataStructs;
using ExternalModules = Focus.Masters.DataStructs.ExternalModules;

namespace Focus.Masters.BL
{
    public partial class MasterGeneration : IMaster
    {
        #region Declaration
        /// <summary>
        /// Rule and audit lists created by both constructors; the company-id constructor creates
        /// them only after its database query succeeds.
        /// </summary>
        private List<MAPIRules> m_lstMAPIRules;
        private List<AuditLogMAPI> m_lstAuditLogMAPI;
        public Int16 iAuditSource = 0;
        public int iAuditLogId = 0;
        public Boolean IsAuditLogEnable = false;
        public int m_iLocationId = 0;
        bool bWriteLog;
        /// <summary>
        /// Set from bMemoryDB in tCore_Company_Details by the company-id constructor, and false
        /// otherwise.
        /// </summary>
        bool m_bMemory = false;
        string strCompCode = "";
        private MAPITable[] m_arrMAPITable = null;
        /// <summary>
        /// Filled from the bSearchBy column by GetMasterInfo.
        /// </summary>
        private bool m_bMasterSearchType = false;
        /// <summary>
        /// Filled from the bAllowRevision column by GetMasterInfo.
        /// </summary>
        private bool m_bAllowRevisions = false;
        private int m_iRevisionId = 0;
        private int iMasterTypeId = 0;
        private MasterAPI m_objMasterAPI = null;
        bool bIdSuppliedForMasters = false;
        bool bCreateNewRevision = false;
        bool bAdvanceImporting = false;
        bool m_Is3PlEnable = false;
        int count = 0;
        List<MAPIField> lstDateAlertFields = new List<MAPIField>();
        List<IdNamePair> lstDateData = new List<IdNamePair>();
        public CalendarType m_objCalType = CalendarType.Gregorian;
        private int m_iCompanyId = 0;
        private DbTransaction m_Trans = null;
        private DbConnection m_dbCon = null;
        /// <summary>
        /// Database handle for all queries in this class; stays null unless the company-id
        /// constructor gets a positive company id.
        /// </summary>
        private Database m_db = null;
        private int m_iAuditId = 0;
        private bool m_bUpdateMode = false;
        private string m_StrMainTableName = "";
        private List<int> m_lstMasterId = new List<int>();
        private bool m_GetFromRevisiontables = false;
        private List<string> m_lstStrAttributes = new List<string>();
        private bool m_bForMobile = false;
        private string m_strName = "";
        private string m_strCode = "";
        private string m_strAssetAlias = string.Empty;
        private byte m_iDefLangId = 0;
        #endregion
        /// <summary>
        /// Creates the lists and MasterAPI but no database handle, so methods that query m_db need
        /// it set some other way first.
        /// </summary>
        public MasterGeneration()
        {
            m_lstMAPIRules = new List<MAPIRules>();
            m_lstAuditLogMAPI = new List<AuditLogMAPI>();            
            m_objMasterAPI = new MasterAPI();
            
            bWriteLog = FConvert.ContainsLog();
        }

        public MasterGeneration(int iCompanyId)
        {
            bWriteLog = FConvert.ContainsLog();
            try
            {
                m_iCompanyId = iCompanyId;

                // With a company id of zero or less, m_db stays null, the scalar query below
                // throws, and the catch only logs it, so the lists and m_objMasterAPI are never
                // created.
                if (m_iCompanyId > 0)
                {
                    if (m_db == null)
                        m_db = DatabaseWrapper.GetDatabase(m_iCompanyId, -1, false);
                }
                strCompCode = FConvert.CompanyCodeFromId(m_iCompanyId);
                string strQuery = string.Format("Select isnull(bMemoryDB,0) from tCore_Company_Details");
                // ExecuteScalar returns the isnull-wrapped flag; Convert.ToBoolean turns a 0/1
                // value into false/true.
                m_bMemory = Convert.ToBoolean(m_db.ExecuteScalar(CommandType.Text, strQuery));

                m_lstMAPIRules = new List<MAPIRules>();
                m_lstAuditLogMAPI = new List<AuditLogMAPI>();
                m_objMasterAPI = new MasterAPI();             
            }
            catch (Exception e)
            {
                // The log file name is prefixed with the company code when that lookup succeeded
                // before the failure.
                FConvert.LogFile(strCompCode + "MasterLogBC.txt", "Master -Log:\t" + System.DateTime.Now + "\t METHOD:" + "SaveMaster" + " \t " + " Error MasterGeneration-:" + e.ToString());
            }
        }

        #region Exter Module CREATE & UPDATE

        /// <summary>
        /// Errors from the module query are appended to strErrorMsg; the true/false result of the
        /// modules is not passed back to the caller.
        /// </summary>
        public void ExecuteExternalModuleOnSave(int iMasterTypeId, int iMasterId, ref String strErrorMsg)
        {
            try
            {
                FConvert.LogFile("MasterExternalModule.txt", "Master -Log:\t" + System.DateTime.Now + "\t METHOD:" + "ExecuteExternalModuleOnSave" + " \t  External Call Methord Enter");
                // Link type 0 is passed, so only rows with iLinkType 0, this master type as
                // iLinkTypeId and server execution switched on are run.
                ExternalModules[] arrExternalModules = GetExternalModulesExecuteOnServer(iMasterTypeId, 0, ref strErrorMsg);
                CheckExternalModEvent(iMasterTypeId, iMasterId, arrExternalModules);
            }
            catch (Exception e)
            {
                FConvert.LogFile("MasterExternalModule.txt", "Master -Log:\t" + System.DateTime.Now + "\t METHOD:" + "ExecuteExternalModuleOnSave" + " \t  Exception: " + e.ToString());
            }
        }

        /// <summary>
        /// A null array (query failure) runs nothing and returns true.
        /// </summary>
        private bool CheckExternalModEvent(int iMasterTypeId, int iMasterId, ExternalModules[] arrExternalModules)
        {
            try
            {
                FConvert.LogFile("MasterExternalModule.txt", "Master -Log:\t" + System.DateTime.Now + "\t METHOD:" + "CheckExternalModEvent" + " \t  External Call Methord Enter");
                bool bRetVal = true;

                if (arrExternalModules != null)
                {
                    // bRetVal is overwritten on each pass, so the returned value reflects only the
                    // last module invoked; every module is still called in order whatever earlier
                    // ones return.
                    for (int i = 0; i < arrExternalModules.Length; i++)
                    {
                        bRetVal = DynamicDllFunctionInvoke(arrExternalModules[i].ModuleName, arrExternalModules[i].ClassName + "." + arrExternalModules[i].FunctionName, iMasterTypeId, iMasterId);
                    }
                }

                return bRetVal;
            }
            catch (Exception e)
            {
                FConvert.LogFile("MasterExternalModule.txt", "Master -Log:\t" + System.DateTime.Now + "\t METHOD:" + "CheckExternalModEvent" + " \t  Exception: " + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Returns false when loading, lookup or invocation throws; the exception is logged to
        /// MasterExternalModule.txt.
        /// </summary>
        public bool DynamicDllFunctionInvoke(string dllName, string methodName, int MasterTypeId, int iMasterId)
        {
            bool bRetVal = false;

            try
            {
                FConvert.LogFile("MasterExternalModule.txt", "Master -Log:\t" + System.DateTime.Now + "\t METHOD:" + "DynamicDllFunctionInvoke" + " \t  External Call Methord Enter");


                FConvert.LogFile("MasterExternalModule.txt", "Master -Log:\t" + System.DateTime.Now + "\t dllName:" + dllName + " \t  External Call Methord Enter");
                FConvert.LogFile("MasterExternalModule.txt", "Master -Log:\t" + System.DateTime.Now + "\t methodName:" + methodName + " \t  External Call Methord Enter");
                // CodeBase is a file URI; LocalPath turns it into a normal Windows path for the
                // folder lookup below.
                string path = new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath;
                string strPath = path.Substring(0, path.Length);
                // Keeps the folder including its trailing backslash, so dllName is resolved
                // relative to the folder that holds this assembly.
                strPath = strPath.Substring(0, strPath.LastIndexOf('\\') + 1);
                strPath = strPath + dllName;
                Assembly SampleAssembly = Assembly.LoadFile(strPath);
                // Splits on the last dot: "Cls.Run" gives class "Cls" and method "Run";
                // "NS.Cls.Run" gives class "NS.Cls".
                int lastDotPosition = methodName.LastIndexOf('.');
                string strClassName = methodName.Substring(0, lastDotPosition);
                string strMethodName = methodName.Substring(lastDotPosition + 1, methodName.Length - lastDotPosition - 1);
                // Strips any folder and the extension from dllName, e.g. "Sub\Mod.dll" becomes
                // "Mod", so the type searched for is "Mod.Cls"; the module's namespace must match
                // its file name.
                lastDotPosition = dllName.LastIndexOf('\\');
                dllName = dllName.Substring(lastDotPosition + 1, dllName.Length - lastDotPosition - 1);
                lastDotPosition = dllName.LastIndexOf('.');
                dllName = dllName.Substring(0, lastDotPosition);
                Type objType = SampleAssembly.GetType(dllName + "." + strClassName);
                Type[] ctorParams = new Type[] { };
                // The class needs a public parameterless constructor; otherwise ctor is null, the
                // Invoke call throws, and the method returns false.
                ConstructorInfo ctor = objType.GetConstructor(Type.EmptyTypes);
                Object obj = ctor.Invoke(null);
                // Looked up by name only, so the target must be a public method with that name
                // taking master type id, master id and company id.
                MethodInfo method = objType.GetMethod(strMethodName);
                object[] iParams = new object[3] { MasterTypeId, iMasterId, m_iCompanyId };
                object retVal = method.Invoke(obj, iParams);
                // A null return converts to false; any other value must be convertible to bool or
                // the conversion throws and false is returned.
                bRetVal = Convert.ToBoolean(retVal);
            }
            catch (Exception e)
            {
                FConvert.LogFile("MasterExternalModule.txt", "Master -Log:\t" + System.DateTime.Now + "\t METHOD:" + "DynamicDllFunctionInvoke" + " \t  Exception: " + e.ToString());
            }
            return bRetVal;
        }

        /// <summary>
        /// Placeholder {0} is iLinkTypeId and {1} is iLinkType; rows come back sorted by
        /// iCallingOrder, which sets the order of invocation.
        /// </summary>
        private ExternalModules[] GetExternalModulesExecuteOnServer(int iLinkTypeId, int iLinkType, ref string strErrorMsg)
        {
            DbCommand dbCmd = null;
            IDataReader IDR = null;
            List<ExternalModules> lstExternalModules = new List<ExternalModules>();

            try
            {
                string strqry = string.Format(@"Select cCore_ExternalModule.iOnEvent, cCore_ExternalModule.sButton, cCore_ExternalModule.iModuleType,cCore_ExternalModule.sModuleName,
                    cCore_ExternalModule.sClassName,cCore_ExternalModule.sFunctionName, cCore_ExternalModule.iAvailableIn,  cCore_ExternalModule.iCallingOrder,isnull(cCore_ExternalModule.iExecuteOnServer,0)iExecuteOnServer
                    from cCore_ExternalModule  With (ReadUncommitted) where  (cCore_ExternalModule.iLinkType={1} and cCore_ExternalModule.iLinkTypeId={0} and isnull(cCore_ExternalModule.iExecuteOnServer,0) = 1 )
                    order by cCore_ExternalModule.iCallingOrder", iLinkTypeId, iLinkType);
                dbCmd = m_db.GetSqlStringCommand(strqry);
                IDR = m_db.ExecuteReader(dbCmd);

                while (IDR.Read())
                {
                    ExternalModules objExternalModules = new ExternalModules()
                    {
                        OnEvent = Convert.ToInt32(IDR["iOnEvent"]),
                        ButtonCaption = IDR["sButton"].ToString(),
                        ModuleType = Convert.ToByte(IDR["iModuleType"]),
                        ModuleName = IDR["sModuleName"].ToString(),
                        ClassName = IDR["sClassName"].ToString(),
                        FunctionName = IDR["sFunctionName"].ToString(),
                        AvailableIn = Convert.ToByte(IDR["iAvailableIn"]),
                        CallingOrder = Convert.ToByte(IDR["iCallingOrder"]),
                        ExecuteOnServer = Convert.ToBoolean(IDR["iExecuteOnServer"])
                    };
                    lstExternalModules.Add(objExternalModules);
                }
                IDR.Close();
            }
            catch (Exception e)
            {
                // The message is appended, not assigned, so earlier errors in the caller's string
                // are kept; null signals failure to CheckExternalModEvent.
                strErrorMsg += e.Message;
                return null;
            }
            return lstExternalModules.ToArray();
        }
        #endregion

        #region Get Master details
        /// <summary>
        /// Fills strMasterName with the table-style name and sets m_bMasterSearchType and
        /// m_bAllowRevisions from cCore_MasterDef.
        /// </summary>
        void GetMasterInfo(ref string strMasterName, string strModuleName, int iMasterTypeId, ref string strErrorMessege)
        {
            List<Tree> lstTrees = new List<Tree>();
            DbCommand dbCmd = null;
            IDataReader IDR = null;
            try
            {
                string strQl = "";
                // A type id of 0 means "look up by master name and module", using parameters; any
                // other id is formatted straight into the query.
                if (iMasterTypeId == 0)
                {
                    // The returned name is built as 'm' + module + '_' + master name, e.g. module
                    // "Core" and master "Account" give "mCore_Account".
                    strQl = @" Select iMasterTypeId,'m'+sModule+'_'+sMasterName as MasterName ,bSearchBy,bAllowRevision
			                                            from cCore_MasterDef  With (ReadUncommitted) where sMasterName=@MasterName and sModule=@ModuleName";
                }
                else
                {
                    strQl = string.Format(@" Select iMasterTypeId,'m'+sModule+'_'+sMasterName as MasterName ,bSearchBy,bAllowRevision
			                                            from cCore_MasterDef With (ReadUncommitted) where iMasterTypeId={0}", iMasterTypeId);
                }

                dbCmd = m_db.GetSqlStringCommand(strQl);
                if (iMasterTypeId == 0)
                {
                    m_db.AddInParameter(dbCmd, "@MasterName", DbType.String, (object)strMasterName ?? DBNull.Value);
                    m_db.AddInParameter(dbCmd, "@ModuleName", DbType.String, (object)strModuleName ?? DBNull.Value);
                }
                IDR = m_db.ExecuteReader(dbCmd);
                // If several rows match, the last one wins; if none match, strMasterName and both
                // flags keep their previous values.
                while (IDR.Read())
                {
                    iMasterTypeId = Convert.ToInt32(IDR["iMasterTypeId"]);
                    strMasterName = IDR["MasterName"].ToString();
                    m_bMasterSearchType = Convert.ToBoolean(IDR["bSearchBy"]);
                    m_bAllowRevisions = Convert.ToBoolean(IDR["bAllowRevision"]);
                }
                IDR.Close();
            }
            catch (Exception e)
            {
                strErrorMessege = e.Message;
            }
        }

        /// <summary>
        /// Type id 1 reads iAccountType and 2 reads iProductType for the row with the given code;
        /// any other id builds no query and returns 0.
        /// </summary>
        int GetAccountorProductType(string strMasterName, int iMasterTypeId, string NameCode, ref string strErrorMessege)
        {
            DbCommand dbCmd = null;
            string strQl = string.Empty;
            int iType = 0;

            try
            {
                if (iMasterTypeId == 1) //For Accounts
                {
                    // Rows with iMasterId 0 or iStatus 5 are excluded; the text from
                    // NonReadUncommited goes right after the table name in the FROM clause.
                    strQl = string.Format("Select iAccountType from {0} {1} where iMasterId<>0 and iStatus<>5 and sCode=@Code", strMasterName, NonReadUncommited(0, strMasterName));
                }
                else if (iMasterTypeId == 2) //For Products
                {
                    strQl = string.Format("Select iProductType from {0} {1} where iMasterId<>0 and iStatus<>5 and sCode=@Code", strMasterName, NonReadUncommited(0, strMasterName));
                }
                if (strQl.Length > 0)
                {
                    dbCmd = m_db.GetSqlStringCommand(strQl);
                    m_db.AddInParameter(dbCmd, "@Code", DbType.String, (object)NameCode ?? DBNull.Value);
                    // With no matching row ExecuteScalar returns null, which Convert.ToInt32 turns
                    // into 0, the same as an unsupported type id.
                    iType = Convert.ToInt32(m_db.ExecuteScalar(dbCmd));
                }
                return iType;
            }
            catch (Exception e)
            {
                strErrorMessege = e.Message;
                return 0;
            }
        }
        #endregion

        /// <summary>
        /// To Save the API list
        /// </summary>
        /// <param name="arrMasterAPI"></param>
        /// <param name="strError"></param>
        /// <returns></returns>
        public int SaveMasterAPIList(MasterAPI[] arrMasterAPI, ref string strError, int iCompanyId, int iUserId)
        {
            // Collects the non-empty messages from each SaveMaster call.
            StringBuilder sb = new StringBuilder();
            int iRetVal = 0;
            try
            {
                string strResult = "";
                if (arrMasterAPI != null && arrMasterAPI.Length > 0)
                {
                    for (int j = 0; j < arrMasterAPI.Length; j++)
                    {
                        strResult = "";
                        // iRetVal is overwritten each time, so the method returns the result of
                        // the last element saved, or -1 if an exception escapes.
                        iRetVal = SaveMaster(arrMasterAPI[j], ref strResult, iCompanyId, iUserId);
                        if (strResult.Trim().Length > 0)
                        {
                            // Each message is preceded by a newline and a space: messages "A" and
                            // "B" become newline, " A", newline, " B".
                            sb.Append(Environment.NewLine);
                            sb.Append(" ");
                            sb.Append(strResult);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                strError = e.Message;
                iRetVal = -1;
            }
            // The collected messages replace strError, even one set by the catch above; with no
            // messages and no exception, strError keeps the value passed in.
            if (sb.ToString().Length > 0)
            {
                strError = sb.ToString();
            }
            return iRetVal;
        }

        #region Declaration Send Mail

        string GoogleDriveUserName = "driveuser";
        bool bEnableMongo = false;

        bool bGoogleDriveEnable = false;
        FilesDB filesDB = new FilesDB();
        string sCompanyCodeforMongo = "";
        #endregion
        bool bAuditTrailFromFile = false;
        List<int> SavedMasterId = new List<int>();
        #region Declarations
        int m_iLanguageId = 0;
        int m_iAltLanguageId = 0;
        public int m_iFromLocationId = 0;
        private List<SyncStatus> m_lstSyncStatus = new List<SyncStatus>();
        public string FILEPATH = string.Empty;
        private bool m_bIsExportFromMaster = true;
        private List<MasterIdCollection> m_lstMasterIdCollection = null;
        private List<TreeDetailsExist> m_lstTreeDetailsExist = null;
        /// <summary>
        /// Same log file name as the one the company-id constructor prefixes with the company code.
        /// </summary>
        private string strImportLogBC = "MasterLogBC.txt";
        #endregion
    }
}
