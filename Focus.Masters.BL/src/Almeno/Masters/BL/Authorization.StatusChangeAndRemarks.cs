/*
 * Moves master records through an authorization workflow by approving, rejecting or stopping them,
 * and reads the remarks rules that go with those actions. SetAuthorizationStatus drives the work:
 * it opens one connection, writes a starting audit entry, then for each master id opens its own
 * transaction, runs the updates for the chosen status, sends alerts and emails to recipients
 * resolved by GetLevelUserIds, commits, and marks task alerts completed. Helpers such as
 * SetMasterAuthStatus, SetMasterStatus and UpdateCRMAuthStatus run inside the caller's transaction
 * and report errors through strError instead of throwing. State is shared through instance fields:
 * m_db is created lazily, and strMasterName, m_iMasterTypeId and m_iCompanyId are set by the
 * driver and then read by the helpers. The two remarks methods run the same settings query; one
 * turns the flags into a message and the other returns them raw.
 */
using System;
using System.Collections.Generic;
using Focus.Common.BL;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Masters.DataStructs;
using System.Data;
using Focus.Common.DataStructs;
using Focus.Common.BL;
using System.Text;
using System.Data.Common;
using Focus.CoreMasters.DataStructs;
using Focus.TranSettings.BL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Xml.Serialization;
namespace Focus.Masters.BL
{
    /// <summary>
    /// Sets the authorization status and comment.
    /// </summary>
    public partial class Authorization
    {
        /// <summary>
        /// Sets the authorization status.
        /// </summary>
        /// <param name="iMasterTypeId">The i master type id.</param>
        /// <param name="iMasterIds">The i master ids.</param>
        /// <param name="iStatus">The i status.</param>
        /// <param name="iUserId">The i user id.</param>
        /// <param name="iCompanyId">The iCompanyId.</param>
        /// <param name="iErrorNo">The i error no.</param>
        /// <param name="strError">The string error.</param>
        public void SetAuthorizationStatus(int iMasterTypeId, int[] iMasterIds, int iStatus, int iUserId, int iCompanyId, ref int iErrorNo, ref string strError, bool bAuthType, string strAuthorizationReason)
        {
            // Declared outside the try so the catch block can roll back whichever per-id
            // transaction is open when an exception escapes.
            DbTransaction Trans = null;
            DbConnection Conn = null;
            // Starts at 0 and is then replaced by the id that the first UpdateLog call returns.
            // The finally block passes that id back with the same sLog object for the closing
            // entry.
            int iCurrentLogId = 0;
            Utilities u = null;
            SecurityLog sLog = null;
            try
            {
                // When bAuthType is true, year 0 is used, so queries built from it read the _0
                // tables, for example mCore_Authorization_0. Otherwise the year id comes from
                // FConvert.GetYearId for the company. The same value is passed to every helper
                // that takes a year.
                int iYear = bAuthType ? 0 : FConvert.GetYearId(iCompanyId);
                // These fields must be set before the loop starts. SetMasterStatus,
                // SetMasterAuthStatus and the template calls read m_iMasterTypeId and m_iCompanyId
                // instead of taking them as arguments.
                m_iMasterTypeId = iMasterTypeId;
                m_iCompanyId = iCompanyId;
                // Create database object from wrapper
                if (m_db == null)
                {
                    // An existing m_db is reused, so a second call on the same instance keeps the
                    // database object created for the first company.
                    m_db = DatabaseWrapper.GetDatabase(m_iCompanyId);
                }

                List<int> lstTaskUserIds = null;
                bool bAlert = false;

                // Get the data
                List<int> lstiMasterIds = new List<int>();
                // The ids are copied into a list because the iMasterIds parameter is overwritten
                // on each pass of the loop with a one-element array. The list keeps the full set
                // being processed.
                lstiMasterIds.AddRange(iMasterIds);

                // All ids share this one connection. Each id gets its own transaction on it.
                Conn = m_db.CreateConnection();
                Conn.Open();

                // Creating instance for check Utilities class.
                if (lstiMasterIds != null && lstiMasterIds.Count > 0)
                {
                    // The starting audit entry is written only when at least one id is given. A
                    // non-null sLog later tells the finally block to write the closing entry.
                    // RecordId records only the first id, even when many are processed.
                    u = new Utilities();
                    sLog = new SecurityLog();
                    sLog.ModuleId = MenuTypes.Masters;
                    sLog.ScreenId = iMasterTypeId;
                    sLog.RecordId = lstiMasterIds[0];
                    sLog.ActionType = AuditActionType.AuditActionLog;

                    // Status 1 approves, 2 rejects and 3 stops, as the log texts show. For any
                    // other value, ActionId and StringVal keep whatever the new SecurityLog holds,
                    // and the loop below runs none of the three branches.
                    if (iStatus == 1)
                    {
                        sLog.ActionId = LogActions.AuthUpdate;
                        sLog.StringVal = "Authorization process starts";
                    }
                    else if (iStatus == 2)
                    {
                        sLog.ActionId = LogActions.RejectUpdate;
                        sLog.StringVal = "Rejection process starts";
                    }
                    else if (iStatus == 3)
                    {
                        sLog.ActionId = LogActions.StopUpdate;
                        sLog.StringVal = "Stop process starts";
                    }

                    // Source and LogId come from instance fields that are not set by this method.
                    sLog.Source = iAuditSource;
                    sLog.LogId = iLogId;
                    sLog.IntVal = 0;
                    sLog.LongVal = 0;
                    // Insert the log and keep its id
                    iCurrentLogId = u.UpdateLog(sLog, iCompanyId, iCurrentLogId, m_objCalType);
                }

                MasterGeneration objMasterGen = null;
                // Initialize if approval else no need.
                if (lstiMasterIds != null && lstiMasterIds.Count > 0 && iStatus == 1)
                {
                    // MasterGeneration is created only for approval. For reject and stop it stays
                    // null, and the null check in the approval branch skips the in-memory product
                    // update.
                    objMasterGen = new MasterGeneration(iCompanyId);
                }

                for (int iIndex = 0; iIndex < lstiMasterIds.Count; iIndex++)
                {
                    // Each id is committed on its own further down. If a later id fails, only its
                    // transaction is rolled back, and the ids already processed stay committed.
                    Trans = Conn.BeginTransaction(IsolationLevel.ReadUncommitted);
                    // These values are reset on every pass so that completing alerts for one id
                    // never uses the users collected for the previous id.
                    lstTaskUserIds = null;
                    bAlert = false;

                    // The master name is resolved once and cached in the field. It is used as a
                    // table name by GetCreatedByUserId, SetMasterStatus and SetMasterAuthStatus,
                    // and it is passed to GetAuthorizationIdByMasterId.
                    if (strMasterName == string.Empty)
                    {
                        MasterCommon objMasterComm = new MasterCommon(m_iCompanyId);
                        strMasterName = objMasterComm.GetMasterNameByMasterTypeId(m_iMasterTypeId, iCompanyId, ref strError);
                    }

                    // Helpers that take an array now see only the current id. For example, with
                    // ids {7, 9}, the second pass sets iMasterIds to {9}.
                    iMasterIds = new int[1];
                    iMasterIds[0] = lstiMasterIds[iIndex];

                    // This runs with the single-id array before the status updates. Several of
                    // those updates, such as UpdateAuthorizationDetailsStatus and
                    // UpdateStageStatusForAllMasterIds, take no master id argument of their own.
                    FormMasterIdsFromArray(iMasterIds);

                    // update the row
                    UpdateAuthorizationUserStatus(iMasterTypeId, iMasterIds, iStatus, iUserId, iCompanyId, ref Trans, ref strError, strAuthorizationReason);

                    // If authorized then update the authorization for all the rows.
                    if (iStatus == 1)
                    {
                        // Approval path. The detail rows are updated first, and then the
                        // authorization node and its settings are looked up for notifications.
                        UpdateAuthorizationDetailsStatus(iMasterTypeId, iUserId, ref Trans, ref iErrorNo, ref strError, iYear);

                        // The current id is kept in the field so that GetAuthStatus and the
                        // in-memory product update below act on the record just approved.
                        m_iNewlyCreatedMasterId = iMasterIds[0];

                        // Get authorization id.
                        AuthorizationLevel objAuthorization = GetAuthorizationIdByMasterId(strMasterName, iMasterTypeId, iMasterIds[0], iUserId, iStatus, iCompanyId, ref Trans, ref strError, iYear);

                        // Get authorization details object.
                        AuthorizationDetails objAuthorizationDetails = GetAuthorizationDetailsById(objAuthorization.iAuthId, iCompanyId, ref strError, bAuthType);

                        // Throwing here skips all remaining ids in the list. The transaction for
                        // this id is rolled back, and the finally block still writes the closing
                        // log entry.
                        if (objAuthorizationDetails == null)
                            throw new InvalidOperationException("Authorization details not found");

                        // Get the authorized recipient email list
                        var objUtility = new Utilities();
                        string[] arrEmailIds = objUtility.GetAuthorizedUserEmailIds((UserLevelTypes)objAuthorizationDetails.ApprovedRecipientId, objAuthorizationDetails.AuthorizationDetailId,
                            objAuthorizationDetails.Level, objAuthorization.iOwner, m_db, iCompanyId);

                        // An alert is sent only when the approval alert template id is positive.
                        // GetLevelUserIds picks recipients from ApprovedRecipientId and returns
                        // null for NoNotification or when no users are found, which skips the
                        // send.
                        if (objAuthorizationDetails.ApprovedAlertMsg > 0)
                        {
                            // The template fields are filled for this master and user first. The
                            // message is then built from those header groups.
                            HeaderGroup[] headers = objMasterCustomization.GetTemplateFields(objAuthorizationDetails.ApprovedAlertMsg, m_iMasterTypeId, iMasterIds[0], iUserId, m_iCompanyId, ref strError);
                            string messsage = objMasterCustomization.GetTemplateMessage(objAuthorizationDetails.ApprovedAlertMsg, headers, iUserId, m_iCompanyId, ref strError);
                            List<IdNamePair> LstUsrIds = GetLevelUserIds((UserLevelTypes)objAuthorizationDetails.ApprovedRecipientId, objAuthorizationDetails.AuthorizationDetailId, objAuthorizationDetails.Level, iMasterIds[0], iYear);
                            if (LstUsrIds != null)
                            {
                                SendAlerts(messsage, LstUsrIds, 0, AlertPurpose.Alert);
                            }
                        }

                        // Send mail to the authorized recipient if the email template is selected.
                        if (objAuthorizationDetails.Approved && (objAuthorizationDetails.ApprovedEmailTemplateId > 0 || objAuthorizationDetails.ApprovedEmailHeaderTemplateId > 0))
                        {
                            // Email goes out only when the Approved flag is set and at least one
                            // of the body or header templates is chosen. For example, Approved
                            // true, EmailTemplateId 0 and HeaderTemplateId 5 still sends.
                            Preference objPreferenceTran = new Preference();
                            SMTPSettings objSMTPSettings = objPreferenceTran.LoadMailSettings(m_iCompanyId);
                            List<IdNamePair> LstUsrIds = GetLevelUserIds((UserLevelTypes)objAuthorizationDetails.ApprovedRecipientId, objAuthorizationDetails.AuthorizationDetailId,
                                objAuthorizationDetails.Level, iMasterIds[0], iYear);
                            if (LstUsrIds != null)
                            {
                                // There is one send for each entry in
                                // ListAuthorizationUserSelection. Every send gets the same
                                // LstUsrIds recipient list, and the selection's UserId is passed
                                // separately.
                                for (int k = 0; k < objAuthorizationDetails.ListAuthorizationUserSelection.Count; k++)
                                {
                                    SendEmailOfSpecificTempleteOnAuth(objAuthorizationDetails.ApprovedEmailHeaderTemplateId, objAuthorizationDetails.ApprovedEmailTemplateId, iMasterIds[0], objAuthorizationDetails.ListAuthorizationUserSelection[k].UserId,
                                            LstUsrIds, objSMTPSettings, ref strError);
                                }
                            }
                        }

                        //Pronghorn Authorization
                        if (objMasterGen != null)
                        {
                            // The record reaches AddUpdateProductInMemory only when GetAuthStatus
                            // returns 1 for it. Any other value leaves the in-memory data
                            // unchanged.
                            int auth = objMasterGen.GetAuthStatus(strMasterName, m_iNewlyCreatedMasterId);

                            // Authorized then send data to Pronghorn.
                            if (auth == 1)
                            {
                                // Get the data
                                Dictionary<String, String> schemaVals = objMasterGen.GetRecordForPronghorn(iCompanyId, m_iNewlyCreatedMasterId, iMasterTypeId, 0, ref strError);
                                // schemaVals must contain the keys sName, sCode, iParentId and
                                // fCreditLimit. A missing key throws KeyNotFoundException, which
                                // the outer catch turns into a rollback of the current
                                // transaction.
                                objMasterGen.AddUpdateProductInMemory(m_iNewlyCreatedMasterId, iMasterTypeId, schemaVals["sName"].ToString(), schemaVals["sCode"].ToString(), Convert.ToInt32(schemaVals["iParentId"]), true, iCompanyId, Convert.ToDouble(schemaVals["fCreditLimit"]));
                            }
                        }
                    }

                    else if (iStatus == 2)
                    {
                        // Rejection path. The stage, same-level and same-level user statuses are
                        // updated for the rejecting user before the authorization node is looked
                        // up.
                        UpdateStageStatusForAllMasterIds(iMasterTypeId, iUserId, iStatus, ref Trans, ref strError);

                        m_iNewlyCreatedMasterId = iMasterIds[0];

                        UpdateStatusofSameLevel(iMasterTypeId, iMasterIds[0], iUserId, iStatus, ref Trans, ref strError, iYear);

                        UpdateStatusUsersofSameLevel(iMasterTypeId, iMasterIds[0], iUserId, iStatus, ref Trans, ref strError, iYear);

                        // Get authorization id.
                        AuthorizationLevel objAuthorization = GetAuthorizationIdByMasterId(strMasterName, iMasterTypeId, iMasterIds[0], iUserId, iStatus, iCompanyId, ref Trans, ref strError, iYear);

                        // Get authorization details object.
                        AuthorizationDetails objAuthorizationDetails = GetAuthorizationDetailsById(objAuthorization.iAuthId, iCompanyId, ref strError, bAuthType);

                        //  If rejected at any level
                        if (objAuthorization.iLevel > 0)
                        {
                            // A rejection above the first level hands the record back to the
                            // previous level. For example, a rejection at level 2 calls
                            // UpdateStatusofPreviousLevel with level 1 and sets iAuthStatus to 4.
                            UpdateStatusofPreviousLevel(iMasterTypeId, iMasterIds[0], objAuthorization.iLevel - 1, ref Trans, ref strError, iYear);
                            SetMasterAuthStatus(iMasterIds[0], 4, iCompanyId, ref Trans, ref strError);//setting authstatus as secondary rejection                      

                        }
                        else//  If rejected at the first level then resetting the page back to the reset status.
                        {
                            // Update Auth stataus
                            SetMasterAuthStatus(iMasterIds[0], iStatus, iCompanyId, ref Trans, ref strError);
                            //Update the reject status to the reset status.
                            int IKeepUnpostedMaster = 0;
                            // The master's iStatus is set from the iKeepUnpostedInitialRejection
                            // setting of the authorization. That lookup returns 0 when no row
                            // exists or the query fails.
                            IKeepUnpostedMaster = GetAuthorizationInitialRejectionStatus(iMasterTypeId, ref strError, iYear);
                            SetMasterStatus(iMasterIds[0], IKeepUnpostedMaster, iCompanyId, ref Trans, ref strError);// On Rejection Updated Status

                            // Suspend the credit limit as per the initial rejection setting
                            if (iMasterTypeId == (int)MasterType.Debtor)
                            {
                                // This applies only to Debtor masters. The setting's result is
                                // passed straight to SuspendCreditLimit inside the same
                                // transaction.
                                bool CreditLimitype = GetInitialRejectionCreditLimitStatus(iMasterTypeId);
                                SuspendCreditLimit(iMasterIds[0], CreditLimitype, ref Trans, ref strError);
                            }
                        }

                        // Rejection alerts follow the same rules as approval alerts, using the
                        // Rejected template and recipient fields.
                        if (objAuthorizationDetails.RejectedAlertMsg > 0)
                        {
                            HeaderGroup[] headers = objMasterCustomization.GetTemplateFields(objAuthorizationDetails.RejectedAlertMsg, m_iMasterTypeId, iMasterIds[0], iUserId, m_iCompanyId, ref strError);
                            string messsage = objMasterCustomization.GetTemplateMessage(objAuthorizationDetails.RejectedAlertMsg, headers, iUserId, m_iCompanyId, ref strError);


                            List<IdNamePair> LstUsrIds = GetLevelUserIds((UserLevelTypes)objAuthorizationDetails.RejectedRecipientId, objAuthorizationDetails.AuthorizationDetailId, objAuthorizationDetails.Level, iMasterIds[0], iYear);
                            if (LstUsrIds != null)
                            {
                                SendAlerts(messsage, LstUsrIds, 0, AlertPurpose.Alert);
                            }
                        }


                        // Send mail to the authorized recipient if the email template is selected.
                        if (objAuthorizationDetails.Rejected && (objAuthorizationDetails.RejectedEmailTemplateId > 0 || objAuthorizationDetails.RejectedEmailHeaderTemplateId > 0))
                        {
                            // Rejection emails need the Rejected flag and a positive body or
                            // header template id. One email is sent for each user selection entry.
                            Preference objPreferenceTran = new Preference();
                            SMTPSettings objSMTPSettings = objPreferenceTran.LoadMailSettings(m_iCompanyId);
                            List<IdNamePair> LstUsrIds = GetLevelUserIds((UserLevelTypes)objAuthorizationDetails.RejectedRecipientId, objAuthorizationDetails.AuthorizationDetailId,
                                objAuthorizationDetails.Level, iMasterIds[0], iYear);
                            if (LstUsrIds != null)
                            {
                                for (int k = 0; k < objAuthorizationDetails.ListAuthorizationUserSelection.Count; k++)
                                {
                                    SendEmailOfSpecificTempleteOnAuth(objAuthorizationDetails.RejectedEmailHeaderTemplateId, objAuthorizationDetails.RejectedEmailTemplateId, iMasterIds[0], objAuthorizationDetails.ListAuthorizationUserSelection[k].UserId,
                                            LstUsrIds, objSMTPSettings, ref strError);
                                }
                            }
                        }

                        // Update the approval status of the master
                        UpdateCRMAuthStatus(iMasterTypeId, iMasterIds[0], iStatus, ref Trans, ref strError);

                        #region Users of the rejection level

                        // If rejected then get the users of the current level
                        if (objAuthorizationDetails != null)
                        {
                            // if user selection type is users
                            if (objAuthorizationDetails.UserSelectionType == (int)UserSelection.Users)
                            {
                                // The users assigned to this authorization node for this master
                                // are collected from the active rows. This happens only when the
                                // selection type is Users. After commit, their task alerts are
                                // completed along with the acting user's. The reader runs through
                                // m_db without passing Trans.
                                string strQuery = string.Format(@"select iRoleOrUserId from tCore_MasterAuthUsers U with (readuncommitted)
						                               join tCore_MasterAuth A with (readuncommitted) on A.iAuthId=U.iAuthId
						                                where iAuthNodeId={0} and A.iMasterId={1} and A.bInActive=0",
                                    objAuthorization.iAuthId, iMasterIds[0]);
                                DbCommand dbcmd = m_db.GetSqlStringCommand(strQuery);
                                IDataReader dr = (IDataReader)m_db.ExecuteReader(dbcmd);
                                lstTaskUserIds = new List<int>();
                                while (dr.Read())
                                {
                                    lstTaskUserIds.Add(Convert.ToInt32(dr["iRoleOrUserId"]));
                                }

                                dr.Close();

                                // This flag lets the post-commit loop also complete the alerts of
                                // the other users at this level. It stays false for approval and
                                // stop.
                                bAlert = true;
                            }
                        }

                        #endregion
                    }
                    else if (iStatus == 3)
                    {
                        // Stop path. Unlike rejection, it neither hands the record back to a
                        // previous level nor touches the master's iStatus or credit limit.
                        UpdateStageStatusForAllMasterIds(iMasterTypeId, iUserId, iStatus, ref Trans, ref strError);

                        m_iNewlyCreatedMasterId = iMasterIds[0];

                        // Get authorization id.
                        AuthorizationLevel objAuthorization = GetAuthorizationIdByMasterId(strMasterName, iMasterTypeId, iMasterIds[0], iUserId, iStatus, iCompanyId, ref Trans, ref strError, iYear);

                        // Get authorization details object.
                        AuthorizationDetails objAuthorizationDetails = GetAuthorizationDetailsById(objAuthorization.iAuthId, iCompanyId, ref strError, bAuthType);

                        UpdateStatusofSameLevel(iMasterTypeId, iMasterIds[0], iUserId, iStatus, ref Trans, ref strError, iYear);

                        UpdateStatusUsersofSameLevel(iMasterTypeId, iMasterIds[0], iUserId, iStatus, ref Trans, ref strError, iYear);


                        // Stop writes the status value 3 straight into iAuthStatus, while a
                        // rejection above the first level writes 4 instead of its own value.
                        SetMasterAuthStatus(iMasterIds[0], iStatus, iCompanyId, ref Trans, ref strError);

                        // Update the approval status of the master
                        UpdateCRMAuthStatus(iMasterTypeId, iMasterIds[0], iStatus, ref Trans, ref strError);

                        // Send mail to the authorized recipient if the email template is selected.
                        if (objAuthorizationDetails.Stopped && (objAuthorizationDetails.StoppedEmailTemplateId > 0 || objAuthorizationDetails.StoppedEmailHeaderTemplateId > 0))
                        {
                            // Stop emails need the Stopped flag and a positive body or header
                            // template id. Recipients come from StoppedRecipientId.
                            Preference objPreferenceTran = new Preference();
                            SMTPSettings objSMTPSettings = objPreferenceTran.LoadMailSettings(m_iCompanyId);
                            List<IdNamePair> LstUsrIds = GetLevelUserIds((UserLevelTypes)objAuthorizationDetails.StoppedRecipientId, objAuthorizationDetails.AuthorizationDetailId,
                                objAuthorizationDetails.Level, iMasterIds[0], iYear);
                            if (LstUsrIds != null)
                            {
                                for (int k = 0; k < objAuthorizationDetails.ListAuthorizationUserSelection.Count; k++)
                                {
                                    SendEmailOfSpecificTempleteOnAuth(objAuthorizationDetails.StoppedEmailHeaderTemplateId, objAuthorizationDetails.StoppedEmailTemplateId, iMasterIds[0], objAuthorizationDetails.ListAuthorizationUserSelection[k].UserId,
                                            LstUsrIds, objSMTPSettings, ref strError);
                                }
                            }
                        }
                    }

                    //Update Alert Status.
                    Alert objAlert = new Alert();

                    // Alert statuses are updated only after this id's changes are committed. The
                    // Alert calls below receive no transaction.
                    Trans.Commit();

                    // iMasterIds holds only the current id at this point, so this loop runs once
                    // per pass of the outer loop.
                    for (int iAlertIndex = 0; iAlertIndex < iMasterIds.Length; iAlertIndex++)
                    {
                        objAlert.UpdateAlertStatus(AlertStatus.Completed, iUserId, 0, iMasterTypeId, iMasterIds[iAlertIndex], iCompanyId, AlertPurpose.Task);

                        // Complete the alerts of the other users of the level as well
                        if (bAlert && lstTaskUserIds != null && lstTaskUserIds.Count > 0)
                        {
                            for (int iUserIndex = 0; iUserIndex < lstTaskUserIds.Count; iUserIndex++)
                            {
                                // The acting user's alert was already completed just above, so
                                // that user is skipped here and not updated twice.
                                if (lstTaskUserIds[iUserIndex] != iUserId)
                                {
                                    objAlert.UpdateAlertStatus(AlertStatus.Completed, lstTaskUserIds[iUserIndex], 0, iMasterTypeId, iMasterIds[iAlertIndex], iCompanyId, AlertPurpose.Task);
                                }
                            }
                        }
                    }
                }
            }


            catch (Exception e)
            {
                // Only the transaction of the failing id is rolled back. The loop ends at that id,
                // and the exception message goes back to the caller in strError.
                if (Trans != null)
                    Trans.Rollback();
                strError = e.Message;
            }
            finally
            {
                // The connection is closed whether the loop finished or stopped early.
                if (Conn != null)
                    Conn.Close();
                if (sLog != null)
                {
                    // The closing entry always uses AuditActionType.Error. Its text is strError
                    // when that is non-empty, which also covers messages left by helpers that
                    // catch their own exceptions; otherwise it is the completion text for the
                    // status.
                    sLog.ActionType = AuditActionType.Error;
                    if (iStatus == 1)
                        sLog.StringVal = (strError.Length > 0) ? strError : "Authorization completed";
                    else if (iStatus == 2)
                        sLog.StringVal = (strError.Length > 0) ? strError : "Rejection completed";
                    else if (iStatus == 3)
                        sLog.StringVal = (strError.Length > 0) ? strError : "Stop Authorization completed";
                    // The closing entry is written with the id returned by the starting entry,
                    // after the connection has been closed.
                    u.UpdateLog(sLog, iCompanyId, iCurrentLogId, m_objCalType);
                }
            }
        }

        /// <summary>
        /// Authorizations the remarks validation.
        /// </summary>
        /// <param name="iMasterTypeId">The i master type id.</param>
        /// <param name="iMasterIds">The i master ids.</param>
        /// <param name="bAuthType">Whether the authorization is year independent.</param>
        /// <param name="strAuthorizationReason">The remarks entered.</param>
        public string AuthorizationRemarksValidation(int iMasterTypeId, int[] iMasterIds, bool bAuthType,
            string strAuthorizationReason, int iStatus, int iCompanyId, ref int iErroNo)
        {

            string strQuery = string.Empty;
            DbCommand dbCmd = null;
            bool bAuthRemarks = false;
            bool bRejectionRemarks = false;
            bool bApprovalRemarks = false;
            bool bRejectRemarks = false;

            string strErrorReturn = string.Empty;

            // Year selection works the same as in SetAuthorizationStatus: bAuthType true reads the
            // _0 tables.
            int iYear = bAuthType ? 0 : FConvert.GetYearId(iCompanyId);

            try
            {
                if (m_db == null)
                {
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId);
                }

                // The query reads the remark flags of the detail rows linked to pending
                // (iStatus=0), active MasterAuth rows for the given masters. It covers only
                // active, non-deleted type-1 authorizations of this master type. isnull turns
                // missing flags into 0. The ids are joined as a comma list, so {3, 8} becomes
                // "3,8". An empty array produces "in ()", which the database rejects, and that
                // error is returned through the catch.
                strQuery = string.Format(@"select isnull(det.bAskRemarksonapproval,0) bAskRemarksonapproval ,isnull(det.bAskremarksonRejection,0) bAskremarksonRejection,
                        isnull(det.bApprovalRemarksMandatory,0) bApprovalRemarksMandatory , isnull(det.bRejectionRemarksMandatory,0) bRejectionRemarksMandatory from mCore_Authorization_{0} A with (readuncommitted)
                        join mCore_AuthorizationDetails_{1} det with (readuncommitted) on det.iAuthorizationId=A.iAuthorizationId
                        join tCore_MasterAuth Auth with (readuncommitted) on Auth.iAuthNodeId=det.iAuthorizationDetailId
                        where A.iDocumentId={2} and A.bActive=1 and isnull(A.bMarkDeleted,0)=0 and iAuthorizationType=1 and Auth.iMasterId in ({3}) and Auth.iStatus=0 and Auth.bInActive=0", iYear, iYear, iMasterTypeId, string.Join(",", iMasterIds));

                dbCmd = m_db.GetSqlStringCommand(strQuery);
                IDataReader drRemarksValidation = (IDataReader)m_db.ExecuteReader(dbCmd);
                // When several rows come back, each one overwrites the four flags, so the last row
                // read decides. When no rows come back, all flags stay false and no message is
                // produced.
                while (drRemarksValidation.Read())
                {
                    // if ask remarks on approval not checked then show normal message.
                    bAuthRemarks = Convert.ToBoolean(drRemarksValidation["bAskRemarksonapproval"] == null ? 0 : drRemarksValidation["bAskRemarksonapproval"]);
                    bRejectionRemarks = Convert.ToBoolean(drRemarksValidation["bAskremarksonRejection"] == null ? 0 : drRemarksValidation["bAskremarksonRejection"]);


                    bApprovalRemarks = Convert.ToBoolean(drRemarksValidation["bApprovalRemarksMandatory"] == null ? 0 : drRemarksValidation["bApprovalRemarksMandatory"]);
                    bRejectRemarks = Convert.ToBoolean(drRemarksValidation["bRejectionRemarksMandatory"] == null ? 0 : drRemarksValidation["bRejectionRemarksMandatory"]);
                }

                drRemarksValidation.Close();

                // A message is returned only when the ask flag and the mandatory flag are both set
                // and the reason is empty. For example, approval with both flags true and "" as
                // the reason returns the approval prompt. Status 3 never produces a message.
                if (iStatus == 1)
                {
                    if (bAuthRemarks == true && strAuthorizationReason.Length == 0 && bApprovalRemarks == true)
                    {
                        strErrorReturn = "Please enter remarks for approval";
                    }
                }
                if (iStatus == 2)
                {
                    if (bRejectionRemarks == true && strAuthorizationReason.Length == 0 && bRejectRemarks == true)
                    {
                        strErrorReturn = "Please enter remarks for rejection";
                    }
                }

                // An empty string means the remarks passed validation.
                return strErrorReturn;
            }
            catch (Exception e)
            {
                // On failure, iErroNo is set to -1 and the exception text is returned where the
                // validation message would go, so callers must check iErroNo to tell the two
                // apart.
                iErroNo = -1;
                return e.Message;
            }
        }

        /// <summary>
        /// Gets the remarks settings of the authorization for web.
        /// </summary>
        /// <param name="iMasterTypeId"></param>
        /// <param name="iMasterIds"></param>
        /// <param name="bAuthType"></param>
        /// <param name="strAuthorizationReason"></param>
        /// <param name="iCompanyId"></param>
        /// <param name="iErroNo"></param>
        /// <returns></returns>
        public List<object> AuthorizationRemarksValidationWeb(int iMasterTypeId, int[] iMasterIds, bool bAuthType,
             string strAuthorizationReason, int iStatus, int iCompanyId, ref int iErroNo)
        {

            string strQuery = string.Empty;
            DbCommand dbCmd = null;

            string strErrorReturn = string.Empty;
            // Each row adds four booleans in this order: ask on approval, ask on rejection,
            // approval mandatory, rejection mandatory. Two matching rows give eight entries. No
            // rows give an empty list, and no validation against the reason is done here.
            List<object> lstErrorReturn = new List<object>();

            int iYear = bAuthType ? 0 : FConvert.GetYearId(iCompanyId);

            try
            {
                if (m_db == null)
                {
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId);
                }

                strQuery = string.Format(@"select isnull(det.bAskRemarksonapproval,0) bAskRemarksonapproval ,isnull(det.bAskremarksonRejection,0) bAskremarksonRejection,
                        isnull(det.bApprovalRemarksMandatory,0) bApprovalRemarksMandatory , isnull(det.bRejectionRemarksMandatory,0) bRejectionRemarksMandatory from mCore_Authorization_{0} A with (readuncommitted)
                        join mCore_AuthorizationDetails_{1} det with (readuncommitted) on det.iAuthorizationId=A.iAuthorizationId
                        join tCore_MasterAuth Auth with (readuncommitted) on Auth.iAuthNodeId=det.iAuthorizationDetailId
                        where A.iDocumentId={2} and A.bActive=1 and isnull(A.bMarkDeleted,0)=0 and iAuthorizationType=1 and Auth.iMasterId in ({3}) and Auth.iStatus=0 and Auth.bInActive=0", iYear, iYear, iMasterTypeId, string.Join(",", iMasterIds));

                dbCmd = m_db.GetSqlStringCommand(strQuery);
                IDataReader drRemarksValidation = (IDataReader)m_db.ExecuteReader(dbCmd);
                while (drRemarksValidation.Read())
                {
                    lstErrorReturn.Add(Convert.ToBoolean(drRemarksValidation["bAskRemarksonapproval"] == null ? 0 : drRemarksValidation["bAskRemarksonapproval"]));
                    lstErrorReturn.Add(Convert.ToBoolean(drRemarksValidation["bAskremarksonRejection"] == null ? 0 : drRemarksValidation["bAskremarksonRejection"]));
                    lstErrorReturn.Add(Convert.ToBoolean(drRemarksValidation["bApprovalRemarksMandatory"] == null ? 0 : drRemarksValidation["bApprovalRemarksMandatory"]));
                    lstErrorReturn.Add(Convert.ToBoolean(drRemarksValidation["bRejectionRemarksMandatory"] == null ? 0 : drRemarksValidation["bRejectionRemarksMandatory"]));
                }

                drRemarksValidation.Close();

                return lstErrorReturn;
            }
            catch (Exception ex)
            {
                // Failure is reported as a null list with iErroNo set to -1. The exception text is
                // not passed on.
                iErroNo = -1;
                return null;
            }
        }

        /// <summary>
        /// Updates the approval status of the master's table, if the table has one.
        /// </summary>
        /// <param name="iMasterTypeId">The i master type id.</param>
        /// <param name="iMasterId">The i master id.</param>
        /// <param name="iStatus">The i Status.</param>
        /// <param name="Trans">The trans.</param>
        /// <param name="strError">The string error.</param>
        public void UpdateCRMAuthStatus(int iMasterTypeId, int iMasterId, int iStatus, ref DbTransaction Trans, ref string strError)
        {
            try
            {
                string strQuery = string.Empty;
                DbCommand dbCmd = null;
                // The workflow status is mapped to the stored value: 0 becomes 115, 1 becomes 114,
                // 2 becomes 116 and 3 becomes 117. Any other input leaves Status at 0, which is
                // then written.
                int Status = 0;

                if (iStatus == 0)
                {
                    Status = 115;
                }
                else if (iStatus == 1)
                {
                    Status = 114;
                }
                else if (iStatus == 2)
                {
                    Status = 116;
                }
                else if (iStatus == 3)
                {
                    Status = 117;
                }

                // The batch builds the table name as 'mu' + sModule + '_' + sMasterName from
                // cCore_MasterDef. It runs the update through dynamic SQL only when that table has
                // an iApprovalStatus column, so masters without the column are left untouched.
                strQuery = string.Format(@" declare @TableName varchar(200)=''
                                            Select @TableName='mu'+ sModule+'_'+ sMasterName from cCore_MasterDef where iMasterTypeId={0}

                                            if exists(Select * from sys.columns where name='iApprovalStatus' and object_id in(select object_id from sys.objects where name=@TableName ))
                                            begin
	                                            declare @Query varchar(max)
	                                            Set @Query=''
	                                            Set @Query=' Update '+@TableName+' Set iApprovalStatus ={2} where iMasterId={1}'
	                                            exec(@Query)
                                            end ", iMasterTypeId, iMasterId, Status);

                dbCmd = m_db.GetSqlStringCommand(strQuery);
                // A CommandTimeout of 0 means the command waits without any time limit.
                dbCmd.CommandTimeout = 0;
                // The update runs inside the caller's transaction, so it commits or rolls back
                // together with the other changes for the same id.
                m_db.ExecuteNonQuery(dbCmd, Trans);
            }
            catch (Exception ex)
            {
                // The exception is stored in strError instead of being rethrown.
                // SetAuthorizationStatus therefore goes on and commits the id's other changes.
                strError = ex.Message;
            }
        }

        /// <summary>
        /// Gets the level user ids.
        /// </summary>
        /// <param name="objLevelType">Type of the i level.</param>
        /// <param name="iAuthDetailId">The i auth detail id.</param>
        /// <param name="iCurrentLevel">The i current level.</param>
        /// <returns>Returns level user id list.</returns>
        private List<IdNamePair> GetLevelUserIds(UserLevelTypes objLevelType, int iAuthDetailId, int iCurrentLevel, int iMasterId, int iYearId)
        {
            DbCommand dbCmd = null;
            string strQuery = string.Empty;
            string strLevel = string.Empty;
            List<int> UserIds = new List<int>();

            // The recipient type decides two things: the level filter used in the query below, and
            // whether the record's creator is added directly.
            switch (objLevelType)
            {
                // A null result makes every caller skip the alert or email.
                case UserLevelTypes.NoNotification:
                    return null;

                // At the first level, the creator is the only recipient. Otherwise the level just
                // below is used. For example, current level 3 produces " and iLevel = 2".
                case UserLevelTypes.BelowCurrentLevel:
                    // First level no one to send notification.
                    if (iCurrentLevel == 0)
                    {
                        UserIds.Add(GetCreatedByUserId(iMasterId));
                    }
                    else
                    {
                        strLevel = string.Format(" and iLevel = {0}", iCurrentLevel - 1);
                    }

                    break;

                // All lower-numbered levels plus the creator are included. For example, current
                // level 2 matches levels 0 and 1.
                case UserLevelTypes.AllAboveCurrentLevel:
                    strLevel = string.Format(" and iLevel < {0}", iCurrentLevel);
                    UserIds.Add(GetCreatedByUserId(iMasterId));
                    break;

                case UserLevelTypes.FirstLevel:
                    strLevel = " and iLevel = 0";
                    break;

                // Only the creator is included, so no level query runs for this type.
                case UserLevelTypes.Transacter:
                    UserIds.Add(GetCreatedByUserId(iMasterId));
                    break;

                case UserLevelTypes.BelowCurrentLevel_And_Transacter:
                    if (iCurrentLevel == 0)
                    {
                        UserIds.Add(GetCreatedByUserId(iMasterId));
                    }
                    else
                    {
                        strLevel = string.Format(" and iLevel = {0}", iCurrentLevel - 1);
                        UserIds.Add(GetCreatedByUserId(iMasterId));
                    }
                    break;

                case UserLevelTypes.FirstLevel_And_Transacter:
                    strLevel = " and iLevel = 0";
                    UserIds.Add(GetCreatedByUserId(iMasterId));
                    break;
            }

            // The level query runs only when a level filter was set. Transacter, and
            // BelowCurrentLevel at level 0, rely on the creator id alone.
            if (strLevel != string.Empty)
            {
                StringBuilder sbRoles = new StringBuilder("(");
                // The query reads the user selection rows of every detail that belongs to the same
                // authorization as iAuthDetailId, narrowed by the level filter. A selection flag
                // of 0 means the id is a user id; any other flag puts the id into the role list.
                int iUserType = 0;
                // Get all the users id's to send notification by alert to.
                strQuery = string.Format(@"select iUserSelectionFlag, iUserOrRoleOrDesignationId from mCore_AuthorizationDetails_{0} a With (ReadUncommitted) 
                                    join mCore_AuthorizationUserSelection_{0} b With (ReadUncommitted) 
                                    on a.iAuthorizationDetailId = b.iAuthorizationDetailId
                                    where iAuthorizationId = (select iAuthorizationId from mCore_AuthorizationDetails_{0}  WITH (READUNCOMMITTED)  where iAuthorizationDetailId = {1}) 
                                    {2}", iYearId, iAuthDetailId, strLevel);
                dbCmd = m_db.GetSqlStringCommand(strQuery);
                dbCmd.CommandTimeout = 0;
                IDataReader dr = (IDataReader)m_db.ExecuteReader(dbCmd);
                while (dr.Read())
                {
                    iUserType = Convert.ToInt32(dr[0]);
                    if (iUserType == 0)
                        UserIds.Add(Convert.ToInt32(dr[1]));
                    else
                        sbRoles.Append(dr[1].ToString() + ",");
                }
                // The trailing comma is replaced with ")". For example, roles 4 and 9 give "(4,9,"
                // and then "(4,9)". When no role was added, the builder stays "(" and the role
                // query is skipped.
                if (sbRoles.ToString() != "(")
                    sbRoles.Replace(',', ')', sbRoles.Length - 1, 1);
                if (dr != null && dr.IsClosed == false)
                    dr.Close();

                if (sbRoles.ToString() != "(")
                {
                    // This adds the users who hold any of the collected roles in the given year.
                    strQuery = string.Format(@"select iUserId from mSec_Users_Roles With (ReadUncommitted) 
                                        where iYearId = {0} AND iERPRole in {1}", iYearId, sbRoles.ToString());
                    dbCmd = m_db.GetSqlStringCommand(strQuery);
                    dbCmd.CommandTimeout = 0;
                    dr = (IDataReader)m_db.ExecuteReader(dbCmd);
                    while (dr.Read())
                    {
                        UserIds.Add(Convert.ToInt32(dr[0]));
                    }
                    if (dr != null && dr.IsClosed == false)
                        dr.Close();
                }

            }

            // The ids are joined with commas and duplicates are kept. For example, [12, 5, 12]
            // gives "12,5,12", and the IN list still returns each matching user once.
            string iUserIds = "";
            for (int i = 0; i < UserIds.Count; i++)
            {
                if (i > 0)
                {
                    iUserIds = iUserIds + ",";
                }

                iUserIds = iUserIds + UserIds[i].ToString();
            }
            // When no user ids were gathered, the method returns null, which callers treat as
            // "nobody to notify".
            if (UserIds.Count == 0)
                return null;
            // Users whose email is null come back with an empty email string.
            strQuery = string.Format(@"select isnull(sEmail, '') sEmail, iUserId from mSec_Users With (ReadUncommitted) 
                                        where iUserId in
                                        (
                                        {1}
                                        )
                                        ", iYearId, iUserIds);

            dbCmd = m_db.GetSqlStringCommand(strQuery);
            dbCmd.CommandTimeout = 0;
            IDataReader drEmails = (IDataReader)m_db.ExecuteReader(dbCmd);
            List<IdNamePair> UserList = new List<IdNamePair>(); 
            while (drEmails.Read())
            {
                Focus.Common.DataStructs.IdNamePair id = new Focus.Common.DataStructs.IdNamePair();
                // ID holds the user id, and Name holds that user's email address, not a display
                // name.
                id.ID = (int)drEmails[1];
                id.Name = drEmails[0].ToString();
                UserList.Add(id);
            }
            if (drEmails != null || drEmails.IsClosed == false)
                drEmails.Close();

            return UserList;
        }

        /// <summary>
        /// Get the author initial RejectionLimitandStatus
        /// </summary>
        /// <param name="iMasterTypeId"></param>
        /// <param name="strError"></param>
        /// <param name="iYear"></param>
        /// <returns></returns>
        public int GetAuthorizationInitialRejectionStatus(int iMasterTypeId, ref string strError, int iYear)
        {
            try
            {
                DbCommand dbCmd = null;
                // ExecuteScalar takes the setting from the first matching row of the year's
                // authorization table for this master type.
                string strQuery = string.Format(@" Select isnull(iKeepUnpostedInitialRejection,0) iKeepUnpostedInitialRejection from mCore_Authorization_{1} With (ReadUncommitted) 
                                                            WHERE isnull(bMarkDeleted,0)=0 and bActive=1 
                                                            and iAuthorizationType = 1 And iDocumentId ={0}", iMasterTypeId, iYear);

                dbCmd = m_db.GetSqlStringCommand(strQuery);
                dbCmd.CommandTimeout = 0;
                Object value = (Object)m_db.ExecuteScalar(dbCmd);

                // A missing row, a NULL value or any exception all give 0. A caller cannot tell a
                // failure from a stored 0, and strError is never set.
                return (value != DBNull.Value && value != null) ? Convert.ToInt32(value) : 0;
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// Get the author created by user id.
        /// </summary>
        /// <param name="iMasterId">The master id.</param>
        /// <returns></returns>
        private int GetCreatedByUserId(int iMasterId)
        {
            try
            {
                string strQuery = string.Empty;

                // strMasterName is used as the table name, so it must already be resolved.
                // SetAuthorizationStatus does this before any call can reach GetLevelUserIds.
                strQuery = string.Format(@"Select iCreatedBy from {0} With (ReadUncommitted)  where iMasterId={1}
                                ", strMasterName, iMasterId);

                DbCommand dbCmd = null;
                dbCmd = m_db.GetSqlStringCommand(strQuery);
                dbCmd.CommandTimeout = 0;
                Object value = (Object)m_db.ExecuteScalar(dbCmd);
                // When no row matches, ExecuteScalar yields null and Convert.ToInt32 returns 0.
                // Exceptions also return 0, and that 0 is then added to the recipient ids.
                return Convert.ToInt32(value);
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// Sets the masters status value on rejection. Sets to active and initial status value.
        /// </summary>
        /// <param name="iMasterId">The i master id.</param>
        /// <param name="iStatus">The i status.</param>
        /// <param name="Trans">The trans.</param>
        /// <param name="strError">The string error.</param>
        private void SetMasterStatus(int iMasterId, int iStatus, int iCompanyId, ref DbTransaction Trans, ref string strError)
        {
            try
            {
                string strQuery = string.Empty;

                DbCommand dbCmd = null;

                // When the name has not been cached yet, it is resolved from m_iMasterTypeId, not
                // from any argument of this method.
                if (strMasterName == "")
                {
                    MasterCommon objMasterComm = new MasterCommon(m_iCompanyId);
                    strMasterName = objMasterComm.GetMasterNameByMasterTypeId(m_iMasterTypeId, iCompanyId, ref strError);
                }

                // In SetAuthorizationStatus, the value written here is the initial-rejection
                // setting, not a workflow status.
                strQuery = string.Format(@" update {1} set iStatus={2} where iMasterId={0} ", iMasterId, strMasterName, iStatus);

                dbCmd = m_db.GetSqlStringCommand(strQuery);
                dbCmd.CommandTimeout = 0;
                // The update joins the caller's transaction and is rolled back with it.
                m_db.ExecuteNonQuery(dbCmd, Trans);
            }
            catch (Exception ex)
            {
                // Errors are stored in strError and not rethrown, so the caller continues and may
                // still commit.
                strError = ex.Message;
            }
        }

        /// <summary>
        /// Sets the master auth status.
        /// </summary>
        /// <param name="iMasterId">The i master id.</param>
        /// <param name="iAuthStatus">The i auth status.</param>
        /// <param name="Trans">The trans.</param>
        /// <param name="strError">The string error.</param>
        public void SetMasterAuthStatus(int iMasterId, int iAuthStatus, int iCompanyId, ref DbTransaction Trans, ref string strError)
        {
            try
            {
                string strQuery = string.Empty;

                DbCommand dbCmd = null;

                if (strMasterName == "")
                {
                    MasterCommon objMasterComm = new MasterCommon(m_iCompanyId);
                    strMasterName = objMasterComm.GetMasterNameByMasterTypeId(m_iMasterTypeId, iCompanyId, ref strError);
                }

                // m_db is created from m_iCompanyId, not from the iCompanyId argument, when it is
                // still missing.
                if (m_db == null)
                {
                    m_db = DatabaseWrapper.GetDatabase(m_iCompanyId);
                }

                // The values written come from SetAuthorizationStatus: 4 for rejections above the
                // first level, 2 for first-level rejection and 3 for stop.
                strQuery = string.Format(@" update {1} set iAuthStatus={2} where iMasterId={0} ", iMasterId, strMasterName, iAuthStatus);

                dbCmd = m_db.GetSqlStringCommand(strQuery);
                dbCmd.CommandTimeout = 0;
                m_db.ExecuteNonQuery(dbCmd, Trans);
            }
            catch (Exception ex)
            {
                // As with the other helpers, a failure only fills strError and leaves the
                // transaction open for the caller to commit.
                strError = ex.Message;
            }
        }
    }
}
