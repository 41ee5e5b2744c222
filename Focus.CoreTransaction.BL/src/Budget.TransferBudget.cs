using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Linq;
using System.Linq;
using System.ServiceModel;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common;
using Focus.Common.BL;
using Focus.Common.DataStructs;
using Focus.CoreMasters.BL;
using Focus.CoreMasters.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.DatabaseFactory;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.Printing;
using Focus.RD.BL;
using Focus.RD.DataStructs;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Budgets = Focus.TranSettings.DataStructs.Budgets;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;


namespace Focus.CoreTransaction.BL
{
    public partial class Budget : IBudget
    {
        #region TransferBudget
        /// <summary>
        /// Returns the plan header and the latest transfer body for BudgetId. If the budget has
        /// confirmed details, the object is filled in. If it has none, the object keeps its
        /// defaults and strError is set. If BudgetId is not positive, the object keeps its defaults
        /// and no error is set. If any query throws, it returns null with the exception message.
        /// </summary>
        public ReviseBudget LoadTransferBudget(int iCompanyId, int BudgetId,ref string strError)
        {
            // m_objDB is a class field, so the company database is looked up only when it is still
            // unset; once it is set, the iCompanyId of a later call does not change it.
            if (m_objDB == null)
            {
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand dbCmd = null;
            string strSQLCommand = string.Empty;
            ReviseBudget objTransferBudget = new ReviseBudget();
            int iMasterId = 0, iTranId = 0;
            // With audit logging on, a View entry is written first, and the id UpdateLog returns
            // is kept in iTranId so the finally block can pass it back to UpdateLog.
            if (bAuditLog)
            {
                objUtilities = new Utilities();
                objSecurityLog = new SecurityLog();
                objSecurityLog.ActionId = LogActions.View;
                objSecurityLog.ActionType = AuditActionType.Add;
                objSecurityLog.ModuleId = MenuTypes.TransferBudget;
                objSecurityLog.RecordId =  BudgetId;
                objSecurityLog.ScreenId = 4;
                objSecurityLog.LogId = iLogId;
                objSecurityLog.Source = iActionSource;
                iTranId = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iTranId, m_objCalType);
            }

           
            try
            {
                if (BudgetId > 0)
                {
                    // Counts the rows joined across the budget, its revisions and its confirmed
                    // details; a zero count means nothing further is loaded and the else branch
                    // sets the message.
                    strSQLCommand = string.Format("select Count(*) from mCore_Budget a Join mCore_Budget_Revisions b on a.iBudgetId =b.iBudgetId join mCore_ConfirmedBudget_Details c on c.iRevisionId =b.iRevisionId\r\n                                where a.iBudgetId ={0}", BudgetId);
                    if (Convert.ToInt32(m_objDB.ExecuteScalar(System.Data.CommandType.Text, strSQLCommand)) > 0)
                    {
                        // The header query returns one row for each revision of the budget.
                        strSQLCommand = string.Format("select mCore_Budget.iBudgetId, mCore_Budget.sPlanName, mCore_Budget.iValidFrom, mCore_Budget.iValidTo,\r\n                                mCore_Budget_Revisions.iCreatedDate as iLastUpdateDate, mCore_Budget_Revisions.sRevisionNo as iVersion\r\n                                from  mCore_Budget\r\n                                inner join  mCore_Budget_Revisions on mCore_Budget.iBudgetId = mCore_Budget_Revisions.iBudgetId\r\n                                 where mCore_Budget.iBudgetId ={0}", BudgetId);
                        dbCmd = m_objDB.GetSqlStringCommand(strSQLCommand);
                        IDataReader drd = m_objDB.ExecuteReader(dbCmd);
                        // Each row overwrites the same fields, so with several revisions the
                        // header keeps the date and revision number of the last row the reader
                        // returns; the query sets no order.
                        while (drd.Read())
                        {
                            objTransferBudget.BudgetId = BudgetId;
                            objTransferBudget.PlanName = Convert.ToString(drd["sPlanName"]);
                            objTransferBudget.ValidFrom = Convert.ToInt32(drd["iValidFrom"]);
                            objTransferBudget.ValidTo = Convert.ToInt32(drd["iValidTo"]);
                            objTransferBudget.LastUpdateDate = Convert.ToInt32(drd["iLastUpdateDate"]);
                            objTransferBudget.Version = Convert.ToString(drd["iVersion"]);
                        };
                        drd.Close();
                        // ReviseNo is filled from GetMaxRevisioNo for this budget, separately from
                        // the Version read from the revision rows above.
                        objTransferBudget.ReviseNo = GetMaxRevisioNo(iCompanyId, BudgetId, ref strError);
                        drd.Close();
                        // The body is that of the newest transfer made on this budget's confirmed
                        // details.
                        dbCmd = m_objDB.GetSqlStringCommand(@"select top 1 A.iReviseId from mCore_ReviseBudget A
                                    join mCore_ReviseBudget_Details B on B.iReviseId = A.iReviseId
                                    join mCore_ConfirmedBudget_Details C on C.iBudgetConfirmId = B.iBudgetConfirmId
                                    join mCore_Budget_Revisions D on D.iRevisionId = C.iRevisionId
                                    where D.iBudgetId = @Param0 and A.iType = @Param1
                                    order by A.iReviseId desc");
                        // Param0 limits the search to transfer headers that have detail rows on
                        // this budget's confirmed lines.
                        m_objDB.AddInParameter(dbCmd, "@Param0", DbType.Int32, BudgetId);
                        // Param1 keeps only headers whose iType is the TransferBudget value, so
                        // headers of other ReviseBudgetType values are not picked up.
                        m_objDB.AddInParameter(dbCmd, "@Param1", DbType.Int16, Convert.ToInt16(ReviseBudgetType.TransferBudget));
                        // When no transfer header matches, the scalar is null; Convert.ToInt32
                        // turns that into 0, and 0 is passed on as the revise id.
                        iMasterId = Convert.ToInt32(m_objDB.ExecuteScalar(dbCmd));
                        objTransferBudget.lstTransferBudgetBody = LoadTransferBudgetDetails(iMasterId, iCompanyId).ToList();
                    }
                    else
                    {
                        // The header object is still returned, not null, so callers must check
                        // strError to tell this case from a found transfer.
                        strError = "No Budget Transfer Details found for this Budget.";
                    }
                }
                
            }
            catch (Exception objException)
            {
                
               // On a failure, null is returned instead of a partly filled object; the finally
               // block still writes the closing audit entry.
               strError = objException.Message;
               return null;
            }
            finally
            {
                if (bAuditLog)
                {
                    // The closing entry uses the same Fetch action type and Result value on both
                    // the success path and the failure path.
                    objSecurityLog.ActionType = AuditActionType.Fetch;
                    objSecurityLog.Result = -1;
                    iTranId = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iTranId, m_objCalType);
                }
            }
            return objTransferBudget;
        }
        /// <summary>
        /// Builds one query for the detail rows of revise header iReviseId and returns them as
        /// From/To pairs. Three preferences, read from the preference table of the year id that
        /// FConvert.GetYearId gives for the company, each name a master type for an optional tag. A
        /// positive value adds a join and two columns for that tag. Any other value selects a fixed
        /// 0 and '' instead, so the reader always finds iTag1 to iTag3 and Tag1Name to Tag3Name. It
        /// opens no database itself and relies on m_objDB already being set.
        /// </summary>
        public IEnumerable<ReviseBudgetDetails> LoadTransferBudgetDetails( int iReviseId, int iCompanyId)
        {
            string strTag1Val = string.Empty;
            string strTag2Val = string.Empty;
            string strTag3Val = string.Empty;
            string strTag1Name = string.Empty;
            string strTag2Name = string.Empty;
            string strTag3Name = string.Empty;
            // A missing preference row gives a null scalar, which Convert.ToInt32 turns into 0, so
            // that tag is treated as switched off.
            string strSQLCommand = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Budgets), Convert.ToInt32(Budgets.TransferBudgetTag1Enable));
            int iMasterTypeId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strSQLCommand));

            if (iMasterTypeId > 0)
            {
                // The master's table name is built as 'm' + sModule + '_' + sMasterName; for
                // sModule X and sMasterName Y the table is mX_Y.
                strSQLCommand = string.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iMasterTypeId);
                strTag1Val = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strSQLCommand));
                // The join is built from the table name before strTag1Val is overwritten with the
                // select fragment, so these two lines cannot be swapped.
                strTag1Name = string.Format(" join {0} Tag1 on Tag1.iMasterId = D.iTag1 and Tag1.iStatus<>5 ", strTag1Val);
                // The fragment ends in a comma because it sits in the select list between Product
                // and fQuantity.
                strTag1Val = " iTag1, Tag1.sName Tag1Name , ";              
            }
            else 
            {
                // The constant columns use the same names as the joined case, so the row reading
                // below does not need to know which tags are switched on.
                strTag1Val = " 0 iTag1, '' Tag1Name,  ";
                
            }

            strSQLCommand = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Budgets), Convert.ToInt32(Budgets.TransferBudgetTag2Enable));
            iMasterTypeId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strSQLCommand));

            if (iMasterTypeId > 0)
            {
                strSQLCommand = string.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iMasterTypeId);
                strTag2Val = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strSQLCommand));
                // This is the same pattern as the first tag, joined on D.iTag2; the table name is
                // used before strTag2Val is replaced.
                strTag2Name = string.Format(" join {0} Tag2 on Tag2.iMasterId = D.iTag2 and Tag2.iStatus<>5 ", strTag2Val);
                strTag2Val = " iTag2, Tag2.sName Tag2Name , ";
            }
            else
            {
                strTag2Val = " 0 iTag2, '' Tag2Name,  ";
            }

            strSQLCommand = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Budgets), Convert.ToInt32(Budgets.TransferBudgetTag3Enable));
            iMasterTypeId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strSQLCommand));

            if (iMasterTypeId > 0)
            {
                strSQLCommand = string.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iMasterTypeId);
                strTag3Val = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strSQLCommand));
                // This is the same pattern for the third tag, joined on D.iTag3.
                strTag3Name = string.Format(" join {0} Tag3 on Tag3.iMasterId = D.iTag3 and Tag3.iStatus<>5 ", strTag3Val);
                strTag3Val = " iTag3, Tag3.sName Tag3Name, ";
            }
            else
            {
                strTag3Val = " 0 iTag3, '' Tag3Name, ";
            }
            
            DbCommand dbCmd = null;
            // Placeholders 0 to 2 are the three select fragments and 3 to 5 are the three optional
            // joins. With every tag switched off, the joins are empty and only the product and
            // account joins remain. These are inner joins, so a detail row is returned only when
            // its account and product rows exist and pass the iStatus test.
            strSQLCommand = string.Format(@"select  iBudgetConfirmId,iAccountId,A.sName Account,iProductId,P.sName Product,{0}{1} 
                                        {2} fQuantity,fValue,iMainBudgetConfirmId from mCore_ReviseBudget_Details  D
                                 {3}
                                 {4}
                                 {5}
                                 join mCore_Product P on P.iMasterId=D.iProductId
                                 join mCore_Account A on A.iMasterId=D.iAccountId
                                where iReviseId={6}
                                and A.iStatus <>5 and P.iStatus<>5", strTag1Val, strTag2Val, strTag3Val, strTag1Name, strTag2Name, strTag3Name, iReviseId);
            dbCmd = m_objDB.GetSqlStringCommand(strSQLCommand);
            IDataReader drd = m_objDB.ExecuteReader(dbCmd);
            List<ReviseBudgetDetails> reviseBudgetBody = new List<ReviseBudgetDetails>();
            ReviseBudgetDetails transferBudgetbody = null;
           

            // dRow counts the rows read so far, and its parity decides whether a row is a From row
            // or a To row.
            int dRow = 0;
            while (drd.Read())
            {
                // Rows are paired by position. Even rows (0, 2, 4…) start a new body and fill its
                // From side. Each odd row fills the To side of that same body. The reader must
                // return each From row directly before its To row, which is the order
                // ReSaveTransferBudgetDetails inserts them in. Each body is added to the list once,
                // when its From row is read.
                if (dRow % 2 == 0)
                {
                    transferBudgetbody = new ReviseBudgetDetails();
                    TransferBudget transferBudgetFrom = new TransferBudget();
                    // The From side takes its BudgetConfirmId from the row's own iBudgetConfirmId
                    // column.
                    transferBudgetFrom.BudgetConfirmId = Convert.ToInt32(drd["iBudgetConfirmId"]);
                    transferBudgetFrom.AccountId = Convert.ToInt32(drd["iAccountId"]);
                    transferBudgetFrom.Account = Convert.ToString(drd["Account"]);
                    transferBudgetFrom.Product = Convert.ToString(drd["Product"]);
                    transferBudgetFrom.ProductId = Convert.ToInt32(drd["iProductId"]);
                    transferBudgetFrom.Tag1 = Convert.ToInt32(drd["iTag1"]);
                    transferBudgetFrom.Tag1Name = Convert.ToString(drd["Tag1Name"]);
                    transferBudgetFrom.Tag2 = Convert.ToInt32(drd["iTag2"]);
                    transferBudgetFrom.Tag2Name = Convert.ToString(drd["Tag2Name"]);
                    transferBudgetFrom.Tag3 = Convert.ToInt32(drd["iTag3"]);
                    transferBudgetFrom.Tag3Name = Convert.ToString(drd["Tag3Name"]);
                    transferBudgetFrom.Quantity = Convert.ToDecimal(drd["fQuantity"]);
                    transferBudgetFrom.BudgetValue = Convert.ToDecimal(drd["fValue"]);
                    transferBudgetbody.TransferBudgetFrom = transferBudgetFrom;
                    // Adding the body as soon as its From row is read lets the next row complete
                    // it in place.
                    reviseBudgetBody.Add(transferBudgetbody);
                }
                else
                {
                   
                    TransferBudget transferBudgetTo = new TransferBudget();
                    transferBudgetTo.BudgetConfirmId = Convert.ToInt32(drd["iMainBudgetConfirmId"]);
                    transferBudgetTo.AccountId = Convert.ToInt32(drd["iAccountId"]);
                    transferBudgetTo.Account = Convert.ToString(drd["Account"]);
                    transferBudgetTo.Product = Convert.ToString(drd["Product"]);
                    transferBudgetTo.ProductId = Convert.ToInt32(drd["iProductId"]);
                    transferBudgetTo.Tag1 = Convert.ToInt32(drd["iTag1"]);
                    transferBudgetTo.Tag1Name = Convert.ToString(drd["Tag1Name"]);
                    transferBudgetTo.Tag2 = Convert.ToInt32(drd["iTag2"]);
                    transferBudgetTo.Tag2Name = Convert.ToString(drd["Tag2Name"]);
                    transferBudgetTo.Tag3 = Convert.ToInt32(drd["iTag3"]);
                    transferBudgetTo.Tag3Name = Convert.ToString(drd["Tag3Name"]);
                    transferBudgetTo.Quantity = Convert.ToDecimal(drd["fQuantity"]);
                    transferBudgetTo.BudgetValue = Convert.ToDecimal(drd["fValue"]);
                    // The To side is attached to the body created on the previous row, which is
                    // already in the list, so no second Add is needed.
                    transferBudgetbody.TransferBudgetTo = transferBudgetTo;
                } 
                dRow += 1;
            }
            // With an odd number of rows, the last body keeps TransferBudgetTo as null; with no
            // rows at all, the list is empty.
            drd.Close();
            return reviseBudgetBody;
        }
        /// <summary>
        /// Saves a new transfer in one transaction held in m_Trans. It checks for pending details,
        /// inserts one header, then saves the pair details, the optional split rows and the
        /// optional files. It returns true only when the details were saved and strError stayed
        /// blank. On success strError holds "Data Saved Successfully.", so callers must test the
        /// return value, not strError, to see whether the save worked. iReviseId returns the new
        /// header id.
        /// </summary>
        public bool SaveTransferBudget(int iCompanyId, int iReviseNo, ReviseBudget objReviseBudget, List<TBSplitBudget> lstTBSplitBudget, BudgetSplitType eBudgetFromSplitType, BudgetSplitType eBudgetToSplitType,List<BudgetFileDetails> lstBudgetFileDetails, ref int iReviseId, ref string strError)
        {
            if (m_objDB == null)
            {
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            // m_strPlanName is a class field, so the plan name stays set on the instance after
            // this call, whatever the outcome.
            m_strPlanName = objReviseBudget.PlanName;
            DbCommand dbCmd = null;
            string strSqlCmd = string.Empty;
            bool bRet = false;
            bool bAllSaved = false;
            List<int> lstBudgetFromIds = new List<int>();
            List<int> lstBudgetToIds = new List<int>();
            int iTranId = 0;
            // RecordId starts at 0 because the header does not exist yet; the finally block sets
            // it to iReviseId.
            if (bAuditLog)
            {
                objUtilities = new Utilities();
                objSecurityLog = new SecurityLog();
                objSecurityLog.ActionId = LogActions.Add;
                objSecurityLog.ActionType = AuditActionType.Add;
                objSecurityLog.ModuleId = MenuTypes.TransferBudget;
                objSecurityLog.RecordId = 0;
                objSecurityLog.ScreenId = 4;
                objSecurityLog.LogId = iLogId;
                objSecurityLog.Source = iActionSource;
                iTranId = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iTranId, m_objCalType);
            }
            try
            {
                // The connection is stored both in the using variable and in the m_dbCon field;
                // the using disposes it on every exit, including the early returns inside the
                // block.
                using (DbConnection con = m_dbCon = m_objDB.CreateConnection())
                {
                    if (objReviseBudget != null)
                    {
                        m_dbCon.Open();
                        // The ExecuteScalar calls below pass m_Trans, and m_Trans is passed by ref
                        // to the split save, so those writes commit or roll back together.
                        m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);

                        #region Transfer Budget
                        int iType = Convert.ToInt16(ReviseBudgetType.TransferBudget);
                        int iStatus = 0;
                        // Joins the From-side confirm ids into an IN list; bodies whose From ids
                        // are 12 and 15 give "12,15".
                        string strBudgetCondition=string.Join(",", objReviseBudget.lstTransferBudgetBody.Select(p => p.TransferBudgetFrom.BudgetConfirmId.ToString()).ToArray());
                      
                        // Looks for a detail row with iStatus 0 on any of those confirm lines and
                        // takes the highest iReviseNo among them. A null result converts to 0,
                        // which means nothing is pending and the save goes on.
                        strSqlCmd = string.Format(@"select top 1 (iReviseNo) from mCore_ReviseBudget_Details 
                                    join mCore_ReviseBudget on mCore_ReviseBudget.iReviseId = mCore_ReviseBudget_Details.iReviseId
                                    where iBudgetConfirmId  in ({0}) and mCore_ReviseBudget_Details.iStatus =0
                                    order by iReviseNo desc", strBudgetCondition);
                        dbCmd = m_objDB.GetSqlStringCommand(strSqlCmd);
                        int iRevNo = Convert.ToInt32(m_objDB.ExecuteScalar(dbCmd, m_Trans));
                        // This return happens before any insert in this call.
                        if (iRevNo > 0)
                        {
                            strError =string.Format( "cannot save revision is in pending state with ReviseNo ={0}",iRevNo);
                            return false;
                        }
                        // The revise number stored on the header comes from GetMaxRevisioNo for
                        // this budget.
                        iReviseNo = GetMaxRevisioNo(iCompanyId, objReviseBudget.BudgetId, ref strError);
                        // The new header id is read back through isnull(@@Identity,0), so
                        // iReviseId is 0 if no identity value is produced.
                        strSqlCmd = @"insert into mCore_ReviseBudget(iReviseNo,iType,iStatus,iCreatedby,iCreatedDate,sRemarks)
                                    values (@Param0,@Param1,@Param2,@Param3,@Param4,@Param5)
                                    select isnull(@@Identity,0) iReviseId ";
                        dbCmd = m_objDB.GetSqlStringCommand(strSqlCmd);
                        m_objDB.AddInParameter(dbCmd, "@Param0", DbType.Int32, iReviseNo);
                        m_objDB.AddInParameter(dbCmd, "@Param1", DbType.Int16, iType);
                        m_objDB.AddInParameter(dbCmd, "@Param2", DbType.Int32, iStatus);
                        m_objDB.AddInParameter(dbCmd, "@Param3", DbType.Int32, objReviseBudget.CreatedBy);
                        // The LastUpdateDate of the object is stored as the header's iCreatedDate.
                        m_objDB.AddInParameter(dbCmd, "@Param4", DbType.Int32, objReviseBudget.LastUpdateDate);
                        // A null Narration is stored as an empty string, not as NULL.
                        m_objDB.AddInParameter(dbCmd, "@Param5", DbType.String, objReviseBudget.Narration == null ? "" : objReviseBudget.Narration);
                        iReviseId = Convert.ToInt32(m_objDB.ExecuteScalar(dbCmd, m_Trans));
                        // With an empty body list bRet stays false, so the header inserted above
                        // is rolled back and the method returns false.
                        if (objReviseBudget.lstTransferBudgetBody?.Count > 0)
                        {
                            // iReviseId, bAllSaved and the two id lists go in by ref; whatever
                            // SaveTransferBudgetDetails leaves in the id lists is what the split
                            // save below receives.
                            bRet = SaveTransferBudgetDetails(iCompanyId, objReviseBudget.PlanName, objReviseBudget.Version, objReviseBudget.BudgetId, ref iReviseId, iReviseNo, iStatus, ref bAllSaved, objReviseBudget.lstTransferBudgetBody, lstTBSplitBudget, eBudgetFromSplitType, eBudgetToSplitType, ref lstBudgetFromIds, ref lstBudgetToIds, ref strError);
                        }
                        #endregion

                    }
                    if (bRet)
                    {
                        // Split rows are saved only when both the From and To split types differ
                        // from Normal; if either side is Normal, they are skipped entirely.
                        if (eBudgetFromSplitType != BudgetSplitType.Normal && eBudgetToSplitType != BudgetSplitType.Normal)
                        {
                            //Budget From Account and Split
                            SaveTransferBudget_SplitDetails(iCompanyId, lstTBSplitBudget, eBudgetFromSplitType, eBudgetToSplitType, lstBudgetFromIds, lstBudgetToIds, ref m_Trans, ref strError);
                        }
                        // File details are saved against the new iReviseId, and only when the list
                        // is not empty.
                        if (lstBudgetFileDetails != null && lstBudgetFileDetails.Count > 0)
                        {
                            SaveTransferBudgetFileDetails(iCompanyId, iReviseId, ReviseBudgetType.TransferBudget, lstBudgetFileDetails, ref strError);
                        }
                        // Any message left in strError by the calls above rolls back the whole
                        // save, including the header.
                        if (strError.Trim() != "")
                        {
                            m_Trans.Rollback();
                            return false;
                        }
                        strError = "Data Saved Successfully.";
                        // The success text is set before Commit; if Commit throws, the catch
                        // replaces it with the exception message.
                        m_Trans.Commit();
                    }
                    else
                    {
                        m_Trans.Rollback();
                        return false;
                    };
                }
                // bRet can be true here only after the commit has run.
                return bRet;
            }
            catch (Exception Ex)
            {
                strError = Ex.Message;
                // The Connection check skips Rollback when the transaction has already been
                // committed or rolled back, because its Connection is then null.
                if (m_Trans != null && m_Trans.Connection != null)
                {
                    m_Trans.Rollback();
                }
                return false;

            }
            finally
            {
                if (bAuditLog)
                {
                    objSecurityLog.ActionType = AuditActionType.Fetch;
                    // The closing audit entry records iReviseId, which still holds the caller's
                    // value if the method left before the header insert.
                    objSecurityLog.RecordId = iReviseId;
                    objSecurityLog.Result = -1;
                    iTranId = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iTranId, m_objCalType);
                }
            }
        }
        /// <summary>
        /// Writes the pairs of lstTransferBudgetBody under the existing header iReviseId, each as a
        /// From row and then a To row. Each pair then either goes through budget authorization or
        /// updates its confirm lines directly. All of this runs in one new transaction in m_Trans,
        /// which commits only if strError is still empty after the last pair.
        /// LoadTransferBudgetDetails relies on this insert order when it pairs rows by position.
        /// </summary>
        public bool ReSaveTransferBudgetDetails(int iCompanyId,string PlanName,string Version,int iBudgetId,int iReviseId, List<ReviseBudgetDetails> lstTransferBudgetBody, ref string strError)
        {
            if (m_objDB == null)
            {
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand dbCmd = null;
            string strSqlCmd = string.Empty;
            // These hold the ids of the From and To rows of the current pair; both must be
            // positive for the pair to go on to authorization or a status update.
            int iTransferBudget = 0;
            int iTransferBudgetTo = 0;
            int iStatus = 0;
            // Both rows of every pair are inserted with iStatus set to this value.
            int PendingStages = 0;
            int iType = Convert.ToInt16(ReviseBudgetType.TransferBudget);
            // The remarks text is built once and passed to GetBudgetAuthorization for every pair.
            string strRemarks = "Transfer Budget Authorization --> Plan Name: " + PlanName + " and Revision No: " + Version ?? "";
            try
            {
                using (DbConnection con = m_dbCon = m_objDB.CreateConnection())
                {
                    m_dbCon.Open();
                    m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);
                    // strError is cleared first because the authorization test in the loop and the
                    // rollback test after it both treat any non-empty text as an error.
                    strError = string.Empty;
                    // The authorization setup is read once for the whole list; a null or empty
                    // result sends every pair down the direct-update path.
                    List<AuthorizationDetails> lstAuthorizationDetails = GetBudgetAuthDetails(iCompanyId, BudgetScreenType.AddEditReviseBudget, ref strError);
                    // These two messages only mean that no authorization is set up; the pairs are
                    // then updated directly below, so they are not errors of this save.
                    if (strError == "Authorization not found" || strError == "Authorization Details not found")
                    {
                        strError = string.Empty;
                    }
                    // Pairs are handled in list order; an exception in any step jumps to the
                    // catch, which rolls back every pair written so far.
                    for (int i = 0; i < lstTransferBudgetBody.Count; i++)
                    {
                        #region From
                        // The From row is inserted with iMainBudgetConfirmId 0.
                        TransferBudget objTransferBudget = lstTransferBudgetBody[i].TransferBudgetFrom;
                        strSqlCmd = @"insert into mCore_ReviseBudget_Details (iReviseId,iBudgetConfirmId,iAccountId,iProductId,iTag1,iTag2,iTag3,fQuantity,fValue,iStatus,iMainBudgetConfirmId)
                                    values (@Param0,@Param1,@Param2,@Param3,@Param4,@Param5,@Param6,@Param7,@Param8,@Param9,@Param10)
                                    select isnull(@@Identity,0) iReviseDetailId ";
                        dbCmd = m_objDB.GetSqlStringCommand(strSqlCmd);
                        m_objDB.AddInParameter(dbCmd, "@Param0", DbType.Int32, iReviseId);
                        m_objDB.AddInParameter(dbCmd, "@Param1", DbType.Int32, objTransferBudget.BudgetConfirmId);
                        m_objDB.AddInParameter(dbCmd, "@Param2", DbType.Int32, objTransferBudget.AccountId);
                        m_objDB.AddInParameter(dbCmd, "@Param3", DbType.Int32, objTransferBudget.ProductId);
                        m_objDB.AddInParameter(dbCmd, "@Param4", DbType.Int32, objTransferBudget.Tag1);
                        m_objDB.AddInParameter(dbCmd, "@Param5", DbType.Int32, objTransferBudget.Tag2);
                        m_objDB.AddInParameter(dbCmd, "@Param6", DbType.Int32, objTransferBudget.Tag3);
                        m_objDB.AddInParameter(dbCmd, "@Param7", DbType.Decimal, objTransferBudget.Quantity);
                        m_objDB.AddInParameter(dbCmd, "@Param8", DbType.Decimal, objTransferBudget.BudgetValue);
                        m_objDB.AddInParameter(dbCmd, "@Param9", DbType.Int32, PendingStages);
                        m_objDB.AddInParameter(dbCmd, "@Param10", DbType.Int32, 0);
                        iTransferBudget = Convert.ToInt32(m_objDB.ExecuteScalar(dbCmd, m_Trans));
                        #endregion
                        #region To
                        // The To row stores the From side's BudgetConfirmId in
                        // iMainBudgetConfirmId, so each To row carries the confirm id of its From
                        // row.
                        TransferBudget objTransferBudgetTo = lstTransferBudgetBody[i].TransferBudgetTo;
                        strSqlCmd = @"insert into mCore_ReviseBudget_Details (iReviseId,iBudgetConfirmId,iAccountId,iProductId,iTag1,iTag2,iTag3,fQuantity,fValue,iStatus,iMainBudgetConfirmId)
                                    values (@Param0,@Param1,@Param2,@Param3,@Param4,@Param5,@Param6,@Param7,@Param8,@Param9,@Param10)
                                    select isnull(@@Identity,0) iReviseDetailId ";
                        dbCmd = m_objDB.GetSqlStringCommand(strSqlCmd);
                        m_objDB.AddInParameter(dbCmd, "@Param0", DbType.Int32, iReviseId);
                        m_objDB.AddInParameter(dbCmd, "@Param1", DbType.Int32, objTransferBudgetTo.BudgetConfirmId);
                        m_objDB.AddInParameter(dbCmd, "@Param2", DbType.Int32, objTransferBudgetTo.AccountId);
                        m_objDB.AddInParameter(dbCmd, "@Param3", DbType.Int32, objTransferBudgetTo.ProductId);
                        m_objDB.AddInParameter(dbCmd, "@Param4", DbType.Int32, objTransferBudgetTo.Tag1);
                        m_objDB.AddInParameter(dbCmd, "@Param5", DbType.Int32, objTransferBudgetTo.Tag2);
                        m_objDB.AddInParameter(dbCmd, "@Param6", DbType.Int32, objTransferBudgetTo.Tag3);
                        m_objDB.AddInParameter(dbCmd, "@Param7", DbType.Decimal, objTransferBudgetTo.Quantity);
                        m_objDB.AddInParameter(dbCmd, "@Param8", DbType.Decimal, objTransferBudgetTo.BudgetValue);
                        m_objDB.AddInParameter(dbCmd, "@Param9", DbType.Int32, PendingStages);
                        m_objDB.AddInParameter(dbCmd, "@Param10", DbType.Int32, objTransferBudget.BudgetConfirmId);
                        iTransferBudgetTo = Convert.ToInt32(m_objDB.ExecuteScalar(dbCmd, m_Trans));
                        #endregion
                        if (iTransferBudget > 0 && iTransferBudgetTo > 0)
                        {
                            // Once any earlier step has set strError, the remaining pairs skip the
                            // authorization path, and the whole save is rolled back after the loop.
                            if (lstAuthorizationDetails != null && lstAuthorizationDetails.Count > 0 && strError.Length == 0)
                            {
                                if (iBudgetId > 0 && objTransferBudget != null)
                                {
                                    // bLastRow is a class field; this method only ever sets it to
                                    // true, and only when the last pair reaches this point.
                                    if (i == lstTransferBudgetBody.Count - 1)
                                    {
                                        bLastRow = true;
                                    }
                                    // The authorization request carries the header id and the From
                                    // row's detail id; GetBudgetAuthorization receives the open
                                    // transaction, iStatus and strError by ref.
                                    BudgetAuth objBudgetAuth = new BudgetAuth();
                                    objBudgetAuth.RevisonReviseId = iReviseId;
                                    objBudgetAuth.DetailId = iTransferBudget;
                                    objBudgetAuth.Status = 0;
                                    objBudgetAuth.BudgetType = true;
                                    objBudgetAuth.ScreenType = ReviseBudgetType.TransferBudget;
                                    GetBudgetAuthorization(iCompanyId, objBudgetAuth, ref m_Trans, ref iStatus, ref strError,strRemarks,iType);

                                    // bChkAuth is a class field that this method does not set;
                                    // when it is true after the authorization call, both sides get
                                    // the same status update as on the direct path.
                                    if (bChkAuth)
                                    {
                                        // A side whose BudgetConfirmId is 0 or less gets no status
                                        // update.
                                        if (objTransferBudget.BudgetConfirmId > 0)
                                        {
                                            UpdateReviseBudgetStatus(iCompanyId, iReviseId, objTransferBudget, ref strError);
                                        }
                                        if (objTransferBudgetTo.BudgetConfirmId > 0)
                                        {
                                            UpdateReviseBudgetStatus(iCompanyId, iReviseId, objTransferBudgetTo, ref strError);
                                        }
                                    }
                                }
                                else
                                {
                                    // With authorization configured, a non-positive iBudgetId
                                    // stops the whole save, and the rollback also discards the
                                    // pairs already written.
                                    strError = "Can not find budget for authorization";
                                    m_Trans.Rollback();
                                    return false;
                                }
                            }
                            else
                            {
                                // Without an authorization setup, each side with a positive
                                // confirm id is updated straight away inside the same transaction.
                                if (objTransferBudget.BudgetConfirmId > 0)
                                {
                                    UpdateReviseBudgetStatus(iCompanyId, iReviseId, objTransferBudget, ref strError);
                                }
                                if (objTransferBudgetTo.BudgetConfirmId > 0)
                                {
                                    UpdateReviseBudgetStatus(iCompanyId, iReviseId, objTransferBudgetTo, ref strError);
                                }
                            }
                        }

                    }

                    // A single message from any pair's authorization or status update undoes every
                    // pair, not just the failing one.
                    if (!string.IsNullOrEmpty(strError))
                    {
                        m_Trans.Rollback();
                        return false;
                    }
                    m_Trans.Commit();
                }
                // true is returned only after Commit has run.
                return true;
            }
            catch (Exception Ex)
            {
                // Rolls back only while the transaction still has a connection, that is, before it
                // has been committed or rolled back.
                if (m_Trans != null && m_Trans.Connection != null)
                {
                    m_Trans.Rollback();
                }
                // Here strError is set after the rollback, so the caller sees the exception text,
                // not any earlier message.
                strError = Ex.Message;
                return false;
            }
        }
        #endregion

    }
}
