/*
 * Moves a saved voucher from a source company to its mapped target companies through a per-year
 * queue table, tCore_InboxOutbox_{year}, in each company's database. SaveInterCompanyTransaction
 * creates or reuses one queue row per open target in the source database. When no confirmation is
 * required it posts at once through PostVoucherToMapCompany; otherwise it marks the row
 * unconfirmed and raises an alert. PostVoucherToMapCompany copies the row to the target, builds
 * the target Transaction with GetVoucherDetailsToPost and posts it. GetVoucherDetailsToPost asks
 * GetHeaderIdInTargetCompOfEditedVoucher whether to edit an existing target voucher, then maps
 * header, body, tags, extra fields and footer. GetInboxTransactions1 lists queued rows with
 * summary data read from the mapped company's database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.Data.Common;
using System.Xml.Serialization;
using System.IO;
using Focus.CoreMasters.DataStructs;
using System.Reflection;
using Focus.Common.DataStructs;
using Focus.Common.BL;
using Focus.Transactions.DataStructs;
using Focus.DatabaseFactory;
using Focus.Transactions.BL;
using Focus.Masters.BL;

namespace Focus.CoreMasters.BL
{
    public partial class DataSyncInboxOutbox : IDataSyncInboxOutbox
    {
        Database objDB;
        /// <summary>
        /// Calendar type used to get today's date for new queue rows and the XML file name, and to
        /// turn stored modified date and time pairs into comparable values.
        /// </summary>
        public CalendarType m_objCalType;
        /// <summary>
        /// Copied onto the Transactions object just before PostVoucher is called in
        /// PostVoucherToMapCompany; false unless a caller sets it.
        /// </summary>
        public bool m_bInfPresent = false;
        /// <summary>
        /// On return, iErrorNo is 0 and strErrorMsg is empty only when every target was tried
        /// without failure. Otherwise iErrorNo is -1 and strErrorMsg holds the last message set. If
        /// no mapped companies are found, the method returns early and leaves both outputs as the
        /// caller passed them. A closed target company is skipped and does not count as a failure.
        /// </summary>
        public void SaveInterCompanyTransaction(int iCompanyId, int iHeaderId, bool bIsConfirmationRequired, ref int iErrorNo, ref string strErrorMsg, int iUserId = 1, int iLanguageId = 0, int iLogId = 1)
        {
            string sMethod = System.Reflection.MethodBase.GetCurrentMethod().Name;
            FConvert.LogFile(m_strLogFileName, string.Format("Method: {0}({1});Inter Company Transaction start", sMethod, System.DateTime.Now));

            // Database of the source company; queue rows and alerts for every target are written
            // here, not in the target databases.
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            DbConnection con = null;
            int iInboxOutBoxId = 0;
            DbTransaction trans = null;
            bool bPostFailed = false;

            try
            {
                // Get Voucher Details from source company
                List<VoucherDetails> lstVoucherDetails = new List<VoucherDetails>();
                // Voucher details of the source header are what GetAllMappedCompanies uses to find
                // the target companies.
                lstVoucherDetails = GetVoucherDetails(iCompanyId, iHeaderId);

                // Get companyId using DocType table of perticular VoucheType
                List<InterCompanySettings> lstInterCoSettings = new List<InterCompanySettings>();
                lstInterCoSettings = GetAllMappedCompanies(iCompanyId, lstVoucherDetails);
                // A null or empty list ends the call here, before any queue row is written.
                if (lstInterCoSettings == null || (lstInterCoSettings != null && lstInterCoSettings.Count <= 0))
                {
                    FConvert.LogFile(m_strLogFileName, string.Format("Method: {0}({1});No Inter Company Settings", sMethod, System.DateTime.Now));
                    return;
                }
                for (int i = 0; i < lstInterCoSettings.Count; i++)
                {
                    try
                    {
                        // The closed check is run against the source company's database, using the
                        // target's company id.
                        if (new Utilities().IsCompanyClosed(lstInterCoSettings[i].CompanyId, DatabaseWrapper.GetDatabase(iCompanyId)))
                        {
                            FConvert.LogFile(m_strLogFileName, string.Format("Info: {0}({1});Cannot Post to this company({2}) as this company is closed.", sMethod, System.DateTime.Now, lstInterCoSettings[i].CompanyId));
                            continue;
                        }

                        // Each target gets its own connection, which the inner finally closes; the
                        // alert transaction below runs on it.
                        con = objDb.CreateConnection();
                        con.Open();

                        // Inserts a new queue row only when no row other than status 8 exists for
                        // this target company and source header. Otherwise it returns the id of
                        // the existing row, so saving the same voucher again reuses that row. The
                        // else branch skips rows with status 8, like the check above.
                        string sSql = string.Format(@"
                        if not exists (select * from tCore_InboxOutbox_{0} where iCompanyId={1} and iCurrentHeaderId={2} and iStatus <>8)
                        begin
                            insert into tCore_InboxOutbox_{0} (iCompanyId,iCurrentHeaderId,iMapHeaderId,iCreatedDate,iStatus)
                            values({1}, {2}, {3}, {4},{5}); select SCOPE_IDENTITY();
                        end
                        else 
                        begin
                            --select 0;
                            select iInboxOutboxId from tCore_InboxOutbox_{0} where iCompanyId={1} and iCurrentHeaderId={2} and iStatus <>8 --and iStatus={6};
                        end"
                            , FConvert.GetYearId(iCompanyId)
                            , lstInterCoSettings[i].CompanyId
                            , iHeaderId
                            , 0
                            , new Date().GetToday(this.m_objCalType).Value
                            , 1
                            , (Int16)InboxOutboxStatus.SENT);

                        DbCommand dbCmd = objDb.GetSqlStringCommand(sSql);
                        // The scalar is either the new SCOPE_IDENTITY of the inserted row or the
                        // id of the existing row, so a second save of the same header reuses one
                        // queue row per target.
                        iInboxOutBoxId = Convert.ToInt32(objDb.ExecuteScalar(dbCmd));
                        // A zero id skips this target without setting bPostFailed.
                        if (iInboxOutBoxId == 0)
                        {
                            continue;
                        }
                        // Immediate posting: on failure iErrorNo becomes -1, and strErrorMsg keeps
                        // whatever PostVoucherToMapCompany wrote into it.
                        if (!bIsConfirmationRequired)
                        {
                            FConvert.LogFile(m_strLogFileName, "No confirmation is required for posting");
                            if (!PostVoucherToMapCompany(iCompanyId, iInboxOutBoxId, ref  strErrorMsg, iUserId, iLanguageId, iLogId))
                            {
                                iErrorNo = -1;
                                bPostFailed = true;
                            }
                        }
                        else
                        {
                            // The row is set to UNCONFIRMED through UpdateIOStatus, which uses its
                            // own connection and ignores its own errors, before the alert is
                            // written.
                            UpdateIOStatus(iCompanyId, iInboxOutBoxId, InboxOutboxStatus.UNCONFIRMED);

                            string sAlertSql = string.Empty;

                            // The alert header and its detail row are written in one transaction
                            // on this target's connection, so the detail insert either commits
                            // with the header or is rolled back with it.
                            trans = con.BeginTransaction(IsolationLevel.ReadUncommitted);
                            sAlertSql = string.Format(@"insert into mCore_Alert(iModuleId,iScreenId,sMessage,biData,iPurposeId) values({0},{1},'{2}',@biData,{3}) select @@IDENTITY ",
(int)Modules.PosVoucher,
(int)VoucherScreens.InterCompanyChecker,
"InterCompany Transactions",
AlertPurpose.Acknowledgement);
                            dbCmd = objDb.GetSqlStringCommand(sAlertSql);
                            // biData is sent as an empty byte array, so the binary column gets a
                            // value and not NULL.
                            objDb.AddInParameter(dbCmd, "@biData", DbType.Binary, new byte[0]);
                            int iAlertId = Convert.ToInt32(objDb.ExecuteScalar(dbCmd, trans));

                            if (iAlertId > 0)
                            {
                                // The detail row links the alert to the queue row through
                                // iRecordId, for user 1, with SudoAck status, both date-time
                                // columns set to the current date and the selection flag false.
                                sAlertSql = string.Format(@"insert into mCore_AlertDetails(iAlertId,iRecordId,iUserId,iStatus,iDateTime,iSnooze,iUserSelectionFlag)
                                                                      values({0},{1},{2},{3},{4},{5},{6})", iAlertId, iInboxOutBoxId, 1,
                                                                                                                      (short)AlertStatus.SudoAck,
                                                                                                                      Date.DateToInt(DateTime.Now),
                                                                                                                      Date.DateToInt(DateTime.Now),
                                                                                                                      (bool)false);

                                // Commit only when the detail insert affected at least one row;
                                // zero rows rolls back the alert header too.
                                if (Convert.ToInt32(objDb.ExecuteNonQuery(trans, CommandType.Text, sAlertSql)) > 0)
                                {
                                    trans.Commit();
                                }
                                else
                                {
                                    trans.Rollback();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The error is recorded and the loop continues. The error is kept even
                        // if a later company succeeds.
                        iErrorNo = -1;
                        strErrorMsg = ex.Message;
                        bPostFailed = true;
                        continue;
                    }
                    finally
                    {
                        // The inner finally closes this target's connection before the next target
                        // opens a new one.
                        if (con != null && con.State == ConnectionState.Open)
                        {
                            con.Close();
                        }
                    }
                }

                // This runs after every target has been tried, and resets the outputs only when
                // no company failed.
                if (!bPostFailed)
                {
                    iErrorNo = 0;
                    strErrorMsg = "";
                }
            }
            catch (Exception ex)
            {

                // Reached when the code outside the per-target try fails, for example while
                // reading voucher details or mapped companies.
                iErrorNo = -1;
                strErrorMsg = ex.Message;
            }
            finally
            {

                // con still refers to the last connection opened in the loop, so this close only
                // acts if that connection is still open.
                if (con != null && con.State == ConnectionState.Open)
                {
                    con.Close();
                }

            }

        }
        /// <summary>
        /// Returns false when the copy step gives -2, when no target Transaction is built, when
        /// PostVoucher reports not posted, or on any exception. Otherwise it returns true. iErrorNo
        /// here is local, so the caller sets its own error number from the false result. The value
        /// returned by InsertVchrDtlsToMappedCompany is passed on as the target's queue row id.
        /// </summary>
        private bool PostVoucherToMapCompany(int iSourceCompId, int iInboxOutboxId, ref string strErrorMsg, int iUserId = 1, int iLanguageId = 0, int iLogId = 1)
        {
            FConvert.LogFile(m_strLogFileName, string.Format("AutoPosting: {0}({1})", System.Reflection.MethodBase.GetCurrentMethod().Name, System.DateTime.Now));

            Database sDB = DatabaseWrapper.GetDatabase(iSourceCompId);
            Database tDB = null;
            DbConnection con = null;
            int iErrorNo = 0;
            IOVoucherHeader voucherDtls = null;
            try
            {
                #region Get Voucher Details to post

                // Reads one queue row by id together with the voucher type and modified stamp of
                // its source header. The left join gives DBNull header columns when the header is
                // missing; Convert.ToInt32 then throws, and the outer catch returns false.
                String sSql = string.Format(@"
                select iInboxOutboxId, iCompanyId, iCurrentHeaderId,iMapHeaderId, 
                tCore_InboxOutbox_{0}.iCreatedDate, iStatus,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.iModifiedDate,tCore_Header_{0}.iModifiedTime 
                from tCore_InboxOutbox_{0} left join
                tCore_Header_{0} on tCore_Header_{0}.iHeaderId = tCore_InboxOutbox_{0}.iCurrentHeaderId
                where  iInboxOutboxId in ({1}) --iStatus = {2} and ", FConvert.GetYearId(iSourceCompId), iInboxOutboxId, (int)InboxOutboxStatus.UNCONFIRMED);

                con = sDB.CreateConnection();
                IDataReader dr = sDB.ExecuteReader(CommandType.Text, sSql);
                // With no matching row voucherDtls stays null, so the first use of it below throws
                // and the call returns false.
                while (dr.Read())
                {
                    voucherDtls = new IOVoucherHeader()
                    {
                        InboxOutboxId = Convert.ToInt32(dr["iInboxOutboxId"]),
                        CompanyId = Convert.ToInt32(dr["iCompanyId"]),
                        CurrentVchrHeaderId = Convert.ToInt32(dr["iCurrentHeaderId"]),
                        MapVchrHeaderId = Convert.ToInt32(dr["iMapHeaderId"]),
                        CreatedDate = Convert.ToInt32(dr["iCreatedDate"]),
                        Status = Convert.ToInt32(dr["iStatus"]),
                        VoucherTypeId = Convert.ToInt32(dr["iVoucherType"]),
                        ModifiedDate = Convert.ToInt32(dr["iModifiedDate"]),
                        ModifiedTime = Convert.ToInt32(dr["iModifiedTime"])
                    };
                }
                dr.Close();
                con.Close();
                FConvert.LogFile(m_strLogFileName, string.Format("AutoPosting: {0}({1}):From company Inbox Outbox Header data retrieved", System.Reflection.MethodBase.GetCurrentMethod().Name, System.DateTime.Now));
                #endregion

                int iTargetCompanyId = voucherDtls.CompanyId;
                tDB = DatabaseWrapper.GetDatabase(iTargetCompanyId);
                // Copies the queued voucher's data into the target company; the result decides the
                // status update and the -2 exit below.
                int nRows = InsertVchrDtlsToMappedCompany(iSourceCompId, voucherDtls.CompanyId, voucherDtls);
                FConvert.LogFile(m_strLogFileName, string.Format("AutoPosting: {0}({1}):Sent transaction to Map company", System.Reflection.MethodBase.GetCurrentMethod().Name, System.DateTime.Now));
                if (nRows > 0)
                {
                    // A positive result marks the source queue row as SENT.
                    UpdateIOStatus(iSourceCompId, voucherDtls.InboxOutboxId, InboxOutboxStatus.SENT);
                    con = sDB.CreateConnection();
                    con.Open();
                    sSql = string.Format(@"update tCore_InboxOutbox_{1} set iStatus={2} where 
                    iInboxOutboxId in ({0})", voucherDtls.InboxOutboxId, FConvert.GetYearId(iSourceCompId), (int)InboxOutboxStatus.SENT);

                    sDB.ExecuteNonQuery(CommandType.Text, sSql);
                    con.Close();
                    FConvert.LogFile(m_strLogFileName, string.Format("AutoPosting: {0}({1}):Updated the current company Inboxoutbox status as sent(iStatus as 2)", System.Reflection.MethodBase.GetCurrentMethod().Name, System.DateTime.Now));
                }
                // Only -2 stops here; zero and other negative values still go on to build and post
                // the voucher.
                if (nRows == -2)
                    return false;


                #region PostVoucher
                Transaction objTransaction = new Transaction();
                // bIsAutoPosting is true, so GetVoucherDetailsToPost returns null when the voucher
                // mapping asks for confirmation, and this call then returns false.
                objTransaction = GetVoucherDetailsToPost(iSourceCompId, voucherDtls.CompanyId, voucherDtls.VoucherTypeId, voucherDtls.CurrentVchrHeaderId, iUserId, iLanguageId, nRows, true, ref iErrorNo, ref strErrorMsg);

                con = tDB.CreateConnection();
                var objTran = new Focus.Transactions.BL.Transactions();
                objTran.bInfPresent = m_bInfPresent;
                if (objTransaction != null)
                {
                    // The voucher is posted into the target company with the target company id and
                    // the caller's user and log ids.
                    VoucherPostStatus posted = objTran.PostVoucher(objTransaction, iLogId, iTargetCompanyId, iUserId, ref  strErrorMsg, false, false);
                    FConvert.LogFile(m_strLogFileName, string.Format("AutoPosting:{0}: PostVoucher method called", System.Reflection.MethodBase.GetCurrentMethod().Name));
                    if (posted.Posted)
                    {
                        FConvert.LogFile(m_strLogFileName, string.Format("AutoPosting:{0}: Voucher Posted.", System.Reflection.MethodBase.GetCurrentMethod().Name));
                        // The posted header id is preferred; the mapped header's id is used only
                        // when PostVoucher returns a header id of 0 or less.
                        UpdatePostedStatus(iTargetCompanyId, nRows, (posted.HeaderId > 0 ? (posted.HeaderId) : objTransaction.Header.HeaderId), ref  iErrorNo, ref  strErrorMsg);
                    }
                    else
                        return false;
                }
                else
                {
                    return false;
                }
                #endregion
            }
            catch (Exception ex)
            {
                // The exception is logged and its message handed back through strErrorMsg.
                FConvert.LogFile(m_strLogFileName, string.Format("AutoPosting:{0}: ERROR:{1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message));
                strErrorMsg = ex.Message;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Sets iStatus on a single queue row in the company's current-year table. Exceptions are
        /// caught and ignored, so the call gives no failure result to its callers.
        /// </summary>
        public void UpdateIOStatus(int iCompanyId, int iInboxOutBoxId, InboxOutboxStatus eIOStatus)
        {
            try
            {
                Database sDB = DatabaseWrapper.GetDatabase(iCompanyId);
                DbConnection con = con = sDB.CreateConnection();
                con.Open();
                string sSql = string.Format(@"update tCore_InboxOutbox_{1} set iStatus={2} where 
                    iInboxOutboxId in ({0})", iInboxOutBoxId, FConvert.GetYearId(iCompanyId), (int)eIOStatus);

                sDB.ExecuteNonQuery(CommandType.Text, sSql);
                con.Close();
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Returns the target header id to edit when the target already holds a queue row for this
        /// source header and the source is not older than the target. In that case it also sets the
        /// target row to INCOMPLETE. Returns -1 when the source stamp is earlier than the target
        /// stamp, and 0 when there is no earlier copy or on any error. bIsEditedVoucher reports
        /// whether a matching target row was found.
        /// </summary>
        public int GetHeaderIdInTargetCompOfEditedVoucher(int iSrcCompanyId
            , int iTargetCompanyId, int iSrcHeaderId, int iTargetInboxOutboxId, ref bool bIsEditedVoucher, bool bIsAutoPosting)
        {
            int iEditedHeaderId = 0;
            long dtSrcModifiedDateTime = 0;
            long dtDestModifiedDateTime = 0;
            int iSrcModifiedDate = 0;
            int iSrcModifiedTime = 0;
            int iDestModifiedDate = 0;
            int iDestModifiedTime = 0;

            bIsEditedVoucher = false;
            Database tDB = DatabaseWrapper.GetDatabase(iTargetCompanyId);
            Database sDB = DatabaseWrapper.GetDatabase(iSrcCompanyId);
            DbConnection con = null;
            try
            {
                #region Editing Report
                string sSql = string.Empty;
                if (bIsAutoPosting)
                {
                    // In the target database a queue row stores the source company in iCompanyId
                    // and the source header in iMapHeaderId, while iCurrentHeaderId is the header
                    // in the target.
                    sSql = string.Format(@"  
                    select iInboxOutboxId from tCore_InboxOutbox_{0} where iCompanyId = {1} and iMapHeaderId = {2} and iCurrentHeaderId > 0 and iStatus <> 8;"
                    , FConvert.GetYearId(iTargetCompanyId)
                    , iSrcCompanyId
                    , iSrcHeaderId
                    , (int)InboxOutboxStatus.PROCESSED);
                }
                else
                {
                    sSql = string.Format(@"  
                    select iInboxOutboxId from tCore_InboxOutbox_{0} where iCompanyId = {1} and iMapHeaderId = {2} and iCurrentHeaderId > 0 and iStatus <> 8;"
                    , FConvert.GetYearId(iTargetCompanyId)
                    , iSrcCompanyId
                    , iSrcHeaderId
                    , (int)InboxOutboxStatus.PROCESSED);
                }
                IDataReader dr = tDB.ExecuteReader(CommandType.Text, sSql);
                while (dr.Read())
                {
                    // The flag reflects the last row read; with no rows it stays false and the
                    // method returns 0.
                    bIsEditedVoucher = (dr["iInboxOutboxId"] != null && Convert.ToInt32(dr["iInboxOutboxId"]) > 0) ? true : false;
                }
                dr.Close();
                #endregion

                #region Check Modified Date
                if (bIsEditedVoucher)
                {
                    // Source stamp: the modified date and time of the source header that has a
                    // queue row. If nothing matches, both values stay 0.
                    sSql = string.Format(@"select iModifiedDate, iModifiedTime from tCore_Header_{0}
                        inner join tCore_InboxOutbox_{0} on tCore_InboxOutbox_{0}.iCurrentHeaderId = tCore_Header_{0}.iHeaderId
                        where iHeaderId ={1} and tCore_InboxOutbox_{0}.iStatus <>8", FConvert.GetYearId(iSrcCompanyId), iSrcHeaderId);
                    dr = sDB.ExecuteReader(CommandType.Text, sSql);

                    while (dr.Read())
                    {
                        iSrcModifiedDate = Convert.ToInt32(dr["iModifiedDate"]);
                        iSrcModifiedTime = Convert.ToInt32(dr["iModifiedTime"]);
                    }
                    dr.Close();
                    con = null;

                    // Target stamp: the header of the given target queue row, read from the
                    // target's year tables.
                    sSql = string.Format(@"select iModifiedDate, iModifiedTime from tCore_Header_{0}
                        inner join tCore_InboxOutbox_{0} on tCore_InboxOutbox_{0}.iCurrentHeaderId = tCore_Header_{0}.iHeaderId
                        where iInboxOutboxId ={1}", FConvert.GetYearId(iTargetCompanyId), iTargetInboxOutboxId);
                    dr = tDB.ExecuteReader(CommandType.Text, sSql);

                    while (dr.Read())
                    {
                        iDestModifiedDate = Convert.ToInt32(dr["iModifiedDate"]);
                        iDestModifiedTime = Convert.ToInt32(dr["iModifiedTime"]);
                    }
                    dr.Close();

                    dtSrcModifiedDateTime = new FDateTime(iSrcModifiedDate, iSrcModifiedTime, this.m_objCalType).Value;
                    dtDestModifiedDateTime = new FDateTime(iDestModifiedDate, iDestModifiedTime, this.m_objCalType).Value;

                    // For example, a source stamp of 100 against a target stamp of 150 returns -1
                    // and leaves the target row unchanged. Equal stamps go on to the edit path.
                    if (dtSrcModifiedDateTime < dtDestModifiedDateTime)
                    {
                        return (-1);
                    }

                    try
                    {
                        con = tDB.CreateConnection();
                        con.Open();
                        // One batch updates the status and then selects the header id. The update
                        // returns no result set, so ExecuteScalar gets the header id from the
                        // select.
                        sSql = string.Format(@"update tCore_InboxOutbox_{0} set iStatus={1} where iInboxOutboxId in ({2});
                            select iCurrentHeaderId from tCore_InboxOutbox_{0} where iInboxOutboxId = {2};", FConvert.GetYearId(iTargetCompanyId), (int)(InboxOutboxStatus.INCOMPLETE), iTargetInboxOutboxId);
                        Object obj = tDB.ExecuteScalar(CommandType.Text, sSql);
                        // A null scalar, meaning the row was not found, gives 0, so no edit is set
                        // up.
                        iEditedHeaderId = (obj != null) ? Convert.ToInt32(obj) : 0;
                        con.Close();

                    }
                    catch (Exception ex)
                    {
                    }
                }
                #endregion
                return iEditedHeaderId;
            }
            catch (Exception ex)
            {
                return 0;
            }
        }
        /// <summary>
        /// Builds the target company's Transaction from a source voucher. It returns null on hard
        /// failures, with iErrorNo -1 for no mapping or an exception, -2 for load or header
        /// mapping, -3 for account mapping, -9 for unit mapping, -10 for invalid voucher fields and
        /// -6 for the footer. Missing tag or extra-field mappings only set a code (-4, -11, -5, -7)
        /// and may mark the voucher Suspended; the Transaction is still returned. A later code
        /// overwrites an earlier one, so a tag failure (-4) followed by an extra-field failure ends
        /// as -5.
        /// </summary>
        public Transaction GetVoucherDetailsToPost(int iFromCompanyId, int iToCompanyId, int iVoucherTypeId, int iSrcVoucherHeaderId, int iUserId, int iLanguageId, int iTargetInboxOutboxId, bool bIsAutoPosting, ref int iErrorNo, ref string strErrorMsg)
        {
            FConvert.LogFile(m_strLogFileName, string.Format("{0}:{1}", System.Reflection.MethodBase.GetCurrentMethod().Name, System.DateTime.Now));

            iErrorNo = 0;
            Database sDB = DatabaseWrapper.GetDatabase(iFromCompanyId);
            Transaction objTransSrc = new Transaction();
            Transaction objTrnsTarget = new Transaction();
            List<TransBody> lstBody = new List<TransBody>();
            bool bIsEditedVoucher = false;
            try
            {
                // Check InboxOutbox and modified date in the target company if exists. Give it priority.
                int iEditHeaderId = GetHeaderIdInTargetCompOfEditedVoucher(iFromCompanyId, iToCompanyId, iSrcVoucherHeaderId, iTargetInboxOutboxId, ref bIsEditedVoucher, bIsAutoPosting);
                IOMappingData objMappingData = GetMappingDetails(iFromCompanyId, iToCompanyId, ref iErrorNo, ref strErrorMsg);


                if (objMappingData == null)
                {
                    strErrorMsg = "msgIONoMapping";
                    iErrorNo = -1;
                    FConvert.LogFile(m_strLogFileName, string.Format("ERROR({0}):{1}:", System.DateTime.Now, "Mapping does not exists."));
                    return null;
                }

                if (bIsAutoPosting)
                {
                    if (objMappingData.objVoucherMapping == null)
                    {
                        FConvert.LogFile(m_strLogFileName, string.Format("Method: {0}; ERROR({1}):{2}:", System.Reflection.MethodBase.GetCurrentMethod().Name, System.DateTime.Now, "Voucher Mapping does not exists."));
                        return null;
                    }
                    // The first voucher mapping whose MapDocTypeId equals the voucher type
                    // decides. If none matches, indexing the empty array throws and the outer
                    // catch returns -1.
                    if (objMappingData.objVoucherMapping.Where(p => p.MapDocTypeId == iVoucherTypeId).Select(q => Convert.ToBoolean(q.IsConfirmBeforePosting)).ToArray()[0])
                    {
                        FConvert.LogFile(m_strLogFileName, string.Format("Method: {0}; INFO({1}):{2}:", System.Reflection.MethodBase.GetCurrentMethod().Name, System.DateTime.Now, "Confirmation is required for posting"));
                        return null;
                    }
                }


                // Get voucher details to be synched
                objTransSrc = new Focus.Transactions.BL.Transactions().LoadVoucherById(iVoucherTypeId, Convert.ToInt64(iSrcVoucherHeaderId), LoadTransactionBy.ID, iFromCompanyId, 0, false, false, true);
                // Only body rows with RowType 0 are kept for mapping.
                objTransSrc.BodyData = objTransSrc.BodyData.Where(p => p.RowType == (_RowType)0).ToArray();
                if (objTransSrc == null)
                {
                    strErrorMsg = "msgLoadVchrError";
                    FConvert.LogFile(m_strLogFileName, string.Format("ERROR({0}):{1}:", System.DateTime.Now, "LoadVoucherById :Error Loading Voucher"));
                    iErrorNo = -2;
                    return null;
                }

                // The target shares the source's auth data and header documents, is entered by the
                // given user, and carries no hire purchase data.
                objTrnsTarget.Header.EnteredBy = iUserId;
                objTrnsTarget.AuthData = objTransSrc.AuthData;
                objTrnsTarget.HeaderDocs = objTransSrc.HeaderDocs;
                objTrnsTarget.HeaderDocs = objTransSrc.HeaderDocs;
                objTrnsTarget.HirePurchaseData = null;
                // Map the Voucher Headers
                if (!MappingVoucherDetails(objMappingData, objTransSrc, ref objTrnsTarget, ref strErrorMsg))
                {
                    iErrorNo = -2;
                    return null;
                }
                // Prepare Target Voucher Header for editing
                if (iEditHeaderId > 0)
                {
                    objTrnsTarget.Header.Flags.Editing = true;
                    objTrnsTarget.Header.HeaderId = iEditHeaderId;
                }
                // Map Voucher Details
                bool bIsClosingStock = false, bIsOpeningStock = false;
                // When FConvert.IsItSales is false, body rows go through MappingAccProdDetails.
                // Otherwise MappingAccountForNonInventoryVchrs maps them and also reports closing
                // and opening stock, which the extra-field mapping uses below.
                if (!FConvert.IsItSales(objTransSrc.Header.VoucherType))
                {
                    iErrorNo = 0;
                    if (!MappingAccProdDetails(iFromCompanyId, iToCompanyId, objMappingData, objTransSrc.BodyData.ToList(), ref lstBody, objTransSrc.Header.VoucherType, objTrnsTarget.Header.VoucherType, ref iErrorNo, false, iUserId, iLanguageId, iEditHeaderId))
                    {
                        // -9 from the helper is kept as the unit-mapping error; any other failure
                        // becomes -3.
                        if (iErrorNo == -9)
                        {
                            strErrorMsg = "msgIONoUnitMap";
                            iErrorNo = -9;
                        }
                        else
                        {
                            strErrorMsg = "msgIONoAccMap";
                            iErrorNo = -3;
                        }
                        return null;
                    }
                }
                else
                {
                    if (!MappingAccountForNonInventoryVchrs(iFromCompanyId, iToCompanyId, objMappingData, objTransSrc, ref objTrnsTarget, ref lstBody, ref iErrorNo, ref strErrorMsg, ref bIsClosingStock,ref bIsOpeningStock, iUserId, iLanguageId, iEditHeaderId))
                    {
                        if (iErrorNo == -9)
                        {
                            strErrorMsg = "msgIONoUnitMap";
                            iErrorNo = -9;
                        }
                        else
                        {
                            strErrorMsg = "msgIONoAccMap";
                            iErrorNo = -3;
                        }
                        return null;
                    }

                }
                objTrnsTarget.BodyData = lstBody.ToArray();
                // Map Tags 
                bool bMandatoryTagMissing = false;
                // A tag mapping failure sets -4 but does not stop the build.
                if (!MappingTagDetails(objMappingData, objTransSrc, ref objTrnsTarget, iToCompanyId, ref bMandatoryTagMissing, iLanguageId, iFromCompanyId))
                {
                    strErrorMsg = "msgIONoTagMap";
                    iErrorNo = -4;
                }
                // A missing mandatory tag replaces the code with -11 and suspends the target
                // voucher so it can still be posted.
                if (bMandatoryTagMissing)
                {
                    iErrorNo = -11;
                    strErrorMsg = "msgIONoMandTagMap";
                    objTrnsTarget.Header.Flags.Suspended = true;
                }
                // Map Extra Fields
                bMandatoryTagMissing = false;
                if (!MappingExtraFields(iToCompanyId, objMappingData, objTransSrc, ref objTrnsTarget, ref bMandatoryTagMissing, ref iErrorNo, bIsClosingStock, bIsOpeningStock, iLanguageId))
                {
                    // -10 from MappingExtraFields aborts. Any other failure sets -5 and suspends
                    // the voucher.
                    if (iErrorNo == -10)
                    {
                        strErrorMsg = "msgIOInvalidVchrFieldMap";
                        return null; // Has no voucher level fields
                    }
                    iErrorNo = -5;
                    strErrorMsg = "msgIONoExtraFldMap";
                    FConvert.LogFile(m_strLogFileName, "Voucher ExtraFields Mapping data does not exists.");
                    objTrnsTarget.Header.Flags.Suspended = true;
                }
                if (bMandatoryTagMissing)
                {
                    iErrorNo = -7;
                    strErrorMsg = "msgIONoMandExtraFldMap";
                    objTrnsTarget.Header.Flags.Suspended = true;
                }
                // Footer mapping runs only when the source voucher has footer data; a failure
                // aborts with -6.
                if (objMappingData != null && objTransSrc.Footer != null)
                {
                    if (!MappingFooterData(objMappingData, objTransSrc, ref objTrnsTarget, ref strErrorMsg, iToCompanyId, iLanguageId))
                    {
                        strErrorMsg = "msgIONoFooterMap";
                        iErrorNo = -6;
                        return null;
                    }
                }

                #region trial code
                // When logging is on, the mapped Transaction is written as XML to the temp folder;
                // for voucher type 5 the file is named 5_MapTransaction_ followed by today's date
                // value and .xml. Any write error is ignored.
                if (bWriteLog)
                {
                    try
                    {
                        Focus.Synchronization.DataStructs.SyncCommon common1 = new Focus.Synchronization.DataStructs.SyncCommon();
                        string sFilePath = Path.GetTempPath() + objTrnsTarget.Header.VoucherType + "_MapTransaction_" + new Date().GetToday(this.m_objCalType).Value + ".xml";

                        common1.WriteToXML<Transaction>(objTrnsTarget, sFilePath, ref sFilePath);
                    }
                    catch
                    {

                    }
                }
                #endregion

                return objTrnsTarget;
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                iErrorNo = -1;
                FConvert.LogFile(m_strLogFileName, string.Format("Method: {0}; ERROR({1}):{2}:", System.Reflection.MethodBase.GetCurrentMethod().Name, System.DateTime.Now, ex.Message));
            }
            return null;
        }
        /// <summary>
        /// Lists queue rows of iCompanyId with status INCOMPLETE, POST or PROCESSED, with summary
        /// data from the mapped company. For each queued header, a temp loop copies one data row
        /// with product, quantity, rate and amounts from the mapped company's database. The final
        /// select adds voucher number, voucher name and two accounts: the debit account is iCode
        /// when mAmount1 is 0 or less, else iBookNo, and the credit account follows the same rule
        /// with mAmount2. With no queued rows the rank bounds are NULL and the loop does not run.
        /// Sequence numbers rows by newest created date; the rows are ordered by date ascending.
        /// </summary>
        public Focus.CoreMasters.DataStructs.Transactions[] GetInboxTransactions1(int iCompanyId, int iMapCompanyId, ref int iErrorNo, ref string sErrorMsg)
        {
            List<Focus.CoreMasters.DataStructs.Transactions> lstTransactions = new List<Focus.CoreMasters.DataStructs.Transactions>();
            // Name of the mapped company's database, used as the {4}.dbo prefix. The year id of
            // iCompanyId is also used for the mapped company's table names.
            string sDbName = DatabaseWrapper.GetDataBaseName(Convert.ToInt32(iMapCompanyId));
            String sSql = string.Format(@"
            create table #VoucherHdr (iInboxOutboxId int, iVoucherId int, iCode int, iBookNo int, sProduct varchar(256), fQuantity decimal, mRate money,mAmount1 money,mAmount2 money)
            create table #HeaderIds(iHeaderId int, iRank int)
            insert into #HeaderIds
            select iMapHeaderId, ROW_NUMBER() over( order by iInboxOutboxId) as Rank 
            from tCore_InboxOutbox_{0} where iStatus in ({1},{2},{3})

            declare @MinRank as int 
            declare @MaxRank as int 
            declare @HeaderId as int
            set @MinRank = (select top 1 iRank from #HeaderIds order by iRank asc)
            set @MaxRank = (select top 1 iRank from #HeaderIds order by iRank desc)
            while (@MinRank <= @MaxRank)
            begin
            set @HeaderId = (select iHeaderId from #HeaderIds where iRank= @MinRank)
            insert into #VoucherHdr(iInboxOutboxId,iVoucherId, iCode, iBookNo , sProduct, 
						            fQuantity, mRate,mAmount1,mAmount2)
                Select top 1 I.iInboxOutboxId, D.iHeaderId, D.iCode,D.iBookNo,  ISNULL(p.sName,''), 
                ISNULL(Ind.fQuantity,0), ISNULL(Ind.mRate,0) , D.mAmount1,D.mAmount2
                from {4}.dbo.tCore_Data_{0} D left join 
                tCore_InboxOutbox_{0} I on I.iMapHeaderId = D.iHeaderId left join
	            {4}.dbo.tCore_Indta_{0} Ind on Ind.iBodyId = D.iBodyId left join 
	            {4}.dbo.mCore_Product p on p.iMasterId = Ind.iProduct and p.iStatus <> 5 
	            where D.iHeaderId = @HeaderId AND I.iStatus<>8
                set @MinRank = @MinRank+1
            end
            drop table #HeaderIds

            Select ROW_NUMBER() OVER(ORDER BY D.iCreatedDate desc) Sequence ,            
            isnull(iInboxOutboxId ,0) InboxOutboxId, VoucherId, D.iVoucherType VoucherTypeId, VoucherType, 
            D.sVoucherNo VoucherNo,D.iCreatedDate [Date],sProduct Product, fQuantity Quantity, mRate Rate, iCode, 
            iBookNo, DebitAccount, A.sName CreditAccount, mAmount1, mAmount2,D.iStatus Status  from 
            (select t.iInboxOutboxId, t.iVoucherId VoucherId, h.iVoucherType, v.sName VoucherType, 
            h.sVoucherNo sVoucherNo,I.iCreatedDate, t.sProduct, t.iCode, A.sName DebitAccount,t.iBookNo
            ,t.fQuantity,t.mRate, t.mAmount1,t.mAmount2, I.iStatus from tCore_InboxOutbox_{0} I  left join
            {4}.dbo.tCore_Header_{0} h on h.iHeaderId = I.iMapHeaderId left join
            #VoucherHdr t on t.iInboxOutboxId= I.iInboxOutboxId left join 
            {4}.dbo.mCore_Account A on A.iMasterId= (case when t.mAmount1<=0 then iCode else iBookNo end) and A.iStatus <> 5 left join
            {4}.dbo.cCore_Vouchers_{0} v on v.iVoucherType = h.iVoucherType) D left join
            {4}.dbo.mCore_Account A on A.iMasterId= (case when mAmount2<=0 then iCode else iBookNo end) and A.iStatus <> 5 
            where isnull(iInboxOutboxId ,0)>0  order by [Date]          
            drop table #VoucherHdr "
            , FConvert.GetYearId(iCompanyId)
            , (int)InboxOutboxStatus.INCOMPLETE
            , (int)InboxOutboxStatus.POST
            , (int)InboxOutboxStatus.PROCESSED
            , sDbName);

            int iSessionId = 0;
            // Runs the batch and maps the rows; a null list returns null to the caller.
            lstTransactions = GetVoucherHeaderData(iCompanyId, sSql, ref iSessionId, ref iErrorNo, ref sErrorMsg);
            if (lstTransactions != null)
                return lstTransactions.ToArray();
            return null;
        }
    }
}
