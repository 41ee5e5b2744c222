using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using Focus.Common.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.CoreTransaction.DataStructs;
using Focus.DatabaseFactory;
using System.Collections.Generic;
using System.Data.Linq;
using Focus.Common.BL;
using Masters = Focus.Masters.DataStructs;
using Focus.Masters.DataStructs;
using System.Security.AccessControl;
using Focus.Masters.BL;
using System.IO.Compression;

namespace Focus.CoreTransaction.BL
{
    /// <summary>
    /// Description: Business Logic Layer of Confirmed Budget page which defines all the methods 
    /// to Insert, Update, Delete, Search and Get Confirm Budget Details into and from database.
    /// </summary>
    public partial class Budget: IBudget 
    {
        #region Authorization
        /// <summary>
        /// This method is to set the status for a particular plan
        /// </summary>
        /// <param name="iStatus">Status</param>
        /// <param name="iUserId">UserId</param>
        /// <param name="iCompanyId">CompanyId</param>
        /// <param name="iErrorNo">Error Number passes as by Ref</param>
        /// <param name="strError">Error message passes as by Ref</param>  
        public bool SetAuthorizationStatus(byte iStatus, int iUserId, int iCompanyId, ref int iErrorNo, ref string strError, int iBudgetType, List<BudgetApproveRevisionDetails> lstBudgetApproveDetails, int iTypeId)
        {
            // Trans stays null until the transaction is begun further down, which lets the catch
            // block tell whether there is anything to roll back; bSuccess is set only after the
            // commit and decides whether finally writes an error audit entry.
            DbTransaction Trans = null;
            DbConnection dbConnection = null;
            int iRecordId = 0;
            bool bSuccess = false;

            try 
            {
                // These helpers are created once per call; objbudgetAuth is replaced with a fresh
                // instance before each use below.
                Authorization objAuthorization = new Authorization();
                MasterCustomization objmastercustomization = new MasterCustomization();
                BudgetAuth objbudgetAuth = new BudgetAuth();

                // When auditing is on, an audit entry is written before any work: iStatus 1 is
                // logged as an authorization and 2 as a rejection, and any other value leaves
                // ActionId at its initial value. The record id returned by UpdateLog is kept in
                // iRecordId and passed back in finally, so the error update refers to this same
                // entry.
                if (this.bAuditLog)
                {
                    objUtilities = new Utilities();
                    objSecurityLog = new SecurityLog();
                    if (iStatus == 1)
                    {
                        objSecurityLog.ActionId = LogActions.Authorization;
                    }
                    else if (iStatus == 2)
                    {
                        objSecurityLog.ActionId = LogActions.Rejection;
                    }
                    objSecurityLog.ActionType = AuditActionType.View;
                    objSecurityLog.ModuleId = MenuTypes.CoreTransaction;
                    objSecurityLog.RecordId = 0;
                    objSecurityLog.ScreenId = (int)CoreTransactionModuleTypes.Budget;
                    objSecurityLog.LogId = this.iLogId;
                    objSecurityLog.Source = iActionSource;
                    objSecurityLog.IntVal = iTypeId;
                    iRecordId = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iRecordId, m_objCalType);
                }

                // The shared database object is created lazily for the company and then reused;
                // the connection opened here carries the transaction used by every write below and
                // is closed in finally.
                if (m_objDB == null)
                {
                    m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                }
                dbConnection = m_objDB.CreateConnection();
                dbConnection.Open();

                // bBudgetType is false only for a new plan and true for every revision type;
                // UpdateAuthorizationUserStatus turns it into bBudgetTypeId 0 or 1, and the mail
                // subjects and the confirm posting below branch on it.
                if (iBudgetType == (int)ReviseBudgetType.New)
                {
                    bBudgetType = false;
                }
                else
                {
                    bBudgetType = true;
                }
                // The revision id and plan name come from the first row only, so all rows are
                // taken to belong to one revision. An empty list throws here before any
                // transaction exists, so the catch returns false without a rollback and finally
                // logs the error.
                this.iBudgetAuthId = lstBudgetApproveDetails[0].RevisionId;
                this.m_iTypeId = iTypeId;
                this.m_strPlanName = lstBudgetApproveDetails[0].PlanName;
                this.strSeqNos = string.Empty;
                // Both arrays run parallel to the input list: index i holds the reason and the
                // detail id of row i, and UpdateAuthorizationUserStatus relies on that pairing.
                string[] strAuthorizationReasons = new string[lstBudgetApproveDetails.Count];
                int[] iSeqNos = new int[lstBudgetApproveDetails.Count];

                // The summary-mail preference is read from the preference table of the year id
                // given by FConvert.GetYearId, outside the transaction. True makes authorization
                // send one notification for the whole list instead of one per row;
                // Convert.ToBoolean of a null scalar gives false.
                string sSummarymail = string.Format("select iValue from cCore_PreferenceVal_{0} with (readuncommitted) where iCategory = {1} and iFieldId = {2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(TranSettings.DataStructs.PreferenceCategories.CoreTransactions), Convert.ToInt32(TranSettings.DataStructs.Budgets.IsSummaryMailEnabled));
                bSummaryMail = Convert.ToBoolean(m_objDB.ExecuteScalar(CommandType.Text, sSummarymail));

                // Collects each row's reason and detail id; a null StatusReason becomes an empty
                // string, so the parameter bound later is never null. The BudgetAuth built here
                // always takes the first row's revision and detail ids.
                for (int i = 0; i < lstBudgetApproveDetails.Count; i++)
                {
                    objbudgetAuth = new BudgetAuth();
                    objbudgetAuth.RevisonReviseId = lstBudgetApproveDetails[0].RevisionId;
                    objbudgetAuth.DetailId = lstBudgetApproveDetails[0].BudgetDetailId;
                    objbudgetAuth.ScreenType = (ReviseBudgetType)iBudgetType;
                    strAuthorizationReasons[i] = Convert.ToString(lstBudgetApproveDetails[i].StatusReason == null ? "" : lstBudgetApproveDetails[i].StatusReason);
                    iSeqNos[i] = lstBudgetApproveDetails[i].BudgetDetailId;
                }

                // strSeqNos keeps the detail ids as a comma list, e.g. ids 11, 12 and 15 give
                // "11,12,15".
                this.strSeqNos = string.Join(",", iSeqNos);
                // The transaction begins only after the reads above, with ReadUncommitted
                // isolation, and every write from here to the commit joins it through Trans.
                Trans = dbConnection.BeginTransaction(IsolationLevel.ReadUncommitted);

                // The user's approval rows are marked first for both outcomes; an exception there
                // is rethrown and lands in the catch below, which rolls back.
                this.UpdateAuthorizationUserStatus(iStatus, iUserId, iCompanyId, ref Trans,
                                    ref strError, strAuthorizationReasons, iSeqNos);

                // Authorization path: the authorization details are updated under a note naming
                // the plan and revision, then the level for the first detail id and its alert and
                // mail settings are read. A missing settings record rolls back and returns false.
                if (iStatus == (int)AuthorizationStatus.Authorization)
                {
                    string sNoteName = "Budget to be authorized for plan - " + lstBudgetApproveDetails[0].PlanName + " and Revision no - " + lstBudgetApproveDetails[0].Version ?? "";
                    this.UpdateAuthorizationDetailsStatus(iUserId, ref Trans, ref iErrorNo, ref strError, iCompanyId, sNoteName, iTypeId, objbudgetAuth);

                    // Only the first detail id decides the level, and the same settings serve
                    // every row notified below.
                    AuthorizationLevel authorizationLevel = this.GetAuthorizationIdBySequenceNo(iSeqNos[0], iUserId, iStatus, iCompanyId, ref Trans, ref strError, iBudgetType);
                    Masters::AuthorizationDetails authorizationDetail = objAuthorization.GetAuthorizationDetailsById(authorizationLevel.iAuthId, iCompanyId,  ref strError, true);
                    if (authorizationDetail == null) 
                    {
                        Trans.Rollback();
                        return false;
                    }

                    // Without summary mail each row whose MainBudgetConfirmId is 0 gets its own
                    // field data, alert and mail; rows with a nonzero MainBudgetConfirmId are
                    // skipped.
                    if (!bSummaryMail)
                    {
                        for (int i = 0; i < iSeqNos.Length; i++)
                        {
                            if (lstBudgetApproveDetails[i].MainBudgetConfirmId == 0)
                            {
                                objbudgetAuth = new BudgetAuth();
                                objbudgetAuth.BudgetType = bBudgetType;
                                objbudgetAuth.RevisonReviseId = this.iBudgetAuthId;
                                objbudgetAuth.DetailId = iSeqNos[i];
                                objbudgetAuth.Status = iStatus;
                                // Field data is loaded for this row's detail id with the status
                                // set, so each message reflects that row.
                                List<HeaderGroup> lstFieldMasters = this.GetBudgetFieldsWithData(iCompanyId, objbudgetAuth, ref iErrorNo, ref strError);
                                string strEmailBody = string.Empty;
                                // Recipients are the PostToUsers of the authorization detail's
                                // level. When the first recipient has a Tag, the third field of
                                // the third header group is overwritten: ID 1 gets the literal
                                // text Super User and any other ID gets its Tag; a null Tag leaves
                                // the field as loaded.
                                List<IdNamePair> lstUsers = this.GetLevelUserIds(UserLevelTypes.PostToUsers, authorizationDetail.AuthorizationDetailId, authorizationDetail.Level, iBudgetType);
                                if (lstUsers[0].Tag != null)
                                {
                                    if (lstUsers[0].ID == 1)
                                    {
                                        ((object[])lstFieldMasters[2].Fields[2].Values)[0] = "Super User";
                                    }
                                    else
                                    {
                                        ((object[])lstFieldMasters[2].Fields[2].Values)[0] = lstUsers[0].Tag;
                                    }
                                }
                                //Alert settings
                                if (authorizationDetail.ApprovedAlertMsg > 0)
                                {
                                    // An alert is sent only when an approved alert template is
                                    // set; its text is built from that template and the row's
                                    // field data.
                                    sNoteName = objmastercustomization.GetTemplateMessage(authorizationDetail.ApprovedAlertMsg, lstFieldMasters.ToArray(), iUserId, iCompanyId, ref strError);
                                    this.SendAlerts(iCompanyId, objbudgetAuth, sNoteName, lstUsers, 0, AlertPurpose.None, iTypeId);
                                }
                                //Mail Settings
                                if (authorizationDetail.ApprovedEmailHeaderTemplateId > 0)
                                {
                                    // When a header template is set its text becomes the mail
                                    // body; otherwise the body stays empty.
                                    strEmailBody = objmastercustomization.GetTemplateMessage(authorizationDetail.ApprovedEmailHeaderTemplateId, lstFieldMasters.ToArray(), iUserId, iCompanyId, ref strError);
                                    new Focus.TranSettings.BL.Preference().LoadMailSettings(iCompanyId);
                                }

                                // Mail goes out only when an approved mail template id is set. New
                                // gives a new-plan subject, Edit, AddReduce and Transfer each have
                                // their own wording, and any other revision type leaves the
                                // subject empty.
                                if (authorizationDetail.ApprovedEmailTemplateId > 0)
                                {
                                    string strMailSubject = string.Empty;
                                    if (!bBudgetType)
                                    {
                                        strMailSubject = string.Format("New budget plan {0} has been approved", lstBudgetApproveDetails[0].PlanName);
                                    }
                                    else
                                    {
                                        if (iBudgetType == (int)ReviseBudgetType.Edit)
                                        {
                                            strMailSubject = string.Format("Appended budget {0} has been approved", lstBudgetApproveDetails[0].PlanName);
                                        }
                                        else if (iBudgetType == (int)ReviseBudgetType.AddReduce)
                                        {
                                            strMailSubject = string.Format("Added/Reduced budget {0} has been approved", lstBudgetApproveDetails[0].PlanName);
                                        }
                                        else if (iBudgetType == (int)ReviseBudgetType.Transfer)
                                        {
                                            strMailSubject = string.Format("Transferred budget {0} has been approved", lstBudgetApproveDetails[0].PlanName);
                                        }
                                    }
                                    sNoteName = strEmailBody;
                                    // SMTP settings are loaded for this mail and passed to
                                    // SendEmail with the body, recipients, subject, template id
                                    // and field data.
                                    SMTPSettings objSmtp = new Focus.TranSettings.BL.Preference().LoadMailSettings(iCompanyId);
                                    this.SendEmail(objSmtp, sNoteName, lstUsers, strMailSubject, authorizationDetail.ApprovedEmailTemplateId, iCompanyId, lstFieldMasters.ToArray(), objbudgetAuth);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Summary mode builds one notification from the first detail id only,
                        // however many rows were passed, and does not check MainBudgetConfirmId;
                        // alert, body, subject and the Super User substitution follow the same
                        // rules as the per-row branch.
                        objbudgetAuth = new BudgetAuth();
                        objbudgetAuth.BudgetType = bBudgetType;
                        objbudgetAuth.RevisonReviseId = this.iBudgetAuthId;
                        objbudgetAuth.DetailId = iSeqNos[0];
                        objbudgetAuth.Status = iStatus;
                        List<HeaderGroup> lstFieldMasters = this.GetBudgetFieldsWithData(iCompanyId, objbudgetAuth, ref iErrorNo, ref strError);
                        string strEmailBody = string.Empty;
                        List<IdNamePair> lstUsers = this.GetLevelUserIds(UserLevelTypes.PostToUsers, authorizationDetail.AuthorizationDetailId, authorizationDetail.Level, iBudgetType);
                        if (lstUsers[0].Tag != null)
                        {
                            if (lstUsers[0].ID == 1)
                            {
                                ((object[])lstFieldMasters[2].Fields[2].Values)[0] = "Super User";
                            }
                            else
                            {
                                ((object[])lstFieldMasters[2].Fields[2].Values)[0] = lstUsers[0].Tag;
                            }
                        }
                        //Alert settings
                        if (authorizationDetail.ApprovedAlertMsg > 0)
                        {
                            sNoteName = objmastercustomization.GetTemplateMessage(authorizationDetail.ApprovedAlertMsg, lstFieldMasters.ToArray(), iUserId, iCompanyId, ref strError);
                            this.SendAlerts(iCompanyId, objbudgetAuth, sNoteName, lstUsers, 0, AlertPurpose.None , iTypeId);
                        }
                        //Mail Settings
                        if (authorizationDetail.ApprovedEmailHeaderTemplateId > 0)
                        {
                            strEmailBody = objmastercustomization.GetTemplateMessage(authorizationDetail.ApprovedEmailHeaderTemplateId, lstFieldMasters.ToArray(), iUserId, iCompanyId, ref strError);
                            new Focus.TranSettings.BL.Preference().LoadMailSettings(iCompanyId);
                        }

                        if (authorizationDetail.ApprovedEmailTemplateId > 0)
                        {
                            string strMailSubject = string.Empty;
                            if (!bBudgetType)
                            {
                                strMailSubject = string.Format("New budget plan {0} has been approved", lstBudgetApproveDetails[0].PlanName);
                            }
                            else
                            {
                                if (iBudgetType == (int)ReviseBudgetType.Edit)
                                {
                                    strMailSubject = string.Format("Appended budget {0} has been approved", lstBudgetApproveDetails[0].PlanName);
                                }
                                else if (iBudgetType == (int)ReviseBudgetType.AddReduce)
                                {
                                    strMailSubject = string.Format("Added/Reduced budget {0} has been approved", lstBudgetApproveDetails[0].PlanName);
                                }
                                else if (iBudgetType == (int)ReviseBudgetType.Transfer)
                                {
                                    strMailSubject = string.Format("Transferred budget {0} has been approved", lstBudgetApproveDetails[0].PlanName);
                                }
                            }
                            sNoteName = strEmailBody;
                            SMTPSettings objSmtp = new Focus.TranSettings.BL.Preference().LoadMailSettings(iCompanyId);
                            this.SendEmail(objSmtp, sNoteName, lstUsers, strMailSubject, authorizationDetail.ApprovedEmailTemplateId, iCompanyId, lstFieldMasters.ToArray(), objbudgetAuth);
                        }
                    }
                }
                else if (iStatus == (int)AuthorizationStatus.Rejection)
                {
                    // Rejection path: stage statuses are updated for all sequence ids first, then
                    // each row is handled in turn.
                    AuthorizationDetails authorizationDetail = null;
                    this.UpdateStageStatusForAllSeqIds(iUserId, iStatus, ref Trans, ref strError, iCompanyId);

                    for (int i = 0; i < iSeqNos.Length; i++)
                    {
                        // For each row the statuses and users of the same level are updated before
                        // the level is read, and the settings for that level are loaded per row,
                        // unlike authorization, which reads only the first row's level.
                        this.UpdateStatusofSameLevel(iSeqNos[i], iUserId, iStatus, ref Trans, ref strError, iCompanyId);
                        this.UpdateStatusUsersofSameLevel(iSeqNos[i], iUserId, iStatus, ref Trans, ref strError, iCompanyId);
                        AuthorizationLevel authorizationLevel = this.GetAuthorizationIdBySequenceNo(iSeqNos[i], iUserId, iStatus, iCompanyId, ref Trans, ref strError, iBudgetType);
                        authorizationDetail = objAuthorization.GetAuthorizationDetailsById(authorizationLevel.iAuthId, iCompanyId, ref strError, true);
                        objbudgetAuth = new BudgetAuth();
                        objbudgetAuth.BudgetType = bBudgetType;
                        objbudgetAuth.RevisonReviseId = this.iBudgetAuthId;
                        objbudgetAuth.DetailId = iSeqNos[i];
                        objbudgetAuth.Status = iStatus;
                        // A rejection above level 0 also updates the level just below, e.g. level
                        // 2 passes 1, before the budget status is updated; at level 0 the budget
                        // status is updated and then GetAuthorizationInitialRejectionStatus is
                        // called.
                        if (authorizationLevel.iLevel > 0)
                        {
                            this.UpdateStatusofPreviousLevel(iSeqNos[i], authorizationLevel.iLevel - 1, ref Trans, ref strError);
                            AuthorizeBudgetStatus(iCompanyId, objbudgetAuth, ref Trans, ref strError);
                        }
                        else
                        {
                            AuthorizeBudgetStatus(iCompanyId, objbudgetAuth, ref Trans, ref strError);
                            this.GetAuthorizationInitialRejectionStatus(ref strError);
                        }
                        // The alert status is updated for the row whether or not its authorization
                        // settings were found.
                        this.UpdateAlertStatus(ref strError, iUserId, iCompanyId, ref Trans, iTypeId, iSeqNos[i], iUserId);                       

                        // Notifications need the settings and are sent only for rows whose
                        // MainBudgetConfirmId is 0.
                        if (authorizationDetail != null)
                        {
                            if (lstBudgetApproveDetails[i].MainBudgetConfirmId == 0)
                            {
                                string sNoteName = string.Empty;
                                List<HeaderGroup> lstFieldMasters = this.GetBudgetFieldsWithData(iCompanyId, objbudgetAuth, ref iErrorNo, ref strError);

                                string strEmailBody = string.Empty;
                                List<IdNamePair> lstUsers = this.GetLevelUserIds(UserLevelTypes.PostToUsers, authorizationDetail.AuthorizationDetailId, authorizationDetail.Level, iBudgetType);
                                // Here the third field of the third header group is overwritten
                                // without a Tag check: Super User for ID 1, otherwise the first
                                // recipient's Tag.
                                if (lstUsers[0].ID == 1)
                                {
                                    ((object[])lstFieldMasters[2].Fields[2].Values)[0] = "Super User";
                                }
                                else
                                {
                                    ((object[])lstFieldMasters[2].Fields[2].Values)[0] = lstUsers[0].Tag;
                                }
                                //Alert settings
                                if (authorizationDetail.RejectedAlertMsg > 0)
                                {
                                    // With a rejected-alert template the alert goes to the level's
                                    // users; without one SendAlertsToOwner is used, and its
                                    // failure rolls back the whole rejection and returns false.
                                    sNoteName = objmastercustomization.GetTemplateMessage(authorizationDetail.RejectedAlertMsg, lstFieldMasters.ToArray(), iUserId, iCompanyId, ref strError);
                                    this.SendAlerts(iCompanyId, objbudgetAuth, sNoteName, lstUsers, 0, AlertPurpose.None , iTypeId);
                                }
                                else
                                {
                                    if (!this.SendAlertsToOwner(iCompanyId, lstBudgetApproveDetails[i], ref Trans, ref strError))
                                    {
                                        Trans.Rollback();
                                        return false;
                                    }
                                }
                                //Mail Settings
                                if (authorizationDetail.RejectedEmailHeaderTemplateId > 0)
                                {
                                    strEmailBody = objmastercustomization.GetTemplateMessage(authorizationDetail.RejectedEmailHeaderTemplateId, lstFieldMasters.ToArray(), iUserId, iCompanyId, ref strError);
                                    new Focus.TranSettings.BL.Preference().LoadMailSettings(iCompanyId);
                                }

                                // Rejection mail follows the same body and subject rules as
                                // approval, with rejected in place of approved.
                                if (authorizationDetail.RejectedEmailTemplateId > 0)
                                {
                                    string strMailSubject = string.Empty;
                                    if (!bBudgetType)
                                    {
                                        strMailSubject = string.Format("New budget plan {0} has been rejected", lstBudgetApproveDetails[0].PlanName);
                                    }
                                    else
                                    {
                                        if (iBudgetType == (int)ReviseBudgetType.Edit)
                                        {
                                            strMailSubject = string.Format("Appended budget {0} has been rejected", lstBudgetApproveDetails[0].PlanName);
                                        }
                                        else if (iBudgetType == (int)ReviseBudgetType.AddReduce)
                                        {
                                            strMailSubject = string.Format("Added/Reduced budget {0} has been rejected", lstBudgetApproveDetails[0].PlanName);
                                        }
                                        else if (iBudgetType == (int)ReviseBudgetType.Transfer)
                                        {
                                            strMailSubject = string.Format("Transferred budget {0} has been rejected", lstBudgetApproveDetails[0].PlanName);
                                        }
                                    }
                                    sNoteName = strEmailBody;
                                    SMTPSettings objSmtp = new Focus.TranSettings.BL.Preference().LoadMailSettings(iCompanyId);
                                    this.SendEmail(objSmtp, sNoteName, lstUsers, strMailSubject, authorizationDetail.RejectedEmailTemplateId, iCompanyId, lstFieldMasters.ToArray(), objbudgetAuth);
                                }
                            }
                        }
                    }
                }
                // Confirmed budget data is written only on authorization and only when bChkAuth,
                // an instance field not assigned in this method, is true; a rejection never
                // reaches this block.
                if (iStatus == (int)AuthorizationStatus.Authorization && bChkAuth)
                {
                    // New plan: each row becomes a confirmed detail with null names replaced by
                    // empty strings, and its defined split, loaded by the row's split type, is
                    // inserted with it. bMainCurrency false and bCurrencyBreakDate true are passed
                    // for every row.
                    if (!bBudgetType)
                    {
                        bool bMainCurrency = false;
                        bool bCurrencyBreakDate = true;

                        for (int i = 0; i < lstBudgetApproveDetails.Count; i++)
                        {
                            ConfimedBudgetDetails objConfimedBudgetDetails = new ConfimedBudgetDetails();
                            objConfimedBudgetDetails.AccountId = lstBudgetApproveDetails[i].AccountId;
                            objConfimedBudgetDetails.Account = (lstBudgetApproveDetails[i].Account == null) ? "" : lstBudgetApproveDetails[i].Account;
                            objConfimedBudgetDetails.ProductId = lstBudgetApproveDetails[i].ProductId;
                            objConfimedBudgetDetails.Product = (lstBudgetApproveDetails[i].Product == null) ? "" : lstBudgetApproveDetails[i].Product;
                            objConfimedBudgetDetails.Tag1 = lstBudgetApproveDetails[i].Tag1;
                            objConfimedBudgetDetails.Tag1Name = (lstBudgetApproveDetails[i].Tag1Name == null) ? "" : lstBudgetApproveDetails[i].Tag1Name;
                            objConfimedBudgetDetails.Tag2 = lstBudgetApproveDetails[i].Tag2;
                            objConfimedBudgetDetails.Tag2Name = (lstBudgetApproveDetails[i].Tag2Name == null) ? "" : lstBudgetApproveDetails[i].Tag2Name;
                            objConfimedBudgetDetails.Tag3 = lstBudgetApproveDetails[i].Tag3;
                            objConfimedBudgetDetails.Tag3Name = (lstBudgetApproveDetails[i].Tag3Name == null) ? "" : lstBudgetApproveDetails[i].Tag3Name;
                            objConfimedBudgetDetails.Quantity = lstBudgetApproveDetails[i].Quantity;
                            objConfimedBudgetDetails.Value = lstBudgetApproveDetails[i].Value;
                            objConfimedBudgetDetails.BudgetType = lstBudgetApproveDetails[i].BudgetType;
                            objConfimedBudgetDetails.SplitType = lstBudgetApproveDetails[i].BudgetSplitType;
                            objConfimedBudgetDetails.SpillOver = lstBudgetApproveDetails[i].SpillOver;
                            List<SplitDBudget> lstSplitBudget = new List<SplitDBudget>();
                            lstSplitBudget = this.GetSplitDefineBudget(iCompanyId, lstBudgetApproveDetails[i].BudgetDetailId, iUserId, (BudgetSplitType)lstBudgetApproveDetails[i].BudgetSplitType, ref strError);
                            this.InsertConfirmDetails(iCompanyId, objConfimedBudgetDetails, ref Trans, ref strError, bMainCurrency, bCurrencyBreakDate, lstSplitBudget);
                        }
                    }
                    else
                    {
                        string strActiveFlag = string.Empty;
                        int iBudgetConfirmId = 0;
                        // Appended revision: each row's confirm id is looked up from its revise
                        // detail; no row or a null value converts to 0 and the row is skipped.
                        if (iBudgetType == (int)ReviseBudgetType.Edit)
                        {
                            for (int i = 0; i < lstBudgetApproveDetails.Count; i++)
                            {
                                strActiveFlag = string.Format("Select  iBudgetConfirmId from mCore_ReviseBudget_Details where iReviseDetailId = {0}", lstBudgetApproveDetails[i].BudgetDetailId);
                                DbCommand dCommand = null;
                                dCommand = m_objDB.GetSqlStringCommand(strActiveFlag);
                                // A CommandTimeout of 0 removes the time limit on the command.
                                dCommand.CommandTimeout = 0;
                                iBudgetConfirmId = Convert.ToInt32(m_objDB.ExecuteScalar(dCommand, Trans));
                                if (iBudgetConfirmId > 0)
                                {
                                    // The linked confirmed detail is re-activated and the revised
                                    // split rows are inserted under the same confirm id; an insert
                                    // that affects no row rolls back and returns false.
                                    strActiveFlag = "update mCore_ConfirmedBudget_Details set bActive = 1 where iBudgetConfirmId = " + iBudgetConfirmId;
                                    dCommand = null;
                                    dCommand = m_objDB.GetSqlStringCommand(strActiveFlag);
                                    dCommand.CommandTimeout = 0;
                                    m_objDB.ExecuteNonQuery(dCommand, Trans);

                                    List<SplitDBudget> lstSplitBudget = new List<SplitDBudget>();

                                    lstSplitBudget = this.GetSplitReviseBudget(iCompanyId, lstBudgetApproveDetails[i].BudgetDetailId, iUserId, ref strError, false, lstBudgetApproveDetails[i].BudgetSplitType);
                                    // QuarterWise splits go to the quarterly table and every other
                                    // split type to the monthly one. The insert lists its values
                                    // by position as confirm id, from date, quantity and value.
                                    string strTable = (lstBudgetApproveDetails[i].BudgetSplitType == (int)BudgetSplitType.QuarterWise) ? "mCore_Budget_Quarterly" : "mCore_Budget_Monthly";

                                    for (int j = 0; j < lstSplitBudget.Count; j++)
                                    {
                                        strActiveFlag = string.Format(" Insert Into {4} Values({0},{1},{2},{3})", iBudgetConfirmId, lstSplitBudget[j].FromDate, lstSplitBudget[j].Quantity, lstSplitBudget[j].BudgetValue, strTable);
                                        dCommand = null;
                                        dCommand = m_objDB.GetSqlStringCommand(strActiveFlag);
                                        dCommand.CommandTimeout = 0;
                                        if (m_objDB.ExecuteNonQuery(dCommand, Trans) <= 0)
                                        {
                                            Trans.Rollback();
                                            return false;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Add/reduce and transfer: amounts are deltas added onto existing
                            // confirmed totals, not replacements. The five locals hold the paired
                            // transfer row read further down.
                            DbCommand dCommand = null;
                            decimal iValue = 0;
                            decimal iQuantity = 0;
                            int iCid = 0;
                            int iRid = 0;
                            byte iSplitType = 0;

                            for (int i = 0; i < lstBudgetApproveDetails.Count; i++)
                            {
                                // Only rows already tied to a confirmed detail and carrying no
                                // main confirm id are posted.
                                if (lstBudgetApproveDetails[i].BudgetConfirmId > 0 && lstBudgetApproveDetails[i].MainBudgetConfirmId == 0)
                                {
                                    List<SplitDBudget> lstSplitBudget = new List<SplitDBudget>();

                                    lstSplitBudget = this.GetSplitReviseBudget(iCompanyId, lstBudgetApproveDetails[i].BudgetDetailId, iUserId, ref strError, false, lstBudgetApproveDetails[i].BudgetSplitType);
                                    string strTable = (lstBudgetApproveDetails[i].BudgetSplitType == (int)BudgetSplitType.QuarterWise) ? "mCore_Budget_Quarterly" : "mCore_Budget_Monthly";

                                    // Each delta is wrapped in parentheses so a negative value
                                    // subtracts, e.g. fValue 500 with a row Value of -100 gives
                                    // fValue + (-100) = 400.
                                    strActiveFlag = "update mCore_ConfirmedBudget_Details set fValue = fValue + (" + lstBudgetApproveDetails[i].Value + ") , fQuantity = fQuantity + (" + lstBudgetApproveDetails[i].Quantity + ") where iBudgetConfirmId = " + lstBudgetApproveDetails[i].BudgetConfirmId;
                                    dCommand = null;
                                    dCommand = m_objDB.GetSqlStringCommand(strActiveFlag);
                                    dCommand.CommandTimeout = 0;
                                    m_objDB.ExecuteNonQuery(dCommand, Trans);

                                    for (int j = 0; j < lstSplitBudget.Count; j++)
                                    {

                                        // Each split period is matched on confirm id and
                                        // iFromDate; when a period has no matching row the update
                                        // affects nothing and the whole operation rolls back and
                                        // returns false.
                                        strActiveFlag = string.Format(" Update {4} set fValue = fValue + ({3}) , fQuantity = fQuantity + ({2}) where iBudgetConfirmId = {0} and iFromDate = {1}", lstBudgetApproveDetails[i].BudgetConfirmId, lstSplitBudget[j].FromDate, lstSplitBudget[j].Quantity, lstSplitBudget[j].BudgetValue, strTable);
                                        dCommand = null;
                                        dCommand = m_objDB.GetSqlStringCommand(strActiveFlag);
                                        dCommand.CommandTimeout = 0;
                                        if (m_objDB.ExecuteNonQuery(dCommand, Trans) <= 0)
                                        {
                                            Trans.Rollback();
                                            return false;
                                        }
                                    }

                                    // Transfer also posts the paired revise row, found as detail
                                    // id plus one under this row's confirm id as main confirm id,
                                    // e.g. detail 40 pairs with revise detail 41. Its value and
                                    // quantity are added to its own confirmed detail, its revise
                                    // status is set to 1, and its split deltas are applied using
                                    // the table for its own split type.
                                    if (iBudgetType == (int)ReviseBudgetType.Transfer)
                                    {
                                        strActiveFlag = string.Format("Select a.fValue,a.fQuantity,a.iBudgetConfirmId,iReviseDetailId, c.iSplitType from mCore_ReviseBudget_Details a Inner Join \r\n                                                                        mCore_ConfirmedBudget_Details c On c.iBudgetConfirmId = a.iBudgetConfirmId where iMainBudgetConfirmId = {0} and iReviseDetailId = {1} ",lstBudgetApproveDetails[i].BudgetConfirmId,lstBudgetApproveDetails[i].BudgetDetailId+1);

                                        IDataReader dReader;
                                        dReader = m_objDB.ExecuteReader(Trans, CommandType.Text, strActiveFlag);

                                        // If several rows match, only the last row read is kept.
                                        // If none match, the values stay 0.
                                        iValue = 0;
                                        iQuantity = 0;
                                        iCid = 0;
                                        iRid = 0;
                                        iSplitType = 0;
                                        while (dReader.Read())
                                        { 
                                            iValue = Convert.ToDecimal(dReader["fValue"]);
                                            iQuantity = Convert.ToDecimal(dReader["fQuantity"]);
                                            iCid = Convert.ToInt32(dReader["iBudgetConfirmId"]);
                                            iRid = Convert.ToInt32(dReader["iReviseDetailId"]);
                                            iSplitType = Convert.ToByte(dReader["iSplitType"]);
                                        }

                                        // The reader is closed before the next commands so the
                                        // connection is free for them.
                                        dReader.Close();

                                        // When no paired row was found, iCid and iRid are still 0,
                                        // so these updates and the split lookup use id 0.
                                        strActiveFlag = "update mCore_ConfirmedBudget_Details set fValue = fValue + (" + iValue + ") , fQuantity = fQuantity + (" + iQuantity + ") where iBudgetConfirmId = " + iCid;
                                        dCommand = null;
                                        dCommand = m_objDB.GetSqlStringCommand(strActiveFlag);
                                        dCommand.CommandTimeout = 0;
                                        m_objDB.ExecuteNonQuery(dCommand, Trans);

                                        strActiveFlag = "update mCore_ReviseBudget_Details set iStatus=1 where iReviseDetailId = " + iRid;
                                        dCommand = null;
                                        dCommand = m_objDB.GetSqlStringCommand(strActiveFlag);
                                        dCommand.CommandTimeout = 0;
                                        m_objDB.ExecuteNonQuery(dCommand, Trans);
                                        
                                        strTable = (iSplitType == (int)BudgetSplitType.QuarterWise) ? "mCore_Budget_Quarterly" : "mCore_Budget_Monthly";
                                        lstSplitBudget = new List<SplitDBudget>();
                                        lstSplitBudget = this.GetSplitReviseBudget(iCompanyId, iRid, iUserId, ref strError, false, iSplitType);

                                        for (int j = 0; j < lstSplitBudget.Count; j++)
                                        {

                                            strActiveFlag = string.Format(" Update {4} set fValue = fValue + ({3}) , fQuantity = fQuantity + ({2}) where iBudgetConfirmId = {0} and iFromDate = {1}", iCid, lstSplitBudget[j].FromDate, lstSplitBudget[j].Quantity, lstSplitBudget[j].BudgetValue, strTable);
                                            dCommand = null;
                                            dCommand = m_objDB.GetSqlStringCommand(strActiveFlag);
                                            dCommand.CommandTimeout = 0;
                                            if (m_objDB.ExecuteNonQuery(dCommand, Trans) <= 0)
                                            {
                                                Trans.Rollback();
                                                return false;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The commit is reached only when no step returned early or threw; bSuccess is set
                // after it so finally writes no error entry.
                Trans.Commit();
                bSuccess = true;
                return true;
            }
            catch (Exception ex)
            {
                // Trans is null when the failure came before the transaction began, so there is
                // nothing to roll back; the message goes back through strError.
                if (Trans != null)
                {
                    Trans.Rollback();
                }
                strError = ex.Message;
                return false;
            }
            finally 
            {
                // This runs on success as well as on failure, and it records the audit entry as
                // an error with result -1 when the operation did not succeed.
                if (this.bAuditLog && !bSuccess)
                {
                    objSecurityLog.ActionType = AuditActionType.Error;
                    objSecurityLog.Result = -1;
                    iRecordId = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iRecordId, m_objCalType);
                }
                if (dbConnection != null)
                {
                    // The connection is closed on every path, including the early returns above,
                    // since finally runs for them too.
                    dbConnection.Close();
                }
            }
        }

        /// <summary>
        /// This method is to update the authorization of a user to Authorize or Reject
        /// </summary>
        /// <param name="iStatus">Status to update</param>
        /// <param name="iUserId">User Id</param>
        /// <param name="iCompanyId">CompanyId</param>
        /// <param name="Trans">Database transaction</param>
        /// <param name="strError">Error message passed as by Ref</param>
        private void UpdateAuthorizationUserStatus(int iStatus, int iUserId, 
            int iCompanyId, ref DbTransaction Trans, ref string strError, string[] strAuthorizationReason, int[] iSequenceNos) 
        {
            // For each detail id, the current user's pending approval row is set to the status,
            // today's date from the calendar type, the current time and that row's reason.
            try 
            {
                MasterCommon objMCommon = new MasterCommon(iCompanyId);
               
                if(m_objDB==null)
                {
                    m_objDB=DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                }

                // The role id is resolved once and used for approval rows assigned to a role
                // instead of a user.
                int iRoleId = objMCommon.GetRoleId(iUserId);
                string StrSQL = string.Empty;

                for (int i = 0; i < iSequenceNos.Length; i++)
                {
                    // Only rows still pending, with both the budget auth header and the user row
                    // at status 0, for this revision, budget type and detail are touched, so once
                    // a row is set to a nonzero status a repeat call leaves it alone. The user row
                    // matches the user id when bRole is 0 and the role id otherwise. Slots: {0}
                    // type flag, {2} iBudgetAuthId, {5} date, {6} time, {8} detail id.
                    StrSQL = string.Format(@"update tCore_BudgetAuthUser set iStatus={1} , iAuthDate = {5}, iAuthTime = {6}, sReason=@Param0
                                                from
                                                tCore_BudgetAuth  With (ReadUncommitted) 
                                                inner join tCore_BudgetAuthUser  With (ReadUncommitted) on tCore_BudgetAuth.iAuthId=tCore_BudgetAuthUser.iAuthId
                                                where tCore_BudgetAuth.iStatus =0 and bBudgetTypeId={0}
                                                and tCore_BudgetAuthUser.iStatus =0
                                                and tCore_BudgetAuthUser.iRoleOrUserId = case when bRole = 0 then {4} else {3} end
                                                and iRevisonReviseId = {2} and iDetailId = {8}",
                                                (((bBudgetType == false) ? 0 : 1)), iStatus, iBudgetAuthId, iRoleId, iUserId, new Date().GetToday(m_objCalType).Value, Time.Now.Value, strAuthorizationReason[i], iSequenceNos[i]);

                    DbCommand dbCommand = null;
                    dbCommand = m_objDB.GetSqlStringCommand(StrSQL);
                    dbCommand.CommandTimeout = 0;
                    // The reason is bound as @Param0 instead of being formatted into the text.
                    m_objDB.AddInParameter(dbCommand, "@Param0", DbType.String, strAuthorizationReason[i]);
                    m_objDB.ExecuteNonQuery(dbCommand, Trans);
                }
            }
            catch (Exception ex) 
            {
                // The message is stored and the exception rethrown unchanged, so the caller's
                // catch rolls back the transaction.
                strError = ex.Message;
                throw;
            }
        }
        #endregion
    }
}
