extern alias MailUtilities;

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.DatabaseFactory;
using Focus.Masters.DataStructs;
using Focus.TranSettings.BL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Focus.Masters.BL
{
    /// <summary>
    /// Members of the master authorization that its pieces (018) and MasterGeneration call and no
    /// piece holds: a record's entry into its authorization flow (the level its conditions pick,
    /// the level's approvers, their alerts and mails, its escalations), the alerts and mails of a
    /// level's decision, and the reading of a level's approvers and escalations.
    /// </summary>
    public partial class Authorization
    {
        /// <summary>
        /// Puts a master record into the masters authorization flow of its type (the flow in force
        /// on the record's date, m_iRecordModifiedDate): at the first level the record takes the
        /// flow's initial status (iStatus, iAuthStatus 0, the debtor's credit limit suspended as
        /// the flow says); with no level to pass it is authorized at once. Of the levels at
        /// m_iLevel, each whose date and time window and conditions the record meets gives the
        /// record its status and enters the record (tCore_MasterAuth, status 0) with its users or
        /// roles (tCore_MasterAuthUsers), whom the level's "received" alert and mail reach, and
        /// its escalations (m_lstAuthEsclationData). When no level there applies, the next level is
        /// tried. Returns the node of the last level entered, 0 for none; errors go to strError.
        /// </summary>
        public int GetMasterAuthorization(int iMasterTypeId, int iMasterId, int iCompanyId, ref DbTransaction Trans, ref int iErrorNo, ref string strError, int iYear)
        {
            int iAuthNodeId = 0;
            try
            {
                m_iMasterTypeId = iMasterTypeId;
                m_iCompanyId = iCompanyId;
                m_iNewlyCreatedMasterId = iMasterId;
                if (m_db == null)
                {
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId);
                }
                if (strMasterName == string.Empty)
                {
                    strMasterName = new MasterCommon(iCompanyId).GetMasterNameByMasterTypeId(iMasterTypeId, iCompanyId, ref strError);
                }
                if (m_lstAuthEsclationData == null)
                {
                    m_lstAuthEsclationData = new List<AuthEsclationData>();
                }
                AuthorizationMasterTrans objAuthorization = GetAuthorization((int)AuthorizationTypes.Masters, iMasterTypeId, iMasterId, m_iRecordModifiedDate, iCompanyId, ref iErrorNo, ref strError);
                bool bNoLevel = objAuthorization == null || objAuthorization.AuthorizationDetails == null || objAuthorization.AuthorizationDetails.Length == 0;
                if (m_iLevel == 0)
                {
                    if (bNoLevel)
                    {
                        KeepUnpostedFinalStatus(iMasterId, objAuthorization == null ? 0 : objAuthorization.KeepUnpostedFinalStatus, ref Trans, ref strError);
                        return 0;
                    }
                    SetMasterStatus(iMasterId, objAuthorization.KeepUnpostedInitialStatus, iCompanyId, ref Trans, ref strError);
                    SetMasterAuthStatus(iMasterId, (int)AuthorizationStatus.Unposted, iCompanyId, ref Trans, ref strError);
                    if (iMasterTypeId == (int)MasterType.Debtor)
                    {
                        SuspendCreditLimit(iMasterId, objAuthorization.KeepUnpostedInitialSuspendCreditLimit, ref Trans, ref strError);
                    }
                }
                if (bNoLevel)
                {
                    return 0;
                }

                bLevelAvailable = false;
                int iTime = Time.TimeToInt(DateTime.Now);
                foreach (AuthorizationDetails objDetail in objAuthorization.AuthorizationDetails)
                {
                    if (objDetail.DateRange && ((objDetail.FromDate > 0 && m_iRecordModifiedDate < objDetail.FromDate) || (objDetail.ToDate > 0 && m_iRecordModifiedDate > objDetail.ToDate)))
                        continue;
                    if (objDetail.TimeRange && (iTime < objDetail.FromTime || iTime > objDetail.ToTime))
                        continue;
                    if (!objDetail.ConditionNotReq && objDetail.FilterCondition != null && objDetail.FilterCondition.Length > 0
                        && !RecordMeetsCondition(objDetail.FilterCondition, iMasterTypeId, iMasterId, ref Trans, ref strError))
                        continue;

                    // The level applies: the record takes the level's status.
                    SetMasterStatus(iMasterId, objDetail.Status, iCompanyId, ref Trans, ref strError);
                    if (iMasterTypeId == (int)MasterType.Debtor)
                    {
                        SuspendCreditLimit(iMasterId, objDetail.SuspendCreditLimit, ref Trans, ref strError);
                    }
                    bLevelAvailable = true;
                    // A level the record entered before is set back to pending inside the check.
                    if (CheckLevelAlreadyInserted(objDetail.AuthorizationDetailId, iMasterTypeId, iMasterId, ref strError))
                        continue;

                    iAuthNodeId = objDetail.AuthorizationDetailId;
                    int iAuthId = InsertMasterAuth(objDetail.AuthorizationDetailId, iMasterTypeId, iMasterId, ref Trans, ref strError);
                    List<AuthorizationUserSelection> lstSelection = objDetail.ListAuthorizationUserSelection ?? new List<AuthorizationUserSelection>();
                    // The level's alert text and mail settings are the same for every selection: read once.
                    string strMessage = null;
                    SMTPSettings objSMTPSettings = null;
                    foreach (AuthorizationUserSelection objSelection in lstSelection)
                    {
                        int iUserOrRoleId = objSelection.UserSelectionFlagId == (int)UserSelectionFlag.USER ? objSelection.UserId
                            : objSelection.UserSelectionFlagId == (int)UserSelectionFlag.ROLE ? objSelection.RoleId : objSelection.DesignationId;
                        InsertMasterAuthUsers(iAuthId, objSelection.UserSelectionFlagId != (int)UserSelectionFlag.USER, iUserOrRoleId, ref Trans, ref strError);

                        List<IdNamePair> lstUsers = GetSelectionUsers(m_db, objSelection.UserSelectionFlagId, iUserOrRoleId, FConvert.GetYearId(iCompanyId));
                        if (objDetail.ReceivedAlertTemplateId > 0)
                        {
                            if (strMessage == null)
                            {
                                HeaderGroup[] arrGroups = objMasterCustomization.GetTemplateFields(objDetail.ReceivedAlertTemplateId, iMasterTypeId, iMasterId, objSelection.UserId, iCompanyId, ref strError);
                                strMessage = objMasterCustomization.GetTemplateMessage(objDetail.ReceivedAlertTemplateId, arrGroups, objSelection.UserId, iCompanyId, ref strError);
                            }
                            SendAlerts(strMessage, lstUsers, 0, AlertPurpose.AuthorizationReceived);
                        }
                        if (objDetail.Received && (objDetail.ReceivedEmailTemplateId > 0 || objDetail.ReceivedEmailHeaderTemplateId > 0))
                        {
                            if (objSMTPSettings == null)
                                objSMTPSettings = new Preference().LoadMailSettings(iCompanyId);
                            SendEmailOfSpecificTempleteOnAuth(objDetail.ReceivedEmailHeaderTemplateId, objDetail.ReceivedEmailTemplateId, iMasterId, objSelection.UserId,
                                lstUsers, objSMTPSettings, ref strError);
                        }
                    }

                    // The level's escalations fall due on their own schedules.
                    if (IsEscalationExists(iCompanyId, iMasterTypeId, iMasterId, objDetail.AuthorizationDetailId, ref strError))
                    {
                        foreach (AuthorizationEscalation objEscalation in GetEsclationForPosting(iCompanyId, iMasterTypeId, objDetail.AuthorizationDetailId))
                        {
                            m_lstAuthEsclationData.Add(new AuthEsclationData
                            {
                                MasterTypeId = iMasterTypeId,
                                MasterId = iMasterId,
                                AuthNodeId = objDetail.AuthorizationDetailId,
                                Escalation = objEscalation,
                                Schedule = SetEsclationScheduler(iCompanyId, iMasterId, iMasterTypeId, objDetail.AuthorizationDetailId, objEscalation)
                            });
                        }
                    }
                }
                if (!bLevelAvailable)
                {
                    m_iLevel += 1;
                    iAuthNodeId = GetMasterAuthorization(iMasterTypeId, iMasterId, iCompanyId, ref Trans, ref iErrorNo, ref strError, iYear);
                }
                return iAuthNodeId;
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strError = ex.Message;
                return iAuthNodeId;
            }
        }

        /// <summary>
        /// Whether the record (in the caller's transaction) meets a level's conditions: each
        /// condition's field (its id among the master type's fields) is the column of that name in
        /// the master's table, compared as text when the column holds text, else as a number. A
        /// field that is no column of the table is a condition the record does not meet.
        /// </summary>
        private bool RecordMeetsCondition(AdvanceFilterQuery[] arrCondition, int iMasterTypeId, int iMasterId, ref DbTransaction Trans, ref string strError)
        {
            Dictionary<string, Type> dicColumns = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
            DbCommand dbCmd = m_db.GetSqlStringCommand("select top 0 * from " + strMasterName);
            using (IDataReader drColumns = m_db.ExecuteReader(dbCmd, Trans))
            {
                for (int i = 0; i < drColumns.FieldCount; i++)
                    dicColumns[drColumns.GetName(i)] = drColumns.GetFieldType(i);
            }
            foreach (AdvanceFilterQuery objCondition in arrCondition)
            {
                if (objCondition.Conjunction == 10)
                    continue;
                dbCmd = m_db.GetSqlStringCommand("select sFieldName from vmuCore_MasterFields With (ReadUncommitted) where iMasterId=@iMasterTypeId and iFieldId=@iFieldId");
                m_db.AddInParameter(dbCmd, "@iMasterTypeId", DbType.Int32, iMasterTypeId);
                m_db.AddInParameter(dbCmd, "@iFieldId", DbType.Int32, objCondition.FieldId);
                string strColumn = Convert.ToString(m_db.ExecuteScalar(dbCmd, Trans));
                Type objType;
                if (!dicColumns.TryGetValue(strColumn, out objType))
                    return false;
                objCondition.Name = strColumn;
                objCondition.FieldName = strColumn;
                objCondition.iValueType = objType == typeof(string) ? MasterDataType.String : MasterDataType.Numeric;
            }
            dbCmd = m_db.GetSqlStringCommand("select count(*) from (select * from " + strMasterName + " where iMasterId=@iMasterId) Rec " + FConvert.GetFilterString(arrCondition));
            m_db.AddInParameter(dbCmd, "@iMasterId", DbType.Int32, iMasterId);
            return Convert.ToInt32(m_db.ExecuteScalar(dbCmd, Trans)) > 0;
        }

        /// <summary>
        /// Enters the record at a level (pending, active) and gives the row's id, 0 when it could
        /// not be written.
        /// </summary>
        private int InsertMasterAuth(int iAuthNodeId, int iMasterTypeId, int iMasterId, ref DbTransaction Trans, ref string strError)
        {
            try
            {
                DbCommand dbCmd = m_db.GetSqlStringCommand(@"insert into tCore_MasterAuth (iAuthNodeId, iMasterTypeId, iMasterId, iStatus, bInActive)
                                values (@iAuthNodeId, @iMasterTypeId, @iMasterId, 0, 0); select isnull(scope_identity(), 0) iAuthId");
                m_db.AddInParameter(dbCmd, "@iAuthNodeId", DbType.Int32, iAuthNodeId);
                m_db.AddInParameter(dbCmd, "@iMasterTypeId", DbType.Int32, iMasterTypeId);
                m_db.AddInParameter(dbCmd, "@iMasterId", DbType.Int32, iMasterId);
                dbCmd.CommandTimeout = 0;
                return Convert.ToInt32(m_db.ExecuteScalar(dbCmd, Trans));
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// Adds a user (bRole false) or a role to a record's level, not acted on yet (status 0, no
        /// date or time), as the escalation adds its users.
        /// </summary>
        private void InsertMasterAuthUsers(int iAuthId, bool bRole, int iRoleOrUserId, ref DbTransaction Trans, ref string strError)
        {
            try
            {
                DbCommand dbCmd = m_db.GetSqlStringCommand(@"insert into tCore_MasterAuthUsers (iAuthId, bRole, iRoleOrUserId, iStatus, iAuthDate, iAuthTime)
                                values (@iAuthId, @bRole, @iRoleOrUserId, 0, 0, 0)");
                m_db.AddInParameter(dbCmd, "@iAuthId", DbType.Int32, iAuthId);
                m_db.AddInParameter(dbCmd, "@bRole", DbType.Boolean, bRole);
                m_db.AddInParameter(dbCmd, "@iRoleOrUserId", DbType.Int32, iRoleOrUserId);
                dbCmd.CommandTimeout = 0;
                m_db.ExecuteNonQuery(dbCmd, Trans);
            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }
        }

        /// <summary>
        /// The users a level's user selection names (its flag as UserType, the user or role id),
        /// each with its e-mail as Name, on the database the authorization was read from.
        /// </summary>
        public List<IdNamePair> GetUserList(UserType eUserType, int iUserOrRoleId, int iYearId)
        {
            return GetSelectionUsers(m_db, (int)eUserType, iUserOrRoleId, iYearId);
        }

        /// <summary>
        /// The users a level's selection names, each with its e-mail as Name: the user itself, or
        /// the users of the role in the company's year. A designation names no user here. The
        /// custom forms' authorization (Forms) reads its users through it too.
        /// </summary>
        internal static List<IdNamePair> GetSelectionUsers(Database m_db, int iUserSelectionFlag, int iUserOrRoleId, int iYearId)
        {
            List<IdNamePair> lstUsers = new List<IdNamePair>();
            DbCommand dbCmd;
            if (iUserSelectionFlag == (int)UserSelectionFlag.USER)
            {
                dbCmd = m_db.GetSqlStringCommand("select iUserId, isnull(sEmail, '') sEmail from mSec_Users With (ReadUncommitted) where iUserId=@iId");
            }
            else if (iUserSelectionFlag == (int)UserSelectionFlag.ROLE)
            {
                dbCmd = m_db.GetSqlStringCommand(@"select U.iUserId, isnull(U.sEmail, '') sEmail from mSec_Users U With (ReadUncommitted)
                                join mSec_Users_Roles R With (ReadUncommitted) on R.iUserId = U.iUserId where R.iYearId=@iYearId and R.iERPRole=@iId");
                m_db.AddInParameter(dbCmd, "@iYearId", DbType.Int32, iYearId);
            }
            else
            {
                return lstUsers;
            }
            m_db.AddInParameter(dbCmd, "@iId", DbType.Int32, iUserOrRoleId);
            using (IDataReader drUsers = m_db.ExecuteReader(dbCmd))
            {
                while (drUsers.Read())
                {
                    lstUsers.Add(new IdNamePair { ID = Convert.ToInt32(drUsers["iUserId"]), Name = drUsers["sEmail"].ToString() });
                }
            }
            return lstUsers;
        }

        /// <summary>
        /// Saves one alert (masters module, the master type as its screen, the record as its
        /// parameter) with one detail per user, as the escalation alerts are saved: the record
        /// is m_iNewlyCreatedMasterId. A failure is logged and does not stop the authorization.
        /// </summary>
        private void SendAlerts(string strMessage, List<IdNamePair> lstUserIds, int iUserSelectionFlag, AlertPurpose eAlertPurpose)
        {
            SaveAlert(strMessage, lstUserIds, iUserSelectionFlag, eAlertPurpose, (int)Modules.Masters, m_iMasterTypeId, m_iNewlyCreatedMasterId, m_objCalType, m_iCompanyId, "Authorization.txt");
        }

        /// <summary>
        /// Saves one alert of the module and screen given, the record as its parameter, with one
        /// detail per user (the masters' and the custom forms' authorization alerts). A failure is
        /// logged to strLogFile and does not stop the authorization.
        /// </summary>
        internal static void SaveAlert(string strMessage, List<IdNamePair> lstUserIds, int iUserSelectionFlag, AlertPurpose eAlertPurpose, int iModuleId, int iScreenId, int iRecordId, CalendarType objCalType, int iCompanyId, string strLogFile)
        {
            try
            {
                AlertDetailsStruct[] arrAlertDetails = new AlertDetailsStruct[lstUserIds.Count];
                for (int i = 0; i < lstUserIds.Count; i++)
                {
                    arrAlertDetails[i] = new AlertDetailsStruct();
                    arrAlertDetails[i].UserId = lstUserIds[i].ID;
                    arrAlertDetails[i].DateTime = new FDateTime().NowLong(objCalType);
                    arrAlertDetails[i].iUserSelectionFlag = iUserSelectionFlag;
                    arrAlertDetails[i].RecordId = iRecordId;
                }
                AlertStruct objAlertStruct = new AlertStruct();
                objAlertStruct.Message = strMessage;
                objAlertStruct.ModuleId = iModuleId;
                objAlertStruct.ScreenId = iScreenId;
                objAlertStruct.AlertPurpose = eAlertPurpose;
                objAlertStruct.Params = iRecordId;
                objAlertStruct.AlertDetails = arrAlertDetails;
                int iAlertId = 0;
                string strError = string.Empty;
                new Alert().SaveAlert(objAlertStruct, ref iAlertId, ref strError, iCompanyId);
                if (strError.Length > 0)
                    FConvert.LogFile(strLogFile, "SendAlerts: " + strError);
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strLogFile, "SendAlerts: " + ex.Message);
            }
        }

        /// <summary>
        /// Mails a level's decision (or its receipt) about a master record to each user (Name is
        /// the address), one mail each: the body is the mail layout (iTemplateId) and the subject
        /// the header layout (iHeaderTemplateId; "Authorization" when none), both filled from the
        /// record's fields as print layouts are (Utilities.GenerateTemplate). Users without an
        /// address are left out; a failure goes to strError.
        /// </summary>
        private void SendEmailOfSpecificTempleteOnAuth(int iHeaderTemplateId, int iTemplateId, int iMasterId, int iUserId, List<IdNamePair> lstUserList, SMTPSettings objMailSettings, ref string strError)
        {
            try
            {
                Focus.Common.BL.Utilities objUtilities = new Focus.Common.BL.Utilities();
                string strSubject = "Authorization";
                if (iHeaderTemplateId > 0)
                {
                    HeaderGroup[] arrHeaderGroups = objMasterCustomization.GetTextFields(objUtilities.LoadInvoiceHtmlSource(iHeaderTemplateId, m_iCompanyId), m_iMasterTypeId, iMasterId, m_iCompanyId, ref strError);
                    strSubject = objUtilities.GenerateTemplate(iHeaderTemplateId, arrHeaderGroups, m_iCompanyId);
                }
                string strMessage = string.Empty;
                if (iTemplateId > 0)
                {
                    HeaderGroup[] arrGroups = objMasterCustomization.GetTextFields(objUtilities.LoadInvoiceHtmlSource(iTemplateId, m_iCompanyId), m_iMasterTypeId, iMasterId, m_iCompanyId, ref strError);
                    strMessage = objUtilities.GenerateTemplate(iTemplateId, arrGroups, m_iCompanyId);
                }
                MailUtilities::Focus.Common.DataStructs.Utilities objMail = new MailUtilities::Focus.Common.DataStructs.Utilities();
                foreach (IdNamePair objUser in lstUserList.Where(p => !string.IsNullOrEmpty(p.Name)))
                {
                    FMailMesseges objMessage = new FMailMesseges();
                    objMessage.IsBodyHtml = true;
                    objMessage.Subject = strSubject;
                    objMessage.TO = new string[] { objUser.Name };
                    objMessage.Messege = strMessage;
                    objMessage.FromEmail = objMailSettings.FromUserName;
                    SentMessege objSent = objMail.SendEmail(objMessage, objMailSettings);
                    if (objSent != null && !string.IsNullOrEmpty(objSent.ErrorMessege))
                        strError = objSent.ErrorMessege;
                }
            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }
        }

        /// <summary>
        /// The escalations of a level (mCore_AuthorizationEscalation_&lt;year&gt;) in level order, each
        /// with its users or roles; deleted ones only for an export. When no database is passed,
        /// m_db is used. A failure gives those read so far, with strErrorMsg set.
        /// </summary>
        private List<AuthorizationEscalation> GetAuthorizationEscalationById(bool bIsExport, int iAuthorizationDetailId, ref string strErrorMsg, int iYear, Database objDb = null)
        {
            Database objDB = objDb ?? m_db;
            List<AuthorizationEscalation> lstEscalation = new List<AuthorizationEscalation>();
            try
            {
                DbCommand dbCmd = objDB.GetSqlStringCommand(string.Format(@"select iAuthorizationEscalationId, iAuthorizationDetailId, iEscalationLevelNo, tEscalationTime,
                                iEscalationTimeLimitType, iEscalationSelectionType, isnull(iEscalationFlag, 0) iEscalationFlag, isnull(iOrganizationTypeId, 0) iOrganizationTypeId,
                                isnull(iSendAlertToUser, 0) iSendAlertToUser
                                from mCore_AuthorizationEscalation_{0} With (ReadUncommitted)
                                where iAuthorizationDetailId=@iAuthorizationDetailId and (@bIsExport=1 or isnull(bMarkDeleted, 0)=0) order by iEscalationLevelNo", iYear));
                objDB.AddInParameter(dbCmd, "@iAuthorizationDetailId", DbType.Int32, iAuthorizationDetailId);
                objDB.AddInParameter(dbCmd, "@bIsExport", DbType.Boolean, bIsExport);
                using (IDataReader drEscalation = objDB.ExecuteReader(dbCmd))
                {
                    while (drEscalation.Read())
                    {
                        AuthorizationEscalation objEscalation = new AuthorizationEscalation();
                        objEscalation.AuthorizationEscalationId = Convert.ToInt32(drEscalation["iAuthorizationEscalationId"]);
                        objEscalation.AuthorizationDetailId = Convert.ToInt32(drEscalation["iAuthorizationDetailId"]);
                        objEscalation.EscalationLevelNo = Convert.ToInt32(drEscalation["iEscalationLevelNo"]);
                        objEscalation.EscalationTime = Convert.ToInt32(drEscalation["tEscalationTime"]);
                        objEscalation.EscalationTimeLimitType = Convert.ToInt32(drEscalation["iEscalationTimeLimitType"]);
                        objEscalation.EscalationSelectionType = (EsclationType)Convert.ToInt32(drEscalation["iEscalationSelectionType"]);
                        objEscalation.EscalationFlag = Convert.ToInt32(drEscalation["iEscalationFlag"]);
                        objEscalation.OrganizationTypeId = Convert.ToInt32(drEscalation["iOrganizationTypeId"]);
                        objEscalation.SendAlertToUser = Convert.ToInt32(drEscalation["iSendAlertToUser"]);
                        lstEscalation.Add(objEscalation);
                    }
                }
                foreach (AuthorizationEscalation objEscalation in lstEscalation)
                {
                    objEscalation.AuthorizationEscalationDetails = new List<AuthorizationEscalationDetails>();
                    DbCommand dbCmdUsers = objDB.GetSqlStringCommand(string.Format("select iUserOrRoleID from mCore_AuthorizationEscalationDetails_{0} With (ReadUncommitted) where iAuthorizationEscalationId=@iAuthorizationEscalationId", iYear));
                    objDB.AddInParameter(dbCmdUsers, "@iAuthorizationEscalationId", DbType.Int32, objEscalation.AuthorizationEscalationId);
                    using (IDataReader drUsers = objDB.ExecuteReader(dbCmdUsers))
                    {
                        while (drUsers.Read())
                        {
                            objEscalation.AuthorizationEscalationDetails.Add(new AuthorizationEscalationDetails { AuthorizationEscalationId = objEscalation.AuthorizationEscalationId, UserOrRoleId = Convert.ToInt32(drUsers["iUserOrRoleID"]) });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.ToString();
            }
            return lstEscalation;
        }

        /// <summary>
        /// The users, roles, designations or variables of a level (the level's own flag,
        /// iUserSelectionFlag, says which the saved id is), each with its limit, its limit
        /// conditions and, for an export, the user's or role's name (its other company is matched
        /// by name); deleted ones only for an export. A variable selection (flag 3) carries its
        /// variable. A failure gives those read so far, with iErrorNo -1 and strErrorMsg set.
        /// </summary>
        private List<AuthorizationUserSelection> GetAuthorizationUserSelectionById(bool bIsExport, int iAuthorizationDetailId, int AuthorizationType, int iDocumentID, ref int iErrorNo, ref string strErrorMsg, int iYear, int iUserSelectionFlag)
        {
            List<AuthorizationUserSelection> lstSelection = new List<AuthorizationUserSelection>();
            try
            {
                DbCommand dbCmd = m_db.GetSqlStringCommand(string.Format(@"select iAuthorizationDetailId, iAuthorizationUserSelectionId, isnull(iUserOrRoleOrDesignationId, 0) iUserOrRoleOrDesignationId,
                                isnull(dLimitValue, 0) dLimitValue, isnull(iLimitOn, 0) iLimitOn, isnull(iFrequencyId, 0) iFrequencyId, isnull(bMarkDeleted, 0) bMarkDeleted, isnull(sVariable, '') sVariable
                                from mCore_AuthorizationUserSelection_{0} With (ReadUncommitted)
                                where iAuthorizationDetailId=@iAuthorizationDetailId and (@bIsExport=1 or isnull(bMarkDeleted, 0)=0)", iYear));
                m_db.AddInParameter(dbCmd, "@iAuthorizationDetailId", DbType.Int32, iAuthorizationDetailId);
                m_db.AddInParameter(dbCmd, "@bIsExport", DbType.Boolean, bIsExport);
                using (IDataReader drSelection = m_db.ExecuteReader(dbCmd))
                {
                    while (drSelection.Read())
                    {
                        AuthorizationUserSelection objSelection = new AuthorizationUserSelection();
                        objSelection.AuthorizationDetailId = Convert.ToInt32(drSelection["iAuthorizationDetailId"]);
                        objSelection.AuthorizationUserSelectionId = Convert.ToInt32(drSelection["iAuthorizationUserSelectionId"]);
                        objSelection.UserSelectionFlagId = iUserSelectionFlag;
                        int iId = Convert.ToInt32(drSelection["iUserOrRoleOrDesignationId"]);
                        if (iUserSelectionFlag == (int)UserSelectionFlag.USER)
                            objSelection.UserId = iId;
                        else if (iUserSelectionFlag == (int)UserSelectionFlag.ROLE)
                            objSelection.RoleId = iId;
                        else if (iUserSelectionFlag == (int)UserSelectionFlag.DESIGNATION)
                            objSelection.DesignationId = iId;
                        objSelection.Variable = drSelection["sVariable"].ToString();
                        objSelection.LimitValue = Convert.ToDecimal(drSelection["dLimitValue"]);
                        objSelection.LimitOn = Convert.ToByte(drSelection["iLimitOn"]);
                        objSelection.FrequencyId = Convert.ToByte(drSelection["iFrequencyId"]);
                        objSelection.MarkDeleted = Convert.ToBoolean(drSelection["bMarkDeleted"]);
                        lstSelection.Add(objSelection);
                    }
                }
                foreach (AuthorizationUserSelection objSelection in lstSelection)
                {
                    objSelection.LimitCondition = GetAuthUserFilterCondion(objSelection.AuthorizationUserSelectionId, ref strErrorMsg, iYear, m_db);
                    if (bIsExport && objSelection.UserId > 0)
                        objSelection.UserName = GetName("select sLoginName from mSec_Users With (ReadUncommitted) where iUserId=@iId", objSelection.UserId);
                    else if (bIsExport && objSelection.RoleId > 0)
                        objSelection.RoleName = GetName("select sRoleName from mSec_RoleHeader With (ReadUncommitted) where iRoleId=@iId", objSelection.RoleId);
                }
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.ToString();
            }
            return lstSelection;
        }

        /// <summary>
        /// The authorization flows of a master import, each saved as a new flow of this company
        /// (SaveAuthorizationFlow, with the flow's, its levels', their users' and escalations'
        /// ids cleared). It stops at the first flow refused: iAuthModuleID is then that flow's
        /// document (the master type), strErrorMsg the reason.
        /// </summary>
        public void ImportAuthorizationFlow(AuthorizationMasterTrans[] arrFlows, int iCompanyId, ref int iAuthModuleID, ref string strErrorMsg)
        {
            foreach (AuthorizationMasterTrans objFlow in arrFlows.Where(p => p != null))
            {
                objFlow.AuthorizationId = 0;
                foreach (AuthorizationDetails objDetail in objFlow.AuthorizationDetails ?? new AuthorizationDetails[0])
                {
                    objDetail.AuthorizationDetailId = 0;
                    foreach (AuthorizationUserSelection objSelection in objDetail.ListAuthorizationUserSelection ?? new List<AuthorizationUserSelection>())
                    {
                        objSelection.AuthorizationUserSelectionId = 0;
                        objSelection.AuthorizationDetailId = 0;
                    }
                    foreach (AuthorizationEscalation objEscalation in objDetail.ListAuthorizationEscalation ?? new List<AuthorizationEscalation>())
                    {
                        objEscalation.AuthorizationEscalationId = 0;
                        objEscalation.AuthorizationDetailId = 0;
                    }
                }
                int iErrorNo = 0;
                SaveAuthorizationFlow(iCompanyId, objFlow, ref iErrorNo, ref strErrorMsg);
                if (!string.IsNullOrEmpty(strErrorMsg))
                {
                    iAuthModuleID = objFlow.DocumentId;
                    return;
                }
            }
        }

        /// <summary>The name a one-value query gives for an id.</summary>
        private string GetName(string strQuery, int iId)
        {
            DbCommand dbCmd = m_db.GetSqlStringCommand(strQuery);
            m_db.AddInParameter(dbCmd, "@iId", DbType.Int32, iId);
            return Convert.ToString(m_db.ExecuteScalar(dbCmd));
        }
    }
}
