/*
 * Loads stored authorization rules from tables whose names end in the financial-year number
 * (iYear) and turns them into data objects. GetAuthorizationDetailsById reads the detail rows of
 * one authorization. For each row it makes further queries for that detail's filter conditions,
 * user selections and escalations, using the second GetAuthorizationFilterCondion overload with
 * the class's m_db connection. The first overload reads filter conditions on its own and can run
 * on a Database the caller supplies. All SQL is built with string.Format, and errors come back
 * through ref parameters rather than as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Focus.Masters.DataStructs;
using Focus.Common.DataStructs;
using Focus.Common;
using Focus.Common.Extensions;
using Microsoft.Practices.EnterpriseLibrary.Data;
namespace Focus.Masters.BL
{

    public partial class Authorization
    {

        #region Public Member Functions

        #region GetAuthorizationFilterCondion
        /// <summary>
        /// Reads the filter conditions of one authorization detail. It returns null both when the
        /// detail has no conditions and when the read fails, so only strErrorMsg tells the two
        /// apart. Callers that need an empty result must check for null.
        /// </summary>
        private AdvanceFilterQuery[] GetAuthorizationFilterCondion(bool bAuthType, int iAuthorizationDetailId, ref string strErrorMsg, int iYear, Database objDb = null)
        {
            List<AdvanceFilterQuery> dlFilterList = new List<AdvanceFilterQuery>();
            string strQuery = string.Empty;
            Database m_db = null;
            // A caller-supplied Database lets this read run on the caller's connection. When objDb
            // is null, the class's own m_db field is used instead.
            if (objDb != null)
            {
                m_db = objDb;
            }
            else
            {
                m_db = this.m_db;
            }
            try
            {
                // With iYear 7 and detail id 42, this reads rows of
                // mCore_AuthorizationFilterCondition_7 joined to mCore_AuthorizationDetails_7 for
                // detail 42. sCaption is an empty literal, so every Name is empty. A NULL parent
                // or sub-parent id comes back as -1. ReadUncommitted reads without waiting on
                // locks and can see changes that are not yet committed.
                strQuery = string.Format(@"SELECT mCore_AuthorizationFilterCondition_{1}.iConjunction,mCore_AuthorizationFilterCondition_{1}.iFieldId,
                            '' as sCaption,mCore_AuthorizationFilterCondition_{1}.iOperatorId, 
                            mCore_AuthorizationFilterCondition_{1}.iCompareWith, mCore_AuthorizationFilterCondition_{1}.sValue,isnull(iParentId,-1)iParentId,isnull(iSubParentId,-1)iSubParentId
                            FROM mCore_AuthorizationFilterCondition_{1}  With (ReadUncommitted) 
                            INNER JOIN mCore_AuthorizationDetails_{1}  With (ReadUncommitted) 
                            ON mCore_AuthorizationDetails_{1}.iAuthorizationDetailId = mCore_AuthorizationFilterCondition_{1}.iAuthorizationDetailId 
                            WHERE mCore_AuthorizationDetails_{1}.iAuthorizationDetailId = {0}", iAuthorizationDetailId, iYear);

                IDataReader dReader = m_db.ExecuteReader(CommandType.Text, strQuery);
                while (dReader.Read())
                {
                    AdvanceFilterQuery objFilter = new AdvanceFilterQuery();
                    objFilter.Conjunction = Convert.ToInt32(dReader["iConjunction"]);
                    objFilter.Name = dReader["sCaption"].ToString();
                    objFilter.FieldId = Convert.ToInt32(dReader["iFieldId"]);
                    objFilter.Operator = Convert.ToInt32(dReader["iOperatorId"]);
                    objFilter.CompareWith = Convert.ToInt32(dReader["iCompareWith"]);
                    objFilter.CompareValue = dReader["sValue"].ToString();
                    // Tree data is attached only when bAuthType is false. ParentId and SubParentId
                    // are -1 where the stored value was NULL, and DataType is always 0 here.
                    if (!bAuthType)
                        objFilter.TreeData = new TreeHierarchyDetails() { FieldId = Convert.ToInt32(dReader["iFieldId"]), DataType = 0, ParentId = Convert.ToInt32(dReader["iParentId"]), SubParentId = Convert.ToInt32(dReader["iSubParentId"]) };
                    dlFilterList.Add(objFilter);
                }

                // The reader is closed and disposed only on the success path, after the last row
                // has been mapped.
                dReader.Close();
                dReader.Dispose();

                // An empty result becomes null rather than an empty array. The second overload
                // returns an empty list in the same case.
                return dlFilterList.Count > 0 ? dlFilterList.ToArray() : null;
            }
            catch (Exception ex)
            {
                // Exception.ToString puts the exception type, message and stack trace into
                // strErrorMsg.
                strErrorMsg = ex.ToString();
                return null;
            }
        }

        #endregion
        #region GetAuthorizationDetailsById
        /// <summary>
        /// Builds the detail rows of one authorization, ordered by stage and level, each filled
        /// with its filter conditions, user selections and escalations. bIsExport keeps details
        /// marked deleted. A positive iMasterId only switches on the level filter; its value is not
        /// used otherwise. On failure, iErrorNo becomes -1 and the details finished so far are
        /// still returned.
        /// </summary>
        private AuthorizationDetails[] GetAuthorizationDetailsById(bool bIsExport, int iAuthorizationId, int AuthorizationType, int iDocumentID,int iMasterId, ref int iErrorNo, ref string strErrorMsg, int iYear,bool isFromWeb=false)
        {

            List<AuthorizationDetails> dlAuthDetails = new List<AuthorizationDetails>();
            string strQuery = string.Empty;
            try
            {
                string strCompNull = "";
                // This text fills placeholder {0} in the WHERE clause, ahead of the
                // iAuthorizationId test. A NULL bMarkDeleted counts as not deleted.
                if (!bIsExport)
                {
                    strCompNull = " isnull(bMarkDeleted,0)=0 and ";
                }
                string strLvl = "";
                // Fills placeholder {2} using the m_iLevel field. Example: type 3, document 100
                // and m_iLevel 2 keep only details at level 2 that belong to an active,
                // non-deleted authorization of type 3 for document 100. The outer iAuthorizationId
                // test still applies.
                if (iMasterId > 0)
                {
                    strLvl = string.Format(@" and iAuthorizationDetailId in( Select iAuthorizationDetailId from mCore_AuthorizationDetails_{3}  With (ReadUncommitted) 
                                                        inner join mCore_Authorization_{3}  With (ReadUncommitted) on mCore_Authorization_{3}.iAuthorizationId=mCore_AuthorizationDetails_{3}.iAuthorizationId
                                                         where iLevel ={2} 
                                                        and mCore_Authorization_{3}.iAuthorizationType={0} and mCore_Authorization_{3}.iDocumentId={1}
                                                        and mCore_Authorization_{3}.bActive=1 and isnull(mCore_Authorization_{3}.bMarkDeleted,0)=0)
                                                        ", AuthorizationType, iDocumentID, m_iLevel, iYear);
                }
                // The left join matches on both detail id and level, so a detail with no
                // all-levels row gets bAllinLevel 0. Within a stage and level, rows with bNodeType
                // 1 sort before rows with 0. Column names such as iToDatae and
                // bLineWiseAuthoriazation must stay spelled as the table has them.
                strQuery = string.Format(@"  SELECT iAuthorizationDetailId,mCore_AuthorizationDetails_{3}.iLevel,isnull(mCore_AuthAllLevelsCheck_{3}.bAllinLevel,0) bAllinLevel,iStage,bNodeType,bLineWiseAuthoriazation
                            ,isnull(bCreditlimitexceeded,0)bCreditlimitexceeded,isnull(bBudgetexceeded,0)bBudgetexceeded
							,isnull(bNegativeStockcheck,0)bNegativeStockcheck,isnull(bNegativecashcheck,0)bNegativecashcheck,isnull(bConditionNotReq,0)bConditionNotReq
                            ,sDescription,bDateRange,iFromDate,iToDatae,bTimeRange,iFromTime,iToTime 
                            ,iAuthorizationMode,iKeepUnPosted,iStatus,bSuspendCreditLimit,bReceived,bApproved,bRejected,bStopped 
                            ,iReceivedEmailTemplateId,iReceivedSMSTemplateId,iReceivedRecipientId,iReceivedAlertMsg 
                            ,iApprovedEmailTemplateId,iApprovedSMSTemplateId,iApprovedRecipientId,iApprovedAlertMsg 
                            ,iRejectedEmailTemplateId,iRejectedSMSTemplateId,iRejectedRecipientId,iRejectedAlertMsg 
                            ,iStoppedEmailTemplateId,iStoppedSMSTemplateId,iStoppedRecipientId,iStoppedAlertMsg 
                            ,iUserSelectionTypeId,iUserSelectionFlag,fPercentage,isnull(bMarkDeleted,0) bMarkDeleted
                            ,isnull(iUndoAutherizationonEdit,0) iUndoAutherizationonEdit
                            ,isnull(bCreditdaysexceeded,0)bCreditdaysexceeded,isnull(sFormula,'')sFormula
                            ,isnull(bAskRemarksonapproval,0)bAskRemarksonapproval,isnull(bAskremarksonRejection,0)bAskremarksonRejection
                            ,isnull(iUndoAutherization,0)iUndoAutherization,isnull(iStatusUpdate,0)iStatusUpdate,isnull(sReason,'')sReason
                            ,isnull(iReceivedEmailHeaderTemplateId,0)iReceivedEmailHeaderTemplateId
                            ,isnull(iApprovedEmailHeaderTemplateId,0)iApprovedEmailHeaderTemplateId                            
                            ,isnull(iRejectedEmailHeaderTemplateId,0)iRejectedEmailHeaderTemplateId
                            ,isnull(iStoppedEmailHeaderTemplateId,0)iStoppedEmailHeaderTemplateId,isnull(bApprovalRemarksMandatory,0)bApprovalRemarksMandatory,isnull(bRejectionRemarksMandatory,0)bRejectionRemarksMandatory
                            FROM dbo.mCore_AuthorizationDetails_{3}  With (ReadUncommitted) 
                            left join mCore_AuthAllLevelsCheck_{3}  With (ReadUncommitted) on mCore_AuthAllLevelsCheck_{3}.iAuthId=mCore_AuthorizationDetails_{3}.iAuthorizationDetailId and mCore_AuthAllLevelsCheck_{3}.iLevel=mCore_AuthorizationDetails_{3}.iLevel
                            where {0}  
                            iAuthorizationId = {1} {2} ORDER BY iStage asc, iLevel asc, bNodeType DESC ", strCompNull, iAuthorizationId, strLvl,iYear);
                // For each row, further queries for filter conditions, user selections and
                // escalations run while this reader is still open.
                IDataReader dReader = m_db.ExecuteReader(CommandType.Text, strQuery);
                while (dReader.Read())
                {
                    AuthorizationDetails objAuthDetails = new AuthorizationDetails();
                    // Converting through ToString parses text. A NULL column becomes an empty
                    // string, which makes Convert throw; the catch below then ends the read.
                    objAuthDetails.AuthorizationDetailId = Convert.ToInt32(dReader["iAuthorizationDetailId"].ToString());
                    objAuthDetails.Level = Convert.ToInt32(dReader["iLevel"].ToString());

                    objAuthDetails.AllinLevel = Convert.ToBoolean(dReader["bAllinLevel"]);
                    objAuthDetails.Stage = Convert.ToInt32(dReader["iStage"].ToString());
                    // Bit columns render as "True" or "False", which Convert.ToBoolean parses from
                    // text.
                    objAuthDetails.NodeType = Convert.ToBoolean(dReader["bNodeType"].ToString());
                    objAuthDetails.Description = dReader["sDescription"].ToString();
                    objAuthDetails.Formula = dReader["sFormula"].ToString();
                    objAuthDetails.CreditDaysexceeded = Convert.ToBoolean(dReader["bCreditdaysexceeded"].ToString());
                    objAuthDetails.LineWiseAutorization = Convert.ToBoolean(dReader["bLineWiseAuthoriazation"].ToString());
                    objAuthDetails.Creditlimitexceeded = Convert.ToBoolean(dReader["bCreditlimitexceeded"].ToString());
                    objAuthDetails.Budgetexceeded = Convert.ToBoolean(dReader["bBudgetexceeded"].ToString());
                    objAuthDetails.NegativeStockcheck = Convert.ToBoolean(dReader["bNegativeStockcheck"].ToString());
                    objAuthDetails.Negativecashcheck = Convert.ToBoolean(dReader["bNegativecashcheck"].ToString());
                    objAuthDetails.DateRange = Convert.ToBoolean(dReader["bDateRange"].ToString());
                    objAuthDetails.FromDate = Convert.ToInt32(dReader["iFromDate"].ToString());
                    objAuthDetails.ToDate = Convert.ToInt32(dReader["iToDatae"].ToString());
                    objAuthDetails.TimeRange = Convert.ToBoolean(dReader["bTimeRange"].ToString());
                    objAuthDetails.FromTime = Convert.ToInt32(dReader["iFromTime"].ToString());
                    objAuthDetails.ToTime = Convert.ToInt32(dReader["iToTime"].ToString());
                    objAuthDetails.Status = Convert.ToInt32(dReader["iStatus"].ToString());
                    objAuthDetails.SuspendCreditLimit = Convert.ToBoolean(dReader["bSuspendCreditLimit"].ToString());
                    objAuthDetails.AuthorizationMode = Convert.ToInt32(dReader["iAuthorizationMode"].ToString());
                    objAuthDetails.KeepUnposted = Convert.ToInt32(dReader["iKeepUnPosted"].ToString());

                    objAuthDetails.Received = Convert.ToBoolean(dReader["bReceived"].ToString());
                    objAuthDetails.Approved = Convert.ToBoolean(dReader["bApproved"].ToString());
                    objAuthDetails.Rejected = Convert.ToBoolean(dReader["bRejected"].ToString());
                    objAuthDetails.Stopped = Convert.ToBoolean(dReader["bStopped"].ToString());

                    objAuthDetails.ReceivedEmailTemplateId = Convert.ToInt32(dReader["iReceivedEmailTemplateId"].ToString());
                    objAuthDetails.ReceivedSmsTemplateId = Convert.ToInt32(dReader["iReceivedSMSTemplateId"].ToString());
                    // Recipient ids are narrowed to a byte, so any stored value outside 0 to 255
                    // throws OverflowException and ends the read through the catch.
                    objAuthDetails.ReceivedRecipientId = Convert.ToByte(dReader["iReceivedRecipientId"].ToString());
                    objAuthDetails.ReceivedAlertTemplateId = Convert.ToInt32(dReader["iReceivedAlertMsg"]);

                    objAuthDetails.ApprovedEmailTemplateId = Convert.ToInt32(dReader["iApprovedEmailTemplateId"].ToString());
                    objAuthDetails.ApprovedSmsTemplateId = Convert.ToInt32(dReader["iApprovedSMSTemplateId"].ToString());
                    objAuthDetails.ApprovedRecipientId = Convert.ToByte(dReader["iApprovedRecipientId"].ToString());
                    objAuthDetails.ApprovedAlertMsg = Convert.ToInt32(dReader["iApprovedAlertMsg"]);

                    objAuthDetails.RejectedEmailTemplateId = Convert.ToInt32(dReader["iRejectedEmailTemplateId"].ToString());
                    objAuthDetails.RejectedSmsTemplateId = Convert.ToInt32(dReader["iRejectedSMSTemplateId"].ToString());
                    objAuthDetails.RejectedRecipientId = Convert.ToByte(dReader["iRejectedRecipientId"].ToString());
                    objAuthDetails.RejectedAlertMsg = Convert.ToInt32(dReader["iRejectedAlertMsg"]);

                    objAuthDetails.StoppedEmailTemplateId = Convert.ToInt32(dReader["iStoppedEmailTemplateId"].ToString());
                    objAuthDetails.StoppedSmsTemplateId = Convert.ToInt32(dReader["iStoppedSMSTemplateId"].ToString());
                    objAuthDetails.StoppedRecipientId = Convert.ToByte(dReader["iStoppedRecipientId"].ToString());
                    objAuthDetails.StoppedAlertMsg = Convert.ToInt32(dReader["iStoppedAlertMsg"]);

                    objAuthDetails.UserSelectionType = Convert.ToInt32(dReader["iUserSelectionTypeId"].ToString());
                    objAuthDetails.UserSelectionFlag = Convert.ToInt32(dReader["iUserSelectionFlag"].ToString());
                    // Both ToString and ToDecimal use the current culture, so the float percentage
                    // parses back the same way it was printed.
                    objAuthDetails.Percentage = Convert.ToDecimal(dReader["fPercentage"].ToString());
                    objAuthDetails.MarkDeleted = Convert.ToBoolean(dReader["bMarkDeleted"]);
                    objAuthDetails.UndoAutherizationOnEditing = Convert.ToByte(dReader["iUndoAutherizationonEdit"]);
                    objAuthDetails.ConditionNotReq = Convert.ToBoolean(dReader["bConditionNotReq"]);
                    objAuthDetails.AskRemarksonapproval = Convert.ToBoolean(dReader["bAskRemarksonapproval"].ToString());
                    objAuthDetails.AskremarksonRejection = Convert.ToBoolean(dReader["bAskremarksonRejection"].ToString());
                    objAuthDetails.UndoAutherization = Convert.ToInt32(dReader["iUndoAutherization"]);
                    objAuthDetails.StatusUpdate = Convert.ToInt32(dReader["iStatusUpdate"]);
                    objAuthDetails.Reason = Convert.ToString(dReader["sReason"]);
                    // Filter conditions are read with the class's m_db connection. If that call
                    // fails it returns null, and ToArray then throws. The catch below then returns
                    // only the details completed before this row.
                    objAuthDetails.FilterCondition = GetAuthorizationFilterCondion(m_db, objAuthDetails.AuthorizationDetailId, AuthorizationType, iDocumentID, ref iErrorNo, ref strErrorMsg,iYear,isFromWeb).ToArray();
                    // UserSelectionFlag must be assigned before this call, because it is passed in
                    // to shape the user-selection read.
                    objAuthDetails.ListAuthorizationUserSelection = GetAuthorizationUserSelectionById(bIsExport, objAuthDetails.AuthorizationDetailId, AuthorizationType, iDocumentID, ref iErrorNo, ref strErrorMsg,iYear,objAuthDetails.UserSelectionFlag);
                    objAuthDetails.ListAuthorizationEscalation = GetAuthorizationEscalationById(bIsExport, objAuthDetails.AuthorizationDetailId, ref strErrorMsg,iYear);
                    objAuthDetails.ReceivedEmailHeaderTemplateId = Convert.ToInt32(dReader["iReceivedEmailHeaderTemplateId"].ToString());
                    objAuthDetails.ApprovedEmailHeaderTemplateId = Convert.ToInt32(dReader["iApprovedEmailHeaderTemplateId"].ToString());
                    objAuthDetails.RejectedEmailHeaderTemplateId = Convert.ToInt32(dReader["iRejectedEmailHeaderTemplateId"].ToString());
                    objAuthDetails.StoppedEmailHeaderTemplateId = Convert.ToInt32(dReader["iStoppedEmailHeaderTemplateId"].ToString());
                    objAuthDetails.ApprovalRemarksMandatory = Convert.ToBoolean(dReader["bApprovalRemarksMandatory"].ToString());
                    objAuthDetails.RejectionRemarksMandatory = Convert.ToBoolean(dReader["bRejectionRemarksMandatory"].ToString());
                    dlAuthDetails.Add(objAuthDetails);
                }
                dReader.Close();
                dReader.Dispose();
                return dlAuthDetails.ToArray();
            }
            catch (Exception ex)
            {
                // Any failure, including one from a nested read, sets iErrorNo to -1. The row
                // being built is dropped, and the rows already added are returned.
                iErrorNo = -1;
                strErrorMsg = ex.ToString();
                return dlAuthDetails.ToArray();
            }
            finally
            {

            }
        }


        #endregion

        #region Supporting methods

        #region GetAuthorizationFilterCondion
        /// <summary>
        /// Reads one detail's filter conditions, choosing the SQL by authorization type and by
        /// whether the call comes from the web. Each branch selects different columns, and the
        /// mapping below reads only the columns its branch supplies. Returns an empty list when
        /// there are no rows, and null with iErrorNo -1 on failure.
        /// </summary>
        private List<AdvanceFilterQuery> GetAuthorizationFilterCondion(Database m_db, int iAuthorizationDetId, int iAuthorizationType, int iDocumentID, ref int iErrorNo, ref string strErrorMsg, int iYear,bool isFromWeb=false)
        {

            List<AdvanceFilterQuery> dlFilterList = new List<AdvanceFilterQuery>();
            string strQuery = string.Empty;
            try
            {
                // Sales enquiry: field names, captions and data types come from
                // vmuCore_MasterFields for the master whose id is iDocumentID. A field id of -1 is
                // named 'iParentId'. The left join keeps conditions whose field is not found,
                // giving them an empty name and caption and data type 0.
                if (iAuthorizationType == (int)CoreFeatureSelection.SalesEnquiry)
                {
                    strQuery = string.Format(@"SELECT mCore_AuthorizationFilterCondition_{2}.iConjunction,mCore_AuthorizationFilterCondition_{2}.iFieldId,
                     case mCore_AuthorizationFilterCondition_{2}.iFieldId when -1 then 'iParentId' else  isnull(vmuCore_MasterFields.sFieldName,'') end sFieldName,isnull(iDataTypeId,0)iDataTypeId,
                                isnull(vmuCore_MasterFields.sCaption,'')sCaption,mCore_AuthorizationFilterCondition_{2}.iOperatorId, 
                                mCore_AuthorizationFilterCondition_{2}.iCompareWith,mCore_AuthorizationFilterCondition_{2}.sValue,isnull(mCore_AuthorizationFilterCondition_{2}.iValue ,0)iValue 
                                FROM mCore_AuthorizationFilterCondition_{2}  With (ReadUncommitted) 
                                INNER JOIN mCore_AuthorizationDetails_{2}  With (ReadUncommitted) 
                                ON mCore_AuthorizationDetails_{2}.iAuthorizationDetailId = mCore_AuthorizationFilterCondition_{2}.iAuthorizationDetailId 
                                left JOIN (Select vmuCore_MasterFields.iFieldId,vmuCore_MasterFields.sFieldName,iDataTypeId,vmuCore_MasterFields.sCaption from vmuCore_MasterFields  WITH (READUNCOMMITTED)  where vmuCore_MasterFields.iMasterId ={1} ) vmuCore_MasterFields ON vmuCore_MasterFields.iFieldId = mCore_AuthorizationFilterCondition_{2}.iFieldId 
                                WHERE mCore_AuthorizationDetails_{2}.iAuthorizationDetailId ={0}  
                                ", iAuthorizationDetId, iDocumentID, iYear);
                }
                else if (iAuthorizationType == (int)CoreFeatureSelection.POEnquiry || iAuthorizationType == (int)CoreFeatureSelection.SubContractPOEnquiry)
                {
                    // Purchase-order enquiries take both the field name and the caption from sName
                    // and also select iValueType. iDocumentID is passed as an argument but does
                    // not appear in this query.
                    strQuery = string.Format(@"SELECT mCore_AuthorizationFilterCondition_{2}.iConjunction,mCore_AuthorizationFilterCondition_{2}.iFieldId,
                    isnull(sName,'')sFieldName,
                                isnull(sName,'')sCaption,mCore_AuthorizationFilterCondition_{2}.iOperatorId, 
                                mCore_AuthorizationFilterCondition_{2}.iCompareWith,mCore_AuthorizationFilterCondition_{2}.sValue,isnull(mCore_AuthorizationFilterCondition_{2}.iValue ,0)iValue
                                ,isnull(mCore_AuthorizationFilterCondition_{2}.iValueType ,0) iValueType 
                                FROM mCore_AuthorizationFilterCondition_{2}  With (ReadUncommitted) 
                                INNER JOIN mCore_AuthorizationDetails_{2}  With (ReadUncommitted) 
                                ON mCore_AuthorizationDetails_{2}.iAuthorizationDetailId = mCore_AuthorizationFilterCondition_{2}.iAuthorizationDetailId 
                                
                                WHERE mCore_AuthorizationDetails_{2}.iAuthorizationDetailId ={0}  
                                ", iAuthorizationDetId, iDocumentID, iYear);
                }
                else
                {
                    // Only the web variant selects iValueType and sFieldName. The mapping reads
                    // those columns for APSDPOEnquiry when isFromWeb is true.
                    if (isFromWeb)
                    {
                        // The join compares only the low 24 bits of the stored field id. For
                        // example, 0x01000005 matches cCore_Fields row 5. The line starting with
                        // -- is an SQL comment, so sValue is returned unconverted.
                        strQuery = string.Format(@"SELECT mCore_AuthorizationFilterCondition_{1}.iValueType,mCore_AuthorizationFilterCondition_{1}.iConjunction,mCore_AuthorizationFilterCondition_{1}.iFieldId,
                            '' as sCaption,isnull(sName,'')sFieldName, mCore_AuthorizationFilterCondition_{1}.iOperatorId, 
                            mCore_AuthorizationFilterCondition_{1}.iCompareWith,sValue,isnull(iParentId,-1)iParentId,isnull(iSubParentId,-1)iSubParentId,isnull(mCore_AuthorizationFilterCondition_{1}.iValue ,0)iValue 
                            --case when cCore_Fields.iDataTypeId in (3,4) then cast(dbo.IntToDate(cast(mCore_AuthorizationFilterCondition_{1}.sValue as int)) as varchar(12)) when cCore_Fields.iDataTypeId=5 then cast(dbo.fCore_IntToTime(cast(mCore_AuthorizationFilterCondition_{1}.sValue as int)) as varchar(12)) else mCore_AuthorizationFilterCondition_{1}.sValue end sValue  
                            FROM mCore_AuthorizationFilterCondition_{1}  With (ReadUncommitted) 
                            INNER JOIN mCore_AuthorizationDetails_{1}  With (ReadUncommitted) 
                            ON mCore_AuthorizationDetails_{1}.iAuthorizationDetailId = mCore_AuthorizationFilterCondition_{1}.iAuthorizationDetailId 
                            LEFT  join cCore_Fields  WITH (READUNCOMMITTED)  on cCore_Fields.iFieldId=mCore_AuthorizationFilterCondition_{1}.iFieldId & 0X00FFFFFF
                            WHERE mCore_AuthorizationDetails_{1}.iAuthorizationDetailId = {0}", iAuthorizationDetId, iYear);
                    }
                    else
                    {
                        // Same as the web query but without iValueType and sFieldName. Missing
                        // parent ids still come back as -1, and a missing iValue as 0.
                        strQuery = string.Format(@"SELECT mCore_AuthorizationFilterCondition_{1}.iConjunction,mCore_AuthorizationFilterCondition_{1}.iFieldId,
                            '' as sCaption,mCore_AuthorizationFilterCondition_{1}.iOperatorId, 
                            mCore_AuthorizationFilterCondition_{1}.iCompareWith,sValue,isnull(iParentId,-1)iParentId,isnull(iSubParentId,-1)iSubParentId,isnull(mCore_AuthorizationFilterCondition_{1}.iValue ,0)iValue 
                            --case when cCore_Fields.iDataTypeId in (3,4) then cast(dbo.IntToDate(cast(mCore_AuthorizationFilterCondition_{1}.sValue as int)) as varchar(12)) when cCore_Fields.iDataTypeId=5 then cast(dbo.fCore_IntToTime(cast(mCore_AuthorizationFilterCondition_{1}.sValue as int)) as varchar(12)) else mCore_AuthorizationFilterCondition_{1}.sValue end sValue  
                            FROM mCore_AuthorizationFilterCondition_{1}  With (ReadUncommitted) 
                            INNER JOIN mCore_AuthorizationDetails_{1}  With (ReadUncommitted) 
                            ON mCore_AuthorizationDetails_{1}.iAuthorizationDetailId = mCore_AuthorizationFilterCondition_{1}.iAuthorizationDetailId 
                            LEFT  join cCore_Fields  WITH (READUNCOMMITTED)  on cCore_Fields.iFieldId=mCore_AuthorizationFilterCondition_{1}.iFieldId & 0X00FFFFFF
                            WHERE mCore_AuthorizationDetails_{1}.iAuthorizationDetailId = {0}", iAuthorizationDetId, iYear);
                    }
                }
                IDataReader dReader = m_db.ExecuteReader(CommandType.Text, strQuery);
                while (dReader.Read())
                {
                    AdvanceFilterQuery objFilter = new AdvanceFilterQuery();
                    objFilter.Conjunction = Convert.ToInt32(dReader["iConjunction"]);
                    objFilter.Name = dReader["sCaption"].ToString();
                    // Each column read here must exist in the query chosen above. Reading a column
                    // the query did not select throws, and the catch turns that into a null
                    // return.
                    if (iAuthorizationType == (int)CoreFeatureSelection.SalesEnquiry)
                    {
                        objFilter.FieldName = Convert.ToString(dReader["sFieldName"]);
                        objFilter.iValueType = (Focus.Common.DataStructs.MasterDataType)Convert.ToInt32(dReader["iDataTypeId"]);
                    }
                    if (iAuthorizationType == (int)CoreFeatureSelection.POEnquiry || iAuthorizationType == (int)CoreFeatureSelection.SubContractPOEnquiry)
                    {
                        objFilter.FieldName = Convert.ToString(dReader["sFieldName"]);
                        objFilter.iValueType = (Focus.Common.DataStructs.MasterDataType)Convert.ToInt32(dReader["iValueType"]);
                    }
                    // Web callers also get the raw sValue text as CompareText, alongside
                    // CompareValue.
                    if (isFromWeb)
                    {
                        if (iAuthorizationType == (int)CoreFeatureSelection.APSDPOEnquiry)
                        {
                            objFilter.FieldName = Convert.ToString(dReader["sFieldName"]);
                            objFilter.iValueType = (Focus.Common.DataStructs.MasterDataType)Convert.ToInt32(dReader["iValueType"]);
                        }
                        objFilter.CompareText = dReader["sValue"].ToString();
                    }
                    objFilter.FieldId = Convert.ToInt32(dReader["iFieldId"]);
                    objFilter.Operator = Convert.ToInt32(dReader["iOperatorId"]);
                    objFilter.CompareWith = Convert.ToInt32(dReader["iCompareWith"]);
                    objFilter.CompareValue = dReader["sValue"].ToString();
                    // iValue is 0 where the stored value was NULL.
                    objFilter.iValue = Convert.ToInt32(dReader["iValue"]);                    
                    // Tree data needs iParentId and iSubParentId, which only the last two queries
                    // select. DataType is fixed at 0.
                    if (iAuthorizationType == (int)CoreFeatureSelection.APSDPOEnquiry)
                        objFilter.TreeData = new TreeHierarchyDetails() { FieldId = Convert.ToInt32(dReader["iFieldId"]), DataType = 0, ParentId = Convert.ToInt32(dReader["iParentId"]), SubParentId = Convert.ToInt32(dReader["iSubParentId"]) };
                    dlFilterList.Add(objFilter);
                }

                dReader.Close();
                dReader.Dispose();

                return dlFilterList;
            }
            catch (Exception ex)
            {
                // On failure the error text includes the stack trace. The null return makes the
                // caller's ToArray throw and so end that caller's read as well.
                iErrorNo = -1;
                strErrorMsg = ex.ToString();
                return null;
            }
            finally
            {

            }
        }

        #endregion

        #endregion

        #endregion

    }

}
