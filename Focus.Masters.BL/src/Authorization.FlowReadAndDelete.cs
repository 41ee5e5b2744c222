/*
 * Reads and soft-deletes authorization flows kept in mCore_Authorization tables, whose names end
 * in a year suffix. Each header that is loaded is filled in with its level details through
 * GetAuthorizationDetailsById. GetAuthorizationFlow loads one flow by id, GetAuthorization picks
 * the active flow for a document that is in force on an effective date, and GetAllAuthorization
 * lists the flows of a type together with the message templates their levels use.
 * DeleteAuthorizationFlow refuses while entries on the flow are still waiting, and otherwise flags
 * the header as deleted. The methods share the m_db field and report errors through the ref
 * iErrorNo and strErrorMsg pair rather than by throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Masters.DataStructs;
using System.Linq;

namespace Focus.Masters.BL
{
    public partial class Authorization
    {
        #region Authorization

        /// <summary>
        /// Get authorization flow
        /// </summary>
        /// <param name="iAuthorizationId"></param>
        /// <param name="iErrorNo"></param>
        /// <param name="strErrorMsg"></param>
        /// <returns></returns>
        public AuthorizationMasterTrans GetAuthorizationFlow(int iAuthorizationId, int iCompanyId, AuthorizationTypes eAuthType, ref int iErrorNo, ref string strErrorMsg, bool isFromWeb = false)
        {
            // m_db is shared by the methods of this class and is resolved from the company id only
            // when it is null, so a database already held is used as is. DeleteAuthorizationFlow
            // sets it back to null when it finishes.
            if (m_db == null)
            {
                m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbConnection con = null;
            AuthorizationMasterTrans objAuthorizationTrans = new AuthorizationMasterTrans();
            string strSql = string.Empty;
            // Only transaction flows use the current year's tables; every other type reads the
            // tables with suffix 0. For example, with a year id of 4 a transaction flow is read
            // from mCore_Authorization_4, and a master flow from mCore_Authorization_0.
            int iYearId = (eAuthType == AuthorizationTypes.Transaction ? Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId) : 0);
            int iScreenId = 0;
            // The flow type picks the screen id written to the security log; a type not listed
            // here leaves it at 0.
            if (eAuthType == AuthorizationTypes.Transaction)
            {
                iScreenId = (int)Common.DataStructs.LogScreens.krcbtnAuthorizationBycountbtnAddEditViewTran;
            }
            else if (eAuthType == AuthorizationTypes.Masters)
            {
                iScreenId = (int)Common.DataStructs.LogScreens.krcbtnAuthorizationBycountbtnAddEditViewMaster;
            }
            else if (eAuthType==AuthorizationTypes.WorkFlow)
            {
                iScreenId = (int)Common.DataStructs.LogScreens.krcbtnAuthorizationByWorkflowbtnAddEditViewTran;
            }
            else if (eAuthType == AuthorizationTypes.BudgetWorkFlow)
            {
                iScreenId = (int)Common.DataStructs.LogScreens.krcbtnAuthorizationByBudgetflowbtnAddEditViewTran;
            }
            else if (eAuthType == AuthorizationTypes.PriceMatrix)
            {
                iScreenId = (int)Common.DataStructs.LogScreens.btnPriceMatrixAuthorizationAddEditView;
            }
            int iLogId = 0;
            // With auditing on, an Access entry is written before the read. The same SecurityLog
            // object is switched to View in the finally block, and the id returned here is passed
            // back in, so both calls update one log record.
            if (bAuditLog)
            {
                objUtilities = new Focus.Common.BL.Utilities();
                objSecurityLog = new Common.DataStructs.SecurityLog();
                objSecurityLog.ActionId = Focus.Common.DataStructs.LogActions.kctbtnEdit;//Edit
                objSecurityLog.ActionType = Common.DataStructs.AuditActionType.Access;
                // LogId comes from the class field this.iLogId. The local iLogId is separate and
                // only carries the id that UpdateLog returns.
                objSecurityLog.LogId = this.iLogId;
                objSecurityLog.ModuleId = Common.DataStructs.MenuTypes.Authorization;//Authorization module id send
                objSecurityLog.RecordId = iAuthorizationId;
                objSecurityLog.ScreenId = iScreenId;//Authorization form id
                objSecurityLog.Source = iAuditSource;
                iLogId = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iLogId, m_objCalType);
            }
            try
            {
                // The queries below run through m_db, not through this connection; con is only
                // disposed in the finally block.
                con = m_db.CreateConnection();
                con.Open();

                // {0} is the flow id, {1} the year suffix and {2} the numeric flow type, and rows
                // flagged bMarkDeleted are left out. isnull turns missing flags, user ids and the
                // effective date into 0, so the conversions below never meet DBNull for those
                // columns.
                strSql = string.Format(" SELECT [iAuthorizationId],[sAuthorizationName],iAuthorizationType\r\n" +
                                        ",[iDocumentId],[bActive]\r\n" +
                                        ",[iKeepUnpostedInitialStatus],[bKeepUnpostedInitialSuspendCreditLimit] \r\n" +
                                        ",[iKeepUnpostedFinalStatus] \r\n" +
                                        ",[iKeepUnpostedInitialRejection] \r\n" +
                                        ",isnull(bActionOnInitialRejectionSuspendedVendorData,0)bActionOnInitialRejectionSuspendedVendorData\r\n" +
                                        ",isnull(bActionOnInitialRejectionSuspendedMrpData,0)bActionOnInitialRejectionSuspendedMrpData\r\n" +
                                        ",isnull(iCreatedBy,0)iCreatedBy\r\n" +
                                        ",isnull(iModifiedBy,0)iModifiedBy   \r\n" +
                                        ",isnull(bAlwaysauthorizationstartsfromfirstlevel,0)bAlwaysauthorizationstartsfromfirstlevel  \r\n" +
                                        ",isnull(iEffectiveDate,0)iEffectiveDate      \r\n" +
                                        "FROM [dbo].[mCore_Authorization_{1}] \r\n" +
                                        "where isnull(bMarkDeleted,0)=0 and iAuthorizationType={2} and iAuthorizationId={0}", iAuthorizationId, iYearId, (int)eAuthType);

                IDataReader idrAuthorization = m_db.ExecuteReader(CommandType.Text, strSql);

                // If no row matches, the caller gets the default object created above. Each pass
                // overwrites that same object, so if several rows matched, the last row read would
                // win.
                while (idrAuthorization.Read())
                {
                    objAuthorizationTrans.AuthorizationId = Convert.ToInt32(idrAuthorization["iAuthorizationId"].ToString());
                    objAuthorizationTrans.AuthorizationName = idrAuthorization["sAuthorizationName"].ToString();
                    objAuthorizationTrans.AuthorizationType = Convert.ToByte(idrAuthorization["iAuthorizationType"].ToString());
                    objAuthorizationTrans.DocumentId = Convert.ToInt32(idrAuthorization["iDocumentId"].ToString());                    
                    objAuthorizationTrans.Active = Convert.ToBoolean(idrAuthorization["bActive"].ToString());
                    // The three keep-unposted values are converted from the raw column value,
                    // while most other fields go through ToString first. Convert.ToBoolean on a
                    // string accepts only "True" or "False".
                    objAuthorizationTrans.KeepUnpostedInitialStatus = Convert.ToInt16(idrAuthorization["iKeepUnpostedInitialStatus"]);
                    objAuthorizationTrans.KeepUnpostedInitialSuspendCreditLimit = Convert.ToBoolean(idrAuthorization["bKeepUnpostedInitialSuspendCreditLimit"].ToString());
                    objAuthorizationTrans.KeepUnpostedFinalStatus =Convert.ToInt16(idrAuthorization["iKeepUnpostedFinalStatus"]);
                    objAuthorizationTrans.KeepUnpostedInitialRejection = Convert.ToInt16(idrAuthorization["iKeepUnpostedInitialRejection"]);
                    objAuthorizationTrans.ActionOnInitialRejectionSuspendedVendorData = Convert.ToBoolean(idrAuthorization["bActionOnInitialRejectionSuspendedVendorData"]);
                    objAuthorizationTrans.ActionOnInitialRejectionSuspendedMrpData = Convert.ToBoolean(idrAuthorization["bActionOnInitialRejectionSuspendedMrpData"]);
                    objAuthorizationTrans.CreatedBy = Convert.ToInt32(idrAuthorization["iCreatedBy"].ToString());
                    objAuthorizationTrans.ModifiedBy = Convert.ToInt32(idrAuthorization["iModifiedBy"].ToString());
                    objAuthorizationTrans.Alwaysauthorizationstartsfromfirstlevel=Convert.ToBoolean(idrAuthorization["bAlwaysauthorizationstartsfromfirstlevel"]);
                    objAuthorizationTrans.EffectiveDate = Convert.ToInt32(idrAuthorization["iEffectiveDate"]);

                    // Level details are read with the same year suffix as the header. Errors from
                    // that call come back through the same ref parameters, so they can set
                    // strErrorMsg without throwing.
                    objAuthorizationTrans.AuthorizationDetails = GetAuthorizationDetailsById(false, objAuthorizationTrans.AuthorizationId, (int)objAuthorizationTrans.AuthorizationType, objAuthorizationTrans.DocumentId, 0, ref iErrorNo, ref strErrorMsg, iYearId, isFromWeb);
                    // Only master flows also carry the list of account types they apply to.
                    if (eAuthType == AuthorizationTypes.Masters)
                    {
                        objAuthorizationTrans.AccountTypeSelected = GetAccountTypeSelected(objAuthorizationTrans.AuthorizationId, ref strErrorMsg, iYearId);
                    }
                }   //While loop             
                idrAuthorization.Close();
                idrAuthorization.Dispose();
                return objAuthorizationTrans;
            }
            catch (Exception ex)
            {
                // On failure the caller gets -1, the full exception text, and whatever fields were
                // filled before the error.
                iErrorNo = -1;
                strErrorMsg = ex.ToString();
                return objAuthorizationTrans;
            }
            finally
            {
                if (con != null) con.Dispose();
                // This runs on success and on failure. Result is set to Success only while
                // strErrorMsg is still empty, so a caller that passes in a non-empty message, or a
                // detail read that reports an error, leaves the result unset.
                if (bAuditLog)
                {
                    objSecurityLog.ActionType = Common.DataStructs.AuditActionType.View;
                    if (strErrorMsg == string.Empty)
                    {
                        objSecurityLog.Result = (Int32)Common.DataStructs.LogResult.Success;
                    }
                    iLogId = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iLogId, m_objCalType);
                }
            }
        }

        /// <summary>
        /// Returns the iAccountType value of each row stored for the flow in
        /// mCore_AuthorizationAccountTypeDetails under the given year suffix, keeping duplicates.
        /// Any exception is caught and the types read so far are returned, with strError left as it
        /// was. An empty array can therefore mean either no rows or a failed read.
        /// </summary>
        private short[] GetAccountTypeSelected(int iAuthorizationid,  ref string strError, int iYear)
        {
            List<short> lstSelectedAccountType = new List<short>();
            System.Data.Common.DbCommand dbCommand = null;
            try
            {
                dbCommand = m_db.DbProviderFactory.CreateCommand();
                dbCommand.CommandType = System.Data.CommandType.Text;                
                string strSqlString = string.Format("Select * from mCore_AuthorizationAccountTypeDetails_{1} \r\n" +
                                                 "where iAuthorizationId={0}\r\n" +
                                                 "", iAuthorizationid, iYear);
                dbCommand = m_db.GetSqlStringCommand(strSqlString);
                // A CommandTimeout of 0 lets the query run with no time limit.
                dbCommand.CommandTimeout = 0;
                
                IDataReader idrGetAccountTypeSelected = m_db.ExecuteReader(dbCommand);
                while (idrGetAccountTypeSelected.Read())
                {
                    // Each value is converted to short. A DBNull would throw here and end the loop
                    // through the catch, which returns the partial list.
                    lstSelectedAccountType.Add(Convert.ToInt16(idrGetAccountTypeSelected["iAccountType"]));
                }
                idrGetAccountTypeSelected.Close();
                
            }
            catch (Exception)
            {
                return lstSelectedAccountType.ToArray();
            }
            return lstSelectedAccountType.ToArray();
        }

        /// <summary>
        /// Delete authorization flow
        /// </summary>
        /// <param name="iAuthorizationId"></param>
        /// <param name="iErrorNo"></param>
        /// <param name="strErrorMsg"></param>
        public void DeleteAuthorizationFlow(AuthorizationTypes eAuthorizatonType, int iCompanyId, int iAuthorizationId, int iUserId, int iLocationId, ref int iErrorNo, ref string strErrorMsg)
        {

            if (m_db == null)
            {
                m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbConnection con = null;
            // Same year rule as the read: only transaction flows use the current year id, and
            // every other type uses suffix 0.
            int iYear = (eAuthorizatonType == AuthorizationTypes.Transaction ? Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId) : 0);

            string strSql = string.Empty;
            // iErrorNo starts at 1 and keeps that value on success. Each refusal or exception sets
            // it to -1 and puts either a message key or the exception text in strErrorMsg.
            iErrorNo = 1;
            int iScreenId = 0;
            if (eAuthorizatonType == AuthorizationTypes.Transaction)
            {
                iScreenId = (int)Common.DataStructs.LogScreens.krcbtnAuthorizationBycountbtnAddEditViewTran;
            }
            else if (eAuthorizatonType == AuthorizationTypes.Masters)
            {
                iScreenId = (int)Common.DataStructs.LogScreens.krcbtnAuthorizationBycountbtnAddEditViewMaster;
            }
            else if (eAuthorizatonType == AuthorizationTypes.WorkFlow)
            {
                iScreenId = (int)Common.DataStructs.LogScreens.krcbtnAuthorizationByWorkflowbtnAddEditViewTran;
            }
            else if (eAuthorizatonType == AuthorizationTypes.BudgetWorkFlow)
            {
                iScreenId = (int)Common.DataStructs.LogScreens.krcbtnAuthorizationByBudgetflowbtnAddEditViewTran;
            }
            else if (eAuthorizatonType == AuthorizationTypes.PriceMatrix)
            {
                iScreenId = (int)Common.DataStructs.LogScreens.btnPriceMatrixAuthorizationAddEditView;
            }
            int iLogId = 0;
            // The delete is logged as an Access entry first, then updated to View in the finally
            // block, which also runs after each early return below.
            if (bAuditLog)
            {
                objUtilities = new Focus.Common.BL.Utilities();
                objSecurityLog = new Common.DataStructs.SecurityLog();
                objSecurityLog.ActionId = Focus.Common.DataStructs.LogActions.kctbtnDelete;//Delete
                objSecurityLog.ActionType = Common.DataStructs.AuditActionType.Access;
                objSecurityLog.LogId = this.iLogId;
                objSecurityLog.ModuleId = Common.DataStructs.MenuTypes.Authorization;//Authorization module id send
                objSecurityLog.RecordId = iAuthorizationId;
                objSecurityLog.ScreenId = iScreenId;//Authorization form id
                objSecurityLog.Source = iAuditSource;
                iLogId = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iLogId, m_objCalType);
            }
            try
            {
                con = m_db.CreateConnection();
                con.Open();
                Focus.Common.DataStructs.FDateTime objDate = new Focus.Common.DataStructs.FDateTime();
                // The current date and time as a long in the calendar m_objCalType. It is stamped
                // as iModifiedDate when the header is flagged.
                long lDate = objDate.NowLong(m_objCalType);

                // The document the flow is attached to. The pending checks below count only
                // entries whose flow still points at this document. DBNull becomes 0, and
                // Convert.ToInt32 also maps a null result from a missing row to 0.
                strSql = String.Format("select iDocumentId from mCore_Authorization_{0} where iAuthorizationId={1}", iYear, iAuthorizationId);
                int iDocumentId = Convert.ToInt32(m_db.ExecuteScalar(CommandType.Text, strSql) == DBNull.Value ? 0 : m_db.ExecuteScalar(CommandType.Text, strSql));

                // Each branch first counts entries still waiting at any level of this flow, in the
                // entry table for that flow type. The header is flagged only when the count is 0.
                if (eAuthorizatonType == AuthorizationTypes.BudgetWorkFlow)
                {
                    #region BudgetWorkflow
                    // READUNCOMMITTED lets the count include uncommitted entries without waiting
                    // on their locks. Entries are tied to the flow through iAuthNodeId, which
                    // matches a level id in mCore_AuthorizationDetails. The flow must still be
                    // active, not flagged deleted, and attached to iDocumentId.
                    strSql = string.Format("select count(*) from tCore_BudgetAuth  WITH (READUNCOMMITTED) \r\n" +
                                            "join mCore_AuthorizationDetails_{1} MD   WITH (READUNCOMMITTED) on MD.iAuthorizationDetailId=tCore_BudgetAuth.iAuthNodeId\r\n" +
                                            "join mCore_Authorization_{1} M   WITH (READUNCOMMITTED) on M.iAuthorizationId=MD.iAuthorizationId                                            \r\n" +
                                            "where tCore_BudgetAuth.iStatus = 0 and M.iAuthorizationId={0} and M.bActive =1\r\n" +
                                            "and  isnull(M.bMarkDeleted,0)=0 and M.iDocumentId={2}\r\n" +
                                            "and M.iAuthorizationId={0}", iAuthorizationId, iYear, iDocumentId);

                   int iPendingRecords =Convert.ToInt32(m_db.ExecuteScalar(CommandType.Text, strSql) == DBNull.Value ? 0: m_db.ExecuteScalar(CommandType.Text, strSql));
                    // Any waiting budget entry blocks the delete. strErrorMsg gets a message key
                    // rather than text, and returning here still runs the finally block.
                    if (iPendingRecords > 0)
                    {
                        strErrorMsg = "msgBL_CannotDeletethisAuthorization";
                        iErrorNo = -1;
                        return;
                    }

                        // The delete is soft: the header row stays, flagged bMarkDeleted=1, with
                        // the deleting user, time and location recorded. GetAuthorizationFlow and
                        // GetAuthorization skip flagged rows. GetAllAuthorization still returns
                        // them and sets MarkDeleted.
                        strSql = string.Format(" Update mCore_Authorization_{4} set bMarkDeleted=1 , \r\n" +
                                   "iModifiedBy={1},iModifiedDate={2},iLocationId={3}\r\n"+
                                   "where iAuthorizationId = {0} ", iAuthorizationId, iUserId, lDate, iLocationId, iYear);
                    m_db.ExecuteNonQuery(CommandType.Text, strSql);
                    #endregion
                }
                else if (eAuthorizatonType == AuthorizationTypes.PriceMatrix)
                {
                    // Price-matrix flows are checked the same way against tCore_PriceBookAuth,
                    // using iStatus 0 as the waiting state.
                    strSql = string.Format("select count(*) from tCore_PriceBookAuth  WITH (READUNCOMMITTED) \r\n" +
                                            "join mCore_AuthorizationDetails_{1} MD   WITH (READUNCOMMITTED) on MD.iAuthorizationDetailId=tCore_PriceBookAuth.iAuthNodeId\r\n" +
                                            "join mCore_Authorization_{1} M   WITH (READUNCOMMITTED) on M.iAuthorizationId=MD.iAuthorizationId                                            \r\n" +
                                            "where tCore_PriceBookAuth.iStatus = 0 and M.iAuthorizationId={0} and M.bActive =1\r\n" +
                                            "and  isnull(M.bMarkDeleted,0)=0 and M.iDocumentId={2}\r\n" +
                                            "and M.iAuthorizationId={0}", iAuthorizationId, iYear, iDocumentId);

                    int iPendingRecords = Convert.ToInt32(m_db.ExecuteScalar(CommandType.Text, strSql) == DBNull.Value ? 0 : m_db.ExecuteScalar(CommandType.Text, strSql));
                    if (iPendingRecords > 0)
                    {
                        strErrorMsg = "msgBL_CannotDeletethisAuthorization";
                        iErrorNo = -1;
                        return;
                    }

                    strSql = string.Format(" Update mCore_Authorization_{4} set bMarkDeleted=1 , \r\n" +
                               "iModifiedBy={1},iModifiedDate={2},iLocationId={3}\r\n" +
                               "where iAuthorizationId = {0} ", iAuthorizationId, iUserId, lDate, iLocationId, iYear);
                    m_db.ExecuteNonQuery(CommandType.Text, strSql);
                }
                else
                {
                    #region Transactionsworkflow
                    // All other types, including transaction, master and workflow flows, are
                    // checked against the tCore_TransAuth table for the suffix. Only entries with
                    // iAuthStatus 0 that still join to a body row in tCore_Data and its header in
                    // tCore_Header are counted. For master flows the suffix is 0.
                    strSql = string.Format("select count(*) from tCore_TransAuth_{1}  WITH (READUNCOMMITTED) \r\n" +
                                            "join mCore_AuthorizationDetails_{1} MD   WITH (READUNCOMMITTED) on MD.iAuthorizationDetailId=tCore_TransAuth_{1}.iAuthNodeId\r\n" +
                                            "join mCore_Authorization_{1} M   WITH (READUNCOMMITTED) on M.iAuthorizationId=MD.iAuthorizationId                                            \r\n" +
                                            "join tCore_Data_{1}    on tCore_Data_{1}.iBodyId = tCore_TransAuth_{1}.iBodyId\r\n" +
                                            "join tCore_Header_{1}    on tCore_Header_{1}.iHeaderId = tCore_Data_{1}.iHeaderId\r\n" +
                                            "--join mCore_Authorization_{1}   WITH (READUNCOMMITTED) on mCore_Authorization_{1}.iDocumentId = tCore_Header_{1}.iVoucherType\r\n" +
                                            "where iAuthStatus = 0 and M.iAuthorizationId={0} and M.bActive =1\r\n" +
                                            "and  isnull(M.bMarkDeleted,0)=0 and M.iDocumentId={2}\r\n" +
                                            "and M.iAuthorizationId={0}", iAuthorizationId, iYear, iDocumentId);

                    int iPendingRecords = Convert.ToInt32(m_db.ExecuteScalar(CommandType.Text, strSql) == DBNull.Value ? 0 : m_db.ExecuteScalar(CommandType.Text, strSql));
                    if (iPendingRecords > 0)
                    {
                        strErrorMsg = "msgBL_CannotDeletethisAuthorization";
                        iErrorNo = -1;
                        return;
                    }
                    // Master flows get one more check through DeleteMasterAuthValidation. A true
                    // result blocks the delete with the same message key as waiting entries.
                    if (eAuthorizatonType == AuthorizationTypes.Masters)
                    {
                        if (DeleteMasterAuthValidation(ref m_db, iAuthorizationId, null, iYear, true))
                        {
                            strErrorMsg = "msgBL_CannotDeletethisAuthorization";
                            iErrorNo = -1;
                            return;
                        }  
                    }

                    strSql = string.Format(" Update mCore_Authorization_{4} set bMarkDeleted=1 , \r\n" +
                                            "iModifiedBy={1},iModifiedDate={2},iLocationId={3}\r\n" +
                                            "where iAuthorizationId = {0} ", iAuthorizationId, iUserId, lDate, iLocationId, iYear);
                    m_db.ExecuteNonQuery(CommandType.Text, strSql);
                    // After a master flow's header is flagged, the records of that master still
                    // waiting on authorization are released.
                    if (eAuthorizatonType == AuthorizationTypes.Masters)
                    {
                        // Builds the target table name at run time as 'm' + sModule + '_' +
                        // sMasterName, taken from cCore_MasterDef, where the master type id equals
                        // the flow's document id. It then runs the update with exec. In that
                        // table, rows with iAuthStatus 0 are set to iAuthStatus 1 and iStatus 0
                        // and stamped with this user and date. The lookup also requires
                        // iAuthorizationType=1 on the header.
                        strSql = string.Format(" declare @Query varchar(1000) \r\n" +
                                                "Select @Query='Update m'+sModule+'_'+sMasterName + ' set iAuthStatus=1 , iStatus=0 ,iModifiedBy={2},iModifiedDate={3} where iAuthStatus=0 '\r\n" +
                                                "from mCore_Authorization_{1} With (ReadUncommitted)\r\n" +
                                                "inner join cCore_MasterDef With (ReadUncommitted) on mCore_Authorization_{1}.iDocumentId=cCore_MasterDef.iMasterTypeId\r\n" +
                                                " where iAuthorizationId={0} and iAuthorizationType=1\r\n" +
                                                "exec(@Query)",
                                        iAuthorizationId, iYear, iUserId, lDate);
                        m_db.ExecuteNonQuery(CommandType.Text, strSql);
                    }
                    #endregion
                }
                // Only budget and transaction deletes write an audit-trail row. Master, workflow
                // and price-matrix deletes do not.
                if (eAuthorizatonType == AuthorizationTypes.BudgetWorkFlow || eAuthorizatonType == AuthorizationTypes.Transaction)
                {
                    #region AuditTrialLogs
                    long ldate = objDate.NowLong(m_objCalType);
                    // The table suffix here always comes from FConvert.GetYearId, so a budget
                    // delete writes to the current year's trail table even though its header used
                    // suffix 0. The time is read again rather than reusing lDate.
                    strSql = string.Format("INSERT INTO mCore_Authorization_AuditTrial_{0}\r\n" +
                                                "(iAuthorizationId,	iUserId, iType,	iDate)                    \r\n" +
                                                "VALUES({1},{2},{3},{4});", Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId), iAuthorizationId, iUserId, (int)Focus.Common.DataStructs.MasterAuditTrial.Delete, ldate);
                    m_db.ExecuteNonQuery(CommandType.Text, strSql);
                    #endregion
                }
            }
            catch (Exception ex)
            {
                // The statements above run one at a time with no enclosing transaction, so a
                // header already flagged before the error stays flagged. The caller gets -1 and
                // the exception text.
                iErrorNo = -1;
                strErrorMsg = ex.ToString();               
            }
            finally
            {
                // Clearing m_db means the next call on this instance resolves the database from
                // its company id again.
                if (con.State != ConnectionState.Closed) con.Close();
                strSql = null;
                m_db = null;
                if (bAuditLog)
                {
                    // As in the read, Success is recorded only when strErrorMsg is still empty.
                    // Every refusal above sets it, so a blocked delete is logged without Success.
                    objSecurityLog.ActionType = Common.DataStructs.AuditActionType.View;
                    if (strErrorMsg == string.Empty)
                    {
                        objSecurityLog.Result = (Int32)Common.DataStructs.LogResult.Success;
                    }
                    iLogId = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iLogId, m_objCalType);
                }
            }
        }

        public AuthorizationMasterTrans GetAuthorization(int iAuthorizationType, int iDocumentId, int iNewlyCreatedMasterId, int iEffectiveDate, int iCompanyId, ref int iErrorNo, ref string strErrorMsg)
        {
            if (m_db == null)
            {
                m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbConnection con = null;
            AuthorizationMasterTrans objAuthorizationTransactionTrans = null;
            // Here the year id is used only when the type number is 2; any other type reads the
            // tables with suffix 0.
            int iYearId = (iAuthorizationType == 2 ? Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId) : 0);
            string strSql = string.Empty;
            try
            {
                // The result starts as an empty object, so when no flow matches the caller gets
                // that object rather than null.
                objAuthorizationTransactionTrans = new Masters.DataStructs.AuthorizationMasterTrans();
                con = m_db.CreateConnection();
                con.Open();
                string strAuhorizationFilter = "";
                // The effective-date filter applies to Transaction, Masters and type number 3.
                // Other types get no filter, and every active flow for the document is read.
                if (iAuthorizationType == (int)AuthorizationTypes.Transaction || iAuthorizationType == (int)AuthorizationTypes.Masters || iAuthorizationType==3)
                {
                    // Keeps only rows whose iEffectiveDate equals the latest effective date, on or
                    // before @iAuthEffectivedate, among active, unflagged flows of this type and
                    // document. For example, with flows effective at 100, 200 and 300 and a date
                    // of 250, only the 200 flow passes. With a date of 0, the case expression
                    // compares each date with itself, so the latest flow, 300, is chosen.
                    strAuhorizationFilter = string.Format(" and iEffectiveDate = \r\n" +
                    "(select MAX(iEffectiveDate) from mCore_Authorization_{0}\r\n" +
                    "where bActive = 1 and iAuthorizationType = {1} and iDocumentId = {2} and isnull(bMarkDeleted, 0) = 0 and iEffectiveDate <=case @iAuthEffectivedate when 0 then iEffectiveDate else @iAuthEffectivedate  end)",
                    iYearId, iAuthorizationType, iDocumentId);

                }

                // @iAuthEffectivedate is declared in the same batch so the filter above can refer
                // to it. It takes iEffectiveDate when that is positive, and otherwise the class
                // field m_iRecordModifiedDate.
                strSql = string.Format("declare @iAuthEffectivedate int={4}\r\n" +
                            "SELECT iAuthorizationId,sAuthorizationName,iAuthorizationType\r\n" +
                            ",iDocumentId ,bActive\r\n" +
                            ",iKeepUnpostedInitialStatus,bKeepUnpostedInitialSuspendCreditLimit\r\n" +
                            ",iKeepUnpostedFinalStatus\r\n" +
                            ",iKeepUnpostedInitialRejection \r\n" +
                            " FROM [mCore_Authorization_{2}] \r\n" +
                            "WHERE isnull(bMarkDeleted,0)=0 and bActive=1 \r\n" +
                            "and iAuthorizationType = {0} And iDocumentId ={1} {3}", iAuthorizationType, iDocumentId, iYearId,strAuhorizationFilter, iEffectiveDate > 0 ? iEffectiveDate : m_iRecordModifiedDate);

                IDataReader idr = m_db.ExecuteReader(CommandType.Text, strSql);

                // A new object is created for each row, so if several flows match, for example two
                // with the same effective date, the last one read is returned.
                while (idr.Read())
                {
                    objAuthorizationTransactionTrans = new Masters.DataStructs.AuthorizationMasterTrans();
                    objAuthorizationTransactionTrans.AuthorizationId = Convert.ToInt32(idr["iAuthorizationId"].ToString());
                    objAuthorizationTransactionTrans.AuthorizationName = idr["sAuthorizationName"].ToString();
                    objAuthorizationTransactionTrans.AuthorizationType = Convert.ToByte(idr["iAuthorizationType"].ToString());
                    objAuthorizationTransactionTrans.DocumentId = Convert.ToInt32(idr["iDocumentId"].ToString());                   
                    objAuthorizationTransactionTrans.Active = Convert.ToBoolean(idr["bActive"].ToString());
                    objAuthorizationTransactionTrans.KeepUnpostedInitialStatus = Convert.ToInt32(idr["iKeepUnpostedInitialStatus"].ToString());
                    objAuthorizationTransactionTrans.KeepUnpostedInitialSuspendCreditLimit = Convert.ToBoolean(idr["bKeepUnpostedInitialSuspendCreditLimit"].ToString());
                    objAuthorizationTransactionTrans.KeepUnpostedFinalStatus = Convert.ToInt32(idr["iKeepUnpostedFinalStatus"].ToString());
                    objAuthorizationTransactionTrans.KeepUnpostedInitialRejection = Convert.ToInt32(idr["iKeepUnpostedInitialRejection"].ToString());
                    // Unlike GetAuthorizationFlow, this passes iNewlyCreatedMasterId on to the
                    // detail read, and it loads no account types even for master flows.
                    objAuthorizationTransactionTrans.AuthorizationDetails = GetAuthorizationDetailsById(false, objAuthorizationTransactionTrans.AuthorizationId, (int)objAuthorizationTransactionTrans.AuthorizationType, objAuthorizationTransactionTrans.DocumentId, iNewlyCreatedMasterId, ref iErrorNo, ref strErrorMsg, iYearId, false);                    
                }   //While loop

                idr.Close();
                idr.Dispose();
                return objAuthorizationTransactionTrans;
            }
            catch (Exception ex)
            {
                // On failure the caller gets -1, the exception text, and the object as far as it
                // was filled.
                iErrorNo = -1;
                strErrorMsg = ex.ToString();
                return objAuthorizationTransactionTrans;
            }
            finally
            {

                // Only the connection is disposed here. This method writes no audit log and keeps
                // m_db set.
                if (con != null) con.Dispose();
            }
        }



        /// <summary>
        /// Get All Authorization
        /// </summary>
        /// <param name="iAuthorizationType"></param>
        /// <param name="iErrorNo"></param>
        /// <param name="strErrorMsg"></param>
        /// <returns></returns>
        public AuthorizationMasterTrans[] GetAllAuthorization(int iAuthorizationType, int[] iArrDocumentId, int iCompanyId, ref int iErrorNo, ref string strErrorMsg)
        {
            if (m_db == null)
            {
                m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbConnection con = null;
            AuthorizationMasterTrans objAuthorizationTrans;
            List<AuthorizationMasterTrans> arrAuthorizationTrans = new List<AuthorizationMasterTrans>();
            string strSql = string.Empty;
            // Same year rule as GetAuthorization: the current year id only for type number 2,
            // otherwise suffix 0.
            int iYearId = (iAuthorizationType == 2 ? Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId) : 0);

            try
            {
                objAuthorizationTrans = new Masters.DataStructs.AuthorizationMasterTrans();
                con = m_db.CreateConnection();
                con.Open();
                // When document ids are given, only flows for those documents are read, through an
                // IN list built from the array by GetSelectedRowsValues. A null or empty array
                // lists every flow of the type. Neither query filters on bActive or bMarkDeleted,
                // so inactive and flagged flows are included.
                if (iArrDocumentId != null && iArrDocumentId.Length > 0)
                {
                    string typeValues = GetSelectedRowsValues(iArrDocumentId);
                    strSql = string.Format("SELECT iAuthorizationId,sAuthorizationName,iAuthorizationType\r\n" +
                            ",iDocumentId ,bActive\r\n" +
                            ",iKeepUnpostedInitialStatus,bKeepUnpostedInitialSuspendCreditLimit\r\n" +
                            ",iKeepUnpostedFinalStatus\r\n" +
                            ",iKeepUnpostedInitialRejection ,isnull(bMarkDeleted,0) bMarkDeleted\r\n" +
                             " FROM [mCore_Authorization_{2}] WHERE  \r\n" +
                              " iAuthorizationType = {0} and iDocumentId in ( {1} )", iAuthorizationType, typeValues, iYearId);
                }
                else
                {
                    strSql = string.Format("SELECT iAuthorizationId,sAuthorizationName,iAuthorizationType\r\n" +
                            ",iDocumentId ,bActive\r\n" +
                            ",iKeepUnpostedInitialStatus,bKeepUnpostedInitialSuspendCreditLimit\r\n" +
                            ",iKeepUnpostedFinalStatus\r\n" +
                            ",iKeepUnpostedInitialRejection ,isnull(bMarkDeleted,0) bMarkDeleted\r\n" +
                             " FROM [mCore_Authorization_{1}] WHERE  iAuthorizationType = {0} ", iAuthorizationType, iYearId);

                }
                IDataReader dr = m_db.ExecuteReader(CommandType.Text, strSql);

                while (dr.Read())
                {
                    objAuthorizationTrans = new Masters.DataStructs.AuthorizationMasterTrans();
                    objAuthorizationTrans.AuthorizationId = Convert.ToInt32(dr["iAuthorizationId"].ToString());
                    objAuthorizationTrans.AuthorizationName = dr["sAuthorizationName"].ToString();
                    objAuthorizationTrans.AuthorizationType = Convert.ToByte(dr["iAuthorizationType"].ToString());
                    objAuthorizationTrans.DocumentId = Convert.ToInt32(dr["iDocumentId"].ToString());                    
                    objAuthorizationTrans.Active = Convert.ToBoolean(dr["bActive"].ToString());
                    objAuthorizationTrans.MarkDeleted = Convert.ToBoolean(dr["bMarkDeleted"].ToString());
                    objAuthorizationTrans.KeepUnpostedInitialStatus = Convert.ToInt32(dr["iKeepUnpostedInitialStatus"].ToString());
                    objAuthorizationTrans.KeepUnpostedInitialSuspendCreditLimit = Convert.ToBoolean(dr["bKeepUnpostedInitialSuspendCreditLimit"].ToString());
                    objAuthorizationTrans.KeepUnpostedFinalStatus = Convert.ToInt32(dr["iKeepUnpostedFinalStatus"].ToString());
                    objAuthorizationTrans.KeepUnpostedInitialRejection = Convert.ToInt32(dr["iKeepUnpostedInitialRejection"].ToString());                    
                    objAuthorizationTrans.AuthorizationDetails = GetAuthorizationDetailsById(true, objAuthorizationTrans.AuthorizationId, (int)objAuthorizationTrans.AuthorizationType, objAuthorizationTrans.DocumentId, 0, ref iErrorNo, ref strErrorMsg, iYearId, false);                    
                    // Collects every positive id referenced by the enabled events of each level,
                    // so the templates for the whole flow are fetched in one lookup.
                    List<int> lstTemplates = new List<int>();
                    for (int intCount = 0; intCount < objAuthorizationTrans.AuthorizationDetails.Length; intCount++)
                    {
                        // Ids are taken only for events switched on at that level. A value of 0 or
                        // less means nothing is set and is skipped.
                        if (objAuthorizationTrans.AuthorizationDetails[intCount].Approved)
                        { 
                            if (objAuthorizationTrans.AuthorizationDetails[intCount].ApprovedAlertMsg > 0)
                            {
                                lstTemplates.Add(objAuthorizationTrans.AuthorizationDetails[intCount].ApprovedAlertMsg);
                            }
                            if (objAuthorizationTrans.AuthorizationDetails[intCount].ApprovedSmsTemplateId > 0)
                            {
                                lstTemplates.Add(objAuthorizationTrans.AuthorizationDetails[intCount].ApprovedSmsTemplateId);
                            }
                            // Recipient ids go into the same list as the alert and SMS template
                            // ids and are looked up together with them.
                            if (objAuthorizationTrans.AuthorizationDetails[intCount].ApprovedRecipientId > 0)
                            {
                                lstTemplates.Add(objAuthorizationTrans.AuthorizationDetails[intCount].ApprovedRecipientId);
                            }
                        }
                        if (objAuthorizationTrans.AuthorizationDetails[intCount].Received)
                        {
                            if (objAuthorizationTrans.AuthorizationDetails[intCount].ReceivedAlertTemplateId > 0)
                            {
                                lstTemplates.Add(objAuthorizationTrans.AuthorizationDetails[intCount].ReceivedAlertTemplateId);
                            }
                            if (objAuthorizationTrans.AuthorizationDetails[intCount].ReceivedSmsTemplateId > 0)
                            {
                                lstTemplates.Add(objAuthorizationTrans.AuthorizationDetails[intCount].ReceivedSmsTemplateId);
                            }
                            if (objAuthorizationTrans.AuthorizationDetails[intCount].ReceivedRecipientId > 0)
                            {
                                lstTemplates.Add(objAuthorizationTrans.AuthorizationDetails[intCount].ReceivedRecipientId);
                            }
                        }
                        if (objAuthorizationTrans.AuthorizationDetails[intCount].Rejected)
                        {
                            if (objAuthorizationTrans.AuthorizationDetails[intCount].RejectedAlertMsg > 0)
                            {
                                lstTemplates.Add(objAuthorizationTrans.AuthorizationDetails[intCount].RejectedAlertMsg);
                            }
                            if (objAuthorizationTrans.AuthorizationDetails[intCount].RejectedSmsTemplateId > 0)
                            {
                                lstTemplates.Add(objAuthorizationTrans.AuthorizationDetails[intCount].RejectedSmsTemplateId);
                            }
                            if (objAuthorizationTrans.AuthorizationDetails[intCount].RejectedRecipientId > 0)
                            {
                                lstTemplates.Add(objAuthorizationTrans.AuthorizationDetails[intCount].RejectedRecipientId);
                            }
                        }
                        if (objAuthorizationTrans.AuthorizationDetails[intCount].Stopped)
                        {
                            if (objAuthorizationTrans.AuthorizationDetails[intCount].StoppedAlertMsg > 0)
                            {
                                lstTemplates.Add(objAuthorizationTrans.AuthorizationDetails[intCount].StoppedAlertMsg);
                            }
                            if (objAuthorizationTrans.AuthorizationDetails[intCount].StoppedSmsTemplateId > 0)
                            {
                                lstTemplates.Add(objAuthorizationTrans.AuthorizationDetails[intCount].StoppedSmsTemplateId);
                            }
                            if (objAuthorizationTrans.AuthorizationDetails[intCount].StoppedRecipientId > 0)
                            {
                                lstTemplates.Add(objAuthorizationTrans.AuthorizationDetails[intCount].StoppedRecipientId);
                            }
                        }
                    }
                    // Duplicates are removed before the lookup. For example, two levels that both
                    // use SMS template 7 give [7, 7], which becomes [7], so it is fetched once.
                    // With no ids, SmsTemplateAuthCollection is left unset.
                    lstTemplates = lstTemplates.Distinct().ToList();
                    if (lstTemplates.Count > 0)
                    {
                        SMSTemplates[] arrTemplates = getTemplateDetails(0, lstTemplates, ref strErrorMsg);
                        objAuthorizationTrans.SmsTemplateAuthCollection = arrTemplates;
                    }
                    arrAuthorizationTrans.Add(objAuthorizationTrans);
                }   //While loop

                dr.Close();
                dr.Dispose();
                // On success every flow read is returned. On an exception the caller gets the
                // flows completed before the failure, with iErrorNo set to -1.
                return arrAuthorizationTrans.ToArray();
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.ToString();
                return arrAuthorizationTrans.ToArray();
            }
            finally
            {
                if (con != null) con.Dispose();
            }
        }
        #endregion
    }
}
