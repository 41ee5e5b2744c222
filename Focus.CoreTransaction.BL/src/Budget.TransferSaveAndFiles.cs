/*
 * Saves budget transfers as pairs of "from" and "to" rows in mCore_ReviseBudget_Details, then, per
 * row, adds the transferred value and quantity to confirmed budget rows and their yearly,
 * quarterly or monthly split rows, either straight away or only once authorization allows it. A
 * second group stores, copies and reads attachment files kept against a revision in
 * mCore_BudgetFileDetails. The transfer methods run on the class-level m_Trans and never open or
 * commit it, so a caller must have started that transaction first. The file methods that open
 * their own connection assign a new transaction to m_Trans and commit or roll it back themselves.
 * Failures are reported through a ref string message rather than by throwing.
 */
using System;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Collections.Generic;
using Focus.CoreTransaction.DataStructs;
using Focus.Common;
using Focus.Transactions.DataStructs;
using Focus.Common.DataStructs;
using System.Data.SqlClient;
using Focus.Masters.DataStructs;


namespace Focus.CoreTransaction.BL
{
    public partial class Budget : IBudget
    {
        #region Transfer Budget

        /// <summary>
        /// For each body row, inserts a from row and a to row under iReviseId, appends their new
        /// identity values to lstFromReviseDetailId and lstToReviseDetailId, and then applies the
        /// amounts through UpdateReviseBudgetStatus and UpdateSplitBudgetDetails. The return values
        /// of those two helpers are not read, so a true result can still come back with a message
        /// in strError. Returns false only when an authorization is needed but iBudgetId is not
        /// positive, or when an exception is caught.
        /// </summary>
        public bool SaveTransferBudgetDetails(int iCompanyId, string PlanName, string Version, int iBudgetId, ref int iReviseId, int iReviseNo, int iStatus,ref bool bAuthDefined,
          List<ReviseBudgetDetails> lstTransferBudgetBody, List<TBSplitBudget> lstTBSplitBudget, BudgetSplitType eBudgetFromSplitType, BudgetSplitType eBudgetToSplitType, 
           ref List<int> lstFromReviseDetailId, ref List<int> lstToReviseDetailId, ref string strError)
        {

            int iFromRevDetailId = 0;
            int iToRevDetailId = 0;
            int iAuthId = 0;
            int iScreenId = 4;
            // Text passed to GetBudgetAuthorization together with iScreenId to describe the
            // request.
            string strDescription = "Transfer Budget Authorization --> Plan Name: " + PlanName + " and Revision No: " + Version ?? "";     
            try
            {
                // Read once, before the loop. A non-empty list sends rows through the
                // authorization branch below, while a null or empty list applies amounts directly;
                // a message this call leaves in strError also steers rows to the direct branch.
                List<AuthorizationDetails> lstauth = GetBudgetAuthDetails(iCompanyId, BudgetScreenType.TransferBudget, ref strError);
                string strSqlCmd = string.Empty;
                for (int i = 0; i < lstTransferBudgetBody.Count; i++)
                {
                    TransferBudget objTransferBudgetFrom = lstTransferBudgetBody[i].TransferBudgetFrom;
                    // The from row stores 0 in iMainBudgetConfirmId. SELECT @@Identity returns the
                    // identity of the row just inserted, and isnull turns a missing identity into
                    // 0, which the > 0 checks below then skip.
                    strSqlCmd = @"insert into mCore_ReviseBudget_Details (iReviseId,iBudgetConfirmId,iAccountId,iProductId,iTag1,iTag2,iTag3,fQuantity,fValue,iStatus,iMainBudgetConfirmId,sRemarks)
                                    values (@Param0,@Param1,@Param2,@Param3,@Param4,@Param5,@Param6,@Param7,@Param8,@Param9,@Param10,@Param11)
                                    select isnull(@@Identity,0) iReviseDetailId ";

                    DbCommand dbCmd = m_objDB.GetSqlStringCommand(strSqlCmd);
                    m_objDB.AddInParameter(dbCmd, "@Param0", System.Data.DbType.Int32, iReviseId);
                    m_objDB.AddInParameter(dbCmd, "@Param1", System.Data.DbType.Int32, objTransferBudgetFrom.BudgetConfirmId);
                    m_objDB.AddInParameter(dbCmd, "@Param2", System.Data.DbType.Int32, objTransferBudgetFrom.AccountId);
                    m_objDB.AddInParameter(dbCmd, "@Param3", System.Data.DbType.Int32, objTransferBudgetFrom.ProductId);
                    m_objDB.AddInParameter(dbCmd, "@Param4", System.Data.DbType.Int32, objTransferBudgetFrom.Tag1);
                    m_objDB.AddInParameter(dbCmd, "@Param5", System.Data.DbType.Int32, objTransferBudgetFrom.Tag2);
                    m_objDB.AddInParameter(dbCmd, "@Param6", System.Data.DbType.Int32, objTransferBudgetFrom.Tag3);
                    m_objDB.AddInParameter(dbCmd, "@Param7", System.Data.DbType.Decimal, objTransferBudgetFrom.Quantity);
                    m_objDB.AddInParameter(dbCmd, "@Param8", System.Data.DbType.Decimal, objTransferBudgetFrom.BudgetValue);
                    m_objDB.AddInParameter(dbCmd, "@Param9", System.Data.DbType.Int32, iStatus);
                    m_objDB.AddInParameter(dbCmd, "@Param10", System.Data.DbType.Int32, 0);
                    m_objDB.AddInParameter(dbCmd, "@Param11", System.Data.DbType.String, objTransferBudgetFrom.Narration == null ? "" : objTransferBudgetFrom.Narration);

                    // Runs inside m_Trans, so these inserts commit or roll back together with the
                    // caller's transaction.
                    iFromRevDetailId = Convert.ToInt32(m_objDB.ExecuteScalar(dbCmd, m_Trans));
                    // Only positive ids are appended, so list positions match body row positions
                    // only while every insert returns an id.
                    if (iFromRevDetailId > 0) { lstFromReviseDetailId.Add(iFromRevDetailId); }

                    TransferBudget objTransferBudgetTo = lstTransferBudgetBody[i].TransferBudgetTo;
                    strSqlCmd = @"insert into mCore_ReviseBudget_Details (iReviseId,iBudgetConfirmId,iAccountId,iProductId,iTag1,iTag2,iTag3,fQuantity,fValue,iStatus,iMainBudgetConfirmId,sRemarks)
                                    values (@Param0,@Param1,@Param2,@Param3,@Param4,@Param5,@Param6,@Param7,@Param8,@Param9,@Param10,@Param11)
                                    select isnull(@@Identity,0) iReviseDetailId ";

                    dbCmd = m_objDB.GetSqlStringCommand(strSqlCmd);
                    m_objDB.AddInParameter(dbCmd, "@Param0", System.Data.DbType.Int32, iReviseId);
                    m_objDB.AddInParameter(dbCmd, "@Param1", System.Data.DbType.Int32, objTransferBudgetTo.BudgetConfirmId);
                    m_objDB.AddInParameter(dbCmd, "@Param2", System.Data.DbType.Int32, objTransferBudgetTo.AccountId);
                    m_objDB.AddInParameter(dbCmd, "@Param3", System.Data.DbType.Int32, objTransferBudgetTo.ProductId);
                    m_objDB.AddInParameter(dbCmd, "@Param4", System.Data.DbType.Int32, objTransferBudgetTo.Tag1);
                    m_objDB.AddInParameter(dbCmd, "@Param5", System.Data.DbType.Int32, objTransferBudgetTo.Tag2);
                    m_objDB.AddInParameter(dbCmd, "@Param6", System.Data.DbType.Int32, objTransferBudgetTo.Tag3);
                    m_objDB.AddInParameter(dbCmd, "@Param7", System.Data.DbType.Decimal, objTransferBudgetTo.Quantity);
                    m_objDB.AddInParameter(dbCmd, "@Param8", System.Data.DbType.Decimal, objTransferBudgetTo.BudgetValue);
                    m_objDB.AddInParameter(dbCmd, "@Param9", System.Data.DbType.Int32, iStatus);
                    // The to row stores the from side's BudgetConfirmId in iMainBudgetConfirmId,
                    // which links the two rows of the pair.
                    m_objDB.AddInParameter(dbCmd, "@Param10", System.Data.DbType.Int32, objTransferBudgetFrom.BudgetConfirmId);
                    m_objDB.AddInParameter(dbCmd, "@Param11", System.Data.DbType.String, objTransferBudgetTo.Narration == null ? "" : objTransferBudgetTo.Narration);

                    iToRevDetailId = Convert.ToInt32(m_objDB.ExecuteScalar(dbCmd, m_Trans));
                    if (iToRevDetailId > 0) { lstToReviseDetailId.Add(iToRevDetailId); }

                    // Amounts are applied only when both inserts of this pair returned an id;
                    // otherwise the row is saved but nothing is adjusted.
                    if (iFromRevDetailId > 0 && iToRevDetailId > 0)
                    {
                        // Only the split entry for row i is passed on.
                        List<TBSplitBudget> lstRowSplit = lstTBSplitBudget != null && i < lstTBSplitBudget.Count ? new List<TBSplitBudget> { lstTBSplitBudget[i] } : null;
                        // Authorization is used only when setup rows exist and no message is
                        // pending. Any text already in strError, even from an earlier row, sends
                        // this row to the direct branch instead.
                        if (lstauth != null && lstauth.Count > 0 && strError.Length == 0)
                        {
                            // A non-positive iBudgetId ends the whole call with false. Rows
                            // inserted earlier in this loop are not removed here; they stay in
                            // m_Trans for the caller to commit or roll back.
                            if (iBudgetId > 0 && objTransferBudgetFrom != null)
                            {
                                // The class-level flag bLastRow is set only on the final body row,
                                // before its authorization request is made.
                                if (i == lstTransferBudgetBody.Count - 1)
                                {
                                    bLastRow = true;
                                }
                                // The request is keyed on the revision and the from detail id
                                // only; the to row's id is not passed.
                                BudgetAuth objauth = new BudgetAuth();
                                objauth.RevisonReviseId = iReviseId;
                                objauth.DetailId = iFromRevDetailId;
                                objauth.Status = 0;
                                objauth.BudgetType = true;
                                objauth.ScreenType = ReviseBudgetType.FirstRevision;
                                GetBudgetAuthorization(iCompanyId, objauth, ref m_Trans, ref iAuthId, ref strError, strDescription, iScreenId);
                                // bChkAuth is a class-level flag checked right after
                                // GetBudgetAuthorization. When it is not set, this row's confirmed
                                // budget and split amounts are left unchanged here.
                                if (bChkAuth)
                                {

                                    // Each side is adjusted only when it points at a confirmed
                                    // budget row; a BudgetConfirmId of 0 skips that side.
                                    if (objTransferBudgetFrom.BudgetConfirmId > 0)
                                    {
                                        // The side's BudgetValue and Quantity are added as they
                                        // are, so a reduction must arrive as a negative amount.
                                        UpdateReviseBudgetStatus(iCompanyId, iReviseId, objTransferBudgetFrom, ref strError);
                                    }
                                    if (objTransferBudgetTo.BudgetConfirmId > 0)
                                    {
                                        UpdateReviseBudgetStatus(iCompanyId, iReviseId, objTransferBudgetTo, ref strError);
                                    }
                                    // lstRowSplit holds at most the split entry for this row; when
                                    // the split list is null or shorter than the body, it is null
                                    // and no split row changes.
                                    UpdateSplitBudgetDetails(iCompanyId, lstRowSplit, eBudgetFromSplitType, eBudgetToSplitType, ref strError);
                                }
                            }
                            else
                            {
                                strError = "Can not find budget for authorization";
                                return false;
                            }

                        }
                        else
                        {
                            // Direct branch, used when there is no authorization setup or when a
                            // message is already pending.
                            if (objTransferBudgetFrom.BudgetConfirmId > 0)
                            {
                                // Only these two messages are cleared, so a missing authorization
                                // setup does not leave an error behind after a direct update. Any
                                // other pending message is kept and passed on to the helper.
                                if (strError == "Authorization not found" || strError == "Authorization Details not found")
                                {
                                    strError = "";
                                }
                                UpdateReviseBudgetStatus(iCompanyId, iReviseId, objTransferBudgetFrom, ref strError);
                            }
                            if (objTransferBudgetTo.BudgetConfirmId > 0)
                            {
                                if (strError == "Authorization not found" || strError == "Authorization Details not found")
                                {
                                    strError = "";
                                }
                                UpdateReviseBudgetStatus(iCompanyId, iReviseId, objTransferBudgetTo, ref strError);
                            }
                            // With lstRowSplit null, UpdateSplitBudgetDetails returns false
                            // without running any command.
                            UpdateSplitBudgetDetails(iCompanyId, lstRowSplit, eBudgetFromSplitType, eBudgetToSplitType, ref strError);
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // Only the message is kept. Commands that already ran are not undone here and
                // remain in m_Trans.
                strError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Inserts the per-period split lines of a transfer into the revision split tables, one row
        /// per detail line with a non-zero amount, inside the passed Trans. Split entry i is paired
        /// with lstFromReviseDetailId[i] and lstToReviseDetailId[i], so both lists must be at least
        /// as long as the split list. A shorter list throws, and the catch returns whatever bSave
        /// held at that point. Returns true once at least one row was inserted.
        /// </summary>
        private bool SaveTransferBudget_SplitDetails(int iCompanyId, List<TBSplitBudget> lstTBSplitBudget, BudgetSplitType eBudgetFromSplitType, BudgetSplitType eBudgetToSplitType,
                                                      List<int> lstFromReviseDetailId, List<int> lstToReviseDetailId, ref DbTransaction Trans, ref string strError)
        {
            bool bSave = false;
            DbCommand DbCmd = null;
            string strSqlCmd = string.Empty;
            string strSplitTable = string.Empty;

            string strFromSplitTable = string.Empty;
            string strToSplitTable = string.Empty;

            // Only Yearly, Quarterly and Monthly map to a table; any other value leaves the table
            // name empty.
            switch (eBudgetFromSplitType)
            {
                case BudgetSplitType.Yearly:
                    strFromSplitTable = "mCore_RBudget_Yearly";
                    break;
                case BudgetSplitType.Quarterly:
                    strFromSplitTable = "mCore_RBudget_Quarterly";
                    break;
                case BudgetSplitType.Monthly:
                    strFromSplitTable = "mCore_RBudget_Monthly";
                    break;
            }

            switch (eBudgetToSplitType)
            {
                case BudgetSplitType.Yearly:
                    strToSplitTable = "mCore_RBudget_Yearly";
                    break;
                case BudgetSplitType.Quarterly:
                    strToSplitTable = "mCore_RBudget_Quarterly";
                    break;
                case BudgetSplitType.Monthly:
                    strToSplitTable = "mCore_RBudget_Monthly";
                    break;
            }

            try
            {
                if (lstTBSplitBudget?.Count > 0)
                {
                    for (int i = 0; i < lstTBSplitBudget.Count; i++)
                    {
                        if (lstTBSplitBudget[i] != null)
                        {
                            if (lstTBSplitBudget[i].lstTBSplitBudgetDetails?.Count > 0)
                            {
                                for (int j = 0; j < lstTBSplitBudget[i].lstTBSplitBudgetDetails.Count; j++)
                                {
                                    int iBudgetConfirmId = 0;
                                    int iReviseDetailId = 0;

                                    // A non-zero reduce amount picks the from side, and only when
                                    // both reduce amounts are zero does a non-zero add amount pick
                                    // the to side. When all four are zero, iBudgetConfirmId stays
                                    // 0 and the insert below is skipped.
                                    if (Math.Abs(lstTBSplitBudget[i].lstTBSplitBudgetDetails[j].ReduceValue) > 0
                                        || Math.Abs(lstTBSplitBudget[i].lstTBSplitBudgetDetails[j].ReduceQty) > 0)
                                    {
                                        iBudgetConfirmId = lstTBSplitBudget[i].lstTBSplitBudgetDetails[j].FromBudgetConfirmId;
                                        iReviseDetailId = lstFromReviseDetailId[i];
                                        strSplitTable = strFromSplitTable;
                                    }
                                    else if (Math.Abs(lstTBSplitBudget[i].lstTBSplitBudgetDetails[j].AddValue) > 0
                                        || Math.Abs(lstTBSplitBudget[i].lstTBSplitBudgetDetails[j].AddQty) > 0)
                                    {
                                        iBudgetConfirmId = lstTBSplitBudget[i].lstTBSplitBudgetDetails[j].ToBudgetConfirmId;
                                        iReviseDetailId = lstToReviseDetailId[i];
                                        strSplitTable = strToSplitTable;
                                    }

                                    // Value and quantity fall back separately. Example:
                                    // ReduceValue 0, AddValue 500, ReduceQty -3 picks the from
                                    // side because the quantity is non-zero, and then stores value
                                    // 500 with quantity -3.
                                    decimal reduceValue = Math.Abs(lstTBSplitBudget[i].lstTBSplitBudgetDetails[j].ReduceValue) > 0 ? lstTBSplitBudget[i].lstTBSplitBudgetDetails[j].ReduceValue : lstTBSplitBudget[i].lstTBSplitBudgetDetails[j].AddValue;
                                    decimal reduceQty = Math.Abs(lstTBSplitBudget[i].lstTBSplitBudgetDetails[j].ReduceQty) > 0 ? lstTBSplitBudget[i].lstTBSplitBudgetDetails[j].ReduceQty : lstTBSplitBudget[i].lstTBSplitBudgetDetails[j].AddQty;
                                    int iDate = lstTBSplitBudget[i].lstTBSplitBudgetDetails[j].Date;
                                    // A zero confirm id, from an all-zero line or an unset
                                    // FromBudgetConfirmId or ToBudgetConfirmId, skips the line.
                                    if (iBudgetConfirmId > 0)
                                    {
                                        // The insert names no columns, so the parameter order
                                        // (confirm id, date, quantity, value, revise detail id)
                                        // must follow the split table's column order.
                                        strSqlCmd = string.Format(" Insert Into {0} Values(@Param0,@Param1,@Param2,@Param3,@Param4)", strSplitTable);
                                        DbCmd = null;
                                        DbCmd = m_objDB.GetSqlStringCommand(strSqlCmd);
                                        m_objDB.AddInParameter(DbCmd, "@Param0", DbType.Int32, iBudgetConfirmId);
                                        m_objDB.AddInParameter(DbCmd, "@Param1", DbType.Int32, iDate);
                                        m_objDB.AddInParameter(DbCmd, "@Param2", DbType.Decimal, reduceQty);
                                        m_objDB.AddInParameter(DbCmd, "@Param3", DbType.Decimal, reduceValue);
                                        m_objDB.AddInParameter(DbCmd, "@Param4", DbType.Int32, iReviseDetailId);
                                        // A CommandTimeout of 0 means ADO.NET waits with no time
                                        // limit.
                                        DbCmd.CommandTimeout = 0;
                                        m_objDB.ExecuteNonQuery(DbCmd, Trans);
                                        bSave = true;
                                    }
                                }
                            }
                        }
                    }
                }
                // Stays false when the list is null or empty, or when no line qualified for an
                // insert.
                return bSave;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return bSave;
            }
        }

        /// <summary>
        /// Inserts one mCore_BudgetFileDetails row per file under iReviseId, using the caller's
        /// m_Trans. Files already stored for the revision are left in place.
        /// </summary>
        public void SaveTransferBudgetFileDetails(int iCompanyId, int iReviseId, ReviseBudgetType eReviseBudgetType, List<BudgetFileDetails> lstBudgetFileDetails, ref string strErrorMessage)
        {
            DbCommand cmd = null;
            string sqlcmd = string.Empty;
            try
            {
                for (int i = 0; i < lstBudgetFileDetails.Count; i++)
                {
                    cmd = m_objDB.DbProviderFactory.CreateCommand();
                    cmd.CommandType = CommandType.Text;
                    // The command text has no format placeholders, so the values reach the
                    // database only through the parameters below. Convert.ToBase64String throws
                    // when FileContent is null, which ends the loop through the catch.
                    sqlcmd = string.Format(" INSERT INTO mCore_BudgetFileDetails (iReviseId,iBudgetType,FileName,FileContent) VALUES (@Param0,@Param1,@Param2,@Param3)"
                                                , iReviseId, eReviseBudgetType, Convert.ToString(lstBudgetFileDetails[i].FileName), Convert.ToBase64String(lstBudgetFileDetails[i].FileContent));
                    m_objDB.AddInParameter(cmd, "@Param0", DbType.Int32, iReviseId);
                    // The enum value is passed to an Int32 parameter, so its numeric value is what
                    // gets stored in iBudgetType.
                    m_objDB.AddInParameter(cmd, "@Param1", DbType.Int32, eReviseBudgetType);
                    m_objDB.AddInParameter(cmd, "@Param2", DbType.String, lstBudgetFileDetails[i].FileName);
                    m_objDB.AddInParameter(cmd, "@Param3", DbType.Binary, lstBudgetFileDetails[i].FileContent);
                    cmd.CommandText = sqlcmd.ToString();
                    m_objDB.ExecuteNonQuery(cmd, m_Trans);
                }
            }
            catch (Exception ex)
            {
                // ex.ToString also carries the stack trace. Files inserted before the failure stay
                // in m_Trans.
                strErrorMessage = ex.ToString();
            }
        }
        /// <summary>
        /// Stores files for a revision in its own transaction. For LastRevision it first deletes
        /// every file of iReviseId, so the list replaces the stored set. Either all changes commit
        /// or, on any exception, all roll back. m_objDB is created on first use when no database is
        /// set.
        /// </summary>
        public void SaveBudgetFileDetails(int iCompanyId, int iReviseId, ReviseBudgetType eReviseBudgetType, List<BudgetFileDetails> lstBudgetFileDetails, ref string strErrorMessage)
        {
            if (m_objDB == null)
            {
                m_objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            DbConnection con = null;
            DbCommand cmd = null;
            string sqlcmd = string.Empty;
            try
            {
                con = m_objDB.CreateConnection();
                con.Open();
                // Assigns the class field m_Trans, replacing any transaction it held.
                m_Trans = con.BeginTransaction(IsolationLevel.ReadUncommitted);
                if (eReviseBudgetType == ReviseBudgetType.LastRevision)
                {
                    sqlcmd = "delete from mCore_BudgetFileDetails where iReviseId=@Param0";
                    cmd = m_objDB.GetSqlStringCommand(sqlcmd);
                    m_objDB.AddInParameter(cmd, "@Param0", DbType.Int32, iReviseId);
                    m_objDB.ExecuteNonQuery(cmd, m_Trans);
                }
                // An empty list with LastRevision still commits the delete, which leaves the
                // revision with no files.
                for (int i = 0; i < lstBudgetFileDetails.Count; i++)
                {
                    cmd = m_objDB.DbProviderFactory.CreateCommand();
                    cmd.CommandType = CommandType.Text;
                    sqlcmd = string.Format(" INSERT INTO mCore_BudgetFileDetails (iReviseId,iBudgetType,FileName,FileContent) VALUES (@Param0,@Param1,@Param2,@Param3)"
                                                , iReviseId, eReviseBudgetType, Convert.ToString(lstBudgetFileDetails[i].FileName), Convert.ToBase64String(lstBudgetFileDetails[i].FileContent));
                    m_objDB.AddInParameter(cmd, "@Param0", DbType.Int32, iReviseId);
                    m_objDB.AddInParameter(cmd, "@Param1", DbType.Int32, eReviseBudgetType);
                    m_objDB.AddInParameter(cmd, "@Param2", DbType.String, lstBudgetFileDetails[i].FileName);
                    m_objDB.AddInParameter(cmd, "@Param3", DbType.Binary, lstBudgetFileDetails[i].FileContent);
                    cmd.CommandText = sqlcmd.ToString();
                    m_objDB.ExecuteNonQuery(cmd, m_Trans);
                }
                // Committed only after every insert succeeded.
                m_Trans.Commit();
            }
            catch (Exception ex)
            {
                strErrorMessage = ex.ToString();
                m_Trans.Rollback();
            }
            finally
            {
                cmd = null;
                con.Close();
            }
        }
        /// <summary>
        /// For LastRevision, copies the files of the budget's highest other revision onto
        /// iRevisionId; any other type commits an empty transaction. Example: revisions 3, 5 and 7
        /// with iRevisionId 7 give max 5, so the files of revision 5 are copied under 7. Existing
        /// files of iRevisionId are not deleted first.
        /// </summary>
        public void SavePreviousRevisionBudgetFileDetails(int iCompanyId, int iRevisionId,int BudgetId, ReviseBudgetType eReviseBudgetType, ref string strErrorMessage)
        {
            if (m_objDB == null)
            {
                m_objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            DbConnection con = null;
            DbCommand cmd = null;
            string sqlcmd = string.Empty;
            try
            {
                con = m_objDB.CreateConnection();
                con.Open();
                m_Trans = con.BeginTransaction(IsolationLevel.ReadUncommitted);
                if (eReviseBudgetType == ReviseBudgetType.LastRevision)
                {
                    int iRevisedId = 0;
                    // Excludes the target revision itself; with no other revision, max gives NULL
                    // and isnull turns it into 0, so nothing is copied.
                    sqlcmd = "select isnull(max(iRevisionId),0) iRevisionId from mCore_Budget_Revisions where iBudgetId=@Param0 and iRevisionId not in (@Param1) ";
                    cmd = m_objDB.GetSqlStringCommand(sqlcmd);
                    m_objDB.AddInParameter(cmd, "@Param0", DbType.Int32, BudgetId);
                    m_objDB.AddInParameter(cmd, "@Param1", DbType.Int32, iRevisionId);
                    iRevisedId = Convert.ToInt32(m_objDB.ExecuteScalar(cmd));
                    if (iRevisedId > 0 && iRevisionId > 0)
                    {
                        // INSERT ... SELECT copies rows on the server and keeps each file's
                        // iBudgetType, name and content, changing only iReviseId.
                        sqlcmd = " INSERT INTO mCore_BudgetFileDetails (iReviseId,iBudgetType,FileName,FileContent) " +
                                                "select @Param0,iBudgetType,FileName,FileContent from mCore_BudgetFileDetails where iReviseId=@Param1";
                        cmd = m_objDB.GetSqlStringCommand(sqlcmd);
                        m_objDB.AddInParameter(cmd, "@Param0", DbType.Int32, iRevisionId);
                        m_objDB.AddInParameter(cmd, "@Param1", DbType.Int32, iRevisedId);
                        m_objDB.ExecuteNonQuery(cmd, m_Trans);
                    }
                }
                m_Trans.Commit();
            }
            catch (Exception ex)
            {
                strErrorMessage = ex.ToString();
                m_Trans.Rollback();
            }
            finally
            {
                cmd = null;
                con.Close();
            }
        }

        /// <summary>
        /// Returns the file stored under sFileName. When several rows match, the last row read
        /// wins; with no match, the returned object has a null name and content. When bAuditLog is
        /// set, a view entry with the file name is written to the security log before the read.
        /// </summary>
        public BudgetFileDetails GetBudgetFileDetails(int iCompanyId, string sFileName, ref string strErrorMessage)
        {
            if (m_objDB == null)
            {
                m_objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            DbConnection con = null;
            DbCommand cmd = null;
            BudgetFileDetails objBudgetFileDetails = new BudgetFileDetails();
            int ip_iLogId = 0;
            if (bAuditLog)
            {
                objUtilities = new Focus.Common.BL.Utilities();
                objSecurityLog = new SecurityLog();
                objSecurityLog.ActionId = LogActions.OpenPreview;
                objSecurityLog.ActionType = AuditActionType.View;
                objSecurityLog.ModuleId = MenuTypes.BudgetTransaction;
                objSecurityLog.RecordId = 0;
                objSecurityLog.ScreenId = 9;
                objSecurityLog.LogId = iLogId;
                objSecurityLog.Source = iActionSource;
                objSecurityLog.StringVal = sFileName;
                // UpdateLog returns a log id, which is passed back in on the later update of the
                // same entry.
                ip_iLogId = objUtilities.UpdateLog(objSecurityLog, iCompanyId, ip_iLogId, m_objCalType);
            }
            try
            {
                con = m_objDB.CreateConnection();
                con.Open();
                m_Trans = con.BeginTransaction(IsolationLevel.ReadUncommitted);
                cmd = m_objDB.DbProviderFactory.CreateCommand();
                cmd.CommandType = CommandType.Text;
                string sqlcmd = " SELECT iReviseId,iBudgetType, FileName, FileContent FROM mCore_BudgetFileDetails WHERE FileName = @Param0";
                cmd.CommandText = sqlcmd.ToString();
                m_objDB.AddInParameter(cmd, "@Param0", DbType.String, sFileName);
                // Returns every row whose FileName equals the parameter, whatever its revision.
                IDataReader dr = m_objDB.ExecuteReader(cmd);
                while (dr.Read())
                {
                    objBudgetFileDetails.FileName = Convert.ToString(dr["FileName"]);
                    // The as cast yields null when the column is DBNull rather than throwing.
                    objBudgetFileDetails.FileContent = dr["FileContent"] as byte[];
                }
                dr.Close();
                m_Trans.Commit();
            }
            catch (Exception ex)
            {
                strErrorMessage = ex.ToString();
                m_Trans.Rollback();
            }
            finally
            {
                if (bAuditLog)
                {
                    objSecurityLog.ActionType = AuditActionType.Error;
                    objSecurityLog.Result = -1;
                    ip_iLogId = objUtilities.UpdateLog(objSecurityLog, iCompanyId, ip_iLogId, m_objCalType);
                }
                cmd = null;
                con.Close();
            }
            return objBudgetFileDetails;
        }

        #endregion

        #region Quantity Value Transfer

        /// <summary>
        /// Adds the side's value and quantity to the confirmed budget row, then sets iStatus to 1
        /// on every revise detail row of iReviseId, not only this side's row. When iReviseId is not
        /// positive, it returns false with a message, but the confirmed row may already have been
        /// changed in m_Trans.
        /// </summary>
        public bool UpdateReviseBudgetStatus(int iCompanyId, int iReviseId, TransferBudget objTransferBudget, ref string strError)
        {
            string strSqlCmd = string.Empty;
            DbCommand DbCmd = null;
            try
            {
                if (objTransferBudget.BudgetConfirmId > 0)
                {
                    // Amounts are added as signed deltas; a negative BudgetValue lowers fValue.
                    strSqlCmd = "update mCore_ConfirmedBudget_Details set fValue = fValue + (@Param0) , fQuantity = fQuantity + (@Param1) where iBudgetConfirmId = @Param2";
                    DbCmd = m_objDB.GetSqlStringCommand(strSqlCmd);
                    m_objDB.AddInParameter(DbCmd, "@Param0", DbType.Decimal, objTransferBudget.BudgetValue);
                    m_objDB.AddInParameter(DbCmd, "@Param1", DbType.Decimal, objTransferBudget.Quantity);
                    m_objDB.AddInParameter(DbCmd, "@Param2", DbType.Int32, objTransferBudget.BudgetConfirmId);
                    m_objDB.ExecuteNonQuery(DbCmd, m_Trans);
                }
                if (iReviseId > 0)
                {
                    DbCmd = null;
                    // Marks every detail row of the revision, so calling this for each side of a
                    // pair simply repeats the same update.
                    strSqlCmd = "update mCore_ReviseBudget_Details set iStatus = 1 where iReviseId = @Param0";
                    DbCmd = m_objDB.GetSqlStringCommand(strSqlCmd);
                    m_objDB.AddInParameter(DbCmd, "@Param0", DbType.Int32, iReviseId);
                    DbCmd.CommandTimeout = 0;
                    m_objDB.ExecuteNonQuery(DbCmd, m_Trans);
                    return true;
                }
                else
                {
                    strError = "Status not Updated in Details";
                    return false;
                }
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Applies the per-period split deltas to the confirmed budget split tables
        /// (mCore_Budget_*), inside m_Trans. Each detail line updates the row with the matching
        /// confirm id and period start date. Returns true once at least one update ran, and false
        /// for a null or empty list.
        /// </summary>
        public bool UpdateSplitBudgetDetails(int iCompanyId, List<TBSplitBudget> lstTBSplitBudget, BudgetSplitType eBudgetFromSplitType, BudgetSplitType eBudgetToSplitType, ref string strError)
        {
            bool bSave = false;
            DbCommand DbCmd = null;
            string strSqlCmd = string.Empty;
            string strSplitTable = string.Empty;

            string strFromSplitTable = string.Empty;
            string strToSplitTable = string.Empty;

            switch (eBudgetFromSplitType)
            {
                case BudgetSplitType.Yearly:
                    strFromSplitTable = "mCore_Budget_Yearly";
                    break;
                case BudgetSplitType.Quarterly:
                    strFromSplitTable = "mCore_Budget_Quarterly";
                    break;
                case BudgetSplitType.Monthly:
                    strFromSplitTable = "mCore_Budget_Monthly";
                    break;
            }

            switch (eBudgetToSplitType)
            {
                case BudgetSplitType.Yearly:
                    strToSplitTable = "mCore_Budget_Yearly";
                    break;
                case BudgetSplitType.Quarterly:
                    strToSplitTable = "mCore_Budget_Quarterly";
                    break;
                case BudgetSplitType.Monthly:
                    strToSplitTable = "mCore_Budget_Monthly";
                    break;
            }

            try
            {
                if (lstTBSplitBudget?.Count > 0)
                {
                    for (int i = 0; i < lstTBSplitBudget.Count; i++)
                    {
                        if (lstTBSplitBudget[i] != null)
                        {
                            if (lstTBSplitBudget[i].lstTBSplitBudgetDetails?.Count > 0)
                            {
                                for (int j = 0; j < lstTBSplitBudget[i].lstTBSplitBudgetDetails.Count; j++)
                                {
                                    int iBudgetConfirmId = 0;
                                    // The side here is chosen by positive From amounts, and the To
                                    // amounts are checked only when both From amounts are not
                                    // positive. This test differs from the reduce and add test
                                    // used by SaveTransferBudget_SplitDetails.
                                    if (lstTBSplitBudget[i].lstTBSplitBudgetDetails[j].FromBudgetValue > 0 ||
                                        lstTBSplitBudget[i].lstTBSplitBudgetDetails[j].FromQuantity > 0)
                                    {
                                        iBudgetConfirmId = lstTBSplitBudget[i].lstTBSplitBudgetDetails[j].FromBudgetConfirmId;
                                        strSplitTable = strFromSplitTable;
                                    }
                                    else if (lstTBSplitBudget[i].lstTBSplitBudgetDetails[j].ToBudgetValue > 0 ||
                                        lstTBSplitBudget[i].lstTBSplitBudgetDetails[j].ToQuantity > 0)
                                    {
                                        iBudgetConfirmId = lstTBSplitBudget[i].lstTBSplitBudgetDetails[j].ToBudgetConfirmId;
                                        strSplitTable = strToSplitTable;
                                    }

                                    // Same separate fallback as the split insert: a non-zero
                                    // reduce amount is used, otherwise the add amount. The result
                                    // is added as a signed delta.
                                    decimal reduceValue = Math.Abs(lstTBSplitBudget[i].lstTBSplitBudgetDetails[j].ReduceValue) > 0 ? lstTBSplitBudget[i].lstTBSplitBudgetDetails[j].ReduceValue : lstTBSplitBudget[i].lstTBSplitBudgetDetails[j].AddValue;
                                    decimal reduceQty = Math.Abs(lstTBSplitBudget[i].lstTBSplitBudgetDetails[j].ReduceQty) > 0 ? lstTBSplitBudget[i].lstTBSplitBudgetDetails[j].ReduceQty : lstTBSplitBudget[i].lstTBSplitBudgetDetails[j].AddQty;
                                    int iDate = lstTBSplitBudget[i].lstTBSplitBudgetDetails[j].Date;
                                    // Matches iFromDate to the detail's Date, so a line whose date
                                    // has no split row updates nothing and raises no error.
                                    strSqlCmd = string.Format("update {0} set fValue = fValue + (@Param0) , fQuantity = fQuantity + (@Param1) where iBudgetConfirmId = @Param2 AND iFromDate = @Param3", strSplitTable);
                                    DbCmd = null;
                                    DbCmd = m_objDB.GetSqlStringCommand(strSqlCmd);
                                    m_objDB.AddInParameter(DbCmd, "@Param0", DbType.Decimal, reduceValue);
                                    m_objDB.AddInParameter(DbCmd, "@Param1", DbType.Decimal, reduceQty);
                                    m_objDB.AddInParameter(DbCmd, "@Param2", DbType.Int32, iBudgetConfirmId);
                                    m_objDB.AddInParameter(DbCmd, "@Param3", DbType.Int32, iDate);
                                    // A CommandTimeout of 0 means ADO.NET waits with no time
                                    // limit.
                                    DbCmd.CommandTimeout = 0;
                                    m_objDB.ExecuteNonQuery(DbCmd, m_Trans);
                                    // Set after each executed update, whether or not any row
                                    // actually matched.
                                    bSave = true;
                                }
                            }
                        }
                    }
                }
                return bSave;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return bSave;
            }
        }

        #endregion
    }
}
