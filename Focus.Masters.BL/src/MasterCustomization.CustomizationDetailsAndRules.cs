/*
 * Loads and saves the customization metadata for one master type: its unique constraints,
 * per-language captions, rules, and the tab/table/field tree. AddUniqueConstraints writes each
 * constraint and its field list in one transaction on the shared connection `m_dbCon`. It returns
 * 1 when every write succeeds and 0 otherwise. The read methods build SQL text, read rows into
 * data structures and report failures through the `ref` error string, returning null or a partly
 * filled object instead of throwing. Rules are built in layers: GetRuleList selects the rule rows,
 * then GetRuleBody, GetRuleCondition, GetRuleFormatting and GetRuleAlertBody fill each rule.
 */
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Masters.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Focus.Masters.BL
{
    public partial class MasterCustomization
    {
        /// <summary>
        /// Returns 1 on success and 0 on failure, with the reason put in strErrorMsg. Each
        /// element's ConstraintId is overwritten in place with the value the procedure hands back,
        /// so the caller's array carries the saved ids afterwards.
        /// </summary>
        public int AddUniqueConstraints(UniqueConstraints[] arrUniqueConstraints, int iMasterTypeId, ref string strErrorMsg)
        {

            DbCommand cmd = null;
            // The connection is stored in the shared field and also bound by the using block, so
            // it is disposed when the method leaves, on every return path.
            m_dbCon = m_db.CreateConnection();
            using (DbConnection con = m_dbCon)
            {
                try
                {
                    m_dbCon.Open();
                    DbTransaction trans = null;
                    // Every procedure and delete below runs inside this one transaction, so a
                    // constraint and its field rows are committed together at the end.
                    trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);
                    for (int i = 0; i < arrUniqueConstraints.Length; i++)
                    {
                        cmd = m_db.GetStoredProcCommand("pCore_SaveUniqueConstraints");
                        // The constraint id is sent in and read back through the same InputOutput
                        // parameter; the value read back at the next step is what the field rows
                        // are keyed on.
                        cmd.Parameters.Add(AddOutParameter("@iConstraintId", DbType.Int32, arrUniqueConstraints[i].ConstraintId, ParameterDirection.InputOutput));
                        m_db.AddInParameter(cmd, "@sConstraintName", DbType.String, arrUniqueConstraints[i].ConstraintName);
                        m_db.AddInParameter(cmd, "@iMasterTypeId", DbType.Int32, iMasterTypeId);
                        m_db.AddInParameter(cmd, "@iTabId", DbType.Int32, arrUniqueConstraints[i].TabId);
                        m_db.AddInParameter(cmd, "@iTableType", DbType.Int32, arrUniqueConstraints[i].TableType);
                        cmd.Parameters.Add(AddOutParameter("@iErrorNo", DbType.Int32, 0, ParameterDirection.InputOutput));
                        cmd.Parameters.Add(AddOutParameter("@sErrorMsg", DbType.String, "", ParameterDirection.InputOutput));

                        int iRetVal = m_db.ExecuteNonQuery(cmd, trans);
                        // A positive error number from the procedure stops the whole batch at the
                        // first failing constraint, and the procedure's message becomes the
                        // caller's error.
                        int iErrorNo = Convert.ToInt32(m_db.GetParameterValue(cmd, "@iErrorNo"));
                        if (iErrorNo > 0)
                        {
                            strErrorMsg = m_db.GetParameterValue(cmd, "@sErrorMsg").ToString();
                            return 0;
                        }
                        else
                        {
                            // The field list is rebuilt rather than merged. All existing field
                            // rows for the id are deleted, then each field in ConstraintFields is
                            // inserted again. An empty ConstraintFields array therefore leaves the
                            // constraint with no field rows.
                            arrUniqueConstraints[i].ConstraintId = Convert.ToInt32(m_db.GetParameterValue(cmd, "@iConstraintId"));
                            string sSql = string.Format("delete from cCore_ConstraintsFields where iConstraintId={0}", arrUniqueConstraints[i].ConstraintId.ToString());
                            cmd = m_db.GetSqlStringCommand(sSql);
                            iRetVal = m_db.ExecuteNonQuery(cmd, trans);
                            for (int k = 0; k < arrUniqueConstraints[i].ConstraintFields.Length; k++)
                            {
                                cmd = m_db.GetStoredProcCommand("pCore_SaveConstraintsFields");
                                m_db.AddInParameter(cmd, "@iConstraintId", DbType.Int32, arrUniqueConstraints[i].ConstraintId);
                                m_db.AddInParameter(cmd, "@iFieldId", DbType.Int32, arrUniqueConstraints[i].ConstraintFields[k].FieldId);
                                cmd.Parameters.Add(AddOutParameter("@iErrorNo", DbType.Int32, 0, ParameterDirection.InputOutput));
                                cmd.Parameters.Add(AddOutParameter("@sErrorMsg", DbType.String, "", ParameterDirection.InputOutput));

                                // The affected-row count is kept here so that a save that touched
                                // nothing can be treated as a failure.
                                int irRetVal = m_db.ExecuteNonQuery(cmd, trans);
                                int irrErrorNo = Convert.ToInt32(m_db.GetParameterValue(cmd, "@iErrorNo"));
                                if (irrErrorNo > 0)
                                {
                                    strErrorMsg = m_db.GetParameterValue(cmd, "@sErrorMsg").ToString();
                                    return 0;
                                }
                                else if (irRetVal == 0)
                                {
                                    trans.Rollback();
                                    m_dbCon.Close();
                                    return 0;
                                }

                            }


                        }

                    }
                    // The commit is only reached after every constraint and every field has been
                    // saved without an error number or a zero count.
                    trans.Commit();
                    m_dbCon.Close();

                }
                catch (Exception ex)
                {
                    // The exception text is appended on a new line after any message already in
                    // strErrorMsg rather than replacing it.
                    strErrorMsg = strErrorMsg + Environment.NewLine + ex.Message;
                    if (m_Trans != null && m_Trans.Connection != null)
                        m_Trans.Rollback();
                    return 0;
                }
                finally
                {
                    // Both the last command's connection and the shared connection are closed here
                    // if still open, covering the early returns inside the loops.
                    if (cmd != null &&
                                     cmd.Connection != null &&
                                     cmd.Connection.State == ConnectionState.Open)
                        cmd.Connection.Close();

                    if (m_dbCon.State != ConnectionState.Closed)
                        m_dbCon.Close();
                }
            }
            return 1;
        }

        /// <summary>
        /// Reads the caption rows for one link from cCore_MasterLanguage, one entry per language
        /// row. If no rows match, it returns an empty array. On any exception it returns null and
        /// appends the message to strErrorMsg with no separator.
        /// </summary>
        public LanguageDtls[] getLanguageDtls(int iTypeId, int iLinkId, int iCompanyId, ref string strErrorMsg)
        {

            // The company database is only created when none exists yet. These methods never
            // replace an already assigned m_db, so a later call with another company id keeps
            // using the first one.
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
                
            }
            DbCommand cmd = null;
            try
            {
                // Both ids are integers formatted straight into the SQL text; the ReadUncommitted
                // hint reads without waiting on writers' locks.
                string sSqlQry = string.Format(
              "  select iLinkTypeId,iLinkId,iLanguageId,sCaption from cCore_MasterLanguage With (ReadUncommitted)  where iLinkTypeId={0} and iLinkId={1}"
              , iTypeId.ToString(), iLinkId.ToString());

                List<LanguageDtls> objLanguageDtls = new List<LanguageDtls>();
                cmd = m_db.GetSqlStringCommand(sSqlQry);
                using (IDataReader dr = m_db.ExecuteReader(cmd))
                {
                    while (dr.Read())
                    {
                        LanguageDtls objLanguageDtl = new LanguageDtls();
                        objLanguageDtl.LinkType = Convert.ToInt32(dr["iLinkTypeId"]);
                        objLanguageDtl.LinkID = Convert.ToInt32(dr["iLinkId"]);
                        objLanguageDtl.LanguageID = Convert.ToInt32(dr["iLanguageId"]);
                        objLanguageDtl.Caption = dr["sCaption"].ToString();
                        objLanguageDtls.Add(objLanguageDtl);
                    }
                }
                return objLanguageDtls.ToArray();
            }
            catch (Exception ex)
            {
                strErrorMsg = strErrorMsg + ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Returns the rules for the master type itself. It does this by querying rules with link
        /// type 0 and link id iMasterTypeId, or link type 1 and link id 0. The result is null when
        /// there are none.
        /// </summary>
        public Rules[] GetMasterRules(int iMasterTypeId, int iCompanyId, ref string strErrorMsg)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
                
            }
            return GetRule(0, iMasterTypeId, 1, 0, ref strErrorMsg);
        }
        /// <summary>
        /// Builds the full customization tree for a master type: header fields, optional info
        /// panels and rules, optional external modules, unique constraints, and then tabs, their
        /// tables and each table's fields. bRuleRequired and bExtRequired only gate the rule and
        /// external-module lookups; all other parts are always loaded. On an exception, strErrorMsg
        /// is replaced with the message and the partly filled Master is returned.
        /// </summary>
        public Master GetMasterCustomizationDtlsForMobile(int iUserID, int iMasterTypeId, int iCompanyId, int iLanguageId, bool bRuleRequired, bool bExtRequired, ref string strErrorMsg, ExModType objExModType = default(ExModType))
        {

            // The year id is stored in shared state before any query runs, so helpers called later
            // in this method can read it.
            m_iYearId = FConvert.GetYearId(iCompanyId);
            Master objMaster = new Master();
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
                
            }
            DbCommand cmd = null;
            try
            {
                // The query joins the master definition to its default view and to that view's
                // caption in iLanguageId, which serves as the Alias. It also left joins the menu
                // row for the master, its group menu and the group's caption in the same language.
                // Missing menu data falls back to 0 or an empty string through isnull. Placeholder
                // {1} is used twice, so both language filters use the same id.
                string sSqlQry = string.Format(
                    " Select  cCore_MasterDef.iMasterTypeId,cCore_MasterView.iViewId, cCore_MasterDef.sMasterName, " +
                                                    "cCore_MasterView.sCaption,cCore_MasterLanguage.sCaption as Alias, cCore_MasterDef.bSearchBy, " +
                                                    "sModule,cCore_MasterDef.bDefault,cCore_MasterDef.bAllowRevision, isnull(dbo.mCore_Menu.iMenuGroupId,0)iMenuGroupId," +
                                                    "isnull(GM.sMenuName,'')sMenuUserName,isnull(GM.sMenuName,'')sMenuName,replace(LT.sCaption,'_','')sMenuUnderCaption," +
                                                    "isnull(bGroupMandatory,0)bGroupMandatory ,isnull(bPickCode,0)bPickCode" +
                                                    " from cCore_MasterDef with (READUNCOMMITTED) " +
                                                    "inner join cCore_MasterView with (READUNCOMMITTED) on cCore_MasterDef.iMasterTypeId= cCore_MasterView.iMasterId" +
                                                    " Inner join cCore_MasterLanguage with (READUNCOMMITTED) on cCore_MasterLanguage.iLinkId =cCore_MasterView.iViewId " +
                                                   " and cCore_MasterView.bDefault=1 and iLinkTypeId=1 and iLanguageId={1}"+
                                                    " left join dbo.mCore_Menu with (READUNCOMMITTED) on dbo.mCore_Menu.iTypeId=    cCore_MasterDef.iMasterTypeId and iType=0        "+
	                                                "left join  mCore_Menu GM with (READUNCOMMITTED) on GM.iMenuId = mCore_Menu.iMenuGroupId "+
													"left join  cCore_MenuLanguages LT with (READUNCOMMITTED) on LT.iMenuId = mCore_Menu.iMenuGroupId and LT.iLanguageId={1}"+ 
                                                    " where cCore_MasterDef.iMasterTypeId={0} and cCore_MasterView.bDefault=1", iMasterTypeId.ToString(), iLanguageId.ToString());
                cmd = m_db.GetSqlStringCommand(sSqlQry);
                using (IDataReader dr = m_db.ExecuteReader(cmd))
                {
                    while (dr.Read())
                    {
                        // Each row overwrites the same Master, so if the joins yield several rows,
                        // the last one read wins. iMasterTypeId is also reassigned here from the
                        // row. When no row is found, it keeps the caller's value and the Master
                        // keeps its default values.
                        iMasterTypeId = objMaster.MasterTypeId = Convert.ToInt32(dr["iMasterTypeId"]);
                        objMaster.ViewId = Convert.ToInt32(dr["iViewId"]);
                        objMaster.MasterName = dr["sMasterName"].ToString();
                        objMaster.Caption = dr["sCaption"].ToString();
                        objMaster.SearchBy = Convert.ToBoolean(dr["bSearchBy"]);
                        objMaster.Module = dr["sModule"].ToString();
                        objMaster.Alias = dr["Alias"].ToString();
                        objMaster.IsDefault = Convert.ToBoolean(dr["bDefault"]);
                        objMaster.AllowRevision = Convert.ToBoolean(dr["bAllowRevision"]);
                        // The caption lookup with link type 0 runs once for every row read, using
                        // the master type id just taken from that row.
                        objMaster.LanguageDtls = this.getLanguageDtls(0, objMaster.MasterTypeId, iCompanyId, ref strErrorMsg);                        
                        objMaster.MenuUnder = Convert.ToInt32(dr["iMenuGroupId"]);
                        objMaster.MenuUnderName = Convert.ToString(dr["sMenuUserName"]);
                        objMaster.MenuUnderCaption = Convert.ToString(dr["sMenuUnderCaption"]);
                        objMaster.IsGroupMandatory = Convert.ToBoolean(dr["bGroupMandatory"]);
                        objMaster.IsPickCode = Convert.ToBoolean(dr["bPickCode"]);
                    }
                }
                if (bRuleRequired)
                {
                    objMaster.InfoPanels = this.GetInfoPanels(iMasterTypeId, iUserID, iCompanyId, ref strErrorMsg);
                    objMaster.Rules = GetRule(0, iMasterTypeId, 1, 0, ref strErrorMsg);
                }

                if (bExtRequired)
                {
                    objMaster.ExternalModules = GetExternalModules(0, iMasterTypeId, 1, 0, ref strErrorMsg, objExModType);
                }

                // Constraints and tabs are loaded whatever the flags are. The loops below index
                // into Tabs, Tables and Fields, so a null array from any of these helpers raises
                // an exception, which the catch turns into a partial result.
                objMaster.UniqueConstraints = GetUniqueConstraints(iMasterTypeId, ref strErrorMsg);
                objMaster.Tabs = GetTabs(iMasterTypeId, iLanguageId, iCompanyId, ref strErrorMsg);
                for (int i = 0; i < objMaster.Tabs.Length; i++)
                {
                    objMaster.Tabs[i].Tables = GetTables(objMaster.Tabs[i].TabId, ref strErrorMsg);
                    for (int j = 0; j < objMaster.Tabs[i].Tables.Length; j++)
                    {
                        objMaster.Tabs[i].Tables[j].Fields =
                            GetFields(objMaster.Tabs[i].Tables[j].TableId, objMaster.ViewId,
                            iLanguageId, iCompanyId, ref strErrorMsg);

                        for (int k = 0; k < objMaster.Tabs[i].Tables[j].Fields.Length; k++)
                        {
                            // Field rules are only fetched when the field or its view field is
                            // flagged as having a rule, and the caller also asked for rules. For a
                            // field with FieldId 12 and FieldViewId 5, the query matches rules
                            // with link type 2 and id 12, or link type 3 and id 5.
                            if (objMaster.Tabs[i].Tables[j].Fields[k].RuleAttachedOnField ||
                                objMaster.Tabs[i].Tables[j].Fields[k].RuleAttachedOnViewField)
                            {
                                if (bRuleRequired)
                                {
                                    objMaster.Tabs[i].Tables[j].Fields[k].Rules =
                                        GetRule(2, objMaster.Tabs[i].Tables[j].Fields[k].FieldId,
                                        3, objMaster.Tabs[i].Tables[j].Fields[k].FieldViewId, ref strErrorMsg);
                                }
                            }
                            if (objMaster.Tabs[i].Tables[j].Fields[k].ExternalModuleAttachedOnField ||
                                objMaster.Tabs[i].Tables[j].Fields[k].ExternalModuleAttachedOnViewField)
                            {
                                if (bExtRequired)
                                {
                                    objMaster.Tabs[i].Tables[j].Fields[k].ExternalModules =
                                    GetExternalModules(2, objMaster.Tabs[i].Tables[j].Fields[k].FieldId,
                                    3, objMaster.Tabs[i].Tables[j].Fields[k].FieldViewId, ref strErrorMsg, objExModType);
                                }
                            }
                        }
                    }
                    // This call sits inside the tab loop, so it runs once per tab, and each call
                    // replaces the previous value. With no tabs, ReportsAttached is never set.
                    objMaster.ReportsAttached = GetReportsAttached(iMasterTypeId, iUserID, iCompanyId, ref strErrorMsg);
                }

            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return objMaster;
            }
            finally
            {
                if (cmd != null &&
                    cmd.Connection != null &&
                    cmd.Connection.State == ConnectionState.Open)
                    cmd.Connection.Close();
            }
            return objMaster;
        }
        /// <summary>
        /// Stores the alternate language id in shared state for later use by other members. It then
        /// loads the full tree with both the rule and the external-module lookups turned on.
        /// </summary>
        public Master GetMasterCustomizationDtls(int iUserID, int iMasterTypeId, int iCompanyId, int iLanguageId, int iAltLanguageId, ref string strErrorMsg, ExModType objExModType = default(ExModType))
        {
            m_iAtlLang = iAltLanguageId;
            return GetMasterCustomizationDtlsForMobile(iUserID, iMasterTypeId, iCompanyId, iLanguageId, true, true, ref strErrorMsg, objExModType);
        }

        /// <summary>
        /// Loads rules matching either of two link-type and link-id pairs, then fills each rule's
        /// bodies and, for each body, its conditions, formatting and alert body. It returns null
        /// rather than an empty array when no rules match.
        /// </summary>
        private Rules[] GetRule(int iLinkTypeField, int iFieldId, int iLinkTypeViewField, int iFieldViewId, ref string strErrorMsg)
        {

            List<Rules> objRulesList = new List<Rules>();
            try
            {
                // GetRuleList returns null when its query fails. Reading Count on that null
                // throws, so the catch below also returns null in that case, with strErrorMsg
                // holding the later exception's message.
                objRulesList = GetRuleList(iLinkTypeField, iFieldId, iLinkTypeViewField, iFieldViewId, ref strErrorMsg);
                if (objRulesList.Count == 0)
                    return null;

                for (int i = 0; i < objRulesList.Count; i++)
                {
                    // Bodies are keyed by rule id, and the condition, formatting and alert lookups
                    // for each body are all keyed by the same RuleConditionId.
                    objRulesList[i].RuleBody = GetRuleBody(Convert.ToInt32(objRulesList[i].RuleId), ref strErrorMsg);

                    for (int j = 0; j < objRulesList[i].RuleBody.Length; j++)
                    {
                        objRulesList[i].RuleBody[j].RuleCondition =
                            GetRuleCondition(objRulesList[i].RuleBody[j].RuleConditionId, ref strErrorMsg);
                        objRulesList[i].RuleBody[j].RuleFormatting = GetRuleFormatting(objRulesList[i].RuleBody[j].RuleConditionId, ref strErrorMsg);
                        objRulesList[i].RuleBody[j].RuleAlertBody = GetRuleAlertBody(objRulesList[i].RuleBody[j].RuleConditionId, ref strErrorMsg);
                    }
                }

            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return null;
            }
            return objRulesList.ToArray();
        }

        /// <summary>
        /// Does the same as GetRule, but the second pair is fixed at link type 0 and link id 0. It
        /// also creates the company database first if none exists, so it can be called without an
        /// earlier setup call.
        /// </summary>
        public Rules[] GetRules(int iLinkType, int iLinkTypeId, ref string strErrorMsg,int iCompanyId)
        {
            List<Rules> objRulesList = new List<Rules>();
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
                
            }
            try
            {
                objRulesList = GetRuleList(iLinkType, iLinkTypeId, 0, 0, ref strErrorMsg);
                if (objRulesList.Count == 0)
                    return null;

                for (int i = 0; i < objRulesList.Count; i++)
                {
                    objRulesList[i].RuleBody = GetRuleBody(Convert.ToInt32(objRulesList[i].RuleId), ref strErrorMsg);

                    for (int j = 0; j < objRulesList[i].RuleBody.Length; j++)
                    {
                        objRulesList[i].RuleBody[j].RuleCondition =
                            GetRuleCondition(objRulesList[i].RuleBody[j].RuleConditionId, ref strErrorMsg);
                        objRulesList[i].RuleBody[j].RuleFormatting = GetRuleFormatting(objRulesList[i].RuleBody[j].RuleConditionId, ref strErrorMsg);
                        objRulesList[i].RuleBody[j].RuleAlertBody = GetRuleAlertBody(objRulesList[i].RuleBody[j].RuleConditionId, ref strErrorMsg);
                    }
                }

            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return null;
            }
            return objRulesList.ToArray();
        }

        

        /// <summary>
        /// Selects every rule whose link type and link id equal either the first pair or the second
        /// pair of arguments. It returns an empty list when nothing matches and null when the query
        /// or a conversion fails.
        /// </summary>
        private List<Rules> GetRuleList(int iLinkTypeField, int iFieldId, int iLinkTypeViewField, int iFieldViewId, ref string strErrorMsg)
        {
            DbCommand cmd = null;
            List<Rules> objRulesList = new List<Rules>();
            try
            {
                string sSqlQry = string.Empty;

                // The isnull defaults make a missing bDoNotCheckCondition read as false and a
                // missing bActive read as true. The other flag columns are converted as stored, so
                // a null in any of them makes Convert.ToBoolean throw, and the whole list comes
                // back null.
                sSqlQry = string.Format("Select cCore_Rules.iRuleId, cCore_Rules.sRuleName, cCore_Rules.bOnCreatingGroup, " +
                    "cCore_Rules.bOnLoad,cCore_Rules.bOnNewRecord,cCore_Rules.bOnEdit,cCore_Rules.bBeforeSave," +
                    "cCore_Rules.bBeforeDelete, cCore_Rules.bOnEnter, cCore_Rules.bOnLeave,isnull(cCore_Rules.bDoNotCheckCondition,0) bDoNotCheckCondition,cCore_Rules.iLinkType,isnull(cCore_Rules.bActive,1) bActive from cCore_Rules With (ReadUncommitted) " +
                    "where (cCore_Rules.iLinkType= {0} and cCore_Rules.iLinkTypeId={1})" +
                    "or  (cCore_Rules.iLinkType= {2} and cCore_Rules.iLinkTypeId={3})",
                new object[] { iLinkTypeField, iFieldId, iLinkTypeViewField, iFieldViewId });

                cmd = m_db.GetSqlStringCommand(sSqlQry);
                using (IDataReader dr = m_db.ExecuteReader(cmd))
                {
                    while (dr.Read())
                    {
                        Rules objRule = new Rules();
                        objRule.RuleId = Convert.ToInt32(dr["iRuleId"]);
                        objRule.RuleName = dr["sRuleName"].ToString();
                        objRule.CreateGroup = Convert.ToBoolean(dr["bOnCreatingGroup"]);
                        objRule.Load = Convert.ToBoolean(dr["bOnLoad"]);
                        objRule.NewRecord = Convert.ToBoolean(dr["bOnNewRecord"]);
                        objRule.Edit = Convert.ToBoolean(dr["bOnEdit"]);
                        objRule.BeforeSave = Convert.ToBoolean(dr["bBeforeSave"]);
                        objRule.BeforeDelete = Convert.ToBoolean(dr["bBeforeDelete"]);
                        objRule.onEnter = Convert.ToBoolean(dr["bOnEnter"]);
                        objRule.onLeave = Convert.ToBoolean(dr["bOnLeave"]);
                        objRule.DoNotCheckCondition = Convert.ToBoolean(dr["bDoNotCheckCondition"]);
                        objRule.LinkType = Convert.ToInt32(dr["iLinkType"]);
                        objRule.IsRuleActive = Convert.ToBoolean(dr["bActive"]);

                        objRulesList.Add(objRule);
                    }
                }
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return null;
            }
            finally
            {
                if (cmd != null &&
                    cmd.Connection != null &&
                    cmd.Connection.State == ConnectionState.Open)
                    cmd.Connection.Close();
            }
            return objRulesList;
        }

        /// <summary>
        /// Reads the condition rows of one rule, each carrying the id that its condition details,
        /// formatting and alert body are keyed by. It returns an empty array for a rule with no
        /// rows and null on failure.
        /// </summary>
        private RuleBody[] GetRuleBody(int iRuleId, ref string strErrorMsg)
        {
            DbCommand cmd = null;
            List<RuleBody> objRuleBodyList = new List<RuleBody>();
            try
            {
                string sSqlQry = string.Format("Select cCore_RulesConditions.iRuleId,cCore_RulesConditions.iRuleConditionId, " +
                    "cCore_RulesConditions.sMessage,cCore_RulesConditions.iMessageType ,cCore_RulesConditions.sAlertMessage" +
                    " from cCore_RulesConditions With (ReadUncommitted) " +
                    "where cCore_RulesConditions.iRuleId={0}", iRuleId.ToString());
                cmd = m_db.GetSqlStringCommand(sSqlQry);
                using (IDataReader dr = m_db.ExecuteReader(cmd))
                {
                    while (dr.Read())
                    {
                        RuleBody objRuleBody = new RuleBody();
                        objRuleBody.AlertMessage = dr["sAlertMessage"].ToString();
                        objRuleBody.GeneralMessage = dr["sMessage"].ToString();

                        // The value goes through ToString before conversion, so a database null
                        // becomes an empty string and makes the conversion throw, which turns the
                        // whole result into null.
                        objRuleBody.RuleConditionId = Convert.ToInt32(dr["iRuleConditionId"].ToString());

                        // Convert.ToByte accepts only 0 to 255; any other stored message type
                        // throws an overflow exception and the method returns null.
                        objRuleBody.MessageType = Convert.ToByte(dr["iMessageType"].ToString());
                        objRuleBodyList.Add(objRuleBody);
                    }
                }
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return null;
            }
            finally
            {
                if (cmd != null &&
                    cmd.Connection != null &&
                    cmd.Connection.State == ConnectionState.Open)
                    cmd.Connection.Close();
            }
            return objRuleBodyList.ToArray();
        }

        /// <summary>
        /// Returns the condition terms of one rule condition, in iSequence order. Each term carries
        /// its bracket text, operator, compare mode, value and conjunction, so the caller can
        /// rebuild the expression in that order. It returns an empty array when there are no terms
        /// and null on failure.
        /// </summary>
        private RuleCondition[] GetRuleCondition(int iRuleConditionId, ref string strErrorMsg)
        {
            DbCommand cmd = null;
            List<RuleCondition> objRuleConditionList = new List<RuleCondition>();
            try
            {
                // Both the compared field (iFieldId) and the linked field (iLinkId) are looked up
                // twice: in cCore_Fields for a caption and in cCore_MasterFields for a field name.
                // Left joins with isnull let a term whose ids match neither table still load, with
                // empty names.
                string sSqlQry = string.Format("Select cCore_RulesConditionsDetails.iRuleConditionDetId," +
                    "cCore_RulesConditionsDetails.sOpenBrackets," +
                    "isnull(cCore_RulesConditionsDetails.iFieldId,0) iFieldId," +
						"isnull(c.sFieldName,'') FieldIdName," +
                    "isnull(a.sCaption,'') sCaption," +
                    "cCore_RulesConditionsDetails.sLinkField as DbFieldName," +
                    "cCore_RulesConditionsDetails.iOperatorId, cCore_RulesConditionsDetails.iCompareWith," +
                    "cCore_RulesConditionsDetails.iLinkId," +
                    "isnull(d.sFieldName,'') LinkIdFieldName,"+
                    "isnull(b.sCaption,'') as sMandatoryFld," +
                    "cCore_RulesConditionsDetails.sValue,cCore_RulesConditionsDetails.sCloseBrackets," +
                    "cCore_RulesConditionsDetails.iConjunction, cCore_RulesConditionsDetails.iSequence" +

                    " from cCore_RulesConditionsDetails With (ReadUncommitted) " +
                    "left join cCore_Fields a with (READUNCOMMITTED) on a.iFieldId=cCore_RulesConditionsDetails.iFieldId "+
                    "left join cCore_Fields b with (READUNCOMMITTED) on b.iFieldId=cCore_RulesConditionsDetails.iLinkId "+
					"left join cCore_MasterFields c with (READUNCOMMITTED) on c.iFieldId=cCore_RulesConditionsDetails.iFieldId "+

					"left join cCore_MasterFields d with (READUNCOMMITTED) on d.iFieldId=cCore_RulesConditionsDetails.iLinkId "+       
                    "where cCore_RulesConditionsDetails.iRuleConditionId= {0} "+

                    "order by cCore_RulesConditionsDetails.iSequence", iRuleConditionId.ToString());
                cmd = m_db.GetSqlStringCommand(sSqlQry);
                using (IDataReader dr = m_db.ExecuteReader(cmd))
                {
                    while (dr.Read())
                    {
                        RuleCondition objRuleCond = new RuleCondition();
                        objRuleCond.OpenBrackets = dr["sOpenBrackets"].ToString();
                        objRuleCond.FieldId = Convert.ToInt32(dr["iFieldId"]);
                        objRuleCond.FieldIdName = Convert.ToString(dr["FieldIdName"]);
                        
                        objRuleCond.FieldName = dr["sCaption"].ToString();
                        objRuleCond.FieldDBName = dr["DbFieldName"].ToString();
                        objRuleCond.OperatorId = Convert.ToInt32(dr["iOperatorId"]);
                        // The stored integer is cast straight to the enum; a C# enum cast accepts
                        // any integer, so a value without a named member still loads.
                        objRuleCond.CompareWith = (Masters.DataStructs.CompareWith)Convert.ToInt32(dr["iCompareWith"]);
                        objRuleCond.LinkID = Convert.ToInt32(dr["iLinkId"]);
                        objRuleCond.Value = dr["sValue"].ToString();
                        // CompareFieldName comes from the cCore_Fields caption looked up by
                        // iLinkId, not by iFieldId.
                        objRuleCond.CompareFieldName = dr["sMandatoryFld"].ToString();
                        objRuleCond.CloseBrackets = dr["sCloseBrackets"].ToString();
                        // As with CompareWith, the conjunction is a plain integer cast into
                        // ConjunctionType with no range check.
                        objRuleCond.Conjunction = (ConjunctionType)Convert.ToInt32(dr["iConjunction"]);
                        objRuleCond.Sequence = Convert.ToInt32(dr["iSequence"]);
                        objRuleCond.LinkIdFieldName = Convert.ToString(dr["LinkIdFieldName"]);
                        objRuleConditionList.Add(objRuleCond);
                    }
                }
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return null;
            }
            finally
            {
                // Closes the command's connection only if one is attached and still open; the
                // finally block runs on both success and failure.
                if (cmd != null &&
                    cmd.Connection != null &&
                    cmd.Connection.State == ConnectionState.Open)
                    cmd.Connection.Close();
            }
            return objRuleConditionList.ToArray();
        }
    }
}
