/*
 * Reads and updates the authorization state of price book lines for both buying and selling price
 * books. GetPriceBookDetailsForAuthorization sends one SQL batch that returns a 15-row page of
 * lines still pending for the caller's user or role, followed by a total count that it stores on
 * the first returned element. SetAuthorizationStatus opens a connection and a single transaction
 * and records the caller's decision on every listed sequence number through
 * UpdateAuthorizationUserStatus. It then runs the approve, reject or clarification steps, commits,
 * and sends alerts along the way. The instance fields bPBAuthType, iPriceBookAuthId, strSeqNos and
 * strAuthPBTableName are set in SetAuthorizationStatus before any helper runs, because the helpers
 * read them instead of taking parameters. When bAuditLog is set, both public methods write an
 * audit entry before the work and update it in their finally block.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.DatabaseFactory;
using Focus.Common.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.Common.BL;
using Focus.Masters.BL;
using System.Collections.Generic;
using Focus.Masters.DataStructs;
using System.Linq;
using Focus.Common;
using Focus.RD.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Transactions.BL;
using Focus.CoreTransaction.DataStructs;
using Focus.TranSettings.BL;
using Focus.Pronghorn.BL;

namespace Focus.CoreMasters.BL
{
    public partial class PriceBook : IPriceBook
    {
        #region Method : GetPriceBookDetailsForAuthorization

        /// <summary>
        /// Returns one page of detail lines awaiting authorization by this user or role. bFlag true
        /// selects the buying tables and the iVendorTagId column; false selects the selling tables
        /// and iAccountId. iProductId, iAccountId, iTagId and iCurrencyId act as filters only when
        /// they are neither 0 nor -1, and iStartDate filters only when it is not 0. iStartRowIndex
        /// picks the first row of the page. On failure, iErrorNo is -1 and strErrorMsg holds the
        /// message, but the rows read before the failure are still returned.
        /// </summary>
        public PriceBookDetails[] GetPriceBookDetailsForAuthorization(int iCompanyId, ref int iErrorNo,
           ref string strErrorMsg, int iPriceBookId, int iProductId, int iAccountId, int iTagId, int iStartDate,
           int iEndDate, int iCurrencyId, bool bActive, bool bFlag, int iInvTag, int iStartRowIndex, int iLaguageId, int iUserId)
        {
            // Starts as null so the catch and finally blocks can test whether a connection was
            // ever created.
            DbConnection conn = null;
            List<PriceBookDetails> arrPriceBookDetails = new List<PriceBookDetails>();
            // Whatever the first UpdateLog call returns is passed back into the second call in the
            // finally block, linking the two audit writes.
            int iAuditStatus = 0;

            // The entry is written as an unsuccessful attempt up front, so a failure anywhere
            // below still leaves a record; the finally block rewrites it.
            if (bAuditLog)
            {
                objUtilities = new Utilities();
                objSecurityLog = new SecurityLog();

                objSecurityLog.ActionId = LogActions.View;
                objSecurityLog.ActionType = AuditActionType.UnSuccessful_Attempt;
                objSecurityLog.LogId = iLogId;
                objSecurityLog.ModuleId = MenuTypes.Tran;
                objSecurityLog.RecordId = iPriceBookId;
                objSecurityLog.ScreenId = bFlag ? (int)ScreenId.BuyingPriceBook : (int)ScreenId.SellingPriceBook;
                objSecurityLog.Source = iAuditSource;
                iAuditStatus = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iAuditStatus, m_objCalType);
            }
            try
            {

                // m_objDB is fetched again for this company on every call, and other methods in
                // the class reuse it afterwards.
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                conn = m_objDB.CreateConnection();
                conn.Open();
                string strQuery = string.Empty;
                string sSql = string.Empty;
                string strNeeded = string.Empty;
                MasterCommon objMasterCommon = new MasterCommon(iCompanyId);
                // The role id is placed into the batch next to the user id, so lines assigned
                // either to the user directly or to the user's role are both returned.
                int iRoleId = objMasterCommon.GetRoleId(iUserId);
                // When an inventory tag master is given, its table name is read from
                // cCore_MasterDef as 'm' + module + '_' + master name and turned into a join
                // clause that skips rows with status 5.
                if (iInvTag > 0)
                {
                    sSql = string.Format("Select 'm'+sModule+'_'+sMasterName from cCore_MasterDef With (ReadUncommitted) where iMasterTypeId= {0}", iInvTag);
                    strNeeded = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, sSql));
                    strQuery = string.Format(@"INNER JOIN {0} I ON I.iMasterId = Det.iTagId AND I.iStatus <> 5", strNeeded);
                }
                else
                {
                    strQuery = string.Empty;
                }

                // All three names depend only on bFlag. sColumn appears both in the SQL select
                // list and in the reader lookup below, so the two always agree.
                string sHeaderTable = bFlag ? "mCore_BuyingPriceBookHeader" : "mCore_SellingPriceBookHeader";
                string sDetailTable = bFlag ? "mCore_BuyingPriceBookDetails" : "mCore_SellingPriceBookDetails";
                string sColumn = bFlag ? "iVendorTagId" : "iAccountId";

                string sAuthorizationFilter = string.Empty;
                // Reads, from the current year's preference table, the id of the field configured
                // for the AG tag. Master rights whose ID equals this value restrict the account or
                // vendor column instead of the tag column.
                string stragdsql = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(Focus.TranSettings.DataStructs.PreferenceCategories.TransactionsPreferences), Convert.ToInt32(Focus.TranSettings.DataStructs.Tags.AG));
                int iAgentHeaderFieldId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, stragdsql));
                List<FieldData> objlstFields = new List<FieldData>();

                // Every right returned becomes an extra AND clause appended to all three
                // statements, with Exclude turning IN into NOT IN. For example, Tag "4,9" on the
                // inventory tag gives " And Det.iTagId IN (0,4,9)". A right whose ID matches none
                // of the four branches adds nothing, and if iInvTag equals iAgentHeaderFieldId,
                // the tag branch wins.
                List<MasterRights> objMasterRightsList = CheckRoleMasters(iUserId, "1,3,5,7", ref objlstFields, m_objDB, iCompanyId);
                if (objMasterRightsList != null && objMasterRightsList.Count > 0)
                {
                    foreach (MasterRights objMterRights in objMasterRightsList)
                    {
                        // The tag and agent clauses put 0 in front of the list, so lines with no
                        // tag or party (value 0) are kept under IN and dropped under NOT IN. The
                        // product and unit lists do not include 0.
                        string sFilter = objMterRights.Exclude ? "NOT IN" : "IN";
                        if (objMterRights.ID == iInvTag)
                            sAuthorizationFilter += string.Format(" And Det.iTagId {0} (0,{1})", sFilter, objMterRights.Tag);
                        else if (objMterRights.ID == iAgentHeaderFieldId)
                        {
                            // Uses the same bFlag choice as sColumn, so the rights filter lands on
                            // the party column that is being displayed.
                            if (bFlag)
                                sAuthorizationFilter += string.Format(" And Det.iVendorTagId {0} (0,{1})", sFilter, objMterRights.Tag);
                            else
                                sAuthorizationFilter += string.Format(" And Det.iAccountId {0} (0,{1})", sFilter, objMterRights.Tag);
                        }
                        else if (objMterRights.ID == (int)TableIds.Tbl_MasterProduct)
                            sAuthorizationFilter += string.Format(" And Det.iProductId {0} ({1})", sFilter, objMterRights.Tag);
                        else if (objMterRights.ID == (int)TableIds.Tbl_MasterUnit)
                            sAuthorizationFilter += string.Format(" And Det.iUnit {0} ({1})", sFilter, objMterRights.Tag);
                    }
                }
                string sSelectQuery;
                sSelectQuery = string.Format(@"
                                                  DECLARE @first_SequenceNumber int;
                                                  SET ROWCOUNT {11};

                                                  SELECT @first_SequenceNumber = Det.iSequenceNumber
                                                  FROM {0} Det with (readuncommitted)
                                                  INNER JOIN {1} Header with (readuncommitted) ON Header.iPriceBookId = Det.iPriceBookId
                                                  Inner Join tCore_PriceBookAuth PBAuth On PBAuth.iPriceBookId = Header.iPriceBookId and PBAuth.iSequenceNumber = Det.iSequenceNumber
												  Inner Join tCore_PriceBookAuthUsers PBAuthUsers On PBAuthUsers.iAuthId=PBAuth.iAuthId
                                                  WHERE (Det.iPriceBookId= {3}) and PBAuthUsers.iRoleOrUserId =  (Case when PBAuthUsers.bRole = 0 then {15} else {16} end)   
                                                  AND (Det.iProductId = {4} or {4} = -1 or {4} = 0)      
                                                  AND (Det.{2} = {5} or {5} = -1 or {5} = 0)      
                                                  AND (Det.iTagId = {6} or {6} = -1 or {6} = 0)      
                                                  AND (Det.iCurrency = {14} or {14} = -1 or {14} = 0)
                                                  AND (Det.iStartDate >= {7} or {7} = 0 or {7} is null)                                                          
                                                  AND Header.bActive = {9} AND Det.bMarkDeleted = 0  and iAuthStatus = 0 and PBAuthUsers.iStatus=0 and bPriceBookTypeId = {17} {13} ORDER BY Det.iSequenceNumber ASC;

                                                  SET ROWCOUNT 15;
                                                  
                                                  SELECT Det.iSequenceNumber, Det.iPriceBookId, iProductId, {2}, iTagId, ISNULL(fVal0, 0) AS fVal0, '' AuthReason
                                                  FROM {0} Det with (readuncommitted)
                                                  INNER JOIN {1} Header with (readuncommitted) ON Header.iPriceBookId = Det.iPriceBookId  
                                                  Inner Join tCore_PriceBookAuth PBAuth On PBAuth.iPriceBookId = Header.iPriceBookId and PBAuth.iSequenceNumber = Det.iSequenceNumber 
												  Inner Join tCore_PriceBookAuthUsers PBAuthUsers On PBAuthUsers.iAuthId=PBAuth.iAuthId                                                
                                                  inner JOIN mCore_ProductLanguage PL with (readuncommitted) ON Det.iProductId = PL.iMasterId AND PL.iLanguageId={12}                                                  
                                                  WHERE (Det.iPriceBookId= {3}) AND Det.iSequenceNumber >= @first_SequenceNumber  
                                                  and PBAuthUsers.iRoleOrUserId =  (Case when PBAuthUsers.bRole = 0 then {15} else {16} end)   
                                                  AND (Det.iProductId = {4} or {4} = -1 or {4} = 0)      
                                                  AND (Det.{2} = {5} or {5} = -1 or {5} = 0)      
                                                  AND (Det.iTagId = {6} or {6} = -1 or {6} = 0)  
                                                  AND (Det.iCurrency = {14} or {14} = -1 or {14} = 0)
                                                  AND (Det.iStartDate >= {7} or {7} = 0 or {7} is null)                                                          
                                                  AND Header.bActive = {9} AND Det.bMarkDeleted = 0  and iAuthStatus = 0 and PBAuthUsers.iStatus=0 and bPriceBookTypeId = {17} {13} ORDER BY Det.iSequenceNumber ASC
                                                  
                                                  SET ROWCOUNT 0;

                                                  SELECT COUNT(*) [TotalRows]
                                                  FROM {0} Det with (readuncommitted)
                                                  INNER JOIN {1} Header with (readuncommitted) ON Header.iPriceBookId = Det.iPriceBookId
                                                  Inner Join tCore_PriceBookAuth PBAuth On PBAuth.iPriceBookId = Header.iPriceBookId and PBAuth.iSequenceNumber = Det.iSequenceNumber 
												  Inner Join tCore_PriceBookAuthUsers PBAuthUsers On PBAuthUsers.iAuthId=PBAuth.iAuthId
                                                  WHERE (Det.iPriceBookId= {3}) and PBAuthUsers.iRoleOrUserId =  (Case when PBAuthUsers.bRole = 0 then {15} else {16} end)     
                                                  AND (Det.iProductId = {4} or {4} = -1 or {4} = 0)      
                                                  AND (Det.{2} = {5} or {5} = -1 or {5} = 0)      
                                                  AND (Det.iTagId = {6} or {6} = -1 or {6} = 0)    
                                                  AND (Det.iCurrency = {14} or {14} = -1 or {14} = 0)        
                                                  AND (Det.iStartDate >= {7} or {7} = 0 or {7} is null)                                                          
                                                  AND Header.bActive = {9} AND Det.bMarkDeleted = 0 and iAuthStatus = 0 and PBAuthUsers.iStatus=0 and bPriceBookTypeId = {17} {13} ;",
                                                  sDetailTable, // 0
                                                  sHeaderTable, // 1
                                                  sColumn, // 2
                                                  iPriceBookId, // 3
                                                  iProductId, //4
                                                  iAccountId, //5
                                                  iTagId, //6
                                                  iStartDate, //7
                                                  iEndDate, //8
                                                  Convert.ToByte(bActive), //9
                                                  strQuery, //10
                                                  iStartRowIndex, //11
                                                  iLaguageId,
                                                  sAuthorizationFilter,
                                                  iCurrencyId,
                                                  iUserId,
                                                  iRoleId,
                                                  bFlag ? (int)Focus.CoreMasters.DataStructs.PriceBookType.Buying : (int)Focus.CoreMasters.DataStructs.PriceBookType.Selling);

                // A timeout of 0 lets the batch run without a time limit. The command has no
                // connection assigned here and is executed through m_objDB.
                DbCommand dbCmd = new SqlCommand();
                dbCmd.CommandTimeout = 0;
                dbCmd.CommandType = CommandType.Text;
                dbCmd.CommandText = sSelectQuery;
                IDataReader drdCore = m_objDB.ExecuteReader(dbCmd);

                // The variable assignment in the batch produces no result set, so the first result
                // the reader sees is the page select.
                while (drdCore.Read())
                {
                    arrPriceBookDetails.Add(new PriceBookDetails()
                    {
                        SequenceNumber = Convert.ToInt32(drdCore["iSequenceNumber"]),
                        PriceBookId = Convert.ToInt32(drdCore["iPriceBookId"]),
                        ProductId = Convert.ToInt32(drdCore["iProductId"]),
                        AccountId = Convert.ToInt32(drdCore[sColumn]),
                        TagId = Convert.ToInt32(drdCore["iTagId"]),
                        Val0 = Convert.ToDecimal(drdCore["fVal0"]),
                        AuthReason = Convert.ToString(drdCore["AuthReason"])
                    });
                }

                // The second result set is the count. When the page is empty, a blank element is
                // added just to carry TotalRows, so callers get an array of length one whose only
                // set value is TotalRows (for example 0).
                if (drdCore.NextResult())
                {
                    if (drdCore.Read())
                    {
                        if (arrPriceBookDetails.Count == 0)
                        {
                            arrPriceBookDetails.Add(new PriceBookDetails());
                        }
                        arrPriceBookDetails[0].TotalRows = Convert.ToInt32(drdCore["TotalRows"]);
                    }
                }
                drdCore.Close();
                conn.Close();
            }
            catch (Exception ex)
            {
                // Errors are appended to PriceBookAuthLog.txt and reported through the ref
                // parameters rather than rethrown, so the caller must check iErrorNo.
                FConvert.LogFile("PriceBookAuthLog.txt", string.Format("GetPriceBookDetailsForAuthorization : {0} : {1} : {2}",
                    DateTime.Now, ex.Message, ""));
                if (conn != null)
                    if (conn.State == ConnectionState.Open)
                        conn.Close();
                strErrorMsg = ex.Message;
                iErrorNo = -1;
            }
            finally
            {
                // Runs after both success and failure; the state check avoids closing a connection
                // that never opened or is already closed.
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
                if (bAuditLog)
                {
                    objSecurityLog.ActionType = AuditActionType.Successful_Attempt;
                    // Result is set to -1 only when strErrorMsg is still empty at this point.
                    if (strErrorMsg == string.Empty)
                    {
                        objSecurityLog.Result = -1;
                    }
                    iAuditStatus = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iAuditStatus, m_objCalType);
                }
            }
            return arrPriceBookDetails.ToArray();
        }
        #endregion
        /// <summary>
        /// Records an approve, reject or clarification decision for the given sequence numbers of
        /// one price book. strAuthorizationReason is indexed in step with iSequenceNos, so it must
        /// be at least as long. Returns true after commit, and false when an exception is caught or
        /// when no authorization details are found for an approval. The error text is returned
        /// through strError.
        /// </summary>
        public bool SetAuthorizationStatus(PriceBookType bPBType, int iPriceBookId, int iStatus, int iUserId, int iCompanyId,
           ref int iErrorNo, ref string strError, string[] strAuthorizationReason, int[] iSequenceNos, string sPriceBookName = "")
        {
            DbTransaction PBAuthTransaction = null;
            DbConnection PBAuthConnection = null;
            int iAuditStatus = 0;

            // Created even when auditing is off, because the approval branch uses it to collect
            // the email ids of authorized users.
            objUtilities = new Utilities();

            if (bAuditLog)
            {
                objSecurityLog = new SecurityLog();
                objSecurityLog.ActionType = AuditActionType.UnSuccessful_Attempt;
               
                // Maps status 1, 2 and 3 to the approve, reject and clarification audit actions;
                // any other value leaves ActionId unset.
                if (iStatus == 1)
                {
                    objSecurityLog.ActionId = LogActions.Approve;
                }
                else if (iStatus == 2)
                {
                    objSecurityLog.ActionId = LogActions.Reject;
                }
                else if (iStatus == 3)
                {
                    objSecurityLog.ActionId = LogActions.Clarification;
                }
                objSecurityLog.LogId = iLogId;
                objSecurityLog.ModuleId = MenuTypes.Tran;
                objSecurityLog.RecordId = iPriceBookId;
                objSecurityLog.ScreenId = bPBType == PriceBookType.Buying ? (int)ScreenId.BuyingPriceBook : (int)ScreenId.SellingPriceBook;
                objSecurityLog.Source = iAuditSource;
                iAuditStatus = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iAuditStatus, m_objCalType);
            }

            try
            {
                MasterCustomization objMasterCustomization = new MasterCustomization();
                m_PriceBookName = sPriceBookName;
                // Reuses the database wrapper left by an earlier call and fetches one only when
                // none exists.
                if (m_objDB == null)
                {
                    m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                }
                PBAuthConnection = m_objDB.CreateConnection();
                PBAuthConnection.Open();

                // These fields are read by the helper methods instead of being passed to them, so
                // they must be assigned before the first helper call. For example, iSequenceNos
                // {4,7} gives strSeqNos "4,7".
                bPBAuthType = bPBType;
                iPriceBookAuthId = iPriceBookId;
                strSeqNos = string.Empty;
                strSeqNos = string.Join(",", iSequenceNos);
                strAuthPBTableName = bPBType == PriceBookType.Buying ? "mCore_BuyingPriceBookDetails" : "mCore_SellingPriceBookDetails";
                #region AuthorizationSettings
                PriceBookAuth objCreditAuth;
                {
                    // Reads the header's iModifiedDate as a long, converts it to a DateTime using
                    // the calendar type, and then back to the Date integer form. Authorization is
                    // built with this value.
                    var sSql = string.Format("Select iModifiedDate from {0} where iPriceBookId = {1}",
                        (bPBType == PriceBookType.Buying ? "mCore_BuyingPriceBookHeader" : "mCore_SellingPriceBookHeader"), iPriceBookId);
                    var response = m_objDB.ExecuteScalar(CommandType.Text, sSql);
                    long ICreditCreatedDate = Convert.ToInt64(response);
                    FDateTime objFDateTime = new FDateTime(m_objCalType);
                    m_iPBModifiedDate = Date.DateToInt(objFDateTime.IntToDateTime(ICreditCreatedDate));
                }
                var objAuthorization = new Authorization(m_iPBModifiedDate);
                // The buying or selling date format preference is used when price book fields are
                // formatted into alert messages.
                var iAlertDateFormat = new COptionbase().GetPreferenceValue((byte)ModuleId.Common, bPBType == PriceBookType.Buying ? (int)Preferences.BDateFormat : (int)Preferences.SDateFormat, iCompanyId);

                #endregion AuthorizationSettings
                // Every helper below receives this transaction by reference, so all updates commit
                // together at the end or are rolled back together in the catch block.
                PBAuthTransaction = PBAuthConnection.BeginTransaction(IsolationLevel.ReadUncommitted);

                // Runs for every status value before any branch, so the caller's decision is
                // recorded on each listed line even when no branch below applies.
                UpdateAuthorizationUserStatus(iStatus, iUserId, iCompanyId, ref PBAuthTransaction, ref strError, strAuthorizationReason, iSequenceNos);
                // Approval looks up authorization details and sends alerts only for
                // iSequenceNos[0]. An empty array therefore throws, and the exception is caught,
                // rolled back and reported as false.
                if (iStatus == (int)AuthorizationStatus.Authorized)
                {
                    UpdateAuthorizationDetailsStatus(iUserId, ref PBAuthTransaction, ref iErrorNo, ref strError, iCompanyId);
                    AuthorizationLevel objAuthId = GetAuthorizationIdBySequenceNo(iSequenceNos[0], iUserId, iStatus, iCompanyId, ref PBAuthTransaction, ref strError);
                    AuthorizationDetails objAuthResult = objAuthorization.GetAuthorizationDetailsById(objAuthId.iAuthId, iCompanyId, ref strError, true);
                    // Returns before Commit, so the updates made so far in the transaction are not
                    // committed; the finally block only closes the connection.
                    if (objAuthResult == null)
                    {
                        return false;
                    }
                    objUtilities.GetAuthorizedUserEmailIds((UserLevelTypes)objAuthResult.ApprovedRecipientId, objAuthResult.AuthorizationDetailId, objAuthResult.Level, objAuthId.iOwner, m_objDB, iCompanyId);

                    objCreditAuth = new PriceBookAuth();
                    objCreditAuth.ePbType = bPBType;
                    objCreditAuth.PricebookId = iPriceBookId;
                    objCreditAuth.SequenceNo = iSequenceNos[0];
                    objCreditAuth.Status = iStatus;
                    // An alert is sent only when an approved alert template id is configured. The
                    // message is built from the price book's field data and goes to the users of
                    // the level, when any are found.
                    if (objAuthResult.ApprovedAlertMsg > 0)
                    {
                        var lstHeaderFieldGroup = GetPricebookFieldsWithData(iCompanyId, objCreditAuth, iAlertDateFormat, ref iErrorNo, ref strError);
                        var strMessage = objMasterCustomization.GetTemplateMessage(objAuthResult.ApprovedAlertMsg,
                            lstHeaderFieldGroup.ToArray(), iUserId, iCompanyId, ref strError);

                        List<IdNamePair> LevelUsers = GetLevelUserIds((UserLevelTypes)objAuthResult.ApprovedRecipientId, objAuthResult.AuthorizationDetailId, objAuthResult.Level, iSequenceNos[0]);
                        if (LevelUsers != null)
                            SendAlerts(iCompanyId, objCreditAuth, strMessage, LevelUsers, 0, AlertPurpose.None);
                    }
                }

                else if (iStatus == (int)AuthorizationStatus.Rejected)
                {
                    // Overwritten on every loop pass, so after the loop it holds the details for
                    // the last sequence number, while the alert below is built for
                    // iSequenceNos[0].
                    AuthorizationDetails objAuthResults = null;
                    {
                        // Called once for all sequence numbers, using the strSeqNos list set
                        // earlier, before the per-line updates.
                        UpdateStageStatusForAllSeqIds(iUserId, iStatus, ref PBAuthTransaction, ref strError, iCompanyId);                        
                       
                        for (int i = 0; i < iSequenceNos.Length; i++)
                        {
                            UpdateStatusofSameLevel(iSequenceNos[i], iUserId, iStatus, ref PBAuthTransaction, ref strError, iCompanyId);
                            UpdateStatusUsersofSameLevel(iSequenceNos[i], iUserId, iStatus, ref PBAuthTransaction, ref strError, iCompanyId);
                            AuthorizationLevel objAuthId = GetAuthorizationIdBySequenceNo(iSequenceNos[i], iUserId, iStatus, iCompanyId, ref PBAuthTransaction, ref strError);
                            objAuthResults = objAuthorization.GetAuthorizationDetailsById(objAuthId.iAuthId, iCompanyId, ref strError, true);

                            #region Authorization
                            objCreditAuth = new PriceBookAuth();
                            objCreditAuth.ePbType = bPBType;
                            objCreditAuth.PricebookId = iPriceBookId;
                            objCreditAuth.SequenceNo = iSequenceNos[i];
                            objCreditAuth.Status = iStatus;
                            // At a level above 0, the status of the previous level is updated
                            // first. For example, a rejection at level 2 updates level 1. At level
                            // 0, the line status is set and then the initial rejection status is
                            // applied.
                            if (objAuthId.iLevel > 0)
                            {
                                UpdateStatusofPreviousLevel(iSequenceNos[i], objAuthId.iLevel - 1, ref PBAuthTransaction, ref strError);
                                AuthorizePricebookStatus(iCompanyId, objCreditAuth, ref PBAuthTransaction, ref strError);
                            }
                            else
                            {
                                AuthorizePricebookStatus(iCompanyId, objCreditAuth, ref PBAuthTransaction, ref strError);
                                GetAuthorizationInitialRejectionStatus(ref strError);
                            }
                            // Run for every line in both cases, after the status changes, inside
                            // the same transaction.
                            UpdateAlertStatus(ref strError, objCreditAuth, iUserId, iCompanyId, ref PBAuthTransaction, false);
                            #endregion
                        }
                        // Only the rejected alert template decides whether an alert is sent;
                        // recipients come from the rejected recipient setting of the last details
                        // read.
                        if (objAuthResults != null)
                        {
                            objCreditAuth = new PriceBookAuth();
                            objCreditAuth.ePbType = bPBType;
                            objCreditAuth.PricebookId = iPriceBookId;
                            objCreditAuth.SequenceNo = iSequenceNos[0];
                            objCreditAuth.Status = iStatus;
                            if (objAuthResults.RejectedAlertMsg > 0)
                            {
                                var lstHeaderFieldGroup = GetPricebookFieldsWithData(iCompanyId, objCreditAuth, iAlertDateFormat, ref iErrorNo, ref strError);
                                var strMessage = objMasterCustomization.GetTemplateMessage(objAuthResults.RejectedAlertMsg,
                                    lstHeaderFieldGroup.ToArray(), iUserId, iCompanyId, ref strError);
                                //alert 
                                List<IdNamePair> LevelUsers = GetLevelUserIds((UserLevelTypes)objAuthResults.RejectedRecipientId,
                                    objAuthResults.AuthorizationDetailId, objAuthResults.Level, iSequenceNos[0]);
                                if (LevelUsers != null)
                                    SendAlerts(iCompanyId, objCreditAuth, strMessage, LevelUsers, 0, AlertPurpose.None);

                            }
                        }

                    }
                }
                else if (iStatus == (int)AuthorizationStatus.Clarifications)
                {
                    {
                        // Clarification repeats the rejection updates for each line but without
                        // the level handling or any alert.
                        UpdateStageStatusForAllSeqIds(iUserId, iStatus, ref PBAuthTransaction, ref strError, iCompanyId);
                        
                        for (int i = 0; i < iSequenceNos.Length; i++)
                        {
                            // The returned level is not kept; the call is made inside the
                            // transaction before the same-level updates.
                            GetAuthorizationIdBySequenceNo(iSequenceNos[i], iUserId, iStatus, iCompanyId, ref PBAuthTransaction, ref strError);
                            UpdateStatusofSameLevel(iSequenceNos[i], iUserId, iStatus, ref PBAuthTransaction, ref strError, iCompanyId);
                            UpdateStatusUsersofSameLevel(iSequenceNos[i], iUserId, iStatus, ref PBAuthTransaction, ref strError, iCompanyId);

                            #region Authorization
                            objCreditAuth = new PriceBookAuth();
                            objCreditAuth.ePbType = bPBType;
                            objCreditAuth.PricebookId = iPriceBookId;
                            objCreditAuth.SequenceNo = iSequenceNos[i];
                            objCreditAuth.Status = iStatus;
                            AuthorizePricebookStatus(iCompanyId, objCreditAuth, ref PBAuthTransaction, ref strError);
                            UpdateAlertStatus(ref strError, objCreditAuth, iUserId, iCompanyId, ref PBAuthTransaction, false);
                            #endregion
                        }
                    }
                }

                // Reached for every status value, including ones that match none of the branches,
                // in which case only the user status updates are committed.
                PBAuthTransaction.Commit();

                // Runs only after the commit, and only when socket use is on and price book
                // notifications are enabled for the company, so that other sessions reload price
                // book authorization settings.
                if (ProngHorn.USESOCKET(iCompanyId) && ProngHorn.GetSocketFlag(iCompanyId).PriceBookEnabled)
                {
                    ProngHorn.ReloadSettingsSocket((int)ValueCompareType.PriceBookAuth, iCompanyId);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Helpers store their message in strError and rethrow, so any failing step ends
                // here and every update in the transaction is undone.
                if (PBAuthTransaction != null)
                    PBAuthTransaction.Rollback();
                strError = ex.Message;
                return false;
            }
            finally
            {
                if (PBAuthConnection != null && PBAuthConnection.State == ConnectionState.Open)
                {
                    PBAuthConnection.Close();
                }
                if (bAuditLog)
                {

                    objSecurityLog.ActionType = AuditActionType.Successful_Attempt;
                    objSecurityLog.RecordId = iPriceBookId;
                    // Result is set to -1 only when strError is empty by the time the finally
                    // block runs.
                    if (strError == string.Empty)
                    {
                        objSecurityLog.Result = -1;
                    }
                    iAuditStatus = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iAuditStatus, m_objCalType);
                }
            }
        }

        /// <summary>
        /// For each sequence number, marks the pending user rows of the pending authorization rows
        /// with the new status, today's date and time for the calendar type, and the reason. It
        /// reads bPBAuthType and iPriceBookAuthId, so it must run after SetAuthorizationStatus sets
        /// them. The role or user condition is inside an SQL comment, so every pending user row at
        /// that sequence is updated.
        /// </summary>
        private void UpdateAuthorizationUserStatus(int iStatus, int iUserId, int iCompanyId, ref DbTransaction Trans, ref string strError, string[] strAuthorizationReason, int[] iSequenceNos)
        {
            try
            {
                MasterCommon objMasterCommon = new MasterCommon(iCompanyId);
                if (m_objDB == null)
                {
                    m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                }
                int iRoleId = objMasterCommon.GetRoleId(iUserId);
                string strQuery2 = string.Empty;

                for (int i = 0; i < iSequenceNos.Length; i++)
                {
                    // The reason is not formatted into the text; it is sent as the @sReason
                    // parameter, so quotes in the reason do not alter the statement.
                    strQuery2 = string.Format(@"update tCore_PriceBookAuthUsers set iStatus={1}, iAuthDate = {5}, iAuthTime = {6}, sReason=@sReason
                                            from
                                            tCore_PriceBookAuth  With (ReadUncommitted) 
                                            inner join tCore_PriceBookAuthUsers  With (ReadUncommitted) on tCore_PriceBookAuth.iAuthId=tCore_PriceBookAuthUsers.iAuthId
                                            where tCore_PriceBookAuth.iStatus =0 and bPriceBookTypeId={0}
                                            and tCore_PriceBookAuthUsers.iStatus =0
                                           -- and tCore_PriceBookAuthUsers.iRoleOrUserId = case when bRole = 0 then {4} else {3} end
                                            and iPriceBookId = {2} and iSequenceNumber = {8}", (int)bPBAuthType, iStatus, iPriceBookAuthId, iRoleId, iUserId, new Date().GetToday(m_objCalType).Value, Time.Now.Value, strAuthorizationReason[i], iSequenceNos[i]);

                    DbCommand dbCmd = null;
                    dbCmd = m_objDB.GetSqlStringCommand(strQuery2);
                    dbCmd.CommandTimeout = 0;
                    // A null reason is stored as an empty string; indexing by i requires a reason
                    // entry for every sequence number.
                    m_objDB.AddInParameter(dbCmd, "@sReason", DbType.String, strAuthorizationReason[i] ?? string.Empty);
                    // Running on the caller's transaction means these updates are rolled back
                    // along with the rest when a later step fails.
                    m_objDB.ExecuteNonQuery(dbCmd, Trans);
                }
            }
            catch (Exception ex)
            {
                // The message is stored for the caller, and the exception is rethrown so
                // SetAuthorizationStatus rolls the transaction back.
                strError = ex.Message;
                throw;
            }
        }
    }
}
