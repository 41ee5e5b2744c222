/*
 * Copies budget figures from a per-company source database into the budget planning tables and
 * lets callers search the stored plans. MigrateBudgetDetails and ImportFrmExcel run the same steps
 * inside one transaction. They create a plan row, then make two passes over the source budgs rows,
 * one for each list of account types. Each non-empty pass writes a revision, one type-detail row
 * per account, and two sets of dated rows whose dates come from SplitDates and whose second set of
 * values comes from SplitValues. The shared objDB and objTrans fields carry the database and the
 * open transaction between these steps and into the catch blocks. GetAccIds and
 * SearchBudgetDetails are read-only queries on the same objDB.
 */
namespace Focus.CoreTransaction.BL
{
    #region Namespaces.

    using System;
    using System.Collections.Generic;
    using System.Data;
    using Focus.Common.DataStructs;
    using Microsoft.Practices.EnterpriseLibrary.Data;
    using Focus.CoreTransaction.DataStructs;
    using Focus.DatabaseFactory;
    using System.Data.Common;
    using System.Linq;
    using System.Text;
    using System.Globalization;

    #endregion Namespaces.

    /// <summary>
    ///Class BudgetPlanning.
    /// </summary>
    public partial class BudgetPlanning : IBudgetPlanning
    {
        #region Member Variables.

        /// <summary>
        /// Source database name, set by both migration methods before their queries are built. It
        /// is wrapped by QuoteDatabaseName and used as the database part of the three-part name
        /// {0}..budgs.
        /// </summary>
        private string m_sF7CompanyCode = string.Empty; //m_sDefaultCompany

        private string InvalidAcc = string.Empty;
        /// <summary>
        /// Set once per instance by the field initializer when the object is constructed, not
        /// re-read on each call.
        /// </summary>
        bool bWriteQuery = FConvert.ContainsRegValue("writequery");


        #endregion Member Variables.

        #region Constructors.

        public BudgetPlanning()
        {
        }

        #endregion Constructors.

        #region Methods.
        /// <summary>
        /// Returns true only when every insert in both passes succeeded and the transaction
        /// committed. Any row-count or identity check that fails rolls back and returns false, and
        /// any exception is logged and also returns false. objDB is created from iCompanyId only
        /// when no database is already held, so a reused instance keeps the first company's
        /// database.
        /// </summary>
        public bool MigrateBudgetDetails(string sF7CompanyCode, int iCompanyId, int iAccountingDate, short iDayOfWeek, ref string strErrorMessage)
        {
            String[] tempgen = new String[2];
            m_sF7CompanyCode = sF7CompanyCode;
            if (objDB == null)
            {
                objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            IDataReader dr;
            DbConnection objcnn = null;
            List<DataStructs.Budget> lstBudgets = null;
            DataStructs.Budget newBudget = null;
            SplitVals newSplitVals = null;
            List<int> lstIntDates = null;
            List<decimal> lstSplitedValues = null;
            try
            {
                // The using block disposes the connection on every exit, including the early
                // returns that follow a Rollback. Every insert passes objTrans, so nothing is kept
                // unless the Commit at the end is reached.
                using (objcnn = objDB.CreateConnection())
                {
                    objcnn.Open();
                    // objTrans is stored in a field rather than a local so the catch block can
                    // roll it back.
                    objTrans = objcnn.BeginTransaction();
                    string sSql = string.Empty;
                    // Each call inserts a new plan header with the fixed name BP001. The value
                    // returned by select @@IDENTITY becomes the parent id for the revisions.
                    sSql = string.Format("Insert Into tCore_BudgetPlanning(sPlan) Values('{0}'); select @@IDENTITY; ", "BP001");
                    objDB.GetSqlStringCommand(sSql).CommandTimeout = 0;
                    int iBudgetPlanId = Convert.ToInt32(objDB.ExecuteScalar(objTrans, CommandType.Text, sSql));
                    if (iBudgetPlanId <= 0)
                    {
                        objTrans.Rollback();
                        return false;
                    }

                    // tempgen is only used for its length, so there are exactly two passes, iType
                    // 0 and 1. Each pass selects one account-type list, and iType is later stored
                    // as bReport on that pass's revision.
                    for (int iType = 0; iType < tempgen.Length; iType++)
                    {
                        lstBudgets = new List<DataStructs.Budget>();
                        StringBuilder sb = new StringBuilder();
                        if (iType == 0)
                        {
                            // Joins the source budgs rows to mCore_Account in the current database
                            // on party = iMasterId, so budget rows whose party has no account, or
                            // whose account type is outside this list, are dropped. The
                            // readuncommitted hint reads without waiting on locks.
                            sb.Append(string.Format(@"Select party, dep, bud0, bud1, bud2, bud3, bud4, bud5, bud6, bud7, bud8, bud9, bud10, bud11, bud12 
                                                        From   {0}..budgs Budget with (readuncommitted) Inner Join 
                                                               mCore_Account  on Budget.party = mCore_Account.iMasterId 
                                                        Where iAccountType In (1,2,5,6,7,8,9,12,17,18,21,23,24,26,28,30,31,33,32,35,36,37) ", QuoteDatabaseName(m_sF7CompanyCode)));
                        }
                        else
                        {
                            sb.Append(string.Format(@"Select party, dep, bud0, bud1, bud2, bud3, bud4, bud5, bud6, bud7, bud8, bud9, bud10, bud11, bud12 
                                                        From   {0}..budgs Budget with (readuncommitted) Inner Join 
                                                               mCore_Account  on Budget.party = mCore_Account.iMasterId 
                                                       Where iAccountType In (3,4,10,11,13,14,16,19,20,22,25,27,29,34,38) ", QuoteDatabaseName(m_sF7CompanyCode)));
                        }


                        // This read does not pass objTrans, so it runs through the Database object
                        // and not the transaction. The reader is closed before any insert for this
                        // pass runs.
                        dr = objDB.ExecuteReader(CommandType.Text, sb.ToString());
                        while (dr.Read())
                        {
                            newBudget = new DataStructs.Budget();
                            // Convert.ToInt32 and Convert.ToDecimal throw on a DBNull column. One
                            // null in party, dep or any bud column therefore ends the whole
                            // migration through the catch block.
                            newBudget.AccountId = Convert.ToInt32(dr["party"]);
                            newBudget.BudgetTag = Convert.ToInt32(dr["dep"]);
                            // bud0 becomes the single BudgetValue, and bud1 to bud12 become the
                            // twelve SplitedValues, kept in column order.
                            newBudget.BudgetValue = Convert.ToDecimal(dr["bud0"]);
                            newBudget.SplitedValues = new List<SplitVals>();
                            for (int i = 1; i <= 12; i++)
                            {
                                newSplitVals = new SplitVals();
                                newSplitVals.Value = Convert.ToDecimal(dr["bud" + i]);
                                newBudget.SplitedValues.Add(newSplitVals);
                            }
                            lstBudgets.Add(newBudget);
                        }
                        dr.Close();
                        if (lstBudgets != null)
                        {
                            // A pass that found no rows writes no revision. The plan can therefore
                            // end up with zero, one or two revisions.
                            if (lstBudgets.Count != 0)
                            {
                                // The revision number is always 1, bYear 0, bActive 1 and iYearId
                                // 0. The tag comes only from the first budget row of the pass, so
                                // every account in that pass is filed under that one tag.
                                sSql = string.Format(@"Insert Into tCore_BudgetRevision(iBudgetPlanId,iRevision,bYear,bReport,iBudgetTagId,bActive,iYearId) 
                                                   Values({0}, {1}, {2}, {3}, {4}, {5}, {6}); select @@IDENTITY;
                                                    ", iBudgetPlanId, 1, 0, iType, lstBudgets[0].BudgetTag, 1, 0);
                                int iRevisionId = Convert.ToInt32(objDB.ExecuteScalar(objTrans, CommandType.Text, sSql));
                                if (iRevisionId <= 0)
                                {
                                    objTrans.Rollback();
                                    return false;
                                }

                                if (lstBudgets != null)
                                {
                                    for (int iCount = 0; iCount < lstBudgets.Count; iCount++)
                                    {
                                        // One type-detail row per account holds BudgetValue, with
                                        // the iType column always 0. InvariantCulture makes a
                                        // decimal like 1234.5 print with a period whatever the
                                        // thread culture is, which keeps the SQL literal valid.
                                        sSql = string.Format(CultureInfo.InvariantCulture, @"Insert Into tCore_BPTypeDetails(iRevisionId,iAccountId,mBudgetValue,iType)
                                                             Values({0}, {1}, {2}, {3}); select @@IDENTITY; ", iRevisionId, lstBudgets[iCount].AccountId
                                            , lstBudgets[iCount].BudgetValue, 0);
                                        int iBPDetailsId = Convert.ToInt32(objDB.ExecuteScalar(objTrans, CommandType.Text, sSql));
                                        if (iBPDetailsId <= 0)
                                        {
                                            objTrans.Rollback();
                                            return false;
                                        }
                                        if (lstBudgets != null && lstBudgets.Count > 0 && lstBudgets[iCount].SplitedValues != null)
                                        {
                                            // The period values are used only when their sum is
                                            // positive. If all twelve are zero, or they net to
                                            // zero or less, every period falls back to an even
                                            // share of BudgetValue.
                                            bool flgValSum = false;
                                            if (lstBudgets[iCount].SplitedValues.Sum(p => p.Value) > 0)
                                            {
                                                flgValSum = true;
                                            }

                                            sb = new StringBuilder();
                                            // The date list is rebuilt for every account and read
                                            // by index, once per split value. SplitDates must
                                            // therefore return at least twelve dates, or the
                                            // indexer throws and the catch rolls back.
                                            lstIntDates = SplitDates("Weekly", iAccountingDate, iDayOfWeek).ToList();
                                            List<decimal> lstValues = new List<decimal>();
                                            List<int> lstIntDate = new List<int>();
                                            for (int iValCount = 0; iValCount < lstBudgets[iCount].SplitedValues.Count; iValCount++)
                                            {
                                                lstIntDate.Add(lstIntDates[iValCount]);
                                                // Example: BudgetValue 1200 with all twelve bud
                                                // columns at 0 gives 100 for each of the twelve
                                                // entries. With bud1 at 50 and the rest at 0, the
                                                // sum is positive, so the entries are 50, 0, 0 and
                                                // so on. The same value goes both into lstValues and
                                                // into the SQL.
                                                lstValues.Add(!flgValSum ? lstBudgets[iCount].BudgetValue / 12 : lstBudgets[iCount].SplitedValues[iValCount].Value);
                                                sb.AppendFormat(CultureInfo.InvariantCulture, @"Insert Into tCore_BPMonthlyDetails(iBPDetailsId, mValue, iBudgetDate)
                                                            Values({0}, {1}, {2}); ", iBPDetailsId, !flgValSum ? lstBudgets[iCount].BudgetValue / 12 : lstBudgets[iCount].SplitedValues[iValCount].Value, lstIntDates[iValCount]);
                                            }
                                            // All twelve inserts go in one batch. A batch that
                                            // reports zero or fewer affected rows is treated as a
                                            // failure and undoes the whole migration.
                                            if (lstBudgets[iCount].SplitedValues.Count > 0)
                                                if (objDB.ExecuteNonQuery(objTrans, CommandType.Text, sb.ToString()) <= 0)
                                                {
                                                    objTrans.Rollback();
                                                    return false;
                                                }
                                            sb = new StringBuilder();
                                            // lstIntDates is replaced by the "Monthly" dates.
                                            // lstIntDate still holds the dates that were paired
                                            // with lstValues, and both lists are handed to
                                            // SplitValues.
                                            lstIntDates = SplitDates("Monthly", iAccountingDate, iDayOfWeek).ToList();
                                            lstSplitedValues = new List<decimal>();
                                            // The count of values SplitValues returns sets the
                                            // number of rows. Each value is paired by index with
                                            // the "Monthly" date list, which therefore needs at
                                            // least that many entries.
                                            lstSplitedValues = SplitValues(lstValues.ToList(), lstIntDate, 2, iAccountingDate, 0, lstIntDates).ToList();
                                            for (int iValueCount = 0; iValueCount < lstSplitedValues.Count; iValueCount++)
                                            {
                                                sb.AppendFormat(CultureInfo.InvariantCulture, @"Insert Into tCore_BPWeeklyDetails(iBPDetailsId, mValue, iBudgetDate)
                                                            Values({0}, {1}, {2}); ", iBPDetailsId, lstSplitedValues[iValueCount], lstIntDates[iValueCount]);
                                            }
                                            // This is still guarded by the split-value count, not
                                            // by lstSplitedValues.Count. If SplitValues returned
                                            // nothing while the split values are present, an empty
                                            // batch is sent and the zero-row result rolls back.
                                            if (lstBudgets[iCount].SplitedValues.Count > 0)
                                                if (objDB.ExecuteNonQuery(objTrans, CommandType.Text, sb.ToString()) <= 0)
                                                {
                                                    objTrans.Rollback();
                                                    return false;
                                                }
                                        }
                                    }
                                }
                                else
                                    return false;
                            }
                        }
                    }
                    // Commit runs only after both passes have finished without a failed check.
                    objTrans.Commit();
                    return true;
                }
            }
            catch (Exception e)
            {
                // Appends a tab-separated line with the timestamp, a method label and the full
                // exception text to MigrationLog.txt. The caller only sees false.
                FConvert.LogFile("MigrationLog.txt", String.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",
                             DateTime.Now, "MigrateBudgetDetails", e.ToString()));
                // Rolls back only when a transaction exists and still has a connection, which is
                // not the case once it has been committed or rolled back.
                if (objTrans != null && objTrans.Connection != null)
                    objTrans.Rollback();
                return false;
            }
        }

        /// <summary>
        /// Runs the same steps as MigrateBudgetDetails, with the same source query, tables,
        /// fallback split and rollback rules. It differs only in having no error-message parameter.
        /// It too returns true only after a commit.
        /// </summary>
        public bool ImportFrmExcel(string sF7CompanyCode, int iCompanyId, int iAccountingDate, short iDayOfWeek)
        {
            String[] tempgen = new String[2];
            m_sF7CompanyCode = sF7CompanyCode;
            if (objDB == null)
            {
                objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            IDataReader dr;
            DbConnection objcnn = null;
            List<DataStructs.Budget> lstBudgets = null;
            DataStructs.Budget newBudget = null;
            SplitVals newSplitVals = null;
            List<int> lstIntDates = null;
            List<decimal> lstSplitedValues = null;
            try
            {
                using (objcnn = objDB.CreateConnection())
                {
                    objcnn.Open();
                    // As in MigrateBudgetDetails, the transaction is held in the shared objTrans
                    // field so the catch block below can reach it.
                    objTrans = objcnn.BeginTransaction();
                    string sSql = string.Empty;
                    sSql = string.Format("Insert Into tCore_BudgetPlanning(sPlan) Values('{0}'); select @@IDENTITY; ", "BP001");
                    objDB.GetSqlStringCommand(sSql).CommandTimeout = 0;
                    int iBudgetPlanId = Convert.ToInt32(objDB.ExecuteScalar(objTrans, CommandType.Text, sSql));
                    if (iBudgetPlanId <= 0)
                    {
                        objTrans.Rollback();
                        return false;
                    }

                    // There are two passes over the account-type lists. iType becomes bReport on
                    // the revision row.
                    for (int iType = 0; iType < tempgen.Length; iType++)
                    {
                        lstBudgets = new List<DataStructs.Budget>();
                        StringBuilder sb = new StringBuilder();
                        if (iType == 0)
                        {
                            sb.Append(string.Format(@"Select party, dep, bud0, bud1, bud2, bud3, bud4, bud5, bud6, bud7, bud8, bud9, bud10, bud11, bud12 
                                                        From   {0}..budgs Budget with (readuncommitted) Inner Join 
                                                               mCore_Account  on Budget.party = mCore_Account.iMasterId 
                                                        Where iAccountType In (1,2,5,6,7,8,9,12,17,18,21,23,24,26,28,30,31,33,32,35,36,37) ", QuoteDatabaseName(m_sF7CompanyCode)));
                        }
                        else
                        {
                            sb.Append(string.Format(@"Select party, dep, bud0, bud1, bud2, bud3, bud4, bud5, bud6, bud7, bud8, bud9, bud10, bud11, bud12 
                                                        From   {0}..budgs Budget with (readuncommitted) Inner Join 
                                                               mCore_Account  on Budget.party = mCore_Account.iMasterId 
                                                       Where iAccountType In (3,4,10,11,13,14,16,19,20,22,25,27,29,34,38) ", QuoteDatabaseName(m_sF7CompanyCode)));
                        }


                        dr = objDB.ExecuteReader(CommandType.Text, sb.ToString());
                        while (dr.Read())
                        {
                            newBudget = new DataStructs.Budget();
                            newBudget.AccountId = Convert.ToInt32(dr["party"]);
                            newBudget.BudgetTag = Convert.ToInt32(dr["dep"]);
                            newBudget.BudgetValue = Convert.ToDecimal(dr["bud0"]);
                            newBudget.SplitedValues = new List<SplitVals>();
                            for (int i = 1; i <= 12; i++)
                            {
                                newSplitVals = new SplitVals();
                                newSplitVals.Value = Convert.ToDecimal(dr["bud" + i]);
                                newBudget.SplitedValues.Add(newSplitVals);
                            }
                            lstBudgets.Add(newBudget);
                        }
                        dr.Close();
                        if (lstBudgets != null)
                        {
                            if (lstBudgets.Count != 0)
                            {
                                sSql = string.Format(@"Insert Into tCore_BudgetRevision(iBudgetPlanId,iRevision,bYear,bReport,iBudgetTagId,bActive,iYearId) 
                                                   Values({0}, {1}, {2}, {3}, {4}, {5}, {6}); select @@IDENTITY;
                                                    ", iBudgetPlanId, 1, 0, iType, lstBudgets[0].BudgetTag, 1, 0);
                                int iRevisionId = Convert.ToInt32(objDB.ExecuteScalar(objTrans, CommandType.Text, sSql));
                                if (iRevisionId <= 0)
                                {
                                    objTrans.Rollback();
                                    return false;
                                }

                                if (lstBudgets != null)
                                {
                                    for (int iCount = 0; iCount < lstBudgets.Count; iCount++)
                                    {
                                        sSql = string.Format(CultureInfo.InvariantCulture, @"Insert Into tCore_BPTypeDetails(iRevisionId,iAccountId,mBudgetValue,iType)
                                                             Values({0}, {1}, {2}, {3}); select @@IDENTITY; ", iRevisionId, lstBudgets[iCount].AccountId
                                            , lstBudgets[iCount].BudgetValue, 0);
                                        int iBPDetailsId = Convert.ToInt32(objDB.ExecuteScalar(objTrans, CommandType.Text, sSql));
                                        if (iBPDetailsId <= 0)
                                        {
                                            objTrans.Rollback();
                                            return false;
                                        }
                                        if (lstBudgets != null && lstBudgets.Count > 0 && lstBudgets[iCount].SplitedValues != null)
                                        {
                                            bool flgValSum = false;
                                            // When the twelve period values sum to zero or less,
                                            // each period gets BudgetValue / 12. For example, 600
                                            // becomes 50 per period.
                                            if (lstBudgets[iCount].SplitedValues.Sum(p => p.Value) > 0)
                                            {
                                                flgValSum = true;
                                            }

                                            sb = new StringBuilder();
                                            lstIntDates = SplitDates("Weekly", iAccountingDate, iDayOfWeek).ToList();
                                            List<decimal> lstValues = new List<decimal>();
                                            List<int> lstIntDate = new List<int>();
                                            for (int iValCount = 0; iValCount < lstBudgets[iCount].SplitedValues.Count; iValCount++)
                                            {
                                                lstIntDate.Add(lstIntDates[iValCount]);
                                                lstValues.Add(!flgValSum ? lstBudgets[iCount].BudgetValue / 12 : lstBudgets[iCount].SplitedValues[iValCount].Value);
                                                sb.AppendFormat(CultureInfo.InvariantCulture, @"Insert Into tCore_BPMonthlyDetails(iBPDetailsId, mValue, iBudgetDate)
                                                            Values({0}, {1}, {2}); ", iBPDetailsId, !flgValSum ? lstBudgets[iCount].BudgetValue / 12 : lstBudgets[iCount].SplitedValues[iValCount].Value, lstIntDates[iValCount]);
                                            }
                                            if (lstBudgets[iCount].SplitedValues.Count > 0)
                                                if (objDB.ExecuteNonQuery(objTrans, CommandType.Text, sb.ToString()) <= 0)
                                                {
                                                    objTrans.Rollback();
                                                    return false;
                                                }
                                            sb = new StringBuilder();
                                            lstIntDates = SplitDates("Monthly", iAccountingDate, iDayOfWeek).ToList();
                                            lstSplitedValues = new List<decimal>();
                                            // The returned values are paired by index with the
                                            // "Monthly" dates just loaded into lstIntDates.
                                            lstSplitedValues = SplitValues(lstValues.ToList(), lstIntDate, 2, iAccountingDate, 0, lstIntDates).ToList();
                                            for (int iValueCount = 0; iValueCount < lstSplitedValues.Count; iValueCount++)
                                            {
                                                sb.AppendFormat(CultureInfo.InvariantCulture, @"Insert Into tCore_BPWeeklyDetails(iBPDetailsId, mValue, iBudgetDate)
                                                            Values({0}, {1}, {2}); ", iBPDetailsId, lstSplitedValues[iValueCount], lstIntDates[iValueCount]);
                                            }
                                            if (lstBudgets[iCount].SplitedValues.Count > 0)
                                                if (objDB.ExecuteNonQuery(objTrans, CommandType.Text, sb.ToString()) <= 0)
                                                {
                                                    objTrans.Rollback();
                                                    return false;
                                                }
                                        }
                                    }
                                }
                                else
                                    return false;
                            }
                        }
                    }
                    objTrans.Commit();
                    return true;
                }
            }
            catch (Exception e)
            {
                FConvert.LogFile("MigrationLog.txt", String.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",
                             DateTime.Now, "MigrateBudgetDetails", e.ToString()));
                // Skips the rollback when there is no transaction, or when it has already ended
                // and lost its connection.
                if (objTrans != null && objTrans.Connection != null)
                    objTrans.Rollback();
                return false;
            }
        }
        /// <summary>
        /// Method to get Accounts
        /// </summary>
        /// <param name="strGroupId"></param>
        /// <param name="objcmd"></param>
        /// <returns></returns>
        public List<int> GetAccIds(string strGroupId, ref DbCommand objcmd)
        {

            List<int> lstAccounts = null;
            try
            {
                StringBuilder strSQL = new StringBuilder();

                // The recursive CTE starts from the listed ids and repeatedly adds rows whose
                // iParentId is an id already found. Under SQL Server's default recursion limit, a
                // hierarchy deeper than 100 levels raises an error, and this method then returns
                // null. The final filter drops ids of zero or below.
                string str = @"Create Table #TABLEAccnts (iAccountId BigInt)
		                                                            
				                                                            ;With ret As(
					                                                            Select iMasterId,iParentId
    				                                                            From	vmCore_Account
    				                                                            Where	iMasterId in (select value from dbo.fCore_GetTableFromString(@GroupIds,',')
                                                            )
    				                                                            Union All
    				                                                            Select	t.iMasterId,t.iParentId
    				                                                            From  vmCore_Account t INNER JOIN
    						                                                            ret r ON t.iParentId = r.iMasterId
				                                                            )
                                                                
				                                                            Insert InTo #TABLEAccnts 
				                                                            Select  iMasterId From ret Order By iMasterId
			                                                        
                                                            Select *  from #TABLEAccnts	WHERE iAccountId > 0
                                                            ";

                objcmd = objDB.GetSqlStringCommand(str);
                objDB.AddInParameter(objcmd, "@GroupIds", DbType.String, strGroupId ?? string.Empty);
                IDataReader objIdataReader = objDB.ExecuteReader(objcmd);
                lstAccounts = new List<int>();
                while (objIdataReader.Read())
                {
                    lstAccounts.Add(Convert.ToInt32(objIdataReader[0]));
                }
                objIdataReader.Close();
                return lstAccounts;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Uses the m_sF7CompanyCode parameter, which hides the field of the same name. It returns
        /// accounts of the current database that have at least one budgs row in that source
        /// database, or null on any exception.
        /// </summary>
        public List<int> GetAccIds(bool bBalanceSheet, ref DbCommand objcmd, string m_sF7CompanyCode)
        {
            List<int> lstAccounts = null;
            try
            {
                StringBuilder strSQL = new StringBuilder();
                string str = string.Empty;
                // true selects the same account-type list as pass 0 of the migration methods, and
                // false selects the pass 1 list. This keeps the two in step, so a change to one
                // list must be made in both places.
                if (bBalanceSheet)
                {
                    str = string.Format(@"Select iMasterId From mCore_Account Where iAccountType In (1,2,5,6,7,8,9,12,17,18,21,23,24,26,28,30,31,33,32,35,36,37) and iMasterId in(Select party from {0}..budgs with (readuncommitted)) ", QuoteDatabaseName(m_sF7CompanyCode));
                }
                else
                {
                    str = string.Format(@"Select iMasterId From mCore_Account Where iAccountType In (3,4,10,11,13,14,16,19,20,22,25,27,29,34,38)  and iMasterId in(Select party from {0}..budgs with (readuncommitted)) ", QuoteDatabaseName(m_sF7CompanyCode));
                }
                objcmd = objDB.GetSqlStringCommand(str);
                IDataReader objIdataReader = objDB.ExecuteReader(objcmd);
                lstAccounts = new List<int>();
                while (objIdataReader.Read())
                {
                    lstAccounts.Add(Convert.ToInt32(objIdataReader[0]));
                }
                objIdataReader.Close();
                return lstAccounts;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Always replaces objDB with a database for iCompanyId, unlike the migration methods,
        /// which reuse an existing one. On success iErrorNo is 0 and strErrorMsg is left unchanged.
        /// </summary>
        public List<BudgetSearch> SearchBudgetDetails(int iCompanyId, BudgetSearch objBudgetSearch, ref int iErrorNo, ref string strErrorMsg)
        {
            List<BudgetSearch> objBudgetSearchs = new List<BudgetSearch>();
            try
            {
                objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                DbConnection objcnn = objDB.CreateConnection();
                string sBudgetTagId = string.Empty;
                // The tag filter is added only for a positive BudgetTagId. Zero or a negative
                // value returns revisions for all tags.
                if (objBudgetSearch.BudgetTagId > 0)
                {
                    sBudgetTagId = string.Format(" and  iBudgetTagId = {0}", objBudgetSearch.BudgetTagId);
                }
                // Year and Active are bools, so they are formatted as 'True' or 'False', which SQL
                // Server converts when comparing with a bit column. One row is returned per
                // revision, so a plan with two revisions appears twice.
                string sSql = string.Format(@"select tCore_BudgetPlanning.iBudgetPlanId, sPlan, iRevisionId, iRevision, bYear, iBudgetTagId, bActive
                    from tCore_BudgetPlanning  
                    inner join tCore_BudgetRevision on  tCore_BudgetPlanning.iBudgetPlanId = tCore_BudgetRevision.iBudgetPlanId
                    where bYear = '{0}' and bActive = '{1}' {2}", objBudgetSearch.Year, objBudgetSearch.Active, sBudgetTagId);
                // The using disposes the reader even when a conversion in the loop throws.
                using (IDataReader dr = objDB.ExecuteReader(CommandType.Text, sSql))
                while (dr.Read())
                {
                    BudgetSearch objBudgetSearch1 = new BudgetSearch();
                    objBudgetSearch1.BudgetPlanId = Convert.ToInt32(dr["iBudgetPlanId"]);
                    objBudgetSearch1.BudgetPlan = Convert.ToString(dr["sPlan"]);
                    objBudgetSearch1.RevisionId = Convert.ToInt32(dr["iRevisionId"]);
                    objBudgetSearch1.Revision = Convert.ToInt32(dr["iRevision"]);
                    objBudgetSearch1.Year = Convert.ToBoolean(dr["bYear"]);
                    objBudgetSearch1.BudgetTagId = Convert.ToInt32(dr["iBudgetTagId"]);
                    objBudgetSearch1.Active = Convert.ToBoolean(dr["bActive"]);
                    objBudgetSearchs.Add(objBudgetSearch1);
                }
                iErrorNo = 0;
                return objBudgetSearchs;
            }
            catch (Exception e)
            {
                // On failure the rows already read are still returned, so callers must check
                // iErrorNo before trusting the list.
                iErrorNo = -1;
                strErrorMsg = e.Message;
                return objBudgetSearchs;
            }
        }

        /// <summary>
        /// Wraps a name in square brackets and doubles each closing bracket so it is read as one
        /// identifier. For example, F7]x becomes [F7]]x]. A null name gives [].
        /// </summary>
        private static string QuoteDatabaseName(string sName)
        {
            return "[" + (sName ?? string.Empty).Replace("]", "]]") + "]";
        }
        #endregion Methods.
    }
}
