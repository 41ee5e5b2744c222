/*
 * Writes audit snapshots of authorization definitions and reads them back as an old-versus-new
 * comparison. Each save method opens its own connection, starts a ReadUncommitted transaction in
 * the shared m_Trans field, and formats a caller-built value list into an INSERT on a
 * year-suffixed audit table. It then commits, or on failure rolls back and returns the exception
 * text through the ref message. SaveAuthorizationDetails_Audit hands back the detail's new
 * sequence number, which the child filter-condition and user-selection inserts record as
 * iSequenceNo. On the read side, GetAuthInfo supplies the page count and
 * GetAuditTrail_ReportDetails pairs the two snapshots around a page against a fixed list of 31
 * field labels.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs; //Include Focus.Masters.DataStructs

using System.Linq;
#endregion

namespace Focus.Masters.BL
{
    #region Authorization
    /// <summary>
    ///  Class that encapsulates the methods for Authorization data access.
    /// </summary>
    public partial class Authorization
	{
        #region Save auditTrail trasaction master and details

        /// <summary>
        /// To save the Audit Trail to Master Table.
        /// </summary>
        /// <param name="iCompanyId">Connection to the respective Company.</param>
        /// <param name="AuthorizationId">AuthorizationId.</param>
        /// <param name="iAuthorizationType">AuthorizationType.</param>
        /// <param name="iErrorNo">Error Number during saving the records.</param>
        /// <param name="strErrorMsg">Actual error message.</param>
        private void SaveAuthorization_Audit(int iCompanyId, int AuthorizationId, Byte iAuthorizationType, string strAuthQuery, ref int iErrorNo, ref string strErrorMsg)
        {
            // The database object is created lazily and shared by every method here; it is bound
            // to the company id of whichever call created it.
            if (m_db == null)
                m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            System.Data.Common.DbConnection objConn = null;
            System.Data.Common.DbCommand objCommand = null;
            try
            {

                // The table suffix is the current year id only for transaction authorizations; any
                // other type writes to the table ending in _0. For example, a year id of 5 targets
                // mCore_Authorization_Audit_5.
                int iYear = iAuthorizationType == (byte)AuthorizationTypes.Transactions ? FConvert.GetYearId(iCompanyId) : 0;

                objConn = m_db.CreateConnection();
                objConn.Open();
                // The transaction is kept in the m_Trans field, not a local, so each save method
                // overwrites whatever transaction the previous one left there.
                m_Trans = objConn.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
                objCommand = m_db.DbProviderFactory.CreateCommand();
                objCommand.CommandType = System.Data.CommandType.Text;
                string strCmdText = "";
                long iLoginDate = new FDateTime().NowLong(m_objCalType);
                // Only a positive authorization id is audited; for zero or a negative id no
                // command runs, nothing is committed and the ref error values stay as the caller
                // passed them.
                if (AuthorizationId > 0)
                {
                    // The batch numbers snapshots per authorization as the highest existing
                    // iSequenceNo plus one, so the first snapshot is 1 and one taken after rows 1
                    // and 2 gets 3. strAuthQuery is pasted straight after @iSequenceNumber, so it
                    // must hold the 19 remaining column values, comma-separated and in the listed
                    // order, starting with the authorization id.
                    strCmdText = string.Format(@"
                                                DECLARE @iSequenceNumber int;
                                                SET @iSequenceNumber=0
                                                SELECT @iSequenceNumber = ISNULL(MAX(mCore_Authorization_Audit_{0}.iSequenceNo), 0) + 1 FROM mCore_Authorization_Audit_{0} With (ReadUncommitted)  WHERE iAuthorizationId = {2};
                                                INSERT INTO mCore_Authorization_Audit_{0}
                                                (iSequenceNo,iAuthorizationId
                                                ,sAuthorizationName
                                                ,iAuthorizationType
                                                ,iDocumentId
                                                ,bActive
                                                ,iKeepUnpostedInitialStatus 
                                                ,bKeepUnpostedInitialSuspendCreditLimit
                                                ,iKeepUnpostedFinalStatus 
                                                ,iKeepUnpostedInitialRejection
                                                ,iCreatedBy
                                                ,iModifiedBy
                                                ,iModifiedDate
                                                ,iCreatedDate
                                                ,iLocationId
                                                ,bEditedFrom
                                                ,bMarkDeleted
                                                ,bActionOnInitialRejectionSuspendedVendorData
                                                ,bActionOnInitialRejectionSuspendedMrpData
                                                ,bAlwaysauthorizationstartsfromfirstlevel
                                                )                    
                                                VALUES    
                                                (@iSequenceNumber,{1})"
                                        , iYear, strAuthQuery, AuthorizationId);

                    objCommand.CommandText = strCmdText.ToString();
                    // The batch selects nothing, so the scalar result is discarded; only the
                    // insert matters.
                    m_db.ExecuteScalar(objCommand, m_Trans);
                    m_Trans.Commit();
                }
            }

            catch (Exception exp)
            {
                // -1 is set only on failure; a successful call leaves the caller's iErrorNo
                // unchanged.
                iErrorNo = -1;
                strErrorMsg = exp.ToString();
                m_Trans.Rollback();
            }
            finally
            {
                objCommand = null;
                // The connection is closed only if it is still open.
                if (objConn.State != System.Data.ConnectionState.Closed)
                {
                    objConn.Close();
                }
                // Clearing m_db makes the next call on this instance fetch a fresh database object
                // for the company id that call passes.
                m_db = null;
            }
        }
        /// <summary>
        /// To save the Authorization Details to Audit Trail Table.
        /// </summary>
        /// <param name="iCompanyId">Connection to the respective Company.</param>
        /// <param name="strErrorMsg">Actual error message.</param>
        private void SaveAuthorizationDetails_Audit(int iCompanyId, ref int iSequenceNumber, int iAuthorizationId, int iAuthorizationDetailId, string strDetailQuery, int iYear, ref string strErrorMsg)
        {
            // Unlike SaveAuthorization_Audit, this method leaves m_db set afterwards, so later
            // calls reuse the same database object.
            if (m_db == null)
                m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            System.Data.Common.DbConnection objConn = null;
            System.Data.Common.DbCommand objCommand = null;
            try
            {
                string strCmdText = "";
                objConn = m_db.CreateConnection();
                objConn.Open();
                m_Trans = objConn.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
                objCommand = m_db.DbProviderFactory.CreateCommand();
                objCommand.CommandType = System.Data.CommandType.Text;
                // The sequence number is counted per authorization and detail pair: max existing
                // plus one, or 1 for a detail's first snapshot. The trailing SELECT returns it so
                // the caller learns which number was used. strDetailQuery must supply every column
                // after iSequenceNo, in the listed order and comma-separated, beginning with the
                // detail id.
                strCmdText = string.Format(@"  
                        DECLARE @iSequenceNumber int;
                        SET @iSequenceNumber=0
                        SELECT @iSequenceNumber = ISNULL(MAX(mCore_AuthorizationDetails_Audit_{0}.iSequenceNo), 0) + 1 FROM mCore_AuthorizationDetails_Audit_{0} With (ReadUncommitted)  WHERE iAuthorizationId = {2} AND iAuthorizationDetailId = {3};
                        INSERT INTO mCore_AuthorizationDetails_Audit_{0}      
                         ([iSequenceNo],
                          [iAuthorizationDetailId],[iAuthorizationId],[iLevel],iStage,[bNodeType],[sDescription],
                          [bLineWiseAuthoriazation],[bDateRange],[iFromDate],[iToDatae],[bTimeRange],
                          [iFromTime],[iToTime],iStatus,bSuspendCreditLimit,[iAuthorizationMode],
                          [iKeepUnPosted],[bReceived],[bApproved],[bRejected],[bStopped],
                          [iReceivedEmailTemplateId],[iReceivedSMSTemplateId],[iReceivedRecipientId],[iReceivedAlertMsg],iReceivedEmailHeaderTemplateId,
                          [iApprovedEmailTemplateId],[iApprovedSMSTemplateId],[iApprovedRecipientId],[iApprovedAlertMsg],iApprovedEmailHeaderTemplateId,
                          [iRejectedEmailTemplateId],[iRejectedSMSTemplateId],[iRejectedRecipientId],[iRejectedAlertMsg],iRejectedEmailHeaderTemplateId,
                          [iStoppedEmailTemplateId],[iStoppedSMSTemplateId],[iStoppedRecipientId],[iStoppedAlertMsg],iStoppedEmailHeaderTemplateId,
                          [iUserSelectionTypeId],[iUserSelectionFlag],[fPercentage],[iUndoAutherizationonEdit],
                          bCreditlimitexceeded,bBudgetexceeded,bNegativeStockcheck,bNegativecashcheck,bConditionNotReq,bCreditdaysexceeded,sFormula
                          ,bAskRemarksonapproval,bAskremarksonRejection,iUndoAutherization,iStatusUpdate,sReason,bApprovalRemarksMandatory ,bRejectionRemarksMandatory
                         )      
                         VALUES 
                         (@iSequenceNumber,{1});SELECT @iSequenceNumber", iYear, strDetailQuery, iAuthorizationId, iAuthorizationDetailId);

                objCommand.CommandText = strCmdText.ToString();
                // The child audit methods below insert their iSequenceNumber argument as
                // iSequenceNo, so passing them this value ties their rows to this detail snapshot.
                // On failure the ref value keeps whatever the caller passed in.
                iSequenceNumber = Convert.ToInt32(m_db.ExecuteScalar(objCommand, m_Trans));
                m_Trans.Commit();
            }
            catch (Exception exp)
            {
                // Only the message is reported; this method has no error-number parameter, so a
                // failure shows up only as message text.
                strErrorMsg = exp.ToString();
                m_Trans.Rollback();
            }
            finally
            {
                objCommand = null;
                // Closes unconditionally.
                objConn.Close();
            }
        }
        /// <summary>
        /// To save the Authorization Filter Condition to Audit Trail Table.
        /// </summary>
        /// <param name="iCompanyId">Connection to the respective Company.</param>
        /// <param name="strErrorMsg">Actual error message.</param>
        private void SaveAuthorizationFilterCondition_Audit(int iCompanyId, int iSequenceNumber, int iAuthorizationDetailId, string strFilterQuery, int iYear, ref string strErrorMsg)
        {
            if (m_db == null)
                m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            System.Data.Common.DbConnection objConn = null;
            System.Data.Common.DbCommand objCommand = null;
            try
            {

                objConn = m_db.CreateConnection();
                objConn.Open();
                m_Trans = objConn.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
                objCommand = m_db.DbProviderFactory.CreateCommand();
                objCommand.CommandType = System.Data.CommandType.Text;
                // No sequence number is computed here; the caller's iSequenceNumber goes into
                // iSequenceNo. strFilterQuery must provide the 11 values from
                // iAuthorizationDetailId through iValueType, in order. The year suffix comes from
                // the caller rather than from FConvert.GetYearId.
                string strCmdText = string.Format(@"INSERT INTO mCore_AuthorizationFilterCondition_Audit_{0}  
                        (iSequenceNo,iAuthorizationDetailId,iFieldId,iOperatorId, iCompareWith,sValue,iConjunction,iParentId,iSubParentId,iValue, sName, iValueType)  
                        VALUES ({3},{1})", iYear, strFilterQuery, iAuthorizationDetailId, iSequenceNumber);

                objCommand.CommandText = strCmdText.ToString();
                m_db.ExecuteScalar(objCommand, m_Trans);
                m_Trans.Commit();
            }
            catch (Exception exp)
            {
                strErrorMsg = exp.ToString();
                m_Trans.Rollback();
            }
            finally
            {
                objCommand = null;
                objConn.Close();
            }
        }
        /// <summary>
        /// To save the Authorization User Selection to Audit Trail Table.
        /// </summary>
        /// <param name="iCompanyId">Connection to the respective Company.</param>
        /// <param name="strErrorMsg">Actual error message.</param>
        private void SaveAuthorizationUserSelection_Audit(int iCompanyId, int iSequenceNumber, int iAuthorizationDetailId, string strUserQuery, int iYear, ref string strErrorMsg)
        {
            if (m_db == null)
                m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            System.Data.Common.DbConnection objConn = null;
            System.Data.Common.DbCommand objCommand = null;
            string strCmdText = "";
            try
            {

                objConn = m_db.CreateConnection();
                objConn.Open();
                m_Trans = objConn.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
                objCommand = m_db.DbProviderFactory.CreateCommand();
                objCommand.CommandType = System.Data.CommandType.Text;
                // Same pattern as the filter-condition audit: the caller's sequence number comes
                // first, then strUserQuery's 7 values from iAuthorizationUserSelectionId through
                // sVariable.
                strCmdText = string.Format(@" 
                        INSERT INTO mCore_AuthorizationUserSelection_Audit_{0}     
                        (iSequenceNo,iAuthorizationUserSelectionId,[iAuthorizationDetailId],[iUserOrRoleOrDesignationId] ,dLimitValue,iLimitOn ,[iFrequencyId],sVariable)      
                        VALUES      
                           ({3},{1})", iYear, strUserQuery, iAuthorizationDetailId, iSequenceNumber);

                objCommand.CommandText = strCmdText.ToString();
                m_db.ExecuteScalar(objCommand, m_Trans);
                m_Trans.Commit();
            }
            catch (Exception exp)
            {
                strErrorMsg = exp.ToString();
                m_Trans.Rollback();
            }
            finally
            {
                objCommand = null;
                objConn.Close();
            }
        }
        /// <summary>
        /// To save the Authorization User Filter Condition to Audit Trail Table.
        /// </summary>
        /// <param name="iCompanyId">Connection to the respective Company.</param>
        /// <param name="strErrorMsg">Actual error message.</param>
        private void SaveAuthorizationUserFilterCondition_Audit(int iCompanyId, int iSequenceNumber, int iAuthorizationDetailId, string strUserFilterQuery, int iYear, ref string strErrorMsg)
        {
            if (m_db == null)
                m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            System.Data.Common.DbConnection objConn = null;
            System.Data.Common.DbCommand objCommand = null;
            try
            {
                string strCmdText = "";
                objConn = m_db.CreateConnection();
                objConn.Open();
                m_Trans = objConn.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
                objCommand = m_db.DbProviderFactory.CreateCommand();
                objCommand.CommandType = System.Data.CommandType.Text;
                // strUserFilterQuery must hold the 7 values from iAuthorizationUserSelectionId
                // through iConjunction; the caller's sequence number is stored in front of them.
                strCmdText = string.Format(@"
                        INSERT INTO mCore_AuthorizationUserFilterCondition_Audit_{0}   
                        (iSequenceNo,iAuthorizationUserSelectionId ,iAuthorizationDetailId ,iFieldId,iOperatorId,iCompareWith,sValue,iConjunction)  
                        VALUES ({3},{1})  ", iYear, strUserFilterQuery, iAuthorizationDetailId, iSequenceNumber);

                objCommand.CommandText = strCmdText.ToString();
                m_db.ExecuteScalar(objCommand, m_Trans);
                m_Trans.Commit();
            }
            catch (Exception exp)
            {
                strErrorMsg = exp.ToString();
                m_Trans.Rollback();
            }
            finally
            {
                objCommand = null;
                objConn.Close();
            }
        }
        #endregion

        #region Get auditTrail detail

        /// <summary>
        /// This method is used to Get AuditTrail Definition
        /// </summary>
        /// <param name="iCompanyId">Company Id</param>
        /// <param name="iVoucherId">Voucher Id</param>
        /// <param name="sVoucherName">Voucher Name</param>
        /// <returns> The list of AuditTrail transactions Data</returns>
        public List<AuditTrailDefinition> GetAuditTrailDefinition(int iCompanyId, int iVoucherId, string sVoucherName, int iStartDate, int iEndDate, ref string strErrorMsg)
        {
            // Lists authorizations of one document whose last modification falls within a date
            // range. It reads the live mCore_Authorization table of the current year, not the
            // audit table, and uses the current year regardless of authorization type.
            if (m_db == null)
                m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            System.Data.Common.DbConnection objConn = null;
            int iYear = FConvert.GetYearId(iCompanyId);
            string strCmdText = string.Empty;
            List<AuditTrailDefinition> _lstAppAuth = new List<AuditTrailDefinition>();
            try
            {
                objConn = m_db.CreateConnection();
                objConn.Open();
                // The range is widened to whole days: the start date is paired with 00:00:00 and
                // the end date with 23:59:59. As a result, BETWEEN, which is inclusive, also keeps
                // changes made late on the end date.
                int iStartTime = (int)new Time(0, 0, 0);
                int iEndTime = (int)new Time(23, 59, 59);
                long iStart = new FDateTime(iStartDate, iStartTime, m_objCalType).Value;
                long iEnd = new FDateTime(iEndDate, iEndTime, m_objCalType).Value;
                strCmdText = string.Format(@"SELECT iAuthorizationId,sAuthorizationName,iModifiedBy,iModifiedDate,bActive
                            FROM [mCore_Authorization_{0}] 
                            WHERE iDocumentId ={1} AND (iModifiedDate BETWEEN {2} AND {3}) ",
                            iYear, iVoucherId, iStart, iEnd);

                System.Data.IDataReader drAudit = m_db.ExecuteReader(System.Data.CommandType.Text, strCmdText);
                while (drAudit.Read())
                {
                    AuditTrailDefinition _autDef = new AuditTrailDefinition();
                    // The voucher id and name are copied from the arguments for every row, not
                    // read from the database.
                    _autDef.VoucherId = iVoucherId;
                    _autDef.VoucherName = sVoucherName;
                    _autDef.AuthorizationId = Convert.ToInt32(drAudit["iAuthorizationId"]);
                    _autDef.AuthorizationName = Convert.ToString(drAudit["sAuthorizationName"]);
                    _autDef.iModifiedBy = Convert.ToInt32(drAudit["iModifiedBy"]);
                    // The stored long is turned into a calendar date-time through the instance's
                    // calendar type for display, and the raw value is also kept in iModifiedDate.
                    _autDef.sModifiedDate = Convert.ToString(new Focus.Common.DataStructs.FDateTime(Convert.ToInt64(drAudit["iModifiedDate"]), m_objCalType).DateTime);
                    // Only the modifier's numeric id is read; the name is left empty.
                    _autDef.sModifiedBy = "";
                    _autDef.iModifiedDate = Convert.ToInt64(drAudit["iModifiedDate"]);
                    _autDef.Status = Convert.ToByte(drAudit["bActive"]);
                    _lstAppAuth.Add(_autDef);
                }
                drAudit.Close();
                drAudit.Dispose();
                return _lstAppAuth;
            }
            catch (Exception exp)
            { 
                strErrorMsg = exp.ToString();
                // On an exception the caller gets the rows collected before the failure, possibly
                // none, together with the message.
                return _lstAppAuth; 
            }
            finally { if(objConn != null) objConn.Dispose(); }
        }
        /// <summary>
        /// To  Get Authorization Information
        /// </summary>
        /// <param name="iCompanyId">Connection to the respective Company.</param>
        /// <param name="iAuthorizationId">Authorization Id</param>
        /// <param name="strErrorMsg">Actual error message.</param>
        /// <returns>AuthInfo</returns>
        public AuthInfo GetAuthInfo(int iCompanyId, int iAuthorizationId, int iLevel, int iStage, ref string strErrorMsg)
        {
            // Returns how many audit pages exist for one level and stage, plus the highest level
            // and stage currently defined for the authorization.
            if (m_db == null)
                m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            System.Data.Common.DbConnection objConn = null;
            int iYear = FConvert.GetYearId(iCompanyId);
            string strCmdText = string.Empty;
            AuthInfo _autInfo = new AuthInfo();
            try
            {
                objConn = m_db.CreateConnection();
                objConn.Open();
                //Get Each Sequence No Audit Datat
                string strPageForQuery = string.Format(@"select MAX(ISNULL(iSequenceNo,0))iSequenceNo from mCore_AuthorizationDetails_Audit_{0} 
                                                    WHERE iAuthorizationDetailId = (select TOP 1 iAuthorizationDetailId from mCore_AuthorizationDetails_Audit_{0} 
                                                      where iAuthorizationId = {1} AND iLevel = {2} and iStage = {3} )", iYear, iAuthorizationId, iLevel, iStage);
                int iNoOfPages = Convert.ToInt32(m_db.ExecuteScalar(System.Data.CommandType.Text, strPageForQuery));


                // Level and Stage are taken separately as maxima over the live details table, so
                // they can come from different rows.
                strCmdText = string.Format(@"SELECT MAX(ISNULL(iLevel,0))iLevel, MAX(ISNULL(iStage,0))iStage FROM [mCore_AuthorizationDetails_{0}] 
                                        WHERE iAuthorizationId = {1}", iYear, iAuthorizationId);

                System.Data.IDataReader _drAuth = m_db.ExecuteReader(System.Data.CommandType.Text, strCmdText);
                // The aggregate returns a single row, so the loop body runs once and sets
                // TotalPages along with Level and Stage.
                while (_drAuth.Read())
                {
                    _autInfo.TotalPages = iNoOfPages;
                    _autInfo.Level = Convert.ToInt32(_drAuth["iLevel"]);
                    _autInfo.Stage = Convert.ToInt32(_drAuth["iStage"]);
                }
                _drAuth.Close();
                _drAuth.Dispose();
                return _autInfo;
            }
            catch (Exception exp)
            { 
                strErrorMsg = exp.ToString();
                // On an exception the AuthInfo is returned with whatever was set before the
                // failure.
                return _autInfo; 
            }
            finally { if (objConn != null) objConn.Dispose(); }
        }

        /// <summary>
        /// Get Audit Trail Report Details
        /// </summary>
        public List<AuditTrailReportDetails> GetAuditTrail_ReportDetails(int iCompanyId, AuthorizationTypes eAuthorizationTypes, int iAuthorizationId, int iPageNo, int iLevel, int iStage, ref int iOldSequenceNo, ref int iNewSequenceNo, ref string strErrorMsg)
        {
            // Builds one row per labelled field, showing its value before and after the change
            // shown on the given page. The two ref sequence numbers report which snapshots were
            // compared.
            List<AuditTrailReportDetails> _rptDef = new List<AuditTrailReportDetails>();

            try
            {
                List<IdNamePair> _lstFieldNames = GetAuditTrailFields();

                // Both arrays start filled with nulls. If a snapshot is missing, Convert.ToString
                // turns each null into an empty string, so the report still lists all 31 fields.
                object[] oldvalues = new object[_lstFieldNames.Count];
                object[] newvalues = new object[_lstFieldNames.Count];

                // Each helper sets its sequence number before querying, so the ref values are
                // filled even when no snapshot row is found.
                List<object> _result = GetAuditTrail_OldValues(iCompanyId, eAuthorizationTypes, iAuthorizationId, iPageNo, iLevel, iStage, ref iOldSequenceNo, ref strErrorMsg);
                if (_result?.Count > 0)
                {
                    // Only the first returned row is used.
                    oldvalues = (object[])(_result.ToArray()[0]);
                }

                List<object> _newresult = GetAuditTrail_NewValues(iCompanyId, eAuthorizationTypes, iAuthorizationId, iPageNo, iLevel, iStage, ref iNewSequenceNo, ref strErrorMsg);
                if (_newresult?.Count > 0)
                { 
                    newvalues = (object[])(_newresult.ToArray()[0]);
                }

                // Label i is paired with column i of both rows. This relies on the label list in
                // GetAuditTrailFields matching the SELECT column order in the two value readers.
                for (int Count = 0; Count < _lstFieldNames?.Count; Count++)
                { 
                    AuditTrailReportDetails _audRptDef = new AuditTrailReportDetails();
                    _audRptDef.FieldName = Convert.ToString(_lstFieldNames[Count].Name);
                    _audRptDef.OldValue = Convert.ToString(oldvalues[Count]);
                    _audRptDef.NewValue = Convert.ToString(newvalues[Count]);
                    _rptDef.Add(_audRptDef);
                }
                return _rptDef;
            }
            catch (Exception exp) 
            { 
                strErrorMsg = exp.ToString();
                return _rptDef; 
            }
        }
        /// <summary>
        /// Get Authorisation Fieldnames
        /// </summary>
        private List<IdNamePair> GetAuditTrailFields()
        {
            // The order here is the contract with the SELECT lists in the value readers: 30 labels
            // for the 30 selected detail columns, then Filter Condition for the last column, which
            // holds the detail id and is replaced by the rendered filter text.
            List<IdNamePair> _lstNames = new List<IdNamePair>();

            _lstNames.Add(new IdNamePair(1, "Level"));
            _lstNames.Add(new IdNamePair(2, "Stage"));
            _lstNames.Add(new IdNamePair(3, "Node Type"));
            _lstNames.Add(new IdNamePair(4, "Description"));
            _lstNames.Add(new IdNamePair(5, "LineWise Evaluation"));
            _lstNames.Add(new IdNamePair(6, "LineWise Authoriazation"));
            _lstNames.Add(new IdNamePair(7, "Date Range"));
            _lstNames.Add(new IdNamePair(8, "From Date"));
            _lstNames.Add(new IdNamePair(9, "To Date"));
            _lstNames.Add(new IdNamePair(10, "Time Range"));
            _lstNames.Add(new IdNamePair(11, "From Time"));
            _lstNames.Add(new IdNamePair(12, "To Time"));
            _lstNames.Add(new IdNamePair(13, "Authorization Mode"));
            _lstNames.Add(new IdNamePair(14, "Keep UnPosted"));
            _lstNames.Add(new IdNamePair(15, "Status"));
            _lstNames.Add(new IdNamePair(16, "Suspend Credit Limit"));
            _lstNames.Add(new IdNamePair(17, "Undo Autherization on Edit"));
            _lstNames.Add(new IdNamePair(18, "Credit limit exceeded"));
            _lstNames.Add(new IdNamePair(19, "Budget exceeded"));
            _lstNames.Add(new IdNamePair(20, "Negative Stock check"));
            _lstNames.Add(new IdNamePair(21, "Negative cash check"));
            _lstNames.Add(new IdNamePair(22, "Condition Not Req"));
            _lstNames.Add(new IdNamePair(23, "Credit days exceeded"));
            _lstNames.Add(new IdNamePair(24, "Ask Remarks on approval"));
            _lstNames.Add(new IdNamePair(25, "Ask remarks on Rejection"));
            _lstNames.Add(new IdNamePair(26, "Undo Autherization"));
            _lstNames.Add(new IdNamePair(27, "Status Update"));
            _lstNames.Add(new IdNamePair(28, "Reason"));
            _lstNames.Add(new IdNamePair(29, "Approval Remarks Mandatory"));
            _lstNames.Add(new IdNamePair(30, "Rejection Remarks Mandatory"));
            _lstNames.Add(new IdNamePair(31, "Filter Condition"));
            return _lstNames;
        }
        /// <summary>
        /// Reads the earlier snapshot for a page: the one at the smallest sequence number for this
        /// level and stage plus (page - 1). The row's final column is replaced by its filter
        /// conditions rendered as text.
        /// </summary>
        private List<object> GetAuditTrail_OldValues(int iCompanyId, AuthorizationTypes eAuthorizationTypes, int iAuthorizationId, int iPageNo, int iLevel, int iStage, ref int iOldSequenceNo, ref string strErrorMsg)
        {
            if (m_db == null)
                m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            System.Data.Common.DbConnection objConn = null;
            int iYear = FConvert.GetYearId(iCompanyId);
            string strCmdText = string.Empty;
            List<object> _objList = new List<object>();
            try
            {
                objConn = m_db.CreateConnection();
                objConn.Open();

                // Page p maps to offset p - 1, so with a smallest sequence number of 1, page 1
                // reads snapshot 1 and page 3 reads snapshot 3.
                string strQuery = string.Format(@"select MIN(mCore_AuthorizationDetails_Audit_{0}.iSequenceNo + {2}) from mCore_AuthorizationDetails_Audit_{0} where iAuthorizationId = {1} AND iLevel = {3} AND iStage = {4}",
                                                                        iYear, iAuthorizationId, (iPageNo - 1), iLevel, iStage);
                // When no audit row matches, MIN returns NULL, which becomes 0; no snapshot has
                // sequence 0, so the row query then finds nothing and an empty list is returned.
                iOldSequenceNo = Convert.ToInt32(m_db.ExecuteScalar(System.Data.CommandType.Text, strQuery) == DBNull.Value ? 0 : m_db.ExecuteScalar(System.Data.CommandType.Text, strQuery));

                // Every column is wrapped in ISNULL, so null fields come back as 0 or an empty
                // string. The last column, iAuthorizationDetailId, is needed to look up the
                // snapshot's filter conditions.
                strCmdText = string.Format(@"SELECT ISNULL(iLevel,0)iLevel,ISNULL(iStage,0)iStage,ISNULL(bNodeType,0)bNodeType,ISNULL(sDescription,'')sDescription,ISNULL(bLineWiseEvaluation,0)bLineWiseEvaluation,ISNULL(
                            bLineWiseAuthoriazation,0)bLineWiseAuthoriazation,ISNULL(bDateRange,0)bDateRange,ISNULL(iFromDate,0)iFromDate,ISNULL(iToDatae,0)iToDatae,ISNULL(
                            bTimeRange,0)bTimeRange,ISNULL(iFromTime,0)iFromTime,ISNULL(iToTime,0)iToTime,ISNULL(iAuthorizationMode,0)iAuthorizationMode,ISNULL(iKeepUnPosted,0)iKeepUnPosted,ISNULL(
                            iStatus,0)iStatus,ISNULL(bSuspendCreditLimit,0)bSuspendCreditLimit,ISNULL(iUndoAutherizationonEdit,0)iUndoAutherizationonEdit,ISNULL(bCreditlimitexceeded,0)bCreditlimitexceeded,ISNULL(
                            bBudgetexceeded,0)bBudgetexceeded,ISNULL(bNegativeStockcheck,0)bNegativeStockcheck,ISNULL(bNegativecashcheck,0)bNegativecashcheck,ISNULL(bConditionNotReq,0)bConditionNotReq,ISNULL(
                            bCreditdaysexceeded,0)bCreditdaysexceeded,ISNULL(bAskRemarksonapproval,0)bAskRemarksonapproval,ISNULL(bAskremarksonRejection,0)bAskremarksonRejection,ISNULL(iUndoAutherization,0)iUndoAutherization,ISNULL(
                            iStatusUpdate,0)iStatusUpdate,ISNULL(sReason,'')sReason,ISNULL(bApprovalRemarksMandatory,0)bApprovalRemarksMandatory,ISNULL(bRejectionRemarksMandatory,0)bRejectionRemarksMandatory
                            ,ISNULL(iAuthorizationDetailId,0)iAuthorizationDetailId                            
                            FROM  mCore_AuthorizationDetails_Audit_{0}
                            WHERE iSequenceNo = {2} AND iAuthorizationId = {1} AND iLevel = {3} AND iStage = {4}", iYear, iAuthorizationId, iOldSequenceNo, iLevel, iStage);

                System.Data.IDataReader _drAudit = m_db.ExecuteReader(System.Data.CommandType.Text, strCmdText);
                while (_drAudit.Read())
                {
                    object[] row = new object[_drAudit.FieldCount];
                    _drAudit.GetValues(row);
                    // The detail id is read from the last column before that column is
                    // overwritten. The old-snapshot sequence number and the flag true are passed
                    // to the filter lookup.
                    List<AdvanceFilterQuery> _lstAdvFil = GetAuthorizationFilterCondion_Audit(iCompanyId, iAuthorizationId, Convert.ToInt32(row[_drAudit.FieldCount - 1]), eAuthorizationTypes, iOldSequenceNo, iLevel, iStage, true, ref strErrorMsg, iYear);

                    String strFilterString = FConvert.GetFilterString(_lstAdvFil.ToArray());
                    // Replacing the id with the filter text makes the last column line up with the
                    // Filter Condition label.
                    row[_drAudit.FieldCount - 1] = strFilterString;
                    _objList.Add(row);
                }
                _drAudit.Close();
                _drAudit.Dispose();
                return _objList;
            }
            catch (Exception exp)
            { 
                strErrorMsg = exp.ToString();
                return _objList; 
            }
            finally { if (objConn != null) objConn.Dispose(); }
        }
        /// <summary>
        /// Reads the later snapshot for a page, one sequence number after the one
        /// GetAuditTrail_OldValues reads. Each page therefore compares two consecutive snapshots.
        /// </summary>
        private List<object> GetAuditTrail_NewValues(int iCompanyId, AuthorizationTypes eAuthorizationTypes, int iAuthorizationId, int iPageNo, int iLevel, int iStage, ref int iNewSequenceNo, ref string strErrorMsg)
        {
            if (m_db == null)
                m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            System.Data.Common.DbConnection objConn = null;
            int iYear = FConvert.GetYearId(iCompanyId);
            string strCmdText = string.Empty;
            List<object> _objList = new List<object>();
            try
            {
                objConn = m_db.CreateConnection();
                objConn.Open();
                // Here the offset is the page number itself. With a smallest sequence number of 1,
                // page 1 reads snapshot 2 and is compared with snapshot 1 on the old side.
                string strQuery = string.Format(@"select MIN(mCore_AuthorizationDetails_Audit_{0}.iSequenceNo + {2}) from mCore_AuthorizationDetails_Audit_{0} where iAuthorizationId = {1} AND iLevel = {3} AND iStage = {4}",
                                                                        iYear, iAuthorizationId, (iPageNo), iLevel, iStage);
                // As with the old value, a NULL minimum (no matching rows) becomes 0, and the row
                // query then returns nothing.
                iNewSequenceNo = Convert.ToInt32(m_db.ExecuteScalar(System.Data.CommandType.Text, strQuery) == DBNull.Value ? 0 : m_db.ExecuteScalar(System.Data.CommandType.Text, strQuery));

                strCmdText = string.Format(@"SELECT ISNULL(iLevel,0)iLevel,ISNULL(iStage,0)iStage,ISNULL(bNodeType,0)bNodeType,ISNULL(sDescription,'')sDescription,ISNULL(bLineWiseEvaluation,0)bLineWiseEvaluation,ISNULL(
                            bLineWiseAuthoriazation,0)bLineWiseAuthoriazation,ISNULL(bDateRange,0)bDateRange,ISNULL(iFromDate,0)iFromDate,ISNULL(iToDatae,0)iToDatae,ISNULL(
                            bTimeRange,0)bTimeRange,ISNULL(iFromTime,0)iFromTime,ISNULL(iToTime,0)iToTime,ISNULL(iAuthorizationMode,0)iAuthorizationMode,ISNULL(iKeepUnPosted,0)iKeepUnPosted,ISNULL(
                            iStatus,0)iStatus,ISNULL(bSuspendCreditLimit,0)bSuspendCreditLimit,ISNULL(iUndoAutherizationonEdit,0)iUndoAutherizationonEdit,ISNULL(bCreditlimitexceeded,0)bCreditlimitexceeded,ISNULL(
                            bBudgetexceeded,0)bBudgetexceeded,ISNULL(bNegativeStockcheck,0)bNegativeStockcheck,ISNULL(bNegativecashcheck,0)bNegativecashcheck,ISNULL(bConditionNotReq,0)bConditionNotReq,ISNULL(
                            bCreditdaysexceeded,0)bCreditdaysexceeded,ISNULL(bAskRemarksonapproval,0)bAskRemarksonapproval,ISNULL(bAskremarksonRejection,0)bAskremarksonRejection,ISNULL(iUndoAutherization,0)iUndoAutherization,ISNULL(
                            iStatusUpdate,0)iStatusUpdate,ISNULL(sReason,'')sReason,ISNULL(bApprovalRemarksMandatory,0)bApprovalRemarksMandatory,ISNULL(bRejectionRemarksMandatory,0)bRejectionRemarksMandatory
                            ,ISNULL(iAuthorizationDetailId,0)iAuthorizationDetailId                             
                            FROM  mCore_AuthorizationDetails_Audit_{0}
                            WHERE iSequenceNo = {2} AND iAuthorizationId = {1} AND iLevel = {3} AND iStage = {4}", iYear, iAuthorizationId, iNewSequenceNo, iLevel, iStage);

                System.Data.IDataReader _drOldAudit = m_db.ExecuteReader(System.Data.CommandType.Text, strCmdText);
                while (_drOldAudit.Read())
                {
                    object[] row = new object[_drOldAudit.FieldCount];
                    _drOldAudit.GetValues(row);

                    // Same filter lookup as the old side, but with the new sequence number and the
                    // flag false.
                    List<AdvanceFilterQuery> _lstAdvFil = GetAuthorizationFilterCondion_Audit(iCompanyId, iAuthorizationId, Convert.ToInt32(row[_drOldAudit.FieldCount - 1]), eAuthorizationTypes, iNewSequenceNo, iLevel, iStage, false, ref strErrorMsg, iYear);

                    String strFilterString = FConvert.GetFilterString(_lstAdvFil.ToArray());
                    // Overwrites the detail id with the rendered filter text, in the last position
                    // that the report labels Filter Condition.
                    row[_drOldAudit.FieldCount - 1] = strFilterString;
                    _objList.Add(row);
                }
                _drOldAudit.Close();
                _drOldAudit.Dispose();
                return _objList;
            }
            catch (Exception exp)
            { 
                // On an exception the rows read so far are returned with the message;
                // GetAuditTrail_ReportDetails then uses the first of them, or blanks if there are
                // none.
                strErrorMsg = exp.ToString();
                return _objList; 
            }
            finally { if (objConn != null) objConn.Dispose(); }
        }
        #endregion
    }
    #endregion
}
