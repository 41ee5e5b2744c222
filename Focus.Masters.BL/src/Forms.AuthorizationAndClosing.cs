using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.TranSettings.BL;
using Focus.Masters.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.CoreMasters.DataStructs;
using System.Reflection;


namespace Focus.Masters.BL
{
    public partial class Forms
    {
        /// <summary>
        /// CheckNextLevel
        /// Check the authorization level and insert the record in authorization level tables if there are more levels
        /// </summary>
        /// <param name="iCompanyId">
        /// Company Id
        /// </param>
        /// <param name="Trans">
        /// Database Transctipn
        /// </param>
        /// <param name="iErrorNo">
        /// Error Number is the additional parameter that returns the data base error number.
        /// </param>
        /// <param name="strError">
        /// Error message is the string that returns the error message from Try catch block.
        /// </param>
        /// <returns>
        /// The authorization detail node id of the level that was inserted, or 0 if none was inserted
        /// </returns>
        /// <remarks></remarks>
        private int CheckNextLevel(int iCompanyId, ref DbTransaction Trans, ref int iErrorNo, ref string strError)
        {
            // The form table name is cached in strFormName and looked up only when it is empty.
            if (strFormName == string.Empty)
            {
                strFormName = GetFormName(iFormTypeId, iCompanyId, ref strError);
            }

            //iAuthNodeId returns the to detail authorization  node id to get the add some extra functionality.
            //In this particular method it is used to insert alerts and email alerts
            int iAuthNodeId = 0;
            try
            {
                bLevelAvailable = false;
                if (m_db == null)
                {
                    m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                }
                Authorization objAuthorization = new Authorization { m_iLevel = m_iLevel };
                AuthorizationMasterTrans objMasterMaster = new AuthorizationMasterTrans();

                //6.is the auth_type_id for the masters
                int iAuthorizationType = 6;
                // Authorization type 6 selects the master rules; the record's id and modified date
                // pick which rule set and effective details apply.
                objMasterMaster = objAuthorization.GetAuthorization(iAuthorizationType, iFormTypeId, m_iNewlyCreatedFormId, m_iRecordModifiedDate, iCompanyId, ref iErrorNo, ref strError);
                //If no authorization is available, update the primary table with Authorization Status
                if (m_iLevel == 0)
                {
                    // The record first gets the rule's initial "keep unposted" status; matching
                    // details further down overwrite it with their own status.
                    bool bResult = AuthorizeFormStatus(objMasterMaster.KeepUnpostedInitialStatus, iCompanyId, ref Trans, ref strError);
                    if ((objMasterMaster == null || objMasterMaster.AuthorizationDetails == null || objMasterMaster.AuthorizationDetails.Length == 0) & m_iLevel == 0)
                    {
                        int iStatus = (int)AuthorizationStatus.AutoAuthorized;
                        KeepUnpostedFinalStatus(m_iNewlyCreatedFormId, iStatus, ref Trans, ref strError);
                    }
                }

                //If the transaction is already either approved or rejected in previous authorization level then the transaction will not be authorized, it will be approved automatically
                if (objMasterMaster == null || objMasterMaster.AuthorizationDetails == null || objMasterMaster.AuthorizationDetails.Length == 0)
                {
                    int iStatus = (int)AuthorizationStatus.AutoAuthorized;
                    KeepUnpostedFinalStatus(m_iNewlyCreatedFormId, iStatus, ref Trans, ref strError);
                }
                else
                {
                    if (objMasterMaster != null)
                    {
                        string strEvaluatedColumns = "";
                        FFormula objFormula = new FFormula(m_objCalType);
                        if (objMasterMaster.AuthorizationDetails != null && objMasterMaster.AuthorizationDetails.Length != 0)
                        {
                            for (int i = 0; i < objMasterMaster.AuthorizationDetails.Length; i++)
                            {
                                // The date window is checked against the iModifiedDate stored on
                                // the record, read once for each detail.
                                long lDate = GetDateTime("iModifiedDate", ref strError);
                                long lFromDate = 0;
                                long lToDate = 0;
                                int iTime = 0;
                                iTime = Time.TimeToInt(DateTime.Now);


                                //Check the authorization condition

                                if (objMasterMaster.AuthorizationDetails[i].TimeRange != true)
                                {
                                    objMasterMaster.AuthorizationDetails[i].FromTime = (new Time(0, 0, 0));
                                    objMasterMaster.AuthorizationDetails[i].ToTime = (new Time(23, 59, 59));
                                }
                                if (objMasterMaster.AuthorizationDetails[i].FromDate > 0)
                                {
                                    lFromDate = new FDateTime(objMasterMaster.AuthorizationDetails[i].FromDate, objMasterMaster.AuthorizationDetails[i].FromTime, m_objCalType).Value;
                                }

                                if (objMasterMaster.AuthorizationDetails[i].ToDate > 0)
                                {
                                    lToDate = new FDateTime(objMasterMaster.AuthorizationDetails[i].ToDate, objMasterMaster.AuthorizationDetails[i].ToTime, m_objCalType).Value;
                                }
                                // A detail whose date window does not contain the record's
                                // modified date is skipped. With both bounds 0 every date passes.
                                if ((lFromDate != 0 && lDate < lFromDate) || (lToDate != 0 && lDate > lToDate))
                                {
                                    continue;
                                }

                                if (objMasterMaster.AuthorizationDetails[i].TimeRange == true)
                                {
                                    // The time window is compared with the current clock time, not
                                    // with the record's time.
                                    if (iTime < objMasterMaster.AuthorizationDetails[i].FromTime || iTime > objMasterMaster.AuthorizationDetails[i].ToTime)
                                    {
                                        continue;
                                    }
                                }
                                // A detail whose FilterCondition is null is never applied. An
                                // empty array still goes through EvaluateCondition, which then
                                // matches on iFormId alone.
                                if (objMasterMaster.AuthorizationDetails[i].FilterCondition != null)
                                {
                                    if (objMasterMaster.AuthorizationDetails[i].FilterCondition.Length !=0)
                                    {
                                        for (int index = 0; index < objMasterMaster.AuthorizationDetails[i].FilterCondition.Length; index++)
                                        {
                                            // Field ids must be turned into field names before
                                            // GetFilterString builds the condition text.
                                            objMasterMaster.AuthorizationDetails[i].FilterCondition[index].FieldName = GetFilterfieldName(objMasterMaster.AuthorizationDetails[i].FilterCondition[index].FieldId, objMasterMaster.DocumentId, iCompanyId, ref strError);
                                        }
                                    }

                                    string strConditionQuery = GetFilterString(objMasterMaster.AuthorizationDetails[i].FilterCondition, ref strError);
                                    // A count above 0 means this record meets the condition.
                                    // Errors in EvaluateCondition return 0, so a failing condition
                                    // counts as not matched.
                                    if (EvaluateCondition(strConditionQuery, ref strError) > 0)
                                    {
                                        //else Update the level authorization and Authorization Status in the Primary table
                                        AuthorizeFormStatus(objMasterMaster.AuthorizationDetails[i].Status, iCompanyId, ref Trans, ref strError);

                                        // This prevents a second tCore_FormAuth row for the same
                                        // level when the record is saved again. An existing level
                                        // has its status updated inside the check.
                                        bool bLevelAlreadyInserted = CheckLevelAlreadyInserted(objMasterMaster.AuthorizationDetails[i].AuthorizationDetailId, m_iFormTypeId, m_iNewlyCreatedFormId, ref strError);
                                        if (!bLevelAlreadyInserted)
                                        {
                                            iAuthNodeId = objMasterMaster.AuthorizationDetails[i].AuthorizationDetailId;
                                            // The level row starts with status 0. The returned
                                            // iAuthId links the approver rows inserted below; it
                                            // is 0 if the insert failed.
                                            int iAuthId = InsertFormAuth(objMasterMaster.AuthorizationDetails[i].AuthorizationDetailId, 0, ref Trans, ref strError);
                                            bool bAuthorizeStatus = AuthorizeFormStatus(objMasterMaster.AuthorizationDetails[i].Status, iCompanyId, ref Trans, ref strError);
                                            for (int iUserCount = 0; iUserCount < objMasterMaster.AuthorizationDetails[i].ListAuthorizationUserSelection.Count; iUserCount++)
                                            {
                                                /*condition selected Users or roles
                                                 This function inserts the selected user or role wise in the authentication details table.*/
                                                int Id = objMasterMaster.AuthorizationDetails[i].ListAuthorizationUserSelection[iUserCount].UserSelectionFlagId == 0 ? objMasterMaster.AuthorizationDetails[i].ListAuthorizationUserSelection[iUserCount].UserId : objMasterMaster.AuthorizationDetails[i].ListAuthorizationUserSelection[iUserCount].RoleId;
                                                InsertFormAuthUsers(iAuthId, Convert.ToBoolean(objMasterMaster.AuthorizationDetails[i].UserSelectionFlag), Id, ref Trans, ref strError);

                                                string strUserList = "";

                                                // The year id chooses the company database in which
                                                // the role's users are looked up.
                                                int iTempYear = Convert.ToInt32(FConvert.GetYearId(m_iCompanyId));
                                                //Get list of users associated with idRole present in the respective db of the company

                                                List<IdNamePair> list = GetUserList((UserType)(byte)(objMasterMaster.AuthorizationDetails[i].UserSelectionFlag), Id, iTempYear);


                                                if (objMasterMaster.AuthorizationDetails[i].ReceivedAlertTemplateId > 0)
                                                {
                                                    SendAlertOfSpecificTemplete(objMasterMaster.AuthorizationDetails[i].ReceivedAlertTemplateId,
                                                        objMasterMaster.AuthorizationDetails[i].ListAuthorizationUserSelection[iUserCount].UserId, list,
                                                        0, AlertPurpose.AuthorizationReceived, ref strError);
                                                }

                                                if (objMasterMaster.AuthorizationDetails[i].ReceivedSmsTemplateId > 0)
                                                {
                                                    SendSMSOfSpecificTemplete(objMasterMaster.AuthorizationDetails[i].ReceivedSmsTemplateId,
                                                        objMasterMaster.AuthorizationDetails[i].ListAuthorizationUserSelection[iUserCount].UserId,
                                                         ref strError);
                                                }

                                                if (objMasterMaster.AuthorizationDetails[i].ReceivedEmailTemplateId > 0)
                                                {
                                                    Focus.TranSettings.BL.Preference obj = new Focus.TranSettings.BL.Preference();
                                                    SMTPSettings objMailSettings = obj.LoadMailSettings(m_iCompanyId);

                                                    //3. Send email
                                                    SendEmailOfSpecificTemplete(objMasterMaster.AuthorizationDetails[i].ReceivedEmailTemplateId,
                                                    objMasterMaster.AuthorizationDetails[i].ListAuthorizationUserSelection[iUserCount].UserId,
                                                     list, objMailSettings, ref strError);
                                                }
                                            }
                                        }
                                        // Any matched detail marks the level as found. Later
                                        // details at the same level are still evaluated, so
                                        // several can apply together.
                                        bLevelAvailable = true;
                                    }//For evaluation condition based on Evaluation columns
                                }// For the UserAuthorizationFilterCondition
                            }// for all the Authorization Details
                            // When nothing matched at this level, the next level is tried
                            // recursively. Its node id replaces the current one.
                            if (bLevelAvailable == false)
                            {
                                m_iLevel += 1;
                                iAuthNodeId = CheckNextLevel(iCompanyId, ref Trans, ref iErrorNo, ref strError);
                            }
                        }// If AuthorizationDetails is not null
                    }// If there is some record in table for Authorization
                }
                
                return iAuthNodeId;
            }//Try
            catch (Exception ex)
            {
                // Exceptions are not rethrown. The caller sees the message in strError and the
                // node id reached so far.
                strError = ex.Message;
                return iAuthNodeId;
            }//Catch
        } // CheckNextLevel()

        /// <summary>
        /// Get userId of user which created form
        /// </summary>
        /// <param name="iFormId"></param>
        /// <returns></returns>
        private int GetCreatedByUserId(int iFormId)
        {
            try
            {
                string strQuery = string.Empty;
                // The creator is read without locks. Any failure, including a missing row, yields
                // 0.
                strQuery = string.Format(@"Select iCreatedBy from {0} With (ReadUncommitted)  where iFormId={1}
                                ", strFormName, iFormId);
                DbCommand dbCmd = null;
                dbCmd = m_db.GetSqlStringCommand(strQuery);
                dbCmd.CommandTimeout = 0;
                return (Convert.ToInt32(m_db.ExecuteScalar(dbCmd)));
            }
            catch (Exception)
            {
                return 0;
            }
        }
        /// <summary>
        /// AuthorizeFormStatus
        /// Update the Authorization status in the primary data base table
        /// </summary>
        /// <param name="iStatus">
        /// iStatus is the integer that gives the authorization status which will be updated in the Primary table
        /// </param>
        /// <param name="iCompanyId">
        /// Company Id
        /// </param>
        /// <param name="Trans">
        /// Database Transaction
        /// </param>
        /// <param name="strError">
        /// Error message is the string that returns the error message from Try catch block.
        /// </param>
        /// <returns>False is returned even when the Authorization status is not updated in the primary table</returns>
        /// <remarks></remarks>
        private bool AuthorizeFormStatus(int iStatus, int iCompanyId, ref DbTransaction Trans, ref string strError)
        {
            string strQuery = "";
            try
            {
                if (strFormName == string.Empty)
                {
                    strFormName = GetFormName(m_iFormTypeId, iCompanyId, ref strError);
                }

                // The row is chosen by m_iNewlyCreatedFormId, so that field must hold the record
                // being authorized.
                strQuery = string.Format(" update {0} set iAuthStatus={1} where iFormId={2} "
                                        , strFormName, iStatus, m_iNewlyCreatedFormId);


                DbCommand dbCmd = null;
                dbCmd = m_db.GetSqlStringCommand(strQuery);
                dbCmd.CommandTimeout = 0;
                m_db.ExecuteNonQuery(dbCmd, Trans);

                return true;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return false;
            }

        } // AuthorizeFormStatus()

        /// <summary>
        /// This function return the modified date for the current form.
        /// </summary>
        /// <param name="strFieldName">
        /// strFieldName is the string that gives the field name to retrieve from the primary data base table
        /// </param>
        /// <param name="strError">
        /// Error message is the string that returns the error message from Try catch block.
        /// </param>
        /// <returns></returns>
        private long GetDateTime(string strFieldName, ref string strError)
        {
            try
            {
                string strFormNames = GetFormName(m_iFormTypeId, m_iCompanyId, ref strError);

                string strQuery = String.Format("select iModifiedDate  from {0} where iFormId={1}", strFormName, m_iNewlyCreatedFormId);
                DbCommand dbCmd = m_db.GetSqlStringCommand(strQuery);
                return Convert.ToInt64(m_db.ExecuteScalar(dbCmd));
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// This function evalues the user defined filter conditions. This function is used for further authorization.
        /// It returns the number of records of the current form that match the condition.
        /// </summary>
        /// <param name="strConditionQuery">
        /// Filter condition query for the current form
        /// </param>
        /// <param name="strError">
        /// strError holds the error message
        /// </param>
        /// <returns></returns>
        private int EvaluateCondition(string strConditionQuery, ref string strError)
        {
            try
            {
                string strQuery = "";



                // The view name is "v" followed by the table name. A non-empty condition must
                // already begin with a WHERE clause, because " And iFormId=" is appended. For
                // example, "where x=1" with form 5 gives "SELECT Count(*) from vT where x=1 And
                // iFormId=5".
                strQuery = " SELECT Count(*) from v" + strFormName + " ";


                if (strConditionQuery.Trim().Length > 0)
                {
                    strQuery = strQuery + strConditionQuery + " And iFormId=" + m_iNewlyCreatedFormId.ToString();
                }
                else
                {
                    strQuery = strQuery + " Where iFormId=" + m_iNewlyCreatedFormId.ToString();
                }

                DbCommand dbCmd = null;
                dbCmd = m_db.DbProviderFactory.CreateCommand();
                dbCmd = m_db.GetSqlStringCommand(strQuery);
                dbCmd.CommandTimeout = 0;
                return Convert.ToInt32(m_db.ExecuteScalar(dbCmd));
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return 0;
            }
        }
        /// <summary>
        /// Check the Form auth table for availability of already inserted value.
        /// </summary>
        /// <param name="iAuthorizationDetailId">
        /// AuthorizationDetail id that should be checked
        /// </param>
        /// <param name="iFormTypeId">
        /// Form Type Id 
        /// </param>
        /// <param name="iFormId">
        /// Form Id
        /// </param>
        /// <param name="strError">
        /// Error Message - Message will be returned as out parameter
        /// </param>
        /// <returns>
        /// return TRUE/FALSE
        /// </returns>
        private bool CheckLevelAlreadyInserted(int iAuthorizationDetailId, int iFormTypeId, int iFormId, ref string strError)
        {
            try
            {
                string strQuery = string.Empty;
                // The placeholders are in reverse order: {0} is the detail id, {1} the form type,
                // {2} the form id.
                strQuery = string.Format(@"Select case when COUNT(*)>0 then 1 else 0 end  from tCore_FormAuth with (ReadUncommitted) where iFormId={2} and iFormTypeId={1} and iAuthNodeId={0}", iAuthorizationDetailId, iFormTypeId, iFormId);
                DbCommand dbCmd = null;
                dbCmd = m_db.GetSqlStringCommand(strQuery);
                bool bLevelAlreadyExist = false;
                dbCmd.CommandTimeout = 0;
                bLevelAlreadyExist = Convert.ToBoolean(m_db.ExecuteScalar(dbCmd));
                if (bLevelAlreadyExist)
                {
                    // Checking has a side effect: an existing level has its status refreshed
                    // before true is returned.
                    UpdateStatusIfLevelAlreadyExist(iAuthorizationDetailId.ToString(), iFormTypeId, iFormId, ref strError);
                }
                return bLevelAlreadyExist;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Insert Level into the Form Auth level table. It insert the level upto which the authentication is inserted
        /// </summary>
        /// <param name="iAuthNodeId">
        /// Detail Auth Node Id for particular level
        /// </param>
        /// <param name="iStatus">
        /// iStatus is the integer value to check the authorization status - Pending, Authorized or Rejected
        /// </param>
        /// <param name="Trans">
        /// Context type database transaction
        /// </param>
        /// <param name="strError">
        /// Error message is the string that returns the error message from Try catch block.
        /// </param>
        /// <returns>iAuthId is returned</returns>
        private int InsertFormAuth(int iAuthNodeId, int iStatus, ref DbTransaction Trans, ref string strError)
        {
            try
            {
                int iAuthId = 0;



                // @@Identity returns the last identity created in the session, including
                // identities created by triggers. isnull turns a missing value into 0.
                string strQuery = string.Format(@"Insert Into tCore_FormAuth (iAuthNodeId,iFormTypeId,iFormId,iStatus) values ({0},{1},{2},{3});  Select isnull(@@Identity,0) iAuthId ", iAuthNodeId, m_iFormTypeId, m_iNewlyCreatedFormId, iStatus);

                DbCommand dbCmd = null;
                dbCmd = m_db.DbProviderFactory.CreateCommand();
                dbCmd = m_db.GetSqlStringCommand(strQuery);
                dbCmd.CommandTimeout = 0;
                iAuthId = Convert.ToInt32(m_db.ExecuteScalar(dbCmd, Trans));

                return iAuthId;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return 0;
            }
        }
        /// <summary>
        /// InsertFormAuthUsers
        /// Insert the user details into the database.
        /// </summary>
        /// <param name="iAuthId">
        /// iAuthId is the integer value for the Authorization Id in the database
        /// </param>
        /// <param name="bRole">
        /// bRole is the boolean value that gives whether the authorization is done by role  or by users
        /// </param>
        /// <param name="iRoleOrUserId">
        /// iRoleOrUserId is the integer for Role or User
        /// </param>
        /// <param name="Trans">
        /// context type database transaction
        /// </param>
        /// <param name="strError">
        /// Error message is the string that returns the error message from Try catch block.
        /// </param>
        private void InsertFormAuthUsers(int iAuthId, bool bRole, int iRoleOrUserId, ref DbTransaction Trans, ref string strError)
        {
            try
            {

                // New approver rows start with status 0 and a zero date and time, meaning not yet
                // acted on.
                string strQuery = string.Format(@"Insert Into tCore_FormAuthUsers (iAuthId, bRole, iRoleOrUserId, iStatus, iAuthDate, iAuthTime) values ({0},{1},{2},0,0,0) ", iAuthId, bRole ? 1 : 0, iRoleOrUserId);

                DbCommand dbCmd = null;
                dbCmd = m_db.DbProviderFactory.CreateCommand();
                dbCmd = m_db.GetSqlStringCommand(strQuery);
                dbCmd.CommandTimeout = 0;
                iAuthId = Convert.ToInt32(m_db.ExecuteNonQuery(dbCmd, Trans));

            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }
        }


        /// <summary>
        /// Send alerts to the particular users based on id passed.
        /// </summary>
        /// <param name="iTemplateId">
        /// Alert message template Id
        /// </param>
        /// <param name="iUserId">
        /// Logged in User Id. This function send the notifications of the user who has authorized the transaction
        /// </param>
        /// <param name="lstUserList">
        /// This is the List of users
        /// </param>
        /// <param name="iUserSelectionFlag">
        /// This will define whether the authentication is from user or from role
        /// </param>
        /// <param name="eAlertPurpose">
        /// Authorization alert purpose whether it is about Approval or Authorization
        /// </param>
        /// <param name="strError">
        /// Error Message - Message will be returned as out parameter
        /// </param>
        private void SendAlertOfSpecificTemplete(int iTemplateId, int iUserId, List<IdNamePair> lstUserList, int iUserSelectionFlag, AlertPurpose eAlertPurpose, ref string strError)
        {
            HeaderGroup[] objHeaderGroup = objMasterCustomization.GetTemplateFields(iTemplateId, m_iFormTypeId, m_iNewlyCreatedFormId, iUserId, m_iCompanyId, ref strError);
            string strAlert = objMasterCustomization.GetTemplateMessage(iTemplateId, objHeaderGroup, iUserId, m_iCompanyId, ref strError);
            SendAlerts(strAlert, lstUserList, iUserSelectionFlag, eAlertPurpose);
        }

        /// <summary>
        /// Builds the sms message for the particular user based on id passed.
        /// </summary>
        /// <param name="iTemplateId">
        /// SMS message template Id
        /// </param>
        /// <param name="iUserId">
        /// logged in userId
        /// </param>
        /// <param name="strError">
        /// Error Message - Message will be returned as out parameter
        /// </param>
        private void SendSMSOfSpecificTemplete(int iTemplateId, int iUserId, ref string strError)
        {
            HeaderGroup[] objHeaderGroup = objMasterCustomization.GetTemplateFields(iTemplateId, m_iFormTypeId, m_iNewlyCreatedFormId, iUserId, m_iCompanyId, ref strError);
            string strAlert = objMasterCustomization.GetTemplateMessage(iTemplateId, objHeaderGroup, iUserId, m_iCompanyId, ref strError);
        }

        /// <summary>
        /// Send email alerts to the particular users based on id passed.
        /// </summary>
        /// <param name="iTemplateId">
        /// Email message template Id
        /// </param>
        /// <param name="iUserId">
        /// Logged in User Id. This function send the notifications of the user who has authorized the transaction
        /// </param>
        /// <param name="lstUserList">
        /// This is the List of users
        /// </param>
        /// <param name="objMailSettings"></param>
        /// <param name="strError">
        /// Error Message - Message will be returned as out parameter
        /// </param>
        private void SendEmailOfSpecificTemplete(int iTemplateId, int iUserId, List<IdNamePair> lstUserList, SMTPSettings objMailSettings, ref string strError)
        {
            HeaderGroup[] objHeaderGroup = objMasterCustomization.GetTemplateFields(iTemplateId, m_iFormTypeId, m_iNewlyCreatedFormId, iUserId, m_iCompanyId, ref strError);
            // The e-mail is sent only when the template resolves at least one field in its first
            // header group.
            if (objHeaderGroup != null && objHeaderGroup.Length > 0 && objHeaderGroup[0].Fields != null && objHeaderGroup[0].Fields.Length > 0)
            {
                string strAlert = objMasterCustomization.GetTemplateMessage(iTemplateId, objHeaderGroup, iUserId, m_iCompanyId, ref strError);
                SendEmail(objMailSettings, strAlert, lstUserList);
            }
        }

        private string GetUnAuthorizedFormIds(int iUserId, int iFormTypeId, int iCompanyId)
        {
            IDataReader dr = null;
            DbCommand dbCmd = null;
            string strQuery = "";
            MasterCommon objMasterCommon=new MasterCommon(iCompanyId);
            int iRoleId = objMasterCommon.GetRoleId(iUserId);

            // Levels and approvers with status 0 or 2 count as waiting. A row matches the user
            // directly when bRole is 0, otherwise it matches the user's role.
            strQuery = string.Format(@"Select distinct iFormId from tCore_FormAuth  With (ReadUncommitted) 
                                  inner join tCore_FormAuthUsers With (ReadUncommitted)  on tCore_FormAuth.iAuthId=tCore_FormAuthUsers.iAuthId
                                  where tCore_FormAuth.iStatus in(0,2) and iFormTypeId={0}
                                  and tCore_FormAuthUsers.iStatus in(0,2)
							     and tCore_FormAuthUsers.iRoleOrUserId = case when bRole = 0 then {1} else {2} end
                                    ", iFormTypeId, iUserId, iRoleId);
            dbCmd = m_db.GetSqlStringCommand(strQuery);
            dbCmd.CommandTimeout = 0;
            dr = m_db.ExecuteReader(dbCmd);
            string FormIds = string.Empty;
            int i = 0;
            // The ids are joined with commas, for example "12,15,20". The result is an empty
            // string when none are found.
            while (dr.Read())
            {
                if (i > 0)
                {
                    FormIds += ",";
                }
                i++;
                FormIds += Convert.ToString(((IDataRecord)dr)["iFormId"]);
            }
            dr.Close();
            return FormIds;
        }

        private bool AuthorizationExists(int iFormTypeId)
        {
            object iAuthorizationRecordCount = null;

            string strQuery = string.Format(@" Select iAuthorizationId from mCore_Authorization_0  With (ReadUncommitted) 
                    where iAuthorizationType=6 and iDocumentId={0} and isnull(bMarkDeleted,0)=0 and bActive=1 "
                                            , iFormTypeId);

            DbCommand dbCmd = null;
            if (m_db == null)
            {
                m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(m_iCompanyId, -1, false);
            }
            dbCmd = m_db.DbProviderFactory.CreateCommand();
            dbCmd = m_db.GetSqlStringCommand(strQuery);
            dbCmd.CommandTimeout = 0;
            iAuthorizationRecordCount = m_db.ExecuteScalar(dbCmd);

            // True when at least one active, non-deleted type-6 rule exists for the form type.
            return ((iAuthorizationRecordCount != DBNull.Value && iAuthorizationRecordCount != null) ? 1 : 0) == 1;
        }
        public Focus.Masters.DataStructs.ReturnMessege CloseForm(int iFormId, int iFormTypeId, int iCompId)
        {
            Focus.Masters.DataStructs.ReturnMessege objReturnMessage = new Focus.Masters.DataStructs.ReturnMessege();
            objReturnMessage.ErrorMessege = "";
            try
            {
                if (m_db == null)
                {
                    m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompId, -1, false);
                }
                string strError = "";
                string strFormNames = GetFormName(iFormTypeId, iCompId, ref strError);
                string strQuery = "";
                long lDatetime = new FDateTime().NowLong(m_objCalType);
                // Sets the closing date and stamps the modified date with the current time in the
                // calendar type in use.
                strQuery = string.Format(@"Update {2} set {2}.iClosingDate={0},iModifiedDate={3}  where {2}.iFormId={1}
                                                    ", FConvert.GetYearId(iCompId + 1), iFormId, strFormNames, lDatetime);

                DbCommand dbCmd = m_db.GetSqlStringCommand(strQuery);
                dbCmd.CommandTimeout = 0;
                m_db.ExecuteNonQuery(dbCmd);
                dbCmd.Connection.Close();
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now,
                    MethodBase.GetCurrentMethod().Name, "Errro: " + ex.ToString()));
                objReturnMessage.ErrorMessege = ex.Message;
            }
            return objReturnMessage;
        }
        public Focus.Masters.DataStructs.ReturnMessege OpenClosedFormRecord(int iFormId, int iFormTypeId, int iCompId)
        {
            Focus.Masters.DataStructs.ReturnMessege objReturnMessage = new Focus.Masters.DataStructs.ReturnMessege();
            objReturnMessage.ErrorMessege = "";
            try
            {
                if (m_db == null)
                {
                    m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompId, -1, false);
                }
                string strError = "";
                string strFormNames = GetFormName(iFormTypeId, iCompId, ref strError);
                string strQuery = "";
                long lDatetime = new FDateTime().NowLong(m_objCalType);
                // Clearing iClosingDate reopens the record. The modified date is stamped as it is
                // in CloseForm.
                strQuery = string.Format(@"Update {2} set {2}.iClosingDate=null,iModifiedDate={3}  where {2}.iFormId={1}
                                                    ", FConvert.GetYearId(iCompId + 1), iFormId, strFormNames, lDatetime);

                DbCommand dbCmd = m_db.GetSqlStringCommand(strQuery);
                dbCmd.CommandTimeout = 0;
                m_db.ExecuteNonQuery(dbCmd);
                dbCmd.Connection.Close();
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now,
                    MethodBase.GetCurrentMethod().Name, "Errro: " + ex.ToString()));
                objReturnMessage.ErrorMessege = ex.Message;
            }
            return objReturnMessage;
        }

        /// <summary>
        /// when editing the data and undoauthorizationonediting is selected then along with that record being edited, a record is also created in the tcore_formauth and users are injected in tcore_formauthusers if editing user happens to be one of those users.
        /// </summary>
        /// <param name="iFormTypeId">formtypeid</param>
        /// <param name="ModifiedDate">formdate</param>
        /// <param name="iFormId">formid</param>
        /// <param name="iCompanyId">companyid</param>
        /// <param name="strError">error</param>
        private void CheckAndInsertRecordForUndoFormAuth(int iFormTypeId, int ModifiedDate, int iFormId, int iCompanyId, ref string strError)
        {
            if (m_db == null)
            {
                m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            DbCommand cmd = null;
            string strSpName = string.Empty;
            try
            {
                // Takes the detail of the rule with the latest effective date on or before the
                // given date; a date of 0 removes that limit. If several detail rows match, the
                // variables keep the values of a single row.
                strSpName = string.Format(@"
                        declare @AuthFormTypeId int = {0}
                        declare @AuthFormId int = 0
                        declare @AuthNodeId int = 0
                        declare @AuthId int = 0
                        declare @tCore_FormAuthId int = 0
                        declare @AuthUserSelectionFlag int = 0
                        declare @UndoAuth int = 0
                        declare @iAuthEffectivedate int= {1}
                            SELECT @AuthId = A.iAuthorizationId, @AuthNodeId = B.iAuthorizationDetailId, @AuthUserSelectionFlag = B.iUserSelectionFlag, @UndoAuth = B.iUndoAutherizationonEdit
                             FROM[mCore_Authorization_0] A

                            inner join mCore_AuthorizationDetails_0 B on A.iAuthorizationId = B.iAuthorizationId
                            WHERE isnull(A.bMarkDeleted, 0)= 0 and bActive = 1
                            and iAuthorizationType = 6 And iDocumentId = @AuthFormTypeId
                            and iEffectiveDate = (select MAX(iEffectiveDate) from mCore_Authorization_0
                            where bActive = 1 and iAuthorizationType = 6 and iDocumentId = @AuthFormTypeId and isnull(A.bMarkDeleted, 0) = 0 and iEffectiveDate <=case @iAuthEffectivedate when 0 then iEffectiveDate else @iAuthEffectivedate end)

					if @AuthId > 0 and @UndoAuth> 0
                    begin
                        select @AuthFormId = iMasterId from tCore_FormAuth where iFormId = {2} and iFormTypeId = @AuthFormTypeId
                            if @AuthFormId > 0 --record already exists
                                begin
                                    return
                                end
							else if @AuthFormId = 0 and @AuthId> 0 and @AuthNodeId> 0--record does not exist and it is undoauth for editing
                                begin
                                    set @AuthFormId={3}
                                    insert into tCore_FormAuth values(@AuthNodeId, @AuthFormTypeId, @AuthFormId, 1)
                                    set @tCore_FormAuthId = @@IDENTITY
                                     insert into tCore_FormAuthUsers
                                    select @tCore_FormAuthId,case @AuthUserSelectionFlag when 0 then 0 else 1 end,iUserOrRoleOrDesignationId,1,0,0,'' from mCore_AuthorizationUserSelection_0 where iAuthorizationDetailId = @AuthNodeId

                                end
                    end", iFormTypeId, ModifiedDate, iFormId, iFormId);
                cmd = m_db.GetSqlStringCommand(strSpName);
                m_db.ExecuteNonQuery(cmd);
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                FConvert.LogFile("UndoAuthEditingMaster.txt", string.Format("UndoAuthEditingMaster -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now,
                    MethodBase.GetCurrentMethod().Name, "Errro: " + ex.Message));
            }
        }

        private void UndoAuthorizationOnEditing(int iFormTypeId, int iFormId, int iCompanyId)
        {
            if (m_db == null)
            {
                m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            DbCommand cmd = m_db.GetStoredProcCommand("pCore_UndoAuthorizationOnEditing");
            m_db.AddInParameter(cmd, "@iMasterId", DbType.Int32, iFormId);
            m_db.AddInParameter(cmd, "@iMasterTypeId", DbType.Int32, iFormTypeId);
            cmd.CommandTimeout = 0;
            // Runs inside m_Trans, so it commits or rolls back with the save.
            m_db.ExecuteNonQuery(cmd, m_Trans);
        }

        private bool AuthStatusForUserId(int UserId, int FormTypeId, int FormId, int iCompanyId)
        {
            if (m_db == null)
            {
                m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            try
            {
                // Role-based rows map to user id 0 in the inner select, so only direct user
                // assignments can satisfy iUserId equal to UserId.
                string strQuery = string.Format(@"Select Case when Count(*)>0 then 1 else 0 end from(
                                            Select case when bRole=0 then  tCore_FormAuthUsers.iRoleOrUserId else 0 end iUserId from tCore_FormAuth  With (ReadUncommitted) 
                                            inner join tCore_FormAuthUsers With (ReadUncommitted)  on tCore_FormAuth.iAuthId=tCore_FormAuthUsers.iAuthId
                                            where tCore_FormAuth.iStatus in(0,2) and iFormTypeId={0}
                                            and tCore_FormAuthUsers.iStatus in(0,2)
                                            and tCore_FormAuthUsers.iRoleOrUserId = case when bRole = 0 then {1} else iRoleOrUserId end 
                                            and iFormId ={2}) AuthUsers
                                            where iUserId={1}", FormTypeId, UserId, FormId);

                return Convert.ToBoolean(m_db.ExecuteScalar(CommandType.Text, strQuery) == DBNull.Value ? 0 : m_db.ExecuteScalar(CommandType.Text, strQuery));
            }
            catch (Exception ex)
            {
                FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now,
                    MethodBase.GetCurrentMethod().Name, "Errro: " + ex.ToString()));
                return false;
            }
        }
        public string GetFilterfieldName(int iFieldId, int idocumentId, int iCompanyId, ref string serror)
        {
            if (m_db == null)
            {
                m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            string strQuery = "";
            // Table names carry the year id as a suffix. The field is looked up through the form's
            // tabs and tables, limited to master rules for the document.
            strQuery = string.Format(@"
                       select distinct ff.sFieldName from mCore_Authorization_{0} Auth inner join 
                       mCore_AuthorizationDetails_{0}  authdet on authdet.iAuthorizationId=Auth.iAuthorizationId
                       inner join mCore_AuthorizationFilterCondition_{0} Fil on fil.iAuthorizationDetailId=authdet.iAuthorizationDetailId
                       inner join ccore_FormDef Fd on fd.iFormTypeId=auth.iDocumentId
                       inner join cCore_FormTabs tabs on tabs.iFormId=fd.iFormTypeId
                       inner join cCore_FormTables ftable on ftable.iTabId=tabs.iTabId
                       inner join cCore_FormFields ff on ff.iTableId=ftable.iTableId where auth.iAuthorizationType=6 and auth.iDocumentId={1} and ff.iFieldId={2}", FConvert.GetYearId(iCompanyId), idocumentId, iFieldId);
            // A missing row gives an empty string, because Convert.ToString returns an empty
            // string for null.
            return Convert.ToString(m_db.ExecuteScalar(CommandType.Text, strQuery));
        }

       

    }//Master Authorization
}//Focus.Masters.BL
