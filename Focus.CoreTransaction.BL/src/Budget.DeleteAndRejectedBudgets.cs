/*
 * Budget maintenance and rejected-budget queries that run plain SQL through the instance's
 * m_objDB, which each method creates on first use for the given company and which later calls
 * reuse. DeleteBudgetRevision refuses revisions that are confirmed or under authorization;
 * otherwise it removes the revision and its detail rows in one transaction held in the shared
 * m_dbCon and m_Trans fields. GetRejectedBudgetPlanNames lists the plans with status-2
 * authorization entries for a user, covering both original revisions and revised budgets.
 * GetRejectedBudgetDetails returns the detail rows of one such revision or revise, with up to
 * three configurable tag masters joined in. Both read methods report failure by returning null
 * with a message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;

using Focus.Common.DataStructs;

namespace Focus.CoreTransaction.BL
{
    public partial class Budget : IBudget
    {
        /// <summary>
        /// Returns true only after the delete batch commits; every refusal or failure returns false
        /// with the reason in strError.
        /// </summary>
        public bool DeleteBudgetRevision(int iCompanyId, int BudgetId, int RevisionId, ref string strError)
        {
            // m_objDB is created only while it is still null, so once it is set, later calls use
            // that database whatever iCompanyId they pass.
            if (m_objDB == null)
            {
                m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            }

            string strQuery = string.Empty;
            DbCommand m_objCmd = null;

            int iCnt = 0;

            try
            {
                // First guard: any confirmed detail row for this budget and revision blocks
                // deletion. The joins also require the revision to belong to the given budget.
                strQuery = string.Format(@"select COUNT(*) from mCore_ConfirmedBudget_Details  C
                                    join mCore_Budget_Revisions R on R.iRevisionId=C.iRevisionId
                                    join mCore_Budget B on B.iBudgetId = R.iBudgetId
                                    where B.iBudgetId = {0}  and C.iRevisionId = {1}", BudgetId, RevisionId);

                m_objCmd = m_objDB.GetSqlStringCommand(strQuery);
                iCnt = Convert.ToInt32(m_objDB.ExecuteScalar(m_objCmd));

                if (iCnt > 0)
                {
                    strError = "This budget revision has been confirmed ,it  can not be deleted";
                    return false;
                }

                // Second guard: authorization entries with bBudgetTypeId 0 (the kind joined to
                // mCore_Budget_Revisions in this file) that point at this revision through
                // iRevisonReviseId block deletion. The 0 is passed as a format argument and
                // becomes a literal in the SQL.
                strQuery = string.Format(@"select COUNT(*) 
From tCore_BudgetAuth A
join mCore_Budget_Revisions R on R.iRevisionId = A.iRevisonReviseId
join mCore_Budget B on B.iBudgetId = R.iBudgetId
where B.iBudgetId = {0} and A.bBudgetTypeId = {1} and R.iRevisionId = {2}", BudgetId, 0, RevisionId);

                m_objCmd = m_objDB.GetSqlStringCommand(strQuery);
                iCnt = Convert.ToInt32(m_objDB.ExecuteScalar(m_objCmd));

                if (iCnt > 0)
                {
                    strError = "This budget revision is under authorization process ,it  can not be deleted";
                    return false;
                }

                // Both guards return when iCnt is positive, so iCnt is always 0 here and this
                // block runs whenever neither guard returned.
                if(iCnt==0)
                {
                   // The connection and transaction are kept in the fields m_dbCon and m_Trans so
                   // the catch and finally blocks below can reach them; leaving the using block
                   // also disposes the connection.
                   using(m_dbCon= m_objDB.CreateConnection())
                    {
                        m_dbCon.Open();
                        m_Trans = m_dbCon.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);


                        // The four deletes run child tables first. Monthly and quarterly rows are
                        // found only by joining through mCore_Budget_Details, so those detail rows
                        // must still exist when the monthly and quarterly rows are deleted, and
                        // the details are found through the revision. Deleting details or the
                        // revision first would leave the monthly and quarterly rows unmatched.
                        // Each delete requires the revision to belong to the given budget, so a
                        // mismatched pair deletes nothing and the method still returns true.
                        strQuery = string.Format(@"declare @iRevisionId int={0}
                                    declare @iBudgetId int={1}

                                    delete   mCore_DBudget_Monthly  
                                    from  mCore_DBudget_Monthly  M
                                    join mCore_Budget_Details D on M.iBudgetDetailId=D.iBudgetDetailId
                                    join mCore_Budget_Revisions R on R.iRevisionId=D.iRevisionId
                                    join mCore_Budget B on B.iBudgetId=R.iBudgetId
                                    where D.iRevisionId=@iRevisionId and b.iBudgetId=@iBudgetId


                                    delete   mCore_DBudget_Quarterly  
                                    from  mCore_DBudget_Quarterly Q
                                    join mCore_Budget_Details D on Q.iBudgetDetailId=D.iBudgetDetailId
                                    join mCore_Budget_Revisions R on R.iRevisionId=D.iRevisionId
                                    join mCore_Budget B on B.iBudgetId=R.iBudgetId
                                    where D.iRevisionId=@iRevisionId and b.iBudgetId=@iBudgetId

                                    delete [mCore_Budget_Details] from [mCore_Budget_Details] D
                                    join mCore_Budget_Revisions R on D.iRevisionId=R.iRevisionId
                                    join mCore_Budget B on B.iBudgetId=R.iBudgetId
                                    where R.iRevisionId=@iRevisionId and B.iBudgetId=@iBudgetId


                                    delete mCore_Budget_Revisions from mCore_Budget_Revisions  R
                                    join mcore_budget D on R.iBudgetId=D.iBudgetId
                                    where R.iRevisionId=@iRevisionId and D.iBudgetId=@iBudgetId", RevisionId, BudgetId);

                        m_objCmd = m_objDB.GetSqlStringCommand(strQuery);
                        // All four statements go as one command on the transaction, so the commit
                        // applies them together, or the rollback in the catch undoes them after an
                        // error.
                        m_objDB.ExecuteNonQuery(m_objCmd, m_Trans);
                        m_Trans.Commit();


                        return true;
                    }
                }


            }
            catch (Exception ex)
            {
                strError = ex.Message;

                // An exception from the rollback itself is ignored so that strError keeps the
                // message of the failure that caused the rollback.
                if (m_Trans != null)
                {
                    try
                    {
                        m_Trans.Rollback();
                    }
                    catch (Exception)
                    {
                    }
                }

                return false;
            }
            finally
            {
                m_objCmd= null;

                // The finally block runs on every exit, including the early returns from both
                // guards.
                if(m_dbCon!=null)
                {
                    m_dbCon.Close();
                }
            }
            return false;
        }




        #region Budget Approval

        /// <summary>
        /// Returns plan-level rows: an empty list when nothing matches, and null after an
        /// exception, with the message in strErrorMsg and iErrorNo left unchanged.
        /// </summary>
        public List<Focus.CoreTransaction.DataStructs.BudgetApproveDetails> GetRejectedBudgetPlanNames(int iCompanyId, int iUserId, ref int iErrorNo, ref string strErrorMsg, int iReviseId)
        {
            string strReviseFilter = string.Empty;
            string strAuthFilter = string.Empty;

            if (m_objDB == null)
            {
                m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            }

            List<Focus.CoreTransaction.DataStructs.BudgetApproveDetails> details = new List<Focus.CoreTransaction.DataStructs.BudgetApproveDetails>();

            // A positive iReviseId narrows each half of the union to one detail: the first half by
            // the authorization row's iDetailId, the second by the revise detail id. For example,
            // 7 gives ' and c.iDetailId=7' and 'and b.iReviseDetailId = 7'. Zero or a negative id
            // lists every matching plan of the user.
            if (iReviseId > 0)
            {
                strAuthFilter = " and c.iDetailId=" + iReviseId;
                strReviseFilter = "and b.iReviseDetailId = " + iReviseId;
            }
            else { strReviseFilter = ""; strAuthFilter = ""; }

            try
            {
                DbCommand cmd = null;
                string strQuery = string.Empty;

                // The first half reads original revisions with bBudgetTypeId 0 entries and reports
                // the constant 3 as their budget type. The second half reads revised budgets
                // through their confirmed details with bBudgetTypeId 1 entries and reports their
                // own iType. Both keep rows whose authorization-user status and detail status are
                // 2 and that were created by iUserId: the detail's creator in the first half, the
                // revise header's creator in the second. Distinct works within each half, while
                // Union All keeps equal rows from both halves.
                strQuery = string.Format(@"Select distinct a.iBudgetId, sPlanName, sRevisionNo Version , a.iRevisionId, {1} RevisionBudgetType,iValidFrom,iValidTo,a.iDate,a.iCreatedBy,e.sLoginName
                                            from mCore_Budget_Revisions a Inner Join
                                            mCore_Budget b on a.iBudgetId = b.iBudgetId 
                                            join (select * from mCore_Budget_Details where iStatus =2) BD on BD.iRevisionId=a.iRevisionId
                                            Inner Join	tCore_BudgetAuth c on c.iRevisonReviseId = a.iRevisionId and c.bBudgetTypeId = 0 Inner Join
				                            tCore_BudgetAuthUser d on d.iAuthId = c.iAuthId Inner Join
                                            mSec_Users e on e.iUserId=a.iCreatedBy
                                            Where d.iStatus=2 and BD.iCreatedBy={0} {2}
                                            Union All
                                            Select distinct e.iBudgetId, sPlanName, sRevisionNo Version , a.iReviseId, a.iType RevisionBudgetType,iValidFrom,iValidTo,d.iDate,a.iCreatedBy,h.sLoginName
                                            from mCore_ReviseBudget a 
                                            inner join (select * from mCore_ReviseBudget_Details where iStatus=2) bd on bd.iReviseId = a.iReviseId    
                                            Inner Join	 mCore_ReviseBudget_Details b on b.iReviseId = a.iReviseId Inner Join
				                            mCore_ConfirmedBudget_Details c on c.iBudgetConfirmId = b.iBudgetConfirmId Inner Join
				                            mCore_Budget_Revisions d on d.iRevisionId = c.iRevisionId Inner join
                                            mCore_Budget e on e.iBudgetId = d.iBudgetId Inner Join
				                            tCore_BudgetAuth f on f.iRevisonReviseId = a.iReviseId and f.bBudgetTypeId = 1 Inner Join
				                            tCore_BudgetAuthUser g on g.iAuthId = f.iAuthId Inner Join
                                            mSec_Users h on h.iUserId=a.iCreatedBy
                                            Where g.iStatus=2 and a.iCreatedby={0} {3}", iUserId, 3, strAuthFilter, strReviseFilter);


                cmd = m_objDB.GetSqlStringCommand(strQuery);

                IDataReader idr = m_objDB.ExecuteReader(cmd);

                while (idr.Read())
                {
                    Focus.CoreTransaction.DataStructs.BudgetApproveDetails details1 = new Focus.CoreTransaction.DataStructs.BudgetApproveDetails();

                    details1.BudgetId = Convert.ToInt32(idr["iBudgetId"]);
                    details1.PlanName = Convert.ToString(idr["sPlanName"]);
                    details1.Version = Convert.ToString(idr["Version"]);
                    details1.RevisionId = Convert.ToInt32(idr["iRevisionId"]);
                    // This column is unboxed straight into the enum instead of being converted
                    // like the others, so the database value must have the enum's underlying type;
                    // any other type throws, and the method then returns null.
                    details1.BudgetType = (Focus.CoreTransaction.DataStructs.ReviseBudgetType)idr["RevisionBudgetType"];
                    details1.ValidFrom = Convert.ToInt32(idr["iValidFrom"]);
                    details1.ValidTo = Convert.ToInt32(idr["iValidTo"]);
                    details1.iDate = Convert.ToInt32(idr["iDate"]);
                    details1.UserId = Convert.ToInt32(idr["iCreatedBy"]);
                    details1.UserName = Convert.ToString(idr["sLoginName"]);

                    details.Add(details1);
                }

                idr.Close();
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return null;
            }


            return details;
        }

        /// <summary>
        /// iTypeId selects the source: 3 reads an original budget revision, and any other value
        /// reads a revised budget whose iType equals iTypeId, with 2 getting its own join.
        /// strFilter is an optional SQL condition appended to the Where clause. The method returns
        /// null after an exception.
        /// </summary>
        public List<Focus.CoreTransaction.DataStructs.BudgetApproveRevisionDetails> GetRejectedBudgetDetails(int iCompanyId, int iUserId, int iTypeId, int iReviseId, string strFilter, ref int iErrorNo, ref string strErrorMsg)
        {
            if (m_objDB == null)
            {
                m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            }


            List<Focus.CoreTransaction.DataStructs.BudgetApproveRevisionDetails> details = new List<Focus.CoreTransaction.DataStructs.BudgetApproveRevisionDetails>();

            DbCommand cmd = null;
            string strDetailsQuery = string.Empty;

            try
            {
                string strTag1 = string.Empty;
                string strTag2 = string.Empty;
                string strTag3 = string.Empty;
                string strTag1Join = string.Empty;
                string strTag2Join = string.Empty;
                string strTag3Join = string.Empty;
                string strQuery = string.Empty;
                string wh = string.Empty;



                // The filter may arrive with its own 'WHERE'; every occurrence of that exact
                // upper-case word is removed and 'and ' is put in front so the filter extends the
                // existing Where. For example, 'WHERE b.iAccountId = 5' becomes 'and  b.iAccountId
                // = 5'. A null or empty filter adds nothing.
                if (strFilter?.Length > 0)
                    wh = "and " + strFilter.Replace("WHERE", "");


                // Each of the three tag preferences in the year's preference table holds a master
                // type id, and a value above 0 turns that tag on. The master's table name is built
                // as 'm' + module + '_' + master name from cCore_MasterDef. That table is joined
                // under the alias Tag1 on b.iTag1, leaving out rows of status 5, and b.iTag1 with
                // Tag1.sName is selected.
                strQuery = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), (int)Focus.TranSettings.DataStructs.PreferenceCategories.BudgetParameters, (int)Focus.TranSettings.DataStructs.Budgets.Tag1);
                int iMasterTypeId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strQuery));

                if (iMasterTypeId > 0)
                {
                    strQuery = string.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iMasterTypeId);
                    strTag1 = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strQuery));

                    strTag1Join = string.Format(" join {0} Tag1 on Tag1.iMasterId = b.iTag1 and Tag1.iStatus<>5 ", strTag1);

                    strTag1 = " b.iTag1, Tag1.sName Tag1Name , ";
                }
                else
                {
                    // When the tag is off, constant columns with the same names are selected
                    // instead, so the reader below always finds iTag1 and Tag1Name and gets 0 and
                    // an empty name.
                    strTag1 = " 0 iTag1, '' Tag1Name,  ";
                }

                strQuery = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), (int)Focus.TranSettings.DataStructs.PreferenceCategories.BudgetParameters, (int)Focus.TranSettings.DataStructs.Budgets.Tag2);
                iMasterTypeId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strQuery));

                if (iMasterTypeId > 0)
                {
                    strQuery = string.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iMasterTypeId);
                    strTag2 = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strQuery));

                    strTag2Join = string.Format(" join {0} Tag2 on Tag2.iMasterId = b.iTag2 and Tag2.iStatus<>5 ", strTag2);

                    strTag2 = " b.iTag2, Tag2.sName Tag2Name , ";
                }
                else
                {
                    strTag2 = " 0 iTag2, '' Tag2Name,  ";
                }


                strQuery = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), (int)Focus.TranSettings.DataStructs.PreferenceCategories.BudgetParameters, (int)Focus.TranSettings.DataStructs.Budgets.Tag3);
                iMasterTypeId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strQuery));

                if (iMasterTypeId > 0)
                {
                    strQuery = string.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iMasterTypeId);
                    strTag3 = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strQuery));

                    strTag3Join = string.Format(" join {0} Tag3 on Tag3.iMasterId = b.iTag3 and Tag3.iStatus<>5 ", strTag3);

                    // Unlike the first two fragments, the Tag3 fragment ends without a comma
                    // because every query text supplies the comma that follows it.
                    strTag3 = " b.iTag3, Tag3.sName Tag3Name";

                }
                else
                {
                    strTag3 = "0 iTag3, '' Tag3Name ";
                }

                string strwhere = string.Empty;
                string strAuthDetailJoin = string.Empty;

                // Both conditions tie the authorization row to one detail: strAuthDetailJoin is
                // used by the type 3 query and strwhere by the final branch. The type 2 query uses
                // neither and joins strFilterJoin instead.
                strAuthDetailJoin = " and b.iBudgetDetailId=e.iDetailId";
                strwhere = "  and c.iDetailId = b.iReviseDetailId";


                IDataReader idr;

                // In this branch b is mCore_Budget_Details, so the tag joins on b.iTagN read the
                // original detail rows and the creator filter applies to the detail. The confirm
                // ids are returned as 0, and split type and spill-over come from the detail
                // itself.
                if (iTypeId == 3)
                {
                    strDetailsQuery = string.Format(@"Select distinct a.iRevisionId,a.sRevisionNo iReviseNo, b.iBudgetDetailId, b.iAccountId, c.sName Account , b.iProductId, d.sName Product, b.fValue , 
                                                    b.fQuantity, {2} RevisionBudgetType, iBudgetType, {3} {4} {5}, 0 iBudgetConfirmId, 0 iMainBudgetConfirmId,b.iSplitType,isnull(b.iSpillOver,0) iSpillOver
                                            from mCore_Budget_Revisions a Inner Join
                                                mCore_Budget_Details b On b.iRevisionId = a.iRevisionId Inner Join
                                                mCore_Account c on c.iMasterId = b.iAccountId join
                                                mCore_Product d on d.iMasterId = b.iProductId join
				                                tCore_BudgetAuth e on e.iRevisonReviseId = a.iRevisionId and e.bBudgetTypeId = 0 {10} join
				                                tCore_BudgetAuthUser f on f.iAuthId = e.iAuthId
                                                {6} {7} {8}
                                            Where f.iStatus=2 and b.iCreatedBy={0} and a.iRevisionId = {1} and b.iStatus<>5 {9}
                                            ", iUserId, iReviseId, (int)Focus.CoreTransaction.DataStructs.ReviseBudgetType.Budget, strTag1, strTag2, strTag3, strTag1Join, strTag2Join, strTag3Join, wh, strAuthDetailJoin);


                }
                else if (iTypeId == 2)
                {
                    // Matches revise detail rows by the row's main confirm id when it is non-zero,
                    // otherwise by its own confirm id. None of FilterJoin's columns are selected,
                    // so any extra rows it produces are collapsed by distinct.
                    string strFilterJoin = "join (Select iAccountId, iBudgetConfirmId from mCore_ReviseBudget_Details) FilterJoin on  FilterJoin.iBudgetConfirmId= Case when iMainBudgetConfirmId=0 then b.iBudgetConfirmId else iMainBudgetConfirmId end";

                    // For revised budgets b is mCore_ReviseBudget_Details, and split type and
                    // spill-over are read from the confirmed detail g that the revise detail
                    // points at. Only rows whose header was created by iUserId and has a.iType
                    // equal to iTypeId are returned.
                    strDetailsQuery = string.Format(@"Select distinct a.iReviseId iRevisionId,a.iReviseNo,b.iReviseDetailId iBudgetDetailId,b.iAccountId,e.sName Account, b.iProductId,f.sName Product,b.fValue,
                                                    b.fQuantity , a.iType RevisionBudgetType,iBudgetType, {3} {4} {5},b.iBudgetConfirmId, b.iMainBudgetConfirmId,g.iSplitType,isnull(g.iSpillOver,0) iSpillOver
                                            From mCore_ReviseBudget a INNER JOIN  
                                                 mCore_ReviseBudget_Details b ON a.iReviseId = b.iReviseId INNER JOIN  
                                                 tCore_BudgetAuth c ON c.iRevisonReviseId = b.iReviseId and bBudgetTypeId=1 INNER JOIN  
                                                 tCore_BudgetAuthUser d ON d.iAuthId = c.iAuthId Inner Join
                                                 mCore_Account e on e.iMasterId = b.iAccountId Inner Join
                                                 mCore_Product f on f.iMasterId = b.iProductId Inner Join
                                                 mCore_ConfirmedBudget_Details g on g.iBudgetConfirmId = b.iBudgetConfirmId --or g.iBudgetConfirmId = b.iMainBudgetConfirmId
                                                 {6} {7} {8} {11}
                                            Where d.iStatus=2 and a.iCreatedBy={0} and a.iReviseId = {1} and a.iType = {9} and b.iStatus<>5 {10}
                                            ", iUserId, iReviseId, (int)Focus.CoreTransaction.DataStructs.ReviseBudgetType.Budget, strTag1, strTag2, strTag3, strTag1Join, strTag2Join, strTag3Join, iTypeId, wh, strFilterJoin);

                }
                else
                {
                    // Same query as the type 2 branch, except the authorization row must point at
                    // this revise detail through strwhere and FilterJoin is not used.
                    strDetailsQuery = string.Format(@"Select distinct a.iReviseId iRevisionId,a.iReviseNo,b.iReviseDetailId iBudgetDetailId,b.iAccountId,e.sName Account, b.iProductId,f.sName Product,b.fValue,
                                                    b.fQuantity , a.iType RevisionBudgetType,iBudgetType, {3} {4} {5},b.iBudgetConfirmId, b.iMainBudgetConfirmId,g.iSplitType,isnull(g.iSpillOver,0) iSpillOver
                                            From mCore_ReviseBudget a INNER JOIN  
                                                 mCore_ReviseBudget_Details b ON a.iReviseId = b.iReviseId INNER JOIN  
                                                 tCore_BudgetAuth c ON c.iRevisonReviseId = b.iReviseId and bBudgetTypeId=1 {11}  INNER JOIN  
                                                 tCore_BudgetAuthUser d ON d.iAuthId = c.iAuthId Inner Join
                                                 mCore_Account e on e.iMasterId = b.iAccountId Inner Join
                                                 mCore_Product f on f.iMasterId = b.iProductId Inner Join
                                                 mCore_ConfirmedBudget_Details g on g.iBudgetConfirmId = b.iBudgetConfirmId
                                                 {6} {7} {8}
                                            Where d.iStatus=2 and a.iCreatedBy={0} and a.iReviseId = {1} and a.iType = {9} and b.iStatus<>5 {10}
                                            ", iUserId, iReviseId, (int)Focus.CoreTransaction.DataStructs.ReviseBudgetType.Budget, strTag1, strTag2, strTag3, strTag1Join, strTag2Join, strTag3Join, iTypeId, wh, strwhere);

                }



                cmd = m_objDB.GetSqlStringCommand(strDetailsQuery);
                idr = m_objDB.ExecuteReader(cmd);



                // Aliases give all three queries the same column names, for example iReviseId read
                // as iRevisionId and iReviseDetailId as iBudgetDetailId, so one mapping serves
                // every branch.
                while (idr.Read())
                {
                    Focus.CoreTransaction.DataStructs.BudgetApproveRevisionDetails details1 = new Focus.CoreTransaction.DataStructs.BudgetApproveRevisionDetails();

                    details1.RevisionId = Convert.ToInt32(idr["iRevisionId"]);
                    details1.RevisionNo = Convert.ToString(idr["iReviseNo"]);

                    details1.BudgetDetailId = Convert.ToInt32(idr["iBudgetDetailId"]);
                    details1.AccountId = Convert.ToInt32(idr["iAccountId"]);
                    details1.Account = idr["Account"].ToString();

                    details1.ProductId = Convert.ToInt32(idr["iProductId"]);
                    details1.Product = idr["Product"].ToString();

                    details1.Tag1 = Convert.ToInt32(idr["iTag1"]);
                    details1.Tag1Name = idr["Tag1Name"].ToString();
                    details1.Tag2 = Convert.ToInt32(idr["iTag2"]);
                    details1.Tag2Name = idr["Tag2Name"].ToString();
                    details1.Tag3 = Convert.ToInt32(idr["iTag3"]);
                    details1.Tag3Name = idr["Tag3Name"].ToString();

                    details1.Value = Convert.ToDecimal(idr["fValue"]);
                    details1.Quantity = Convert.ToDecimal(idr["fQuantity"]);
                    details1.BudgetType = Convert.ToByte(idr["iBudgetType"]);
                    details1.MainBudgetConfirmId = Convert.ToInt32(idr["iMainBudgetConfirmId"]);

                    details1.ReviseBudgetType = (Focus.CoreTransaction.DataStructs.ReviseBudgetType)Convert.ToInt32(idr["RevisionBudgetType"]);
                    details1.BudgetConfirmId = Convert.ToInt32(idr["iBudgetConfirmId"]);
                    details1.BudgetSplitType = Convert.ToByte(idr["iSplitType"]);
                    // Every query wraps iSpillOver in isnull, so Convert.ToByte never receives a
                    // database null for this column.
                    details1.SpillOver = Convert.ToByte(idr["iSpillOver"]);


                    details.Add(details1);
                }


                idr.Close();

            }
            catch (Exception ex)
            {
                // Any failure returns null instead of a partial list, with the exception message
                // in strErrorMsg.
                strErrorMsg = ex.Message;
                return null;
            }


            return details;
        }
        #endregion

    }
}
