/*
 * Loads the header and body of a saved budget plan for the revise and append screens, and holds
 * SQL checks that find plan lines that are pending authorization or already confirmed.
 * GetAddEditHeaderDetails reads the newest revision of a budget, sets its revise number from
 * GetMaxRevisioNo, runs CheckAnyConfirmedPlan for Append, then fills the body through
 * GetAddEditBudgetBodyDetails and the attachments through GetBudgetFileNames, all keyed by that
 * revision id. Every method shares the m_objDB connection, which only the two public methods
 * create from the company id, so the private checks rely on it already being set. Errors come back
 * through the ref strError argument, and the public methods return null when an exception is
 * caught.
 */
namespace Focus.CoreTransaction.BL
{
    using Focus.Common.BL;
    using Focus.Common.DataStructs;
    using Focus.CoreMasters.DataStructs;
    using Focus.CoreTransaction.BL;
    using Focus.CoreTransaction.DataStructs;
    using Focus.Masters.BL;
    using Focus.Masters.DataStructs;
    using Focus.Printing;
    using Focus.RD.BL;
    using Focus.RD.DataStructs;
    using Focus.Transactions.BL;
    using Focus.Transactions.DataStructs;
    using Focus.TranSettings.BL;
    using Focus.TranSettings.DataStructs;    
    using Budgets = Focus.TranSettings.DataStructs.Budgets;
    using Microsoft.Practices.EnterpriseLibrary.Data;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;    
    using Focus.DatabaseFactory;
    using System.Data.Linq;
    using System.Linq;
    
    public partial class Budget : IBudget
    {
        public ReviseBudget GetAddEditHeaderDetails(int iCompanyId, int iBudgetId, int iUserId, ReviseBudgetType objreviseType, ref string strError)
        {
            // The connection is created once per instance from the company id. Later calls reuse
            // it, even if they pass a different iCompanyId.
            if (this.m_objDB == null)
            {
                this.m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            // When iBudgetId is zero or negative, this empty object is returned without running
            // any query, and strError is left unchanged.
            ReviseBudget objReviseBudget = new ReviseBudget();
            DbCommand objCommand = null;
            string str = string.Empty;
            try
            {
                if (iBudgetId > 0)
                {
                    // Revisions are ordered by the length of sRevisionNo first and then by its
                    // text, descending, so "top 1" is the highest number. For example, "10" sorts
                    // above "9".
                    str = string.Format("select top 1 iValidFrom,iValidTo,iDate,sRevisionNo,iRevisionId from mCore_Budget\r\n                    join mCore_Budget_Revisions  on mCore_Budget_Revisions.iBudgetId=mCore_Budget.iBudgetId \r\n                    where mCore_Budget.iBudgetId={0}\r\n                    order by len(sRevisionNo) desc, sRevisionNo desc", iBudgetId);
                    objCommand = this.m_objDB.GetSqlStringCommand(str);
                    // Because of "top 1", the loop runs at most once. If the budget has no
                    // revision row, the object created above is kept with none of these fields
                    // set.
                    IDataReader reader = this.m_objDB.ExecuteReader(objCommand);
                    while (reader.Read())
                    {
                        objReviseBudget = new ReviseBudget();
                        objReviseBudget.Version = Convert.ToString(reader["sRevisionNo"]);
                        objReviseBudget.LastUpdateDate = Convert.ToInt32(reader["iDate"]);
                        objReviseBudget.ValidFrom = Convert.ToInt32(reader["iValidFrom"]);
                        objReviseBudget.ValidTo = Convert.ToInt32(reader["iValidTo"]);
                        objReviseBudget.RevisionId = Convert.ToInt32(reader["iRevisionId"]);
                    }
                    // The reader is closed before the further commands below are run on m_objDB.
                    reader.Close();
                    // For Revise, ReviseNo is one less than the value GetMaxRevisioNo returns; for
                    // every other type it is that value unchanged. For example, a return of 3
                    // gives ReviseNo 2 for Revise and 3 for Append.
                    if (objreviseType == ReviseBudgetType.Revise)
                    {
                        objReviseBudget.ReviseNo = GetMaxRevisioNo(iCompanyId, iBudgetId, ref strError) - 1;
                    }
                    else
                    {
                        objReviseBudget.ReviseNo = GetMaxRevisioNo(iCompanyId, iBudgetId, ref strError);
                    }

                    // Append needs at least one active confirmed detail for this budget. Otherwise
                    // the method returns early with only ErrorMessage set, no body rows and no
                    // attachments. CheckAnyConfirmedPlan does not write strError, so strError
                    // stays unchanged.
                    if (objreviseType == ReviseBudgetType.Append && !CheckAnyConfirmedPlan(iCompanyId, iBudgetId, iUserId, ref strError))
                    {
                        objReviseBudget.ErrorMessage = "cannot Append selected budget plan";
                        return objReviseBudget;
                    }
                    // Zero is passed for both tag filters and the account, product and third tag
                    // filters keep their defaults, so only the revision found above and the user's
                    // restriction narrow the rows. That method catches its own exceptions and
                    // returns null, so this list can be null without the catch below running.
                    objReviseBudget.lstTransferBudgetBody = GetAddEditBudgetBodyDetails(iCompanyId, objReviseBudget.RevisionId, 0, 0, objreviseType, ref strError, iUserId);
                    objReviseBudget.AttachedFiles = GetBudgetFileNames(objReviseBudget.RevisionId, objreviseType);
                }
            }
            catch (Exception ex)
            {
                // Any failure in the header query, the revise number or the attachments returns
                // null with the message in strError, so callers must test for null before reading
                // the result.
                strError = ex.Message;
                return null;
            }
            return objReviseBudget;
        }

        /// <summary>
        /// The count covers active confirmed details from every revision of the budget. No user
        /// restriction condition is added here, unlike in the checks below.
        /// </summary>
        private bool CheckAnyConfirmedPlan(int iCompanyId, int iBudgetId, int iUserId, ref string strError)
        {
            DbCommand objCommand = null;
            string strQuery = string.Empty;
            strQuery = string.Format(@"select count(*) from mCore_ConfirmedBudget_Details CB
            join mCore_Budget_Revisions R on R.iRevisionId=CB.iRevisionId 
            where iBudgetId ={0} and bActive=1", iBudgetId);
            objCommand = this.m_objDB.GetSqlStringCommand(strQuery);
            return (Convert.ToInt32(this.m_objDB.ExecuteScalar(objCommand)) > 0);
        }

        private bool CheckDefineAuthorizedPlan(int iCompanyId, int iBudgetId, int iUserId, ReviseBudgetType objreviseType, ref string strError)
        {
            DbCommand objCommand = null;
            string strQuery = string.Empty;
            // The first count gives every authorization-linked detail of the budget that the user
            // may see. The second count applies the same restriction but keeps only details with
            // iStatus 0. The result is 1 when there are no such details, or when every one of them
            // has status 0. For example, 5 details with 5 at status 0 gives true, while 5 details
            // with 3 at status 0 gives false.
            strQuery = string.Format(@"declare @Count int
                        select @Count=count(*) from mCore_Budget_Details BD
                        join mCore_Budget_Revisions R on R.iRevisionId =BD.iRevisionId
                        join tCore_BudgetAuth BA on BA.iDetailId = BD.iBudgetDetailId
                        where R.iBudgetId = {0}  {1}

                        if @Count=0
                        select 1
                        else
                        begin
                        declare @Pending int
                        select @Pending=count(*) from mCore_Budget_Details BD
                        join mCore_Budget_Revisions R on R.iRevisionId =BD.iRevisionId
                        join tCore_BudgetAuth BA on BA.iDetailId = BD.iBudgetDetailId
                        where R.iBudgetId = {2} and BD.iStatus=0
                        {3}
                        if @Pending=@Count
                        select 1
                        else
                        select 0
                        end", iBudgetId, MasterRestrictionCondition(iUserId, iCompanyId, "BD"), iBudgetId, MasterRestrictionCondition(iUserId, iCompanyId, "BD"));
            objCommand = this.m_objDB.GetSqlStringCommand(strQuery);
            return (Convert.ToInt32(this.m_objDB.ExecuteScalar(objCommand)) > 0);
        }

        private bool CheckConfirmAuthorizedPlan(int iCompanyId, int iBudgetId, int iUserId, ReviseBudgetType objreviseType, ref string strError)
        {
            DbCommand objCommand = null;
            string strQuery = string.Empty;
            // The join to mCore_Budget_Details is on revision id only. So a single status-0 detail
            // in a revision makes this true whenever that revision has any confirmed row the user
            // may see.
            strQuery = string.Format(@"select count(*) from mCore_ConfirmedBudget_Details CB
            join mCore_Budget_Details on mCore_Budget_Details.iRevisionId=CB.iRevisionId 
            join mCore_Budget_Revisions R on R.iRevisionId =CB.iRevisionId
            where R.iBudgetId = {0} and iStatus=0
            {1}", iBudgetId, MasterRestrictionCondition(iUserId, iCompanyId, "CB"));
            objCommand = this.m_objDB.GetSqlStringCommand(strQuery);
            return (Convert.ToInt32(this.m_objDB.ExecuteScalar(objCommand)) > 0);
        }

        private bool CheckDefineAuthorizedPlanRowWise(int iCompanyId, int iBudgetId, int iUserId, IList<BudgetDetails> arrBudgetDetails, bool IsEdit, ref string strError)
        {
            DbCommand objCommand = null;
            // Rows are checked in list order and the method stops at the first problem. strError
            // then reports a 1-based row number, so index 0 is reported as "Row 1". An empty list
            // returns true without running any query.
            for (int i = 0; i < arrBudgetDetails.Count; i++)
            {
                string str = string.Empty;
                // AccountId must match exactly. A zero ProductId or tag matches any stored value
                // through the CASE expressions. For example, ProductId 0 with Tag1 7 matches every
                // product whose iTag1 is 7 under that account.
                str = string.Format(@"declare @iAccountId int={0}
                declare @iProductId int={1}
                declare @iTag1 int={2}
                declare @iTag2 int={3}
                declare @iTag3 int={4}
                select count(*) from mCore_Budget_Details BD
                join mCore_Budget_Revisions R on R.iRevisionId =BD.iRevisionId 
                join tCore_BudgetAuth BA on BA.iDetailId = BD.iBudgetDetailId
                where iAccountId=@iAccountId
                and iProductId=case @iProductId when 0 then iProductId else @iProductId end
                and iTag1=case @iTag1 when 0 then iTag1 else @iTag1 end
                and iTag2=case @iTag2 when 0 then iTag2 else @iTag2 end
                and iTag3=case @iTag3 when 0 then iTag3 else @iTag3 end
                and BD.iStatus=0 and iBudgetId={5}
               {6}", arrBudgetDetails[i].AccountId, arrBudgetDetails[i].ProductId, arrBudgetDetails[i].Tag1, arrBudgetDetails[i].Tag2, arrBudgetDetails[i].Tag3, iBudgetId, MasterRestrictionCondition(iUserId, iCompanyId, "BD"));

                objCommand = this.m_objDB.GetSqlStringCommand(str);
                // A match here means a detail line of this budget with the same keys still has
                // status 0 and an authorization entry.
                if (Convert.ToInt32(this.m_objDB.ExecuteScalar(objCommand)) > 0)
                {
                    strError = "Row " + (i + 1) + " is pending in define budget authorization";
                    return false;
                }

                // The confirmed-row check runs only when IsEdit is false. On edit, a line that is
                // already confirmed is allowed through.
                if (!IsEdit)
                {
                    str = string.Empty;
                    str = string.Format(@"declare @iAccountId int={0}
                declare @iProductId int={1}
                declare @iTag1 int={2}
                declare @iTag2 int={3}
                declare @iTag3 int={4}
                select count(*) from mCore_ConfirmedBudget_Details CB
                join mCore_Budget_Revisions R on R.iRevisionId =CB.iRevisionId 
                where CB.iAccountId=@iAccountId
                and CB.iProductId=case @iProductId when 0 then CB.iProductId else @iProductId end
                and CB.iTag1=case @iTag1 when 0 then CB.iTag1 else @iTag1 end
                and CB.iTag2=case @iTag2 when 0 then CB.iTag2 else @iTag2 end
                and CB.iTag3=case @iTag3 when 0 then CB.iTag3 else @iTag3 end
                and bActive =1
                and R.iBudgetId={5}
               {6}", arrBudgetDetails[i].AccountId, arrBudgetDetails[i].ProductId, arrBudgetDetails[i].Tag1, arrBudgetDetails[i].Tag2, arrBudgetDetails[i].Tag3, iBudgetId, MasterRestrictionCondition(iUserId, iCompanyId, "CB"));

                    objCommand = this.m_objDB.GetSqlStringCommand(str);
                    if (Convert.ToInt32(this.m_objDB.ExecuteScalar(objCommand)) > 0)
                    {
                        strError = "Detail at Row " + (i + 1) + " is already confirmed";
                        return false;
                    }
                }

            }
            return true;
        }

        /// <summary>
        /// Follows the same steps as the define check, but looks at revise details with status 0
        /// that have an authorization entry. Failures are reported by account name instead of by
        /// row number.
        /// </summary>
        private bool CheckReviseAuthorizedPlanRowWise(int iCompanyId, int iBudgetId, int iUserId, IList<BudgetDetails> arrBudgetDetails, bool IsEdit, ref string strError)
        {
            DbCommand objCommand = null;
            for (int i = 0; i < arrBudgetDetails.Count; i++)
            {
                string str = string.Empty;
                str = string.Format(@"declare @iAccountId int={0}
                declare @iProductId int={1}
                declare @iTag1 int={2}
                declare @iTag2 int={3}
                declare @iTag3 int={4}
                select A.sName from  mCore_ReviseBudget_Details RBD
                join mCore_ConfirmedBudget_Details on mCore_ConfirmedBudget_Details.iBudgetConfirmId = RBD.iBudgetConfirmId
                join tCore_BudgetAuth on RBD.iReviseDetailId = tCore_BudgetAuth.iDetailId
                join mCore_Budget_Revisions R on mCore_ConfirmedBudget_Details.iRevisionId = R.iRevisionId 
                join mCore_Account A on  A.iMasterId=RBD.iAccountId
                where R.iBudgetId ={5} and RBD.iStatus=0
                and RBD.iAccountId=@iAccountId
                and RBD.iProductId=case @iProductId when 0 then RBD.iProductId else @iProductId end
                and RBD.iTag1=case @iTag1 when 0 then RBD.iTag1 else @iTag1 end
                and RBD.iTag2=case @iTag2 when 0 then RBD.iTag2 else @iTag2 end
                and RBD.iTag3=case @iTag3 when 0 then RBD.iTag3 else @iTag3 end
               {6}", arrBudgetDetails[i].AccountId, arrBudgetDetails[i].ProductId, arrBudgetDetails[i].Tag1, arrBudgetDetails[i].Tag2, arrBudgetDetails[i].Tag3, iBudgetId, MasterRestrictionCondition(iUserId, iCompanyId, "RBD"));

                objCommand = this.m_objDB.GetSqlStringCommand(str);
                // ExecuteScalar returns the first column of the first row, or null when no row
                // matches.
                object Name = this.m_objDB.ExecuteScalar(objCommand);
                // A DBNull name turns into an empty string through ToString, so a row without a
                // name counts as no match.
                if (Name != null && Name.ToString().Length > 0)
                {
                    strError = "Account '" + Name + "' is pending in revise budget authorization";
                    return false;
                }

                // As in the define check, the confirmed-row test is skipped when IsEdit is true.
                if (!IsEdit)
                {
                    str = string.Empty;
                    str = string.Format(@"declare @iAccountId int={0}
                declare @iProductId int={1}
                declare @iTag1 int={2}
                declare @iTag2 int={3}
                declare @iTag3 int={4}
                select A.sName from mCore_ConfirmedBudget_Details CB
                join mCore_Budget_Revisions R on R.iRevisionId =CB.iRevisionId 
                join mCore_Account A on  A.iMasterId=CB.iAccountId
                where CB.iAccountId=@iAccountId
                and CB.iProductId=case @iProductId when 0 then CB.iProductId else @iProductId end
                and CB.iTag1=case @iTag1 when 0 then CB.iTag1 else @iTag1 end
                and CB.iTag2=case @iTag2 when 0 then CB.iTag2 else @iTag2 end
                and CB.iTag3=case @iTag3 when 0 then CB.iTag3 else @iTag3 end
                and bActive =1
                and R.iBudgetId={5}
               {6}", arrBudgetDetails[i].AccountId, arrBudgetDetails[i].ProductId, arrBudgetDetails[i].Tag1, arrBudgetDetails[i].Tag2, arrBudgetDetails[i].Tag3, iBudgetId, MasterRestrictionCondition(iUserId, iCompanyId, "CB"));

                    objCommand = this.m_objDB.GetSqlStringCommand(str);
                    Name = this.m_objDB.ExecuteScalar(objCommand);
                    if (Name != null && Name.ToString().Length > 0)
                    {
                        strError = "Account '" + Name + "' is already confirmed";
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Each active confirmed detail of the revision becomes one ReviseBudgetDetails, with only
        /// TransferBudgetFrom filled. When RevisionId is zero or less, the three preference lookups
        /// still run, but an empty list is returned and nothing is logged.
        /// </summary>
        public List<ReviseBudgetDetails> GetAddEditBudgetBodyDetails(int iCompanyId, int RevisionId, int iTag1, int iTag2, ReviseBudgetType objrevisetype, ref string strError, int iUserId, int iTag3 = 0, int iAccount = 0, int iProduct = 0)
        {
            if (this.m_objDB == null)
            {
                this.m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand objCommand = null;
            string strQuery = string.Empty;

            List<ReviseBudgetDetails> lstReviseBudget = new List<ReviseBudgetDetails>();

            int iLogD = 0;
            try
            {
                string Tag1 = string.Empty;
                string Tag2 = string.Empty;
                string Tag3 = string.Empty;
                string Tag1table = string.Empty;
                string Tag2table = string.Empty;
                string Tag3table = string.Empty;
                // The preference table name carries the year id from FConvert.GetYearId. The value
                // read is the master type set for heading group 1, and zero or a missing value
                // means the group is not set.
                string strQry = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), (int)PreferenceCategories.Budget, (int)Budgets.HeadingGroup1name);
                int imasterType = Convert.ToInt32(this.m_objDB.ExecuteScalar(CommandType.Text, strQry));
                if (imasterType > 0)
                {
                    // The table name is built from cCore_MasterDef as "m", then sModule, then "_",
                    // then sMasterName. It is then inner-joined on D.iTag1, leaving out tag
                    // masters with iStatus 5.
                    strQry = string.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", imasterType);
                    Tag1 = Convert.ToString(this.m_objDB.ExecuteScalar(CommandType.Text, strQry));
                    Tag1table = string.Format(" join {0} Tag1 on Tag1.iMasterId = D.iTag1 and Tag1.iStatus<>5 ", Tag1);
                    // Tag1 first holds the table name and is then overwritten with the select
                    // fragment. This is why the join string must be built before this line.
                    Tag1 = " iTag1, Tag1.sName Tag1Name , ";
                }
                else
                    Tag1 = " 0 iTag1, '' Tag1Name,  ";

                // Same lookup for heading group 2, filling Tag2 and Tag2table in the same way.
                strQry = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), (int)PreferenceCategories.Budget, (int)Budgets.HeadingGroup2name);
                imasterType = Convert.ToInt32(this.m_objDB.ExecuteScalar(CommandType.Text, strQry));
                if (imasterType > 0)
                {
                    strQry = string.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", imasterType);
                    Tag2 = Convert.ToString(this.m_objDB.ExecuteScalar(CommandType.Text, strQry));
                    Tag2table = string.Format(" join {0} Tag2 on Tag2.iMasterId = D.iTag2 and Tag2.iStatus<>5 ", Tag2);
                    Tag2 = " iTag2, Tag2.sName Tag2Name , ";
                }
                else
                    Tag2 = " 0 iTag2, '' Tag2Name,  ";

                // Same lookup for heading group 3, filling Tag3 and Tag3table.
                strQry = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), (int)PreferenceCategories.Budget, (int)Budgets.HeadingGroup3name);
                imasterType = Convert.ToInt32(this.m_objDB.ExecuteScalar(CommandType.Text, strQry));
                if (imasterType > 0)
                {
                    strQry = string.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", imasterType);
                    Tag3 = Convert.ToString(this.m_objDB.ExecuteScalar(CommandType.Text, strQry));
                    Tag3table = string.Format(" join {0} Tag3 on Tag3.iMasterId = D.iTag3 and Tag3.iStatus<>5 ", Tag3);
                    Tag3 = " iTag3, Tag3.sName Tag3Name, ";
                }
                else
                    Tag3 = " 0 iTag3, '' Tag3Name, ";


                if (RevisionId > 0)
                {
                    // A View entry is written before the query runs. The id that UpdateLog returns
                    // is kept in iLogD, so the Response entry further down updates the same log
                    // record. iLogId and iActionSource are instance fields set elsewhere in the
                    // class.
                    objUtilities = new Utilities();
                    objSecurityLog = new SecurityLog();
                    objSecurityLog.ActionId = LogActions.InitialLoad;
                    objSecurityLog.ActionType = AuditActionType._View;
                    objSecurityLog.LogId = iLogId;
                    objSecurityLog.ModuleId = MenuTypes.Budget;
                    objSecurityLog.RecordId = RevisionId;
                    objSecurityLog.ScreenId = 1;
                    objSecurityLog.Source = iActionSource;
                    iLogD = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iLogD, this.m_objCalType);

                    // {0} to {2} are the tag select fragments and {3} to {5} are their joins,
                    // which are empty when a group is not set. {7} adds the group-wise filter and
                    // {8} adds the user's restriction. The inner joins to product and account
                    // leave out any detail whose master row is missing.
                    strQuery = string.Format(@"select iBudgetConfirmId,iAccountId,A.sName Account,iProductId,P.sName Product,{0}{1} 
                                        {2} fQuantity,fValue,iBudgetType,iSplitType from mCore_ConfirmedBudget_Details D
                                 {3}
                                 {4}
                                 {5}
                                 join mCore_Product P on P.iMasterId=D.iProductId
                                 join mCore_Account A on A.iMasterId=D.iAccountId
                    where D.iRevisionId ={6} and bActive=1 
                     {7}
                     {8}", Tag1, Tag2, Tag3, Tag1table, Tag2table, Tag3table, RevisionId, GroupWiseFilterCondition(iTag1, iTag2, iTag3, iProduct, iAccount, iCompanyId, "D"), MasterRestrictionCondition(iUserId, iCompanyId, "D"));
                    objCommand = this.m_objDB.GetSqlStringCommand(strQuery);

                    IDataReader reader = this.m_objDB.ExecuteReader(objCommand);
                    TransferBudget Dr = null;
                    while (reader.Read())
                    {
                        Dr = new TransferBudget();
                        Dr.BudgetConfirmId = Convert.ToInt32(reader["iBudgetConfirmId"]);
                        Dr.AccountId = Convert.ToInt32(reader["iAccountId"]);
                        Dr.Account = Convert.ToString(reader["Account"]);
                        Dr.ProductId = Convert.ToInt32(reader["iProductId"]);
                        Dr.Product = Convert.ToString(reader["Product"]);
                        Dr.Tag1 = Convert.ToInt32(reader["iTag1"]);
                        Dr.Tag1Name = Convert.ToString(reader["Tag1Name"]);
                        Dr.Tag2 = Convert.ToInt32(reader["iTag2"]);
                        Dr.Tag2Name = Convert.ToString(reader["Tag2Name"]);
                        Dr.Tag3 = Convert.ToInt32(reader["iTag3"]);
                        Dr.Tag3Name = Convert.ToString(reader["Tag3Name"]);
                        Dr.Quantity = Convert.ToDecimal(reader["fQuantity"]);
                        // Only the value is rounded to two places; quantity keeps its full
                        // precision.
                        Dr.BudgetValue = Math.Round(Convert.ToDecimal(reader["fValue"]), 2);
                        Dr.BudgetType = Convert.ToByte(reader["iBudgetType"]);
                        Dr.SplitType = Convert.ToByte(reader["iSplitType"]);
                        // Each row starts a further GetSplitReviseBudget call while this reader is
                        // still open. That call gets the confirm id, the split type and the same
                        // strError, so any error it reports shows up in the log text below.
                        Dr.DbSplit = GetSplitReviseBudget(iCompanyId, Dr.BudgetConfirmId, iUserId, ref strError, true, Dr.SplitType);

                        lstReviseBudget.Add(new ReviseBudgetDetails() { TransferBudgetFrom = Dr });
                    }
                    reader.Close();
                    // The response entry records strError when something set it. Otherwise the
                    // text depends on the type: Revise logs "Add/edit budget loaded", Append logs
                    // "Append budget loaded", and any other type gets no StringVal.
                    objSecurityLog.ActionType = AuditActionType._Response;
                    objSecurityLog.Result = 0;
                    if (objrevisetype == ReviseBudgetType.Revise)
                    {
                        objSecurityLog.StringVal = strError.Length > 0 ? strError : "Add/edit budget loaded";
                    }
                    else if (objrevisetype == ReviseBudgetType.Append)
                    {
                        objSecurityLog.StringVal = strError.Length > 0 ? strError : "Append budget loaded";
                    }
                    objUtilities.UpdateLog(objSecurityLog, iCompanyId, iLogD, this.m_objCalType);
                }
            }
            catch (Exception ex)
            {
                // If the failure happens after the View entry was written, no Response entry
                // follows. The caller receives null instead of a list.
                strError = ex.Message;
                return null;
            }
            return lstReviseBudget;
        }
    }
}
