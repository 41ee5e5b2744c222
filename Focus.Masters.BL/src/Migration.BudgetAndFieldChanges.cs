/*
 * Migration helpers that edit the F7 company database held in m_F7db, update the yearly tables in
 * m_F8db, and copy budgets into a company database. Budget migration runs in one transaction. It
 * reads F7 budget rows in two account-type passes and writes a plan, one revision per pass and one
 * detail row per account. It then uses SplitDates and SplitValues to turn the accounting date into
 * period start dates and spread each amount over monthly and weekly rows. Instance fields hold the
 * databases, company id and calendar type, so they must be set before the methods that read them
 * are called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Masters.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.Data.Common;

namespace Focus.Masters.BL
{
    public partial class Migration
    {
        /// <summary>
        /// Read once per instance. Most catch blocks below write to MigrationLog.txt only when this
        /// is true; MigrateBudgetDetails logs regardless.
        /// </summary>
        private bool bWriteLog = FConvert.ContainsLog();
        Dictionary<string, int> dicMasterNames = new Dictionary<string, int>();

        #region Declarations

        /// <summary>
        /// m_F7db is used by UpdateChangeFieldNames, which sets it through CreateF7DbConnection,
        /// and by CreateAttributeTables, which does not set it. m_F8db must already be set before
        /// any method here that queries it.
        /// </summary>
        private Database m_F7db = null;
        private Database m_F8db = null;

        /// <summary>
        /// Set by MigrateBudgetDetails and used as the database prefix in its budgs queries, as in
        /// code..budgs.
        /// </summary>
        private string m_sF7CompanyCode = string.Empty;
        string m_sPath = string.Empty;

        /// <summary>
        /// Passed to CreateExtraField by CreateInvTagField; nothing in this part assigns it, so it
        /// must be set before that call.
        /// </summary>
        int m_iCompanyId = 0;
        int m_iYearId = 0;
        string m_strMasterName = "";
        string m_strMainTableName = "";
        string m_strExtraTableName = "";
        int m_iDefaultLanguage = 0;
        int m_iAlternateLanguage = 0;
        int m_iF7AccountingDate = 0;

        #endregion

        #region Public methods

        /// <summary>
        /// Rewrites iCode on every reference row of the given year's tCore_Refrn table in one SQL
        /// statement. Any error is only logged, so the caller never learns of a failure.
        /// </summary>
        private void UpdateCustAccountInReferences(int iYearId)
        {
            try
            {

                // For year 3 the statement touches tCore_Refrn_3 and tCore_Data_3. Each reference
                // is matched to its data row by iBodyId and iRef, and the new code is iBookNo if
                // that account has iAccountType 7, otherwise iCode if that account has type 7.
                // When both qualify, the book account wins.
                string strQuery = string.Format(" update tCore_Refrn_{0} set iCode=NewCode" +
				" from 	tCore_Refrn_{0}"+
				"	inner join("+
    				"	Select iRef,tCore_Data_{0}.iBodyId, isnull(Book.iMasterId, Code.iMasterId) NewCode" +
				"	from tCore_Data_{0} "+
				"	inner join tCore_Refrn_{0} on tCore_Data_{0}.iBodyId= tCore_Refrn_{0}.iBodyId" +
				"	left join (Select iMasterId from mCore_Account where iAccountType =7 )Book on tCore_Data_{0}.iBookNo=Book.iMasterId"+
				"	left join (Select iMasterId from mCore_Account where iAccountType =7 )Code on tCore_Data_{0}.iCode=Code.iMasterId) Refrerences on tCore_Refrn_{0}.iBodyId=Refrerences.iBodyId"+ 
				"	and tCore_Refrn_{0}.iRef=Refrerences.iRef ",iYearId);

                DbCommand cmd = m_F8db.DbProviderFactory.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd = m_F8db.GetSqlStringCommand(strQuery.ToString());
                // A timeout of 0 lets the command run with no time limit, because the update can
                // span a whole year's data.
                cmd.CommandTimeout = 0;
                m_F8db.ExecuteNonQuery(cmd);
            }
            catch (Exception ex)
            {
                if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ToString()));
            }
        }

        /// <summary>
        /// Resets the three counters in the year's tCore_MaxIds table from the data actually
        /// stored, so that later inserts continue after the highest existing ids.
        /// </summary>
        private void MigrateUpdateMaxIdInTransaction(int iYearId)
        {
            try 
            {
                 // iTransactionId holds the location id in its upper 32 bits. For location 2, only
                 // ids from 8589934592 to 12884901887 count toward the maximum. The update has no
                 // WHERE clause and sets every row. On empty tables, MAX yields NULL, and that
                 // NULL is what gets written.
                 string strQuery = string.Format(@"declare @iHeaderId int
                                                select @iHeaderId = MAX(iHeaderId) from tCore_Header_{0}
                                                declare @iBodyId int
                                                select @iBodyId = MAX(iBodyId) from tCore_Data_{0}
                                                declare @iLocationId int
                                                select @iLocationId = iLocationId from mCore_Company
                                                declare @iTransactionId bigint
                                                select @iTransactionId = MAX(iTransactionId) from tCore_Data_{0} where cast(iTransactionId/4294967296 as int) = @iLocationId
                                                update tCore_MaxIds_{0}
                                                set iMaxHeaderId = @iHeaderId,
                                                iMaxBodyId = @iBodyId,
                                                iMaxTransactionId = @iTransactionId", iYearId);

                DbCommand cmd = m_F8db.DbProviderFactory.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd = m_F8db.GetSqlStringCommand(strQuery.ToString());
                cmd.CommandTimeout = 0;
                m_F8db.ExecuteNonQuery(cmd);
            }
            catch (Exception ex)
            {
                if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ToString()));
            }
        }
        
        /// <summary>
        /// Renames each listed F7 column and then updates its custflds entry, one item at a time
        /// and with no transaction. If item k fails, the changes for items before it stay in place,
        /// the method returns false, and strErrorMessage holds the exception text. An empty array
        /// changes nothing and returns true.
        /// </summary>
        public bool UpdateChangeFieldNames(string sCompanyCode, MigrationChangeField[] migrationChangeField, ref string strErrorMessage)
        {
            // This call is outside the try block, so a connection failure reaches the caller as an
            // exception rather than as a false return.
            CreateF7DbConnection(sCompanyCode);
            string strQuery = string.Empty;
            try
            {
                DbCommand cmd = null;

                for (int i = 0; i < migrationChangeField.Length; i++)
                {
                    // With the COLUMN type, sp_rename expects FieldName in table.column form.
                    // Values go in as parameters, not as text built into the SQL.
                    strQuery = "EXEC sp_rename @ObjectName, @NewName, 'COLUMN';";
                   
                    cmd = m_F7db.GetSqlStringCommand(strQuery.ToString());
                    cmd.CommandTimeout = 0;
                    m_F7db.AddInParameter(cmd, "@ObjectName", DbType.String, migrationChangeField[i].FieldName);
                    // The new column name is the value ValidateFieldName returns for EnglishName,
                    // with YH appended.
                    m_F7db.AddInParameter(cmd, "@NewName", DbType.String, ValidateFieldName(migrationChangeField[i].EnglishName) + "YH");
                    m_F7db.ExecuteNonQuery(cmd);

                    // The custflds row is found by its old Name and its TableName and receives
                    // EnglishName without the YH suffix. The column rename has already run at this
                    // point, so a failure here leaves the column renamed.
                    strQuery = "Update custflds Set Name = @EnglishName where Name = @Name and TableName = @TableName";

                    cmd = m_F7db.GetSqlStringCommand(strQuery.ToString());
                    cmd.CommandTimeout = 0;
                    m_F7db.AddInParameter(cmd, "@EnglishName", DbType.String, migrationChangeField[i].EnglishName);
                    m_F7db.AddInParameter(cmd, "@Name", DbType.String, migrationChangeField[i].Name);
                    m_F7db.AddInParameter(cmd, "@TableName", DbType.String, migrationChangeField[i].TableName);

                    m_F7db.ExecuteNonQuery(cmd);
                }

                return true;
            }
            catch (Exception ex)
            {
                // The exception text is returned through strErrorMessage in addition to the
                // optional log line.
                if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ToString()));
                strErrorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Creates prodattrs and prodattrsmap only when sys.objects has no object of that name, so
        /// running it again does nothing. Both tables reference mr001.MasterId. It uses m_F7db as
        /// already set and has no catch, so SQL errors reach the caller.
        /// </summary>
        public void CreateAttributeTables()
        {
            string strQuery = string.Empty;
            DbCommand cmd = null;

                //---------- 14/01/14 ---- ISS# 135487 = product Attributes &  ProductAttribute Map
                strQuery = string.Format(@" if not exists(Select * from sys.objects where name ='prodattrs')
                                        begin
                                        CREATE TABLE [dbo].[prodattrs](
	                                        [MasterId] [int] NOT NULL,
	                                        [AttrNo] [int] NOT NULL,
	                                        [Name] [varchar](30) NOT NULL,
	                                        [Code] [varchar](20) NULL
                                        ) ON [PRIMARY]


                                        ALTER TABLE [dbo].[prodattrs]  WITH CHECK ADD FOREIGN KEY([MasterId])
                                        REFERENCES [dbo].[mr001] ([MasterId])

                                        end

                                        if not exists(Select * from sys.objects where name ='prodattrsmap')
                                        begin
                                        CREATE TABLE [dbo].[prodattrsmap](
	                                        [MasterId] [int] NOT NULL,
	                                        [ProductGroupId] [int] NULL,
	                                        [Attr0] [varchar](30) NULL,
	                                        [Attr1] [varchar](30) NULL,
	                                        [Attr2] [varchar](30) NULL,
	                                        [Attr3] [varchar](30) NULL,
	                                        [Attr4] [varchar](30) NULL,
                                        PRIMARY KEY CLUSTERED 
                                        (
	                                        [MasterId] ASC
                                        )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
                                        ) ON [PRIMARY]

                                        ALTER TABLE [dbo].[prodattrsmap]  WITH CHECK ADD FOREIGN KEY([MasterId])
                                        REFERENCES [dbo].[mr001] ([MasterId])

                                        ALTER TABLE [dbo].[prodattrsmap]  WITH CHECK ADD FOREIGN KEY([ProductGroupId])
                                        REFERENCES [dbo].[mr001] ([MasterId])

                                        end");

                // The whole batch, with both IF NOT EXISTS blocks, runs as one command.
                cmd = m_F7db.GetSqlStringCommand(strQuery.ToString());
                cmd.CommandTimeout = 0;
                m_F7db.ExecuteNonQuery(cmd);
                //------------------- s 14/01/14 ---- ISS# 135487 = End
        }

        /// <summary>
        /// Adds the bDontMaintainBin extra field to the master mapped as inventory in TagsMapping,
        /// unless that master already has it. Errors are logged and returned through strErrorMsg,
        /// and CreateExtraField may also fill strErrorMsg.
        /// </summary>
        public void CreateInvTagField(string sCompanyCode, ref string strErrorMsg)
        {
            try 
            {               
                string strQuery =   string.Format("Select iF8TagId from TagsMapping where bInv=1");
                object objInvMId = m_F8db.ExecuteScalar(CommandType.Text, strQuery);
                // A null scalar, meaning no bInv=1 row, becomes 0, and 0 skips all further work.
                int iInvMId = Convert.ToInt32(objInvMId == null ? 0 : objInvMId);

                if (iInvMId > 0)
                {
                    // Counting the existing field first keeps the method repeatable: a second run
                    // finds a count of 1 and creates nothing.
                    strQuery = string.Format(string.Format("select count(*) from vmuCore_MasterFields where iMasterId ={0} and sFieldName ='bDontMaintainBin'", iInvMId));
                    objInvMId = m_F8db.ExecuteScalar(CommandType.Text, strQuery);
                    int iCount = Convert.ToInt32(objInvMId);

                    if (iCount == 0)
                    {
                        // The field is a hidden-off, optional, non-unique field shown on the
                        // General tab with default value 0. Its numeric type and control codes are
                        // passed through as they stand.
                        ExtraField objExtrafield = new ExtraField();
                        objExtrafield.MasterTypeId = iInvMId;
                        objExtrafield.FieldName = "bDontMaintainBin";
                        objExtrafield.DataTypeId = 2;
                        objExtrafield.DisplayControlId = 9;
                        objExtrafield.DefaultValue = "0";
                        objExtrafield.FieldCaption = "Dont Maintain Bin";
                        objExtrafield.Alias = "Dont Maintain Bin";
                        objExtrafield.MaxSize = 2;
                        objExtrafield.DisplayMember = "";
                        objExtrafield.ValueMember = "";
                        objExtrafield.TableType = false;
                        objExtrafield.TabCaption = "General";
                        objExtrafield.LinkMasterId = 0;
                        objExtrafield.ExternlTableName = "";
                        objExtrafield.Hidden = false;
                        objExtrafield.Mandatory = false;
                        objExtrafield.Multiline = false;
                        objExtrafield.ReadOnly = false;
                        objExtrafield.StdNarration = false;
                        objExtrafield.Unique = false;

                        MasterCustomization objMaster = new MasterCustomization();
                        objMaster.CreateExtraField(objExtrafield, ref strErrorMsg, m_iCompanyId);
                    }
                }
            }
            catch (Exception ex)
            {
                if (bWriteLog) FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ToString()));
                strErrorMsg = ex.Message;
            }

        }
        
        #region Migrate Budget to F-8

        /// <summary>
        /// Copies F7 budgets into the company's budget tables inside one transaction, rolling back
        /// and returning false on any failed insert or exception. Writes go in order: plan,
        /// revision per pass, type-detail row per account, then monthly and weekly rows.
        /// iAccountingDate is the start of the budget year, and iDayOfWeek (0 to 6) chooses the
        /// weekday that weekly periods start on.
        /// </summary>
        public bool MigrateBudgetDetails(string sF7CompanyCode, int iCompanyId, int iAccountingDate, short iDayOfWeek, ref string strErrorMessage)
        {
            string[] arrBudgetTypes = new string[2];
            m_sF7CompanyCode = sF7CompanyCode;

            // The connection for the transaction comes from this database object, so every write
            // below goes to the company given by iCompanyId.
            Database db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            DbTransaction trans = null;
            IDataReader dr;
            using (DbConnection con = db.CreateConnection())
            {
                try
                {
                    con.Open();
                    trans = con.BeginTransaction();

                    string strSQL = string.Empty;

                    // Each insert in this method ends with select @@IDENTITY, so ExecuteScalar
                    // returns the new row's id. The plan name is always BP001.
                    strSQL = string.Format("Insert Into tCore_BudgetPlanning(sPlan) Values('{0}'); select @@IDENTITY; ", "BP001");

                    DbCommand command = db.GetSqlStringCommand(strSQL);
                    command.CommandTimeout = 0;
                    int iBudgetPlanId = Convert.ToInt32(db.ExecuteScalar(trans, CommandType.Text, strSQL));
                    if (iBudgetPlanId <= 0)
                    {
                        trans.Rollback();
                        return false;
                    }

                    List<Budget> lstBudgetValues = null;
                    List<int> lstBudgetDates = null;
                    List<decimal> lstMonthlyValues = null;

                    // The array serves only as a loop bound: pass 0 and pass 1. The pass index is
                    // also stored as bReport on the revision.
                    for (int i = 0; i < arrBudgetTypes.Length; i++)
                    {
                        lstBudgetValues = new List<Budget>();
                        StringBuilder sbBudget = new StringBuilder();
                        if (i == 0)
                        {
                            // Each pass reads one fixed set of account types. An account whose
                            // type is in neither set is not migrated. bud0 is the yearly figure
                            // and bud1 to bud12 are the month figures.
                            sbBudget.AppendFormat(string.Format(@"Select party, dep, bud0, bud1, bud2, bud3, bud4, bud5, bud6, bud7, bud8, bud9, bud10, bud11, bud12 
                                                        From   {0}..budgs Budget with (readuncommitted) Inner Join 
                                                               mCore_Account with (readuncommitted) on Budget.party = mCore_Account.iMasterId 
                                                        Where iAccountType In (1,2,5,6,7,8,9,12,17,18,21,23,24,26,28,30,31,33,32,35,36,37) ", m_sF7CompanyCode));
                        }
                        else
                        {
                            sbBudget.AppendFormat(string.Format(@"Select party, dep, bud0, bud1, bud2, bud3, bud4, bud5, bud6, bud7, bud8, bud9, bud10, bud11, bud12 
                                                        From   {0}..budgs Budget with (readuncommitted) Inner Join 
                                                               mCore_Account with (readuncommitted) on Budget.party = mCore_Account.iMasterId 
                                                       Where iAccountType In (3,4,10,11,13,14,16,19,20,22,25,27,29,34,38) ", m_sF7CompanyCode));
                        }

                        // The reader is opened without the transaction argument, and it reads with
                        // readuncommitted hints. A NULL in any selected column makes a Convert
                        // call throw, and the catch then rolls back everything.
                        dr = db.ExecuteReader(CommandType.Text, sbBudget.ToString());
                        while (dr.Read())
                        {
                            Budget objBudget = new Budget();
                            objBudget.AccountId = Convert.ToInt32(dr["party"]);
                            objBudget.BudgetTag = Convert.ToInt32(dr["dep"]);
                            objBudget.BudgetValue = Convert.ToDecimal(dr["bud0"]);
                            objBudget.SplitedValues = new List<SplitVals>();
                            for (int j = 1; j <= 12; j++)
                            {
                                SplitVals splty = new SplitVals();
                                splty.Value = Convert.ToDecimal(dr["bud" + j]);
                                objBudget.SplitedValues.Add(splty);
                            }
                            lstBudgetValues.Add(objBudget);
                        }
                        dr.Close();


                        // A pass with no rows is skipped and creates no revision. If both passes
                        // are empty, only the plan row is committed.
                        if (lstBudgetValues != null && lstBudgetValues.Count != 0)
                        {
                            // Written values are revision 1, bYear 0, bReport equal to the pass
                            // index, bActive 1 and year 0. Only the first row's dep is stored as
                            // the revision's tag.
                            strSQL = string.Format(@"Insert Into tCore_BudgetRevision(iBudgetPlanId,iRevision,bYear,bReport,iBudgetTagId,bActive,iYearId) 
                                                   Values({0}, {1}, {2}, {3}, {4}, {5}, {6}); select @@IDENTITY;
                                                    ", iBudgetPlanId, 1, 0, i, lstBudgetValues[0].BudgetTag, 1, 0);

                            int iRevisionId = Convert.ToInt32(db.ExecuteScalar(trans, CommandType.Text, strSQL));
                            if (iRevisionId <= 0)
                            {
                                trans.Rollback();
                                return false;
                            }
                            if (lstBudgetValues != null)
                            {
                                for (int j = 0; j < lstBudgetValues.Count; j++)
                                {
                                    // One type-detail row per account holds the yearly amount. Its
                                    // id becomes the parent of that account's monthly and weekly
                                    // rows.
                                    strSQL = string.Format(@"Insert Into tCore_BPTypeDetails(iRevisionId,iAccountId,mBudgetValue,iType)
                                                             Values({0}, {1}, {2}, {3}); select @@IDENTITY; ", iRevisionId, lstBudgetValues[j].AccountId, lstBudgetValues[j].BudgetValue, 0);

                                    int iBPDetailsId = Convert.ToInt32(db.ExecuteScalar(trans, CommandType.Text, strSQL));
                                    if (iBPDetailsId <= 0)
                                    {
                                        trans.Rollback();
                                        return false;
                                    }

                                    if (lstBudgetValues != null && lstBudgetValues.Count > 0)
                                    {
                                        if (lstBudgetValues[j].SplitedValues != null)
                                        {
                                            bool bDistribute = false;
                                            // When the month figures add up to more than zero they
                                            // are used as given. Otherwise the yearly figure is
                                            // split evenly: bud0 of 1200 with all months zero
                                            // gives 100 per month.
                                            if (lstBudgetValues[j].SplitedValues.Sum(p => p.Value) > 0)
                                            {
                                                bDistribute = true;
                                            }

                                            // To split dates for Weekly and Monthly
                                            sbBudget = new StringBuilder();
                                            // The Weekly mode of SplitDates returns the accounting
                                            // date followed by the first day of each later month,
                                            // within one year. That is 12 entries when the date
                                            // falls on day 1 and 13 otherwise. Only the first 12
                                            // entries are used, paired with the 12 month amounts.
                                            lstBudgetDates = SplitDates("Weekly", iAccountingDate, iDayOfWeek).ToList();
                                            List<decimal> lstAmountWeekly = new List<decimal>();
                                            List<int> lstWeeklyDatesSplit = new List<int>();
                                            // The same per-month amounts go into the
                                            // tCore_BPMonthlyDetails batch and into
                                            // lstAmountWeekly, which is the input for the weekly
                                            // split below.
                                            for (int k = 0; k < lstBudgetValues[j].SplitedValues.Count; k++)
                                            {
                                                lstWeeklyDatesSplit.Add(lstBudgetDates[k]);
                                                lstAmountWeekly.Add((bDistribute == false ? (lstBudgetValues[j].BudgetValue / 12) : lstBudgetValues[j].SplitedValues[k].Value));
                                                sbBudget.AppendFormat(@"Insert Into tCore_BPMonthlyDetails(iBPDetailsId, mValue, iBudgetDate)
                                                            Values({0}, {1}, {2}); ", iBPDetailsId, (bDistribute == false ? (lstBudgetValues[j].BudgetValue / 12) : lstBudgetValues[j].SplitedValues[k].Value), lstBudgetDates[k]);
                                            }
                                            if (lstBudgetValues[j].SplitedValues.Count > 0)
                                            {

                                                // The batch holds 12 inserts. ExecuteNonQuery
                                                // returns the total rows affected, and a result of
                                                // zero rolls back the whole migration.
                                                int iRows = db.ExecuteNonQuery(trans, CommandType.Text, sbBudget.ToString());
                                                if (iRows <= 0)
                                                {
                                                    trans.Rollback();
                                                    return false;
                                                }
                                            }





                                            //------------- Monthly  ---------------------
                                            sbBudget = new StringBuilder();
                                            // The Monthly mode of SplitDates returns the
                                            // accounting date, then dates every 7 days starting at
                                            // the chosen weekday, and then the date one year after
                                            // the accounting date.
                                            lstBudgetDates = SplitDates("Monthly", iAccountingDate, iDayOfWeek).ToList();
                                            lstMonthlyValues = new List<decimal>();

                                            // Mode 2 spreads each month amount evenly over that
                                            // month's day count, starting from the accounting
                                            // date, and then sums the daily values falling between
                                            // consecutive dates from lstBudgetDates. For example,
                                            // 3000 in a 30-day month is 100 per day, so a full
                                            // 7-day period inside that month totals 700.
                                            lstMonthlyValues = SplitValues(lstAmountWeekly.ToList(), lstWeeklyDatesSplit, 2, iAccountingDate, 0, lstBudgetDates).ToList();

                                            for (int k = 0; k < lstMonthlyValues.Count; k++)
                                            {
                                                // SplitValues returns one value per entry of
                                                // lstBudgetDates, so each weekly row pairs a period
                                                // total with its start date.
                                                sbBudget.AppendFormat(@"Insert Into tCore_BPWeeklyDetails(iBPDetailsId, mValue, iBudgetDate)
                                                            Values({0}, {1}, {2}); ", iBPDetailsId, lstMonthlyValues[k], lstBudgetDates[k]);
                                            }
                                            // SplitedValues always has 12 entries here, so this
                                            // batch always runs.
                                            if (lstBudgetValues[j].SplitedValues.Count > 0)
                                            {
                                                int iRows = db.ExecuteNonQuery(trans, CommandType.Text, sbBudget.ToString());
                                                if (iRows <= 0)
                                                {
                                                    trans.Rollback();
                                                    return false;
                                                }
                                            }
                                            //-------------- End Monthly  ------------------
                                        }
                                    }
                                }
                            }
                            else { return false; }
                        }
                    }
                    // The commit happens only after both passes finish; every earlier return has
                    // already rolled back.
                    trans.Commit();
                    return true;

                }

                catch (Exception ex)
                {
                    // This method logs without checking bWriteLog. A null list from SplitDates or
                    // SplitValues also ends up here, through the ToList calls.
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ToString()));
                    if (trans != null) trans.Rollback();
                    return false;
                }
            }
        }


        /// <summary>
        /// Builds period start dates for the year that begins at iAccountigDate, using the calendar
        /// type in m_objCalType. An unknown strSplitType returns an empty list, and any exception
        /// returns null.
        /// </summary>
        public List<int> SplitDates(string strSplitType, int iAccountigDate, short iDayOfWeek)
        {
            try
            {
                Date iFromDate = new Date(iAccountigDate, m_objCalType);
                Date iFirstDate = new Date(iFromDate.Year, iFromDate.Month, 1, m_objCalType);
                // Both modes stop at this date, one calendar year after the start.
                Date iToDate = iFromDate.Add(1, DateAdd.Year);
                List<int> lstSplitDates = new List<int>();
                string strDay;

                switch (strSplitType)
                {
                    case "Weekly":
                        // The first entry is the start date itself. After that, iFirstDate moves
                        // from day 1 of the start month one month at a time, so every later entry
                        // is a first-of-month date before iToDate.
                        while (iFromDate < iToDate)
                        { lstSplitDates.Add(iFromDate.Value); iFirstDate = iFirstDate.Add(1, DateAdd.Month); iFromDate = iFirstDate; }
                        break;
                    case "Monthly":
                        // iDayOfWeek must be 0 to 6. Any other value makes AccountingDay return
                        // null, which matches no day name, so the search loop below would never
                        // stop.
                        strDay = AccountingDay(iDayOfWeek);
                        string strCurrDay = new Date().IntToDate(iAccountigDate).DayOfWeek.ToString();
                        Date dTempDate = iFromDate;
                        // When the start date is not the chosen weekday, this searches forward one
                        // day at a time for the next date that is. For a Wednesday start with
                        // iDayOfWeek 1 (Monday), dTempDate ends up 5 days later.
                        if (strDay != strCurrDay)
                        {
                            dTempDate = iFromDate.Add(1, DateAdd.Day);
                            short iCount = 0;
                            do
                            {
                                strCurrDay = dTempDate.IntToDate(dTempDate.Value).DayOfWeek.ToString();
                                if (strDay == strCurrDay)
                                { iCount = 1; }
                                else
                                { dTempDate = dTempDate.Add(1, DateAdd.Day); }

                            }
                            while (iCount == 0);
                        }
                        else
                        {
                            dTempDate = new Date(iAccountigDate, m_objCalType);
                        }

                        // k marks the first pass: after adding the start date, the loop jumps to
                        // dTempDate, and after that it steps 7 days each time.
                        short k = 0;
                        while (iFromDate < iToDate)
                        {
                            lstSplitDates.Add(iFromDate.Value);
                            if (k == 0)
                            {
                                iFromDate = dTempDate;
                            }
                            else
                            {
                                iFromDate = iFromDate.Add(7, DateAdd.Day);
                            }
                            k = 1;
                        }
                        // The loop leaves iFromDate on or past iToDate. Stepping back day by day
                        // lands exactly on iToDate, so both branches end the list with the
                        // year-end date.
                        if (iFromDate != iToDate)
                        {
                            for (; iFromDate > iToDate; iFromDate = iFromDate.Add(-1, DateAdd.Day)) { }
                            lstSplitDates.Add(iFromDate.Value);
                        }
                        else { lstSplitDates.Add(iFromDate.Value); }
                        break;
                }
                return lstSplitDates;
            }
            catch (Exception ex)
            {
                ex.ToString();
                return null;
            }
        }

        /// <summary>
        /// Spreads each input amount evenly over days starting at iAccountingDate, then sums those
        /// daily values into new periods. Mode 1 gives 12 month totals plus a trailing 0. Mode 2
        /// gives one total per entry of lstNewDates. Any other mode returns null, and so does any
        /// exception.
        /// </summary>
        private List<decimal> SplitValues(List<decimal> lstValue, List<int> lstBDate, int iSplitType, int iAccountingDate, short iCalId, List<int> lstNewDates)
        {
            try
            {
                int iNewValue = 0;
                int iTmpCt = 0;
                int iSpltCount = 0;
                int iCount = 0;
                int iCurrentDate = iAccountingDate;

                List<SplitValueDate> lstSplitValueDate = new List<SplitValueDate>();
                List<decimal> lstNewValue = null;
                int iStartDate = 0;
                int iEndDate = 0;

                switch (iSplitType)
                {
                
                    // lstBDate holds period start dates. Each amount is divided over the days of
                    // its own period.
                    case 1: //**Weekly
                       
                        for (int i = 0; i < lstBDate.Count(); i++)
                        {
                            if (i == 0)
                            {
                                // The first period's length is the gap to the next start date, so
                                // this mode needs at least two dates.
                                TimeSpan Datediff = new Date(m_objCalType).IntToDate(lstBDate[i]) - new Date(m_objCalType).IntToDate(lstBDate[i + 1]);

                                iCount = System.Math.Abs(Datediff.Days); // To get the unsigned value
                                iTmpCt = iCount;
                            }
                            else if (i == lstBDate.Count() - 1)
                            {

                                // The last period runs to one year after the accounting date.
                                // Every period in between counts as 7 days.
                                TimeSpan Datediff = new Date(m_objCalType).IntToDate(lstBDate[i]) - new Date(m_objCalType).IntToDate(iAccountingDate).AddYears(1);
                                iCount = System.Math.Abs(Datediff.Days);
                                iTmpCt = iCount;
                            }
                            else
                            {
                                iCount = 7;
                                iTmpCt = 7;
                            }

                            iCount = iSpltCount + iCount;
                            // The inner loop runs exactly the period's day count, adding one dated
                            // entry per day. iSpltCount only offsets the loop counter and does not
                            // change how many entries are added.
                            for (int j = iSpltCount; j < iCount; j++)
                            {
                                lstSplitValueDate.Add(new SplitValueDate()
                                {
                                    Date = iCurrentDate,
                                    Value = lstValue[i] / iTmpCt
                                });

                                iCurrentDate = new Date(iCurrentDate, m_objCalType).Add(1, DateAdd.Day).Value;
                            }
                            iSpltCount = iCount + 1;
                        }

                        // Twelve monthly buckets start at the accounting date, each ending one
                        // month later, with a 0 appended after them.
                        lstNewValue = new List<decimal>();
                        iStartDate = iAccountingDate;
                        iEndDate = 0;
                        for (int i = 0; i < 12; i++)
                        {
                            iEndDate = new Date(iStartDate, m_objCalType).Add(1, DateAdd.Month).Value;
                            lstNewValue.Add(lstSplitValueDate.Where(p => p.Date >= iStartDate && p.Date < iEndDate).Sum(s => s.Value));
                            iStartDate = iEndDate;
                        }
                        lstNewValue.Add(0);

                        break;

                    // lstBDate holds one date per amount, and the month of that date decides the
                    // divisor.
                    case 2: //**Monthly     
                       
                        for (int i = 0; i < lstValue.Count(); i++)
                        {
                            // A 31-day month divides its amount by 31 and adds 31 daily entries.
                            // Days run on continuously from the accounting date, so they follow
                            // the count of days in each month rather than calendar month edges.
                            iNewValue = DateTime.DaysInMonth(new Date(lstBDate[i], m_objCalType).Year, new Date(lstBDate[i], m_objCalType).Month);

                            iCount = iSpltCount + iNewValue;
                            for (int j = iSpltCount; j < iCount; j++)
                            {
                                lstSplitValueDate.Add(new SplitValueDate()
                                {
                                    Date = iCurrentDate,
                                    Value = lstValue[i] / iNewValue
                                });

                                iCurrentDate = (int)new Date(iCurrentDate, m_objCalType).Add(1, DateAdd.Day);
                            }
                            iSpltCount = iCount;
                        }

                        lstNewValue = new List<decimal>();
                        iStartDate = iAccountingDate;
                        // Bucket c covers the days from its start up to lstNewDates[c+1]. The
                        // running start begins at iAccountingDate, which is the first entry
                        // SplitDates returns.
                        for (int iCnt = 0; iCnt < lstNewDates.Count; iCnt++)
                        { 
                            // The final bucket ends one year after the accounting date. With
                            // SplitDates' trailing year-end entry, that bucket is empty and sums
                            // to 0.
                            if(iCnt != lstNewDates.Count -1)
                            iEndDate = lstNewDates[iCnt + 1];
                            else if(iCnt == lstNewDates.Count -1)
                                iEndDate = new Date(iAccountingDate, m_objCalType).Add(1, DateAdd.Year).Value;

                            lstNewValue.Add(lstSplitValueDate.Where(p => p.Date >= iStartDate && p.Date < iEndDate).Sum(s => s.Value));
                            iStartDate = iEndDate;
                        }

                        break;

      
                }

                return lstNewValue;
            }
            catch (Exception ex)
            {
                ex.ToString();
                return null;
            }
        }

        /// <summary>
        /// Maps 0 to 6 to the weekday names System.DayOfWeek uses, starting with Sunday as 0, so
        /// that the result can be compared with DayOfWeek.ToString(). Any other value returns null.
        /// </summary>
        private string AccountingDay(int iDayOfWeek)
        {
            if (iDayOfWeek == 0) return "Sunday";
            else if (iDayOfWeek == 1) return "Monday";
            else if (iDayOfWeek == 2) return "Tuesday";
            else if (iDayOfWeek == 3) return "Wednesday";
            else if (iDayOfWeek == 4) return "Thursday";
            else if (iDayOfWeek == 5) return "Friday";
            else if (iDayOfWeek == 6) return "Saturday";
            else return null;
        }

        #endregion

        #endregion
    }

}
