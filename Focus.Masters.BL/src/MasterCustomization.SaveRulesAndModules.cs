/*
 * Saves master customization rules and external modules, using stored procedures and plain SQL on
 * the shared database object m_db. SaveRules opens its own connection and ReadUncommitted
 * transaction. Both SaveRules and AddRules first run the condition deletions for every rule, then
 * save each rule and hand its body to AddRuleBody. AddRules, AddRuleBody and AddExternalModule
 * neither open nor commit anything: they execute on whatever m_db and m_Trans the caller has
 * prepared. Child rows of a condition and the external modules of a link are replaced by deleting
 * the existing rows and then inserting the array again.
 */
#region Preprocessor directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;

using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Masters.DataStructs;

#endregion
namespace Focus.Masters.BL
{
    /// <summary>
    /// Business logic for saving master customization rules and external modules
    /// </summary>
    public partial class MasterCustomization
    {
        /// <summary>
        /// Saves every rule in one transaction that this method owns and commits only after all
        /// rules and bodies are written. On any failure it rolls back and returns false.
        /// strErrorMsg is set for procedure errors and exceptions, but a returned rule id of 0
        /// leaves it unchanged, and an AddRuleBody failure leaves whatever that method wrote.
        /// objRules must not be null, and null entries are skipped.
        /// </summary>
        public bool SaveRules(Rules[] objRules, int iLinkTypeId, int iCompanyId, int iMastertypeId, ref string strErrorMsg)
        {
            DbCommand dbcmd = null;
            // m_db is created lazily from the company id and then reused by every later call on
            // this instance, including the AddRuleBody calls below.
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            // m_dbCon and m_Trans are instance fields, so AddRuleBody, called inside this block,
            // writes through the same transaction. The using disposes the connection on every
            // return path, including the early returns.
            using (m_dbCon = m_db.CreateConnection())
            {
                try
                {
                    // Clearing m_Trans first lets the catch block tell whether a transaction was
                    // actually started before Open or BeginTransaction threw.
                    m_Trans = null;
                    m_dbCon.Open();
                    m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);


                    //Delete Rule Conditions
                    for (int iRuleCount = 0; iRuleCount < objRules.Length; iRuleCount++)
                    {
                        // Deletions run for all rules before any rule is saved, so a condition
                        // removed from one rule is already gone when later rules are written.
                        // Rules without deleted ids are skipped.
                        if (objRules[iRuleCount] != null && objRules[iRuleCount].DeletedRuleConditions != null)
                        {
                            for (int i = 0; i < objRules[iRuleCount].DeletedRuleConditions.Length; i++)
                            {
                                dbcmd = m_db.GetStoredProcCommand("pCore_DeleteRuleCondition");
                                m_db.AddInParameter(dbcmd, "@iRuleConditionId", DbType.Int32, objRules[iRuleCount].DeletedRuleConditions[i]);
                                // @iErrorNo goes in as 0. After execution, only a positive value
                                // counts as failure; zero or a negative value is treated as
                                // success.
                                dbcmd.Parameters.Add(AddOutParameter("@iErrorNo", DbType.Int32, 0, ParameterDirection.InputOutput));

                                int iRetVal = m_db.ExecuteNonQuery(dbcmd, m_Trans);
                                int iErrorNo = Convert.ToInt32(m_db.GetParameterValue(dbcmd, "@iErrorNo"));
                                if (iErrorNo > 0)
                                {
                                    // Only this fixed text is returned for a failed delete; the
                                    // procedure's own message is not read here.
                                    strErrorMsg = "While Deleting Rule Conditions \n ";
                                    m_Trans.Rollback();
                                    return false;

                                }
                            }
                        }
                    }



                    // Second pass: one pCore_SaveRules call per non-null rule, each followed by
                    // its body.
                    for (int iRuleCount = 0; iRuleCount < objRules.Length; iRuleCount++)
                    {
                        if (objRules[iRuleCount] == null)
                            continue;

                        dbcmd = m_db.GetStoredProcCommand("pCore_SaveRules");
                        // @iRuleId is InputOutput. The current id goes in, and the id the
                        // procedure returns is written back into the rule object, so the caller
                        // sees the saved ids afterwards.
                        dbcmd.Parameters.Add(AddOutParameter("@iRuleId", DbType.Int32, objRules[iRuleCount].RuleId, ParameterDirection.InputOutput));



                        m_db.AddInParameter(dbcmd, "@sRuleName", DbType.String, objRules[iRuleCount].RuleName);
                        m_db.AddInParameter(dbcmd, "@bOnCreatingGroup", DbType.Boolean, objRules[iRuleCount].CreateGroup);
                        m_db.AddInParameter(dbcmd, "@bOnLoad", DbType.Boolean, objRules[iRuleCount].Load);
                        m_db.AddInParameter(dbcmd, "@bOnNewRecord", DbType.Boolean, objRules[iRuleCount].NewRecord);
                        m_db.AddInParameter(dbcmd, "@bOnEdit", DbType.Boolean, objRules[iRuleCount].Edit);
                        m_db.AddInParameter(dbcmd, "@bBeforeSave", DbType.Boolean, objRules[iRuleCount].BeforeSave);
                        m_db.AddInParameter(dbcmd, "@bBeforeDelete", DbType.Boolean, objRules[iRuleCount].BeforeDelete);
                        m_db.AddInParameter(dbcmd, "@bOnEnter", DbType.Boolean, objRules[iRuleCount].onEnter);
                        m_db.AddInParameter(dbcmd, "@bOnLeave", DbType.Boolean, objRules[iRuleCount].onLeave);
                        m_db.AddInParameter(dbcmd, "@bDoNotCheckCondition", DbType.Boolean, objRules[iRuleCount].DoNotCheckCondition);
                        m_db.AddInParameter(dbcmd, "@iLinkTypeId", DbType.Int32, iLinkTypeId);
                        m_db.AddInParameter(dbcmd, "@iLinkType", DbType.Int32, objRules[iRuleCount].LinkType);
                        // The active flag is passed here with DbType.Int32.
                        m_db.AddInParameter(dbcmd, "@bActive", DbType.Int32, objRules[iRuleCount].IsRuleActive);

                        dbcmd.Parameters.Add(AddOutParameter("@iErrorNo", DbType.Int32, 0, ParameterDirection.InputOutput));
                        dbcmd.Parameters.Add(AddOutParameter("@sErrorMsg", DbType.String, "", ParameterDirection.InputOutput));

                        int iRetVal = m_db.ExecuteNonQuery(dbcmd, m_Trans);
                        int iErrorNo = Convert.ToInt32(m_db.GetParameterValue(dbcmd, "@iErrorNo"));
                        // For any positive error number, the procedure's @sErrorMsg text becomes
                        // the caller's message before the rollback.
                        if (iErrorNo > 0)
                        {
                            strErrorMsg = m_db.GetParameterValue(dbcmd, "@sErrorMsg").ToString();
                            m_Trans.Rollback();
                            return false;
                        }

                        objRules[iRuleCount].RuleId = Convert.ToInt32(m_db.GetParameterValue(dbcmd, "@iRuleId"));

                        // A returned id of 0 is treated as failure and rolls back without setting
                        // a message.
                        if (objRules[iRuleCount].RuleId == 0)
                        {
                            m_Trans.Rollback();
                            return false;
                        }

                        // IsFromImport is false here, so AddRuleBody keeps the existing condition
                        // ids. The rule's LinkType arrives in AddRuleBody's iLinkTypeId and
                        // decides there whether field ids are stored.
                        bool bRetVal = AddRuleBody(objRules[iRuleCount].RuleBody, objRules[iRuleCount].RuleId, ref strErrorMsg, false, objRules[iRuleCount].LinkType, iMastertypeId);

                        if (!bRetVal)
                        {
                            m_Trans.Rollback();
                            return false;
                        }

                    }

                    // Reached only when every rule and body call succeeded; any earlier failure
                    // has already rolled back and returned.
                    m_Trans.Commit();
                }
                catch (Exception ex)
                {
                    strErrorMsg = ex.Message;
                    // Rollback runs only when a transaction exists and is still attached to a
                    // connection. After a commit or rollback, ADO.NET clears the transaction's
                    // Connection, so a second rollback is not attempted.
                    if (m_Trans != null && m_Trans.Connection != null)
                        m_Trans.Rollback();
                    return false;
                }
                finally
                {
                    // Closes the connection of the last command built if it is still open; the
                    // using block disposes m_dbCon in every case.
                    if (dbcmd != null && dbcmd.Connection != null && dbcmd.Connection.State == ConnectionState.Open)
                        dbcmd.Connection.Close();
                }
            }
            return true;
        }

        /// <summary>
        /// Runs the same two-pass save as SaveRules, but on the caller's m_db and m_Trans. It never
        /// commits or rolls back: on failure it only returns false and leaves the rollback to the
        /// caller. When IsFromImport is set, rule ids and condition ids are reset to 0 before
        /// saving, and the flag is passed on to AddRuleBody.
        /// </summary>
        public bool AddRules(Focus.Masters.DataStructs.Rules[] objRules, int iLinkTypeId, ref string strErrorMsg, bool IsFromImport, int iMasterTypeId)
        {
            DbCommand dbcmd = null;
            try
            {

                //Delete Rule Conditions
                for (int iRuleCount = 0; iRuleCount < objRules.Length; iRuleCount++)
                {
                    if (objRules[iRuleCount] != null && objRules[iRuleCount].DeletedRuleConditions != null)
                    {
                        for (int i = 0; i < objRules[iRuleCount].DeletedRuleConditions.Length; i++)
                        {
                            dbcmd = m_db.GetStoredProcCommand("pCore_DeleteRuleCondition");
                            m_db.AddInParameter(dbcmd, "@iRuleConditionId", DbType.Int32, objRules[iRuleCount].DeletedRuleConditions[i]);
                            dbcmd.Parameters.Add(AddOutParameter("@iErrorNo", DbType.Int32, 0, ParameterDirection.InputOutput));

                            int iRetVal = m_db.ExecuteNonQuery(dbcmd, m_Trans);
                            int iErrorNo = Convert.ToInt32(m_db.GetParameterValue(dbcmd, "@iErrorNo"));
                            if (iErrorNo > 0)
                            {
                                strErrorMsg = "While Deleting Rule Conditions \n ";
                                // Unlike SaveRules, nothing is rolled back here; the caller owns
                                // the transaction.
                                return false;

                            }
                        }
                    }
                }





                for (int iRuleCount = 0; iRuleCount < objRules.Length; iRuleCount++)
                {
                    if (objRules[iRuleCount] == null)
                        continue;

                    dbcmd = m_db.GetStoredProcCommand("pCore_SaveRules");

                    // On import the rule object's id is overwritten with 0 before it is sent, and
                    // it is then replaced by whatever id the procedure returns.
                    if (IsFromImport)
                        objRules[iRuleCount].RuleId = 0;

                    dbcmd.Parameters.Add(AddOutParameter("@iRuleId", DbType.Int32, objRules[iRuleCount].RuleId, ParameterDirection.InputOutput));



                    m_db.AddInParameter(dbcmd, "@sRuleName", DbType.String, objRules[iRuleCount].RuleName);
                    m_db.AddInParameter(dbcmd, "@bOnCreatingGroup", DbType.Boolean, objRules[iRuleCount].CreateGroup);
                    m_db.AddInParameter(dbcmd, "@bOnLoad", DbType.Boolean, objRules[iRuleCount].Load);
                    m_db.AddInParameter(dbcmd, "@bOnNewRecord", DbType.Boolean, objRules[iRuleCount].NewRecord);
                    m_db.AddInParameter(dbcmd, "@bOnEdit", DbType.Boolean, objRules[iRuleCount].Edit);
                    m_db.AddInParameter(dbcmd, "@bBeforeSave", DbType.Boolean, objRules[iRuleCount].BeforeSave);
                    m_db.AddInParameter(dbcmd, "@bBeforeDelete", DbType.Boolean, objRules[iRuleCount].BeforeDelete);
                    m_db.AddInParameter(dbcmd, "@bOnEnter", DbType.Boolean, objRules[iRuleCount].onEnter);
                    m_db.AddInParameter(dbcmd, "@bOnLeave", DbType.Boolean, objRules[iRuleCount].onLeave);
                    m_db.AddInParameter(dbcmd, "@bDoNotCheckCondition", DbType.Boolean, objRules[iRuleCount].DoNotCheckCondition);
                    m_db.AddInParameter(dbcmd, "@iLinkTypeId", DbType.Int32, iLinkTypeId);
                    m_db.AddInParameter(dbcmd, "@iLinkType", DbType.Int32, objRules[iRuleCount].LinkType);
                    m_db.AddInParameter(dbcmd, "@bFromImport", DbType.Boolean, bfromImport);
                    // Here the active flag is passed as DbType.Boolean.
                    m_db.AddInParameter(dbcmd, "@bActive", DbType.Boolean, objRules[iRuleCount].IsRuleActive);
                    dbcmd.Parameters.Add(AddOutParameter("@iErrorNo", DbType.Int32, 0, ParameterDirection.InputOutput));
                    dbcmd.Parameters.Add(AddOutParameter("@sErrorMsg", DbType.String, "", ParameterDirection.InputOutput));

                    int iRetVal = m_db.ExecuteNonQuery(dbcmd, m_Trans);
                    int iErrorNo = Convert.ToInt32(m_db.GetParameterValue(dbcmd, "@iErrorNo"));


                    if (iErrorNo > 0)
                    {
                        // Error number 1 is mapped to the key "msgRuleExists" instead of the
                        // procedure's text. Any other positive number returns @sErrorMsg. For
                        // example, 1 gives "msgRuleExists" and 3 gives the procedure's message.
                        if (iErrorNo == 1)
                        {
                            strErrorMsg = "msgRuleExists";
                            return false;
                        }
                        else
                        {
                            strErrorMsg = m_db.GetParameterValue(dbcmd, "@sErrorMsg").ToString();
                            return false;
                        }
                    }

                    objRules[iRuleCount].RuleId = Convert.ToInt32(m_db.GetParameterValue(dbcmd, "@iRuleId"));

                    // A zero id fails without a message, as in SaveRules.
                    if (objRules[iRuleCount].RuleId == 0)
                    {
                        return false;
                    }
                    // With DoNotCheckCondition set, the first body's conditions are dropped, so
                    // AddRuleBody deletes that condition's detail rows and inserts none. RuleBody
                    // must hold at least one element here; otherwise the resulting exception is
                    // caught and its message is returned.
                    if (objRules[iRuleCount].DoNotCheckCondition)
                    {
                        objRules[iRuleCount].RuleBody[0].RuleCondition = null;
                    }
                    bool bRetVal = AddRuleBody(objRules[iRuleCount].RuleBody, objRules[iRuleCount].RuleId, ref strErrorMsg, IsFromImport, objRules[iRuleCount].LinkType, iMasterTypeId);

                    if (!bRetVal)
                    {
                        return false;
                    }

                }
                 
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return false;
            }
            return true;
        }


        /// <summary>
        /// Saves each body as one condition row through pCore_SaveRulesConditions. Then, for that
        /// condition id, it deletes and reinserts the detail, formatting and alert rows, using each
        /// array index as the child id. It runs on m_Trans without committing, and any failure
        /// returns false and leaves the rollback to the caller. A null array writes nothing and
        /// returns true.
        /// </summary>
        private bool AddRuleBody(Focus.Masters.DataStructs.RuleBody[] arrRuleBody, int iRuleID, ref string strErrorMsg, bool IsFromImport, int iLinkTypeId = 0, int iMasterTypeId = 0)
        {
            DbCommand dbcmd = null;

            try
            {
                // The null check sits in the loop condition, so a null array skips the loop and
                // reaches the final return true.
                for (int iBodyCount = 0; arrRuleBody != null && iBodyCount < arrRuleBody.Length; iBodyCount++)
                {
                    if (arrRuleBody[iBodyCount] == null)
                        continue;
                    // On import the condition id is zeroed, so the id sent is 0 and the stored id
                    // comes only from the procedure's return.
                    if (IsFromImport)
                        arrRuleBody[iBodyCount].RuleConditionId = 0;

                    dbcmd = m_db.GetStoredProcCommand("pCore_SaveRulesConditions");

                    // InputOutput, like @iRuleId. The returned value is read back into the body
                    // and is used as the parent id for all child rows below.
                    dbcmd.Parameters.Add(AddOutParameter("@iRuleConditionId", DbType.Int32, arrRuleBody[iBodyCount].RuleConditionId, ParameterDirection.InputOutput));

                    m_db.AddInParameter(dbcmd, "@iRuleId", DbType.Int32, iRuleID);
                    m_db.AddInParameter(dbcmd, "@sMessage", DbType.String, arrRuleBody[iBodyCount].GeneralMessage);
                    m_db.AddInParameter(dbcmd, "@iMessageType", DbType.Int32, arrRuleBody[iBodyCount].MessageType);
                    m_db.AddInParameter(dbcmd, "@sAlertMessage", DbType.String, arrRuleBody[iBodyCount].AlertMessage);
                    dbcmd.Parameters.Add(AddOutParameter("@iErrorNo", DbType.Int32, 0, ParameterDirection.InputOutput));
                    dbcmd.Parameters.Add(AddOutParameter("@sErrorMsg", DbType.String, "", ParameterDirection.InputOutput));

                    int iRetVal = m_db.ExecuteNonQuery(dbcmd, m_Trans);
                    int iErrorNo = Convert.ToInt32(m_db.GetParameterValue(dbcmd, "@iErrorNo"));

                    if (iErrorNo > 0)
                    {
                        strErrorMsg = m_db.GetParameterValue(dbcmd, "@sErrorMsg").ToString();
                        return false;
                    }

                    arrRuleBody[iBodyCount].RuleConditionId = Convert.ToInt32(m_db.GetParameterValue(dbcmd, "@iRuleConditionId"));

                    // A zero condition id fails without setting a message, so the caller may
                    // report an empty or earlier message.
                    if (arrRuleBody[iBodyCount].RuleConditionId == 0)
                    {
                        return false;
                    }

                    // Existing detail rows of this condition are removed first, so the array below
                    // fully replaces them. ExecuteNonQuery returns the affected row count, so the
                    // >= 0 test passes even when nothing was deleted.
                    string strSql = string.Format("delete from cCore_RulesConditionsDetails where iRuleConditionId={0}", arrRuleBody[iBodyCount].RuleConditionId.ToString());
                    dbcmd = m_db.GetSqlStringCommand(strSql);
                    int iRetVal_del = m_db.ExecuteNonQuery(dbcmd, m_Trans);
                    if (iRetVal_del >= 0)
                    {
                        // A null condition array leaves the condition with no detail rows after
                        // the delete; the DoNotCheckCondition path in AddRules relies on this.
                        if (arrRuleBody[iBodyCount].RuleCondition != null)
                        {

                            for (int iConditionCount = 0; iConditionCount < arrRuleBody[iBodyCount].RuleCondition.Length; iConditionCount++)
                            {
                                if (arrRuleBody[iBodyCount].RuleCondition[iConditionCount] == null)
                                    continue;

                                dbcmd = m_db.GetStoredProcCommand("pCore_SaveRulesConditionsDetails");

                                // The array index is used both as the detail id and, at
                                // @iSequence, as the sequence. Numbering restarts at 0 for each
                                // condition, and skipped null entries leave gaps: entries [a,
                                // null, b] are saved as 0 and 2.
                                m_db.AddInParameter(dbcmd, "@iRuleConditionDetId", DbType.Int32, iConditionCount);
                                m_db.AddInParameter(dbcmd, "@iRuleConditionId", DbType.Int32, arrRuleBody[iBodyCount].RuleConditionId);
                                m_db.AddInParameter(dbcmd, "@sOpenBrackets", DbType.String, arrRuleBody[iBodyCount].RuleCondition[iConditionCount].OpenBrackets);

                                // The field id is stored only when iLinkTypeId is above 3. For
                                // example, 4 sends the condition's FieldId, while 3 or the default
                                // 0 sends 0. Both callers pass the rule's LinkType here.
                                if (iLinkTypeId > 3)
                                    m_db.AddInParameter(dbcmd, "@iFieldId", DbType.Int32, arrRuleBody[iBodyCount].RuleCondition[iConditionCount].FieldId);
                                else
                                    m_db.AddInParameter(dbcmd, "@iFieldId", DbType.Int32, 0);

                                // The same @sFieldIdName parameter takes FieldIdName on import and
                                // FieldName otherwise.
                                if (IsFromImport)
                                    m_db.AddInParameter(dbcmd, "@sFieldIdName", DbType.String, arrRuleBody[iBodyCount].RuleCondition[iConditionCount].FieldIdName);
                                else
                                    m_db.AddInParameter(dbcmd, "@sFieldIdName", DbType.String, arrRuleBody[iBodyCount].RuleCondition[iConditionCount].FieldName);

                                FConvert.LogFile("AddRuleconditiondtls.txt", "FieldName = " + arrRuleBody[iBodyCount].RuleCondition[iConditionCount].FieldIdName + " ImasterId= " + iLinkTypeId + " at " + DateTime.Now.ToLongTimeString());

                                m_db.AddInParameter(dbcmd, "@sLinkField", DbType.String, arrRuleBody[iBodyCount].RuleCondition[iConditionCount].FieldDBName);
                                m_db.AddInParameter(dbcmd, "@iOperatorId", DbType.Int32, arrRuleBody[iBodyCount].RuleCondition[iConditionCount].OperatorId);
                                m_db.AddInParameter(dbcmd, "@iCompareWith", DbType.Int32, arrRuleBody[iBodyCount].RuleCondition[iConditionCount].CompareWith);
                                m_db.AddInParameter(dbcmd, "@iLinkId", DbType.Int32, arrRuleBody[iBodyCount].RuleCondition[iConditionCount].LinkID);
                                m_db.AddInParameter(dbcmd, "@sValue", DbType.String, arrRuleBody[iBodyCount].RuleCondition[iConditionCount].Value);
                                m_db.AddInParameter(dbcmd, "@sCloseBrackets", DbType.String, arrRuleBody[iBodyCount].RuleCondition[iConditionCount].CloseBrackets);
                                m_db.AddInParameter(dbcmd, "@iConjunction", DbType.Int32, arrRuleBody[iBodyCount].RuleCondition[iConditionCount].Conjunction);
                                m_db.AddInParameter(dbcmd, "@iSequence", DbType.Int32, iConditionCount);
                                // The master type id is passed through unchanged from the caller;
                                // it is 0 when the optional argument is omitted.
                                m_db.AddInParameter(dbcmd, "@iMasterTypeId", DbType.Int32, iMasterTypeId);
                                dbcmd.Parameters.Add(AddOutParameter("@iErrorNo", DbType.Int32, 0, ParameterDirection.InputOutput));
                                dbcmd.Parameters.Add(AddOutParameter("@sErrorMsg", DbType.String, "", ParameterDirection.InputOutput));

                                iRetVal = m_db.ExecuteNonQuery(dbcmd, m_Trans);
                                iErrorNo = Convert.ToInt32(m_db.GetParameterValue(dbcmd, "@iErrorNo"));

                                // Any detail error stops the whole save. Earlier detail rows stay
                                // written in the caller's transaction until the caller rolls back.
                                if (iErrorNo > 0)
                                {
                                    strErrorMsg = m_db.GetParameterValue(dbcmd, "@sErrorMsg").ToString();
                                    return false;
                                }
                            }

                        }

                    }





                    // Formatting rows follow the same pattern: delete every row for the condition,
                    // then insert the array with indexes as ids.
                    string strSql1 = string.Format("delete from cCore_RuleConditionalFormating where iRuleConditionId={0}", arrRuleBody[iBodyCount].RuleConditionId.ToString());
                    dbcmd = m_db.GetSqlStringCommand(strSql1);
                    int iRetVal_del1 = m_db.ExecuteNonQuery(dbcmd, m_Trans);

                    if (iRetVal_del1>=0)
                    {
                        for (int iFormatCount = 0; iFormatCount < arrRuleBody[iBodyCount].RuleFormatting.Length; iFormatCount++)
                        {
                            if (arrRuleBody[iBodyCount].RuleFormatting[iFormatCount] == null)
                                continue;

                            dbcmd = m_db.GetStoredProcCommand("pCore_SaveRuleConditionalFormating");


                            // On import the field id is sent as 0; the field name is still passed
                            // through @sFieldName below.
                            if (IsFromImport)
                            {
                                m_db.AddInParameter(dbcmd, "@iFieldId", DbType.Int32, 0);

                            }
                            else
                            {
                                m_db.AddInParameter(dbcmd, "@iFieldId", DbType.Int32, arrRuleBody[iBodyCount].RuleFormatting[iFormatCount].FieldId);

                            }
                            // The array index becomes the format id. Null entries are skipped but
                            // still consume their index.
                            m_db.AddInParameter(dbcmd, "@iRuleCondFormatId", DbType.Int32, iFormatCount);
                            m_db.AddInParameter(dbcmd, "@iRuleConditionId", DbType.Int32, arrRuleBody[iBodyCount].RuleConditionId);
                            m_db.AddInParameter(dbcmd, "@bHidden", DbType.Boolean, arrRuleBody[iBodyCount].RuleFormatting[iFormatCount].Hidden);
                            // @bEnable receives the inverse of Enabled: Enabled true sends false,
                            // and Enabled false sends true.
                            m_db.AddInParameter(dbcmd, "@bEnable", DbType.Boolean, arrRuleBody[iBodyCount].RuleFormatting[iFormatCount].Enabled == true ? false : true);
                            m_db.AddInParameter(dbcmd, "@bSpelcheck", DbType.Boolean, arrRuleBody[iBodyCount].RuleFormatting[iFormatCount].Spellcheck);
                            m_db.AddInParameter(dbcmd, "@iValuetype", DbType.Int16, arrRuleBody[iBodyCount].RuleFormatting[iFormatCount].ValueType);
                            m_db.AddInParameter(dbcmd, "@iLinkID", DbType.Int32, arrRuleBody[iBodyCount].RuleFormatting[iFormatCount].LinkID);
                            m_db.AddInParameter(dbcmd, "@sValue", DbType.String, arrRuleBody[iBodyCount].RuleFormatting[iFormatCount].Value);

                            m_db.AddInParameter(dbcmd, "@sCaption", DbType.String, arrRuleBody[iBodyCount].RuleFormatting[iFormatCount].Caption);
                            m_db.AddInParameter(dbcmd, "@sToolTip", DbType.String, arrRuleBody[iBodyCount].RuleFormatting[iFormatCount].ToolTip);
                            m_db.AddInParameter(dbcmd, "@sBannerText", DbType.String, arrRuleBody[iBodyCount].RuleFormatting[iFormatCount].BannerText);

                            m_db.AddInParameter(dbcmd, "@sRegularExpression", DbType.String, arrRuleBody[iBodyCount].RuleFormatting[iFormatCount].RegularExpression);
                            m_db.AddInParameter(dbcmd, "@sErrorMessage", DbType.String, arrRuleBody[iBodyCount].RuleFormatting[iFormatCount].ErrorMessage);
                            m_db.AddInParameter(dbcmd, "@bMandatory", DbType.Boolean, arrRuleBody[iBodyCount].RuleFormatting[iFormatCount].Mandatory);
                            m_db.AddInParameter(dbcmd, "@iCharacterCasing", DbType.Int32, arrRuleBody[iBodyCount].RuleFormatting[iFormatCount].CharacterCasing);
                            m_db.AddInParameter(dbcmd, "@iTextAlign", DbType.Int32, arrRuleBody[iBodyCount].RuleFormatting[iFormatCount].Alignment);
                            // Font is passed as binary data, exactly as held in the formatting
                            // object.
                            m_db.AddInParameter(dbcmd, "@biFont", DbType.Binary, arrRuleBody[iBodyCount].RuleFormatting[iFormatCount].Font);
                            m_db.AddInParameter(dbcmd, "@sBackColor", DbType.String, arrRuleBody[iBodyCount].RuleFormatting[iFormatCount].BackColor);
                            m_db.AddInParameter(dbcmd, "@sFieldName", DbType.String, arrRuleBody[iBodyCount].RuleFormatting[iFormatCount].FieldName);
                            m_db.AddInParameter(dbcmd, "@iMasterTypeId", DbType.Int32, iMasterTypeId);

                            dbcmd.Parameters.Add(AddOutParameter("@iErrorNo", DbType.Int32, 0, ParameterDirection.InputOutput));
                            dbcmd.Parameters.Add(AddOutParameter("@sErrorMsg", DbType.String, "", ParameterDirection.InputOutput));

                            iRetVal = m_db.ExecuteNonQuery(dbcmd, m_Trans);
                            iErrorNo = Convert.ToInt32(m_db.GetParameterValue(dbcmd, "@iErrorNo"));
                            if (iErrorNo > 0)
                            {
                                strErrorMsg = m_db.GetParameterValue(dbcmd, "@sErrorMsg").ToString();
                                return false;
                            }
                        }

                    }




                    // Alert rows are rebuilt the same way as details and formatting: delete by
                    // condition id, then insert the non-null array entries.
                    string strSql2 = string.Format("delete from cCore_RuleAlert where iRuleConditionId={0}", arrRuleBody[iBodyCount].RuleConditionId.ToString());
                    dbcmd = m_db.GetSqlStringCommand(strSql2);
                    int iRetVal_del2 = m_db.ExecuteNonQuery(dbcmd, m_Trans);
                    if (iRetVal_del2 >= 0)
                    {

                        // A null alert array leaves the condition without alerts once the delete
                        // above has run.
                        if (arrRuleBody[iBodyCount].RuleAlertBody != null)
                        {
                            for (int iAlertCount = 0; iAlertCount < arrRuleBody[iBodyCount].RuleAlertBody.Length; iAlertCount++)
                            {
                                if (arrRuleBody[iBodyCount].RuleAlertBody[iAlertCount] == null)
                                    continue;

                                dbcmd = m_db.GetStoredProcCommand("pCore_SaveRuleAlert");

                                // The array index becomes the alert id, starting at 0 for each
                                // condition.
                                m_db.AddInParameter(dbcmd, "@iRuleAlertId", DbType.Int32, iAlertCount);
                                m_db.AddInParameter(dbcmd, "@iRuleConditionId", DbType.Int32, arrRuleBody[iBodyCount].RuleConditionId);
                                m_db.AddInParameter(dbcmd, "@iType", DbType.Int32, arrRuleBody[iBodyCount].RuleAlertBody[iAlertCount].Type);
                                m_db.AddInParameter(dbcmd, "@iTypeId", DbType.Int32, arrRuleBody[iBodyCount].RuleAlertBody[iAlertCount].TypeId);
                                m_db.AddInParameter(dbcmd, "@iSMS", DbType.Int32, arrRuleBody[iBodyCount].RuleAlertBody[iAlertCount].SMS);
                                m_db.AddInParameter(dbcmd, "@iEmail", DbType.Int32, arrRuleBody[iBodyCount].RuleAlertBody[iAlertCount].Email);
                                m_db.AddInParameter(dbcmd, "@iDashBoard", DbType.Int32, arrRuleBody[iBodyCount].RuleAlertBody[iAlertCount].DashBoard);
                                m_db.AddInParameter(dbcmd, "@iPopup", DbType.Int32, arrRuleBody[iBodyCount].RuleAlertBody[iAlertCount].Popup);
                                m_db.AddInParameter(dbcmd, "@iGtalk", DbType.Int32, arrRuleBody[iBodyCount].RuleAlertBody[iAlertCount].Gtalk);
                                m_db.AddInParameter(dbcmd, "@bSpecificMessage", DbType.Boolean, arrRuleBody[iBodyCount].RuleAlertBody[iAlertCount].SendSpecificMessage);
                                // A null specific message is sent as an empty string rather than
                                // as null.
                                m_db.AddInParameter(dbcmd, "@sMessage", DbType.String, arrRuleBody[iBodyCount].RuleAlertBody[iAlertCount].SpecificMessage == null ? "" : arrRuleBody[iBodyCount].RuleAlertBody[iAlertCount].SpecificMessage);
                                dbcmd.Parameters.Add(AddOutParameter("@iErrorNo", DbType.Int32, 0, ParameterDirection.InputOutput));
                                dbcmd.Parameters.Add(AddOutParameter("@sErrorMsg", DbType.String, "", ParameterDirection.InputOutput));

                                iRetVal = m_db.ExecuteNonQuery(dbcmd, m_Trans);
                                iErrorNo = Convert.ToInt32(m_db.GetParameterValue(dbcmd, "@iErrorNo"));

                                if (iErrorNo > 0)
                                {
                                    strErrorMsg = m_db.GetParameterValue(dbcmd, "@sErrorMsg").ToString();
                                    return false;
                                }
                            }
                        }


                    }



                }

                return true;
            }
            catch (Exception ex)
            {
                // Exceptions, including those from SQL execution or from null nested data, are
                // turned into a false result carrying the exception message.
                strErrorMsg = ex.Message;
                return false;
            }

        }
        /// <summary>
        /// Reads the condition ids of one rule through a ReadUncommitted hint, outside m_Trans. Ids
        /// are returned in the order the reader yields them. The result is an empty array when the
        /// rule has no conditions and null on any exception.
        /// </summary>
        private int[] GetRuleConditionId(int iRuleId)
        {

            DbCommand dbcmd = null;
            try
            {
                List<int> arrRuleConditionId = new List<int>();
                // The WITH (ReadUncommitted) hint reads rows even when they are uncommitted.
                string Sql = string.Format("select iRuleConditionId  from cCore_RulesConditions With (ReadUncommitted)  where iRuleId={0}", iRuleId);
                dbcmd = m_db.GetSqlStringCommand(Sql);
                using (IDataReader reader = m_db.ExecuteReader(dbcmd))
                {

                    while (reader.Read())
                    {
                        // Each row's iRuleConditionId is converted with Convert.ToInt32 and
                        // appended.
                        arrRuleConditionId.Add(Convert.ToInt32(reader["iRuleConditionId"]));
                    }
                }
                return arrRuleConditionId.ToArray();

            }
            catch (Exception ex)
            {
                return null;
            }
            finally
            {
                // The finally block closes the command's connection if it is still open, whether
                // the read succeeded or failed.
                if (dbcmd != null && dbcmd.Connection != null && dbcmd.Connection.State == ConnectionState.Open)
                    dbcmd.Connection.Close();
            }

        }

        /// <summary>
        /// Gets the field id of a master field by its name
        /// </summary>
        /// <param name="sFieldName">Field name</param>
        /// <param name="iMasterTypeId">Master type id</param>
        /// <returns></returns>
        private int GetNewFieldId(string sFieldName, int iMasterTypeId)
        {
            // Returns the first column of the first row that the join yields for the field name
            // within tabs whose iMasterId equals iMasterTypeId. When no row matches, ExecuteScalar
            // returns null and Convert.ToInt32(null) gives 0. A mismatch and any exception
            // therefore both return 0.
            DbCommand dbcmd = null;
            try
            {
                List<int> lstFieldId = new List<int>();
                string Sql = @"SELECT   dbo.cCore_MasterFields.iFieldId FROM  dbo.cCore_MasterFields with(readuncommitted)
                                 INNER JOIN dbo.cCore_MasterTables with(readuncommitted) ON dbo.cCore_MasterFields.iTableId = dbo.cCore_MasterTables.iTableId
                                 INNER JOIN dbo.cCore_MasterTabs with(readuncommitted) ON dbo.cCore_MasterTables.iTabId = dbo.cCore_MasterTabs.iTabId
                                 INNER JOIN dbo.cCore_Fields with(readuncommitted) ON dbo.cCore_MasterFields.iFieldId = dbo.cCore_Fields.iFieldId
                                 where  dbo.cCore_MasterFields.sFieldName = @sFieldName and cCore_MasterTabs.iMasterId =@iMasterId";

                dbcmd = m_db.GetSqlStringCommand(Sql);
                // The name and master id go in as parameters instead of being formatted into the
                // query text.
                m_db.AddInParameter(dbcmd, "@sFieldName", DbType.String, sFieldName);
                m_db.AddInParameter(dbcmd, "@iMasterId", DbType.Int32, iMasterTypeId);
                return Convert.ToInt32(m_db.ExecuteScalar(dbcmd));
            }
            catch (Exception ex)
            {
                return 0;
            }
            finally
            {
                if (dbcmd != null && dbcmd.Connection != null && dbcmd.Connection.State == ConnectionState.Open)
                    dbcmd.Connection.Close();
            }
        }



        /// <summary>
        /// Replaces every external module of this link for one ExModType. Existing rows are
        /// deleted, then the array is inserted with its index as the module id. A null array only
        /// deletes. The delete and the inserts use m_Trans when it is set.
        /// </summary>
        public bool AddExternalModule(ExternalModules[] arrExternalModules, int iLinkTypeId, byte iLinkType, ref string strErrorMsg,ExModType objExModType=0)
        {
            // Returns false with a message when the procedure reports an error or an exception
            // occurs, and true otherwise, including when the array is null or empty.
            DbCommand dbcmd = null;
            try
            {
                // ISNULL makes rows with a null iExModType match type 0. With the default
                // objExModType, both type-0 rows and untyped rows are deleted.
                string strDelete = string.Format("delete from cCore_ExternalModule where iLinkTypeId={0} and iLinkType={1} and ISNULL(iExModType,0)={2}", iLinkTypeId.ToString(), iLinkType.ToString(),(byte)objExModType);
                dbcmd = m_db.GetSqlStringCommand(strDelete);
                // Uses the caller's transaction when one is set; otherwise the delete runs on its
                // own and is committed independently of the inserts.
                int iDelete = m_Trans != null ? m_db.ExecuteNonQuery(dbcmd, m_Trans) : m_db.ExecuteNonQuery(dbcmd);

                if (arrExternalModules != null)
                {
                    int iErrorNo = 0;
                    for (int i = 0; i < arrExternalModules.Length; i++)
                    {
                        dbcmd = m_db.GetStoredProcCommand("pCore_SaveExternalModule");

                        // Modules are numbered by array index, 0 to n-1, on every call, so ids
                        // always restart from 0 after the delete.
                        m_db.AddInParameter(dbcmd, "@iModuleId", DbType.Int32, i);
                        m_db.AddInParameter(dbcmd, "@iOnEvent", DbType.Int32, arrExternalModules[i].OnEvent);
                        m_db.AddInParameter(dbcmd, "@sButton", DbType.String, arrExternalModules[i].ButtonCaption);
                        m_db.AddInParameter(dbcmd, "@iModuleType", DbType.Byte, arrExternalModules[i].ModuleType);
                        m_db.AddInParameter(dbcmd, "@sModuleName", DbType.String, arrExternalModules[i].ModuleName);
                        m_db.AddInParameter(dbcmd, "@sClassName", DbType.String, arrExternalModules[i].ClassName);
                        m_db.AddInParameter(dbcmd, "@sFunctionName", DbType.String, arrExternalModules[i].FunctionName);
                        m_db.AddInParameter(dbcmd, "@iCallingOrder", DbType.Byte, arrExternalModules[i].CallingOrder);
                        m_db.AddInParameter(dbcmd, "@iLinkTypeId", DbType.Int32, iLinkTypeId);
                        m_db.AddInParameter(dbcmd, "@iLinkType", DbType.Byte, iLinkType);
                        m_db.AddInParameter(dbcmd, "@iAvailableIn", DbType.Byte, arrExternalModules[i].AvailableIn);
                        // The stored type comes from each module's own ExModType, not from the
                        // objExModType argument used in the delete.
                        m_db.AddInParameter(dbcmd, "@iExModType", DbType.Byte, (byte)arrExternalModules[i].ExModType);
                        m_db.AddInParameter(dbcmd, "@iExecuteOnServer", DbType.Boolean, arrExternalModules[i].ExecuteOnServer);
                        dbcmd.Parameters.Add(AddOutParameter("@iErrorNo", DbType.Int32, 0, ParameterDirection.InputOutput));
                        dbcmd.Parameters.Add(AddOutParameter("@sErrorMsg", DbType.String, "", ParameterDirection.InputOutput));

                        // Here iErrorNo receives the affected row count from ExecuteNonQuery; the
                        // procedure's error number is read into iRetVal on the next line.
                        iErrorNo = m_db.ExecuteNonQuery(dbcmd, m_Trans);
                        int iRetVal = Convert.ToInt32(m_db.GetParameterValue(dbcmd, "@iErrorNo"));

                        // The first positive error number stops the loop. Modules already inserted
                        // stay in place unless the caller rolls back m_Trans.
                        if (iRetVal > 0)
                        {
                            strErrorMsg = m_db.GetParameterValue(dbcmd, "@sErrorMsg").ToString();
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text is appended after a newline to any existing strErrorMsg,
                // rather than replacing it as the other methods do.
                strErrorMsg += System.Environment.NewLine + ex.Message;
                return false;
            }

            return true;
        }

    }
}
