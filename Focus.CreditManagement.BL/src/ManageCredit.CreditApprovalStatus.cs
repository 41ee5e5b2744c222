/*
 * Records one approver's decision on a credit-limit request and, when the request's approval flow
 * completes, writes the final status and possibly a permanent limit to the account.
 * SaveCreditApprovalStatus reads sales preferences, loads the level definition through
 * GetCreditLimitAuthDetailsLevelWise, and updates per-user and main status rows in one database
 * transaction. It then commits and posts the linked voucher for approved transaction requests.
 * GetCreditDays feeds the plain account update, while IsAccountMapped separately checks whether an
 * account or its group has a credit-limit mapping. All of them share the lazily created objDB
 * field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Focus.Common;
using Focus.Common.Extensions;
using System.Data.Common;
using System.Data;


using Microsoft.Practices.EnterpriseLibrary.Data;

using Focus.Masters.DataStructs;
using Focus.Masters.BL;
using Focus.Transactions.DataStructs;
using Focus.Transactions.BL;
using Focus.TranSettings.DataStructs;

using Focus.CreditManagement.DataStructs;
using Focus.Common.DataStructs;
using Focus.Common.BL;

using Focus.TranSettings.BL;
using System.Data.SqlClient;
using Focus.DatabaseFactory;



namespace Focus.CreditManagement.BL
{
    public partial class ManageCredit : IManageCredit
    {
        /// <summary>
        /// function to Order Approval and save
        /// </summary>
        /// <param name="iCompanyId"></param>
        /// <param name="LogId"></param>
        /// <param name="ActionSrc"></param>
        /// <param name="AccountId"></param>
        /// <param name="CreditLimitId"></param>
        /// <param name="ApprovedStatus"></param>
        /// <param name="UserId"></param>
        /// <param name="CreditLimitRequested"></param>
        /// <param name="transactionId"></param>
        /// <param name="FATagId"></param>
        /// <param name="strErrorMessage"></param>
        /// <returns></returns>
        /// 
        public bool SaveCreditApprovalStatus(int iCompanyId, int LogId, ActionSource ActionSrc, int AccountId, int CreditLimitId,
             int ApprovedStatus, int UserId, decimal CreditLimitRequested, long transactionId, int FATagId, ref string strErrorMessage)
        {
            // Returns false when either id is not positive, when the approval restrictions fail,
            // or when an exception occurs before commit. It returns true once the request has been
            // processed and committed. An exception after commit, for example during voucher
            // posting, still returns true, with strErrorMessage holding the exception text.
            // ApprovedStatus 1 approves and 2 rejects; any other value changes nothing but still
            // commits and returns true. The financial year id selects the year-specific preference
            // table used below.
            int iFinYearId = FConvert.GetYearId(iCompanyId);

            // Created only if not yet set; every query in this method and its helpers runs through
            // this same field.
            if (objDB == null)
                objDB = DatabaseWrapper.GetDatabase(iCompanyId);

            // Declared outside the try so the catch can roll back and the finally can close the
            // connection.
            DbConnection cn = null;
            DbTransaction trn = null;
            // Set right after commit, so the catch knows both whether a rollback is still possible
            // and what to return.
            bool bCommitted = false;

            String strQuery = string.Empty;

            // Preference that makes limits FA-tag wise. It decides whether an approved permanent
            // limit goes to the FA-tag detail table or to the account row itself.
            bool bConfigure = false;
            // Preference that, in the FA-tag write, also stores the request's credit days next to
            // the limit.
            bool bUpdateCreditLimitPermanent = false;
            string strCreditLimitApprovalAccount = string.Empty;
            
            // Copied from the level definition. True means every assigned approver must approve;
            // false means the first approval or rejection settles the request.
            bool bAllUser = false;

            CreditApprovalDefinition CreditLimits = null;

            string strUserName = string.Empty;
            #region Log
            //Transaction Log
            //Setting parameters
            SecurityLog objSecurityLog = new SecurityLog();
            // The same log object is written once here as an Insert before any work, and again as
            // a Select in the finally block.
            objSecurityLog.ModuleId = MenuTypes.Accounting;
            objSecurityLog.ScreenId = 14;
            objSecurityLog.RecordId = 0;
            objSecurityLog.Source = ActionSrc;
            objSecurityLog.LogId = LogId;
            objSecurityLog.ActionType = AuditActionType.Insert;
            objSecurityLog.ActionId = LogActions.Unknown;

            // UpdateLog returns a page id that the finally block passes back, tying the closing
            // log call to this one.
            Utilities objUtilities = new Utilities();

            //Updating Audit Log
            int PageId = objUtilities.UpdateLog(objSecurityLog, iCompanyId, 0, m_objCalType);

            #endregion

            try
            {
                // Writes go through trn, but the ExecuteScalar and ExecuteReader reads below are
                // called without it. The completion checks read with readuncommitted, which lets
                // them see rows written through trn before commit.
                cn = objDB.CreateConnection();
                cn.Open();

                // All status and limit writes below pass this transaction, so they commit together
                // or not at all.
                trn = cn.BeginTransaction();
                string strQueryUser = "";

                // Both ids must be positive; otherwise the else branch rolls back and returns
                // false without writing anything.
                if (AccountId > 0 && CreditLimitId > 0)
                {
                    // Preference tables are per financial year, so the year id is part of the
                    // table name; for example, year id 3 reads cCore_PreferenceVal_3. A missing
                    // preference row gives null, which Convert.ToBoolean turns into false.
                    strQuery = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", iFinYearId, Convert.ToInt32(PreferenceCategories.SalesPreferences), Convert.ToInt32(Focus.TranSettings.DataStructs.ARAP.CREDITLIMITAPPROVEDBYFATAGWISE));
                    bConfigure = (Convert.ToBoolean(objDB.ExecuteScalar(CommandType.Text, strQuery)));

                    // Read once here and used only inside the FA-tag permanent write, where it
                    // adds credit days to the stored limit.
                    strQuery = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", iFinYearId, Convert.ToInt32(PreferenceCategories.SalesPreferences), Convert.ToInt32(Focus.TranSettings.DataStructs.ARAP.CREDITLIMITCHANGEPERMANENT));
                    bUpdateCreditLimitPermanent = (Convert.ToBoolean(objDB.ExecuteScalar(CommandType.Text, strQuery)));

                    // The login name is used only in the alert text.
                    strQuery = string.Format("select sLoginName from mSec_Users where iUserId={0}", UserId);
                    strUserName = Convert.ToString(objDB.ExecuteScalar(CommandType.Text, strQuery));


                    if (bConfigure)
                    {
                        strQueryUser = string.Format("and iFATagId={0}", FATagId);
                    }


                    // Credit days stored on the request row. A null column becomes 0 through
                    // isnull, and a missing row gives null, which Convert.ToInt32 also turns into
                    // 0. Used only in the FA-tag permanent write.
                    strQuery = string.Format("select isnull(iUserCreditDays,0) from mCore_DefineCreditLimitByFATag where iId={0}", CreditLimitId);
                    int iCreditDays = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strQuery));

                    // Null when no level row matches or the load throws. In that case no status is
                    // changed, yet the transaction still commits, true is returned, and posting
                    // below can still run.
                    CreditLimits = GetCreditLimitAuthDetailsLevelWise(ref objDB, CreditLimitId);
                    if (CreditLimits != null)
                    {
                        bAllUser = CreditLimits.UserSelection;
                        // Slot 0 receives the voucher type and slot 1 the voucher's creating user;
                        // both stay 0 when the voucher query returns no rows.
                        int[] iVoucher = new int[2];
                        // Carries the request context (account, transaction, FA tag, authorization
                        // flow and acting user) into the alert senders.
                        CreditLimit Limit = new CreditLimit();
                        Limit.AccountId = AccountId;
                        Limit.TransactionId = transactionId;
                        Limit.CreditLimitId = CreditLimitId;
                        Limit.FATagId = FATagId;
                        Limit.CreditLimitAuthFlowId = CreditLimits.CreditAuthorizationId;
                        Limit.UserId = UserId;

                        // Approval path: restrictions first, then the per-user status, an optional
                        // alert, and a completion check that sets the main status to 1 or, for a
                        // partial approval, to 3.
                        if (ApprovedStatus == 1)
                        {

                            #region Check Restictions

                            // Checked before any write. On failure the method returns false at
                            // once, and the finally block still logs and closes the connection.
                            if (!ApprovalRestrictions(ref objDB, UserId, AccountId, CreditLimitRequested, CreditLimits, ref strErrorMessage))
                                return false;

                            #endregion

                            // All-user mode: the request completes only when the count of assigned
                            // approvers equals the count of rows in status 1 or 5. With three
                            // approvers and two approvals the counts are 3 and 2, so the main
                            // status becomes 3. The third approval makes them 3 and 3, and the
                            // main status becomes 1.
                            if (bAllUser)
                            {
                                //Update User wise Credit Limit for multiple approver
                                UpdateUserWiseCreditLimitStatus(ref objDB, ref trn, ApprovedStatus, UserId, CreditLimitId);

                                #region Approved Message

                                // An alert goes out only when the level has an approved-alert
                                // setting, the approved flag and a recipient.
                                if (CreditLimits.ApprovedAlert > 0 && CreditLimits.Approved && CreditLimits.ApprovedRecipientId > 0)
                                {
                                    if (transactionId > 0)
                                    {
                                        //Check Transaction is available
                                        strQuery =
                                               string.Format(@"select iVoucherType,iUserId from tCore_Header_0 H
                                                join tCore_Data_0 D on D.iHeaderId = H.iHeaderId
                                                where D.iTransactionId = {0}", transactionId);

                                        // If several rows match, the values from the last row read
                                        // are kept.
                                        using (IDataReader dr = objDB.ExecuteReader(CommandType.Text, strQuery))
                                        {
                                            while (dr.Read())
                                            {
                                                iVoucher[0] = Convert.ToInt32(dr["iVoucherType"]);
                                                iVoucher[1] = Convert.ToInt32(dr["iUserId"]);
                                            }
                                            dr.Close();
                                        }

                                        // The alert for a transaction request goes to the user who
                                        // created the voucher.
                                        Limit.AuthUsers = new List<int> { iVoucher[1] };

                                        SendApprovedAlerts("Approved by User-->" + strUserName, Date.DateToInt(DateTime.Now), CreditLimits, iCompanyId, transactionId > 0 ? true : false, Limit, iVoucher[0], ref strErrorMessage);
                                    }
                                    else
                                    {
                                        Limit.AuthUsers = new List<int> { 1 }; // 1 since As it is coming from Masters
                                        SendApprovedAlerts("Approved by User-->" + strUserName, Date.DateToInt(DateTime.Now), CreditLimits, iCompanyId, transactionId > 0 ? true : false, Limit, 0, ref strErrorMessage);
                                    }
                                }

                                #endregion

                                //Check All commpleted
                                strQuery = string.Format(@"SELECT
                                        case when usercount = statuscount then 1 else 0 end
                                        FROM
                                        (
                                       select sum(case iUserId when 0 then 0 else 1 end) usercount, sum(case iStatus when 1 then 1 when 5 then 1 else 0 end)  statuscount
                                       from tCore_CreditLimitAuthUsers with (readuncommitted)  where iId = {0}
                                        ) X", CreditLimitId);

                                /* ----- 
                                 Check wether all user are approved. Update master and send approved alert 
                                 if all approved else do nothing
                                     * ----- 
                                     */

                                if (Convert.ToInt16(objDB.ExecuteScalar(CommandType.Text, strQuery)) == 1)
                                {
                                    //Update final status in Master depending on ApprovedStatus
                                    UpdateMainCreditLimitStatus(ref objDB, ref trn, 1, AccountId, CreditLimitId, transactionId);
                                    // A permanent limit (the request row's WetDate is 0) raised
                                    // from a master rather than from a voucher is written back to
                                    // the account. With bConfigure set, it goes to the FA-tag
                                    // detail table. Otherwise the else-if branch below updates
                                    // fCreditLimit and iCreditDays on the account row.
                                    if (bConfigure && CreditLimits.IsPermanentLimit == true && transactionId == 0)
                                    {
                                        // The detail table is written only when the iCLFATag field
                                        // is defined. The master id checked is 1 or 50, depending
                                        // on m_bSubLedger.
                                        if (!m_bSubLedger)
                                        {
                                            strQuery = string.Format("select case count(*) when 0 then 0 else 1 end exist from vmuCore_MasterFields where sFieldName='iCLFATag' and iMasterId={0}", 1);
                                        }
                                        else
                                        {
                                            strQuery = string.Format("select case count(*) when 0 then 0 else 1 end exist from vmuCore_MasterFields where sFieldName='iCLFATag' and iMasterId={0}", 50);
                                        }


                                        // When the field is absent, nothing is written, although
                                        // the main status was already set to 1.
                                        if (Convert.ToInt16(objDB.ExecuteScalar(CommandType.Text, strQuery)) == 1)
                                        {
                                            string strAddQuery1 = "";
                                            string strAddQuery2 = "";

                                            // strAddQuery1 adds credit days to the update branch,
                                            // and strAddQuery2 is the full insert used when no row
                                            // exists yet.
                                            if (bUpdateCreditLimitPermanent)
                                            {

                                                strAddQuery1 = string.Format(",iCLCreditDays={0}", iCreditDays);
                                                // The new row index is one past the account's
                                                // highest; with rows 1 and 2 it is 3. With no rows,
                                                // max returns null and null + 1 stays null, so the
                                                // case test fails and the index becomes 1.
                                                strAddQuery2 = string.Format("insert into {0} (iRowIndex,iMasterId,fCLCreditLimit,iCLFATag,iCLCreditDays) values (case when @iRowIndex>0 then @iRowIndex else 1 end,{1},{2},{3},{4})", strSubLedgerCreditLimitDetails, AccountId, CreditLimitRequested, FATagId, iCreditDays);
                                            }
                                            else
                                            {
                                                strAddQuery2 = string.Format("insert into {0} (iRowIndex,iMasterId,fCLCreditLimit,iCLFATag) values (case when @iRowIndex>0 then @iRowIndex else 1 end,{1},{2},{3})", strSubLedgerCreditLimitDetails, AccountId, CreditLimitRequested, FATagId);
                                            }
                                            // Update-or-insert batch: it updates the row for this
                                            // account and FA tag if one exists, and otherwise
                                            // inserts a new one with the computed row index.
                                            strQuery = string.Format(
                                                                     @"declare @iRowIndex int
                                                      if exists(select * from  {0} where iMasterId={1} and iCLFATag={2})
                                                        begin
                                                        --update
                                                        Update {3} set fCLCreditLimit={4} {5} where iMasterId={6} and iCLFATag={7}
                                                       -- print 'update'
                                                        end
                                                        else
                                                        begin
                                                        --insert
                                                        --print 'insert'
                                                    select @iRowIndex=max(iRowIndex)+1 from {8} where iMasterId={9}
                                                    {10}                                                    
                                                    --insert into {11} (iRowIndex,iMasterId,fCLCreditLimit,iCLFATag) values (case when @iRowIndex>0 then @iRowIndex else 1 end,{12},{13},{14})
                                                       end",
                                                                     strSubLedgerCreditLimitDetails,
                                                                     AccountId,
                                                                     FATagId,
                                                                     strSubLedgerCreditLimitDetails,
                                                                     CreditLimitRequested,
                                                                     strAddQuery1,
                                                                     AccountId,
                                                                     FATagId,
                                                                     strSubLedgerCreditLimitDetails,
                                                                     AccountId,
                                                                     strAddQuery2,
                                                                     strSubLedgerCreditLimitDetails,
                                                                     AccountId,
                                                                     CreditLimitRequested,
                                                                     FATagId);

                                            // Runs in trn, so it commits or rolls back together
                                            // with the status updates.
                                            objDB.ExecuteNonQuery(trn, CommandType.Text, strQuery);
                                        }
                                    }
                                    else if (transactionId == 0 && CreditLimits.IsPermanentLimit)
                                    {
                                        // Reads the same request column as iCreditDays, but
                                        // through objDB and outside the transaction.
                                        int iCRDays = GetCreditDays(CreditLimitId);
                                        // Overwrites the account's own limit and credit days with
                                        // the requested values.
                                        strQuery = string.Format("Update {2} set fCreditLimit={0},iCreditDays={3} where iMasterId={1}", CreditLimitRequested, AccountId, strSubLedgerAccount, iCRDays);
                                        objDB.ExecuteNonQuery(trn, CommandType.Text, strQuery);
                                    }
                                }
                                else
                                {
                                    //Rearch Partial approval
                                    UpdateMainCreditLimitStatus(ref objDB, ref trn, 3, AccountId, CreditLimitId, transactionId);
                                }
                            }
                            else
                            {
                                //Update User wise Credit Limit for single approver
                                UpdateUserWiseCreditLimitStatus(ref objDB, ref trn, ApprovedStatus, UserId, CreditLimitId);

                                #region Approved Message

                                // Same alert rules as in the all-user branch.
                                if (CreditLimits.ApprovedAlert > 0 && CreditLimits.Approved && CreditLimits.ApprovedRecipientId > 0)
                                {

                                    if (transactionId > 0)
                                    {
                                        //Check Transaction is available
                                        strQuery =
                                               string.Format(@"select iVoucherType,iUserId from tCore_Header_0 H
                                                join tCore_Data_0 D on D.iHeaderId = H.iHeaderId
                                                where D.iTransactionId = {0}", transactionId);
                                        // Same voucher lookup as in the all-user branch; the last
                                        // matching row's type and creator are used.
                                        using (IDataReader dr = objDB.ExecuteReader(CommandType.Text, strQuery))
                                        {
                                            while (dr.Read())
                                            {
                                                iVoucher[0] = Convert.ToInt32(dr["iVoucherType"]);
                                                iVoucher[1] = Convert.ToInt32(dr["iUserId"]);
                                            }
                                            dr.Close();
                                        }
                                        Limit.AuthUsers = new List<int> { iVoucher[1] };
                                        SendApprovedAlerts("Approved by User--> " + strUserName, Date.DateToInt(DateTime.Now), CreditLimits, iCompanyId, transactionId > 0 ? true : false, Limit, iVoucher[0], ref strErrorMessage);
                                    }
                                    else
                                    {
                                        Limit.AuthUsers = new List<int> { 1 }; // 1 since As it is coming from Masters
                                        SendApprovedAlerts("Approved by User-->" + strUserName, Date.DateToInt(DateTime.Now), CreditLimits, iCompanyId, transactionId > 0 ? true : false, Limit, 0, ref strErrorMessage);
                                    }

                                }
                                #endregion

                                //Check All commpleted
                                strQuery = string.Format(@"SELECT
                                        case when (usercount>=statuscount and statuscount>=1)  then 1 else 0 end 
                                        FROM
                                        (
                                        select sum(case iUserId when 0 then 0 else 1 end ) usercount,sum(case iStatus when 1 then 1 when 5 then 1 else 0 end )  statuscount  
                                        from tCore_CreditLimitAuthUsers with (readuncommitted)  where iId={0} 
                                        ) X", CreditLimitId);

                                // Single-approver completion: statuscount counts rows in status 1
                                // or 5, and the query returns 1 when at least one such row exists
                                // and usercount is not smaller. With four approvers and one
                                // approval this gives 4 >= 1 and 1 >= 1, so the request completes.
                                if (Convert.ToInt16(objDB.ExecuteScalar(CommandType.Text, strQuery)) == 1)
                                {
                                    //Set all users in accepted status
                                    strQuery = string.Format(@"update tCore_CreditLimitAuthUsers
                                               set iStatus={0},iAuthDate={1},iAuthTime={2} where iUserId<>{3} and iId={4} ",
                                               5,
                                               Date.DateToInt(DateTime.Now), Date.DateToInt(DateTime.Now), UserId, CreditLimitId);
                                    // Every other approver row on the request gets status 5 and
                                    // today's date. This is written through trn before the main
                                    // status update.
                                    objDB.ExecuteNonQuery(trn, CommandType.Text, strQuery);

                                    //Update final status in Master depending on ApprovedStatus

                                    UpdateMainCreditLimitStatus(ref objDB, ref trn, 1, AccountId, CreditLimitId, transactionId);


                                    // Same permanent-limit write-back as in the all-user branch.
                                    if (bConfigure && CreditLimits.IsPermanentLimit == true && transactionId == 0)
                                    {


                                        if (!m_bSubLedger)
                                        {
                                            strQuery = string.Format("select case count(*) when 0 then 0 else 1 end exist from vmuCore_MasterFields where sFieldName='iCLFATag' and iMasterId={0}", 1);
                                        }
                                        else
                                        {
                                            strQuery = string.Format("select case count(*) when 0 then 0 else 1 end exist from vmuCore_MasterFields where sFieldName='iCLFATag' and iMasterId={0}", 50);
                                        }
                                        if (Convert.ToInt16(objDB.ExecuteScalar(CommandType.Text, strQuery)) == 1)
                                        {
                                            string strAddQuery1 = "";
                                            string strAddQuery2 = "";

                                            if (bUpdateCreditLimitPermanent)
                                            {

                                                // As above, credit days are added to both the update
                                                // and the insert only when the permanent-change
                                                // preference is on.
                                                strAddQuery1 = string.Format(",iCLCreditDays={0}", iCreditDays);
                                                strAddQuery2 = string.Format("insert into {0} (iRowIndex,iMasterId,fCLCreditLimit,iCLFATag,iCLCreditDays) values (case when @iRowIndex>0 then @iRowIndex else 1 end,{1},{2},{3},{4})", strSubLedgerCreditLimitDetails, AccountId, CreditLimitRequested, FATagId, iCreditDays);
                                            }
                                            else
                                            {
                                                strAddQuery2 = string.Format("insert into {0} (iRowIndex,iMasterId,fCLCreditLimit,iCLFATag) values (case when @iRowIndex>0 then @iRowIndex else 1 end,{1},{2},{3})", strSubLedgerCreditLimitDetails, AccountId, CreditLimitRequested, FATagId);
                                            }
                                            // Same update-or-insert batch as in the all-user
                                            // branch, keyed on account and FA tag.
                                            strQuery = string.Format(
                                                                     @"declare @iRowIndex int
                                                      if exists(select * from  {0} where iMasterId={1} and iCLFATag={2})
                                                        begin
                                                        --update
                                                        Update {3} set fCLCreditLimit={4} {5} where iMasterId={6} and iCLFATag={7}
                                                       -- print 'update'
                                                        end
                                                        else
                                                        begin
                                                        --insert
                                                        --print 'insert'
                                                    select @iRowIndex=max(iRowIndex)+1 from {8} where iMasterId={9}
                                                     {10}   
                                                    --insert into {11} (iRowIndex,iMasterId,fCLCreditLimit,iCLFATag) values (case when @iRowIndex>0 then @iRowIndex else 1 end,{12},{13},{14})
                                                       end",
                                                                     strSubLedgerCreditLimitDetails,
                                                                     AccountId,
                                                                     FATagId,
                                                                     strSubLedgerCreditLimitDetails,
                                                                     CreditLimitRequested,
                                                                     strAddQuery1,
                                                                     AccountId,
                                                                     FATagId,
                                                                     strSubLedgerCreditLimitDetails,
                                                                     AccountId,
                                                                     strAddQuery2,
                                                                     strSubLedgerCreditLimitDetails,
                                                                     AccountId,
                                                                     CreditLimitRequested,
                                                                     FATagId);

                                            objDB.ExecuteNonQuery(trn, CommandType.Text, strQuery);
                                        }
                                    }
                                    else if (transactionId == 0 && CreditLimits.IsPermanentLimit)
                                    {
                                        int iCRDays = GetCreditDays(CreditLimitId);
                                        strQuery = string.Format("Update {2} set fCreditLimit={0},iCreditDays={3} where iMasterId={1}", CreditLimitRequested, AccountId, strSubLedgerAccount, iCRDays);
                                        objDB.ExecuteNonQuery(trn, CommandType.Text, strQuery);
                                    }
                                }
                                else
                                {
                                    // No approved row was found, so the main status becomes 3.
                                    UpdateMainCreditLimitStatus(ref objDB, ref trn, 3, AccountId, CreditLimitId, transactionId);
                                }

                            }

                            
                        }

                        // Rejection path: the user's row is updated, an optional alert is sent,
                        // and a single rejection settles the request.
                        if (ApprovedStatus == 2)
                        {
                            //Update User wise Credit Limit status for rejection
                            UpdateUserWiseCreditLimitStatus(ref objDB, ref trn, ApprovedStatus, UserId, CreditLimitId);

                            #region Reject Message

                            // Rejection alerts always use user 1 and voucher type 0, even for
                            // transaction requests.
                            if (CreditLimits.RejectedAlert > 0 && CreditLimits.Rejected && CreditLimits.RejectedRecipientId > 0)
                            {
                                Limit.AuthUsers = new List<int> { 1 }; // 1 since As it is coming from Masters
                                SendRejectedAlerts("Rejected by User-->" + strUserName, Date.DateToInt(DateTime.Now), CreditLimits, iCompanyId, transactionId > 0 ? true : false, Limit, 0, ref strErrorMessage);
                            }

                            #endregion

                            //Check All commpleted
                            strQuery = string.Format(@"SELECT
                                        case when (usercount>=statuscount and statuscount>=1)  then 1 else 0 end 
                                        FROM
                                        (
                                        select sum(case iUserId when 0 then 0 else 1 end ) usercount,sum(case iStatus when 2 then 1 when 4 then 1 else 0 end )  statuscount  
                                        from tCore_CreditLimitAuthUsers with (readuncommitted)  where iId={0} 
                                        ) X", CreditLimitId);

                            // Returns 1 when at least one row is in status 2 or 4 and the user
                            // count is not below that count. For example, two approvers with one
                            // rejection give 2 >= 1 and 1 >= 1.
                            if (Convert.ToInt16(objDB.ExecuteScalar(CommandType.Text, strQuery)) == 1)
                            {
                                //Set all other users in rejected status
                                strQuery = string.Format(@"update tCore_CreditLimitAuthUsers
                                               set iStatus={0},iAuthDate={1},iAuthTime={2} where iUserId<>{3} and iId={4} ",
                                           4,
                                               Date.DateToInt(DateTime.Now), Date.DateToInt(DateTime.Now), UserId, CreditLimitId);
                                // Every other approver gets status 4 through trn, and then the
                                // main status is set to 2.
                                objDB.ExecuteNonQuery(trn, CommandType.Text, strQuery);

                                //Update final status in Master depending on ApprovedStatus
                                UpdateMainCreditLimitStatus(ref objDB, ref trn, 2, AccountId, CreditLimitId, transactionId);
                            }
                        }
                    }

                    // Committing before posting means a posting failure cannot undo the approval.
                    // The catch then returns true because bCommitted is set.
                    if (trn != null)
                    {
                        trn.Commit();
                        bCommitted = true;
                    }

                    #region Posting (Order Approval)

                    // Posting runs only for an approval linked to a voucher, and only while
                    // strErrorMessage is empty. The alert senders receive it by ref, so any text
                    // they leave there skips posting.
                    if (ApprovedStatus == 1 && transactionId > 0 && strErrorMessage.Length == 0)
                    {
                        Transactions.BL.Transactions objTrn = new Transactions.BL.Transactions();

                        // Reloads the voucher by its transaction id so it can be posted after the
                        // approval is committed.
                        Transaction objTran = objTrn.LoadVoucherById((int)TransactionObjects.CreditApprovalAccount,
                        transactionId, LoadTransactionBy.TransactionId, iCompanyId, UserId, false, false, true);
                        //Credit
                        if (objTran != null && objTran.Header != null)
                        {
                            string strMessage = string.Empty;
                            //Posting
                            FConvert.LogFile("CreditLimitAuth.txt", "Transaction flag updation start");
                            // The suspended flag is cleared on the loaded voucher before
                            // PostVoucher is called.
                            if (objTran.Header.Flags.Suspended)
                            {
                                objTran.Header.Flags.Suspended = false;
                                FConvert.LogFile("CreditLimitAuth.txt", "Transaction flag setting done");
                            }
                            // ProcessAfterLoading is skipped for cash and cheque settlement
                            // vouchers; all other voucher types are processed before posting.
                            if (objTran.Header.VoucherType != (int)TransactionObjects.CashSettlement && objTran.Header.VoucherType != (int)TransactionObjects.ChequeSettlement)
                            {
                                objTran = objTrn.ProcessAfterLoading(objTran);
                            }
                            // Posting messages go only into the log file; neither strErrorMessage
                            // nor the return value reflects a failed post.
                            VoucherPostStatus objPostStatus = objTrn.PostVoucher(objTran, 0, iCompanyId, UserId, ref strMessage);

                            if (objPostStatus != null)
                            {
                                if (!objPostStatus.Posted && objPostStatus.Messages != null)
                                {
                                    // Each message from a failed post is appended to strMessage
                                    // for the log line below.
                                    for (int i = 0; i < objPostStatus.Messages.Length; i++)
                                    {
                                        strMessage += objPostStatus.Messages[i].ToString();
                                    }
                                }
                            }
                            FConvert.LogFile("CreditLimitAuth.txt", "Transaction flag after posting -->" + strMessage);

                        }
                    }

                    #endregion

                    // Returned whether or not posting succeeded.
                    return true;
                }
                else
                {
                    // Nothing was written on this path, so the rollback only ends the open
                    // transaction.
                    if (trn != null)
                        trn.Rollback();


                    return false;
                }
            }
            catch (Exception Ex)
            {
                // The full exception text, including the stack trace, is passed back to the
                // caller.
                strErrorMessage = Ex.ToString();
                // Rolled back only if the commit has not happened. After commit the approval
                // stands and the method returns true.
                if (trn != null && !bCommitted)
                    trn.Rollback();

                return bCommitted;
            }
            finally
            {
                //logging queries
                objSecurityLog.ActionType = AuditActionType.Select;
                // The closing audit entry reuses the same log object, switched to a Select action
                // and tied to PageId.
                objSecurityLog.ActionId = LogActions.Unknown;
                objUtilities.UpdateLog(objSecurityLog, iCompanyId, PageId, m_objCalType);

                //Closing Connection
                if (cn.State != ConnectionState.Closed)
                    cn.Close();
            }
        }

        /// <summary>
        /// Returns iUserCreditDays for the request row, or 0 when the column is null or the row is
        /// missing, since ExecuteScalar then gives null and Convert.ToInt32 maps it to 0. It uses
        /// objDB directly and outside any transaction, so objDB must already be set; its only shown
        /// caller sets it first.
        /// </summary>
        private int GetCreditDays(int CreditLimitId)
        {
            string strQuery = "";
            strQuery = string.Format("select isnull(iUserCreditDays,0) iUserCreditDays  from mCore_DefineCreditLimitByFATag where iId={0}", CreditLimitId);
            DbCommand dbCmdGetReceipt = objDB.GetSqlStringCommand(strQuery);
            return Convert.ToInt32(objDB.ExecuteScalar(dbCmdGetReceipt));
        }

        /// <summary>
        /// function to check wether account is in credit limit mapping
        /// </summary>
        /// <param name="iCompanyId"></param>
        /// <param name="AccountId"></param>
        /// <param name="FATagValue"></param>
        /// <param name="strError"></param>
        /// <returns>true/false</returns>
        public bool IsAccountMapped(int iCompanyId, int AccountId, int FATagValue, ref string strError)
        {
            // Returns true when at least one credit-limit mapping row ties AccountId to a customer
            // group. Returns false when none does, or when a negative id or an exception sets
            // strError.
            try
            {
                bool bIsChecked = false;

                if (AccountId < 0 || iCompanyId < 0)
                {
                    strError = "Account Id Can not be less than or equal to zero";
                    return bIsChecked;
                }

                int iFinYearId = FConvert.GetYearId(iCompanyId);
                if (objDB == null)
                    objDB = DatabaseWrapper.GetDatabase(iCompanyId);

                // A FATagValue of 0 or less drops the tag filter, so a mapping for any tag counts.
                String strQueryFATag = FATagValue > 0 ? string.Format("and iFATagId={0}", FATagValue) : "";
                // Counts mapping rows joined to the year's account view where the account's parent
                // is the mapped group, and the case turns any count into 0 or 1. The OR matches
                // either an account under the group or AccountId used as the group id itself, but
                // the inner join still needs one account under that group. For example, account
                // 120 under group 15, with a mapping row for group 15, gives count 1 and true.
                string strQuery = string.Format(@"select case count(ISNULL(M.iCrLmtAuthId,0))  when 0 then 0 else 1 end Val  from mCore_MapCreditLimit M
                             inner join vmCore_Account_{0} A on A.iParentId=M.iCustomergroupId
                             where (A.iMasterId={1} or M.iCustomergroupId={2}) {3} ", iFinYearId, AccountId, AccountId, strQueryFATag);

                // The full query text goes to the log file on every call.
                FConvert.LogFile("CreditLimitAuth.txt", "IsAccountMapped-Query"+strQuery);
                DbCommand dbCmdSrv = objDB.GetSqlStringCommand(strQuery);
                // The 0 or 1 from the case converts to false or true.
                bIsChecked = Convert.ToBoolean(objDB.ExecuteScalar(dbCmdSrv));

                return bIsChecked;

            }
            catch (Exception e)
            {
                // Errors are reported through strError and logged. The method then returns false,
                // the same as for an unmapped account.
                strError = e.Message;
                FConvert.LogFile("CreditLimitAuth.txt", "IsAccountMapped"+e.Message.ToString());
                return false;
            }
        }

        /// <summary>
        /// Loads the authorization-level definition the request row currently points at. The
        /// request supplies the authorization id and level, and the matching detail row supplies
        /// alert settings, limits and the approver-selection mode. IsPermanentLimit is derived in
        /// the query as 1 when WetDate is 0. Returns null both when no row matches and when any
        /// exception occurs, so callers cannot tell the two apart. The objDB parameter hides the
        /// field of the same name.
        /// </summary>
        private CreditApprovalDefinition GetCreditLimitAuthDetailsLevelWise(ref Database objDB, int CreditLimitId)
        {
            string strQuery = "";
            CreditApprovalDefinition objLimit = null;
            try
            {

                strQuery = string.Format(@" select D.*,creditlimit.IsPermanentLimit from 
							 (select iCrLmtAuthId,iCrLmtAuthLevel,case  when WetDate=0 then 1 else 0 end IsPermanentLimit from mCore_DefineCreditLimitByFATag with (readuncommitted) where iId={0}) as creditlimit
							  join mCore_CreditLimitAuth A on A.iCrLmtAuthId=creditlimit.iCrLmtAuthId
							  join mCore_CreditLimitAuthDtls D on D.iCrLmtAuthId=A.iCrLmtAuthId
							  where D.iLevel=creditlimit.iCrLmtAuthLevel", CreditLimitId);

                // If several detail rows match, each read replaces objLimit and the last one wins.
                using (IDataReader dr = objDB.ExecuteReader(CommandType.Text, strQuery))
                {
                    while (dr.Read())
                    {
                        objLimit = new CreditApprovalDefinition();
                        // Each DBNull column falls back to 0 before conversion, so missing
                        // settings read as 0 or false.
                        objLimit.ApprovalLevel = Convert.ToInt16(dr["iLevel"] == DBNull.Value ? 0 : dr["iLevel"]);
                        objLimit.FrequencyMaxValueCustomer = Convert.ToInt16(dr["iFreqMaxValueCustomer"] == DBNull.Value ? 0 : dr["iFreqMaxValueCustomer"]);
                        objLimit.FrequencyMaxValueOverAll = Convert.ToInt16(dr["iFreqMaxValueOverAll"] == DBNull.Value ? 0 : dr["iFreqMaxValueOverAll"]);
                        objLimit.FrequencyPerCustomer = Convert.ToInt16(dr["iFreqPerCustomer"] == DBNull.Value ? 0 : dr["iFreqPerCustomer"]);
                        objLimit.FrequencyOverAll = Convert.ToInt16(dr["iFreqOverAll"] == DBNull.Value ? 0 : dr["iFreqOverAll"]);
                        objLimit.CreditDays = Convert.ToInt32(dr["iCreditDays"] == DBNull.Value ? 0 : dr["iCreditDays"]);
                        objLimit.FromValue = Convert.ToDecimal(dr["dFromValue"] == DBNull.Value ? 0 : dr["dFromValue"]);
                        objLimit.ToValue = Convert.ToDecimal(dr["dToValue"] == DBNull.Value ? 0 : dr["dToValue"]);
                        objLimit.MaxValueCustomer = Convert.ToDecimal(dr["dMaxValueCustomer"] == DBNull.Value ? 0 : dr["dMaxValueCustomer"]);
                        objLimit.MaxValueOverAll = Convert.ToDecimal(dr["dMaxValueOverAll"] == DBNull.Value ? 0 : dr["dMaxValueOverAll"]);
                        objLimit.NoAuthAllowedOverAll = Convert.ToInt32(dr["iNoAuthAllowedOverAll"] == DBNull.Value ? 0 : dr["iNoAuthAllowedOverAll"]);
                        objLimit.NoAuthAllowedPerCustomer = Convert.ToInt32(dr["iNoAuthAllowedPerCustomer"] == DBNull.Value ? 0 : dr["iNoAuthAllowedPerCustomer"]);
                        objLimit.PercentageFrom = Convert.ToDecimal(dr["dPercFrom"] == DBNull.Value ? 0 : dr["dPercFrom"]);
                        objLimit.PercentageTo = Convert.ToDecimal(dr["dPercTo"] == DBNull.Value ? 0 : dr["dPercTo"]);

                        objLimit.ReceivedAlert = Convert.ToInt32(dr["iReceivedAlertMsg"] == DBNull.Value ? 0 : dr["iReceivedAlertMsg"]);
                        objLimit.ReceivedEmailTemplateId = Convert.ToInt32(dr["iReceivedEmailTemplateId"] == DBNull.Value ? 0 : dr["iReceivedEmailTemplateId"]);
                        objLimit.ReceivedRecipientId = Convert.ToInt32(dr["iReceivedRecipientId"] == DBNull.Value ? 0 : dr["iReceivedRecipientId"]);
                        objLimit.ReceivedSMSTemplateId = Convert.ToInt32(dr["iReceivedSMSTemplateId"] == DBNull.Value ? 0 : dr["iReceivedSMSTemplateId"]);
                        objLimit.Recieved = Convert.ToBoolean(dr["bReceived"] == DBNull.Value ? 0 : dr["bReceived"]);


                        objLimit.Rejected = Convert.ToBoolean(dr["bRejected"] == DBNull.Value ? 0 : dr["bRejected"]);
                        objLimit.RejectedAlert = Convert.ToInt32(dr["iRejectedAlertMsg"] == DBNull.Value ? 0 : dr["iRejectedAlertMsg"]);
                        objLimit.RejectedEmailTemplateId = Convert.ToInt32(dr["iRejectedEmailTemplateId"] == DBNull.Value ? 0 : dr["iRejectedEmailTemplateId"]);
                        objLimit.RejectedRecipientId = Convert.ToInt32(dr["iRejectedRecipientId"] == DBNull.Value ? 0 : dr["iRejectedRecipientId"]);
                        objLimit.RejectedSMSTemplateId = Convert.ToInt32(dr["iRejectedSMSTemplateId"] == DBNull.Value ? 0 : dr["iRejectedSMSTemplateId"]);
                        // bAllUser becomes UserSelection, which SaveCreditApprovalStatus uses to
                        // choose between the all-approver rule and the first-decision completion
                        // rule.
                        objLimit.UserSelection = Convert.ToBoolean(dr["bAllUser"] == DBNull.Value ? 0 : dr["bAllUser"]);

                        objLimit.Approved = Convert.ToBoolean(dr["bApproved"] == DBNull.Value ? 0 : dr["bApproved"]);
                        objLimit.ApprovedAlert = Convert.ToInt32(dr["iApprovedAlertMsg"] == DBNull.Value ? 0 : dr["iApprovedAlertMsg"]);
                        objLimit.ApprovedEmailTemplateId = Convert.ToInt32(dr["iApprovedEmailTemplateId"] == DBNull.Value ? 0 : dr["iApprovedEmailTemplateId"]);
                        objLimit.ApprovedRecipientId = Convert.ToInt32(dr["iApprovedRecipientId"] == DBNull.Value ? 0 : dr["iApprovedRecipientId"]);
                        objLimit.ApprovedSMSTemplateId = Convert.ToInt32(dr["iApprovedSMSTemplateId"] == DBNull.Value ? 0 : dr["iApprovedSMSTemplateId"]);


                        objLimit.CreditAuthorizationDetailId = Convert.ToInt32(dr["iCrLmtAuthDtlsId"] == DBNull.Value ? 0 : dr["iCrLmtAuthDtlsId"]);
                        // Passed on as the request's authorization flow id in the alerts.
                        objLimit.CreditAuthorizationId = Convert.ToInt32(dr["iCrLmtAuthId"] == DBNull.Value ? 0 : dr["iCrLmtAuthId"]);
                        objLimit.GotoNextLevel = Convert.ToBoolean(dr["bGotoNextLevel"] == DBNull.Value ? 0 : dr["bGotoNextLevel"]);
                        // A computed column from the query, not a stored table column.
                        objLimit.IsPermanentLimit = Convert.ToBoolean(dr["IsPermanentLimit"] == DBNull.Value ? 0 : dr["IsPermanentLimit"]);
                    }
                    dr.Close();
                }
                return objLimit;
            }
            catch (Exception)
            {
                // Any failure yields null, which SaveCreditApprovalStatus treats as no definition
                // found.
                return null;
            }
        }

    }
}
