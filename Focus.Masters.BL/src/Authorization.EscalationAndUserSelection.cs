/*
 * Persists the condition, escalation and user-selection rows of one authorization flow detail into
 * tables whose names end with the iYear value. All SQL runs through m_db inside the shared
 * transaction m_Trans, so the caller decides whether the batch commits. Child rows are mostly
 * replaced by deleting what exists for the parent id and then inserting one row per input entry.
 * Escalations are either inserted or updated by id, and then their user or role details are
 * replaced. The save methods report failures by writing a message key, a message or exception text
 * into a ref string instead of throwing, and nested calls share that string.
 */
using System;
using System.Collections.Generic;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.Data.Common;
using System.Text;
namespace Focus.Masters.BL
{
    public partial class Authorization
    {

        #region Mark Delete UserEscalation
        /// <summary>
        /// Soft-deletes escalations by setting bMarkDeleted=1 on the rows whose ids are given, in
        /// the table for iYear. A null or empty array runs no command and leaves strError
        /// untouched. An exception's message is stored in strError, and the update stays part of
        /// m_Trans.
        /// </summary>
        private void MarkDeleteAuthorizationUserEscalation(Int32[] arrAuthorizationsIds, ref string strError, Int32 iYear)
        {
            DbCommand command = null;
            try
            {
                // The length check keeps the IN list from becoming "in ()", which an empty id
                // string would produce.
                if ((arrAuthorizationsIds != null) && (arrAuthorizationsIds.Length > 0))
                {
                    command = m_db.DbProviderFactory.CreateCommand();
                    string reqC = "";
                    string reqIds = GetSelectedRowsValues(arrAuthorizationsIds);
                    // {1} picks the year table, so iYear 7 targets
                    // mCore_AuthorizationEscalation_7, and {0} is the joined id list.
                    reqC = string.Format(" Update mCore_AuthorizationEscalation_{1} set bMarkDeleted=1 \r\n" +
                                        "                                            where iAuthorizationEscalationId in ({0}) ", reqIds,iYear);
                    command.CommandText = reqC.ToString();
                    this.m_db.ExecuteNonQuery(command, m_Trans);
                    return;
                }
            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }
        }

        /// <summary>
        /// Joins the ids with commas and puts a comma before every element except the first, so {3,
        /// 5, 9} becomes "3,5,9". A null or empty array gives "", and any exception also returns
        /// "".
        /// </summary>
        private string GetSelectedRowsValues(Int32[] arrMasterIds)
        {
            try
            {
                StringBuilder sbTemp = new StringBuilder();
                if (arrMasterIds != null)
                {
                    for (int i = 0; i < arrMasterIds.Length; i++)
                    {
                        if (i > 0)
                        {
                            sbTemp.Append(",");
                        }
                        sbTemp.Append(arrMasterIds[i]);
                    }
                }
                return sbTemp.ToString();
            }
            catch
            {
                return "";
            }
        }
        #endregion Mark Delete UserEscalation

        #region Authorization - Condition

        /// <summary>
        /// Replaces every filter condition of one authorization detail by deleting its rows first
        /// and then inserting one row per non-null entry, so the stored set matches the array. A
        /// null array leaves the detail with no conditions. On an exception the full text goes into
        /// strErrorMsg and the loop stops, while rows already written remain in m_Trans.
        /// </summary>
        private void SaveAuthorizationFlowCondition(Int32 iAuthorizationDetId, AdvanceFilterQuery[] arrRuleCondition, Int32 iYear, ref string strErrorMsg, Int32 AuthorizationType = 0, bool isFromWeb = false)
        {
            DbCommand command;
            string reqC = "";
            try
            {
                reqC = string.Format(" delete from mCore_AuthorizationFilterCondition_{1} where iAuthorizationDetailId={0}", iAuthorizationDetId,iYear);
                m_db.ExecuteNonQuery(m_Trans, CommandType.Text, reqC);
                if (arrRuleCondition != null)
                {
                    for (int i = 0; i < arrRuleCondition.Length; i++)
                    {
                        // Null entries are skipped and produce no row.
                        if (arrRuleCondition[i] == null) continue;

                        string strCompareValue = "";
                        // Web input that has a SELECT value type and CompareWith 2 or 3 stores the
                        // display text CompareText. Every other case stores CompareValue. Null
                        // becomes "" and the value is trimmed, so " 12 " is stored as "12".
                        if(isFromWeb)
                        {
                            if (arrRuleCondition[i].iValueType == MasterDataType.SELECT && (arrRuleCondition[i].CompareWith == 3 || arrRuleCondition[i].CompareWith == 2))
                            {
                                strCompareValue = arrRuleCondition[i].CompareText == null ? "" : arrRuleCondition[i].CompareText;
                                strCompareValue = strCompareValue.Trim();
                            }
                            else
                            {
                                strCompareValue = arrRuleCondition[i].CompareValue == null ? "" : arrRuleCondition[i].CompareValue;
                                strCompareValue = strCompareValue.Trim();
                            }
                        }
                        else 
                        {
                            strCompareValue = arrRuleCondition[i].CompareValue == null ? "" : arrRuleCondition[i].CompareValue;
                            strCompareValue = strCompareValue.Trim();
                        }

                        // For the AutoAuthorization flow type, an entry whose conjunction is
                        // EXCEPT_AN_OPEN_BRACKET gets FieldId 0. This writes into the caller's
                        // array element before the insert.
                        if (AuthorizationType == (int)Focus.Common.DataStructs.MastersEnum.AuthorisationFlowType.AutoAuthorization)
                        {
                            if (arrRuleCondition[i].Conjunction == (byte)LogicalRelationalType.EXCEPT_AN_OPEN_BRACKET) arrRuleCondition[i].FieldId = 0;
                        }
                        command = this.m_db.DbProviderFactory.CreateCommand();
                        command.CommandType = CommandType.Text;
                        reqC = "";
                        // With TreeData present the insert also fills iParentId and iSubParentId,
                        // and the year moves to argument {8}. Without it the year is {6}. In both
                        // forms the compare value and name are not formatted into the text; they
                        // travel as @Param0 and @Param1.
                        if (arrRuleCondition[i].TreeData != null)
                        {
                            reqC = string.Format(" \r\n                        INSERT INTO mCore_AuthorizationFilterCondition_{8}  \r\n                        (iAuthorizationDetailId,iFieldId,iOperatorId, iCompareWith,sValue,iConjunction,iParentId,iSubParentId,iValue, sName, iValueType)  \r\n                        VALUES ({0},{1},{2},{3},@Param0,{5},{6},{7},{9},@Param1,{11})", iAuthorizationDetId, arrRuleCondition[i].FieldId, arrRuleCondition[i].Operator, arrRuleCondition[i].CompareWith, strCompareValue, (int)arrRuleCondition[i].Conjunction, arrRuleCondition[i].TreeData.ParentId, arrRuleCondition[i].TreeData.SubParentId,iYear,arrRuleCondition[i].iValue,  arrRuleCondition[i].Name, (int)arrRuleCondition[i].iValueType);
                        }
                        else
                        {
                            reqC = string.Format(" \r\n                        INSERT INTO mCore_AuthorizationFilterCondition_{6}  \r\n                        (iAuthorizationDetailId,iFieldId,iOperatorId, iCompareWith,sValue,iConjunction,iValue, sName,iValueType)  \r\n                        VALUES ({0},{1},{2},{3},@Param0,{5},{7},@Param1,{9})", iAuthorizationDetId, arrRuleCondition[i].FieldId, arrRuleCondition[i].Operator, arrRuleCondition[i].CompareWith, strCompareValue, (int)arrRuleCondition[i].Conjunction,iYear, arrRuleCondition[i].iValue, arrRuleCondition[i].Name, (int)arrRuleCondition[i].iValueType);
                        }
                        command.CommandText = reqC.ToString();
                        // These names must match the @Param0 and @Param1 placeholders written into
                        // the INSERT text above.
                        this.m_db.AddInParameter(command, "@Param0", DbType.String, strCompareValue);
                        this.m_db.AddInParameter(command, "@Param1", DbType.String, arrRuleCondition[i].Name);
                        this.m_db.ExecuteNonQuery(command, m_Trans);
                    }
                }
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.ToString();
            }
            finally
            {
                command = null;
            }

        }
        #endregion Authorization - Condition

        #region Authorization - Escalation

        /// <summary>
        /// For each escalation, an id of 0 inserts a row and reads back the new identity, and any
        /// other id updates that row and keeps its id. A non-positive id sets a message key and
        /// returns, so later escalations are not saved. The user or role details are then replaced
        /// under that escalation id.
        /// </summary>
        private void SaveAuthorizationFlowEscalation(Int32 iAuthorizationDetId, List<AuthorizationEscalation> lstAuthorizationEscalation, ref string strErrorMsg, Int32 iYear)
        {
            DbCommand command;
            try
            {
                string req = "";

                if (lstAuthorizationEscalation != null)
                {
                    for (int i = 0; i < lstAuthorizationEscalation.Count; i++)
                    {
                        command = this.m_db.DbProviderFactory.CreateCommand();
                        command.CommandType = CommandType.Text;
                        int iEscalationId = 0;
                        if (lstAuthorizationEscalation[i].AuthorizationEscalationId == 0)
                        {

                            // Selection type and flag pass through Convert.ToByte, so a value
                            // above 255 throws and reaches the catch. The trailing SELECT returns
                            // @@Identity as MasterId, and isnull turns a missing identity into 0,
                            // which the check below treats as failure.
                            req = string.Format(" INSERT INTO [dbo].[mCore_AuthorizationEscalation_{8}]  \r\n                         ([iAuthorizationDetailId],[iEscalationLevelNo]  \r\n                         ,[tEscalationTime],[iEscalationTimeLimitType]  \r\n                         ,[iEscalationSelectionType],[iEscalationFlag]  \r\n                         ,[iOrganizationTypeId],[iSendAlertToUser])  \r\n                      VALUES  \r\n                         ({0} ,{1}\r\n                         ,{2} ,{3} \r\n                         ,{4},{5}\r\n                         ,{6},'{7}') ;  Select isnull(@@Identity,0) MasterId   ", iAuthorizationDetId, lstAuthorizationEscalation[i].EscalationLevelNo, lstAuthorizationEscalation[i].EscalationTime, lstAuthorizationEscalation[i].EscalationTimeLimitType, Convert.ToByte(lstAuthorizationEscalation[i].EscalationSelectionType), Convert.ToByte(lstAuthorizationEscalation[i].EscalationFlag), lstAuthorizationEscalation[i].OrganizationTypeId, Convert.ToString(lstAuthorizationEscalation[i].SendAlertToUser),iYear);
                            command.CommandText = req.ToString();
                            iEscalationId = Convert.ToInt32(m_db.ExecuteScalar(command, m_Trans));
                        }
                        else
                        {
                            // The update rewrites every column, including iAuthorizationDetailId,
                            // so an existing escalation becomes attached to the detail being
                            // saved. Argument {8} is the row id and {9} is the year.
                            req = string.Format(" UPDATE [dbo].[mCore_AuthorizationEscalation_{9}]  \r\n                          SET [iAuthorizationDetailId] ={0}  \r\n                          ,[iEscalationLevelNo] = {1}\r\n                          ,[tEscalationTime] = {2}\r\n                          ,[iEscalationTimeLimitType] = {3}\r\n                          ,[iEscalationSelectionType] = {4}\r\n                          ,[iEscalationFlag] = {5}\r\n                          ,[iOrganizationTypeId] = {6}\r\n                          ,[iSendAlertToUser] = {7}\r\n                        WHERE iAuthorizationEscalationId = {8}", iAuthorizationDetId, lstAuthorizationEscalation[i].EscalationLevelNo, lstAuthorizationEscalation[i].EscalationTime, lstAuthorizationEscalation[i].EscalationTimeLimitType, Convert.ToByte(lstAuthorizationEscalation[i].EscalationSelectionType), Convert.ToByte(lstAuthorizationEscalation[i].EscalationFlag), lstAuthorizationEscalation[i].OrganizationTypeId, lstAuthorizationEscalation[i].SendAlertToUser, lstAuthorizationEscalation[i].AuthorizationEscalationId, iYear);
                            command.CommandText = req.ToString();
                            iEscalationId = lstAuthorizationEscalation[i].AuthorizationEscalationId;
                            this.m_db.ExecuteNonQuery(command, m_Trans);
                        }
                        #region Save Escalation Settings

                        if (!(iEscalationId > 0)) { strErrorMsg = "msgBL_ErrorinSavingAuthorizationEscalation"; return; }
                        // A null or empty details list skips the call, so detail rows from an
                        // earlier save survive. A failure inside the call only fills strErrorMsg,
                        // and the loop then goes on with the next escalation.
                        if ((lstAuthorizationEscalation[i].AuthorizationEscalationDetails != null) && (lstAuthorizationEscalation[i].AuthorizationEscalationDetails.Count > 0))
                            SaveAuthorizationFlowEscalationDetails(iEscalationId, lstAuthorizationEscalation[i].AuthorizationEscalationDetails, ref strErrorMsg, iYear);

                        #endregion Save Escalation Settings
                    }
                }
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message.ToString();
            }
            finally
            {
                command = null;
            }

        }

        /// <summary>
        /// Replaces the user or role rows of one escalation: all existing rows for the id are
        /// deleted, then one row per entry is inserted. Entries go in as given, so duplicate
        /// UserOrRoleId values produce duplicate rows. Exception text is written to strErrorMsg.
        /// </summary>
        private void SaveAuthorizationFlowEscalationDetails(Int32 iAuthorizationEscalationId, List<AuthorizationEscalationDetails> lstAuthorizationEscalationDtls, ref string strErrorMsg, Int32 iYear)
        {
            string req = string.Empty;
            try
            {
                req = string.Format(" delete from mCore_AuthorizationEscalationDetails_{1} where iAuthorizationEscalationId={0}", iAuthorizationEscalationId,iYear);
                m_db.ExecuteNonQuery(m_Trans, CommandType.Text, req);
                for (int aa = 0; aa < lstAuthorizationEscalationDtls.Count; aa++)
                {
                    req = string.Format(@"
                    insert into  mCore_AuthorizationEscalationDetails_{2} 
                                 (iAuthorizationEscalationId,iUserOrRoleID) VALUES ({0},{1})", iAuthorizationEscalationId, lstAuthorizationEscalationDtls[aa].UserOrRoleId,iYear);
                    m_db.ExecuteNonQuery(m_Trans, CommandType.Text, req);
                }
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.ToString();
            }
            finally
            {
                req = null;
            }
        }

        #endregion Authorization - Escalation

        #region Authorization - UserSelection

        /// <summary>
        /// Delegates to UpdateUserRoleAuthorization, whose parameters come in the same order.
        /// </summary>
        private void SaveAuthorizationFlowUserSelection(Int32 iAuthorizationDetId, List<AuthorizationUserSelection> lstAuthorizationUserSelection, Int32 iYear, ref string strErrorMsg)
        {
            UpdateUserRoleAuthorization(iAuthorizationDetId, lstAuthorizationUserSelection, iYear, ref strErrorMsg);          
        }

        
        #region In Use

        /// <summary>
        /// Clears the detail's user selections and their filter conditions, then inserts each
        /// selection, reads its new identity and saves its limit conditions under that id. A null
        /// list throws after the delete has run, and the message lands in strErrorMsg.
        /// </summary>
        private void UpdateUserRoleAuthorization(Int32 iAuthorizationDetId, List<AuthorizationUserSelection> lstAuthorizationUserSelection, Int32 iYear, ref string strErrorMsg)
        {
            DbCommand command;
            string req = "";
            try
            {
               
                // The conditions are deleted first because their subquery finds the selection ids
                // of this detail, which would be gone once the selections were deleted. Arguments
                // {0}, {1} and {3} are the year, and {2} and {4} are the detail id.
                req = string.Format("\r\ndelete mCore_AuthorizationUserFilterCondition_{0} where iAuthorizationUserSelectionId " +
                    " in (select iAuthorizationUserSelectionId from mCore_AuthorizationUserSelection_{1} where iAuthorizationDetailId ={2});\r\n"+
                    "delete mCore_AuthorizationUserSelection_{3} where iAuthorizationDetailId={4}", iYear, iYear, iAuthorizationDetId, iYear, iAuthorizationDetId);
                command = m_db.GetSqlStringCommand(req);
                m_db.ExecuteNonQuery(command, m_Trans);
                for (int i = 0; i < lstAuthorizationUserSelection.Count; i++)
                {
                    // LimitValue is written between quotes in the SQL, so single quotes are
                    // doubled: 5'0 becomes 5''0 before trimming.
                    string strLimitValue = Convert.ToString(lstAuthorizationUserSelection[i].LimitValue);
                    strLimitValue = strLimitValue.Replace("'", "''").Trim();
                    Int32 iAuthUserSelectionId = 0;

                    // based on what ever present that id is saved.
                    int id= lstAuthorizationUserSelection[i].UserSelectionFlagId==0 ? lstAuthorizationUserSelection[i].UserId : lstAuthorizationUserSelection[i].UserSelectionFlagId==(int)UserSelectionFlag.ROLE ? lstAuthorizationUserSelection[i].RoleId : lstAuthorizationUserSelection[i].DesignationId;
                    req = string.Format("  INSERT INTO mCore_AuthorizationUserSelection_{5}     \r\n                           ([iAuthorizationDetailId],[iUserOrRoleOrDesignationId] ,dLimitValue,iLimitOn ,[iFrequencyId],sVariable)      \r\n                        VALUES      \r\n                           ({0} ,{1} ,'{2}', {3},{4},@Variable) ;  Select isnull(@@Identity,0) MasterId ; ", iAuthorizationDetId, id, strLimitValue,lstAuthorizationUserSelection[i].LimitOn,lstAuthorizationUserSelection[i].FrequencyId,iYear);
                    command = this.m_db.GetSqlStringCommand(req);
                    // Convert.ToString on a null object yields "", so a missing Variable is stored
                    // as an empty string.
                    this.m_db.AddInParameter(command, "@Variable", DbType.String, Convert.ToString((object)lstAuthorizationUserSelection[i].Variable));
                    iAuthUserSelectionId = Convert.ToInt32(m_db.ExecuteScalar(command, m_Trans));
                    // Returning here leaves the remaining selections unsaved, while those already
                    // inserted stay in m_Trans.
                    if (!(iAuthUserSelectionId > 0)) { strErrorMsg = "msgBL_ErrorinSavingAuthorisationFlowUserSelection"; return; }

                    // When LimitCondition is null nothing is called, and the batch delete above
                    // has already removed any old conditions for this detail.
                    if (lstAuthorizationUserSelection[i].LimitCondition != null)
                        SaveLimitDefinitionOfUserSelection(iAuthUserSelectionId, lstAuthorizationUserSelection[i].LimitCondition, iYear, ref strErrorMsg);
                }
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
            }
        }
        #endregion In Use

        private void SaveLimitDefinitionOfUserSelection(Int32 iAuthUserSelectionId, AdvanceFilterQuery[] arrRuleCondition, Int32 iYear, ref string strErrorMsg)
        {
            DbCommand command;
            try
            {
                string req = "";
                req = string.Format(" Delete from mCore_AuthorizationUserFilterCondition_{1} \r\n" +
                                    "                                            where iAuthorizationUserSelectionId={0} ", iAuthUserSelectionId, iYear);
                this.m_db.ExecuteNonQuery(m_Trans, CommandType.Text, req);
                if (arrRuleCondition != null)
                {
                    for (int i = 0; i < arrRuleCondition.Length; i++)
                    {
                        if (arrRuleCondition[i] == null) continue;
                        string strCompareValue = arrRuleCondition[i].CompareValue;
                        // A null CompareValue is stored as "", and any other value is trimmed
                        // first.
                        strCompareValue = (strCompareValue == null) ? "" : strCompareValue.Trim();
                        // Argument {4} is not placed in the text because the value goes as
                        // @Param0, and {6} is the year suffix.
                        req = string.Format("  INSERT INTO mCore_AuthorizationUserFilterCondition_{6}   \r\n                             (iAuthorizationUserSelectionId ,iFieldId,iOperatorId,iCompareWith,sValue,iConjunction)  \r\n                              VALUES ({0},{1},{2},{3},@Param0,{5})  ", iAuthUserSelectionId,
                            arrRuleCondition[i].FieldId, arrRuleCondition[i].Operator, arrRuleCondition[i].CompareWith, strCompareValue, (int)arrRuleCondition[i].Conjunction,iYear);
                        command = this.m_db.GetSqlStringCommand(req);
                        this.m_db.AddInParameter(command, "@Param0", DbType.String, strCompareValue);
                        this.m_db.ExecuteNonQuery(command, m_Trans);
                    }
                }
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.ToString();
            }
            finally
            {
                command = null;
            }

        }        
       

       
        #endregion Authorization - UserSelection
    }
}
