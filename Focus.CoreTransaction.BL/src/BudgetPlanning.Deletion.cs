  /*
   * Deletes budget-plan data and advance budget-usage rows, and reads a pending authorised budget
   * amount. The deletions work child-first and locate child rows through their parent rows. The
   * deletion methods and GetPendingBudget all go through the class-level objDB. Each public delete
   * method first assigns objDB for the company. DeleteAdvBudget takes the database and transaction
   * from its caller and leaves commit or rollback to that caller.
   */
  using System;
  using System.Data;
  using System.Data.Common;
  using Focus.Common.DataStructs;
  using Focus.Common.BL;
  using Focus.Masters.DataStructs;
  using Focus.CoreMasters.DataStructs;
  using Focus.Masters.BL;
  using Focus.Transactions.DataStructs;
  using Focus.CoreTransaction.DataStructs;
  using Microsoft.Practices.EnterpriseLibrary.Data;
  using System.Text;
  using Focus.CoreMasters.BL;
  using Focus.DatabaseFactory;



  namespace Focus.CoreTransaction.BL
  {
      public partial class BudgetPlanning : IBudgetPlanning
      {
          /// <summary>
          /// Removes a whole plan with every revision and detail row, returning true on success and
          /// false if any exception is raised.
          /// </summary>
          public bool DeleteBudgetPlan(int iBudgetPlanId, int iCompanyId)
          {
              // Stores the company's database in the shared objDB field, which GetPendingBudget
              // later reads without setting it itself.
              objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
              using (DbConnection con = objDB.CreateConnection())
              {

                  con.Open();
                  try
                  {
                      DbCommand objCmd;
                      StringBuilder strQuery = new StringBuilder();

                      // The statements run as one batch in child-first order. Monthly and weekly
                      // rows are found through tCore_BPTypeDetails, and those are found through
                      // tCore_BudgetRevision. Deleting a parent table earlier would make the later
                      // subqueries match nothing and leave child rows behind.
                      strQuery.Append(string.Format("Delete from tCore_BPMonthlyDetails where iBPDetailsId in (select iBPDetailsId from tCore_BPTypeDetails where iRevisionId in (select iRevisionId from  tCore_BudgetRevision where iBudgetPlanId = {0}) ) ;", iBudgetPlanId));
                      strQuery.Append(string.Format("Delete from tCore_BPWeeklyDetails where iBPDetailsId in (select iBPDetailsId from tCore_BPTypeDetails where iRevisionId in (select iRevisionId from  tCore_BudgetRevision where iBudgetPlanId = {0}) ) ;", iBudgetPlanId));
                      strQuery.Append(string.Format("Delete from tCore_BPTypeDetails where iRevisionId in (select iRevisionId from  tCore_BudgetRevision where iBudgetPlanId = {0}) ;", iBudgetPlanId));
                      strQuery.Append(string.Format("Delete from tCore_BudgetRevision where iBudgetPlanId ={0} ;", iBudgetPlanId));
                      strQuery.Append(string.Format("Delete from tCore_BudgetPlanning  where iBudgetPlanId={0} ;", iBudgetPlanId));
                      objCmd = objDB.GetSqlStringCommand(strQuery.ToString());

                      objDB.ExecuteNonQuery(objCmd);
                      return true;
                  }
                  catch (System.Data.SqlClient.SqlException ex)
                  {

                      string str = ex.ToString();
                      return false;
                  }
                  catch (Exception E)
                  {
                      string str = E.ToString();
                      return false;
                  }
                  finally
                  {
                      con.Close();
                  }
              }

          }
          /// <summary>
          /// Removes one revision and its detail rows, and removes the plan itself only when no
          /// revision is left. Returns false with the exception message in strErrorMsg on failure.
          /// </summary>
          public bool DeleteBudgetPlanByRevisionId(int iBudgetPlanId, int iRevisionId, int iCompanyId, ref string strErrorMsg)
          {
              objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
              DbTransaction dbTrans = null;
              using (DbConnection con = objDB.CreateConnection())
              {
                  try
                  {
                      con.Open();
                      // Both statement batches below share this transaction, so the revision
                      // delete and the conditional plan delete commit or roll back together.
                      dbTrans = con.BeginTransaction(IsolationLevel.ReadUncommitted);
                      StringBuilder strQuery = new StringBuilder();

                      // Same child-first order as DeleteBudgetPlan, but limited to the single
                      // revision.
                      strQuery.Append(string.Format("Delete from tCore_BPMonthlyDetails where iBPDetailsId in  (select iBPDetailsId from tCore_BPTypeDetails where iRevisionId = {0}) ;", iRevisionId));
                      strQuery.Append(string.Format("Delete from tCore_BPWeeklyDetails where iBPDetailsId in (select iBPDetailsId from tCore_BPTypeDetails where iRevisionId = {0}) ;", iRevisionId));
                      strQuery.Append(string.Format("Delete from tCore_BPTypeDetails where iRevisionId = {0} ;", iRevisionId));
                      strQuery.Append(string.Format("Delete from tCore_BudgetRevision where iRevisionId={0} ;", iRevisionId));

                      string strRetValue = Convert.ToString(objDB.ExecuteNonQuery(dbTrans, CommandType.Text, strQuery.ToString()));
                      // Runs after the revision delete inside the same transaction, so the
                      // existence check already sees the removed revision. Example: plan 5 with
                      // revisions 10 and 11; deleting 10 keeps the plan, and a later delete of 11
                      // also removes plan 5.
                      string strPlan = string.Format(@"
                    if not exists(select iRevisionId from tCore_BudgetRevision where iBudgetPlanId ={0})
                    begin
                        Delete from tCore_BudgetPlanning  where iBudgetPlanId={0}
                    end", iBudgetPlanId);
                      objDB.ExecuteNonQuery(dbTrans, CommandType.Text, strPlan);

                      dbTrans.Commit();
                      return true;

                  }
                  catch (Exception E)
                  {
                      // dbTrans is still null if opening the connection failed, so rollback is
                      // attempted only once a transaction exists.
                      if (dbTrans != null)
                          dbTrans.Rollback();
                      strErrorMsg = E.Message;
                      return false;
                  }
              }

          }

          /// <summary>
          /// Returns the value of a matching budget line that is still awaiting authorisation, and
          /// gives its quantity through dQty. Both are 0 when nothing matches.
          /// </summary>
          private decimal GetPendingBudget(int iAccountId, int iProductId, int iTag1Id, int iTag2Id, int iTag3Id, int iDate, out decimal dQty)
          {
              decimal decAmt = 0;
              dQty = 0;
              // Only authorisation users with status 0 on a non-zero budget type count. A line
              // matches the product itself or product 0. Example: iProductId 42 accepts lines with
              // product 42 or 0. The date must fall inside the budget's validity range.
              string strQuery = string.Format(@" Select top 1 b.fValue,b.fQuantity   
                                                From   ( 
			                                                Select  distinct iDetailId ReviseBudgetDetailId   ,iRevisonReviseId RevisionId   
			                                                From    tCore_BudgetAuth a with (readuncommitted)  Join 
                                                                    tCore_BudgetAuthUser b with (readuncommitted) on a.iAuthId =b.iAuthId
                                                            where   bBudgetTypeId <> 0  and b.iStatus =0
	                                                   ) Auth Join 
                                                         mCore_ReviseBudget_Details b with (readuncommitted) on b.iReviseDetailId  = Auth.ReviseBudgetDetailId  Join
		                                                 mCore_ConfirmedBudget_Details c with (readuncommitted) on c.iBudgetConfirmId = b.iBudgetConfirmId Join
		                                                 mCore_Budget_Revisions d with (readuncommitted) On d.iRevisionId  = c.iRevisionId Join
		                                                 mCore_Budget e on e.iBudgetId = d.iBudgetId
                                                Where  b.iAccountId = {0} and b.iProductId in ({1},0) and b.iTag1 = {2} and b.iTag2 = {3} and b.iTag3 = {4} and 
                                                       {5} between e.iValidFrom and e.iValidTo ", iAccountId, iProductId, iTag1Id, iTag2Id, iTag3Id, iDate);
              DbCommand objCmd = objDB.GetSqlStringCommand(strQuery);
              if (bWriteQuery)
                  FConvert.LogFile("BudgetQuery.log", string.Format("{0} - {1} ", "Pending Budget-", strQuery));
              IDataReader idr = objDB.ExecuteReader(objCmd);

              // With top 1 the loop sees at most one row, so the values come from that single row
              // or stay 0.
              while (idr.Read())
              {
                  decAmt = Convert.ToDecimal(idr["fValue"]);
                  dQty = Convert.ToDecimal(idr["fQuantity"]);
              }
              idr.Close();
              return decAmt;
          }
          /// <summary>
          /// Deletes the budget-usage rows of the given transactions from the year-specific table
          /// chosen by objBudgetCheckingType. Returns false on any exception and leaves the
          /// caller's transaction for the caller to roll back.
          /// </summary>
          public bool DeleteAdvBudget(long[] arrTransId, BudgetCheckingType objBudgetCheckingType, ref Database objDB, ref DbTransaction objTrans, int iCompanyId)
          {
              string strQry = "";
              // The year id is appended to the table names. Example: year 3 targets
              // tCore_CommittedBudget_3.
              int iYearId = FConvert.GetYearId(iCompanyId);

              // When the caller passes no database, one is fetched and handed back through the ref
              // parameter, so later calls can reuse it.
              if (objDB == null)
              {
                  objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
              }
              try
              {
                  for (int i = 0; i < arrTransId.Length; i++)
                  {
                      if (objBudgetCheckingType == BudgetCheckingType.PreCommittedBudget)
                      {
                          strQry = string.Format("delete from tCore_PreCommittedBudget_{0}  where iTransId ={1}", iYearId, arrTransId[i]);
                      }
                      else if (objBudgetCheckingType == BudgetCheckingType.CommittedBudget)
                      {
                          // Removes the committed row, then re-sums the committed rows still
                          // linked to the same pre-committed base. The totals go into dQtyUsed and
                          // dAmtUsed of that base, each capped at the base's own figure. Example:
                          // base dQty 10 with remaining sum 12 stores 10; remaining sum 4 stores
                          // 4; no rows left stores 0 through IsNull. The amount cap compares
                          // absolute values, so negative amounts are capped too.
                          strQry = string.Format(@" Declare @iBaseTransId bigint=0,@Qty decimal(18,8)=0,@Amount decimal(18,8)=0
                                                    select @iBaseTransId=iBaseTransId   from tCore_CommittedBudget_{0} with (readuncommitted)  where iTransId = {1}
                                                    delete from tCore_CommittedBudget_{0} where iTransId = {1}
                                                    select @Qty= IsNull(sum(dQty),0), @Amount= IsNull(sum(dAmt),0)  from tCore_CommittedBudget_{0} with (readuncommitted)  
                                                    where iBaseTransId=@iBaseTransId
                                                    update tCore_PreCommittedBudget_{0} set dQtyUsed = Case When @Qty > dQty then dQty else @Qty end  ,
                                                           dAmtUsed = Case When abs(@Amount) > abs(dAmt) then dAmt else @Amount end  
                                                    where iTransId= @iBaseTransId ", iYearId, arrTransId[i]);
                      }
                      else if (objBudgetCheckingType == BudgetCheckingType.SpentBudget)
                      {
                          // Same recalculation one level up. The spent row is removed and the
                          // usage of its committed base row is rebuilt from the spent rows that
                          // remain.
                          strQry = string.Format(@" Declare @iBaseTransId bigint=0,@Qty decimal(18,8)=0,@Amount decimal(18,8)=0
                                                    select @iBaseTransId=iBaseTransId   from tCore_SpentBudget_{0} with (readuncommitted)  where iTransId = {1}
                                                    delete from tCore_SpentBudget_{0} where iTransId = {1}
                                                    select @Qty= IsNull(sum(dQty),0), @Amount= IsNull(sum(dAmt),0)  from tCore_SpentBudget_{0} with (readuncommitted)  
                                                    where iBaseTransId=@iBaseTransId
                                                    update tCore_CommittedBudget_{0} set dQtyUsed = Case When @Qty > dQty then dQty else @Qty end  ,
                                                           dAmtUsed = Case When abs(@Amount) > abs(dAmt) then dAmt else @Amount end  
                                                    where iTransId= @iBaseTransId ", iYearId, arrTransId[i]);
                      }
                      else if (objBudgetCheckingType == BudgetCheckingType.ReturnBudget)
                      {
                          strQry = string.Format("delete from tCore_ReturnBudget_{0} where iTransId = {1}", iYearId, arrTransId[i]);
                      }
                      if (bWriteQuery)
                          FConvert.LogFile("BudgetQuery.log", string.Format("{0} - {1} ", "Delete Budget-", strQry));
                      DbCommand objCmd = objDB.GetSqlStringCommand(strQry);
                      // The count passes through the caller's transaction, and for the
                      // multi-statement batches it is the rows affected by the whole batch.
                      int iValue = Convert.ToInt32(objDB.ExecuteNonQuery(objCmd, objTrans));
                      if (objBudgetCheckingType == BudgetCheckingType.SpentBudget)
                      {
                          // When a spent-budget batch reports no affected rows, the same
                          // transaction id is tried in the return-budget table instead.
                          if (iValue <= 0)
                          {
                              strQry = string.Format("delete from tCore_ReturnBudget_{0} where iTransId = {1}", iYearId, arrTransId[i]);

                              objCmd = objDB.GetSqlStringCommand(strQry);

                              iValue = Convert.ToInt32(objDB.ExecuteNonQuery(objCmd, objTrans));
                          }
                      }
                  }
                  // Reached only after every id in arrTransId has been processed. An empty array
                  // returns true without touching the database.
                  return true;
              }
              catch (Exception)
              {
                  return false;
              }
          }
      }
  }
