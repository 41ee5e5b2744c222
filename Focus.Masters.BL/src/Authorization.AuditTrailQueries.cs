/*
 * Reads authorization settings back from year-suffixed audit tables and turns each row into data
 * objects: alert settings, filter conditions, and the users, roles, designations or variables
 * chosen for a detail step, each with its own limit conditions. It also builds a voucher list
 * showing how many active authorizations each voucher has, and the list of authorization names for
 * a document. Every method creates the shared m_db field from the company id only if it is still
 * null and reuses it afterwards. The year id from FConvert.GetYearId supplies the table or view
 * suffix. User details flow from GetAuditTrail_UserDetails into GetAuditTrail_UserSelection, which
 * calls GetAuditTrail_UserFilterCondion once for each row it reads, and most failures end up in
 * ref strErrorMsg instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using Focus.DatabaseFactory;
using Focus.Masters.DataStructs;
using MasterDataType = Focus.Common.DataStructs.MasterDataType;
using FConvert = Focus.Common.DataStructs.FConvert;
using AdvanceFilterQuery = Focus.Common.DataStructs.AdvanceFilterQuery;
using TreeHierarchyDetails = Focus.Common.DataStructs.TreeHierarchyDetails;

namespace Focus.Masters.BL
{
    public partial class Authorization
    {
        #region Authorization - Audit Trail

        #region Audit Trail - AlertDetails

        /// <summary>
        /// Fills one AuditTrailAlertDetails with the received, approved, rejected and stopped alert
        /// flags and template, recipient and message ids for a single authorization step. The step
        /// is matched by sequence number, authorization id, level and stage. Each row read
        /// overwrites every property, so when several rows match, the last one wins. When nothing
        /// matches, the default-constructed object comes back. On any exception the object is
        /// returned as far as it was filled, with the exception text in strErrorMsg.
        /// </summary>
        public AuditTrailAlertDetails GetAuditTrail_AlertDetails(int iCompanyId, AuthorizationTypes eAuthorizationTypes, int iAuthorizationId, int iSequenceNo, int iLevel, int iStage, bool bOldValue, ref string strErrorMsg)
        {
            // m_db is shared instance state, so once it is set, later calls with a different
            // company id keep using the first database.
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            DbConnection dbcon = null;
            // The year id is used only as a table suffix; for example, a year id of 3 makes the
            // query read mCore_AuthorizationDetails_Audit_3.
            int iYear = FConvert.GetYearId(iCompanyId);
            string sqlCom = string.Empty;
            AuditTrailAlertDetails oAuditTrailAlertDetails = new AuditTrailAlertDetails();
            try
            {
                dbcon = m_db.CreateConnection();
                dbcon.Open();

                // Placeholders map as {0}=year, {1}=authorization id, {2}=sequence number,
                // {3}=level and {4}=stage, so the argument order differs from the order in the
                // WHERE clause. ISNULL on the int and bit columns takes the column's type, so ''
                // converts to 0 and a missing value is read as 0 or false.
                sqlCom = String.Format(@"SELECT ISNULL(AuthDetails.iAuthorizationDetailId, 0)iAuthorizationDetailId, ISNULL(AuthDetails.bReceived, '')bReceived,ISNULL(AuthDetails.bApproved, '')bApproved ,ISNULL(AuthDetails.bRejected, '')bRejected ,ISNULL(AuthDetails.bStopped, '')bStopped,ISNULL(AuthDetails.iReceivedEmailHeaderTemplateId, '')iReceivedEmailHeaderTemplateId ,ISNULL(AuthDetails.iReceivedEmailTemplateId, '') iReceivedEmailTemplateId
                        ,ISNULL(AuthDetails.iReceivedSMSTemplateId, '')iReceivedSMSTemplateId,ISNULL(AuthDetails.iReceivedRecipientId, '')iReceivedRecipientId,ISNULL(AuthDetails.iReceivedAlertMsg, '')iReceivedAlertMsg ,ISNULL(AuthDetails.iApprovedEmailHeaderTemplateId, '')iApprovedEmailHeaderTemplateId,ISNULL(AuthDetails.iApprovedEmailTemplateId, '')iApprovedEmailTemplateId
                        ,ISNULL(AuthDetails.iApprovedSMSTemplateId, '')iApprovedSMSTemplateId,ISNULL(AuthDetails.iApprovedRecipientId, '')iApprovedRecipientId,ISNULL(AuthDetails.iApprovedAlertMsg, '')iApprovedAlertMsg,ISNULL(AuthDetails.iRejectedEmailHeaderTemplateId, '')iRejectedEmailHeaderTemplateId ,ISNULL(AuthDetails.iRejectedEmailTemplateId, '')iRejectedEmailTemplateId
                        ,ISNULL(AuthDetails.iRejectedSMSTemplateId, '')iRejectedSMSTemplateId ,ISNULL(AuthDetails.iRejectedRecipientId, '')iRejectedRecipientId ,ISNULL(AuthDetails.iRejectedAlertMsg, '')iRejectedAlertMsg,ISNULL(AuthDetails.iStoppedEmailHeaderTemplateId, '')iStoppedEmailHeaderTemplateId,ISNULL(AuthDetails.iStoppedEmailTemplateId, '')iStoppedEmailTemplateId
                        ,ISNULL(AuthDetails.iStoppedSMSTemplateId, '')iStoppedSMSTemplateId,ISNULL(AuthDetails.iStoppedRecipientId, '')iStoppedRecipientId,ISNULL(AuthDetails.iStoppedAlertMsg, '')iStoppedAlertMsg
	                     FROM mCore_AuthorizationDetails_Audit_{0} AuthDetails
                         WHERE iSequenceNo = {2} AND iAuthorizationId = {1} AND iLevel = {3} AND iStage = {4}", iYear, iAuthorizationId, iSequenceNo,iLevel,iStage);

                IDataReader dr = m_db.ExecuteReader(CommandType.Text, sqlCom);
                // The reader comes from m_db.ExecuteReader, not from dbcon, so the connection
                // opened above is separate from the one the query runs on.
                while (dr.Read())
                {
                    oAuditTrailAlertDetails.iAuthorizationDetailId = Convert.ToInt32(dr["iAuthorizationDetailId"]);
                    oAuditTrailAlertDetails.bReceived = Convert.ToBoolean(dr["bReceived"]);
                    oAuditTrailAlertDetails.bApproved = Convert.ToBoolean(dr["bApproved"]);
                    oAuditTrailAlertDetails.bRejected = Convert.ToBoolean(dr["bRejected"]);
                    oAuditTrailAlertDetails.bStopped = Convert.ToBoolean(dr["bStopped"]);
                    oAuditTrailAlertDetails.iReceivedEmailHeaderTemplateId = Convert.ToInt32(dr["iReceivedEmailHeaderTemplateId"]);
                    oAuditTrailAlertDetails.iReceivedEmailTemplateId = Convert.ToInt32(dr["iReceivedEmailTemplateId"]);
                    oAuditTrailAlertDetails.iReceivedSMSTemplateId = Convert.ToInt32(dr["iReceivedSMSTemplateId"]);
                    oAuditTrailAlertDetails.iReceivedRecipientId = Convert.ToInt32(dr["iReceivedRecipientId"]);
                    oAuditTrailAlertDetails.iReceivedAlertMsg = Convert.ToInt32(dr["iReceivedAlertMsg"]);
                    oAuditTrailAlertDetails.iApprovedEmailHeaderTemplateId = Convert.ToInt32(dr["iApprovedEmailHeaderTemplateId"]);
                    oAuditTrailAlertDetails.iApprovedEmailTemplateId = Convert.ToInt32(dr["iApprovedEmailTemplateId"]);
                    oAuditTrailAlertDetails.iApprovedSMSTemplateId = Convert.ToInt32(dr["iApprovedSMSTemplateId"]);
                    oAuditTrailAlertDetails.iApprovedRecipientId = Convert.ToInt32(dr["iApprovedRecipientId"]);
                    oAuditTrailAlertDetails.iApprovedAlertMsg = Convert.ToInt32(dr["iApprovedAlertMsg"]);
                    oAuditTrailAlertDetails.iRejectedEmailHeaderTemplateId = Convert.ToInt32(dr["iRejectedEmailHeaderTemplateId"]);
                    oAuditTrailAlertDetails.iRejectedEmailTemplateId = Convert.ToInt32(dr["iRejectedEmailTemplateId"]);
                    oAuditTrailAlertDetails.iRejectedSMSTemplateId = Convert.ToInt32(dr["iRejectedSMSTemplateId"]);
                    oAuditTrailAlertDetails.iRejectedRecipientId = Convert.ToInt32(dr["iRejectedRecipientId"]);
                    oAuditTrailAlertDetails.iRejectedAlertMsg = Convert.ToInt32(dr["iRejectedAlertMsg"]);
                    oAuditTrailAlertDetails.iStoppedEmailHeaderTemplateId = Convert.ToInt32(dr["iStoppedEmailHeaderTemplateId"]);
                    oAuditTrailAlertDetails.iStoppedEmailTemplateId = Convert.ToInt32(dr["iStoppedEmailTemplateId"]);
                    oAuditTrailAlertDetails.iStoppedSMSTemplateId = Convert.ToInt32(dr["iStoppedSMSTemplateId"]);
                    oAuditTrailAlertDetails.iStoppedRecipientId = Convert.ToInt32(dr["iStoppedRecipientId"]);
                    oAuditTrailAlertDetails.iStoppedAlertMsg = Convert.ToInt32(dr["iStoppedAlertMsg"]);
                }
                dr.Close();
                dr.Dispose();
                return oAuditTrailAlertDetails;
            }
            catch (Exception e)
            {
                // The full exception text, stack trace included, is what callers receive in
                // strErrorMsg.
                strErrorMsg = e.ToString();
                return oAuditTrailAlertDetails;
            }
            finally
            {
                // The finally block disposes only dbcon; the reader is closed on the success path
                // above.
                if (dbcon != null)
                    dbcon.Dispose();
            }
        }

        #endregion

        #region Audit Trail - Authorization Filter Condition

        /// <summary>
        /// Builds the filter conditions stored for one authorization detail at a given sequence
        /// number, one AdvanceFilterQuery per distinct row. Unlike its neighbours, it returns null
        /// on failure, so a caller must check for null before iterating. Which optional properties
        /// get filled depends on the authorization type.
        /// </summary>
        private List<AdvanceFilterQuery> GetAuthorizationFilterCondion_Audit(int iCompanyId, int iAuthorizationId, int iAuthorizationDetId, AuthorizationTypes eAuthorizationTypes, int iSequenceNo, int iLevel, int iStage, bool bOldValue, ref string strErrorMsg, int iYear)
        {
            List<AdvanceFilterQuery> filterquery = new List<AdvanceFilterQuery>();
            string sqlCom = string.Empty;
            try
            {
                if (m_db == null)
                {
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                }
                // The query joins the condition audit table to the details audit table on the
                // detail id and filters by detail id ({1}) and sequence number ({2}). Because of
                // DISTINCT, identical condition rows come back once. A null parent or sub-parent
                // id becomes -1, and a null name becomes an empty string, which is used for both
                // FieldName and Name.
                sqlCom = String.Format(@"SELECT DISTINCT isnull(iConjunction,0)iConjunction,isnull(iFieldId,0)iFieldId,isnull(sName,'')sFieldName,
                                isnull(sName,'')sCaption,isnull(iOperatorId,0)iOperatorId, isnull(iCompareWith,0)iCompareWith,isnull(sValue,'')sValue,
                                isnull(iValue ,0)iValue,isnull(iValueType ,0) iValueType ,isnull(iParentId,-1)iParentId,isnull(iSubParentId,-1)iSubParentId
                                FROM mCore_AuthorizationFilterCondition_Audit_{0}  With (ReadUncommitted) 
                                INNER JOIN mCore_AuthorizationDetails_Audit_{0}  With (ReadUncommitted) 
                                ON mCore_AuthorizationDetails_Audit_{0}.iAuthorizationDetailId = mCore_AuthorizationFilterCondition_Audit_{0}.iAuthorizationDetailId 
                                WHERE mCore_AuthorizationDetails_Audit_{0}.iAuthorizationDetailId = {1} AND mCore_AuthorizationFilterCondition_Audit_{0}.iSequenceNo = {2}
                                ", iYear, iAuthorizationDetId, iSequenceNo);

                IDataReader dr = m_db.ExecuteReader(CommandType.Text, sqlCom);
                while (dr.Read())
                {
                    AdvanceFilterQuery oAdvanceFilterQuery = new AdvanceFilterQuery();
                    oAdvanceFilterQuery.Conjunction = Convert.ToInt32(dr["iConjunction"]);
                    oAdvanceFilterQuery.Name = dr["sCaption"].ToString();
                    // Only Dbrecords conditions carry a field name and a value type; for other
                    // types these keep their default values.
                    if (eAuthorizationTypes == AuthorizationTypes.Dbrecords)
                    {
                        oAdvanceFilterQuery.FieldName = Convert.ToString(dr["sFieldName"]);
                        oAdvanceFilterQuery.iValueType = (MasterDataType)Convert.ToInt32(dr["iValueType"]);
                    }
                    oAdvanceFilterQuery.FieldId = Convert.ToInt32(dr["iFieldId"]);
                    oAdvanceFilterQuery.Operator = Convert.ToInt32(dr["iOperatorId"]);
                    oAdvanceFilterQuery.CompareWith = Convert.ToInt32(dr["iCompareWith"]);
                    oAdvanceFilterQuery.CompareValue = dr["sValue"].ToString();
                    oAdvanceFilterQuery.iValue = Convert.ToInt32(dr["iValue"]);
                    // Only Voucher conditions get TreeData, built from the same field id plus the
                    // parent and sub-parent ids, which are -1 when stored as null. DataType is
                    // always set to 0.
                    if (eAuthorizationTypes == AuthorizationTypes.Voucher)
                        oAdvanceFilterQuery.TreeData = new TreeHierarchyDetails
                        {
                            FieldId = Convert.ToInt32(dr["iFieldId"]),
                            DataType = 0,
                            ParentId = Convert.ToInt32(dr["iParentId"]),
                            SubParentId = Convert.ToInt32(dr["iSubParentId"])
                        };
                    filterquery.Add(oAdvanceFilterQuery);
                }
                dr.Close();
                dr.Dispose();
                return filterquery;
            }
            catch (Exception e)
            {
                strErrorMsg = e.ToString();
                // Returning null rather than the partial list tells the caller that the conditions
                // could not be read at all.
                return null;
            }
        }

        #endregion

        #region Authorization - Audit Trail - User Details

        /// <summary>
        /// Produces the user list for one authorization detail by taking the entries from
        /// GetAuditTrail_UserSelection and copying each entry's user id, selection flag and
        /// variable. Each entry's limit conditions are turned into a filter string with
        /// FConvert.GetFilterString. The result is never null. When the lookup or the conversion
        /// fails, the entries added so far are returned and strErrorMsg holds the error.
        /// </summary>
        public List<AuditTrailUserDetails> GetAuditTrail_UserDetails(int iCompanyId, AuthorizationTypes eAuthorizationTypes, int iAuthorizationId, int iAuthorizationDetailId, int iDocumentID, int iSequenceNo, bool bOldValue, ref string strErrorMsg)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            DbConnection dbcon = null;
            int iYear = FConvert.GetYearId(iCompanyId);
            string sqlCom = string.Empty;
            List<AuditTrailUserDetails> oDetailList = new List<AuditTrailUserDetails>();
            int iErrorNo = 0;

            try
            {
                try
                {
                    // iErrorNo is local here, so the error code set by the helper is dropped, and
                    // only strErrorMsg reaches this method's caller.
                    List<AuthorizationUserSelection> oUserDetailList = GetAuditTrail_UserSelection(iCompanyId, iAuthorizationDetailId, iDocumentID, iSequenceNo, bOldValue, ref iErrorNo, ref strErrorMsg);

                    // The null-conditional check treats a null list like an empty one, because a
                    // null count compared with 0 is false.
                    if (oUserDetailList?.Count > 0)
                    {
                        for (int i = 0; i < oUserDetailList.Count; i++)
                        {
                            AuditTrailUserDetails objUserDetail = new AuditTrailUserDetails();
                            objUserDetail.UserId = oUserDetailList[i].UserId;
                            // Only UserId is copied. An entry whose flag marks it as a role or a
                            // designation reaches here with its default UserId, and its role or
                            // designation id is not passed on.
                            objUserDetail.UserCondition = FConvert.GetFilterString(oUserDetailList[i].LimitCondition);
                            objUserDetail.UserSelectionFlagId = oUserDetailList[i].UserSelectionFlagId;
                            objUserDetail.Variable = oUserDetailList[i].Variable;
                            oDetailList.Add(objUserDetail);
                        }
                    }
                }
                catch (Exception e)
                {
                    // The inner catch also covers exceptions thrown by the helper before its own
                    // try block, such as a failure to open its connection.
                    strErrorMsg = e.ToString();
                }
            }
            finally
            {
                if (dbcon != null)
                    dbcon.Dispose();
            }
            return oDetailList;
        }

        /// <summary>
        /// Reads the user, role or designation selections for one detail and sequence number,
        /// together with their limit value, limit-on, frequency and deleted flag. For each row it
        /// fetches the row's limit conditions with GetAuditTrail_UserFilterCondion. A row is kept
        /// only if its flag and its variable agree (see below). On failure it sets iErrorNo to -1
        /// and returns the rows collected so far.
        /// </summary>
        private List<AuthorizationUserSelection> GetAuditTrail_UserSelection(int iCompanyId, int iAuthorizationDetailId, int iDocumentID, int iSequenceNo, bool bOldValue, ref int iErrorNo, ref string strErrorMsg)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            DbConnection dbcon = null;
            int iYear = FConvert.GetYearId(iCompanyId);
            string sqlCom = string.Empty;
            List<AuthorizationUserSelection> oUserList = new List<AuthorizationUserSelection>();
            // The connection is opened before the try block, so a failure here is not caught by
            // this method and propagates to the caller.
            dbcon = m_db.CreateConnection();
            dbcon.Open();

            try
            {
                sqlCom = string.Format(@"SELECT DISTINCT ISNULL(AuditDetails.iAuthorizationDetailId,0)iAuthorizationDetailId, ISNULL(iAuthorizationUserSelectionId,0)iAuthorizationUserSelectionId,ISNULL(iUserOrRoleOrDesignationId,0)iUserOrRoleOrDesignationId ,
                            ISNULL(dLimitValue,0)dLimitValue,ISNULL(iLimitOn,0)iLimitOn,ISNULL(iFrequencyId,0)iFrequencyId,
                            isnull(mCore_AuthorizationUserSelection_Audit_{0}.bMarkDeleted, 0) bMarkDeleted,ISNULL(AuditDetails.iUserSelectionFlag,0)iUserSelectionFlag,sVariable
                            FROM mCore_AuthorizationUserSelection_Audit_{0}  WITH (READUNCOMMITTED) 
                            join mCore_AuthorizationDetails_Audit_{0} AuditDetails   WITH (READUNCOMMITTED) on AuditDetails.iAuthorizationDetailId = mCore_AuthorizationUserSelection_Audit_{0}.iAuthorizationDetailId
                            where mCore_AuthorizationUserSelection_Audit_{0}.iAuthorizationDetailId = {1} AND mCore_AuthorizationUserSelection_Audit_{0}.iSequenceNo = {2}", iYear, iAuthorizationDetailId, iSequenceNo);

                IDataReader dr = m_db.ExecuteReader(CommandType.Text, sqlCom);
                while (dr.Read())
                {
                    AuthorizationUserSelection oAuthorizationUserSelection = new AuthorizationUserSelection();
                    oAuthorizationUserSelection.AuthorizationDetailId = Convert.ToInt32(dr["iAuthorizationDetailId"]);
                    oAuthorizationUserSelection.AuthorizationUserSelectionId = Convert.ToInt32(dr["iAuthorizationUserSelectionId"]);
                    // iUserOrRoleOrDesignationId is read into a different property depending on
                    // the flag: 0 sets UserId, 1 sets RoleId and 2 sets DesignationId. Any other
                    // value, including 3, leaves all three at their defaults.
                    oAuthorizationUserSelection.UserSelectionFlagId = Convert.ToInt32(dr["iUserSelectionFlag"].ToString());
                    if (oAuthorizationUserSelection.UserSelectionFlagId == 0)
                    {
                        oAuthorizationUserSelection.UserId = Convert.ToInt32(dr["iUserOrRoleOrDesignationId"].ToString());
                    }
                    else if (oAuthorizationUserSelection.UserSelectionFlagId == 1)
                    {
                        oAuthorizationUserSelection.RoleId = Convert.ToInt32(dr["iUserOrRoleOrDesignationId"].ToString());
                    }
                    else if (oAuthorizationUserSelection.UserSelectionFlagId == 2)
                    {
                        oAuthorizationUserSelection.DesignationId = Convert.ToInt32(dr["iUserOrRoleOrDesignationId"].ToString());
                    }
                    // This runs a second query for every row while the outer reader is still open,
                    // so N selections cost N+1 queries. Errors from the inner call also set
                    // iErrorNo and strErrorMsg but do not stop the loop.
                    oAuthorizationUserSelection.LimitCondition = GetAuditTrail_UserFilterCondion(iCompanyId, oAuthorizationUserSelection.AuthorizationDetailId, oAuthorizationUserSelection.AuthorizationUserSelectionId, iDocumentID, iSequenceNo, bOldValue, ref iErrorNo, ref strErrorMsg,iYear).ToArray();
                    oAuthorizationUserSelection.LimitValue = Convert.ToDecimal(dr["dLimitValue"]);
                    oAuthorizationUserSelection.LimitOn = Convert.ToByte(dr["iLimitOn"]);
                    oAuthorizationUserSelection.FrequencyId = Convert.ToByte(dr["iFrequencyId"]);
                    oAuthorizationUserSelection.MarkDeleted = Convert.ToBoolean(dr["bMarkDeleted"]);
                    oAuthorizationUserSelection.Variable = Convert.ToString(dr["sVariable"]);
                    // The flag and the variable must agree: flag 3 is kept only with a non-empty
                    // variable, and flags 0, 1 and 2 only with an empty one. For example, flag 3
                    // with "" is dropped, and so is flag 1 with "X". Convert.ToString turns a
                    // database null into "", so a null sVariable counts as empty.
                    if(oAuthorizationUserSelection.UserSelectionFlagId == 3 && oAuthorizationUserSelection.Variable !="" && oAuthorizationUserSelection.Variable != null)
                    {
                        oUserList.Add(oAuthorizationUserSelection);
                    }
                    else if (oAuthorizationUserSelection.UserSelectionFlagId != 3 && (oAuthorizationUserSelection.Variable == "" || oAuthorizationUserSelection.Variable == null))
                    {
                        oUserList.Add(oAuthorizationUserSelection);
                    }
                    
                }
                dr.Close();
                dr.Dispose();
                return oUserList;
            }
            catch (Exception e)
            {
                // -1 marks failure; rows read before the exception are still returned.
                iErrorNo = -1;
                strErrorMsg = e.ToString();
                return oUserList;
            }
            finally
            {
                if (dbcon != null)
                    dbcon.Dispose();
            }
        }
        /// <summary>
        /// Reads the limit conditions attached to one user selection, matched by detail id, user
        /// selection id and sequence number, and turns them into AdvanceFilterQuery items. Failures
        /// set iErrorNo to -1 and return the conditions gathered so far rather than throwing.
        /// </summary>
        private List<AdvanceFilterQuery> GetAuditTrail_UserFilterCondion(int iCompanyId, int iAuthorizationDetailId, int iAuthorizationUserSelectionId, int iDocumentID, int iSequenceNo, bool bOldValue, ref int iErrorNo, ref string strErrorMsg,int iYear)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            DbConnection dbcon = null;
            // As in the selection lookup, opening happens before the try block, so an open failure
            // escapes to GetAuditTrail_UserSelection, whose catch then handles it for the whole
            // selection read.
            dbcon = m_db.CreateConnection();
            dbcon.Open();
            string sqlCom = string.Empty;
            List<AdvanceFilterQuery> filterquery = new List<AdvanceFilterQuery>();

            try
            {
                // Placeholders here map as {0}=detail id, {1}=year, {2}=sequence number and
                // {3}=user selection id. None of the columns is wrapped in ISNULL, so a stored
                // null makes Convert.ToInt32 throw on DBNull and the read ends in the catch block.
                sqlCom = string.Format(@"SELECT DISTINCT mCore_AuthorizationUserFilterCondition_Audit_{1}.iConjunction,mCore_AuthorizationUserFilterCondition_Audit_{1}.iFieldId, 
                                    '' as sCaption,mCore_AuthorizationUserFilterCondition_Audit_{1}.iOperatorId, 
                                    mCore_AuthorizationUserFilterCondition_Audit_{1}.iCompareWith, mCore_AuthorizationUserFilterCondition_Audit_{1}.sValue  
                                    FROM mCore_AuthorizationUserFilterCondition_Audit_{1}  With (ReadUncommitted) 
                                    INNER JOIN mCore_AuthorizationUserSelection_Audit_{1}  With (ReadUncommitted) 
                                    ON mCore_AuthorizationUserSelection_Audit_{1}.iAuthorizationUserSelectionId = mCore_AuthorizationUserFilterCondition_Audit_{1}.iAuthorizationUserSelectionId 
                                    WHERE  mCore_AuthorizationUserSelection_Audit_{1}.iAuthorizationDetailId ={0}  AND mCore_AuthorizationUserFilterCondition_Audit_{1}.iAuthorizationUserSelectionId = {3} AND mCore_AuthorizationUserFilterCondition_Audit_{1}.iSequenceNo = {2}
                                    ", iAuthorizationDetailId, iYear, iSequenceNo, iAuthorizationUserSelectionId);

                IDataReader dr = m_db.ExecuteReader(CommandType.Text, sqlCom);
                while (dr.Read())
                {
                    AdvanceFilterQuery oAdvanceFilterQuery = new AdvanceFilterQuery();
                    oAdvanceFilterQuery.Conjunction = Convert.ToInt32(dr["iConjunction"]);
                    oAdvanceFilterQuery.FieldId = Convert.ToInt32(dr["iFieldId"]);
                    // sCaption is the literal '' in the query, so Name is always an empty string
                    // for user conditions.
                    oAdvanceFilterQuery.Name = dr["sCaption"].ToString();
                    oAdvanceFilterQuery.Operator = Convert.ToInt32(dr["iOperatorId"]);
                    oAdvanceFilterQuery.CompareWith = Convert.ToInt32(dr["iCompareWith"]);
                    oAdvanceFilterQuery.CompareValue = dr["sValue"].ToString();
                    filterquery.Add(oAdvanceFilterQuery);
                }
                dr.Close();
                dr.Dispose();
                return filterquery;
            }
            catch (Exception e)
            {
                iErrorNo = -1;
                strErrorMsg = e.ToString();
                return filterquery;
            }
            finally
            {
                if (dbcon != null)
                    dbcon.Dispose();
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Lists the vouchers of the company's current year in iVoucherOrder order for the
        /// authorization screens. Each voucher name is suffixed with the number of its active
        /// authorizations of type 2. It returns null on any failure without touching strErrorMsg.
        /// </summary>
        public Focus.TranSettings.DataStructs.VWVoucherTree[] GetVWVoucherTreeforAutherization(int iCompanyId, ref string strErrorMsg)
        {
            List<Focus.TranSettings.DataStructs.VWVoucherTree> oVWVoucherTreeList = new List<Focus.TranSettings.DataStructs.VWVoucherTree>();

            if (m_db == null)
            {
                m_db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }

            try
            {
                string sqlCom = string.Empty;
                // The left join counts the rows in mCore_Authorization that are not marked deleted
                // and have iAuthorizationType 2, grouped by document id. A count of 3 turns a name
                // such as "Invoice" into "Invoice (3)", and vouchers with no such rows keep their
                // plain name. bParent is 1 when the low byte of iVoucherType is zero; for example,
                // 0x0A00 & 0xff00 is 0x0A00, so it is a parent, while 0x0A01 gives 0x0A00, which
                // does not equal 0x0A01, so it is not.
                sqlCom = string.Format(@"SELECT iVoucherType, iVoucherOrder,isnull(iReserveStock,0) iReserveStock,  sName + case isnull(AZ.Auths,0) when 0 then ''  else ' ('+cast(isnull(AZ.Auths,0) as varchar(10))+')' end sName,sAbbr,bInventory,bParent = 
                    CASE (iVoucherType&0xff00) WHEN iVoucherType THEN 1 ELSE 0 END FROM cCore_Vouchers_{0}   WITH (READUNCOMMITTED) 
                    left join (SELECT iDocumentId,count(*) Auths
                                                FROM [dbo].[mCore_Authorization_{0}]   WITH (READUNCOMMITTED) 
                                                WHERE isnull(bMarkDeleted,0)=0 and [iAuthorizationType] = 2
						                    group by iDocumentId) AZ on AZ.iDocumentId=iVoucherType
                    ORDER BY iVoucherOrder
                    ", FConvert.GetYearId(iCompanyId));
                
                Focus.TranSettings.DataStructs.VWVoucherTree oVWVoucherTree = null;

                // The using block disposes the reader even when a conversion inside the loop
                // throws.
                using (IDataReader dataReader = m_db.ExecuteReader(CommandType.Text, sqlCom))
                {
                    while (dataReader.Read())
                    {
                        oVWVoucherTree = new Focus.TranSettings.DataStructs.VWVoucherTree()
                        {
                            VoucherName = Convert.ToString(dataReader["sName"]),
                            VoucherOrder = Convert.ToInt16(dataReader["iVoucherOrder"]),
                            VoucherType = Convert.ToInt32(dataReader["iVoucherType"]),
                            IsParent = Convert.ToBoolean(dataReader["bParent"]),
                            IsInventory = Convert.ToBoolean(dataReader["bInventory"]),
                            ReserveStock = Convert.ToInt32(dataReader["iReserveStock"]),
                            VoucherAbbr = Convert.ToString(dataReader["sAbbr"])
                        };
                        oVWVoucherTreeList.Add(oVWVoucherTree);
                    }
                }
                return oVWVoucherTreeList.ToArray();
            }
            catch (Exception)
            {
                // Null rather than an empty array signals failure, and the caller gets no error
                // text.
                return null;
            }
        }

        /// <summary>
        /// Returns the authorization names for one document and type, always led by a fixed entry
        /// with id 0 and the name key "msgAddNewAuthorizationFlow". Each entry carries the
        /// authorization's active flag and the Exist flag from the view. An error while reading
        /// rows returns the fixed entry plus the rows read so far. An error before that point
        /// returns an empty array.
        /// </summary>
        public Focus.Masters.DataStructs.AllAuthorization[] GetAllAuthorizationName(int iAuthorizationType, int iCompanyId, int iDocumentId, ref int iErrorNo, ref string strErrorMsg)
        {
            List<Focus.Masters.DataStructs.AllAuthorization> oAllAuthorization = new List<Focus.Masters.DataStructs.AllAuthorization>();
         
            try
            {
                if (m_db == null)
                {
                    m_db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                }
                DbConnection dbcon = null;
                int iYear = 0;
                // Only type 2 uses the company's year id as the view suffix; every other type
                // reads v_AuthorizationPendingList_0.
                if (iAuthorizationType == 2)
                    iYear = FConvert.GetYearId(iCompanyId);
                else
                    iYear = 0;
                Focus.Masters.DataStructs.AllAuthorization oAllAuth;
                string sqlCom = string.Empty;
                try
                {
                    // The id-0 entry is added before the connection opens, so it is present even
                    // when the query fails.
                    oAllAuth = new Focus.Masters.DataStructs.AllAuthorization();
                    oAllAuth.AuthorizationId = 0;
                    oAllAuth.AuthorizationName = "msgAddNewAuthorizationFlow";
                    oAllAuthorization.Add(oAllAuth);
                    dbcon = m_db.CreateConnection();
                    dbcon.Open();
                    // The inner Format substitutes {0}=year, {1}=type and {2}=document id; the
                    // outer Format then receives the finished text as its format string.
                    sqlCom = string.Format(string.Format(@"SELECT [iAuthorizationId],[sAuthorizationName],bActive,Exist
                            FROM v_AuthorizationPendingList_{0}
                            WHERE iAuthorizationType = {1} and iDocumentId ={2}", new object[] { iYear, iAuthorizationType, iDocumentId }));
                    IDataReader dr = m_db.ExecuteReader(CommandType.Text, sqlCom);
                    while (dr.Read())
                    {
                        oAllAuth = new Focus.Masters.DataStructs.AllAuthorization();
                        oAllAuth.AuthorizationId = Convert.ToInt32(dr["iAuthorizationId"].ToString());
                        oAllAuth.AuthorizationName = dr["sAuthorizationName"].ToString();
                        oAllAuth.Active = Convert.ToBoolean(dr["bActive"]);
                        oAllAuth.PendingAuthExist = Convert.ToBoolean(dr["Exist"]);
                        oAllAuthorization.Add(oAllAuth);
                    }
                    dr.Close();
                    dr.Dispose();
                    return oAllAuthorization.ToArray();
                }
                catch (Exception e)
                {
                    // This result still includes the leading id-0 entry.
                    iErrorNo = -1;
                    strErrorMsg = e.ToString();
                    return oAllAuthorization.ToArray();
                }
                finally
                {
                    if (dbcon != null)
                        dbcon.Dispose();
                }
            }
            catch(Exception)
            {
                // This outer catch handles failures from GetDatabase or GetYearId, which run
                // before the inner try block. It returns an empty array, without the id-0 entry,
                // and sets neither iErrorNo nor strErrorMsg.
                oAllAuthorization.Clear();
                return oAllAuthorization.ToArray();
            }
        }
    }
}
