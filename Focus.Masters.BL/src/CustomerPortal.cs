/*
 * Runs the administration and login side of customer, vendor and storer portals. It lists
 * accounts, issues encrypted passwords, mirrors enabled accounts into cCore_CustomerDetails in the
 * database chosen by GetDatabase(-2), authenticates logins and mails credentials as plain text or
 * as rendered templates. Most methods first pick the account table (account or sub-ledger details
 * through IsSubLedger, muWms_Storer for AccountType 0) and the e-mail column named by a company
 * preference. Methods share m_db, m_dbCon and m_Trans and many reassign them, so a nested call can
 * leave m_db on another database. A save runs SaveCustomerDetails, then SendLoginDetailToCustomer
 * per account, then SaveCustomerDetailToFocus8Erp and SendEmailWithTemplate.
 */
extern alias MailUtilities;
using System;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.SqlClient;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using Focus.Common.DataStructs;
using System.IO;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;

namespace Focus.Masters.BL
{
    /// <summary>
    /// The caller sets the audit fields iActionsource, LogId and m_objCalType before making audited
    /// calls. Every method shares the database fields, so concurrent calls on one instance would
    /// overwrite each other's database, connection and transaction.
    /// </summary>
    public class CustomerPortal
    {
        /// <summary>
        /// Copied into SecurityLog.Source for the audit entries written when bAuditLog is true.
        /// </summary>
        public ActionSource iActionsource;
        /// <summary>
        /// Audit log id passed to every SecurityLog this class writes; set it before calling
        /// GetCustomerDetails or SaveCustomerDetails with auditing on.
        /// </summary>
        public int LogId;
        /// <summary>
        /// Calendar type handed to Utilities.UpdateLog with each audit entry.
        /// </summary>
        public CalendarType m_objCalType;
        /// <summary>
        /// Database the next query runs against. Some methods reuse it when already set and others
        /// replace it, so its target depends on the last call made on this instance.
        /// </summary>
        private Database m_db = null;
        /// <summary>
        /// Transaction on m_dbCon, used by the methods that open m_dbCon and begin a transaction
        /// before running their updates.
        /// </summary>
        private DbTransaction m_Trans = null;
        /// <summary>
        /// Connection for the current write method, created inside its using statement; every
        /// method that opens a connection reassigns it, nested calls included.
        /// </summary>
        private DbConnection m_dbCon = null;
        /// <summary>
        /// Read once when the instance is created. When false, progress messages are skipped, but
        /// most catch blocks still write their exception messages to the log files.
        /// </summary>
        private bool bWriteLog = Focus.Common.DataStructs.FConvert.ContainsLog();
        /// <summary>
        /// When true, GetCustomerDetails and SaveCustomerDetails write a View audit entry before
        /// their work and an Insert entry in their finally block.
        /// </summary>
        public bool bAuditLog = false;

        /// <summary>
        /// Created for each audited call and kept in a field so that the finally block can update
        /// the same objects and pass back the Flag returned by the first UpdateLog.
        /// </summary>
        private Focus.Common.BL.Utilities objUtilities = null;
        private Focus.Common.DataStructs.SecurityLog objSecurityLog = null;

        #region GetCompanyList
        /// <summary>
        /// Lists the active companies (iStatus 1) whose cCore_CustomerDetails row carries strEmail
        /// with a matching storer flag, optionally narrowed to one company code. Errors come back
        /// through strErrorMessage, together with an empty or partial list.
        /// </summary>
        public IList<FCompany> GetCompanyList(string sCompanyCode, string strEmail, ref string strErrorMessage,bool bStorer)
        {
            if (m_db == null)
            {   
                // Falls back to the database chosen by -2 only while m_db is still null; otherwise
                // the query runs on whatever database m_db already holds.
                m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(-2);
            }
            DbCommand cmd = null;
            List<FCompany> objCompany = new List<FCompany>();
            // An empty code adds no filter. A non-empty one adds this condition and, further down,
            // its matching parameter, so the two must change together.
            string sCode = sCompanyCode != "" ? "and tCore_Company_Details.sCompanyCode=@sCompanyCode" : "";

            try
            {
                if(bWriteLog) FConvert.LogFile("CustomerPostalAdmin.txt","GetCustomerDetails() - > Customer :" + strEmail + " Started..... at " + DateTime.Now.ToString());
                // bStorer is written into the text as 0 or 1, and IsNull treats a missing flag as
                // 0, so rows without a flag count as non-storer entries. Distinct folds together
                // rows whose four selected columns are identical.
                cmd = m_db.GetSqlStringCommand(string.Format(@"select distinct mCore_Company.iCompanyId,mCore_Company.sCompanyName,sCompanyCode,iAccountingDate from cCore_CustomerDetails
                join mCore_Company on mCore_Company.iCompanyId=cCore_CustomerDetails.iCompanyId 
                join tCore_Company_Details on tCore_Company_Details.iCompanyId=cCore_CustomerDetails.iCompanyId 
                where sEMail=@sEmail {0} and iStatus=1 and IsNull(bStorer,0)={1}", sCode, Convert.ToByte(bStorer)));
                m_db.AddInParameter(cmd, "@sEmail", DbType.String, strEmail);
                if (sCompanyCode != "")
                    m_db.AddInParameter(cmd, "@sCompanyCode", DbType.String, sCompanyCode);
                FCompany oFCompany = null;
                // Each row becomes one FCompany. iAccountingDate is kept as the stored integer and
                // is not converted to a date here.
                using (IDataReader sqlReader = m_db.ExecuteReader(cmd))
                {
                    while (sqlReader.Read())
                    {
                        oFCompany = new FCompany();
                        oFCompany.CompanyId = Convert.ToInt32(sqlReader["iCompanyId"]);
                        oFCompany.CompanyName = Convert.ToString(sqlReader["sCompanyName"]);
                        oFCompany.CompanyCode = Convert.ToString(sqlReader["sCompanyCode"]);
                        oFCompany.AccountingDate = Convert.ToInt32(sqlReader["iAccountingDate"]);
                        objCompany.Add(oFCompany);
                    }
                }
                if(bWriteLog) FConvert.LogFile("CustomerPostalAdmin.txt", "GetCompanyList() - > Customer email :" + strEmail + " End at " + DateTime.Now.ToString() + " with "+ objCompany.Count);
            }
            catch (Exception ex)
            {
                // The exception message is logged even when bWriteLog is false, and the caller
                // receives it through strErrorMessage.
                FConvert.LogFile("CustomerPostalAdmin.txt", "GetCompanyList() throws exception for CustomerGroupId : " + strEmail + " End at " + DateTime.Now.ToString() + " with Ërror :: " + ex.Message);
                strErrorMessage = ex.Message;
            }
            // Returns an empty list both when nothing matches and when the query fails;
            // strErrorMessage tells the two apart.
            return objCompany;
        }
        #endregion

        #region GetCustomerDetails
        /// <summary>
        /// Loads the portal-selection grid for one master group through pCore_GetCustomerDetails.
        /// isVendor chooses customers or vendors, a company preference chooses the e-mail column,
        /// and IsSubLedger chooses the ledger tables.
        /// </summary>
        public IList<CustomerDetail> GetCustomerDetails(int iCustomerGroupId, byte iStatus, bool isVendor, ref string strErrorMessage,int iCompanyId)
        {
            if (m_db == null)
            {
                // The company database is chosen only when m_db is null, because IsSubLedger and
                // the preference query below both need it.
                m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand cmd = null;
            List<CustomerDetail> objCustomer = new List<CustomerDetail>();
            int Flag = 0;
            // First audit entry, a View action with RecordId 0. The Flag returned here goes back
            // into UpdateLog in the finally block, so the second call receives the state produced
            // by the first.
            if (bAuditLog)
            {
                objUtilities = new Focus.Common.BL.Utilities();
                objSecurityLog = new SecurityLog();
                objSecurityLog.ActionId = LogActions.CustomerAdmin;
                objSecurityLog.ActionType = AuditActionType.View;
                objSecurityLog.LogId = LogId;
                objSecurityLog.ModuleId = MenuTypes.CustomerAdmin;
                objSecurityLog.RecordId = 0;
                objSecurityLog.ScreenId = 10;
                objSecurityLog.Source = iActionsource;
                Flag = objUtilities.UpdateLog(objSecurityLog, iCompanyId, Flag, m_objCalType);
            }
            try
            {
                try
                {
                    string query = string.Empty;

                    // Preference tables are kept per year, so the table suffix comes from
                    // FConvert.GetYearId; the category and field ids select the
                    // store-portal-email-in-company-master setting. When no row exists, the null
                    // scalar converts to false.
                    string sQuery = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId),
                        Convert.ToInt32(Focus.TranSettings.DataStructs.PreferenceCategories.Miscelleneous), Convert.ToInt32(Focus.TranSettings.DataStructs.Miscelleneous.StorePortalEmailinCompanyMaster));
                    bool bPortalEmail = Convert.ToBoolean(m_db.ExecuteScalar(CommandType.Text, sQuery));

                    bool bSubLedger = IsSubLedger(iCompanyId);
                    if (bWriteLog) FConvert.LogFile("CustomerPostalAdmin.txt", "GetCustomerDetails() - > CustomerGroupId :" + iCustomerGroupId + " Started..... at " + DateTime.Now.ToString());

                    // The procedure receives the flags as 0 or 1; iMasterId is the group whose
                    // members are listed.
                    cmd = m_db.GetStoredProcCommand("pCore_GetCustomerDetails");
                    m_db.AddInParameter(cmd, "@iMasterId", DbType.Int32, iCustomerGroupId);
                    m_db.AddInParameter(cmd, "@bIsVendor", DbType.Boolean, isVendor);
                    m_db.AddInParameter(cmd, "@bPortalEmail", DbType.Boolean, bPortalEmail ? 1 : 0);
                    m_db.AddInParameter(cmd, "@bSubLedger", DbType.Boolean, bSubLedger ? 1 : 0);

                    using (IDataReader sqlReader = m_db.ExecuteReader(cmd))
                    {
                        CustomerDetail objDetail = null;
                        while (sqlReader.Read())
                        {
                            objDetail = new CustomerDetail();
                            // The select column marks accounts already enabled for the portal. Any
                            // non-empty stored password sets IsPasswordgenerated, while a blank
                            // one leaves it false.
                            objDetail.Select = Convert.ToBoolean(sqlReader["select"]);
                            objDetail.CustomerId = Convert.ToInt32(sqlReader["iMasterId"]);
                            objDetail.CustomerName = Convert.ToString(sqlReader["sName"]);
                            objDetail.Email = Convert.ToString(sqlReader["sEmail"]);
                            objDetail.Password = Convert.ToString(sqlReader["sPassword"]);
                            objDetail.IsPasswordgenerated = (objDetail.Password.Length > 0);
                            objDetail.CustomerCode = Convert.ToString(sqlReader["sCode"]);

                            objCustomer.Add(objDetail);
                        }
                    }
                    if (bWriteLog) FConvert.LogFile("CustomerPostalAdmin.txt", "GetCustomerDetails() - > CustomerGroupId :" + iCustomerGroupId + " End at " + DateTime.Now.ToString() + " with " + objCustomer.Count);
                }
                catch (Exception ex)
                {
                    FConvert.LogFile("CustomerPostalAdmin.txt", "GetCustomerDetails() throws exception for CustomerGroupId : " + iCustomerGroupId + " End at " + DateTime.Now.ToString() + " with Ërror :: " + ex.Message);
                    strErrorMessage = ex.Message;
                }
            }
            finally
            {
                // The second audit entry is written even after a failure. Result is set to -1 only
                // when strErrorMessage is still exactly string.Empty, so callers must pass an
                // empty string in for a success to be recorded.
                if (bAuditLog)
                {
                    objSecurityLog.ActionType = AuditActionType.Insert;
                    if (strErrorMessage == string.Empty)
                    {
                        objSecurityLog.Result = -1;
                    }
                    Flag = objUtilities.UpdateLog(objSecurityLog, iCompanyId, Flag, m_objCalType);
                }
            }
            return objCustomer;
        }
        #endregion

        /// <summary>
        /// Builds the data for a portal user's profile screen: the master fields marked available
        /// in the customer portal, whether any of them is editable, and one row of their current
        /// values for iCustomerId.
        /// </summary>
        public Focus.Masters.DataStructs.EditCustomerDetail GetEditProfileDetails(int iCustomerId, ref string strErrorMessage, int iCompanyId)
        {
            Focus.Masters.DataStructs.EditCustomerDetail objCustomer = new Focus.Masters.DataStructs.EditCustomerDetail();
            if (m_db == null)
            {
                m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand cmd = null;
            try
            {
                string query = string.Empty;

                string sQuery = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId),
                    Convert.ToInt32(Focus.TranSettings.DataStructs.PreferenceCategories.Miscelleneous), Convert.ToInt32(Focus.TranSettings.DataStructs.Miscelleneous.StorePortalEmailinCompanyMaster));
                bool bPortalEmail = Convert.ToBoolean(m_db.ExecuteScalar(CommandType.Text, sQuery));

                if (bPortalEmail)
                    query = "F.sPortalEMail";
                else
                    query = "F.sEMail";


                if (bWriteLog) FConvert.LogFile("CustomerPortalAdmin.txt", "GetEditProfileDetails() - > iCustomerId :" + iCustomerId + " Started..... at " + DateTime.Now.ToString());
                bool bSubLedger = IsSubLedger(iCompanyId);
                string acGrp = "";
                string cusGrp = "";
                // acGrp names the details table whose default fields may still be edited; the
                // sub-ledger variant applies when the company implements sub-ledgers.
                if (bSubLedger)
                {
                    acGrp = "muCore_SubLedger_Details";
                }
                else
                {
                    acGrp = "muCore_Account_Details";
                }

                List<Focus.Masters.DataStructs.UserProfileProperties> upList = new List<Focus.Masters.DataStructs.UserProfileProperties>();
                // Lists the fields of master 50 (sub-ledger) or master 1 that are flagged
                // bAvailableinCustomerPortal, leaving out system columns. A field becomes
                // non-editable when it or its table is marked default and the table is not acGrp:
                // a default field on muCore_Account_Details keeps its own flag, while one on
                // another table gets 0. Ordering by iTableId fixes the column order used below.
                string Qry = string.Format(@"Select a.sFieldName, d.sCaption, a.iDisplayControlType, IsNull(a.bAvailableinCustomerPortal,0) bAvailableinCustomerPortal, 
		                                            Case When ((a.bDefault =1 Or b.bDefault =1 ) and b.sTableName Not In ('{0}')) then 0 else IsNull(a.bEditableinCustomerPortal,0) end bEditableinCustomerPortal,
                                                    IsNull(a.iLinkMasterId,0) iLinkMasterId, a.iFieldId, IsNull(a.sExternalTableName,'') sExternalTableName, IsNull(a.sExternalValueMember,'') sExternalValueMember,
				                                    IsNull(a.sExternalDisplayMember,'') sExternalDisplayMember, d.iDataTypeId, a.iBehaviour, a.sDefaultValue, b.sTableName
                                            From cCore_MasterFields a Join 
	                                             cCore_MasterTables b On b.iTableId = a.iTableId Join
	                                             cCore_MasterTabs c On c.iTabId = b.iTabId Join
	                                             cCore_Fields d On d.iFieldId = a.iFieldId
                                            Where c.iMasterId = {1} and IsNull(a.bAvailableinCustomerPortal,0) = 1 and a.sFieldName Not in ('iMasterId', 'bGroup', 'iStatus', 'bDoNotRestrict', 'iCreatedBy',
                                                        'iModifiedBy', 'iCreatedDate', 'iModifiedDate', 'iLocationId', 'bEditedFrom', 'iClosingDate', 'bAllowOtherCompaniesToViewRecord',
                                                        'iSyncReceivedDate', 'iEditingLocation', 'bAllowCustomerPortal') Order By b.iTableId", acGrp, bSubLedger ? 50 : 1);

                using (IDataReader sqlReader = m_db.ExecuteReader(System.Data.CommandType.Text, Qry))
                {
                    while (sqlReader.Read())
                    {
                        Focus.Masters.DataStructs.UserProfileProperties up = new Focus.Masters.DataStructs.UserProfileProperties();
                        up.FieldName = sqlReader["sFieldName"].ToString();
                        up.AvailableInCustomerPortal = Convert.ToBoolean(sqlReader["bAvailableinCustomerPortal"]);
                        up.EditableInCustomerPortal = Convert.ToBoolean(sqlReader["bEditableinCustomerPortal"]);
                        up.FieldCaption = sqlReader["sCaption"].ToString();
                        up.FieldId = Convert.ToInt32(sqlReader["iFieldId"]);
                        up.DataTypeId = Convert.ToInt32(sqlReader["iDataTypeId"]);
                        up.DisplayControlTypeId = Convert.ToInt32(sqlReader["iDisplayControlType"]);
                        up.LinkMasterId = Convert.ToInt32(sqlReader["iLinkMasterId"]);
                        up.ExternalTableName = sqlReader["sExternalTableName"].ToString();
                        up.ExternalValueMember = sqlReader["sExternalValueMember"].ToString();
                        up.ExternalDisplayMember = sqlReader["sExternalDisplayMember"].ToString();
                        up.Behaviour = Convert.ToInt32(sqlReader["iBehaviour"]);
                        up.DefaultValue = sqlReader["sDefaultValue"].ToString();
                        up.TableName = sqlReader["sTableName"].ToString();
                        upList.Add(up);
                    }
                }
                // The array order here is also the column order of FieldDetails, which
                // SaveEditProfile relies on when it pairs values with fields.
                objCustomer.UserProfileProperties = upList.ToArray();

                int count = upList.Where(p => p.EditableInCustomerPortal).Count();

                // IsEdit is true when at least one field is editable; for example, three available
                // fields with one editable give true.
                objCustomer.IsEdit = count > 0 ? true : false;

                if (bSubLedger)
                {
                    cusGrp = "vmCore_SubLedger";
                }
                else
                {
                    cusGrp = "vmCore_Account";
                }

                StringBuilder sbQuery = new StringBuilder();
                List<object> oFieldDetails = new List<object>();
                sbQuery.Append("Select iMasterId ");
                // Column 0 is iMasterId and column i + 1 is upList[i], the layout SaveEditProfile
                // reads back.
                for(int i =0; i< upList.Count; i++)
                {
                    // The test is true for Time, AutoNumber and Integer types. Such a field is
                    // selected as a text pair made from its companion column named with a Name
                    // suffix and its id, so a field iCity whose iCityName is 'North' and whose id
                    // is 12 returns ' North,12' under the alias iCity. Other types are selected as
                    // stored.
                    if (!(upList[i].DataTypeId != (int)Common.DataStructs.MasterDataType.Time && upList[i].DataTypeId != (int)Common.DataStructs.MasterDataType.AutoNumber) || 
                        upList[i].DataTypeId ==  (int)Common.DataStructs.MasterDataType.Integer )
                    {
                        sbQuery.Append(string.Format(", (' '+ {0}Name + ',' + convert(varchar(10), {0} + '')) {0}", upList[i].FieldName));
                    }
                    else
                    {
                        sbQuery.Append(string.Format(", {0}", upList[i].FieldName));
                    }
                   
                }
                // iCustomerId is written into the text. The view, vmCore_SubLedger or
                // vmCore_Account, matches the ledger choice made above.
                sbQuery.Append(string.Format(" from {0} where iMasterId = {1}", cusGrp, iCustomerId));
                using (IDataReader idr = m_db.ExecuteReader(System.Data.CommandType.Text, sbQuery.ToString()))
                {
                    while(idr.Read())
                    {
                        // GetValues copies the whole row in select order. Each row read is added,
                        // so a master id with several rows would produce several entries.
                        object[] objValues = new object[idr.FieldCount];
                        idr.GetValues(objValues);
                        oFieldDetails.Add(objValues);
                    }
                }
                objCustomer.FieldDetails = oFieldDetails.ToArray();
                if (bWriteLog) FConvert.LogFile("CustomerPortalAdmin.txt", "GetEditProfileDetails() - > iCustomerId :" + iCustomerId + " End at " + DateTime.Now.ToString());
            }
            catch (Exception ex)
            {
                FConvert.LogFile("CustomerPortalAdmin.txt", "GetEditProfileDetails() throws exception for CustomerGroupId : " + iCustomerId + " End at " + DateTime.Now.ToString() + " with Ërror :: " + ex.Message);
                // On failure the partly filled object is still returned, possibly without
                // FieldDetails, and the message is in strErrorMessage.
                strErrorMessage = ex.Message;
            }
            return objCustomer;
        }

        /// <summary>
        /// Saves the portal settings, then runs SendLoginDetailToCustomer for every account in
        /// CustomerDetails. Returns false when the settings write fails, when any account reports
        /// an error, or on an exception.
        /// </summary>
        public bool SaveCustomerDetails(PortalAdminDetails objPortalDetails, int iCompanyId, ref string strErrorMsg)
        {
            int Flag = 0;
            if (bAuditLog)
            {
                objUtilities = new Focus.Common.BL.Utilities();
                objSecurityLog = new SecurityLog();
                // Logged as an InsertDetails action, using the same two-step View-then-Insert
                // pattern as GetCustomerDetails.
                objSecurityLog.ActionId = LogActions.InsertDetails;
                objSecurityLog.ActionType = AuditActionType.View;
                objSecurityLog.LogId = LogId;
                objSecurityLog.ModuleId = MenuTypes.CustomerAdmin;
                objSecurityLog.RecordId = 0;
                objSecurityLog.ScreenId = 10;
                objSecurityLog.Source = iActionsource;
                Flag = objUtilities.UpdateLog(objSecurityLog, iCompanyId, Flag, m_objCalType);
            }
            try
            {
                if (bWriteLog) FConvert.LogFile("CustomerPortalAdmin.txt", "SaveCustomerDetails() Called - > for Customer Count :" + objPortalDetails.CustomerDetails.Length + " Start at " + DateTime.Now.ToString());
                m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                // cCore_PortalDetails is kept as a single-row table: every row is deleted and one
                // is inserted, which is the row GetPortalAdminDetails reads back. The flag becomes
                // 1 or 0 and the field ids are written into the text as numbers; only the storer
                // link is a parameter, with null stored as empty.
                string query = string.Format(@"Delete from cCore_PortalDetails;
                                     Insert into cCore_PortalDetails(bUpdateSOStatus,iSONOFieldId,iStatus1FieldId,iStatus2FieldId,sStorerPortalLink,iShipToFieldId) 
                                        Values({0},{1},{2},{3},@sStorerPortalLink,{4})", objPortalDetails.UpdateSOStatus == true ? 1 : 0, objPortalDetails.SONOFieldId,
                                        objPortalDetails.Status1FieldID, objPortalDetails.Status2FieldID, objPortalDetails.ShipToFieldID);
                if (bWriteLog) FConvert.LogFile("CustomerPortalAdmin.txt", "Portal Details Query :" + query);

                DbCommand cmd = m_db.GetSqlStringCommand(query);
                m_db.AddInParameter(cmd, "@sStorerPortalLink", DbType.String, objPortalDetails.StorerPortalLink ?? string.Empty);
                // The count covers both statements, so it is positive whenever the insert
                // succeeded, even if the delete removed nothing.
                int result = m_db.ExecuteNonQuery(cmd);

                if(result <= 0)
                {
                    strErrorMsg = "Error while saving setting tab details";
                    return false;
                }

                // Accounts are processed one at a time, each with its own transaction. A failure
                // on one does not stop the loop, and strErrorMsg keeps the message from the last
                // account that set it.
                for (int i = 0; i < objPortalDetails.CustomerDetails.Length; i++)
                {
                    SendLoginDetailToCustomer(objPortalDetails.CustomerDetails[i],iCompanyId, ref strErrorMsg);
                }
                if (bWriteLog)
                {
                    FConvert.LogFile("CustomerPortalAdmin.txt", "SaveCustomerDetails() :" + strErrorMsg);
                    FConvert.LogFile("CustomerPortalAdmin.txt", "SaveCustomerDetails() Called - > for Customer Count :" + objPortalDetails.CustomerDetails.Length + " End at " + DateTime.Now.ToString());
                }
                // Any message left by the loop makes the whole save report false, even though
                // earlier accounts were already committed.
                if (strErrorMsg != "")
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return false;
            }
            finally
            {
                if (bAuditLog)
                {
                    // RecordId is reset, and Result is set to -1 only for a clean run, as in
                    // GetCustomerDetails.
                    objSecurityLog.ActionType = AuditActionType.Insert;
                    objSecurityLog.RecordId = 0;
                    if (strErrorMsg == string.Empty)
                    {
                        objSecurityLog.Result = -1;
                    }
                    Flag = objUtilities.UpdateLog(objSecurityLog, iCompanyId, Flag, m_objCalType);
                }
            }            
        }

        /// <summary>
        /// To Generate GuId and Password For Customer Login and Api Admin
        /// </summary>
        /// <param name="sUserName"></param>
        /// <returns></returns>
        #region GeneratePassword
        public UIdPasswords GeneratePassword(string sUserName)
        {         
            // GetGuId asks the database for NEWID(), so this needs a reachable database. The GUID
            // text then seeds the character pool that CreatePassword draws from.
            string ClientId = GetGuId();
            UIdPasswords upd = new UIdPasswords();
            upd.sGUId = ClientId.ToString();
            // The returned pair carries the GUID and the plain generated password; nothing is
            // stored here.
            upd.sPassword = CreatePassword(upd.sGUId, sUserName);
            return upd;
        }
        #endregion

        #region GetGuId
        /// <summary>
        /// To Get Guid from Database
        /// </summary>
        /// <returns></returns>
        public string GetGuId()
        {
            // When m_db is null, the database chosen by -1 is used; otherwise the current m_db
            // answers.
            if (m_db == null)
            {
                m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(-1);
            }
            DbCommand cmd = null;
            string sQuery = string.Format(@"select NEWID()");

            cmd = m_db.GetSqlStringCommand(sQuery);
            // NEWID() returns a uniqueidentifier, which converts to its 36-character hyphenated
            // text of 8-4-4-4-12 hex groups.
            string Guid =Convert.ToString( m_db.ExecuteScalar(cmd));
            return Guid;
     }
        #endregion

        #region CreatePassword
        /// <summary>
        /// To Create Password for Customer Login and Api Admin
        /// </summary>
        /// <param name="sClientId"></param>
        /// <param name="sUserName"></param>
        /// <returns></returns>
        public string CreatePassword(string sClientId,string sUserName)
        {
            string sPassword;
            string passwordChars = "";
            // Builds a comma-separated pool from the client id's characters, then the user name's
            // characters, then digits and symbols. The parts are joined without a comma between
            // them, so neighbouring characters merge. For client id 'AB' and user name 'xy' the
            // pool is 'A,Bx,y1,2,3,4,5,6,7,8,9,0,!,@,#,$,%,&,?', giving the tokens A, Bx, y1, 2
            // and so on.
            char[] sArr = sClientId.ToCharArray();
            passwordChars = string.Join(",", sArr);
            sArr = sUserName.ToCharArray();
            passwordChars += string.Join(",", sArr);
            passwordChars += "1,2,3,4,5,6,7,8,9,0,!,@,#,$,%,&,?";
            char[] delimiterChars = { ',' };
            // Splitting on commas yields the tokens. A comma inside the user name produces empty
            // tokens, so a picked token is zero to two characters long.
            string[] words = passwordChars.Split(delimiterChars);
            string password = "";
            string sChars = "";
            // Eight tokens are drawn with the cryptographic generator and appended. Repeats are
            // possible, and the total length depends on which tokens are picked.
            using (System.Security.Cryptography.RandomNumberGenerator rand = System.Security.Cryptography.RandomNumberGenerator.Create())
            {
                byte[] randomBytes = new byte[4];
                for (int j = 0; j < 8; j++)
                {
                    rand.GetBytes(randomBytes);
                    // Each draw reads four random bytes as an unsigned integer and takes it modulo
                    // the token count; with 21 tokens, a drawn value of 1000 selects index 1000 %
                    // 21 = 13.
                    sChars = words[BitConverter.ToUInt32(randomBytes, 0) % (uint)words.Length];
                    password += sChars;
                }
            }
            sPassword = password;
            return sPassword;
        }
        #endregion

        #region CreateClientSecret
        /// <summary>
        /// To Create Client Secret for Create Api Login
        /// </summary>
        /// <param name="sUserName"></param>
        /// <param name="sPassword"></param>
        /// <param name="iCreationType"></param>
        /// <returns></returns>
        public string CreateClientSecret(string sUserName,string sPassword,short iCreationType)
        {
            // Joins the user name, a fixed marker chosen by iCreationType (1, 2 or 3) and the
            // password, then encrypts the result with Encryption.Encrypt. Any other creation type
            // leaves the text empty before encryption.
            string sClientSecret = string.Empty;
            if (iCreationType == 1)//For Erp
                sClientSecret = sUserName + "^Focus8ERP^" + sPassword;
            else if (iCreationType == 2)//For Api
                sClientSecret = sUserName + "^Focus8API^" + sPassword;
            else if (iCreationType == 3)//For Customer
                sClientSecret = sUserName + "^Focus8CustPortal^" + sPassword;

            sClientSecret = Encryption.Encrypt(sClientSecret.ToCharArray());
            return sClientSecret;
        }
        #endregion

        #region SendLoginDetailToCustomer
        /// <summary>
        /// Applies one account's portal selection inside a transaction. An account that already has
        /// a stored password only gets its allow flag updated. One without a password gets a new
        /// one, and when selected the plain password is mailed. Errors are reported through
        /// strErrorMsg.
        /// </summary>
        public void SendLoginDetailToCustomer(CustomerDetail objCustomer, int iCompanyId, ref string strErrorMsg)
        {
            // Always uses the company database, replacing whatever m_db held.
            m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand cmd = null;
            int iTemplateId = 0;
            int iHeaderTemplateId = 0;
            // The using statement wraps the whole try, so the connection assigned to m_dbCon here
            // is disposed when the method leaves.
            using(m_dbCon = m_db.CreateConnection())
            try
            {
                string sEmailHeader = string.Empty;

                string sQuery = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId),
                    Convert.ToInt32(Focus.TranSettings.DataStructs.PreferenceCategories.Miscelleneous), Convert.ToInt32(Focus.TranSettings.DataStructs.Miscelleneous.StorePortalEmailinCompanyMaster));
                // Column used to match the account's e-mail below, chosen by the same preference
                // as the grid query.
                bool bPortalEmail = Convert.ToBoolean(m_db.ExecuteScalar(CommandType.Text, sQuery));

                if (bPortalEmail)
                    sEmailHeader = "sPortalEMail";
                else
                    sEmailHeader = "sEMail";

                if (bWriteLog) FConvert.LogFile("CustomerPortalAdmin.txt", "SendLoginDetailToCustomer() Called - > Customer Name :" + objCustomer.CustomerName + " Start at " + DateTime.Now.ToString());

                m_dbCon.Open();
                // The updates below run in this transaction; the password lookup is executed
                // without it, through m_db.
                m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);
                string query = string.Empty;
                bool bSubLedger = IsSubLedger(iCompanyId);
                string acGrp = "";
                if (bSubLedger)
                {
                    acGrp = "muCore_SubLedger_Details";
                }
                else
                {
                    acGrp = "muCore_Account_Details";
                }

                string customerPortal = "bAllowCustomerPortal";
                // AccountType 0 marks a storer. It switches to the warehouse storer table, its
                // sPortalEmail column and the storer allow flag, whatever the preference says.
                if (objCustomer.AccountType == 0)
                {
                    acGrp = "muWms_Storer";
                    sEmailHeader = "sPortalEmail";
                    customerPortal = "bAllowStorerPortal";
                }

                // Both id and e-mail must match, so an account whose e-mail changed after its
                // password was issued is handled as if it had none.
                query = string.Format(@"select sPassword from {2} where iMasterId={0} and {1}=@sEmail ", objCustomer.CustomerId, sEmailHeader, acGrp);
                cmd = m_db.GetSqlStringCommand(query);
                m_db.AddInParameter(cmd, "@sEmail", DbType.String, objCustomer.Email);
                string sPassword = Convert.ToString(m_db.ExecuteScalar(cmd));

                // Existing credentials: the allow flag is set to the selection (1 or 0), the
                // central record is refreshed when the account is selected, and the method commits
                // and returns without sending mail.
                if (sPassword.Length > 0)
                {
                    query = string.Format(@"
                            update {0} set {1}={2} where iMasterId={3}", acGrp, customerPortal, Convert.ToByte(objCustomer.Select), objCustomer.CustomerId);
                    cmd = m_db.GetSqlStringCommand(query);
                    m_db.ExecuteNonQuery(cmd, m_Trans);
                    if (objCustomer.Select)
                    {
                        // Runs against the database chosen by -2 on its own connection, outside
                        // this transaction, and reassigns m_db and m_dbCon.
                        SaveCustomerDetailToFocus8Erp(objCustomer, iCompanyId);
                    }
                    m_Trans.Commit();
                    m_dbCon.Close();
                    return;
                }

                // New credentials: a fresh password is drawn from a database GUID and the account
                // name. It is stored only in encrypted form, while the plain text stays on
                // objCustomer for the mail.
                string sPass = CreatePassword(GetGuId(), objCustomer.CustomerName);
                string sPass1 = Encryption.Encrypt(sPass.ToCharArray());
                objCustomer.Password = sPass;
                // A selected account gets the flag and the encrypted password. An unselected one
                // only has its flag cleared, so no password is stored for it.
                if (objCustomer.Select)
                {
                    query = string.Format(string.Format(@"
                         update {0} set {1}={2},sPassword='{3}' 
                         where iMasterId={4}", acGrp, customerPortal, Convert.ToByte(objCustomer.Select), sPass1, objCustomer.CustomerId));
                }
                else
                {
                    query = string.Format(string.Format(@"
                         update {0} set {1}=0 where iMasterId={2}", acGrp, customerPortal, objCustomer.CustomerId));
                }
                cmd = m_db.GetSqlStringCommand(query);
                int iresult = m_db.ExecuteNonQuery(cmd, m_Trans);

                if (bWriteLog) FConvert.LogFile("CustomerPortalAdmin.txt", "SendLoginDetailToCustomer() Updating Customer Details for :" + objCustomer.CustomerName + " end at " + DateTime.Now.ToString());
                // No updated row means the master id is not in the chosen table. The transaction
                // is rolled back and the method returns without setting strErrorMsg.
                if (iresult == 0)
                {
                    m_Trans.Rollback();
                    m_dbCon.Close();
                    if (bWriteLog) FConvert.LogFile("CustomerPortalAdmin.txt", "SendLoginDetailToCustomer() Sending Email to Customer for :" + objCustomer.CustomerName + " end at " + DateTime.Now.ToString() + "not Updated Rollback ");
                    return;
                }

                // Runs for selected and unselected accounts alike, so an existing central row
                // reflects the new selection.
                SaveCustomerDetailToFocus8Erp(objCustomer, iCompanyId);
                m_Trans.Commit();
                m_dbCon.Close();

                // Only selected accounts are mailed, and only after the commit, so a mailing
                // failure leaves the stored password in place.
                if (objCustomer.Select)
                {
                    //assign template and send mail

                    if (objCustomer.AccountType != 0)
                    {
                        // Non-storers take their template ids from the portal rights record linked
                        // to the account; storers keep 0 and 0, which makes SendEmailWithTemplate
                        // send its plain-text message. m_db is fetched again because
                        // SaveCustomerDetailToFocus8Erp pointed it at the database chosen by -2.
                        query = string.Format("select iPortalRights from muCore_Account_Details where iMasterId = {0}", objCustomer.CustomerId);
                        m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                        cmd = m_db.GetSqlStringCommand(query);
                        int iRightsId = Convert.ToInt32(m_db.ExecuteScalar(cmd));
                        query = string.Format("select iEmailHeaderTemplate, iEmailTemplate from muCore_PortalRights where iMasterId = {0}", iRightsId);

                        cmd = m_db.GetSqlStringCommand(query);

                        // If several rights rows were read, the last one would supply the ids; no
                        // row leaves both at 0.
                        IDataReader sqlReader = m_db.ExecuteReader(cmd);
                        while (sqlReader.Read())
                        {
                            iTemplateId = Convert.ToInt32(sqlReader["iEmailTemplate"]);
                            iHeaderTemplateId = Convert.ToInt32(sqlReader["iEmailHeaderTemplate"]);
                        }
                        sqlReader.Close();
                    }
                    if (bWriteLog) FConvert.LogFile("CustomerPortalAdmin.txt", "Send EMail to Customer for :" + objCustomer.CustomerName + " Start at " + DateTime.Now.ToString());
                    // Any mailing error comes back through strErrorMsg, which SaveCustomerDetails
                    // treats as a failure for the whole batch.
                    bool bResult = SendEmailWithTemplate(objCustomer,iCompanyId, ref strErrorMsg, iTemplateId, iHeaderTemplateId);
                    if (bWriteLog) FConvert.LogFile("CustomerPortalAdmin.txt", "Send EMail to Customer for :" + objCustomer.CustomerName + " End at " + DateTime.Now.ToString());
                }
            }
            catch (Exception Ex)
            {
                // The message is passed out and the transaction rolled back. The central-record
                // call may already have run on its own connection, and a rollback here does not
                // undo it.
                strErrorMsg = Ex.Message;
                m_Trans.Rollback();
                m_dbCon.Close();
                if (bWriteLog) FConvert.LogFile("CustomerPortalAdmin.txt", "Exception Updating Customer for :" + objCustomer.CustomerName + " end at " + DateTime.Now.ToString() + " Rollback with Exception " + Ex.Message);
                return;
            }
            finally
            {
                // Cleanup closes any connection still open, whether the method returned early or
                // threw.
                if ((cmd != null) && (cmd.Connection != null) && (cmd.Connection.State == System.Data.ConnectionState.Open))
                    cmd.Connection.Close();

                if (m_dbCon.State != ConnectionState.Closed) m_dbCon.Close();
            }
        }
        #endregion

        /// <summary>
        /// Maps a digit value to one base-36 character: 0–9 give '0'–'9', and 10 upward give
        /// letters starting at 'A', so 10 is 'A' and 15 is 'F'. Values outside 0–36 give '\0'.
        /// </summary>
        private char IToC(int i) {
            if (0 <= i && i <= 9) return (char)('0' + (char)i);

            if (10 <= i && i <= 36) return (char)('A' + (char)(i-10));

            return '\0';
        }

        /// <summary>
        /// Inserts or updates the account's row in cCore_CustomerDetails in the database chosen by
        /// -2, keyed by company id and account id; GetCompanyList reads these rows to find the
        /// companies an e-mail belongs to. Returns false only on an exception.
        /// </summary>
        public bool SaveCustomerDetailToFocus8Erp(CustomerDetail objCustomer, int iCompanyId)
        {
            m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(-2);
            DbCommand cmd = null;

            using (m_dbCon = m_db.CreateConnection())
                try
                {
                    if (bWriteLog) FConvert.LogFile("CustomerPortalAdmin.txt", "SaveCustomerDetailToFocus8Erp() Called - > Customer Name :" + objCustomer.CustomerName + " Start at " + DateTime.Now.ToString());

                    m_dbCon.Open();

                    string query = string.Empty;

                    string scInsertQry = "";
                    // AccountType 0 inserts the row flagged as a storer (bStorer 1); other types
                    // insert bStorer 0. New rows always start with iStatus 1.
                    if (objCustomer.AccountType == 0)
                    {
                        scInsertQry = string.Format(string.Format(@" insert into cCore_CustomerDetails (iCompanyId, iAccountId, sEmail, iStatus,bStorer) values({0},{1},@sEmail,1,1)", iCompanyId, objCustomer.CustomerId));
                    }
                    else
                    {
                        scInsertQry = string.Format(string.Format(@" insert into cCore_CustomerDetails (iCompanyId, iAccountId, sEmail, iStatus,bStorer) values({0},{1},@sEmail,1,0)", iCompanyId ,objCustomer.CustomerId));

                    }
                    // The existence test ignores bStorer, so any row with the same company and
                    // account id is updated in place: iStatus becomes the selection (1 or 0), the
                    // e-mail is replaced and bStorer is left as it was.
                    query = string.Format(string.Format(@"
                    if not exists (select * from cCore_CustomerDetails where iCompanyId={0} and iAccountId={1})
			        begin
					     {2} 
			        end
                    else
				    begin
				          update cCore_CustomerDetails set iStatus={3}, sEmail = @sEmail where iCompanyId={4} and iAccountId={5}
				    end", iCompanyId, objCustomer.CustomerId, scInsertQry, Convert.ToByte(objCustomer.Select),
                        iCompanyId, objCustomer.CustomerId));
                    cmd = m_db.GetSqlStringCommand(query);
                    // A null e-mail is stored as an empty string.
                    m_db.AddInParameter(cmd, "@sEmail", DbType.String, objCustomer.Email ?? string.Empty);
                    m_db.ExecuteNonQuery(cmd);
                    if (bWriteLog) FConvert.LogFile("CustomerPostalAdmin.txt", "SaveCustomerDetailToFocus8Erp() Updating Customer Detailt for :" + objCustomer.CustomerName + " end at " + DateTime.Now.ToString());
                }
                catch (Exception Ex)
                {
                    m_dbCon.Close();
                    FConvert.LogFile("CustomerPostalAdmin.txt", "Exception Updating Customer for :" + objCustomer.CustomerName + " end at " + DateTime.Now.ToString() + " Rollback with Exception " + Ex.Message);
                    return false;
                }
                finally
                {
                    if ((cmd != null) && (cmd.Connection != null) && (cmd.Connection.State == System.Data.ConnectionState.Open))
                        cmd.Connection.Close();

                    if (m_dbCon.State != ConnectionState.Closed) m_dbCon.Close();
                }

            return true;
        }

        /// <summary>
        /// To Update/Create Customer/Vendor/Storer
        /// </summary>
        /// <param name="objCustomer" > CustomerDetail order</param>
        /// <returns></returns>
       
            public bool SaveEditProfile(Focus.Masters.DataStructs.EditCustomerDetail objCustomer, int iCompanyId)
        {
            // Writes a profile edit back to the master tables. Each property in
            // UserProfileProperties becomes one parameterised UPDATE of its table and field for
            // the account in FieldDetails, and all of them are sent as one batch in a transaction.
            // Returns false on any exception, after rolling back.
            m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand cmd = null;

            using (m_dbCon = m_db.CreateConnection())
                try
                {
                    if (bWriteLog) FConvert.LogFile("CustomerPortalAdmin.txt", "EditCustomerDetail() Called - > Customer Name :" + objCustomer.CustomerName + " Start at " + DateTime.Now.ToString());

                    m_dbCon.Open();
                    m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);
                    StringBuilder query = new StringBuilder();
                    string query1 = string.Empty;

                    string sQuery = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId),
                        Convert.ToInt32(Focus.TranSettings.DataStructs.PreferenceCategories.Miscelleneous), Convert.ToInt32(Focus.TranSettings.DataStructs.Miscelleneous.StorePortalEmailinCompanyMaster));
                    bool bPortalEmail = Convert.ToBoolean(m_db.ExecuteScalar(CommandType.Text, sQuery));

                    if (bPortalEmail)
                        query1 = "sPortalEMail";
                    else
                        query1 = "sEMail";
                    StringBuilder sbParamNames = new StringBuilder();
                    StringBuilder sbParamValues = new StringBuilder();
                    cmd = m_db.DbProviderFactory.CreateCommand();
                    // FieldDetails[0] must be a row shaped as GetEditProfileDetails returns it:
                    // vals[0] is iMasterId and vals[i + 1] is the value for
                    // UserProfileProperties[i]. With properties sPhone and sFax, vals is {42,
                    // phone, fax} and produces Param0 and Param1.
                    object[] vals = (object[])(((object[])objCustomer.FieldDetails)[0]);
                    // Table.field pairs allowed in the portal profile, matched ignoring case. A
                    // property outside this set throws before anything is executed, and the catch
                    // rolls back.
                    HashSet<string> lstPortalColumns = GetPortalProfileColumns(iCompanyId);
                    m_db.AddInParameter(cmd, "@iMasterId", DbType.Int32, Convert.ToInt32(vals[0]));
                    for (int i = 0; i < objCustomer.UserProfileProperties.Length; i++)
                    {
                        // GetDataType maps the master data type to the parameter's DbType, falling
                        // back to String.
                        DbType dataType = GetDataType(objCustomer.UserProfileProperties[i].DataTypeId);
                        string sTableName = objCustomer.UserProfileProperties[i].TableName;
                        string sFieldName = objCustomer.UserProfileProperties[i].FieldName;
                        if (!lstPortalColumns.Contains(sTableName + "." + sFieldName))
                            throw new ArgumentException("Field is not available in portal profile : " + sFieldName);
                        // Every statement shares @iMasterId, so all updates target the same
                        // account. Table and field names come from the property once it has passed
                        // the check above.
                        query.Append(string.Format("Update {0} set {1}=@Param{2}", sTableName, sFieldName, i));
                        query.Append(" where iMasterId=@iMasterId;");
                        sbParamValues.Append(string.Format("@Param{0}", i));
                        // Image and blob values are cast to byte[] so they bind as binary. A value
                        // of another type in that position makes the cast throw, and the batch is
                        // rolled back.
                        if (objCustomer.UserProfileProperties[i].DataTypeId == (int)Common.DataStructs.MasterDataType.ImageType ||
                            objCustomer.UserProfileProperties[i].DataTypeId == (int)Common.DataStructs.MasterDataType.Blob)
                        {
                            byte[] sCreditPeriodDescription = (byte[])vals[i + 1];
                            m_db.AddInParameter(cmd, string.Format("@Param{0}", i), dataType, sCreditPeriodDescription);
                        }
                        else
                        {
                            m_db.AddInParameter(cmd, string.Format("@Param{0}", i), dataType, vals[i + 1]);
                        }
                    }
                    
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = query.ToString();
                    
                    // All UPDATE statements run as one command inside m_Trans, and Commit follows
                    // only if none of them failed.
                    m_db.ExecuteNonQuery(cmd, m_Trans);
                    
                    if (bWriteLog) FConvert.LogFile("CustomerPostalAdmin.txt", "EditCustomerDetail() Updating Customer Detailt for :" + objCustomer.CustomerName + " end at " + DateTime.Now.ToString());
                    m_Trans.Commit();
                }
                catch (Exception Ex)
                {
                    m_Trans.Rollback();
                    m_dbCon.Close();
                    FConvert.LogFile("CustomerPostalAdmin.txt", "Exception Updating Customer for :" + objCustomer.CustomerName + " end at " + DateTime.Now.ToString() + " Rollback with Exception " + Ex.Message);
                    return false;
                }
                finally
                {
                    if ((cmd != null) && (cmd.Connection != null) && (cmd.Connection.State == System.Data.ConnectionState.Open))
                        cmd.Connection.Close();

                    if (m_dbCon.State != ConnectionState.Closed) m_dbCon.Close();
                }
            return true;
        }

        /// <summary>
        /// Returns the 'table.field' names of fields available in the customer portal, using the
        /// same master choice and the same excluded system columns as GetEditProfileDetails;
        /// SaveEditProfile checks submitted fields against this set. Needs m_db already pointing at
        /// the company database.
        /// </summary>
        private HashSet<string> GetPortalProfileColumns(int iCompanyId)
        {
            bool bSubLedger = IsSubLedger(iCompanyId);
            HashSet<string> lstColumns = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            string Qry = string.Format(@"Select a.sFieldName, b.sTableName
                                            From cCore_MasterFields a Join 
	                                             cCore_MasterTables b On b.iTableId = a.iTableId Join
	                                             cCore_MasterTabs c On c.iTabId = b.iTabId Join
	                                             cCore_Fields d On d.iFieldId = a.iFieldId
                                            Where c.iMasterId = {0} and IsNull(a.bAvailableinCustomerPortal,0) = 1 and a.sFieldName Not in ('iMasterId', 'bGroup', 'iStatus', 'bDoNotRestrict', 'iCreatedBy',
                                                        'iModifiedBy', 'iCreatedDate', 'iModifiedDate', 'iLocationId', 'bEditedFrom', 'iClosingDate', 'bAllowOtherCompaniesToViewRecord',
                                                        'iSyncReceivedDate', 'iEditingLocation', 'bAllowCustomerPortal')", bSubLedger ? 50 : 1);
            using (IDataReader sqlReader = m_db.ExecuteReader(System.Data.CommandType.Text, Qry))
            {
                while (sqlReader.Read())
                {
                    // Keys look like 'muCore_Account_Details.sPhone'. The ordinal-ignore-case
                    // comparer lets differently cased names match.
                    lstColumns.Add(sqlReader["sTableName"].ToString() + "." + sqlReader["sFieldName"].ToString());
                }
            }
            return lstColumns;
        }

        /// <summary>
        /// To authenticate customer with User Name and Password
        /// </summary>
        /// <param name="sUserName"></param>
        /// <param name="sPassword"></param>
        /// <returns></returns>
        public CustomerDetail LoginCustomer(string sUserName, string sPassword, int iCompanyId, bool bLogin = true)
        {
            // Authenticates a customer or vendor by portal user name and password; with bLogin
            // false it finds the account by user name alone. Returns the account with its company
            // name, LoginUserId and SOVoucherType, or null.
            CustomerDetail oCustomer = null;
            string sPass = sPassword;
            if (m_db == null)
            {
                m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand cmd = null;
            try
            {
                // The first company name read is copied onto the returned account.
                string companyqry = "select sCompanyName from  mCore_Company";
                cmd = m_db.GetSqlStringCommand(companyqry);
                string sCompanyName = Convert.ToString(m_db.ExecuteScalar(cmd));

                string sQuery = string.Empty;

                sQuery = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId),
                    Convert.ToInt32(Focus.TranSettings.DataStructs.PreferenceCategories.Miscelleneous), Convert.ToInt32(Focus.TranSettings.DataStructs.Miscelleneous.StorePortalEmailinCompanyMaster));
                bool bPortalEmail = Convert.ToBoolean(m_db.ExecuteScalar(CommandType.Text, sQuery));

                if (bPortalEmail)
                    sQuery = "sPortalEMail";
                else
                    sQuery = "sEMail";

                bool bSubLedger = IsSubLedger(iCompanyId);
                string tableNames = "";
                if (bSubLedger)
                {                  
                    // In sub-ledger mode the sub-ledger tables are aliased with the account table
                    // names, so the rest of the query text is the same in both modes.
                    tableNames = string.Format(@" mCore_SubLedger mCore_Account join muCore_SubLedger_Details muCore_Account_Details on mCore_Account.iMasterId=muCore_Account_Details.iMasterId ");
                }
                else
                {
                    tableNames = string.Format(@" mCore_Account mCore_Account join muCore_Account_Details on mCore_Account.iMasterId=muCore_Account_Details.iMasterId ");
                }

                // Passwords are stored encrypted, so the entered password is encrypted the same
                // way and compared with the stored text; the stored value is never decrypted.
                string password = Encryption.Encrypt(sPassword.ToCharArray());
                if (bWriteLog) FConvert.LogFile("CustomerPostalAdmin.txt", "LoginCustomer() Called - > UserName :" + sUserName + " Started..... at " + DateTime.Now.ToString());
                // Only account types 5 and 6 with an iStatus other than 5 qualify, and the user
                // name is matched against the e-mail column chosen by preference. The count lets
                // an unknown user return null before any password is checked.
                string query = string.Format(@"select count(*) [count]  from {0}
                where iAccountType in (5,6) and iStatus <>5 and {1}=@sUserName", tableNames, sQuery);

                cmd = m_db.GetSqlStringCommand(query);
                m_db.AddInParameter(cmd, "@sUserName", DbType.String, sUserName);
                int count = Convert.ToInt32(m_db.ExecuteScalar(cmd));
                if (count == 0)
                {
                    return null;
                }
                else if (!bLogin)
                {
                    query = string.Format(@"select mCore_Account.iMasterId,sName,{0} sEmail, iAccountType,sCode from {1}
                                where iAccountType in (5,6) and iStatus <>5 and {2}=@sUserName", sQuery, tableNames, sQuery);
                }
                else
                {
                    query = string.Format(@"select mCore_Account.iMasterId,sName,{0} sEmail, iAccountType,sCode from {1}
                                where iAccountType in (5,6) and iStatus <>5 and {2}=@sUserName and sPassword=@sPassword", sQuery, tableNames, sQuery);
                }
                cmd = m_db.GetSqlStringCommand(query);
                m_db.AddInParameter(cmd, "@sUserName", DbType.String, sUserName);
                if (bLogin)
                    m_db.AddInParameter(cmd, "@sPassword", DbType.String, password);
                // When several rows match, the last one read becomes the result.
                using (IDataReader sqlReader = m_db.ExecuteReader(cmd))
                {
                    while (sqlReader.Read())
                    {
                        oCustomer = new CustomerDetail();
                        oCustomer.CustomerId = Convert.ToInt32(sqlReader["iMasterId"]);
                        oCustomer.CustomerName = Convert.ToString(sqlReader["sName"]);
                        oCustomer.Email = Convert.ToString(sqlReader["sEMail"]);
                        oCustomer.AccountType = Convert.ToByte(sqlReader["iAccountType"]);
                        oCustomer.CustomerCode = sqlReader["sCode"].ToString();
                        oCustomer.CompanyName = sCompanyName;
                    }
                }                

                // The rights record is found through iPortalRights on muCore_Account_Details, and
                // its row supplies LoginUserId and SOVoucherType.
                query = string.Format("select iPortalRights from muCore_Account_Details where iMasterId = {0}", oCustomer.CustomerId);
                int iRightsId = Convert.ToInt32(m_db.ExecuteScalar(CommandType.Text,query));
                query = string.Format(" select iSalesOrderVoucher, iPrCreatedUser from muCore_PortalRights where iMasterId = {0} ", iRightsId);
                cmd = m_db.GetSqlStringCommand(query);
              
                IDataReader sqlReader2 = m_db.ExecuteReader(cmd);
                while (sqlReader2.Read())
                {
                    oCustomer.LoginUserId = Convert.ToInt32(sqlReader2["iPrCreatedUser"]);
                    oCustomer.SOVoucherType = Convert.ToInt32(sqlReader2["iSalesOrderVoucher"]);
                }
                sqlReader2.Close();
                if (bWriteLog) FConvert.LogFile("CustomerPostalAdmin.txt", "LoginCustomer() - > UserName :" + sUserName + " End at " + DateTime.Now.ToString());
            }
            catch (Exception ex)
            {
                FConvert.LogFile("CustomerPostalAdmin.txt", "LoginCustomer() throws exception for UserName : " + sUserName + " End at " + DateTime.Now.ToString() + " with Ërror :: " + ex.Message);
            }
            // Null means the user name was unknown, no row matched the password, or a step threw;
            // exceptions are only logged.
            return oCustomer;
        }

        /// <summary>
        /// Changes a portal password after checking the old one. Returns an empty string on success
        /// and a short message otherwise: an invalid old password, a failed update, or 'Error' on
        /// an exception.
        /// </summary>
        public string SaveChangePassword(string OldPassword,string NewPassword,int iCustomerId,int iCompanyId)
        {
            m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand cmd = null;

            using (m_dbCon = m_db.CreateConnection())
                try
                {
                    if (bWriteLog) FConvert.LogFile("CustomerPostalAdmin.txt", "SaveChangePassword() Called - >Start at " + DateTime.Now.ToString());
                    // The old password is encrypted and compared with the stored encrypted text,
                    // the same scheme LoginCustomer uses.
                    string passwordOld = Encryption.Encrypt(OldPassword.ToCharArray());
                    m_dbCon.Open();
                    m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);
                    string query = string.Empty;

                    string acGrp = "";
                    bool bSubLedger = IsSubLedger(iCompanyId);
                    if (bSubLedger)
                        acGrp = "muCore_SubLedger_Details";
                    else
                        acGrp = "muCore_Account_Details";

                    // The check runs inside the transaction, and the update below shares it, so
                    // both succeed together or are rolled back together.
                    query = string.Format("select count(*) from {0} where iMasterId={1} and sPassword='{2}' ", acGrp, iCustomerId, passwordOld);
                    cmd = m_db.GetSqlStringCommand(query);
                    byte count = Convert.ToByte(m_db.ExecuteScalar(cmd, m_Trans));
                    // On a match the encrypted new password is stored. Zero updated rows leads to
                    // a rollback, as does a failed check.
                    if (count > 0)
                    {
                        passwordOld = Encryption.Encrypt(NewPassword.ToCharArray());
                        query = string.Format(string.Format(@"update {0} set sPassword='{1}' 
                        where iMasterId={2}", acGrp, passwordOld,iCustomerId));
                        cmd = m_db.GetSqlStringCommand(query);
                        int iRows = m_db.ExecuteNonQuery(cmd, m_Trans);
                        if (iRows > 0)
                        {
                            m_Trans.Commit();
                            m_dbCon.Close();
                            return "";
                        }
                        m_Trans.Rollback();
                        m_dbCon.Close();
                        return "Error updating password Old Password";
                    }
                    m_Trans.Rollback();
                    m_dbCon.Close();
                    return "Invalid Old Password";
                }
                catch (Exception Ex)
                {
                    m_Trans.Rollback();
                    m_dbCon.Close();
                    FConvert.LogFile("CustomerPostalAdmin.txt", "Exception Updating end at " + DateTime.Now.ToString() + " Rollback with Exception " + Ex.Message);
                    return "Error";
                }
                finally
                {
                    if ((cmd != null) && (cmd.Connection != null) && (cmd.Connection.State == System.Data.ConnectionState.Open))
                        cmd.Connection.Close();

                    if (m_dbCon.State != ConnectionState.Closed) m_dbCon.Close();
                }
        }

        /// <summary>
        /// To Send Mail to Active Customers/Vendors/Storers
        /// </summary>
        /// <param name="objCustomer"></param>
        /// <returns></returns>
        public bool SendEMailToCustomer(Focus.Masters.DataStructs.CustomerDetail objCustomer, int iCompanyId, ref string strErrorMsg)
        {
            // Resends existing login details: it refreshes the e-mail on the central record,
            // decrypts the stored password and mails it with the account's templates. No password
            // is generated here.
            try
            {
             // Updates only an existing non-storer central row. It runs before the company
             // database is chosen because it points m_db at the database chosen by -2.
             UpdateEmailInFocus8Erp(objCustomer.Email, objCustomer.CustomerId, iCompanyId);
             m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
             DbCommand cmd = null;
             int iTemplateId = 0;
             int iHeaderTemplateId = 0;
             using (m_dbCon = m_db.CreateConnection())
                 try
                 {
                     if (bWriteLog) FConvert.LogFile("CustomerPostalAdmin.txt", "SendLoginDetailToCustomer() Called - > Customer Name :" + objCustomer.CustomerName + " Start at " + DateTime.Now.ToString());

                     m_dbCon.Open();

                     string query = string.Empty;
                     string sEmailHeader = string.Empty;

                     string sQuery = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};",FConvert.GetYearId(iCompanyId),
                         Convert.ToInt32(Focus.TranSettings.DataStructs.PreferenceCategories.Miscelleneous), Convert.ToInt32(Focus.TranSettings.DataStructs.Miscelleneous.StorePortalEmailinCompanyMaster));
                     bool bPortalEmail = Convert.ToBoolean(m_db.ExecuteScalar(CommandType.Text, sQuery));

                     if (bPortalEmail)
                         sEmailHeader = "sPortalEMail";
                     else
                         sEmailHeader = "sEMail";

                     bool bSubLedger = IsSubLedger(iCompanyId);
                     string acGrp = "";
                     if (bSubLedger)
                     {
                         acGrp = "muCore_SubLedger_Details";
                     }
                     else
                     {
                         acGrp = "muCore_Account_Details";
                     }
                     // Storers (AccountType 0) are read from muWms_Storer through its sPortalEmail
                     // column.
                     if (objCustomer.AccountType == 0)
                     {
                         acGrp = "muWms_Storer";
                         sEmailHeader = "sPortalEmail";
                     }

                     query = string.Format(@"select sPassword from {0} where iMasterId={1} and {2}=@sEmail ", acGrp, objCustomer.CustomerId, sEmailHeader);
                     cmd = m_db.GetSqlStringCommand(query);
                     m_db.AddInParameter(cmd, "@sEmail", DbType.String, objCustomer.Email);
                     string sPassword = Convert.ToString(m_db.ExecuteScalar(cmd));
                     // The decrypted password is placed on objCustomer so that the template fields
                     // and the plain message can show it.
                     string sPass = Encryption.Decrypt(sPassword);
                     objCustomer.Password = sPass;
                     // Template ids come from the account's portal rights record; storers keep 0
                     // and 0 and get the plain-text message.
                     if (objCustomer.AccountType != 0)
                     {
                         query = string.Format("select iPortalRights from muCore_Account_Details where iMasterId = {0}", objCustomer.CustomerId);
                         cmd = m_db.GetSqlStringCommand(query);
                         int iRightsId = Convert.ToInt32(m_db.ExecuteScalar(cmd));
                         query = string.Format("select iEmailHeaderTemplate, iEmailTemplate from muCore_PortalRights where iMasterId = {0}", iRightsId);

                         cmd = m_db.GetSqlStringCommand(query);

                         IDataReader sqlReader = m_db.ExecuteReader(cmd);
                         while (sqlReader.Read())
                         {
                             iTemplateId = Convert.ToInt32(sqlReader["iEmailTemplate"]);
                             iHeaderTemplateId = Convert.ToInt32(sqlReader["iEmailHeaderTemplate"]);
                         }
                         sqlReader.Close();
                     }
                     bool bResult = SendEmailWithTemplate(objCustomer,iCompanyId, ref strErrorMsg, iTemplateId, iHeaderTemplateId);

                     // The send result decides the return value, and any error text arrives from
                     // SendEmailWithTemplate through strErrorMsg.
                     if (!bResult) return false;
                     return true;
                 }
                 catch (Exception Ex)
                 {                     
                     m_Trans.Rollback();
                     m_dbCon.Close();
                     FConvert.LogFile("CustomerPostalAdmin.txt", "Exception Updating Customer for :" + objCustomer.CustomerName + " end at " + DateTime.Now.ToString() + " Rollback with Exception " + Ex.Message);
                     return false;
                 }
                 finally
                 {
                     if ((cmd != null) && (cmd.Connection != null) && (cmd.Connection.State == System.Data.ConnectionState.Open))
                         cmd.Connection.Close();

                     if (m_dbCon.State != ConnectionState.Closed) m_dbCon.Close();
                 }
            }
            catch (Exception Ex)
            {
                // The outer catch turns exceptions from the central update or the connection setup
                // into strErrorMsg and false.
                strErrorMsg = Ex.Message;
                return false;
            }
        }

        #region GetPortalAdminDetails
        /// <summary>
        /// To get portal admin details for Customer Admin Portal
        /// </summary>
        /// <param name="iCompanyId"></param>
        /// <param name="strErrorMsg"></param>
        /// <returns></returns>
        public Focus.Masters.DataStructs.PortalAdminDetails GetPortalAdminDetails(int iCompanyId, ref string strErrorMsg, int iLanguageId)
        {
            // Collects what the portal admin screen shows: the saved settings row, every customer,
            // vendor and storer that can be enabled, and the voucher fields offered for the
            // sales-order number and the two status fields. Returns null, with strErrorMsg set, on
            // any exception.
            try
            {
                Focus.Masters.DataStructs.PortalAdminDetails oPortalAdmin = new Focus.Masters.DataStructs.PortalAdminDetails();
                string query = string.Empty;

                if (m_db == null)
                {
                    m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                }

                // IsNull supplies 0 and empty text as defaults. With no settings row the object
                // keeps its own defaults, and with several rows the last one read wins.
                query = string.Format("Select IsNull(bUpdateSOStatus,0) bUpdateSOStatus, IsNull(iSONOFieldId,0) iSONOFieldId, IsNull(iStatus1FieldId,0) iStatus1FieldId,\r\n                                                    IsNull(iStatus2FieldId,0) iStatus2FieldId, IsNull(sStorerPortalLink,'') sStorerPortalLink, isNull(iShipToFieldId,0) iShipToFieldId from cCore_PortalDetails");
                IDataReader sqlReader = m_db.ExecuteReader(System.Data.CommandType.Text, query);
                while (sqlReader.Read())
                {
                    oPortalAdmin.UpdateSOStatus = Convert.ToBoolean(sqlReader["bUpdateSOStatus"]);
                    oPortalAdmin.SONOFieldId = Convert.ToInt32(sqlReader["iSONOFieldId"]);
                    oPortalAdmin.Status1FieldID = Convert.ToInt32(sqlReader["iStatus1FieldId"]);
                    oPortalAdmin.Status2FieldID = Convert.ToInt32(sqlReader["iStatus2FieldId"]);
                    oPortalAdmin.StorerPortalLink = sqlReader["sStorerPortalLink"].ToString();
                    oPortalAdmin.ShipToFieldID = Convert.ToInt32(sqlReader["iShipToFieldId"]);
                }
                sqlReader.Close();

                string sQuery = string.Empty;

                sQuery = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId),
                    Convert.ToInt32(Focus.TranSettings.DataStructs.PreferenceCategories.Miscelleneous), Convert.ToInt32(Focus.TranSettings.DataStructs.Miscelleneous.StorePortalEmailinCompanyMaster));
                bool bPortalEmail = Convert.ToBoolean(m_db.ExecuteScalar(CommandType.Text, sQuery));

                List<Focus.Masters.DataStructs.CustomerDetail> objCustomerList = new List<Focus.Masters.DataStructs.CustomerDetail>();

                if (m_db == null)
                {
                    m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                }

                bool bSubLedger = IsSubLedger(iCompanyId);
                DbCommand cmd = null;
                // The procedure runs twice with iMasterId 0, first for customers (bIsVendor 0) and
                // then for vendors (bIsVendor 1). Unlike GetCustomerDetails, it also reads the
                // account type, which later decides the mail wording.
                cmd = m_db.GetStoredProcCommand("pCore_GetCustomerDetails");
                m_db.AddInParameter(cmd, "@iMasterId", DbType.Int32, 0);
                m_db.AddInParameter(cmd, "@bIsVendor", DbType.Boolean, 0);
                m_db.AddInParameter(cmd, "@bPortalEmail", DbType.Boolean, bPortalEmail ? 1 : 0);
                m_db.AddInParameter(cmd, "@bSubLedger", DbType.Boolean, bSubLedger ? 1 : 0);

                using (sqlReader = m_db.ExecuteReader(cmd))
                {
                    CustomerDetail objDetail = null;
                    while (sqlReader.Read())
                    {
                        objDetail = new CustomerDetail();
                        objDetail.Select = Convert.ToBoolean(sqlReader["select"]);
                        objDetail.CustomerId = Convert.ToInt32(sqlReader["iMasterId"]);
                        objDetail.CustomerName = Convert.ToString(sqlReader["sName"]);
                        objDetail.Email = Convert.ToString(sqlReader["sEmail"]);
                        objDetail.Password = Convert.ToString(sqlReader["sPassword"]);
                        objDetail.IsPasswordgenerated = (objDetail.Password.Length > 0);
                        objDetail.CustomerCode = Convert.ToString(sqlReader["sCode"]);
                        objDetail.AccountType = Convert.ToByte(sqlReader["iAccountType"]);

                        objCustomerList.Add(objDetail);
                    }
                }
                cmd = null;
                cmd = m_db.GetStoredProcCommand("pCore_GetCustomerDetails");
                m_db.AddInParameter(cmd, "@iMasterId", DbType.Int32, 0);
                m_db.AddInParameter(cmd, "@bIsVendor", DbType.Boolean, 1);
                m_db.AddInParameter(cmd, "@bPortalEmail", DbType.Boolean, bPortalEmail ? 1 : 0);
                m_db.AddInParameter(cmd, "@bSubLedger", DbType.Boolean, bSubLedger ? 1 : 0);

                using (sqlReader = m_db.ExecuteReader(cmd))
                {
                    CustomerDetail objDetail = null;
                    while (sqlReader.Read())
                    {
                        objDetail = new CustomerDetail();
                        objDetail.Select = Convert.ToBoolean(sqlReader["select"]);
                        objDetail.CustomerId = Convert.ToInt32(sqlReader["iMasterId"]);
                        objDetail.CustomerName = Convert.ToString(sqlReader["sName"]);
                        objDetail.Email = Convert.ToString(sqlReader["sEmail"]);
                        objDetail.Password = Convert.ToString(sqlReader["sPassword"]);
                        objDetail.IsPasswordgenerated = (objDetail.Password.Length > 0);
                        objDetail.CustomerCode = Convert.ToString(sqlReader["sCode"]);
                        objDetail.AccountType = Convert.ToByte(sqlReader["iAccountType"]);

                        objCustomerList.Add(objDetail);
                    }
                }

                // Storers are appended last from GetStorerDetail with id 0, which applies no group
                // filter; its errors land in strErrorMsg without stopping this method.
                objCustomerList.AddRange(GetStorerDetail(0, ref strErrorMsg, iCompanyId));

                oPortalAdmin.CustomerDetails = objCustomerList.ToArray();
                List<int> objBaseVouchers = new List<int>();
                // A base voucher id is kept when BaseVoucherId & Voucher equals SalesOrder, that
                // is, when the bits selected by the Voucher class value match the SalesOrder class
                // value.
                query = string.Format(" Select BaseVoucherId from vmCore_Links_{0}  where BaseVoucherId&{2} = {1}", FConvert.GetYearId(iCompanyId), (int)Focus.Common.DataStructs.VoucherClasses.SalesOrder, (int)Focus.Common.DataStructs.VoucherClasses.Voucher);
                cmd = m_db.GetSqlStringCommand(query);
                sqlReader = m_db.ExecuteReader(cmd);
                while(sqlReader.Read())
                {
                    objBaseVouchers.Add(Convert.ToInt32(sqlReader["BaseVoucherId"]));
                }
                sqlReader.Close();
                // The ids form an IN list such as '(6,12)'. With no ids the list is '()', which
                // SQL Server rejects, so the method ends in its catch and returns null.
                string strVoucherType = string.Format("({0})", string.Join(",", objBaseVouchers.ToArray()));
                List<Focus.Common.DataStructs.IdNamePair> lisSONoFields = new List<Focus.Common.DataStructs.IdNamePair>();
                // Each choice list starts with an entry of id 0 and an empty name, which stands
                // for no field chosen.
                lisSONoFields.Add(new Focus.Common.DataStructs.IdNamePair() { ID = 0, Name = "" });

                // Keeps the header fields shared by all listed voucher types: a field survives
                // only when its row count reaches the number of distinct types. With types 6 and
                // 12, a field present in both (count 2) is kept and one present only in 6 (count
                // 1) is dropped. iUniqueId becomes the field id.
                query = string.Format("select Distinct sFieldName, iUniqueId iFieldId from cCore_Vouchers_{0} a Join\r\n                                    cCore_VoucherFields_{0} b On b.iVoucherType = a.iVoucherType\r\n                                    Where a.iVoucherType in {1} and bHeader = 1\r\n                                    Group By iUniqueId, sFieldName\r\n                                    Having count(sFieldName)>=(Select count(distinct  iVoucherType) \r\n                                    from cCore_Vouchers_{0} where iVoucherType in {1})", FConvert.GetYearId(iCompanyId), strVoucherType, (int)Focus.Common.DataStructs.VoucherClasses.Voucher);
                sqlReader = m_db.ExecuteReader(CommandType.Text,query);
                while (sqlReader.Read())
                {
                    Focus.Common.DataStructs.IdNamePair idNamePair = new Focus.Common.DataStructs.IdNamePair();
                    idNamePair.Name = Convert.ToString(sqlReader["sFieldName"]);
                    idNamePair.ID = Convert.ToInt32(sqlReader["iFieldId"]);
                    lisSONoFields.Add(idNamePair);
                }
                sqlReader.Close();
                oPortalAdmin.SONoFields = lisSONoFields;
                // With sales-order status updates on, both status lists cover the sales-order
                // types plus the RecurringInvoice class. Status 1 takes header fields (bHeader 1)
                // and status 2 takes body fields (bHeader 0).
                if (oPortalAdmin.UpdateSOStatus)
                {
                    List<Focus.Common.DataStructs.IdNamePair> lisStatus1Fields = new List<Focus.Common.DataStructs.IdNamePair>();
                    lisStatus1Fields.Add(new Focus.Common.DataStructs.IdNamePair() { ID = 0, Name = "" });
                    query = string.Format("select Distinct sFieldName, iUniqueId iFieldId from cCore_Vouchers_{0} a Join\r\n                                    cCore_VoucherFields_{0} b On b.iVoucherType = a.iVoucherType\r\n                                    Where a.iVoucherType in ({1},{3}) and bHeader = 1\r\n                                    Group By iUniqueId, sFieldName\r\n                                    Having count(sFieldName)>=(Select count(distinct  iVoucherType) \r\n                                    from cCore_Vouchers_{0} where iVoucherType in ({1},{3}))", FConvert.GetYearId(iCompanyId), string.Join(",", objBaseVouchers.ToArray()), (int)Focus.Common.DataStructs.VoucherClasses.Voucher, (int)Focus.Common.DataStructs.VoucherClasses.RecurringInvoice);
                    sqlReader = m_db.ExecuteReader(CommandType.Text, query);
                    while (sqlReader.Read())
                    {
                        Focus.Common.DataStructs.IdNamePair idNamePair = new Focus.Common.DataStructs.IdNamePair();
                        idNamePair.Name = Convert.ToString(sqlReader["sFieldName"]);
                        idNamePair.ID = Convert.ToInt32(sqlReader["iFieldId"]);
                        lisStatus1Fields.Add(idNamePair);
                    }
                    sqlReader.Close();
                    oPortalAdmin.Status1Fields = lisStatus1Fields;

                    lisStatus1Fields = new List<Focus.Common.DataStructs.IdNamePair>();
                    lisStatus1Fields.Add(new Focus.Common.DataStructs.IdNamePair() { ID = 0, Name = "" });
                    query = string.Format("select Distinct sFieldName, iUniqueId iFieldId from cCore_Vouchers_{0} a Join\r\n                                    cCore_VoucherFields_{0} b On b.iVoucherType = a.iVoucherType\r\n                                    Where a.iVoucherType in ({1},{3}) and bHeader = 0\r\n                                    Group By iUniqueId, sFieldName\r\n                                    Having count(sFieldName)>=(Select count(distinct  iVoucherType) \r\n                                    from cCore_Vouchers_{0} where iVoucherType in ({1},{3}))", FConvert.GetYearId(iCompanyId), string.Join(",", objBaseVouchers.ToArray()), (int)Focus.Common.DataStructs.VoucherClasses.Voucher, (int)Focus.Common.DataStructs.VoucherClasses.RecurringInvoice);
                    sqlReader = m_db.ExecuteReader(CommandType.Text, query);
                    while (sqlReader.Read())
                    {
                        Focus.Common.DataStructs.IdNamePair idNamePair = new Focus.Common.DataStructs.IdNamePair();
                        idNamePair.Name = Convert.ToString(sqlReader["sFieldName"]);
                        idNamePair.ID = Convert.ToInt32(sqlReader["iFieldId"]);
                        lisStatus1Fields.Add(idNamePair);
                    }
                    oPortalAdmin.Status2Fields = lisStatus1Fields;
                }
                else
                {
                    // Otherwise status 1 reuses the SO-number list object itself, and status 2
                    // lists the body fields of the sales-order types alone.
                    oPortalAdmin.Status1Fields = lisSONoFields;
                    List<Focus.Common.DataStructs.IdNamePair> lisStatus2Fields = new List<Focus.Common.DataStructs.IdNamePair>();
                    lisStatus2Fields.Add(new Focus.Common.DataStructs.IdNamePair() { ID = 0, Name = "" });
                    query = string.Format("select Distinct sFieldName, iUniqueId iFieldId from cCore_Vouchers_{0} a Join\r\n                                    cCore_VoucherFields_{0} b On b.iVoucherType = a.iVoucherType\r\n                                    Where a.iVoucherType in ({1}) and bHeader = 0\r\n                                    Group By iUniqueId, sFieldName\r\n                                    Having count(sFieldName)>=(Select count(distinct  iVoucherType) \r\n                                    from cCore_Vouchers_{0} where iVoucherType in ({1}))", FConvert.GetYearId(iCompanyId), string.Join(",", objBaseVouchers.ToArray()), (int)Focus.Common.DataStructs.VoucherClasses.Voucher);
                    sqlReader = m_db.ExecuteReader(CommandType.Text, query);
                    while (sqlReader.Read())
                    {
                        Focus.Common.DataStructs.IdNamePair idNamePair = new Focus.Common.DataStructs.IdNamePair();
                        idNamePair.Name = Convert.ToString(sqlReader["sFieldName"]);
                        idNamePair.ID = Convert.ToInt32(sqlReader["iFieldId"]);
                        lisStatus2Fields.Add(idNamePair);
                    }
                    oPortalAdmin.Status2Fields = lisStatus2Fields;
                }
                sqlReader.Close();
                return oPortalAdmin;
            }
            catch (Exception Ex)
            {
                strErrorMsg = Ex.Message;
                return null;
            }
        }
        #endregion

        #region MasterGroupFilterCondition
        /// <summary>
        /// Expands a master id into a comma list of its leaf members. For a group, that is every
        /// descendant in tree 0 with bGroup 0; for a leaf, it is the id itself.
        /// </summary>
        private string MasterGroupFilterCondition(int iMasterTypeId, int iMasterId)
        {
            Focus.Common.DataStructs.IdNamePair idMaster = null;
            DbCommand cmd = null;
            IDataReader sqlReader = null;
            string sCommandText = string.Empty;
            string sMasterQueryString = string.Empty;

            // cCore_MasterDef supplies the view name as 'vr' + module + '_' + master name for the
            // master type; the last row read wins.
            sCommandText = string.Format(@"SELECT 'vr'+sModule+'_'+sMasterName[sMasterName], iMasterTypeId FROM  
                                                cCore_MasterDef where iMasterTypeId={0} ", iMasterTypeId);
            cmd = m_db.GetSqlStringCommand(sCommandText);
            sqlReader = m_db.ExecuteReader(cmd);
            idMaster = new Common.DataStructs.IdNamePair();
            while (sqlReader.Read())
            {
                idMaster.ID = Convert.ToInt32(sqlReader["iMasterTypeId"]);
                idMaster.Name = Convert.ToString(sqlReader["sMasterName"]);
            }
            sqlReader.Close();
            // The recursive CTE starts from iMasterId in tree 0, repeatedly adds the rows whose
            // parent is already collected, and keeps the leaves. For group 10 holding leaf 11 and
            // subgroup 12, which holds leaf 13, the result is 11 and 13.
            sCommandText = string.Format(@"WITH RecursionCTE (iMasterId, iParentId, bGroup) 
                AS 
                (   SELECT iMasterId, iParentId, bGroup
                    FROM {0}
                    WHERE iMasterId = {1} AND iTreeId = 0
                    UNION ALL 
                    SELECT R1.iMasterId, R1.iParentId, R1.bGroup
                    FROM {0} AS R1
                    JOIN RecursionCTE AS R2 ON R1.iParentId = R2.iMasterId
                )SELECT iMasterId 
                 FROM RecursionCTE WHERE bGroup = 0 ", idMaster.Name, iMasterId);
            cmd = m_db.GetSqlStringCommand(sCommandText);
            sqlReader = m_db.ExecuteReader(cmd);
            List<string> iGroupIds = new List<string>();
            while (sqlReader.Read())
            {
                iGroupIds.Add(Convert.ToString(sqlReader["iMasterId"]));
            }
            sqlReader.Close();
            // When no rows come back, for example for an id missing from tree 0, the id itself is
            // used, so the list is never empty.
            if (iGroupIds.Count == 0)
            {
                iGroupIds.Add(iMasterId.ToString());
            }
            // Joined without spaces, for example '11,13'.
            sMasterQueryString = string.Join(",", iGroupIds.ToArray<string>());
            return sMasterQueryString;
        }
        #endregion

        #region GetStorerDetail
        /// <summary>
        /// Lists non-group storers with a non-blank portal e-mail as CustomerDetail rows with
        /// AccountType 0, optionally limited to the leaves under a storer group. Errors go to
        /// strErrorMsg, and the rows read so far are returned.
        /// </summary>
        public List<Focus.Masters.DataStructs.CustomerDetail> GetStorerDetail(int iStorerId, ref string strErrorMsg, int iCompanyId)
        {
            if (m_db == null)
                m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId); 
            List<Focus.Masters.DataStructs.CustomerDetail> objCustomerList = new List<Focus.Masters.DataStructs.CustomerDetail>();
            try
            {
                string sFilterClause = "";
                // An id above 0 joins the storers to the leaf list from
                // MasterGroupFilterCondition, split into a table; 0 or less lists every storer.
                if (iStorerId > 0)
                {
                    string sMasterGroup = MasterGroupFilterCondition((int)Common.DataStructs.Modules.Storer, iStorerId);
                    sFilterClause = string.Format(@" Inner Join fCore_fnDStringToTable('{0}',',') dataTable On dataTable.value =s.iMasterId ", sMasterGroup);
                }
                // len(lTrim(...)) > 0 drops storers whose portal e-mail is null, empty or only
                // spaces.
                string sQuery = string.Format(
                    @" select isnull(s.bAllowStorerPortal,0) as [select], St.iMasterId,St.sName,   
         IsNull(s.sPortalEmail,'''')  sEmail,  
         isnull(s.sPassword,'''')sPassword, St.sCode 
         from  muWms_Storer s Inner Join mWms_Storer St on St.iMasterId = s.iMasterId  {0}
         where St.bGroup =0          
         and len(lTrim(s.sPortalEmail)) > 0   ", sFilterClause);
                DbCommand cmd = m_db.GetSqlStringCommand(sQuery);
                using (IDataReader sqlReader = m_db.ExecuteReader(cmd))
                {
                    Focus.Masters.DataStructs.CustomerDetail objDetail = null;
                    while (sqlReader.Read())
                    {
                        objDetail = new Focus.Masters.DataStructs.CustomerDetail();
                        objDetail.Select = Convert.ToBoolean(sqlReader["select"]);
                        objDetail.CustomerId = Convert.ToInt32(sqlReader["iMasterId"]);
                        objDetail.CustomerName = Convert.ToString(sqlReader["sName"]);
                        objDetail.Email = Convert.ToString(sqlReader["sEmail"]);
                        objDetail.Password = Convert.ToString(sqlReader["sPassword"]);
                        objDetail.IsPasswordgenerated = (objDetail.Password.Length > 0);
                        objDetail.CustomerCode = Convert.ToString(sqlReader["sCode"]);
                        // AccountType 0 is how the other methods in this class recognise a storer.
                        objDetail.AccountType = 0;
                        objCustomerList.Add(objDetail);
                    }
                }
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
            }
            finally
            {
            }
            return objCustomerList;
        }
        #endregion

        #region GetTemplateFieldsWithData
        /// <summary>
        /// To get tabular format of Template Filelds with data
        /// </summary>
        /// <param name="iCompanyId"></param>
        /// <param name="iErrorNo"></param>
        /// <param name="strErrorMsg"></param>
        /// <param name="objCustomer"></param>
        /// <param name="strUrl"></param>
        /// <returns></returns>
        public List<Focus.Common.DataStructs.HeaderGroup> GetTemplateFieldsWithData(int iCompanyId, ref int iErrorNo, ref string strErrorMsg,
            Focus.Masters.DataStructs.CustomerDetail objCustomer, string strUrl)
        {
            // Builds the named values a mail template is filled from. A 'Login Details' group
            // holds the account code, name, user name (the e-mail), plain password and portal URL,
            // and a 'Company Details' group follows when GetCompanyData succeeds. On error
            // iErrorNo is -1 and the groups built so far are returned.
            List<Focus.Common.DataStructs.HeaderGroup> lisHeaderMaster = new List<Focus.Common.DataStructs.HeaderGroup>();
            DbConnection con = null;
            try
            {
                m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                con = m_db.CreateConnection();
                con.Open();

                List<object> lisCode = new List<object>();
                List<object> lisName = new List<object>();
                List<object> lisEmail = new List<object>();
                List<object> lisPass = new List<object>();
                List<object> lisUrl = new List<object>();

                // Each field carries a one-element value array. A null code, name or e-mail throws
                // here and ends in the catch.
                lisCode.Add(objCustomer.CustomerCode.ToString());
                lisName.Add(objCustomer.CustomerName.ToString());
                lisEmail.Add(objCustomer.Email.ToString());
                lisPass.Add(objCustomer.Password);
                lisUrl.Add(strUrl);

                List<Focus.Common.DataStructs.TemplateFields> lisFieldList = new List<Focus.Common.DataStructs.TemplateFields>();
                lisFieldList.Add(new Focus.Common.DataStructs.TemplateFields() { Name = "AccountCode", Values = lisCode.ToArray() });
                lisFieldList.Add(new Focus.Common.DataStructs.TemplateFields() { Name = "AccountName", Values = lisName.ToArray() });
                lisFieldList.Add(new Focus.Common.DataStructs.TemplateFields() { Name = "UserName", Values = lisEmail.ToArray() });
                lisFieldList.Add(new Focus.Common.DataStructs.TemplateFields() { Name = "Password", Values = lisPass.ToArray() });
                lisFieldList.Add(new Focus.Common.DataStructs.TemplateFields() { Name = "URL", Values = lisUrl.ToArray() });


                Focus.Common.DataStructs.HeaderGroup obj = new Focus.Common.DataStructs.HeaderGroup() { GroupName = "Login Details", Fields = lisFieldList.ToArray() };
                lisHeaderMaster.Add(obj);

                // GetCompanyData reuses m_db, which this method set to the company database at its
                // start.
                obj = GetCompanyData(iCompanyId);
                if (obj != null)
                    lisHeaderMaster.Add(obj);

                return lisHeaderMaster;
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.Message;
                return lisHeaderMaster;
            }
            finally
            {
                if (con != null) con.Close();
            }
        }
        #endregion

        #region GetCompayData
        /// <summary>
        /// Reads the company's details for the current year into a 'Company Details' group, with
        /// one value per row returned in each field's array. Any exception yields null, which
        /// callers treat as having no company group.
        /// </summary>
        private Focus.Common.DataStructs.HeaderGroup GetCompanyData(int iCompanyId)
        {
            List<string> templatename = new List<string>();
            DbCommand cmd = null;
            try
            {
                if (m_db == null)
                {
                    m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                }
                List<object> lisCompanyName = new List<object>();
                List<object> lisCompanyCode = new List<object>();
                List<object> lisAccountingDate = new List<object>();
                List<object> lisAddress1 = new List<object>();
                List<object> lisAddress2 = new List<object>();
                List<object> lisCity = new List<object>();
                List<object> lisZipCode = new List<object>();
                List<object> lisCountry = new List<object>();
                List<object> lisPhoneNo = new List<object>();
                List<object> lisMobileNo = new List<object>();
                List<object> lisFax = new List<object>();
                List<object> lisTaxRegistrationNo = new List<object>();
                List<object> lisExciseRegistrationNo = new List<object>();

                // dbo.IntToDate turns the stored accounting date into a date before it is
                // converted to text, and the row is picked by the year id from FConvert.GetYearId.
                string qry = string.Format("select sCompanyName sCompanyName,sCompanyCode sCompanyCode,dbo.IntToDate(iAccountingDate) iAccountingDate,sAddress1 ,sAddress2 ,sCity ,sZipCode ,\r\n                                                            sCountry ,sPhoneNo1 ,sPhoneNo2 ,sFax ,sTaxRegistrationNumber ,sExciseRegistrationNumber from  dbo.tCore_Company_Details With (ReadUncommitted) \r\n                                                    join mCore_Company  With (ReadUncommitted) on mCore_Company.iCompanyId=tCore_Company_Details.iCompanyId where iYearId=" + FConvert.GetYearId(iCompanyId));

                cmd = m_db.GetSqlStringCommand(qry);
                using (IDataReader sqlReader = m_db.ExecuteReader(cmd))
                {
                    while (sqlReader.Read())
                    {
                        lisCompanyName.Add(Convert.ToString(sqlReader["sCompanyName"]));
                        lisCompanyCode.Add(Convert.ToString(sqlReader["sCompanyCode"]));
                        lisAccountingDate.Add(Convert.ToString(sqlReader["iAccountingDate"]));
                        lisAddress1.Add(Convert.ToString(sqlReader["sAddress1"]));
                        lisAddress2.Add(Convert.ToString(sqlReader["sAddress2"]));
                        lisCity.Add(Convert.ToString(sqlReader["sCity"]));
                        lisZipCode.Add(Convert.ToString(sqlReader["sZipCode"]));
                        lisCountry.Add(Convert.ToString(sqlReader["sCountry"]));
                        lisPhoneNo.Add(Convert.ToString(sqlReader["sPhoneNo1"]));
                        lisMobileNo.Add(Convert.ToString(sqlReader["sPhoneNo2"]));
                        lisFax.Add(Convert.ToString(sqlReader["sFax"]));
                        lisTaxRegistrationNo.Add(Convert.ToString(sqlReader["sTaxRegistrationNumber"]));
                        lisExciseRegistrationNo.Add(Convert.ToString(sqlReader["sExciseRegistrationNumber"]));
                    }
                    sqlReader.Close();
                }
                List<Focus.Common.DataStructs.TemplateFields> lisFieldList = new List<Focus.Common.DataStructs.TemplateFields>();

                lisFieldList.Add(new Focus.Common.DataStructs.TemplateFields() { Name = "Company Name", Values = lisCompanyName.ToArray() });
                lisFieldList.Add(new Focus.Common.DataStructs.TemplateFields() { Name = "Company Code", Values = lisCompanyCode.ToArray() });
                lisFieldList.Add(new Focus.Common.DataStructs.TemplateFields() { Name = "Accounting Date", Values = lisAccountingDate.ToArray() });
                lisFieldList.Add(new Focus.Common.DataStructs.TemplateFields() { Name = "Address1", Values = lisAddress1.ToArray() });
                lisFieldList.Add(new Focus.Common.DataStructs.TemplateFields() { Name = "Address2", Values = lisAddress2.ToArray() });
                lisFieldList.Add(new Focus.Common.DataStructs.TemplateFields() { Name = "City", Values = lisCity.ToArray() });
                lisFieldList.Add(new Focus.Common.DataStructs.TemplateFields() { Name = "Zip Code", Values = lisZipCode.ToArray() });
                lisFieldList.Add(new Focus.Common.DataStructs.TemplateFields() { Name = "Country", Values = lisCountry.ToArray() });
                lisFieldList.Add(new Focus.Common.DataStructs.TemplateFields() { Name = "Phone No1", Values = lisPhoneNo.ToArray() });
                lisFieldList.Add(new Focus.Common.DataStructs.TemplateFields() { Name = "Phone No2", Values = lisMobileNo.ToArray() });
                lisFieldList.Add(new Focus.Common.DataStructs.TemplateFields() { Name = "Fax", Values = lisFax.ToArray() });
                lisFieldList.Add(new Focus.Common.DataStructs.TemplateFields() { Name = "Tax Registration Number", Values = lisTaxRegistrationNo.ToArray() });
                lisFieldList.Add(new Focus.Common.DataStructs.TemplateFields() { Name = "Excise Registration Number", Values = lisExciseRegistrationNo.ToArray() });

                Focus.Common.DataStructs.HeaderGroup objCompany = new Focus.Common.DataStructs.HeaderGroup() { GroupName = "Company Details", Fields = lisFieldList.ToArray() };
                return objCompany;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if ((cmd != null) && (cmd.Connection != null) && (cmd.Connection.State == System.Data.ConnectionState.Open))
                    cmd.Connection.Close();
            }
        }
        #endregion

        #region SendEmailFromAccount
        /// <summary>
        /// Issues first-time credentials to one customer or vendor. If a password is already stored
        /// it does nothing and returns true. Otherwise it generates one, stores it encrypted,
        /// refreshes the central record and mails the plain password through the account's
        /// templates.
        /// </summary>
        public bool SendEmailFromAccount(Focus.Masters.DataStructs.CustomerDetail objCustomer, int iCompanyId, ref string strErrorMsg)
        {
            // Refreshes an existing central row's e-mail and sets its status to 1 before the
            // company database is chosen.
            UpdateEmailInFocus8Erp(objCustomer.Email, objCustomer.CustomerId, iCompanyId);
            m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand cmd = null;

            using (m_dbCon = m_db.CreateConnection())
                try
                {
                    if (bWriteLog) FConvert.LogFile("CustomerPortalAdmin.txt", "SendEmailFromAccount() Called - > Customer Name :" + objCustomer.CustomerName + " Start at " + DateTime.Now.ToString());

                    m_dbCon.Open();
                    string query = string.Empty;
                    int iTemplateId = 0;
                    int iHeaderTemplateId = 0;
                    string sEmailHeader = string.Empty;

                    string sQuery = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId),
                        Convert.ToInt32(Focus.TranSettings.DataStructs.PreferenceCategories.Miscelleneous), Convert.ToInt32(Focus.TranSettings.DataStructs.Miscelleneous.StorePortalEmailinCompanyMaster));
                    bool bPortalEmail = Convert.ToBoolean(m_db.ExecuteScalar(CommandType.Text, sQuery));

                    if (bPortalEmail)
                        sEmailHeader = "sPortalEMail";
                    else
                        sEmailHeader = "sEMail";


                    bool bSubLedger = IsSubLedger(iCompanyId);
                    string acGrp = "";
                    if (bSubLedger)
                    {
                        acGrp = "muCore_SubLedger_Details";
                    }
                    else
                    {
                        acGrp = "muCore_Account_Details";
                    }

                    query = string.Format(@"select sPassword from {0} where iMasterId={1} and {2}=@sEmail ", acGrp, objCustomer.CustomerId, sEmailHeader);
                    cmd = m_db.GetSqlStringCommand(query);
                    m_db.AddInParameter(cmd, "@sEmail", DbType.String, objCustomer.Email);
                    string sPassword = Convert.ToString(m_db.ExecuteScalar(cmd));

                    // The early return sends no mail to accounts that already have credentials;
                    // SendEMailToCustomer is the method that resends them.
                    if (sPassword.Length > 0)
                    {
                        return true;
                    }
                    // Template ids are read from the linked rights record before the new password
                    // is made, so a failure here leaves the account unchanged.
                    query = string.Format("select iPortalRights from muCore_Account_Details where iMasterId = {0}", objCustomer.CustomerId);
                    cmd = m_db.GetSqlStringCommand(query);
                    int iRightsId = Convert.ToInt32(m_db.ExecuteScalar(cmd));
                    query = string.Format("select iEmailHeaderTemplate, iEmailTemplate from muCore_PortalRights where iMasterId = {0}", iRightsId);

                    cmd = m_db.GetSqlStringCommand(query);

                    IDataReader sqlReader = m_db.ExecuteReader(cmd);
                    while (sqlReader.Read())
                    {
                        iTemplateId = Convert.ToInt32(sqlReader["iEmailTemplate"]);
                        iHeaderTemplateId = Convert.ToInt32(sqlReader["iEmailHeaderTemplate"]);
                    }

                    string sPass = CreatePassword(GetGuId(), objCustomer.CustomerName);
                    string sPass1 = Encryption.Encrypt(sPass.ToCharArray());
                    objCustomer.Password = sPass;
                    if (bWriteLog) FConvert.LogFile("CustomerPortalAdmin.txt", "SendEmailFromAccount() Updating Customer Details for :" + objCustomer.CustomerName + " Start at " + DateTime.Now.ToString());

                    // This update runs outside any transaction, so the password stays stored even
                    // if the mail later fails.
                    query = string.Format(string.Format(@"
                         update {0} set sPassword='{1}' where iMasterId={2}", acGrp, sPass1, objCustomer.CustomerId));

                    cmd = m_db.GetSqlStringCommand(query);
                    int iresult = m_db.ExecuteNonQuery(cmd);

                    // The central upsert runs before mailing and replaces m_db and m_dbCon.
                    SaveCustomerDetailToFocus8Erp(objCustomer, iCompanyId);

                    m_dbCon.Close();
                    // SendEmailWithTemplate selects the company database itself, so the m_db
                    // change above does not affect it.
                    bool bResult = SendEmailWithTemplate(objCustomer, iCompanyId, ref strErrorMsg, iTemplateId, iHeaderTemplateId);
                    if (!bResult) return false;

                    if (bWriteLog) FConvert.LogFile("CustomerPortalAdmin.txt", "Send EMail to Customer for :" + objCustomer.CustomerName + " End at " + DateTime.Now.ToString());
                    return true;
                }
                catch (Exception Ex)
                {
                    m_dbCon.Close();
                    if (bWriteLog) FConvert.LogFile("CustomerPortalAdmin.txt", "Exception Updating Customer for :" + objCustomer.CustomerName + " end at " + DateTime.Now.ToString() + " Rollback with Exception " + Ex.Message);
                    return false;
                }
                finally
                {
                    if ((cmd != null) && (cmd.Connection != null) && (cmd.Connection.State == System.Data.ConnectionState.Open))
                        cmd.Connection.Close();

                    if (m_dbCon.State != ConnectionState.Closed) m_dbCon.Close();
                }
        }
        #endregion

        #region GetInvoicePrint
        /// <summary>
        /// Prepares an InvoicePrinting job for a mail template layout. Print preferences are read
        /// from the company's per-year preference tables, the layout and header data are attached,
        /// and output goes to sFilename. Requires m_db to hold the company database already.
        /// </summary>
        public Focus.Printing.VoucherPrint.InvoicePrinting getPrintObjectInternal(int iCompanyId, Focus.RD.DataStructs.LayoutInformation objInvoiceLayout, string sFilename, int iAuthMailLoginId, int iFileType, List<HeaderGroup> arrHeaderGroup)
        {
            Focus.Printing.PrintPreferences oPrintPref = null;
            Focus.Printing.VoucherPrint.InvoicePrinting oVoucher = null;
            string sFileFormat = null;
            Dictionary<string, string> objResourceMsg = null;
            objResourceMsg = new Dictionary<string, string>();

            oPrintPref = new Focus.Printing.PrintPreferences();
            // Text preference for the initial file format; an empty value becomes 'png', the
            // extension SendEmail uses when reading the pages back.
            string qry = string.Format("select sValue from cCore_PreferenceText_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId),
                        Convert.ToInt32(Focus.TranSettings.DataStructs.PreferenceCategories.Miscelleneous), Convert.ToInt32(Focus.TranSettings.DataStructs.Miscelleneous.IniialFileFormat));
            sFileFormat = Convert.ToString(m_db.ExecuteScalar(CommandType.Text, qry));

            // Numeric print preferences: zero-quantity printing, numeric separator, boolean
            // display and default currency. A missing row converts to 0.
            qry = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId),
                Convert.ToInt32(Focus.TranSettings.DataStructs.PreferenceCategories.Print), Convert.ToInt32(Focus.TranSettings.DataStructs.Print.Zeroqty_print));
            oPrintPref.Print_PrintZeroValueAsNumeric = Convert.ToInt32(m_db.ExecuteScalar(CommandType.Text, qry));

            qry = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId),
                Convert.ToInt32(Focus.TranSettings.DataStructs.PreferenceCategories.Miscelleneous), Convert.ToInt32(Focus.TranSettings.DataStructs.Miscelleneous.NumericSeparator));
            oPrintPref.Misc_NumericSeparator = Convert.ToInt32(m_db.ExecuteScalar(CommandType.Text, qry));

            qry = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId),
                Convert.ToInt32(Focus.TranSettings.DataStructs.PreferenceCategories.Print), Convert.ToInt32(Focus.TranSettings.DataStructs.Print.Print_Type));
            oPrintPref.Print_PrintBooleanAs = Convert.ToInt32(m_db.ExecuteScalar(CommandType.Text, qry));

            qry = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId),
                Convert.ToInt32(Focus.TranSettings.DataStructs.PreferenceCategories.Miscelleneous), Convert.ToInt32(Focus.TranSettings.DataStructs.Miscelleneous.CurrencySymbol));
            oPrintPref.Misc_DefaultCurrencyId = Convert.ToInt32(m_db.ExecuteScalar(CommandType.Text, qry));

            oPrintPref.FileFormat = (sFileFormat == "") ? "png" : sFileFormat;

            oVoucher = new Focus.Printing.VoucherPrint.InvoicePrinting();
            // Fixed job settings: Gregorian calendar, no alternate language, an empty user name
            // and an empty resource dictionary.
            oVoucher.DefaultCalendar = CalendarType.Gregorian;
            oVoucher.CompanyId = iCompanyId;
            oVoucher.UserId = iAuthMailLoginId;
            oVoucher.AlternateLaguageId = 0;
            oVoucher.UserName = "";
            oVoucher.ResourceMessage = objResourceMsg;
            oVoucher.LayoutInfo = objInvoiceLayout;
            oVoucher.FileName = sFilename;
            oVoucher.InvoicePreferences = oPrintPref;
            oVoucher.FileType = (byte)iFileType;
            oVoucher.HeaderData = arrHeaderGroup;
            return oVoucher;

        }
        #endregion

        #region SendEmailsForPortalTemplates
        /// <summary>
        /// Renders template layout iTemplateId with the given header groups into PNG page files in
        /// the temp folder, attaches every page, and sends one HTML mail to a single recipient.
        /// Returns the sender's result, whose ErrorMessege is empty on success.
        /// </summary>
        private Common.DataStructs.SentMessege SendEmail(Focus.Common.DataStructs.SMTPSettings objMailSettings,
            string strMessage, string strToEmailId, string strSubject, int iTemplateId, int iCompanyId, HeaderGroup[] arrHeaderGroup)
        {
            Common.DataStructs.SentMessege objSentMessege = new Common.DataStructs.SentMessege();
            Focus.Printing.VoucherPrint.InvoicePrinting printDoc = new Focus.Printing.VoucherPrint.InvoicePrinting();
            Focus.RD.BL.InvoiceLayout objInvoice = null;
            Focus.RD.DataStructs.LayoutInformation objLayout = null;
            string sFilename = null;
            string FileName = null;
            byte[] attachments = null;
            objInvoice = new Focus.RD.BL.InvoiceLayout();
            objLayout = objInvoice.LoadPrintingInvoice(iTemplateId, iCompanyId);
            // The file base name is the temp path, then a random six-digit number, then the layout
            // name, for example '<temp>482913Welcome'; the random part keeps renders of the same
            // layout from reusing one name.
            sFilename = string.Format("{0}{1}{2}", Path.GetTempPath(), FConvert.RandomNumber(100000, 999999), objLayout.Layout.Name);
            // The print job gets user id 1 and file type 1, and reads its preferences through
            // m_db.
            printDoc = getPrintObjectInternal(iCompanyId, objLayout, sFilename, 1, 1, arrHeaderGroup.ToList());

            printDoc.PrintVoucher();
            // CurrentImagePage after printing is taken as the number of page images written.
            int imageCount = printDoc.CurrentImagePage;
            List<Common.DataStructs.FMailAttachments> objAttachments = new List<Common.DataStructs.FMailAttachments>();

            for (int j = 0; j < imageCount; j++)
            {
                // Page files are named from the base name up to its first '.', plus '_1.png',
                // '_2.png' and so on; a base of '<temp>482913Welcome' with two pages gives
                // '482913Welcome_1.png' and '482913Welcome_2.png'.
                FileName = string.Format("{0}_{1}.png", (sFilename.Split('.')[0]), j + 1);
                attachments = System.IO.File.ReadAllBytes(FileName);
                objAttachments.Add(new Common.DataStructs.FMailAttachments() { Attachment = attachments, AttachmentName = Path.GetFileName(FileName) });
            }

            // SendAsBody is set on the shared settings object before sending. The mail goes
            // through the Utilities class reached by the MailUtilities extern alias, with
            // IsNonAsync set.
            objMailSettings.SendAsBody = true;
            MailUtilities::Focus.Common.DataStructs.Utilities objUtilities = new MailUtilities::Focus.Common.DataStructs.Utilities();
            objSentMessege = objUtilities.SendEmail(new Focus.Common.DataStructs.FMailMesseges()
            {
                IsBodyHtml = true,
                Subject = strSubject,
                TO = new string[] { strToEmailId },
                Messege = strMessage,
                FromEmail = objMailSettings.FromUserName,
                IsNonAsync = true,
                MailAttachments = objAttachments.ToArray()
            }, objMailSettings);
            return objSentMessege;
        }

        /// <summary>
        /// Mails login details to a customer, vendor or storer. With no template ids it sends a
        /// fixed text message; otherwise it fills the header template and attaches the rendered
        /// body template. Returns true when the sender reports no error.
        /// </summary>
        public bool SendEmailWithTemplate(Focus.Masters.DataStructs.CustomerDetail objCustomer, int iCompanyId, ref string strErrorMsg, int iEmailTemplateId, int iEmailHeaderTemplate)
        {
            m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand cmd = null;

            using (m_dbCon = m_db.CreateConnection())
                try
                {
                    string query = string.Empty;
                    // Encodes iCompanyId as three base-36 characters through IToC. For 75: 75 /
                    // 1296 = 0, (75 % 1296) / 36 = 2 and 75 % 36 = 3, giving '023'.
                    string sClientId = string.Format("{0}{1}{2}", IToC((iCompanyId / (36 * 36))), IToC(((iCompanyId % (36 * 36)) / 36)), IToC((iCompanyId % 36)));
                    // The portal link is taken from the first company row. An empty link stops the
                    // send with a message asking for it.
                    query = "select IsNull(sCustomerPortalLink,'') sCustomerPortalLink from mCore_Company";
                    cmd = m_db.GetSqlStringCommand(query);
                    string url = Convert.ToString(m_db.ExecuteScalar(cmd));
                    if (url == string.Empty)
                    {
                        strErrorMsg = "Enter Customer/Vendor portal link in company details";
                        return false;
                    }
                    Focus.TranSettings.BL.Preference objPref = new Focus.TranSettings.BL.Preference();
                    // Mail server settings are loaded per company by Preference.LoadMailSettings.
                    Focus.Common.DataStructs.SMTPSettings objMailSettings = objPref.LoadMailSettings(iCompanyId);
                    MailUtilities::Focus.Common.DataStructs.Utilities objUtilities = new MailUtilities::Focus.Common.DataStructs.Utilities();
                    Focus.Common.DataStructs.SentMessege objSentMessege = new Common.DataStructs.SentMessege();


                    // AccountType 5 is addressed as Customer, 0 as Storer and anything else as
                    // Vendor, and the subject follows the same choice.
                    string customerType = objCustomer.AccountType == 5 ? "Customer" : "Vendor";
                    customerType = objCustomer.AccountType == 0 ? "Storer" : customerType;
                    string sSubject = objCustomer.AccountType == 5 ? "Customer Portal Login Details" : "Vendor Portal Login Details";
                    sSubject = objCustomer.AccountType == 0 ? "Storer Portal Login Details" : sSubject;

                    string sMessage = string.Empty;
                    string sID = string.Format("{0}", sClientId);
                    // The link sent is the portal URL, then '?', then the encrypted company code;
                    // for company 75, the encrypted form of '023' follows the '?'.
                    string oID = Focus.Common.DataStructs.Encryption.Encrypt(sID.ToCharArray());
                    string sEmailID = string.Format("{1}?{0}", oID, url);

                    // With both template ids at 0, a plain message lists the user name, plain
                    // password and link, and is sent with an HTML body flag.
                    if (iEmailTemplateId == 0 && iEmailHeaderTemplate == 0)
                    {
                        sMessage = string.Format(@"Dear {2},
                                                          Greetings from {4}  
                                                          User Name : {0}  
                                                          Password  : {1}
                                                          Portal Link : {3}", objCustomer.Email, objCustomer.Password, customerType, sEmailID, objCustomer.CompanyName);
                        objSentMessege = objUtilities.SendEmail(new Focus.Common.DataStructs.FMailMesseges()
                        {
                            IsBodyHtml = true,
                            IsNonAsync = true,
                            Subject = sSubject,
                            TO = new string[] { objCustomer.Email },
                            Messege = sMessage,
                            FromEmail = objMailSettings.FromUserName
                        }, objMailSettings);
                        if (objSentMessege.ErrorMessege == string.Empty)
                        {
                            return true;
                        }
                        else
                        {
                            strErrorMsg = objSentMessege.ErrorMessege;
                            return false;
                        }
                    }
                    int num = 0; ;
                    Common.DataStructs.HeaderGroup[] arrHeaderGroup = GetTemplateFieldsWithData(iCompanyId, ref num, ref strErrorMsg, objCustomer, sEmailID).ToArray();

                    // A header template id above 0 fills the mail body through
                    // MasterCustomization.GetTemplateMessage. Without one the body is empty, and
                    // only the rendered attachment pages carry content.
                    if (iEmailHeaderTemplate > 0)
                    {
                        MasterCustomization masterCust = new MasterCustomization();
                        sMessage = masterCust.GetTemplateMessage(iEmailHeaderTemplate, arrHeaderGroup, 1, iCompanyId, ref strErrorMsg);
                    }
                    else
                    {
                        sMessage = string.Empty;
                    }
                    objSentMessege = SendEmail(objMailSettings, sMessage, objCustomer.Email, sSubject, iEmailTemplateId, iCompanyId, arrHeaderGroup);

                    if (objSentMessege.ErrorMessege == string.Empty)
                    {
                        return true;
                    }
                    else
                    {
                        strErrorMsg = objSentMessege.ErrorMessege;
                        return false;
                    }
                }
                catch (Exception Ex)
                {
                    // Exceptions are logged only when bWriteLog is on, and strErrorMsg is left
                    // unchanged.
                    if (bWriteLog) FConvert.LogFile("CustomerPortalAdmin.txt", "Exception Updating Customer for :" + objCustomer.CustomerName + " end at " + DateTime.Now.ToString() + " Rollback with Exception " + Ex.Message);
                    return false;
                }
        }
        #endregion

        #region IsSubLedger
        /// <summary>
        /// Reports whether the company implements sub-ledgers by testing the SubLedger bit of
        /// iModulesImplemented for the current year. Needs m_db set to the company database. A
        /// missing row converts to 0, which reads as false.
        /// </summary>
        private bool IsSubLedger(int iCompId)
        {
            List<Focus.Common.DataStructs.IdNamePair> lstModulesImplemented = new List<Focus.Common.DataStructs.IdNamePair>();
            //Query For Module Implemented For Year Id
            int iImpFlag = Convert.ToInt32(m_db.ExecuteScalar(CommandType.Text,
                string.Format("select iModulesImplemented from tCore_Company_Details with(ReadUnCommitted) where iYearId = {0}",
                    Common.DataStructs.FConvert.GetYearId(iCompId))));

            // Any overlap with the SubLedger bit counts; if the flag were 11 (binary 1011) and the
            // bit value 2, then 11 & 2 = 2, which is above 0 and gives true.
            bool bIsSubLedger = (iImpFlag & (int)Common.DataStructs.ImplementedModules.SubLedger) > 0;

            lstModulesImplemented.Add(new Common.DataStructs.IdNamePair() { ID = iCompId, Tag = bIsSubLedger });
            return bIsSubLedger;
        }
        #endregion

        #region GetDBType
        /// <summary>
        /// Maps a master data type to the DbType that SaveEditProfile binds its value with:
        /// DateTime and Int64 bind as Int64; image and blob as Binary; Boolean and Double as
        /// themselves; text, date and memo as String; and the small integer types, currency, time,
        /// auto-number and Integer as Int32. Unknown values fall back to String.
        /// </summary>
        private DbType GetDataType(int iDataTypeId)
        {
            try
            {
                switch ((Common.DataStructs.MasterDataType)iDataTypeId)
                {
                    case Common.DataStructs.MasterDataType.DateTime:
                        return DbType.Int64;
                    case Common.DataStructs.MasterDataType.Boolean:
                        return DbType.Boolean;
                    case Common.DataStructs.MasterDataType.Byte:
                    case Common.DataStructs.MasterDataType.Short:
                    case Common.DataStructs.MasterDataType.Word:
                    case Common.DataStructs.MasterDataType.Int32:
                    case Common.DataStructs.MasterDataType.Currency:
                        return DbType.Int32;
                    case Common.DataStructs.MasterDataType.Int64:
                        return DbType.Int64;
                    case Common.DataStructs.MasterDataType.ImageType:
                    case Common.DataStructs.MasterDataType.Blob:
                        return DbType.Binary;
                    case Common.DataStructs.MasterDataType.AutoNumber:
                        return DbType.Int32;
                    case Common.DataStructs.MasterDataType.Double:
                        return DbType.Double;
                    case Common.DataStructs.MasterDataType.Time:
                        return DbType.Int32;
                    case Common.DataStructs.MasterDataType.Invalid:
                        return DbType.Int32;
                    case Common.DataStructs.MasterDataType.Integer:
                        return DbType.Int32;
                    case Common.DataStructs.MasterDataType.Text:
                        return DbType.String;
                    case Common.DataStructs.MasterDataType.Date:
                        return DbType.String;
                    case Common.DataStructs.MasterDataType.Memo:
                        return DbType.String;
                    default:
                        return DbType.String;
                }
            }
            catch (Exception)
            {
                return DbType.String;
            }
        }
        #endregion

        #region SaveStorerDetails
        /// <summary>
        /// Storer counterpart of SendEmailFromAccount. When the storer already has a password it
        /// returns true without mailing. Otherwise it generates one, stores it encrypted on
        /// muWms_Storer, upserts the central storer record and mails the plain password as text.
        /// </summary>
        public bool SendEmailFromStorer(Focus.Masters.DataStructs.StorerDetail objStorerDetail, int iCompanyId, ref string strErrorMsg)
        {
            // Refreshes an existing central row flagged as storer; SendEmailWithTemplateStorer
            // runs the same update again.
            UpdateEmailInFocus8Erp(objStorerDetail.Email, objStorerDetail.StorerId, iCompanyId,true);

            m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            DbCommand cmd = null;

            using (m_dbCon = m_db.CreateConnection())
                try
                {
                    if (bWriteLog) FConvert.LogFile("StorerPortalAdmin.txt", "SendEmailFromStorer() Called - > Storer Name :" + objStorerDetail.StorerName + " Start at " + DateTime.Now.ToString());

                    m_dbCon.Open();

                    string query = string.Empty;

                    // Storers are matched by id and sPortalEmail, whatever the e-mail preference
                    // says.
                    query = string.Format(@"select sPassword from muWms_Storer where iMasterId={0} and sPortalEmail=@sEmail ", objStorerDetail.StorerId);
                    cmd = m_db.GetSqlStringCommand(query);
                    m_db.AddInParameter(cmd, "@sEmail", DbType.String, objStorerDetail.Email);
                    string sPassword = Convert.ToString(m_db.ExecuteScalar(cmd));

                    if (sPassword.Length > 0)
                    {
                        return true;
                    }

                    string sPass = CreatePassword(GetGuId(), objStorerDetail.StorerName);
                    string sPass1 = Focus.Common.DataStructs.Encryption.Encrypt(sPass.ToCharArray());
                    objStorerDetail.Password = sPass;

                    if (bWriteLog) FConvert.LogFile("StorerPortalAdmin.txt", "SendEmailFromAccount() Updating Storer Details for :" + objStorerDetail.StorerName + " Start at " + DateTime.Now.ToString());

                    query = string.Format(string.Format(@"
                         update muWms_Storer set sPassword='{0}' where iMasterId={1}", sPass1, objStorerDetail.StorerId));

                    cmd = m_db.GetSqlStringCommand(query);
                    int iresult = m_db.ExecuteNonQuery(cmd);

                    // Upserts in the database chosen by -2, reassigning m_db and m_dbCon before
                    // the mail is sent.
                    SaveStorerDetailToFocus8Erp(objStorerDetail, iCompanyId);

                    m_dbCon.Close();
                    // objStorerDetail.Password now holds the plain password, so the mail method
                    // uses it instead of reading the stored one.
                    bool bResult = SendEmailWithTemplateStorer(objStorerDetail, iCompanyId, ref strErrorMsg);
                    if (!bResult) return false;

                    if (bWriteLog) FConvert.LogFile("StorerPortalAdmin.txt", "Send EMail to Storer for :" + objStorerDetail.StorerName + " End at " + DateTime.Now.ToString());
                    return true;
                }
                catch (Exception Ex)
                {
                    m_dbCon.Close();
                    if (bWriteLog) FConvert.LogFile("StorerPortalAdmin.txt", "Exception Updating Storer for :" + objStorerDetail.StorerName + " end at " + DateTime.Now.ToString() + " Rollback with Exception " + Ex.Message);
                    return false;
                }
                finally
                {
                    if ((cmd != null) && (cmd.Connection != null) && (cmd.Connection.State == System.Data.ConnectionState.Open))
                        cmd.Connection.Close();

                    if (m_dbCon.State != ConnectionState.Closed) m_dbCon.Close();
                }
        }

        /// <summary>
        /// Upserts the storer's row in cCore_CustomerDetails in the database chosen by -2. A new
        /// row gets iStatus 1 and bStorer 1; an existing row with the same company and id gets
        /// iStatus from Select, the new e-mail and bStorer 1. Returns false only on an exception.
        /// </summary>
        public bool SaveStorerDetailToFocus8Erp(StorerDetail objStorer, int iCompanyId)
        {
            m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(-2);
            DbCommand cmd = null;

            using (m_dbCon = m_db.CreateConnection())
                try
                {
                    if (bWriteLog) FConvert.LogFile("StorerPortalAdmin.txt", "SaveStorerDetailToFocus8Erp() Called - > Storer Name :" + objStorer.StorerName + " Start at " + DateTime.Now.ToString());

                    m_dbCon.Open();

                    string query = string.Empty;

                    query = string.Format(string.Format(@"
                    if not exists (select * from cCore_CustomerDetails where iCompanyId={0} and iAccountId={1})
			        begin
					      insert into cCore_CustomerDetails (iCompanyId,iAccountId,sEmail,iStatus,bStorer) values({2},{3},@sEmail,1,1)
			        end
                    else
				    begin
				          update cCore_CustomerDetails set iStatus={4}, sEmail = @sEmail,bStorer=1 where iCompanyId={5} and iAccountId={6}
				    end", iCompanyId, objStorer.StorerId, iCompanyId, objStorer.StorerId, Convert.ToByte(objStorer.Select), iCompanyId, objStorer.StorerId));
                    cmd = m_db.GetSqlStringCommand(query);
                    m_db.AddInParameter(cmd, "@sEmail", DbType.String, objStorer.Email ?? string.Empty);
                    m_db.ExecuteNonQuery(cmd);
                    if (bWriteLog) FConvert.LogFile("StorerPortalAdmin.txt", "SaveCustomerDetailToFocus8Erp() Updating Storer Detailt for :" + objStorer.StorerName + " end at " + DateTime.Now.ToString());
                }
                catch (Exception Ex)
                {
                    m_dbCon.Close();
                    FConvert.LogFile("StorerPortalAdmin.txt", "Exception Updating Storer for :" + objStorer.StorerName + " end at " + DateTime.Now.ToString() + " Rollback with Exception " + Ex.Message);
                    return false;
                }
                finally
                {
                    if ((cmd != null) && (cmd.Connection != null) && (cmd.Connection.State == System.Data.ConnectionState.Open))
                        cmd.Connection.Close();

                    if (m_dbCon.State != ConnectionState.Closed) m_dbCon.Close();
                }

            return true;
        }

        /// <summary>
        /// Sends a storer's login details as a fixed text message and never uses templates. The
        /// link comes from cCore_PortalDetails, not from the company row used for customers.
        /// </summary>
        public bool SendEmailWithTemplateStorer(Focus.Masters.DataStructs.StorerDetail objStorer, int iCompanyId, ref string strErrorMsg)
        {
            try
            {
            UpdateEmailInFocus8Erp(objStorer.Email, objStorer.StorerId, iCompanyId, true);

             m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
             DbCommand cmd = null;

             using (m_dbCon = m_db.CreateConnection())
                 try
                 {
                     string query = string.Empty;
                     // Same three-character base-36 company code as in SendEmailWithTemplate;
                     // company 75 gives '023'.
                     string sClientId = string.Format("{0}{1}{2}", IToC((iCompanyId / (36 * 36))), IToC(((iCompanyId % (36 * 36)) / 36)), IToC((iCompanyId % 36)));
                     query = "Select IsNull(sStorerPortalLink,'') sStorerPortalLink from cCore_PortalDetails";
                     cmd = m_db.GetSqlStringCommand(query);
                     string url = Convert.ToString(m_db.ExecuteScalar(cmd));
                     // An empty sStorerPortalLink stops the send with the message below.
                     if (url == string.Empty)
                     {
                         strErrorMsg = "Enter Storer portal link in company details";
                         return false;
                     }
                     Focus.TranSettings.BL.Preference objPref = new Focus.TranSettings.BL.Preference();
                     Focus.Common.DataStructs.SMTPSettings objMailSettings = objPref.LoadMailSettings(iCompanyId);
                     MailUtilities::Focus.Common.DataStructs.Utilities objUtilities = new MailUtilities::Focus.Common.DataStructs.Utilities();
                     Focus.Common.DataStructs.SentMessege objSentMessege = new Common.DataStructs.SentMessege();

                     
                     string customerType = "Storer";
                     string sSubject = "Storer Portal Login Details";
                     
                     string sMessage = string.Empty;
                     string sID = string.Format("{0}", sClientId);
                     string oID = Focus.Common.DataStructs.Encryption.Encrypt(sID.ToCharArray());
                     string sEmailID = string.Format("{1}?{0}", oID, url);

                     // When Password is null, the stored encrypted password is read by id and
                     // portal e-mail and decrypted for the message.
                     if(objStorer.Password == null)
                     {
                         query = string.Format(@"select sPassword from muWms_Storer where iMasterId={0} and sPortalEmail=@sEmail ", objStorer.StorerId);
                         cmd = m_db.GetSqlStringCommand(query);
                         m_db.AddInParameter(cmd, "@sEmail", DbType.String, objStorer.Email);
                         string sPassword = Convert.ToString(m_db.ExecuteScalar(cmd));
                         objStorer.Password = Focus.Common.DataStructs.Encryption.Decrypt(sPassword);
                     }

                         sMessage = string.Format(@"Dear {2},
                                                          Below are your login details
                                                          User Name : {0}  
                                                          Password  : {1}
                                                          Portal Link : {3}", objStorer.Email, objStorer.Password, customerType, sEmailID, objStorer.CompanyName);
                         objSentMessege = objUtilities.SendEmail(new Focus.Common.DataStructs.FMailMesseges()
                         {
                             IsBodyHtml = true,
                             IsNonAsync = true,
                             Subject = sSubject,
                             TO = new string[] { objStorer.Email },
                             Messege = sMessage,
                             FromEmail = objMailSettings.FromUserName
                         }, objMailSettings);
                         if (objSentMessege.ErrorMessege == string.Empty)
                         {
                             return true;
                         }
                         else
                         {
                             strErrorMsg = objSentMessege.ErrorMessege;
                             return false;
                         }

                 }
                 catch (Exception Ex)
                 {
                     if (bWriteLog) FConvert.LogFile("StorerPortalAdmin.txt", "Exception Updating Storer for :" + objStorer.StorerName + " end at " + DateTime.Now.ToString() + " Rollback with Exception " + Ex.Message);
                     return false;
                 }
            }
            catch (Exception Ex)
            {
                // The outer catch covers the central update and the connection setup.
                strErrorMsg = Ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Storer version of GetTemplateFieldsWithData: the 'Login Details' group names its fields
        /// StorerCode and StorerName, and the company group is added when available. Errors set
        /// iErrorNo to -1.
        /// </summary>
        public List<Focus.Common.DataStructs.HeaderGroup> GetTemplateFieldsWithDataStorer(int iCompanyId, ref int iErrorNo, ref string strErrorMsg,
            Focus.Masters.DataStructs.StorerDetail objStorer, string strUrl)
        {
            List<Focus.Common.DataStructs.HeaderGroup> lisHeaderMaster = new List<Focus.Common.DataStructs.HeaderGroup>();
            DbConnection con = null;
            try
            {
                m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                con = m_db.CreateConnection();
                con.Open();

                List<object> lisCode = new List<object>();
                List<object> lisName = new List<object>();
                List<object> lisEmail = new List<object>();
                List<object> lisPass = new List<object>();
                List<object> lisUrl = new List<object>();

                lisCode.Add(objStorer.StorerCode.ToString());
                lisName.Add(objStorer.StorerName.ToString());
                lisEmail.Add(objStorer.Email.ToString());
                lisPass.Add(objStorer.Password);
                lisUrl.Add(strUrl);

                List<Focus.Common.DataStructs.TemplateFields> lisFieldList = new List<Focus.Common.DataStructs.TemplateFields>();
                lisFieldList.Add(new Focus.Common.DataStructs.TemplateFields() { Name = "StorerCode", Values = lisCode.ToArray() });
                lisFieldList.Add(new Focus.Common.DataStructs.TemplateFields() { Name = "StorerName", Values = lisName.ToArray() });
                lisFieldList.Add(new Focus.Common.DataStructs.TemplateFields() { Name = "UserName", Values = lisEmail.ToArray() });
                lisFieldList.Add(new Focus.Common.DataStructs.TemplateFields() { Name = "Password", Values = lisPass.ToArray() });
                lisFieldList.Add(new Focus.Common.DataStructs.TemplateFields() { Name = "URL", Values = lisUrl.ToArray() });


                Focus.Common.DataStructs.HeaderGroup obj = new Focus.Common.DataStructs.HeaderGroup() { GroupName = "Login Details", Fields = lisFieldList.ToArray() };
                lisHeaderMaster.Add(obj);

                obj = GetCompanyData(iCompanyId);
                if (obj != null)
                    lisHeaderMaster.Add(obj);

                return lisHeaderMaster;
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.Message;
                return lisHeaderMaster;
            }
            finally
            {
                if (con != null) con.Close();
            }
        }

        #region GetAccountOfStorer
        /// <summary>
        /// Returns the account id linked to a storer in muWms_Storer, or 0 when the link is null. A
        /// storer id with no row also yields 0, because a null scalar converts to 0.
        /// </summary>
        public int GetAccountOfStorer(int iStorerId, int iCompId)
        {
            if (m_db == null)
            {
                m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompId);
            }
            List<Common.DataStructs.IdNamePair> lstModulesImplemented = new List<Common.DataStructs.IdNamePair>();
            int iAccountId = Convert.ToInt32(m_db.ExecuteScalar(CommandType.Text, string.Format(@"select isnull(iAccount,0)iAccount from muwms_storer where iMasterId= {0}", iStorerId)));
           
            return iAccountId;
        }
        #endregion

        #region Storer Portal Login
        /// <summary>
        /// Storer version of LoginCustomer: the user name is matched against sPortalEmail, storers
        /// with iStatus 5 are excluded, and with bLogin true the encrypted password must match.
        /// Returns null for an unknown user, for no match, or on an exception.
        /// </summary>
        public StorerDetail StorerPortalLogin(string sUserName, string sPassword, int iCompanyId, bool bLogin = true)
        {
            StorerDetail oStorer = null;
            string sPass = sPassword;
            if (m_db == null)
            {
                m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand cmd = null;
            try
            {
                string companyqry = "select sCompanyName from  mCore_Company";
                cmd = m_db.GetSqlStringCommand(companyqry);
                string sCompanyName = Convert.ToString(m_db.ExecuteScalar(cmd));

                // The entered password is encrypted and compared with the stored encrypted value.
                string password = Encryption.Encrypt(sPassword.ToCharArray());
                string query = string.Format(@"select count(*) [count]  from muWms_Storer s Join mWms_Storer St on St.iMasterId = s.iMasterId
                where St.iStatus <>5 and s.sPortalEmail=@sUserName");

                cmd = m_db.GetSqlStringCommand(query);
                m_db.AddInParameter(cmd, "@sUserName", DbType.String, sUserName);
                int count = Convert.ToInt32(m_db.ExecuteScalar(cmd));
                if (count == 0)
                {
                    return null;
                }
                else if (bLogin)
                {
                    query = string.Format(@"select s.iMasterId, St.sName, s.sPortalEmail sEmail,St.sCode  from muWms_Storer s Join mWms_Storer St on St.iMasterId = s.iMasterId
                            where St.iStatus <>5 and s.sPortalEmail=@sUserName and s.sPassword=@sPassword");
                }
                else
                {
                    query = string.Format(@"select s.iMasterId, St.sName, s.sPortalEmail sEmail,St.sCode  from muWms_Storer s Join mWms_Storer St on St.iMasterId = s.iMasterId
                            where St.iStatus <>5 and s.sPortalEmail=@sUserName");
                }
                cmd = m_db.GetSqlStringCommand(query);
                m_db.AddInParameter(cmd, "@sUserName", DbType.String, sUserName);
                if (bLogin)
                    m_db.AddInParameter(cmd, "@sPassword", DbType.String, password);
                // If several storers share the e-mail, the last row read is returned.
                using (IDataReader sqlReader = m_db.ExecuteReader(cmd))
                {
                    while (sqlReader.Read())
                    {
                        oStorer = new StorerDetail();
                        oStorer.StorerId = Convert.ToInt32(sqlReader["iMasterId"]);
                        oStorer.StorerName = Convert.ToString(sqlReader["sName"]);
                        oStorer.Email = Convert.ToString(sqlReader["sEMail"]);
                        oStorer.StorerCode = sqlReader["sCode"].ToString();
                        oStorer.CompanyName = sCompanyName;
                    }
                }
                if (bWriteLog) FConvert.LogFile("CustomerPostalAdmin.txt", "LoginCustomer() - > UserName :" + sUserName + " End at " + DateTime.Now.ToString());
            }
            catch (Exception ex)
            {
                FConvert.LogFile("CustomerPostalAdmin.txt", "LoginCustomer() throws exception for UserName : " + sUserName + " End at " + DateTime.Now.ToString() + " with Ërror :: " + ex.Message);
            }
            return oStorer;
        }
        #endregion

        #region GetStatusFileds
        /// <summary>
        /// Recomputes the two status-field choice lists when the sales-order status option changes:
        /// header fields for status 1 and body fields for status 2, each common to all sales-order
        /// voucher types. The RecurringInvoice class is added when bUpdateSOStatus is true.
        /// </summary>
        public Focus.Masters.DataStructs.PortalAdminDetails GetStatusFields(int iCompanyId, bool bUpdateSOStatus)
        {
            Focus.Masters.DataStructs.PortalAdminDetails oPortalAdmin = new Focus.Masters.DataStructs.PortalAdminDetails();

            m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

            List<Common.DataStructs.IdNamePair> lisStatus1Fields = new List<Focus.Common.DataStructs.IdNamePair>();
            lisStatus1Fields.Add(new Focus.Common.DataStructs.IdNamePair() { ID = 0, Name = "" });

            List<int> objBaseVouchers = new List<int>();
            string query = string.Format(" Select BaseVoucherId from vmCore_Links_{0}  where BaseVoucherId&{2} = {1}", FConvert.GetYearId(iCompanyId), (int)Focus.Common.DataStructs.VoucherClasses.SalesOrder, (int)Focus.Common.DataStructs.VoucherClasses.Voucher);
            DbCommand cmd = m_db.GetSqlStringCommand(query);
            IDataReader sqlReader = m_db.ExecuteReader(cmd);
            while (sqlReader.Read())
            {
                objBaseVouchers.Add(Convert.ToInt32(sqlReader["BaseVoucherId"]));
            }
            sqlReader.Close();
            // Without matching base vouchers, both lists are the same object and hold only blank
            // entries.
            if (objBaseVouchers.Count > 0)
            {
                string strVoucherType = string.Format("({0})", string.Join(",", objBaseVouchers.ToArray()));

                if (bUpdateSOStatus)
                {
                    // With base ids 6 and 12 and the flag on, the IN list becomes 6, 12 and the
                    // RecurringInvoice class value.
                    strVoucherType = string.Format("({0},{1})", string.Join(",", objBaseVouchers.ToArray()),(int)Focus.Common.DataStructs.VoucherClasses.RecurringInvoice);
                }
                lisStatus1Fields.Add(new Focus.Common.DataStructs.IdNamePair() { ID = 0, Name = "" });
                query = string.Format("select Distinct sFieldName, iUniqueId iFieldId from cCore_Vouchers_{0} a Join\r\n                                    cCore_VoucherFields_{0} b On b.iVoucherType = a.iVoucherType\r\n                                    Where a.iVoucherType in {1} and bHeader = 1\r\n                                    Group By iUniqueId, sFieldName\r\n                                    Having count(sFieldName)>=(Select count(distinct  iVoucherType) \r\n                                    from cCore_Vouchers_{0} where iVoucherType in {1})", FConvert.GetYearId(iCompanyId), strVoucherType, (int)Focus.Common.DataStructs.VoucherClasses.Voucher);
                sqlReader = m_db.ExecuteReader(CommandType.Text, query);
                while (sqlReader.Read())
                {
                    Focus.Common.DataStructs.IdNamePair idNamePair = new Focus.Common.DataStructs.IdNamePair();
                    idNamePair.Name = Convert.ToString(sqlReader["sFieldName"]);
                    idNamePair.ID = Convert.ToInt32(sqlReader["iFieldId"]);
                    lisStatus1Fields.Add(idNamePair);
                }
                sqlReader.Close();
                oPortalAdmin.Status1Fields = lisStatus1Fields;

                lisStatus1Fields = new List<Focus.Common.DataStructs.IdNamePair>();
                lisStatus1Fields.Add(new Focus.Common.DataStructs.IdNamePair() { ID = 0, Name = "" });
                query = string.Format("select Distinct sFieldName, iUniqueId iFieldId from cCore_Vouchers_{0} a Join\r\n                                    cCore_VoucherFields_{0} b On b.iVoucherType = a.iVoucherType\r\n                                    Where a.iVoucherType in {1} and bHeader = 0\r\n                                    Group By iUniqueId, sFieldName\r\n                                    Having count(sFieldName)>=(Select count(distinct  iVoucherType) \r\n                                    from cCore_Vouchers_{0} where iVoucherType in {1})", FConvert.GetYearId(iCompanyId), strVoucherType, (int)Focus.Common.DataStructs.VoucherClasses.Voucher);
                sqlReader = m_db.ExecuteReader(CommandType.Text, query);
                while (sqlReader.Read())
                {
                    Focus.Common.DataStructs.IdNamePair idNamePair = new Focus.Common.DataStructs.IdNamePair();
                    idNamePair.Name = Convert.ToString(sqlReader["sFieldName"]);
                    idNamePair.ID = Convert.ToInt32(sqlReader["iFieldId"]);
                    lisStatus1Fields.Add(idNamePair);
                }
                oPortalAdmin.Status2Fields = lisStatus1Fields;
                sqlReader.Close();
            }
            else
            {
                lisStatus1Fields.Add(new Focus.Common.DataStructs.IdNamePair() { ID = 0, Name = "" });
                oPortalAdmin.Status1Fields = lisStatus1Fields;
                oPortalAdmin.Status2Fields = lisStatus1Fields;
            }
            return oPortalAdmin;
        }
        #endregion
        #endregion

        #region GetPOCustomization
        /// <summary>
        /// To get portal purchase order contributions
        /// </summary>
        /// <param name="iCompanyId"></param>
        /// <param name="strErrorMsg"></param>
        /// <returns></returns>
        public List<Focus.Masters.DataStructs.POGridCustomization> GetPOCustomization(int iCompanyId, ref string strErrorMsg)
        {
            // Builds the purchase-order grid column list for the portal: eleven fixed columns, the
            // configured status-2 field as column 12, then every other field common to all
            // sales-order voucher types, each merged with its saved width and position from
            // cCore_PortalPOCustomization. Returns null, with strErrorMsg set, on failure.
            try
            {
                m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

                Focus.Common.DataStructs.IdNamePair objStatus2Field = null;
                // Finds the field chosen as status 2 in the portal settings, together with its
                // caption, through cCore_VoucherFields_0. With no settings or no match,
                // objStatus2Field stays null.
                string sCommandText = string.Format(@"select Top 1 sFieldName, iUniqueId, sCaption  from cCore_VoucherFields_0 a
                                               Join cCore_PortalDetails b On b.iStatus2FieldId = a.iUniqueId
                                               Join cCore_Fields c On c.iFieldId = a.iUniqueId ");
                DbCommand cmd = m_db.GetSqlStringCommand(sCommandText);
                // A CommandTimeout of 0 lets this lookup run without a time limit.
                cmd.CommandTimeout = 0;
                IDataReader sqlReader = m_db.ExecuteReader(cmd);
                while (sqlReader.Read())
                {
                    objStatus2Field = new Common.DataStructs.IdNamePair();
                    objStatus2Field.ID = Convert.ToInt32(sqlReader["iUniqueId"]);
                    objStatus2Field.Name = sqlReader["sFieldName"].ToString();
                    objStatus2Field.Tag = sqlReader["sCaption"];
                }
                sqlReader.Close();
                string sQuery = string.Empty;

                if (objStatus2Field != null)
                { if (objStatus2Field.Name != string.Empty)
                    {
                        // When present, the status-2 field becomes row 12, with its name as both
                        // the internal and the display name and its caption as the header text.
                        sQuery = string.Format(@"union 
                                                    Select 12,'{1}','{1}','{0}' ", ((object)objStatus2Field.Tag).ToString(), objStatus2Field.Name); 
                    }
                }
                List<POGridCustomization> lisPOGridCustomization = new List<POGridCustomization>();
                // The fixed columns get ids 1 to 11 and are left-joined by name to the saved
                // customizations, so width and column index come from earlier saves when they
                // exist.
                sCommandText = string.Format(@" Select CAST( case isnull(cCore_PortalPOCustomization.sFieldName,'') 
                                                    when '' then 0 else 1 end as bit) bExist ,* from (
                                                    Select 1 iFieldId, 'iVoucherType' as sInternalFieldName,'iVoucherType' as sFieldName,'iVoucherType' sHeaderText
                                                    union 
                                                    Select 2,'iHeaderId','iHeaderId','iHeaderId'
                                                    union 
                                                    Select 3,'sVoucherNo','sVoucherNo','Voucher No'  
                                                    union 
                                                    Select 4,'iDate','iDate','Date'                                                   
                                                    union 
                                                    Select 5,'ItemName','ItemName', 'Item Name'
                                                    union 
                                                    Select 6,'ItemCode','ItemCode','Item Code'
                                                    union 
                                                    Select 7,'Qty','Qty','Quantity'
                                                    union 
                                                    Select 8,'Rate','Rate','Rate' 
                                                    union 
                                                    Select 9,'Gross','Gross','Gross'                                                      
                                                    union 
                                                    Select 10,'iDueDate','iDueDate','Due Date'
                                                    union 
                                                    Select 11,'UnitName','UnitName','Unit Name'
                                                    {1}
                                                    ) As FieldList
                                                    left join cCore_PortalPOCustomization on FieldList.sFieldName=cCore_PortalPOCustomization.sFieldName
                                                    order by FieldList.iFieldId
                                                                                 ", FConvert.GetYearId(iCompanyId),sQuery);
                DbCommand command = m_db.GetSqlStringCommand(sCommandText);
                IDataReader ReaderObj = m_db.ExecuteReader(command);
                while (ReaderObj.Read())
                {
                    // Each field name is kept once, so duplicate saved rows do not add duplicate
                    // columns. Every fixed column is marked Exist, whether saved or not.
                    if (lisPOGridCustomization.FindAll(p => p.FieldName == Convert.ToString(ReaderObj["sFieldName"])).Count < 1)
                    {
                        POGridCustomization grid = new POGridCustomization();
                        grid.Exist = true;
                        grid.FieldId = Convert.ToInt32(ReaderObj["iFieldId"]);
                        grid.InternalFieldName = Convert.ToString(ReaderObj["sInternalFieldName"]);
                        grid.FieldName = Convert.ToString(ReaderObj["sFieldName"]);
                        grid.HeaderText = Convert.ToString(ReaderObj["sHeaderText"]);
                        // Columns without saved values get width 0 and column index 0.
                        grid.Width = ReaderObj["iWidth"] == null || ReaderObj["iWidth"] == DBNull.Value ? 0 : Convert.ToInt32(ReaderObj["iWidth"]);
                        grid.ColumnIndex = ReaderObj["iColumnIndex"] == null || ReaderObj["iColumnIndex"] == DBNull.Value ? 0 : Convert.ToInt32(ReaderObj["iColumnIndex"]);
                        lisPOGridCustomization.Add(grid);
                    }
                }
                ReaderObj.Close();
                // Extra columns are numbered from 13, after the fixed eleven and the status-2
                // slot.
                int iIndex = 13;
                //get extra columns which are not in the default list
                sCommandText = string.Format(@"select Distinct sFieldName, iUniqueId iFieldId, c.sCaption, c.iDataTypeId
                                    from cCore_Vouchers_{0} a Join
                                    cCore_VoucherFields_{0} b On b.iVoucherType = a.iVoucherType  Join
									cCore_Fields c On c.iFieldId = b.iUniqueId
                                    Where a.iVoucherType&{2} = {1} and c.iDataTypeId not in (10,7)
                                    Group By iUniqueId, sFieldName, c.sCaption, c.iDataTypeId
                                    Having count(sFieldName)>=(Select count(distinct  iVoucherType) 
                                    from cCore_Vouchers_{0} where iVoucherType&{2} = {1})", FConvert.GetYearId(iCompanyId), (int)Focus.Common.DataStructs.VoucherClasses.SalesOrder, (int)Focus.Common.DataStructs.VoucherClasses.Voucher);
                // Extra candidates are fields present in every sales-order voucher type, excluding
                // data types 10 and 7 and the status-2 field. Each starts as not existing with the
                // next column index, so three extras get 13, 14 and 15.
                ReaderObj = m_db.ExecuteReader(System.Data.CommandType.Text, sCommandText);
                while (ReaderObj.Read())
                {
                    if (objStatus2Field != null)
                    {
                        if (objStatus2Field.Name != Convert.ToString(ReaderObj["sFieldName"]))
                        {
                            lisPOGridCustomization.Add(new POGridCustomization() { Exist = false, FieldId = Convert.ToInt32(ReaderObj["iFieldId"]), InternalFieldName = Convert.ToString(ReaderObj["sFieldName"]), FieldName = Convert.ToString(ReaderObj["sFieldName"]), HeaderText = Convert.ToString(ReaderObj["sCaption"]), DataType = Convert.ToInt32(ReaderObj["iDataTypeId"]), ColumnIndex = iIndex });
                            iIndex++;
                        }
                    }
                    else
                    {
                        lisPOGridCustomization.Add(new POGridCustomization() { Exist = false, FieldId = Convert.ToInt32(ReaderObj["iFieldId"]), InternalFieldName = Convert.ToString(ReaderObj["sFieldName"]), FieldName = Convert.ToString(ReaderObj["sFieldName"]), HeaderText = Convert.ToString(ReaderObj["sCaption"]), DataType = Convert.ToInt32(ReaderObj["iDataTypeId"]), ColumnIndex = iIndex });
                        iIndex++;
                    }
                }
                ReaderObj.Close();
                // Saved settings for the extras are looked up by name and applied by field id: a
                // match marks the column Exist and takes its saved width and index.
                if (lisPOGridCustomization != null && lisPOGridCustomization.Count > 0)
                {
                    StringBuilder sbSql = new StringBuilder();
                    sbSql.Append(string.Format(@"SELECT  isnull(iFieldId,0) iFieldId, sFieldName, sHeaderText, iWidth, iColumnIndex 
                    FROM cCore_PortalPOCustomization where sFieldName in ("));
                    bool bFirst = true;
                    // Names go into the IN list as quoted literals, for example
                    // ('sRemarks','sRef').
                    foreach (string strFieldName in lisPOGridCustomization.Where(p => p.Exist == false).Select(p => p.FieldName).ToArray())
                    {
                        if (bFirst)
                        {
                            sbSql.Append(string.Format("'{0}'", strFieldName));
                        }
                        else
                        {
                            sbSql.Append(string.Format(",'{0}'", strFieldName));
                        }
                        bFirst = false;
                    }
                    sbSql.Append(")");
                    IDataReader readerExtraFileds = m_db.ExecuteReader(System.Data.CommandType.Text, sbSql.ToString());
                    while (readerExtraFileds.Read())
                    {
                        if (lisPOGridCustomization.FindAll(p => p.FieldId == Convert.ToInt32(readerExtraFileds["iFieldId"])).Count >= 1)
                        {
                            POGridCustomization grid = lisPOGridCustomization.Where(p => p.FieldId == Convert.ToInt32(readerExtraFileds["iFieldId"])).FirstOrDefault<POGridCustomization>();
                            grid.Exist = true;
                            grid.Width = Convert.ToInt32(readerExtraFileds["iWidth"]);
                            grid.ColumnIndex = Convert.ToInt32(readerExtraFileds["iColumnIndex"]);
                        }
                    }
                    readerExtraFileds.Close();
                    readerExtraFileds.Dispose();
                }
                return lisPOGridCustomization;
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return null;
            }
        }
        #endregion

        #region SavePOCustomization
        /// <summary>
        /// To save po customization for customer portal
        /// </summary>
        /// <param name="arrGridCustomization"></param>
        /// <param name="iCompanyId"></param>
        /// <returns></returns>
        public string SavePOCustomization(Focus.Masters.DataStructs.POGridCustomization[] arrGridCustomization, int iCompanyId)
        {
            // Replaces the whole saved purchase-order grid layout: all rows are deleted, then one
            // INSERT per column is batched into a single command. Returns an empty string on
            // success, or the exception message.
            m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            string Message = string.Empty;
            DbCommand Command = null;
            Command = m_db.DbProviderFactory.CreateCommand();
            Command.CommandType = CommandType.Text;
            Param oParam = new Param();
            string sQuery = "";

            using (m_dbCon = m_db.CreateConnection())
                try
                {
                    m_dbCon.Open();
                    string sCommandText = string.Format(@"Delete from cCore_PortalPOCustomization");
                    Command.CommandText = sCommandText;
                    m_db.ExecuteNonQuery(Command);
                    StringBuilder sbSql = new StringBuilder();
                    for (int i = 0; i < arrGridCustomization.Length; i++)
                    {
                        sQuery = "";
                        // The column index saved is the entry's position i in the array, not its
                        // ColumnIndex value, and a width of 0 is saved as 150; the third entry
                        // with width 0 is stored with index 2 and width 150. Names and headers
                        // bind as numbered parameters on the shared command.
                        sQuery = string.Format(@"insert into cCore_PortalPOCustomization
                                    (sFieldName,sHeaderText,iWidth,iColumnIndex,iFieldId) 
                                    Values (@sFieldName{0},@sHeaderText{0},{1},{0},{2}) ;", i,
                                    arrGridCustomization[i].Width == 0 ? 150 : arrGridCustomization[i].Width, arrGridCustomization[i].FieldId);
                        m_db.AddInParameter(Command, string.Format("@sFieldName{0}", i), DbType.String, arrGridCustomization[i].FieldName ?? string.Empty);
                        m_db.AddInParameter(Command, string.Format("@sHeaderText{0}", i), DbType.String, arrGridCustomization[i].HeaderText ?? string.Empty);
                        sbSql.Append(sQuery);
                    }
                    // An empty array leaves only the delete, which clears all saved columns.
                    if (sbSql.ToString().Trim() != "")
                    {
                        Command.CommandText = sbSql.ToString();
                        m_db.ExecuteNonQuery(Command);
                    }
                }
                catch (Exception ex)
                {
                    Message = ex.Message;
                    return Message;
                }
                finally
                {
                    if (m_dbCon != null && m_dbCon.State == ConnectionState.Open)
                    {
                        m_dbCon.Close();
                    }
                }
            return Message;
        }
        #endregion

        #region UpdateEmailInFocus8Erp
        /// <summary>
        /// Refreshes the e-mail and sets iStatus 1 on an existing cCore_CustomerDetails row for the
        /// company, account and storer flag, in the database chosen by -2; it never inserts.
        /// Returns false on an exception.
        /// </summary>
        public bool UpdateEmailInFocus8Erp(string sEmail, int iAccountId, int iCompanyId, bool bStorer = false)
        {
            m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(-2);
            DbCommand cmd = null;

            using (m_dbCon = m_db.CreateConnection())
                try
                {
                    m_dbCon.Open();

                    string query = string.Empty;

                    // bStorer is written into the text as 0 or 1, and IsNull treats a missing flag
                    // as 0, so a customer row without a flag still matches when bStorer is false.
                    query = string.Format(@"
                    if exists (select * from cCore_CustomerDetails where iCompanyId={0} and iAccountId={1} and IsNull(bStorer,0) = {2})
			        begin
					     update cCore_CustomerDetails set iStatus=1, sEmail = @sEmail 
                            where iCompanyId={0} and iAccountId={1} and IsNull(bStorer,0) = {2}
			        end", iCompanyId, iAccountId, Convert.ToByte(bStorer));
                    cmd = m_db.GetSqlStringCommand(query);
                    // A null e-mail is written as an empty string.
                    m_db.AddInParameter(cmd, "@sEmail", DbType.String, sEmail ?? string.Empty);
                    m_db.ExecuteNonQuery(cmd);
                }
                catch (Exception)
                {
                    m_dbCon.Close();
                    return false;
                }
                finally
                {
                    if ((cmd != null) && (cmd.Connection != null) && (cmd.Connection.State == System.Data.ConnectionState.Open))
                        cmd.Connection.Close();

                    if (m_dbCon.State != ConnectionState.Closed) m_dbCon.Close();
                }

            return true;
        }
        #endregion
    }
}
