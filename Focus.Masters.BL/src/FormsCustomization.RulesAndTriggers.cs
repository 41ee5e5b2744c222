/*
 * Reads form customization rules, their conditions, formatting and alert settings, plus external
 * module hooks and trigger mappings, from the company database into Focus.Masters.DataStructs
 * objects. GetRules is the public entry point. It creates the shared m_db lazily for the company
 * and passes the requested link to GetRule. The private readers each run one query: rule headers
 * by link pair, condition rows by rule id, and condition details, formatting and alerts by
 * condition id. Every reader builds its SQL with string.Format and maps each row with Convert.
 * Except in GetTriggers, any exception writes its message to the ref error string and returns
 * null.
 */
using System;
using System.Data.Common;
using System.Collections.Generic;
using System.Data;
using Focus.DatabaseFactory;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Focus.Masters.BL
{
    public partial class FormsCustomization
    {
        #region Get Rules
        /// <summary>
        /// Public entry point for the rules linked to one form or field. On failure the result
        /// comes back through strErrorMsg, which GetRule fills by reference.
        /// </summary>
        public Focus.Masters.DataStructs.Rules[] GetRules(int iLinkType, int iLinkTypeId, ref string strErrorMsg, Int32 iCompanyId)
        {            
            // m_db is shared by every reader in this class and is only created here. On an
            // instance whose m_db is already set, a different iCompanyId has no effect.
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            // The second link pair is passed as 0, 0, so rows stored with iLinkType = 0 and
            // iLinkTypeId = 0 are also returned alongside the requested link. GetRule fills the
            // rule tree and discards it on any failure.
            return GetRule(iLinkType, iLinkTypeId, 0, 0, ref strErrorMsg);
        }
        //Parameters: iLinkTypeField - Module type if the clicked form field is Part or Account or Transaction else zero        
        //            iFieldId - Id of the field in the metadata table if moduletype exists else zero
        //            iLinkTypeViewField - ModuleType if the form has SE, External Module control else zero 
        //            iFieldViewId - field id of the control else zero      
        private List<Focus.Masters.DataStructs.Rules> GetRuleList(int iLinkTypeField, int iFieldId, int iLinkTypeViewField,int iFieldViewId, ref string strErrorMsg)
        {
            DbCommand dbCommand = null;
            // Zero matching rows give an empty list, while any exception gives null with the
            // message in strErrorMsg, so callers must tell null apart from empty.
            List<Focus.Masters.DataStructs.Rules> ruleList = new List<Masters.DataStructs.Rules>();
            try
            {
                string sqlStmt = string.Empty;
                // For GetRules(7, 42, ...) the filter becomes (iLinkType=7 and iLinkTypeId=42) or
                // (iLinkType=0 and iLinkTypeId=0). A NULL bDoNotCheckCondition reads as 0 (false)
                // and a NULL bActive as 1 (true), so rules without those flags count as active.
                // The other flag columns have no default. A NULL in one of them makes
                // Convert.ToBoolean throw InvalidCastException, and the catch below turns that
                // into a null result. ReadUncommitted lets the read see rows from transactions
                // that have not yet committed.
                sqlStmt = string.Format(@"Select cCore_Rules.iRuleId, cCore_Rules.sRuleName, cCore_Rules.bOnCreatingGroup, 
                                                    cCore_Rules.bOnLoad,cCore_Rules.bOnNewRecord,cCore_Rules.bOnEdit,cCore_Rules.bBeforeSave,
                                                    cCore_Rules.bBeforeDelete, cCore_Rules.bOnEnter, cCore_Rules.bOnLeave,isnull(cCore_Rules.bDoNotCheckCondition,0) bDoNotCheckCondition,
                                                    cCore_Rules.iLinkType,isnull(cCore_Rules.bActive,1) bActive from cCore_Rules With (ReadUncommitted) 
                                                    where (cCore_Rules.iLinkType= {0} and cCore_Rules.iLinkTypeId={1})
                                                    or  (cCore_Rules.iLinkType= {2} and cCore_Rules.iLinkTypeId={3})"
                    , iLinkTypeField, iFieldId, iLinkTypeViewField, iFieldViewId);
                dbCommand = m_db.GetSqlStringCommand(sqlStmt);
                using (IDataReader ruleReader = m_db.ExecuteReader(dbCommand))
                {
                    // Each row becomes one Rules object. Rows from both link pairs are mixed in
                    // whatever order the database returns them, because the query has no order by.
                    while (ruleReader.Read())
                    {
                        Focus.Masters.DataStructs.Rules tempRule = new Masters.DataStructs.Rules
                        {
                            RuleId = Convert.ToInt32(ruleReader["iRuleId"]),                            
                            RuleName = ruleReader["sRuleName"].ToString(),
                            CreateGroup = Convert.ToBoolean(ruleReader["bOnCreatingGroup"]),
                            Load = Convert.ToBoolean(ruleReader["bOnLoad"]),
                            NewRecord = Convert.ToBoolean(ruleReader["bOnNewRecord"]),
                            Edit = Convert.ToBoolean(ruleReader["bOnEdit"]),
                            BeforeSave = Convert.ToBoolean(ruleReader["bBeforeSave"]),
                            BeforeDelete = Convert.ToBoolean(ruleReader["bBeforeDelete"]),
                            onEnter = Convert.ToBoolean(ruleReader["bOnEnter"]),
                            onLeave = Convert.ToBoolean(ruleReader["bOnLeave"]),
                            DoNotCheckCondition = Convert.ToBoolean(ruleReader["bDoNotCheckCondition"]),
                            LinkType = Convert.ToInt32(ruleReader["iLinkType"]),
                            IsRuleActive = Convert.ToBoolean(ruleReader["bActive"]),
                        };
                        ruleList.Add(tempRule);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure, whether in the query or in converting any column, discards the rows
                // already read. The caller gets null and only the exception message.
                strErrorMsg = ex.Message;
                return null;
            }
            finally
            {
                // Runs on both success and failure. It closes the command's connection only when
                // it is still open, so an already closed connection is not closed again.
                if (dbCommand != null && dbCommand.Connection != null && dbCommand.Connection.State == ConnectionState.Open)
                    dbCommand.Connection.Close();
            }
            // Returned only when every row converted without error.
            return ruleList;
        }
        /// <summary>
        /// Reads the condition rows of one rule. Each RuleBody carries its RuleConditionId, which
        /// is the key that GetRuleCondition, GetRuleFormatting and GetRuleAlertBody take.
        /// </summary>
        private Focus.Masters.DataStructs.RuleBody[] GetRuleBody(int iRuleId, ref string strErrorMsg)
        {
            DbCommand dbCommand = null;
            List<Focus.Masters.DataStructs.RuleBody> ruleBodyList = new List<Masters.DataStructs.RuleBody>();
            try
            {
                // The rule id is formatted straight into the SQL text. Rows come back in no set
                // order, because the query has no order by.
                string sqlStmt = string.Format(@"Select cCore_RulesConditions.iRuleId,cCore_RulesConditions.iRuleConditionId, 
                                cCore_RulesConditions.sMessage,cCore_RulesConditions.iMessageType ,cCore_RulesConditions.sAlertMessage
                                from cCore_RulesConditions With (ReadUncommitted) 
                                where cCore_RulesConditions.iRuleId={0}"
                    , iRuleId.ToString());
                dbCommand = m_db.GetSqlStringCommand(sqlStmt);
                using (IDataReader ruleBodyReader = m_db.ExecuteReader(dbCommand))
                {
                    while (ruleBodyReader.Read())
                    {
                        // RuleConditionId and MessageType are converted through ToString. A NULL
                        // therefore becomes "", and Convert.ToInt32 or Convert.ToByte throws
                        // FormatException. An iMessageType above 255, such as 300, throws
                        // OverflowException in Convert.ToByte. Either exception ends in the catch
                        // and a null result. A NULL sAlertMessage or sMessage just becomes an
                        // empty string.
                        Focus.Masters.DataStructs.RuleBody tempRuleBody = new Masters.DataStructs.RuleBody
                        {
                            AlertMessage = ruleBodyReader["sAlertMessage"].ToString(),
                            GeneralMessage = ruleBodyReader["sMessage"].ToString(),
                            RuleConditionId = Convert.ToInt32(ruleBodyReader["iRuleConditionId"].ToString()),
                            MessageType = Convert.ToByte(ruleBodyReader["iMessageType"].ToString()),
                        };
                        ruleBodyList.Add(tempRuleBody);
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
                if (dbCommand != null && dbCommand.Connection != null && dbCommand.Connection.State == ConnectionState.Open)
                    dbCommand.Connection.Close();
            }
            // Zero rows give an empty array, not null. Null always means an exception occurred.
            return ruleBodyList.ToArray();
        }
        /// <summary>
        /// Reads the condition lines of one rule condition, with captions and names joined in for
        /// the field being tested and for the linked field it may be compared with.
        /// </summary>
        private Focus.Masters.DataStructs.RuleCondition[] GetRuleCondition(int iRuleConditionId, ref string strErrorMsg)
        {
            DbCommand dbCommand = null;
            List<Focus.Masters.DataStructs.RuleCondition> ruleConList = new List<Masters.DataStructs.RuleCondition>();
            try
            {
                // Aliases a and c resolve iFieldId, and b and d resolve iLinkId, in cCore_Fields
                // and cCore_FormFields. Because these are left joins wrapped in isnull, a field
                // missing from either table gives '' rather than dropping the line. The order by
                // iSequence is the order of the returned array.
                string sqlStmt = string.Format(@"Select cCore_RulesConditionsDetails.iRuleConditionDetId,
                                                    cCore_RulesConditionsDetails.sOpenBrackets,
                                                    cCore_RulesConditionsDetails.iFieldId,
			                                    isnull(c.sFieldName,'') FieldIdName,
                                                    isnull(a.sCaption,'') sCaption,
                                                    cCore_RulesConditionsDetails.sLinkField as DbFieldName,
                                                    cCore_RulesConditionsDetails.iOperatorId, cCore_RulesConditionsDetails.iCompareWith,
                                                    cCore_RulesConditionsDetails.iLinkId,
                                                    isnull(d.sFieldName,'') LinkIdFieldName,
                                                    isnull(b.sCaption,'') as sMandatoryFld,
                                                    cCore_RulesConditionsDetails.sValue,cCore_RulesConditionsDetails.sCloseBrackets,
                                                    cCore_RulesConditionsDetails.iConjunction, cCore_RulesConditionsDetails.iSequence
                                                    from cCore_RulesConditionsDetails  WITH (READUNCOMMITTED) 
                                                    left join cCore_Fields a   WITH (READUNCOMMITTED) on a.iFieldId=cCore_RulesConditionsDetails.iFieldId 
                                                    left join cCore_Fields b   WITH (READUNCOMMITTED) on b.iFieldId=cCore_RulesConditionsDetails.iLinkId 
                                                    	left join cCore_FormFields c   WITH (READUNCOMMITTED) on c.iFieldId=cCore_RulesConditionsDetails.iFieldId

                                                     left join cCore_FormFields d   WITH (READUNCOMMITTED) on d.iFieldId=cCore_RulesConditionsDetails.iLinkId       
                                                    where cCore_RulesConditionsDetails.iRuleConditionId= {0}
							
                                                    order by cCore_RulesConditionsDetails.iSequence"
                    , iRuleConditionId.ToString());
                dbCommand = m_db.GetSqlStringCommand(sqlStmt);
                using (IDataReader ruleCondReader = m_db.ExecuteReader(dbCommand))
                {
                    while (ruleCondReader.Read())
                    {
                        // FieldName is the caption of iFieldId. CompareFieldName comes from the
                        // sMandatoryFld alias, which is the caption of the iLinkId field. Casting
                        // an int to CompareWith or ConjunctionType does no range check, so an
                        // unknown stored number becomes an unnamed enum value rather than an
                        // error. NULLs in the numeric columns make Convert.ToInt32 throw, which
                        // the catch turns into null.
                        Focus.Masters.DataStructs.RuleCondition tempRuleCondition = new Masters.DataStructs.RuleCondition
                        {
                            OpenBrackets = ruleCondReader["sOpenBrackets"].ToString(),
                            FieldId = Convert.ToInt32(ruleCondReader["iFieldId"]),
                            FieldIdName = Convert.ToString(ruleCondReader["FieldIdName"]),
                            FieldName = ruleCondReader["sCaption"].ToString(),
                            FieldDBName = ruleCondReader["DbFieldName"].ToString(),
                            OperatorId = Convert.ToInt32(ruleCondReader["iOperatorId"]),
                            CompareWith = (Masters.DataStructs.CompareWith)Convert.ToInt32(ruleCondReader["iCompareWith"]),
                            LinkID = Convert.ToInt32(ruleCondReader["iLinkId"]),
                            Value = ruleCondReader["sValue"].ToString(),
                            CompareFieldName = ruleCondReader["sMandatoryFld"].ToString(),
                            CloseBrackets = ruleCondReader["sCloseBrackets"].ToString(),
                            Conjunction = (Masters.DataStructs.ConjunctionType)Convert.ToInt32(ruleCondReader["iConjunction"]),
                            Sequence = Convert.ToInt32(ruleCondReader["iSequence"]),
                            LinkIdFieldName = Convert.ToString(ruleCondReader["LinkIdFieldName"])
                        };
                        ruleConList.Add(tempRuleCondition);
                    }
                }
            }
            catch (Exception ex)
            {
                // As in the other readers, the partly built array is dropped and null is returned.
                strErrorMsg = ex.Message;
                return null;
            }
            finally
            {
                if (dbCommand != null && dbCommand.Connection != null && dbCommand.Connection.State == ConnectionState.Open)
                    dbCommand.Connection.Close(); ;
            }
            // Lines come back in iSequence order, so callers can take bracket and conjunction
            // values one after another.
            return ruleConList.ToArray();
        }
        /// <summary>
        /// Reads the field formatting actions of one condition. For lookup fields that hold a
        /// stored value, it runs a second query per row to fetch the current display text.
        /// </summary>
        private Focus.Masters.DataStructs.RuleFormatting[] GetRuleFormatting(int iRuleConditionId, ref string strErrorMsg)
        {
            DbCommand dbCommand = null;
            List<Focus.Masters.DataStructs.RuleFormatting> ruleFormatList = new List<Focus.Masters.DataStructs.RuleFormatting>();
            try
            {
                // sFieldName is the master field name when there is one, or else the cCore_Fields
                // caption, except that the captions BookNo, Code and Body Code are reported as
                // CustomerAC. The join masks iFieldId with 0x00FFFFFF, so only its low 24 bits
                // must match; for example, 0x01000005 joins to field 5. The listed field ids are
                // reported with iDataTypeId 12 whatever their stored type, and a missing field
                // reports 0. sTableName, sValueMember and sDisplayName are filled only when the
                // stored type is 12 or 14 and are '' otherwise.
                string sqlStmt = string.Format(@"select cCore_RuleConditionalFormating.iRuleConditionId,cCore_RuleConditionalFormating.iFieldId,isnull(cCore_MasterFields.sFieldName, case when  cCore_Fields.sCaption in('BookNo','Code','Body Code') then 'CustomerAC' else cCore_Fields.sCaption end)sFieldName,
                                    cCore_RuleConditionalFormating.bHidden,cCore_RuleConditionalFormating.bEnable,
                                    isnull(cCore_RuleConditionalFormating.bSpelcheck,0)bSpelcheck,cCore_RuleConditionalFormating.iValueType,iLinkId,
                                    cCore_RuleConditionalFormating.sValue,isnull(cCore_RuleConditionalFormating.sCaption,'') sFormatCaption,
                                    isnull(cCore_RuleConditionalFormating.sToolTip,'')sToolTip,
                                    isnull(cCore_RuleConditionalFormating.sBannerText,'')sBannerText,
                                    isnull(cCore_RuleConditionalFormating.sRegularExpression,'')sRegularExpression,
									isnull(cCore_RuleConditionalFormating.sErrorMessage,'')sErrorMessage,
                                    cCore_RuleConditionalFormating.bMandatory,
                                    cCore_RuleConditionalFormating.iCharacterCasing,cCore_RuleConditionalFormating.iTextAlign,
                                    cCore_RuleConditionalFormating.biFont,isnull(cCore_RuleConditionalFormating.sBackColor,'')sBackColor
                                    ,case when cCore_Fields.iFieldId in(3,4,12,23,176,177,178) then 12  else  isnull(cCore_Fields.iDataTypeId,0) end iDataTypeId, 
									Case when cCore_Fields.iDataTypeId = 12 then case when cCore_Fields.iFieldId in(3,4,12,176,177) then 'vmCore_Account' when cCore_Fields.iFieldId in (23,178) then 'vmCore_Product' else  'vm'+sModule+'_'+sMasterName   end
                                    when cCore_Fields.iDataTypeId = 14 then cCore_MasterFields.sExternalTableName else '' end sTableName,
                                    Case when cCore_Fields.iDataTypeId = 12 then 'iMasterId'  
                                    when cCore_Fields.iDataTypeId = 14 then cCore_MasterFields.sExternalValueMember else '' end sValueMember,
									Case when cCore_Fields.iDataTypeId = 12 then 'sName'  
                                    when cCore_Fields.iDataTypeId = 14 then cCore_MasterFields.sExternalDisplayMember else '' end sDisplayName
                                    from dbo.cCore_RuleConditionalFormating  WITH (READUNCOMMITTED) 
                                    left Join dbo.cCore_Fields   WITH (READUNCOMMITTED) on cCore_Fields.iFieldId = cCore_RuleConditionalFormating.iFieldId & 0X00FFFFFF
									left outer Join cCore_MasterFields   WITH (READUNCOMMITTED) on cCore_Fields.iFieldId =  cCore_MasterFields.iFieldId 
									Left join cCore_MasterDef   WITH (READUNCOMMITTED) On iMasterTypeId = iLinkMasterId 
                                    where cCore_RuleConditionalFormating.iRuleConditionId={0}"
                    , iRuleConditionId.ToString());

                dbCommand = m_db.GetSqlStringCommand(sqlStmt);
                using (IDataReader ruleFormatReader = m_db.ExecuteReader(dbCommand))
                {
                    while (ruleFormatReader.Read())
                    {
                        // Stays empty unless the lookup below runs. Empty here later means that
                        // sValue is used as stored.
                        string sDisplayValue = string.Empty;
                        // Only rows of reported type 12 or 14, with iValueType 1 and a non-empty
                        // sValue, get a display lookup. For stored type 12 the target is
                        // vmCore_Account, vmCore_Product or a vm<module>_<master> view, keyed by
                        // iMasterId and showing sName. For type 14 the target is the external
                        // table with its value and display members.
                        if ((Convert.ToInt32(ruleFormatReader["iDataTypeId"]) == 12 ||
                            Convert.ToInt32(ruleFormatReader["iDataTypeId"]) == 14)
                            && Convert.ToInt32(ruleFormatReader["iValueType"]) == 1
                            && !string.IsNullOrEmpty(ruleFormatReader["sValue"].ToString()))
                        {
                            sqlStmt = string.Empty;
                            // Column and table names are formatted into the text, while the value
                            // goes in as the @Value parameter. With iMasterId, sName and
                            // vmCore_Product this reads: Select isnull(sName,'') sName From
                            // vmCore_Product With (ReadUncommitted) where iMasterId = @Value.
                            sqlStmt = string.Format(@"Select isnull({1},'') {1} From {2}  With (ReadUncommitted)  where {0} = @Value"
                                , ruleFormatReader["sValueMember"].ToString(), ruleFormatReader["sDisplayName"].ToString(), ruleFormatReader["sTableName"].ToString());
                            // dbCommand is reassigned while the outer reader is still open, so the
                            // finally block afterwards sees only the last command built.
                            dbCommand = m_db.GetSqlStringCommand(sqlStmt);
                            // Only the text before the first comma is looked up. For an sValue of
                            // "17,Old name" the parameter is "17", and a value with no comma is
                            // passed whole.
                            m_db.AddInParameter(dbCommand, "@Value", DbType.String, ruleFormatReader["sValue"].ToString().Split(',')[0]);
                            var v = m_db.ExecuteScalar(dbCommand);
                            // No matching row (null) and a NULL column both give an empty name.
                            string temp = (v != DBNull.Value && v != null) ? Convert.ToString(v) : "";
                            // The stored id is paired with the current display text. For example,
                            // "17" and "Cash" give "17,Cash", and with no match the result is
                            // "17,".
                            sDisplayValue = ruleFormatReader["sValue"].ToString().Split(',')[0] + "," + temp;


                        }

                        // Font uses as byte[], so a NULL biFont gives null instead of throwing.
                        // CharacterCasing and Alignment go through Convert.ToByte, so a NULL or a
                        // value above 255 throws and the whole result becomes null.
                        Focus.Masters.DataStructs.RuleFormatting tempRuleFormat = new Focus.Masters.DataStructs.RuleFormatting
                        {
                            FieldId = Convert.ToInt32(ruleFormatReader["iFieldId"]),
                            FieldName = Convert.ToString(ruleFormatReader["sFieldName"]),
                            Hidden = Convert.ToBoolean(ruleFormatReader["bHidden"]),
                            Enabled = !Convert.ToBoolean(ruleFormatReader["bEnable"]),
                            Spellcheck = Convert.ToBoolean(ruleFormatReader["bSpelcheck"]),
                            ValueType = (Masters.DataStructs.CompareWith)Convert.ToInt32(ruleFormatReader["iValueType"]),
                            LinkID = Convert.ToInt32(ruleFormatReader["iLinkId"]),
                            Value = sDisplayValue == string.Empty ?  Convert.ToString(ruleFormatReader["sValue"]) :  sDisplayValue,
                            Caption = Convert.ToString(ruleFormatReader["sFormatCaption"]),
                            ToolTip = Convert.ToString(ruleFormatReader["sToolTip"]),
                            BannerText = Convert.ToString(ruleFormatReader["sBannerText"]),
                            RegularExpression = Convert.ToString(ruleFormatReader["sRegularExpression"]),
                            ErrorMessage = Convert.ToString(ruleFormatReader["sErrorMessage"]),
                            Mandatory = Convert.ToBoolean(ruleFormatReader["bMandatory"]),
                            CharacterCasing = Convert.ToByte(ruleFormatReader["iCharacterCasing"]),
                            Alignment = Convert.ToByte(ruleFormatReader["iTextAlign"]),
                            Font = ruleFormatReader["biFont"] as byte[],
                            BackColor = Convert.ToString(ruleFormatReader["sBackColor"]),
                            DataTypeId= Convert.ToInt32(ruleFormatReader["iDataTypeId"]) };
                        //if value is empty and compare with id is 1 assign default as 0" for Account, product,external master
                        if (tempRuleFormat.DataTypeId == 12 || tempRuleFormat.DataTypeId==14)
                        {
                            // DataTypeId is the type reported by the query, so the listed field
                            // ids are included here too. An empty Value becomes "0,", which has
                            // the same "id,name" shape as a looked-up value, with id 0 and no
                            // name.
                            if (String.IsNullOrEmpty(tempRuleFormat.Value) && tempRuleFormat.ValueType == DataStructs.CompareWith.Value)
                            {
                                tempRuleFormat.Value = "0,";
                            }
                        }
                        ruleFormatList.Add(tempRuleFormat);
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
                if (dbCommand != null && dbCommand.Connection != null && dbCommand.Connection.State == ConnectionState.Open)
                    dbCommand.Connection.Close();
            }
            // One entry per formatting row of the condition, in no set order. An empty array means
            // there are no rows, and null means an exception occurred.
            return ruleFormatList.ToArray();
        }        
        /// <summary>
        /// Reads the alert rows of one condition, copying the type, type id, the five numeric
        /// settings, the message flag and the message into a RuleAlertBody.
        /// </summary>
        private Focus.Masters.DataStructs.RuleAlertBody[] GetRuleAlertBody(int iRuleConditionId, ref string strErrorMsg)
        {
            DbCommand dbCommand = null;
            List<Focus.Masters.DataStructs.RuleAlertBody> ruleAlertBody = new List<Focus.Masters.DataStructs.RuleAlertBody>();
            try
            {
                string sqlStmt = string.Format(@"Select cCore_RuleAlert.iRuleAlertId,cCore_RuleAlert.iRuleConditionId,cCore_RuleAlert.iType,
                                    cCore_RuleAlert.iTypeId,cCore_RuleAlert.iSMS,cCore_RuleAlert.iEmail,cCore_RuleAlert.iDashBoard,
                                    cCore_RuleAlert.iPopup,cCore_RuleAlert.iGtalk,cCore_RuleAlert.bSpecificMessage,
                                    cCore_RuleAlert.sMessage from cCore_RuleAlert With (ReadUncommitted) 
                                    where cCore_RuleAlert.iRuleConditionId={0}"
                    , iRuleConditionId.ToString());
                dbCommand = m_db.GetSqlStringCommand(sqlStmt);
                using (IDataReader alertBodyReader = m_db.ExecuteReader(dbCommand))
                {
                    while (alertBodyReader.Read())
                    {
                        // Type goes through Convert.ToByte, so a value above 255 throws
                        // OverflowException. A NULL in any numeric column or in bSpecificMessage
                        // also throws. Either exception makes the method return null. A NULL
                        // sMessage becomes "".
                        Focus.Masters.DataStructs.RuleAlertBody tempRuleAlertBody = new Masters.DataStructs.RuleAlertBody
                        {
                            Type = Convert.ToByte(alertBodyReader["iType"]),
                            TypeId = Convert.ToInt32(alertBodyReader["iTypeId"]),
                            SMS = Convert.ToInt32(alertBodyReader["iSMS"]),
                            Email = Convert.ToInt32(alertBodyReader["iEmail"]),
                            DashBoard = Convert.ToInt32(alertBodyReader["iDashBoard"]),
                            Popup = Convert.ToInt32(alertBodyReader["iPopup"]),
                            Gtalk = Convert.ToInt32(alertBodyReader["iGtalk"]),
                            SpecificMessage = alertBodyReader["sMessage"].ToString(),
                            SendSpecificMessage = Convert.ToBoolean(alertBodyReader["bSpecificMessage"]),
                        };
                        ruleAlertBody.Add(tempRuleAlertBody);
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
                if (dbCommand != null && dbCommand.Connection != null && dbCommand.Connection.State == ConnectionState.Open)
                    dbCommand.Connection.Close();
            }
            // Zero rows give an empty array.
            return ruleAlertBody.ToArray();
        }
        // End of Get Rules
        #endregion
        #region Get Forms exterenal Modules
        //Parameters: iLinkTypeField - Module type if the clicked form field is Part or Account or Transaction else zero        
        //            iFieldId - Id of the field in the metadata table if moduletype exists else zero
        //            iLinkTypeViewField - ModuleType if the form has SE, External Module control else zero 
        //            iFieldViewId - field id of the control else zero
        private Focus.Masters.DataStructs.FormsExternalModule[] GetExternalModules(int iLinkTypeField, int iFieldId,
                                           int iLinkTypeViewField, int iFieldViewId, Int32 iCompanyId, ref string strErrorMsg, Focus.Masters.DataStructs.ExModType objexmodtype = Masters.DataStructs.ExModType.ExModForm)
        {
            DbCommand dbCommand = null;
            // Returns modules that match either link pair and the requested iExModType, where a
            // NULL iExModType counts as 0. They are sorted by iCallingOrder, so the array gives
            // the order in which modules are listed to be called.
            List<Focus.Masters.DataStructs.FormsExternalModule> fomsList = new List<Masters.DataStructs.FormsExternalModule>();
            try
            {
                // In SQL, AND binds tighter than OR, so the link pairs are bracketed together and
                // the iExModType filter applies to both.
                string sqlStmt = string.Format(@"Select cCore_ExternalModule.iModuleId, cCore_ExternalModule.iOnEvent, cCore_ExternalModule.sButton, cCore_ExternalModule.iModuleType,cCore_ExternalModule.sModuleName,
                                                            cCore_ExternalModule.sClassName,cCore_ExternalModule.sFunctionName, cCore_ExternalModule.iAvailableIn,  cCore_ExternalModule.iCallingOrder,isnull(cCore_ExternalModule.iExecuteOnServer,0)iExecuteOnServer
                                                            from cCore_ExternalModule With (ReadUncommitted)  where isnull(iExModType,0)={4} and
                                                            ((cCore_ExternalModule.iLinkType={0} and cCore_ExternalModule.iLinkTypeId={1}) or 
                                                            (cCore_ExternalModule.iLinkType={2} and cCore_ExternalModule.iLinkTypeId={3}))
                                                            order by cCore_ExternalModule.iCallingOrder"
                    , iLinkTypeField, iFieldId, iLinkTypeViewField, iFieldViewId, (byte)objexmodtype);
                dbCommand = m_db.GetSqlStringCommand(sqlStmt);
                // Both branches read the same columns and differ only in the arguments to
                // getFromexmapping. For FormFields, each row's own iModuleId is passed with 0.
                // Otherwise, 0 is passed with the iFieldId argument, so every module in that
                // branch gets mappings looked up by the same field id.
                if (iLinkTypeField == (int)Constants.ModuleType.FormFields)
                {
                    using (IDataReader formsReader = m_db.ExecuteReader(dbCommand))
                    {
                        while (formsReader.Read())
                        {
                            // ModuleType, AvailableIn and CallingOrder go through Convert.ToByte,
                            // so a stored value above 255 throws and the method returns null.
                            // ExecuteOnServer is true for any nonzero iExecuteOnServer, and a NULL
                            // there reads as 0 (false) because of the isnull in the query.
                            Focus.Masters.DataStructs.FormsExternalModule formsTemp = new Masters.DataStructs.FormsExternalModule
                                                        {
                                                            ModuleId = Convert.ToInt32(formsReader["iModuleId"]),
                                                            OnEvent = Convert.ToInt32(formsReader["iOnEvent"]),
                                                            ButtonCaption = formsReader["sButton"].ToString(),
                                                            ModuleType = Convert.ToByte(formsReader["iModuleType"]),
                                                            ModuleName = formsReader["sModuleName"].ToString(),
                                                            ClassName = formsReader["sClassName"].ToString(),
                                                            FunctionName = formsReader["sFunctionName"].ToString(),                                                            
                                                            AvailableIn = Convert.ToByte(formsReader["iAvailableIn"]),
                                                            CallingOrder = Convert.ToByte(formsReader["iCallingOrder"]),
                                                            
                                                            ExecuteOnServer = Convert.ToBoolean(formsReader["iExecuteOnServer"]),
                                                            FormsExMapping = getFromexmapping(Convert.ToInt32(formsReader["iModuleId"]), 0, iCompanyId,ref strErrorMsg)
                            };
                            fomsList.Add(formsTemp);
                        }
                    }
                }
                else
                {
                    using (IDataReader formsReader = m_db.ExecuteReader(dbCommand))
                    {
                        while (formsReader.Read())
                        {
                            // Same mapping as the FormFields branch; only the FormsExMapping
                            // lookup differs.
                            Focus.Masters.DataStructs.FormsExternalModule formsTemp = new Masters.DataStructs.FormsExternalModule
                            {
                                ModuleId = Convert.ToInt32(formsReader["iModuleId"]),
                                OnEvent = Convert.ToInt32(formsReader["iOnEvent"]),
                                ButtonCaption = formsReader["sButton"].ToString(),
                                ModuleType = Convert.ToByte(formsReader["iModuleType"]),
                                ModuleName = formsReader["sModuleName"].ToString(),
                                ClassName = formsReader["sClassName"].ToString(),
                                FunctionName = formsReader["sFunctionName"].ToString(),                                
                                AvailableIn = Convert.ToByte(formsReader["iAvailableIn"]),
                                CallingOrder = Convert.ToByte(formsReader["iCallingOrder"]),

                                ExecuteOnServer = Convert.ToBoolean(formsReader["iExecuteOnServer"]),
                                FormsExMapping = getFromexmapping(0, iFieldId, iCompanyId, ref strErrorMsg)
                            };
                            fomsList.Add(formsTemp);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Modules already read are discarded, and the caller gets null and the message.
                strErrorMsg = ex.Message;
                return null;
            }
            finally
            {
                if (dbCommand != null && dbCommand.Connection != null && dbCommand.Connection.State == ConnectionState.Open)
                    dbCommand.Connection.Close();
            }
            // An empty array means no module matched.
            return fomsList.ToArray();
        }
        // End of Get forms exterenal Modules
        #endregion

        public List<Focus.Masters.DataStructs.Triggers> GetTriggers(int iFormTypeId, ref string strErrormsg)
        {
            // Unlike the other readers, this method has no try/catch. An exception from either
            // query reaches the caller, and strErrormsg is left as passed. m_db is used as it is,
            // so it must already be assigned, as GetRules does.
            DbCommand dbCommand = null;
            List<Focus.Masters.DataStructs.Triggers> objTriggers = new List<Masters.DataStructs.Triggers>();
            // One Triggers entry is built for each distinct (iType, iTypeId) pair among the
            // mappings whose iModuleId equals iFormTypeId, whatever their iFormFieldId.
            String sqlStatement = "select distinct iType,iTypeId from cCore_FormsExMapping where iModuleId=" + iFormTypeId;
            dbCommand = m_db.GetSqlStringCommand(sqlStatement);
            using (IDataReader objReader = m_db.ExecuteReader(dbCommand))
            {// Script Started for Trigger

                while (objReader.Read())
                {
                    Masters.DataStructs.Triggers objTrigger = new Masters.DataStructs.Triggers();
                    objTrigger.iType = Convert.ToInt32(objReader["iType"]);
                    objTrigger.iTypeId = Convert.ToInt32(objReader["iTypeId"]);
                    List<Masters.DataStructs.FormsExMapping> objMappingDetails = new List<Masters.DataStructs.FormsExMapping>();
                    // Reads the mappings for the current pair, limited to iFormFieldId = 0. For
                    // module 9 and pair (2, 31) the filter is iModuleId=9 and iType=2 and
                    // iTypeId=31 and iFormFieldId=0. This second reader runs while the outer
                    // reader is still open.
                    String sqlsSmt = string.Format(@"select cCore_FormsExMapping.iModuleId,
                                                    cCore_FormsExMapping.iType,                                                    
                                                    cCore_FormsExMapping.iFieldId,
                                                    cCore_FormsExMapping.iMappingType, 
                                                    cCore_FormsExMapping.iMapFieldId, 
                                                    cCore_FormsExMapping.sValue,
                                                    cCore_FormsExMapping.iTypeId 
                                                    from cCore_FormsExMapping
                                                    where cCore_FormsExMapping.iModuleId={0} and cCore_FormsExMapping.iType={1} and cCore_FormsExMapping.iTypeId={2} and cCore_FormsExMapping.iFormFieldId=0", iFormTypeId, objTrigger.iType, objTrigger.iTypeId);
                    dbCommand = m_db.GetSqlStringCommand(sqlsSmt);
                    using (IDataReader objMapReader = m_db.ExecuteReader(dbCommand))
                    {
                        while (objMapReader.Read())
                        {
                            // Type and MappingType go through Convert.ToByte, so a value above 255
                            // throws. A NULL sValue becomes "".
                            Masters.DataStructs.FormsExMapping objMap = new Masters.DataStructs.FormsExMapping
                            {
                                ModuleId = Convert.ToInt32(objMapReader["iModuleId"]),
                                Type = Convert.ToByte(objMapReader["iType"]),
                                FieldId = Convert.ToInt32(objMapReader["iFieldId"]),
                                MappingType = Convert.ToByte(objMapReader["iMappingType"]),
                                MapFieldId = Convert.ToInt32(objMapReader["iMapFieldId"]),
                                Value = objMapReader["sValue"].ToString(),
                                TypeId = Convert.ToInt32(objMapReader["iTypeId"])

                            };
                            objMappingDetails.Add(objMap);
                        }
                        // This is set after the inner loop, so a pair whose mappings all have a
                        // nonzero iFormFieldId still yields a trigger, with an empty
                        // MappingDetails array.
                        objTrigger.MappingDetails = objMappingDetails.ToArray();
                        objTriggers.Add(objTrigger);
                    }// Script End for Trigger

                }
            }

            // A module with no mappings gives an empty list, never null.
            return objTriggers;

        }
    }
}
