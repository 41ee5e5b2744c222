/*
 * Saves a budget plan with its revisions, detail rows and monthly and weekly split values inside
 * one database transaction, then commits it or rolls it back. SaveBudgetPlan opens the connection
 * and keeps the transaction in the objTrans field. The private helpers read objDB and objTrans
 * from the class, so they must run only while SaveBudgetPlan holds that transaction open. A new
 * plan (id zero or less) inserts every row and resolves budget tags and account names by name; an
 * existing plan updates the plan text and its revisions, and updates, deletes or inserts each
 * detail according to its ids. For every detail it writes, SaveBPMonthlyAndWeeklyBudget adds the
 * split rows, and the fields iMasterId, iSplitType and InvalidAcc carry values from one step to
 * the next.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Focus.Common;
using Focus.Common.BL;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using global::Focus.DatabaseFactory;
using Microsoft.Practices.EnterpriseLibrary.Data;

#endregion Using Directives

namespace Focus.CoreTransaction.BL
{
    public partial class BudgetPlanning : IBudgetPlanning
    {
        /// <summary>
        /// Returns true only after a commit. On false, iErrorNo is -1 when another active revision
        /// clashes, 3 when an account name is not found in mCore_Account, 4 when a budget tag name
        /// can't be resolved, and 5 when the plan has no revisions; after a caught exception it
        /// keeps the value passed in. StrErrorMessage is set only for codes 3 and 4.
        /// </summary>
        public bool SaveBudgetPlan(BudgetPlan objBudgetPlan, ref int iErrorNo, int iAccountingDate, short iCalId, ref string StrErrorMessage, int iCompanyId)
        {
            // The calendar id is replaced by GetDayOfWeek's result before any use, and this
            // replaced value is what reaches SplitDates and SplitValues later.
            iCalId = GetDayOfWeek(iCalId, iCompanyId);

            // objDB and objTrans are class fields, so every helper called below works on this
            // company's database and on this transaction.
            objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            using (DbConnection objDBConn = objDB.CreateConnection())
            {
                objDBConn.Open();

                // Helpers that pass objTrans take part in this transaction, and a rollback undoes
                // their writes. The preference read, the tag and account lookups and IsActiveNewBP
                // are run without objTrans.
                objTrans = objDBConn.BeginTransaction();

                try
                {
                    // Reads the budget option preference from the current year's preference table.
                    // Its value, iBudgetTagVal, is used below as the master type id for tag
                    // lookups, and 0 skips the master id lookup.
                    string strSql = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};",
                      FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.AccountConfiguration),
                     Convert.ToInt32(Focus.TranSettings.DataStructs.Budgets.BudgetOption));
                    int iBudgetTagVal = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strSql));
                    // A plan id of zero or less means a new plan; any other id takes the update
                    // path.
                    if (objBudgetPlan.BudgetPlanId <= 0)
                    {
                        //Insert
                        string strSqlInsert = @"Insert Into tCore_BudgetPlanning (sPlan) 
                                                                                       Values (@sPlan); Select @@IDENTITY ";
                        objDB.GetSqlStringCommand(strSqlInsert).CommandTimeout = 0;
                        DbCommand cmdPlanInsert = objDB.GetSqlStringCommand(strSqlInsert);
                        objDB.AddInParameter(cmdPlanInsert, "@sPlan", DbType.String, objBudgetPlan.BPlan ?? string.Empty);
                        // @@IDENTITY gives the new plan id. It is written back onto the object so
                        // that the revision inserts below can refer to it.
                        objBudgetPlan.BudgetPlanId = Convert.ToInt32(objDB.ExecuteScalar(cmdPlanInsert, objTrans));

                        //Budget Revision
                        for (int i = 0; i < objBudgetPlan.BRevision.Length; i++)
                        {
                            //To avoid more than one revision enabled at same time
                            if (objBudgetPlan.BRevision.Length > 0 && objBudgetPlan.BRevision[i].Active == true &&
                                    !CheckActiveBudget(0, objBudgetPlan.BRevision[i].RevisionId, objBudgetPlan.BRevision[i].BudgetTagId, objBudgetPlan.BRevision[i].Year,
                                        objBudgetPlan.BRevision[i].Report, FConvert.GetYearId(iCompanyId)))
                            {
                                // Plan id 0 is passed here, so CheckActiveBudget counts active
                                // revisions with the same tag, year flag, report flag and year id,
                                // and a single such row stops the save with code -1.
                                objTrans.Rollback();
                                iErrorNo = -1;
                                return false;
                            }
                            //Account Tag Name
                            for (int j = 0; j < objBudgetPlan.BRevision[i].BPType.Length; j++)
                            {
                                // The batch finds the master table name for master type
                                // iBudgetTagVal in cCore_MasterDef, selects that name, then
                                // queries that table. ExecuteScalar returns the first column of
                                // the first row, which is the selected name and not a row of the
                                // table. When no definition matches, the name is NULL and
                                // Convert.ToString turns it into an empty string.
                                string strSqlMaster = string.Format(
                                    @"Declare @tableName As varchar(50),@qry As nvarchar(Max);
                                                                      set @tableName = (select 'm' + sModule + '_' + sMasterName from cCore_MasterDef where iMasterTypeId ={0}) ;
                                                                      set @qry = N'select * from ' + cast(@tableName as varchar(20)) + N' where sName=@sName';
                                                                      select @tableName;
                                                                      exec sp_executesql @qry, N'@sName nvarchar(max)', @sName", iBudgetTagVal);
                                DbCommand cmdMaster = objDB.GetSqlStringCommand(strSqlMaster);
                                objDB.AddInParameter(cmdMaster, "@sName", DbType.String, objBudgetPlan.BRevision[i].BPType[j].BudgetTagName ?? string.Empty);
                                strSqlMaster = Convert.ToString(objDB.ExecuteScalar(cmdMaster));
                                int iBudgetTagValue = 0;
                                // The tag's master id is looked up only when the preference is
                                // non-zero and a table name came back; otherwise iBudgetTagValue
                                // stays 0.
                                if (iBudgetTagVal != 0 && strSqlMaster != "")
                                {
                                    string sql = "select iMasterId from " + strSqlMaster + " where sName=@sName";
                                    DbCommand cmdTag = objDB.GetSqlStringCommand(sql);
                                    objDB.AddInParameter(cmdTag, "@sName", DbType.String, objBudgetPlan.BRevision[i].BPType[j].BudgetTagName ?? string.Empty);
                                    // A name that matches no row makes ExecuteScalar return null,
                                    // which converts to 0.
                                    iBudgetTagValue = Convert.ToInt16(objDB.ExecuteScalar(cmdTag));
                                }
                                // Only a non-group row with a positive value and no MasterId needs
                                // its account resolved by name. The result goes into the iMasterId
                                // field, which the detail insert further down reads.
                                if (objBudgetPlan.BRevision[i].BPType[j].Value > 0 && !objBudgetPlan.BRevision[i].BPType[j].IsGroup && objBudgetPlan.BRevision[i].BPType[j].MasterId <= 0)
                                {
                                    //Check if the account already present.
                                    string strSqlCheckAccount = "Select iMasterId from mCore_Account where sName=@sName";
                                    DbCommand cmdCheckAccount = objDB.GetSqlStringCommand(strSqlCheckAccount);
                                    objDB.AddInParameter(cmdCheckAccount, "@sName", DbType.String, objBudgetPlan.BRevision[i].BPType[j].Account ?? string.Empty);
                                    iMasterId = Convert.ToInt32(objDB.ExecuteScalar(cmdCheckAccount));
                                    if (iMasterId == 0)
                                    {
                                        // InvalidAcc is a field that is appended to, not reset,
                                        // before it becomes the error message.
                                        InvalidAcc += objBudgetPlan.BRevision[i].BPType[j].Account;
                                        StrErrorMessage = InvalidAcc;
                                        iErrorNo = 3;
                                        objTrans.Rollback();
                                        return false;
                                    }
                                }
                                // The revision row is inserted only while the first type row (j ==
                                // 0) is handled, and later rows reuse the RevisionId stored on the
                                // revision. A revision with no type rows therefore gets no
                                // revision row, yet the plan is still committed.
                                if (iBudgetTagValue == 0 && j == 0)
                                {
                                    // Without a resolved tag master id, the revision is still
                                    // saved under its own BudgetTagId when that id is positive or
                                    // when the preference is zero or less; otherwise the tag name
                                    // is reported with code 4. Example: preference 5, tag name not
                                    // found, BudgetTagId 0 gives code 4.
                                    if (objBudgetPlan.BRevision[i].BudgetTagId > 0 || iBudgetTagVal <= 0)
                                    {
                                        objBudgetPlan.BRevision[i].RevisionId = InsertBudgetRevision(objBudgetPlan.BudgetPlanId, objBudgetPlan.BRevision[i].Revision,
                                            objBudgetPlan.BRevision[i].Year, objBudgetPlan.BRevision[i].Report, objBudgetPlan.BRevision[i].BudgetTagId, objBudgetPlan.BRevision[i].Active, FConvert.GetYearId(iCompanyId));
                                    }
                                    else
                                    {
                                        InvalidAcc += objBudgetPlan.BRevision[i].BPType[j].BudgetTagName;
                                        StrErrorMessage = InvalidAcc;
                                        iErrorNo = 4;
                                        objTrans.Rollback();
                                        return false;
                                    }
                                }
                                else if (iBudgetTagValue > 0 && j == 0)
                                {
                                    // A resolved master id replaces the revision's BudgetTagId in
                                    // the stored row.
                                    objBudgetPlan.BRevision[i].RevisionId = InsertBudgetRevision(objBudgetPlan.BudgetPlanId, objBudgetPlan.BRevision[i].Revision,
                                   objBudgetPlan.BRevision[i].Year, objBudgetPlan.BRevision[i].Report, iBudgetTagValue, objBudgetPlan.BRevision[i].Active, FConvert.GetYearId(iCompanyId));
                                }
                                else if (j == 0)
                                {
                                    // Reached for j == 0 only when iBudgetTagValue is negative.
                                    objBudgetPlan.BRevision[i].RevisionId = InsertBudgetRevision(objBudgetPlan.BudgetPlanId, objBudgetPlan.BRevision[i].Revision,
                                        objBudgetPlan.BRevision[i].Year, objBudgetPlan.BRevision[i].Report, objBudgetPlan.BRevision[i].BudgetTagId, objBudgetPlan.BRevision[i].Active, FConvert.GetYearId(iCompanyId));
                                }
                                // Maps the split type text to the stored code: Yearly is 0,
                                // Monthly is 1, and any other text, Weekly included, is 2. The
                                // result is kept in the iSplitType field.
                                if (objBudgetPlan.BRevision[i].BPType[j].SplitType == "Yearly")
                                    iSplitType = 0;
                                else if (objBudgetPlan.BRevision[i].BPType[j].SplitType == "Monthly")
                                    iSplitType = 1;
                                else
                                    iSplitType = 2;

                                // On a new plan, group rows and rows with a value of zero or less
                                // get neither a detail nor split rows.
                                if (objBudgetPlan.BRevision[i].BPType[j].Value > 0 && !objBudgetPlan.BRevision[i].BPType[j].IsGroup)
                                {
                                    //With out tag Data
                                    if (objBudgetPlan.BRevision[i].BPType[j].MasterId <= 0 && iMasterId > 0)
                                    {
                                        // Uses the account id just looked up by name. Had that
                                        // lookup found nothing, the method would already have
                                        // returned with code 3.
                                        objBudgetPlan.BRevision[i].BPType[j].BudgetPlanDetailsId = InsertBudgetPlanDetails(objBudgetPlan.BRevision[i].RevisionId, iMasterId,
                                           objBudgetPlan.BRevision[i].BPType[j].Value, iSplitType);

                                        // SaveBPMonthlyAndWeeklyBudget reads BudgetPlanDetailsId
                                        // from the row, so the detail id must be assigned first,
                                        // as done on the line above.
                                        SaveBPMonthlyAndWeeklyBudget(objBudgetPlan, i, j, iAccountingDate, iCalId);
                                    }
                                    //With Tag Data
                                    if (objBudgetPlan.BRevision[i].BPType[j].MasterId > 0)
                                    {
                                        // A row that already carries a MasterId is stored against
                                        // it directly. This branch and the one above can't both
                                        // run, because one needs MasterId <= 0 and the other
                                        // MasterId > 0.
                                        objBudgetPlan.BRevision[i].BPType[j].BudgetPlanDetailsId = InsertBudgetPlanDetails(objBudgetPlan.BRevision[i].RevisionId, objBudgetPlan.BRevision[i].BPType[j].MasterId,
                                        objBudgetPlan.BRevision[i].BPType[j].Value, iSplitType);

                                        SaveBPMonthlyAndWeeklyBudget(objBudgetPlan, i, j, iAccountingDate, iCalId);
                                    }
                                }
                            }
                        }
                        // A plan with no revisions is rolled back with code 5, which also removes
                        // the plan row inserted above.
                        if (objBudgetPlan.BRevision.Length != 0)
                        {
                            #region Commit

                            objTrans.Commit();
                            return true;
                        }
                        else
                        {
                            iErrorNo = 5;
                            objTrans.Rollback();
                            return false;
                        }
                        #endregion Commit
                    }
                    else
                    {
                        //Update
                        string strSqlUpdate = string.Format("Update tCore_BudgetPlanning Set sPlan = @sPlan where iBudgetPlanId = {0}",
                            objBudgetPlan.BudgetPlanId);
                        // The plan row is updated inside the transaction. Its row count is not
                        // checked, so a plan id that matches no row still goes on to the
                        // revisions.
                        DbCommand cmdPlanUpdate = objDB.GetSqlStringCommand(strSqlUpdate);
                        objDB.AddInParameter(cmdPlanUpdate, "@sPlan", DbType.String, objBudgetPlan.BPlan ?? string.Empty);
                        int iRows = Convert.ToInt32(objDB.ExecuteNonQuery(cmdPlanUpdate, objTrans));
                        objDB.GetSqlStringCommand(strSqlUpdate);
                        StringBuilder sbRevision = new StringBuilder();
                        for (int i = 0; i < objBudgetPlan.BRevision.Length; i++)
                        {
                            //To avoid more than one revision enabled at same time
                            if (objBudgetPlan.BRevision.Length > 0 && objBudgetPlan.BRevision[i].Active == true &&
                                !CheckActiveBudget(objBudgetPlan.BRevision[i].BudgetPlanId, objBudgetPlan.BRevision[i].RevisionId, objBudgetPlan.BRevision[i].BudgetTagId, objBudgetPlan.BRevision[i].Year,
                                objBudgetPlan.BRevision[i].Report, FConvert.GetYearId(iCompanyId)))
                            {
                                // Here the revision's own BudgetPlanId is passed. When it is 0 the
                                // count check used for new plans applies; otherwise an active
                                // revision passes only if it is itself the newest active one with
                                // the same tag, flags and year id.
                                objTrans.Rollback();
                                iErrorNo = -1;
                                return false;
                            }

                            // A positive RevisionId updates the stored revision and then handles
                            // each type row by its detail id; otherwise the revision is inserted
                            // as new.
                            if (objBudgetPlan.BRevision[i].RevisionId > 0)
                            {
                                // UpdateBudgetRevision returns -1 on a database error instead of
                                // throwing, so the save goes on and can still commit.
                                UpdateBudgetRevision(objBudgetPlan.BudgetPlanId, objBudgetPlan.BRevision[i].RevisionId, objBudgetPlan.BRevision[i].Year, objBudgetPlan.BRevision[i].Report,
                                    objBudgetPlan.BRevision[i].BudgetTagId, objBudgetPlan.BRevision[i].Active, FConvert.GetYearId(iCompanyId), objBudgetPlan.BRevision[i].Revision);
                                for (int j = 0; j < objBudgetPlan.BRevision[i].BPType.Length; j++)
                                {
                                    if (objBudgetPlan.BRevision[i].BPType[j].SplitType == "Yearly")
                                        iSplitType = 0;
                                    else if (objBudgetPlan.BRevision[i].BPType[j].SplitType == "Monthly")
                                        iSplitType = 1;
                                    else
                                        iSplitType = 2;
                                    if (!objBudgetPlan.BRevision[i].BPType[j].IsGroup)
                                    {
                                        // For an existing detail with a value, the detail row is
                                        // rewritten, all its monthly and weekly rows are deleted,
                                        // and they are rebuilt from the current split values.
                                        if (objBudgetPlan.BRevision[i].BPType[j].BudgetPlanDetailsId > 0 && objBudgetPlan.BRevision[i].BPType[j].Value > 0)
                                        {
                                            UpdateBudgetPlanDetails(objBudgetPlan.BRevision[i].RevisionId, objBudgetPlan.BRevision[i].BPType[j].MasterId, objBudgetPlan.BRevision[i].BPType[j].Value, iSplitType, objBudgetPlan.BRevision[i].BPType[j].BudgetPlanDetailsId);
                                            // The split rows are rebuilt only when the delete did
                                            // not return -1; deleting zero rows still counts as
                                            // success.
                                            if (DeleteBudgetPlanValue(objBudgetPlan.BRevision[i].BPType[j].BudgetPlanDetailsId) >= 0)
                                            {
                                                SaveBPMonthlyAndWeeklyBudget(objBudgetPlan, i, j, iAccountingDate, iCalId);
                                            }
                                        }
                                        else if (objBudgetPlan.BRevision[i].BPType[j].BudgetPlanDetailsId > 0 && objBudgetPlan.BRevision[i].BPType[j].Value <= 0)
                                        {
                                            // A value of zero or less removes the detail together
                                            // with its monthly and weekly values.
                                            DeleteBudgetPlanDetails(objBudgetPlan.BRevision[i].BPType[j].BudgetPlanDetailsId);
                                        }
                                        else
                                        {
                                            if (objBudgetPlan.BRevision[i].BPType[j].SplitType == "Yearly")
                                                iSplitType = 0;
                                            else if (objBudgetPlan.BRevision[i].BPType[j].SplitType == "Monthly")
                                                iSplitType = 1;
                                            else
                                                iSplitType = 2;

                                            // A row with no detail id yet is inserted against its
                                            // MasterId whatever its value, and its split rows are
                                            // then written.
                                            objBudgetPlan.BRevision[i].BPType[j].BudgetPlanDetailsId = InsertBudgetPlanDetails(objBudgetPlan.BRevision[i].RevisionId, objBudgetPlan.BRevision[i].BPType[j].MasterId,
                                   objBudgetPlan.BRevision[i].BPType[j].Value, iSplitType);

                                            SaveBPMonthlyAndWeeklyBudget(objBudgetPlan, i, j, iAccountingDate, iCalId);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A revision without an id is inserted under its own BudgetTagId,
                                // and no tag name is resolved on this path.
                                objBudgetPlan.BRevision[i].RevisionId = InsertBudgetRevision(objBudgetPlan.BudgetPlanId, objBudgetPlan.BRevision[i].Revision,
                                    objBudgetPlan.BRevision[i].Year, objBudgetPlan.BRevision[i].Report, objBudgetPlan.BRevision[i].BudgetTagId, objBudgetPlan.BRevision[i].Active, FConvert.GetYearId(iCompanyId));
                                for (int j = 0; j < objBudgetPlan.BRevision[i].BPType.Length; j++)
                                {
                                    if (objBudgetPlan.BRevision[i].BPType[j].SplitType == "Yearly")
                                        iSplitType = 0;
                                    else if (objBudgetPlan.BRevision[i].BPType[j].SplitType == "Monthly")
                                        iSplitType = 1;
                                    else
                                        iSplitType = 2;

                                    // Every type row of a new revision is inserted against its
                                    // MasterId, group rows and rows with a zero value included.
                                    objBudgetPlan.BRevision[i].BPType[j].BudgetPlanDetailsId = InsertBudgetPlanDetails(objBudgetPlan.BRevision[i].RevisionId, objBudgetPlan.BRevision[i].BPType[j].MasterId,
                                        objBudgetPlan.BRevision[i].BPType[j].Value, iSplitType);

                                    SaveBPMonthlyAndWeeklyBudget(objBudgetPlan, i, j, iAccountingDate, iCalId);
                                }
                            }
                        }
                        // As on the insert path, an empty revision list rolls back with code 5,
                        // which also undoes the sPlan update.
                        if (objBudgetPlan.BRevision.Length != 0)
                        {
                            #region Commit

                            objTrans.Commit();
                            return true;

                            #endregion Commit
                        }
                        else
                        {
                            iErrorNo = 5;
                            objTrans.Rollback();
                            return false;
                        }
                    }
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    // Exceptions from the helpers that rethrow (InsertBudgetRevision,
                    // InsertBudgetPlanDetails, SaveBPMonthlyAndWeeklyBudget) end up here. The
                    // whole transaction is rolled back and false is returned with iErrorNo
                    // unchanged.
                    objTrans.Rollback();
                    ex.ToString();
                    return false;
                }
                catch (Exception ex)
                {
                    // Any other exception is handled the same way as a SQL error.
                    objTrans.Rollback();
                    ex.ToString();
                    return false;
                }
                finally
                {
                    // The connection is closed whether the method committed, rolled back or
                    // failed.
                    objDBConn.Close();
                }
            }
        }

        /// <summary>
        /// Writes the split rows for one detail, selected by revision index and type index. Monthly
        /// input is stored in the monthly table as given and turned into weekly rows. Weekly input
        /// is stored in the weekly table as given and turned into monthly rows. Yearly input is
        /// spread over both tables. An exception from any step is passed on to the caller.
        /// </summary>
        private bool SaveBPMonthlyAndWeeklyBudget(BudgetPlan objBP, int iMainLoopIndex, int iSubLoopIndex, int iAccountingDate, short iCalId)
        {
            List<int> lstDates = null;
            List<decimal> lstValues = null;

            #region BulidMonthlyAndWeekly

            try
            {
                // The split type text picks the branch. Any text other than Monthly, Weekly or
                // Yearly writes no split rows and still returns true.
                if (objBP.BRevision[iMainLoopIndex].BPType[iSubLoopIndex].SplitType == "Monthly")
                {
                    // Each BudgetDate[i] is paired with SplitValue[i], so SplitValue must hold at
                    // least as many entries as BudgetDate.
                    for (int i = 0; i < objBP.BRevision[iMainLoopIndex].BPType[iSubLoopIndex].BudgetDate.Length; i++)
                    {
                        InsertBudgetPlanValue(Convert.ToInt32(objBP.BRevision[iMainLoopIndex].BPType[iSubLoopIndex].BudgetPlanDetailsId),
                      Convert.ToDecimal(objBP.BRevision[iMainLoopIndex].BPType[iSubLoopIndex].SplitValue[i]), Convert.ToInt32(objBP.BRevision[iMainLoopIndex].BPType[iSubLoopIndex].BudgetDate[i]));
                    }
                    lstDates = new List<int>();
                    lstValues = new List<decimal>();
                    // Dates come from SplitDates for the Monthly type, and values come from
                    // SplitValues in mode 2, since the condition is always true in this branch.
                    // The i-th value is written with the i-th date, so lstDates must hold at least
                    // as many entries as lstValues.
                    lstDates = SplitDates(objBP.BRevision[iMainLoopIndex].BPType[iSubLoopIndex].SplitType, iAccountingDate, iCalId).ToList();
                    lstValues = SplitValues(objBP.BRevision[iMainLoopIndex].BPType[iSubLoopIndex].SplitValue.ToList(),
                        objBP.BRevision[iMainLoopIndex].BPType[iSubLoopIndex].BudgetDate.ToList(),
                        (objBP.BRevision[iMainLoopIndex].BPType[iSubLoopIndex].SplitType == "Monthly" ? 2 : 1), iAccountingDate, iCalId, lstDates).ToList();


                    for (int i = 0; i < lstValues.Count; i++)
                    {
                        InsertBudgetPlanValuesWeekWise(Convert.ToInt32(objBP.BRevision[iMainLoopIndex].BPType[iSubLoopIndex].BudgetPlanDetailsId), lstValues[i], Convert.ToInt32(lstDates[i]));
                    }
                }
                else if (objBP.BRevision[iMainLoopIndex].BPType[iSubLoopIndex].SplitType == "Weekly")
                {
                    // SplitValues runs in mode 1 here. The loop below walks lstDates, so lstValues
                    // must hold at least as many entries as lstDates.
                    lstDates = SplitDates(objBP.BRevision[iMainLoopIndex].BPType[iSubLoopIndex].SplitType, iAccountingDate, iCalId).ToList();
                    lstValues = SplitValues(objBP.BRevision[iMainLoopIndex].BPType[iSubLoopIndex].SplitValue.ToList(),
                        objBP.BRevision[iMainLoopIndex].BPType[iSubLoopIndex].BudgetDate.ToList(),
                        (objBP.BRevision[iMainLoopIndex].BPType[iSubLoopIndex].SplitType == "Weekly" ? 1 : 2), iAccountingDate, iCalId, lstDates).ToList();

                    for (int i = 0; i < lstDates.Count; i++)
                    {
                        InsertBudgetPlanValue(Convert.ToInt32(objBP.BRevision[iMainLoopIndex].BPType[iSubLoopIndex].BudgetPlanDetailsId), lstValues[i], Convert.ToInt32(lstDates[i]));
                    }
                    // The weekly input itself is then stored unchanged, with dates and values
                    // paired by index as in the monthly branch.
                    for (int i = 0; i < objBP.BRevision[iMainLoopIndex].BPType[iSubLoopIndex].BudgetDate.Length; i++)
                    {
                        InsertBudgetPlanValuesWeekWise(Convert.ToInt32(objBP.BRevision[iMainLoopIndex].BPType[iSubLoopIndex].BudgetPlanDetailsId), Convert.ToDecimal(objBP.BRevision[iMainLoopIndex].BPType[iSubLoopIndex].SplitValue[i]), Convert.ToInt32(objBP.BRevision[iMainLoopIndex].BPType[iSubLoopIndex].BudgetDate[i]));
                    }
                }
                else if (objBP.BRevision[iMainLoopIndex].BPType[iSubLoopIndex].SplitType == "Yearly")
                {
                    // A yearly row with one split value or none writes no split rows.
                    if (objBP.BRevision[iMainLoopIndex].BPType[iSubLoopIndex].SplitValue.Length > 1)
                    {
                        List<int> lstDate = null;
                        // lstDate comes from the Weekly dates and is paired with the values
                        // written to the monthly table. lstMonth comes from the Monthly dates and
                        // is paired with the weekly table.
                        lstDate = SplitDates("Weekly", iAccountingDate, iCalId).ToList();
                        List<int> lstMonth = SplitDates("Monthly", iAccountingDate, iCalId).ToList();
                        for (int i = 0; i < objBP.BRevision[iMainLoopIndex].BPType[iSubLoopIndex].SplitValue.Length; i++)
                        {
                            // Indexes 0 to 11 go to the monthly table, and the rest go to the
                            // weekly table with the index shifted by 12. Example: 64 values write
                            // 12 monthly rows using lstDate[0..11] and 52 weekly rows using
                            // lstMonth[0..51].
                            if (i < 12)
                            {
                                InsertBudgetPlanValue(Convert.ToInt32(objBP.BRevision[iMainLoopIndex].BPType[iSubLoopIndex].BudgetPlanDetailsId),
                                    Convert.ToDecimal(objBP.BRevision[iMainLoopIndex].BPType[iSubLoopIndex].SplitValue[i]), Convert.ToInt32(lstDate[i]));
                            }
                            else
                            {
                                InsertBudgetPlanValuesWeekWise(Convert.ToInt32(objBP.BRevision[iMainLoopIndex].BPType[iSubLoopIndex].BudgetPlanDetailsId),
                                    Convert.ToDecimal(objBP.BRevision[iMainLoopIndex].BPType[iSubLoopIndex].SplitValue[i]), Convert.ToInt32(lstMonth[i - 12]));
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                ex.ToString();
                // Only exceptions raised in this method, such as an index past the end of a list,
                // reach SaveBudgetPlan. Insert errors are already turned into -1 inside the insert
                // helpers.
                throw;
            }

            #endregion BulidMonthlyandWeekly
        }

        /// <summary>
        /// Returns false when saving an active revision would clash with an existing active
        /// revision that has the same tag, year flag, report flag and year id. The year id compared
        /// is one past iYearId when bYear is set, matching how InsertBudgetRevision stores it; for
        /// example, year id 5 with bYear true checks rows with iYearId 6.
        /// </summary>
        private bool CheckActiveBudget(int iBudgetPlanId, int iRevisionId, int iBudgetTagId, bool bYear, bool bReport, int iYearId)
        {
            string strActiveQuery = "";
            // Plan id 0 means a new plan, and any matching active row blocks it.
            if (iBudgetPlanId == 0)
            {
                strActiveQuery = string.Format(
                 @"select COUNT(bActive) from tCore_BudgetRevision with (readuncommitted) where bYear={1} and bReport={2} and iBudgetTagId ={0} and iYearId={3} and bActive=1",
                 iBudgetTagId, (bYear ? 1 : 0), (bReport ? 1 : 0), (bYear ? (iYearId + 1) : iYearId), iBudgetPlanId);
                return IsActiveNewBP(strActiveQuery, iRevisionId);
            }
            else
            {
                // Otherwise the highest matching active revision id is fetched, because the rows
                // are ordered descending and ExecuteScalar keeps only the first. It is then
                // compared with this revision.
                strActiveQuery = string.Format(
             @"Select isnull(iRevisionId,0) from tCore_BudgetRevision Where 
                bActive =1 and iBudgetTagId={0} and bReport={1} and bYear={2} and iYearId={3} order by iRevisionId desc;",
             iBudgetTagId, (bReport ? 1 : 0), (bYear ? 1 : 0), (bYear ? (iYearId + 1) : iYearId));
                return IsActiveRevision(strActiveQuery, iRevisionId);
            }
        }

        /// <summary>
        /// Passes when no active revision matches (a null scalar converts to 0) or when the newest
        /// match is this revision. Example: newest active is 17; saving revision 17 gives true and
        /// saving revision 20 gives false. The query runs inside objTrans.
        /// </summary>
        private bool IsActiveRevision(string strActiveQuery, int iRevisionId)
        {
            objDB.GetSqlStringCommand(strActiveQuery);
            int iRevisionVal = Convert.ToInt32(objDB.ExecuteScalar(objTrans, CommandType.Text, strActiveQuery));
            if (iRevisionVal > 0 && iRevisionVal != iRevisionId)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The query is a count, and any count above zero blocks the save. It runs without
        /// objTrans, and the count itself reads with readuncommitted.
        /// </summary>
        private bool IsActiveNewBP(string strActiveQuery, int iRevisionId)
        {
            objDB.GetSqlStringCommand(strActiveQuery);
            int iRevisionVal = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strActiveQuery));
            if (iRevisionVal > 0)
            {
                return false;
            }
            return true;
        }

        private int InsertBudgetRevision(int iBudgetPlanId, int iRevision, bool bBYear, bool bReport, int iBudgetTagId, bool bActive, int iYearId)
        {
            try
            {
                string strSqlInsert = string.Format(@"Insert Into tCore_BudgetRevision (iBudgetPlanId,iRevision,bYear,bReport,iBudgetTagId,bActive,iYearId)
                                                                                Values ({0}{1},{2},{3},{4},{5},{6},{7}); Select @@IDENTITY ",
                "", iBudgetPlanId, iRevision, bBYear ? 1 : 0, bReport ? 1 : 0, iBudgetTagId > 0 ? iBudgetTagId : 0,
                bActive ? 1 : 0, (bBYear ? (iYearId + 1) : iYearId));
                objDB.GetSqlStringCommand(strSqlInsert);
                // Returns the new revision id from @@IDENTITY.
                return Convert.ToInt32(objDB.ExecuteScalar(objTrans, CommandType.Text, strSqlInsert));
            }
            catch (Exception ex)
            {
                ex.ToString();
                throw;
            }
        }

        /// <summary>
        /// Finds the revision's stored year id by revision number and plan id. If it equals the
        /// current year id, bYear is written as 0 and the year id is kept; otherwise bYear and the
        /// shifted year id are written as for an insert. Example with current year 5: stored 5
        /// gives bYear 0 and year 5; stored 6 with bYear true gives 1 and 6; stored 6 with bYear
        /// false gives 0 and 5. Returns the rows affected, or -1 on an error without rethrowing.
        /// </summary>
        private int UpdateBudgetRevision(int iBudgetPlanId, int iRevisionId, bool bBYear, bool bReport, int iBudgetTagId, bool bActive, int iYearId, int iRevision)
        {
            try
            {
                //Check for same year or not.

                string strSqlRevision = string.Format("Select iYearId from tCore_BudgetRevision where iRevision={0} and iBudgetPlanId={1}", iRevision, iBudgetPlanId);
                int iRevisionYearId = Convert.ToInt32(objDB.ExecuteScalar(objTrans, CommandType.Text, strSqlRevision));
                string strSqlUpdate = "";
                if (iRevisionYearId == iYearId)
                {
                    strSqlUpdate = string.Format(@"Update tCore_BudgetRevision Set bYear = {0},bReport = {1},
                                                                              iBudgetTagId = {2},bActive = {3},iYearId = {4} where iRevisionId = {5} ;",
                      0, bReport ? 1 : 0, iBudgetTagId > 0 ? iBudgetTagId : 0, bActive ? 1 : 0, iYearId, iRevisionId);
                }
                else
                {
                    strSqlUpdate = string.Format(@"Update tCore_BudgetRevision Set bYear = {0},bReport = {1},
                                                                              iBudgetTagId = {2},bActive = {3},iYearId = {4} where iRevisionId = {5} ;",
                      bBYear ? 1 : 0, bReport ? 1 : 0, iBudgetTagId > 0 ? iBudgetTagId : 0, bActive ? 1 : 0, (bBYear ? (iYearId + 1) : iYearId), iRevisionId);
                }
                objDB.GetSqlStringCommand(strSqlUpdate);
                return Convert.ToInt32(objDB.ExecuteNonQuery(objTrans, CommandType.Text, strSqlUpdate));
            }
            catch (Exception ex)
            {
                ex.ToString();
                return -1;
            }
        }

        private int InsertBudgetPlanDetails(int iRevisionId, int iAccountId, decimal dBudgetAmt, int iTypeId)
        {
            try
            {
                string strSqlInsert = string.Format(@"Insert Into tCore_BPTypeDetails(iRevisionId,iAccountId,mBudgetValue,iType)
                                                                 Values  ({0}{1},{2},{3},{4}); Select @@IDENTITY ", "", iRevisionId, iAccountId, dBudgetAmt, iTypeId);
                objDB.GetSqlStringCommand(strSqlInsert);
                return Convert.ToInt32(objDB.ExecuteScalar(objTrans, CommandType.Text, strSqlInsert));
            }
            catch (Exception ex)
            {
                ex.ToString();
                throw;
            }
        }

        /// <summary>
        /// Rewrites the revision, account, value and split code of one detail by its id. Returns
        /// the rows affected, or -1 on an error instead of throwing.
        /// </summary>
        private int UpdateBudgetPlanDetails(int iRevisionId, int iAccountId, decimal dBudgetAmt, int iTypeId, int iBPDetailsId)
        {
            try
            {
                string strSqlUpdate = string.Format(@"Update tCore_BPTypeDetails Set iRevisionId = {0},iAccountId = {1},
                                                                                         mBudgetValue = {2},iType = {3}
                                                                                    where iBPDetailsId= {4};", iRevisionId, iAccountId, dBudgetAmt, iTypeId, iBPDetailsId);
                objDB.GetSqlStringCommand(strSqlUpdate);
                return Convert.ToInt32(objDB.ExecuteNonQuery(objTrans, CommandType.Text, strSqlUpdate));
            }
            catch (Exception ex)
            {
                ex.ToString();
                return -1;
            }
        }

        /// <summary>
        /// Removes a detail and all its split rows in one batch inside objTrans. Returns -1 on an
        /// error, and SaveBudgetPlan does not check the result.
        /// </summary>
        private int DeleteBudgetPlanDetails(int iBPDetailsId)
        {
            try
            {
                StringBuilder sbdelete = new StringBuilder();
                // The monthly and weekly values are deleted first, so no split row is left
                // pointing at a removed detail.
                sbdelete.Append(string.Format("Delete from tCore_BPMonthlyDetails where iBPDetailsId = {0};", iBPDetailsId));
                sbdelete.Append(string.Format("Delete from tCore_BPWeeklyDetails where iBPDetailsId = {0};", iBPDetailsId));
                sbdelete.Append(string.Format("Delete from tCore_BPTypeDetails where  iBPDetailsId = {0};", iBPDetailsId));

                objDB.GetSqlStringCommand(sbdelete.ToString());

                return Convert.ToInt32(objDB.ExecuteNonQuery(objTrans, CommandType.Text, sbdelete.ToString()));
            }
            catch (Exception ex)
            {
                ex.ToString();
                return -1;
            }
        }

        /// <summary>
        /// Writes one row to tCore_BPMonthlyDetails inside objTrans. ExecuteNonQuery gives the
        /// affected row count, so the trailing identity select is not read. An error returns -1 and
        /// is not rethrown, so a failed split row does not stop the save.
        /// </summary>
        private int InsertBudgetPlanValue(int iBPDetailsId, decimal dAmt, int iBDate)
        {
            try
            {
                string strSqlInsert = string.Format(@"Insert Into tCore_BPMonthlyDetails(iBPDetailsId,mValue,iBudgetDate)
                                                                                            Values  ({0}{1},{2},{3}); Select @@IDENTITY ", "", iBPDetailsId, dAmt, iBDate);
                objDB.GetSqlStringCommand(strSqlInsert);
                return objDB.ExecuteNonQuery(objTrans, CommandType.Text, strSqlInsert);
            }
            catch (Exception ex)
            {
                ex.ToString();
                return -1;
            }
        }

        /// <summary>
        /// Works the same way as InsertBudgetPlanValue but writes to tCore_BPWeeklyDetails.
        /// </summary>
        private int InsertBudgetPlanValuesWeekWise(int iBPDetailsId, decimal dAmt, int iBDate)
        {
            try
            {
                string strSqlInsert = string.Format(@"Insert Into tCore_BPWeeklyDetails(iBPDetailsId,mValue,iBudgetDate)
                                                                                            Values  ({0}{1},{2},{3}); Select @@IDENTITY ", "", iBPDetailsId, dAmt, iBDate);
                objDB.GetSqlStringCommand(strSqlInsert);
                return objDB.ExecuteNonQuery(objTrans, CommandType.Text, strSqlInsert);
            }
            catch (Exception ex)
            {
                ex.ToString();
                return -1;
            }
        }

        /// <summary>
        /// The filter is the detail id alone, so every monthly row of that detail gets the same
        /// value and date. Returns the rows affected, or -1 on an error.
        /// </summary>
        private int UpdateBudgetPlanValue(int iBPDetailsId, decimal dAmt, int iBDate)
        {
            try
            {
                string strSqlUpdate = string.Format(@"Update tCore_BPMonthlyDetails Set mValue = {0},iBudgetDate = {1}
                                                                                    where iBPDetailsId= {2};", dAmt, iBDate, iBPDetailsId);
                objDB.GetSqlStringCommand(strSqlUpdate);
                return Convert.ToInt32(objDB.ExecuteNonQuery(objTrans, CommandType.Text, strSqlUpdate));
            }
            catch (Exception ex)
            {
                ex.ToString();
                return -1;
            }
        }

        /// <summary>
        /// Returns the detail id when the detail has at least one monthly row and 0 when it has
        /// none, because a null scalar converts to 0. Only iBPDetailsId is used in the query.
        /// Returns -1 on an error.
        /// </summary>
        private int CheckBudgetPlanValue(int iBPDetailsId, decimal dAmt, int iBDate)
        {
            try
            {
                string strSqlCheck = string.Format(@"Select IsNull(iBPDetailsId,0) iBPDetailsId from  tCore_BPMonthlyDetails where iBPDetailsId= {0};", iBPDetailsId);
                objDB.GetSqlStringCommand(strSqlCheck);
                return Convert.ToInt32(objDB.ExecuteScalar(objTrans, CommandType.Text, strSqlCheck));
            }
            catch (Exception ex)
            {
                ex.ToString();
                return -1;
            }
        }

        /// <summary>
        /// Clears all monthly and weekly rows of a detail before they are rebuilt. SaveBudgetPlan
        /// rebuilds only when this does not return -1.
        /// </summary>
        private int DeleteBudgetPlanValue(int iBPDetailsId)
        {
            try
            {
                string strSqlDelete = string.Format(@"Delete from tCore_BPMonthlyDetails where iBPDetailsId= {0};
                                                     Delete from tCore_BPWeeklyDetails where iBPDetailsId= {0}", iBPDetailsId);
                objDB.GetSqlStringCommand(strSqlDelete);
                return Convert.ToInt32(objDB.ExecuteNonQuery(objTrans, CommandType.Text, strSqlDelete));
            }
            catch (Exception ex)
            {
                ex.ToString();
                return -1;
            }
        }

        /// <summary>
        /// Inserts one monthly value. InsertBudgetPlanValue already turns its own errors into -1,
        /// so no failure is reported to the caller from here.
        /// </summary>
        private void ProcessBudgetPlanValue(int iBPDetailsId, decimal dAmt, int iBDate)
        {
            try
            {
                InsertBudgetPlanValue(iBPDetailsId, dAmt, iBDate);
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }
    }
}
